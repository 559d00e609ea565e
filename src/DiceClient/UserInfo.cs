// The game's own record of the logged-in user (missing from the first commit): identity and
// server clock from the login server, the world server's user snapshot (money, level, cards,
// inventory, decks, time boxes), the lists later messages fill (mail, achievements, shop offer,
// gold battle times) and the local rules the handlers apply after a confirmed request.
// The nested records marshalled from the network use sequential layout with Pack = 1, like the
// other protocol structs; their wire order is the field order below.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

namespace DiceClient
{
    public class UserInfo
    {
        #region Nested records

        /// <summary>
        /// An owned character: i32 ID, u16 level (6 bytes).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public class sCharacterInfo
        {
            public int ID;
            public ushort level;
        }

        /// <summary>
        /// An owned dice: i32 ID, u16 level (6 bytes).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public class sDiceInfo
        {
            public int ID;
            public ushort level;
        }

        /// <summary>
        /// An owned stand (foothold): i32 ID (4 bytes).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public class sStandInfo
        {
            public int ID;
        }

        /// <summary>
        /// An item and its count: i32 ID, i32 cnt (8 bytes). IDs 11-14 are diamonds, gold and
        /// money; material ids are card pieces.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public class sInvenInfo
        {
            public int ID;
            public int cnt;

            public sInvenInfo()
            {
            }

            public sInvenInfo(int id, int cnt)
            {
                this.ID = id;
                this.cnt = cnt;
            }
        }

        /// <summary>
        /// A deck: i8 slot, i32[4] characterIDs (0 or -1 = empty), i32 diceID, i32 standID
        /// (25 bytes).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public class sDeckInfo
        {
            public sbyte slot;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public int[] characterIDs;
            public int diceID;
            public int standID;

            /// <summary>
            /// True when the card is part of this deck.
            /// </summary>
            public bool Contain(GoodsType type, int id)
            {
                switch (type)
                {
                    case GoodsType.Character:
                        return GetCharaSlot(id) != -1;
                    case GoodsType.Dice:
                        return diceID == id;
                    case GoodsType.Foothold:
                        return standID == id;
                }
                return false;
            }

            /// <summary>
            /// The character slot holding the id, or -1.
            /// </summary>
            public int GetCharaSlot(int id)
            {
                if (characterIDs == null)
                {
                    return -1;
                }
                return Array.IndexOf(characterIDs, id);
            }
        }

        /// <summary>
        /// A time box in a box slot: i8 slot, i32 boxID, bool bLock, i32 openDate (server
        /// seconds when unlocking ends) (10 bytes).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public class sTimeBoxInfo
        {
            public enum State
            {
                Lock,       // waiting for the player to start unlocking
                Wait,       // unlocking; opens at openDate
                Openable,   // unlocked
            }

            public sbyte slot;
            public int boxID;
            [MarshalAs(UnmanagedType.I1)]
            public bool bLock;
            public int openDate;

            public State GetState()
            {
                if (bLock)
                {
                    return State.Lock;
                }

                DateTime now = DateTime.UtcNow;
                UserInfo myInfo = MonoSingleton<GameMgr>.Instance.MyInfo;
                if (myInfo != null)
                {
                    now = myInfo.Now;
                }
                return (now >= Helper.GetDateTime(openDate)) ? State.Openable : State.Wait;
            }
        }

