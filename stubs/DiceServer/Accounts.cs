// Stand-in for the game's servers: the accounts, kept in memory and keyed by the login ID (pID).
// A new ID gets a new user whose start values come from the tables (Config table User rows
// StartMoney, StartGold, StartDia, StartLevel, StartCharacterN, StartDiceN, StartStandN,
// StartDeckCharacterN, StartDeckDice, StartDeckStand, StartPieceQty; the first table rows when a
// row is missing), a few mails, time boxes and boxes ready to open. Everything here runs under
// AccountStore.Sync.
using System;
using System.Collections.Generic;
using DiceClient;

namespace DiceServer
{
    public class Account
    {
        public int UID;
        public string PID;
        public string QQPID = string.Empty;
        public short Platform;
        public bool IsNpc;
        public int WorldKey;

        public string Name = string.Empty;
        public int Level = 1;
        public int Exp;
        public long CashDia;
        public long FreeDia;
        public long Gold;
        public long Money;
        public long MoneyMax;
        public sbyte UsingDeck;
        public int FreeBoxDate;
        public int WinCnt;
        public int MissionBoxDate;
        public int MissionGoalCount;
        public sbyte Tutorial;
        public sbyte ChannelNotice;
        public sBlueVipInfo BlueVip;
        public bool BlueVipRedeemed;
        public bool QQHallNewRedeemed;
        public int QQHallDaily;
        public ushort QQHallLevel;
        public int TimeBoxOpenCnt;

        public List<UserInfo.sCharacterInfo> Characters = new List<UserInfo.sCharacterInfo>();
        public List<UserInfo.sDiceInfo> Dice = new List<UserInfo.sDiceInfo>();
        public List<UserInfo.sStandInfo> Stands = new List<UserInfo.sStandInfo>();
        public List<UserInfo.sInvenInfo> Inventory = new List<UserInfo.sInvenInfo>();
        public List<UserInfo.sDeckInfo> Decks = new List<UserInfo.sDeckInfo>();
        public List<UserInfo.sTimeBoxInfo> Boxes = new List<UserInfo.sTimeBoxInfo>();
        /// <summary>
        /// Won boxes that found no free slot; the client may still open them at once (slot -1).
        /// </summary>
        public List<int> LooseBoxes = new List<int>();
        public UserInfo.sShopItemInfo Shop;
        public List<sMailInfo> Mails = new List<sMailInfo>();
        public long NextMailIdx = 1;
        public Dictionary<short, sbyte> AchievementDone = new Dictionary<short, sbyte>();

        public long Dia
        {
            get { return CashDia + FreeDia; }
        }

        /// <summary>
        /// Free diamonds go first, as the client's UserInfo.SubDia spends them.
        /// </summary>
        public void SubDia(long dia)
        {
            long fromFree = Math.Min(FreeDia, dia);
            FreeDia -= fromFree;
            CashDia = Math.Max(0, CashDia - (dia - fromFree));
        }

        public void AddMoney(long money)
        {
            Money = Math.Max(0, Money + money);
            MoneyMax = Math.Max(MoneyMax, Money);
        }

        public int Pieces(int id)
        {
            UserInfo.sInvenInfo info = Inventory.Find(x => x.ID == id);
            return info != null ? info.cnt : 0;
        }

        public void AddPieces(int id, int cnt)
        {
            UserInfo.sInvenInfo info = Inventory.Find(x => x.ID == id);
            if (info == null)
            {
                Inventory.Add(new UserInfo.sInvenInfo(id, cnt));
            }
            else
            {
                info.cnt += cnt;
            }
            Inventory.RemoveAll(x => x.cnt <= 0);
        }

        public UserInfo.sDeckInfo Deck(int slot)
        {
            return Decks.Find(x => x.slot == slot);
        }

        public int CardCount
        {
            get { return Characters.Count + Dice.Count + Stands.Count; }
        }

        public sMailInfo AddMail(string title, string text, int validSeconds, params sMailItem[] items)
        {
            sMailInfo mail = new sMailInfo();
            mail.idx = NextMailIdx++;
            mail.sendTitle = title;
            mail.sendMsg = text;
            mail.recvDate = AccountStore.Now;
            mail.validDate = AccountStore.Now + validSeconds;
            for (int i = 0; i < items.Length && i < sMailInfo.MAX_ITEM; ++i)
            {
                mail.mailItems[i] = items[i];
            }
            Mails.Add(mail);
            return mail;
        }

        /// <summary>
        /// The first free time-box slot, or -1.
        /// </summary>
        public sbyte FreeBoxSlot()
        {
            for (sbyte slot = 0; slot < Constants.TIMEBOX_SLOT_CNT; ++slot)
            {
                if (Boxes.Find(x => x.slot == slot) == null)
                {
                    return slot;
                }
            }
            return -1;
        }

