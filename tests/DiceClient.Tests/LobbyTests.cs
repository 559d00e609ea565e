/*
 * Drives the lobby's features end to end. Each test can first shape a server-side account through
 * the Account helper, then logs in with GameRun.LogIn and feeds Player command lines through Play.
 * Each check then reads three views: the server's Account, the client's own copy in Me, and the
 * rendered text in Screen. xUnit builds a new instance for each Fact, so every test starts its own
 * Servers in the field initializer and stops them in Dispose. Tests join the "Engine" collection
 * because the engine's objects are static and cannot be shared by parallel runs.
 */
using System;
using DiceServer;
using Xunit;

namespace DiceClient.Tests
{
    /// <summary>
    /// The lobby's jobs, each from the lobby through the game's screens with the Player's
    /// commands, against the stand-in servers: the reply changes the account and the screen.
    /// </summary>
    [Collection("Engine")]
    public class LobbyTests : IDisposable
    {
        /// <summary>
        /// Starts when xUnit constructs the instance, so each test gets servers that no other test
        /// has touched.
        /// </summary>
        private readonly Servers servers = Servers.Start();

        /// <summary>
        /// xUnit calls this after each test, even when an assertion failed, so the servers never
        /// outlive their test.
        /// </summary>
        public void Dispose()
        {
            servers.Stop();
        }

        /// <summary>
        /// Read from the GameMgr singleton on every access, so after a second log-in it returns the
        /// new run's info and not an earlier one.
        /// </summary>
        internal static UserInfo Me
        {
            get { return MonoSingleton<GameMgr>.Instance.MyInfo; }
        }

        /// <summary>
        /// Rebuilt on every read. Tests match substrings such as "label: [b]text[/b]", "[dialog]
        /// Name", "[on] toggle" and "[slider] name value", and take a local copy when they check it
        /// several times.
        /// </summary>
        internal static string Screen
        {
            get { return global::Player.Commands.Show(); }
        }

        /// <summary>Runs Player command lines, the game running a second after each.</summary>
        internal static void Play(params string[] lines)
        {
            // Lines run strictly in order, and each one waits for the screen changes and server
            // replies the line before it started.
            foreach (string line in lines)
            {
                GameRun.Do(line);
                // The condition never holds, so this always runs a full second of game time,
                // sleeping a little each frame so that the servers can answer.
                GameRun.RunUntil(() => false, 1f);
            }
        }

        /// <summary>The server's account of a login ID; one made before its first log-in can be set up.</summary>
        internal static Account Account(Servers servers, string pid, Action<Account> setUp = null)
        {
            // Holding the store's Sync lock makes the find-or-create and the setUp one step with
            // respect to other code that locks the same object.
            lock (servers.Store.Sync)
            {
                // If no log-in has made the account yet, the test creates it here, so setUp can
                // change gold, stands or exp before the client first reads them. Later assertions
                // read changes from this same Account object.
                Account a = servers.Store.FindByPid(pid) ?? servers.Store.Create(pid, false);
                setUp?.Invoke(a);
                return a;
            }
        }

