using System.Linq;
using DiceClient;
using Xunit;

namespace DiceClient.Tests
{
    [Collection("Engine")]
    public class TutorialTests : System.IDisposable
    {
        // The stand-in servers, with new accounts starting at tutorial step 0 (into the tutorial).
        private readonly DiceServer.Servers servers = DiceServer.Servers.Start();

        public TutorialTests()
        {
            servers.Store.StartTutorial = (int)GameMgr.eMainTutorial.NoTutorial;
        }

        public void Dispose()
        {
            servers.Stop();
        }

        [Fact]
        public void ANewAccountPlaysEveryChapterGetsItsRewardsAndEndsInTheLobby()
        {
            ToTutorial("tutor-alice");
            UserInfo info = MonoSingleton<GameMgr>.Instance.MyInfo;
            long money = info.Money, gold = info.Gold;

            // One pawn around the outer loop.
            Move("UIPlayerInfo1/lUIPawn0/btnPawn", "Node05");
            Move(MyPawn, "Node10");
            Move(MyPawn, "Node15");
            Move(MyPawn, "Node00");
            NextChapter(GameMgr.eMainTutorial.FirstPlayTutorial_End, 1000);
            Assert.Equal(money + 1000, MonoSingleton<GameMgr>.Instance.MyInfo.Money);
            Assert.Equal(gold + 200, MonoSingleton<GameMgr>.Instance.MyInfo.Gold);
            Assert.Equal(Constants.TutorialBoxIndex, MonoSingleton<GameMgr>.Instance.MyInfo.GetBoxBySlotNum(MonoSingleton<GameMgr>.Instance.endGameRewardData.battleReward.timeBoxSlot).boxID);

            // Combine: three pawns onto node 1 one by one (each joins the first), then home.
            Move("UIPlayerInfo1/lUIPawn0/btnPawn", "Node01");
            Move("UIPlayerInfo1/lUIPawn1/btnPawn", "Node01");
            Move("UIPlayerInfo1/lUIPawn2/btnPawn", "Node01");
            Move(MyPawn, "Node00");
            NextChapter(GameMgr.eMainTutorial.CombineBackPlayTutorial_End, 500);

            // Cross road: the short cut through the centre.
            Move("UIPlayerInfo1/lUIPawn0/btnPawn", "Node05");
            Move(MyPawn, "Node20");
            Move(MyPawn, "Node00");
            NextChapter(GameMgr.eMainTutorial.CrossRoadPlayTutorial_End, 500);

            // Item attack: an item card before each roll, landing on the coach's pawns.
            UseItemCard();
            Move("UIPlayerInfo1/lUIPawn0/btnPawn", "Node05");
            UseItemCard();
            Move(null, "Node27");
            UseItemCard();
            Move(null, "Node00");
            NextChapter(GameMgr.eMainTutorial.ItemAttackPlayTutorial_End, 1000);

            // Use skill: Frost swaps places with the coach's pawn, an item card refills the mana,
            // Ember shoots it. The coach's carriage stands where its pawn does, the node an attack
            // on it aims at.
            Assert.True(GameRun.RunUntil(() => Me.IsMyTurn && Me.LockSelect, 30f));
            Carriage coach = MonoSingleton<BasePlayScene>.Instance.GetCarriage(10);
            Assert.Equal(coach.MainPawn.GetCurNodeId(), coach.NodeId);
            UseSkill(8);
            UseItemCard();
            UseSkill(5);
            Assert.True(GameRun.RunUntil(() => UnityEngine.Object.FindObjectOfType<UIPlayResult_2>() != null, 30f));
            Assert.Equal(GameMgr.eMainTutorial.UseSkillPlayTutorial_End, MonoSingleton<GameMgr>.Instance.MainTutorial);
            GameRun.Do("call UIPlayResult_2.BtnToWaitRoom");

            // The finished tutorial goes to the lobby, which shows the last chapter's rewards, then
            // asks for a nickname.
            Assert.True(GameRun.RunUntil(() => GameRun.Scene == "Lobby" && UnityEngine.Object.FindObjectOfType<UIRewardOpen>() != null, 30f));
            for (int i = 0; i < 4; i++)
            {
                GameRun.RunUntil(() => false, 2f);
                GameRun.Do("call UIRewardOpen.OnClickBtn");
            }
            GameRun.RunUntil(() => false, 2f);
            GameRun.Do("call UIRewardOpen.OnBtnClose");
            info = MonoSingleton<GameMgr>.Instance.MyInfo;
            Assert.Equal(money + 4000, info.Money);
            Assert.Equal(gold + 1500, info.Gold);
            // Ember's pieces: the first makes the character (the lobby creates it), one is left.
            Assert.NotNull(info.GetCharacterInfo(9));
            Assert.Equal(1, info.GetMaterialCount(10009));
            GameRun.Do("call LobbyScene.OnClickNextTutorialBtn");
            Assert.True(GameRun.RunUntil(() => UnityEngine.Object.FindObjectOfType<UIInsertNickname>() != null, 5f));
            lock (servers.Store.Sync)
            {
                Assert.Equal((sbyte)GameMgr.eMainTutorial.UseSkillPlayTutorial_End, servers.Store.FindByPid("tutor-alice").Tutorial);
            }
        }

