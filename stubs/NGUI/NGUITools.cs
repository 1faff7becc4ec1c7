// Stand-in for the NGUI plug-in: NGUITools, Localization and UICamera.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state) { if (go != null) go.SetActive(state); }
}

// Reads "key = value" lines; Get gives the value, or the key itself when it is missing.
public static class Localization
{
	static Dictionary<string, string> s_texts = new Dictionary<string, string>();

	public static void Load(TextAsset asset)
	{
		s_texts = new Dictionary<string, string>();
		foreach (string line in asset.text.Split('\n'))
		{
			int i = line.IndexOf('=');
			if (i > 0) s_texts[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim().Replace("\\n", "\n");
		}
	}

	public static string Get(string key) { return s_texts.TryGetValue(key, out string v) ? v : key; }
}

// Sits on the UI camera; the camera that handles touches is currentCamera.
public class UICamera : MonoBehaviour
{
	public static Camera currentCamera;

	void Awake() { Update(); }
	void Update() { currentCamera = GetComponent<Camera>(); }
}