        [Fact]
        public void ADeckTakesACharacterADieAndAStandAndTheDeckInUseChanges()
        {
            // Stand 2 is owned only because of this setUp, which the ReqDeckSetStand call further
            // down relies on.
            Account a = Account(servers, "deck-alice", x => x.Stands.Add(new UserInfo.sStandInfo { ID = 2 }));
            Assert.True(GameRun.LogIn("deck-alice"));
            Play("call UILobby.OnBtnuiTeamMgrDlgOpen", "call UICardItem[Tango].OnBtnClick", "call UICardItem[Tango].OnBtnUse",
                "call UIEquipCardItem[Bolt].OnBtnClick");
            // Using Tango (ID 7) puts it in the first slot. Client and server must hold the same
            // deck afterwards.
            Assert.Equal(new[] { 7, 5, 6, -1 }, Me.GetDeck().characterIDs);
            Assert.Equal(new[] { 7, 5, 6, -1 }, a.Deck(0).characterIDs);

            // A die put on a character's slot: the client leaves change mode and asks nothing.
            Play("call UITeamMgr.OnDiceTap", "call UICardItem[Stone Dice].OnBtnClick", "call UICardItem[Stone Dice].OnBtnUse",
                "call UIEquipCardItem[Mochi].OnBtnClick");
            Assert.Equal(1, a.Deck(0).diceID);
            // Stone Dice goes on the Wooden Dice slot this time, which is what makes the server
            // store diceID 2.
            Play("call UICardItem[Stone Dice].OnBtnClick", "call UICardItem[Stone Dice].OnBtnUse", "call UIEquipCardItem[Wooden Dice].OnBtnClick");
            Assert.Equal(2, Me.GetDeck().diceID);
            Assert.Equal(2, a.Deck(0).diceID);
            Assert.Contains("lbName: [b]Stone Dice[/b]", Screen);

            // Calls the proxy directly with deck 0 and stand 2, then opens the stand view so the
            // screen shows the result.
            Play("call LobbyServerProxy.ReqDeckSetStand 0 2", "call UITeamMgr.OnFootholdTap");
            Assert.Equal(2, a.Deck(0).standID);
            Assert.Equal(2, Me.UseFootholdInfo.ID);
            Assert.Contains("lbCardName: [b]Grass Stand[/b]", Screen);

            // Deck 1 still holds the start deck: the lobby shows its characters.
            Play("call LobbyServerProxy.ReqUsingDeckSet 1", "call UITeamMgr.OnBtnClose");
            // Both sides switch to deck 1: the server's UsingDeck and the slot of the client's
            // current deck.
            Assert.Equal(1, a.UsingDeck);
            Assert.Equal(1, Me.GetDeck().slot);
            Assert.Contains("[character] 4", Screen);
            Assert.DoesNotContain("[character] 7", Screen);

            // A slot emptied, then filled again, loads its pawn again.
            Play("call LobbyServerProxy.ReqDeckSetCharacter 1 2 -1", "call UILobby.OnBtnuiTeamMgrDlgOpen", "call UITeamMgr.OnBtnClose");
            Assert.DoesNotContain("[character] 6", Screen);
            Play("call LobbyServerProxy.ReqDeckSetCharacter 1 2 6", "call UILobby.OnBtnuiTeamMgrDlgOpen", "call UITeamMgr.OnBtnClose");
            Assert.Contains("[character] 6", Screen);
        }

        [Fact]
        public void CardsLevelUpForTheTablesPiecesAndGoldAndTheClientRefusesWithTooLittleGold()
        {
            // Gold 60 is enough for two 20-gold level-ups but not for the 50 gold asked below.
            Account a = Account(servers, "card-alice", x => x.Gold = 60);
            Assert.True(GameRun.LogIn("card-alice"));
            Play("call UILobby.OnBtnuiTeamMgrDlgOpen", "call UIEquipCardItem[Bolt].OnBtnInfo", "call UICardInfomation.OnLevelUp");
            // Bolt is character 4. After its level-up the gold drops from 60 to 40 and the account
            // holds 3 pieces of 10004.
            Assert.Equal(2, Me.GetCharacterInfo(4).level);
            Assert.Equal(2, a.Characters.Find(x => x.ID == 4).level);
            Assert.Equal(40, a.Gold);
            Assert.Equal(3, a.Pieces(10004));
            Assert.True(GameRun.RunUntil(() => Screen.Contains("lbCardLevel: [b]2[/b]"), 3f));

            // Wooden Dice costs the next 20 gold (40 to 20) and gives 10 exp, and the client's exp
            // must match the server's.
            Play("call UICardInfomation.OnBtnClose", "call UIEquipCardItem[Wooden Dice].OnBtnInfo", "call UICardInfomation.OnLevelUp");
            Assert.Equal(2, Me.GetDice(1).level);
            Assert.Equal(20, a.Gold);
            Assert.Equal(10, a.Exp);
            Assert.Equal(10, Me.Exp);

            // Tango (grade 2) costs 50 gold: the client says so and asks nothing.
            Play("call UICardInfomation.OnBtnClose", "call UICardItem[Tango].OnBtnInfo", "call UICardInfomation.OnLevelUp");
            Assert.Contains(NJGLocalization.Get("ui_shop_lack_gold"), Screen);
            Assert.Equal(1, a.Characters.Find(x => x.ID == 7).level);
            // Me.Gold still showing 20 shows that nothing was charged on the client side either.
            Assert.Equal(20, Me.Gold);
        }

