/*
 * Renders one mail row in a reusable scroll list. UIPostItemData carries the mail and its select
 * flag into UpdateData, which stores it and calls UpdateInfo. UpdateInfo sets the title, received
 * date, read-state icon, attachment mark and gift items. It then shows either a collapsed two-line
 * preview or the full body with a receive or delete button. The buttons either send the mail's idx
 * to the lobby server or raise OnClickMailItem, and OnMailItemTake reruns UpdateInfo.
 */
using UnityEngine;
using System;

namespace DiceClient
{
    /// <summary>
    /// Cell data for one mail: Index is the slot number the reuse scroll view reads and writes, and
    /// bSelect decides whether the row opens.
    /// </summary>
    public class UIPostItemData : IReuseCellData
    {
        public delegate void CallBackOnClick(sMailInfo data);

        public int m_Index;

        public sMailInfo mMailInfo;
        public CallBackOnClick callBackSelectBtn = null;

        public bool bSelect = false;

        public UIPostItemData(sMailInfo _mail, CallBackOnClick callBackSelectBtn)
        {
            mMailInfo = _mail;
            this.callBackSelectBtn = callBackSelectBtn;
        }

        public int Index
        {
            get
            {
                return m_Index;
            }
            set
            {
                m_Index = value;
            }
        }
    }

    public class UIPostItem : UIReuseScrollViewCell
    {
        // 편지
        public UISprite spPostIcon;
        public UISprite spPostIconBG;
        public UILabel lbTitle;
        public UILabel lbMsg;
        public UILabel lbRemainTime;
        public UIButton btnGet;
        public UIButton btnDelete;

        // giftWidget의 위젯 위치 및 높이 조절을 위해 연결
        public UIWidget giftWidget;
        public UIGrid giftGrid;
        public UIGiftItem[] lGiftItem;

        // 첨부파일 마크켜기
        public GameObject goAttach;

        public GameObject goPlus;

        // 편지 Bg 세팅
        public UIWidget bgWidget;
        /// <summary>
        /// Background widget size, captured in Awake before any data is applied.
        /// </summary>
        Vector2 defaultBgSize;

        UIPostItemData itemData;

        // 접힌 상태인지 확인
        private bool mIsFold = true;

        // 첨부파일 최대갯수
        int giftCount = 5;
        int bgSizeGap = 15; // 항목간 여백

        public sMailInfo MailInfo
        {
            get
            {
                return itemData.mMailInfo;
            }
        }

        void Awake()
        {
            defaultBgSize = new Vector2(bgWidget.width, bgWidget.height);
        }

        public override void UpdateData(IReuseCellData CellData)
        {
            // Cell data of another type casts to null, and UpdateInfo then returns without
            // touching the row.
            itemData = CellData as UIPostItemData;
            UpdateInfo();
        }

