/*
 * Builds the level-up event panel by making sure the player's reward-level records exist, filling
 * a reusable grid with one entry per level-up table row, and setting the title and level labels.
 * Each entry's state comes from its stored reward record and the player's level. Clicking an entry
 * records it in curSelectData, ResponseLevelUpReward shows the reward popup for that entry, and
 * disabling the panel clears both the selection and the grid.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DiceClient
{
	public class UILevelUpEvent : MonoBehaviour
	{
		public UIReuseScrollView scrView = null;
		public UIReuseGrid grid = null;
	
		public UILabel lbEventTitle = null;
		public UILabel lbCurLevel = null;

		UILevelUpEventItemData curSelectData = null;


		public void Init()
		{
			// The records must exist before CreateLevelUpView, which reads listRewardLevelInfo by
			// index.
			if (MonoSingleton<GameMgr>.Instance.MyInfo.listRewardLevelInfo == null)
			{
				MonoSingleton<GameMgr>.Instance.MyInfo.InitRewardInfo();
			}

			CreateLevelUpView();
			UpdateInfo();
		}

		void OnDisable()          
		{
			curSelectData = null;

			grid.ClearItem();
			Relese();
		}
		
		public void Relese()
		{
		}

		void CreateLevelUpView()
		{
			GameObject viewPrefab = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/UI/Scene/Lobby/LevelUpReward.prefab");
			grid.m_ScrollViewPrefab = viewPrefab;
			grid.InitData(null);			
			// Empties rows left from an earlier build so entries are not duplicated.
			grid.ClearItem(false);
			
			List<LevelUpEventTable.Base.Param> levelUplist = MonoSingleton<GameMgr>.Instance.GameTableData.LevelUpEventData.Bases;
			
			int curCreateIndex = MonoSingleton<GameMgr>.Instance.MyInfo.Level;
			for (int i = 0; i < levelUplist.Count; i++)
			{
				LevelUpEventTable.Base.Param data = levelUplist[i];
				
				UILevelUpEventItemData _data = new UILevelUpEventItemData(data);
				// A claimed record wins over level; otherwise reaching the row's level makes it
				// Rewardable. Example: at level 5, an unclaimed level-5 row is Rewardable and a
				// level-10 row is InComplete. The reward records are indexed by table position i,
				// so both lists must line up.
				if (MonoSingleton<GameMgr>.Instance.MyInfo.listRewardLevelInfo[i].state == UserInfo.sRewardLevelInfo.RewardState.Complete)
				{
					_data.state = UILevelUpEventItemData.State.Complete;
				}
				else if (curCreateIndex >= data.Level)
				{
					_data.state = UILevelUpEventItemData.State.Rewardable;
				}
				else
				{
					_data.state = UILevelUpEventItemData.State.InComplete;
				}

				_data.callBackOnClick = GetReward;



				grid.AddItem(_data, false);
			}
			// Cells are refreshed once, after every row is added.
			grid.UpdateAllCellData();
		}
		
		void UpdateInfo()
		{
			UserInfo user = MonoSingleton<GameMgr>.Instance.MyInfo;

			lbEventTitle.text = NJGLocalization.Get("ui_levelupevent_title");
			lbCurLevel.text = string.Format(NJGLocalization.Get("ui_levelupevent_curlevel"), user.Level);
		}
		

		/// <summary>
		/// Only stores the clicked entry; ResponseLevelUpReward reads it later.
		/// </summary>
		void GetReward(UILevelUpEventItemData data)
		{
			curSelectData = data;
		}

		public void ResponseLevelUpReward(object obj)
		{
			// Any other object type gives null here, and that null goes on to the popup.
			List<RewardData> rewardList = obj as List<RewardData>;

			// curSelectData is set when a reward item is clicked and OnDisable resets it to null, so the
			// popup title depends on it being assigned before this response arrives.
			MonoSingleton<UIMgr>.Instance.ShowRewardPopup(string.Format(NJGLocalization.Get("ui_popup_levelupevent_reward"), curSelectData.data.Level), rewardList);
		}
	}
}
