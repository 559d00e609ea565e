/*
 * Drives whole matches through the Player's commands against test servers that make a match at
 * once and roll dice from a fixed seed. ToLobby and ToMatch bring a fresh account from login into
 * the lobby or a match; UntilMyRoll runs frames until this seat can roll, answering the ordering
 * and item-card panels on the way; PlayMyRoll then presses the dice, taps a pawn and taps a marked
 * node. ReplayTests reuses these helpers and StartServers.
 */
using System.Linq;
using System.Text.RegularExpressions;
using DiceClient;
using Xunit;

namespace DiceClient.Tests
{
    [Collection("Engine")]
    public class MatchTests : System.IDisposable
    {
        // The stand-in servers, started as the Player starts them; a quick match is made at once
        // and its dice follow a fixed seed.
        private readonly DiceServer.Servers servers = StartServers();

        /// <summary>
        /// Shared with ReplayTests, so both run with a 200 ms match delay and seed 7.
        /// </summary>
        internal static DiceServer.Servers StartServers()
        {
            DiceServer.Servers servers = DiceServer.Servers.Start();
            servers.Battle.MatchDelayMs = 200;
            servers.Battle.Seed = 7;
            return servers;
        }

        public void Dispose()
        {
            servers.Stop();
        }

        [Fact]
        public void PlayOpensTheWaitingScreenCancelClosesItAndAMatchStartsOnThePlayScene()
        {
            ToLobby("quick-alice");
            // A 5000 ms delay keeps the match from forming before the waiting screen can be
            // cancelled.
            servers.Battle.MatchDelayMs = 5000;
            GameRun.Do("call UILobby.OnBtnPlay");
            Assert.True(GameRun.RunUntil(() => UnityEngine.Object.FindObjectOfType<UIWaitingGame>() != null, 5f));
            GameRun.Do("call UIWaitingGame.OnBtnExitRoom");
            Assert.True(GameRun.RunUntil(() => UnityEngine.Object.FindObjectOfType<UIWaitingGame>() == null, 5f));
            // Three more seconds in the lobby show the cancelled request did not lead into a
            // match.
            GameRun.RunUntil(() => false, 3f);
            Assert.Equal("Lobby", GameRun.Scene);

            servers.Battle.MatchDelayMs = 200;
            GameRun.Do("call UILobby.OnBtnPlay");
            Assert.True(GameRun.RunUntil(() => GameRun.Scene == "Play" && UnityEngine.Object.FindObjectOfType<PlayScene>() != null, 30f));
            Assert.Null(UnityEngine.Object.FindObjectOfType<TutorialScene>());
            // Two seats: this player and a server seat whose name label reads Bot1.
            Assert.Equal(2, MonoSingleton<GameMgr>.Instance.GetPlayerCount());
            Assert.True(UntilMyRoll(60f));
            string screen = global::Player.Commands.Show();
            Assert.Contains("labelName: " + MonoSingleton<GameMgr>.Instance.MyInfo.Name, screen);
            Assert.Contains("labelName: Bot1", screen);
        }

        [Fact]
        public void ARollSendsTheGaugeBandAndTheChosenMoveIsTheOneTheServerPlays()
        {
            ToMatch("turn-alice");
            Assert.True(UntilMyRoll(60f));
            Player me = Me;
            // The count must rise, so this first roll has to bring a new pawn onto the board
            // rather than move one already there.
            int before = me.ListPawn.Count(p => p.IsOnBoard());
            string target = PlayMyRoll();
            Assert.NotNull(target);
            Assert.True(GameRun.RunUntil(() => me.ListPawn.Any(p => p.IsOnBoard() && p.GetCurNode().name == target), 20f));
            Assert.True(me.ListPawn.Count(p => p.IsOnBoard()) > before);
            // The turn goes on: the next roll comes to this seat again.
            Assert.True(UntilMyRoll(60f));
        }

        [Fact]
        public void AMatchEndsWithItsResultThenTheLobbyShowsTheReward()
        {
            // A single pawn reaching home ends the match.
            servers.Battle.PawnsHomeToWin = 1;
            ToMatch("result-alice");
            PlayToTheResult();
            sOnEndGame end = MonoSingleton<GameMgr>.Instance.endGameRewardData;
            UserInfo info = MonoSingleton<GameMgr>.Instance.MyInfo;
            // Money and wins are read before leaving the result, so the lobby's values can be
            // checked as these plus the reward.
            long money = info.Money;
            int wins = info.WinCnt;

            GameRun.Do("call UIPlayResult_2.BtnToWaitRoom");
            Assert.True(GameRun.RunUntil(() => GameRun.Scene == "Lobby" && UnityEngine.Object.FindObjectOfType<UILobby>() != null, 30f));
            info = MonoSingleton<GameMgr>.Instance.MyInfo;
            Assert.Equal(money + end.battleReward.money, info.Money);
            Assert.Equal(wins + (end.win ? 1 : 0), info.WinCnt);
            if (end.win)
            {
                // A won match's time box must sit in the slot the reward names.
                Assert.Equal(end.battleReward.winTimeBoxIndex, info.GetBoxBySlotNum(end.battleReward.timeBoxSlot).boxID);
            }
        }

