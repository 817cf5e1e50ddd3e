// Stand-in for the AppLovin SDK (static AppLovin): ads load and show at once; its events reach the
// listener object by SendMessage("onAppLovinEventReceived", EVENT). AppLovin.NoFill makes every load fail.
using System;
using UnityEngine;

public static class AppLovin
{
	public static bool NoFill;
	static string _listener;
	static bool _interReady, _rewardReady;

	static void Send(string ev)
	{
		Console.WriteLine("[AppLovin] " + ev);
		GameObject g = _listener == null ? null : GameObject.Find(_listener);
		if (g != null) g.SendMessage("onAppLovinEventReceived", ev);
	}

	public static void SetSdkKey(string key) { }
	public static void InitializeSdk() { Console.WriteLine("[AppLovin] initialized"); }
	public static void SetUnityAdListener(string gameObjectName) { _listener = gameObjectName; }

	public static bool HasPreloadedInterstitial() { return _interReady; }
	public static void PreloadInterstitial()
	{
		EngineHost.Later(() => { _interReady = !NoFill; Send(NoFill ? "LOADINTERFAILED" : "LOADEDINTER"); });
	}
	public static void ShowInterstitial()
	{
		if (!_interReady) { EngineHost.Later(() => Send("LOADINTERFAILED")); return; }
		_interReady = false;
		EngineHost.Later(() => { Send("DISPLAYEDINTER"); Send("HIDDENINTER"); });
	}

	public static bool IsIncentInterstitialReady() { return _rewardReady; }
	public static void LoadRewardedInterstitial()
	{
		EngineHost.Later(() => { _rewardReady = !NoFill; Send(NoFill ? "LOADREWARDEDFAILED" : "LOADEDREWARDED"); });
	}
	public static void ShowRewardedInterstitial()
	{
		if (!_rewardReady) { EngineHost.Later(() => Send("LOADREWARDEDFAILED")); return; }
		_rewardReady = false;
		// Reports display, reward approval and hide in one go with no playback, unlike the real
		// SDK, where these follow the video.
		EngineHost.Later(() => { Send("DISPLAYEDINTER"); Send("REWARDAPPROVEDINFO"); Send("HIDDENINTER"); });
	}
}
