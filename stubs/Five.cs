// Stand-in for the Five ad SDK's base types (FiveAdBase, FiveAdListener, FiveAdInterface, FiveAdErrorCode,
// FiveAdFormat): an ad loads at once and reports to its listener on the next frame; the native side is
// the printing AndroidJavaClass. FiveAdBase.NoFill makes every load fail.
using System;
using UnityEngine;

public enum FiveAdFormat { VIDEO_REWARD, W320_H180, IN_FEED, CUSTOM_LAYOUT, INTERSTITIAL_LANDSCAPE }

public enum FiveAdErrorCode { NETWORK_ERROR, NO_CACHED_AD, NO_FILL, BAD_APP_ID, STORAGE_ERROR, INTERNAL_ERROR, UNSUPPORTED_OS_VERSION, INVALID_STATE, BAD_SLOT_ID, SUPPRESSED }

public interface FiveAdInterface { }

public interface FiveAdListener
{
	void OnFiveAdLoad(FiveAdInterface f);
	void OnFiveAdError(FiveAdInterface f, FiveAdErrorCode errorCode);
	void OnFiveAdClick(FiveAdInterface f);
	void OnFiveAdClose(FiveAdInterface f);
	void OnFiveAdStart(FiveAdInterface f);
	void OnFiveAdPause(FiveAdInterface f);
	void OnFiveAdResume(FiveAdInterface f);
	void OnFiveAdViewThrough(FiveAdInterface f);
	void OnFiveAdReplay(FiveAdInterface f);
}

public abstract class FiveAdBase : FiveAdInterface, IDisposable
{
	public static bool NoFill;
	static int _lastId;
	protected readonly AndroidJavaClass java = new AndroidJavaClass("five.FiveAdBridge");
	protected readonly int objId;
	FiveAdListener _listener;

	protected FiveAdBase(string slotId) { objId = ++_lastId; }
	public void SetListener(FiveAdListener listener) { _listener = listener; }
	public void LoadAd()
	{
		java.CallStatic("loadAd", objId);
		EngineHost.Later(() =>
		{
			if (_listener == null) return;
			if (NoFill) _listener.OnFiveAdError(this, FiveAdErrorCode.NO_FILL);
			else _listener.OnFiveAdLoad(this);
		});
	}
	public void EnableSound(bool enabled) { java.CallStatic("enableSound", objId, enabled); }
	public void Dispose() { java.CallStatic("dispose", objId); _listener = null; }
}
