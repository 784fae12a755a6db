/// <summary>
/// Count of debris picked for one ChracterId, plus a flag for converting it to gold.
/// </summary>
public struct PickedCharacterDebris
{
    public string ChracterId;
    public int Count;
    public bool shouldConvertToGold;
}
