/*
 * Runs the scripted tutorial matches as a fixed chain of coroutines instead of live server events.
 * AddUser registers a human in slot 0 and, for the later chapters, one scripted opponent in slot
 * 1. InitTutorial picks a chapter from GameMgr.MainTutorial. Each step is an ePlayTutorialState
 * member whose text equals a coroutine name here: NextState starts the next declared member and
 * SetState jumps back to a turn's first step. loopCount counts turns within a chapter and picks
 * the canned dice, moves, merges, attacks and skills each step replays through the base play-scene
 * handlers. Steps that wait for a tap or an animation end without advancing, so the next NextState
 * comes from outside, while ReqUserTutorialStep reports progress to the lobby server.
 */
namespace DiceClient
{
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// listPlayer[0] is the human throughout. listPlayer[1] is the scripted opponent, which AddUser
    /// creates only for the four later chapters, so only their steps index it.
    /// </summary>
    public class TutorialScene : BasePlayScene
    {
        /// <summary>
        /// Current step, and also the name of the coroutine to run. Apart from InitTutorial, which
        /// only seeds it, it changes only in NextState and SetState, and both also clear
        /// endComment.
        /// </summary>
        private ePlayTutorialState state;
        /// <summary>
        /// Set by EndComment and polled every frame by WaitForComment. It is cleared on every state
        /// change and at the start of each wait, so a tap made earlier cannot end a later wait.
        /// </summary>
        private bool endComment;
        /// <summary>
        /// Turn counter within the current chapter, starting at 0. Each chapter's EndMove step
        /// increments it and resets it to 0 once the last turn is done: after 3 in the first
        /// chapter, 6 in the merge chapter, 4 at the crossroad and 2 in the item chapter. In the
        /// skill chapter only UseItamCard_UseSkill increments it, and nothing resets it.
        /// </summary>
        private int loopCount;
        /// <summary>
        /// Pointer object instantiated once in Start; ShowFinger activates and places it in local
        /// space, HideFinger deactivates it.
        /// </summary>
        private GameObject finger;
        /// <summary>
        /// Screen positions of the roll button and first select button, cached on the first
        /// BeginTurn. Vector3.zero means not fetched yet, so a real position of exactly zero would
        /// be fetched again on every turn.
        /// </summary>
        private Vector3 rollTheDicePos = Vector3.zero;
        private Vector3 selectBtnPos = Vector3.zero;
        /// <summary>
        /// Added to every position passed to ShowFinger, so all pointer placements share this one
        /// offset.
        /// </summary>
        private Vector3 fingerFix = new Vector3(-0.229049f, -0.1932374f, 0f);
        /// <summary>
        /// Reusable event structs mirroring server game messages. The Set helpers overwrite their
        /// fields just before each is handed to a base-class handler, so each one holds only the
        /// latest canned event.
        /// </summary>
        private sOnSimplePlayerSlot onSimplePlayerSlot;
        private sOnDiceNumber onDiceNumber;
        private sOnGAMoveDiceStart onGAMoveDiceStart;
        private sOnGAMoveDice onGAMoveDice;
        private sOnEndGame onEndGame;
        private sOnGAComplete onGAComplete;
        private sOnGADeathMoveAt onGADeathMoveAt;
        private sOnGACombine onGACombine;
        private sOnGAPositionChange onGAPositionChange;
        /// <summary>
        /// Added and created only in the first chapter; ShowPath is its only user here, so it stays
        /// null in the other chapters.
        /// </summary>
        private Navigator navi;

        /// <summary>
        /// Exposes the turn counter to BasePlayScene code, which can then tell which scripted turn
        /// is running.
        /// </summary>
        public override int LoopCount
        {
            get
            {
                return this.loopCount;
            }
        }

        /// <summary>
        /// AddUser runs before base.Start, so GameMgr already holds the tutorial players when the
        /// base scene starts and when uiPlay.Init reads the player count. InitTutorial comes last,
        /// after uiPlay has been initialised, because it sets the tutorial index, turn and ante on
        /// it.
        /// </summary>
        protected override void Start()
        {
            this.AddUser();
            base.Start();
            this.uiPlay.Init(MonoSingleton<GameMgr>.Instance.GetPlayerCount());
            this.uiPlay.ShowWaiting(false);
            // The finger is created before InitTutorial and before any step can call ShowFinger or
            // HideFinger, both of which dereference it.
            this.finger = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/Play/Finger.prefab", true);
            this.InitTutorial();
        }

        /// <summary>
        /// Replaces GameMgr's player list with a human in slot 0 and, outside the first-game
        /// chapter, one NPC in slot 1. Pawn ids come from the branch matching the current chapter.
        /// In the first-game branch the NPC array stays all zero but is never read, because no NPC
        /// is added in that chapter.
        /// </summary>
        private void AddUser()
        {
            MonoSingleton<GameMgr>.Instance.ClearPlayerList();


            // Both arrays hold four entries, but every branch fills only indexes 0 to 2, so the
            // fourth pawn keeps the default id 0. If no chapter predicate holds, every entry stays
            // 0.
            int[] useCharacters = new int[4];
            int[] useNpcCharacters = new int[4];
            if (MonoSingleton<GameMgr>.Instance.IsFirstGameTutorial())
            {
                useCharacters[0] = 14;
                useCharacters[1] = -1;
                useCharacters[2] = -1;

            } else if (MonoSingleton<GameMgr>.Instance.IsCombineBackTutorial())
            {
                useCharacters[0] = 12;
                useCharacters[1] = 12;
                useCharacters[2] = 12;

                useNpcCharacters[0] = 4;
                useNpcCharacters[1] = 4;
                useNpcCharacters[2] = 4;
            }
            else if (MonoSingleton<GameMgr>.Instance.IsCrossRoadTutorial())
            {
                useCharacters[0] = 9;
                useCharacters[1] = -1;
                useCharacters[2] = -1;

                useNpcCharacters[0] = 6;
                useNpcCharacters[1] = -1;
                useNpcCharacters[2] = -1;
            }
            else if (MonoSingleton<GameMgr>.Instance.IsItemAttackTutorial())
            {
				useCharacters[0] = 6;
				useCharacters[1] = -1;
				useCharacters[2] = -1;

                useNpcCharacters[0] = 9;
                useNpcCharacters[1] = 9;
                useNpcCharacters[2] = 9;
            }
            else if (MonoSingleton<GameMgr>.Instance.IsUseSkillTutorial())
            {
                useCharacters[0] = 12;
                useCharacters[1] = 9;
                useCharacters[2] = 5;

                useNpcCharacters[0] = 7;
                useNpcCharacters[1] = 7;
                useNpcCharacters[2] = 7;
            }
            // The human takes the account's UID, money and foothold, but its level is fixed at 1
            // and it always gets dice id 10 at level 20, whatever the stored deck holds.
            RoomPlayer roomPlayer = new RoomPlayer();
            roomPlayer.uID = MonoSingleton<GameMgr>.Instance.MyInfo.UID;
            roomPlayer.name = NJGLocalization.Get("ui_tutorial_player");
            roomPlayer.level = 1;
            roomPlayer.coin = MonoSingleton<GameMgr>.Instance.MyInfo.Money;
            roomPlayer.slot = 0;
            roomPlayer.pawnInfos = new sPawnInfo[4];
            UserInfo.sDeckInfo deck = MonoSingleton<GameMgr>.Instance.MyInfo.GetDeck();
            for (int i = 0; i < roomPlayer.pawnInfos.Length; i++)
            {
                roomPlayer.pawnInfos[i].id = useCharacters[i];
                roomPlayer.pawnInfos[i].level = 1;
            }

            roomPlayer.diceInfo.id = 10;
            roomPlayer.diceInfo.level = 20;
            roomPlayer.footholdInfo.id = MonoSingleton<GameMgr>.Instance.MyInfo.UseFootholdInfo.ID;
            MonoSingleton<GameMgr>.Instance.AddPlayer(roomPlayer);

            // Only the four later chapters get an opponent. The loop bound is 1, so exactly one
            // NPC is added, with slot i + 1 = 1, uID -1, zero coin, dice and foothold id 1.
            if (MonoSingleton<GameMgr>.Instance.IsCombineBackTutorial() || MonoSingleton<GameMgr>.Instance.IsCrossRoadTutorial() || MonoSingleton<GameMgr>.Instance.IsItemAttackTutorial() || MonoSingleton<GameMgr>.Instance.IsUseSkillTutorial())
            {
                for (int i = 0; i < (1); i++)
                {
                    roomPlayer = new RoomPlayer();
                    roomPlayer.uID = -1;
                    roomPlayer.name = NJGLocalization.Get("ui_tutorial_npc");
                    roomPlayer.level = 1;
                    roomPlayer.coin = 0;
                    roomPlayer.slot = (sbyte)(i + 1);
                    roomPlayer.pawnInfos = new sPawnInfo[4];
                    for (int j = 0; j < roomPlayer.pawnInfos.Length; j++)
                    {
                        roomPlayer.pawnInfos[j].id = useNpcCharacters[j];
                        roomPlayer.pawnInfos[j].level = 1;
                    }

                    roomPlayer.diceInfo.id = 1;
                    roomPlayer.diceInfo.level = 1;
                    roomPlayer.footholdInfo.id = 1;
                    MonoSingleton<GameMgr>.Instance.AddPlayer(roomPlayer);
                }
            }
        }

