/*
 * Drives one timed-box slot in the box list. Set redraws the slot from a box's state, UpdateTime
 * refreshes the countdown while the box is in its Wait state, and OnClickBoxBtn reports the slot
 * to whoever registered callBackBoxBtn. Set picks the sprites, the labels and which of the three
 * buttons shows for each state, and a null box turns the slot into an empty placeholder.
 * UpdateTime falls back to Set as soon as the state is no longer Wait, so a periodic caller only
 * needs UpdateTime. CreateParticle swaps in the effect object that Set then shows or hides, and
 * Set skips the effect while the field is null.
 */
using UnityEngine;

namespace DiceClient
{
    public class UIBoxItem : MonoBehaviour {
        /// <summary>
        /// Receives the slot number of the box shown, or -1 when the slot is empty.
        /// </summary>
        public delegate void CallBackOnClick(int boxSlot);

        public GameObject   goClock;
        public GameObject   goEmptyBG;

        public UISprite     spBoxIcon;
        public UISprite     spBoxTopIcon;
        public UISprite     spBoxBG;

        public UILabel      lbWating;
        public UILabel      lbWaitTime;
        public UILabel      lbOpenWaitTime;
        public UILabel      lbArena;
        public UILabel      lbBoxName;

        public Animation    animBoxIcon;

        public GameObject   btnOpen;
        public GameObject   btnUnlock;
        public GameObject   btnImdOpen;

        public ParticleSystem openableParticle;

        /// <summary>
        /// Invoked by OnClickBoxBtn; while it is unset, clicks do nothing.
        /// </summary>
        public CallBackOnClick callBackBoxBtn;

        /// <summary>
        /// Slot of the box currently drawn; it is -1 after Set with null, so a click on an empty
        /// slot reports -1.
        /// </summary>
        int                 curUserBoxSlot = -1;

        /// <summary>
        /// Diamond cost to open the box at once, recomputed on each UpdateTime from the remaining
        /// minutes.
        /// </summary>
        int                 payDiaCount;

        bool                bUseClock;
        bool                bRotatingClock;
        float               clockDestRot;

