/*
 * Holds the data and draws the cell for one continuous-mission row in a reusable scroll view.
 * UIContinueMissionItemData carries the title, description, current and required counts, required
 * material and a reward callback. It keeps Index in m_Index for the IReuseCellData contract.
 * UIContinueMissionItem.UpdateData casts the bound data and writes the title, description and a
 * progress label. OnClickReward hands the bound data to callBackReward.
 */
using UnityEngine;

namespace DiceClient
{
    public class UIContinueMissionItemData : IReuseCellData
    {
        public delegate void CallBackOnClick(UIContinueMissionItemData data);

        public int m_Index = 0;
        public CallBackOnClick callBackReward;

        public string title;
        public string desc;

        public int curCount;
		public int requiredCount;
        public GameData.RequiredMaterial lRequiredMat;

        /// <summary>
        /// The constructor leaves the index at 0; the list owner sets Index.
        /// </summary>
        public UIContinueMissionItemData(string _title, string _desc, int _curCount, int requiredCount, GameData.RequiredMaterial _lRequiredMat, CallBackOnClick callBackReward)
        {
            title = _title;
            desc = _desc;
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

    public class UIContinueMissionItem : UIReuseScrollViewCell
    {
        public UIMissionRewardItem[] lMissionRewardItem;
        
        public UILabel lbTitle;
        public UILabel lbDesc;
        public UILabel lbCurState;
        
        public UIButton btnReward;
        private UIContinueMissionItemData itemData;
        public override void UpdateData(IReuseCellData CellData)
        {
            
            itemData = CellData as UIContinueMissionItemData;

            lbTitle.text = itemData.title;
            lbDesc.text = itemData.desc;
			// Progress is shown unclamped, e.g. curCount 3 of 10 gives "3/10" and 12 of 10 gives
			// "12/10".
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
