/*
 * Displays one achievement group as a reusable scroll cell and reports claim clicks.
 * UIAchievementItemData carries the group, its list index and a click callback. UpdateData casts
 * the cell data, then SetUI fills the labels, the progress slider, the button style and the grade.
 * SetUI also sets isAchieve, which OnBtnClick checks before it calls the callback, so SetUI must
 * have run for a cell before its button does anything.
 */
using UnityEngine;

namespace DiceClient{
	public class UIAchievementItemData : IReuseCellData {
	    public int m_Index;
        public delegate void CallBackOnClick(UIAchievementItemData data);
        public CallBackOnClick callBackSelectBtn;
        public GameData.AchievementGroup achiveGroup;
        
        public UIAchievementItemData(GameData.AchievementGroup _achiveGroup, CallBackOnClick callBack) {
            this.achiveGroup = _achiveGroup;
            // Update is called once here, when the data is built; the cell reads curAchiveData and
            // curConditionCnt later without calling it again.
            this.achiveGroup.Update();
            this.callBackSelectBtn = callBack;
        }
        
        public int Index{
            get{
                return m_Index;
            }
            set{
                m_Index = value;
            }
        }
	}
	
	public class UIAchievementItem : UIReuseScrollViewCell {
		[HideInInspector] public UIAchievementItemData itemData;
	    public GameObject goComplete;
        
        public UIGradeWidget gradeWidget;
        
        public UILabel lbName;
        public UILabel lbDec;
        public UILabel lbExp;
        public UILabel lbDia;
        
        public UISlider sliderAchive;
        public UILabel lbSlider;
        
        public UIButton btnGet;
        public UISprite spBtnBG;
        public UILabel lbBtn;
        
        
        /// <summary>
        /// True only while the current step's count has reached its target and the group is not
        /// complete; set by SetUI and read by OnBtnClick.
        /// </summary>
        private bool isAchieve = false;
        
        public override void UpdateData(IReuseCellData CellData)
        {
            // Data of any other type leaves itemData null and the cell unchanged.
            itemData = CellData as UIAchievementItemData;
            if(itemData == null) return;
        
            SetUI();
        }
        
        private void SetUI(){
            lbName.text = itemData.achiveGroup.name;
            Helper.ToBold(lbName);
            
            lbDec.text = itemData.achiveGroup.curAchiveData.Dec;
            Helper.ToBold(lbDec);
            lbExp.text = itemData.achiveGroup.curAchiveData.RewardExp.ToString("n0");
            Helper.ToBold(lbExp);
            lbDia.text = itemData.achiveGroup.curAchiveData.RewardDia.ToString("n0");
            Helper.ToBold(lbDia);
            
            // Progress ratio: 7 of 10 gives 0.7 on the slider and "7/10" in the label, and the
            // button stays gray; 10 of 10 gives 1.0, which makes the button green and claimable.
            float val = (float)itemData.achiveGroup.curConditionCnt / (float)itemData.achiveGroup.curAchiveData.ConditionCount;
            sliderAchive.value = val;
            lbSlider.text = string.Format("{0}/{1}",itemData.achiveGroup.curConditionCnt.ToString("n0"),itemData.achiveGroup.curAchiveData.ConditionCount.ToString("n0"));
            Helper.ToBold(lbSlider);
            
            if(val>=1.0f)
            {
                spBtnBG.spriteName = "button_rounded_green_normal";
                lbBtn.effectColor=Helper.GetColor(56,84,14,255);
                isAchieve = true;
            }
            else
            {
                spBtnBG.spriteName = "button_rounded_gray_normal";
                lbBtn.effectColor=Helper.GetColor(60,60,60,255);
                isAchieve = false;

            }
            
            // A completed group overrides the branch above, so the button goes gray and
            // unclaimable even when the ratio is 1.0 or more.
            if(itemData.achiveGroup.bComplete)
            {
            goComplete.SetActive(true);
            spBtnBG.spriteName = "button_rounded_gray_normal";
            lbBtn.effectColor=Helper.GetColor(60,60,60,255);
            isAchieve = false;
            }
            else
            goComplete.SetActive(false);


            // curStep is passed minus one, so step 1 sets grade 0.
            gradeWidget.SetGrade(itemData.achiveGroup.curStep-1);
        }
        
        public void OnBtnClick()
        {
            if(itemData == null)
                return ;
            if(isAchieve == false)
                return;

            
            if(itemData.callBackSelectBtn != null)
                itemData.callBackSelectBtn(itemData);
            
        }
	}
}
