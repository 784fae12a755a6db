/// <summary>
/// Sources of gold: beads, rank, multi-kills and single kills.
/// </summary>
public enum GoldAcquireReasonType
{
    FROM_BEAD,
    FROM_RANK,
    FROM_MULTI_KILL,
    FROM_KILL
}
