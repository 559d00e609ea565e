// Stand-in for the game's battle server: the quick-match queue, the battle port on 127.0.0.1 and
// battle auth. Each match runs on its own thread (BattleMatch); the other seats are played by the
// server itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DiceClient;
using UnityEngine;

namespace DiceServer
{
    public class BattleServer
    {
        /// <summary>
        /// How long a quick-match entry waits before its match is made (the client's waiting
        /// screen shows meanwhile, and cancel works).
        /// </summary>
        public int MatchDelayMs = 1500;

        /// <summary>
        /// How many pawns a seat brings home to win (all of them unless a test wants a short
        /// match), and the seed of the matches' dice and choices (random when 0).
        /// </summary>
        public int PawnsHomeToWin = BattleMatch.PawnCount;
        public int Seed;

        private readonly object gate = new object();
        private readonly Dictionary<int, BattleMatch> matchesByKey = new Dictionary<int, BattleMatch>();
        private readonly Dictionary<int, QueueEntry> queue = new Dictionary<int, QueueEntry>();
        private readonly System.Random random = new System.Random();
        private TcpListener listener;
        private Thread acceptThread;
        private volatile bool running;

        internal BattleTables Tables { get; private set; }

        public BattleServer()
        {
        }

        public int Port { get; private set; }

        /// <summary>
        /// Set by the world server: puts the human seat's result on its account when its match
        /// ends (uid, won, money won - negative = lost, the stake included -, exp gained, reward
        /// box id, 0 none) and gives the box slot the box went into (-1 none).
        /// </summary>
        public Func<int, bool, long, int, int, sbyte> Settle;

        private class QueueEntry
        {
            public RoomPlayer Player;
            public sbyte Mode;
            public sbyte PlayerNum;
            public sbyte ChannelGold;
            public Action<int> OnStart;
            public Timer Timer;
        }

        public void Start()
        {
            Tables = BattleTables.Load();
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            running = true;
            acceptThread = new Thread(AcceptLoop);
            acceptThread.IsBackground = true;
            acceptThread.Name = "BattleServer.Accept";
            acceptThread.Start();
        }

        public void Stop()
        {
            running = false;
            try
            {
                if (listener != null)
                {
                    listener.Stop();
                }
            }
            catch (Exception)
            {
            }
            List<BattleMatch> matches;
            lock (gate)
            {
                matches = new List<BattleMatch>(matchesByKey.Values);
                foreach (QueueEntry entry in queue.Values)
                {
                    entry.Timer.Dispose();
                }
                queue.Clear();
            }
            foreach (BattleMatch match in matches)
            {
                match.Abort();
            }
        }

