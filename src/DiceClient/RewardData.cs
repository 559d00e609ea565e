/*
 * Holds one reward as a kind, an item index and a quantity; the only constructor sets all three,
 * so the Card default is always replaced.
 */
using UnityEngine;

namespace DiceClient
{
    public class RewardData
    {
		public enum eRewardType
		{
			Gold	        = 1,	// 골드
			Dia	            = 2,	// 다이아
			Card	        = 3,	// 카드
		}
		public eRewardType state = eRewardType.Card;
        public int itemIndex;
        public int itemQty;

        public RewardData(eRewardType _state, int idx, int qty)
        {
            state = _state;
            itemIndex = idx;
            itemQty = qty;
        }
    }
}
