/*
 * Shows a medium-rectangle AdMob banner centred on screen and reports the outcome through the
 * success or error callback given to the constructor. The size held in AS also drives getWidth and
 * getHeight, which scale it by the screen scale factor.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;
using GoogleMobileAds;
using UnityEngine.Events;

// ADMOBバナー
public class AdBannerADMOB : _Ad_Interface {
	private BannerView AD = null;
	private AdSize AS = AdSize.MediumRectangle;

	public AdBannerADMOB(GameObject parent
		, string spotId
		, UnityAction<_Ad_Interface> success
		, UnityAction<_Ad_Interface> error) 
	{
		// The view is shown before its request is loaded, and the load callbacks fire later, after
		// LoadAd.
		AD = new BannerView (spotId, AS, AdPosition.Center);
		AD.OnAdLoaded += (object o, System.EventArgs e) => 
		{
			success(this);
		};
		AD.OnAdFailedToLoad += (object sender, AdFailedToLoadEventArgs args) => 
		{
			error(this);
		};
		
		AD.Show();
		AdRequest request = new AdRequest.Builder()
			.AddTestDevice(AdRequest.TestDeviceSimulator) 
			.AddTestDevice(_ADspotID.NORRETRA_TEST_DEVICE)
			.Build();
		AD.LoadAd(request);
	}
	
	// 破棄
	public override void destroyAd() {
		AD.Hide();
		AD.Destroy();
		AD = null;
	}
	public override int getWidth() {
		float rate = _AdSupport.getScreenScale ();
		// The cast truncates any fraction. For example, a width of 300 at a scale of 1.5 gives
		// 450.
		return (int)(AS.Width * rate);
	}
	public override int getHeight() {
		float rate = _AdSupport.getScreenScale ();
		return (int)(AS.Height * rate);
	}
}
