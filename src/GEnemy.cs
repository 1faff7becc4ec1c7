/*
 * Drives one battlefield unit, either a monster (m_type 0) walking left or an allied unit (m_type
 * 1) walking right, through idle, move, attack, damage and death. create_enemy or create_army sets
 * the side and resets the unit through initialize. Update then moves it, runs its timers, applies
 * pending heal or damage, and periodically calls check_attack, which scans tagged objects into
 * m_hits and queues an animation through set_anim. OnGUI plays the queued animation and drives the
 * health gauge. SpriteAnimation events StartAttack, EndAttack, EndDown and EndDamage deliver hits
 * and return the unit to idle, while incoming damage arrives through set_damage messages and is
 * applied on the next Update by calc_hppoint.
 */
using UnityEngine;
using System.Collections;
using EasyMotion2D;
using SpriteRenderer = EasyMotion2D.SpriteRenderer;

public class GEnemy : GObject
{
    /// <summary>
    /// Global switch read by Update; while it is false, every GEnemy skips its Update.
    /// </summary>
    public	static bool		m_enabled	= true;
	/// <summary>
	/// Global switch; when it is false, calc_hppoint still rolls drops on death but spawns none.
	/// </summary>
	public	static bool		m_drapitem	= true;

	/// <summary>
	/// 0 for monsters and 1 for allied units. It selects the M or A animation prefix, the walking
	/// direction and which tag counts as a target.
	/// </summary>
	private	int				m_type;
	/// <summary>
	/// Vertical offset, scaled by 0.55 in Update, that places the health gauge above the unit.
	/// </summary>
	public	float			m_healthpos;
	/// <summary>
	/// Horizontal reach used for target scans, for healing, and for attacking the home point at
	/// home_pos.
	/// </summary>
	public		float		m_range		= 65.0f;
	private	enum EnemyState
	{
		BNone		= 0,
		BIdle,
		BMove,
		BAttack,
		BDamage,
		BDied,
		BVictory
	}
	/// <summary>
	/// State requested by set_anim and not yet played; m_state only catches up when OnGUI plays
	/// m_aniname, so checks that must respect a queued change read this field.
	/// </summary>
	private EnemyState	m_changestate;
	private EnemyState	m_state					= EnemyState.BIdle;
	private	string		m_aniname;
	private	float		m_timer_idle		= 0.0f;
	private	float		m_killtimer			= 0.0f;
	private	float		m_timer_move		= 0.0f;
	private	float		m_timer_down		= 0.0f;
	/// <summary>
	/// RGB captured in Awake and restored in Update when the red hit tint from calc_hppoint
	/// expires.
	/// </summary>
	private	float[]		m_origincolor		= new float[3];
	private	GameObject	m_shadow;
	private	SpriteRenderer	m_shadowrender;
	/// <summary>
	/// Holds the targets chosen by the last check_attack; StartAttack damages or heals each entry.
	/// </summary>
	private	ArrayList	m_hits				= new ArrayList();
	private	GameObject	m_healthBar;
	/// <summary>
	/// X coordinate of the home point; monsters within m_range of it attack it.
	/// </summary>
	private	float		home_pos			= 80;

    // Use this for initialization
	void Awake ()
	{
		// Caches the components and the GameState-tagged object used for sounds and for the
		// die_actor and set_damage_home messages; the colour is saved before any tint can change
		// it.
		m_spriterender		= gameObject.GetComponent<SpriteRenderer>();
		m_anim				= gameObject.GetComponent<SpriteAnimation>();
		m_runs				= GameObject.FindWithTag("GameState");
		m_origincolor[0]	= m_spriterender.color.r;
		m_origincolor[1]	= m_spriterender.color.g;
		m_origincolor[2]	= m_spriterender.color.b;
	}

    // Use this for initialization
	void Start ()
	{
		// m_type still holds its default 0 unless create_army has already run, and 0 selects the
		// monster move animation and gauge prefab.
		if(m_type == 0)
		{
			set_anim(EnemyState.BMove, string.Format("M{0:00}move", m_kind));
			m_healthBar = Instantiate(Resources.Load("prefabs/HPGageB")) as GameObject;
		}
		else
		{
			set_anim(EnemyState.BMove, string.Format("A{0:00}move", m_kind));
			m_healthBar = Instantiate(Resources.Load("prefabs/HPGageA")) as GameObject;
		}
		SpriteRenderer sr = m_healthBar.GetComponent<SpriteRenderer>();
		sr.depth = 10;
		// The gauge stays hidden until damage or healing starts m_hpgage_timer.
		m_healthBar.SetActive(false);
	}

    // Use this for cleanup
    void OnDestroy()
    {
        // The shadow is a separately instantiated object with no parent, so it has to be destroyed
        // here explicitly.
        if(m_shadow != null)
        {
            DestroyImmediate(m_shadow.gameObject);
            m_shadow = null;
        }
        m_origincolor = null;
    }

	private void	set_anim_justly(EnemyState state, string anim)
	{
		if(GameRuns.m_no4Enable > 0)
		{
			if((m_type == 1)&& (m_kind == 0))
				anim += "_1";
		}
		m_changestate	= m_state	= state;
		m_aniname		= anim;
		m_anim.CrossFade(m_aniname);
	}

