/*
 * Starts the game under each publisher's Config and checks how it signs in: QQ hall launch
 * arguments with the QQ open web API, QuickSDK, Google Play and Game Center, plus the QQ hall's
 * blue VIP and gift rewards. The constructor points the API host at the test servers' port, and
 * Start swaps in the publisher's Config and sets the hall arguments before the title is tapped.
 * Dispose undoes each change to shared engine state and the environment, which the tests share one
 * at a time.
 */
using System.Linq;
using DiceClient;
using UnityEngine;
using Xunit;

namespace DiceClient.Tests
{
    [Collection("Engine")]
    public class PublisherTests : System.IDisposable
    {
        // The stand-in servers and the QQ open web API's stand-in, reached as the Player sends it.
        private readonly DiceServer.Servers servers = DiceServer.Servers.Start();
        /// <summary>
        /// The host is taken from the first base URL, so the redirect covers requests sent there.
        /// </summary>
        private readonly string apiHost = new System.Uri(QQGameOpenAPI.API_BASE_URLS[0]).Host;

        public PublisherTests()
        {
            WWW.HostRedirects[apiHost] = "127.0.0.1:" + servers.QQApiPort;
        }

        public void Dispose()
        {
            // Replacements, redirects and the environment variable outlive the test, so each is
            // removed here or the next test would start under this publisher.
            Resources.Replacements.Remove("System/Config");
            WWW.HostRedirects.Remove(apiHost);
            System.Environment.SetEnvironmentVariable("QUICKSDK_USER", null);
            servers.Stop();
        }

        /// <summary>
        /// A fresh start with the publisher's Config (what the Player's --publisher picks) up to
        /// the title's tap; hallArguments are the QQ hall's launch argument, which the game reads
        /// as it starts.
        /// </summary>
        private static void Start(string publisher, string hallArguments = null)
        {
            // Set before GameRun.Start so the game loads the publisher's Config as it starts.
            Resources.Replacements["System/Config"] = "System/Config." + publisher;
            GameRun.Start();
            GameRun.RunUntil(() => Object.FindObjectOfType<TitleScene>() != null
                && MonoSingleton<GameMgr>.Instance.GameTableData?.TutorialRewardData != null, 20f);
            // Arguments are set after the title and its table data have loaded and before the tap,
            // with bGetQQInfoSuccessed cleared so no earlier QQ result carries over into this
            // start.
            DiceClient.Environment.Instance.SetArguments(hallArguments ?? string.Empty);
            DiceClient.Environment.Instance.bGetQQInfoSuccessed = false;
            GameRun.RunUntil(() => false, 1f);
            GameRun.Do("call TitleScene.OnTouchAndStart");
        }

        private static bool InLobby()
        {
            // The second clause always holds, since a condition that is never true makes RunUntil
            // return false; it only runs two seconds of frames for the lobby to settle.
            return GameRun.RunUntil(() => GameRun.Scene == "Lobby" && Object.FindObjectOfType<UILobby>() != null, 30f)
                && GameRun.RunUntil(() => false, 2f) == false;
        }

        private static string Screen
        {
            get { return global::Player.Commands.Show(); }
        }

        [Fact]
        public void TheQQHallLogsInWithItsArgumentsAndTheWebProfileAndAnotherKeyIsRefused()
        {
            // Records are cleared so the two analytics calls checked below come from this start.
            Umeng.Analytics.Records.Clear();
            Start("QQ_HALL", "ID:hall-alice,Key:key-1,PID:pid-1");
            Assert.True(InLobby());
            Assert.Equal("hall-alice", MonoSingleton<GameMgr>.Instance.MyInfo.PID);
            Assert.Equal(EChannel.QQHALL, MonoSingleton<GameMgr>.Instance.Platform);
            // The profile's blue VIP went to the server with the log in and came back in the user.
            Assert.True(MonoSingleton<GameMgr>.Instance.MyInfo.IsBlueVipValid);
            Assert.True(GameRun.RunUntil(() => MonoSingleton<GameMgr>.Instance.VipInfo.mVipValidTime > 0, 5f));
            Assert.Contains("StartWithAppKeyAndChannelId(YOUR_UMENG_APP_KEY, QQHALL)", Umeng.Analytics.Records);
            Assert.Contains("ProfileSignIn(QQHALL_hall-alice, QQHALL)", Umeng.Analytics.Records);

            // The same hall ID with key-2 must be refused: the profile request fails and the game
            // stays on the login screen.
            Start("QQ_HALL", "ID:hall-alice,Key:key-2,PID:pid-1");
            string failed = NJGLocalization.Get("ui_login_qq_profile_request_failed");
            Assert.True(GameRun.RunUntil(() => Screen.Contains(failed), 30f));
            Assert.Equal("Login", GameRun.Scene);
        }

        [Fact]
        public void ABlueVipRedeemsTheShownRewardOnceAndAUserOutsideTheHallIsNoBlueVip()
        {
            Start("QQ_HALL", "ID:vip-alice,Key:key-1,PID:pid-1");
            Assert.True(InLobby());
            GameRun.Do("call UILobby.OnBtnBlueVip");
            GameRun.RunUntil(() => false, 1f);
            Assert.Contains("mBtnRedeemLabel: " + NJGLocalization.GetBold("ui_bluevip_fetch"), Screen);
            Assert.Contains("number: X1000", Screen);

            GameRun.Do("call UIBlueVipMgr.OnRedeemClick");
            // Once the redeemed flag is set, the label reads redeemed and the card count shows the
            // 1000 offered before.
            Assert.True(GameRun.RunUntil(() => MonoSingleton<GameMgr>.Instance.MyInfo.BlueVipRewardRedeemed, 10f));
            GameRun.RunUntil(() => false, 1f);
            string screen = Screen;
            Assert.Contains("mBtnRedeemLabel: " + NJGLocalization.GetBold("ui_bluevip_redeemed"), screen);
            Assert.Contains("lbCardCnt: [b]+1000[/b]", screen);

            // Without the replacement the default Config is loaded, so this login is outside the
            // QQ hall and the same button reads invalid.
            Resources.Replacements.Remove("System/Config");
            Assert.True(GameRun.LogIn("plain-bob"));
            GameRun.Do("call UILobby.OnBtnBlueVip");
            GameRun.RunUntil(() => false, 1f);
            Assert.Contains("mBtnRedeemLabel: " + NJGLocalization.GetBold("ui_bluevip_invalide"), Screen);
        }

