/*
 * Fills one waiting-room slot. A null player locks the slot; otherwise the slot is unlocked, the
 * colour sprite is tinted, the name is shown, and one fixed label marks the room master while
 * another marks everyone else. Emotions are shown by restarting a fade tween on the emotion
 * widget.
 */
using UnityEngine;

namespace DiceClient
{
    public class UIWaitRoomPlayer : MonoBehaviour
    {
        public UIWidget wgEmotion;

        public UISprite spColor;

        public UISprite spIcon;

        public UILabel lbName;

        public UILabel lbUserState;

        public GameObject lockSlot;

        public bool IsLock { get; set; }

        public void Set(
            UserInfo player, Color color,
            bool isRoomMaster)
        {
            // Locking leaves the previous colour, name and state text as they were.
            if (player == null)
            {
                LockSlot(true);
                return;
            }

            LockSlot(false);
            spColor.color = color;
            lbName.text = player.Name;
            if (isRoomMaster)
            {
                SetState("방장");
            }
            else
            {
                SetState("준비");
            }
        }

        void SetState(string state)
        {
            lbUserState.text = state;
        }

        void LockSlot(bool flag)
        {
            IsLock = flag;
            NGUITools.SetActive(lockSlot, flag);
        }

        public void ShowEmotion(string emotion)
        {
            // The widget needs a TweenAlpha and a UILabel on itself or a child. Resetting before
            // PlayForward replays the fade for each new emotion.
            NGUITools.SetActive(wgEmotion.gameObject, true);
            wgEmotion.GetComponentInChildren<UILabel>().text = emotion;
            wgEmotion.GetComponent<TweenAlpha>().ResetToBeginning();
            wgEmotion.GetComponent<TweenAlpha>().PlayForward();
        }

        public void HideEmotion()
        {
            NGUITools.SetActive(wgEmotion.gameObject, false);
        }
    }
}
