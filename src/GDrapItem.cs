/*
 * A dropped pickup that advances through m_step. Step 0 waits for the idle clip's EndIdle event,
 * step 1 waits for the player to come within 60 units on x, and step 2 plays the take clip.
 * EndTake marks the item, and the next Update reports its kind to the GameState object and
 * deactivates it. Clip requests are stored in m_changestate and played from OnGUI.
 */
using UnityEngine;
using EasyMotion2D;

public class GDrapItem : GObject {

	int m_step = 0;
	GameObject 	m_player;
	float m_lifetimer;

	string  m_state;		
	string  m_changestate;
	// Use this for initialization
	void Awake ()
	{
		m_spriterender = GetComponent<EasyMotion2D.SpriteRenderer> ();
		m_anim = GetComponent<SpriteAnimation> ();
		m_runs = GameObject.FindWithTag ("GameState");
		m_player = GameObject.Find ("Player");
	}

	void Start()
	{
		m_anim.StopAll ();
		if (m_kind == 0)
		{
			set_anim ("Goldidle@2x");
		}
		else
		{
			set_anim ("Breadidle@2x");			
		}
	}

	void set_anim(string animname)
	{
		// A request for the clip that is already pending is ignored.
		if (m_changestate != null && m_changestate.Length > 0 && m_changestate.CompareTo(animname) == 0)
		{
			
			return;
		}
		
		m_changestate = animname;
	}

	void initialize() 
	{
		m_life = 0;
		// Emptying m_state makes OnGUI replay the pending clip even when Start requests the same
		// name again.
		m_state = string.Empty;
		m_anim.StopAll ();
		m_step = 0;
		m_lifetimer = 0.0f;
		Start ();
	}


	void EndIdle(SpriteAnimationEvent evt)
	{
		m_step = 1;
	}

	void EndTake(SpriteAnimationEvent evt)
	{
		m_life = -1;
	}

	// Update is called once per frame
	void Update ()
	{
		// Before EndIdle fires, neither pickup nor lifetime is checked.
		if (m_step == 0)
			return;

		if (m_life < 0)
		{
			m_runs.SendMessage ("taking_item", m_kind, SendMessageOptions.DontRequireReceiver);
			this.gameObject.SetActive (false);
			return;
		}

		float xx = Mathf.Abs (transform.position.x - m_player.transform.position.x);
		if (m_step == 1 && xx < 60)
		{
			m_step = 2;
			if (m_kind == 0)
			{
				set_anim ("Goldtake@2x");
				m_runs.SendMessage("play_wave", 36, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				set_anim ("Breadtake@2x");
				m_runs.SendMessage("play_wave", 37, SendMessageOptions.DontRequireReceiver);
			}
		}

		// The item deactivates after 10 seconds counted from EndIdle, even if it is never taken.
		m_lifetimer += Time.smoothDeltaTime;
		if (m_lifetimer > 10.0f)
		{
			this.gameObject.SetActive (false);
			return;
		}
	}

	 void OnGUI()
	{
		// Play runs only when the requested clip differs from the one last played.
		if (m_state == null || m_state.Length < 1 || m_state.CompareTo (m_changestate) != 0)
		{
			m_state = m_changestate;
			m_anim.Play (m_state);
		}
	}


}
