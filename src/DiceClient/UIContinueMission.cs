/*
 * Fills a reusable scroll grid with eleven mission entries built from one item prefab, and opens a
 * reward popup when an entry's reward is clicked.
 */
using UnityEngine;
using DiceClient;

namespace DiceClient
{
	public class UIContinueMission : MonoBehaviour
	{
		public UIReuseScrollView scrollView;
		public UIReuseGrid grid;

		public void Init()
		{
			// The instantiated prefab becomes the grid's template; the grid is then initialised
			// and cleared before entries are added.
			GameObject goAchievementItem = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/UI/Scene/Lobby/UIItems/ContinueMissionItem.prefab", true);
			grid.m_ScrollViewPrefab = goAchievementItem;
			grid.InitData(null);
			grid.ClearItem();

			for(int i = 0; i < 11; i++)
			{
				// Names run from "1번 미션" to "11번 미션" because i starts at 0.
				string missionName = string.Format("{0}번 미션", i + 1);
				grid.AddItem(
					new UIContinueMissionItemData(missionName, "게임을 진행하여 10회 승리하기", i, 20, null, OnClickReward));
			}
			// Cells are refreshed once, after all entries have been added.
			grid.UpdateAllCellData();
		}

		private void OnClickReward(UIContinueMissionItemData data)
		{
			// The title is the localized continue-mission name and the localized reward word,
			// joined by a space.
			string rewardTitle = string.Format("{0} {1}", NJGLocalization.Get("ui_mission_continue"), NJGLocalization.Get("name_reward"));
			MonoSingleton<UIMgr>.Instance.ShowRewardPopupTest(rewardTitle, 4);
		}
	}
}
