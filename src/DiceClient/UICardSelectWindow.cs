/*
 * Shows a single enlarged card for the change flow. Set creates the card view under changeCardPos
 * on first use and refreshes its data on every call. Show plays the card's select animation, and
 * Hide closes the window and turns off change mode in the current UITeamMgr. Show needs a prior
 * Set, because the card view only exists after it.
 */
using UnityEngine;
using DiceClient;

namespace DiceClient
{
	public class UICardSelectWindow : MonoBehaviour {

		public GameObject changeCardPos;

		private UIEquipCardItem uiEquipCard;

		public void Set(UICardItemData data)
		{
			// The card view is created once and reused; later Set calls only update its data.
			if(uiEquipCard == null)
			{
				GameObject goCard = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/UI/Scene/Lobby/UIItems/UIEquipCardItem.prefab", false);
				uiEquipCard = goCard.GetComponent<UIEquipCardItem>();
				uiEquipCard.IsEnableClick = false;
				uiEquipCard.IsShowSlider = false;

				// The components are copied into a list before being destroyed; with every
				// UIPlayAnimation removed, clicks on this card trigger none of them.
				System.Collections.Generic.List<UIPlayAnimation> lAnim = new System.Collections.Generic.List<UIPlayAnimation>(goCard.GetComponents<UIPlayAnimation>());
				foreach(var anim in lAnim)
				{
					UnityEngine.Object.Destroy(anim);
				}

				Transform trCard = goCard.transform;
				trCard.parent = changeCardPos.transform;
				trCard.localPosition = Vector3.zero;
				trCard.localRotation = Quaternion.identity;
				// The card is scaled to 1.15 times relative to changeCardPos, and the root
				// object's layer is set to the parent's layer.
				trCard.localScale = Vector3.one * 1.15f;
				
				goCard.layer = changeCardPos.layer;
			}
			
			uiEquipCard.Set(0, data);
		}

		public void Show()
		{
			gameObject.SetActive(true);
			uiEquipCard.PlayAnim("CardSelect");
		}

		public void Hide()
		{
			gameObject.SetActive(false);
			MonoSingleton<UIMgr>.Instance.GetCurrentUI<UITeamMgr>().DisableChangeMode();
		}
	}
}
