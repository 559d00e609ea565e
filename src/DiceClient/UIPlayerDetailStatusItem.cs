/*
 * Draws one stat row: a name, a bar filled to value over maximum, the value text and, optionally,
 * the whole-unit gain since an old value. SetStaturs first resets the value and glow animations.
 * It then uses the row index to look up, in a fixed pattern, whether the row background shows.
 * Play runs those animations, so SetStaturs is expected before Play.
 */
using UnityEngine;

namespace DiceClient
{
    public class UIPlayerDetailStatusItem : MonoBehaviour
    {
        public enum eStatusBGType
        {
            Hor,
            Vert,
        }

        public UISprite spBG;
        public UILabel lbName;
        public UISlider sliderValue;
        public UILabel lbValue;
        public UILabel lbVariation;

        public Animation animValue;
        public Animation animGlow;

        /// <summary>
        /// For indices 0 to 35 the background shows where index mod 4 is 2 or 3, so rows alternate
        /// in pairs.
        /// </summary>
        bool[] lShowHorizentBGIndex = new bool[]
        {
            false, false, true, true,
            false, false, true, true,
            false, false, true, true,
            false, false, true, true,
            false, false, true, true,
            false, false, true, true,
            false, false, true, true,
            false, false, true, true,
            false, false, true, true,
        };

        /// <summary>
        /// For indices 0 to 35 the background shows on odd indices only.
        /// </summary>
        bool[] lShowVerticalBGIndex = new bool[]
        {
            false, true, false, true, 
            false, true, false, true,
            false, true, false, true,
            false, true, false, true,
            false, true, false, true,
            false, true, false, true,
            false, true, false, true,
            false, true, false, true,
            false, true, false, true,
        };

        public void SetStaturs(int idx, string _name, float newValus, int _maxValue, eStatusBGType type = eStatusBGType.Vert, float oldValue = 0f)
        {
            if ( animValue != null )
                Helper.StopInit(animValue);

            if ( animGlow != null )
            {
                // The glow sprite is left nearly transparent once its animation is reset.
                animGlow.GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 0.01f);
                Helper.StopInit(animGlow);
            }

            switch ( type )
            {
                case eStatusBGType.Hor:
                    NGUITools.SetActive(spBG.gameObject, lShowHorizentBGIndex[idx]);
                    break;
                case eStatusBGType.Vert:
                    NGUITools.SetActive(spBG.gameObject, lShowVerticalBGIndex[idx]);
                    break;
            }

            lbName.color = Helper.GetColor(130, 210, 224, 255);
            lbName.effectColor = Helper.GetColor(20, 82, 114, 255);

            lbName.text = Helper.Bold(_name);
            sliderValue.value = newValus / _maxValue;

            // Only an exact fill of 1 counts as full, and then MAX in the gold gradient style
            // replaces the number.
            if ( sliderValue.value == 1f )
            {
                lbValue.applyGradient = true;
                lbValue.gradientTop = Helper.GetColor(255, 240, 218, 255);
                lbValue.gradientBottom = Helper.GetColor(255, 214, 92, 255);
                lbValue.effectColor = Helper.GetColor(80, 50, 4, 255);
                lbValue.text = Helper.Bold("MAX");
            }
            else
            {
                lbValue.applyGradient = false;
                lbValue.color = Helper.GetColor(220, 220, 220, 255);
                lbValue.effectColor = Helper.GetColor(20, 82, 114, 255);

                // Whole numbers print with n0 and fractions with one decimal: 1200 shows as 1,200
                // in en-US and 12.46 as 12.5.
                if ( newValus % 1f == 0f )
                    lbValue.text = Helper.Bold(newValus.ToString("n0"));
                else
                    lbValue.text = Helper.Bold(newValus.ToString("F1"));
            }

            // An oldValue of 0 leaves lbVariation as it was. New 15.7 with old 12 floors 3.7 to 3
            // and shows +3, while a gain under one or any loss clears the label.
            if ( lbVariation != null && oldValue != 0f )
            {
                int diffNum = Mathf.FloorToInt(newValus - oldValue);
                if ( diffNum > 0 )
                    lbVariation.text = Helper.Bold("+" + diffNum);
                else
                    lbVariation.text = string.Empty;
            }
        }

        public void Play()
        {
            if ( animValue != null )
                animValue.Play();

            if ( animGlow != null )
                animGlow.Play();
        }
    }
}
