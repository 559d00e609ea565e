/*
 * Finds a child BoxCollider on Awake, disables it, and lets Enable switch it later.
 */
using UnityEngine;

namespace DiceClient
{
	public class UIRootDisable : MonoBehaviour
	{
		private BoxCollider mBoxCol;

		void Awake()
		{
			mBoxCol = GetComponentInChildren<BoxCollider>();
			mBoxCol.enabled = false;
		}

		public void Enable(bool enable)
		{
			mBoxCol.enabled = enable;
		}
	}
}
