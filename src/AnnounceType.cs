/// <summary>
/// Two announcement kinds, one for KDA and one for STAR.
/// </summary>
public enum AnnounceType
{
    KDA,
    STAR
}
