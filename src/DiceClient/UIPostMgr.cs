/*
 * Shows the player's mailbox as a reusable scrolling list and sends the server requests that read
 * letters and take their attached items, one letter at a time or all at once. OnInit rebuilds the
 * list from a sorted copy of the mail held in GameMgr, and clicks, server replies and the
 * claim-all coroutine all lead back to it or to the single-letter detail panel. While a claim-all
 * run is active, mIsGetAll sends the read and take replies to two response flags and to the
 * gathered-item list instead. The coroutine polls those flags, so it sends its bundles strictly
 * one after another.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiceClient
{
	public class UIPostMgr : UIDialog
	{
		public UIReuseScrollView scrollView;
		public UIReuseGrid grid;
		public UILabel lbEmptyPost;
		public UIButton btnGetAll;
		public UILabel lbGold;
		public UILabel lbDia;
		public UIPanel panelSelectPost;
		public UIPostItem selectedPost;

		/// <summary>
		/// Item totals gathered from every take reply during a claim-all run, with one entry per
		/// item ID; the list is emptied when a run starts.
		/// </summary>
		List<UserInfo.sInvenInfo> lGetAllItem = new List<UserInfo.sInvenInfo>();

		/// <summary>
		/// True from the click on the claim-all button until the coroutine finishes, or until the
		/// dialog is hidden; the two flags below are set by the reply handlers and cleared by the
		/// coroutine after each bundle.
		/// </summary>
		bool mIsGetAll = false;
		bool mIsResMailRead = false;
		bool mIsResMailTake = false;

		// Use this for initialization
		void Start ()
		{
			Events.Subscribe(EventEnum.OnMailList, OnUpdateMailTable);
			Events.Subscribe<long[]>(EventEnum.OnMailRead, OnMailRead);
			Events.Subscribe<long[], UserInfo.sInvenInfo[]>(EventEnum.OnMailItemTake, OnMailItemTake);
			Events.Subscribe(EventEnum.OnMailDelete, OnMailDelete);
			Events.Subscribe<sMailInfo>(EventEnum.OnClickMailItem, OnClickMailItem);
		}
    	
		public void SetShow()
		{
			OnInit();
			OnShow();
		}

		public override void OnInit()
		{
			base.OnInit();

			// The item prefab is created and the grid initialised only on the first OnInit; later
			// calls reuse both and only refill the data.
			if (grid.m_ScrollViewPrefab == null)
			{
				GameObject _prefab = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/UI/Scene/Lobby/UIItems/UIPostItem.prefab", true);
				grid.m_ScrollViewPrefab = _prefab;
				grid.InitData(null);
			}

			scrollView.ResetPosition();
			grid.ClearItem(false);
			// Sorting a copy leaves MyInfo.listMailInfo in its own order; the display order comes
			// from sMailInfo.CompareTo.
			List<sMailInfo> temp = new List<sMailInfo>(MonoSingleton<GameMgr>.Instance.MyInfo.listMailInfo);
			temp.Sort((x, y) =>
			{
				return x.CompareTo(y);
			});
			for (int i = 0; i < temp.Count; ++i)
			{
				UIPostItemData data = new UIPostItemData(temp[i], null);
				grid.AddItem(data, false);
			}
			grid.UpdateAllCellData();

			// With no mail, the empty label replaces the claim-all button, so a run cannot start
			// on an empty list.
			if (MonoSingleton<GameMgr>.Instance.MyInfo.listMailInfo.Count == 0)
			{
				lbEmptyPost.gameObject.SetActive(true);
				btnGetAll.gameObject.SetActive(false);
			}
			else
			{
				lbEmptyPost.gameObject.SetActive(false);
				btnGetAll.gameObject.SetActive(true);
			}

			scrollView.gameObject.SetActive(true);
			panelSelectPost.gameObject.SetActive(false);
		}

		public override void SetImmedUserInfo()
		{
		}

		public override void OnBtnClose()
		{
			base.OnBtnClose();
		}

		public override void OnFinishedPopupHide()
		{
			base.OnFinishedPopupHide();
			// A claim-all run stops with the hidden dialog, so the next opening can start one.
			mIsGetAll = false;
			MonoSingleton<UIMgr>.Instance.PopUI();
		}

		#region PacketEvent

		void OnUpdateMailTable()
		{
			grid.UpdateAllCellData();
		}

		void OnMailRead(long[] idx)
		{
			UIPostItemData removed = null;
			for(int i=0; i<idx.Length; ++i)
			{
				// Stops at the first id in the reply that matches a letter in the grid, and keeps
				// that letter for the detail panel.
				removed = grid.DataList.Find(x => ((UIPostItemData)x).mMailInfo.idx == idx[i]) as UIPostItemData;
				if (removed != null)
					break;
			}

			// During claim-all, the reply only releases the coroutine's wait, and no detail panel
			// opens.
			if(mIsGetAll)
			{
				mIsResMailRead = true;
				return;
			}

			if (removed == null)
				return;
			
			ShowSelectedPost(((UIPostItemData)removed).mMailInfo);
		}

		void OnMailItemTake(long[] idx, UserInfo.sInvenInfo[] Sls)
		{
			if(mIsGetAll)
			{
				mIsResMailTake = true;

				// Merges by ID, so two replies that each give ID 7 with cnt 3 leave one entry with
				// cnt 6.
				for (int i = 0; i < Sls.Length; ++i)
				{
					UserInfo.sInvenInfo findInven = lGetAllItem.Find(x => x.ID == Sls[i].ID);
					if(findInven != null)
					{
						findInven.cnt += Sls[i].cnt;
					}
					else
					{
						lGetAllItem.Add(new UserInfo.sInvenInfo(Sls[i].ID, Sls[i].cnt));
					}
				}

				return;
			}

			// A single take closes the detail panel, which also rebuilds the list, and then shows
			// the received items.
			HideSelectedPost();
			MonoSingleton<LobbyScene>.Instance.OnTimeBoxOpen(-1, Sls);
        }

        void OnMailDelete()
        {
            HideSelectedPost();
        }

        void OnClickMailItem(sMailInfo mail)
        {
            // When bit 0 of state is clear, a read request is sent first, and the panel opens from
            // OnMailRead once the reply arrives; otherwise it opens at once.
            if ((mail.state & 1) == 0)
            {
                // Only the first of the ten slots is filled and the rest stay zero, the same size
                // and padding that IEGetAllPost uses for its bundles.
                long[] aIdx = new long[10];
                aIdx[0] = mail.idx;

                MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqMailRead(aIdx);
			}
			else
			{
				ShowSelectedPost(mail);
			}
		}
		#endregion

		public void ShowSelectedPost(sMailInfo mail)
		{
			scrollView.gameObject.SetActive(false);
			btnGetAll.gameObject.SetActive(false);
			panelSelectPost.gameObject.SetActive(true);

			UIPostItemData selectData = new UIPostItemData(mail, null);
			selectData.bSelect = true;
			selectedPost.UpdateData(selectData);
		}

		public void HideSelectedPost()
		{
			scrollView.gameObject.SetActive(true);
			btnGetAll.gameObject.SetActive(true);
			panelSelectPost.gameObject.SetActive(false);

			// Rebuilding also reapplies the empty-list rule, so the claim-all button is hidden
			// again if no mail remains.
			OnInit();
		}

		#region OnButtonClicked
        public void OnBtnGetAll()
        {
			if (mIsGetAll)
				return;

			mIsGetAll = true;
			lGetAllItem.Clear();
			StartCoroutine(IEGetAllPost());
        }

		IEnumerator IEGetAllPost()
		{
			// Both lists are taken from the grid before any request is sent, and a letter can
			// appear in both.
			List<IReuseCellData> lReadablePost = grid.DataList.FindAll(x => ((UIPostItemData)x).mMailInfo.IsReadable() == true);
			List<IReuseCellData> lTakablePost = grid.DataList.FindAll(x => ((UIPostItemData)x).mMailInfo.isTakableItem() == true);

			// Bundles hold ten ids each. For example, 23 readable letters give three bundles of
			// 10, 10, and 3 ids plus 7 zeros; 20 letters also give three, the last all zeros; none
			// gives one all-zero bundle.
			int readableBundleCnt = (lReadablePost.Count / 10) + 1;

			List<List<long>> llReadablePost = new List<List<long>>();
			for (int i = 0; i < readableBundleCnt; ++i)
				llReadablePost.Add(new List<long>());

			int postIdx = 0;
			for (int i = 0; i < readableBundleCnt; ++i)
			{
				for (int j = 0; j < 10; ++j)
				{
					if (postIdx < lReadablePost.Count)
						llReadablePost[i].Add(((UIPostItemData)lReadablePost[postIdx++]).mMailInfo.idx);
					else
						llReadablePost[i].Add(0);
				}
			}

			for (int i = 0; i < readableBundleCnt; ++i)
			{
				// Each bundle waits, yielding a frame at a time, until OnMailRead sets the flag,
				// so only one read request is ever outstanding.
				MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqMailRead(llReadablePost[i].ToArray());
				while (!mIsResMailRead)
					yield return null;

				mIsResMailRead = false;
			}

			int takableBundleCnt = (lTakablePost.Count / 10) + 1;

			List<List<long>> llTakablePost = new List<List<long>>();
			for (int i = 0; i < takableBundleCnt; ++i)
				llTakablePost.Add(new List<long>());

			postIdx = 0;
			for (int i = 0; i < takableBundleCnt; ++i)
			{
				for (int j = 0; j < 10; ++j)
				{
					if (postIdx < lTakablePost.Count)
						llTakablePost[i].Add(((UIPostItemData)lTakablePost[postIdx++]).mMailInfo.idx);
					else
						llTakablePost[i].Add(0);
				}
			}

			for (int i = 0; i < takableBundleCnt; ++i)
			{
				// Takes begin only after every read bundle has been answered, and wait on
				// OnMailItemTake in the same way.
				MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqMailItemTake(llTakablePost[i].ToArray());
				while(!mIsResMailTake)
					yield return null;

				mIsResMailTake = false;
			}

			// Cleared before OnInit so that later single-letter replies take their normal path
			// again.
			mIsGetAll = false;

			OnInit();

			// The reward screen opens once with the merged totals, and only if any item was taken.
			if (lGetAllItem.Count > 0)
			{
				MonoSingleton<LobbyScene>.Instance.OnTimeBoxOpen(-1, lGetAllItem.ToArray());
			}
		}
        #endregion
    }
}
