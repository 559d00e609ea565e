/*
 * One entry in the gold-mode channel list. Set stores the lobby, the indices and two gates
 * (whether the channel is open now and whether the player has enough gold), then fills the labels
 * and picks one of three join-label styles. OnBtn checks the same gates in the same order. It
 * shows a popup and stops at the first gate that fails, and otherwise starts a gold battle on the
 * stored channel. OnBtnHelp opens the event details for the stored mode index.
 */
using UnityEngine;

namespace DiceClient
{
	public class UIGoldChannel : MonoBehaviour
	{
		public UILabel lbGold;
		public UILabel lbTitle;
		public UILabel lbFee;
		public UILabel lbJoin;

		private UILobby uiLobby;
		/// <summary>
		/// Both indices stay -1 until Set is called, so the buttons depend on Set having run first.
		/// </summary>
		private int modeIndex = -1;
		private int channelIndex = -1;
		private bool joinTime;
		private bool enoughGold;

		Color joinColor1 = new Color(1f, 0.97f, 0.9f);
		Color joinColor2 = new Color(0.97f, 0.82f, 0.46f);
		Color joinOutlineColor = new Color(0.1f, 0.29f, 0.43f);
		Color notJoinColor1 = new Color(1f, 0.43f, 0.43f);
		Color notJoinColor2 = new Color(0.78f, 0.23f, 0.21f);
		Color notJoinOutlineColor = new Color(0.37f, 0.05f, 0.08f);

		public void Set(UILobby uiLobby, int modeIndex, int channelIndex, long gold, long fee, bool joinTime, bool enoughGold)
		{
			this.uiLobby = uiLobby;
			this.modeIndex = modeIndex;
			this.channelIndex = channelIndex;
			this.joinTime = joinTime;
			this.enoughGold = enoughGold;

			lbGold.text = gold.ToString();
			lbTitle.text = NJGLocalization.GetBold("ui_gold_title");
			lbFee.text = fee + NJGLocalization.GetBold("name_gold");

			// A closed channel takes priority over missing gold: when both gates fail, the label
			// shows the closed text, just as OnBtn reports the closed message first.
			if (joinTime && enoughGold)
			{
				lbJoin.text = NJGLocalization.GetBold("name_join");
				lbJoin.gradientTop = joinColor1;
				lbJoin.gradientBottom = joinColor2;
				lbJoin.effectColor = joinOutlineColor;
			}
			else if (!joinTime)
			{
				lbJoin.text = NJGLocalization.GetBold("name_goldbattle_close");
				lbJoin.gradientTop = notJoinColor1;
				lbJoin.gradientBottom = notJoinColor2;
				lbJoin.effectColor = notJoinOutlineColor;
			}
			else
			{
				lbJoin.text = NJGLocalization.GetBold("name_not_enough_gold");
				lbJoin.gradientTop = notJoinColor1;
				lbJoin.gradientBottom = notJoinColor2;
				lbJoin.effectColor = notJoinOutlineColor;
			}
		}

		public void OnBtn()
		{
			if (!joinTime)
			{
				MonoSingleton<UIMgr>.Instance.ShowPopupMessage(NJGLocalization.GetBold("ui_message_close_gold"));
				return;
			}

			if (!enoughGold)
			{
				MonoSingleton<UIMgr>.Instance.ShowPopupMessage(NJGLocalization.GetBold("ui_message_not_enough_gold"));
				return;
			}

			// The channel index is narrowed to sbyte, so only values from -128 to 127 keep their
			// meaning.
			uiLobby.PlayGame(eBattleMode.Individual_Gold, (sbyte)channelIndex);
		}

		public void OnBtnHelp()
		{
			UIGoldBattleEventDetails select = MonoSingleton<UIMgr>.Instance.PushUI<UIGoldBattleEventDetails>
				("UIGoldBattleEventDetails", "Prefab/UI/Scene/Lobby/UIGoldBattleEventDetails.prefab");
			select.SetShow(modeIndex);
		}
	}
}
