/*
 * Shows one reward as an icon, a localized name and a quantity, taken from either a RewardData or
 * an inventory entry. Material rewards take their icon and name key from the material table, and
 * both are blanked when the table has no entry. Diamonds, gold and money use fixed sprite names
 * and localization keys. Types that a switch does not handle keep the icon and name already on the
 * widget, while the quantity is always rewritten.
 */
using UnityEngine;

namespace DiceClient
{
    public class UIRewardItem : MonoBehaviour
    {
        public UISprite spIcon;
        public UILabel lbName;
        public UILabel lbQty;

        /// <summary>
        /// This overload switches on data.state rather than an item ID, and only the Card case
        /// looks up the material table, by itemIndex.
        /// </summary>
        public void Set(RewardData data)
        {
            switch ( data.state )
            {
                case RewardData.eRewardType.Card:
                    {
                        string resStr = string.Empty;
                        MaterialTable.Base.Param param = MonoSingleton<GameMgr>.Instance.GameTableData.GetMaterial(data.itemIndex);
                        if ( param == null )
                        {
                            spIcon.spriteName = string.Empty;
                            lbName.text = string.Empty;
                        }
                        else
                        {
                            spIcon.spriteName = param.Icon;
                            lbName.text = NJGLocalization.Get(param.Name);
                        }
                    }
                    break;

                case RewardData.eRewardType.Dia:
                    spIcon.spriteName = "Dia";
                    lbName.text = NJGLocalization.Get("name_dia");
                    break;

                case RewardData.eRewardType.Gold:
                    spIcon.spriteName = "Gold";
                    lbName.text = NJGLocalization.Get("name_gold");
                    break;
            }
            // Quantity uses n0, so 12345 prints as 12,345 in en-US.
            lbQty.text = data.itemQty.ToString("n0");
        }

        public void Set(UserInfo.sInvenInfo data)
        {
            // Materials are recognized by Helper.IsMaterial on the ID; any other ID is cast to a
            // GoodsType value.
            if ( Helper.IsMaterial(data.ID) )
            {
                string resStr = string.Empty;
                MaterialTable.Base.Param param = MonoSingleton<GameMgr>.Instance.GameTableData.GetMaterial(data.ID);
                if ( param == null )
                {
                    spIcon.spriteName = string.Empty;
                    lbName.text = string.Empty;
                }
                else
                {
                    spIcon.spriteName = param.Icon;
                    lbName.text = NJGLocalization.Get(param.Name);
                }
            }
            else
            {
                switch ( (GoodsType)data.ID )
                {
                    // Both kinds of diamond share one icon and name.
                    case GoodsType.Free_Dia:
                    case GoodsType.Cash_Dia:
                        spIcon.spriteName = "Dia";
                        lbName.text = NJGLocalization.Get("name_dia");
                        break;

                    case GoodsType.Gold:
                        spIcon.spriteName = "Gold";
                        lbName.text = NJGLocalization.Get("name_gold");
                        break;

                    case GoodsType.Money:
                        spIcon.spriteName = "Money";
                        lbName.text = NJGLocalization.Get("name_money");
                        break;
                }
            }

            lbQty.text = data.cnt.ToString("n0");
        }
    }
}
