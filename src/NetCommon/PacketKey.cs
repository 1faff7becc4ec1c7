using UnityEngine;

namespace NetCommon {
    /// <summary>
    /// These values are the field names exchanged with the server. Renaming a constant is harmless,
    /// but changing its string changes the key on the wire.
    /// </summary>
    public class PacketKey
    {
        /// <summary>
        /// Server.SendRequest posts the AES-encrypted JSON of all request parameters under this
        /// single form field.
        /// </summary>
        public const string MSG = "MSG";                            //packetData
        /// <summary>
        /// Server.Response reports success only when this field equals 1 and passes the raw number
        /// on as the error code. A missing field counts as 0.
        /// </summary>
        public const string Result = "result";                      //결과값 (0:성공,-1:실패)
        public const string PID = "PID";                            //유저 토큰검증
        public const string OSType = "deviceType";                  //OS Type
        public const string GameName = "gameName";                  //게임이름
        public const string UserName = "UserName";                  //유저이름
        /// <summary>
        /// The wire key differs from the constant name; callers must use the string value.
        /// </summary>
        public const string RemainEventTime = "RemainRankingEventTime";//남은이벤트시간
        public const string ExistRewardCnt = "ExistRewardCnt";      //보상여부
        public const string isCanReward = "isCanReward";            //보상여부
        public const string BuildNo = "buildNo";                    //빌드화버전
        public const string Banner = "banner";                      //배너
        public const string Video = "video";                        //동영상
        public const string Rank = "Rank";                          //랭킹
        public const string Point = "Point";                        //랭킹점수
        public const string RankTop5 = "RankTop5";                  //상위 5위
        public const string RankMe = "RankMe";                      //내 랭킹순위
        public const string RankFront = "RankFront";                //앞 랭킹순위
        public const string RankBack = "RankBack";                  //뒤 랭킹순위
        public const string PointBonusLv = "PointBonusLv";          //배수내역 (EPointBonusLv:2배, 4배, 6배, 8배)
        public const string RemainBattleCntTime = "RemainBattleCntTime";//남은 랭킹도전 회복카운트
        public const string RemainBattleCnt = "RemainBattleCnt";    //남은 랭킹도전 횟수
        public const string LastStartGameOfRankingTime = "LastStartGameOfRankingTime";//마지막으로 랭킹도전 시간
        public const string StoneNum = "StoneNum";                  //보유 비석갯수
        public const string SuperRebirthNum = "SuperRebirthNum";    //보유 비상부활권갯수
        public const string RankForPercent = "RankForPercent";      //상위 몇%
        public const string SealNum = "SealNum";
        public const string UDID = "UDID";                          //Unique Device ID
        public const string NoticKey = "NoticKey";                  //푸시 키값
        public const string Seed = "Seed";
        public const string BattleLv = "BattleLv";
        public const string isEnableSuperRebirthTicket = "isEnableSuperRebirthTicket";          //비상부활권이 있냐?
        /// <summary>
        /// ReqSaveGameData and ReqLoadGameData both send the player ID under this key.
        /// </summary>
        public const string PlayerGameID = "PlayerGameID";  //플레이어 게임ID
        public const string GameData = "GameData";  //게임데이터
        public const string GameDataBackup = "GameDataBackup";  //게임데이터 백업본
        public const string GameDataTime = "GameDataTime";  //게임데이터 백업데이터 시간정보
    
    }
}
