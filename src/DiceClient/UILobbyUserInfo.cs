/*
 * Shows a user profile dialog, either for the local player from GameMgr's MyInfo or for another
 * user passed to SetShow. OnInit builds four equipment card items once and reuses them after that.
 * It then fills the name, level, max mana, arena channel, money, card count and win count from
 * whichever source applies, and only the local view shows the experience bar. The first three
 * cards show team characters and the fourth shows the dice in use. Clicking a card opens a card
 * information dialog. Two help tooltips toggle on button presses, close each other, and hide
 * themselves after three seconds.
 */
using DG.Tweening;

using UnityEngine;

namespace DiceClient {
    public class UILobbyUserInfo : UIDialog {
        public UISlider sliderExp;
        public UILabel lbSliderExp;
        public UILabel lbExp;

        public UILabel lbUserName;
        public UILabel lbUserLevel;
        public UILabel lbUserMana;
        public UILabel lbUserChannel;

        public UILabel lbUserCurMoney;
        public UILabel lbWinCount;
        public UILabel lbUserMaxMoney;

        public UILabel lbHoldCardCount;
        public UIGrid gridEquip;
        public UISprite spBlueVip;
        public GameObject goManaHelpTooltip;
        public GameObject goArenaHelpTooltip;

        /// <summary>
        /// Three team slots at indexes 0 to 2, plus the dice slot at index 3. They are created on
        /// the first OnInit and reused afterwards.
        /// </summary>
        UIEquipCardItem[] lUIEquipCard;
        /// <summary>
        /// Null selects the local player's view. This field also decides the flags passed when a
        /// card is clicked.
        /// </summary>
        sUserInfo_Other otherInfo;

        /// <summary>
        /// These flags track tooltip visibility, so a second press closes the tooltip instead of
        /// replaying the open animation.
        /// </summary>
        bool mIsShowManaTooltip;
        bool mIsShowArenaTooltip;

        /// <summary>
        /// Passing null, the default, shows the local player.
        /// </summary>
        public void SetShow(sUserInfo_Other info = null) {
            otherInfo = info;
            OnInit();
            OnShow();
        }

