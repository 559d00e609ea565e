using UnityEngine;
using System.Collections.Generic;

namespace DiceClient
{
	public class UILevelAttainment : UIDialog
	{
		// 레벨 아이템 영억 오브젝트
		public UIScrollView scrollView;

		// 레벨 아이템 피벗 오브젝트
		public GameObject levelItemPivot;

		// 레벨 보상 아이템 영역 오브젝트
		public UIGrid rewardItemGrid;

		// 레벨 달성 상태 표시하는 바의 스프라이트 아틀라스
		public UISprite spBar;

		// 사용자 레벨
		public UILabel lbUserLevel;

		// 사용자 레벨 달성도 슬라이더
		public UISlider sliderExp;
		public UILabel lbSliderExp;

		// 각 레벨 아이템 객체
		UILevelItem[] lLevelItem;

		// 보상될 카드 아이템 객체
		UICardItem[] lLevelRewardCardItem;

		// 각 레벨 달성도 표시 바의 객체
		UISprite[] lSpBar;

		public void SetShow( )
		{
			OnInit( );
			OnShow( );
		}

		public override void OnInit( )
		{
			base.OnInit();

			#region 보상될 카드 아이템 객체 생성.

			// Three reward cards are enough for the gold, dia and mana rewards a level can show;
			// they are created once and reused on every selection.
			if( lLevelRewardCardItem == null )
			{
				lLevelRewardCardItem = new UICardItem[3];

				for( int i = 0; i < lLevelRewardCardItem.Length; i++ )
				{
					GameObject obj = MonoSingleton<ResourceMgr>.Instance.Instantiate( "Prefab/UI/Scene/Lobby/UIItems/UICardItem.prefab", false );
					lLevelRewardCardItem[i] = obj.GetComponent<UICardItem>();

					Transform trans = obj.transform;
					trans.parent = rewardItemGrid.transform;
					trans.localPosition = Vector3.zero;
					trans.localRotation = Quaternion.identity;
					trans.localScale = Vector3.one;
					obj.layer = rewardItemGrid.gameObject.layer;

					lLevelRewardCardItem[i].SetScale( 1.0f );
					lLevelRewardCardItem[i].SetOffset( Vector3.zero );

				}
			}

			#endregion

			#region 각 레벨 아이템 객체 생성.

			List< EXPTable.Level.Param > lLevel = MonoSingleton<GameMgr>.Instance.GameTableData.ExpData.Levels ;

			// Level items are created once, with one per table row; a table that grows after the
			// first OnInit is not picked up.
			if( lLevelItem == null )
			{
				lLevelItem = new UILevelItem[lLevel.Count];

				for( int i = 0; i < lLevelItem.Length; i++ )
				{
					GameObject itemObj = MonoSingleton<ResourceMgr>.Instance.Instantiate( "Prefab/UI/Scene/Lobby/UIItems/UILevelItem.prefab", false );
					lLevelItem[i] = itemObj.GetComponent<UILevelItem>();

					//리스너 연결.
					UIButton btn = lLevelItem[i].GetComponent<UIButton>();

					var ev = new EventDelegate( this, "OnBtnLevelItem" );
					// Each button passes its own level item into OnBtnLevelItem through the
					// delegate parameter.
					ev.parameters[0] = NGUITools.MakeParameter( lLevelItem[i], typeof( UILevelItem ) );
					EventDelegate.Add( btn.onClick, ev );

					Transform trans = itemObj.transform;
					trans.parent = levelItemPivot.transform;
					trans.localPosition = Vector3.zero;
					trans.localRotation = Quaternion.identity;
					trans.localScale = Vector3.one;
					itemObj.layer = levelItemPivot.gameObject.layer;
				}
			}

			int playerLevel = MonoSingleton<GameMgr>.Instance.MyInfo.Level;
			int xSpace = 178;
			int ySpace = -65;

			for( int i = 0; i < lLevel.Count; i++ )
			{
				lLevelItem[i].Set( playerLevel, lLevel[i].Level );
				// Zig-zag layout: x advances 178 per level and odd indices drop 65, e.g. index 3
				// sits at (534, -65).
				lLevelItem[i].transform.localPosition = new Vector3( xSpace * i, ySpace * ( i % 2 ), 0 );
			}
			#endregion

			#region 각 레벨 달성도를 표시할 바 객체 생성.

			if( lSpBar == null )
			{
				// One bar fewer than levels, each joining a level to the next; this needs the
				// positions set in the loop above.
				lSpBar = new UISprite[lLevel.Count - 1];

				for( int i = 0; i < lLevel.Count - 1; i++ )
				{
					GameObject spBarObj = GameObject.Instantiate( spBar.gameObject );
					Transform trans = spBarObj.transform;
					trans.parent = levelItemPivot.transform;
					trans.localPosition = Vector3.zero;
					trans.localRotation = Quaternion.identity;
					trans.localScale = Vector3.one;

					lSpBar[i] = spBarObj.GetComponent<UISprite>();
					lSpBar[i].transform.localPosition = ( lLevelItem[i].transform.localPosition + lLevelItem[i+1].transform.localPosition ) / 2;
					float _scale = Vector3.Distance( lLevelItem[i].transform.localPosition, lLevelItem[i+1].transform.localPosition );
					// Bar length equals the gap between the two items: sqrt(178² + 65²), which is
					// about 189 and truncates to 189.
					lSpBar[i].SetDimensions( (int) _scale, lSpBar[i].height );

					// The bar tilts down toward a lower neighbour and up toward a higher one,
					// matching the alternating rows.
					if( lLevelItem[i].transform.localPosition.y > lLevelItem[i+1].transform.localPosition.y )
					{
						lSpBar[i].transform.localRotation = Quaternion.Euler( new Vector3( 0, 0, -25 ) );
					}
					else
					{
						lSpBar[i].transform.localRotation = Quaternion.Euler( new Vector3( 0, 0, 25 ) );
					}
				}

				// The template bar is hidden only after the copies are made, because Instantiate
				// copies its active state.
				spBar.gameObject.SetActive( false );
			}
			#endregion

			UpdateInfo( );

            // 레벨 아이템들이 모두 생성된 후 스크롤뷰 상 현재 레벨의 포지션을 잡아준다.
            Vector3 itemPos = lLevelItem[( playerLevel + 1 ) - 1].transform.localPosition;
            // 스프링 패널을 이용해서 포지션 대입
            itemPos.x = itemPos.x + levelItemPivot.transform.localPosition.x;
            // Negated so the panel scrolls by the item's offset and brings the current level into
            // view.
            itemPos.x *= -1f;
            itemPos.y = itemPos.z = 0;
			SpringPanel.Begin( scrollView.gameObject, itemPos, 8f, false );

			// 현재 레벨 아이템 처리.
			OnBtnLevelItem( lLevelItem[( playerLevel + 1 ) - 1] );
		}

