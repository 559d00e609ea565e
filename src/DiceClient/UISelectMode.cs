/*
 * The mode-selection dialog, with gold, ranking and auto buttons. Init stores the lobby and sets
 * fixed states: gold and ranking on, auto off. Each Enable method records its flag and recolours
 * its button sprite and label gradient and outline. Each button handler checks its flag first and
 * shows a closed-mode popup when the flag is off. Gold opens the channel-selection dialog, and
 * ranking starts an individual game on channel 0. Closing pops this UI and refreshes the lobby
 * team's user info.
 */
using UnityEngine;

namespace DiceClient
{
	public class UISelectMode : UIDialog
	{
		[Header("Gold Mode")]
		public UISprite sprGold;
		public UILabel lbGold;
		public GameObject goWatch;
		public GameObject goWatchArrow;

		[Header("Ranking Mode")]
		public UISprite sprRanking;
		public UILabel lbRanking;

		[Header("Auto Mode")]
		public UISprite sprAuto;
		public UILabel lbAuto;

		UILobby uiLobby;
		/// <summary>
		/// Holds the channel dialog from the most recent gold press; each press pushes and stores a
		/// new one.
		/// </summary>
		UISelectGoldChannel uiSelectGoldChannel;
		UIWaitingGame uiWaitingGame;

		public bool IsGoldModeEnable { get; private set; }
		public bool IsRankingModeEnable { get; private set; }
		public bool IsAutoModeEnable { get; private set; }

		Color enableColor = Color.white;
		/// <summary>
		/// A dark grey tint applied to the sprite of a disabled mode.
		/// </summary>
		Color disableColor = new Color(0.3f, 0.3f, 0.3f);

		Color enableLabelColor1 = Color.white;
		Color enableLabelColor2 = new Color(0.67f, 0.78f, 0.84f);
		Color enableOutlineColor = new Color(0.03f, 0.1f, 0.15f);
		Color disableLabelColor1 = new Color(0.48f, 0.48f, 0.48f);
		Color disableLabelColor2 = new Color(0.39f, 0.39f, 0.39f);
		Color disableOutlineColor = Color.black;

		public void Init(UILobby lobby)
		{
			// OnBtnRanking uses this lobby reference, so Init must run before the ranking button
			// is pressed.
			uiLobby = lobby;

			EnableGoldMode(true);
			EnableRankingMode(true);
			EnableAutoMode(false);
		}

		void EnableGoldMode(bool enable)
		{
			// The flag is set before the visuals, so the button handler and the colours always
			// agree for a given call.
			IsGoldModeEnable = enable;

			if (enable)
			{
				sprGold.color = enableColor;
				lbGold.gradientTop = enableLabelColor1;
				lbGold.gradientBottom = enableLabelColor2;
				lbGold.effectColor = enableOutlineColor;
			}
			else
			{
				sprGold.color = disableColor;
				lbGold.gradientTop = disableLabelColor1;
				lbGold.gradientBottom = disableLabelColor2;
				lbGold.effectColor = disableOutlineColor;
			}
		}

		void EnableRankingMode(bool enable)
		{
			IsRankingModeEnable = enable;

			if (enable)
			{
				sprRanking.color = enableColor;
				lbRanking.gradientTop = enableLabelColor1;
				lbRanking.gradientBottom = enableLabelColor2;
				lbRanking.effectColor = enableOutlineColor;
			}
			else
			{
				sprRanking.color = disableColor;
				lbRanking.gradientTop = disableLabelColor1;
				lbRanking.gradientBottom = disableLabelColor2;
				lbRanking.effectColor = disableOutlineColor;
			}
		}

		void EnableAutoMode(bool enable)
		{
			IsAutoModeEnable = enable;

			if (enable)
			{
				sprAuto.color = enableColor;
				lbAuto.gradientTop = enableLabelColor1;
				lbAuto.gradientBottom = enableLabelColor2;
				lbAuto.effectColor = enableOutlineColor;
			}
			else
			{
				sprAuto.color = disableColor;
				lbAuto.gradientTop = disableLabelColor1;
				lbAuto.gradientBottom = disableLabelColor2;
				lbAuto.effectColor = disableOutlineColor;
			}
		}

		public void OnBtnGold()
		{
			if (!IsGoldModeEnable)
			{
				MonoSingleton<UIMgr>.Instance.ShowPopupMessage(NJGLocalization.GetBold("ui_message_close_gold"));
				return;
			}

			uiSelectGoldChannel = MonoSingleton<UIMgr>.Instance.PushUI<UISelectGoldChannel>
				("UISelectGoldChannel", "Prefab/UI/Scene/Lobby/SelectMode/UISelectGoldChannel.prefab");
			// SetShow starts the channel dialog's once-a-second open-time refresh.
			uiSelectGoldChannel.SetShow();
		}

		public void OnBtnRanking()
		{
			if (!IsRankingModeEnable)
			{
				MonoSingleton<UIMgr>.Instance.ShowPopupMessage(NJGLocalization.GetBold("ui_message_close_ranking"));
				return;
			}

			uiLobby.PlayGame(eBattleMode.Individual, 0);
		}

		public void OnBtnAuto()
		{
			if (!IsAutoModeEnable)
			{
				MonoSingleton<UIMgr>.Instance.ShowPopupMessage(NJGLocalization.GetBold("ui_message_close_auto"));
				return;
			}
		}

		public override void OnBtnClose()
		{
			base.OnBtnClose();

			// The dialog is popped before the lobby user info is refreshed, after the base close
			// handling.
			MonoSingleton<UIMgr>.Instance.PopUI();
			MonoSingleton<LobbyScene>.Instance.UILobby.UITeamMgr.UpdateUserInfo(false);
		}
	}
}
