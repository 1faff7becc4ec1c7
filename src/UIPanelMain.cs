/*
 * Runs the main lobby screen: it shows gold and the current wave, opens the upgrade, option,
 * cheat, inventory and battle-ready panels through GameRoom, and puts a rewarded video button
 * behind a cooldown. The cooldown start lives in GameRoom._LastAdsVideoShowTime and is saved as
 * DateTime ticks in PlayerPrefs. OnEnable restores it, ShowUnityAdsVideoSuccess restarts it, and
 * Update counts it down once per second. The reward panel opens only from the
 * UnityAdsVideoCompleted event, which is subscribed only while this panel is enabled.
 */
using UnityEngine;
using System.Text;

public class UIPanelMain : UIPanelBasic
{
	[SerializeField]
	private GameObject	m_btnAlice;
	[SerializeField]
	private GameObject m_btnArmy;
	[SerializeField]
	private GameObject m_btnBaseHome;

	[SerializeField]
	private UILabel		m_labelTotalGold;
	[SerializeField]
	private UILabel		m_labelWave;
	[SerializeField]
	private GameObject m_hardmode;
	[SerializeField]
	private GameObject m_btnOption;
	[SerializeField]
	private GameObject m_btnCheat;
	[SerializeField]
	private GameObject m_BtnQueryInventory;
	[SerializeField]
	private GameObject m_btnReadyBattle;
	[SerializeField]
	private GameObject m_btnBackTitle;
	[SerializeField]
	private GameObject m_BtnShowAdsVideo;
	[SerializeField]
	private UILabel m_strRemainAdsVideoTime;
	[SerializeField]
	private GameObject m_objAdsVideoGoldFree;
	[SerializeField]
	private UISprite m_adsVideoBack;

	/// <summary>
	/// Starts at 1.0 so the first countdown pass refreshes the label on the very first frame
	/// instead of a second later.
	/// </summary>
	private float m_timer_adsVideo = 1.0f;


	public GameObject BtnQueryInventory { get { return m_BtnQueryInventory; } }

	/// <summary>
	/// The free-gold mark starts hidden, so the video button stays disabled until a countdown pass
	/// finds the cooldown has elapsed.
	/// </summary>
	void Awake() {
		define.Instance.AddClickEventListener( m_btnAlice, onClickShowUpgrade);
		define.Instance.AddClickEventListener( m_btnArmy, onClickShowUpgrade);
		define.Instance.AddClickEventListener( m_btnBaseHome, onClickShowUpgrade);
		define.Instance.AddClickEventListener( m_btnCheat, onClickCheat);
		define.Instance.AddClickEventListener( m_btnOption, onClickOption);
		define.Instance.AddClickEventListener( m_BtnQueryInventory, onClickQueryInventory);
		define.Instance.AddClickEventListener( m_btnReadyBattle, onClickReadyBattle);
		define.Instance.AddClickEventListener( m_btnBackTitle, onClickBackToTitle);
		define.Instance.AddClickEventListener( m_BtnShowAdsVideo, onClickShowUnityAdsVideo);
		m_objAdsVideoGoldFree.SetActive(false);
		m_strRemainAdsVideoTime.gameObject.SetActive(true);
	}

	void Start () {
		UpdateScreen();
	}

	void OnEnable() {
		m_hardmode.SetActive(define._hard > 0);
		m_BtnQueryInventory.SetActive(false);

		// Paired with the removal in OnDisable, so re-enabling the panel never stacks duplicate
		// handlers.
		UnityAdsManager.UnityAdsVideoCompleted += UnityAdsVideoCompleted;

		m_BtnShowAdsVideo.SetActive(Application.internetReachability != NetworkReachability.NotReachable && define._isEnableVideo);
		if(PlayerPrefs.HasKey("LastAdsVideoShowTime")) {
			// The stored string is the tick count written by ShowUnityAdsVideoSuccess.
			long ticks = long.Parse(PlayerPrefs.GetString("LastAdsVideoShowTime"));
			GameRoom._LastAdsVideoShowTime = new System.DateTime(ticks);
			int checkSeconds = (int)System.DateTime.Now.Subtract(GameRoom._LastAdsVideoShowTime).TotalSeconds;
			// Only a still-running cooldown is enforced here; if it has already elapsed, the next
			// Update pass shows the free-gold mark.
			if(checkSeconds < GameRoom.CONST_SECONDTIME_VIDEO) {
				GameRoom._MaxVideoTime = GameRoom.CONST_SECONDTIME_VIDEO;
				m_objAdsVideoGoldFree.SetActive(false);
				m_strRemainAdsVideoTime.gameObject.SetActive(true);
			}
		}
	}

	void OnDisable() {
		UnityAdsManager.UnityAdsVideoCompleted -= UnityAdsVideoCompleted;
	}

	void Update() {
		UpdateAdsVideoTime();
	}

