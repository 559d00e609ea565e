/*
 * Shows a ranking dialog that lists users ranked by money, along with the local player's own
 * stats. OnInit refetches the ranking the first time it runs (rankUpdateDate is zero) or once an
 * hour has passed since the last response's createDate. Otherwise it redraws from the cached list.
 * ReqRanking requests pages of 50 one at a time, waiting on a flag that OnRankingUserMoney sets
 * when the subscribed event delivers each response. Every response and the cached path end in
 * InitUI, which fills the reusable grid in rank order and refreshes the player's labels.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace DiceClient
{
	public class UIRankMgr : UIDialog
	{
		public GameObject	goWnd;

		public UILabel		lbMyRank;
		public UILabel		lbMyPoint;
		public UILabel		lbMyName;
		public UILabel		lbMyLevel;
		public UISprite		spHighRank;
		public UILabel		lbGold;
		public UILabel		lbDia;
		public UISprite		spBluevip;

		public UIReuseScrollView scrollView;
		public UIReuseGrid	grid;

		private List<UserInfo.sRankingUserInfo> lRankInfo = new List<UserInfo.sRankingUserInfo>();
		private int			rankUpdateDate = 0;
		/// <summary>
		/// ReqRanking divides this by the page size of 50, so 200 gives four page requests at
		/// offsets 0, 50, 100 and 150.
		/// </summary>
		private int			maxReqRankCount = 200;

		/// <summary>
		/// OnRankingUserMoney sets this and ReqRanking polls it, so each page request waits for its
		/// response before the next one is sent.
		/// </summary>
		private bool		bResRankingUserMoney = false;
		/// <summary>
		/// Copied from the response's bEnd flag; when true, ReqRanking stops requesting further
		/// pages.
		/// </summary>
		private bool		bEndRanking = false;

		private bool		bUpdateRanking = false; // 랭킹 업데이트 유무.
		private int			oldSelectRank = -1;

		override public void OnConnectEvents()
		{
			base.OnConnectEvents();
			// Ranking responses arrive through this event, and it is the only path that sets the
			// flag ReqRanking waits on.
			Events.Subscribe<ResRankingUserMoney>(EventEnum.OnRankingUserMoney, OnRankingUserMoney);
		}

		public void SetShow()
		{
			oldSelectRank = -1;
			OnInit();
			OnShow();
		}

		override public void OnInit()
		{
			base.OnInit ();

			bool bUpdate = false;

			bUpdateRanking = false;

			if( rankUpdateDate == 0 )
			{
				bUpdate = true;

				bUpdateRanking = true;
			}

			if( bUpdate == false )
			{
				// Example: if the last createDate maps to 10:00, a refresh happens once MyInfo.Now
				// reaches 11:00.
				DateTime dtTime = Helper.GetDateTime(rankUpdateDate).AddHours(1.0);
				bUpdateRanking = dtTime <= MonoSingleton<GameMgr>.Instance.MyInfo.Now;
			}

			if( bUpdateRanking == true )
			{
				if( MonoSingleton<AppMgr>.Instance.ConfigData.standAlone == false )
				{
					StartCoroutine(ReqRanking());
				}
			}
			else
			{
				// 갱신하지 않는다! 바로 UI를 초기화 한다.
				OnRankingUserMoney(null);
			}
		}

		IEnumerator ReqRanking()
		{
			MonoSingleton<UIMgr>.Instance.ShowProgess(true);
			// The window stays hidden behind the progress indicator until paging finishes.
			goWnd.SetActive(false);

			// Clearing first means the list holds only this refresh's rows, appended page by page.
			lRankInfo.Clear();
			bResRankingUserMoney = false;
			bEndRanking = false; 

			int count = maxReqRankCount / 50;

			int reqCount = 50;

			for( int i = 0; i < count; i++ )
			{
				MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqRankingUserMoney(reqCount*i);

				while( bResRankingUserMoney == false )
				{
					yield return null;
				}

				// Reset before the next request so the loop waits for that page's own response.
				bResRankingUserMoney = false;

				// 갱신 종료.
				if( bEndRanking == true )
				{
					bEndRanking = false;
					break;
				}
			}

			MonoSingleton<UIMgr>.Instance.ShowProgess(false);
			goWnd.SetActive(true);
		}

		public void OnRankingUserMoney(ResRankingUserMoney resRankingUserMoney)
		{
			// A null argument is the cached path from OnInit: no rows are added and the paging
			// flags are untouched, so only the UI is redrawn.
			if( resRankingUserMoney != null )
			{
				for( int i = 0; i < resRankingUserMoney.RIs.Length; i++ )
				{
					lRankInfo.Add(resRankingUserMoney.RIs[i]);
				}

				bResRankingUserMoney = true;
				bEndRanking = resRankingUserMoney.bEnd;
				// This becomes the basis of the one-hour refresh check in OnInit.
				rankUpdateDate = resRankingUserMoney.createDate;
			}

			// Runs after every page, so the grid is rebuilt each time with the rows gathered so
			// far.
			InitUI();
		}

		private void InitUI()
		{
			// 한번만 초기화 해주면 된다!
			if( grid.m_ScrollViewPrefab == null )
			{
				GameObject goItem = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/UI/Scene/Lobby/UIItems/RankItem.prefab", true);
				grid.m_ScrollViewPrefab = goItem;
				grid.InitData();
			}

			// The grid is rebuilt during a refresh, or when it holds no cells while the cached
			// list is reused.
			if( bUpdateRanking == true || grid.MaxCellData == 0 )
			{
				scrollView.ResetPosition();

				grid.ClearItem();

				// Ascending order puts rank 1 at the top, whatever order the pages arrived in.
				lRankInfo.Sort((x, y) => (x.rank.CompareTo(y.rank)));

				for( int i = 0; i < lRankInfo.Count; i++ )
				{
					UIRankItemData data = new UIRankItemData(lRankInfo[i], OnSelectRankItem);
					grid.AddItem(data);
				}

				grid.UpdateAllCellData();
			}

			lbGold.text = MonoSingleton<GameMgr>.Instance.MyInfo.Gold.ToString("n0");
			Helper.ToBold(lbGold);

			lbDia.text = MonoSingleton<GameMgr>.Instance.MyInfo.Dia.ToString("n0");
			Helper.ToBold(lbDia);

			lbMyName.text = MonoSingleton<GameMgr>.Instance.MyInfo.Name;
			Helper.ToBold(lbMyName);

			lbMyPoint.text = MonoSingleton<GameMgr>.Instance.MyInfo.Money.ToString("n0");
			Helper.ToBold(lbMyPoint);

			lbMyLevel.text = MonoSingleton<GameMgr>.Instance.MyInfo.Level.ToString();
			Helper.ToBold(lbMyLevel);

			UserInfo userInfo	= MonoSingleton<GameMgr>.Instance.MyInfo;

			spBluevip.spriteName	= Helper.GetBlueVipSprite(userInfo.BlueVip);
			// A zero width hides the VIP badge without deactivating its object.
			if( Helper.IsBlueVipValide(userInfo.BlueVip) )
				spBluevip.MakePixelPerfect();
			else
				spBluevip.width = 0;

			SetUIMyInfo();
		}

		private void SetUIMyInfo()
		{
			// This is null when the player's UID is not among the fetched rows, which leads to the
			// out-of-ranking text.
			UserInfo.sRankingUserInfo data = lRankInfo.Find(x => x.uID == MonoSingleton<GameMgr>.Instance.MyInfo.UID);

			// Default color, overridden below only for ranks 1 to 3.
			lbMyRank.color = Helper.GetColor(188, 172, 142, 255);

			if( data == null )
			{
				NGUITools.SetActive(spHighRank.gameObject, false);
				lbMyRank.text = NJGLocalization.Get("ui_rank_outofranking");
			}
			else if( data.rank == 1 || data.rank == 2 || data.rank == 3 )
			{
				switch( data.rank )
				{
					case 1:
						lbMyRank.color = Helper.GetColor(255, 186, 4, 255);
						break;
					case 2:
						lbMyRank.color = Helper.GetColor(210, 204, 180, 255);
						break;
					case 3:
						lbMyRank.color = Helper.GetColor(234, 100, 4, 255);
						break;
				}

				NGUITools.SetActive(spHighRank.gameObject, true);
				lbMyRank.text = data.rank.ToString();
			}
			else
			{
				NGUITools.SetActive(spHighRank.gameObject, false);
				lbMyRank.text = data.rank.ToString();
			}

			Helper.ToBold(lbMyRank);
		}

		// 버튼을 클릭!
		public void OnSelectRankItem(UIRankItemData data)
		{
			oldSelectRank = data.rank;
			MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserInfoOther(data.uID);
		}

		// 랭킹 버튼 꾹 누르고 있을때 스크롤을 위로 올림.
		public void OnPressedScrollUp()
		{
			// Scaling by frame time keeps the scroll speed per second steady while the button is
			// held.
			scrollView.Scroll(Time.deltaTime*5.0f);
		}

		// 랭킹 버튼 꾹 누르고 있을때 스크롤을 밑으로 내림
		public void OnPressedScrollDown()
		{
			scrollView.Scroll(-Time.deltaTime*5.0f);
		}

		public override void OnFinishedPopupHide()
		{
			base.OnFinishedPopupHide();

			// Emptying the grid means the next InitUI rebuilds it from the cached list even
			// without a refresh.
			grid.ClearItem();

			// 부모에게 돌아간다.
			MonoSingleton<UIMgr>.Instance.PopUI();
		}
	}
}
