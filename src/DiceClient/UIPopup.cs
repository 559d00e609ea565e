/*
 * A modal message popup. SetShow fills the title and message labels, picks one of two window
 * layouts by eType, stores the button callbacks, then fades in a dark backdrop and slides the
 * chosen window down from y 363. While a slide runs, mIsAnimate blocks the OK, Cancel and close
 * handlers and Close itself. Close reverses both tweens. When its slide ends, OnFinishedPopupHide
 * clears the UIMgr popup flag, the title and the callbacks, then deactivates the object.
 * CloseImmediate takes the same hide path without tweening.
 */
#region

using System;
using DG.Tweening;
using UnityEngine;

#endregion

namespace DiceClient
{
    public class UIPopup : UIDialog
    {
        public enum eType
        {
            OnlyMsg = 0, // 메세지만 출력
            CancelOK,    // 확인 취소용
            OnlyOk, // 확인만 출력
        }

        public enum eMsgType
        {
            Notice = 0, // 안내
            Warning,    // 경고
            Error,      // 에러
            Custom,     // 직접입력
        }

        public GameObject goOkCancelWnd;
        public GameObject goMsgOnlyWnd;
        public UISprite spBG;
        public UISprite spBlack;

        public UILabel[] lbTitle;
        public UILabel[] labelMsg;
        public UIButton btnOk;
        public UIButton btnCancel;

        Action callbackOk;
        Action callbackCancel;

        float endYPos;

        GameObject targetWnd;

        eType popupType = eType.CancelOK;
        string title = string.Empty;

        const float initYPos = 363f;
        const float endOkCancelYPos = 8f;
        const float endMsgOnlyYPos = 85f;

        bool mIsAnimate;

        Color initColor = new Color(0, 0, 0, 0f);
        Color destColor = new Color(0, 0, 0, 0.75f);

        float duration = 0.4f;

        Ease openEase = Ease.OutBack;
        Ease closeEase = Ease.InBack;

        /// <summary>
        /// The title is stored before the call below because the Custom message type leaves title
        /// untouched there, so this caller-supplied text is what gets shown.
        /// </summary>
        public void SetShow(eType popupType, string _title, string msg, Action callbackOk = null, Action callbackCancel = null)
        {
            title = _title;
            SetShow(popupType, eMsgType.Custom, msg, callbackOk, callbackCancel);
        }

        public void SetShow(eType _popupType, eMsgType msgType, string msg, Action callbackOk = null, Action callbackCancel = null)
        {
            // This flag stays true until OnFinishedPopupHide resets it, whether the popup hides
            // through Close or CloseImmediate.
            MonoSingleton<UIMgr>.Instance.IsShowPopup = true;
            gameObject.SetActive(true);

            popupType = _popupType;

            for (int i = 0; i < labelMsg.Length; i++)
            {
                labelMsg[i].text = Helper.Bold(msg);
            }

            // Notice, Warning and Error overwrite title with a localized string. Custom keeps
            // whatever title already holds: the text from the other overload, or an empty string
            // after a previous hide.
            switch (msgType)
            {
                case eMsgType.Notice:
                    title = NJGLocalization.Get("name_notice");
                    break;
                case eMsgType.Warning:
                    title = NJGLocalization.Get("name_warning");
                    break;
                case eMsgType.Error:
                    title = NJGLocalization.Get("name_error");
                    break;
                case eMsgType.Custom:
                    break;
                default:
                    break;
            }
            for (int i = 0; i < lbTitle.Length; i++)
            {
                lbTitle[i].text = Helper.Bold(title);
            }
            switch (popupType)
            {
                case eType.OnlyMsg:
                case eType.OnlyOk:
                    NGUITools.SetActive(goOkCancelWnd, false);
                    NGUITools.SetActive(goMsgOnlyWnd, true);

                    NGUITools.SetActive(btnOk.gameObject, false);
                    NGUITools.SetActive(btnCancel.gameObject, false);

                    targetWnd = goMsgOnlyWnd;
                    endYPos = endMsgOnlyYPos;

                    this.callbackOk = callbackOk;
                    // Both fields get callbackOk, so in message-only layouts the OK, Cancel and
                    // close handlers all run the same action.
                    this.callbackCancel = callbackOk;

                    break;
                case eType.CancelOK:
                    NGUITools.SetActive(goOkCancelWnd, true);
                    NGUITools.SetActive(goMsgOnlyWnd, false);

                    NGUITools.SetActive(btnOk.gameObject, true);
                    NGUITools.SetActive(btnCancel.gameObject, true);

                    targetWnd = goOkCancelWnd;
                    endYPos = endOkCancelYPos;

                    this.callbackOk = callbackOk;
                    this.callbackCancel = callbackCancel;
                    break;
            }
           
            OnInit();
            OnShow();

            spBlack.color = initColor;
            TweenColor.Begin(spBlack.gameObject, duration, destColor);

            // The window is snapped to initYPos first so each open slides the same distance: 363
            // down to 8 for OK/Cancel (355 units) or to 85 for message-only (278 units), over 0.4
            // seconds.
            Vector3 localPos = targetWnd.transform.localPosition;
            localPos.y = initYPos;
            targetWnd.transform.localPosition = localPos;

            // mIsAnimate is cleared only in the OnComplete of the OutBack slide, so button presses
            // are ignored until the window settles.
            mIsAnimate = true;
			targetWnd.transform.DOLocalMoveY(endYPos, duration, false).SetEase(openEase).OnComplete(() => 
				{
					mIsAnimate = false; 
				});
        }

