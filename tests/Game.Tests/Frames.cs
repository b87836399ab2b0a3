using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // The engine stand-in is one process-wide player: each test starts from a fresh one.
    public abstract class PlayerTest : IDisposable
    {
        protected PlayerTest() { Runtime.Reset(); }
        public virtual void Dispose() { Runtime.Reset(); }

        protected static void RunFrames(int count) { for (int i = 0; i < count; i++) Runtime.Step(); }
    }

    // The game as the player runs it, against the game server stand-in on localhost.
    public abstract class GameTest : PlayerTest
    {
        protected readonly GameServer.Server m_Server = new GameServer.Server(Player.Program.ServerURL);

        protected GameTest() { m_Server.Start(); Player.Program.Start(); }
        public override void Dispose() { base.Dispose(); m_Server.Stop(); }

        protected static string Type(string line) { return Player.Program.Command(line); }
    }
}
