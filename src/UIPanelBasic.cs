/*
 * Base for UI panels. OnIn restarts the intro animation, and OnOut shrinks it to zero scale and
 * deactivates the panel. UpdateBackSpaceKey lets subclasses close on Escape or Q unless an active
 * message box exists.
 */
using UnityEngine;

public class UIPanelBasic : MonoBehaviour
{
	public Animation m_popupIntro;

	void Awake()
	{

	}

	void Start()
	{

	}

	public virtual void OnIn()
	{
		if( m_popupIntro != null )
		{
			m_popupIntro.Stop();
			m_popupIntro.Play();
		}
	}

	public virtual void OnOut()
	{
		if( m_popupIntro != null )
		{
			m_popupIntro.transform.localScale = new Vector3( 0.0f, 0.0f, 0.0f );
		}

		gameObject.SetActive( false );
	}

	protected bool isClickBackSpaceKey()
	{
		return Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.Q);
	}
	
	protected void UpdateBackSpaceKey()
	{
		if( isClickBackSpaceKey() )
		{
			UIPanelMessageBox msgBox = FindObjectOfType<UIPanelMessageBox>();
			if( msgBox == null || !msgBox.gameObject.activeSelf )
			{
				OnOut();
			}
		}
	}

	protected void playSound( int idnr )
	{
		GameRoom.GetRoom().playSound( idnr );
	}
}