		/// <summary>
		/// 사용자 레벨, 달성도 정보 갱신한다.
		/// </summary>
		void UpdateInfo()
		{
			UserInfo userInfo = GameMgr.Instance.MyInfo;
			// 레벨
			lbUserLevel.text = string.Format( "{0}", userInfo.Level );

            // 경험치 슬라이더 게이지 세팅.
            EXPTable.Level.Param exMax;
            EXPTable.Level.Param exMin;

            // A missing next level means the player is at the top level, and the bar is shown
            // full.
            exMax = MonoSingleton<GameMgr>.Instance.GameTableData.ExpData.FindLevel( userInfo.Level + 1 );
            exMin = MonoSingleton<GameMgr>.Instance.GameTableData.ExpData.FindLevel( userInfo.Level );

            // 만렙.
            if( exMax == null )
	        {
                int nCurExp = userInfo.Exp;
                sliderExp.value = 1.0f;
                lbSliderExp.GetComponent<NumberRollEffect>().InitValue( nCurExp );
	        }
	        else
	        {
                ulong upExp = 0;
                int nCurExp = userInfo.Exp;
                int tmpExp = 0;
                // 레벨이 1 이상 일 때, 
                if( exMin != null )
	            {
		             // 레벨 상승에 필요한 경험치는 (레벨 상승에 필요한 경험치 - 이전 레벨 상승에 필요한 경험치)
                    upExp = ( ulong )exMax.EXP - ( ulong )exMin.EXP;
                    // 현재 가지고 있는 레벨 상승에 필요한 경험치는 현재의 경험치 - 이전 레벨까지 상승에 필요한 경험치
                    tmpExp = ( int )Mathf.Clamp( userInfo.Exp - exMin.EXP, 0, upExp );
	            }
	            else // 레벨이 1일 때
	            {
		            // 레벨 상승에 필요한 경험치는 현재의 경험치
                    tmpExp = userInfo.Exp;
                    upExp = ( ulong )exMax.EXP;
	            }

                // Without a previous-level row, upExp can be 0 if the table's EXP is 0, which
                // gives NaN or infinity.
                sliderExp.value = ( float )(tmpExp / (float)upExp);

                //레벨업에 필요한 경험치 - 보유중인 경험치
                lbSliderExp.GetComponent<NumberRollEffect>().AddString = "/" + upExp;
                lbSliderExp.GetComponent<NumberRollEffect>().InitValue( tmpExp );
	        }
		} // function end void UpdateInfo()

