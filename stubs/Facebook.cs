// Stand-in for the Facebook SDK (Facebook.Unity): init, app events and the share dialog print and report success.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public interface IResult { string Error { get; } bool Cancelled { get; } }
	public interface IShareResult : IResult { }
	public delegate void FacebookDelegate<T>(T result) where T : IResult;
	public enum ShareDialogMode { AUTOMATIC, NATIVE, WEB, FEED }

	class ShareResult : IShareResult
	{
		public string Error { get { return null; } }
		public bool Cancelled { get { return false; } }
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return false; } }
		public static class Mobile { public static ShareDialogMode ShareDialogMode { get; set; } }

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
		{
			IsInitialized = true;
			Console.WriteLine("[Facebook] initialized");
			UnityEngine.EngineHost.Later(() => onInitComplete());
		}
		public static void ActivateApp() { Console.WriteLine("[Facebook] ActivateApp"); }
		public static void LogPurchase(float amount, string currency, Dictionary<string, object> parameters)
		{
			Console.WriteLine("[Facebook] LogPurchase " + amount + " " + currency);
		}
		/// <summary>
		/// Always reports success on the next frame without showing a dialog, whereas the real SDK
		/// returns the user's error or cancel.
		/// </summary>
		public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, FacebookDelegate<IShareResult> callback)
		{
			Console.WriteLine("[Facebook] ShareLink " + contentURL + " \"" + contentDescription + "\"");
			UnityEngine.EngineHost.Later(() => callback(new ShareResult()));
		}
	}
}
