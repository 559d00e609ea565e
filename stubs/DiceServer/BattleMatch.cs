// Stand-in for the game's battle server: one match. The human seat is the client; the other seats
// are played by the server with plain choices. The match runs on its own thread in the
// protocol's order: loading end, ordering cards, then turns (begin turn,
// mana, ask dice, dice number, before-move chance card, ask move, the carriage move, kills,
// combines, goals, mines, springs, chance boxes, after-move chance card, dice end, end turn),
// skills, item cards, the keep-card question, relayed emotes, and the end of the match.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using DiceClient;

namespace DiceServer
{
    public class BattleEvent
    {
        public enum Kind
        {
            Authed,
            Message,
            Closed,
        }

        public Kind What;
        public BattleLink Link;
        public eNetMessageID Id;
        public byte[] Body;

        public static BattleEvent Authed(BattleLink link)
        {
            return new BattleEvent { What = Kind.Authed, Link = link };
        }

        public static BattleEvent Message(BattleLink link, eNetMessageID id, byte[] body)
        {
            return new BattleEvent { What = Kind.Message, Link = link, Id = id, Body = body };
        }

        public static BattleEvent Closed(BattleLink link)
        {
            return new BattleEvent { What = Kind.Closed, Link = link };
        }
    }

    internal class BattleSeat
    {
        public sbyte Slot;
        public RoomPlayer Info;
        public bool Human;
        public bool[] Complete = new bool[BattleMatch.PawnCount];
        public int Score;
        public float Mana;
        public long ChangeCoin;
        public bool[] Keep = new bool[3];
        public List<int> Items = new List<int>();
        public bool GotItems;
        public int PendingBeforeCard = -1;
        public int OrderingCard = -1;
        public int ForcedDice;
        public int CompleteCount
        {
            get
            {
                int n = 0;
                for (int i = 0; i < Complete.Length; i++)
                {
                    if (Complete[i])
                    {
                        n++;
                    }
                }
                return n;
            }
        }
    }

    internal class BattleCarriage
    {
        public sbyte Index;
        public sbyte Slot;
        /// <summary>
        /// Pawn indices of the owner; the first is the carriage's origin main pawn.
        /// </summary>
        public List<int> Pawns = new List<int>();
        public int Node;
        public int Choose;
    }

    /// <summary>
    /// Unwinds the match thread once the end-game message is sent.
    /// </summary>
    internal class MatchOver : Exception
    {
    }

    public class BattleMatch
    {
        public const int PawnCount = 3;            // the client's Constants.MAX_PAWN_COUNT
        public const int MaxRounds = 30;           // the client's Constants.MAX_GAME_TURN
        public const int MaxRollsPerTurn = 3;
        public const float MaxMana = 10f;
        public const ushort ErrUidDiffer = 12;     // eNetErrorCode.ERR_BS_UID_DIFFER
        public const ushort ErrMatchOver = 14;     // eNetErrorCode.ERR_WS_USER_WB_AUTO_R
        public const ushort ErrNeedReEnter = 26;   // eNetErrorCode.ERR_BS_NEED_RE_ENTER_ROOM
        public const int KeepEvadeSlot = 1;        // eKeepCard.Evade
        public const int EvadeCardId = 19;         // the card Player.AskUseKeepBuf shows

        // How long the server waits for the client before it plays the human seat itself.
        // (The client plays for itself after its own timers: 50 s to roll, 20 s to act.)
        public int AuthWaitMs = 60000;
        public int LoadingWaitMs = 180000;
        public int OrderingWaitMs = 60000;
        public int DiceWaitMs = 180000;
        public int ActionWaitMs = 150000;
        public int RejoinWaitMs = 300000;

        private readonly BattleServer server;
        private readonly BattleTables tables;
        private readonly System.Random random;
        private readonly BlockingCollection<BattleEvent> inbox = new BlockingCollection<BattleEvent>();
        private readonly List<BattleSeat> seats = new List<BattleSeat>();
        private readonly List<BattleCarriage> carriages = new List<BattleCarriage>();
        private readonly HashSet<int> mines = new HashSet<int>();
        private readonly HashSet<int> springs = new HashSet<int>();
        private readonly Dictionary<int, int> chanceBoxes = new Dictionary<int, int>();
        private readonly sbyte mode;
        private readonly int channel;
        private readonly int mapId;
        private Thread thread;
        private volatile bool ended;
        private volatile bool aborted;

        private BattleLink humanLink;
        private bool humanReady;
        private bool everConnected;
        private bool pendingRejoin;

        private int nextCarriageIndex;
        private long pot;                          // paid in during the match (kills, cards)
        private long ante;
        private int round;
        private sbyte firstSlot;
        private sbyte currentSlot;
        private int leadCard;
        private int askKeepIndex;

        // Turn state that skills and item cards change while the server waits for the client.
        private bool extraRoll;

        public int Key { get; private set; }
        public int HumanUid { get; private set; }

        public bool Ended
        {
            get { return ended; }
        }

        internal BattleMatch(BattleServer server, int key, RoomPlayer human, sbyte mode, sbyte playerNum, sbyte channelGold, int seed)
        {
            this.server = server;
            this.tables = server.Tables ?? new BattleTables();
            this.random = new System.Random(seed);
            this.mode = mode;
            Key = key;
            HumanUid = human.uID;

            int count = playerNum;
            if (count < 2)
            {
                count = 2;
            }
            if (count > 3)
            {
                count = 3;   // sOnEndGame.changeMoneys holds three seats
            }

            ChannelTable.Base.Param channelParam = tables.FindChannel(human.coin);
            channel = channelParam != null ? channelParam.ChannelIndex : 1;
            mapId = PickMap(channelParam);

            long betting = human.bettingMoney;
            if (betting <= 0 && channelParam != null)
            {
                betting = channelParam.SingleBetting;
            }

            for (int i = 0; i < count; i++)
            {
                BattleSeat seat = new BattleSeat();
                seat.Slot = (sbyte)i;
                seat.Human = i == 0;
                seat.Info = i == 0 ? CopyPlayer(human, human.name, human.uID, 0, betting) : CopyPlayer(human, "Bot" + i, -i, (sbyte)i, betting);
                seats.Add(seat);
                ante += betting;
            }
            leadCard = random.Next(count);
        }

        private int PickMap(ChannelTable.Base.Param channelParam)
        {
            ChannelTable table = tables.Channel;
            int wanted = channelParam != null && channelParam.MapIndex > 0 ? channelParam.MapIndex : 1;
            if (table == null || table.Maps == null || table.Maps.Count == 0)
            {
                return wanted;
            }
            if (table.Maps.Exists(x => x.Index == wanted))
            {
                return wanted;
            }
            return table.Maps[0].Index;
        }

