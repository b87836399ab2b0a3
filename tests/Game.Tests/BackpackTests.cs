using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    public class BackpackTests : GameTest
    {
        /// <summary>
        /// A slot's object path up to its number; tests append the slot index and the message, as
        /// in Slot + "2 OnClick".
        /// </summary>
        const string Slot = "sendmessage UI_Root(2D)/0AnchorCenter/1UIDialog/UIBackpack(Clone)/4CardList/3PageScrollView/UIPageScroll/_ArrangeCardsManager/Page0/";
        /// <summary>
        /// Confirms whichever message box is open; several tests send it twice in a row for chained
        /// dialogs.
        /// </summary>
        const string OK = "sendmessage UIMessageBox(Clone) OnOK";

        /// <summary>
        /// Tests set fields here before Open, so the bag and the server's answers start from those
        /// values.
        /// </summary>
        GameServer.Player P { get { return m_Server.State.Player; } }
        /// <summary>
        /// Sums Amount over every stack with that id, so it is 0 when the item is gone.
        /// </summary>
        int Count(int id) { return m_Server.State.Items.Where(i => i.ItemID == id).Sum(i => i.Amount); }

        // The bag by level: 0-1 10001, 2 10002, 3 10003, 4 40001, 5 20001 (use), 6 30001 (gift), 7 30002 (lucky bag, Lv.3), then empty slots.
        string Open()
        {
            // EnterMainMenu comes first because OnBackpack is sent to the main menu's UI root.
            EnterMainMenu();
            return Play("sendmessage UI_Root(2D) OnBackpack", "wait 100", "screen");
        }

        // The item ids of the page's slots, in order.
        static string Items(string screen) { return string.Join(" ", Regex.Matches(screen, @"\n {26}1CardSprite \[texture item_(\d+)\]").Select(m => m.Groups[1].Value)); }

        [Fact]
        public void OpeningShowsTheBagByLevelAndKeepsTheNewestSerial()
        {
            string screen = Open();
            // Slot indices used below follow this order: slot 2 is 10002, 5 is 20001, 6 is 30001
            // and 7 is 30002.
            Assert.Equal("10001 10001 10002 10003 40001 20001 30001 30002", Items(screen));
            // Eight items out of a capacity of 30.
            Assert.Contains("6Space \"8/30\"", screen);
            Assert.Contains("PageCounter \"01 / 03\"", screen);
            Assert.Equal(m_Server.State.Items.Max(i => i.Serial), m_Server.State.ClientSerial);
        }

        [Fact]
        public void SortTurnsToNewestThenTypeAndPagesTurn()
        {
            Open();
            string screen = Play("sendmessage UIBackpack(Clone) OnOrder", "wait 60", "screen");
            Assert.Contains("Text \"Newest\"", screen);
            // Newest lists items by descending serial, matching the server's own order.
            Assert.Equal(string.Join(" ", m_Server.State.Items.OrderByDescending(i => i.Serial).Select(i => i.ItemID)), Items(screen));
            Assert.Contains("Text \"By type\"", Play("sendmessage UIBackpack(Clone) OnOrder", "wait 60", "screen"));
            // The third OnOrder brings the sort back to By level; the next page is empty because
            // all eight items fit on the first.
            screen = Play("sendmessage UIBackpack(Clone) OnOrder", "wait 60", "sendmessage UIBackpack(Clone) OnNextItemPage", "wait 60", "screen");
            Assert.Contains("Text \"By level\"", screen);
            Assert.Contains("PageCounter \"02 / 03\"", screen);
            Assert.Equal("", Items(screen));
        }

        [Fact]
        public void DetailShowsTheItemAndOnlyTheButtonsItsRowAllows()
        {
            Open();
            string screen = Play(Slot + "2 OnClick", "wait 10", "screen");
            Assert.Contains("2Name \"Power Core\"", screen);
            Assert.Contains("8Price \"Sells for 300 coins\"", screen);
            Assert.Contains("10Sell", screen);
            // The use button is absent for this item, while the gift in slot 6 has it and lacks
            // sell.
            Assert.DoesNotContain("9Use", screen);

            screen = Play(Slot + "6 OnClick", "wait 10", "screen");
            Assert.Contains("2Name \"Starter Gift Box\"", screen);
            Assert.Contains("3LVLimit \"Use at Lv.1\"", screen);
            Assert.Contains("1Content \"Open it for co\\nins,", screen);
            Assert.Contains("7Category \"Gift box\"", screen);
            Assert.Contains("9Use", screen);
            Assert.DoesNotContain("10Sell", screen);
        }

        [Fact]
        public void UsingAnItemSpendsItForItsEffect()
        {
            Open();
            Assert.Contains("2Message \"Use Stamina Drink?\"", Play(Slot + "5 OnClick", "wait 10", "sendmessage UIDetailItem(Clone) OnUse", "wait 30", "screen"));
            string screen = Play(OK, "wait 60", "screen");
            Assert.Equal(30, P.Stamina);
            Assert.Equal(0, Count(20001));
            // Using the drink removes one item, so the count drops from 8 to 7.
            Assert.Contains("6Space \"7/30\"", screen);
        }

        [Fact]
        public void OpeningAGiftOrALuckyBagShowsWhatCame()
        {
            // Level 3 lets the lucky bag in slot 7 (Lv.3) be used later in the same test.
            P.Level = 3;
            Open();
            int silver = P.Silver, cards = m_Server.State.Cards.Count;
            string screen = Play(Slot + "6 OnClick", "wait 10", "sendmessage UIDetailItem(Clone) OnUse", "wait 30", OK, "wait 60", "screen");
            Assert.Contains("4Amount \"1000\"", screen);
            Assert.Contains("10001:Item", screen);
            Assert.Contains("1002:Card", screen);
            Assert.Equal(silver + 1000, P.Silver);
            Assert.Equal(5, Count(10001));
            Assert.Equal(cards + 1, m_Server.State.Cards.Count);

            screen = Play("sendmessage UIPresent(Clone) OnClose", "wait 30", Slot + "7 OnClick", "wait 10", "sendmessage UIDetailItem(Clone) OnUse", "wait 30", OK, "wait 60", "screen");
            Assert.Equal(0, Count(30002));
            // The 14-space indent is where reward lines sit; a lucky bag yields exactly one item
            // or card.
            Assert.Single(Regex.Matches(screen, @"\n {14}\d+:(Item|Card)\n"));
        }

        [Fact]
        public void AFullBagRefusesAGift()
        {
            // A capacity of 8 equals the eight items held, so the bag is full.
            P.ItemCapacity = 8;
            Open();
            Assert.Contains("2Message \"Your backpack is full.\"", Play(Slot + "6 OnClick", "wait 10", "sendmessage UIDetailItem(Clone) OnUse", "wait 30", "screen"));
            // The refused gift stays in the bag.
            Assert.Equal(1, Count(30001));
        }

        [Fact]
        public void SellingOneItemPaysItsTablePrice()
        {
            Open();
            Assert.Contains("6Price \"Total: 300 coins\"", Play(Slot + "2 OnClick", "wait 10", "sendmessage UIDetailItem(Clone) OnSell", "wait 10", "screen"));
            int silver = P.Silver;
            string screen = Play("sendmessage UIBackpackSell(Clone) OnOK", "wait 60", "screen");
            Assert.Equal(silver + 300, P.Silver);
            Assert.Equal(0, Count(10002));
            Assert.Contains("8SilverCoin\n            1Text \"" + P.Silver + "\"", screen);
            Assert.Contains("6Space \"7/30\"", screen);
        }

        [Fact]
        public void SellingManyPaysForAllSelectedAndRefusesUnsellablesAndEmptySlots()
        {
            Open();
            // Six slots are clicked, but only three end up selected (0, 1 and 4); the gift, the
            // lucky bag and the empty slot 9 are not.
            string screen = Play("sendmessage UIBackpack(Clone) OnMultiSell", "wait 10", Slot + "0 OnClick", Slot + "1 OnClick", Slot + "4 OnClick",
                Slot + "6 OnClick", Slot + "7 OnClick", Slot + "9 OnClick", "wait 10", "screen");
            Assert.Contains("3Price \"Total: 700 coins\"", screen);
            Assert.Equal(3, Regex.Matches(screen, "6Tip \"Selected\"").Count);
            int silver = P.Silver;
            screen = Play("sendmessage UIBackpackMultiSell(Clone) OnOK", "wait 60", "screen");
            Assert.Equal(silver + 700, P.Silver);
            // Both 10001 stacks and the 40001 are gone, leaving five items.
            Assert.Equal("10002 10003 20001 30001 30002", Items(screen));
            Assert.Contains("6Space \"5/30\"", screen);
        }

        [Fact]
        public void ExtendingSpendsGoldForMoreRoom()
        {
            Open();
            Assert.Contains("2Message \"Expand the backpack for 10 gold?\"", Play("sendmessage UIBackpack(Clone) OnExtend", "wait 20", "screen"));
            string screen = Play(OK, "wait 60", "screen");
            // Extending costs 10 gold and adds 10 slots, 30 to 40.
            Assert.Equal(490, P.Gold);
            Assert.Equal(40, P.ItemCapacity);
            Assert.Contains("6Space \"8/40\"", screen);
            Assert.Contains("9GoldCoin\n            1Text \"490\"", screen);
        }

        [Fact]
        public void ExtendingWithTooLittleGoldOffersToBuyGoldInstead()
        {
            P.Gold = 5;
            Open();
            // The first OK accepts buying gold; the second confirms the next dialog; neither
            // extends the bag.
            Assert.Contains("2Message \"Not enough gold. Buy gold?\"", Play("sendmessage UIBackpack(Clone) OnExtend", "wait 20", OK, "wait 30", "screen"));
            Play(OK, "wait 60");
            Assert.Equal(30, P.ItemCapacity);
            Assert.Equal(5, P.Gold);
        }

        [Fact]
        public void TheLargestBagCannotBeExtended()
        {
            // A capacity of 100 makes the game refuse to extend.
            P.ItemCapacity = 100;
            Open();
            Assert.Contains("2Message \"The backpack cannot grow any more.\"", Play("sendmessage UIBackpack(Clone) OnExtend", "wait 20", "screen"));
        }
    }
}
