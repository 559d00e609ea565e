/*
 * Marks the sibling UITexture as changed every frame so NGUI refreshes it, and skips frames when
 * there is none.
 */
using UnityEngine;

namespace DiceClient
{
	public class UIUpdateTexture : MonoBehaviour
	{
		private UITexture uiTex;

		void Start()
		{
			uiTex = GetComponent<UITexture>();
		}

		public void Update()
		{
			if (uiTex == null)
				return;
			
			uiTex.MarkAsChanged();
		}
	}
}
