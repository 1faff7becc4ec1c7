/*
 * Runs one battle stage of a lane defence game. Awake and Start load static tables from encrypted
 * CSV resources, copy the stage's spawn plan, build the HUD and prewarm an object pool. Update
 * then drives a state machine from BReady to BRun, and on to BGameClear or BFailed. While running,
 * each frame fills the army, skill and bread gauges, draws enemy kinds at random from the working
 * spawn list, queues follow-up rush waves and checks for a clear. Units and effects come from the
 * shared m_prefabs pool through find_charobj, and other components reach shared state through
 * GetRuns or static members. Button callbacks registered in Awake spend bread, fire skills, pause
 * the game and leave the scene with the coins earned.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SocialPlatforms;

using Prime31;
using PnixCommon;
using System;

public class GameRuns : GameBasic 
{
	/// <summary>
	/// Update acts on BReady, BRun and BGameClear. BReady lasts one second of smoothed time, BRun
	/// drives gauges and spawning, and BGameClear counts down to the player's clear message.
	/// </summary>
	public enum GameState : int
	{
		BReady = 0,
		BRun = 1,
		BPause,
		BFailed,
		BGameClear,
	};

	/// <summary>
	/// Stage number at which the result button goes to the ending scene instead of the room.
	/// onClickClearFailedNext clamps the stage number back to 59 once it reaches this value.
	/// </summary>
	public  const int LAST_WAVE = 60;
       
    /// <summary>
    /// Serial number handed to each spawned unit. create_enemy and create_army each advance it by
    /// two, once inside the call and once after, and it wraps to 11 once it reaches 20000. For
    /// example, the first spawn receives 11 and leaves the counter at 13.
    /// </summary>
    private static int m_enemycount = 11;

    /// <summary>
    /// Filled in Start with every object tagged touchException and cleared in OnDestroy.
    /// </summary>
    public static List<GameObject> m_touchexception = null;
	/// <summary>
	/// Holds the rush banner instantiated when a rush wave starts. didEndOffWithAni sets it back to
	/// null.
	/// </summary>
	public static GameObject m_offwith = null;
	
    public static bool _isTutorial = false;
    public static int _admobShowCount = 0;

    /// <summary>
    /// Base stat rows for enemies and friendly armies, indexed by kind. They are static and filled
    /// once, because the readers return early when the list already has items.
    /// </summary>
    public static List<_Mob> m_mobs = new List<_Mob>();
    public static List<_Mob> m_arms = new List<_Mob>();
    /// <summary>
    /// Every spawn plan row of the loaded world file, indexed by stage. Spawning never consumes
    /// these directly; each use goes through copy_regen.
    /// </summary>
    public static List<_Regen> m_regens = new List<_Regen>();
	
	public static GameState m_state = GameState.BReady;

	/// <summary>
	/// Each flag is 1 while a clone of the matching army prefab exists in the scene. Update then
	/// refuses to show that army's create button, so only one of each of these four kinds is alive
	/// at a time.
	/// </summary>
	public static int m_no4Enable = 0;
	public static int m_no6Enable = 0;
	public static int m_no7Enable = 0;
	public static int m_no9Enable = 0;
	
	/// <summary>
	/// Bread cost per army kind, indexed by selected army number minus one (0 to 9), and bread
	/// capacity per bread level (0 to 3). Both arrays are filled in Awake.
	/// </summary>
	AntiHackInt[]	m_spendOfBread		= new AntiHackInt[10];
	AntiHackInt[]	m_breadmaxpoint		= new AntiHackInt[4];
	
    /// <summary>
    /// Pool of instantiated objects shared by all spawns and effects. find_charobj reactivates an
    /// inactive match, or appends a new instance when none is free.
    /// </summary>
    public static List<GameObject> m_prefabs =  null;
    public AudioClip[] m_snd            = null;
	public AudioSource m_bgm			= null;
	public AudioClip[] m_bgmclip		= null;
    public Camera[]    m_cameras	    = null;

	
	public GameObject m_btnPause		= null;
	public GameObject[] m_butCreateArmys= null;
	public UILabel m_labelBreadLv		= null;
	public UILabel	m_labelBreadPoint	= null;
	
	public UISlider[] m_sliderArmys		= null;
	
	public UIPanel[] m_panels			= null;
	public UISprite[] m_gageBack		= null;
	public UISlider[] m_gageSlider		= null;
	
	public GameObject m_upgradebread	= null;
	public GameObject m_objBradeBoard	= null;
	/// <summary>
	/// Current and maximum house health, set from the house table in Awake. OnGUI draws their ratio
	/// as a bar above the house.
	/// </summary>
	int m_housechp = 0;
	int m_housemhp = 0;
	/// <summary>
	/// Becomes 1 when the first rush wave starts the hero countdown, so the countdown starts at
	/// most once per stage.
	/// </summary>
	int m_heroappear = 0;
	
	/// <summary>
	/// Kill count, and the stage's total enemy count: the base plan plus bosses plus every rush
	/// wave. Their ratio is shown as the cleared percentage.
	/// </summary>
	int m_mobkillcount = 0;
	int m_mobtotalcount = 0;
	
	/// <summary>
	/// Bread points, bread capacity and seconds per point. Update adds a point each time the timer
	/// passes 40 divided by the capacity, so every level fills from empty in about 40 seconds; a
	/// capacity of 50 gives 0.8 s per point.
	/// </summary>
	int m_maxPointBread = 50;
	int m_cPointBread = 0;	
	float m_cPointBreadTimer = 0.0f;
	float m_maxPointBreadTime = 0.0f;
	/// <summary>
	/// Seconds spent with no live mobs after every wave has run out. The stage clears once this
	/// passes 3 s.
	/// </summary>
	float m_clearwaittimer = 0.0f;
	/// <summary>
	/// m_takeGold counts coins picked up in this stage. m_cTotalGold also receives them, gains the
	/// stage award on clear, and is the amount banked when leaving the scene.
	/// </summary>
	int m_cTotalGold = 0;
	int m_takeGold = 0;
	
	/// <summary>
	/// Seconds of cooldown per army kind before its create button can appear, indexed like
	/// m_spendOfBread.
	/// </summary>
	float[]		m_speedOfGageArmy	= { 3.0f,  4.0f, 4.5f, 5.0f, 6.0f, 5.5f, 7.0f, 7.0f, 6.0f, 7.0f };
	/// <summary>
	/// Bread needed to upgrade from bread level 0, 1, 2 and 3. The upgrade prompt appears only
	/// below level 3.
	/// </summary>
	int[]		m_breaduppoint		= { 30, 50, 70, 100 };
	
	
	float m_defaulttimer = 0.0f;
	/// <summary>
	/// Set to 10 in Awake, so the first enemy spawns on the first running frame whenever the plan's
	/// interval is below 10 seconds.
	/// </summary>
	float m_mobtimer = 0.0f;
	float m_cleartimer = 0.0f;
	
	/// <summary>
	/// Row 0 holds elapsed cooldown and row 1 the full cooldown for each of the five slots. The
	/// elapsed value is capped at the full one, so their ratio stays between 0 and 1.
	/// </summary>
	float[,] m_timerCreateArmys = new float[2,5];
	/// <summary>
	/// Throttles the rush check to about ten times a second, because that check searches the scene
	/// by tag.
	/// </summary>
	float m_check_addwartimer = 0.0f;
	
	/// <summary>
	/// Hero arrival countdown, started at 15 s by the first rush and run down in LateUpdate.
	/// </summary>
	float m_timer_heroarrive = 0.0f;
	///////////////////////////////////////////////////
	
	public UISlider[] m_sliderSkills	= null;
	/// <summary>
	/// Seconds to fill each skill gauge, indexed by selected skill number minus one.
	/// m_timer_skillgage holds the elapsed time of the two skill slots.
	/// </summary>
	float[]		m_speedOfGageSkill		= { 8.0f, 10.0f, 18, 23.0f, 30.0f, 45.0f };
    float[]     m_timer_skillgage       = new float[2];
    float[]     m_timer_skillbutscale   = new float[2];
    public GameObject[] m_butSkills     = null;

    /// <summary>
    /// Working copy of the current spawn plan. Spawning removes entries from its list, which is why
    /// it is copied rather than taken straight from m_regens.
    /// </summary>
    _Regen m_regen = null;
	/// <summary>
	/// Queue of pending rush waves, stored as one-based plan numbers. The front entry is removed
	/// each time a rush starts.
	/// </summary>
	List<int> m_rushno = new List<int>();
	
	public GameObject m_butUpgradeBread  = null;
	
	public UISprite m_sound_on			 = null;
	public UISprite m_music_on			 = null;

	public GameObject m_btnPauseSound	 = null;
	public GameObject m_btnPauseMusic	 = null;
	public GameObject m_btnPauseResume	 = null;
	public GameObject m_btnPauseGoTitle	 = null;
	public GameObject m_btnPauseClear1	 = null;
	public GameObject m_btnPauseClear5	 = null;
	
	public GameObject m_objFailed		 = null;
	public UILabel m_labelFailedCollected= null;
	public GameObject m_btnFailNext		 = null;
	
	public GameObject m_objSuccess		 = null;
	public UILabel[] m_labelSuccess		 = null;
	public GameObject m_btnSuccessNext   = null;
	
	public GameObject[] m_headquarter	 = null;	
	public UISprite m_heroarrive		 = null;
	
	public UILabel m_txtEnemyPer		= null;
	public GameObject m_objEnemyPer		= null;

	/// <summary>
	/// Zero-based bread level (0 to 3). It indexes m_breadmaxpoint, m_breaduppoint and the four
	/// gauge objects.
	/// </summary>
	int         m_breadLv               = 0;

	GameObject m_player = null;
	
	public UILabel m_txtWave			 = null;
	public UISprite m_wavespr				 = null;
	
	UIPanelTutorial m_panelTutorial		= null;
	UIPanelMessageBox m_panelMsgBox			= null;
	
	/// <summary>
	/// Seconds the wave banner has been visible; LateUpdate starts fading it after 3 s.
	/// </summary>
	float _wavewaittime	= 0.0f;
    int m_clearjumpstage = 1;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so GetRuns returns null outside the stage's lifetime.
    /// </summary>
    static GameRuns m_instance = null;

    public static GameRuns GetRuns()
	{
		return m_instance;
	}

    public int GetcPointBread()
    {
        return m_cPointBread;
    }

    /// <summary>
    /// The index is an army kind, that is, a selected army number minus one, in the range 0 to 9.
    /// </summary>
    public int GetSpendOfBread(int index)
    {
        return m_spendOfBread[index].Int;
    }

    public void SetTimer_skillgage(int index, float vb)
    {
        m_timer_skillgage[index] = vb;
    }

    public float GetSpeedOfGageSkill(int index)
    {
        return m_speedOfGageSkill[index];
    }

	/// <summary>
	/// World position of the house as seen by camera layer 1. OnGUI projects it to the screen to
	/// place the health bar.
	/// </summary>
	Vector3 _housepos = new Vector3(50, 1670.0f, 0.0f);

	/// <summary>
	/// Opens the pause panel when the app goes to the background mid-battle. Outside BRun, nothing
	/// happens.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus)
	{
		if(pauseStatus && m_state == GameState.BRun)
		{
			onClickPause(m_btnPause);
		}
	}

    /// <summary>
    /// Registers every button callback and builds the cost and capacity tables. This must happen
    /// before Start and Update, which index into them.
    /// </summary>
    private void Awake()
    {
        m_instance = this;   

        define.Instance.AddClickEventListener(m_btnPause, onClickPause);

        define.Instance.AddClickEventListener(m_btnPauseSound, onClickStatePause);
        define.Instance.AddClickEventListener(m_btnPauseMusic, onClickStatePause);
        define.Instance.AddClickEventListener(m_btnPauseResume, onClickStatePause);
        define.Instance.AddClickEventListener(m_btnPauseGoTitle, onClickStatePause);
        define.Instance.AddClickEventListener(m_btnPauseClear1, onClickStatePause);
        define.Instance.AddClickEventListener(m_btnPauseClear5, onClickStatePause);
        
        define.Instance.AddClickEventListener(m_btnFailNext, onClickClearFailedNext);
        define.Instance.AddClickEventListener(m_btnSuccessNext, onClickClearFailedNext);

        define.Instance.AddClickEventListener(m_butUpgradeBread, onClickUpgradeBread); 
		
        for (int i = 0; i < m_butCreateArmys.Length; ++i)
        {
            define.Instance.AddClickEventListener(m_butCreateArmys[i], onClickCreateArmy);
        }

        for (int i = 0; i < m_butSkills.Length; ++i)
        {
            define.Instance.AddClickEventListener(m_butSkills[i], onClickActionSkill);
        }

        // Costs and capacities are stored as AntiHackInt and read back through .Int wherever bread
        // is compared or spent.
        int[] spendOfBread = { 5, 10, 15, 10, 20, 30, 40, 55, 45, 65 };
        for (int i = 0; i < 10; ++i)
            m_spendOfBread[i] = new AntiHackInt((uint)spendOfBread[i]);
       
        int[] breadmaxpoint  = { 50, 75, 100, 125 };
        for (int i = 0; i < 4; ++i)
            m_breadmaxpoint[i] = new AntiHackInt((uint)breadmaxpoint[i]);
		
        m_prefabs = new List<GameObject>();
        // These flags start from whatever army clones already exist in the scene. Update refreshes
        // them every running frame.
        m_no4Enable = (GameObject.Find("army04@2x(Clone)") != null) ? 1 : 0;
		m_no6Enable = (GameObject.Find("army06@2x(Clone)") != null) ? 1 : 0;
		m_no7Enable = (GameObject.Find("army07@2x(Clone)") != null) ? 1 : 0;
		m_no9Enable = (GameObject.Find("army09@2x(Clone)") != null) ? 1 : 0;
			
		m_state =GameState.BReady;
		
		m_mobtimer = 10.0f;
		
		define.Instance.read_option();
        define.Instance.read_information();
		
      	m_player = GameObject.Find("Player");
        // Only slots with a selected army get a cooldown. Empty slots keep zeros, and Start hides
        // their sliders, so Update skips them.
        for (int i = 0; i < 5; ++i)
        {
            if (define._selected_army[i] > 0)
            {
                m_timerCreateArmys[0, i] = 0.0f;
                m_timerCreateArmys[1, i] = m_speedOfGageArmy[define._selected_army[i] - 1];
            }
        }

        // Head level 3 is one-based, so it becomes a zero-based bread level clamped at 0. A head
        // level of 1 gives bread level 0, capacity 50 and 0.8 s per point.
        m_breadLv = define.get_headLv(3) - 1;
        if (m_breadLv < 0)
            m_breadLv = 0;

        m_maxPointBread = m_breadmaxpoint[m_breadLv].Int;
        m_maxPointBreadTime = 40.0f/(m_maxPointBread);

        // House health comes from row 0 of the house table, at the entry for head level 0 minus
        // one.
        m_housechp = m_housemhp = StaticData.HouseData.Instance.GetData[0].Point[define.get_headLv(0)-1].Int;
		
		m_txtWave.text = string.Empty+(define._stageno+1);
        // Both readers fill static lists, so after the first stage these calls return immediately.
        read_monsterinfo(m_mobs);
        read_armysinfo(m_arms);
		
        m_btnPauseClear1.SetActive(false);
        m_btnPauseClear5.SetActive(false);	
    }

    /// <summary>
    /// Drops the static references to scene objects so a later scene does not reach destroyed
    /// objects. The static stat and plan lists are kept.
    /// </summary>
    void OnDestroy()
	{
        m_instance = null;
        m_touchexception = null;
        m_offwith = null;
        m_prefabs = null;
	}

	void OnEnable()
	{
	}

	void OnDisable()
	{
        // Resets the tutorial flag and hides the banner ad whenever this component stops running.
        _isTutorial = false;
        AdMobManager.Instance.HideAdMob();
    }

	// Use this for initialization
	void Start () 
	{
        // Start relies on Awake having set m_breadLv and created m_prefabs. It initialises the
        // shared define state only when the app has not started yet.
        if (!define._appstarted)
        {
            define.Instance.initialize();
        }
        
        define.Instance.PlayBGM(m_bgm);
		
    	m_touchexception = new List<GameObject>();
        GameObject[] exceptions = GameObject.FindGameObjectsWithTag("touchException");
        foreach (GameObject ex in exceptions)
        {
            m_touchexception.Add(ex);
        }

		m_gageSlider[m_breadLv].value = 0.0f;

		NGUITools.SetActive(m_upgradebread, false);
		NGUITools.SetActive(m_butUpgradeBread.gameObject, false);
		
		set_labeltext();
				
		// Copies the current stage's plan into a fresh object, so spawning does not empty the
		// shared template in m_regens.
		m_regen = new _Regen();
        read_regeninfos(m_regens);

        copy_regen(m_regens[define._stageno], m_regen);

		// The total counts the base list, one boss when present, and every queued rush with its
		// own boss. For example, 20 base enemies, a boss and one rush of 10 give 31.
		m_mobtotalcount += m_regen.arrays.Count;
		if(m_regen.boss > 0)
		{
			m_mobtotalcount += 1;
		}
		
		// A plan holds up to three rush numbers. Zero means no rush; other values are one-based
		// indices into m_regens.
		for(int i=0;i<3;++i)
		{
            if (m_regen.rushno[i] > 0)
            {
                m_rushno.Add(m_regen.rushno[i]);
                _Regen r = new _Regen();
                copy_regen(m_regens[m_regen.rushno[i] - 1], r);//rushno is ('0'1-1) base  not 0 base
                m_mobtotalcount += r.arrays.Count;
                if (r.boss > 0)
                {
                    m_mobtotalcount += 1;
                }
                r = null;
            }
		}

        // Each of the five slots starts with an empty gauge and a hidden create button. Sprite
        // names use the two-digit army number, so army 3 uses army03_2@2x for its button.
        for (int i = 0; i < 5; ++i)
        {
            m_sliderArmys[i].value = 0.0f;
            NGUITools.SetActive(m_butCreateArmys[i].gameObject, false);
            if (define._selected_army[i] > 0)
            {
                string buttonname = string.Format("army{0:00}_2@2x", define._selected_army[i]);
                m_butCreateArmys[i].GetComponentInChildren<UISprite>().spriteName = buttonname;

                string slidername = string.Format("army{0:00}_1@2x", define._selected_army[i]);
                define.Instance.set_image_NGUISlider(m_sliderArmys[i], slidername, buttonname);
            }
            else
            {
                NGUITools.SetActive(m_sliderArmys[i].gameObject, false);
            }
        }
        // Skill sprite names use the skill number minus one, so skill 1 maps to skill00@2x. The
        // skill button stays hidden until its gauge fills.
        for (int i = 0; i < 2; ++i)
        {
            NGUITools.SetActive(m_butSkills[i].gameObject, false);
            NGUITools.SetActive(m_sliderSkills[i].gameObject,define._selected_skill[i] > 0);
            m_sliderSkills[i].value = 0.0f;
            if (define._selected_skill[i] > 0)
            {
                int skillidx = define._selected_skill[i] - 1;
                define.Instance.set_image_NGUISlider(m_sliderSkills[i], string.Format("skill{0:00}_1@2x", skillidx), string.Format("skill{0:00}@2x", skillidx));
                m_butSkills[i].GetComponentInChildren<UISprite>().spriteName = string.Format("skill{0:00}@2x", skillidx);
            }
            else
            {
                NGUITools.SetActive(m_sliderSkills[i].gameObject, false);
            }
        }

        // Only the gauge for the current bread level is shown. Update tests all four to decide
        // whether bread should accumulate at all.
        for (int i = 0; i < m_gageBack.Length; ++i)
        {
            m_gageBack[i].gameObject.SetActive((i == m_breadLv));
            m_gageSlider[i].gameObject.SetActive((i == m_breadLv));
        }
		
		setup_defencer();
		
		prepare_resources();
		
		AutoFade.Instance.stop_loading();
		
		// Shows the starting kill percentage, which is 0% because no kills have happened yet.
		m_txtEnemyPer.text = string.Format("{0}%", (int)((float) m_mobkillcount / (float)m_mobtotalcount * 100));
        CheckTutorial();

        define.Instance.SubmitScreenRatio(m_cameras);
    }

    /// <summary>
    /// Only when the tutorial flag is set, loads the tutorial panel under the first camera. Other
    /// methods forward events to it whenever m_panelTutorial is not null.
    /// </summary>
    void CheckTutorial()
	{
		if(_isTutorial == false)
			return;

        GameObject go = Instantiate(Resources.Load("panel/PanelTutorial")) as GameObject;
        go.transform.parent = m_cameras[0].transform;
		go.transform.localPosition = new Vector3(0, 0, -100);
		go.transform.localScale = new Vector3(0.9f, 0.9f, 1.0f);
		go.gameObject.SetActive(true);
		
		m_panelTutorial = go.GetComponent<UIPanelTutorial>();
	}
	
	/// <summary>
	/// Instantiates one inactive copy of each selected army, all 14 enemy kinds and three effect
	/// prefabs into the pool. The first spawn of each is then served from m_prefabs. Army prefab
	/// numbers are the selected number minus one.
	/// </summary>
	void prepare_resources()
	{
        for (int i = 0; i < 5; ++i)
        {
            if (define._selected_army[i] > 0)
            {
                string prefab = string.Format("prefabs/army{0:00}@2x", define._selected_army[i] - 1);
                GameObject g = (GameObject)Instantiate(Resources.Load(prefab));
                g.SetActive(false);
                m_prefabs.Add(g);
            }
        }

        for (int i = 0; i < 14; ++i)
        {
            string prefab = string.Format("prefabs/mob{0:00}@2x", i);
            GameObject g = (GameObject)Instantiate(Resources.Load(prefab));
            g.SetActive(false);
            m_prefabs.Add(g);
        }

        string[] arrPrefabs = { "prefabs/Heroattack00ef@2x", "prefabs/dropitem_coin@2x", "prefabs/dropitem_bread@2x" };
        foreach (string prefabs in arrPrefabs)
        {
            GameObject g = (GameObject)Instantiate(Resources.Load(prefabs));
            g.SetActive(false);
            m_prefabs.Add(g);
        }
    }

    /// <summary>
    /// Appends the source's spawn list to the target and copies the scalar fields. The target's
    /// list is not cleared first, so callers pass a freshly created _Regen.
    /// </summary>
    public static void copy_regen(_Regen src, _Regen regen)
	{
		for(int i=0;i<src.arrays.Count;++i)
		{
			regen.arrays.Add(src.arrays[i]);	
		}
		
		regen.idx = src.idx;
		regen.boss = src.boss;
		regen.chpup = src.chpup;
		regen.atkup = src.atkup;
		regen.rushno[0] = src.rushno[0];
		regen.rushno[1] = src.rushno[1];
		regen.rushno[2] = src.rushno[2];
		regen.totalcount = src.totalcount;
		
		regen.time = src.time;
	}
	

    /// <summary>
    /// Spawns defenders according to upgrade levels. Wall slot i needs head level 1 above 2*i, so
    /// level 1 gives one defender, level 3 two, and level 7 all four. Head level 2 adds a type 1
    /// defender near the house when above 0, and a second one on the wall when above 2.
    /// </summary>
    void setup_defencer()
    {
        Vector3[] arr = {
			new Vector3(578.0f, 1068.0f, 0.0f),
			new Vector3(533.0f, 1068.0f, 0.0f),
			new Vector3(268.0f, 1075.0f, 0.0f),
			new Vector3(215.0f, 1075.0f, 0.0f), 
		};

        for (int i = 0; i < 4; ++i)
        {
            if (define.get_headLv(1) > i * 2)
            {
                GameObject pObj = (GameObject)Instantiate(Resources.Load("prefabs/defencer@2x"), arr[i], Quaternion.identity);
                pObj.SendMessage("initialize", 0, SendMessageOptions.DontRequireReceiver);
                pObj.SendMessage("set_depth", 280, SendMessageOptions.DontRequireReceiver);
            }
        }

        if (define.get_headLv(2) > 0)
        {
            GameObject pObj = (GameObject)Instantiate(Resources.Load("prefabs/defencer@2x"), new Vector3(320.0f, 1606.0f, 0.0f), Quaternion.identity);
            pObj.SendMessage("initialize", 1, SendMessageOptions.DontRequireReceiver);
        }

        if (define.get_headLv(2) > 2)
        {
            GameObject pObj = (GameObject)Instantiate(Resources.Load("prefabs/defencer@2x"), new Vector3(408.0f, 1070.0f, 0.0f), Quaternion.identity);
            pObj.SendMessage("initialize", 1, SendMessageOptions.DontRequireReceiver);
            pObj.SendMessage("set_depth", 280, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Decrypts the resource text, splits it into a grid indexed [column, row] and builds one _Mob
    /// per row. Row 0 is the header, and rows from the upper bound minus one onward are not read. A
    /// cell that fails to parse throws and stops the load partway through.
    /// </summary>
    public static void read_monsterinfo(List<_Mob> mobs)
    {
        if (mobs.Count > 0)
            return;

        TextAsset targetFile = Resources.Load("data/mob00") as TextAsset;
        string[,] grid = CSVReader.SplitCsvGrid(PushEncryptor.Decrypt(targetFile.text));
        int h = grid.GetUpperBound(1) - 1;
        for (int i = 1; i < h; ++i)
        {
            _Mob m = new _Mob();
            m.idx = int.Parse(grid[0, i]);
            m.name = grid[1, i];
            m.movespeed = int.Parse(grid[2, i]);
            m.range = int.Parse(grid[3, i]);
            m.delaytime = float.Parse(grid[4, i]);
            m.atk = int.Parse(grid[5, i]);
            m.hp = int.Parse(grid[6, i]);
            m.takegold = int.Parse(grid[7, i]);
            m.takefood = int.Parse(grid[8, i]);
            m.blowed = int.Parse(grid[9, i]);
            m.blowatk = int.Parse(grid[10, i]);
            m.hp_y = float.Parse(grid[11, i]);

            mobs.Add(m);
        }

        grid = null;
        targetFile = null;
    }
	
    /// <summary>
    /// Uses the same layout as the enemy table without the gold and food columns, so blowed,
    /// blowatk and hp_y sit two columns earlier.
    /// </summary>
    public static void read_armysinfo(List<_Mob> arms)
    {
        if (arms.Count > 0)
            return;

        TextAsset targetFile = Resources.Load("data/army00") as TextAsset;
        string[,] grid = CSVReader.SplitCsvGrid(PushEncryptor.Decrypt(targetFile.text));
        int h = grid.GetUpperBound(1) - 1;
        for (int i = 1; i < h; ++i)
        {
            _Mob m = new _Mob();
            m.idx = int.Parse(grid[0, i]);
            m.name = grid[1, i];
            m.movespeed = int.Parse(grid[2, i]);
            m.range = int.Parse(grid[3, i]);
            m.delaytime = float.Parse(grid[4, i]);
            m.atk = int.Parse(grid[5, i]);
            m.hp = int.Parse(grid[6, i]);
            m.blowed = int.Parse(grid[7, i]);
            m.blowatk = int.Parse(grid[8, i]);
            m.hp_y = float.Parse(grid[9, i]);

            arms.Add(m);
        }

        grid = null;
        targetFile = null;
    }

    /// <summary>
    /// Chooses the hard or the normal world file by define._hard. Column 1 lists kind=count pairs
    /// joined by underscores, and each pair adds count copies of kind; "3=2_5=1" yields 3, 3, 5.
    /// Rows with nothing in that column are skipped, and the stored index is column 0 minus one.
    /// </summary>
    public static void read_regeninfos(List<_Regen> regens)
    {
        if (regens.Count > 0)
            return;

        string filename = (define._hard == 0) ? "data/world" : "data/world_hard";

        TextAsset targetFile = Resources.Load(filename) as TextAsset;
        string[,] grid = CSVReader.SplitCsvGrid(PushEncryptor.Decrypt(targetFile.text));
        int h = grid.GetUpperBound(1) - 1;
        for (int i = 1; i < h; ++i)
        {
            _Regen r = new _Regen();
            string[] arrRegen = grid[1, i].Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
            int u = arrRegen.GetLength(0);
            if (u <= 0)
                continue;

            char[] delimiter = { '=' };
            for (int j = 0; j < u; ++j)
            {
                string[] stringArr = arrRegen[j].Split(delimiter, StringSplitOptions.RemoveEmptyEntries);
                int t = int.Parse(stringArr[0]);
                int a = int.Parse(stringArr[1]);
                for (int k = 0; k < a; ++k)
                {
                    r.arrays.Add(t);
                }
            }

            r.idx = int.Parse(grid[0, i]) - 1;
            r.boss = int.Parse(grid[2, i]);
            r.chpup = float.Parse(grid[3, i]);
            r.atkup = float.Parse(grid[4, i]);
            r.rushno[0] = int.Parse(grid[5, i]);
            r.rushno[1] = int.Parse(grid[6, i]);
            r.rushno[2] = int.Parse(grid[7, i]);
            r.time = float.Parse(grid[8, i]);
            // Records the plan's starting size. Update uses it for the boss threshold (70%) and
            // the rush threshold (30%).
            r.totalcount = r.arrays.Count;
            regens.Add(r);
        }

        grid = null;
        targetFile = null;
    }
    	
	void set_labeltext()
	{
		// The level label is one-based, so bread level 0 displays as 1.
		m_labelBreadLv.text = string.Format("{0}", m_breadLv + 1);
		m_labelBreadPoint.text = string.Format("{0}", m_cPointBread);
	}

    /// <summary>
    /// Draws the house health bar in each GUI pass. The house is projected to the screen, sizes are
    /// scaled from a 1067 by 640 reference, and y is flipped because GUI space runs downward. The
    /// second draw scales both width and texture width by the health ratio; at half health the fill
    /// is 55 reference pixels wide.
    /// </summary>
    void OnGUI()
	{  
		Vector3 housescreenpos = GPlayer.m_cameraLayer01.WorldToScreenPoint(_housepos);
		
		float px = 7.5f;
		
		int p_w = 56;
		int p_h = 168;
		
		float setting_w = define.screenwidth / 1067.0f;
		float setting_h = define.screenheight / 640.0f;
		
		float hpratio = (float)m_housechp / (float)m_housemhp;
		float fy = define.screenheight - housescreenpos.y - p_h * setting_h;
		
		define.Instance.DrawTextureWithTexCoords(GPlayer.m_texhp, housescreenpos.x - p_w * setting_w, fy - 1, (p_w * 2) * setting_w, px * setting_h, 0.0f, 0.0f, 54, 6);
		define.Instance.DrawTextureWithTexCoords(GPlayer.m_texhp, housescreenpos.x - (p_w - 1) * setting_w, fy, (p_w * 2 - 2) * hpratio * setting_w, 6 * setting_h, 0.0f, 6, 54 * hpratio, 6);

		// While AutoFade reports loading, covers the screen with a black quad.
		if(AutoFade.Instance.m_didCheckLoading)
        {
            AutoFade.DrawQuad(Color.black, 1.0f);
        }
    }
	
	/// <summary>
	/// Counts a kill, refreshes the percentage and forwards the event to the tutorial panel when
	/// one exists. With 31 total enemies, the eighth kill shows 25%, because the value is truncated
	/// to an int.
	/// </summary>
	void die_actor(GEnemy bd)
	{
		m_mobkillcount += 1;

		m_txtEnemyPer.text = string.Format("{0}%", (int)((float) m_mobkillcount / (float)m_mobtotalcount * 100));
		
		if(m_panelTutorial != null)
		{
			StartCoroutine(m_panelTutorial.die_actor(bd, m_mobkillcount));			 		
		}
	}
	
	/// <summary>
	/// Advances the stage number first, so the review check, coin award and achievement all use the
	/// new number. Clearing stage number 9 makes it 10, which selects the STAGE_10 achievement. An
	/// empty id skips the unlock.
	/// </summary>
	void show_clearwindow()
	{
		define._stageno += 1;
		
		if(define._isreview == 0)
		{
			if(define._stageno == 9 || define._stageno == 23)
				GameRoom.m_isreview = true;
		}
		
        m_objSuccess.SetActive(true);
		int collected = CommonDefine.GetAwardCoin(m_mobkillcount, define._stageno);
		m_cTotalGold += collected;
		
		m_labelSuccess[0].text = string.Empty+collected;
		
		m_labelSuccess[1].text = string.Format("{0}", m_takeGold);
		m_labelSuccess[2].text = string.Format("{0}", m_cTotalGold);
		
		string achievementid = string.Empty;
		if(define._stageno == 10 )
		{
			achievementid = "ACHIEVEMENT_ID_STAGE_10";
		}
		else if(define._stageno == 20)
		{
			achievementid = "ACHIEVEMENT_ID_STAGE_20";
		}
		else if(define._stageno == 30)
		{
			achievementid = "ACHIEVEMENT_ID_STAGE_30";
		}
		else if(define._stageno == 40)
		{
			achievementid = "ACHIEVEMENT_ID_STAGE_40";
		}
		else if(define._stageno == 50)
		{
			achievementid = "ACHIEVEMENT_ID_STAGE_50";
		}
		else if(define._stageno == 60)
		{
			achievementid = "ACHIEVEMENT_ID_STAGE_60";
		}
		
		if(achievementid.Length > 1)
		{
			PlayGameServices.unlockAchievement(achievementid, true);
			PlayGameServices.setAchievementSteps(achievementid, 2);
		}
	}
	
	/// <summary>
	/// Ignored outside BRun or once the house is down. The hit sound plays even when the player is
	/// down, but damage applies only while the player has health. At half health or less the house
	/// switches to its damaged model; at zero it switches to its destroyed model and set_gameover
	/// is sent to the player. With a maximum of 100, a hit leaving 50 shows the damaged model.
	/// </summary>
	void set_damage_home(int atk)
	{		
		if(m_state != GameState.BRun)
			return;
			
		if(m_housechp <= 0)
			return;
		
		play_wave(52);
				
		GPlayer gp = m_player.GetComponent<GPlayer>();
		if(gp.m_chp <= 0)
			return;
		
		m_housechp -= atk;
		
		if(m_housechp <= 0)
		{
			m_headquarter[0].SetActive(false);
			m_headquarter[1].SetActive(false);
			m_headquarter[2].SetActive(true);
			
			m_housechp = 0;
			m_player.SendMessage("set_gameover", SendMessageOptions.DontRequireReceiver);
		}
		else if(m_housechp <= m_housemhp / 2)
		{
			m_headquarter[0].SetActive(false);
			m_headquarter[1].SetActive(true);
			m_headquarter[2].SetActive(false);
		}
	}

	/// <summary>
	/// Clears the rush banner reference and restarts the music with the second clip.
	/// </summary>
	void didEndOffWithAni()
	{
		m_offwith = null;
		
        m_bgm.Stop();
        m_bgm.clip = m_bgmclip[1];
        define.Instance.PlayBGM(m_bgm);
	}
	 
	// Update is called once per frame
	void Update () 
	{
        // Nothing advances while the tutorial timer is positive, including the escape-key check at
        // the end.
        if (UIPanelTutorial._TutorialTime > 0)
            return;

		if(m_state == GameState.BReady)
		{
			m_defaulttimer += Time.smoothDeltaTime;
			if(m_defaulttimer > 1.0f)
			{
				m_defaulttimer = 0.0f;
				m_state = GameState.BRun;
			}
		}
		else if(m_state == GameState.BGameClear)
		{
			// Counts down the delay that set_gameclear sets when armies play a victory, then sends
			// the clear message to the player once.
			if(m_cleartimer > 0)
			{
				m_cleartimer -= Time.smoothDeltaTime;
				
				if(m_cleartimer <= 0)
				{
					m_cleartimer = 0;
					m_player.SendMessage("set_gameclear", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		else if (m_state == GameState.BRun)
		{
            // Army cooldowns run only for slots whose slider is visible, so empty slots never
            // divide by their zero full time.
            for (int i = 0; i < 5; ++i)
            {
                if (m_sliderArmys[i].gameObject.activeSelf)
                {
                    m_timerCreateArmys[0, i] += Time.smoothDeltaTime;
                    if (m_timerCreateArmys[0, i] >= m_timerCreateArmys[1, i])
                        m_timerCreateArmys[0, i] = m_timerCreateArmys[1, i];

                    float fPer = m_timerCreateArmys[0, i] / m_timerCreateArmys[1, i];
                    m_sliderArmys[i].value = fPer;
                }
            }

            // Bread accrues only while a bread gauge is visible. Each point is added once the
            // timer passes the interval, and the total is capped at capacity.
            if (m_gageSlider[0].gameObject.activeSelf 
                || m_gageSlider[1].gameObject.activeSelf
                || m_gageSlider[2].gameObject.activeSelf
                || m_gageSlider[3].gameObject.activeSelf)
            {
                m_cPointBreadTimer += Time.smoothDeltaTime;
                if (m_cPointBreadTimer > m_maxPointBreadTime)
                {
                    m_cPointBread += 1;
                    if (m_cPointBread > m_maxPointBread)
                        m_cPointBread = m_maxPointBread;

                    m_cPointBreadTimer = 0.0f;
                    m_labelBreadPoint.text = string.Format("{0}", m_cPointBread);
                }
            
                float per = (float)m_cPointBread / (float)m_maxPointBread;
                m_gageSlider[m_breadLv].value = per;
            }
			
			m_no4Enable = (GameObject.Find("army04@2x(Clone)") != null) ? 1 : 0;
			m_no6Enable = (GameObject.Find("army06@2x(Clone)") != null) ? 1 : 0;
			m_no7Enable = (GameObject.Find("army07@2x(Clone)") != null) ? 1 : 0;
			m_no9Enable = (GameObject.Find("army09@2x(Clone)") != null) ? 1 : 0;
			
            	
			// A create button appears when its cooldown is full, bread covers the cost and the
			// button is not already shown. The four single-instance kinds are skipped while one of
			// them is alive.
			for(int i=0;i<5;++i)
			{
                int selectedarmy = define._selected_army[i] - 1;
                if (selectedarmy >= 0
                    && m_timerCreateArmys[0, i] >= m_timerCreateArmys[1, i]
                    && m_cPointBread >= m_spendOfBread[selectedarmy].Int
                    && !m_butCreateArmys[i].gameObject.activeSelf)
                {
                    if (selectedarmy == 4 && m_no4Enable > 0)
                        continue;
				
                    if (selectedarmy == 6 && m_no6Enable > 0)
                        continue;
				
                    if (selectedarmy == 7 && m_no7Enable > 0)
                        continue;
				
                    if (selectedarmy == 9 && m_no9Enable > 0)
                        continue;
					
                    NGUITools.SetActive(m_butCreateArmys[i].gameObject, true);
                }
            }
			
			// One enemy spawns per interval, picked at random from the remaining list and removed
			// from it. The boss joins once fewer than 70% of the plan remain: with 20 enemies,
			// that is when 13 are left after the seventh spawn.
			m_mobtimer += Time.smoothDeltaTime;
			if(m_mobtimer > m_regen.time)
			{
				m_mobtimer = 0.0f;
				
				if(m_regen.arrays.Count > 0)
				{
					int idx = UnityEngine.Random.Range(0, m_regen.arrays.Count);
					int kind = m_regen.arrays[idx];
					m_regen.arrays.RemoveAt(idx);
					create_enemy(kind);

					if(m_regen.arrays.Count < (int)(m_regen.totalcount * 0.7f) && m_regen.boss > 0)
					{
						create_enemy(m_regen.boss);
						m_regen.boss = 0;
					}
				}
			}
			
            // When the list is empty and a rush is queued, the next rush replaces the working plan
            // once fewer mobs are alive than 30% of the finished plan's total, for example under 6
            // for a total of 20. On normal difficulty, the first rush starts the 15 s hero
            // countdown.
            m_check_addwartimer += Time.smoothDeltaTime;
            if (m_check_addwartimer > 0.1f)
            {
                m_check_addwartimer = 0.0f;
                if (m_regen.arrays.Count < 1 && m_rushno.Count > 0)
                {
                    GameObject[] mobs = GameObject.FindGameObjectsWithTag("Mob");
                    if (mobs.Length < (int)(m_regen.totalcount * 0.3f))
                {
                        m_regen = new _Regen();

                        int rushidx = m_rushno[0] - 1;
						m_rushno.RemoveAt(0);

						copy_regen(m_regens[rushidx], m_regen);

                        m_offwith = (GameObject)Instantiate(Resources.Load("prefabs/offwith@2x"));

                        define.Instance.PlayWave(GetComponent<AudioSource>(), m_snd[2]);

                        if (m_heroappear == 0 && define._hard == 0)
						{
                            m_timer_heroarrive = 15.0f;
							m_heroappear = 1;
						}
					}
                }
            }
            // The upgrade prompt appears when bread reaches the current level's upgrade cost below
            // level 3, and hides again when spending drops bread under that cost.
            if (!m_upgradebread.activeSelf)
            {
                if (m_breadLv < 3 && m_cPointBread >= m_breaduppoint[m_breadLv])
                {
                    NGUITools.SetActive(m_upgradebread, true);
                    NGUITools.SetActive(m_butUpgradeBread.gameObject, true);
                }
			}
			else
			{
                if (m_cPointBread < m_breaduppoint[m_breadLv])
                {
                    NGUITools.SetActive(m_upgradebread, false);
                    NGUITools.SetActive(m_butUpgradeBread.gameObject, false);
                }
            }

            // The clear wait grows only on frames with no live mobs, and it accumulates across
            // such frames. set_gameclear then leaves BRun, so this triggers once.
            if (m_regen.arrays.Count == 0 && m_rushno.Count == 0)
            {
                GameObject[] mobs = GameObject.FindGameObjectsWithTag("Mob");
                if (mobs.Length == 0)
                {
                    m_clearwaittimer += Time.smoothDeltaTime;
                    if (m_clearwaittimer > 3.0f)
                    {
                        set_gameclear();
                    }
                }
            }
			
			// While skill 4 is selected and GPlayer.m_timer_cake is positive, that gauge is held
			// at zero. When a gauge fills, the button is shown, or the tutorial panel handles it.
			// The value is capped so the slider ratio stays at 1.
			for(int i=0;i<2;++i)
			{
				if(define._selected_skill[i] > 0)
				{
					if(m_timer_skillgage[i] < m_speedOfGageSkill[define._selected_skill[i]-1])
					{
						m_timer_skillgage[i] += Time.smoothDeltaTime;
						
                        if (GPlayer.m_timer_cake > 0 && define._selected_skill[i]==4)
                        {
                            m_timer_skillgage[i] = 0;
                        }
							
						if(m_timer_skillgage[i] >= m_speedOfGageSkill[define._selected_skill[i]-1])
						{
							m_timer_skillgage[i] = m_speedOfGageSkill[define._selected_skill[i]-1];
								
							if(m_panelTutorial != null)
							{
								m_panelTutorial.ControlSkillButton(i);
							}
							else
							{
								NGUITools.SetActive(m_butSkills[i].gameObject, true);
							}
							
							m_timer_skillbutscale[i] = 1.0f;
						}

						m_sliderSkills[i].value = m_timer_skillgage[i] / m_speedOfGageSkill[define._selected_skill[i]-1];
					}
				}
			}
		}
        CheckEscapeKey();
    }

    /// <summary>
    /// Offers to quit on the escape key only while no message box is visible, so repeated presses
    /// do not stack prompts.
    /// </summary>
    private void CheckEscapeKey()
    {
        if (m_panelMsgBox == null || !m_panelMsgBox.gameObject.activeSelf)
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                ShowMessageBox(null, "Are you sure quit?", UIPanelMessageBox.ETYPE.YesNo, (int)define.MESSAGELIST.MSG_QUIT_APPLICATION);
            }
        }
    }
	/// <summary>
	/// Refreshes the click timing first. It then fades the wave banner after 3 s at 3.3 alpha per
	/// second, roughly 0.3 s.
	/// </summary>
	void LateUpdate()
	{
        UIEventListener.UpdateClickEnabledTime();

        if (m_txtWave.gameObject.activeSelf)
		{
			_wavewaittime += Time.smoothDeltaTime;

			if(_wavewaittime > 3.0f)
			{
				m_txtWave.alpha -= Time.smoothDeltaTime * 3.3f;
				m_wavespr.alpha = m_txtWave.alpha;
				
				if(m_txtWave.alpha <= 0.0f)
				{
					m_txtWave.alpha = m_wavespr.alpha = 0.0f;
                    NGUITools.SetActive(m_txtWave.gameObject, false);
                    NGUITools.SetActive(m_wavespr.gameObject, false);
				}
			}
		}
		
		if(m_timer_heroarrive > 0)
		{
			float oldtimer = m_timer_heroarrive;
			m_timer_heroarrive -= Time.smoothDeltaTime;
			
			// The hero joins only on the frame the countdown crosses 3 s remaining: for stage
			// numbers 14, 18 and 30, a free army spawns and the arrival banner shows until the
			// timer reaches zero.
			if(oldtimer > 3.0f && m_timer_heroarrive <= 3.0f)
			{
				bool bShow = false;
				if(define._stageno == 14)
				{
					create_army(6, true);	
					bShow = true;
				}
				else if(define._stageno == 18)
				{
					create_army(7, true);
					bShow = true;
				}
				else if(define._stageno == 30)
				{
					create_army(9, true);
					bShow = true;
				}
				
				if(bShow)
				{
					NGUITools.SetActive(m_heroarrive.gameObject, true);
				}
			}
			
			if(m_timer_heroarrive <= 0.0f)
			{
				m_timer_heroarrive = 0.0f;
				NGUITools.SetActive(m_heroarrive.gameObject, false);
			}
		}
	}

    /// <summary>
    /// Plays a sound effect by index, silently ignoring indices past the end of m_snd.
    /// </summary>
    public void play_wave(int idx)
    {
        if (idx < m_snd.Length)
        {
            define.Instance.PlayWave(GetComponent<AudioSource>(), m_snd[idx]);
        }
    }

    /// <summary>
    /// Takes an object from the pool, moves it to the given point and sends initialize with false.
    /// </summary>
    public static GameObject create_effect(string prefab, float x, float y, float z)
	{
		GameObject obj = find_charobj(prefab);
		obj.transform.position = new Vector3(x, y, z);
		obj.SendMessage("initialize", false, SendMessageOptions.DontRequireReceiver);
		
		return obj;
	}

    /// <summary>
    /// Strips the first eight characters, the "prefabs/" folder, and looks for an inactive pooled
    /// object whose name contains the rest; "prefabs/mob03@2x" matches "mob03@2x(Clone)". A match
    /// is activated and returned. Otherwise a new instance is loaded and appended, so the pool
    /// grows to meet peak demand.
    /// </summary>
    public static GameObject find_charobj(string prefabsName)
    {
        string findname = prefabsName.Substring(8);
        foreach (GameObject pObj in m_prefabs)
        {
            if (!pObj.activeSelf)
            {
                if (pObj.name.Contains(findname))
                {
                    pObj.SetActive(true);
                    return pObj;
                }
            }
        }

        GameObject retobj = (GameObject)Instantiate(Resources.Load(prefabsName));
        m_prefabs.Add(retobj);
        return retobj;
    }

    /// <summary>
    /// Only forwards the damage value to the tutorial panel when one exists.
    /// </summary>
    IEnumerator set_damage(int p)
    {
        if (m_panelTutorial != null)
        {
            StartCoroutine(m_panelTutorial.set_damage(p));
        }

        yield return null;
    }

    /// <summary>
    /// Spawns an enemy at the right edge of the landscape on one of three random lanes. Attack and
    /// health are the base stats scaled by the plan, so base health 100 with chpup 1.5 gives 150.
    /// When the Cheat_EnemyHp1 preference equals "True", health is set to 1.
    /// </summary>
    private void create_enemy(int kind)
    {
        string prefab = string.Format("prefabs/mob{0:00}@2x", kind);
        int[] arrLandscapeY = { 967, 977, 987 };
        GameObject pObj = find_charobj(prefab);
        if (pObj != null)
        {
            float x = GPlayer.m_landscapewidth * GPlayer.m_landscape_ratio - 30.0f;

            GEnemy ec = pObj.GetComponent<GEnemy>();
            ec.create_enemy(kind, m_enemycount++, new Vector2(x, arrLandscapeY[UnityEngine.Random.Range(0, 3)]));

            ec.m_atk = (int)(m_mobs[kind].atk * m_regen.atkup);
            ec.m_chp = ec.m_mhp = (int)(m_mobs[kind].hp * m_regen.chpup);
            if (PlayerPrefs.GetString("Cheat_EnemyHp1") == "True") ec.m_chp = ec.m_mhp = 1;
            ec.m_speed = m_mobs[kind].movespeed;
            ec.m_blowed = m_mobs[kind].blowed;
            ec.m_blowatk = m_mobs[kind].blowatk;
            ec.m_range = m_mobs[kind].range;
            ec.m_healthpos = m_mobs[kind].hp_y;

            if ((m_enemycount += 1) >= 20000)
                m_enemycount = 11;
        }
    }
	
    /// <summary>
    /// Spawns an army at x 60 on a random lane. Attack and health come from the army table at the
    /// stored level, clamped to at least 1. A normal spawn spends bread and hides other create
    /// buttons that can no longer be afforded; an event spawn is free.
    /// </summary>
    private void create_army(int kind, bool isEvent)
    {
        string prefab = string.Format("prefabs/army{0:00}@2x", kind);
        int[] arrLandscapeY = { 967, 977, 987 };
        GameObject pObj = find_charobj(prefab);
        if (pObj != null)
        {
            int level = define.get_armyLv(kind);
            if (level < 1)
                level = 1;

            GEnemy ec = pObj.GetComponent<GEnemy>();
            ec.create_army(kind, m_enemycount++, new Vector2(60.0f, arrLandscapeY[UnityEngine.Random.Range(0, 3)]));
            
            ec.m_atk = StaticData.ArmyData.Instance.GetData[kind].AttackPoint[level - 1].Int;
            ec.m_chp = ec.m_mhp = StaticData.ArmyData.Instance.GetData[kind].HealthPoint[level - 1].Int;
            ec.m_speed = m_arms[kind].movespeed;
            ec.m_range = m_arms[kind].range;
            ec.m_blowed = m_arms[kind].blowed;
            ec.m_blowatk = m_arms[kind].blowatk;
            ec.m_healthpos = m_arms[kind].hp_y;

            if ((m_enemycount += 1) >= 20000)
                m_enemycount = 11;

            if (!isEvent)
            {
                m_cPointBread -= m_spendOfBread[kind].Int;

                for (int i = 0; i < 5; ++i)
                {
                    if (m_butCreateArmys[i].gameObject.activeSelf)
                    {
                        if (m_cPointBread < m_spendOfBread[define._selected_army[i] - 1].Int)
                        {
                            NGUITools.SetActive(m_butCreateArmys[i].gameObject, false);
                        }
                    }
                }

            }
        }
    }
	
	/// <summary>
	/// Matches the clicked object to its slot, spawns that army, restarts the slot's cooldown and
	/// hides its button.
	/// </summary>
	void onClickCreateArmy(GameObject go)
	{
        for (int i = 0; i < m_butCreateArmys.Length; ++i)
        {
            if (go == m_butCreateArmys[i])
			{	
				define.Instance.PlayWave(GetComponent<AudioSource>(), m_snd[0]);
                int armykind = define._selected_army[i]-1;
                create_army(armykind, false);
				m_timerCreateArmys[0, i] = 0.0f;
                NGUITools.SetActive(m_butCreateArmys[i].gameObject, false);
				set_labeltext();
                break;
			}
        }
    }

    /// <summary>
    /// Skips ads for purchasers, when banners are disabled, or when offline. Within
    /// MAX_TIME_ADMOBSHOW of the last show, only every second call goes on; the count goes 0 to 1
    /// and returns, then 1 to 2 and proceeds. A full page ad is tried before falling back to the
    /// banner.
    /// </summary>
    void CheckAdMobAds()
    {
        if (define._ispurchase > 0 || !define._isEnableBanner || Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }

        float timediff = Time.realtimeSinceStartup - define._lastTimeAdMobShow;
        if (timediff < define.MAX_TIME_ADMOBSHOW)
        {
            _admobShowCount++;
            if (_admobShowCount < 2)
                return;
        }
        _admobShowCount = 0;
        define._lastTimeAdMobShow = Time.realtimeSinceStartup;
        if (AdMobManager.Instance != null)
        {
            if (AdMobManager.Instance.ShowFullPageAd(false))
                return;
            if (AdMobManager.Instance.ShowFullPageAd(false))
                return;
            AdMobManager.Instance.ShowAdMob();
        }
    }

    /// <summary>
    /// Pauses the music and enters BGameClear. When more than one Army-tagged object exists, each
    /// plays a victory and the player's clear message waits the 4 s counted down in Update;
    /// otherwise it is sent immediately.
    /// </summary>
    void set_gameclear()
	{
		m_bgm.Pause();
        
        GameObject[] armys = GameObject.FindGameObjectsWithTag("Army");
		if(armys.Length > 1)
		{
			m_cleartimer = 4f;
			foreach(GameObject pObj in armys)
			{
				pObj.SendMessage("set_victory", SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{			
			m_player.SendMessage("set_gameclear", SendMessageOptions.DontRequireReceiver);
		}
        m_player.SendMessage("set_idle", SendMessageOptions.DontRequireReceiver);

        m_state = GameState.BGameClear;		
		play_wave(41);

        CheckAdMobAds();
    }

	/// <summary>
	/// Shows the failure panel with the coins picked up. Only those pickups are later banked,
	/// because no award is added on failure.
	/// </summary>
	void set_gameover()
	{
		m_objFailed.SetActive(true);
		m_labelFailedCollected.text = string.Format("{0}", m_takeGold);
		
		m_state = GameState.BFailed;		
		play_wave(42);

        CheckAdMobAds();
    }
	
	/// <summary>
	/// Type 0 is a coin pickup that adds the stage's kill coin to both gold totals. Type 1 adds 2
	/// bread, capped at capacity.
	/// </summary>
	void taking_item(int type)
	{
		if(m_panelTutorial != null)
		{
			StartCoroutine(m_panelTutorial.taking_item(type));			 		
		}
		
		if(type == 0)
		{
			int addcoin = CommonDefine.GetKillCoin(define._stageno);
			m_takeGold += addcoin;
			m_cTotalGold += addcoin;
		}
		else if(type == 1)
		{
			m_cPointBread += 2;
			if(m_cPointBread >= m_maxPointBread)
			{
				m_cPointBread = m_maxPointBread;
			}
		}
		
		set_labeltext();
	}

	/// <summary>
	/// Opens the pause panel, syncs the sound and music toggles and freezes time. Update's smoothed
	/// deltas then stop advancing gauges and timers.
	/// </summary>
	void onClickPause(GameObject go)
	{
		define.Instance.PlayWave(GetComponent<AudioSource>(), m_snd[0]);
		
		m_panels[1].gameObject.SetActive(true);
		
		m_sound_on.gameObject.SetActive(define._enablesound);
		m_music_on.gameObject.SetActive(define._enablemusic);
		
        Time.timeScale = 0f;
	}

    /// <summary>
    /// Ignored while the player is down or switching into a down state. Otherwise it resets the
    /// clicked slot's gauge, hides its button and fires the selected skill, indexed by skill number
    /// minus one.
    /// </summary>
    void onClickActionSkill(GameObject go)
    {
        if(GPlayer.m_state >= GPlayer.PlayerState.State_Down ||
		  GPlayer.m_changestate >= GPlayer.PlayerState.State_Down)
        {
            return;
        }

        for (int i = 0; i < m_butSkills.Length; ++i)
        {
            if (go == m_butSkills[i])
            {
                define.Instance.PlayWave(GetComponent<AudioSource>(), m_snd[0]);

                m_timer_skillgage[i] = 0.0f;
                m_sliderSkills[i].value = 0.0f;
                NGUITools.SetActive(m_butSkills[i].gameObject, false);
							
                int skillidx = define._selected_skill[i]-1;
                GPlayer gp = m_player.GetComponent<GPlayer>();
                gp.action_skill(skillidx);
                break;
            }
        }
    }

    /// <summary>
    /// Sound and music toggles are saved at once. Resume and title restore the time scale before
    /// acting. The two clear buttons end the stage as cleared unless it already is; Awake hides
    /// them.
    /// </summary>
    void onClickStatePause(GameObject go)
    {
        define.Instance.PlayWave(GetComponent<AudioSource>(), m_snd[0]);

        if (go == m_btnPauseSound)
        {
            define._enablesound = !define._enablesound;
            m_sound_on.gameObject.SetActive(define._enablesound);
            define.Instance.save_option();
        }
        else if (go == m_btnPauseMusic)
        {
            define._enablemusic = !define._enablemusic;
            m_music_on.gameObject.SetActive(define._enablemusic);
            define.Instance.save_option();

            if (define._enablemusic)
                m_bgm.Play();
            else
                m_bgm.Pause();
        }
        else if (go == m_btnPauseResume)
        {
            m_panels[1].gameObject.SetActive(false);
            Time.timeScale = 1.0f;
        }
        else if (go == m_btnPauseGoTitle)
        {
            Time.timeScale = 1.0f;
            AutoFade.LoadLevel("GameTitle", 1.5f, 1.5f, Color.black);
        }
        else if (go == m_btnPauseClear1 || go == m_btnPauseClear5)
        {
            if (m_state != GameState.BGameClear)
            {
                m_panels[1].gameObject.SetActive(false);
                Time.timeScale = 1.0f;

                m_clearjumpstage = (go == m_btnPauseClear1) ? 1 : 5;
                set_gameclear();
            }
        }
    }
    
    /// <summary>
    /// Banks m_cTotalGold into the saved coin totals. Then it loads the ending scene once the last
    /// stage is passed, clamping the stage number to 59, or the room otherwise. The server-save
    /// prompt runs only after a clear, and the coin leaderboard updates when signed in.
    /// </summary>
    void onClickClearFailedNext(GameObject go)
	{
        define.Instance.PlayWave(GetComponent<AudioSource>(), m_snd[0]);

        if (define._stageno >= LAST_WAVE)
        {
            define._stageno = 59;
            define._coin += m_cTotalGold;
            define._totalcoin += m_cTotalGold;
            define.Instance.save_information();
            if (m_state == GameState.BGameClear)
            {
                    UIPanelOption.ServerSaveAskCallback();
            }
            
            AutoFade.LoadLevel("GameEnding", 1.5f, 1.5f, Color.black);
        }
        else
        {
            define._coin += m_cTotalGold;
            define._totalcoin += m_cTotalGold;
            define.Instance.save_information();
            if (m_state == GameState.BGameClear)
            {
                    UIPanelOption.ServerSaveAskCallback();
            }
            
            AutoFade.LoadLevel("GameRoom", 1.5f, 1.5f, Color.black);
        }

        if(define.Instance.isSignedGameCenter())
        {
		    PlayGameServices.submitScore("LEADERBOARD_ID_TOTAL_COIN", define._totalcoin, string.Empty);
        }
    }
    

    /// <summary>
    /// Pays the current level's upgrade cost, swaps to the next level's gauge and recomputes
    /// capacity and interval; level 1 gives 75 points at about 0.53 s each. Create buttons the
    /// reduced bread can no longer cover are hidden.
    /// </summary>
    void onClickUpgradeBread(GameObject go)
    {
        play_wave(54);

        m_cPointBread -= m_breaduppoint[m_breadLv];
        NGUITools.SetActive(m_gageBack[m_breadLv].gameObject, false);
        NGUITools.SetActive(m_gageSlider[m_breadLv].gameObject, false);

        m_breadLv += 1;
        m_maxPointBread = m_breadmaxpoint[m_breadLv].Int;
        m_maxPointBreadTime = 40.0f / (m_maxPointBread);
        set_labeltext();

        NGUITools.SetActive(m_gageBack[m_breadLv].gameObject, true);
        NGUITools.SetActive(m_gageSlider[m_breadLv].gameObject, true);

        NGUITools.SetActive(m_upgradebread, false);

        for (int i = 0; i < 5; ++i)
        {
            int selectedarmy = define._selected_army[i] - 1;
            if (selectedarmy >= 0)
            {
                if (m_cPointBread < m_spendOfBread[selectedarmy].Int)
                {
                    NGUITools.SetActive(m_butCreateArmys[i].gameObject, false);
                }
            }
        }
    }

    /// <summary>
    /// Creates the message box once under the first camera and reuses it for every later message.
    /// </summary>
    public void ShowMessageBox(GameObject sender, string msg, UIPanelMessageBox.ETYPE type, int attribute)
    {
        if (m_panelMsgBox == null)
        {
            GameObject go = Instantiate(Resources.Load("panel/PanelMessageBox")) as GameObject;
            go.transform.parent = m_cameras[0].transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = new Vector3(0, 0, -550);

            m_panelMsgBox = go.GetComponent<UIPanelMessageBox>();
        }

        m_panelMsgBox.gameObject.SetActive(true);
        m_panelMsgBox.ShowMessage(sender, msg, type, attribute);
    }

    public override void ResponseMessageBox(int attribute)
    {
        // Only the quit prompt's confirmation is handled; it closes the application.
        if(attribute == (int)define.MESSAGELIST.MSG_QUIT_APPLICATION)
        {
            Application.Quit();
        }
    }

    IEnumerator onEventAnimation(int intValue)
    {        
		yield return null;
	}

    public override void GUIGameEndMode_Destory()
    {
    }

    public override void did_fade_end()
    {

    }

    void OnClickButtonDown(string type)
    {
    }
}
