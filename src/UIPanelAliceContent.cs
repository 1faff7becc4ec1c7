/*
 * Fills one Alice upgrade entry from its index. Indices 0 to 6 are leveled skills read through
 * define.get_alice_skillLv and StaticData.AliceData, while 7 and 8 are weapons whose state comes
 * from define.get_alice_weapon_buy(0) and (1). Initialize must run before the getters mean
 * anything: it sets level, portrait, name, level text, cost and stat labels. FindCost stores the
 * price in m_cost, which GetCost then reports. Clicking the cost button hands this entry to the
 * upgrade panel.
 */
using UnityEngine;

public class UIPanelAliceContent : MonoBehaviour
{
	[SerializeField]
	private UISprite  		m_portrait;
	[SerializeField]
	private UILabel 		m_strName;
	[SerializeField]
	private UILabel 		m_strLv;
	[SerializeField]
	private UILabel 		m_strCost;
	[SerializeField]
	private GameObject[] 	m_obType;
	[SerializeField]
	private UILabel[]		m_strPointType0;
	[SerializeField]
	private UILabel			m_strPointType1;
	[SerializeField]
	private UILabel			m_strPointTyp2;
	[SerializeField]
	private GameObject		m_obCost;

	private int				m_index = 0;
	private int				m_Lv		= 0;
	/// <summary>
	/// Reset to 0 on each Initialize and refilled only when a cost is shown, so GetCost is 0 for
	/// locked or maxed entries.
	/// </summary>
	private AntiHackInt		m_cost  = new AntiHackInt(0);
	public string  GetPortraitName{ get{ return m_portrait.spriteName; } }
	public string  GetTitleName{ get{ return m_strName.text; } }
	public int GetLv{ get{ return m_Lv; } }
	public int GetCost{ get{ return m_cost.Int; } }
	
	private void Awake()
	{
		define.Instance.AddClickEventListener( m_obCost, onClickCost );
	}
	
	private void Start()
	{

	}
	
	private void OnEnable()
	{

	}

	public int GetIndex()
	{
		return m_index;
	}
	
	public void Initialize( int index )
	{
		m_index = index;
		m_Lv	= 0;
		m_cost.Int = 0;
		
		// Skill path: a level below 1 means locked, so all stat layouts are hidden and the unlock
		// wave replaces the level text.
		if( m_index < 7 )
		{
			m_Lv = define.get_alice_skillLv(m_index);

			if( m_Lv < 1 )
			{
				m_obType[0].SetActive( false );
				m_obType[1].SetActive( false );
				m_obType[2].SetActive( false );
				m_strLv.text = "Unlocked At Wave " + GetUnlockedWave();
			}
			else
			{
				// Exactly one stat layout shows: type 0 with three values for index 0, type 2 with
				// a percentage for index 4, type 1 for the rest, matching SetLabelPoint.
				m_obType[0].SetActive( m_index == 0 );
				m_obType[2].SetActive( m_index == 4 );
				m_obType[1].SetActive( (m_index != 0 && m_index != 4) );
				m_strLv.text = (m_Lv >= GetMaxLv()) ? "Lv MAX" : "Lv " + m_Lv;
			}
			
			// A price appears only for unlocked, non-max levels. For example, with MaxLv 5, levels
			// 1 to 4 show a cost, and level 5 shows "Lv MAX" with no cost button.
			m_obCost.SetActive( m_Lv > 0 && m_Lv < GetMaxLv() );
			
			if( m_obCost.activeSelf )
			{
				m_strCost.text = FindCost( m_Lv );
			}
			
			m_portrait.spriteName = FindPortraitName( m_Lv );
			
			// Skill names are string ids 40 plus the index, so ids 40 to 46.
			m_strName.text = define.Instance.get_string( 40 + m_index );
			
			SetLabelPoint( m_Lv );
		}
		else
		{
			m_obType[0].SetActive( false );
			m_obType[1].SetActive( false );
			m_obType[2].SetActive( false );
			
			m_portrait.spriteName = FindPortraitName( 0 );
			
			// Weapon 7 reads buy slot 0 and weapon 8 reads slot 1. A value of 0 selects the first
			// name and portrait; any other value selects the second.
			int buyType = define.get_alice_weapon_buy( m_index == 7 ? 0 : 1 );
			
			if( m_index == 7)
			{
				m_obCost.SetActive( define.get_alice_weapon_buy(0) < (int)define.WeaponLv.weapon_lv2 );
				m_strName.text	= define.Instance.get_string( (buyType == 0) ? 47 : 49 );

				// At weapon level 1 before stage 29, the cost is hidden and the unlock text shows
				// the fixed wave 30 from GetUnlockedWave.
				if (define.get_alice_weapon_buy (0) == (int)define.WeaponLv.weapon_lv1 && define._stageno < 29)
				{
					m_obCost.SetActive (false);
					m_strLv.gameObject.SetActive (true);
					m_strLv.text = "Unlocked At Wave " + GetUnlockedWave();
				}
				else
				{
					m_strLv.gameObject.SetActive (false);
				}
			}
			else
			{
				m_obCost.SetActive( define.get_alice_weapon_buy(1) < (int)define.WeaponLv.weapon_lv2 );
				m_strName.text	= define.Instance.get_string( (buyType == 0) ? 48 : 50 );

				if (define.get_alice_weapon_buy (1) == (int)define.WeaponLv.weapon_lv1 && define._stageno < 29)
				{
					m_obCost.SetActive (false);
					m_strLv.gameObject.SetActive (true);
					m_strLv.text = "Unlocked At Wave " + GetUnlockedWave();
				}
				else
				{
					m_strLv.gameObject.SetActive (false);
				}
			}
			
			// FindCost does not use its argument for indices 7 and 8, so passing 0 here reads no
			// level table.
			if( m_obCost.activeSelf )
			{
				m_strCost.text = FindCost(0);
			}
		}
	}
	
