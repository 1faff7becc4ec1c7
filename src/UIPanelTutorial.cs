/*
 * Runs a step-by-step tutorial over the battle screen. It hides parts of the battle HUD at start,
 * then shows instruction panels from m_anchor one at a time, each for WAITTIME seconds, while
 * turning off player touch and enemies through the static flags on GPlayer and GEnemy. m_step
 * advances 0→1→2 on a countdown in LateUpdate and 2→3 when a mob comes near the player. It then
 * goes 3→4→5→6 through die_actor and taking_item, which other code must start as coroutines.
 * set_damage shows its own panel once, apart from m_step, and LateUpdate hides runs.m_objEnemyPer
 * while any panel is visible.
 */
using UnityEngine;
using System.Collections;

public class UIPanelTutorial : MonoBehaviour
{
	private const float WAITTIME = 3.0f;

	public GameObject[] m_anchor;
	public UILabel[]	m_comments;


	/// <summary>
	/// Countdown in seconds for the timed steps 0 and 1; Awake starts it at 8 and each timed step
	/// reloads it, with 0 meaning no timer is running.
	/// </summary>
	public static float _TutorialTime = 0;

	/// <summary>
	/// Tutorial progress, 0 to 6; each handler checks for one exact value, so the steps must happen
	/// in order.
	/// </summary>
	int m_step;
	GameObject m_player;

	/// <summary>
	/// Accumulates frame time so the panel-visibility check below runs about every 0.1 s rather
	/// than every frame.
	/// </summary>
	float	m_timer_enemyPer;

	/// <summary>
	/// Becomes 1 on the first set_damage call so the damage panel appears only once.
	/// </summary>
	int m_damage_step;

	void Awake()
	{
		m_player = GameObject.Find( "Player" );

		_TutorialTime = 8;
	}

	void OnDisable()
	{

	}

	void Start()
	{
		GPlayer.m_touchenabled = false;
		// Item drops stay off until die_actor finishes step 5 and sets this flag back to true.
		GEnemy.m_drapitem = false;

		GameRuns runs = GameRuns.GetRuns();

		NGUITools.SetActive( runs.m_gageBack[0].gameObject,			false );
		NGUITools.SetActive( runs.m_gageSlider[0].gameObject,		false );
		NGUITools.SetActive( runs.m_butCreateArmys[0].gameObject,	false );
		NGUITools.SetActive( runs.m_labelBreadLv.gameObject,		false );
		NGUITools.SetActive( runs.m_labelBreadPoint.gameObject,		false );
		NGUITools.SetActive( runs.m_sliderArmys[0].gameObject,		false );
		NGUITools.SetActive( runs.m_objBradeBoard,					false );
		NGUITools.SetActive( runs.m_sliderSkills[0].gameObject,		false );		// 메테오
		NGUITools.SetActive( runs.m_butSkills[0].gameObject,		false );
		NGUITools.SetActive( runs.m_sliderSkills[1].gameObject,		false );		// 썬더
		NGUITools.SetActive( runs.m_butSkills[1].gameObject,		false );

		// The comment labels take consecutive string-table entries from 7, so m_comments[0] gets 7
		// and m_comments[2] gets 9.
		for( int i = 0; i < m_comments.Length; i++ )
		{
			m_comments[i].text = define.Instance.get_string((7+i));
		}
	}

	void LateUpdate()
	{
		GameRuns runs = GameRuns.GetRuns();

		if( _TutorialTime > 0 )
		{
			// The first panel waits until the wave text is gone, but the 8 s countdown below keeps
			// running meanwhile, so the wave text uses up part of that time.
			if( runs.m_txtWave.gameObject.activeSelf == false &&
				m_step == 0 )
			{
				m_anchor[0].SetActive(true);
			}

			_TutorialTime -= Time.smoothDeltaTime;
			if( _TutorialTime <= 0 )
			{
				_TutorialTime = 0;

				// With the start value of 8, step 0 ends after 8 s and shows anchor 1 for 3 s;
				// when that ends, step 1 turns touch back on.
				switch( m_step )
				{
				case 0:
					{
						m_anchor[0].SetActive(false);
						m_anchor[1].SetActive(true);

						_TutorialTime = WAITTIME;
						m_step = 1;
					}
					break;
				case 1:
					m_anchor[1].SetActive(false);

					GPlayer.m_touchenabled = true;
					m_step = 2;
					break;
				}
			}
		}

		if( m_step == 2 )
		{
			GameObject[] objs = GameObject.FindGameObjectsWithTag("Mob");
			foreach( GameObject mob in objs )
			{
				float distance = mob.transform.position.x - m_player.transform.position.x;

				// Only a mob to the right of the player counts, closer than half the screen width
				// minus 100; with a width of 1280 that limit is 540.
				if( distance > 0 &&
					distance < ((Screen.width / 2) - 100) )
				{
					// Changing the step before break makes sure the coroutine starts only once,
					// even if several mobs are in range.
					m_step = 3;

					StartCoroutine( set_step02() );

					break;
				}
			}
		}

		m_timer_enemyPer += Time.smoothDeltaTime;
		if( m_timer_enemyPer > 0.1f )
		{
			m_timer_enemyPer = 0f;

			bool visible = false;
			for( int i = 0; i < m_anchor.Length; i++ )
			{
				if( m_anchor[i].activeSelf )
				{
					visible = true;
					break;
				}
			}

			if( visible )
			{
				if( runs.m_objEnemyPer.activeSelf )
				{
					runs.m_objEnemyPer.SetActive(false);
				}
			}
			else
			{
				if( !runs.m_objEnemyPer.activeSelf )
				{
					runs.m_objEnemyPer.SetActive(true);
				}
			}
		}
	}

