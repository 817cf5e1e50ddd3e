/*
 * Shows a full-screen AppLovin interstitial, rewarded or not, through the SDK's Unity plugin.
 * Results come back through an AppLovinListener on the "GameController" object, which this class
 * finds or adds and gives the callbacks.
 */
using UnityEngine;
using UnityEngine.Events;

public class AppLovinWrapper : _Ad_Interface {
    private AppLovinListener _listener;
    public bool _isReward;

    public AppLovinWrapper (bool reward, GameObject parent, UnityEngine.Events.UnityAction<_Ad_Interface> success, UnityEngine.Events.UnityAction<_Ad_Interface> error) {
        _isReward = reward;

        GameObject gcg = GameObject.Find("GameController");
        // The SDK sends its events to the GameObject with this name, so the listener component is
        // kept on that same object.
        AppLovin.SetUnityAdListener (gcg.name);
        _listener = gcg.GetComponent<AppLovinListener>();
        if (null == _listener) {
            _listener = gcg.AddComponent<AppLovinListener>();
        }

        // A ready ad is shown at once with a no-op callback; otherwise loading starts and the
        // listener gets a callback that shows the ad.
        if (reward) {
            if (AppLovin.IsIncentInterstitialReady ()) {
                _listener.setListener(this, success, error, delegate() { });
                AppLovin.ShowRewardedInterstitial ();
			} else {
                _listener.setListener(this, success, error, delegate() { AppLovin.ShowRewardedInterstitial(); });
                AppLovin.LoadRewardedInterstitial ();
			}
        }
        else {
            if (AppLovin.HasPreloadedInterstitial()) {
                _listener.setListener(this, success, error, delegate() { });
                AppLovin.ShowInterstitial();
			} else {
                _listener.setListener(this, success, error, delegate() { AppLovin.ShowInterstitial(); });
                AppLovin.PreloadInterstitial();
			}
        }
    }

    /// <summary>
    /// spotId is passed as the SDK key, and an interstitial is preloaded so a later non-rewarded
    /// request can show without waiting.
    /// </summary>
    public static void init(string spotId) {
        AppLovin.SetSdkKey (spotId);
        AppLovin.InitializeSdk ();
        AppLovin.PreloadInterstitial ();
    }
    public override void destroyAd() {
    }
    public override int getWidth() {
        return Screen.width;
    }
    public override int getHeight() {
        return Screen.height;
    }
}
