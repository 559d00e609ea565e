// Stand-in for the game's servers: the world (lobby) server. Each request gets the reply the
// client's LobbyServerProxy handler reads, worked out from the request and the account (prices
// from the tables taken off, items added, mail marked, ...). SendMail mails a user from outside
// (the staff, an event) and tells the client (MSG_WS_ON_MAIL_NEW). Request bodies whose client
// structs are internal are read field by field in their wire order.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DiceClient;

namespace DiceServer
{
    public class WorldServer
    {
        private readonly AccountStore store;
        private readonly BattleServer battle;
        private readonly Dictionary<int, Connection> online = new Dictionary<int, Connection>();
        private readonly HashSet<int> queued = new HashSet<int>();
        private Listener listener;

        private Tables T
        {
            get { return store.Tables; }
        }

        public int Port
        {
            get { return listener.Port; }
        }

        public WorldServer(AccountStore store, BattleServer battle)
        {
            this.store = store;
            this.battle = battle;
            battle.Settle = OnMatchEnded;
        }

        public void Start(int port)
        {
            listener = new Listener(port, c => c.Run(Handle, Closed));
        }

        public void Stop()
        {
            listener?.Stop();
        }

        private void Closed(Connection c)
        {
            Account a = c.Account;
            if (a == null)
            {
                return;
            }
            bool leave;
            lock (store.Sync)
            {
                Connection current;
                leave = online.TryGetValue(a.UID, out current) && current == c;
                if (leave)
                {
                    online.Remove(a.UID);
                    queued.Remove(a.UID);
                }
            }
            if (leave)
            {
                battle.Exit(a.UID);
            }
        }

        /// <summary>
        /// A match's result (from the battle server, any thread) goes onto the account.
        /// </summary>
        private sbyte OnMatchEnded(int uid, bool win, long money, int exp, int boxId)
        {
            lock (store.Sync)
            {
                Account a = store.FindByUid(uid);
                if (a == null)
                {
                    return -1;
                }
                a.AddMoney(money);
                a.Exp += Math.Max(0, exp);
                if (win)
                {
                    a.WinCnt++;
                }
                queued.Remove(uid);
                return boxId > 0 ? a.AddBox(boxId) : (sbyte)-1;
            }
        }

        private void Handle(Connection c, eNetMessageID id, BinaryReader br)
        {
            if (id == eNetMessageID.MSG_PING)
            {
                c.Send(new Reply(eNetMessageID.MSG_PONG));
                return;
            }
            if (id == eNetMessageID.MSG_WS_AUTH)
            {
                OnAuth(c, br);
                return;
            }
            Account a = c.Account;
            if (a == null)
            {
                return;
            }
            switch (id)
            {
                case eNetMessageID.MSG_WS_BATTLE_ENTER: OnBattleEnter(c, a, br); return;
                case eNetMessageID.MSG_WS_BATTLE_EXIT: OnBattleExit(c, a); return;
            }
            lock (store.Sync)
            {
                switch (id)
                {
                    case eNetMessageID.MSG_WS_USERINFO: OnUserInfo(c, a); break;
                    case eNetMessageID.MSG_WS_USERINFO_OTHER: OnUserInfoOther(c, br); break;
                    case eNetMessageID.MSG_WS_USER_LVUP: OnUserLvUp(c, a, br); break;
                    case eNetMessageID.MSG_WS_USER_NAME_SET: OnNameSet(c, a, br); break;
                    case eNetMessageID.MSG_WS_USER_NAME_RECOMMNAD: OnNameRecommend(c); break;
                    case eNetMessageID.MSG_WS_USINGDECK_SET: OnUsingDeckSet(c, a, br); break;
                    case eNetMessageID.MSG_WS_USER_TUTORIAL_STEP: OnTutorialStep(c, a, br); break;
                    case eNetMessageID.MSG_WS_USER_CHANNEL_NOTICE: OnChannelNotice(c, a, br); break;
                    case eNetMessageID.MSG_WS_CHARACTER_CREATE: OnCharacterCreate(c, a, br); break;
                    case eNetMessageID.MSG_WS_CHARACTER_LVUP: OnCharacterLvUp(c, a, br); break;
                    case eNetMessageID.MSG_WS_DICE_CREATE: OnDiceCreate(c, a, br); break;
                    case eNetMessageID.MSG_WS_DICE_LVUP: OnDiceLvUp(c, a, br); break;
                    case eNetMessageID.MSG_WS_STAND_BUY: OnStandBuy(c, a, br); break;
                    case eNetMessageID.MSG_WS_DECK_SET_CHARACTER: OnDeckSetCharacter(c, a, br); break;
                    case eNetMessageID.MSG_WS_DECK_SET_DICE: OnDeckSetDice(c, a, br); break;
                    case eNetMessageID.MSG_WS_DECK_SET_STAND: OnDeckSetStand(c, a, br); break;
                    case eNetMessageID.MSG_WS_TIMEBOX_UNLOCK: OnTimeBoxUnlock(c, a, br); break;
                    case eNetMessageID.MSG_WS_TIMEBOX_OPEN: OnTimeBoxOpen(c, a, br); break;
                    case eNetMessageID.MSG_WS_FREEBOX_OPEN: OnFreeBoxOpen(c, a); break;
                    case eNetMessageID.MSG_WS_MISSIONBOX_OPEN: OnMissionBoxOpen(c, a); break;
                    case eNetMessageID.MSG_WS_SHOP_ITEM_LIST: OnShopItemList(c, a); break;
                    case eNetMessageID.MSG_WS_SHOP_ITEM_REFRESH: OnShopItemRefresh(c, a, br); break;
                    case eNetMessageID.MSG_WS_SHOP_ITEM_BUY: OnShopItemBuy(c, a, br); break;
                    case eNetMessageID.MSG_WS_SHOP_BOX_BUY: OnShopBoxBuy(c, a, br); break;
                    case eNetMessageID.MSG_WS_SHOP_DIA_BUY:
                        // Real money: never paid here.
                        c.Send(new Reply(id).U16(ErrorCode.WS_SHOPDIA_BILL_CHECK));
                        break;
                    case eNetMessageID.MSG_WS_SHOP_GOLD_BUY: OnShopGoldBuy(c, a, br); break;
                    case eNetMessageID.MSG_WS_ACHIEVEMENT_LIST: OnAchievementList(c, a); break;
                    case eNetMessageID.MSG_WS_ACHIEVEMENT_DO: OnAchievementDo(c, a, br); break;
                    case eNetMessageID.MSG_WS_MAIL_LIST: OnMailList(c, a, br); break;
                    case eNetMessageID.MSG_WS_MAIL_READ: OnMailRead(c, a, br); break;
                    case eNetMessageID.MSG_WS_MAIL_ITEMTAKE: OnMailTake(c, a, br); break;
                    case eNetMessageID.MSG_WS_MAIL_DELETE: OnMailDelete(c, a, br); break;
                    case eNetMessageID.MSG_RS_RANKING_USERMONEY: OnRanking(c, br); break;
                    case eNetMessageID.MSG_WS_BLUE_VIP_REDEEM_REWARD: OnBlueVipRedeem(c, a, br); break;
                    case eNetMessageID.MSG_WS_QQHALL_REDEEM_NEW: OnQQHallNew(c, a); break;
                    case eNetMessageID.MSG_WS_QQHALL_REDEEM_LEVEL: OnQQHallLevel(c, a); break;
                    case eNetMessageID.MSG_WS_QQHALL_REDEEM_DAILY: OnQQHallDaily(c, a); break;
                }
            }
        }

