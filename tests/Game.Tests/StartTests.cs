using Xunit;

namespace Game.Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void TheGameLogsInAndShowsThePlayerOnTheMainMenu()
        {
            Type("switchweb Local");
            Type("wait 200");
            string screen = Type("screen");

            GameServer.Player player = m_Server.State.Player;
            Assert.Contains("== scene MainMenu", screen);
            Assert.Contains("3Name \"" + player.Name + "\"", screen);
            Assert.Contains("4Lv \"LV:" + player.Level + "\"", screen);
            Assert.Contains("8SilverCoin\n        1Text \"" + player.Silver + "\"", screen);
            Assert.Contains("9GoldCoin\n        1Text \"" + player.Gold + "\"", screen);
        }
    }
}
