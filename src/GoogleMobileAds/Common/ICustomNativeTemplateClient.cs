/*
 * Reads a custom native template ad's id, asset names, and text and image bytes by key, and
 * reports clicks and impressions.
 */
namespace GoogleMobileAds.Common
{
	public interface ICustomNativeTemplateClient
	{
		string GetTemplateId ();
		byte[] GetImageByteArray (string key);
		System.Collections.Generic.List<string> GetAvailableAssetNames();
		string GetText (string key);
		void PerformClick (string assetName);
		void RecordImpression ();
	}
}
