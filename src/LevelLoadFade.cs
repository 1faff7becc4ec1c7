/*
 * Fades to a colour or texture, loads a level by index and fades back. The singleton is only an
 * entry point: each FadeAndLoadLevel call builds its own "Fade" object with a GUITexture and a
 * second LevelLoadFade that runs DoFade.
 */
using UnityEngine;
using System.Collections;

public class LevelLoadFade : MonoBehaviour
{
	static LevelLoadFade m_Instance = null;
	/// <summary>
	/// The component added to a "Fade" object is never stored here, so this remains the single
	/// entry-point instance.
	/// </summary>
	public static LevelLoadFade Instance
	{
		get
		{
			if (m_Instance == null)
			{
				var gameObject = new GameObject("LevelLoadFade");
				m_Instance = gameObject.AddComponent<LevelLoadFade>();
			}
			return m_Instance;
		}
	}

	void Start ()
	{
	}
	void Update()
	{
	}
    
	public void FadeAndLoadLevel(int level, Texture2D fadeTexture, float fadeLength)
	{
		// A null texture falls back to a plain white fade.
		if (fadeTexture == null) {
			FadeAndLoadLevel(level, Color.white, fadeLength);
			return;
		}
		
		GameObject fadePlane = new GameObject("Fade");
		fadePlane.AddComponent<LevelLoadFade>();
		fadePlane.AddComponent<GUITexture>();
		fadePlane.transform.position = new Vector3(0.5f, 0.5f, 1000f);
		fadePlane.GetComponent<GUITexture>().texture = fadeTexture;
		LevelLoadFade tempWithTexture = (LevelLoadFade)fadePlane.GetComponent("LevelLoadFade");
		tempWithTexture.StartCoroutine(tempWithTexture.DoFade(level, fadeLength, false));
	}
	
	public void FadeAndLoadLevel(int level, Color color, float fadeLength)
	{
		// A 1x1 texture of the requested colour. Apply uploads the pixel, and passing true lets
		// DoFade destroy this texture, while a caller's texture is left alone.
		Texture2D tempTexture = new Texture2D(1, 1);
		tempTexture.SetPixel(0, 0, color);
		tempTexture.Apply();
		
		GameObject fadePlane = new GameObject("Fade");
		fadePlane.AddComponent<LevelLoadFade>();
		fadePlane.AddComponent<GUITexture>();
		fadePlane.transform.position = new Vector3(0.5f, 0.5f, 1000f);
		fadePlane.GetComponent<GUITexture>().texture = tempTexture;
		DontDestroyOnLoad(tempTexture);
		
		LevelLoadFade tempWithoutTexture = (LevelLoadFade)fadePlane.GetComponent("LevelLoadFade");
		tempWithoutTexture.StartCoroutine(tempWithoutTexture.DoFade(level, fadeLength, true));
	}
	
	IEnumerator DoFade(int level, float fadeLength, bool destroyTexture)
	{
		// The fade object survives the level load, so the fade-in plays over the new scene.
		DontDestroyOnLoad(gameObject);
		Color tempColor;
		
		tempColor = GetComponent<GUITexture>().color;
		tempColor.a = 0f;
		GetComponent<GUITexture>().color = tempColor;
		
		float time = 0f;
		while (time < fadeLength)
		{
			time += Time.deltaTime;
			tempColor = GetComponent<GUITexture>().color;
			// Alpha is time/fadeLength; for example, with fadeLength 2 and time 0.5 it is 0.25.
			tempColor.a = Mathf.InverseLerp(0f, fadeLength, time);
			
			GetComponent<GUITexture>().color = tempColor;
			yield return 0;
		}
		
		tempColor = GetComponent<GUITexture>().color;
		tempColor.a = 1f;
		GetComponent<GUITexture>().color = tempColor;
		yield return 0;
		
		// The screen is held fully opaque for one frame before loading.
		Application.LoadLevel(level);
		
		time = 0f;
		while (time < fadeLength)
		{
			time += Time.deltaTime;
			tempColor = GetComponent<GUITexture>().color;
			// Reversed bounds give 1 - time/fadeLength, so alpha falls back toward 0.
			tempColor.a = Mathf.InverseLerp(fadeLength, 0f, time);
			GetComponent<GUITexture>().color = tempColor;
			
			yield return 0;
		}
		
		tempColor = GetComponent<GUITexture>().color;
		tempColor.a = 0f;
		GetComponent<GUITexture>().color = tempColor;
		yield return 0;
		
		// Destroy takes effect at the end of the frame, so the next line can still read the
		// GUITexture.
		Destroy(gameObject);
		if (destroyTexture)
			Destroy(GetComponent<GUITexture>().texture);
	}
}
