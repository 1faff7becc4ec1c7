// Stand-in for the AdColony SDK: every zone has a rewarded (V4VC) video, played to its end on a later frame.
using System;
using UnityEngine;

public static class AdColony
{
	public static Action<bool, string, int> OnV4VCResult;
	public static Action<bool> OnVideoFinished;

	static AdColony() { Engine.ResetHooks += () => { OnV4VCResult = null; OnVideoFinished = null; }; }

	public static void Configure(string appVersion, string appId, params string[] zoneIds) { }

	public static bool IsV4VCAvailable(string zoneId) { return true; }

	public static void ShowV4VC(bool popupResult, string zoneId)
	{
		Console.WriteLine("[ads] AdColony video shown (" + zoneId + ")");
		Engine.Later(() =>
		{
			OnV4VCResult?.Invoke(true, "reward", 1);
			OnVideoFinished?.Invoke(true);
		});
	}
}
