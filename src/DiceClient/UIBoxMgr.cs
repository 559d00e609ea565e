/*
 * Shows the player's four timed box slots together with gold and diamond counters. OnInit builds
 * four UIBoxItem rows once, fills them from MyInfo slots 0 to 3, marks newly seen boxes as old and
 * starts a coroutine that refreshes the timers once a second, aligned to the wall clock. A tap on
 * a box reaches OpenBox, which chooses between an info popup, an instant-open popup and a server
 * open request based on the box state and on whether another box is already waiting. Shop purchase
 * events apply the change to MyInfo and roll the counters. The coroutine is stopped and its flag
 * cleared on disable and on hide.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace DiceClient
{
	public class UIBoxMgr : UIDialog 
	{
		public UIGrid grid;
		public UILabel lbGold;
		public UILabel lbDia;

		private UIBoxItem[] lUiBoxItem;
		/// <summary>
		/// True while the UpdateTimebox coroutine runs; cleared on disable and on hide so the next
		/// OnInit can start it again.
		/// </summary>
		private bool		bUpdateTimebox = false;

		public override void OnConnectEvents()
		{
			base.OnConnectEvents();

			Events.Subscribe(EventEnum.OnFinishBoxOpen, FinishOpenBox);
			Events.Subscribe<ResShopDiaBuy>(EventEnum.OnShopDiaBuy, OnShopDiaBuy);
			Events.Subscribe<ResShopGoldBuy>(EventEnum.OnShopGoldBuy, OnShopGoldBuy);
		}

		public void OnShopDiaBuy(ResShopDiaBuy resShopDiaBuy)
		{
			MonoSingleton<SoundManager>.Instance.PlayOnce("ui_get_dia", 1.0f);
			
			// OnInit re-reads the box slots before the purchase is applied to MyInfo.
			OnInit();
			
			GoodsTable.Base.Param goodsParam = MonoSingleton<GameMgr>.Instance.GameTableData.GetDiaGoodsByShopIndex(resShopDiaBuy.shopIndex);
			// The diamond amount comes from the goods row matching the shop index in the response.
			MonoSingleton<GameMgr>.Instance.MyInfo.AddCashDia((ulong)goodsParam.Amount);
			
			ParticleSystem ps = MonoSingleton<EffectMgr>.Instance.Play("FX_Result_Diamond", lbDia.transform.position);
			// Layer 5 is Unity's built-in UI layer, so the effect renders with the interface.
			Helper.SetLayer(ps.gameObject, 5);
			
			// Balances are changed above before the counters roll, because UpdateMoneyInfo reads
			// them from MyInfo.
			UpdateMoneyInfo(true);
		}

		public void OnShopGoldBuy(ResShopGoldBuy resShopGoldBuy)
		{
			MonoSingleton<SoundManager>.Instance.PlayOnce("ui_get_gold", 1.0f);
			
			OnInit();
			
			ShopTable.GoldList.Param param = MonoSingleton<GameMgr>.Instance.GameTableData.ShopData.GoldLists.Find(x => x.Index == resShopGoldBuy.req.shopIndex);
			
			UserInfo userInfo = MonoSingleton<GameMgr>.Instance.MyInfo;
			
			// The price is taken in its own currency before the gold is added, e.g. a row costing
			// 100 diamonds for 1000 gold leaves Dia down 100 and Gold up 1000.
			userInfo.SubPrice(param.PriceType, param.Price);
			userInfo.AddGold(param.Gold);
			
			ParticleSystem ps = MonoSingleton<EffectMgr>.Instance.Play("FX_Result_Gold", lbGold.transform.position);
			Helper.SetLayer(ps.gameObject, 5);
			
			UpdateMoneyInfo(true);
		}

		public void SetShow()
		{
			OnInit();
			// Sets the counters straight to the current balances, with no roll, before the dialog
			// shows.
			UpdateMoneyInfo();
			OnShow();
		}

		public override void OnInit()
		{
			base.OnInit();

			if(lUiBoxItem == null)
			{
				// The four items are built only once, and the size matches the four slot blocks
				// below, slots 0 to 3.
				lUiBoxItem = new UIBoxItem[4];
				for (int i = 0; i < lUiBoxItem.Length; i++)
				{
					GameObject newObj = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/UI/Scene/Lobby/UIItems/UIBoxItem.prefab");
					lUiBoxItem[i] = newObj.GetComponent<UIBoxItem>();

					Transform tc = newObj.transform;
					tc.parent = grid.transform;
					tc.localPosition = Vector3.zero;
					tc.localRotation = Quaternion.identity;
					tc.localScale    = Vector3.one;

					newObj.layer = grid.gameObject.layer;
				}
			}
			// The grid is repositioned on every call, not only when the items are first created.
			grid.Reposition();

			MonoSingleton<LobbyScene>.Instance.UILobby.SetUserInfo(false);

			UserInfo.sTimeBoxInfo info = null;

			int slot = 0;
			// For an empty slot GetBoxBySlotNum can return null; Set and CreateParticle receive
			// that value as is, and the new-box check below is skipped.
			info = MonoSingleton<GameMgr>.Instance.MyInfo.GetBoxBySlotNum(slot);
			lUiBoxItem[slot].Set(info);
			lUiBoxItem[slot].CreateParticle(info);
			lUiBoxItem[slot].callBackBoxBtn = OpenBox;

			// A box seen for the first time is marked old here, so it counts as new only on its
			// first showing.
			if (info != null && Helper.IsNewCard (GoodsType.Box, info.boxID, slot)) {
				Helper.SetOldCard (GoodsType.Box, info.boxID, slot);
			}
			++slot;
			info = MonoSingleton<GameMgr>.Instance.MyInfo.GetBoxBySlotNum(slot);
			lUiBoxItem[slot].Set(info);
			lUiBoxItem[slot].CreateParticle(info);
			lUiBoxItem[slot].callBackBoxBtn = OpenBox;

			if (info != null && Helper.IsNewCard (GoodsType.Box, info.boxID, slot)) {
				Helper.SetOldCard (GoodsType.Box, info.boxID, slot);
			}
			++slot;
			info = MonoSingleton<GameMgr>.Instance.MyInfo.GetBoxBySlotNum(slot);
			lUiBoxItem[slot].Set(info);
			lUiBoxItem[slot].CreateParticle(info);
			lUiBoxItem[slot].callBackBoxBtn = OpenBox;

			if (info != null && Helper.IsNewCard (GoodsType.Box, info.boxID, slot)) {
				Helper.SetOldCard (GoodsType.Box, info.boxID, slot);
			}
			++slot;
			info = MonoSingleton<GameMgr>.Instance.MyInfo.GetBoxBySlotNum(slot);
			lUiBoxItem[slot].Set(info);
			lUiBoxItem[slot].CreateParticle(info);
			lUiBoxItem[slot].callBackBoxBtn = OpenBox;

			if (info != null && Helper.IsNewCard (GoodsType.Box, info.boxID, slot)) {
				Helper.SetOldCard (GoodsType.Box, info.boxID, slot);
			}
			++slot;

			// Timers are filled at once instead of waiting for the first coroutine tick.
			UpdateTime(false);

			// The flag prevents a second copy of the coroutine, because each StartCoroutine call
			// starts a new one.
			if(bUpdateTimebox == false)
			{
				// Started by name so that StopCoroutine with the same name can end it.
				StartCoroutine("UpdateTimebox");
				bUpdateTimebox = true;
			}
		}

		public void UpdateMoneyInfo(bool rollEffect = false)
		{
			// true animates each counter toward the current balance; false sets it directly.
			if (rollEffect) {
				lbGold.GetComponent<NumberRollEffect> ().MoveToTime (MonoSingleton<GameMgr>.Instance.MyInfo.Gold);
				lbDia.GetComponent<NumberRollEffect> ().MoveToTime (MonoSingleton<GameMgr>.Instance.MyInfo.Dia);
			} else {
				lbGold.GetComponent<NumberRollEffect> ().InitValue (MonoSingleton<GameMgr>.Instance.MyInfo.Gold);
				lbDia.GetComponent<NumberRollEffect> ().InitValue (MonoSingleton<GameMgr>.Instance.MyInfo.Dia);
			}
		}
		
		public override void SetImmedUserInfo()
		{
			UpdateMoneyInfo (false);
		}

		IEnumerator UpdateTimebox()
		{
			UpdateTime(false);
			
			// Waits out the rest of the current wall-clock second so ticks fall near second
			// boundaries, e.g. at 250 ms it waits 750 ms, which is 0.75 s.
			int millisec = System.DateTime.Now.Millisecond;
			if ( millisec != 0 )
			{
				int waitMillisec = 1000 - millisec;
				yield return new WaitForSeconds(waitMillisec / 1000f);
			}
			
			// One WaitForSeconds instance is reused for every tick, and the loop runs until the
			// coroutine is stopped by name.
			WaitForSeconds wfs = new WaitForSeconds(1.0f);
			while (true)
			{
				yield return wfs;
				
				UpdateTime(true);
			}
		}

		private void UpdateTime(bool bCoroutine)
		{
			UserInfo.sTimeBoxInfo info = null;
			
			int slot = 0;
			info = MonoSingleton<GameMgr>.Instance.MyInfo.GetBoxBySlotNum(slot);
			// bCoroutine tells each item whether this update comes from the per-second tick.
			lUiBoxItem[slot].UpdateTime(info, bCoroutine);
			++slot;
			info = MonoSingleton<GameMgr>.Instance.MyInfo.GetBoxBySlotNum(slot);
			lUiBoxItem[slot].UpdateTime(info, bCoroutine);
			++slot;
			info = MonoSingleton<GameMgr>.Instance.MyInfo.GetBoxBySlotNum(slot);
			lUiBoxItem[slot].UpdateTime(info, bCoroutine);
			++slot;
			info = MonoSingleton<GameMgr>.Instance.MyInfo.GetBoxBySlotNum(slot);
			lUiBoxItem[slot].UpdateTime(info, bCoroutine);
			++slot;
		}

		public void OpenBox(int boxSlot)
		{
			UserInfo.sTimeBoxInfo boxInfo = MonoSingleton<GameMgr>.Instance.MyInfo.GetBoxBySlotNum(boxSlot);
			
			if (boxInfo == null)
				return;
			
			bool bWaitNow = false;
			// bWaitNow is true when any other box, compared by reference, is already in the Wait
			// state.
			for (int i = 0; i < MonoSingleton<GameMgr>.Instance.MyInfo.listBoxInfo.Count; ++i)
			{
				if ((boxInfo != MonoSingleton<GameMgr>.Instance.MyInfo.listBoxInfo[i]) &&
				    (MonoSingleton<GameMgr>.Instance.MyInfo.listBoxInfo[i].GetState() == UserInfo.sTimeBoxInfo.State.Wait))
				{
					bWaitNow = true;
					break;
				}
			}
			
			//열수 있는 상자
			UIBoxOpenInfomation ui = null;		
			UserInfo.sTimeBoxInfo.State state = boxInfo.GetState();
			switch (state)
			{
			case UserInfo.sTimeBoxInfo.State.Wait:
				ui = MonoSingleton<UIMgr>.Instance.PushUI<UIBoxOpenInfomation>("UIBoxOpenInfomation", "Prefab/UI/Scene/Lobby/UIBoxOpenInfomation.prefab");
				// A waiting box shows its info popup, passing whether another box is waiting too.
				ui.SetShow(boxInfo, bWaitNow);
				break;

			case UserInfo.sTimeBoxInfo.State.Lock:
				// A locked box shows the same popup when another box is waiting; otherwise the
				// popup opens in Instant mode with the box's slot and id.
				if (bWaitNow)
				{
					ui = MonoSingleton<UIMgr>.Instance.PushUI<UIBoxOpenInfomation>("UIBoxOpenInfomation", "Prefab/UI/Scene/Lobby/UIBoxOpenInfomation.prefab");
					ui.SetShow(boxInfo, bWaitNow);
					
					break;
				}
				else
				{
					// 이미지를 보여준다
					ui = MonoSingleton<UIMgr>.Instance.PushUI<UIBoxOpenInfomation>("UIBoxOpenInfomation", "Prefab/UI/Scene/Lobby/UIBoxOpenInfomation.prefab");
					ui.SetShow(UIBoxOpenInfomation.Type.Instant, (int)boxInfo.slot, boxInfo.boxID);
				}
				
				break;

			case UserInfo.sTimeBoxInfo.State.Openable:
				// Openable boxes send an open request unless the app runs standalone, where
				// nothing happens; any state not listed here does nothing.
				if (!MonoSingleton<AppMgr>.Instance.ConfigData.standAlone)
				{
					MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqTimeBoxOpen(boxInfo.slot, boxInfo.boxID, 0); // 0은 instant 오픈
				}
				break;
			}
		}
		
		public void FinishOpenBox()
		{
			// Runs on OnFinishBoxOpen and rolls the counters to the balances after the box has
			// opened.
			UpdateMoneyInfo (true);
		}

		// 박스 오픈 보상
		private void BoxReward(object obj)
		{
			// as yields null when obj is not a List<RewardData>, and that value is passed on to
			// ShowRewardPopup.
			List<RewardData> lRewardInfo = obj as List<RewardData>;

			MonoSingleton<UIMgr>.Instance.ShowRewardPopup("박스 오픈 보상", lRewardInfo);
		}

		// 무료 박스 보상
		private void FreeBoxReward(object obj)
		{
			List<RewardData> lRewardInfo = obj as List<RewardData>;

			MonoSingleton<UIMgr>.Instance.ShowRewardPopup("박스 오픈 보상", lRewardInfo);
		}

		public override void OnDisableUI()
		{
			base.OnDisableUI();
			// StopCoroutine by name ends the coroutine that OnInit started by name, and clearing
			// the flag lets the next OnInit restart it.
			StopCoroutine("UpdateTimebox");
			bUpdateTimebox = false;
		}

		public override void OnFinishedPopupHide()
		{
			base.OnFinishedPopupHide();
			StopCoroutine("UpdateTimebox");
			bUpdateTimebox = false;
			MonoSingleton<UIMgr>.Instance.PopUI();
		}

		public void TutorialSelectSlot1Box()
		{
			// Clicks slot 0's item directly, so lUiBoxItem must already have been created by
			// OnInit.
			lUiBoxItem[0].OnClickBoxBtn();
		}

		public void SetBoxSet_1()
		{
		}
	}
}
