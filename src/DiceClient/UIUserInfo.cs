/*
 * Displays the player's name, level, maximum mana, blue VIP badge and experience bar. Both
 * UpdateInfo overloads compute bar progress the same way, measuring the user's total Exp against
 * the cumulative EXP thresholds of the shown level and the next one in the experience table. The
 * parameterless form always uses the stored level. The other form takes the level to display, so a
 * caller can show a level the player has already passed, and it can leave the bar alone or roll
 * its label.
 */
using UnityEngine;
using static GameTable;

namespace DiceClient
{
    public class UIUserInfo : MonoBehaviour
    {
        public UILabel lbUserName;
        public UILabel lbUserLevel;
        public UILabel lbUserMaxMana;
        public UISlider sliderExp;
        public UILabel lbSliderExp;
        public UISprite spBluevip;

        public void UpdateInfo()
        {
            UserInfo myINfo = MonoSingleton<GameMgr>.Instance.MyInfo;

            lbUserName.text = Helper.Bold(myINfo.Name);
            lbUserLevel.text = Helper.Bold(string.Format("{0}", myINfo.Level));
            lbUserMaxMana.text = MonoSingleton<GameMgr>.Instance.GameTableData.GetMaxMana(myINfo.Level).ToString();
            Helper.ToBold(lbUserMaxMana);

            //spBluevip
            {
                UserInfo userInfo = MonoSingleton<GameMgr>.Instance.MyInfo;
                spBluevip.spriteName = Helper.GetBlueVipSprite(userInfo.BlueVip);

                // MakePixelPerfect sizes a valid badge to its sprite's native size; otherwise a
                // zero width keeps the badge from showing.
                if (Helper.IsBlueVipValide(userInfo.BlueVip))
                {
                    spBluevip.MakePixelPerfect();
                }
                else
                {
                    spBluevip.width = 0;
                }
            }

            EXPTable.Level.Param curLevelParam = MonoSingleton<GameMgr>.Instance.GameTableData.ExpData.FindLevel(myINfo.Level);
            EXPTable.Level.Param nextLevelParam = MonoSingleton<GameMgr>.Instance.GameTableData.ExpData.FindLevel(myINfo.Level + 1);

            // No row for the next level means the top level, so the bar is drawn full.
            if (nextLevelParam == null)
            {
                int curExp = myINfo.Exp;

                sliderExp.value = 1.0f;
            }
            else
            {
                int needExp = 0;
                int curExp = myINfo.Exp;
                int realExp = 0;

                if (curLevelParam != null)
                {
                    // Progress is measured within the level: thresholds 100 and 250 with Exp 175
                    // give needExp 150, realExp 75 and a half-full bar. The clamp keeps realExp
                    // between 0 and needExp.
                    needExp = nextLevelParam.EXP - curLevelParam.EXP;
                    realExp = (int)Mathf.Clamp(myINfo.Exp - curLevelParam.EXP, 0, needExp);
                }
                else
                {
                    // Without a row for the current level, raw Exp is measured against the next
                    // level's whole threshold.
                    realExp = myINfo.Exp;
                    needExp = nextLevelParam.EXP;
                }

                sliderExp.value = (float)realExp / needExp;
            }
        }

        /// <summary>
        /// With bChangeSliderValue false, only the name and level labels change. rollEffect
        /// restarts the exp label's NumberRollEffect from 0 toward needExp, so that label must
        /// carry the component.
        /// </summary>
        public void UpdateInfo(int staticLevel, bool bChangeSliderValue = true, bool rollEffect = false)
        {
            UserInfo myINfo = MonoSingleton<GameMgr>.Instance.MyInfo;

            lbUserName.text = Helper.Bold(myINfo.Name);
            lbUserLevel.text = Helper.Bold(string.Format("{0}", staticLevel));

            EXPTable.Level.Param curLevelParam = MonoSingleton<GameMgr>.Instance.GameTableData.ExpData.FindLevel(staticLevel);
            EXPTable.Level.Param nextLevelParam = MonoSingleton<GameMgr>.Instance.GameTableData.ExpData.FindLevel(staticLevel + 1);

            if (nextLevelParam == null)
            {
                int curExp = myINfo.Exp;

                // At the top level, the optional label shows the raw total Exp instead of a
                // fraction.
                if (bChangeSliderValue == true)
                {
                    sliderExp.value = 1.0f;

                    if (lbSliderExp != null)
                    {
                        lbSliderExp.text = curExp.ToString();
                        Helper.ToBold(lbSliderExp);
                    }
                }
            }
            else
            {
                int needExp = 0;
                int curExp = myINfo.Exp;
                int realExp = 0;

                if (curLevelParam != null)
                {
                    needExp = nextLevelParam.EXP - curLevelParam.EXP;
                    realExp = (int)Mathf.Clamp(myINfo.Exp - curLevelParam.EXP, 0, needExp);
                }
                else
                {
                    realExp = myINfo.Exp;
                    needExp = nextLevelParam.EXP;
                }

                if (bChangeSliderValue == true)
                {
                    sliderExp.value = (float)realExp / needExp;

                    if (lbSliderExp != null)
                    {
                        // The label reads realExp/needExp, for example 75/150 for thresholds 100
                        // and 250 with Exp 175.
                        lbSliderExp.text = Helper.Bold(string.Format("{0}/{1}", realExp, needExp));

                        if(rollEffect == true)
                        {
                            lbSliderExp.GetComponent<NumberRollEffect>().InitValue(0);
                            lbSliderExp.GetComponent<NumberRollEffect>().MoveToTime(needExp);
                        }
                            
                    }
                }

            }
        }
    }
}
