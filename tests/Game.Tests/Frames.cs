using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // The engine stand-in is one process-wide player: each test starts from a fresh one.
    public abstract class PlayerTest : IDisposable
    {
        /// <summary>
        /// Reset on both ends, so a test that throws midway still leaves a fresh player for the
        /// next one.
        /// </summary>
        protected PlayerTest() { Runtime.Reset(); }
        public virtual void Dispose() { Runtime.Reset(); }

        protected static void RunFrames(int count) { for (int i = 0; i < count; i++) Runtime.Step(); }
    }

    // The game as the player runs it, against the game server stand-in on localhost.
    public abstract class GameTest : PlayerTest
    {
        protected readonly GameServer.Server m_Server;
        readonly TextWriter m_Console = Console.Out;
        protected readonly StringWriter m_Log = new StringWriter();

        // withPlayer: false is a new account, with no player yet.
        protected GameTest(bool withPlayer = true)
        {
            // Redirected before the server and player start, so their output lands in m_Log from
            // the first line.
            Console.SetOut(m_Log);
            m_Server = new GameServer.Server(Player.Program.ServerURL, null, withPlayer);
            m_Server.Start();
            Player.Program.Start();
        }
        /// <summary>
        /// The runtime is reset before the server stops and the console is restored last.
        /// </summary>
        public override void Dispose() { base.Dispose(); m_Server.Stop(); Console.SetOut(m_Console); }

        protected static string Type(string line) { return Player.Program.Command(line); }

        // From the start to the main menu, with the windows that open on entering (news, sign-in gift, announcement) closed.
        protected string EnterMainMenu()
        {
            return Play("switchweb Local", "wait 200", "sendmessage UIBulltin(Clone) OnClose", "wait 30", "sendmessage UISignInGift(Clone) OnClose", "wait 30",
                "sendmessage UIAnnouncement(Clone) OnClose", "wait 30");
        }

        // Runs the lines as typed at the player, and fails on an exception the game logged on the way.
        protected string Play(params string[] lines)
        {
            var shown = new System.Text.StringBuilder();
            foreach (string line in lines) shown.Append(Type(line));
            // The whole log so far is checked, so an exception from an earlier Play also fails
            // every later one.
            Assert.DoesNotContain("Exception", m_Log.ToString());
            return shown.ToString();
        }
    }
}
