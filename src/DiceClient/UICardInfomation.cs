/*
 * Drives a lobby dialog that shows one character or dice card: its name, grade sprites, level,
 * stat rows, skill text, a 3D model and, when allowed, a level-up button with price and reward.
 * SetShow stores the card type and index, then OnInit rebuilds itemData from table and user data,
 * InitUI fills the widgets and the Load coroutine spawns the pawn or the two dice. Level-up
 * requests go to the server; the events subscribed in Start answer with an effect and a delayed
 * UpdateLevelUp that refreshes the whole view. Prev and next swap cards through ChangeShow, which
 * calls Finish to tear down models and effects before building the next card. The flags
 * mIsLoading, mIsChangeShow, bAnimPlaying and bSendUserLevelUp gate navigation and closing while
 * work is still in flight.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DiceClient;

namespace DiceClient
{
    /// <summary>
    /// Hooks into UIDialog through overrides: OnShow, OnInit, OnFinishedPopupHide and OnDisableUI
    /// call the base version first, while OnBtnClose calls it only after all of its guards pass.
    /// </summary>
    public class UICardInfomation : UIDialog
    {
        public UILabel lbGold;
        public UILabel lbDia;
        public UILabel lbUserLevel;
        public Animation expAnim;
        public UISlider sliderExp;
        public UILabel lbSliderExp;
        public GameObject goPreviewObjs;
        public GameObject goAbilitiesObjs;
        public GameObject goChargeMana;
        public GameObject goCardInfoObjs;
        public GameObject goDicesPos;
        public UIGrid gridStatus;
        public UILabel lbCardName;
        public UILabel lbCardLevel;
        public UISprite spLevelBG;
        public UISprite spFootholdBG;
        public UILabel lbChargeMana;
        public UISprite spSkillIcon;
        public UILabel lbSkillCost;
        public UILabel lbSkillName;
        public UILabel lbSkillDesc;
        public GameObject goSkillInfo;
        public GameObject goDIceInfo;
        public GameObject goReward;
        public UILabel lbRewardName;
        public UISprite spRewardItemIcon;
        public UILabel lbRewardCount;
        public UIButton btnPrev;
        public UIButton btnNext;
        public UIButton btnCancel;
        public UIButton btnLevelup;
        public UILabel lbLevelupName;
        public UILabel lbLevelupPrice;
        public UISprite spPriceIcon;
        public UISlider sliderAmount;
        public UILabel lbSlider;
        /// <summary>
        /// Rebuilt by UpdateCardItem on every OnInit and set to null by Finish; InitUI, OnInit,
        /// OnBtnPrev and OnLevelUp return early while it is null.
        /// </summary>
        public UICardItemData itemData;
        /// <summary>
        /// Every entry is switched off by Finish whenever a card is torn down.
        /// </summary>
        public GameObject[] disableGameObjects;
        /// <summary>
        /// Number of status rows InitUI instantiates once; SetCharaStatus and SetDiceStatus fill at
        /// most four of them, one per positive stat, and hide the rest.
        /// </summary>
        const int maxStatusCount = 19;
        /// <summary>
        /// Stays null until the first InitUI call that has a non-null itemData.
        /// </summary>
        UIPlayerDetailStatusItem_2[] lUIStatus;

        /// <summary>
        /// Empty parents that hold the two display dice at fixed poses; Load creates each one only
        /// when its slot is null, and ReleaseObject does not destroy them, so their positions come
        /// from the first Load that created them.
        /// </summary>
        GameObject[] dicesAnimDummy = new GameObject[2];
        /// <summary>
        /// The card's two display dice, slots 0 and 1; ReleaseObject destroys them and nulls the
        /// slots so the next Load spawns fresh ones.
        /// </summary>
        Dice[] dices = new Dice[2];
        /// <summary>
        /// A separate pair used only by the rolling preview; Update and ShowDices drive them, and
        /// ReleasePreViewDice nulls them, which also ends the re-roll loop in Update.
        /// </summary>
        Dice[] previewDices = new Dice[2];

        /// <summary>
        /// Delays Update passes when it restarts a finished preview roll: ShowDices waits
        /// remainTime, hides the dice, then waits waitTime before rolling. ShowDicePreView passes
        /// zero for both on the first roll.
        /// </summary>
        float remainTime = 1.0f;
        float waitTime = 1.0f;
        /// <summary>
        /// Added to each preview die's computed spot in SetDiceDirection, both for its position and
        /// its InitialPos.
        /// </summary>
        Vector3 previewDiceOffsetPos = new Vector3(1.5f, 0f, -1.5f);
        /// <summary>
        /// When false, UpdateCardItem forces the NotFound state and OnInit hides the reward and
        /// level-up widgets, so the card is shown as information only.
        /// </summary>
        bool mActiveLevelup = true;

        /// <summary>
        /// Set to StartRoll by ShowDices and to EndRoll by Update once both preview dice report
        /// End; switching to EndRoll keeps Update from starting a second roll for the same finished
        /// pair.
        /// </summary>
        Player.eState DiceState
        {
            get;
            set;
        }

        /// <summary>
        /// The two card level-up replies start the level-up animation through ResCharacterLvUp and
        /// ResDiceLvUp; the account level-up event opens the level-up window through OnUserLvUp.
        /// </summary>
        void Start()
        {
            Events.Subscribe(EventEnum.OnCharacterLvUp, ResCharacterLvUp);

            Events.Subscribe(EventEnum.OnDiceLvUp, ResDiceLvUp);

            Events.Subscribe(EventEnum.OnUserLvUp, OnUserLvUp);

        }

        // Update is called once per frame
        void Update()
        {
            // Preview loop: the first frame both preview dice are finished, the state flips to
            // EndRoll so this fires once per roll. Random.Range with int arguments excludes its
            // upper bound, so each die gets 1, 2, 3 or 4.
            if (previewDices[0] != null && previewDices[1] != null &&
                DiceState == Player.eState.StartRoll &&
                previewDices[0].End == true && previewDices[1].End == true)
            {
                DiceState = Player.eState.EndRoll;
                StartCoroutine(ShowDices(new int[] { UnityEngine.Random.Range(1, 5), UnityEngine.Random.Range(1, 5) }, -1, remainTime, waitTime));
            }

            // On Windows and macOS editor and player builds NGUI's hover flag decides; on other
            // platforms UI counts as hit only while a touch is down and the first touch position
            // raycasts onto an NGUI widget.
            bool isOverUI = false;
            if (
                Application.platform == RuntimePlatform.WindowsEditor ||
                Application.platform == RuntimePlatform.WindowsPlayer ||
                Application.platform == RuntimePlatform.OSXEditor ||
                Application.platform == RuntimePlatform.OSXPlayer
                )
            {
                isOverUI = UICamera.isOverUI;
            }
            else
            {
                isOverUI = Input.touchCount > 0 && UICamera.Raycast(Input.GetTouch(0).position);
            }

            // A press that lands on UI never reaches the 3D picking below.
            if (isOverUI)
                return;

            //Player Select Anim
            if (Input.GetMouseButtonDown(0))
            {
                // Ray from the card camera; the mask 1 << 11 limits hits to colliders on layer 11,
                // and a hit object carrying a Pawn plays its lobby select animation.
                Ray ray = MonoSingleton<LobbyScene>.Instance.CardInfoCamera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << 11))
                {
                    Pawn player = hit.transform.GetComponent<Pawn>();

                    if (player != null)
                    {
                        player.PlayLobbySelectAnim();
                    }
                }
            }
        }

        public void SetShow(GoodsType type, int index, bool bHideNextBtn = false, bool activeLevelup = true)
        {
            goodsType = type;
            cardIndex = index;
            mActiveLevelup = activeLevelup;

            // Decides the prev and next behaviour: deck cards cycle through the deck, other cards
            // step through the tables.
            mIsDeckCard = MonoSingleton<GameMgr>.Instance.MyInfo.GetDeck().Contain(goodsType, cardIndex);

            goPreviewObjs.SetActive(false);
            goAbilitiesObjs.SetActive(true);

            // Stops any Load, ChangeShow or preview coroutine left from a previous card before
            // OnInit starts a new Load. OnInit reads goodsType and cardIndex, so they must be set
            // above first; OnShow afterwards runs InitUI a second time with false.
            StopAllCoroutines();

            btnPrev.gameObject.SetActive(!bHideNextBtn);
            btnNext.gameObject.SetActive(!bHideNextBtn);

            OnInit();
            UpdateUserInfo();
            OnShow();
        }

        /// <summary>
        /// Runs InitUI after the base show so the widgets match itemData; with false, pawn.Active
        /// receives true as its second argument.
        /// </summary>
        public override void OnShow()
        {
            base.OnShow();

            InitUI(false);
        }

        /// <summary>
        /// Fades four roots to alpha 0 over 0.3 s, builds the new card, then fades back to 1.
        /// mIsChangeShow stays true for the whole 0.6 s, so prev, next and close ignore presses
        /// until the fade-in ends.
        /// </summary>
        IEnumerator ChangeShow(GoodsType type, int index)
        {
            mIsChangeShow = true;
            goodsType = type;
            cardIndex = index;

            float changeFade = 0.3f;

            // Finish nulls itemData and destroys the models and effects, but leaves goodsType and
            // cardIndex, set just above, for the OnInit call after the fade.
            Finish();

            TweenAlpha.Begin(MonoSingleton<UIMgr>.Instance.UIFrontRoot, changeFade, 0);
            TweenAlpha.Begin(goPreviewObjs, changeFade, 0);
            TweenAlpha.Begin(goAbilitiesObjs, changeFade, 0);
            TweenAlpha.Begin(goCardInfoObjs, changeFade, 0);

            yield return new WaitForSeconds(changeFade);

            TweenAlpha.Begin(MonoSingleton<UIMgr>.Instance.UIFrontRoot, changeFade, 1);
            TweenAlpha.Begin(goPreviewObjs, changeFade, 1);
            TweenAlpha.Begin(goAbilitiesObjs, changeFade, 1);
            TweenAlpha.Begin(goCardInfoObjs, changeFade, 1);

            // Returns to the stats view in case the preview group was open on the previous card.
            goPreviewObjs.SetActive(false);
            goAbilitiesObjs.SetActive(true);

            OnInit();
            OnShow();
            yield return new WaitForSeconds(changeFade);

            mIsChangeShow = false;
        }

        public void OnBtnPrev()
        {
            if (mIsChangeShow || mIsLoading)
                return;

            if (bAnimPlaying == true)
            {
                SkipAnim();
                return;
            }

            if (itemData == null)
                return;

            // Deck walk backwards: each character slot steps to the one before it, slot 0 steps to
            // the dice, and the dice step to characterIDs[2]; with three slots the order is 2, 1,
            // 0, dice, 2. Cards outside the deck step to the previous row of the character or dice
            // table.
            GoodsType type = GoodsType.Character;
            int index = 0;
            if (mIsDeckCard)
            {
                UserInfo.sDeckInfo deck = MonoSingleton<GameMgr>.Instance.MyInfo.GetDeck();
                switch (itemData.type)
                {
                    case GoodsType.Character:
                        {
                            CharacterTable.Base.Param _temp = MonoSingleton<GameMgr>.Instance.GameTableData.GetPrevCharacter(itemData.ID);
                            int charaSlot = deck.GetCharaSlot(itemData.ID);
                            charaSlot--;
                            if (charaSlot < 0)
                            {
                                type = GoodsType.Dice;
                                index = deck.diceID;
                            }
                            else
                            {
                                type = GoodsType.Character;
                                index = deck.characterIDs[charaSlot];
                            }
                        }
                        break;
                    case GoodsType.Dice:
                        type = GoodsType.Character;
                        index = deck.characterIDs[2];
                        break;
                }
            }
            else
            {
                switch (itemData.type)
                {
                    case GoodsType.Character:
                        {
                            CharacterTable.Base.Param _temp = MonoSingleton<GameMgr>.Instance.GameTableData.GetPrevCharacter(itemData.ID);
                            type = GoodsType.Character;
                            index = _temp.Index;
                        }
                        break;
                    case GoodsType.Dice:
                        {
                            DiceTable.Base.Param _temp = MonoSingleton<GameMgr>.Instance.GameTableData.GetPrevDice(itemData.ID);
                            type = GoodsType.Dice;
                            index = _temp.Index;
                        }
                        break;
                }
            }

            // Cancels coroutines and pending Invoke calls of the current card, such as preview
            // rolls, UpdateLevelUp or a delayed CheckUserLevelUp, before anything changes.
            StopAllCoroutines();
            CancelInvoke();

            // A pending account level-up keeps the current card: CheckUserLevelUp sets
            // bSendUserLevelUp and clears the effects instead of letting the switch start.
            bool isLevelUp = CheckUserLevelUp();
            if (isLevelUp == true)
                return;

            StartCoroutine(ChangeShow(type, index));
        }

        /// <summary>
        /// Same guards and flow as OnBtnPrev, stepping forwards instead.
        /// </summary>
        public void OnBtnNext()
        {
            if (mIsChangeShow || mIsLoading)
                return;

            if (bAnimPlaying == true)
            {
                SkipAnim();
                return;
            }

            GoodsType type = GoodsType.Character;
            int index = 0;

            // Deck walk forwards: slot + 1 reaching Constants.MAX_PAWN_COUNT moves to the dice,
            // and the dice move to characterIDs[0]; with three slots, slot 2 goes to the dice and
            // the dice go to slot 0.
            if (mIsDeckCard)
            {
                UserInfo.sDeckInfo deck = MonoSingleton<GameMgr>.Instance.MyInfo.GetDeck();
                switch (itemData.type)
				{
					case GoodsType.Character:
						{
                            CharacterTable.Base.Param _temp = MonoSingleton<GameMgr>.Instance.GameTableData.GetPrevCharacter(itemData.ID);
                            int charaSlot = deck.GetCharaSlot(itemData.ID);
                            charaSlot++;
                            if (charaSlot >= Constants.MAX_PAWN_COUNT)
							{
								type = GoodsType.Dice;
                                index = deck.diceID;
							}
							else
							{
								type = GoodsType.Character;
                                index = deck.characterIDs[charaSlot];
							}
						}
						break;
					case GoodsType.Dice:
						type = GoodsType.Character;
						index = deck.characterIDs[0];
						break;
				}
            }
            else
            {
                // Outside the deck the next row of the character or dice table is taken.
                switch (itemData.type)
                {
                    case GoodsType.Character:
                        {
                            CharacterTable.Base.Param _temp = MonoSingleton<GameMgr>.Instance.GameTableData.GetNextCharacter(itemData.ID);
                            type = GoodsType.Character;
                            index = _temp.Index;
                        }
                        break;
                    case GoodsType.Dice:
                        {
                            DiceTable.Base.Param _temp = MonoSingleton<GameMgr>.Instance.GameTableData.GetNextDice(itemData.ID);
                            type = GoodsType.Dice;
                            index = _temp.Index;
                        }
                        break;
                }
            }

            StopAllCoroutines();
            CancelInvoke();

            bool isLevelUp = CheckUserLevelUp();
            if (isLevelUp == true)
                return;

            StartCoroutine(ChangeShow(type, index));
        }

        /// <summary>
        /// 유저 골드 다이아 경험치를 갱신한다
        /// </summary>
        public void UpdateUserInfo(bool rollEffect = false)
        {
            Helper.StopInit(lbGold.GetComponent<Animation>());
            Helper.StopInit(lbDia.GetComponent<Animation>());
            Helper.StopInit(lbSliderExp.GetComponent<Animation>());

            // With rollEffect the gold and dia labels count towards the new values through
            // MoveToTime; without it InitValue sets them at once.
            if (rollEffect == true)
            {
                lbGold.GetComponent<NumberRollEffect>().MoveToTime(MonoSingleton<GameMgr>.Instance.MyInfo.Gold);
                lbDia.GetComponent<NumberRollEffect>().MoveToTime(MonoSingleton<GameMgr>.Instance.MyInfo.Dia);
            }
            else
            {
                lbGold.GetComponent<NumberRollEffect>().InitValue(MonoSingleton<GameMgr>.Instance.MyInfo.Gold);
                lbDia.GetComponent<NumberRollEffect>().InitValue(MonoSingleton<GameMgr>.Instance.MyInfo.Dia);
            }

            UserInfo info = MonoSingleton<GameMgr>.Instance.MyInfo;

            lbUserLevel.text = string.Format("{0}", info.Level);

            // The bar shows progress inside the current level by subtracting the current level
            // row's EXP from the next one. With no row for level + 1 (max level) the bar is full
            // and the label shows the total Exp with no "/" suffix.
            EXPTable.Level.Param _prevData = MonoSingleton<GameMgr>.Instance.GameTableData.ExpData.FindLevel(info.Level);
            EXPTable.Level.Param _nextData = MonoSingleton<GameMgr>.Instance.GameTableData.ExpData.FindLevel(info.Level + 1);
            if (_nextData == null)             //1. 최대 레벨일때
            {
                int totalExp = info.Exp;

                sliderExp.value = 1;
                lbSliderExp.GetComponent<NumberRollEffect>().AddString = string.Empty;
                if (rollEffect == true)
                {
                    lbSliderExp.GetComponent<NumberRollEffect>().MoveToTime(totalExp);
                }
                else
                {
                    lbSliderExp.GetComponent<NumberRollEffect>().InitValue(totalExp);
                }
            }
            else
            {
                // Worked example: current row EXP 1000, next row 1500, user Exp 1200 gives a span
                // of 500 and progress Clamp(200, 0, 500) = 200, so the bar is 0.4 and the label
                // reads 200/500. The ulong bound selects Mathf's float overload, and the result is
                // cast back to int. Without a current row, raw Exp is shown against the next row's
                // EXP.
                ulong _extractExp = 0;
                int _totalExp = info.Exp;
                int _toBeExp = 0;

                if (_prevData != null)
                {
                    _extractExp = (ulong)_nextData.EXP - (ulong)_prevData.EXP;
                    _toBeExp = (int)Mathf.Clamp(info.Exp - _prevData.EXP, 0, _extractExp);
                }
                else
                {
                    _toBeExp = info.Exp;
                    _extractExp = (ulong)_nextData.EXP;
                }

                sliderExp.value = (float)_toBeExp / (float)_extractExp;
                lbSliderExp.GetComponent<NumberRollEffect>().AddString = "/" + _extractExp;
                if (rollEffect == true)
                {
                    lbSliderExp.GetComponent<NumberRollEffect>().MoveToTime(_toBeExp);
                }
                else
                {
                    lbSliderExp.GetComponent<NumberRollEffect>().InitValue(_toBeExp);
                }
            }
        }

        /// <summary>
        /// bAnimPlaying is true from a level-up reply until UpdateLevelUp or SkipAnim; while it is
        /// set, navigation and close call SkipAnim instead. bSendUserLevelUp blocks closing until
        /// OnUserLvUp clears it; bPlayPaticle keeps SkipAnim from starting the exp particle a
        /// second time.
        /// </summary>
        bool bAnimPlaying = false;
        bool bSendUserLevelUp = false;
        bool bPlayPaticle = false;
        /// <summary>
        /// Answers the base hook by refreshing the currency and exp labels without the roll effect.
        /// </summary>
        public override void SetImmedUserInfo()
        {
            UpdateUserInfo();
        }

        /// <summary>
        /// The selected card, written by SetShow and ChangeShow and read by UpdateCardItem.
        /// </summary>
        GoodsType goodsType;
        int cardIndex;

        // Card Data Info 찾기
        void UpdateCardItem()
        {
            // Builds itemData from the table row for cardIndex plus ownership: Use when owned and
            // in use, Holding when owned only, NotFound otherwise; turning level-up off forces
            // NotFound whatever is owned.
            switch (goodsType)
            {
                case GoodsType.Character:
                    {
                        CharacterTable.Base.Param _info = MonoSingleton<GameMgr>.Instance.GameTableData.GetCharacter(cardIndex);

                        UICardItemData.eState _state = UICardItemData.eState.NotFound;
                        int _characterIndex = cardIndex;
                        int _characterLv = -1;

                        if (MonoSingleton<GameMgr>.Instance.MyInfo.ContainCharacter(_characterIndex) == true)
						{
							UserInfo.sCharacterInfo _charInfo = MonoSingleton<GameMgr>.Instance.MyInfo.GetCharacterInfo(_characterIndex);
                            _characterLv = _charInfo.level;

							//3-1.해당 카드와 일치하는 캐릭터가 있다면
							if (MonoSingleton<GameMgr>.Instance.MyInfo.UseCharacter(_characterIndex) == true)
							{
								//해당 캐릭터를 사용중이면
								_state = UICardItemData.eState.Use;
							}
							else
							{
								//해당 캐릭터를 가지고 있는 경우
								_state = UICardItemData.eState.Holding;
							}
						}
						else
						{
							//가지고 있지 않은 경우
							_state = UICardItemData.eState.NotFound;
						}

                        if(mActiveLevelup == false)
                        {
                            _state = UICardItemData.eState.NotFound;
                        }

                        itemData = new UICardItemData(_info, goodsType, _state, null);
                    }
                    break;
                case GoodsType.Dice:
                    {
                        DiceTable.Base.Param _info = MonoSingleton<GameMgr>.Instance.GameTableData.GetDice(cardIndex);

                        UICardItemData.eState _state = UICardItemData.eState.NotFound;

                        int _diceIndex = cardIndex;
                        // Dice ownership is a lookup in listDiceInfo by table Index, and a die
                        // counts as in use when that Index equals UseDiceInfo's ID.
                        UserInfo.sDiceInfo diceInfo = MonoSingleton<GameMgr>.Instance.MyInfo.listDiceInfo.Find(x => x.ID == _info.Index);
                        int _diceLv = -1;

                        if (diceInfo == null)
                        {
                            _state = UICardItemData.eState.NotFound;
                        }
                        else
                        {
                            _diceLv = diceInfo.level;

                            if (MonoSingleton<GameMgr>.Instance.MyInfo.UseDiceInfo.ID == _info.Index)
                            {
                                _state = UICardItemData.eState.Use;
                            }
                            else
                            {
                                _state = UICardItemData.eState.Holding;
                            }
                        }

                        if (mActiveLevelup == false)
                        {
                            _state = UICardItemData.eState.NotFound;
                        }

                        itemData = new UICardItemData(_info, goodsType, _state, null);
                    }
                    break;
            }
        }

        /// <summary>
        /// 유저 아이템 상세 정보 UI초기화
        /// </summary>
        void InitUI(bool noChangeCharaAnim)
        {
            // Nothing to draw without card data, which is the case after Finish.
            if (itemData == null)
                return;

            // Status rows are created once, parented under the grid with a reset local transform,
            // and given the grid's layer so they render with it.
            if (lUIStatus == null)
            {
                lUIStatus = new UIPlayerDetailStatusItem_2[maxStatusCount];
                for (int i = 0; i < lUIStatus.Length; i++)
                {
                    GameObject goStatus = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/UI/Scene/Lobby/UIItems/UIStatusItem_Team_3.prefab");
                    lUIStatus[i] = goStatus.GetComponent<UIPlayerDetailStatusItem_2>();
                    Transform tr = goStatus.transform;
                    tr.parent = gridStatus.transform;
                    tr.localPosition = Vector3.zero;
                    tr.localRotation = Quaternion.identity;
                    tr.localScale = Vector3.one;
                    goStatus.layer = gridStatus.gameObject.layer;
                }
            }

            // After a level-up noChangeCharaAnim is true, so pawn.Active receives false as its
            // second argument.
            if (pawn != null)
            {
                pawn.Active(true, !noChangeCharaAnim);
            }

            // Moves the level background, name, level-up button and amount slider onto the front
            // root panel; ResetFrontUI, called from Finish, moves them back.
            MoveFrontUI();

            spLevelBG.gameObject.SetActive(true);
            lbCardName.gameObject.SetActive(true);
            // The amount slider starts hidden; SetUIInfomationOnly shows it again only for owned
            // cards.
            NGUITools.SetActive(sliderAmount.gameObject, false);


            switch (itemData.type)
            {
                case GoodsType.Character:
                    NGUITools.SetActive(goSkillInfo, true);
                    NGUITools.SetActive(goDIceInfo, false);
                    NGUITools.SetActive(spSkillIcon.gameObject, true);

                    CharacterTable.Base.Param _charParam = MonoSingleton<GameMgr>.Instance.GameTableData.GetCharacter(itemData.ID);
                    lbCardName.text = NJGLocalization.Get(_charParam.Name);
                    lbCardName.Update();
                    UserInfo.sCharacterInfo _pawnInfo = MonoSingleton<GameMgr>.Instance.MyInfo.GetCharacterInfo(_charParam.Index);
                    if (_pawnInfo != null)
                    {
                        spLevelBG.gameObject.SetActive(true);
                        lbCardLevel.text = Helper.Bold(_pawnInfo.level.ToString());

                        // Name placement: the first time a card without user info appears, the
                        // label's original local position is saved and the label moves to (-300,
                        // 208, 0); owned cards put it back at the saved spot. Vector3.zero stands
                        // for "nothing saved yet".
                        if(oldCardNamePos != Vector3.zero)
                        {
                            lbCardName.transform.localPosition = oldCardNamePos;
                        }
                    }
                    else
                    {
                        spLevelBG.gameObject.SetActive(false);

                        if (oldCardNamePos == Vector3.zero)
                        {
                            oldCardNamePos = lbCardName.transform.localPosition;
                        }

                        lbCardName.transform.localPosition = new Vector3(-300f, 208f, 0f);
                    }

                    SetCharaStatus(_charParam);

                    // The skill icon takes its atlas and sprite name from this character's skill
                    // row; the cost label shows the skill's mana cost.
                    SkillTable.Base.Param _skillParam = MonoSingleton<GameMgr>.Instance.GameTableData.GetCharacterSkill(itemData.ID);

                    spSkillIcon.atlas = MonoSingleton<UIMgr>.Instance.GetAtlas(_skillParam.AtlasName);
                    spSkillIcon.spriteName = _skillParam.SkillIcon;
                    lbSkillName.text = NJGLocalization.Get(_skillParam.SkillName);
                    lbSkillDesc.text = NJGLocalization.Get(_skillParam.SkillDec);
                    lbSkillCost.text = _skillParam.CostMana.ToString();

                    break;
                case GoodsType.Dice:
                    NGUITools.SetActive(goSkillInfo, false);
                    NGUITools.SetActive(goDIceInfo, true);
                    NGUITools.SetActive(spSkillIcon.gameObject, false);

                    DiceTable.Base.Param _diceParam = MonoSingleton<GameMgr>.Instance.GameTableData.GetDice(itemData.ID);
                    lbCardName.text = NJGLocalization.Get(_diceParam.Name);
                    lbCardName.Update();
                    UserInfo.sDiceInfo _diceInfo = MonoSingleton<GameMgr>.Instance.MyInfo.GetDice(_diceParam.Index);
                    if (_diceInfo != null)
                    {
                        spLevelBG.gameObject.SetActive(true);
                        lbCardLevel.text = Helper.Bold(_diceInfo.level.ToString());

                        if (oldCardNamePos != Vector3.zero)
                        {
                            lbCardName.transform.localPosition = oldCardNamePos;
                        }
                    }
                    else
                    {
                        spLevelBG.gameObject.SetActive(false);

                        if (oldCardNamePos == Vector3.zero)
                        {
                            oldCardNamePos = lbCardName.transform.localPosition;
                        }

                        lbCardName.transform.localPosition = new Vector3(-300f, 208f, 0f);
                    }

                    SetDiceStatus(_diceParam);
                    // Dice carry no skill, so the skill labels are emptied; goSkillInfo is already
                    // hidden above.
                    lbSkillName.text = string.Empty;
                    lbSkillDesc.text = string.Empty;
                    lbSkillCost.text = string.Empty;
                    break;

            }

            // The level background is turned back on after the type branch, except for cards in
            // the NotFound state. SetUIInfomationOnly hides it again when level-up is turned off.
            spLevelBG.gameObject.SetActive(itemData.state != UICardItemData.eState.NotFound);

            // Owned cards at max upgrade, or failing any lack check below, end as information
            // only, and NotFound or Lock cards always do. The level-up widgets are set only while
            // no level-up animation plays, which matters because UpdateLevelUp calls OnInit while
            // bAnimPlaying is still true.
            switch (itemData.state)
            {
                case UICardItemData.eState.Use:
                case UICardItemData.eState.Holding:
                    {
                        if (itemData.maxUpgrade == true)
                        {
                            //3-1.만약 해당되는 아이템이 최고렙이라면 업그레이드 할 수 없다고 알림.
                            SetUIInfomationOnly();
                        }
                        else
                        {
                            if (bAnimPlaying == false)
                            {
                                if (mActiveLevelup == false)
                                {
                                    NGUITools.SetActive(goReward, false);
                                    NGUITools.SetActive(btnLevelup.gameObject, false);
                                    NGUITools.SetActive(spRewardItemIcon.gameObject, false);
                                }
                                else
                                {
                                    NGUITools.SetActive(goReward, true);
                                    NGUITools.SetActive(btnLevelup.gameObject, true);
                                    NGUITools.SetActive(spRewardItemIcon.gameObject, true);
                                }

                                // Adds OnLevelUp, looked up by method name, to the button's NGUI
                                // onClick list.
                                EventDelegate onDele = new EventDelegate(this, "OnLevelUp");
                                EventDelegate.Add(btnLevelup.onClick, onDele);

                                // "n0" groups thousands with no decimals in the current culture,
                                // so 12500 reads "12,500" under en-US; the price turns red (255,
                                // 88, 88) when gold is short and white otherwise.
                                lbLevelupPrice.text = itemData.price.ToString("n0");

                                if (itemData.IsLackGold() == true)
                                {
                                    lbLevelupPrice.color = new Color(1.0f, 88f / 255f, 88f / 255f);
                                }
                                else
                                {
                                    lbLevelupPrice.color = Color.white;
                                }

                                lbRewardCount.text = itemData.exp.ToString();
                            }
                            // This check runs even during the animation, so a card that can't be
                            // upgraded falls back to information only either way.
                            if (itemData.IsLackCard() == true || itemData.IsLackLevel() == true || itemData.IsMaxLevel() == true || itemData.IsNotHold() == true)
                            {
                                //3-2.만약 업그레이드 하려는 아이템이 경험치가 부족하거나, 돈이 부족하거나, 
                                //		현재 레벨이 캐릭터 레벨보다 높거나 같거나, 
                                //		해당 카드를 가지고 있지 않으면 버튼을 비활성화 시킨다.
                                SetUIInfomationOnly();
                            }
                        }
                    }
                    break;
                case UICardItemData.eState.NotFound:
                case UICardItemData.eState.Lock:
                    {
                        SetUIInfomationOnly();
                    }
                    break;
            }

            // Anchors are recomputed because the level background may have been toggled or moved
            // onto another panel above.
            spLevelBG.UpdateAnchors();
        }

        /// <summary>
        /// Steps in order: card camera on with orthographic size 1.7, itemData rebuilt, grade
        /// sprites set, reward and button shown or hidden by mActiveLevelup, exp animation reset,
        /// InitUI, then Load. Without itemData it stops right after UpdateCardItem.
        /// </summary>
        public override void OnInit()
        {
            base.OnInit();

            MonoSingleton<LobbyScene>.Instance.CardInfoCamera.gameObject.SetActive(true);
            MonoSingleton<LobbyScene>.Instance.CardInfoCamera.orthographicSize = 1.7f;

            UpdateCardItem();

            if (itemData == null)
                return;

            string gradeStr = string.Empty;

            switch (itemData.type)
            {
                // A character's grade comes from its own row; a die's grade comes from the
                // material row named by its DicePiece.
                case GoodsType.Character:
                    {
                        CharacterTable.Base.Param charParam = MonoSingleton<GameMgr>.Instance.GameTableData.CharData.FindBase(itemData.ID);
                        GameData.eGrade grade = (GameData.eGrade)charParam.Grade;
                        gradeStr = grade.ToString();

                        goChargeMana.SetActive(true);
                    }
                    break;
                case GoodsType.Dice:
                    {
                        DiceTable.Base.Param diceParam = MonoSingleton<GameMgr>.Instance.GameTableData.GetDice(itemData.ID);

                        int gradeTemp = MonoSingleton<GameMgr>.Instance.GameTableData.GetMaterial(diceParam.DicePiece).Grade;
                        gradeStr = ((GameData.eGrade)gradeTemp).ToString();

                        goChargeMana.SetActive(false);
                    }
                    break;
            }

            // The sprite names use the grade enum member's name, so a member named X gives
            // "icon_level_X" and "foothold_X".
            spLevelBG.spriteName = "icon_level_" + gradeStr;
            spFootholdBG.spriteName = "foothold_" + gradeStr;

            if (mActiveLevelup == false)
            {
                NGUITools.SetActive(goReward, false);
                NGUITools.SetActive(btnLevelup.gameObject, false);
                NGUITools.SetActive(spRewardItemIcon.gameObject, false);
            }
            else
            {
                NGUITools.SetActive(goReward, true);
                NGUITools.SetActive(btnLevelup.gameObject, true);
                NGUITools.SetActive(spRewardItemIcon.gameObject, true);
            }
            
            if (expAnim != null)
            {
                Helper.StopInit(expAnim);
            }

            // mNoChangeCharaAnim is used once and reset here, so only the OnInit called from
            // UpdateLevelUp sees true.
            InitUI(mNoChangeCharaAnim);
            mNoChangeCharaAnim = false;

            StartCoroutine(Load());
        }

        /// <summary>
        /// Asks the user info whether an account level-up is pending. If so, bSendUserLevelUp
        /// blocks closing until OnUserLvUp clears it, and the level-up effects and exp particle
        /// stop; callers then drop their own action. Invoke also calls it by name one second after
        /// a level-up, where the result is ignored.
        /// </summary>
        bool CheckUserLevelUp()
        {
            bool isLevelUp = false;

            isLevelUp = MonoSingleton<GameMgr>.Instance.MyInfo.IsUserLevelUp();

            if (isLevelUp == true)
            {
                bSendUserLevelUp = true;

                MonoSingleton<EffectMgr>.Instance.ReturnAllObjsToPool("FX_Card_Level_UP_Circle", 0);
                MonoSingleton<EffectMgr>.Instance.ReturnAllObjsToPool("FX_Level_No", 0);
                MonoSingleton<LobbyScene>.Instance.StopExpParticle();
            }

            return isLevelUp;
        }

        /// <summary>
        /// mIsChangeShow covers a ChangeShow fade, mIsLoading a Load or ShowDicePreView run, and
        /// mIsDeckCard, set by SetShow, selects the deck walk in prev and next.
        /// </summary>
        private bool mIsChangeShow = false;
        private bool mIsLoading = false;
        private bool mIsDeckCard = false;

        //Pawn
        Pawn pawn = null;

        /// <summary>
        /// Original local position of the name label, saved by InitUI the first time it moves the
        /// label; zero means not yet saved.
        /// </summary>
        private Vector3 oldCardNamePos = Vector3.zero;
        /// <summary>
        /// Shows the progress indicator while spawning the card's model, and navigation and close
        /// are blocked through mIsLoading until the end. The indicator and flag are cleared only at
        /// the end; if the coroutine is stopped midway, Finish clears them.
        /// </summary>
        IEnumerator Load()
        {
            mIsLoading = true;

            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            Vector3 pos = Vector2.zero;
            switch (itemData.type)
            {
                case GoodsType.Character:
                {
                    // A pawn is spawned only when the field compares equal to null; Unity's
                    // overloaded equality treats a pawn destroyed by ReleaseObject as null once
                    // its Destroy has run, so it gets respawned. It is placed at the world point
                    // under the foothold sprite, seen through the card camera, and turned to (15,
                    // 180, 0).
                    if (pawn == null)
                    {
                        yield return StartCoroutine(LoadPawn(itemData.ID, 0));

                        pos = Helper.Get3DPosFromNGUIObj(MonoSingleton<LobbyScene>.Instance.CardInfoCamera, spFootholdBG.transform.position);
                        pawn.transform.position = pos;
                        pawn.transform.rotation = Quaternion.Euler(new Vector3(15f, 180f, 0f));
                        pawn.transform.localScale = Vector3.one;

                        pawn.Active(true);
                    }
                }
                break;
                case GoodsType.Dice:
                {
                    // Each die slot is filled only while empty, and both slots use the model of
                    // itemData.ID.
                    if(dices[0] == null)
                    {
                        yield return StartCoroutine(LoadDice(dices, itemData.ID, 0));
                    }

                    if (dices[1] == null)
                    {
                        yield return StartCoroutine(LoadDice(dices, itemData.ID, 1));
                    }

                    // The dummies sit around the world point under goDicesPos: die 0 is 0.15 to
                    // the left, 0.272 lower and 0.47 further along z; die 1 is 0.15 to the right.
                    // Each die is then parented to its dummy and plays its idle animation.
                    pos = Helper.Get3DPosFromNGUIObj(MonoSingleton<LobbyScene>.Instance.CardInfoCamera, goDicesPos.transform.position);
                    if (dicesAnimDummy[0] == null)
                    {
                        dicesAnimDummy[0] = new GameObject("DiceAnimDummy_1");
                        dicesAnimDummy[0].transform.position = new Vector3(pos.x - 0.15f, pos.y - 0.272f, pos.z + 0.47f);
                        dicesAnimDummy[0].transform.rotation = Quaternion.Euler(new Vector3(-49.36584f, -96.97836f, -170.6237f));
                        dicesAnimDummy[0].transform.localScale = Vector3.one;
                    }

                    if (dicesAnimDummy[1] == null)
                    {
                        dicesAnimDummy[1] = new GameObject("DiceAnimDummy_2");
                        dicesAnimDummy[1].transform.position = new Vector3(pos.x + 0.15f, pos.y, pos.z);
                        dicesAnimDummy[1].transform.rotation = Quaternion.Euler(new Vector3(40.55405f, -129.9364f, 130.2702f));
                        dicesAnimDummy[1].transform.localScale = Vector3.one;
                    }

                    dices[0].transform.parent = dicesAnimDummy[0].transform;
                    Helper.InitialTransform(dices[0].gameObject);

                    dices[1].transform.parent = dicesAnimDummy[1].transform;
                    Helper.InitialTransform(dices[1].gameObject);

                    dices[0].Active(true);
                    dices[0].GetComponent<Animation>().Play("DiceIdle");

                    dices[1].Active(true);
                    dices[1].GetComponent<Animation>().Play("DiceIdle");
                }

                break;
            }

            mIsLoading = false;

            MonoSingleton<UIMgr>.Instance.ShowProgess(false);
        }

        /// <summary>
        /// Spawns the model of the dice row into the given slot, sets its InitialPos to the lobby
        /// dice spot, and parks it at (1000, 1000, 1000) with identity rotation and unit scale
        /// until the caller places it. Without a row the slot is left as it was. The yield makes
        /// each awaited call cost one frame.
        /// </summary>
        private IEnumerator LoadDice(Dice[] targetDices, int id, int slot)
        {
            DiceTable.Base.Param diceData = MonoSingleton<GameMgr>.Instance.GameTableData.DiceData.FindBase(id);
            if (diceData != null)
            {
                targetDices[slot] = MonoSingleton<ResourceMgr>.Instance.Instantiate<Dice>(diceData.Model);

                targetDices[slot].InitialPos = MonoSingleton<LobbyScene>.Instance.dicePos.transform.position;
                Helper.InitialTransform(targetDices[slot].gameObject, Vector3.one * 1000f, Quaternion.identity, Vector3.one);
            }
            yield return null;
        }

        /// <summary>
        /// Spawns the character row's model into the pawn field, parks it at (1000, 1000, 1000) and
        /// sets up its animation events from the row; without a row the field is left as it was.
        /// </summary>
        private IEnumerator LoadPawn(int id, int slot)
        {
            CharacterTable.Base.Param charData = MonoSingleton<GameMgr>.Instance.GameTableData.CharData.FindBase(id);
            if (charData != null)
            {
                pawn = MonoSingleton<ResourceMgr>.Instance.Instantiate<Pawn>(charData.Model);

                Helper.InitialTransform(pawn.gameObject, Vector3.one * 1000f, Quaternion.identity, Vector3.one);

                pawn.SetupAniEvent(charData);
            }
            yield return null;
        }

        /// <summary>
        /// 유저가 사용하지 않는 데이터에 대해서는 정보만 보여준다
        /// </summary>
        void SetUIInfomationOnly()
        {
            // Reward, reward labels and level-up button are hidden or cleared; the level
            // background goes too when level-up is turned off.
            NGUITools.SetActive(goReward, false);
            lbRewardCount.text = string.Empty;
            lbRewardName.text = string.Empty;
            NGUITools.SetActive(spRewardItemIcon.gameObject, false);
            NGUITools.SetActive(btnLevelup.gameObject, false);

            if (mActiveLevelup == false)
            {
                spLevelBG.gameObject.SetActive(false);
            }

            // Owned cards show hold/max on the amount slider: 3 of 10 gives 0.3 on a yellow bar
            // reading "3 / 10", and 10 of 10 turns the bar green.
            if (itemData.state == UICardItemData.eState.Holding ||
                itemData.state == UICardItemData.eState.Use)
            {
                NGUITools.SetActive(sliderAmount.gameObject, true);
                if (itemData.maxAmount > 0)
                {
                    sliderAmount.value = (float)itemData.holdAmount / (float)itemData.maxAmount;

                    if (sliderAmount.value == 1.0f)
                    {
                        ((UISprite)sliderAmount.foregroundWidget).spriteName = "gauge_glass_bar_green";
                    }
                    else
                    {
                        ((UISprite)sliderAmount.foregroundWidget).spriteName = "gauge_glass_bar_yellow";
                    }
                    lbSlider.text = Helper.Bold(string.Format("{0} / {1}", itemData.holdAmount, itemData.maxAmount));
                    lbSlider.color = Color.white;
                }
                else
                {
                    // With no max amount the bar is full and red, the label reads "-" when nothing
                    // is held or the bare count otherwise, and it is tinted grey (200, 200, 200).
                    sliderAmount.value = 1.0f;
                    ((UISprite)sliderAmount.foregroundWidget).spriteName = "gauge_glass_bar_red";
                    if (itemData.holdAmount <= 0)
                    {
                        lbSlider.text = "-";
                    }
                    else
                    {
                        lbSlider.text = Helper.Bold(string.Format("{0}", itemData.holdAmount));
                    }
                    lbSlider.color = new Color(200f / 255f, 200f / 255f, 200f / 255f);
                }
            }
        }

        /// <summary>
        /// 캐릭터 스테이터스를 갱신한다
        /// </summary>
        void SetCharaStatus(CharacterTable.Base.Param charaInfo)
        {
            // The stats use the user's level for this character, or level 1 when it isn't owned,
            // and are computed through sTeamStatus.CalStatus.
            int pawnLv = 1;
            ConfigTable.Status.Param conf = MonoSingleton<GameMgr>.Instance.GameTableData.Config.FindStatus("MaxStatusValue");

            if (MonoSingleton<GameMgr>.Instance.MyInfo.ContainCharacter(charaInfo.Index) == true)
            {
                UserInfo.sCharacterInfo userChara = MonoSingleton<GameMgr>.Instance.MyInfo.listPawnInfo.Find(x => x.ID == charaInfo.Index);
                pawnLv = userChara.level;
            }
            else
            {
                pawnLv = 1;
            }

            int maxDiceValue = (int)conf.Value;
            sTeamStatus status = new sTeamStatus();
            status.CalStatus(charaInfo, pawnLv);

            sTeamStatus status_up = new sTeamStatus();
            if ((itemData.upgradable & UICardItemData.eUpgradeState.Upgradable) != 0)
            {
                status_up.CalStatus(charaInfo, pawnLv + 1);
            }

            string statusTooltipFontName = "name_status_";

            for (int i = 0; i < lUIStatus.Length; i++)
            {
                NGUITools.SetActive(lUIStatus[i].gameObject, true);
            }

            // Row packing: each positive stat takes the next free row in the fixed order gauge
            // speed, mana charge, dice control, gold. If only mana charge and gold are positive
            // they land in rows 0 and 1, rows 2 to 18 are hidden, and Reposition closes the gaps.
            int index = 0;

            if (status.DiceGaugeSpeedReduction > 0)
            {
				Helper.SetStatus_DiceGaugeSpeedReduction(index, status, lUIStatus[index]);
				index++;
			}
            if (status.ManaChargeIncrease > 0)
            {
                Helper.SetStatus_ManaChargeIncrease(index, status, lUIStatus[index]);
                index++;
            }
            if (status.DiceControl > 0)
            {
                Helper.SetStatus_DiceControl(index, status, lUIStatus[index]);
                index++;
            }
            if (status.GoldGetIncrease > 0)
            {
                Helper.SetStatus_GoldGetIncrease(index, status, lUIStatus[index]);
                index++;
            }

            // The charge mana label reads the computed stats, not the table row directly.
            lbChargeMana.text = status.CharacterManaCharge.ToString();
            Helper.ToBold(lbChargeMana);

            for (int i = index; i < lUIStatus.Length; i++)
            {
                NGUITools.SetActive(lUIStatus[i].gameObject, false);
            }

            gridStatus.Reposition();
        }

        /// <summary>
        /// 다이스 스테이터스를 갱신한다
        /// </summary>
        void SetDiceStatus(DiceTable.Base.Param diceInfo)
        {
            // Same packing as SetCharaStatus, using the user's dice level or 1 when the die isn't
            // owned; dice have no charge mana label to fill.
            int diceLv = 1;

            ConfigTable.Status.Param conf = MonoSingleton<GameMgr>.Instance.GameTableData.Config.FindStatus("MaxStatusValue");

            UserInfo.sDiceInfo userDiceInfo = MonoSingleton<GameMgr>.Instance.MyInfo.GetDice(diceInfo.Index);

            if (userDiceInfo != null)
            {
                diceLv = userDiceInfo.level;
            }
            else
            {
                diceLv = 1;
            }
            
            int maxDiceValue = (int)conf.Value;

            sTeamStatus status = new sTeamStatus();
            status.CalStatus(diceInfo, diceLv);

            sTeamStatus status_up = new sTeamStatus();
            if ((itemData.upgradable & UICardItemData.eUpgradeState.Upgradable) != 0)
            {
                status_up.CalStatus(diceInfo, diceLv + 1);
            }

            string statusTooltipFontName = "name_status_";
            for (int i = 0; i < lUIStatus.Length; i++)
            {
                NGUITools.SetActive(lUIStatus[i].gameObject, true);
            }

            int index = 0;
			if (status.DiceGaugeSpeedReduction > 0)
			{
				Helper.SetStatus_DiceGaugeSpeedReduction(index, status, lUIStatus[index]);
				index++;
			}
            if (status.ManaChargeIncrease > 0)
            {
                Helper.SetStatus_ManaChargeIncrease(index, status, lUIStatus[index]);
                index++;
            }
            if (status.DiceControl > 0)
            {
                Helper.SetStatus_DiceControl(index, status, lUIStatus[index]);
                index++;
            }
            if (status.GoldGetIncrease > 0)
            {
                Helper.SetStatus_GoldGetIncrease(index, status, lUIStatus[index]);
                index++;
            }


            for (int i = index; i < lUIStatus.Length; i++)
            {
                NGUITools.SetActive(lUIStatus[i].gameObject, false);
            }

            gridStatus.Reposition();
        }

        /// <summary>
        /// Ignored while an animation plays or without card data.
        /// </summary>
        public void OnLevelUp()
        {
            if (bAnimPlaying == true)
                return;

            if (itemData == null)
            {
                return;
            }

            //골드가 없는 경우 처리
            if (itemData.IsLackGold() == true)
            {
                MonoSingleton<UIMgr>.Instance.ShowPopupMessage(NJGLocalization.Get("ui_shop_lack_gold"));
                return;
            }

            // Short gold returns above before anything is cancelled; from here pending
            // UpdateLevelUp and CheckUserLevelUp calls are dropped, and a pending account level-up
            // stops the request.
            CancelInvoke();

            bool isLevelUp = CheckUserLevelUp();

            if (isLevelUp == true)
                return;

            switch (itemData.type)
            {
                case GoodsType.Character:
                    {
                        // Outside stand-alone mode the button and reward hide while the request,
                        // carrying the card ID and its current level, goes out; the reply comes
                        // back as the events subscribed in Start. In stand-alone mode nothing is
                        // sent and the widgets stay.
                        if (MonoSingleton<AppMgr>.Instance.ConfigData.standAlone == false)
                        {
                            NGUITools.SetActive(btnLevelup.gameObject, false);
                            NGUITools.SetActive(goReward, false);
                            MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqCharacterLvUp(itemData.ID, itemData.level);
                        }                
                    }
                    break;
                case GoodsType.Dice:
                    {
                        if (MonoSingleton<AppMgr>.Instance.ConfigData.standAlone == false)
                        {
                            NGUITools.SetActive(btnLevelup.gameObject, false);
                            NGUITools.SetActive(goReward, false);
                            MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqDiceLvUp(itemData.ID, itemData.level);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// CancelInvoke first, so repeated replies still leave a single UpdateLevelUp pending one
        /// second later. bAnimPlaying turns navigation and close into SkipAnim until then.
        /// </summary>
        public void ResDiceLvUp()
        {
            CancelInvoke();
            Invoke("UpdateLevelUp", 1f);

            bAnimPlaying = true;
            bPlayPaticle = false;
            
            // The effect plays at the midpoint of the two display dice.
            Vector3 dicepos = (dices[0].transform.position + dices[1].transform.position) / 2;

            MonoSingleton<EffectMgr>.Instance.Play("FX_Card_Level_UP_Circle", dicepos, false, false);

            // The sound is kept so Finish and SkipAnim can stop it early.
            playSound = MonoSingleton<SoundManager>.Instance.PlayOnce("ui_cardlevelup");
        }

        /// <summary>
        /// Same flow as ResDiceLvUp; the pawn is reactivated, plays its select animation and gets
        /// the effect 0.7 above its position.
        /// </summary>
        public void ResCharacterLvUp()
        {
            CancelInvoke();
            Invoke("UpdateLevelUp", 1f);

            bAnimPlaying = true;
            bPlayPaticle = false;

            if (null != pawn)
            {
                pawn.Active(true);
                pawn.PlayLobbySelectAnim();

                MonoSingleton<EffectMgr>.Instance.Play("FX_Card_Level_UP_Circle", pawn.transform.position + Vector3.up * 0.7f, false, false);
            }

            playSound = MonoSingleton<SoundManager>.Instance.PlayOnce("ui_cardlevelup");
        }

        /// <summary>
        /// Ends the one-second level-up wait. It does nothing if SkipAnim already cleared the flag
        /// or the dialog is inactive.
        /// </summary>
        void UpdateLevelUp()
        {
            if (bAnimPlaying == false)
                return;

            if (gameObject.activeSelf == false)
                return;

            // OnInit runs while bAnimPlaying is still true, so its InitUI leaves the level-up
            // widgets alone; after the flag clears, InitUI(true) sets them for the new level.
            mNoChangeCharaAnim = true;
            OnInit();
            
            bAnimPlaying = false;

            InitUI(true);

            // The currency and exp labels count up to their new values, then each visible status
            // row plays, the exp particle starts and the account level-up check runs a second
            // later.
            UpdateUserInfo(true);

            //create StatusEffect
            for (int i = 0; i < lUIStatus.Length; i++)
            {
                if (lUIStatus[i].gameObject.activeSelf == false)
                    continue;

                lUIStatus[i].Play();
            }

            PlayExpPaticle();
            
            Invoke("CheckUserLevelUp", 1f);

        }

        /// <summary>
        /// Sends the exp particle from the user level label to the level-up button, both positions
        /// taken through the main camera, with PlayExpGetAnim and StopExpGetAnim as callbacks;
        /// FX_Level_No is attached to the level background.
        /// </summary>
        void PlayExpPaticle()
        {
            bPlayPaticle = true;
            Vector3 start_pos = Helper.Get3DPosFromNGUIObj(Camera.main, lbUserLevel.gameObject);
            Vector3 end_pos = Helper.Get3DPosFromNGUIObj(Camera.main, btnLevelup.gameObject);
            MonoSingleton<LobbyScene>.Instance.PlayExpParticle(start_pos, end_pos, PlayExpGetAnim, StopExpGetAnim);
            MonoSingleton<EffectMgr>.Instance.AttachPlay("FX_Level_No", spLevelBG.transform, Vector3.zero, false);
        }

        /// <summary>
        /// Repeated callbacks do not restart an exp animation that is already playing.
        /// </summary>
        public void PlayExpGetAnim()
        {
            if (expAnim == null)
                return;

            if (expAnim.isPlaying)
                return;

            expAnim.Play();
        }

        bool mNoChangeCharaAnim = false;
        public void StopExpGetAnim()
        {
            if (expAnim != null)
            {
                Helper.StopInit(expAnim);
            }
        }

        /// <summary>
        /// Close is ignored during a switch or load, skips the level-up animation instead when one
        /// plays, and is refused while an account level-up is pending until OnUserLvUp clears the
        /// flag.
        /// </summary>
        public override void OnBtnClose()
        {
            if (mIsChangeShow || mIsLoading)
                return;

            if (bAnimPlaying == true)
            {
                SkipAnim();
                return;
            }

            if (bSendUserLevelUp == true)
            {
                return;
            }

            base.OnBtnClose();
        }

        /// <summary>
        /// Full teardown after the hide finishes: coroutines and pending Invoke calls stop, models
        /// and effects go, both cameras switch off and the dialog leaves the UI stack.
        /// </summary>
        public override void OnFinishedPopupHide()
        {
            base.OnFinishedPopupHide();

            StopAllCoroutines();
            Finish();

            CancelInvoke();

            MonoSingleton<LobbyScene>.Instance.CardInfoCamera.gameObject.SetActive(false);
            MonoSingleton<LobbyScene>.Instance.DiceCamera.gameObject.SetActive(false);

            MonoSingleton<UIMgr>.Instance.PopUI();
        }

        /// <summary>
        /// Same teardown as OnFinishedPopupHide without CancelInvoke or PopUI; a pending
        /// UpdateLevelUp then finds bAnimPlaying cleared by Finish and returns.
        /// </summary>
        public override void OnDisableUI()
        {
            base.OnDisableUI();

            StopAllCoroutines();
            Finish();

            MonoSingleton<LobbyScene>.Instance.CardInfoCamera.gameObject.SetActive(false);
            MonoSingleton<LobbyScene>.Instance.DiceCamera.gameObject.SetActive(false);
        }

        /// <summary>
        /// Latest level-up sound, stopped by Finish and SkipAnim.
        /// </summary>
        AudioSource playSound;
        /// <summary>
        /// Shared teardown for ChangeShow, OnFinishedPopupHide and OnDisableUI. It clears itemData,
        /// bAnimPlaying, mIsLoading and the progress indicator, and keeps goodsType, cardIndex and
        /// mActiveLevelup. bSendUserLevelUp is not cleared here.
        /// </summary>
        void Finish()
        {
            if (playSound != null)
            {
                playSound.Stop();
                playSound = null;
            }

            if (expAnim != null)
            {
                Helper.StopInit(expAnim);
            }

            for (int i = 0; i < disableGameObjects.Length; i++)
            {
                disableGameObjects[i].SetActive(false);
            }

            ReleaseObject();        

            itemData = null;
            ResetFrontUI();

            MonoSingleton<EffectMgr>.Instance.ReturnAllObjsToPool("FX_Card_Level_UP_Circle", 0);
            MonoSingleton<EffectMgr>.Instance.ReturnAllObjsToPool("FX_Level_No", 0);
            MonoSingleton<LobbyScene>.Instance.StopExpParticle();

            goPreviewObjs.SetActive(false);
            goAbilitiesObjs.SetActive(true);

            mIsLoading = false;
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);
            bAnimPlaying = false;
        }

        /// <summary>
        /// Works in pair with ResetFrontUI: the same four widgets move between the front root panel
        /// and this dialog's own panel.
        /// </summary>
        void MoveFrontUI()
        {
            Helper.ChangePanel(MonoSingleton<UIMgr>.Instance.UIFrontRoot.GetComponent<UIPanel>(), spLevelBG.gameObject);
            Helper.ChangePanel(MonoSingleton<UIMgr>.Instance.UIFrontRoot.GetComponent<UIPanel>(), lbCardName.gameObject);
            Helper.ChangePanel(MonoSingleton<UIMgr>.Instance.UIFrontRoot.GetComponent<UIPanel>(), btnLevelup.gameObject);
            Helper.ChangePanel(MonoSingleton<UIMgr>.Instance.UIFrontRoot.GetComponent<UIPanel>(), sliderAmount.gameObject);
        }

        void ResetFrontUI()
        {
            Helper.ChangePanel(gameObject.GetComponent<UIPanel>(), spLevelBG.gameObject);
            Helper.ChangePanel(gameObject.GetComponent<UIPanel>(), lbCardName.gameObject);
            Helper.ChangePanel(gameObject.GetComponent<UIPanel>(), btnLevelup.gameObject );
            Helper.ChangePanel(gameObject.GetComponent<UIPanel>(), sliderAmount.gameObject);
        }

        /// <summary>
        /// Dice, Pawn 객체를 파괴한다
        /// </summary>
        void ReleaseObject()
        {
            // Destroys the pawn, the display dice and the preview dice and nulls the dice slots;
            // the dice dummies are kept for later Loads.
            if (pawn != null)
            {
                GameObject.Destroy(pawn.gameObject);
            }

            for (int i = 0; i < dices.Length; i++)
            {
                if (dices[i] == null)
                    continue;

                GameObject.Destroy(dices[i].gameObject);
                dices[i] = null;
            }

            ReleasePreViewDice();
        }

        /// <summary>
        /// Nulling the slots stops the re-roll check in Update and lets ShowDicePreView load a
        /// fresh pair.
        /// </summary>
        void ReleasePreViewDice()
        {
            for (int i = 0; i < previewDices.Length; i++)
            {
                if (previewDices[i] == null)
                    continue;

                GameObject.Destroy(previewDices[i].gameObject);
                previewDices[i] = null;
            }
        }

        /// <summary>
        /// Swaps the stats group for the preview group, turns on the dice camera and starts loading
        /// and rolling the preview pair.
        /// </summary>
        public void OnBtnDicePreView()
        {
            goPreviewObjs.SetActive(true);
            goAbilitiesObjs.SetActive(false);

            MonoSingleton<LobbyScene>.Instance.DiceCamera.gameObject.SetActive(true);
             
            StartCoroutine(ShowDicePreView());
        }

        /// <summary>
        /// Destroying the preview dice first ends the re-roll loop in Update; StopAllCoroutines
        /// then drops a ShowDices that is still waiting.
        /// </summary>
        public void OnBtnStopDicePreView()
        {
           ReleasePreViewDice();

            goPreviewObjs.SetActive(false);
            goAbilitiesObjs.SetActive(true);

            MonoSingleton<LobbyScene>.Instance.DiceCamera.gameObject.SetActive(false);

            StopAllCoroutines();
        }

        /// <summary>
        /// Loads two preview dice with the card's model, marks them unfinished, moves them to the
        /// DicePreview layer, positions them and starts the first roll with no delays; from then on
        /// Update restarts each finished roll.
        /// </summary>
        private IEnumerator ShowDicePreView()
        {
            mIsLoading = true;
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            yield return StartCoroutine(LoadDice(previewDices, itemData.ID, 0));
            yield return StartCoroutine(LoadDice(previewDices, itemData.ID, 1));

            previewDices[0].IsFinishRoll = false;
            previewDices[1].IsFinishRoll = false;

            previewDices[0].SetLayer(LayerMask.NameToLayer("DicePreview"));
            previewDices[1].SetLayer(LayerMask.NameToLayer("DicePreview"));

            SetDiceDirection();
            StartCoroutine(ShowDices(new int[] { UnityEngine.Random.Range(1, 5), UnityEngine.Random.Range(1, 5) }, -1, 0.0f, 0.0f));
            mIsLoading = false;
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);
        }

        /// <summary>
        /// With the fixed direction (0, 0, -1), pos starts at (0, 0, -5), so the x branch always
        /// runs: die 0 gets x -1 and die 1 gets x 1. With y 1.19 and the offset, die 0 sits at
        /// (0.5, 1.19, -6.5) and die 1 at (2.5, 1.19, -6.5), both facing (0, 0, 1).
        /// </summary>
        private void SetDiceDirection()
        {
            Vector3 cameraDir = Vector3.zero;
            cameraDir = new Vector3(0, 0, -1);

            for (int i = 0; i < previewDices.Length; i++)
            {
                Dice dice = previewDices[i];

                if (dice == null)
                    continue;

                Vector3 pos = cameraDir * 5.0f;

                if (pos.x == 0)
                {
                    pos.x = -1;
                    if (i == 1)
                        pos.x = 1;
                }
                else if (pos.z == 0)
                {
                    pos.z = -1;
                    if (i == 1)
                        pos.z = 1;
                }

                pos.y = 1.19f;

                dice.transform.position = pos + previewDiceOffsetPos;
                dice.InitialPos = pos + previewDiceOffsetPos;

                dice.Dir = -cameraDir;
            }
        }

        /// <summary>
        /// Waits remainTime, hides the dice through ResetDices, waits waitTime, then sets StartRoll
        /// and rolls each die with its own value from dicesValue.
        /// </summary>
        private IEnumerator ShowDices(int[] dicesValue, int chanceCardId, float remainTime, float waitTime)
        {
            yield return new WaitForSeconds(remainTime);

            ResetDices();

            yield return new WaitForSeconds(waitTime);

            DiceState = Player.eState.StartRoll;

            for (int i = 0; i < previewDices.Length; i++)
            {
                previewDices[i].InitPos(null, i, dicesValue[i], false);

                // A value of -2 ends the die without a roll; the shown callers pass 1 to 4, so
                // they always roll.
                if (dicesValue[i] == -2)
                {
                    previewDices[i].EndDice();
                }
                else
                {
                    previewDices[i].StartRoll();
                }
            }
        }

        /// <summary>
        /// Each preview die is reset to value 0 and hidden until the next StartRoll.
        /// </summary>
        void ResetDices()
        {
            for (int i = 0; i < previewDices.Length; i++)
            {
                previewDices[i].InitPos(null, i, 0, false);
                previewDices[i].Active(false);
            }
        }

        /// <summary>
        /// Show 레벨업 후 돌아왔을 때
        /// </summary>
        public void OnUserLvUp()
        {
            // Opens the account level-up window, refreshes the labels and clears bSendUserLevelUp,
            // which lets the dialog close again.
            UIUserLevelUpWindow window = MonoSingleton<UIMgr>.Instance.PushUI<UIUserLevelUpWindow>("UIUserLevelUpWindow", "Prefab/UI/Scene/Lobby/UIUserLevelUpWindow.prefab");
            window.SetShow();

            UpdateUserInfo();

            bSendUserLevelUp = false;
        }

        /// <summary>
        /// Finishes a level-up animation at once: the flag clears, the exp particle starts if it
        /// hasn't, the sound stops and OnInit rebuilds the card. The second UpdateUserInfo call
        /// sets the final values right away, and the UpdateLevelUp still pending returns because
        /// the flag is cleared.
        /// </summary>
        public void SkipAnim()
        {
            if (bAnimPlaying == true)
            {
                UpdateUserInfo(true);

                bAnimPlaying = false;

                if (bPlayPaticle == false)
                {
                    PlayExpPaticle();
                }

                if (playSound != null)
                    playSound.Stop();

                OnInit();

                UpdateUserInfo();

                Invoke("CheckUserLevelUp", 1f);
            }
        }

        /// <summary>
        /// Tutorial hook that advances the lobby tutorial.
        /// </summary>
        public void EndLevelUp()
        {
            MonoSingleton<LobbyScene>.Instance.OnClickNextTutorialBtn();
        }

        /// <summary>
        /// Tutorial hook that runs the normal level-up path with all of its guards.
        /// </summary>
        public void TutorialLevelUp()
        {
            OnLevelUp();
        }
    }
}
