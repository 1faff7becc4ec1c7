// Stand-in for the Chartboost SDK: a rewarded video always loads and is watched to its end on a later frame.
using System;
using UnityEngine;

namespace ChartboostSDK
{
	public class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation();
	}

	public enum CBImpressionError { }

	public static class Chartboost
	{
		public static event Action<CBLocation, int> didCompleteRewardedVideo;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
		public static event Action<CBLocation> didCloseRewardedVideo;

		static Chartboost() { Engine.ResetHooks += () => { didCompleteRewardedVideo = null; didCloseRewardedVideo = null; }; }

		public static void CreateWithAppId(string appId, string appSignature) { }

		public static void showRewardedVideo(CBLocation location)
		{
			Console.WriteLine("[ads] Chartboost video shown");
			Engine.Later(() =>
			{
				didCompleteRewardedVideo?.Invoke(location, 1);
				didCloseRewardedVideo?.Invoke(location);
			});
		}
	}
}
