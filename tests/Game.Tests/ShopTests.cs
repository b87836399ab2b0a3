/*
 * Drives the in-game shop with scripted console lines ("sendmessage", "wait", "screen"). Each test
 * checks the screen dumps that Play returns and the state held by m_Server. The assertions assume
 * the player starts with 500 gold, 20/20 stamina, 8 items in a 30-slot backpack and a full team.
 * Open, Buy, Dialog and Redeem build the message lines, and Open adds the steps that reach the
 * shop in front of a test's own lines. Tests that take several dumps split the output on "==
 * scene", so piece 1 is the first "screen" dump, piece 2 the second, and so on.
 */
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class ShopTests : GameTest
    {
        /// <summary>
        /// Scene path of the shop window; Buy and Dialog both append to it, so a change in this UI
        /// hierarchy needs to be made only here.
        /// </summary>
        const string Shop = "UI_Root(2D)/0AnchorCenter/1UIDialog/UIInGamePurchase(Clone)";
        /// <summary>
        /// Confirms whichever UIMessageBox is open; tests send it to dismiss a result message
        /// before their next step.
        /// </summary>
        const string Ok = "sendmessage UIMessageBox(Clone) OnOK";

        // From the main menu (its entering windows closed) to the shop, then the lines.
        string Open(params string[] then)
        {
            EnterMainMenu();
            // The mall is opened by message, and the 150 wait lets the window build before the
            // caller's lines run; the result is the text of the whole script, including the menu
            // steps.
            return Play(new[] { "sendmessage UI_Root(2D) OnShoppingMall", "wait 150" }.Concat(then).ToArray());
        }
        /// <summary>
        /// The card number is the child index under Page0: in these tests card 1 buys the 330 Gold
        /// pack, product MW60002, and card 3 opens the Tapjoy offer wall.
        /// </summary>
        static string Buy(int card) { return "sendmessage " + Shop + "/ManagerRoot/_InGamePurchaseCardManager/Page0/" + card + "/m_BuyButton OnClick"; }
        static string Dialog(string handler) { return "sendmessage " + Shop + " " + handler; }

        [Fact]
        public void TheShopOffersTheStoresGoldPacksAndAnUnpaidPurchaseGivesNoGold()
        {
            // Two dumps, one before buying and one after; the LastIndexOf("== scene") substrings
            // below look only at the second.
            string shown = Open("screen", Buy(1), "wait 30", "screen");
            Assert.Contains("m_AmountTextField \"1 / 1\"", shown);
            Assert.Contains("0\n                    m_IconItem [sprite gold_60001]", shown);
            Assert.Contains("m_ItemNameTextField \"330 Gold\"\n                    m_RegualrPriceTextField \"4.99\"", shown);
            Assert.Contains("m_ItemNameTextField \"700 Gold\"\n                    m_RegualrPriceTextField \"8.99\"", shown);
            Assert.Contains("m_ItemNameTextField \"Free Gold\"", shown);
            // GooglePlayIAB.NextPurchasePaid is left unset here, so the store logs a refusal, no
            // receipt ever reaches store/verify, and the gold stays at 500.
            Assert.Contains("googleplay: purchase of MW60002 refused", m_Log.ToString());
            Assert.Contains("2Message \"Purchase failed.\"", shown.Substring(shown.LastIndexOf("== scene")));
            Assert.Contains("m_CrystalTextField \"500\"", shown.Substring(shown.LastIndexOf("== scene")));
            Assert.Equal(500, m_Server.State.Player.Gold);
            Assert.DoesNotContain("store/verify", m_Log.ToString());
        }

        [Fact]
        public void APaidPurchaseGivesGoldOnlyOnceTheServerHasVerifiedItsReceipt()
        {
            GameServer.State s = m_Server.State;
            // The store reports a paid purchase, but the server holds no matching receipt yet, so
            // verification fails and the gold stays at 500.
            GooglePlayIAB.NextPurchasePaid = true;
            string shown = Open(Buy(1), "wait 30", "screen", Ok, "wait 30");
            Assert.Contains("2Message \"Purchase failed.\"", shown);
            Assert.Equal(500, s.Player.Gold);

            // Registers a receipt the server will accept under this store, product and number key;
            // on success the server consumes it, which Assert.Empty checks below.
            s.PaidReceipts["googleplay:MW60002:2"] = "gp60002";
            GooglePlayIAB.NextPurchasePaid = true;
            shown = Play(Buy(1), "wait 30", "screen");
            Assert.Contains("2Message \"Purchase complete.\"", shown);
            Assert.Contains("m_CrystalTextField \"830\"", shown);
            // 500 + 330 from the pack = 830, credited once.
            Assert.Equal(830, s.Player.Gold);
            Assert.Empty(s.PaidReceipts);
        }

        [Fact]
        public void RefillingStaminaAndExtendingTheBackpackChargeGold()
        {
            GameServer.Player p = m_Server.State.Player;
            p.Stamina = 5;
            // StaminaTime is set to now so the prompt shows the 5 set here ("Stamina: 5/20") and
            // not a regrown value.
            p.StaminaTime = GameServer.State.Now;
            string shown = Open(Dialog("_OnRecoverAPButtonClick"), "wait 30", "screen", "sendmessage UIPurchaseMessageDialog(Clone) OnOKButtonClick", "wait 60",
                "screen", Ok, "wait 30", Dialog("_OnExtendBackpackButtonClick"), "wait 30", "screen", "sendmessage UIPurchaseMessageDialog(Clone) OnOKButtonClick", "wait 60", "screen");
            // Pieces: [1] refill prompt, [2] result after its OK, [3] backpack prompt, [4] result
            // of the backpack purchase.
            string[] screens = shown.Split("== scene");
            Assert.Contains("m_UIMainMessage \"Refill stamina for 5 gold?\"\n                m_UISecondMessage \"Stamina: 5/20\"", screens[1]);
            Assert.Contains("2Message \"Purchase complete.\"", screens[2]);
            // 500 − 5 for the refill = 495; the 10 for the backpack then leaves the 485 checked
            // below, and capacity grows from 30 to 40.
            Assert.Contains("m_CrystalTextField \"495\"", screens[2]);
            Assert.Contains("m_UIMainMessage \"Add 10 backpack slots for 10 gold?\"\n                m_UISecondMessage \"Items: 8/30\"", screens[3]);
            Assert.Contains("2Message \"Purchase complete.\"", screens[4]);
            Assert.Equal(20, p.Stamina);
            Assert.Equal(40, p.ItemCapacity);
            Assert.Equal(485, p.Gold);
        }

        [Fact]
        public void RefillingFullStaminaOrWithTooLittleGoldChargesNothing()
        {
            GameServer.Player p = m_Server.State.Player;
            // Stamina starts at its 20/20 maximum, so the refill is refused and no gold is taken.
            string shown = Open(Dialog("_OnRecoverAPButtonClick"), "wait 30", "sendmessage UIPurchaseMessageDialog(Clone) OnOKButtonClick", "wait 60", "screen", Ok, "wait 30");
            Assert.Contains("2Message \"Already at the maximum.\"", shown);
            Assert.Equal(500, p.Gold);

            // 3 gold is below the 5-gold refill price, so neither gold nor stamina may change.
            p.Gold = 3;
            p.Stamina = 5;
            p.StaminaTime = GameServer.State.Now;
            shown = Play(Dialog("_OnRecoverAPButtonClick"), "wait 30", "sendmessage UIPurchaseMessageDialog(Clone) OnOKButtonClick", "wait 60", "screen");
            Assert.Contains("2Message \"Not enough gold.\"", shown);
            Assert.Equal(3, p.Gold);
            Assert.Equal(5, p.Stamina);
        }

        /// <summary>
        /// Opens the sequence dialog from the shop, types the code into 3Input, confirms and dumps
        /// the screen.
        /// </summary>
        static string[] Redeem(string code) { return new[] { Dialog("OnSequence"), "wait 30", "sendmessage 3Input OnInput " + code, "sendmessage UISequence(Clone) OnOK", "wait 60", "screen" }; }

        [Fact]
        public void APromoCodeShowsItsPresentAndGivesIt()
        {
            GameServer.State s = m_Server.State;
            // The first code gives 100 gold (500 → 600) and the second gives card 1002; the
            // present window is closed between them.
            string shown = Open(Redeem("welcome").Concat(new[] { "sendmessage UIPresent(Clone) OnClose", "wait 30" }).Concat(Redeem("ROBOT")).ToArray());
            string[] screens = shown.Split("== scene");
            Assert.Contains("UIPresent(Clone)", screens[1]);
            Assert.Contains("4Amount \"100\"", screens[1]);
            Assert.Contains("m_CrystalTextField \"600\"", screens[1]);
            Assert.Contains("UIPresent(Clone)\n              1002:Card", screens[2]);
            Assert.Equal(600, s.Player.Gold);
            Assert.Equal(1002, s.Cards.Last().InfoID);
        }

        [Fact]
        public void APromoCodeNeverIssuedOrUsedAlreadyGivesNothing()
        {
            GameServer.State s = m_Server.State;
            // Marking WELCOME as used makes a code that would otherwise work answer exactly like
            // an unknown one.
            s.UsedPromoCodes.Add("WELCOME");
            // Counts taken before redeeming, so the assertions can show nothing at all was
            // granted.
            int items = s.Items.Count, cards = s.Cards.Count;
            string shown = Open(Redeem("NOSUCHCODE"));
            Assert.Contains("2Message \"No such promo code.\"", shown);
            Assert.DoesNotContain("UIPresent(Clone)", shown);
            // The "No such promo code." box must be closed before the sequence dialog can be
            // reopened.
            shown = Play(new[] { "sendmessage UIMessageBox(Clone) OnClose", "wait 30" }.Concat(Redeem("WELCOME")).ToArray());
            Assert.Contains("2Message \"No such promo code.\"", shown);
            Assert.Equal(500, s.Player.Gold);
            Assert.Equal(items, s.Items.Count);
            Assert.Equal(cards, s.Cards.Count);
        }

        [Fact]
        public void IsCoinBuysAGoldPackWhileTheBalanceLasts()
        {
            GameServer.State s = m_Server.State;
            s.IsCoin = 10;
            // No shop window is involved: the "iscoin" and "spend" console lines go straight to
            // isCoin. 10 − 5 spent on 60002 leaves 5, the 60003 purchase then fails without
            // charging, and the unknown 99999 is only logged.
            string shown = Play("switchweb Local", "wait 200", "iscoin", "wait 10", "spend 60002", "wait 30", "screen", Ok, "wait 30", "spend 60003", "wait 30", "screen", "spend 99999", "wait 10");
            string[] screens = shown.Split("== scene");
            Assert.Contains("Your isCoin amount: 10", m_Log.ToString());
            Assert.Contains("2Message \"Purchase complete.\"", screens[1]);
            Assert.Contains("2Message \"Purchase failed.\"", screens[2]);
            Assert.Contains("SpendISCoin: ProductID #99999 not found", m_Log.ToString());
            Assert.Equal(5, s.IsCoin);
            Assert.Equal(830, s.Player.Gold);
        }

        [Fact]
        public void RefreshTransfersWhatTheRechargePageTookAsGoldOnce()
        {
            GameServer.State s = m_Server.State;
            // One recharge record of {time, 300}. "refresh" pays it out as gold (500 + 300 = 800),
            // and the second dump after "flush" shows the record is not paid again.
            s.Recharges.Add(new long[] { GameServer.State.Now, 300 });
            string shown = Play("switchweb Local", "wait 200", "refresh", "wait 30", "screen", Ok, "wait 30", "flush", "wait 30", "screen");
            string[] screens = shown.Split("== scene");
            Assert.Contains("you received 300 gold.\"", screens[1]);
            Assert.DoesNotContain("you received", screens[2]);
            Assert.Equal(800, s.Player.Gold);
        }

        [Fact]
        public void TheTapjoyOfferWallClosesEmptyAndTheServerGrantsNothing()
        {
            string shown = Open(Buy(3), "wait 30", "screen");
            Assert.DoesNotContain("Warning: TapJoy is not connected!", m_Log.ToString());
            Assert.Contains("HandleViewClosed of view type OFFERWALL", m_Log.ToString());
            Assert.Contains("player/gettapjoypoint", m_Log.ToString());
            // Closing the empty offer wall leads only to a point query: no message box, no
            // present, no store purchase and no gold.
            Assert.DoesNotContain("UIMessageBox(Clone)", shown);
            Assert.DoesNotContain("UIPresent(Clone)", shown);
            Assert.DoesNotContain("googleplay: purchase", m_Log.ToString());
            Assert.Equal(500, m_Server.State.Player.Gold);
        }

        [Fact]
        public void TheWebSignInIsRefusedAndTheGameStaysSignedOut()
        {
            string shown = Play("switchweb Local", "wait 200", "weblogin 1", "loadscene InitialPage", "wait 100", "screen");
            // forceWebLogin is static and "weblogin 1" turns it on, so it is turned off straight
            // after Play, before any assertion can throw and leave it on for later tests.
            CAccount.forceWebLogin = false;
            Assert.Contains("forceWebLogin ON", m_Log.ToString());
            // The server answers the web login with result false, so the account stays logged out
            // and the game stops at InitialPage instead of reaching the main menu.
            Assert.Contains("[Result] {\"result\":false}\n", m_Log.ToString());
            Assert.False(CDaemon<CAccount>.Instance.m_bLogin);
            Assert.Contains("== scene InitialPage", shown);
            Assert.DoesNotContain("0MainMenu", shown);
        }
    }
}
