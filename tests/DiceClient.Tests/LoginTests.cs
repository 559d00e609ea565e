/*
 * Runs the client through login, lobby entry, nicknames, refused requests, connect failure and
 * logout, each against the servers held by that test's instance. xUnit builds a fresh instance per
 * test, so every test starts its own servers and Dispose stops them. The "Engine" collection keeps
 * these tests from running in parallel with others in it that share the engine's singletons.
 */
using DiceClient;
using Xunit;

namespace DiceClient.Tests
{
    [Collection("Engine")]
    public class LoginTests : System.IDisposable
    {
        // The stand-in servers, started as the Player starts them.
        private readonly DiceServer.Servers servers = DiceServer.Servers.Start();

        public void Dispose()
        {
            servers.Stop();
        }

        [Fact]
        public void AnEmptyIdIsRefusedByTheClientAndATypedIdReachesTheLobby()
        {
            GameRun.ToLogin();
            GameRun.Do("call UILogin.OnBtnNext");
            // The condition is never true, so this just runs the engine for one second to let the
            // refusal show.
            GameRun.RunUntil(() => false, 1f);
            // The need-ID message shows on screen, so the client refuses an empty ID itself.
            Assert.Contains(NJGLocalization.Get("ui_login_needid"), global::Player.Commands.Show());

            GameRun.Do("type ipUserID login-alice");
            GameRun.Do("call UILogin.OnBtnNext");
            // Both checks are needed: the scene name can change before the UILobby object exists.
            Assert.True(GameRun.RunUntil(() => GameRun.Scene == "Lobby" && UnityEngine.Object.FindObjectOfType<UILobby>() != null, 30f));
            GameRun.RunUntil(() => false, 2f);
            string screen = global::Player.Commands.Show();
            Assert.Contains("lbMoney: [b]5,000[/b]", screen);
            Assert.Contains("lbUserLevel: [b]1[/b]", screen);
            // Slot IDs of zero or less are empty slots and are skipped; every filled slot must be
            // drawn as a character.
            foreach (int id in MonoSingleton<GameMgr>.Instance.MyInfo.GetDeck().characterIDs)
            {
                Assert.True(id <= 0 || screen.Contains("[character] " + id));
            }
            // Fails if no character is drawn at all, which the loop alone would let pass.
            Assert.Contains("[character] ", screen);
        }

        [Fact]
        public void TheSameIdFindsItsAccountAndAnotherIdGetsAnother()
        {
            Assert.True(GameRun.LogIn("again-alice"));
            // Logging in with the same ID must give back this UID, and another ID a different one.
            int first = MonoSingleton<GameMgr>.Instance.MyInfo.UID;
            Assert.True(GameRun.LogIn("again-alice"));
            Assert.Equal(first, MonoSingleton<GameMgr>.Instance.MyInfo.UID);
            Assert.True(GameRun.LogIn("again-bob"));
            Assert.NotEqual(first, MonoSingleton<GameMgr>.Instance.MyInfo.UID);
        }

        [Fact]
        public void ANewAccountChoosesARecommendedNameAndATakenNameIsRefused()
        {
            Assert.True(GameRun.LogIn("nick-first"));
            GameRun.Do("call LobbyScene.OnClickNextTutorialBtn");
            Assert.True(GameRun.RunUntil(() => UnityEngine.Object.FindObjectOfType<UIInsertNickname>() != null, 5f));
            // Gives the nickname screen time to fill in its recommended name before registering
            // it.
            GameRun.RunUntil(() => false, 2f);
            GameRun.Do("call UIInsertNickname.OnRegister");
            GameRun.RunUntil(() => false, 2f);
            // The name the server accepted, reused below as a name the second account may not
            // take.
            string taken = MonoSingleton<GameMgr>.Instance.MyInfo.Name;
            Assert.False(string.IsNullOrEmpty(taken));
            Assert.Contains("lbUserName: [b]" + taken + "[/b]", global::Player.Commands.Show());

            Assert.True(GameRun.LogIn("nick-second"));
            GameRun.Do("call LobbyScene.OnClickNextTutorialBtn");
            GameRun.RunUntil(() => UnityEngine.Object.FindObjectOfType<UIInsertNickname>() != null, 5f);
            GameRun.Do("call UIInsertNickname.OnBtnInsertName name");
            GameRun.Do("type inputNickName " + taken);
            GameRun.Do("call UIInsertNickNamePopup.OnBtnInsertNickNameRegister");
            GameRun.RunUntil(() => false, 2f);
            Assert.Contains(NJGLocalization.Get("ui_nickname_samename"), global::Player.Commands.Show());
        }

        [Fact]
        public void ADeckFillAndACardCreateThatTheServerRefusesAtLogInStillReachTheLobby()
        {
            // Slot 1 of the deck is empty, and the account has a piece of a character it lacks.
            DiceServer.Account a = LobbyTests.Account(servers, "refused-alice", x => { x.Deck(0).characterIDs[1] = -1; x.AddPieces(10009, 1); });
            GameRun.ToLogin();
            GameRun.Do("type ipUserID refused-alice");
            GameRun.Do("call UILogin.OnBtnNext");
            // The null-conditional yields null before user info arrives, and null > 0 is false, so
            // this waits until the piece is actually held.
            Assert.True(GameRun.RunUntil(() => MonoSingleton<GameMgr>.Instance.MyInfo?.GetMaterialCount(10009) > 0, 30f));
            // Between the user info and the requests it leads to, the server loses the spare
            // character and the piece, so it refuses both.
            lock (servers.Store.Sync)
            {
                // The lock keeps the server from reading the account while it is being changed.
                a.Characters.RemoveAll(x => x.ID == 5 || x.ID == 7);
                a.AddPieces(10009, -1);
            }
            Assert.True(GameRun.RunUntil(() => GameRun.Scene == "Lobby" && UnityEngine.Object.FindObjectOfType<UILobby>() != null, 30f));
            // The refused card create leaves character 9 missing, yet the lobby still opens.
            Assert.False(MonoSingleton<GameMgr>.Instance.MyInfo.ContainCharacter(9));
        }

        [Fact]
        public void AConnectClosedBeforeItCompletesIsReportedAsFailed()
        {
            GameRun.ToLogin();
            bool failed = false;
            // The third argument is the failure callback; closing straight after the call must
            // still fire it.
            MonoSingleton<ServerProxyMgr>.Instance.ConnectServer(ServerProxyMgr.eType.Login, null, () => failed = true);
            MonoSingleton<ServerProxyMgr>.Instance.LoginServerProxy.Close();
            Assert.True(GameRun.RunUntil(() => failed, 5f));
        }

        [Fact]
        public void LogOutFromTheOptionsReturnsToLogin()
        {
            Assert.True(GameRun.LogIn("logout-alice"));
            GameRun.Do("call UILobby.OnBtnUIOptionMgrDlgOpen");
            GameRun.Do("call UIOptionMgr.OnLogout");
            // Logout passes when the Login scene and its UILogin object are both back.
            Assert.True(GameRun.RunUntil(() => GameRun.Scene == "Login" && UnityEngine.Object.FindObjectOfType<UILogin>() != null, 10f));
        }
    }
}