        private static RoomPlayer CopyPlayer(RoomPlayer from, string name, int uid, sbyte slot, long betting)
        {
            RoomPlayer p = new RoomPlayer();
            p.uID = uid;
            p.name = name ?? string.Empty;
            p.level = from.level;
            p.coin = from.coin;
            p.slot = slot;
            p.pawnInfos = new sPawnInfo[4];
            for (int i = 0; i < 4; i++)
            {
                if (from.pawnInfos != null && i < from.pawnInfos.Length)
                {
                    p.pawnInfos[i] = from.pawnInfos[i];
                }
                else
                {
                    p.pawnInfos[i].id = -1;
                }
            }
            p.diceInfo = from.diceInfo;
            p.footholdInfo = from.footholdInfo;
            p.bettingMoney = betting;
            p.bluevipInfo = slot == 0 ? from.bluevipInfo : new sBlueVipInfo();
            return p;
        }

        #region thread and events

        internal void Start()
        {
            thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Name = "BattleMatch." + Key;
            thread.Start();
        }

        internal void Post(BattleEvent ev)
        {
            try
            {
                inbox.Add(ev);
            }
            catch (InvalidOperationException)
            {
            }
        }

        internal void Abort()
        {
            aborted = true;
            ended = true;
            BattleLink link = humanLink;
            if (link != null)
            {
                link.Close();
            }
        }

        private void Run()
        {
            try
            {
                Play();
            }
            catch (MatchOver)
            {
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("BattleServer: match " + Key + " stopped: " + e);
                if (!ended)
                {
                    ended = true;
                    server.OnMatchEnded(this, false, 0, 0, 0);
                }
            }
            ended = true;
            server.Forget(this);
            // The link stays open: the client leaves the battle server itself after the result.
        }

        private void Send(BattleMessage message)
        {
            BattleLink link = humanLink;
            if (link != null && humanReady)
            {
                link.Send(message);
            }
        }

        /// <summary>
        /// Handles what may come at any time; returns the client's message when it is one the
        /// turn flow may be waiting for.
        /// </summary>
        private BattleEvent Handle(BattleEvent ev)
        {
            switch (ev.What)
            {
                case BattleEvent.Kind.Authed:
                    OnAuthed(ev.Link);
                    return null;

                case BattleEvent.Kind.Closed:
                    if (ev.Link == humanLink)
                    {
                        humanLink = null;
                        humanReady = false;
                    }
                    return null;
            }

            if (ev.Link != humanLink)
            {
                return null;
            }

            switch (ev.Id)
            {
                case eNetMessageID.MSG_BS_RE_ENTER_ROOM:
                    pendingRejoin = true;
                    return null;

                case eNetMessageID.MSG_BS_SPEECH:
                case eNetMessageID.MSG_BS_USING_SKILL:
                    Relay(ev);
                    return null;

                case eNetMessageID.MSG_BS_USE_SKILL:
                    if (humanReady)
                    {
                        UseSkill(seats[0], Helper.PtrToStructure<sReqUseSkill>(ev.Body));
                    }
                    return null;

                case eNetMessageID.MSG_BS_USE_ITEMCARD:
                    if (humanReady)
                    {
                        UseItemCard(seats[0], Helper.PtrToStructure<sReqUseItemCard>(ev.Body));
                    }
                    return null;

                case eNetMessageID.MSG_BS_DISCARD_ITEMCARD:
                    if (humanReady)
                    {
                        DiscardItemCard(seats[0], Helper.PtrToStructure<sReqDiscardItemCard>(ev.Body));
                    }
                    return null;
            }
            return humanReady ? ev : null;
        }

        private void OnAuthed(BattleLink link)
        {
            if (!everConnected)
            {
                everConnected = true;
                humanLink = link;
                humanReady = true;
                link.Send(new BattleMessage(eNetMessageID.MSG_BS_AUTH).U16(0).I32(ServerDate()));
                SendStartGame();
                return;
            }

            // A client that comes back while its match runs: it asks for the snapshot (1501) and
            // gets it at the next turn boundary.
            BattleLink old = humanLink;
            if (old != null && old != link)
            {
                old.Close();
            }
            humanLink = link;
            humanReady = false;
            pendingRejoin = false;
            link.Send(new BattleMessage(eNetMessageID.MSG_BS_AUTH).U16(ErrNeedReEnter));
        }

