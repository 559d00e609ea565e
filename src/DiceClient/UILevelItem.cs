/*
 * Draws one entry of a level list and highlights it when selected. Set compares the entry's level
 * with the player's current level to pick one of three looks. On its first call it also creates a
 * glow effect child that stays hidden. Select either scales the entry up by 1.4 and shows that
 * glow, or restores both, so Set has to run before Select on the same item.
 */
using UnityEngine;

namespace DiceClient
{
    public class UILevelItem : MonoBehaviour
    {
        public UISprite spBG;
        public UISprite spCheck;
        public UISprite spLock;
        public UILabel lbLevel;
        public int itemLevel;

        GameObject goGlowParticle = null;

        public void Set(int curLevel, int _itemLevel)
        {
            itemLevel = _itemLevel;

            lbLevel.text = string.Format("Lv{0}", itemLevel);
            Helper.ToBold(lbLevel);

            // With curLevel 5, levels 1 to 5 take this cleared look with the check mark, level 6
            // takes the next branch, and level 7 or higher is grayed and locked.
            if ( itemLevel <= curLevel )
            {
                spBG.color = Color.white;
                lbLevel.color = Helper.GetColor(200, 200, 200, 255);
                lbLevel.effectColor = Helper.GetColor(32, 78, 114, 255);

                spCheck.gameObject.SetActive(true);
                spLock.gameObject.SetActive(false);
            }
            else if ( itemLevel == curLevel + 1 )
            {
                spBG.color = Color.white;
                lbLevel.color = Helper.GetColor(240, 240, 240, 255);
                lbLevel.effectColor = Helper.GetColor(32, 78, 114, 255);

                spCheck.gameObject.SetActive(false);
                spLock.gameObject.SetActive(false);
            }
            else
            {
                spBG.color = Color.gray;
                lbLevel.color = Helper.GetColor(180, 180, 180, 255);
                lbLevel.effectColor = Helper.GetColor(16, 36, 54, 255);

                spCheck.gameObject.SetActive(false);
                spLock.gameObject.SetActive(true);
            }

            // The null check keeps repeated Set calls on a reused item from spawning a second
            // glow: it is created once, parented at a fixed local offset and left inactive until
            // Select.
            if ( goGlowParticle == null )
            {
                GameObject go = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/Effect/UI/OutGame/FX_LevelItem_Glow.prefab", false);
                Transform xform = go.transform;
                xform.parent = this.transform;
                xform.localPosition = new Vector3(0, 4.6f, 0);
                xform.localRotation = Quaternion.identity;
                xform.localScale = Vector3.one;
                goGlowParticle = go;
                goGlowParticle.SetActive(false);
            }
        }

        public void Select(bool flag)
        {
            if ( flag )
            {
                transform.localScale = Vector3.one * 1.4f;
                goGlowParticle.SetActive(true);
            }
            else
            {
                transform.localScale = Vector3.one;
                goGlowParticle.SetActive(false);
            }
        }
    }
}
