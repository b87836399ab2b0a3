/*
 * Drives the robot room scene, with its team hub, card details, sorting, evolution and merging
 * (feeding), and checks the dumps against the server's cards, items and silver. Enter loads the
 * scene after switching to the local server. Choose and Evolve open and confirm an evolution for a
 * card place in the first page of the list, and Feed selects card 1 as the main card plus material
 * places and presses OK. Each test changes the server state before entering, so the room is built
 * from the changed data.
 */
using GameServer;
using Xunit;

namespace Game.Tests
{
    public class RobotRoomTests : GameTest
    {
        /// <summary>
        /// Paths of the evolution and merge controllers and their main windows; Page is the first
        /// page of a card list.
        /// </summary>
        const string Evolution = "UI_Root(2D)/m_UIPanelEvolution/UIMechLevelUpController(Clone)/";
        const string LevelUpMain = Evolution + "UIMechLevelUpMain(Clone)";
        const string Merge = "UI_Root(2D)/m_UIPanelCombine/UIMechMergeController(Clone)/";
        const string MergeMain = Merge + "UIMechMergeMain(Clone)";
        const string Page = "/3PageScrollView/UIPageScroll/_ArrangeCardsManager/Page0/";

        string Enter(params string[] lines)
        {
            Play("switchweb Local", "wait 200", "loadscene robot_room", "wait 150");
            return Play(lines);
        }

        // The evolution list's card at the given place (0 the team's robot, card 1; 1 the seed's max-level Vanguard, card 7)
        // chosen, its evolution's confirmation open.
        void Choose(int place)
        {
            // Clicks the selector's card slot, then the list card at the given place, then asks to
            // level it up, which opens the confirmation.
            Play("sendmessage " + LevelUpMain + "/11Selector/2CardItem OnClick", "sendmessage " + LevelUpMain + "/10CardList" + Page + place + " OnClick",
                "sendmessage " + LevelUpMain + " OnLevelUp", "wait 60");
        }

        // ... and its evolution confirmed.
        string Evolve(int place)
        {
            Choose(place);
            // A long wait lets the evolution finish before the dump.
            return Play("sendmessage " + Evolution + "UIMechLevelUpConfirm(Clone) OnOK", "wait 400", "screen");
        }

        // Card 1 (the team's robot) as main, the page's cards at the given places as materials, then OK.
        string Feed(params int[] materials)
        {
            // Opens the merge view and sets the card at list place 0 as the main card.
            Play("sendmessage UI_Root(2D) OnButtonCombineClick", "wait 100",
                "sendmessage " + MergeMain + "/9Selector/1MainMech/UICardItem OnClick", "sendmessage " + MergeMain + "/8CardList" + Page + "0 OnClick");
            // The material slot is made active only when materials are given, so the list clicks
            // that follow land as materials; with none, OK is pressed with only the main card.
            if (materials.Length > 0) Play("sendmessage " + MergeMain + "/9Selector/2MaterialMech/2CardList/0UICardItem OnClick");
            foreach (int i in materials) Play("sendmessage " + MergeMain + "/8CardList" + Page + i + " OnClick");
            return Play("sendmessage " + MergeMain + "/9Selector/3OK OnClick", "wait 60", "screen");
        }

