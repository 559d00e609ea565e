/*
 * Draws a stat row that can compare a current value with an upgraded one. SetStaturs resets the
 * value animations, hides the glow and fills the current bar from the value relative to a
 * baseline. It styles the current and old labels either as MAX or as plain numbers. A nonzero
 * newValue swaps the single value block for the upgrade block, which has a second bar and a new
 * label. Play runs the value animations and the glow once, and a timed InitGlow hides the glow
 * when its clip ends.
 */
using UnityEngine;

namespace DiceClient
{
    public class UIPlayerDetailStatusItem_2 : MonoBehaviour
    {
        public UILabel lbName;
        
        [Header("Current Value")]
        public UISlider sliderCurValue;
        public GameObject goCurValue;
        public UILabel lbCurValue;

        [Header("Upgrade Value")]
        public UISlider sliderUpgradeValue;
        public GameObject goUpgradeValue;
        public UILabel lbOldValue;
        public UILabel lbNewValue;

        public Animation[] animValue;
        public Animation animGlow;

        public void SetStaturs(int idx, string _name, float curValus, float _maxValue, float newValue = 0f, float standardValue = 0f, bool bReverse = false, bool bPercent = false)
        {
            // animValue must be assigned, even as an empty array, since its Length is read here
            // and in Play.
            for ( int i=0; i<animValue.Length; i++ )
                Helper.StopInit(animValue[i]);

            InitGlow();

            lbName.text = Helper.Bold(_name);
            
            // Fill is measured from standardValue. Current 30, baseline 10 and max 40 give 20 / 40
            // = 0.5. With current 20 the fill is 0.25 normally and (40 - 10) / 40 = 0.75 with
            // bReverse, so lower values fill more.
            if ( bReverse == false )
            {
                sliderCurValue.value = (curValus - standardValue) / (float)_maxValue;
            }
            else
            {
                sliderCurValue.value = ((float)_maxValue - (curValus - standardValue)) / (float)_maxValue;
            }

            if ( sliderCurValue.value == 1f )
            {
                lbCurValue.text = Helper.Bold("MAX");

                SetMaxStyle(lbCurValue);

                lbOldValue.text = Helper.Bold("MAX");

                SetMaxStyle(lbOldValue);
            }
            else
            {
                // Fractions print with two decimals here, so 3.456 shows as 3.46. The percent sign
                // goes only on the current label and never on MAX.
                if ( curValus % 1f == 0f )
                    lbCurValue.text = Helper.Bold(curValus.ToString("n0"));
                else
                    lbCurValue.text = Helper.Bold(curValus.ToString("F2"));

                if ( bPercent ) lbCurValue.text += "%";

                SetValueStyle(lbCurValue);

                if ( curValus % 1f == 0f )
                    lbOldValue.text = Helper.Bold(curValus.ToString("n0"));
                else
                    lbOldValue.text = Helper.Bold(curValus.ToString("F2"));

                SetValueStyle(lbOldValue);
            }

            // A newValue of exactly 0 means there is no upgrade to show. The upgrade bar is
            // newValue divided by the maximum, and lbNewValue gets no style call, so it keeps its
            // previous colors.
            if ( newValue != 0f )
            {
                goCurValue.SetActive(false);
                goUpgradeValue.SetActive(true);

                NGUITools.SetActive(sliderUpgradeValue.gameObject, true);
                sliderUpgradeValue.value = newValue / (float)_maxValue;

                if ( sliderUpgradeValue.value == 1f )
                {
                    lbNewValue.text = Helper.Bold("MAX");
                }
                else
                {
                    if ( newValue % 1f == 0f )
                        lbNewValue.text = Helper.Bold(newValue.ToString("n0"));
                    else
                        lbNewValue.text = Helper.Bold(newValue.ToString("F2"));
                }
            }
            else
            {
                goCurValue.SetActive(true);
                goUpgradeValue.SetActive(false);

                NGUITools.SetActive(sliderUpgradeValue.gameObject, false);
            }
        }

        public void SetCurLabelColor(Color c)
        {
            lbCurValue.color = c;
        }

        void SetMaxStyle(UILabel lb)
        {
            lb.applyGradient = true;
            lb.gradientTop = Helper.GetColor(255, 240, 218, 255);
            lb.gradientBottom = Helper.GetColor(255, 214, 92, 255);
            lb.effectColor = Helper.GetColor(80, 50, 4, 255);
        }

        void SetValueStyle(UILabel lb)
        {
            lb.applyGradient = false;
            lb.color = Color.white;
            lb.effectColor = Helper.GetColor(40, 40, 40, 255);
        }

        public void Play()
        {
            for ( int i=0; i<animValue.Length; i++ )
                animValue[i].Play();

            if ( animGlow != null )
            {
                InitGlow();

                // CancelInvoke drops a pending InitGlow from an earlier Play, so the old timer
                // cannot cut a replay short. The glow is hidden again after the length of the
                // SliderLineEffect clip, which must exist on animGlow.
                CancelInvoke();
                animGlow.gameObject.SetActive(true);
                animGlow.Play();
                Invoke("InitGlow", animGlow["SliderLineEffect"].length);
            }
        }

        /// <summary>
        /// Turns the glow object on around Helper.StopInit and leaves it inactive. It runs in
        /// SetStaturs, at the start of Play and from the Invoke timer.
        /// </summary>
        void InitGlow()
        {
            if ( animGlow != null )
            {
                animGlow.gameObject.SetActive(true);
                Helper.StopInit(animGlow);
                animGlow.gameObject.SetActive(false);
            }
        }
    }
}
