/*
 * Represents one row of the head upgrade list. Initialize(index) reads the head's level from
 * define.get_headLv and the current stage from define._stageno. It then uses per-index rules for
 * indices 0 to 3 to set the name, portrait, level text, point value and next price, taking values
 * from StaticData.HouseData or GameRoom pricing. Cost widgets are hidden when the head is at max
 * level or still locked. GetCost then reports that price, or 0 when nothing can be bought. The
 * cost button hands this row to UIPanelUpgrade.ShowHead.
 */
using UnityEngine;

public class UIPanelHeadContent : MonoBehaviour {
	[SerializeField] private GameObject m_btnCost;

	[SerializeField] private UISprite m_portrait;
	[SerializeField] private UILabel m_strName;
	[SerializeField] private UILabel m_strLv;
	[SerializeField] private UILabel m_strCost;
	[SerializeField] private UILabel m_strPoint;
	[SerializeField] private UISprite m_sprPoint;
	[SerializeField] private UISprite m_sprCost;

	private int m_index;
	private int m_Lv;
	/// <summary>
	/// Holds the price of the next level as an AntiHackInt. Every branch that leaves it unset keeps
	/// the 0 assigned in Initialize.
	/// </summary>
	private AntiHackInt m_cost = new AntiHackInt(0U);

	/// <summary>
	/// 헤드의 프로필 스프라이트 이름 (작은원 안의 얼굴)
	/// </summary>
	public string GetPortraitName {
		get { return m_portrait.spriteName; }
	}

	/// <summary>
	/// 헤드의 타이틀명
	/// </summary>
	public string GetTitleName {
		get { return m_strName.text; }
	}
	
	/// <summary>
	/// 헤드의 레벨
	/// </summary>
	public int GetLv {
		get { return m_Lv; }
	}

	/// <summary>
	/// 해당 유닛 레벨업(or 구매)을 위한 비용, 명령을 수행할 수 없다면, 즉 레벨업이 더 이상 불가능한 경우 0을 반환한다.
	/// </summary>
	public int GetCost {
		get { return m_cost.Int; }
	}

	private void Awake() {
		define.Instance.AddClickEventListener(m_btnCost, onClickCost);
	}

	private void Start() {
	}

	public int GetIndex() {
		return m_index;
	}

