/*
 * Drives the mission window from the main menu and checks its screen dumps against the server's
 * mission records, the player's silver and items. Screen output is split on "== scene", so index 1
 * is the first dump of a run, index 2 the second, and so on. The mission store is a process-wide
 * singleton, and the constructor resets it by reflection before each test so that missions synced
 * earlier do not leak in. Helpers chain command arrays: Missions enters the menu and opens the
 * window, and AcceptRecruiter selects and accepts the first Growth mission, with a dump taken
 * between the two.
 */
using System.Linq;
using Game.MissionDefines;
using Xunit;

namespace Game.Tests
{
    public class MissionTests : GameTest
    {
        // The mission store is the game's one per process: each test starts it afresh, as a new run would.
        public MissionTests()
        {
            // Builds a throwaway instance through the non-public constructor and copies each of
            // its non-public instance fields onto the live singleton. Private fields declared in a
            // base type are not returned by this GetFields call and so are not reset.
            object store = CMissionDataStorage.Instance, blank = System.Activator.CreateInstance(typeof(CMissionDataStorage), true);
            // Keeps the throwaway's finalizer, if the type has one, from ever running for it.
            System.GC.SuppressFinalize(blank);
            foreach (var f in typeof(CMissionDataStorage).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)) f.SetValue(store, f.GetValue(blank));
        }

        /// <summary>
        /// Action is a full path plus the OnClick message, used after "sendmessage"; the same
        /// button accepts a mission or claims its reward.
        /// </summary>
        const string Window = "UI_Root(2D)/0AnchorCenter/1UIDialog/MissionMainUI(Clone)", Action = Window + "/m_MissionContext/m_ActionButton OnClick";
        /// <summary>
        /// Growth is the category at index 2 of the category menu.
        /// </summary>
        const string Growth = Window + "/m_MissionCategory/m_CategoryGroupControl/m_DynamicMenu/2";
        const string NextLine = "sendmessage " + Window + "/AVGDialoggerMainUI(Clone)/m_NextButton OnClick";
        const string FirstOfGrowth = Growth + "/m_ContentWindow/m_DynamicMenuWindow/m_DynamicMenu/m_ItemPrefab(Clone) OnClick";

        // From the main menu into the mission window, then the lines given.
        string Missions(params string[] lines)
        {
            EnterMainMenu();
            // The mission button and a 100 wait come first, then the caller's lines, all played as
            // one run whose output is returned.
            return Play(new[] { "sendmessage UI_Root(2D) OnMission", "wait 100" }.Concat(lines).ToArray());
        }
        // Accepts the first mission of the Growth category (the gacha mission, taken by hand).
        static readonly string[] AcceptRecruiter = { "sendmessage " + Growth + "/m_TitleButton OnClick", "wait 5", "sendmessage " + FirstOfGrowth, "wait 5", "screen", "sendmessage " + Action, "wait 60" };

        [Fact]
        public void TheWindowListsTheSyncedMissionsByCategoryWithTheAutomaticOnesTaken()
        {
            string shown = Missions("screen");

            // Only missions 1 and 3 have records after entering, and each starts at progress 0.
            Assert.Equal(new[] { 1, 3 }, m_Server.State.Missions.Keys.OrderBy(id => id));
            Assert.All(m_Server.State.Missions.Values, m => Assert.Equal(0, m.Progress));
            Assert.Contains("m_TitleLabel \"Story\"\n                    m_IconWidget [sprite M06_p07]", shown);
            Assert.Contains("m_TitleLabel \"Growth\"", shown);
            // The same state sprite name is expected for a taken mission here and after accepting
            // in later tests.
            Assert.Contains("m_MissionName \"First Sortie\"\n                            m_MissionState [sprite M06_p10]", shown);
            Assert.Contains("m_MissionGoalContextLabel \"Clear 1 stage(0/1)\"", shown);
            Assert.Contains("m_EntryLabel \"EXP x50\"", shown);
            Assert.Contains("m_EntryLabel \"Stamina Drink x1\"", shown);
        }