        #region Auth, user info

        private void OnAuth(Connection c, BinaryReader br)
        {
            sReqWSAuth req = Helper.ReadStruct<sReqWSAuth>(br);
            Account a;
            Connection old = null;
            lock (store.Sync)
            {
                a = store.FindByUid(req.uID);
                if (a == null || a.IsNpc || a.WorldKey != req.loginServerKey)
                {
                    a = null;
                }
                else
                {
                    if (online.TryGetValue(a.UID, out old) && old == c)
                    {
                        old = null;
                    }
                    online[a.UID] = c;
                    c.Account = a;
                }
            }
            if (a == null)
            {
                c.Send(new Reply(eNetMessageID.MSG_WS_AUTH).U16(ErrorCode.WS_PEER_AUTH));
                return;
            }
            if (old != null)
            {
                // The same user logged in again: the older link is told and closed.
                old.Account = null;
                old.Send(new Reply(eNetMessageID.MSG_DUPLICATE_UID));
                old.Close();
            }

            int key = battle.RunningMatchKey(a.UID);
            Reply reply = new Reply(eNetMessageID.MSG_WS_AUTH).U16(ErrorCode.OK).I32(AccountStore.Now).I8((sbyte)(key != 0 ? 1 : 0));
            if (key != 0)
            {
                reply.Struct(BattleConnectInfo(key));
            }
            c.Send(reply);
        }

        private sServerConnectInfo BattleConnectInfo(int key)
        {
            return new sServerConnectInfo { severIP = "127.0.0.1", serverPort = (ushort)battle.Port, serverKey = key };
        }

        private void OnUserInfo(Connection c, Account a)
        {
            sUserInfo info = new sUserInfo();
            info.uID = a.UID;
            info.userName = a.Name;
            info.lv = (ushort)a.Level;
            info.expe = a.Exp;
            info.cashdia = (int)a.CashDia;
            info.freedia = (int)a.FreeDia;
            info.gold = a.Gold;
            info.money = a.Money;
            info.usingdeck = a.UsingDeck;
            info.freeBoxDate = a.FreeBoxDate;
            info.moneyMax = a.MoneyMax;
            info.winCnt = a.WinCnt;
            info.missionBoxDate = a.MissionBoxDate;
            info.missionGoalCount = a.MissionGoalCount;
            info.tutorial = a.Tutorial;
            info.channelnotice = a.ChannelNotice;
            info.bluvipInfo = a.BlueVip;
            info.blueVipRewardRedeemed = (sbyte)(a.BlueVipRedeemed ? 1 : 0);
            info.qqhallRewardNew = (sbyte)(a.QQHallNewRedeemed ? 1 : 0);
            info.qqhallRewardDaily = a.QQHallDaily;
            info.qqhallRewardLv = a.QQHallLevel;
            info.qqPID = a.QQPID;
            info.platform = a.Platform;
            info.pID = a.PID;
            info.online = 1;
            info.timeBoxOpenCnt = a.TimeBoxOpenCnt;
            byte[] infoBytes = Helper.StructureToPtr(info);

            Reply reply = new Reply(eNetMessageID.MSG_WS_USERINFO).U16(ErrorCode.OK).U16((ushort)infoBytes.Length).Raw(infoBytes);
            List(reply, a.Characters);
            List(reply, a.Dice);
            List(reply, a.Stands);
            List(reply, a.Inventory);
            List(reply, a.Decks);
            List(reply, a.Boxes);
            reply.I16(1);
            c.Send(reply);

            // The gold channels' opening hours (HHMM, UTC): open all day.
            Reply times = new Reply(eNetMessageID.MSG_WS_ON_GOLD_BATTLE_TIMES).I16((short)T.Channel.GoldModes.Count);
            foreach (ChannelTable.GoldMode.Param g in T.Channel.GoldModes)
            {
                times.U8((byte)g.ChannelIndex).I16(0).I16(2359);
            }
            c.Send(times);
        }

        private static void List<TItem>(Reply reply, List<TItem> items)
        {
            reply.U16((ushort)items.Count);
            foreach (TItem item in items)
            {
                reply.Struct(item);
            }
        }

        private void OnUserInfoOther(Connection c, BinaryReader br)
        {
            ReqUserInfoOther req = Helper.ReadStruct<ReqUserInfoOther>(br);
            Account o = store.FindByUid(req.uID_other);
            Reply reply = new Reply(eNetMessageID.MSG_WS_USERINFO_OTHER).U16(o == null ? ErrorCode.WS_USER_GET : ErrorCode.OK).Struct(req);
            if (o != null)
            {
                UserInfo.sDeckInfo deck = o.Deck(o.UsingDeck) ?? o.Decks[0];
                sUserInfo_Other info = new sUserInfo_Other();
                info.uID = o.UID;
                info.userName = o.Name;
                info.lv = (ushort)o.Level;
                info.gold = o.Gold;
                info.money = o.Money;
                info.moneyMax = o.MoneyMax;
                info.winCnt = o.WinCnt;
                info.CIs = new UserInfo.sCharacterInfo[4];
                for (int i = 0; i < 4; ++i)
                {
                    UserInfo.sCharacterInfo owned = o.Characters.Find(x => x.ID == deck.characterIDs[i]);
                    info.CIs[i] = new UserInfo.sCharacterInfo { ID = owned != null ? owned.ID : -1, level = owned != null ? owned.level : (ushort)0 };
                }
                info.DI = o.Dice.Find(x => x.ID == deck.diceID) ?? new UserInfo.sDiceInfo { ID = deck.diceID, level = 1 };
                info.SI = new UserInfo.sStandInfo { ID = deck.standID };
                info.blueVip = o.BlueVip;
                info.cardCnt = (short)o.CardCount;
                Packet packet = reply.Packet;
                info.Attach(ref packet);
            }
            c.Send(reply);
        }

        private void OnUserLvUp(Connection c, Account a, BinaryReader br)
        {
            ReqUserLvUp req = Helper.ReadStruct<ReqUserLvUp>(br);
            EXPTable.Level.Param next = T.Exp.Levels.Find(x => x.Level == a.Level + 1);
            ushort err = ErrorCode.OK;
            if (req.curLv != a.Level) err = ErrorCode.WS_USER_LV;
            else if (next == null) err = ErrorCode.WS_USER_LEVELUP_DATA;
            else if (a.Exp < next.EXP) err = ErrorCode.WS_USER_EXPE;
            Reply reply = new Reply(eNetMessageID.MSG_WS_USER_LVUP).U16(err).Struct(req);
            if (err == ErrorCode.OK)
            {
                a.Level++;
                a.Gold += next.RewardGold;
                a.FreeDia += next.RewardDia;
                reply.I64(next.RewardGold).I32(next.RewardDia);
            }
            c.Send(reply);
        }