        public override void OnInit() {
            base.OnInit();

            // Cards are created only once, so reopening the dialog refills the same four
            // instances.
            if (lUIEquipCard == null) {
                lUIEquipCard = new UIEquipCardItem[4];
                for (int i = 0; i < lUIEquipCard.Length; ++i) {
                    GameObject go = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/UI/Scene/Lobby/UIItems/UIEquipCardItem.prefab");
                    lUIEquipCard[i] = go.GetComponent<UIEquipCardItem>();
                    lUIEquipCard[i].IsShowSlider = false;
                    lUIEquipCard[i].IsEnableClick = false;
                    lUIEquipCard[i].IsEnableClickEvent = true;
                    Transform t = go.transform;
                    t.parent = gridEquip.transform;
                    t.localPosition = Vector3.zero;
                    t.localRotation = Quaternion.identity;
                    // Cards sit at 0.68 of the prefab's size inside the grid.
                    t.localScale = Vector3.one * 0.68f;

                    go.layer = gridEquip.gameObject.layer;
                }
            }

            gridEquip.Reposition();

            // Only the local player's view shows the experience slider and label.
            if (otherInfo == null) {
                sliderExp.gameObject.SetActive(true);
                lbExp.gameObject.SetActive(true);

                InitMyInfo();
            }
            else {
                sliderExp.gameObject.SetActive(false);
                lbExp.gameObject.SetActive(false);

                // Channel 1 is used when no channel row covers the user's money.
                int channel = 1;

                lbUserName.text = otherInfo.userName;
                Helper.ToBold(lbUserName);
                lbUserLevel.text = otherInfo.lv.ToString();
                Helper.ToBold(lbUserLevel);
                lbUserMana.text = MonoSingleton<GameMgr>.Instance.GameTableData.GetMaxMana(otherInfo.lv).ToString();
                Helper.ToBold(lbUserMana);

                spBlueVip.spriteName = Helper.GetBlueVipSprite(otherInfo.blueVip);
                if (Helper.IsBlueVipValide(otherInfo.blueVip)) {
                    spBlueVip.MakePixelPerfect();
                }
                else {
                    spBlueVip.width = 0;
                }

                // Find returns the first row whose inclusive money range contains the user's
                // money. For example, money 5000 matches a row with min 1000 and max 9999. If rows
                // overlap, the earliest listed row wins.
                var slot = MonoSingleton<GameMgr>.Instance.GameTableData.ChannelData.Bases.Find(x => {
                    if (otherInfo.money >= x.LimitMoneyMin && otherInfo.money <= x.LimitMoneyMax) {
                        return true;
                    }
                    return false;
                });
                if (slot == null) {
                    channel = 1;
                }
                else {
                    channel = slot.ChannelIndex;
                }

                lbUserChannel.text = string.Format(NJGLocalization.Get("ui_arena"), channel);
                Helper.ToBold(lbUserChannel);
                lbUserCurMoney.text = otherInfo.money.ToString("n0");
                Helper.ToBold(lbUserCurMoney);
                lbUserMaxMoney.text = otherInfo.moneyMax.ToString("n0");
                Helper.ToBold(lbUserMaxMoney);

                // The other user's owned count comes from cardCnt, while the total is the sum of
                // the character, dice and stand table sizes.
                int curCardCount = otherInfo.cardCnt;
                int maxCardCount = 0;
                maxCardCount += MonoSingleton<GameMgr>.Instance.GameTableData.CharData.Bases.Count;
                maxCardCount += MonoSingleton<GameMgr>.Instance.GameTableData.DiceData.Bases.Count;
                maxCardCount += MonoSingleton<GameMgr>.Instance.GameTableData.StandData.Bases.Count;
                lbHoldCardCount.text = string.Format("{0}/{1}", curCardCount, maxCardCount);
                Helper.ToBold(lbHoldCardCount);
                lbWinCount.text = otherInfo.winCnt.ToString("n0");
                Helper.ToBold(lbWinCount);

                int teamMemberCount = 3;
                int slotIndex = -1;
                UICardItemData cardData = null;

                // This loop reads CIs[0] through CIs[2], so the other user's info must hold at
                // least three entries.
                for (int i = 0; i < teamMemberCount; ++i) {
                    slotIndex = i;
                    cardData = new UICardItemData(new sPawnInfo {
                        id = otherInfo.CIs[i].ID,
                        level = otherInfo.CIs[i].level
                    }, GoodsType.Character, UICardItemData.eState.Use, OnBtnClickCard);
                    cardData.level = 0;
                    lUIEquipCard[slotIndex].Set(slotIndex, cardData);

                    // A negative ID is drawn as a blocked card.
                    if (cardData.ID < 0) {
                        lUIEquipCard[slotIndex].SetBlock();
                    }
                }

                // 스탠드
                slotIndex = teamMemberCount;
                // The fourth card shows the other user's dice from DI.
                cardData = new UICardItemData(new sDiceInfo { id = otherInfo.DI.ID, level = otherInfo.DI.level }, GoodsType.Dice, UICardItemData.eState.Use, OnBtnClickCard);
                cardData.level = 0;
                lUIEquipCard[slotIndex].Set(slotIndex, cardData);
            }

            // Any tooltip left open is closed each time the dialog is filled.
            HideAllTooltip();
        }

