/*
 * Runs the popup for buying cards from a shop slot. It slides the window in over a darkened
 * backdrop, fills the card stack, gauge and prices from a UIShopItemData, and sends one-card or
 * buy-all requests to the lobby server. Init must run first to build the two card items. SetShow
 * opens the window and Set refreshes it, both through the SetUI coroutine. The buy handlers set a
 * flag before their request, and a later Set call lets SetUI read that flag and play the matching
 * purchase animation.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace DiceClient
{
	public class ShopCardBuyWindow : MonoBehaviour
	{
		public GameObject	goWnd	= null;
		public GameObject	goSoldout	= null;

		/// <summary>
		/// Plain card backs shown behind the front card to suggest the remaining stack; SetUI
		/// indexes up to dummyCardCount entries and uses index 3 directly, so at least four are
		/// expected.
		/// </summary>
		public GameObject[] lGoDummyCard	= null;

		public UISprite	spBlack	= null;

		private int dummyCardCount = 4;
		/// <summary>
		/// Two real card items: index 0 is the front card, and index 1 slides in to replace it
		/// after a one-card purchase.
		/// </summary>
		private int cardCount = 2;

		public UIGrid	shopCardGrid	= null;
		public GameObject	goArrow	= null;
		public GameObject	goFXMax	= null;

		public UISlider	slider	= null;
		public UILabel		lbSlider		= null;

		/// <summary>
		/// Closed and open local Y of the window; SetShow tweens from the first to the second, and
		/// OnBtnClose tweens back.
		/// </summary>
		private float	initYPos	= -607;
		private float	endYPos		= -124;

		/// <summary>
		/// The backdrop goes from fully transparent to 75% black over duration seconds on open, and
		/// the reverse on close.
		/// </summary>
		private Color	initColor	= new Color( 0.0f, 0.0f, 0.0f, 0.0f );
		private Color	destColor	= new Color( 0.0f, 0.0f, 0.0f, 0.75f );
		private float	duration	= 0.4f;

		private UICardItem[] lCardItem = null;

		public UISprite[]	lSpPrice		= null;
		public UILabel		lbBuyOneCardPrice		= null;
		public UILabel		lbBuyAllCardPrice		= null;

		public UILabel[]	lLbSoldout	= null;
		public UISprite[]	lSpBtnBG	= null;

		public	bool		IsShow { get; set; }
		private UIShopItemData shopItemData	= null;

		public UILabel		lbItemQty	= null;
		public UILabel		lbBuyAllCard	= null;

		int	oneCardPrice	= 0;
		int	allCardPrice	= 0;

		public AnimationClip	cardInAnimClip	= null;
		/// <summary>
		/// Set by the buy handlers before the server request and cleared by SetUI once it starts
		/// the purchase animation.
		/// </summary>
		private bool	mIsBuyOneCard	= false;
		private bool	mIsBuyAllCard	= false;
		/// <summary>
		/// True while SetUI runs, so buy presses are ignored mid-animation and before prices are
		/// recomputed.
		/// </summary>
		private bool	mIsPlaying		= false;

		/// <summary>
		/// True from the start of the close slide until it completes; blocks a repeated close and
		/// any buying.
		/// </summary>
		private bool	mIsCloseAnimate			= false;

		private DG.Tweening.Ease openEase = DG.Tweening.Ease.OutBack;

		private DG.Tweening.Ease closeEase = DG.Tweening.Ease.InBack;

		/// <summary>
		/// Opens fresh: the buy flags are cleared first so SetUI shows the stack without a purchase
		/// animation, then the window snaps to initYPos and eases up to endYPos.
		/// </summary>
		public void SetShow( UIShopItemData _shopItemData )
		{
			IsShow		= true;

			mIsBuyOneCard	= false;
			mIsBuyAllCard	= false;

			Set( _shopItemData );

			spBlack.color = initColor;
			TweenColor.Begin( spBlack.gameObject, duration, destColor );

			Vector3		v3Tmp = goWnd.transform.localPosition;
			v3Tmp.y		= initYPos;
			goWnd.transform.localPosition = v3Tmp;
			goWnd.transform.DOLocalMoveY( endYPos, duration ).SetEase( openEase );
		}

		/// <summary>
		/// Keeps the buy flags, so calling it after a purchase request lets SetUI animate that
		/// purchase; the object is activated first because Unity cannot start a coroutine on an
		/// inactive object.
		/// </summary>
		public void Set( UIShopItemData _shopItemData )
		{
			shopItemData	= _shopItemData;

			// Set Object
			gameObject.SetActive( true );

			// Set Data
			StartCoroutine( SetUI() );
		}

		/// <summary>
		/// Must run once before SetUI, which reads lCardItem. Each card is scaled to 1.03 to match
		/// the dummies, gets the card-in clip registered under its own name for PlayAnim, and has
		/// its collider off so it is display only.
		/// </summary>
		public void Init()
		{
			GameObject	go			= null;
			Transform	tf			= null;
			lCardItem = new UICardItem[cardCount];

			for(int i=0;i<cardCount;i++)
			{
				go = MonoSingleton<ResourceMgr>.Instance.Instantiate( "Prefab/UI/Scene/Lobby/UIItems/UICardItem.prefab", false );
				lCardItem[i] = go.GetComponent<UICardItem>();
				tf = go.transform;
				tf.parent = this.transform;
				tf.localPosition = Vector3.zero;
				tf.localRotation = Quaternion.identity;
				tf.localScale = Vector3.one;
				lCardItem[i].SetScale( 1.03f );
				lCardItem[i].ResetOffset();
				lCardItem[i].anim.AddClip( cardInAnimClip, cardInAnimClip.name );
				lCardItem[i].EnableCollider( false );
				go.layer = shopCardGrid.gameObject.layer;
			}

			// Lifts every widget under card 0 by 50 depth so the front card draws over lower-depth
			// widgets it overlaps.
			UIWidget[] lWidg = lCardItem[0].GetComponentsInChildren<UIWidget>();
			for(int i=0;i<lWidg.Length;i++)
			{
				lWidg[i].depth += 50;
			}
		}

		public IEnumerator SetUI()
		{
			mIsPlaying = true;
			// The shop row is found by matching ShopIndex to the item ID; its ItemIndex gives the
			// material whose card type picks a character or dice card.
			ShopTable.ItemList.Param shopData = MonoSingleton<GameMgr>.Instance.GameTableData.ShopData.ItemLists.Find( x => x.ShopIndex == shopItemData.ID );
			MaterialTable.Base.Param mat = MonoSingleton<GameMgr>.Instance.GameTableData.GetMaterial(shopData.ItemIndex);

			// Cards still for sale; it decides how many dummy backs show, the buy-all count and
			// the quantity label.
			int remainCard = shopItemData.ItemMax - shopItemData.boughtCnt;
			UICardItemData cardInfo = null;
			switch( MonoSingleton<GameMgr>.Instance.GameTableData.GetCardType( mat.Index ) )
			{
			// Character
			case GoodsType.Character:
				CharacterTable.Base.Param charData = MonoSingleton<GameMgr>.Instance.GameTableData.GetCharacterByPiece( mat.Index );
				cardInfo = new UICardItemData( charData, GoodsType.Character, UICardItemData.eState.OnlyShow );
				break;
			// Dice
			case GoodsType.Dice:
				DiceTable.Base.Param diceData = MonoSingleton<GameMgr>.Instance.GameTableData.GetDiceByPiece( mat.Index );
				cardInfo = new UICardItemData( diceData, GoodsType.Dice, UICardItemData.eState.OnlyShow );
				break;
			}

			cardInfo.IsEnableClick = false;
			cardInfo.level = 0;

			slider.transform.localScale = Vector3.one;
			// Both items show the same card and are first pulled out of the grid, so only the
			// objects reparented below take part in Reposition.
			for(int i=0;i<lCardItem.Length;i++)
			{
				lCardItem[i].UpdateData( cardInfo );
				lCardItem[i].gameObject.transform.parent = this.transform;
				lCardItem[i].gameObject.transform.localScale = Vector3.one;
			}
			lCardItem[0].gameObject.SetActive( true );
			Helper.StopInit(lCardItem[0].anim);
			UIWidget lWidg = lCardItem[0].goScale.GetComponent<UIWidget>();
			lWidg.alpha = 1f;
			lCardItem[1].gameObject.SetActive( false );

			for(int i=0;i<lGoDummyCard.Length;i++)
			{
				lGoDummyCard[i].transform.parent = this.transform;
				lGoDummyCard[i].SetActive( false );
				lGoDummyCard[i].transform.localScale = Vector3.one * 1.03f;
				lGoDummyCard[i].GetComponentInChildren<UISprite>().spriteName = "card_background_"+ ((GameData.eGrade)mat.Grade).ToString();
			}
			// Adds dummies from the last index down. Without a buy-all, index i shows only when
			// i+1 < remainCard: remainCard 3 shows dummies 0 and 1, and above 4 all four show. A
			// buy-all shows all four so each can play the clip.
			for(int i=dummyCardCount-1;i>=0;i--)
			{
				if( !mIsBuyAllCard && i + 1 >= remainCard )
				{
					continue;
				}

				lGoDummyCard[i].transform.parent = shopCardGrid.transform;
				lGoDummyCard[i].SetActive( true );

				Helper.StopInit(lGoDummyCard[i].GetComponentInChildren<Animation>());
				lGoDummyCard[i].GetComponentInChildren<UIWidget>().alpha = 1f;
			}
			
			lCardItem[0].transform.parent = shopCardGrid.transform;
			shopCardGrid.Reposition();

			float	cardMoveTime	= 0.25f;
			if( mIsBuyOneCard )
			{
				mIsBuyOneCard	= false;

				// The DOMove targets the card's own position, so it does not move it; it only
				// delays the slider punch until 90% of the card-in clip has played.
				lCardItem[0].transform.position = shopCardGrid.transform.position;
				lCardItem[0].transform.DOMove( lCardItem[0].transform.position, cardInAnimClip.length*0.9f ).OnComplete( ()=>{ slider.transform.DOPunchScale( Vector3.one * 0.1f, 0.1f ); } );
				lCardItem[0].PlayAnim(cardInAnimClip.name);
				lCardItem[0].transform.parent = this.transform;

				// If any card is left, card 1 becomes the new front card: it starts one cell to
				// the left and slides one cell right to x = 0.
				if(remainCard != 0)
				{
					lCardItem[1].gameObject.SetActive( true );
					Helper.StopInit(lCardItem[1].anim);
					lWidg = lCardItem[1].goScale.GetComponent<UIWidget>();
					lWidg.alpha = 1f;

					lCardItem[1].transform.parent = shopCardGrid.transform;
					lCardItem[1].transform.localPosition = new Vector3( (shopCardGrid.cellWidth * -1 * 1.0f), 0.0f, 0.0f );

					lCardItem[1].transform.DOLocalMoveX( lCardItem[1].transform.localPosition.x + shopCardGrid.cellWidth, cardMoveTime );
				}
				
				// Dummy i starts at -(i+2) cells and slides one cell right, e.g. dummy 0 from -2w
				// to -w; absent cards are skipped by the same i+1 rule, and the per-card frame
				// yield staggers the moves.
				for(int i=0; i<dummyCardCount-1;i++)
				{
					if( i + 1 >= remainCard )
					{
						continue;
					}

					lGoDummyCard[i].transform.localPosition = new Vector3( (shopCardGrid.cellWidth * -1 * (i+2)), 0.0f, 0.0f );
					lGoDummyCard[i].transform.DOLocalMoveX( lGoDummyCard[i].transform.localPosition.x + shopCardGrid.cellWidth, cardMoveTime );
					yield return null;
				}
				// With more than five cards left, dummy 3 becomes the first grid child and enters
				// from -6 cells to -4 cells.
				if(remainCard > 5)
				{
					lGoDummyCard[3].SetActive( true );
					lGoDummyCard[3].transform.parent = shopCardGrid.transform;
					lGoDummyCard[3].transform.SetAsFirstSibling();
					lGoDummyCard[3].transform.localPosition = new Vector3(shopCardGrid.cellWidth * -1 * 6, 0.0f, 0.0f);
					lGoDummyCard[3].transform.DOLocalMoveX( (shopCardGrid.cellWidth * -1 * 4), cardMoveTime );
				}
				
				yield return new WaitForSeconds( cardMoveTime );
			}

			if( mIsBuyAllCard )
			{
				mIsBuyAllCard = false;

				// Buy-all plays the card-in clip on the front card and then on each of the four
				// dummies, one frame apart.
				lCardItem[0].transform.position = shopCardGrid.transform.position;
				lCardItem[0].PlayAnim(cardInAnimClip.name);
				lCardItem[0].transform.parent = this.transform;

				for(int i=0; i<dummyCardCount;i++)
				{
					lGoDummyCard[i].GetComponentInChildren<Animation>().Play(cardInAnimClip.name);
					yield return null;
				}

				yield return new WaitForSeconds( cardMoveTime );					
			}

			NGUITools.SetActive( slider.gameObject, true );
			// A positive maxAmount shows collection progress: holding 3 of 10 gives 0.3, a yellow
			// bar and "3 / 10"; a full bar turns green and shows the arrow and max effect.
			if(cardInfo.maxAmount > 0)
			{			
				slider.value = ((float)cardInfo.holdAmount/(float)cardInfo.maxAmount);
				if(slider.value == 1f)
				{
					ActiveArrow(true);

					( slider.foregroundWidget as UISprite ).spriteName = "gauge_glass_bar_green";
				}
				else
				{
					ActiveArrow(false);

					( slider.foregroundWidget as UISprite ).spriteName = "gauge_glass_bar_yellow";
				}
				lbSlider.text = Helper.Bold( string.Format("{0} / {1}", cardInfo.holdAmount, cardInfo.maxAmount ) );
				lbSlider.color = Color.white;
			}
			else
			{
				// Without a maximum, an owned card shows a full red bar with its hold count, or
				// "-" for zero or less; an unowned card hides the gauge.
				bool	bHold	= false;
				switch( cardInfo.type )
				{
				case GoodsType.Character:	bHold	= MonoSingleton<GameMgr>.Instance.MyInfo.ContainCharacter( cardInfo.ID );	break;
				case GoodsType.Dice:		bHold	= MonoSingleton<GameMgr>.Instance.MyInfo.ContainDice( cardInfo.ID );	break;
				}

				if( bHold )
				{
					ActiveArrow(false);

					slider.value = 1f;

					( slider.foregroundWidget as UISprite ).spriteName = "gauge_glass_bar_red";
					if( cardInfo.holdAmount <= 0 )
						lbSlider.text = "-";
					else
						lbSlider.text = Helper.Bold( string.Format("{0}", cardInfo.holdAmount ) );
					lbSlider.color = new Color( 200 / 255f, 200 / 255f, 200 / 255f );
				}
				else
				{
					NGUITools.SetActive( slider.gameObject, false );
				}
			}
			
			// Price types other than Dia and Gold leave the icons unchanged.
			switch( shopItemData.priceType )
			{
			case PriceType.Dia:
				for(int i=0;i<lSpPrice.Length;i++)
				{
					lSpPrice[i].spriteName = "icon_dia";
				}
				break;
			case PriceType.Gold:
				for(int i=0;i<lSpPrice.Length;i++)
				{
					lSpPrice[i].spriteName = "icon_gold";
				}
				break;
			}

			// The n-th card bought costs price × n. With price 10, boughtCnt 2 and ItemMax 5, one
			// card costs 30 and all cost 30 + 40 + 50 = 120.
			oneCardPrice = (int)shopItemData.price * (shopItemData.boughtCnt+1);
			allCardPrice = 0;
			for(int i=shopItemData.boughtCnt;i<shopItemData.ItemMax;i++)
			{
				allCardPrice += (int)shopItemData.price * (i + 1);
			}
			
			lbBuyOneCardPrice.text = oneCardPrice.ToString("n0");
			Helper.ToBold( lbBuyOneCardPrice );
			lbBuyAllCardPrice.text = allCardPrice.ToString("n0");
			Helper.ToBold( lbBuyAllCardPrice );

			// Unaffordable prices turn red with a dark red outline; affordable ones are white.
			if( MonoSingleton<GameMgr>.Instance.MyInfo.IsEnoughPrice( (int)shopItemData.priceType, oneCardPrice, false ) )
			{
				lbBuyOneCardPrice.color = Color.white;
				lbBuyOneCardPrice.effectColor = Helper.GetColor( 20, 82, 114, 255 );
			}
			else
			{
				lbBuyOneCardPrice.color = Helper.GetColor( 255, 88, 88, 255 );
				lbBuyOneCardPrice.effectColor = Helper.GetColor( 94, 20, 20, 255 );
			}
			
			if( MonoSingleton<GameMgr>.Instance.MyInfo.IsEnoughPrice( (int)shopItemData.priceType, allCardPrice, false ) )
			{
				lbBuyAllCardPrice.color = Color.white;
				lbBuyAllCardPrice.effectColor = Helper.GetColor( 20, 82, 114, 255 );
			}
			else
			{
				lbBuyAllCardPrice.color = Helper.GetColor( 255, 88, 88, 255 );
				lbBuyAllCardPrice.effectColor = Helper.GetColor( 94, 20, 20, 255 );
			}
			
			lbBuyAllCard.text = string.Format( NJGLocalization.Get( "ui_shop_buyallcard" ), remainCard );
			Helper.ToBold( lbBuyAllCard );

			// Only a Normal slot not flagged sold out stays buyable. Otherwise the sold-out state
			// shows, and after 0.5 s the window closes itself; mIsPlaying clears only after that,
			// so buying stays blocked.
			if( shopItemData.shopType == ShopType.Normal && shopItemData.bSoldout == false )
			{
				if(lbItemQty != null)
				{
					string strTmp = remainCard.ToString("n0");
					lbItemQty.text = Helper.Bold( strTmp );
				}
				
				SetSoldOut( false );
			}
			else
			{
				
				if(lbItemQty != null)
				{
					lbItemQty.text = string.Empty;
				}

				SetSoldOut( true );

				yield return new WaitForSeconds(0.5f);
				
				OnBtnClose();
			}
			mIsPlaying = false;
		}

		/// <summary>
		/// Switches the buttons between gray with sold-out labels and blue with price icons and
		/// labels. Only the sold-out branch touches the gauge, hiding it; otherwise it stays as
		/// SetUI left it.
		/// </summary>
		private void SetSoldOut( bool bSlodOut )
		{
			if( bSlodOut )
			{
				for(int i=0;i<lSpBtnBG.Length;++i)
					lSpBtnBG[i].spriteName = "button_rounded_gray_normal";

				for(int i=0;i<lLbSoldout.Length;++i)
					NGUITools.SetActive( lLbSoldout[i].gameObject, true );

				for(int i=0;i<lSpPrice.Length;++i)
					NGUITools.SetActive( lSpPrice[i].gameObject, false );
					
				NGUITools.SetActive( lbBuyOneCardPrice.gameObject, false );
				NGUITools.SetActive( lbBuyAllCardPrice.gameObject, false );

				goSoldout.SetActive( true );
				goSoldout.transform.DOPunchScale( Vector3.one * 0.15f, 0.1f );

				slider.gameObject.SetActive( false );
			}
			else
			{
				for(int i=0;i<lSpBtnBG.Length;++i)
					lSpBtnBG[i].spriteName = "button_rounded_blue_normal";

				for(int i=0;i<lLbSoldout.Length;++i)
					NGUITools.SetActive( lLbSoldout[i].gameObject, false );

				for(int i=0;i<lSpPrice.Length;++i)
					NGUITools.SetActive( lSpPrice[i].gameObject, true );
					
				NGUITools.SetActive( lbBuyOneCardPrice.gameObject, true );
				NGUITools.SetActive( lbBuyAllCardPrice.gameObject, true );

				goSoldout.SetActive( false );
			}
		}

		/// <summary>
		/// Ignored while a close is already animating. OnFinishedPopupHide runs only when the
		/// downward slide completes.
		/// </summary>
		public void OnBtnClose()
		{
			if( mIsCloseAnimate )
				return;

			spBlack.color = destColor;
			TweenColor.Begin( spBlack.gameObject, duration, initColor );

			mIsCloseAnimate		= true;
			goWnd.transform.DOLocalMoveY( initYPos, duration ).SetEase(closeEase).OnComplete( ()=>{ mIsCloseAnimate = false; OnFinishedPopupHide(); } );
		}

		/// <summary>
		/// Clears the prices and deactivates the object, which also stops a running SetUI
		/// coroutine.
		/// </summary>
		public void OnFinishedPopupHide()
		{
			IsShow = false;
			mIsCloseAnimate = false;

			oneCardPrice	= 0;
			allCardPrice	= 0;
			
			gameObject.SetActive( false );
		}

		/// <summary>
		/// Ignored while closing, while SetUI runs, with no data, with nothing left, or when
		/// IsEnoughPrice fails for oneCardPrice; the flag is set before the request.
		/// </summary>
		public void OnBuyOneCard()
		{
			if( mIsCloseAnimate )
				return;

			if( mIsPlaying )
				return;

			if( shopItemData == null )
				return;

			int	iRemainCount	= shopItemData.ItemMax - shopItemData.boughtCnt;	// 남은 카드 수.
			if( iRemainCount <= 0 )
				return;

			if( MonoSingleton<GameMgr>.Instance.MyInfo.IsEnoughPrice( (int)shopItemData.priceType, oneCardPrice, true ) == false )
				return;

			mIsBuyOneCard	= true;
			MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqShopItemBuy( (sbyte)shopItemData.slot, shopItemData.ID, 1, (int)shopItemData.priceType, oneCardPrice );
		}

		/// <summary>
		/// Same guards as OnBuyOneCard, but checks allCardPrice and requests every remaining card
		/// in one call.
		/// </summary>
		public void OnBuyAllCard()
		{
			if( mIsCloseAnimate )
				return;

			if( mIsPlaying )
				return;

			if( shopItemData == null )
				return;

			int	iRemainCount	= shopItemData.ItemMax - shopItemData.boughtCnt;	// 남은 카드 수.
			if( iRemainCount <= 0 )
				return;

			if( MonoSingleton<GameMgr>.Instance.MyInfo.IsEnoughPrice( (int)shopItemData.priceType, allCardPrice, true ) == false )
				return;

			mIsBuyAllCard	= true;
			MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqShopItemBuy( (sbyte)shopItemData.slot, shopItemData.ID, iRemainCount, (int)shopItemData.priceType, allCardPrice );
		}

		/// <summary>
		/// Shows or hides the arrow and, when assigned, the max effect together.
		/// </summary>
		public void ActiveArrow(bool bActive)
		{
			NGUITools.SetActive(goArrow.gameObject, bActive);
			if(goFXMax != null)
			{
				goFXMax.SetActive(bActive);
			}
		}
	}
}
