/*
 * Drives the player character in a side-scrolling 2D battle: touch input moves her along x, she
 * attacks the nearest living "Mob" ahead of her when a cooldown is ready, and skills started
 * through action_skill deal their damage when animation events call StartAttack and StartSkill.
 * State changes are two-step: set_anim records a pending state and animation name in m_changestate
 * and m_aniname, and OnGUI later copies that into m_state and plays the animation, so checks often
 * test both fields. Update handles movement, the parallax cameras, healing, cooldowns and the
 * growth and shrink scaling, while LateUpdate runs the hit tint, blood screen and fail or clear
 * text fades. Static fields carry battle state that outlives this instance, and results go to the
 * "GameState" object through SendMessage.
 */
using UnityEngine;
using System.Collections.Generic;

public class GPlayer : GObject
{
	public Camera m_camera01;
	public Camera m_camera02;
	public Camera m_camera03;
	public UISprite m_bloodscreen;
	public UISprite m_failtext;
	public UISprite m_successtext;
	public UISlider m_sliderHP;

	public static Camera m_cameraLayer01;
	public static Camera m_cameraLayer02;
	public static Texture2D m_texhp;
	public static GameObject m_obj_shadow;

	private GameObject m_shadow;
	private EasyMotion2D.SpriteRenderer m_shadowrender;

	/// <summary>
	/// The order of these values matters because the code compares them with &lt; and &gt;. States
	/// below Damage still allow touch movement, states above Damage block auto attacks in
	/// check_attack, and states above Down count as skills in EndAttack.
	/// </summary>
	public enum PlayerState
	{
		State_None,
		State_Idle,
		State_Move,
		State_NearAttack,
		State_FarAttack,
		State_Damage,
		State_Down,
		State_SwordSkill,
		State_GunSkill,
		State_MachineGun,
		State_Hammer,
		State_Giant,
		State_Train,
	};

	/// <summary>
	/// World x extent of the stage. Together with m_landscape_ratio it sets the player clamp in
	/// move_player and the camera clamps in move_camera.
	/// </summary>
	public static float m_landscapewidth = 1890f;
	public static float m_landscape_ratio = 1f;
	public static PlayerState m_state = PlayerState.State_Idle;
	/// <summary>
	/// Pending state written by set_anim. OnGUI copies it into m_state, so for a short time the two
	/// fields can differ.
	/// </summary>
	public static PlayerState m_changestate = PlayerState.State_Idle;
	public static bool m_touchenabled = true;

	/// <summary>
	/// Seconds left of the boosted period that starts after the growth skill. While it is above
	/// zero, damage taken is reduced and damage dealt is raised.
	/// </summary>
	public static float m_timer_cake = 0f;
	public static int m_gameover = 0;

	private string m_aniname;

	// control
	private bool m_isMoveKey = false;
	/// <summary>
	/// Only x is used, as +1 or -1. Facing is stored as the sign of localScale.x, set to
	/// -m_direction.x, so facing right means a negative scale.
	/// </summary>
	public Vector2 m_direction = new Vector2(1, 0);
	private const float MOVESPEED = 150f;
	/// <summary>
	/// Base reach in world units. Near hits reach 70, the far attack reaches 210, skill 1 reaches
	/// 105, the hammer 175, and the other skills 210.
	/// </summary>
	private float m_range = 70;
	private bool m_isGrowing = false;
	/// <summary>
	/// Speed multiplier from 0 to 1. A touch sets it to 1, and after release it decays at 5 per
	/// second, giving about 0.2 s of glide.
	/// </summary>
	private float m_moveaccel = 0f;

	// hp, mp
	private float m_timer_idle = 0;
	private float m_timer_shake = 0;
	private const float YPOSITION = -405f;
	/// <summary>
	/// Attack cooldowns, [0] for the far attack and [1] for the near attack. Each rises by elapsed
	/// time, is capped at 1, and an attack is only tried once it reaches 1.
	/// </summary>
	private float[] m_timer_attack = new float[2];
	private float m_originscale;
	/// <summary>
	/// Base y of the three cameras, recorded in Start, used as the rest position for the screen
	/// shake.
	/// </summary>
	private float[] m_camy = new float[3];
	/// <summary>
	/// Runs from 1 down to 0 once the cake period ends, and drives the shrink back to
	/// m_originscale.
	/// </summary>
	private float m_timer_mining;
	private float m_bloodtimer;
	private float m_timer_autoheal;

	private const float TIMECHECK = 1f;
	
	/// <summary>
	/// Set to 5 s by the first lethal hit. While above 4 all damage is ignored, and while above 0
	/// auto heal is paused and another lethal hit is final.
	/// </summary>
	private float m_unrivaltimer;

	private float[] m_origincolor = new float[3];

	private int _scindex;
	private float _sctimer;
	/// <summary>
	/// Growth steps. Entries 0 to 7 are shown 0.1 s each during the growth skill, and entry 8 is
	/// the starting size of the shrink lerp.
	/// </summary>
	private float[] _scale = new float[] { 1.15f, 1.05f, 1.3f, 1.2f, 1.45f, 1.35f, 1.6f, 1.5f, 1.7f };

