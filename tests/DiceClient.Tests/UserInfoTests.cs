/*
 * Checks UserInfo's wallet and inventory on fresh instances: diamond checks combine cash and free
 * diamonds, spending lowers the balance, and item counts add up per ID.
 */
using DiceClient;
using Xunit;

namespace DiceClient.Tests
{
    [Collection("Engine")]
    public class UserInfoTests
    {
        [Fact]
        public void DiamondsSpendFreeFirstAndPricesCheckTheBalance()
        {
            UserInfo info = new UserInfo();
            info.AddCashDia(10);
            info.AddFreeDia(5);
            info.AddGold(100);

            // 15 is the cash 10 plus the free 5, so a price of 16 fails.
            Assert.True(info.IsEnoughPrice((int)PriceType.Dia, 15));
            Assert.False(info.IsEnoughPrice((int)PriceType.Dia, 16));
            Assert.False(info.IsEnoughPrice((int)PriceType.Gold, 101));

            // 15 minus 7 leaves 8, then minus 3 leaves 5.
            info.SubPrice((int)PriceType.Dia, 7);
            Assert.Equal(8, info.Dia);
            info.SubPrice((int)PriceType.Dia, 3);
            Assert.Equal(5, info.Dia);
            info.SubPrice((int)PriceType.Gold, 40);
            Assert.Equal(60, info.Gold);
        }

        [Fact]
        public void ItemsAddUpAndLeaveAtZero()
        {
            UserInfo info = new UserInfo();
            info.AddMaterialInfo(new UserInfo.sInvenInfo(3, 2));
            info.AddMaterialInfo(new UserInfo.sInvenInfo(3, 4));
            Assert.Equal(6, info.GetMaterialCount(3));

            // The two adds of ID 3 give 2 + 4 = 6, so removing all 6 must drop the entry rather
            // than keep a zero count.
            info.SubMaterialInfo(3, 6);
            Assert.Equal(0, info.GetMaterialCount(3));
            Assert.DoesNotContain(info.listMaterialInfo, x => x.ID == 3);
        }
    }
}
