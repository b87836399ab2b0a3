/*
 * These tests cover the main menu's mail, friends and chat windows against the server state. Each
 * starts from the main menu with its entering windows closed, then opens a window from the
 * toolbar. The tests change server state directly to set up cases such as a full list, an already
 * deleted mail or incoming chat. They then check the client's screen together with the server's
 * records and the client's own player data.
 */
using System.Linq;
using GameServer;
using Xunit;

namespace Game.Tests
{
    public class MailFriendChatTests : GameTest
    {
        /// <summary>
        /// Path of the friend window in the UI tree. Tests prefix it to pick a button inside a
        /// given dialog, since buttons named uiFriendButtons0 also appear elsewhere.
        /// </summary>
        const string Friend = "UI_Root(2D)/0AnchorCenter/1UIDialog/UIFriend(Clone)/";

        State S { get { return m_Server.State; } }
        /// <summary>
        /// The client's own player, checked against the server's State.
        /// </summary>
        static CMainPlayer Player { get { return CDaemon<GameApp>.Instance.GetMainPlayer(); } }

        // The main menu with its entering windows closed, then a toolbar button.
        string Open(string button)
        {
            EnterMainMenu();
            // With null, only the main menu is reached and nothing is shown.
            return button == null ? "" : Play("sendmessage UI_Root(2D) " + button, "wait 60", "screen");
        }

        [Fact]
        public void AMailIsReadWithItsAttachmentOnce()
        {
            S.Mails[1].SenderID = 2001;
            // A sender name with an accented letter must reach the list unchanged.
            S.Mails[1].Sender = "Akí";
            string list = Open("OnMail");
            int silver = S.Player.Silver;
            Assert.Contains("m_UIContent \"Welcome\"", list);
            Assert.Contains("m_UITitle \"Akí\"", list);
            // Three mails of a 50-mail capacity.
            Assert.Contains("m_UIMailAmountInfo \"3/50\"", list);

            string detail = Play("sendmessage UIMailSlot(Clone) OnUIClick", "wait 30", "screen");
            Assert.Contains("m_UIMailContent \"Welcome, commander. A gift for the road.\"", detail);
            // The details already show the silver with the 1000-silver attachment added.
            Assert.Contains("8SilverCoin\n            1Text \"" + (silver + 1000) + "\"", detail);

            // Closing both windows and opening the same mail again must not pay the attachment
            // twice, as the next assertion checks.
            Play("sendmessage UIMailDetail(Clone) OnCloseButtonClick", "wait 30", "sendmessage UIMailList(Clone) OnCloseButtonClick", "wait 30",
                "sendmessage UI_Root(2D) OnMail", "wait 60", "sendmessage UIMailSlot(Clone) OnUIClick", "wait 30");
            Assert.Equal(silver + 1000, S.Player.Silver);
            Assert.True(S.Mails[0].AttachmentGot);
        }

        [Theory]
        [InlineData(1, 1003)]
        [InlineData(2, 0)]
        [InlineData(5, 0)]
        [InlineData(6, 30001)]
        public void EachKindOfAttachmentReachesThePlayer(int type, int id)
        {
            S.Mails.Clear();
            // A single mail, so the first slot clicked is this one.
            S.AddMail("Gift", "For you.", type, id, 2);
            Open("OnMail");
            // Snapshot of the client's cards, friend points, activity points and items, in the
            // order the kind index below uses.
            int[] before = { Player.m_CardAlbum.Count, Player.FriendPoint, Player.ActivityPoint, Player.m_ItemBag.Count };

            Play("sendmessage UIMailSlot(Clone) OnUIClick", "wait 30");
            int[] after = { Player.m_CardAlbum.Count, Player.FriendPoint, Player.ActivityPoint, Player.m_ItemBag.Count };
            int[] server = { S.Cards.Count, S.Player.FriendPoint, S.Player.ActivityPoint, S.Items.Count };
            // Maps the attachment type to its counter. Type 1 is cards (0), type 2 is friend
            // points (1), type 5 is activity points (2), and anything else is items (3). For
            // example, type 6 with item 30001 checks the item bag.
            int kind = type == 1 ? 0 : type == 2 ? 1 : type == 5 ? 2 : 3;
            Assert.True(after[kind] > before[kind]);
            // The client's count must match the server's, not just grow.
            Assert.Equal(server[kind], after[kind]);
        }

