/*
 * Shrinks this object's height toward zero as the parent progress bar nears empty or full, and
 * recalculates it every frame.
 */
using UnityEngine;

namespace DiceClient
{
	public class UIUpdateProgressScale : MonoBehaviour
	{
		private UIProgressBar progress;
		private float progessGap = 0.05f;

		void Start()
		{
			progress = GetComponentInParent<UIProgressBar>();
		}

		void Update()
		{
			UpdateScale();
		}

		[ContextMenu("Execute")]
		void UpdateScale()
		{
			if (progress == null)
			{
				progress = GetComponentInParent<UIProgressBar>();
			}
			if (progress == null)
			{
				return;
			}

			// Within 0.05 of either end, the height scales linearly. For example, a value of 0.02
			// gives 0.4, 0.99 gives 0.2, and anything between 0.05 and 0.95 gives full height.
			if (progress.value < progessGap)
			{
				float fScale = progress.value / progessGap;
				transform.localScale = new Vector3(1, fScale, 1);
			}
			else if (progress.value > 1f - progessGap)
			{
				float fScale = (1f-progress.value) / progessGap;
				transform.localScale = new Vector3(1, fScale, 1);
			}
			else
			{
				transform.localScale = Vector3.one;
			}

		}
	}
}