        /// <summary>
        /// The card shop offer: i32 endDate (server seconds), i32[3] shopIndex, i32[3] boughtCnt
        /// (28 bytes). endDate 0 means no offer loaded yet.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct sShopItemInfo
        {
            public int endDate;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = Constants.SHOP_ITEM_SLOT_CNT)]
            public int[] shopIndex;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = Constants.SHOP_ITEM_SLOT_CNT)]
            public int[] boughtCnt;
        }

        /// <summary>
        /// One ranking row: i32 rank, i32 changeRank, i32 uID, char[65] userName, u16 lv,
        /// i64 money, sBlueVipInfo bluevip (93 bytes).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public class sRankingUserInfo
        {
            public int rank;
            public int changeRank;
            public int uID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 65)]
            public string userName;
            public ushort lv;
            public long money;
            public sBlueVipInfo bluevip;
        }

        /// <summary>
        /// Claim state of one level-up event reward (one per LevelUpEvent table row).
        /// </summary>
        public class sRewardLevelInfo
        {
            public enum RewardState
            {
                InComplete,
                Complete,
            }

            public RewardState state;
        }

        #endregion Nested records

        #region Identity and clock

        public int UID { get; set; }
        public string PID { get; set; }

        /// <summary>
        /// Server date (seconds) handed over at login.
        /// </summary>
        public int ServerDate { get; private set; }

        /// <summary>
        /// Time.realtimeSinceStartup when ServerDate was received; Now runs from there.
        /// </summary>
        public float standardTime;

        /// <summary>
        /// The game's clock: the login server date plus the time played since (UTC).
        /// </summary>
        public DateTime Now
        {
            get { return Helper.GetDateTime(ServerDate).AddSeconds(Time.realtimeSinceStartup - standardTime); }
        }

        /// <summary>
        /// Whole seconds since ServerDate was received.
        /// </summary>
        public int PassTime
        {
            get { return (int)(Time.realtimeSinceStartup - standardTime); }
        }

        #endregion Identity and clock

        #region State

        public string Name { get; set; }
        public int Level { get; private set; }
        public int Exp { get; private set; }

        private long cashDia;
        private long freeDia;

        /// <summary>
        /// Paid and free diamonds together.
        /// </summary>
        public long Dia
        {
            get { return cashDia + freeDia; }
        }

        public long Gold { get; private set; }
        public long Money { get; set; }
        public long MoneyMax { get; private set; }
        public int WinCnt { get; private set; }
        public int Stamina { get; private set; }
        public int DailyCount { get; private set; }
        public int TimeBoxOpenCnt { get; private set; }
        public short ZoneID { get; private set; }

        public int FreeBoxDate { get; set; }
        public int MissionBoxDate { get; set; }
        public int MissionGoalCount { get; set; }

        public sbyte Tutorial { get; set; }
        public int ChannelNotice { get; set; }
        public bool IsVisitedCardShop { get; set; }

        public sBlueVipInfo BlueVip { get; private set; }
        public bool BlueVipRewardRedeemed { get; private set; }
        public bool QQHallNewRedeemed { get; private set; }
        public int QQHallLevelRedeemed { get; private set; }
        public long QQHallDailyRedeemed { get; private set; }

        public bool IsBlueVipValid
        {
            get { return Helper.IsBlueVipValide(BlueVip); }
        }

        private sbyte usingDeckSlot;
        private List<sDeckInfo> listDeckInfo = new List<sDeckInfo>();

        public List<sCharacterInfo> listPawnInfo = new List<sCharacterInfo>();
        public List<sDiceInfo> listDiceInfo = new List<sDiceInfo>();
        public List<sStandInfo> listFootholdInfo = new List<sStandInfo>();
        public List<sInvenInfo> listMaterialInfo = new List<sInvenInfo>();
        public List<sTimeBoxInfo> listBoxInfo = new List<sTimeBoxInfo>();

        public List<sMailInfo> listMailInfo = new List<sMailInfo>();
        public List<sAchievementInfo> listAchievementInfo = new List<sAchievementInfo>();
        public List<sAchievementDoneInfo> listAchievementDoneInfo = new List<sAchievementDoneInfo>();
        public List<GameData.AchievementGroup> listAchiveGroup = new List<GameData.AchievementGroup>();

        /// <summary>
        /// Built on first use by InitRewardInfo.
        /// </summary>
        public List<sRewardLevelInfo> listRewardLevelInfo = null;

        public sShopItemInfo regularChangeItemInfo;
        public ResGoldBattleTimes resGoldBattleTimes;

        // The level the last level-up request was sent from, so one request goes per level.
        private int levelUpRequestedAt = -1;

        public UserInfo()
        {
            Name = string.Empty;
            PID = string.Empty;
            Level = 1;
            regularChangeItemInfo.shopIndex = new int[Constants.SHOP_ITEM_SLOT_CNT];
            regularChangeItemInfo.boughtCnt = new int[Constants.SHOP_ITEM_SLOT_CNT];
        }

        /// <summary>
        /// The arena: the channel whose money range holds the current money (ranges are
        /// inclusive, first match wins); 1 before the tables load or below every range.
        /// </summary>
        public int Channel
        {
            get
            {
                GameData data = MonoSingleton<GameMgr>.Instance.GameTableData;
                if (data == null || data.ChannelData == null)
                {
                    return 1;
                }

                long money = Money;
                ChannelTable.Base.Param param = data.ChannelData.Bases.Find(x => money >= x.LimitMoneyMin && money <= x.LimitMoneyMax);
                if (param != null)
                {
                    return param.ChannelIndex;
                }

                // Above every range (an open top row): the highest channel whose minimum is met.
                int channel = 1;
                int bestMin = int.MinValue;
                for (int i = 0; i < data.ChannelData.Bases.Count; ++i)
                {
                    ChannelTable.Base.Param row = data.ChannelData.Bases[i];
                    if (money >= row.LimitMoneyMin && row.LimitMoneyMin > bestMin)
                    {
                        bestMin = row.LimitMoneyMin;
                        channel = row.ChannelIndex;
                    }
                }
                return channel;
            }
        }

        #endregion State

        #region Filling

        public void SetLoginServerInfo(int uid, string pid, int serverDate, float standardTime)
        {
            UID = uid;
            PID = pid;
            ServerDate = serverDate;
            // -1 marks a fresh login: the clock starts now.
            this.standardTime = (standardTime < 0f) ? Time.realtimeSinceStartup : standardTime;
        }

        /// <summary>
        /// Takes over the world server's user snapshot (MSG_WS_USERINFO).
        /// </summary>
        public void SetWorldServerInfo(ResUserInfo_content content)
        {
            sUserInfo info = content.userInfo;

            Name = (info.userName ?? string.Empty).Split('\0')[0];
            Level = info.lv;
            Exp = info.expe;
            cashDia = info.cashdia;
            freeDia = info.freedia;
            Gold = info.gold;
            Money = info.money;
            MoneyMax = info.moneyMax;
            usingDeckSlot = info.usingdeck;
            FreeBoxDate = info.freeBoxDate;
            WinCnt = info.winCnt;
            MissionBoxDate = info.missionBoxDate;
            MissionGoalCount = info.missionGoalCount;
            Tutorial = info.tutorial;
            ChannelNotice = info.channelnotice;
            BlueVip = info.bluvipInfo;
            BlueVipRewardRedeemed = info.blueVipRewardRedeemed != 0;
            QQHallNewRedeemed = info.qqhallRewardNew != 0;
            QQHallDailyRedeemed = info.qqhallRewardDaily;
            QQHallLevelRedeemed = info.qqhallRewardLv;
            TimeBoxOpenCnt = info.timeBoxOpenCnt;
            ZoneID = content.zoneID;

            listPawnInfo = new List<sCharacterInfo>(content.CIs ?? new sCharacterInfo[0]);
            listDiceInfo = new List<sDiceInfo>(content.DIs ?? new sDiceInfo[0]);
            listFootholdInfo = new List<sStandInfo>(content.SIs ?? new sStandInfo[0]);
            listMaterialInfo = new List<sInvenInfo>(content.IIs ?? new sInvenInfo[0]);
            listDeckInfo = new List<sDeckInfo>(content.DelIs ?? new sDeckInfo[0]);
            listBoxInfo = new List<sTimeBoxInfo>(content.TIs ?? new sTimeBoxInfo[0]);
        }

        /// <summary>
        /// Stand-alone mode has no world server: the user owns the first cards of the tables
        /// and deck 0 holds them.
        /// </summary>
        public void SetStandardAloneVersionData()
        {
            Name = PID;
            Level = 1;
            usingDeckSlot = 0;

            GameData data = MonoSingleton<GameMgr>.Instance.GameTableData;
            sDeckInfo deck = new sDeckInfo();
            deck.slot = 0;
            deck.characterIDs = new int[] { -1, -1, -1, -1 };

            if (data != null)
            {
                for (int i = 0; i < data.CharData.Bases.Count && i < deck.characterIDs.Length; ++i)
                {
                    AddCharInfo(data.CharData.Bases[i].Index);
                    deck.characterIDs[i] = data.CharData.Bases[i].Index;
                }
                if (data.DiceData.Bases.Count > 0)
                {
                    AddDiceInfo(data.DiceData.Bases[0].Index);
                    deck.diceID = data.DiceData.Bases[0].Index;
                }
                if (data.StandData.Bases.Count > 0)
                {
                    AddStandInfo(data.StandData.Bases[0].Index);
                    deck.standID = data.StandData.Bases[0].Index;
                }
            }
            SetDeckInfo(0, deck);
        }

        public void SetUserName(string name)
        {
            Name = (name ?? string.Empty).Split('\0')[0];
        }

        #endregion Filling

        #region Money

        public void AddGold(long gold)
        {
            Gold += gold;
        }

        public void SubGold(long gold)
        {
            Gold = Math.Max(0, Gold - gold);
        }

        public void AddMoney(long money)
        {
            Money += money;
            MoneyMax = Math.Max(MoneyMax, Money);
        }

        public void SubMoney(long money)
        {
            Money = Math.Max(0, Money - money);
        }

        public void AddCashDia(ulong dia)
        {
            cashDia += (long)dia;
        }

        public void AddFreeDia(ulong dia)
        {
            freeDia += (long)dia;
        }

        /// <summary>
        /// Spends free diamonds first, then paid ones.
        /// </summary>
        public void SubDia(ulong dia)
        {
            long rest = (long)dia;
            long fromFree = Math.Min(freeDia, rest);
            freeDia -= fromFree;
            rest -= fromFree;
            cashDia = Math.Max(0, cashDia - rest);
        }

        public void AddStamina(int stamina)
        {
            Stamina += stamina;
        }

        public void SubStamina(int stamina)
        {
            Stamina = Math.Max(0, Stamina - stamina);
        }

        /// <summary>
        /// Whether the price (PriceType as int) can be paid; when it cannot and showMessage is
        /// set, a short message says so.
        /// </summary>
        public bool IsEnoughPrice(int priceType, long price, bool showMessage = false)
        {
            bool enough = true;
            string key = null;
            switch ((PriceType)priceType)
            {
                case PriceType.Dia:
                    enough = Dia >= price;
                    key = "ui_shop_lack_dia";
                    break;
                case PriceType.Gold:
                    enough = Gold >= price;
                    key = "ui_shop_lack_gold";
                    break;
            }

            if (!enough && showMessage)
            {
                MonoSingleton<UIMgr>.Instance.ShowPopupMessage(NJGLocalization.Get(key));
            }
            return enough;
        }

        public bool IsEnoughPrice(ShopTable.GoldList.Param param, bool showMessage)
        {
            return IsEnoughPrice(param.PriceType, param.Price, showMessage);
        }

        public bool IsEnoughPrice(ShopTable.ItemList.Param param, bool showMessage)
        {
            return IsEnoughPrice(param.PriceType, param.Price, showMessage);
        }

        public void SubPrice(int priceType, long price)
        {
            switch ((PriceType)priceType)
            {
                case PriceType.Dia:
                    SubDia((ulong)Math.Max(0, price));
                    break;
                case PriceType.Gold:
                    SubGold(price);
                    break;
            }
        }

        #endregion Money

        #region Level

        public void AddExp(int exp)
        {
            Exp += exp;
        }

        public void LevelUp()
        {
            Level++;
        }

        /// <summary>
        /// True when the exp reaches the next level's threshold; the level-up request is then
        /// sent to the world server (once per level).
        /// </summary>
        public bool IsUserLevelUp()
        {
            GameData data = MonoSingleton<GameMgr>.Instance.GameTableData;
            if (data == null)
            {
                return false;
            }

            EXPTable.Level.Param next = data.ExpData.FindLevel(Level + 1);
            if (next == null || Exp < next.EXP)
            {
                return false;
            }

            if (levelUpRequestedAt != Level)
            {
                levelUpRequestedAt = Level;
                MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserLvUp((ushort)Level);
            }
            return true;
        }

        /// <summary>
        /// Pieces, gold and exp per grade for a character reaching nextLevel.
        /// </summary>
        public static GameData.RequiredMaterial GetRequiredNextGradeNLevel(int nextLevel)
        {
            CharacterTable.LevelUp.Param param = MonoSingleton<GameMgr>.Instance.GameTableData.CharData.FindLevelUp(nextLevel);
            if (param == null)
            {
                return new GameData.RequiredMaterial();
            }
            return new GameData.RequiredMaterial(param);
        }

        #endregion Level

        #region Cards

        public bool ContainCharacter(int id)
        {
            return listPawnInfo.Exists(x => x.ID == id);
        }

        public bool ContainDice(int id)
        {
            return listDiceInfo.Exists(x => x.ID == id);
        }

        public bool ContainStand(int id)
        {
            return listFootholdInfo.Exists(x => x.ID == id);
        }

        public sCharacterInfo GetCharacterInfo(int id)
        {
            return listPawnInfo.Find(x => x.ID == id);
        }

        public sDiceInfo GetDice(int id)
        {
            return listDiceInfo.Find(x => x.ID == id);
        }

        public void AddCharInfo(int id)
        {
            if (ContainCharacter(id) == false)
            {
                listPawnInfo.Add(new sCharacterInfo { ID = id, level = 1 });
            }
        }

        public void AddDiceInfo(int id)
        {
            if (ContainDice(id) == false)
            {
                listDiceInfo.Add(new sDiceInfo { ID = id, level = 1 });
            }
        }

        public void AddStandInfo(int id)
        {
            if (ContainStand(id) == false)
            {
                listFootholdInfo.Add(new sStandInfo { ID = id });
            }
        }

        public void LevelUpChar(int id)
        {
            sCharacterInfo info = GetCharacterInfo(id);
            if (info != null)
            {
                info.level++;
            }
        }

        public void LevelUpDice(int id)
        {
            sDiceInfo info = GetDice(id);
            if (info != null)
            {
                info.level++;
            }
        }

        /// <summary>
        /// Upgrade state of an owned character for reaching nextLevel: NotHold, MaxLevel, or
        /// LackCard and/or LackGold, else Upgradable.
        /// </summary>
        public UICardItemData.eUpgradeState IsUpgradableChara(int id, int nextLevel)
        {
            if (ContainCharacter(id) == false)
            {
                return UICardItemData.eUpgradeState.NotHold;
            }

            GameData data = MonoSingleton<GameMgr>.Instance.GameTableData;
            CharacterTable.LevelUp.Param levelParam = data.CharData.FindLevelUp(nextLevel);
            CharacterTable.Base.Param charParam = data.GetCharacter(id);
            if (levelParam == null || charParam == null)
            {
                return UICardItemData.eUpgradeState.MaxLevel;
            }

            GameData.RequiredMaterial required = new GameData.RequiredMaterial(levelParam);
            return UpgradeState(GetMaterialCount(charParam.CharacterPiece), required.lPieceQty[charParam.Grade], required.lGold[charParam.Grade]);
        }

        public bool IsMaxUpgradeChara(int id, int nextLevel)
        {
            return MonoSingleton<GameMgr>.Instance.GameTableData.CharData.FindLevelUp(nextLevel) == null;
        }

        public UICardItemData.eUpgradeState IsUpgradableDice(int id, int nextLevel)
        {
            if (ContainDice(id) == false)
            {
                return UICardItemData.eUpgradeState.NotHold;
            }

            GameData data = MonoSingleton<GameMgr>.Instance.GameTableData;
            DiceTable.LevelUp.Param levelParam = data.DiceData.FindLevelUp(nextLevel);
            DiceTable.Base.Param diceParam = data.GetDice(id);
            if (levelParam == null || diceParam == null)
            {
                return UICardItemData.eUpgradeState.MaxLevel;
            }

            return UpgradeState(GetMaterialCount(diceParam.DicePiece), levelParam.PieceQty, levelParam.Gold);
        }

        public bool IsMaxUpgradeDice(int id, int nextLevel)
        {
            return MonoSingleton<GameMgr>.Instance.GameTableData.DiceData.FindLevelUp(nextLevel) == null;
        }

        /// <summary>
        /// Whether a stand can be made: an owned one is MaxLevel; otherwise the pieces and gold
        /// it needs decide.
        /// </summary>
        public UICardItemData.eUpgradeState IsProducableFoothold(StandTable.Base.Param stand)
        {
            if (ContainStand(stand.Index))
            {
                return UICardItemData.eUpgradeState.MaxLevel;
            }
            return UpgradeState(GetMaterialCount(stand.StandPiece), stand.OpenQty, stand.OpenGold);
        }

        private UICardItemData.eUpgradeState UpgradeState(int holdPieces, int needPieces, long needGold)
        {
            UICardItemData.eUpgradeState state = UICardItemData.eUpgradeState.None;
            if (holdPieces < needPieces)
            {
                state |= UICardItemData.eUpgradeState.LackCard;
            }
            if (Gold < needGold)
            {
                state |= UICardItemData.eUpgradeState.LackGold;
            }
            if (state == UICardItemData.eUpgradeState.None)
            {
                state = UICardItemData.eUpgradeState.Upgradable;
            }
            return state;
        }

        #endregion Cards

        #region Inventory

        public int GetMaterialCount(int id)
        {
            sInvenInfo info = listMaterialInfo.Find(x => x.ID == id);
            return (info == null) ? 0 : info.cnt;
        }

        /// <summary>
        /// Adds a material to the inventory.
        /// </summary>
        public void AddMaterialInfo(sInvenInfo item)
        {
            AddMaterialCount(item.ID, item.cnt);
        }

        /// <summary>
        /// Credits a reward: diamonds, gold and money go to the balances, card pieces to the
        /// inventory. A piece of a character or dice the user does not own yet puts that card
        /// on the given create list (the caller then asks the server to create it).
        /// </summary>
        public void AddMaterialInfo(int id, int cnt, List<int> createCharacters, List<int> createDice)
        {
            GameData data = MonoSingleton<GameMgr>.Instance.GameTableData;
            GoodsType type = (data != null) ? data.GetCardType(id) : GoodsType.None;
            switch (type)
            {
                case GoodsType.Free_Dia:
                    AddFreeDia((ulong)Math.Max(0, cnt));
                    return;
                case GoodsType.Cash_Dia:
                    AddCashDia((ulong)Math.Max(0, cnt));
                    return;
                case GoodsType.Gold:
                    AddGold(cnt);
                    return;
                case GoodsType.Money:
                    AddMoney(cnt);
                    return;
                case GoodsType.Mana:
                case GoodsType.Box:
                case GoodsType.MissionGoal:
                    return;
            }

            if (type == GoodsType.None && Helper.IsMaterial(id) == false)
            {
                return;
            }

            AddMaterialCount(id, cnt);

            if (type == GoodsType.Character && createCharacters != null)
            {
                CharacterTable.Base.Param charParam = data.GetCharacterByPiece(id);
                if (charParam != null && ContainCharacter(charParam.Index) == false && createCharacters.Contains(charParam.Index) == false)
                {
                    createCharacters.Add(charParam.Index);
                }
            }
            else if (type == GoodsType.Dice && createDice != null)
            {
                DiceTable.Base.Param diceParam = data.GetDiceByPiece(id);
                if (diceParam != null && ContainDice(diceParam.Index) == false && createDice.Contains(diceParam.Index) == false)
                {
                    createDice.Add(diceParam.Index);
                }
            }
        }

        /// <summary>
        /// Takes pieces out of the inventory; an entry that reaches 0 is removed.
        /// </summary>
        public void SubMaterialInfo(int id, int cnt)
        {
            sInvenInfo info = listMaterialInfo.Find(x => x.ID == id);
            if (info == null)
            {
                return;
            }

            info.cnt -= cnt;
            if (info.cnt <= 0)
            {
                listMaterialInfo.Remove(info);
            }
        }

        private void AddMaterialCount(int id, int cnt)
        {
            sInvenInfo info = listMaterialInfo.Find(x => x.ID == id);
            if (info == null)
            {
                listMaterialInfo.Add(new sInvenInfo(id, cnt));
            }
            else
            {
                info.cnt += cnt;
            }
        }

        #endregion Inventory

        #region Decks

        /// <summary>
        /// The deck in use, or null when the user has none.
        /// </summary>
        public sDeckInfo GetDeck()
        {
            return listDeckInfo.Find(x => x.slot == usingDeckSlot);
        }

        public void SetDeckInfo(int slot, sDeckInfo deck)
        {
            deck.slot = (sbyte)slot;
            int index = listDeckInfo.FindIndex(x => x.slot == slot);
            if (index < 0)
            {
                listDeckInfo.Add(deck);
            }
            else
            {
                listDeckInfo[index] = deck;
            }
        }

        public void SetUsingDeckSlot(sbyte slot)
        {
            usingDeckSlot = slot;
        }

        /// <summary>
        /// The owned character in the deck's character slot, or null for an empty slot.
        /// </summary>
        public sCharacterInfo GetPawnInfoBySlot(int slot)
        {
            sDeckInfo deck = GetDeck();
            if (deck == null || deck.characterIDs == null || slot < 0 || slot >= deck.characterIDs.Length)
            {
                return null;
            }

            int id = deck.characterIDs[slot];
            if (id <= 0)
            {
                return null;
            }
            return GetCharacterInfo(id);
        }

        public bool UseCharacter(int id)
        {
            sDeckInfo deck = GetDeck();
            return deck != null && deck.GetCharaSlot(id) != -1;
        }

        /// <summary>
        /// The dice of the deck in use (its owned record; a level-1 record when the user does
        /// not hold it), or null without a deck.
        /// </summary>
        public sDiceInfo UseDiceInfo
        {
            get
            {
                sDeckInfo deck = GetDeck();
                if (deck == null)
                {
                    return null;
                }
                return GetDice(deck.diceID) ?? new sDiceInfo { ID = deck.diceID, level = 1 };
            }
        }

        /// <summary>
        /// The stand of the deck in use, or null without a deck.
        /// </summary>
        public sStandInfo UseFootholdInfo
        {
            get
            {
                sDeckInfo deck = GetDeck();
                if (deck == null)
                {
                    return null;
                }
                return listFootholdInfo.Find(x => x.ID == deck.standID) ?? new sStandInfo { ID = deck.standID };
            }
        }

        #endregion Decks

        #region Boxes

        public sTimeBoxInfo GetBoxBySlotNum(int slot)
        {
            return listBoxInfo.Find(x => x.slot == slot);
        }

        public void RemoveBoxBySlotNum(int slot)
        {
            listBoxInfo.RemoveAll(x => x.slot == slot);
        }

        /// <summary>
        /// Puts the box into its slot, replacing what was there.
        /// </summary>
        public void AddTimeBox(sTimeBoxInfo box)
        {
            RemoveBoxBySlotNum(box.slot);
            listBoxInfo.Add(box);
        }

        #endregion Boxes

        #region Mail

        public sMailInfo GetMail(long idx)
        {
            return listMailInfo.Find(x => x.idx == idx);
        }

        public bool DeleteMail(long idx)
        {
            return listMailInfo.RemoveAll(x => x.idx == idx) > 0;
        }

        #endregion Mail

        #region Rewards

        /// <summary>
        /// One unclaimed entry per LevelUpEvent table row.
        /// </summary>
        public void InitRewardInfo()
        {
            listRewardLevelInfo = new List<sRewardLevelInfo>();
            GameData data = MonoSingleton<GameMgr>.Instance.GameTableData;
            if (data == null || data.LevelUpEventData == null)
            {
                return;
            }

            for (int i = 0; i < data.LevelUpEventData.Bases.Count; ++i)
            {
                listRewardLevelInfo.Add(new sRewardLevelInfo { state = sRewardLevelInfo.RewardState.InComplete });
            }
        }

        public void RedeemBlueVipReward()
        {
            BlueVipRewardRedeemed = true;
        }

        public void QQHallRedeemNew()
        {
            QQHallNewRedeemed = true;
        }

        public void QQHallRedeemLevel(ushort level)
        {
            QQHallLevelRedeemed = level;
        }

        public void QQHallRedeemDaily(long time)
        {
            QQHallDailyRedeemed = time;
        }

        #endregion Rewards
    }
}
