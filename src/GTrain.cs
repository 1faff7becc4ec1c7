/*
 * Drives a train skill object that runs right across the screen and hits, once each, every mob
 * that existed when it spawned, until its attack pool is spent or it reaches the right edge. Start
 * snapshots mob ids into m_targets. Update moves the train, deals damage and starts the stop
 * animation. EndAnimation then starts a two-second timer; when it expires, m_life becomes -1 and
 * the object destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;
using EasyMotion2D;

//기차
public class GTrain : GObject {

	float m_killtimer;
	int m_stopmove;
	List<int> m_targets;

	public GTrain() {
	}

	void Start()
	{
		m_speed = 180;
		// The attack pool comes from the train table, indexed by skill 6's level minus one, so
		// level 1 reads Point[0].
		m_atk =	StaticData.AliceData.Instance.train.Point[define.get_alice_skillLv(6)-1].Int;
		
		m_spriterender = GetComponent<SpriteRenderer>();
		m_anim = GetComponent<SpriteAnimation>();	
		m_runs = GameObject.FindWithTag("GameState");
		
		// Only mobs present at spawn are recorded, so mobs spawned later are never hit.
		m_targets = new List<int>();
		GameObject[] mobs = GameObject.FindGameObjectsWithTag("Mob");
		foreach (GameObject find in mobs) {
			GObject mob = find.GetComponent<GObject>();
			m_targets.Add(mob.m_idnr);
		}
	}

	//삭제한다.
	void OnDestroy()
	{
		m_targets = null;
	}
	
	//만일 확인된경우
	bool find_target(int idnr) {
		// Removing the matched id makes the check one-shot: a mob already hit returns false on
		// every later frame.
		for(int i=0; i<m_targets.Count; i++) {
			if(m_targets[i] == idnr) {
				m_targets.RemoveAt(i);
				return true;
			}
		}
		return false;
	}

	//갱신을 행한다.
	void Update()
	{
		GameObject[] mobs = GameObject.FindGameObjectsWithTag("Mob");
		Vector3 vec = transform.position;
		
		//만일 움직일수 있는 상태가 되면 문제입니다.
		if(m_stopmove == 0 ) {
			vec.x +=  m_speed*Time.smoothDeltaTime;

			foreach(GameObject find in mobs) {
				//만일 확인된 x 보다 어떤 경우는?
				if(find.transform.position.x <= vec.x ) {
					GObject mob = find.GetComponent<GObject>();

					//이미 확인된 경우는.
					if(!find_target(mob.m_idnr))
						continue;
					
					//변경합니다
					m_atk	-= mob.m_chp;
					
					// The pool already dropped by the mob's full current HP, even when the damage
					// dealt is cut below.
					int damage = mob.m_chp;
					
					// Kinds 9, 10, 11 and 15 take a third, using integer division, so a mob with
					// 10 HP takes 3.
					if(mob.m_kind == 9 || mob.m_kind == 10 || mob.m_kind == 11 || mob.m_kind == 15) {
						damage /= 3;
					}
					
					//만일 kind가 열차 를 공격하지 못하는놈들이면 공력력은 1/3밖에 못줍니다.
					find.SendMessage("set_damage", damage, SendMessageOptions.DontRequireReceiver);
					
					//피가 튀게끔 설정합니다.
					Vector3 vec2 =  find.transform.position;
					GameObject blood = GameRuns.find_charobj("prefabs/blood00@2x");
					
					define.Instance.setPosition(blood.transform, vec2.x, (vec2.y+40)  , vec2.z);
					define.Instance.setScale(blood.transform, 1 * define.rbd, 1 * define.rbd, 1 );			
					blood.SendMessage("initialize", false, SendMessageOptions.DontRequireReceiver);
					
					// Below 1 the train stops where it is and plays its end animation, and break
					// skips the remaining mobs this frame.
					if(m_atk < 1) {
						//다 공격한 경우는.
						m_stopmove = 1;
						
						m_anim.StopAll();
						m_anim.Play("Heroskill04_1@2x");
						break;
					}
				}
			}
		}

		//화면의 끝까지 달린다.
		if(m_killtimer == 0 && vec.x > GPlayer.m_landscapewidth*GPlayer.m_landscape_ratio-100) {
			m_stopmove = 1;
			
			m_anim.StopAll();
			m_anim.Play("Heroskill04_1@2x");
			// Clamping to the limit makes the > test fail on the next frame, so the stop animation
			// starts only once.
			vec.x = GPlayer.m_landscapewidth*GPlayer.m_landscape_ratio-100;
		}
		
		transform.position = vec;

		//삭제한다.
		if(m_killtimer > 0 ) {
			m_killtimer -= Time.smoothDeltaTime;
			if(m_killtimer <=0 ) {
				m_killtimer = 0; 
				m_life = -1;
			}
			
			m_spriterender.color.a = Mathf.Lerp(0, 2, m_killtimer);
		}
		
		//자살한다.
		if(m_life == -1) {
			Object.DestroyImmediate(this.gameObject);	
		}
	}
	
	//애니메이션이 끝난 경우는.
	void EndAnimation(SpriteAnimationEvent evt) {
		// Starts the countdown in Update that fades the sprite and then destroys the object.
		m_killtimer = 2f;
	}
}
