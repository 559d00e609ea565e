/*
 * Displays one stand card, chosen by index from the foothold table, and lets the player buy it
 * when its state allows. SetShow stores the index and rebuilds the view through OnInit and
 * UpdateCardItem. A buy click only sends a request. The OnStandBuy event then starts the card
 * animation and sound, and a delayed UpdateLevelUp refreshes the card and team panel and launches
 * the exp particle. Update, SkipAnim and closing all end that animation, and each of them is gated
 * by bAnimPlaying.
 */
using UnityEngine;

namespace DiceClient
{
	public class UIStandInfomation : UIDialog
	{
		public UIEquipCardItem uiEquipCard;
		public UILabel lbCardName;
		public UISprite spCardWhiteBoard;
		public Animation cardAnim;
		public UIButton btnCancel;
		public GameObject goReward;
		public UILabel lbRewardName;
		public UISprite spRewardItemIcon;
		public UILabel lbRewardCount;
		public UIButton btnBuy;
		public UILabel lbBuyName;
		public UILabel lbBuyPrice;
		public UISprite spPriceIcon;
		Animation expAnim;

		UICardItemData itemData;

		/// <summary>
		/// Set to true in OnStandBuy and cleared when the card animation ends or is skipped;
		/// Update, UpdateLevelUp, SkipAnim and OnBtnClose all branch on it.
		/// </summary>
		bool bAnimPlaying;
		/// <summary>
		/// Marks that PlayExpPaticle already ran for the current purchase, so SkipAnim does not
		/// start the particle a second time.
		/// </summary>
		bool bPlayPaticle;
		int cardIndex;

		AudioSource playSound;

		public override void OnConnectEvents()
		{
			base.OnConnectEvents();
			// The purchase animation starts from this event rather than from OnBuy, which only
			// sends the request.
			Events.Subscribe(EventEnum.OnStandBuy, OnStandBuy);
		}

		void Update()
		{
			// Polls every frame while a purchase animation runs; once cardAnim stops, the view is
			// rebuilt and the level-up sound is cut.
			if (!bAnimPlaying)
				return;
			if (!cardAnim.isPlaying)
			{
				OnInit();
				bAnimPlaying = false;
				if (playSound != null)
					playSound.Stop();
			}
		}

		public void SetShow(int index)
		{
			cardIndex = index;
			OnInit();
			OnShow();
		}

		public override void OnInit()
		{
			base.OnInit();

			MonoSingleton<LobbyScene>.Instance.UILobby.UITeamMgr.InitExpItemPanel();
			MonoSingleton<LobbyScene>.Instance.UILobby.UITeamMgr.OnInit();
			NGUITools.SetActive(btnCancel.gameObject, true);

			if (expAnim != null)
				Helper.StopInit(expAnim);

			// Resets the white board to fully transparent white.
			spCardWhiteBoard.color = new Color(1f, 1f, 1f, 0f);
			UpdateCardItem();
		}

		void UpdateCardItem()
		{
			var itemParam = GameMgr.Instance.GameTableData.GetFoothold(cardIndex);

			// The card counts as Holding if the player owns the foothold or has at least one
			// StandPiece material, and as NotFound otherwise; the switch below reads
			// itemData.state, not this local.
			UICardItemData.eState setState = UICardItemData.eState.NotFound;
			var foothold = GameMgr.Instance.MyInfo.listFootholdInfo.Find(x => x.ID == itemParam.Index);
			if(foothold == null)
			{
				int _stack = GameMgr.Instance.MyInfo.GetMaterialCount(itemParam.StandPiece);

				if(_stack > 0)
					setState = UICardItemData.eState.Holding;
				else
					setState = UICardItemData.eState.NotFound;
			}
			else
			{
				setState = UICardItemData.eState.Holding;
			}
			
			itemData = new UICardItemData(itemParam, GoodsType.Foothold, setState);
			uiEquipCard.Set(0, itemData);

			var standParam = GameMgr.Instance.GameTableData.GetStand(itemData.ID);
			lbCardName.text = NJGLocalization.Get(standParam.Name);

			switch (itemData.state)
			{
				case UICardItemData.eState.Holding:// 보유
				case UICardItemData.eState.Use:// 사용 중
				case UICardItemData.eState.Buyable:// 구매 가능
											NGUITools.SetActive(goReward, true);
											NGUITools.SetActive(btnBuy.gameObject, true);
											NGUITools.SetActive(spRewardItemIcon.gameObject, true);
											lbBuyName.text = NJGLocalization.Get("name_purchase");
											// Clearing before adding stops repeated refreshes from
											// stacking OnBuy handlers, so one click sends one
											// request.
											btnBuy.onClick.Clear();
											EventDelegate onBuy = new EventDelegate(this, "OnBuy");
											EventDelegate.Add(btnBuy.onClick, onBuy);
											lbBuyPrice.text = itemData.price.ToString("n0");
											
											if (itemData.upgradable == UICardItemData.eUpgradeState.LackGold)
											{
												// When gold is short, the price is drawn in light
												// red (255, 88, 88).
												lbBuyPrice.color = new UnityEngine.Color(1F, 88F / 255F, 88F / 255F, 1F);
											}
											else
											{
												lbBuyPrice.color = UnityEngine.Color.white;
											}

											lbRewardCount.text = itemData.exp.ToString();
											// Upgradable enables the button, and LackGold keeps it
											// visible but disabled; the other listed states hide
											// the buy area just like an unowned card.
											switch (itemData.upgradable)
											{
												case UICardItemData.eUpgradeState.Upgradable: btnBuy.isEnabled = true; break;
												case UICardItemData.eUpgradeState.NotHold:
												case UICardItemData.eUpgradeState.LackCard:
												case UICardItemData.eUpgradeState.LackLevel:
												case UICardItemData.eUpgradeState.MaxLevel:
													SetUIInfomationOnly();
													break;
												case UICardItemData.eUpgradeState.LackGold:
													btnBuy.isEnabled = false;
													break;
											}
											break;
				case UICardItemData.eState.NotFound://미보유
				case UICardItemData.eState.Lock://개방 전
											SetUIInfomationOnly();
											break;
			}
		}

