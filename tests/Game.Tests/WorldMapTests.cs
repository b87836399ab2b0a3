/*
 * Exercises the world map: world buttons, the stage panel, entering a stage through the helper and
 * formation screens, buying stamina, activity worlds and the view after a fight. Map logs in and
 * loads WorldMap, and Go opens world 1's stage panel and presses Go. Tests change S before calling
 * Map so the client sees those changes when the map loads. ClearUpTo marks stage records cleared
 * so that later worlds unlock.
 */
using System;
using Xunit;

namespace Game.Tests
{
    public class WorldMapTests : GameTest
    {
        GameServer.State S { get { return m_Server.State; } }

        string Map() { return Play("switchweb Local", "wait 200", "loadscene WorldMap", "wait 150", "screen"); }
        string Go() { return Play("sendmessage Button1 OnClick", "wait 60", "sendmessage UIStagePanel OnGoButtonClick", "wait 100", "screen"); }

        void ClearUpTo(int last)
        {
            // Writes record 1 for every ID in the range, including IDs no stage uses. For example,
            // ClearUpTo(1010103) writes 1010101, 1010102 and 1010103.
            for (int id = 1010101; id <= last; id++) S.LevelRecords[id] = 1;
        }

        [Fact]
        public void TheWorldMapOpensAWorldIntoItsStagePanel()
        {
            string map = Map();
            // With nothing cleared, world 1 is open but not cleared, and world 2 shows as locked
            // with an empty tip.
            Assert.Contains("Button1\n            Text \"Earth Front\"\n            uiStateTip \"Not cleared\"", map);
            Assert.Contains("Button2\n            Text \"Locked\"\n            uiStateTip\n", map);
            string panel = Play("sendmessage Button1 OnClick", "wait 60", "screen");
            Assert.Contains("NameText \"1-1 First Contact\"", panel);
            Assert.Contains("LandformValue \"Land\"", panel);
            Assert.Contains("ApCostValue \"3\"", panel);
            Assert.Contains("Exp \"30 (first clear)\"", panel);
            Assert.Contains("RewardIcons1 [texture P2003_H]", panel);
            Assert.Contains("NowApValue \"20/20\"", panel);
            Assert.Contains("Stage 1010101", panel);
            // Only the first stage is listed before any clear.
            Assert.DoesNotContain("Stage 1010102", panel);
        }

        [Fact]
        public void AClearedWorldUnlocksTheNextAndShowsItsPathNormalRewardsHardModeAndActivity()
        {
            // All three world-1 stages are cleared and the player is level 3, so world 2 opens
            // with its activity tip.
            ClearUpTo(1010103);
            S.Player.Level = 3;
            string map = Map();
            Assert.Contains("Text \"Earth Front\"\n            uiStateTip \"Cleared\"", map);
            Assert.Contains("Text \"Ocean Rim\"\n            uiStateTip \"Not cleared\"\n            uiActivityTip \"Stamina cost down\"", map);
            // The first click shows world 2's description; clicking it again opens its stage
            // panel.
            Assert.Contains("DescriptionText \"The enemy fleet gathers offshore.", Play("sendmessage Button2 OnClick", "wait 10", "screen"));
            string next = Play("sendmessage Button2 OnClick", "wait 60", "screen");
            Assert.Contains("NameText \"2-1 Harbor Raid\"", next);
            Assert.Contains("ApCostValue \"2\"", next);
            // Back in world 1, the cleared stage gives 15 exp instead of the first-clear 30, three
            // stages give two path lines, and stamina reads 20/24 with a regeneration timer.
            string panel = Play("sendmessage UIStagePanel OnPreviousWorld", "wait 60", "screen");
            Assert.Contains("stateText \"Cleared\"", panel);
            Assert.Contains("Exp \"15\"", panel);
            Assert.Contains("Stage 1010103", panel);
            Assert.Equal(2, panel.Split("Line(Clone)").Length - 1);
            Assert.Contains("NowApValue \"20/24\"\n        StaminaTimeText \"Next stamina in\"", panel);
            Assert.Contains("NextWorldButton", panel);
            // Hard mode switches the panel to the hard stage, costing 6 stamina against 3.
            string hard = Play("sendmessage UIStagePanel OnHardMode", "wait 60", "screen");
            Assert.Contains("NameText \"1-1 Hard: Iron Rain\"", hard);
            Assert.Contains("ApCostValue \"6\"", hard);
        }