        /// <summary>
        /// An empty name or one another user has is refused (ERR_WS_USER_NAME, ..._DUPLICATE).
        /// </summary>
        private void OnNameSet(Connection c, Account a, BinaryReader br)
        {
            byte[] raw = br.ReadBytes(65);
            string name = (Helper.PtrToStructure<ReqUserNameSet>(raw).userName ?? string.Empty).Split('\0')[0].Trim();
            ushort err = ErrorCode.OK;
            if (name.Length == 0) err = ErrorCode.WS_USER_NAME;
            else if (store.All.Exists(x => x != a && string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase))) err = ErrorCode.WS_USER_NAME_SET_DUPLICATE;
            else a.Name = name;
            c.Send(new Reply(eNetMessageID.MSG_WS_USER_NAME_SET).U16(err).Raw(raw));
        }

        private void OnNameRecommend(Connection c)
        {
            string[] first = { "Brave", "Lucky", "Swift", "Clever", "Happy", "Bold" };
            string[] second = { "Roller", "Runner", "Dice", "Pawn", "Rider", "Star" };
            List<string> names = new List<string>();
            while (names.Count < 5)
            {
                string name = first[store.RandomRange(0, first.Length - 1)] + second[store.RandomRange(0, second.Length - 1)] + store.RandomRange(10, 99);
                // The client takes names of 12 characters at most.
                if (name.Length <= 12 && !names.Contains(name) && !store.All.Exists(x => x.Name == name))
                {
                    names.Add(name);
                }
            }
            Reply reply = new Reply(eNetMessageID.MSG_WS_USER_NAME_RECOMMNAD).U16(ErrorCode.OK).U8((byte)names.Count);
            foreach (string name in names)
            {
                reply.Raw(Text65(name));
            }
            c.Send(reply);
        }

        private static byte[] Text65(string text)
        {
            byte[] field = new byte[65];
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            Buffer.BlockCopy(bytes, 0, field, 0, Math.Min(64, bytes.Length));
            return field;
        }

        private void OnUsingDeckSet(Connection c, Account a, BinaryReader br)
        {
            ReqUsingDeckSet req = Helper.ReadStruct<ReqUsingDeckSet>(br);
            ushort err = a.Deck(req.deckSlot) == null ? ErrorCode.WS_DECK_INFO : ErrorCode.OK;
            if (err == ErrorCode.OK)
            {
                a.UsingDeck = req.deckSlot;
            }
            c.Send(new Reply(eNetMessageID.MSG_WS_USINGDECK_SET).U16(err).Struct(req));
        }

        /// <summary>
        /// Stores the step; a step with a TutorialReward row pays its money, gold, box (into a
        /// free slot) and items.
        /// </summary>
        private void OnTutorialStep(Connection c, Account a, BinaryReader br)
        {
            ReqUserTutorialStep req = Helper.ReadStruct<ReqUserTutorialStep>(br);
            ResUserTutorialStep res = new ResUserTutorialStep();
            res.tutorial = req.tutorial;
            res.RewardBoxSlot = -1;
            if (req.tutorial <= a.Tutorial)
            {
                res.errorCode = ErrorCode.WS_USER_TUTORIAL;
            }
            else
            {
                a.Tutorial = req.tutorial;
                TutorialRewardTable.Base.Param row = T.TutorialReward.Bases.Find(x => x.ID == req.tutorial);
                if (row != null)
                {
                    res.RewardMoney = row.RewardMoney;
                    res.RewardGold = row.RewardGold;
                    a.AddMoney(row.RewardMoney);
                    a.Gold += row.RewardGold;
                    if (row.RewardBox > 0)
                    {
                        res.RewardBoxID = row.RewardBox;
                        res.RewardBoxSlot = a.AddBox(row.RewardBox);
                    }
                    res.RewardItem1 = row.RewardItem1;
                    res.RewardItemQty1 = row.RewardItemQty1;
                    res.RewardItem2 = row.RewardItem2;
                    res.RewardItemQty2 = row.RewardItemQty2;
                    if (row.RewardItem1 > 0) store.Give(a, row.RewardItem1, row.RewardItemQty1);
                    if (row.RewardItem2 > 0) store.Give(a, row.RewardItem2, row.RewardItemQty2);
                }
            }
            c.Send(new Reply(eNetMessageID.MSG_WS_USER_TUTORIAL_STEP).Struct(res));
        }

        private void OnChannelNotice(Connection c, Account a, BinaryReader br)
        {
            sReqUserChannelNotice req = Helper.ReadStruct<sReqUserChannelNotice>(br);
            a.ChannelNotice = req.channelNotice;
            c.Send(new Reply(eNetMessageID.MSG_WS_USER_CHANNEL_NOTICE).U16(ErrorCode.OK).Struct(req));
        }

        #endregion

        #region Cards and decks

        private void OnCharacterCreate(Connection c, Account a, BinaryReader br)
        {
            ReqCharacterCreate req = Helper.ReadStruct<ReqCharacterCreate>(br);
            CharacterTable.Base.Param row = T.Character.FindBase(req.characterID);
            ushort err = ErrorCode.OK;
            if (row == null) err = ErrorCode.WS_CHARACTER_DATA;
            else if (a.Characters.Exists(x => x.ID == req.characterID)) err = ErrorCode.WS_CHARACTER_ALREADY;
            else if (a.Pieces(row.CharacterPiece) < 1) err = ErrorCode.WS_INVEN_CNT;
            else
            {
                a.Characters.Add(new UserInfo.sCharacterInfo { ID = req.characterID, level = 1 });
                a.AddPieces(row.CharacterPiece, -1);
            }
            c.Send(new Reply(eNetMessageID.MSG_WS_CHARACTER_CREATE).U16(err).Struct(req));
        }

        private void OnDiceCreate(Connection c, Account a, BinaryReader br)
        {
            ReqDiceCreate req = Helper.ReadStruct<ReqDiceCreate>(br);
            DiceTable.Base.Param row = T.Dice.FindBase(req.diceID);
            ushort err = ErrorCode.OK;
            if (row == null) err = ErrorCode.WS_DICE_DATA;
            else if (a.Dice.Exists(x => x.ID == req.diceID)) err = ErrorCode.WS_DICE_ALREADY;
            else if (a.Pieces(row.DicePiece) < 1) err = ErrorCode.WS_INVEN_CNT;
            else
            {
                a.Dice.Add(new UserInfo.sDiceInfo { ID = req.diceID, level = 1 });
                a.AddPieces(row.DicePiece, -1);
            }
            c.Send(new Reply(eNetMessageID.MSG_WS_DICE_CREATE).U16(err).Struct(req));
        }

