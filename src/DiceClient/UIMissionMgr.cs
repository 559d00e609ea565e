/*
 * Mission dialog that sets up the continue-mission panel and shows the player's Gold and Dia on
 * init, then pops itself from the UI stack once its hide animation finishes.
 */
using UnityEngine;
using Umeng;

namespace DiceClient
{
    public class UIMissionMgr : UIDialog
    {
        public UIContinueMission uiContinueMission;
        public UILabel lbGold;
        public UILabel lbDia;

        public void SetShow()
        {
            OnInit();
            OnShow();
        }
        public override void OnInit()
        {
            base.OnInit();

            uiContinueMission.Init();

            UpdateMoneyInfo();
        }

        private void UpdateMoneyInfo()
        {
            // The "n0" format adds group separators and drops decimals, so 1234567 shows as
            // 1,234,567 under a comma-grouping culture.
            lbGold.text = MonoSingleton<GameMgr>.Instance.MyInfo.Gold.ToString("n0");
            lbDia.text = MonoSingleton<GameMgr>.Instance.MyInfo.Dia.ToString("n0");
        }
        public override void OnFinishedPopupHide()
        {
            base.OnFinishedPopupHide();
            MonoSingleton<UIMgr>.Instance.PopUI();
        }
    }
}
