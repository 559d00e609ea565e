/*
 * Drives one card slot showing a character, dice or foothold. Set binds a UICardItemData, clears
 * the block, not-found and select-effect overlays, and then calls SetUI to lay out the icon, name,
 * level, grade backgrounds and the hold/max progress slider. A tap goes through OnBtnClick, which
 * marks the card selected, swaps the slider for a level-up or info button and reports to the
 * data's callBackSelectBtn; ReleaseSelect reverses that. The Is* flags and bSelect are read by
 * SetUI, the click handlers and ShowSelectable, so they must be set before Set for the layout to
 * reflect them.
 */
namespace DiceClient
{
    using System.Runtime.CompilerServices;
    using UnityEngine;

    public class UIEquipCardItem : MonoBehaviour
    {
        /// <summary>
        /// 존재하지 않는 카드일 때의 영역
        /// </summary>
        public UISprite spNotFoundPlane;
        /// <summary>
        /// Played and stopped through PlayAnim and StopAnim, which ShowSelectable drives.
        /// </summary>
        public Animation anim;

        /// <summary>
        /// 큰 아이콘
        /// </summary>
        public UISprite spIcon;
        /// <summary>
        /// Shown together with goFXMax by ActiveArrow when the held count fills the slider exactly.
        /// </summary>
        public GameObject goArrow;
        public GameObject goFXMax;
        public UITexture spHighlight;
        public UILabel lbName;
        public UISprite spSkill;
        public UIButton btnInfo;
        public UIButton btnLevelUp;
        /// <summary>
        /// Shown by OnBtnClick while the card is selected and hidden again by ReleaseSelect.
        /// </summary>
        public UISprite spSelectBG;
        public GameObject fxSelect;
        public UILabel lbLevel;
        /// <summary>
        /// Card data bound by Set, which also writes this GameObject into itemData.go so the data
        /// can reach its view.
        /// </summary>
        public UICardItemData itemData;
        /// <summary>
        /// Filled as holdAmount / maxAmount; kept hidden while the card is selected, so the
        /// level-up or info button can take its place.
        /// </summary>
        public UISlider sliderAmount;
        public UILabel lbSliderState;
        public UILabel lbPrice;
        /// <summary>
        /// This sprite and spSelectArrow are toggled only by ShowSelectable.
        /// </summary>
        public UISprite spSelectableBG;
        public UISprite spSelectArrow;

        [HideInInspector]
        public int index = -1;

        [Header("Grade BG")]
        public UISprite spCardBG;

        public UISprite spLevelBG;
        public UISprite spIconBG;
        public UISprite spSkillBG;
        public UISprite spNameBG;

        /// <summary>
        /// When false, SetUI hides the slider, and every path that would show it checks this flag
        /// first, so it stays hidden.
        /// </summary>
        private bool mIsShowSlider = true;
        /// <summary>
        /// When false, OnBtnClick skips all selection visuals and only forwards the tap if
        /// mIsEnableClickEvent is also set.
        /// </summary>
        private bool mIsEnableClick = true;
        private bool mIsEnableClickEvent;
        /// <summary>
        /// Gates whether OnBtnClick shows the level-up or info button on selection.
        /// </summary>
        private bool mIsButtonEnable = true;
        /// <summary>
        /// One-shot request set by ShowFxSelect and consumed by the next Set, which shows fxSelect
        /// once and clears it.
        /// </summary>
        private bool mIsShowFxSelect;

        /// <summary>
        /// True from OnBtnClick until ReleaseSelect; SetUI reads it to keep the slider hidden and
        /// pick a button when redrawing a selected card.
        /// </summary>
        private bool bSelect;
        /// <summary>
        /// Copied from Set; when true, ShowSelectable hides the slider while the selectable
        /// highlight is up and restores it afterwards.
        /// </summary>
        private bool bChangeSelectDepth;

        /// <summary>
        /// While this object is active, OnBtnClick ignores taps. Set hides it and SetBlock shows
        /// it.
        /// </summary>
        public GameObject goBlock;

        #region PROPERTY

