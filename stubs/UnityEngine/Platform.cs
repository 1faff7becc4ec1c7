// Stand-in for the Unity engine: application, time, input, screen, device, saved preferences and resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { Android, IPhonePlayer }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { English, Korean, Japanese, Chinese, French, German, Italian, Spanish }
	public enum KeyCode { None, Escape, Q }
	public static class SleepTimeout { public const int NeverSleep = -1; }

	public static class Application
	{
		public static int targetFrameRate;
		/// <summary>
		/// Always Android here, whatever the host; Unity reports the platform the player runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".base-defence");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static SystemLanguage systemLanguage
		{
			get { return Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE"), true, out SystemLanguage l) ? l : SystemLanguage.English; }
		}

		public static NetworkReachability internetReachability
		{
			// Depends only on whether GAME_SERVER is set, with no real network check as in Unity.
			get { return string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER")) ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		public static void LoadLevel(string name) { Engine.LoadLevel(name); }
		public static void LoadLevel(int index) { Engine.LoadLevel(Engine.Scenes[index]); }
		public static void Quit() { PlayerPrefs.Save(); Engine.QuitRequested = true; }
		/// <summary>
		/// Only prints the URL; Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("open URL: " + url); }
	}

	public static class Screen
	{
		public static int width = 1067, height = 640;
		public static int sleepTimeout;
	}

	public static class Time
	{
		public static float timeScale = 1f;
		public static float deltaTime { get; internal set; }
		/// <summary>
		/// No smoothing here: this equals deltaTime, while Unity smooths it over frames.
		/// </summary>
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float realtimeSinceStartup { get; internal set; }
	}

	public struct Touch
	{
		public Vector2 position;
	}

	public static class Input
	{
		static Touch? s_touch;
		static HashSet<KeyCode> s_keysUp = new HashSet<KeyCode>();

		public static void SetTouch(float x, float y)
		{
			s_touch = new Touch { position = new Vector2(x, y) };
		}
		public static void Release() { s_touch = null; }
		public static void PressKey(KeyCode key) { s_keysUp.Add(key); }
		internal static void EndFrame()
		{
			s_keysUp.Clear();
		}

		public static bool GetKeyUp(KeyCode key) { return s_keysUp.Contains(key); }
		public static bool GetMouseButton(int button) { return button == 0 && s_touch.HasValue; }
		public static int touchCount { get { return s_touch.HasValue ? 1 : 0; } }
		public static Vector3 mousePosition { get { return s_touch.HasValue ? (Vector3)s_touch.Value.position : Vector3.zero; } }
		public static Touch[] touches { get { return s_touch.HasValue ? new[] { s_touch.Value } : new Touch[0]; } }
	}

	public static class SystemInfo
	{
		public static string operatingSystem { get { return "Android OS (" + Environment.OSVersion + ")"; } }
		public static string deviceModel { get { return Environment.OSVersion.Platform.ToString(); } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static string deviceUniqueIdentifier
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "device_id");
				if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
				return File.ReadAllText(file).Trim();
			}
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string[]> s_prefs;
		static string s_file;

		static Dictionary<string, string[]> Prefs
		{
			get
			{
				if (s_prefs == null)
				{
					s_file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
					s_prefs = File.Exists(s_file) ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(s_file)) : new Dictionary<string, string[]>();
				}
				return s_prefs;
			}
		}

		internal static void Unload() { s_prefs = null; }
		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { Prefs.Remove(key); }
		public static void SetInt(string key, int value) { Prefs[key] = new[] { "int", value.ToString() }; }
		public static void SetString(string key, string value) { Prefs[key] = new[] { "string", value }; }
		public static int GetInt(string key, int defaultValue = 0)
		{
			return Prefs.TryGetValue(key, out string[] v) && v[0] == "int" ? int.Parse(v[1]) : defaultValue;
		}
		public static string GetString(string key, string defaultValue = "")
		{
			return Prefs.TryGetValue(key, out string[] v) && v[0] == "string" ? v[1] : defaultValue;
		}
		public static void Save()
		{
			if (s_prefs != null) File.WriteAllText(s_file, JsonSerializer.Serialize(s_prefs));
		}
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
	}

	public static class Resources
	{
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		/// <summary>
		/// The type argument is ignored: the first file whose extensionless path matches
		/// case-insensitively is loaded, a .png as Texture2D and anything else as TextAsset. Unity
		/// returns only an asset of the requested type.
		/// </summary>
		public static Object Load(string path, Type type)
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
			string file = Directory.Exists(dir) ? Directory.EnumerateFiles(dir, "*", SearchOption.AllDirectories).FirstOrDefault(f =>
				string.Equals(Path.ChangeExtension(Path.GetRelativePath(dir, f), null).Replace('\\', '/'), path, StringComparison.OrdinalIgnoreCase)) : null;
			if (file == null) return Engine.Prefab(path);
			byte[] data = File.ReadAllBytes(file);
			if (file.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
			{
				Texture2D tex = new Texture2D(1, 1) { name = Path.GetFileNameWithoutExtension(file) };
				tex.LoadImage(data);
				return tex;
			}
			return new TextAsset { name = Path.GetFileNameWithoutExtension(file), bytes = data };
		}
		public static void UnloadUnusedAssets() { }
	}

	public static class LayerMask
	{
		public static int NameToLayer(string layerName)
		{
			int i = Array.IndexOf(new[] { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" }, layerName);
			return i;
		}
	}
}