        [Fact]
        public void AStandIsBoughtForItsPiecesAndGoldAndOneTooDearCannotBeTapped()
        {
            // Starts with 2400 gold and 10 pieces of 30003, just what Cloud Stand needs.
            Account a = Account(servers, "stand-alice", x => { x.Gold = 2400; x.AddPieces(30003, 10); });
            Assert.True(GameRun.LogIn("stand-alice"));
            Play("call UILobby.OnBtnuiFootholdMgrDlgOpen", "call UICardItem[Cloud Stand].OnBtnBuy", "call UIStandInfomation.OnBuy");
            Assert.True(Me.ContainStand(3));
            Assert.True(a.Stands.Exists(x => x.ID == 3));
            // Cloud Stand (ID 3) took 2000 gold (2400 to 400) and all 10 pieces, and gave 20 exp.
            Assert.Equal(400, a.Gold);
            Assert.Equal(0, a.Pieces(30003));
            Assert.Equal(20, Me.Exp);

            // Stone Stand costs 500 gold: its buy button is off, so a tap sends nothing.
            Play("call UIStandInfomation.OnBtnClose", "call UIStandInfomation.OnBtnClose", "call UICardItem[Stone Stand].OnBtnBuy");
            // Only 400 gold is left after the first buy, which is below the 500 shown here.
            Assert.Contains("lbBuyPrice: 500", Screen);
            UIButton buy = UnityEngine.Object.FindObjectOfType<UIStandInfomation>().btnBuy;
            Assert.False(buy.isEnabled);
            // Sends OnClick straight to the disabled button to prove that the button itself, not
            // only the command path, sends nothing.
            buy.SendMessage("OnClick");
            GameRun.RunUntil(() => false, 1f);
            // No setUp gave this account stand 2, so any sign of it here would mean the tap went
            // through.
            Assert.False(a.Stands.Exists(x => x.ID == 2));
            Assert.False(Me.ContainStand(2));
        }

        [Fact]
        public void CardOffersAreListedBoughtDearerEachCopyAndRefreshedForDiamonds()
        {
            Account a = Account(servers, "offer-alice");
            Assert.True(GameRun.LogIn("offer-alice"));
            Play("call UILobby.OnBtnUIShopMgrDlgOpen", "call UIShopMgr.OnItemShop");
            // The client lists the same offers that the server dealt to this account.
            Assert.Equal(a.Shop.shopIndex, Me.regularChangeItemInfo.shopIndex);
            // Finds the table row of the first offer, to know its item, price and MaxQty.
            ShopTable.ItemList.Param offer = MonoSingleton<GameMgr>.Instance.GameTableData.ShopData.ItemLists.Find(x => x.ShopIndex == a.Shop.shopIndex[0]);
            int pieces = a.Pieces(offer.ItemIndex);
            string name = NJGLocalization.Get(MonoSingleton<GameMgr>.Instance.GameTableData.GetMaterial(offer.ItemIndex).Name);

            Play("call UIShopItem[" + name + "].OnBuyBtn", "call ShopCardBuyWindow.OnBuyOneCard", "call ShopCardBuyWindow.OnBuyOneCard");
            Assert.Equal(2, a.Shop.boughtCnt[0]);
            // The price grows with each copy: the first copy costs Price and the second 2 × Price,
            // so two copies cost 3 × Price. With Price 10, gold goes from 3000 to 2970.
            Assert.Equal(3000 - 3 * offer.Price, a.Gold);
            Assert.Equal(3000 - 3 * offer.Price, Me.Gold);
            Assert.Equal(pieces + 2, a.Pieces(offer.ItemIndex));

            // All bought: the client sends no further buy.
            for (int i = 2; i <= offer.MaxQty; ++i)
            {
                Play("call ShopCardBuyWindow.OnBuyOneCard");
            }
            Assert.Equal(offer.MaxQty, a.Shop.boughtCnt[0]);
            // In all, 1 + 2 + … + MaxQty times Price is spent. With MaxQty 4 and Price 10, that is
            // 4 × 5 / 2 × 10 = 100, so 2900 gold remains. MaxQty × (MaxQty + 1) is always even, so
            // the division is exact.
            Assert.Equal(3000 - offer.MaxQty * (offer.MaxQty + 1) / 2 * offer.Price, a.Gold);
            Assert.Equal(offer.MaxQty, Me.regularChangeItemInfo.boughtCnt[0]);

            // Kept so the check at the end can show that a refresh never moves the end date
            // earlier.
            int endDate = a.Shop.endDate;
            Play("call ShopCardBuyWindow.OnBtnClose", "call UIShopMgr.OnShopItemRefreshBtn");
            Assert.Equal(80, a.Dia);
            Assert.Equal(80, Me.Dia);
            // A refresh resets the bought count of the new first offer to 0.
            Assert.Equal(0, a.Shop.boughtCnt[0]);
            Assert.Equal(a.Shop.shopIndex, Me.regularChangeItemInfo.shopIndex);
            Assert.True(a.Shop.endDate >= endDate);
        }