        [Fact]
        public void AcceptingAMissionStartsItsProgressAndPlaysItsAcceptDialog()
        {
            // screens[1] is AcceptRecruiter's dump before Accept, and screens[2] is the one after
            // it.
            string[] screens = Missions(AcceptRecruiter.Concat(new[] { "screen" }).ToArray()).Split("== scene");

            Assert.Contains("m_MissionName \"Recruiter\"\n                            m_MissionState [sprite M06_p08]", screens[1]);
            Assert.Contains("m_ActionButtonLabel \"Accept\"", screens[1]);
            // Accepting creates mission 4's record at progress 0.
            Assert.Equal(0, m_Server.State.Missions[4].Progress);
            Assert.Contains("m_MissionGoalContextLabel \"Draw from the gacha once(0/1)\"", screens[2]);
            Assert.Contains("m_DialogContextLabel \"We need more pilots. Try your luck at the gacha.\"", screens[2]);
        }

        // The entries of a category share one name: the player names the n-th.
        [Fact]
        public void TheSecondAndThirdEntriesOfACategoryAreSelectedAndAccepted()
        {
            // This entry path is relative, without the window prefix; the number after "#" picks
            // the entry.
            const string Entry = "sendmessage m_DynamicMenuWindow/m_DynamicMenu/m_ItemPrefab(Clone)#";
            string[] screens = Missions("sendmessage " + Growth + "/m_TitleButton OnClick", "wait 5", Entry + "2 OnClick", "wait 5", "screen", "sendmessage " + Action, "wait 60",
                Entry + "3 OnClick", "wait 5", "screen", "sendmessage " + Action, "wait 60", "screen").Split("== scene");

            // screens[1] shows the second entry before accepting, screens[2] the third entry after
            // the second was accepted, and screens[3] both after the third was accepted.
            Assert.Contains("m_MissionGoalContextLabel \"Reach player level 5\"", screens[1]);
            Assert.Contains("m_ActionButtonLabel \"Accept\"", screens[1]);
            Assert.Contains("m_MissionGoalContextLabel \"Merge or evolve a card once\"", screens[2]);
            Assert.Contains("m_MissionName \"Rising Captain\"\n                            m_MissionState [sprite M06_p10]", screens[2]);
            Assert.Contains("m_MissionName \"Tune-Up\"\n                            m_MissionState [sprite M06_p10]", screens[3]);
            // The level mission counts 1 as soon as it is accepted, while the merge mission stays
            // at 0.
            Assert.Equal((1, 0), (m_Server.State.Missions[5].Progress, m_Server.State.Missions[6].Progress));
        }

        [Fact]
        public void AGachaDrawCompletesTheMissionWhoseRewardShowsInThePresentWindow()
        {
            GameServer.State s = m_Server.State;
            Missions(AcceptRecruiter);
            // Counts records of item 10002 rather than summing amounts, so the later check expects
            // two more records.
            int silver = s.Player.Silver, cores = s.Items.Count(i => i.ItemID == 10002);
            // Draws once at the gacha, returns to the menu and reopens missions. screens[1] is
            // before claiming, screens[2] the claim dialog, and screens[3] after its next line.
            string[] screens = Play("sendmessage UI_Root(2D) OnGacha", "wait 150", "sendmessage UI_Root(2D) _OnGoldButtonClicked", "wait 30", "sendmessage UI_Root(2D) _OnDrawButtonClicked", "wait 150",
                "loadscene MainMenu", "wait 200", "sendmessage UI_Root(2D) OnMission", "wait 100", "screen", "sendmessage " + Action, "wait 100", "screen", NextLine, "wait 100", "screen").Split("== scene");

            Assert.Contains("m_MissionGoalContextLabel \"Draw from the gacha once(1/1)\"", screens[1]);
            Assert.Contains("m_ActionButtonLabel \"Claim reward\"", screens[1]);
            // A finish time of 1 marks the mission as claimed on the server.
            Assert.Equal(1, s.Missions[4].FinishTime);
            Assert.Equal(silver + 300, s.Player.Silver);
            Assert.Equal(cores + 2, s.Items.Count(i => i.ItemID == 10002));
            Assert.Contains("UIPresent(Clone)\n                0\n                  UISprite0\n                  UISprite1\n                  1ItemTexture [sprite k2_a0008]\n                  4Amount \"300\"", screens[3]);
            Assert.Contains("1ItemTexture [sprite item_10002]\n                  4Amount \"2\"", screens[3]);
            Assert.Contains("m_DialogContextLabel \"A new recruit has joined the team!\"", screens[2]);
            // A claimed mission drops out of the list, and the HUD silver matches the server's new
            // total.
            Assert.DoesNotContain("\"Recruiter\"", screens[3]);
            Assert.Contains("1Text \"" + s.Player.Silver + "\"", screens[3]);
        }

