/*
 * Holds the client-wide game state in one GameMgr component: the local user's IDs, profile and VIP
 * info, the current match settings, the room player list and end-of-game reward values. Init must
 * run before use; it creates the table data, clears MyInfo, and sets MySlot to -1 and Ante to 0.
 * Players are added one at a time with AddPlayer, which needs MyInfo to be set first.
 * SortPlayerList then rotates the list so the local player comes first and sets IsBeginner. The
 * tutorial checks read the step number stored in MyInfo through MainTutorial and test it against
 * ranges of eMainTutorial values, and a quicksdk login user can be cached and later read back
 * once.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace DiceClient
{
    /// <summary>
    /// ゲームの管理を行うクラス
    /// </summary>
    public class GameMgr : MonoSingleton<GameMgr>
    {
        /// <summary>
        /// Tutorial progress steps, stored as an int in the user info. The range checks below treat
        /// each half-open span between two _End values as one stage, so the numeric order of these
        /// values decides which stage a step belongs to.
        /// </summary>
        public enum eMainTutorial
        {
            /// <summary>
            /// MainTutorial returns this value when MyInfo is null. Because it is below every other
            /// value, IsTutorial and IsInGameTutorial both return true for it.
            /// </summary>
            NotLoadUserInfo = -1,                           // ユーザ情報未取得状態

            NoTutorial        = 0,                          // チュートリアル無し
            FirstPlayTutorial = 1,                          // チュートリアル開始
            FirstPlayTutorial_Path_1_End = 2,               // チュートリアル１直進終了
            FirstPlayTutorial_Path_2_End = 3,               // チュートリアル１左折終了
            FirstPlayTutorial_Roll_End   = 4,               // チュートリアル２移動終了
            FirstPlayTutorial_FirstMove_End = 5,            // チュートリアル２移動終了
            FirstPlayTutorial_FirstComplete = 6,            // チュートリアル１完了
            FirstPlayTutorial_SecondComplete = 7,           // チュートリアル２完了
            FirstPlayTutorial_ThirdComplete = 8,            // チュートリアル３完了
            FirstPlayTutorial_End = 10,                     // チュートリアル終了

            CombineBackPlayTutorial = 31,                               // 戻るチュートリアル開始
            CombineBackPlayTutorial_FirstPawnMove_End = 32,             // 戻るチュートリアル　１個目移動後
            CombineBackPlayTutorial_SecondPawnMove_End = 33,            // 戻るチュートリアル　合体1(２個目移動)後
            CombineBackPlayTutorial_ThirdPawnMove_End = 34,             // 戻るチュートリアル　1個から直接3個作成１個目
            CombineBackPlayTutorial_CompletePawn = 35,                  // 戻るチュートリアル　うましかと同じ位置場合の合体

            CombineBackPlayTutorial_End = 40,                           // 戻るチュートリアル終了

            CrossRoadPlayTutorial = 51,                     // 分かれ道チュートリアル開始
            CrossRoadPlayTutorial_Pawn_MoveEnd_1 = 52,      // 分かれ道チュートリアル　１回移動後(分かれ道前)
            CrossRoadPlayTutorial_Pawn_MoveEnd_2 = 53,      // 分かれ道チュートリアル　２回移動後(分かれ道後)
            CrossRoadPlayTutorial_Pawn_Complete = 54,       // 分かれ道チュートリアル　マックス終了後
            CrossRoadPlayTutorial_End = 55,                 // 分かれ道チュートリアル終了

            ItemAttackPlayTutorial = 71,                    // アイテム攻撃チュートリアル開始
            ItemAttackPlayTutorial_Use_ItemCard_1 = 72,     // アイテム攻撃チュートリアル　攻撃アイテム１
            ItemAttackPlayTutorial_FirstPawn_Attack_1_End = 73,     // アイテム攻撃チュートリアル　攻撃アイテム１後
            ItemAttackPlayTutorial_Use_ItemCard_2 = 74,     // アイテム攻撃チュートリアル　攻撃アイテム１２個目へ
            ItemAttackPlayTutorial_FirstPawn_Attack_2_End = 75,     // アイテム攻撃チュートリアル　攻撃アイテム２後
            ItemAttackPlayTutorial_Use_ItemCard_3 = 76,     // アイテム攻撃チュートリアル　攻撃アイテム３
            ItemAttackPlayTutorial_CompletePawn = 77,       // アイテム攻撃チュートリアル　マックス
            ItemAttackPlayTutorial_End = 78,                // アイテム攻撃チュートリアル終了

            UseSkillPlayTutorial = 91,                      // スキル使用チュートリアル開始
            UseSkillPlayTutorial_Use_Skill_1 = 92,          // スキル使用チュートリアル　スキル鞭同じ場所
            UseSkillPlayTutorial_Use_ItemCard_1 = 93,       // スキル使用チュートリアル　アイテム攻撃
            UseSkillPlayTutorial_Use_Skill_2 = 94,          // スキル使用チュートリアル　スキル鞭マックスゴール
            UseSkillPlayTutorial_End = 95,                  // スキル使用チュートリアル終了

            /// <summary>
            /// This is the highest value. IsTutorial returns true for every step below it.
            /// </summary>
            InsertName = 126,                               // ユーザ名登録
        }

        #region 処理完了後のデータの変更用の一時変数
        /// <summary>
        /// Init resets these to false or zero and creates a new sOnEndGame.
        /// </summary>
        public bool isEndGameReward = false;          // ゲーム終了
        public long endGameChangeMoney;               // 賞金
        public long endGameChangeGold;                 // 変更ゴールド数
        public int endGameChangeGoal;                  // 変更交流度
        public sOnEndGame endGameRewardData;          // 交流度
        public int lastTutorialSendTime;
        #endregion

        public GameData GameTableData { get; private set; }
        public bool IsSinglePlay { get; set; }
        public bool SkipCheckTutorial { get; set; }

        public bool ReEnterInGame { get; set; }
        public string ReEnterInPID { get; set; }

        /// <summary>
        /// Awake sets this to 0, and only SetUID changes it. Init does not reset UID, PID, Platform
        /// or VipInfo.
        /// </summary>
        public int UID { get; private set; } //テスト用QuickSDKユーザーIDから設定
        public string PID { get; private set; }

        public EChannel Platform { get; private set; }
        public UserInfo MyInfo { get; private set; }
        /// <summary>
        /// This is -1 after Init until SetMySlot or AddPlayer sets it. SortPlayerList finds the
        /// local player by matching this slot.
        /// </summary>
        public int MySlot { get; private set; }
        public BlueVipInfo VipInfo { get; private set; }
        public long Ante { get; set; }
        public eBattleMode BattleMode { get; set; }             // ゲームの形式
        public sbyte ChannelGold { get; set; }         // チャンネル別ゴールド100未満(1, 2, 3)
        public int MapId { get; set; }                 // テーブルID
        /// <summary>
        /// Only SortPlayerList sets this. It is true when the user has fewer than 3 wins and every
        /// other player has a uID of 0 or less.
        /// </summary>
        public bool IsBeginner { get; private set; }            // 玄人(ゲストマップを選択できるユーザ)
        public int PlayerNum { get; private set; }                  // プレイ人数
        /// <summary>
        /// AddPlayer fills this list, SortPlayerList rebuilds it with the local player at index 0,
        /// and ClearPlayerList empties it.
        /// </summary>
        private List<RoomPlayer> listPlayerInfo = new List<RoomPlayer>();
        /// <summary>
        /// Casts MyInfo.Tutorial straight to the enum. A stored number that matches no member still
        /// passes through and is compared by its numeric value in the range checks.
        /// </summary>
        public eMainTutorial MainTutorial
        {
            get 
            {
                if (MyInfo == null)
                {
                    return eMainTutorial.NotLoadUserInfo;
                }
                return (eMainTutorial)MyInfo.Tutorial;
            }
        }
        
        public bool isTestResult = true;    //result画面表示テスト用
        public bool isTestOutResult = true;   //全員退席テスト用

        private void Awake()
        {
            UID = 0;

            //dotweenの処理を時間通りにしたい場合、trueにしないとカクつく
            DOTween.useSmoothDeltaTime = true;
        }

        /// <summary>
        /// ゲーム管理の初期化
        /// </summary>
        public void Init()
        {
            DontDestroyOnLoad();

            GameTableData = new GameData();

            SkipCheckTutorial = false;

            // With MyInfo cleared, MainTutorial reports NotLoadUserInfo until SetMyInfo runs.
            // AddPlayer and SortPlayerList read MyInfo.UID and MyInfo.WinCnt, so they throw if
            // called before then.
            MyInfo = null;
            MySlot = -1;
            Ante = 0;

            #region 処理完了後のデータの変更用の一時変数
            isEndGameReward = false;         // ゲーム終了
            endGameChangeMoney = 0;          // 賞金
            endGameChangeGold = 0;           // ゲーム中のゴールド変化
            endGameChangeGoal = 0;           // ゲーム中の親密度変化
            endGameRewardData = new sOnEndGame();    // 交流度
            lastTutorialSendTime = 0;
            #endregion
        }

        #region 自身情報

        /// <summary>
        /// UID設定
        /// </summary>
        /// <param name="uID"></param>
        public void SetUID(int uID)
        {
            UID = uID;
        }

        public void SetPID(string pID)
        {
            PID = pID;
        }


        #endregion

        /// <summary>
        /// チャンネル設定
        /// </summary>
        /// <param name="platform"></param>
        public void SetPlatform(EChannel platform)
        {
            Platform = platform;
        }

        /// <summary>
        /// 自分の情報設定
        /// </summary>
        /// <param name="info"></param>
        public void SetMyInfo(UserInfo info)
        {
            MyInfo = info;
        }

        /// <summary>
        /// VIP情報
        /// </summary>
        /// <param name="info"></param>
        public void SetVipInfo(BlueVipInfo info)
        {
            VipInfo = info;
        }

        /// <summary>
        /// 自分がいる場所設定
        /// </summary>
        /// <param name="slot"></param>
        public void SetMySlot(int slot)
        {
            MySlot = slot;
        }

        /// <summary>
        /// ゲームに参加している他のプレイヤーの情報削除
        /// </summary>
        public void ClearPlayerList()
        {
            // Clears only the list; MySlot, Ante and IsBeginner keep their values.
            listPlayerInfo.Clear();
        }

        /// <summary>
        /// ゲームに参加しているプレイヤー数取得
        /// </summary>
        /// <returns></returns>
        public int GetPlayerCount()
        {
            return listPlayerInfo.Count;
        }

        /// <summary>
        /// 指定した配列の位置のプレイヤーを取得
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public RoomPlayer GetPlayer(int index)
        {
            // An out-of-range index returns null instead of throwing, which lets
            // GetPlayerBettingMoney return 0 in that case.
            if (index < 0 || index >= listPlayerInfo.Count)
            {
                return null;
            }
            return listPlayerInfo[index];
        }

        /// <summary>
        /// プレイヤーの掛け金取得（指定の配列の場所）
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public int GetPlayerBettingMoney(int index)
        {
            RoomPlayer _player = GetPlayer(index);
            if (_player == null)
            {
                return 0;
            }
            return (int)_player.bettingMoney;
        }

        /// <summary>
        /// ゲーム参加しているプレイヤーの情報を追加する
        /// </summary>
        /// <param name="roomPlayer"></param>
        public void AddPlayer(RoomPlayer roomPlayer)
        {
            // Reads MyInfo.UID, so SetMyInfo must run first. When the added player is the local
            // user, MySlot takes that player's slot, which SortPlayerList later searches for.
            if (roomPlayer.uID == MyInfo.UID)
            {
                MySlot = roomPlayer.slot;
            }

            listPlayerInfo.Add(roomPlayer);
        }

        /// <summary>
        /// プレイヤーの情報を守らのプレイヤーを先頭に並び替える
        /// </summary>
        public void SortPlayerList()
        {
            // If no player has MySlot, _startPos stays 0 and the existing order is kept.
            int _startPos = 0;
            for (int i = 0; i < listPlayerInfo.Count; ++i)
            {
                if (listPlayerInfo[i].slot == MySlot)
                {
                    _startPos = i;
                    break;
                }
            }

            List<RoomPlayer> _tempList = new List<RoomPlayer>();
            // Copies the list as a ring starting at _startPos, wrapping i back to 0, while cnt
            // limits the copy to exactly Count entries. For example, slots [2,0,1] with MySlot 0
            // give _startPos 1 and the new order [0,1,2].
            for (int i = _startPos, cnt = 0; cnt < listPlayerInfo.Count; ++cnt)
            {
                if (i >= listPlayerInfo.Count)
                {
                    i = 0;
                }
                _tempList.Add(listPlayerInfo[i]);
                ++i;
            }
            listPlayerInfo = _tempList;

            bool _isGuest = true;
            // Starts at 1 to skip the local player, now at index 0. An empty or one-entry list
            // leaves _isGuest true.
            for (int i = 1; i < listPlayerInfo.Count; ++i)
            {
                if (listPlayerInfo[i].uID > 0)
                {
                    _isGuest = false;
                    break;
                }
            }

            IsBeginner = false;
            // IsBeginner is reset first, so a later sort with a non-guest player or 3 or more wins
            // turns it back off.
            if (MyInfo.WinCnt < 3)
            {
                if (_isGuest)
                {
                    IsBeginner = true;
                }
            }
        }

        #region ゲームの財産管理

        /// <summary>
        /// プレイ人数設定
        /// </summary>
        /// <param name="playerNum"></param>
        public void SetPlayerNum(int playerNum)
        {
            PlayerNum = playerNum;
        }

        /// <summary>
        /// 一ゲームの合計参加金額設定
        /// </summary>
        /// <param name="bettingMoney"></param>
        public void AddAnte(long bettingMoney)
        {
            // Adds to the current total. SetAnte overwrites the total and Init sets it to 0, so
            // the sum starts from whatever the last of these left.
            Ante += bettingMoney;
        }

        /// <summary>
        /// 一ゲームの合計参加金額設定
        /// </summary>
        /// <param name="ante"></param>
        public void SetAnte(long ante)
        {
            Ante = ante;
        }
        #endregion

        #region チュートリアル判定

        /// <summary>
        /// チュートリアルの しているか
        /// </summary>
        /// <returns></returns>
        public bool IsTutorial()
        {
            // SkipCheckTutorial overrides the step check and reports no tutorial. Init sets it to
            // false.
            if (SkipCheckTutorial)
            {
                return false;
            }

            // True for every step below InsertName (126), including NotLoadUserInfo (-1) when no
            // user info is loaded.
            if (MainTutorial < eMainTutorial.InsertName)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 最初のゲームのチュートリアル中か
        /// </summary>
        /// <returns></returns>
        public bool IsFirstGameTutorial()
        {
            // Covers steps 0 to 9. NoTutorial (0) counts as part of the first tutorial, while -1
            // and FirstPlayTutorial_End (10) do not.
            if (MainTutorial >= eMainTutorial.NoTutorial && MainTutorial < eMainTutorial.FirstPlayTutorial_End)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// db削除不要
        /// </summary>
        /// <returns></returns>
        public bool IsOpenBoxTutorial()
        {
            // Returns false for every tutorial step; IsSecondGameTutorial below does the same.
            return false;
        }

        public bool IsSecondGameTutorial()
        {
            return false;
        }

        /// <summary>
        /// 戻るチュートリアル中か
        /// </summary>
        /// <returns></returns>
        public bool IsCombineBackTutorial()
        {
            // Covers steps 10 to 39. FirstPlayTutorial_End (10) already counts as this stage and
            // CombineBackPlayTutorial_End (40) does not; unnamed values 11 to 30 also fall inside
            // it.
            if (MainTutorial >= eMainTutorial.FirstPlayTutorial_End && MainTutorial < eMainTutorial.CombineBackPlayTutorial_End)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// 分かれ道チュートリア中か
        /// </summary>
        /// <returns></returns>
        public bool IsCrossRoadTutorial()
        {
            // Covers steps 40 to 54. CombineBackPlayTutorial_End (40) counts here, and
            // CrossRoadPlayTutorial_End (55) belongs to the next stage.
            if (MainTutorial >= eMainTutorial.CombineBackPlayTutorial_End && MainTutorial < eMainTutorial.CrossRoadPlayTutorial_End)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// アイテム攻撃チュートリアル中か
        /// </summary>
        /// <returns></returns>
        public bool IsItemAttackTutorial()
        {
            // Covers steps 55 to 77. CrossRoadPlayTutorial_End (55) counts here, and
            // ItemAttackPlayTutorial_End (78) belongs to the next stage.
            if (MainTutorial >= eMainTutorial.CrossRoadPlayTutorial_End && MainTutorial < eMainTutorial.ItemAttackPlayTutorial_End)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// スキル使用チュートリアル中か
        /// </summary>
        /// <returns></returns>
        public bool IsUseSkillTutorial()
        {
            // Covers steps 78 to 94. UseSkillPlayTutorial_End (95) is excluded.
            if (MainTutorial >= eMainTutorial.ItemAttackPlayTutorial_End && MainTutorial < eMainTutorial.UseSkillPlayTutorial_End)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// ゲーム中チュートリアルか
        /// </summary>
        /// <returns></returns>
        public bool IsInGameTutorial()
        {
            // Anything below 95 covers every in-game stage above plus NotLoadUserInfo (-1). Unlike
            // IsTutorial, this check ignores SkipCheckTutorial.
            if (MainTutorial < eMainTutorial.UseSkillPlayTutorial_End)
            {
                return true;
            }

            return false;
        }

        #endregion

        #region ユーザ情報キャッシュ
        /// <summary>
        /// Null means nothing is cached. mChannelID and mChannelUID are filled together with it by
        /// CacheUserInfo.
        /// </summary>
        quicksdk.UserInfo mUserInfo = null;   //ログイン完了時のユーザ情報の保持
        int mChannelID = 0;
        string mChannelUID = string.Empty;

        public void ClearCacheUserInfo()
        {
            mUserInfo = null;
            mChannelID = 0;
            mChannelUID = string.Empty;
        }

        /// <summary>
        /// Builds a role record from the user info. Name, PID and level come from info, and the
        /// other fields are fixed empty strings or "0". A null info throws when its fields are
        /// read.
        /// </summary>
        public quicksdk.GameRoleInfo GetRoleInfo(
            UserInfo info
            )
        {
            quicksdk.GameRoleInfo gameRoleInfo = new quicksdk.GameRoleInfo();
            //ユーザ名。
            gameRoleInfo.gameRoleName = info.Name;
            //ユーザ 用户角色ID，用于数据统计
            gameRoleInfo.gameRoleID = info.PID;
            //ユーザ登録日時
            gameRoleInfo.roleCreateTime = string.Empty;

            //[必须]角色余额充值系统 String类型 否 String 否
            gameRoleInfo.gameRoleBalance = string.Empty;
            //[必须]用户角色VIP等级 String类型 是 String 否
            gameRoleInfo.vipLevel = "0";
            //サーバーID(字)
            gameRoleInfo.serverID = "0";
            //サーバ名
            gameRoleInfo.serverName = string.Empty;
            //[必须]公会名 String类型 是 String 否
            gameRoleInfo.partyName = string.Empty;
            //ゲームレベル
            gameRoleInfo.gameRoleLevel = info.Level.ToString();
            return gameRoleInfo;
        }

        public void CacheUserInfo(quicksdk.UserInfo userInfo)
        {
            mUserInfo = userInfo;
            // The channel type and user ID are read from the SDK instance at call time, so they
            // reflect the SDK state when caching, not when reading.
            mChannelID = quicksdk.QuickSDK.getInstance().channelType();
            mChannelUID = quicksdk.QuickSDK.getInstance().userId();
        }

        /// <summary>
        /// Returns false and leaves the ref arguments unchanged when nothing is cached. On success
        /// it clears mUserInfo, so a second read returns false, while the channel ID and UID remain
        /// until ClearCacheUserInfo or the next CacheUserInfo.
        /// </summary>
        public bool ReadCacheUserInfo(ref quicksdk.UserInfo userInfo, ref int channelID, ref string channeUlID)
        {
            if (mUserInfo == null)
            {
                return false;
            }
            userInfo = mUserInfo;
            channelID = mChannelID;
            channeUlID = mChannelUID;
            mUserInfo = null;
            return true;
        }
        #endregion

        /// <summary>
        /// ゴールドモードか？
        /// </summary>
        /// <returns></returns>
        public bool IsGoldMode()
        {
            // Only Individual_Gold and Team_Gold return true; every other eBattleMode returns
            // false.
            if (BattleMode == eBattleMode.Individual_Gold || BattleMode == eBattleMode.Team_Gold)
            {
                return true;
            }
            return false;
        }

    }
}
