/*
 * Enumerates native ad formats; CustomTemplate is the only value here.
 */
namespace GoogleMobileAds.Api
{
	public enum NativeAdType
	{
		CustomTemplate = 0
	}
}
