/*
 * Wraps one instantiated blue VIP reward-row prefab in a plain class that is not a component.
 * GetNew creates the object and attaches it under a parent. SetData finds the row's child widgets
 * by name and shows either a portrait or a currency icon by goods type, plus the count. Control
 * does the name lookup through the row's descendants.
 */
using UnityEngine;

namespace DiceClient
{
	public class UIBuleVipRewardItem {
		private static string prefab = "Prefab/UI/Scene/Lobby/UIItems/UIBlueVipRewardItem.prefab";

		private GameObject mSelfRoot;
		private Reward mReward;

		private UISprite mPortrait;
		private UISprite mCurrency;
		private UILabel mNumber;

		public GameObject selfRoot { 
			get{ return mSelfRoot; }
			private set{ mSelfRoot = value;}
		}

		public static UIBuleVipRewardItem GetNew(GameObject parent){
			UIBuleVipRewardItem data = new UIBuleVipRewardItem ();

			GameObject obj = MonoSingleton<ResourceMgr>.Instance.Instantiate(prefab);
			// If instantiation returns null, the wrapper is still returned with a null selfRoot,
			// and Control then finds nothing.
			if (null != obj)
			{
				data.mSelfRoot = obj;
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localScale    = Vector3.one;
				// One-argument SetParent keeps the world transform, so the local values set above
				// can change; UIBlueVipMgr resets them after GetNew.
				obj.transform.SetParent(parent.transform);
				obj.layer = parent.layer;
			}
			return data;
		}

		public void SetData(Reward reward){
			mReward = reward;
			// A null reward leaves the row's widgets untouched.
			if (null != mReward) {
				mPortrait = Control ("portrait").GetComponent<UISprite> ();
				mCurrency = Control ("currency").GetComponent<UISprite> ();
				mNumber = Control ("number").GetComponent<UILabel> ();
				// Character and Dice show the material icon in the portrait sprite from their own
				// atlases, Gold shows the currency sprite, and any other type toggles neither
				// sprite.
				GoodsType type = (GoodsType)mReward.Type;
				if (type == GoodsType.Character) {
					MaterialTable.Base.Param param = MonoSingleton<GameMgr>.Instance.GameTableData.GetMaterial (mReward.SubType);
					mPortrait.atlas = MonoSingleton<UIMgr>.Instance.CharacterPortrait;
					mPortrait.spriteName = param.Icon;
					mPortrait.gameObject.SetActive (true);
					mCurrency.gameObject.SetActive (false);
				} else if (type == GoodsType.Gold) {
					mCurrency.gameObject.SetActive (true);
					mPortrait.gameObject.SetActive (false);
					mCurrency.atlas = MonoSingleton<UIMgr>.Instance.Lobby_New;
					mCurrency.spriteName = "icon_gold";
				} else if(type == GoodsType.Dice)
				{
					MaterialTable.Base.Param param = MonoSingleton<GameMgr>.Instance.GameTableData.GetMaterial (mReward.SubType);
					mPortrait.atlas = MonoSingleton<UIMgr>.Instance.DiceIcon;
					mPortrait.spriteName = param.Icon;
					mPortrait.gameObject.SetActive (true);
					mCurrency.gameObject.SetActive (false);
				}
				// Set for every non-null reward, e.g. Number 5 reads "X5".
				mNumber.text = string.Format ("X{0}", reward.Number);
			}
		}
		protected GameObject Control(string name)
		{
			if(null == mSelfRoot)
				return null;
			
			return Control(mSelfRoot, name);
		}
		
		protected GameObject Control(GameObject parent, string name, bool IncludeInactive = true)
		{
			if (null == parent)
				return null;
			
			// The search includes parent itself and, by default, inactive children; the first name
			// that matches regardless of case is returned, or null if none does.
			Transform[] children = parent.GetComponentsInChildren<Transform>(IncludeInactive);
			foreach (Transform t in children)
			{
				if(string.Compare(t.name, name, true) == 0) 
					return t.gameObject;
			}
			
			return null;
		}
	}
}