        [Fact]
        public void DeletingAMailTwiceRemovesItOnce()
        {
            Open("OnMail");
            // The first delete removes a mail on both sides, leaving 2 of 50.
            Assert.Contains("m_UIMailAmountInfo \"2/50\"", Play("sendmessage UIMailSlot(Clone) OnDeleteButtonClick", "wait 30", "screen"));
            Assert.Equal(2, S.Mails.Count);

            S.Mails.RemoveAt(0);   // already deleted elsewhere: the server refuses, the list stays
            string screen = Play("sendmessage UIMailSlot(Clone) OnDeleteButtonClick", "wait 30", "screen");
            Assert.Contains("m_UIMailAmountInfo \"2/50\"", screen);
            // The server's reply to the refused delete is logged, and the client keeps its list.
            Assert.Contains("{\"result\":1}", m_Log.ToString());
        }

        [Fact]
        public void TheFriendsWindowShowsFriendsAndInviters()
        {
            string friends = Open("OnCommunity");
            Assert.Contains("uiFriendCount \"Friends: 3/10\"", friends);   // the two friends and the inviter
            Assert.Contains("uiPlayerName \"Aki\"", friends);
            Assert.Contains("uiPilotName \"Ryo\"", friends);
            Assert.Contains("uiInviteCount \"1\"", friends);
            // The friend page's scrolling tip.
            Assert.Contains("UIScrollText(Clone)\n              m_targetText \"Hire a friend to fight at your side.\"", friends);

            // Tab 1 lists the pending inviters only, so the friend Aki is absent.
            string inviters = Play("sendmessage uiFriendButtons1 OnClick", "wait 10", "screen");
            Assert.Contains("uiPlayerName \"Cora\"", inviters);
            Assert.Contains("Accept\n                  uiText \"Accept\"", inviters);
            Assert.DoesNotContain("Aki", inviters);
        }

        [Fact]
        public void AnAcceptedInviteMakesBothFriends()
        {
            Open("OnCommunity");
            // After accepting, tab 0 lists the new friend. The count stays 3/10 because the
            // inviter was already counted.
            string screen = Play("sendmessage uiFriendButtons1 OnClick", "wait 10", "sendmessage Accept OnClick", "wait 30",
                "sendmessage uiFriendButtons0 OnClick", "wait 10", "screen");
            Assert.Contains(2003, S.Friends);
            Assert.Empty(S.Inviters);
            Assert.Contains("uiFriendCount \"Friends: 3/10\"", screen);
            Assert.Contains("uiPlayerName \"Cora\"", screen);
        }

        // The count holds friends and inviters: a rejected invite takes the inviter off it, a refused accept keeps it.
        [Theory]
        [InlineData("Reject", 0, "Friends: 2/10")]
        [InlineData("Accept", -8, "Friends: 3/2")]
        public void ARejectedInviteOrAFullListAddsNoFriend(string button, int extraFriends, string count)
        {
            // Minus 8 extra friends cuts the capacity from 10 to 2. Three counted entries then
            // exceed it, so the accept is refused and the count reads 3/2.
            S.Player.ExtraFriends = extraFriends;
            Open("OnCommunity");
            string screen = Play("sendmessage uiFriendButtons1 OnClick", "wait 10", "sendmessage " + button + " OnClick", "wait 30", "screen");
            Assert.DoesNotContain(2003, S.Friends);
            // The inviter stays listed only when the accept was refused. A reject removes it.
            Assert.Equal(extraFriends < 0, S.Inviters.Contains(2003));
            Assert.Equal(extraFriends < 0, screen.Contains("uiLabel \"Your friend list is full.\""));
            Assert.Contains("uiFriendCount \"" + count + "\"", screen);
        }

        [Fact]
        public void AFoundPlayerIsInvited()
        {
            Open("OnCommunity");
            // Tab 2 opens the invite dialog, and the dialog's first button searches for the typed
            // name.
            string found = Play("sendmessage uiFriendButtons2 OnClick", "wait 10", "sendmessage uiInput OnInput Eve",
                "sendmessage " + Friend + "UIInviteDialog/uiFriendButtons0 OnClick", "wait 30", "screen");
            Assert.Contains("uiPlayerName \"Eve\"", found);
            Assert.Contains("uiRelation \"Stranger\"", found);

            string invited = Play("sendmessage Invite OnClick", "wait 30", "screen");
            Assert.Contains(2005, S.Invited);
            // The found player's button turns to "Invited" once the server records the invite.
            Assert.Contains("Invited\n                  uiText \"Invited\"", invited);
        }

