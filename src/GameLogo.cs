/*
 * Runs the startup logo scene: it loads purchases, options and saved data, starts sign-in,
 * analytics and ads, then asks a server for ad and cross-promotion settings before fading to the
 * title. Update is a small state machine. At 0.1 s it starts the check, and either the offline
 * path or the reply coroutine moves it to state 1. Three seconds later the title loads. While the
 * Korean terms panel is open, the timer does not run.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PnixCommon;


//logo
//로고
public class GameLogo : GameBasic {

	public static List<GameDefine.iGameMoreInfo> _arrGameMoreInfos = new List<GameDefine.iGameMoreInfo>();
    
    public AudioClip[] m_snd;
	public UIPanel m_panel;

	public Camera[] m_cameras;
	public GameObject m_objAdmob;

	UIPanelProsivion		m_panelProvision;
	
	//시간
	float m_timer;
	int m_state;
	
	public GameLogo() {
	}
	void Awake()
	{
		Application.targetFrameRate = 40;

		define.Instance.init_purchase();		
		define.Instance.read_option();
		define.Instance.read_information();

		// The encrypted device id is written only once, on first launch.
		if(!PlayerPrefs.HasKey("GAMEID")){
			string encryptedVID = PushEncryptor.Encrypt(SystemInfo.deviceUniqueIdentifier);
			PlayerPrefs.SetString("GAMEID", encryptedVID);
		}
	}
	
	//초기화
	void Start()
	{
		define.Instance.SubmitScreenRatio(m_cameras);
		
		//분석: game logo 시작 이벤트
		GAEvent eventLogo = new GAEvent("GAME_ACTION", "GameLogo");
		define.Instance.SendGoogleAnalytics(eventLogo);
		
		m_objAdmob.SetActive(true);
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		Prime31.PlayGameServices.enableDebugLog(true);
		int loginGameCenter = PlayerPrefs.GetInt("LoginGameCenter", 0);
		// Sign-in runs on first launch or after a recorded success; a stored 1 (attempted, never
		// succeeded) stops automatic retries.
		if(loginGameCenter == 0 || loginGameCenter == 2)	//0:초기 1:시도중 2:로그인성공
		{
			// Marked as trying before the call, so an attempt that never succeeds is not retried
			// on later launches.
			if(loginGameCenter == 0)	PlayerPrefs.SetInt("LoginGameCenter", 1);
			define.Instance.LoginGameCenter();
		}

		// Korean players who have not accepted the terms get the provision panel, and Update waits
		// until it is hidden.
		if(Application.systemLanguage == SystemLanguage.Korean && !PlayerPrefs.HasKey("isProvision")) {
			GameObject obj = (GameObject)Instantiate(Resources.Load ("panel/PanelProsivion"));
			m_panelProvision = obj.GetComponent<UIPanelProsivion>();
			m_panelProvision.gameObject.SetActive(true);
			m_panelProvision.transform.parent = m_cameras[0].transform;
			m_panelProvision.transform.localPosition = Vector3.zero;
			m_panelProvision.transform.localScale = Vector3.one;
		}
	}

    void OnEnable()
    {
        Prime31.GPGManager.authenticationSucceededEvent += authenticationSucceededEvent;
    }
    
    void OnDisable()
    {
		Prime31.GPGManager.authenticationSucceededEvent -= authenticationSucceededEvent;
    }

	/// <summary>
	/// Records a successful sign-in so later launches sign in again automatically.
	/// </summary>
	void authenticationSucceededEvent( string param )
	{
		PlayerPrefs.SetInt("LoginGameCenter", 2);
	}
	
	void authenticationFailedEvent( string error )
	{
		PlayerPrefs.SetInt("LoginGameCenter", 1);
	}

	//갱신을 행한다.
	void Update()
	{
		//앱이 시작되지 않았다면 wait
		if(!define._appstarted) {
			define.Instance.initialize();
		}
		
		//lockpanel
		if(m_panelProvision != null && m_panelProvision.gameObject.activeSelf) {
			return;
		}
		
		// Comparing the old and new timer values makes each threshold fire on exactly one frame.
		float backup = m_timer;
		m_timer += Time.smoothDeltaTime;
		
		if(m_state == 0)
		{
			if(backup < 0.1f && m_timer >= 0.1f)
			{
				// Offline, the check returns false and the logo sound plays here; online, the
				// coroutine moves to state 1 later instead.
				if (!CheckResourceSign())
				{
					m_state = 1;
					define.Instance.PlayWave(GetComponent<AudioSource>(), m_snd[0]);
				}
			}
		}
		else if(m_state == 1)
		{
			//3초가 되었는가?
			if(backup < 3f && m_timer >= 3f) {
	 			m_state = 2;
				AutoFade.LoadLevel ("GameTitle", 1.5f, 1.5f, Color.black);
			}
		}
	}

    // 서버 이중체크 확인 
    //확인 리소스 서명!!!
    //리소스
    bool CheckResourceSign()
    {
		// Offline skips the request; a true result means the coroutine now owns the state change.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			return false;
		}
		else
		{
	        //POST 방식으로 보냅니다
	        WWWForm form = new WWWForm();
	        form.AddField("deviceType", (int)define._OSType);
	        form.AddField("gameName", define._AppName);
	        form.AddField("buildNo", define.BUILD_VERSION);

	        WWW www = new WWW("http://resources.example/resourceversioncheck", form);
				
			StartCoroutine(ResourceCheckCallback(www));
			
			return true;
		}
    }
	IEnumerator ResourceCheckCallback(WWW www)
    {
        //양도
        yield return www;

		// Decryption runs before the error check, but its result is parsed only when the request
		// succeeded.
		string strJson = define.AES_Decrypt(www.text);
				
        //probe the data is correct
        if (www.error == null)
        {
            SimpleJSON.JSONNode rstData = SimpleJSON.JSON.Parse(strJson);
            // Convert.ToBoolean accepts only true or false text, in any case, and throws
            // otherwise.
            bool isAllowAccess = Convert.ToBoolean((string)rstData["result"]);

			if(isAllowAccess)
			{
				define._isEnableBanner = Convert.ToBoolean((string)rstData["banner"]);
				define._isEnableVideo = Convert.ToBoolean((string)rstData["video"]);
				
				SimpleJSON.JSONArray jsonArray = rstData["GameLinker"].AsArray;
				for(int i=0; i<jsonArray.Count; i++)
				{
					bool isServiceEnable = Convert.ToBoolean((string)jsonArray[i]["isServiceEnable"]);
					string title = Convert.ToString((string)jsonArray[i]["Title"]);
					// Entries for disabled services and for this game itself are skipped.
					if(isServiceEnable && !title.Equals(define._AppName))
					{
						GameDefine.iGameMoreInfo game;
						game.AppID = Convert.ToString((string)jsonArray[i]["AppID"]);
						game.ImageURL = Convert.ToString((string)jsonArray[i]["ImageURL"]);
						game.Title = title;
						_arrGameMoreInfos.Add(game);
					}
				}

				// The banner is turned off on screens below the ad minimum, or once any purchase
				// has been made.
				if(Screen.width < AdMobManager.Instance.m_minScreenWidth
				   || Screen.height < AdMobManager.Instance.m_minScreenHeight || define._ispurchase > 0)
				{
					define._isEnableBanner = false;
				}
					
				if (m_objAdmob != null)
				{
					AdMobManager.Instance.initializeAdMob();
				}
			}

			// Both outcomes move to state 1 and restart the timer, so the title follows three
			// seconds after the reply.
			m_state = 1;
			m_timer = 0;
        }
        else // anyhow bad behaviour, just free it in the client
        {
			m_state = 1;
			m_timer = 0;
        }
    }
	
	//파괴한다.
	public override void GUIGameEndMode_Destory() {
	}

	//끝난다.
	public override void did_fade_end() {
	}
}
