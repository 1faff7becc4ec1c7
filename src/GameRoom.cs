/*
 * Controls the room scene between stages: it loads saved data, announces and applies unlocks for
 * the current stage, and handles panels, message boxes, purchases and the back key. Panels are
 * loaded by prefab name through GetPanel and cached for reuse, and GetRoom exposes the live room
 * through m_instance. Purchase callbacks credit coins from m_cashvalue by the product's position
 * in define._arrProducts, then save locally and to the server.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Prime31;


//룸
//
// design room
public class GameRoom : GameBasic {

	static GameRoom m_instance = null;

	/// <summary>
	/// 60 * 4 = 240 seconds.
	/// </summary>
	public const int CONST_SECONDTIME_VIDEO = 60 * 4;
	public static bool m_isreview = false;
	public static System.DateTime _LastAdsVideoShowTime = System.DateTime.Now;
	public static int _MaxVideoTime = 0;

	//결제 금액
	AntiHackInt[] m_cashvalue = new AntiHackInt[10];
	/// <summary>
	/// Keeps the inventory query from being sent more than once per room instance.
	/// </summary>
	bool _isQueryInventory = false;
	
	public AudioClip[] m_snd;
	public AudioSource m_bgm;
	public Camera[] m_cameras;

	//메인 쪽 패널
	[SerializeField] UIPanelMain		m_panelMain;
	// 로딩 윈도우
	public GameObject					m_loading;
	//구글 IAB
	public GameObject					m_googleIABListener;
	//스토어 kit
	public GameObject					m_storeKitListener;

	//타이머
	float m_timer_totalgold;
	float m_timer_hack;
	UIPanelMessageBox					m_panelMsgBox;

	/// <summary>
	/// Panels created by GetPanel, keyed by prefab name.
	/// </summary>
	Dictionary<string, UIPanelBasic>	m_dictPanel = new Dictionary<string, UIPanelBasic>();

	//메인 패널 전달
	public UIPanelMain panelMain
	{
		get { return m_panelMain; }
	}
	
	public UIPanelMessageBox panelMsgBox
	{
		get { return m_panelMsgBox; }
	}

	//포커스 처리
	void OnApplicationFocus( bool focus ) {
		if(focus) {
		}
	}

	public static GameRoom GetRoom()
	{
		return m_instance;
	}

	void Awake()
	{
		// Only one room is tracked; OnDestroy clears it, so GetRoom returns null after the scene
		// ends.
		m_instance = this;
		
		//앱이 시작됐다고 설정합니다
		if( !define._appstarted ) {
			define.Instance.initialize();
		}
			
		define.Instance.read_option();
				
		define.Instance.read_information();
		
		//결제 금액 설정
		uint[] arrValues = {10000, 25000, 80000, 200000, 750000, 40000, 100000, 320000, 800000, 3000000};
		// Coin amounts per product, in the same order as define._arrProducts;
		// processPurcaseProduct uses that position as the index.
		for(int i=0; i<10; i++){
			m_cashvalue[i] = new AntiHackInt(arrValues[i]);
		}
	}
	
	void OnEnable()
    {
    }
	
	void OnDisable()
    {
    }
	
	void OnDestroy()
	{
		m_instance = null;
	}

	void Start()
	{
		define.Instance.PlayBGM(m_bgm);
		
		m_googleIABListener.SetActive(true);
		
		CheckPurchase_QueryInventory();

		set_waveLock();
		
		// 보상으로 받은값의 데이터를 위한 nil처리 
        if (PlayerPrefs.HasKey(define.KEY_UPDATE_REWARD))
        {
            // The reward notice shows once, since the key is deleted right after.
            ShowMessageBox(define.Instance.get_string(65));
            PlayerPrefs.DeleteKey(define.KEY_UPDATE_REWARD);
        }
        else if (m_isreview) {
            // The review prompt needs a connection, and attribute 100 routes the answer to
            // ResponseMessageBox; the flag is cleared either way, so it asks at most once per
            // request.
            if (Application.internetReachability != NetworkReachability.NotReachable) {
			    string msg = "Please write a review\nand cheer for Bloody\nAlice defense!";
                ShowMessageBox(null, msg, UIPanelMessageBox.ETYPE.YesNo, 100);
            }

			m_isreview = false;
		}
		
		define.Instance.SubmitScreenRatio(m_cameras);
		
		define.Instance.SafeDataCode();
	}
	
	//코인을 가져옵니다
	public int GetCashValue(int index)
	{
		return m_cashvalue[index].Int;
	}
	
	public void playSound(int index)
	{
		if( index < m_snd.Length ) {
			define.Instance.PlayWave(m_audioSource, m_snd[index]);
		}
	}
	
	// 패널 반환하기
	public UIPanelBasic GetPanel(string prefabsName)
	{
		if(string.IsNullOrEmpty(prefabsName))
		{
			return null;
		}
		
		UIPanelBasic _panel = null;
		
		// The first request instantiates from Resources/panel/<name>, parents it under the first
		// camera and caches it; later requests reuse the cached panel.
		if(!m_dictPanel.TryGetValue(prefabsName, out _panel))
		{
			GameObject obj = (GameObject)Instantiate(Resources.Load("panel/" + prefabsName));
			if(obj != null)
			{
				_panel = obj.GetComponent<UIPanelBasic>();
				if(_panel != null)
				{
					_panel.transform.parent = m_cameras[0].transform;
					_panel.transform.localPosition = Vector3.zero;
					_panel.transform.localScale = Vector3.one;
					
					m_dictPanel.Add(prefabsName, _panel);
				}
				else
				{
					// Objects without a UIPanelBasic are destroyed and not cached, so null is
					// returned.
					Destroy(obj);
				}
			}
		}
		
		if(_panel != null)
		{
			// Each call re-activates the panel, which is how callers show it.
			_panel.gameObject.SetActive(true);
		}
		return _panel;
	}
	public T GetPanel<T>(string prefabsName) where T : UIPanelBasic
	{
		// Null when the panel is of another type.
		return GetPanel(prefabsName) as T;
	}
	
	//esc 키처리
	void CheckEscapeKey() {
	    // The back key is ignored while a message box is visible.
	    if(m_panelMsgBox == null || !m_panelMsgBox.gameObject.activeSelf) {
	      if (Input.GetKeyUp(KeyCode.Escape)) {
			string message = "Are you sure quit?";
			ShowMessageBox(null, message, UIPanelMessageBox.ETYPE.YesNo, (int)define.MESSAGELIST.MSG_QUIT_APPLICATION);
	      }
	    }
	}
	
	void LateUpdate()
	{
		UIEventListener.UpdateClickEnabledTime();
	}
	
	void Update()
	{
		//esc 키처리
		CheckEscapeKey();

		//타이머
		m_timer_totalgold += Time.deltaTime;
		// Both timers reset to zero, so refreshes come at least 1 s apart and checks at least 5 s
		// apart.
		if(m_timer_totalgold>=1.0f){
			m_timer_totalgold = 0.0f;
			m_panelMain.UpdateScreen();
		}

		//핵메세지
		m_timer_hack += Time.deltaTime;
		if(m_timer_hack>=5.0f){
			m_timer_hack = 0.0f;
		
			CheckHacking();
		}
	}


	void CheckHacking()
	{
		bool isHack = false;
		//스테이지 10 미만에서 코인이 너무 많으면 초기화
		if( define._coin >= 10000000 && define._stageno < 10 && define._hard == 0 ) {
			// Example: 10,000,000 coins before stage 10 in normal mode zeroes the coins, saves
			// locally and to the server, then quits.
			isHack = true;
		}
		
		if(isHack) {
			define._coin = 0;
			
			//기록합니다-메모리
			define.Instance.save_information();
			
			//서버에 처리한다
			UIPanelOption.ServerSaveAskCallback();
			
			//끝. 강제 종료
			Application.Quit();	
		}
	}
	
	
	void CheckPurchase_QueryInventory(){
		if(_isQueryInventory){
			return;
		}
		
		if(Application.internetReachability != NetworkReachability.NotReachable)
		{
			// Sent only when online, and only once; while offline, nothing is sent.
			GoogleIAB.queryInventory(define._arrProducts.ToArray());
			_isQueryInventory = true;
		}
	}

	//웨이브에 따라 잠금을 해제합니다
	void set_waveLock() {
		// stage is one-based, so saved index 0 is stage 1.
		int stage = define._stageno+1;
		
		//업데이트 갱신
		panelMain.UpdateScreen();
		
		int[] arrays = { StaticData.AliceData.Instance.slash.UnlockWave.Int,
						StaticData.AliceData.Instance.mgun.UnlockWave.Int,
						StaticData.AliceData.Instance.cake.UnlockWave.Int,
						StaticData.AliceData.Instance.hammer.UnlockWave.Int,
						StaticData.AliceData.Instance.train.UnlockWave.Int
		};

		// Skills 2 to 6 map to lp 0 to 4; for example, lp 4 is skill 6 with strings 46 and 21 and
		// icon alice_skill06_1.
		for(int lp=0; lp<5; lp++) {
			if(define.get_alice_skillLv(2+lp) == 0 && stage == arrays[lp]) {
				string title = define.Instance.get_string(42+lp);
				string name = define.Instance.get_string(17+lp);
				
				show_notify_newtool("Unlocked", string.Format("alice_skill{0:00}_1", 2+lp), title, name);
				
				define.set_alice_skillLv(2+lp,1);

				//빈 슬롯에 넣습니다.
				for(int i=0; i<2; i++) {
					// A new skill goes into the first empty of the two slots; if both are filled,
					// it is unlocked but not equipped.
					if(define._selected_skill[i] == 0) {
						define._selected_skill[i] = 2+lp;
						break;
					}
				}

				define.Instance.save_information();
				// At most one skill is announced per call.
				break;
			}
		}

		//슈퍼 무기
		if(stage == 30) {
			// Super-weapon notice only; nothing is changed or saved.
			if(define.get_alice_weapon_buy(0) == (int)define.WeaponLv.weapon_lv1 || define.get_alice_weapon_buy(1) == (int)define.WeaponLv.weapon_lv1) {
                show_notify_newtool("Unlocked", "alice_skill12_2", "Super Weapons", "Excalibur.\nThe sword of the legendary that King\nArthur is said to have been used.\n\nSuper ShotGun.\nThe Powerful Shotgun made by the\npower of magic." );
			}
		}

		int[] unlockWaves = StaticData.ArmyData.Instance.GetUnlockWave();
		for(int lp=0; lp<10; lp++)
		{
			if(define.get_armyLv(lp) == 0 && stage == unlockWaves[lp])
			{
				string title = define.Instance.get_string(51+lp);
				string name = define.Instance.get_string(26+lp);
				show_notify_newtool("Unlocked", string.Format("army{0:00}_2", 1+lp), title, name );
				
				define.set_armyLv(lp,1);

				//빈 슬롯에 넣습니다.
				for(int i=0; i<5; i++) {
					if(define._selected_army[i] == 0) {
						// Army slots hold 1 + lp, so unit 0 is stored as 1 and 0 means empty.
						define._selected_army[i] = 1+lp;
						break;
					}
				}
				
				define.Instance.save_information();
				// break also ends the catch-up below for later units in this call.
				break;
			}
			else if(define.get_armyLv(lp) == 0 && stage > unlockWaves[lp])
			{
				// Units whose unlock stage has already passed are set to level 1 silently, without
				// a notice.
				define.set_armyLv(lp,1);
			}
		}
		
		// 본부 스킬 해제
		if(define.get_headLv(1) == 0 && stage == StaticData.HouseData.Instance.GetData[1].UnlockWave.Int)
		{	//미사일
			// Only the first matching headquarters branch runs; skills 1 and 2 are only announced,
			// while skill 3 also gets level 1.
			string title = define.Instance.get_string(62);
			string name = define.Instance.get_string(37);
			show_notify_newtool("Available", "head_skill01_1", title, name);
			define.Instance.save_information();
		}
		else if(define.get_headLv(2) == 0 && stage == StaticData.HouseData.Instance.GetData[2].UnlockWave.Int)
		{	//nuke
			string title = define.Instance.get_string(63);
			string name = define.Instance.get_string(38);
			show_notify_newtool("Available", "head_skill02_1", title, name);
			define.Instance.save_information();
		}
		else if(define.get_headLv(3) == 0 && stage == StaticData.HouseData.Instance.GetData[3].UnlockWave.Int)
		{	//스톰프
			string title = define.Instance.get_string(64);
			string name = define.Instance.get_string(39);
			define.set_headLv(3,1);
			
			show_notify_newtool("Unlocked", "head_skill03_1", title, name );
			define.Instance.save_information();
		}
	
	}

	//신규의 도구를 알립니다.
	void show_notify_newtool(string unlocked, string pic, string title, string contents) 
	{
		UIPanelNotifyOpen openPanel = GetPanel<UIPanelNotifyOpen>("PanelNotifyOpen");
		openPanel.Show(unlocked, pic, title, contents);
	}

	//가격을 가져옵니다.
	public int get_priceHouse(int Lv)
	{
		// Reads house data entry 0; the cannon and obn prices read entries 2 and 3 at the same
		// level index.
		return StaticData.HouseData.Instance.GetData[0].Cost[Lv].Int;
	}

	//가격을 가져옵니다.
	public int get_pricecannon(int Lv)
	{
		return StaticData.HouseData.Instance.GetData[2].Cost[Lv].Int;
	}
	
	//가격을 가져옵니다.
	public int get_priceobn(int Lv)
	{
		return StaticData.HouseData.Instance.GetData[3].Cost[Lv].Int;
	}
	
	public void ShowMessageBox(GameObject sender, string msg, UIPanelMessageBox.ETYPE type, int attribute)
	{
		// Stored so CheckEscapeKey can tell whether a box is showing.
		m_panelMsgBox = GetPanel<UIPanelMessageBox>("PanelMessageBox");
		m_panelMsgBox.ShowMessage(sender, msg, type, attribute);
	}
	
	public void ShowMessageBox(string msg)
	{
		ShowMessageBox(null, msg, UIPanelMessageBox.ETYPE.OK, 0);
	}
	
	public override void ResponseMessageBox( int attribute)
	{
		// 100 is the review prompt from Start: open the store review page and record that it was
		// shown.
		if(attribute == 100) {
	      define.Instance.ConnectReviewPage_Android("com.elmeren.bloodygirl");
	      define._isreview = 1;
	      define.Instance.save_information();
        }
	    else if(attribute == (int)define.MESSAGELIST.MSG_QUIT_APPLICATION) {
	      Application.Quit();
	    }
	}
	
	public void LoadingWindowActivity(bool isEnable)
	{
		m_loading.SetActive(isEnable);
	}
	
	//결제가 실패했습니다
	public override void failed_purchase(string message) {
		LoadingWindowActivity(false);
		UIPanelCash popup = GetPanel<UIPanelCash>("PanelCash");
		popup.OnOut();	
	}
	
	public void success_queryinventory_purchase(List<GooglePurchase> purchases)
	{
		UIPanelQueryInvetory._Purchases.Clear();
		foreach(GooglePurchase purchase in purchases)
		{
			UIPanelQueryInvetory._Purchases.Add(purchase);
		}
		// The button appears only when purchases were returned.
		if(UIPanelQueryInvetory._Purchases.Count > 0)
		{
			m_panelMain.BtnQueryInventory.SetActive(true);
		}
		else
		{
			m_panelMain.BtnQueryInventory.SetActive(false);
		}
	}
	
	public override void success_purchase(bool isSuccess, string productID) {
		if(isSuccess) {
			playSound(2);
			processPurcaseProduct(productID);
			
			// Any successful purchase sets this, which also turns off the banner at the next logo
			// check.
			define._ispurchase = 1;
			playSound(1);
			
			m_panelMain.UpdateScreen();
			define.Instance.save_information();
			
			//서버에 처리한다
			UIPanelOption.ServerSaveAskCallback();
		} else {
		}
		
		// Runs for both outcomes: hide the loading window and close the cash panel.
		LoadingWindowActivity(false);
		UIPanelCash popup = GetPanel<UIPanelCash>("PanelCash");
		popup.OnOut();	
	}

	//상품을 구입합니다.
	public void processPurcaseProduct(string productID)
	{
		var index = -1;
		for(var lp = 0; lp < define._arrProducts.Count; lp++)
		{
			if(productID == define._arrProducts[lp])
			{
				index = lp;
				break;
			}
		}
		
		// Unknown products, or positions past the ten coin amounts, add nothing; for example,
		// position 2 adds 80,000 coins.
		if(index < 0 || index >= m_cashvalue.Length)
		{
			return;
		}
		
		define._coin += m_cashvalue[index].Int;
	}
	
	//파괴한다.
	public override void GUIGameEndMode_Destory()
	{
	}

	//끝난다.
	public override void did_fade_end()
	{
	}
}
