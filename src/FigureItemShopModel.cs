/*
 * Serializable figure shop settings: refresh time, payment type and price, slot counts split into
 * free, gold and gem slots, and the item and bundle lists.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class FigureItemShopModel : ModelBase
{
    public double ShopRefreshTime;
    public PaymentMethodType ShopRefreshPaymentType;
    public int ShopRefreshPrice;

    public int FreeSlot;
    public int GoldSlot;
    public int GemSlot;

    public List<FigureItemModel> FigureItemList;
    public List<FigureBundleModel> FigureBundleList;

    public int MaxSlot
    {
        get
        {
            // The total is the sum of the three slot kinds; for example, FreeSlot 2, GoldSlot 1
            // and GemSlot 1 give 4.
            return FreeSlot + GoldSlot + GemSlot;
        }
    }
}