	/// <summary>
	/// Only queues the animation by recording the state and name; OnGUI plays it later. A request
	/// for the state already queued is ignored even when the name differs.
	/// </summary>
	private void	set_anim(EnemyState state, string anim)
	{
		if(state == m_changestate)
		{
			return;
		}
		
		// Army kind 0 uses an alternate set while GameRuns.m_no4Enable is positive, so A00move
		// becomes A00move_1@2x.
		if(GameRuns.m_no4Enable > 0)
		{
			if((m_type == 1)&& (m_kind == 0))
				anim += "_1";
		}
		anim	+= "@2x";
		m_changestate	= state;
		m_aniname		= anim;
	}

	public	void	initialize()
	{
		// The shadow is created once; when the unit is initialized again it is only moved back
		// under the unit and reactivated.
		if(m_shadow == null)
		{
			m_shadow = (GameObject)Instantiate(GPlayer.m_obj_shadow, gameObject.transform.position, Quaternion.identity);
			m_shadowrender	= m_shadow.GetComponent<SpriteRenderer>();
			float s = 0.35f;
			m_shadow.transform.localScale = new Vector3(s,s,s);
		}
		else
		{
			Vector3 v = m_shadow.transform.position;
			v.Set(gameObject.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z);
			m_shadow.SetActive(true);
			m_shadow.transform.position	= v;
		}

		if(m_spriterender != null)
		{
			// Restores the opacity that the death fade in Update and EndDown drove to zero.
			m_spriterender.color.a	= 1.0f;
			m_shadowrender.color.a	= 1.0f;
		}
		m_life			= 0;	// 0 is create
		// Clearing all timers keeps a reused unit from inheriting a pending kill, down or scan
		// countdown.
		m_timer_idle	= m_killtimer
						= m_timer_move
						= m_timer_down		= 0.0f;
		if(m_healthBar != null)
		{
			GProgressBar progress= m_healthBar.GetComponent<GProgressBar>();
			progress.ResetToStart();
			m_healthBar.SetActive(false);
		}
	}

	public	void	create_enemy(int kind, int idx, Vector2 pos)
	{
		m_kind					= kind;
		m_idnr					= idx;
		m_type					= 0;
		// z works out to pos.y - 727, so y 900 gives z 173. Update copies z into sprite depth,
		// which makes draw order follow y.
		gameObject.transform.position	= new Vector3(pos.x, pos.y, 250 - (977 - pos.y));
		// Positive x scale goes with a leftward velocity; create_army mirrors both.
		gameObject.transform.localScale	= new Vector3(0.5f, 0.5f, 1);
		initialize();
		m_velocity.x			= -1;
		m_velocity.y			= 0;
		if(m_anim != null)
		{
			set_anim(EnemyState.BIdle, string.Format("M{0:00}idle", m_kind));
		}

		int snd = 0;
		if(snd > 0)
		{
			if(m_kind == 8)
				snd	= 32;
			else if(m_kind == 9)
				snd	= 33;
			else if(m_kind == 10)
				snd	= 34;
			play_wave(snd);
		}
	}

	public	void	create_army(int kind, int idx, Vector2 pos)
	{
		m_kind					= kind;
		m_idnr					= idx;
		m_type					= 1;
		gameObject.transform.position	= new Vector3(pos.x, pos.y, 250 - (977 - pos.y));
		gameObject.transform.localScale	= new Vector3(-0.5f, 0.5f, 1);
		initialize();
		m_velocity.x			= 1;
		m_velocity.y			= 0;
		if(m_anim != null)
		{
			set_anim(EnemyState.BIdle, string.Format("A{0:00}idle", m_kind));
		}
		// Random.Range with ints excludes 100, so sound 7 plays for 70 of the 100 possible rolls
		// and sound 8 for the rest.
		play_wave(Random.Range(0, 100) < 70 ? 7 : 8);
	}

	/// <summary>
	/// Coroutine for a living unit. It queues idle, waits a random 0 to 2 seconds, then queues
	/// victory when Random.Range(0,100) exceeds 30, which is 69 of the 100 values. Kind 4 never
	/// plays victory.
	/// </summary>
	private	IEnumerator set_victory()
	{
		if(m_chp > 0)
		{
			set_anim(EnemyState.BIdle, string.Format("A{0:00}idle", m_kind));
			yield return new WaitForSeconds(Random.Range(0.0f, 2.0f));
			if  ( Random.Range(0, 100) > 30 && (m_kind != 4) )
			{
				set_anim(EnemyState.BVictory, string.Format("A{0:00}victory", m_kind));
			}
		}
	}