	void Awake()
	{
		m_anim = GetComponent<EasyMotion2D.SpriteAnimation>();
		m_spriterender = GetComponent<EasyMotion2D.SpriteRenderer>();

		// origin
		m_origincolor[0] = m_spriterender.color.r;
		m_origincolor[1] = m_spriterender.color.g;
		m_origincolor[2] = m_spriterender.color.b;

		// Static fields survive scene reloads, so each new battle resets them here.
		m_gameover = 0;
		m_state = PlayerState.State_Idle;
		m_changestate = PlayerState.State_Idle;

		GameObject camera2layer1 = GameObject.Find("Camera2DLayer01");
		m_cameraLayer01 = camera2layer1.GetComponent<Camera>();
		GameObject camera2layer2 = GameObject.Find("Camera2DLayer02");
		m_cameraLayer02 = camera2layer2.GetComponent<Camera>();

		m_texhp = Resources.Load("data/hp") as Texture2D;
		m_obj_shadow = Resources.Load("prefabs/shadow@2x") as GameObject;
		m_timer_cake = 0;
	}
	
	void Start()
	{
		m_runs = GameObject.FindWithTag("GameState");
		// The shadow is a separate object with no parent, so move_player moves it to her position
		// every frame.
		m_shadow = GameObject.Instantiate(m_obj_shadow, transform.position, Quaternion.identity) as GameObject;
		m_shadow.transform.localScale = new Vector3(0.35f, 0.35f, 1);
		m_shadowrender = m_shadow.GetComponent<EasyMotion2D.SpriteRenderer>();
		m_sliderHP.sliderValue = 1f;
		set_change_weapon();
		m_camy[0] = m_camera01.transform.position.y;
		m_camy[1] = m_camera02.transform.position.y;
		m_camy[2] = m_camera03.transform.position.y;
		m_originscale = transform.localScale.y;
		// Skill levels start at 1, so subtracting one gives the table index. It is clamped to 0 so
		// a level of 0 still reads the first entry.
		int lvidx = define.get_alice_skillLv((int)define.WeaponIdx.weapon_sword) - 1;
		if (lvidx < 0) lvidx = 0;
		m_chp = m_mhp = StaticData.AliceData.Instance.hp.Point[lvidx].Int;
	}

	void set_change_weapon()
	{
		// Each weapon level swaps both the normal and the die sprite, so the two always match. Any
		// level other than lv1 or lv2 uses the 00 sprites.
		if (define.get_alice_weapon_buy((int)define.WeaponIdx.weapon_sword) == (int)define.WeaponLv.weapon_lv1)//blade_normal_01
		{
			define.Instance.change_equipment(m_anim, "weaponL", "blade_normal_", "blade_normal_01");
			define.Instance.change_equipment(m_anim, "weaponL", "blade_die_", "blade_die_01");
		}
		else if (define.get_alice_weapon_buy((int)define.WeaponIdx.weapon_sword) == (int)define.WeaponLv.weapon_lv2)//blade_normal_02
		{
			define.Instance.change_equipment(m_anim, "weaponL", "blade_normal_", "blade_normal_02");
			define.Instance.change_equipment(m_anim, "weaponL", "blade_die_", "blade_die_02");
		}
		else
		{
			define.Instance.change_equipment(m_anim, "weaponL", "blade_normal_", "blade_normal_00");
			define.Instance.change_equipment(m_anim, "weaponL", "blade_die_", "blade_die_00");
		}
		if (define.get_alice_weapon_buy((int)define.WeaponIdx.weapon_gun) == (int)define.WeaponLv.weapon_lv1)//gun_normal_01
		{
			define.Instance.change_equipment(m_anim, "weaponR", "gun_normal_", "gun_normal_01");
			define.Instance.change_equipment(m_anim, "weaponR", "gun_die_", "gun_die_01");
		}
		else if (define.get_alice_weapon_buy((int)define.WeaponIdx.weapon_gun) == (int)define.WeaponLv.weapon_lv2)
		{
			define.Instance.change_equipment(m_anim, "weaponR", "gun_normal_", "gun_normal_02");
			define.Instance.change_equipment(m_anim, "weaponR", "gun_die_", "gun_die_02");
		}
		else
		{
			define.Instance.change_equipment(m_anim, "weaponR", "gun_normal_", "gun_normal_00");
			define.Instance.change_equipment(m_anim, "weaponR", "gun_die_", "gun_die_00");
		}
	}

	/// <summary>
	/// Returns 1 and queues an attack animation when a living enemy ahead is in range. atk_type 0
	/// is the far attack, with range 70 to 210, and 1 is the near attack, with range 0 to 70.
	/// </summary>
	int check_attack(int atk_type)
	{
		if (m_touchenabled == false) return 0;
		// Pending Down or any skill state blocks auto attacks.
		if (m_changestate > PlayerState.State_Damage) return 0;
		float dist = 10000;
		GameObject[] enemy = GameObject.FindGameObjectsWithTag("Mob");
		if (enemy.Length > 0)
		{
			int pixel = 0;
			if (atk_type == 0) pixel = (int)m_range * 3;
			else pixel = (int)m_range;

			// Example with m_range 70: for the far attack pixel is 210 and min_pixel 70, and for
			// the near attack pixel is 70 and min_pixel 0.
			int min_pixel = atk_type == 0 ? (int)m_range : 0;
			foreach (GameObject item in enemy)
			{
				GEnemy genemy = item.GetComponent<GEnemy>();
				float distance = item.transform.position.x - transform.position.x;
				// Enemies behind her, with negative distance, are never targets.
				if (distance < 0) continue;
				// Any enemy within 70 ahead, alive or not, cancels the far attack, so the near
				// attack gets its turn instead.
				if (atk_type == 0 && distance <= min_pixel) return 0;

				if(genemy.m_chp > 0)
				if (transform.localScale.x < 0 && distance >= min_pixel && distance <= pixel && distance < dist)
				{
					dist = distance;
				}
			}
			// dist stays 10000 when nothing qualified, so this test fails and 0 is returned.
			if (dist >= min_pixel && dist <= pixel)
			{
				if (atk_type == 0) set_anim(PlayerState.State_FarAttack, "Heroattack00@2x");
				else set_anim(PlayerState.State_NearAttack, "Heroattack01@2x");
				return 1;
			}
		}
		return 0;
	}

