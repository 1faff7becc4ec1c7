/*
 * Static coin rewards per zero-based stage, larger when define._hard > 0. For example, a stage-4
 * kill pays 4+1+10 = 15 normally and (4+1+70)*2 = 150 in hard mode.
 */
using UnityEngine;

public class CommonDefine {
    public CommonDefine() {
    }

    public static int GetKillCoin(int stg)
    {
        int coin = 0;
        if (define._hard > 0)
        {
            coin = (int)((stg + 1.0f + 70)) * 2;
        }
        else
        {
            coin = (int)(stg + 1.0f + 10);
        }

        return coin;
    }

    public static int GetAwardCoin(int killCount, int stg)
    {
        int coin = 0;
        if (define._hard > 0)
        {
            coin = (int)((stg + 1.0f + 60) * killCount) * 2;
        }
        else
        {
            coin = (int)((stg+1.0f) * killCount);
        }

        return coin;
    }

	public static int GetVideoRewardCoin(int stage)
	{
		int coin = 0;
		int n = stage + 1;
		if (define._hard > 0)
		{
			coin = (int)(0.5f*(n*n) +209f*n+3790.5f);
		} 
		else 
		{
			coin = (int)(0.7f*(n*n) +22.6f*n+176.7f);
		}
		
		// Rounds down to a multiple of ten. Normal stage 9 gives n = 10, then 70+226+176.7 =
		// 472.7, truncated to 472, then 470.
		coin = (coin / 10) * 10;
		return coin;
	}
}