        /// <summary>
        /// These accessors only store the flag; nothing is redrawn, so a change shows on the next
        /// Set, click or ShowSelectable.
        /// </summary>
        public bool IsShowSlider
        {
            set
            {
                mIsShowSlider = value;
            }

            get
            {
                return mIsShowSlider;
            }
        }

        public bool IsEnableClick
        {
            set
            {
                mIsEnableClick = value;
            }

            get
            {
                return mIsEnableClick;
            }
        }

        public bool IsEnableClickEvent
        {
            set
            {
                mIsEnableClickEvent = value;
            }

            get
            {
                return mIsEnableClickEvent;
            }
        }

        public bool IsButtonEnable
        {
            set
            {
                mIsButtonEnable = value;
            }

            get
            {
                return mIsButtonEnable;
            }
        }

        #endregion PROPERTY

        /// <summary>
        /// The overlay resets run before SetUI so a reused cell drops the block and not-found state
        /// of its previous data. SetBlock and SetNotFound therefore have to be called after Set, or
        /// Set clears them.
        /// </summary>
        public void Set(int idx, UICardItemData data, bool _bChangeSelectDepth = true)
        {
            this.index = idx;
            this.itemData = data;
            // Links the data back to this view object, overwriting any earlier owner.
            this.itemData.go = gameObject;
            this.bChangeSelectDepth = _bChangeSelectDepth;

            if (this.goBlock != null)
            {
                this.goBlock.SetActive(false);
            }

            if (null != this.spNotFoundPlane)
            {
                NGUITools.SetActive(this.spNotFoundPlane.gameObject, false);
            }

            // Consumes the one-shot ShowFxSelect request. The effect shows for this Set only, and
            // the next Set without a new request hides it.
            if (this.fxSelect != null)
            {
                if (this.mIsShowFxSelect)
                {
                    this.mIsShowFxSelect = false;
                    this.fxSelect.SetActive(true);
                }
                else
                {
                    this.fxSelect.SetActive(false);
                }
            }
            SetUI();
        }

        public void ShowFxSelect()
        {
            // Only records the request; the effect appears on the next Set.
            this.mIsShowFxSelect = true;
        }

        public void HideFxSelect()
        {
            // Clears any pending request and hides the effect at once, so the next Set will not
            // show it.
            this.mIsShowFxSelect = false;

            if (this.fxSelect != null)
            {
                this.fxSelect.SetActive(false);
            }
        }

        public void SetBlock()
        {
            // Meant to be called after Set. It shows goBlock, which makes OnBtnClick swallow taps,
            // and hides the slider; without goBlock it does nothing.
            if (this.goBlock != null)
            {
                this.goBlock.SetActive(true);

                if (this.mIsShowSlider && this.sliderAmount != null)
                {
                    this.sliderAmount.gameObject.SetActive(false);
                }
            }
        }

        public void SetNotFound()
        {
            if (this.spNotFoundPlane != null)
            {
                NGUITools.SetActive(this.spNotFoundPlane.gameObject, true);
            }
        }

        public void SetNotOpenedCard()
        {
            // These calls have no null checks, so all five grade background sprites must be
            // assigned in the inspector.
            NGUITools.SetActive(this.spCardBG.gameObject, false);
            NGUITools.SetActive(this.spLevelBG.gameObject, false);
            NGUITools.SetActive(this.spIconBG.gameObject, false);
            NGUITools.SetActive(this.spSkillBG.gameObject, false);
            NGUITools.SetActive(this.spNameBG.gameObject, false);
        }

