// The game's own box information dialog: what a box holds and what can be done with it now
// (start unlocking it, open it at once for diamonds, or buy it in the shop).
using System.Collections;
using UnityEngine;

namespace DiceClient
{
    /// <summary>
    /// Opened by the chest slots (UIBoxMgr.OpenBox) and by the shop's box offers
    /// (UIShopMgr.OnBuyItem). It shows the box's name, icon, arena, gold range and card counts,
    /// and one or two actions:
    /// - a locked box while no other box is unlocking (Type.Instant): unlock it, or open it at
    ///   once for diamonds;
    /// - a box that is unlocking, or a locked box while another one is unlocking: open it at once
    ///   for diamonds;
    /// - a shop box (Type.Buy): buy it at the price of its shop slot.
    /// An action closes the dialog and sends the request; the reply's handlers update the slots
    /// and show the box opening.
    /// </summary>
    public class UIBoxOpenInfomation : UIDialog
    {
        public enum Type
        {
            /// <summary>A locked box that may start unlocking.</summary>
            Instant,
            /// <summary>A box offered in the shop.</summary>
            Buy,
            /// <summary>A box that is unlocking, or that cannot start while another one is.</summary>
            Wait,
        }

        public UISprite spBoxIcon;
        public UILabel lbBoxName;
        public UILabel lbArena;
        public UILabel lbGold;
        public UILabel lbCardCount;
        public UILabel lbRareCount;
        public UILabel lbEpicCount;
        public UILabel lbLegendCount;
        public UILabel lbTime;

        public GameObject btnUnlock;
        public GameObject btnOpenNow;
        public UILabel lbOpenNowPrice;
        public GameObject btnBuy;
        public UISprite spBuyPriceIcon;
        public UILabel lbBuyPrice;

        private Type mType;
        private int mSlot;
        private int mBoxID;
        private RewardBoxTable.Base.Param mBoxData;
        private int mBuyPriceType;
        private int mBuyPrice;
        private int mOpenNowPrice;
        private bool mIsSent;

        /// <summary>
        /// A box in the player's slots: unlocking, or locked while another is unlocking.
        /// </summary>
        public void SetShow(UserInfo.sTimeBoxInfo boxInfo, bool bWaitNow)
        {
            Set(Type.Wait, (int)boxInfo.slot, boxInfo.boxID);
        }

        /// <summary>
        /// Instant: a locked box of slot boxSlot. Buy: the shop's box boxID offered at shop slot
        /// boxSlot.
        /// </summary>
        public void SetShow(Type type, int boxSlot, int boxID)
        {
            Set(type, boxSlot, boxID);
        }

        private void Set(Type type, int slot, int boxID)
        {
            mType = type;
            mSlot = slot;
            mBoxID = boxID;
            mIsSent = false;
            mBoxData = MonoSingleton<GameMgr>.Instance.GameTableData.GetBoxInfo(boxID);

            OnInit();
            SetBoxInfo();
            SetActions();
            OnShow();

            StopCoroutine("IEUpdateTime");
            if (mType == Type.Wait)
                StartCoroutine("IEUpdateTime");
        }

        private void SetBoxInfo()
        {
            if (mBoxData == null)
                return;

            lbBoxName.text = NJGLocalization.GetBold(mBoxData.Name);
            spBoxIcon.spriteName = mBoxData.Icon;
            lbArena.text = Helper.Bold(string.Format(NJGLocalization.Get("ui_arena"), mBoxData.Channel));
            lbGold.text = Helper.Bold(mBoxData.GoldMin.ToString("n0") + " - " + mBoxData.GoldMax.ToString("n0"));
            lbCardCount.text = Helper.Bold("x" + mBoxData.TotalCardQty);
            lbRareCount.text = Helper.Bold("x" + mBoxData.RareQty);
            lbEpicCount.text = Helper.Bold("x" + mBoxData.EpicQty);
            lbLegendCount.text = Helper.Bold("x" + mBoxData.LegendQty);
            lbTime.text = Helper.Bold(Helper.MinuteTimeStringWithColon(mBoxData.OpenTime));
        }

        private void SetActions()
        {
            NGUITools.SetActive(btnUnlock, mType == Type.Instant);
            NGUITools.SetActive(btnOpenNow, mType == Type.Instant || mType == Type.Wait);
            NGUITools.SetActive(btnBuy, mType == Type.Buy);

            if (mType == Type.Buy)
            {
                SetBuyPrice();
            }
            else
            {
                UpdateOpenNowPrice();
            }
        }

