/*
 * Serializable figure bundle: an id, a payment method, a pick weight and a figure count.
 */
using System;

[Serializable]
public class FigureBundleModel : ModelBase
{
    public string BundleId;
    public PaymentMethodType PaymentMethod;
    public int PickedWeight;
    public int FigureCount;
}