        /// <summary>
        /// Finds the grade of a character in its base table, or of a dice through the material row
        /// of its DicePiece. The grade's enum name is appended to each sprite prefix: a normal
        /// grade gives "card_background_normal", "icon_level_normal" and so on.
        /// </summary>
        private void SetUIGrade()
        {
            if (spCardBG == null)
            {
                return;
            }

            string strGrade = string.Empty;
            GameData.eGrade eGrade = GameData.eGrade.normal;
            // Types other than Character and Dice leave eGrade at normal, which sets the name
            // outline colour.
            switch (itemData.type)
            {
                case GoodsType.Character:
                    {
                        CharacterTable.Base.Param data = MonoSingleton<GameMgr>.Instance.GameTableData.CharData.FindBase(itemData.ID);
                        eGrade = (GameData.eGrade)data.Grade;
                        strGrade = ((GameData.eGrade)data.Grade).ToString();
                    }
                    break;
                case GoodsType.Dice:
                    {
                        DiceTable.Base.Param dice = MonoSingleton<GameMgr>.Instance.GameTableData.GetDice(itemData.ID);
                        int nGrade = MonoSingleton<GameMgr>.Instance.GameTableData.GetMaterial(dice.DicePiece).Grade;
                        eGrade = (GameData.eGrade)nGrade;
                        strGrade = ((GameData.eGrade)nGrade).ToString();
                    }
                    break;
            }

            // The name label gets an 8-direction outline coloured by grade.
            lbName.effectDistance = new Vector2(2f, 2f);
            lbName.effectStyle = UILabel.Effect.Outline8;
            lbName.effectColor = Helper.GetGradeOutlineColor(eGrade);

            spCardBG.spriteName = "card_background_" + strGrade;
            spLevelBG.spriteName = "icon_level_" + strGrade;
            spIconBG.spriteName = "icon_circle_" + strGrade;
            spSkillBG.spriteName = "icon_skill_" + strGrade;
            spNameBG.spriteName = "nametap_" + strGrade;
        }

