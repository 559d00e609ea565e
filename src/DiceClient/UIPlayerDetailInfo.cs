/*
 * Displays a player's profile dialog for a given slot: name, level, VIP badge, equipped pawn and
 * dice cards, and four team status rows computed from the pawn and dice data. SetShow stores the
 * slot before OnInit rebuilds the contents from it. It then hides a caller-supplied finger object,
 * remembering whether that object was visible so OnBtnClose can restore it. Status rows and card
 * items are instantiated once per dialog instance and reused on later opens. The auto-play
 * controls are shown only for the local player's own slot. OnFinishedPopupHide clears the
 * selection, resets the slot to -1 and pops the UI stack.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DiceClient
{
    public class UIPlayerDetailInfo : UIDialog
    {
        public UIGrid gridCardItem;
        public UIGrid gridStatus;

        public UILabel lbTurnChargeMana;
        public UILabel lbUserName;
        public UILabel lbUserLevel;


        public UISprite spBluevip;
        public GameObject goAUtoPlay;
        public GameObject disableBtnAuto;

        UIPlayerDetailStatusItem_2[] lUIStatus;

        UICardItem[] lUICardItem;

        UICardItemData selectItem;

        public GameObject Finger;
        bool isShowingFinger = false;

        /// <summary>
        /// -1 means no player is shown; SetShow sets it before OnInit reads it, and
        /// OnFinishedPopupHide resets it.
        /// </summary>
        private int mPlayerSlot = -1;

        /// <summary>
        /// Size of the status row pool; OnInit fills only the first four rows and hides the rest.
        /// </summary>
        private static int maxStatusCount = 19;

        public override bool IsShowBackground
        {
            get { return true; }
        }
        /// <summary>
        /// The slot must be stored before OnInit, which reads it. The finger object is hidden only
        /// after OnShow, and it must not be null.
        /// </summary>
        public void SetShow(int playerSlot, GameObject finger)
        {
            mPlayerSlot = playerSlot;
            OnInit();
            OnShow();

            Finger = finger;

            // Remembers the finger's visibility so OnBtnClose brings it back only if it was
            // showing before.
            isShowingFinger = Finger.activeSelf==true;

            Finger.SetActive(false);

        }
        public override void OnInit()
        {
            base.OnInit();

            selectItem = null;

            // Both pools are built on the first OnInit only; later opens reuse the same 19 rows
            // and 4 cards.
            if (lUIStatus == null)
            {
                lUIStatus = new UIPlayerDetailStatusItem_2[maxStatusCount];

                for (int i = 0; i < lUIStatus.Length; ++i)
                {
                    GameObject go = MonoSingleton<ResourceMgr>.Instance.Instantiate(
                        "Prefab/UI/Scene/Lobby/UIItems/UIStatusItem_Team_4.prefab");

                    lUIStatus[i] = go.GetComponent<UIPlayerDetailStatusItem_2>();
                    Transform tr = go.transform;
                    tr.parent = gridStatus.transform;
                    tr.localPosition = Vector3.zero;
                    tr.localRotation = Quaternion.identity;
                    tr.localScale = Vector3.one;
                    go.layer = gridStatus.gameObject.layer;
                }
            }

            if (lUICardItem == null)
            {
                // Four card slots; index 3 receives the dice card below.
                lUICardItem = new UICardItem[4];
                for (int i = 0; i < lUICardItem.Length; ++i)
                {
                    GameObject go = MonoSingleton<ResourceMgr>.Instance.Instantiate(
                        "Prefab/UI/Scene/Lobby/UIItems/UICardItem.prefab");

                    lUICardItem[i] = go.GetComponent<UICardItem>();
                    Transform tr = go.transform;
                    tr.parent = gridCardItem.transform;
                    tr.localPosition = Vector3.zero;
                    tr.localRotation = Quaternion.identity;
                    tr.localScale = Vector3.one;
                    go.layer = gridCardItem.gameObject.layer;

                    lUICardItem[i].SetScale(0.69f);
                    lUICardItem[i].ResetOffset();
                }
            }

            // The grid is repositioned after its children exist, so the card layout is
            // recalculated.
            gridCardItem.Reposition();

            // The auto-play controls appear only when the dialog shows the local player's own
            // slot.
            if (mPlayerSlot == MonoSingleton<GameMgr>.Instance.MySlot)
            {
                NGUITools.SetActive(goAUtoPlay, true);

                disableBtnAuto.gameObject.SetActive(true);
            }
            else
            {
                NGUITools.SetActive(goAUtoPlay, false);

                disableBtnAuto.gameObject.SetActive(false);
            }

            // The result is used without a null check, so the slot must map to a player in the
            // scene.
            Player player = MonoSingleton<BasePlayScene>.Instance.GetPlayerBySlot(mPlayerSlot);

            UICardItemData cardData = null;

            lbUserName.text = player.Info.name;
            Helper.ToBold(lbUserName);
            lbUserLevel.text = "Lv." + player.Info.level;
            Helper.ToBold(lbUserLevel);

            // A valid VIP badge is sized to its sprite; otherwise a width of 0 collapses it.
            spBluevip.spriteName = Helper.GetBlueVipSprite(player.Info.bluevipInfo);
            if (Helper.IsBlueVipValide(player.Info.bluevipInfo))
            {
                spBluevip.MakePixelPerfect();
            }
            else
            {
                spBluevip.width = 0;
            }

            // The pawn cards fill indices from 0 upward; since the array has four entries,
            // Constants.MAX_PAWN_COUNT must not exceed 4.
            for (int i = 0; i < Constants.MAX_PAWN_COUNT; ++i)
            {
                sPawnInfo info = player.GetPawnInfo(i);
                cardData = new UICardItemData(info,
                        GoodsType.Character,
                        UICardItemData.eState.OnlyShow,
                        OnSelectEquipCardItem);

                cardData.IsEnableClick = false;             // 강제로 클릭 못하도록
                cardData.IsShowSlider = false;
                lUICardItem[i].UpdateData(cardData);
            }

            // 주사위 장착 정보
            cardData = new UICardItemData(player.Info.diceInfo,
                        GoodsType.Dice,
                        UICardItemData.eState.OnlyShow,
                        OnSelectEquipCardItem);
            cardData.IsEnableClick = false;             // 강제로 클릭 못하도록
            cardData.IsShowSlider = false;
            lUICardItem[3].UpdateData(cardData);


            ConfigTable.Status.Param statusMaxValue= MonoSingleton<GameMgr>.Instance.GameTableData.Config.FindStatus(
                "TeamMaxStatusValue");

            List<sPawnInfo> listPawnInfo = new List<sPawnInfo>();
            for (int i = 0; i < player.Info.pawnInfos.Length; ++i)
            {
                listPawnInfo.Add(player.Info.pawnInfos[i]);
            }

            // The int cast truncates the fraction, so 12.7 becomes 12.
            int maxValue = (int)statusMaxValue.Value;
            sTeamStatus teamStatus = new sTeamStatus();
            // Team status is computed from every pawn in player.Info.pawnInfos together with the
            // equipped dice.
            teamStatus.CalStatus(listPawnInfo, player.Info.diceInfo);



            // 스테이터스
            string strTextPrefix = "name_teamstatus_";

            // All rows are switched on, the first four are filled in a fixed order with
            // statusStartIdx serving as both the row index and the passed index, and the rest are
            // switched off again. After four calls statusStartIdx is 4, so rows 4 through 18 are
            // hidden.
            for (int i = 0; i < lUIStatus.Length; ++i)
            {
                NGUITools.SetActive(lUIStatus[i].gameObject, true);
            }

            int statusStartIdx = 0;
            Helper.SetStatus_DiceGaugeSpeedReduction(statusStartIdx, teamStatus, lUIStatus[statusStartIdx], true);        // 주사위 게이지
            statusStartIdx++;
            Helper.SetStatus_ManaChargeIncrease(statusStartIdx, teamStatus, lUIStatus[statusStartIdx], true);           // 마나 충전량
            statusStartIdx++;
            Helper.SetStatus_DiceControl(statusStartIdx, teamStatus, lUIStatus[statusStartIdx], true);           // 주사위 조작
            statusStartIdx++;
            Helper.SetStatus_GoldGetIncrease(statusStartIdx, teamStatus, lUIStatus[statusStartIdx], true);           // 추가 골드 획득량
            statusStartIdx++;

            for (int i = statusStartIdx; i < lUIStatus.Length; ++i)
            {
                NGUITools.SetActive(lUIStatus[i].gameObject, false);
            }
            // Formatted with one decimal place, so 2 is shown as "2.0".
            lbTurnChargeMana.text = teamStatus.CharacterManaCharge.ToString("F1");
            Helper.ToBold(lbTurnChargeMana);

            // This final assignment follows IsBeginner and replaces the slot-based state set
            // earlier in OnInit.
            disableBtnAuto.gameObject.SetActive(
                MonoSingleton<GameMgr>.Instance.IsBeginner);
        }

        /// <summary>
        /// Empty callback; every card is created with clicks disabled.
        /// </summary>
        public void OnSelectEquipCardItem(UICardItemData data, int msgID) { }

        /// <summary>
        /// The finger is restored before the close is logged and the base close runs.
        /// </summary>
        public override void OnBtnClose()
        {
            if (isShowingFinger)
            {
                Finger.SetActive(true);
            }

            MonoSingleton<LocalRePlay>.Instance.StampLog(LocalRePlay.Type.User, "UIPlayerDetailInfo_OnBtnClose");
            base.OnBtnClose();
        }

        public override void OnFinishedPopupHide()
        {
            base.OnFinishedPopupHide();

            // Clears the highlight on the card matching selectItem, comparing by reference, and
            // then drops the selection.
            if (selectItem != null)
            {
                for (int i = 0; i < lUICardItem.Length; ++i)
                {
                    if (lUICardItem[i].ItemData == null) continue;
                    if (lUICardItem[i].ItemData == selectItem)
                    {
                        lUICardItem[i].ReleaseSelect(false);
                        break;
                    }
                }
                selectItem = null;
            }

            // The slot is reset before the dialog is popped from UIMgr's stack.
            mPlayerSlot = -1;
            MonoSingleton<UIMgr>.Instance.PopUI();
        }

        public void OnBtnSetAuto()
        {
            // Only the local player's own slot can switch auto-play off; a missing player also
            // returns without action.
            if (mPlayerSlot != MonoSingleton<GameMgr>.Instance.MySlot)
                return;

            Player player = MonoSingleton<BasePlayScene>.Instance.GetPlayerBySlot(mPlayerSlot);
            if (player == null)
                return;

            player.SetAuto(false);
            OnBtnClose();
        }
    }
}
