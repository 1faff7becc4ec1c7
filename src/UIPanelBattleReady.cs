/*
 * Lets the player choose up to five armies and two skills before a battle, then starts the battle
 * scene. Awake wires every candidate button and every chosen slot to a click handler. The chosen
 * ids live in the shared define._selected_army and define._selected_skill arrays: each entry is a
 * 1-based id, and 0 means the slot is empty. Show rebuilds the whole screen from those arrays.
 * Selecting an id fills the first empty slot and greys out that candidate. Cancelling clears the
 * slot, packs the remaining ids to the front and re-enables the candidate.
 */
using UnityEngine;

public class UIPanelBattleReady : UIPanelBasic {
	[SerializeField] private GameObject m_btnBack;
	[SerializeField] private GameObject m_btnBattle;
	
	/// <summary>
	/// Candidate army buttons; the button at index i stands for army id i+1 as stored in
	/// define._selected_army.
	/// </summary>
	[SerializeField] private GameObject[] m_btnWillselect_army; // [10]
	/// <summary>
	/// Chosen-army slots, one per entry of define._selected_army.
	/// </summary>
	[SerializeField] private GameObject[] m_btnDidselect_army; // [5]
	/// <summary>
	/// Overlay shown on a candidate army while it sits in a slot; indexed the same way as
	/// m_btnWillselect_army.
	/// </summary>
	[SerializeField] private UISprite[] m_willselect_army_disable; // [10]

	/// <summary>
	/// Candidate skill buttons; index i stands for skill id i+1 in define._selected_skill.
	/// </summary>
	[SerializeField] private GameObject[] m_btnWillselect_skill; // [6]
	[SerializeField] private GameObject[] m_btnDidselect_skill; // [2]
	/// <summary>
	/// Overlay shown on a candidate skill while it is selected; indexed the same way as
	/// m_btnWillselect_skill.
	/// </summary>
	[SerializeField] private UISprite[] m_willselect_skill_disable; // [6]

	private void Awake()
	{
		define.Instance.AddClickEventListener(m_btnBack, onClickBack);
		define.Instance.AddClickEventListener(m_btnBattle, onClickBattle);

		for (int i=0; i<m_btnWillselect_army.Length; i++) {
			define.Instance.AddClickEventListener(m_btnWillselect_army[i], onClickSelectArmy);
		}

		for (int i=0; i<m_btnDidselect_army.Length; i++) {
			define.Instance.AddClickEventListener(m_btnDidselect_army[i], onClickSelectArmyCancel);
		}

		for (int i=0; i<m_btnWillselect_skill.Length; i++) {
			define.Instance.AddClickEventListener(m_btnWillselect_skill[i], onClickSelectSkill);
		}

		for (int i=0; i<m_btnDidselect_skill.Length; i++) {
			define.Instance.AddClickEventListener(m_btnDidselect_skill[i], onClickSelectSkillCancel);
		}
	}

	private void Start() {
	}

	void OnEnable() {
		transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
	}

