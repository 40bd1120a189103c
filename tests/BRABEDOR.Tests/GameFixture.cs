using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

using BRABEDOR;
using BRABEDOR.Screens;
using BRABEDOR.Framework;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BRABEDOR.Tests
{
    /// <summary>
    /// One Game1 for the whole run (ScreenManager allows one instance), stepped frame by frame
    /// the way MonoGame's own loop does it: SDL events, one tick, then the
    /// graphics work that loading threads hand to the game thread.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        public static readonly string SaveDir = Path.Combine(Path.GetTempPath(), "brabedor-tests-" + Environment.ProcessId);

        public Game1 Game { get; private set; }

        object mPlatform;
        MethodInfo mPumpEvents;
        PropertyInfo mIsActive;
        MethodInfo mRunUiThreadWork;
        System.Collections.IList mQueuedUiWork;
        MethodInfo mUpdate;
        MethodInfo mDraw;
        GameTime mTime = new GameTime();
        int mFrame;

        readonly BlockingCollection<Action> mWork = new BlockingCollection<Action>();

        public GameFixture()
        {
            Environment.SetEnvironmentVariable("BRABEDOR_SAVE_DIR", SaveDir);
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);

            // The graphics context and MonoGame's idea of the UI thread belong to the thread that
            // made the game, so everything that touches the game runs on this one thread.
            Thread thread = new Thread(delegate()
            {
                foreach (Action work in mWork.GetConsumingEnumerable())
                {
                    work();
                }
            });
            thread.IsBackground = true;
            thread.Start();
            Run(Create);
        }

        /// <summary>
        /// Runs the work on the game's thread and waits for it, passing on its exception.
        /// </summary>
        public void Run(Action work)
        {
            ExceptionDispatchInfo error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                mWork.Add(delegate
                {
                    try { work(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null) error.Throw();
        }

        public T Run<T>(Func<T> work)
        {
            T result = default(T);
            Run(delegate { result = work(); });
            return result;
        }

        void Create()
        {
            Game = new Game1();
            mPlatform = typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);
            mPumpEvents = mPlatform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance);
            mIsActive = mPlatform.GetType().GetProperty("IsActive");
            Type threading = typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading");
            mRunUiThreadWork = threading.GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Static);
            mQueuedUiWork = (System.Collections.IList)threading.GetField("_queuedActions", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            mUpdate = typeof(Game).GetMethod("DoUpdate", BindingFlags.NonPublic | BindingFlags.Instance);
            mDraw = typeof(Game).GetMethod("DoDraw", BindingFlags.NonPublic | BindingFlags.Instance);
            Game.RunOneFrame();
        }

        public void Dispose()
        {
            Run(Game.Dispose);
            mWork.CompleteAdding();
        }

        /// <summary>
        /// Runs n frames of 1/60 s game time without waiting for the clock, drawing every fourth
        /// (software rendering under Xvfb is slow). Xvfb has no window manager to give the window
        /// focus, so it is kept active.
        /// </summary>
        public void Step(int frames = 1)
        {
            Run(delegate
            {
                for (int i = 0; i < frames; i++)
                {
                    mPumpEvents.Invoke(mPlatform, null);
                    mIsActive.SetValue(mPlatform, true);
                    mTime = new GameTime(mTime.TotalGameTime + Game.TargetElapsedTime, Game.TargetElapsedTime);
                    mUpdate.Invoke(Game, new object[] { mTime });
                    if (++mFrame % 4 == 0)
                    {
                        mDraw.Invoke(Game, new object[] { mTime });
                    }
                    RunUiThreadWork();
                }
            });
        }

        /// <summary>
        /// Does the graphics work that loading threads queue for the game thread. The game does one
        /// batch a frame; here it goes on while the loading thread keeps queueing, so a load takes
        /// fewer frames.
        /// </summary>
        void RunUiThreadWork()
        {
            for (int i = 0; i < 100 && mQueuedUiWork.Count > 0; i++)
            {
                mRunUiThreadWork.Invoke(null, null);
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// True once the game has asked to quit.
        /// </summary>
        public bool Exiting
        {
            get { return (bool)typeof(Game).GetField("_shouldExit", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game); }
        }

        /// <summary>
        /// Steps until the condition holds; fails after the given number of frames.
        /// </summary>
        public void StepUntil(Func<bool> condition, int maxFrames, string what)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return;
                Step();
            }
            Assert.True(condition(), "not reached in " + maxFrames + " frames: " + what);
        }

        /// <summary>
        /// The warning screen's way in, as a player takes it: A, sign-in, storage, the memory
        /// check, then the title screen. Later tests start from there (signed in, container chosen).
        /// </summary>
        public MainMenuScreen SignIn()
        {
            Show(() => new WarningScreen());
            Step(40);
            Press(Buttons.A);
            StepUntil(() => Has<MainMenuScreen>(), 1200, "main menu after the warning screen");
            Step(30);
            return Top<MainMenuScreen>();
        }

        /// <summary>
        /// Presses and releases buttons through the gamepad stand-in, as a player would.
        /// </summary>
        public void Press(Buttons buttons, int holdFrames = 2)
        {
            VirtualGamePad.Instance.Press(buttons);
            Step(holdFrames);
            VirtualGamePad.Instance.Release(buttons);
            Step(2);
        }

        /// <summary>
        /// A private static field of the main menu (its state, fades and selections).
        /// </summary>
        public static object MenuField(string name)
        {
            return typeof(MainMenuScreen).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        public T Top<T>() where T : GameScreen
        {
            return ScreenManager.Instance.GetScreens().LastOrDefault() as T;
        }

        public bool Has<T>() where T : GameScreen
        {
            return ScreenManager.Instance.GetScreens().Any(s => s is T);
        }

        /// <summary>
        /// Replaces every screen with a new one, made after the old ones are unloaded.
        /// </summary>
        public T Show<T>(Func<T> screen) where T : GameScreen
        {
            return Run(delegate
            {
                foreach (GameScreen s in ScreenManager.Instance.GetScreens())
                {
                    ScreenManager.Instance.RemoveScreen(s);
                }
                T shown = screen();
                ScreenManager.Instance.AddScreen(shown);
                return shown;
            });
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
