// Stand-in for the Adjust SDK (com.adjust.sdk): start and event tracking print.
using System;

namespace com.adjust.sdk
{
	public enum AdjustEnvironment { Sandbox, Production }
	public enum AdjustLogLevel { Verbose, Debug, Info, Warn, Error, Assert, Suppress }

	public class AdjustConfig
	{
		internal readonly string appToken;
		internal readonly AdjustEnvironment environment;
		public AdjustConfig(string appToken, AdjustEnvironment environment) { this.appToken = appToken; this.environment = environment; }
		public void setLogLevel(AdjustLogLevel level) { }
		public void setSendInBackground(bool value) { }
		public void setEventBufferingEnabled(bool value) { }
		public void setLaunchDeferredDeeplink(bool value) { }
	}

	public class AdjustEvent
	{
		internal readonly string token;
		internal double revenue;
		internal string currency, transactionId;
		public AdjustEvent(string eventToken) { token = eventToken; }
		public void setRevenue(double amount, string currency) { revenue = amount; this.currency = currency; }
		public void setTransactionId(string id) { transactionId = id; }
	}

	public static class Adjust
	{
		/// <summary>
		/// Only prints here, and the config setters store nothing; the real Adjust SDK starts
		/// tracking and sends events to its servers.
		/// </summary>
		public static void start(AdjustConfig config) { Console.WriteLine("[Adjust] start " + config.appToken + " " + config.environment); }
		public static void setEnabled(bool enabled) { }
		public static void trackEvent(AdjustEvent e) { Console.WriteLine("[Adjust] event " + e.token + " " + e.revenue + " " + e.currency); }
	}
}
