// Stand-in for the Unity Ads SDK: always ready, plays a rewarded video to its end on a later frame.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Finished,
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static void Initialize(string gameId) { }

		public static bool IsReady() { return true; }

		public static void Show(string zoneId, ShowOptions options)
		{
			Console.WriteLine("[ads] Unity Ads video shown (" + zoneId + ")");
			Engine.Later(() => options.resultCallback?.Invoke(ShowResult.Finished));
		}
	}
}
