/*
 * Shows the current and next-level stats and the cost of one item from three kinds of content
 * (Alice, army and head), and spends coins to raise its level. ShowAlice, ShowArmy and ShowHead
 * each remember which content is shown, clearing the other two. Each one then picks a display type
 * code, reads stat pairs from StaticData tables and passes them to ShowInfo, which lays out the
 * panel for that type. onClickUpgrade later uses the remembered content for its cost and index,
 * raises the saved level, saves, refreshes the main panel and closes.
 */
using UnityEngine;

public class UIPanelUpgrade : UIPanelBasic
{
	[SerializeField] private GameObject m_btnExit;
	[SerializeField] private GameObject m_btnUpgrade;

	[SerializeField] private UISprite	m_portrait;
	[SerializeField] private UILabel	m_strName;
	[SerializeField] private UILabel	m_explain;

	[SerializeField] private UILabel[]	m_strLv;
	[SerializeField] private UILabel[]	m_strPoint1;
	[SerializeField] private UILabel[]	m_strPoint2;
	[SerializeField] private UILabel[]	m_strPoint3;
	[SerializeField] private UILabel	m_strCost;

	[SerializeField] private UISprite[]	m_icon;

	[SerializeField] private GameObject[] m_confirmMark;

	/// <summary>
	/// Only one of these three is non-null at a time; the Show methods keep this, and
	/// onClickUpgrade uses it to decide what to upgrade.
	/// </summary>
	private UIPanelAliceContent m_contentAlice;
	private UIPanelArmyContent m_contentArmy;
	private UIPanelHeadContent m_contentHead;

	void Awake()
	{
		define.Instance.AddClickEventListener( m_btnExit,	 onClickExit );
		define.Instance.AddClickEventListener( m_btnUpgrade, onClickUpgrade );
	}

	void Start()
	{

	}