	/// <summary>
	/// Looks for targets to the left, fills m_hits, and queues attack, move or idle. When no unit
	/// target is found, it falls back to checking the distance to the home point.
	/// </summary>
	private	void	check_attack_enemy()
	{
		m_hits.Clear();
		Vector3 pos = gameObject.transform.position;
		if(m_kind == 5)
		{
			float		dist	= 0.0f;
			GObject	target	= null;
			// Kind 5 heals its own side. This first pass picks the living Mob farthest to the
			// left, and that distance decides between healing, moving and idling.
			GameObject[] results = GameObject.FindGameObjectsWithTag("Mob");
			foreach(GameObject obj in results)
			{
				float diff = obj.transform.position.x - pos.x;
				if(diff < 0 && Mathf.Abs(diff) > dist)
				{
					GObject s = obj.GetComponent<GObject>();
					if(s.m_chp <= 0)
						continue;
					dist	= Mathf.Abs(diff);
					target	= s;
				}
			}

			if(target != null)
			{
				if(dist <= m_range)
				{
					// The second pass swaps in the living Mob within m_range on either side with
					// the lowest chp/mhp ratio; for example, 30/100 (0.3) beats 50/80 (0.625).
					GObject	o	= target;
					foreach(GameObject obj in results)
					{
						float diff = obj.transform.position.x - pos.x;
						if( Mathf.Abs(diff) < m_range )
						{
							GObject s = obj.GetComponent<GObject>();
							if(s.m_chp <= 0)
								continue;
							
							if( (float)s.m_chp / (float)s.m_mhp < (float)o.m_chp / (float)o.m_mhp)
								o	= s;
						}
					}
					m_hits.Add(o);
					if(m_hits.Count > 0)
					{
						set_anim(EnemyState.BAttack, string.Format("M{0:00}attack", m_kind));
						return;
					}
				}
				else
				{
					set_anim(EnemyState.BMove, string.Format("M{0:00}move", m_kind));
					return;
				}
			}
			else
			{
				set_anim(EnemyState.BIdle, string.Format("M{0:00}idle", m_kind));
				return;
			}
		}
		else if(m_kind == 12)
		{
			// Kind 12 never attacks units. A living Army unit in range to the left makes it idle;
			// otherwise the home check below gives idle near home and move elsewhere.
			GameObject[] results = GameObject.FindGameObjectsWithTag("Army");
			foreach(GameObject obj in results)
			{
				float diff = obj.transform.position.x - pos.x;
				GObject s = obj.GetComponent<GObject>();
				if(diff < 0 && Mathf.Abs(diff) < m_range && s.m_chp > 0)
				{
					set_anim(EnemyState.BIdle, string.Format("M{0:00}idle", m_kind));
					return;
				}
			}
		}
		else
		{
			if(m_kind == 2 || m_kind == 3)
			{
				// Kinds 2 and 3 find the nearest living Army unit to the left within range. Kind 2
				// then hits every living Army unit within 25 of it in x, and kind 3 hits only that
				// one.
				float dist	= 100000;
				GameObject	closest	= null;
				GameObject[] results = GameObject.FindGameObjectsWithTag("Army");
				foreach(GameObject obj in results)
				{
					float diff = obj.transform.position.x - pos.x;
					GObject s = obj.GetComponent<GObject>();
					if( (diff < 0)&& (Mathf.Abs(diff) < m_range) && (Mathf.Abs(diff) < dist)&& (s.m_chp > 0))
					{
						closest	= obj;
						dist	= Mathf.Abs(diff);
					}
				}
				if(closest != null)
				{
					if(m_kind == 2)
					{
						foreach(GameObject obj in results)
						{
							GObject o = obj.GetComponent<GObject>();
							float dist2 = obj.transform.position.x - closest.transform.position.x;
							if(Mathf.Abs(dist2) < 25 && (o.m_chp > 0))
							{
								m_hits.Add(o);
							}
						}
					}
					else
					{
						m_hits.Add(closest.GetComponent<GObject>());
					}
				}
			}
			else
			{
				// The remaining kinds hit every living Army unit to the left within range.
				GameObject[] results = GameObject.FindGameObjectsWithTag("Army");
				foreach(GameObject obj in results)
				{
					float diff = obj.transform.position.x - pos.x;
					GObject s = obj.GetComponent<GObject>();
					if(diff < 0 && Mathf.Abs(diff) < m_range && s.m_chp > 0)
					{
						m_hits.Add(s);
					}
				}
			}
			if(m_hits.Count > 0)
			{
				set_anim(EnemyState.BAttack, string.Format("M{0:00}attack", m_kind));
				return;
			}
		}
		// With home_pos 80 and m_range 65, a unit at x 140 is 60 away and attacks the home point,
		// while one at x 150 keeps moving.
		float diff2 = home_pos - pos.x;
		if(Mathf.Abs(diff2) < m_range)
		{
			if(m_kind == 12)
			{
				set_anim(EnemyState.BIdle, string.Format("M{0:00}idle", m_kind));
			}
			else
			{
				set_anim(EnemyState.BAttack, string.Format("M{0:00}attack", m_kind));
			}
		}
		else
		{
			set_anim(EnemyState.BMove, string.Format("M{0:00}move", m_kind));
		}
	}
	/// <summary>
	/// Mirror of check_attack_enemy for allied units. Targets lie to the right, the healer looks
	/// among Army objects, and with no target the unit queues move instead of checking a home
	/// point.
	/// </summary>
	private	void	check_attack_army()
	{
		m_hits.Clear();
		Vector3 pos = gameObject.transform.position;
		if(m_kind == 6)
		{
			float		dist	= 0.0f;
			GObject	target	= null;
			// Kind 6 heals. The farthest living Army unit to the right, if it is within m_range,
			// is replaced by the lowest chp/mhp ratio found in the second pass.
			GameObject[] results = GameObject.FindGameObjectsWithTag("Army");
			foreach(GameObject obj in results)
			{
				float diff = obj.transform.position.x - pos.x;
				if(diff > 0 && diff > dist)
				{
					GObject s = obj.GetComponent<GObject>();
					if(s.m_chp <= 0)
						continue;
					dist	= diff;
					target	= s;
				}
			}

			if(target != null)
			{
				if(dist <= m_range)
				{
					GObject	o	= target;
					foreach(GameObject obj in results)
					{
						float diff = obj.transform.position.x - pos.x;
						if(diff < m_range)
						{
							GObject s = obj.GetComponent<GObject>();
							if(s.m_chp <= 0)
								continue;
							
							if( (float)s.m_chp / (float)s.m_mhp < (float)o.m_chp / (float)o.m_mhp)
								o	= s;
						}
					}
					m_hits.Add(o);
					if(m_hits.Count > 0)
					{
						set_anim(EnemyState.BAttack, string.Format("A{0:00}attack", m_kind));
						return;
					}
				}
				else
				{
					set_anim(EnemyState.BMove, string.Format("A{0:00}move", m_kind));
					return;
				}
			}
			else
			{
				set_anim(EnemyState.BIdle, string.Format("A{0:00}idle", m_kind));
				return;
			}
		}
		else if(m_kind == 4)	// 4번의 적만난 추후 가만히 있어요
		{
			// Only the first Army object found decides, since both branches return. With no Army
			// objects the loop is skipped and the final move request applies.
			GameObject[] results = GameObject.FindGameObjectsWithTag("Army");	// 우리편 찾으면
			foreach(GameObject obj in results)
			{
				float diff = obj.transform.position.x - gameObject.transform.position.x;	// 우리편의 위치가
				if (diff > 0 && diff > 80)	// 우리 위치에서 80보다 크면 move
				{
					if(m_state != EnemyState.BMove)
						set_anim(EnemyState.BMove, string.Format("A{0:00}move", m_kind));
					return;
				}
				m_timer_idle	= 0;	// idle로 가라
				set_anim(EnemyState.BIdle, string.Format("A{0:00}idle", m_kind));
				return;
			}
		}
		else
		{
			if(m_kind == 2 || m_kind == 3)
			{
				float dist	= 100000;
				GameObject	closest	= null;
				GameObject[] results = GameObject.FindGameObjectsWithTag("Mob");
				foreach(GameObject obj in results)
				{
					GObject s = obj.GetComponent<GObject>();
					float diff = obj.transform.position.x - pos.x;
					if((diff > 0) && (diff <= m_range) && (s.m_chp > 0) && (diff < dist))
					{
						dist	= diff;
						closest	= obj;
					}
				}
				if(closest != null)
				{
					// Kind 2 hits every living Mob within 25 inclusive in x of the nearest one;
					// kind 3 hits only that nearest Mob.
					if(m_kind == 3)	// 궁수는 가장 가까운 적 하나만
					{
						m_hits.Add(closest.GetComponent<GObject>());
					}
					else
					{
						foreach(GameObject obj in results)
						{
							GObject o = obj.GetComponent<GObject>();
							float dist2 = obj.transform.position.x - closest.transform.position.x;
							if(Mathf.Abs(dist2) <= 25 && (o.m_chp > 0))
							{
								m_hits.Add(o);
							}
						}
					}
				}
			}
			else // 기본 및 탱커의 공격, 스턴 
			{
				GameObject[] results = GameObject.FindGameObjectsWithTag("Mob");
				foreach(GameObject obj in results)
				{
					GObject s = obj.GetComponent<GObject>();
					float diff = obj.transform.position.x - pos.x;
					if(diff > 0 && diff <= m_range && s.m_chp > 0)
					{
						m_hits.Add(s);
					}
				}
			}
			if(m_hits.Count > 0)
			{
				set_anim(EnemyState.BAttack, string.Format("A{0:00}attack", m_kind));
				return;
			}
		}
		// Reached when there are no hits, so an allied unit with nothing in range keeps walking
		// right.
		set_anim(EnemyState.BMove, string.Format("A{0:00}move", m_kind));
	}

