/*
 * Fills the detail view of a single card from UICardItemData. Character cards use the portrait
 * atlas, show the mana and skill icons, and take their skill icon, localized skill name and
 * description, and mana cost from the game table entry for the card ID. Dice cards use the dice
 * icon atlas, hide the mana and skill icons and clear the three skill labels, so a reused view
 * drops any earlier character text. Any other type changes only the sprite name.
 */
using UnityEngine;

namespace DiceClient
{
    public class UIPlayerDetailCardItem : MonoBehaviour
    {
        public UISprite spIcon;
        public UISprite spSkill;
        public UILabel lbLevel;
        public UILabel lbName;

        [HideInInspector]
        public int index = -1;

        public UICardItemData itemData;

        public UISprite spManaIcon;
        public UILabel lbSkillName;
        public UILabel lbSkillDec;
        public UILabel lbSkillMana;

        public void Set(int idx, UICardItemData data)
        {
            index = idx;
            itemData = data;
            SetUI();
        }

        private void SetUI()
        {
            // Null data leaves the view untouched.
            if ( itemData == null ) return;

            int holdAmount = -1;
            int maxAmount = -1;

            switch ( itemData.type )
            {
                case GoodsType.Character:
                    {
                        NGUITools.SetActive(spManaIcon.gameObject, true);
                        NGUITools.SetActive(spSkill.gameObject, true);

                        spIcon.atlas = MonoSingleton<UIMgr>.Instance.CharacterPortrait;

                        // The skill entry is used without a check, so the table must hold a skill
                        // for every character ID shown here.
                        SkillTable.Base.Param skillData = MonoSingleton<GameMgr>.Instance.GameTableData.GetCharacterSkill(itemData.ID);
                        spSkill.atlas = MonoSingleton<UIMgr>.Instance.GetAtlas(skillData.AtlasName);
                        spSkill.spriteName = skillData.SkillIcon;
                        lbLevel.text = itemData.level.ToString();
                        lbName.text = itemData.name;
                        holdAmount = itemData.holdAmount;
                        maxAmount = itemData.maxAmount;

                        lbSkillName.text = NJGLocalization.Get(skillData.SkillName);
                        lbSkillDec.text = NJGLocalization.Get(skillData.SkillDec);
                        lbSkillMana.text = skillData.CostMana.ToString();
                    }
                    break;

                case GoodsType.Dice:
                    {
                        NGUITools.SetActive(spManaIcon.gameObject, false);
                        NGUITools.SetActive(spSkill.gameObject, false);

                        spIcon.atlas = MonoSingleton<UIMgr>.Instance.DiceIcon;

                        lbLevel.text = itemData.level.ToString();
                        lbName.text = itemData.name;
                        lbSkillName.text = string.Empty;
                        lbSkillDec.text = string.Empty;
                        lbSkillMana.text = string.Empty;
                    }
                    break;
            }
            // The sprite name is set after the switch, so it resolves against the atlas just
            // chosen.
            spIcon.spriteName = itemData.spriteName;
        }
    }
}