	public void Show() {
		// Show assumes exactly ten candidate armies. A candidate is hidden unless
		// define.get_armyLv(i) is above 0, and every overlay is cleared here before the filled
		// slots below switch the right ones back on.
		for (int i=0; i<10; i++) {
			NGUITools.SetActive(m_btnWillselect_army[i].gameObject, define.get_armyLv(i) > 0);
			NGUITools.SetActive(m_willselect_army_disable[i].gameObject, false);
		}

		for (int i=0; i<5; i++) {
			// A slot holding 0 is hidden. A slot holding id n shows its sprite and turns off
			// candidate n-1's collider, so that army can't be picked twice. For example, a slot
			// holding 3 shows "army03_2@2x" and disables candidate index 2.
			if (define._selected_army[i] == 0) {
				m_btnDidselect_army[i].gameObject.SetActive(false);
			}
			else {
				string spriteName = string.Format("army{0:00}_2@2x", define._selected_army[i]);
				m_btnDidselect_army[i].GetComponentInChildren<UISprite>().spriteName = spriteName;

				define.Instance.set_collider(m_btnWillselect_army[define._selected_army[i]-1].gameObject, false);
				NGUITools.SetActive(m_willselect_army_disable[define._selected_army[i]-1].gameObject, true);
			}
		}

		for (int i=0; i<6; i++) {
			// Skill levels are looked up with the 1-based id i+1, whereas army levels above use
			// the 0-based index i.
			NGUITools.SetActive(m_btnWillselect_skill[i].gameObject, define.get_alice_skillLv(i+1) > 0);
			NGUITools.SetActive(m_willselect_skill_disable[i].gameObject, false);
		}

		for (int i=0; i<2; i++) {
			if (define._selected_skill[i] == 0) {
				NGUITools.SetActive(m_btnDidselect_skill[i].gameObject, false);
			}
			else {
				string spriteName = string.Format("alice_skill{0:00}_1@2x", define._selected_skill[i]);
				m_btnDidselect_skill[i].GetComponentInChildren<UISprite>().spriteName = spriteName;

				define.Instance.set_collider(m_btnWillselect_skill[define._selected_skill[i]-1].gameObject, false);
				NGUITools.SetActive(m_willselect_skill_disable[define._selected_skill[i]-1].gameObject, true);
			}
		}
	}

	private void onClickBack(GameObject go) {
		OnOut();
	}

	private void onClickBattle(GameObject go) {
		// Counts the filled army slots; the battle won't start without at least one army, and no
		// sound is played in that case.
		int armyCount = 0;
		for (int i=0; i<5; i++) {
			if (define._selected_army[i] > 0) armyCount++;
		}

		if (armyCount < 1) {
			return;
		}

		playSound(5);

		// The analytics label reads, for example, "hard, stgno:4" when define._hard is above 0 and
		// define._stageno is 4.
		string difficulty = define._hard > 0 ? "hard" : "normal";
		string eventLabel = string.Format("{0}, stgno:{1}", difficulty, define._stageno);
		define.Instance.SendGoogleAnalytics ( new GAEvent("GAME_ACTION", "Battle Begin", eventLabel) );

		// Progress, including the current selection, is saved before the fade begins; the
		// "GameRuns" scene then loads with a 1.5 second fade out and fade in to black.
		define.Instance.save_information();
		AutoFade.Instance.start_loading();
		AutoFade.LoadLevel("GameRuns", 1.5f, 1.5f, Color.black);
	}

	private void onClickSelectArmyCancel(GameObject go) {
		// Finds which slot was clicked; a click from any other object leaves find at -1 and does
		// nothing.
		int find = -1;
		for (int i=0; i<m_btnDidselect_army.Length; i++) {
			if (go == m_btnDidselect_army[i]) {
				find = i;
				break;
			}
		}

		if (find >= 0) {
			if (define._selected_army[find] > 0) {
				playSound(0);
				int index = define._selected_army[find]-1;

				define.Instance.set_collider(m_btnWillselect_army[index].gameObject, true);
				NGUITools.SetActive(m_willselect_army_disable[index].gameObject, false);

				define._selected_army[find] = 0;

				// Packs the remaining ids to the front. For example, [2,5,7,0,0] with slot 0
				// cancelled becomes [0,5,7,0,0] and then [5,7,0,0,0]. Filled slots therefore stay
				// contiguous, and the first-empty search in onClickSelectArmy appends new picks
				// after them.
				int[] tmp = new int[5];
				int n = 0;
				int j = 0;
				for (; n<5; n++) {
					if (define._selected_army[n] > 0) {
						tmp[j++] = define._selected_army[n];
					}
				}
				
				for (int loop=0; loop<5; loop++) {
					define._selected_army[loop] = tmp[loop];
				}

				// Every slot is redrawn because the packing can move ids into different slots.
				for (int i=0; i<5; i++) {
					NGUITools.SetActive(m_btnDidselect_army[i].gameObject, define._selected_army[i] > 0);

					if (define._selected_army[i] > 0) {
						string spriteName = string.Format("army{0:00}_2@2x", define._selected_army[i]);
						m_btnDidselect_army[i].GetComponentInChildren<UISprite>().spriteName = spriteName;
					}
				}
			}
		}
	}

