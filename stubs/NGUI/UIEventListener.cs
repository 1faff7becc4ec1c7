// Stand-in for the NGUI plug-in: UIEventListener (click delegates and the game's click-timing gate).
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public VoidDelegate onClick;

	// Clicks are refused before this time (Time.realtimeSinceStartup); 0 lets them through at once.
	public static float _OnClickEnabledTime;
	const float ClickGap = 1f / 40f;
	static float s_lastClick = -1f;

	static UIEventListener() { Engine.ResetHooks += () => { _OnClickEnabledTime = 0f; s_lastClick = -1f; }; }

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener l = go.GetComponent<UIEventListener>();
		return l != null ? l : go.AddComponent<UIEventListener>();
	}

	// Called last in a scene's LateUpdate: a click of this frame closes the gate for ClickGap after it.
	public static void UpdateClickEnabledTime()
	{
		if (s_lastClick < 0f) return;
		_OnClickEnabledTime = s_lastClick + ClickGap;
		s_lastClick = -1f;
	}

	static bool canClick
	{
		get
		{
			float wait = _OnClickEnabledTime - Time.realtimeSinceStartup;
			return wait <= 0f || wait > ClickGap;
		}
	}

	// A touch released on the object: reaches onClick only when the object is active, its collider enabled and the gate open.
	public static bool Click(GameObject go)
	{
		UIEventListener l = go.GetComponent<UIEventListener>();
		Collider c = go.GetComponent<Collider>();
		if (!go.activeInHierarchy || (c != null && !c.enabled) || l == null || l.onClick == null || !canClick) return false;
		s_lastClick = Time.realtimeSinceStartup;
		l.onClick(go);
		return true;
	}
}