        /// <summary>
        /// Dot counter for the unlocking label; mWaitAdd flips between 1 and -1, so the count
        /// bounces 0,1,2,3,2,1,0,... across UpdateTime calls.
        /// </summary>
        int                 mWaitDot;
        int                 mWaitAdd = 1;
        /// <summary>
        /// Reset to -1 first so the early return for a null box leaves no stale slot; the real slot
        /// is stored only after a box has been drawn.
        /// </summary>
        public void Set(UserInfo.sTimeBoxInfo userBox)
        {
            curUserBoxSlot = -1;

            // Empty slot: hide the icons, clock, buttons and effect, clear the texts and show the
            // empty background.
            if( userBox == null )
            {
                Helper.StopInit(animBoxIcon);

                spBoxBG.spriteName          = string.Empty;

                lbWaitTime.text             = string.Empty;
                lbOpenWaitTime.text         = string.Empty;
                lbBoxName.text              = string.Empty;
                goEmptyBG.SetActive(true);

                NGUITools.SetActive(goClock, false);
                NGUITools.SetActive(spBoxIcon.gameObject, false);
                NGUITools.SetActive(spBoxTopIcon.gameObject, false);

                NGUITools.SetActive(btnOpen.gameObject,   false);
                NGUITools.SetActive(btnUnlock.gameObject, false);
                NGUITools.SetActive(btnImdOpen.gameObject, false);

                if( openableParticle != null )
                    openableParticle.gameObject.SetActive(false);

                return;
            }

            // Box row from the game table by boxID; it supplies the icon, name and open time used
            // below.
            RewardBoxTable.Base.Param BoxParam = MonoSingleton<GameMgr>.Instance.GameTableData.GetBoxInfo(userBox.boxID);
            // A zero TimeSpan; the Wait branch formats it, so the countdown reads 00:00 until
            // UpdateTime writes the real remaining time.
            System.TimeSpan span = new System.TimeSpan();
            goEmptyBG.SetActive(false);

            string channel          = string.Format(NJGLocalization.Get("ui_arena"), BoxParam.Channel);

            NGUITools.SetActive(spBoxIcon.gameObject, true);
            NGUITools.SetActive(spBoxTopIcon.gameObject, true);

            lbBoxName.text          = NJGLocalization.GetBold(BoxParam.Name);

            switch (userBox.GetState())
            {
            // Unlocking: the clock and the immediate-open button show, the icon animation runs and
            // the effect is hidden.
            case UserInfo.sTimeBoxInfo.State.Wait: //잠금 해제 중
                if( openableParticle != null )
                    openableParticle.gameObject.SetActive(false);

                NGUITools.SetActive(goClock, true);

                NGUITools.SetActive(btnOpen.gameObject,   false);
                NGUITools.SetActive(btnUnlock.gameObject, false);
                NGUITools.SetActive(btnImdOpen.gameObject, true);

                bUseClock = true;
                // Play only if stopped, so repeated Set calls don't restart the animation.
                if( ! animBoxIcon.isPlaying )
                    animBoxIcon.Play();

                spBoxIcon.spriteName    = BoxParam.Icon;
                // The top sprite name is the icon name plus "Top"; every state uses the same rule.
                spBoxTopIcon.spriteName = BoxParam.Icon + "Top";
                spBoxBG.spriteName      = "box_chest_slot_normal";
                // Minutes are the truncated total hours times 60 plus the minutes part, so
                // 1h05m30s shows 65:30 rather than wrapping at an hour.
                lbWaitTime.text         = Helper.Bold(string.Format( "{0:D2}:{1:D2}", (int)System.Math.Truncate(span.TotalHours)*60+span.Minutes, span.Seconds ));
                lbOpenWaitTime.text     = string.Empty;
                break;
            // Locked: only the unlock button shows, the animation stops, and the label shows the
            // table open time instead of a countdown.
            case UserInfo.sTimeBoxInfo.State.Lock:

                if( openableParticle != null )
                    openableParticle.gameObject.SetActive(false);

                NGUITools.SetActive(goClock, false);

                NGUITools.SetActive(btnOpen.gameObject,   false);
                NGUITools.SetActive(btnUnlock.gameObject, true);
                NGUITools.SetActive(btnImdOpen.gameObject, false);

                bUseClock = false;
                Helper.StopInit(animBoxIcon);

                spBoxIcon.spriteName    = BoxParam.Icon;
                spBoxTopIcon.spriteName = BoxParam.Icon + "Top";
                spBoxBG.spriteName      = "box_chest_slot_normal";
                lbWaitTime.text         = string.Empty;
                lbOpenWaitTime.text     = Helper.MinuteTimeStringWithColon(BoxParam.OpenTime);
                // Bold is applied to the already formatted text in a second step.
                lbOpenWaitTime.text     = Helper.Bold(lbOpenWaitTime.text);

                break;
            // Ready: the open button and the effect show, the animation stops, and the background
            // switches to the open-slot sprite.
            case UserInfo.sTimeBoxInfo.State.Openable: //열 수 있는 상자
                if( openableParticle != null )
                    openableParticle.gameObject.SetActive(true);

                NGUITools.SetActive(goClock, false);

                NGUITools.SetActive(btnOpen.gameObject,   true);
                NGUITools.SetActive(btnUnlock.gameObject, false);
                NGUITools.SetActive(btnImdOpen.gameObject, false);

                bUseClock = false;
                Helper.StopInit(animBoxIcon);

                // Played only when not already playing, so redraws don't restart the effect.
                if( openableParticle != null && ! openableParticle.isPlaying )
                    openableParticle.Play();

                spBoxIcon.spriteName    = BoxParam.Icon;
                spBoxTopIcon.spriteName = BoxParam.Icon + "Top";
                spBoxBG.spriteName      = "box_chest_slot_open";
                lbWaitTime.text         = string.Empty;
                lbOpenWaitTime.text     = string.Empty;

                break;
            }

            // Stored last, and only for a non-null box.
            curUserBoxSlot = userBox.slot;
        }

