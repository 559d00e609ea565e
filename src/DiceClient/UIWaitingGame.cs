/*
 * Waiting dialog shown while the lobby matches a battle. SetShow first runs OnInit, which wires
 * server events once, restarts the animated title and elapsed-time coroutines, and picks a random
 * tip. It then runs OnShow, which plays the base animation and asks the lobby to enter a battle. A
 * battle-start event connects the game server, a start-game event loads the Play scene, and an
 * exit event closes the dialog, whose hide step stops the coroutines and pops the UI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text;

namespace DiceClient
{
    public class UIWaitingGame : UIDialog
    {
        public UILabel labelTitle;
        public UILabel labelWaitingTime;
        public UILabel labelTip;

        /// <summary>
        /// Holds the title text plus the trailing dots that UpdateTitle animates.
        /// </summary>
        private StringBuilder sbTitle = new StringBuilder();
        private int dotCount;
        private float second;
        private bool plus = true;
        private string waitingTime = string.Empty;
        /// <summary>
        /// The number of seconds IEExitWaitTime waits before asking the lobby to leave the battle
        /// room.
        /// </summary>
        private float maxWaitTime = 20f;

        public override void OnConnectEvents()
        {
            base.OnConnectEvents();

            Events.Subscribe(EventEnum.OnStartGame, OnStartGame);
            Events.Subscribe(EventEnum.OnWSBattleEnter, OnEnterRoom);
            Events.Subscribe(EventEnum.OnWSBattleExit, OnExitRoom);
            Events.Subscribe(EventEnum.OnWSBattleStart, OnWSBattleStart);
            Events.Subscribe(EventEnum.OnChangeSceneLoadingStart, OnChangeSceneLoadingStart);
        }

        #region DIALOG

        public void SetShow()
        {
            OnInit();
            OnShow();
        }

        public override void OnInit()
        {
            base.OnInit();

            plus = true;
            dotCount = 0;
            // Cleared first so that reopening the dialog does not stack a second title or leftover
            // dots.
            sbTitle.Remove(0, sbTitle.Length);
            sbTitle.Append(NJGLocalization.Get("ui_waitgame_title"));
            waitingTime = string.Empty;
            second = 0f;
            waitingTime = NJGLocalization.Get("ui_waitgame_time");
            // Started by name so that OnFinishedPopupHide can stop them by the same names.
            StartCoroutine("UpdateTitle");
            StartCoroutine("UpdateTime");

            labelTip.text = MonoSingleton<GameMgr>.Instance.GameTableData.GetRandomGameTip();
            Helper.ToBold(labelTip);
        }

        public override void OnShow()
        {
            base.OnShow();
            ConnectServer();
        }

        IEnumerator IEExitWaitTime()
        {
            yield return new WaitForSeconds(maxWaitTime);
            OnBtnExitRoom();
        }

        private void ConnectServer()
        {
            // Players with fewer than three wins get the beginner player count: WinCnt 2 picks
            // PLAYER_NUM_FOR_BEGINNER, and WinCnt 3 picks PLAYER_NUM. The count is stored on
            // GameMgr before the request below reads it back.
            if (MonoSingleton<GameMgr>.Instance.MyInfo.WinCnt < 3)
            {
                MonoSingleton<GameMgr>.Instance.SetPlayerNum(Constants.PLAYER_NUM_FOR_BEGINNER);
            }
            else
            {
                MonoSingleton<GameMgr>.Instance.SetPlayerNum(Constants.PLAYER_NUM);
            }

            // Mode and player count are narrowed to sbyte, so they must fit in -128 to 127.
            MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqWSBattleEnter(
                (sbyte)MonoSingleton<GameMgr>.Instance.BattleMode,
                (sbyte)MonoSingleton<GameMgr>.Instance.PlayerNum,
                MonoSingleton<GameMgr>.Instance.ChannelGold
            );
        }

        public override void OnFinishedPopupHide()
        {
            base.OnFinishedPopupHide();
            StopCoroutine("UpdateTitle");
            StopCoroutine("UpdateTime");
            MonoSingleton<UIMgr>.Instance.PopUI();
        }

        #endregion

        #region BUTTON CLICK

        public void OnWSBattleStart()
        {
            // The auth request is sent from the callback handed to ConnectServer, not right away.
            // The null argument supplies no second callback.
            MonoSingleton<ServerProxyMgr>.Instance.ConnectServer(ServerProxyMgr.eType.Game,
                () =>
                {
                    MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqBSAuth();
                },
                null
            );
        }

        public void OnBtnExitRoom()
        {
            MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqWSBattleExit();
        }

        #endregion

        #region SERVER EVENT

        void OnStartGame()
        {
            MonoSingleton<UIMgr>.Instance.ChangeScene(
                "Play",
                "Play",
                "Prefab/UI/Scene/Play/UIPlay.prefab"
            );
        }

        void OnChangeSceneLoadingStart()
        {
            MonoSingleton<GameMgr>.Instance.isEndGameReward = false;
        }

        public void OnEnterRoom()
        {
        }

        public void OnExitRoom()
        {
            // Inside the Play scene the lobby is asked for fresh user info; anywhere else the game
            // server connection is dropped. Either way, the dialog then closes.
            if (MonoSingleton<AppMgr>.Instance.IsCurrentScene("Play"))
            {
                var server = MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy;
                server.ReqUserInfo(true);
            }
            else
            {
                MonoSingleton<ServerProxyMgr>.Instance.DisconnectServer(ServerProxyMgr.eType.Game);
            }
            OnBtnClose();
        }
        #endregion

        IEnumerator UpdateTitle()
        {
            labelTitle.text = sbTitle.ToString();
            Helper.ToBold(labelTitle);

            while (gameObject.activeSelf)
            {
                yield return new WaitForSeconds(0.5f);

                // Adds a dot each half second for three steps, then removes one for three steps:
                // "T", "T.", "T..", "T...", "T..", "T.", "T". The cycle repeats every three
                // seconds.
                if (plus)
                    sbTitle.Append(".");
                else
                    sbTitle.Remove(sbTitle.Length - 1, 1);

                dotCount++;
                if (dotCount >= 3)
                {
                    dotCount = 0;
                    plus = !plus;
                }

                labelTitle.text = sbTitle.ToString();
                Helper.ToBold(labelTitle);
            }
        }

        IEnumerator UpdateTime()
        {
            // waitingTime is a localized format string whose {0} receives the seconds counter,
            // which starts at 0 and rises by one each second.
            labelWaitingTime.text = string.Format(waitingTime, second);
            Helper.ToBold(labelWaitingTime);

            while (gameObject.activeSelf)
            {
                yield return new WaitForSeconds(1f);

                second++;
                labelWaitingTime.text = string.Format(waitingTime, second);
                Helper.ToBold(labelWaitingTime);
            }
        }
    }
}