        [Fact]
        public void SearchingANameNobodyHasFindsNoPlayers()
        {
            Open("OnCommunity");
            string screen = Play("sendmessage uiFriendButtons2 OnClick", "wait 10", "sendmessage uiInput OnInput Zed",
                "sendmessage " + Friend + "UIInviteDialog/uiFriendButtons0 OnClick", "wait 30", "screen");
            Assert.Contains("uiTip \"No players found.\"", screen);
            // With no match, no player slots are built.
            Assert.DoesNotContain("Slot 0", screen);
        }

        [Fact]
        public void ADeletedFriendLeavesTheList()
        {
            Open("OnCommunity");
            Assert.Contains("uiLabel \"Remove this friend?\"", Play("sendmessage OpenDeleteDialog OnClick", "wait 10", "screen"));
            // The delete dialog's first button confirms, removing Aki, who is 2001.
            string screen = Play("sendmessage " + Friend + "UIDeleteDialog/uiFriendButtons0 OnClick", "wait 30", "screen");
            Assert.DoesNotContain(2001, S.Friends);
            Assert.Contains("uiFriendCount \"Friends: 2/10\"", screen);   // the friend left and the inviter
            Assert.DoesNotContain("Aki", screen);
        }

        [Fact]
        public void AChatLineGoesToItsChannel()
        {
            Open(null);
            Play("sendmessage UIChatIOS Show", "wait 20",
                "sendmessage InputLabel OnInput hello", "sendmessage UIChatIOS ChatEnter", "wait 100",
                "sendmessage ChannelList GuildSelected", "sendmessage InputLabel OnInput team", "sendmessage UIChatIOS ChatEnter", "wait 30");
            // The first line goes out on chat type 1. Selecting the guild channel sends the second
            // as type 2, which the team channel shows.
            Assert.Equal(new[] { "1 hello", "2 team" }, S.Chat.Select(c => c.Type + " " + c.Word));

            string screen = Play("sendmessage UIChatIOS TeamChannel", "wait 5", "screen");
            // The player's own lines are labeled with the account name "test".
            Assert.Contains("TeamChatBoxObj\n          textLabel \"[FFFFFF][Team][FFFFFF]test[FFFFFF]: team\"", screen);
        }

        [Fact]
        public void AWhisperGoesToTheNamedPlayerOnlyAndNeedsAName()
        {
            Open(null);
            Play("sendmessage UIChatIOS Show", "wait 20", "sendmessage ChannelList WhisperSelected",
                "sendmessage InputLabel OnInput psst", "sendmessage UIChatIOS ChatEnter", "wait 100");
            Assert.Empty(S.Chat);   // the name still shows its hint
            Play("sendmessage NameInput OnInput Aki", "sendmessage UIChatIOS ChatEnter", "wait 100");
            ChatLine sent = Assert.Single(S.Chat);
            // A whisper is chat type 3, addressed to the name typed.
            Assert.Equal((3, "Aki", "psst"), (sent.Type, sent.To, sent.Word));

            // Server-side lines: a world line, a whisper to this player, one to someone else, and
            // one to nobody.
            S.Chat.Add(new ChatLine { Sid = 2, Type = 1, From = "Aki", To = "", Word = "hi" });
            S.Chat.Add(new ChatLine { Sid = 3, Type = 3, From = "Aki", To = "test", Word = "back" });
            S.Chat.Add(new ChatLine { Sid = 4, Type = 3, From = "Aki", To = "Bolt", Word = "secret" });
            S.Chat.Add(new ChatLine { Sid = 5, Type = 3, From = "Aki", To = "", Word = "nobody" });
            // The wait lets the client fetch the new lines. It shows its own whisper, the world
            // line and the whisper addressed to "test", and nothing else.
            string screen = Play("wait 320", "screen");
            Assert.Contains("[Whisper][FFFFFF]To [FFFFFF]Aki[FFFFFF]: psst\\n[FFFFFF][World][FFFFFF]Aki[FFFFFF]: hi\\n[FFFFFF][Whisper][FFFFFF]Aki[FFFFFF] whispers: back\"", screen);
            Assert.DoesNotContain("secret", screen);
            Assert.DoesNotContain("nobody", screen);
        }

        [Fact]
        public void TheChatRoomShowsWhatThePlayerSends()
        {
            Open(null);
            // A line sent in the chat room shows at once under the player's name.
            Assert.Contains("HostPanel\n          textLabel \"test: hi\"", Play("sendmessage HostPanel OnChatSend hi", "wait 5", "screen"));
        }
    }
}
