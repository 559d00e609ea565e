/*
 * Drives one player's panel in a dice board match: name, score crown, blue-vip badge, mana, pawn
 * cards with their skill cards, item card slots, emotion bubbles and selection arrows. Set has to
 * run first, because it stores the owner Player that most methods read, wires each pawn button to
 * the owner's BtnChangePawn and resets every overlay. Turn, arrow, ranking and mana calls then
 * follow the game flow. Per-slot data comes from GameMgr's RoomPlayer pawnInfos, where id -1 marks
 * an empty slot, and from Owner.GetPawn. Mana display depends on oldMana, which UpdatePlayerInfo
 * compares with Owner.Mana before storing the new value.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System.Collections;
using System;
using System.Linq;
namespace DiceClient {

    public class UIPlayerInfo : MonoBehaviour {
        [Header("Item Cards")]
        public GameObject m_panelItemCardSlot;
        /// <summary>
        /// For the local player SetItemCardIcon writes indices 0 to 2 directly, so this array needs
        /// at least three entries; InitItemCardSlot tells each entry its own index.
        /// </summary>
        public UIItemCardSlot[] m_itemCardIcon;
        public GameObject m_panelRemainCard;
        public UILabel m_remainLabel;
        readonly string m_itemCardEmptySprName = "itemcard_cardadd";

        /// <summary>
        /// Assigned only in Set. Almost every method reads it without a null check, so nothing here
        /// may run before Set.
        /// </summary>
        Player Owner;
        /// <summary>
        /// This field hides the inherited Component.transform. It is cached in Awake and used by
        /// EndTurn to reset the panel scale.
        /// </summary>
        Transform transform;
        /// <summary>
        /// Loops index this from 0 to Constants.MAX_PAWN_COUNT - 1, so it must hold at least that
        /// many entries, in the same order as the RoomPlayer pawnInfos and Owner.GetPawn indices.
        /// </summary>
        public UIPawn[] lUIPawn;
        public UILabel labelName;
        public UISprite sprScore;
        public UILabel labelScore;
        public GameObject playerArrow;
        public UISprite spCurse;
        public UISprite spBingWin;
        public UISprite[] cardSlot;
        public UILabel labelCurrentMana;
        public UILabel lbAddtiveMana;

        public GameObject selectSpeech;
        public GameObject speech;
        /// <summary>
        /// Created once in Set with five prefabs, Emotion01 to Emotion05. ShowSpeech maps
        /// "emotion_N" to entry N - 1, so N must lie between 1 and 5.
        /// </summary>
        GameObject[] lEmotion;
        public UILabel lbEmotionText;
        public GameObject goEmotionPos;
        public GameObject goGlowEffect;
        public GameObject goChatOpen;
        public UIPlayerStatus playerStatus;
        public UISelectMovableNode uiSelectMovableNode;
        public GameObject startPos;
        public GameObject btnPawnCancelPos;

        public UISprite spSkillBG;

        public UIPlayerMana uiPlayerMana;
        public GameObject animRoot;                // 모션 재생하는 root
        public UISkillInfo previewSkillInfo;        // 스킬 미리보기

        public ParticleSystem fxRankingUp;
        public ParticleSystem fxRankingDown;

        public GameObject cardPos;
        public UIFlag uiFlag;

        /// <summary>
        /// ShowDark treats the entry named "SkillBGDark" differently from all the others.
        /// </summary>
        public GameObject[] bgDarks;
        public ParticleSystem[] psStarts;
        public ParticleSystem[] psCompletes;
        public ParticleSystem[] psDies;
        public GameObject panelPawn;
        public GameObject panelSkill;
        public GameObject bgSkill;
        public UISprite spBluevip;

        /// <summary>
        /// Seeded by Set and changed only by PayMoney and TakeMoney; the Coin property reads it.
        /// </summary>
        long coin;

        List<GameObject> lManaGrid = new List<GameObject>();
        bool isSkill;               // 스킬을 쓰기 위한 플레이어 지목인지 아닌지
        Player currentPlayer;       // 플레이어 정보를 누르면 누른 플레이어 화살표가 표시되어야 하기 때문에 틀린 플레이어에 대한 정보를 가지고 있어야 한다
        bool speechOn;          // 말하고 있는 동안엔 또 말하기 버튼을 누를 수 없도록
        /// <summary>
        /// The mana value the panel last displayed. UpdatePlayerInfo diffs against it;
        /// InitPlayerInfo and InitManaForReEnter reseed it.
        /// </summary>
        float oldMana;
        /// <summary>
        /// -1 means no rank has been shown yet, which makes SetRanking play an effect on its first
        /// valid call whatever the rank.
        /// </summary>
        int beforeRanking = -1;

        public long Coin {
            get { return coin; }
        }

        /// <summary>
        /// Runs before Set, so the cached transform is ready when EndTurn uses it.
        /// </summary>
        private void Awake() {
            transform = GetComponent<Transform>();
        }
        #region ItemCards
        /// <summary>
        /// The null check lets prefabs without an item card panel use this component.
        /// </summary>
        public void ActiveItemCardSlot(bool active) {
            if (m_panelItemCardSlot == null)
                return;
            m_panelItemCardSlot.SetActive(active);
        }

        private void InitItemCardSlot() {
            for (int i = 0; i < m_itemCardIcon.Length; i++) {
                m_itemCardIcon[i].SetSlot(i);
            }
        }
        /// <summary>
        /// Only the local player's three slots get filled. Slots past the end of ListItemCardId get
        /// an empty icon and id 0. For example, with two card ids, slots 0 and 1 show icons and
        /// slot 2 shows as empty. The remaining-count label is refreshed for every owner.
        /// </summary>
        public void SetItemCardIcon(eShowItemCardType showItemCardType) {
            if (Owner.IsMine) {
                for (int i = 0; i < 3; i++) {
                    if (Owner.ListItemCardId.Count <= i) {
                        m_itemCardIcon[i].Set(Owner, string.Empty, 0, showItemCardType);
                        continue;
                    }

                    ItemCardTable.Base.Param pParam = MonoSingleton<GameMgr>.Instance.GameTableData.ItemCardData.FindBase(Owner.ListItemCardId[i]);
                    // An id missing from the item card table leaves that slot exactly as it was.
                    // No empty icon is set for it.
                    if (pParam == null)
                        continue;
                    m_itemCardIcon[i].Set(Owner, pParam.Icon, Owner.ListItemCardId[i], showItemCardType);

                    // add 가 되었을 경우에는 획득하는 효과를 보여줌.
                    if (showItemCardType == eShowItemCardType.Discard && i == 2)
                        m_itemCardIcon[i].PlayEffGet();
                }
            }
            SetRemainItemCardCount();
        }
        public void SetRemainItemCardCount() {
            if (m_remainLabel == null)
                return;
            // The label gets an "x" prefix, so a count of 4 shows as "x4".
            int count = Owner.GetItemCardCount();
            m_remainLabel.text = string.Format("x{0}", count);
        }

        /// <summary>
        /// There is no bounds check; slot must be a valid index into m_itemCardIcon.
        /// </summary>
        public void LockItemCardSlot(int slot, bool lockSlot) {
            m_itemCardIcon[slot].Lock(lockSlot);
        }

        /// <summary>
        /// Returns the slot's position as Helper.Get3DPosFromNGUIObj converts it from the NGUI
        /// object.
        /// </summary>
        public Vector3 GetItemCardSlotPos(int index) {
            return Helper.Get3DPosFromNGUIObj(m_itemCardIcon[index].gameObject);
        }
        #endregion

        /// <summary>
        /// Active runs first so that the child objects changed below are already enabled. Owner and
        /// coin are stored before any pawn work, because ShowUIPawn, IsMySlot and the RoomPlayer
        /// lookup all read Owner.
        /// </summary>
        public void Set(Player owner, Pawn[] pawns, string name, long coin)
        {
            Active(true);
            ActiveItemCardSlot(true);
            ActivePanelSkill(true);
            Owner = owner;
            this.coin = coin;
            labelName.text = name;
            labelScore.text = "0";
            // bluevip 标志, 默认强制不设置宽度，没有1，2默认sprite为null，没有设置有没有的效果
            spBluevip.spriteName = Helper.GetBlueVipSprite(owner.Info.bluevipInfo);
            // A valid yearly membership gets a 48x24 badge and any other valid one 24x24. An
            // invalid one gets width 0, which hides the badge even though a sprite name was
            // assigned.
            if (Helper.IsBlueVipValide(owner.Info.bluevipInfo)) {
                if (Helper.IsYearVip(owner.Info.bluevipInfo)) {
                    spBluevip.width = 48;
                    spBluevip.height = 24;
                }
                else {
                    spBluevip.width = 24;
                    spBluevip.height = 24;
                }
            }
            else {
                spBluevip.width = 0;
            }

            spBingWin.gameObject.SetActive(false);   // 초기에 비겼을 경우 승리 표시가 되는 것을 방지
            spCurse.gameObject.SetActive(false);

            if (uiPlayerMana != null) {
                // Resets the mana widget to the owner's maximum; the current value arrives later
                // through UpdatePlayerInfo or InitManaForReEnter.
                uiPlayerMana.InitMana(Owner.Index, Owner.MaxMana);
            }

            // 말
            for (int i = 0; i < Constants.MAX_PAWN_COUNT; ++i) {
                // The RoomPlayer is fetched from GameMgr on every pass of the loop. An id of -1
                // means the slot has no pawn, so both its card and its skill card are hidden and
                // no button is wired.
                RoomPlayer pPlayer = MonoSingleton<GameMgr>.Instance.GetPlayer(Owner.Index);
                if (pPlayer.pawnInfos[i].id == -1) {
                    lUIPawn[i].gameObject.SetActive(false);
                    lUIPawn[i].uiSkill.gameObject.SetActive(false);
                    continue;
                }

                lUIPawn[i].Init();
                ShowUIPawn(i, true);

                lUIPawn[i].btnPawn.gameObject.SetActive(true);
                // Pawn buttons stay visible in tutorials but do not react to clicks there.
                lUIPawn[i].btnPawn.enabled = !MonoSingleton<GameMgr>.Instance.IsTutorial();

                // The handler is found by name on Owner ("BtnChangePawn"), and this pawn is passed
                // as its first parameter. onClick is cleared first so that calling Set again does
                // not stack handlers.
                EventDelegate.Parameter param = new EventDelegate.Parameter();
                var d = new EventDelegate(Owner, "BtnChangePawn");
                param.obj = this;
                param.value = pawns[i];
                d.parameters[0] = param;
                lUIPawn[i].btnPawn.onClick.Clear();
                EventDelegate.Add(lUIPawn[i].btnPawn.onClick, d);

                lUIPawn[i].goCheck.SetActive(false);

                // 오픈 나의 첫게임 튜토리얼에서는 나의 말만 보여지고 나머지는 모랙으로 처리
                // 첫게임, 두번째게임 튜토리얼에서는 한개의 말만 보여진다.
                bool disableButton = false;
                // Dimming applies only in tutorials. In the first-game tutorial every pawn after
                // index 0 is dimmed, in any slot. In the second-game tutorial only pawns after
                // index 2 are dimmed. For example, with four pawns in the second-game tutorial
                // only index 3 is greyed.
                if (Constants.MAX_PAWN_COUNT > 0 && lUIPawn[i].sprPawnIcon != null) {
                    if (!MonoSingleton<GameMgr>.Instance.IsTutorial()) {
                        disableButton = false;
                    }
                    else {
                        if (!IsMySlot() && MonoSingleton<GameMgr>.Instance.IsFirstGameTutorial() && i > 0) {
                            disableButton = true;
                        }
                        else if ((MonoSingleton<GameMgr>.Instance.IsFirstGameTutorial() && i > 0) ||
                            (MonoSingleton<GameMgr>.Instance.IsSecondGameTutorial() && i > 2)) {
                            disableButton = true;
                        }
                    }

                    lUIPawn[i].SetPawnIcon(pawns[i].IconName, pawns[i].skillIconName,pawns[i].Grade,disableButton);
                }

                //스킬
                lUIPawn[i].uiSkill.SetSkillIcon(IsMySlot(), pawns[i], pawns[i].skillIconAtlasName, pawns[i].skillIconName, pawns[i].SkillMana);

                if (lUIPawn[i].labelSkillCost != null) {
                    // The cost comes from the pawn's skill parameters; ShowSkill later rewrites
                    // this label the same way.
                    lUIPawn[i].labelSkillCost.text = pawns[i].ParamSkill.CostMana.ToString();
                }

                lUIPawn[i].ResetPawnIcon();
            }

            // The emotion objects are created only on the first Set and reused afterwards. {0:D2}
            // pads i + 1, giving Emotion01 through Emotion05. Each is parented under goEmotionPos
            // at half scale and starts hidden.
            if (lEmotion == null) {
                lEmotion = new GameObject[5];
                for (int i = 0; i < lEmotion.Length; ++i) {
                    lEmotion[i] = MonoSingleton<ResourceMgr>.Instance.Instantiate(string.Format("Prefab/UI/Emotion/Emotion{0:D2}.prefab", i + 1), false);
                    lEmotion[i].transform.parent = goEmotionPos.transform;
                    lEmotion[i].transform.localScale = Vector3.one * 0.5f;
                    lEmotion[i].transform.localPosition = Vector3.zero;
                    lEmotion[i].SetActive(false);
                }
            }

            // Every card indicator starts hidden; ShowCard turns them on one by one.
            for (int i = 0; i < cardSlot.Length; ++i) {
                cardSlot[i].gameObject.SetActive(false);
            }

            if (goGlowEffect != null) {
                NGUITools.SetActive(goGlowEffect, false);
            }

            HideSelectSpeech();

            uiFlag.Init();
            uiFlag.gameObject.SetActive(false);

            HidePreviewSkillInfo();

            ShowDark(false);
            // Slot indices are assigned after Owner is set, so SetRemainItemCardCount can read the
            // owner's card count.
            InitItemCardSlot();
            SetRemainItemCardCount();
        }
        /// <summary>
        /// Switching off the whole GameObject also hides the two sub-panels. They are set
        /// explicitly so that they match when the object is turned back on.
        /// </summary>
        public void Active(bool active) {
            panelPawn.SetActive(active);
            panelSkill.SetActive(active);
            this.gameObject.SetActive(active);
        }

        /// <summary>
        /// The "SkillBGDark" overlay changes only while panelSkill is active. Other overlays always
        /// follow show. For example, ShowDark(true) while the skill panel is hidden leaves that
        /// overlay in its previous state.
        /// </summary>
        public void ShowDark(bool show) {
            for (int i = 0; i < bgDarks.Length; ++i) {
                if (bgDarks[i].name == "SkillBGDark") {
                    if (panelSkill.activeSelf) {
                        bgDarks[i].SetActive(show);
                    }
                }
                else {
                    bgDarks[i].SetActive(show);
                }
            }
        }
        public void UpdateScore(int score) {
            labelScore.text = score.ToString();
        }

        /// <summary>
        /// Only turns the glow on; the isDiceCurse argument does not change anything here.
        /// </summary>
        public void BeginTurn(bool isDiceCurse) {
            if (goGlowEffect != null) {
                NGUITools.SetActive(goGlowEffect, true);
            }
        }

        /// <summary>
        /// Hides this player's pawn arrows, turns off the glow, closes the play UI's skill info and
        /// resets any scale change on the panel.
        /// </summary>
        public void EndTurn() {
            HideArrow();
            if (goGlowEffect != null) {
                NGUITools.SetActive(goGlowEffect, false);
            }
            MonoSingleton<BasePlayScene>.Instance.GetUIPlay().HideSkillInfo();
            transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Unlike ShowArrow, this does not check whose slot this is. It skips empty pawn slots.
        /// When Owner.succeededAttackPawn is set, only that pawn's arrow is toggled.
        /// </summary>
        public void ShowAllArrow(bool show) {
            RoomPlayer pPlayer = MonoSingleton<GameMgr>.Instance.GetPlayer(Owner.Index);
            for (int i = 0; i < Constants.MAX_PAWN_COUNT; i++) {
                if (pPlayer.pawnInfos[i].id == -1) {
                    continue;
                }

                if (Owner.succeededAttackPawn != null && Owner.succeededAttackPawn != Owner.GetPawn(i)) {
                    continue;
                }

                lUIPawn[i].arrow.gameObject.SetActive(show);
            }
        }
        /// <summary>
        /// Works only for the local player outside tutorials. A pawn gets an arrow unless its
        /// button is inactive, its completion check is showing, or it is not
        /// Owner.succeededAttackPawn while that is set.
        /// </summary>
        public void ShowArrow() {
            if (!IsMySlot()) {
                return;
            }
            if (MonoSingleton<GameMgr>.Instance.IsTutorial()) {
                return;
            }

            RoomPlayer pPlayer = MonoSingleton<GameMgr>.Instance.GetPlayer(Owner.Index);
            int[] diceValue = Owner.GetDiceValues();

            for (int i = 0; i < Constants.MAX_PAWN_COUNT; i++) {
                if (pPlayer.pawnInfos[i].id == -1) {
                    continue;
                }

                bool show = true;
                if (lUIPawn[i].btnPawn.gameObject.activeSelf == false || lUIPawn[i].goCheck.gameObject.activeSelf) {
                    show = false;
                }
                // The condition holds only when both dice equal -1. In that case every pawn with
                // an active button is hidden, so no arrow shows at all.
                if (diceValue[0] == -1 && diceValue[0] == diceValue[1]) {
                    if (lUIPawn[i].btnPawn.gameObject.activeSelf) {
                        show = false;
                    }
                }

                // 정령사가 공격을 성공했는데 다른 말을 선택했다면 화살표는 성공한 말에만 표시하기 위해
                if (Owner.succeededAttackPawn != null && Owner.succeededAttackPawn != Owner.GetPawn(i)) {
                    show = false;
                }

                lUIPawn[i].arrow.gameObject.SetActive(show);
            }
        }
        /// <summary>
        /// Same rules as ShowArrow, but all arrows are hidden first and exceptPawnIndex never gets
        /// one. For example, ShowArrow(1) can light pawns 0, 2 and 3 but not pawn 1.
        /// </summary>
        public void ShowArrow(int exceptPawnIndex) {
            if (!IsMySlot()) {
                return;
            }

            if (MonoSingleton<GameMgr>.Instance.IsTutorial()) {
                return;
            }

            HideArrow();

            RoomPlayer pPlayer = MonoSingleton<GameMgr>.Instance.GetPlayer(Owner.Index);
            int[] diceValue = Owner.GetDiceValues();

            for (int i = 0; i < Constants.MAX_PAWN_COUNT; i++) {
                if (pPlayer.pawnInfos[i].id == -1) {
                    continue;
                }

                bool show = true;
                if (lUIPawn[i].btnPawn.gameObject.activeSelf == false || lUIPawn[i].goCheck.gameObject.activeSelf || i == exceptPawnIndex) {
                    show = false;
                }
                if (diceValue[0] == -1 && diceValue[0] == diceValue[1]) {
                    if (lUIPawn[i].btnPawn.gameObject.activeSelf) {
                        show = false;
                    }
                }

                // 정령사가 공격을 성공했는데 다른 말을 선택했다면 화살표는 성공한 말에만 표시하기 위해
                if (Owner.succeededAttackPawn != null && Owner.succeededAttackPawn != Owner.GetPawn(i)) {
                    show = false;
                }

                lUIPawn[i].arrow.gameObject.SetActive(show);
            }
        }

        /// <summary>
        /// Shows a single arrow with an empty label; used by DisableBtnPawnOnBoard for pawns still
        /// waiting off the board.
        /// </summary>
        public void ShowWaitingPawnArrow(int pawnIndex) {
            if (!IsMySlot()) {
                return;
            }

            // 정령사가 공격을 성공했는데 다른 말을 선택했다면 화살표는 성공한 말에만 표시하기 위해
            if (Owner.succeededAttackPawn != null && Owner.succeededAttackPawn != Owner.GetPawn(pawnIndex)) {
                return;
            }

            lUIPawn[pawnIndex].arrow.gameObject.SetActive(true);
            if (lUIPawn[pawnIndex].labelArrow != null) {
                lUIPawn[pawnIndex].labelArrow.text = string.Empty;
            }
        }

        /// <summary>
        /// Only the local player's arrows are cleared. The overload below clears one arrow for any
        /// slot, with no slot check.
        /// </summary>
        public void HideArrow() {
            if (!IsMySlot()) {
                return;
            }

            for (int i = 0; i < Constants.MAX_PAWN_COUNT; i++) {
                lUIPawn[i].arrow.gameObject.SetActive(false);
                if (lUIPawn[i].labelArrow != null) {
                    lUIPawn[i].labelArrow.text = string.Empty;
                }
            }
        }

        public void HideArrow(int pawnIndex)
        {
            lUIPawn[pawnIndex].arrow.gameObject.SetActive(false);
        }

        /// <summary>
        /// Does nothing for a disabled button, such as a completed pawn or one disabled on the
        /// board. Selected pawns are tinted with the owner's colour and deselected ones go back to
        /// white.
        /// </summary>
        public void SelectPawn(bool select, int index) {
            if (!lUIPawn[index].btnPawn.enabled) {
                return;
            }

            if (select) {
                lUIPawn[index].btnPawn.defaultColor = Owner.MyColor;
            }
            else {
                lUIPawn[index].btnPawn.defaultColor = Color.white;
            }
        }

        /// <summary>
        /// Turns the button off, which also makes later SelectPawn calls ignore this pawn. It shows
        /// the check mark, marks the skill card complete only on the local player's own panel, and
        /// advances the flag.
        /// </summary>
        public void CompletePawn(int index) {
            lUIPawn[index].btnPawn.enabled = false;
            lUIPawn[index].goCheck.SetActive(true);
            lUIPawn[index].DisablePawnIcon();
            if (Owner.IsMine) {
                lUIPawn[index].uiSkill.Complete();
            }
            uiFlag.Move();
        }

        /// <summary>
        /// Stores isSkill and the acting player for BtnSelectPlayer and SelectPlayer. SelectPlayer
        /// reads currentPlayer.UsingSkillPawn, so this call must come before it.
        /// </summary>
        public void ShowPlayerArrow(Player player, bool show, bool isSkill) {
            this.isSkill = isSkill;
            currentPlayer = player;         // 플레이어 정보를 누르면 누른 플레이어 화살표가 표시되어야 하기 때문에 틀린 플레이어에 대한 정보를 가지고 있어야 한다
            playerArrow.SetActive(show);
        }

        public void ShowDiceCurse(bool show) {
            if (show) {
                spCurse.gameObject.SetActive(true);
            }
            else {
                spCurse.gameObject.SetActive(false);
            }
        }

        public void ShowBigWin() {
            spBingWin.gameObject.SetActive(true);
        }

        /// <summary>
        /// An index outside cardSlot is ignored rather than throwing.
        /// </summary>
        public void ShowCard(int slot, bool show) {
            if (slot < 0 || slot >= cardSlot.Length) {
                return;
            }
            if (show) {
                cardSlot[slot].gameObject.SetActive(true);
            }
            else {
                cardSlot[slot].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Closing the emotion picker always brings back the chat-open button.
        /// </summary>
        void HideSelectSpeech() {
            if (selectSpeech == null) {
                return;
            }
            selectSpeech.SetActive(false);
            if (goChatOpen != null)
                goChatOpen.SetActive(true);
        }

        /// <summary>
        /// Toggles the emotion picker only on the local player's own panel. It does nothing while
        /// the owner is choosing a target player, and nothing while a speech bubble is showing.
        /// </summary>
        public void BtnSelectSpeech() {
            if (Owner.State != Player.eState.SelectPlayer) {
                if (Owner.Slot == MonoSingleton<GameMgr>.Instance.MySlot) {
                    if (!speechOn && selectSpeech != null) {
                        if (selectSpeech.activeSelf) {
                            HideSelectSpeech();
                        }
                        else {
                            selectSpeech.SetActive(true);
                            if (goChatOpen != null)
                                goChatOpen.SetActive(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Outside target selection, a click opens the player detail window and returns. During
        /// selection, SelectPlayer has to run before SetState(None), because SelectPlayer returns
        /// early unless the state is still SelectPlayer. The state is cleared even when isSkill is
        /// false.
        /// </summary>
        public void BtnSelectPlayer() {
            if (MonoSingleton<GameMgr>.Instance.IsTutorial()) {
                return;
            }

            if (Owner.State != Player.eState.SelectPlayer)    // 플레이어 타입이 지정되어있지 않을 때는 플레이어 정보창이 떠야하고
            {
                var detailInfo = MonoSingleton<UIMgr>.Instance.PushUI<UIPlayerDetailInfo>("UIPlayerDetailInfo", "Prefab/UI/Scene/Play/UIPlayerDetailInfo.prefab");
                detailInfo.SetShow(Owner.Slot, Owner.GetUIPlay().GetFinger());
                return;
            }
            if (isSkill) {
                SelectPlayer();
            }
            Owner.SetState(Player.eState.None);
            MonoSingleton<LocalRePlay>.Instance.StampLog(LocalRePlay.Type.User, "UIPlayerInfo_BtnSelectPlayer");
        }
        /// <summary>
        /// RequestingUseSkill blocks a second request while one is pending. The request sends the
        /// skill index and the using pawn index from currentPlayer, plus this owner's slot as the
        /// target. TargetPlayer is stored right away, not when the server replies.
        /// </summary>
        public void SelectPlayer() {
            if (Owner.State != Player.eState.SelectPlayer) {
                return;
            }
            if (MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.RequestingUseSkill) {
                return;
            }
            currentPlayer.HidePlayerArrow();
            MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqUseSkill(currentPlayer.UsingSkillPawn.ParamSkill.Index, (sbyte)currentPlayer.UsingSkillPawn.Index, (sbyte)Owner.Slot, -1, -2);
            // 타겟 위치 저장(지걸이로 이동할 때 받는 플레이어의 ui 위치로 지걸이가 이동하기 때문)
            MonoSingleton<BasePlayScene>.Instance.TargetPlayer = Owner;

            Owner.SetState(Player.eState.None);
        }

        /// <summary>
        /// PayMoney and TakeMoney both add their argument to coin; a caller that wants a decrease
        /// has to pass a negative value.
        /// </summary>
        public void PayMoney(long pay) {
            coin += pay;
        }
        public void TakeMoney(long takeMoney) {
            coin += takeMoney;
        }

        /// <summary>
        /// Syncs oldMana with the owner and makes the gain label fully transparent (alpha 0).
        /// </summary>
        public void InitPlayerInfo() {
            oldMana = Owner.Mana;
            lbAddtiveMana.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        }
        /// <summary>
        /// With bSetup true only the skill cards refresh. Otherwise the label shows "current / max"
        /// with mana truncated to int. Each value is truncated before subtracting: oldMana 3.7 and
        /// Mana 5.2 give 3 and 5, so addition = 2. On the local player's panel that plays
        /// StartManaFromSystem with 2 and shows "+2". A drop plays StartManaToSystem only when
        /// removeMana is set.
        /// </summary>
        public void UpdatePlayerInfo(bool bSetup = false, bool removeMana = false, bool chargeByChanceCard = false) {
            if (!bSetup) {
                if (labelCurrentMana != null) {
                    labelCurrentMana.text = Helper.Bold(string.Format("{0} / {1}", (int)Owner.Mana, Owner.MaxMana));
                }

                // 서버에서 로비로 튕겼다 다시 시작했을 때 기존 마나는 표시되면 안된다
                if (!MonoSingleton<GameMgr>.Instance.IsTutorial() && uiPlayerMana != null && oldMana != Owner.Mana) {
                    int addition = (int)Owner.Mana - (int)oldMana;
                    if (IsMySlot() && addition > 0) {
                        MonoSingleton<PlayDirector>.Instance.StartManaFromSystem(MonoSingleton<BasePlayScene>.Instance.GetPlayerListIndex(Owner.Slot), addition, chargeByChanceCard);
                    }
                    else if (removeMana && addition < 0) {
                        // 피버타임 마나 소모.
                        MonoSingleton<PlayDirector>.Instance.StartManaToSystem(MonoSingleton<BasePlayScene>.Instance.GetPlayerListIndex(Owner.Slot), addition);
                    }

                    if (lbAddtiveMana != null) {
                        if (addition > 0) {
                            lbAddtiveMana.text = Helper.SetFontStyle(FontStyle.Bold, "+" + addition.ToString("n0"));
                        }
                        else {
                            lbAddtiveMana.text = Helper.SetFontStyle(FontStyle.Bold, addition.ToString("n0"));
                        } 
                    }

                    // On the local player's own panel the mana bar waits 55% of EFF_Mana_DURATION,
                    // so it can follow the flying mana effect started above. Other panels update
                    // at once.
                    float delay = (IsMySlot()) ? Constants.EFF_Mana_DURATION * 0.55f : 0f;
                    uiPlayerMana.PlayModify(delay, oldMana, Owner.Mana);
                }
            }
            // Skill cards are refreshed only on the owner's own client. Null pawns are skipped.
            for (int i = 0; i < Constants.MAX_PAWN_COUNT; i++) {
                Pawn pawn = Owner.GetPawn(i);
                if (pawn == null) {
                    continue;
                }

                if (Owner.IsMine) {
                    bool activateSkill = pawn.IsActivateSkill();
                    lUIPawn[i].uiSkill.UpdateSkillInfo(pawn, activateSkill);
                }
            }

            // Runs even when bSetup skipped the display, so the next diff always starts from the
            // current mana.
            oldMana = Owner.Mana;
        }

        /// <summary>
        /// Unlike UpdatePlayerInfo, this refreshes every present pawn's skill card without checking
        /// IsMine.
        /// </summary>
        public void UpdateSkillInfo() {
            for (int i = 0; i < Constants.MAX_PAWN_COUNT; i++) {
                Pawn pawn = Owner.GetPawn(i);
                if (pawn == null) {
                    continue;
                }

                bool activateSkill = pawn.IsActivateSkill();
                lUIPawn[i].uiSkill.UpdateSkillInfo(pawn, activateSkill);
            }
        }

        public void ShowSkill() {
            for (int i = 0; i < Constants.MAX_PAWN_COUNT; i++) {
                Pawn pawn = Owner.GetPawn(i);
                if (pawn == null) {
                    continue;
                }

                if (lUIPawn[i].labelSkillCost != null) {
                    lUIPawn[i].labelSkillCost.text = pawn.ParamSkill.CostMana.ToString();
                }
            }
        }

        /// <summary>
        /// Only on the local player's panel: every skill card snaps back to its in-hand position,
        /// with no tween.
        /// </summary>
        public void HideSkill() {
            if (!IsMySlot()) {
                return;
            }

            for (int i = 0; i < Constants.MAX_PAWN_COUNT; i++) {
                lUIPawn[i].uiSkill.goSkill.transform.localPosition = lUIPawn[i].uiSkill.goCardAtHandPos.transform.localPosition;
            }
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so a pawn is skipped when it is null, complete, or off
        /// the board without being a combine child. The skipped pawns that are present but not
        /// complete get a waiting arrow. Every other pawn, on the board or combined as a child, is
        /// disabled and greyed.
        /// </summary>
        public void DisableBtnPawnOnBoard() {
            for (int i = 0; i < Constants.MAX_PAWN_COUNT; ++i) {
                Pawn pawn = Owner.GetPawn(i);
                if (pawn == null || (pawn.IsPrevNodeNull() && pawn.CombineState != Pawn.eCombineState.Child || pawn.State == Pawn.eState.Complete)) {
                    if (pawn != null && pawn.State != Pawn.eState.Complete && pawn.IsPrevNodeNull()) {
                        ShowWaitingPawnArrow(i);
                    }
                    continue;
                }

                lUIPawn[i].btnPawn.enabled = false;
                lUIPawn[i].btnPawn.defaultColor = Color.grey;
            }
        }
        /// <summary>
        /// Re-enables exactly the set that DisableBtnPawnOnBoard greyed out. It then clears the
        /// waiting arrows that method showed.
        /// </summary>
        public void ResetBtnPawnOnBoard() {
            for (int i = 0; i < Constants.MAX_PAWN_COUNT; ++i) {
                Pawn pawn = Owner.GetPawn(i);
                if (pawn == null || (pawn.IsPrevNodeNull() && pawn.CombineState != Pawn.eCombineState.Child || pawn.State == Pawn.eState.Complete)) {
                    continue;
                }

                lUIPawn[i].btnPawn.enabled = true;
                lUIPawn[i].btnPawn.defaultColor = Color.white;
            }

            HideArrow();
        }

        public Vector3 GetUserIcon3DPos() {
            return Helper.Get3DPosFromNGUIObj(labelName.gameObject);
        }
        public Vector3 GetUIManaPosition() {
            return Helper.Get3DPosFromNGUIObj(uiPlayerMana.gameObject);
        }
        /// <summary>
        /// Sends the chosen emotion id to the server and closes the picker. The bubble itself
        /// appears through ShowSpeech.
        /// </summary>
        public void OnBtnSelectSpeech(UIEmotionData emotionData) {
            MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqShowSpeech(emotionData.emotionID);

            if (selectSpeech != null) {
                selectSpeech.SetActive(false);
            }

            if (goChatOpen != null)
                goChatOpen.SetActive(true);
        }
        /// <summary>
        /// The fixed variants send "emotion_1" to "emotion_5", which match the five objects
        /// ShowSpeech indexes.
        /// </summary>
        public void OnBtnSelectSpeech1() {
            MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqShowSpeech("emotion_1");

            if (selectSpeech != null) {
                selectSpeech.SetActive(false);
            }

            if (goChatOpen != null)
                goChatOpen.SetActive(true);
        }
        public void OnBtnSelectSpeech2() {
            MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqShowSpeech("emotion_2");
            if (selectSpeech != null) {
                selectSpeech.SetActive(false);
            }
            if (goChatOpen != null)
                goChatOpen.SetActive(true);
        }
        public void OnBtnSelectSpeech3() {
            MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqShowSpeech("emotion_3");
            if (selectSpeech != null) {
                selectSpeech.SetActive(false);
            }
            if (goChatOpen != null)
                goChatOpen.SetActive(true);
        }
        public void OnBtnSelectSpeech4() {
            MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqShowSpeech("emotion_4");
            if (selectSpeech != null) {
                selectSpeech.SetActive(false);
            }
            if (goChatOpen != null)
                goChatOpen.SetActive(true);
        }
        public void OnBtnSelectSpeech5() {
            MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqShowSpeech("emotion_5");
            if (selectSpeech != null) {
                selectSpeech.SetActive(false);
            }
            if (goChatOpen != null)
                goChatOpen.SetActive(true);
        }
        /// <summary>
        /// Further messages are dropped until HideSpeech runs 1.5 seconds later. "emotion_3" splits
        /// on '_' into index 3, which plays lEmotion[2]. A non-numeric suffix makes Int32.Parse
        /// throw, and a number outside 1 to 5 is out of range. A message matching neither prefix
        /// opens an empty bubble.
        /// </summary>
        public void ShowSpeech(string msg) {
            if (speechOn) {
                return;
            }
            speechOn = true;
            speech.SetActive(true);
            if (msg.Contains("emotiontext_")) {
                // 텍스트
                lbEmotionText.gameObject.SetActive(true);
                goEmotionPos.SetActive(false);
                lbEmotionText.text = NJGLocalization.GetBold(msg);
            }
            else if (msg.Contains("emotion_")) {
                // 이모티콘
                lbEmotionText.gameObject.SetActive(false);
                goEmotionPos.SetActive(true);
                string[] split = msg.Split('_');
                int index = System.Int32.Parse(split[1]);
                lEmotion[index - 1].SetActive(true);
                lEmotion[index - 1].GetComponent<Animation>().Play();
            }

            // The delay also acts as the cooldown, because speechOn stays true until HideSpeech
            // clears it.
            Invoke("HideSpeech", 1.5f);
        }

        /// <summary>
        /// Any active emotion object is hidden, so the next message starts from a clean bubble.
        /// </summary>
        void HideSpeech() {
            speechOn = false;

            for (int i = 0; i < lEmotion.Length; ++i) {
                if (lEmotion[i].activeSelf) {
                    lEmotion[i].SetActive(false);
                }
            }

            speech.SetActive(false);
        }

        public void ShowDice(Dice.eDiceValue[] diceValue) {
            MonoSingleton<BasePlayScene>.Instance.GetUIPlay().ShowDice(Owner, diceValue);
        }

        /// <summary>
        /// Also closes the movable-node selector when this prefab has one.
        /// </summary>
        public void HideDice() {
            MonoSingleton<BasePlayScene>.Instance.GetUIPlay().HideDice();
            
            if (uiSelectMovableNode != null) {
                uiSelectMovableNode.Hide();
            }
        }

        /// <summary>
        /// Ranks outside 1 to player count are ignored, and beforeRanking stays as it was. The
        /// first valid rank plays the up effect for 1 and the down effect otherwise. After that,
        /// moving to 1 plays up and leaving 1 plays down. Other changes, such as 3 to 2, change
        /// only the crown style.
        /// </summary>
        public void SetRanking(int ranking) {
            if (ranking < 1 || ranking > MonoSingleton<GameMgr>.Instance.GetPlayerCount()) {
                return;
            }

            if (beforeRanking == -1) {
                if (ranking == 1) {
                    fxRankingUp.Play();
                }
                else {
                    fxRankingDown.Play();
                }
            }
            else if (ranking != beforeRanking) {
                if (ranking == 1) {
                    fxRankingUp.Play();
                }
                else if (beforeRanking == 1) {
                    fxRankingDown.Play();
                }
            }

            // First place gets the gold crown, a 40-point font and a gradient. Any other rank
            // switches the gradient off and resets the colour to white.
            if (ranking == 1) {
                sprScore.spriteName = "icon_crown_gold";
                sprScore.SetDimensions(26, 23);
                labelScore.fontSize = 40;
                labelScore.applyGradient = true;
                labelScore.gradientTop = new Color(1.0f, 0.94f, 0.80f);
                labelScore.gradientBottom = new Color(1.0f, 0.76f, 0.235f);
            }
            else {
                sprScore.spriteName = "icon_crown_silver";
                sprScore.SetDimensions(21, 18);
                labelScore.fontSize = 32;
                labelScore.applyGradient = false;
                labelScore.color = Color.white;
            }

            beforeRanking = ranking;
        }

        /// <summary>
        /// True when this panel belongs to the local client's seat in GameMgr.
        /// </summary>
        private bool IsMySlot() {
            return Owner.Slot == MonoSingleton<GameMgr>.Instance.MySlot;
        }

        public void ShowStatus(string id, string status) {
            playerStatus.Show(true, id, status);
        }
        public void HideStatus() {
            playerStatus.Show(false, string.Empty, string.Empty);
        }

        public Vector3 GetPawnGridPos(int index) {
            return Helper.Get3DPosFromNGUIObj(lUIPawn[index].gameObject);
        }

        /// <summary>
        /// No bounds check; index must be a valid pawn card index.
        /// </summary>
        public void SetEnablePawnBtn(int index, bool enable) {
            lUIPawn[index].btnPawn.enabled = enable;
        }

        public Vector3 GetSkillGridPos(int pawnIndex) {
            return Helper.Get3DPosFromNGUIObj(lUIPawn[pawnIndex].uiSkill.gameObject);
        }

        /// <summary>
        /// Covers all MAX_PAWN_COUNT skill cards, including those of empty slots.
        /// </summary>
        public void SetEnableAllSkillBtn(bool enable) {
            for (int i = 0; i < Constants.MAX_PAWN_COUNT; i++) {
                lUIPawn[i].uiSkill.Enable(enable);
            }
        }

        public void SetEnableSkillBtn(int pawnIndex) {
            lUIPawn[pawnIndex].uiSkill.Enable(true);
        }

        public void HideAllUseSkillBtn() {
            for (int i = 0; i < Constants.MAX_PAWN_COUNT; i++) {
                lUIPawn[i].uiSkill.HideBtnUseSkill();
            }
        }

        public void ShowSelectPawn() {
            uiSelectMovableNode.ShowFirst(Owner);
        }

        public void ShowSelectMovableNode(List<MovableNode> listMovableNode) {
            uiSelectMovableNode.Set(Owner, listMovableNode);
        }


        public void ShowUIPawn(int pawnIndex, bool show) {
            lUIPawn[pawnIndex].Show(show);
        }

        /// <summary>
        /// Tweens the card to startPos in world space. The completion callback is empty, and
        /// showBtnCancel does not change anything here.
        /// </summary>
        public void MovePawnCard(int pawnIndex, bool showBtnCancel = false) {
                lUIPawn[pawnIndex].transform.DOMove(startPos.transform.position, Constants.MOVE_PAWN_CARD_DURATION).SetEase(Ease.InOutQuint).OnComplete(delegate {
                });
        }

        /// <summary>
        /// DOKill cancels any tween still running on this card before the return tween starts.
        /// Without it a move toward startPos could finish afterwards and leave the card out of
        /// place. With complete set and a pawn present, the server is unlocked only when the card
        /// arrives.
        /// </summary>
        public void MoveBackPawnCard(int pawnIndex, bool complete = false, bool intro = false)
        {
            if (intro)  // 인트로에서는 초기화 이펙트 , 턴이 끝나서 초기화 될 때는 이펙트 발생 X
            {
                MonoSingleton<SoundManager>.Instance.PlayOnce("charactercardmove");
            }
            // 카드 치우는 동안 1, 2번 카드 덮어지는 문제로 돌아가는 동안 호출되는것들 KIll 
            lUIPawn[pawnIndex].transform.DOKill();

            lUIPawn[pawnIndex].transform.DOLocalMove(lUIPawn[pawnIndex].InitialLocalPos, Constants.MOVE_PAWN_CARD_DURATION).SetEase(Ease.InOutQuint)
                .OnComplete(delegate
                {
                    Pawn pawn = Owner.GetPawn(pawnIndex);
                    if (pawn != null) {
                        // 말 이동 후 서버에 이동 완료를 알려줌
                        if (complete) {
                            MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
                        }
                    }
                });
        }

        public void SetPawnCardPosition(int pawnIndex, Vector3 pos) {
            lUIPawn[pawnIndex].gameObject.SetActive(true);
            lUIPawn[pawnIndex].transform.position = pos;
        }
        /// <summary>
        /// Kills running tweens first; otherwise a live tween would pull the card away again after
        /// the snap.
        /// </summary>
        public void ResetPawnCardPosition(int pawnIndex) {
            lUIPawn[pawnIndex].transform.DOKill();
            lUIPawn[pawnIndex].transform.localPosition = lUIPawn[pawnIndex].InitialLocalPos;
        }

        /// <summary>
        /// Coroutine that reveals each occupied slot 0.15 seconds apart. Empty slots are hidden
        /// with no wait. It assumes GetPawn returns a pawn for every slot whose id is not -1.
        /// </summary>
        public IEnumerator IEPlayIntroPawn() {
            float pawnSetTime = 0.15f;
            for (int i = 0; i < Constants.MAX_PAWN_COUNT; ++i) {
                RoomPlayer pPlayer = MonoSingleton<GameMgr>.Instance.GetPlayer(Owner.Index);
                if (pPlayer.pawnInfos[i].id == -1)
                {
                    lUIPawn[i].gameObject.SetActive(false);
                    lUIPawn[i].uiSkill.gameObject.SetActive(false);
                    continue;
                }
                lUIPawn[i].gameObject.SetActive(true);
                Pawn pawn = Owner.GetPawn(i);
                pawn.PlayIntroPawn();
                yield return new WaitForSeconds(pawnSetTime);
            }
        }
        /// <summary>
        /// Each skill card runs its own intro coroutine, started 0.3 seconds after the previous
        /// one. There is no wait after the last card.
        /// </summary>
        public IEnumerator IEPlayIntroSkill() {
            for (int i = 0; i < Constants.MAX_PAWN_COUNT; ++i) {
                if (lUIPawn[i].uiSkill != null) {
                    StartCoroutine(lUIPawn[i].uiSkill.IEPlayIntro());
                    if (i < Constants.MAX_PAWN_COUNT - 1)
                        yield return new WaitForSeconds(0.3f);
                }
            }
        }

        /// <summary>
        /// Not shown in tutorials. No index check is made on pawnIndex.
        /// </summary>
        public void ShowPreviewSkillInfo(int pawnIndex) {
            if (MonoSingleton<GameMgr>.Instance.IsTutorial()) {
                return;
            }

            previewSkillInfo.gameObject.SetActive(true);
            previewSkillInfo.Show(Owner, Owner.GetPawn(pawnIndex), true);
        }

        public void HidePreviewSkillInfo() {
            previewSkillInfo.gameObject.SetActive(false);
        }

        /// <summary>
        /// Empty pawn slots get their skill card deactivated and occupied ones activated. Null
        /// skill cards are skipped.
        /// </summary>
        public void ShowSkillCard() {
            for (int i = 0; i < Constants.MAX_PAWN_COUNT; ++i) {
                RoomPlayer pPlayer = MonoSingleton<GameMgr>.Instance.GetPlayer(Owner.Index);
                if (pPlayer.pawnInfos[i].id == -1)
                {
                    if (lUIPawn[i].uiSkill != null)
                    {
                        lUIPawn[i].uiSkill.Active(false);
                    }
                    continue;
                }
                if (lUIPawn[i].uiSkill != null)
                {
                    lUIPawn[i].uiSkill.Active(true);
                }
            }
        }

        /// <summary>
        /// Used on reconnect. oldMana goes to 0, the bar is rebuilt and SkipInit shows the current
        /// mana without animating. The flag, which Set hid, is made visible.
        /// </summary>
        public void InitManaForReEnter() {
            oldMana = 0f;
            uiPlayerMana.InitMana(Owner.Index, Owner.MaxMana);
            uiPlayerMana.SkipInit((int)Owner.Mana, Owner.MaxMana);
            uiFlag.gameObject.SetActive(true);
        }

        /// <summary>
        /// The start effect sits on the pawn card in the UI. The complete and die effects below sit
        /// at the pawn's board position converted to UI space. StopEff deactivates each effect
        /// after its main duration.
        /// </summary>
        public void PlayEffStart(int pawnIndex)
        {
            psStarts[pawnIndex].gameObject.SetActive(true);
            psStarts[pawnIndex].transform.position = lUIPawn[pawnIndex].transform.position;
            psStarts[pawnIndex].Play();
            StartCoroutine(StopEff(psStarts[pawnIndex]));
        }

        public void PlayEffComplete(int pawnIndex)
        {
            psCompletes[pawnIndex].gameObject.SetActive(true);
            psCompletes[pawnIndex].transform.position = Helper.GetUIPosFrom3DPos(Owner.GetPawn(pawnIndex).GetPos());

            psCompletes[pawnIndex].Play();
            StartCoroutine(StopEff(psCompletes[pawnIndex]));
        }

        public void PlayEffDie(int pawnIndex)
        {
            psDies[pawnIndex].gameObject.SetActive(true);
            psDies[pawnIndex].transform.position = Helper.GetUIPosFrom3DPos(Owner.GetPawn(pawnIndex).GetPos());

            psDies[pawnIndex].Play();
            StartCoroutine(StopEff(psDies[pawnIndex]));
        }

        /// <summary>
        /// Waits one main-module duration, so a looping effect is cut off when that time ends.
        /// </summary>
        IEnumerator StopEff(ParticleSystem ps)
        {
            yield return new WaitForSeconds(ps.main.duration);
            ps.gameObject.SetActive(false);
        }

        /// <summary>
        /// When bgSkill is missing, the method returns before it touches the mana widget or
        /// panelSkill.
        /// </summary>
        public void ActivePanelSkill(bool active)
        {
            if (bgSkill == null)
                return;
            bgSkill.SetActive(active);

            uiPlayerMana.gameObject.SetActive(active);
            panelSkill.SetActive(active);
        }

    }
}
