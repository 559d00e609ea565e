/*
 * Runs the client from its title scene: it waits for the game tables to load, checks that two of
 * them hold entries, then taps to start and expects the login scene's disconnect message.
 */
using DiceClient;
using Xunit;

namespace DiceClient.Tests
{
    [Collection("Engine")]
    public class StartTests
    {
        [Fact]
        public void TitleLoadsTheTablesAndItsTapOpensLoginWhichReportsNoServer()
        {
            GameRun.Start();
            GameData tables = null;
            // The predicate stores the tables object as it polls, so the asserts below read the
            // object found when TutorialRewardData became non-null.
            Assert.True(GameRun.RunUntil(() => (tables = MonoSingleton<GameMgr>.Instance.GameTableData)?.TutorialRewardData != null, 20f));
            Assert.NotEmpty(tables.CharData.Bases);
            Assert.NotEmpty(tables.ShopData.GoldLists);

            UnityEngine.Object.FindObjectOfType<TitleScene>().OnTouchAndStart();
            Assert.True(GameRun.RunUntil(() => GameRun.Scene == "Login", 10f));
            // Nothing listens at the login address: the client's own network-error popup opens.
            Assert.True(GameRun.RunUntil(() => UnityEngine.Object.FindObjectOfType<UIPopup>() != null, 10f));
            Assert.Contains(NJGLocalization.Get("ui_disconnect_relogin"), global::Player.Commands.Show());
        }
    }
}