	/// <summary>
	/// Turns every element on and sets the upgrade sprite first, then each type branch turns off
	/// what it does not use, so each call fully replaces the previous layout. Types are 0 (attack,
	/// gun attack and HP rows), 8 (same with %), 1 or 5 (one row), 2 or 3 (two rows), 4 (everything
	/// hidden, including the button), and 6 or 7 (button only, with 6 showing the buy sprite).
	/// </summary>
	private void ShowInfo(int ix, int type,
		string portraitName, string title, string explain,
		int cLv, int nLv, int cost,
		int catk, int natk,
		int cGunAtk, int nGunAtk,
		int chp, int nhp)
	{
		m_portrait.gameObject.SetActive(true);
		m_strName.gameObject.SetActive(true);
		m_explain.gameObject.SetActive(true);
		// The current level shows only when it is above 0, and the next level also needs nLv above
		// 0; type 6 hides both.
		m_strLv[0].gameObject.SetActive(type != 6 && cLv > 0);
		m_strLv[1].gameObject.SetActive(type != 6 && cLv > 0 && nLv > 0);
		m_strCost.gameObject.SetActive(true);
		m_strPoint1[0].gameObject.SetActive(true);
		m_strPoint1[1].gameObject.SetActive(true);
		m_strPoint2[0].gameObject.SetActive(true);
		m_strPoint2[1].gameObject.SetActive(true);
		m_strPoint3[0].gameObject.SetActive(true);
		m_strPoint3[1].gameObject.SetActive(true);
		m_icon[0].gameObject.SetActive(true);
		m_icon[1].gameObject.SetActive(true);
		m_icon[2].gameObject.SetActive(true);
		m_confirmMark[0].gameObject.SetActive(true);
		m_confirmMark[1].gameObject.SetActive(true);
		m_confirmMark[2].gameObject.SetActive(true);

		m_portrait.spriteName		= portraitName;
		m_strName.text				= title;
		m_explain.text				= explain;
		m_strLv[0].text				= string.Format("Lv{0}", cLv);
		m_strLv[1].text				= string.Format("Lv{0}", nLv);
		m_strCost.text				= string.Format("{0}", cost);
		m_btnUpgrade.SetActive(true);
		m_btnUpgrade.GetComponentInChildren<UISprite>().spriteName = "alert_upgrade00@2x";

		if( type == 0 || type == 8 )
		{
			m_icon[0].spriteName = "alert_att@2x";
			m_icon[1].spriteName = "alert_att01@2x";
			m_icon[2].spriteName = "alert_hart@2x";

			m_strPoint1[0].text	= string.Format("{0}", catk);
			m_strPoint1[1].text	= string.Format("{0}", natk);
			m_strPoint2[0].text	= string.Format("{0}", cGunAtk);
			m_strPoint2[1].text	= string.Format("{0}", nGunAtk);
			m_strPoint3[0].text	= string.Format("{0}", chp);
			m_strPoint3[1].text	= string.Format("{0}", nhp);

			// Type 8 shows percentages; onClickUpgrade parses these labels only for Alice index 0,
			// which never uses type 8.
			if( type == 8 )
			{
				m_strPoint1[0].text	+= "%";
				m_strPoint1[1].text	+= "%";
				m_strPoint2[0].text	+= "%";
				m_strPoint2[1].text	+= "%";
				m_strPoint3[0].text	+= "%";
				m_strPoint3[1].text	+= "%";
			}
		}
		else
		if( type == 1 || type == 5 )
		{
			// Type 1 shows an attack row from catk/natk, and type 5 shows an HP row from chp/nhp,
			// in the same first row.
			m_icon[0].spriteName = ((type == 1) ? "alert_att@2x" : "alert_hart@2x");
			m_icon[1].gameObject.SetActive(false);
			m_icon[2].gameObject.SetActive(false);
			m_confirmMark[1].SetActive(false);
			m_confirmMark[2].SetActive(false);

			m_strPoint1[0].text	= string.Format("{0}", ((type == 1) ? catk : chp));
			m_strPoint1[1].text	= string.Format("{0}", ((type == 1) ? natk : nhp));

			m_strPoint2[0].gameObject.SetActive(false);
			m_strPoint2[1].gameObject.SetActive(false);
			m_strPoint3[0].gameObject.SetActive(false);
			m_strPoint3[1].gameObject.SetActive(false);
		}
		else
		if( type == 2 || type == 3 )
		{
			// Types 2 and 3 differ only in the first icon; both show attack and HP rows.
			m_icon[0].spriteName = ((type == 3) ? "alert_care@2x" : "alert_att@2x");
			m_icon[1].spriteName = "alert_hart@2x";
			m_icon[2].gameObject.SetActive(false);
			m_confirmMark[2].gameObject.SetActive(false);

			m_strPoint1[0].text	= string.Format("{0}", catk);
			m_strPoint1[1].text	= string.Format("{0}", natk);
			m_strPoint2[0].text	= string.Format("{0}", chp);
			m_strPoint2[1].text	= string.Format("{0}", nhp);
			m_strPoint3[0].gameObject.SetActive(false);
			m_strPoint3[1].gameObject.SetActive(false);
		}
		else
		if( type == 4 )
		{
			// Type 4 is used for maxed or not-yet-available items, so the cost and upgrade button
			// are hidden as well as the stats.
			m_icon[0].gameObject.SetActive(false);
			m_icon[1].gameObject.SetActive(false);
			m_icon[2].gameObject.SetActive(false);
			m_confirmMark[0].SetActive(false);
			m_confirmMark[1].SetActive(false);
			m_confirmMark[2].SetActive(false);

			m_strPoint1[0].gameObject.SetActive(false);
			m_strPoint1[1].gameObject.SetActive(false);
			m_strPoint2[0].gameObject.SetActive(false);
			m_strPoint2[1].gameObject.SetActive(false);
			m_strPoint3[0].gameObject.SetActive(false);
			m_strPoint3[1].gameObject.SetActive(false);
			m_strLv[0].gameObject.SetActive(false);
			m_strLv[1].gameObject.SetActive(false);
			m_strCost.gameObject.SetActive(false);
			m_btnUpgrade.SetActive(false);
		}
		else
		if( type == 6 || type == 7 )
		{
			m_btnUpgrade.SetActive(true);
			if( type == 6 )
			{
				// Only the buy view shows the buy sprite; ShowInfo sets the upgrade sprite back for
				// every other view.
				m_btnUpgrade.GetComponentInChildren<UISprite>().spriteName = "alert_buy00@2x";
			}

			m_icon[0].gameObject.SetActive(false);
			m_icon[1].gameObject.SetActive(false);
			m_icon[2].gameObject.SetActive(false);
			m_confirmMark[0].gameObject.SetActive(false);
			m_confirmMark[1].gameObject.SetActive(false);
			m_confirmMark[2].gameObject.SetActive(false);
			m_strPoint1[0].gameObject.SetActive(false);
			m_strPoint1[1].gameObject.SetActive(false);
			m_strPoint2[0].gameObject.SetActive(false);
			m_strPoint2[1].gameObject.SetActive(false);
			m_strPoint3[0].gameObject.SetActive(false);
			m_strPoint3[1].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The default type is 1 (one attack row) below max level and 4 otherwise; the cases below
	/// override it. StaticData Point arrays are indexed by level minus 1, so for sLv 3 the current
	/// value is Point[2] and the next is Point[3].
	/// </summary>
	public void ShowAlice(UIPanelAliceContent db)
	{
		m_contentAlice = db;
		m_contentArmy = null;
		m_contentHead = null;

		int ix = db.GetIndex();

		int sLv = db.GetLv;
		int nLv = db.GetLv+1;
		int type = ((sLv > 0 && sLv < db.GetMaxLv()) ? 1 : 4);

		int satk = 0;
		int natk = 0;
		int sgunatk = 0;
		int ngunatk = 0;
		int shp = 0;
		int nhp = 0;
		switch( ix )
		{
		case 0:						// 공격
			// Index 0 reads Point[sLv-1] without checking sLv > 0, so it expects the level to be
			// at least 1.
			type = sLv < StaticData.AliceData.Instance.catt.MaxLv ? 0 : 4;

			if( sLv < StaticData.AliceData.Instance.catt.MaxLv )
			{
				shp			= StaticData.AliceData.Instance.hp.Point[sLv-1].Int;
				nhp			= StaticData.AliceData.Instance.hp.Point[sLv].Int;

				satk		= StaticData.AliceData.Instance.catt.Point[sLv-1].Int;
				natk		= StaticData.AliceData.Instance.catt.Point[sLv].Int;
				sgunatk		= StaticData.AliceData.Instance.gatt.Point[sLv-1].Int;
				ngunatk		= StaticData.AliceData.Instance.gatt.Point[sLv].Int;
			}
			break;
		case 1:						// 크로스샷
			if( sLv > 0 && sLv < StaticData.AliceData.Instance.cshot.MaxLv )
			{
				satk		= StaticData.AliceData.Instance.cshot.Point[sLv-1].Int;
				natk		= StaticData.AliceData.Instance.cshot.Point[sLv].Int;
			}
			break;
		case 2:						// 슬래쉬
			if( sLv > 0 && sLv < StaticData.AliceData.Instance.slash.MaxLv )
			{
				satk		= StaticData.AliceData.Instance.slash.Point[sLv-1].Int;
				natk		= StaticData.AliceData.Instance.slash.Point[sLv].Int;
			}
			break;
		case 3:						// 기관총
			if( sLv > 0 && sLv < StaticData.AliceData.Instance.mgun.MaxLv )
			{
				satk		= StaticData.AliceData.Instance.mgun.Point[sLv-1].Int;
				natk		= StaticData.AliceData.Instance.mgun.Point[sLv].Int;
			}
			break;
		case 4:						// 조련타르트
			// Below max level this item uses type 8, showing the same cake value in all three rows
			// as a percentage.
			if( sLv > 0 && sLv < StaticData.AliceData.Instance.cake.MaxLv )
			{
				if( sLv < StaticData.AliceData.Instance.cake.MaxLv )
				{
					type = 8;
				}

				shp			= StaticData.AliceData.Instance.cake.Point[sLv-1].Int;
				nhp			= StaticData.AliceData.Instance.cake.Point[sLv].Int;

				satk		= StaticData.AliceData.Instance.cake.Point[sLv-1].Int;
				natk		= StaticData.AliceData.Instance.cake.Point[sLv].Int;
				sgunatk		= StaticData.AliceData.Instance.cake.Point[sLv-1].Int;
				ngunatk		= StaticData.AliceData.Instance.cake.Point[sLv].Int;
			}
			else
			if( sLv >= StaticData.AliceData.Instance.cake.MaxLv )
			{
				type = 4;
			}
			break;
		case 5:						// 망치던지기
			if( sLv > 0 && sLv < StaticData.AliceData.Instance.hammer.MaxLv )
			{
				satk		= StaticData.AliceData.Instance.hammer.Point[sLv-1].Int;
				natk		= StaticData.AliceData.Instance.hammer.Point[sLv].Int;
			}
			break;
		case 6:						// 열차포
			if( sLv > 0 && sLv < StaticData.AliceData.Instance.train.MaxLv )
			{
				satk		= StaticData.AliceData.Instance.train.Point[sLv-1].Int;
				natk		= StaticData.AliceData.Instance.train.Point[sLv].Int;
			}
			else
			if( sLv >= StaticData.AliceData.Instance.train.MaxLv )
			{
				type = 4;
			}
			break;
		case 7:						// 미사일포
			// Type 4 hides the panel when weapon 0 is at lv1 and the stage is below 29, or is
			// already at lv2; otherwise type 6 offers the purchase. For example, lv1 at stage 29
			// gives type 6.
			type = ((define.get_alice_weapon_buy(0) == (int)define.WeaponLv.weapon_lv1 && define._stageno < 29)
				 || (define.get_alice_weapon_buy(0) == (int)define.WeaponLv.weapon_lv2) ? 4 : 6);

			// After a purchase, the explanation entry 22 (15 + 7, read by ShowInfo below) is
			// replaced by entry 24, and entry 47 by 49.
			if( define.get_alice_weapon_buy(0) >= (int)define.WeaponLv.weapon_lv1 )
			{
				define.Instance.set_string(47, define.Instance.get_string(49));
				define.Instance.set_string(22, define.Instance.get_string(24));
			}
			break;
		case 8:						// 병아리포
			type = ((define.get_alice_weapon_buy(1) == (int)define.WeaponLv.weapon_lv1 && define._stageno < 29)
				 || (define.get_alice_weapon_buy(1) == (int)define.WeaponLv.weapon_lv2) ? 4 : 6);

			// Same as index 7 for weapon 1: entry 23 (15 + 8) takes entry 25, and entry 48 takes
			// entry 50.
			if( define.get_alice_weapon_buy(1) >= (int)define.WeaponLv.weapon_lv1 )
			{
				define.Instance.set_string(48, define.Instance.get_string(50));
				define.Instance.set_string(23, define.Instance.get_string(25));
			}
			break;
		}

		// The explanation comes from string 15+ix, so ix 3 reads entry 18.
		ShowInfo(ix, type,
			db.GetPortraitName, db.GetTitleName, define.Instance.get_string(15+ix),
			sLv, nLv, db.GetCost,
			satk, natk,
			sgunatk, ngunatk,
			shp, nhp); 
	}

	/// <summary>
	/// Uses type 2 (attack and HP rows) for levels 1 up to MaxLv-1, and type 4 otherwise. Stats are
	/// read only when AttackPoint has more than one entry and sLv is below its length; HealthPoint
	/// is read with the same index. Index 4 is always hidden, and index 6 uses type 3 for its
	/// different first icon until max level. The explanation is string 26+ix.
	/// </summary>
	public void ShowArmy(UIPanelArmyContent db)
	{
		m_contentAlice = null;
		m_contentArmy = db;
		m_contentHead = null;

		int ix = db.GetIndex();

		int sLv = db.GetLv;
		int nLv = db.GetLv+1;
		int type = ((sLv > 0 && sLv < StaticData.ArmyData.Instance.GetData[ix].MaxLv) ? 2 : 4);

		int satk = 0;
		int natk = 0;
		int sgunatk = 0;
		int ngunatk = 0;
		int shp = 0;
		int nhp = 0;

		int iLength = StaticData.ArmyData.Instance.GetData[ix].AttackPoint.Length;
		if( iLength > 1 )
		{
			if( sLv > 0 && sLv < iLength )
			{
				satk		= StaticData.ArmyData.Instance.GetData[ix].AttackPoint[sLv-1].Int;
				natk		= StaticData.ArmyData.Instance.GetData[ix].AttackPoint[sLv].Int;

				shp			= StaticData.ArmyData.Instance.GetData[ix].HealthPoint[sLv-1].Int;
				nhp			= StaticData.ArmyData.Instance.GetData[ix].HealthPoint[sLv].Int;
			}
		}

		if( ix == 4 )
		{
			type = 4;
		}
		else
		if( ix == 6 )
		{
			type = ((sLv < StaticData.ArmyData.Instance.GetData[ix].MaxLv) ? 3:4);
		}

		ShowInfo(ix, type,
			db.GetPortraitName, db.GetTitleName, define.Instance.get_string(26+ix),
			sLv, nLv, db.GetCost,
			satk, natk,
			sgunatk, ngunatk,
			shp, nhp); 
	}

	/// <summary>
	/// curStage is the 1-based stage. Index 0 shows an HP row (type 5) until max level.
	/// </summary>
	public void ShowHead(UIPanelHeadContent db)
	{
		m_contentAlice = null;
		m_contentArmy = null;
		m_contentHead = db;

		int ix = db.GetIndex();

		int sLv = db.GetLv;
		int nLv = db.GetLv+1;
		int type = 1;

		int satk = 0;
		int natk = 0;
		int sgunatk = 0;
		int ngunatk = 0;
		int shp = 0;
		int nhp = 0;
		int curStage = define._stageno + 1;

		switch( ix )
		{
		case 0:
			type = ((sLv < StaticData.HouseData.Instance.GetData[0].MaxLv) ? 5 : 4);

			if( sLv > 0 && sLv < StaticData.HouseData.Instance.GetData[0].Point.Length )
			{
				shp			= StaticData.HouseData.Instance.GetData[0].Point[sLv-1].Int;
				nhp			= StaticData.HouseData.Instance.GetData[0].Point[sLv].Int;
			}
			break;
		case 1:
			// Index 1 is locked (type 4) at level 0 before stage 7, offered for purchase (type 6)
			// from stage 7, and shown as an attack row (type 1) once owned. A level above 0 below
			// stage 7 keeps the default type 1.
			if( sLv >= StaticData.HouseData.Instance.GetData[1].MaxLv )
			{
				type = 4;
			}
			else
			if(sLv == 0 && curStage < 7)
			{
				type = 4;
			}
			else
			if(sLv == 0 && curStage >= 7)
			{
				type = 6;
			}
			else
			if(sLv > 0 && curStage >= 7)
			{
				type = 1;
			}

			// The next value is read even at level 0 (Point[0]); the type 6 purchase view hides it
			// anyway.
			if( sLv < StaticData.HouseData.Instance.GetData[1].Point.Length )
			{
				natk	= StaticData.HouseData.Instance.GetData[1].Point[sLv].Int;
			}

			if( sLv > 0 && sLv < StaticData.HouseData.Instance.GetData[1].Point.Length )
			{
				satk	= StaticData.HouseData.Instance.GetData[1].Point[sLv-1].Int;
			}
			break;
		case 2:
			// Same as index 1, but unlocking at stage 21.
			if( sLv >= StaticData.HouseData.Instance.GetData[2].MaxLv )
			{
				type = 4;
			}
			else
			if(sLv == 0 && curStage < 21)
			{
				type = 4;
			}
			else
			if(sLv == 0 && curStage >= 21)
			{
				type = 6;
			}
			else
			if(sLv > 0 && curStage >= 21)
			{
				type = 1;
			}

			if( sLv < StaticData.HouseData.Instance.GetData[2].Point.Length )
			{
				natk	= StaticData.HouseData.Instance.GetData[2].Point[sLv].Int;
			}

			if( sLv > 0 && sLv < StaticData.HouseData.Instance.GetData[2].Point.Length )
			{
				satk	= StaticData.HouseData.Instance.GetData[2].Point[sLv-1].Int;
			}
			break;
		case 3:
            // Index 3 has no stat rows: type 7 shows only the button for levels 1 and 2, and
            // anything else is hidden.
            type = ((sLv > 0 && sLv < 3) ? 7 : 4);
			break;
		}

		// The explanation comes from string 36+ix.
		ShowInfo(ix, type,
			db.GetPortraitName, db.GetTitleName, define.Instance.get_string(36+ix),
			sLv, nLv, db.GetCost,
			satk, natk,
			sgunatk, ngunatk,
			shp, nhp); 
	}

	void onClickExit(GameObject go)
	{
		OnOut();
	}

	/// <summary>
	/// The cost comes from whichever content the last Show call stored, checked in the same order
	/// as that call sets them.
	/// </summary>
	void onClickUpgrade(GameObject go)
	{
		GameRoom room = GameRoom.GetRoom();
		int needPoint = 0;
		if( m_contentAlice != null )
		{
			needPoint = m_contentAlice.GetCost;
		}
		else
		if( m_contentArmy != null )
		{
			needPoint = m_contentArmy.GetCost;
		}
		else
		if( m_contentHead != null )
		{
			needPoint = m_contentHead.GetCost;
		}

		// If coins are short, sound 2 plays, the panel stays open and nothing changes.
		if( define._coin < needPoint )
		{
			room.playSound(2);
			return;
		}

		define._coin -= needPoint;

		if( m_contentAlice != null )
		{
			int ix = m_contentAlice.GetIndex();

			if( ix == 0 )
			{
				define.set_alice_skillLv(ix, (define.get_alice_skillLv(ix)+1));

				// For index 0 the next-level values shown in the labels become the new stats, so
				// these labels must hold plain integers, as type 0 writes them.
				define._satk	= int.Parse(m_strPoint1[1].text);
				define._gatk	= int.Parse(m_strPoint2[1].text);
				define._mhp		= int.Parse(m_strPoint3[1].text);
			}
			else
			if( ix == 7 )
			{
				// Each purchase moves the weapon to lv2 if it is at lv1, and to lv1 from any other
				// value.
				define.set_alice_weapon_buy(0, (define.get_alice_weapon_buy(0) == (int)define.WeaponLv.weapon_lv1 ? (int)define.WeaponLv.weapon_lv2 : (int)define.WeaponLv.weapon_lv1));
			}
			else
			if( ix == 8 )
			{
				define.set_alice_weapon_buy(1, (define.get_alice_weapon_buy(1) == (int)define.WeaponLv.weapon_lv1 ? (int)define.WeaponLv.weapon_lv2 : (int)define.WeaponLv.weapon_lv1));
			}
			else
			{
				define.set_alice_skillLv(ix, (define.get_alice_skillLv(ix)+1));
			}

			// Initialize with the same index reloads the content from the new level, so its cost
			// and level are current before the main panel refreshes.
			m_contentAlice.Initialize(ix);
		}
		else
		if( m_contentArmy != null )
		{
			int ix = m_contentArmy.GetIndex();
			define.set_armyLv(ix, (define.get_armyLv(ix)+1));

			m_contentArmy.Initialize(ix);
		}
		else
		if( m_contentHead != null )
		{
			int ix = m_contentHead.GetIndex();
			define.set_headLv(ix, (define.get_headLv(ix)+1));

			m_contentHead.Initialize(ix);
		}

		// Saves before refreshing and closing, so the spent coins and the new level are stored
		// together; sound 1 marks success.
		define.Instance.save_information();
		room.panelMain.UpdateScreen();

		room.playSound(1);
		OnOut();
	}
}