        [Fact]
        public void TheQQHallDailyGiftIsTakenOnceADayAndTheLevelGiftWaitsForItsLevel()
        {
            Start("QQ_HALL", "ID:gift-alice,Key:key-1,PID:pid-1");
            Assert.True(InLobby());
            GameRun.Do("call UILobby.OnBtnQQHall");
            GameRun.RunUntil(() => false, 1f);
            Assert.Contains("mlbDailyRedeem: " + NJGLocalization.GetBold("ui_qq_hall_redeem"), Screen);
            // The level gift needs level 3, which this new account has not reached.
            Assert.Contains("mlbLevelRedeem: " + NJGLocalization.GetBold("ui_qqhall_not_complete"), Screen);
            Assert.Contains("mlbLevelCondition: " + string.Format(NJGLocalization.GetBold("ui_qqhall_lv_require"), 3), Screen);

            GameRun.Do("call UIQQHallMgr.OnRedeemDailyClick");
            Assert.True(GameRun.RunUntil(() => Helper.IsToday(MonoSingleton<GameMgr>.Instance.MyInfo.QQHallDailyRedeemed) >= 0, 10f));
            GameRun.RunUntil(() => false, 1f);
            // After the daily gift the label reads redeemed and 300 cards are shown.
            string screen = Screen;
            Assert.Contains("mlbDailyRedeem: " + NJGLocalization.GetBold("ui_qqhall_redeemed"), screen);
            Assert.Contains("lbCardCnt: [b]+300[/b]", screen);
        }

        [Fact]
        public void QuickSdkSignsInItsUserWhoLogsInWithTheTokenAndSwitchingAccountOrLoggingOutGoesBackToLogin()
        {
            // QUICKSDK_USER names the user the SDK signs in; Dispose clears it.
            System.Environment.SetEnvironmentVariable("QUICKSDK_USER", "quick-alice");
            // RoleReports is cleared so Last() gives this test's latest role report.
            quicksdk.QuickSDK.RoleReports.Clear();
            Start("QUICKSDK");
            Assert.True(InLobby());
            Assert.Equal("quick-alice", MonoSingleton<GameMgr>.Instance.MyInfo.PID);
            Assert.StartsWith("createRole quick-alice ", quicksdk.QuickSDK.RoleReports.Last());

            // Switching account sends the game back to Login, from where quick-bob reaches the
            // lobby.
            GameRun.Do("call QuickSDKWindow.SwitchAccount quick-bob");
            Assert.True(GameRun.RunUntil(() => GameRun.Scene == "Login", 10f));
            Assert.True(InLobby());
            Assert.Equal("quick-bob", MonoSingleton<GameMgr>.Instance.MyInfo.PID);

            // After the log out the SDK signs its own user in again, whose role now enters.
            GameRun.Do("call UILobby.OnBtnUIOptionMgrDlgOpen");
            GameRun.Do("call UIOptionMgr.OnLogout");
            Assert.True(GameRun.RunUntil(() => GameRun.Scene == "Login", 10f));
            Assert.True(InLobby());
            Assert.Equal("quick-alice", MonoSingleton<GameMgr>.Instance.MyInfo.PID);
            Assert.StartsWith("enterGame quick-alice ", quicksdk.QuickSDK.RoleReports.Last());
        }

        [Fact]
        public void GooglePlaySignsInTheLocalUserAndTheLobbyReportsTheLeaderboardAndEarnedAchievements()
        {
            // The store is shared with the running servers, so the account is created under its
            // Sync lock; its 11 wins are set before login.
            lock (servers.Store.Sync)
            {
                servers.Store.Create(Social.localUser.id, false).WinCnt = 11;
            }
            Social.Reports.Clear();
            Start("GooglePlayStore");
            Assert.True(InLobby());
            Assert.Equal(Social.localUser.id, MonoSingleton<GameMgr>.Instance.MyInfo.PID);
            string[] reports = Social.Reports.Select(r => r.ToString()).ToArray();
            Assert.Contains("score LEADERBOARD_ID_PLACEHOLDER 5000", reports);
            Assert.Contains("progress " + Constants.achievement_rookie + " 100", reports);
            // With 11 wins the rookie achievement is reported complete and the veteran one is not.
            Assert.DoesNotContain("progress " + Constants.achievement_veteran + " 100", reports);
        }

        [Fact]
        public void GameCenterSignsInTheLocalPlayerAndTheLobbySubmitsItsScore()
        {
            // Submissions are cleared so the score checked is from this start.
            KTGameCenter.Submissions.Clear();
            Start("AppleGamecenter");
            Assert.True(InLobby());
            Assert.Equal(KTGameCenter.SharedCenter().PlayerId, MonoSingleton<GameMgr>.Instance.MyInfo.PID);
            Assert.Contains("score " + Constants.leaderboard_arena_coin + " 5000", KTGameCenter.Submissions);
        }
    }
}
