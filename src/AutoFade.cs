/*
 * A persistent singleton that covers the screen, loads a scene and uncovers it again. LoadLevel
 * starts Fade, which raises m_alpha through DrawQuad while OnGUI draws the loading texture tinted
 * black at that alpha. Fade then loads the relay scene, frees memory and lowers m_alpha. Callers
 * wanting a loading screen call start_loading, and must later call stop_loading, because the
 * fade-in waits for it.
 */
using UnityEngine;
using System;
using System.Collections;

public class AutoFade : MonoBehaviour
{
	// Fields
	public Material m_Material;
	public bool m_Fading= false;
	public Texture2D m_texLoading;
	public bool m_isLoadScreen = false;
	public bool m_didCheckLoading = false;
	bool m_isLoading = false;
	private string m_LevelName = "GameToChange";

	public float m_alpha=0;

	private Color m_color = new Color(0, 0, 0, 0);

	void Awake()
	{
		// The object survives scene loads, so the Fade coroutine keeps running after
		// Application.LoadLevel. A copy placed in a scene also becomes m_Instance.
		DontDestroyOnLoad(this);
		m_Instance = this;
		Shader shader = Shader.Find("Plane/No zTest");
		this.m_Material = new Material(shader);
		this.m_texLoading = (Texture2D)Resources.Load("Data/tLoading", typeof(Texture2D));
	}

	static AutoFade m_Instance = null;
	public static AutoFade Instance
	{
		get
		{
			if (m_Instance == null)
			{
				var gameObject = new GameObject("AutoFade");
				m_Instance = gameObject.AddComponent<AutoFade>();
			}
			return m_Instance;
		}
	}
	public static bool Fading
	{
		get { return Instance.m_Fading; }
	}

	public static void DrawQuad(Color aColor, float aAlpha)
	{
		AutoFade.Instance.m_alpha = aAlpha;
	}

	void OnGUI()
	{
		Color clr = GUI.color;
		if (m_Fading)
		{
			m_color.a = Instance.m_alpha;
			GUI.color = m_color;
			define.Instance.DrawTextureWithTexCoords(m_texLoading, 0, 0, Screen.width, Screen.height, 0, 0, 16, 16);
		}
		GUI.color = clr;
		
		if ((m_isLoadScreen)&&(m_isLoading))
		{
			define.Instance.DrawTextureWithTexCoords(m_texLoading, 0, 0, Screen.width, Screen.height, 0,200,500, 100);
			// Below 800 wide, the 404x178 graphic is scaled against 1067x640 and then halved; for
			// example, width 640 gives kx 0.6 and a drawn width of 404*0.6/2 = 121.2.
			if (define.screenwidth >= 800)
			{
				define.Instance.DrawTextureWithTexCoords(m_texLoading, (Screen.width/2)-100-102, (Screen.height/2)-90/2-89/2, 404, 178, 0,0,404, 178);
			}
			else
			{
				float kx = define.screenwidth/1067f;
				float ky = define.screenheight/640f;
				define.Instance.DrawTextureWithTexCoords(m_texLoading, Screen.width/2-101*kx, Screen.height/2-45*ky, 404*kx/2, 178*ky/2, 0,0,404, 178);
			}
		}
	}

	public void start_loading()
	{
		m_isLoadScreen = true;
		m_didCheckLoading = true;
	}
	public void stop_loading()
	{
		m_isLoadScreen = false;
		m_isLoading = false;
	}

	private IEnumerator Fade(float aFadeOutTime, float aFadeInTime, Color aColor)
	{
		float t = 0.0f;
		// t rises from 0 to 1 over aFadeOutTime seconds. Clamp01 makes it land on exactly 1, which
		// ends the loop.
		while (t < 1.0f)
		{
			yield return new WaitForEndOfFrame();
			t = Mathf.Clamp01(t + Time.smoothDeltaTime / aFadeOutTime);
			DrawQuad(aColor, t);
		}
		if (m_isLoadScreen)
		{
			m_isLoading = true;
			yield return new WaitForSeconds(1.0f);
		}
		GameToLobby.m_to_name = m_LevelName;
		// Loads build index 0, not the target. The target name is handed over through
		// GameToLobby.m_to_name.
		Application.LoadLevel(0);
		GC.Collect();
		GC.WaitForPendingFinalizers();
		Resources.UnloadUnusedAssets();
		while (m_isLoadScreen) yield return new WaitForSeconds(1.0f);
		m_didCheckLoading = false;
		while (t > 0.0f)
		{
			yield return new WaitForEndOfFrame();
			t = Mathf.Clamp01(t - Time.smoothDeltaTime / aFadeInTime);
			DrawQuad(aColor, t);
		}
		m_Fading = false;
        UIEventListener._OnClickEnabledTime = 0;
        GameObject gamestate = GameObject.FindWithTag("GameState");
        if (gamestate != null)
        {
            gamestate.SendMessage("did_fade_end", SendMessageOptions.DontRequireReceiver);
        }
	}

	private void StartFade(float aFadeOutTime, float aFadeInTime, Color aColor)
	{
		m_Fading = true;
		StartCoroutine(Fade(aFadeOutTime, aFadeInTime, aColor));
	}

    public static void LoadLevel(string aLevelName, float aFadeOutTime, float aFadeInTime, Color aColor)
	{
		// A request made during a running fade is dropped, not queued.
		if (Fading)
			return;
        Instance.m_LevelName = aLevelName;
        Instance.StartFade(aFadeOutTime, aFadeInTime, aColor);
	}
}
