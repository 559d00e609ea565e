/*
 * Drives a result dialog through three mutually exclusive panels: main, info and reward. SetShow
 * stores the end-game packet, copies reward figures into GameMgr and registers any won box. It
 * then plays the win or lose animation and opens the main panel, which switches to the info panel
 * after 3 seconds. The buttons lead on to the reward panel, back to the lobby, or to a quick
 * restart that disconnects the game server. Because the stored packet is read by the Open methods,
 * SetShow must run before any of them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiceClient
{
    public class UIPlayResult_2 : UIDialog
    {
        public GameObject goMainWnd;
        public UIResultInfo uiResultInfo;
        public UIResultReward uiResultReward;

        [HideInInspector]
        public GameObject goTutorialTouch;

        [Header("Win Object")]
        public GameObject goWin;
        public UILabel lbWin;

        [Header("Lose Object")]
        public GameObject goLose;
        public UILabel lbLose;

        public UIButton btnQuickStart;

        private bool mWin = false;
        /// <summary>
        /// Set by SetShow and read later by OpenInfoWnd and OpenRewardWnd, including from the
        /// delayed coroutine and from the buttons.
        /// </summary>
        private sOnEndGame onEndGame;

        public void SetShow(sOnEndGame _onEndGame)
        {
            onEndGame = _onEndGame;

            // The tutorial touch prefab is created only on the first call and reused afterwards.
            // Its layer is matched to this dialog, and it is parented here with a reset transform;
            // it always starts hidden.
            if (goTutorialTouch == null)
            {
                goTutorialTouch = MonoSingleton<ResourceMgr>.Instance.Instantiate(
                    "Prefab/UI/Scene/Lobby/UIItems/TutorialTouch.prefab", false);

                Helper.ChangeLayers(goTutorialTouch, gameObject.layer);

                goTutorialTouch.transform.parent = transform;
                Helper.InitialTransform(goTutorialTouch);
            }
            goTutorialTouch.SetActive(false);
            GameMgr gameMgr = MonoSingleton<GameMgr>.Instance;
            // The result is published on GameMgr for other code to read. changeMoneys is indexed
            // by MySlot without a null check, whereas changeGolds is optional.
            gameMgr.isEndGameReward = true;
            gameMgr.endGameRewardData = onEndGame;
            gameMgr.endGameChangeMoney = onEndGame.changeMoneys[gameMgr.MySlot];
            if (onEndGame.changeGolds != null)
                gameMgr.endGameChangeGold = onEndGame.changeGolds[gameMgr.MySlot];
            // The goal gain is capped so the mission total does not pass 20. For example, 18 held
            // plus 5 earned gives 23, which exceeds 20, so the gain becomes 2; 10 plus 5 keeps the
            // full 5.
            if (gameMgr.MyInfo.MissionGoalCount + onEndGame.battleReward.goalCnt > 20)
            {
                gameMgr.endGameChangeGoal = 20 - gameMgr.MyInfo.MissionGoalCount;
            }
            else
            {
                gameMgr.endGameChangeGoal = onEndGame.battleReward.goalCnt;
            }

            // A box card is registered only when the box index is positive and the slot is
            // non-negative.
            if (onEndGame.battleReward.winTimeBoxIndex > 0 && onEndGame.battleReward.timeBoxSlot >= 0)
            {
                Helper.SetNewCard(GoodsType.Box, (int)onEndGame.battleReward.winTimeBoxIndex, onEndGame.battleReward.timeBoxSlot);
            }

            mWin = onEndGame.win;

            long goldReward = onEndGame.battleReward.gold;

            if (mWin)
            {
                goWin.SetActive(true);
                goLose.SetActive(false);
                // goWin and goLose must each carry an Animation component, since GetComponent
                // returns null otherwise and Play would throw.
                goWin.GetComponent<Animation>().Play();
                NGUITools.SetActive(lbWin.gameObject, true);
                NGUITools.SetActive(lbLose.gameObject, false);
                MonoSingleton<SoundManager>.Instance.PlayOnce("result_win");
            }
            else
            {
                goWin.SetActive(false);
                goLose.SetActive(true);
                goLose.GetComponent<Animation>().Play();
                NGUITools.SetActive(lbWin.gameObject, false);
                NGUITools.SetActive(lbLose.gameObject, true);
                MonoSingleton<SoundManager>.Instance.PlayOnce("result_lose");
            }

            Player player = MonoSingleton<BasePlayScene>.Instance.GetPlayerBySlot(
                MonoSingleton<GameMgr>.Instance.MySlot);
            List<Pawn> listPawn = new List<Pawn>();
            listPawn.AddRange(player.ListPawn);
            // Complete pawns are sorted ahead of all others, and every other pair compares equal;
            // List.Sort is not stable, so order within each group is not guaranteed.
            listPawn.Sort((lv, rv) => {
                if (lv.State != Pawn.eState.Complete && rv.State == Pawn.eState.Complete) return 1;
                else if (lv.State == Pawn.eState.Complete && rv.State != Pawn.eState.Complete) return -1;
                else return 0;
            });

            OpenMainWnd();

            // The 30-second auto-exit runs only when GameMgr's isTestOutResult flag is set.
            if (MonoSingleton<GameMgr>.Instance.isTestOutResult)
            {
                StartCoroutine("StartExit");
            }

            OnInit();
            OnShow();
        }

        public override void OnInit()
        {
            base.OnInit();
        }

        /// <summary>
        /// Started by OpenMainWnd, this moves from the main panel to the info panel after 3
        /// seconds; BtnToInfoWnd does the same switch at once.
        /// </summary>
        IEnumerator IEPlayerMainWnd()
        {
            yield return new WaitForSeconds(3);
            OpenInfoWnd();
        }

        IEnumerator StartExit()
        {
            yield return new WaitForSeconds(30f);

            BtnToWaitRoom();
        }

        public void BtnToInfoWnd()
        {
            OpenInfoWnd();
        }

        /// <summary>
        /// Gold mode skips the reward panel and sends the lobby request directly.
        /// </summary>
        public void BtnToReward()
        {
            if (!MonoSingleton<GameMgr>.Instance.IsGoldMode())
            {
                OpenRewardWnd();
            }
            else
            {
                MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserInfo();
            }
        }

        public void BtnToWaitRoom()
        {
            MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserInfo();
        }

        /// <summary>
        /// The auto-exit timer is stopped first so it cannot send a lobby request during
        /// matchmaking. The game server is then disconnected before the waiting screen is pushed
        /// and shown.
        /// </summary>
        public void BtnQuickStart()
        {
            StopCoroutine("StartExit");

            MonoSingleton<UIMgr>.Instance.ShowBGRoot(true);
            MonoSingleton<UIMgr>.Instance.SetBGType(UIMgr.eBGType.Flat);

            MonoSingleton<ServerProxyMgr>.Instance.DisconnectServer(ServerProxyMgr.eType.Game);
            UIWaitingGame uiWaitingGame = MonoSingleton<UIMgr>.Instance.PushUI<UIWaitingGame>(
                "UIWaitingGame",
                "Prefab/UI/Scene/Lobby/UIWaitingGame.prefab");
            uiWaitingGame.SetShow();
        }

        /// <summary>
        /// Each Open method activates one of the three panels and hides the other two.
        /// </summary>
        void OpenMainWnd()
        {
            NGUITools.SetActive(goMainWnd, true);
            NGUITools.SetActive(uiResultInfo.gameObject, false);
            NGUITools.SetActive(uiResultReward.gameObject, false);

            StartCoroutine(IEPlayerMainWnd());
        }

        void OpenInfoWnd()
        {
            NGUITools.SetActive(goMainWnd, false);
            NGUITools.SetActive(uiResultInfo.gameObject, true);
            NGUITools.SetActive(uiResultReward.gameObject, false);

            // Only the info panel forces the flat background on.
            MonoSingleton<UIMgr>.Instance.ShowBGRoot(true);
            MonoSingleton<UIMgr>.Instance.SetBGType(UIMgr.eBGType.Flat);

            uiResultInfo.Set(onEndGame);
        }

        /// <summary>
        /// Returns every pooled instance of these three named effects to EffectMgr.
        /// </summary>
        void ReturnEffect()
        {
            MonoSingleton<EffectMgr>.Instance.ReturnAllObjsToPool("FX_Petal_Position");
            MonoSingleton<EffectMgr>.Instance.ReturnAllObjsToPool("FX_FireWork_Map");
            MonoSingleton<EffectMgr>.Instance.ReturnAllObjsToPool("FX_Lose_Cloud");
        }

        void OpenRewardWnd()
        {
            NGUITools.SetActive(goMainWnd, false);
            NGUITools.SetActive(uiResultInfo.gameObject, false);
            NGUITools.SetActive(uiResultReward.gameObject, true);
            // goTutorialTouch is created in SetShow, so this panel relies on SetShow having run
            // first.
            goTutorialTouch.SetActive(false);

            // Quick start is offered only after a loss outside the tutorial.
            if (MonoSingleton<GameMgr>.Instance.IsTutorial() || mWin)
            {
                NGUITools.SetActive(btnQuickStart.gameObject, false);
            }
            else
            {
                NGUITools.SetActive(btnQuickStart.gameObject, true);
            }

            uiResultReward.Set(onEndGame);
        }

        public override void OnFinishedPopupHide()
        {
            base.OnFinishedPopupHide();

            // Stopping the timer here keeps it from sending a lobby request after the dialog is
            // gone.
            StopCoroutine("StartExit");
        }

        public override void OnDisableUI()
        {
            base.OnDisableUI();
        }
    }
}