	private void onClickSelectArmy(GameObject go) {
		// With all five slots filled, the click is ignored and no sound is played.
		if (define._selected_army[0] > 0 && define._selected_army[1] > 0 && define._selected_army[2] > 0 && define._selected_army[3] > 0 && define._selected_army[4] > 0) {
			return;
		}

		int find = -1;
		for (int i=0; i<m_btnWillselect_army.Length; i++) {
			if (go == m_btnWillselect_army[i]) {
				find = i;
				break;
			}
		}

		if (find >= 0) {
			// The id written is find+1, so a slot value of 0 can keep meaning "empty".
			for (int i=0; i<5; i++) {
				if (define._selected_army[i] == 0) {
					playSound(6);

					define._selected_army[i] = find+1;
					NGUITools.SetActive(m_btnDidselect_army[i].gameObject, true);

					string spriteName = string.Format("army{0:00}_2@2x", define._selected_army[i]);
					m_btnDidselect_army[i].GetComponentInChildren<UISprite>().spriteName = spriteName;

					break;
				}
			}

			// Reaching this line means an empty slot existed, because the all-full case returned
			// earlier, so the candidate is only disabled after it has actually been placed.
			define.Instance.set_collider(m_btnWillselect_army[find].gameObject, false);
			NGUITools.SetActive(m_willselect_army_disable[find].gameObject, true);
		}
	}

	private void onClickSelectSkillCancel(GameObject go) {
		int find = -1;
		for (int i=0; i<m_btnDidselect_skill.Length; i++) {
			if (go == m_btnDidselect_skill[i]) {
				find = i;
				break;
			}
		}
		
		if (find >= 0) {
			if (define._selected_skill[find] > 0) {
				playSound(0);
				int index = define._selected_skill[find]-1;

				define.Instance.set_collider(m_btnWillselect_skill[index].gameObject, true);
				NGUITools.SetActive(m_willselect_skill_disable[index].gameObject, false);

				define._selected_skill[find] = 0;
				
				// Same packing as for armies, but over two slots: [0,4] becomes [4,0].
				int[] tmp = new int[2];
				int n = 0;
				int j = 0;
				for (; n<2; n++) {
					if (define._selected_skill[n] > 0) {
						tmp[j++] = define._selected_skill[n];
					}
				}
				
				for (int loop=0; loop<2; loop++) {
					define._selected_skill[loop] = tmp[loop];
				}

				for (int i=0; i<2; i++) {
					NGUITools.SetActive(m_btnDidselect_skill[i].gameObject, define._selected_skill[i] > 0);

					if (define._selected_skill[i] > 0) {
						string spriteName = string.Format("alice_skill{0:00}_1@2x", define._selected_skill[i]);
						m_btnDidselect_skill[i].GetComponentInChildren<UISprite>().spriteName = spriteName;
					}
				}
			}
		}
	}

	private void onClickSelectSkill(GameObject go) {
		// Both skill slots filled: the click is ignored.
		if (define._selected_skill[0] > 0 && define._selected_skill[1] > 0) {
			return;
		}
		
		int find = -1;
		for (int i=0; i<m_btnWillselect_skill.Length; i++) {
			if (go == m_btnWillselect_skill[i]) {
				find = i;
				break;
			}
		}
		
		if (find >= 0) {
			for (int i=0; i<2; i++) {
				if (define._selected_skill[i] == 0) {
					playSound(6);
					
					define._selected_skill[i] = find+1;
					NGUITools.SetActive(m_btnDidselect_skill[i].gameObject, true);
					
					string spriteName = string.Format("alice_skill{0:00}_1@2x", define._selected_skill[i]);
					m_btnDidselect_skill[i].GetComponentInChildren<UISprite>().spriteName = spriteName;
					
					break;
				}
			}
			
			define.Instance.set_collider(m_btnWillselect_skill[find].gameObject, false);
			NGUITools.SetActive(m_willselect_skill_disable[find].gameObject, true);
		}
	}
}
