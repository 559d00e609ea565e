/*
 * Fills a shop card slot from UICardItemData and stacks its widgets by slot index. Set records the
 * index and data, activates the object and redraws. Character cards get the portrait atlas and a
 * skill icon from the game table. Dice cards get the dice atlas with the skill icon hidden. Every
 * non-null card ends with the same sprite and depth assignment.
 */
using UnityEngine;

namespace DiceClient
{
    public class UIShopCardItem : MonoBehaviour
    {
        public UISprite spIcon;
        public UISprite spSkill;
        public UILabel lbLevel;
        public UILabel lbName;
        public UISprite spNameBG;

        [HideInInspector]
        public int index = -1;

        public UICardItemData itemData;

        public void Set(int idx, UICardItemData data)
        {
            index = idx;
            itemData = data;
            gameObject.SetActive(true);
            SetUI();
        }

        public void SetHide()
        {
            gameObject.SetActive(false);
        }

        private void SetUI()
        {
            // Null data leaves the widgets and their depths as they were.
            if ( itemData == null ) return;

            int holdAmount = -1;
            int maxAmount = -1;

            switch ( itemData.type )
            {
                case GoodsType.Character:
                    {
                        spIcon.atlas = MonoSingleton<UIMgr>.Instance.CharacterPortrait;
                        SkillTable.Base.Param skillData = MonoSingleton<GameMgr>.Instance.GameTableData.GetCharacterSkill(itemData.ID);
                        spSkill.atlas = MonoSingleton<UIMgr>.Instance.GetAtlas(skillData.AtlasName);
                        spSkill.spriteName = skillData.SkillIcon;
                        lbLevel.text = Helper.Bold(itemData.level.ToString());
                        lbName.text = Helper.BoldItalic(itemData.name);
                        holdAmount = itemData.holdAmount;
                        maxAmount = itemData.maxAmount;
                    }
                    break;

                case GoodsType.Dice:
                    {
                        NGUITools.SetActive(spSkill.gameObject, false);
                        spIcon.atlas = MonoSingleton<UIMgr>.Instance.DiceIcon;
                        lbLevel.text = itemData.level.ToString();
                        holdAmount = itemData.holdAmount;
                        maxAmount = itemData.maxAmount;
                    }
                    break;
            }
            spIcon.spriteName = itemData.spriteName;

            // Depth
            int idxOffset = 0;
            // Each slot owns a block of ten depths and uses the first five. Index 3 gives icon 30,
            // skill 31, level 32, name background 33 and name 34, so later slots draw above
            // earlier ones.
            int wValue = index * 10;
            spIcon.depth = wValue + idxOffset++;
            spSkill.depth = wValue + idxOffset++;
            lbLevel.depth = wValue + idxOffset++;
            spNameBG.depth = wValue + idxOffset++;
            lbName.depth = wValue + idxOffset++;
        }
    }
}
