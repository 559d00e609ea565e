/*
 * Drives one seat of a two-dice board game: this player's pawns, dice, item-card hand, chance
 * cards, mana, score and a selection state machine held in State. Server-driven calls such as
 * BeginTurn, ShowDices, StartMove and EndTurn update that state and the UI, and many of them end
 * with GameServerUnlock so the next server message can run. Update reads one click or touch per
 * frame and, in the owner's turn, passes it to UpdateManual, which raycasts nodes and pawns, or
 * runs UpdateAuto, which picks targets through delayed coroutines. Prepare methods fill
 * listActivePawn and set State; the matching Select methods send the server request and restore
 * pawn depths.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace DiceClient
{
    /// <summary>
    /// One instance exists per seat. Init(RoomPlayer, ...) and then Setup must run before Update or
    /// any turn call, because dices, uiPlay and uiPlayerInfo are only filled by the loading
    /// callbacks and by SetUIPlayerInfo.
    /// </summary>
    public class Player : MonoBehaviour
    {
        #region ItemCard
        /// <summary>
        /// Target mode of the item card being played, copied from the card table in UseItemCard.
        /// SelectInstallNode and SelectPawn read it to choose between an item-card request and a
        /// chance-card request, and EndUseItemCard puts it back to None.
        /// </summary>
        private eItemCardTargetSelect m_itemCardTargetSelect;
        /// <summary>
        /// Dice buff for the coming roll, set by SetItemCardDiceBufType. Update applies
        /// Dice_Two_Sum once both dice stop, then sets this back to None, so a buff lasts one roll.
        /// </summary>
        private ePlayerDiceBufType m_diceBufType;
        /// <summary>
        /// Set to Move only when the card table Type is 1; other card types leave it as it was.
        /// BeginTurn and StartMove put it back to None.
        /// </summary>
        private eItemCardType m_usedItemCardType;
        /// <summary>
        /// The item cards in hand, in order. Order matters: DiscardItemCard may remove by slot
        /// index, and for other players it always removes the first entry.
        /// </summary>
        private List<int> m_listItemCardId = new List<int>();
        /// <summary>
        /// Id of the card currently being played, or -1. ReqNoAction checks it to send an item-card
        /// request instead of a chance-card one; EndUseItemCard clears it.
        /// </summary>
        private int m_useItemCardId = -1;
        /// <summary>
        /// Id of the last played card. It is set together with m_useItemCardId but survives
        /// EndUseItemCard, and is only reset to -1 when ShowDices starts the next roll.
        /// </summary>
        private int m_usedItemCardId = -1;
        /// <summary>
        /// Slot to discard from, or -1 to discard by searching for the card id. EndUseItemCard
        /// passes it to the UI before resetting it to -1.
        /// </summary>
        private int m_discardItemCardSlot = -1;
        
        public List<int> ListItemCardId { get { return m_listItemCardId; } }
        public int UsedItemCardId { get { return m_usedItemCardId; } }
        public ePlayerDiceBufType DiceBufType { get { return m_diceBufType; } }
        public eItemCardType UsedItemCardType { get { return m_usedItemCardType; } }

        public void ClearItemCardList()
        {
            m_listItemCardId.Clear();
        }

        /// <summary>
        /// Stores the buff. For either dice-control value it also shows the curse-style dice icon
        /// through SetDiceSmall and ends whatever skill the scene has in progress, passing false so
        /// that EndUseSkill does not call GameServerUnlock itself.
        /// </summary>
        public void SetItemCardDiceBufType(ePlayerDiceBufType itemCardDiceBufType)
        {
            m_diceBufType = itemCardDiceBufType;

            if (m_diceBufType == ePlayerDiceBufType.DiceControl_Small
                || m_diceBufType == ePlayerDiceBufType.DiceControl_Large)
            {
                SetDiceSmall();

                if (MonoSingleton<BasePlayScene>.Instance.UsingSkillPlayer != null)
                {                    
                    MonoSingleton<BasePlayScene>.Instance.UsingSkillPlayer.EndUseSkill(false);
                }
            }
        }

        public void InitDiceBufType()
        {
            m_diceBufType = ePlayerDiceBufType.None;
        }
        
        /// <summary>
        /// Appends every id that is not negative; for example {5, -1, 7} adds 5 and 7. The UI still
        /// receives the whole array. For the local player the cards are shown and this method does
        /// not unlock the server; for other players only the remaining count is refreshed and the
        /// server is unlocked here.
        /// </summary>
        public void AddItemCard(int[] addCardIds)
        {
            for (int i = 0; i < addCardIds.Length; ++i)
            {
                if (addCardIds[i] <= -1)
                    continue;

                m_listItemCardId.Add(addCardIds[i]);
            }
            
            if (IsMine)
            {
                uiPlay.ShowAddItemCards(this, addCardIds);
            }
            else
            {
                uiPlayerInfo.SetRemainItemCardCount();
                MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
            }
        }

        /// <summary>
        /// Replaces the whole hand, as SetInfo does on reconnect. Unlike AddItemCard it copies
        /// every id, including negative ones. A null or empty array leaves the hand empty and only
        /// refreshes the count; otherwise the card icon is reset instead.
        /// </summary>
        public void SetItemCardIds(int[] addCardIds)
        {
            ClearItemCardList();

            if (addCardIds == null || addCardIds.Length <= 0)
            {
                uiPlayerInfo.SetRemainItemCardCount();
                return;
            }
            
            for (int i = 0; i < addCardIds.Length; ++i)
            {
                m_listItemCardId.Add(addCardIds[i]);
            }
            
            uiPlayerInfo.SetItemCardIcon(eShowItemCardType.None);
        }

        public void SetDiscardItemCardSlot(int itemCardSlot)
        {
            m_discardItemCardSlot = itemCardSlot;
        }

        /// <summary>
        /// For the local player the card is removed by slot when a slot was set, otherwise by the
        /// first matching id; an id that is not in the hand removes nothing. For other players the
        /// first entry is removed whatever the id, so their list only serves as a count.
        /// </summary>
        public void DiscardItemCard(int itemCardId)
        {
            if (IsMine)
            {
                if (m_discardItemCardSlot < 0)
                {
                    for (int i = 0; i < m_listItemCardId.Count; ++i)
                    {
                        if (m_listItemCardId[i] == itemCardId)
                        {
                            m_listItemCardId.RemoveAt(i);
                            break;
                        }
                    }
                }
                else
                {
                    m_listItemCardId.RemoveAt(m_discardItemCardSlot);
                }

                // Three is the hand limit shared with HasDicardItemCard. With more than three the
                // discard panel opens again, so a hand of 5 goes 5 to 4 (panel reopens) to 3
                // (discard icon shown).
                if (m_listItemCardId.Count <= 3)
                {
                    uiPlayerInfo.SetItemCardIcon(eShowItemCardType.Discard);
                }
                else if (IsMine)
                {
                    uiPlay.ShowDiscardItemCards(this);
                }
            }
            else
            {
                m_listItemCardId.RemoveAt(0);
            }
            
            uiPlayerInfo.SetRemainItemCardCount();
        }

        public int GetItemCardCount()
        {
            return m_listItemCardId.Count;
        }

        /// <summary>
        /// True when the hand is over the three-card limit that DiscardItemCard also uses.
        /// </summary>
        public bool HasDicardItemCard()
        {
            if (m_listItemCardId.Count > 3)
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// An id that is not in the card table returns before anything changes. Otherwise the card
        /// is recorded, skill buttons and, for the local non-tutorial player, the roll panel are
        /// hidden, and the card either goes straight to the server or opens a selection whose
        /// Select handler sends the request later.
        /// </summary>
        public void UseItemCard(int itemCardId)
        {
            ItemCardTable.Base.Param paramItemCard = MonoSingleton<GameMgr>.Instance.GameTableData.ItemCardData.FindBase(itemCardId);
            if (paramItemCard == null)
            {
                return;
            }

            // Both ids are set: m_useItemCardId marks the card as pending and is cleared in
            // EndUseItemCard, while m_usedItemCardId stays until the next roll.
            m_useItemCardId = itemCardId;
            m_usedItemCardId = itemCardId;
            m_itemCardTargetSelect = (eItemCardTargetSelect) paramItemCard.TargetSelect;

            if (paramItemCard.Type == 1)
            {
                m_usedItemCardType = eItemCardType.Move;
            }
            
            uiPlayerInfo.HideAllUseSkillBtn();
            
            if (IsMine && !MonoSingleton<GameMgr>.Instance.IsTutorial())
            {
                ShowUIRollTheDice(false, 0f);
            }
            
            // Cards without a target need no further input, so the request is sent at once; in the
            // tutorial the scripted sequence advances instead.
            if (m_itemCardTargetSelect == eItemCardTargetSelect.None)
            {
                if (!MonoSingleton<GameMgr>.Instance.IsTutorial())
                {
                    MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqUseItemCard(itemCardId);
                }
                else
                {
                    MonoSingleton<BasePlayScene>.Instance.NextState();
                }
            }
            else
            {
                switch (m_itemCardTargetSelect)
                {
                    case eItemCardTargetSelect.StealthPawn:
                    {
                        PrepareStealth(eSelectPawnState.MyPawn);
                    }
                    break;

                    case eItemCardTargetSelect.InstallObstacle: // 지뢰, 스프링 설치
                    {
                        // UsingSkillPawn becomes null here; SelectInstallNode tells card and skill
                        // apart by the UsingSkill flag, and m_itemCardTargetSelect then routes the
                        // request to ReqUseItemCard.
                        PrepareInstallNode(null);
                    }
                    break;

                    case eItemCardTargetSelect.DeminingObstacle:
                    {
                        PrepareDemining();
                    }
                    break;
                }
            }
        }
        
        /// <summary>
        /// Runs when the server reports the card finished. Other players' cards are shown with the
        /// discard slot that is still set, so the reset of m_discardItemCardSlot has to come after
        /// that call. The local player gets the roll panel back after 0.5 seconds.
        /// </summary>
        public void EndUseItemCard(int useItemCardId)
        {
            if (!IsMine)
            {
                uiPlay.ShowUseItemCard(this, useItemCardId, m_discardItemCardSlot, eShowItemCardType.OnlyShow, true);
                uiPlayerInfo.SetRemainItemCardCount();
            }
            else
            {
                ShowUIRollTheDice(true, 0.5f);
            }

            m_useItemCardId = -1;
            m_discardItemCardSlot = -1;
            m_itemCardTargetSelect = eItemCardTargetSelect.None;
        }
        #endregion
        
        #region 서버 연결 시 사용
        /// <summary>
        /// Room data passed to Init; GetPawnInfo reads each pawn's level from it while pawns load,
        /// and Setup reads the level and coin.
        /// </summary>
        public RoomPlayer Info { get; private set; }
        public int Id { get; private set; }
        public int Slot { get; private set; }
        /// <summary>
        /// Init sets this equal to the slot; team checks in the selection and raycast code compare
        /// these values.
        /// </summary>
        public int TeamIndex { get; private set; }
        /// <summary>
        /// Seat position passed to Init. It chooses the dice direction, the foothold model suffix,
        /// the dice level check and the StartPawn effect name.
        /// </summary>
        public int Index { get; private set; }
        public bool IsMyTurn { get; private set; }
        #endregion

        public Color MyColor { get; private set; }
        /// <summary>
        /// Set in Init by comparing the slot with GameMgr.MySlot; SetInfo can only set it to true,
        /// while BeginTurn sets it from its argument.
        /// </summary>
        public bool IsMine { get; private set; }
        public int Score { get; private set; }
        public int MyTurnCount { get; private set; }
        /// <summary>
        /// AddMana keeps this within 0 to MaxMana.
        /// </summary>
        public float Mana { get; private set; }        // 현재 마력
        public int MaxMana { get; private set; }       // 최대 마력
        public bool AddManaPerAttack { get; private set; }
        /// <summary>
        /// Current step of the turn. Update, UpdateAuto and UpdateManual branch on it, and the
        /// Prepare and Select methods move it between values.
        /// </summary>
        public eState State { get; private set; }

        /// <summary>
        /// Read by FindActivePawns(bool, Pawn), which returns null while this is None.
        /// </summary>
        private eSelectPawnState selectPawnState = eSelectPawnState.None;    // 이펙트 선택 방식에 따른 상태
        public List<Pawn> ListPawn { get { return listPawn; } }
        private List<Pawn> listPawn = new List<Pawn>();
        /// <summary>
        /// Set to this in Setup; BeginTurn compares against it before raising a pawn's depth.
        /// </summary>
        public Player PawnOwner { get; private set; }       // 폰 소유자
        /// <summary>
        /// Can hold another player's pawn when a combined carriage is selected through ChangePawn.
        /// </summary>
        public Pawn CurrentPawn { get; private set; }        // 현재 선택 된 폰
        private Pawn attackerPawn;              // 공격할 폰
        /// <summary>
        /// Set in StartAttack and used by OnAttack to play the hit; EndOnAttack clears it.
        /// </summary>
        private Pawn targetPawnOnNode;
        public Pawn UsingSkillPawn { get; private set; }    // 사용한 스킬 폰
        /// <summary>
        /// Copied from the chosen MovableNode in StartMove.
        /// </summary>
        private Pawn combinePawnOnNode;         // 합체할 폰

        /// <summary>
        /// Fixed pool of MAX_MOVABLE_NODE_NUM entries built once in Setup. An entry is free while
        /// MyNode is null; SetMovableNode fills the first free one and ResetMovableNode frees them
        /// all.
        /// </summary>
        private List<MovableNode> listMovableNode = new List<MovableNode>();
        /// <summary>
        /// Filled by LoadDice. A value of -1 or lower means the dice has no usable number; -2 marks
        /// a dice that ShowDices ends at once without rolling.
        /// </summary>
        private Dice[] dices = new Dice[2]; // 주사위 2개
        private Vector3 diceForward = Vector3.zero;
        /// <summary>
        /// Score waiting to be applied. KeepAddScore sets it and AddScore applies it once and sets
        /// it back to 0.
        /// </summary>
        private int addScore;
        private GameObject[] dicesPos;

        /// <summary>
        /// Euler rotations, each labelled with the face value it shows.
        /// </summary>
        private Vector3[] presetRotDiceValue = new Vector3[] { new Vector3(30f, 45f, 0f),        // 2
                                                                   new Vector3(-150f, 45f, 0f),       // 4
                                                                   new Vector3(120f, 45f, 0f),        // 6
                                                                   new Vector3(0f, 135f, -150f),      // 5
                                                                   new Vector3(0f, 135f, 30f),        // 3
                                                                   new Vector3(0f, 135f, -60f) };     // 1

        /// <summary>
        /// The single chance card being resolved, set by ActionBeforeChanceCard,
        /// ActionAfterMoveChanceCard or SetDiceValue. SelectInstallNode, SelectPawn and ReqNoAction
        /// send its ID.
        /// </summary>
        private ChanceCardTable.Base.Param chanceCardData;
        /// <summary>
        /// Up to two chance cards offered with a roll, one per position in the server's id list;
        /// ShowDices and Init clear both slots.
        /// </summary>
        private ChanceCardTable.Base.Param[] chanceCardDatas = new ChanceCardTable.Base.Param[2];
        /// <summary>
        /// Null until the first Prepare call. Each Prepare first puts the previous list back to
        /// default depth, then replaces it.
        /// </summary>
        private List<Pawn> listActivePawn;  // 선택 가능한 폰 리스트
        public List<Pawn> ListActivePawn { get { return listActivePawn; } }

        private int selectedMyPawnCarriageIndex = -1;
        /// <summary>
        /// May hold other players' pawns; BeginTurn reapplies their stealth view and Vision removes
        /// every entry not owned by this player.
        /// </summary>
        private List<Pawn> listStealthPawn = new List<Pawn>();
        public bool DiceCurse { get; set; }
        /// <summary>
        /// More than 0 makes GetDiceSkillIconName return the dice-curse skill icon.
        /// </summary>
        public int remainDiceCurseTurn;
        /// <summary>
        /// One flag per card slot, mirrored to the UI by UIShowKeepCard.
        /// </summary>
        private bool[] keepCard = new bool[Constants.CARD_SLOT_CNT];
        /// <summary>
        /// Slot offered by the defence popup; DefenceOk sends it, and both popup answers set it
        /// back to -1.
        /// </summary>
        private int currentKeepCardSlot = -1;
        /// <summary>
        /// Index sent back with ReqUseKeepCard after the popup is answered.
        /// </summary>
        public int AskUseBufIndex = -1;
        private int askKeepCardTotalCount;
        private int askKeepCardCount;

        private UIPlayerInfo uiPlayerInfo;
        private UIPlay uiPlay;

        /// <summary>
        /// Lets SetAuto confirm a defence popup that was already open when auto mode was turned on.
        /// </summary>
        private bool isShowUseBufPopup;
        /// <summary>
        /// Handles of the auto coroutines. A non-null handle means a run is pending, and since
        /// UpdateAuto runs every frame, these checks keep it from starting the same coroutine
        /// again.
        /// </summary>
        private Coroutine crSelectInstallNode;
        private Coroutine crSelectPawn;
        private Coroutine crAutoRoll;
        private Coroutine crSelectPlayer;
        private Coroutine crSelectWaitingPawn;
        /// <summary>
        /// Targets chosen ahead for auto mode. A null pawn or node makes UpdateAuto fall back to
        /// its own choice, and a slot of -1 makes AutoSelectPlayer pick a random other player.
        /// </summary>
        public Pawn AutoSkillTargetPawn;
        public Node AutoSkillTargetNode;
        public int AutoSkillTargetPlayerSlot = -1;
        /// <summary>
        /// One flag per pawn index; true blocks manual selection of that pawn. Setup creates it all
        /// false and the tutorial sets entries as the player follows its steps.
        /// </summary>
        public bool[] LockPawnIndex;

        /// <summary>
        /// Passed to Dice.InitPos for each dice in ShowDices.
        /// </summary>
        public bool DoubleDice;
        /// <summary>
        /// StartMove waits MOVE_PAWN_CARD_DURATION when this is true for a non-local, non-tutorial
        /// player, then clears it.
        /// </summary>
        private bool movePawnCard;  // 폰을 등장(이동)시킬 차례가 다가와서 UIPawn이 이동해야되는 경우
        /// <summary>
        /// Limits OneMoreRollCount to one increase per roll; ShowDices and ResetOneMoreRollCount
        /// clear it.
        /// </summary>
        private bool alreadyOneMoreRoll;
        /// <summary>
        /// Only the first non-skill attack after a roll adds a roll; ShowDices clears this.
        /// </summary>
        private bool showOneMoreRollOnAttack;
        /// <summary>
        /// Pawn that just attacked. While set, choosing any other pawn is refused with a message
        /// and this pawn must move next; BeginTurn and StartMove clear it.
        /// </summary>
        public Pawn succeededAttackPawn;

        public int StepOnMinePawnIndex { get; private set; }        // 지뢰 밟은 폰 인덱스

        /// <summary>
        /// Created only for the local player in Setup, so the shortcut effect methods need the
        /// local player.
        /// </summary>
        private ParticleSystem effShortcut;
        private Coroutine crEffShortcut;
        private bool attackBySkill;
		public UIPlayerInfo PlayerInfoUI { get { return uiPlayerInfo; } }
        
        public UIPlay GetUIPlay()
        {
            return uiPlay;
        } 

        public bool UsingSkill { get; private set; }
        public int UsedSkillType { get; private set; }

        public bool IsAuto { get; private set; }
        public int OneMoreRollCount { get; private set; }
        public float EffShortCutDuration { get; private set; }

        private ParticleSystem effSelect;

        /// <summary>
        /// One effect per pawn index, created only for the local player; null entries make
        /// PlayUnLockSkill and PlayLockSkill do nothing.
        /// </summary>
        private EffBlackHole[] effBlackHole = new EffBlackHole[Constants.MAX_PAWN_COUNT];

        public int RemainNoUseSkill { get; private set; }

        /// <summary>
        /// Blocks pawn picking in UpdateManual; the tutorial sets it after each pick so only one
        /// choice is taken.
        /// </summary>
        public bool LockSelect { get; set; }

        /// <summary>
        /// In the tutorial, pawn selection only accepts this pawn.
        /// </summary>
        public Pawn SetTargetPawn { get; set; }
        /// <summary>
        /// When true, ShowMovableNode skips the first dice's first path and offers only its second.
        /// </summary>
        public bool ShowOnlyNode2 { get; set; }

        /// <summary>
        /// Scope of pawns that the FindActivePawns family collects.
        /// </summary>
        public enum eSelectPawnState
        {
            None = 0,
            MyPawn = 1,
            MyTeam = 2,
            Opponent = 3,
            All = 4,
        }
        
        public enum eState
        {
            None = 0,
            StartRoll,
            EndRoll,
            SelectMovableNode,
            SelectInstallNode,
            SelectDeminingNode,
            SelectPawn,
            SelectPlayer,
            SelectWaitingPawn,
        }

        /// <summary>
        /// Hides Component.transform with a reference cached in Awake, so every use in this class
        /// goes through the cached field.
        /// </summary>
        private new Transform transform;

        /// <summary>
        /// Pawn depths: default, raised for the player whose turn it is, and highest for selection
        /// candidates. Board highlights use SPR_DEPTH_SELECT_PAWN - 1 so they sit just under the
        /// candidates.
        /// </summary>
        public static int SPR_DEPTH_DEFAULT = 2;
        public static int SPR_DEPTH_AT_MY_TURN = 4;
        public static int SPR_DEPTH_SELECT_PAWN = 6;

        private void Awake()
        {
            transform = GetComponent<Transform>();

            ResetCurrentPawn();
        }

        /// <summary>
        /// Full reset for a replayed or restarted round. StopAllCoroutines also stops the auto
        /// coroutines, and their handles are cleared so they can start again.
        /// </summary>
        private void Init()
        {
            // StopAllCoroutines also stops the delayed unlock and shortcut coroutines, so no
            // pending reveal or skill unlock runs after the reset.
            StopAllCoroutines();
            crSelectInstallNode = null;
            crSelectPawn = null;
            crAutoRoll = null;
            crSelectPlayer = null;
            crSelectWaitingPawn = null;

            State = eState.None;
            selectPawnState = eSelectPawnState.None;

            ResetCurrentPawn();

            UsingSkillPawn = null;
            targetPawnOnNode = null;
            combinePawnOnNode = null;

            // The offered chance cards and the keep-card flags are cleared so that nothing from
            // the previous round is shown or sent.
            for (int i = 0; i < chanceCardDatas.Length; i++)
            {
                chanceCardDatas[i] = null;
            }
            selectedMyPawnCarriageIndex = -1;
            listStealthPawn.Clear();
            DiceCurse = false;
            remainDiceCurseTurn = 0;

            for (int i = 0; i < Constants.CARD_SLOT_CNT; i++)
            {
                keepCard[i] = false;
            }
            currentKeepCardSlot = -1;
            AskUseBufIndex = -1;
            askKeepCardTotalCount = 0;
            askKeepCardCount = 0;
            
            StepOnMinePawnIndex = -1;
            this.UsingSkill = false;
            this.UsedSkillType = 0;
            // Also clears alreadyOneMoreRoll, so the first double or attack of the new round can
            // add a roll again.
            ResetOneMoreRollCount();
            RemainNoUseSkill = 0;
            attackBySkill = false;
            LockSelect = false;
            SetTargetPawn = null;

            uiPlayerInfo.uiPlayerMana.gameObject.SetActive(true);
            if (uiPlayerInfo.spSkillBG != null)
            {
                uiPlayerInfo.spSkillBG.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Reads one press per frame: the left mouse button on Windows and macOS players and
        /// editors, the first touch entering Began elsewhere. Outside the owner's turn a press only
        /// turns auto mode off. In the turn a finished move is handled first, then a finished roll,
        /// then input for the local player.
        /// </summary>
        private void Update()
        {
            bool touch = false;
            if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer ||
                Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
            {
                touch = Input.GetMouseButtonDown(0);
            }
            else
            {
                if (Input.touchCount > 0)
                {
                    touch = (Input.GetTouch(0).phase == TouchPhase.Began);
                }
            }

            // 자동인 경우 클릭하면 비활성
            if (IsMyTurn == false)
            {
                if (IsAuto)
                {
                    if (touch)
                    {
                        SetAuto(false);
                    }
                }
                
                return;
            }

            // A pawn that reached EndMove is set back to None right away, so this block runs once
            // per move before the server is unlocked or the tutorial advances.
            if (CurrentPawn != null && CurrentPawn.State == Pawn.eState.EndMove)
            {
                uiPlayerInfo.UpdatePlayerInfo();

                CurrentPawn.FixChooseCenterNode();
                CurrentPawn.SetState(Pawn.eState.None);

                if (!MonoSingleton<GameMgr>.Instance.IsTutorial())
                {
                    MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
                }
                else
                {
                    MonoSingleton<BasePlayScene>.Instance.NextState();
                }
            }
            else
            {
                #region STATE_START_ROLL
                // The roll counts as finished only when both dice report End.
                if (State == eState.StartRoll)
                {
                    if (dices[0].End == true && dices[1].End == true)
                    {
                        SetState(eState.EndRoll);
                        uiPlay.ShowOneMoreRoll(this);
                        ShowDicesValue();

                        if (IsMine == false && MonoSingleton<GameMgr>.Instance.IsTutorial() == false)
                        {
                            uiPlayerInfo.ShowStatus(name, NJGLocalization.Get("ui_player_status_select_node"));
                        }
                        

                        if (MonoSingleton<GameMgr>.Instance.IsTutorial())
                        {
                            MonoSingleton<BasePlayScene>.Instance.NextState();
                        }

                        if (IsMine == true)
                        {
                            PlayEffsWaitingOnBoard();
                        }

                        // 전부 다 대기 중이고 주사위 버프가 없으면 UIPawn 원래 위치로
                        if (IsAllPawnWaiting() == true && dices[0].Value <= -1 && dices[1].Value <= -1)
                        {
                            for (int i = 0; i < listPawn.Count; i++)
                            {
                                if (i >= listPawn.Count)
                                    continue;
                                
                                uiPlayerInfo.ResetPawnCardPosition(listPawn[i].Index);
                            }
                        }

                        uiPlayerInfo.ShowDiceCurse(false);
                        // The two-sum buff merges the dice: 3 and 4 become dices[0] = 7 and
                        // dices[1] = -2, and ShowMovableNode skips a second dice whose value is
                        // -2.
                        if (this.m_diceBufType == ePlayerDiceBufType.Dice_Two_Sum)
                        {
                            dices[0].SetValue(dices[0].Value + dices[1].Value);
                            dices[1].SetValue(-2); // 마지막 하나가 -1일때 예외처리 
                                if (MonoSingleton<GameMgr>.Instance.IsTutorial() == true)
                            {
                                ShowMovableNode(false);
                            }
                        }

                        m_diceBufType = ePlayerDiceBufType.None;

                        // After an attack the attacker has to move again. If it cannot move, a
                        // zero-step move to its own node is sent; otherwise it is selected as if
                        // the player had tapped it.
                        if (succeededAttackPawn != null)
                        {
                            if (succeededAttackPawn.IsNoMovement(nonActive: false) == true)
                            {
                                MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqMovePawn(succeededAttackPawn.Index, 0, succeededAttackPawn.GetCurNodeId());
                            }
                            else
                            {
                                SelectPawnInUpdateManual(succeededAttackPawn);
                            }
                        }

                        MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
                    }
                    else
                    {
                        // While the dice are still rolling, a one-more-roll flag on the first dice
                        // shows the banner once and is cleared.
                        if (dices[0].ShowOneMoreRoll == true)
                        {
                            uiPlay.ShowOneMoreRoll(this, true);
                            dices[0].ShowOneMoreRoll = false;
                        }
                    }
                }
                #endregion
                else if (IsMine == true) // MINE
                {
                    if (IsAuto == true)
                    {
                        UpdateAuto();
                    }
                    else // AUTO 모드 아닐 때
                    {
                        if (touch)
                        {
                            UpdateManual();
                        }
                    }
                }
                
                // Touch down
                if (touch)
                {
                    if (IsAuto == true)
                    {
                        SetAuto(false);
                    }
                }
            }
        }

        /// <summary>
        /// Child pawns are skipped because they travel inside another pawn's carriage and have no
        /// waiting effect of their own.
        /// </summary>
        public void PlayEffsWaitingOnBoard()
        {
            for (int i = 0; i < listPawn.Count; i++)
            {
                if (i >= listPawn.Count)
                    continue;
                
                if (listPawn[i].CombineState == Pawn.eCombineState.Child)
                    continue;

                listPawn[i].PlayEffWaitingOnBoard();
            }
        }

        /// <summary>
        /// Chooses the animation by comparing the slot with GameMgr.MySlot rather than IsMine, and
        /// only unlocks the server after that animation coroutine has finished.
        /// </summary>
        public IEnumerator PlayArriveLastPawn()
        {
            if (Slot == MonoSingleton<GameMgr>.Instance.MySlot)
            {
                yield return StartCoroutine(uiPlay.PlayWinChance());
            }
            else
            {
                yield return StartCoroutine(uiPlay.PlayLoseChance());
            }        
            
            MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
        }

        /// <summary>
        /// True only when exactly one pawn is left that is neither Complete nor a child, and the
        /// board says it can reach the end from its node in one move. For example, two such pawns
        /// give false without asking the board. With bCheckSpringMine, a mine or spring on that
        /// pawn's node also gives false.
        /// </summary>
        public bool IsArriveLastPawn(bool bCheckSpringMine)
        {
            int lastRootNode = 5;
            bool leftOneMorePawn = false;

            int activePawnCount = 0;
            Pawn activePawn = null;
            for (int i = 0; i < ListPawn.Count; ++i)
            {
                if (ListPawn[i].State != Pawn.eState.Complete)
                {
                    if (ListPawn[i].CombineState == Pawn.eCombineState.None || ListPawn[i].CombineState == Pawn.eCombineState.Parent)
                    {
                        activePawnCount++;
                        activePawn = ListPawn[i];
                    }
                }
            }
            
            leftOneMorePawn = activePawnCount == 1;
            bool mineOnOrSpringOn = (activePawn.GetCurNode().MineOn || activePawn.GetCurNode().SpringOn);

            bool ignoreCheckSpringMine = false;
            if (bCheckSpringMine == true)
            {
                ignoreCheckSpringMine = leftOneMorePawn && !mineOnOrSpringOn;
            }
            else
            {
                ignoreCheckSpringMine = leftOneMorePawn;
            }
            if (ignoreCheckSpringMine == true)
            {
                bool toEnd = MonoSingleton<Board>.Instance.IsToEndOneTime(activePawn.GetCurNode(), lastRootNode);
                if (toEnd == true)
                {                    
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sends the chosen node for whatever asked for it. Without a skill, an install or demining
        /// item card goes through ReqUseItemCard and anything else through ReqUseChanceCard, which
        /// gets isChanceCard = true when the state was demining. With a skill, the node goes to
        /// ReqUseSkill.
        /// </summary>
        public void SelectInstallNode(Node node)
        {
            MonoSingleton<LocalRePlay>.Instance.StampLog(LocalRePlay.Type.User, "Player_Update_SelectInstallNode", System.BitConverter.GetBytes(Slot));

            bool isChanceCard = false;
            // The demining state is read before SetState below overwrites it, which is why this
            // check comes first.
            if (State == eState.SelectDeminingNode)
            {
                isChanceCard = true;
                MonoSingleton<BasePlayScene>.Instance.ActiveBgDark(false);
            }
            SetState(eState.None);
            
            if (UsingSkill == false)
            {
                if (m_itemCardTargetSelect == eItemCardTargetSelect.InstallObstacle || m_itemCardTargetSelect == eItemCardTargetSelect.DeminingObstacle)
                {
                    MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqUseItemCard(m_useItemCardId, (sbyte) node.id);
                }
                else
                {
                    MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqUseChanceCard(isChanceCard, chanceCardData.ID, (sbyte)Slot, -1, (sbyte)node.id, -1);
                }
                
                uiPlay.uiRollTheDicePanel.HideAll();
            }
            else
            {
                MonoSingleton<Board>.Instance.HideInstallNode();

                MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqUseSkill(UsingSkillPawn.ParamSkill.Index, (sbyte)UsingSkillPawn.Index, -1, -1, (sbyte)node.id);
            }
        }

        /// <summary>
        /// Sends the chosen pawn to whatever asked for it. Skill targets go to ReqUseSkill with the
        /// pawn's owner slot and index and -2 as the node; the item stealth card sends the pawn's
        /// carriage index; the chance stealth card sends carriage index and node. Each branch then
        /// puts the candidates back to default depth and logs the choice.
        /// </summary>
        public void SelectPawn(Pawn pawn)
        {
            if (UsingSkill == true)
            {
                // Skill types 17, 14 and 29 wait for the tutorial step instead of sending a
                // request in the tutorial.
                if (UsingSkillPawn.ParamSkill.SkillType == 17 ||
                    UsingSkillPawn.ParamSkill.SkillType == 14 ||
                    UsingSkillPawn.ParamSkill.SkillType == 29)
                {                    
                    SetState(eState.None);
                    MonoSingleton<Board>.Instance.HideAllNode();

                    if (!MonoSingleton<GameMgr>.Instance.IsTutorial())
                    {
                        MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqUseSkill(UsingSkillPawn.ParamSkill.Index, (sbyte)UsingSkillPawn.Index, (sbyte)pawn.Owner.Slot, (sbyte)pawn.Index, -2);
                    }
                    else
                    {
                        MonoSingleton<BasePlayScene>.Instance.NextState();
                    }

                    if (listActivePawn != null)
                    {
                        SetPawnDepthAndState(listActivePawn, SPR_DEPTH_DEFAULT, Pawn.eState.None);
                    }
                    
                    MonoSingleton<LocalRePlay>.Instance.StampLog(LocalRePlay.Type.User, "Player_Update_SelectPawn", System.BitConverter.GetBytes(Slot));
                }
                else if (UsingSkillPawn.ParamSkill.SkillType == 25 ||
                         UsingSkillPawn.ParamSkill.SkillType == 5 ||
                         UsingSkillPawn.ParamSkill.SkillType == 32 ||
                         UsingSkillPawn.ParamSkill.SkillType == 35)                         
                {                    
                    SetState(eState.None);
                    MonoSingleton<Board>.Instance.HideAllNode();

                    // A child pawn has no position of its own on the board, so the camera follows
                    // its carriage's main pawn.
                    if (pawn.CombineState == Pawn.eCombineState.Child)
                    {
                        MonoSingleton<CameraController>.Instance.Follow(pawn.MyCarriage.MainPawn.gameObject, pawn);
                    }
                    else
                    {
                        MonoSingleton<CameraController>.Instance.Follow(pawn.gameObject, pawn);
                    }

                    MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqUseSkill(UsingSkillPawn.ParamSkill.Index, (sbyte)UsingSkillPawn.Index, (sbyte)pawn.Owner.Slot, (sbyte)pawn.Index, -2);

                    if (listActivePawn != null)
                    {
                        SetPawnDepthAndState(listActivePawn, SPR_DEPTH_DEFAULT, Pawn.eState.None);
                    }
                    
                    MonoSingleton<LocalRePlay>.Instance.StampLog(LocalRePlay.Type.User, "Player_Update_SelectPawn", System.BitConverter.GetBytes(Slot));
                }

                // This chain starts with a new if, so it is also tested after the two groups
                // above; types 4, 27 and 20 zoom the camera out, and only 27 and 20 wait for the
                // tutorial step.
                if (UsingSkillPawn.ParamSkill.SkillType == 4)
                {                    
                    SetState(eState.None);
                    MonoSingleton<Board>.Instance.HideAllNode();
                    MonoSingleton<CameraController>.Instance.ZoomOut();
                    MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqUseSkill(UsingSkillPawn.ParamSkill.Index, (sbyte)UsingSkillPawn.Index, (sbyte)pawn.Owner.Slot, (sbyte)pawn.Index, -2);
                    if (listActivePawn != null)
                    {
                        SetPawnDepthAndState(listActivePawn, SPR_DEPTH_DEFAULT, Pawn.eState.None);
                    }
                    
                    MonoSingleton<LocalRePlay>.Instance.StampLog(LocalRePlay.Type.User, "Player_Update_SelectPawn", System.BitConverter.GetBytes(Slot));
                }
                else if (UsingSkillPawn.ParamSkill.SkillType == 27)
                {                    
                    SetState(eState.None);
                    MonoSingleton<Board>.Instance.HideAllNode();
                    MonoSingleton<CameraController>.Instance.ZoomOut();
                    if (!MonoSingleton<GameMgr>.Instance.IsTutorial())
                    {
                        MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqUseSkill(UsingSkillPawn.ParamSkill.Index, (sbyte)UsingSkillPawn.Index, (sbyte)pawn.Owner.Slot, (sbyte)pawn.Index, -2);
                    }
                    else
                    {
                        MonoSingleton<BasePlayScene>.Instance.NextState();
                    }

                    if (listActivePawn != null)
                    {
                        SetPawnDepthAndState(listActivePawn, SPR_DEPTH_DEFAULT, Pawn.eState.None);
                    }
                    
                    MonoSingleton<LocalRePlay>.Instance.StampLog(LocalRePlay.Type.User, "Player_Update_SelectPawn", System.BitConverter.GetBytes(Slot));
                }
                else if (UsingSkillPawn.ParamSkill.SkillType == 20)
                {
                    SetState(eState.None);
                    MonoSingleton<Board>.Instance.HideAllNode();
                    MonoSingleton<CameraController>.Instance.ZoomOut();
                    if (!MonoSingleton<GameMgr>.Instance.IsTutorial())
                    {
                        MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqUseSkill(UsingSkillPawn.ParamSkill.Index, (sbyte)UsingSkillPawn.Index, (sbyte)pawn.Owner.Slot, (sbyte)pawn.Index, -2);
                    }
                    else
                    {
                        MonoSingleton<BasePlayScene>.Instance.NextState();
                    }

                    if (listActivePawn != null)
                    {
                        SetPawnDepthAndState(listActivePawn, SPR_DEPTH_DEFAULT, Pawn.eState.None);
                    }
                    
                    MonoSingleton<LocalRePlay>.Instance.StampLog(LocalRePlay.Type.User, "Player_Update_SelectPawn", System.BitConverter.GetBytes(Slot));
                }
            }
            else if (m_itemCardTargetSelect == eItemCardTargetSelect.StealthPawn)
            {
                SetState(eState.None);
                MonoSingleton<Board>.Instance.HideAllNode();
                MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqUseItemCard(m_useItemCardId, pawn.MyCarriage.Index);

                if (listActivePawn != null)
                {
                    SetPawnDepthAndState(listActivePawn, SPR_DEPTH_DEFAULT, Pawn.eState.None);
                }

                MonoSingleton<LocalRePlay>.Instance.StampLog(LocalRePlay.Type.User, "Player_Update_SelectPawn", System.BitConverter.GetBytes(Slot));
            }
			else if (chanceCardData.Action == (int)eAction.Stealth)
            {
                SetState(eState.None);
                MonoSingleton<Board>.Instance.HideAllNode();
                MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqUseChanceCard(false, chanceCardData.ID, (sbyte)Slot, pawn.MyCarriage.Index, (sbyte)pawn.GetCurNode().id, -1);

                if (listActivePawn != null)
                {
                    SetPawnDepthAndState(listActivePawn, SPR_DEPTH_DEFAULT, Pawn.eState.None);
                }
                
                MonoSingleton<LocalRePlay>.Instance.StampLog(LocalRePlay.Type.User, "Player_Update_SelectPawn", System.BitConverter.GetBytes(Slot));
            }

            // Target effects are hidden on every candidate whichever branch ran above.
            for (int i = 0; i < listActivePawn.Count; i++)
            {
                listActivePawn[i].HideEffTarget();
            }
        }

        /// <summary>
        /// Picks a waiting pawn for the combine skill (type 6). An index with no pawn returns at
        /// once. After the request is sent, AutoSkillTargetPawn is set so AutoSelectWaitingPawn
        /// does not choose again, and the pawn card is hidden halfway through its summon effect.
        /// </summary>
        public void SelectWaitingPawn(int pawnIndex)
        {
            Pawn findPawn = GetPawn(pawnIndex);
            
            if (findPawn == null)
                return;

            if (findPawn.CombineState == Pawn.eCombineState.Child)
            {
                MonoSingleton<CameraController>.Instance.Follow(findPawn.MyCarriage.OriginMainPawn.gameObject, findPawn);
            }
            else
            {
                MonoSingleton<CameraController>.Instance.Follow(findPawn.gameObject, findPawn);
            }

            uiPlayerInfo.ResetPawnCardPosition(pawnIndex);

            MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqUseSkill(UsingSkillPawn.ParamSkill.Index, (sbyte)UsingSkillPawn.Index, (sbyte)findPawn.Owner.Slot, (sbyte)findPawn.Index, -2);
            AutoSkillTargetPawn = findPawn;
            
            uiPlayerInfo.HideArrow();
            StartCoroutine(HideUIPawn(uiPlayerInfo.lUIPawn[pawnIndex].GetEffSummonDuration() * 0.5f, pawnIndex));
        }

        private IEnumerator HideUIPawn(float delay, int pawnIndex)
        {
            yield return new WaitForSeconds(delay);
            ShowUIPawn(pawnIndex, false);
        }

        /// <summary>
        /// Runs every frame for the local player in auto mode, and each branch moves one step
        /// forward. Node and pawn picks are delayed by AUTO_DELAY through coroutines, whose handles
        /// stop the same step from starting again on later frames.
        /// </summary>
        private void UpdateAuto()
        {
            // 행동 순서
            // 주사위 선택하면 EndRoll이 됨
            // 말을 선택 -> 이동 할 수 있는 길이 세팅됨
            // 길 선택 -> 말 이동
            if (State == eState.EndRoll)
            {
                // With no pawn able to move the state goes to None, which ends the auto moves for
                // this turn.
                if (SelectNextPawn() == false)
                {
                    SetState(eState.None);
                    return;
                }

                // 자동 이동 가능 한 NODE 표시
                ShowMovableNode(true);
                if (MonoSingleton<GameMgr>.Instance.IsTutorial() == false)
                {
                    ShowEffectShortcut(CurrentPawn);
                }

                MonoSingleton<BasePlayScene>.Instance.SetAllPawnTransparent(true, CurrentPawn);
            }
            else if (State == eState.SelectMovableNode)
            {
                // If no destination can be chosen but a pawn is selected, a zero-step move to the
                // pawn's own node is sent.
                Node node = SelectMovableNode();
                if (node != null)
                {
                    SetState(eState.None);

                    if (!MonoSingleton<GameMgr>.Instance.IsTutorial())
                    {
                        SelectNode(node);
                    }
                    else
                    {
                        MonoSingleton<BasePlayScene>.Instance.NextState();
                    }
                    return;
                }
                else if (CurrentPawn != null)
                {
                    SetState(eState.None);
                    MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqMovePawn(CurrentPawn.Index, 0, CurrentPawn.GetCurNodeId());
                }
            }
            else if (State == eState.SelectInstallNode || State == eState.SelectDeminingNode)
            {
                Node node = null;

                // Cards install on a random valid node; a skill waits for AutoSkillTargetNode, and
                // nothing happens until it is set.
                if (UsingSkill == false)
                {
                    node = SelectInstallNode();
                }
                else
                {
                    node = AutoSkillTargetNode;
                }
                if (node != null)
                {
                    if (crSelectInstallNode == null)
                    {
                        crSelectInstallNode = StartCoroutine(AutoSelectInstallNode(node));
                    }
                    return;
                }
            }
            else if (State == eState.SelectPawn)
            {
                if (AutoSkillTargetPawn != null)
                {
                    if (crSelectPawn == null)
                    {
                        crSelectPawn = StartCoroutine(AutoSelectPawn(AutoSkillTargetPawn));
                    }
                }
                else
                {
                    // Without a preset target, a random node holding a pawn is chosen, and it is
                    // used only if a candidate pawn stands on it.
                    Node node = SelectPawnNode();
                    if (node != null)
                    {
                        Pawn pawn = node.GetPawnOnNode(listActivePawn);
                        if (pawn != null && crSelectPawn == null)
                        {
                            crSelectPawn = StartCoroutine(AutoSelectPawn(pawn));
                        }
                    }
                }
            }

            // Tested on every frame apart from the state chain above, so a skill of one of these
            // types starts the player pick even while State is None.
            if (State == eState.SelectPlayer || UsedSkillType == 11 ||
                                                UsedSkillType == 8 ||
                                                UsedSkillType == 23 ||
                                                UsedSkillType == 19 ||
                                                UsedSkillType == 22)
            {
                if (crSelectPlayer == null)
                {
                    crSelectPlayer = StartCoroutine(AutoSelectPlayer());
                }
            }
            else if (UsedSkillType == 6)
            {
                if (crSelectWaitingPawn == null)
                {
                    crSelectWaitingPawn = StartCoroutine(AutoSelectWaitingPawn());
                }
            }
        }

        /// <summary>
        /// Waits AUTO_DELAY and selects, then clears the handle and preset node so a later install
        /// can start.
        /// </summary>
        private IEnumerator AutoSelectInstallNode(Node node)
        {
            yield return new WaitForSeconds(Constants.AUTO_DELAY);
            SelectInstallNode(node);
           
            if (crSelectInstallNode != null)
            {
                StopCoroutine(crSelectInstallNode);
                crSelectInstallNode = null;
                AutoSkillTargetNode = null;
            }
        }

        /// <summary>
        /// Waits AUTO_DELAY and selects, then clears the handle and the preset pawn.
        /// </summary>
        private IEnumerator AutoSelectPawn(Pawn pawn)
        {
            yield return new WaitForSeconds(Constants.AUTO_DELAY);
            SelectPawn(pawn);

            if (crSelectPawn != null)
            {
                StopCoroutine(crSelectPawn);
                crSelectPawn = null;
                AutoSkillTargetPawn = null;
            }
        }

        /// <summary>
        /// After AUTO_DELAY, a preset slot picks that player and -1 picks a random other one. The
        /// target is put into SelectPlayer and its button is pressed. UsedSkillType is set to 0 so
        /// UpdateAuto stops asking; crSelectPlayer is only cleared by EndUseSkill, so this runs
        /// once per skill use.
        /// </summary>
        private IEnumerator AutoSelectPlayer()
        {
            yield return new WaitForSeconds(Constants.AUTO_DELAY);
            Player player = null;
            if (AutoSkillTargetPlayerSlot == -1)
            {
                player = MonoSingleton<BasePlayScene>.Instance.GetRandomOtherPlayer();
            }
            else
            {
                player = MonoSingleton<BasePlayScene>.Instance.GetPlayerBySlot(AutoSkillTargetPlayerSlot);
            }

            if (player != null)
            {
                player.SetState(eState.SelectPlayer);
                player.SelectBtnPlayer();
            }

            if (crSelectPlayer != null)
            {
                StopCoroutine(crSelectPlayer);
                AutoSkillTargetPlayerSlot = -1;

                UsedSkillType = 0;
            }
        }

        /// <summary>
        /// After AUTO_DELAY it does nothing if a target was already chosen or no pawn is waiting;
        /// otherwise it takes the first waiting pawn. Its handle is cleared by EndUseSkill.
        /// </summary>
        private IEnumerator AutoSelectWaitingPawn()
        {
            yield return new WaitForSeconds(Constants.AUTO_DELAY);

            if (AutoSkillTargetPawn != null)
            {
                yield break;
            }

            List<Pawn> listWaitingPawn = GetWaitingPawn();
            if (listWaitingPawn == null || listWaitingPawn.Count <= 0)
            {
                yield break;
            }

            SelectWaitingPawn(listWaitingPawn[0].Index);
        }

        /// <summary>
        /// Called only on a press in the owner's turn. A press over the UI is ignored: the desktop
        /// uses UICamera.isOverUI, touch raycasts the UI at the touch point. Otherwise a ray from
        /// the pointer is tested against nodes and pawns according to State.
        /// </summary>
        private void UpdateManual()
        {
            // On UGUI
            bool isOverUI = false;
            if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer ||
                Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
            {
                isOverUI = UICamera.isOverUI;
            }
            else
            {
                if (Input.touchCount > 0)
                {
                    isOverUI = UICamera.Raycast(Input.GetTouch(0).position);
                }
            }

            if (isOverUI == false)
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                // Move choices are accepted in SelectMovableNode, in EndRoll, and in None while
                // the dice info shows without the move button. SelectMovableNode(ray) returns null
                // unless State is SelectMovableNode, so in the other two states only a pawn tap
                // can act.
                if (State == eState.SelectMovableNode ||
                    State == eState.EndRoll ||
                    (State == eState.None && uiPlay.IsDiceInfoActive() == true && uiPlay.IsActiveBtnMoveSelect() == false))
                {
                    Node node = SelectMovableNode(ray);
                    if (node != null)
                    {
                        // A destination that already holds one of the team's pawns shows the
                        // move/select button instead of moving, so the player can choose between
                        // moving there and switching to that pawn.
                        Pawn myPawn = node.GetMyTeamPawn(CurrentPawn);
                        if (myPawn != null)
                        {
                            if (LockPawnIndex[myPawn.Index] == false)
                            {
                                uiPlay.ShowBtnMoveSelect(true, node, myPawn, succeededAttackPawn);

                                if (MonoSingleton<GameMgr>.Instance.IsTutorial() == true)
                                {
                                    LockPawnIndex[myPawn.Index] = true;
                                }
                            }
                        }
                        else
                        {
                            if (!MonoSingleton<GameMgr>.Instance.IsTutorial())
                            {
                                SelectNode(node);
                            }
                            else
                            {
                                SetState(eState.None);
                                MonoSingleton<BasePlayScene>.Instance.NextState();
                            }
                        }

                        return;
                    }

                    if (LockSelect == false)
                    {
                        Pawn pawn = SelectPawnOnBoard(ray);
                        if (pawn != null && LockPawnIndex[pawn.Index] == false)
                        {
                            // Whether the tapped pawn stands on one of the destinations offered
                            // right now.
                            bool findActiveMovableNode = false;
                            for (int i = 0; i < listMovableNode.Count; ++i)
                            {
                                if (listMovableNode[i].MyNode == pawn.GetCurNode())
                                {
                                    findActiveMovableNode = true;

                                    break;
                                }
                            }

                            // Tapping a pawn that stands on an offered destination, while another
                            // pawn is selected, offers the same move/select choice; any other tap
                            // switches the selection.
                            if (CurrentPawn != null && CurrentPawn != pawn && findActiveMovableNode != false)
                            {
                                uiPlay.ShowBtnMoveSelect(true, pawn.GetCurNode(), pawn, succeededAttackPawn);
                            }
                            else
                            {
                                SelectPawnInUpdateManual(pawn);
                            }
                            
                            if (MonoSingleton<GameMgr>.Instance.IsTutorial() == true)
                            {
                                LockSelect = true;
                            }
                        }
                    }
                }
                else if (State == eState.SelectInstallNode || State == eState.SelectDeminingNode)
                {
                    Node node = SelectInstallNode(ray);
                    if (node != null)
                    {
                        SelectInstallNode(node);

                        return;
                    }
                }
                else if (State == eState.SelectPawn)
                {
                    // A hit node is tried first; if no valid node is hit, any pawn hit by the ray
                    // is used to look up a candidate on its node. In the tutorial only
                    // SetTargetPawn is accepted.
                    if (LockSelect == false)
                    {
                        Node node = SelectPawnNode(ray);
                        if (node != null)
                        {
                            Pawn pawn = node.GetPawnOnNode(listActivePawn);
                            if (pawn != null)
                            {
                                if (MonoSingleton<GameMgr>.Instance.IsTutorial() == true)
                                {
                                    if (pawn == SetTargetPawn)
                                    {
                                        SelectPawn(pawn);
                                        SetState(eState.None);
                                        LockSelect = true;
                                        SetTargetPawn = null;
                                    }
                                }
                                else
                                {
                                    SelectPawn(pawn);
                                    uiPlay.ResetGuide(false);
                                }
                                
                            }
                        }
                        else
                        {
                            if (node == null)
                            {
                                Pawn pawn = SelectPawnOnBoard(ray, true);
                                if (pawn != null)
                                {
                                    Pawn findPawn = pawn.GetCurNode().GetPawnOnNode(listActivePawn);
                                    if (findPawn != null)
                                    {
                                        if (MonoSingleton<GameMgr>.Instance.IsTutorial() == true)
                                        {
                                            if (findPawn == SetTargetPawn)
                                            {
                                                SelectPawn(findPawn);
                                                SetState(eState.None);
                                                LockSelect = true;
                                                SetTargetPawn = null;
                                            }
                                        }
                                        else
                                        {
                                            SelectPawn(findPawn);
                                            uiPlay.ResetGuide(false);
                                        }
                                        
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        
        /// <summary>
        /// While an attacker must move, any other pawn is refused with a message. With nothing
        /// selected the pawn is selected first and its destinations shown, except in the tutorial;
        /// then SelectChangePawn does the switch and the guide and move button are reset.
        /// </summary>
        public void SelectPawnInUpdateManual(Pawn pawn)
        {
            if ((succeededAttackPawn != null) && (succeededAttackPawn != pawn))
            {
                uiPlay.SetMsg(NJGLocalization.Get("ui_message_not_change"), 2f);
                return;
            }
            
            if (CurrentPawn == null)
            {
                SelectPawn(this, pawn.Index);

                if (MonoSingleton<GameMgr>.Instance.IsTutorial() == false)
                {
                    ShowMovableNode(true);
                }
            }

            SelectChangePawn(pawn);

            uiPlay.ResetGuide(true);
            uiPlay.ShowBtnMoveSelect(false);
        }

        /// <summary>
        /// The order matters: the state goes to None before effects, cards and destinations are
        /// cleared, and a selected pawn that never left its start node is hidden again. The server
        /// is unlocked last.
        /// </summary>
        public void EndTurn()
        {
            IsMyTurn = false;
            uiPlay.HideChanceCard();
            ResetDices();
            UpdateSkillInfo(false);

            SetState(eState.None);

            for (int i = 0; i < listPawn.Count; i++)
            {
                if (i >= listPawn.Count)
                    continue;
                
                listPawn[i].StopEffWaitingOnBoard();
                uiPlayerInfo.ResetPawnCardPosition(listPawn[i].Index);
            }

            HideMovableNode();
            if (IsMine)
            {
                MonoSingleton<CameraController>.Instance.ZoomOut();
            }

            if (CurrentPawn != null && CurrentPawn.IsPrevNodeNull())
            {
                CurrentPawn.Active(false);
            }

            uiPlay.StopTimer();

            MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
        }

        public void SetState(eState state)
        {
            State = state;
        }

        /// <summary>
        /// True when every loaded pawn is Complete; an empty pawn list also gives true.
        /// </summary>
        private bool IsAllPawnComplete()
        {
            for (int i = 0; i < Constants.MAX_PAWN_COUNT; i++)
            {
                if (i >= listPawn.Count)
                    continue;
                
                if (listPawn[i].State != Pawn.eState.Complete)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Like its neighbours this loop skips indices past listPawn.Count, so a short list still
        /// works.
        /// </summary>
        public int GetCompletePawnCount()
        {
            int completePawnCount = 0;
            for (int i = 0; i < Constants.MAX_PAWN_COUNT; i++)
            {
                if (i >= listPawn.Count)
                    continue;

                if (listPawn[i].State == Pawn.eState.Complete)
                {
                    completePawnCount++;
                }
            }

            return completePawnCount;
        }

        /// <summary>
        /// Counts pawns for which IsNoMovement(nonActive: false) is false.
        /// </summary>
        public int GetSelectablePawnCount()
        {
            int selectablePawn = 0;
            for (int i = 0; i < Constants.MAX_PAWN_COUNT; i++)
            {
                if (i >= listPawn.Count)
                    continue;
                
                if (listPawn[i].IsNoMovement(nonActive: false) == false)
                {
                    selectablePawn++;
                }
            }

            return selectablePawn;
        }

        /// <summary>
        /// Sorts by DiceValue, highest first: 5 comes before 3.
        /// </summary>
        public int CompareDiceValue(MovableNode movableNode1, MovableNode movableNode2)
        {
            if (movableNode1.DiceValue < movableNode2.DiceValue)
                return 1;
            else if (movableNode1.DiceValue > movableNode2.DiceValue)
                return -1;
            else
                return 0;
        }

        /// <summary>
        /// Sorts by DiceValue, lowest first.
        /// </summary>
        public int CompareReverseDiceValue(MovableNode movableNode1, MovableNode movableNode2)
        {
            if (movableNode1.DiceValue < movableNode2.DiceValue)
                return -1;
            else if (movableNode1.DiceValue > movableNode2.DiceValue)
                return 1;
            else
                return 0;
        }

        /// <summary>
        /// Sorts by the board's length to the end, shortest first. An entry without a node compares
        /// as -1 whichever side it is on.
        /// </summary>
        public int CompareLengthToEnd(MovableNode movableNode1, MovableNode movableNode2)
        {
            if (movableNode1.MyNode == null || movableNode2.MyNode == null)
                return -1;

            int lengthNode1 = MonoSingleton<Board>.Instance.GetLengthToEnd(movableNode1.MyNode, false);
            int lengthNode2 = MonoSingleton<Board>.Instance.GetLengthToEnd(movableNode2.MyNode, false);

            if (lengthNode1 < lengthNode2)
                return -1;
            else if (lengthNode1 > lengthNode2)
                return 1;
            else
                return 0;
        }

        /// <summary>
        /// Sorts by owner Index, lowest first; the tutorial uses it to give candidates a fixed
        /// order.
        /// </summary>
        public int ComparePawnOwnerIndex(Pawn pawn1, Pawn pawn2)
        {
            if (pawn1 == null || pawn2 == null)
                return -1;
                
            int ownerIndex1 = pawn1.Owner.Index;
            int ownerIndex2 = pawn2.Owner.Index;

            if (ownerIndex1 < ownerIndex2)
                return -1;
            else if (ownerIndex1 > ownerIndex2)
                return 1;
            else
                return 0;
        }

        /// <summary>
        /// Copies only pool entries that hold a node, then sorts them by dice value, highest first,
        /// or by length to the end, shortest first. For example dice values 6, 2, 4 become 6, 4, 2.
        /// </summary>
        private List<MovableNode> SetSortedMovableNode(bool compareLengthToEnd)
        {
            List<MovableNode> listSortedMovableNode = new List<MovableNode>();
            for (int i = 0; i < listMovableNode.Count; ++i)
            {
                if (listMovableNode[i].MyNode == null)
                    continue;

                listSortedMovableNode.Add(listMovableNode[i]);
            }

            if (compareLengthToEnd == false)
                listSortedMovableNode.Sort(CompareDiceValue);
            else
                listSortedMovableNode.Sort(CompareLengthToEnd);

            return listSortedMovableNode;
        }
        
        // IsMine && IsAuto 일시에만 호출
        private Node SelectMovableNode()
        {
            // With nothing selected, the pending attacker is taken first and returns null if its
            // carriage cannot move; otherwise the next movable pawn is chosen.
            // ShowMovableNode(false) then fills the pool without unlocking.
            if (CurrentPawn == null)
            {
                if (succeededAttackPawn != null)
                {
                    CurrentPawn = succeededAttackPawn;
                    if (CurrentPawn.MyCarriage.OriginMainPawn.IsNoMovement(nonActive: false) == true)
                    {
                        return null;
                    }
                }
                else
                {
                    if (SelectNextPawn() == false)
                    {
                        SetState(eState.None);
                        return null;
                    }
                }

                ShowMovableNode(false);
            }

            List<MovableNode> listSortedMovableNode = SetSortedMovableNode(compareLengthToEnd: false);
            if (listSortedMovableNode.Count <= 0)
                return null;

            MovableNode movableNode = GetAutoMovableNode(listSortedMovableNode);
            return movableNode.MyNode;
        }

        /// <summary>
        /// Auto move choice, in order: the goal node; a node with an attackable target; a team
        /// pawn's node with id above 5 and no nearby enemy; a shortcut or diagonal-line choice; the
        /// same tests for every other movable pawn when no attacker is pending; the first
        /// mine-free, safe node; and finally the highest dice value.
        /// </summary>
        private MovableNode GetAutoMovableNode(List<MovableNode> listSortedMovableNode)
        {
            // A pawn that cannot move is swapped for the next one before the list is searched.
            if (CurrentPawn.IsNoMovement(nonActive: false) == true)
            {
                SelectNextPawn();
            }

            MovableNode movableNode = listSortedMovableNode.Find(x => x.MyNode == MonoSingleton<Board>.Instance.rootNode);
            if (movableNode != null)
            {
                return movableNode;
            }

            movableNode = GetTargetNode(listSortedMovableNode, CurrentPawn, true);
            if (movableNode != null)
            {
                return movableNode;
            }
            movableNode = GetTeamPawnNode(listSortedMovableNode, CurrentPawn, true);
            // A team pawn's node counts only when its id is above 5 and FindNearbyEnemyPawn
            // reports no enemy with the arguments 5 and 0.
            if ((movableNode != null) && (movableNode.MyNode.id > 5))
            {
                if (MonoSingleton<Board>.Instance.FindNearbyEnemyPawn(CurrentPawn, movableNode.MyNode, 5, 0, true) == false)
                {
                    return movableNode;
                }
            }
            // On a diagonal-line node the shortest-to-end destination is used when it has no mine
            // and no nearby enemy.
            if (CurrentPawn.GetCurNode().diagonalLine != null)
            {
                int indexShortCut = GetShortcutNodeIndex(listSortedMovableNode);
                if (indexShortCut != -1)
                {
                    if (listSortedMovableNode[indexShortCut].MyNode.MineOn == false)
                    {
                        if (MonoSingleton<Board>.Instance.FindNearbyEnemyPawn(CurrentPawn, listSortedMovableNode[indexShortCut].MyNode, 5, 0, true) == false)
                        {
                            return listSortedMovableNode[indexShortCut];
                        }
                    }
                }
            }
            else
            {
                // possibleToHead is true when some other player has fewer than 2 finished pawns;
                // then destinations with id 5 or lower are skipped.
                bool possibleToHead = false;
                List<Player> listPlayer = MonoSingleton<BasePlayScene>.Instance.GetAllPlayers();
                for (int j = 0; j < listPlayer.Count; j++)
                {
                    if (listPlayer[j] == this)
                        continue;
                    if (listPlayer[j].GetCompletePawnCount() < 2)
                    {
                        possibleToHead = true;
                        break;
                    }
                }
                // launched stays true only when every destination has a nearby enemy; in that case
                // enemy proximity no longer rules a node out.
                bool launched = true;
                for (int k = 0; k < listSortedMovableNode.Count; k++)
                {
                    if (MonoSingleton<Board>.Instance.FindNearbyEnemyPawn(CurrentPawn, listSortedMovableNode[k].MyNode, 5, 0, true) == false)
                    {
                        launched = false;
                        break;
                    }
                }
                // Returns the first mine-free destination that starts a diagonal line and passes
                // both filters above.
                for (int i = 0; i < listSortedMovableNode.Count; ++i)
                {
                    if (listSortedMovableNode[i].MyNode.MineOn == false
                        && listSortedMovableNode[i].MyNode.diagonalLine != null)
                    {
                        if ((possibleToHead == true) && (listSortedMovableNode[i].MyNode.id <= 5))
                            continue;
                        if ((launched == false) && (MonoSingleton<Board>.Instance.FindNearbyEnemyPawn(CurrentPawn, listSortedMovableNode[i].MyNode, 5, 0, true) == true))
                            continue;
                        return listSortedMovableNode[i];
                    }
                }
            }
            // Each other movable pawn is tried by making it current and rebuilding the pool; the
            // first goal, safe target or safe team node wins. If none is found the original pawn
            // is made current again and the pool rebuilt.
            if (succeededAttackPawn == null)
            {
                int currentPawnIndex = CurrentPawn.Index;
                for (int i = 0; i < Constants.MAX_PAWN_COUNT; ++i)
                {
                    if (i >= listPawn.Count)
                        continue;
                    
                    Pawn otherPawn = listPawn[i];
                    if (otherPawn == null)
                    {
                        continue;
                    }
                    if ((i == currentPawnIndex) || (otherPawn.State == Pawn.eState.Complete) || (otherPawn.CombineState == Pawn.eCombineState.Child) || (otherPawn.IsNoMovement(nonActive: false) == true))
                        continue;
                    ChangePawn(currentPawnIndex, CurrentPawn.IsOnNode(), otherPawn.Owner, otherPawn.Index);
                    listSortedMovableNode = SetSortedMovableNode(false);
                    if (listSortedMovableNode.Count <= 0)
                        break;
                    movableNode = listSortedMovableNode.Find(x => x.MyNode == MonoSingleton<Board>.Instance.rootNode);
                    if (movableNode != null)
                    {
                        return movableNode;
                    }
                    movableNode = GetTargetNode(listSortedMovableNode, CurrentPawn, false);
                    if ((movableNode != null) && (MonoSingleton<Board>.Instance.FindNearbyEnemyPawn(CurrentPawn, movableNode.MyNode, 5, 0, true) == false))
                    {
                        return movableNode;
                    }
                    movableNode = GetTeamPawnNode(listSortedMovableNode, CurrentPawn, false);
                    if ((movableNode != null) && (MonoSingleton<Board>.Instance.FindNearbyEnemyPawn(CurrentPawn, movableNode.MyNode, 5, 0, true) == false))
                    {
                        return movableNode;
                    }
                }
                ChangePawn(CurrentPawn.Index, CurrentPawn.IsOnNode(), listPawn[currentPawnIndex].Owner, currentPawnIndex);
                listSortedMovableNode = SetSortedMovableNode(false);
                if (listSortedMovableNode.Count <= 0)
                    return null;
            }
            // Final pass: a pawn still off the board prefers node id 1, and a pawn on the board
            // takes the first mine-free destination without a nearby enemy.
            for (int i = 0; i < listSortedMovableNode.Count; ++i)
            {
                if (listSortedMovableNode[i].MyNode.MineOn == false)
                {
                    if ((CurrentPawn.IsOnBoard() == false) && (listSortedMovableNode[i].MyNode.id == 1))
                    {
                        return listSortedMovableNode[i];
                    }
                    else if ((CurrentPawn.IsOnBoard() == true) && (MonoSingleton<Board>.Instance.FindNearbyEnemyPawn(CurrentPawn, listSortedMovableNode[i].MyNode, 5, 0, true) == false))
                    {
                        return listSortedMovableNode[i];
                    }
                }
            }
            // The list is sorted by dice value, highest first, so this fallback takes the longest
            // move.
            return listSortedMovableNode[0];
        }

        /// <summary>
        /// Collects destinations holding a target that is not stealthed and has no defence turns or
        /// defence-attack count left; a node is added once per such target. One candidate is
        /// returned as is; with several the shortest-to-end one is used, and null follows when all
        /// of them are mined.
        /// </summary>
        private MovableNode GetTargetNode(List<MovableNode> listSortedMovableNode, Pawn pawn, bool checkSkip)
        {
            List<MovableNode> candiateList = new List<MovableNode>();

            for (int i = 0; i < listSortedMovableNode.Count; ++i)
            {
                List<Pawn> listTargetPawn = listSortedMovableNode[i].MyNode.GetTargetPawn(pawn);
                if (listTargetPawn != null && listTargetPawn.Count > 0)
                {
                    for (int j = 0; j < listTargetPawn.Count; ++j)
                    {
                        if ((listTargetPawn[j].Stealth == false) && (listTargetPawn[j].RemainDefenceACSTurn <= 0)
                            && (listTargetPawn[j].DefenceAttackCount <= 0))
                        {
                            candiateList.Add(listSortedMovableNode[i]);
                        }
                    }
                }
            }

            if (candiateList.Count == 1)
            {
                return candiateList[0];
            }
            else if (candiateList.Count >= 2)
            {
                int indexShortCut = GetShortcutNodeIndex(candiateList);
                if (indexShortCut > -1)
                {
                    return candiateList[indexShortCut];
                }
            }

            return null;
        }

        /// <summary>
        /// occupationPawn ends as the last index whose node holds a movable team pawn. With
        /// checkSkip, Random.Range(0, 10) &lt; 3 is true for 0, 1 or 2, three draws in ten, and
        /// then the shortest-to-end node is returned instead, or null if every node is mined.
        /// </summary>
        private MovableNode GetTeamPawnNode(List<MovableNode> listSortedMovableNode, Pawn pawn, bool checkSkip)
        {
            int occupationPawn = -1;
            for (int i = 0; i < listSortedMovableNode.Count; ++i)
            {
                Pawn myTeamPawn = listSortedMovableNode[i].MyNode.GetMyTeamPawn(pawn);
                if((myTeamPawn != null)
                    && (myTeamPawn.IsNoMovement(false) == false)) 
                {
                    occupationPawn = i;
                }
            }

            if (occupationPawn > -1)
            {
                if (checkSkip == true && UnityEngine.Random.Range(0, 10) < 3)
                {
                    int i = GetShortcutNodeIndex(listSortedMovableNode);
                    if (i > -1)
                    {
                        return listSortedMovableNode[i];
                    }
                }
                else
                {
                    return listSortedMovableNode[occupationPawn];
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Returns the index with the smallest length to the end, skipping empty and mined nodes;
        /// ties keep the earlier index, and -1 means none. 9999 only serves as the starting
        /// minimum.
        /// </summary>
        private int GetShortcutNodeIndex(List<MovableNode> listSortedMovableNode)
        {
            int lengthToEnd = 9999;
            int indexShortCut = -1;
            for (int i = 0; i < listSortedMovableNode.Count; ++i)
            {
                Node node = listSortedMovableNode[i].MyNode;
                if (node == null || node.MineOn == true)
                    continue;

                int shortestLengthToReachEnd = MonoSingleton<Board>.Instance.GetLengthToEnd(node, false);
                if( shortestLengthToReachEnd < lengthToEnd )
                {
                    lengthToEnd = shortestLengthToReachEnd;
                    indexShortCut = i;
                }
            }

            return indexShortCut;
        }

        // 설치 대상 노드 찾기
        private Node SelectInstallNode()
        {
            // Random.Range with int bounds excludes the upper bound, so any index of the list can
            // come out.
            List<Node> listNode = null;
            if (State == eState.SelectDeminingNode)
            {
                listNode = MonoSingleton<Board>.Instance.GetMineOrSpringNodes();
            }
            else
            {
                listNode = MonoSingleton<Board>.Instance.GetPossibleToInstallNodes();
            }

            if (listNode.Count <= 0)
                return null;

            return listNode[Random.Range(0, listNode.Count)];
        }

        // 폰 선택 위한 노드들 찾기
        private Node SelectPawnNode()
        {
            List<Node> listNode = MonoSingleton<Board>.Instance.GetPawnNodes();
            if (listNode.Count <= 0)
                return null;

            return listNode[Random.Range(0, listNode.Count)];
        }

        // 레이저에 맞은 폰 찾기
        private Pawn SelectPawnOnBoard(Ray ray, bool findAll = false)
        {
            // Returns the first hit in the array that passes the filter. Layer mask 2048 is the
            // bit for layer 11. By default only this team's pawns that stand on a node and can
            // move count; findAll accepts any pawn on a node.
            RaycastHit[] hits;
            hits = Physics.RaycastAll(ray, Mathf.Infinity, 2048);
            for (int i = 0; i < hits.Length; i++)
            {
                Pawn pawn = hits[i].transform.GetComponent<Pawn>();
                if (findAll == false)
                {
                    if (pawn != null && pawn.Owner.TeamIndex == this.TeamIndex)
                    {
                        if (pawn.GetCurNode() != null)
                        {
                            if (pawn.IsNoMovement(false) == false)
                            {
                                return pawn;
                            }
                        }
                    }
                }
                else
                {
                    if (pawn != null)
                    {
                        if (pawn.GetCurNode() != null)
                        {
                            return pawn;
                        }
                    }
                }
            }

            return null;
        }

        // 움직일 노드 선택
        private Node SelectMovableNode(Ray ray)
        {
            if (State != eState.SelectMovableNode)
                return null;

            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, 256))
            {
                Node node = hit.transform.GetComponent<Node>();

                if (node != null && CheckMovableNode(node) == true)
                {
                    return node;
                }
            }

            return null;
        }

        // 지뢰 등 설치하는 노드 선택
        private Node SelectInstallNode(Ray ray)
        {
            bool LootingWindowIsPossibleToInstallNode = true;

            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, 256))
            {
                Node node = hit.transform.GetComponent<Node>();
                bool canInstall = node.IsPossibleToInstall == LootingWindowIsPossibleToInstallNode;
                
                if (State == eState.SelectDeminingNode)
                {
                    canInstall = node.IsObstacleOnNode();
                }

                if (node != null && canInstall && node.end == false)
                {
                    return node;
                }
            }

            return null;
        }

        // 폰 선택 노드 선택
        private Node SelectPawnNode(Ray ray)
        {
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, 256))
            {
                Node node = hit.transform.GetComponent<Node>();

                if (node != null && node.IsPawnOnNode() && node.end == false)
                {
                    return node;
                }
            }

            return null;
        }

        #region INIT
        /// <summary>
        /// Registers one LoadPawn per pawn info, with its position as slot, and one LoadDice per
        /// dice; both dice get the same dice id, so they share a model.
        /// </summary>
        private void RegisterLoadingScene(RoomPlayer roomPlayer)
        {
            for (int i = 0; i < roomPlayer.pawnInfos.Length; i++)
            {
                MonoSingleton<LoadingScene>.Instance.Register(LoadPawn, roomPlayer.pawnInfos[i].id, i);
            }

            for (int i = 0; i < dices.Length; i++)
            {
                MonoSingleton<LoadingScene>.Instance.Register(LoadDice, roomPlayer.diceInfo.id, i);
            }
        }

        /// <summary>
        /// Slots past MAX_PAWN_COUNT and id -1 are skipped, and a missing character or status row
        /// stops without creating a pawn. Pawns are appended in load order, so a list position
        /// equals the slot only when every earlier slot loaded.
        /// </summary>
        private IEnumerator LoadPawn(int id, int slot)
        {
            if (slot < Constants.MAX_PAWN_COUNT)
            {
                if (id != -1)
                {
                    CharacterTable.Base.Param param = MonoSingleton<GameMgr>.Instance.GameTableData.CharData.FindBase(id);
                    if (param == null)
                        yield break;

                    sPawnInfo pawnInfo = GetPawnInfo(slot);
                    // The status row must match both the character's StatusIndex and the pawn's
                    // level from the room data.
                    CharacterTable.CharacterStatus.Param status = MonoSingleton<GameMgr>.Instance.GameTableData.CharData.FindCharacterStatus(x => x.StatusIndex == param.StatusIndex && x.Level == pawnInfo.level);
                    if (status == null)
                        yield break;

                    Pawn pawn = MonoSingleton<ResourceMgr>.Instance.Instantiate<Pawn>(param.Model, true);
                    pawn.transform.SetParent(transform);
                    Helper.InitialTransform(pawn.gameObject);
                    
                    pawn.Setup(this, slot, MyColor, param, status);
                    listPawn.Add(pawn);
                }
            }
            
            yield return null;
        }
        
        /// <summary>
        /// The model name gets a suffix by seat Index: for "x.prefab", Index 1 gives "x_g.prefab".
        /// Any other Index keeps the name without ".prefab".
        /// </summary>
        private IEnumerator LoadFoothold(int id, int slot)
        {
            if (slot < Constants.MAX_PAWN_COUNT)
            {
                StandTable.Base.Param param = MonoSingleton<GameMgr>.Instance.GameTableData.StandData.FindBase(id);
                if (param == null)
                    yield return null;

                string modelName = param.Model.Replace(".prefab", string.Empty);
                if (Index == 0)
                {
                    modelName += "_b.prefab";
                }
                else if (Index == 1)
                {
                    modelName += "_g.prefab";
                }
                else if (Index == 2)
                {
                    modelName += "_r.prefab";
                }
                
                Foothold foothold = MonoSingleton<ResourceMgr>.Instance.Instantiate<Foothold>(modelName);
                listPawn[slot].SetFoothold(foothold);
            }
        }

        /// <summary>
        /// Puts the dice into dices[slot], parents it under this player and runs the dice level
        /// check for this seat.
        /// </summary>
        private IEnumerator LoadDice(int id, int slot)
        {
            DiceTable.Base.Param param = MonoSingleton<GameMgr>.Instance.GameTableData.DiceData.FindBase(id);
            if (param == null)
                yield return null;

            Dice dice = MonoSingleton<ResourceMgr>.Instance.Instantiate<Dice>(param.Model, true);
            dices[slot] = dice;
            dices[slot].transform.SetParent(transform);
            Helper.InitialTransform(dices[slot].gameObject);

            dices[slot].CheckDiceLevel(Index);
            
            yield return null;
        }

        /// <summary>
        /// Copies the identity from the room data, parents the object and sets IsMine before
        /// loading is registered, so the loading callbacks can already use Index and Info.
        /// </summary>
        public void Init(RoomPlayer roomPlayer, Color color, Transform parent, int index)
        {
            Info = roomPlayer;

            this.Slot = roomPlayer.slot;
            this.name = Info.name;
            this.Id = Info.uID;
            this.TeamIndex = roomPlayer.slot;
            this.MyColor = color;
            this.Index = index;

            transform.SetParent(parent);
            Helper.InitialTransform(gameObject);

            if (Slot == MonoSingleton<GameMgr>.Instance.MySlot)
            {
                IsMine = true;
            }
            else
            {
                IsMine = false;
            }

            RegisterLoadingScene(roomPlayer);
        }

        /// <summary>
        /// Expects loading to be done: SetUIPlayerInfo gives the UI a copy of listPawn, and
        /// SetDiceDirection places only dice that exist. IsAuto is set true and then AutoOff turns
        /// it off, so the auto message is refreshed to off. If the shortcut effect object has no
        /// ParticleSystem, the method returns there and the steps after it do not run.
        /// </summary>
        public void Setup(GameObject[] dicesPos)
        {
            Score = 0;

            MyTurnCount = 0;
            Mana = 0;
            if (MonoSingleton<GameMgr>.Instance.IsUseSkillTutorial())
            {
                // The skill tutorial fixes the mana cap instead of reading it from the level
                // table.
                MaxMana = 11;
            }
            else
            {
                MaxMana = MonoSingleton<GameMgr>.Instance.GameTableData.GetMaxMana(Info.level);
            }
            DiceCurse = false;

            this.UsingSkill = false;
            this.UsedSkillType = 0;
            
            for (int i = 0; i < Constants.CARD_SLOT_CNT; i++)
            {
                keepCard[i] = false;
            }

            SetDiceDirection();
            SetUIPlayerInfo(Info.coin);
            AddMovableNodes();
            this.dicesPos = dicesPos;
            PawnOwner = this;
            IsAuto = true;
            AutoOff();
            
            ClearItemCardList();
            uiPlayerInfo.ResetBtnPawnOnBoard();
            uiPlayerInfo.InitPlayerInfo();
            UpdateSkillInfo(true);
            
            if (IsMine)
            {
                GameObject obj = null;
                if (!MonoSingleton<GameMgr>.Instance.IsTutorial())
                {
                    obj = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/Effect/Node/FX_Shortcut_New.prefab", true);
                }
                else
                {
                    obj = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/Effect/Node/FX_Shortcut_Tutorial.prefab", true);
                }

                if (obj != null)
                {
                    effShortcut = obj.GetComponent<ParticleSystem>();
                    if (effShortcut == null)
                        return;
                }

                for (int i = 0; i < Constants.MAX_PAWN_COUNT; i++)
                {
                    effBlackHole[i] = gameObject.AddComponent<EffBlackHole>();
                    effBlackHole[i].Create("Prefab/Effect/UI/InGame/FX_SkillReady.prefab", 1, Vector3.zero, Vector3.zero);
                }
            }

            uiPlayerInfo.uiPlayerMana.gameObject.SetActive(true);
            if (uiPlayerInfo.spSkillBG != null)
            {
                uiPlayerInfo.spSkillBG.gameObject.SetActive(true);
            }

            LockSelect = false;
            ShowOnlyNode2 = false;
            LockPawnIndex = new bool[Constants.MAX_PAWN_COUNT];
            for (int i = 0; i < LockPawnIndex.Length; ++i)
            {
                LockPawnIndex[i] = false;
            }

            this.m_diceBufType = ePlayerDiceBufType.None;
        }

        // 주사위 방향 결정
        private void SetDiceDirection()
        {
            this.diceForward = Vector3.zero;
            if (this.Index == 0)
            {
                diceForward = new Vector3(0, 0, -1);
            }
            else if (this.Index == 1)
            {
                diceForward = new Vector3(0, 0, 1);
            }
            else if (this.Index == 2)
            {
                diceForward = new Vector3(1, 0, 0);
            }
            else if (this.Index == 3)
            {
                diceForward = new Vector3(-1, 0, 0);
            }

            for (int i = 0; i < dices.Length; i++)
            {
                Dice dice = dices[i];
                if (dice == null)
                    continue;

                Vector3 pos = diceForward * 5;
                if (pos.x == 0)
                {
                    pos.x = -1;
                    if (i == 1)
                    {
                        pos.x = 1;
                    }
                }
                else if (pos.z == 0)
                {
                    pos.z = -1;
                    if (i == 1)
                    {
                        pos.z = 1;
                    }
                }

                pos.y = 1.19f;

                dice.transform.position = pos;
                dice.InitialPos = pos;
                dice.Dir = -diceForward;
            }
        }

        // UI
        private void SetUIPlayerInfo(long coin)
        {
            uiPlay = MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIPlay>();
            if (uiPlay == null)
                return;

            uiPlayerInfo = uiPlay.GetUIPlayerInfo(MonoSingleton<BasePlayScene>.Instance.GetPlayerListIndex(Slot));
            if (uiPlayerInfo == null)
                return;
            uiPlayerInfo.Set(this, listPawn.ToArray(), this.name, coin);
        }
        #endregion

        // 서버에서 정보 받은 후 호출, 재접속 시 호출됨
        public void SetInfo(sBattleInfo battleInfo, sBattlePlayer battlePlayer, byte[] completePawns, sbyte[] skillCoolTimes, int[] itemCardIds)
        {
            if (Slot == MonoSingleton<GameMgr>.Instance.MySlot)
            {
                IsMine = true;
            }

            if (Slot == battleInfo.currentPlayerSlot)
            {
                IsMyTurn = true;
            }

            if (Slot == battleInfo.onDiceNumber.playerSlot)
            {
                SetDiceValue(battleInfo.onDiceNumber);
            }

            Mana = battlePlayer.mana;
            OneMoreRollCount = battleInfo.diceCount;

            for (int i = 0; i < battlePlayer.keepCard.Length; ++i)
            {
                UIShowKeepCard(i, battlePlayer.keepCard[i]);
            }
            
            if (battlePlayer.bigWin > 0.0f)
            {
                UIShowBigWin();
            }

            if (battlePlayer.bufs[2] > 0)
            {
                SetAddManaPerAttack(true);
            }

            SetDiceCurse(battlePlayer.bufs[0]);
            SetUIPawn(completePawns, skillCoolTimes);
            UpdateSkillInfo(true);
            
            Score = battlePlayer.score;
            uiPlayerInfo.UpdateScore(battlePlayer.score);
            uiPlayerInfo.InitManaForReEnter();
            
            SetItemCardIds(itemCardIds);
        }

        /// <summary>
        /// Both arrays are indexed by pawn index. Each pawn starts with its card shown, model
        /// hidden and skill locked. A finished pawn is marked complete and its skill unlocked; a
        /// pawn on the board hides its card, shows its model unless it is a child, and unlocks.
        /// Waiting pawns stay locked.
        /// </summary>
        public void SetUIPawn(byte[] completePawns, sbyte[] skillCoolTimes)
        {
            for (int i = 0; i < Constants.MAX_PAWN_COUNT; i++)
            {
                if (i >= listPawn.Count)
                    continue;

                uiPlayerInfo.lUIPawn[i].Init();
                uiPlayerInfo.lUIPawn[i].Show(true);
                listPawn[i].Active(false);

                if (uiPlayerInfo.lUIPawn[i].uiSkill != null)
                {
                    uiPlayerInfo.lUIPawn[i].uiSkill.LockImmediate(true);
                }

                if (completePawns[i] > 0)
                {
                    listPawn[i].SetState(Pawn.eState.Complete);
                    uiPlayerInfo.CompletePawn(i);
                    
                    if (uiPlayerInfo.lUIPawn[i].uiSkill != null)
                    {
                        uiPlayerInfo.lUIPawn[i].uiSkill.LockImmediate(false);
                    }
                }
                else if (listPawn[i].IsOnBoard() == true)
                {
                    uiPlayerInfo.lUIPawn[i].Show(false);
                    if (listPawn[i].CombineState != Pawn.eCombineState.Child)
                    {
                        listPawn[i].Active(true);
                    }
                    
                    if (uiPlayerInfo.lUIPawn[i].uiSkill != null)
                    {
                        uiPlayerInfo.lUIPawn[i].uiSkill.LockImmediate(false);
                    }
                }

                listPawn[i].SetSkillCoolTime(skillCoolTimes[i]);
            }
        }

        /// <summary>
        /// The previous pawn is hidden first when it was not on the board, as it was only shown for
        /// preview. A child is redirected to its carriage's origin main pawn. If the new pawn
        /// cannot move, the method returns after that hiding.
        /// </summary>
        public void ChangePawn(int prevPawnIndex, bool isPrevPawnOnBoard, Player newPawnOwner, int newPawnIndex)
        {
            if (isPrevPawnOnBoard == false)
            {
                CurrentPawn.Active(false);
            }

            Pawn pawn = newPawnOwner.GetPawn(newPawnIndex);
            
            if (pawn.CombineState == Pawn.eCombineState.Child)
            {
                newPawnIndex = pawn.MyCarriage.OriginMainPawn.Index;
            }
            
            // 전장 밖으로 나가지 않았는지 체크.
            if (pawn.IsNoMovement(nonActive: false) == true)
            {
                return;
            }
            SelectPawn(newPawnOwner, newPawnIndex);
            
            if (newPawnOwner != this)
            {
                // Another player's pawn gets the turn depth so it draws above the rest.
                newPawnOwner.SetPawnDepth(newPawnIndex, SPR_DEPTH_AT_MY_TURN);
            }

            ShowMovableNode(false);
        }

        // UI
        private void UISelectPawn(bool select, int index)
        {
            Pawn pawn = listPawn[index];
            if (pawn == null)
                return;

            uiPlayerInfo.SelectPawn(select, index);
        }

        public void BtnSelectSkill(Pawn pawn) // 스킬 정보 보기
        {
            if (State == eState.None)
            {
                MonoSingleton<LocalRePlay>.Instance.StampLog(LocalRePlay.Type.User, "Player_BtnSelectSkill", Helper.Concat(System.BitConverter.GetBytes(pawn.Owner.Slot), System.BitConverter.GetBytes(pawn.Index)));

                // 선택 된 말의 스킬 정보 보여줌
                uiPlay.ShowSkillInfo(this, pawn, false);
            }
        }

        /// <summary>
        /// Pawn card button. In the combine skill's waiting-pawn step it picks that pawn; after a
        /// roll it switches pawns, refusing a pawn that cannot move or an off-board pawn when both
        /// dice lack a value, and refusing any pawn but a pending attacker.
        /// </summary>
        public void BtnChangePawn(Pawn pawn)
        {
            if (IsMine == false || IsMyTurn == false)
                return;

            MonoSingleton<LocalRePlay>.Instance.StampLog(LocalRePlay.Type.User, "Player_BtnChangePawn", Helper.Concat(System.BitConverter.GetBytes(pawn.Owner.Slot), System.BitConverter.GetBytes(pawn.Index)));

            if (UsingSkill == true && MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.RequestingUseSkill == false && State == eState.SelectWaitingPawn)
            {
                if (UsedSkillType == 6)
                {
                    SelectWaitingPawn(pawn.Index);
                    SetState(eState.None);
                }
            }
            else if (State == eState.EndRoll || State == eState.SelectMovableNode)
            {
                if (pawn == null || pawn.IsNoMovement(nonActive: false) == true || 
                    (pawn.IsOnBoard() == false && dices[0].Value <= -1 && dices[1].Value <= -1))
                {
                    return;
                }

                if ((succeededAttackPawn != null) && (succeededAttackPawn != pawn))
                {
                    uiPlay.SetMsg(NJGLocalization.Get("ui_message_not_change"), 2f);
                    return;
                }
                
                if (CurrentPawn == null)
                {
                    SelectPawn(this, pawn.Index);

                    ShowMovableNode(true);
                }

                SelectChangePawn(pawn);

                uiPlay.ResetGuide(true);
                uiPlay.ShowBtnMoveSelect(false);
            }
        }

        /// <summary>
        /// Outside the tutorial a switch needs SelectMovableNode and a pawn of this team. Tapping
        /// the selected pawn only shows its shortcut again. Another player's pawn is accepted only
        /// as a combined parent whose carriage has a pawn reporting this player as main player.
        /// </summary>
        public void SelectChangePawn(Pawn pawn) 
        {
            if ((succeededAttackPawn != null) && (succeededAttackPawn != pawn))
            {
                uiPlay.SetMsg(NJGLocalization.Get("ui_message_not_change"), 2f);
                return;
            }

            if (IsMine == false || IsMyTurn == false)
                return;

            MonoSingleton<LocalRePlay>.Instance.StampLog(LocalRePlay.Type.User, "Player_BtnChangePawn", Helper.Concat(System.BitConverter.GetBytes(pawn.Owner.Slot), System.BitConverter.GetBytes(pawn.Index)));

            // A child is handled through its carriage's origin main pawn by going back through
            // BtnChangePawn.
            if (pawn.CombineState == Pawn.eCombineState.Child)
            {
                BtnChangePawn(pawn.MyCarriage.OriginMainPawn);
                return;
            }
            
            if (pawn.IsNoMovement(nonActive: false) == true ||
                (pawn.IsOnBoard() == false && dices[0].Value <= -1 && dices[1].Value <= -1))
            {
               return;
            }

            if (!MonoSingleton<GameMgr>.Instance.IsTutorial())
            {
                if (State != eState.SelectMovableNode || pawn.Owner.TeamIndex != this.TeamIndex)
                {
                    return;
                }

                if (pawn.Owner == CurrentPawn.Owner && CurrentPawn.Index == pawn.Index)
                { 
                    ShowEffectShortcut(pawn);
                    uiPlayerInfo.HideArrow(pawn.Index);
                    CurrentPawn.StopEffWaitingOnBoard();
                    return;
                }
                else if (pawn.Owner != this)
                {
                    if (pawn.CombineState != Pawn.eCombineState.Parent)
                    { 
                        return;
                    }
                    
                    bool bOtherPlayerCombinedPawn = true;
                    HashSet<Pawn>.Enumerator pawnIterator = pawn.MyCarriage.GetPawnIterator();
                    while (pawnIterator.MoveNext())
                    {
                        if (pawnIterator.Current.MyCarriage.MainPlayer == this)
                        {
                            bOtherPlayerCombinedPawn = false;
                            break;
                        }
                    }

                    if (bOtherPlayerCombinedPawn == true)
                    { 
                        return;
                    }
                }
            }

            // The old pawn's waiting effect starts again before the switch, and the new pawn's
            // effect stops after it, so only unselected pawns show it.
            if (IsMine)
            {
                if (CurrentPawn != null)
                {
                    CurrentPawn.PlayEffWaitingOnBoard();
                }
            }
            ChangePawn(CurrentPawn.Index, CurrentPawn.IsOnNode(), pawn.Owner, pawn.Index);

            if (IsMine)
            {
                CurrentPawn.StopEffWaitingOnBoard();
                uiPlayerInfo.ShowArrow(pawn.Index);
                if (!MonoSingleton<GameMgr>.Instance.IsTutorial())
                {
                    ShowEffectShortcut(pawn);
                }
                MonoSingleton<BasePlayScene>.Instance.SetAllPawnTransparent(true, pawn);
            }

            if (MonoSingleton<GameMgr>.Instance.IsTutorial())
            {
                MonoSingleton<BasePlayScene>.Instance.NextState();
            }
        }

        private void AddMovableNodes()
        {
            listMovableNode.Clear();

            for (int i = 0; i < Constants.MAX_MOVABLE_NODE_NUM; i++)
            {
                listMovableNode.Add(new MovableNode(this, i));
            }
        }

        /// <summary>
        /// Returns null for an index outside the list.
        /// </summary>
        public Pawn GetPawn(int index)
        {
            if (index < 0 || index >= listPawn.Count)
                return null;

            return listPawn[index];
        }

        public List<Pawn> GetPawnsOnNode()
        {
            return listPawn.FindAll(x =>
            {
                bool trueForPawnOnBoard = true;
                return x.IsOnBoard() == trueForPawnOnBoard;
            });
        }

        /// <summary>
        /// Returns the first other pawn that has a previous node, that is, one that has already
        /// moved.
        /// </summary>
        public Pawn GetPawnOnBoard(int mineIndex)
        {
            Pawn findPawn = listPawn.Find(x => x.Index != mineIndex && x.IsPrevNodeNull() == false);
            if (findPawn == null)
                return null;

            return findPawn;
        }

        /// <summary>
        /// Waiting means no previous node, not combined and not finished.
        /// </summary>
        public List<Pawn> GetWaitingPawn()
        {
            return listPawn.FindAll(x => (x.IsPrevNodeNull() == true)
                                        && (x.CombineState == Pawn.eCombineState.None)
                                        && (x.State != Pawn.eState.Complete));
        }

        /// <summary>
        /// Returns null when the pawn's node lies on no line. Otherwise it lists this player's
        /// pawns on the board that share a line with it, leaving out the pawn, its carriage's
        /// origin main pawn and child pawns.
        /// </summary>
        public List<Pawn> GetMyPawnInSameLine(Pawn pawn)
        {
            List<int[]> nearbyLine = MonoSingleton<Board>.Instance.GetLine(pawn.GetCurNodeId());
            if (nearbyLine.Count == 0)
                return null;

            List<Pawn> listMyPawn = new List<Pawn>();
            for (int i = 0; i < listPawn.Count; i++)
            {
                if (i >= listPawn.Count)
                    continue;
                
                if (listPawn[i] == pawn || listPawn[i] == pawn.MyCarriage.OriginMainPawn || listPawn[i].IsOnBoard() == false || listPawn[i].CombineState == Pawn.eCombineState.Child)
                    continue;

                if (MonoSingleton<Board>.Instance.IsInMyLine(nearbyLine, listPawn[i].GetCurNodeId()) == true)
                {
                    listMyPawn.Add(listPawn[i]);
                }
            }

            return listMyPawn;
        }

        /// <summary>
        /// A child uses its carriage main pawn's node. Opponents come from
        /// FindActivePawns(Opponent), which already leaves out stealthed pawns; invincible ones are
        /// dropped here. Null means no line or no opponents.
        /// </summary>
        public List<Pawn> GetOpponentPawnInSameLine(Pawn pawn)
        {
            int curNodeId = 0;
            if (pawn.CombineState == Pawn.eCombineState.Child)
            {
                curNodeId = pawn.MyCarriage.MainPawn.GetCurNodeId();
            }
            else
            {
                curNodeId = pawn.GetCurNodeId();
            }

            List<int[]> nearbyLine = MonoSingleton<Board>.Instance.GetLine(curNodeId);
            if (nearbyLine.Count == 0)
                return null;

            List<Pawn> listOpponent = FindActivePawns(eSelectPawnState.Opponent);
            if (listOpponent.Count == 0)
                return null;

            List<Pawn> listOpponentInSameLine = new List<Pawn>();
            for (int i = 0; i < listOpponent.Count; i++)
            {
                if (listOpponent[i] == null || listOpponent[i].IsInvincible() == true)
                    continue;

                if (MonoSingleton<Board>.Instance.IsInMyLine(nearbyLine, listOpponent[i].GetCurNodeId()) == true)
                {
                    listOpponentInSameLine.Add(listOpponent[i]);
                }
            }

            return listOpponentInSameLine;
        }

#region AUTO
        /// <summary>
        /// A pending attacker is returned first. Otherwise the pawn with the shortest length to the
        /// end wins, ties keeping the earlier one; children and pawns not movable with nonActive:
        /// true are skipped. Null means none qualifies.
        /// </summary>
        public Pawn GetNearToGoalPawn()
        {
            if (succeededAttackPawn != null)
                return succeededAttackPawn;

            Pawn findPawn = null;
            int shortestLengthToEnd = 9999;
            for (int i = 0; i < listPawn.Count; i++)
            {
                if (i >= listPawn.Count)
                    continue;
                
                if (listPawn[i].CombineState == Pawn.eCombineState.Child || listPawn[i].IsNoMovement(nonActive: true) == true)
                    continue;

                int lengthToEnd = MonoSingleton<Board>.Instance.GetLengthToEnd(listPawn[i].GetCurNode(), false);
                if (lengthToEnd < shortestLengthToEnd)
                {
                    shortestLengthToEnd = lengthToEnd;
                    findPawn = listPawn[i];
                }
            }

            return findPawn;
        }
#endregion

        /// <summary>
        /// A null node matches the first free pool entry.
        /// </summary>
        public MovableNode GetMovableNode(Node node)
        {
            return listMovableNode.Find(x => x.MyNode == node);
        }

        public sPawnInfo GetPawnInfo(int index)
        {
            return Info.GetPawnInfoBySlot(index);
        }

        public void KeepAddScore(int score)
        {
            addScore = score;
        }

        /// <summary>
        /// Lighter than EndTurn: it ends stealth on this player's pawns and drops turn depth but
        /// does not unlock the server.
        /// </summary>
        public void ResetTurn()
        {
            IsMyTurn = false;
            SetState(eState.None);
            SetAllPawnDepth(SPR_DEPTH_DEFAULT);
            EndAllPawnStealth();
            uiPlayerInfo.EndTurn();
        }

        private void EndAllPawnStealth()
        {
            for (int i = 0; i < Constants.MAX_PAWN_COUNT; i++)
            {
                if (i >= listPawn.Count)
                    continue;
                
                Pawn pawn = listPawn[i];
                if (pawn == null)
                    continue;

                pawn.EndStealth();
            }
        }

        public void AddStealthPawn(Pawn pawn)
        {
            Pawn findPawn = listStealthPawn.Find(x => x == pawn);
            if (findPawn != null)
                return;

            listStealthPawn.Add(pawn);
        }

        public void DeleteStealthPawn(Pawn pawn)
        {
            Pawn findPawn = listStealthPawn.Find(x => x == pawn);
            if (findPawn == null)
                return;

            listStealthPawn.Remove(pawn);
        }

        /// <summary>
        /// Ends stealth on every stored pawn owned by another player and keeps this player's own.
        /// After RemoveAt the index steps back, so [A(other), B(own)] removes A and still checks B.
        /// The server is unlocked at the end.
        /// </summary>
        public void Vision()
        {
            for (int i = 0; i < listStealthPawn.Count; i++)
            {
                if (listStealthPawn[i].Owner == this)
                    continue;

                listStealthPawn[i].EndStealth();
                listStealthPawn.RemoveAt(i);
                i--;
            }

            MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
        }

        /// <summary>
        /// Order of turn start: count the turn, reset the dice, tick skill cooldowns, reapply
        /// stealth views, clear destinations, set the turn flags and clear the selection, then
        /// raise depth, show the turn UI and reset the per-turn roll, card and attack values.
        /// </summary>
        public void BeginTurn(bool isMine)
        {
            MyTurnCount++;
            
            ResetDices();

            for (int i = 0; i < Constants.MAX_PAWN_COUNT; i++)
            {
                if (i >= listPawn.Count)
                    continue;

                Pawn pawn = listPawn[i];
                if (pawn == null)
                    continue;

                pawn.CheckSkillCoolTime();
            }

            for (int i = 0; i < listStealthPawn.Count; i++)
            {
                SetStealthPawnOnMyView(listStealthPawn[i].Owner.Slot, listStealthPawn[i].Index);
            }
            ResetMovableNode();

            IsMyTurn = true;
            IsMine = isMine;
            
            SetState(eState.None);
            selectPawnState = eSelectPawnState.None;

            ResetCurrentPawn();

            if (PawnOwner != this)
            {
                // My Turn이 아닐 때 받은 정보에 폰 업데이트
                PawnOwner.SetPawnDepth(CurrentPawn.Index, SPR_DEPTH_AT_MY_TURN);
            }

            SetAllPawnDepth(SPR_DEPTH_AT_MY_TURN);

            uiPlayerInfo.BeginTurn(DiceCurse);
            UpdateSkillInfo(false);

            ResetOneMoreRollCount();

            m_usedItemCardType = eItemCardType.None;
            
            succeededAttackPawn = null;
            SetAddManaPerAttack(false);
        }

        public void SetMyTurn(bool myTurn)
        {
            IsMyTurn = myTurn;
        }

        /// <summary>
        /// Like EndTurn but keeps IsMyTurn and unlocks the server before zooming the camera out.
        /// </summary>
        public void SkipTurn()
        {
            SetState(eState.None);
            ResetDices();
            HideMovableNode();

            if (CurrentPawn != null && CurrentPawn.IsPrevNodeNull())
            {
                CurrentPawn.Active(false);
            }
            
            MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();

            if (IsMine)
            {
                MonoSingleton<CameraController>.Instance.ZoomOut();
            }
        }

        private void SetAllPawnDepth(int depth)
        {
            for (int i = 0; i < Constants.MAX_PAWN_COUNT; i++)
            {
                if (i >= listPawn.Count)
                    continue;

                listPawn[i].SetDepth(depth);
            }
        }

        /// <summary>
        /// Also sets the pawn's state, None by default, so calls that only change depth also reset
        /// the state.
        /// </summary>
        public void SetPawnDepth(int pawnIndex, int depth, Pawn.eState state = Pawn.eState.None)
        {
            if (pawnIndex < 0 || pawnIndex >= listPawn.Count)
                return;

            listPawn[pawnIndex].SetDepth(depth);
            listPawn[pawnIndex].SetState(state);
        }
        
        /// <summary>
        /// The index is checked against this player's pawn count even when the pawn belongs to
        /// another player. The previous pawn's card goes back; an off-board pawn's card slides out
        /// unless all pawns wait and neither dice has a value. skipMovePawnCard picks the pawn
        /// without card or sound.
        /// </summary>
        public void SelectPawn(Player player, int pawnIndex, bool skipMovePawnCard = false)
        {
            if(pawnIndex < 0 || pawnIndex >= listPawn.Count)
                return;
            
            Pawn pawn = player.GetPawn(pawnIndex);
            if (pawn == null)
                return;

            if (CurrentPawn != null)
            {
                uiPlayerInfo.MoveBackPawnCard(CurrentPawn.Index);
            }

            CurrentPawn = pawn;

            if (!skipMovePawnCard)
            {
                if (CurrentPawn.IsOnBoard() == false)
                {
                    if (IsAllPawnWaiting() == true && dices[0].Value <= -1 && dices[1].Value <= -1)
                    {
                        movePawnCard = false;
                    }
                    else
                    {
                        // 캐릭터 카드 이동
                        movePawnCard = true;
                        uiPlayerInfo.MovePawnCard(CurrentPawn.Index, IsMine);
                    }

                    MonoSingleton<SoundManager>.Instance.PlayOnce("charactercardmove", 1.0f);
                }
            }
        }

        public void ResetCurrentPawn()
        {
            CurrentPawn = null;
        }

        /// <summary>
        /// Returns false when nothing can move. Scans listPawn.Count positions from the selected
        /// index (or 0), wrapping at MAX_PAWN_COUNT: from 2 with four pawns it tries 2, 3, 0, 1.
        /// Children select their carriage's origin main pawn. The result is true whenever a pawn is
        /// selected afterwards, even one kept from before.
        /// </summary>
        private bool SelectNextPawn(bool skipMovePawnCard = false)
        {
            if (IsAllPawnNoMovement() == true)
                return false;
            
            int currentIndex = (CurrentPawn == null ? 0 : CurrentPawn.Index);
            int loopIndex = currentIndex;
            
            for (int i = currentIndex; i < listPawn.Count + currentIndex; i++)
            {
                if (loopIndex >= Constants.MAX_PAWN_COUNT)
                {
                    loopIndex = 0;
                }

                Pawn pawn = GetPawn(loopIndex);
                if (pawn == null)
                {
                    loopIndex++;
                }
                else if (pawn.CombineState == Pawn.eCombineState.Child && pawn.MyCarriage.MainPlayer != this)
                {
                    // 다른 플레이어의 Pawn이면, 해당 플레이어의 Pawn을 선택하게 함
                    Pawn originMainPawn = pawn.MyCarriage.MainPlayer.GetPawn(pawn.MyCarriage.OriginMainPawn.Index);
                    if (originMainPawn.IsNoMovement(nonActive:false) == false)
                    {
                        SelectPawn(originMainPawn.Owner, originMainPawn.Index, skipMovePawnCard);
                        return true;
                    }
                    
                    loopIndex++;
                }
                else if (pawn.CombineState == Pawn.eCombineState.Child)
                {
                    // 조합된 다른 중심이 아닌 Pawn이면, Origin Main Pawn을 선택하게 함
                    if (pawn.MyCarriage.OriginMainPawn.IsNoMovement(nonActive:false) == false)
                    {
                        SelectPawn(pawn.MyCarriage.MainPlayer, pawn.MyCarriage.OriginMainPawn.Index, skipMovePawnCard);
                        return true;
                    }
                    
                    loopIndex++;
                }
                else if (pawn.IsNoMovement(nonActive:false) == true ||
                         (pawn.IsOnBoard() == false && dices[0].Value <= -1 && dices[1].Value <= -1))
                {
                    loopIndex++;
                }
                else
                {
                    SelectPawn(this, pawn.Index, skipMovePawnCard);
                    break;
                }
            }

            if (CurrentPawn != null)
                return true;
            else
                return false;
        }
        
        /// <summary>
        /// Does not change the selection unless none exists, in which case the first movable pawn
        /// is selected and its destinations shown. Otherwise it scans from pawnIndex + 1 with wrap:
        /// 3 with four pawns tries 0, 1, 2, 3. With no match it returns listPawn[pawnIndex].
        /// </summary>
        public Pawn GetNextPawn(int pawnIndex)
        {
            if (CurrentPawn == null)
            {
                SelectNextPawn();
                ShowMovableNode(true);
                return CurrentPawn;
            }

            int loopIndex = pawnIndex;
            for (int i = pawnIndex; i < listPawn.Count + pawnIndex; i++)
            {
                loopIndex++;
                if (loopIndex >= Constants.MAX_PAWN_COUNT)
                {
                    loopIndex = 0;
                }

                Pawn pawn = GetPawn(loopIndex);

                if (pawn == null)
                    continue;

                if (pawn.IsNoMovement(nonActive: false) == true ||
                    (pawn.IsOnBoard() == false && dices[0].Value <= -1 && dices[1].Value <= -1))
                {
                    continue;
                }

                return pawn;
            }

            return listPawn[pawnIndex];
        }

        /// <summary>
        /// Returns 0 when nothing is selected, and the carriage's origin main pawn index when the
        /// pawn has a carriage.
        /// </summary>
        public int GetCurrentPawnIndex()
        {
            if (CurrentPawn == null)
            {
                return 0;
            }

            if (CurrentPawn.MyCarriage != null)
            {
                return CurrentPawn.MyCarriage.OriginMainPawn.Index;
            }

            return CurrentPawn.Index;
        }

        /// <summary>
        /// A dice sent as -2 ends at once without rolling, and when it is the second dice the first
        /// rolls to the centre. Offered chance cards fill the slots by position; an unknown card id
        /// returns before the skill, timer and roll counts below are handled. Any equal pair, such
        /// as 4 and 4, adds one more roll.
        /// </summary>
        public void ShowDices(int[] dicesValue, int[] chanceCardIds)
        {
            SetState(eState.StartRoll);

            for (int i = 0; i < dices.Length; i++)
            {
                dices[i].InitPos(this, i, dicesValue[i], DoubleDice);
                
                if (dicesValue[i] == -2)
                {
                    dices[i].EndDice();
                }
                else
                {
                    dices[i].StartRoll();
                }
            }

            if (dices[1].Value == -2) // 마지막 하나가 -1일때 예외처리
            {
                dices[0].SetRollToCenter();
            }

            for (int i = 0; i < chanceCardDatas.Length; i++)
            {
                chanceCardDatas[i] = null;
            }

            for (int i = 0; i < chanceCardIds.Length; i++)
            {
                if (chanceCardIds[i] == -1)
                    continue;

                chanceCardDatas[i] = MonoSingleton<GameMgr>.Instance.GameTableData.ChanceCardData.FindBase(chanceCardIds[i]);
                if (chanceCardDatas[i] == null)
                    return;
            }

            EndUseSkill(false);
            uiPlay.StopTimer();

            if (IsMine == false)
            {
                uiPlayerInfo.HideStatus();
            }

            showOneMoreRollOnAttack = false;
            alreadyOneMoreRoll = false;
            
            if (dicesValue[0] == dicesValue[1])
            {
                AddOneMoreRollCount();
            }
            
            AllRestoreMainPawn();
            uiPlay.uiRollTheDicePanel.KeepSkillIconName = string.Empty;
            
            m_usedItemCardId = -1;
        }

        private void AllRestoreMainPawn()
        {
            for (int i = 0; i < listPawn.Count; ++i)
            {
                if (i >= listPawn.Count)
                    continue;
                
                if ((listPawn[i].MyCarriage == null) || (listPawn[i].CombineState == Pawn.eCombineState.Child))
                    continue;

                listPawn[i].MyCarriage.RestoreMainPawn();
            }
        }
        
        /// <summary>
        /// Only the first valid chance id is loaded, and only when no chance card is held yet.
        /// </summary>
        private void SetDiceValue(sOnDiceNumber onDiceNumber)
        {
            dices[0].SetValue(onDiceNumber.diceNumber[0]);
            dices[1].SetValue(onDiceNumber.diceNumber[1]);

            if (chanceCardData == null)
            {
                for (int i = 0; i < onDiceNumber.chanceCardIds.Length; i++)
                {
                    if (onDiceNumber.chanceCardIds[i] == -1)
                        continue;

                    chanceCardData = MonoSingleton<GameMgr>.Instance.GameTableData.ChanceCardData.FindBase(onDiceNumber.chanceCardIds[i]);
                    if (chanceCardData == null)
                        return;

                    break;
                }
            }
        }

        private void ResetDices()
        {
            uiPlayerInfo.HideDice();

            for (int i = 0; i < dices.Length; ++i)
            {
                dices[i].InitPos(this, i ,0, false);
                dices[i].Active(false);
            }
        }

        public void HideDices()
        {
            for (int i = 0; i < dices.Length; ++i)
            {
                dices[i].AllEffOff();
                dices[i].Active(false);
            }
        }

        /// <summary>
        /// The third entry is always the curse face.
        /// </summary>
        private void ShowDicesValue()
        {
            uiPlayerInfo.ShowDice(new Dice.eDiceValue[] { (Dice.eDiceValue) dices[0].Value, (Dice.eDiceValue) dices[1].Value, Dice.eDiceValue.Curse });
        }

        public void ShowChanceCard(int chanceCardId)
        {
            StartCoroutine(StartShowChanceCard(chanceCardId));
        }

        /// <summary>
        /// Waits 0.5 seconds, puts the card in slot 0, shows both slots, hides the dice and starts
        /// the chance-card timer.
        /// </summary>
        private IEnumerator StartShowChanceCard(int chanceCardId)
        {
            yield return new WaitForSeconds(0.5f);
            chanceCardDatas[0] = MonoSingleton<GameMgr>.Instance.GameTableData.ChanceCardData.FindBase(chanceCardId);
            if (chanceCardDatas[0] == null)
                yield return null;

            uiPlay.ShowChanceCard(this, chanceCardDatas, IsMine);
            HideDices();

            uiPlay.StartTimer(this, Constants.CHANCE_CARD_TIME);
        }

        /// <summary>
        /// Other players only unlock. TargetSelect 0 sends the request at once; any other value
        /// opens the demining choice.
        /// </summary>
        public void ActionBeforeChanceCard(int chanceCardId)
        {
            if (IsMine == false)
            {
                MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
                return;
            }

            chanceCardData = MonoSingleton<GameMgr>.Instance.GameTableData.ChanceCardData.FindBase(chanceCardId);
            if (chanceCardData == null)
                return;

            if (chanceCardData.TargetSelect == 0)
            {
                MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqUseChanceCard(true, chanceCardId, (sbyte)Slot, -1, -1, -1);
            }
            else
            {
                PrepareDemining();
            }
        }

        public void HideChanceCard()
        {
            uiPlay.HideChanceCard();
        }

        /// <summary>
        /// Sends the pending item card, or else the held chance card, with no target. This is used
        /// when a choice has no valid candidates, so the server can still resolve the card.
        /// </summary>
        public void ReqNoAction()
        {
            MonoSingleton<BasePlayScene>.Instance.ActiveBgDark(false);
            SetState(eState.None);
            MonoSingleton<Board>.Instance.HideAllNode();
            // A pending item card is checked first, so it takes precedence over a held chance
            // card.
            if (m_useItemCardId != -1)
            {
                MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqUseItemCard(m_useItemCardId);
                return;
            }
            MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqUseChanceCard(false, chanceCardData.ID, (sbyte)Slot, -1, -1, -1);
        }

        // MOVE를 끝내고 액션을 하는 찬스카드
        public bool ActionAfterMoveChanceCard(int chanceCardId)
        {
            // Returns false when the player is not local, the card is unknown or its condition is
            // not AfterMove, and true once it has been handled.
            if (IsMine == false)
                return false;

            chanceCardData = MonoSingleton<GameMgr>.Instance.GameTableData.ChanceCardData.FindBase(chanceCardId);
            if (chanceCardData == null)
                return false;

            if (chanceCardData == null || chanceCardData.Condition != (int)eCondition.AfterMove)
                return false;

            if (chanceCardData.Action == (int)eAction.InstallMine || chanceCardData.Action == (int)eAction.InstallSpring)
            {
                PrepareInstallMine((eAction)chanceCardData.Action);
            }
            else if (chanceCardData.Action == (int)eAction.Stealth)
            {
                PrepareStealth(eSelectPawnState.MyTeam);
            }
			else if (chanceCardData.Action == (int)eAction.ExtraDice)
            {
                // ExtraDice needs no target, so it is sent through ReqNoAction.
                ReqNoAction();
            }
            else
            {
                if (chanceCardData.TargetSelect == (int)eTargetSelect.Mine)
                {
                    MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqUseChanceCard(true, chanceCardId, (sbyte)Slot, -1, -1, -1);
                }
                else
                {
                    PrepareDemining();
                }
            }

            return true;
        }

        /// <summary>
        /// Only state All filters stealthed pawns; pawn, when set, removes its whole carriage from
        /// the candidates. An empty list is sent through ReqNoAction. Dark background, raised depth
        /// and message appear only for All.
        /// </summary>
        public void PreparePositionChange(eSelectPawnState selectPawnState, Pawn pawn)
        {
            SetState(eState.SelectPawn);
            UsingSkillPawn = pawn;

            if (listActivePawn != null)
            {
                SetPawnDepthAndState(listActivePawn, SPR_DEPTH_DEFAULT, Pawn.eState.None);
            }

            this.selectPawnState = selectPawnState;

            bool checkStealth = false;
            if (selectPawnState == eSelectPawnState.All)
            {
                checkStealth = true;
            }

            listActivePawn = FindActivePawns(checkStealth, pawn);
            if (listActivePawn == null || listActivePawn.Count <= 0)
            {
                ReqNoAction();
                return;
            }

            for (int i = 0; i < listActivePawn.Count; i++)
            {
                listActivePawn[i].ShowEffTarget();
            }
          
            MonoSingleton<Board>.Instance.ShowSelectPawnNode(listActivePawn, true, MyColor, SPR_DEPTH_SELECT_PAWN - 1);

            if (selectPawnState == eSelectPawnState.All)
            {
                MonoSingleton<BasePlayScene>.Instance.ActiveBgDark(true);
                SetPawnDepthAndState(listActivePawn, SPR_DEPTH_SELECT_PAWN, Pawn.eState.WaitForSelect);
                uiPlay.SetMsg(NJGLocalization.Get("play_select_change_target_pawn"));
            }
        }

        /// <summary>
        /// With no node to install on, the server is unlocked and the method returns without a
        /// message.
        /// </summary>
        private void PrepareInstallMine(eAction action)
        {
            SetState(eState.SelectInstallNode);

            if (MonoSingleton<Board>.Instance.ShowInstallNode(MyColor) == false)
            {
                MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
                return;
            }

            if (action == eAction.InstallMine)
            {
                uiPlay.SetMsg(NJGLocalization.Get("play_select_mine_install_node"));
            }
            else if (action == eAction.InstallSpring)
            {
                uiPlay.SetMsg(NJGLocalization.Get("play_select_spring_install_node"));
            }
        }

        /// <summary>
        /// With no obstacle to clear, ReqNoAction lets the server resolve the card.
        /// </summary>
        private void PrepareDemining()
        {
            SetState(eState.SelectDeminingNode);

            if (MonoSingleton<Board>.Instance.ShowDeminingNode(MyColor) == false)
            {
                ReqNoAction();
                return;
            }

            uiPlay.SetMsg(NJGLocalization.Get("play_select_demining_node"));
        }

        /// <summary>
        /// Stealthed pawns stay candidates here, since FindActivePawns gets false.
        /// </summary>
        private void PrepareStealth(eSelectPawnState selectPawnState)
        {
            SetState(eState.SelectPawn);
            this.selectPawnState = selectPawnState;

            listActivePawn = FindActivePawns(false);
            if (listActivePawn == null || listActivePawn.Count <= 0)
            {
                ReqNoAction();
                return;
            }

            for (int i = 0; i < listActivePawn.Count; i++)
            {
                listActivePawn[i].ShowEffTarget();
            }

            MonoSingleton<Board>.Instance.ShowSelectPawnNode(listActivePawn, true, MyColor, SPR_DEPTH_SELECT_PAWN - 1);

            MonoSingleton<BasePlayScene>.Instance.ActiveBgDark(true);
            SetPawnDepthAndState(listActivePawn, SPR_DEPTH_SELECT_PAWN, Pawn.eState.WaitForSelect);
            uiPlay.SetMsg(NJGLocalization.Get("play_select_stealth_my_pawn"));
        }

        /// <summary>
        /// Stealthed pawns are left out; the tutorial sorts candidates by owner index and shows no
        /// message.
        /// </summary>
        public void PrepareNoMovement(eSelectPawnState selectPawnState, Pawn pawn)
        {
            UsingSkillPawn = pawn;
            SetState(eState.SelectPawn);
            this.selectPawnState = selectPawnState;

            listActivePawn = FindActivePawns(true);
            if (listActivePawn == null || listActivePawn.Count <= 0)
            {
                ReqNoAction();
                return;
            }
            
            if (MonoSingleton<GameMgr>.Instance.IsTutorial())
            {
                listActivePawn.Sort(ComparePawnOwnerIndex);
            }

            for (int i = 0; i < listActivePawn.Count; i++)
            {
                listActivePawn[i].ShowEffTarget();
            }

            MonoSingleton<Board>.Instance.ShowSelectPawnNode(listActivePawn, true, MyColor, SPR_DEPTH_SELECT_PAWN - 1);

            MonoSingleton<BasePlayScene>.Instance.ActiveBgDark(true);
            SetPawnDepthAndState(listActivePawn, SPR_DEPTH_SELECT_PAWN, Pawn.eState.WaitForSelect);

            if (!MonoSingleton<GameMgr>.Instance.IsTutorial())
            {
                uiPlay.SetMsg(NJGLocalization.Get("play_select_net_target_pawn"));
            }
        }

        /// <summary>
        /// Does not change this player's State; UIShowPlayerArrow puts each other player into
        /// SelectPlayer, and this player's own panel is darkened.
        /// </summary>
        public void PrepareSelectPlayer(Pawn pawn, string msg)
        {
            UsingSkillPawn = pawn;
            MonoSingleton<BasePlayScene>.Instance.ActiveBgDark(true);
            uiPlay.SetMsg(NJGLocalization.Get(msg));
            
            List<Player> listOpponentPlayer = MonoSingleton<BasePlayScene>.Instance.GetAllPlayers();
            for (int i = 0; i < listOpponentPlayer.Count; i++)
            {
                if (listOpponentPlayer[i].Slot == Slot)
                {
                    listOpponentPlayer[i].GetUIPlayerInfo().ShowDark(true);
                }
                else
                {
                    listOpponentPlayer[i].GetUIPlayerInfo().ShowDark(false);
                    listOpponentPlayer[i].UIShowPlayerArrow(this, true, true);
                }
            }
        }

        public void SelectBtnPlayer()
        {
            uiPlayerInfo.SelectPlayer();
        }

        public void SetUsingSkillPawn(Pawn pawn)
        {
            UsingSkillPawn = pawn;
        }

        /// <summary>
        /// Arrows go over each waiting pawn card; BtnChangePawn then takes the pick in the
        /// SelectWaitingPawn state.
        /// </summary>
        public void PrepareSkillCombine(Pawn pawn)
        {
            UsingSkillPawn = pawn;
            SetState(eState.SelectWaitingPawn);

            List<Pawn> listWaitingPawn = GetWaitingPawn();
            for (int i = 0; i < listWaitingPawn.Count; i++)
            {
                uiPlayerInfo.ShowWaitingPawnArrow(listWaitingPawn[i].Index);
            }
                
            MonoSingleton<BasePlayScene>.Instance.ActiveBgDark(true);
            uiPlay.SetMsg(NJGLocalization.Get("play_select_combine_my_pawn"));
        }

        /// <summary>
        /// With no candidate it returns without ReqNoAction, leaving State at SelectPawn.
        /// </summary>
        public void PrepareSkillSelectOpponent(Pawn pawn, string msg)
        {
            SetState(eState.SelectPawn);
            UsingSkillPawn = pawn;
            
            if (listActivePawn != null)
            {
                SetPawnDepthAndState(listActivePawn, SPR_DEPTH_DEFAULT, Pawn.eState.None);
            }

            selectPawnState = eSelectPawnState.Opponent;

            bool checkStealth = true;

            listActivePawn = FindActivePawns(checkStealth);
            if (listActivePawn == null || listActivePawn.Count <= 0)
            {
                return;
            }

            for (int i = 0; i < listActivePawn.Count; i++)
            {
                listActivePawn[i].ShowEffTarget();
            }

            MonoSingleton<Board>.Instance.ShowSelectPawnNode(listActivePawn, true, MyColor, SPR_DEPTH_SELECT_PAWN - 1);
            
            MonoSingleton<BasePlayScene>.Instance.ActiveBgDark(true);
            SetPawnDepthAndState(listActivePawn, SPR_DEPTH_SELECT_PAWN, Pawn.eState.WaitForSelect);
            uiPlay.SetMsg(NJGLocalization.Get(msg));
        }

        /// <summary>
        /// Candidates are opponents' combined parents; with none it returns and leaves State at
        /// SelectPawn.
        /// </summary>
        public void PrepareSkillSeparate(Pawn pawn)
        {
            SetState(eState.SelectPawn);
            UsingSkillPawn = pawn;

            if (listActivePawn != null)
            {
                SetPawnDepthAndState(listActivePawn, SPR_DEPTH_DEFAULT, Pawn.eState.None);
            }

            selectPawnState = eSelectPawnState.Opponent;

            listActivePawn = FindCombinePawns(eSelectPawnState.Opponent);
            if (listActivePawn == null || listActivePawn.Count <= 0)
            {
                return;
            }

            for (int i = 0; i < listActivePawn.Count; i++)
            {
                listActivePawn[i].ShowEffTarget();
            }

            MonoSingleton<Board>.Instance.ShowSelectPawnNode(listActivePawn, true, MyColor, SPR_DEPTH_SELECT_PAWN - 1);

            MonoSingleton<BasePlayScene>.Instance.ActiveBgDark(true);
            SetPawnDepthAndState(listActivePawn, SPR_DEPTH_SELECT_PAWN, Pawn.eState.WaitForSelect);
            uiPlay.SetMsg(NJGLocalization.Get("play_select_separate_pawn"));
        }

        /// <summary>
        /// Candidates come from all players, with mine's carriage removed when mine is set.
        /// </summary>
        public void PrepareSkillSelectPawnToMove(Pawn pawn, Pawn mine = null)
        {
            SetState(eState.SelectPawn);
            UsingSkillPawn = pawn;

            if (listActivePawn != null)
            {
                SetPawnDepthAndState(listActivePawn, SPR_DEPTH_DEFAULT, Pawn.eState.None);
            }

            selectPawnState = eSelectPawnState.All;

            bool checkStealth = true;

            listActivePawn = FindActivePawns(checkStealth, mine);
            if (listActivePawn == null || listActivePawn.Count <= 0)
            {
                return;
            }
            
            for (int i = 0; i < listActivePawn.Count; i++)
            {
                listActivePawn[i].ShowEffTarget();
            }
            
            MonoSingleton<Board>.Instance.ShowSelectPawnNode(listActivePawn, true, MyColor, SPR_DEPTH_SELECT_PAWN - 1);

            MonoSingleton<BasePlayScene>.Instance.ActiveBgDark(true);
            SetPawnDepthAndState(listActivePawn, SPR_DEPTH_SELECT_PAWN, Pawn.eState.WaitForSelect);
            uiPlay.SetMsg(NJGLocalization.Get("play_select_move_target_pawn"));
        }

        /// <summary>
        /// The empty check runs before pawns without a buff or debuff are removed, so the highlight
        /// can end up on an empty list. Removing steps the index back: [A(no buff), B] removes A
        /// and still checks B.
        /// </summary>
        public void PrepareSkillReleaseBuff(Pawn pawn)
        {
            SetState(eState.SelectPawn);
            UsingSkillPawn = pawn;

            if (listActivePawn != null)
            {
                SetPawnDepthAndState(listActivePawn, SPR_DEPTH_DEFAULT, Pawn.eState.None);
            }

            selectPawnState = eSelectPawnState.All;

            bool checkStealth = false;

            listActivePawn = FindActivePawns(checkStealth);
            if (listActivePawn == null || listActivePawn.Count <= 0)
            {
                return;
            }

            for (int i = 0; i < listActivePawn.Count; i++)
            {
                if (listActivePawn[i].HasBuffOrDebuff() == false)
                {
                    listActivePawn.RemoveAt(i);
                    i--;
                }
            }
            
            for (int i = 0; i < listActivePawn.Count; i++)
            {
                listActivePawn[i].ShowEffTarget();
            }

            MonoSingleton<Board>.Instance.ShowSelectPawnNode(listActivePawn, true, MyColor, SPR_DEPTH_SELECT_PAWN - 1);

            MonoSingleton<BasePlayScene>.Instance.ActiveBgDark(true);
            SetPawnDepthAndState(listActivePawn, SPR_DEPTH_SELECT_PAWN, Pawn.eState.WaitForSelect);

            uiPlay.SetMsg(NJGLocalization.Get("play_select_net_target_pawn"));
        }

        /// <summary>
        /// Candidates are this player's pawns sharing a line with pawn; none sends ReqNoAction.
        /// </summary>
        public void PrepareLineCombine(Pawn pawn)
        {
            UsingSkillPawn = pawn;
            SetState(eState.SelectPawn);
            selectPawnState = eSelectPawnState.MyTeam;
            listActivePawn = GetMyPawnInSameLine(pawn);

            if (listActivePawn == null || listActivePawn.Count <= 0)
            {
                ReqNoAction();
                return;
            }

            for (int i = 0; i < listActivePawn.Count; i++)
            {
                listActivePawn[i].ShowEffTarget();
            }

            MonoSingleton<Board>.Instance.ShowSelectPawnNode(listActivePawn, true, MyColor, SPR_DEPTH_SELECT_PAWN - 1);

            MonoSingleton<BasePlayScene>.Instance.ActiveBgDark(true);
            SetPawnDepthAndState(listActivePawn, SPR_DEPTH_SELECT_PAWN, Pawn.eState.WaitForSelect);
            uiPlay.SetMsg(NJGLocalization.Get("play_select_my_team_pawn"));
        }

        /// <summary>
        /// Unlike PrepareInstallMine, this ignores whether ShowInstallNode found any node.
        /// </summary>
        public void PrepareInstallNode(Pawn pawn)
        {
            SetState(eState.SelectInstallNode);
            MonoSingleton<Board>.Instance.ShowInstallNode(MyColor);
            UsingSkillPawn = pawn;
            uiPlay.SetMsg(NJGLocalization.Get("play_select_install_node"));
        }

        public void PrepareSkillMoveBack3(Pawn pawn, string msg)
        {
            SetState(eState.SelectPawn);
            UsingSkillPawn = pawn;

            if (listActivePawn != null)
            {
                SetPawnDepthAndState(listActivePawn, SPR_DEPTH_DEFAULT, Pawn.eState.None);
            }

            selectPawnState = eSelectPawnState.Opponent;

            bool checkStealth = true;

            listActivePawn = FindActivePawns(checkStealth);
            if (listActivePawn == null || listActivePawn.Count <= 0)
            {
                return;
            }

            // 라운드 시작 칸 일 경우
            for (int i = 0; i < listActivePawn.Count; i++)
            {
                // Pawns on node id 0 or 1 are removed: ids [0, 4, 1, 7] leave 4 and 7.
                if (listActivePawn[i].GetCurNodeId() <= 1)
                {
                    listActivePawn.RemoveAt(i);
                    i--;
                }
            }

            for (int i = 0; i < listActivePawn.Count; i++)
            {
                listActivePawn[i].ShowEffTarget();
            }

            MonoSingleton<Board>.Instance.ShowSelectPawnNode(listActivePawn, true, MyColor, SPR_DEPTH_SELECT_PAWN - 1);

            MonoSingleton<BasePlayScene>.Instance.ActiveBgDark(true);
            SetPawnDepthAndState(listActivePawn, SPR_DEPTH_SELECT_PAWN, Pawn.eState.WaitForSelect);
            uiPlay.SetMsg(NJGLocalization.Get(msg));
        }

        /// <summary>
        /// Only the Evade slot shows a popup, worded from chance card 19; other slots only store
        /// the index.
        /// </summary>
        public void AskUseKeepBuf(int bufSlot, int askUseBufIndex)
        {
            AskUseBufIndex = askUseBufIndex;

            if (bufSlot == (int)eKeepCard.Evade)
            {
                UIShowDefenceCardPopup((int)eKeepCard.Evade, 19);
            }
        }

        public void HidePlayerArrow()
        {
            MonoSingleton<BasePlayScene>.Instance.ActiveBgDark(false);

            List<Player> listPlayer = MonoSingleton<BasePlayScene>.Instance.GetAllPlayers();
            for (int i = 0; i < listPlayer.Count; i++)
            {
                listPlayer[i].UIShowPlayerArrow(this, false, false);
            }
        }

        /// <summary>
        /// Showing the arrow puts this player into SelectPlayer.
        /// </summary>
        public void UIShowPlayerArrow(Player player, bool show, bool isSkill)
        {
            if (show == true)
            {
                SetState(eState.SelectPlayer);
            }
            
            uiPlayerInfo.ShowPlayerArrow(player, show, isSkill);
        }

        #region ACTIVE PAWN LIST

        private List<Pawn> GetActiveMyPawn()
        {
            return listPawn.FindAll(x =>
            {
                var trueForNonActive = true;
                return x.IsNoMovement(nonActive:trueForNonActive) == false;
            });
        }

        /// <summary>
        /// Invincibility is judged against the asking team's index.
        /// </summary>
        private List<Pawn> GetPawnsOnNode(bool checkStealth, int teamIndex)
        {
            if (checkStealth == true)
            {
                return listPawn.FindAll(x => (x.IsOnNode() == true) && (x.IsInvincible(teamIndex:teamIndex) == false) && (x.Stealth == false));
            }

            return listPawn.FindAll(x => (x.IsOnNode() == true) && (x.IsInvincible(teamIndex:teamIndex) == false));
        }

        private List<Pawn> GetCombinePawns()
        {
            return listPawn.FindAll(x => (x.IsOnNode() == true) && (x.CombineState == Pawn.eCombineState.Parent) && (x.IsInvincible() == false) && (x.Stealth == false));
        }

        private List<Pawn> GetStealthPawnsOnNode()
        {
            return listPawn.FindAll(x =>
            {
                bool stealthCheck = true;
                return x.IsOnNode() == true && x.Stealth == stealthCheck;
            });
        }

        /// <summary>
        /// Returns null while selectPawnState is None. With All, own and teammate pawns are never
        /// filtered by stealth, opponents use checkStealth, and mine removes every pawn in its
        /// carriage.
        /// </summary>
        public List<Pawn> FindActivePawns(bool checkStealth, Pawn mine = null)
        {
            if (selectPawnState == eSelectPawnState.None)
                return null;

            List<Pawn> listActivePawn = new List<Pawn>();
            
            if (selectPawnState == eSelectPawnState.MyPawn)
            {
                listActivePawn.AddRange(GetPawnsOnNode(checkStealth, TeamIndex));
            }
            else if (selectPawnState == eSelectPawnState.MyTeam)
            {
                listActivePawn.AddRange(GetPawnsOnNode(checkStealth, TeamIndex));
                Player myTeamPlayer = MonoSingleton<BasePlayScene>.Instance.GetMyTeamPlayer(TeamIndex, Slot);
                if (myTeamPlayer != null)
                {
                    listActivePawn.AddRange(myTeamPlayer.GetPawnsOnNode(checkStealth, TeamIndex));
                }
            }
            else if (selectPawnState == eSelectPawnState.Opponent)
            {
                List<Player> listOpponentPlayer = MonoSingleton<BasePlayScene>.Instance.GetOpponentPlayers(TeamIndex);
                if (listOpponentPlayer != null && listOpponentPlayer.Count > 0)
                {
                    for (int i = 0; i < listOpponentPlayer.Count; i++)
                    {
                        listActivePawn.AddRange(listOpponentPlayer[i].GetPawnsOnNode(checkStealth, TeamIndex));
                    }
                }
            }
            else if (selectPawnState == eSelectPawnState.All)
            {
                List<Player> listOpponentPlayer = MonoSingleton<BasePlayScene>.Instance.GetAllPlayers();
                if (listOpponentPlayer != null && listOpponentPlayer.Count > 0)
                {
                    listActivePawn.AddRange(GetPawnsOnNode(false, TeamIndex));
                    Player myTeamPlayer = MonoSingleton<BasePlayScene>.Instance.GetMyTeamPlayer(TeamIndex, Slot);
                    if (myTeamPlayer != null)
                    {
                        listActivePawn.AddRange(myTeamPlayer.GetPawnsOnNode(false, TeamIndex));
                    }
                    List<Player> listMyTeamOpponentPlayer = MonoSingleton<BasePlayScene>.Instance.GetOpponentPlayers(TeamIndex);
                    if (listMyTeamOpponentPlayer != null && listMyTeamOpponentPlayer.Count > 0)
                    {
                        for (int i = 0; i < listMyTeamOpponentPlayer.Count; i++)
                        {
                            listActivePawn.AddRange(listMyTeamOpponentPlayer[i].GetPawnsOnNode(checkStealth, TeamIndex));
                        }
                    }

                    if (mine != null)
                    {
                        HashSet<Pawn>.Enumerator pawnIterator = mine.MyCarriage.GetPawnIterator();
                        while (pawnIterator.MoveNext())
                        {
                            listActivePawn.Remove(pawnIterator.Current);
                        }
                    }
                }
            }

            return listActivePawn;
        }

        /// <summary>
        /// Stealth rules are fixed: own and teammate pawns are not filtered, opponents are. All
        /// filters each player by team, and mine removes only that one pawn.
        /// </summary>
        public List<Pawn> FindActivePawns(eSelectPawnState selectPawnState, Pawn mine = null)
        {
            List<Pawn> listActivePawn = new List<Pawn>();

            if (selectPawnState == eSelectPawnState.MyPawn)
            {
                listActivePawn.AddRange(GetPawnsOnNode(false, TeamIndex));
            }
            else if (selectPawnState == eSelectPawnState.MyTeam)
            {
                listActivePawn.AddRange(GetPawnsOnNode(false, TeamIndex));
                Player myTeamPlayer = MonoSingleton<BasePlayScene>.Instance.GetMyTeamPlayer(TeamIndex, Slot);
                if (myTeamPlayer != null)
                {
                    listActivePawn.AddRange(myTeamPlayer.GetPawnsOnNode(false, TeamIndex));
                }
            }
            else if (selectPawnState == eSelectPawnState.Opponent)
            {
                List<Player> listOpponentPlayer = MonoSingleton<BasePlayScene>.Instance.GetOpponentPlayers(TeamIndex);
                if (listOpponentPlayer != null && listOpponentPlayer.Count > 0)
                {
                    for (int i = 0; i < listOpponentPlayer.Count; i++)
                    {
                        listActivePawn.AddRange(listOpponentPlayer[i].GetPawnsOnNode(true, TeamIndex));
                    }
                }
            }
            else if (selectPawnState == eSelectPawnState.All)
            {
                List<Player> listOpponentPlayer = MonoSingleton<BasePlayScene>.Instance.GetAllPlayers();
                if (listOpponentPlayer != null && listOpponentPlayer.Count > 0)
                {
                    for (int i = 0; i < listOpponentPlayer.Count; i++)
                    {
                        bool checkStealth = true;
                        if (listOpponentPlayer[i].TeamIndex == TeamIndex)
                        {
                            checkStealth = false;
                        }

                        listActivePawn.AddRange(listOpponentPlayer[i].GetPawnsOnNode(checkStealth, TeamIndex));
                    }

                    if (mine != null)
                    {
                        listActivePawn.Remove(mine);
                    }
                }
            }

            return listActivePawn;
        }
        
        /// <summary>
        /// Collects by scope only; no buff test is made here, and All takes only this player's
        /// pawns.
        /// </summary>
        public List<Pawn> FindHasBuffActivePawns(eSelectPawnState selectPawnState, bool checkStealth, Pawn mine = null)
        {
            List<Pawn> listActivePawn = new List<Pawn>();
            
            if (selectPawnState == eSelectPawnState.MyPawn)
            {
                listActivePawn.AddRange(GetPawnsOnNode(checkStealth, TeamIndex));
            }
            else if (selectPawnState == eSelectPawnState.MyTeam)
            {
                listActivePawn.AddRange(GetPawnsOnNode(checkStealth, TeamIndex));
                Player myTeamPlayer = MonoSingleton<BasePlayScene>.Instance.GetMyTeamPlayer(TeamIndex, Slot);
                if (myTeamPlayer != null)
                {
                    listActivePawn.AddRange(myTeamPlayer.GetPawnsOnNode(checkStealth, TeamIndex));
                }
            }
            else if (selectPawnState == eSelectPawnState.Opponent)
            {
                List<Player> listOpponentPlayer = MonoSingleton<BasePlayScene>.Instance.GetOpponentPlayers(TeamIndex);
                if (listOpponentPlayer != null && listOpponentPlayer.Count > 0)
                {
                    for (int i = 0; i < listOpponentPlayer.Count; i++)
                    {
                        listActivePawn.AddRange(listOpponentPlayer[i].GetPawnsOnNode(checkStealth, TeamIndex));
                    }
                }
            }
            else if (selectPawnState == eSelectPawnState.All)
            {
                List<Player> listOpponentPlayer = MonoSingleton<BasePlayScene>.Instance.GetAllPlayers();
                if (listOpponentPlayer != null && listOpponentPlayer.Count > 0)
                {
                    listActivePawn.AddRange(GetPawnsOnNode(checkStealth, TeamIndex));
                }
            }
            
            return listActivePawn;
        }
        
        /// <summary>
        /// Collects stealthed pawns on a node within the scope; None returns an empty list.
        /// </summary>
        public List<Pawn> FindStealthPawn(eSelectPawnState selectPawnState)
        {
            List<Pawn> listActivePawn = new List<Pawn>();
            
            if (selectPawnState == eSelectPawnState.MyPawn)
            {
                listActivePawn.AddRange(GetStealthPawnsOnNode());
            }
            else if (selectPawnState == eSelectPawnState.MyTeam)
            {
                listActivePawn.AddRange(GetStealthPawnsOnNode());
                Player myTeamPlayer = MonoSingleton<BasePlayScene>.Instance.GetMyTeamPlayer(TeamIndex, Slot);
                if (myTeamPlayer != null)
                {
                    listActivePawn.AddRange(myTeamPlayer.GetStealthPawnsOnNode());
                }
            }
            else if (selectPawnState == eSelectPawnState.Opponent)
            {
                List<Player> listOpponentPlayer = MonoSingleton<BasePlayScene>.Instance.GetOpponentPlayers(TeamIndex);
                if (listOpponentPlayer != null && listOpponentPlayer.Count > 0)
                {
                    for (int i = 0; i < listOpponentPlayer.Count; i++)
                    {
                        listActivePawn.AddRange(listOpponentPlayer[i].GetStealthPawnsOnNode());
                    }
                }
            }
            else if (selectPawnState == eSelectPawnState.All)
            {
                List<Player> listOpponentPlayer = MonoSingleton<BasePlayScene>.Instance.GetAllPlayers();
                if (listOpponentPlayer != null && listOpponentPlayer.Count > 0)
                {
                    for (int i = 0; i < listOpponentPlayer.Count; i++)
                    {
                        listActivePawn.AddRange(listOpponentPlayer[i].GetStealthPawnsOnNode());
                    }
                }
            }

            return listActivePawn;
        }
        
        /// <summary>
        /// Returns null for None, otherwise non-stealthed, non-invincible combined parents on a
        /// node within the scope.
        /// </summary>
        public List<Pawn> FindCombinePawns(eSelectPawnState selectPawnState)
        {
            if (selectPawnState == eSelectPawnState.None)
                return null;

            List<Pawn> listActivePawn = new List<Pawn>();

            if (selectPawnState == eSelectPawnState.MyPawn)
            {
                listActivePawn.AddRange(GetCombinePawns());
            }
            else if (selectPawnState == eSelectPawnState.MyTeam)
            {
                listActivePawn.AddRange(GetCombinePawns());
                Player myTeamPlayer = MonoSingleton<BasePlayScene>.Instance.GetMyTeamPlayer(TeamIndex, Slot);
                if (myTeamPlayer != null)
                {
                    listActivePawn.AddRange(myTeamPlayer.GetCombinePawns());
                }
            }
            else if (selectPawnState == eSelectPawnState.Opponent)
            {
                List<Player> listOpponentPlayer = MonoSingleton<BasePlayScene>.Instance.GetOpponentPlayers(TeamIndex);
                if (listOpponentPlayer != null && listOpponentPlayer.Count > 0)
                {
                    for (int i = 0; i < listOpponentPlayer.Count; i++)
                    {
                        listActivePawn.AddRange(listOpponentPlayer[i].GetCombinePawns());
                    }
                }
            }
            else if (selectPawnState == eSelectPawnState.All)
            {
                List<Player> listOpponentPlayer = MonoSingleton<BasePlayScene>.Instance.GetAllPlayers();
                if (listOpponentPlayer != null && listOpponentPlayer.Count > 0)
                {
                    for (int i = 0; i < listOpponentPlayer.Count; i++)
                    {
                        listActivePawn.AddRange(listOpponentPlayer[i].GetCombinePawns());
                    }
                }
            }

            return listActivePawn;
        }
        #endregion

        /// <summary>
        /// Depth is set through each pawn's owner, found by slot, because SetPawnDepth indexes its
        /// own player's list.
        /// </summary>
        public void SetPawnDepthAndState(List<Pawn> listActivePawn, int depth, Pawn.eState state)
        {
            for (int i = 0; i < listActivePawn.Count; ++i)
            {
                Pawn pawn = listActivePawn[i];
                if (pawn == null)
                    continue;

                Player player = MonoSingleton<BasePlayScene>.Instance.GetPlayerBySlot(pawn.Owner.Slot);
                if (player == null)
                    continue;

                player.SetPawnDepth(pawn.Index, depth, state);
            }
        }

        /// <summary>
        /// An empty pawn list gives true.
        /// </summary>
        private bool IsAllPawnNoMovement()
        {
            bool isAllPawnNoMovement = true;
            for (int i = 0; i < Constants.MAX_PAWN_COUNT; i++)
            {
                if (i >= listPawn.Count)
                    continue;

                if (listPawn[i].IsNoMovement(nonActive: false) == false)
                {
                    isAllPawnNoMovement = false;
                    break;
                }
            }

            return isAllPawnNoMovement;
        }

        /// <summary>
        /// An empty pawn list gives true.
        /// </summary>
        private bool IsAllPawnWaiting()
        {
            bool isWaitingPawnAll = true;
            for (int i = 0; i < Constants.MAX_PAWN_COUNT; i++)
            {
                if (i >= listPawn.Count)
                    continue;

                if (listPawn[i].IsOnBoard() == true)
                {
                    isWaitingPawnAll = false;
                    break;
                }
            }
            
            return isWaitingPawnAll;
        }

        public void ShowUISelectPawn()
        {
            uiPlayerInfo.ShowSelectPawn();
        }

        /// <summary>
        /// A child uses its carriage main pawn's position; the effect is raised 0.2 units.
        /// </summary>
        public void ShowEffSelect()
        {
            StopEffSelect();
            
            Vector3 effPos = CurrentPawn.transform.localPosition;
            
            if (CurrentPawn.CombineState == Pawn.eCombineState.Child)
            {
                effPos = CurrentPawn.MyCarriage.MainPawn.GetPos();
            }
            
            effSelect = MonoSingleton<EffectMgr>.Instance.Play("PawnSelect", effPos + new Vector3(0.0f, 0.2f, 0.0f), false, false);
        }

        public void StopEffSelect()
        {
            if (effSelect != null)
            {
                MonoSingleton<EffectMgr>.Instance.Stop(effSelect);
                effSelect = null;
            }
        }

        // 이동할 말의 선택지를 보여준다.
        public void ShowMovableNode(bool unlock)
        {
            // A pawn that has not left its start, or no pawn, is replaced by the next movable one;
            // with none the state goes to None.
            if (CurrentPawn == null || CurrentPawn.IsPrevNodeNull() == true)
            {
                if (SelectNextPawn() == false)
                {
                    SetState(eState.None);
                    return;
                }
            }

            // A finished pawn offers nothing; for other players the server is still unlocked when
            // unlock is true.
            if (CurrentPawn.State == Pawn.eState.Complete)
            {
                if (IsMine == false)
                {
                    if (unlock == true)
                    {
                        MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
                    }
                }
                return;
            }

            SetState(eState.SelectMovableNode);

            ResetMovableNode();

            HideDices();

            // 중심방향 정해진 경우 해당 방향으로 길만 나오도록
            if (CurrentPawn.IsChooseCenterNodeNull() == false)
            {
                MonoSingleton<Board>.Instance.SetCenterPath(CurrentPawn.GetChooseCenterNode());
            }

            Node node1 = null;
            Node node2 = null;
            Node fastMovableNode1 = null;
            Node fastMovableNode2 = null;
            // The first dice can give two destinations where the path forks; both are drawn in
            // blue.
            MonoSingleton<Board>.Instance.FindNode(dices[0].Value, CurrentPawn.GetPrevNode(), CurrentPawn.GetCurNode(), out node1, out node2);

            if (node1 != null && ShowOnlyNode2 == false)
            {
                fastMovableNode1 = node1;
                SetMovableNode(node1, dices[0].Value, MonoSingleton<Board>.Instance.GetNode1Path(), node1.GetTargetPawn(CurrentPawn), node1.GetMyTeamPawn(CurrentPawn), new Color(0.24f, 0.6f, 1.0f));
            }
            
            if (node2 != null)
            {
                fastMovableNode2 = node2;
                SetMovableNode(node2, dices[0].Value, MonoSingleton<Board>.Instance.GetNode2Path(), node2.GetTargetPawn(CurrentPawn), node2.GetMyTeamPawn(CurrentPawn), new Color(0.24f, 0.6f, 1.0f));
            }
            
            // The second dice is used only when it differs from the first and is not -2, and
            // destinations already offered by the first dice are not added again. Dice 3 and 3
            // give one set.
            if(dices[0].Value != dices[1].Value && dices[1].Value != -2) // 마지막 하나가 -1일때 예외처리
            {
                MonoSingleton<Board>.Instance.FindNode(dices[1].Value, CurrentPawn.GetPrevNode(), CurrentPawn.GetCurNode(), out node1, out node2);
                if (node1 != null && node1 != fastMovableNode1)
                {
                    SetMovableNode(node1, dices[1].Value, MonoSingleton<Board>.Instance.GetNode1Path(), node1.GetTargetPawn(CurrentPawn), node1.GetMyTeamPawn(CurrentPawn), new Color(0.98f, 0.72f, 0.24f));
                }
                if (node2 != null && node2 != fastMovableNode2)
                {
                    SetMovableNode(node2, dices[1].Value, MonoSingleton<Board>.Instance.GetNode2Path(), node2.GetTargetPawn(CurrentPawn), node2.GetMyTeamPawn(CurrentPawn), new Color(0.98f, 0.72f, 0.24f));
                }
            }
            
            // Sorted by length to the end, shortest first.
            listMovableNode.Sort(CompareLengthToEnd);

            
            // unlock matters only for other players, whose flow waits on the server; the local
            // player gets the select effect instead.
            if (IsMine == false && unlock != false)
            {
                MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
            }
            else if (IsMine == true && IsAuto == false)
            {
                if (CurrentPawn != null && CurrentPawn.IsOnBoard())
                {
                    ShowEffSelect();
                }
                else
                {
                    StopEffSelect();
                }
            }

            // The goal marker shows when any offered path passes the root after its starting node,
            // which is why j starts at 1.
            bool hasToShowGoal = false;
            List<MovableNode> listValidMovableNode = new List<MovableNode>();
            for (int i = 0; i < listMovableNode.Count; ++i)
            {
                if (listMovableNode[i].MyNode != null)
                {
                    if (hasToShowGoal == false)
                    {
                        for (int j = 1; j < listMovableNode[i].Path.Count; j++)
                        {
                            if (listMovableNode[i].Path[j].root == true)
                            {
                                hasToShowGoal = true;
                                break;
                            }
                        }
                    }
                    listValidMovableNode.Add(listMovableNode[i]);
                }
            }
            MonoSingleton<Board>.Instance.rootNode.ShowGoal(hasToShowGoal);

            if (listValidMovableNode.Count == 1)
            {
                listValidMovableNode[0].ShowNavi();
            }
            else
            {
                for (int i = 0; i < listValidMovableNode.Count; ++i)
                {
                    listValidMovableNode[i].ShowNavi();
                }
            }

            if ((MonoSingleton<GameMgr>.Instance.IsTutorial() == false) && (IsMine == true))
            {
                uiPlay.ShowSkillInfo(this, CurrentPawn, true);
            }
        }

        /// <summary>
        /// Fills the first free pool entry; with a full pool the node is not added. The message is
        /// attack and combine, attack only when a target is not stealthed, or combine.
        /// </summary>
        private void SetMovableNode(Node node, int diceValue, List<Node> listPath, List<Pawn> listTargetPawnOnNode, Pawn combinePawnOnNode, Color naviColor, bool noMsg = false)
        {
            for (int i = 0; i < listMovableNode.Count; i++)
            {
                MovableNode movableNode = listMovableNode[i];
                if (movableNode != null && movableNode.MyNode == null)
                {
                    MovableNode.eMsgType msgType = MovableNode.eMsgType.None;
                    if (noMsg == false)
                    {
                        if (listTargetPawnOnNode != null && listTargetPawnOnNode.Count > 0 && combinePawnOnNode != null)
                        {
                            msgType = MovableNode.eMsgType.AttackAndCombine;
                        }
                        else if (listTargetPawnOnNode != null && listTargetPawnOnNode.Count > 0)
                        {
                            bool attack = false;
                            for (int j = 0; j < listTargetPawnOnNode.Count; j++)
                            {
                                Pawn pawn = listTargetPawnOnNode[j];
                                if (pawn == null)
                                {
                                    continue;
                                }

                                if (pawn.Stealth == false)
                                {
                                    attack = true;
                                    break;
                                }
                            }
                            if (attack == true)
                            {
                                msgType = MovableNode.eMsgType.Attack;
                            }
                        }
                        else if (combinePawnOnNode != null)
                        {
                            msgType = MovableNode.eMsgType.Combine;
                        }
                    }

                    movableNode.SetNode(node, MyColor, diceValue, listPath, msgType, listTargetPawnOnNode, combinePawnOnNode, naviColor);
                    return;
                }
            }
        }

        public void SelectNode(MovableNode movableNode)
        {
            SetState(eState.None);
            SelectNode(movableNode.MyNode);
        }

        /// <summary>
        /// Sends the move with that entry's dice value and clears pawn transparency. A node outside
        /// the pool or no selected pawn does nothing.
        /// </summary>
        public void SelectNode(Node node)
        {
            MonoSingleton<LocalRePlay>.Instance.StampLog(LocalRePlay.Type.User, "Player_SelectNode", Helper.Concat(System.BitConverter.GetBytes(Slot), System.BitConverter.GetBytes(node.id)));
            
            MovableNode movableNode = GetMovableNode(node);
            if (CurrentPawn == null || movableNode == null || node == null)
            {
                return;
            }

            SetState(eState.None);
            uiPlay.ShowBtnMoveSelect(false);
            
            MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqMovePawn(CurrentPawn.Index, movableNode.DiceValue, node.id);
            MonoSingleton<BasePlayScene>.Instance.SetAllPawnTransparent(false, null);
        }

        /// <summary>
        /// Goes back to EndRoll and undoes the selection: card, arrows, destinations, shortcut,
        /// goal marker and select effect.
        /// </summary>
        public void ResetSelectPawn()
        {
            SetState(eState.EndRoll);
           
            if (CurrentPawn != null && CurrentPawn.IsOnBoard() == false)
            {
                uiPlayerInfo.MoveBackPawnCard(CurrentPawn.Index);
            }

            uiPlayerInfo.HideArrow();
            uiPlayerInfo.ShowArrow();

            ResetCurrentPawn();
            ResetMovableNode();

            HideEffShortcut();
            MonoSingleton<Board>.Instance.rootNode.ShowGoal(false);

            StopEffSelect();
            PlayEffsWaitingOnBoard();
        }

        public void ResetMovableNode()
        {
            for (int i = 0; i < listMovableNode.Count; i++)
            {
                listMovableNode[i].Reset();
            }
        }

        public void HideMovableNode()
        {
            for (int i = 0; i < listMovableNode.Count; i++)
            {
                listMovableNode[i].Hide();
            }
        }

        private bool CheckMovableNode(Node node)
        {
            for (int i = 0; i < listMovableNode.Count; i++)
            {
                MovableNode movableNode = listMovableNode[i];
                if (movableNode == null || movableNode.MyNode == null)
                    continue;

                if (movableNode.MyNode == node)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Plays the server-confirmed move. If nothing can move, the pawn is already at curNodeId
        /// or the id is negative, it unlocks and stops. Otherwise it switches to the moving pawn,
        /// waits for card and entry effects, finds the matching destination and starts the pawn;
        /// Update finishes the step when the pawn reaches EndMove.
        /// </summary>
        public IEnumerator StartMove(Carriage carriage)
        {
            Player pawnOwner = carriage.MainPlayer;
            int pawnIndex = carriage.OriginMainPawn.Index;
            int curNodeId = carriage.NodeId;

            if (IsMine == false)
            {
                uiPlayerInfo.HideStatus();
            }

            uiPlay.StopTimer();
            StopEffSelect();

            if (CurrentPawn == null)
            {
                CurrentPawn = carriage.OriginMainPawn;
            }

            // A different pawn is shown first and given half a second before moving.
            if (CurrentPawn.Index != pawnIndex)
            {
                // 이동할 Pawn과 다른 pawn View변경
                ChangePawn(CurrentPawn.Index, CurrentPawn.IsOnNode(), pawnOwner, pawnIndex);
                yield return new WaitForSeconds(0.5f);
            }

            uiPlay.HideChanceCard();
            uiPlayerInfo.HideDice();
            uiPlay.HideSkillInfo();
            
            succeededAttackPawn = null;
            m_usedItemCardType = eItemCardType.None;
            
            for (int i = 0; i < listPawn.Count; ++i)
            {
                if (i >= listPawn.Count)
                    continue;
                
                listPawn[i].StopEffWaitingOnBoard();
            }

            if (IsAllPawnNoMovement() == true || CurrentPawn.GetCurNodeId() == curNodeId || curNodeId < 0)
            {
                MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
                yield return null;
                yield break;
            }
                
            if (CurrentPawn.IsNoMovement(nonActive:false) == true)
            {
                yield return null;
            }

            if (IsMine == false && movePawnCard == true && (MonoSingleton<GameMgr>.Instance.IsTutorial() == false))
            {
                yield return new WaitForSeconds(Constants.MOVE_PAWN_CARD_DURATION);
            }

            // A pawn entering from its start plays StartPawn with Index + 1, so Index 0 plays
            // "StartPawn1". The pawn appears at a quarter of the effect's duration and the move
            // starts after another quarter.
            if (CurrentPawn.IsPrevNodeNull() || CurrentPawn.GetCurNodeId() == 0)
            {
                string effName = string.Format("StartPawn{0}", Index + 1);
                ParticleSystem ps = MonoSingleton<EffectMgr>.Instance.Play(effName, CurrentPawn.GetPos());
                uiPlayerInfo.ShowUIPawn(CurrentPawn.Index, false);
                yield return new WaitForSeconds(ps.main.duration * 0.25f);

                if (CurrentPawn.IsActive() == false)
                {
                    CurrentPawn.Active(true);
                }
                yield return new WaitForSeconds(ps.main.duration * 0.25f);
            }
            else
            {
                if (CurrentPawn.IsActive() == false)
                {
                    CurrentPawn.Active(true);
                }

                uiPlayerInfo.ShowUIPawn(CurrentPawn.Index, false);
            }

            movePawnCard = false;
            UpdateSkillInfo();

            Pawn pawn = pawnOwner.GetPawn(CurrentPawn.Index);
            if (pawn == null)
                yield break;
            
            bool findMovableNode = false;
            MovableNode movableNode = null;
            for (int i = 0; i < listMovableNode.Count; i++)
            {
                movableNode = listMovableNode[i];
                if(movableNode != null && movableNode.MyNode != null && movableNode.MyNode.id == curNodeId )
                {
                    findMovableNode = true;

                    break;
                }
            }
            
            // 리플레이 등으로 인해 이동할 수 있는 길을 못 찾았을 시 처리
            if (findMovableNode == false)
            {
                // The pool is rebuilt toward the known target node with the dice number the
                // carriage carries.
                if (CurrentPawn.IsChooseCenterNodeNull() == false)
                {
                    MonoSingleton<Board>.Instance.SetCenterPath(CurrentPawn.GetChooseCenterNode());
                }

                Node node1 = null;
                Node node2 = null;
                Node targetNode = MonoSingleton<Board>.Instance.GetNodeById(curNodeId);
                
                MonoSingleton<Board>.Instance.FindNode(carriage.DiceNumber, targetNode, CurrentPawn.GetPrevNode(), CurrentPawn.GetCurNode(), out node1, out node2);
                if (node1 != null)
                {
                    SetMovableNode(node1, carriage.DiceNumber, MonoSingleton<Board>.Instance.GetNode1Path(), node1.GetTargetPawn(CurrentPawn), node1.GetMyTeamPawn(CurrentPawn), new Color(0.24f, 0.6f, 1.0f));
                }
                if (node2 != null)
                {
                    SetMovableNode(node2, carriage.DiceNumber, MonoSingleton<Board>.Instance.GetNode2Path(), node2.GetTargetPawn(CurrentPawn), node2.GetMyTeamPawn(CurrentPawn), new Color(0.98f, 0.72f, 0.24f));
                }
                
                for (int i = 0; i < listMovableNode.Count; i++)
                {
                    movableNode = listMovableNode[i];
                    if(movableNode != null && movableNode.MyNode != null && movableNode.MyNode.id == curNodeId)
                    {
                        findMovableNode = true;

                        break;
                    }
                }
            }

            // Still not found: unlock and stop so the server flow continues.
            if (findMovableNode == false)
            {
                MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
                yield break;
            }

            combinePawnOnNode = movableNode.CombinePawnOnNode;

            HideMovableNode();

            if (CurrentPawn.IsOnBoard() == false)
            {
                CurrentPawn.Active(true);
            }

            if (IsMine == true)
            {
                if (pawn.MyCarriage != null)
                {
                    MonoSingleton<CameraController>.Instance.FollowPawn(pawn.MyCarriage.OriginMainPawn);
                }
                else
                {
                    MonoSingleton<CameraController>.Instance.FollowPawn(pawn);
                }

                yield return new WaitForSeconds(0.25f);
            }

            if (IsMine == true)
            {
                HideEffShortcut();
            }

            pawn.StartMove(movableNode, curNodeId);
            uiPlayerInfo.HideArrow();
        }
    
        /// <summary>
        /// Marks every pawn in the carriage complete, plays the goal sound and applies any kept
        /// score. skipAni returns 0; otherwise the win animation length is returned for the caller
        /// to wait on, and the card coroutines and goal sound are timed to it.
        /// </summary>
        public float CompletePawn(Carriage carriage, bool skipAni = false)
        {
            HashSet<Pawn>.Enumerator pawnIterator = carriage.GetPawnIterator();
            while (pawnIterator.MoveNext())
            {
                uiPlayerInfo.CompletePawn(pawnIterator.Current.Index);
                pawnIterator.Current.SetState(Pawn.eState.Complete);
            }

            if (IsMine)
            {
                MonoSingleton<SoundManager>.Instance.PlayOnce("sc_my_goal", 1.0f);
            }
            else
            {
                MonoSingleton<SoundManager>.Instance.PlayOnce("sc_enemy_goal", 1.0f);
            }

            AddScore(carriage.OriginMainPawn);

            if (skipAni)
            {
                return 0.0f;
            }

            float winTime = carriage.OriginMainPawn.Win();

            // Invoke finds the method by name, so renaming PlayCompletePawnCardSound stops this
            // sound.
            Invoke("PlayCompletePawnCardSound", winTime);

            pawnIterator = carriage.GetPawnIterator();
            while (pawnIterator.MoveNext())
            {
                StartCoroutine(pawnIterator.Current.CompletePawnCard(winTime));
            }

            return winTime;
        }

        void PlayCompletePawnCardSound()
        {
            MonoSingleton<SoundManager>.Instance.PlayOnce("sc_goal_die", 1.0f);
        }
        
        /// <summary>
        /// Returns early when the target's node or origin main pawn is missing. Otherwise it
        /// records target and attacker and starts the attack animation; OnAttack runs later with
        /// these values.
        /// </summary>
        public void StartAttack(Carriage carriageAttacker, Carriage carriageTarget, bool bySkill)
        {
            Node node = MonoSingleton<Board>.Instance.GetNodeById(carriageTarget.NodeId);
            if (node == null)
                return;

            HideMovableNode();

            targetPawnOnNode = carriageTarget.OriginMainPawn;
            if (targetPawnOnNode == null)
                return;

            attackerPawn = carriageAttacker.OriginMainPawn;
            carriageAttacker.OriginMainPawn.Attack();
            attackBySkill = bySkill;
        }

        // 공격에 따른 이펙트가 끝난 후 서버에게 끝남을 알린다.
        public void OnAttack(Pawn attackingPawn)
        {
            // The wait is the hit animation length, never below 0.
            float length = 0.0f;
            float hitTime = targetPawnOnNode.Hit(null);
            if (hitTime > length)
                length = hitTime;

            AddScore(attackingPawn);
            StartCoroutine(EndOnAttack(attackingPawn, length, false, attackBySkill));
        }

        /// <summary>
        /// A 0.1-second margin is added after the hit before unlocking.
        /// </summary>
        public void StepOnMine(int pawnIndex)
        {
            Pawn pawn = GetPawn(pawnIndex);
            if (pawn == null)
                return;
            
            pawn.StepOnMine();
            float length = pawn.Hit(null);
            
            MonoSingleton<CameraController>.Instance.StopFollow();
            
            StartCoroutine(EndOnAttack(pawn, length + 0.1f, true, false));
        }

        /// <summary>
        /// The first non-skill attack of a roll adds a roll and waits for its banner, and an attack
        /// without a selected pawn takes the skill pawn as current. Non-mine, non-skill attacks set
        /// succeededAttackPawn so that pawn must move next. After the hit length the server is
        /// unlocked; a mine refreshes the skill UI of whoever has the turn.
        /// </summary>
        private IEnumerator EndOnAttack(Pawn attackingPawn, float length, bool stepOnMine, bool attackBySkill)
        {
            if ((stepOnMine == false) && (showOneMoreRollOnAttack == false) && (attackBySkill == false))
            {
                AddOneMoreRollCount();
                showOneMoreRollOnAttack = true;

                if (OneMoreRollCount > 0)
                {
                    float oneMoreRolllength = uiPlay.ShowOneMoreRoll(this, true, true);
                    yield return new WaitForSeconds(oneMoreRolllength);
                }

                if ((CurrentPawn == null) && (UsingSkillPawn != null))
                {
                    CurrentPawn = UsingSkillPawn;
                }
            }

            if ((stepOnMine == false) && (attackBySkill == false))
            {
                succeededAttackPawn = attackingPawn;
            }

            UpdateSkillInfo();

            targetPawnOnNode = null;
            yield return new WaitForSeconds(length);

            if (!MonoSingleton<GameMgr>.Instance.IsTutorial())
            {
                MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
            }
            else
            {
                MonoSingleton<BasePlayScene>.Instance.NextState();
            }

            if (stepOnMine)
            {
                List<Player> listPlayer = MonoSingleton<BasePlayScene>.Instance.GetAllPlayers();
                for (int i = 0; i < listPlayer.Count; i++)
                {
                    if (listPlayer[i].IsMyTurn == false)
                    {
                        continue;
                    }
                    
                    listPlayer[i].GetUIPlayerInfo().UpdateSkillInfo();
                }
            }
        }

        public void OnUnderAttack(int pawnIndex)
        {
            Pawn pawn = GetPawn(pawnIndex);
            if (pawn == null)
                return;

            pawn.OnHit();
        }

        /// <summary>
        /// Does nothing when no score is kept. KeepAddScore(30) followed by OnAttack adds 30 once;
        /// a later CompletePawn adds nothing unless a new score is kept.
        /// </summary>
        public void AddScore(Pawn pawn)
        {
            if (addScore <= 0)
                return;

            pawn.ShowUIScore(addScore);
            Score += addScore;

            uiPlayerInfo.UpdateScore(Score);
            MonoSingleton<BasePlayScene>.Instance.UpdateRanking();
            
            addScore = 0;
        }

        private void SetStealthPawnOnMyView(int pawnOwnerIndex, int pawnIndex)
        {
            Player player = MonoSingleton<BasePlayScene>.Instance.GetPlayerBySlot(pawnOwnerIndex);
            if (player == null)
                return;

            Pawn pawn = player.GetPawn(pawnIndex);
            if (pawn == null)
                return;

            pawn.SetStealth();
        }

        /// <summary>
        /// In auto mode the roll panel and message are hidden too.
        /// </summary>
        public void SetStealthPawn(int pawnIndex, int remainTurn)
        {
            Pawn pawn = GetPawn(pawnIndex);
            if (pawn == null)
                return;

            pawn.SetStealth(remainTurn);

            if (IsAuto == true)
            {
                uiPlay.uiRollTheDicePanel.HideAll();
                uiPlay.SetMsg(string.Empty);
            }
        }

        /// <summary>
        /// A remainTurn of 0 clears the curse.
        /// </summary>
        public void SetDiceCurse(int remainTurn)
        {
            DiceCurse = (remainTurn > 0);
            remainDiceCurseTurn = remainTurn;
            uiPlayerInfo.ShowDiceCurse(DiceCurse);
            HidePlayerArrow();
        }

        public void SetDiceSmall()
        {
            uiPlayerInfo.ShowDiceCurse(true);
            HidePlayerArrow();
        }

        public void UIHidePlayerArrow()
        {
            uiPlayerInfo.ShowPlayerArrow(null, false, false);
        }

        public void UIShowBigWin()
        {
            uiPlayerInfo.ShowBigWin();
        }

        /// <summary>
        /// slot must be below CARD_SLOT_CNT.
        /// </summary>
        public void UIShowKeepCard(int slot, bool show)
        {
            keepCard[slot] = show;
            uiPlayerInfo.ShowCard(slot, show);
        }
        
        /// <summary>
        /// An unknown card id shows no popup and leaves the slot unset. In auto mode the popup is
        /// confirmed at once.
        /// </summary>
        public void UIShowDefenceCardPopup(int keepCardSlot, int chanceCardId)
        {
            ChanceCardTable.Base.Param chanceCardData = MonoSingleton<GameMgr>.Instance.GameTableData.ChanceCardData.FindBase(chanceCardId);
            if (chanceCardData == null)
                return;
            
            currentKeepCardSlot = keepCardSlot;
            isShowUseBufPopup = true;
            
            string popupString = string.Format(NJGLocalization.Get("ui_play_isdefencecarduse"), NJGLocalization.Get(chanceCardData.Name));
            MonoSingleton<UIMgr>.Instance.ShowPopup(UIPopup.eType.CancelOK, UIPopup.eMsgType.Notice, popupString, DefenceOk, DefenceCancel);

            if (IsAuto == true)
            {
                MonoSingleton<UIMgr>.Instance.AutoOkPopup();
            }
        }

        public void DefenceOk()
        {
            MonoSingleton<LocalRePlay>.Instance.StampLog(LocalRePlay.Type.User, "Player_DefenceOk", System.BitConverter.GetBytes(Slot));
            // 캐릭터 무적이나 반격 사용 Y
            MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqUseKeepCard((sbyte)currentKeepCardSlot, AskUseBufIndex);
            currentKeepCardSlot = -1;
            isShowUseBufPopup = false;
        }

        /// <summary>
        /// The slot is set to -1 before the request, so the request carries -1 for a declined card.
        /// </summary>
        public void DefenceCancel()
        {
            MonoSingleton<LocalRePlay>.Instance.StampLog(LocalRePlay.Type.User, "Player_DefenceCancel", System.BitConverter.GetBytes(Slot));

            // 캐릭터 무적이나 반격 사용 N
            currentKeepCardSlot = -1;

            MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqUseKeepCard((sbyte)currentKeepCardSlot, AskUseBufIndex);
            isShowUseBufPopup = false;
        }

        public void PayMoney(long pay)
        {
            uiPlayerInfo.PayMoney(pay);
        }
        
        // 획득 코인 코루틴 실행없이 info에 표시
        public void TakeMoney(long coin)
        {
            uiPlayerInfo.TakeMoney(coin);
        }

        public void SetPawnPosition(int pawnIndex, int nodeId)
        {
            Pawn pawn = GetPawn(pawnIndex);
            if (pawn == null)
                return;

            pawn.SetPosition(nodeId);
            uiPlayerInfo.ShowUIPawn(pawnIndex, false);
        }

        public void UpdateSkillInfo(bool bSetup = false, bool removeMana = false, bool chargeByChanceCard = false)
        {
            uiPlayerInfo.UpdatePlayerInfo(bSetup, removeMana, chargeByChanceCard);
        }

        /// <summary>
        /// Mana 9 with a cap of 11 plus 5 gives 11; minus 20 gives 0.
        /// </summary>
        public void AddMana(float mana, bool removeMana, bool chargeByChanceCard = false)
        {
            Mana = Mathf.Clamp(Mana + mana, 0, MaxMana);
            UpdateSkillInfo(false, removeMana, chargeByChanceCard);
        }

        /// <summary>
        /// Showing waits SHOW_MY_TURN_TIME while the my-turn UI is still active.
        /// </summary>
        public void ShowUIRollTheDice(bool show, float hideDelay = 0.5f)
        {
            UpdateSkillInfo();

            if (show == true)
            {
                if (uiPlay.IsActiveUIMyTurn())
                {
                    StartCoroutine(StartShowUIRollTheDice());
                }
                else
                {
                    ShowUIRollTheDice();
                }
            }
            else
            {
                uiPlay.HideUIRollTheDice(hideDelay);
            }
        }

        private IEnumerator StartShowUIRollTheDice()
        {
            yield return new WaitForSeconds(Constants.SHOW_MY_TURN_TIME);

            ShowUIRollTheDice();
        }

        /// <summary>
        /// The curse icon takes priority. Otherwise skill types 12 and 10 give their icon and clear
        /// UsingSkillPawn, so the icon is handed out once; anything else gives an empty string.
        /// </summary>
        public string GetDiceSkillIconName()
        {
            string iconName = string.Empty;

            if (remainDiceCurseTurn > 0)
            {
                SkillTable.Base.Param param = MonoSingleton<GameMgr>.Instance.GameTableData.SkillData.FindBase(x => x.SkillName == "name_skill_dicecurse");
                if (param == null)
                    return string.Empty;
                
                iconName = param.SkillIcon;
            }
            else
            {
                if (UsingSkillPawn != null && UsingSkillPawn.ParamSkill.SkillType == 12)
                {
                    iconName = UsingSkillPawn.ParamSkill.SkillIcon;
                    UsingSkillPawn = null;
                }
                else if (UsingSkillPawn != null && UsingSkillPawn.ParamSkill.SkillType == 10)
                {
                    iconName = UsingSkillPawn.ParamSkill.SkillIcon;
                    UsingSkillPawn = null;
                }
            }
            return iconName;
        }

        /// <summary>
        /// Manual play clears the selected pawn; auto keeps it for StartAutoRoll.
        /// </summary>
        private void ShowUIRollTheDice()
        {
            ResetDices();

            if (IsMine == true)
            {
                HideSkillInfo();
                MonoSingleton<CameraController>.Instance.ZoomOut();
            }

            if (IsAuto == false)
            {
                ResetCurrentPawn();
            }

            uiPlay.ShowUIRollTheDice(this, remainDiceCurseTurn, GetDiceSkillIconName());
        }
        
        public void ShowStatus(string status)
        {
            uiPlayerInfo.ShowStatus(name, status);
        }

        public void HideStatus()
        {
            uiPlayerInfo.HideStatus();
        }
        
        /// <summary>
        /// Marks the skill in use, hides the roll panel after 0.5 seconds and registers this player
        /// as the scene's skill user.
        /// </summary>
        public void UseSkill(int skillType, int useManaCost)
        {
            this.UsingSkill = true;
            this.UsedSkillType = skillType;
            ShowUIRollTheDice(false, 0.5f);

            UpdateSkillInfo();
            MonoSingleton<BasePlayScene>.Instance.UsingSkillPlayer = this;
            StopEffSelect();

            uiPlay.ResetGuide(true);
        }

        /// <summary>
        /// A skill ending in its own turn darkens every panel except the local player's. The pawn
        /// cleaned up is UsingSkillPawn, then the scene's, then the selected one. Auto targets and
        /// two coroutine handles are cleared so the next skill can start them; UsingSkillPawn
        /// stays.
        /// </summary>
        public void EndUseSkill(bool unlock = true)
        {
            if (this.UsingSkill == true && IsMyTurn == true)
            {
                List<Player> listPlayer = MonoSingleton<BasePlayScene>.Instance.GetAllPlayers();
                for (int i = 0; i < listPlayer.Count; i++)
                {
                    if (listPlayer[i].Slot == MonoSingleton<GameMgr>.Instance.MySlot)
                    {
                        listPlayer[i].GetUIPlayerInfo().ShowDark(false);
                    }
                    else
                    {
                        listPlayer[i].GetUIPlayerInfo().ShowDark(true);
                    }
                }
            }

            HideSkillInfo();
            UpdateSkillInfo();
            this.UsingSkill = false;
            this.UsedSkillType = 0;

            Pawn usingSkillPawn = null;
            if (UsingSkillPawn != null)
            {
                usingSkillPawn = UsingSkillPawn;
            }
            else if (MonoSingleton<BasePlayScene>.Instance.UsingSkillPawn != null)
            {
                usingSkillPawn = MonoSingleton<BasePlayScene>.Instance.UsingSkillPawn;
            }
            else if (CurrentPawn != null)
            {
                usingSkillPawn = CurrentPawn;
            }

            if (usingSkillPawn != null)
            {
                usingSkillPawn.ShowSkillObjs(false);
                if (usingSkillPawn.MyCarriage != null)
                {
                    usingSkillPawn.MyCarriage.RestoreMainPawn();
                }

                if (string.IsNullOrEmpty(usingSkillPawn.Param.SkillEndSound) == false)
                {
                    MonoSingleton<SoundManager>.Instance.PlayOnce(usingSkillPawn.Param.SkillEndSound, 1.0f);
                }
            }

            if (unlock == true)
            {
                MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
            }
            MonoSingleton<BasePlayScene>.Instance.UsingSkillPlayer = null;
            MonoSingleton<BasePlayScene>.Instance.TargetPlayer = null;
            
            AutoSkillTargetPawn = null;
            AutoSkillTargetNode = null;
            crSelectPlayer = null;
            crSelectWaitingPawn = null;

            uiPlay.ResetGuide(true);
        }

        public Vector3 GetUICoinPosition()
        {
            return uiPlayerInfo.GetUserIcon3DPos();
        }

        public Vector3 GetUIManaPosition()
        {
            return uiPlayerInfo.GetUIManaPosition();
        }
        
        public UIPlayerInfo GetUIPlayerInfo()
        {
            return uiPlayerInfo;
        }

        public void ShowSpeech(string msg)
        {
            uiPlayerInfo.ShowSpeech(msg);
        }

        /// <summary>
        /// Full reset through Init, then dice, destinations, depth, transparency, pawns and curse;
        /// the mana bar replays to the current Mana.
        /// </summary>
        public void ResetPlayer()
        {
            Init();
            ResetDices();
            ResetMovableNode();
            SetAllPawnDepth(SPR_DEPTH_DEFAULT);
            SetAllPawnTransparent(false, null);
            ResetAllPawn();
            SetDiceCurse(0);
            uiPlay.uiRollTheDicePanel.HideAll();
            uiPlayerInfo.uiPlayerMana.PlayModify(0,0,Mana);
        }

        public void ResetAllPawn()
        {
            for (int i = 0; i < Constants.MAX_PAWN_COUNT; i++)
            {
                if (i >= listPawn.Count)
                    continue;

                listPawn[i].ResetPawn();
            }
        }

        public void SetRanking(int ranking)
        {
            uiPlayerInfo.SetRanking(ranking);
        }

        /// <summary>
        /// Finished pawns keep their cooldown.
        /// </summary>
        public void ResetSkillCoolTime()
        {
            for (int i = 0; i < Constants.MAX_PAWN_COUNT; i++)
            {
                if (i >= listPawn.Count)
                    continue;

                if (listPawn[i].IsComplete() == true)
                {
                    continue;
                }

                listPawn[i].SetSkillCoolTime(0);
            }

            UpdateSkillInfo();
        }

        /// <summary>
        /// Toggles auto unless alwaysAuto forces it on. Turning it off restarts the timer for
        /// whatever is open: item card, roll (beginner time when set), chance card, or the action
        /// timer. Turning it on hides the move button and acts on the open ordering cards, roll
        /// panel or defence popup.
        /// </summary>
        public void SetAuto(bool alwaysAuto = false)
        {
            bool oldAuto = false;

            if (IsAuto)
            {
                oldAuto = true;
            }

            if (alwaysAuto == false)
            {
                IsAuto = !IsAuto;
            }
            else
            {
                IsAuto = true;
            }

            uiPlay.ShowAutoMsg(IsAuto);
            if (IsAuto == false)
            {
                if (oldAuto == true)
                {
                    if (uiPlay.IsItemCardOpen() == true)
                    {
                        uiPlay.StartTimer(this, Constants.CHANCE_CARD_TIME);
                    }
                    else if (uiPlay.IsActiveUIRollTheDice() == true)
                    {
                        if (MonoSingleton<GameMgr>.Instance.IsBeginner)
                        {
                            uiPlay.StartTimer(this, Constants.ROLL_THE_DICE_TIME_FOR_BEGINNER);
                        }
                        else
                        {
                            uiPlay.StartTimer(this, Constants.ROLL_THE_DICE_TIME);
                        }
                    }
                    else if (uiPlay.IsChanceCardOpen() == true)
                    {
                        uiPlay.StartTimer(this, Constants.CHANCE_CARD_TIME);
                    }
                    else
                    {
                        if (MonoSingleton<GameMgr>.Instance.IsBeginner == true)
                        {
                            uiPlay.StartTimer(this, Constants.ACTION_TIME_FOR_BEGINNER);
                        }
                        else
                        {
                            uiPlay.StartTimer(this, Constants.ACTION_TIME);
                        }
                    }
                }

                return;
            }

            uiPlay.ShowBtnMoveSelect(false);
            if (uiPlay.IsActiveOrderingCards() == true)
            {
                uiPlay.AutoOrderingCardSelect();
            }
            else if (uiPlay.IsActiveUIRollTheDice() == true)
            {
                AutoRollTheDice();
            }
            else if (isShowUseBufPopup == true)
            {
                MonoSingleton<UIMgr>.Instance.AutoOkPopup();
            }
        }

        public void AutoOff()
        {
            IsAuto = false;
            uiPlay.ShowAutoMsg(IsAuto);
        }

        /// <summary>
        /// Highlights usable skills, restores the carriage main pawn and starts StartAutoRoll once.
        /// </summary>
        public void AutoRollTheDice()
        {
            SkillHighlight();
            if (CurrentPawn != null && CurrentPawn.MyCarriage != null)
            {
                CurrentPawn.MyCarriage.RestoreMainPawn();
            }

            if (crAutoRoll == null)
            {
                crAutoRoll = StartCoroutine(StartAutoRoll());
            }
        }

        /// <summary>
        /// After AUTO_DELAY a skill in progress cancels the roll. The selection is resolved quietly
        /// to restore its carriage, then cleared. The first pawn with an active skill that passes
        /// its auto check becomes its carriage's main pawn and uses the skill; otherwise a random
        /// value from 0 to 5 goes to ReqDiceNumber.
        /// </summary>
        private IEnumerator StartAutoRoll()
        {
            yield return new WaitForSeconds(Constants.AUTO_DELAY);

            if (UsingSkill)
            {
                uiPlay.uiRollTheDicePanel.HideAll();
                crAutoRoll = null;

                yield break;
            }

            if (CurrentPawn == null)
            {
                if (SelectNextPawn(true) == true)
                {
                    if (CurrentPawn.MyCarriage != null)
                    {
                        CurrentPawn.MyCarriage.RestoreMainPawn();
                    }
                }

                ResetCurrentPawn();
            }
            else if (CurrentPawn.MyCarriage != null)
            {
                CurrentPawn.MyCarriage.RestoreMainPawn();
            }

            bool use = false;
            for (int i = 0; i < Constants.MAX_PAWN_COUNT; i++)
            {
                if (i >= listPawn.Count)
                    continue;

                if (listPawn[i].IsActivateSkill() && listPawn[i].CheckAutoSkill())
                {
                    if (listPawn[i].MyCarriage != null)
                    {
                        listPawn[i].MyCarriage.ChangeMainPawn(listPawn[i]);
                    }

                    use = true;
                    SetState(eState.None);
                    UseSkill(listPawn[i]);

                    break;
                }
            }

            if (use == false)
            {
                uiPlay.uiRollTheDicePanel.HideAll();
                uiPlay.SetMsg(string.Empty);

                int diceValue = UnityEngine.Random.Range(0, 6);
                MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqDiceNumber(diceValue);
            }

            if (crAutoRoll != null)
            {
                StopCoroutine(crAutoRoll);
                crAutoRoll = null;
            }
        }

        public Vector3 GetPawnGridPos(int index)
        {
            return uiPlayerInfo.GetPawnGridPos(index);
        }

        public void SetEnablePawnBtn(int index, bool enable)
        {
            uiPlayerInfo.SetEnablePawnBtn(index, enable);
        }

        public Vector3 GetSkillGridPos(int pawnIndex)
        {
            return uiPlayerInfo.GetSkillGridPos(pawnIndex);
        }

        public void SetEnableAllSkillBtn(bool enable)
        {
            uiPlayerInfo.SetEnableAllSkillBtn(enable);
        }

        public void SetEnableSkillBtn(int pawnIndex)
        {
            uiPlayerInfo.SetEnableSkillBtn(pawnIndex);
        }
        
        public void SetAutoClearMsg(string msg, float clearTime)
        {
            uiPlay.SetMsg(msg, clearTime);
        }

        public bool IsActivateSkill()
        {
            for (int i = 0; i < listPawn.Count; i++)
            {
                if (i >= listPawn.Count)
                    continue;
                
                if (listPawn[i].IsActivateSkill())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// UI pawns are read by pawn index.
        /// </summary>
        public bool IsActivateSkillBtn()
        {
            for (int i = 0; i < listPawn.Count; i++)
            {
                if (uiPlayerInfo.lUIPawn[i].uiSkill.IsActiveSkillBtn())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns -1 when no skill is active.
        /// </summary>
        public int GetActiveSkillPawnIndex()
        {
            for (int i = 0; i < listPawn.Count; i++)
            {
                if (i >= listPawn.Count)
                    continue;

                if (listPawn[i].IsActivateSkill())
                {
                    return i;
                }
            }
            
            return -1;
        }

        public int GetPawnOnBoardCount()
        {
            int pawnCount = 0;
            for (int i = 0; i < listPawn.Count; i++)
            {
                if (i >= listPawn.Count)
                    continue;
                
                if (listPawn[i].IsOnBoard() == true)
                {
                    pawnCount++;
                }
            }

            return pawnCount;
        }

        public int GetActivateSkillCount()
        {
            int skillCount = 0;
            for (int i = 0; i < listPawn.Count; i++)
            {
                if (i >= listPawn.Count)
                    continue;

                if (listPawn[i].IsActivateSkill())
                {
                    skillCount++;
                }
            }

            return skillCount;
        }

        /// <summary>
        /// A child with an active skill becomes its carriage's main pawn before it is returned.
        /// </summary>
        public Pawn GetActiveSkillFirstPawn()
        {
            for (int i = 0; i < listPawn.Count; i++)
            {
                if (i >= listPawn.Count)
                    continue;
                
                if (listPawn[i].IsActivateSkill())
                {
                    if (listPawn[i].CombineState == Pawn.eCombineState.Child)
                    {
                        listPawn[i].MyCarriage.ChangeMainPawn(listPawn[i]);
                    }
                    return listPawn[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Scans listPawn.Count positions from firstPawnIndex + 1 with wrap. A child is made main
        /// and the main pawn returned; any other pawn restores its carriage and is returned. With
        /// no match and four pawns, first 1 ends at index 2 (falls to the checks below), while
        /// first 3 ends at 4 and returns listPawn[3].
        /// </summary>
        public Pawn GetNextSkillFirstPawn(int firstPawnIndex)
        {
            int curPawnIndex = firstPawnIndex + 1;
            for (int i = 0; i < listPawn.Count; ++i)
            {
                if (curPawnIndex >= listPawn.Count)
                {
                    curPawnIndex = 0;
                }

                if (listPawn[curPawnIndex].IsActivateSkill())
                {
                    if (listPawn[curPawnIndex].CombineState == Pawn.eCombineState.Child)
                    {
                        listPawn[curPawnIndex].MyCarriage.ChangeMainPawn(listPawn[curPawnIndex]);
                        return listPawn[curPawnIndex].MyCarriage.MainPawn;
                    }
                    else
                    {
                        listPawn[curPawnIndex].MyCarriage.RestoreMainPawn();

                        return listPawn[curPawnIndex];
                    }
                }

                curPawnIndex++;
            }

            if (curPawnIndex < 0 || curPawnIndex >= listPawn.Count)
            {
                return listPawn[firstPawnIndex];
            }
            else
            {
                if (listPawn[curPawnIndex].CombineState == Pawn.eCombineState.Child)
                {
                    listPawn[curPawnIndex].MyCarriage.ChangeMainPawn(listPawn[curPawnIndex]);
                    return listPawn[curPawnIndex].MyCarriage.MainPawn;
                }
                else
                {
                    listPawn[curPawnIndex].MyCarriage.RestoreMainPawn();

                    return listPawn[firstPawnIndex];
                }
            }
        }

        /// <summary>
        /// Local player only: every pawn's skill button and effect are set to match whether its
        /// skill is active.
        /// </summary>
        public void SkillHighlight()
        {
            if (IsMine == false)
                return;

            AllSkillHighlightOff();

            for (int i = 0; i < listPawn.Count; i++)
            {
                if (i >= listPawn.Count)
                    continue;

                if (listPawn[i].IsActivateSkill())
                {
                    uiPlayerInfo.lUIPawn[i].uiSkill.Highlight(true);
                    listPawn[i].ShowEffActiveSkill();
                }
                else
                {
                    uiPlayerInfo.lUIPawn[i].uiSkill.Highlight(false);
                    listPawn[i].HideEffActiveSkill();
                }
            }
        }

        /// <summary>
        /// Also highlights the mana bar with that pawn's skill cost and, when on, shows its skill
        /// info.
        /// </summary>
        public void SkillHighlight(int pawnIndex, bool on)
        {
            if (IsMine == false)
                return;

            AllSkillHighlightOff();

            for (int i = 0; i < listPawn.Count; i++)
            {
                if (i >= listPawn.Count)
                    continue;

                if (listPawn[i].IsActivateSkill())
                {
                    uiPlayerInfo.lUIPawn[i].uiSkill.Highlight(true);
                }
                else
                {
                    uiPlayerInfo.lUIPawn[i].uiSkill.Highlight(false);
                }
            }

            StartCoroutine(uiPlayerInfo.uiPlayerMana.Highlight(on, (int)Mana, listPawn[pawnIndex].SkillMana));

            if (on == true)
            {
                uiPlay.ShowSkillInfo(this, listPawn[pawnIndex], true);
            }
        }

        public void ShowSkillInfo(int pawnIndex)
        {
            uiPlay.ShowSkillInfo(this, listPawn[pawnIndex], true);
        }

        /// <summary>
        /// Passes -1 as the cost so no cost is highlighted.
        /// </summary>
        public void AllSkillHighlightOff() //하이라이트 끄기
        {
            if (IsMine == false)
                return;

            for (int i = 0; i < listPawn.Count; i++)
            {
                if (i >= listPawn.Count)
                    continue;
                
                uiPlayerInfo.lUIPawn[i].uiSkill.Highlight(false);
                listPawn[i].HideEffActiveSkill();
            }

            StartCoroutine(uiPlayerInfo.uiPlayerMana.Highlight(false, (int)Mana, -1));
            uiPlayerInfo.UpdatePlayerInfo();
        }

        public void HideSkillInfo()
        {
            uiPlay.HideSkillInfo();
        }

        /// <summary>
        /// A combined pawn can use its skill only as its carriage's main pawn.
        /// </summary>
        public void UseSkill(Pawn pawn)
        {
            if (pawn.MyCarriage != null)
            {
                if (pawn != pawn.MyCarriage.MainPawn)
                    return;
            }

            uiPlay.UseSkill(pawn);
            uiPlay.HideItemCardPanels();
            uiPlayerInfo.HideAllUseSkillBtn();
            
            if (IsAuto == true)
            {
                uiPlay.uiRollTheDicePanel.HideAll();
            }

            StopEffSelect();
        }
        
        /// <summary>
        /// Wraps to the start: with three candidates, index 2 gives 0.
        /// </summary>
        public void GetNextTargetPawn(int listIndex, out Pawn pawn, out int nextListIndex)
        {
            listIndex++;
            if (listIndex >= listActivePawn.Count)
            {
                listIndex = 0;
            }

            pawn = listActivePawn[listIndex];
            nextListIndex = listIndex;
        }

        public void ShowUIPawn(int pawnIndex, bool show)
        {
            uiPlayerInfo.ShowUIPawn(pawnIndex, show);
        }

        /// <summary>
        /// The excluded pawn, or its carriage main pawn when it is a child, is always made opaque.
        /// </summary>
        public void SetAllPawnTransparent(bool transparent, Pawn exceptPawn)
        {
            Pawn exceptPawnInCarriage = null;
            if (exceptPawn != null)
            {
                exceptPawnInCarriage = exceptPawn;
                if (exceptPawn.CombineState == Pawn.eCombineState.Child && exceptPawn.MyCarriage != null)
                {
                    exceptPawnInCarriage = exceptPawn.MyCarriage.MainPawn;
                }
            }

            for (int i = 0; i < listPawn.Count; i++)
            {
                if (i >= listPawn.Count)
                    continue;

                if (exceptPawnInCarriage != null && listPawn[i] == exceptPawnInCarriage)
                {
                    exceptPawnInCarriage.SetTransparent(false);
                }
                else
                {
                    listPawn[i].SetTransparent(transparent);
                }
            }
        }

        public bool IsAnyPawnOnBoard()
        {
            for (int i = 0; i < listPawn.Count; i++)
            {
                if (i >= listPawn.Count)
                    continue;
                
                if (listPawn[i].IsOnBoard() == true)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The card is placed at the screen position of the 3D point and slides back after 0.25
        /// seconds.
        /// </summary>
        public void SetUIPawnCardPosition(Pawn pawn, Vector3 posBeforeBackToRoot, bool complete, bool intro = false)
        {
            Vector3 uiPos = Helper.GetUIPosFrom3DPos(posBeforeBackToRoot);
            uiPlayerInfo.SetPawnCardPosition(pawn.Index, uiPos);

            StartCoroutine(BackToRootUIPawn(pawn.Index, complete, intro));
        }

        private IEnumerator BackToRootUIPawn(int pawnIndex, bool complete, bool intro)
        {
            yield return new WaitForSeconds(0.25f);
            uiPlayerInfo.MoveBackPawnCard(pawnIndex, complete, intro);
        }

        /// <summary>
        /// Skipped for other players, while skills are blocked, in the tutorial or without an
        /// effect. The effect runs from the skill button to the pawn's node and the button unlocks
        /// after 0.7 seconds.
        /// </summary>
        public void PlayUnLockSkill(int pawnIndex)
        {
            if (effBlackHole[pawnIndex] == null ||
                IsMine == false ||
                RemainNoUseSkill > 0 ||
                MonoSingleton<GameMgr>.Instance.IsTutorial() == true)
            {
                return;
            }
            
            Vector3 skillPos = Helper.Get3DPosFromNGUIObj(uiPlayerInfo.lUIPawn[pawnIndex].uiSkill.gameObject);
            Vector3 pos2D = Helper.Get2DPosFrom3DPos(MonoSingleton<PlaySceneMgr>.Instance.orthoCamera, listPawn[pawnIndex].GetCurNode().GetPosition());

            effBlackHole[pawnIndex].Play(false, skillPos, pos2D, 3000, 3000, null, null, -0.25f, 0.25f, 0.4f, 0.5f);
            StartCoroutine(UnlockSkill(pawnIndex));
        }

        public void InitUILock(int pawnIndex)
        {
            if (uiPlayerInfo.lUIPawn[pawnIndex].uiSkill == null || uiPlayerInfo.lUIPawn[pawnIndex].uiSkill.uiLock == null)
                return;

            uiPlayerInfo.lUIPawn[pawnIndex].uiSkill.uiLock.Init();
        }

        public void UnlockSkillImmediate(int pawnIndex)
        {
            if (uiPlayerInfo.lUIPawn[pawnIndex].uiSkill == null)
                return;

            uiPlayerInfo.lUIPawn[pawnIndex].uiSkill.UnLock();
        }

        private IEnumerator UnlockSkill(int pawnIndex)
        {
            yield return new WaitForSeconds(0.7f);
            uiPlayerInfo.lUIPawn[pawnIndex].uiSkill.UnLock();
        }

        public void PlayLockSkill(int pawnIndex, bool bySkill)
        {
            if (effBlackHole[pawnIndex] == null || IsMine == false)
                return;

            uiPlayerInfo.lUIPawn[pawnIndex].uiSkill.Lock(bySkill);
        }

        public void ResetOneMoreRollCount()
        {
            OneMoreRollCount = 0;
            alreadyOneMoreRoll = false;
        }

        /// <summary>
        /// Adds at most once per roll. Reaching MAX_ROLL_COUNT sets the count back to 0.
        /// </summary>
        public void AddOneMoreRollCount()
        {
            if (alreadyOneMoreRoll == false)
            {
                OneMoreRollCount++;
                alreadyOneMoreRoll = true;
            }

            if (OneMoreRollCount >= Constants.MAX_ROLL_COUNT)
            {
                OneMoreRollCount = 0;
            }
        }

        /// <summary>
        /// Not shown to beginners or in auto mode; a running instance is stopped first.
        /// </summary>
        public void ShowEffectShortcut(Pawn pawn)
        {
            if ((MonoSingleton<GameMgr>.Instance.IsBeginner == true) || (IsAuto == true))
                return;

            if (crEffShortcut != null)
            {
                StopCoroutine(crEffShortcut);
                crEffShortcut = null;
            }
            crEffShortcut = StartCoroutine(StartEffectShortcut(pawn));
        }

        /// <summary>
        /// Stops the running tween, hides the effect and waits one frame before building the new
        /// path, each point raised 0.1 units.
        /// </summary>
        private IEnumerator StartEffectShortcut(Pawn pawn)
        {
            effShortcut.transform.DOKill(false);

            HideEffShortcut();

            yield return new WaitForEndOfFrame();

            List<Node> listPath = MonoSingleton<Board>.Instance.GetShortcutPath(pawn.GetCurNode());
            effShortcut.transform.DOKill(false);

            effShortcut.gameObject.SetActive(true);

            Vector3[] posArray = new Vector3[listPath.Count];
            for (int i = 0; i < listPath.Count; ++i)
            {
                posArray[i] = new Vector3(listPath[i].transform.localPosition.x,
                    listPath[i].transform.localPosition.y + 0.1f,
                    listPath[i].transform.localPosition.z);
            }

            // Duration grows with the path. Example: 6 nodes give 6 × MOVE_DURATION.
            EffShortCutDuration = listPath.Count * Constants.MOVE_DURATION;
            MoveEffShortcut(posArray);
        }
        
        public void ShowEffectPath(int pathIndex, Navigator navi)
        {
            if (crEffShortcut != null)
            {
                StopCoroutine(crEffShortcut);
                crEffShortcut = null;
            }

            crEffShortcut = StartCoroutine(StartEffectPath(pathIndex, navi));
        }

        private IEnumerator StartEffectPath(int pathIndex, Navigator navi)
        {
            effShortcut.transform.DOKill(false);

            HideEffShortcut();

            yield return new WaitForEndOfFrame();

            List<Node> listPath= new List<Node>();

            if (pathIndex == 0)
            {
                listPath.Add(MonoSingleton<Board>.Instance.rootNode);

                for (int i = 0; i < 4; i++)
                {
                    int[] line = MonoSingleton<Board>.Instance.GetLineByIndex(i);
                    for (int j = 0; j < line.Length - 1; j++)
                    {
                        listPath.Add(MonoSingleton<Board>.Instance.GetNodeById(line[j]));
                    }
                }

                listPath.Add(MonoSingleton<Board>.Instance.GetNodeById(Constants.LAST_ROOT_NODE));
                listPath.Add(MonoSingleton<Board>.Instance.rootNode);
            }
            else if (pathIndex == 1)
            {
                listPath = MonoSingleton<Board>.Instance.GetShortcutPath(MonoSingleton<Board>.Instance.rootNode);
            }
            else if (pathIndex == 2)
            {
                listPath.Add(MonoSingleton<Board>.Instance.rootNode);

                int[] line = MonoSingleton<Board>.Instance.GetLineByIndex(0);
                for (int j = 0; j < line.Length - 1; j++)
                {
                    listPath.Add(MonoSingleton<Board>.Instance.GetNodeById(line[j]));
                }
                
                line = MonoSingleton<Board>.Instance.GetLineByIndex(1);
                for (int j = 0; j < line.Length - 1; j++)
                {
                    listPath.Add(MonoSingleton<Board>.Instance.GetNodeById(line[j]));
                }
                
                line = MonoSingleton<Board>.Instance.GetLineByIndex(5);
                for (int j = 0; j < line.Length; j++)
                {
                    listPath.Add(MonoSingleton<Board>.Instance.GetNodeById(line[j]));
                }

                listPath.Add(MonoSingleton<Board>.Instance.rootNode);
            }
            else if (pathIndex == 3)
            {
                listPath.Add(MonoSingleton<Board>.Instance.rootNode);

                int[] line = MonoSingleton<Board>.Instance.GetLineByIndex(0);
                for (int j = 0; j < line.Length - 1; j++)
                {
                    listPath.Add(MonoSingleton<Board>.Instance.GetNodeById(line[j]));
                }
                
                line = MonoSingleton<Board>.Instance.GetLineByIndex(4);
                for (int j = 0; j < line.Length - 1; j++)
                {
                    listPath.Add(MonoSingleton<Board>.Instance.GetNodeById(line[j]));
                }
                
                line = MonoSingleton<Board>.Instance.GetLineByIndex(3);
                for (int j = 0; j < line.Length; j++)
                {
                    listPath.Add(MonoSingleton<Board>.Instance.GetNodeById(line[j]));
                }

                listPath.Add(MonoSingleton<Board>.Instance.rootNode);
            }

            EffShortCutDuration = listPath.Count * Constants.MOVE_DURATION;
            
            navi.ShowNavi(listPath, new Color(0.95f, 0.36f, 0.35f));
            
            effShortcut.transform.DOKill(false);
            effShortcut.gameObject.SetActive(true);

            Vector3[] posArray = new Vector3[listPath.Count];
            for (int i = 0; i < listPath.Count; ++i)
            {
                posArray[i] = new Vector3(listPath[i].transform.localPosition.x,
                    listPath[i].transform.localPosition.y + 0.1f,
                    listPath[i].transform.localPosition.z);
            }
            
            MoveEffShortcut(posArray);
        }

        /// <summary>
        /// Each pass restarts itself on completion, so the effect loops until DOKill stops the
        /// tween.
        /// </summary>
        private void MoveEffShortcut(Vector3[] path)
        {
            // init position
            effShortcut.transform.localPosition = path[0];
            
            effShortcut.Play();
            effShortcut.transform.DOLocalPath(path, EffShortCutDuration).SetEase(Ease.Linear).OnComplete(() =>
            {
                effShortcut.Stop();
                MoveEffShortcut(path);
            });
        }
        
        public void HideEffShortcut()
        {
            effShortcut.gameObject.SetActive(false);
        }

        /// <summary>
        /// A positive count blocks skills on every pawn; 0 or less ends the block.
        /// </summary>
        public void SetNoUseSkill(int remainTurn)
        {
            RemainNoUseSkill = remainTurn;
            if (remainTurn > 0)
            {
                for (int i = 0; i < listPawn.Count; i++)
                {
                    if (i >= listPawn.Count)
                        continue;

                    listPawn[i].SetNoUseSkill();
                }
            }
            else
            {
                for (int i = 0; i < listPawn.Count; i++)
                {
                    if (i >= listPawn.Count)
                        continue;

                    listPawn[i].EndNoUseSkill();
                }
            }
        }

        /// <summary>
        /// Zeroes the defence turns that GetTargetNode checks.
        /// </summary>
        public void EndInvincible()
        {
            for (int i = 0; i < listPawn.Count; i++)
            {
                if (i >= listPawn.Count)
                    continue;

                listPawn[i].SetDefenceACS(0);
            }
        }

        public void EndDefenceAttack()
        {
            for (int i = 0; i < listPawn.Count; i++)
            {
                if (i >= listPawn.Count)
                    continue;
                
                listPawn[i].SetDefenceAttack(0);
            }
        }

        /// <summary>
        /// Beginners on the local player only; the message follows the open panel and State.
        /// </summary>
        public void ShowGuideMsg()
        {
            if ((IsMine == false) || (MonoSingleton<GameMgr>.Instance.IsBeginner == false))
                return;

            if (uiPlay.IsActiveUIRollTheDice())
            {
                if (IsActivateSkillBtn() == true)
                {
                    uiPlay.SetGuideMsg(NJGLocalization.Get("play_guide_skill"));
                }
                else
                {
                    uiPlay.SetGuideMsg(NJGLocalization.Get("play_guide_roll"));
                }
            }
            else if (State == eState.EndRoll)
            {
                uiPlay.SetGuideMsg(NJGLocalization.Get("play_guide_move"));
            }
            else if (State == eState.SelectMovableNode)
            {
                uiPlay.SetGuideMsg(NJGLocalization.Get("play_guide_node"));
            }
        }

        /// <summary>
        /// Points the finger at the best next action: a skill or the roll button, a pawn card or
        /// the pawn nearest the goal, the move button or a destination, or the candidate nearest
        /// the end.
        /// </summary>
        public void ShowFingerGuide()
        {
            if ((IsMine == false) || (MonoSingleton<GameMgr>.Instance.IsBeginner == false))
                return;

            if (uiPlay.IsActiveUIRollTheDice())
            {
                if (IsActivateSkillBtn() == true)
                {
                    int pawnIndex = GetActiveSkillPawnIndex();
                    if (pawnIndex == -1)
                        return;
                    
                    uiPlay.ShowFinger(Helper.Get3DPosFromNGUIObj(MonoSingleton<PlaySceneMgr>.Instance.orthoCamera, uiPlayerInfo.lUIPawn[pawnIndex].uiSkill.btnSkillOn.transform.position));
                }
                else
                {
                    uiPlay.ShowFinger(uiPlay.GetRollTheDicePos());
                }
            }
            else if (State == eState.EndRoll)
            {
                if (IsAllPawnWaiting() == true)
                {
                    List<Pawn> listWaitingPawn = GetWaitingPawn();
                    uiPlay.ShowFinger(uiPlay.GetPawnCardPos(Index, listWaitingPawn[0].Index));
                }
                else
                {
                    Pawn nearGoalPawn = GetNearToGoalPawn();
                    if (nearGoalPawn == null)
                    {
                        List<Pawn> listWaitingPawn = GetWaitingPawn();
                        if (listWaitingPawn == null || listWaitingPawn.Count <= 0)
                            return;

                        uiPlay.ShowFinger(uiPlay.GetPawnCardPos(listWaitingPawn[0].Index, 0));
                    }
                    else
                    {
                        uiPlay.ShowFinger(Helper.Get2DPosFrom3DPos(MonoSingleton<PlaySceneMgr>.Instance.orthoCamera, nearGoalPawn.GetCenterPos()));
                    }
                }
            }
            else if (State == eState.SelectMovableNode)
            {
                List<MovableNode> listSortedMovableNode = SetSortedMovableNode(false);
                if (listSortedMovableNode.Count <= 0)
                    return;

                MovableNode fingerTargetNode = listSortedMovableNode[0];
                int indexShortCut = GetShortcutNodeIndex(listSortedMovableNode);

                for (int i = 0; i < listSortedMovableNode.Count; i++)
                {
                    if (CurrentPawn.GetCurNode().diagonalLine != null)
                    {
                        if ((indexShortCut != -1) && (listSortedMovableNode[indexShortCut].MyNode.MineOn == false))
                        {
                            fingerTargetNode = listSortedMovableNode[indexShortCut];
                            break;
                        }
                    }
                    else
                    {
                        List<Pawn> listPawn = listSortedMovableNode[i].MyNode.GetAllPawnOnNode();
                        if (((listPawn != null) && (listPawn.Count > 0))
                            || ((listSortedMovableNode[i].MyNode.MineOn == false) || (listSortedMovableNode[i].MyNode == MonoSingleton<Board>.Instance.rootNode)))
                        {
                            fingerTargetNode = listSortedMovableNode[i];
                            break;
                        }
                        else if ((listSortedMovableNode[i].MyNode.MineOn == false) && (listSortedMovableNode[i].MyNode.diagonalLine != null))
                        {
                            fingerTargetNode = listSortedMovableNode[i];
                            break;
                        }
                    }
                }

                if (uiPlay.IsActiveBtnMoveSelect())
                {
                    uiPlay.ShowFinger(Helper.Get3DPosFromNGUIObj(uiPlay.btnMove.gameObject));
                }
                else
                {
                    uiPlay.ShowFinger(Helper.Get2DPosFrom3DPos(MonoSingleton<PlaySceneMgr>.Instance.orthoCamera, fingerTargetNode.MyNode.transform.localPosition));
                }
            }
            else if (State == eState.SelectPawn)
            {
                int shortestLengthToEnd = 9999;
                int pawnIndex = 0;
                for (int i = 0; i < listActivePawn.Count; i++)
                {
                    int lengthToEnd = MonoSingleton<Board>.Instance.GetLengthToEnd(listActivePawn[i].GetCurNode(), false);
                    if (lengthToEnd < shortestLengthToEnd)
                    {
                        shortestLengthToEnd = lengthToEnd;
                        pawnIndex = i;
                    }
                }

                uiPlay.ShowFinger(Helper.Get2DPosFrom3DPos(MonoSingleton<PlaySceneMgr>.Instance.orthoCamera, listActivePawn[pawnIndex].GetCenterPos()));
            }
        }

        public int[] GetDiceValues()
        {
            return new int[2] { dices[0].Value, dices[1].Value };
        }

        /// <summary>
        /// Applied to every pawn.
        /// </summary>
        public void SetAddManaPerAttack(bool set)
        {
            AddManaPerAttack = set;

            for (int i = 0; i < listPawn.Count; ++i)
            {
                if (i >= listPawn.Count)
                    continue;

                listPawn[i].SetAddManaPerAttack(set);
            }
        }
    }
}
