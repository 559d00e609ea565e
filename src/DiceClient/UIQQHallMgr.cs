/*
 * Shows the QQ Hall reward dialog with three rows, a one-time new reward, a level reward and a
 * daily reward, each with a redeem button set from the player's data in GameMgr. Refresh destroys
 * every row item and rebuilds all three rows from the QQHallData table, so it can be rerun
 * whenever that data changes. The redeem buttons only send requests; the server replies arrive as
 * events that call Refresh and then open the reward screen with the received items. OnUpdate
 * checks the daily state about once a second and rebuilds the dialog when it no longer matches the
 * last value shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DiceClient
{
    public class UIQQHallMgr : UIDialog
    {
        /// <summary>
        /// Row items created by the last Refresh, kept so that Clear can destroy their objects
        /// before a rebuild.
        /// </summary>
        List<UIQQHallRewardItem> mNewRewards = new List<UIQQHallRewardItem>();
        List<UIQQHallRewardItem> mLevelRewards = new List<UIQQHallRewardItem>();
        List<UIQQHallRewardItem> mDailyRewards = new List<UIQQHallRewardItem>();
        /// <summary>
        /// Set by OnInit and cleared when the popup finishes hiding.
        /// </summary>
        bool mInit = false;

        [SerializeField]
        private UIGrid mNewRewardsGrid = null;
        [SerializeField]
        private UIGrid mLevelRewardsGrid = null;
        [SerializeField]
        private UIGrid mDailyRewardsGrid = null;
        [SerializeField]
        private UIButton mBtnNewRedeem = null;
        [SerializeField]
        private UILabel mlbNewRedeem = null;
        [SerializeField]
        private UIButton mBtnLevelRedeem = null;
        [SerializeField]
        private UILabel mlbLevelRedeem = null;
        [SerializeField]
        private UILabel mlbLevelCondition = null;
        [SerializeField]
        private UIButton mBtnDailyRedeem = null;
        [SerializeField]
        private UILabel mlbDailyRedeem = null;

        /// <summary>
        /// Created with the dialog and not read or changed by the code here.
        /// </summary>
        BlueVipInfo mBlueVipInfo = new BlueVipInfo();

        /// <summary>
        /// Seconds gathered by OnUpdate since its last daily check; mUpdateInterval sets the gap
        /// between checks.
        /// </summary>
        private float mTicks = 0;
        private float mUpdateInterval = 1f;
        /// <summary>
        /// The daily result used for the button at the last Refresh, compared by OnUpdate to notice
        /// a change.
        /// </summary>
        private bool DailyRewardState = false;

        // Use this for initialization
        void Start()
        {
            Events.Subscribe(EventEnum.OnChangeSceneLoadingStart, OnChangeSceneLoadingStart);

            Events.Subscribe<UserInfo.sInvenInfo[]>(EventEnum.QQHallRedeemNew, OnQQHallRedeemNew);
            Events.Subscribe<ushort, UserInfo.sInvenInfo[]>(EventEnum.QQHallRedeemLevel, OnQQHallRedeemLevel);
            Events.Subscribe<UserInfo.sInvenInfo[]>(EventEnum.QQHallRedeemDaily, OnQQHallRedeemDaily);
        }

        public void SetShow()
        {
            OnInit();
            OnShow();
        }

        public override void OnInit()
        {
            base.OnInit();
            Refresh();

            mInit = true;
        }

        void OnUpdate()
        {
            // Any call after more than one second has gathered resets the counter and reruns the
            // daily check, rebuilding only when the result differs from what is shown.
            mTicks += Time.deltaTime;
            if (mTicks > mUpdateInterval)
            {
                mTicks = 0;
                if (DailyRewardState != CheckDailyRewardState())
                {
                    this.Refresh();
                }
            }
        }

        private void Refresh()
        {
            // Destroying the old items first keeps each grid from gaining a second copy of its
            // rewards on every rebuild.
            this.Clear();
            var hallData = MonoSingleton<GameMgr>.Instance.GameTableData.QQHallData;

            // New
            {
                var rewards = hallData.GetNewReward();
                GameObject selfRoot = null;
                for (int i = 0; i < rewards.Length; ++i)
                {
                    // Each item gets an identity local transform and the grid's layer so the grid
                    // can lay it out; repositionNow then asks the grid to arrange the new
                    // children.
                    var item = UIQQHallRewardItem.GetNew(mNewRewardsGrid.gameObject);
                    selfRoot = item.selfRoot;
                    selfRoot.transform.localPosition = Vector3.zero;
                    selfRoot.transform.localRotation = Quaternion.identity;
                    selfRoot.transform.localScale = Vector3.one;
                    selfRoot.layer = mNewRewardsGrid.gameObject.layer;
                    item.SetData(rewards[i]);
                    this.mNewRewards.Add(item);
                }
                this.mNewRewardsGrid.repositionNow = true;

                // The new-player button is enabled only until QQHallNewRedeemed is set; afterwards
                // it shows the redeemed text in grey, partly transparent.
                mBtnNewRedeem.isEnabled = !MonoSingleton<GameMgr>.Instance.MyInfo.QQHallNewRedeemed;
                if (mBtnNewRedeem.isEnabled)
                {
                    this.mlbNewRedeem.text = NJGLocalization.GetBold("ui_qq_hall_redeem");
                    this.mlbNewRedeem.color = Color.white;
                }
                else
                {
                    this.mlbNewRedeem.text = NJGLocalization.GetBold("ui_qqhall_redeemed");
                    this.mlbNewRedeem.color = new Color32(150, 150, 150, 150);
                }
            }

            // Level
            {
                bool haveNext = false;
                // Looks up the reward after the last redeemed level. If there is none, it falls
                // back to the reward for the redeemed level itself and sets haveNext, which shows
                // the row as already redeemed.
                var rewardData = hallData.GetNextReward(MonoSingleton<GameMgr>.Instance.MyInfo.QQHallLevelRedeemed);
                if (rewardData == null)
                {
                    rewardData = hallData.GetLevelReward(MonoSingleton<GameMgr>.Instance.MyInfo.QQHallLevelRedeemed);
                    haveNext = true;
                }

                // When neither lookup finds a reward, the level row keeps its button and labels
                // from before and shows no items.
                if (rewardData != null)
                {
                    GameObject selfRoot = null;
                    for (int i = 0; i < rewardData.Items.Length; ++i)
                    {
                        var item = UIQQHallRewardItem.GetNew(mLevelRewardsGrid.gameObject);
                        selfRoot = item.selfRoot;
                        selfRoot.transform.localPosition = Vector3.zero;
                        selfRoot.transform.localRotation = Quaternion.identity;
                        selfRoot.transform.localScale = Vector3.one;
                        selfRoot.layer = mLevelRewardsGrid.gameObject.layer;
                        item.SetData(rewardData.Items[i]);
                        this.mLevelRewards.Add(item);
                    }
                    this.mLevelRewardsGrid.repositionNow = true;

                    if (!haveNext)
                    {
                        // Enabled once the player's level reaches the reward's level. For example,
                        // a reward at level 5 is claimable at level 5 or above and reads not
                        // complete below it.
                        mBtnLevelRedeem.isEnabled = rewardData.Level <= MonoSingleton<GameMgr>.Instance.MyInfo.Level;
                        if (mBtnLevelRedeem.isEnabled)
                        {
                            this.mlbLevelRedeem.text = NJGLocalization.GetBold("ui_qq_hall_redeem");
                            this.mlbLevelRedeem.color = Color.white;
                        }
                        else
                        {
                            this.mlbLevelRedeem.text = NJGLocalization.GetBold("ui_qqhall_not_complete");
                            this.mlbLevelRedeem.color = new Color32(150, 150, 150, 150);
                        }
                    }
                    else
                    {
                        mBtnLevelRedeem.isEnabled = false;

                        this.mlbLevelRedeem.text = NJGLocalization.GetBold("ui_qqhall_redeemed");
                        this.mlbLevelRedeem.color = new Color32(150, 150, 150, 150);
                    }
                    // The requirement line always shows the level of the reward being displayed,
                    // including when that reward is already redeemed.
                    this.mlbLevelCondition.text = string.Format(NJGLocalization.GetBold("ui_qqhall_lv_require"), rewardData.Level);
                }
            }

            // Daily
            {
                var rewards = hallData.GetDailyReward();
                GameObject selfRoot = null;
                for (int i = 0; i < rewards.Length; ++i)
                {
                    var item = UIQQHallRewardItem.GetNew(mDailyRewardsGrid.gameObject);
                    selfRoot = item.selfRoot;
                    selfRoot.transform.localPosition = Vector3.zero;
                    selfRoot.transform.localRotation = Quaternion.identity;
                    selfRoot.transform.localScale = Vector3.one;
                    selfRoot.layer = mDailyRewardsGrid.gameObject.layer;
                    item.SetData(rewards[i]);
                    this.mDailyRewards.Add(item);
                }
                this.mDailyRewardsGrid.repositionNow = true;

                // The result is stored so OnUpdate can tell when it changes without rebuilding
                // every second.
                DailyRewardState = CheckDailyRewardState();
                mBtnDailyRedeem.isEnabled = DailyRewardState;
                if (mBtnDailyRedeem.isEnabled)
                {
                    this.mlbDailyRedeem.text = NJGLocalization.GetBold("ui_qq_hall_redeem");
                    this.mlbDailyRedeem.color = Color.white;
                }
                else
                {
                    this.mlbDailyRedeem.text = NJGLocalization.GetBold("ui_qqhall_redeemed");
                    this.mlbDailyRedeem.color = new Color32(150, 150, 150, 150);
                }
            }
        }

        private bool CheckDailyRewardState()
        {
            // True only when Helper.IsToday returns a negative value for the last daily redeem
            // time, which enables the daily button.
            var seconds = Helper.IsToday(MonoSingleton<GameMgr>.Instance.MyInfo.QQHallDailyRedeemed);
            return (seconds < 0);
        }

        public void Clear()
        {
            for (int i = 0; i < mNewRewards.Count; ++i)
            {
                // Only the item objects are destroyed; the grids stay in place and are refilled by
                // Refresh.
                UnityEngine.Object.Destroy(mNewRewards[i].selfRoot);
            }
            for (int i = 0; i < mLevelRewards.Count; ++i)
            {
                UnityEngine.Object.Destroy(mLevelRewards[i].selfRoot);
            }
            for (int i = 0; i < mDailyRewards.Count; ++i)
            {
                UnityEngine.Object.Destroy(mDailyRewards[i].selfRoot);
            }
            mNewRewards.Clear();
            mLevelRewards.Clear();
            mDailyRewards.Clear();
        }

        public override void OnFinishedPopupHide()
        {
            base.OnFinishedPopupHide();

            // Marks the dialog as not initialised and removes it from the UI stack once the hide
            // animation ends.
            mInit = false;
            MonoSingleton<UIMgr>.Instance.PopUI();
        }

        public void OnLogout()
        {
            // Both server links are closed before the scene changes to the login screen.
            MonoSingleton<ServerProxyMgr>.Instance.DisconnectServer(ServerProxyMgr.eType.Lobby);
            MonoSingleton<ServerProxyMgr>.Instance.DisconnectServer(ServerProxyMgr.eType.Game);

            MonoSingleton<UIMgr>.Instance.ChangeScene("Login", "Login", "Prefab/UI/Scene/Login/UILogin.prefab"); //Login
        }
        private void OnChangeSceneLoadingStart()
        {
            // When a scene load begins, the dialog is removed from the UI stack and the lobby UI
            // is disabled.
            MonoSingleton<UIMgr>.Instance.PopUI();
            MonoSingleton<LobbyScene>.Instance.UILobby.OnDisableUI();
        }

        public void OnPrivacy()
        {
            MonoSingleton<UIMgr>.Instance.ShowPopupMessage("Privacy Button");
        }
        public void OnHelpCenter()
        {
            MonoSingleton<UIMgr>.Instance.ShowPopupMessage("HelpCenter Button");
        }

        /// <summary>
        /// The three redeem handlers only send the request; the matching On...Redeem events handle
        /// the reply.
        /// </summary>
        public void OnRedeemNewClick()
        {
            MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqQQHallRedeemNew();
        }

        public void OnRedeemLevelClick()
        {
            MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqQQHallRedeemLevel();
        }

        public void OnRedeemDailyClick()
        {
            MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqQQHallRedeemDaily();
        }

        void OnQQHallRedeemNew(UserInfo.sInvenInfo[] invens)
        {
            // The rebuild runs before the reward screen opens, so the button states already
            // reflect the new redeemed data.
            this.Refresh();
            ShowRewards(new List<UserInfo.sInvenInfo>(invens));
        }

        void OnQQHallRedeemLevel(ushort lv, UserInfo.sInvenInfo[] invens)
        {
            this.Refresh();
            ShowRewards(new List<UserInfo.sInvenInfo>(invens));
        }

        void OnQQHallRedeemDaily(UserInfo.sInvenInfo[] invens)
        {
            this.Refresh();
            ShowRewards(new List<UserInfo.sInvenInfo>(invens));
        }

        void ShowRewards(List<UserInfo.sInvenInfo> rewards)
        {
            // An empty reward list opens nothing. Otherwise the lobby UI is reinitialised and the
            // reward screen is pushed with the received items.
            if (rewards.Count > 0)
            {
                MonoSingleton<LobbyScene>.Instance.UILobby.OnInit();
                var uiRewardOpen = MonoSingleton<UIMgr>.Instance.PushUI<UIRewardOpen>("UIRewardOpen", "Prefab/UI/Scene/Lobby/UIRewardOpen.prefab");
                uiRewardOpen.SetShow(null, rewards);
            }
        }

    }

    /// <summary>
    /// Wraps one instantiated reward prefab and fills its portrait or currency icon and its count
    /// from a Reward.
    /// </summary>
    public class UIQQHallRewardItem
    {
        private GameObject mSelfRoot = null;
        public GameObject selfRoot
        {
            get { return mSelfRoot; }
            private set { mSelfRoot = value; }
        }

        private Reward mReward = null;
        private UISprite mPortrait = null;
        private UISprite mCurrency = null;
        private UILabel mNumber = null;

        static string prefab = @"Prefab/UI/Scene/Lobby/UIItems/UIQQHallRewardItem.prefab";
        public static UIQQHallRewardItem GetNew(GameObject parent)
        {
            var instance = new UIQQHallRewardItem();
            var temp = MonoSingleton<ResourceMgr>.Instance.Instantiate(prefab, false);
            // If instantiation returns null, selfRoot stays null, and Control then finds no
            // children for that item.
            if (null != temp)
            {
                instance.mSelfRoot = temp;
                temp.transform.localPosition = Vector3.zero;
                temp.transform.localScale = Vector3.one;
                // The position and scale are set before parenting, and Refresh sets the local
                // transform again after parenting.
                temp.transform.SetParent(parent.transform);
                temp.layer = parent.layer;
            }

            return instance;
        }

        public void SetData(Reward reward)
        {
            mReward = reward;
            if (mReward != null)
            {
                // Children are found by name on each call, so a prefab without portrait, currency
                // or number children breaks here.
                mPortrait = Control("portrait").GetComponent<UISprite>();
                mCurrency = Control("currency").GetComponent<UISprite>();
                mNumber = Control("number").GetComponent<UILabel>();

                GoodsType type = (GoodsType)mReward.Type;
                // Character and Dice show the material's icon from their own atlas in the
                // portrait, and Gold shows a fixed gold icon in the currency sprite. Other types
                // leave both sprites as they were, and only the count changes.
                switch (type)
                {
                case GoodsType.Character:
                    {
                        var material = MonoSingleton<GameMgr>.Instance.GameTableData.GetMaterial(mReward.SubType);
                        mPortrait.atlas = MonoSingleton<UIMgr>.Instance.CharacterPortrait;
                        mPortrait.spriteName = material.Icon;
                        mPortrait.gameObject.SetActive(true);
                        mCurrency.gameObject.SetActive(false);
                    }
                    break;
                case GoodsType.Gold:
                    {
                        mCurrency.gameObject.SetActive(true);
                        mPortrait.gameObject.SetActive(false);
                        mCurrency.atlas = MonoSingleton<UIMgr>.Instance.Lobby_New;
                        mCurrency.spriteName = "icon_gold";
                    }
                    break;
                case GoodsType.Dice:
                    {
                        var material = MonoSingleton<GameMgr>.Instance.GameTableData.GetMaterial(mReward.SubType);
                        mPortrait.atlas = MonoSingleton<UIMgr>.Instance.DiceIcon;
                        mPortrait.spriteName = material.Icon;
                        mPortrait.gameObject.SetActive(true);
                        mCurrency.gameObject.SetActive(false);
                    }
                    break;
                }

                // The count is written as X followed by the number, so 50 shows as X50.
                mNumber.text = string.Format("X{0}", reward.Number);
            }
        }

        protected GameObject Control(string name)
        {
            if (null == mSelfRoot)
                return null;
            return Control(mSelfRoot, name);
        }

        protected GameObject Control(GameObject parent, string name, bool IncludeInactive = true)
        {
            if (null == parent)
                return null;

            // The search is case-insensitive, includes inactive children by default, and covers
            // the parent itself, returning the first match in GetComponentsInChildren order.
            Transform[] children = parent.GetComponentsInChildren<Transform>(IncludeInactive);
            foreach (var child in children)
            {
                if (string.Compare(child.name, name, true) == 0)
                    return child.gameObject;
            }
            return null;
        }
    }
}