        [Fact]
        public void GoldIsBoughtForDiamondsABoxOpensAndADiamondPurchaseIsNotPaid()
        {
            Account a = Account(servers, "shop-alice");
            Assert.True(GameRun.LogIn("shop-alice"));
            Play("call UILobby.OnBtnUIShopMgrDlgOpen", "call UIShopMgr.OnGoldShop", "call UIShopItem[1,000].OnBuyBtn", "call UIPopup.OnBtnPopupOk",
                "call UIShopItem[5,500].OnBuyBtn", "call UIPopup.OnBtnPopupOk");
            // The 1,000 and 5,500 packs bring gold from 3000 to 9500, and both cost diamonds,
            // which leaves 40.
            Assert.Equal(9500, a.Gold);
            Assert.Equal(9500, Me.Gold);
            Assert.Equal(40, Me.Dia);

            // 12,000 gold costs 100 diamonds: the client says it lacks them.
            Play("call UIShopItem[12,000].OnBuyBtn");
            Assert.Contains(NJGLocalization.Get("ui_shop_lack_dia"), Screen);
            Assert.Equal(40, a.Dia);

            Play("call UIShopMgr.OnBoxShop", "call UIShopItem[Wooden Chest].OnBuyBtn", "call UIBoxOpenInfomation.OnBtnBuy");
            // The Wooden Chest costs 30 of the 40 diamonds.
            Assert.Equal(10, a.Dia);
            // Whatever gold the chest gave is the account's gold above 9500, and the box-open
            // screen must show that amount.
            Assert.True(GameRun.RunUntil(() => Screen.Contains("lbCardCnt: [b]+" + (a.Gold - 9500) + "[/b]"), 5f));

            Play("call UIBoxOpen.OnBtnClose", "call UIShopMgr.OnDiaShop", "call UIShopItem[+30 bonus].OnBuyBtn", "call UIPopup.OnBtnPopupOk");
            // The purchase is refused with this error code, and the next two checks show that no
            // diamonds were added on either side.
            Assert.Contains("ERR_WS_SHOPDIA_GOOGLE_BILL_CHECK", Screen);
            Assert.Equal(10, Me.Dia);
            Assert.Equal(10, a.Dia);
        }