        /// <summary>
        /// Pieces, gold and exp of the next level by the character's grade, as the client's
        /// OnCharacterLvUp takes them off.
        /// </summary>
        private void OnCharacterLvUp(Connection c, Account a, BinaryReader br)
        {
            int characterId = br.ReadInt32();
            ushort curLv = br.ReadUInt16();
            CharacterTable.Base.Param row = T.Character.FindBase(characterId);
            UserInfo.sCharacterInfo owned = a.Characters.Find(x => x.ID == characterId);
            CharacterTable.LevelUp.Param next = T.Character.FindLevelUp(curLv + 1);
            int pieces = 0, gold = 0, exp = 0;
            if (row != null && next != null)
            {
                int[] p = { 0, next.PieceQty1, next.PieceQty2, next.PieceQty3, next.PieceQty4 };
                int[] g = { 0, next.Gold1, next.Gold2, next.Gold3, next.Gold4 };
                int[] e = { 0, next.EXP1, next.EXP2, next.EXP3, next.EXP4 };
                int grade = Math.Max(0, Math.Min(4, row.Grade));
                pieces = p[grade];
                gold = g[grade];
                exp = e[grade];
            }
            ushort err = ErrorCode.OK;
            if (row == null) err = ErrorCode.WS_CHARACTER_DATA;
            else if (owned == null) err = ErrorCode.WS_CHARACTER_INFO;
            else if (owned.level != curLv) err = ErrorCode.WS_CHARACTER_LV;
            else if (next == null) err = ErrorCode.WS_CHARACTER_LVUP_DATA;
            else if (a.Pieces(row.CharacterPiece) < pieces) err = ErrorCode.WS_INVEN_CNT;
            else if (a.Gold < gold) err = ErrorCode.WS_USER_GOLD;
            else
            {
                owned.level++;
                a.AddPieces(row.CharacterPiece, -pieces);
                a.Gold -= gold;
                a.Exp += exp;
            }
            c.Send(new Reply(eNetMessageID.MSG_WS_CHARACTER_LVUP).U16(err).I32(characterId).U16(curLv));
        }

        private void OnDiceLvUp(Connection c, Account a, BinaryReader br)
        {
            int diceId = br.ReadInt32();
            ushort curLv = br.ReadUInt16();
            DiceTable.Base.Param row = T.Dice.FindBase(diceId);
            UserInfo.sDiceInfo owned = a.Dice.Find(x => x.ID == diceId);
            DiceTable.LevelUp.Param next = T.Dice.FindLevelUp(curLv + 1);
            ushort err = ErrorCode.OK;
            if (row == null) err = ErrorCode.WS_DICE_DATA;
            else if (owned == null) err = ErrorCode.WS_DICE_INFO;
            else if (owned.level != curLv) err = ErrorCode.WS_DICE_LV;
            else if (next == null) err = ErrorCode.WS_DICE_LVUP_DATA;
            else if (a.Pieces(row.DicePiece) < next.PieceQty) err = ErrorCode.WS_INVEN_CNT;
            else if (a.Gold < next.Gold) err = ErrorCode.WS_USER_GOLD;
            else
            {
                owned.level++;
                a.AddPieces(row.DicePiece, -next.PieceQty);
                a.Gold -= next.Gold;
                a.Exp += next.EXP;
            }
            c.Send(new Reply(eNetMessageID.MSG_WS_DICE_LVUP).U16(err).I32(diceId).U16(curLv));
        }

        private void OnStandBuy(Connection c, Account a, BinaryReader br)
        {
            int standId = br.ReadInt32();
            StandTable.Base.Param row = T.Stand.FindBase(standId);
            ushort err = ErrorCode.OK;
            if (row == null) err = ErrorCode.WS_STAND_DATA;
            else if (a.Stands.Exists(x => x.ID == standId)) err = ErrorCode.WS_STAND_ALREADY;
            else if (a.Pieces(row.StandPiece) < row.OpenQty) err = ErrorCode.WS_INVEN_CNT;
            else if (a.Gold < row.OpenGold) err = ErrorCode.WS_USER_GOLD;
            else
            {
                a.Stands.Add(new UserInfo.sStandInfo { ID = standId });
                a.AddPieces(row.StandPiece, -row.OpenQty);
                a.Gold -= row.OpenGold;
                a.Exp += row.EXP;
            }
            c.Send(new Reply(eNetMessageID.MSG_WS_STAND_BUY).U16(err).I32(standId));
        }

        /// <summary>
        /// An id of 0 or below empties the slot (the client sends -1 when it has no spare
        /// character for an empty slot).
        /// </summary>
        private void OnDeckSetCharacter(Connection c, Account a, BinaryReader br)
        {
            sbyte deckSlot = br.ReadSByte();
            sbyte charSlot = br.ReadSByte();
            int characterId = br.ReadInt32();
            UserInfo.sDeckInfo deck = a.Deck(deckSlot);
            ushort err = ErrorCode.OK;
            if (deck == null) err = ErrorCode.WS_DECK_INFO;
            else if (charSlot < 0 || charSlot >= Constants.CHARACTER_SLOT_CNT) err = ErrorCode.WS_CHARACTER_SLOT;
            else if (characterId > 0 && !a.Characters.Exists(x => x.ID == characterId)) err = ErrorCode.WS_CHARACTER_INFO;
            else deck.characterIDs[charSlot] = characterId > 0 ? characterId : -1;
            c.Send(new Reply(eNetMessageID.MSG_WS_DECK_SET_CHARACTER).U16(err).I8(deckSlot).I8(charSlot).I32(characterId));
        }

        private void OnDeckSetDice(Connection c, Account a, BinaryReader br)
        {
            sbyte deckSlot = br.ReadSByte();
            int diceId = br.ReadInt32();
            UserInfo.sDeckInfo deck = a.Deck(deckSlot);
            ushort err = ErrorCode.OK;
            if (deck == null) err = ErrorCode.WS_DECK_INFO;
            else if (!a.Dice.Exists(x => x.ID == diceId)) err = ErrorCode.WS_DICE_INFO;
            else deck.diceID = diceId;
            c.Send(new Reply(eNetMessageID.MSG_WS_DECK_SET_DICE).U16(err).I8(deckSlot).I32(diceId));
        }

        private void OnDeckSetStand(Connection c, Account a, BinaryReader br)
        {
            sbyte deckSlot = br.ReadSByte();
            int standId = br.ReadInt32();
            UserInfo.sDeckInfo deck = a.Deck(deckSlot);
            ushort err = ErrorCode.OK;
            if (deck == null) err = ErrorCode.WS_DECK_INFO;
            else if (!a.Stands.Exists(x => x.ID == standId)) err = ErrorCode.WS_STAND_INFO;
            else deck.standID = standId;
            c.Send(new Reply(eNetMessageID.MSG_WS_DECK_SET_STAND).U16(err).I8(deckSlot).I32(standId));
        }

        #endregion

        #region Boxes

