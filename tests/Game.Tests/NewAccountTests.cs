/*
 * Plays character creation and the new-player guide on a server that starts without a player, and
 * checks the dumps and what the server stored. Create picks the pilot, robot and name and returns
 * the output ending in a screen dump. The guide tests then step through the AVG dialogue with the
 * next button and timed waits. AvgRecordTests checks that a stage's story is skipped once the
 * server records it as seen.
 */
using Xunit;

namespace Game.Tests
{
    // A new account: creating the character, the new-player guide and its AVG dialogues.
    public class NewAccountTests : GameTest
    {
        const string Next = "sendmessage AVGDialoggerMainUI(Clone)/m_NextButton OnClick";

        /// <summary>
        /// Passing false starts the test without a player; a refused name below leaves the server's
        /// player null.
        /// </summary>
        public NewAccountTests() : base(false) { }

        string Create(string name)
        {
            // Each NextStep moves creation on once a choice is made; the last one follows the name
            // input.
            return Play("switchweb Local", "wait 200", "sendmessage UI_Root(2D) OnSelectFemale true", "sendmessage UI_Root(2D) NextStep",
                "sendmessage UI_Root(2D) OnSelectRobot2 true", "sendmessage UI_Root(2D) NextStep", "wait 20",
                "sendmessage m_FleetNameInput OnInput " + name, "sendmessage UI_Root(2D) NextStep", "wait 20", "screen");
        }

        [Fact]
        public void ANewCharacterIsCreatedFromThePilotRobotAndNameChosenAndTheGuideBegins()
        {
            Assert.Contains("m_FleetName \"Rex\"", Create("Rex"));
            // One more NextStep ends creation and starts the guide's first dialogue.
            string screen = Play("sendmessage UI_Root(2D) NextStep", "wait 90", "screen");

            GameServer.Player p = m_Server.State.Player;
            // The female pilot and the second robot arrive on the server as sex 1 and element 1.
            Assert.Equal(("Rex", 1, 1), (p.Name, p.Sex, p.Element));
            Assert.Contains("m_DialogNameLabel \"Operator Aya\"", screen);
            Assert.Contains("m_DialogContextLabel \"Welcome, Captain. This is your base.\"", screen);
        }

        [Fact]
        public void TheGuideWalksItsAvgAndForcedClickIntoTheMainMenuAndEnds()
        {
            Create("Rex");
            // Steps through the guide's dialogue lines; the long wait lets the scene change into
            // the main menu.
            Play("sendmessage UI_Root(2D) NextStep", "wait 90", Next, "wait 90", Next, "wait 300");
            string screen = Play(Next, "wait 90", "screen");
            Assert.Contains("== scene MainMenu", screen);
            Assert.Contains("arrow_UI(Clone)", screen);

            screen = Play("sendmessage Grid/0Backpack OnClick", "wait 100", "screen");
            Assert.Contains("UIBackpack(Clone)", screen);
            // At the end of the guide no guide is active, the server's guide id is -1, and both
            // dialogues 101 and 102 are recorded as seen.
            Assert.Null(CDaemon<GameApp>.Instance.GetNewGuide());
            Assert.Equal(-1, m_Server.State.Player.NewGuideID);
            Assert.Equal(new[] { 101, 102 }, m_Server.State.AvgRecords.Keys);
        }

        // A new player's 10 gold: the fallen card's repair is refused, the team is relived once and then no more.
        [Fact]
        public void WithTooLittleGoldNeitherACardNorTheTeamAgainIsRelived()
        {
            Create("Rex");
            Play("sendmessage UI_Root(2D) NextStep", "wait 90", Next, "wait 90", Next, "wait 300", Next, "wait 90", "sendmessage Grid/0Backpack OnClick", "wait 100");
            // After the guide, the first wave of the hard stage is played with this account.
            Play(FightTests.HardStageFirstWave);
            Assert.Contains("2Message \"Not enough gold.\"", Play("sendmessage m_FormationCards1 OnClick", "wait 30", "sendmessage UIMessageBox(Clone) OnOKTweenEnd", "wait 30", "screen"));
            // The first continue is paid from the 10 gold, leaving none.
            Play("sendmessage UIMessageBox(Clone) OnOKTweenEnd", "wait 30", "sendmessage m_ContinueButton OnClick", "wait 1800", "sendmessage UIMessageBox(Clone) OnOKTweenEnd", "wait 100");
            Assert.Equal(0, m_Server.State.Player.Gold);

            // The second continue is refused with a top-up option. Cancelling that leads back to
            // the continue question, and the fight stays lost.
            string refused = Play("sendmessage m_ContinueButton OnClick", "wait 1800", "sendmessage UIMessageBox(Clone) OnOKTweenEnd", "wait 30", "screen");
            Assert.Contains("2Message \"Not enough gold.\"", refused);
            Assert.Contains("Text \"Top up\"", refused);
            Assert.Contains("2Message \"Continue the battle for 10 gold?\"", Play("sendmessage UIMessageBox(Clone) OnCancelTweenEnd", "wait 60", "screen"));
            Assert.True(m_Server.State.Fight.Lost);
        }

        [Fact]
        public void AnEmptyOrTooLongNameIsRefused()
        {
            // An empty name leaves the placeholder in the field and creates no name.
            Assert.Contains("m_FleetNameInput \"Enter a name (up to 12 characters)\"", Create(""));
            Assert.DoesNotContain("m_FleetName \"", Type("screen"));

            // The input is 13 characters long, one more than allowed, and no player is created.
            string screen = Play("sendmessage m_FleetNameInput OnInput ThirteenChars", "sendmessage UI_Root(2D) NextStep", "wait 20", "screen");
            Assert.Contains("2Message \"Names can be at most 12 characters.\"", screen);
            Assert.Null(m_Server.State.Player);
        }
    }

    // An AVG the player has seen is not played again (the stage's start event, 1, of stage 1-1).
    public class AvgRecordTests : GameTest
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheStageStoryPlaysUnlessSeen(bool seen)
        {
            // Marks dialogue 1 as seen before the stage is entered.
            if (seen) m_Server.State.AvgRecords[1] = 1;
            string screen = Play("switchweb Local", "wait 200", "loadscene WorldMap", "wait 150", "sendmessage Button1 OnClick", "wait 60",
                "sendmessage UIStagePanel OnGoButtonClick", "wait 100", "screen");
            Assert.Equal(!seen, screen.Contains("AVGDialoggerMainUI(Clone)"));
            // Exactly one of the two shows: the story dialogue, or the battle with the pilot's
            // name.
            Assert.Equal(seen, screen.Contains("uiPlayerName \"Aki\""));
        }
    }
}
