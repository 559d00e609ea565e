/*
 * Shows the popup for opening a reward box straight away with diamonds. Set fills in the box name
 * and icon and a diamond price worked out from the box's open time, and turns the price to the
 * warning colour when the player cannot afford it. SetShow calls Set, then fades in a black
 * backdrop while sliding the window up from below. OnBtnClose plays the same motion in reverse,
 * and a flag stops repeated taps from stacking tweens. When the slide ends, the object is
 * deactivated.
 */
using DG.Tweening;
using UnityEngine;

namespace DiceClient
{
	public class BoxOpenBoxImmedWindow : MonoBehaviour
	{
		public GameObject goWnd;
		public UISprite spBlack;
		public UISprite spBoxIcon;
		public UILabel lbBoxName;
		public UILabel lbDiaCount;

		float initYPos = -607f;
		float endYPos = -124f;

		Color initColor = new Color(0f, 0f, 0f, 0f);
		Color destColor = new Color(0f, 0f, 0f, 0.75f);

		float duration = 0.4f;
		Ease openEase = Ease.OutBack;
		Ease closeEase = Ease.InBack;

		RewardBoxTable.Base.Param boxData;
		/// <summary>
		/// True from the start of the close slide until its completion callback runs.
		/// </summary>
		bool mIsCloseAnimate;

		public void SetShow(RewardBoxTable.Base.Param box)
		{
			Set(box);

			spBlack.color = initColor;
			TweenColor.Begin(spBlack.gameObject, duration, destColor);

			Vector3 pos = goWnd.transform.localPosition;
			pos.y = initYPos;
			goWnd.transform.localPosition = pos;
			goWnd.transform.DOLocalMoveY(endYPos, duration).SetEase(openEase);
		}

		public void Set(RewardBoxTable.Base.Param box)
		{
			boxData = box;

			gameObject.SetActive(true);

			lbBoxName.text = NJGLocalization.GetBold(boxData.Name);
			spBoxIcon.spriteName = boxData.Icon;

			// The price is one diamond per started 6 units of OpenTime. For example, OpenTime 100
			// gives 16.67, which rounds up to 17, and OpenTime 0 costs 0.
			int opendPrice = Mathf.CeilToInt((float)boxData.OpenTime / 6f);
			lbDiaCount.text = opendPrice.ToString("n0");
			Helper.ToBold(lbDiaCount);

			if (!MonoSingleton<GameMgr>.Instance.MyInfo.IsEnoughPrice((int)PriceType.Dia, opendPrice, false))
				lbDiaCount.color = Helper.WarningColor;
			else
				lbDiaCount.color = Color.white;
		}

		public void OnBtnClose()
		{
			if (mIsCloseAnimate)
				return;

			// The fade-out starts from full dimness even if the opening fade had not finished.
			spBlack.color = destColor;
			TweenColor.Begin(spBlack.gameObject, duration, initColor);

			mIsCloseAnimate = true;
			goWnd.transform.DOLocalMoveY(initYPos, duration).SetEase(closeEase).OnComplete(() => 
				{
					mIsCloseAnimate = false;
					OnFinishedPopupHide();
				});
		}

		public void OnFinishedPopupHide()
		{
			mIsCloseAnimate = false;
			gameObject.SetActive(false);
		}
	}
}
