/*
 * Checks what the client keeps when the lobby server refuses a gold buy or a card level-up, and
 * how a paid-diamond message fed straight to the lobby proxy is applied. Each test logs in against
 * test servers of its own, which Dispose stops.
 */
using System;
using System.IO;
using DiceServer;
using Xunit;
using static DiceClient.Tests.LobbyTests;

namespace DiceClient.Tests
{
    /// <summary>
    /// The rules and error paths the lobby's jobs rest on: what the client keeps when the server
    /// refuses, and what it reads from replies the jobs do not reach.
    /// </summary>
    [Collection("Engine")]
    public class LobbyRuleTests : IDisposable
    {
        private readonly Servers servers = Servers.Start();

        public void Dispose()
        {
            servers.Stop();
        }

        [Fact]
        public void AGoldBuyTheServerRefusesAddsNoGoldAndCountsNoPurchase()
        {
            // Logging in before the account is changed leaves the client with its old diamond
            // count while the server holds the new one.
            Assert.True(GameRun.LogIn("gold-bob"));
            // The diamonds went elsewhere: the client still counts 100, the server none.
            Account a = Account(servers, "gold-bob", x => x.FreeDia = 0);
            // The records are not cleared between tests, so purchases are counted before and after
            // instead of from zero.
            int bought = Umeng.Analytics.Records.FindAll(x => x == "Buy(1, 1000, 10)").Count;
            Play("call UILobby.OnBtnPurchaseGold", "call UIShopItem[1,000].OnBuyBtn", "call UIPopup.OnBtnPopupOk");
            Assert.Equal(3000, a.Gold);
            Assert.Equal(3000, Me.Gold);
            Assert.Equal(100, Me.Dia);
            Assert.Equal(bought, Umeng.Analytics.Records.FindAll(x => x == "Buy(1, 1000, 10)").Count);
        }

        [Fact]
        public void ACardLevelUpTheServerRefusesLeavesTheCardAndTheGold()
        {
            // The account is changed before login, so the client starts from the server's state
            // and the level-up is refused with ERR_WS_INVEN_CNT.
            Account a = Account(servers, "pieces-bob", x => x.AddPieces(10004, -5));
            Assert.True(GameRun.LogIn("pieces-bob"));
            Play("call UILobby.OnBtnuiTeamMgrDlgOpen", "call UIEquipCardItem[Bolt].OnBtnInfo", "call UICardInfomation.OnLevelUp");
            Assert.Contains("ERR_WS_INVEN_CNT", Screen);
            Assert.Equal(1, Me.GetCharacterInfo(4).level);
            Assert.Equal(3000, Me.Gold);
            Assert.Equal(1, a.Characters.Find(x => x.ID == 4).level);
        }

        [Fact]
        public void APaidDiamondPurchaseCarriesItsDiamondsAndCreditsTheTableAmount()
        {
            Assert.True(GameRun.LogIn("paid-bob"));
            ResShopDiaBuy paid = new ResShopDiaBuy();
            Events.HandlerImpl1<ResShopDiaBuy>.Method onBuy = x => paid = x;
            Events.Subscribe(EventEnum.OnShopDiaBuy, onBuy);
            try
            {
                // MSG_WS_BUY_SUCCESS, as the server sends it once a store payment is through.
                MemoryStream frame = new MemoryStream();
                BinaryWriter w = new BinaryWriter(frame);
                // Size 18 is the whole frame: three ushorts (6 bytes) plus three ints (12 bytes).
                w.Write((ushort)18);
                w.Write((ushort)eNetMessageID.MSG_WS_BUY_SUCCESS);
                w.Write((ushort)0);
                // The three ints come back as cashDia 300, freeDia 30 and shopIndex 2, as the
                // asserts below check.
                w.Write(300);
                w.Write(30);
                w.Write(2);
                MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.OnRecieve(frame.ToArray());
            }
            finally
            {
                Events.Unsubscribe(EventEnum.OnShopDiaBuy, onBuy);
            }
            Assert.Equal(2, paid.shopIndex);
            Assert.Equal(300, paid.cashDia);
            Assert.Equal(30, paid.freeDia);
            // Diamonds grow by the table's amount for shop index 2, not by the 300 and 30 the
            // message carried.
            Assert.Equal(100 + MonoSingleton<GameMgr>.Instance.GameTableData.GetDiaGoodsByShopIndex(2).Amount, Me.Dia);
        }
    }
}
