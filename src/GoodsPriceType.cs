/// <summary>
/// Currencies a goods price can be stated in: cash, gem or gold.
/// </summary>
public enum GoodsPriceType
{
    CASH,
    GEM,
    GOLD
}