        [Fact]
        public void LoggingInAgainResumesAtTheStepTheServerKept()
        {
            ToTutorial("tutor-bob");
            Move("UIPlayerInfo1/lUIPawn0/btnPawn", "Node05");
            Move(MyPawn, "Node10");
            Move(MyPawn, "Node15");
            Move(MyPawn, "Node00");
            Assert.True(GameRun.RunUntil(() => UnityEngine.Object.FindObjectOfType<UIPlayResult_2>() != null, 30f));
            GameRun.Do("call UIPlayResult_2.BtnToWaitRoom");
            Move("UIPlayerInfo1/lUIPawn0/btnPawn", "Node01");
            Assert.True(GameRun.RunUntil(() => MonoSingleton<GameMgr>.Instance.MainTutorial == GameMgr.eMainTutorial.CombineBackPlayTutorial_FirstPawnMove_End, 20f));

            // The app starts again: the second chapter starts over, its first step already kept.
            ToTutorial("tutor-bob");
            Assert.Equal(GameMgr.eMainTutorial.CombineBackPlayTutorial_FirstPawnMove_End, MonoSingleton<GameMgr>.Instance.MainTutorial);
            Assert.True(MonoSingleton<GameMgr>.Instance.IsCombineBackTutorial());
            Move("UIPlayerInfo1/lUIPawn0/btnPawn", "Node01");
            Move("UIPlayerInfo1/lUIPawn1/btnPawn", "Node01");
            Assert.True(GameRun.RunUntil(() => MonoSingleton<GameMgr>.Instance.MainTutorial == GameMgr.eMainTutorial.CombineBackPlayTutorial_SecondPawnMove_End, 20f));
            Assert.Null(MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIPopup>());
        }

        private static Player Me
        {
            get { return UnityEngine.Object.FindObjectOfType<TutorialScene>()?.GetPlayerByIndex(0); }
        }

        private static UIPlay Ui
        {
            get { return UnityEngine.Object.FindObjectOfType<UIPlay>(); }
        }

        // The tap on the player's pawn on the board.
        private static string MyPawn
        {
            get { return "You/" + Me.ListPawn.First(p => p.IsOnBoard()).name; }
        }

        /// <summary>From a fresh start, logs in and waits for the tutorial's first tap.</summary>
        private static void ToTutorial(string id)
        {
            GameRun.ToLogin();
            GameRun.Do("type ipUserID " + id);
            GameRun.Do("call UILogin.OnBtnNext");
            Assert.True(GameRun.RunUntil(() => GameRun.Scene == "Play" && UnityEngine.Object.FindObjectOfType<TutorialScene>() != null, 30f));
        }