	private	void	check_attack()
	{
		// Skips units whose queued state is damage, death or victory, and units with no HP.
		// Reading m_changestate means a damage or death that is queued but not yet played is still
		// respected.
		if(m_changestate < EnemyState.BDamage && m_chp > 0)
		{
			if(m_type == 0)
				check_attack_enemy();
			else
				check_attack_army();
		}
	}

	void	OnGUI()
	{
		// This is the only place the queued state becomes m_state and its animation actually
		// plays.
		if(m_state != m_changestate)
		{
			m_state	= m_changestate;
			m_anim.Play(m_aniname);
		}
		// At or past BPause, or while m_offwith is set, the health bar timer stops counting
		// down.
		if(GameRuns.m_state >= GameRuns.GameState.BPause || GameRuns.m_offwith != null)
		{
			return;
		}

		// set_damage and healing set the timer to 2.5. While it runs, the gauge shows for living
		// units and tracks chp/mhp, so 45/60 shows 0.75. The gauge hides when the timer reaches
		// zero.
		if(m_hpgage_timer > 0.0f)
		{
			m_hpgage_timer	-= Time.smoothDeltaTime;
			if(m_hpgage_timer <= 0.0f)
			{
				m_hpgage_timer	= 0.0f;
				if(m_healthBar.activeSelf)
				{
					m_healthBar.SetActive(false);
				}
			}
			else
			{
				if(m_chp > 0)
				{
					if(!m_healthBar.activeSelf)
					{
						m_healthBar.SetActive(true);
					}
				}
			}
			GProgressBar progress= m_healthBar.GetComponent<GProgressBar>();
			progress.Progress = (float)m_chp / (float)m_mhp;
		}
	}

