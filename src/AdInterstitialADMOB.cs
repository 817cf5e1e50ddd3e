/*
 * Loads a full-screen AdMob interstitial, shows it as soon as it loads, and reports the outcome.
 * Closing the ad counts as success; a failed load or leaving the application counts as error.
 * Every outcome first sets the screen orientation back to LandscapeLeft.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using GoogleMobileAds;
using GoogleMobileAds.Api;

// ADMOBインタースティシャル
public class AdInterstitialADMOB : _Ad_Interface {
	private InterstitialAd AD = null;

	public AdInterstitialADMOB(GameObject parent
		, string spotId
		, UnityAction<_Ad_Interface> success
		, UnityAction<_Ad_Interface> error) 
	{
		AD = new InterstitialAd(spotId);
		AD.OnAdClosed += (object sender, EventArgs args) => 
		{
			Screen.orientation = ScreenOrientation.LandscapeLeft;
			success(this);
		};
		AD.OnAdFailedToLoad += (object sender, AdFailedToLoadEventArgs args) => 
		{
			Screen.orientation = ScreenOrientation.LandscapeLeft;
			error(this);
		};
		AD.OnAdLeavingApplication += (object sender, System.EventArgs args) => 
		{
			Screen.orientation = ScreenOrientation.LandscapeLeft;
			error(this);
		};
		AD.OnAdLoaded += (object sender, EventArgs args) => 
		{
			// Because showing happens in the load handler, constructing the object is enough to
			// display the ad; this class has no separate show call.
			AD.Show();
		};
		
		AdRequest request = new AdRequest.Builder()
			.AddTestDevice(AdRequest.TestDeviceSimulator) 
			.AddTestDevice(_ADspotID.NORRETRA_TEST_DEVICE)
			.Build();
		AD.LoadAd(request);
	}
	// 破棄
	public override void destroyAd() {
		AD.Destroy();
		AD = null;
	}
	
	public override int getWidth() {
		// The interstitial reports the full screen size as its width and height.
		return Screen.width;
	}
	
	public override int getHeight() {
		return Screen.height;
	}
}