        /// <summary>
        /// Puts a won box into the first free slot (locked); the slot, or -1 when all are full.
        /// </summary>
        public sbyte AddBox(int boxId)
        {
            sbyte slot = FreeBoxSlot();
            if (slot < 0)
            {
                LooseBoxes.Add(boxId);
                return -1;
            }
            Boxes.Add(new UserInfo.sTimeBoxInfo { slot = slot, boxID = boxId, bLock = true, openDate = 0 });
            return slot;
        }
    }

    public class AccountStore
    {
        public readonly object Sync = new object();
        public readonly Tables Tables;
        private readonly Dictionary<string, Account> byPid = new Dictionary<string, Account>();
        private readonly Dictionary<int, Account> byUid = new Dictionary<int, Account>();
        private readonly Random random = new Random();
        private int nextUid = 10001;

        /// <summary>
        /// The tutorial step a new account starts at: the Config table's StartTutorial row (95, past
        /// the in-game tutorial), or 0 (into it) when a test or the Player's --tutorial sets it.
        /// </summary>
        public int StartTutorial;

        public static int Now
        {
            get { return Helper.GetSecondTime(DateTime.UtcNow); }
        }

        public AccountStore(Tables tables)
        {
            Tables = tables;
            StartTutorial = tables.User("StartTutorial", (int)GameMgr.eMainTutorial.NoTutorial);
            // Other players, so another player's profile and the ranking have rows: five named
            // ones, then enough rookies below them that the ranking has a second page.
            string[] names = { "Lucky Seven", "Snake Eyes", "Boxcars", "Roll Master", "Yut King" };
            long[] money = { 62000, 31000, 12500, 7200, 2600 };
            for (int i = 0; i < Constants.OnceReqRankingCount + 10; ++i)
            {
                Account npc = Create("npc" + (i + 1), true);
                npc.Name = i < names.Length ? names[i] : "Rookie " + (i + 1);
                npc.Money = npc.MoneyMax = i < names.Length ? money[i] : 2500 - i * 40;
                npc.Level = i < names.Length ? 3 + i : 1;
                npc.WinCnt = i < names.Length ? 40 - i * 7 : 0;
                npc.Tutorial = (sbyte)GameMgr.eMainTutorial.InsertName;
            }
        }

        public Account FindByUid(int uid)
        {
            Account a;
            return byUid.TryGetValue(uid, out a) ? a : null;
        }

        public Account FindByPid(string pid)
        {
            Account a;
            return byPid.TryGetValue(pid, out a) ? a : null;
        }

        public List<Account> All
        {
            get { return new List<Account>(byUid.Values); }
        }

        public int RandomRange(int min, int maxInclusive)
        {
            return random.Next(min, maxInclusive + 1);
        }

