/// <summary>
/// Payment methods: free, gold, gem, package, and friend points.
/// </summary>
public enum PaymentMethodType
{
    FREE,
    GOLD,
    GEM,
    PACKAGE,
    FRIEND_POINT
}
