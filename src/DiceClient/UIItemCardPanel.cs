/*
 * Runs the central item-card popup in three modes. The first shows one or two newly gained cards
 * for confirmation (Add). The second offers a held card for use (Use). The third briefly animates
 * a card that was just used (OnlyShow). ShowAddItemCards and ShowUseItemCard set the mode and fill
 * the UIItemCard children. Update then re-evaluates the OK button in Use mode and drives the Add
 * auto-confirm timer through UpdateTime. The panel's own OK button always forwards to the first
 * child card, which calls back into ConfirmAddItemCard or UseItemCard. m_player, m_itemCardId and
 * m_showItemCardType are shared state between these calls, so each Show method must run before
 * Update relies on them.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

namespace DiceClient
{
    public class UIItemCardPanel : MonoBehaviour
    {
        /// <summary>
        /// Awake reads two entries, so at least two cards are required. InitItemCardsPos indexes
        /// the two cached positions, so at most two are allowed.
        /// </summary>
        public UIItemCard[] m_uiItemCard;
        public UIGrid m_grid;
        public UIButton m_btnOk;
        public UILabel m_lbBtnOk;
        public GameObject m_panelMsg;
        public UILabel m_lbMsg;

        private int m_itemCardId = -1;
        private Player m_player;
        private eShowItemCardType m_showItemCardType;

        /// <summary>
        /// True only while an Add display for the local player is waiting to be confirmed
        /// automatically.
        /// </summary>
        private bool m_checkAutoHideTime = false;
        private float m_checkTime;

        /// <summary>
        /// Set by DirectionUseItemCard and cleared when its scale tween completes. While true,
        /// Update spins the first card.
        /// </summary>
        private bool m_rotate;

        private readonly string[] m_btnBgName = {
            "btn_chancecard_green",
            "btn_chancecard_blue",
            "button_rounded_green_small",
        };

        private readonly string[] m_okLabels = {
            "name_ok",
            "name_use",
            "name_discard",
        };

        /// <summary>
        /// Layout positions of the two cards captured in Awake. InitItemCardsPos uses them to undo
        /// the move made by DirectionUseItemCard.
        /// </summary>
        Vector3[] m_vItemCardsPos = {Vector3.zero, Vector3.zero };

        void Awake()
        {
            m_vItemCardsPos[0] = m_uiItemCard[0].transform.position;
            m_vItemCardsPos[1] = m_uiItemCard[1].transform.position;
        }

        public void Show(bool show)
        {
            gameObject.SetActive(show);
        }

        public bool IsActive()
        {
            return this.gameObject.activeSelf;
        }

        public void InitItemCardsPos()
        {
            for (int i = 0; i < m_uiItemCard.Length; i++)
            {
                m_uiItemCard[i].transform.position = m_vItemCardsPos[i];
            }
        }
        /// <summary>
        /// addItemCardIds may not be longer than m_uiItemCard. Ids of zero or below hide their
        /// card. StopAllCoroutines cancels a pending HideUseItemCard from an earlier OnlyShow
        /// display, which would otherwise close this panel partway through.
        /// </summary>
        public void ShowAddItemCards(Player player, int[] addItemCardIds)
        {
            m_player = player;
            m_showItemCardType = eShowItemCardType.Add;
            StopAllCoroutines();
            m_btnOk.gameObject.SetActive(true);
            Show(true);
            InitItemCardsPos();
            int showCardNum = 0;
            
            for (int i = 0; i < addItemCardIds.Length; i++)
            {
                if (addItemCardIds[i] > 0)
                {
                    m_uiItemCard[i].Set(m_player, this, addItemCardIds[i], eShowItemCardType.Add);
                    m_uiItemCard[i].gameObject.SetActive(true);
                    showCardNum++;
                }
                else
                {
                    m_uiItemCard[i].gameObject.SetActive(false);
                }
            }
            
            // Example: ids {12, 0} show one card and get the first background. Ids {12, 7} show
            // two cards and get the third.
            if(showCardNum == 2)
                m_btnOk.normalSprite = m_btnBgName[2];
            else
                m_btnOk.normalSprite = m_btnBgName[0];
            

            m_grid.Reposition();

            //우클릭했을 때 스킬 목록 떠 있는 상태에서 자동으로 넘어가는 현상 수정. 그냥 시간으로 체크.
            player.GetUIPlay().StartTimer(player, Constants.CHANCE_CARD_TIME);
            // Only the local player's client runs the auto-confirm timer, measured from this
            // moment in UpdateTime.
            if (player.IsMine)
            {
                m_checkAutoHideTime = true;
                m_checkTime = Time.timeSinceLevelLoad;
            }
            else
                m_checkAutoHideTime = false;
            
            m_lbBtnOk.text = NJGLocalization.Get(m_okLabels[(int)eShowItemCardType.Add]);

            m_lbMsg.text = NJGLocalization.GetBold("name_itemcard_get");
        }

        /// <summary>
        /// The OnlyShow branch returns before UpdateTime, so no auto-confirm can fire during the
        /// used-card animation.
        /// </summary>
        public void Update()
        {
            if (m_showItemCardType == eShowItemCardType.OnlyShow)
            {
                if (m_rotate)
                {
                    m_uiItemCard[0].transform.Rotate(new Vector3(0f, 0f, 20f));
                }
                return;
            }

            // Use mode re-checks the OK button every frame, because dice state, board nodes and
            // pawns can change while the panel is open.
            if (m_showItemCardType == eShowItemCardType.Use)
            {
                var ignore = MonoSingleton<GameMgr>.Instance.IsTutorial();
                //튜툐리얼 이면 패스.
                if (!ignore && m_player != null && m_player.IsMine && !m_player.IsAuto)
                {
                    var disableOkBtn = CheckDisableOkBtn();
                    if (disableOkBtn)
                    {
                        m_btnOk.gameObject.SetActive(false);
                    }
                    else
                    {
                        m_btnOk.gameObject.SetActive(true);
                    }
                }
            }

            UpdateTime();
        }

        /// <summary>
        /// Confirms automatically while OK is visible. It fires at once for an auto-playing player,
        /// otherwise once CHANCE_CARD_TIME seconds have passed since ShowAddItemCards.
        /// </summary>
        void UpdateTime()
        {
            if (m_checkAutoHideTime && m_btnOk.gameObject.activeSelf)
            {
                if (m_player.IsAuto
                    || (!m_player.IsAuto && (Time.timeSinceLevelLoad - m_checkTime) >= Constants.CHANCE_CARD_TIME))
                    ConfirmAddItemCard();
            }
        }

        /// <summary>
        /// If the player must discard, it opens the discard view instead of finishing. Only the
        /// non-discard path updates the player's card icon and unlocks the game server. Clearing
        /// the flag stops UpdateTime from confirming a second time.
        /// </summary>
        public void ConfirmAddItemCard()
        {
            if (m_player.HasDicardItemCard())
            {
                m_player.GetUIPlay().ShowDiscardItemCards(m_player);
            }
            else
            {
                m_player.GetUIPlayerInfo().SetItemCardIcon(eShowItemCardType.Add);
                MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
            }
                
            m_checkAutoHideTime = false;
            Show(false);
        }

        /// <summary>
        /// Always shows only the first card. The slot is stored on the player as the discard slot.
        /// </summary>
        public void ShowUseItemCard(Player player, int itemCardId, int itemCardSlot,  eShowItemCardType showItemCardType, bool usedByOtherPlayer)
        {
            m_player = player;
            m_itemCardId = itemCardId;
            m_showItemCardType = showItemCardType;
            Show(true);

            m_player.SetDiscardItemCardSlot(itemCardSlot);
            m_uiItemCard[0].Set(player, this, itemCardId, showItemCardType);
            m_uiItemCard[0].gameObject.SetActive(true);
            m_uiItemCard[1].gameObject.SetActive(false);
            m_grid.Reposition();
            m_btnOk.normalSprite = m_btnBgName[1];
            m_lbBtnOk.text = NJGLocalization.Get(m_okLabels[(int)eShowItemCardType.Use]);
            m_btnOk.gameObject.SetActive(true);
            m_panelMsg.SetActive(true);

            // The sound plays even when the record is missing. A missing record returns before the
            // animation, the auto-hide and the tutorial step.
            if (showItemCardType == eShowItemCardType.OnlyShow)
            {
                var record = MonoSingleton<GameMgr>.Instance.GameTableData.ItemCardData.FindBase(m_itemCardId);
                MonoSingleton<SoundManager>.Instance.PlayOnce("orderingcardmove", 1f);
                if (record == null)
                    return;
                m_btnOk.gameObject.SetActive(false);
                // The message names the card only when another player used it. For the local
                // player it stays hidden.
                if (usedByOtherPlayer)
                {
                    m_lbMsg.text = string.Format(NJGLocalization.GetBold("name_itemcard_use"), NJGLocalization.GetBold(record.Name));
                }
                else
                {
                    m_panelMsg.SetActive(false);
                }
                // The card flies in and the panel hides itself after 2 seconds, with no OK button.
                DirectionUseItemCard();
                StartCoroutine(HideUseItemCard(2.0f));
            }
            else if (showItemCardType == eShowItemCardType.Use)
            {
                var disableOkBtn = CheckDisableOkBtn();
                // The tutorial always keeps OK available, regardless of game state. The message
                // panel is hidden either way.
                if (MonoSingleton<GameMgr>.Instance.IsTutorial())
                {
                    disableOkBtn = false;
                }

                if (disableOkBtn)
                {
                    m_panelMsg.SetActive(false);
                    m_btnOk.gameObject.SetActive(false);
                }
                else
                {
                    m_panelMsg.SetActive(false);
                }
            }

            // The tutorial is advanced whenever a card is shown, except after the OnlyShow early
            // return.
            if (MonoSingleton<GameMgr>.Instance.IsTutorial())
            {
                MonoSingleton<BasePlayScene>.Instance.NextState();
            }
        }

        /// <summary>
        /// Starts the first card at the player's remaining-card panel, scaled to zero and tilted 30
        /// degrees. It then tweens the card to the panel centre and full size over 0.25 s. Update
        /// rotates the card 20 degrees per frame until OnComplete resets the rotation and shows the
        /// message.
        /// </summary>
        public void DirectionUseItemCard()
        {
            m_panelMsg.SetActive(false);

            m_rotate = true;

            m_uiItemCard[0].transform.position = m_player.GetUIPlayerInfo().m_panelRemainCard.transform.position;

            m_uiItemCard[0].transform.localScale = Vector3.zero;
            m_uiItemCard[0].transform.localEulerAngles = new Vector3(0f, 0f, 30f);

            m_uiItemCard[0].transform.DOLocalMove(Vector3.zero, 0.25f);
            m_uiItemCard[0].transform.DOScale(1, 0.25f).OnComplete(() => {
                m_uiItemCard[0].transform.localRotation = Quaternion.identity;
                m_rotate = false;
                m_panelMsg.SetActive(true);
            });
        }


        /// <summary>
        /// Returns true when OK should be hidden. A missing id or record leaves OK enabled. Any
        /// check is skipped while the dice-roll UI is inactive, and OK is then disabled.
        /// </summary>
        private bool CheckDisableOkBtn()
        {
            if (m_itemCardId <= 0)
                return false;

            var itemcardData = MonoSingleton<GameMgr>.Instance.GameTableData.ItemCardData.FindBase(m_itemCardId);
            if(itemcardData == null)
                return false;

            var disableOkBtn = false;
            
            if (m_player.GetUIPlay().IsActiveUIRollTheDice())
            {
                // A Type 1 card is blocked after the player has used a Move card. It is also
                // blocked under a dice-control buff, and that case returns immediately without
                // checking the target.
                if(m_player.UsedItemCardType == eItemCardType.Move && itemcardData.Type == 1)
                        disableOkBtn = true;
                else
                {
                    if (m_player.DiceBufType == ePlayerDiceBufType.DiceControl_Small
                        || m_player.DiceBufType == ePlayerDiceBufType.DiceControl_Large)
                    {
                        if (itemcardData.Type == 1)
                        {
                            disableOkBtn = true;
                            return disableOkBtn;
                        }
                    }
                        
                    var targetSelect = (eItemCardTargetSelect)itemcardData.TargetSelect;
                    // Target checks match UIItemCard.SetItemCard. There must be an active own pawn
                    // for StealthPawn, an empty node for InstallObstacle, and at least one
                    // demining node for DeminingObstacle.
                    switch (targetSelect)
                    {
                        case eItemCardTargetSelect.StealthPawn:
                            var pawns = m_player.FindActivePawns(Player.eSelectPawnState.MyPawn);
                            if (pawns == null || pawns.Count <= 0)
                                disableOkBtn = true;
                            break;
                        case eItemCardTargetSelect.InstallObstacle:
                            if (!MonoSingleton<Board>.Instance.HasEmptyNode())
                                disableOkBtn = true;
                            break;
                        case eItemCardTargetSelect.DeminingObstacle:
                            if (MonoSingleton<Board>.Instance.GetDeminingNodeCount() <= 0)
                                disableOkBtn = true;
                            break;
                    }
                }
            }
            else
            {
                disableOkBtn = true;
            }

            return disableOkBtn;
        }

        /// <summary>
        /// Started only for OnlyShow displays. ShowAddItemCards cancels it.
        /// </summary>
        IEnumerator HideUseItemCard(float delay)
        {
            yield return new WaitForSeconds(delay);
            Show(false);
        }

        public void UseItemCard(int itemCardId)
        {
            m_player.UseItemCard(itemCardId);
            Show(false);
        }

        /// <summary>
        /// Converts the NGUI button into a 3D position through Helper.
        /// </summary>
        public Vector3 GetBtnOkPos()
        {
            return Helper.Get3DPosFromNGUIObj(m_btnOk.gameObject);
        }

        /// <summary>
        /// The panel's OK acts as the first card's OK. In Add mode with two cards, it therefore
        /// confirms both through ConfirmAddItemCard.
        /// </summary>
        public void OnBtnOk()
        {
            m_uiItemCard[0].OnBtnOK();
        }

    }
}