	void Update ()
	{
		// Update stops only strictly past BPause, while OnGUI already stops at BPause.
		if(GameRuns.m_state > GameRuns.GameState.BPause || m_enabled == false)
			return;

		// Hits and heals queued by set_damage and add_hp are applied here once per frame. A later
		// hit queued before this runs replaces an earlier one rather than adding to it.
		if( m_hitpoint > 0)
		{
			calc_hppoint(m_hitpoint);
			m_hitpoint		= 0;
		}

		if(m_healpoint > 0)
		{
			m_chp			+= m_healpoint;
			// Healing is clamped to the maximum; chp 90 with mhp 100 and a heal of 20 gives 100.
			if(m_chp > m_mhp)
			{
				m_chp	= m_mhp;
			}
			m_hpgage_timer	= 2.5f;
			m_healpoint	= 0;
		}

		switch(m_state)
		{
		case	EnemyState.BIdle:
				m_timer_idle	+= Time.smoothDeltaTime;
				if(m_timer_idle >= 1.0f)	// 해석= 1초 미만일동안은 속행하라.
				{
					m_timer_idle	= 0.0f;	// 1초 경과
					check_attack();		//	아이들상태의 에너미는 체크어택 상태를 점검한다.목표가 없으면 아이들을 지속
				}
				break;
		case	EnemyState.BMove:
				Vector3	pos = gameObject.transform.position;
				// Monsters stop advancing left of x 100 and army units right of x 1800, but they
				// still clamp to the landscape edge and keep re-scanning for targets.
				if(m_type == 0 && pos.x < 100)	{}
				else if(m_type == 1 && pos.x > 1800) {}
				else
				{
				pos.x	+= m_velocity.x * m_speed * Time.smoothDeltaTime;	// 여기가 위치 X조정해서 위치가 변하는 레인지다.
				}
				
				// Both sides stay short of the scaled landscape width, monsters by 30 and army
				// units by 70.
				float	gap	= (m_type == 0) ? 30 : 70;
				if(pos.x> GPlayer.m_landscapewidth * GPlayer.m_landscape_ratio - gap)
				{
					pos.x	= GPlayer.m_landscapewidth * GPlayer.m_landscape_ratio - gap;
				}
				gameObject.transform.position = pos;
				// The shadow has no parent, so it is moved by hand to follow the unit.
				m_shadow.transform.position	= pos;
				m_timer_move	+= Time.smoothDeltaTime;
				// Moving units re-scan for targets every 0.3 seconds; idle units re-scan every 1
				// second.
				if(m_timer_move > 0.3f)
				{
					m_timer_move	= 0.0f;
					check_attack();
				}
				break;
		case	EnemyState.BAttack:
				break;	// 공격은 무시한다. SpriteAnimation에서 처리하고 있어서 여기서는 아무것도 안한다.
		case	EnemyState.BDamage:
				{
					Vector3 pos2 = gameObject.transform.position;
					// Knock-back moves the unit against its velocity until EndDamage. A monster
					// with velocity -1, speed 20 and a 0.05 second frame moves 1 unit right.
					pos2.x -= m_velocity.x * m_speed * Time.smoothDeltaTime;
					pos2.y -= m_velocity.y * m_speed * Time.smoothDeltaTime;
					gameObject.transform.position = pos2;
					m_shadow.transform.position = pos2;
				}
				break;
		// m_timer_down is set by EndDown for a unit that still has HP after a knockdown; when it
		// runs out, the unit returns to idle after 2 seconds.
		case	EnemyState.BDied:
				// down
				if(m_timer_down > 0.0f)
				{
					m_timer_down	-= Time.smoothDeltaTime;
					if(m_timer_down <= 0.0f)
					{
						m_timer_down	= 0.0f;
						if(m_type == 0)
							set_anim(EnemyState.BIdle, string.Format("M{0:00}idle", m_kind));
						else
							set_anim(EnemyState.BIdle, string.Format("A{0:00}idle", m_kind));
					}
				}
				else if(m_killtimer > 0.0f) // loss  죽는 모션에서 사라짐처리
				{
					// Counts down from EndDown's 2 seconds. At zero the unit is marked m_life -1,
					// monsters send die_actor, and the block at the end of Update hides the unit.
					m_killtimer	-= Time.smoothDeltaTime;
					if(m_killtimer <= 0.0f)
					{
						m_killtimer	= 0.0f;
						m_life		= -1;
						if(m_type == 0)
						{
							m_runs.SendMessage("die_actor", this, SendMessageOptions.DontRequireReceiver);
						}
					}
					// Lerp clamps t to 0..1, so alpha stays at 2 for the first second and then
					// falls as twice the remaining time; with 0.25 left, alpha is 0.5.
					m_spriterender.color.a = Mathf.Lerp(0.0f, 2.0f, m_killtimer);
				}
				break;
		}

		// Ends the 0.1 second red hit tint by restoring the colour saved in Awake. Units at zero
		// HP keep their tint.
		if(m_chp > 0 && m_damagetimer > 0.0f)
		{
			m_damagetimer	-= Time.smoothDeltaTime;
			if(m_damagetimer <= 0.0f)
			{
				m_damagetimer	= 0.0f;
				m_spriterender.color.r = m_origincolor[0];
				m_spriterender.color.g = m_origincolor[1];
				m_spriterender.color.b = m_origincolor[2];
			}
		}
		// Depth comes from the z set at spawn, and the shadow's depth is one more than the body's.
		m_spriterender.depth = (int)gameObject.transform.position.z;
		m_shadowrender.depth = m_spriterender.depth + 1;
		define.Instance.setPosition( m_healthBar.transform, gameObject.transform.position.x,
													gameObject.transform.position.y + this.m_healthpos*0.55f,
													gameObject.transform.position.z);

		// m_life -1 hides the unit, its shadow and its gauge; initialize sets m_life back to 0
		// when the unit is reused.
		if(m_life == -1)
		{
			gameObject.SetActive(false);
			m_shadow.gameObject.SetActive(false);
			m_healthBar.SetActive(false);
		}
	}