        [Fact]
        public void TheHubShowsEachTeamSlotAndARobotsDetails()
        {
            // Fills team positions 2 and 3, with card 4 raised to level 3 so its stats differ from
            // level 1.
            m_Server.State.Team.Add(new Pair { Robot = "3", Pilot = "5", Position = 2 });
            m_Server.State.Team.Add(new Pair { Robot = "4", Pilot = "6", Position = 3 });
            m_Server.State.FindCard("4").Level = 3;
            string screen = Enter("screen");
            Assert.Contains("m_uiName \"Ryo\"", screen);
            Assert.Contains("\nR1003(Clone)", screen);

            // The info view hides the pilot name and shows each robot's stats: level 1 shows 440
            // HP and level 3 shows 520.
            screen = Play("sendmessage UI_Root(2D) OnButtonInfoClick", "screen");
            Assert.DoesNotContain("m_uiName \"Ryo\"", screen);
            Assert.Contains("m_uiCaptainSkilllabel \"Frontline Spirit\"", screen);
            Assert.Contains("m_RobotAttrButton2", screen);
            Assert.Contains("m_uiName \"Tidebreaker\"\n      m_Type \"Gunner\"\n      m_Lv \"1\"\n      m_Cost \"4\"\n      m_HP \"440\"", screen);
            Assert.Contains("m_Lv \"3\"\n      m_Cost \"4\"\n      m_HP \"520\"\n      m_Atk \"104\"", screen);
            Assert.Contains("m_uiInfoButtonlabel \"ATK\"", screen);

            // The robot at position 3 is card 4, so its level shows as 3 of 10.
            screen = Play("sendmessage UI_Root(2D) OnClickRobot3", "screen");
            Assert.Contains("m_RobotName \"Skylancer\"", screen);
            Assert.Contains("m_RobotLevel \"3/10\"", screen);
        }

        [Fact]
        public void ReturnAndStageLeaveTheRobotRoom()
        {
            Assert.Contains("== scene MainMenu", Enter("sendmessage UI_Root(2D) OnButtonReturnClick", "wait 150", "screen"));
            Assert.Contains("== scene WorldMap", Enter("sendmessage UI_Root(2D) OnButtonStageClick", "wait 150", "screen"));
        }

        [Fact]
        public void TheSortShowsTheRobotsOfOneElement()
        {
            // Opens the sort panel and picks the second element button.
            string screen = Enter("sendmessage UI_Root(2D) OnButtonCombineClick", "wait 100", "sendmessage " + MergeMain + " OnCategory", "wait 30",
                "sendmessage " + MergeMain + "/UISort(Clone) OnSortKind " + MergeMain + "/UISort(Clone)/7MainElement2Button", "wait 60", "screen");

            Assert.Contains("1OrderText \"Water\"", screen);
            Assert.Contains("[sprite job_2_s]", screen);
            Assert.Contains("[texture R1005_H]", screen);
            // Only robots of that element are listed, with none of the other job sprite.
            Assert.DoesNotContain("[sprite job_1_s]", screen);
        }

        [Fact]
        public void BelowMaxLevelACardCannotEvolveAndAMaxLevelCardEvolvesIntoTheCompositeCard()
        {
            State s = m_Server.State;
            Enter("sendmessage UI_Root(2D) OnButtonEvolutionClick", "wait 100");
            int silver = s.Player.Silver;
            // Place 0 is below max level and is refused. The message and the confirmation are
            // dismissed before trying place 1.
            Assert.Contains("2Message \"The card must reach max level first.\"", Evolve(0));
            Play("sendmessage UIMessageBox(Clone) OnOK", "sendmessage " + Evolution + "UIMechLevelUpConfirm(Clone) OnCancel", "wait 60");
            string screen = Evolve(1);

            Assert.Contains("m_RobotName \"Vanguard Kai\"\n        m_RobotLevel \"1/10\"", screen);
            // Card 7 becomes 1004 while card 1 stays 1001, card 3 is used up, 1000 silver is paid,
            // the 10002 items are gone and one 10001 record remains.
            Assert.Equal((1001, 1004), (s.FindCard("1").InfoID, s.FindCard("7").InfoID));
            Assert.Null(s.FindCard("3"));
            Assert.Equal(silver - 1000, s.Player.Silver);
            Assert.DoesNotContain(s.Items, i => i.ItemID == 10002);
            Assert.Single(s.Items, i => i.ItemID == 10001);
        }

