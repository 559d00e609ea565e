/*
 * Holds the icon, background and count widgets of one card item.
 */
using UnityEngine;

namespace DiceClient
{
    public class UIBoxOpenCardItem : MonoBehaviour {

        public UISprite spIcon;
        public UISprite spBG;
        public UILabel  lbCount;
    }
}
