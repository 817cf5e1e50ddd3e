// Stand-in for SocialWorker (SWorker): Twitter, LINE and mail posts print and report the device's answer
// on the next frame (Answer: Success unless set otherwise).
using System;

namespace SWorker
{
	public enum SocialWorkerResult { Success = 0, OK = 0, NotAvailable = 1, Error = 2, Cancel = 3 }

	public static class SocialWorker
	{
		public static SocialWorkerResult Answer = SocialWorkerResult.Success;
		static void Report(string what, Action<SocialWorkerResult> onResult)
		{
			Console.WriteLine("[SocialWorker] " + what);
			SocialWorkerResult r = Answer;
			UnityEngine.EngineHost.Later(() => onResult(r));
		}
		public static void PostTwitter(string message, string imagePath, Action<SocialWorkerResult> onResult) { Report("Twitter \"" + message + "\"", onResult); }
		public static void PostLine(string message, string imagePath, Action<SocialWorkerResult> onResult) { Report("LINE \"" + message + "\"", onResult); }
		public static void PostMail(string[] to, string[] cc, string[] bcc, string subject, string message, string imagePath, Action<SocialWorkerResult> onResult)
		{
			Report("mail to " + string.Join(",", to) + " \"" + subject + "\"", onResult);
		}
	}
}