        public Account Create(string pid, bool npc)
        {
            Tables t = Tables;
            Account a = new Account();
            a.UID = nextUid++;
            a.PID = pid;
            a.IsNpc = npc;
            a.Level = t.User("StartLevel", 1);
            a.Money = a.MoneyMax = t.User("StartMoney", 5000);
            a.Gold = t.User("StartGold", 3000);
            a.FreeDia = t.User("StartDia", 100);
            // The start step of the tutorial: 0 takes the client into the first play tutorial,
            // 95 (its end) into the lobby, where the nickname step follows.
            a.Tutorial = (sbyte)StartTutorial;
            a.ChannelNotice = 1;
            int now = Now;
            a.FreeBoxDate = now - 8 * 3600;
            a.MissionBoxDate = now - 24 * 3600;
            a.MissionGoalCount = Constants.MaxMissionGoalCount;

            List<int> characters = t.UserList("StartCharacter");
            if (characters.Count == 0)
            {
                t.Character.Bases.GetRange(0, Math.Min(4, t.Character.Bases.Count)).ForEach(x => characters.Add(x.Index));
            }
            List<int> dice = t.UserList("StartDice");
            if (dice.Count == 0 && t.Dice.Bases.Count > 0)
            {
                dice.Add(t.Dice.Bases[0].Index);
            }
            List<int> stands = t.UserList("StartStand");
            if (stands.Count == 0 && t.Stand.Bases.Count > 0)
            {
                stands.Add(t.Stand.Bases[0].Index);
            }
            characters.ForEach(id => a.Characters.Add(new UserInfo.sCharacterInfo { ID = id, level = 1 }));
            dice.ForEach(id => a.Dice.Add(new UserInfo.sDiceInfo { ID = id, level = 1 }));
            stands.ForEach(id => a.Stands.Add(new UserInfo.sStandInfo { ID = id }));

            // Pieces of the owned cards (for level up) and enough of the first stand not owned
            // to build it.
            int pieceQty = t.User("StartPieceQty", 5);
            foreach (int id in characters)
            {
                CharacterTable.Base.Param p = t.Character.FindBase(id);
                if (p != null) a.AddPieces(p.CharacterPiece, pieceQty);
            }
            foreach (int id in dice)
            {
                DiceTable.Base.Param p = t.Dice.FindBase(id);
                if (p != null) a.AddPieces(p.DicePiece, pieceQty);
            }
            StandTable.Base.Param nextStand = t.Stand.Bases.Find(x => !stands.Contains(x.Index));
            if (nextStand != null)
            {
                a.AddPieces(nextStand.StandPiece, Math.Max(1, nextStand.OpenQty));
            }

            // Three decks; each holds the start deck (three characters by default).
            List<int> deckChars = t.UserList("StartDeckCharacter");
            if (deckChars.Count == 0)
            {
                deckChars = characters.GetRange(0, Math.Min(3, characters.Count));
            }
            for (sbyte slot = 0; slot < 3; ++slot)
            {
                UserInfo.sDeckInfo deck = new UserInfo.sDeckInfo();
                deck.slot = slot;
                deck.characterIDs = new int[] { -1, -1, -1, -1 };
                for (int i = 0; i < deckChars.Count && i < 4; ++i)
                {
                    deck.characterIDs[i] = deckChars[i];
                }
                deck.diceID = t.User("StartDeckDice", dice.Count > 0 ? dice[0] : 0);
                deck.standID = t.User("StartDeckStand", stands.Count > 0 ? stands[0] : 0);
                a.Decks.Add(deck);
            }

            // Two time boxes: one locked, one already unlocked and ready to open.
            List<RewardBoxTable.Base.Param> boxes = t.RewardBox.Bases.FindAll(x => x.Channel == 1 && x.OpenTime > 0);
            if (boxes.Count > 0)
            {
                a.Boxes.Add(new UserInfo.sTimeBoxInfo { slot = 0, boxID = boxes[0].Index, bLock = true });
                a.Boxes.Add(new UserInfo.sTimeBoxInfo { slot = 1, boxID = boxes[Math.Min(1, boxes.Count - 1)].Index, bLock = false, openDate = now - 60 });
            }

            // Mails: currency gifts, card pieces, one read already, one expired (the client
            // deletes expired mail at login).
            a.AddMail("Welcome", "Welcome to the board! Here is a little something to start.", 30 * 86400,
                Item(eMailItemKind.Gold, 13, 500), Item(eMailItemKind.Free_Dia, 11, 20));
            List<MaterialTable.Base.Param> pieces = t.Material.Bases.FindAll(x => x.Drop && x.Channel == 1);
            if (pieces.Count > 0)
            {
                a.AddMail("Card pieces", "Some card pieces for your collection.", 14 * 86400,
                    Item(eMailItemKind.Item, pieces[0].Index, 3), Item(eMailItemKind.Item, pieces[pieces.Count - 1].Index, 2));
            }
            a.AddMail("Prize money", "Prize money from the weekly event.", 7 * 86400, Item(eMailItemKind.Money, 14, 1000));
            sMailInfo read = a.AddMail("Notice", "The board is open all day. Have fun!", 7 * 86400);
            read.state = 1;
            sMailInfo expired = a.AddMail("Old gift", "This gift has expired.", 7 * 86400, Item(eMailItemKind.Gold, 13, 100));
            expired.recvDate = now - 10 * 86400;
            expired.validDate = now - 3 * 86400;

            NewShopOffer(a);
            byUid[a.UID] = a;
            if (!npc)
            {
                byPid[pid] = a;
            }
            return a;
        }

        /// <summary>
        /// The client's eMailItemType values (the enum itself is internal to the client).
        /// </summary>
        public enum eMailItemKind : sbyte
        {
            Item = 1,
            Box = 2,
            Free_Dia = 11,
            Cash_Dia = 12,
            Gold = 13,
            Money = 14,
        }

        private static sMailItem Item(eMailItemKind kind, int id, int cnt)
        {
            return new sMailItem { itemType = (sbyte)kind, itemID = id, itemCnt = cnt };
        }

