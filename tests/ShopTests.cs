// The shop: gold products, boxes, real-money products, the hot deal and the day sale.
using System;
using System.Linq;
using UnityEngine.Purchasing;
using Xunit;

namespace Bowling.Tests
{
    public class ShopTests
    {
        /// <summary>
        /// Opens the shop from the top bar's gold button and asserts that the shop is the front
        /// view before returning it.
        /// </summary>
        static UIShop OpenShop()
        {
            TestGame.Press("UITop.OnGoldShopClick");
            return Assert.IsType<UIShop>(TestGame.Front);
        }

        /// <summary>
        /// Sums the pieces over all inventory items, so a draw is seen as a change in this total.
        /// </summary>
        static int Pieces() { return TestGame.User.inventory.Items.Sum(x => x.Piece); }

        [Fact]
        public void FreeGoldRestartsItsTimerAndEachAdGivesGoldWhileItRuns()
        {
            TestGame.BootLobby();
            OpenShop();
            var product = TestGame.User.shop.GetGoldProduct(1);

            TestGame.Press("UIShop.OnGoldClick", "1");
            // A first user starts with 1000 gold, so the free claim is what lies above that
            // amount, for example 1150 means 150.
            long free = TestGame.User.info.Gold - 1000;
            Assert.InRange(free, 100, 300);
            // The first claim starts the product's timer.
            Assert.True(product.GetTimeLeft().TotalSeconds > 0);
            var lockTime = product.lockTime;

            // A second claim while the timer runs still pays 100 to 300 gold, and lockTime stays
            // the same, so the timer is not restarted.
            TestGame.Press("UIShop.OnGoldClick", "1");
            Assert.InRange(TestGame.User.info.Gold - 1000 - free, 100, 300);
            Assert.Equal(lockTime, product.lockTime);

            // The third claim is measured from the gold just before the press, not from the 1000
            // start.
            long gold = TestGame.User.info.Gold;
            TestGame.Press("UIShop.OnGoldClick", "1");
            Assert.InRange(TestGame.User.info.Gold - gold, 100, 300);
            TestGame.NoExceptions();
        }

        [Fact]
        public void AGoldBoxTakesItsPriceAndPaysCompleteItemsInGold()
        {
            // Each of these ids gets 99 pieces, so a draw that lands on one of them is a complete
            // item.
            int[] pool = { 102, 103, 202, 203, 302, 303, 402, 403 };
            TestGame.BootLobby(user =>
            {
                user.history.openBoxCount = 1;
                user.shop.GetBox(2).ResetLockTime();
                foreach (int id in pool)
                    user.inventory.AddItem(id, 99);
            });
            OpenShop();
            TestGame.Press("UIShop.OnBoxClick", "2");
            Assert.IsType<UIShopCheckBox>(TestGame.Front);
            int pieces = Pieces();

            TestGame.Press("UIShopCheckBox.OnGoldBoxClick");

            Assert.IsType<UIBoxOpen>(TestGame.Front);
            long gold = TestGame.User.info.Gold;
            // The price is 300 and a complete piece pays 100 or 300, so starting from 1000 the
            // gold ends at 800 or 1000.
            Assert.True(gold == 1000 - 300 + 100 || gold == 1000 - 300 + 300, "price taken, the complete piece paid: " + gold);
            // No piece is added, because the draw is paid out in gold instead.
            Assert.Equal(pieces, Pieces());
            TestGame.NoExceptions();
        }

        [Fact]
        public void TheFiveTimesOfferDrawsFivePiecesAndAnOpenTimerOpensFree()
        {
            // The lock time is reset here, so the box is not free and the buy dialog opens.
            TestGame.BootLobby(user => { user.history.openBoxCount = 1; user.shop.GetBox(2).ResetLockTime(); user.info.Gold = 5000; });
            OpenShop();
            TestGame.Press("UIShop.OnBoxClick", "2");
            int pieces = Pieces();
            TestGame.Press("UIShopCheckBox.OnGoldBoxBy5AdsClick");
            // Five draws cost 1200 gold in one press, so 5000 drops to 3800 and the piece total
            // grows by five.
            Assert.Equal(5000 - 1200, TestGame.User.info.Gold);
            Assert.Equal(pieces + 5, Pieces());

            // Without ResetLockTime, tapping box 2 opens it at once with no gold taken and one
            // piece added.
            TestGame.BootLobby(user => user.history.openBoxCount = 1);
            OpenShop();
            pieces = Pieces();
            TestGame.Press("UIShop.OnBoxClick", "2");
            Assert.IsType<UIBoxOpen>(TestGame.Front);
            Assert.Equal(1000, TestGame.User.info.Gold);
            Assert.Equal(pieces + 1, Pieces());
            TestGame.NoExceptions();
        }