	/// <summary>
	/// Point tables are zero-based, so level cLv reads entry cLv-1, and level 0 returns before
	/// indexing -1. For example, index 1 at level 3 shows cshot.Point[2].
	/// </summary>
	private void SetLabelPoint( int cLv )
	{
		if( cLv <= 0 ) return;
		switch( m_index )
	   {
		case 0:
			m_strPointType0[0].text = string.Format("{0}", StaticData.AliceData.Instance.catt.Point[cLv-1].Int );
			m_strPointType0[1].text = string.Format("{0}", StaticData.AliceData.Instance.gatt.Point[cLv-1].Int );
			m_strPointType0[2].text = string.Format("{0}", StaticData.AliceData.Instance.hp.Point[cLv-1].Int );
			break;
		case 1: 															  
			m_strPointType1.text = string.Format("{0}", StaticData.AliceData.Instance.cshot.Point[cLv-1].Int );
			break;															  
		case 2: 															  
			m_strPointType1.text = string.Format("{0}", StaticData.AliceData.Instance.slash.Point[cLv-1].Int );
			break;															  
		case 3: 															  
			m_strPointType1.text = string.Format("{0}", StaticData.AliceData.Instance.mgun.Point[cLv-1].Int );
			break;															  
		case 4: 															  
			m_strPointTyp2.text = string.Format("{0}%", StaticData.AliceData.Instance.cake.Point[cLv-1].Int );
			break;															  
		case 5: 															  
			m_strPointType1.text = string.Format("{0}", StaticData.AliceData.Instance.hammer.Point[cLv-1].Int );
			break;															  
		case 6: 															  
			m_strPointType1.text = string.Format("{0}", StaticData.AliceData.Instance.train.Point[cLv-1].Int );
			break;
		}
	}

	/// <summary>
	/// Defaults to 1 for indices 0 and 1, which have no unlock-wave lookup; both weapons use a
	/// fixed 30.
	/// </summary>
	private int GetUnlockedWave ()
	{
		int unlocked = 1;
		switch( m_index )
		{
		case 2:
		{
			unlocked = StaticData.AliceData.Instance.slash.UnlockWave.Int;
			break;
		}
		case 3:												  
		{
			unlocked = StaticData.AliceData.Instance.mgun.UnlockWave.Int;
			break;
		}
		case 4:
		{
			unlocked = StaticData.AliceData.Instance.cake.UnlockWave.Int;
			break;
		}
		case 5:												  
		{
			unlocked = StaticData.AliceData.Instance.hammer.UnlockWave.Int;
			break;
		}
		case 6:												  
		{
			unlocked = StaticData.AliceData.Instance.train.UnlockWave.Int;
			break;
		}
		case 7:
		{
			unlocked = 30;
			break;
		}
		case 8:
		{
			unlocked = 30;
			break;
		}					
		}
		return unlocked;
	}
	