        /// <summary>
        /// The chapter is chosen from MainTutorial: the first branch whose upper bound is still
        /// above the saved step wins. For example, a step at or past FirstPlayTutorial_End but below
        /// CombineBackPlayTutorial_End starts the merge chapter. The index passed to SetTutorialIndex selects that
        /// chapter's first message.
        /// </summary>
        private void InitTutorial()
        {
            // If MainTutorial is already at or past UseSkillPlayTutorial_End, no branch matches:
            // state keeps its default Start and no tutorial index is set.
            if (MonoSingleton<GameMgr>.Instance.MainTutorial < GameMgr.eMainTutorial.FirstPlayTutorial_End)
            {
                this.navi = base.gameObject.AddComponent<Navigator>();
                // The Navigator is only needed by ShowPath, which belongs to this first chapter,
                // so the later branches skip it.
                this.navi.Create(50);
                this.state = ePlayTutorialState.Start;
                this.uiPlay.SetTutorialIndex(1);
            } else if (MonoSingleton<GameMgr>.Instance.MainTutorial < GameMgr.eMainTutorial.CombineBackPlayTutorial_End)
            {
                this.state = ePlayTutorialState.Start_CombineBack;
                this.uiPlay.SetTutorialIndex(6);
                // Every later chapter also fixes the shown turn count at 30 and the ante at 20;
                // the first chapter leaves both to the base scene.
                this.uiPlay.SetGameTurn(30);
                this.uiPlay.SetAnte(20);
            }
            else if (MonoSingleton<GameMgr>.Instance.MainTutorial < GameMgr.eMainTutorial.CrossRoadPlayTutorial_End)
            {
                this.state = ePlayTutorialState.Start_CrossRoad;
                this.uiPlay.SetTutorialIndex(9);
                this.uiPlay.SetGameTurn(30);
                this.uiPlay.SetAnte(20);
            }
            else if (MonoSingleton<GameMgr>.Instance.MainTutorial < GameMgr.eMainTutorial.ItemAttackPlayTutorial_End)
            {
                this.state = ePlayTutorialState.Start_ItemAttack;
                this.uiPlay.SetTutorialIndex(13);
                this.uiPlay.SetGameTurn(30);
                this.uiPlay.SetAnte(20);
            }
            else if (MonoSingleton<GameMgr>.Instance.MainTutorial < GameMgr.eMainTutorial.UseSkillPlayTutorial_End)
            {
                this.state = ePlayTutorialState.Start_UseSkill;
                this.uiPlay.SetTutorialIndex(17);
                this.uiPlay.SetGameTurn(30);
                this.uiPlay.SetAnte(20);
            }
        }

