/*
 * Shows a roll's dice values as sprites, either as two separate dice or as one combined sprite.
 * SetDices uses the combined layout for equal values, a Curse second value or the Dice_Two_Sum
 * buff. Otherwise it shows the first die, and the second only when the player has no curse turns
 * remaining.
 */
using UnityEngine;

namespace DiceClient
{
    public class UIDiceInfo : MonoBehaviour
    {
        public UISprite sprBg1;
        public UISprite sprDiceValue1;

        public UISprite sprBg2;
        public UISprite sprDiceValue2;

        public UISprite sprBgDouble;
        public UISprite sprDiceDouble;

        private string[] strSprValueName = new string[6] { "dacemark_1", "dacemark_2", "dacemark_3", "dacemark_4", "dacemark_5", "dacemark_6" };

        public void SetDices(Player player, Dice.eDiceValue[] dicesValue)
        {
            gameObject.SetActive(true);

            // dicesValue needs at least two entries; only the first two are read.
            if (dicesValue[0] == dicesValue[1] || dicesValue[1] == Dice.eDiceValue.Curse || player.DiceBufType == ePlayerDiceBufType.Dice_Two_Sum)
            {
                sprBg1.gameObject.SetActive(false);
                sprDiceValue1.gameObject.SetActive(false);

                sprBg2.gameObject.SetActive(false);
                sprDiceValue2.gameObject.SetActive(false);

                sprBgDouble.gameObject.SetActive(true);
                sprDiceDouble.gameObject.SetActive(true);
                
               
                // Back on the first die overrides both the sum sprite and the equal-value sprite.
                if (dicesValue[0] == Dice.eDiceValue.Back)
                {
                    sprDiceDouble.spriteName = "number_back";
                }
                else if(player.DiceBufType == ePlayerDiceBufType.Dice_Two_Sum)
                {
                    // Under the sum buff the two values are added as integers, so values that cast
                    // to 3 and 4 select number_7.
                    sprDiceDouble.spriteName = string.Format("number_{0}", (int)dicesValue[0] + (int)dicesValue[1]);
                }
                else
                {
                    // Formatting an enum with {0} writes its member name, not its number, so these
                    // sprite names are "number" followed by the enum member name.
                    sprDiceDouble.spriteName = string.Format("number{0}", dicesValue[0]);
                }
            }
            else
            {
                sprBg1.gameObject.SetActive(true);
                sprDiceValue1.gameObject.SetActive(true);

                sprBg2.gameObject.SetActive(false);
                sprDiceValue2.gameObject.SetActive(false);

                sprBgDouble.gameObject.SetActive(false);
                sprDiceDouble.gameObject.SetActive(false);
               
                if (dicesValue[0] == Dice.eDiceValue.Back)
                {
                    sprDiceValue1.spriteName = "number_back";
                }
                else
                {
                    sprDiceValue1.spriteName = string.Format("number{0}", dicesValue[0]);
                }

                // While remainDiceCurseTurn is above zero the second die stays hidden, because it
                // was switched off just above.
                if (player.remainDiceCurseTurn <= 0)
                {
                    sprBg2.gameObject.SetActive(true);
                    sprDiceValue2.gameObject.SetActive(true);

                    if (dicesValue[1] == Dice.eDiceValue.Back)
                    {
                        sprDiceValue2.spriteName = "number_back";
                    }
                    else
                    {
                        sprDiceValue2.spriteName = string.Format("number{0}", dicesValue[1]);
                    }
                }
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public bool IsActive()
        {
            return gameObject.activeSelf;
        }
    }
}
