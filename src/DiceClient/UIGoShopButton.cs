/*
 * Opens the shop on the tab chosen by btbState when the button is pressed. Each purchase method
 * reuses a UIShopMgr that is already current in UIMgr, or pushes a new one from its prefab, and
 * then selects the tab. Chest maps to ShopType.Box.
 */
using UnityEngine;

namespace DiceClient{
	public class UIGoShopButton : MonoBehaviour {
		public enum ShopButtonType{
			Gold  = 0,
			Dia,
			Chest,		
		}
		/// <summary>
		/// Set per button instance; a value outside the three cases makes OnBtnShop do nothing.
		/// </summary>
		public ShopButtonType btbState;

		public void OnBtnShop(){
			switch(btbState){
			case ShopButtonType.Gold:
				PurchaseGold();
				break;
			case ShopButtonType.Dia:
				PurchaseDia();
				break;
			case ShopButtonType.Chest:
				PurchaseChest();
				break;
			}
		}
		private void PurchaseGold(){
			UIShopMgr ls = MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIShopMgr>();
			if( ls == null){
				ls =  MonoSingleton<UIMgr>.Instance.PushUI<UIShopMgr>("UIShopMgr" , "Prefab/UI/Scene/Lobby/UIShopMgr.prefab");
			}
			ls.SetShow(ShopType.Gold);
		}
		private void PurchaseDia(){
			UIShopMgr ls = MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIShopMgr>();
			
			if( ls == null){
				ls =  MonoSingleton<UIMgr>.Instance.PushUI<UIShopMgr>("UIShopMgr" , "Prefab/UI/Scene/Lobby/UIShopMgr.prefab");
			}
			ls.SetShow(ShopType.Dia);
		}
		private void PurchaseChest(){
			UIShopMgr ls = MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIShopMgr>();
			if( ls == null){
				ls =  MonoSingleton<UIMgr>.Instance.PushUI<UIShopMgr>("UIShopMgr" , "Prefab/UI/Scene/Lobby/UIShopMgr.prefab");
			}
			ls.SetShow(ShopType.Box);
		}
	}
}