	void UpdateAdsVideoTime() {
		if(m_objAdsVideoGoldFree.activeSelf) {
			// The button is clickable with a white back while the reward is ready, and unclickable
			// with a grey back during the cooldown; the collider is touched only when its state
			// must change.
			if(!m_BtnShowAdsVideo.GetComponent<Collider>().enabled) {
				m_BtnShowAdsVideo.GetComponent<Collider>().enabled = true;
				m_adsVideoBack.color = Color.white;
			}
		}
		else {
			if(m_BtnShowAdsVideo.GetComponent<Collider>().enabled) {
				m_BtnShowAdsVideo.GetComponent<Collider>().enabled = false;
				m_adsVideoBack.color = Color.gray;
			}
			// Throttles the time arithmetic and label update to one pass per second of accumulated
			// frame time.
			m_timer_adsVideo += Time.deltaTime;
			if(m_timer_adsVideo >= 1.0f) {
				m_timer_adsVideo = 0.0f;
				System.TimeSpan span = System.DateTime.Now.Subtract(GameRoom._LastAdsVideoShowTime);
				// For example, with _MaxVideoTime 300 and 125 seconds elapsed, remainTime is 175,
				// giving minute 2 and sec 55, so the label reads "02:55".
				int remainTime = GameRoom._MaxVideoTime - (int)span.TotalSeconds;
				int minute = remainTime / 60;
				int sec = remainTime - minute * 60;
				m_strRemainAdsVideoTime.text = minute.ToString("D2") + ":" + sec.ToString("D2");

				// Once the elapsed time reaches the limit, the timer label is swapped for the
				// free-gold mark, and the next frame re-enables the collider.
				if(span.TotalSeconds >= GameRoom._MaxVideoTime) {
					m_objAdsVideoGoldFree.SetActive(true);
					m_strRemainAdsVideoTime.gameObject.SetActive(false);
				}
			}
		}
	}

	public void UpdateScreen() {
		m_labelTotalGold.text = define._coin.ToString();
		// _stageno is zero-based, so stage 0 displays as "1  wave".
		int stage = define._stageno + 1;
		m_labelWave.text =  stage  + "  wave";
	}

	/// <summary>
	/// Raised by UnityAdsManager; only this path opens the reward panel, while
	/// ShowUnityAdsVideoSuccess only restarts the cooldown.
	/// </summary>
	public void UnityAdsVideoCompleted(bool isSuccess, int index) {
		if(isSuccess) {
			UIPanelAdsReward panelAdsReward = GameRoom.GetRoom().GetPanel<UIPanelAdsReward>("PanelAdsReward");
			panelAdsReward.initialize();
		}
		else {
			GameRoom.GetRoom().ShowMessageBox("Please, Try again.");
		}
	}

	void onClickShowUpgrade(GameObject go) {
		GameRoom.GetRoom().playSound(0);
		if(go == m_btnAlice) {
			UIPanelAlice panel = GameRoom.GetRoom().GetPanel<UIPanelAlice>("PanelAlice");
			// Each upgrade panel is scaled to 0.8 before it is activated.
			panel.transform.localScale = new Vector3(0.8f, 0.8f);
			panel.gameObject.SetActive(true);
		}
		else if(go == m_btnArmy){
			UIPanelArmy panel = GameRoom.GetRoom().GetPanel<UIPanelArmy>("PanelArmy");
			panel.transform.localScale = new Vector3(0.8f, 0.8f);
			panel.gameObject.SetActive(true);
		}
		else if(go == m_btnBaseHome) {
			UIPanelHead panel = GameRoom.GetRoom().GetPanel<UIPanelHead>("PanelHead");
			panel.transform.localScale = new Vector3(0.8f, 0.8f);
			panel.gameObject.SetActive(true);
		}
	}

	void onClickCheat(GameObject go) {
		playSound(0);
		UIPanelCheat panel = GameRoom.GetRoom().GetPanel<UIPanelCheat>("PanelCheat");
		panel.Show();
	}

	void onClickOption(GameObject go) {
		playSound(0);
		UIPanelOption panel = GameRoom.GetRoom().GetPanel<UIPanelOption>("PanelOption");
		panel.Show();
	}

	void onClickQueryInventory(GameObject go) {
		UIPanelQueryInvetory panel = GameRoom.GetRoom().GetPanel<UIPanelQueryInvetory>("PanelQueryInvetory");
		panel.Show();
	}

	void onClickBackToTitle(GameObject go) {
		playSound(0);
		AutoFade.LoadLevel("GameTitle", 1.5f, 1.5f, Color.black);
	}

	void onClickReadyBattle(GameObject go) {
		playSound(4);
		UIPanelBattleReady panel = GameRoom.GetRoom().GetPanel<UIPanelBattleReady>("PanelBattleReady");
		panel.Show();
	}

	void onClickShowUnityAdsVideo(GameObject go) {
		playSound(0);
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			GameRoom.GetRoom().ShowMessageBox("If you see the Video, you can get some gold.");
			return;
		}
		// The loading window and paused music are restored in both the success and the failure
		// callback.
		GameRoom.GetRoom().LoadingWindowActivity(true);
		GameRoom.GetRoom().m_bgm.Pause();

		UnityAdsManager.Instance.ShowAdsVideo(0, ShowUnityAdsVideoSuccess, ShowUnityAdsVideoFailed);
	}

	void ShowUnityAdsVideoSuccess() {
		GameRoom.GetRoom().m_bgm.Play();
		GameRoom.GetRoom().LoadingWindowActivity(false);

		// Restarts the cooldown: shows "00:00" until the next pass, records now and persists its
		// ticks so OnEnable can restore it in a later session.
		m_objAdsVideoGoldFree.SetActive(false);
		m_strRemainAdsVideoTime.gameObject.SetActive(true);
		m_strRemainAdsVideoTime.text = "00:00";

		GameRoom._LastAdsVideoShowTime = System.DateTime.Now;
		GameRoom._MaxVideoTime = GameRoom.CONST_SECONDTIME_VIDEO;
		PlayerPrefs.SetString("LastAdsVideoShowTime", GameRoom._LastAdsVideoShowTime.Ticks.ToString());

		define.Instance.SendGoogleAnalytics( new GAEvent("GAME_ACTION", "Ads" , "Video"));
	}

	void ShowUnityAdsVideoFailed() {
		GameRoom.GetRoom().m_bgm.Play();
		GameRoom.GetRoom().LoadingWindowActivity(false);

		GameRoom.GetRoom().ShowMessageBox(Localization.Get("PurchaseFailed"));
	}
}
