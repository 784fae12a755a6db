/// <summary>
/// Encryption modes with explicit, non-consecutive values 0 and 10.
/// </summary>
public enum EncryptionMode
{
    PayloadEncryption = 0,
    DatagramEncryption = 10,
}