        void InitMyInfo() {
            lbUserName.text = MonoSingleton<GameMgr>.Instance.MyInfo.Name;
            Helper.ToBold(lbUserName);
            lbUserLevel.text = MonoSingleton<GameMgr>.Instance.MyInfo.Level.ToString();
            Helper.ToBold(lbUserLevel);
            lbUserMana.text = MonoSingleton<GameMgr>.Instance.GameTableData.GetMaxMana(MonoSingleton<GameMgr>.Instance.MyInfo.Level).ToString();
            Helper.ToBold(lbUserMana);
            lbUserChannel.text = string.Format(NJGLocalization.Get("ui_arena"), MonoSingleton<GameMgr>.Instance.MyInfo.Channel);
            Helper.ToBold(lbUserChannel);
            lbUserCurMoney.text = MonoSingleton<GameMgr>.Instance.MyInfo.Money.ToString("n0");
            Helper.ToBold(lbUserCurMoney);
            lbUserMaxMoney.text = MonoSingleton<GameMgr>.Instance.MyInfo.MoneyMax.ToString("n0");
            Helper.ToBold(lbUserMaxMoney);
            // The owned count is the sum of the local character, dice and foothold lists, shown
            // against the sum of the three table sizes, for example "12/40".
            int curCardCount = 0;
            int maxCardCount = 0;
            curCardCount += MonoSingleton<GameMgr>.Instance.MyInfo.listPawnInfo.Count;
            curCardCount += MonoSingleton<GameMgr>.Instance.MyInfo.listDiceInfo.Count;
            curCardCount += MonoSingleton<GameMgr>.Instance.MyInfo.listFootholdInfo.Count;
            maxCardCount += MonoSingleton<GameMgr>.Instance.GameTableData.CharData.Bases.Count;
            maxCardCount += MonoSingleton<GameMgr>.Instance.GameTableData.DiceData.Bases.Count;
            maxCardCount += MonoSingleton<GameMgr>.Instance.GameTableData.StandData.Bases.Count;
            lbHoldCardCount.text = string.Format("{0}/{1}", curCardCount, maxCardCount);
            Helper.ToBold(lbHoldCardCount);
            lbWinCount.text = MonoSingleton<GameMgr>.Instance.MyInfo.WinCnt.ToString("n0");
            Helper.ToBold(lbWinCount);

            int teamMemberCount = 3;
            int slotIndex = -1;
            UserInfo.sCharacterInfo pawnInfo = null;
            CharacterTable.Base.Param pawnParam = null;
            UICardItemData cardData = null;

            UserInfo myInfo = MonoSingleton<GameMgr>.Instance.MyInfo;

            // Without a valid VIP value, setting the width to 0 hides the badge. Otherwise
            // MakePixelPerfect restores its native size.
            spBlueVip.spriteName = Helper.GetBlueVipSprite(myInfo.BlueVip);
            if (Helper.IsBlueVipValide(myInfo.BlueVip)) {
                spBlueVip.MakePixelPerfect();
            } else {
                spBlueVip.width = 0;
            }

            // 레벨 경험치
            EXPTable.Level.Param curLevel = MonoSingleton<GameMgr>.Instance.GameTableData.ExpData.FindLevel(myInfo.Level);
            EXPTable.Level.Param nextLevel = MonoSingleton<GameMgr>.Instance.GameTableData.ExpData.FindLevel(myInfo.Level + 1);
            // When the table has no row for the next level, the bar stays full and the label shows
            // the raw total experience.
            if (nextLevel == null) {
                int curExp = myInfo.Exp;
                sliderExp.value = 1.0f;
                lbSliderExp.text = curExp.ToString();
                Helper.ToBold(lbSliderExp);
            }
            else {
                ulong maxExp = 0;
                int curExp = myInfo.Exp;
                int normalizedCurExp = 0;
                if (curLevel != null) {
                    // Progress is measured within the current level. With the current level at
                    // 100, the next at 250 and Exp at 160, maxExp is 150 and the clamped value is
                    // 60, so the bar reads 0.4 and the label reads "60/150".
                    maxExp = (ulong)nextLevel.EXP - (ulong)curLevel.EXP;
                    normalizedCurExp = (int)Mathf.Clamp(myInfo.Exp - curLevel.EXP, 0, maxExp);
                }
                else {
                    // Without a row for the current level, the raw Exp is measured against the
                    // next level's threshold.
                    normalizedCurExp = myInfo.Exp;
                    maxExp = (ulong)nextLevel.EXP;
                }
                sliderExp.value = normalizedCurExp / (float)maxExp;
                lbSliderExp.text = string.Format("{0}/{1}", normalizedCurExp, maxExp);
                Helper.ToBold(lbSliderExp);
            }

            for (int i = 0; i < teamMemberCount; ++i) {
                slotIndex = i;
                pawnInfo = myInfo.GetPawnInfoBySlot(slotIndex);
                // An empty team slot still gets a card built from table character 3, and that card
                // is then blocked.
                if (pawnInfo == null) {
                    pawnParam = MonoSingleton<GameMgr>.Instance.GameTableData.GetCharacter(3);
                    cardData = new UICardItemData(pawnParam, GoodsType.Character, UICardItemData.eState.Use, OnBtnClickCard);
                    lUIEquipCard[slotIndex].Set(slotIndex, cardData);
                    lUIEquipCard[slotIndex].SetBlock();
                }
                else {
                    pawnParam = MonoSingleton<GameMgr>.Instance.GameTableData.GetCharacter(pawnInfo.ID);
                    cardData = new UICardItemData(pawnParam, GoodsType.Character, UICardItemData.eState.Use, OnBtnClickCard);
                    lUIEquipCard[slotIndex].Set(slotIndex, cardData);
                }
            }

            // 스탠드
            slotIndex = teamMemberCount;
            // Slot 3 shows the dice in use, looked up in the dice table by its ID.
            UserInfo.sDiceInfo diceInfo = myInfo.UseDiceInfo;
            DiceTable.Base.Param diceParam = MonoSingleton<GameMgr>.Instance.GameTableData.GetDice(diceInfo.ID);
            cardData = new UICardItemData(diceParam, GoodsType.Dice, UICardItemData.eState.Use, OnBtnClickCard);
            lUIEquipCard[slotIndex].Set(slotIndex, cardData);
        }

