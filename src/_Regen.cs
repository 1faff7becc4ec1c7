using UnityEngine;
using System.Collections.Generic;


//리젠 정보
public class _Regen {

	//생성된 몹들.
	public List<int> arrays = new List<int>();
	//다음 집행 시간.
	public float time;
	//몬스터 생성의 체력강화
	public float atkup;
	//체력업
	public float chpup;
	//만일 보이는 경우 출력.
	public int boss;

	/// <summary>
	/// Always three entries, starting at zero.
	/// </summary>
	public int[] rushno = new int[3];

	//생성할 몹 아이디
	public int idx;

	public int totalcount;
}
