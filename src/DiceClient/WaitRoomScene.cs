/*
 * Runs the wait room and, during the second-game tutorial, a five-step walkthrough. Each press of
 * the overlay's next button advances tutorialStep, and SetTutorial hides the previous panel,
 * drives the real UI for that step and shows the next panel. Outside any tutorial, a leftover
 * overlay is destroyed. Lobby music starts in every case.
 */
using DiceClient;
using UnityEngine;

namespace DiceClient
{
	public class WaitRoomScene : MonoSingleton<WaitRoomScene>
	{
		UIWaitRoom uiWaitRoom;
		UIWaitRoomTutorial uiWaitTuto;
		int tutorialStep;

		[HideInInspector]
		public GameInfo gameInfo = new GameInfo();
		
		public class GameInfo
        {
            public bool team;
            public string betTeamMoney;
            public string betSingleMoney;
            public string mapName;
            public string mapSpirteName;
        }

		void Start()
		{
			if (MonoSingleton<GameMgr>.Instance.IsSecondGameTutorial())
			{
				if (uiWaitTuto == null)
				{
					// The overlay is parented under the UI root. This object and the name
					// OnClickNextTutorialBtn are handed to it as its callback target.
					GameObject go = ResourceMgr.Instance.Instantiate ("Prefab/UI/Scene/WaitRoom/UIWaitRoomTutorial.prefab", true);
					go.SetActive (true);
					go.transform.parent = MonoSingleton<UIMgr>.Instance.UIRoot.transform;
					go.transform.position = Vector3.zero;
					go.transform.localScale = Vector3.one;

					uiWaitTuto = go.GetComponent<UIWaitRoomTutorial>();
					uiWaitTuto.OnInit(gameObject, "OnClickNextTutorialBtn");
				}
			}
			else if (MonoSingleton<GameMgr>.Instance.IsTutorial() == false)
			{
				if (uiWaitTuto != null)
				{
					GameObject.Destroy(uiWaitTuto.gameObject);
					uiWaitTuto = null;
				}
			}
			InitialProcess();

			SoundManager.Instance.PlayLoop("BGM_lobby", 0.5f);
		}

		public void InitialProcess()
		{
			if (MonoSingleton<GameMgr>.Instance.IsSecondGameTutorial())
			{
				//모든 튜토 초기화.
				tutorialStep = 0;
				// Step 0 only shows the first panel, and it needs the overlay that Start has just
				// created.
				SetTutorial ();
			}
		}

		void SetTutorial()
		{
			if (MonoSingleton<GameMgr>.Instance.IsSecondGameTutorial ())
			{
				// Steps run from 0 to 4 in order; higher values match no case and do nothing.
				switch (tutorialStep) 
				{
				case 0:
					uiWaitTuto.tutorialPanel2.gameObject.SetActive (true);
					break;
				case 1:
					uiWaitTuto.tutorialPanel2.gameObject.SetActive (false);
					string playType = "하수";
					// Fixed tutorial bets: 20 single and 30 team.
					MonoSingleton<WaitRoomScene>.Instance.gameInfo.betSingleMoney = "20";
					MonoSingleton<WaitRoomScene>.Instance.gameInfo.betTeamMoney = "30";
					UISelectPlayType uiSelectPlayType = MonoSingleton<UIMgr>.Instance.PushUI<UISelectPlayType>("UISelectPlayType", "Prefab/UI/Scene/WaitRoom/UISelectPlayType.prefab");
					uiSelectPlayType.SetShow();
					uiWaitTuto.tutorialPanel3.gameObject.SetActive (true);
					break;
				case 2:
					uiWaitTuto.tutorialPanel3.gameObject.SetActive (false);
					UISelectPlayType uiSelectPlayType2 = MonoSingleton<UIMgr>.Instance.GetCurrentUI<UISelectPlayType>();
					// Creates the room through the select screen's own button handler, as if the
					// player had pressed it.
					uiSelectPlayType2.btnCreateRoom.OnClickCreateRoom();
					uiWaitTuto.tutorialPanel4.gameObject.SetActive (true);
					break;
				case 3:
					uiWaitTuto.tutorialPanel4.gameObject.SetActive (false);
					MonoSingleton<GameMgr>.Instance.ClearPlayerList ();
					UIWaitRoom uiWaitRoom = MonoSingleton<UIMgr>.Instance.PushUI<UIWaitRoom>("UIWaitRoom", "Prefab/UI/Scene/WaitRoom/UIWaitRoom.prefab");
					uiWaitRoom.SetShow(2);
					uiWaitTuto.tutorialPanel5.gameObject.SetActive (true);
					break;
				case 4:
					uiWaitTuto.tutorialPanel5.gameObject.SetActive (false);
					// The last step leaves for the Play scene.
					MonoSingleton<UIMgr>.Instance.ChangeScene("Play", "Play", "Prefab/UI/Scene/Play/UIPlay.prefab");
					break;
				}
			}
		}

		public void OnClickNextTutorialBtn()
		{
			tutorialStep++;
			SetTutorial ();
		}
	}
}