	// add HP _____회복

	public override	void	add_hp(int hp)
	{
		// Overrides the base version to refuse healing once HP is gone or a death, knockdown or
		// victory state is queued.
		if(m_chp > 0 && m_changestate < EnemyState.BDied)	// 유닛이 살아있는 상태면 회복시켜준다.
		{
			m_healpoint	= hp;
		}
	}

	private	void	calc_hppoint(int p)
	{
		// Ignores hits below 1, dead units and units already down. The hit sound plays only when
		// no tint from a previous hit is still running.
		if(p < 1 || m_chp <= 0 || m_changestate >= EnemyState.BDied)
		{
			return;
		}
		
		if(m_damagetimer == 0.0f)
		{
			play_wave(49);
		}
		m_damagestandtimer	= 0.3f;
		// 데미지 무기 속성에 따른 상태 바뀜
		if ((m_flag & EF_BLOW) != 0) // 이펙트에 따른 상태 처리
		{
			// Each hit consumes at most one effect flag, checked in the order blow, blow-percent,
			// knockdown. Blow always staggers when m_blowed is at least 20; blow-percent staggers
			// with an m_blowed percent chance, so 30 wins on 30 of 100 rolls.
			popFlag(EF_BLOW);
			if(m_blowed >= 20)
			{
				set_anim	(	EnemyState.BDamage, 
								string.Format ((m_type == 0) ? "M{0:00}damage" : "A{0:00}damage" ,m_kind)
							);
			}
		}
		else if((m_flag & EF_BLOWPER) != 0)	// blawper이펙트일 때 
		{
			popFlag(EF_BLOWPER);
			if(Random.Range(0, 100) < m_blowed)
			{
				set_anim(EnemyState.BDamage, string.Format((m_type == 0) ? "M{0:00}damage" : "A{0:00}damage", m_kind));
			}
		}
		else if((m_flag & EF_KNOCKDOWN) != 0)	// knockdown이펙트일 때  	
		{
			popFlag(EF_KNOCKDOWN);
				// Knockdown queues the die animation without removing HP. If chp is still positive
				// afterwards, EndDown starts the 2 second down timer instead of the kill timer.
				set_anim(EnemyState.BDied, string.Format((m_type == 0) ? "M{0:00}die" : "A{0:00}die", m_kind));
			// knockdown이펙트는 적 유닛 사망 처리된다. 
		}
		m_chp	-= p;	// 몬스터 채력이다	// 체력 자리
		if(m_chp > 0)
		{
			// The red tint lasts 0.1 seconds and is cleared in Update.
			m_spriterender.color.r = 1.0f;
			m_spriterender.color.g = 0.2f;
			m_spriterender.color.b = 0.2f;
			m_damagetimer	= 0.1f;
		}

		if(m_chp <= 0)
		{
			m_chp	= 0;
			if(m_type == 0)
			{
				set_anim(EnemyState.BDied, string.Format("M{0:00}die", m_kind));
			}
			else
			{
				set_anim(EnemyState.BDied, string.Format("A{0:00}die", m_kind));
			}
			
			m_healthBar.SetActive(false);
			
			// m_kind indexes these tables, so it must lie in 0..15 for monsters and 0..9 for army
			// units.
			play_wave( (m_type == 0) ? new int[]{24,24,25,25,26,20,27,26,28,29,30,31,27,0,26,27}[m_kind] :
						              new int[]{16,17,18,16,19,17,20,21,18,22}[m_kind]);

			if(m_type == 0)
			{
				// Only monsters drop items. Kinds 4, 5, 7 and 12 drop 2, kind 6 drops 3, kinds 8
				// to 11 drop 6, and every other kind drops 1.
				int drap = 1;
				if(m_kind == 4 || m_kind == 5 || m_kind == 7 || m_kind == 12)
					drap	= 2;
				else if(m_kind == 6)
					drap	= 3;
				else if(m_kind == 8 || m_kind == 9 || m_kind == 10 || m_kind == 11)
					drap	= 6;

				for(int i = 0; i < drap; i++)
				{
				string	itemName	= string.Empty;
				int		itemroll		= Random.Range(0, 100);	// 70% 확률로 coin, 20% 확률로 식사, 나머지는 빈값
				if(itemroll < 70)
				{
					itemName	= "prefabs/dropitem_coin@2x";
				}
				else if(itemroll < 90)
				{
					itemName	= "prefabs/dropitem_bread@2x";
				}
				
				// An empty name is the 10 percent no-drop roll. The x offset is 0..49 in either
				// direction, so mov 30 with dir 70 places the item 30 units to the left.
				if(itemName.Length > 1 && m_drapitem)
				{
					int mov	= Random.Range(0, 50);
					int dir	= Random.Range(0, 100);
					mov		*= (dir < 50) ? 1 : -1;
					
					GameObject drapitem_obj = GameRuns.find_charobj(itemName);
					drapitem_obj.transform.position = new Vector3(gameObject.transform.position.x + mov, gameObject.transform.position.y, gameObject.transform.position.z);
					drapitem_obj.SendMessage("initialize", SendMessageOptions.DontRequireReceiver);
				}
				}
			}
		}
	}

