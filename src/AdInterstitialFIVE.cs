/*
 * Loads a FIVE in-feed ad sized to the shorter screen edge, centres it when loaded, and reports
 * success or error through the constructor's callbacks. A nested listener keeps the owner and the
 * callbacks and reads the ad's size through the owner's field. It logs every other SDK event, and
 * closing the ad resets orientation to LandscapeLeft. The listener is attached before LoadAd
 * starts. The size getters return the screen size rather than the ad's size.
 */
using UnityEngine;
using UnityEngine.Events;

// FIVEインタースティシャル
public class AdInterstitialFIVE : _Ad_Interface {
	/// <summary>
	/// The listener reads this after load. It is null after destroyAd.
	/// </summary>
	private FiveAdInFeed FIVEinterstitial = null;

	// FIVEのリスナー
	private class AdInterstitialFIVElistener: FiveAdListener {
		private AdInterstitialFIVE _parent = null;
		private UnityAction<_Ad_Interface> _success;
		private UnityAction<_Ad_Interface> _error;
		public AdInterstitialFIVElistener(AdInterstitialFIVE parent, UnityAction<_Ad_Interface> success, UnityAction<_Ad_Interface> error) {
			_parent = parent;
			_success = success;
			_error = error;
		}
		/// <summary>
		/// Unlike the banner listener, this one applies no sound setting after load.
		/// </summary>
		public void OnFiveAdLoad(FiveAdInterface f) {
			Utility.LOG ("AdBannerFIVElistener:OnFiveAdLoad");
			int x = _parent.FIVEinterstitial.GetWidth ();
			int y = _parent.FIVEinterstitial.GetHeight ();
			// Centres the ad using integer halves. For example, a 700x394 ad on a 1280x720 screen
			// gives fx = 640 - 350 = 290 and fy = 360 - 197 = 163.
			int fx = Screen.width / 2 - x / 2;
			int fy = Screen.height / 2 - y / 2;
			_parent.FIVEinterstitial.Add (fx, fy);

			// 成功時
			_success(_parent);
		}
		/// <summary>
		/// Only the listed codes are logged, but every code, listed or not, ends in the error
		/// callback.
		/// </summary>
		public void OnFiveAdError(FiveAdInterface f, FiveAdErrorCode errorCode) {
			if(errorCode == FiveAdErrorCode.BAD_APP_ID) {
				Utility.LOG ("FiveAdErrorCode.BAD_APP_ID");
			}
			if(errorCode == FiveAdErrorCode.BAD_SLOT_ID) {
				Utility.LOG ("FiveAdErrorCode.BAD_SLOT_ID");
			}
			if(errorCode == FiveAdErrorCode.INTERNAL_ERROR) {
				Utility.LOG ("FiveAdErrorCode.INTERNAL_ERROR");
			}
			if(errorCode == FiveAdErrorCode.INVALID_STATE) {
				Utility.LOG ("FiveAdErrorCode.INVALID_STATE");
			}
			if(errorCode == FiveAdErrorCode.NETWORK_ERROR) {
				Utility.LOG ("FiveAdErrorCode.NETWORK_ERROR");
			}
			if(errorCode == FiveAdErrorCode.NO_CACHED_AD) {
				Utility.LOG ("FiveAdErrorCode.NO_CACHED_AD");
			}
			if(errorCode == FiveAdErrorCode.NO_FILL) {
				Utility.LOG ("FiveAdErrorCode.NO_FILL");
			}
			if(errorCode == FiveAdErrorCode.STORAGE_ERROR) {
				Utility.LOG ("FiveAdErrorCode.STORAGE_ERROR");
			}
			if(errorCode == FiveAdErrorCode.SUPPRESSED) {
				Utility.LOG ("FiveAdErrorCode.SUPPRESSED");
			}
			if(errorCode == FiveAdErrorCode.UNSUPPORTED_OS_VERSION) {
				Utility.LOG ("FiveAdErrorCode.UNSUPPORTED_OS_VERSION");
			}
			
			// エラーハンドリング　おそらく取得失敗だみたいな感じ
			_error(_parent);
		}
		public void OnFiveAdClick(FiveAdInterface f) {
			Utility.LOG ("AdBannerFIVElistener:OnFiveAdClick");
		}
		/// <summary>
		/// Closing only restores orientation and calls neither callback; success was already
		/// reported when the ad loaded.
		/// </summary>
		public void OnFiveAdClose(FiveAdInterface f) {
			Utility.LOG ("AdBannerFIVElistener:OnFiveAdClose");
			Screen.orientation = ScreenOrientation.LandscapeLeft;
		}
		public void OnFiveAdStart(FiveAdInterface f) {
			Utility.LOG ("AdBannerFIVElistener:OnFiveAdStart");
		}
		public void OnFiveAdPause(FiveAdInterface f) {
			Utility.LOG ("AdBannerFIVElistener:OnFiveAdPause");
		}
		public void OnFiveAdResume(FiveAdInterface f) {
			Utility.LOG ("AdBannerFIVElistener:OnFiveAdResume");
		}
		public void OnFiveAdViewThrough(FiveAdInterface f) {
			Utility.LOG ("AdBannerFIVElistener:OnFiveAdViewThrough");
		}
		public void OnFiveAdReplay(FiveAdInterface f) {
			Utility.LOG ("AdBannerFIVElistener:OnFiveAdReplay");
		}
	} 
	
	public AdInterstitialFIVE(GameObject parent
		, string spotId
		, UnityAction<_Ad_Interface> success
		, UnityAction<_Ad_Interface> error) 
	{
		// The second argument is the shorter screen edge, for example 1080 on a 1920x1080 screen.
		FIVEinterstitial = new FiveAdInFeed (spotId, Mathf.Min(Screen.width, Screen.height));
		// リスナースタート
		FIVEinterstitial.SetListener (new AdInterstitialFIVElistener (this, success, error));
		// ロードスタート
		FIVEinterstitial.LoadAd ();
	}
	// 破棄
	public override void destroyAd() {
		// Disposes the ad and clears the field, so nothing may touch the ad afterwards.
		FIVEinterstitial.Dispose ();
		FIVEinterstitial = null;
	}
	
	public override int getWidth() {
		return Screen.width;
	}
	
	public override int getHeight() {
		return Screen.height;
	}
}