        [Fact]
        public void AFinishedMissionOpensTheOneThatRequiresIt()
        {
            // Mission 1 is stored as already done, so its reward can be claimed right after
            // entering.
            m_Server.State.Missions[1] = new GameServer.MissionRecord { MissionID = 1, Progress = 1 };
            string[] screens = Missions("screen", "sendmessage " + Action, "wait 100", "screen", NextLine, "wait 100", "screen").Split("== scene");

            // The follow-up mission is not listed until mission 1 is claimed; afterwards it is
            // listed and its record starts at 0.
            Assert.DoesNotContain("Push Forward", screens[1]);
            Assert.Contains("m_MissionGoalContextLabel \"Clear 1 stage(1/1)\"", screens[1]);
            Assert.Contains("m_DialogContextLabel \"Your first sortie was a success. Here is your reward.\"", screens[2]);
            Assert.Contains("m_MissionName \"Push Forward\"", screens[3]);
            Assert.Equal(0, m_Server.State.Missions[2].Progress);
        }

        [Fact]
        public void AnOpenCategorysTitleFoldsItAndClearsItsNewMark()
        {
            // Clicking the open Story title hides its entries and clears its icon sprite, while
            // the Daily category keeps its mark.
            string shown = Missions("sendmessage " + Window + "/m_MissionCategory/m_CategoryGroupControl/m_DynamicMenu/0/m_TitleButton OnClick", "wait 5", "screen");
            Assert.Contains("m_TitleLabel \"Story\"\n                    m_IconWidget\n", shown);
            Assert.DoesNotContain("First Sortie", shown);
            Assert.Contains("m_TitleLabel \"Daily\"\n                    m_IconWidget [sprite M06_p07]", shown);
        }

        [Fact]
        public void AMissionInProgressOffersNoClaimAndFinishesNothing()
        {
            string shown = Missions("screen");
            int silver = m_Server.State.Player.Silver;
            // Pressing the action path anyway must change nothing: there is no finish time and no
            // silver.
            Play("sendmessage " + Action, "wait 30");

            Assert.Contains("m_MissionGoalContextLabel \"Clear 1 stage(0/1)\"", shown);
            // The dump has no action button line at all for a mission still in progress.
            Assert.DoesNotContain("m_ActionButton\n", shown);
            Assert.Equal(0, m_Server.State.Missions[1].FinishTime);
            Assert.Equal(silver, m_Server.State.Player.Silver);
        }

        [Fact]
        public void TheExitButtonClosesTheWindowForTheNextOne()
        {
            string[] screens = Missions("sendmessage " + Window + "/m_ExitButton OnClick", "wait 30", "screen", "sendmessage UI_Root(2D) OnMission", "wait 100", "screen").Split("== scene");
            // Only the part of the dump before the IMGUI section is searched for the closed
            // window.
            Assert.DoesNotContain("MissionMainUI", screens[1].Split("== IMGUI")[0]);
            // Reopening from the menu shows the window again after its exit.
            Assert.Contains("MissionMainUI(Clone)\n            m_MissionContext", screens[2]);
        }

        [Fact]
        public void TheStagePanelsMissionButtonOpensTheWindowInItsPlaceUntilItsExit()
        {
            // Reaches the mission window from a stage panel on the world map. There it opens under
            // the camera anchor rather than the dialog layer, and the panel is hidden until the
            // window's exit.
            string[] screens = Play("switchweb Local", "wait 200", "loadscene WorldMap", "wait 150", "sendmessage Button1 OnClick", "wait 60", "sendmessage UIStagePanel OnMissionButtonClick", "wait 100",
                "screen", "sendmessage UI_Root(2D)/Camera/Anchor/MissionMainUI(Clone)/m_ExitButton OnClick", "wait 40", "screen").Split("== scene");
            Assert.DoesNotContain("UIStagePanel", screens[1]);
            Assert.Contains("m_MissionGoalContextLabel \"Clear 1 stage(0/1)\"", screens[1]);
            Assert.DoesNotContain("MissionMainUI", screens[2]);
            Assert.Contains("UIStagePanel", screens[2]);
        }
    }
}
