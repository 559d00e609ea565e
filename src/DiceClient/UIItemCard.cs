/*
 * Builds one item-card view from the game's item-card table and forwards OK and close presses to
 * whichever panel created it. Each public Set overload records the owning panel and player and
 * then calls SetItemCard. SetItemCard fills the texts and icon and decides which buttons are
 * visible. OnBtnOK later uses the stored panel kind and display type to choose the callback. The
 * table record is looked up once, when the card is set. Button availability is re-checked only
 * when the card is set again.
 */
using UnityEngine;

namespace DiceClient
{
    public class UIItemCard : MonoBehaviour
    {

        /// <summary>
        /// Records which panel set this card, so OnBtnOK knows which of the two panel references
        /// was filled in.
        /// </summary>
        public enum eOnPanel {
            UIItemCardPanel,
            UIOwnItemCardPanel,
        }

        public UILabel lbName;
        public UILabel lbName2;
        public UILabel lbDec;
        public UISprite spIcon;
        public UIButton btnOk;
        public UISprite spBtnOkBG;
        public UILabel m_lbOk;
        public UIButton btnClose;

        /// <summary>
        /// These three arrays are indexed by the integer value of eShowItemCardType. Any type other
        /// than OnlyShow must therefore map to 0–2.
        /// </summary>
        private readonly string[] m_bgSprName = {
            "btn_chancecard_green",
            "btn_chancecard_blue",
            "btn_chancecard_red",
        };

        private readonly string[] m_okLabels = {
            "name_ok",
            "name_use",
            "name_discard",
        };

        /// <summary>
        /// Indexed by the record's Type minus one, so Type must be 1–3.
        /// </summary>
        private readonly string[] m_typeLables = {
            "name_itemcard_movetype",
            "name_itemcard_traptype",
            "name_itemcard_assistanttype",
        };

        private Player m_player;
        private eOnPanel m_onPanel;
        private UIItemCardPanel m_uiItemCardPanel;
        private UIOwnItemCardPanel m_uiOwnItemCardPanel;

        private int itemCardID;
        private eShowItemCardType m_itemCardType;
        /// <summary>
        /// Only meaningful when the card was set from UIOwnItemCardPanel. It is passed back on
        /// discard.
        /// </summary>
        private int m_itemCardSlot;

        /// <summary>
        /// Binds the card to the item-card panel. m_itemCardSlot is left unchanged, because this
        /// panel never discards.
        /// </summary>
        public void Set(Player player, UIItemCardPanel uiItemCardPanel, int _itemCardID, eShowItemCardType _itemCardType)
        {
            m_player = player;
            m_uiItemCardPanel = uiItemCardPanel;
            m_onPanel = eOnPanel.UIItemCardPanel;
            SetItemCard(_itemCardID, _itemCardType);
        }

        /// <summary>
        /// Binds the card to the owned-cards panel and stores the slot the card came from, for the
        /// discard callback.
        /// </summary>
        public void Set(Player player, UIOwnItemCardPanel uiOwnItemCardPanel, int _itemCardId, eShowItemCardType _itemCardType, int _itemCardSlot)
        {
            m_player = player;
            m_uiOwnItemCardPanel = uiOwnItemCardPanel;
            m_onPanel = eOnPanel.UIOwnItemCardPanel;
            m_itemCardSlot = _itemCardSlot;
            SetItemCard(_itemCardId, _itemCardType);
        }

        /// <summary>
        /// Stores the id and type first, so OnBtnOK still has them even if the table lookup fails
        /// and the method returns early.
        /// </summary>
        void SetItemCard(int _itemCardID, eShowItemCardType _itemCardType)
        {
            itemCardID = _itemCardID;
            m_itemCardType = _itemCardType;

            var record = MonoSingleton<GameMgr>.Instance.GameTableData.ItemCardData.FindBase(itemCardID);
            if (record == null)
                return;

            var cardType = (int)m_itemCardType;

            // A record Type outside 1–3 would index past m_typeLables.
            lbName.text = NJGLocalization.GetBold(record.Name);
            lbName2.text = NJGLocalization.GetBold(m_typeLables[record.Type - 1]);
            lbDec.text = NJGLocalization.GetBold(record.Explain);

            // OnlyShow has no OK button to label, so it skips the arrays indexed by the display
            // type.
            if (_itemCardType != eShowItemCardType.OnlyShow)
            {
                if (m_lbOk != null)
                    m_lbOk.text = NJGLocalization.GetBold(m_okLabels[cardType]);

                if (spBtnOkBG != null)
                    spBtnOkBG.spriteName = m_bgSprName[cardType];
            }
            

            spIcon.spriteName = record.Icon;

            // Both buttons are re-enabled first because the card object is reused. A previous
            // OnlyShow or disabled state would otherwise stick.
            if (btnOk != null)
                btnOk.gameObject.SetActive(true);
            if (btnClose != null)
                btnClose.gameObject.SetActive(true);
            if (_itemCardType == eShowItemCardType.OnlyShow)
            {
                if (btnOk != null)
                    btnOk.gameObject.SetActive(false);
                if (btnClose != null)
                    btnClose.gameObject.SetActive(false);
                return;
            }

            var disableOkBtn = false;
            
            // For Use, OK is removed when the dice-roll UI is not active. It is also removed when
            // the card's target cannot currently exist. Example: an InstallObstacle card on a
            // board where HasEmptyNode returns false loses its OK button, but close stays
            // available.
            if (_itemCardType == eShowItemCardType.Use)
            {
                var targetSelect = (eItemCardTargetSelect)record.TargetSelect;
                if(m_player.GetUIPlay().IsActiveUIRollTheDice())
                {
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
                else
                {
                    disableOkBtn = true;
                }

                if (disableOkBtn && btnOk != null)
                {
                    btnOk.gameObject.SetActive(false);
                }

                if (btnClose != null)
                    btnClose.gameObject.SetActive(true);
            }
            else
            {
                if (btnClose != null)
                    btnClose.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Panel and type together pick the callback. Combinations not listed in either switch do
        /// nothing, such as Discard on the item-card panel or OnlyShow anywhere.
        /// </summary>
        public void OnBtnOK()
        {
            if (m_onPanel == eOnPanel.UIItemCardPanel)
            {
                switch (m_itemCardType)
                {
                    case eShowItemCardType.Add:
                        m_uiItemCardPanel.ConfirmAddItemCard();
                        break;
                    case eShowItemCardType.Use:
                        m_uiItemCardPanel.UseItemCard(itemCardID);
                        break;
                }
            }
            else if (m_onPanel == eOnPanel.UIOwnItemCardPanel)
            {
                switch (m_itemCardType)
                {
                    case eShowItemCardType.Discard:
                        m_uiOwnItemCardPanel.DiscardItemCard(itemCardID, m_itemCardSlot);
                        break;
                }
            }
        }

        /// <summary>
        /// Closing is honoured only for Use cards outside the tutorial. It hides the item-card
        /// panel rather than this card.
        /// </summary>
        public void OnBtnClose()
        {
            if (m_itemCardType != eShowItemCardType.Use || MonoSingleton<GameMgr>.Instance.IsTutorial())
                return;
            m_uiItemCardPanel.Show(false);
        }

        

    }
}
