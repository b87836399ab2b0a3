/*
 * Drives the robot room's team window by scripted messages and checks the saved team, card storage
 * and card sales against the server state S. Open logs in, loads robot_room and opens the window
 * before a test's lines. Pair selects a team slot and then a card at a given place on page 0 of
 * the robot album and the pilot album. Team entries hold card ID strings, and Info turns them into
 * InfoIDs so that assertions can name card kinds. Tests with several dumps split on "== IMGUI", so
 * screens[0] runs up to the first IMGUI section.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The robot room's team window (UITeamArrange): arrange, card capacity, card sale.
    public class TeamArrangeTests : GameTest
    {
        /// <summary>
        /// Prefix of the card album managers; Robot and Pilot append the album and a page-0 slot
        /// index to it.
        /// </summary>
        const string Cards = "sendmessage UI_Root(2D)/m_UIPanelManager/UITeamArrange(Clone)/m_TeamArrangeCardsManager/ManagerRoot/";
        /// <summary>
        /// Message boxes in this window are confirmed through their tween-end handler, not OnOK as
        /// in the shop tests.
        /// </summary>
        const string OK = "sendmessage UIMessageBox(Clone) OnOKTweenEnd";
        const string Exit = "sendmessage m_ExitButton OnClick";
        static string Robot(int i) { return Cards + "_RobotArrangeCardsManager/Page0/" + i + " OnClick"; }
        static string Pilot(int i) { return Cards + "_HumanArrangeCardsManager/Page0/" + i + " OnClick"; }
        static string Click(string name) { return "sendmessage " + name + " OnClick"; }
        // Slot s of the team gets the robot and the pilot at these places of the first pages.
        static string[] Pair(int s, int robot, int pilot)
        {
            return new[] { Click("StrikeRobotCards" + s), Robot(robot), Click("StrikeHumanCards" + s), Pilot(pilot) };
        }

        GameServer.State S { get { return m_Server.State; } }
        /// <summary>
        /// Looks up the card behind a team entry's ID to get its kind; the card must exist in S.
        /// </summary>
        int Info(string cardID) { return S.FindCard(cardID).InfoID; }

        string Open(params string[] lines)
        {
            return Play(new[] { "switchweb Local", "wait 200", "loadscene robot_room", "wait 150",
                "sendmessage UI_Root(2D) OnButtonManagerClick", "wait 100" }.Concat(lines).ToArray());
        }

        [Fact]
        public void APairPutInASlotIsSavedOnExit()
        {
            // Fills slots 1 and 2. Exiting saves them, so the team has 3 entries, counting the
            // leader in slot 0.
            string shown = Open(Pair(1, 3, 3).Concat(Pair(2, 4, 4)).Concat(new[] { "screen", Exit, "wait 100", "screen" }).ToArray());

            Assert.Contains("Leadership: 18 / 30", shown);
            Assert.Equal(3, S.Team.Count);
            // The third robot and pilot in album order are 1002 and 2003, and the fourth are 1003
            // and 2002.
            Assert.Equal(new[] { 1002, 2003, 1003, 2002 }, new[] { S.Team[1].Robot, S.Team[1].Pilot, S.Team[2].Robot, S.Team[2].Pilot }.Select(Info));
            string room = shown.Substring(shown.LastIndexOf("== scene"));
            Assert.DoesNotContain("UITeamArrange(Clone)", room);
            // After exit the team window is gone and the room shows "Tidebreaker".
            Assert.Contains("m_uiName \"Tidebreaker\"", room);
        }

        [Fact]
        public void TabsPagesAndElementTabsShowTheAlbum()
        {
            // Capacity 40 minus the cards owned gives the empty slots, which the album also pages
            // through. Pages are 12 slots each, rounded up by the +11 integer division: for
            // example, 15 robots and 10 free slots give (25 + 11) / 12 = 3.
            int free = 40 - S.Cards.Count;
            int robots = S.Cards.Count(c => c.InfoID < 2000), pilots = S.Cards.Count - robots;
            string shown = Open("screen", Click("NextPageButton"), "wait 60", "screen",
                Click("m_LeftTabButtons2"), "screen", Click("m_HumanButton"), "wait 60", "screen");

            string[] screens = shown.Split("== IMGUI");
            Assert.Contains("m_PagesTextField \"1/" + (robots + free + 11) / 12 + "\"", screens[0]);
            Assert.Contains("CardItem [sprite R1006_H]", screens[0]);
            Assert.Contains("m_PagesTextField \"2/", screens[1]);
            // Left tab 2 switches the album to the Water element sort.
            Assert.Contains("m_SortMethodTextField \"Water\"", screens[2]);
            Assert.Contains("m_PagesTextField \"1/" + (pilots + free + 11) / 12 + "\"", screens[3]);
            Assert.Contains("CardItem [sprite P2004_H]", screens[3]);
            Assert.DoesNotContain("R1006_H", screens[3]);
        }

        [Fact]
        public void RemoveAllKeepsTheLeaderAndRemoveOneTakesTheChosenCard()
        {
            // With slot 1 filled, remove-all first asks for confirmation, and after OK leadership
            // falls to 5. Then slot 0 is chosen and only its card is taken, leaving 2. The team
            // still saves as a single entry.
            string shown = Open(Pair(1, 3, 3).Concat(new[] { Click("m_RemoveAllButton"), "wait 30", "screen", OK, "wait 60", "screen",
                Click("StrikeRobotCards0"), Click("m_RemoveAllButton"), "screen" }).ToArray());

            string[] screens = shown.Split("== IMGUI");
            Assert.Contains("2Message \"Remove this card from the team?\"", screens[0]);
            Assert.Contains("Leadership: 5 / 30", screens[1]);
            Assert.DoesNotContain("R1002_B", screens[1]);
            Assert.Contains("Leadership: 2 / 30", screens[2]);
            Assert.Single(S.Team);
        }

        // The harmless mistake: saving with half a pair, with no leader, with leadership over capacity.
        [Fact]
        public void ATeamThatBreaksTheRulesIsNotSaved()
        {
            string leader = S.Team[0].Robot;
            // Three rejected exits: a robot in slot 1 with no pilot, then slot 0 emptied so there
            // is no leader, then (in the second Play) five full pairs totalling 39 against a
            // capacity of 30.
            string shown = Open(Click("StrikeRobotCards1"), Robot(3), Exit, "wait 30", "screen", OK, "wait 60",
                Click("StrikeHumanCards1"), Pilot(3), Click("StrikeRobotCards0"), Click("m_RemoveAllButton"),
                Click("StrikeHumanCards0"), Click("m_RemoveAllButton"), Exit, "wait 30", "screen", OK, "wait 60");
            shown += Play(Pair(0, 0, 0).Concat(Pair(2, 1, 1)).Concat(Pair(3, 2, 2)).Concat(Pair(4, 4, 4))
                .Concat(new[] { Exit, "wait 30", "screen" }).ToArray());

            string[] screens = shown.Split("== IMGUI");
            Assert.Contains("2Message \"Every robot needs a pilot.\"", screens[0]);
            Assert.Contains("2Message \"Your team needs a leader.\"", screens[1]);
            Assert.Contains("Leadership: 39 / 30", screens[2]);
            Assert.Contains("2Message \"Leadership cost is over the limit.\"", screens[2]);
            Assert.Single(S.Team);
            // None of the rejected saves reached the server: the original leader is still the only
            // entry.
            Assert.Equal(leader, S.Team[0].Robot);
        }

        [Fact]
        public void CardCapacityIsBoughtWithGold()
        {
            int cards = S.Cards.Count;
            // The first OK accepts the "Add 5 card slots" prompt and the second dismisses "Card
            // storage expanded.".
            string shown = Open(Click("m_LeftButton"), "wait 30", "screen", OK, "wait 60", "screen", OK, "wait 60", "screen");

            Assert.Contains("2Message \"Add 5 card slots for 10 gold?\"", shown);
            Assert.Contains("2Message \"Card storage expanded.\"", shown);
            // 40 + 5 = 45 slots, and 500 − 10 = 490 gold.
            Assert.Contains("Cards: " + cards + " / 45", shown);
            Assert.Equal(490, S.Player.Gold);
            Assert.Equal(5, S.Player.ExtraCards);
        }

        [Fact]
        public void CardCapacityIsNotBoughtWithTooLittleGold()
        {
            // 5 gold is below the 10-gold price, so ExtraCards must stay 0.
            S.Player.Gold = 5;
            string shown = Open(Click("m_LeftButton"), "wait 30", OK, "wait 60", "screen");

            Assert.Contains("2Message \"Not enough gold.\"", shown);
            Assert.Equal(0, S.Player.ExtraCards);
        }

        [Fact]
        public void MarkedCardsAreSoldForTheirPriceAndTeamCardsAreKept()
        {
            string sale = Cards + "_RobotSaleCardsManager/Page0/";
            // The first 1006 and the last 1001 are expected at sale slots 0 and 1. Slot 6 is
            // clicked too, but only two cards get marked, as the "Sell" count below checks, and
            // the team's leader robot survives.
            var sold = new[] { S.Cards.First(c => c.InfoID == 1006), S.Cards.Last(c => c.InfoID == 1001) };
            string shown = Open(Click("m_RightButton"), "wait 60", sale + "0 OnClick", sale + "1 OnClick", sale + "6 OnClick",
                "screen", Click("m_RightButton"), "wait 60", "screen");
            // Read while the sale confirmation is on screen, before it is confirmed.
            bool rare = GameObject.Find("m_RareAttentionTextField").GetComponent<UILabel>().enabled;
            // Silver and total price are taken before the sale; GetCardPrice prices each card by
            // its kind and level.
            int silver = S.Player.Silver, price = sold.Sum(c => CDaemon<CommonData>.Instance.GetCardPrice(c.InfoID, c.Level));
            shown += Play(Click("m_ConfirmButton"), "wait 60", "screen");

            // Split length minus 1 counts the "Sell" labels in the first dump: exactly the two
            // marked cards.
            Assert.Equal(2, shown.Split("== IMGUI")[0].Split("m_SoldTextField \"Sell\"").Length - 1);
            Assert.Contains("m_CountTextField \"Sell for " + price + " coins?\"", shown);
            string confirm = shown.Substring(shown.IndexOf("_SaleCardsManager"));
            // The confirmation list must show R1006 at slot 0 and then R1001 at slot 1; the
            // (\s+m_\S+.*\n)* groups skip each slot's other field lines.
            Assert.Matches(@"^_SaleCardsManager\n\s+Page0\n\s+0\n(\s+m_\S+.*\n)*\s+CardItem \[sprite R1006_H\]\n\s+1\n(\s+m_\S+.*\n)*\s+CardItem \[sprite R1001_H\]\n", confirm);
            Assert.True(rare);
            Assert.Contains("Cards: " + S.Cards.Count + " / 40", shown);
            Assert.Equal(silver + price, S.Player.Silver);
            Assert.DoesNotContain(sold[0], S.Cards);
            Assert.DoesNotContain(sold[1], S.Cards);
            Assert.NotNull(S.FindCard(S.Team[0].Robot));
        }
    }
}