	/// <summary>
	/// A skill sprite is alice_skill, then the two-digit index, then _1 when unlocked or _0 when
	/// locked. For example, index 3 at level 2 gives alice_skill03_1@2x.
	/// </summary>
	private string FindPortraitName( int lv )
	{
		string portrait = string.Empty;
		
		if( m_index < 7 )
		{
			portrait = "alice_skill" + m_index.ToString("D2");
			portrait += ( lv > 0 ) ? "_1@2x" : "_0@2x";
		}
		else
		{
			int buyType = define.get_alice_weapon_buy( m_index == 7 ? 0 : 1 );
			
			if( m_index == 7 )
			{
				portrait = (buyType == 0) ? "alice_skill09_1@2x" : "alice_skill11_1@2x";
				// Overrides the choice above with the locked variant under the same level-1,
				// pre-stage-29 rule that Initialize uses.
				if (buyType == (int)define.WeaponLv.weapon_lv1 && define._stageno < 29) {
					portrait = "alice_skill11_0@2x";
				}
			}
			else if( m_index == 8 )
			{
				portrait = (buyType == 0) ? "alice_skill10_1@2x" : "alice_skill12_1@2x";
				if (buyType == (int)define.WeaponLv.weapon_lv1 && define._stageno < 29) {
					portrait = "alice_skill12_0@2x";
				}
			}
		}
		
		return portrait;
	}
	
	/// <summary>
	/// Returns 1 for indices 7 and 8, which have no level table.
	/// </summary>
	public int GetMaxLv()
	{
		int maxLv = 1;
		
		switch( m_index )
		{
		case 0:	maxLv = StaticData.AliceData.Instance.catt.MaxLv;	break;
		case 1:	maxLv = StaticData.AliceData.Instance.cshot.MaxLv;	break;
		case 2:	maxLv = StaticData.AliceData.Instance.slash.MaxLv;	break;
		case 3:	maxLv = StaticData.AliceData.Instance.mgun.MaxLv;	break;
		case 4:	maxLv = StaticData.AliceData.Instance.cake.MaxLv;	break;
		case 5:	maxLv = StaticData.AliceData.Instance.hammer.MaxLv;	break;
		case 6:	maxLv = StaticData.AliceData.Instance.train.MaxLv;	break;
		}
		
		return maxLv;
	}
	
	/// <summary>
	/// Sets m_cost as a side effect. A skill's cost for level cLv is table entry cLv-1, so skill
	/// callers must pass at least 1.
	/// </summary>
	private string FindCost( int cLv )
	{
		m_cost.Int = 0;
		
		switch( m_index )
		{
		case 0:
			m_cost.Int = StaticData.AliceData.Instance.catt.Cost[cLv-1].Int;
			break;
		case 1:
			m_cost.Int = StaticData.AliceData.Instance.cshot.Cost[cLv-1].Int;
			break;
		case 2:
			m_cost.Int = StaticData.AliceData.Instance.slash.Cost[cLv-1].Int;
			break;
		case 3:
			m_cost.Int = StaticData.AliceData.Instance.mgun.Cost[cLv-1].Int;
			break;
		case 4:
			m_cost.Int = StaticData.AliceData.Instance.cake.Cost[cLv-1].Int;
			break;
		case 5:
			m_cost.Int = StaticData.AliceData.Instance.hammer.Cost[cLv-1].Int;
			break;
		case 6:
			m_cost.Int = StaticData.AliceData.Instance.train.Cost[cLv-1].Int;
			break;
		case 7:
			// Both weapons share weaponCost: entry 0 while their buy slot is 0, entry 1 otherwise.
			m_cost.Int = define.get_alice_weapon_buy(0) == 0 ? StaticData.AliceData.Instance.weaponCost[0].Int : StaticData.AliceData.Instance.weaponCost[1].Int;
			break;
		case 8:
			m_cost.Int = define.get_alice_weapon_buy(1) == 0 ? StaticData.AliceData.Instance.weaponCost[0].Int : StaticData.AliceData.Instance.weaponCost[1].Int;
			break;
		}
		
		return m_cost.Int.ToString();
	}
	
	/// <summary>
	/// Passes this entry itself, whose index, level, cost, name and portrait are exposed through
	/// the public getters.
	/// </summary>
	void onClickCost( GameObject go )
	{
		GameRoom.GetRoom().playSound( 0 );
		UIPanelUpgrade panel = GameRoom.GetRoom().GetPanel<UIPanelUpgrade>("PanelUpgrade");
		panel.ShowAlice( this );
	}
}