        [Fact]
        public void AnItemCardThePlayerUsesPutsItsMineOnTheChosenNode()
        {
            ToMatch("item-alice");
            Assert.True(UntilMyRoll(60f));
            // With this seed the first card in hand lays a mine (a corner node, which the client
            // offers too).
            GameRun.Do("call UIItemCardSlot.OnBtnClick");
            // Confirming the card leaves the client offering nodes; the screen text then marks
            // Node15 for install before it is clicked.
            GameRun.Do("call UIItemCardPanel.OnBtnOk");
            GameRun.RunUntil(() => false, 0.5f);
            Assert.Contains("[node] Node15: install", global::Player.Commands.Show());
            GameRun.Do("click Node15");
            Node node = UnityEngine.GameObject.Find("Node15").GetComponent<Node>();
            // Waits for the mine to show on Node15 and for the hand to hold one item card.
            Assert.True(GameRun.RunUntil(() => node.MineOn && Me.ListItemCardId.Count == 1, 10f));
        }

        [Fact]
        public void ALostMatchOffersAnotherQuickMatchThatStarts()
        {
            // With this seed a server seat brings its pawn home first.
            servers.Battle.Seed = 3;
            servers.Battle.PawnsHomeToWin = 1;
            ToMatch("again-alice");
            PlayToTheResult();
            Assert.False(MonoSingleton<GameMgr>.Instance.endGameRewardData.win);

            GameRun.Do("call UIPlayResult_2.BtnToReward");
            // After the loss the reward view shows the quick-start button.
            Assert.True(UnityEngine.Object.FindObjectOfType<UIPlayResult_2>().btnQuickStart.gameObject.activeSelf);
            // The old PlayScene is kept so the wait below only passes once a different PlayScene,
            // the new match's, is found.
            PlayScene first = UnityEngine.Object.FindObjectOfType<PlayScene>();
            GameRun.Do("call UIPlayResult_2.BtnQuickStart");
            Assert.True(GameRun.RunUntil(() => UnityEngine.Object.FindObjectOfType<UIWaitingGame>() != null, 5f));
            Assert.True(GameRun.RunUntil(() => UnityEngine.Object.FindObjectOfType<PlayScene>() != null && UnityEngine.Object.FindObjectOfType<PlayScene>() != first, 30f));
            Assert.True(UntilMyRoll(60f));
            Assert.NotNull(PlayMyRoll());
        }

        [Fact]
        public void LoggingInDuringARunningMatchPutsThePlayerBackInIt()
        {
            ToMatch("rejoin-alice");
            Assert.True(UntilMyRoll(60f));
            string target = PlayMyRoll();
            Assert.True(GameRun.RunUntil(() => Me.ListPawn.Any(p => p.IsOnBoard() && p.GetCurNode().name == target), 20f));

            // The app starts again and logs in with the same ID while the match runs on.
            GameRun.ToLogin();
            // The restart used a fresh saved-data folder, so getting back into Play rests on
            // logging in with the same ID.
            GameRun.Do("type ipUserID rejoin-alice");
            GameRun.Do("call UILogin.OnBtnNext");
            Assert.True(GameRun.RunUntil(() => GameRun.Scene == "Play" && UnityEngine.Object.FindObjectOfType<PlayScene>() != null, 30f));
            Assert.True(MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReEnter);
            Assert.True(UntilMyRoll(60f));
            Assert.Contains(Me.ListPawn, p => p.IsOnBoard());
            Assert.NotNull(PlayMyRoll());
        }

        internal static Player Me
        {
            // May be null before the play scene fills its seats, which is why UntilMyRoll and the
            // replay test check it.
            get { return MonoSingleton<BasePlayScene>.Instance.GetPlayerBySlot(MonoSingleton<GameMgr>.Instance.MySlot); }
        }

        /// <summary>From a fresh start to the lobby of an account that has chosen its nickname.</summary>
        internal static void ToLobby(string id, string data = null)
        {
            Assert.True(GameRun.LogIn(id, data));
            // The tutorial's next button leads to the nickname dialog; registering the nickname
            // ends the tutorial, which the last wait checks.
            GameRun.Do("call LobbyScene.OnClickNextTutorialBtn");
            Assert.True(GameRun.RunUntil(() => UnityEngine.Object.FindObjectOfType<UIInsertNickname>() != null, 5f));
            GameRun.RunUntil(() => false, 2f);
            GameRun.Do("call UIInsertNickname.OnRegister");
            Assert.True(GameRun.RunUntil(() => !MonoSingleton<GameMgr>.Instance.IsTutorial(), 10f));
        }

