/*
 * Shows one mission reward as an icon sprite name and a plain, unformatted count.
 */
using UnityEngine;

namespace DiceClient
{
    public class UIMissionRewardItem : MonoBehaviour
    {
        public UISprite spIcon;
        public UILabel lbCount;

        public void Set(string spriteName, int count)
        {
            spIcon.spriteName = spriteName;
            lbCount.text = count.ToString();
        }
    }
}