	void OnDestroy()
	{
		// Clears static references so they are not held after this player is destroyed.
		m_cameraLayer01 = null;
		m_texhp = null;
		m_obj_shadow = null;

		m_origincolor = null;
	}

	void Update()
	{
		// Nothing runs while she is down, after the battle leaves BRun, or once the game is
		// over; the fail and clear fades in LateUpdate keep running.
		if (m_state == PlayerState.State_Down) return;
		if (GameRuns.m_state > GameRuns.GameState.BRun) return;
		if (m_gameover > 0) return;
		// During growth she neither moves nor attacks. Every 0.1 s the scale steps through
		// _scale[0..7], so the pop lasts about 0.8 s, then the 12 s cake period starts.
		if (m_isGrowing == true)
		{
			// Keep the facing sign while changing the size.
			float curscalex = transform.localScale.x < 0 ? -1 : 1;
			float newscale = _scale[_scindex] * define.rbd;
			set_scale(newscale * curscalex, newscale);
			_sctimer += Time.smoothDeltaTime;
			if (_sctimer > 0.1f)
			{
				_scindex = _scindex + 1;
				if (_scindex >= 8)
				{
					m_isGrowing = false;
					m_timer_cake = 12;
					m_state = PlayerState.State_Idle;
					m_changestate = PlayerState.State_Idle;
				}
				_sctimer = 0;
			}
			return;
		}
		move_player();
		move_camera();

		if (m_unrivaltimer > 0)
		{
			m_unrivaltimer -= Time.smoothDeltaTime;
			// Clamping to exactly 0 matters, because set_damage grants the 1 HP survival only when
			// this timer equals 0.
			if(m_unrivaltimer <= 0) m_unrivaltimer = 0;
		}
		else
		{
			// autoheal
			m_timer_autoheal += Time.smoothDeltaTime;
			if (m_timer_autoheal > TIMECHECK)
			{
				m_timer_autoheal = 0;
				// Heal 2.5% of max HP about once per second, for example a max of 400 gives 10.
				m_healpoint = (int)(m_mhp * 0.025f);
			}
		}

		if (m_healpoint > 0)
		{
			m_chp += m_healpoint;
			// Healing never goes past max HP, and the slider is only refreshed when a heal was
			// applied.
			if (m_chp > m_mhp) m_chp = m_mhp;
			m_healpoint = 0;
			m_sliderHP.sliderValue = (float)m_chp / (float)m_mhp;
		}

		if (m_state == PlayerState.State_Idle)
		{
			m_timer_idle += Time.smoothDeltaTime;
			if (m_timer_idle >= 0f)
			{
				m_timer_idle = 0f;
				// Runs i = 1 (near) before i = 0 (far), so the near attack wins when both are
				// ready. The first one that starts resets its cooldown and stops the loop.
				for (int i = 1; i >= 0; --i)
				{
					// attack check
					if (m_timer_attack[i] >= 1f)
					{
						if (check_attack(i) > 0)
						{
							m_timer_attack[i] = 0;
							break;
						}
					}
				}
			}
		}

		// The near cooldown fills in None, Idle, Move and FarAttack, and the far cooldown in the
		// next block only in None, Idle and Move, so neither refills while its own attack plays.
		if (m_state == PlayerState.State_FarAttack || m_state < PlayerState.State_NearAttack)
		{
			m_timer_attack[1] += Time.smoothDeltaTime;
			if (m_timer_attack[1] >= 1f) m_timer_attack[1] = 1f;
		}
		if (m_state < PlayerState.State_FarAttack)
		{
			m_timer_attack[0] += Time.smoothDeltaTime;
			if (m_timer_attack[0] >= 1) m_timer_attack[0] = 1;
		}

		// cake mining
		if (m_timer_cake > 0f)
		{
			m_timer_cake -= Time.smoothDeltaTime;
			// When the cake period ends, the 1 s shrink begins.
			if (m_timer_cake <= 0)
			{
				m_timer_mining = 1f;
				m_timer_cake = 0;
			}
		}
		if (m_timer_mining > 0f)
		{
			m_timer_mining -= Time.smoothDeltaTime;
			if (m_timer_mining <= 0) m_timer_mining = 0;

			float curscalex = transform.localScale.x < 0 ? -1 : 1;
			// m_timer_mining goes from 1 to 0, so the scale moves from _scale[8]*rbd, which is
			// 1.7*rbd, back to m_originscale. At 0.5 it is halfway.
			float orgscale = Mathf.Lerp(m_originscale, _scale[8] * define.rbd, m_timer_mining);
			set_scale(orgscale * curscalex, orgscale);
		}
	}

