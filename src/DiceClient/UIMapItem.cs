/*
 * Shows one map choice with its name and icon, exposes the root widget's alpha for fading, and
 * renumbers its widgets' draw depths in sequence.
 */
using UnityEngine;

namespace DiceClient
{
    public class UIMapItem : MonoBehaviour
    {
        public GameObject goNew;
        public UISprite mapIcon;
        public UILabel lbMapName;

        public UIWidget wgRoot;
        public UIWidget[] lWidget;

        [HideInInspector]
        public string mapSpriteName = string.Empty;

        public float Alpha
        {
            get
            {
                return wgRoot.alpha;
            }
            set
            {
                wgRoot.alpha = value;
            }
        }

        public string GetMapName()
        {
            return lbMapName.text;
        }

        public void Set(string mapName, string mapSprite)
        {
            lbMapName.text = mapName;
            mapSpriteName = mapSprite;
            mapIcon.spriteName = mapSpriteName;
            // Random.Range with integer bounds returns 0 or 1, so the new marker is shown on about
            // half of the calls, whatever the map.
            NGUITools.SetActive(goNew, Random.Range(0, 2) == 0 ? true : false);
        }

        /// <summary>
        /// Gives widgets consecutive depths and returns the next free one, so items can be chained:
        /// starting at 10 with three widgets gives 10, 11, 12 and returns 13.
        /// </summary>
        public int SetDepth(int startDepth)
        {
            for( int i=0; i<lWidget.Length; i++ )
            {
                lWidget[i].depth = startDepth++;
            }
            return startDepth;
        }

        public void OnBtnDescMap()
        {
            MonoSingleton<UIMgr>.Instance.PushUI<UIPopupMapDescription>("UIPopupMapDescription", "Prefab/UI/Scene/WaitRoom/UIPopupMapDescription.prefab");
        }
    }
}
