using System.Linq;
using GameServer;
using Xunit;

namespace Game.Tests
{
    public class FightTests : GameTest
    {
        /// <summary>
        /// Stage is 1-1, as the result's clear label shows. Aki is the helper id that these fights
        /// hire or check.
        /// </summary>
        const int Stage = 1010101, Aki = 2001;

        State S { get { return m_Server.State; } }

        // As the stage panel's Go and the formation's Start do, with no helper hired: the current stage, then its
        // scene (LevelContent).
        string Enter(int stage = Stage)
        {
            Play("switchweb Local", "wait 200");
            // Set before the scene loads, because the scene is picked from this stage and the
            // server is asked for it.
            CDaemon<GameApp>.Instance.GetMainPlayer().currentStageID = stage;
            CommonData data = CDaemon<CommonData>.Instance;
            return Play("loadscene " + data.StageContent.Entries[data.Stage.Entries[stage].MonsterGroupID].SceneName, "wait 600", "screen");
        }

        string Continue() { return Play("sendmessage m_ContinueButton OnClick", "wait 1800", "screen"); }

        [Fact]
        public void AStageIsFoughtOverThreeWavesToItsResultAndBackToTheWorldMap()
        {
            // 90 plus the stage's 30 exp takes the player from level 1 to 2, which the level-up
            // labels check.
            S.Player.Exp = 90;
            // The rewards are the cards added after this count.
            int cards = S.Cards.Count;
            string formation = Play("switchweb Local", "wait 200", "loadscene WorldMap", "wait 150", "sendmessage Button1 OnClick", "wait 60",
                "sendmessage UIStagePanel OnGoButtonClick", "wait 100", "sendmessage m_SkipButton OnClick", "wait 100",
                "sendmessage Hire OnClick", "wait 100", "sendmessage m_StartButton OnClick", "wait 600", "screen");
            Assert.Contains("CardItem [sprite R1001_B]", formation);
            Assert.Contains("CardItem [sprite R1003_B]", formation);
            Assert.Contains("CardItem [sprite M9001_B]", formation);
            Assert.Contains("Bar [sprite m21_p10", formation);
            // Each Continue ends a wave: after two, the boss wave "3/3" shows, and the third
            // brings the result.
            Continue();
            string boss = Continue();
            Assert.Contains("m_ValueLabel \"3/3\"", boss);
            Assert.Contains("Label \"Round\"", boss);
            string result = Continue();

            Assert.True(S.LevelRecords.ContainsKey(Stage));
            Assert.Equal(2, S.Player.Level);
            Assert.Contains("m_ClearInfoStageLabel \"1-1 First Contact\"", result);
            // The money shown is the fight's coin plus every wave's drops of type 1; the robot
            // count is the drops of type 4.
            int money = S.Fight.Coin + S.Fight.Waves.SelectMany(w => w.Values).Where(u => u.DropType == 1).Sum(u => u.DropValue);
            Assert.Contains("m_ClearInfoMoneyLabel \"" + money + "\"", result);
            Assert.Contains("m_RobotAmountLabel \"" + S.Fight.Waves.SelectMany(w => w.Values).Count(u => u.DropType == 4) + "\"", result);
            Assert.Contains("m_ClearInfoExpLabel \"30\"", result);
            Assert.Contains("m_LevelUpLevelUpgradeOldValueLabel \"1\"", result);
            Assert.Contains("m_LevelUpLevelUpgradeNewValueLabel \"2\"", result);
            Assert.Contains("m_LevelUpMaxHpUpgradeNewValueLabel \"22\"", result);

            string rewards = Play("sendmessage UIBattleResult(Clone) OnLevelUpContinueButtonClick", "wait 30", "screen");
            // the boss's card, the first clear's reward card and the partner reward; the drop and the partner are tiles
            Assert.Equal(new[] { 1003, 2003, 2002 }, S.Cards.Skip(cards).Select(c => c.InfoID));
            Assert.Contains("m_IconItem [sprite P2002_H]", rewards);
            Assert.Contains("m_IconItem [sprite R1003_H]", rewards);
            Assert.Contains("m_RewardPageInfoLabel \"1 / 1\"", rewards);

            string friend = Play("sendmessage UIBattleResult(Clone) OnRewardEndButtonClick", "wait 100", "screen");
            Assert.Contains("m_FriendNameLabel \"Aki\"", friend);
            Assert.Contains("m_GotFriendValueLabel \"20\"", friend);
            string map = Play("sendmessage UISubFriendResult(Clone) OnConformButtonClick", "wait 300", "screen");
            Assert.Contains("== scene WorldMap", map);
            Assert.Contains("NameText \"1-2 River Crossing\"", map);
            // The client's silver must match the server's once the fight is over.
            Assert.Equal(S.Player.Silver, CDaemon<GameApp>.Instance.GetMainPlayer().Silver);
        }