	/// <summary>
	/// Receives the set_damage message sent by attackers and only queues the hit for Update, also
	/// showing the gauge. It is ignored while the played state is damage, death or victory, or when
	/// the unit has no HP.
	/// </summary>
	private	void	set_damage(int hitpoint)
	{
		if(m_state >= EnemyState.BDamage || m_chp <= 0)
		{
			return;
		}

		if((m_type == 1)&& (GameRuns.m_no4Enable > 0)&& (m_kind == 0))
		{
			// Army kind 0 with m_no4Enable takes two thirds of a hit and kind 12 monsters take a
			// third, so 10 becomes 6 and 3. The floor of 1 keeps every hit counting.
			hitpoint	= (int)(hitpoint / 1.5f);
		}
		else if(m_type == 0 && m_kind == 12)	// LICH
		{
			hitpoint	/= 3;
		}

		if(hitpoint < 1)
		{
			hitpoint	= 1;
		}

		m_hitpoint	= hitpoint;
		m_hpgage_timer = 2.5f;
	}

	/// <summary>
	/// Replaces the x and y scale and resets z to 1; a negative x mirrors the sprite, as
	/// create_army does.
	/// </summary>
	public	void	set_scale(float x, float y)
	{
		Vector3 scale = gameObject.transform.localScale;
		scale.Set(x,y,1);
		gameObject.transform.localScale = scale;
	}
	private	void play_wave(int idx)
	{
		// A sound plays only when the cached GameState object's name contains GameRuns and it
		// carries a GameRuns component; otherwise the request is dropped.
		if(m_runs.name.Contains("GameRuns"))
		{
			GameRuns gr = m_runs.GetComponent<GameRuns>();
			if(gr != null)
			{
				gr.play_wave(idx);
			}
		}
	}

