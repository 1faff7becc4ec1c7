using UnityEngine;
using System.Collections.Generic;

public class UIPanelOption : UIPanelBasic
{
	[SerializeField]
	private GameObject m_btnExit;
	[SerializeField]
	private GameObject m_btnAchievement;
	[SerializeField]
	private GameObject m_btnRanking;
	[SerializeField]
	private GameObject m_btnSound;
	[SerializeField]
	private GameObject m_btnBugReport;
	[SerializeField]
	private GameObject m_btnServerSave;
	[SerializeField]
	private GameObject m_btnServerLoad;

	[SerializeField]
	private GameObject m_obSoundMark;

	static bool _isSaveRun = false;

	void Awake() {
		define.Instance.AddClickEventListener(m_btnExit, onClickExit);
		define.Instance.AddClickEventListener(m_btnAchievement, onClickAchievement);
		define.Instance.AddClickEventListener(m_btnRanking, onClickRanking);
		define.Instance.AddClickEventListener(m_btnBugReport, onClickBugReport);
		define.Instance.AddClickEventListener(m_btnSound, onClickSound);
		define.Instance.AddClickEventListener(m_btnServerSave, onClickServerSave);
		define.Instance.AddClickEventListener(m_btnServerLoad, onClickServerLoad);
	}

	// Use this for initialization
	void Start ()
	{
	}

	void OnEnable() {
		m_obSoundMark.SetActive( !define._enablemusic );

		Prime31.GPGManager.authenticationSucceededEvent += authenticationSucceededEvent;
	}

	void OnDisable() {
		Prime31.GPGManager.authenticationSucceededEvent -= authenticationSucceededEvent;
	}

	void authenticationSucceededEvent(string param) {
		PlayerPrefs.SetInt("LoginGameCenter", 2);
	}

	void authenticationFailedEvent(string error) {
	}

	public void Show()
	{
	}
	void ShowMessageBoxFailLogin()
	{
		string strMsg = "NotLoginGameCenter";
#if UNITY_ANDROID
		strMsg = "NotLoginPlayGame";
#endif
		ShowMessageBox( Localization.Get(strMsg) );
	}

	public void ResponseMessageBox(int attribute)
	{
		if(attribute == 10) {
			AutoFade.LoadLevel("GameRoom", 0.7f, 0.7f, Color.black);
		}
		else if(attribute == 26) {
			Invoke("ServerDataSaving", 0.1f);
		}
		else if(attribute == 36) {
			Invoke("ServerLoadAsk", 0.1f);
		}
	}

	void onClickAchievement(GameObject go) {
		if(define.Instance.isSignedGameCenter()) {
			define.Instance.ShowAchievement();
		}
		else {
			define.Instance.LoginGameCenter();
		}
	}

	void onClickRanking(GameObject go) {
		if(define.Instance.isSignedGameCenter()) {
			define.Instance.ShowLeadboard();
		}
		else {
			define.Instance.LoginGameCenter();
		}
	}

	void onClickSound(GameObject go ) {
		define._enablemusic = !define._enablemusic;
		define._enablesound = !define._enablesound;
		m_obSoundMark.SetActive( !define._enablemusic );
		if ( define._enablemusic) {
			GameRoom.GetRoom().m_bgm.Play();
		}
		else {
			GameRoom.GetRoom().m_bgm.Pause();
		}

		define.Instance.save_option();
		GameRoom.GetRoom().playSound(0);
	}

	void onClickBugReport(GameObject go ) {
		string platform = "ios-v ";
#if UNITY_ANDROID
		platform = "aos-v ";
#endif
		string signedID = string.IsNullOrEmpty(define.Instance.GetGameCenterIdnr()) ? "Unknow" : define.Instance.GetGameCenterIdnr();
		string to = "bugreport@mail.example";
		string subject = define.Instance.EscapeURL("Bloody Alice : " + platform + define.AppVersion);
		string body = define.Instance.EscapeURL(SystemInfo.deviceModel + "_" + SystemInfo.deviceName + "_" + signedID +  "\r\n\n\n");
		string mailTo = "mailto:" + to + "?subject=" + subject + "&body=" + body;

		Application.OpenURL(mailTo);
	}

	void onClickServerSave(GameObject go ) {
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			return;
		}

		if(!CheckGameCenterPlayerID()) {
			return;
		}