        /// <summary>
        /// One box unlocks at a time; it opens after the table's OpenTime minutes.
        /// </summary>
        private void OnTimeBoxUnlock(Connection c, Account a, BinaryReader br)
        {
            ReqTimeBoxUnlock req = Helper.ReadStruct<ReqTimeBoxUnlock>(br);
            UserInfo.sTimeBoxInfo box = a.Boxes.Find(x => x.slot == req.boxSlot);
            RewardBoxTable.Base.Param row = box != null ? T.RewardBox.FindBase(box.boxID) : null;
            int now = AccountStore.Now;
            ushort err = ErrorCode.OK;
            if (box == null) err = ErrorCode.WS_TIMEBOX_INFO;
            else if (box.boxID != req.boxID) err = ErrorCode.WS_TIMEBOX_INFO_ID;
            else if (row == null) err = ErrorCode.WS_TIMEBOX_DATA;
            else if (!box.bLock) err = ErrorCode.WS_TIMEBOX_ALREADY_UNLOCK;
            else if (a.Boxes.Exists(x => !x.bLock && x.openDate > now)) err = ErrorCode.WS_TIMEBOX_ALREADY_OPENING;
            else
            {
                box.bLock = false;
                box.openDate = now + row.OpenTime * 60;
            }
            c.Send(new Reply(eNetMessageID.MSG_WS_TIMEBOX_UNLOCK).U16(err).Struct(req));
        }

        /// <summary>
        /// A box not yet open costs diamonds: one per 6 minutes left, rounded up (the client's
        /// rule; box 1000 is free). The client takes off the useCash it sent, so that is what is
        /// charged; it must cover the price (one diamond of slack for the clocks). Slot -1 is a
        /// won box that found no free slot.
        /// </summary>
        private void OnTimeBoxOpen(Connection c, Account a, BinaryReader br)
        {
            ReqTimeBoxOpen req = Helper.ReadStruct<ReqTimeBoxOpen>(br);
            int now = AccountStore.Now;
            UserInfo.sTimeBoxInfo box = req.boxSlot >= 0 ? a.Boxes.Find(x => x.slot == req.boxSlot) : null;
            RewardBoxTable.Base.Param row = T.RewardBox.FindBase(req.boxID);
            ushort err = ErrorCode.OK;
            int price = 0;
            if (req.boxSlot >= 0 && box == null) err = ErrorCode.WS_TIMEBOX_INFO;
            else if (req.boxSlot < 0 && !a.LooseBoxes.Contains(req.boxID)) err = ErrorCode.WS_TIMEBOX_INFO;
            else if (box != null && box.boxID != req.boxID) err = ErrorCode.WS_TIMEBOX_INFO_ID;
            else if (row == null) err = ErrorCode.WS_TIMEBOX_DATA;
            else
            {
                double minutes = row.OpenTime;
                if (box != null && !box.bLock)
                {
                    minutes = Math.Max(0, (box.openDate - now) / 60.0);
                }
                price = req.boxID == Constants.TutorialBoxIndex ? 0 : (int)Math.Ceiling(minutes / 6.0);
                if (req.useCash < price - 1) err = ErrorCode.WS_TIMEBOX_OPEN_DIA;
                else if (a.Dia < Math.Max(0, req.useCash)) err = ErrorCode.WS_USER_CASH;
            }
            Reply reply = new Reply(eNetMessageID.MSG_WS_TIMEBOX_OPEN).U16(err).Struct(req);
            if (err == ErrorCode.OK)
            {
                if (req.useCash > 0)
                {
                    a.SubDia(req.useCash);
                }
                if (box != null) a.Boxes.Remove(box);
                else a.LooseBoxes.Remove(req.boxID);
                a.TimeBoxOpenCnt++;
                Items(reply, a, store.RollBox(req.boxID));
            }
            c.Send(reply);
        }

        /// <summary>
        /// Writes u16 count + the items, and credits them.
        /// </summary>
        private void Items(Reply reply, Account a, List<UserInfo.sInvenInfo> items)
        {
            store.Give(a, items);
            List(reply, items);
        }

        /// <summary>
        /// The free box: FreeBoxDate is the last opening; one box every 4 hours after it, at
        /// most two waiting (8 hours), as the client counts.
        /// </summary>
        private void OnFreeBoxOpen(Connection c, Account a)
        {
            int now = AccountStore.Now;
            int date = Math.Max(a.FreeBoxDate, now - 8 * 3600);
            if (date + 4 * 3600 > now)
            {
                c.Send(new Reply(eNetMessageID.MSG_WS_FREEBOX_OPEN).U16(ErrorCode.WS_FREEBOX_DATE));
                return;
            }
            a.FreeBoxDate = date + 4 * 3600;
            Reply reply = new Reply(eNetMessageID.MSG_WS_FREEBOX_OPEN).U16(ErrorCode.OK);
            Items(reply, a, store.RollBox(Constants.FreeBoxID));
            c.Send(reply);
        }

        /// <summary>
        /// The mission box: needs 20 mission goals; one box 12 hours after MissionBoxDate, at most
        /// two waiting (24 hours).
        /// </summary>
        private void OnMissionBoxOpen(Connection c, Account a)
        {
            int now = AccountStore.Now;
            int date = Math.Max(a.MissionBoxDate, now - 24 * 3600);
            ushort err = ErrorCode.OK;
            if (a.MissionGoalCount < Constants.MaxMissionGoalCount) err = ErrorCode.WS_MISSIONBOX_GOALCNT;
            else if (date + 12 * 3600 > now) err = ErrorCode.WS_MISSIONBOX_DATE;
            Reply reply = new Reply(eNetMessageID.MSG_WS_MISSIONBOX_OPEN).U16(err);
            if (err == ErrorCode.OK)
            {
                a.MissionBoxDate = date + 12 * 3600;
                a.MissionGoalCount -= Constants.MaxMissionGoalCount;
                int channel = Math.Max(1, Math.Min(Constants.ScoreBoxID.Length, T.ChannelOf(a.Money)));
                Items(reply, a, store.RollBox(Constants.ScoreBoxID[channel - 1]));
            }
            c.Send(reply);
        }

        #endregion

        #region Shop

        private void OnShopItemList(Connection c, Account a)
        {
            if (a.Shop.endDate <= AccountStore.Now)
            {
                store.NewShopOffer(a);
            }
            c.Send(new Reply(eNetMessageID.MSG_WS_SHOP_ITEM_LIST).U16(ErrorCode.OK).Struct(a.Shop));
        }

        private void OnShopItemRefresh(Connection c, Account a, BinaryReader br)
        {
            int curEndDate = br.ReadInt32();
            int price = T.ShopRefreshPrice;
            ushort err = a.Dia < price ? ErrorCode.WS_USER_CASH : ErrorCode.OK;
            Reply reply = new Reply(eNetMessageID.MSG_WS_SHOP_ITEM_REFRESH).U16(err).I32(curEndDate);
            if (err == ErrorCode.OK)
            {
                a.SubDia(price);
                store.NewShopOffer(a);
                reply.Struct(a.Shop);
            }
            c.Send(reply);
        }

