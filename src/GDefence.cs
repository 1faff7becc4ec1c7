/*
 * A defensive unit that, while idle, periodically scans objects tagged "Mob" for a living target
 * inside a horizontal distance band and then switches to an attack clip. set_anim only records the
 * requested state and clip, and Update applies the change with a crossfade. The clip's StartAttack
 * event fires the shot and its EndAttack event requests idle again. Type 0 faces its target and
 * sends an arrow. Type 1 only looks to its right and damages every mob near the target. initialize
 * picks the type, idle interval, range and attack value from level data.
 */
using UnityEngine;
using EasyMotion2D;

public class GDefence : GObject {
	int m_type;//0 tower   1 turrent

	
	enum DefenceState {
		BNone = 0,
		BIdle = 1,
		BMove = 2,
		BAttack = 3,
		BDamage = 4,
		BDied = 5
	};
	/// <summary>
	/// m_state is the state already shown and m_changestate the requested one; Awake makes them
	/// equal so nothing crossfades before a request.
	/// </summary>
	DefenceState  m_state = DefenceState.BIdle;
	DefenceState  m_changestate;
	string m_aniname;
	float  m_timer_idle;
	float  m_max_idletime;
	int    m_target_idx;
	int	   m_range = 300;
	int    m_minrange = 80;
	int    m_depth = 0;
	// Use this for initialization
	void Awake ()
	{
		m_spriterender = GetComponent<EasyMotion2D.SpriteRenderer> ();
		m_anim = GetComponent<SpriteAnimation> ();	
		m_changestate = m_state;			 
	}
	
	void Start ()
	{
		if (m_type == 1) {
			m_anim.StopAll ();
			m_anim.Play ("Cannonidle@2x");
		}
		
		// A negative x scale mirrors the sprite horizontally at half size.
		set_scale(-0.5f, 0.5f);
	}

	void set_depth(int depth)
	{
		m_depth = depth;
	}

	void set_scale(float x, float y)
	{
		Vector3 v = transform.localScale; v.Set (x, y, 1.0f);
		transform.localScale = v;
	}

	void initialize(int type)
	{	
		m_type = type;
		if (type == 0)
		{
			// Level index is clamped, so a level of 0 gives -1, which is read as entry 0.
			int lvidx = define.get_headLv(1)-1;
			if (lvidx < 0)
				lvidx = 0;

			m_max_idletime = 1.0f;
			m_atk = StaticData.HouseData.Instance.GetData[1].Point[lvidx].Int; 
		}
		else if (type == 1)
		{
			int lvidx = define.get_headLv(2)-1;
			if (lvidx < 0)
				lvidx = 0;

			m_max_idletime = 5.0f;
			m_range = 340;
			m_atk = StaticData.HouseData.Instance.GetData[2].Point[lvidx].Int; 
		}

	}

	void set_anim(DefenceState state, string anim)
	{
		// Repeating the pending state is ignored so the clip does not restart.
		if (state == m_changestate)
		{
			return;
		}

		// The guard skips pausing on the first request, when no clip name is stored yet.
		if (m_aniname != null && m_aniname.Length > 0)
			m_anim.Pause (m_aniname);

		m_changestate = state;
		m_aniname = anim;
	}

	int check_attack()
	{
		GameObject[] go = GameObject.FindGameObjectsWithTag ("Mob");
		foreach (GameObject g in go)
		{
			float xx = g.transform.position.x - transform.position.x;
			if (m_type == 1 && xx < 0)
				continue;

			// With range 300 and minrange 80, a mob at xx = -150 qualifies, while one at xx = 50
			// is too close and is skipped.
			if (Mathf.Abs(xx) <= m_range && Mathf.Abs(xx) > m_minrange)
			{
				GObject obj = g.GetComponent<GObject>();
				if (obj.m_chp > 0)
				{
					m_target_idx = obj.m_idnr;
					if (m_type == 0)
					{
						// Flips to face the target: xx < 0 gives scale 0.5, otherwise -0.5.
						set_scale(xx<0?0.5f:-0.5f, 0.5f);
						set_anim (DefenceState.BAttack, "Ambushattack@2x");
					}
					else
					{
						GameObject gs = GameObject.FindWithTag("GameState");
						if (gs != null)
							gs.SendMessage ("play_wave", 43, SendMessageOptions.DontRequireReceiver);

						set_anim (DefenceState.BAttack, "Cannon@2x");
					}
					// The first qualifying mob in the array becomes the target.
					return 1;
				}
			}
		}

		return 0;
	}