        /// <summary>
        /// Three card offers of the user's arena (any arena when it has too few), bought 0,
        /// lasting four hours.
        /// </summary>
        public void NewShopOffer(Account a)
        {
            int channel = Tables.ChannelOf(a.Money);
            List<ShopTable.ItemList.Param> rows = Tables.Shop.ItemLists.FindAll(x => x.Channel == channel);
            if (rows.Count < Constants.SHOP_ITEM_SLOT_CNT)
            {
                rows = new List<ShopTable.ItemList.Param>(Tables.Shop.ItemLists);
            }
            a.Shop.endDate = Now + 4 * 3600;
            a.Shop.shopIndex = new int[Constants.SHOP_ITEM_SLOT_CNT];
            a.Shop.boughtCnt = new int[Constants.SHOP_ITEM_SLOT_CNT];
            for (int i = 0; i < Constants.SHOP_ITEM_SLOT_CNT && rows.Count > 0; ++i)
            {
                int pick = random.Next(rows.Count);
                a.Shop.shopIndex[i] = rows[pick].ShopIndex;
                if (rows.Count > Constants.SHOP_ITEM_SLOT_CNT - i)
                {
                    rows.RemoveAt(pick);
                }
            }
        }

        /// <summary>
        /// Credits one item (currency ids 11-14 or a card piece) to the account.
        /// </summary>
        public void Give(Account a, int id, int cnt)
        {
            switch ((GoodsType)id)
            {
                case GoodsType.Free_Dia: a.FreeDia += cnt; return;
                case GoodsType.Cash_Dia: a.CashDia += cnt; return;
                case GoodsType.Gold: a.Gold += cnt; return;
                case GoodsType.Money: a.AddMoney(cnt); return;
            }
            if (id > (int)GoodsType.MissionGoal)
            {
                a.AddPieces(id, cnt);
            }
        }

        public void Give(Account a, List<UserInfo.sInvenInfo> items)
        {
            items.ForEach(x => Give(a, x.ID, x.cnt));
        }

        /// <summary>
        /// The table's reward list (type 11-14 is a currency, otherwise SubType is the piece).
        /// </summary>
        public static List<UserInfo.sInvenInfo> FromRewards(Reward[] rewards)
        {
            List<UserInfo.sInvenInfo> items = new List<UserInfo.sInvenInfo>();
            if (rewards == null)
            {
                return items;
            }
            foreach (Reward r in rewards)
            {
                bool currency = r.Type >= (int)GoodsType.Free_Dia && r.Type <= (int)GoodsType.Money;
                items.Add(new UserInfo.sInvenInfo(currency ? r.Type : r.SubType, r.Number));
            }
            return items;
        }

        /// <summary>
        /// What a box holds: gold between its bounds and its cards as pieces of the arena's
        /// droppable materials (rare, epic and legend counts from grades 2, 3 and 4): the Material
        /// table drops only character and dice pieces, the cards the client's screens show.
        /// </summary>
        public List<UserInfo.sInvenInfo> RollBox(int boxId)
        {
            List<UserInfo.sInvenInfo> items = new List<UserInfo.sInvenInfo>();
            RewardBoxTable.Base.Param box = Tables.RewardBox.FindBase(boxId);
            if (box == null)
            {
                items.Add(new UserInfo.sInvenInfo((int)GoodsType.Gold, 50));
                return items;
            }
            int gold = RandomRange(box.GoldMin, Math.Max(box.GoldMin, box.GoldMax));
            if (gold > 0)
            {
                items.Add(new UserInfo.sInvenInfo((int)GoodsType.Gold, gold));
            }
            List<MaterialTable.Base.Param> pool = Tables.Material.Bases.FindAll(x => x.Drop && x.Channel <= Math.Max(1, box.Channel));
            if (pool.Count == 0)
            {
                pool = Tables.Material.Bases;
            }
            int[] byGrade = { 0, box.TotalCardQty - box.RareQty - box.EpicQty - box.LegendQty, box.RareQty, box.EpicQty, box.LegendQty };
            for (int grade = 1; grade <= 4; ++grade)
            {
                int left = grade == 1 ? Math.Max(0, byGrade[1]) : byGrade[grade];
                List<MaterialTable.Base.Param> kind = pool.FindAll(x => x.Grade == grade);
                if (kind.Count == 0)
                {
                    kind = pool;
                }
                // Up to two different pieces per grade.
                while (left > 0 && kind.Count > 0)
                {
                    int n = left > 2 ? RandomRange(1, left - 1) : left;
                    int id = kind[random.Next(kind.Count)].Index;
                    UserInfo.sInvenInfo same = items.Find(x => x.ID == id);
                    if (same != null) same.cnt += n;
                    else items.Add(new UserInfo.sInvenInfo(id, n));
                    left -= n;
                    if (items.Count > 6)
                    {
                        same = items[items.Count - 1];
                        same.cnt += left;
                        left = 0;
                    }
                }
            }
            return items;
        }
    }
}
