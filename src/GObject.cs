/*
 * Base component holding the shared unit data that GEnemy reads and writes through public fields:
 * HP, attack, speed, velocity, pending heal and hit values, and an effect flag bitmask with
 * helpers to set and clear bits.
 */
using UnityEngine;
using EasyMotion2D;
using SpriteRenderer = EasyMotion2D.SpriteRenderer;

public	class	GObject : MonoBehaviour
{
	/// <summary>
	/// Single-bit effect flags combined in m_flag; attackers set them and GEnemy.calc_hppoint
	/// consumes one per hit.
	/// </summary>
	public static 	uint	EF_BLOW			= 1 << 0;
	public static 	uint	EF_KNOCKDOWN	= 1 << 1;
	public static 	uint	EF_BLOWPER		= 1 << 2;
	public int				m_life			= 1;
	public	SpriteRenderer	m_spriterender;
	public	SpriteAnimation	m_anim;
	public	GameObject		m_runs;
	
	public	int				m_hitpoint		= 0;
	public	int				m_healpoint		= 0;
	public	int				m_kind			= 0;
	public	float			m_damagetimer	= 0.0f;
	public	float			m_damagestandtimer	= 0.0f;
	public	int				m_idnr			= -1;
	public	int				m_mhp			= 0;
	public	int				m_chp			= 0;
	public	int				m_atk			= 1;
	public	int				m_blowed		= 0;
	public	int				m_blowatk		= 0;
	public	AudioClip[]		m_snd;
	public	Vector3			m_velocity		= new Vector3(0,0,0);
	public	float			m_speed			= 20;
	public	uint			m_flag			= 0;
	public	float			m_hpgage_timer	= 0;
	public	Vector3			m_dmgpoint		= new Vector3(0f,0f,0f);

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake ()
	{

	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start ()
	{
		
	}

	void Update ()
	{
	}

	private	void	set_damage(int p)
	{
		
	}

	public	virtual	void	add_hp(int hp)
	{
		// Only queues the heal amount; GEnemy applies it in Update.
		m_healpoint	= hp;
	}
	
	public void addFlag(uint flag)
	{
		// Setting a flag that is already set leaves m_flag unchanged.
		if((m_flag & flag) == 0)
		{
			m_flag	|= flag;
		}
	}
	public void popFlag(uint flag)
	{
		if((m_flag & flag) != 0)
		{
			// XOR after the membership test clears the bit; popping a flag that is not set does
			// nothing.
			m_flag ^= flag;
		}
	}
}
