/*
 * Numeric result codes: 1 means success, and codes from 200 up name specific user, ranking, reward
 * and lookup failures.
 */
namespace NetCommon
{
    public enum eErrorCode
    {
        /// <summary>
        /// Zero is the enum's default value, so an unset code reads as failure.
        /// </summary>
        eErrorCode_UknowFailed = 0,
        eErrorCode_Success = 1,

        #region
        eErrorCode_NotExistInfo = 200,
        eErrorCode_NotEnoughRankingBattleCount = 210,
        eErrorCode_NotRankingEventTime = 211,
        eErrorCode_AlreadyReceiveReward = 212,
        eErrorCode_ExistUser = 213,
        eErrorCode_NotFoundUser = 214,

        eErrorCode_RegistrationPID = 225,

        eErrorCode_NotFoundBattleInfo = 226,
        #endregion
    }
}