        /// <summary>
        /// A player enters the quick-match queue; onStart(key) is called when its match is made.
        /// </summary>
        public void Enter(RoomPlayer player, sbyte mode, sbyte playerNum, sbyte channelGold, Action<int> onStart)
        {
            QueueEntry entry = new QueueEntry();
            entry.Player = player;
            entry.Mode = mode;
            entry.PlayerNum = playerNum;
            entry.ChannelGold = channelGold;
            entry.OnStart = onStart;
            lock (gate)
            {
                QueueEntry old;
                if (queue.TryGetValue(player.uID, out old))
                {
                    old.Timer.Dispose();
                }
                queue[player.uID] = entry;
                entry.Timer = new Timer(MakeMatch, entry, MatchDelayMs, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Leaves the queue; false when the match was already made.
        /// </summary>
        public bool Exit(int uid)
        {
            lock (gate)
            {
                QueueEntry entry;
                if (!queue.TryGetValue(uid, out entry))
                {
                    return false;
                }
                entry.Timer.Dispose();
                queue.Remove(uid);
                return true;
            }
        }

        /// <summary>
        /// The key of the uid's running match, 0 if none.
        /// </summary>
        public int RunningMatchKey(int uid)
        {
            lock (gate)
            {
                foreach (BattleMatch match in matchesByKey.Values)
                {
                    if (match.HumanUid == uid && !match.Ended)
                    {
                        return match.Key;
                    }
                }
            }
            return 0;
        }

        private void MakeMatch(object state)
        {
            QueueEntry entry = (QueueEntry)state;
            BattleMatch match;
            lock (gate)
            {
                QueueEntry current;
                if (!queue.TryGetValue(entry.Player.uID, out current) || current != entry)
                {
                    return;
                }
                queue.Remove(entry.Player.uID);
                entry.Timer.Dispose();

                int key;
                do
                {
                    key = random.Next(100000, int.MaxValue);
                }
                while (matchesByKey.ContainsKey(key));

                match = new BattleMatch(this, key, entry.Player, entry.Mode, entry.PlayerNum, entry.ChannelGold, Seed != 0 ? Seed : random.Next());
                matchesByKey[key] = match;
            }
            match.Start();
            entry.OnStart(match.Key);
        }

        internal sbyte OnMatchEnded(BattleMatch match, bool win, long money, int exp, int boxId)
        {
            Func<int, bool, long, int, int, sbyte> settle = Settle;
            return settle != null ? settle(match.HumanUid, win, money, exp, boxId) : (sbyte)-1;
        }

        internal void Forget(BattleMatch match)
        {
            lock (gate)
            {
                BattleMatch known;
                if (matchesByKey.TryGetValue(match.Key, out known) && known == match)
                {
                    matchesByKey.Remove(match.Key);
                }
            }
        }

        private void AcceptLoop()
        {
            while (running)
            {
                Socket socket;
                try
                {
                    socket = listener.AcceptSocket();
                }
                catch (Exception)
                {
                    break;
                }
                BattleLink link = new BattleLink(socket);
                Thread thread = new Thread(() => link.Run(OnMessage, OnClosed));
                thread.IsBackground = true;
                thread.Name = "BattleServer.Link";
                thread.Start();
            }
        }

        private void OnMessage(BattleLink link, eNetMessageID id, byte[] body)
        {
            if (id == eNetMessageID.MSG_PING)
            {
                link.Send(new BattleMessage(eNetMessageID.MSG_PONG));
                return;
            }
            if (id == eNetMessageID.MSG_BS_AUTH)
            {
                Auth(link, body);
                return;
            }
            if (link.Match == null)
            {
                // Nothing but auth (and ping) is taken before auth.
                return;
            }
            if (link.Match.Ended && id == eNetMessageID.MSG_BS_RE_ENTER_ROOM)
            {
                // The match ended since the auth: there is no room to go back to.
                link.Send(new BattleMessage(eNetMessageID.MSG_BS_RE_ENTER_ROOM).U16(BattleMatch.ErrMatchOver));
                return;
            }
            link.Match.Post(BattleEvent.Message(link, id, body));
        }

        private void OnClosed(BattleLink link)
        {
            if (link.Match != null)
            {
                link.Match.Post(BattleEvent.Closed(link));
            }
        }

        private void Auth(BattleLink link, byte[] body)
        {
            sReqBSAuth req = Helper.PtrToStructure<sReqBSAuth>(body);
            BattleMatch match;
            lock (gate)
            {
                matchesByKey.TryGetValue(req.serverKey, out match);
            }
            if (match == null || match.HumanUid != req.uID)
            {
                link.Send(new BattleMessage(eNetMessageID.MSG_BS_AUTH).U16(BattleMatch.ErrUidDiffer));
                return;
            }
            if (match.Ended)
            {
                link.Send(new BattleMessage(eNetMessageID.MSG_BS_AUTH).U16(BattleMatch.ErrMatchOver));
                return;
            }
            link.Match = match;
            link.Uid = req.uID;
            match.Post(BattleEvent.Authed(link));
        }
    }

    /// <summary>
    /// The tables the battle server reads, from the same "table" asset bundle folder the client
    /// loads (missing ones leave their feature off).
    /// </summary>
    internal class BattleTables
    {
        public ChanceCardTable ChanceCard;
        public ItemCardTable ItemCard;
        public SkillTable Skill;
        public ChannelTable Channel;
        public RewardBoxTable RewardBox;

        public static BattleTables Load()
        {
            BattleTables t = new BattleTables();
            try
            {
                AssetBundle bundle = AssetBundle.LoadFromFileAsync(Application.streamingAssetsPath + "/AssetBundles/table").assetBundle;
                if (bundle != null)
                {
                    t.ChanceCard = bundle.LoadAsset("ChanceCard.asset") as ChanceCardTable;
                    t.ItemCard = bundle.LoadAsset("ItemCard.asset") as ItemCardTable;
                    t.Skill = bundle.LoadAsset("Skill.asset") as SkillTable;
                    t.Channel = bundle.LoadAsset("Channel.asset") as ChannelTable;
                    t.RewardBox = bundle.LoadAsset("RewardBox.asset") as RewardBoxTable;
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("BattleServer: tables not read: " + e.Message);
            }
            return t;
        }

        public ChanceCardTable.Base.Param FindChanceCard(int id)
        {
            if (ChanceCard == null || ChanceCard.Bases == null)
            {
                return null;
            }
            return ChanceCard.Bases.Find(x => x.ID == id);
        }

        public ItemCardTable.Base.Param FindItemCard(int id)
        {
            if (ItemCard == null || ItemCard.Bases == null)
            {
                return null;
            }
            return ItemCard.Bases.Find(x => x.ID == id);
        }

        public SkillTable.Base.Param FindSkill(int index)
        {
            if (Skill == null || Skill.Bases == null)
            {
                return null;
            }
            return Skill.Bases.Find(x => x.Index == index);
        }

        /// <summary>
        /// The channel whose money range holds the coin (1 when the table is missing).
        /// </summary>
        public ChannelTable.Base.Param FindChannel(long coin)
        {
            if (Channel == null || Channel.Bases == null || Channel.Bases.Count == 0)
            {
                return null;
            }
            foreach (ChannelTable.Base.Param p in Channel.Bases)
            {
                if (coin >= p.LimitMoneyMin && coin <= p.LimitMoneyMax)
                {
                    return p;
                }
            }
            return Channel.Bases[0];
        }

        /// <summary>
        /// The first reward box of the channel: the box a won match gives.
        /// </summary>
        public int WinBoxId(int channel)
        {
            if (RewardBox == null || RewardBox.Bases == null)
            {
                return 0;
            }
            RewardBoxTable.Base.Param p = RewardBox.Bases.Find(x => x.Channel == channel);
            return p != null ? p.Index : 0;
        }
    }
}