        /// <summary>
        /// The price of the shop slot in the player's arena, as LobbyServerProxy.ReqShopBoxBuy
        /// charges it.
        /// </summary>
        private void SetBuyPrice()
        {
            mBuyPriceType = 0;
            mBuyPrice = 0;

            ShopTable.BoxList.Param boxPrice = MonoSingleton<GameMgr>.Instance.GameTableData.ShopData.BoxLists.Find(x => x.Channel == MonoSingleton<GameMgr>.Instance.MyInfo.Channel);
            if (boxPrice != null)
            {
                switch (mSlot)
                {
                    case 0:
                        mBuyPriceType = boxPrice.Box1PriceType;
                        mBuyPrice = boxPrice.Box1Price;
                        break;
                    case 1:
                        mBuyPriceType = boxPrice.Box2PriceType;
                        mBuyPrice = boxPrice.Box2Price;
                        break;
                    case 2:
                        mBuyPriceType = boxPrice.Box3PriceType;
                        mBuyPrice = boxPrice.Box3Price;
                        break;
                    case 3:
                        mBuyPriceType = boxPrice.Box4PriceType;
                        mBuyPrice = boxPrice.Box4Price;
                        break;
                }
            }

            spBuyPriceIcon.spriteName = ((PriceType)mBuyPriceType == PriceType.Gold) ? "icon_gold" : "icon_dia";
            lbBuyPrice.text = Helper.Bold(mBuyPrice.ToString("n0"));
            lbBuyPrice.color = MonoSingleton<GameMgr>.Instance.MyInfo.IsEnoughPrice(mBuyPriceType, mBuyPrice, false) ? Color.white : Helper.WarningColor;
        }

        /// <summary>
        /// One diamond per started 6 minutes: of the whole unlock time for a locked box, of the
        /// time left for an unlocking one. Box 1000 opens for nothing, as in the chest slots.
        /// </summary>
        private void UpdateOpenNowPrice()
        {
            float minutes = (mBoxData != null) ? mBoxData.OpenTime : 0f;

            UserInfo.sTimeBoxInfo boxInfo = MonoSingleton<GameMgr>.Instance.MyInfo.GetBoxBySlotNum(mSlot);
            if (boxInfo != null && boxInfo.GetState() == UserInfo.sTimeBoxInfo.State.Wait)
            {
                System.TimeSpan span = Helper.GetDateTime(boxInfo.openDate).Subtract(MonoSingleton<GameMgr>.Instance.MyInfo.Now);
                minutes = (float)span.TotalMinutes;
                lbTime.text = Helper.Bold(Helper.TimeStringWithColon(span));
            }

            mOpenNowPrice = Mathf.Max(0, Mathf.CeilToInt(minutes / 6f));
            if (mBoxID == 1000)
                mOpenNowPrice = 0;

            lbOpenNowPrice.text = Helper.Bold(mOpenNowPrice.ToString("n0"));
            lbOpenNowPrice.color = MonoSingleton<GameMgr>.Instance.MyInfo.IsEnoughPrice((int)PriceType.Dia, mOpenNowPrice, false) ? Color.white : Helper.WarningColor;
        }

        private IEnumerator IEUpdateTime()
        {
            WaitForSeconds wait = new WaitForSeconds(1.0f);
            while (true)
            {
                yield return wait;

                UserInfo.sTimeBoxInfo boxInfo = MonoSingleton<GameMgr>.Instance.MyInfo.GetBoxBySlotNum(mSlot);
                if (boxInfo == null || boxInfo.GetState() == UserInfo.sTimeBoxInfo.State.Openable)
                {
                    // The box finished unlocking (or left its slot): the slot itself opens it now.
                    OnBtnClose();
                    yield break;
                }
                UpdateOpenNowPrice();
            }
        }

        /// <summary>
        /// Starts unlocking the box (Type.Instant only).
        /// </summary>
        public void OnBtnUnlock()
        {
            if (mIsSent || mType != Type.Instant)
                return;
            mIsSent = true;

            OnBtnClose();
            MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqTimeBoxUnlock((sbyte)mSlot, mBoxID);
        }

        /// <summary>
        /// Opens the box at once for diamonds; with too few the shortage popup is shown and the
        /// dialog stays.
        /// </summary>
        public void OnBtnOpenNow()
        {
            if (mIsSent || mType == Type.Buy)
                return;

            UpdateOpenNowPrice();
            if (!MonoSingleton<GameMgr>.Instance.MyInfo.IsEnoughPrice((int)PriceType.Dia, mOpenNowPrice, true))
                return;
            mIsSent = true;

            OnBtnClose();
            MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqTimeBoxOpen((sbyte)mSlot, mBoxID, mOpenNowPrice);
        }

        /// <summary>
        /// Buys the shop box (Type.Buy only); the proxy checks the price and shows the shortage
        /// popup itself.
        /// </summary>
        public void OnBtnBuy()
        {
            if (mIsSent || mType != Type.Buy)
                return;

            if (!MonoSingleton<GameMgr>.Instance.MyInfo.IsEnoughPrice(mBuyPriceType, mBuyPrice, true))
                return;
            mIsSent = true;

            OnBtnClose();
            MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqShopBoxBuy((sbyte)mSlot, mBoxID);
        }

        public override void OnDisableUI()
        {
            base.OnDisableUI();
            StopCoroutine("IEUpdateTime");
        }

        public override void OnFinishedPopupHide()
        {
            base.OnFinishedPopupHide();

            MonoSingleton<UIMgr>.Instance.PopUI();
        }
    }
}
