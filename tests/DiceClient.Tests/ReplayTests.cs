/*
 * Records a match against the MatchTests servers and plays it back from the lobby's replay after
 * the servers are stopped, then checks that recorded stamps round-trip through their binary form.
 * The replay test restarts on the first start's saved-data folder, so the recording made there is
 * what the second account replays.
 */
using System.IO;
using System.Linq;
using DiceClient;
using Xunit;

namespace DiceClient.Tests
{
    [Collection("Engine")]
    public class ReplayTests : System.IDisposable
    {
        // The match tests' servers: the match is made at once and its dice follow their seed.
        private readonly DiceServer.Servers servers = MatchTests.StartServers();

        public void Dispose()
        {
            servers.Stop();
        }

        [Fact]
        public void AMatchIsRecordedAndTheLobbysReplayPlaysItBackWithNoServer()
        {
            MatchTests.ToMatch("replay-alice");
            // Kept so the second start uses this folder, where the match is recorded.
            string data = UnityEngine.Application.persistentDataPath;
            Assert.True(MatchTests.UntilMyRoll(60f));
            string target = MatchTests.PlayMyRoll();
            Assert.NotNull(target);
            Assert.True(GameRun.RunUntil(() => MatchTests.Me.ListPawn.Any(p => p.IsOnBoard() && p.GetCurNode().name == target), 20f));
            // The recorded player's UID, which the replay must restore.
            int uid = MonoSingleton<GameMgr>.Instance.MyInfo.UID;

            // The app starts again on the same device; another account presses replay in the lobby.
            MatchTests.ToLobby("replay-bob", data);
            // With the servers stopped, any move seen next comes from the recording.
            servers.Stop();
            GameRun.Do("call UILobby.OnBtnReplay");
            Assert.True(GameRun.RunUntil(() => GameRun.Scene == "Play" && UnityEngine.Object.FindObjectOfType<PlayScene>() != null, 30f));
            Assert.True(MonoSingleton<AppMgr>.Instance.ReplayMode);
            Assert.Equal(uid, MonoSingleton<GameMgr>.Instance.MyInfo.UID);
            // The replay must bring a pawn to the same node the live roll reached.
            Assert.True(GameRun.RunUntil(() => MatchTests.Me != null && MatchTests.Me.ListPawn.Any(p => p.IsOnBoard() && p.GetCurNode().name == target), 60f));
        }

        [Fact]
        public void AStampWrittenThenReadBackGivesTheSamePacketAndNoDataStaysNone()
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
            new LocalRePlay.LogStamp(3, LocalRePlay.Type.Server, "20260101093000", "MSG_BS_ON_DICE_NUMBER", new byte[] { 8, 0, 33, 6, 1, 2, 3, 4 }).Write(bw);
            // A user stamp with null data must read back as null.
            new LocalRePlay.LogStamp(4, LocalRePlay.Type.User, "20260101093001", "Lock", null).Write(bw);
            ms.Position = 0;
            BinaryReader br = new BinaryReader(ms);

            LocalRePlay.LogStamp server = new LocalRePlay.LogStamp(br);
            LocalRePlay.LogStamp user = new LocalRePlay.LogStamp(br);
            Assert.Equal(new object[] { 3, LocalRePlay.Type.Server, "20260101093000", "MSG_BS_ON_DICE_NUMBER" }, new object[] { server.index, server.type, server.dateTime, server.eventID });
            Assert.Equal(new byte[] { 8, 0, 33, 6, 1, 2, 3, 4 }, server.data);
            Assert.Equal("Lock", user.eventID);
            Assert.Null(user.data);
            // The reader ends at the stream's end, so the two stamps take exactly the bytes
            // written.
            Assert.Equal(ms.Length, ms.Position);
        }
    }
}
