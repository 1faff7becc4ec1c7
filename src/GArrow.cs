/*
 * Moves along x only, toward its target, at 600 units per second. Once within this frame's step of
 * the target, it sends set_damage with the attack from set_atkpoint and deactivates; it also
 * deactivates when the target is gone or inactive.
 */
using UnityEngine;

//화살: 목표까지 날아가 공격력만큼 데미지를 주고 풀로 돌아간다.
public class GArrow : GObject
{
	GObject m_target;

	void set_target(GObject target)
	{
		m_target = target;
		m_speed = 600;
	}

	void set_atkpoint(int atk)
	{
		m_atk = atk;
	}

	void Update()
	{
		//목표가 사라졌으면 풀로 돌아간다.
		if (m_target == null || !m_target.gameObject.activeInHierarchy)
		{
			gameObject.SetActive(false);
			return;
		}

		Vector3 pos = transform.position;
		float diff = m_target.transform.position.x - pos.x;
		float step = m_speed * Time.smoothDeltaTime;
		if (Mathf.Abs(diff) <= step)
		{
			m_target.SendMessage("set_damage", m_atk, SendMessageOptions.DontRequireReceiver);
			gameObject.SetActive(false);
			return;
		}

		pos.x += diff > 0 ? step : -step;
		transform.position = pos;
	}
}