        void UpdateInfo()
        {
            if ( itemData == null ) return;

            lbTitle.text = Helper.Bold(MailInfo.sendTitle);
            // recvDate is converted by Helper.GetDateTime and printed day first, then month, then
            // four-digit year, separated by slashes.
            lbRemainTime.text = Helper.GetDateTime(MailInfo.recvDate).ToString("dd/MM/yyyy");
            Helper.ToBold(lbRemainTime);

            bool isTakeable = MailInfo.isTakableItem();

            if ( isTakeable )
            {
                // Each gift widget reads the mail item at the same index, so mailItems needs at
                // least as many entries as lGiftItem whenever the mail has takable items.
                for ( int i = 0; i < lGiftItem.Length; i++ )
                    lGiftItem[i].Set(MailInfo.mailItems[i]);
            }

            // State flags are tested in order. Flag 2 gives the read icon with no attachment mark.
            // Otherwise flag 4 gives the unread icon, and otherwise flag 1 decides between read
            // and unread. In those later cases the attachment mark follows isTakeable.
            if ( (MailInfo.state & 2) != 0 )
            {
                spPostIcon.spriteName = "icon_post_read";
                spPostIconBG.spriteName = "button_circle_gray_large";

                goAttach.SetActive(false);
            }
            else if ( (MailInfo.state & 4) != 0 )
            {
                spPostIcon.spriteName = "icon_post_Unread";
                spPostIconBG.spriteName = "button_circle_blue_large";

                if ( isTakeable )
                    goAttach.SetActive(true);
                else
                    goAttach.SetActive(false);
            }
            else
            {
                if ( (MailInfo.state & 1) != 0 )
                {
                    spPostIcon.spriteName = "icon_post_read";
                    spPostIconBG.spriteName = "button_circle_gray_large";

                    if ( isTakeable )
                        goAttach.SetActive(true);
                    else
                        goAttach.SetActive(false);
                }
                else
                {
                    spPostIcon.spriteName = "icon_post_Unread";
                    spPostIconBG.spriteName = "button_circle_blue_large";

                    if ( isTakeable )
                        goAttach.SetActive(true);
                    else
                        goAttach.SetActive(false);
                }
            }

            // 편지내용 (원래대로라면 편지 요약이 있어야하지만..)
            lbMsg.text = MailInfo.sendMsg;

            // 선택된 상태일때는 본문을 보여준다.
            if ( itemData.bSelect )
            {
                goPlus.SetActive(false);

                // A maxLineCount of 0 lifts the line limit so the whole body shows.
                lbMsg.maxLineCount = 0;
                Helper.ToBold(lbMsg);

                // 이 값 무시하고 강제로 닫는 경우가 있어서 이제는 받을 수 있는 아이템 유무로만 선물 버튼을 결정
                bool bCanReceive = (MailInfo.state & 2) == 0 && MailInfo.isTakableItem();

                // 선물 받을 수 있는 상태
                if ( bCanReceive )
                {
                    // 선물창이 보이면서 선물수령버튼 표시하고 선물삭제 버튼 숨김
                    giftWidget.gameObject.SetActive(true);
                    btnGet.gameObject.SetActive(true);
                    btnDelete.gameObject.SetActive(false);
                }
                else
                {
                    // 선물창과 선물수령버튼 숨기고 선물삭제 버튼 표시
                    giftWidget.gameObject.SetActive(false);
                    btnGet.gameObject.SetActive(false);
                    btnDelete.gameObject.SetActive(true);
                }

                int test = (int)(lbMsg.printedSize.y / lbMsg.fontSize);
            }
            else
            {
                lbMsg.maxLineCount = 2;
                // When the two-line limit cuts the text, the last three fitted characters become
                // an ellipsis, so a fitted "Hello world" turns into "Hello wo...".
                if ( lbMsg.text.Length > lbMsg.processedText.Length )
                {
                    lbMsg.text = lbMsg.processedText.Remove(lbMsg.processedText.Length - 3, 3) + "...";
                }                
                Helper.ToBold(lbMsg);

                // giftWidget 비활성화
                giftWidget.gameObject.SetActive(false);
                btnGet.gameObject.SetActive(false);
                btnDelete.gameObject.SetActive(false);
            }

            // This check runs after both branches and sets the plus marker from whether the
            // label's text is longer than its fitted text, overriding the earlier hide in the
            // selected branch.
            if ( lbMsg.text.Length > lbMsg.processedText.Length)
            {                
                goPlus.SetActive(true);
            }
            else
            {
                goPlus.SetActive(false);
            }
        }

        // 편지 읽기
        public void OnBtnReadMail()
        {
            Events.Invoke(EventEnum.OnClickMailItem, MailInfo);
        }

        // 개별아이템 수령
        public void OnBtnGet()
        {
            // The request takes an array of ten ids. Only the first slot holds this mail's idx and
            // the rest stay 0; the delete request is built the same way.
            long[] list = new long[10];
            list[0] = MailInfo.idx;

            MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqMailItemTake(list);
        }

        // 개별 삭제
        public void OnBtnDelete()
        {
            long[] list = new long[10];
            list[0] = MailInfo.idx;

            MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqMailDelete(list);
        }

        /// <summary>
        /// The taken items passed in are not read; the row simply redraws from its current
        /// MailInfo.
        /// </summary>
        public void OnMailItemTake(UserInfo.sInvenInfo[] Sls)
        {
            // UserInfo 패킷 Sync 되는 시점이랑 안맞아서
            // MailInfo 객체 갱신한 뒤에 수행되는 이벤트를 리시브해서 처리
            UpdateInfo();
        }
    }
}
