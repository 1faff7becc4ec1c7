/*
 * Keeps the game's global state behind a lazily created singleton. This covers screen metrics,
 * option flags and player progress such as coins, stage and per-slot levels, all held in
 * AntiHackInt wrappers and reached through static properties and index accessors. Instance must be
 * read first, because its constructor builds KEY_CHAIN and every static accessor dereferences
 * m_instance. Progress is saved as decimal text suffixed with KEY_CHAIN, then AES-encrypted into
 * PlayerPrefs. read_information reverses this, first migrating the lang_alice.dat format when that
 * file exists, and then fills in minimum levels. initialize loads the language table that
 * get_string reads; the remaining members are Unity, NGUI, audio, store and compression helpers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib;

public class define
{
    /// <summary>
    /// The constructor turns both ad flags on.
    /// </summary>
    public static bool _isEnableVideo = false;
    public static bool _isEnableBanner = false;

    public static bool debug = false;
    
	/// <summary>
	/// Set to true by initialize.
	/// </summary>
	public static bool _appstarted = false;
	public static int app_idnr = 0;

	/// <summary>
	/// These are design-size defaults that initialize replaces with the real Screen size.
	/// screenhalfx and screenhalfy are recomputed there, because the initializers below ran with
	/// these defaults and gave 533 and 320 by integer division.
	/// </summary>
	public static int screenwidth = 1067;
	public static int screenheight = 640;
	public static int screenhalfx = define.screenwidth / 2;
	public static int screenhalfy = define.screenheight / 2;
	public static float rbd = 0.5f;
	
	/// <summary>
	/// Reference resolution for SubmitScreenRatio. 640/1067, about 0.5998, is the aspect ratio that
	/// taller screens are zoomed against.
	/// </summary>
	public static int target_screen_width = 1067;
	public static int target_screen_height = 640;

	/// <summary>
	/// The sole instance, created on the first read of Instance. Every static progress accessor
	/// dereferences it, so calling any of them earlier throws NullReferenceException.
	/// </summary>
	private static define m_instance;

	public static GameDefine.ETYPE_OS _OSType;

	/// <summary>
	/// Holds one entry per line of the loaded language file. Load_Language fills it and get_string
	/// reads it; it stays null until initialize runs.
	/// </summary>
	private string[] m_texts;

	/// <summary>
	/// Saved under KEY_DIFF and KEY_PURCHASE, and exposed through _hard and _ispurchase.
	/// </summary>
	private AntiHackInt m_hard = new AntiHackInt(0);
	private AntiHackInt m_ispurchase = new AntiHackInt(0);

	/// <summary>
	/// Starting values for the stat wrappers: a fresh game has 100, 9 and 5, and coins and stage
	/// start at 0, until read_information overwrites them from saved data.
	/// </summary>
	private AntiHackInt m_iXOR_mhp = new AntiHackInt(100);
	private AntiHackInt m_iXOR_satk = new AntiHackInt(9);
	private AntiHackInt m_iXOR_gatk = new AntiHackInt(5);
	private AntiHackInt m_iXOR_coin = new AntiHackInt(0);
    private AntiHackInt m_iXOR_totalcoin = new AntiHackInt(0);
    private AntiHackInt m_iXOR_stageno = new AntiHackInt(0);

	/// <summary>
	/// The slot arrays start with null elements. The get_ and set_ accessors create an
	/// AntiHackInt(0) the first time each slot is touched, so an untouched slot reads as 0. The
	/// sizes 7, 2, 10 and 4 fix the valid index ranges.
	/// </summary>
	private AntiHackInt[] m_iXOR_alice_skillLv		= new AntiHackInt[7];
	private AntiHackInt[] m_iXOR_alice_weapon_buy	= new AntiHackInt[2];
	private AntiHackInt[] m_iXOR_armyLv				= new AntiHackInt[10];
	private AntiHackInt[] m_iXOR_headLv				= new AntiHackInt[4];

	public static int _viarate = 1;

	public static int _isreview = 0;
	public static int _prologue = 0;

	/// <summary>
	/// Saved as float text under KEY_RESTOREHP.
	/// </summary>
	public static float _recoveryhp = 2.5f;
	public static bool _enablesound = true;
	public static bool _enablemusic = true;
	/// <summary>
	/// init_purchase appends product ids here, and each call appends the ten ids again.
	/// </summary>
	public static List<string> _arrProducts = new List<string>();
	
	public static string _debugtext1;
	public static string _debugtext2;

	/// <summary>
	/// Base address handed to Server.Instance in initialize.
	/// </summary>
	public const string _HostURL = "http://api.game-server.example";
	public const string _HostPurchaseURL = "http://api.game-server.example";
    
	public const string _AppName = "Bloody Alice Defence";

	
	/// <summary>
	/// This suffix is appended to every saved value and checked on load. It stays empty until
	/// MakeKeyChain sets it to an underscore followed by an XOR-scrambled identifier.
	/// </summary>
	public static string KEY_CHAIN = string.Empty;
	/// <summary>
	/// Chosen army and skill ids. read_information can replace these arrays with ones sized by the
	/// stored list, and it forces element 0 to 1 when it is 0.
	/// </summary>
	public static int[] _selected_army = new int[5];
	public static int[] _selected_skill = new int[2];
	/// <summary>
	/// The *_MAX members equal the slot array sizes above (7, 10 and 4), although those arrays are
	/// sized with literals.
	/// </summary>
	public enum MESSAGELIST { MSG_QUIT_APPLICATION = 110 }
	public enum ALICEEQUIP { SKILL_POWERUP, SKILL_LIGHTNINGBALL, SKILL_MAX = 7 }
	public enum ARMYEQUIP { EQUIP_GORILLA, EQUIP_MAX = 10 }
	public enum HEADEQUIP { EQUIP_NORMAL, EQUIP_MAX = 4 }
	public enum Aselect_skill { FIRST_SKILL, SECOND_SKILL, MAX_SELECT = 5 }
	public enum WeaponIdx { weapon_sword, weapon_gun }
	public enum WeaponLv { weapon_lv1 = 100, weapon_lv2 = 200 }
	public enum alicechar { cake = 4 }
	public const int wave_sword = 9, wave_katana = 10, wave_gun = 11, wave_scarlet = 12, wave_skilsword = 13, wave_skilkatana = 14, wave_skilgun = 15, wave_skilhammer = 38, wave_skiltrain = 39, wave_herodie = 44, wave_heroheart = 45, wave_heroskillgrow = 46;

	/// <summary>
	/// PlayerPrefs key names for the encrypted save entries. KEY_VERSION holds a plain int and
	/// KEY_UPDATE_REWARD a plain flag instead.
	/// </summary>
	public const string KEY_MHP				= "CagI_tXHmwoQAhAA";
	public const string KEY_SATK			= "CagI_tXHmwoQAhAB";
	public const string KEY_GATK			= "CagI_tXHmwoQAhAC";
	public const string KEY_RESTOREHP		= "CagI_tXHmwoQAhAD";
	public const string KEY_COIN			= "CagI_tXHmwoQAhAE";
	public const string KEY_STAGENO			= "CagI_tXHmwoQAhAF";
	public const string KEY_WEAPON_BUY0		= "CagI_tXHmwoQAhAG";
	public const string KEY_WEAPON_BUY1		= "CagI_tXHmwoQAhAH";
	public const string KEY_SELECT_SKILL	= "CagI_tXHmwoQAhAI";
	public const string KEY_SKILL_LV		= "CagI_tXHmwoQAhAK";
	public const string KEY_ARMY_LV			= "CagI_tXHmwoQAhAL";
	public const string KEY_HOUSE_LV		= "CagI_tXHmwoQAhAM";
	public const string KEY_SELECT_ARMY		= "CagI_tXHmwoQAhAN";
	public const string KEY_PURCHASE		= "CagI_tXHmwoQAhAO";
	public const string KEY_REVIEW			= "CagI_tXHmwoQAhAP";
	public const string KEY_PROLOGUE		= "CagI_tXHmwoQAhAQ";
	public const string KEY_DIFF			= "CagI_tXHmwoQAhAR";
	public const string KEY_VERSION			= "CagI_tXHmwoQAhAS";
	public const string KEY_UPDATE_REWARD	= "CagI_tXHmwoQAhAT";
	public const string KEY_TOTALCOIN		= "CagI_tXHmwoQAhAU";
	public const int MAX_TIME_ADMOBSHOW = 600; //int(600 sec = 10 min)
	
	/// <summary>
	/// Written under KEY_VERSION on every save_information call.
	/// </summary>
	public const int BUILD_VERSION = 222;
	public const string AppVersion = "2.28";
	/// <summary>
	/// The constructor sets this to Time.realtimeSinceStartup.
	/// </summary>
	public static float _lastTimeAdMobShow;

	
	/// <summary>
	/// Runs once, through Instance. MakeKeyChain must run here, before any save is read or written,
	/// because every stored value carries KEY_CHAIN and read_information rejects a save whose
	/// review entry lacks it.
	/// </summary>
	private define()
	{
		MakeKeyChain();
		_OSType = GameDefine.ETYPE_OS.ANDROID;
		_isEnableVideo = true;
		_isEnableBanner = true;
		_lastTimeAdMobShow = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Unity's per-application writable folder, used for lang_alice.dat and for cached images.
	/// </summary>
	public static string dataPath
	{
		get 
		{ 
			return Application.persistentDataPath; 
		}
	}

	/// <summary>
	/// These properties forward to the AntiHackInt fields, and both the getter and the setter need
	/// m_instance to exist.
	/// </summary>
	public static int _hard
	{
		get { return m_instance.m_hard.Int; }
		set { m_instance.m_hard.Int = value; }
	}

	public static int _ispurchase
	{
		get { return m_instance.m_ispurchase.Int; }
		set { m_instance.m_ispurchase.Int = value; }
	}

	public static int _mhp
	{
		get { return m_instance.m_iXOR_mhp.Int; }
		set { m_instance.m_iXOR_mhp.Int = value; }
	}

	public static int _satk
	{
		get { return m_instance.m_iXOR_satk.Int; }
		set { m_instance.m_iXOR_satk.Int = value; }
	}

	public static int _gatk
	{
		get { return m_instance.m_iXOR_gatk.Int; }
		set { m_instance.m_iXOR_gatk.Int = value; }
	}

	/// <summary>
	/// The setter caps at 2147482647, which is int.MaxValue - 1000. For example, 2147483000 becomes
	/// 2147482647, while a negative value passes through unchanged.
	/// </summary>
	public static int _coin
	{
		get { return m_instance.m_iXOR_coin.Int; }
		set
		{
			m_instance.m_iXOR_coin.Int = value;
			if (m_instance.m_iXOR_coin.Int >= 2147482647)
				m_instance.m_iXOR_coin.Int = 2147482647;
		}
	}

	/// <summary>
	/// Uses the same cap as _coin.
	/// </summary>
	public static int _totalcoin
	{
		get { return m_instance.m_iXOR_totalcoin.Int; }
		set
		{
			m_instance.m_iXOR_totalcoin.Int = value;
			if (m_instance.m_iXOR_totalcoin.Int >= 2147482647)
				m_instance.m_iXOR_totalcoin.Int = 2147482647;
		}
	}

	public static int _stageno
	{
		get { return m_instance.m_iXOR_stageno.Int; }
		set { m_instance.m_iXOR_stageno.Int = value; }
	}

	/// <summary>
	/// Builds KEY_CHAIN once; a length of 0 or 1 counts as unset. The identifier comes from the
	/// device unless an existing coin entry carries one, so a save written earlier keeps matching.
	/// </summary>
	private void MakeKeyChain()
	{
		if (KEY_CHAIN.Length < 2)
		{
			string identifier = SystemInfo.deviceUniqueIdentifier;
			identifier = FindIdentifierChain(identifier);
			KEY_CHAIN = "_" + XOR_EncryptDecrypt(identifier, 6799u);
		}
	}

	/// <summary>
	/// Recovers the identifier embedded in the saved coin entry, which decrypts to text such as
	/// "500_" followed by the scrambled id. parts[1] is the scrambled id, and XOR with the same key
	/// restores the plain id. MakeKeyChain then scrambles it again, which yields the same KEY_CHAIN
	/// as before. With no coin entry or no underscore, the device id passed in is returned.
	/// </summary>
	private string FindIdentifierChain(string strCurrentKey)
	{
		string identifier = strCurrentKey;
		if (PlayerPrefs.HasKey(KEY_COIN))
		{
			string content = PlayerPrefs.GetString(KEY_COIN, string.Empty);
			content = AES_Decrypt(content);
			if (content.Contains("_"))
			{
				string[] parts = content.Split('_');
				if (parts.Length > 1)
				{
					identifier = parts[1];
					identifier = XOR_EncryptDecrypt(identifier, 6799u);
				}
			}
		}
		return identifier;
	}

	/// <summary>
	/// Sets up the session: the server base URL, screen metrics, starting levels and the language
	/// table. get_string calls this lazily while m_texts is still null.
	/// </summary>
	public void initialize()
	{
        Server.Instance.SetBaseUrl(_HostURL);
        
		define._appstarted = true;
		define.screenwidth = Screen.width;
		define.screenheight = Screen.height;
        // On iPhone screens 2048 px wide or more, the logical size is halved: 2048x1536 becomes
        // 1024x768, with halves of 512 and 384.
        if (Application.platform == RuntimePlatform.IPhonePlayer && Screen.width >= 2048)
        {
            define.screenwidth /= 2; 
            define.screenheight /= 2;
        }

		define.screenhalfx = define.screenwidth / 2;
		define.screenhalfy = define.screenheight / 2;
		// Starting progress puts skill slots 0-2, army slot 0 and head slot 0 at level 1, and sets
		// the first army and skill picks to 1. read_information later overwrites these from saved
		// data.
		set_alice_skillLv(0, 1);
		set_alice_skillLv(1, 1);
		set_alice_skillLv(2, 1);
		set_armyLv(0, 1);
		set_headLv(0, 1);
		_selected_army[0] = 1;
		_selected_skill[0] = 1;
		
		// English is the fallback for any language not listed. strLang names the table used by
		// get_string, and strPackage names the Localization package.
		string strLang = "data/lang_en";
		string strPackage = "English";
		switch(Application.systemLanguage)
		{
		case SystemLanguage.Korean:
			strLang = "data/lang_ko";
			strPackage = "Korean";
			break;
		case SystemLanguage.Japanese:
			strLang = "data/lang_ja";
			strPackage = "Japan";
			break;
		case SystemLanguage.Chinese:
			strLang = "data/lang_zh-Hans";
			strPackage = "China";
			break;
		case SystemLanguage.French:
			strLang = "data/lang_fr";
			strPackage = "France";
			break;
		case SystemLanguage.German:
			strLang = "data/lang_ge";
			strPackage = "German";
			break;
		case SystemLanguage.Italian:
			strLang = "data/lang_it";
			strPackage = "Italy";
			break;
		case SystemLanguage.Spanish:
			strLang = "data/lang_sp";
			strPackage = "Spanish";
			break;
		}
		
		// Resources.Load returns null when the asset is missing, and the as-cast keeps it null, so
		// txt.text would then throw.
		TextAsset txt = Resources.Load(strLang) as TextAsset;
		Load_Language(txt.text);

		
		Localization.Load(Resources.Load("lang/" + strPackage) as TextAsset);
	}
	
	/// <summary>
	/// Each line is expected in the form "id,text". Everything through the first comma is dropped
	/// and each '$' becomes a space, so "12,Hello$World" stores "Hello World". A line without a
	/// comma is kept whole, because IndexOf gives -1 and Remove(0, 0) removes nothing. Entries are
	/// indexed by line position, not by the number before the comma.
	/// </summary>
	private void Load_Language(string texts)
	{
		string[] arr = texts.Split("\n"[0]);
		m_texts = null;
		m_texts = new string[arr.Length];
		
		for (int i = 0; i < arr.Length; i++)
		{
			int nIndex = arr[i].IndexOf(',');
			m_texts[i] = arr[i].Remove(0, nIndex + 1);
			int pos = m_texts[i].IndexOf("$");
			if (pos > -1)
				m_texts[i] = m_texts[i].Replace("$", " ");
		}
	}
	
	/// <summary>
	/// Swaps sprites in an animation. It loads and instantiates
	/// prefabs/zequipment/&lt;swap_sprite&gt; and takes the first sprite attached to its renderer.
	/// Then, in every clip, it finds the first sub-component named bone and replaces each key-frame
	/// sprite whose name contains origin_compare. It returns without changes if the instantiated
	/// object or its sprite is null.
	/// </summary>
	public void change_equipment(EasyMotion2D.SpriteAnimation anim, string bone, string origin_compare, string swap_sprite)
	{
		GameObject go = UnityEngine.Object.Instantiate(Resources.Load("prefabs/zequipment/" + swap_sprite)) as GameObject;
		if (go == null)
			return;
		EasyMotion2D.SpriteRenderer renderer = go.GetComponent<EasyMotion2D.SpriteRenderer>();
		EasyMotion2D.Sprite swap = renderer.GetAttachSprite(0);
		if (swap == null)
			return;
		EasyMotion2D.SpriteAnimationClip[] clips = EasyMotion2D.SpriteAnimationUtility.GetAnimationClips(anim);
		foreach(EasyMotion2D.SpriteAnimationClip clip in clips)
		{
			foreach(EasyMotion2D.SpriteAnimationComponent component in clip.subComponents)
			{
				if (component.name.Equals(bone))
				{
					foreach(EasyMotion2D.SpriteAnimationKeyFrame frame in component.keyFrames)
					{
						if (frame.sprite.name.Contains(origin_compare))
							frame.SetSprite(swap);
					}
					// Only the first component named bone in each clip is changed; any later
					// component with the same name in that clip is skipped.
					break;
				}
			}
		}
	}
	/// <summary>
	/// Returns an empty string for an index past the end of the table; a negative index throws.
	/// </summary>
	public string get_string(int index)
	{
		if (m_texts == null)
			initialize();
		if (index >= m_texts.Length)
			return string.Empty;
		return m_texts[index];
	}
	
	/// <summary>
	/// Ignores indexes past the end of the table. initialize must have run first, because m_texts
	/// is used without a null check.
	/// </summary>
	public void set_string(int index, string str)
	{
		if (index < m_texts.Length)
			m_texts[index] = str;
	}
	
	/// <summary>
	/// Sets the world position, not the local position.
	/// </summary>
	public void setPosition(Transform source, float x, float y, float z)
	{
		Vector3 pos = source.position;
		pos.x = x;
		pos.y = y;
		pos.z = z;
		source.position = pos;
	}
	
	public void setPositionY(Transform source, float y)
	{
		Vector3 pos = source.position;
		pos.y = y;
		source.position = pos;
	}
	
	/// <summary>
	/// Writes localScale, so the on-screen result still depends on the parent's scale.
	/// </summary>
	public void setScale(Transform source, float x, float y, float z)
	{
		Vector3 scale = source.localScale;
		scale.x = x;
		scale.y = y;
		scale.z = z;
		source.localScale = scale;
	}
	
	/// <summary>
	/// Changes the slider's sprites by matching child names that contain "Back" or "Fore"; "Back"
	/// wins when a name contains both. Each sprite's prior size is reapplied, so the new art does
	/// not change the slider's dimensions.
	/// </summary>
	public void set_image_NGUISlider(UISlider slider, string background, string foreground)
	{
		UISprite[] ButtonSprites = slider.GetComponentsInChildren<UISprite>();
		foreach(UISprite sprite in ButtonSprites)
		{
			Vector2 size = sprite.localSize;
			if (sprite.name.Contains("Back"))
			{
				sprite.spriteName = background;
				sprite.SetDimensions((int)size.x, (int)size.y);
			}
			else if (sprite.name.Contains("Fore"))
			{
				sprite.spriteName = foreground;
				sprite.SetDimensions((int)size.x, (int)size.y);
			}
		}
	}
	
	/// <summary>
	/// MakePixelPerfect resizes the target to the new sprite's native size. The scale and local x/y
	/// are therefore captured first and restored afterwards, with z scale set to 1 and the z
	/// position kept.
	/// </summary>
	public void set_image_NGUIImageButton(UIImageButton button, string normal, string pressed)
	{
		float width = 0f, height = 0f, posx = 0, posy = 0;
		UISprite target = button.target;
		if (target != null)
		{
			width	= target.transform.localScale.x;
			height	= target.transform.localScale.y;
			posx	= target.transform.localPosition.x;
			posy	= target.transform.localPosition.y;
		}

		button.normalSprite = normal;
		// Hover uses the normal sprite, so only pressing changes the look.
		button.hoverSprite = normal;
		button.pressedSprite = pressed;
		
		button.target.spriteName = normal;
		button.target.MakePixelPerfect();
		
		target = button.target;
		if (target != null)
		{
			target.transform.localScale = new Vector3(width, height, 1f);
			Vector3 pos = target.transform.localPosition;
			pos.x = posx;
			pos.y = posy;
			target.transform.localPosition = pos;
		}
	}
	
	/// <summary>
	/// Toggles every Collider that GetComponentsInChildren returns for obj, including any on obj
	/// itself.
	/// </summary>
	public void set_collider(GameObject obj, bool enable)
	{
		Collider[] coliders = obj.GetComponentsInChildren<Collider>();
		foreach(Collider col in coliders)
			col.enabled = enable;
	}

	public void set_active_collider(GameObject obj, bool enable)
	{
		obj.SetActive(enable);
		set_collider(obj, enable);
	}

	/// <summary>
	/// Adds increasevalue and then clamps: increase_clamp(9, 0, 10, 3) gives 12, which becomes 10.
	/// If min exceeds max, max wins because it is checked last.
	/// </summary>
	public float increase_clamp(float fvalue, float min, float max, float increasevalue)
	{
		fvalue += increasevalue;
		if (fvalue < min)
			fvalue = min;
		if (fvalue > max)
			fvalue = max;
		return fvalue;
	}
	
	/// <summary>
	/// Options use plain PlayerPrefs keys, with booleans stored as 1 or 0; read_option is the
	/// counterpart.
	/// </summary>
	public void save_option()
	{
		PlayerPrefs.SetInt("viarate", _viarate);
		PlayerPrefs.SetInt("enablesound", _enablesound ? 1 : 0);
		PlayerPrefs.SetInt("enablemusic", _enablemusic ? 1 : 0);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Appends a child element named key whose text is the value; ReadInt32Xml and ReadStringXml
	/// read such elements back.
	/// </summary>
	void WriteInt32Xml(System.Xml.XmlDocument xmlDoc, string key, int value, System.Xml.XmlElement node)
	{
		System.Xml.XmlElement element = xmlDoc.CreateElement(key);
		element.InnerText = value.ToString();
		node.AppendChild(element);		
	}
	
	void WriteStringXml(System.Xml.XmlDocument xmlDoc, string key, string value, System.Xml.XmlElement node)
	{
		System.Xml.XmlElement element = xmlDoc.CreateElement(key);
		element.InnerText = value;
		node.AppendChild(element);		
	}
	
	/// <summary>
	/// Parses a separated list such as "1,2,3," into [1,2,3], dropping only the final empty piece
	/// left by a trailing separator. Null or empty input returns null. An empty piece elsewhere, as
	/// in "1,,3", makes int.Parse throw FormatException.
	/// </summary>
	public int[] ConvertStringToIntArray(char separator, string source)
	{
		if (string.IsNullOrEmpty(source))
			return null;
		string[] strs = source.Split(separator);
		if (strs.Length == 0)
			return null;
	
		int reallength = strs.Length;
		if (strs[strs.Length - 1] == string.Empty)
			reallength--;
		
		int[] values = new int[reallength];
		for(int i = 0;i < values.Length;i++)
			values[i] = int.Parse(strs[i]);
		return values;
	}
	
	/// <summary>
	/// Writes each value followed by the separator, so [1,2,3] with "," gives "1,2,3,", the
	/// trailing form that ConvertStringToIntArray expects. Returns null for an empty separator or
	/// for a null or empty array.
	/// </summary>
	public string ConvertIntArrToString(string separator, int[] source)
	{
		if (string.IsNullOrEmpty(separator))
			return null;
		if (source == null || source.Length == 0)
			return null;
	
		string retVal = string.Empty;
		for(int i = 0;i < source.Length;i++)
			retVal += source[i] + separator;
		return retVal;
	}
	
	/// <summary>
	/// Saves all progress. Each value becomes its decimal text plus KEY_CHAIN: 500 coins with
	/// KEY_CHAIN "_x" become "500_x", which is AES-encrypted to Base64 before
	/// PlayerPrefs.SetString. Arrays go through ConvertIntArrToString first. The coin entry also
	/// carries the identifier that FindIdentifierChain recovers on the next start.
	/// </summary>
	public void save_information()
	{
		// Level slots are copied into plain arrays so they can be joined. The counts 7, 10 and 4
		// must match the slot array sizes.
		int[] alice_skillLv = new int[7];
		int[] armyLv		= new int[10];
		int[] headLv		= new int[4];
		
		for(int i = 0;i < 7;i++)
		{
			alice_skillLv[i] = get_alice_skillLv(i);
		}
		for(int i = 0;i < 10;i++)
		{
			armyLv[i] = get_armyLv(i);
		}
		for(int i = 0;i < 4;i++)
		{
			headLv[i] = get_headLv(i);
		}

		string strIsReview		= _isreview + KEY_CHAIN;
		string strPrologue		= _prologue + KEY_CHAIN;
		string strDiff			= _hard + KEY_CHAIN;
		string strPurchase2		= _ispurchase + KEY_CHAIN;
		string strMhp			= _mhp + KEY_CHAIN;
		string strSatk			= _satk + KEY_CHAIN;
		string strGatk			= _gatk + KEY_CHAIN;
		string strRes			= _recoveryhp + KEY_CHAIN;
		string strCoin			= _coin + KEY_CHAIN;
		string strTotalCoin		= _totalcoin + KEY_CHAIN;
		string strStageno		= _stageno + KEY_CHAIN;
		string strWpBuy0		= get_alice_weapon_buy(0) + KEY_CHAIN;
		string strWpBuy1		= get_alice_weapon_buy(1) + KEY_CHAIN;

		string strSkills			= ConvertIntArrToString(",", _selected_skill) + KEY_CHAIN;
		string strAliceSkillLevel	= ConvertIntArrToString(",", alice_skillLv) + KEY_CHAIN;
		string strArmySkillLevel	= ConvertIntArrToString(",", armyLv) + KEY_CHAIN;
		string strHouseSkillLevel	= ConvertIntArrToString(",", headLv) + KEY_CHAIN;
		string strSkillArmys		= ConvertIntArrToString(",", _selected_army) + KEY_CHAIN;
			
		// KEY_VERSION is the only entry stored as a plain int.
		PlayerPrefs.SetInt(KEY_VERSION, BUILD_VERSION);

		PlayerPrefs.SetString(KEY_REVIEW, AES_Encrypt(strIsReview));
		PlayerPrefs.SetString(KEY_PROLOGUE, AES_Encrypt(strPrologue));
		PlayerPrefs.SetString(KEY_DIFF, AES_Encrypt(strDiff));
		PlayerPrefs.SetString(KEY_PURCHASE, AES_Encrypt(strPurchase2));
		PlayerPrefs.SetString(KEY_MHP, AES_Encrypt(strMhp));
		PlayerPrefs.SetString(KEY_SATK, AES_Encrypt(strSatk));
		PlayerPrefs.SetString(KEY_GATK, AES_Encrypt(strGatk));
		PlayerPrefs.SetString(KEY_RESTOREHP, AES_Encrypt(strRes));
		PlayerPrefs.SetString(KEY_COIN, AES_Encrypt(strCoin));
		PlayerPrefs.SetString(KEY_TOTALCOIN, AES_Encrypt(strTotalCoin));
		PlayerPrefs.SetString(KEY_STAGENO, AES_Encrypt(strStageno));

		PlayerPrefs.SetString(KEY_WEAPON_BUY0, AES_Encrypt(strWpBuy0));
		PlayerPrefs.SetString(KEY_WEAPON_BUY1, AES_Encrypt(strWpBuy1));

		PlayerPrefs.SetString(KEY_SELECT_SKILL, AES_Encrypt(strSkills));

		PlayerPrefs.SetString(KEY_SKILL_LV, AES_Encrypt(strAliceSkillLevel));
		PlayerPrefs.SetString(KEY_ARMY_LV, AES_Encrypt(strArmySkillLevel));
		PlayerPrefs.SetString(KEY_HOUSE_LV, AES_Encrypt(strHouseSkillLevel));
		PlayerPrefs.SetString(KEY_SELECT_ARMY, AES_Encrypt(strSkillArmys));

		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Missing keys default to 1, so sound and music start on; any stored value other than 1 reads
	/// as off.
	/// </summary>
	public void read_option()
	{
		_viarate = PlayerPrefs.GetInt("viarate", 1);
		int nVal = PlayerPrefs.GetInt("enablesound", 1);
		_enablesound = nVal == 1;
		nVal = PlayerPrefs.GetInt("enablemusic", 1);
		_enablemusic = nVal == 1;

	}
	
	/// <summary>
	/// Returns an empty string when the child element is missing.
	/// </summary>
	string ReadStringXml(System.Xml.XmlNode node, string key)
	{
		System.Xml.XmlNode subNode = node.SelectSingleNode(key);
		if (subNode == null)
			return string.Empty;
		return System.Convert.ToString(subNode.InnerText);			
	}
	
	/// <summary>
	/// Returns 0 for a missing element; text that is not an integer makes Convert.ToInt32 throw.
	/// </summary>
	int ReadInt32Xml(System.Xml.XmlNode node, string key)
	{
		System.Xml.XmlNode subNode = node.SelectSingleNode(key);
		if (subNode == null)
			return 0;
		return System.Convert.ToInt32(subNode.InnerText);			
	}
	
	/// <summary>
	/// Loads progress from one of two sources. If lang_alice.dat exists, read_information_old reads
	/// it and the result is immediately re-saved in the PlayerPrefs form. Otherwise each key that
	/// is present is decrypted, stripped of KEY_CHAIN and parsed, and absent keys leave the current
	/// value. Finally, zero levels and picks in the first slots are raised to 1.
	/// </summary>
	public void read_information()
	{
		//해당파일이 존재하면 버전이 2.7이하이므로 구버젼 정보탐색으로 돌입함
		if (File.Exists(define.dataPath + "/" + "lang_alice.dat"))
		{
			read_information_old();
			//읽기된 정보를 2.8버젼 방식으로 재작동
			save_information();
		}
		else
		{
			int version = PlayerPrefs.GetInt(KEY_VERSION, 0);
			// The review entry acts as the check for the whole save. If its decrypted text lacks
			// KEY_CHAIN, the method returns at once, so no later entry is read and the
			// minimum-level fixes at the end are skipped too.
			if (PlayerPrefs.HasKey(KEY_REVIEW) == true)
			{
				string content = PlayerPrefs.GetString(KEY_REVIEW, string.Empty);
				content = AES_Decrypt (content);
				
				if (content.Contains(KEY_CHAIN) == false)
				{
					return;
				}
				else
					_isreview = int.Parse(content.Replace(KEY_CHAIN, string.Empty));
			}
			// Later entries are not checked for KEY_CHAIN. Replace removes it if present, and
			// int.Parse throws FormatException on any other leftover text.
			if (PlayerPrefs.HasKey(KEY_PROLOGUE) == true)
			{
				string dec = PlayerPrefs.GetString(KEY_PROLOGUE, string.Empty);
				dec = AES_Decrypt(dec);
				_prologue = int.Parse(dec.Replace(KEY_CHAIN, string.Empty));
			}
			
			if (PlayerPrefs.HasKey(KEY_DIFF) == true)
			{
				string dec = PlayerPrefs.GetString(KEY_DIFF, string.Empty);
				dec = AES_Decrypt(dec);
				_hard = int.Parse(dec.Replace(KEY_CHAIN, string.Empty));
			}
			if (PlayerPrefs.HasKey(KEY_PURCHASE) == true)
			{
				string dec = PlayerPrefs.GetString(KEY_PURCHASE, string.Empty);
				dec = AES_Decrypt(dec);
				_ispurchase = int.Parse(dec.Replace(KEY_CHAIN, string.Empty));
			}
			if (PlayerPrefs.HasKey(KEY_MHP) == true)
			{
				string dec = PlayerPrefs.GetString(KEY_MHP, string.Empty);
				dec = AES_Decrypt(dec);
				_mhp = int.Parse(dec.Replace(KEY_CHAIN, string.Empty));
			}
			if (PlayerPrefs.HasKey(KEY_SATK) == true)
			{
				string dec = PlayerPrefs.GetString(KEY_SATK, string.Empty);
				dec = AES_Decrypt(dec);
				_satk = int.Parse(dec.Replace(KEY_CHAIN, string.Empty));
			}
			if (PlayerPrefs.HasKey(KEY_GATK) == true)
			{
				string dec = PlayerPrefs.GetString(KEY_GATK, string.Empty);
				dec = AES_Decrypt(dec);
				_gatk = int.Parse(dec.Replace(KEY_CHAIN, string.Empty));
			}
			if (PlayerPrefs.HasKey(KEY_RESTOREHP) == true)
			{
				string dec = PlayerPrefs.GetString(KEY_RESTOREHP, string.Empty);
				dec = AES_Decrypt(dec);
				_recoveryhp = float.Parse(dec.Replace(KEY_CHAIN, string.Empty));
			}
			if (PlayerPrefs.HasKey(KEY_COIN) == true)
			{
				string dec = PlayerPrefs.GetString(KEY_COIN, string.Empty);
				dec = AES_Decrypt(dec);
				_coin = int.Parse(dec.Replace(KEY_CHAIN, string.Empty));
			}
			if (PlayerPrefs.HasKey(KEY_TOTALCOIN) == true)
			{
				string dec = PlayerPrefs.GetString(KEY_TOTALCOIN, string.Empty);
				dec = AES_Decrypt(dec);
				_totalcoin = int.Parse(dec.Replace(KEY_CHAIN, string.Empty));
			}
			if (PlayerPrefs.HasKey(KEY_STAGENO) == true)
			{
				string dec = PlayerPrefs.GetString(KEY_STAGENO, string.Empty);
				dec = AES_Decrypt(dec);
				_stageno = int.Parse(dec.Replace(KEY_CHAIN, string.Empty));
			}
			if (PlayerPrefs.HasKey(KEY_WEAPON_BUY0) == true)
			{
				string dec = PlayerPrefs.GetString(KEY_WEAPON_BUY0, string.Empty);
				dec = AES_Decrypt(dec);
				set_alice_weapon_buy(0, int.Parse(dec.Replace(KEY_CHAIN, string.Empty)));
			}
			if (PlayerPrefs.HasKey(KEY_WEAPON_BUY1) == true)
			{
				string dec = PlayerPrefs.GetString(KEY_WEAPON_BUY1, string.Empty);
				dec = AES_Decrypt(dec);
				set_alice_weapon_buy(1, int.Parse(dec.Replace(KEY_CHAIN, string.Empty)));
			}
			if (PlayerPrefs.HasKey(KEY_SELECT_SKILL) == true)
			{
				string dec = PlayerPrefs.GetString(KEY_SELECT_SKILL, string.Empty);
				dec = AES_Decrypt(dec);
				// The array is replaced by one sized by the stored list, so its length follows the
				// save rather than the initial size of 2.
				_selected_skill = ConvertStringToIntArray(',', dec.Replace(KEY_CHAIN, string.Empty));
			}
                        
                        // set_alice_skillLv indexes a 7-slot array, so the stored list must hold
                        // at most 7 values; the army and head lists below are limited to 10 and 4.
                        if (PlayerPrefs.HasKey(KEY_SKILL_LV) == true)
            {
                string dec = PlayerPrefs.GetString(KEY_SKILL_LV, string.Empty);
                dec = AES_Decrypt(dec);
                int[] results = ConvertStringToIntArray(',', dec.Replace(KEY_CHAIN, string.Empty));
                for(int i = 0;i < results.Length;i++)
                    set_alice_skillLv(i, results[i]);
            }
            if (PlayerPrefs.HasKey(KEY_ARMY_LV) == true)
            {
                string dec = PlayerPrefs.GetString(KEY_ARMY_LV, string.Empty);
                dec = AES_Decrypt(dec);
                int[] results = ConvertStringToIntArray(',', dec.Replace(KEY_CHAIN, string.Empty));
                for(int i = 0;i < results.Length;i++)
                    set_armyLv(i, results[i]);
            }
            if (PlayerPrefs.HasKey(KEY_HOUSE_LV) == true)
            {
                string dec = PlayerPrefs.GetString(KEY_HOUSE_LV, string.Empty);
                dec = AES_Decrypt(dec);
                int[] results = ConvertStringToIntArray(',', dec.Replace(KEY_CHAIN, string.Empty));
                for(int i = 0;i < results.Length;i++)
                    set_headLv(i, results[i]);
            }
            if (PlayerPrefs.HasKey(KEY_SELECT_ARMY) == true)
            {
				string dec = PlayerPrefs.GetString(KEY_SELECT_ARMY, string.Empty);
				dec = AES_Decrypt(dec);
				_selected_army = ConvertStringToIntArray(',', dec.Replace(KEY_CHAIN, string.Empty));
            }
        }
        
		// Only the checked slot decides here: if skill slot 0 is 0, slots 0-2 are all reset to 1,
		// even if slot 1 or 2 was higher.
		if (get_alice_skillLv(0) == 0)
		{
			set_alice_skillLv(0, 1);
			set_alice_skillLv(1, 1);
			set_alice_skillLv(2, 1);
		}
		if (get_armyLv(0) == 0)
		{
			set_armyLv(0, 1);
		}
		if (get_headLv(0) == 0)
		{
			set_headLv(0, 1);
		}
		if (_selected_army[0] == 0)
		{
			_selected_army[0] = 1;
		}
		if (_selected_skill[0] == 0)
			_selected_skill[0] = 1;
	}
	
	/// <summary>
	/// Fits loaded levels to the static tables. Any level at or above a table's Point length or
	/// MaxLv is set to that value, so with 20 points, level 25 becomes 20. Then unlocknumber, which
	/// is _stageno + 1, unlocks each slot that is still 0 and whose unlock wave has been reached.
	/// For example, at _stageno 4 unlocknumber is 5, so a slot with UnlockWave 5 goes to level 1.
	/// </summary>
	public void SafeDataCode()
	{
		
		// Skill slots 0 through 6 map, in order, to the tables catt, cshot, slash, mgun, cake,
		// hammer and train.
		if (get_alice_skillLv(0) >= StaticData.AliceData.Instance.catt.Point.Length)
		{
			set_alice_skillLv(0, StaticData.AliceData.Instance.catt.Point.Length);
		}
		if (get_alice_skillLv(1) >= StaticData.AliceData.Instance.cshot.Point.Length)
		{
			set_alice_skillLv(1, StaticData.AliceData.Instance.cshot.Point.Length);
		}
		if (get_alice_skillLv(2) >= StaticData.AliceData.Instance.slash.Point.Length)
		{
			set_alice_skillLv(2, StaticData.AliceData.Instance.slash.Point.Length);
		}
		if (get_alice_skillLv(3) >= StaticData.AliceData.Instance.mgun.Point.Length)
		{
			set_alice_skillLv(3, StaticData.AliceData.Instance.mgun.Point.Length);
		}
		if (get_alice_skillLv(4) >= StaticData.AliceData.Instance.cake.Point.Length)
		{
			set_alice_skillLv(4, StaticData.AliceData.Instance.cake.Point.Length);
		}
		if (get_alice_skillLv(5) >= StaticData.AliceData.Instance.hammer.Point.Length)
		{
			set_alice_skillLv(5, StaticData.AliceData.Instance.hammer.Point.Length);
		}
		if (get_alice_skillLv(6) >= StaticData.AliceData.Instance.train.Point.Length)
		{
			set_alice_skillLv(6, StaticData.AliceData.Instance.train.Point.Length);
		}
		
		for(int i = 0;i < 10;i++)
		{
			if (get_armyLv(i) >= StaticData.ArmyData.Instance.GetData[i].MaxLv)
			{
				set_armyLv(i, StaticData.ArmyData.Instance.GetData[i].MaxLv);
			}
		}
		for(int i = 0;i < 4;i++)
		{
			if (get_headLv(i) >= StaticData.HouseData.Instance.GetData[i].MaxLv)
			{
				set_headLv(i, StaticData.HouseData.Instance.GetData[i].MaxLv);
			}
		}
		
		
		// Only skill slots 2-6, all army slots and head slot 3 are unlocked here; skill slots 0-1
		// and head slot 0 are raised to 1 by initialize and read_information.
		int unlocknumber = _stageno + 1;
		if (get_alice_skillLv(2) == 0 && unlocknumber >= StaticData.AliceData.Instance.slash.UnlockWave.Int)
			set_alice_skillLv(2, 1);
		if (get_alice_skillLv(3) == 0 && unlocknumber >= StaticData.AliceData.Instance.mgun.UnlockWave.Int)
			set_alice_skillLv(3, 1);
		if (get_alice_skillLv(4) == 0 && unlocknumber >= StaticData.AliceData.Instance.cake.UnlockWave.Int)
			set_alice_skillLv(4, 1);
		if (get_alice_skillLv(5) == 0 && unlocknumber >= StaticData.AliceData.Instance.hammer.UnlockWave.Int)
			set_alice_skillLv(5, 1);
		if (get_alice_skillLv(6) == 0 && unlocknumber >= StaticData.AliceData.Instance.train.UnlockWave.Int)
			set_alice_skillLv(6, 1);
		
		// GetUnlockWave must return at least 10 entries, one per army slot.
		int[] waves = StaticData.ArmyData.Instance.GetUnlockWave();
		for(int i = 0;i < 10;i++)
		{
			if (get_armyLv(i) == 0 && unlocknumber >= waves[i])
				set_armyLv(i, 1);
		}
		
		if (get_headLv(3) == 0 && unlocknumber >= StaticData.HouseData.Instance.GetData[3].UnlockWave.Int)
			set_headLv(3, 1);
	}
	
	/// <summary>
	/// Reads the lang_alice.dat format. It reads three plain PlayerPrefs ints, then the file, which
	/// PnixCommon.PushEncryptor.Decrypt turns into XML. Only the catalog/note element at index 10,
	/// the eleventh, holds progress, because cnt++ tests before incrementing. The file is deleted
	/// afterwards, so read_information takes this path only once, but an empty file is left in
	/// place.
	/// </summary>
	public void read_information_old()
	{
		_isreview = PlayerPrefs.GetInt("review", 0);
		_prologue = PlayerPrefs.GetInt("prologue", 0);
		_hard = PlayerPrefs.GetInt("hard", 0);
		StreamReader stream = new System.IO.StreamReader(define.dataPath + "/" + "lang_alice.dat");
		string encrypted = stream.ReadToEnd();
		stream.Close();
		if (encrypted != null && encrypted.Length > 0)
		{
			string content = PnixCommon.PushEncryptor.Decrypt(encrypted);
			
			MemoryStream data = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(content));
			System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
			// A null XmlResolver stops the parser from fetching external resources that the
			// document references.
			xmlDoc.XmlResolver = null;
			xmlDoc.Load(data);
			System.Xml.XmlNodeList notenodelist = xmlDoc.SelectNodes("catalog/note");
			int cnt = 0;
			foreach(System.Xml.XmlNode noteNode in notenodelist)
			{
				if (cnt++ == 10)
				{
					int nVerify			= ReadInt32Xml(noteNode, "Version");
					_ispurchase			= ReadInt32Xml(noteNode, "purchase");
					_mhp 				= ReadInt32Xml(noteNode, "mhp");
					_satk 				= ReadInt32Xml(noteNode, "satk");
					_gatk 				= ReadInt32Xml(noteNode, "gatk");
					// Stored as an integer scaled by 10000, so 25000 gives 2.5.
					_recoveryhp			= ReadInt32Xml(noteNode, "recoveryhp") / 10000f;
					_coin 				= ReadInt32Xml(noteNode, "coin");
					_stageno			= ReadInt32Xml(noteNode, "stageno");
					set_alice_weapon_buy(0, ReadInt32Xml(noteNode, "alice_weapon_buy0"));
					set_alice_weapon_buy(1, ReadInt32Xml(noteNode, "alice_weapon_buy1"));
					_selected_skill[0]	= ReadInt32Xml(noteNode, "selected_skill0");
					_selected_skill[1]	= ReadInt32Xml(noteNode, "selected_skill1");
					for(int i = 0;i < 7;i++)
					{
						// Element names use two-digit indexes, so slot 3 reads alice_skillLv03.
						set_alice_skillLv(i, ReadInt32Xml(noteNode, "alice_skillLv" + i.ToString("D2")));
					}
					for(int i = 0;i < 10;i++)
					{
						set_armyLv(i, ReadInt32Xml(noteNode, "armyLv" + i.ToString("D2")));
					}
					for(int i = 0;i < 4;i++)
					{
						set_headLv(i, ReadInt32Xml(noteNode, "headLv" + i.ToString("D2")));
					}
					for(int i = 0;i < 5;i++)
						_selected_army[i]	= ReadInt32Xml(noteNode, "selected_army" + i.ToString("D2"));
			
				
					// A nonzero _hard adds 1,000,000 coins, which the _coin setter then caps, and
					// sets KEY_UPDATE_REWARD to 1.
					if (_hard > 0)
					{
						_coin += 1000000;
						PlayerPrefs.SetInt(KEY_UPDATE_REWARD, 1);
					}
					break;
				}
			}
			data.Close();
			
			File.Delete(define.dataPath + "/" + "lang_alice.dat");
		}
	}
	
	/// <summary>
	/// The slot accessors create the wrapper on first use. An index outside 0-6 throws
	/// IndexOutOfRangeException, and the same holds for the 2-, 10- and 4-slot accessors below.
	/// </summary>
	public static int get_alice_skillLv(int i)
	{
		if (m_instance.m_iXOR_alice_skillLv[i] == null)
			m_instance.m_iXOR_alice_skillLv[i] = new AntiHackInt(0);
		return m_instance.m_iXOR_alice_skillLv[i].Int;
	}
	
	public static void set_alice_skillLv(int i, int value)
	{
		if (m_instance.m_iXOR_alice_skillLv[i] == null)
			m_instance.m_iXOR_alice_skillLv[i] = new AntiHackInt(0);
		m_instance.m_iXOR_alice_skillLv[i].Int = value;
	}
	
	public static int get_alice_weapon_buy(int i)
	{
		if (m_instance.m_iXOR_alice_weapon_buy[i] == null)
			m_instance.m_iXOR_alice_weapon_buy[i] = new AntiHackInt(0);
		return m_instance.m_iXOR_alice_weapon_buy[i].Int;
	}
	
	public static void set_alice_weapon_buy(int i, int value)
	{
		if (m_instance.m_iXOR_alice_weapon_buy[i] == null)
			m_instance.m_iXOR_alice_weapon_buy[i] = new AntiHackInt(0);
		m_instance.m_iXOR_alice_weapon_buy[i].Int = value;
	}
	
	public static int get_armyLv(int i)
	{
		if (m_instance.m_iXOR_armyLv[i] == null)
			m_instance.m_iXOR_armyLv[i] = new AntiHackInt(0);
		return m_instance.m_iXOR_armyLv[i].Int;
	}
	
	public static void set_armyLv(int i, int value)
	{
		if (m_instance.m_iXOR_armyLv[i] == null)
			m_instance.m_iXOR_armyLv[i] = new AntiHackInt(0);
		m_instance.m_iXOR_armyLv[i].Int = value;
	}
	
	public static int get_headLv(int i)
	{
		if (m_instance.m_iXOR_headLv[i] == null)
			m_instance.m_iXOR_headLv[i] = new AntiHackInt(0);
		return m_instance.m_iXOR_headLv[i].Int;
	}
	
	public static void set_headLv(int i, int value)
	{
		if (m_instance.m_iXOR_headLv[i] == null)
			m_instance.m_iXOR_headLv[i] = new AntiHackInt(0);
		m_instance.m_iXOR_headLv[i].Int = value;
	}
	
	/// <summary>
	/// Creates the instance on first read, and the constructor builds KEY_CHAIN at that moment.
	/// </summary>
	public static define Instance
	{
		get 
		{
			if (m_instance == null)
				m_instance = new define();
			return m_instance;
		}
	}
	
	/// <summary>
	/// Returns the signed angle between vectors a and b in radians, within -π..π, as Atan2 of a
	/// cross term over the dot product. The cross term is b x a, so a = (1,0) and b = (0,1) give
	/// Atan2(-1, 0) = -π/2: a counterclockwise turn from a to b comes out negative.
	/// </summary>
	public float get_angle(float ax, float ay, float bx, float by) 
	{ 
		return Mathf.Atan2(bx * ay - by * ax, bx * ax + by * ay);
	}
	
	/// <summary>
	/// Reused by every DrawTextureWithTexCoords call.
	/// </summary>
	private Rect m_rect0, m_coords;

	/// <summary>
	/// Draws a sub-rectangle given in pixels, with v measured from the top, by converting it to
	/// normalized UVs whose origin is bottom-left. For a 256x256 texture with u=0, v=0, uw=64 and
	/// vw=64, the coords are (0, (256-64)/256 = 0.75, 0.25, 0.25). GUI drawing like this only works
	/// during OnGUI.
	/// </summary>
	public void DrawTextureWithTexCoords(Texture tex, float x, float y, float w, float h, float u, float v, float uw, float vw)
	{
		float width		= (float)tex.width;
		float height	= (float)tex.height;

		m_rect0.Set(x, y, w, h);
		m_coords.Set(u / width, (tex.height - (v + vw)) / height, uw / width, vw / height);
		GUI.DrawTextureWithTexCoords(m_rect0, tex, m_coords, true);
    }
	
	/// <summary>
	/// Zooms cameras on screens taller than the 1067x640 reference. defRatio is 640/1067 ≈ 0.5998:
	/// a 1920x1080 screen (0.5625) returns unchanged, while 1024x768 (0.75) gives a zoom of about
	/// 1.25. Cameras on GUI3DBack or GUI3DViewport have fieldOfView multiplied, so repeated calls
	/// compound, while every other camera has orthographicSize set to zoom outright.
	/// </summary>
	public void SubmitScreenRatio(Camera[] cameras)
    {
        var defRatio = (float)target_screen_height / (float)target_screen_width;
        var ratio = (float)Screen.height / (float)Screen.width;

        if (ratio < defRatio)
            return;

        var zoom = ratio / defRatio;

        foreach (Camera camera in cameras)
        {
            if (camera == null)
                continue;
            if (camera.gameObject.layer == LayerMask.NameToLayer("GUI3DBack") || camera.gameObject.layer == LayerMask.NameToLayer("GUI3DViewport"))
            {
                camera.fieldOfView *= zoom;
            }
            else
            {
                camera.orthographicSize = zoom;
            }
        }
    }
    
    /// <summary>
    /// Resets the volume to full even when sound is off, then plays only if sound is enabled.
    /// </summary>
    public void PlayWave(AudioSource source, AudioClip clip)
    {
        source.volume = 1.0f;
        if (_enablesound == true)
            source.PlayOneShot(clip);
    }
    
    /// <summary>
    /// Pausing rather than stopping keeps the playback position for a later Play.
    /// </summary>
    public void PlayBGM(AudioSource source)
    {
        if (_enablemusic == true)
            source.Play();
        else
            source.Pause();
    }
    /// <summary>
    /// Takes the text before the first '.' after removing "iPhone OS ", so "iPhone OS 9.3.2" gives
    /// 9. On parse failure TryParse sets the out value to 0, so the result is 0 rather than -1.
    /// </summary>
    public static float iOSVersion
    {
        get
        {
            float ios = -1f;
            string str = SystemInfo.operatingSystem.Replace("iPhone OS ", string.Empty);
            float.TryParse(str.Split('.')[0], out ios);
            return ios;
        }
    }
    public void ConnectReviewPage_IOS(int app_idnr)
    {
    }

    /// <summary>
    /// Opens the Google Play store page for the given package id, with a review parameter, through
    /// Application.OpenURL.
    /// </summary>
    public void ConnectReviewPage_Android(string bundle)
    {        
        string appURL = "https://play.google.com/store/apps/details?id=" + bundle + "&reviewId=0";
        Application.OpenURL(appURL);
    }

    public void ConnectIOSAppLink(int app_idnr)
    {
    }
    /// <summary>
    /// Appends ten product ids to _arrProducts, then initializes Google Play billing through
    /// Prime31 with the license key.
    /// </summary>
    public void init_purchase()
    {
        define._arrProducts.Add("com.elmeren.bloodyalice.bagold0000");
        define._arrProducts.Add("com.elmeren.bloodyalice.bagold0001");
        define._arrProducts.Add("com.elmeren.bloodyalice.bagold0002");
        define._arrProducts.Add("com.elmeren.bloodyalice.bagold0003");
        define._arrProducts.Add("com.elmeren.bloodyalice.bagold0004");
        define._arrProducts.Add("com.elmeren.bloodyalice.bagold0005");
        define._arrProducts.Add("com.elmeren.bloodyalice.bagold0006");
        define._arrProducts.Add("com.elmeren.bloodyalice.bagold0007");
        define._arrProducts.Add("com.elmeren.bloodyalice.bagold0008");
        define._arrProducts.Add("com.elmeren.bloodyalice.bagold0009");
        #region Google Play IAB
        var key = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
        // Initialize the Google Play billing service
        Prime31.GoogleIAB.init(key);
        #endregion
    }
    
    /// <summary>
    /// TrimStart removes any leading characters found anywhere in token; it does not remove the
    /// token as a prefix. ("btn12", "btn") gives 12, but ("item12", "item1") trims the '1' as well
    /// and gives 2. A remainder that is not an integer makes int.Parse throw.
    /// </summary>
    public int GetIndexFromString(string str, string token)
    {
        string strIdnr = str.TrimStart(token.ToCharArray());
        int iIdnr = int.Parse(strIdnr);
        return iIdnr;
    }

    /// <summary>
    /// Handlers are added with +=, so calling this twice for one object runs the delegate twice per
    /// click; a null object is ignored.
    /// </summary>
    public void AddClickEventListener(GameObject go, UIEventListener.VoidDelegate delegateFunction)
    {
        if (go != null)
            UIEventListener.Get(go).onClick += delegateFunction;
    }

    /// <summary>
    /// Caches a texture as a PNG under dataPath, named after the URL's last path segment, and
    /// overwrites any file with that name. GetImageFromLocal looks files up by the same rule. URLs
    /// shorter than 4 characters are ignored.
    /// </summary>
    public void SaveImageToLocal(string imageURL, Texture2D tex)
    {
        if (imageURL == null || imageURL.Length < 4)
            return;
        string fileName = System.IO.Path.GetFileName(imageURL);
        string path = dataPath + "/"; //android
        path += fileName;

        byte[] imageData = tex.EncodeToPNG();
        System.IO.File.WriteAllBytes(path, imageData);
        imageData = null;
    }

    /// <summary>
    /// Loads a cached image only for http or https URLs; LoadImage replaces the 1x1 placeholder
    /// size with the image's own. Returns false and leaves tex unchanged when the URL is short, is
    /// not http(s), or has no cached file.
    /// </summary>
    public bool GetImageFromLocal(string imageURL, ref Texture2D tex)
    {
        if (imageURL != null && imageURL.Length >= 4)
        {
            if (imageURL.Contains("http://") || imageURL.Contains("https://"))
            {
                string fileName = System.IO.Path.GetFileName(imageURL);
                string path = dataPath + "/" + fileName;

                if (System.IO.File.Exists(path))
                {
                    byte[] bytes = System.IO.File.ReadAllBytes(path);
                    if (bytes != null)
                    {
                        tex = new Texture2D(1, 1, TextureFormat.RGBA32, false);
                        tex.LoadImage(bytes);
                        tex.Apply();
                        return true;
                    }
                }
            }
        }
        return false;
    }
    
    public void SendGoogleAnalytics(GAEvent gaEvent)
    {
    }
    
    public string EscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }
    
    /// <summary>
    /// Returns an empty string when Play Games has no local player info.
    /// </summary>
    public string GetGameCenterIdnr()
    {
        string pid = string.Empty;
        
        Prime31.GPGPlayerInfo player = Prime31.PlayGameServices.getLocalPlayerInfo();
        if (player != null)
            pid = player.playerId;
        
        return pid;
    }
    
    public void LoginGameCenter()
    {
        Prime31.PlayGameServices.authenticate();
    }
    
    public void ShowLeadboard()
    {
        Prime31.PlayGameServices.showLeaderboards();
    }
    
    public void ShowAchievement()
    {
        Prime31.PlayGameServices.showAchievements();
    }
    
    public bool isSignedGameCenter()
    {
        if(!Prime31.PlayGameServices.isSignedIn())
            return false;
        
        return true;
    }
    
    #region ####xor/aes/compress encryption decryption algorithms
    /// <summary>
    /// XORs each UTF-16 char with key, so applying it twice with the same key restores the input.
    /// 6799 fits in 16 bits, so the cast back to char loses nothing.
    /// </summary>
    public static string XOR_EncryptDecrypt(string str, uint key)
    {		
        char[] array = str.ToCharArray();
        for (int i = 0; i < array.Length; i++)
            array[i] = (char)(array[i] ^ key);
        
        return new string(array);
    }
    
    /// <summary>
    /// Reverses AES_Encrypt by Base64-decoding and then decrypting with AES-128 in CBC mode with
    /// PKCS7 padding. The key is the UTF-8 bytes of the fixed key string copied into 16 bytes, cut
    /// at 16 or zero-padded, and the same 16 bytes serve as the IV. Invalid Base64 makes
    /// Convert.FromBase64String throw FormatException.
    /// </summary>
    public static string AES_Decrypt(string textToDecrypt)
    {
        System.Security.Cryptography.RijndaelManaged RijndaelCipher = new System.Security.Cryptography.RijndaelManaged();
        RijndaelCipher.Mode = System.Security.Cryptography.CipherMode.CBC;
        RijndaelCipher.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
        RijndaelCipher.KeySize = 0x80;
        RijndaelCipher.BlockSize = 0x80;
        byte[] encryptedData = Convert.FromBase64String(textToDecrypt);
        byte[] pwdBytes = System.Text.Encoding.UTF8.GetBytes("AES_KEY_PLACEHOLDER");
        byte[] keyBytes = new byte[0x10];
        int len = pwdBytes.Length;
        if (len > keyBytes.Length)
        {
            len = keyBytes.Length;
        }
        System.Array.Copy(pwdBytes, keyBytes, len);
        RijndaelCipher.Key = keyBytes;
        RijndaelCipher.IV = keyBytes;
        byte[] plainText = RijndaelCipher.CreateDecryptor().TransformFinalBlock(encryptedData, 0, encryptedData.Length);
        return System.Text.Encoding.UTF8.GetString(plainText);
    }

    /// <summary>
    /// Counterpart of AES_Decrypt, using the same key and IV derivation, so the two must change
    /// together. Returns the ciphertext of the UTF-8 text as Base64.
    /// </summary>
    public static string AES_Encrypt(string textToEncrypt)
    {
        System.Security.Cryptography.RijndaelManaged rijndaelCipher = new System.Security.Cryptography.RijndaelManaged();
        rijndaelCipher.Mode = System.Security.Cryptography.CipherMode.CBC;
        rijndaelCipher.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
        rijndaelCipher.KeySize = 0x80;
        rijndaelCipher.BlockSize = 0x80;

        byte[] pwdBytes = System.Text.Encoding.UTF8.GetBytes("AES_KEY_PLACEHOLDER");
        byte[] keyBytes = new byte[0x10];

        int len = pwdBytes.Length;
        if (len > keyBytes.Length)
        {
            len = keyBytes.Length;
        }
        
        System.Array.Copy(pwdBytes, keyBytes, len);
        rijndaelCipher.Key = keyBytes;
        rijndaelCipher.IV = keyBytes;

        System.Security.Cryptography.ICryptoTransform transform = rijndaelCipher.CreateEncryptor();
        char[] source = textToEncrypt.ToCharArray();

        byte[] plainText = System.Text.Encoding.UTF8.GetBytes(source);

        return Convert.ToBase64String(transform.TransformFinalBlock(plainText, 0, plainText.Length));
    }

    /// <summary>
    /// The output is Base64 of a 4-byte little-endian length prefix (the character count) followed
    /// by BZip2 of the ASCII bytes. ASCII encoding turns non-ASCII characters into '?', so only
    /// ASCII text round-trips exactly.
    /// </summary>
    public static string GetCompressed(string sBuffer)
    {
        using (MemoryStream outStream = new MemoryStream())
        {
            var length = sBuffer.Length;

            using (var binaryWriter = new BinaryWriter(outStream, Encoding.ASCII))
            {
                binaryWriter.Write(length);

                // Disposing the BZip2 stream before ToArray flushes its final block into
                // outStream.
                using (var bzo2 = new ICSharpCode.SharpZipLib.BZip2.BZip2OutputStream(outStream))
                    bzo2.Write(Encoding.ASCII.GetBytes(sBuffer), 0, sBuffer.Length);

                return Convert.ToBase64String(outStream.ToArray());
            }//BinaryWriter binaryWriter
        }//MemoryStream outStream
    }

    /// <summary>
    /// Reverses GetCompressed: it reads the length prefix, sizes the buffer to it and decompresses
    /// into that buffer as ASCII.
    /// </summary>
    public static string GetUnCompressed(string compbytes)
    {	
        using (MemoryStream instream = new MemoryStream(Convert.FromBase64String(compbytes)))
        {
            string tStr;
            using (BinaryReader binaryReader = new BinaryReader(instream, Encoding.ASCII))
            {
                var length = binaryReader.ReadInt32();
                using (var bzo2 = new ICSharpCode.SharpZipLib.BZip2.BZip2InputStream(instream))
                {
                    byte[] inBuf = new byte[length];
                    bzo2.Read(inBuf, 0, inBuf.Length);
                    tStr = Encoding.ASCII.GetString(inBuf);
                }//ICSharpCode.SharpZipLib.BZip2.BZip2InputStream bzo2
            }//BinaryReader binaryReader
            return tStr;
        }//MemoryStream instream
    }
    #endregion
}