        /// <summary>
        /// Destroys any current effect object first, so repeated calls never stack effects. Then,
        /// for a non-null box, it loads an effect prefab chosen by the box icon name and attaches
        /// it under the animated icon.
        /// </summary>
        public void CreateParticle(UserInfo.sTimeBoxInfo userBox)
        {
            if( openableParticle != null )
            {
                Object.Destroy(openableParticle.gameObject);
                openableParticle = null;
            }

            if( userBox == null )
                return;

            RewardBoxTable.Base.Param BoxParam = MonoSingleton<GameMgr>.Instance.GameTableData.GetBoxInfo(userBox.boxID);
            string FX_path = string.Empty;

            // Box01 to Box03 share the white effect, Box04 uses blue and Box05 purple.
            if( BoxParam.Icon == "Box01" )
            {
                FX_path = "Prefab/Effect/UI/OutGame/FX_BoxOpenReady_White_MainChset.prefab";
            }
            else if( BoxParam.Icon == "Box02" )
            {
                FX_path = "Prefab/Effect/UI/OutGame/FX_BoxOpenReady_White_MainChset.prefab";
            }
            else if( BoxParam.Icon == "Box03" )
            {
                FX_path = "Prefab/Effect/UI/OutGame/FX_BoxOpenReady_White_MainChset.prefab";
            }
            else if( BoxParam.Icon == "Box04" )
            {
                FX_path = "Prefab/Effect/UI/OutGame/FX_BoxOpenReady_Blue_MainChset.prefab";
            }
            else if( BoxParam.Icon == "Box05" )
            {
                FX_path = "Prefab/Effect/UI/OutGame/FX_BoxOpenReady_Purple_MainChset.prefab";
            }
            else if( BoxParam.Icon == "Box05" )
            {
                FX_path = "Prefab/Effect/UI/OutGame/FX_BoxOpenReady_White_MainChset.prefab";
            }

            GameObject go = MonoSingleton<ResourceMgr>.Instance.Instantiate(FX_path, false);

            Transform trParticle  = go.transform;
            // Parenting under animBoxIcon makes the effect follow the icon; the offset (3,-2,0),
            // rotation and unit scale are set after parenting so they apply in the icon's local
            // space.
            trParticle.parent        = animBoxIcon.transform;
            trParticle.localPosition = new Vector3(3.0f, -2.0f, 0.0f);
            trParticle.localRotation = Quaternion.identity;
            trParticle.localScale    = Vector3.one;

            // The new component replaces the field that Set toggles per state.
            openableParticle = go.GetComponent<ParticleSystem>();
        }

        /// <summary>
        /// Per-tick refresh. For any state other than Wait it hands off to Set; in Wait it rewrites
        /// the countdown, the immediate-open cost and the animated unlocking label.
        /// </summary>
        public void UpdateTime(UserInfo.sTimeBoxInfo userBox, bool bCoroutine)
        {
            if( userBox == null )
                return;

            // Recorded here so clicks report this box even on the Wait path, which does not go
            // through Set.
            curUserBoxSlot = userBox.slot;

            if( userBox.GetState() != UserInfo.sTimeBoxInfo.State.Wait )
            {
                Set(userBox);
                return;
            }

            RewardBoxTable.Base.Param BoxParam = MonoSingleton<GameMgr>.Instance.GameTableData.GetBoxInfo(userBox.boxID);


            // 열리는 시간 체크
            System.TimeSpan span = new System.TimeSpan();
            System.DateTime OpenTime = Helper.GetDateTime(userBox.openDate);
            // Remaining time is openDate minus the current time from MyInfo.Now.
            span     = OpenTime.Subtract(MonoSingleton<GameMgr>.Instance.MyInfo.Now);

            // One diamond per started 6 minutes: 25 minutes left gives 25/6 ≈ 4.17, rounded up to
            // 5.
            payDiaCount = Mathf.CeilToInt((float)span.TotalMinutes / 6.0f);

            // Box ID 1000 is forced to cost nothing.
            if( userBox.boxID == 1000 )
                payDiaCount = 0;

            lbWaitTime.text     = Helper.TimeStringWithColon(span);        
            Helper.ToBold(lbWaitTime);

            string equal_string = string.Empty;

            // Maps the 0–3 counter to that many dots appended to the localized unlocking text.
            switch(mWaitDot)
            {
            case 0:
                equal_string = string.Empty;
                break;
            case 1:
                equal_string = ".";
                break;
            case 2:
                equal_string = "..";
                break;
            case 3:
                equal_string = "...";
                break;
            }

            lbWating.text = NJGLocalization.Get("ui_boxinfomation_unlocking")+ equal_string;
            Helper.ToBold(lbWating);

            // Advance, then bounce: reaching 3 flips the step to -1, and reaching 0 flips it back
            // to 1.
            mWaitDot += mWaitAdd;
            if( mWaitDot > 2 )
                mWaitAdd *= -1;
            else if( mWaitDot < 1 )
                mWaitAdd *= -1;

            Color color = Color.white;

            if(MonoSingleton<GameMgr>.Instance.MyInfo.IsEnoughPrice((int)PriceType.Dia, payDiaCount, false))
                color = Color.white;
            else
                color = new Color(1.0f, 0.34509805f, 0.34509805f);
        }

        /// <summary>
        /// Button handler; it forwards the stored slot, so it reflects the last Set or UpdateTime.
        /// </summary>
        public void OnClickBoxBtn()
        {
            if( callBackBoxBtn != null )
                callBackBoxBtn(curUserBoxSlot);
        }

    }
}
