/// <summary>
/// Plain string fields for a purchase receipt, and a payload pairing json text with a signature.
/// </summary>
public class AndroidPurchaseReceipt
{
	public string Store;
	public string TransactionID;
	public string Payload;
}

public class AndroidPurchasePayload
{
	public string json;
	public string signature;
}
