// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): each ad loads at once and reports through its
// events on the next frame; no network. MobileAds.NoFill makes every load fail, as a network with no ad.
using System;

namespace GoogleMobileAds { }

namespace GoogleMobileAds.Api
{
	public static class MobileAds { public static bool NoFill; }

	public enum AdPosition { Top, Bottom, Center }

	public class AdSize
	{
		public int Width { get; private set; }
		public int Height { get; private set; }
		public AdSize(int width, int height) { Width = width; Height = height; }
		public static readonly AdSize MediumRectangle = new AdSize(300, 250);
	}

	public class AdRequest
	{
		public const string TestDeviceSimulator = "SIMULATOR";
		public class Builder
		{
			/// <summary>
			/// The id is ignored; no test-device setting is kept.
			/// </summary>
			public Builder AddTestDevice(string id) { return this; }
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs { public string Message { get; set; } }

	public class BannerView
	{
		readonly string _id;
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public BannerView(string adUnitId, AdSize size, AdPosition position) { _id = adUnitId; }
		public void LoadAd(AdRequest request)
		{
			UnityEngine.EngineHost.Later(() =>
			{
				if (MobileAds.NoFill) { Console.WriteLine("[AdMob] banner " + _id + ": no fill"); OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" }); }
				else { Console.WriteLine("[AdMob] banner " + _id + " loaded"); OnAdLoaded?.Invoke(this, EventArgs.Empty); }
			});
		}
		public void Show() { Console.WriteLine("[AdMob] banner " + _id + " show"); }
		public void Hide() { Console.WriteLine("[AdMob] banner " + _id + " hide"); }
		public void Destroy() { }
	}

	public class InterstitialAd
	{
		readonly string _id;
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;
		public InterstitialAd(string adUnitId) { _id = adUnitId; }
		public void LoadAd(AdRequest request)
		{
			UnityEngine.EngineHost.Later(() =>
			{
				if (MobileAds.NoFill) { Console.WriteLine("[AdMob] interstitial " + _id + ": no fill"); OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" }); }
				else OnAdLoaded?.Invoke(this, EventArgs.Empty);
			});
		}
		/// <summary>
		/// Shows nothing and closes on the next frame, whereas a real interstitial stays up until
		/// the user dismisses it.
		/// </summary>
		public void Show()
		{
			Console.WriteLine("[AdMob] interstitial " + _id + " shown");
			UnityEngine.EngineHost.Later(() => { Console.WriteLine("[AdMob] interstitial closed"); OnAdClosed?.Invoke(this, EventArgs.Empty); });
		}
		public void Destroy() { }
	}
}
