/*
 * Holds inspector-assigned references for the lobby map: its camera and foothold transforms.
 */
using UnityEngine;

namespace DiceClient
{
	public class LobbyMapData : MonoBehaviour
	{
		public Camera lobbyMapCamera;
		public Transform[] lFootholdPos;
	}
}
