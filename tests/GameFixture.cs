using System;
using System.Collections.Concurrent;
using System.Threading;
using Xunit;
using AAITD;

namespace AAITD.Tests
{
    /// <summary>
    /// Starts the real Game1 once, on a thread of its own that keeps every game call: MonoGame
    /// does its GL work on the thread that created the game.
    /// </summary>
    public class GameFixture : IDisposable
    {
        readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        readonly Thread thread;
        public Game1 Game;

        public GameFixture()
        {
            thread = new Thread(() =>
            {
                Game = new Game1();
                Game.RunOneFrame();
                foreach (Action action in work.GetConsumingEnumerable())
                    action();
                Game.Dispose();
            });
            thread.Start();
            Run(() => { });
        }

        /// <summary>
        /// Runs the action on the game's thread and hands back what it threw.
        /// </summary>
        public void Run(Action action)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        }

        public void Dispose()
        {
            work.CompleteAdding();
            thread.Join();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }
}