        // A helper hired again the same day pays nothing, and the fight's helper says so.
        [Fact]
        public void AHelperHiredAgainTheSameDayGivesNoFriendPoints()
        {
            S.FindOther(Aki).LastHired = State.Now;   // hired earlier today
            int points = S.Player.FriendPoint;
            Play("switchweb Local", "wait 200", "loadscene WorldMap", "wait 150", "sendmessage Button1 OnClick", "wait 60",
                "sendmessage UIStagePanel OnGoButtonClick", "wait 100", "sendmessage m_SkipButton OnClick", "wait 100",
                "sendmessage Hire OnClick", "wait 100", "sendmessage m_StartButton OnClick", "wait 600");
            Assert.Equal(points, S.Player.FriendPoint);
            // The helper shown in the fight carries no friend value either, not only the server.
            Assert.Equal(0, CDaemon<GameApp>.Instance.GetMainPlayer().m_Assistant.m_iFriendValue);
        }

        // From the world map into the hard stage 1-1 (open from the start) with Cora, the third helper, hired, through its
        // first wave: the stage's boss fells the player's pair and Cora wins the wave.
        public static readonly string[] HardStageFirstWave = { "loadscene WorldMap", "wait 150", "sendmessage Button1 OnClick", "wait 60",
            "sendmessage UIStagePanel OnHardMode", "wait 60", "sendmessage UIStagePanel OnGoButtonClick", "wait 100", "sendmessage \"Slot 2/Hire\" OnClick", "wait 100",
            "sendmessage m_StartButton OnClick", "wait 600", "sendmessage m_ContinueButton OnClick", "wait 1800", "screen" };

        // The fallen card is relived for its repair cost; the second wave's three bosses beat the team, which is relived
        // for gold and beaten again; then the stage is given up.
        [Fact]
        public void AHardStageIsLostByPlayWithACardAndTheTeamRelivedThenGivenUp()
        {
            // The same steps as HardStageFirstWave, after the local server is picked.
            string formation = Play(new[] { "switchweb Local", "wait 200" }.Concat(HardStageFirstWave).ToArray());
            Assert.Equal(2003, S.HelperID);
            // "Defeated" sits three lines under the first formation slot, so it is that card that
            // fell.
            Assert.Matches(@"m_FormationCards1\n( .*\n){3} +m_StateTextField ""Defeated""", formation);
            Assert.Contains("2Message \"Use 200 gold?\"", Play("sendmessage m_FormationCards1 OnClick", "wait 30", "screen"));
            Assert.DoesNotContain("Defeated", Play("sendmessage UIMessageBox(Clone) OnOKTweenEnd", "wait 30", "screen"));
            // Each relive is charged on the server: 200 here, and 10 for the team below.
            Assert.Equal(300, S.Player.Gold);

            Assert.Contains("2Message \"Continue the battle for 10 gold?\"", Continue());
            Assert.Contains("m_ContinueButtonTextField \"Continue\"", Play("sendmessage UIMessageBox(Clone) OnOKTweenEnd", "wait 100", "screen"));
            Assert.Equal(290, S.Player.Gold);
            Assert.True(S.Fight.Team.Values.All(u => u.HP == u.MaxHP));

            Assert.Contains("2Message \"Continue the battle for 10 gold?\"", Continue());
            // Cancelling the continue box ends the fight for good: no fight state is left and no
            // record is written.
            Assert.Contains("== scene WorldMap", Play("sendmessage UIMessageBox(Clone) OnCancelTweenEnd", "wait 300", "screen"));
            Assert.Null(S.Fight);
            Assert.False(S.LevelRecords.ContainsKey(1010201));
        }

        // A stage whose landform is the sky is fought in the air.
        [Fact]
        public void ASkyStageIsFoughtFlying()
        {
            // The earlier stages are cleared and the level raised so that 1020102 can be entered
            // straight away.
            foreach (int cleared in new[] { 1010101, 1010102, 1010103, 1020101 }) S.LevelRecords[cleared] = 1;
            S.Player.Level = 2;
            // Enter skips the formation, so the helper is set on the server.
            S.HelperID = Aki;
            Enter(1020102);
            Assert.Equal(EFightingType.eFly, UnityEngine.Object.FindObjectOfType<MainController>().m_eFightingType);
            Assert.Contains("m_ValueLabel \"2/3\"", Continue());
            Assert.All(S.Fight.Waves, wave => Assert.NotEmpty(wave));
        }

        [Fact]
        public void TheSpeedButtonStepsThroughTheSpeedsThePlayersLevelAllows()
        {
            Enter();
            // The first press goes to X2 and sets the engine's time scale; the second wraps back
            // to X1, so this level allows only two speeds.
            Assert.Contains("m_SpeedLabel \"X2\"", Play("sendmessage UI_Root(2D) OnSpeedButtonClick", "screen"));
            Assert.Equal(2, UnityEngine.Time.timeScale);
            Assert.Contains("m_SpeedLabel \"X1\"", Play("sendmessage UI_Root(2D) OnSpeedButtonClick", "screen"));
        }

        // Without a stage the server gives nothing: the fight shows its reply in a message box.
        [Fact]
        public void AFightWithoutAStageShowsTheServersEmptyReply()
        {
            Play("switchweb Local", "wait 200");
            // No stage is set before loading this scene, so the fight gets an empty reply.
            Assert.Contains("2Message \"Error:{}\"", Play("loadscene scene_01", "wait 100", "screen"));
        }
    }
}
