/*
 * Runs the mission box dialog. It shows a countdown until the box unlocks, or progress toward 20
 * goals once it has, and lets the player ask the lobby server to open the box. A coroutine started
 * from OnInit calls Set every second, and Set leaves bEmpty and emptyMsg for OnOpenScoreBox to
 * read. When the server reports that the box was opened, the coroutine is restarted through
 * OnInit. Hiding the dialog stops the coroutine and pops the UI.
 */
using UnityEngine;
using System;
using System.Collections;

namespace DiceClient
{
    /*=============================*/
    /*        UIScoreBox           */
    /*=============================*/
    
    public class UIScoreBox : UIDialog
    {
        public UILabel lbRemainTime;
        public UILabel lbProgress;
        public UISlider sliderProgress;
        public UIButton btnOpen;
        public UISprite spMissionBox;

        public UnityEngine.Animation animMissionBox;

        /// <summary>
        /// True while the box cannot be opened. Every Set call rewrites it, and OnOpenScoreBox
        /// reads it to choose between showing a message and sending a server request.
        /// </summary>
        private bool bEmpty;

        private bool bUpdateTimebox;

        private Color grayColor = new Color(0.5f, 0.5f, 0.5f);
        private Color normalOutlineColor = new Color(20f / 255f, 82f / 255f, 114f / 255f);
        private Color completeOutlineColor = new Color(76f / 255f, 52f / 255f, 4f / 255f);

        /// <summary>
        /// The reason the box cannot be opened, either not enough time or not enough goals. Set
        /// fills it in and OnOpenScoreBox shows it.
        /// </summary>
        private string emptyMsg = string.Empty;

        public override void OnConnectEvents()
        {
            base.OnConnectEvents();

            Events.Subscribe(EventEnum.OnFinishBoxOpen, FinishOpenBox);
        }

        public void SetShow()
        {
            OnInit();

            OnShow();
        }

        IEnumerator UpdateTimebox()
        {
            // for sync 
            Set();
            // Aligns the ticks to whole seconds of the device clock so the countdown changes on
            // the second. At 12:00:05.250 the millisecond is 250, so it waits 0.75 s before
            // ticking once per second.
            int millisec = DateTime.Now.Millisecond;
            if (millisec != 0)
            {
                int waitMillisec = 1000 - millisec;
                yield return new WaitForSeconds(waitMillisec / 1000f);
            }

            WaitForSeconds wfs = new WaitForSeconds(1f);
            while(true)
            {
                yield return wfs;
                Set();
            }
        }

        public override void OnInit()
        {
            base.OnInit();

            MonoSingleton<LobbyScene>.Instance.UILobby.SetUserInfo(false);

            if (bUpdateTimebox == false)
            {
                // Started by name so that FinishOpenBox and OnFinishedPopupHide can stop it by the
                // same name. The flag keeps a second OnInit from starting a duplicate.
                StartCoroutine("UpdateTimebox");
                bUpdateTimebox = true;
            }
        }

        public void Set()
        {
            DateTime boxDate = Helper.GetDateTime(MonoSingleton<GameMgr>.Instance.MyInfo.MissionBoxDate);

            // The box unlocks 12 hours after MissionBoxDate, checked against MyInfo.Now rather
            // than the device clock.
            if (MonoSingleton<GameMgr>.Instance.MyInfo.Now >= boxDate.AddHours(12))
            {
                NGUITools.SetActive(sliderProgress.gameObject, true);
                NGUITools.SetActive(btnOpen.gameObject, true);

                lbRemainTime.text = string.Empty;

                int missionGoalCount = MonoSingleton<GameMgr>.Instance.MyInfo.MissionGoalCount;
                // Progress is out of a fixed 20 goals, so 13 goals gives a slider value of 0.65
                // and the label 13/20.
                sliderProgress.value = missionGoalCount / 20f;
                lbProgress.text = string.Format("{0}/{1}", missionGoalCount, 20);

                if (missionGoalCount >= 20)
                {
                    if (animMissionBox.isPlaying == false)
                        animMissionBox.Play();

                    spMissionBox.color = Color.white;

                    bEmpty = false;
                    this.emptyMsg = string.Empty;
                }
                else
                {
                    // The open button turned on above is hidden again until all 20 goals are done.
                    // The box stays gray, and the message includes the required count.
                    NGUITools.SetActive(btnOpen.gameObject, false);

                    if (animMissionBox.isPlaying == true)
                        Helper.StopInit(animMissionBox);

                    spMissionBox.color = grayColor;

                    // The popup tells the player that missions are still lacking.
                    bEmpty = true;
                    this.emptyMsg = string.Format(NJGLocalization.Get("ui_message_missionbox_lack_count"), 20);
                }
            }
            else
            {
                NGUITools.SetActive(sliderProgress.gameObject, false);
                NGUITools.SetActive(btnOpen.gameObject, false);

                // Remaining time until unlock, shown bold with colons. Progress is still written
                // here so the values are current when the slider appears.
                TimeSpan openTime = boxDate.AddHours(12) - MonoSingleton<GameMgr>.Instance.MyInfo.Now;
                lbRemainTime.text = Helper.TimeStringWithColon(openTime);
                Helper.ToBold(lbRemainTime);

                int missionGoalCount = MonoSingleton<GameMgr>.Instance.MyInfo.MissionGoalCount;
                sliderProgress.value = missionGoalCount / 20f;
                lbProgress.text = string.Format("{0}/{1}", missionGoalCount, 20);

                if (animMissionBox.isPlaying == true)
                    Helper.StopInit(animMissionBox);

                spMissionBox.color = grayColor;

                bEmpty = true;

                emptyMsg = NJGLocalization.Get("ui_message_missionbox_lack_time");
            }
        }

        /// <summary>
        /// Does nothing in standAlone mode. Otherwise it acts on the state from the most recent Set
        /// call.
        /// </summary>
        public void OnOpenScoreBox()
        {
            if (MonoSingleton<AppMgr>.Instance.ConfigData.standAlone == false)
            {
                if (bEmpty)
                {
                    MonoSingleton<UIMgr>.Instance.ShowPopupMessage(emptyMsg);
                }
                else
                {
                    MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqMissionBoxOpen();
                }
            }
        }

        /// <summary>
        /// Handler for OnFinishBoxOpen. Clearing the flag lets OnInit start a fresh coroutine,
        /// whose first Set shows the box's new state.
        /// </summary>
        void FinishOpenBox()
        {
            StopCoroutine("UpdateTimebox");
            bUpdateTimebox = false;

            OnInit();
        }

        public void StopAllAnim()
        {
            Helper.StopInit(animMissionBox);
        }

        public override void OnFinishedPopupHide()
        {
            base.OnFinishedPopupHide();

            // The refresh stops while the dialog is hidden, and the next OnInit starts it again.
            StopCoroutine("UpdateTimebox");
            bUpdateTimebox = false;

            MonoSingleton<UIMgr>.Instance.PopUI();
        }
    }
}
