/*
 * Shows the pre-game screen. OnInit writes the player's currencies and name, fills six equipment
 * cards from the player's data and hides the wait indicator. Slots 0 to 3 hold the characters in
 * pawn slots 0 to 3, slot 4 the dice in use and slot 5 the foothold in use, each looked up in the
 * game tables by ID. Clicking an equipment card opens the team window on the matching tab, and the
 * scene buttons switch to the lobby or play scene.
 */
using UnityEngine;
using DiceClient;

namespace DiceClient
{
	public class UIGameStartMgr : UIDialog {

		public UIUserInfo uiUserInfo;

		// 기존 재화
		public UILabel lbGold;
		public UILabel lbDia;	
		public UILabel lbMoney;

		public UILabel labelInfo;

		public UIEquipCardItem[] lUIEquipCard;

		public GameObject wait;

		public void SetShow()
		{
			OnInit();
			OnShow();
		}

		public override void OnInit()
		{
			base.OnInit();

			SetUserInfo();

			// Four character slots. lUIEquipCard needs at least six entries: the four characters,
			// the dice and the foothold.
			int nPawnCnt = 4; 
			int nCurIdx = -1;
			UserInfo.sCharacterInfo pawnInfo = null;
			CharacterTable.Base.Param pawnParam = null;
			UICardItemData data = null;

			UserInfo myInfo = MonoSingleton<GameMgr>.Instance.MyInfo;
			for(int i = 0; i < nPawnCnt; i++)
			{
				nCurIdx = i;
				// GetPawnInfoBySlot must return an entry for each slot from 0 to 3, because its ID
				// is read without a check.
				pawnInfo = myInfo.GetPawnInfoBySlot(nCurIdx);
				pawnParam = MonoSingleton<GameMgr>.Instance.GameTableData.GetCharacter(pawnInfo.ID);

				// Each card is built from the table entry rather than the owned info, and is
				// marked as in use.
				data = new UICardItemData(pawnParam, GoodsType.Character, UICardItemData.eState.Use);
				lUIEquipCard[nCurIdx].Set(nCurIdx, data);
			}

			// After the loop, the dice takes index 4 and the foothold index 5.
			nCurIdx = nPawnCnt;
			UserInfo.sDiceInfo diceInfo = myInfo.UseDiceInfo;
			DiceTable.Base.Param diceParam = MonoSingleton<GameMgr>.Instance.GameTableData.GetDice(diceInfo.ID);
			data = new UICardItemData(diceParam, GoodsType.Dice, UICardItemData.eState.Use);
			lUIEquipCard[nCurIdx].Set(nCurIdx, data);

			nCurIdx = nPawnCnt + 1;
			UserInfo.sStandInfo standInfo = myInfo.UseFootholdInfo;
			StandTable.Base.Param standParam = MonoSingleton<GameMgr>.Instance.GameTableData.GetFoothold(standInfo.ID);
			data = new UICardItemData(standParam, GoodsType.Foothold, UICardItemData.eState.Use);
			lUIEquipCard[nCurIdx].Set(nCurIdx, data);

			// The wait indicator is hidden once all the cards are set.
			wait.SetActive(false);
		}

		public override void OnFinishedPopupHide()
		{
			base.OnFinishedPopupHide();

			// Popping the UI after the hide animation finishes removes this dialog from the UI
			// stack.
			MonoSingleton<UIMgr>.Instance.PopUI();
		}

		public void SetUserInfo()
		{
			// "n0" formats with group separators and no decimals; e.g. 1234567 becomes "1,234,567"
			// under an English culture.
			lbGold.text = MonoSingleton<GameMgr>.Instance.MyInfo.Gold.ToString("n0");
			lbDia.text = MonoSingleton<GameMgr>.Instance.MyInfo.Dia.ToString("n0");
			lbMoney.text = MonoSingleton<GameMgr>.Instance.MyInfo.Money.ToString("n0");

			string strInfo = string.Format("{0}",
																			MonoSingleton<GameMgr>.Instance.MyInfo.Name);
			// The info label holds only the player name.
			labelInfo.text = strInfo;

			// The shared user info widget is refreshed after the labels are written.
			uiUserInfo.UpdateInfo();
		}

		public void OnSelectEquipItem(UICardItemData data)
		{
			UITeamMgr teamWindow = null;
			// Each of the three types pushes the same UITeamMgr prefab and opens it on that type;
			// any other type opens nothing.
			switch(data.type)
			{
			case GoodsType.Character:
				teamWindow = MonoSingleton<UIMgr>.Instance.PushUI<UITeamMgr>("UITeamMgr", "Prefab/UI/Scene/Lobby/UITeamMgr.prefab");
				teamWindow.SetShow(GoodsType.Character);
				break;
			case GoodsType.Dice:
				teamWindow = MonoSingleton<UIMgr>.Instance.PushUI<UITeamMgr>("UITeamMgr", "Prefab/UI/Scene/Lobby/UITeamMgr.prefab");
				teamWindow.SetShow(GoodsType.Dice);
				break;
			case GoodsType.Foothold:
				teamWindow = MonoSingleton<UIMgr>.Instance.PushUI<UITeamMgr>("UITeamMgr", "Prefab/UI/Scene/Lobby/UITeamMgr.prefab");
				teamWindow.SetShow(GoodsType.Foothold);
				break;
			}
		}

		public void OnBtnPlay()
		{
		}

		void ToWaitRoom(object obj)
		{
			// This handler only clears the player list.
			MonoSingleton<GameMgr>.Instance.ClearPlayerList();
		}
		void StartGame(object obj)
		{
			bool bMulti = MonoSingleton<WaitRoomScene>.Instance.gameInfo.team;	
			// Switches to the Play scene with the UIPlay prefab.
			MonoSingleton<UIMgr>.Instance.ChangeScene("Play", "Play", "Prefab/UI/Scene/Play/UIPlay.prefab");
		}

		public void OnBtnPrev()
		{
			// Returns to the Lobby scene with the UILobby prefab.
			MonoSingleton<UIMgr>.Instance.ChangeScene("Lobby", "Lobby", "Prefab/UI/Scene/Lobby/UILobby.prefab");
		}
	}
}