        public override void OnFinishedPopupHide() {
            base.OnFinishedPopupHide();
            MonoSingleton<UIMgr>.Instance.PopUI();
        }

        /// <summary>
        /// Only OnClick messages are handled, and other message types do nothing. The information
        /// dialog receives two opposite flags: one is true when another user is shown, the other is
        /// true for the local player.
        /// </summary>
        void OnBtnClickCard(UICardItemData data, int msgID) {
            UICardItem.eMsgType eMsg = (UICardItem.eMsgType)msgID;
            switch (eMsg) {
            case UICardItem.eMsgType.OnClick:
                UICardInfomation ui = MonoSingleton<UIMgr>.Instance.PushUI<UICardInfomation>("UICardInfomation", "Prefab/UI/Scene/Lobby/UICardInfomation.prefab");
                ui.SetShow(data.type, data.ID, otherInfo != null, otherInfo == null);
                break;
            }
        }


        public void OnMaxManaTooltip() {
            if (mIsShowManaTooltip) {
                HideManaTooltip();
            }
            else {
                // Both tooltips are closed first so only one is visible at a time.
                HideAllTooltip();

                goManaHelpTooltip.SetActive(true);
                mIsShowManaTooltip = true;
                // The tooltip starts at 0.1 scale and grows to full size in 0.1 seconds. The
                // OutBack ease overshoots slightly before settling.
                goManaHelpTooltip.transform.localScale = Vector3.one * 0.1f;
                goManaHelpTooltip.transform.DOScale(Vector3.one, 0.1f).SetEase(Ease.OutBack);

                // CancelInvoke drops every pending Invoke on this component, including a hide
                // scheduled for the other tooltip. The new hide is then scheduled by method name,
                // so renaming HideManaTooltip breaks it without a compile error.
                CancelInvoke();
                Invoke("HideManaTooltip", 3);
            }
        }

        public void OnArenaTooltip() {
            if (mIsShowArenaTooltip) {
                HideArenaTooltip();
            }
            else {
                HideAllTooltip();

                goArenaHelpTooltip.SetActive(true);
                mIsShowArenaTooltip = true;
                goArenaHelpTooltip.transform.localScale = Vector3.one * 0.1f;
                goArenaHelpTooltip.transform.DOScale(Vector3.one, 0.1f).SetEase(Ease.OutBack);

                // This cancels any pending hide, as in OnMaxManaTooltip, then schedules
                // HideArenaTooltip by name for three seconds later.
                CancelInvoke();
                Invoke("HideArenaTooltip", 3);
            }
        }

        /// <summary>
        /// Hides both tooltips and resets both flags, whatever their current state.
        /// </summary>
        void HideAllTooltip() {
            HideManaTooltip();
            HideArenaTooltip();
        }

        /// <summary>
        /// Called directly and also by name through Invoke, three seconds after the mana tooltip
        /// opens.
        /// </summary>
        public void HideManaTooltip() {
            goManaHelpTooltip.SetActive(false);
            mIsShowManaTooltip = false;
        }

        /// <summary>
        /// Called directly and also by name through Invoke, three seconds after the arena tooltip
        /// opens.
        /// </summary>
        public void HideArenaTooltip() {
            goArenaHelpTooltip.SetActive(false);
            mIsShowArenaTooltip = false;
        }
    }
}
