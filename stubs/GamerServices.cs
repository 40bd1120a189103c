// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices, which MonoGame does not have. It is
// not the console's Guide: it offers only the members the game calls, and its "dialogs" are
// a local profile, a save folder and the terminal. The purchase check stays in force: the game
// runs in trial mode and the marketplace sells nothing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;

using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The Guide's dialogs. Each one stays open (IsVisible) for at least two
    /// GamerServicesComponent updates, so a screen that waits to see the Guide open sees it
    /// whatever the component order. It then closes in that component's Update, on the game
    /// thread, and calls its callback there.
    /// </summary>
    public static class Guide
    {
        #region Members

        private static readonly List<GuideDialog> mDialogs = new List<GuideDialog>();

        /// <summary>
        /// The pad that last pressed A: the one that answers a sign-in pane.
        /// </summary>
        private static PlayerIndex mAnsweringPlayer = PlayerIndex.One;

        #endregion

        #region Properties

        /// <summary>
        /// True (the unpaid trial) unless a test sets it.
        /// </summary>
        public static bool IsTrialMode { get; set; } = true;

        /// <summary>
        /// Where the on-screen keyboard reads its line; tests can hand in their own reader.
        /// </summary>
        public static TextReader KeyboardSource { get; set; } = Console.In;

        public static bool IsVisible
        {
            get { return mDialogs.Count > 0; }
        }

        #endregion

        #region Dialogs

        /// <summary>
        /// Signs one local (not LIVE) profile in, for the pad that presses A; an online-only
        /// request signs nobody in.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            Console.WriteLine("Sign in: a local profile signs in for the controller in use.");
            Open(new GuideDialog(null, null, delegate
            {
                if (!onlineOnly) Gamer.SignedInGamers.SignIn(mAnsweringPlayer);
                return null;
            }));
        }

        /// <summary>
        /// Shows that nothing can be bought here; the game stays in trial mode.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("Marketplace: nothing can be bought here; the game stays in trial mode.");
            Open(new GuideDialog(null, null, delegate { return null; }));
        }

        /// <summary>
        /// Picks the one device there is: the save folder.
        /// </summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return Open(new GuideDialog(callback, state, delegate { return new StorageDevice(); }));
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return (StorageDevice)((GuideDialog)result).Result;
        }

        /// <summary>
        /// Prints the request on the terminal and reads one line from KeyboardSource on a
        /// background thread. The end of input cancels: the result is then null.
        /// </summary>
        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description,
            string defaultText, AsyncCallback callback, object state)
        {
            Console.WriteLine(title);
            Console.WriteLine(description);
            Console.WriteLine("Type a line and press Enter (end of input keeps \"" + defaultText + "\"):");

            string line = null;
            GuideDialog dialog = new GuideDialog(callback, state, delegate { return line; });
            TextReader source = KeyboardSource;
            Thread reader = new Thread(delegate()
            {
                line = source.ReadLine();
                dialog.Answered = true;
            });
            dialog.Answered = false;
            reader.IsBackground = true;
            reader.Start();
            return Open(dialog);
        }

        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return (string)((GuideDialog)result).Result;
        }

        private static GuideDialog Open(GuideDialog dialog)
        {
            mDialogs.Add(dialog);
            return dialog;
        }

        #endregion

        #region Update

        /// <summary>
        /// Run by GamerServicesComponent.Update: notes the pad pressing A and closes the dialogs
        /// that are done.
        /// </summary>
        internal static void Update()
        {
            // The lowest pad first, as the game's input does when it picks the active player.
            for (PlayerIndex player = PlayerIndex.One; player <= PlayerIndex.Four; player++)
            {
                if (GamePad.GetState(player).IsButtonDown(Buttons.A))
                {
                    mAnsweringPlayer = player;
                    break;
                }
            }

            for (int i = 0; i < mDialogs.Count; i++)
            {
                GuideDialog dialog = mDialogs[i];
                if (dialog.Tick())
                {
                    // Removed first, so IsVisible is already false inside the callback.
                    mDialogs.RemoveAt(i);
                    i--;
                    dialog.Close();
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// One open Guide dialog, and the IAsyncResult of its Begin call.
    /// </summary>
    internal class GuideDialog : IAsyncResult
    {
        #region Members

        private readonly AsyncCallback mCallback;
        private readonly object mState;
        private readonly Func<object> mAnswer;
        private readonly ManualResetEvent mClosed = new ManualResetEvent(false);
        private int mUpdates;
        private volatile bool mAnswered = true;
        private volatile bool mCompleted;

        #endregion

        /// <param name="answer">Gives the dialog's result when it closes.</param>
        public GuideDialog(AsyncCallback callback, object state, Func<object> answer)
        {
            mCallback = callback;
            mState = state;
            mAnswer = answer;
        }

        #region Properties

        /// <summary>
        /// False while the dialog waits for the player (the keyboard's line).
        /// </summary>
        public bool Answered
        {
            get { return mAnswered; }
            set { mAnswered = value; }
        }

        public object Result { get; private set; }

        public object AsyncState
        {
            get { return mState; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get { return mClosed; }
        }

        public bool CompletedSynchronously
        {
            get { return false; }
        }

        public bool IsCompleted
        {
            get { return mCompleted; }
        }

        #endregion

        /// <summary>
        /// Counts one update; true when the dialog may close.
        /// </summary>
        public bool Tick()
        {
            mUpdates++;
            return mUpdates >= 2 && mAnswered;
        }

        public void Close()
        {
            Result = mAnswer();
            mCompleted = true;
            mClosed.Set();
            if (mCallback != null) mCallback(this);
        }
    }

    /// <summary>
    /// Runs the Guide: its dialogs close in this component's Update.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }

        public override void Update(GameTime gameTime)
        {
            Guide.Update();
            base.Update(gameTime);
        }
    }

    public abstract class Gamer
    {
        private static readonly SignedInGamerCollection mSignedInGamers = new SignedInGamerCollection();

        internal Gamer(string gamertag)
        {
            Gamertag = gamertag;
        }

        public string Gamertag { get; private set; }

        public static SignedInGamerCollection SignedInGamers
        {
            get { return mSignedInGamers; }
        }
    }

    /// <summary>
    /// A local profile named after the machine's user; never on LIVE.
    /// </summary>
    public class SignedInGamer : Gamer
    {
        private readonly GamerPrivileges mPrivileges = new GamerPrivileges();

        internal SignedInGamer(PlayerIndex playerIndex)
            : base(Environment.UserName)
        {
            PlayerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex { get; private set; }

        public bool IsSignedInToLive
        {
            get { return false; }
        }

        public GamerPrivileges Privileges
        {
            get { return mPrivileges; }
        }
    }

    public class GamerPrivileges
    {
        /// <summary>
        /// A local profile cannot buy.
        /// </summary>
        public bool AllowPurchaseContent
        {
            get { return false; }
        }
    }

    public class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection()
            : base(new List<SignedInGamer>())
        {
        }

        /// <summary>
        /// Signs a profile in at the index, unless one is there already.
        /// </summary>
        internal void SignIn(PlayerIndex playerIndex)
        {
            foreach (SignedInGamer gamer in Items)
            {
                if (gamer.PlayerIndex == playerIndex) return;
            }
            Items.Add(new SignedInGamer(playerIndex));
        }
    }
}
