/*
 * Loads a FIVE W320H180 ad sized to the shorter screen edge and places it centred on screen once
 * it has loaded. A private listener keeps the owner and the two callbacks. On load it reads the
 * ad's size through the owner's field, adds the ad, sets sound from the BGM volume and calls
 * success. On any error it logs the code and calls error. SetListener runs before LoadAd, so the
 * callbacks are in place when the load starts. destroyAd removes, disposes and clears the ad, so
 * the size getters must not be called after it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

// FIVEバナー
public class AdBannerFIVE : _Ad_Interface {
	/// <summary>
	/// The nested listener reads this through _parent after the load. It is null after destroyAd.
	/// </summary>
	private FiveAdW320H180 FIVEbanner = null;
	// FIVEのリスナー
	private class AdBannerFIVElistener: FiveAdListener {
		private AdBannerFIVE _parent = null;
		private UnityAction<_Ad_Interface> _success;
		private UnityAction<_Ad_Interface> _error;
		public AdBannerFIVElistener(AdBannerFIVE parent, UnityAction<_Ad_Interface> success, UnityAction<_Ad_Interface> error) {
			_parent = parent;
			_success = success;
			_error = error;
		}
		public void OnFiveAdLoad(FiveAdInterface f) {
			Utility.LOG ("AdBannerFIVElistener:OnFiveAdLoad");
			// Centres the ad using integer halves. For example, a 640x360 ad on a 1280x720 screen
			// gives fx = 640 - 320 = 320 and fy = 360 - 180 = 180.
			int x = _parent.FIVEbanner.GetWidth ();
			int y = _parent.FIVEbanner.GetHeight ();
			int fx = Screen.width / 2 - x / 2;
			int fy = Screen.height / 2 - y / 2;
			_parent.FIVEbanner.Add (fx, fy);

			// 必要
			_parent.FIVEbanner.EnableSound (_Global.Instance.getBgmVolume() != 0.0f);
			
			// 成功時
			_success(_parent);
		}
		/// <summary>
		/// Each listed code is logged by name. A code not listed logs nothing but still reaches the
		/// error callback below.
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
		public void OnFiveAdClose(FiveAdInterface f) {
			Utility.LOG ("AdBannerFIVElistener:OnFiveAdClose");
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
	
	public AdBannerFIVE(GameObject parent
		, string spotId
		, UnityAction<_Ad_Interface> success
		, UnityAction<_Ad_Interface> error) 
	{
		// The second argument is the shorter of the screen's width and height, for example 720 on
		// a 1280x720 screen.
		FIVEbanner = new FiveAdW320H180 (spotId, Mathf.Min(Screen.width, Screen.height));
		// リスナースタート
		FIVEbanner.SetListener (new AdBannerFIVElistener (this, success, error));
		// ロードスタート
		FIVEbanner.LoadAd ();
	}
	
	// 破棄
	public override void destroyAd() {
		// Remove runs before Dispose. The field is then cleared, so no getter may be used
		// afterwards.
		FIVEbanner.Remove ();
		FIVEbanner.Dispose ();
		FIVEbanner = null;
	}
	public override int getWidth() {
		// Returns the size as the SDK reports it, with no screen scaling, unlike the AdMob banner.
		return FIVEbanner.GetWidth();
	}
	public override int getHeight() {
		return FIVEbanner.GetHeight();
	}
}
