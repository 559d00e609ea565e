/*
 * Shows a player's item cards so one can be picked for discarding. ShowOwnItemCards fills one card
 * widget per id, passes this panel to each one, and starts the player's action timer.
 * DiscardItemCard stores the slot on the player, sends the discard request and hides the panel.
 */
using UnityEngine;

namespace DiceClient
{
    public class UIOwnItemCardPanel : MonoBehaviour
    {
        public UIItemCard[] m_uiItemCards;
        public UIGrid m_grid;

        Player m_player;

        public void Show(bool show)
        {
            gameObject.SetActive(show);

            if (show == false)
                HideItemCards();
        }

        void HideItemCards()
        {
            for (int i = 0; i < m_uiItemCards.Length; ++i)
            {
                m_uiItemCards[i].gameObject.SetActive(false);
            }
        }

        public void SetPlayer(Player player)
        {
            m_player = player;
        }

        public void ShowOwnItemCards(Player player, int[] itemCardIds, eShowItemCardType itemCardType)
        {
            m_player = player;

            gameObject.SetActive(true);
            HideItemCards();

            // itemCardIds must not hold more entries than m_uiItemCards; widgets it does not fill
            // stay hidden from the HideItemCards call above.
            for (int i = 0; i < itemCardIds.Length; ++i)
            {
                m_uiItemCards[i].Set(player, this, itemCardIds[i], itemCardType, i);
                m_uiItemCards[i].gameObject.SetActive(true);
            }

            m_grid.Reposition();
            player.GetUIPlay().StartTimer(player, Constants.ACTION_TIME);
        }

        public void DiscardItemCard(int itemCardId, int itemCardSlot)
        {
            m_player.SetDiscardItemCardSlot(itemCardSlot);
            MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqDiscardItemCard(itemCardId);
            gameObject.SetActive(false);
        }
    }
}