        [Fact]
        public void TimeBoxesOpenWhenReadyOrForDiamondsAndAnUnlockingOneOnlyShowsItsTime()
        {
            Account a = Account(servers, "chest-alice");
            Assert.True(GameRun.LogIn("chest-alice"));
            // Slot 1 opens at once, without an unlock step, and the box is gone on both sides.
            Play("call UILobby.OnBtnChest", "call UIBoxMgr.OpenBox 1");
            Assert.Contains("[dialog] UIBoxOpen", Screen);
            Assert.Null(a.Boxes.Find(x => x.slot == 1));
            Assert.Null(Me.GetBoxBySlotNum(1));

            Play("call UIBoxOpen.OnBtnClose", "call UIBoxMgr.OpenBox 0", "call UIBoxOpenInfomation.OnBtnUnlock");
            // Unlocking slot 0 starts its timer: the server drops the lock and the client puts the
            // box in the Wait state.
            Assert.False(a.Boxes.Find(x => x.slot == 0).bLock);
            Assert.Equal(UserInfo.sTimeBoxInfo.State.Wait, Me.GetBoxBySlotNum(0).GetState());
            Assert.True(GameRun.RunUntil(() => Screen.Contains("lbWating:"), 3f));

            // Unlocking: a tap shows the time left and the price to open now, nothing opens.
            Play("call UIBoxMgr.OpenBox 0");
            Assert.Contains("[dialog] UIBoxOpenInfomation", Screen);
            Assert.Contains("lbOpenNowPrice: [b]1[/b]", Screen);
            Assert.NotNull(a.Boxes.Find(x => x.slot == 0));

            // Opening now costs the 1 diamond shown, leaves no boxes, and brings the count of
            // opened time boxes to 2, one per slot.
            Play("call UIBoxOpenInfomation.OnBtnOpenNow");
            Assert.Contains("[dialog] UIBoxOpen", Screen);
            Assert.Empty(a.Boxes);
            Assert.Equal(99, a.Dia);
            Assert.Equal(2, a.TimeBoxOpenCnt);
        }

        [Fact]
        public void FreeBoxesOpenTwiceThenWaitAndTheMissionBoxIsTheArenasOwn()
        {
            int opened = 0;
            // The handler keeps the ID of the last box opened, so each check can see which box an
            // open produced.
            Events.HandlerImpl2<int, UserInfo.sInvenInfo[]>.Method onOpen = (id, items) => opened = id;
            Account a = Account(servers, "free-alice");
            Assert.True(GameRun.LogIn("free-alice"));
            // Subscribed after log-in, so only opens from this test are seen.
            Events.Subscribe(EventEnum.OnTimeBoxOpen, onOpen);
            try
            {
                Play("call UILobby.OnBtnUIShopMgrDlgOpen", "call UIFreeBoxItem.OpenFreeBox");
                Assert.Equal(Constants.FreeBoxID, opened);
                Play("call UIBoxOpen.OnBtnClose", "call UIFreeBoxItem.OpenFreeBox", "call UIBoxOpen.OnBtnClose");
                int date = a.FreeBoxDate;
                // The third free open in a row is refused with a message, and the server's
                // FreeBoxDate stays as it was.
                Play("call UIFreeBoxItem.OpenFreeBox");
                Assert.Contains(NJGLocalization.Get("ui_message_freeboxinfo"), Screen);
                Assert.Equal(date, a.FreeBoxDate);

                Play("call UIShopMgr.OnBtnClose", "call UILobby.OnBtnScore", "call UIScoreBox.OnOpenScoreBox");
                // The score box opens the first ID of ScoreBoxID, and both sides reset the mission
                // goal count to 0.
                Assert.Equal(Constants.ScoreBoxID[0], opened);
                Assert.Contains("[dialog] UIBoxOpen", Screen);
                Assert.Equal(0, a.MissionGoalCount);
                Assert.Equal(0, Me.MissionGoalCount);
            }
            finally
            {
                // Events is static, so the handler must go even when an assertion fails, or it
                // would stay subscribed into later tests.
                Events.Unsubscribe(EventEnum.OnTimeBoxOpen, onOpen);
            }
        }

        [Fact]
        public void AFinishedAchievementIsClaimedAndAnUnfinishedOneCannotBe()
        {
            Account a = Account(servers, "ach-alice");
            Assert.True(GameRun.LogIn("ach-alice"));
            Play("call UILobby.OnBtnUIAchievementDlgOpen");
            Assert.Contains("lbSlider: [b]7/6[/b]", Screen);
            // Clicking an unfinished achievement leaves the server's done list empty.
            Play("call UIAchievementItem[Arena Climber].OnBtnClick");
            Assert.Empty(a.AchievementDone);

            Play("call UIAchievementItem[Collector].OnBtnClick");
            // Claiming Collector marks entry 2 done and gives 50 exp and diamonds, reaching 105 on
            // both sides.
            Assert.Equal(1, a.AchievementDone[2]);
            Assert.Equal(50, a.Exp);
            Assert.Equal(105, a.Dia);
            Assert.Equal(105, Me.Dia);
            Assert.Contains("lbDec: [b]Own 9 cards.[/b]", Screen);
            Assert.Contains("lbSliderExp: [b]50/100[/b]", Screen);
        }

