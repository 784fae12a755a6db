/*
 * Serializable figure shop slot holding the figure, stock count, sold-out flag, payment type and
 * price.
 */
using System;
using UnityEngine;

[Serializable]
public class MyFigureShopModel : ModelBase
{
    public string MyFigureShopId;
    public string FigureId;
    public bool IsSoldOut;
    public int Count;
    public PaymentMethodType PaymentType;
    public int Price;
}
