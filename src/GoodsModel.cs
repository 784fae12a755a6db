/*
 * Serializable store item: codes, the amount given, a price type, a price string and an
 * ads-removal flag.
 */
using System;

[Serializable]
public class GoodsModel : ModelBase
{
    public string ItemCode;
    public string Id;
    public int GivingAmount;
    public GoodsPriceType PriceType;
    public string Price;
    public bool IsRemovingAds;
}