        /// <summary>
        /// The n-th copy of an offer costs n times its price (the client's rule).
        /// </summary>
        private void OnShopItemBuy(Connection c, Account a, BinaryReader br)
        {
            ReqShopItemBuy req = Helper.ReadStruct<ReqShopItemBuy>(br);
            ShopTable.ItemList.Param row = T.Shop.ItemLists.Find(x => x.ShopIndex == req.shopIndex);
            ushort err = ErrorCode.OK;
            long price = 0;
            if (req.shopSlot < 0 || req.shopSlot >= Constants.SHOP_ITEM_SLOT_CNT) err = ErrorCode.WS_SHOPITEM_SLOT;
            else if (a.Shop.shopIndex[req.shopSlot] != req.shopIndex) err = ErrorCode.WS_SHOPITEM_SHOPINDEX;
            else if (row == null) err = ErrorCode.WS_SHOPITEM_DATA;
            else if (a.Shop.endDate <= AccountStore.Now) err = ErrorCode.WS_SHOPITEM_ENDDATE;
            else if (req.buyCnt <= 0 || a.Shop.boughtCnt[req.shopSlot] + req.buyCnt > row.MaxQty) err = ErrorCode.WS_SHOPITEM_BOUGHT;
            else
            {
                for (int i = a.Shop.boughtCnt[req.shopSlot]; i < a.Shop.boughtCnt[req.shopSlot] + req.buyCnt; ++i)
                {
                    price += (long)row.Price * (i + 1);
                }
                err = CanPay(a, row.PriceType, price);
            }
            if (err == ErrorCode.OK)
            {
                Pay(a, row.PriceType, price);
                a.Shop.boughtCnt[req.shopSlot] += req.buyCnt;
                store.Give(a, row.ItemIndex, req.buyCnt);
            }
            c.Send(new Reply(eNetMessageID.MSG_WS_SHOP_ITEM_BUY).U16(err).Struct(req));
        }

        private static ushort CanPay(Account a, int priceType, long price)
        {
            switch ((PriceType)priceType)
            {
                case PriceType.Dia: return a.Dia < price ? ErrorCode.WS_USER_CASH : ErrorCode.OK;
                case PriceType.Gold: return a.Gold < price ? ErrorCode.WS_USER_GOLD : ErrorCode.OK;
            }
            return ErrorCode.OK;
        }

        private static void Pay(Account a, int priceType, long price)
        {
            switch ((PriceType)priceType)
            {
                case PriceType.Dia: a.SubDia(price); break;
                case PriceType.Gold: a.Gold -= price; break;
            }
        }

        /// <summary>
        /// A box of the user's arena row in the shop table, at that row's price.
        /// </summary>
        private void OnShopBoxBuy(Connection c, Account a, BinaryReader br)
        {
            ReqShopBoxBuy req = Helper.ReadStruct<ReqShopBoxBuy>(br);
            int channel = T.ChannelOf(a.Money);
            ShopTable.BoxList.Param row = T.Shop.BoxLists.Find(x => x.Channel == channel);
            int priceType = 0, price = 0;
            if (row != null)
            {
                if (row.Box1 == req.boxID) { priceType = row.Box1PriceType; price = row.Box1Price; }
                else if (row.Box2 == req.boxID) { priceType = row.Box2PriceType; price = row.Box2Price; }
                else if (row.Box3 == req.boxID) { priceType = row.Box3PriceType; price = row.Box3Price; }
                else if (row.Box4 == req.boxID) { priceType = row.Box4PriceType; price = row.Box4Price; }
                else row = null;
            }
            ushort err = row == null || req.boxID == 0 ? ErrorCode.WS_SHOPBOX_DATA : CanPay(a, priceType, price);
            Reply reply = new Reply(eNetMessageID.MSG_WS_SHOP_BOX_BUY).U16(err).Struct(req);
            if (err == ErrorCode.OK)
            {
                Pay(a, priceType, price);
                Items(reply, a, store.RollBox(req.boxID));
            }
            c.Send(reply);
        }

        /// <summary>
        /// Gold for diamonds at the gold list's price; the client adds the gold itself.
        /// </summary>
        private void OnShopGoldBuy(Connection c, Account a, BinaryReader br)
        {
            ReqShopGoldBuy req = Helper.ReadStruct<ReqShopGoldBuy>(br);
            ShopTable.GoldList.Param row = T.Shop.GoldLists.Find(x => x.Index == req.shopIndex);
            ushort err = row == null ? ErrorCode.WS_SHOPGOLD_DATA : CanPay(a, row.PriceType, row.Price);
            if (err == ErrorCode.OK)
            {
                Pay(a, row.PriceType, row.Price);
                a.Gold += row.Gold;
            }
            c.Send(new Reply(eNetMessageID.MSG_WS_SHOP_GOLD_BUY).U16(err).Struct(req));
        }

        #endregion

        #region Achievements

        /// <summary>
        /// Progress of an achievement condition, as the client's AchievementGroup.Update counts
        /// it (1 = arena reached, 3 = cards owned).
        /// </summary>
        private int Progress(Account a, int condition)
        {
            switch (condition)
            {
                case 1: return T.ChannelOf(a.Money);
                case 3: return a.CardCount;
            }
            return 0;
        }

        private void OnAchievementList(Connection c, Account a)
        {
            List<int> groups = new List<int>();
            T.Achievements.Bases.ForEach(x => { if (!groups.Contains(x.Group)) groups.Add(x.Group); });
            Reply reply = new Reply(eNetMessageID.MSG_WS_ACHIEVEMENT_LIST).U16(ErrorCode.OK).U16((ushort)groups.Count);
            foreach (int group in groups)
            {
                int condition = T.Achievements.Bases.Find(x => x.Group == group).Condition;
                reply.Struct(new sAchievementInfo { agroup = (short)group, acount = Progress(a, condition) });
            }
            reply.U16((ushort)a.AchievementDone.Count);
            foreach (KeyValuePair<short, sbyte> done in a.AchievementDone)
            {
                reply.Struct(new sAchievementDoneInfo { agroup = done.Key, astep = done.Value });
            }
            c.Send(reply);
        }

        /// <summary>
        /// Claims the next step of a group when its condition is met: exp and free diamonds.
        /// </summary>
        private void OnAchievementDo(Connection c, Account a, BinaryReader br)
        {
            int achievementId = br.ReadInt32();
            AchievementsTable.Base.Param row = T.Achievements.FindBase(achievementId);
            sbyte doneStep = 0;
            if (row != null)
            {
                a.AchievementDone.TryGetValue((short)row.Group, out doneStep);
            }
            ushort err = ErrorCode.OK;
            if (row == null) err = ErrorCode.WS_ACHIEVEMENT_DATA;
            else if (row.Step != doneStep + 1) err = ErrorCode.WS_ACHIEVEMENT_STEP;
            else if (Progress(a, row.Condition) < row.ConditionCount) err = ErrorCode.WS_ACHIEVEMENT_CON_COUNT;
            Reply reply = new Reply(eNetMessageID.MSG_WS_ACHIEVEMENT_DO).U16(err);
            if (err == ErrorCode.OK)
            {
                a.AchievementDone[(short)row.Group] = (sbyte)row.Step;
                a.Exp += row.RewardExp;
                a.FreeDia += row.RewardDia;
                reply.I32(achievementId);
            }
            c.Send(reply);
        }