        private static int ServerDate()
        {
            return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>
        /// Waits for one of the client's messages; null when the client is away or too slow, and
        /// then the server plays the human seat itself.
        /// </summary>
        private BattleEvent WaitFor(int timeoutMs, params eNetMessageID[] ids)
        {
            // A message the client sent ahead of the question (it may pick its move while the
            // dice still roll) is kept for the rest of the roll.
            for (int i = 0; i < early.Count; i++)
            {
                if (Array.IndexOf(ids, early[i].Id) >= 0)
                {
                    BattleEvent kept = early[i];
                    early.RemoveAt(i);
                    return kept;
                }
            }
            DateTime deadline = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (true)
            {
                CheckAborted();
                if (humanLink == null || !humanReady)
                {
                    return null;
                }
                int left = (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
                if (left <= 0)
                {
                    return null;
                }
                BattleEvent ev;
                if (!inbox.TryTake(out ev, Math.Min(left, 500)))
                {
                    continue;
                }
                BattleEvent m = Handle(ev);
                if (m != null && Array.IndexOf(ids, m.Id) >= 0)
                {
                    return m;
                }
                if (m != null && early.Count < 8)
                {
                    early.Add(m);
                }
            }
        }

        private readonly List<BattleEvent> early = new List<BattleEvent>();

        private void Pump()
        {
            BattleEvent ev;
            while (inbox.TryTake(out ev))
            {
                Handle(ev);
            }
        }

        private void CheckAborted()
        {
            if (aborted)
            {
                throw new MatchOver();
            }
        }

        /// <summary>
        /// Between turns: a client that came back gets the snapshot; a client that is away is
        /// waited for (the match ends when it stays away).
        /// </summary>
        private void Boundary(sbyte nextSlot)
        {
            Pump();
            DateTime deadline = DateTime.UtcNow.AddMilliseconds(RejoinWaitMs);
            while (true)
            {
                CheckAborted();
                if (pendingRejoin && humanLink != null)
                {
                    pendingRejoin = false;
                    currentSlot = nextSlot;
                    SendReEnterRoom();
                    humanReady = true;
                    return;
                }
                if (humanLink != null && humanReady)
                {
                    return;
                }
                int left = (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
                if (left <= 0)
                {
                    // The player left the match: the best of the other seats wins.
                    EndMatch(BestSeat(true));
                }
                BattleEvent ev;
                if (inbox.TryTake(out ev, Math.Min(left, 500)))
                {
                    Handle(ev);
                }
            }
        }

        #endregion

        #region match flow

        private void Play()
        {
            // The client connects with the key the world handed it.
            DateTime deadline = DateTime.UtcNow.AddMilliseconds(AuthWaitMs);
            while (!everConnected)
            {
                CheckAborted();
                int left = (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
                if (left <= 0)
                {
                    // Nobody came: the match is dropped with no result.
                    ended = true;
                    server.OnMatchEnded(this, false, 0, 0, 0);
                    throw new MatchOver();
                }
                BattleEvent ev;
                if (inbox.TryTake(out ev, Math.Min(left, 500)))
                {
                    Handle(ev);
                }
            }

            // Loading end: the client reports it (1513) and the server answers when every seat
            // has loaded (the server's own seats have nothing to load).
            WaitFor(LoadingWaitMs, eNetMessageID.MSG_BS_ON_LOADING_END);
            Send(new BattleMessage(eNetMessageID.MSG_BS_ON_LOADING_END));

            // Ordering cards: the human picks first, then the server's seats take the cards left.
            int count = seats.Count;
            BattleEvent pick = WaitFor(OrderingWaitMs, eNetMessageID.MSG_BS_SELECT_ORDERING_CARD);
            int humanCard = pick != null ? Helper.PtrToStructure<sReqSelectOrderingCard>(pick.Body).cardSlot : -1;
            if (humanCard < 0 || humanCard >= count)
            {
                humanCard = random.Next(count);
            }
            seats[0].OrderingCard = humanCard;
            int nextCard = 0;
            for (int i = 1; i < count; i++)
            {
                while (nextCard == humanCard)
                {
                    nextCard++;
                }
                seats[i].OrderingCard = nextCard++;
            }
            foreach (BattleSeat seat in seats)
            {
                sOnSelectOrderingCard on = new sOnSelectOrderingCard();
                on.playerSlot = seat.Slot;
                on.cardSlot = (sbyte)seat.OrderingCard;
                on.leadCard = seat.OrderingCard == leadCard;
                Send(new BattleMessage(eNetMessageID.MSG_BS_ON_SELECT_ORDERING_CARD).Struct(on));
                if (on.leadCard)
                {
                    firstSlot = seat.Slot;
                }
            }

            // Two chance boxes on the board to start with.
            InstallChanceBox();
            InstallChanceBox();

            round = 1;
            int turnIndex = firstSlot;
            int turnsThisRound = 0;
            while (true)
            {
                BattleSeat seat = seats[turnIndex];
                Boundary(seat.Slot);
                currentSlot = seat.Slot;
                PlayTurn(seat);
                turnIndex = (turnIndex + 1) % count;
                turnsThisRound++;
                if (turnsThisRound >= count)
                {
                    turnsThisRound = 0;
                    round++;
                    if (round > MaxRounds)
                    {
                        // The turn limit: the seat with the most pawns home (then score) wins.
                        EndMatch(BestSeat(false));
                    }
                }
            }
        }

        private void PlayTurn(BattleSeat seat)
        {
            Send(new BattleMessage(eNetMessageID.MSG_BS_ON_BEGIN_TURN).I8(seat.Slot));
            AddMana(seat, 1f);

            if (!seat.GotItems)
            {
                seat.GotItems = true;
                GiveItemCards(seat);
            }

            extraRoll = true;
            int rolls = 0;
            while (extraRoll && rolls < MaxRollsPerTurn)
            {
                extraRoll = false;
                rolls++;
                Roll(seat);
            }

            Send(new BattleMessage(eNetMessageID.MSG_BS_ON_END_TURN).I8(seat.Slot));

            if (chanceBoxes.Count < 2)
            {
                InstallChanceBox();
            }
        }

        /// <summary>
        /// One roll of a turn: dice, the before-move card, the move and what it lands on, the
        /// after-move card, then dice end.
        /// </summary>
        private void Roll(BattleSeat seat)
        {
            early.Clear();
            Send(new BattleMessage(eNetMessageID.MSG_BS_ASK_DICE_NUMBER).I8(seat.Slot));
            int lucky = -1;
            if (seat.Human && humanReady)
            {
                BattleEvent ev = WaitFor(DiceWaitMs, eNetMessageID.MSG_BS_ASK_DICE_NUMBER);
                if (ev != null)
                {
                    lucky = Helper.PtrToStructure<sReqDiceNumber>(ev.Body).luckyNumber;
                }
            }
            else
            {
                lucky = random.Next(6);
            }

            // The gauge band the client stopped on (1..5; 0 is the top band) is where the first
            // die lands half of the time; the second die is free.
            int die0 = random.Next(1, 6);
            int die1 = random.Next(1, 6);
            sbyte luckyHit = -1;
            if (lucky >= 1 && lucky <= 5 && random.Next(2) == 0)
            {
                die0 = lucky;
                luckyHit = (sbyte)lucky;
            }
            if (seat.ForcedDice >= 1 && seat.ForcedDice <= 5)
            {
                die0 = seat.ForcedDice;
            }
            seat.ForcedDice = 0;

            sOnDiceNumber dice = new sOnDiceNumber();
            dice.playerSlot = seat.Slot;
            dice.luckyNumber = seat.Human ? luckyHit : (sbyte)-1;
            dice.diceNumber = new sbyte[] { (sbyte)die0, (sbyte)die1, -2 };
            dice.chanceCardIds = new int[] { -1, -1 };
            Send(new BattleMessage(eNetMessageID.MSG_BS_ON_DICE_NUMBER).Struct(dice));
            if (die0 == die1)
            {
                extraRoll = true;
            }

            // A chance card kept for "before the move".
            if (seat.PendingBeforeCard >= 0)
            {
                int cardId = seat.PendingBeforeCard;
                seat.PendingBeforeCard = -1;
                AskChanceCard(seat, cardId, true);
            }

            // The move: the client proposes it, the server accepts it and sends the carriage
            // move back; the server's seats move their first movable pawn.
            MoveChoice choice = PickMove(seat, die0, die1);
            if (choice != null)
            {
                Send(new BattleMessage(eNetMessageID.MSG_BS_ASK_MOVE_CHARACTER).I8(seat.Slot));
                if (seat.Human && humanReady)
                {
                    BattleEvent ev = WaitFor(ActionWaitMs, eNetMessageID.MSG_BS_ASK_MOVE_CHARACTER);
                    if (ev != null)
                    {
                        sReqMovePawn req = Helper.PtrToStructure<sReqMovePawn>(ev.Body);
                        choice = new MoveChoice { Pawn = req.pawnSlot, Dice = req.diceNumber, Target = req.targetNodeId };
                    }
                    else
                    {
                        // The board may have changed meanwhile (a skill): choose again.
                        choice = PickMove(seat, die0, die1);
                    }
                }
                if (choice != null)
                {
                    MovePawn(seat, choice);
                }
            }

            Send(new BattleMessage(eNetMessageID.MSG_BS_ASK_DICE_END).I8(seat.Slot));
            if (seat.Human && humanReady)
            {
                WaitFor(ActionWaitMs, eNetMessageID.MSG_BS_ASK_DICE_END);
            }
            Send(new BattleMessage(eNetMessageID.MSG_BS_ON_DICE_END).I8(seat.Slot));
        }

        #endregion

        #region moves

        private class MoveChoice
        {
            public int Pawn;
            public int Dice;
            public int Target;
        }

        private BattleCarriage CarriageOf(sbyte slot, int pawn)
        {
            foreach (BattleCarriage c in carriages)
            {
                if (c.Slot == slot && c.Pawns.Contains(pawn))
                {
                    return c;
                }
            }
            return null;
        }

        private BattleCarriage CarriageByIndex(int index)
        {
            return carriages.Find(x => x.Index == index);
        }

        private BattleCarriage CarriageAt(int node, sbyte exceptSlot, bool enemy)
        {
            foreach (BattleCarriage c in carriages)
            {
                if (c.Node == node && (enemy ? c.Slot != exceptSlot : c.Slot == exceptSlot))
                {
                    return c;
                }
            }
            return null;
        }

        /// <summary>
        /// The pawn the client selects first for a seat (Player.SelectNextPawn): the first pawn
        /// that is not home, taken as its carriage's origin main pawn.
        /// </summary>
        private int FirstMovablePawn(BattleSeat seat)
        {
            for (int i = 0; i < PawnCount; i++)
            {
                if (seat.Complete[i])
                {
                    continue;
                }
                BattleCarriage c = CarriageOf(seat.Slot, i);
                return c != null ? c.Pawns[0] : i;
            }
            return -1;
        }

        /// <summary>
        /// The move a seat would make: its first movable pawn, the die and branch that bring it
        /// home, or onto an enemy, or nearest to the goal. Null when it cannot move.
        /// </summary>
        private MoveChoice PickMove(BattleSeat seat, int die0, int die1)
        {
            int pawn = FirstMovablePawn(seat);
            if (pawn < 0)
            {
                return null;
            }
            BattleCarriage c = CarriageOf(seat.Slot, pawn);
            bool onBoard = c != null;
            int cur = onBoard ? c.Node : BattleBoard.Root;
            int choose = onBoard ? c.Choose : 0;

            MoveChoice best = null;
            int bestScore = int.MinValue;
            int[] dice = { die0, die1 };
            for (int d = 0; d < 2; d++)
            {
                int n1, n2;
                BattleBoard.FindNode(dice[d], onBoard, cur, choose, out n1, out n2, null, null);
                int[] targets = { n1, n2 };
                foreach (int t in targets)
                {
                    if (t < 0 || t == cur)
                    {
                        continue;
                    }
                    int score;
                    if (onBoard && t == BattleBoard.Root)
                    {
                        score = 1000;
                    }
                    else
                    {
                        score = 100 - BattleBoard.Remaining(t, BattleBoard.ChooseAfterLanding(t, choose));
                        if (CarriageAt(t, seat.Slot, true) != null)
                        {
                            score += 200;
                        }
                        if (mines.Contains(t))
                        {
                            score -= 300;
                        }
                    }
                    if (score > bestScore)
                    {
                        bestScore = score;
                        best = new MoveChoice { Pawn = pawn, Dice = dice[d], Target = t };
                    }
                }
            }
            return best;
        }

        private void MovePawn(BattleSeat seat, MoveChoice choice)
        {
            BattleCarriage carriage = CarriageOf(seat.Slot, choice.Pawn);
            if (choice.Pawn < 0 || choice.Pawn >= PawnCount || seat.Complete[choice.Pawn])
            {
                return;
            }
            int from = carriage != null ? carriage.Node : BattleBoard.Root;
            if (choice.Target < 0 || choice.Target >= BattleBoard.NodeCount || choice.Target == from)
            {
                // A move of no steps (the client's answer when nothing can move).
                if (carriage != null)
                {
                    Send(new BattleMessage(eNetMessageID.MSG_BS_ON_GA_CARRIAGE_MOVE_DICE).I8(carriage.Index).I8(carriage.Node).I8(0));
                }
                return;
            }
            if (carriage == null && choice.Target == BattleBoard.Root)
            {
                return;
            }

            sOnMovePawn onMove = new sOnMovePawn();
            onMove.playerSlot = seat.Slot;
            onMove.reqMovePawn.pawnSlot = (sbyte)choice.Pawn;
            onMove.reqMovePawn.diceNumber = (sbyte)choice.Dice;
            onMove.reqMovePawn.targetNodeId = (sbyte)choice.Target;
            Send(new BattleMessage(eNetMessageID.MSG_BS_ON_MOVE_CHARACTER).Struct(onMove));

            if (carriage == null)
            {
                carriage = new BattleCarriage();
                carriage.Index = (sbyte)(nextCarriageIndex++ % 120);
                carriage.Slot = seat.Slot;
                carriage.Pawns.Add(choice.Pawn);
                carriage.Node = choice.Target;
                carriage.Choose = BattleBoard.ChooseAfterLanding(choice.Target, 0);
                carriages.Add(carriage);
                Send(new BattleMessage(eNetMessageID.MSG_BS_ON_GA_CARRIAGE_MOVE_DICE_START)
                    .I8(carriage.Index).I8(carriage.Node).I8(choice.Dice).I8(seat.Slot).I8(choice.Pawn));
            }
            else
            {
                carriage.Node = choice.Target;
                carriage.Choose = BattleBoard.ChooseAfterLanding(choice.Target, carriage.Choose);
                Send(new BattleMessage(eNetMessageID.MSG_BS_ON_GA_CARRIAGE_MOVE_DICE)
                    .I8(carriage.Index).I8(carriage.Node).I8(choice.Dice));
            }

            Land(seat, carriage, true);
        }

        /// <summary>
        /// What the node a carriage stopped on gives: the goal, kills, a combine, a mine, a
        /// spring, a chance box.
        /// </summary>
        private void Land(BattleSeat seat, BattleCarriage carriage, bool byDice)
        {
            if (carriage.Node == BattleBoard.Root)
            {
                Goal(seat, carriage);
                return;
            }

            BattleCarriage enemy;
            while ((enemy = CarriageAt(carriage.Node, seat.Slot, true)) != null)
            {
                BattleSeat victim = seats[enemy.Slot];
                if (AskKeepCard(victim, enemy, carriage))
                {
                    break;
                }
                SendScore(seat, 50);
                Send(new BattleMessage(eNetMessageID.MSG_BS_ON_GA_CARRIAGE_DEATH_MOVEAT).I8(enemy.Index).I8(carriage.Index));
                carriages.Remove(enemy);
                seat.Score += 50;
                // The caught seat pays the pot for its carriage.
                PayToPot(victim, Math.Max(1, victim.Info.bettingMoney / 10) * enemy.Pawns.Count);
                AddMana(seat, 1f);
                if (byDice)
                {
                    extraRoll = true;
                }
                if (!seat.Human && random.Next(3) == 0)
                {
                    SendSpeech(seat.Slot, "emotion_" + (1 + random.Next(5)));
                }
            }

            BattleCarriage own = carriages.Find(x => x != carriage && x.Slot == seat.Slot && x.Node == carriage.Node);
            if (own != null)
            {
                Send(new BattleMessage(eNetMessageID.MSG_BS_ON_GA_CARRIAGE_COMBINE).I8(carriage.Index).I8(own.Index));
                carriage.Pawns.AddRange(own.Pawns);
                carriages.Remove(own);
            }

            if (mines.Contains(carriage.Node))
            {
                mines.Remove(carriage.Node);
                Send(new BattleMessage(eNetMessageID.MSG_BS_ON_GA_CARRIAGE_DEATH_MINE).I8(carriage.Index));
                Send(new BattleMessage(eNetMessageID.MSG_BS_ON_GA_MINE_INSTALL).I8(carriage.Node).Bool(false));
                carriages.Remove(carriage);
                return;
            }

            if (springs.Contains(carriage.Node))
            {
                int to = BattleBoard.Walk(carriage.Node, carriage.Choose, 2);
                springs.Remove(carriage.Node);
                Send(new BattleMessage(eNetMessageID.MSG_BS_ON_GA_SPRING_INSTALL).I8(carriage.Node).Bool(false));
                carriage.Node = to;
                carriage.Choose = BattleBoard.ChooseAfterLanding(to, carriage.Choose);
                Send(new BattleMessage(eNetMessageID.MSG_BS_ON_GA_CARRIAGE_MOVE_SPRING).I8(carriage.Index).I8(to));
                Land(seat, carriage, false);
                return;
            }

            int cardId;
            if (chanceBoxes.TryGetValue(carriage.Node, out cardId))
            {
                chanceBoxes.Remove(carriage.Node);
                Send(new BattleMessage(eNetMessageID.MSG_BS_ON_GA_CHANCECARD_INSTALL).I8(carriage.Node).Bool(false).I32(cardId));
                TakeChanceCard(seat, cardId);
            }
        }

        private void Goal(BattleSeat seat, BattleCarriage carriage)
        {
            int points = 100 * carriage.Pawns.Count;
            SendScore(seat, points);
            seat.Score += points;
            Send(new BattleMessage(eNetMessageID.MSG_BS_ON_GA_CARRIAGE_GOAL).I8(carriage.Index));
            foreach (int p in carriage.Pawns)
            {
                seat.Complete[p] = true;
            }
            carriages.Remove(carriage);
            if (seat.CompleteCount >= Math.Min(PawnCount, server.PawnsHomeToWin))
            {
                EndMatch(seat);
            }
        }

        #endregion

        #region chance cards, keep cards, money, mana

        private void InstallChanceBox()
        {
            if (tables.ChanceCard == null || tables.ChanceCard.Bases == null || tables.ChanceCard.Bases.Count == 0)
            {
                return;
            }
            List<int> free = new List<int>();
            for (int n = 1; n < BattleBoard.NodeCount; n++)
            {
                if (BattleBoard.IsPlainNode(n) && !chanceBoxes.ContainsKey(n) && !mines.Contains(n) && !springs.Contains(n) && CarriageAtAny(n) == null)
                {
                    free.Add(n);
                }
            }
            if (free.Count == 0)
            {
                return;
            }
            int node = free[random.Next(free.Count)];
            int cardId = DrawChanceCard();
            chanceBoxes[node] = cardId;
            Send(new BattleMessage(eNetMessageID.MSG_BS_ON_GA_CHANCECARD_INSTALL).I8(node).Bool(true).I32(cardId));
        }

        private BattleCarriage CarriageAtAny(int node)
        {
            return carriages.Find(x => x.Node == node);
        }

        private int DrawChanceCard()
        {
            List<ChanceCardTable.Base.Param> cards = tables.ChanceCard.Bases;
            int total = 0;
            foreach (ChanceCardTable.Base.Param c in cards)
            {
                total += Math.Max(1, c.Probability);
            }
            int pick = random.Next(total);
            foreach (ChanceCardTable.Base.Param c in cards)
            {
                pick -= Math.Max(1, c.Probability);
                if (pick < 0)
                {
                    return c.ID;
                }
            }
            return cards[0].ID;
        }

        /// <summary>
        /// A chance box picked up: an after-move card is played now, a before-move card on the
        /// seat's next roll, a keeping card becomes a keep card.
        /// </summary>
        private void TakeChanceCard(BattleSeat seat, int cardId)
        {
            ChanceCardTable.Base.Param card = tables.FindChanceCard(cardId);
            if (card == null)
            {
                return;
            }
            if (card.Condition == (int)eCondition.Keeping)
            {
                seat.Keep[KeepEvadeSlot] = true;
                Send(new BattleMessage(eNetMessageID.MSG_BS_ON_GA_PLAYER_SET_KEEPBUF).I8(seat.Slot).I8(KeepEvadeSlot).Bool(true));
            }
            else if (card.Condition == (int)eCondition.BeforeMove)
            {
                seat.PendingBeforeCard = cardId;
            }
            else
            {
                AskChanceCard(seat, cardId, false);
            }
        }

        private void AskChanceCard(BattleSeat seat, int cardId, bool before)
        {
            ChanceCardTable.Base.Param card = tables.FindChanceCard(cardId);
            if (card == null)
            {
                return;
            }
            sAskUseChanceCard ask = new sAskUseChanceCard();
            ask.playerSlot = seat.Slot;
            ask.chanceCardID = cardId;
            Send(new BattleMessage(before ? eNetMessageID.MSG_BS_ASK_USE_B_CHANCE_CARD : eNetMessageID.MSG_BS_ASK_USE_A_CHANCE_CARD).Struct(ask));

            sReqUseChanceCard req = new sReqUseChanceCard();
            req.chanceCardId = cardId;
            req.targetPlayerSlot = seat.Slot;
            req.targetCarriageIndex = -1;
            req.targetNodeId = -1;
            req.myCarriageIndex = -1;
            if (seat.Human && humanReady)
            {
                // The client answers with 1550 or 1570 (it sends 1550 for some after-move cards).
                BattleEvent ev = WaitFor(ActionWaitMs, eNetMessageID.MSG_BS_ASK_USE_B_CHANCE_CARD, eNetMessageID.MSG_BS_ASK_USE_A_CHANCE_CARD);
                if (ev != null)
                {
                    req = Helper.PtrToStructure<sReqUseChanceCard>(ev.Body);
                    req.chanceCardId = cardId;
                }
            }

            ApplyAction(seat, card.Action, card.Value, req.targetNodeId, true);

            sOnUseChanceCard on = new sOnUseChanceCard();
            on.playerSlot = seat.Slot;
            on.reqUseChanceCard = req;
            Send(new BattleMessage(before ? eNetMessageID.MSG_BS_ON_USE_B_CHANCE_CARD : eNetMessageID.MSG_BS_ON_USE_A_CHANCE_CARD).Struct(on));
        }

        /// <summary>
        /// The effect of a chance or item card action (eAction); the ones the stand-in does not
        /// play have no effect.
        /// </summary>
        private void ApplyAction(BattleSeat seat, int action, int value, int targetNode, bool chance)
        {
            switch ((eAction)action)
            {
                case eAction.PayRepairMoney:
                    PayToPot(seat, value);
                    break;
                case eAction.TakeRepairMoney:
                case eAction.BonusMoney:
                    PayFromPot(seat, value);
                    break;
                case eAction.ManaCharge:
                    AddMana(seat, value);
                    break;
                case eAction.BigWin:
                    Send(new BattleMessage(eNetMessageID.MSG_BS_ON_GA_PLAYER_SET_BIGWIN).I8(seat.Slot).F32(value));
                    break;
                case eAction.SkillCoolTimeReset:
                    Send(new BattleMessage(eNetMessageID.MSG_BS_ON_GA_PLAYER_INIT_SKILL_COOL_TIME).I8(seat.Slot));
                    break;
                case eAction.InstallMine:
                case eAction.InstallSpring:
                    {
                        // Any empty node but the start takes it, as the client offers them
                        // (Board.ShowInstallNode); the server's own seats pick a plain one.
                        int node = targetNode;
                        if (node <= 0 || node >= BattleBoard.NodeCount || mines.Contains(node) || springs.Contains(node) || CarriageAtAny(node) != null || chanceBoxes.ContainsKey(node))
                        {
                            node = FreeNode();
                        }
                        if (node < 0)
                        {
                            break;
                        }
                        if ((eAction)action == eAction.InstallMine)
                        {
                            mines.Add(node);
                            Send(new BattleMessage(eNetMessageID.MSG_BS_ON_GA_MINE_INSTALL).I8(node).Bool(true));
                        }
                        else
                        {
                            springs.Add(node);
                            Send(new BattleMessage(eNetMessageID.MSG_BS_ON_GA_SPRING_INSTALL).I8(node).Bool(true));
                        }
                    }
                    break;
                case eAction.Demining:
                    {
                        int node = targetNode;
                        if (!mines.Contains(node) && !springs.Contains(node))
                        {
                            node = -1;
                            foreach (int n in mines)
                            {
                                node = n;
                                break;
                            }
                            if (node < 0)
                            {
                                foreach (int n in springs)
                                {
                                    node = n;
                                    break;
                                }
                            }
                        }
                        if (node < 0)
                        {
                            break;
                        }
                        if (mines.Remove(node))
                        {
                            Send(new BattleMessage(eNetMessageID.MSG_BS_ON_GA_MINE_INSTALL).I8(node).Bool(false));
                        }
                        else if (springs.Remove(node))
                        {
                            Send(new BattleMessage(eNetMessageID.MSG_BS_ON_GA_SPRING_INSTALL).I8(node).Bool(false));
                        }
                    }
                    break;
                case eAction.DiceControl:
                    seat.ForcedDice = value;
                    break;
                case eAction.ExtraDice:
                    extraRoll = true;
                    break;
            }
        }

        private int FreeNode()
        {
            List<int> free = new List<int>();
            for (int n = 1; n < BattleBoard.NodeCount; n++)
            {
                if (BattleBoard.IsPlainNode(n) && !mines.Contains(n) && !springs.Contains(n) && !chanceBoxes.ContainsKey(n) && CarriageAtAny(n) == null)
                {
                    free.Add(n);
                }
            }
            return free.Count > 0 ? free[random.Next(free.Count)] : -1;
        }

        /// <summary>
        /// The keep-card question before a carriage of the human seat is caught: true when the
        /// player used the evade card (the carriage stays).
        /// </summary>
        private bool AskKeepCard(BattleSeat victim, BattleCarriage target, BattleCarriage attacker)
        {
            if (!victim.Human || !humanReady || !victim.Keep[KeepEvadeSlot] || tables.FindChanceCard(EvadeCardId) == null)
            {
                return false;
            }
            askKeepIndex++;
            sAskUseKeepBufSlot ask = new sAskUseKeepBufSlot();
            ask.askUseKeepBufSlot = new sbyte[] { -1, -1, -1 };
            ask.askUseKeepBufSlot[victim.Slot] = KeepEvadeSlot;
            ask.askUseKeepBufIndex = askKeepIndex;
            ask.gaActionUnuseCount = 0;
            Send(new BattleMessage(eNetMessageID.MSG_BS_ASK_USE_KEEPBUFSLOT).Struct(ask)
                .U16((ushort)eNetMessageID.MSG_BS_ON_GA_CARRIAGE_DEATH_MOVEAT).I8(target.Index).I8(attacker.Index));

            BattleEvent ev = WaitFor(ActionWaitMs, eNetMessageID.MSG_BS_USE_KEEPBUFSLOT);
            if (ev == null)
            {
                return false;
            }
            sReqUseKeepBufSlot req = Helper.PtrToStructure<sReqUseKeepBufSlot>(ev.Body);
            if (req.keepBufSlot != KeepEvadeSlot)
            {
                return false;
            }
            victim.Keep[KeepEvadeSlot] = false;
            sOnUseKeepBufSlot on = new sOnUseKeepBufSlot();
            on.playerSlot = victim.Slot;
            on.reqUseKeepBufSlot = req;
            Send(new BattleMessage(eNetMessageID.MSG_BS_ON_USE_KEEPBUFSLOT).Struct(on));
            Send(new BattleMessage(eNetMessageID.MSG_BS_ON_GA_PLAYER_SET_KEEPBUF).I8(victim.Slot).I8(KeepEvadeSlot).Bool(false));
            return true;
        }

        private void PayToPot(BattleSeat seat, long money)
        {
            if (money <= 0)
            {
                return;
            }
            seat.ChangeCoin -= money;
            pot += money;
            Send(new BattleMessage(eNetMessageID.MSG_BS_ON_GA_PLAYER_REPAIR_MONEY).I8(seat.Slot).I32((int)money));
        }

        private void PayFromPot(BattleSeat seat, long money)
        {
            money = Math.Min(money, pot);
            if (money <= 0)
            {
                return;
            }
            seat.ChangeCoin += money;
            pot -= money;
            Send(new BattleMessage(eNetMessageID.MSG_BS_ON_GA_PLAYER_BONUS_MONEY).I8(seat.Slot).I32((int)money));
        }

        private void AddMana(BattleSeat seat, float mana)
        {
            float before = seat.Mana;
            seat.Mana = Math.Max(0f, Math.Min(MaxMana, seat.Mana + mana));
            float delta = seat.Mana - before;
            if (delta != 0f)
            {
                Send(new BattleMessage(eNetMessageID.MSG_BS_ON_GA_PLAYER_MANA).I8(seat.Slot).F32(delta));
            }
        }

        private void SendScore(BattleSeat seat, int points)
        {
            Send(new BattleMessage(eNetMessageID.MSG_BS_ON_GA_PLAYER_GAMEPOINT).I8(seat.Slot).I32(points));
        }

        private void SendSpeech(sbyte slot, string msg)
        {
            sOnClientRelay on = new sOnClientRelay();
            on.playerSlot = slot;
            on.reqClientRelay.pawnIndex = 0;
            on.reqClientRelay.msg = msg;
            Send(new BattleMessage(eNetMessageID.MSG_BS_SPEECH).Struct(on));
        }

        /// <summary>
        /// Emotes (1801) and the skill hint (1802) go back to every client, the sender included.
        /// </summary>
        private void Relay(BattleEvent ev)
        {
            sReqClientRelay req = Helper.PtrToStructure<sReqClientRelay>(ev.Body);
            sOnClientRelay on = new sOnClientRelay();
            on.playerSlot = seats[0].Slot;
            on.reqClientRelay = req;
            if (on.reqClientRelay.msg == null)
            {
                on.reqClientRelay.msg = string.Empty;
            }
            Send(new BattleMessage(ev.Id).Struct(on));
            if (ev.Id == eNetMessageID.MSG_BS_SPEECH && seats.Count > 1 && random.Next(3) == 0)
            {
                // A server seat answers now and then.
                SendSpeech(seats[1 + random.Next(seats.Count - 1)].Slot, "emotion_" + (1 + random.Next(5)));
            }
        }

        #endregion

        #region skills and item cards

        private void UseSkill(BattleSeat seat, sReqUseSkill req)
        {
            SkillTable.Base.Param skill = tables.FindSkill(req.skillIndex);
            sOnUseSkill on = new sOnUseSkill();
            on.playerSlot = seat.Slot;
            on.reqUseSkill = req;
            Send(new BattleMessage(eNetMessageID.MSG_BS_ON_USE_SKILL).Struct(on));
            if (skill == null)
            {
                return;
            }
            if (skill.CostMana > 0)
            {
                AddMana(seat, -skill.CostMana);
            }

            BattleCarriage mine = CarriageOf(seat.Slot, req.pawnSlot);
            switch ((eSkillType)skill.SkillType)
            {
                case eSkillType.MoveForward:
                    if (mine != null)
                    {
                        int to = BattleBoard.Walk(mine.Node, mine.Choose, Math.Max(1, skill.Value));
                        mine.Node = to;
                        mine.Choose = BattleBoard.ChooseAfterLanding(to, mine.Choose);
                        Send(new BattleMessage(eNetMessageID.MSG_BS_ON_GA_CARRIAGE_MOVE_SKILL)
                            .I8(req.pawnSlot).I8(mine.Index).I8(to).I32(req.skillIndex));
                        Land(seat, mine, false);
                    }
                    break;
                case eSkillType.OneMoreRoll:
                    extraRoll = true;
                    break;
                case eSkillType.RefillMana:
                    AddMana(seat, MaxMana);
                    break;
                case eSkillType.RangedAttack:
                    {
                        BattleCarriage target = req.targetPlayerSlot >= 0 ? CarriageOf(req.targetPlayerSlot, req.targetPawnSlot) : null;
                        if (target != null && mine != null && target.Slot != seat.Slot)
                        {
                            Send(new BattleMessage(eNetMessageID.MSG_BS_ON_GA_CARRIAGE_DEATH_SKILL)
                                .I8(target.Index).I8(mine.Index).I32(req.skillIndex));
                            carriages.Remove(target);
                            seat.Score += 50;
                        }
                    }
                    break;
            }
        }

        private void GiveItemCards(BattleSeat seat)
        {
            if (tables.ItemCard == null || tables.ItemCard.Bases == null || tables.ItemCard.Bases.Count == 0)
            {
                return;
            }
            int[] ids = new int[2];
            for (int i = 0; i < 2; i++)
            {
                ids[i] = tables.ItemCard.Bases[random.Next(tables.ItemCard.Bases.Count)].ID;
                seat.Items.Add(ids[i]);
            }
            sOnGAPlayerAddItemCard on = new sOnGAPlayerAddItemCard();
            on.playerSlot = seat.Slot;
            on.itemCards = ids;
            Send(new BattleMessage(eNetMessageID.MSG_BS_ON_GA_PLAYER_ADD_ITEMCARD).Struct(on));
        }

        private void UseItemCard(BattleSeat seat, sReqUseItemCard req)
        {
            seat.Items.Remove(req.itemCardId);
            ItemCardTable.Base.Param card = tables.FindItemCard(req.itemCardId);
            if (card != null)
            {
                ApplyAction(seat, card.Action, card.Value, req.target, false);
            }
            sOnUseItemCard on = new sOnUseItemCard();
            on.playerSlot = seat.Slot;
            on.reqUseItemCard = req;
            Send(new BattleMessage(eNetMessageID.MSG_BS_ON_USE_ITEMCARD).Struct(on));
        }

        private void DiscardItemCard(BattleSeat seat, sReqDiscardItemCard req)
        {
            seat.Items.Remove(req.itemCardId);
            sOnDiscardItemCard on = new sOnDiscardItemCard();
            on.playerSlot = seat.Slot;
            on.reqDiscardItemCard = req;
            Send(new BattleMessage(eNetMessageID.MSG_BS_ON_DISCARD_ITEMCARD).Struct(on));
        }

        #endregion

        #region start, snapshot, end

        private void SendStartGame()
        {
            int size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(RoomPlayer));
            BattleMessage m = new BattleMessage(eNetMessageID.MSG_BS_ON_START_GAME).I32(mapId).U8(seats.Count).U16(size);
            foreach (BattleSeat seat in seats)
            {
                m.Struct(seat.Info);
            }
            humanLink.Send(m);
        }

        /// <summary>
        /// The 1501 reply: the whole match as the client's ResReEnterRoom reads it.
        /// </summary>
        private void SendReEnterRoom()
        {
            BattleMessage m = new BattleMessage(eNetMessageID.MSG_BS_RE_ENTER_ROOM).U16(0);

            sBattleInfo info = new sBattleInfo();
            info.length = (ushort)System.Runtime.InteropServices.Marshal.SizeOf(typeof(sBattleInfo));
            info.roomInfoHeader.battleId = Key;
            info.roomInfoHeader.channel = (byte)channel;
            info.roomInfoHeader.mode = (byte)mode;
            info.roomInfoHeader.playerNum = (byte)seats.Count;
            info.roomInfoHeader.mapId = mapId;
            info.firstPlayerSlot = firstSlot;
            info.currentPlayerSlot = currentSlot;
            info.ante = ante;
            info.gameTurn = (short)round;
            info.onDiceNumber.playerSlot = -1;
            info.onDiceNumber.luckyNumber = -1;
            info.onDiceNumber.diceNumber = new sbyte[] { -2, -2, -2 };
            info.onDiceNumber.chanceCardIds = new int[] { -1, -1 };
            info.succeededAttackPlayerSlot = -1;
            info.succeededAttackPawnSlot = -1;
            m.Struct(info);

            m.U8(carriages.Count);
            foreach (BattleCarriage c in carriages)
            {
                m.U16(3 + 1 + 2 * c.Pawns.Count + 4).I8(c.Index).I8(c.Slot).I8(c.Node).U8(c.Pawns.Count);
                foreach (int p in c.Pawns)
                {
                    m.I8(c.Slot).I8(p);
                }
                m.I8(0).I8(0).I8(0).I8(0);
            }

            m.U8(0);                                   // visions
            m.U8(mines.Count);
            foreach (int n in mines)
            {
                m.I8(n);
            }

            int roomPlayerSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(RoomPlayer));
            m.U8(seats.Count);
            foreach (BattleSeat seat in seats)
            {
                int itemCount = Math.Min(seat.Items.Count, 127);
                int size = roomPlayerSize + 4 + 4 + 8 + 3 + 4 + 6 + 1 + 1 + 4 + 4 + 1 + 4 * itemCount;
                m.U16(size).Struct(seat.Info);
                m.I32(seat.Score).F32(seat.Mana).I64(seat.ChangeCoin);
                for (int i = 0; i < 3; i++)
                {
                    m.Bool(seat.Keep[i]);
                }
                m.F32(0f);
                for (int i = 0; i < 6; i++)
                {
                    m.I8(0);
                }
                m.Bool(true);                          // loading ended
                m.I8(seat.OrderingCard);
                for (int i = 0; i < 4; i++)
                {
                    m.U8(i < PawnCount && seat.Complete[i] ? 1 : 0);
                }
                for (int i = 0; i < 4; i++)
                {
                    m.I8(0);                           // skill cool times
                }
                m.I8(itemCount);
                for (int i = 0; i < itemCount; i++)
                {
                    m.I32(seat.Items[i]);
                }
            }

            m.U8(springs.Count);
            foreach (int n in springs)
            {
                m.I8(n);
            }
            m.U8(chanceBoxes.Count);
            foreach (KeyValuePair<int, int> box in chanceBoxes)
            {
                m.I8(box.Key).I32(box.Value);
            }
            m.U8(0);                                   // flypapers

            humanLink.Send(m);
        }

        /// <summary>
        /// The seat in the lead: most pawns home, then score (without the human when it left).
        /// </summary>
        private BattleSeat BestSeat(bool withoutHuman)
        {
            BattleSeat best = null;
            foreach (BattleSeat seat in seats)
            {
                if (withoutHuman && seat.Human)
                {
                    continue;
                }
                if (best == null || seat.CompleteCount > best.CompleteCount ||
                    (seat.CompleteCount == best.CompleteCount && seat.Score > best.Score))
                {
                    best = seat;
                }
            }
            return best;
        }

        /// <summary>
        /// The end of the match: the winner takes the pot; the end-game message carries the
        /// result and the human seat's rewards, settled on the account by the world server first.
        /// </summary>
        private void EndMatch(BattleSeat winner)
        {
            if (ended)
            {
                throw new MatchOver();
            }
            // The winner takes the stakes (the ante) and what the pot gathered during the match.
            winner.ChangeCoin += ante + pot;
            pot = 0;

            long[] changeMoneys = new long[3];
            foreach (BattleSeat seat in seats)
            {
                if (seat.Slot < 3)
                {
                    changeMoneys[seat.Slot] = seat.ChangeCoin - seat.Info.bettingMoney;
                }
            }
            BattleSeat human = seats[0];
            bool win = winner == human;
            long money = changeMoneys[human.Slot];
            int exp = win ? 30 : 10;
            int box = win ? tables.WinBoxId(channel) : 0;

            sbyte boxSlot = server.OnMatchEnded(this, win, money, exp, box);
            ended = true;
            if (pendingRejoin && humanLink != null)
            {
                // A client that asked to come back while the match was being decided.
                humanLink.Send(new BattleMessage(eNetMessageID.MSG_BS_RE_ENTER_ROOM).U16(ErrMatchOver));
            }

            sOnEndGame end = new sOnEndGame();
            end.win = win;
            end.winTeam = winner.Slot;
            end.changeMoneys = changeMoneys;
            end.changeGolds = new long[3];
            end.battleReward.money = money;
            end.battleReward.gold = 0;
            end.battleReward.rewardItemIndexs = new int[5];
            end.battleReward.rewardItemQtys = new int[5];
            end.battleReward.winTimeBoxIndex = box;
            end.battleReward.timeBoxSlot = boxSlot;
            end.battleReward.changeCoinAll = money;
            end.battleReward.goalCnt = (sbyte)human.CompleteCount;
            end.battleReward.missionGoalCnt = (sbyte)human.CompleteCount;
            Send(new BattleMessage(eNetMessageID.MSG_BS_ON_END_GAME).Struct(end));
            throw new MatchOver();
        }

        #endregion
    }
}
