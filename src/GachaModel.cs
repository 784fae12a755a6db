/*
 * Serializable gacha entry: an id, a payment method, a price, an open period and its box contents.
 */
using System;

[Serializable]
public class GachaModel : ModelBase
{
    public string Id;
    public PaymentMethodType PaymentMethod;
    public int Price;
    public float OpenPeriod;
    public GachaBoxModel GachaBox;
}
