/*
 * Lists four head entries for upgrading. Start uses m_content as the first entry and clones it
 * three times under the same parent. Each entry is initialized with its index and wired to a click
 * handler, and then the grid is asked to lay them out. Clicking an entry opens UIPanelUpgrade for
 * it, and the buy-coin button opens the cash panel.
 */
using UnityEngine;

public class UIPanelHead : UIPanelBasic {
	[SerializeField] private GameObject m_content;
	[SerializeField] private UIGrid m_grid;
	[SerializeField] private GameObject m_btnExit;
	[SerializeField] private GameObject m_btnBuyCoin;

	/// <summary>
	/// Filled in Start; an entry stays null if its object has no UIPanelHeadContent.
	/// </summary>
	private UIPanelHeadContent[] m_child = new UIPanelHeadContent[4];
	
	private void Awake()
	{
		define.Instance.AddClickEventListener(m_btnExit, onClickExit);
		define.Instance.AddClickEventListener(m_btnBuyCoin, onClickBuyCoin);
	}

	private void Start() {
		for (int i=0; i<4; i++) {
			UIPanelHeadContent c = null;

			if (i == 0) {
				c = m_content.GetComponent<UIPanelHeadContent>();
			}
			else {
				GameObject go = GameObject.Instantiate(m_content) as GameObject;
				// Clones are named "Contents01" to "Contents03".
				go.name = "Contents" + i.ToString("D2");
				go.transform.parent = m_content.transform.parent;
				// Clone positions are reset here; the grid reposition at the end of Start places
				// them.
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one;

				c = go.GetComponent<UIPanelHeadContent>();
			}

			if (c != null) {
				c.Initialize(i);
				define.Instance.AddClickEventListener(c.gameObject, onClickContent);
			}

			m_child[i] = c;
		}

		m_grid.repositionNow = true;
	}

	public void Show() {
	}

	private void onClickExit(GameObject go) {
		playSound(0);
		OnOut();
	}

	private void onClickContent(GameObject go) {
		UIPanelHeadContent upi = go.GetComponent<UIPanelHeadContent>();

		if (upi != null) {
			playSound(0);

			UIPanelUpgrade pu = GameRoom.GetRoom().GetPanel<UIPanelUpgrade>("PanelUpgrade");
			// Passes the clicked entry itself, so the upgrade panel can read its name, portrait,
			// level and cost.
			pu.ShowHead(upi);
		}
	}

	private void onClickBuyCoin(GameObject go) {
		playSound(0);

		UIPanelCash pc = GameRoom.GetRoom().GetPanel<UIPanelCash>("PanelCash");
		pc.Show();
	}
}
