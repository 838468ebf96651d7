using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using AirportAnarchy;
using CyviLix;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AirportAnarchy.Tests
{
    /// <summary>
    /// One game, started as Program.Main starts it, running on its own thread (its GL device
    /// belongs there). Tests hand it work that runs between frames, and wait for frames.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        readonly BlockingCollection<System.Action> work = new BlockingCollection<System.Action>();
        readonly ManualResetEventSlim started = new ManualResetEventSlim();
        readonly ManualResetEventSlim exited = new ManualResetEventSlim();
        int frames;
        internal Game1 Game;
        internal VirtualGamePad Pad;

        public GameFixture()
        {
            StorageDevice.Root = Path.Combine(Path.GetTempPath(), "aa-tests-" + Guid.NewGuid().ToString("N"));
            var thread = new Thread(() =>
            {
                Game = Program.CreateGame(out Pad);
                Game.IsFixedTimeStep = false;
                Game.InactiveSleepTime = TimeSpan.Zero;
                Game.Components.Add(new Driver(this));
                Game.Run();
                exited.Set();
            });
            thread.Start();
            started.Wait();
        }

        /// <summary>Runs the action on the game's thread between two frames and waits for it.</summary>
        public void Do(System.Action theAction)
        {
            Exception error = null;
            var done = new ManualResetEventSlim();
            work.Add(() => { try { theAction(); } catch (Exception e) { error = e; } done.Set(); });
            WaitHandle.WaitAny(new[] { done.WaitHandle, exited.WaitHandle });
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        public T Get<T>(Func<T> theFunc)
        {
            T result = default(T);
            Do(() => result = theFunc());
            return result;
        }

        public void Frames(int n)
        {
            int target = Volatile.Read(ref frames) + n;
            while (Volatile.Read(ref frames) < target && !exited.IsSet) Thread.Sleep(1);
        }

        /// <summary>Presses a key of the pad stand-in for a few frames and lets it go.</summary>
        public void Press(Keys theKey)
        {
            Hold(theKey, 3);
        }

        /// <summary>Holds a key of the pad stand-in for some frames and lets it go.</summary>
        public void Hold(Keys theKey, int theFrames)
        {
            Do(() => Pad.Held.Add(theKey));
            Frames(theFrames);
            Do(() => Pad.Held.Remove(theKey));
            Frames(3);
        }

        /// <summary>
        /// From the title menu (its selection reset by Init): the mode's item, then the difficulty
        /// (Normal is highlighted first) and the airport, each chosen with the pad.
        /// </summary>
        internal Player StartGame(int theMode, int theDiff, int theAirport)
        {
            Do(() => { Game1.State = GameState.Title; Game.menu.Init(Game.Content); });
            for (int i = 0; i < theMode; i++) Press(Keys.Down);
            Press(Keys.A);
            if (theDiff == 0) Press(Keys.Up);
            Press(Keys.A);
            for (int i = 0; i < theAirport; i++) Press(Keys.Down);
            Press(Keys.A);
            return Game.player;
        }

        public void Dispose()
        {
            if (!exited.IsSet)
            {
                work.Add(() => Game.Exit());
                exited.Wait(10000);
            }
            try { Directory.Delete(StorageDevice.Root, true); } catch (IOException) { }
        }

        class Driver : GameComponent
        {
            readonly GameFixture fixture;
            public Driver(GameFixture theFixture) : base(theFixture.Game) { fixture = theFixture; }

            public override void Update(GameTime gameTime)
            {
                fixture.started.Set();
                System.Action a;
                while (fixture.work.TryTake(out a)) a();
                Interlocked.Increment(ref fixture.frames);
            }
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }
}
