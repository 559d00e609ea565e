/*
 * Drives the lobby screen of the dice game. It shows the player's gold, diamonds and money, lights
 * guide dots on the shop, box, team, achievement and post buttons, places the player's pawns on
 * the 3D lobby map, and opens the other lobby dialogs from button handlers. OnInit is the entry
 * point. It is re-run after purchases and end-of-game rewards to redraw everything from the MyInfo
 * state held by the GameMgr singleton. It also starts a per-second coroutine for the box dot,
 * plays any pending end-of-game reward sequence and reports an arena channel change to the server,
 * and OnDisableUI undoes the fog, background, pawn and timer state that OnInit sets up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine.SocialPlatforms;

using static GameTable;

namespace DiceClient
{
/// <summary>
/// Awake and OnInit use goGold, goDia, goTeamMgr, goBoxMgr, goBlackPanel and the label fields
/// without null checks, so every one of them must be assigned in the prefab.
/// </summary>
public class UILobby : UIDialog
{
	public UIUserInfo uiUserInfo;
	public UINetworkStatus uiNetworkStatus;
	/// <summary>
	/// lbGold and lbDia must each carry a NumberRollEffect component; lbMoney is written directly
	/// as bold text by SetUserInfo.
	/// </summary>
	public UILabel lbMoney;
	public UILabel lbGold;
	public UILabel lbDia;
	/// <summary>
	/// Hidden on every OnInit and shown only while the end-of-game reward screen is pushed.
	/// </summary>
	public GameObject goBlackPanel;
	public GameObject goRewardEffectPos;

	[Header("Anchors")]
	public Transform transLeftTop;
	public Transform transLeftCenter;
	public Transform transLeftBottom;
	public Transform transCentertTop;
	public Transform transCentertBottom;
	public Transform transRightTop;
	/// <summary>
	/// transRightCenter is where ResetWidget_MissionGoal returns the repeat-mission panel.
	/// </summary>
	public Transform transRightCenter;
	public Transform transRightBottom;

	[Header("Mission Goal")]
	public UIRepeatMission uiRepeatMission;

	[Header("Anim Object")]
	public GameObject goGold;
	public GameObject goDia;
	public GameObject goTeamMgr;
	public GameObject goBoxMgr;
	public GameObject goMissionGoal;
	public GameObject goArena;
	public GameObject goMoneyIcon;
	/// <summary>
	/// Played only through the public Play...Particle methods near the end of the class.
	/// </summary>
	public ParticleSystem psExpIcon;
	public ParticleSystem psGoldIcon;
	public ParticleSystem psDiaIcon;
	public ParticleSystem psMoneyIcon;
	public GameObject goMoneyIconHighlight;
	public ParticleSystem psMissionGoal;

	[Header("User Alram")]
	public UIGuideDot gdShop;
	public UIGuideDot gdBox;
	public UIGuideDot gdTeam;
	public UIGuideDot gdAchieve;
	public UIGuideDot gdPost;
	[Header("Character Foothold")]
	public UISprite[] lCharaFoothold;
	[Header("QQHall")]
	public GameObject qqhallRoot;
	public UISprite qqhallIcon;
	public GameObject bluevipRoot;
	public GameObject bluevipButton;
	public GameObject bluevipTips;
	public UISprite bluevipIcon;

	public GameObject qqcommunicationButton;
	public GameObject communicationContent;
	/// <summary>
	/// Set whenever OnBtnChest pushes the box dialog; the property exposes the last pushed
	/// instance, or null before the first push.
	/// </summary>
	UIBoxMgr uiBoxMgr = null;
	public UIBoxMgr UIBoxMgr
	{
		get{ return uiBoxMgr; }
		set{ uiBoxMgr = value; }
	}

	/// <summary>
	/// Set by each of the four team-dialog handlers; the property exposes the last pushed instance.
	/// </summary>
	UITeamMgr uiTeamMgr = null;
	public UITeamMgr UITeamMgr
	{
		get{ return uiTeamMgr; }
		set{ uiTeamMgr = value; }
	}

	/// <summary>
	/// Set to true at the start of IEPlayRewardEndGame and cleared there only when there was
	/// nothing to show; otherwise it stays true until set through IsPlayRewardGame. While it is
	/// true, CheckChangeArena does nothing.
	/// </summary>
	private bool mIsPlayRewardGame = false;
	public bool IsPlayRewardGame
	{
		get{ return mIsPlayRewardGame; }
		set{ mIsPlayRewardGame = value; }
	}

	bool[] lTutorialShowCardIndex = new bool[4];
	string BottomCardImg = "BottomCardImg";

	/// <summary>
	/// Each of these holds the dialog most recently returned by PushUI in its button handler.
	/// </summary>
	UILobbyEvent uiLobbyEvent = null;
	UIPostMgr uiPostMgr = null;
	UIShopMgr uiShopMgr = null;
	UIRankMgr uiRankMgr = null;
	UIOptionMgr uiOptionMgr = null;
	UIAchievement uiAchievement = null;
	UIGameStartMgr uiGameStartMgr = null;
	UIArenaInfo uiArenaInfo = null;
	UIWaitingGame uiWaitingGame = null;
	UISelectMode uiSelectMode = null;
	UIBlueVipMgr uiBlueVipMgr = null;
	UIQQHallMgr uiQQHallMgr = null;

	int tutorialStep = 0;

	/// <summary>
	/// Original parents of the four movable widgets, captured once in Awake before anything can
	/// reparent them.
	/// </summary>
	Transform transGold = null;
	Transform transDia = null;
	Transform transTeamMgr = null;
	Transform transBoxMgr = null;

	/// <summary>
	/// Message built by CheckChangeArena, then shown and cleared by OnUserChannelNotice.
	/// </summary>
	string arenaModMsg = string.Empty;

	/// <summary>
	/// Awake runs before any OnInit, so these parents reflect the prefab's layout; each
	/// ResetWidget_* compares the widget's current parent against them.
	/// </summary>
	public void Awake()
	{
		transGold = goGold.transform.parent;
		transDia = goDia.transform.parent;
		transTeamMgr = goTeamMgr.transform.parent;
		transBoxMgr = goBoxMgr.transform.parent;
	}
	
	/// <summary>
	/// Hooks the channel-notice event and both shop purchase results; each handler refreshes this
	/// screen from MyInfo.
	/// </summary>
	public override void OnConnectEvents()
	{
		base.OnConnectEvents();

		Events.Subscribe(EventEnum.OnUserChannelNotice, OnUserChannelNotice);
		Events.Subscribe<ResShopDiaBuy>(EventEnum.OnShopDiaBuy, OnShopDiaBuy);
		Events.Subscribe<ResShopGoldBuy>(EventEnum.OnShopGoldBuy, OnShopGoldBuy);
	}
	
	/// <summary>
	/// The order matters. OnInit calls SetUserInfo, which snaps the counters to the balance before
	/// the purchase is added, so the final UpdateMoneyInfo(true) rolls the label from the old count
	/// to the new one. For example, with 100 diamonds and a pack of 50, the label shows 100 and
	/// then rolls to 150.
	/// </summary>
	public void OnShopDiaBuy(ResShopDiaBuy resShopDiaBuy)	
	{
		MonoSingleton<SoundManager>.Instance.PlayOnce("ui_get_dia", 1f);
		OnInit();

		// Looks the pack up by the shop index in the response; its Amount is the number of
		// diamonds added to the local balance.
		GoodsTable.Base.Param goodsParam = MonoSingleton<GameMgr>.Instance.GameTableData.GetDiaGoodsByShopIndex(resShopDiaBuy.shopIndex);
		MonoSingleton<GameMgr>.Instance.MyInfo.AddCashDia((ulong)goodsParam.Amount); // 서버에서 DB처리가 되므로 이후 요청하면 서버의 데이터가 내려옴.

		// Spawns the diamond effect at the label's world position and puts it and its children on
		// layer 5, Unity's built-in UI layer.
		var fx = MonoSingleton<EffectMgr>.Instance.Play("FX_Result_Diamond", lbDia.transform.position);
		Helper.SetLayer(fx.gameObject, 5, true);

		UpdateMoneyInfo(true);
	}
	
	/// <summary>
	/// Follows the same order as OnShopDiaBuy: OnInit snaps the counters, then the local balance
	/// changes and the gold label rolls. Both sides of the trade are applied locally: SubPrice
	/// removes Price in the currency PriceType names, and AddGold adds the row's Gold.
	/// </summary>
	public void OnShopGoldBuy(ResShopGoldBuy resShopGoldBuy)	
	{
		MonoSingleton<SoundManager>.Instance.PlayOnce("ui_get_gold", 1f);
		OnInit();

		// Matches the row by the shop index of the original request carried in the response.
		ShopTable.GoldList.Param goldParam = MonoSingleton<GameMgr>.Instance.GameTableData.ShopData.GoldLists.Find(x=>x.Index == resShopGoldBuy.req.shopIndex);
		UserInfo myInfo = MonoSingleton<GameMgr>.Instance.MyInfo;
		myInfo.SubPrice(goldParam.PriceType, goldParam.Price); 
		myInfo.AddGold(goldParam.Gold); // 서버에서 DB처리가 되므로 이후 요청하면 서버의 데이터가 내려옴.

		var fx = MonoSingleton<EffectMgr>.Instance.Play("FX_Result_Gold", lbGold.transform.position);
		Helper.SetLayer(fx.gameObject, 5, true);

		UpdateMoneyInfo(true);
	}

	/// <summary>
	/// With rollEffect, MoveToTime animates both labels from their shown value to MyInfo's. Without
	/// it, InitValue sets them at once. lbMoney is not touched here.
	/// </summary>
	public void UpdateMoneyInfo(bool rollEffect = false)
	{
		if ( rollEffect )
		{
			lbGold.GetComponent<NumberRollEffect>().MoveToTime(MonoSingleton<GameMgr>.Instance.MyInfo.Gold);
			lbDia.GetComponent<NumberRollEffect>().MoveToTime(MonoSingleton<GameMgr>.Instance.MyInfo.Dia); 
		}
		else
		{
			lbGold.GetComponent<NumberRollEffect>().InitValue(MonoSingleton<GameMgr>.Instance.MyInfo.Gold);
			lbDia.GetComponent<NumberRollEffect>().InitValue(MonoSingleton<GameMgr>.Instance.MyInfo.Dia); 
		} 
	}

	/// <summary>
	/// Rebuilds the whole lobby from MyInfo and can run many times: when the lobby is shown, after
	/// each shop purchase, and from IEPlayRewardEndGame. CreateRewardObjects runs before
	/// CheckEndGameReward, so the cards, chest and mission icons exist by the time the reward
	/// sequence starts.
	/// </summary>
	public override void OnInit()
	{
		base.OnInit();

		RenderSettings.fog = true;

		goBlackPanel.SetActive(false);
		CreateRewardObjects();

		// BG Flat 설정.
		MonoSingleton<UIMgr>.Instance.SetBGType(UIMgr.eBGType.Ground);

		SetUserInfo();

		CheckGuideDot();
		CheckAchievement();
		ReportLeaderboard();

		// Started by name because PlayGame and OnDisableUI stop it with StopCoroutine(string),
		// which only stops coroutines started by name.
		StartCoroutine("CheckUpdateTime");

		CheckEndGameReward();
		CheckChangeArena();
		uiRepeatMission.OnInit();

		uiNetworkStatus.OnInit();
		// ActivePawn shows the map and pawns, and RefreshPawn is given UpdatePawn as the callback
		// that places them.
		ActivePawn(true);
		MonoSingleton<LobbyScene>.Instance.RefreshPawn(UpdatePawn, false);

		// Moves the repeat-mission panel under the front UI panel; ResetWidget_MissionGoal moves
		// it back when the lobby is disabled.
		Helper.ChangePanel(MonoSingleton<UIMgr>.Instance.UIFrontPanel, uiRepeatMission.gameObject);

		// LOBBY OOPS 처리.
		if ( MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIBoxOpen>() == null &&
			 MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIRewardOpen>() == null )
		{
			ResetWidget(); 
		}
	}

	/// <summary>
	/// Forwards a left click on the 3D lobby map to the pawn under it, unless the pointer is over
	/// NGUI. Desktop and editor builds use NGUI's isOverUI. Elsewhere, the first touch is raycast
	/// against the UI, and with no touch the flag stays false.
	/// </summary>
	void Update()
	{
		bool _isOverUI = false;
		if ( Application.platform == RuntimePlatform.WindowsEditor ||
			 Application.platform == RuntimePlatform.WindowsPlayer ||
			 Application.platform == RuntimePlatform.OSXEditor ||
			 Application.platform == RuntimePlatform.OSXPlayer )
		{
			_isOverUI = UICamera.isOverUI; 
		}
		else
		{
			if ( Input.touchCount > 0 )
				_isOverUI = UICamera.Raycast(Input.GetTouch(0).position);
		}

		if ( _isOverUI )
			return;

		if ( Input.GetMouseButtonDown(0) )
		{
			// The ray is cast from the lobby map camera rather than the UI camera, because the
			// pawns are in the map scene.
			Ray ray = MonoSingleton<LobbyScene>.Instance.MapData.lobbyMapCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit = new RaycastHit();
			// Only bit 11 is set, so the physics raycast hits colliders on layer 11 and ignores
			// every other layer.
			int layerMask = 1 << 11;
			if ( Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask) )
			{
				// A hit on a layer-11 collider that has no Pawn component is ignored.
				Pawn pawn = hit.transform.GetComponent<Pawn>();

				if ( pawn != null )
				{
					pawn.PlayLobbySelectAnim();
				} 
			} 
		} 
	}

#region System
	/// <summary>
	/// Five card items are built on the first CreateRewardObjects call and reused; later calls only
	/// rescale and hide them.
	/// </summary>
	UICardItem[] lUICard = null;
	GameObject goEndGameRewardBox = null;
	/// <summary>
	/// Builds the card items, the chest and the mission-goal icons under the front UI root once,
	/// and hides them again on every call, so each OnInit starts with them inactive. The null
	/// checks keep repeated OnInit calls from creating duplicates.
	/// </summary>
	void CreateRewardObjects()
	{
		if ( lUICard == null )
		{
			lUICard = new UICardItem[5]; 
			for ( int i = 0; i < lUICard.Length; ++i )
			{
				GameObject obj = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/UI/Scene/Lobby/UIItems/UICardItem.prefab");
				lUICard[i] = obj.GetComponent<UICardItem>();
				lUICard[i].ResetOffset();
				lUICard[i].EnableCollider(false);

				// Removes every NGUI UIPlayAnimation from the card, so it plays none of its button
				// animations; its collider is already off.
				UIPlayAnimation[] uiAnims = obj.GetComponentsInChildren<UIPlayAnimation>();
				foreach ( UIPlayAnimation backwidget in uiAnims )
					GameObject.Destroy(backwidget);

				// 보상 얻기에서 쓰일 카드 UI (UIRewardOpen.cs) 를 Front 에 그리도록 설정.
				Transform objTransform = obj.transform;
				// The card is parented under the front UI root with an identity local transform
				// and the root's layer, so it takes the root's position, scale and rendering
				// layer.
				objTransform.parent = MonoSingleton<UIMgr>.Instance.UIFrontRoot.transform;
				objTransform.localPosition = Vector3.zero;
				objTransform.localRotation = Quaternion.identity;
				objTransform.localScale = Vector3.one;
				obj.layer = MonoSingleton<UIMgr>.Instance.UIFrontRoot.layer;

				// SmartList Depth Modify
				int depthModifyValue = (lUICard.Length-i) * 10;
				UIWidget[] frontWidget = lUICard[i].GetComponentsInChildren<UIWidget>();
				foreach (UIWidget backwidget in frontWidget)
					backwidget.depth += depthModifyValue;
			} 
		}

		for ( int i = 0; i < lUICard.Length; ++i )
		{
			// cardScale is the 1.28 field declared near the end of the class.
			lUICard[i].SetScale(cardScale);
			lUICard[i].gameObject.SetActive(false);
		}

		if ( goEndGameRewardBox == null )
		{
			goEndGameRewardBox = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/UI/Scene/Lobby/UIItems/EndGameRewardBox.prefab");

			// Reward 얻기에서 쓰일 보물상자 UI (UIRewardOpen.cs) 를 Front 에 그리도록 설정.
			Transform objTransform = goEndGameRewardBox.transform;
			objTransform.parent = MonoSingleton<UIMgr>.Instance.UIFrontRoot.transform;
			objTransform.localPosition = Vector3.zero;
			objTransform.localRotation = Quaternion.identity;
			objTransform.localScale = Vector3.one;
			goEndGameRewardBox.layer = MonoSingleton<UIMgr>.Instance.UIFrontRoot.layer; 

			goEndGameRewardBox.SetActive(false);
		}

		// lGoMissionGoalIcon is declared in the GPGS region; its three icons are built on first
		// use.
		if ( lGoMissionGoalIcon == null )
		{
			lGoMissionGoalIcon = new GameObject[3];
			for ( int i = 0; i < lGoMissionGoalIcon.Length; ++i )
			{
				lGoMissionGoalIcon[i] = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/UI/Scene/Lobby/UIItems/MissionGoalIcon.prefab");

				// 미션 목표 아이콘을 Front 에 그리도록 설정.
				Transform objTransform = lGoMissionGoalIcon[i].transform;
				objTransform.parent = MonoSingleton<UIMgr>.Instance.UIFrontRoot.transform;
				objTransform.localPosition = Vector3.zero;
				objTransform.localRotation = Quaternion.identity;
				objTransform.localScale = Vector3.one;
				lGoMissionGoalIcon[i].layer = MonoSingleton<UIMgr>.Instance.UIFrontRoot.layer; 

				lGoMissionGoalIcon[i].SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Returns the gold, diamond, team and box widgets to their Awake-time parents; each step does
	/// nothing if that widget was not moved.
	/// </summary>
	public void ResetWidget()
	{
		ResetWidget_Gold();
		ResetWidget_Dia();
		ResetWidget_TeamMgr();
		ResetWidget_BoxMgr();
	}
	
	/// <summary>
	/// The four ResetWidget_* methods share one pattern: Helper.ChangePanel is called only when the
	/// widget's parent differs from the cached one.
	/// </summary>
	public void ResetWidget_Gold()
	{
		if ( goGold.transform.parent != transGold )
		{
			Helper.ChangePanel(gameObject.GetComponent<UIPanel>(), transGold, goGold);
		}
	}
	
	public void ResetWidget_Dia()
	{
		if ( goDia.transform.parent != transDia )
		{
			Helper.ChangePanel(gameObject.GetComponent<UIPanel>(), transDia, goDia);
		}
	}
	
	public void ResetWidget_TeamMgr()
	{
		if ( goTeamMgr.transform.parent != transTeamMgr )
		{
			Helper.ChangePanel(gameObject.GetComponent<UIPanel>(), transTeamMgr, goTeamMgr);
		}
	}
	
	public void ResetWidget_BoxMgr()
	{
		if ( goBoxMgr.transform.parent != transBoxMgr )
		{
			Helper.ChangePanel(gameObject.GetComponent<UIPanel>(), transBoxMgr, goBoxMgr);
		}
	}
	
	/// <summary>
	/// Callback for LobbyScene.RefreshPawn that places the pawns on the map footholds, each rotated
	/// 180° around Y. If pawn 0 is the only one present, it goes to foothold 1. Otherwise pawn i
	/// goes to foothold i for each i below lCharaFoothold.Length, skipping empty slots. Pawns are
	/// shown only if this lobby object is active.
	/// </summary>
	public void UpdatePawn()
	{
		// Sets the card-info camera's orthographic half-height to 1.7 units.
		MonoSingleton<LobbyScene>.Instance.CardInfoCamera.orthographicSize = 1.7f;

		LobbyMapData lobbyMapData = MonoSingleton<LobbyScene>.Instance.Map.GetComponent<LobbyMapData>();
		// lPawn needs at least three entries, because indices 1 and 2 are read even when pawn 0 is
		// the only pawn; lFootholdPos needs at least as many entries as lCharaFoothold.
		if ( MonoSingleton<LobbyScene>.Instance.lPawn[0] != null && MonoSingleton<LobbyScene>.Instance.lPawn[1] == null && MonoSingleton<LobbyScene>.Instance.lPawn[2] == null )
		{
			MonoSingleton<LobbyScene>.Instance.lPawn[0].transform.position = lobbyMapData.lFootholdPos[1].transform.position;
			MonoSingleton<LobbyScene>.Instance.lPawn[0].transform.rotation = Quaternion.Euler(new Vector3(0f, 180f, 0f));
			MonoSingleton<LobbyScene>.Instance.lPawn[0].Active(gameObject.activeSelf, true);
		}
		else
		{
			for ( int i = 0; i < lCharaFoothold.Length; ++i )
			{
				if ( MonoSingleton<LobbyScene>.Instance.lPawn[i] == null )
					continue;

				MonoSingleton<LobbyScene>.Instance.lPawn[i].transform.position = lobbyMapData.lFootholdPos[i].transform.position;
				MonoSingleton<LobbyScene>.Instance.lPawn[i].transform.rotation = Quaternion.Euler(new Vector3(0f, 180f, 0f));
				MonoSingleton<LobbyScene>.Instance.lPawn[i].Active(gameObject.activeSelf, true);
			} 
		}
	}
#endregion
	
#region CheckGuideDot
	// 경기 후 랜덤 보상
	void CheckEndGameReward()
	{
		// The flag is cleared before the coroutine starts because IEPlayRewardEndGame calls OnInit
		// synchronously before its first yield. Clearing it afterwards would let that nested
		// OnInit start the reward sequence again.
		if ( MonoSingleton<GameMgr>.Instance.isEndGameReward )
		{
			MonoSingleton<GameMgr>.Instance.isEndGameReward = false;
			
			StartCoroutine(IEPlayRewardEndGame());
		}
	}

	/// <summary>
	/// Runs on the OnUserChannelNotice event. It opens the arena info dialog, shows the promotion
	/// or demotion text prepared by CheckChangeArena, and then resets the message and the pending
	/// flag.
	/// </summary>
	public void OnUserChannelNotice()
	{
		OnBtnArena();
		MonoSingleton<UIMgr>.Instance.ShowPopupMessage( arenaModMsg );
		arenaModMsg = string.Empty;
		mIsPlayCheckArenaGame = false;
	}

	/// <summary>
	/// Skipped while an end-of-game reward is pending or playing. Otherwise, when MyInfo.Channel
	/// differs from ChannelNotice, it formats the arena message and asks the server to record the
	/// current channel. For example, Channel 3 with ChannelNotice 2 gives 3 − 2 = 1, which is above
	/// 0, so the 'up' text is used; Channel 1 with ChannelNotice 2 gives −1 and the 'down' text.
	/// </summary>
	void CheckChangeArena()
	{
		if ( MonoSingleton<GameMgr>.Instance.isEndGameReward == true || mIsPlayRewardGame == true )
			return;

		bool isCheckArenaGame = false;
		int channelNotice = MonoSingleton<GameMgr>.Instance.MyInfo.ChannelNotice;
		if ( channelNotice != MonoSingleton<GameMgr>.Instance.MyInfo.Channel )
		{
			isCheckArenaGame = true;
		}

		if ( isCheckArenaGame == false )
			return;

		arenaModMsg = string.Format(NJGLocalization.Get("ui_arena"), MonoSingleton<GameMgr>.Instance.MyInfo.Channel);
		if ( MonoSingleton<GameMgr>.Instance.MyInfo.Channel - channelNotice > 0 )
		{
			arenaModMsg = arenaModMsg + " " + NJGLocalization.Get("ui_arena_up") + "!";
		}
		else
		{
			arenaModMsg = arenaModMsg + " " + NJGLocalization.Get("ui_arena_down") + "!";
		}

		mIsPlayCheckArenaGame = true;
		// Channel is cast to sbyte for the request, so it must lie in −128..127.
		MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserChannelNotice((sbyte)MonoSingleton<GameMgr>.Instance.MyInfo.Channel);
	}

	/// <summary>
	/// Returns early when MyInfo is null, leaving every label unchanged.
	/// </summary>
	public void SetUserInfo(bool rollEffect = false)
	{
		UserInfo userInfo = MonoSingleton<GameMgr>.Instance.MyInfo;
		if (userInfo == null)
			return;

		if ( rollEffect )
		{
			lbGold.GetComponent<NumberRollEffect>().MoveToTime(MonoSingleton<GameMgr>.Instance.MyInfo.Gold);
			lbDia.GetComponent<NumberRollEffect>().MoveToTime(MonoSingleton<GameMgr>.Instance.MyInfo.Dia); 
		}
		else
		{
			lbGold.GetComponent<NumberRollEffect>().InitValue(MonoSingleton<GameMgr>.Instance.MyInfo.Gold);
			lbDia.GetComponent<NumberRollEffect>().InitValue(MonoSingleton<GameMgr>.Instance.MyInfo.Dia); 
		}

		uiUserInfo.UpdateInfo();

		int _maxNum = 4;
		int pawnSlotNum = -1;
		UserInfo.sCharacterInfo pawnInfo = null;
		CharacterTable.Base.Param characterParam = null;
		UICardItemData cardData = null;
		for ( int i = 0; i < _maxNum; ++i )
		{
			pawnSlotNum = i;
			pawnInfo = MonoSingleton<GameMgr>.Instance.MyInfo.GetPawnInfoBySlot(pawnSlotNum);
			
			if ( pawnInfo == null )
				continue;

			characterParam = MonoSingleton<GameMgr>.Instance.GameTableData.GetCharacter(pawnInfo.ID);
			cardData = new UICardItemData(characterParam, GoodsType.Character, UICardItemData.eState.Use, null);
		}

		// 'n0' groups digits and drops decimals, so 1234567 becomes 1,234,567 in an English
		// culture; the result is then wrapped by Helper.Bold.
		lbMoney.text = Helper.Bold(userInfo.Money.ToString("n0"));

		// The blue-VIP entrance sprite switches on QQHallNewRedeemed.
		if ( MonoSingleton<GameMgr>.Instance.MyInfo.QQHallNewRedeemed )
			bluevipIcon.spriteName = "bluevip_entrance_2";
		else
			bluevipIcon.spriteName = "bluevip_entrance_1";
		// The hover handlers are assigned rather than added, so repeated SetUserInfo calls do not
		// stack them.
		UIEventListener.Get(bluevipButton).onHover = OnBtnBlueVipHover;
		bluevipRoot.gameObject.SetActive(MonoSingleton<GameMgr>.Instance.Platform == EChannel.QQHALL);
		qqhallRoot.gameObject.SetActive(MonoSingleton<GameMgr>.Instance.Platform == EChannel.QQHALL);
		qqcommunicationButton.gameObject.SetActive(MonoSingleton<GameMgr>.Instance.Platform == EChannel.QQHALL);
		UIEventListener.Get(qqcommunicationButton).onHover = OnBtnQQCommunicationHover;
	}

	/// <summary>
	/// Refreshes the shop, team, achievement and post dots once per OnInit; the box dot is handled
	/// by the CheckUpdateTime coroutine.
	/// </summary>
	public void CheckGuideDot()
	{
		CheckGuideDot_Shop();
		CheckGuideDot_Team();
		CheckGuideDot_Achievement();
		CheckGuideDot_Post();
	}

	/// <summary>
	/// Refreshes the box dot immediately, then aligns to the next whole second of the system clock
	/// and repeats every second until it is stopped by name. If Now.Millisecond is 250, the first
	/// wait is (1000 − 250) / 1000 = 0.75 s; at exactly 0 the wait is skipped. One WaitForSeconds
	/// instance is reused for every tick.
	/// </summary>
	IEnumerator CheckUpdateTime()
	{
		CheckGuideDot_Box();

		int millisec = System.DateTime.Now.Millisecond;
		if (millisec != 0)
		{
			int waitMillisec = 1000 - millisec;
			yield return new WaitForSeconds(waitMillisec / 1000f);
		}

		WaitForSeconds wfs = new WaitForSeconds(1f);
		while (true)
		{
			yield return wfs;

			CheckGuideDot_Box();
		}
	}

	/// <summary>
	/// Checks box slots 0 to 3 in turn. Any new box makes the dot show 'new' whatever the openable
	/// count; otherwise it shows the number of openable boxes. For example, slots 0 and 2 openable
	/// with none new gives Set(2), while a new box in slot 3 gives SetNew. Slots for which
	/// GetBoxBySlotNum returns null count for nothing.
	/// </summary>
	private void CheckGuideDot_Box()
	{
		UserInfo.sTimeBoxInfo boxInfo = null;
		int boxAlramCount = 0;
		int newBoxAlram = 0;
		int boxSlotNum = 0;
		
		boxInfo = MonoSingleton<GameMgr>.Instance.MyInfo.GetBoxBySlotNum(boxSlotNum);
		if (boxInfo != null) 
		{
			if (boxInfo.GetState() == UserInfo.sTimeBoxInfo.State.Openable)
				boxAlramCount++;

			if (Helper.IsNewCard(GoodsType.Box, boxInfo.boxID, boxSlotNum))
				newBoxAlram++;
		}
		boxSlotNum++;
		
		boxInfo = MonoSingleton<GameMgr>.Instance.MyInfo.GetBoxBySlotNum(boxSlotNum);
		if (boxInfo != null) 
		{
			if (boxInfo.GetState() == UserInfo.sTimeBoxInfo.State.Openable)
				boxAlramCount++;

			if (Helper.IsNewCard(GoodsType.Box, boxInfo.boxID, boxSlotNum))
				newBoxAlram++;
		}
		boxSlotNum++;
		
		boxInfo = MonoSingleton<GameMgr>.Instance.MyInfo.GetBoxBySlotNum(boxSlotNum);
		if (boxInfo != null) 
		{
			if (boxInfo.GetState() == UserInfo.sTimeBoxInfo.State.Openable)
				boxAlramCount++;

			if (Helper.IsNewCard(GoodsType.Box, boxInfo.boxID, boxSlotNum))
				newBoxAlram++;
		}
		boxSlotNum++;

		boxInfo = MonoSingleton<GameMgr>.Instance.MyInfo.GetBoxBySlotNum(boxSlotNum);
		if (boxInfo != null) 
		{
			if (boxInfo.GetState() == UserInfo.sTimeBoxInfo.State.Openable)
				boxAlramCount++;

			if (Helper.IsNewCard(GoodsType.Box, boxInfo.boxID, boxSlotNum))
				newBoxAlram++;
		}
		boxSlotNum++;

		if ( newBoxAlram > 0 )
		{
			NGUITools.SetActive(gdBox.gameObject, true);
			gdBox.SetNew();
		}
		else if ( boxAlramCount > 0 )
		{
			NGUITools.SetActive(gdBox.gameObject, true);
			gdBox.Set(boxAlramCount);
		}
		else
		{
			NGUITools.SetActive(gdBox.gameObject, false);
		}
	}

	private void CheckGuideDot_Score()
	{
		bool isGetMissionBox = false;

		DateTime missionGoalTime = Helper.GetDateTime(MonoSingleton<GameMgr>.Instance.MyInfo.MissionBoxDate);
		if (MonoSingleton<GameMgr>.Instance.MyInfo.Now >= missionGoalTime.AddHours(12))
		{
			int missionBoxCount = MonoSingleton<GameMgr>.Instance.MyInfo.MissionGoalCount;
			if (missionBoxCount >= 20)
			{
				isGetMissionBox = true;
			}
			else
			{
				isGetMissionBox = false;
			}
		}
		else
		{
			isGetMissionBox = false;
		}
	}

	/// <summary>
	/// Sums over three collections: owned characters, owned dice, and stand-table entries not yet
	/// owned. An item marked new counts only toward the new total. Any other item counts when its
	/// next step is Upgradable or LackGold, so items held back only by gold still light the dot.
	/// Any new item makes the dot show 'new'; otherwise it shows the combined count.
	/// </summary>
	private void CheckGuideDot_Team()
	{
		int newCharaNum = 0;
		int pawnCollectionAlramCount = 0;
		for ( int i = 0; i < MonoSingleton<GameMgr>.Instance.MyInfo.listPawnInfo.Count; ++i )
		{
			UserInfo.sCharacterInfo pawnInfo = MonoSingleton<GameMgr>.Instance.MyInfo.listPawnInfo[i];
			
			if ( Helper.IsNewCard(GoodsType.Character, pawnInfo.ID, -1) )
			{
				newCharaNum++;
			}
			else
			{
				// level+1 asks about the next level above the pawn's current one.
				UICardItemData.eUpgradeState upgradeState = MonoSingleton<GameMgr>.Instance.MyInfo.IsUpgradableChara(pawnInfo.ID, pawnInfo.level+1);
				if ( upgradeState ==  UICardItemData.eUpgradeState.LackGold ||
				     upgradeState == UICardItemData.eUpgradeState.Upgradable)
				{
					pawnCollectionAlramCount++;
				}
			}
		}
		
		int newDiceNum = 0;
		int dieCollectionAlramCount = 0;
		for ( int i = 0; i < MonoSingleton<GameMgr>.Instance.MyInfo.listDiceInfo.Count; ++i )
		{
			UserInfo.sDiceInfo dieInfo = MonoSingleton<GameMgr>.Instance.MyInfo.listDiceInfo[i];
			if ( Helper.IsNewCard(GoodsType.Dice, dieInfo.ID, -1) )
			{
				newDiceNum++;
			}
			else
			{
				UICardItemData.eUpgradeState upgradeState = MonoSingleton<GameMgr>.Instance.MyInfo.IsUpgradableDice(dieInfo.ID, dieInfo.level+1);
				if ( upgradeState ==  UICardItemData.eUpgradeState.LackGold ||
				     upgradeState == UICardItemData.eUpgradeState.Upgradable)
				{
					dieCollectionAlramCount++;
				}
			}
		}
		
		// 발판
		int newFootholdNum = 0;
		int footholdCollectionAlramCount = 0;
		for ( int i = 0; i < MonoSingleton<GameMgr>.Instance.GameTableData.StandData.Bases.Count; ++i )
		{
			StandTable.Base.Param standParam = MonoSingleton<GameMgr>.Instance.GameTableData.StandData.Bases[i];
			
			// Owned stands are skipped, so only stands still to be produced are counted.
			if ( MonoSingleton<GameMgr>.Instance.MyInfo.ContainStand(standParam.Index) )
				continue;
			
			if ( Helper.IsNewCard(GoodsType.Foothold, standParam.Index, -1) )
			{
				newFootholdNum++;
			}
			else
			{
				UICardItemData.eUpgradeState upgradeState = MonoSingleton<GameMgr>.Instance.MyInfo.IsProducableFoothold(standParam);
				if ( upgradeState ==  UICardItemData.eUpgradeState.LackGold ||
				     upgradeState == UICardItemData.eUpgradeState.Upgradable)
				{
					footholdCollectionAlramCount++;
				}
			}
		}
		
		int newCollectionAlramNum = newCharaNum+newDiceNum+newFootholdNum;
		int collectionAlramCount = pawnCollectionAlramCount+dieCollectionAlramCount+footholdCollectionAlramCount;
		if ( newCollectionAlramNum > 0 )
		{
			NGUITools.SetActive(gdTeam.gameObject, true);
			gdTeam.SetNew();
		}
		else if ( collectionAlramCount > 0 )
		{
			NGUITools.SetActive(gdTeam.gameObject, true);
			gdTeam.Set(collectionAlramCount);
		}
		else
		{
			NGUITools.SetActive(gdTeam.gameObject, false);
		}
	}

	/// <summary>
	/// Counts free shop boxes by the time since FreeBoxDate: at least 8 hours gives 2 and at least
	/// 4 hours gives 1. For example, FreeBoxDate 5 hours before MyInfo.Now gives 1, and 9 hours
	/// gives 2.
	/// </summary>
	private void CheckGuideDot_Shop()
	{
		int freeAlramCount = 0;
		DateTime freeBoxTime = Helper.GetDateTime(MonoSingleton<GameMgr>.Instance.MyInfo.FreeBoxDate);
		if (MonoSingleton<GameMgr>.Instance.MyInfo.Now >= freeBoxTime.AddHours(8))
		{
			freeAlramCount = 2;
		}
		else if (MonoSingleton<GameMgr>.Instance.MyInfo.Now >= freeBoxTime.AddHours(4))
		{
			freeAlramCount = 1;
		}
		else
		{
			freeAlramCount = 0;
		} 

		if ( freeAlramCount > 0 )
		{
			NGUITools.SetActive(gdShop.gameObject, true);
			gdShop.Set(freeAlramCount);
		}
		else
		{
			NGUITools.SetActive(gdShop.gameObject, false);
		}
	}

	/// <summary>
	/// Calls each group's Update before reading IsAchieve, so the count reflects current progress;
	/// the dot shows how many groups are achievable.
	/// </summary>
	private void CheckGuideDot_Achievement()
	{
		int newAchieveAlramNum = 0;
		List<GameData.AchievementGroup> listAchievementGroup = MonoSingleton<GameMgr>.Instance.MyInfo.listAchiveGroup;
		for ( int i = 0; i < listAchievementGroup.Count; ++i )
		{
			listAchievementGroup[i].Update(); 
			bool isAchieve = listAchievementGroup[i].IsAchieve();
			if (isAchieve)
			{
				newAchieveAlramNum++;
			}
		}

		if ( newAchieveAlramNum > 0 )
		{
			NGUITools.SetActive(gdAchieve.gameObject, true);
			gdAchieve.Set(newAchieveAlramNum);
		}
		else
		{
			NGUITools.SetActive(gdAchieve.gameObject, false);
		}
	}

	/// <summary>
	/// Counts mail that is readable or has an item to take; a mail that meets both conditions
	/// counts once.
	/// </summary>
	private void CheckGuideDot_Post()
	{
		int alramCount = 0;
		for ( int i = 0; i < MonoSingleton<GameMgr>.Instance.MyInfo.listMailInfo.Count; ++i )
		{
			sMailInfo mailInfo = MonoSingleton<GameMgr>.Instance.MyInfo.listMailInfo[i];
			if ( mailInfo.IsReadable() || mailInfo.isTakableItem() )
			{
				alramCount++;
			}
		}

		if ( alramCount > 0 )
		{
			NGUITools.SetActive(gdPost.gameObject, true);
			gdPost.Set(alramCount);
		}
		else
		{
			NGUITools.SetActive(gdPost.gameObject, false);
		}
	}
#endregion
	
#region onBtn
	/// <summary>
	/// Pushes the game-start dialog from the wait-room prefab.
	/// </summary>
	public void OnBtnNext()
	{
		uiGameStartMgr = MonoSingleton<UIMgr>.Instance.PushUI<UIGameStartMgr>("uiGameStartMgr", "Prefab/UI/Scene/WaitRoom/UIGameStartMgr.prefab");
		uiGameStartMgr.SetShow();
	}
	
	public void OnBtnPrev()
	{
		// Switches back to the Login scene.
		MonoSingleton<UIMgr>.Instance.ChangeScene("Login", "Login", "Prefab/UI/Scene/Login/UILogin.prefab");
	}
	
#region Menu
	
	/// <summary>
	/// Each menu handler below pushes a dialog by key and prefab path and calls SetShow; where a
	/// matching field exists, the returned instance is stored in it.
	/// </summary>
	public void OnBtnEventDlgOpen()
	{
		uiLobbyEvent = MonoSingleton<UIMgr>.Instance.PushUI<UILobbyEvent>("UILobbyEvent", "Prefab/UI/Scene/Lobby/UILobbyEvent.prefab");
		uiLobbyEvent.SetShow(UILobbyEvent.EventState.Login);
	}
	
	public void OnBtnuiTeamMgrDlgOpen()
	{
		uiTeamMgr = MonoSingleton<UIMgr>.Instance.PushUI<UITeamMgr>("UITeamMgr", "Prefab/UI/Scene/Lobby/UITeamMgr.prefab");
		uiTeamMgr.SetShow(GoodsType.Character);
	}
	
	/// <summary>
	/// OnBtnuiTeamMgrDlgOpen and this handler both open the team dialog on the Character tab.
	/// </summary>
	public void OnBtnuiCharMgrDlgOpen()
	{
		uiTeamMgr = MonoSingleton<UIMgr>.Instance.PushUI<UITeamMgr>("UITeamMgr", "Prefab/UI/Scene/Lobby/UITeamMgr.prefab");
		uiTeamMgr.SetShow(GoodsType.Character);
	}
	
	public void OnBtnuiDiceMgrDlgOpen()
	{
		uiTeamMgr = MonoSingleton<UIMgr>.Instance.PushUI<UITeamMgr>("UITeamMgr", "Prefab/UI/Scene/Lobby/UITeamMgr.prefab");
		uiTeamMgr.SetShow(GoodsType.Dice);
	}
	
	public void OnBtnuiFootholdMgrDlgOpen()
	{
		uiTeamMgr = MonoSingleton<UIMgr>.Instance.PushUI<UITeamMgr>("UITeamMgr", "Prefab/UI/Scene/Lobby/UITeamMgr.prefab");
		uiTeamMgr.SetShow(GoodsType.Foothold);
	}
	
	public void OnBtnPost()
	{
		uiPostMgr = MonoSingleton<UIMgr>.Instance.PushUI<UIPostMgr>("UIPostMgr", "Prefab/UI/Scene/Lobby/UIPostMgr.prefab");
		uiPostMgr.SetShow();
	}
	
	public void OnBtnUIShopMgrDlgOpen()
	{
		uiShopMgr = MonoSingleton<UIMgr>.Instance.PushUI<UIShopMgr>("UIShopMgr", "Prefab/UI/Scene/Lobby/UIShopMgr.prefab");
		uiShopMgr.SetShow(ShopType.Box);
	}
	
	public void OnBtnUIRankMgrDlgOpen()
	{
		// This dialog is pushed under the key "UIRankeMgr", which differs from its type name; any
		// lookup by key must use that exact string.
		uiRankMgr = MonoSingleton<UIMgr>.Instance.PushUI<UIRankMgr>("UIRankeMgr", "Prefab/UI/Scene/Lobby/UIRankMgr.prefab");
		uiRankMgr.SetShow();
	}
	
	public void OnBtnUIAchievementDlgOpen()
	{
		uiAchievement = MonoSingleton<UIMgr>.Instance.PushUI<UIAchievement>("UIAchievement", "Prefab/UI/Scene/Lobby/UIAchievement.prefab");
		uiAchievement.SetShow();
	}
	
	public void OnBtnUIOptionMgrDlgOpen()
	{
		uiOptionMgr = MonoSingleton<UIMgr>.Instance.PushUI<UIOptionMgr>("UIOptionMgr", "Prefab/UI/Scene/Lobby/UIOptionMgr.prefab");
		uiOptionMgr.SetShow();
	}
	
	public void OnBtnUIDiaShopMgrDlgOpen()
	{
		uiShopMgr = MonoSingleton<UIMgr>.Instance.PushUI<UIShopMgr>("UIShopMgr", "Prefab/UI/Scene/Lobby/UIShopMgr.prefab");
		uiShopMgr.SetShow(ShopType.Dia);
	}
	
	/// <summary>
	/// Shows the localized 'ui_message_ontheanvil' notice instead of opening a dialog; OnBtnEvent,
	/// OnBtnFriend and OnBtnGuild do the same.
	/// </summary>
	public void OnBtnUIMissionMgrDlgOpen()
	{
		MonoSingleton<UIMgr>.Instance.ShowPopupMessage(NJGLocalization.GetBold("ui_message_ontheanvil"));
		return;
	}
	
	public void OnBtnPurchaseGold()
	{
		uiShopMgr = MonoSingleton<UIMgr>.Instance.PushUI<UIShopMgr>("UIShopMgr", "Prefab/UI/Scene/Lobby/UIShopMgr.prefab");
		uiShopMgr.SetShow(ShopType.Gold);
	}
	
	public void OnBtnUserinfo()
	{
		UILobbyUserInfo uiLobbyUserInfo = MonoSingleton<UIMgr>.Instance.PushUI<UILobbyUserInfo>("UILobbyUserInfo", "Prefab/UI/Scene/Lobby/UILobbyUserInfo.prefab");
		uiLobbyUserInfo.SetShow();
	}
	
	public void OnBtnEvent()
	{
		MonoSingleton<UIMgr>.Instance.ShowPopupMessage(NJGLocalization.GetBold("ui_message_ontheanvil"));
		return;
	}
	
	/// <summary>
	/// Looks in persistentDataPath for files whose names start with LocalRePlay's logFileName and
	/// passes one of them to ProcessLog. With no match, it returns without doing anything.
	/// </summary>
	public void OnBtnReplay()
	{
		// The last match's log: the newest file the recording wrote (the names' hours are 12-hour).
		string[] logs = System.IO.Directory.GetFiles(Application.persistentDataPath, MonoSingleton<LocalRePlay>.Instance.logFileName + "*");
		if (logs.Length == 0)
		{
			return;
		}
		// An ascending sort by last write time puts the newest file last; of two files written
		// five minutes apart, the later one ends up at the end.
		Array.Sort(logs, (a, b) => System.IO.File.GetLastWriteTime(a).CompareTo(System.IO.File.GetLastWriteTime(b)));
		MonoSingleton<LocalRePlay>.Instance.ProcessLog(logs[logs.Length - 1]);
	}

	/// <summary>
	/// Hides the hover tip as the dialog opens.
	/// </summary>
	public void OnBtnBlueVip()
	{
		uiBlueVipMgr = MonoSingleton<UIMgr>.Instance.PushUI<UIBlueVipMgr>("UIBlueVipMgr", "Prefab/UI/Scene/Lobby/UIBlueVipMgr.prefab");
		uiBlueVipMgr.SetShow();
		
		bluevipTips.gameObject.SetActive(false);
	}

	public void OnBtnQQHall()
	{
		uiQQHallMgr = MonoSingleton<UIMgr>.Instance.PushUI<UIQQHallMgr>("UIQQHallMgr", "Prefab/UI/Scene/Lobby/UIQQHallMgr.prefab");
		uiQQHallMgr.SetShow();
	}

	public void OnBtnLevelReward()
	{
		UILevelAttainment uiLvAttainment = MonoSingleton<UIMgr>.Instance.PushUI<UILevelAttainment>("UILevelAttainment", "Prefab/UI/Scene/Lobby/UILevelAttainment.prefab");
		uiLvAttainment.SetShow();
	}

	public void OnBtnFriend()
	{
		MonoSingleton<UIMgr>.Instance.ShowPopupMessage(NJGLocalization.GetBold("ui_message_ontheanvil"));
		return;
	}
	
	public void OnBtnGuild()
	{
		MonoSingleton<UIMgr>.Instance.ShowPopupMessage(NJGLocalization.GetBold("ui_message_ontheanvil"));
		return;
	}
	
	/// <summary>
	/// Updates uiBoxMgr, which the UIBoxMgr property exposes.
	/// </summary>
	public void OnBtnChest()
	{
		uiBoxMgr = MonoSingleton<UIMgr>.Instance.PushUI<UIBoxMgr>("UIBoxMgr", "Prefab/UI/Scene/Lobby/UIBoxMgr.prefab");
		uiBoxMgr.SetShow();
	}
	
	public void OnBtnScore()
	{
		UIScoreBox uiScoreBox = MonoSingleton<UIMgr>.Instance.PushUI<UIScoreBox>("UIScoreBox", "Prefab/UI/Scene/Lobby/UIScoreBox.prefab");
		uiScoreBox.SetShow();
	}
	
	/// <summary>
	/// Also called from OnUserChannelNotice, before its popup is shown.
	/// </summary>
	public void OnBtnArena()
	{
		uiArenaInfo = MonoSingleton<UIMgr>.Instance.PushUI<UIArenaInfo>("UIArenaInfo", "Prefab/UI/Scene/Lobby/UIArenaInfo.prefab");
		uiArenaInfo.SetShow();
	}
	
#endregion
	
#region Game Start
	
	/// <summary>
	/// In stand-alone configs, only a notice popup is shown. Otherwise single play is flagged and a
	/// battle-enter request is sent with GameMgr's player count cast to sbyte; the request's other
	/// two arguments are 0.
	/// </summary>
	public void OnBtnSinglePlay()
	{
		if ( MonoSingleton<AppMgr>.Instance.ConfigData.standAlone )
		{
			MonoSingleton<UIMgr>.Instance.ShowPopup(UIPopup.eType.OnlyOk, UIPopup.eMsgType.Notice
			                                        , "로컬 버전으로는 게임 플레이를 하실 수 없습니다.", null );
			return;
		}

		MonoSingleton<GameMgr>.Instance.IsSinglePlay = true;

		MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqWSBattleEnter(0, (sbyte)MonoSingleton<GameMgr>.Instance.PlayerNum, 0);
	}
	
	/// <summary>
	/// With NO_GOLD_MODE, the mode picker is skipped and an individual game starts with channel
	/// gold 0. Otherwise UISelectMode is opened and passed this lobby.
	/// </summary>
	public void OnBtnPlay()
	{
		if ( Constants.NO_GOLD_MODE )
		{
			PlayGame(eBattleMode.Individual, 0);
			return;
		}

		OpenSelectMode();
	}

	void OpenSelectMode()
	{
		uiSelectMode = MonoSingleton<UIMgr>.Instance.PushUI<UISelectMode>("UISelectMode", "Prefab/UI/Scene/Lobby/SelectMode/UISelectMode.prefab");
		uiSelectMode.Init( this );
	}

	/// <summary>
	/// Records the mode and channel gold on GameMgr, hides the map and pawns, stops the box-dot
	/// timer and pushes the waiting screen. The stand-alone check comes first, so nothing on
	/// GameMgr changes when play is refused.
	/// </summary>
	public void PlayGame(eBattleMode mode, sbyte channelGold)
	{
		if ( MonoSingleton<AppMgr>.Instance.ConfigData.standAlone )
		{
			MonoSingleton<UIMgr>.Instance.ShowPopup(UIPopup.eType.OnlyOk, UIPopup.eMsgType.Notice
				                                    , "로컬 버전으로는 게임 플레이를 하실 수 없습니다.", null );
			return;
		}

		MonoSingleton<GameMgr>.Instance.IsSinglePlay = false;
		MonoSingleton<GameMgr>.Instance.BattleMode = mode;
		MonoSingleton<GameMgr>.Instance.ChannelGold = channelGold;

		ActivePawn(false);
		StopCoroutine("CheckUpdateTime");
		uiWaitingGame = MonoSingleton<UIMgr>.Instance.PushUI<UIWaitingGame>("UIWaitingGame", "Prefab/UI/Scene/Lobby/UIWaitingGame.prefab");
		uiWaitingGame.SetShow();
	}
	
	/// <summary>
	/// Set when CheckChangeArena sends the channel notice request and cleared in
	/// OnUserChannelNotice.
	/// </summary>
	bool mIsPlayCheckArenaGame = false;
	#region 경기 종료후 보상지급 
	/// <summary>
	/// Builds the entry list for UIRewardOpen from the stored end-game data. Gold and money are
	/// first taken off the local balance and listed under IDs 13 and 14. The mission-goal change is
	/// listed under 55 only if 12 hours have passed since MissionBoxDate. Each non-zero reward item
	/// slot is listed as-is, and a won time box is listed under 54. Everything runs before the
	/// single yield break, so the coroutine finishes inside StartCoroutine.
	/// </summary>
	IEnumerator IEPlayRewardEndGame()
	{
		mIsPlayRewardGame = true;

		Vector3 effectPos = Vector3.zero;

		sOnEndGame endGameReward = MonoSingleton<GameMgr>.Instance.endGameRewardData;
		List<UserInfo.sInvenInfo> listInvenInfo = new List<UserInfo.sInvenInfo>();

		long gold = endGameReward.battleReward.gold;
		// The reward gold comes from battleReward, while the money and goal changes come from
		// separate GameMgr fields.
		long changeMoney = MonoSingleton<GameMgr>.Instance.endGameChangeMoney;

		int changeGoal = MonoSingleton<GameMgr>.Instance.endGameChangeGoal;

		if ( gold > 0 )
		{
			MonoSingleton<GameMgr>.Instance.MyInfo.SubGold(gold);
			// The casts to int keep only the low 32 bits of amounts outside int range.
			listInvenInfo.Add(new UserInfo.sInvenInfo(13, (int)gold));
		}

		if ( changeMoney > 0 )
		{
			MonoSingleton<GameMgr>.Instance.MyInfo.SubMoney(changeMoney);
			listInvenInfo.Add(new UserInfo.sInvenInfo(14, (int)changeMoney));
		}

		DateTime missionGoalTime = Helper.GetDateTime(MonoSingleton<GameMgr>.Instance.MyInfo.MissionBoxDate);
		// For example, Now at 6 hours after MissionBoxDate is under 12 hours, so changeGoal
		// becomes 0 and no goal entry is listed.
		if (MonoSingleton<GameMgr>.Instance.MyInfo.Now < missionGoalTime.AddHours(12))
		{
			changeGoal = 0;
		}

		if ( changeGoal > 0 )
		{
			// 경기종료 후 점수 없어짐.
			MonoSingleton<GameMgr>.Instance.MyInfo.MissionGoalCount -= changeGoal;
			listInvenInfo.Add(new UserInfo.sInvenInfo(55, changeGoal));
		}

		// Exactly five reward slots are read, so rewardItemIndexs and rewardItemQtys must each
		// hold at least five entries; an index of 0 marks an empty slot.
		for (int i = 0; i < 5; i++)
		{
			if (endGameReward.battleReward.rewardItemIndexs[i] == 0)
				continue;

			listInvenInfo.Add(new UserInfo.sInvenInfo(endGameReward.battleReward.rewardItemIndexs[i]
				, endGameReward.battleReward.rewardItemQtys[i]));
		}

		UserInfo.sTimeBoxInfo rewardBox = null;
		// A box is listed only for a positive winTimeBoxIndex and a slot of −1 or more. Slot −1
		// builds a detached box record from the reward data; any other slot takes the box from
		// MyInfo and removes it from that slot.
		if (endGameReward.battleReward.winTimeBoxIndex > 0 
		    && endGameReward.battleReward.timeBoxSlot >= -1)
		{
			if (endGameReward.battleReward.timeBoxSlot == -1)
			{
				// 시간이 다 되어서 가지고 갔을때, 슬롯에 없어서 못가지고 있음.
				// 보물상자를 추가해서 넣으려고 했으나 보여지기 민망하므로 그냥 보여주도록 함.
				rewardBox = new UserInfo.sTimeBoxInfo();
				rewardBox.boxID = endGameReward.battleReward.winTimeBoxIndex;
				rewardBox.slot = endGameReward.battleReward.timeBoxSlot;
			}
			else
			{
				rewardBox = MonoSingleton<GameMgr>.Instance.MyInfo.GetBoxBySlotNum(endGameReward.battleReward.timeBoxSlot);
				MonoSingleton<GameMgr>.Instance.MyInfo.RemoveBoxBySlotNum(endGameReward.battleReward.timeBoxSlot);            
			}

			listInvenInfo.Add(new UserInfo.sInvenInfo(54, 1));
		}

		if (listInvenInfo.Count > 0)
		{
			// OnInit is re-run here after the deductions, so the labels show the reduced balances.
			// The nested CheckEndGameReward sees the flag already cleared and CheckChangeArena
			// sees mIsPlayRewardGame set, so neither starts anything.
			MonoSingleton<LobbyScene>.Instance.UILobby.OnInit();
			goBlackPanel.SetActive(true);
			
			UIRewardOpen uiReward = MonoSingleton<UIMgr>.Instance.PushUI<UIRewardOpen>("UIRewardOpen", "Prefab/UI/Scene/Lobby/UIRewardOpen.prefab");
			// rewardBox is null when no box was won.
			uiReward.SetShow(rewardBox, listInvenInfo);
		}
		else
		{
			mIsPlayRewardGame = false;
		}
		
		yield break;
	}
	#endregion

	/// <summary>
	/// Undoes OnInit: fog off, flat background, repeat-mission panel back under the right-center
	/// anchor, map and pawns hidden, box timer stopped.
	/// </summary>
	public override void OnDisableUI()
	{
		base.OnDisableUI();

		RenderSettings.fog = false;
		ResetWidget_MissionGoal();

		//	BG Flat 설정.
		MonoSingleton<UIMgr>.Instance.SetBGType(UIMgr.eBGType.Flat);

		ActivePawn(false);
		StopCoroutine("CheckUpdateTime");
	}

	public void ResetWidget_MissionGoal()
	{
		Helper.ChangePanel(gameObject.GetComponent<UIPanel>(), transRightCenter, uiRepeatMission.gameObject);
	}

	/// <summary>
	/// Toggles the map and every non-null pawn together, and does nothing while the scene has no
	/// map or no pawn array.
	/// </summary>
	public void ActivePawn(bool flag)
	{
		if (MonoSingleton<LobbyScene>.Instance.Map == null)
			return;

		if (MonoSingleton<LobbyScene>.Instance.lPawn == null)
			return;

		MonoSingleton<LobbyScene>.Instance.Map.SetActive(flag);
		for (int i = 0; i < MonoSingleton<LobbyScene>.Instance.lPawn.Length; ++i)
		{
			if (MonoSingleton<LobbyScene>.Instance.lPawn[i] == null)
				continue;

			MonoSingleton<LobbyScene>.Instance.lPawn[i].Active(flag, true);
		} 
	}

	/// <summary>
	/// The getters below hand out the live widgets and effect anchors, so other code can move them;
	/// ResetWidget and ResetWidget_MissionGoal put the movable ones back.
	/// </summary>
	public GameObject GetGoldWidget()
	{
		return goGold;
	}

	public GameObject GetDiaWidget()
	{
		return goDia;
	}

	public GameObject GetTeamWidget()
	{
		return goTeamMgr;
	}

	public GameObject GetBoxWidget()
	{
		return goBoxMgr;
	}

	public GameObject GetMissionGoalWidget()
	{
		return goMissionGoal;
	}

	public GameObject GetMissionGoalPosition()
	{
		return psMissionGoal.gameObject;
	}

	/// <summary>
	/// Returns goArena rather than goMoneyIcon; GetMoneyPosition returns the icon.
	/// </summary>
	public GameObject GetMoneyWidget()
	{
		return goArena;
	}

	public GameObject GetMoneyPosition()
	{
		return goMoneyIcon;
	}

	public void PlayExpParticle()
	{
		psExpIcon.Play();
	}

	public void PlayGoldParticle()
	{
		psGoldIcon.Play();
	}

	public void PlayDiaParticle()
	{
		psDiaIcon.Play();
	}

	public void PlayMoneyParticle()
	{
		psMoneyIcon.Play();
	}

	/// <summary>
	/// Shows or hides the money icon highlight object directly.
	/// </summary>
	public void ShowMoneyHighlight(bool bShow)
	{
		goMoneyIconHighlight.SetActive(bShow);
	}

	public void PlayMissionGoalParticle()
	{
		psMissionGoal.Play();
	}

	/// <summary>
	/// SetActive is called only when the tip's current state differs from the hover state.
	/// </summary>
	public void OnBtnBlueVipHover(GameObject go, bool hover)
	{
		if ( bluevipTips.gameObject.activeSelf != hover )
		{
			bluevipTips.gameObject.SetActive( hover );
		}
	}

	public void OnBtnQQCommunicationHover(GameObject go, bool hover)
	{
		if ( communicationContent.activeSelf != hover )
		{
			communicationContent.SetActive( hover );
		}
	}
#endregion
#endregion

	#region GPGS
	/// <summary>
	/// Ons the button show leaderboards.
	/// Callback
	/// </summary>
	public void OnBtnShowLeaderboard()
	{
		// Opens the leaderboard view of the active Unity social platform.
		Social.Active.ShowLeaderboardUI();
	}
	
	/// <summary>
	/// Ons the button show achievements.
	/// Callback
	/// </summary>
	public void OnBtnShowAchievement()
	{
		Social.Active.ShowAchievementsUI();
	}

	/// <summary>
	/// Three mission-goal icons under the front root, created lazily by CreateRewardObjects.
	/// </summary>
	GameObject[] lGoMissionGoalIcon = null;

	/// <summary>
	/// Reports the leaderboard.
	/// Thunk
	/// </summary>
	public void ReportLeaderboard()
	{
		// On Google Play, scores are loaded first, and the player's Money is reported only when
		// the load returns at least one score. On Game Center, Money is cast to int and submitted
		// directly. Other publishers report nothing.
		if (MonoSingleton<AppMgr>.Instance.GetPublisherType() == ePublisher.GooglePlayStore)
		{
			Social.LoadScores("LEADERBOARD_ID_PLACEHOLDER", delegate(IScore[] scores)
			{
				if (scores.Length > 0)
				{
					UnityEngine.Debug.Log("Got " + scores.Length + " scores");

					Social.Active.ReportScore(MonoSingleton<GameMgr>.Instance.MyInfo.Money, "LEADERBOARD_ID_PLACEHOLDER", null);
				}
				else
				{
					UnityEngine.Debug.Log("No scores loaded");
				}
			});
		}
		else if (MonoSingleton<AppMgr>.Instance.GetPublisherType() == ePublisher.AppleGamecenter)
		{
			KTGameCenter.SharedCenter().SubmitScore((int)MonoSingleton<GameMgr>.Instance.MyInfo.Money, Constants.leaderboard_arena_coin);
		} 
	}

	/// <summary>
	/// Checks the achievement.
	/// Thunk
	/// </summary>
	public void CheckAchievement()
	{
		// The thresholds are strict: WinCnt 11 unlocks rookie but 10 does not, and 101 also
		// unlocks veteran. Collector counts characters plus dice, so 12 pawns and 9 dice give 21
		// and unlock both tiers. The arena achievements need Channel to be exactly 2 or 3. Every
		// qualifying achievement is reported again at full progress on each call.
		if (MonoSingleton<AppMgr>.Instance.GetPublisherType() == ePublisher.GooglePlayStore)
		{
			if( MonoSingleton<GameMgr>.Instance.MyInfo.WinCnt > 10 )
				Social.Active.ReportProgress(Constants.achievement_rookie, 100.0f, null);
			
			if( MonoSingleton<GameMgr>.Instance.MyInfo.WinCnt > 100 )
				Social.Active.ReportProgress(Constants.achievement_veteran, 100.0f, null);
			
			if( MonoSingleton<GameMgr>.Instance.MyInfo.WinCnt > 1000 )
				Social.Active.ReportProgress(Constants.achievement_legend, 100.0f, null);
			
			if( MonoSingleton<GameMgr>.Instance.MyInfo.Channel == 2 )
				Social.Active.ReportProgress(Constants.achievement_arena_2, 100.0f, null);
			
			if( MonoSingleton<GameMgr>.Instance.MyInfo.Channel == 3 )
				Social.Active.ReportProgress(Constants.achievement_arena_3, 100.0f, null);
			
			int num = 0;
			num += MonoSingleton<GameMgr>.Instance.MyInfo.listPawnInfo.Count;
			num += MonoSingleton<GameMgr>.Instance.MyInfo.listDiceInfo.Count;
			
			if( num > 10 )
				Social.Active.ReportProgress(Constants.achievement_collector_i, 100.0f, null);
			
			if( num > 20 )
				Social.Active.ReportProgress(Constants.achievement_collector_ii, 100.0f, null);
			
			if( MonoSingleton<GameMgr>.Instance.MyInfo.TimeBoxOpenCnt > 10 )
				Social.Active.ReportProgress(Constants.achievement_box_open, 100.0f, null);
			
			if( MonoSingleton<GameMgr>.Instance.MyInfo.TimeBoxOpenCnt > 100 )
				Social.Active.ReportProgress(Constants.achievement_box_collector, 100.0f, null);
			
			if( MonoSingleton<GameMgr>.Instance.MyInfo.TimeBoxOpenCnt > 1000 )
				Social.Active.ReportProgress(Constants.achievement_box_destroyer, 100.0f, null);
		}
		else if (MonoSingleton<AppMgr>.Instance.GetPublisherType() == ePublisher.AppleGamecenter)
		{
			// The Game Center branch applies the same thresholds and submits each achievement with
			// a value of 100.
			if( MonoSingleton<GameMgr>.Instance.MyInfo.WinCnt > 10 )
				KTGameCenter.SharedCenter().SubmitAchievement(100, Constants.achievement_rookie, true);
			
			if( MonoSingleton<GameMgr>.Instance.MyInfo.WinCnt > 100 )
				KTGameCenter.SharedCenter().SubmitAchievement(100, Constants.achievement_veteran, true);
			
			if( MonoSingleton<GameMgr>.Instance.MyInfo.WinCnt > 1000 )
				KTGameCenter.SharedCenter().SubmitAchievement(100, Constants.achievement_legend, true);
			
			if( MonoSingleton<GameMgr>.Instance.MyInfo.Channel == 2 )
				KTGameCenter.SharedCenter().SubmitAchievement(100, Constants.achievement_arena_2, true);
			
			if( MonoSingleton<GameMgr>.Instance.MyInfo.Channel == 3 )
				KTGameCenter.SharedCenter().SubmitAchievement(100, Constants.achievement_arena_3, true);
			
			int num = 0;
			num += MonoSingleton<GameMgr>.Instance.MyInfo.listPawnInfo.Count;
			num += MonoSingleton<GameMgr>.Instance.MyInfo.listDiceInfo.Count;
			
			if( num > 10 )
				KTGameCenter.SharedCenter().SubmitAchievement(100, Constants.achievement_collector_i, true);
			
			if( num > 20 )
				KTGameCenter.SharedCenter().SubmitAchievement(100, Constants.achievement_collector_ii, true);
			
			if( MonoSingleton<GameMgr>.Instance.MyInfo.TimeBoxOpenCnt > 10 )
				KTGameCenter.SharedCenter().SubmitAchievement(100, Constants.achievement_box_open, true);
			
			if( MonoSingleton<GameMgr>.Instance.MyInfo.TimeBoxOpenCnt > 100 )
				KTGameCenter.SharedCenter().SubmitAchievement(100, Constants.achievement_box_collector, true);
			
			if( MonoSingleton<GameMgr>.Instance.MyInfo.TimeBoxOpenCnt > 1000 )
				KTGameCenter.SharedCenter().SubmitAchievement(100, Constants.achievement_box_destroyer, true);
		}
	}
	#endregion

	/// <summary>
	/// Scale applied to the five reward cards on every CreateRewardObjects call.
	/// </summary>
	float cardScale = 1.28f;
	public void OnTutorialPlay(int gameIndex)
	{
		// Switches to the Play scene with its UIPlay prefab.
		MonoSingleton<UIMgr>.Instance.ChangeScene("Play", "Play", "Prefab/UI/Scene/Play/UIPlay.prefab");
	}

	/// <summary>
	/// Forces the box dot to 'new'; the next CheckUpdateTime tick recomputes it from the box slots
	/// and may replace it.
	/// </summary>
	public void SetBoxNew()
	{
		NGUITools.SetActive(gdBox.gameObject, true);
		gdBox.SetNew();
	}

	public void SetTeamMgrCardSet_1()
	{
		// @ debug
		UserInfo.sDeckInfo aa = new UserInfo.sDeckInfo();
		// Overwrites deck slot 0 in MyInfo with fixed character, dice and stand IDs, then re-runs
		// OnInit to redraw. The four SetTeamMgrCardSet variants differ only in how many character
		// entries are set, with the rest holding -1.
		aa.slot = 0;
		aa.characterIDs = new int[4];
		aa.characterIDs[0] = -1;
		aa.characterIDs[1] = 3;
		aa.characterIDs[2] = -1;
		aa.characterIDs[3] = -1;
		aa.diceID = 1;
		aa.standID = 1;
		MonoSingleton<GameMgr>.Instance.MyInfo.SetDeckInfo(0, aa);
		OnInit();
	}

	public void SetTeamMgrCardSet_2(bool bEffect = false)
	{
		// @ debug
		UserInfo.sDeckInfo aa = new UserInfo.sDeckInfo();
		aa.slot = 0;
		aa.characterIDs = new int[4];
		aa.characterIDs[0] = -1;
		aa.characterIDs[1] = 3;
		aa.characterIDs[2] = 9;
		aa.characterIDs[3] = -1;
		aa.diceID = 1;
		aa.standID = 1;
		MonoSingleton<GameMgr>.Instance.MyInfo.SetDeckInfo(0, aa);
		OnInit();
	}

	public void SetTeamMgrCardSet_3(bool bEffect = false)
	{
		// @ debug
		UserInfo.sDeckInfo aa = new UserInfo.sDeckInfo();
		aa.slot = 0;
		aa.characterIDs = new int[4];
		aa.characterIDs[0] = 4;
		aa.characterIDs[1] = 3;
		aa.characterIDs[2] = 9;
		aa.characterIDs[3] = -1;
		aa.diceID = 1;
		aa.standID = 1;
		MonoSingleton<GameMgr>.Instance.MyInfo.SetDeckInfo(0, aa);
		OnInit();
	}

	public void SetTeamMgrCardSet_4(bool bEffect = false)
	{
		// @ debug
		UserInfo.sDeckInfo aa = new UserInfo.sDeckInfo();
		aa.slot = 0;
		aa.characterIDs = new int[4];
		aa.characterIDs[0] = 4;
		aa.characterIDs[1] = 3;
		aa.characterIDs[2] = 9;
		aa.characterIDs[3] = 7;
		aa.diceID = 1;
		aa.standID = 1;
		MonoSingleton<GameMgr>.Instance.MyInfo.SetDeckInfo(0, aa);
		OnInit();
	}
}
}