        public void OnBtnPopupOk()
        {
            // Presses made during an open or close slide are dropped, so a callback cannot run
            // while the window is still moving.
            if (mIsAnimate)
                return;

            if (callbackOk != null)
                callbackOk();

            Close();
        }

        public void OnBtnPopupCancel()
        {
            if (mIsAnimate)
                return;

            if (callbackCancel != null)
                callbackCancel();

            Close();
        }

        public override void OnBtnClose()
        {
            if (mIsAnimate)
                return;

            // The close button acts as the layout's default answer. Message-only layouts run
            // callbackOk, while CancelOK runs callbackCancel.
            switch (popupType)
            {
                case eType.OnlyMsg:
                case eType.OnlyOk:
                    if (callbackOk != null) callbackOk();
                    break;
                case eType.CancelOK:
                    if (callbackCancel != null) callbackCancel();
                    break;
                default:
                    break;
            }

            Close();
        }

        public void Close()
        {
            if (mIsAnimate)
                return;

            spBlack.color = destColor;
            TweenColor.Begin(spBlack.gameObject, duration, initColor);

            mIsAnimate = true;

            // The hide only completes in OnComplete, so the object stays active and its callbacks
            // stay stored until the InBack slide ends.
            if (targetWnd != null) {
				targetWnd.transform.DOLocalMoveY(initYPos, duration, false).SetEase(closeEase).OnComplete(() => { 
					mIsAnimate = false;
					OnFinishedPopupHide();
				});
            }
        }

        public void CloseImmediate()
        {
            if (targetWnd == null)
                return;

            // DOKill(false) stops a running slide without firing its OnComplete, so the hide below
            // is run by this call rather than by the tween.
            targetWnd.transform.DOKill(false);
            mIsAnimate = false;
            spBlack.color = initColor;
            targetWnd.transform.localPosition = new Vector3(targetWnd.transform.localPosition.x, initYPos, targetWnd.transform.localPosition.z);

            OnFinishedPopupHide();
        }

        /// <summary>
        /// Resetting title here means a later Custom popup shown without a title displays an empty
        /// one.
        /// </summary>
        public override void OnFinishedPopupHide()
        {
            base.OnFinishedPopupHide();

            MonoSingleton<UIMgr>.Instance.IsShowPopup = false;
            title = string.Empty;

            callbackOk = null;
            callbackCancel = null;

            gameObject.SetActive(false);
        }
    }
}
