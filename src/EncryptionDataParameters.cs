/// <summary>
/// Byte keys for the mode and the two secret entries of encryption data.
/// </summary>
public static class EncryptionDataParameters
{
    public const byte Mode = (byte)0;
    public const byte Secret1 = (byte)1;
    public const byte Secret2 = (byte)2;
}
