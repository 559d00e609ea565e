/*
 * Shows the daily login event panel. Awake finds the UILobbyEvent on the parent, and Init builds
 * the view and writes the accrued login count and the current month into two localized labels.
 * Disabling the object clears the selected item.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace DiceClient
{
	public class UIDailyLoginEvent : MonoBehaviour
	{
		public UIScrollView scrView;
		public UITable table;
		public UILabel lbEventTitle;
		public UILabel lbDailyCount;

		UILobbyEvent uiLobbyEvent;

		UIDailyLoginEventItem curSelectedItem;

		bool bCreate = false;

		List<GameObject> items = new List<GameObject>();

		public void Awake()
		{
			// Needs a parent transform; if the parent has no UILobbyEvent, the field stays null.
			uiLobbyEvent = transform.parent.GetComponent<UILobbyEvent>();
		}

		public void Init()
		{
			CreateDailyView();
			UpdateInfo();
		}

		void OnDisable()
		{
			// Disabling the panel drops the selection, so the next opening starts with none
			// selected.
			Relese();
		}

		public void Relese()
		{
			curSelectedItem = null;
		}


		void CreateDailyView()
		{

		}

		public void OnBtnDailyItem(UIDailyLoginEventItem item)
		{ 
		}

		void ValidDailyCheck(object obj)
		{
		}

		void UpdatedUserInfo()
		{

		}

		void UpdateInfo()
		{
			UserInfo myInfo = MonoSingleton<GameMgr>.Instance.MyInfo;
			lbDailyCount.text = string.Format(NJGLocalization.Get("ui_dailyloginevent_accruedailycount"), myInfo.DailyCount);
			// The month comes from the device's local clock through DateTime.Now, e.g. 3 for
			// March.
			lbEventTitle.text = string.Format(NJGLocalization.Get("ui_dailyloginevent_monthlogin"), DateTime.Now.Month);
		}

		public void OnBtnNext()
		{
			
		}

		public void OnBtnPrev()
		{
			
		}
	}
}
