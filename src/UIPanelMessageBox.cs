/*
 * Message panel: ShowMessage keeps the sender and attribute, sets the text, shows either OK alone
 * or Yes and No, and opens with OnIn. OK and Yes close it and send ResponseMessageBox with that
 * attribute; No only closes it. Awake hooks the three buttons, so they must already be set when it
 * runs.
 */
using UnityEngine;

public class UIPanelMessageBox : UIPanelBasic
{
	public enum ETYPE { OK, YesNo }

	[SerializeField]
	private UILabel		m_label;
	[SerializeField]
	private GameObject	m_btnOK;
	[SerializeField]
	private GameObject	m_btnYes;
	[SerializeField]
	private GameObject	m_btnNo;

	private GameObject	m_sender;
	private int			m_attribute;

	void Awake()
	{
		define.Instance.AddClickEventListener(m_btnOK, onClickYes);
		define.Instance.AddClickEventListener(m_btnYes, onClickYes);
		define.Instance.AddClickEventListener(m_btnNo, onClickNo);
	}

	public void ShowMessage(GameObject sender, string msg, ETYPE type, int attribute)
	{
		m_sender = sender;
		m_attribute = attribute;
		m_label.text = msg;
		m_btnOK.SetActive(type == ETYPE.OK);
		m_btnYes.SetActive(type == ETYPE.YesNo);
		m_btnNo.SetActive(type == ETYPE.YesNo);
		OnIn();
	}

	// OK and Yes answer the sender, or the scene's GameState object when there is none.
	void onClickYes(GameObject go)
	{
		OnOut();
		(m_sender != null ? m_sender : GameObject.FindWithTag("GameState")).SendMessage("ResponseMessageBox", m_attribute);
	}

	void onClickNo(GameObject go)
	{
		OnOut();
	}
}