        [Fact]
        public void GoingIntoAStageHiresAHelperAndStartsTheFightFromTheSavedFormation()
        {
            Map();
            Go();
            // Skipping leads to the helper list, which offers both helpers as strangers.
            string helpers = Play("sendmessage m_SkipButton OnClick", "wait 100", "screen");
            Assert.Contains("uiPlayerName \"Aki\"", helpers);
            Assert.Contains("uiPlayerName \"Eve\"", helpers);
            Assert.Contains("uiRelation \"Stranger\"", helpers);
            string formation = Play("sendmessage Hire OnClick", "wait 100", "screen");
            // Hiring puts the first helper, ID 2001, into the formation; its robot R1003_B appears
            // with its friend skill.
            Assert.Equal(2001, S.HelperID);
            Assert.Contains("m_ImageButton [sprite M16_p11_g_Normal]\n          m_MainElementIcon [texture card_p3]\n          CardItem [sprite R1003_B]", formation);
            Assert.Contains("m_FriendSkillNameTextField \"[00ff18]Raises initiative by 5%.[ffffff]\"", formation);
            // Dragging slot 1 onto slot 3 moves the level-1 card. Starting the fight saves the
            // leader at position 3 and the helper at 0.
            string swapped = Play("drag m_FormationCards1 m_FormationCards3", "wait 10", "screen");
            Assert.Contains("m_FormationCards3\n          m_LvTextField \"LV.1\"", swapped);
            Assert.Contains("m_ImageButton [sprite M16_p10_y_Normal]", swapped);
            Assert.Contains("== scene scene_01", Play("sendmessage m_StartButton OnClick", "wait 100", "screen"));
            Assert.Equal(3, S.Team[0].Position);
            Assert.Equal(0, S.HelperPosition);
        }

        // A stage's reward item shows its details, at full size also when opened again.
        [Fact]
        public void AStagesRewardItemShowsItsDetailsEachTimeItIsClicked()
        {
            Map();
            Play("sendmessage Button1 OnClick", "wait 60", "sendmessage UIStagePanel OnRewardClick0", "wait 30", "sendmessage uiItemDetail OnCloseButtonClick", "wait 30");
            Assert.Contains("2Name \"Alloy Plate\"", Play("sendmessage UIStagePanel OnRewardClick0", "wait 30", "screen"));
            // After closing and reopening the detail, its dialog is checked at scale 1 to within 2
            // decimal places.
            Assert.Equal(1f, UnityEngine.GameObject.Find("UISubItemDialog(Clone)").transform.localScale.x, 2);
        }

        // The globe's arrows turn it to the other group of worlds and back.
        [Fact]
        public void TheRotateButtonsTurnTheGlobeToTheOtherGroupOfWorlds()
        {
            // Groups0 holds Button1 and Groups1 holds Button3; each rotate button shows one group
            // and hides the other.
            Assert.Contains("Groups0\n          Button1", Map());
            string turned = Play("sendmessage RotateButtons0 OnClick", "wait 100", "screen");
            Assert.Contains("Groups1\n          Button3", turned);
            Assert.DoesNotContain("Groups0", turned);
            Assert.Contains("Groups0\n          Button1", Play("sendmessage RotateButtons1 OnClick", "wait 100", "screen"));
        }

        [Fact]
        public void WithNoHelperToHireTheFormationOpensWithoutOne()
        {
            // With no other players there is no helper to hire, so skipping goes straight to a
            // formation of the player's own cards.
            S.Others.Clear();
            Map();
            Go();
            string formation = Play("sendmessage m_SkipButton OnClick", "wait 100", "screen");
            Assert.DoesNotContain("UIHireFriend", formation);
            Assert.DoesNotContain("R1003_B", formation);
            Assert.Contains("CardItem [sprite R1001_B]", formation);
            Assert.Equal(0, S.HelperID);
        }

