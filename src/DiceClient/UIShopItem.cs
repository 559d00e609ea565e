/*
 * Holds one shop entry's data and renders it as a cell in a reusable scroll view. The
 * UIShopItemData constructor copies its arguments, derives the sold-out and affordability flags,
 * and looks up atlas, sprite and name from the game tables according to the shop type. UIShopItem
 * receives that data through UpdateData, and SetUI then switches visuals by shop type and price
 * type, fills the labels and colours the price by affordability. OnBuyBtn hands the cell's data
 * back to the callback supplied at construction.
 */
using UnityEngine;

namespace DiceClient
{
	public class UIShopItemData : IReuseCellData
    {
        /// <summary>
        /// Backing field for Index; the constructor leaves it untouched, and the _index argument
        /// goes to ID instead.
        /// </summary>
        public int m_Index;
		public UIShopItemData.CallBackOnClick 	callBackSelectBtn;

		public int 						ID;
		public int 						slot;
		public int 						boughtCnt;		
		public int 						ItemMax;
		
		public UIAtlas					atlas;
		public string 					name;
		public string 					spriteName;
		public ShopType 				shopType;

		public PriceType 				priceType;
		public float 					price;
		/// <summary>
		/// Assigned only for ShopType.Normal; other shop types keep the default false.
		/// </summary>
		public bool 					bSoldout;

		public string 					comment;

		public int 						bonus;
		/// <summary>
		/// Starts true and is lowered only by the table-based price checks for Box, Gold and
		/// Normal; Dia entries, and Box entries without box info, stay affordable.
		/// </summary>
		public bool 					bEnoughPrice;
		/// <summary>
		/// The constructor always clears this, so the event marker stays hidden unless a caller
		/// sets it afterwards.
		/// </summary>
		public bool 					bEvent;

		public delegate void CallBackOnClick ( UIShopItemData data );