	void LateUpdate()
	{
		if (m_chp > 0)
		{
			// Restores the original color 0.1 s after a non-lethal hit, the time set in
			// set_damage.
			if (m_damagetimer > 0)
			{
				m_damagetimer -= Time.smoothDeltaTime;
				if (m_damagetimer <= 0)
				{
					m_damagetimer = 0;

					// off hit color
					m_spriterender.color.r = m_origincolor[0];
					m_spriterender.color.g = m_origincolor[1];
					m_spriterender.color.b = m_origincolor[2];
				}
			}
		}

		if (m_state == PlayerState.State_Down || m_gameover > 0)
		{
			// The fail text fades in at 0.3 per second, about 3.3 s. When it reaches full alpha
			// the game state object gets "set_gameover".
			if (m_failtext.gameObject.activeSelf && m_failtext.alpha < 1)
			{
				m_failtext.alpha += Time.smoothDeltaTime * 0.3f;
				if (m_failtext.alpha >= 1)
				{
					m_failtext.alpha = 1;
					m_runs.SendMessage("set_gameover", SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		if (m_chp > 0 && m_bloodtimer > 0)
		{
			m_bloodtimer -= Time.smoothDeltaTime;
			if (m_bloodtimer <= 0)
			{
				m_bloodtimer = 0;
				m_bloodscreen.gameObject.SetActive(false);
			}
			// With m_bloodtimer counting down from 1, alpha stays at 0.8 until the timer falls
			// below about 0.33, then fades. For example, at 0.2 it is 0.16*3 = 0.48.
			float alpha = Mathf.Lerp(0f, 0.8f, m_bloodtimer) * 3;
			if (alpha > 0.8f) alpha = 0.8f;
			m_bloodscreen.alpha = alpha;
		}

		// The clear text fades in at 0.5 per second, about 2 s, then asks the game state object to
		// show the clear window.
		if (m_successtext.gameObject.activeSelf && m_successtext.alpha < 1)
		{
			m_successtext.alpha += Time.smoothDeltaTime * 0.5f;
			if (m_successtext.alpha >= 1)
			{
				m_successtext.alpha = 1;
				m_runs.SendMessage("show_clearwindow", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	void OnGUI()
	{
		// Applies the pending state from set_anim and starts its animation. m_state only changes
		// here or in the direct path in move_player.
		if (m_state != m_changestate)
		{
			m_state = m_changestate;

			m_anim.Play(m_aniname);
		}
	}

	void set_anim(PlayerState state, string animname)
	{
		// Repeating the already pending state does nothing, so the queued animation name is not
		// replaced.
		if (m_changestate == state) return;
		m_changestate = state;
		m_aniname = animname;
	}

	void set_scale(float x, float y)
	{
		Vector3 scale = transform.localScale;
		scale.Set(x, y, 1);
		transform.localScale = scale;
	}

	void move_player()
	{
		if (m_touchenabled == true)
		{
			if (Input.GetMouseButton(0) || Input.touchCount > 0)
			{
				// A press that lands on any object in GameRuns.m_touchexception stops her and
				// faces her right. The early return skips the rest of movement, including the
				// shadow update, for that frame.
				foreach (GameObject item in GameRuns.m_touchexception)
				{
					Ray ray = UICamera.currentCamera.ScreenPointToRay(Input.touchCount > 0 ? (Vector3)Input.touches[0].position : Input.mousePosition);
					RaycastHit hit;
					if (item.GetComponent<Collider>().Raycast(ray, out hit, 1000))
					{
						if (m_isMoveKey || m_moveaccel > 0)
						{
							m_isMoveKey = false;
							m_moveaccel = 0;
							m_direction.x = 1;
							set_scale(-m_direction.x * Mathf.Abs(transform.localScale.x), transform.localScale.y);
							set_anim(PlayerState.State_Idle, "Heroidle@2x");
						}
						return;
					}
				}
			}
		}
		// The split between moving left and right is the screen centre. While pressing, if she is
		// more than 40 px away from it on screen, her own screen x is used instead, so a tap left
		// of her always moves her left.
		float center_x = Screen.width / 2;
		if (Input.GetMouseButton(0) || Input.touchCount > 0)
		{
			float screen_x = m_cameraLayer02.WorldToScreenPoint(transform.position).x;
			float dist = screen_x - center_x;
			if (Mathf.Abs(dist) > 40)
			{
				center_x = screen_x;
			}
		}

		// Only touches steer. The mouse button affects only the exception check and centre choice
		// above. She can move in None, Idle, Move and the two attack states, and only if she is
		// alive.
		if (m_touchenabled == true && m_changestate < PlayerState.State_Damage && m_state < PlayerState.State_Damage && m_chp > 0 && Input.touchCount > 0)
		{
			Touch target_touch = Input.touches[0];
			m_isMoveKey = true;
			m_moveaccel = 1;
			m_direction.x = target_touch.position.x < center_x ? -1 : 1;
			set_scale(-m_direction.x * Mathf.Abs(transform.localScale.x), transform.localScale.y);

			// If the move animation was the last one queued, it is resumed and both state fields
			// are set here directly, bypassing OnGUI.
			if (m_aniname != null && m_aniname.Contains("move"))
			{
				m_anim.Resume("Heromove@2x");
				m_state = PlayerState.State_Move;
				m_changestate = PlayerState.State_Move;
			}
			else
			{
				set_anim(PlayerState.State_Move, "Heromove@2x");
			}
		}
		else
		{
			m_isMoveKey = false;
		}

		Vector3 pos = transform.position;

		if (m_chp > 0)
		{
			if (m_isMoveKey == false && m_moveaccel > 0f)
			{
				m_moveaccel -= Time.smoothDeltaTime * 5f;
				// When the glide ends she goes idle and turns back to face right.
				if (m_moveaccel <= 0)
				{
					m_moveaccel = 0;
					set_anim(PlayerState.State_Idle, "Heroidle@2x");
					m_direction.x = 1;
					set_scale(-m_direction.x * Mathf.Abs(transform.localScale.x), transform.localScale.y);
				}
			}
			if (m_moveaccel > 0f)
			{
				// Full speed is 150 units per second scaled by m_moveaccel. x is clamped to 60 at
				// the left and to width*ratio - 50 at the right, which is 1840 with the defaults.
				pos.x += MOVESPEED * m_direction.x * Time.smoothDeltaTime * m_moveaccel;
				if (pos.x < 60)
				{
					pos.x = 60f;
				}
				if (pos.x > m_landscapewidth * m_landscape_ratio - 50)
				{
					pos.x = m_landscapewidth * m_landscape_ratio - 50;
				}
			}
		}
		
		m_shadow.transform.position = pos;
		// Draws the shadow one depth step from her sprite.
		m_shadowrender.depth = m_spriterender.depth + 1;
		transform.position = pos;
	}

	void set_vector3(Vector3 pos, float x, float y, float z)
	{
		Vector3 newpos = pos;
		newpos.x = x;
		newpos.y = y;
		newpos.z = z;
		pos = newpos;
	}

	void move_camera()
	{
		// The main camera follows her x, clamped 240 from each end (240 to 1650 with the
		// defaults), and moves 10% of the remaining gap each frame.
		float x_offset = 240;
		Vector3 targetpos = transform.position;
		if (targetpos.x < x_offset) targetpos.x = x_offset;
		if (targetpos.x > m_landscapewidth * m_landscape_ratio - x_offset) targetpos.x = m_landscapewidth * m_landscape_ratio - x_offset;
		targetpos.x = Mathf.Lerp(m_camera01.transform.position.x, targetpos.x, 0.1f);
		if (m_timer_shake > 0)
		{
			targetpos.y = Mathf.LerpAngle(m_camy[0], (m_camy[0] + 30f), m_timer_shake);
		}
		Vector3 camerapos = m_camera01.transform.position;
		camerapos.Set(targetpos.x, m_camera01.transform.position.y, m_camera01.transform.position.z);
		m_camera01.transform.position = camerapos;

		float bgwidth = 1892f;
		// The background layers move in proportion to their widths. Camera 2 uses 1892/1890,
		// almost the same speed, and camera 3 uses 1440/1890, so at x 1000 it sits near 762 for a
		// parallax effect.
		float bg_gab = bgwidth / m_landscapewidth;
		float layer_x = targetpos.x * bg_gab;
		if (layer_x < x_offset) layer_x = x_offset;
		if (layer_x > bgwidth * m_landscape_ratio - x_offset) layer_x = bgwidth * m_landscape_ratio - x_offset;
		Vector3 camera2pos = m_camera02.transform.position;
		if (m_timer_shake > 0)
		{
			// While m_timer_shake runs, the layer y moves between base and base + 30 by the
			// remaining time. With the hammer's 0.3 it starts 9 units up.
			camera2pos.y = Mathf.LerpAngle(m_camy[1], m_camy[1] + 30f, m_timer_shake);
		}
		camera2pos.Set(layer_x, camera2pos.y, camera2pos.z);

		m_camera02.transform.position = camera2pos;

		float bgwidth3 = 1440f;
		float bg_gab3 = bgwidth3 / m_landscapewidth;
		float layer_x3 = targetpos.x * bg_gab3;
		if (layer_x3 < x_offset) layer_x3 = x_offset;
		if (layer_x3 > bgwidth3 * m_landscape_ratio - x_offset) layer_x3 = bgwidth3 * m_landscape_ratio - x_offset;
		Vector3 camera3pos = m_camera03.transform.position;
		if (m_timer_shake > 0)
		{
			camera3pos.y = Mathf.LerpAngle(m_camy[2], m_camy[2] + 30f, m_timer_shake);
		}
		camera3pos.Set(layer_x3, camera3pos.y, camera3pos.z);
		m_camera03.transform.position = camera3pos;

		if (m_timer_shake > 0f)
		{
			m_timer_shake -= Time.smoothDeltaTime;
			if (m_timer_shake <= 0) m_timer_shake = 0;
		}
	}

	void set_gameover()
	{
		// The analytics label holds the difficulty and stage number, for example "hard, stgno:3".
		string hardstr = string.Format("{0}, stgno:{1}", define._hard > 0 ? "hard" : "normal", define._stageno);
		define.Instance.SendGoogleAnalytics(new GAEvent("GAME_ACTION", "Battle Failed", hardstr));
		// Puts up the full blood screen and the fail text at alpha 0. Update then stops, and
		// LateUpdate fades the text in.
		m_gameover = 1;
		m_bloodtimer = 1;
		m_bloodscreen.gameObject.SetActive(true);
		m_bloodscreen.alpha = 1;
		m_failtext.gameObject.SetActive(true);
		m_failtext.alpha = 0;
		set_anim(PlayerState.State_Idle, "Heroidle@2x");
	}

	void set_damage(int p)
	{
		// Damage is ignored for the first second after the survival hit, while the timer is above
		// 4.
		if (m_unrivaltimer > 4f) return;
		if (m_chp <= 0 || m_gameover > 0) return;

		// 케익능력
		if (m_timer_cake > 0 && define.get_alice_skillLv((int)define.alicechar.cake) > 0)
		{
			// During the cake period, damage is divided by the integer part of (150 + (level - 1)
			// * 10) / 100. Levels 1 to 5 give 1, so there is no change, and level 6 gives 2, so a
			// 30 point hit becomes 15.
			p /= (int)((MOVESPEED + (define.get_alice_skillLv((int)define.alicechar.cake) - 1) * 10) / 100);
		}

		m_chp -= p;
		if (m_chp <= 0)
		{
			// The first lethal hit while the timer is 0 leaves her at 1 HP and starts the 5 s
			// timer. A lethal hit while it runs puts her down.
			if(m_unrivaltimer == 0f)
			{
				m_chp = 1;
				m_unrivaltimer = 5f;
			}
			else
			{
				m_chp = 0;
				set_anim(PlayerState.State_Down, "Herodie@2x");
				play_wave(define.wave_herodie);
			}
		}
		else
		{
			// hit color
			m_spriterender.color.r = 1f;
			m_spriterender.color.g = 0.2f;
			m_spriterender.color.b = 0.2f;
			m_damagetimer = 0.1f;
		}

		// Below one third of max HP (integer division), the blood screen shows at 0.8, and while
		// she is alive a heartbeat sound plays half of the time.
		if (m_chp < m_mhp / 3)
		{
			m_bloodtimer = 1;
			m_bloodscreen.gameObject.SetActive(true);
			m_bloodscreen.alpha = 0.8f;
			if (m_chp > 0)
			if (Random.Range(0, 100) < 50) play_wave(define.wave_heroheart);
		}

		m_sliderHP.sliderValue = (float)m_chp / (float)m_mhp;
		// Forwards the damage after the cake reduction to the game state object.
		m_runs.SendMessage("set_damage", p, SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Stops movement and turns her to face right before queuing the skill. Indexes 0 to 5 map to
	/// sword, gun, machine gun, growth, hammer and train, and any other index only stops her.
	/// </summary>
	public void action_skill(int skillidx)
	{
		if (m_chp <= 0) return;
		m_isMoveKey = false;
		m_moveaccel = 0;
		if (transform.localScale.x > 0)
		{
			set_scale(-transform.localScale.x, transform.localScale.y);
		}
		if (skillidx == 0)
		{
			set_anim(PlayerState.State_SwordSkill, "Heroskill00@2x");
		}
		else if (skillidx == 1)
		{
			set_anim(PlayerState.State_GunSkill, "Heroskill01@2x");
		}
		else if (skillidx == 2)
		{
			set_anim(PlayerState.State_MachineGun, "Heroskill02@2x");
		}
		else if (skillidx == 3)
		{
			// Growth uses the idle animation and no skill event. Update runs the size steps and
			// leaves the Giant state when they finish.
			_scindex = 0;
			_sctimer = 0;
			m_isGrowing = true;
			set_anim(PlayerState.State_Giant, "Heroidle@2x");
			play_wave(define.wave_heroskillgrow);
		}
		else if (skillidx == 4)
		{
			set_anim(PlayerState.State_Hammer, "Heroskill03@2x");
		}
		else if (skillidx == 5)
		{
			set_anim(PlayerState.State_Train, "Heroskill_0@2x");
		}
	}

	void set_gameclear()
	{
		string hardstr = string.Format("{0}, stgno:{1}", define._hard > 0 ? "hard" : "normal", define._stageno);
		define.Instance.SendGoogleAnalytics(new GAEvent("GAME_ACTION", "Battle Success", hardstr));
		m_successtext.gameObject.SetActive(true);
		m_successtext.alpha = 0;
		m_timer_idle = 0;
		set_anim(PlayerState.State_Idle, "Heroidle@2x");
	}

	/// <summary>
	/// Animation event for a normal attack hit. The damage table comes from intParameter, but
	/// whether this is the near or far attack is decided by m_state.
	/// </summary>
	void StartAttack(EasyMotion2D.SpriteAnimationEvent evt)
	{
		int lvidx = define.get_alice_skillLv((int)define.WeaponIdx.weapon_sword) - 1;
		if (lvidx < 0) lvidx = 0;
		int att_type = evt.intParameter;
		int gdamage = 0;
		if(att_type == 0)
			gdamage = StaticData.AliceData.Instance.gatt.Point[lvidx].Int;
		else if (att_type == 1)
			gdamage = StaticData.AliceData.Instance.catt.Point[lvidx].Int;

		// 케익 능력치 계산
		if (m_timer_cake > 0) gdamage = Mathf.RoundToInt(gdamage * (StaticData.AliceData.Instance.cake.Point[define.get_alice_skillLv((int)define.alicechar.cake) - 1].Int * 0.01f));

		if (m_state == PlayerState.State_NearAttack)
		{
			// Weapon lv1 adds 30% and lv2 adds 50%, with int truncation, so 100 becomes 130 or
			// 150.
			if (define.get_alice_weapon_buy((int)define.WeaponIdx.weapon_sword) == (int)define.WeaponLv.weapon_lv1)
				gdamage = (int)(gdamage * 1.3f);
			else if (define.get_alice_weapon_buy((int)define.WeaponIdx.weapon_sword) == (int)define.WeaponLv.weapon_lv2)
				gdamage = (int)(gdamage * 1.5f);
			float posadd = define.get_alice_weapon_buy((int)define.WeaponIdx.weapon_sword) == 0 ? 0 : 20;
			GameRuns.create_effect("prefabs/Heroattack01ef@2x", transform.position.x + posadd, transform.position.y + 40, transform.position.z);
		}
		else
		{
			if (define.get_alice_weapon_buy((int)define.WeaponIdx.weapon_gun) == (int)define.WeaponLv.weapon_lv1)
				gdamage = (int)(gdamage * 1.3f);
			else if (define.get_alice_weapon_buy((int)define.WeaponIdx.weapon_gun) == (int)define.WeaponLv.weapon_lv2)
				gdamage = (int)(gdamage * 1.5f);
			float posadd = define.get_alice_weapon_buy((int)define.WeaponIdx.weapon_gun) == 0 ? 40 : 60;
			GameRuns.create_effect("prefabs/Heroattack00ef@2x", transform.position.x + posadd, transform.position.y + 40, transform.position.z);
		}
		// Reach is 70 for the near attack and 210 otherwise.
		int pixel = (int)(m_state == PlayerState.State_NearAttack ? m_range : m_range * 3);
		GameObject[] enemy = GameObject.FindGameObjectsWithTag("Mob");
		if (enemy.Length > 0)
		{
			float dist = 100000;
			GameObject closest = null;
			foreach (GameObject item in enemy)
			{
				GEnemy genemy = item.GetComponent<GEnemy>();
				float distance = item.transform.position.x - transform.position.x;
				// Picks the nearest living enemy strictly ahead and inside the reach.
				if (distance > 0 && distance < pixel && distance < dist && genemy.m_chp > 0)
				{
					dist = distance;
					closest = item;
				}
			}

			if (closest != null)
			{
				int tp = 0;
				// Splash: every Mob within 30 units on x of the target, on either side and without
				// a life check, takes the same damage and a blood effect.
				foreach (GameObject item in enemy)
				{
					float diff = item.transform.position.x - closest.transform.position.x;
					if (Mathf.Abs(diff) < 30)
					{
						GameObject blood;
						Vector3 pos = item.transform.position;
						if (m_state == PlayerState.State_NearAttack)
						{
							blood = GameRuns.create_effect("prefabs/blood00@2x", pos.x, pos.y + 40, pos.z);
							tp = 1;
						}
						else
						{
							blood = GameRuns.create_effect("prefabs/blood01@2x", pos.x, pos.y + 40, pos.z);
							tp = 2;
						}
						item.SendMessage("set_damage", gdamage, SendMessageOptions.DontRequireReceiver);
						blood.transform.localScale = new Vector3(1 * define.rbd, 1 * define.rbd, 1);
					}
				}

				// tp stays 0 when no hit landed, so no sound plays.
				if (tp == 1)
					play_wave(define.get_alice_weapon_buy((int)define.WeaponIdx.weapon_sword) == 0 ? define.wave_sword : define.wave_katana);
				else if(tp == 2)
					play_wave(define.get_alice_weapon_buy((int)define.WeaponIdx.weapon_gun) == 0 ? define.wave_gun : define.wave_scarlet);

				// 살짝 날라가는 처리
				if (m_state == PlayerState.State_NearAttack && closest != null)
				{
					// Only the near attack knocks the main target back.
					closest.GetComponent<GEnemy>().m_flag |= EF_BLOW;
				}
			}
		}
	}

	void play_wave(int idx)
	{
		// Sounds play only when the state object's name contains "GameRuns" and it has a GameRuns
		// component.
		if (m_runs.name.Contains("GameRuns"))
		{
			GameRuns gameruns = m_runs.GetComponent<GameRuns>();
			if (gameruns != null)
			{
				gameruns.play_wave(idx);
			}
		}
	}

	void set_idle()
	{
		m_timer_idle = 0f;
		set_anim(PlayerState.State_Idle, "Heroidle@2x");
	}

	void EndAttack(EasyMotion2D.SpriteAnimationEvent evt)
	{
		// A pending skill, which is above Down, is kept, so an attack ending does not cancel a
		// queued skill.
		if (m_changestate > PlayerState.State_Down) return;
		set_idle();
	}

	void EndDown(EasyMotion2D.SpriteAnimationEvent evt)
	{
		// Showing the text at alpha 0 starts the fade in LateUpdate, which runs because she is
		// Down.
		m_failtext.gameObject.SetActive(true);
		m_failtext.alpha = 0;
	}

	/// <summary>
	/// intParameter selects the effect. 0 and 1 are the two single-weapon skills, 2 the machine
	/// gun, 3 the hammer and 5 the train. The growth skill never reaches here, and 4 has no branch.
	/// </summary>
	void StartSkill(EasyMotion2D.SpriteAnimationEvent evt)
	{
		int idx = evt.intParameter;
		if (idx == 0)
		{
			play_wave(define.wave_skilsword);
			float posadd = define.get_alice_weapon_buy((int)define.WeaponIdx.weapon_gun) == 0 ? 40 : 60;
			GameRuns.create_effect("prefabs/Heroskill00ef@2x", transform.position.x + posadd, transform.position.y + 40, transform.position.z);
			GameObject[] enemy = GameObject.FindGameObjectsWithTag("Mob");
			if (enemy.Length > 0)
			{
				// Uses the gun level minus one, and the gun level decides this effect's offset.
				// The cake period multiplies skill damage by 1.5.
				int gdamage = StaticData.AliceData.Instance.cshot.Point[define.get_alice_skillLv((int)define.WeaponIdx.weapon_gun) - 1].Int;
				if (m_timer_cake > 0) gdamage = (int)(gdamage * 1.5f);
				int pixel = (int)(m_range * 3);
				float dist = 100000;
				GameObject closest = null;
				foreach (GameObject item in enemy)
				{
					GEnemy genemy = item.GetComponent<GEnemy>();
					float distance = item.transform.position.x - transform.position.x;
					if (distance > 0 && distance < pixel && distance < dist && genemy.m_chp > 0)
					{
						dist = distance;
						closest = item;
					}
				}

				if (closest != null)
				{
					foreach (GameObject item in enemy)
					{
						GEnemy genemy = item.GetComponent<GEnemy>();
						float diff = item.transform.position.x - closest.transform.position.x;
						// Hits every living enemy within 100 units on x of the nearest target,
						// then knocks that target back.
						if (Mathf.Abs(diff) < 100 && genemy.m_chp > 0)
						{
							item.SendMessage("set_damage", gdamage, SendMessageOptions.DontRequireReceiver);
							GameObject blood = GameRuns.create_effect("prefabs/blood01@2x", item.transform.position.x, item.transform.position.y + 40, item.transform.position.z);
							blood.transform.localScale = new Vector3(-1 * define.rbd, 1 * define.rbd, 1);
						}
					}
					closest.GetComponent<GEnemy>().addFlag(EF_BLOW);
				}
			}
		}
		else if (idx == 1)
		{
			play_wave(define.wave_skilkatana);
			float posadd = define.get_alice_weapon_buy((int)define.WeaponIdx.weapon_sword) == 0 ? 0 : 20;
			GameRuns.create_effect("prefabs/Heroskill01ef@2x", transform.position.x + posadd, transform.position.y + 60, transform.position.z);
			GameObject[] enemy = GameObject.FindGameObjectsWithTag("Mob");
			if (enemy.Length > 0)
			{
				int gdamage = StaticData.AliceData.Instance.slash.Point[define.get_alice_skillLv(2) - 1].Int;
				if (m_timer_cake > 0) gdamage = (int)(gdamage * 1.5f);
				// Reach 105. Every living enemy ahead is hit, and each has a 50% chance to be
				// knocked back.
				int pixel = (int)(m_range * 1.5f);
				foreach (GameObject item in enemy)
				{
					GEnemy genemy = item.GetComponent<GEnemy>();
					float distance = item.transform.position.x - transform.position.x;
					if (distance > 0 && distance < pixel && genemy.m_chp > 0)
					{
						item.SendMessage("set_damage", gdamage, SendMessageOptions.DontRequireReceiver);
						if (Random.Range(0, 100) < 50) genemy.addFlag(EF_BLOW);

						GameObject blood = GameRuns.create_effect("prefabs/blood00@2x", item.transform.position.x, item.transform.position.y + 40, item.transform.position.z);
						blood.transform.localScale = new Vector3(1 * define.rbd, 1 * define.rbd, 1);
					}
				}
			}
		}
		else if (idx == 2)
		{
			play_wave(define.wave_skilgun);
			GameObject[] enemy = GameObject.FindGameObjectsWithTag("Mob");
			if (enemy.Length > 0)
			{
				int gdamage = StaticData.AliceData.Instance.mgun.Point[define.get_alice_skillLv(3) - 1].Int;
				int pixel = (int)(m_range * 3);
				List<GameObject> selections = new List<GameObject>(); 
				foreach (GameObject item in enemy)
				{
					GEnemy genemy = item.GetComponent<GEnemy>();
					float distance = item.transform.position.x - transform.position.x;
					if (distance > 0 && distance < pixel && genemy.m_chp > 0)
					{
						selections.Add(item);
					}
				}

				if (selections.Count > 0)
				{
					if (m_timer_cake > 0) gdamage = (int)(gdamage * 1.5f);
					// Hits one random living enemy within 210 units ahead, with a 30% knock-back
					// chance. The blood effect comes from GameRuns.find_charobj and is reset
					// through "initialize".
					int target = Random.Range(0, selections.Count);
					selections[target].SendMessage("set_damage", gdamage, SendMessageOptions.DontRequireReceiver);
					GEnemy genemy = selections[target].GetComponent<GEnemy>();
					if(Random.Range(0, 100) < 30) genemy.addFlag(EF_BLOW);
					Vector3 enemypos = selections[target].transform.position;
					GameObject blood = GameRuns.find_charobj("prefabs/blood01@2x");
					blood.transform.position = new Vector3(enemypos.x, enemypos.y + 40, enemypos.z);
					blood.SendMessage("initialize", false, SendMessageOptions.DontRequireReceiver);
					blood.transform.localScale = new Vector3(-1 * define.rbd, 1 * define.rbd, 1);
				}
				selections = null;
			}
		}
		else if (idx == 3)
		{
			play_wave(define.wave_skilhammer);
			GameObject[] enemy = GameObject.FindGameObjectsWithTag("Mob");
			if (enemy.Length > 0)
			{
				int gdamage = StaticData.AliceData.Instance.hammer.Point[define.get_alice_skillLv(5) - 1].Int;
				if (m_timer_cake > 0) gdamage = (int)(gdamage * 1.5f);
				int pixel = (int)(m_range * 2.5f);
				foreach (GameObject item in enemy)
				{
					GEnemy genemy = item.GetComponent<GEnemy>();
					float distance = item.transform.position.x - transform.position.x;
					if (distance > 0 && distance < pixel && genemy.m_chp > 0)
					{
						item.SendMessage("set_damage", gdamage, SendMessageOptions.DontRequireReceiver);
						// Reach 175. Each living enemy ahead has a 30% chance of knockdown and
						// otherwise is knocked back, and the camera shakes for 0.3 s.
						genemy.addFlag(Random.Range(0, 100) < 30 ? EF_KNOCKDOWN : EF_BLOW);
						Vector3 enemypos = item.transform.position;
						GameObject blood = GameRuns.find_charobj("prefabs/blood00@2x");
						blood.transform.position = new Vector3(enemypos.x, enemypos.y + 40, enemypos.z);
						blood.SendMessage("initialize", false, SendMessageOptions.DontRequireReceiver);
						blood.transform.localScale = new Vector3(1 * define.rbd, 1 * define.rbd, 1);
					}
				}
			}
			m_timer_shake = 0.3f;
		}
		else if (idx == 5)
		{
			m_runs.SendMessage("play_wave", define.wave_skiltrain, SendMessageOptions.DontRequireReceiver);
			// The train prefab is spawned at a fixed world position, not relative to her.
			Object.Instantiate(Resources.Load("prefabs/train@2x"), new Vector3(0, 1620, 0), Quaternion.identity);
		}
	}

	void EndSkill(EasyMotion2D.SpriteAnimationEvent evt)
	{
		// Every skill animation ends by queuing idle and resetting the idle timer.
		set_idle();
	}

	void OnClickButtonUp(string type)
	{
	}

	void OnClickButtonDown(string type)
	{
	}
}
