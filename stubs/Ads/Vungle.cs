// Stand-in for the Vungle SDK: always has an ad, plays it to its end on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdFinishedEventArgs
{
	public bool IsCompletedView { get; set; }
}

public static class Vungle
{
	public static event Action<AdFinishedEventArgs> onAdFinishedEvent;

	static Vungle() { Engine.ResetHooks += () => onAdFinishedEvent = null; }

	public static void init(string androidAppId, string iosAppId, string winAppId) { }

	public static bool isAdvertAvailable() { return true; }

	public static void playAdWithOptions(Dictionary<string, object> options)
	{
		Console.WriteLine("[ads] Vungle video shown");
		Engine.Later(() => onAdFinishedEvent?.Invoke(new AdFinishedEventArgs { IsCompletedView = true }));
	}
}
