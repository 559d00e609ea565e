/*
 * Drives a lobby team screen. It lists characters, dice or footholds from the game tables as
 * scrollable cards, and shows the deck's equip slots (three characters plus one dice), the team
 * status rows, and the user's gold, diamonds, level and experience. OnInit is the central refresh:
 * PreLoad builds the grids once, the list for curType is rebuilt, the slots and status rows are
 * filled and the guide dots are recounted. Selection lives in curCardItemData (list card) and
 * curEquipCardItem (slot), and changeModeType marks equip mode. Choosing a matching slot in that
 * mode sends a deck request to the lobby server, and the OnDeckSet* handlers then hide the select
 * window and call OnInit again.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;

namespace DiceClient
{
	/// <summary>
	/// PreLoad must run before anything indexes lUIStatus or lUIEquipCard. OnInit calls it first on
	/// every refresh, so any path through OnInit meets that need.
	/// </summary>
	public class UITeamMgr : UIDialog
	{
		public UILabel lbGold;
		public UILabel lbDia;
		public UILabel lbUserLevel;

		public UIWidget expEffectDest;
		public Animation expAnim;
		public UISlider sliderExp;
		public UILabel lbSliderExp;

		public UIGrid gridEquip;

		public UIGrid gridStatus;
		public UICardSelectWindow uiCardSelectWindow;

		public GameObject goEquip;
		public GameObject goStatus;
		public GameObject goCharaWnd;

		public UIReuseScrollView scrollview;
		public UIReuseGrid grid;

		public UIToggle tgChara;
		public UIToggle tgDice;
		public UIToggle tgFoothold;

		public UIGuideDot gdChara;
		public UIGuideDot gdDice;

		public GameObject goChargeMana;
		public UILabel lbChargeMana;
        public GameObject goStatusHelpTooltip;
        private bool mIsShowStatusTooltip = false;
        /// <summary>
        /// Index into lUIEquipCard: slots 0 to 2 hold deck characters and slot 3 holds the dice,
        /// matching the four items PreLoad creates and the order OnInit fills them.
        /// </summary>
        enum eEquipSlot
		{
			Chara1 = 0,
			Chara2,
			Chara3,
			Dice,
		}

		public static int selectableDepth = 30;
        public static int clickDepth = 20;
        public static int NameBG = 13;
        public static int lbName = 14;
        
        
        public static int skillIconDepth = 10;
        public static int levelLabelDepth = 9;
        public static int levelBgDepth = 8;
        public static int iconDepth = 7;
        public static int bgDepth = 6;
        public static int selectBG = 2;
        public static int sliderBack = 16;
        public static int sliderforeground = 17;
     
        public static int sliderLabel = 18;
        public static int sliderArrow = 19;

        /// <summary>
        /// Passed as the strength to SpringPanel.Begin when OnSelectCardItem scrolls a selected
        /// card back into view.
        /// </summary>
        public static float selectScrollSpeed = 20f;


		/// <summary>
		/// Set to true by SetShow. While it is true, every OnInit calls MyInfo.IsUserLevelUp.
		/// Nothing in this class sets it back to false.
		/// </summary>
		public bool CheckLevelUP {get; set;}

		/// <summary>
		/// The card selected in the scroll list, or null. ClearCardItem and OnDrag reset it, and
		/// RetainCardItem looks it up again by ID after a rebuild. OnSelectEquipCardItem reads its
		/// ID as the card to put into the deck.
		/// </summary>
		private UICardItemData curCardItemData = null;

		/// <summary>
		/// Data of the selected equip slot, or null. OnInit re-points it at the newly built slot
		/// data, because OnSelectEquipCardItem compares it by reference.
		/// </summary>
		private UICardItemData curEquipCardItem = null;

		/// <summary>
		/// Template instance for the reusable grid cells. PreLoad creates it once and assigns it to
		/// grid.m_ScrollViewPrefab.
		/// </summary>
		private GameObject goCardItem = null;


		/// <summary>
		/// None outside equip mode. Otherwise it holds the goods type being equipped, copied from
		/// curType by OnUseCardItem. OnInit, DisableChangeMode and OnReleaseSelectCradItem put it
		/// back to None.
		/// </summary>
		private GoodsType changeModeType = GoodsType.None;

		/// <summary>
		/// Twelve status rows created once by PreLoad. OnInit fills the first four and deactivates
		/// the others.
		/// </summary>
		private UIPlayerDetailStatusItem_2[] lUIStatus = null;

		private UIEquipCardItem[] lUIEquipCard = null;

		/// <summary>
		/// Slot clicked when a deck request was sent. OnDeckSetCharacter and OnDeckSetDice play its
		/// select effect once the server confirms.
		/// </summary>
		private UICardItemData equipedCardData = null;

		/// <summary>
		/// Chooses which list OnInit builds and which tab toggle it turns on. The tab handlers and
		/// SetShow change it.
		/// </summary>
		private GoodsType curType = GoodsType.Character;

		/// <summary>
		/// Subscribes to the server's deck-set confirmations and to user level-up. Each of the
		/// three deck handlers ends by rebuilding the dialog through OnInit.
		/// </summary>
		public override void OnConnectEvents()
		{
			base.OnConnectEvents();

			Events.Subscribe(EventEnum.OnDeckSetCharacter, new Events.HandlerImpl0.Method(OnDeckSetCharacter));
			Events.Subscribe(EventEnum.OnDeckSetDice, new Events.HandlerImpl0.Method(OnDeckSetDice));
			Events.Subscribe(EventEnum.OnDeckSetStand, new Events.HandlerImpl0.Method(OnDeckSetStand));
            Events.Subscribe(EventEnum.OnUserLvUp, new Events.HandlerImpl0.Method(OnUserLvUp));
        }

		/// <summary>
		/// Entry point for opening the dialog on a given tab. After OnInit, UpdateUserInfo(false)
		/// snaps the numbers to their current values, and OnBtnReturn shows the equip panel and
		/// drops any selection before OnShow.
		/// </summary>
		public void SetShow(GoodsType type)
		{
			CheckLevelUP = true;

			curType = type;
			scrollview.ResetPosition();
			OnInit();
            UpdateUserInfo(false);
			OnBtnReturn();

			OnShow();
		}

		public void PreLoad()
		{
			// OnInit calls PreLoad on every refresh. This guard makes the instantiation and the
			// onDrag subscription happen only on the first call.
			if(IsLoad)
				return;

			if(goCardItem == null)
			{
				goCardItem = MonoSingleton<ResourceMgr>.Instance.Instantiate( "Prefab/UI/Scene/Lobby/UIItems/UICardItem.prefab", true );
			}

			// Grid cells are cloned from goCardItem. InitData(null) prepares an empty grid that
			// the Init*Item methods then fill with AddItem.
			grid.m_ScrollViewPrefab = goCardItem;
			grid.InitData(null);

			// Dragging the list drops the current selection through OnDrag. Because of the IsLoad
			// guard, this is subscribed only once.
			scrollview.onDrag += OnDrag;

			if(lUIStatus == null)
			{
				// Fixed capacity of twelve rows. OnInit keeps active only the rows it fills.
				lUIStatus = new UIPlayerDetailStatusItem_2[12];
				for(int i = 0; i < lUIStatus.Length; ++i)
				{
					var go = MonoSingleton<ResourceMgr>.Instance.Instantiate( "Prefab/UI/Scene/Lobby/UIItems/UIStatusItem_Team_All.prefab", false );
					lUIStatus[i] = go.GetComponent<UIPlayerDetailStatusItem_2>();
					Transform trans = go.transform;
					// After reparenting, the local transform is reset so each row starts at the
					// grid origin with no inherited rotation or scale before Reposition lays it
					// out.
					trans.parent = gridStatus.transform;
					trans.localPosition = Vector3.zero;
					trans.localRotation = Quaternion.identity;
					trans.localScale = Vector3.one;
					go.layer = gridStatus.gameObject.layer;
				}
			}

			if(lUIEquipCard == null)
			{
				// Four slots: indices 0 to 2 for characters and 3 for the dice, as in eEquipSlot.
				lUIEquipCard = new UIEquipCardItem[4];
				for(int i = 0; i < lUIEquipCard.Length; ++i)
				{
					var go = MonoSingleton<ResourceMgr>.Instance.Instantiate( "Prefab/UI/Scene/Lobby/UIItems/UIEquipCardItem.prefab", false );
					lUIEquipCard[i] = go.GetComponent<UIEquipCardItem>();
					Transform trans = go.transform;
					trans.parent = gridEquip.transform;
					trans.localPosition = Vector3.zero;
					trans.localRotation = Quaternion.identity;
					trans.localScale = Vector3.one;
					go.layer = gridEquip.gameObject.layer;
				}
			}

			// Lays out the four equip cards. The status grid is repositioned in OnInit instead,
			// after unused rows are hidden.
			gridEquip.Reposition();

			IsLoad = true;
		}

		/// <summary>
		/// Clears the list selection when the user scrolls. Unlike ClearCardItem, it also calls
		/// SetUI so the visible cell redraws at once.
		/// </summary>
		public void OnDrag()
		{
			if(curCardItemData != null)
			{
				curCardItemData.bSelect = false;

				// The grid may have no cell for this index. In that case only the data's bSelect
				// flag is cleared.
				var cell = grid.GetScrViewCell(curCardItemData.Index);
				if(cell != null)
				{
					cell.GetComponent<UICardItem>().ReleaseSelect(false);
					cell.GetComponent<UICardItem>().SetUI();
				}

				curCardItemData = null;
			}
		}

		/// <summary>
		/// Restores the list selection after a rebuild by matching the old card's ID in the new
		/// list. If that card is no longer listed (for example because it is now equipped and
		/// skipped), the selection stays null. If it is listed, the cell with the same Index gets a
		/// click. curCardItemData is nulled first so that OnSelectCardItem does not compare the
		/// click against the previous selection. If no cell matches, curCardItemData keeps the
		/// found data and no click happens.
		/// </summary>
		void RetainCardItem(List<UICardItemData> lCardItemData)
		{
			if(curCardItemData != null)
			{
				int oldID = curCardItemData.ID;

				ClearCardItem();

				curCardItemData = lCardItemData.Find( x => x.ID == oldID );

				if(curCardItemData != null)
				{
					for(int i = 0; i < grid.CellListData.Length; ++i)
					{
						if(grid.CellListData[i].Index == curCardItemData.Index)
						{
							curCardItemData = null;
							grid.CellListData[i].GetComponent<UICardItem>().OnBtnClick();
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds the dice list from the table rows that have Show set. An owned dice becomes
		/// Holding, except the dice in use, which is skipped. An unowned dice becomes Lock when the
		/// user's Channel is below the Channel of its piece material, otherwise NotFound. For
		/// example, a material Channel of 5 against a user Channel of 3 gives Lock.
		/// </summary>
		void InitDiceItem()
		{
			grid.ClearItem();
			UserInfo userInfo = MonoSingleton<GameMgr>.Instance.MyInfo;

			List<UICardItemData> lCardItemData = new List<UICardItemData>();

			List<DiceTable.Base.Param> lDiceData = MonoSingleton<GameMgr>.Instance.GameTableData.DiceData.Bases;

			for(int i = 0; i < lDiceData.Count; ++i)
			{
				DiceTable.Base.Param zInfo = lDiceData[i];

				if(!zInfo.Show)
					continue;

				UICardItemData.eState cardState = UICardItemData.eState.NotFound;

				UserInfo.sDiceInfo zUserDiceInfo = userInfo.listDiceInfo.Find( x => x.ID == zInfo.Index );
				int level = -1;

				if(zUserDiceInfo == null)
				{
					int channel = MonoSingleton<GameMgr>.Instance.GameTableData.GetMaterial(zInfo.DicePiece).Channel;

					if(MonoSingleton<GameMgr>.Instance.MyInfo.Channel < channel)
						cardState = UICardItemData.eState.Lock;
					else
						cardState = UICardItemData.eState.NotFound;
				}
				else
				{
					level = zUserDiceInfo.level;

					// The dice in use is left out of the list because OnInit shows it in equip
					// slot 3.
					if(userInfo.UseDiceInfo.ID == zInfo.Index)
						continue;
					else
						cardState = UICardItemData.eState.Holding;
				}

				UICardItemData cardItemData = new UICardItemData(zInfo, GoodsType.Dice, cardState, OnClickCardItem);
				cardItemData.SelectType = UICardItemData.eSelectType.Team;
				lCardItemData.Add(cardItemData);
			}

			// The order comes from UICardItemData.CompareTo.
			lCardItemData.Sort( (lv,rv) => lv.CompareTo(rv) );

			for(int i = 0; i < lCardItemData.Count; ++i)
			{
				grid.AddItem(lCardItemData[i]);
			}

			// Refreshes the cells once all items are added. This must come before RetainCardItem,
			// which needs the cells in order to click one.
			grid.UpdateAllCellData();


			RetainCardItem(lCardItemData);
		}

		/// <summary>
		/// Same pattern as InitDiceItem for characters. Characters used in the deck (UseCharacter)
		/// are skipped, since OnInit shows them in slots 0 to 2. Unowned characters use the same
		/// Lock or NotFound rule based on the Channel of their piece material.
		/// </summary>
		void InitCharaItem()
		{
			grid.ClearItem();
			UserInfo userInfo = MonoSingleton<GameMgr>.Instance.MyInfo;

			List<UICardItemData> lCardItemData = new List<UICardItemData>();

			List<CharacterTable.Base.Param> lCharData = MonoSingleton<GameMgr>.Instance.GameTableData.CharData.Bases;

			for(int i = 0; i < lCharData.Count; ++i)
			{
				CharacterTable.Base.Param zInfo = lCharData[i];
				if(!zInfo.Show)
					continue;

				UICardItemData.eState cardState = UICardItemData.eState.NotFound;

				int pawnID = zInfo.Index;

				int level = -1;

				if(userInfo.ContainCharacter(pawnID))
				{
					var charaInfo = userInfo.GetCharacterInfo(pawnID);				
					level = charaInfo.level;

					if(userInfo.UseCharacter(pawnID))
						continue;
					else
						cardState = UICardItemData.eState.Holding;
				}
				else
				{
					int channel = MonoSingleton<GameMgr>.Instance.GameTableData.GetMaterial(zInfo.CharacterPiece).Channel;

					if(MonoSingleton<GameMgr>.Instance.MyInfo.Channel < channel)
						cardState = UICardItemData.eState.Lock;
					else
						cardState = UICardItemData.eState.NotFound;
				}

				UICardItemData cardItemData = new UICardItemData(zInfo, GoodsType.Character, cardState, OnClickCardItem);
				cardItemData.SelectType = UICardItemData.eSelectType.Team;
				lCardItemData.Add(cardItemData);
			}

			lCardItemData.Sort( (lv,rv) => lv.CompareTo(rv) );

			for(int i = 0; i < lCardItemData.Count; ++i)
			{
				grid.AddItem(lCardItemData[i]);
			}
			grid.UpdateAllCellData();



			RetainCardItem(lCardItemData);
		}


		

		/// <summary>
		/// Builds the foothold list. An unowned foothold is Holding when the user has at least one
		/// of its piece material (matCount &gt; 0), otherwise NotFound. No Lock state is assigned
		/// here. The foothold in use is skipped.
		/// </summary>
		void InitFootholdItem()
		{
			grid.ClearItem();
			UserInfo userInfo = MonoSingleton<GameMgr>.Instance.MyInfo;

			List<UICardItemData> lCardItemData = new List<UICardItemData>();

			List<StandTable.Base.Param> lFootholdData = MonoSingleton<GameMgr>.Instance.GameTableData.StandData.Bases;

			for(int i = 0; i < lFootholdData.Count; ++i)
			{
				StandTable.Base.Param footholdInfo = lFootholdData[i];

				if(!footholdInfo.Show)
					continue;

				UICardItemData.eState cardState = UICardItemData.eState.NotFound;

				UserInfo.sStandInfo zUserFootholdInfo  = MonoSingleton<GameMgr>.Instance.MyInfo.listFootholdInfo.Find( x => x.ID == footholdInfo.Index );
				if(zUserFootholdInfo  == null)
				{
					int matCount = MonoSingleton<GameMgr>.Instance.MyInfo.GetMaterialCount(footholdInfo.StandPiece);

					if(matCount > 0)
						cardState = UICardItemData.eState.Holding;
					else 
						cardState = UICardItemData.eState.NotFound;
				}
				else
				{
					if(MonoSingleton<GameMgr>.Instance.MyInfo.UseFootholdInfo.ID == footholdInfo.Index)
						continue;

					cardState = UICardItemData.eState.Holding; 
				}

				UICardItemData cardItemData = new UICardItemData(footholdInfo, GoodsType.Foothold, cardState, OnClickCardItem);
				cardItemData.SelectType = UICardItemData.eSelectType.Team;
				lCardItemData.Add(cardItemData);
			}

			lCardItemData.Sort( (lv,rv) => lv.CompareTo(rv) );

			for(int i = 0; i < lCardItemData.Count; ++i)
			{
				grid.AddItem(lCardItemData[i]);
			}

			grid.UpdateAllCellData();


			RetainCardItem(lCardItemData);
		}

		/// <summary>
		/// Full refresh of the dialog. PreLoad runs first because the later steps index lUIStatus
		/// and lUIEquipCard. Resetting changeModeType ends any equip mode.
		/// </summary>
		public override void OnInit()
		{
			base.OnInit();

			PreLoad();

			changeModeType = GoodsType.None;


			// 유저 정보 초기화
			UpdateUserInfo();

			// A curType other than these three leaves both the toggles and the grid as they are.
			switch(curType)
			{
			case GoodsType.Character:
				tgChara.value = true;
				InitCharaItem();
				break;
			case GoodsType.Dice:
				tgDice.value = true;
				InitDiceItem();
				break;
			case GoodsType.Foothold:
				tgFoothold.value = true;
				InitFootholdItem();
				break;
			}


			//----------------------------------------
			// 심볼 설정
			//----------------------------------------


			int characterMaxCount = 3;
			int i = -1;
			UserInfo.sCharacterInfo zChara = null;
			CharacterTable.Base.Param zCharAttr = null;
			UICardItemData myCardItemData = null;

			var myInfo = MonoSingleton<GameMgr>.Instance.MyInfo ;

			// For each character slot, an empty deck slot is blocked. Otherwise the slot gets new
			// data in state Use, whose clicks go to OnClickEquipCardItem.
			for(i = 0; i<characterMaxCount; ++i)
			{
				var slot = i;
				zChara	= myInfo.GetPawnInfoBySlot(slot);

				if(zChara == null)
				{
					lUIEquipCard[i].SetBlock();
				}
				else
				{		
					zCharAttr = MonoSingleton<GameMgr>.Instance.GameTableData. GetCharacter( zChara.ID );

					myCardItemData = new UICardItemData(zCharAttr, GoodsType.Character, UICardItemData.eState.Use, OnClickEquipCardItem);
					// init selectable
					lUIEquipCard[i].Set(slot, myCardItemData, true);
				}
			}

			// The dice always goes into index 3, which equals eEquipSlot.Dice. It is looked up by
			// UseDiceInfo.ID.
			i = characterMaxCount;

			var myDice = myInfo.UseDiceInfo;
			DiceTable.Base.Param diceAttr = MonoSingleton<GameMgr>.Instance.GameTableData.GetDice(myDice.ID);
			
			myCardItemData = new UICardItemData(diceAttr, GoodsType.Dice, UICardItemData.eState.Use, OnClickEquipCardItem);
			lUIEquipCard[i].Set(i, myCardItemData, true);



			// 선택중인 심볼 아이템 갱신
			if(curEquipCardItem != null)
			{
				// The slot data objects were just replaced, so the selection is moved onto the new
				// object. For a character, all four slots are searched by ID, and if none matches
				// the old object is kept. A selected foothold is left unchanged.
				switch(curEquipCardItem.type)
				{
				case GoodsType.Character:
					for(int k = 0; k < 4; ++k)
					{
						if(curEquipCardItem.ID == lUIEquipCard[k].itemData.ID)
						{
							curEquipCardItem = lUIEquipCard[k].itemData;
							break;
						}
					}
					break;
				case GoodsType.Dice:
					curEquipCardItem = lUIEquipCard[(int)eEquipSlot.Dice].itemData;
					break;
				}
			}

			//----------------------------------------
			// 스테이터스 설정
			//----------------------------------------

			// 캐릭터 스탯 레이팅

			ConfigTable.Status.Param statusConfig = MonoSingleton<GameMgr>.Instance.GameTableData.Config.FindStatus("TeamMaxStatusValue");

			// 선택된 덱에 껴있는 직원 정보 취합.


			List<UserInfo.sCharacterInfo> lHoldingPawn = new List<UserInfo.sCharacterInfo>();

			// Collects the owned characters whose ID has a slot in the current deck (GetCharaSlot
			// != -1), in listPawnInfo order. These go into the team status calculation.
			UserInfo.sDeckInfo deckInfo = myInfo.GetDeck();

			for(i = 0; i < myInfo.listPawnInfo.Count; ++i)
			{
				if(deckInfo.GetCharaSlot(myInfo.listPawnInfo[i].ID) != -1)
				{
					lHoldingPawn.Add(myInfo.listPawnInfo[i]);
				}
			}

			int maxValue = (int)statusConfig.Value;
			
            // Aggregates the team status from the deck characters and the dice in use. The four
            // rows below read from it.
            sTeamStatus status = new sTeamStatus();
            status.CalStatus(lHoldingPawn, myInfo.UseDiceInfo);

			string localizeHeader = "name_teamstatus_";

			//------
			// (최대 12까지) 컨퓸넌트 초기화
            // 생성되어 있는 속성 컨포넌트를 전부 다 on
			for(i = 0; i < lUIStatus.Length; ++i)
			{
				// Every row is first activated. After four rows are filled, rows 4 to 11 are
				// switched off again, so only rows 0 to 3 stay visible.
				NGUITools.SetActive(lUIStatus[i].gameObject, true);
			}
			
			

			int idx = 0;

			// Each helper receives the row index, the aggregated status and the row to fill. idx
			// ends at 4.
			Helper.SetStatus_DiceGaugeSpeedReduction(idx, status, lUIStatus[idx],true);
			idx++;
            Helper.SetStatus_ManaChargeIncrease(idx, status, lUIStatus[idx],true);
            idx++;
            Helper.SetStatus_DiceControl(idx, status, lUIStatus[idx],true);
            idx++;
            Helper.SetStatus_GoldGetIncrease(idx, status, lUIStatus[idx],true);
            idx++;

            for (i = idx; i < lUIStatus.Length; ++i)
			{
				NGUITools.SetActive(lUIStatus[i].gameObject, false);
			}


            // Moves goChargeMana to sibling position idx (4) and shows the character mana charge.
            // gridStatus.Reposition then lays out the grid in that order.
            goChargeMana.transform.SetSiblingIndex(idx);
            lbChargeMana.text = status.CharacterManaCharge.ToString();
            Helper.ToBold(lbChargeMana);

            gridStatus.Reposition();


			// The result of IsUserLevelUp is not used here. The call is made only while
			// CheckLevelUP is true.
			if(CheckLevelUP)
			{
				MonoSingleton<GameMgr>.Instance.MyInfo.IsUserLevelUp();
			}

			CheckGuideDot();
		}

		public void CheckGuideDot()
		{
			CheckGuideDot_Team();
		}

		/// <summary>
		/// Counts new and upgradable cards for the character and dice tab dots. An upgrade state of
		/// LackGold counts as well, so a dot shows even when the user is short of gold. Footholds
		/// are counted only for tables the user does not own. A tab shows "new" if any card is new,
		/// otherwise the upgrade count; with neither, the dot is hidden. For example, 2 new and 5
		/// upgradable characters give SetNew, and the 5 is not shown.
		/// </summary>
		void CheckGuideDot_Team()
		{
			int charaNewCount = 0;
			int charaUpgradeCount = 0;

			for(int i = 0; i < MonoSingleton<GameMgr>.Instance.MyInfo.listPawnInfo.Count; ++i)
			{
				var pawnInfo = MonoSingleton<GameMgr>.Instance.MyInfo.listPawnInfo[i];

				var pawnNew = Helper.IsNewCard(GoodsType.Character, pawnInfo.ID);

				if(pawnNew)
				{
					charaNewCount++;
				}
				else
				{
					// Asks about the next level (level + 1), that is, whether the card can be
					// raised one step from its current level.
					var upgradeState = MonoSingleton<GameMgr>.Instance.MyInfo.IsUpgradableChara(pawnInfo.ID, pawnInfo.level + 1);
					if(upgradeState == UICardItemData.eUpgradeState.LackGold ||
						upgradeState == UICardItemData.eUpgradeState.Upgradable)
					{
						charaUpgradeCount++;
					}
				}
			}


			int diceNewCount = 0;
			int diceUpgradeCount = 0;


			for(int i = 0; i < MonoSingleton<GameMgr>.Instance.MyInfo.listDiceInfo.Count; ++i)
			{
				var diceInfo = MonoSingleton<GameMgr>.Instance.MyInfo.listDiceInfo[i];

				var diceNew = Helper.IsNewCard(GoodsType.Dice, diceInfo.ID);

				if(diceNew)
				{
					diceNewCount++;
				}
				else
				{
					var upgradeState = MonoSingleton<GameMgr>.Instance.MyInfo.IsUpgradableDice(diceInfo.ID, diceInfo.level + 1);
					if(upgradeState == UICardItemData.eUpgradeState.LackGold ||
						upgradeState == UICardItemData.eUpgradeState.Upgradable)
					{
						diceUpgradeCount++;
					}
				}
			}


			int footholdNewCount = 0;
			int footholdUpgradeCount = 0;

			// 소지하지 않은 발판에 대해서만 체크.
			for(int i = 0; i < MonoSingleton<GameMgr>.Instance.GameTableData.StandData.Bases.Count; ++i)
			{
				var standAttr = MonoSingleton<GameMgr>.Instance.GameTableData.StandData.Bases[i];

				// Owned footholds are skipped. Only footholds not yet held are checked for "new"
				// or producible.
				if(MonoSingleton<GameMgr>.Instance.MyInfo.ContainStand(standAttr.Index))
					continue;

				var footholdNew = Helper.IsNewCard(GoodsType.Foothold, standAttr.Index);

				if(footholdNew)
				{
					footholdNewCount++;
				}
				else
				{
					var upgradeState = MonoSingleton<GameMgr>.Instance.MyInfo.IsProducableFoothold(standAttr);
					if(upgradeState == UICardItemData.eUpgradeState.LackGold ||
						upgradeState == UICardItemData.eUpgradeState.Upgradable)
					{
						footholdUpgradeCount++;
					}
				}
			}

			// Enable Guide Dot

			if(charaNewCount > 0)
			{
				NGUITools.SetActive(gdChara.gameObject, true);
				gdChara.SetNew();
			}
			else if(charaUpgradeCount > 0)
			{
				NGUITools.SetActive(gdChara.gameObject, true);
				gdChara.Set( charaUpgradeCount );
			}
			else 
				NGUITools.SetActive(gdChara.gameObject, false);

			if(diceNewCount > 0)
			{
				NGUITools.SetActive(gdDice.gameObject, true);
				gdDice.SetNew();
			}
			else if(diceUpgradeCount > 0)
			{
				NGUITools.SetActive(gdDice.gameObject, true);
				gdDice.Set( diceUpgradeCount );
			}
			else 
				NGUITools.SetActive(gdDice.gameObject, false);
		}



		

		/// <summary>
		/// Updates gold, diamonds, level and the experience bar. With rollEffect, MoveToTime
		/// animates the numbers toward the target; without it, InitValue snaps them. Running
		/// animations are stopped first so the two modes do not overlap. If there is no next level
		/// row, the bar is full and shows total Exp with no suffix.
		/// </summary>
		public void UpdateUserInfo(bool rollEffect = false)
		{
			Helper.StopInit( lbGold.GetComponent<Animation>() );
			Helper.StopInit( lbDia.GetComponent<Animation>() );
			Helper.StopInit( lbSliderExp.GetComponent<Animation>() );

			if(rollEffect)
			{
				lbGold.GetComponent<NumberRollEffect>().MoveToTime(MonoSingleton<GameMgr>.Instance.MyInfo.Gold);
				lbDia.GetComponent<NumberRollEffect>().MoveToTime(MonoSingleton<GameMgr>.Instance.MyInfo.Dia);
			}
			else
			{
				lbGold.GetComponent<NumberRollEffect>().InitValue(MonoSingleton<GameMgr>.Instance.MyInfo.Gold);
				lbDia.GetComponent<NumberRollEffect>().InitValue(MonoSingleton<GameMgr>.Instance.MyInfo.Dia);
			}

			var myInfo = MonoSingleton<GameMgr>.Instance.MyInfo;
			lbUserLevel.text = string.Format("{0}", myInfo.Level);


			// 99999/99999
			var levelParam = MonoSingleton<GameMgr>.Instance.GameTableData.ExpData.FindLevel(myInfo.Level);
			var nextLevelParam = MonoSingleton<GameMgr>.Instance.GameTableData.ExpData.FindLevel(myInfo.Level + 1);
			if(nextLevelParam == null)
			{
				int exp = myInfo.Exp;
				
				sliderExp.value = 1.0f;
				lbSliderExp.GetComponent<NumberRollEffect>().AddString = string.Empty;

				if(rollEffect)
				{
					lbSliderExp.GetComponent<NumberRollEffect>().MoveToTime(exp);
				}
				else
				{
					lbSliderExp.GetComponent<NumberRollEffect>().InitValue(exp);
				}

			}
			else
			{
				// Experience within the level. For example, a level EXP of 100, a next-level EXP
				// of 250 and Exp of 175 give maxExp 150 and a current value of 75. The slider is
				// then 0.5 and the label shows "75/150".
				ulong maxExp = 0;
				int exp = myInfo.Exp;
				int currExpInLevel = 0;

				if(levelParam != null)
				{
					maxExp = (ulong)nextLevelParam.EXP - (ulong)levelParam.EXP;
					// Mathf.Clamp works in float here and keeps the value within 0 to maxExp
					// before it is truncated to int.
					currExpInLevel = (int)Mathf.Clamp( myInfo.Exp - levelParam.EXP, 0, maxExp);
				}
				else
				{
					// When the current level has no row, the raw Exp is measured against the next
					// level's full EXP.
					currExpInLevel = myInfo.Exp;
					maxExp = (ulong)nextLevelParam.EXP;
				}

				sliderExp.value = (currExpInLevel / (float)maxExp);
				lbSliderExp.GetComponent<NumberRollEffect>().AddString = "/" + maxExp;
				
				if(rollEffect)
				{
					lbSliderExp.GetComponent<NumberRollEffect>().MoveToTime(currExpInLevel);
				}
				else
				{
					lbSliderExp.GetComponent<NumberRollEffect>().InitValue(currExpInLevel);
				}
			}
		}

		/// <summary>
		/// Refreshes the user numbers with no roll animation.
		/// </summary>
		public override void SetImmedUserInfo ()
		{
			UpdateUserInfo();
		}


		/// <summary>
		/// Callback stored in each list card's data. msgID is cast to UICardItem.eMsgType, and any
		/// message not listed is ignored.
		/// </summary>
		public void OnClickCardItem(UICardItemData data, int msgID)
		{
			UICardItem.eMsgType eMsg = (UICardItem.eMsgType)msgID;
			switch(eMsg)
			{
			case UICardItem.eMsgType.OnClick:
				OnSelectCardItem(data);				
				break;
			case UICardItem.eMsgType.OnBtnBuy:
				OnBuyCardItem(data);
				break;
			case UICardItem.eMsgType.OnBtnInfo:
				OnInfoCardItem(data);
				break;
			case UICardItem.eMsgType.OnBtnLevelup:
				OnLevelUpCardItem(data);
				break;
			case UICardItem.eMsgType.OnBtnUse:
				OnUseCardItem(data);
				break;
			}
		}



		/// <summary>
		/// For NotFound or Lock cards, a user whose Channel is below conditionArena gets a popup
		/// naming the arena; anyone else gets the info window. Both selections are then cleared.
		/// For owned cards, clicking the selected card again deselects it. Any other card becomes
		/// selected and is scrolled into view.
		/// </summary>
		public void OnSelectCardItem(UICardItemData data)
		{
			if(data.state == UICardItemData.eState.NotFound ||
				data.state == UICardItemData.eState.Lock)
			{
				switch(data.type)
				{
				case GoodsType.Character:
					if(MonoSingleton<GameMgr>.Instance.MyInfo.Channel < data.conditionArena)
					{
						MonoSingleton<UIMgr>.Instance.ShowPopupMessage(string.Format(NJGLocalization.Get("ui_findable_arena"), data.conditionArena));
					}
					else
					{
						UICardInfomation infomation = MonoSingleton<UIMgr>.Instance.PushUI<UICardInfomation>("UICardInfomation", "Prefab/UI/Scene/Lobby/UICardInfomation.prefab");
						infomation.SetShow(data.type, data.ID, false);
					}
					break;
				case GoodsType.Dice:
					if(MonoSingleton<GameMgr>.Instance.MyInfo.Channel < data.conditionArena)
					{
						MonoSingleton<UIMgr>.Instance.ShowPopupMessage(string.Format(NJGLocalization.Get("ui_findable_arena"), data.conditionArena));
					}
					else
					{
						UICardInfomation infomation = MonoSingleton<UIMgr>.Instance.PushUI<UICardInfomation>("UICardInfomation", "Prefab/UI/Scene/Lobby/UICardInfomation.prefab");
						infomation.SetShow(data.type, data.ID, false);
					}
					break;
				case GoodsType.Foothold:
					if(MonoSingleton<GameMgr>.Instance.MyInfo.Channel < data.conditionArena)
					{
						MonoSingleton<UIMgr>.Instance.ShowPopupMessage(string.Format(NJGLocalization.Get("ui_findable_arena"), data.conditionArena));
					}
					else
					{
						UIStandInfomation infomation = MonoSingleton<UIMgr>.Instance.PushUI<UIStandInfomation>("UIStandInfomation", "Prefab/UI/Scene/Lobby/UIStandInfomation.prefab");
						infomation.SetShow(data.ID);					
					}
					break;		
				}

				ClearCardItem();
				ClearEquipCardItem(true);

			}
			else
			{
				// Reference equality, taken before ClearCardItem sets curCardItemData to null.
				bool reClick = data == curCardItemData;

				// 보유/장착 중인거 풀고 선택
				// 보유중인거 클릭시 선택 해제
				// 기존부터 선택했었으면 무시..
				ClearEquipCardItem(true);
				ClearCardItem();

				if(reClick == true)
				{
					// nop
				}
				else
				{
					// If the grid has no cell for this index, the whole dialog is rebuilt and
					// nothing is selected.
					var cardItem = grid.GetCell(data.Index) as UICardItem;
					if(cardItem == null)
					{
						OnInit();
						return;
					}
					
					cardItem.spIcon.gameObject.SetActive(false);
					data.bSelect = true;
					curCardItemData = data;


					// 선택 효과 처리.
					Bounds tBounds = NGUIMath.CalculateAbsoluteWidgetBounds2(grid.m_ReuseScrollView.panel.transform, grid.m_ReuseScrollView.panel );
					Bounds max_min = NGUIMath.CalculateAbsoluteWidgetBounds2(grid.GetCell(data.Index).transform, grid.m_ReuseScrollView.panel);

					cardItem.spIcon.gameObject.SetActive(true);

					Vector3 scrollViewAbPos = grid.m_ReuseScrollView.panel.transform.localPosition;

					// Scroll-into-view in panel coordinates. The view spans from -width/2 to
					// +width/2. The cell's x bounds are shifted by the panel's local x to test
					// whether the card is outside the view. For example, with a width of 800 the
					// edges are -400 and 400. A cell with min x of -450 and a panel x of 0 is past
					// the left edge, so the panel springs to -400 - (-450) = 50 plus half the clip
					// softness.
					float outFromLeftX = -grid.m_ReuseScrollView.panel.GetViewSize().x/2;

					float testMinX = outFromLeftX;
					float testMaxX = -outFromLeftX;

					float min_min = max_min.min.x;
					float min_max = max_min.max.x;

					float min_min_from_panel_left_X = min_min + grid.m_ReuseScrollView.panel.transform.localPosition.x;
					float min_max_from_panel_left_X = min_max + grid.m_ReuseScrollView.panel.transform.localPosition.x;

					float panelLeftXPosition = outFromLeftX;
					float pxLeft =  panelLeftXPosition - max_min.min.x;

					float pxRight = testMaxX - max_min.max.x;
					if(min_min_from_panel_left_X < outFromLeftX)
					{
						float pxOffsetDueToClipping = scrollview.panel.clipSoftness.x / 2;

						SpringPanel.Begin(grid.m_ReuseScrollView.gameObject, new Vector3(pxLeft + pxOffsetDueToClipping, scrollViewAbPos.y, 0), selectScrollSpeed);
													  
					}
					else if(testMaxX < min_max_from_panel_left_X)
					{
						// Past the right edge, the target is the right edge minus the cell's max
						// x, which is negative, so the list moves left.
						SpringPanel.Begin(grid.m_ReuseScrollView.gameObject, new Vector3(pxRight, scrollViewAbPos.y, 0), selectScrollSpeed);
					}			
				}
				// Redraws the cells so that the bSelect flags changed above show up.
				grid.UpdateAllCellData();
			}
		}


		/// <summary>
		/// Only footholds respond: they open the stand info window. Other types do nothing.
		/// </summary>
		public void OnBuyCardItem(UICardItemData data)
		{
			var type = data.type;
			switch(type)
			{
				case GoodsType.Foothold:
					UIStandInfomation infomation = MonoSingleton<UIMgr>.Instance.PushUI<UIStandInfomation>("UIStandInfomation", "Prefab/UI/Scene/Lobby/UIStandInfomation.prefab");
					infomation.SetShow(data.ID);
					break;
			}
		}

		/// <summary>
		/// Starts equip mode for the current tab. OnBtnReturn(false) shows the equip panel but
		/// keeps curCardItemData, which OnSelectEquipCardItem later sends as the card to equip.
		/// Slots whose data matches this type and has an ID above 0 are moved under the select
		/// window and marked selectable.
		/// </summary>
		public void OnUseCardItem(UICardItemData data)
		{
			changeModeType = curType;
			OnBtnReturn(false);
			uiCardSelectWindow.Set(data);
			for(int i = 0; i < lUIEquipCard.Length; ++i)
			{
				var itemData = lUIEquipCard[i].itemData;
				if(itemData != null && itemData.ID > 0 && changeModeType == itemData.type)
				{
					lUIEquipCard[i].transform.parent = uiCardSelectWindow.transform;
					// Toggling SetActive after reparenting runs the item's disable and enable
					// under its new parent.
					lUIEquipCard[i].gameObject.SetActive(false);
					lUIEquipCard[i].gameObject.SetActive(true);

					lUIEquipCard[i].ShowSelectable( true );
					lUIEquipCard[i].HideFxSelect();
				}
			}

			uiCardSelectWindow.Show();
		}

		/// <summary>
		/// Callback stored in each slot's data. Info and level-up requests reuse the list handlers.
		/// </summary>
		public void OnClickEquipCardItem(UICardItemData data, int msgID)
		{
			UIEquipCardItem.eMsgType eMsg = (UIEquipCardItem.eMsgType)msgID;
			switch(eMsg)
			{
			case UIEquipCardItem.eMsgType.OnClick:
				OnSelectEquipCardItem(data);
				break;
			case UIEquipCardItem.eMsgType.OnBtnInfo:
                OnInfoCardItem(data);
				break;
			case UIEquipCardItem.eMsgType.OnBtnLevelup:
                OnLevelUpCardItem(data);
				break;
			}
		}

		/// <summary>
		/// In equip mode, a slot of the matching type records equipedCardData and sends the deck
		/// request for the current deck slot; the server's reply arrives through the OnDeckSet*
		/// handlers. In standAlone configuration nothing is sent and equip mode stays on. A slot of
		/// a different type cancels the mode and hides the window. Outside equip mode, the click
		/// toggles slot selection. ClearEquipCardItem(false) keeps the reference so the toggle
		/// comparison still works.
		/// </summary>
		public void OnSelectEquipCardItem(UICardItemData data)
		{
			// 장착모드 라면 넣고, 아니라면 선택 처리.
			if(changeModeType != GoodsType.None)
			{
				if(data.go != null && data.go.GetComponent<UIEquipCardItem>() != null)
				{
					data.go.GetComponent<UIEquipCardItem>().ReleaseSelect();
				}

				if(data != null && changeModeType == data.type)
				{
					if(!MonoSingleton<AppMgr>.Instance.ConfigData.standAlone)
					{
						equipedCardData = data;
						switch(changeModeType)
						{
						case GoodsType.Character:
							// Sends the slot's index, cast to sbyte, with the ID of the card kept
							// selected in the list.
							MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqDeckSetCharacter( MonoSingleton<GameMgr>.Instance.MyInfo.GetDeck().slot, (sbyte)data.go.GetComponent<UIEquipCardItem>().index, curCardItemData.ID );
							break;
						case GoodsType.Dice:
							MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqDeckSetDice( MonoSingleton<GameMgr>.Instance.MyInfo.GetDeck().slot, curCardItemData.ID );
							break;
						case GoodsType.Foothold:
							MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqDeckSetStand( MonoSingleton<GameMgr>.Instance.MyInfo.GetDeck().slot, curCardItemData.ID );
							break;
						}
					}
				}
				else
				{
					// 작동 중지.
					OnReleaseSelectCradItem();
					uiCardSelectWindow.Hide();
				}
			}
			else
			{
				ClearCardItem();
				ClearEquipCardItem(false);

				// 선택중인 애 클릭- 선택해제
				if(curEquipCardItem == data)
				{
					curEquipCardItem = null;
				}
				// 선택
				else
				{
					curEquipCardItem = data;
				}
			}
		}
		

		
		
		
		


		/// <summary>
		/// Characters and dice open the card information window, and footholds open the stand
		/// information window.
		/// </summary>
		public void OnInfoCardItem(UICardItemData data)
		{
			var type = data.type;
			switch(type)
			{
			case GoodsType.Character:
				UICardInfomation infomation = MonoSingleton<UIMgr>.Instance.PushUI<UICardInfomation>("UICardInfomation", "Prefab/UI/Scene/Lobby/UICardInfomation.prefab");
				infomation.SetShow(data.type, data.ID, false);
				break;
			case GoodsType.Dice:
				UICardInfomation infomation2 = MonoSingleton<UIMgr>.Instance.PushUI<UICardInfomation>("UICardInfomation", "Prefab/UI/Scene/Lobby/UICardInfomation.prefab");
				infomation2.SetShow(data.type, data.ID, false);
				break;
			case GoodsType.Foothold:
				UIStandInfomation infomation3 = MonoSingleton<UIMgr>.Instance.PushUI<UIStandInfomation>("UIStandInfomation", "Prefab/UI/Scene/Lobby/UIStandInfomation.prefab");
				infomation3.SetShow(data.ID);
				break;
			}
		}

		/// <summary>
		/// Opens the same windows with the same arguments as OnInfoCardItem.
		/// </summary>
		public void OnLevelUpCardItem(UICardItemData data)
		{
			var type = data.type;
			switch(type)
			{
			case GoodsType.Character:
				UICardInfomation infomation = MonoSingleton<UIMgr>.Instance.PushUI<UICardInfomation>("UICardInfomation", "Prefab/UI/Scene/Lobby/UICardInfomation.prefab");
				infomation.SetShow(data.type, data.ID, false);
				break;
			case GoodsType.Dice:
				UICardInfomation infomation2 = MonoSingleton<UIMgr>.Instance.PushUI<UICardInfomation>("UICardInfomation", "Prefab/UI/Scene/Lobby/UICardInfomation.prefab");
				infomation2.SetShow(data.type, data.ID, false);
				break;
			case GoodsType.Foothold:
				UIStandInfomation infomation3 = MonoSingleton<UIMgr>.Instance.PushUI<UIStandInfomation>("UIStandInfomation", "Prefab/UI/Scene/Lobby/UIStandInfomation.prefab");
				infomation3.SetShow(data.ID);
				break;
			}
		}

		public void OnSelectEquipCharaItem(UICardItemData data)
		{
		}





		/// <summary>
		/// Leaves equip mode, clears both selections and returns all four slots to gridEquip
		/// unmarked. This reverses the reparenting done in OnUseCardItem; gridEquip is not
		/// repositioned here.
		/// </summary>
		public void DisableChangeMode()
		{
			changeModeType = GoodsType.None;
			ClearCardItem();
			ClearEquipCardItem(true);

			for(int i = 0; i < lUIEquipCard.Length; ++i)
			{
				var itemData = lUIEquipCard[i].itemData;
				lUIEquipCard[i].ShowSelectable( false );
				lUIEquipCard[i].transform.parent = gridEquip.transform;
			}
		}

		/// <summary>
		/// Server confirmation that a character was set. It plays the effect on the chosen slot,
		/// leaves selection and equip state, hides the window and rebuilds, so the equipped card
		/// leaves the list and appears in its slot. equipedCardData is not cleared.
		/// </summary>
		public void OnDeckSetCharacter()
		{
			if(equipedCardData != null)
			{
				equipedCardData.go.GetComponent<UIEquipCardItem>().ShowFxSelect();
			}

			OnReleaseSelectCradItem();
			uiCardSelectWindow.Hide();
			OnInit();
			
		}
		/// <summary>
		/// Same flow as OnDeckSetCharacter, for the dice slot.
		/// </summary>
		public void OnDeckSetDice()
		{
			if(equipedCardData != null)
			{
				equipedCardData.go.GetComponent<UIEquipCardItem>().ShowFxSelect();
			}

			OnReleaseSelectCradItem();
			uiCardSelectWindow.Hide();
			OnInit();
		}
		/// <summary>
		/// Same flow without a slot effect.
		/// </summary>
		public void OnDeckSetStand()
		{
			OnReleaseSelectCradItem();
			uiCardSelectWindow.Hide();
			OnInit();
		}

		/// <summary>
		/// Switches to the character tab and does nothing if it is already active. A running
		/// SpringPanel is disabled so a scroll-into-view motion does not fight ResetPosition.
		/// </summary>
		public void OnCharaTap()
		{
			if(curType == GoodsType.Character)
				return;
			OnReleaseSelectCradItem();
			curType = GoodsType.Character;
			if(scrollview.gameObject.GetComponent<SpringPanel>() != null)
				scrollview.gameObject.GetComponent<SpringPanel>().enabled = false;

			scrollview.ResetPosition();
			OnInit();
		}
		/// <summary>
		/// Same as OnCharaTap for the dice tab.
		/// </summary>
		public void OnDiceTap()
		{
			if(curType == GoodsType.Dice)
				return;

			OnReleaseSelectCradItem();
			curType = GoodsType.Dice;
			if(scrollview.gameObject.GetComponent<SpringPanel>() != null)
				scrollview.gameObject.GetComponent<SpringPanel>().enabled = false;
			scrollview.ResetPosition();
			OnInit();
		}

		/// <summary>
		/// Unlike the other two tabs, there is no same-tab check, so tapping this tab again always
		/// rebuilds.
		/// </summary>
		public void OnFootholdTap()
		{
			OnReleaseSelectCradItem();
			curType = GoodsType.Foothold;
			if(scrollview.gameObject.GetComponent<SpringPanel>() != null)
				scrollview.gameObject.GetComponent<SpringPanel>().enabled = false;
			
			scrollview.ResetPosition();
			OnInit();
		}


		/// <summary>
		/// Swaps the equip panel for the status panel and drops any selection.
		/// </summary>
		public void OnBtnMoreInfo()
		{
			goEquip.SetActive(false);
			goStatus.SetActive(true);
			OnReleaseSelectCradItem();
		}

		/// <summary>
		/// Shows the equip panel. Passing false keeps the current selection, which OnUseCardItem
		/// relies on.
		/// </summary>
		public void OnBtnReturn(bool bReleaseSelectCard = true)
		{
			goEquip.SetActive(true);
			goStatus.SetActive(false);

			if(bReleaseSelectCard)
				OnReleaseSelectCradItem();
		}

		/// <summary>
		/// On hide, clears selection state and the select window, then pops this dialog off the UI
		/// stack.
		/// </summary>
		public override void OnFinishedPopupHide()
		{
			base.OnFinishedPopupHide();

			ClearCardItem();
			ClearEquipCardItem(true);
			uiCardSelectWindow.Hide();

			MonoSingleton<UIMgr>.Instance.PopUI();
		}

		/// <summary>
		/// Releases the list selection without calling SetUI. Callers that need a redraw call
		/// grid.UpdateAllCellData afterwards.
		/// </summary>
		void ClearCardItem()
		{
			if(curCardItemData != null)
			{
				curCardItemData.bSelect = false;
				var cell = grid.GetScrViewCell(curCardItemData.Index);
				if(cell != null)
					cell.GetComponent<UICardItem>().ReleaseSelect(false);
                curCardItemData = null;
			}
		}

		/// <summary>
		/// With bClearValue false, only the slot's visual selection is released and the reference
		/// is kept.
		/// </summary>
		void ClearEquipCardItem(bool bClearValue)
		{
			if(curEquipCardItem != null)
			{
				curEquipCardItem.go.GetComponent<UIEquipCardItem>().ReleaseSelect();
				if(bClearValue)
					curEquipCardItem = null;
			}
		}

		

		/// <summary>
		/// Clears both selections, ends equip mode and hides tooltips. It does not move the slots
		/// back under gridEquip; DisableChangeMode does that.
		/// </summary>
		public void OnReleaseSelectCradItem()
		{
			ClearEquipCardItem(true);
			ClearCardItem();
			changeModeType = GoodsType.None;


			HideAllTooltip();

		}

		/// <summary>
		/// Reparents the experience slider onto another panel. The SetActive toggle runs its
		/// disable and enable under the new parent.
		/// </summary>
		public void MoveExpItemToPanel(GameObject panel)
		{
			sliderExp.transform.parent = panel.transform;
			sliderExp.gameObject.SetActive(false);
			sliderExp.gameObject.SetActive(true);

		}
		/// <summary>
		/// Puts the experience slider back under this dialog, with the same SetActive toggle.
		/// </summary>
		public void InitExpItemPanel()
		{
			sliderExp.transform.parent = this.transform;
			sliderExp.gameObject.SetActive(false);
			sliderExp.gameObject.SetActive(true);
		}
        /// <summary>
        /// Opens the level-up window and refreshes the user numbers without a roll effect.
        /// </summary>
        public void OnUserLvUp()
        {
            UIUserLevelUpWindow levelupWindow = MonoSingleton<UIMgr>.Instance.PushUI<UIUserLevelUpWindow>("UIUserLevelUpWindow", "Prefab/UI/Scene/Lobby/UIUserLevelUpWindow.prefab");
            levelupWindow.SetShow();
            UpdateUserInfo();
        }
		/// <summary>
		/// Toggles the status help tooltip. On show, it pops from scale 0.1 to 1 over 0.1 seconds
		/// with an OutBack ease and hides itself after 10 seconds. CancelInvoke clears every
		/// pending Invoke on this component, which includes a hide left over from an earlier show.
		/// </summary>
		public void OnStatusTooltip()
        {
            if (mIsShowStatusTooltip == true)
            {
                HideStatusTooltip();
            }
            else 
            {
                HideAllTooltip();

			    goStatusHelpTooltip.SetActive(true);
                mIsShowStatusTooltip = true;

			    goStatusHelpTooltip.transform.localScale = Vector3.one * 0.1f;
			    goStatusHelpTooltip.transform.DOScale(Vector3.one, 0.1f).SetEase(Ease.OutBack);
            
                this.CancelInvoke();
			    this.Invoke("HideStatusTooltip", 10f);
            }
            
		}
        /// <summary>
        /// Hides every tooltip of the dialog; at present that is only the status tooltip.
        /// </summary>
        private void HideAllTooltip()
        {
            HideStatusTooltip();
        }
        /// <summary>
        /// Invoked by name from OnStatusTooltip, so renaming it breaks the timed hide.
        /// </summary>
        public void HideStatusTooltip()
        {	
			goStatusHelpTooltip.SetActive(false);
            mIsShowStatusTooltip = false;
		}


		/// <summary>
		/// Tutorial step that clicks the first cell, meaning the first card after sorting.
		/// </summary>
		public void TutorialSelectHoldCard_1()
		{
			grid.GetCell(0).GetComponent<UICardItem>().OnBtnClick();
		}

		/// <summary>
		/// Tutorial step that presses Use on the first cell, which leads into equip mode.
		/// </summary>
		public void TutorialSelectHoldCard_1_Use()
		{
			grid.GetCell(0).GetComponent<UICardItem>().OnBtnUse();
		}
		
		
		/// <summary>
		/// Tutorial step that presses level-up on the first cell.
		/// </summary>
		public void TutorialSelectHoldCard_1_Upgrade()
		{
			grid.GetCell(0).GetComponent<UICardItem>().OnBtnLevelup();
		}
		

		/// <summary>
		/// Tutorial steps that click a slot by index. Indices 1 and 2 are character slots and index
		/// 3 is the dice slot.
		/// </summary>
		public void TutorialSelectEquipCard_Slot2_Change()
		{
			lUIEquipCard[1].OnBtnClick();
		}
		public void TutorialSelectEquipCard_Slot3_Change()
		{
			lUIEquipCard[2].OnBtnClick();
		}
		public void TutorialSelectEquipCard_Slot4_Change()
		{
			lUIEquipCard[3].OnBtnClick();
		}
		
		
		/// <summary>
		/// Writes deck 0 locally, without a server request, and rebuilds the dialog. Character
		/// entries not used are set to -1, and dice and stand are set to 1.
		/// </summary>
		public void SetTeamMgrCardSet_1()
		{
			UserInfo.sDeckInfo newDeckInfo = new UserInfo.sDeckInfo();
			newDeckInfo.slot = 0;
			newDeckInfo.characterIDs = new int[4];
			newDeckInfo.characterIDs[0] = 3;
			newDeckInfo.characterIDs[1] = -1;
			newDeckInfo.characterIDs[2] = -1;
			newDeckInfo.characterIDs[3] = -1;
			newDeckInfo.diceID = 1;
			newDeckInfo.standID = 1;
			
			MonoSingleton<GameMgr>.Instance.MyInfo.SetDeckInfo(0, newDeckInfo );
			OnInit();
		}
		
		/// <summary>
		/// Same as SetTeamMgrCardSet_1 with two character entries filled.
		/// </summary>
		public void SetTeamMgrCardSet_2()
		{
			UserInfo.sDeckInfo newDeckInfo = new UserInfo.sDeckInfo();
			newDeckInfo.slot = 0;
			newDeckInfo.characterIDs = new int[4];
			newDeckInfo.characterIDs[0] = 3;
			newDeckInfo.characterIDs[1] = 9;
			newDeckInfo.characterIDs[2] = -1;
			newDeckInfo.characterIDs[3] = -1;
			newDeckInfo.diceID = 1;
			newDeckInfo.standID = 1;
			
			MonoSingleton<GameMgr>.Instance.MyInfo.SetDeckInfo(0, newDeckInfo );
			
			OnInit();
		}
		
		/// <summary>
		/// Same with three character entries filled.
		/// </summary>
		public void SetTeamMgrCardSet_3()
		{
			UserInfo.sDeckInfo newDeckInfo = new UserInfo.sDeckInfo();
			newDeckInfo.slot = 0;
			
			newDeckInfo.characterIDs = new int[4];
			newDeckInfo.characterIDs[0] = 3;
			newDeckInfo.characterIDs[1] = 9;
			newDeckInfo.characterIDs[2] = 4;
			newDeckInfo.characterIDs[3] = -1;
			newDeckInfo.diceID = 1;
			newDeckInfo.standID = 1;
			MonoSingleton<GameMgr>.Instance.MyInfo.SetDeckInfo(0, newDeckInfo );
			
			OnInit();
		}
		
		/// <summary>
		/// Same with all four character entries filled.
		/// </summary>
		public void SetTeamMgrCardSet_4()
		{
			UserInfo.sDeckInfo newDeckInfo = new UserInfo.sDeckInfo();
			newDeckInfo.slot = 0;
			
			newDeckInfo.characterIDs = new int[4];
			newDeckInfo.characterIDs[0] = 3;
			newDeckInfo.characterIDs[1] = 9;
			newDeckInfo.characterIDs[2] = 4;
			newDeckInfo.characterIDs[3] = 7;
			newDeckInfo.diceID = 1;
			newDeckInfo.standID = 1;
			MonoSingleton<GameMgr>.Instance.MyInfo.SetDeckInfo(0, newDeckInfo );
			
			OnInit();
		}
	}
}
