using UnityEngine;
using System;

public class GameToLobby : MonoBehaviour {
	public static string m_to_name = "GameLogo";
	// Use this for initialization
	void Awake () {
	}
	
	void OnDestroy () {
		
	}

	/// <summary>
	/// Relay scene: it frees memory, then loads m_to_name, which AutoFade sets before loading it.
	/// </summary>
	void Start () {
        GC.Collect(); GC.WaitForPendingFinalizers();
        Resources.UnloadUnusedAssets();

		Application.LoadLevel(m_to_name);
	}



	// Update is called once per frame
    void Update()
    {
	}
}