		/// <summary>
		/// 레벨 아이템 클릭 시 처리
		/// </summary>
		/// <param name="levelItem">Level item.</param>
		public void OnBtnLevelItem( UILevelItem levelItem )
		{
			#region 레벨 아이템에 따라 보상될 카드 아이템 업데이트.

			// 아이템 개수
			int nItemCount = 0;
			// 수령 가능 상태
			bool isPossibleHave = false;

			// 보여지는 영역에 배치되어 있던 객체들 부모를 자신으로 설정하고 비활성화 
			for ( int i = 0; i < lLevelRewardCardItem.Length; i++ )
			{
				// Every card is taken out of the grid and hidden first, so Reposition lays out
				// only the cards this level uses.
				lLevelRewardCardItem[i].transform.parent = this.transform;
				lLevelRewardCardItem[i].gameObject.SetActive(false);
			}

			// 레벨 아이템의 레벨이 현재 레벨보다 작거나 같다면 받을 수 있음.
			if( levelItem.itemLevel <= GameMgr.Instance.MyInfo.Level )
				isPossibleHave = true;

			// 선택된 레벨 아이템의 테두리 이미지 처리.
			for( int i = 0; i < lLevelItem.Length; i++ )
			{
				lLevelItem[i].Select( false );
			}
			levelItem.Select( true );	

			// 선택된 레벨 아이템의 전 레벨 테이블 값과 선택된 레벨 아이템 값을 가져온다.
			EXPTable.Level.Param exMKin = MonoSingleton<GameMgr>.Instance.GameTableData.ExpData.FindLevel( levelItem.itemLevel - 1 );
			// The exMKin lookup above is not used; only this level's row drives the rewards, and a
			// missing row throws below.
			EXPTable.Level.Param exMax = MonoSingleton<GameMgr>.Instance.GameTableData.ExpData.FindLevel( levelItem.itemLevel );
			
			// 레벨의 RewardGold가 0보다 크다면
			if( exMax.RewardGold > 0 )
			{
				// 카드 아이템 데이터 생성.
				UICardItemData itemData = new UICardItemData( -1, GoodsType.Gold, UICardItemData.eState.Holding , null );
				// 클릭 비활성화.
				itemData.IsEnableClick = false;
				// 보유 개수 및 잠금, 획득 상태 텍스트 표기를 위해 카드 아이템의 데이터 업데이트
				lLevelRewardCardItem[nItemCount].UpdateData( itemData );
				// 레벨 아이템 영역 그리드의 자식으로 다시 가져온다.
				lLevelRewardCardItem[nItemCount].transform.parent = rewardItemGrid.transform;
				// 일반적인 처리
				lLevelRewardCardItem[nItemCount].gameObject.SetActive( true );
				// 보상될 갯수 텍스트 처리.
				lLevelRewardCardItem[nItemCount].SetCount( "+" + exMax.RewardGold.ToString( "n0" ) );
				// 받을 수 있는 상태라면 받은 처리 이미지, 텍스트를 띄운다.
				lLevelRewardCardItem[nItemCount].SetCheck( isPossibleHave );
				// 받을 수 없는 상태라면 잠긴 처리 이미지, 텍스트를 띄운다.
				lLevelRewardCardItem[nItemCount].PlayAnim( "ButtonFalse" );

				// 보상 아이템 개수 증가.
				++nItemCount;
			}

			// 레벨의 RewardDia가 0보다 크다면
			if( exMax.RewardDia > 0 )
			{
				// 카드 아이템 데이터 생성.
				UICardItemData itemData = new UICardItemData( -1, GoodsType.Free_Dia, UICardItemData.eState.Holding , null );
				// 클릭 비활성화.
				itemData.IsEnableClick = false;
				// 보유 개수 및 잠금, 획득 상태 텍스트 표기를 위해 카드 아이템의 데이터 업데이트
				lLevelRewardCardItem[nItemCount].UpdateData( itemData );
				// 레벨 아이템 영역 그리드의 자식으로 다시 가져온다.
				lLevelRewardCardItem[nItemCount].transform.parent = rewardItemGrid.transform;
				// 일반적인 처리
				lLevelRewardCardItem[nItemCount].gameObject.SetActive( true );
				// 보상될 갯수 텍스트 처리.
				lLevelRewardCardItem[nItemCount].SetCount( "+" + exMax.RewardDia.ToString( "n0" ) );
				// 받을 수 있는 상태라면 받은 처리 이미지, 텍스트를 띄운다.
				lLevelRewardCardItem[nItemCount].SetCheck( isPossibleHave );
				// 받을 수 없는 상태라면 잠긴 처리 이미지, 텍스트를 띄운다.
				lLevelRewardCardItem[nItemCount].PlayAnim( "ButtonFalse" );

				// 보상 아이템 개수 증가.
				++nItemCount;
			}

			// 마나는 항상 주어지기 때문에 조건이 필요없다.

			// 카드 아이템 데이터 생성.
			UICardItemData itemData2 = new UICardItemData( -1, GoodsType.Mana, UICardItemData.eState.Holding , null );
			// Mana shows the new maximum without a "+", because it is a cap and not an amount
			// added.
			itemData2.name = NJGLocalization.Get( "ui_lobbyuserinfo_maxmana" );
			// 클릭 비활성화.
			itemData2.IsEnableClick = false;
			// 보유 개수 및 잠금, 획득 상태 텍스트 표기를 위해 카드 아이템의 데이터 업데이트
			lLevelRewardCardItem[nItemCount].UpdateData( itemData2 );
			// 레벨 아이템 영역 그리드의 자식으로 다시 가져온다.
			lLevelRewardCardItem[nItemCount].transform.parent = rewardItemGrid.transform;
			// 일반적인 처리
			lLevelRewardCardItem[nItemCount].gameObject.SetActive( true );
			// 보상될 갯수 텍스트 처리.목록이름 추가 
			lLevelRewardCardItem[nItemCount].SetCount( exMax.MaxMana.ToString() );
			// 받을 수 있는 상태라면 받은 처리 이미지, 텍스트를 띄운다.
			lLevelRewardCardItem[nItemCount].SetCheck( isPossibleHave );
			// 받을 수 없는 상태라면 잠긴 처리 이미지, 텍스트를 띄운다.
			lLevelRewardCardItem[nItemCount].PlayAnim( "ButtonFalse" );

			// 보상 아이템 개수 증가.
			++nItemCount;

			// 보상 아이템 개수 증가 후 필요한 보상을 레벨 보상 아이템 영역 그리드를 재계산 한다.
			rewardItemGrid.Reposition();
			#endregion
		} // function end void OnBtnLevelItem( UILevelItem levelItem )

		public override void OnFinishedPopupHide( )
		{
			base.OnFinishedPopupHide( );

			MonoSingleton<UIMgr>.Instance.PopUI( );
		}
	}
}