        // The evolution's confirmation shows the details of a material item clicked in it.
        [Fact]
        public void AnEvolutionsMaterialItemShowsItsDetails()
        {
            Enter("sendmessage UI_Root(2D) OnButtonEvolutionClick", "wait 100");
            Choose(1);
            string screen = Play("sendmessage " + Evolution + "UIMechLevelUpConfirm(Clone)/6Material/UIMechLevelUpCardItem(Clone)#1 OnClick", "wait 30", "screen");
            Assert.Contains("2Name \"Alloy Plate\"", screen);
        }

        [Fact]
        public void EvolutionNeedsCoins()
        {
            // With no silver the evolution is refused and card 7 keeps its id.
            m_Server.State.Player.Silver = 0;
            Enter("sendmessage UI_Root(2D) OnButtonEvolutionClick", "wait 100");

            Assert.Contains("2Message \"Not enough coins.\"", Evolve(1));
            Assert.Equal(1001, m_Server.State.FindCard("7").InfoID);
        }

        [Fact]
        public void EvolutionNeedsEveryMaterial()
        {
            // Removing card 3, a material of the evolution, makes it refused.
            m_Server.State.Cards.Remove(m_Server.State.FindCard("3"));
            Enter("sendmessage UI_Root(2D) OnButtonEvolutionClick", "wait 100");

            Assert.Contains("2Message \"Some materials are missing.\"", Evolve(1));
            Assert.Equal(1001, m_Server.State.FindCard("7").InfoID);
        }

        [Fact]
        public void FeedingRaisesTheCardAndGoesBackToMergeWithIt()
        {
            State s = m_Server.State;
            Enter();
            int silver = s.Player.Silver, cards = s.Cards.Count;
            // Feeds the cards at places 1 and 4; the confirmation shows a cost of 240 and a gain
            // of 150.
            string screen = Feed(1, 4);
            Assert.Contains("1Cost \"Cost: 240 coins\"", screen);
            Assert.Contains("1Value \"150\"", screen);

            screen = Play("sendmessage " + Merge + "UIMechMergeConfirm(Clone) OnOK", "wait 600", "screen");
            Assert.Contains("1OldValue \"[00ff00]2\"", screen);
            Assert.Contains("1Value \"[00ff00]96\"", screen);
            Card card = s.FindCard("1");
            // After OK, card 1 is at level 2 with 50 exp, 240 silver is paid and both material
            // cards are removed.
            Assert.Equal((2, 50), (card.Level, card.Exp));
            Assert.Equal(silver - 240, s.Player.Silver);
            Assert.Equal(cards - 2, s.Cards.Count);

            screen = Play("sendmessage " + Merge + "UIMechMergeLVUp(Clone) OnCloseAnimation", "wait 200", "screen");
            Assert.Contains("UIMechMergeMain(Clone)", screen);
            // After the level-up animation closes, the merge window shows card 1 as Lv.2 six lines
            // below its main slot.
            Assert.Matches(@"1MainMech\n( .*\n){6} +Text ""Lv.2""", screen);
        }

        [Fact]
        public void MergingWithNoMaterialDoesNothing()
        {
            Enter();
            int cards = m_Server.State.Cards.Count;
            // With no material, OK opens no confirmation and no card is removed.
            string screen = Feed();

            Assert.Contains("UIMechMergeMain(Clone)", screen);
            Assert.DoesNotContain("UIMechMergeConfirm", screen);
            Assert.Equal(cards, m_Server.State.Cards.Count);
        }

        [Fact]
        public void MergingNeedsCoins()
        {
            m_Server.State.Player.Silver = 0;
            // Four materials are fed with no silver; confirming is refused and card 1 stays at
            // level 9.
            m_Server.State.FindCard("1").Level = 9;
            Enter();
            Feed(1, 2, 3, 4);

            Assert.Contains("2Message \"Not enough coins.\"", Play("sendmessage " + Merge + "UIMechMergeConfirm(Clone) OnOK", "wait 60", "screen"));
            Assert.Equal(9, m_Server.State.FindCard("1").Level);
        }
    }
}