        #endregion

        #region Mail

        /// <summary>
        /// A mail from outside the client's requests (the game's staff, an event): the user, when
        /// online, is told (MSG_WS_ON_MAIL_NEW) and pages the list again.
        /// </summary>
        public void SendMail(int uid, string title, string text, params sMailItem[] items)
        {
            Connection c;
            lock (store.Sync)
            {
                store.FindByUid(uid).AddMail(title, text, 30 * 86400, items);
                online.TryGetValue(uid, out c);
            }
            c?.Send(new Reply(eNetMessageID.MSG_WS_ON_MAIL_NEW));
        }

        /// <summary>
        /// Newest first, at most 64, strictly between idxMin and idxMax (0 = no bound).
        /// </summary>
        private void OnMailList(Connection c, Account a, BinaryReader br)
        {
            long min = br.ReadInt64();
            long max = br.ReadInt64();
            List<sMailInfo> mails = a.Mails.FindAll(x => (min == 0 || x.idx > min) && (max == 0 || x.idx < max));
            mails.Sort((l, r) => r.idx.CompareTo(l.idx));
            if (mails.Count > Constants.MAIL_LIST_MAX_CNT)
            {
                mails.RemoveRange(Constants.MAIL_LIST_MAX_CNT, mails.Count - Constants.MAIL_LIST_MAX_CNT);
            }
            Reply reply = new Reply(eNetMessageID.MSG_WS_MAIL_LIST).U16(ErrorCode.OK).U16((ushort)mails.Count);
            Packet packet = reply.Packet;
            foreach (sMailInfo mail in mails)
            {
                mail.Attach(ref packet);
            }
            c.Send(reply);
        }

        private static long[] MailIds(BinaryReader br, out byte[] raw)
        {
            raw = br.ReadBytes(80);
            long[] ids = new long[10];
            Buffer.BlockCopy(raw, 0, ids, 0, raw.Length);
            return ids;
        }

        private void OnMailRead(Connection c, Account a, BinaryReader br)
        {
            byte[] raw;
            foreach (long idx in MailIds(br, out raw))
            {
                sMailInfo mail = a.Mails.Find(x => x.idx == idx);
                if (mail != null)
                {
                    mail.state |= 1;
                }
            }
            c.Send(new Reply(eNetMessageID.MSG_WS_MAIL_READ).U16(ErrorCode.OK).Raw(raw));
        }

        /// <summary>
        /// Takes the items of up to ten mails: a result code per mail, then all items together
        /// (pieces by material id, currencies by ids 11-14).
        /// </summary>
        private void OnMailTake(Connection c, Account a, BinaryReader br)
        {
            byte[] raw;
            long[] ids = MailIds(br, out raw);
            Reply reply = new Reply(eNetMessageID.MSG_WS_MAIL_ITEMTAKE).U16(ErrorCode.OK).Raw(raw);
            List<UserInfo.sInvenInfo> items = new List<UserInfo.sInvenInfo>();
            foreach (long idx in ids)
            {
                sMailInfo mail = idx > 0 ? a.Mails.Find(x => x.idx == idx) : null;
                ushort err = ErrorCode.OK;
                if (idx > 0 && mail == null) err = ErrorCode.WS_MAIL_INFO;
                else if (mail != null && (mail.state & 2) != 0) err = ErrorCode.WS_MAIL_ALREADY_ITEMTAKE;
                else if (mail != null)
                {
                    for (int i = 0; i < mail.mailItems.Length; ++i)
                    {
                        sMailItem item = mail.mailItems[i];
                        if (item.IsEmpty()) continue;
                        if (item.itemType == (sbyte)AccountStore.eMailItemKind.Box) a.AddBox(item.itemID);
                        else items.Add(new UserInfo.sInvenInfo(item.itemType == (sbyte)AccountStore.eMailItemKind.Item ? item.itemID : item.itemType, item.itemCnt));
                        mail.mailItems[i].Reset();
                    }
                    mail.state |= 2;
                }
                reply.U16(err);
            }
            Items(reply, a, items);
            c.Send(reply);
        }

        private void OnMailDelete(Connection c, Account a, BinaryReader br)
        {
            byte[] raw;
            foreach (long idx in MailIds(br, out raw))
            {
                a.Mails.RemoveAll(x => x.idx == idx);
            }
            c.Send(new Reply(eNetMessageID.MSG_WS_MAIL_DELETE).U16(ErrorCode.OK).Raw(raw));
        }

        #endregion

        #region Ranking, blue VIP, QQ hall

        /// <summary>
        /// Every user by money, 50 a page starting after lastRank.
        /// </summary>
        private void OnRanking(Connection c, BinaryReader br)
        {
            ReqRankingUserMoney req = Helper.ReadStruct<ReqRankingUserMoney>(br);
            List<Account> all = store.All;
            all.Sort((l, r) => l.Money != r.Money ? r.Money.CompareTo(l.Money) : l.UID.CompareTo(r.UID));
            int from = Math.Max(0, req.lastRank);
            int count = Math.Max(0, Math.Min(Constants.OnceReqRankingCount, all.Count - from));
            Reply reply = new Reply(eNetMessageID.MSG_RS_RANKING_USERMONEY).U16(ErrorCode.OK).Struct(req)
                .U8((byte)(from + count >= all.Count ? 1 : 0)).U16((ushort)count);
            for (int i = from; i < from + count; ++i)
            {
                Account o = all[i];
                reply.Struct(new UserInfo.sRankingUserInfo { rank = i + 1, changeRank = 0, uID = o.UID, userName = o.Name, lv = (ushort)o.Level, money = o.Money, bluevip = o.BlueVip });
            }
            reply.I32(AccountStore.Now);
            c.Send(reply);
        }

        /// <summary>
        /// Once, for a blue VIP (as the QQ web API told the client at log in): the reward row of
        /// the level asked for.
        /// </summary>
        private void OnBlueVipRedeem(Connection c, Account a, BinaryReader br)
        {
            int vipLevel = br.ReadInt32();
            Reward[] rewards = T.BlueVip.GetReward(vipLevel);
            ushort err = a.BlueVipRedeemed || rewards == null || !Helper.IsBlueVipValide(a.BlueVip) ? ErrorCode.WS_BLUEVIP_REDEEM_REWARD : ErrorCode.OK;
            Reply reply = new Reply(eNetMessageID.MSG_WS_BLUE_VIP_REDEEM_REWARD).U16(err).I32(vipLevel);
            if (err == ErrorCode.OK)
            {
                a.BlueVipRedeemed = true;
                Items(reply, a, AccountStore.FromRewards(rewards));
            }
            c.Send(reply);
        }