		/// <summary>
		/// Creates an instance of the <see cref="DiceClient.UIShopItemData"/> class.
		/// </summary>
		/// <param name="_index">몇 번째 렌더링 오브젝트인지 나타낸다.</param>
		/// <param name="_boughtCnt">아이템을 구매시, 지급될 아이템의 수를 나타낸다.</param>
		/// <param name="_ItemMax">구매 가능한 수. 0을 넘기면 무한 구매 가능하다.</param>
		/// <param name="_shopType">몇 번째 쇼핑 페이지인지 나타낸다.</param>
		/// <param name="_priceType">화폐종류. 타입별로 money이미지가 다르게 표시된다.</param>
		/// <param name="_price">소비되는 화폐 양.</param>
		/// <param name="_bonus">보너스 퍼센트</param>
		/// <param name="_comment">상품 설명</param>
		/// <param name="callBackSelectBtn">콜백. 선택 버튼에 연결된다.</param>
		public UIShopItemData ( int _slot, int _index, int _boughtCnt, int _ItemMax, ShopType _shopType, PriceType _priceType, float _price, int _bonus, string _comment, UIShopItemData.CallBackOnClick callBackSelectBtn  )
		{
			// ID is the key for box info, gold rows and shop item rows, and it forms the Dia and
			// Gold icon sprite names in SetUI.
			ID = _index;
			slot = _slot;
			boughtCnt = _boughtCnt;
			ItemMax = _ItemMax;
			shopType = _shopType;
			priceType = _priceType;
			price = _price;
			comment = _comment;
			bonus = _bonus;

			bEvent = false;

			if( shopType == ShopType.Normal )
			{
				// Example: ItemMax 5 with boughtCnt 5 gives sold out, while boughtCnt 4 leaves one
				// to buy.
				if( boughtCnt >= ItemMax )
				{
					bSoldout = true;
				}
				else
				{
					bSoldout = false;
				}
				
			}

			UserInfo myInfo = GameMgr.Instance.MyInfo;

			bEnoughPrice = true;
			switch( shopType )
			{
				case ShopType.Box:
					RewardBoxTable.Base.Param param = GameMgr.Instance.GameTableData.GetBoxInfo( ID );
					if( param != null )
					{
						atlas = UIMgr.Instance.GetAtlas( param.AtlasName );
						spriteName = param.Icon;
						name = NJGLocalization.Get (param.Name);

						// The box price row is chosen by the player's channel, and slot 0 to 3
						// picks which of its four price columns applies; any other slot leaves
						// type and price at 0.
						ShopTable.BoxList.Param BoxPriceParam = GameMgr.Instance.GameTableData.ShopData.BoxLists.Find( x=> x.Channel == GameMgr.Instance.MyInfo.Channel );

						// These locals hide the price fields, so the table values only feed the
						// affordability check and the displayed price still comes from the
						// constructor argument.
						int priceType = 0;
						int price = 0;
						switch( slot )
						{
							case 0:
								priceType = BoxPriceParam.Box1PriceType;
								price = BoxPriceParam.Box1Price;
								break;
							case 1:
								priceType = BoxPriceParam.Box2PriceType;
								price = BoxPriceParam.Box2Price;
								break;
							case 2:
								priceType = BoxPriceParam.Box3PriceType;
								price = BoxPriceParam.Box3Price;
								break;
							case 3:
								priceType = BoxPriceParam.Box4PriceType;
								price = BoxPriceParam.Box4Price;
								break;
						}

						bEnoughPrice = myInfo.IsEnoughPrice( priceType, price, false );

					}
					break;
				case ShopType.Dia:
					spriteName = "Dia";
					atlas = UIMgr.Instance.Lobby_New;
					// For Dia and Gold the displayed name is the purchased quantity with group
					// separators, e.g. 1200 shows as 1,200 under an English culture.
					name = boughtCnt.ToString("n0");
					break;

				case ShopType.Gold:
					spriteName = "Gold";
					atlas = UIMgr.Instance.Lobby_New;
					name = boughtCnt.ToString("n0");
					ShopTable.GoldList.Param goldParam = GameMgr.Instance.GameTableData.ShopData.GoldLists.Find( x=> x.Index == ID );

					bEnoughPrice = myInfo.IsEnoughPrice( goldParam, false );
					break;
				case ShopType.Normal:
					// Normal items map ShopIndex to a material, whose icon, atlas and localized
					// name are used only when the material exists.
					ShopTable.ItemList.Param shopParam = GameMgr.Instance.GameTableData.ShopData.ItemLists.Find( x=> x.ShopIndex == ID );
					MaterialTable.Base.Param matParam = GameMgr.Instance.GameTableData.GetMaterial( shopParam.ItemIndex );

					if( matParam != null )
					{
						spriteName = matParam.Icon;
						atlas = UIMgr.Instance.GetAtlas( matParam.AtlasName );
						name = NJGLocalization.Get(matParam.Name);
					}

					bEnoughPrice = myInfo.IsEnoughPrice( shopParam, false );

					break;
			}

			this.callBackSelectBtn = callBackSelectBtn;
		}

        public int Index
        {
            get { return m_Index; }
            set { m_Index = value; }
        }
    }

	/// <summary>
	/// Ui shop item.
	/// </summary>
	public class UIShopItem : UIReuseScrollViewCell
	{
		/// <summary>
		/// 상품이 팔렸을때 표시되는 메시지 박스
		/// </summary>
		public GameObject gobought;
		/// <summary>
		/// 이벤트
		/// </summary>
		public GameObject goEvent;		
		/// <summary>
		/// 보너스
		/// </summary>
		public GameObject goPercent;
		/// <summary>
		/// 상자 아이템 종류일때 나타나는 오브젝트
		/// </summary>
		public GameObject goBox;			

		/// <summary>
		/// 상자 아이콘
		/// </summary>
		public UISprite spBoxIcon;
		/// <summary>
		/// 상자 윗 부분 아이콘
		/// </summary>
		public UISprite spBoxTopIcon;
		/// <summary>
		/// 상자 오픈 시 파티클
		/// </summary>
		public ParticleSystem psBoxOpen;
		/// <summary>
		/// 골드 파티클
		/// </summary>
		public ParticleSystem psGold;
		/// <summary>
		/// 다이아 파티클
		/// </summary>
		public ParticleSystem psDia;

