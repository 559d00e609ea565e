/*
 * Holds the icon and background sprites of an arena card.
 */
using UnityEngine;

namespace DiceClient{
	public class UIArenaCardItem : MonoBehaviour {
        
        public UISprite spCardIcon;
        
        public UISprite spBG;
        
		
	}
}
