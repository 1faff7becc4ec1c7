// Stand-in for the AdMob banner and interstitial plug-in: full-page ads are always shown.
using System;
using UnityEngine;

public class AdMobManager : MonoBehaviour
{
	public static AdMobManager Instance { get; private set; }

	public int m_minScreenWidth = 800;
	public int m_minScreenHeight = 480;
	bool m_banner;

	static AdMobManager() { Engine.ResetHooks += () => Instance = null; }

	void Awake()
	{
		Instance = this;
		// Only a root object can be kept across scenes.
		transform.parent = null;
		DontDestroyOnLoad(gameObject);
	}

	public void initializeAdMob() { Console.WriteLine("[ads] AdMob started"); }

	public bool ShowFullPageAd(bool isTest)
	{
		Console.WriteLine("[ads] AdMob interstitial shown");
		return true;
	}

	public void ShowAdMob()
	{
		m_banner = true;
		Console.WriteLine("[ads] AdMob banner shown");
	}

	public void HideAdMob()
	{
		if (m_banner) Console.WriteLine("[ads] AdMob banner hidden");
		m_banner = false;
	}
}
