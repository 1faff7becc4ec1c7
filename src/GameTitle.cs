/*
 * Runs the title scene: Update plays an intro sequence, and the button callbacks that Awake
 * registers drive three panels: m_panel[0] is the main menu, [1] the options and [2] the reset
 * confirmation. Playing goes through AutoFade.LoadLevel. Options and resets change define's static
 * fields and save them at once. A single message box is created lazily and shared by the quit
 * prompt and cloud-load errors. Its answers come back through ResponseMessageBox. Cloud load sends
 * the Game Center id to Server and passes the reply to UIPanelOption.LoadDataParser.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;

using Prime31;

public class GameTitle : GameBasic {
    /// <summary>
    /// Set in Awake and returned by GetTitle, so it holds whichever title instance woke last.
    /// </summary>
    static GameTitle m_instance;
    [SerializeField] GameObject m_BtnPressAnyKey;
    [SerializeField] GameObject m_BtnPlay;
    [SerializeField] GameObject m_BtnOption;
    [SerializeField] GameObject m_BtnReset;
    [SerializeField] GameObject m_BtnSound;
    [SerializeField] GameObject m_BtnMusic;
    [SerializeField] GameObject m_BtnBackToMain;
    [SerializeField] GameObject m_BtnResetYes;
    [SerializeField] GameObject m_BtnResetNo;
    [SerializeField] GameObject m_BtnMoreGame;
    [SerializeField] GameObject m_BtnCloudLoad;

    public UISprite m_hardmode;
    public UISprite m_txtAlice;
    public UISprite m_pressanykey;

    public UIPanel[] m_panel;
    public UISprite m_sound_on;
    public UISprite m_music_on;
    public UISprite[] m_mist;
    
    public AudioSource m_bgm;
    public AudioClip[] m_snd;

    public Camera[] m_cameras;
    public GameObject m_Loading;
    public UILabel m_strVersion;
    /// <summary>
    /// 0 fades in the title text, 1 waits for a tap with a blinking prompt, and 2 shows the menu.
    /// Only Update and onClickTouchScreen change it.
    /// </summary>
    int m_state;
    float m_timer_pressanykey = 0;
    /// <summary>
    /// Null until the first ShowMessageBox, which creates it. Every later call reuses that same
    /// panel.
    /// </summary>
    UIPanelMessageBox m_panelMsgBox;

    public static GameTitle GetTitle() { return m_instance; }

    void OnApplicationFocus(bool focus)
    {
    }

	// Use this for initialization
	void Awake () {
        m_instance = this;

        define.Instance.AddClickEventListener(m_BtnMoreGame, onClickMoreGame);
        define.Instance.AddClickEventListener(m_BtnCloudLoad, onClickServerLoad);
        define.Instance.AddClickEventListener(m_BtnPressAnyKey, onClickTouchScreen);
        define.Instance.AddClickEventListener(m_BtnPlay, onClickGamePlay);
        define.Instance.AddClickEventListener(m_BtnOption, onClickOption);
        define.Instance.AddClickEventListener(m_BtnReset, onClickReset);
        define.Instance.AddClickEventListener(m_BtnSound, onClickSound);
        define.Instance.AddClickEventListener(m_BtnMusic, onClickMusic);
        define.Instance.AddClickEventListener(m_BtnBackToMain, onClickBackToMain);
        define.Instance.AddClickEventListener(m_BtnResetYes, onClickResetYESNO);
        define.Instance.AddClickEventListener(m_BtnResetNo, onClickResetYESNO);
        
        m_strVersion.text = "Ver " + define.AppVersion;
	}

    // Use this for initialization
    void Start()
    {
        // define.Instance.initialize runs only while define._appstarted is false.
        if (!define._appstarted) 
        {
            define.Instance.initialize();
        }
        define.Instance.PlayBGM(m_bgm);

        // The title text starts transparent, and state 0 of Update raises it. The prompt and all
        // three panels stay hidden until the intro reaches them.
        m_txtAlice.alpha = 0;
        m_pressanykey.gameObject.SetActive(false);
        m_panel[0].gameObject.SetActive(false);
        m_panel[1].gameObject.SetActive(false);
        m_panel[2].gameObject.SetActive(false);
        define.Instance.SubmitScreenRatio(m_cameras);
        // The more-games button is shown only if the network is reachable when the scene starts,
        // and this is not checked again.
        m_BtnMoreGame.SetActive(Application.internetReachability != NetworkReachability.NotReachable);
    }

	/// <summary>
	/// These subscriptions are matched by the removals in OnDisable, so re-enabling does not stack
	/// handlers. Both handlers are empty.
	/// </summary>
	void OnEnable()
	{
		// listen for successful/failed auths
		GPGManager.authenticationSucceededEvent += authenticationSucceededEvent;
		GPGManager.authenticationFailedEvent += authenticationFailedEvent;
	}

	void OnDisable()
	{
		// remove listeners
		GPGManager.authenticationSucceededEvent -= authenticationSucceededEvent;
		GPGManager.authenticationFailedEvent -= authenticationFailedEvent;
	}

	
	void LateUpdate()
	{
		// updates the last clicked time. this must be the last part of UI click management so canClick checks don't see false before the last click does.
		UIEventListener.UpdateClickEnabledTime();
	}

	private void authenticationSucceededEvent( string param )
	{
	}

	
	private void authenticationFailedEvent( string error )
	{
	}

	// Update is called once per frame
  void Update () {
        switch (m_state) {
            case 0:
                // The step is Time.smoothDeltaTime*0.2, which is 0.2 of alpha per second of frame
                // time. State 1 begins once the read-back alpha reaches 1.
                m_txtAlice.alpha = define.Instance.increase_clamp(m_txtAlice.color.a, 0.0f, 1.0f, Time.smoothDeltaTime*0.2f);
                if (m_txtAlice.color.a >= 1.0f) {
                    m_state = 1;
                }
                break;
            case 1:
                // The timer wraps every second and the prompt is visible while it is below 0.6, so
                // it blinks 0.6 s on and 0.4 s off.
                m_timer_pressanykey += Time.smoothDeltaTime;
                if (m_timer_pressanykey >= 1.0f) {
                    m_timer_pressanykey = 0;
                }
                m_pressanykey.gameObject.SetActive(m_timer_pressanykey < 0.6f);
                break;
        }
        // Needs at least two m_mist entries. Each drifts left by 0.05 world units per second, and
        // once its local x falls below -530 its world x jumps back to 3.48, which loops the mist.
        for (int k = 0; k < 2; ++k) {
            Vector3 p = m_mist[k].transform.position;
            p.x -= Time.smoothDeltaTime * 0.05f;
            if (m_mist[k].transform.localPosition.x < -530) {
                p.x = 3.48f;
            }
            m_mist[k].transform.position = p;
        }
        CheckEscapeKey();
    }

    void CheckEscapeKey() {
        // Escape opens the quit prompt only when no message box is showing, so repeated presses do
        // not re-show it over an open box.
        if ((m_panelMsgBox == null) ||
            (!m_panelMsgBox.gameObject.activeSelf))
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                // MSG_QUIT_APPLICATION is the attribute that ResponseMessageBox checks before
                // quitting.
                ShowMessageBox(null, "Are you sure quit?", UIPanelMessageBox.ETYPE.YesNo, (int)define.MESSAGELIST.MSG_QUIT_APPLICATION);
            }
        }
    }

    public void ShowMessageBox(GameObject sender, string msg, UIPanelMessageBox.ETYPE type, int attribute) {
        // The prefab is parented to the first camera with unit scale at local z -550.
        if (m_panelMsgBox == null) {
            GameObject obj_open = (GameObject)Instantiate(Resources.Load("panel/PanelMessageBox"));
            obj_open.transform.parent = m_cameras[0].transform;
            obj_open.transform.localScale = Vector3.one;
            obj_open.transform.localPosition = new Vector3(0, 0, -550);
            m_panelMsgBox = obj_open.GetComponent<UIPanelMessageBox>();
        }
        m_panelMsgBox.gameObject.SetActive(true);
        m_panelMsgBox.ShowMessage(sender, msg, type, attribute);
    }

    public override void ResponseMessageBox(int attribute) {
        // Any other attribute, such as the 0 used by the cloud-load messages, does nothing here.
        if (attribute == (int)define.MESSAGELIST.MSG_QUIT_APPLICATION) {
            Application.Quit();
        }
    }

    public void playSound(int index) {
        // An index past the end of m_snd plays nothing and raises no error.
        if (index < m_snd.Length) {
            define.Instance.PlayWave(m_audioSource, m_snd[index]);
        }
    }
    void onClickGamePlay(GameObject go) {
        playSound(0);
        // A fresh save (stage 0, normal mode) is wiped and starts at the prologue; any other save
        // goes to the room. A click during a running fade is ignored by AutoFade.LoadLevel.
        if ((define._stageno == 0) && (define._hard == 0)) {
            reset_gameinfo();
            AutoFade.LoadLevel("GamePrologue", 1.5f, 1.5f, Color.black);
        } else {
            AutoFade.LoadLevel("GameRoom", 1.5f, 1.5f, Color.black);
        }
    }

    void onClickOption(GameObject go) {
        playSound(0);
        m_panel[0].gameObject.SetActive(false);
        m_panel[1].gameObject.SetActive(true);
        // The on-markers mirror the current saved toggles each time the options panel opens.
        m_sound_on.gameObject.SetActive(define._enablesound);
        m_music_on.gameObject.SetActive(define._enablemusic);
    }

    string GetCenterKey() {
        return "NotLoginPlayGame";
    }
	
	void LoadGameDataCallback(bool is_success, int error_code, string response_data)
	{
		// The loading indicator from onClickServerLoad is hidden for both success and failure.
		m_Loading.SetActive (false);
		if (is_success) 
		{
			UIPanelOption.LoadDataParser(response_data);
		} 
		else 
		{
			ShowMessageBox(gameObject, Localization.Get("CloudLoadFail"), UIPanelMessageBox.ETYPE.OK, 0);
		}
	}

    void onClickServerLoad(GameObject go) {
		// Both checks show the same message, so the request is sent only when signed in and the id
		// is at least five characters; for example, a four-character id is rejected by the second
		// check.
		if (!define.Instance.isSignedGameCenter ()||define.Instance.GetGameCenterIdnr().Length < 2) 
		{
			ShowMessageBox(null, Localization.Get(GetCenterKey()), UIPanelMessageBox.ETYPE.OK, 0);
			return;
		}
        if (String.IsNullOrEmpty(define.Instance.GetGameCenterIdnr()) || define.Instance.GetGameCenterIdnr().Length < 5) {
            ShowMessageBox(null, Localization.Get(GetCenterKey()), UIPanelMessageBox.ETYPE.OK, 0);
            return;
        }
		// The indicator stays on until LoadGameDataCallback hides it.
		m_Loading.SetActive(true);
		Server.Instance.ReqLoadGameData(define.Instance.GetGameCenterIdnr(), LoadGameDataCallback);
    }

    void onClickMoreGame(GameObject go) {
        playSound(0);
        GameObject obj_open = (GameObject)Instantiate(Resources.Load("panel/PanelMoreGame"));
        obj_open.transform.parent = m_cameras[0].transform;
        obj_open.transform.localScale = new Vector3(1, 1, 1);
        obj_open.transform.localPosition = new Vector3(0, 0, -300);
        obj_open.SetActive(true);
    }

    void onClickReset(GameObject go) {
        playSound(0);
        m_panel[2].gameObject.SetActive(true);
    }

    void onClickSound(GameObject go) {
        define._enablesound = !define._enablesound;
        m_sound_on.gameObject.SetActive(define._enablesound);
        // The toggle is saved immediately, not when the panel closes.
        define.Instance.save_option();
    }

    void onClickMusic(GameObject go) {
        playSound(0);
        define._enablemusic = !define._enablemusic;
        m_music_on.gameObject.SetActive(define._enablemusic);
        define.Instance.save_option();

        if (define._enablemusic) {
            m_bgm.Play();
        } else {
            m_bgm.Pause();
        }
    }

    void onClickBackToMain(GameObject go) {
        playSound(0);
        m_panel[0].gameObject.SetActive(true);
        m_panel[1].gameObject.SetActive(false);
        // The hard-mode marker appears only when define._hard is above 0.
        m_hardmode.gameObject.SetActive(define._hard > 0);
    }

    /// <summary>
    /// Restores the starting stats, zero coins and stage, and normal mode. It clears every skill,
    /// army and head level, then unlocks lightning ball, power-up, gorilla and the normal head at
    /// level 1, and saves.
    /// </summary>
    public static void reset_gameinfo() {
        GameRuns.m_regens.Clear();
        define._mhp = 100;
        define._satk = 9;
        define._gatk = 5;
        define._recoveryhp = 2.5f;
        define._coin = 0;
        define._stageno = 0;
        define.set_alice_weapon_buy(0, 0);  // weapon_type, no_weapon
        define.set_alice_weapon_buy(1, 0);  // weapon_type, no_weapon
        define._prologue = 0;
        define._hard = 0;

        for (int i = 0; i < (int)define.ALICEEQUIP.SKILL_MAX; ++i) {
            define.set_alice_skillLv(i, 0);
        }
        for (int i = 0; i < (int)define.ARMYEQUIP.EQUIP_MAX; ++i) {
            define.set_armyLv(i, 0);
        }
        for (int i = 0; i < (int)define.HEADEQUIP.EQUIP_MAX; ++i) {
            define.set_headLv(i, 0);
        }
        define.set_alice_skillLv((int)define.ALICEEQUIP.SKILL_LIGHTNINGBALL, 1);
        define.set_alice_skillLv((int)define.ALICEEQUIP.SKILL_POWERUP, 1);
        define.set_armyLv((int)define.ARMYEQUIP.EQUIP_GORILLA, 1);
        define.set_headLv((int)define.HEADEQUIP.EQUIP_NORMAL, 1);

        // The loop runs over Aselect_skill.MAX_SELECT entries of _selected_army. Afterwards only
        // the gorilla slot is marked, and both skill slots hold lightning ball.
        for (int i = 0; i < (int)define.Aselect_skill.MAX_SELECT; ++i) {
            define._selected_army[i] = 0;
        }
        define._selected_army[(int)define.ARMYEQUIP.EQUIP_GORILLA] = 1;
        define._selected_skill[(int)define.Aselect_skill.FIRST_SKILL] =
        define._selected_skill[(int)define.Aselect_skill.SECOND_SKILL] =
        (int)define.ALICEEQUIP.SKILL_LIGHTNINGBALL;
        // Saving here makes the reset outlast a restart, whether it came from the reset dialog or
        // from starting a fresh game.
        define.Instance.save_information();
    }

    void onClickResetYESNO(GameObject go) {
        playSound(0);
        m_panel[2].gameObject.SetActive(false);
        // Yes and No share this handler and are told apart by comparing go with m_BtnResetYes.
        // Either one closes the confirmation panel.
        if (go == m_BtnResetYes) {
            reset_gameinfo();
        }
    }

    void onClickTouchScreen(GameObject go) {
        // Taps before the title text has fully faded in are ignored.
        if (m_state != 1) return;
        playSound(0);

        // Hiding the press-anywhere button stops it from catching further taps, and state 2 stops
        // the prompt from blinking.
        m_BtnPressAnyKey.SetActive(false);
        m_state = 2;
        m_panel[0].gameObject.SetActive(true);

        if (define._hard == 0) {
            NGUITools.SetActive(m_hardmode.gameObject, false);
        }
    }

    public override void GUIGameEndMode_Destory() {
    }

    /// <summary>
    /// did_fade_end is the message AutoFade sends to the GameState-tagged object after its fade-in;
    /// the title does nothing with it.
    /// </summary>
    public override void did_fade_end() {
    }
}