        private void SetUI()
        {
            if (itemData == null)
            {
                return;
            }

            // Hides the slider once up front when it is disabled; later branches all check
            // mIsShowSlider before showing it.
            if (false == mIsShowSlider && sliderAmount != null)
            {
                NGUITools.SetActive(sliderAmount.gameObject, false);
            }

            // An ID of zero or less is an empty slot. Everything is cleared, a placeholder sprite
            // is set, and the method returns before SetUIGrade, which would look the ID up in the
            // tables.
            if (itemData.ID <= 0)
            {
                if (spIcon != null)
                {
                    spIcon.atlas = MonoSingleton<UIMgr>.Instance.Lobby_New;
                    spIcon.spriteName = "charactercard_none";
                }

                if (lbName != null)
                {
                    lbName.text = string.Empty;
                }

                if (spNameBG != null)
                {
                    NGUITools.SetActive(spNameBG.gameObject, false);
                }

                if (spSkill != null)
                {
                    NGUITools.SetActive(spSkill.gameObject, false);
                }

                if (goArrow != null)
                {
                    ActiveArrow(false);
                }

                if (mIsShowSlider && sliderAmount != null)
                {
                    NGUITools.SetActive(sliderAmount.gameObject, false);
                }

                if (lbLevel != null)
                {
                    lbLevel.text = string.Empty;
                }

                if (btnLevelUp != null)
                {
                    NGUITools.SetActive(btnLevelUp.gameObject, false);
                }

                if (btnInfo != null)
                {
                    NGUITools.SetActive(btnInfo.gameObject, false);
                }

                return;
            }

            if (spNameBG != null)
            {
                NGUITools.SetActive(spNameBG.gameObject, true);
            }

            SetUIGrade();

            int nMaxCnt = -1;
            int nHoldCnt = -1;
            switch (itemData.type)
            {
                case GoodsType.Character:
                    {
                        // Characters show both the level and skill backgrounds.
                        NGUITools.SetActive(spLevelBG.gameObject, true);
                        NGUITools.SetActive(spSkillBG.gameObject, true);

                        if (mIsShowSlider && sliderAmount != null)
                        {
                            // The slider is visible only while unselected, because a selected card
                            // shows a button in its place.
                            NGUITools.SetActive(sliderAmount.gameObject, !bSelect);
                        }

                        spIcon.atlas = MonoSingleton<UIMgr>.Instance.CharacterPortrait;
                        // The skill icon comes from the skill table entry for this character,
                        // including its atlas.
                        SkillTable.Base.Param charSkillInfo = MonoSingleton<GameMgr>.Instance.GameTableData.GetCharacterSkill(itemData.ID);
                        spSkill.atlas = MonoSingleton<UIMgr>.Instance.GetAtlas(charSkillInfo.AtlasName);
                        spSkill.spriteName = charSkillInfo.SkillIcon;

                        if (itemData.level <= 0)
                        {
                            lbLevel.text = string.Empty;
                        }
                        else
                        {
                            lbLevel.text = Helper.Bold("" + itemData.level);
                        }

                        nHoldCnt = itemData.holdAmount;
                        nMaxCnt = itemData.maxAmount;

                        // The fill ratio is used only when maxAmount is positive, which also keeps
                        // the division off zero. For example, 3 held of 10 gives 0.3, a yellow bar
                        // and the label "3 / 10"; 10 of 10 gives exactly 1.0, a green bar and the
                        // arrow.
                        if (mIsShowSlider && sliderAmount != null && nMaxCnt > 0)
                        {
                            sliderAmount.value = (float)itemData.holdAmount / (float)itemData.maxAmount;
                            if (sliderAmount.value == 1.0f)
                            {
                                if (null != goArrow)
                                {
                                    ActiveArrow(true);
                                }

                                ((UISprite)(sliderAmount.foregroundWidget)).spriteName = "gauge_glass_bar_green";
                            }
                            else
                            {
                                if (null != goArrow)
                                {
                                    ActiveArrow(false);
                                }

                                ((UISprite)(sliderAmount.foregroundWidget)).spriteName = "gauge_glass_bar_yellow";
                            }

                            lbSliderState.text = Helper.Bold(string.Format("{0} / {1}", itemData.holdAmount, itemData.maxAmount));
                            lbSliderState.color = Color.white;
                        }
                        else
                        {
                            if (null != goArrow)
                            {
                                ActiveArrow(false);
                            }

                            if (mIsShowSlider && sliderAmount != null)
                            {
                                ((UISprite)(sliderAmount.foregroundWidget)).spriteName = "gauge_glass_bar_red";
                                sliderAmount.value = 1.0f;
                            }

                            if (lbSliderState != null)
                            {
                                if (itemData.holdAmount <= 0)
                                {
                                    lbSliderState.text = "-";
                                }
                                else
                                {
                                    lbSliderState.text = Helper.Bold(string.Format("{0}", itemData.holdAmount));
                                }

                                lbSliderState.color = new Color(200.0f / 255.0f, 200.0f / 255.0f, 200.0f / 255.0f);
                            }
                        }
                    }
                    break;
                // Same layout as characters, except that the skill background is hidden and the
                // icon comes from the dice atlas.
                case GoodsType.Dice:
                    {
                        NGUITools.SetActive(spLevelBG.gameObject, true);
                        NGUITools.SetActive(spSkillBG.gameObject, false);

                        if (mIsShowSlider && sliderAmount != null)
                        {
                            NGUITools.SetActive(sliderAmount.gameObject, !bSelect);
                        }

                        spIcon.atlas = MonoSingleton<UIMgr>.Instance.DiceIcon;

                        if (itemData.level <= 0)
                        {
                            lbLevel.text = string.Empty;
                        }
                        else
                        {
                            lbLevel.text = Helper.Bold("" + itemData.level);
                        }

                        nHoldCnt = itemData.holdAmount;
                        nMaxCnt = itemData.maxAmount;

                        if (mIsShowSlider && sliderAmount != null && nMaxCnt > 0)
                        {
                            sliderAmount.value = (float)itemData.holdAmount / (float)itemData.maxAmount;
                            if (sliderAmount.value == 1.0f)
                            {
                                if (null != goArrow)
                                {
                                    ActiveArrow(true);
                                }

                                ((UISprite)(sliderAmount.foregroundWidget)).spriteName = "gauge_glass_bar_green";
                            }
                            else
                            {
                                if (null != goArrow)
                                {
                                    ActiveArrow(false);
                                }

                                ((UISprite)(sliderAmount.foregroundWidget)).spriteName = "gauge_glass_bar_yellow";
                            }

                            lbSliderState.text = Helper.Bold(string.Format("{0} / {1}", itemData.holdAmount, itemData.maxAmount));
                            lbSliderState.color = Color.white;
                        }
                        else
                        {
                            if (null != goArrow)
                            {
                                ActiveArrow(false);
                            }

                            if (mIsShowSlider && sliderAmount != null)
                            {
                                ((UISprite)(sliderAmount.foregroundWidget)).spriteName = "gauge_glass_bar_red";
                                sliderAmount.value = 1.0f;
                            }

                            if (lbSliderState != null)
                            {
                                if (itemData.holdAmount <= 0)
                                {
                                    lbSliderState.text = "-";
                                }
                                else
                                {
                                    lbSliderState.text = Helper.Bold(string.Format("{0}", itemData.holdAmount));
                                }

                                lbSliderState.color = new Color(200.0f / 255.0f, 200.0f / 255.0f, 200.0f / 255.0f);
                            }
                        }
                    }
                    break;
                case GoodsType.Foothold:
                    {
                        // Footholds have no level text, skill icon or slider.
                        lbLevel.text = string.Empty;
                        NGUITools.SetActive(spSkill.gameObject, false);

                        if (mIsShowSlider && sliderAmount != null)
                        {
                            NGUITools.SetActive(sliderAmount.gameObject, false);
                        }
                    }
                    break;
            }

            // Fields shared by every type. Any level of zero or less hides the level background,
            // and that includes every foothold.
            spIcon.spriteName = itemData.spriteName;
            lbName.text = Helper.Bold(itemData.name);
            if (itemData.level > 0)
            {
                lbLevel.text = Helper.Bold("" + itemData.level);
            }
            else
            {
                NGUITools.SetActive(spLevelBG.gameObject, false);
            }

            // NotFound and Lock clear the slider label and hide the slider even when mIsShowSlider
            // is true; Buyable and Holding keep what the type branch set.
            switch (itemData.state)
            {
                case UICardItemData.eState.Buyable:
                    break;
                case UICardItemData.eState.Holding:
                    break;
                case UICardItemData.eState.NotFound:
                case UICardItemData.eState.Lock:
                    {
                        lbSliderState.text = string.Empty;
                        NGUITools.SetActive(sliderAmount.gameObject, false);
                    }
                    break;
            }

            // Redraws a selected card with the same button rule as OnBtnClick: level-up when
            // upgradable, or when enough cards are held but gold is short; otherwise info. For
            // example, enough cards but too little gold still shows level-up. Unlike OnBtnClick,
            // this branch does not consult mIsButtonEnable.
            if (bSelect)
            {
                if (itemData.IsUpgradable() || (false == itemData.IsLackCard() && itemData.IsLackGold()))
                {
                    if (btnLevelUp != null)
                    {
                        NGUITools.SetActive(btnLevelUp.gameObject, true);
                    }

                    if (btnInfo != null)
                    {
                        NGUITools.SetActive(btnInfo.gameObject, false);
                    }
                }
                else
                {
                    if (btnLevelUp != null)
                    {
                        NGUITools.SetActive(btnLevelUp.gameObject, false);
                    }

                    if (btnInfo != null)
                    {
                        NGUITools.SetActive(btnInfo.gameObject, true);
                    }
                }
            }
        }

