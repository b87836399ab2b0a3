/*
 * These tests draw from each gacha through its window and check the shown cards, prices and
 * refusals. The client's screens are checked against the server's cards and currencies. Each
 * "screen" output begins with "== scene", so splitting the joined output on that marker yields one
 * part per screen, with index 0 before the first. Refusals are checked both where the client stops
 * a draw itself and where the server rejects it.
 */
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class GachaTests : GameTest
    {
        // From the main menu to a gacha's window; then a draw, the box tapped open, the screens mid-way and once the details show.
        string Draw(string gacha, string draw, params string[] after)
        {
            // The first screen, after a short wait, shows the box opening. The second, after the
            // long wait, shows the drawn card's details. Lines in after run on from there.
            return Play(new[] { "switchweb Local", "wait 200", "sendmessage UI_Root(2D) OnGacha", "wait 150", "sendmessage UI_Root(2D) " + gacha, "wait 30",
                "sendmessage UI_Root(2D) " + draw, "wait 150", "tap GachaScene(Clone)/box", "wait 40", "screen", "wait 450", "screen" }.Concat(after).ToArray());
        }
        /// <summary>
        /// Looks up a character's display name by card InfoID in the client's common data, so tests
        /// can match names against the server's cards.
        /// </summary>
        static string Name(int id) { return CDaemon<CommonData>.Instance.m_pCharacterDataNameTable.m_mapEntry[id].m_sCharacterName; }

        [Fact]
        public void GoldDrawsShowEachCardIn3DThenItsOwnDetailsAndChargeGold()
        {
            GameServer.State s = m_Server.State;
            int cards = s.Cards.Count, gold = s.Player.Gold;
            // The split gives these parts: [1] the first draw mid-way, [2] its details, [3] the
            // window after the attribute panel closes, and [4] the second draw's details.
            string[] screens = Draw("_OnGoldButtonClicked", "_OnDrawButtonClicked", "sendmessage UI_Root(2D)/uiCharacterAttr OnClose", "wait 30", "screen",
                "sendmessage UI_Root(2D) _OnDrawButtonClicked", "wait 150", "tap GachaScene(Clone)/box", "wait 490", "screen").Split("== scene");

            Assert.Equal(cards + 2, s.Cards.Count);
            // Two single gold draws at 30 gold each cost 60.
            Assert.Equal(gold - 60, s.Player.Gold);
            for (int draw = 0; draw < 2; draw++)
            {
                int id = s.Cards[cards + draw].InfoID;
                // For draw 0 this is part 2 and for draw 1 part 4, each the details screen of that
                // draw.
                string details = screens[2 + 2 * draw];
                Assert.Contains("m_CharacterName \"" + Name(id) + "\"", details);
                Assert.Contains("m_Model [texture " + CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[id].CardPic + "]", details);
                Assert.DoesNotContain("m_DamagePanel", details);
            }
            // Mid-way through the first draw, the 3D model named after the drawn card's InfoID is
            // on screen.
            Assert.Contains("Character" + s.Cards[cards].InfoID, screens[1]);
            // After one draw the toolbar shows the gold less 30.
            Assert.Contains("MoneyGoldText \"" + (gold - 30) + "\"", screens[3]);
        }

        [Fact]
        public void TenFriendPointDrawsDealBigCardsAndPageTheirDetails()
        {
            GameServer.State s = m_Server.State;
            int cards = s.Cards.Count, points = s.Player.FriendPoint;
            // A ten-card draw deals the cards as big cards, then _ViewNextCharacter steps the
            // details to the second card.
            string shown = Draw("_OnFriendButtonClicked", "_OnDrawButtonClicked11", "sendmessage UI_Root(2D) _ViewNextCharacter", "wait 5", "screen");

            Assert.Equal(cards + 10, s.Cards.Count);
            // Ten friend point draws cost 1800 points, 180 each.
            Assert.Equal(points - 1800, s.Player.FriendPoint);
            string[] screens = shown.Split("== scene");
            // Part 1 is the dealt cards, whose first quality sprite begins with card_0. Parts 2
            // and 3 show the details of the first and second new cards.
            Assert.Contains("cardPrefab(Clone)\n    0Quality [sprite card_0", screens[1]);
            Assert.Contains("1Name \"" + Name(s.Cards[cards].InfoID) + "\"", screens[1]);
            Assert.Contains("m_CharacterName \"" + Name(s.Cards[cards].InfoID) + "\"", screens[2]);
            Assert.Contains("m_CharacterName \"" + Name(s.Cards[cards + 1].InfoID) + "\"", screens[3]);
        }

        [Fact]
        public void TheEventGachaIsOfferedWhileAGachaActivityIsOpenAndSpendsEventPoints()
        {
            GameServer.State s = m_Server.State;
            int points = s.Player.ActivityPoint;
            string shown = Draw("_OnActivityButtonClicked", "_OnDrawButtonClicked");
            Assert.Equal(points - 100, s.Player.ActivityPoint);
            // The box index is the card's m_iBox less one. For example, m_iBox 4 gives 3 and the
            // gold box, while m_iBox 3 gives 2 and the silver box.
            int id = s.Cards.Last().InfoID, box = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[id].m_iBox - 1;
            Assert.Contains("m_CharacterName \"" + Name(id) + "\"", shown);
            Assert.Contains(box > 2 ? "box\n    gacha_goldbox(Clone)" : "box\n    gacha_silverbox(Clone)", shown);    // the event's cards shine by rank

            // Dropping the server's Activity rows whose second column is "8" closes the gacha
            // activity. Reloading the scene then offers the friend button in place of the activity
            // button.
            m_Server.Tables.Rows("Activity").RemoveAll(row => row[1] == "8");
            shown = Play("loadscene Gacha", "wait 150", "screen");
            Assert.Contains("FriendButton", shown);
            Assert.DoesNotContain("ActivityButton", shown);
        }

        [Fact]
        public void DrawingWithTooLittleGoldAsksToTopUpAndSendsNothing()
        {
            GameServer.State s = m_Server.State;
            // One below the single gold draw's price of 30, so the client refuses before asking
            // the server.
            s.Player.Gold = 29;
            int cards = s.Cards.Count;
            string shown = Play("switchweb Local", "wait 200", "loadscene Gacha", "wait 150", "sendmessage UI_Root(2D) _OnGoldButtonClicked", "wait 30",
                "sendmessage UI_Root(2D) _OnDrawButtonClicked", "wait 10", "screen");
            // The client's own refusal offers "Top up" with a Cancel button.
            Assert.Contains("2Message \"Not enough gold.\\n\"\n    3OK\n      Text \"Top up\"\n    4Cancel", shown);
            Assert.Equal(29, s.Player.Gold);
            Assert.Equal(cards, s.Cards.Count);
            // The client would log a gacha request in the captured console output, and none
            // appears.
            Assert.DoesNotContain("card/getGacha", m_Log.ToString());
        }

        [Fact]
        public void TheServerRefusesAFullAlbumOrMoneySpentElsewhere()
        {
            GameServer.State s = m_Server.State;
            // Each attempt ends by pressing OK, so the message box is gone before the next draw.
            string[] draw = { "sendmessage UI_Root(2D) _OnDrawButtonClicked", "wait 10", "screen", "sendmessage UI_Root(2D)/UIMessageBox(Clone) OnOK", "wait 10" };
            Play("switchweb Local", "wait 200", "loadscene Gacha", "wait 150", "sendmessage UI_Root(2D) _OnGoldButtonClicked", "wait 30");
            int gold = s.Player.Gold;
            while (s.Cards.Count < 40) s.AddCard(1001, 1);     // level 1's card capacity (PlayerLevelData)
            // The server refuses a draw that would overfill the album, and no gold is taken.
            Assert.Contains("2Message \"Your card storage is full.\"", Play(draw));
            Assert.Equal(gold, s.Player.Gold);

            s.Cards.RemoveAt(0);
            // The client still holds the gold it loaded, so it sends the draw. The server's
            // refusal shows a plain OK box, unlike the client's own "Top up" box.
            s.Player.Gold = 0;
            Assert.Contains("2Message \"Not enough gold.\"\n    3OK\n      Text \"OK\"\n", Play(draw));
            // Removing one card left 39, and the refused draw added none.
            Assert.Equal(39, s.Cards.Count);
        }

        [Fact]
        public void TheGachaLeavesForTheMainMenuOrTheGarage()
        {
            Assert.Contains("== scene MainMenu", Play("switchweb Local", "wait 200", "loadscene Gacha", "wait 150", "sendmessage UI_Root(2D) _OnReturnButtonClicked", "wait 60", "screen"));
            // Top up leaves the gacha for the robot_room scene.
            Assert.Contains("== scene robot_room", Play("loadscene Gacha", "wait 150", "sendmessage UI_Root(2D) _OnTopUpClicked", "wait 60", "screen"));
        }
    }
}
