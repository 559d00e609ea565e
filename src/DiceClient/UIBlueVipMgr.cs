/*
 * Displays the blue VIP reward list and a redeem button, and reacts to VIP and redeem events from
 * elsewhere in the client. Start subscribes to three events. SetShow runs OnInit, which calls
 * Refresh to rebuild the reward rows from the table's reward entry 0 and to set the button's state
 * and label from MyInfo. A redeem click only sends a server request. When the BlueVipRedeemReward
 * event arrives with the granted items, the list is refreshed and a UIRewardOpen popup is pushed.
 * When a scene change starts, the dialog pops itself and disables the lobby UI.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DiceClient
{
	public class UIBlueVipMgr : UIDialog 
	{
		private bool mInit;

		[SerializeField]
		private UIGrid mRewardsGrid;
		[SerializeField]
		private UIButton mBtnRedeem;
		[SerializeField]
		private UILabel mBtnRedeemLabel;

		private BlueVipInfo mBlueVipInfo;
		private List<UIBuleVipRewardItem> mRewards = new List<UIBuleVipRewardItem>();

		private void Start ()
		{
			Events.Subscribe(EventEnum.OnChangeSceneLoadingStart, OnChangeSceneLoadingStart);
			Events.Subscribe(EventEnum.BlueVipUpdate, OnBlueVipUpdate);
			Events.Subscribe<UserInfo.sInvenInfo[]>(EventEnum.BlueVipRedeemReward, OnBlueRewardRedeem);
		}

		public void SetShow()
		{
			OnInit ();
			OnShow();
		}

		public override void OnInit()
		{
			base.OnInit();

			Refresh();
	
			mInit = true;
		}

		private void Refresh(){
			// Clear runs first so every Refresh rebuilds the rows instead of appending to the old
			// ones.
			Clear ();
			Reward[] rewards = MonoSingleton<GameMgr>.Instance.GameTableData.BlueVipData.GetReward (0);
			GameObject rewardParent = null;
			for (int i = 0; i < rewards.Length; ++i) {
				UIBuleVipRewardItem item = UIBuleVipRewardItem.GetNew (mRewardsGrid.gameObject);
				rewardParent = item.selfRoot;

				// GetNew parents with one-argument SetParent, which keeps the world transform, so
				// the row is reset here to sit at the grid origin with unit scale.
				rewardParent.transform.localPosition = Vector3.zero;
				rewardParent.transform.localRotation = Quaternion.identity;
				rewardParent.transform.localScale = Vector3.one;
				rewardParent.layer = mRewardsGrid.gameObject.layer;

				item.SetData (rewards [i]);
				mRewards.Add (item);
			}
			// repositionNow makes the grid lay out on its next update, after all rows exist.
			mRewardsGrid.repositionNow = true;
			// Redeem is clickable only when VIP is valid and the reward has not been redeemed.
			mBtnRedeem.isEnabled = MonoSingleton<GameMgr>.Instance.MyInfo.IsBlueVipValid && !MonoSingleton<GameMgr>.Instance.MyInfo.BlueVipRewardRedeemed;
			if (mBtnRedeem.isEnabled) {
				mBtnRedeemLabel.text = NJGLocalization.GetBold("ui_bluevip_fetch");
				mBtnRedeemLabel.color = Color.white;
			} else {
				// If VIP is invalid, that message wins even when the reward is also marked
				// redeemed.
				if(!MonoSingleton<GameMgr>.Instance.MyInfo.IsBlueVipValid){
					mBtnRedeemLabel.text = NJGLocalization.GetBold("ui_bluevip_invalide");
				}
				else if(MonoSingleton<GameMgr>.Instance.MyInfo.BlueVipRewardRedeemed){
					mBtnRedeemLabel.text = NJGLocalization.GetBold("ui_bluevip_redeemed");
				}
				// Grey with alpha 150 of 255 marks the disabled state.
				mBtnRedeemLabel.color = new Color32(150,150,150,150);
			}
		}

		public void Clear(){
			for (int i = 0; i < mRewards.Count; ++i) {
				GameObject.Destroy (mRewards [i].selfRoot);
			}
			mRewards.Clear ();
		}

		public override void OnFinishedPopupHide()
		{
			base.OnFinishedPopupHide();

			mInit = false;

			MonoSingleton<UIMgr>.Instance.PopUI();
		}

		public void OnLogout()
		{
			// Both lobby and game connections are closed before the Login scene loads.
			MonoSingleton<ServerProxyMgr>.Instance.DisconnectServer(ServerProxyMgr.eType.Lobby);
			MonoSingleton<ServerProxyMgr>.Instance.DisconnectServer(ServerProxyMgr.eType.Game);

			MonoSingleton<UIMgr>.Instance.ChangeScene("Login", "Login", "Prefab/UI/Scene/Login/UILogin.prefab");
		}

		// trigger.
		private void OnChangeSceneLoadingStart()
		{
			// Runs when any scene load starts, so the dialog does not stay on the stack across the
			// change.
			MonoSingleton<UIMgr>.Instance.PopUI();
			MonoSingleton<LobbyScene>.Instance.UILobby.OnDisableUI();
		}

		public void OnPrivacy()
		{
			MonoSingleton<UIMgr>.Instance.ShowPopupMessage("Privacy Button");
		}

		public void OnHelpCenter()
		{
			MonoSingleton<UIMgr>.Instance.ShowPopupMessage("HelpCenter Button");
		}

		public void OnRedeemClick(){
			MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqBlueVipRewardRedeem ();
		}

		public void OnOfficialWebsiteClick(){
			Environment.Instance.OpenWindow (Constants.BLUE_VIP_OFFICIAL_WEBSITE);
		}
		public void OnPurchaseVIPClick(){
			int tmp = 0;
			// string.Format fills the constant's {0} placeholder with 0.
			Environment.Instance.OpenWindowInWebBox (string.Format(Constants.BLUE_VIP_PURCHASE,tmp));
		}

		// event
		private void OnBlueVipUpdate(){
			mBlueVipInfo = MonoSingleton<GameMgr>.Instance.VipInfo;
			Refresh ();
		}

		private void OnBlueRewardRedeem(UserInfo.sInvenInfo[] invens){
			// The list is rebuilt before the reward popup opens, and the array is copied into a
			// List for ShowRewards.
			Refresh ();
			ShowRewards (new List<UserInfo.sInvenInfo> (invens));
		}

		private void ShowRewards(List<UserInfo.sInvenInfo> rewards)
		{
			// An empty grant opens nothing; otherwise the lobby is reinitialised before
			// UIRewardOpen is pushed with a null first argument.
			if(rewards.Count > 0)
			{
				MonoSingleton<LobbyScene>.Instance.UILobby.OnInit();
				
				UIRewardOpen ui = MonoSingleton<UIMgr>.Instance.PushUI<UIRewardOpen>("UIRewardOpen", "Prefab/UI/Scene/Lobby/UIRewardOpen.prefab");
				ui.SetShow(null, rewards);
			}
		}
	}
}