        /// <summary>
        /// Runs in order: the block check, then forwarding when clicks are disabled, then selection
        /// and the callback.
        /// </summary>
        public void OnBtnClick()
        {
            // A blocked card swallows the tap entirely, including the callback.
            if (goBlock != null && goBlock.activeSelf)
            {
                return;
            }

            // With clicks disabled the card is not selected; the OnClick code is forwarded only
            // when IsEnableClickEvent is set.
            if (false == mIsEnableClick)
            {
                if (mIsEnableClickEvent && this.itemData.callBackSelectBtn != null)
                {
                    itemData.callBackSelectBtn(itemData, (int)eMsgType.OnClick);
                }
                return;
            }

            if (itemData == null)
            {
                return;
            }

            // Recorded so that a later SetUI keeps the selected layout.
            bSelect = true;

            NGUITools.SetActive(this.spSelectBG.gameObject, true);

            if (mIsShowSlider && sliderAmount != null)
            {
                NGUITools.SetActive(sliderAmount.gameObject, false);
            }

            if (mIsButtonEnable)
            {
                // Only the chosen button is turned on here; the other one is not hidden, so this
                // depends on ReleaseSelect having hidden both.
                if (itemData.IsUpgradable() || (false == itemData.IsLackCard() && itemData.IsLackGold()))
                {
                    if (btnLevelUp != null)
                    {
                        NGUITools.SetActive(btnLevelUp.gameObject, true);
                    }
                }
                else
                {
                    if (btnInfo != null)
                    {
                        NGUITools.SetActive(btnInfo.gameObject, true);
                    }
                }
            }

            // The callback runs last, so the handler sees the card already in its selected state.
            if (this.itemData.callBackSelectBtn != null)
            {
                this.itemData.callBackSelectBtn(this.itemData, (int)eMsgType.OnClick);
            }
        }