	// event handler.......
	void	StartAttack(SpriteAnimationEvent evt)
	{
		// Animation event that delivers the attack to the targets stored in m_hits by the last
		// check_attack.
		if(m_type == 0)
		{
			if(m_kind == 5)
			{
				// The monster healer gives m_atk as healing, plus a healing effect, to each stored
				// target that is still alive and within range to its left.
				foreach(GObject  obj in m_hits)
				{
					float range = obj.transform.position.x - gameObject.transform.position.x;
					if(range <= 0 && Mathf.Abs(range) <= m_range)
					{
						GObject s = obj.GetComponent<GObject>();
						if(s.m_chp > 0)
						{
							s.add_hp(m_atk);
							GameObject healingBall = GameRuns.find_charobj("prefabs/healing@2x");
							healingBall.transform.position	= s.gameObject.transform.position;
							healingBall.SendMessage("initialize", false, SendMessageOptions.DontRequireReceiver);
						}
					}
				}
			}
			else
			{
				foreach(GObject  obj in m_hits)
				{
					// set_damage only queues the hit, so the blow-percent flag added after this
					// message is already set when the target's Update applies the damage.
					obj.SendMessage("set_damage", m_atk, SendMessageOptions.DontRequireReceiver);
					if(m_blowatk > 0)
						obj.addFlag(EF_BLOWPER);
					Vector3	pos	= obj.gameObject.transform.position;
					GameObject blood = GameRuns.find_charobj("prefabs/blood00@2x");
					blood.transform.position	= new Vector3(pos.x, pos.y + 40, pos.z);
					// The negative x scale mirrors the blood effect for attacks aimed to the left.
					blood.transform.localScale	= new Vector3( -1.0f * define.rbd, 1.0f * define.rbd, 1.0f);
					blood.SendMessage("initialize", false, SendMessageOptions.DontRequireReceiver);
					
					int snd	= 3;
					switch(m_kind)	// 몬스터별 공격 연출
					{
					case	3:	snd	= 5;	break;
					case	9:
					case	10:	snd	= 35;	break;
					}

                    play_wave(snd);
				}

				
				float dist = home_pos - gameObject.transform.position.x;	// 언덕 = HOME  X좌표
				// Home damage is sent in addition to any unit hits whenever this unit is within
				// range of home_pos.
				if(Mathf.Abs(dist) < m_range)
				{
					m_runs.SendMessage("set_damage_home", m_atk, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		else
		{
			if(m_kind == 6)
			{
				foreach(GObject  obj in m_hits)
				{
					float range = obj.transform.position.x - gameObject.transform.position.x;
					// The allied healer does the same as the monster healer, but for living
					// targets within range to its right.
					if(range >= 0 && range <= m_range)
					{
						GObject s = obj.GetComponent<GObject>();
						if(s.m_chp > 0)
						{
							s.add_hp(m_atk);
							GameObject healingBall = GameRuns.find_charobj("prefabs/healing@2x");
							healingBall.transform.position	= s.gameObject.transform.position;
							healingBall.SendMessage("initialize", false, SendMessageOptions.DontRequireReceiver);
						}
					}
				}
			}
			else
			{
				foreach(GObject  obj in m_hits)
				{
					Vector3	pos	= obj.transform.position;
					int		atk	= m_atk;
					// With m_no4Enable, army kind 0 hits for 1.5 times m_atk and kind 3 for twice
					// m_atk, truncated; an m_atk of 7 gives 10 and 14.
					if(GameRuns.m_no4Enable > 0)
					{
						if(m_kind == 0)
						{
							atk	= (int)(m_atk * 1.5f);
						}
						else if(m_kind == 3)
						{
							atk	= (int)((float)m_atk * 2);
						}
					}
					
					if(m_kind == 3)
					{
						// Kind 3 does not hit directly; it launches an arrow, spawned 32 above the
						// unit, that carries the target and the damage.
						GameObject arrow = GameRuns.find_charobj(GameRuns.m_no4Enable > 0 ? "prefabs/arrow01" : "prefabs/arrow00");
						arrow.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y + 32, gameObject.transform.position.z);
						arrow.SendMessage("set_target", obj, SendMessageOptions.DontRequireReceiver);
						arrow.SendMessage("set_atkpoint", atk, SendMessageOptions.DontRequireReceiver);
						
						play_wave(23);		// 쏘는 순간 화살 쏘는 소리 하나 재생
					}
					else
					{
                        play_wave(3);
						obj.SendMessage("set_damage", atk, SendMessageOptions.DontRequireReceiver);
						if(m_blowatk > 0)
							obj.addFlag(EF_BLOWPER);
						
						GameObject blood = GameRuns.find_charobj("prefabs/blood00@2x");
						blood.transform.position	= new Vector3(pos.x, pos.y + 40, pos.z);
						blood.SendMessage("initialize", false, SendMessageOptions.DontRequireReceiver);
						blood.transform.localScale	= new Vector3( 1.0f * define.rbd, 1.0f * define.rbd, 1.0f);
					}
				}
			}
		}
	}

	void	EndAttack(SpriteAnimationEvent evt)
	{
		// Resetting the idle timer delays the next target scan by a full second.
		m_timer_idle	= 0.0f;
		
		if(m_type == 0)
			set_anim(EnemyState.BIdle, string.Format("M{0:00}idle", m_kind));
		else
			set_anim(EnemyState.BIdle, string.Format("A{0:00}idle", m_kind));
	}
	
	void	EndDown(SpriteAnimationEvent evt)
	{
		// Event at the end of the die animation. A unit with HP left waits 2 seconds before
		// standing; otherwise the 2 second fade and removal start, with the shadow hidden at once.
		if(m_chp > 0)
		{
			m_timer_down	= 2.0f;
		}
		else
		{
			m_killtimer		= 2.0f;
			m_shadowrender.color.a	= 0.0f;
		}
	}
	void	EndDamage(SpriteAnimationEvent evt)
	{
		// Starting the timer at 0.9 makes the idle scan run 0.1 seconds later, so a staggered unit
		// resumes almost at once.
		m_timer_idle	= 0.9f;
		if(m_type == 0)
			set_anim(EnemyState.BIdle, string.Format("M{0:00}idle", m_kind));
		else
			set_anim(EnemyState.BIdle, string.Format("A{0:00}idle", m_kind));
	}
}
