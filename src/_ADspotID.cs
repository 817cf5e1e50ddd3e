/*
 * Constants holding the ad unit and slot IDs for ADMOB, FIVE and AppLovin, the Adjust token,
 * environment and event token, and the store address built at compile time from
 * localizeText.BUNDLE_ID.
 */
using com.adjust.sdk;

/// <summary>
/// 広告・計測のID
/// </summary>
public class _ADspotID
{
	public const string ADMOBunitIDInterstitial = "ca-app-pub-0000000000000000/1111111111";
	public const string ADMOBunitIDBanner = "ca-app-pub-0000000000000000/2222222222";
	public const string NORRETRA_TEST_DEVICE = "TEST_DEVICE_ID";
	public const string FIVEslotIDInterstitial = "five-interstitial";
	public const string FIVEslotIDBanner = "five-banner";
	public const string AppLovinSdkKey = "YOUR_APPLOVIN_SDK_KEY";

	public const string AdjustAppToken = "adjust-app-token";
	public const AdjustEnvironment AdjustAppEnvironment = AdjustEnvironment.Sandbox;
	public const string AdjustEventToken = "adjust-purchase-token";

	public const string storeURL = "https://play.google.com/store/apps/details?id=" + localizeText.BUNDLE_ID;
}
