/*
 * Fills a grid with entries for other games from GameLogo._arrGameMoreInfos. Start raises a flag,
 * and the first Update clears it, hides the title's loading indicator and builds the entries once.
 * Each entry is a clone of the m_contents template, which is active only during cloning so the
 * clones start active. The exit button destroys the panel.
 */
using UnityEngine;

public class UIPanelMoreGame : UIPanelBasic
{
	public UIGrid m_grid;
	public UIPanelMoreGameContents m_contents;
	public GameObject m_BtnExit;

	private bool m_isLoaded;

	void Awake() {
		m_isLoaded = false;
		define.Instance.AddClickEventListener( m_BtnExit, onClickExit);
	}

	// Use this for initialization
	void Start () {
		m_isLoaded = true;
	}
	
	// Update is called once per frame
	void Update () {
		if(m_isLoaded) {
			m_isLoaded = false;
			GameTitle.GetTitle().m_Loading.SetActive(false);
			if(GameLogo._arrGameMoreInfos.Count > 0) {
				SetChildContents();
			}
		}
	}

	void SetChildContents() {
		m_contents.gameObject.SetActive(true);
		for(int idx = 0 ; idx < GameLogo._arrGameMoreInfos.Count ; idx++) {
			GameDefine.iGameMoreInfo info = GameLogo._arrGameMoreInfos[idx];

			GameObject clone = (GameObject)GameObject.Instantiate(m_contents.gameObject);
			// Zero position and unit scale undo any offset or scale from reparenting;
			// repositionNow then lets the grid lay the clones out.
			clone.transform.parent = m_grid.transform  ;
			clone.transform.localPosition = Vector3.zero;
			clone.transform.localScale = Vector3.one;
			UIPanelMoreGameContents contents = clone.GetComponent<UIPanelMoreGameContents>();
			if(contents != null) {
				contents.initialize( info.AppID, info.ImageURL , info.Title );
			}
		}
		m_contents.gameObject.SetActive(false);
		m_grid.repositionNow = true;
	}

	void onClickExit(GameObject go) {
		Destroy(this.gameObject);
	}
}