        /// <summary>
        /// The QQ hall gifts (new, level, daily) are for users who came in through the hall.
        /// </summary>
        private static bool FromQQHall(Account a)
        {
            return a.Platform == (short)EChannel.QQHALL;
        }

        private void OnQQHallNew(Connection c, Account a)
        {
            Reward[] rewards = T.QQHall.NewReward != null ? T.QQHall.NewReward.Items : null;
            ushort err = a.QQHallNewRedeemed || rewards == null || !FromQQHall(a) ? ErrorCode.WS_QQHALL_REDEEM_NEW : ErrorCode.OK;
            Reply reply = new Reply(eNetMessageID.MSG_WS_QQHALL_REDEEM_NEW).U16(err);
            if (err == ErrorCode.OK)
            {
                a.QQHallNewRedeemed = true;
                Items(reply, a, AccountStore.FromRewards(rewards));
            }
            c.Send(reply);
        }

        /// <summary>
        /// The next level reward above the last one taken, once the user's level reaches it.
        /// </summary>
        private void OnQQHallLevel(Connection c, Account a)
        {
            QQHallTable.QQHallLevelReward.Param row = T.QQHall.Rewards.Find(x => x.Level > a.QQHallLevel);
            ushort err = row == null || row.Level > a.Level || !FromQQHall(a) ? ErrorCode.WS_QQHALL_REDEEM_LEVEL : ErrorCode.OK;
            Reply reply = new Reply(eNetMessageID.MSG_WS_QQHALL_REDEEM_LEVEL).U16(err).U16((ushort)(err == ErrorCode.OK ? row.Level : a.QQHallLevel));
            if (err == ErrorCode.OK)
            {
                a.QQHallLevel = (ushort)row.Level;
                Items(reply, a, AccountStore.FromRewards(row.Items));
            }
            c.Send(reply);
        }

        /// <summary>
        /// Once per (UTC) day.
        /// </summary>
        private void OnQQHallDaily(Connection c, Account a)
        {
            int now = AccountStore.Now;
            Reward[] rewards = T.QQHall.DailyReward != null ? T.QQHall.DailyReward.Items : null;
            bool today = Helper.GetDateTime(a.QQHallDaily).Date == Helper.GetDateTime(now).Date;
            ushort err = today || rewards == null || !FromQQHall(a) ? ErrorCode.WS_QQHALL_REDEEM_DAILY : ErrorCode.OK;
            Reply reply = new Reply(eNetMessageID.MSG_WS_QQHALL_REDEEM_DAILY).U16(err).U32((uint)(err == ErrorCode.OK ? now : a.QQHallDaily));
            if (err == ErrorCode.OK)
            {
                a.QQHallDaily = now;
                Items(reply, a, AccountStore.FromRewards(rewards));
            }
            c.Send(reply);
        }

        #endregion

        #region Quick match

        /// <summary>
        /// Answers at once, then queues the user on the battle server; when its match is made
        /// the world sends MSG_WS_ON_BATTLE_START with the battle server's address and key.
        /// </summary>
        private void OnBattleEnter(Connection c, Account a, BinaryReader br)
        {
            sReqWSBattleEnter req = Helper.ReadStruct<sReqWSBattleEnter>(br);
            ushort err = ErrorCode.OK;
            if (battle.RunningMatchKey(a.UID) != 0)
            {
                err = ErrorCode.WS_USER_ALREADY_BATTLE;
            }
            RoomPlayer player = null;
            lock (store.Sync)
            {
                if (err == ErrorCode.OK && queued.Contains(a.UID))
                {
                    err = ErrorCode.WS_USER_ALREADY_MATCHING;
                }
                if (err == ErrorCode.OK)
                {
                    queued.Add(a.UID);
                    player = MakeRoomPlayer(a, req);
                }
            }
            c.Send(new Reply(eNetMessageID.MSG_WS_BATTLE_ENTER).U16(err).Struct(req));
            if (player == null)
            {
                return;
            }
            int uid = a.UID;
            battle.Enter(player, req.mode, req.playerNum, req.channelGold, key =>
            {
                Connection link;
                lock (store.Sync)
                {
                    queued.Remove(uid);
                    online.TryGetValue(uid, out link);
                }
                if (link != null)
                {
                    link.Send(new Reply(eNetMessageID.MSG_WS_ON_BATTLE_START).Struct(BattleConnectInfo(key)));
                }
            });
        }

        /// <summary>
        /// Leaves the queue; a user already matched gets ERR_WS_BATTLE_ENTER_REMOVE_QUEUE, which
        /// the client lets pass silently.
        /// </summary>
        private void OnBattleExit(Connection c, Account a)
        {
            bool left = battle.Exit(a.UID);
            if (left)
            {
                lock (store.Sync)
                {
                    queued.Remove(a.UID);
                }
            }
            c.Send(new Reply(eNetMessageID.MSG_WS_BATTLE_EXIT).U16(left ? ErrorCode.OK : ErrorCode.WS_BATTLE_ENTER_REMOVE_QUEUE));
        }

        /// <summary>
        /// The user's seat: the deck in use (pawns, dice, stand), money and the arena's stake.
        /// </summary>
        private RoomPlayer MakeRoomPlayer(Account a, sReqWSBattleEnter req)
        {
            UserInfo.sDeckInfo deck = a.Deck(a.UsingDeck) ?? a.Decks[0];
            RoomPlayer p = new RoomPlayer();
            p.uID = a.UID;
            p.name = a.Name;
            p.level = (ushort)a.Level;
            p.coin = a.Money;
            p.slot = -1;
            p.pawnInfos = new sPawnInfo[4];
            for (int i = 0; i < 4; ++i)
            {
                UserInfo.sCharacterInfo owned = a.Characters.Find(x => x.ID == deck.characterIDs[i]);
                p.pawnInfos[i] = owned != null ? new sPawnInfo { id = owned.ID, level = owned.level } : new sPawnInfo { id = -1, level = 0 };
            }
            UserInfo.sDiceInfo dice = a.Dice.Find(x => x.ID == deck.diceID);
            p.diceInfo = new sDiceInfo { id = deck.diceID, level = dice != null ? dice.level : (ushort)1 };
            p.footholdInfo = new sFootholdInfo { id = deck.standID };
            int channel = T.ChannelOf(a.Money);
            bool gold = req.mode == (sbyte)eBattleMode.Individual_Gold || req.mode == (sbyte)eBattleMode.Team_Gold;
            ChannelTable.GoldMode.Param goldMode = T.Channel.GoldModes.Find(x => x.ChannelIndex == req.channelGold);
            ChannelTable.Base.Param arena = T.Channel.Bases.Find(x => x.ChannelIndex == channel);
            p.bettingMoney = gold && goldMode != null ? goldMode.BettingMoney : arena != null ? (req.mode == (sbyte)eBattleMode.Team ? arena.TeamBetting : arena.SingleBetting) : 0;
            p.bluevipInfo = a.BlueVip;
            return p;
        }

        #endregion
    }
}
