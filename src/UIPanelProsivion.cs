/*
 * Popup whose OK button stores 1 under "isProvision" in PlayerPrefs, then closes through OnOut.
 */
using UnityEngine;

public class UIPanelProsivion : UIPanelBasic {

	[SerializeField]
	private GameObject m_btnOK;
	
	void Awake() {
		define.Instance.AddClickEventListener(m_btnOK, onClickOK);
	}

	// Use this for initialization
	void Start () {
	
	}

	void onClickOK(GameObject go) {
		PlayerPrefs.SetInt("isProvision", 1);
		OnOut();
	}
}
