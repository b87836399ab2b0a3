using Xunit;

namespace Game.Tests
{
    public class RobotRoomTests : GameTest
    {
        const string Evolution = "UI_Root(2D)/m_UIPanelEvolution/UIMechLevelUpController(Clone)/";
        const string LevelUpMain = Evolution + "UIMechLevelUpMain(Clone)";
        const string LevelUpCards = LevelUpMain + "/10CardList/3PageScrollView/UIPageScroll/_ArrangeCardsManager/Page0/";

        string EvolveFirstCard()
        {
            return Play("switchweb Local", "wait 200", "loadscene robot_room", "wait 150",
                "sendmessage UI_Root(2D) OnButtonEvolutionClick", "wait 100",
                "sendmessage " + LevelUpMain + "/11Selector/2CardItem OnClick", "sendmessage " + LevelUpCards + "0 OnClick",
                "sendmessage " + LevelUpMain + " OnLevelUp", "wait 60",
                "sendmessage " + Evolution + "UIMechLevelUpConfirm(Clone) OnOK", "wait 400", "screen");
        }

        [Fact]
        public void AMaxLevelCardEvolvesIntoTheCompositeCard()
        {
            m_Server.State.FindCard("1").Level = 10;
            string screen = EvolveFirstCard();
            System.IO.File.WriteAllText("/tmp/i11/evolve.txt", screen);
        }
    }
}
