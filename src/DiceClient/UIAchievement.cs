/*
 * Shows the achievement dialog: a reusable scrolling grid with one entry per achievement group of
 * the player, plus gold, dia, level and an experience bar. SetShow rebuilds the list, sets the
 * header without rolling numbers and shows the dialog. Clicking an entry sends an achievement
 * request to the lobby server. The OnAchievementDo event then shows a reward message and rebuilds
 * list and header, OnUserLvUp pushes the level-up window, and hiding pops this dialog from the UI
 * stack.
 */
using UnityEngine;

namespace DiceClient
{
    // 업적 창.
    public class UIAchievement : UIDialog
    {
        // 업적 스크롤 바
        public UIReuseScrollView scrollView;

        public UIReuseGrid grid;


        // 재화.
        public UILabel lbGold;
        public UILabel lbDia;

        // 유저 레벨
        public UILabel lbUserLevel;
        public UISlider sliderExp;    // 유저 경험치 바
        public UILabel lbSliderExp;


        /// <summary>
        /// Hooks the achievement-done and user-level-up events to the handlers below.
        /// </summary>
        public override void OnConnectEvents()
        {
			base.OnConnectEvents();

            Events.Subscribe<AchievementsTable.Base.Param>(EventEnum.OnAchievementDo, OnAchievementDo);
            Events.Subscribe(EventEnum.OnUserLvUp, OnUserLvUp);
        }

        /// <summary>
        /// 보여주기.
        /// </summary>
        public void SetShow()
        {
            OnInit();
            UpdateUserInfo( false );
            OnShow();

        }

        /// <summary>
        /// Clears the grid and adds one item per group, each calling OnClickAchive when clicked,
        /// then refreshes all cells.
        /// </summary>
        public override void OnInit()
        {
			base.OnInit();

            InitUI();

            var list_achieve = MonoSingleton<GameMgr>.Instance.MyInfo.listAchiveGroup;

            grid.ClearItem( false );
            for (int i = 0; i < list_achieve.Count; i++)
            {
                UIAchievementItemData item_data = new UIAchievementItemData(list_achieve[i], OnClickAchive);
                grid.AddItem(item_data, false);
            }
            grid.UpdateAllCellData();
        }


        /// <summary>
        /// Instantiates the item prefab only the first time, giving the grid its template and
        /// initializing it.
        /// </summary>
        void InitUI()
        {
            if(grid.m_ScrollViewPrefab == null)
            {
                GameObject go = MonoSingleton<ResourceMgr>.Instance.Instantiate( "Prefab/UI/Scene/Lobby/UIItems/UIAchievementItem.prefab", true );
                grid.m_ScrollViewPrefab = go;
                grid.InitData( null );
            }
        }

