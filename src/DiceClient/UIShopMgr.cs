/*
 * Runs a lobby shop dialog with four tabs: boxes, diamonds, gold and a rotating card-item list.
 * SetShow records the tab and resets the scroll flags, then OnInit builds the item views once
 * through PreLoad and dispatches to the tab method chosen by shopType. Each tab method activates
 * its own content root, hides the other three and fills fixed slots or a reusable grid from the
 * shop tables in GameMgr's table data. Item clicks come back through OnBuyItem, and server replies
 * arrive as subscribed events whose handlers re-run OnInit, update the local user currency and
 * animate the money labels. Every tab switch and the close handler stop both named timer
 * coroutines before starting at most one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace DiceClient
{

    public class UIShopMgr : UIDialog
    {
        /// <summary>
        /// Sets the size of the gold and card slot arrays. OnGoldShop reads goldList[i] for each
        /// gold slot, so GoldLists must hold at least this many rows. IEShopItemList indexes
        /// lCardtem by position in shopIndex, so the server list must not be longer than this
        /// value. PreLoad sizes the arrays once, so changing the value later does not resize them.
        /// </summary>
        public static int MAX_FIXEDITEM_SLOT = 3;
        /// <summary>
        /// OnBoxShop fills slots 0, 1 and 2 by hand. A value below 3 makes those writes run past
        /// the array, and a value above 3 leaves the extra slots without data.
        /// </summary>
        public static int MAX_BOXITEM_COUNT = 3;

        /// <summary>
        /// OnBuyItem indexes this table with data.ID - 1, so dia list Index 1 maps to element 0 and
        /// Index 6 maps to element 5. Any Index outside 1..6 falls outside the six entries.
        /// </summary>
        public static readonly string[] DiamondPurchaseUnityIAP =
        {
        "com.velrafen.dice.dialist_1",
        "com.velrafen.dice.dialist_2",
        "com.velrafen.dice.dialist_3",
        "com.velrafen.dice.dialist_4",
        "com.velrafen.dice.dialist_5",
        "com.velrafen.dice.dialist_6",
        };

        /// <summary>
        /// Six entries in the same one-based order as the dia list Index.
        /// </summary>
        public static readonly string[] DiamondPurchaseGooglePlay =
        {
        "com.velrafen.dice.dialist_1",
        "com.velrafen.dice.dialist_2",
        "com.velrafen.dice.dialist_3",
        "com.velrafen.dice.dialist_4",
        "com.velrafen.dice.dialist_5",
        "com.velrafen.dice.dialist_6",
        };

        /// <summary>
        /// Six entries in the same one-based order as the dia list Index.
        /// </summary>
        public static readonly string[] DiamondPurchaseAppleGamecenter =
        {
        "com.VelraFen.DiceMaster.dialist_1",
        "com.VelraFen.DiceMaster.dialist_2",
        "com.VelraFen.DiceMaster.dialist_3",
        "com.VelraFen.DiceMaster.dialist_4",
        "com.VelraFen.DiceMaster.dialist_5",
        "com.VelraFen.DiceMaster.dialist_6",
        };

        /// <summary>
        /// OnInit dispatches on this value and UpdateTime_Box checks it every tick.
        /// OnShopItemRefreshBtn acts only while it is Normal. Each tab method overwrites it, so it
        /// always names the tab last drawn.
        /// </summary>
        public ShopType shopType = ShopType.Normal;

        // 상점선택 UI 
        public UIToggle tgBox;
        public UIToggle tgDia;
        public UIToggle tgGold;
        public UIToggle tgItem;
        //
        public ShopCardBuyWindow uiShopCardBuyWindow;
        public UnityEngine.GameObject bluevipRoot;
        // GOLD 상점에 표시 될 골드/다이아 표시할 UI
        public UnityEngine.GameObject goGold;
        public UnityEngine.GameObject goDia;

        public UILabel lbGold;
        public UILabel lbDia;

        // 아이템 상점 새로고침 UI 
        public UILabel lbRefreshItemDia;
        public UILabel lbRefreshItemTimeDec;

        // Shop 종류별 컨텐츠 UI  
        public UnityEngine.GameObject uiBoxDiaShop;
        public UnityEngine.GameObject uiDiaDiaShop;
        public UnityEngine.GameObject uiGoldShop;
        public UnityEngine.GameObject uiItemShop;

        // BOX 상점
        public UIScrollView boxScrollView;
        public UIGrid boxGrid;
        private GameObject goShopBoxItem;

        // Dia 상점
        public UIReuseScrollView diaScrollView;
        public UIReuseGrid diaGrid;
        private GameObject goShopDiaItem;

        // 아이템 상점 UI 
        public UIGrid cardShopGrid;

        public UIGrid goldShopGrid;

        private UIFreeBoxItem freeBoxItem;
        private UIShopItem[] lBoxItem;
        private UIShopItem[] lGoldItem;
        private UIShopItem[] lCardtem;
        /// <summary>
        /// Stays false until the first NeedRefreshItemList call, which sets it and returns true
        /// unconditionally. As a result, the first entry to the card tab always asks the server for
        /// a fresh list. PreLoad clears it only before the first load.
        /// </summary>
        private bool bRefresh = false;
        /// <summary>
        /// While true, IEShopItemList plays the renew animation on every card and waits before
        /// swapping the data. IEShopItemList clears it at its end. OnShopItemRefresh sets it, and
        /// so does NeedRefreshItemList when the list has expired and the card shop is not marked
        /// visited.
        /// </summary>
        private bool bChangeCardItem;       // 아이템 상점 최초 입장.
        /// <summary>
        /// True for the whole run of IEShopItemList. OnBuyItem and OnShopItemRefreshBtn return
        /// early while it is set, so a purchase can't target a slot whose data is being swapped.
        /// OnFinishedPopupHide also clears it.
        /// </summary>
        private bool bChangeAnimPlaying;    // 리뉴얼 스위칭 애니메이션 처리.
        /// <summary>
        /// SetShow sets this and OnInit consumes it once, so only the first draw after opening
        /// resets both scroll views. Later redraws triggered by server replies keep the user's
        /// scroll position.
        /// </summary>
        private bool mIsResetScrollView; // 상점을 처음 들어왔을 때 스크롤뷰를 맨 처음으로 옮기도록 설정.
        /// <summary>
        /// Set by SetShow and cleared by OnDiaShop after snapping the dia scroll view once.
        /// </summary>
        private bool mIsFirstDiaPanel;      // 다이아 상점에 첫번째 진입.
        /// <summary>
        /// Set by SetShow and cleared by OnBoxShop after snapping the box scroll view once.
        /// </summary>
        private bool mIsFirstBoxPanel;      // 상자 상점에 첫번째 진입.

        /// <summary>
        /// Maps each server reply event to its handler. The item-buy event carries the request
        /// type, and OnShopItemBuy reads shopSlot from it to find the bought card.
        /// </summary>
        public override void OnConnectEvents()
        {
            base.OnConnectEvents();
            Events.Subscribe(EventEnum.OnFinishBoxOpen, FinishOpenBox);  // 박스 오픈을 마침.
            Events.Subscribe<ResShopDiaBuy>(EventEnum.OnShopDiaBuy, OnShopDiaBuy);
            Events.Subscribe<ResShopGoldBuy>(EventEnum.OnShopGoldBuy, OnShopGoldBuy);
            Events.Subscribe<ReqShopItemBuy>(EventEnum.OnShopItemBuy, OnShopItemBuy);
            Events.Subscribe(EventEnum.OnShopItemList, OnShopItemList);
            Events.Subscribe(EventEnum.OnShopItemRefresh, OnShopItemRefresh);
        }

        #region Preload
        /// <summary>
        /// Builds every item view one time, guarded by IsLoad. Box, gold and card views are created
        /// as scene objects under their grids. The dia tab gets a single template instance that the
        /// reuse grid clones into cells. The card buy window is initialised before IsLoad is set.
        /// </summary>
        public void PreLoad()
        {
            if (IsLoad == true)
            {
                return;
            }

            bRefresh = false;

            // The free box view and the box slot views are created together under this one null
            // check, so they exist or are missing as a pair.
            if (freeBoxItem == null)
            {
                GameObject goFreeBoxItem = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/UI/Scene/Lobby/UIItems/UIShopItem_FreeBox.prefab", false);
                freeBoxItem = goFreeBoxItem.GetComponent<UIFreeBoxItem>();
                Transform freeBoxTr = goFreeBoxItem.transform;
                // Each view is parented to the grid, then its local transform is reset and the
                // grid's layer copied. This keeps it inside the grid's panel at unit scale until
                // boxGrid.Reposition lays it out.
                freeBoxTr.parent = boxGrid.transform;
                freeBoxTr.localPosition = Vector3.zero;
                freeBoxTr.localRotation = Quaternion.identity;
                freeBoxTr.localScale = Vector3.one;
                goFreeBoxItem.layer = boxGrid.gameObject.layer;

                lBoxItem = new UIShopItem[MAX_BOXITEM_COUNT];
                for (int i = 0; i < MAX_BOXITEM_COUNT; i++)
                {
                    goFreeBoxItem = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/UI/Scene/Lobby/UIItems/UIShopItem.prefab", false);
                    lBoxItem[i] = goFreeBoxItem.GetComponent<UIShopItem>();
                    freeBoxTr = goFreeBoxItem.transform;
                    freeBoxTr.parent = boxGrid.transform;
                    freeBoxTr.localPosition = Vector3.zero;
                    freeBoxTr.localRotation = Quaternion.identity;
                    freeBoxTr.localScale = Vector3.one;
                    goFreeBoxItem.layer = boxGrid.gameObject.layer;
                }
            }

            if (goShopDiaItem == null)
            {
                // This instance is not parented here. It is only handed to the reuse grid as the
                // cell template, and the grid places the cells itself.
                goShopDiaItem = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/UI/Scene/Lobby/UIItems/UIShopItem.prefab", true);
            }

            diaGrid.m_ScrollViewPrefab = goShopDiaItem;
            // Runs only on the first load because of the IsLoad early return. OnDiaShop clears and
            // adds items afterwards.
            diaGrid.InitData(null);


            if (lGoldItem == null)
            {
                lGoldItem = new UIShopItem[MAX_FIXEDITEM_SLOT];
                for (int i = 0; i < MAX_FIXEDITEM_SLOT; i++)
                {
                    GameObject go = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/UI/Scene/Lobby/UIItems/UIShopItem.prefab", false);
                    lGoldItem[i] = go.GetComponent<UIShopItem>();
                    Transform tr = go.transform;
                    tr.parent = goldShopGrid.transform;
                    tr.localPosition = Vector3.zero;
                    tr.localRotation = Quaternion.identity;
                    tr.localScale = Vector3.one;
                    go.layer = goldShopGrid.gameObject.layer;
                }
            }

            if (lCardtem == null)
            {
                lCardtem = new UIShopItem[MAX_FIXEDITEM_SLOT];
                for (int i = 0; i < MAX_FIXEDITEM_SLOT; i++)
                {
                    GameObject go = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/UI/Scene/Lobby/UIItems/UIShopItem_Card.prefab", false);
                    lCardtem[i] = go.GetComponent<UIShopItem>();
                    Transform tr = go.transform;
                    tr.parent = cardShopGrid.transform;
                    tr.localPosition = Vector3.zero;
                    tr.localRotation = Quaternion.identity;
                    tr.localScale = Vector3.one;
                    go.layer = cardShopGrid.gameObject.layer;
                }
            }

            uiShopCardBuyWindow.Init();

            IsLoad = true;
        }
        #endregion

        /// <summary>
        /// Entry point for opening the shop; the default tab is Box. The money labels jump straight
        /// to the current values without rolling. All three first-entry flags are raised before
        /// OnInit so the first draw resets and snaps the scroll views.
        /// </summary>
        public void SetShow(ShopType _shopType = ShopType.Box)
        {
            shopType = _shopType;

            UpdateMoneyInfo();

            mIsResetScrollView = true;
            mIsFirstBoxPanel = true;
            mIsFirstDiaPanel = true;

            OnInit();
            OnShow();
        }

        /// <summary>
        /// Also serves as the redraw routine for the purchase and refresh handlers and for the card
        /// timer. Each call re-runs the method of the current tab, which refills that tab's slots
        /// from the tables and user info.
        /// </summary>
        public override void OnInit()
        {
            base.OnInit();
            PreLoad();

            // 각 상점의 스크롤 포지션을 위로 올린다.
            if (mIsResetScrollView)
            {
                boxScrollView.ResetPosition();
                diaScrollView.ResetPosition();
            }

            switch (shopType)
            {
                case ShopType.Normal:
                    OnItemShop();
                    break;
                case ShopType.Box:
                    OnBoxShop();
                    break;
                case ShopType.Dia:
                    OnDiaShop();
                    break;
                case ShopType.Gold:
                    OnGoldShop();
                    break;
            }

            // Cleared after the first draw so later OnInit calls leave the scroll views where they
            // are.
            mIsResetScrollView = false;

            // The blue VIP root is shown only when GameMgr reports the QQHALL platform channel.
            bluevipRoot.gameObject.SetActive(MonoSingleton<GameMgr>.Instance.Platform == EChannel.QQHALL);
        }

        #region Update Time

        /// <summary>
        /// Polls once per second until NeedRefreshItemList returns true, then calls OnInit once and
        /// ends. On the card tab that call reaches OnItemShop, which restarts this coroutine and
        /// asks for a new list. Other tab methods stop it by name first, so it never fires while
        /// another tab is showing.
        /// </summary>
        IEnumerator UpdateTime_Normal()
        {
            bool needRefresh = false;
            while (true)
            {
                yield return new WaitForSeconds(1.0f);
                needRefresh = NeedRefreshItemList();
                if (needRefresh == true)
                {
                    break;
                }
            }

            if (needRefresh == true)
            {
                OnInit();
            }
        }

        /// <summary>
        /// Redraws the free box countdown from FreeBoxDate every second while the box tab is
        /// current. The loop never ends on its own and is stopped only by name.
        /// </summary>
        IEnumerator UpdateTime_Box()
        {
            while (true)
            {
                yield return new WaitForSeconds(1.0f);
                if (shopType == ShopType.Box)
                {
                    freeBoxItem.Set(MonoSingleton<GameMgr>.Instance.MyInfo.FreeBoxDate);
                }
            }
        }
        #endregion

        /// <summary>
        /// With rollEffect, each label animates toward the new MyInfo value through MoveToTime.
        /// Without it, InitValue sets the value at once. The purchase handlers update MyInfo first
        /// and then roll.
        /// </summary>
        public void UpdateMoneyInfo(bool rollEffect = false)
        {
            if (rollEffect == true)
            {
                lbGold.GetComponent<NumberRollEffect>().MoveToTime(MonoSingleton<GameMgr>.Instance.MyInfo.Gold);
                lbDia.GetComponent<NumberRollEffect>().MoveToTime(MonoSingleton<GameMgr>.Instance.MyInfo.Dia);
            }
            else
            {
                lbGold.GetComponent<NumberRollEffect>().InitValue(MonoSingleton<GameMgr>.Instance.MyInfo.Gold);
                lbDia.GetComponent<NumberRollEffect>().InitValue(MonoSingleton<GameMgr>.Instance.MyInfo.Dia);
            }
        }

        /// <summary>
        /// Immediate user-info refreshes only touch the money labels, without the roll effect.
        /// </summary>
        public override void SetImmedUserInfo()
        {
            UpdateMoneyInfo();
        }


        //---------------------------
        // BoxDia
        public void OnBoxShop()
        {
            // Unity stops only coroutines that were started by the same string name this way,
            // which is why both timers are started with their names as strings.
            StopCoroutine("UpdateTime_Normal");
            StopCoroutine("UpdateTime_Box");
            StartCoroutine("UpdateTime_Box");

            shopType = ShopType.Box;
            tgBox.value = true;

            NGUITools.SetActive(uiBoxDiaShop.gameObject, true);
            NGUITools.SetActive(uiDiaDiaShop.gameObject, false);
            NGUITools.SetActive(uiGoldShop.gameObject, false);
            NGUITools.SetActive(uiItemShop.gameObject, false);

            // Resets any running animation on the free box view before redrawing its countdown.
            freeBoxItem.StopAllAnim();
            freeBoxItem.Set(MonoSingleton<GameMgr>.Instance.MyInfo.FreeBoxDate);

            int slot = 0;
            UIShopItemData data = null;

            int userChannel = MonoSingleton<GameMgr>.Instance.MyInfo.Channel;
            // BoxLists must hold a row for the user's channel, because its three box fields are
            // read directly below.
            ShopTable.BoxList.Param box = MonoSingleton<GameMgr>.Instance.GameTableData.ShopData.BoxLists.Find((param) => param.Channel == userChannel);

            slot = 0;
            // Slots 0..2 map to Box1..Box3. The box id becomes data.ID and the slot becomes
            // data.slot; OnBuyItem passes both to the box info dialog.
            data = new UIShopItemData(slot, box.Box1, 0, -1, ShopType.Box, (PriceType)box.Box1PriceType, box.Box1Price, 0, string.Empty, OnBuyItem);
            lBoxItem[slot].SetItemData(data);
            lBoxItem[slot].UpdateData();
            ++slot;

            data = new UIShopItemData(slot, box.Box2, 0, -1, ShopType.Box, (PriceType)box.Box2PriceType, box.Box2Price, 0, string.Empty, OnBuyItem);
            lBoxItem[slot].SetItemData(data);
            lBoxItem[slot].UpdateData();
            ++slot;

            data = new UIShopItemData(slot, box.Box3, 0, -1, ShopType.Box, (PriceType)box.Box3PriceType, box.Box3Price, 0, string.Empty, OnBuyItem);
            lBoxItem[slot].SetItemData(data);
            lBoxItem[slot].UpdateData();
            ++slot;

            // The grid is laid out only after all three slots have data.
            boxGrid.Reposition();
            if (mIsFirstBoxPanel == true)
            {
                // Moves the scroll view to the local origin once per SetShow. The spring component
                // is disabled right after, so it does not keep pulling the view back when the user
                // scrolls.
                SpringPanel springPanel = SpringPanel.Begin(boxScrollView.gameObject, new Vector3(0, 0, 0), 10);
                springPanel.Init();
                springPanel.SetEndPosition();
                springPanel.enabled = false;
                mIsFirstBoxPanel = false;
            }
        }

        // DiaShop
        public void OnDiaShop()
        {
            StopCoroutine("UpdateTime_Normal");
            StopCoroutine("UpdateTime_Box");
            shopType = ShopType.Dia;
            tgDia.value = true;

            NGUITools.SetActive(uiBoxDiaShop.gameObject, false);
            NGUITools.SetActive(uiDiaDiaShop.gameObject, true);
            NGUITools.SetActive(uiGoldShop.gameObject, false);
            NGUITools.SetActive(uiItemShop.gameObject, false);

            // The grid is cleared and rebuilt on every visit, one item per DiaLists row.
            // UpdateAllCellData then pushes the data into the visible cells.
            diaGrid.ClearItem(false);
            UIShopItemData data = null;
            List<ShopTable.DiaList.Param> diaList = MonoSingleton<GameMgr>.Instance.GameTableData.ShopData.DiaLists;
            string sBonus;
            for (int i = 0; i < diaList.Count; ++i)
            {
                GoodsTable.Base.Param goods = MonoSingleton<GameMgr>.Instance.GameTableData.GoodsData.FindBase(diaList[i].GoodsID);
                sBonus = string.Empty;
                // A bonus line appears only for a positive bonus. For example, a bonus of 50 fills
                // {0} of the localized format with 50, and a bonus of 0 leaves the line empty.
                if (goods.Bonus > 0)
                {
                    sBonus = string.Format(NJGLocalization.Get("ui_shop_dia_bonusdia"), goods.Bonus);
                }

                // goods.Amount goes into the field that OnBuyItem reads as boughtCnt, so the
                // confirm text and the QQ recharge URL show the diamond amount. The row Index
                // becomes data.ID, which is used for the product table lookup.
                data = new UIShopItemData(i, diaList[i].Index, goods.Amount, -1, ShopType.Dia, PriceType.Real, goods.Price, goods.Bonus, sBonus, OnBuyItem);
                diaGrid.AddItem(data, false);
            }
            diaGrid.UpdateAllCellData();

            // 1넘버 다이아 상점 위치에 진입시 스프링.
            if (mIsFirstDiaPanel == true)
            {
                SpringPanel springPanel = SpringPanel.Begin(diaScrollView.gameObject, new Vector3(0, 0, 0), 10);
                springPanel.Init();
                springPanel.SetEndPosition();
                springPanel.enabled = false;
                mIsFirstDiaPanel = false;
            }
        }


        public void OnGoldShop()
        {
            StopCoroutine("UpdateTime_Normal");
            StopCoroutine("UpdateTime_Box");
            shopType = ShopType.Gold;
            tgGold.value = true;

            NGUITools.SetActive(uiBoxDiaShop.gameObject, false);
            NGUITools.SetActive(uiDiaDiaShop.gameObject, false);
            NGUITools.SetActive(uiGoldShop.gameObject, true);
            NGUITools.SetActive(uiItemShop.gameObject, false);

            UIShopItemData data = null;
            List<ShopTable.GoldList.Param> goldList = MonoSingleton<GameMgr>.Instance.GameTableData.ShopData.GoldLists;
            // Iterates over the fixed slot count rather than goldList.Count. Only the first three
            // GoldLists rows are shown, and fewer rows would be read out of range.
            for (int i = 0; i < lGoldItem.Length; ++i)
            {
                data = new UIShopItemData(i, goldList[i].Index, goldList[i].Gold, -1, ShopType.Gold, (PriceType)goldList[i].PriceType, goldList[i].Price, 0, string.Empty, OnBuyItem);
                lGoldItem[i].SetItemData(data);
                lGoldItem[i].UpdateData();
            }
        }

        /// <summary>
        /// Returns true on the first call of the dialog's life. After that, it returns true only
        /// when the server end date converted by Helper.GetDateTime is earlier than MyInfo.Now. If
        /// the shop is not marked visited at that moment, it also queues the renew animation.
        /// </summary>
        bool NeedRefreshItemList()
        {
            if (bRefresh == true)
            {
                var cardItemLastTime = Helper.GetDateTime(MonoSingleton<GameMgr>.Instance.MyInfo.regularChangeItemInfo.endDate);
                if (cardItemLastTime < MonoSingleton<GameMgr>.Instance.MyInfo.Now)
                {
                    bRefresh = true;
                    if (MonoSingleton<GameMgr>.Instance.MyInfo.IsVisitedCardShop == false)
                    {
                        bChangeCardItem = true;
                    }
                    return true;
                }
            }
            else
            {
                bRefresh = true;
                return true;
            }
            return false;
        }

        public void OnItemShop()
        {
            // Marked visited before the refresh check, so an expiry noticed from this path does
            // not queue the renew animation.
            MonoSingleton<GameMgr>.Instance.MyInfo.IsVisitedCardShop = true;
            StopCoroutine("UpdateTime_Normal");
            StopCoroutine("UpdateTime_Box");
            StartCoroutine("UpdateTime_Normal");
            shopType = ShopType.Normal;

            if (NeedRefreshItemList() == true)
            {
                // On a server build, the redraw happens when the list reply raises the
                // OnShopItemList event.
                if (AppMgr.Instance.ConfigData.standAlone == false)
                    MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqShopItemList();
            }
            else
            {
                // No refresh is due, so the cached regularChangeItemInfo is drawn directly.
                OnShopItemList();
            }
        }


        public void OnShopItemList()
        {
            StartCoroutine(IEShopItemList());
        }

        /// <summary>
        /// Runs without any yield when no renew is queued, so StartCoroutine finishes the whole
        /// redraw before returning. When a renew is queued, the new data is swapped in 0.16 s after
        /// the animation starts, and input stays blocked until most of the clip has played.
        /// </summary>
        public IEnumerator IEShopItemList()
        {
            bChangeAnimPlaying = true;
            float cardChangeTime = 0.16f;

            tgItem.value = true;
            NGUITools.SetActive(uiBoxDiaShop.gameObject, false);
            NGUITools.SetActive(uiDiaDiaShop.gameObject, false);
            NGUITools.SetActive(uiGoldShop.gameObject, false);
            NGUITools.SetActive(uiItemShop.gameObject, true);

            UserInfo.sShopItemInfo shopInfoes = MonoSingleton<GameMgr>.Instance.MyInfo.regularChangeItemInfo;
            // Any previous card animation and selection highlight is cleared on each slot the
            // server list covers.
            for (int i = 0; i < shopInfoes.shopIndex.Length; i++)
            {
                Helper.StopInit(lCardtem[i].cardItem.anim);
                lCardtem[i].cardItem.spSelectBG.gameObject.SetActive(false);
            }

            if (bChangeCardItem)
            {
                for (int i = 0; i < lCardtem.Length; i++)
                {
                    lCardtem[i].cardItem.PlayAnim("CardItemRenew");
                }
                yield return new WaitForSeconds(cardChangeTime);
            }

            UIShopItemData data = null;
            for (int i = 0; i < shopInfoes.shopIndex.Length; i++)
            {
                // Each server shop index is matched to its ItemLists row. The bought count is read
                // at the same position i, so the two server arrays must line up.
                ShopTable.ItemList.Param item = MonoSingleton<GameMgr>.Instance.GameTableData.ShopData.ItemLists.Find((param) => param.ShopIndex == shopInfoes.shopIndex[i]);
                int boughtCnt = MonoSingleton<GameMgr>.Instance.MyInfo.regularChangeItemInfo.boughtCnt[i];
                data = new UIShopItemData(i, item.ShopIndex, boughtCnt, item.MaxQty, ShopType.Normal,
                                    (PriceType)item.PriceType, item.Price, 0, string.Empty, OnBuyItem);
                lCardtem[i].SetItemData(data);
                lCardtem[i].UpdateData();
            }

            var refreshTime = Helper.GetDateTime(shopInfoes.endDate).ToLocalTime();


            // The refresh price is read from the shop config under NormalShopRefreshPrice.
            int nNeedDia = MonoSingleton<GameMgr>.Instance.GameTableData.Config.FindShop("NormalShopRefreshPrice").Value;

            lbRefreshItemDia.text = Helper.Bold(nNeedDia.ToString());
            // Shown in red (FF5858) when IsEnoughPrice with price type 1 fails, and in white
            // otherwise.
            if (!MonoSingleton<GameMgr>.Instance.MyInfo.IsEnoughPrice(1, nNeedDia))
            {
                lbRefreshItemDia.text = Helper.ColoredString(lbRefreshItemDia.text, new Color32(0xFF, 0x58, 0x58, 0xFF));
            }
            else
            {
                lbRefreshItemDia.text = Helper.ColoredString(lbRefreshItemDia.text, new Color32(0xFF, 0xFF, 0xFF, 0xFF));
            }
            lbRefreshItemTimeDec.text = NJGLocalization.GetBold("ui_shop_nextrenewaltime");

            if (bChangeCardItem)
            {
                bChangeCardItem = false;
                // Waits 70 percent of what remains of the clip. For example, a 1.0 s clip gives
                // (1.0 - 0.16) * 0.7 = 0.588 s, so input is blocked for about 0.75 s in total.
                var wait = lCardtem[0].cardItem.anim["CardItemRenew"].length - cardChangeTime;
                yield return new WaitForSeconds(wait * 0.7f);
            }

            bChangeAnimPlaying = false;
        }

        /// <summary>
        /// Receives clicks from every shop slot. Clicks are dropped while the card swap animation
        /// runs, and stand-alone mode does nothing. The branch taken follows the slot's shopType.
        /// </summary>
        public void OnBuyItem(UIShopItemData data)
        {
            if (bChangeAnimPlaying)
            {
                return;
            }

            if (AppMgr.Instance.ConfigData.standAlone == false)
            {
                switch (data.shopType)
                {
                    case ShopType.Box:
                        {
                            UIBoxOpenInfomation uiBoxOpenInfomation = MonoSingleton<UIMgr>.Instance.PushUI<UIBoxOpenInfomation>("UIBoxOpenInfomation", "Prefab/UI/Scene/Lobby/UIBoxOpenInfomation.prefab");
                            uiBoxOpenInfomation.SetShow(UIBoxOpenInfomation.Type.Buy, data.slot, data.ID);
                        }
                        break;
                    case ShopType.Dia:
                        {
                            MonoSingleton<UIMgr>.Instance.ShowPopup(UIPopup.eType.CancelOK, NJGLocalization.Get("ui_shop_title_buydia"),
                            string.Format(NJGLocalization.Get("ui_shop_buydia"), data.boughtCnt),
                            () =>
                            {
                                // The default and test publishers buy through the lobby server by
                                // dia Index. The QQ branch opens a recharge page with the amount,
                                // the constant "1" and the ID launch argument. The QUICKSDK branch
                                // pays for one unit of the matching goods row.
                                if (AppMgr.Instance.GetPublisherType() == ePublisher.DEFAULT ||
                                        AppMgr.Instance.GetPublisherType() == ePublisher.Test_ko ||
                                        AppMgr.Instance.GetPublisherType() == ePublisher.Test_ch)
                                {
                                    MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqShopDiaBuy(data.ID);
                                }
                                else if (AppMgr.Instance.GetPublisherType() == ePublisher.QQ_HALL)
                                {
                                    string url = string.Format(Constants.RECHARGE_URL, data.boughtCnt, "1", Environment.Instance.GetArgument("ID"));
                                    Environment.Instance.OpenWindowInWebBox(url);
                                }
                                else if (AppMgr.Instance.GetPublisherType() == ePublisher.GooglePlayStore)
                                {
                                    // Uses the same one-based lookup: an Index of 3 reads element
                                    // 2.
                                    Debug.Log("purchaser.Buy : " + DiamondPurchaseUnityIAP[data.ID - 1]);
                                }
                                else if (AppMgr.Instance.GetPublisherType() == ePublisher.AppleGamecenter)
                                {
                                    Debug.Log("purchaser.Buy : " + DiamondPurchaseUnityIAP[data.ID - 1]);
                                }
                                else if (AppMgr.Instance.GetPublisherType() == ePublisher.QUICKSDK)
                                {
                                    ShopTable.DiaList.Param diaData = MonoSingleton<GameMgr>.Instance.GameTableData.ShopData.DiaLists.Find((param1) => param1.Index == data.ID);
                                    GoodsTable.Base.Param param = MonoSingleton<GameMgr>.Instance.GameTableData.GoodsData.FindBase(diaData.GoodsID);
                                    PayFor(param, 1);
                                }
                            },
                            null);
                        }
                        break;
                    case ShopType.Gold:
                        {
                            // The affordability check runs before the confirm popup, so a short
                            // balance returns without asking.
                            ShopTable.GoldList.Param param = MonoSingleton<GameMgr>.Instance.GameTableData.ShopData.GoldLists.Find((param1) => param1.Index == data.ID);
                            if (MonoSingleton<GameMgr>.Instance.MyInfo.IsEnoughPrice(param, true) == false)
                                return;
                            MonoSingleton<UIMgr>.Instance.ShowPopup(UIPopup.eType.CancelOK, NJGLocalization.Get("ui_shop_title_buygold"),
                                                string.Format(NJGLocalization.Get("ui_shop_buygold"), data.boughtCnt),
                                                () =>
                                                {
                                                    MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqShopGoldBuy(data.ID);
                                                },
                                                null);
                        }
                        break;
                    case ShopType.Normal:
                        {
                            // Card items open the buy window, which makes the purchase request
                            // itself. The result comes back through OnShopItemBuy.
                            uiShopCardBuyWindow.SetShow(data);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Only the money labels are rolled to the new balances; the tab is not redrawn.
        /// </summary>
        public void FinishOpenBox()
        {
            UpdateMoneyInfo(true);
        }

        /// <summary>
        /// Redraws first, then adds the goods Amount for the bought shop index to the local cash
        /// diamonds. The particle is moved to layer 5, Unity's built-in UI layer, so the UI camera
        /// renders it. The labels roll to the new total last.
        /// </summary>
        public void OnShopDiaBuy(ResShopDiaBuy resShopDiaBuy)
        {
            MonoSingleton<SoundManager>.Instance.PlayOnce("ui_get_dia", 1.0f);

            OnInit();
            GoodsTable.Base.Param goodsParam = MonoSingleton<GameMgr>.Instance.GameTableData.GetDiaGoodsByShopIndex(resShopDiaBuy.shopIndex);
            MonoSingleton<GameMgr>.Instance.MyInfo.AddCashDia((ulong)goodsParam.Amount);
            ParticleSystem ps = MonoSingleton<EffectMgr>.Instance.Play("FX_Result_Diamond", goDia.transform.position, false);
            Helper.SetLayer(ps.gameObject, 5, true);
            UpdateMoneyInfo(true);
        }

        /// <summary>
        /// Mirrors the server result locally: subtracts the row's price in its price type and adds
        /// its gold. The row is found by the shop index echoed in the reply's request.
        /// </summary>
        public void OnShopGoldBuy(ResShopGoldBuy resShopGoldBuy)
        {
            MonoSingleton<SoundManager>.Instance.PlayOnce("ui_get_gold", 1.0f);

            OnInit();
            ShopTable.GoldList.Param gold = MonoSingleton<GameMgr>.Instance.GameTableData.ShopData.GoldLists.Find((param) => param.Index == resShopGoldBuy.req.shopIndex);
            UserInfo myUserInfo = MonoSingleton<GameMgr>.Instance.MyInfo;
            myUserInfo.SubPrice((int)gold.PriceType, gold.Price);
            myUserInfo.AddGold(gold.Gold);
            ParticleSystem ps = MonoSingleton<EffectMgr>.Instance.Play("FX_Result_Gold", goGold.transform.position, false);
            Helper.SetLayer(ps.gameObject, 5, true);
            UpdateMoneyInfo(true);
        }

        /// <summary>
        /// OnInit runs first so the slot data is refreshed before it is handed to the buy window.
        /// This holds when the card redraw runs without the renew animation, because the coroutine
        /// then completes inside OnInit.
        /// </summary>
        public void OnShopItemBuy(ReqShopItemBuy req)
        {
            OnInit();
            uiShopCardBuyWindow.Set(lCardtem[req.shopSlot].GetData());
            UpdateMoneyInfo(true);
        }

        /// <summary>
        /// Ignored during the swap animation, outside the card tab, and while endDate is 0, which
        /// means no list has arrived yet. The request sends the current end date.
        /// </summary>
        public void OnShopItemRefreshBtn()
        {
            if (bChangeAnimPlaying)
            {
                return;
            }

            if (shopType != ShopType.Normal)
            {
                return;
            }

            if (MonoSingleton<GameMgr>.Instance.MyInfo.regularChangeItemInfo.endDate == 0)
            {
                return;
            }

            if (AppMgr.Instance.ConfigData.standAlone == false)
            {
                int EndDate = MonoSingleton<GameMgr>.Instance.MyInfo.regularChangeItemInfo.endDate;
                MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqShopItemRefresh(EndDate);
            }
        }

        /// <summary>
        /// Queues the renew animation before redrawing, so the new cards appear mid-swap.
        /// </summary>
        public void OnShopItemRefresh()
        {
            // 갈아 끼우는 기능.
            bChangeCardItem = true;
            OnInit();
            UpdateMoneyInfo(true);
        }

        /// <summary>
        /// Builds a QuickSDK order for number units of a goods row. If Amount exceeds 1 it is
        /// appended to the localized name; for example, an Amount of 60 gives the name followed by
        /// 60. The total is Price * number, the CP order id comes from GetCPOrder, and ZoneID is
        /// sent as the extra parameter.
        /// </summary>
        public void PayFor(GoodsTable.Base.Param data, int number)
        {
            quicksdk.OrderInfo orderInfo = new quicksdk.OrderInfo();

            orderInfo.goodsID = data.Id.ToString();
            string goodsName = NJGLocalization.Get(data.Name);
            if (data.Amount > 1)
            {
                goodsName = string.Format("{0}{1}", goodsName, data.Amount.ToString());
            }
            orderInfo.goodsName = goodsName;
            orderInfo.goodsDesc = NJGLocalization.Get(data.Desc);
            orderInfo.quantifier = NJGLocalization.Get(data.Quantifier);
            orderInfo.price = data.Price;
            orderInfo.count = number;
            orderInfo.amount = data.Price * number;
            orderInfo.cpOrderID = GetCPOrder(data, number);
            orderInfo.callbackUrl = "http://203.0.113.10/web/api/delivery_quicksdk.php";
            orderInfo.extrasParams = MonoSingleton<GameMgr>.Instance.MyInfo.ZoneID.ToString();

            UserInfo userInfo = MonoSingleton<GameMgr>.Instance.MyInfo;
            quicksdk.GameRoleInfo roleInfo = MonoSingleton<GameMgr>.Instance.GetRoleInfo(userInfo);
            quicksdk.QuickSDK.getInstance().pay(orderInfo, roleInfo);
        }


        /// <summary>
        /// Only Cash_Dia goods get an id, formatted as G{Amount}*{number}; for example, Amount 60
        /// and number 1 give G60*1. Every other goods type returns an empty string.
        /// </summary>
        public static string GetCPOrder(GoodsTable.Base.Param data, long number)
        {
            string cpOrder = string.Empty;
            GoodsType dataEnumType = (GoodsType)data.GoodsType;

            switch (dataEnumType)
            {
                case GoodsType.Cash_Dia:
                    {
                        cpOrder = string.Format("G{0}*{1}", data.Amount, number);
                    }
                    break;
            }

            return cpOrder;
        }

        public override void OnBtnClose()
        {
            base.OnBtnClose();
        }

        public void OnBluePointClick()
        {
            var PlayerUid = 0;
            Environment.Instance.OpenWindowInWebBox(string.Format(Constants.BLUE_VIP_PURCHASE, PlayerUid));
        }

        // UI Action 
        public override void OnFinishedPopupHide()
        {
            // After the hide finishes, both timers are stopped and this dialog is popped from
            // UIMgr. The anim flag is cleared so a reopened shop accepts clicks, and the team UI
            // redraws the user info with the final balances.
            base.OnFinishedPopupHide();
            StopCoroutine("UpdateTime_Normal");
            StopCoroutine("UpdateTime_Box");
            MonoSingleton<UIMgr>.Instance.PopUI();
            bChangeAnimPlaying = false;
            MonoSingleton<LobbyScene>.Instance.UILobby.UITeamMgr.UpdateUserInfo(false);
        }
    }
}