        public void ReleaseSelect()
        {
            // Hides both buttons and the select background. The slider comes back only for
            // characters and dice, since footholds never show it.
            bSelect = false;

            NGUITools.SetActive(this.spSelectBG.gameObject, false);

            if (btnInfo != null)
            {
                NGUITools.SetActive(btnInfo.gameObject, false);
            }

            if (btnLevelUp != null)
            {
                NGUITools.SetActive(btnLevelUp.gameObject, false);
            }

            if (mIsShowSlider && sliderAmount != null)
            {
                if (itemData.type == GoodsType.Character || itemData.type == GoodsType.Dice)
                {
                    NGUITools.SetActive(sliderAmount.gameObject, true);
                }
            }
        }

        /// <summary>
        /// 업그레이드 버튼
        /// </summary>
        public void OnBtnLevelup()
        {
            // Only forwards the OnBtnLevelup code; the level-up itself is up to the callback.
            if (this.itemData.callBackSelectBtn != null)
            {
                this.itemData.callBackSelectBtn(this.itemData, (int)eMsgType.OnBtnLevelup);
            }
        }

        public void OnBtnInfo()
        {
            // Forwards the OnBtnInfo code through the same callback that tap and level-up use.
            if (this.itemData.callBackSelectBtn != null)
            {
                this.itemData.callBackSelectBtn(this.itemData, (int)eMsgType.OnBtnInfo);
            }
        }

        /// <summary>
        /// true shows the selectable background and arrow and plays the "CardChange" clip; false
        /// hides them and stops the animation. The slider is toggled only when bChangeSelectDepth
        /// is set.
        /// </summary>
        public void ShowSelectable(bool flag)
        {
            if (flag)
            {
                NGUITools.SetActive(this.spSelectableBG.gameObject, true);
                NGUITools.SetActive(this.spSelectArrow.gameObject, true);

                if (bChangeSelectDepth)
                {
                    if (mIsShowSlider && sliderAmount != null)
                    {
                        NGUITools.SetActive(sliderAmount.gameObject, false);
                    }
                }

                PlayAnim("CardChange");
            }
            else
            {
                NGUITools.SetActive(this.spSelectableBG.gameObject, false);
                NGUITools.SetActive(this.spSelectArrow.gameObject, false);

                if (bChangeSelectDepth)
                {
                    if (mIsShowSlider && sliderAmount != null)
                    {
                        NGUITools.SetActive(sliderAmount.gameObject, true);
                    }
                }

                StopAnim();
            }
        }

        public void PlayAnim(string clipName)
        {
            // The component is enabled so the named clip can run, and playAutomatically is turned
            // off so its default clip does not start on its own.
            this.anim.enabled = true;
            this.anim.playAutomatically = false;
            this.anim.Play(clipName);
        }

        public void StopAnim()
        {
            Helper.StopInit(this.anim);
        }

        public void ActiveArrow(bool bActive)
        {
            // goArrow is dereferenced without a check, and every caller tests it first; goFXMax is
            // optional.
            NGUITools.SetActive(this.goArrow.gameObject, bActive);

            if (this.goFXMax != null)
            {
                this.goFXMax.SetActive(bActive);
            }
        }

        /// <summary>
        /// Sent as the int second argument of callBackSelectBtn so one handler can tell a card tap,
        /// the level-up button and the info button apart.
        /// </summary>
        public enum eMsgType
        {
            OnClick = 1,
            OnBtnLevelup = 2,
            OnBtnInfo = 3
        }
    }
}
