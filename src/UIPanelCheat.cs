/*
 * Text command box. OnEnable clears the label and opens the touch keyboard. getMessage copies the
 * UIInput label into m_strName, and onClickOK reads m_strName, lowercases it and accepts only
 * input that splits into exactly two space-separated words. "gold N" adds N coins, refreshes the
 * main panel and saves. "enemyhp1 true/false" stores a PlayerPrefs flag. "video X" plays a test
 * video ad behind the loading window, and "interstitial admob" shows an AdMob full-page ad.
 * Commands it doesn't recognise leave the panel open.
 */
using UnityEngine;

public class UIPanelCheat : UIPanelBasic {
	[SerializeField] private GameObject m_btnExit;
	[SerializeField] private GameObject m_btnOK;

	[SerializeField] private UILabel m_strName;
	[SerializeField] private UIInput m_input;
	/// <summary>
	/// Keyboard handle: opened when the panel is enabled and released when it is disabled.
	/// </summary>
	private TouchScreenKeyboard m_keyboard;
	
	private void Awake() {
		define.Instance.AddClickEventListener(m_btnExit, onClickExit);
		define.Instance.AddClickEventListener(m_btnOK, onClickOK);
	}

	private void Start() {
	}
	
	void OnEnable() {
		m_strName.text = string.Empty;
        EnableKeyboard();
	}

	void OnDisable() {
		// Hides the keyboard and drops the reference, so the next OnEnable opens a fresh one.
		if(m_keyboard != null) {
			m_keyboard.active = false;
			m_keyboard = null;
		}
	}
	
	void Update () {
	}

	public void Show() {
	}

    private void EnableKeyboard()
    {
        // Reuses an existing keyboard that is only hidden instead of opening a second one.
        if (m_keyboard == null)
        {
            m_keyboard = TouchScreenKeyboard.Open(string.Empty);
        }
        else if (!m_keyboard.active)
        {
            m_keyboard.active = true;
        }

        m_input.enabled = true;
        m_input.Set(string.Empty);
        m_input.isSelected = true;
        m_strName.text = string.Empty;
    }

	public void getMessage()
	{
		// onClickOK reads m_strName rather than the input field, so the typed text only counts
		// once this copy has run.
		m_strName.text = m_input.label.text;
	}

	private void onClickExit(GameObject go)
	{
		OnOut();
	}
	
	private void onClickOK(GameObject go)
	{
		string strMessage = m_strName.text;
		strMessage = strMessage.ToLower();

		if (string.IsNullOrEmpty(strMessage))
		{
			return;
		}

		// Splits on single spaces, so "gold  100" with two spaces yields three parts and is
		// rejected.
		string[] strWords  = strMessage.Split(new char[] {' '});
		if (strWords.Length != 2)
		{
			return;
		}

		bool reload = false;
		if (strWords[0] == "gold")
		{
			int checkCoin = 0;
			// A non-numeric amount leaves reload false and the panel stays open. Negative numbers
			// parse too, and they subtract coins.
			if (int.TryParse(strWords[1], out checkCoin))
			{
				define._coin += checkCoin;
				reload = true;
			}
		}
		else if (strWords[0] == "enemyhp1") { //game 플레이씬에서만 적용되는 cheat
			bool checkHp1 = false;
			// bool.TryParse accepts "true" or "false" in any case; the value is stored as the
			// string "True" or "False".
			if (bool.TryParse(strWords[1], out checkHp1)) {
				PlayerPrefs.SetString("Cheat_EnemyHp1", checkHp1.ToString());
				OnOut();
			}
		}
		else if (strWords[0] == "video") { // 개별 동영상 광고 테스트
			GameRoom.GetRoom().LoadingWindowActivity(true); // 비디오 광고는 완료되기까지 많은 시간이 소모되므로 로딩 화면을 출력해 준다.

			if (strWords[1] == "vungle") {
				UnityAdsManager.Instance.ShowVungleAds(VideoCompleteSuccess, VideoCompleteFailed); 
			}
			else if (strWords[1] == "adcolony") {
				UnityAdsManager.Instance.ShowAdColonyAds(VideoCompleteSuccess, VideoCompleteFailed);
			}
			else if (strWords[1] == "unity") {
				UnityAdsManager.Instance.ShowUnityAds(VideoCompleteSuccess, VideoCompleteFailed);
			}
			else if (strWords[1] == "chartboost") {
				UnityAdsManager.Instance.ShowChartboostAds(VideoCompleteSuccess, VideoCompleteFailed);
			}
			else {
				// Any provider name not matched above falls back to ShowAdsVideo with argument 0.
				UnityAdsManager.Instance.ShowAdsVideo(0, VideoCompleteSuccess, VideoCompleteFailed); 
			}

			OnOut(); // 비디오 팝업은 방해되므로 Cheat창은 닫아준다.
		}
		else if (strWords[0] == "interstitial" && strWords[1] == "admob") { // AdMob 전면 광고 테스트
			AdMobManager.Instance.ShowFullPageAd(true);

			OnOut();
		}

		// Only the gold command sets reload; the other commands close the panel themselves.
		if (reload)
		{
			GameRoom.GetRoom().playSound(1);
			GameRoom.GetRoom().panelMain.UpdateScreen();
			define.Instance.save_information();
			OnOut();
		}
	}

	private void VideoCompleteSuccess()
	{   // 광고가 정상적으로 노출되었을 때 / 로딩화면을 닫아준다
		GameRoom.GetRoom().LoadingWindowActivity(false);
	}

	private void VideoCompleteFailed()
	{   // 광고가 정상적으로 노출되지 않았을 때 / 로딩화면을 닫아준다.
		GameRoom.GetRoom().LoadingWindowActivity(false);
		
	}
}
