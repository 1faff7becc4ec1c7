/*
 * Popup that announces unlocked content: Show fills the picture and text, and OK plays a sound and
 * closes it through OnOut.
 */
using UnityEngine;

public class UIPanelNotifyOpen : UIPanelBasic {

	public UISprite m_notify_pic;
	public UILabel	m_notify_title;
	public UILabel m_notify_contents;
	public UILabel m_notify_unlocked;

	public GameObject m_BtnOK;

	void Awake() {
		define.Instance.AddClickEventListener( m_BtnOK, onClickOK);
	}

	// Use this for initialization
	void Start () {
	
	}

	void OnEnable() {
		transform.localScale = new Vector3(0.85f ,0.85f, 1.0f);
	}

	public void Show(string unlocked, string pic, string title , string contents) {
		m_notify_unlocked.text = unlocked;
		// Appends "@2x" to the given sprite name, so callers pass the base name.
		m_notify_pic.spriteName = pic+"@2x";
		m_notify_title.text = title;
		m_notify_contents.text = contents;
	}

	void onClickOK(GameObject go) {
		GameRoom.GetRoom().playSound(0);
		OnOut();
	}
}
