/*
 * Lays out reward cards at the end of a game and reveals them one by one. Six card items are
 * created once and reused. Each Set parks all of them hidden under this transform, then moves
 * cards into the grid in order: a time-box card if one was won, a gold card if gold is nonzero,
 * then cards for nonzero entries of rewardItemIndexs. cardSlotIndex ends as the number of cards
 * placed. After Reposition those cards are hidden again, and IEPlayRward shows them 0.3 s apart
 * with an animation and a sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace DiceClient
{
	public class UIResultReward : MonoBehaviour {
		
		public UIGrid grid;
		public GameObject goBtn;

		UIRewardCardItem[] lUIRewardCardItem;
		
		int cardSlotIndex = 0;

		public void Set(sOnEndGame onEndGame)
		{
			if(lUIRewardCardItem == null)
			{
				// Six slots are the most cards this screen can show.
				lUIRewardCardItem = new UIRewardCardItem[6];
				for(int i = 0; i < lUIRewardCardItem.Length; i++)
				{
					GameObject o = ResourceMgr.Instance.Instantiate("Prefab/UI/Scene/Play/UIRewardCardItem.prefab", false);
					lUIRewardCardItem[i] = o.GetComponent<UIRewardCardItem>();
					Transform t = o.transform;
					t.parent = grid.transform;
					t.localPosition = Vector3.zero;
					t.localRotation = Quaternion.identity;
					t.localScale = Vector3.one;
					o.layer = grid.gameObject.layer;
				}
			}

			grid.Reposition();

			for(int i = 0; i < lUIRewardCardItem.Length; i++)
			{
				// IsInit keeps each reused item from being initialised twice.
				if(false == lUIRewardCardItem[i].IsInit)
				{
					lUIRewardCardItem[i].Init();
				}
			}

			long gold = onEndGame.battleReward.gold;
			
			// Retreive reward info from battleReward
			int index = 0;
			cardSlotIndex = 0;
			for(int i = 0; i < lUIRewardCardItem.Length; i++)
			{
				NGUITools.SetActive(lUIRewardCardItem[i].gameObject, false);
				// Moving a card out of the grid leaves it out of the grid's layout until it is
				// placed again.
				lUIRewardCardItem[i].transform.parent = this.transform;
			}

			if(onEndGame.battleReward.winTimeBoxIndex > 0 && 
			   onEndGame.battleReward.timeBoxSlot >= -1)
			{
				RewardBoxTable.Base.Param boxInfo = 
					GameMgr.Instance.GameTableData.GetBoxInfo(onEndGame.battleReward.winTimeBoxIndex);
				NGUITools.SetActive(lUIRewardCardItem[index].gameObject, true);
				lUIRewardCardItem[index].transform.parent = grid.transform;
				lUIRewardCardItem[index].Set(GoodsType.Box, 
				                             onEndGame.battleReward.winTimeBoxIndex, 
				                             1);
				index++;
			}

			if(gold != 0)
			{
				NGUITools.SetActive(lUIRewardCardItem[index].gameObject, true);
				lUIRewardCardItem[index].transform.parent = grid.transform;
				lUIRewardCardItem[index].Set(GoodsType.Gold, -1, (int)gold);
				index++;
			}
			
			cardSlotIndex += index;
			// Item cards fill the slots left after the box and gold cards, and the loop stops at
			// the sixth slot. With a box and gold card, index is 2, so at most four item entries
			// are read. Zero entries are skipped, and each placed card takes the next free slot,
			// cardSlotIndex.
			for(int i = 0; i < 5; i++)
			{
				if(lUIRewardCardItem.Length <= i + index)
				{
					break;
				}

				if(onEndGame.battleReward.rewardItemIndexs[i] == 0)
				{
					NGUITools.SetActive(lUIRewardCardItem[i + index].gameObject, false);
				}
				else
				{
					int rewardItemIndex = onEndGame.battleReward.rewardItemIndexs[i];
					GoodsType goodsType = GameMgr.Instance.GameTableData.GetCardType(rewardItemIndex);
				
					lUIRewardCardItem[cardSlotIndex].transform.parent = grid.transform;
					lUIRewardCardItem[cardSlotIndex].Set(goodsType, 
					                                     rewardItemIndex, 
					                                     onEndGame.battleReward.rewardItemQtys[i]);
					cardSlotIndex++;
				}
			}

			// Positions are computed while the cards are in the grid; they are then hidden so the
			// coroutine can reveal them in turn.
			grid.Reposition();

			for(int i = 0; i < cardSlotIndex; i++)
			{
				lUIRewardCardItem[i].gameObject.SetActive(false);
			}

			StartCoroutine(IEPlayRward());

			// In tutorial the touch pointer is placed over the result button.
			if(GameMgr.Instance.IsTutorial())
			{
				GameObject goTutorialTouch = UIMgr.Instance.GetCurrentUI<UIPlayResult_2>().goTutorialTouch;
				goTutorialTouch.SetActive(true);
				goTutorialTouch.transform.position = goBtn.transform.position;
			}
		}

		IEnumerator IEPlayRward()
		{
			for(int i = 0; i < cardSlotIndex; i++)
			{
				lUIRewardCardItem[i].gameObject.SetActive(true);
				lUIRewardCardItem[i].GetComponentInChildren<Animation>().Play();
				SoundManager.Instance.PlayOnce("ui_reward_cardmove");
				yield return new WaitForSeconds(0.3f);
			}
		}
	}
}
