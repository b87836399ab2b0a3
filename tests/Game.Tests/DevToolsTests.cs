/*
 * These tests drive the developer tools through typed player commands against the local server.
 * They check the console's command results and history, the web service and HTTP testers' replies,
 * and adding and closing debug tabs. They also check paging the memory detector and leaving the
 * tools for the main menu.
 */
using Xunit;

namespace Game.Tests
{
    // The game's IMGUI tools: the console, the debug object's tabs, the memory detector and the unload scene.
    public class DevToolsTests : GameTest
    {
        [Fact]
        public void TheConsoleRunsATypedCommandAndRecallsItFromHistory()
        {
            Assert.Contains("[AsyncMode] True", Play("wait 100", "screen"));   // the start's log, shown before any command
            Play("switchweb Local", "wait 200", "type 2 accountid", "press Execute", "type 2 nosuchcommand", "press Execute", "press <", "wait 1");

            // Command output goes to the console, which GameTest redirects into m_Log. The id 1001
            // is the account of the local server's default player.
            Assert.Contains("your account id: 1001", m_Log.ToString());
            Assert.Contains("Command \"nosuchcommand\" not found", m_Log.ToString());
            Assert.Contains("[field 2] nosuchcommand", Type("screen"));
        }

        [Fact]
        public void WebServiceTestLogsInAndShowsTheReplyToAnAction()
        {
            // The screen is captured before "press  WWW", so the assertions read the
            // HttpWebRequest reply. The WWW press only has to pass Play's check that no exception
            // was logged.
            string screen = Play("switchweb Local", "wait 200", "loadscene DebugTools", "wait 30", "press WebServiceTest",
                "press  HttpWebRequest", "type 3 player/getplayer", "press Submit", "wait 30", "screen", "press  WWW");

            Assert.Contains("Account: [ 1001, \"test\" ]", screen);
            Assert.DoesNotContain("Server Time: N/A", screen);
            // The reply must match the server's own silver count, so the tester shows the server's
            // live player record.
            Assert.Contains("\"silverCoin\": " + m_Server.State.Player.Silver, screen);
        }

        [Fact]
        public void HttpTestShowsTheReplyOfATypedUrlAndRefusesAnEmptyOne()
        {
            // The typed URL is the server root plus the login path, and its reply carries the test
            // account's id.
            string screen = Play("switchweb Local", "wait 200", "loadscene DebugTools", "wait 30",
                "type 3 " + Player.Program.ServerURL + "login/test", "press Submit", "wait 5", "screen");
            Assert.Contains("\"account_id\": 1001", screen);

            // An empty URL produces the platform's Uri error message on screen. Play still asserts
            // that no "Exception" reached the log, so the error is shown rather than thrown.
            screen = Play("type 3 ", "press Submit", "wait 5", "screen");
            Assert.Contains("Invalid URI: The URI is empty.", screen);
        }

        [Fact]
        public void GUITabClosesAndAddsTabs()
        {
            // "x" closes the open tab, leaving the web service test and no HttpTest button.
            string screen = Play("switchweb Local", "wait 200", "loadscene DebugTools", "wait 30", "press x", "wait 1", "screen");
            Assert.DoesNotContain("[button] HttpTest", screen);
            Assert.Contains("[ WEB SERVICE TEST ]", screen);

            screen = Play("press +", "wait 1", "screen");
            // A split into two parts means "+" brought back exactly one HttpTest button.
            Assert.Equal(2, screen.Split("[button] HttpTest").Length);
        }

        [Fact]
        public void TheConsoleLeavesTheToolsForTheMainMenu()
        {
            Assert.Contains("== scene MainMenu", Play("switchweb Local", "wait 200", "loadscene DebugTools", "wait 30", "loadscene MainMenu", "wait 200", "screen"));
        }

        [Fact]
        public void TheMemoryDetectorPagesThroughObjectsAndGoesBackToTheLogo()
        {
            // The Unload scene opens on the memory detector's game object list. F10 and F9 switch
            // pages, and F12 leaves for the main menu after a longer wait.
            string screen = Play("switchweb Local", "wait 200", "loadscene Unload", "wait 30", "screen");
            Assert.Contains("[ All Game Objs ]", screen);

            Assert.Contains("[ All Materials ]", Play("press F10", "screen"));
            Assert.Contains("[ All Game Objs ]", Play("press F9", "screen"));
            Assert.Contains("== scene MainMenu", Play("press F12", "wait 300", "screen"));
        }
    }
}
