/*
 * Shows the end-of-game result panel from an end-game packet. Set toggles the win or lose label,
 * effect and sound, and fills one result item per room player, flagged by membership in the
 * winning team. It then hands the packet to the reward panel and starts a 30-second timer that
 * calls the same lobby request as the back button. The chat button toggles an emote picker against
 * its opener object. Each emote button sends its key to the game server and closes the picker.
 * ShowSpeech routes an incoming emote to the result item owned by that player.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;

namespace DiceClient
{
    public class UIPlayResult : MonoBehaviour
    {
        public UIPlayerResultItem[] lUiPlayerResultItem;

        public UIResultReward uiResultReward;

        public UILabel lbWin;
        public UILabel lbLose;
        public UILabel lbScore;

        public ParticleSystem effWin;

        public GameObject selectSpeech;
        public GameObject goChatOpen;

        /// <summary>
        /// The timer was started by its string name in Set, so it can be stopped here by the same
        /// name; this keeps the lobby request from firing once the panel is disabled.
        /// </summary>
        void OnDisable()
        {
            StopCoroutine("StartExit");
        }

        public void Set(sOnEndGame onEndGame)
        {            
            // In the tutorial the chat opener is hidden for the whole result screen.
            if (MonoSingleton<GameMgr>.Instance.IsTutorial())
            {
                goChatOpen.SetActive(false);
            }

            bool isWin = onEndGame.win;
            long goldReward = onEndGame.battleReward.gold;
            Color resultColor = Color.green;

            if (isWin)
            {
                NGUITools.SetActive(lbWin.gameObject, true);
                NGUITools.SetActive(lbLose.gameObject, false);
                effWin.Play();
                MonoSingleton<SoundManager>.Instance.PlayOnce("result_win");
            }
            else
            {
                NGUITools.SetActive(lbWin.gameObject, false);
                NGUITools.SetActive(lbLose.gameObject, true);
                resultColor = Color.red;
                MonoSingleton<SoundManager>.Instance.PlayOnce("result_lose");
            }

            Player player = MonoSingleton<BasePlayScene>.Instance.GetPlayerBySlot(
                MonoSingleton<GameMgr>.Instance.MySlot);

            lbScore.text = player.Score.ToString();

            int i;
            // Every item is hidden first, so items past the current player count stay hidden; with
            // 2 players and 4 items, items 2 and 3 remain off.
            for (i = 0; i < lUiPlayerResultItem.Length; ++i)
            {
                lUiPlayerResultItem[i].gameObject.SetActive(false);
            }

            // Items are filled in GameMgr's room-player order, not by slot number. The player
            // count must not exceed lUiPlayerResultItem.Length, or the index below throws.
            for (i = 0; i < MonoSingleton<GameMgr>.Instance.GetPlayerCount(); ++i)
            {
                RoomPlayer roomPlayer = MonoSingleton<GameMgr>.Instance.GetPlayer(i);
                
                Player play = MonoSingleton<BasePlayScene>.Instance.GetPlayerBySlot(roomPlayer.slot);
                
                bool isWinner = false;

                // A player counts as a winner only if found in the winning team's list; when the
                // list is null, isWinner stays false.
                List<Player> listMyPlayers = MonoSingleton<BasePlayScene>.Instance.GetMyTeamPlayers(onEndGame.winTeam);
                if (listMyPlayers != null)
                {
                    isWinner = listMyPlayers.Contains(play);
                }

                lUiPlayerResultItem[i].gameObject.SetActive(true);
                lUiPlayerResultItem[i].Set(play, onEndGame, isWinner);
            }

            uiResultReward.Set(onEndGame);

            // Started by name so that OnDisable can stop it by the same string.
            StartCoroutine("StartExit");
        }

        IEnumerator StartExit()
        {
            yield return new WaitForSeconds(30f);

            BtnToWaitRoom();
        }

        /// <summary>
        /// The button and the StartExit timer both end in this request to the lobby server.
        /// </summary>
        public void BtnToWaitRoom()
        {
            MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserInfo();
        }

        /// <summary>
        /// The picker and its opener are kept in opposite states, so exactly one of them is visible
        /// after each press.
        /// </summary>
        public void OnBtnChat()
        {
            if (selectSpeech.activeSelf)
            {
                selectSpeech.SetActive(false);
                if (goChatOpen != null) goChatOpen.SetActive(true);
            }
            else
            {
                selectSpeech.SetActive(true);
                if (goChatOpen != null) goChatOpen.SetActive(false);
            }
        }

        /// <summary>
        /// The five emote handlers differ only in the key they send; each one also closes the
        /// picker and restores the opener.
        /// </summary>
        public void OnBtnSelectSpeech1()
        {
            MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqShowSpeech("emotion_1");
            

            if (selectSpeech != null) selectSpeech.SetActive(false);
            if (goChatOpen != null) goChatOpen.SetActive(true);
        }

        public void OnBtnSelectSpeech2()
        {
            MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqShowSpeech("emotion_2");
            
            if (selectSpeech != null) selectSpeech.SetActive(false);
            if (goChatOpen != null) goChatOpen.SetActive(true);
        }

        public void OnBtnSelectSpeech3()
        {
            MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqShowSpeech("emotion_3");
            
            if (selectSpeech != null) selectSpeech.SetActive(false);
            if (goChatOpen != null) goChatOpen.SetActive(true);
        }

        public void OnBtnSelectSpeech4()
        {
            MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqShowSpeech("emotion_4");
            
            if (selectSpeech != null) selectSpeech.SetActive(false);
            if (goChatOpen != null) goChatOpen.SetActive(true);
        }

        public void OnBtnSelectSpeech5()
        {
            MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqShowSpeech("emotion_5");
            
            if (selectSpeech != null) selectSpeech.SetActive(false);
            if (goChatOpen != null) goChatOpen.SetActive(true);
        }



        // 감정표현을 플레이어 아바타에게 출력시키기 위한 함수
        public void ShowSpeech(Player player, string msg)
        {
            // The search matches Owner by reference and stops at the first hit; if no item belongs
            // to the player, nothing is shown.
            for (int i = 0; i < lUiPlayerResultItem.Length; ++i)
            {
                if (lUiPlayerResultItem[i].Owner == player)
                {
                    lUiPlayerResultItem[i].ShowSpeech(msg);
                    break;
                }
            }
        }
    }
}