        // 재화, 경험치 UI 갱신.
        public void UpdateUserInfo(bool rollEffect = false)
        {
            // Animation의 NormalTime이 초기화되지 않는 문제 해결 코드
            //     Animation 초기화시 NormalTime은 0으로 강제되지 않는 문제에 대한 해결
            Helper.StopInit(lbGold.GetComponent<Animation>());
            Helper.StopInit(lbDia.GetComponent<Animation>());
            Helper.StopInit(lbSliderExp.GetComponent<Animation>());

            // rollEffect animates the labels toward the new values; otherwise they jump straight
            // to them.
            if (rollEffect)
            {
                lbGold.GetComponent<NumberRollEffect>().MoveToTime(MonoSingleton<GameMgr>.Instance.MyInfo.Gold);
                lbDia.GetComponent<NumberRollEffect>().MoveToTime(MonoSingleton<GameMgr>.Instance.MyInfo.Dia);
            }
            else
            {
                lbGold.GetComponent<NumberRollEffect>().InitValue(MonoSingleton<GameMgr>.Instance.MyInfo.Gold);
                lbDia.GetComponent<NumberRollEffect>().InitValue(MonoSingleton<GameMgr>.Instance.MyInfo.Dia);
            }

            var my_info = MonoSingleton<GameMgr>.Instance.MyInfo;

            lbUserLevel.text = string.Format("{0}", my_info.Level);

            var now_lvinfo = MonoSingleton<GameMgr>.Instance.GameTableData.ExpData.FindLevel( my_info.Level );
            var nxt_lvinfo = MonoSingleton<GameMgr>.Instance.GameTableData.ExpData.FindLevel(my_info.Level + 1);

            // With no next level row, the bar is full and the label shows total experience with no
            // "/max" suffix.
            if (nxt_lvinfo == null)
            {
                int curExp = my_info.Exp;
                sliderExp.value = 1f;
                lbSliderExp.GetComponent<NumberRollEffect>().AddString = string.Empty;
               
                if(rollEffect)
                {
                    lbSliderExp.GetComponent<NumberRollEffect>().MoveToTime(curExp); 
                }
                else
                {
                    lbSliderExp.GetComponent<NumberRollEffect>().InitValue( curExp );
                }
            }
            else
            {
                // Table EXP values act as cumulative thresholds: with this level at 100, the next
                // at 250 and Exp 175, maxExp is 150, progress is 75 clamped to 0..150, and the bar
                // reads 0.5 with label 75/150. Without a current row, the next threshold is the
                // span.
                ulong maxExp = 0;
                int curExp = my_info.Exp;
                int requireExp = 0;

                if (now_lvinfo != null)
                {
                    maxExp = (ulong)nxt_lvinfo.EXP - (ulong)now_lvinfo.EXP;
                    requireExp = (int)Mathf.Clamp((float)(my_info.Exp - now_lvinfo.EXP), 0f, (float)maxExp);
                }
                else
                {
                    requireExp = my_info.Exp;
                    maxExp = (ulong)nxt_lvinfo.EXP;                    
                }

                sliderExp.value = requireExp / (float)maxExp;
                lbSliderExp.GetComponent<NumberRollEffect>().AddString = "/" + maxExp;

                if (rollEffect)
                {
                    lbSliderExp.GetComponent<NumberRollEffect>().MoveToTime(requireExp);
                }
                else
                {
                    lbSliderExp.GetComponent<NumberRollEffect>().InitValue(requireExp);
                }
            }
        }

        /// <summary>
        /// Refreshes the header immediately, without the roll effect.
        /// </summary>
        public override void SetImmedUserInfo()
        {
            UpdateUserInfo();
        }

        /// <summary>
        /// Requests the group's current achievement by its index; null data is ignored.
        /// </summary>
        void OnClickAchive(UIAchievementItemData data)
        {
            if (data == null) return;

            MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqAchievementDo(data.achiveGroup.curAchiveData.Index);
        }

        /// <summary>
        /// Rebuilds the list and header after the server reports a completed achievement.
        /// </summary>
        void OnAchievementDo(AchievementsTable.Base.Param achieveInfop)
        {
            MonoSingleton<UIMgr>.Instance.ShowPopupMessage(NJGLocalization.Get("name_reward") + " : " + achieveInfop.Name);

            OnInit();
            UpdateUserInfo();

            MonoSingleton<GameMgr>.Instance.MyInfo.IsUserLevelUp();
        }

        /// <summary>
        /// Pushes the level-up window onto the UI stack and refreshes the header.
        /// </summary>
        public void OnUserLvUp()
        {
            UIUserLevelUpWindow popup = MonoSingleton<UIMgr>.Instance.PushUI<UIUserLevelUpWindow>("UIUserLevelUpWindow", "Prefab/UI/Scene/Lobby/UIUserLevelUpWindow.prefab");
            popup.SetShow();

            UpdateUserInfo();
            
        }

        /// <summary>
        /// UI 가 Hide 될때
        /// </summary>
        public override void OnFinishedPopupHide()
        {
            // After the base hide, pops this dialog off the UI manager's stack.
            base.OnFinishedPopupHide();

            MonoSingleton<UIMgr>.Instance.PopUI();
        }


    }
}