	// Update is called once per frame
	void Update ()
	{
		if (m_state != m_changestate) 
		{
			m_state = m_changestate;
			m_anim.CrossFade (m_aniname, 0.3f);
		}

		if (m_state == DefenceState.BIdle)
		{
			m_timer_idle += Time.smoothDeltaTime;
			// The timer only advances while idle. A miss sets it to one second below the limit, so
			// the next scan comes one second later, while a hit restarts the full interval.
			if (m_timer_idle >= m_max_idletime)
			{
				if (check_attack () > 0)
				{
					m_timer_idle = 0.0f;
				}
				else
				{
					m_timer_idle = m_max_idletime - 1.0f;
				}
			}
		}
		// Depth is reapplied every frame, but only when positive.
		if (m_depth > 0)
		{
			m_spriterender.depth = m_depth;
		}
	}

	 /// <summary>
	 /// Finds the target again by id when the animation event fires; if no mob matches, nothing is
	 /// spawned.
	 /// </summary>
	 void StartAttack(SpriteAnimationEvent evt)
	{
		GObject target = null;
		GameObject[] gos = GameObject.FindGameObjectsWithTag ("Mob");
		foreach (GameObject g in gos)
		{
			GEnemy obj = g.GetComponent<GEnemy>();
			if (obj.m_idnr == m_target_idx)
			{
				target = obj;
				break;
			}
		}
		
		if (target != null)
		{
			if (m_type == 0)
			{
				GameObject arrow = GameRuns.find_charobj ("prefabs/arrow00");
				define.Instance.setPosition (arrow.transform, transform.position.x, transform.position.y+32.0f, transform.position.z);
				arrow.SendMessage ("set_target", target, SendMessageOptions.DontRequireReceiver);
				arrow.SendMessage ("set_atkpoint", m_atk, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				Vector3 v1 = target.transform.position;
				Instantiate (Resources.Load("prefabs/cannonEF@2x"), v1, Quaternion.identity);
				// Every mob whose x lies within 40 of the target, the target included, takes
				// damage and has a 30% chance of the EF_BLOW flag. Blood is always spawned at the
				// target's position.
				foreach (GameObject g in gos)
				{
					GEnemy obj = g.GetComponent<GEnemy>();

					float xx = target.transform.position.x - g.transform.position.x;
					if (Mathf.Abs(xx) < 40)
					{
						g.SendMessage("set_damage", m_atk, SendMessageOptions.DontRequireReceiver);
						if (Random.Range(0, 100) < 30)
							obj.addFlag (GObject.EF_BLOW);

						Vector3 v = target.transform.position;
						GameObject blood = GameRuns.find_charobj("prefabs/blood00@2x");
						blood.transform.position = new Vector3(v.x, v.y+40, v.z);
						blood.transform.localScale = new Vector3(1.0f*define.rbd, 1.0f*define.rbd, 1.0f);
						blood.SendMessage ("initialize", false, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
			

		}
	}
	
	/// <summary>
	/// Called at the end of the attack clip to request the idle clip for this type.
	/// </summary>
	void EndAttack(SpriteAnimationEvent evt)
	{
		if (m_type == 0)
			set_anim (DefenceState.BIdle, "Ambushidle@2x");
		else
			set_anim (DefenceState.BIdle, "Cannonidle@2x");
	}
	
}
