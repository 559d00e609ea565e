/*
 * A dialog that lists the gold-mode channels and refreshes once a second whether each one is open.
 * SetShow runs OnInit, which starts the UpdateTime coroutine, and then OnShow. The coroutine
 * rebuilds every channel entry at once, waits for the next whole second of the local clock, then
 * repeats each second until OnBtnClose stops it. InitUI compares time of day only. It places the
 * current, open and close times on one fixed date, converts them from UTC to local time, and moves
 * any that crossed midnight back onto that date. A close time earlier than the open time is
 * treated as a window that spans midnight.
 */
using System;
using System.Collections;
using UnityEngine;

namespace DiceClient
{
	public class UISelectGoldChannel : UIDialog
	{
		public UIGoldChannel[] uiGoldChannels;

		public override void OnConnectEvents()
		{
			base.OnConnectEvents();
		}

		public void SetShow()
		{
			OnInit();
			OnShow();
		}

		public override void OnInit()
		{
			base.OnInit();
			StartCoroutine("UpdateTime");
		}

		void InitUI()
		{
			// A fixed reference date, so that only hour, minute and second take part in the
			// comparisons.
			int year = 1970;
			int month = 1;
			int day = 2;

			TimeSpan dayTimeSpan = new TimeSpan(1, 0, 0, 0);

			var goldData = MonoSingleton<GameMgr>.Instance.GameTableData.ChannelData.GoldModes;
			for (int i = 0; i < goldData.Count; i++)
			{
				ChannelTable.GoldMode.Param goldParam = goldData[i];

				if (goldParam == null)
				{
					continue;
				}

				bool bJoinTime = false;
				bool bEnoughtGold = false;

				DateTime _nowTime = DateTime.SpecifyKind(new DateTime(year, month, day,
					MonoSingleton<GameMgr>.Instance.MyInfo.Now.Hour, MonoSingleton<GameMgr>.Instance.MyInfo.Now.Minute,
					MonoSingleton<GameMgr>.Instance.MyInfo.Now.Second), DateTimeKind.Utc);
				DateTime nowTime = _nowTime.ToLocalTime();

				// Open and close times are read by the same index as GoldModes and are encoded as
				// HHMM in UTC, so 1330 means 13:30. Both arrays, like uiGoldChannels, need at
				// least goldData.Count entries.
				short startTime = MonoSingleton<GameMgr>.Instance.MyInfo.resGoldBattleTimes.openTime[i];
				short endTime = MonoSingleton<GameMgr>.Instance.MyInfo.resGoldBattleTimes.closeTime[i];

				DateTime _openTime = DateTime.SpecifyKind(
					new DateTime(year, month, day, startTime / 100, startTime % 100, 0), DateTimeKind.Utc);
				DateTime openTime = _openTime.ToLocalTime();

				DateTime _closeTime = DateTime.SpecifyKind(
					new DateTime(year, month, day, endTime / 100, endTime % 100, 0), DateTimeKind.Utc);
				DateTime closeTime = _closeTime.ToLocalTime();

				// Converting to local time can push a value onto the day before or after. Folding
				// it back onto day 2 keeps only the time of day.
				if (nowTime.Day < day)
					nowTime = nowTime.AddDays(1);
				else if (nowTime.Day > day)
					nowTime = nowTime.Subtract(dayTimeSpan);

				if (openTime.Day < day)
					openTime = openTime.AddDays(1);
				else if (openTime.Day > day)
					openTime = openTime.Subtract(dayTimeSpan);

				if (closeTime.Day < day)
					closeTime = closeTime.AddDays(1);
				else if (closeTime.Day > day)
					closeTime = closeTime.Subtract(dayTimeSpan);

				// For example, with open at 22:00 and close at 02:00, close moves to the next day.
				// A current time of 01:00 is before open, so it moves too and falls inside the
				// window, while 23:00 already lies between the two.
				if (closeTime < openTime)
				{
					closeTime = closeTime.AddDays(1);
					if (nowTime < openTime)
						nowTime = nowTime.AddDays(1);
				}

				// The comparisons are strict, so the exact opening or closing minute counts as
				// closed.
				if ((closeTime > nowTime) && (nowTime > openTime))
					bJoinTime = true;

				// The player needs the bet and the fee together. For example, a bet of 1000 and a
				// fee of 100 need at least 1100 gold.
				if (MonoSingleton<GameMgr>.Instance.MyInfo.Gold >= goldParam.BettingMoney + goldParam.Fees)
					bEnoughtGold = true;

				uiGoldChannels[i].Set(MonoSingleton<LobbyScene>.Instance.UILobby, i, goldParam.ChannelIndex,
					goldParam.BettingMoney, goldParam.Fees, bJoinTime, bEnoughtGold);
			}
		}

		IEnumerator UpdateTime()
		{
			InitUI();

			// Waiting out the rest of the current second lines up each later refresh with a
			// clock-second boundary.
			int millisec = DateTime.Now.Millisecond;
			if (millisec != 0)
			{
				int waitMillisec = 1000 - millisec;
				yield return new WaitForSeconds((float)waitMillisec / 1000f);
			}

			WaitForSeconds wfs = new WaitForSeconds(1f);
			while (true)
			{
				InitUI();
				yield return wfs;
			}
		}

		public override void OnBtnClose()
		{
			base.OnBtnClose();
			// The coroutine is stopped by the same string name it was started with in OnInit.
			StopCoroutine("UpdateTime");

			MonoSingleton<UIMgr>.Instance.PopUI();
			MonoSingleton<LobbyScene>.Instance.UILobby.UITeamMgr.UpdateUserInfo(false);
		}
	}
}
