/*
 * Serializable figure shop item: an id with a gold price and a gem price.
 */
using System;

[Serializable]
public class FigureItemModel : ModelBase
{
    public string FigureId;
    public int GoldPrice;
    public float GemPrice;
}
