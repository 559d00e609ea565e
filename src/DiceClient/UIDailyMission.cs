/*
 * Fills the daily mission panel. Twenty mission entries go into a reusable grid built from one
 * item prefab, labels show a point total and a reset time, and four reward boxes are placed along
 * a point slider. Clicking an entry or a box opens a reward popup, titled from localized text or
 * from the box's point value.
 */
using UnityEngine;
using DiceClient;

namespace DiceClient
{
	public class UIDailyMission : MonoBehaviour
	{
		public UISlider sliderPoint;
		public UILabel lbCurPtDesc;
		public UILabel lbCurPt;
		public UILabel lbInitTime;
		public UIReuseScrollView scrollView;
		public UIReuseGrid grid;
		
		public UIDailyMissionBoxItem[] lBtnRewardBox;

		public void Init()
		{
			GameObject dailyMissionItem = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/UI/Scene/Lobby/UIItems/DailyMissionItem.prefab", true);
			grid.m_ScrollViewPrefab = dailyMissionItem;
			grid.InitData(null);
			grid.ClearItem();

			for(int i = 0; i < 20; i++)
			{
				string missionName = string.Format("{0}번 미션", i+1);
				grid.AddItem(
					new UIDailyMissionItemData(missionName, i, 20, null, OnClickReward));
			}
			grid.UpdateAllCellData();
			
			lbCurPtDesc.text = NJGLocalization.Get("ui_mission_dailymission_currentpoint");
			// D2 pads to two digits, so 75 shows as "75" and a value like 5 would show as "05".
			lbCurPt.text = string.Format("{0:D2}", 75);
			// Formats the localized reset-time text with the arguments 5 and 0.
			lbInitTime.text = string.Format(NJGLocalization.Get("ui_mission_dailymission_inittime"), 5, 0);

			// Points and icon names pair up by index; lBtnRewardBox must have at most four
			// entries, or indexing these arrays fails.
			int[] lRewardPoint = {30, 60, 90, 120};
			string[] lRwardBoxIconName = { "WoodBox", "Box", "SilverBox", "RedBox" };
			for(int i = 0; i < lBtnRewardBox.Length; i++)
			{
				// Each box is placed by making it the slider thumb and setting the value to its
				// share of 120. The points 30, 60, 90 and 120 give 0.25, 0.5, 0.75 and 1.0, and
				// ForceUpdate moves the box to that position.
				sliderPoint.thumb = lBtnRewardBox[i].transform;
				sliderPoint.value = lRewardPoint[i] / 120.0f;
				sliderPoint.ForceUpdate();
				lBtnRewardBox[i].Set(lRewardPoint[i], lRwardBoxIconName[i]);
				lBtnRewardBox[i].callBackReward = OnClickRewardBox;
			}

			// Clearing the thumb stops later value changes from moving the last box. The value
			// 0.625 equals 75/120, which matches the 75 points shown.
			sliderPoint.thumb = null;
			sliderPoint.value = 0.625f;
		}

		private void OnClickReward(UIDailyMissionItemData data)
		{
			string rewardTitle = string.Format("{0} {1}", NJGLocalization.Get("ui_mission_dailymission"), NJGLocalization.Get("name_reward"));
			MonoSingleton<UIMgr>.Instance.ShowRewardPopupTest(rewardTitle, 4);
		}

		private void OnClickRewardBox(UIDailyMissionBoxItem data)
		{
			// The title is the box's point value followed by fixed text, e.g. a value of 60 gives
			// "60점 보상 박스 획득".
			string rewardTitle = data.destPoint + "점 보상 박스 획득";
			MonoSingleton<UIMgr>.Instance.ShowRewardPopupTest(rewardTitle, 4);
		}
	}
}
