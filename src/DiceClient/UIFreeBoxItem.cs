/*
 * Shows the free-box widget's state from a box open time. Set converts the integer date with
 * Helper.GetDateTime and compares the player's current time with 4 and 8 hours after it, choosing
 * how many of the two box sprites are filled and animated, the button colour and a countdown.
 * OpenFreeBox then either shows a localized info popup when no box is ready or asks the lobby
 * server to open one. Set has to run first, because bEmpty is only written there.
 */
namespace DiceClient
{
    using System;
    using UnityEngine;

    public class UIFreeBoxItem : MonoBehaviour
    {
        public UISprite spBlock;

        public UISprite spBtnBG;
        public UILabel lbBtn;

        public UISprite spBoxBG;
        public UILabel lbTitle;
        public UILabel lbNext;
        public UILabel lbRemainTime;

        public UISprite spFreeBox1;
        public UISprite spFreeBox2;

        public Animation animFreebox1;
        public Animation animFreebox2;
        public Animation animBg;

        private Color grayColor = new Color(0.5f, 0.5f, 0.5f);

        private Color normalOutlineColor = new Color(20f / 255, 82f / 255, 114f / 255);
        private Color completeOutlineColor = new Color(76f / 255, 52f / 255, 4f / 255);
        private Color openOutlineColor = new Color(76f / 255, 52f / 255, 4f / 255);
        private Color closeOutlineColor = new Color(60f / 255, 60f / 255, 60f / 255);

        /// <summary>
        /// Static count that matches the two box sprites, spFreeBox1 and spFreeBox2.
        /// </summary>
        public static int FreeBoxCount = 2;

        /// <summary>
        /// True when neither box is ready; OpenFreeBox reads it to choose between the popup and the
        /// server request.
        /// </summary>
        private bool bEmpty;


        public void StopAllAnim()
        {
            Helper.StopInit(this.animFreebox1);
            Helper.StopInit(this.animFreebox2);
        }

        public void Set(int nFreeBoxDate)
        {
            DateTime openDate = Helper.GetDateTime(nFreeBoxDate);

            // At 8 hours or more after openDate both boxes are ready. For example, with openDate
            // at 00:00 and now at 09:00, both sprites are filled and animating.
            if (MonoSingleton<GameMgr>.Instance.MyInfo.Now >= openDate.AddHours(8.0f))
            {
                // The isPlaying checks keep repeated Set calls from restarting animations that are
                // already looping.
                if (!animFreebox1.isPlaying)
                {
                    animFreebox1.Play();
                }

                if (!animFreebox2.isPlaying)
                {
                    animFreebox2.Play();
                }

                spFreeBox1.spriteName = "Box01";
                spFreeBox2.spriteName = "Box01";

                spBtnBG.spriteName = "button_Rectangle_yellow";
                lbBtn.effectColor = openOutlineColor;

                NGUITools.SetActive(lbNext.gameObject, false);
                lbRemainTime.text = string.Empty;

                bEmpty = false;
            }
            else if (MonoSingleton<GameMgr>.Instance.MyInfo.Now >= openDate.AddHours(4.0f))
            {
                if (!animFreebox1.isPlaying)
                {
                    animFreebox1.Play();
                }

                if (animFreebox2.isPlaying)
                    Helper.StopInit(animFreebox2);

                spFreeBox1.spriteName = "Box01";
                spFreeBox2.spriteName = "Box01(none)";

                spBtnBG.spriteName = "button_Rectangle_yellow";
                lbBtn.effectColor = openOutlineColor;

                NGUITools.SetActive(lbNext.gameObject, false);
                lbRemainTime.text = string.Empty;

                bEmpty = false;
            }
            else
            {
                // Under 4 hours there is a countdown to the 4-hour mark. For example, at 01:30
                // remainTime is 2:30, formatted by Helper.TimeStringWithColon.
                TimeSpan remainTime = openDate.AddHours(4.0f) - MonoSingleton<GameMgr>.Instance.MyInfo.Now;
                if (animFreebox1.isPlaying)
                    Helper.StopInit(animFreebox1);
                if (animFreebox2.isPlaying)
                    Helper.StopInit(animFreebox2);

                spFreeBox1.spriteName = "Box01(none)";
                spFreeBox2.spriteName = "Box01(none)";

                spBtnBG.spriteName = "button_Rectangle_gray";
                lbBtn.effectColor = closeOutlineColor;

                NGUITools.SetActive(lbNext.gameObject, true);
                lbRemainTime.text = Helper.TimeStringWithColon(remainTime);
                Helper.ToBold(lbRemainTime);

                bEmpty = true;
            }
        }

        public void OpenFreeBox()
        {
            // With no box ready, the localized info popup is shown and no server request is made.
            if (bEmpty)
            {
                MonoSingleton<UIMgr>.Instance.ShowPopupMessage(NJGLocalization.Get("ui_message_freeboxinfo"));
                return;
            }

            MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqFreeBoxOpen();
        }
    }
}
