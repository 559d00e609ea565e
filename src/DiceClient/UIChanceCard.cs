/*
 * Fills one card view and shows it, either from a chance-card table row or as one of two fixed
 * obstacle cards. Both Set overloads apply the optional disable overlay from IsDisable, which the
 * caller sets beforehand. Active(false) clears that flag and the overlay so neither carries into
 * the next showing.
 */
using System;
using UnityEngine;

namespace DiceClient
{
    public class UIChanceCard : MonoBehaviour
    {
        public UISprite sprBg;
        public UILabel labelName;
        public UISprite spIcon;
        public UILabel labelCondition;
        public UILabel labelExplain;

        public GameObject disable;
        /// <summary>
        /// Only Set reads this, so it must be assigned before Set is called to affect the overlay.
        /// </summary>
        public bool IsDisable { set; get; }
        
        private eCondition condition;
        private ChanceCardTable.Base.Param chanceCardData;

        private const string chanceCardBgName = "chancecard_popupbackground";
        private const string obstacleBgName = "penaltycard_popupbackground";

        public void Set(Player player, ChanceCardTable.Base.Param _chanceCardData)
        {
            sprBg.spriteName = chanceCardBgName;

            chanceCardData = _chanceCardData;
            labelName.text = NJGLocalization.GetBold(chanceCardData.Name);
            // Table text can hold a literal backslash followed by n, and this turns it into a real
            // line break.
            labelExplain.text = NJGLocalization.GetBold(chanceCardData.Explain).Replace("\\n", "\n");
            spIcon.spriteName = chanceCardData.Icon;
            condition = (eCondition)chanceCardData.Condition;

            if (disable != null)
            {
                disable.SetActive(IsDisable);
            }

            gameObject.SetActive(true);
        }

        /// <summary>
        /// True gives the landmine card and false gives the spring card; both use the penalty
        /// background instead of the chance-card one.
        /// </summary>
        public void Set(bool mine)
        {
            sprBg.spriteName = obstacleBgName;

            if (mine == true)
            {
                labelName.text = NJGLocalization.GetBold("name_obstacle_landmine");
                labelExplain.text = NJGLocalization.GetBold("explain_obstacle_landmine");
                spIcon.spriteName = "penaltycard_mine";
            }
            else
            {
                labelName.text = NJGLocalization.GetBold("name_obstacle_spring");
                labelExplain.text = NJGLocalization.GetBold("explain_obstacle_spring");
                spIcon.spriteName = "penaltycard_spring";
            }

            if (disable != null)
            {
                disable.SetActive(IsDisable);
            }

            gameObject.SetActive(true);
        }

        public void Active(bool active)
        {
            // Only hiding resets IsDisable; Active(true) keeps whatever flag Set has already
            // applied.
            if (active == false)
            {
                IsDisable = false;

                if (disable != null)
                {
                    disable.SetActive(false);
                }
            }

            gameObject.SetActive(active);
        }

        public bool IsActive()
        {
            return gameObject.activeSelf;
        }
    }
}