		/// <summary>
		/// 카드 아이템
		/// </summary>
		public UICardItem cardItem;
		/// <summary>
		/// 상품 아이콘
		/// </summary>
		public UISprite spItemIcon;
		/// <summary>
		/// 가격 타입 아이콘
		/// </summary>
		public UISprite spPriceIcon;
		/// <summary>
		/// 가격 타입 라벨
		/// </summary>
		public UILabel lbPriceIcon;
		/// <summary>
		/// 상품 이름
		/// </summary>
		public UILabel lbItemName;
		/// <summary>
		/// 상품 수량
		/// </summary>
		public UILabel lbItemQty;
		/// <summary>
		/// 상품 가격
		/// </summary>
		public UILabel lbPrice;
		/// <summary>
		/// 상품 설명
		/// </summary>
		public UILabel lbComment;
		/// <summary>
		/// 이벤트 상자 텍스트
		/// </summary>
		public UILabel lbEvent;
		/// <summary>
		/// 보너스 퍼센트
		/// </summary>
		public UILabel lbPercent;

		/// <summary>
		/// 카드 파티클
		/// </summary>
		public ParticleSystem psShopBoder;

		/// <summary>
		/// 상품 정보 클래스
		/// </summary>
		private UIShopItemData itemData;

		/// <summary>
		/// The slot index.
		/// </summary>
		public int slotIndex = -1;

		public UIShopItemData GetData()
		{
			return itemData;
		}

		/// <summary>
		/// 정보 요소 갱신.
		/// </summary>
		/// <param name="data">Data.</param>
		public void SetItemData( UIShopItemData data )
		{
			// Stores the data without redrawing; call UpdateData() afterwards to apply it.
			this.itemData = data;
		}

		/// <summary>
		/// Updates the data.
		/// </summary>
		public void UpdateData()
		{
			// Redraws from the stored data; a cell with no data is left as it is.
			if( this.itemData == null )
				return;

			UpdateData( itemData );
		}

		/// <summary>
		/// 받은 정보 갱신.
		/// </summary>
		/// <param name="CellData">Cell data.</param>
		public override void UpdateData( IReuseCellData CellData )
		{
			// A cast that fails yields null, and SetUI then returns without touching the view.
			this.itemData = CellData as UIShopItemData;

			SetUI();
		}

