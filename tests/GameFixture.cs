using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Xunit;

namespace TwinBee.Tests
{
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }

    /// <summary>
    /// One running Game1 for all tests (MonoGame allows one Game per process). Each test's steps
    /// run inside Update, one step per frame.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        class TestGame : Game1
        {
            public BlockingCollection<Action> Steps = new BlockingCollection<Action>();

            /// <summary>
            /// Game1's own LoadContent: a new SpriteBatch and the level from its file.
            /// </summary>
            public void Reload()
            {
                LoadContent();
            }

            protected override void Update(GameTime gameTime)
            {
                if (Steps.TryTake(out Action step))
                    step();
                base.Update(gameTime);
            }
        }

        readonly TestGame game;
        readonly Thread thread;

        /// <summary>
        /// The codes the framework reported, in order.
        /// </summary>
        public readonly List<GameFrameWorkManagerError> Errors = new List<GameFrameWorkManagerError>();

        public GameFixture()
        {
            // The storage stand-in's folder, apart from this user's own.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
            var created = new TaskCompletionSource<TestGame>();
            thread = new Thread(() =>
            {
                using (TestGame running = new TestGame())
                {
                    created.SetResult(running);
                    running.Run();
                }
            });
            thread.Start();
            game = created.Task.Result;
            Do(() => game.framework.SetErrorCallback((error, message) => Errors.Add(error)));
        }

        public Game1 Game { get { return game; } }

        public XNAFramework Framework { get { return game.framework; } }

        internal Level Level { get { return game.level; } }

        public T Do<T>(Func<T> step)
        {
            var done = new TaskCompletionSource<T>();
            game.Steps.Add(() =>
            {
                try { done.SetResult(step()); }
                catch (Exception e) { done.SetException(e); }
            });
            if (Task.WaitAny(new Task[] { done.Task }, TimeSpan.FromSeconds(60)) < 0)
                throw new TimeoutException("the game ran no step for a minute");
            return done.Task.GetAwaiter().GetResult();
        }

        public void Do(Action step)
        {
            Do(() => { step(); return 0; });
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Do(() => { });
        }

        /// <summary>
        /// Runs frames until the condition holds, at most max of them; returns whether it held.
        /// </summary>
        public bool Until(Func<bool> condition, int max)
        {
            for (int i = 0; i < max; i++)
                if (Do(condition))
                    return true;
            return false;
        }

        /// <summary>
        /// Starts the level again from its file, as Game1.LoadContent does, and lets the ghosts settle.
        /// </summary>
        public void Restart()
        {
            Do(() => game.Reload());
            Frames(60);
        }

        /// <summary>
        /// Back on pad One ends the game.
        /// </summary>
        public void Dispose()
        {
            new VirtualPad(this).Button(VirtualPad.Back, true);
            if (!thread.Join(TimeSpan.FromSeconds(60)))
                throw new InvalidOperationException("Back did not end the game");
        }
    }

    /// <summary>
    /// An SDL2 virtual game controller, which MonoGame reads as a real one a frame or two after it
    /// is plugged in. Each call runs on the game's thread and takes a frame.
    /// </summary>
    public sealed class VirtualPad : IDisposable
    {
        public const int A = 0, Back = 4, Start = 6;
        public const int LeftX = 0, LeftY = 1, RightX = 2;

        const string Sdl = "libSDL2-2.0.so.0";
        [DllImport(Sdl)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(Sdl)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(Sdl)] static extern int SDL_JoystickDetachVirtual(int deviceIndex);

        readonly GameFixture fixture;
        readonly int index;
        readonly IntPtr joystick;

        /// <summary>
        /// Plugs the pad in; the first one is PlayerIndex.One.
        /// </summary>
        public VirtualPad(GameFixture fixture)
        {
            this.fixture = fixture;
            index = fixture.Do(() => SDL_JoystickAttachVirtual(1, 6, 15, 0));
            joystick = fixture.Do(() => SDL_JoystickOpen(index));
            fixture.Frames(2);
        }

        /// <summary>
        /// Stick up and right are positive, as GamePad reads them.
        /// </summary>
        public void Axis(int axis, float value)
        {
            short raw = (short)(value * (axis % 2 == 1 ? -32767 : 32767));
            fixture.Do(() => SDL_JoystickSetVirtualAxis(joystick, axis, raw));
        }

        public void Button(int button, bool pressed)
        {
            fixture.Do(() => SDL_JoystickSetVirtualButton(joystick, button, (byte)(pressed ? 1 : 0)));
        }

        /// <summary>
        /// Unplugs the pad.
        /// </summary>
        public void Dispose()
        {
            fixture.Do(() => SDL_JoystickDetachVirtual(index));
            fixture.Frames(2);
        }
    }
}
