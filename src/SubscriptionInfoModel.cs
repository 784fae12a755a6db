/*
 * Serializable subscription id paired with its end time, stored as a double.
 */
using System;

[Serializable]
public class SubscriptionInfoModel : ModelBase 
{
    public string SubscrptionID;
    public double EndTime;
}