		/// <summary>
		/// set UI
		/// </summary>
		private void SetUI()
		{
			if( itemData == null )
				return;

			// sold out true & false.
			if( gobought != null )
				NGUITools.SetActive( gobought, itemData.bSoldout );
				

			switch( itemData.shopType )
			{
				// Box
				case ShopType.Box:
					if( goBox != null )
						goBox.SetActive(true);

					spItemIcon.gameObject.SetActive(false);
				
					// The box-open effect is created once per cell and reused on later updates;
					// slot 0, 1 or 2 picks which effect prefab is loaded.
					if( psBoxOpen == null )
					{
						string path = string.Empty;
						switch( itemData.slot )
						{
							case 0: path = "Prefab/Effect/UI/OutGame/FX_BoxOpenReady_White.prefab"; break;
							case 1: path = "Prefab/Effect/UI/OutGame/FX_BoxOpenReady_Blue.prefab"; break;
							case 2: path = "Prefab/Effect/UI/OutGame/FX_BoxOpenReady_Purple.prefab"; break;
						}

						GameObject psObject = MonoSingleton<ResourceMgr>.Instance.Instantiate( path, false );
						Transform psTransform = psObject.transform;
                        psTransform.parent = goBox.transform;
						psTransform.localPosition = new Vector3( -6f, 20f, 0 );
						psTransform.localRotation = Quaternion.identity;
						psTransform.localScale = Vector3.one;

						psBoxOpen = psObject.GetComponent<ParticleSystem>();
					}

					psBoxOpen.Play();

					if( itemData.atlas != null )
					{
						spBoxIcon.atlas = itemData.atlas;
					}

					spBoxIcon.spriteName = itemData.spriteName;
					// The lid sprite is the body sprite name plus "Top", so the atlas needs both
					// names.
					spBoxTopIcon.spriteName = itemData.spriteName + "Top";
					break;

				// Dia
				case ShopType.Dia:
					if( goBox != null )
						goBox.SetActive(false);

					spItemIcon.gameObject.SetActive(true);

					// A reused cell may still hold a running box effect from an earlier Box item,
					// so it is stopped here.
					if( psBoxOpen != null )
						psBoxOpen.Stop();
						
					psGold.gameObject.SetActive(false);
					psDia.gameObject.SetActive(true);

					// Effect offset depends on the pack ID: 2 and 3 sit higher, 1 and 4 to 6
					// lower; any other ID keeps the previous position.
					switch( itemData.ID )
					{
						case 1:
							psDia.transform.localPosition = new Vector3( 0, -20f, 0 );
							break;
						case 2:
						case 3:
							psDia.transform.localPosition = new Vector3( 0, 20f, 0 );
							break;
						case 4:
						case 5:
						case 6:
							psDia.transform.localPosition = new Vector3( 0, -20f, 0 );
							break;
					}

					psDia.Play();

					spItemIcon.atlas = UIMgr.Instance.GetAtlas( "ShopIcon" );
					// The icon sprite is built from the ID, e.g. ID 3 gives icon_dia_3.
					spItemIcon.spriteName = "icon_dia_" + itemData.ID;
					break;
			// Gold
				case ShopType.Gold:
					if( goBox != null )
						goBox.SetActive(false);

					spItemIcon.gameObject.SetActive(true);

					if( psBoxOpen != null )
						psBoxOpen.Stop();

					psGold.gameObject.SetActive(true);
					psDia.gameObject.SetActive(false);


					// Gold pack IDs 1 to 3 get their own effect offsets; any other ID keeps
					// whatever position was last set.
					switch( itemData.ID )
					{
						case 1:
							psGold.transform.localPosition = new Vector3( -8f, 25f, 0 );
							break;
						case 2:
							psGold.transform.localPosition = new Vector3( -10f, 30f, 0 );
							break;
						case 3:
							psGold.transform.localPosition = new Vector3( 0, 0, 0 );
							break;
					}

					psGold.Play();
					spItemIcon.atlas = UIMgr.Instance.GetAtlas( "ShopIcon" );
					spItemIcon.spriteName = "icon_gold_" + itemData.ID;
					break;
				case ShopType.Normal:
					UICardItemData cardData = null;

					// The card shows the character or dice that the material is a piece of, fixed
					// at level 0 and not clickable.
					ShopTable.ItemList.Param itemParam = GameMgr.Instance.GameTableData.ShopData.ItemLists.Find( x=> x.ShopIndex ==  itemData.ID );
					MaterialTable.Base.Param matParam = GameMgr.Instance.GameTableData.GetMaterial( itemParam.ItemIndex );

					GoodsType type = GameMgr.Instance.GameTableData.GetCardType( matParam.Index );
					GameData.eGrade eGrade = (GameData.eGrade)MonoSingleton<GameMgr>.Instance.GameTableData.GetMaterial(matParam.Index).Grade;

					switch( type )
					{
						case GoodsType.Character:
							cardData = new UICardItemData( GameMgr.Instance.GameTableData.GetCharacterByPiece( matParam.Index ), GoodsType.Character, UICardItemData.eState.OnlyShow, null );
							break;
						case GoodsType.Dice:
							cardData = new UICardItemData( GameMgr.Instance.GameTableData.GetDiceByPiece( matParam.Index ), GoodsType.Dice, UICardItemData.eState.OnlyShow, null );
							break;
					}
					
					cardData.IsEnableClick = false;
					cardData.level = 0;

					cardItem.UpdateData( cardData );
					if( psShopBoder != null )
					{
						ParticleSystem.MainModule psMain = psShopBoder.main;
						
						// The border particle colour follows the material grade; an unlisted grade
						// keeps the previous colour.
						switch (eGrade)
						{
							case GameData.eGrade.normal: psMain.startColor = Helper.GetColor(143, 143, 143, 255); break;
							case GameData.eGrade.rare: psMain.startColor = Helper.GetColor(61, 138, 244, 255); break;
							case GameData.eGrade.epic: psMain.startColor = Helper.GetColor(158, 79, 255, 255); break;
							case GameData.eGrade.legend: psMain.startColor = Helper.GetColor(251, 168, 44, 255); break;
						}
					}
					break;
			}

			//textinfo
			if( lbPrice != null )
			{
				// Default label positions are restored first because Real pricing moves them and
				// cells are reused.
				lbPrice.transform.localPosition = new Vector3( 100, -3, 0 );
			}
			if( lbPriceIcon != null )
			{
				lbPriceIcon.transform.localPosition = new Vector3( -83, -3, 0 );
			}

			// Dia and Gold show a sized currency sprite and hide the text mark; Real hides the
			// sprite and shows the mark label beside the price.
			switch( itemData.priceType )
			{
				case PriceType.Dia:
					NGUITools.SetActive( spPriceIcon.gameObject, true );
					if( lbPriceIcon != null )
						NGUITools.SetActive( lbPriceIcon.gameObject, false );

					spPriceIcon.spriteName = "icon_dia";
					spPriceIcon.SetDimensions( 70, 70 );
					break;
				case PriceType.Gold:
					NGUITools.SetActive( spPriceIcon.gameObject, true );
					if( lbPriceIcon != null )
						NGUITools.SetActive( lbPriceIcon.gameObject, false );

					spPriceIcon.spriteName = "icon_gold";
					spPriceIcon.SetDimensions( 60, 60 );
					break;
				case PriceType.Real:
					if( lbPrice != null )
					{
						lbPrice.transform.localPosition = new Vector3( -15, -3, 0 );
					}

					if( lbPriceIcon != null )
					{
						lbPriceIcon.transform.localPosition = new Vector3( 24, -3, 0 );
					}
					
					NGUITools.SetActive( spPriceIcon.gameObject, false );

					if( lbPriceIcon != null )
						NGUITools.SetActive( lbPriceIcon.gameObject, true );
					break;
			}

			if( null != lbPriceIcon )
			{
				// The localize component is added only if missing, and the mark key depends on
				// whether the platform is QQHALL.
				UINJGLocalize loc = NGUITools.AddMissingComponent<UINJGLocalize>( lbPriceIcon.gameObject );
				loc.key = GameMgr.Instance.Platform != EChannel.QQHALL ? "name_money_mark" : "name_money_mark_qq";
				lbPriceIcon.text = NJGLocalization.Get( loc.key );
			}

			// check qty for normal type
			if( itemData.shopType == ShopType.Normal && itemData.bSoldout == false )
			{
				// Remaining stock for unsold Normal items, e.g. ItemMax 10 and boughtCnt 3 shows
				// 7; every other case clears the label.
				if( lbItemQty != null )
				{
					string numberStr;
					numberStr = ( itemData.ItemMax - itemData.boughtCnt ).ToString( "n0" );
					lbItemQty.text = Helper.Bold( numberStr );
				}
			}
			else if( lbItemQty != null )
			{
				lbItemQty.text = string.Empty;
			}
			
			if( lbComment != null )
				lbComment.text = Helper.Bold( itemData.comment );
			

			if( lbItemName != null )
				lbItemName.text = Helper.Bold( itemData.name );

			if( lbPrice != null )
			{
				if( itemData.shopType == ShopType.Normal )
				{
					// Normal prices scale with the next purchase: price 100 with boughtCnt 2 shows
					// 300.
					int price = (int)itemData.price * ( itemData.boughtCnt+1 );
					lbPrice.text = Helper.Bold( price.ToString("#,##0.##") );
				}
				else
				{
					lbPrice.text = Helper.Bold( itemData.price.ToString("#,##0.##") );
				}

				if( itemData.bEnoughPrice == true )
				{
					lbPrice.color = Color.white;
				}
				else
				{
					lbPrice.color = Helper.WarningColor;
				}
			}

			if( goEvent != null )
				goEvent.SetActive( itemData.bEvent );

			if( goPercent != null )
			{
				// A bonus above zero shows the badge, e.g. 20 becomes +20%; zero or less hides it.
				if( itemData.bonus > 0 )
				{
					goPercent.SetActive( true );
					lbPercent.text = string.Format( "+{0}%", itemData.bonus );
					Helper.ToBold( lbPercent );
				}
				else
				{
					goPercent.SetActive( false );
				}
			}
			
		}

		/// <summary>
		/// 구매 버튼에 대한 콜백 함수.
		/// </summary>
		public void OnBuyBtn()
		{
			if( itemData == null )
				return;

			if( itemData.callBackSelectBtn != null )
			{
				// Passes this cell's data to the callback given at construction; with no callback
				// the press does nothing.
				itemData.callBackSelectBtn( itemData );
			}
		}
	}

}