        [Fact]
        public void MailIsListedReadTakenAndDeletedAndTheScreenShowsANewList()
        {
            Account a = Account(servers, "mail-alice");
            Assert.True(GameRun.LogIn("mail-alice"));
            // The expired gift was deleted by the client at log-in.
            Assert.Equal(4, a.Mails.Count);
            Play("call UILobby.OnBtnPost");
            Assert.DoesNotContain("Old gift", Screen);
            long welcome = a.Mails.Find(x => x.sendTitle == "Welcome").idx;

            Play("call UIPostItem[Welcome].OnBtnReadMail");
            // Bit 0 of the state is what marks a mail as read.
            Assert.Equal(1, a.Mails.Find(x => x.idx == welcome).state & 1);
            Play("call UIPostItem[Welcome].OnBtnGet");
            // Taking the Welcome gift adds 500 gold (3000 to 3500), the amount the screen below
            // shows.
            Assert.Equal(3500, a.Gold);
            Assert.Equal(120, a.Dia);
            Assert.True(GameRun.RunUntil(() => Screen.Contains("lbCardCnt: [b]+500[/b]"), 5f));

            Play("call UIBoxOpen.OnBtnClose", "call UIPostItem[Notice].OnBtnReadMail", "call UIPostItem[Notice].OnBtnDelete");
            Assert.Null(a.Mails.Find(x => x.sendTitle == "Notice"));
            Assert.Null(Me.listMailInfo.Find(x => x.sendTitle == "Notice"));

            // A mail comes from outside: the client pages the list again and the open screen shows it.
            servers.World.SendMail(a.UID, "Event gift", "A gift from the weekend event.", new sMailItem { itemType = 13, itemID = 13, itemCnt = 300 });
            Assert.True(GameRun.RunUntil(() => Screen.Contains("lbTitle: [b]Event gift[/b]"), 5f));
            Assert.NotNull(Me.listMailInfo.Find(x => x.sendTitle == "Event gift"));

            // A money gift shows the money icon, and no card background from an earlier gift.
            servers.World.SendMail(a.UID, "Arena coins", "Coins for the arena.", new sMailItem { itemType = 14, itemCnt = 50 });
            Assert.True(GameRun.RunUntil(() => Screen.Contains("lbTitle: [b]Arena coins[/b]"), 5f));
            // Finds the row of this mail and takes its first gift item, to check which icons are
            // shown.
            UIGiftItem coins = Array.Find(UnityEngine.Object.FindObjectsOfType<UIPostItem>(), x => x.MailInfo.sendTitle == "Arena coins").lGiftItem[0];
            Assert.True(coins.spMoneyIcon.gameObject.activeSelf);
            Assert.False(coins.spCardIconBG.gameObject.activeSelf);
        }

        [Fact]
        public void TheArenaScreenListsItsArenasCardsAndClosesBackToTheLobby()
        {
            // No Account call is made, so the log-in itself creates this account.
            Assert.True(GameRun.LogIn("arena-gus"));
            Play("call UILobby.OnBtnArena");
            string screen = Screen;
            Assert.Contains("lbArena: [b]Arena 1[/b]", screen);
            Assert.Contains("lbCardName: [b]Tango[/b]", screen);
            Assert.Contains("lbCardName: [b]Stone Dice[/b]", screen);

            Play("call UIArenaInfo.OnBtnClose", "call UILobby.OnBtnPost");
            screen = Screen;
            Assert.DoesNotContain("[dialog] UIArenaInfo", screen);
            Assert.Contains("[dialog] UIPostMgr", screen);
        }

