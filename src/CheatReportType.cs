/// <summary>
/// Cheat report kinds: two OTHER_ reports about other players, three SELF_ reports for stat, gem
/// and gold.
/// </summary>
public enum CheatReportType
{
    OTHER_MANUAL_REPORT,
    OTHER_DAMAGE,
    SELF_STAT,
    SELF_GEM,
    SELF_GOLD,
}
