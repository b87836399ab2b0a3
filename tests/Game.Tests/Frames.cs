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
        public void Dispose() { Runtime.Reset(); }

        protected static void RunFrames(int count) { for (int i = 0; i < count; i++) Runtime.Step(); }
    }
}
