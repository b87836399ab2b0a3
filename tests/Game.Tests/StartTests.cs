/*
 * Checks start-up against the local game server. After login the main menu shows the name, level,
 * silver and gold that the server holds for the player. A server that accepts connections but
 * never answers must bring up the reconnect message.
 */
using System.Net;
using System.Net.Sockets;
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
            Assert.Contains("8SilverCoin\n            1Text \"" + player.Silver + "\"", screen);
            Assert.Contains("9GoldCoin\n            1Text \"" + player.Gold + "\"", screen);
        }

        [Fact]
        public void AServerThatNeverAnswersBringsTheReconnectBox()
        {
            // Port 0 lets the system choose a free port. The listener accepts connections but
            // never replies, and it is stopped in finally even if an assertion fails.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                WebService.CWebService.CommandHandler(new[] { "setweburl", "http://localhost:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/" });
                Type("wait 1200");
                Assert.Contains("2Message \"Connection lost. Tap to reconnect.\"", Type("screen"));
            }
            finally { silent.Stop(); }
        }
    }
}
