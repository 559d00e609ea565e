/*
 * Shows one leaderboard row in a reusable scroll list. UIRankItemData copies a ranking entry,
 * formats the money with group separators up front and keeps a selection callback. UpdateData
 * writes that data into the name, level, value and VIP widgets, colors the top three ranks and
 * picks one of four rank-change displays. OnBtnClick passes the row's data to the callback when
 * both exist.
 */
using UnityEngine;
using System;

namespace DiceClient
{
    public class UIRankItemData : IReuseCellData
    {
        public delegate void CallBackOnClick(UIRankItemData data);

        public int m_Index;

        public int rank;
        public int changeRank;
        public string userName;
        public ushort lv;
        public string userMoney;
        public string userImage;
        public int uID;
		public sBlueVipInfo bluevip;
        public CallBackOnClick callBackSelectBtn = null;
        public bool bSelect = false;

        public UIRankItemData(UserInfo.sRankingUserInfo rankInfo, CallBackOnClick callBackSelectBtn)
        {
            rank = rankInfo.rank;
            changeRank = rankInfo.changeRank;
            userName = rankInfo.userName;
            lv = rankInfo.lv;
            // Money is formatted once here with n0, so 1234567 shows as 1,234,567 in en-US.
            userMoney = rankInfo.money.ToString("n0");
            this.callBackSelectBtn = callBackSelectBtn;
            uID = rankInfo.uID;
			bluevip = rankInfo.bluevip;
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

    public class UIRankItem : UIReuseScrollViewCell
    {
        public UISprite spBG;
        public UISprite spHighRank;
        public UILabel lbNew;
        public UILabel lbRank;
        public GameObject goChangeUp;
        public GameObject goChangeDown;
        public GameObject goChangeFixed;
        public UILabel lbChangeUp;
        public UILabel lbChangeDown;
        public UILabel lbUserName;
        public UILabel lbUserLv;
        public UILabel lbRankValue;
        public UISprite spArrow;
		public UISprite spBlueVip;

        UIRankItemData itemData;

        /// <summary>
        /// The cast result is used without a null check, so CellData must be a UIRankItemData.
        /// </summary>
        public override void UpdateData(IReuseCellData CellData)
        {
            itemData = CellData as UIRankItemData;
            
            // An empty name shows No Name; only string.Empty is matched.
            lbUserName.text = itemData.userName == string.Empty ? "No Name" : itemData.userName;
            Helper.ToBold(lbUserName);
            lbUserLv.text = itemData.lv.ToString();
            Helper.ToBold(lbUserLv);
            lbRankValue.text = itemData.userMoney;
            Helper.ToBold(lbRankValue);
            spBlueVip.spriteName = Helper.GetBlueVipSprite(itemData.bluevip);
			// A valid VIP sprite is sized to its native pixels. Otherwise width 0 collapses it,
			// while the sprite name is still set.
			if( Helper.IsBlueVipValide(itemData.bluevip) )
			{
				spBlueVip.MakePixelPerfect();
			}
			else
			{
				spBlueVip.width = 0;
			}

            // Default rank color, replaced for ranks 1, 2 and 3, which also show the high-rank
            // sprite.
            lbRank.color = Helper.GetColor(188, 172, 142, 255);
            if ( itemData.rank == 1 || itemData.rank == 2 || itemData.rank == 3 )
            {
                switch ( itemData.rank )
                {
                    case 1:
                        lbRank.color = Helper.GetColor(255, 186, 4, 255);
                        break;
                    case 2:
                        lbRank.color = Helper.GetColor(210, 204, 180, 255);
                        break;
                    case 3:
                        lbRank.color = Helper.GetColor(234, 100, 4, 255);
                        break;
                }

                NGUITools.SetActive(spHighRank.gameObject, true);
            }
            else
            {
                NGUITools.SetActive(spHighRank.gameObject, false);
            }

            lbRank.text = itemData.rank.ToString();
            Helper.ToBold(lbRank);

            // The new label starts hidden and the arrow shown, then the change value picks one of
            // four cases below.
            NGUITools.SetActive(lbNew.gameObject, false);
            NGUITools.SetActive(spArrow.gameObject, true);

            // A changeRank of exactly 999 hides all three change markers, clears both numbers and
            // shows the new label in place of the arrow.
            if ( itemData.changeRank == 999 )
            {                
                lbChangeDown.text = string.Empty;
                lbChangeUp.text = string.Empty;

                goChangeUp.SetActive(false);
                goChangeDown.SetActive(false);
                goChangeFixed.SetActive(false);

                NGUITools.SetActive(lbNew.gameObject, true);
                NGUITools.SetActive(spArrow.gameObject, false);
            }
            else if ( itemData.changeRank > 0 )
            {
                // A positive change such as 3 shows "3" in the up group.
                lbChangeDown.text = string.Empty;
                lbChangeUp.text = itemData.changeRank.ToString();
                Helper.ToBold(lbChangeUp);

                goChangeUp.SetActive(true);
                goChangeDown.SetActive(false);
                goChangeFixed.SetActive(false);
            }
            else if ( itemData.changeRank < 0 )
            {
                // A negative change keeps its sign, so -2 shows as "-2" in the down group.
                lbChangeDown.text = itemData.changeRank.ToString();
                lbChangeUp.text = string.Empty;
                Helper.ToBold(lbChangeDown);

                goChangeUp.SetActive(false);
                goChangeDown.SetActive(true);
                goChangeFixed.SetActive(false);
            }
            else
            {
                // A zero change shows only the fixed marker.
                lbChangeDown.text = string.Empty;
                lbChangeUp.text = string.Empty;

                goChangeUp.SetActive(false);
                goChangeDown.SetActive(false);
                goChangeFixed.SetActive(true);
            }
        }

        /// <summary>
        /// Does nothing before the first UpdateData or when no callback was given.
        /// </summary>
        public void OnBtnClick()
        {
            if ( itemData == null )
                return;

            if ( itemData.callBackSelectBtn != null )
                itemData.callBackSelectBtn(itemData);
        }

    }
}
