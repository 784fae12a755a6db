/*
 * Native ad types; CustomTemplate is the only kind defined.
 */
namespace GoogleMobileAds.Api
{
	public enum NativeAdType
	{
		CustomTemplate
	}
}
