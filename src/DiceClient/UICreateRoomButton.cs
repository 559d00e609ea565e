/*
 * Switches a create-room button between a quick-start title and a team or personal choice, and
 * creates the room through the UISelectPlayType found above it in the hierarchy.
 */
using UnityEngine;

namespace DiceClient
{
	public class UICreateRoomButton : MonoBehaviour 
	{
		public UIQuickStartButton btnQuickStart;

		public UILabel lbQuickTitle;
		public GameObject selectTeamPerson;

		UISelectPlayType createRoom;

		void Start() 
		{
			// The parent is found in Start, so OnTeam and OnPersonal depend on Start having run
			// first.
			createRoom = NGUITools.FindInParents<UISelectPlayType>(gameObject);
		}

		public void Init()
		{
			NGUITools.SetActive(lbQuickTitle.gameObject, true);
			NGUITools.SetActive(selectTeamPerson, false);
		}

		public void OnClickCreateRoom()
		{
			// Resets the quick start button before swapping the title for the choice.
			btnQuickStart.Init();

			NGUITools.SetActive(lbQuickTitle.gameObject, false);
			NGUITools.SetActive(selectTeamPerson, true);
		}

		public void OnTeam()
		{
			// Both handlers pass the same first argument; the second one selects team (true) or
			// personal (false).
			createRoom.CreateRoom(4, true);
		}

		public void OnPersonal()
		{
			createRoom.CreateRoom(4, false);
		}
	}
}