        [Theory]
        [InlineData(500, 20, "m_DialogContextLabel")]
        [InlineData(0, 0, "2Message \"Not enough gold.\"")]
        public void TooLittleStaminaIsBoughtWithGoldBeforeGoingOn(int gold, int stamina, string shown)
        {
            // Stamina 0 with StaminaTime now makes Go ask for a refill. With 500 gold, OK gives 20
            // stamina and leaves 495. With 0 gold it shows "Not enough gold.", and Math.Max keeps
            // the expected gold at 0.
            S.Player.Stamina = 0;
            S.Player.StaminaTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            S.Player.Gold = gold;
            Map();
            Assert.Contains("2Message \"Refill stamina for 5 gold?\"", Go());
            Assert.Contains(shown, Play("sendmessage UIMessageBox(Clone) OnOK", "wait 100", "screen"));
            Assert.Equal(stamina, S.Player.Stamina);
            Assert.Equal(Math.Max(gold - 5, 0), S.Player.Gold);
        }

        [Fact]
        public void AWorldTheServerHoldsLockedForTodayIsRefused()
        {
            // A server entry dated today for stage 1030101 makes it refuse the stage, and the
            // player's 20 stamina is not charged.
            S.StageEntries[1030101] = (DateTime.Today, 3);
            Map();
            string s = Play("sendmessage UIActivityPanel Show", "wait 60", "sendmessage ActivityEntries0 OnClick", "wait 60",
                "sendmessage UIStagePanel OnGoButtonClick", "wait 100", "screen");
            Assert.Contains("2Message \"This stage is locked.\"", s);
            Assert.Equal(20, S.Player.Stamina);
        }

        [Fact]
        public void TheActivityPanelListsTheOpenActivityWorldAndOpensItsStages()
        {
            Map();
            string panel = Play("sendmessage UIActivityPanel Show", "wait 60", "screen");
            // The remaining time is matched by pattern, since its value depends on the current
            // clock.
            Assert.Matches("NameText \"Training Grounds\"\n          BonusText\n          RemainTimeText \"\\d+ (hours|minutes|seconds) left\"", panel);
            Assert.DoesNotContain("ActivityEntries1", panel);
            // ShowHide is present while the activity list shows and gone once its stage panel
            // opens.
            Assert.Contains("ShowHide", panel);
            string stages = Play("sendmessage ActivityEntries0 OnClick", "wait 60", "screen");
            Assert.DoesNotContain("ShowHide", stages);
            Assert.Contains("NameText \"Training Drill\"", stages);
            Assert.Contains("StageBG [texture stage_training]", stages);
        }

        [Theory]
        [InlineData(1010101, "1-2 River Crossing")]
        [InlineData(1010103, "2-1 Harbor Raid")]
        public void AfterAWinTheNextStageOrTheNextWorldAfterItsEndEventIsShown(int stage, string next)
        {
            ClearUpTo(stage);
            S.Player.Level = 2;
            Play("switchweb Local", "wait 200");
            // The main player's fields are set as if stage `stage` had just been won. After
            // clearing 1010101 the next stage is shown. After 1010103, the world's last stage, the
            // next world is shown and AvgRecords gains key 2 for its end event.
            CMainPlayer player = CDaemon<GameApp>.Instance.GetMainPlayer();
            player.currentWorldID = 101;
            player.currentStageID = player.clearStageID = stage;
            player.m_eFightingResult = EFightingResult.eWin;
            string shown = Play("loadscene WorldMap", "wait 150", "sendmessage m_SkipButton OnClick", "wait 100", "screen");
            Assert.Contains("NameText \"" + next + "\"", shown);
            Assert.Equal(stage == 1010103, S.AvgRecords.ContainsKey(2));
        }
    }
}