        /// <summary>
        /// A roll as the tutorial scripts it: the dice button when it comes up, the pawn (a card,
        /// the pawn on the board, or none when the tutorial picks it), the marked node, and the
        /// Move button where the node holds a pawn of one's own.
        /// </summary>
        private static void Move(string pawn, string node)
        {
            Assert.True(GameRun.RunUntil(() => Ui != null && Me != null && Ui.IsActiveUIRollTheDice() && Me.IsMyTurn && Me.State == Player.eState.None, 60f));
            GameRun.Do("call UIRollTheDice.OnPress true");
            GameRun.RunUntil(() => false, 0.3f);
            GameRun.Do("call UIRollTheDice.OnPress false");
            Assert.True(GameRun.RunUntil(() => Me.State == Player.eState.EndRoll || Me.State == Player.eState.SelectMovableNode, 20f));
            GameRun.RunUntil(() => false, 1f);
            if (pawn != null)
            {
                GameRun.Do("click " + pawn);
            }
            Assert.True(GameRun.RunUntil(() => global::Player.Commands.Show().Contains("[node] " + node + ":"), 10f));
            GameRun.Do("click " + node);
            GameRun.RunUntil(() => false, 0.5f);
            if (Ui.IsActiveBtnMoveSelect())
            {
                GameRun.Do("call UIPlay.OnBtnMove");
            }
            Assert.True(GameRun.RunUntil(() => Me.ListPawn.Any(p => p.IsOnBoard() && p.GetCurNode().name == node) || node == "Node00", 20f));
        }

        /// <summary>The first item card, when the tutorial unlocks it, and its Use button.</summary>
        private static void UseItemCard()
        {
            Assert.True(GameRun.RunUntil(() =>
            {
                GameRun.Do("call UIItemCardSlot.OnBtnClick");
                return Ui.IsItemCardOpen();
            }, 30f));
            GameRun.RunUntil(() => false, 1f);
            GameRun.Do("call UIItemCardPanel.OnBtnOk");
            Assert.True(GameRun.RunUntil(() => !Ui.IsItemCardOpen(), 10f));
        }

        /// <summary>The skill card that costs the given mana, then the coach's pawn as its target.</summary>
        private static void UseSkill(int mana)
        {
            Assert.True(GameRun.RunUntil(() => Me.IsMyTurn && Me.LockSelect, 30f));
            GameRun.RunUntil(() => false, 1f);
            GameRun.Do("call UISkill[" + mana + "].OnBtnUseSkill");
            Assert.True(GameRun.RunUntil(() => Me.State == Player.eState.SelectPawn, 10f));
            GameRun.RunUntil(() => false, 1f);
            Pawn target = MonoSingleton<BasePlayScene>.Instance.GetPlayerByIndex(1).ListPawn.First(p => p.IsOnBoard());
            GameRun.Do("click Coach/" + target.name);
            Assert.True(GameRun.RunUntil(() => Me.State != Player.eState.SelectPawn, 10f));
        }

        /// <summary>The chapter's result with its money, then the button to the next chapter.</summary>
        private static void NextChapter(GameMgr.eMainTutorial end, int money)
        {
            Assert.True(GameRun.RunUntil(() => UnityEngine.Object.FindObjectOfType<UIPlayResult_2>() != null, 30f));
            Assert.Equal(end, MonoSingleton<GameMgr>.Instance.MainTutorial);
            Assert.Equal(money, MonoSingleton<GameMgr>.Instance.endGameRewardData.battleReward.money);
            GameRun.Do("call UIPlayResult_2.BtnToWaitRoom");
            Assert.True(GameRun.RunUntil(() => UnityEngine.Object.FindObjectOfType<UIPlayResult_2>() == null && UnityEngine.Object.FindObjectOfType<TutorialScene>() != null, 30f));
        }
    }
}
