/*
 * Defines the per-row data and the cell view for the level-up reward list. The data object carries
 * a table row, its claim state and a click callback set by the owning panel. UpdateData reads it
 * to write the level label, pack present rewards into the icon slots and set the button and
 * completed marker by state. OnClickReward hands the stored data back through the callback, so
 * clicks are only forwarded after UpdateData has run.
 */
using UnityEngine;

namespace DiceClient
{
	public class UILevelUpEventItemData : IReuseCellData
	{
		public int m_Index = 0;
		public int Index { get { return m_Index; } set { m_Index = value; } }
		
		public delegate void CallBackOnClick(UILevelUpEventItemData data);
		public CallBackOnClick callBackOnClick = null;

		public LevelUpEventTable.Base.Param data = null;
		
		public UILevelUpEventItemData(LevelUpEventTable.Base.Param data)
		{
			this.data = data;
		}

		public enum State
		{
			InComplete,		// 미달성
			Rewardable,		// 보상가능
			Complete		// 수령완료
		}
		/// <summary>
		/// Stays InComplete unless the owning panel sets it while building the list.
		/// </summary>
		public State state = State.InComplete;
	}

	public class UILevelUpEventItem : UIReuseScrollViewCell
	{
		public UILabel lbLevel = null;

		public UISprite[] lIconItem = null;
		public UILabel[] lLbItem = null;

		public GameObject goComplete = null;
		public UIButton btnReward = null;
		public UILabel lbReward = null;

		/// <summary>
		/// Replaced on every UpdateData, because a reused cell can show a different row each time.
		/// </summary>
		UILevelUpEventItemData itemData = null;



		public override void UpdateData(IReuseCellData CellData)
		{
			itemData = CellData as UILevelUpEventItemData;
			LevelUpEventTable.Base.Param data = itemData.data;
			
			lbLevel.text = string.Format(NJGLocalization.Get("ui_levelupevent_rewardlevel"), data.Level);


			// Rewards are tried in order gold, dia, then items 1 to 4, and no more than four slots
			// are filled. Example: with gold, dia, item1, item2 and item3 all set, four slots are
			// filled and item3 is not shown.
			int iMax = 4;
			int iCount = 0;
			if (iMax > iCount)
			{
				if ( data.RewardGold > 0)
				{
					lIconItem[iCount].spriteName = "Gold";
					// "n0" adds the culture's group separators and drops decimals, e.g. 12000
					// shows as 12,000.
					lLbItem[iCount].text = data.RewardGold.ToString("n0");
					// Slots are packed, so a zero reward leaves no gap. Slots past iCount are
					// hidden once all rewards are placed.
					iCount++;
				}
			}

			if (iMax > iCount)
			{
				if (data.RewardDia > 0)
				{
					lIconItem[iCount].spriteName = "Dia";
					lLbItem[iCount].text = data.RewardDia.ToString();
					iCount++;
				}
			}

			if (iMax > iCount)
			{
				// An item counts as present when its ID is above zero, but the slot shows its
				// quantity field under a shared stamina icon.
				if (data.RewardItem1 > 0)
				{
					lIconItem[iCount].spriteName = "StaminaIcon";
					lLbItem[iCount].text = data.RewardItem1Qty.ToString();
					iCount++;
				}
			}
			
			if (iMax > iCount)
			{
				if (data.RewardItem2 > 0)
				{
					lIconItem[iCount].spriteName = "StaminaIcon";
					lLbItem[iCount].text = data.RewardItem2Qty.ToString();
					iCount++;
				}
			}

			if (iMax > iCount)
			{
				if (data.RewardItem3 > 0)
				{
					lIconItem[iCount].spriteName = "StaminaIcon";
					lLbItem[iCount].text = data.RewardItem3Qty.ToString();
					iCount++;
				}
			}
			
			if (iMax > iCount)
			{
				if (data.RewardItem4 > 0)
				{
					lIconItem[iCount].spriteName = "StaminaIcon";
					lLbItem[iCount].text = data.RewardItem4Qty.ToString();
					iCount++;
				}
			}
						
			for (int i = 0; i < lIconItem.Length; i++)
				lIconItem[i].enabled = i < iCount;
			for (int i = 0; i < lLbItem.Length; i++)
				lLbItem[i].enabled = i < iCount;

			switch(itemData.state)
			{
				case UILevelUpEventItemData.State.InComplete:
					{
						btnReward.isEnabled = false;

						lbReward.text = NJGLocalization.Get("name_unaccomplished");
						goComplete.SetActive(false);
					}
					break;
				case UILevelUpEventItemData.State.Rewardable:
					{
						btnReward.isEnabled = true;							
						
						lbReward.text = NJGLocalization.Get("name_receive");
						goComplete.SetActive(false);
					}
					break;
				// lbReward is left unchanged here, and goComplete is shown instead.
				case UILevelUpEventItemData.State.Complete:
					{
						btnReward.isEnabled = false;
						
						goComplete.SetActive(true);
					}
					break;
			}			
		}

		public void OnClickReward()
		{
			// Returns when no data has been bound yet or the row has no callback.
			if (itemData == null)
				return;
			
			if (itemData.callBackOnClick == null)
				return;
			
			itemData.callBackOnClick(itemData);
		}
	}
}
