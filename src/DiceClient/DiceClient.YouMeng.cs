/*
 * Reports game economy events to Umeng analytics. Init starts the SDK with a channel label derived
 * from an EChannel value. Buy and Pay look up shop and goods tables through the
 * MonoSingleton<GameMgr> instance and pass a derived item id, count and price to GA.Buy or GA.Pay.
 * Buy needs the purchase type, the item index and the count. Pay needs only a DiaLists index and
 * picks its pay source from GameMgr's current Platform, not from the value given to Init.
 */
using System;
using UnityEngine;
using Umeng;

namespace DiceClient
{
    public class YouMeng : MonoBehaviour
    {
        void Start()
        {

        }

        /// <summary>
        /// Maps each known channel to a fixed label, so the Umeng channel id is a plain string; for
        /// example YOUXI4399 becomes "4399", not the enum name.
        /// </summary>
        public void Init(EChannel platform)
        {
            string newMediaType = string.Empty;
            switch (platform)
            {
                case EChannel.BAIDU:
                    newMediaType = "BAIDU";
                    break;
                case EChannel.JIUYOU:
                    newMediaType = "JIUYOU";
                    break;
                case EChannel.QIHU360:
                    newMediaType = "QIHU360";
                    break;
                case EChannel.QQHALL:
                    newMediaType = "QQHALL";
                    break;
                case EChannel.XIAOMI:
                    newMediaType = "XIAOMI";
                    break;
                case EChannel.YINGYONGBAO:
                    newMediaType = "YINGYONGBAO";
                    break;
                case EChannel.YOUXI4399:
                    newMediaType = "4399";
                    break;
                // Any other EChannel value still starts the SDK, under the label "unknown".
                default:
                    newMediaType = "unknown";
                    break;
            }
            // Starts the session with the literal app key and the chosen label, then turns on SDK
            // logging.
            Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", newMediaType);
            Analytics.SetLogEnabled(true);
        }

