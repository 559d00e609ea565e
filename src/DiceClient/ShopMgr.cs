// The game's own shop constants: the kinds of purchase that YouMeng.Buy reports to analytics.
namespace DiceClient
{
    public class ShopMgr
    {
        /// <summary>
        /// Purchase kinds as YouMeng.Buy receives them (its type argument): 0 a character or dice
        /// card, 1 a box, 2 gold.
        /// </summary>
        public enum EGOODS_BUY_TYPE
        {
            CHARACTER = 0,
            BOX = 1,
            GOLD = 2,
        }
    }
}