	public void Initialize(int index) {
		m_index = index;
		m_Lv = define.get_headLv(m_index);
		// Resetting the cost first is what makes locked and max-level rows report 0 through
		// GetCost.
		m_cost.Int = 0;

		// Stage number compared against UnlockWave; for example, a define._stageno of 4 gives 5,
		// which stays locked against an UnlockWave of 6.
		int stageno = define._stageno + 1;
		int lv = m_Lv;

		m_strName.text = define.Instance.get_string(61+m_index);
		switch (m_index) {
		case 0:
			// Index 0 has no locked or buy state and reads Point[lv-1] in both branches, so it
			// expects a level of at least 1. Its upgrade price is Cost[lv-1].
			if (lv >= StaticData.HouseData.Instance.GetData[0].MaxLv) {
				m_sprCost.gameObject.SetActive(false);
				m_strCost.gameObject.SetActive(false);

				m_strPoint.text = string.Format("{0}", StaticData.HouseData.Instance.GetData[0].Point[lv-1].Int);
				m_strLv.text = "Lv MAX";
			}
			else {
				m_cost.Int = StaticData.HouseData.Instance.GetData[0].Cost[lv-1].Int;
				m_strLv.text = string.Format("Lv {0}", lv);
				m_strPoint.text = string.Format("{0}", StaticData.HouseData.Instance.GetData[0].Point[lv-1].Int);
				m_strCost.text = string.Format("{0}", m_cost.Int);
			}
			break;
		case 1:
			m_sprCost.spriteName = "alert_upgrade00@2x";
			// Locked only while the wave is not yet reached and the head is not owned; once lv is
			// above 0, the row shows as unlocked whatever the stage.
			if (stageno < StaticData.HouseData.Instance.GetData[1].UnlockWave.Int && lv == 0) {
				m_portrait.spriteName = "head_skill01_0@2x";
				m_sprPoint.gameObject.SetActive(false);
				m_sprCost.gameObject.SetActive(false);
				m_strLv.text = "Available At Wave " + StaticData.HouseData.Instance.GetData[1].UnlockWave.Int;
				m_strPoint.gameObject.SetActive(false);
				m_strCost.gameObject.SetActive(false);
			}
			else {
				m_sprPoint.gameObject.SetActive(true);
				m_strPoint.gameObject.SetActive(true);
				m_sprPoint.spriteName = "alert_att@2x";
				m_sprPoint.MakePixelPerfect();
				m_portrait.spriteName = "head_skill01_1@2x";
				if (lv >= StaticData.HouseData.Instance.GetData[1].MaxLv) {
					m_strLv.text = "Lv MAX";
					m_sprCost.gameObject.SetActive(false);
					m_strCost.gameObject.SetActive(false);
				}
				else {
					m_sprCost.gameObject.SetActive(true);
					m_strCost.gameObject.SetActive(true);
					// Level 0 after unlocking is a purchase: a fixed price of 300, the buy icon
					// and the locked portrait.
					if (lv == 0) {
						m_cost.Int = 300;
						m_strCost.text = string.Format("{0}", m_cost.Int);
						m_sprCost.spriteName = "alert_buy00@2x";
						m_portrait.spriteName = "head_skill01_0@2x";
					}
					else {
						// Index 1 prices its upgrade with Cost[lv], whereas index 0 uses
						// Cost[lv-1].
						m_cost.Int = StaticData.HouseData.Instance.GetData[1].Cost[lv].Int;
						m_strCost.text = string.Format("{0}", m_cost.Int);
					}
					m_strLv.text = string.Format("Lv {0}", lv);
				}
				// The point value is only written when the head is owned; at level 0 the label
				// keeps whatever text it had before.
				if (lv > 0) {
					m_strPoint.text = string.Format("{0}", StaticData.HouseData.Instance.GetData[1].Point[lv-1].Int);
				}
			}
			break;
		case 2:
			m_sprCost.spriteName = "alert_upgrade00@2x";
			if (stageno < StaticData.HouseData.Instance.GetData[2].UnlockWave.Int && lv == 0) {
				m_portrait.spriteName = "head_skill02_0@2x";
				m_sprCost.gameObject.SetActive(false);
				m_sprPoint.gameObject.SetActive(false);
				m_strLv.text = "Available At Wave " + StaticData.HouseData.Instance.GetData[2].UnlockWave.Int;
				m_strCost.gameObject.SetActive(false);
				m_strPoint.gameObject.SetActive(false);
			}
			else {
				m_sprPoint.gameObject.SetActive(true);
				m_strPoint.gameObject.SetActive(true);
				m_sprPoint.spriteName = "alert_att@2x";
				m_sprPoint.MakePixelPerfect();
				m_portrait.spriteName = "head_skill02_1@2x";
				if (lv >= StaticData.HouseData.Instance.GetData[2].MaxLv) {
					m_strLv.text = "Lv MAX";
					m_strCost.gameObject.SetActive(false);
					m_sprCost.gameObject.SetActive(false);
				}
				else {
					m_sprCost.gameObject.SetActive(true);
					m_strCost.gameObject.SetActive(true);
					if (lv == 0) {
						// Index 2 costs a fixed 9000 to buy; after that, upgrades are priced by
						// get_pricecannon(lv).
						m_cost.Int = 9000;
						m_strCost.text = string.Format("{0}", m_cost.Int);
						m_sprCost.spriteName = "alert_buy00@2x";
						m_portrait.spriteName = "head_skill02_0@2x";
					}
					else {
						m_cost.Int = GameRoom.GetRoom().get_pricecannon(lv);
						m_strCost.text = string.Format("{0}", m_cost.Int);
					}
					m_strLv.text = string.Format("Lv {0}", lv);
				}
				if (lv > 0) {
					m_strPoint.text = string.Format("{0}", StaticData.HouseData.Instance.GetData[2].Point[lv-1].Int);
				}
			}
			break;
		case 3:
			m_sprPoint.gameObject.SetActive(false);
			m_strPoint.gameObject.SetActive(false);
			// Index 3 has no buy state. Level 0 only shows the unlock wave, the maximum level is
			// fixed at 3, and the price is get_priceobn(lv-1), so level 1 uses get_priceobn(0).
			if (lv == 0) {
				m_portrait.spriteName = "head_skill03_0@2x";
				m_sprCost.gameObject.SetActive(false);
				m_strLv.text = "Unlocked At Wave " + StaticData.HouseData.Instance.GetData[3].UnlockWave.Int;
				m_strCost.gameObject.SetActive(false);
			}
			else {
				m_portrait.spriteName = "head_skill03_1@2x";
				if (lv >= 3) {
					m_strLv.text = "Lv MAX";
					m_strCost.gameObject.SetActive(false);
					m_sprCost.gameObject.SetActive(false);
				}
				else {
					m_strCost.gameObject.SetActive(true);
					m_sprCost.gameObject.SetActive(true);
					m_cost.Int = GameRoom.GetRoom().get_priceobn(lv-1);
					m_strCost.text = string.Format("{0}", m_cost.Int);
					m_strLv.text = string.Format("Lv {0}", lv);
				}
			}
			break;
		}
	}

	private void onClickCost(GameObject go) {
		// The cost button opens the same upgrade view as clicking the whole row in UIPanelHead.
		GameRoom.GetRoom().playSound(0);

		UIPanelUpgrade pu = GameRoom.GetRoom().GetPanel<UIPanelUpgrade>("PanelUpgrade");
		pu.ShowHead(this);
	}
}
