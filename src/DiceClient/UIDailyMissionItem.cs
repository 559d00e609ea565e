/*
 * Holds the parts of the daily-mission view. UIDailyMissionBoxItem is a reward box with a target
 * point that passes itself to its callback when clicked. UIDailyMissionItemData carries a row's
 * title, current and required counts, required material and reward callback, and keeps Index in
 * m_Index for IReuseCellData. UIDailyMissionItem is the reusable cell: UpdateData casts the bound
 * data and writes the title and a current/required label. OnClickReward hands the data to
 * callBackReward.
 */
using UnityEngine;

namespace DiceClient
{
    public class UIDailyMissionBoxItem : MonoBehaviour
    {
        public delegate void CallBackOnClick(UIDailyMissionBoxItem data);
        public UISprite spBoxIcon;
        public UILabel lbDestPoint;
        public CallBackOnClick callBackReward;

        /// <summary>
        /// Unity does not serialize this field, so its value comes only from Set at runtime.
        /// </summary>
        [System.NonSerialized]
        public int destPoint;

        /// <summary>
        /// Stores the target point and shows it, e.g. 40 shows "40", along with the given box
        /// sprite.
        /// </summary>
        public void Set(int destPt, string boxIcon)
        {
            spBoxIcon.spriteName = boxIcon;
            destPoint = destPt;
            lbDestPoint.text = destPoint.ToString();

        }

        /// <summary>
        /// The callback is optional; it receives the box itself so the receiver can read destPoint.
        /// </summary>
        public void OnClickBox()
        {
            if (callBackReward != null)
            {
                callBackReward(this);
            }
        }


    }

    public class UIDailyMissionItemData : IReuseCellData
    {
        public delegate void CallBackOnClick(UIDailyMissionItemData data);

        public int m_Index = 0;
        public CallBackOnClick callBackReward;

        public string title;

        public int curCount;
        public int requiredCount;
        public GameData.RequiredMaterial lRequiredMat;

        /// <summary>
        /// The constructor leaves the index at 0; the list owner sets Index.
        /// </summary>
        public UIDailyMissionItemData(string _title, int _curCount, int requiredCount, GameData.RequiredMaterial _lRequiredMat, CallBackOnClick callBackReward)
        {
            title = _title;

            curCount = _curCount;
            this.requiredCount = requiredCount;
            lRequiredMat = _lRequiredMat;
            this.callBackReward = callBackReward;
        }

        #region IReuseCellData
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
        #endregion
    }

    public class UIDailyMissionItem : UIReuseScrollViewCell
    {
        public UIMissionRewardItem[] lMissionRewardItem;

        public UILabel lbTitle;
        public UILabel lbCurState;

        public UIButton btnReward;
        private UIDailyMissionItemData itemData;
        public override void UpdateData(IReuseCellData CellData)
        {
            itemData = CellData as UIDailyMissionItemData;

            lbTitle.text = itemData.title;
			// Counts are shown unclamped, e.g. 2 of 5 gives "2/5".
			lbCurState.text = string.Format("{0}/{1}", itemData.curCount, itemData.requiredCount);
        }

        public void OnClickReward()
		{
			// Clicks before any bind are ignored.
			if(itemData == null)
			{
				return;
			}

			itemData.callBackReward(itemData);
		}
    }
}
