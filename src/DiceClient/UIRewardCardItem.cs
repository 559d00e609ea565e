/*
 * Displays one reward as a card icon with a count label. Init must run first: it instantiates the
 * card-item prefab, shrinks its inner scale node and parents it under transCardPos. Set then
 * formats the count, sets the background height and builds display data for Character, Dice, Gold
 * or Box goods, which it hands to the card item. Any other goods type leaves the entry untouched.
 * Every handled case of Set dereferences cardItem, so IsInit must be true before Set is called.
 */
using UnityEngine;

namespace DiceClient
{
    public class UIRewardCardItem : MonoBehaviour
    {
        public enum eType
        {
            Box = 0,
            Card,
            Gold,
        }
        public Transform transCardPos;
        public UISprite spBG;
        public UILabel lbCount;

        private UICardItem cardItem = null;
        /// <summary>
        /// True once Init has created the card item, and false until then.
        /// </summary>
        public bool IsInit
        {
            get
            {
                return(cardItem != null);
            }
        }
        private int hideCountBGHeight = 250;
        /// <summary>
        /// Background height that every handled case of Set applies.
        /// </summary>
        private int showCountBGHeight = 286;
        public void Init()
        {
            GameObject goCardItem = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/UI/Scene/Lobby/UIItems/UICardItem.prefab", true);

            cardItem = goCardItem.GetComponent<UICardItem>();
            // Shrinks the card to 85% through its inner goScale node, leaving the root transform
            // free for parenting.
            cardItem.goScale.transform.localScale = Vector3.one * 0.85f;
            cardItem.transform.parent = transCardPos;
            cardItem.gameObject.InitialTransform();

        }
        public void Set(GoodsType type, int matId, int cardCnt)
        {
            UICardItemData itemData = null;
            switch (type)
            {
                case GoodsType.Character:
                    {
                        // Character and dice counts read as multipliers, so cardCnt 3 shows "x3".
                        // matId is resolved to a table entry through the piece lookup.
                        lbCount.text = "x" + cardCnt;
                        lbCount.ToBold();
                        CharacterTable.Base.Param param
                            = MonoSingleton<GameMgr>.Instance.GameTableData.GetCharacterByPiece(matId);

                        cardItem.gameObject.SetActive(true);
                        itemData = new UICardItemData(param, GoodsType.Character,
                            UICardItemData.eState.OnlyShow, null);
                        itemData.level = 0;
                        spBG.height = showCountBGHeight;

                    }
                    break;

                case GoodsType.Dice:
                    {

                        lbCount.text = "x" + cardCnt;
                        lbCount.ToBold();
                        DiceTable.Base.Param param =
                            MonoSingleton<GameMgr>.Instance.GameTableData.GetDiceByPiece(matId);

                        cardItem.gameObject.SetActive(true);
                        itemData = new UICardItemData(param, GoodsType.Dice,
                            UICardItemData.eState.OnlyShow, null);
                        itemData.level = 0;
                        spBG.height = showCountBGHeight;

                    }
                    break;

                case GoodsType.Gold:
                    {
                        // Gold gets a sign prefix only when positive: 150 shows "+150", while 0
                        // shows "0" and -20 shows "-20" through ToString.
                        if (cardCnt > 0)
                        {
                            lbCount.text = "+" + cardCnt;
                        }
                        else
                        {
                            lbCount.text = cardCnt.ToString();
                        }

                        lbCount.ToBold();
                        cardItem.gameObject.SetActive(true);
                        // Gold uses id -1 and the Holding state, where character and dice cards
                        // use their table entry and OnlyShow.
                        itemData = new UICardItemData(-1, GoodsType.Gold,
                            UICardItemData.eState.Holding, null);
                        spBG.height = showCountBGHeight;
                    }

                    break;

                case GoodsType.Box:
                    {

                        lbCount.text = "x" + cardCnt;
                        lbCount.ToBold();
                        cardItem.gameObject.SetActive(true);
                        itemData = new UICardItemData(matId, GoodsType.Box,
                            UICardItemData.eState.Holding, null);
                        spBG.height = showCountBGHeight;
                    }
                    break;
                // Unhandled types leave itemData null, so Set returns below without changing the
                // label, background or card.
                default:
                    break;

            }
            if (itemData != null)
            {
                // Clicking and click events are switched off for every reward card built here.
                itemData.IsEnableClick = false;
                itemData.IsEnableClickEvent = false;
            }

            if (itemData == null)
                return;

            cardItem.UpdateData(itemData);
        }
    }
}