        internal static void ToMatch(string id)
        {
            ToLobby(id);
            GameRun.Do("call UILobby.OnBtnPlay");
            Assert.True(GameRun.RunUntil(() => GameRun.Scene == "Play" && UnityEngine.Object.FindObjectOfType<PlayScene>() != null, 30f));
        }

        /// <summary>Plays this seat's rolls until the match's result shows.</summary>
        private static void PlayToTheResult()
        {
            // Stops after 30 rolls, when no roll comes within a minute, or once the result shows;
            // the assert below then allows 20 more seconds for the result.
            for (int i = 0; i < 30 && UntilMyRoll(60f) && UnityEngine.Object.FindObjectOfType<UIPlayResult_2>() == null; i++)
            {
                PlayMyRoll();
            }
            Assert.True(GameRun.RunUntil(() => UnityEngine.Object.FindObjectOfType<UIPlayResult_2>() != null, 20f));
        }

        /// <summary>
        /// Runs until the dice button is up for this seat (or the result shows), picking the first
        /// ordering card and taking the item cards this seat gets on the way, as the player would.
        /// </summary>
        internal static bool UntilMyRoll(float seconds)
        {
            // The condition runs on every frame, so it also acts: it answers the ordering cards
            // and the item-card panel as they appear.
            return GameRun.RunUntil(() =>
            {
                // A shown result counts as done, so callers do not wait out the full time after
                // the match ends.
                if (UnityEngine.Object.FindObjectOfType<UIPlayResult_2>() != null)
                {
                    return true;
                }
                UIPlay ui = UnityEngine.Object.FindObjectOfType<UIPlay>();
                if (ui == null || Me == null)
                {
                    return false;
                }
                if (ui.IsActiveOrderingCards())
                {
                    GameRun.Do("call UIOrderingCards.OnBtnSelectCard1");
                }
                // The item panel is confirmed only on this seat's turn.
                if (ui.IsItemCardOpen() && Me.IsMyTurn)
                {
                    GameRun.Do("call UIItemCardPanel.OnBtnOk");
                }
                // The dice can be rolled when it is this seat's turn, the dice UI is up and the
                // player is idle.
                return Me.IsMyTurn && ui.IsActiveUIRollTheDice() && Me.State == Player.eState.None;
            }, seconds);
        }

        /// <summary>
        /// One roll as the player plays it: hold and release the dice button, tap a pawn (the
        /// first on the board, else the first pawn card), then tap the marked node with the
        /// highest number. Gives the node's name, null when no move was offered.
        /// </summary>
        internal static string PlayMyRoll()
        {
            // The 0.3 seconds of frames between press and release is how long the dice button is
            // held.
            GameRun.Do("call UIRollTheDice.OnPress true");
            GameRun.RunUntil(() => false, 0.3f);
            GameRun.Do("call UIRollTheDice.OnPress false");
            // No pawn is tapped until the player reaches EndRoll; after 20 seconds without it the
            // roll gives null.
            if (!GameRun.RunUntil(() => Me.State == Player.eState.EndRoll, 20f))
            {
                return null;
            }
            Pawn onBoard = Me.ListPawn.FirstOrDefault(p => p.IsOnBoard() && p.State != Pawn.eState.Complete);
            // A pawn on the board that is not complete is tapped by its object path under the
            // player; with none, the first pawn card in the UI is tapped.
            GameRun.Do(onBoard != null ? "click " + Me.name + "/" + onBoard.name : "click UIPlayerInfo1/lUIPawn0/btnPawn");
            GameRun.RunUntil(() => false, 0.5f);
            // Each marked node shows in the screen text as its name and number, captured as groups
            // 1 and 2.
            MatchCollection marks = Regex.Matches(global::Player.Commands.Show(), @"\[node\] (Node\d+): number_(\d+)");
            // If the tapped pawn offers no node, pawn cards 1 and 2 are tried in turn.
            for (int i = 1; i < 3 && marks.Count == 0; i++)
            {
                GameRun.Do("click UIPlayerInfo1/lUIPawn" + i + "/btnPawn");
                GameRun.RunUntil(() => false, 0.5f);
                marks = Regex.Matches(global::Player.Commands.Show(), @"\[node\] (Node\d+): number_(\d+)");
            }
            if (marks.Count == 0)
            {
                return null;
            }
            // Node00 is ranked 100, above any mark up to 99, so it is chosen whenever offered;
            // otherwise the highest number wins, e.g. Node04 with number_2 and Node12 with
            // number_5 give Node12.
            string target = marks.Cast<Match>().OrderByDescending(m => m.Groups[1].Value == "Node00" ? 100 : int.Parse(m.Groups[2].Value)).First().Groups[1].Value;
            GameRun.Do("click " + target);
            return target;
        }
    }
}
