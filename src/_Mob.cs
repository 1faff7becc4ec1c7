using UnityEngine;


//정규몹들.
public class _Mob {

	//아이디.
	//이동.
	//범위.
	//공격력.
	//체력.
	//가져온 금액.
	//가져온 음식.
	//넉백당하는가?
	//넉백 힘.
	//딜레이 시간.
	//체력패널 바 높이.

	public int idx;
	/// <summary>
	/// Plain data record. Unset fields stay zero or null.
	/// </summary>
	public int movespeed;
	public int range;
	public int atk;
	public int hp;
	
	public int takegold;
	public int takefood;

	//넉백시의
	public int blowed;
	public int blowatk;

	//생상한다.
	public float delaytime;
	public float hp_y;
	
	public string name;
};