        [Fact]
        public void TheRankingTakesTwoPagesAndARowShowsThatPlayer()
        {
            Assert.True(GameRun.LogIn("rank-alice"));
            Play("call UILobby.OnBtnUIRankMgrDlgOpen");
            string screen = Screen;
            Assert.Contains("lbUserName: [b]Lucky Seven[/b]", screen);
            // A name numbered ten past one request's row count only appears if a second page was
            // fetched.
            Assert.Contains("lbUserName: [b]Rookie " + (Constants.OnceReqRankingCount + 10) + "[/b]", screen);
            Assert.Contains("lbMyRank: [b]5[/b]", screen);

            Play("call UIRankItem[Boxcars].OnBtnClick");
            screen = Screen;
            Assert.Contains("[dialog] UILobbyUserInfo", screen);
            Assert.Contains("lbUserName: [b]Boxcars[/b]", screen);
            Assert.Contains("lbUserCurMoney: [b]12,500[/b]", screen);
        }

        [Fact]
        public void OptionsAreSavedAndComeBackOnTheNextStart()
        {
            Assert.True(GameRun.LogIn("opt-alice"));
            // Saves the saved-data folder of this start, so the second log-in below can reuse it.
            string data = System.Environment.GetEnvironmentVariable("DICE_PERSISTENT");
            Play("call UILobby.OnBtnUIOptionMgrDlgOpen");
            Assert.Contains("[on] tgQltMid", Screen);
            Play("type sliderBG 0.3", "call UIOptionMgr.OnChangeBGSound", "type sliderEffect 0.6", "call UIOptionMgr.OnChangeEffectSound",
                "click tgQltMid", "click tgQltHigh", "call UIOptionMgr.OnChangeQuality", "call UIOptionMgr.OnOpenLanguage",
                "call UILanguageItem[한국어].OnClickBtn");
            Assert.Equal("Korean", NJGLocalization.language);

            // Starts the engine again on the same folder. Only what was written there can bring
            // the options back.
            Assert.True(GameRun.LogIn("opt-alice", data));
            Play("call UILobby.OnBtnUIOptionMgrDlgOpen");
            string screen = Screen;
            Assert.Contains("[slider] sliderBG 0.3", screen);
            Assert.Contains("[slider] sliderEffect 0.6", screen);
            Assert.Contains("[on] tgQltHigh", screen);
            Assert.Contains("lbLanguage: [b]언어[/b]", screen);
            Assert.Equal(AppMgr.eQualityLevel.High, MonoSingleton<AppMgr>.Instance.QualityLevel);
        }

        [Fact]
        public void TheUserLevelsUpOnceTheExpIsThereAndThePingIsMeasured()
        {
            // 120 exp is enough for level 2, but not for the 250 that level 3 needs.
            Account a = Account(servers, "level-alice", x => x.Exp = 120);
            Assert.True(GameRun.LogIn("level-alice"));
            // Log-in has already measured a ping, so the value is above zero before any command
            // runs.
            Assert.True(MonoSingleton<UIMgr>.Instance.AppInfoDisplay.Ping > 0f);

            Play("call UILobby.OnBtnuiTeamMgrDlgOpen");
            // The level-up happens by the time the team dialog is open, and its reward brings gold
            // from 3000 to 3200.
            Assert.Equal(2, a.Level);
            Assert.Equal(2, Me.Level);
            Assert.Equal(3200, a.Gold);
            Assert.Contains("[dialog] UIUserLevelUpWindow", Screen);
            Play("call UIUserLevelUpWindow.OnBtnOpenWindow", "call UIUserLevelUpWindow.OnClickBtn", "call UIUserLevelUpWindow.OnClickBtn");
            GameRun.RunUntil(() => false, 3f);
            Assert.Contains("lbCardCount: [b]+200[/b]", Screen);
            // Tapping through the window shows the +200 again but adds no more gold on the client.
            Assert.Equal(3200, Me.Gold);

            // 120 of the 250 exp of level 3: no further request.
            Play("call UIUserLevelUpWindow.OnBtnClose", "call UserInfo.IsUserLevelUp");
            Assert.Equal(2, a.Level);
        }
    }
}
