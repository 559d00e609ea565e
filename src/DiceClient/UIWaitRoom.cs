/*
 * Waiting-room dialog. SetShow stores the player count before running OnInit and OnShow, and the
 * unlock button raises that count by one, up to four. Showing an emotion maps an ID to one of
 * eight phrases on the chosen player's widget. The count returns to its default of two when play
 * is pressed and when the dialog finishes hiding.
 */
using UnityEngine;
using DG.Tweening;
using static GameTable;

namespace DiceClient
{
    public class UIWaitRoom : UIDialog
    {
        public UILabel lbGold;
        public UILabel lbDia;
        public UILabel lbStamina;

        public UISprite spMapIcon;
        public UILabel lbMapName;
        public UILabel lbGameType;
        public UILabel lbBet;

        public UIWaitRoomPlayer[] lUIPlayer;
        public UISprite[] lSpCharacter;
        public UIButton btnRandomPlay;

        [HideInInspector]
        public string[] lStringEmotion = new string[8] { "빨리레디", "빨리시작", "잠시만", "팀변경", "안녕하세요", "멋진한판", "한판더", "빠잉" };

        private int curUserCount = 2;

        public void SetShow(int playerCount)
        {
            curUserCount = playerCount;

            OnInit();
            OnShow();
        }

        public override void OnInit()
        {
            base.OnInit();
        }

        public void OnBtnPlay()
        {
            curUserCount = 2;
        }

        void StartGame(object obj)
        {
            bool bTeam = MonoSingleton<WaitRoomScene>.Instance.gameInfo.team;
            MonoSingleton<UIMgr>.Instance.ChangeScene("Play", "Play", "Prefab/UI/Scene/Play/UIPlay.prefab");
        }

        public void OnBtnRandomPlay()
        {
        }

        public override void OnFinishedPopupHide()
        {
            base.OnFinishedPopupHide();

            curUserCount = 2;

            MonoSingleton<UIMgr>.Instance.PopUI();
        }

        public void OnBtnTeamMgr()
        {
            UITeamMgr win = MonoSingleton<UIMgr>.Instance.PushUI<UITeamMgr>("UITeamMgr", "Prefab/UI/Scene/Lobby/UITeamMgr.prefab");
            win.SetShow(GoodsType.Character);
        }

        public void OnBtnUnLock()
        {
            curUserCount++;
            // For example, 3 becomes 4 and 4 stays 4; OnInit runs again after each press.
            if(curUserCount>4)
            {
                curUserCount = 4;
            }
            OnInit();
        }

        public void OnBtnShowEmotionSelect()
        {
            // The selector is pushed onto the UI stack and given this window before its Init runs.
            UIEmotionSelect emotion = MonoSingleton<UIMgr>.Instance.PushUI<UIEmotionSelect>("UIEmotionSelect", "Prefab/UI/Scene/WaitRoom/UIEmotionSelect.prefab");
            emotion.SetData(this);
            emotion.Init();
        }

        public void ShowEmotion(int playerIdx, int emotionId)
        {
            lUIPlayer[playerIdx].ShowEmotion(lStringEmotion[emotionId]);
        }
    }
}
