/*
 * Serializable unlock pricing for one id: a payment method with normal and premium prices.
 */
using System;

[Serializable]
public class CharacterUnlockInfoModel : ModelBase
{
    public string Id;
    public PaymentMethodType PaymentMethod;
    public int NormalUnlockPrice;
    public int PremiumUnlockPrice;
}
