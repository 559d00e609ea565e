/*
 * Shows one owned item card in the player's card bar and opens it for use when clicked. Set swaps
 * the icon, plays a pickup particle when a card arrives in an empty slot, and Lock blocks clicks.
 */
using UnityEngine;

namespace DiceClient
{
    public class UIItemCardSlot : MonoBehaviour
    {
        public UISprite spIcon;
        public ParticleSystem m_psGet;

        private string m_emptySprName = "background_black";
        private Player m_player;
        private int m_itemCardId = 0;
        /// <summary>
        /// Passed to ShowUseItemCard, which stores it on the player as the discard slot.
        /// </summary>
        private int m_slot = -1; //0 ~ 2 (UIOwnItemCardPanel->Slot)

        private int m_beforeItemCardId = 0;

        /// <summary>
        /// Clears the icon but not m_itemCardId, so the previous card id still counts for clicks
        /// and for the next pickup check.
        /// </summary>
        public void SetSlot(int slot)
        {
            spIcon.spriteName = m_emptySprName;
            m_slot = slot;
        }

        /// <summary>
        /// An empty sprite name shows the empty background. Example: the slot held 0 and receives
        /// card 9 with an icon in Add mode, so the effect plays. Receiving 9 again, or any card in
        /// Use mode, plays nothing.
        /// </summary>
        public void Set(Player player, string sprName, int itemCardId, eShowItemCardType showItemCardType)
        {
            bool empty = string.IsNullOrEmpty(sprName);
            m_player = player;
            spIcon.spriteName = (empty == false) ? sprName : m_emptySprName;
            m_beforeItemCardId = m_itemCardId;
            m_itemCardId = itemCardId;

            if(m_beforeItemCardId <= 0 && showItemCardType == eShowItemCardType.Add && empty == false)
                PlayEffGet();
        }

        public void PlayEffGet()
        {
            if(m_beforeItemCardId == m_itemCardId)
                return;

            m_psGet.Play();
        }

        private bool m_lock = false;

        public void Lock(bool lockSlot)
        {
            m_lock = lockSlot;
        }

        /// <summary>
        /// Ignored when the slot has no card or is locked. Otherwise it opens the use view as the
        /// local player's own card.
        /// </summary>
        public void OnBtnClick()
        {
            if(m_itemCardId <= 0 || m_lock)
                return;
            m_player.GetUIPlay().ShowUseItemCard(m_player, m_itemCardId, m_slot, eShowItemCardType.Use, false);
        }
    }
}
