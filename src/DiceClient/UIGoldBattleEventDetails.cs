/*
 * Fills a dialog that describes the gold battle event of one channel: its name, daily hours, entry
 * requirement and rules. SetShow stores the channel index and then runs OnInit and OnShow. The
 * index must be set first, because OnInit reads the open and close time arrays and the gold-mode
 * table at that index. Once the hide has finished, the dialog pops itself from UIMgr.
 */
using System;
using UnityEngine;

namespace DiceClient
{
	public class UIGoldBattleEventDetails : UIDialog
	{
		[Header("INFO")]
		public UILabel lbEventName;
		public UILabel lbReceptionHours;
		public UILabel lbEventOpen;
		public UILabel lbParticipant;
		public UILabel lbRequirements;
		public UILabel lbTournamen;

		[Header("RULE")]
		public UILabel lbRule1;
		public UILabel lbRule2;

		[Header("BONUS")]
		public UILabel lbBonus;

		private int channelIdx;

		public void SetShow(int _channel)
		{
			channelIdx = _channel;

			OnInit();
			OnShow();
		}

		public override void OnInit()
		{
			base.OnInit();

			DateTime _time = MonoSingleton<GameMgr>.Instance.MyInfo.Now;
			// Times are stored as hour*100+minute in UTC; 1830 gives 18 and 30 below, and that
			// time is then shifted to the device's local time.
			Int16 _openTime = MonoSingleton<GameMgr>.Instance.MyInfo.resGoldBattleTimes.openTime[channelIdx];
			Int16 _closeTime = MonoSingleton<GameMgr>.Instance.MyInfo.resGoldBattleTimes.closeTime[channelIdx];

			// The date comes from MyInfo.Now, and only the hour and minute of the result are
			// shown.
			DateTime _openUtcTime = new DateTime(_time.Year, _time.Month, _time.Day, _openTime / 100, _openTime % 100, 0, DateTimeKind.Utc);
			DateTime _openLocalTime = _openUtcTime.ToLocalTime();

			DateTime _closeUtcTime = new DateTime(_time.Year, _time.Month, _time.Day, _closeTime / 100, _closeTime % 100, 0, DateTimeKind.Utc);
			DateTime _closeLocalTime = _closeUtcTime.ToLocalTime();

			ChannelTable.GoldMode.Param _param = MonoSingleton<GameMgr>.Instance.GameTableData.ChannelData.GoldModes[channelIdx];

			lbEventName.text = _param.BettingMoney + " " + NJGLocalization.Get("ui_gold_title");
			Helper.ToBold(lbEventName);
			lbReceptionHours.text = NJGLocalization.Get("ui_eventdetails_everyday") + string.Format("{0:D2} : {1:D2} - {2:D2} : {3:D2}",
				_openLocalTime.Hour, _openLocalTime.Minute, _closeLocalTime.Hour, _closeLocalTime.Minute);
			Helper.ToBold(lbReceptionHours);
			// The event-open label gets the same hours text as the reception label.
			lbEventOpen.text = NJGLocalization.Get("ui_eventdetails_everyday") + string.Format("{0:D2} : {1:D2} - {2:D2} : {3:D2}",
				_openLocalTime.Hour, _openLocalTime.Minute, _closeLocalTime.Hour, _closeLocalTime.Minute);
			Helper.ToBold(lbEventOpen);
			lbParticipant.text = NJGLocalization.GetBold("ui_eventdetails_participant_1");
			lbRequirements.text = NJGLocalization.Get("name_gold") + " " + _param.BettingMoney;
			Helper.ToBold(lbRequirements);
			lbTournamen.text = NJGLocalization.GetBold("ui_eventdetails_tournament_1");
			lbRule1.text = NJGLocalization.GetBold("ui_eventdetails_rule_1");
			lbRule2.text = NJGLocalization.GetBold("ui_eventdetails_rule_2");
			lbBonus.text = NJGLocalization.GetBold("ui_eventdetails_firstreward_dec");
		}

		public override void OnFinishedPopupHide()
		{
			base.OnFinishedPopupHide();

			MonoSingleton<UIMgr>.Instance.PopUI();
		}
	}
}