		string strMessage = "[FFFF00]" + define.Instance.GetGameCenterIdnr() + "[FFFFFF]\n\n\n";
		GameRoom.GetRoom().ShowMessageBox( this.gameObject , strMessage + Localization.Get("DataSaveAsk"), UIPanelMessageBox.ETYPE.YesNo, 26);
	}

	void onClickServerLoad(GameObject go ) {
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			return;
		}		
		
		if(!CheckGameCenterPlayerID()) {
			return;
		}

		string strMessage = "[FFFF00]" + define.Instance.GetGameCenterIdnr() + "[FFFFFF]\n\n\n";
		GameRoom.GetRoom().ShowMessageBox( this.gameObject , strMessage + Localization.Get("DataLoadAsk"), UIPanelMessageBox.ETYPE.YesNo, 36);
	}

	void onClickExit(GameObject go) 	{
		GameRoom.GetRoom().playSound(0);
		this.gameObject.SetActive(false);
	}

	void ShowMessageBox(string msg) {
		if( GameRoom.GetRoom() != null) {
			GameRoom.GetRoom().ShowMessageBox(msg);
		}
	}

	bool CheckGameCenterPlayerID() {
		//실패했을때 처리....
		if(!define.Instance.isSignedGameCenter() || 
		   string.IsNullOrEmpty(define.Instance.GetGameCenterIdnr()) ||
		   define.Instance.GetGameCenterIdnr() == "FakePlayerID" ||
		   define.Instance.GetGameCenterIdnr().Length < 5
		   ) 
		{
			string strMsg = "NotLoginGameCenter";
	#if UNITY_ANDROID
			strMsg = "NotLoginPlayGame";
	#endif
			ShowMessageBox( Localization.Get(strMsg));
			return false;
		}
		return true;
	}

	void ServerDataSaving() {
		 ServerSaveAskCallback();
	}

	public static void ServerSaveAskCallback() 
	{
		if(!define.Instance.isSignedGameCenter()) {
			return;
		}
		
		if((_isSaveRun == true) ||
		   (Application.internetReachability == NetworkReachability.NotReachable) ||
		   (string.IsNullOrEmpty(define.Instance.GetGameCenterIdnr())) ||
		   (define.Instance.GetGameCenterIdnr().Length < 5)) {
			return;
		}

		_isSaveRun = true;

		if( GameRoom.GetRoom() != null) {
			GameRoom.GetRoom().LoadingWindowActivity(true );
		}

		Dictionary<string, object> temp = new Dictionary<string, object>();

		int[] lvAlice = new int[7];
		int[] lvArmy = new int[10];
		int[] lvHead = new int[4];

		for(int i=0 ; i<7 ; i++) {
			lvAlice[i] = define.get_alice_skillLv(i);
		}

		for(int i=0 ; i<10 ; i++) {
			lvArmy[i] = define.get_armyLv(i);
		}

		for(int i=0 ; i<4 ; i++) {
			lvHead[i] = define.get_headLv(i);
		}

		temp.Add(define.KEY_REVIEW , define._isreview );
		temp.Add(define.KEY_PROLOGUE , define._prologue );
		temp.Add(define.KEY_DIFF , define._hard );

		temp.Add(define.KEY_MHP , define._mhp );
		temp.Add(define.KEY_SATK , define._satk );
		temp.Add(define.KEY_GATK , define._gatk );

		temp.Add(define.KEY_RESTOREHP , define._recoveryhp );
		temp.Add(define.KEY_COIN , define._coin );
		temp.Add(define.KEY_TOTALCOIN , define._totalcoin );
		temp.Add(define.KEY_STAGENO , define._stageno);
		
		temp.Add(define.KEY_WEAPON_BUY0 , define.get_alice_weapon_buy(0));
		temp.Add(define.KEY_WEAPON_BUY1 , define.get_alice_weapon_buy(1));
		temp.Add(define.KEY_SELECT_SKILL , define.Instance.ConvertIntArrToString(",",define._selected_skill) );
		temp.Add(define.KEY_SKILL_LV , define.Instance.ConvertIntArrToString(",",lvAlice) );
		temp.Add(define.KEY_ARMY_LV , define.Instance.ConvertIntArrToString(",",lvArmy) );
		temp.Add(define.KEY_HOUSE_LV , define.Instance.ConvertIntArrToString(",",lvHead) );
		temp.Add(define.KEY_SELECT_ARMY , define.Instance.ConvertIntArrToString(",",define._selected_army) );

		string jsonGameData = Prime31.Json.encode(temp);
		string compressed = define.GetCompressed(jsonGameData);
		if(compressed != null && compressed.Length > 10) {
			Server.Instance.ReqSaveGameData(define.Instance.GetGameCenterIdnr() , compressed, SaveGameDataCallback);
		}
	}

	static void SaveGameDataCallback(bool is_success, int error_code, string response_data) {
		if( GameRoom.GetRoom() != null) {
			GameRoom.GetRoom().LoadingWindowActivity(false );

			if(is_success) {
				GameRoom.GetRoom().ShowMessageBox( Localization.Get("ServerSave") );
			}
			else {
				GameRoom.GetRoom().ShowMessageBox( Localization.Get("PurchaseFailed") );
			}
		}
		
		_isSaveRun = false;
	}

	void ServerLoadAsk() 
	{
		GameRoom.GetRoom().LoadingWindowActivity(true );

		Server.Instance.ReqLoadGameData(define.Instance.GetGameCenterIdnr() , LoadGameDataCallback);
	}

	void LoadGameDataCallback(bool is_success, int error_code, string response_data) {
		GameRoom.GetRoom().LoadingWindowActivity(false );
		
		if(is_success)  {
			LoadDataParser(response_data);
		}
		else 	{
			if( GameRoom.GetRoom() != null) {
				GameRoom.GetRoom().ShowMessageBox( Localization.Get("CloudLoadFail") );
			}
		}
	}

	public static void LoadDataParser(string strJson)
	{
		Dictionary<string, object> serverObjects = Prime31.Json.decode(strJson) as Dictionary<string, object>;
		string gameData = serverObjects["GameData"].ToString();
		string unCompressed = define.GetUnCompressed(gameData);
		Dictionary<string, object> gameObjects = Prime31.Json.decode(unCompressed) as Dictionary<string, object>;

		define._isreview = int.Parse(gameObjects[define.KEY_REVIEW].ToString());
		define._prologue = int.Parse(gameObjects[define.KEY_PROLOGUE].ToString());
		define._hard = int.Parse(gameObjects[define.KEY_DIFF].ToString());
		GameRuns.m_regens.Clear();

		define._mhp = int.Parse(gameObjects[define.KEY_MHP].ToString());
		define._satk = int.Parse(gameObjects[define.KEY_SATK].ToString());
		define._gatk = int.Parse(gameObjects[define.KEY_GATK].ToString());
		define._recoveryhp = float.Parse(gameObjects[define.KEY_RESTOREHP].ToString());
		define._coin = int.Parse(gameObjects[define.KEY_COIN].ToString());
		define._totalcoin = int.Parse(gameObjects[define.KEY_TOTALCOIN].ToString());
		define._stageno = int.Parse(gameObjects[define.KEY_STAGENO].ToString());
		
		define.set_alice_weapon_buy(0,int.Parse(gameObjects[define.KEY_WEAPON_BUY0].ToString()) );
		define.set_alice_weapon_buy(1,int.Parse(gameObjects[define.KEY_WEAPON_BUY1].ToString()) );
		define._selected_skill = define.Instance.ConvertStringToIntArray(',', gameObjects[define.KEY_SELECT_SKILL].ToString());
		define._selected_army = define.Instance.ConvertStringToIntArray(',', gameObjects[define.KEY_SELECT_ARMY].ToString());
		
		int[] lvAlice = define.Instance.ConvertStringToIntArray(',', gameObjects[define.KEY_SKILL_LV].ToString());
		int[] lvArmy = define.Instance.ConvertStringToIntArray(',', gameObjects[define.KEY_ARMY_LV].ToString());
		int[] lvHead = define.Instance.ConvertStringToIntArray(',', gameObjects[define.KEY_HOUSE_LV].ToString());

		for( int i = 0; i < 7; i++ )
		{
			define.set_alice_skillLv( i , lvAlice[i] );
		}
		
		for( int i = 0; i < 10; i++ )
		{
			define.set_armyLv( i, lvArmy[i] );
		}
		
		for( int i = 0; i < 4; i++ )
		{
			define.set_headLv( i, lvHead[i] );	
		}

		define.Instance.SafeDataCode();
		define.Instance.save_information();
		AutoFade.LoadLevel( "GameRoom", 0.7f, 0.7f, Color.black );
	}

}