        [Fact]
        public void TooLittleGoldForABoxLeadsToTheShop()
        {
            // With 10 gold the buy dialog still opens, and the refusal only comes from the
            // gold-box button.
            TestGame.BootLobby(user => { user.shop.GetBox(2).ResetLockTime(); user.info.Gold = 10; });
            OpenShop();
            TestGame.Press("UIShop.OnBoxClick", "2");
            TestGame.Press("UIShopCheckBox.OnGoldBoxClick");

            var box = Assert.IsType<UIMessageBox>(TestGame.Front);
            // The message is text 234 with text 6 as its argument; OK leads back to the shop and
            // the 10 gold stays.
            Assert.Equal(UtilLocal.Get(234, UtilLocal.Get(6)), box.message.text);
            TestGame.Press("UIMessageBox.OnOKClick");
            Assert.IsType<UIShop>(TestGame.Front);
            Assert.Equal(10, TestGame.User.info.Gold);
            TestGame.NoExceptions();
        }

        [Fact]
        public void RealMoneyProductsGrantNothingUnpaidAndEverythingWhenPaid()
        {
            TestGame.BootLobby();
            OpenShop();
            // The real-money gold product is pressed without a payment, so after a second of
            // frames the gold is still 1000.
            TestGame.Press("UIShop.OnGoldClick", "2");
            TestGame.Wait(1);
            Assert.Equal(1000, TestGame.User.info.Gold);

            // Only the purchase that follows is paid, which is the start package confirmed in its
            // dialog.
            UnityPurchasing.PayNextPurchaseForTest();
            TestGame.Press("UIShop.OnStartPackageClick");
            TestGame.Press("UIShopPackage.OnOkClick");
            TestGame.Wait(1);

            // Reading the save file checks that the grant was stored: 10000 gold on top of the
            // 1000, item 104, 15 play points and ownership of packages 1 and 2.
            var saved = TestGame.SavedUser();
            Assert.Equal(11000, saved.info.Gold);
            Assert.True(saved.inventory.IsExist(104));
            Assert.Equal(15, saved.stagePlay.playPoint);
            Assert.True(saved.history.IsOwnPackage(1));
            Assert.True(saved.history.IsOwnPackage(2));
            TestGame.NoExceptions();
        }

        [Fact]
        public void TheHotDealOpensWithAPieceBeingCollectedAndLocksAgainWhenTaken()
        {
            // A deal reset with its lock time an hour in the past, plus 3 pieces of item 203, lets
            // 0.2 seconds of frames open the deal on item 203.
            TestGame.BootLobby(user => { user.inventory.AddItem(203, 3); user.eventHotDeal.Reset(); user.eventHotDeal.lockTime = DateTime.Now.AddHours(-1); });
            TestGame.Wait(0.2f);
            var deal = TestGame.User.eventHotDeal;
            Assert.Equal(EventHotDeal.State.Open, deal.GetState());
            Assert.Equal(203, deal.getItemId);
            int count = deal.getItemCount;

            var shop = OpenShop();
            Assert.True(shop.hotDeal.gameObject.activeSelf);
            TestGame.Press("UIShopHotDeal.GetClick");

            // Taking the deal adds getItemCount pieces to the 3 already held, and it locks the
            // deal again.
            Assert.Equal(3 + count, TestGame.User.inventory.GetItem(203).Piece);
            Assert.Equal(EventHotDeal.State.Lock, deal.GetState());
            TestGame.NoExceptions();
        }

        [Fact]
        public void TheDaySaleSellsPiecesForGoldAndTheAdRerollsThem()
        {
            // enough gold for any piece on sale (a legend piece costs 2,000)
            TestGame.BootLobby(user => { user.history.openBoxCount = 1; user.info.Gold = 2000; });
            var shop = OpenShop();
            TestGame.Wait(0.2f);
            Assert.True(shop.daySale.gameObject.activeSelf);
            var sale = TestGame.User.eventDaySale;
            // The sale always holds four items, both here and after the ad reroll below.
            Assert.Equal(4, sale.saleItems.Count);

            var first = sale.saleItems[0];
            int price = first.GetItemTable().Price;
            TestGame.Tap("UIEventDaySale.saleItems", 0);
            TestGame.Press("UIMessageBoxDaySale.OnOKClick");
            // Buying the first item takes its table price and gives one piece of it.
            Assert.Equal(2000 - price, TestGame.User.info.Gold);
            Assert.Equal(1, TestGame.User.inventory.GetItem(first.id).Piece);

            // With the gold set to 0, pressing OK again in the still-open dialog shows text 50
            // with text 6 as its argument.
            TestGame.User.info.Gold = 0;
            TestGame.Press("UIMessageBoxDaySale.OnOKClick");
            Assert.Contains(UtilLocal.Get(50, UtilLocal.Get(6)), TestGame.Screen);
            // With 99 pieces of the item held and 5000 gold, OK takes no gold and shows text 319.
            TestGame.User.inventory.AddItem(first.id, 99);
            TestGame.User.info.Gold = 5000;
            TestGame.Press("UIMessageBoxDaySale.OnOKClick");
            Assert.Equal(5000, TestGame.User.info.Gold);
            Assert.Contains(UtilLocal.Get(319), TestGame.Screen);

            var changed = sale.changeTime;
            // Escape closes the dialog so that the sale's ad button can be pressed.
            TestGame.Host.Key("escape");
            TestGame.Press("UIEventDaySale.OnAdChangeItem");
            TestGame.Wait(0.2f);
            // The ad reroll moves changeTime forward and refills the four items.
            Assert.True(sale.changeTime > changed);
            Assert.Equal(4, sale.saleItems.Count);
            TestGame.NoExceptions();
        }
    }
}