        /// <summary>
        /// 要计算消费统计，开发者必须自己维护账户余额，并在完成每一笔买入行为之后调用这个方法。
        /// </summary>
        /// <param name="type">购买类型：0=角色卡片&骰子，1=盲盒，2=金币</param>
        /// <param name="index">购买项的索引,0=卡片或骰子的IndexGoodId,1=盲盒的盒子类型,2=金币的商品ID</param>
        /// <param name="amount">购买数量</param>
        public void Buy(int type, int index, int amount, double NeedInputPrice = 0)
        {
            // type is cast straight to EGOODS_BUY_TYPE; any value other than CHARACTER, BOX or
            // GOLD falls to default and reports nothing.
            switch ((ShopMgr.EGOODS_BUY_TYPE)type)
            {
                case ShopMgr.EGOODS_BUY_TYPE.CHARACTER:
                    {
                        //本次购买的卡片或骰子
                        ShopTable.ItemList.Param cItemInfo = MonoSingleton<GameMgr>.Instance.GameTableData.ShopData.ItemLists.Find((x) => { return x.ItemIndex == index; });
                        // Expects index to match an ItemLists entry, since the lookup result is
                        // dereferenced with no null check; the card type of its material then
                        // picks the id format below.
                        MaterialTable.Base.Param cMaterialInfo = MonoSingleton<GameMgr>.Instance.GameTableData.GetMaterial(cItemInfo.ItemIndex);
                        GoodsType cType = MonoSingleton<GameMgr>.Instance.GameTableData.GetCardType(cMaterialInfo.Index);
                        CharacterTable.Base.Param cCharacterInfo = null;

                        switch (cType)
                        {
                            // Cards report the bare index, so index 5 gives id "5", with the
                            // caller's NeedInputPrice as the price.
                            case GoodsType.Character:
                                //卡片用索引
                                //这样能和骰子区分开来
                                GA.Buy("" + index.ToString(), amount, NeedInputPrice);
                                break;

                            // Dice get a leading "1", so index 5 gives id "15"; any other card
                            // type reports nothing.
                            case GoodsType.Dice:
                                //骰子用"1"+索引
                                //这样统计能区分开骰子的信息
                                GA.Buy("1" + index.ToString(), amount, NeedInputPrice);
                                break;

                            default:
                                break;
                        }
                    }
                    break;

                case ShopMgr.EGOODS_BUY_TYPE.BOX:
                    {
                        //商店中显示的当前盲盒
                        ShopTable.BoxList.Param cCurrentBox = MonoSingleton<GameMgr>.Instance.GameTableData.ShopData.BoxLists.Find((x) => { return x.Channel == MonoSingleton<GameMgr>.Instance.MyInfo.Channel; });

                        int cPriceType = 0;
                        int cPrice = 0;
                        // Matches index against the four box slots of the BoxLists entry whose
                        // Channel equals the player's Channel, and the first match wins; if no
                        // slot matches, cPrice stays 0 and 0 is reported.
                        if (cCurrentBox.Box1 == index)
                        {
                            cPriceType = cCurrentBox.Box1PriceType;
                            cPrice = cCurrentBox.Box1Price;
                        }
                        else if (cCurrentBox.Box2 == index)
                        {
                            cPriceType = cCurrentBox.Box2PriceType;
                            cPrice = cCurrentBox.Box2Price;
                        }
                        else if (cCurrentBox.Box3 == index)
                        {
                            cPriceType = cCurrentBox.Box3PriceType;
                            cPrice = cCurrentBox.Box3Price;
                        }
                        else if (cCurrentBox.Box4 == index)
                        {
                            cPriceType = cCurrentBox.Box4PriceType;
                            cPrice = cCurrentBox.Box4Price;
                        }

                        RewardBoxTable.Base.Param cBoxInfo = MonoSingleton<GameMgr>.Instance.GameTableData.GetBoxInfo(index);

                        // Boxes report the table price of the matched slot and ignore
                        // NeedInputPrice; for example, an index equal to Box2 sends Box2Price.
                        GA.Buy(index.ToString(), amount, cPrice);
                    }
                    break;

                case ShopMgr.EGOODS_BUY_TYPE.GOLD:
                    ShopTable.GoldList.Param cGoodInfo = MonoSingleton<GameMgr>.Instance.GameTableData.ShopData.GoldLists.Find((x) => { return x.Index == index; });
                    // Gold reports the amount argument as the number of packs, each at the pack's
                    // Price.
                    GA.Buy(index.ToString(), amount, cGoodInfo.Price);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// 要计算支付统计，开发者需要在每一次充值到账之后，调用这个方法。
        /// </summary>
        /// <param name="index">ShopTable.DiaList里的Index.</param>
        public void Pay(int index)
        {
            // Two lookups run in order: the DiaLists entry for index gives a GoodsID, and that
            // goods record supplies the price and amount sent to GA.Pay; neither result is
            // null-checked.
            ShopTable.DiaList.Param cChargeInfo = MonoSingleton<GameMgr>.Instance.GameTableData.ShopData.DiaLists.Find((x) => { return x.Index == index; });
            GoodsTable.Base.Param cGoodsInfo = MonoSingleton<GameMgr>.Instance.GameTableData.GoodsData.FindBase(cChargeInfo.GoodsID);

            // The pay source follows GameMgr's Platform; a platform without a case here records no
            // payment.
            switch (MonoSingleton<GameMgr>.Instance.Platform)
            {
                case EChannel.YINGYONGBAO:
                    GA.Pay(cGoodsInfo.Price, GA.PaySource.应用宝, cGoodsInfo.Amount);
                    break;
                case EChannel.QQHALL:
                    GA.Pay(cGoodsInfo.Price, GA.PaySource.QQ大厅, cGoodsInfo.Amount);
                    break;
                case EChannel.JIUYOU:
                    GA.Pay(cGoodsInfo.Price, GA.PaySource.九游, cGoodsInfo.Amount);
                    break;
                case EChannel.XIAOMI:
                    GA.Pay(cGoodsInfo.Price, GA.PaySource.小米, cGoodsInfo.Amount);
                    break;
                case EChannel.QIHU360:
                    GA.Pay(cGoodsInfo.Price, GA.PaySource.奇虎360, cGoodsInfo.Amount);
                    break;
                case EChannel.BAIDU:
                    GA.Pay(cGoodsInfo.Price, GA.PaySource.百度, cGoodsInfo.Amount);
                    break;
                case EChannel.YOUXI4399:
                    GA.Pay(cGoodsInfo.Price, GA.PaySource.游戏4399, cGoodsInfo.Amount);
                    break;
                default:
                    break;
            }
        }

        void Update()
        {

        }
    }
}
