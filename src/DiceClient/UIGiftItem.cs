/*
 * Renders one reward entry of a mail. Set stores an sMailItem, and UpdateInfo switches on its
 * itemType to turn on one icon family (box, diamond or gold, money, or a card with a grade ring)
 * and format the count label. Unknown types hide the whole object, and every call first
 * reactivates it so a reused item can appear again. Card rewards look up the piece's card type and
 * grade in the game tables.
 */
namespace DiceClient
{
    using UnityEngine;

    public class UIGiftItem : MonoBehaviour
    {
        public UISprite spBoxIcon;
        public UISprite spMoneyIcon;
        public UISprite spCardIcon;
        public UISprite spCardIconBG;
        public UISprite spGoldDiaIcon;
        public UILabel lbCount;

        private sMailItem mailItem;

        public void Set(sMailItem item)
        {
            this.mailItem = item;
            this.UpdateInfo();
        }

        private void UpdateInfo()
        {
            // The reactivation has to come first because the default branch hides the object;
            // without it, an item once hidden for an unknown type would stay hidden.
            base.gameObject.SetActive(true);

            switch ((eMailItemType)this.mailItem.itemType)
            {
                case eMailItemType.Box:
                    {
                        NGUITools.SetActive(this.spBoxIcon.gameObject, true);
                        NGUITools.SetActive(this.spMoneyIcon.gameObject, false);
                        NGUITools.SetActive(this.spCardIcon.gameObject, false);
                        NGUITools.SetActive(this.spCardIconBG.gameObject, false);
                        NGUITools.SetActive(this.spGoldDiaIcon.gameObject, false);

                        // The box icon comes from the reward box table. If the lookup returns
                        // null, the previous sprite name stays, and the count label is left blank.
                        RewardBoxTable.Base.Param boxInfo = MonoSingleton<GameMgr>.Instance.GameTableData.GetBoxInfo(this.mailItem.itemID);

                        if (null != boxInfo)
                        {
                            this.spBoxIcon.spriteName = boxInfo.Icon;
                        }

                        this.lbCount.text = string.Empty;
                    }
                    break;
                // Both diamond types share the "reward_dia" sprite and the "+N" label.
                case eMailItemType.Cash_Dia:
                case eMailItemType.Free_Dia:
                    {
                        NGUITools.SetActive(this.spBoxIcon.gameObject, false);
                        NGUITools.SetActive(this.spMoneyIcon.gameObject, false);
                        NGUITools.SetActive(this.spCardIcon.gameObject, false);
                        NGUITools.SetActive(this.spCardIconBG.gameObject, false);
                        NGUITools.SetActive(this.spGoldDiaIcon.gameObject, true);

                        this.spGoldDiaIcon.spriteName = "reward_dia";
                        this.lbCount.text = Helper.Bold("+" + this.mailItem.itemCnt);
                    }
                    break;
                case eMailItemType.Gold:
                    {
                        NGUITools.SetActive(this.spBoxIcon.gameObject, false);
                        NGUITools.SetActive(this.spMoneyIcon.gameObject, false);
                        NGUITools.SetActive(this.spCardIcon.gameObject, false);
                        NGUITools.SetActive(this.spCardIconBG.gameObject, false);
                        NGUITools.SetActive(this.spGoldDiaIcon.gameObject, true);

                        this.spGoldDiaIcon.spriteName = "reward_gold";
                        this.lbCount.text = Helper.Bold("+" + this.mailItem.itemCnt);
                    }
                    break;
                // Money shows only its own icon and hides every other icon, including spCardIconBG.
                case eMailItemType.Money:
                    {
                        NGUITools.SetActive(this.spBoxIcon.gameObject, false);
                        NGUITools.SetActive(this.spMoneyIcon.gameObject, true);
                        NGUITools.SetActive(this.spCardIcon.gameObject, false);
                        NGUITools.SetActive(this.spCardIconBG.gameObject, false);
                        NGUITools.SetActive(this.spGoldDiaIcon.gameObject, false);

                        this.lbCount.text = Helper.Bold("+" + this.mailItem.itemCnt);
                    }
                    break;
                case eMailItemType.Item:
                    {
                        NGUITools.SetActive(this.spBoxIcon.gameObject, false);
                        NGUITools.SetActive(this.spMoneyIcon.gameObject, false);
                        NGUITools.SetActive(this.spCardIcon.gameObject, true);
                        NGUITools.SetActive(this.spCardIconBG.gameObject, true);
                        NGUITools.SetActive(this.spGoldDiaIcon.gameObject, false);

                        // itemID is a piece ID. Its card type decides whether the character or the
                        // dice is looked up by piece, and the grade comes from the material row
                        // with the same ID. The count uses "x" instead of "+".
                        int nGrade = 0;
                        string strGrade = string.Empty;
                        switch (MonoSingleton<GameMgr>.Instance.GameTableData.GetCardType(this.mailItem.itemID))
                        {
                            case GoodsType.Character:
                                {
                                    CharacterTable.Base.Param data = MonoSingleton<GameMgr>.Instance.GameTableData.GetCharacterByPiece(this.mailItem.itemID);
                                    this.spCardIcon.atlas = MonoSingleton<UIMgr>.Instance.CharacterPortrait;
                                    this.spCardIcon.spriteName = data.Icon;

                                    nGrade = MonoSingleton<GameMgr>.Instance.GameTableData.GetMaterial(mailItem.itemID).Grade;
                                    GameData.eGrade eGrade = (GameData.eGrade)nGrade;

                                    strGrade = eGrade.ToString();
                                    break;
                                }
                            case GoodsType.Dice:
                                {
                                    DiceTable.Base.Param data = MonoSingleton<GameMgr>.Instance.GameTableData.GetDiceByPiece(this.mailItem.itemID);
                                    this.spCardIcon.atlas = MonoSingleton<UIMgr>.Instance.DiceIcon;
                                    this.spCardIcon.spriteName = data.Icon;

                                    nGrade = MonoSingleton<GameMgr>.Instance.GameTableData.GetMaterial(mailItem.itemID).Grade;
                                    strGrade = ((GameData.eGrade)nGrade).ToString();
                                    break;
                                }
                        }

                        // The grade ring sprite is built from the enum name, for example
                        // "icon_circle_normal". If the card type is neither character nor dice,
                        // the card icon keeps its previous atlas and sprite.
                        this.spCardIconBG.spriteName = "icon_circle_" + strGrade;

                        this.lbCount.text = Helper.Bold("x" + this.mailItem.itemCnt);
                    }
                    break;
                default:
                    // Any item type not handled above hides this entry.
                    base.gameObject.SetActive(false);
                    break;
            }
        }
    }
}
