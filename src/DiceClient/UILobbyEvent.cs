/*
 * Runs a lobby event popup with two tabs, a daily login panel and a level-up panel, and only one
 * of them is active at a time. A caller opens it with SetShow, which records the starting tab and
 * then runs OnInit and OnShow. OnInit sets both tab titles from localization, opens the chosen
 * panel and fills the gold and diamond labels. The tab buttons switch panels through the same
 * OnDailyLogin and OnLevelUp paths. When the hide animation finishes, the dialog is popped off the
 * UI manager's stack.
 */
using UnityEngine;

namespace DiceClient {
    public class UILobbyEvent : UIDialog {
        public enum EventState {
            Login,
            LevelUp,
        }
        public UIDailyLoginEvent uiDailyLoginEvent;
        public UILevelUpEvent uiLevelUpEvent;

        public UILabel lbGold;
        public UILabel lbDia;

        public UIToggle tgDailyLogin;
        public UIToggle tgLevelUp;

        public UILabel lbDailyLogin;
        public UILabel lbLevelUp;

        /// <summary>
        /// Chooses which panel OnInit opens, and lets the tab buttons ignore a click on the tab
        /// that is already shown.
        /// </summary>
        EventState eventState = EventState.Login;

        public void SetShow(EventState defaultState = EventState.Login) {
            eventState = defaultState;

            OnInit();
            OnShow();
        }

        public override void OnInit() {
            base.OnInit();
            lbDailyLogin.text = NJGLocalization.Get("ui_dailyloginevent_titletab");
            lbLevelUp.text = NJGLocalization.Get("ui_levelupevent_titletab");
            // Values outside the two enum cases open no panel, but the money labels are still
            // filled.
            switch (eventState) {
            case EventState.Login:
                OnDailyLogin();
                break;
            case EventState.LevelUp:
                OnLevelUp();
                break;
            }
            UpdateMoneyInfo();
        }

        void UpdateMoneyInfo() {
            // "n0" groups thousands and drops decimals, so 1234567 shows as 1,234,567 under an
            // English culture.
            lbGold.text = MonoSingleton<GameMgr>.Instance.MyInfo.Gold.ToString("n0");
            lbDia.text = MonoSingleton<GameMgr>.Instance.MyInfo.Dia.ToString("n0");
        }

        void OnDailyLogin() {
            eventState = EventState.Login;
            // The matching toggle is set here as well, so the tab highlight follows a switch made
            // from code through SetShow.
            tgDailyLogin.value = true;
            uiDailyLoginEvent.gameObject.SetActive(true);
            uiLevelUpEvent.gameObject.SetActive(false);
            
            // Init runs after the panel is activated, and again each time this tab is selected.
            uiDailyLoginEvent.Init();
        }

        void OnLevelUp() {
            eventState = EventState.LevelUp;
            tgLevelUp.value = true;
            uiDailyLoginEvent.gameObject.SetActive(false);
            uiLevelUpEvent.gameObject.SetActive(true);

            uiLevelUpEvent.Init();
        }

        public void OnBtnDailyLogin() {
            // Returning early keeps a repeat click from re-running the panel's Init.
            if (eventState == EventState.Login) {
                return;
            }
            eventState = EventState.Login;
            OnDailyLogin();
        }

        public void OnBtnLevelUp() {
            if (eventState == EventState.LevelUp) {
                return;
            }
            eventState = EventState.LevelUp;
            OnLevelUp();
        }

        public override void OnFinishedPopupHide() {
            base.OnFinishedPopupHide();
            MonoSingleton<UIMgr>.Instance.PopUI();
        }
    }
}
