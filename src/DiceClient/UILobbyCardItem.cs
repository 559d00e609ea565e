/*
 * Fills a lobby card slot from a UICardItemData and shows or hides it. Set records the slot index
 * and data, activates the object and redraws. Only Character cards get the portrait atlas, a skill
 * icon looked up in the game table by card ID, and bold level and name text. Dice and Foothold
 * cards get just their sprite name, on whatever atlas the icon already has.
 */
using UnityEngine;

namespace DiceClient
{
    public class UILobbyCardItem : MonoBehaviour
    {
        public GameObject goBottomImg;
        public UISprite spWhiteBoard;
        public UISprite spIcon;
        public UISprite spSkill;
        public UILabel lbLevel;
        public UILabel lbName;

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
            // Null data leaves every widget as it was, including the sprite name.
            if ( itemData == null ) return;

            int holdAmount = -1;
            int maxAmount = -1;

            switch ( itemData.type )
            {
                case GoodsType.Character:
                    spIcon.atlas = MonoSingleton<UIMgr>.Instance.CharacterPortrait;
                    SkillTable.Base.Param skillData = MonoSingleton<GameMgr>.Instance.GameTableData.GetCharacterSkill(itemData.ID);
                    spSkill.atlas = MonoSingleton<UIMgr>.Instance.GetAtlas(skillData.AtlasName);
                    spSkill.spriteName = skillData.SkillIcon;
                    lbLevel.text = Helper.Bold(itemData.level.ToString());
                    lbName.text = Helper.BoldItalic(itemData.name);
                    holdAmount = itemData.holdAmount;
                    maxAmount = itemData.maxAmount;
                    break;

                case GoodsType.Dice:
                    break;

                case GoodsType.Foothold:
                    break;
            }
            spIcon.spriteName = itemData.spriteName;
        }

        public void ShowBottomImg(bool flag)
        {
            // The white board is made fully transparent whatever the flag is; only the bottom
            // image follows the flag.
            spWhiteBoard.color = new Color(1f, 1f, 1f, 0f);
            goBottomImg.SetActive(flag);
        }
    }
}
