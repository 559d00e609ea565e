/*
 * Fills one channel button with its mode, name, required money and bet amounts. The button is
 * enabled only when the player's level reaches the required level.
 */
using UnityEngine;

namespace DiceClient
{
	public class UIChannelItem : MonoBehaviour
	{
        public UISprite spChIcon;
        public UILabel lbMode;
        public UILabel lbChName;
        public UILabel lbRequiredMoney;
        public UILabel lbRequiredLevel;
        public UILabel lbBetTitle;
        public UILabel lbBetTeam;
        public UILabel lbBetSingle;


        [HideInInspector]
        public string channel;

        public void Set(string modeName, string chName, string requiredMoney, int requiredLevel, string betTeam, string betSingle)
        {
            // channel holds the mode name, not the channel name.
            channel = modeName;
            lbMode.text = modeName;
            lbChName.text = chName;
            lbRequiredMoney.text = requiredMoney;


            // Below the required level, the label shows, e.g., "Lv. 5" for requiredLevel 5 and the
            // button is disabled. At or above it, the label hides and the button is enabled. A
            // UIButton is expected on this same object.
            if(GameMgr.Instance.MyInfo.Level < requiredLevel)
            {
        		NGUITools.SetActive(lbRequiredLevel.gameObject, true);
        	    lbRequiredLevel.text = string.Format("{0}. {1}", "Lv", requiredLevel);

				GetComponent<UIButton>().isEnabled = false;
            }

			else
			{
				NGUITools.SetActive(lbRequiredLevel.gameObject, false);
				GetComponent<UIButton>().isEnabled = true;
			}

            lbBetTitle.text = "배팅 금액";
            //배팅 금액
            lbBetTeam.text = betTeam;
            lbBetSingle.text = betSingle;
        }
	}
}
