/*
 * Marks one daily login reward as already claimed: CheckToday shows the check mark, hides the
 * touch hint and disables the UIButton, which must sit on the same object.
 */
using UnityEngine;

namespace DiceClient
{
	public class UIDailyLoginEventItem : MonoBehaviour
	{
		public GameObject goAlreadyCheck;
		public GameObject goVip;
		public GameObject goTouch;

		public UILabel lbVipLevel;
		public UILabel lbVipMul;

		public UISprite icon;
		public UILabel lbItemCnt;

		public void CheckToday()
		{
			goAlreadyCheck.SetActive(true);
			goTouch.SetActive(false);

			gameObject.GetComponent<UIButton>().isEnabled = false;
		}
	}
}
