/*
 * Channel selection dialog. Each time it is enabled, it fills three channel items with fixed text
 * and shows the player's gold, dia, stamina and money. Picking a channel stores that channel's
 * single and team bet texts in the shared wait-room game info and pushes the play-type dialog.
 * Closing this dialog changes back to the lobby scene.
 */
using UnityEngine;

namespace DiceClient
{
    /*=============================*/
    /*       UISelectChannel      */
    /*=============================*/
    public class UISelectChannel : UIDialog
    {
        public UIChannelItem[] lUIChItem;
        public UILabel lbGold;
        public UILabel lbDia;
        public UILabel lbStamina;
        public UILabel lbMoney;
	

        private void OnEnable()
        {
            SetShow();
        }

        public void SetShow()
        {
            OnInit();

            OnShow();
        }

        public override void OnInit()
        {
            base.OnInit();

            // Fixed labels for three channels, so lUIChItem must hold at least three items.
            lUIChItem[0].Set("하수", "훈련 비행장", "입장 제한 100만", 1, "30만", "20만");
            lUIChItem[1].Set("중수", "전투 비행장", "입장 제한 500만", 10, "150만", "100만");
            lUIChItem[2].Set("고수", "에이스 비행장", "입장 제한 1억", 15, "800만", "500만");

            UpdateUserInfo();
        }

        private void UpdateUserInfo()
        {
            UserInfo userInfo = MonoSingleton<GameMgr>.Instance.MyInfo;

            // n0 formats with group separators and no decimals, for example 1234567 as 1,234,567
            // under an English culture.
            lbGold.text = userInfo.Gold.ToString("n0");
            lbDia.text = userInfo.Dia.ToString("n0");
            lbStamina.text = userInfo.Stamina.ToString("n0");
            lbMoney.text = userInfo.Money.ToString("n0");
        }

        public override void OnFinishedPopupHide()
        {
            base.OnFinishedPopupHide();

            MonoSingleton<UIMgr>.Instance.ChangeScene("Lobby", "Lobby", "Prefab/UI/Scene/Lobby/UILobby.prefab");
        }

        public void OnClickChannel(UIChannelItem item)
        {
            string channel = item.channel;

            // Bet amounts are copied as the displayed label text, not as numbers.
            MonoSingleton<WaitRoomScene>.Instance.gameInfo.betSingleMoney = item.lbBetSingle.text;
            MonoSingleton<WaitRoomScene>.Instance.gameInfo.betTeamMoney = item.lbBetTeam.text;

            UISelectPlayType uiSelectPlayType = MonoSingleton<UIMgr>.Instance.PushUI<UISelectPlayType>("UISelectPlayType", "Prefab/UI/Scene/WaitRoom/UISelectPlayType.prefab");
            uiSelectPlayType.SetShow();
        }
    }
}
