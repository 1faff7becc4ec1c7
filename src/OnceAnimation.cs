/*
 * Plays the sprite animation once, then removes the object: EndAnimation sets life negative and
 * the next Update destroys it, or only deactivates it if initialize got false; objects named with
 * "offwith" notify GameState when destroyed.
 */
using UnityEngine;

public class OnceAnimation : MonoBehaviour
{
	private EasyMotion2D.SpriteAnimation m_anim ;
	private int m_life = 1;
	private bool m_isDestory = true ;

	// Use this for initialization
	void Start ()
	{
		m_anim = GetComponent <EasyMotion2D.SpriteAnimation> () ;
	}

	void OnDestroy ()
	{
		if (name.Contains ("offwith"))
		{
			GameObject gs = GameObject.FindWithTag ("GameState");
			if (gs != null)
				gs.SendMessage ("didEndOffWithAni", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Life 0 clears an earlier end, so Update keeps a reused object alive.
	/// </summary>
	void initialize (bool isDestory)
	{
		m_isDestory = isDestory;
		m_life = 0 ;
		if (m_anim != null)
		{
			m_anim.StopAll () ;
			m_anim.Play () ;
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if (m_life < 0)
		{
			if (m_isDestory)
				DestroyImmediate (gameObject);
			else
				gameObject.SetActive (false);
		}
	}

	void EndAnimation (EasyMotion2D.SpriteAnimationEvent evt)
	{
		m_life = -1 ;
	}
}