		void UpdateLevelUp()
		{
			// Runs through Invoke 0.02 seconds after OnStandBuy, and does nothing if the animation
			// was already skipped or the dialog is hidden.
			if (!bAnimPlaying)
				return;

			if (gameObject.activeSelf == false)
				return;

			UpdateCardItem();
			// The team panel is reinitialized with CheckLevelUP off, and the flag is restored
			// before UpdateUserInfo runs.
			MonoSingleton<LobbyScene>.Instance.UILobby.UITeamMgr.CheckLevelUP = false;
			MonoSingleton<LobbyScene>.Instance.UILobby.UITeamMgr.OnInit();
			MonoSingleton<LobbyScene>.Instance.UILobby.UITeamMgr.CheckLevelUP = true;
			MonoSingleton<LobbyScene>.Instance.UILobby.UITeamMgr.UpdateUserInfo();

			PlayExpPaticle();
		}

		void PlayExpPaticle()
		{
			bPlayPaticle = true;

			// expAnim is fetched lazily from the team manager on first use and then kept.
			if (expAnim == null)
				expAnim = MonoSingleton<LobbyScene>.Instance.UILobby.UITeamMgr.expAnim;

			// Both points are converted from NGUI objects to world positions through the main
			// camera, so the particle travels from the card's white board to the team panel's exp
			// target; the callbacks start and stop the exp animation.
			Vector3 dest = Helper.Get3DPosFromNGUIObj(Camera.main, MonoSingleton<LobbyScene>.Instance.UILobby.UITeamMgr.expEffectDest.gameObject);
			Vector3 start = Helper.Get3DPosFromNGUIObj(Camera.main, spCardWhiteBoard.gameObject);

			MonoSingleton<LobbyScene>.Instance.PlayExpParticle(dest, start, PlayExpGetAnim, StopExpGetAnim);
		}

		public void PlayExpGetAnim()
		{
			if (expAnim == null)
				return;

			// Does not restart an animation that is already playing.
			if (expAnim.isPlaying)
				return;

			expAnim.Play();
		}

		public void StopExpGetAnim()
		{
			if (expAnim != null)
				Helper.StopInit(expAnim);
		}

		public void OnBuy()
		{
            if (itemData.type != GoodsType.Foothold)
				return;

			// In the standalone config, no request is sent.
			if (!AppMgr.Instance.ConfigData.standAlone)
				ServerProxyMgr.Instance.LobbyServerProxy.ReqStandBuy(itemData.ID);
		}

		public void OnStandBuy()
		{
			// Hides cancel for the duration of the animation; OnInit shows it again.
			NGUITools.SetActive(btnCancel.gameObject, false);
			MonoSingleton<LobbyScene>.Instance.UILobby.UITeamMgr.MoveExpItemToPanel(gameObject);
			// bAnimPlaying is set later in this same call, so it is already true when
			// UpdateLevelUp checks it.
			Invoke("UpdateLevelUp", 0.02F);
			playSound = MonoSingleton<SoundManager>.Instance.PlayOnce("ui_cardlevelup" , 1f);
			bAnimPlaying = true;
			bPlayPaticle = false;
			cardAnim.Play();
		}

		void SetUIInfomationOnly()
		{
			NGUITools.SetActive(goReward, false);
			// Clears the labels so that no text from a previous card remains.
			lbRewardCount.text = string.Empty;
			lbRewardName.text = string.Empty;

			NGUITools.SetActive(spRewardItemIcon.gameObject, false);
			NGUITools.SetActive(btnBuy.gameObject, false);
		}

		public void SkipAnim()
		{
			if (bAnimPlaying)
			{
				MonoSingleton<LobbyScene>.Instance.UILobby.UITeamMgr.UpdateUserInfo();
				UIAnimationHelper helper = cardAnim.GetComponent<UIAnimationHelper>();
				if (helper != null)
				{
					// Plays the helper's second particle, and only when at least two exist.
					if (helper.particles != null && helper.particles.Length >= 2)
					{
						helper.particles[1].Play();
					}
				}

				if (playSound != null)
					playSound.Stop();

				bAnimPlaying = false;

				// If the skip comes before the delayed UpdateLevelUp, the particle starts here
				// instead; because bAnimPlaying is now false, UpdateLevelUp returns without
				// starting a second one.
				if (!bPlayPaticle)
				{
					PlayExpPaticle();
				}

				Helper.StopInit(cardAnim);
				OnInit();
			}
		}

		public override void OnBtnClose()
		{
			// While the animation runs, the first close acts as a skip and a second close actually
			// closes.
			if (bAnimPlaying)
			{
				SkipAnim();
			}
			else
			{
				base.OnBtnClose();
			}
		}

		public override void OnFinishedPopupHide()
		{
			base.OnFinishedPopupHide();

			// Resets the team panel, stops animations and sound, drops the item data and pops this
			// dialog from the UI stack.
			MonoSingleton<LobbyScene>.Instance.UILobby.UITeamMgr.InitExpItemPanel();
			Helper.StopInit(cardAnim);
			if (playSound != null)
			{
				playSound.Stop();
				playSound = null;
			}
			if (expAnim != null)
				Helper.StopInit(expAnim);
			itemData = null;
			UIMgr.Instance.PopUI();
		}
	}
}
