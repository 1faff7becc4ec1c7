/*
 * Fixed limits for ranking battles: attempt cap, recovery interval and battle duration.
 */
using UnityEngine;

namespace NetCommon {
    public class RankingCommon
    {
        public const int MaxRankingBattleCnt = 5;
        public const int MaxRankingBattleCntRemainTime = 900;
        public const int MaxRankingBattleTime = 60;
    }

}
