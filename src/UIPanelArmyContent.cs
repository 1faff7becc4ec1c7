/*
 * Fills one army unit entry from define.get_armyLv and StaticData.ArmyData. Level 0 shows a locked
 * portrait and the unlock wave, with stats and cost hidden. Higher levels show attack and health
 * values, plus a price below max level. Initialize sets the state the public getters return, and
 * the cost button passes this entry to the upgrade panel.
 */
using UnityEngine;

public class UIPanelArmyContent : MonoBehaviour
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
	private UILabel[] 		m_strPoint;
	[SerializeField]
	private UISprite[]		m_sprPoint;
	[SerializeField]
	private GameObject		m_obCost;

	private int				m_index 	= 0;
	private int				m_Lv		= 0;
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
	
	public int GetIndex()
	{
		return m_index;
	}
	
	public void Initialize( int index )
	{
		m_index = index;
		m_Lv  = define.get_armyLv( m_index );
		m_cost.Int = 0;
		
		m_strName.text = define.Instance.get_string( 51 + m_index );
		
		int cLv = m_Lv;
		if (cLv == 0)
		{
			// Portrait numbers are one-based and two digits wide: index 0 gives army01_1@2x when
			// locked and army01_2@2x when unlocked.
			m_portrait.spriteName = string.Format("army{0:00}_1@2x", m_index + 1);
			m_sprPoint[0].gameObject.SetActive(false);
			m_sprPoint[1].gameObject.SetActive(false);
			m_strLv.text = "Unlocked At Wave " + StaticData.ArmyData.Instance.GetData[m_index].UnlockWave.Int;
			m_strPoint[0].gameObject.SetActive(false);
			m_strPoint[1].gameObject.SetActive(false);
			m_obCost.gameObject.SetActive(false);
		}
		else
		{
			int MaxLv = StaticData.ArmyData.Instance.GetData[m_index].MaxLv;
			if( cLv >= MaxLv )
			{
				m_strLv.text = "Lv MAX";
				m_obCost.SetActive( false );
			}
			else
			{
				m_obCost.gameObject.SetActive(true);
				// Tables are zero-based, so level 2 reads Cost[1], AttackPoint[1] and
				// HealthPoint[1]. At max level m_cost stays 0.
				m_cost.Int = StaticData.ArmyData.Instance.GetData[m_index].Cost[cLv-1].Int;
				m_strLv.text = string.Format("Lv {0}", cLv);
				m_strCost.text = string.Format("{0}", m_cost.Int);
			}
			m_portrait.spriteName = string.Format("army{0:00}_2@2x", m_index + 1);
			m_strPoint[0].text = string.Format("{0}", StaticData.ArmyData.Instance.GetData[m_index].AttackPoint[cLv-1].Int);
			m_strPoint[1].text = string.Format("{0}", StaticData.ArmyData.Instance.GetData[m_index].HealthPoint[cLv-1].Int);
		}

		// Unit 6 swaps its first stat icon for a different sprite.
		if( m_index == 6 )
		{
			m_sprPoint[0].spriteName = "alert_care@2x";
		}
	}
	
	void onClickCost( GameObject go )
	{
		GameRoom.GetRoom().playSound( 0 );
		UIPanelUpgrade panel = GameRoom.GetRoom().GetPanel<UIPanelUpgrade>("PanelUpgrade");
		panel.ShowArmy( this );
	}
}
