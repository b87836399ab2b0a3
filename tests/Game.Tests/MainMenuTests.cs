/*
 * Drives the main menu through scripted command lines (switchweb, wait, sendmessage, screen) and
 * checks two things: the text dump of the scene, and the server's state and the log. On entering,
 * the dialogs open in a fixed order: the news bulletin, the sign-in gift, then the announcement.
 * Enter replays that order so most tests start from an open menu, and the sign-in tests stop
 * before closing the gift window. Server state is set before entering, since each check depends on
 * what the client reads on the way in.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MainMenuTests : GameTest
    {
        /// <summary>
        /// Path prefix of the centre dialog layer; the sign-in window, the announcement and the
        /// options window are all addressed under it.
        /// </summary>
        const string Dialog = "UI_Root(2D)/0AnchorCenter/1UIDialog/";
        const string SignIn = Dialog + "UISignInGift(Clone)";

        /// <summary>
        /// Looks a UI string up by id through the CommonData daemon, so assertions compare against
        /// the table's wording instead of a copy of it.
        /// </summary>
        static string Text(int id) { return CDaemon<CommonData>.Instance.UIContent(id); }

        /// <summary>
        /// The bulletin is addressed by its object name alone, without the dialog prefix the
        /// announcement needs.
        /// </summary>
        const string CloseNews = "sendmessage " + Dialog + "UIAnnouncement(Clone) OnClose", CloseBulletin = "sendmessage UIBulltin(Clone) OnClose";

        // Enters the main menu and closes the news, then the sign-in window and the announcement that follows it.
        string Enter(bool close = true)
        {
            // Only the output of these opening steps is returned; the output of the closing steps
            // below is dropped.
            string shown = Play("switchweb Local", "wait 200", CloseBulletin, "wait 20");
            // Passing false leaves the sign-in window up for tests that inspect it or act on it.
            if (close) Play("sendmessage " + SignIn + " OnClose", "wait 20", CloseNews, "wait 20");
            return shown;
        }

        [Fact]
        public void TheHudShowsThePlayerWithStaminaCountedFromTheLevelTable()
        {
            GameServer.Player p = m_Server.State.Player;
            p.Stamina = 5;
            // 750 units before now is two whole 300-unit steps plus 150, so the HUD should show 5
            // + 2 = 7 stamina. The countdown's seconds drift, so only its leading "2:" is checked.
            p.StaminaTime = State.Now - 2 * 300 - 150;
            p.Exp = 40;
            Enter();
            string screen = Type("screen");
            // The 100 of "40/100" and the 20 of "7/20" are not set here; they come from the
            // player's level.
            Assert.Contains("5Exp\n            0Bar\n            1Text \"40/100\"", screen);
            Assert.Contains("2Text \"7/20\"", screen);
            Assert.Contains("11StaminaTime \"2:", screen);
            Assert.Contains("12StaminaLabel \"" + Text(1015) + "\"", screen);
            // The friend points are read back from the player object rather than fixed, so any
            // seeded value passes.
            Assert.Contains("10FriendPoint\n            1Text \"" + p.FriendPoint + "\"", screen);
        }

        [Fact]
        public void TipsShowForNewMailAndInvitersOnly()
        {
            // With no inviters the Friends button must carry no tip, while the seeded mail still
            // gives the Mail button one.
            m_Server.State.Inviters.Clear();
            Enter();
            string screen = Type("screen");
            Assert.Contains("1StretchControl\n            TipTexture", screen);
            Assert.Contains("3Mail\n                Text \"Mail\"\n                TipTexture", screen);
            Assert.DoesNotContain("2Community\n                Text \"Friends\"\n                TipTexture", screen);
        }

        [Fact]
        public void EnteringShowsTheNewsOnceThenTheSignInThenTheAnnouncement()
        {
            // Enter is not used, because this test inspects the bulletin before anything is
            // closed.
            string screen = Play("switchweb Local", "wait 200", "screen");
            Assert.Contains("0Label \"Iron Rain, the hard stage of Earth Front, is open: beat the Iron Tyrant!\"\n          1BtnLink\n            Label \"Details\"", screen);
            Assert.DoesNotContain("UISignInGift(Clone)", screen);
            // The bulletin's link is checked through the OpenURL line it writes to the captured
            // log.
            Play("sendmessage UIBulltin(Clone) OnUrl");
            Assert.Contains("OpenURL: http://localhost:8080/news/", m_Log.ToString());
            // Closing the bulletin is what brings up the sign-in window; before that it must be
            // absent.
            Play(CloseBulletin, "wait 20");
            Assert.Contains("UISignInGift(Clone)", Type("screen"));
            Play("sendmessage " + SignIn + " OnClose", "wait 20");
            Assert.Contains("m_Announcement \"Welcome to M2 Legend of Mech Heroes!", Type("screen"));
            // Reloading the menu scene within the same run must open neither the bulletin nor the
            // announcement a second time.
            Play(CloseNews, "wait 20", "loadscene MainMenu", "wait 200");
            screen = Type("screen");
            Assert.DoesNotContain("UIBulltin(Clone)", screen);
            Assert.DoesNotContain("UIAnnouncement(Clone)", screen);
            // the game started again: the server has handed the news out already
            Runtime.Reset();
            Player.Program.Start();
            Assert.DoesNotContain("UIBulltin(Clone)", Play("switchweb Local", "wait 200", "screen"));
        }

        [Theory]
        [InlineData("http://localhost:8080/news/today.png", true)]
        [InlineData("http://localhost:9/news/today.png", false)]
        public void ANewsPictureShowsOnlyWhenItLoads(string picture, bool shown)
        {
            // The second of the three bulletin entries is the picture address. The first case
            // points at the local test server, the second at a local port that does not serve it,
            // so the load fails.
            m_Server.State.Bulletin = new[] { string.Empty, picture, string.Empty };
            string screen = Play("switchweb Local", "wait 200", "screen");
            Assert.Equal(shown, screen.Contains("UIBulltin(Clone)\n        2Texture\n"));
            // The two checks are complementary: a picture that fails to load skips the bulletin,
            // and the sign-in window shows at once.
            Assert.Equal(!shown, screen.Contains("UISignInGift(Clone)"));
        }

        [Fact]
        public void SigningInGivesTheDaysGiftAndShowsItAsAPresent()
        {
            // The sign-in window is left open; the output of entering and a fresh dump are
            // searched together.
            string screen = Enter(false) + Type("screen");
            Assert.Equal(1, m_Server.State.SignInSteps);
            // 20500 is the silver after the gift, which must match the 500 the present shows.
            Assert.Equal(20500, m_Server.State.Player.Silver);
            Assert.Contains("SignInDays \"Signed in 1 days this month\"", screen);
            Assert.Contains("UIPresent(Clone)\n                0\n", screen);
            Assert.Contains("4Amount \"500\"", screen);
            Assert.Contains("8SilverCoin\n            1Text \"20500\"", screen);
            // Closing the present inside the sign-in window removes it without closing the window.
            Play("sendmessage " + SignIn + "/ItemPoint/UIPresent(Clone) OnClose", "wait 20");
            Assert.DoesNotContain("UIPresent(Clone)", Type("screen"));
        }

        [Fact]
        public void AGiftOfTheCalendarShowsWhatItIs()
        {
            Enter(false);
            // SetGift2 fills the calendar, and clicking the 10001 item in it opens that item's
            // detail window.
            Play("sendmessage " + SignIn + " SetGift2", "sendmessage " + SignIn + "/10001:Item OnClick", "wait 20");
            Assert.Contains("UIDetailItem(Clone)\n                      1Icon\n                        1CardSprite [texture item_10001]\n                        3Quality [sprite m11_p9]\n                      2Name \"Alloy Plate\"", Type("screen"));
        }

        [Fact]
        public void TheSecondDayGivesItsItemAndASecondSignInTheSameDayGivesNothing()
        {
            State s = m_Server.State;
            // The month is stored as year times 100 plus month, and this must match the current
            // month for the pattern below to count.
            s.SignInMonth = DateTime.Today.Year * 100 + DateTime.Today.Month;
            // Sets a bit that is never today's (today's is Day - 1, as in the test below): on day
            // 5 bit 5 is set while today's would be 4, and on day 28 bit 0 is set. So one earlier
            // day counts as signed and today does not.
            s.SignInPattern = 1 << (DateTime.Today.Day % 28);
            s.SignInSteps = 1;
            // Sums the amounts over every stack of item 10001, since the plates may be held in
            // more than one record.
            Func<int> plates = () => s.Items.Where(i => i.ItemID == 10001).Sum(i => i.Amount);
            int items = plates();
            string screen = Enter(false) + Type("screen");
            Assert.Contains("UIPresent(Clone)\n                10001:Item\n", screen);
            Play("sendmessage " + SignIn + " OnClose", "wait 20");
            // The day's item is granted when the sign-in window closes: two more plates.
            Assert.Equal(items + 2, plates());
            // OnReward asks for the sign-in again on the same day; the count stays at two and no
            // present or extra plates appear.
            Play(CloseNews, "wait 20", "sendmessage UI_Root(2D) OnReward", "wait 20");
            screen = Type("screen");
            Assert.Contains("SignInDays \"Signed in 2 days this month\"", screen);
            Assert.DoesNotContain("UIPresent(Clone)", screen);
            Assert.Equal(2, s.SignInSteps);
            Assert.Equal(items + 2, plates());
        }

        [Fact]
        public void SignedInTodayTheAnnouncementShowsTheTextsOfTheirTimeWindow()
        {
            m_Server.State.SignInMonth = DateTime.Today.Year * 100 + DateTime.Today.Month;
            // Today's bit is set, so the player counts as signed in today and the gift window is
            // skipped.
            m_Server.State.SignInPattern = 1 << (DateTime.Today.Day - 1);
            string screen = Enter(false) + Type("screen");
            // The weekend text is expected exactly on Saturdays and Sundays, so the test holds on
            // any day it runs.
            bool weekend = DateTime.Today.DayOfWeek == DayOfWeek.Saturday || DateTime.Today.DayOfWeek == DayOfWeek.Sunday;
            Assert.DoesNotContain("UISignInGift(Clone)", screen);
            Assert.Contains("m_Announcement \"Welcome to M2 Legend of Mech Heroes!", screen);
            Assert.Equal(weekend, screen.Contains("Weekend bonus"));
        }

        [Fact]
        public void TheSignInMarqueeScrollsItsText()
        {
            // Only the bulletin is closed, so the sign-in window and its scrolling text are still
            // on screen.
            Play("switchweb Local", "wait 200", CloseBulletin, "wait 30");
            Assert.Contains("UIScrollText(Clone)\n              m_targetText \"Sign in every day for gifts.\"", Type("screen"));
        }

        [Fact]
        public void ToolbarWindowsOpenOneAtATimeOnceTheSignInCloses()
        {
            // While the sign-in window is open the settings button is ignored.
            Play("switchweb Local", "wait 200", CloseBulletin, "wait 20", "sendmessage UI_Root(2D) OnSetting", "wait 5");
            Assert.DoesNotContain("UIOptionSetting(Clone)", Type("screen"));
            Play("sendmessage " + SignIn + " OnClose", "wait 20", CloseNews, "wait 20");
            // Once settings are open, the activity button must not open the announcement over
            // them.
            Play("sendmessage UI_Root(2D) OnSetting", "wait 5", "sendmessage UI_Root(2D) OnActivity", "wait 5");
            string screen = Type("screen");
            Assert.Contains("UIOptionSetting(Clone)", screen);
            Assert.DoesNotContain("UIAnnouncement(Clone)", screen);
        }

        [Fact]
        public void ChangedOptionsAreSavedAndComeBackAfterLoggingOutAndIn()
        {
            Enter();
            string options = Dialog + "UIOptionSetting(Clone)";
            Play("sendmessage UI_Root(2D) OnSetting", "wait 20");
            Assert.Contains("LougoutLabel \"" + Text(19005) + "\"", Type("screen"));
            // The music slider is set directly on the component; its 0.4 is saved as a MusicVolume
            // of 40.
            GameObject.Find(options + "/m_uiMusicScrollBar").GetComponent<UIScrollBar>().scrollValue = 0.4f;
            Play("sendmessage " + options + " OnMusicSwitch false", "sendmessage " + options + " OnAVGReplaySwitch true", "sendmessage " + options + " OnClose", "wait 20");
            // The options are saved as one JSON string on the server when the window closes; key
            // order and values are compared exactly.
            Assert.Equal("{\"Music\":false,\"Sound\":true,\"Cutin\":true,\"AVGReplay\":true,\"MusicVolume\":40,\"SoundVolume\":100}", m_Server.State.Options);
            string session = m_Server.State.Session;
            // Logging out gives a new session and a reload of the menu scene, and it logs the
            // logout request.
            Play("sendmessage UI_Root(2D) OnSetting", "wait 20", "sendmessage " + options + " OnLogoutButtonClicked", "wait 300");
            Assert.NotEqual(session, m_Server.State.Session);
            Assert.Contains("== scene MainMenu", Type("screen"));
            Assert.Contains("[URL] http://localhost:8080/login/logout", m_Log.ToString());
            // The music switch and volume come back in the options daemon after the new login; the
            // volume is compared to three decimal places.
            Assert.False(CDaemon<OptionSetting>.Instance.Music);
            Assert.Equal(0.4f, CDaemon<OptionSetting>.Instance.MusicVolume, 3);
        }

        [Fact]
        public void CallServiceAndFacebookOpenTheirPages()
        {
            Enter();
            Play("sendmessage UI_Root(2D) OnSetting", "wait 20");
            Play("sendmessage " + Dialog + "UIOptionSetting(Clone) OnCallService", "sendmessage UI_Root(2D) OnFacebook");
            // The service page address is itself the UI string 19007, so the log must show exactly
            // that string opened.
            Assert.Contains("OpenURL: " + Text(19007) + "\n", m_Log.ToString());
            Assert.Contains("OpenURL: http://localhost:8080/community\n", m_Log.ToString());
        }

        [Fact]
        public void AFullBagAsksAndTheAnswerReachesTheGame()
        {
            // A capacity of 5 makes the bag count as full, so opening missions asks first instead
            // of opening the window.
            m_Server.State.Player.ItemCapacity = 5;
            Enter();
            Play("sendmessage UI_Root(2D) OnMission", "wait 5");
            string screen = Type("screen");
            Assert.Contains("2Message \"" + Text(100007) + "\"", screen);
            Assert.DoesNotContain("MissionMainUI(Clone)", screen);
            // Cancel only closes the question; the mission window stays shut.
            Play("sendmessage UIMessageBox(Clone) OnCancel", "wait 5");
            Assert.DoesNotContain("UIMessageBox(Clone)", Type("screen"));
            Play("sendmessage UI_Root(2D) OnMission", "wait 5");
            // OK goes straight to the purchase window, checked without a wait.
            Type("sendmessage UIMessageBox(Clone) OnOK");
            screen = Type("screen");
            Assert.DoesNotContain("UIMessageBox(Clone)", screen);
            Assert.Contains("UIInGamePurchase(Clone)", screen);
        }

        [Fact]
        public void AnAnswerWaitedForShowsTheConnectingSign()
        {
            // Port 0 lets the system pick a free port. The listener accepts connections but never
            // answers, so any request sent to it stays pending.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                Enter();
                // Points the client's web requests at the silent listener.
                Type("setweburl http://localhost:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/");
                // No wait is played, so the screen is dumped while the mail request is still
                // outstanding.
                Type("sendmessage UI_Root(2D) OnMail");
                Assert.Contains("UIConnect(Clone)\n        m_Label \"Connecting...\"", Type("screen"));
            }
            finally { silent.Stop(); }
        }
    
        [Fact]
        public void TheToolbarStretchesOpenAndBackClosed()
        {
            Enter();
            Transform panel = GameObject.Find("UI_Root(2D)/4AnchorBottomRight/UIGeneralToolbar/0DraggablePanel").transform;
            string open = Play("sendmessage UI_Root(2D)/4AnchorBottomRight/UIGeneralToolbar OnStretch", "wait 60", "screen");
            // Open, the panel sits at x = -305 and the button shows one sprite; closed, it is back
            // at -36 with another. Both positions are compared to whole units.
            Assert.Equal(-305f, panel.localPosition.x, 0);
            Assert.Contains("1StretchControl [sprite m02_button_p13]", open);
            string closed = Play("sendmessage UI_Root(2D)/4AnchorBottomRight/UIGeneralToolbar OnStretch", "wait 60", "screen");
            Assert.Equal(-36f, panel.localPosition.x, 0);
            Assert.Contains("1StretchControl [sprite m02_button_p10]", closed);
        }
    }
}
