/*
 * Drives the in-match HUD of a dice board game: the play scene calls into it to show or hide
 * panels, run the intro, animate the ante and turn labels, tick the turn timer, play one-more-roll
 * effects and show tutorial hints. Most public methods forward to child panels (item cards,
 * roll-the-dice, chance cards, ordering cards, skill info, dice info) or to the per-player widgets
 * in uiPlayersInfo, where index 0 is the local player. Init must run before most calls, because it
 * caches the animations and creates the finger pointer that later methods use. Update ticks the
 * timer every frame; when the timer runs out, the local player switches to auto, and for beginners
 * it also raises the finger and text guides. The node and pawn chosen for a move are kept in
 * fields between ShowBtnMoveSelect and the move and select button handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace DiceClient
{
    public class UIPlay : MonoBehaviour, IUIScene
    {
        [Header("Item Card")]
        public UIItemCardPanel m_uiItemCardPanel;
        public UIOwnItemCardPanel m_uiOwnItemCardPanel;

        public UIRollTheDicePanel uiRollTheDicePanel;
        public GameObject goSkillPanel;
        public UISkillInfo uiSkillInfo;
        public GameObject uiInfo;
        public UINetworkStatus uiNetworkStatus;

        /// <summary>
        /// Cached from uiInfo in Init and used by PlayInfoAni and StopInfoAni to play the scale-up
        /// and scale-down clips.
        /// </summary>
        Animation aniUIInfo;

        #region UI
        public UILabel labelAnte;
        public UISprite sprAnte;
        public UILabel labelTurn;
        public UILabel labelTime;
        public UILabel labelMsg;
        public UILabel labelGuideMsg;
        /// <summary>
        /// Index 0 is the local player's widget. The array may be longer than the player count;
        /// Init deactivates the extra entries, and GetUIPlayerInfo refuses to return them.
        /// </summary>
        public UIPlayerInfo[] uiPlayersInfo;
        public UIChanceCardPanel uiChanceCardPanel;
        public UIOrderingCards uiOrdering;
        /// <summary>
        /// Intro animations, one per player widget, played by PlayPlayerInfoAni. Update watches the
        /// entry at currentAniIndex to clear startAni once it stops playing.
        /// </summary>
        public Animation[] aniIn;
        public GameObject uiWaiting;
        public GameObject auto;
        public UILabel labelAuto;
        public GameObject emotionPanel;
        public UIDiceInfo diceInfo;
        public GameObject goManagrid;
        #endregion

        // 튜토리얼
        [Header("Play Tutorial")]
        public GameObject uiTutorial;
        public GameObject uiComment_1;
        public UILabel labelComment_1;
        public UIPanelTip panelTip;
        public GameObject tutorialNextBtn;


        #region UI
        [Header("")]
        public GameObject goMyturn;
        public GameObject goManaPos;
        public Animation myturnAnim;
        public UISprite spManaAdd;
        public GameObject battleEnd;
        public UIProgressBar progTime;
        public UISprite progBar;
        public GameObject goWinChancePanel;
        public GameObject goLoseChancePanel;
        public UIChanceCard previewChanceCard;

        // 한 번 더 굴리기
        public UILabel labelOneMoreRoll;
        public UISprite sprOneMoreDice;
        /// <summary>
        /// Cached in Init. It holds the two clips LabelScaling and LabelScaleColor, whose lengths
        /// are summed into oneMoreDiceTotalAniLength.
        /// </summary>
        Animation aniOneMoreDice;
        /// <summary>
        /// Sum of the two clip lengths, for example 0.6 s plus 0.4 s gives 1.0 s. ShowOneMoreRoll
        /// returns it so the caller knows how long to wait.
        /// </summary>
        public float oneMoreDiceTotalAniLength;

        [Header("Emotion")]
        GameObject[] lEmotion;
        GameObject[] lEmotionText;
        public UIGrid emotionGrid;
        public UIGrid emotionTextGrid;

        public GameObject panelMoveSelect;
        public UIButton btnMove;

        // 바로 출력되지 않은 턴 진행 관련
        Node selectedNode;
        Pawn selectedPawn;
        Pawn succeededAttackPawn;
        #endregion
        // 한 번 더 굴리기
        bool showOneMoreDice = false;

        Player currentPlayer;

        /// <summary>
        /// A value of -1 means no intro animation is tracked. IEPlayIntro sets it to 0, and
        /// OnDisable resets it.
        /// </summary>
        int currentAniIndex = -1;
        int playerCount;
        bool startAni = false;

        /// <summary>
        /// The player whose turn the timer measures. StartTimer records it even in the tutorial,
        /// where the timer itself never starts.
        /// </summary>
        Player timerPlayer;
        bool startTimer = false;
        /// <summary>
        /// Freezes UpdateTimer without resetting progress. PauseTimer sets it, and only the next
        /// StartTimer clears it; StopTimer leaves it set.
        /// </summary>
        bool pauseTimer = false;
        /// <summary>
        /// Turn length in seconds. It is 0 for auto players, which makes the bar empty on the next
        /// frame.
        /// </summary>
        float maxTime;

        /// <summary>
        /// Running suffix of the tutorial_play_NNN localization keys. ShowNextTutorial,
        /// ShowNextTutorial_2 and ShowTutorialMsgBox all read and advance it, so the three share
        /// one sequence.
        /// </summary>
        int tutorialIndex = 1;

        /// <summary>
        /// The pending ClearMsg coroutine, kept so that a newer timed message can cancel the older
        /// clear.
        /// </summary>
        Coroutine crMsgClear;

        /// <summary>
        /// Pointer object created by Init. ShowFinger and HideFinger do nothing while it is still
        /// null.
        /// </summary>
        GameObject finger;
        /// <summary>
        /// Fixed offset added to every position passed to ShowFinger.
        /// </summary>
        Vector3 fingerFix = new Vector3(-0.229049f, -0.1932374f, 0);
        /// <summary>
        /// Both values are timestamps in Time.timeSinceLevelLoad, and 0 means the guide is off.
        /// They are only set for beginners, by StartTimer or ResetGuide(true), and UpdateTimer
        /// fires each guide once before zeroing it.
        /// </summary>
        float guideMsgTime;
        float guideTime;

        #region Play Tutorial
        public GameObject goTutorialMsgBox;
        public UILabel lbTutorialMsg;
        #endregion

        /// <summary>
        /// Resting local position of the one-more-roll dice, captured in Awake. The dice tween
        /// moves the sprite away, so it is restored from this value before each showing.
        /// </summary>
        public Vector3 InitialSprOneMoreDicePos = Vector3.zero;

        #region Public interface
        public void ShowAddItemCards(Player player, int[] addItemCardIds)
        {
            m_uiItemCardPanel.ShowAddItemCards(player, addItemCardIds);
        }

        public void ShowUseItemCard(Player player, int itemCardId, int itemCardSlot, eShowItemCardType showItemCardType, bool usedByOtherPlayer)
        {
            m_uiItemCardPanel.ShowUseItemCard(player, itemCardId, itemCardSlot, showItemCardType, usedByOtherPlayer);
        }

        public void ShowOwnItemCards(Player player)
        {
            m_uiOwnItemCardPanel.ShowOwnItemCards(player, player.ListItemCardId.ToArray(), eShowItemCardType.Use);
        }

        /// <summary>
        /// An auto player gets no picker: the card in list position 0 is discarded at slot 0
        /// straight away. That branch needs at least one card in ListItemCardId.
        /// </summary>
        public void ShowDiscardItemCards(Player player)
        {
            if (player.IsAuto == false)
                m_uiOwnItemCardPanel.ShowOwnItemCards(player, player.ListItemCardId.ToArray(), eShowItemCardType.Discard);
            else
            {
                m_uiOwnItemCardPanel.SetPlayer(player);
                m_uiOwnItemCardPanel.DiscardItemCard(player.ListItemCardId[0], 0);
            }
        }
        #endregion

        #region Unity methods
        void Awake()
        {
            InitialSprOneMoreDicePos = sprOneMoreDice.transform.localPosition;
        }

        /// <summary>
        /// Prepares the HUD for a match with playerCount players. Emotion buttons are built only on
        /// the first call, but their text labels are re-localized on every call. Labels, timer,
        /// guide clocks and the stored move selection are reset here. A new finger object is
        /// instantiated on each call.
        /// </summary>
        public void Init(int playerCount)
        {
            this.playerCount = playerCount;

            // Renames the widgets "UIPlayerInfo1", "UIPlayerInfo2" and so on, numbered from 1.
            for (int k = 0; k < uiPlayersInfo.Length; k++)
            {
                uiPlayersInfo[k].name = "UIPlayerInfo" + (k + 1);
            }

            for (int i = 0; i < uiPlayersInfo.Length; ++i)
            {
                if (i >= playerCount)
                    uiPlayersInfo[i].Active(false);
            }

            if (lEmotion == null)
            {
                // Loads Emotion01.prefab to Emotion05.prefab (the index k+1 is formatted with two
                // digits) and tags them emotion_1 to emotion_5.
                lEmotion = new GameObject[5];

                for (int k = 0; k < lEmotion.Length; k++)
                {
                    lEmotion[k] = MonoSingleton<ResourceMgr>.Instance.Instantiate(string.Format("Prefab/UI/Emotion/Emotion{0:D2}.prefab", k + 1), false);

                    UIEmotionData data = lEmotion[k].GetComponent<UIEmotionData>();
                    data.emotionID = "emotion_" + (k + 1);
                    UIButton btn = lEmotion[k].GetComponent<UIButton>();

                    // The click is bound by method name to OnBtnSelectSpeech on the local player's
                    // widget, with this button's UIEmotionData as the argument. Every emotion
                    // therefore speaks as player 0.
                    EventDelegate eventDelegate = new EventDelegate(uiPlayersInfo[0], "OnBtnSelectSpeech");
                    eventDelegate.parameters[0] = NGUITools.MakeParameter(data, typeof(UIEmotionData));
                    EventDelegate.Add(btn.onClick, eventDelegate);
                    lEmotion[k].transform.parent = emotionGrid.transform;
                    lEmotion[k].transform.localScale = Vector3.one * 0.35f;
                }
                emotionGrid.Reposition();

                lEmotionText = new GameObject[6];

                for (int k = 0; k < lEmotionText.Length; k++)
                {
                    lEmotionText[k] = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/UI/Emotion/EmotionTextBtn.prefab", false);

                    UIEmotionData data = lEmotionText[k].GetComponent<UIEmotionData>();
                    data.emotionID = "emotiontext_" + (k + 1);
                    UIButton btn = lEmotionText[k].GetComponent<UIButton>();

                    EventDelegate eventDelegate = new EventDelegate(uiPlayersInfo[0], "OnBtnSelectSpeech");
                    eventDelegate.parameters[0] = NGUITools.MakeParameter(data, typeof(UIEmotionData));
                    EventDelegate.Add(btn.onClick, eventDelegate);
                    lEmotionText[k].transform.parent = emotionTextGrid.transform;
                    lEmotionText[k].transform.localScale = Vector3.one;
                }
            }

            // Runs on every Init, so the text buttons pick up the current language even though the
            // buttons themselves were created earlier.
            for (int k = 0; k < lEmotionText.Length; k++)
            {
                UIEmotionData data = lEmotionText[k].GetComponent<UIEmotionData>();
                lEmotionText[k].GetComponentInChildren<UILabel>().text = NJGLocalization.GetBold(data.emotionID);
            }
            emotionTextGrid.Reposition();

            emotionPanel.SetActive(false);

            ShowWaiting(true);
            HideSkillInfo();

            labelTurn.text = string.Empty;
            labelAnte.text = string.Empty;
            // 한 번 더 굴리면 크기가 커지며 사라지는 아이콘
            labelOneMoreRoll.text = NJGLocalization.Get("ui_one_more_roll");
            labelOneMoreRoll.gameObject.SetActive(false);

            // Undoes any earlier tween that moved the sprite, so every match starts from the
            // captured resting spot.
            sprOneMoreDice.transform.localPosition = InitialSprOneMoreDicePos;
            sprOneMoreDice.color = Color.white;
            sprOneMoreDice.gameObject.SetActive(false);
            aniOneMoreDice = sprOneMoreDice.GetComponent<Animation>();
            oneMoreDiceTotalAniLength = aniOneMoreDice.GetClip("LabelScaling").length;
            oneMoreDiceTotalAniLength += aniOneMoreDice.GetClip("LabelScaleColor").length;

            aniUIInfo = uiInfo.GetComponent<Animation>();

            StopTimer();

            uiRollTheDicePanel.HideAll();


            finger = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/Play/Finger.prefab", true);

            guideMsgTime = 0f;
            guideTime = 0f;

            selectedNode = null;
            selectedPawn = null;
            succeededAttackPawn = null;

            // Picks the ante icon according to whether the match is in gold mode.
            if (!MonoSingleton<GameMgr>.Instance.IsGoldMode())
                sprAnte.spriteName = "icon_top_arenacoin";
            else
                sprAnte.spriteName = "gold";

            goSkillPanel.SetActive(true);
            spManaAdd.gameObject.SetActive(true);

            uiNetworkStatus.OnInit();
        }

        private void OnDisable()
        {
            startAni = false;
            currentAniIndex = -1;
        }

        /// <summary>
        /// Ticks the timer first, then clears startAni once the tracked intro animation has stopped
        /// playing.
        /// </summary>
        void Update()
        {
            UpdateTimer();

            if (startAni == false || currentAniIndex == -1)
                return;

            if (aniIn[currentAniIndex].isPlaying == false)
                startAni = false;

        }
        #endregion

        public void ShowWaiting(bool show)
        {
            uiWaiting.SetActive(show);
        }

        /// <summary>
        /// Returns null for any slot at or beyond playerCount, even when the array has a widget
        /// there.
        /// </summary>
        public UIPlayerInfo GetUIPlayerInfo(int slot)
        {
            if (slot < 0 || slot >= playerCount)
                return null;

            return uiPlayersInfo[slot];
        }

        public void ShowInfo(bool show)
        {
            uiInfo.SetActive(show);
        }

        /// <summary>
        /// Activates and plays one intro animation and returns its clip length, so a caller can
        /// wait that long. An out-of-range index returns 0 and plays nothing.
        /// </summary>
        public float PlayPlayerInfoAni(int index)
        {
            if (index < 0 || index >= aniIn.Length)
                return 0f;

            aniIn[index].gameObject.SetActive(true);
            aniIn[index].Play();

            return aniIn[index].clip.length;
        }

        public void ShowPlayerInfo(int index)
        {
            if (index < 0 || index >= aniIn.Length)
                return;

            aniIn[index].gameObject.SetActive(true);
        }

        /// <summary>
        /// Stops the coroutines of this component and of the roll panel. That includes a pending
        /// message clear, a my-turn hide, a dice move and a delayed roll-panel hide.
        /// </summary>
        public void UIPlayStopAllCoroutines()
        {
            StopAllCoroutines();
            uiRollTheDicePanel.StopAllCoroutines();
        }

        /// <summary>
        /// Puts the HUD into the state that IEPlayIntro reaches at its end, without the animations:
        /// the emotion panel outside the tutorial, and the other players' skill cards. Index 0 is
        /// skipped.
        /// </summary>
        public void SkipIntro()
        {
            if(!MonoSingleton<GameMgr>.Instance.IsTutorial())
                emotionPanel.SetActive(true);

            for (int i = 1; i < playerCount; i++)
            {
                uiPlayersInfo[i].ShowSkillCard();
            }
        }

        /// <summary>
        /// Intro sequence. The player widgets slide at the same time (the local one 200 up, the
        /// others 150 down, over 0.3 s), and each player's pawn intro then plays in turn. The local
        /// skill intro follows, then the mana meters start in parallel. The final steps run only
        /// after every awaited step has finished. The time argument is converted to a TimeSpan.
        /// </summary>
        public IEnumerator IEPlayIntro(int turn, long time)
        {
            labelAnte.text = "0";
            labelTurn.text = string.Format("{0}", turn);
            TimeSpan ts = TimeSpan.FromTicks(time);

            startAni = true;
            currentAniIndex = 0;

            float yAnimOffset_my = 200f;
            float yAnimOffset_other = -150f;

            float playerUISpeed = 0.3f;

            for (int i = 0; i < playerCount; i++)
            {
                if (i == 0)// 내 정보 이동
                {
                    uiPlayersInfo[i].animRoot.transform.DOLocalMoveY(uiPlayersInfo[i].animRoot.transform.localPosition.y + yAnimOffset_my, playerUISpeed).SetEase(Ease.OutQuart);
                }
                else// 적정보 이동
                {
                    uiPlayersInfo[i].animRoot.transform.DOLocalMoveY(uiPlayersInfo[i].animRoot.transform.localPosition.y + yAnimOffset_other, playerUISpeed).SetEase(Ease.OutQuart);
                }
            }
            // The wait of 0.25 s is shorter than the 0.3 s slide, so the pawn intros begin while
            // the slide is still easing out.
            yield return new WaitForSeconds(0.25f);

            float playerIntroTime = 0.15f;
            for (int i = 0; i < playerCount; i++)
            {
                yield return StartCoroutine(uiPlayersInfo[i].IEPlayIntroPawn());
                yield return new WaitForSeconds(playerIntroTime);
            }

            yield return new WaitForSeconds(0.1f);

            yield return StartCoroutine(uiPlayersInfo[0].IEPlayIntroSkill());

            yield return new WaitForSeconds(0.2f);

            for (int i = 0; i < playerCount; i++)
            {
                // Started without being awaited, so all mana meters animate at once and the rest
                // of the intro goes on straight away.
                StartCoroutine(uiPlayersInfo[i].uiPlayerMana.IEPlayInit());
            }

            //  튜토리얼이 아닐 때
            if (!MonoSingleton<GameMgr>.Instance.IsTutorial())
            {
                MonoSingleton<PlayDirector>.Instance.StartIntroPay();
            }

            for (int i = 1; i < playerCount; i++)
            {
                uiPlayersInfo[i].ShowSkillCard();
            }

            if (!MonoSingleton<GameMgr>.Instance.IsTutorial())
                emotionPanel.SetActive(true);

            for (int i = 0; i < playerCount; i++)
            {
                uiPlayersInfo[i].uiFlag.gameObject.SetActive(true);
            }
        }

        public void PawnCardHighlight(bool on)
        {
            for (int i = 0; i < uiPlayersInfo[0].lUIPawn.Length; i++)
            {
                uiPlayersInfo[0].lUIPawn[i].Highlight(on);
            }
        }

        /// <summary>
        /// Animates the ante label from the stored ante to the stored ante plus repairMoney,
        /// clamped at 0. For example, an ante of 500 with repairMoney -700 gives 0. StartNumbering
        /// reads the old ante before the new value is written, so the count starts from the
        /// previous amount.
        /// </summary>
        public void UpdateSystemCoin(Player player, long repairMoney, EffNumbering.Callback callback = null)
        {
            currentPlayer = player;

            long newAnte = Mathf.Max(0, (int)MonoSingleton<GameMgr>.Instance.Ante + (int)repairMoney);
            MonoSingleton<PlayDirector>.Instance.StartNumbering(MonoSingleton<GameMgr>.Instance.Ante, newAnte,
                labelAnte, "{0:N0}", 0.5f, callback);

            MonoSingleton<GameMgr>.Instance.Ante = newAnte;
        }

        public void SetAnte()
        {
            labelAnte.text = string.Format("{0:N0}", MonoSingleton<GameMgr>.Instance.Ante);
        }

        public void SetAnte(int ante)
        {
            labelAnte.text = string.Format("{0:N0}", ante);
        }

        /// <summary>
        /// Shows the turns left, which is the maximum minus turnCount; for example, with a maximum
        /// of 10, turn 3 shows 7. On the last turn it shows fixed text in place of a number.
        /// </summary>
        public void SetGameTurn(int turnCount)
        {
            if (turnCount == Constants.MAX_GAME_TURN)
                labelTurn.text = "마지막 턴";
            else
                labelTurn.text = string.Format("{0}", Constants.MAX_GAME_TURN - turnCount);
        }

        // 주사위 굴리기
        public void ShowUIRollTheDice(Player player, int diceCurseRemainTurn, string skillIconName)
        {
            // Only when the current turn belongs to the local slot does its widget show the skill
            // button alongside the dice panel.
            if(MonoSingleton<BasePlayScene>.Instance.GetCurrentPlayer() == MonoSingleton<BasePlayScene>.Instance.GetPlayerBySlot(MonoSingleton<GameMgr>.Instance.MySlot))
            {
                MonoSingleton<BasePlayScene>.Instance.GetCurrentPlayer().GetUIPlayerInfo().ShowSkill();
            }            

            // The final flag is true only when the player's UsedItemCardId equals 7.
            uiRollTheDicePanel.Show(player, diceCurseRemainTurn, skillIconName, player.UsedItemCardId == 7 ? true : false);
        }

        public IEnumerator ShowLucky()
        {
            yield return StartCoroutine(uiRollTheDicePanel.ShowLucky());
        }

        /// <summary>
        /// The hide runs as a coroutine on this component, so UIPlayStopAllCoroutines can cancel it
        /// during the delay.
        /// </summary>
        public void HideUIRollTheDice(float delay)
        {
            if (MonoSingleton<BasePlayScene>.Instance.GetCurrentPlayer() == MonoSingleton<BasePlayScene>.Instance.GetPlayerBySlot(MonoSingleton<GameMgr>.Instance.MySlot))
            {
                MonoSingleton<BasePlayScene>.Instance.GetCurrentPlayer().GetUIPlayerInfo().HideSkill();
            }

            StartCoroutine(uiRollTheDicePanel.Hide(delay));
        }

        public bool IsActiveUIRollTheDice()
        {
            return uiRollTheDicePanel.IsActive();
        }


        // 데스티니 카드
        public void ShowChanceCard(Player player, ChanceCardTable.Base.Param[] chanceCardDatas, bool isMine, bool isTutorial = false)
        {
            uiChanceCardPanel.ShowChanceCard(player, chanceCardDatas, isMine);
        }

        public void HideChanceCard()
        {
            uiChanceCardPanel.HideChanceCard();
        }

        public bool IsChanceCardOpen()
        {
            return uiChanceCardPanel.gameObject.activeSelf;
        }

        public void HideItemCardPanels()
        {
            m_uiItemCardPanel.Show(false);
            m_uiOwnItemCardPanel.Show(false);
        }

        public bool IsItemCardOpen()
        {
            return m_uiItemCardPanel.IsActive();
        }

        /// <summary>
        /// With clearTime above 0, any pending clear is cancelled first, so an older timer cannot
        /// wipe this message early. A call with clearTime 0 leaves a pending clear running.
        /// </summary>
        public void SetMsg(string msg, float clearTime = 0f)
        {
            labelMsg.text = msg;

            if (clearTime > 0f)
            {
                if (crMsgClear != null)
                {
                    StopCoroutine(crMsgClear);
                    crMsgClear = null;
                }

                crMsgClear = StartCoroutine(ClearMsg(clearTime));
            }
        }

        public void SetGuideMsg(string msg)
        {
            labelGuideMsg.text = msg;
        }

        /// <summary>
        /// Calls SetMsg with clearTime 0, so clearing never schedules another clear.
        /// </summary>
        public IEnumerator ClearMsg(float clearTime)
        {
            yield return new WaitForSeconds(clearTime);

            SetMsg(string.Empty);
        }

        /// <summary>
        /// Only animates the label counting up from 0 to ante; the stored ante in GameMgr is left
        /// unchanged.
        /// </summary>
        public void CollectAnte(long ante, EffNumbering.Callback callback = null)
        {
            MonoSingleton<PlayDirector>.Instance.StartNumbering(0, ante, labelAnte,
                "{0:N0}", 0.5f, callback);
        }

        /// <summary>
        /// If a card slot is already selected, the choice is sent to the server again instead of
        /// reopening the panel.
        /// </summary>
        public void ShowOrderingCards()
        {
            int cardIndex = uiOrdering.GetSelectedCardSlot();
            if (cardIndex > -1)
                MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqSelectOrderingCard((sbyte)cardIndex);
            else
            {
                uiOrdering.gameObject.SetActive(true);
                uiOrdering.Init(playerCount);
            }
        }

        public void OnSelectOrderingCard(sOnSelectOrderingCard onSelectOrderingCard)
        {
            uiOrdering.OnSelectCard(onSelectOrderingCard);
        }

        public void CancelSelectOrderingCard()
        {
            uiOrdering.CancelSelect();
        }

        public bool IsActiveOrderingCards()
        {
            return uiOrdering.gameObject.activeSelf;
        }

        public void EndSelectOrderingCardIndex()
        {
            uiOrdering.EndSelectOrderingCards();
        }

        public bool AutoOrderingCardSelect()
        {
            return uiOrdering.AutoSelect();
        }

        #region Play tutorial
        // 드래그 터치 이후 액션 설명
        public void ShowNextTutorial()
        {
            uiTutorial.SetActive(true);
            uiComment_1.SetActive(true);

            // With tutorialIndex 1 the key is tutorial_play_001, and the index then becomes 2 for
            // the next tip.
            string key = string.Format("tutorial_play_{0}", tutorialIndex.ToString("D3"));
            labelComment_1.text = NJGLocalization.Get(key);

            ++tutorialIndex;
        }

        public void ShowNextTutorial_2()
        {
            uiTutorial.SetActive(true);
            uiComment_1.SetActive(false);

            string key = string.Format("tutorial_play_{0}", tutorialIndex.ToString("D3"));
            // Same key sequence as ShowNextTutorial, but the text goes to the message label while
            // the comment box stays hidden.
            SetMsg(NJGLocalization.Get(key));

            ++tutorialIndex;
        }
        public void HideTutorialComment()
        {
            uiTutorial.SetActive(false);
        }

        public void OnBtnNextTutorial()
        {
            uiTutorial.SetActive(false);
            MonoSingleton<BasePlayScene>.Instance.EndComment();
        }

        public void SetTutorialIndex(int index)
        {
            tutorialIndex = index;
        }
        #endregion

        public bool IsEndOrderingCard()
        {
            return uiOrdering.End;
        }

        public void EndOrderingCard()
        {
            uiOrdering.EndOrdering();
        }

        public void HideOrderingCard()
        {
            uiOrdering.Hide();
        }

        public void ShowSkillInfo(Player player, Pawn pawn, bool disableBtnClose)
        {
            uiSkillInfo.Show(player, pawn, disableBtnClose);
        }

        public void UseSkill(Pawn pawn)
        {
            uiSkillInfo.UseSkill(pawn);
        }

        public void HideSkillInfo()
        {
            NGUITools.SetActive(uiSkillInfo.gameObject, false);
        }

        /// <summary>
        /// 무리덱싱(ante)의 위치를 반환
        /// </summary>
        /// <returns>무리덱싱 위치</returns>
        public Vector3 GetAnte3DPos()
        {
            return Helper.Get3DPosFromNGUIObj(uiInfo.gameObject);
        }

        /// <summary>
        /// 카드덱싱(cost)의 위치를 반환
        /// </summary>
        /// <returns>카드덱싱 위치</returns>
        public Vector3 GetMana3DPos()
        {
            return Helper.Get3DPosFromNGUIObj(goManaPos.gameObject);
        }

        public void OnBtnNext()
        {

        }

        public void OnBtnPrev()
        {

        }

        /// <summary>
        /// Hides the player's own dice before the dice info panel shows the given values.
        /// </summary>
        public void ShowDice(Player player, Dice.eDiceValue[] diceValue)
        {
            player.HideDices();
            diceInfo.SetDices(player, diceValue);
        }

        public void HideDice()
        {
            diceInfo.Hide();
        }

        public bool IsDiceInfoActive()
        {
            return diceInfo.IsActive();
        }

        /// <summary>
        /// The localized text is filled in only when the label is still empty, so later calls keep
        /// whatever text it already has.
        /// </summary>
        public void ShowAutoMsg(bool show)
        {
            auto.gameObject.SetActive(show);
            if (show && string.IsNullOrEmpty(labelAuto.text))
                labelAuto.text = NJGLocalization.Get("ui_play_auto");
            labelAuto.gameObject.SetActive(show);
        }

        public void ShowMyturn()
        {
            StartCoroutine(IEShowMyturn(Constants.SHOW_MY_TURN_TIME));
        }

        public void HideMyTurn()
        {
            goMyturn.SetActive(false);
        }

        public bool IsActiveUIMyTurn()
        {
            return goMyturn.activeSelf;
        }

        /// <summary>
        /// A HideMyTurn call during the wait hides the banner early, and the coroutine still sets
        /// it inactive when the wait ends.
        /// </summary>
        IEnumerator IEShowMyturn(float showTime)
        {
            goMyturn.SetActive(true);
            myturnAnim.Play();

            yield return new WaitForSeconds(showTime);

            goMyturn.SetActive(false);
        }

        public void ShowBattleEnd(bool show)
        {
            battleEnd.SetActive(show);
        }

        /// <summary>
        /// In the tutorial only timerPlayer is recorded and the timer never runs. For beginners,
        /// the local player's auto play is switched off and both guide clocks start now. Otherwise
        /// an auto player gets maxTime 0, so its bar empties on the first tick.
        /// </summary>
        public void StartTimer(Player player, float maxTime)
        {
            timerPlayer = player;

            if (MonoSingleton<GameMgr>.Instance.IsTutorial())
                return;

            this.maxTime = maxTime;

            guideTime = 0f;
            guideMsgTime = 0f;

            if (MonoSingleton<GameMgr>.Instance.IsBeginner)
            {
                if (timerPlayer.IsMine)
                    timerPlayer.AutoOff();
                guideMsgTime = guideTime = Time.timeSinceLevelLoad;
            }
            else if (player.IsAuto)
                this.maxTime = 0f;

            if (pauseTimer)
            {
                pauseTimer = false;
                startTimer = true;
            }

            // Starts from a full white bar whatever state the previous turn left.
            progTime.value = 1f;
            progBar.color = Color.white;
            startTimer = true;
        }

        /// <summary>
        /// Stops ticking and refills the bar. ResetGuide hides the finger and guide text only in
        /// beginner mode; the guide clocks are not zeroed but cannot fire while the timer is
        /// stopped.
        /// </summary>
        public void StopTimer()
        {
            startTimer = false;
            progTime.value = 1f;
            progBar.color = Color.white;

            ResetGuide();
        }

        public void PauseTimer()
        {
            if (MonoSingleton<GameMgr>.Instance.IsTutorial())
                return;

            pauseTimer = true;
        }
        /// <summary>
        /// Each frame takes deltaTime/maxTime off the bar. For example, with maxTime 20 and
        /// deltaTime 0.02 it takes 0.001 per frame: the bar turns red at 0.3, about 14 s in, and
        /// empties after about 20 s.
        /// </summary>
        void UpdateTimer()
        {
            if (startTimer == false || pauseTimer)
                return;

            if (maxTime > 0f)
                progTime.value -= (1f / (maxTime / Time.deltaTime));
            else
                progTime.value = 0f;

            if (progTime.value <= 0f)
            {
                progTime.value = 0f;
                startTimer = false;

                if (timerPlayer == null)
                    return;

                // Running out switches only the local player to auto; for other players the timer
                // just stops.
                if (timerPlayer.IsMine)
                    timerPlayer.SetAuto(true);
            }
            else if (progTime.value <= 0.3f && progBar.color == Color.white)
                progBar.color = Color.red;

            // Guides run only on the local player's turn: the guide message 1.2 s after the clock
            // starts and the finger 5 s after. Each fires once because its stamp is zeroed
            // afterwards.
            if (timerPlayer.IsMine)
            {
                if (guideTime > 0f)
                {
                    if (Time.timeSinceLevelLoad - guideTime >= 5f)
                    {
                        // ShowFinger
                        timerPlayer.ShowFingerGuide();
                        guideTime = 0f;
                    }
                }

                if (guideMsgTime > 0f)
                {
                    if (Time.timeSinceLevelLoad - guideMsgTime >= 1.2f)
                    {
                        timerPlayer.ShowGuideMsg();
                        guideMsgTime = 0f;
                    }
                }
            }
        }

        #region Get position
        public Vector3 GetRollTheDicePos()
        {
            return Helper.Get3DPosFromNGUIObj(uiRollTheDicePanel.GetGameObject());
        }

        /// <summary>
        /// Converts the pawn card's NGUI object into a 3D position; GetPawnCardUIPosition below
        /// returns the raw transform position without that conversion.
        /// </summary>
        public Vector3 GetPawnCardPos(int playerIndex, int pawnIndex)
        {
            return Helper.Get3DPosFromNGUIObj(uiPlayersInfo[playerIndex].lUIPawn[pawnIndex].gameObject);
        }

        public Vector3 GetPawnCardUIPosition(int playerIndex, int pawnIndex)
        {
            return uiPlayersInfo[playerIndex].lUIPawn[pawnIndex].gameObject.transform.position;
        }

        public Vector3 GetSelectBtnPos(int playerIndex)
        {
            return Helper.Get3DPosFromNGUIObj(uiPlayersInfo[playerIndex].uiSelectMovableNode.btnSelect.gameObject);
        }

        public Vector3 GetTutorialNextPos()
        {
            return Helper.Get3DPosFromNGUIObj(tutorialNextBtn.gameObject);
        }
        #endregion

        #region Ui enable/disable
        public void EnableUIPawnBtn(bool enable, int playerIndex, int pawnIndex)
        {
            uiPlayersInfo[playerIndex].SetEnablePawnBtn(pawnIndex, enable);
        }

        public void EnableRollTheDice(bool enable)
        {
            uiRollTheDicePanel.Enable(enable);
        }

        public Vector3 GetChanceCardOkBtnPos()
        {
            return uiChanceCardPanel.GetBtnPos();
        }

        public Vector3 GetUseSkillBtnPos()
        {
            return uiSkillInfo.GetUseBtnPos();
        }

        public void ShowUISelectTarget(Player player)
        {
            uiRollTheDicePanel.ShowSelectTarget(player);
        }

        public void ShowUISelectObstacle(Player player)
        {
            uiRollTheDicePanel.ShowSelectObstacle(player);
        }

        public void ShowUISelectWaitingPawn(Player player)
        {
            uiRollTheDicePanel.ShowSelectWaitingPawn(player);
        }
        #endregion

        /// <summary> 한 번 더 굴리기 애니메이션(엑셀레눔 사용 / 공격 성공 시)
        /// </summary>
        /// <param name="player"> 적용되는 플레이어 </param>
        /// <param name="show"> 보여지게 할건지 안보여지게 할건지 </param>
        /// <returns> reeturn : 애니메이션의 총 재생시간 </returns>
        public float ShowOneMoreRoll(Player player, bool show = false, bool attack = false)
        {
            if (show && player.OneMoreRollCount == 0)
            {
                labelOneMoreRoll.gameObject.SetActive(false);
                sprOneMoreDice.gameObject.SetActive(false);
                showOneMoreDice = false;
                return 0f;
            }

            labelOneMoreRoll.gameObject.SetActive(show);
            sprOneMoreDice.gameObject.SetActive(show);

            if (show)
            {
                // showOneMoreDice is set only for a roll that is not an attack, and it is left
                // unchanged when attack is true.
                if (!attack) showOneMoreDice = true;

                // The previous run moved and possibly recoloured the sprite, so it is put back at
                // its resting spot in white before the move starts again.
                sprOneMoreDice.transform.localPosition = InitialSprOneMoreDicePos;
                sprOneMoreDice.color = Color.white;

                // 주사위 아이콘 애니메이션 및 PlayerInfo UI 위로 이동으로 변경
                StartCoroutine(MoveSprOneMoreDice(player, aniOneMoreDice.GetClip("LabelScaling").length));
                return oneMoreDiceTotalAniLength;
            }
            else
            {
                aniOneMoreDice.Stop();
                return 0f;
            }
        }

        /// <summary>
        /// Waits out the LabelScaling clip, then moves the dice to the player's score sprite, found
        /// by adding the widget's local position to the sprite's. The target is shifted 84 up for
        /// the local player and 125 down for the others, and the label hides when the 0.5 s tween
        /// ends.
        /// </summary>
        IEnumerator MoveSprOneMoreDice(Player player, float aniDuration)
        {
            yield return new WaitForSeconds(aniDuration);
            Vector3 pos = player.GetUIPlayerInfo().transform.localPosition;
            pos = pos + player.GetUIPlayerInfo().sprScore.transform.localPosition;
            if (player.IsMine) pos.y += 84;
            else pos.y -= 125;

            sprOneMoreDice.transform.DOLocalMove(pos, 0.5f).SetEase(Ease.InOutQuint).OnComplete(() =>
            {
                labelOneMoreRoll.gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// Waits the ChangePanel clip length plus WIN_CHANCE_WAITTIME before hiding, so callers can
        /// yield on it to block for the whole effect. PlayLoseChance uses the same wait constant.
        /// </summary>
        public IEnumerator PlayWinChance()
        {
            goWinChancePanel.SetActive(true);

            Animation anim = goWinChancePanel.GetComponentInChildren<Animation>();
            anim.Play();

            float duration = anim["ChangePanel"].length;

            yield return new WaitForSeconds(duration + Constants.WIN_CHANCE_WAITTIME);

            goWinChancePanel.SetActive(false);
        }

        public IEnumerator PlayLoseChance()
        {
            goLoseChancePanel.SetActive(true);

            Animation anim = goLoseChancePanel.GetComponentInChildren<Animation>();
            anim.Play();

            float duration = anim["ChangePanel"].length;

            yield return new WaitForSeconds(duration + Constants.WIN_CHANCE_WAITTIME);

            goLoseChancePanel.SetActive(false);
        }

        public void PlayInfoAni()
        {
            aniUIInfo.Play("PlayInfoScaleUp");
        }

        public void StopInfoAni()
        {
            aniUIInfo.Play("PlayInfoScaleDown");
        }

        // UITutorialScene 에서 사용하던거 이관
        public void ShowTutorialTip(string msg, int texIndex)
        {
            panelTip.Show(true, msg, texIndex);
        }

        #region EtcUi
        /// <summary>
        /// An id of -1 hides the preview. An id missing from the chance card table leaves the
        /// preview exactly as it was.
        /// </summary>
        public void ShowPreviewChanceCard(int chanceCardId)
        {
            if (chanceCardId == -1)
            {
                previewChanceCard.Active(false);
                return;
            }

            ChanceCardTable.Base.Param cardParam = MonoSingleton<GameMgr>.Instance.GameTableData.ChanceCardData.FindBase(chanceCardId);
            if (cardParam == null) return;

            previewChanceCard.Set((Player)null, cardParam);
        }

        public void ShowPreviewObstacle(bool mine)
        {
            previewChanceCard.Set(mine);
        }
        #endregion

        #region Play tutorial
        public void ShowFinger(Vector3 pos)
        {
            if (finger == null) return;

            finger.SetActive(true);
            finger.transform.localPosition = pos + fingerFix;
        }

        public void HideFinger()
        {
            if (finger == null) return;

            finger.SetActive(false);
        }

        /// <summary>
        /// Sets the world position first and then adds the offset in local space, so the offset is
        /// measured in the box's parent units. Each call uses up one tutorial key.
        /// </summary>
        public void ShowTutorialMsgBox(Vector3 pos, Vector3 offset)
        {
            if (goTutorialMsgBox == null) return;

            uiTutorial.SetActive(true);
            goTutorialMsgBox.SetActive(true);

            goTutorialMsgBox.transform.position = pos;
            goTutorialMsgBox.transform.localPosition += offset;

            string key = string.Format("tutorial_play_{0}", tutorialIndex.ToString("D3"));
            lbTutorialMsg.text = NJGLocalization.Get(key);

            ++tutorialIndex;
        }

        public void HideTutorialMsgBox()
        {
            if (goTutorialMsgBox == null) return;

            goTutorialMsgBox.SetActive(false);
        }

        public GameObject GetFinger()
        {
            return finger;
        }

        /// <summary>
        /// Does nothing outside beginner mode. With restartTime, both guide clocks restart from
        /// now, so the message and finger delays count again.
        /// </summary>
        public void ResetGuide(bool restartTime = false)
        {
            if (!MonoSingleton<GameMgr>.Instance.IsBeginner)
                return;

            if (restartTime)
                guideMsgTime = guideTime = Time.timeSinceLevelLoad;

            HideFinger();
            SetGuideMsg("");
        }

        /// <summary>
        /// Driven by the local player (index 0). Showing is refused while that player is on auto,
        /// but hiding always goes through. When showing, pawn must be non-null because the panel is
        /// placed at its foot position on screen. The three selections are stored for OnBtnMove and
        /// OnBtnSelect.
        /// </summary>
        public void ShowBtnMoveSelect(bool show, Node node = null, Pawn pawn = null, Pawn succeededAttackPawn = null)
        {
            Player player = MonoSingleton<BasePlayScene>.Instance.GetPlayerByIndex(0);
            if (player == null) return;

            if (show && player.IsAuto) return;

            panelMoveSelect.SetActive(show);
            selectedNode = node;
            selectedPawn = pawn;
            this.succeededAttackPawn = succeededAttackPawn;

            if (show)
                panelMoveSelect.transform.position = Helper.GetUIPosFrom3DPos(pawn.GetFootPos(), false);

            // During the main tutorial, the finger moves from the scene's pointer to the move
            // button, and on loop 2 a message box opens near node 1, offset by (-170, 150).
            if (show && MonoSingleton<GameMgr>.Instance.MainTutorial < GameMgr.eMainTutorial.CombineBackPlayTutorial_End)
            {
                HideFinger();
                ShowFinger(Helper.Get3DPosFromNGUIObj(btnMove.gameObject));
                MonoSingleton<BasePlayScene>.Instance.HideFinger();

                if (MonoSingleton<BasePlayScene>.Instance.LoopCount == 2)
                    ShowTutorialMsgBox(MonoSingleton<BasePlayScene>.Instance.GetNodeNGUIPos(1),
                    new Vector3(-170, 150, 0)); //bias
            }
        }

        public bool IsActiveBtnMoveSelect()
        {
            return panelMoveSelect.activeSelf;
        }

        /// <summary>
        /// In the tutorial the button only advances the scene state and closes the panel; in a
        /// normal game the stored node is sent to the pawn's owner.
        /// </summary>
        public void OnBtnMove()
        {
            if (selectedPawn == null)
                return;

            if (MonoSingleton<GameMgr>.Instance.IsTutorial())
            {
                MonoSingleton<BasePlayScene>.Instance.NextState();
                HideFinger();
                ShowBtnMoveSelect(false, null, null, null);
            }
            else
            {
                selectedPawn.Owner.SelectNode(selectedNode);
            }
        }

        /// <summary>
        /// Once an attack by a pawn has succeeded, changing the pawn is refused with a two-second
        /// message. Otherwise, outside the tutorial, the stored pawn is handed to its owner.
        /// </summary>
        public void OnBtnSelect()
        {
            if (succeededAttackPawn != null)
            {
                SetMsg(NJGLocalization.Get("ui_message_not_change"), 2f);
                return;
            }

            if (selectedPawn == null)
                return;

            if (MonoSingleton<GameMgr>.Instance.IsTutorial())
                return;

            selectedPawn.Owner.SelectPawnInUpdateManual(selectedPawn);
        }
        #endregion

        #region Item card
        public Vector3 GetItemCardOkPos()
        {
            return m_uiItemCardPanel.GetBtnOkPos();
        }
        #endregion
    }
}