	private IEnumerator set_step02()
	{
		NGUITools.SetActive( m_anchor[2], true );

		GPlayer.m_touchenabled = false;
		GEnemy.m_enabled = false;

		yield return new WaitForSeconds( WAITTIME );

		NGUITools.SetActive( m_anchor[2], false );

		GPlayer.m_touchenabled = true;
		GEnemy.m_enabled = true;
	}

	/// <summary>
	/// A kill at step 3 moves to step 4. After that, once diecount reaches 5 at step 4, the HUD
	/// parts hidden in Start come back and two panels show in turn.
	/// </summary>
	public IEnumerator die_actor(GEnemy bd, int diecount)
	{
		if( diecount >= 5 &&
			m_step == 4 )
		{
			m_step = 5;

			NGUITools.SetActive( m_anchor[5], true );

			GPlayer.m_touchenabled = false;
			GEnemy.m_enabled = false;

			GameRuns runs = GameRuns.GetRuns();

			NGUITools.SetActive( runs.m_gageBack[0].gameObject,			true );
			NGUITools.SetActive( runs.m_gageSlider[0].gameObject,		true );
			NGUITools.SetActive( runs.m_butCreateArmys[0].gameObject,	true );
			NGUITools.SetActive( runs.m_labelBreadLv.gameObject,		true );
			NGUITools.SetActive( runs.m_labelBreadPoint.gameObject,		true );
			NGUITools.SetActive( runs.m_sliderArmys[0].gameObject,		true );
			NGUITools.SetActive( runs.m_objBradeBoard,					true );

			// The army button is hidden again when the bread points are too low for the selected
			// army; _selected_army holds 1-based numbers, hence the -1.
			if( runs.m_butCreateArmys[0].gameObject.activeSelf &&
				runs.GetcPointBread() < runs.GetSpendOfBread((define._selected_army[0]-1)))
			{
				NGUITools.SetActive( runs.m_butCreateArmys[0].gameObject,false );
			}

			yield return new WaitForSeconds( WAITTIME );

			NGUITools.SetActive( m_anchor[5], false );
			NGUITools.SetActive( m_anchor[6], true );

			yield return new WaitForSeconds( WAITTIME );

			NGUITools.SetActive( m_anchor[6], false );

			GPlayer.m_touchenabled = true;
			GEnemy.m_enabled = true;
			GEnemy.m_drapitem = true;
		}
		else if( m_step == 3 )
		{
			GameRuns runs = GameRuns.GetRuns();

			m_step = 4;

			NGUITools.SetActive( m_anchor[4], true );

			GPlayer.m_touchenabled = false;
			GEnemy.m_enabled = false;

			NGUITools.SetActive( runs.m_sliderSkills[0].gameObject, true );
			NGUITools.SetActive( runs.m_butSkills[0].gameObject, true );

			// Starts the first skill gauge from full so the skill is ready as soon as it is shown.
			runs.SetTimer_skillgage( 0, runs.GetSpeedOfGageSkill((define._selected_skill[0]-1)) );
			runs.m_sliderSkills[0].sliderValue = 1.0f;

			yield return new WaitForSeconds( WAITTIME );

			NGUITools.SetActive( m_anchor[4], false );

			GPlayer.m_touchenabled = true;
			GEnemy.m_enabled = true;
		}
	}

	public IEnumerator set_damage(int p)
	{
		if( m_damage_step == 0 )
		{
			m_damage_step = 1;

			NGUITools.SetActive( m_anchor[3], true );

			GPlayer.m_touchenabled = false;
			GEnemy.m_enabled = false;

			yield return new WaitForSeconds( WAITTIME );

			NGUITools.SetActive( m_anchor[3], false );

			GPlayer.m_touchenabled = true;
			GEnemy.m_enabled = true;
		}
	}

	public void ControlSkillButton(int index)
	{
		if( index == 0 )
		{
			// Before step 4 this keeps the first skill button hidden whenever other code tries to
			// change it.
			NGUITools.SetActive( GameRuns.GetRuns().m_butSkills[0].gameObject, m_step >= 4 );
		}
	}

	public IEnumerator taking_item(int type)
	{
		if( m_step == 5 )
		{
			m_step = 6;

			NGUITools.SetActive( m_anchor[7], true );

			GPlayer.m_touchenabled = false;
			GEnemy.m_enabled = false;

			yield return new WaitForSeconds( WAITTIME );

			NGUITools.SetActive( m_anchor[7], false );

			GPlayer.m_touchenabled = true;
			GEnemy.m_enabled = true;
		}
	}
}