        /// <summary>
        /// Hides board nodes per chapter after the base board is built, using the same MainTutorial
        /// thresholds as InitTutorial, so the two ladders must change together. The first two
        /// chapters hide nodes 20 to 28 (0x14 to 0x1c). The crossroad chapter hides only 23, 24, 27
        /// and 28, which EndMove_CrossRoad turns back on after its last turn. The item and skill
        /// chapters keep the full board.
        /// </summary>
        public override void SetBoard()
        {
            base.SetBoard();
            if (MonoSingleton<GameMgr>.Instance.MainTutorial < GameMgr.eMainTutorial.FirstPlayTutorial_End)
            {
                MonoSingleton<Board>.Instance.GetNodeById(0x14).gameObject.SetActive(false);
                MonoSingleton<Board>.Instance.GetNodeById(0x15).gameObject.SetActive(false);
                MonoSingleton<Board>.Instance.GetNodeById(0x16).gameObject.SetActive(false);
                MonoSingleton<Board>.Instance.GetNodeById(0x17).gameObject.SetActive(false);
                MonoSingleton<Board>.Instance.GetNodeById(0x18).gameObject.SetActive(false);
                MonoSingleton<Board>.Instance.GetNodeById(0x19).gameObject.SetActive(false);
                MonoSingleton<Board>.Instance.GetNodeById(0x1a).gameObject.SetActive(false);
                MonoSingleton<Board>.Instance.GetNodeById(0x1b).gameObject.SetActive(false);
                MonoSingleton<Board>.Instance.GetNodeById(0x1c).gameObject.SetActive(false);
            }
            else if (MonoSingleton<GameMgr>.Instance.MainTutorial < GameMgr.eMainTutorial.CombineBackPlayTutorial_End)
            {
                MonoSingleton<Board>.Instance.GetNodeById(0x14).gameObject.SetActive(false);
                MonoSingleton<Board>.Instance.GetNodeById(0x15).gameObject.SetActive(false);
                MonoSingleton<Board>.Instance.GetNodeById(0x16).gameObject.SetActive(false);
                MonoSingleton<Board>.Instance.GetNodeById(0x17).gameObject.SetActive(false);
                MonoSingleton<Board>.Instance.GetNodeById(0x18).gameObject.SetActive(false);
                MonoSingleton<Board>.Instance.GetNodeById(0x19).gameObject.SetActive(false);
                MonoSingleton<Board>.Instance.GetNodeById(0x1a).gameObject.SetActive(false);
                MonoSingleton<Board>.Instance.GetNodeById(0x1b).gameObject.SetActive(false);
                MonoSingleton<Board>.Instance.GetNodeById(0x1c).gameObject.SetActive(false);
            }
            else if (MonoSingleton<GameMgr>.Instance.MainTutorial < GameMgr.eMainTutorial.CrossRoadPlayTutorial_End)
            {
                MonoSingleton<Board>.Instance.GetNodeById(0x17).gameObject.SetActive(false);
                MonoSingleton<Board>.Instance.GetNodeById(0x18).gameObject.SetActive(false);
                MonoSingleton<Board>.Instance.GetNodeById(0x1b).gameObject.SetActive(false);
                MonoSingleton<Board>.Instance.GetNodeById(0x1c).gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Moves to the next declared enum member and starts the coroutine whose name is that
        /// member's text, using Unity's string overload of StartCoroutine. The enum order therefore
        /// is the step order, and the compiler does not check that a member and its coroutine share
        /// a name. Example: from ShowDices_CrossRoad, state + 1 is ShowMovableNode_CrossRoad, and
        /// that coroutine starts.
        /// </summary>
        public override void NextState()
        {
            this.endComment = false;
            this.state = (ePlayTutorialState)(this.state + 1);
            StartCoroutine(this.state.ToString());
        }

        /// <summary>
        /// Like NextState but jumps to a given member. Each chapter's EndMove uses it to restart
        /// the turn loop, and the skill chapter uses it to jump between passes.
        /// </summary>
        private void SetState(ePlayTutorialState state)
        {
            this.endComment = false;
            this.state = state;
            StartCoroutine(state.ToString());
        }

        /// <summary>
        /// Releases a running WaitForComment. The flag is cleared again when a wait starts or the
        /// state changes, so only a call made during a wait has any effect.
        /// </summary>
        public override void EndComment()
        {
            this.endComment = true;
        }

        /// <summary>
        /// Places the pointer at pos plus fingerFix.
        /// </summary>
        private void ShowFinger(Vector3 pos, bool comment = false, bool ignoreCheck = false)
        {
            // Unless comment or ignoreCheck is set, the finger is shown only during player 0's
            // turn. A call made before BeginTurn has opened that turn does nothing, while
            // WaitForComment passes comment = true so its prompt shows at any time.
            if (!ignoreCheck && !comment && !this.listPlayer[0].IsMyTurn)
            {
                return;
            }
            this.finger.SetActive(true);
            this.finger.transform.localPosition = pos + this.fingerFix;
        }

        /// <summary>
        /// Also closes the tutorial message box, so every step that hides the finger drops any open
        /// box too.
        /// </summary>
        public override void HideFinger()
        {
            base.HideFinger();
            this.finger.SetActive(false);
            this.uiPlay.HideTutorialMsgBox();
        }

        /// <summary>
        /// Prepares onDiceNumber for the next ShowDices step; nothing is shown until ShowDices
        /// passes it on. A value set in one turn's EndMove is therefore the roll seen on the
        /// following turn.
        /// </summary>
        private void SetDicesValue(sbyte playerSlot, sbyte value1, sbyte value2, int chanceCardId = -1)
        {
            this.onDiceNumber.playerSlot = playerSlot;
            this.onDiceNumber.luckyNumber = -1;
            // The third die is always -1 and the second chance-card entry -1; only the first two
            // dice and one card id are varied by callers.
            this.onDiceNumber.diceNumber = new sbyte[] { value1, value2, -1 };
            this.onDiceNumber.chanceCardIds = new int[] { chanceCardId, -1 };
        }

        /// <summary>
        /// Fills the event for a carriage's first appearance: carriage index, player slot, pawn
        /// slot, the die value used and the node reached. Example: SetCarriage(0, 0, 0, 5, 5) puts
        /// player 0's pawn 0 on node 5 as carriage 0 after a roll of 5.
        /// </summary>
        private void SetCarriage(sbyte carriageIndex, sbyte playerSlot, sbyte pawnSlot, sbyte diceValue, sbyte nodeId)
        {
            this.onGAMoveDiceStart.carriageIndex = carriageIndex;
            this.onGAMoveDiceStart.playerSlot = playerSlot;
            this.onGAMoveDiceStart.pawnSlot = pawnSlot;
            this.onGAMoveDiceStart.diceNumber = diceValue;
            this.onGAMoveDiceStart.nodeId = nodeId;
        }

        /// <summary>
        /// Only the carriage index is needed; each chapter calls this for carriage 0 on its last
        /// turn.
        /// </summary>
        private void SetCompleteCarriage(sbyte carriageIndex)
        {
            this.onGAComplete.carriageIndex = carriageIndex;
        }

        /// <summary>
        /// Fills the move event for a carriage already on the board, so that carriage must first
        /// have been created through SetCarriage and CreateCarriage.
        /// </summary>
        private void SetMoveDice(sbyte carriageIndex, sbyte diceValue, sbyte nodeId)
        {
            this.onGAMoveDice.carriageIndex = carriageIndex;
            this.onGAMoveDice.diceNumber = diceValue;
            this.onGAMoveDice.nodeId = nodeId;
        }

        /// <summary>
        /// The parameter order differs from the fields: the first argument is the attacker and goes
        /// to attackerCarriageIndex, the second is the target and goes to carriageIndex.
        /// </summary>
        private void SetDeathMoveAt(sbyte attackerCarriageIndex, sbyte targetCarriageIndex)
        {
            this.onGADeathMoveAt.carriageIndex = targetCarriageIndex;
            this.onGADeathMoveAt.attackerCarriageIndex = attackerCarriageIndex;
        }

        private void SetCombine(sbyte srcCarriageIndex, sbyte destCarriageIndex)
        {
            this.onGACombine.srcCarriageIndex = srcCarriageIndex;
            this.onGACombine.destCarriageIndex = destCarriageIndex;
        }

        /// <summary>
        /// Likewise the target goes to carriageIndex and the acting carriage to myCarriageIndex;
        /// UseSkill_UseSkill passes 10 and 0.
        /// </summary>
        private void SetPositionChange(sbyte targetCarriageIndex, sbyte myCarriageIndex)
        {
            this.onGAPositionChange.carriageIndex = targetCarriageIndex;
            this.onGAPositionChange.myCarriageIndex = myCarriageIndex;
        }

        /// <summary>
        /// Puts the node's object on layer 13 through Helper.SetLayer, taking a node out of play
        /// for one scripted turn. The chapter-end steps call Board.RestoreAllNodeLayer after such
        /// changes.
        /// </summary>
        private void DisableNode(int nodeId)
        {
            Node node = MonoSingleton<Board>.Instance.GetNodeById(nodeId);
            Helper.SetLayer(node.gameObject, 13, true);
        }

        private void HideNode(int nodeId)
        {
            Node node = MonoSingleton<Board>.Instance.GetNodeById(nodeId);
            node.ShowMark(false, Color.white, false, 0, -1);
        }

        /// <summary>
        /// Projects the node's local position through the orthographic play camera into the space
        /// ShowFinger expects. An unknown id returns Vector3.zero, which leaves the finger at
        /// fingerFix.
        /// </summary>
        private Vector3 GetNodePos(int nodeId)
        {
            Node node = MonoSingleton<Board>.Instance.GetNodeById(nodeId);
            if (node == null)
            {
                return Vector3.zero;
            }
            return Helper.Get2DPosFrom3DPos(MonoSingleton<PlaySceneMgr>.Instance.orthoCamera, node.transform.localPosition, false);
        }

        /// <summary>
        /// Same lookup converted to NGUI space, which ShowTutorialMsgBox takes as its anchor; an
        /// unknown node also returns Vector3.zero.
        /// </summary>
        public override Vector3 GetNodeNGUIPos(int nodeId)
        {
            Node node = MonoSingleton<Board>.Instance.GetNodeById(nodeId);
            if (node == null)
            {
                return Vector3.zero;
            }
            return Helper.GetNGUIPosFrom3DPos(node.transform.localPosition, false);
        }

        /// <summary>
        /// Takes the server's tutorial-step response and builds a local end-of-game result from it,
        /// then runs the normal EndGame path. The result is always a win for team 0.
        /// </summary>
        public override void OnEndTutorialStep(ResUserTutorialStep resUserTutorialStep)
        {
            this.onEndGame.win = true;
            this.onEndGame.winTeam = 0;
            this.onEndGame.changeMoneys = new long[] { 0, 0, 0, 0, 0 };
            // The money shown comes from the reward table row for the current MainTutorial, not
            // from the response.
            TutorialRewardTable.Base.Param param = MonoSingleton<GameMgr>.Instance.GameTableData.TutorialRewardData.FindBase((int)MonoSingleton<GameMgr>.Instance.MainTutorial);
            int moneyRate = param.RewardMoney;
            // Player 0 gains RewardMoney, slots 1 and 2 lose it, and the last two stay 0. With
            // RewardMoney 100 the array becomes {100, -100, -100, 0, 0}.
            this.onEndGame.changeMoneys[0] = moneyRate * 1;
            this.onEndGame.changeMoneys[1] = moneyRate * -1;
            this.onEndGame.changeMoneys[2] = moneyRate * -1;
            this.onEndGame.changeMoneys[3] = 0;
            this.onEndGame.changeMoneys[4] = 0;
            this.onEndGame.battleReward.money = resUserTutorialStep.RewardMoney;
            this.onEndGame.battleReward.gold = resUserTutorialStep.RewardGold;
            this.onEndGame.battleReward.winTimeBoxIndex = resUserTutorialStep.RewardBoxID;
            this.onEndGame.battleReward.timeBoxSlot = resUserTutorialStep.RewardBoxSlot;
            // The response carries two reward items; both arrays are padded with zeros to five
            // entries, matching changeMoneys.
            this.onEndGame.battleReward.rewardItemIndexs = new int[] { resUserTutorialStep.RewardItem1, resUserTutorialStep.RewardItem2, 0, 0, 0 };
            this.onEndGame.battleReward.rewardItemQtys = new int[] { resUserTutorialStep.RewardItemQty1, resUserTutorialStep.RewardItemQty2, 0, 0, 0 };
            this.EndGame(this.onEndGame);
        }

        /// <summary>
        /// Starts a turn for playerSlot through the base handler, showing the roll button only when
        /// isMine is true. The first call also caches the roll-button and first select-button
        /// positions, which later calls reuse.
        /// </summary>
        private void BeginTurn(sbyte playerSlot, bool isMine)
        {
            this.onSimplePlayerSlot.playerSlot = playerSlot;
            base.BeginTurn(this.onSimplePlayerSlot);
            if (isMine)
            {
                base.ShowUIRollTheDice(this.onSimplePlayerSlot);
            }
            if (this.rollTheDicePos == Vector3.zero)
            {
                this.rollTheDicePos = this.uiPlay.GetRollTheDicePos();
            }
            if (this.selectBtnPos == Vector3.zero)
            {
                this.selectBtnPos = this.uiPlay.GetSelectBtnPos(0);
            }
        }

        /// <summary>
        /// Wraps the base ShowMovableNode so callers pass a slot instead of filling
        /// onSimplePlayerSlot themselves.
        /// </summary>
        private void SetShowMovableNode(sbyte playerSlot)
        {
            this.onSimplePlayerSlot.playerSlot = playerSlot;
            base.ShowMovableNode(this.onSimplePlayerSlot);
        }

        /// <summary>
        /// Shows the next message with the finger on its Next button and waits one frame at a time
        /// until EndComment sets the flag, then hides the finger and the box.
        /// </summary>
        private IEnumerator WaitForComment()
        {
            this.endComment = false;
            this.ShowFinger(this.uiPlay.GetTutorialNextPos() + new Vector3(0f, 0f, 0f), true, false);
            this.uiPlay.ShowNextTutorial();
            // Yields null, so the flag is checked once per frame; the coroutine ends only through
            // EndComment or when it is stopped.
            while (!this.endComment)
            {
                yield return null;
            }
            this.HideFinger();
        }

        /// <summary>
        /// Shows the next message and waits for uiPlay.ClearMsg(2f) to finish. Unlike
        /// WaitForComment it needs no EndComment call.
        /// </summary>
        private IEnumerator WaitForComment_2()
        {
            this.uiPlay.ShowNextTutorial_2();
            yield return StartCoroutine(this.uiPlay.ClearMsg(2f));
        }

        /// <summary>
        /// Locks pawn selection and hides the skill panel and item-card slots for the first
        /// chapter, reports step 1, then advances to PawnCardIntro in the same frame.
        /// </summary>
        private IEnumerator Intro()
        {
            this.listPlayer[0].LockSelect = true;
            MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserTutorialStep(1);
            this.listPlayer[0].GetUIPlayerInfo().ActivePanelSkill(false);
            this.listPlayer[0].GetUIPlayerInfo().ActiveItemCardSlot(false);
            this.NextState();
            yield break;
        }

        /// <summary>
        /// Plays the match intro, then two timed messages back to back, and only then moves on to
        /// ShowPath.
        /// </summary>
        private IEnumerator PawnCardIntro()
        {
            yield return StartCoroutine(this.uiPlay.IEPlayIntro(Constants.MAX_GAME_TURN, 0L));
            yield return StartCoroutine(this.WaitForComment_2());
            yield return StartCoroutine(this.WaitForComment_2());
            this.NextState();
        }

        /// <summary>
        /// Draws player 0's path effect through navi and waits for the effect's duration times
        /// count, which is 1. It then reports steps 2 and 3, hides the effect and advances to
        /// RollTheDice.
        /// </summary>
        private IEnumerator ShowPath()
        {
            float count = 1f;
            this.listPlayer[0].ShowEffectPath(0, this.navi);
            yield return new WaitForSeconds(this.listPlayer[0].EffShortCutDuration * count);
            MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserTutorialStep(2);
            this.listPlayer[0].HideEffShortcut();
            this.uiPlay.SetMsg(NJGLocalization.Get(string.Empty), 0f);
            MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserTutorialStep(3);
            this.listPlayer[0].HideEffShortcut();
            this.NextState();
        }

        /// <summary>
        /// Opens each first-chapter turn. Only the first pass seeds the dice (5 and -2); later
        /// passes use the roll that EndMove prepared. After the my-turn banner it starts player 0's
        /// turn and points at the roll button, adding the message box on the first turn. It then
        /// waits for an outside NextState, which leads into ShowDices.
        /// </summary>
        private IEnumerator RollTheDice()
        {
            if (this.loopCount == 0)
            {
                this.SetDicesValue(0, 5, -2, -1);
            }
            this.uiPlay.ShowMyturn();
            yield return new WaitForSeconds(Constants.SHOW_MY_TURN_TIME);
            this.BeginTurn(0, true);
            this.ShowFinger(this.rollTheDicePos, false, false);
            if (this.loopCount == 0)
            {
                this.uiPlay.ShowTutorialMsgBox(this.uiPlay.uiRollTheDicePanel.GetGameObject().transform.position, new Vector3(-350, 0, 0));
            }
        }

        /// <summary>
        /// Starts the base dice animation with the prepared onDiceNumber without waiting for it, so
        /// the move to ShowMovableNode also has to come from outside.
        /// </summary>
        private IEnumerator ShowDices()
        {
            this.HideFinger();
            StartCoroutine(this.ShowDices(this.onDiceNumber));
            yield return null;
        }
        /// <summary>
        /// Shows the direction arrows, unlocks selection and marks the reachable nodes.
        /// </summary>
        private IEnumerator ShowMovableNode()
        {
            this.listPlayer[0].GetUIPlayerInfo().ShowAllArrow(true);
            this.listPlayer[0].LockSelect = false;
            this.SetShowMovableNode(0);
            // Turn 0 reports step 4 and points at the first pawn card with only that button
            // enabled. Turns 1 and 2 point at pawn 0 on the board instead, projected from its 3D
            // centre. Turn 3 shows no finger.
            if (this.loopCount == 0)
            {
                MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserTutorialStep(4);
                this.uiPlay.ShowTutorialMsgBox(this.uiPlay.GetPawnCardUIPosition(0, 0), new Vector3(250, 150, 0));
                this.ShowFinger(this.uiPlay.GetPawnCardPos(0, 0), false, false);
                this.uiPlay.EnableUIPawnBtn(true, 0, 0);
            }
            else if (this.loopCount == 1 || this.loopCount == 2)
            {
                this.ShowFinger(Helper.Get2DPosFrom3DPos(MonoSingleton<PlaySceneMgr>.Instance.orthoCamera, this.listPlayer[0].GetPawn(0).GetCenterPos(), false), false, false);
            }
            yield return null;
        }
        /// <summary>
        /// Hides the arrows and finger. On the first turn it shows a tip, points at its OK button
        /// and waits; later turns go straight on to SelectMovableNode.
        /// </summary>
        private IEnumerator ShowTip()
        {
            this.listPlayer[0].GetUIPlayerInfo().ShowAllArrow(false);
            this.HideFinger();
            if (this.loopCount == 0)
            {
                this.uiPlay.ShowTutorialTip(NJGLocalization.Get("tutorial_tip_001"), 0);
                this.ShowFinger(Helper.Get3DPosFromNGUIObj(MonoSingleton<PlaySceneMgr>.Instance.orthoCamera, this.uiPlay.panelTip.ok.transform.position), false, false);
            }
            else
            {
                this.NextState();
            }
            yield return null;
        }
        /// <summary>
        /// Points at the node each scripted roll of 5 reaches: 5 on turn 0, then 10, 15 and 0.
        /// </summary>
        private IEnumerator SelectMovableNode()
        {
            if (this.loopCount == 0)
            {
                this.HideFinger();
                this.uiPlay.EnableUIPawnBtn(false, 0, 0);
                this.uiPlay.ShowTutorialMsgBox(this.GetNodeNGUIPos(5), new Vector3(-170, 150, 0));
                this.ShowFinger(this.GetNodePos(5), false, false);
            }
            else if (this.loopCount == 1)
            {
                // Turns 1 and 2 first move node 28 or node 26 to layer 13 through DisableNode.
                this.DisableNode(28);
                this.ShowFinger(this.GetNodePos(10), false, false);
            }
            else if (this.loopCount == 2)
            {
                this.DisableNode(26);
                this.ShowFinger(this.GetNodePos(15), false, false);
            }
            else
            {
                if (this.loopCount == 3)
                {
                    this.ShowFinger(this.GetNodePos(0), false, false);
                }
            }
            yield return null;
        }

        /// <summary>
        /// Turn 0 creates carriage 0 for pawn 0 on node 5. Later turns move that same carriage 5
        /// nodes on, to 10, 15 and then 0. The carriage must exist before SetMoveDice targets it,
        /// which is why turn 0 goes through CreateCarriage.
        /// </summary>
        private IEnumerator StartMove()
        {
            this.HideFinger();
            if (this.loopCount == 0)
            {
                this.SetCarriage(0, 0, 0, 5, 5);
                this.CreateCarriage(this.onGAMoveDiceStart);
            }
            else if (this.loopCount == 1)
            {
                this.SetMoveDice(0, 5, 10);
                this.StartMove(this.onGAMoveDice);
            }
            else
            {
                if (this.loopCount == 2)
                {
                    this.SetMoveDice(0, 5, 15);
                    this.StartMove(this.onGAMoveDice);
                }
                else if (this.loopCount == 3)
                {
                    this.SetMoveDice(0, 5, 0);
                    this.StartMove(this.onGAMoveDice);
                }
            }
            yield return null;
        }

        /// <summary>
        /// Runs after each first-chapter move. Turns 0 to 2 zoom out and prepare the next roll of
        /// 5, and turn 0 also reports step 5.
        /// </summary>
        private IEnumerator EndMove()
        {
            if (this.loopCount < 3)
            {
                MonoSingleton<CameraController>.Instance.ZoomOut();
            }
            if (this.loopCount == 0)
            {
                this.SetDicesValue(0, 5, -2, -1);
                MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserTutorialStep(5);
            }
            else if (this.loopCount == 1)
            {
                this.SetDicesValue(0, 5, -2, -1);
            }
            else if (this.loopCount == 2)
            {
                this.SetDicesValue(0, 5, -2, -1);
            }
            else
            {
                if (this.loopCount == 3)
                {
                    this.SetCompleteCarriage(0);
                    var length = this.CompleteCarriage(this.onGAComplete);
                    // Waits for the time CompleteCarriage returns plus the pawn-card move duration
                    // plus 0.5 s before reporting step 6 and resetting the camera and node layers.
                    yield return new WaitForSeconds(length + Constants.MOVE_PAWN_CARD_DURATION + 0.5f);
                    MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserTutorialStep(6);
                    MonoSingleton<CameraController>.Instance.ZoomOut();
                    this.uiPlay.PawnCardHighlight(true);
                    this.uiPlay.PawnCardHighlight(false);
                    MonoSingleton<Board>.Instance.RestoreAllNodeLayer();
                    this.SetDicesValue(0, 5, -2, -1);
                }
            }
            // After turn 3 the counter passes 3: it resets to 0, step 8 is reported and the
            // chapter advances to EndTutorial. Otherwise the turn loop restarts at RollTheDice.
            this.loopCount++;
            if (this.loopCount > 3)
            {
                this.loopCount = 0;
                MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserTutorialStep(8);
                this.NextState();
            }
            else
            {
                this.SetState(ePlayTutorialState.RollTheDice);
            }
            yield return null;
        }

        /// <summary>
        /// Reports the first chapter's final step and ends; no NextState follows, so
        /// Start_CombineBack, next in the enum, is not entered from here.
        /// </summary>
        private IEnumerator EndTutorial()
        {
            MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserTutorialStep(10);
            yield return null;
        }

        /// <summary>
        /// Opens the merge chapter: reports step 31, hides the skill panel and item slots, shows
        /// one timed message and advances.
        /// </summary>
        private IEnumerator Comment_CombineBack()
        {
            MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserTutorialStep(31);
            this.listPlayer[0].GetUIPlayerInfo().ActivePanelSkill(false);
            this.listPlayer[0].GetUIPlayerInfo().ActiveItemCardSlot(false);
            yield return StartCoroutine(this.WaitForComment_2());
            this.NextState();
        }

        /// <summary>
        /// Alternates turns. Even turns belong to player 0: banner, a roll of 1, the finger on the
        /// roll button, then a wait. Odd turns belong to the NPC in slot 1: a roll of 3, no roll
        /// button, and an automatic NextState after 0.2 s.
        /// </summary>
        private IEnumerator RollTheDice_CombineBack()
        {
            if (this.loopCount == 0)
            {
                this.uiPlay.ShowMyturn();
                yield return new WaitForSeconds(Constants.SHOW_MY_TURN_TIME);
                this.SetDicesValue(0, 1, -2, -1);
                this.BeginTurn(0, true);
                this.ShowFinger(this.rollTheDicePos, false, false);
            }
            else if (this.loopCount == 1)
            {
                this.SetDicesValue(1, 3, -2, -1);
                this.BeginTurn(1, false);
                yield return new WaitForSeconds(0.2f);
                this.NextState();
            }
            else if (this.loopCount == 2)
            {
                this.uiPlay.ShowMyturn();
                yield return new WaitForSeconds(Constants.SHOW_MY_TURN_TIME);
                this.SetDicesValue(0, 1, -2, -1);
                this.BeginTurn(0, true);
                this.ShowFinger(this.rollTheDicePos, false, false);
            }
            else if (this.loopCount == 3)
            {
                this.SetDicesValue(1, 3, -2, -1);
                this.BeginTurn(1, false);
                yield return new WaitForSeconds(0.2f);
                this.NextState();
            }
            else if (this.loopCount == 4)
            {
                this.uiPlay.ShowMyturn();
                yield return new WaitForSeconds(Constants.SHOW_MY_TURN_TIME);
                this.SetDicesValue(0, 1, -2, -1);
                this.BeginTurn(0, true);
                this.ShowFinger(this.rollTheDicePos, false, false);
            }
            else if (this.loopCount == 5)
            {
                this.SetDicesValue(1, 3, -2, -1);
                this.BeginTurn(1, false);
                yield return new WaitForSeconds(0.2f);
                this.NextState();
            }
            else if (this.loopCount == 6)
            {
                this.uiPlay.ShowMyturn();
                yield return new WaitForSeconds(Constants.SHOW_MY_TURN_TIME);
                // Turn 6 passes -1 as the first die instead of 1, the same -1 that
                // StartMove_CombineBack uses as the move value on that turn.
                this.SetDicesValue(0, -1, -2, -1);
                this.BeginTurn(0, true);
                this.ShowFinger(this.rollTheDicePos, false, false);
            }
            else if (this.loopCount == 7)
            {
                this.SetDicesValue(1, 3, -2, -1);
                this.BeginTurn(1, false);
                yield return new WaitForSeconds(0.2f);
                this.NextState();
            }
        }

        /// <summary>
        /// Same as ShowDices: the base animation runs unawaited and the next step comes from
        /// outside.
        /// </summary>
        private IEnumerator ShowDices_CombineBack()
        {
            this.HideFinger();
            StartCoroutine(this.ShowDices(this.onDiceNumber));
            yield return null;
        }

        /// <summary>
        /// Every pass clears the lock on pawn index 0 and marks movable nodes for slot 0.
        /// </summary>
        private IEnumerator ShowMovableNode_CombineBack()
        {
            this.SetShowMovableNode(0);
            this.listPlayer[0].LockPawnIndex[0] = false;
            // Turns 0, 2 and 4 keep selection locked and point at pawn card 0, 1 and then 2,
            // enabling only that card's button. Turn 6 unlocks selection and points at node 1. Odd
            // NPC turns pass straight through.
            if (this.loopCount == 0)
            {
                this.listPlayer[0].GetUIPlayerInfo().ShowAllArrow(true);
                this.listPlayer[0].LockSelect = true;
                this.ShowFinger(this.uiPlay.GetPawnCardPos(0, 0), false, false);
                this.uiPlay.EnableUIPawnBtn(true, 0, 0);
            }
            else if (this.loopCount == 2)
            {
                this.listPlayer[0].GetUIPlayerInfo().ShowAllArrow(true);
                this.listPlayer[0].LockSelect = true;
                this.ShowFinger(this.uiPlay.GetPawnCardPos(0, 1), false, false);
                this.uiPlay.EnableUIPawnBtn(true, 0, 1);
            }
            else if (this.loopCount == 4)
            {
                this.listPlayer[0].GetUIPlayerInfo().ShowAllArrow(true);
                this.listPlayer[0].LockSelect = true;
                this.ShowFinger(this.uiPlay.GetPawnCardPos(0, 2), false, false);
                this.uiPlay.EnableUIPawnBtn(true, 0, 2);
            }
            else if (this.loopCount == 6)
            {
                this.listPlayer[0].LockSelect = false;
                this.ShowFinger(this.GetNodePos(1), false, false);
            }
            else
            {
                this.NextState();
            }
            yield return null;
        }

        /// <summary>
        /// On player turns 0, 2 and 4 the card button is disabled and the finger moves to node 1,
        /// where each new pawn lands after its roll of 1. Turn 6 points at node 0 with a message
        /// box. NPC turns pass through.
        /// </summary>
        private IEnumerator SelectMovableNode_CombineBack()
        {
            if (this.loopCount == 0)
            {
                this.HideFinger();
                this.uiPlay.EnableUIPawnBtn(false, 0, 0);
                this.ShowFinger(this.GetNodePos(1), false, false);
            }
            else if (this.loopCount == 2)
            {
                this.HideFinger();
                this.uiPlay.EnableUIPawnBtn(false, 0, 1);
                this.ShowFinger(this.GetNodePos(1), false, false);
            }
            else if (this.loopCount == 4)
            {
                this.HideFinger();
                this.uiPlay.EnableUIPawnBtn(false, 0, 2);
                this.ShowFinger(this.GetNodePos(1), false, false);
            }
            else if (this.loopCount == 6)
            {
                this.HideFinger();
                this.uiPlay.ShowTutorialMsgBox(this.GetNodeNGUIPos(0), new Vector3(-170, 150, 0));
                this.ShowFinger(this.GetNodePos(0), false, false);
            }
            else
            {
                this.NextState();
            }
            yield return null;
        }

        /// <summary>
        /// Each player turn brings one pawn onto node 1 with a roll of 1: pawn 0 as carriage 0,
        /// then pawns 1 and 2, each as carriage 2. Combine_CombineBack merges carriage 2 into
        /// carriage 0 after each of those turns, before index 2 is used again. Turn 6 moves the
        /// merged carriage 0 to node 0.
        /// </summary>
        private IEnumerator StartMove_CombineBack()
        {
            this.HideFinger();
            if (this.loopCount == 0)
            {
                this.SetCarriage(0, 0, 0, 1, 1);
                this.CreateCarriage(this.onGAMoveDiceStart);
            }
            else if (this.loopCount == 2)
            {
                this.SetCarriage(2, 0, 1, 1, 1);
                this.CreateCarriage(this.onGAMoveDiceStart);
            }
            else if (this.loopCount == 4)
            {
                this.SetCarriage(2, 0, 2, 1, 1);
                this.CreateCarriage(this.onGAMoveDiceStart);
            }
            else if (this.loopCount == 6)
            {
                this.SetMoveDice(0, -1, 0);
                this.StartMove(this.onGAMoveDice);
            }
            else if (this.loopCount == 1)
            {
                // The NPC's carriage 1 starts on node 3 on turn 1 and advances by 3, to 6 on turn
                // 3 and to 9 on turn 5.
                this.SetCarriage(1, 1, 0, 3, 3);
                this.CreateCarriage(this.onGAMoveDiceStart);
            }
            else if (this.loopCount == 3)
            {
                this.SetMoveDice(1, 3, 6);
                this.StartMove(this.onGAMoveDice);
            }
            else if (this.loopCount == 5)
            {
                this.SetMoveDice(1, 3, 9);
                this.StartMove(this.onGAMoveDice);
            }
            yield return null;
        }

        /// <summary>
        /// Player turns 0, 2 and 4 zoom out, prepare a roll of 1 and report steps 32, 33 and 34;
        /// NPC turns only zoom out and count.
        /// </summary>
        private IEnumerator EndMove_CombineBack()
        {
            if (this.loopCount < 6)
            {
                MonoSingleton<CameraController>.Instance.ZoomOut();
            }
            if (this.loopCount == 0)
            {
                this.SetDicesValue(0, 1, -2, -1);
                MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserTutorialStep(32);
            }
            else if (this.loopCount == 2)
            {
                this.SetDicesValue(0, 1, -2, -1);
                MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserTutorialStep(33);
            }
            else if (this.loopCount == 4)
            {
                this.SetDicesValue(0, 1, -2, -1);
                MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserTutorialStep(34);
            }
            else
            {
                if (this.loopCount == 6)
                {
                    this.SetCompleteCarriage(0);
                    var length = this.CompleteCarriage(this.onGAComplete);
                    // Same wait as in the first chapter: the carriage-complete time plus the
                    // pawn-card move duration plus 0.5 s, then step 35 and the node layers are
                    // restored.
                    yield return new WaitForSeconds(length + Constants.MOVE_PAWN_CARD_DURATION + 0.5f);
                    MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserTutorialStep(35);
                    MonoSingleton<CameraController>.Instance.ZoomOut();
                    this.uiPlay.PawnCardHighlight(true);
                    this.uiPlay.PawnCardHighlight(false);
                    MonoSingleton<Board>.Instance.RestoreAllNodeLayer();
                    this.SetDicesValue(0, -1, -2, -1);
                }
            }
            // Once the counter passes 6 it resets and the chapter advances to
            // EndTutorial_CombineBack; otherwise the turn loop restarts at
            // RollTheDice_CombineBack.
            this.loopCount++;
            if (this.loopCount > 6)
            {
                this.loopCount = 0;
                this.NextState();
            }
            else
            {
                this.SetState(ePlayTutorialState.RollTheDice_CombineBack);
            }
            yield return null;
        }

        /// <summary>
        /// Reports the merge chapter's last step and stops without calling NextState.
        /// </summary>
        private IEnumerator EndTutorial_CombineBack()
        {
            MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserTutorialStep(40);
            yield return null;
        }

        /// <summary>
        /// Entered after StartMove_CombineBack's move. On turns 2 and 4, carriage 2 has just
        /// reached node 1, where carriage 0 stands, and it is merged into carriage 0. The step then
        /// waits one frame and advances to EndMove_CombineBack on every turn, merge or not.
        /// </summary>
        private IEnumerator Combine_CombineBack()
        {
            if (this.loopCount == 2)
            {
                this.SetCombine(2, 0);
                this.CombineCarriage(this.onGACombine);
            }
            else if (this.loopCount == 4)
            {
                this.SetCombine(2, 0);
                this.CombineCarriage(this.onGACombine);
            }
            yield return null;
            this.NextState();
        }

        /// <summary>
        /// Opens the crossroad chapter by hiding the skill panel and item slots and showing one
        /// timed message. Unlike the other chapter openers it reports no step here.
        /// </summary>
        private IEnumerator Comment_CrossRoad()
        {
            this.listPlayer[0].GetUIPlayerInfo().ActivePanelSkill(false);
            this.listPlayer[0].GetUIPlayerInfo().ActiveItemCardSlot(false);
            yield return StartCoroutine(this.WaitForComment_2());
            this.NextState();
        }

        /// <summary>
        /// Player turns 0, 2 and 4 roll 5, 3 and 3. NPC turns 1 and 3 roll 4 and 3 and advance by
        /// themselves after 0.2 s, as in the merge chapter.
        /// </summary>
        private IEnumerator RollTheDice_CrossRoad()
        {
            if (this.loopCount == 0)
            {
                this.uiPlay.ShowMyturn();
                yield return new WaitForSeconds(Constants.SHOW_MY_TURN_TIME);
                this.SetDicesValue(0, 5, -2, -1);
                this.BeginTurn(0, true);
                this.ShowFinger(this.rollTheDicePos, false, false);
            }
            else if (this.loopCount == 1)
            {
                this.SetDicesValue(1, 4, -2, -1);
                this.BeginTurn(1, false);
                yield return new WaitForSeconds(0.2f);
                this.NextState();
            }
            else if (this.loopCount == 2)
            {
                this.uiPlay.ShowMyturn();
                yield return new WaitForSeconds(Constants.SHOW_MY_TURN_TIME);
                this.SetDicesValue(0, 3, -2, -1);
                this.BeginTurn(0, true);
                this.ShowFinger(this.rollTheDicePos, false, false);
            }
            else if (this.loopCount == 3)
            {
                this.SetDicesValue(1, 3, -2, -1);
                this.BeginTurn(1, false);
                yield return new WaitForSeconds(0.2f);
                this.NextState();
            }
            else if (this.loopCount == 4)
            {
                this.uiPlay.ShowMyturn();
                yield return new WaitForSeconds(Constants.SHOW_MY_TURN_TIME);
                this.SetDicesValue(0, 3, -2, -1);
                this.BeginTurn(0, true);
                this.ShowFinger(this.rollTheDicePos, false, false);
            }
        }

        private IEnumerator ShowDices_CrossRoad()
        {
            this.HideFinger();
            StartCoroutine(this.ShowDices(this.onDiceNumber));
            yield return null;
        }

        /// <summary>
        /// Turn 0 points at the first pawn card. Turn 2 disables node 8. Turn 4 disables node 15
        /// and sets ShowOnlyNode2, which SelectMovableNode_CrossRoad clears on the same turn. NPC
        /// turns pass through.
        /// </summary>
        private IEnumerator ShowMovableNode_CrossRoad()
        {
            this.SetShowMovableNode(0);
            if (this.loopCount == 0)
            {
                this.listPlayer[0].GetUIPlayerInfo().ShowAllArrow(true);
                this.listPlayer[0].LockSelect = false;
                this.ShowFinger(this.uiPlay.GetPawnCardPos(0, 0), false, false);
                this.uiPlay.EnableUIPawnBtn(true, 0, 0);
            }
            else if (this.loopCount == 2)
            {
                this.listPlayer[0].GetUIPlayerInfo().ShowAllArrow(true);
                this.listPlayer[0].LockSelect = false;
                this.DisableNode(8);
            }
            else if (this.loopCount == 4)
            {
                this.listPlayer[0].GetUIPlayerInfo().ShowAllArrow(true);
                this.listPlayer[0].ShowOnlyNode2 = true;
                this.listPlayer[0].LockSelect = false;
                this.DisableNode(15);
            }
            else
            {
                this.NextState();
            }
            yield return null;
        }

        /// <summary>
        /// Player 0's targets: node 5 after the 5, node 20 after the first 3 (with node 10 also
        /// disabled), and node 0 after the second 3. Message boxes appear on the first two.
        /// </summary>
        private IEnumerator SelectMovableNode_CrossRoad()
        {
            if (this.loopCount == 0)
            {
                this.HideFinger();
                this.uiPlay.EnableUIPawnBtn(false, 0, 0);
                this.uiPlay.ShowTutorialMsgBox(this.GetNodeNGUIPos(5), new Vector3(-170, 150, 0));
                this.ShowFinger(this.GetNodePos(5), false, false);
            }
            else if (this.loopCount == 2)
            {
                this.HideFinger();
                this.uiPlay.EnableUIPawnBtn(false, 0, 1);
                this.DisableNode(10);
                this.uiPlay.ShowTutorialMsgBox(this.GetNodeNGUIPos(20), new Vector3(-170, 150, 0));
                this.ShowFinger(this.GetNodePos(20), false, false);
            }
            else
            {
                if (this.loopCount == 4)
                {
                    this.HideFinger();
                    this.uiPlay.EnableUIPawnBtn(false, 0, 2);
                    this.ShowFinger(this.GetNodePos(0), false, false);
                    this.listPlayer[0].ShowOnlyNode2 = false;
                }
                else
                {
                    this.NextState();
                }
            }
            yield return null;
        }

        /// <summary>
        /// Trace: carriage 0 starts on node 5, moves 3 to node 20, then 3 more to node 0. The NPC's
        /// carriage 1 starts on node 4 on turn 1 and moves 3 to node 7 on turn 3.
        /// </summary>
        private IEnumerator StartMove_CrossRoad()
        {
            this.HideFinger();
            if (this.loopCount == 0)
            {
                this.SetCarriage(0, 0, 0, 5, 5);
                this.CreateCarriage(this.onGAMoveDiceStart);
            }
            else if (this.loopCount == 2)
            {
                this.SetMoveDice(0, 3, 20);
                this.StartMove(this.onGAMoveDice);
            }
            else if (this.loopCount == 4)
            {
                this.SetMoveDice(0, 3, 0);
                this.StartMove(this.onGAMoveDice);
            }
            else if (this.loopCount == 1)
            {
                this.SetCarriage(1, 1, 0, 4, 4);
                this.CreateCarriage(this.onGAMoveDiceStart);
            }
            else if (this.loopCount == 3)
            {
                this.SetMoveDice(1, 3, 7);
                this.StartMove(this.onGAMoveDice);
            }
            yield return null;
        }

        /// <summary>
        /// Player turns 0 and 2 prepare the next roll and report steps 52 and 53; NPC turns only
        /// zoom out and count.
        /// </summary>
        private IEnumerator EndMove_CrossRoad()
        {
            if (this.loopCount < 4)
            {
                MonoSingleton<CameraController>.Instance.ZoomOut();
            }
            if (this.loopCount == 0)
            {
                this.SetDicesValue(0, 5, -2, -1);
                MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserTutorialStep(52);
            }
            else if (this.loopCount == 2)
            {
                this.SetDicesValue(0, 3, -2, -1);
                MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserTutorialStep(53);
            }
            else
            {
                if (this.loopCount == 4)
                {
                    // On the last turn the roll is prepared before carriage 0 is completed; the
                    // same wait as the other chapters follows, then step 54.
                    this.SetDicesValue(0, 3, -2, -1);
                    this.SetCompleteCarriage(0);
                    var length = this.CompleteCarriage(this.onGAComplete);
                    yield return new WaitForSeconds(length + Constants.MOVE_PAWN_CARD_DURATION + 0.5f);
                    MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserTutorialStep(54);
                    MonoSingleton<CameraController>.Instance.ZoomOut();
                    this.uiPlay.PawnCardHighlight(true);
                    this.uiPlay.PawnCardHighlight(false);
                    MonoSingleton<Board>.Instance.RestoreAllNodeLayer();
                }
            }
            this.loopCount++;
            // After turn 4 the counter resets, the camera zooms out, and after one second the four
            // nodes SetBoard hid (23, 24, 27, 28) are shown again. After another second a timed
            // message plays, and after 0.3 s more the chapter advances to EndTutorial_CrossRoad.
            if (this.loopCount > 4)
            {
                this.loopCount = 0;
                MonoSingleton<CameraController>.Instance.ZoomOut();
                yield return new WaitForSeconds(1f);
                MonoSingleton<Board>.Instance.GetNodeById(23).gameObject.SetActive(true);
                MonoSingleton<Board>.Instance.GetNodeById(24).gameObject.SetActive(true);
                MonoSingleton<Board>.Instance.GetNodeById(27).gameObject.SetActive(true);
                MonoSingleton<Board>.Instance.GetNodeById(28).gameObject.SetActive(true);
                yield return new WaitForSeconds(1f);
                yield return StartCoroutine(this.WaitForComment_2());
                yield return new WaitForSeconds(0.3f);
                this.NextState();
            }
            else
            {
                this.SetState(ePlayTutorialState.RollTheDice_CrossRoad);
            }
            yield return null;
        }

        /// <summary>
        /// Reports the crossroad chapter's last step and stops without calling NextState.
        /// </summary>
        private IEnumerator EndTutorial_CrossRoad()
        {
            MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserTutorialStep(55);
            yield return null;
        }

        /// <summary>
        /// Sets up the item chapter: reports step 71 and shows the item slots.
        /// </summary>
        private IEnumerator Comment_ItemAttack()
        {
            MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserTutorialStep(71);
            this.listPlayer[0].GetUIPlayerInfo().ActivePanelSkill(false);
            this.listPlayer[0].GetUIPlayerInfo().ActiveItemCardSlot(true);
            // Player 0 receives item cards 5, 9 and 8 in that order, with all three slots locked
            // until a step unlocks slot 0.
            this.listPlayer[0].SetItemCardIds(new int[]{5, 9, 8});
            this.listPlayer[0].GetUIPlayerInfo().LockItemCardSlot(0, true);
            this.listPlayer[0].GetUIPlayerInfo().LockItemCardSlot(1, true);
            this.listPlayer[0].GetUIPlayerInfo().LockItemCardSlot(2, true);
            this.listPlayer[0].GetUIPlayerInfo().ActivePanelSkill(false);

            // The NPC's pawns 0 and 1 are placed on nodes 5 and 27 as carriages 10 and 11, the
            // nodes player 0's rolls reach on turns 0 and 1. The extra true argument is passed to
            // CreateCarriage only for such pre-placed carriages.
            this.listPlayer[1].SetPawnPosition(0, 5);
            this.listPlayer[1].SetPawnPosition(1, 27);
            this.SetCarriage(10, 1, 0, 5, 5);
            this.CreateCarriage(this.onGAMoveDiceStart, true);
            this.SetCarriage(11, 1, 1, 3, 27);
            this.CreateCarriage(this.onGAMoveDiceStart, true);
            yield return StartCoroutine(this.WaitForComment_2());
            this.NextState();
        }

        /// <summary>
        /// Opens each of the three item turns: clears player 0's dice buff, starts the turn after
        /// the banner, hides the roll button and unlocks only item slot 0 with the finger on it.
        /// The roll button returns only in UseItemCard_ItemAttack. Turn 0 also shows the message
        /// box.
        /// </summary>
        private IEnumerator ExplainItemCard_ItemAttack()
        {
            this.listPlayer[0].InitDiceBufType();
            if (this.loopCount <= 2)
            {
                this.uiPlay.ShowMyturn();
                yield return new WaitForSeconds(Constants.SHOW_MY_TURN_TIME);
                this.BeginTurn(0, true);
                if (this.loopCount == 0)
                {
                    this.uiPlay.ShowTutorialMsgBox(this.listPlayer[0].GetUIPlayerInfo().m_itemCardIcon[0].transform.position, new Vector3(-80, 150, 0));
                }
                this.ShowFinger(this.listPlayer[0].GetUIPlayerInfo().GetItemCardSlotPos(0), false, false);
                this.listPlayer[0].ShowUIRollTheDice(false, 0f);
                this.listPlayer[0].GetUIPlayerInfo().LockItemCardSlot(0, false);
            }
            else
            {
                this.NextState();
            }
            yield return null;
        }

        /// <summary>
        /// Once the card view is open, all three slots are locked again, the message box closes and
        /// the finger moves to the card's OK button.
        /// </summary>
        private IEnumerator ShowItemCard_ItemAttack()
        {
            if (this.loopCount <= 2)
            {
                this.listPlayer[0].GetUIPlayerInfo().LockItemCardSlot(0, true);
                this.listPlayer[0].GetUIPlayerInfo().LockItemCardSlot(1, true);
                this.listPlayer[0].GetUIPlayerInfo().LockItemCardSlot(2, true);
                this.uiPlay.HideTutorialMsgBox();
                this.ShowFinger(this.uiPlay.GetItemCardOkPos(), false, false);
            }
            else
            {
                this.NextState();
            }
            yield return null;
        }

        /// <summary>
        /// Each turn discards from slot 0 the card id for that turn: 5, then 9, then 8, the order
        /// SetItemCardIds received them. It reports step 72, 74 or 76, brings the roll button back
        /// with a 0.5 argument and points at it.
        /// </summary>
        private IEnumerator UseItemCard_ItemAttack()
        {
            if (this.loopCount == 0)
            {
                this.listPlayer[0].SetDiscardItemCardSlot(0);
                this.listPlayer[0].DiscardItemCard(5);
                MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserTutorialStep(72);
                this.listPlayer[0].ShowUIRollTheDice(true, 0.5f);
                this.ShowFinger(this.rollTheDicePos, false, false);
            }
            else if (this.loopCount == 1)
            {
                this.listPlayer[0].SetDiscardItemCardSlot(0);
                this.listPlayer[0].DiscardItemCard(9);
                MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserTutorialStep(74);
                this.listPlayer[0].ShowUIRollTheDice(true, 0.5f);
                this.ShowFinger(this.rollTheDicePos, false, false);
            }
            else if (this.loopCount == 2)
            {
                this.listPlayer[0].SetDiscardItemCardSlot(0);
                this.listPlayer[0].DiscardItemCard(8);
                MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserTutorialStep(76);
                this.listPlayer[0].ShowUIRollTheDice(true, 0.5f);
                this.ShowFinger(this.rollTheDicePos, false, false);
            }
            else
            {
                this.NextState();
            }
            yield return null;
        }

        /// <summary>
        /// Seeds the first roll (5 and -2) on turn 0 only; later rolls come from
        /// EndMove_ItemAttack. It advances at once, with no wait.
        /// </summary>
        private IEnumerator RollTheDice_ItemAttack()
        {
            if (this.loopCount == 0)
            {
                this.SetDicesValue(0, 5, -2, -1);
            }
            this.NextState();
            yield return null;
        }

        /// <summary>
        /// On turn 2 the two-dice-sum buff is set before the dice show. The roll of 2 and 5
        /// prepared after turn 1 then gives 2 + 5 = 7, the distance StartMove_ItemAttack moves on
        /// that turn.
        /// </summary>
        private IEnumerator ShowDices_ItemAttack()
        {
            this.HideFinger();
            if (this.loopCount == 2)
            {
                this.listPlayer[0].SetItemCardDiceBufType(ePlayerDiceBufType.Dice_Two_Sum);
            }
            StartCoroutine(this.ShowDices(this.onDiceNumber));
            yield return null;
        }

        /// <summary>
        /// Turn 0 lets the player pick a pawn through pawn card 0. Turns 1 and 2 instead lock pawn
        /// index 0 and select pawn 0 directly, then stop its waiting effect after 0.1 s. Turn 2
        /// also sets the sum buff again before marking nodes.
        /// </summary>
        private IEnumerator ShowMovableNode_ItemAttack()
        {
            this.listPlayer[0].GetUIPlayerInfo().ShowAllArrow(true);
            this.listPlayer[0].LockSelect = false;
            if (this.loopCount == 0)
            {
                this.ShowFinger(this.uiPlay.GetPawnCardPos(0, 0), false, false);
                this.uiPlay.EnableUIPawnBtn(true, 0, 0);
                this.SetShowMovableNode(0);
            }
            else if (this.loopCount <= 2)
            {
                if (this.loopCount == 2)
                {
                    this.listPlayer[0].SetItemCardDiceBufType(ePlayerDiceBufType.Dice_Two_Sum);
                }
                this.SetShowMovableNode(0);
                this.listPlayer[0].LockPawnIndex[0] = true;
                this.listPlayer[0].SelectPawnInUpdateManual(this.listPlayer[0].GetPawn(0));
                yield return new WaitForSeconds(0.1f);
                this.listPlayer[0].GetPawn(0).StopEffWaitingOnBoard();
            }
            yield return null;
        }

        /// <summary>
        /// Turn 0 targets node 5. Turn 1 disables nodes 7, 9 and 22 and targets node 27, where NPC
        /// carriage 11 stands, reached with the 4 of the 4-and-2 roll. Turn 2 targets node 0.
        /// </summary>
        private IEnumerator SelectMovableNode_ItemAttack()
        {
            if (this.loopCount == 0)
            {
                this.HideFinger();
                this.uiPlay.EnableUIPawnBtn(false, 0, 0);
                this.uiPlay.ShowTutorialMsgBox(this.GetNodeNGUIPos(5), new Vector3(-170, 150, 0));
                this.ShowFinger(this.GetNodePos(5), false, false);
            }
            else if (this.loopCount == 1)
            {
                this.DisableNode(7);
                this.DisableNode(9);
                this.DisableNode(22);
                this.ShowFinger(this.GetNodePos(27), false, false);
            }
            else
            {
                if (this.loopCount == 2)
                {
                    this.ShowFinger(this.GetNodePos(0), false, false);
                }
            }
            yield return null;
        }

        /// <summary>
        /// Turn 0 creates carriage 0 on node 5 after the 5. Turn 1 moves it 4 to node 27, and turn
        /// 2 moves it 7 to node 0.
        /// </summary>
        private IEnumerator StartMove_ItemAttack()
        {
            this.HideFinger();
            if (this.loopCount == 0)
            {
                this.SetCarriage(0, 0, 0, 5, 5);
                this.CreateCarriage(this.onGAMoveDiceStart);
                this.uiPlay.HideTutorialMsgBox();
            }
            else if (this.loopCount == 1)
            {
                this.SetMoveDice(0, 4, 27);
                this.StartMove(this.onGAMoveDice);
            }
            else if (this.loopCount == 2)
            {
                this.SetMoveDice(0, 7, 0);
                this.StartMove(this.onGAMoveDice);
            }
            yield return null;
        }

        /// <summary>
        /// After turns 0 and 1, carriage 0 attacks the NPC carriage it landed on: 10 on node 5,
        /// then 11 on node 27. The step then waits for an outside NextState. Turn 2 has no target
        /// and advances at once.
        /// </summary>
        private IEnumerator Attack_ItemAttack()
        {
            if (this.loopCount == 0)
            {
                this.SetDeathMoveAt(0, 10);
                this.AttackCarriage(this.onGADeathMoveAt);
            }
            else if (this.loopCount == 1)
            {
                this.SetDeathMoveAt(0, 11);
                this.AttackCarriage(this.onGADeathMoveAt);
            }
            else
            {
                this.NextState();
            }
            yield return null;
        }

        /// <summary>
        /// Turn 0 prepares the roll 4 and 2 and reports step 73; turn 1 prepares 2 and 5 and
        /// reports step 75. Turn 2 completes carriage 0 with the usual wait, reports step 77 and
        /// restores the node layers.
        /// </summary>
        private IEnumerator EndMove_ItemAttack()
        {
            if (this.loopCount < 2)
            {
                MonoSingleton<CameraController>.Instance.ZoomOut();
            }
            if (this.loopCount == 0)
            {
                this.SetDicesValue(0, 4, 2, -1);
                MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserTutorialStep(73);
            }
            else if (this.loopCount == 1)
            {
                this.SetDicesValue(0, 2, 5, -1);
                MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserTutorialStep(75);
            }
            else
            {
                if (this.loopCount == 2)
                {
                    this.SetCompleteCarriage(0);
                    var length = this.CompleteCarriage(this.onGAComplete);
                    yield return new WaitForSeconds(length + Constants.MOVE_PAWN_CARD_DURATION + 0.5f);
                    MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserTutorialStep(77);
                    this.uiPlay.PawnCardHighlight(true);
                    this.uiPlay.PawnCardHighlight(false);
                    MonoSingleton<Board>.Instance.RestoreAllNodeLayer();
                    this.SetDicesValue(0, 5, -2, -1);
                }
            }
            this.loopCount++;
            // After turn 2 the counter resets, a timed message plays and the chapter advances to
            // EndTutorial_ItemAttack. Otherwise the loop restarts at ExplainItemCard_ItemAttack,
            // not at a roll step, because each turn here starts with an item card.
            if (this.loopCount > 2)
            {
                this.loopCount = 0;
                yield return StartCoroutine(this.WaitForComment_2());
                this.NextState();
            }
            else
            {
                this.SetState(ePlayTutorialState.ExplainItemCard_ItemAttack);
            }
            yield return null;
        }

        /// <summary>
        /// Clears the pawn-index lock that turns 1 and 2 set, then reports step 78.
        /// </summary>
        private IEnumerator EndTutorial_ItemAttack()
        {
            this.listPlayer[0].LockPawnIndex[0] = false;
            MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserTutorialStep(78);
            yield return null;
        }

        /// <summary>
        /// Sets up the skill chapter: reports step 91 and shows the skill panel and item slots.
        /// </summary>
        private IEnumerator Comment_UseSkill()
        {
            MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserTutorialStep(91);

            this.listPlayer[0].GetUIPlayerInfo().ActivePanelSkill(true);
            this.listPlayer[0].GetUIPlayerInfo().ActiveItemCardSlot(true);
            // Player 0 starts with 11 mana, and the chapter's changes trace as 11 - 8 = 3 after
            // the first skill, 3 + 2 = 5 after the item card, and 5 - 5 = 0 after the second
            // skill.
            this.listPlayer[0].AddMana(11, false, false);
            this.listPlayer[0].SetUIPawn(new byte[] { 0, 0, 0 }, new sbyte[] { 0, 0, 0 });
            this.listPlayer[0].SetItemCardIds(new int[]{15});
            this.listPlayer[0].GetUIPlayerInfo().lUIPawn[0].uiSkill.Active(true);
            this.listPlayer[0].UnlockSkillImmediate(0);
            this.listPlayer[0].GetUIPlayerInfo().lUIPawn[1].uiSkill.Active(true);
            this.listPlayer[0].UnlockSkillImmediate(1);
            this.listPlayer[0].GetUIPlayerInfo().InitManaForReEnter();
            this.listPlayer[0].GetUIPlayerInfo().LockItemCardSlot(0, true);
            this.listPlayer[0].GetUIPlayerInfo().LockItemCardSlot(1, true);
            this.listPlayer[0].GetUIPlayerInfo().LockItemCardSlot(2, true);

            // Player 0's pawns 0 and 1 go to nodes 3 and 12 as carriages 0 and 1, and the NPC's
            // pawn 0 goes to node 18 as carriage 10. PrevNode is set to the current node for pawn
            // 0 and for the NPC pawn.
            this.listPlayer[0].SetPawnPosition(0, 3);
            this.listPlayer[0].SetPawnPosition(1, 12);
            this.listPlayer[0].GetPawn(0).GetPositionData().PrevNode = this.listPlayer[0].GetPawn(0).GetCurNode();
            this.listPlayer[0].GetPawn(0).ShowEffActiveSkill();
            // Selection stays locked until SelectTarget_UseSkill opens it for the target pick.
            this.listPlayer[0].LockSelect = true;

            this.SetCarriage(0, 0, 0, 3, 3);
            this.CreateCarriage(this.onGAMoveDiceStart, true);
            this.SetCarriage(1, 0, 1, 2, 12);
            this.CreateCarriage(this.onGAMoveDiceStart, true);

            this.listPlayer[1].SetPawnPosition(0, 18);
            this.listPlayer[1].GetPawn(0).GetPositionData().PrevNode = this.listPlayer[1].GetPawn(0).GetCurNode();
            this.SetCarriage(10, 1, 0, 5, 18);
            this.CreateCarriage(this.onGAMoveDiceStart, true);

            yield return StartCoroutine(this.WaitForComment_2());
            this.NextState();
        }

        /// <summary>
        /// Pass 0 starts the turn, hides the roll button, then after 0.25 s points at pawn 0's
        /// skill button and highlights it. Pass 1, reached from UseItamCard_UseSkill, moves the
        /// highlight and finger to pawn 1's skill without starting a new turn.
        /// </summary>
        private IEnumerator ExplainUseSkill_UseSkill()
        {
            if (this.loopCount == 0)
            {
                this.uiPlay.ShowMyturn();
                yield return new WaitForSeconds(Constants.SHOW_MY_TURN_TIME);
                this.BeginTurn(0, true);
                this.uiPlay.ShowTutorialMsgBox(this.listPlayer[0].GetUIPlayerInfo().lUIPawn[0].uiSkill.btnSkillOn.transform.position, new Vector3(-100, 150, 0));
                this.listPlayer[0].ShowUIRollTheDice(false, 0f);
                yield return new WaitForSeconds(0.25f);
                this.ShowFinger(Helper.Get3DPosFromNGUIObj(MonoSingleton<PlaySceneMgr>.Instance.orthoCamera, this.listPlayer[0].GetUIPlayerInfo().lUIPawn[0].uiSkill.btnSkillOn.transform.position), false, false);
                this.listPlayer[0].GetUIPlayerInfo().lUIPawn[0].uiSkill.Highlight(true);
                this.listPlayer[0].GetUIPlayerInfo().lUIPawn[0].uiSkill.UpdateSkillInfo(this.listPlayer[0].GetPawn(0), true);
            }
            else if (this.loopCount == 1)
            {
                this.listPlayer[0].GetPawn(1).ShowEffActiveSkill();
                this.ShowFinger(Helper.Get3DPosFromNGUIObj(MonoSingleton<PlaySceneMgr>.Instance.orthoCamera, this.listPlayer[0].GetUIPlayerInfo().lUIPawn[1].uiSkill.btnSkillOn.transform.position), false, false);
                this.listPlayer[0].GetUIPlayerInfo().lUIPawn[0].uiSkill.Highlight(false);
                this.listPlayer[0].GetUIPlayerInfo().lUIPawn[1].uiSkill.Highlight(true);
                this.listPlayer[0].GetUIPlayerInfo().lUIPawn[1].uiSkill.UpdateSkillInfo(this.listPlayer[0].GetPawn(1), true);
            }
            yield return null;
        }

        /// <summary>
        /// Both passes put player 0 into SelectPawn with the NPC's pawn 0 preset as target and the
        /// finger on it. They report step 92 and then step 94, and clear the active-skill effect of
        /// the pawn whose skill is in use.
        /// </summary>
        private IEnumerator SelectTarget_UseSkill()
        {
            if (this.loopCount == 0)
            {
                MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserTutorialStep(92);
                this.uiPlay.HideTutorialMsgBox();
                this.ShowFinger(Helper.Get2DPosFrom3DPos(MonoSingleton<PlaySceneMgr>.Instance.orthoCamera, this.listPlayer[1].GetPawn(0).GetCenterPos(), false), false, false);
                this.listPlayer[0].LockSelect = false;
                this.listPlayer[0].SetState(Player.eState.SelectPawn);
                this.listPlayer[0].SetTargetPawn = this.listPlayer[1].GetPawn(0);
                this.listPlayer[0].GetPawn(0).HideEffActiveSkill();
            }
            else if (this.loopCount == 1)
            {
                MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserTutorialStep(94);
                this.ShowFinger(Helper.Get2DPosFrom3DPos(MonoSingleton<PlaySceneMgr>.Instance.orthoCamera, this.listPlayer[1].GetPawn(0).GetCenterPos(), false), false, false);
                this.listPlayer[0].LockSelect = false;
                this.listPlayer[0].SetState(Player.eState.SelectPawn);
                this.listPlayer[0].SetTargetPawn = this.listPlayer[1].GetPawn(0);
                this.listPlayer[0].GetPawn(1).HideEffActiveSkill();
            }
            yield return null;
        }

        /// <summary>
        /// Pass 0 zooms in on pawn 0, waits for the time PlayUseSkillAni returns, and swaps it with
        /// NPC carriage 10.
        /// </summary>
        private IEnumerator UseSkill_UseSkill()
        {
            if (this.loopCount == 0)
            {
                this.uiPlay.SetMsg(string.Empty, 0f);
                this.HideFinger();
                this.SetAllPawnTransparent(false, null);
                Pawn pawn = this.listPlayer[0].GetPawn(0);
                MonoSingleton<CameraController>.Instance.ZoomIn(pawn, true);
                yield return new WaitForSeconds(pawn.PlayUseSkillAni(0, 0));
                this.SetPositionChange(10, 0);
                this.PositionChange(this.onGAPositionChange);
                // The display is animated from 11 to 3, and the real AddMana(-8) follows 1.5 s
                // later, so both end on the same value.
                this.listPlayer[0].GetUIPlayerInfo().uiPlayerMana.PlayModify(Constants.EFF_Mana_DURATION * 0.55f, 11f, 3f);
                yield return new WaitForSeconds(1.5f);
                this.listPlayer[0].AddMana(-8, false, false);
                yield return new WaitForSeconds(1f);
                // After one more second the flow continues to the item-card steps.
                this.NextState();
            }
            else if (this.loopCount == 1)
            {
                // Pass 1 has pawn 1 attack the NPC's pawn 0 at range and animates mana from 5 to 0
                // before the AddMana(-5). After a timed message it jumps straight to
                // EndTutorial_UseSkill, past the item steps.
                this.uiPlay.SetMsg(string.Empty, 0f);
                this.HideFinger();
                this.SetAllPawnTransparent(false, null);
                Pawn pawn = this.listPlayer[0].GetPawn(1);
                MonoSingleton<CameraController>.Instance.ZoomIn(pawn, true);
                yield return new WaitForSeconds(pawn.PlayUseSkillAni(0, 1));
                this.listPlayer[0].GetPawn(1).StartRangeAttack(this.listPlayer[1].GetPawn(0));
                this.listPlayer[0].GetUIPlayerInfo().uiPlayerMana.PlayModify(Constants.EFF_Mana_DURATION * 0.55f, 5f, 0f);
                yield return new WaitForSeconds(1.5f);
                this.listPlayer[0].AddMana(-5, false, false);
                yield return new WaitForSeconds(1f);
                yield return StartCoroutine(this.WaitForComment_2());
                this.SetState(ePlayTutorialState.EndTutorial_UseSkill);
            }
            else
            {
                this.NextState();
            }
            yield return null;
        }

        /// <summary>
        /// Reached only on pass 0, since pass 1 jumps to the end. It points at item slot 0 and
        /// unlocks it, with the message box anchored at pawn 0's skill button plus an offset.
        /// </summary>
        private IEnumerator SelectItamCard_UseSkill()
        {
            if (this.loopCount == 0)
            {
                this.uiPlay.ShowTutorialMsgBox(this.listPlayer[0].GetUIPlayerInfo().lUIPawn[0].uiSkill.btnSkillOn.transform.position, new Vector3(60, -30, 0));
                this.ShowFinger(this.listPlayer[0].GetUIPlayerInfo().GetItemCardSlotPos(0), false, false);
                this.listPlayer[0].GetUIPlayerInfo().LockItemCardSlot(0, false);
            }
            yield return null;
        }

        /// <summary>
        /// Closes the message box and points at the card's OK button. The else branch advances
        /// without waiting.
        /// </summary>
        private IEnumerator ShowItemCard_UseSkill()
        {
            if (this.loopCount == 0)
            {
                this.uiPlay.HideTutorialMsgBox();
                this.ShowFinger(this.uiPlay.GetItemCardOkPos(), false, false);
            }
            else
            {
                this.NextState();
            }
            yield return null;
        }

        /// <summary>
        /// Reports step 93, animates mana from 3 to 5 and adds the matching 2 after 0.5 s.
        /// </summary>
        private IEnumerator UseItamCard_UseSkill()
        {
            if (this.loopCount == 0)
            {
                MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserTutorialStep(93);
                this.HideFinger();
                this.listPlayer[0].GetUIPlayerInfo().uiPlayerMana.PlayModify(Constants.EFF_Mana_DURATION * 0.55f, 3f, 5f);
                yield return new WaitForSeconds(0.5f);
                this.listPlayer[0].AddMana(2, false, false);
                // This chapter has no EndMove step, so the counter is advanced here before looping
                // back to ExplainUseSkill_UseSkill for pawn 1's skill.
                this.loopCount++;
                this.SetState(ePlayTutorialState.ExplainUseSkill_UseSkill);
            }
            yield return null;
        }

        /// <summary>
        /// Calls InitUILock for pawn indexes 0 to 2 and unlocks all three item slots, then reports
        /// step 95 without calling NextState.
        /// </summary>
        private IEnumerator EndTutorial_UseSkill()
        {
            this.listPlayer[0].InitUILock(0);
            this.listPlayer[0].InitUILock(1);
            this.listPlayer[0].InitUILock(2);
            this.listPlayer[0].GetUIPlayerInfo().LockItemCardSlot(0, false);
            this.listPlayer[0].GetUIPlayerInfo().LockItemCardSlot(1, false);
            this.listPlayer[0].GetUIPlayerInfo().LockItemCardSlot(2, false);
            MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserTutorialStep(95);
            yield return null;
        }

        /// <summary>
        /// Member order is the order NextState follows, and each name must equal a coroutine name
        /// in this class. The Start_ members of the later chapters are only seeded by InitTutorial,
        /// so the first NextState lands on that chapter's first real step. Each chapter's
        /// EndTutorial member is followed by the next chapter's Start member, but no EndTutorial
        /// step calls NextState.
        /// </summary>
        public enum ePlayTutorialState
        {
            Start,
            Intro,
            PawnCardIntro,
            ShowPath,
            RollTheDice,
            ShowDices,
            ShowMovableNode,
            SelectMovableNode,
            StartMove,
            EndMove,
            EndTutorial,
            Start_CombineBack,
            Comment_CombineBack,
            RollTheDice_CombineBack,
            ShowDices_CombineBack,
            ShowMovableNode_CombineBack,
            SelectMovableNode_CombineBack,
            StartMove_CombineBack,
            Combine_CombineBack,
            EndMove_CombineBack,
            EndTutorial_CombineBack,
            Start_CrossRoad,
            Comment_CrossRoad,
            RollTheDice_CrossRoad,
            ShowDices_CrossRoad,
            ShowMovableNode_CrossRoad,
            SelectMovableNode_CrossRoad,
            StartMove_CrossRoad,
            EndMove_CrossRoad,
            EndTutorial_CrossRoad,
            Start_ItemAttack,
            Comment_ItemAttack,
            ExplainItemCard_ItemAttack,
            ShowItemCard_ItemAttack,
            UseItemCard_ItemAttack,
            RollTheDice_ItemAttack,
            ShowDices_ItemAttack,
            ShowMovableNode_ItemAttack,
            SelectMovableNode_ItemAttack,
            StartMove_ItemAttack,
            Attack_ItemAttack,
            EndMove_ItemAttack,
            EndTutorial_ItemAttack,
            Start_UseSkill,
            Comment_UseSkill,
            ExplainUseSkill_UseSkill,
            SelectTarget_UseSkill,
            UseSkill_UseSkill,
            /// <summary>
            /// The spelling here must stay identical to the coroutine names SelectItamCard_UseSkill
            /// and UseItamCard_UseSkill, or string dispatch will not find them.
            /// </summary>
            SelectItamCard_UseSkill,
            ShowItemCard_UseSkill,
            UseItamCard_UseSkill,
            EndTutorial_UseSkill
        }
    }
}
