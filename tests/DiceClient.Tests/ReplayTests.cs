using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DiceClient;
using Xunit;

namespace DiceClient.Tests
{
    [Collection("Engine")]
    public class ReplayTests : System.IDisposable
    {
        private readonly DiceServer.Servers servers = DiceServer.Servers.Start();

        public ReplayTests()
        {
            servers.Battle.MatchDelayMs = 200;
            servers.Battle.Seed = 7;
        }

        public void Dispose()
        {
            servers.Stop();
        }

        [Fact]
        public void AMatchIsRecordedAndTheLobbysReplayPlaysItBackWithNoServer()
        {
            ToLobby("replay-alice");
            string data = UnityEngine.Application.persistentDataPath;
            GameRun.Do("call UILobby.OnBtnPlay");
            Assert.True(GameRun.RunUntil(() => GameRun.Scene == "Play" && UnityEngine.Object.FindObjectOfType<PlayScene>() != null, 30f));
            Assert.True(UntilMyRoll(60f));
            GameRun.Do("call UIRollTheDice.OnPress true");
            GameRun.RunUntil(() => false, 0.3f);
            GameRun.Do("call UIRollTheDice.OnPress false");
            Assert.True(GameRun.RunUntil(() => Me.State == Player.eState.EndRoll, 20f));
            GameRun.Do("click UIPlayerInfo1/lUIPawn0/btnPawn");
            GameRun.RunUntil(() => false, 0.5f);
            string target = Regex.Matches(global::Player.Commands.Show(), @"\[node\] (Node\d+): number_").Cast<Match>().Last().Groups[1].Value;
            GameRun.Do("click " + target);
            Assert.True(GameRun.RunUntil(() => Me.ListPawn.Any(p => p.IsOnBoard() && p.GetCurNode().name == target), 20f));
            int uid = MonoSingleton<GameMgr>.Instance.MyInfo.UID;

            // The app starts again on the same device; another account presses replay in the lobby.
            ToLobby("replay-bob", data);
            servers.Stop();
            GameRun.Do("call UILobby.OnBtnReplay");
            Assert.True(GameRun.RunUntil(() => GameRun.Scene == "Play" && UnityEngine.Object.FindObjectOfType<PlayScene>() != null, 30f));
            Assert.True(MonoSingleton<AppMgr>.Instance.ReplayMode);
            Assert.Equal(uid, MonoSingleton<GameMgr>.Instance.MyInfo.UID);
            Assert.True(GameRun.RunUntil(() => Me != null && Me.ListPawn.Any(p => p.IsOnBoard() && p.GetCurNode().name == target), 60f));
        }

        [Fact]
        public void AStampWrittenThenReadBackGivesTheSamePacketAndNoDataStaysNone()
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
            new LocalRePlay.LogStamp(3, LocalRePlay.Type.Server, "20260101093000", "MSG_BS_ON_DICE_NUMBER", new byte[] { 8, 0, 33, 6, 1, 2, 3, 4 }).Write(bw);
            new LocalRePlay.LogStamp(4, LocalRePlay.Type.User, "20260101093001", "Lock", null).Write(bw);
            ms.Position = 0;
            BinaryReader br = new BinaryReader(ms);

            LocalRePlay.LogStamp server = new LocalRePlay.LogStamp(br);
            LocalRePlay.LogStamp user = new LocalRePlay.LogStamp(br);
            Assert.Equal(new object[] { 3, LocalRePlay.Type.Server, "20260101093000", "MSG_BS_ON_DICE_NUMBER" }, new object[] { server.index, server.type, server.dateTime, server.eventID });
            Assert.Equal(new byte[] { 8, 0, 33, 6, 1, 2, 3, 4 }, server.data);
            Assert.Equal("Lock", user.eventID);
            Assert.Null(user.data);
            Assert.Equal(ms.Length, ms.Position);
        }

        private static Player Me
        {
            get { return MonoSingleton<BasePlayScene>.Instance.GetPlayerBySlot(MonoSingleton<GameMgr>.Instance.MySlot); }
        }

        private static void ToLobby(string id, string data = null)
        {
            Assert.True(GameRun.LogIn(id, data));
            GameRun.Do("call LobbyScene.OnClickNextTutorialBtn");
            Assert.True(GameRun.RunUntil(() => UnityEngine.Object.FindObjectOfType<UIInsertNickname>() != null, 5f));
            GameRun.RunUntil(() => false, 2f);
            GameRun.Do("call UIInsertNickname.OnRegister");
            Assert.True(GameRun.RunUntil(() => !MonoSingleton<GameMgr>.Instance.IsTutorial(), 10f));
        }

        /// <summary>Runs until the dice button is up for this seat, picking the first ordering card.</summary>
        private static bool UntilMyRoll(float seconds)
        {
            return GameRun.RunUntil(() =>
            {
                UIPlay ui = UnityEngine.Object.FindObjectOfType<UIPlay>();
                if (ui == null || Me == null)
                {
                    return false;
                }
                if (ui.IsActiveOrderingCards())
                {
                    GameRun.Do("call UIOrderingCards.OnBtnSelectCard1");
                }
                return Me.IsMyTurn && ui.IsActiveUIRollTheDice() && Me.State == Player.eState.None;
            }, seconds);
        }
    }
}
