// Stand-in for the Prime31 Google Play Game Services plug-in: signs in with PLAY_GAMES_PLAYER_ID and records what is sent.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class GPGPlayerInfo
	{
		public string playerId;
	}

	public static class GPGManager
	{
		public static Action<string> authenticationSucceededEvent, authenticationFailedEvent;

		static GPGManager() { Engine.ResetHooks += () => authenticationSucceededEvent = authenticationFailedEvent = null; }
	}

	public static class PlayGameServices
	{
		public static List<string> Records = new List<string>();
		static GPGPlayerInfo player;
		static bool debugLog;

		static PlayGameServices() { Engine.ResetHooks += () => { Records.Clear(); player = null; debugLog = false; }; }

		public static void enableDebugLog(bool enable) { debugLog = enable; }

		public static void authenticate()
		{
			// Sign-in happens a frame later, as the id in this environment variable, and fails
			// only when that value is empty; the real plug-in signs in through Google Play.
			string id = Environment.GetEnvironmentVariable("PLAY_GAMES_PLAYER_ID") ?? "g07315926480";
			if (debugLog) System.Diagnostics.Trace.WriteLine("play games: authenticating as " + id);
			Engine.Later(() =>
			{
				if (id == "")
				{
					player = null;
					Console.WriteLine("[play games] sign-in failed");
					GPGManager.authenticationFailedEvent?.Invoke("sign-in failed");
					return;
				}
				player = new GPGPlayerInfo { playerId = id };
				Console.WriteLine("[play games] signed in as " + id);
				GPGManager.authenticationSucceededEvent?.Invoke(id);
			});
		}

		public static bool isSignedIn() { return player != null; }

		public static GPGPlayerInfo getLocalPlayerInfo() { return player; }

		public static void unlockAchievement(string achievementId, bool showsCompletionNotification) { Record("achievement " + achievementId + " unlocked"); }

		public static void setAchievementSteps(string achievementId, int steps) { Record("achievement " + achievementId + " steps " + steps); }

		public static void submitScore(string leaderboardId, long score, string scoreTag) { Record("score " + score + " on " + leaderboardId); }

		public static void showAchievements() { Record("achievements shown"); }

		public static void showLeaderboards() { Record("leaderboards shown"); }

		static void Record(string what)
		{
			if (player == null) what = "not signed in, ignored: " + what;
			else Records.Add(what);
			Console.WriteLine("[play games] " + what);
		}
	}
}
