using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace BRABEDOR.Screens
{
    /// <summary>
    /// A screen is a single layer that has update and draw logic, and which
    /// can be combined with other layers to build up a complex menu system.
    /// For instance the main menu, the options menu, the "are you sure you
    /// want to quit" message box, and the main game itself are all implemented
    /// as screens.
    /// </summary>
    public abstract class GameScreen
    {
        #region Properties
        // Indicates whether this screen is a popup that covers the previous screen.
        private bool mIsPopup;

        //Gets or sets the current screen state.
        private ScreenState mScreenState;

        // Indicates whether the screen is exiting. 
        private bool mIsExiting;

        // Indicates whether another screen currently has the focus.
        private bool mOtherScreenHasFocus;

        private ScreenManager mScreenManager;

        // How long this screen takes to transition on when it is activated.
        private TimeSpan mTransitionOnTime = TimeSpan.Zero;

        // How long this screen takes to transition off when it is deactivated.
        private TimeSpan mTransitionOffTime = TimeSpan.Zero;

        // Gets the current position of the screen transition, ranging from zero (fully active) to one (transitioned away entirely).
        private float mTransitionPosition = 1;

        // Gets or sets whether this is a popup screen.
        public bool IsPopup
        {
            get { return mIsPopup; }
            protected set { mIsPopup = value; }
        }

        // Gets or sets how long the screen takes to transition on when it is activated.
        public TimeSpan TransitionOnTime
        {
            get { return mTransitionOnTime; }
            protected set { mTransitionOnTime = value; }
        }

        // Gets or sets how long the screen takes to transition off when it is deactivated.
        public TimeSpan TransitionOffTime
        {
            get { return mTransitionOffTime; }
            protected set { mTransitionOffTime = value; }
        }

        // Gets the current position of the screen transition, ranging from zero (fully active) to one (transitioned away entirely).
        public float TransitionPosition
        {
            // Starts at 1, so every new screen fades in from fully transitioned away.
            get { return mTransitionPosition; }
            protected set { mTransitionPosition = value; }
        }

        // Gets the current alpha of the screen transition, ranging from 255 (fully active, no transition) to 0 (transitioned away entirely).
        public byte TransitionAlpha
        {
            // Position 0 gives 255 and position 1 gives 0. Position 0.5 gives 127, because the
            // cast truncates 127.5.
            get { return (byte)(255 - TransitionPosition * 255); }
        }

        /// <summary>
        /// Gets the current screen state.
        /// </summary>
        public ScreenState ScreenState
        {
            get { return mScreenState; }
            protected set { mScreenState = value; }
        }

        // There are two possible reasons why a screen might be transitioning off. It could be temporarily going away to make room for another screen that is on top of it, or it could be going away for good. This property indicates whether the screen is exiting for real: if set, the screen will automatically remove itself as soon as the transition finishes.
        public bool IsExiting
        {
            get { return mIsExiting; }
            protected set { mIsExiting = value; }
        }

        // Checks whether this screen is active and can respond to user input.
        public bool IsActive
        {
            get
            {
                // Also true during TransitionOn, so a screen takes input while still fading in.
                // Use IsFinishedTransitioning to wait until the screen is fully Active.
                return !mOtherScreenHasFocus &&
                       (mScreenState == ScreenState.TransitionOn ||
                        mScreenState == ScreenState.Active);
            }
        }

        // Finish the current transition screen
        public bool IsFinishedTransitioning
        {
            get
            {
                return !mOtherScreenHasFocus &&
                       mScreenState == ScreenState.Active;
            }
        }

        // Gets the manager that this screen belongs to.
        public ScreenManager ScreenManager
        {
            get { return mScreenManager; }
            set { mScreenManager = value; }
        }

        #endregion

        #region Initialization

        // Load graphics content for the screen.
        public virtual void LoadGraphicsContent()
        {
        }

        // Unload graphics content used by the screen.
        public virtual void UnloadGraphicsContent()
        {
        }

        //Reset the screen
        public virtual void Reset()
        {
        }

        #endregion

        #region Update and Draw


        /// <summary>
        /// Handle the inputs.
        /// </summary>
        public virtual void HandleInput(InputState input)
        {

        }

        /// <summary>
        /// Allows the screen to run logic, such as updating the transition position.
        /// Unlike HandleInput, this method is called regardless of whether the screen is active, hidden, or in the middle of a transition.
        /// </summary>
        /// <param name="gameTime">time</param>
        /// <param name="otherScreenHasFocus">whether if the other screen have focus</param>
        /// <param name="coveredByOtherScreen">whether if the other screen is covering this one</param>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus,
                                  bool coveredByOtherScreen)
        {
            // Stored every frame so IsActive follows the manager's current focus.
            mOtherScreenHasFocus = otherScreenHasFocus;

            if (mIsExiting)
            {
                // If the screen is going away to die, it should transition off.
                mScreenState = ScreenState.TransitionOff;

                // An exiting screen is removed once its fade-off reaches 1. Clearing mIsExiting
                // stops a later Update from removing it a second time.
                if (!UpdateTransition(gameTime, mTransitionOffTime, 1))
                {
                    // When the transition finishes, remove the screen.
                    ScreenManager.RemoveScreen(this);
                    mIsExiting = false;
                }
            }
            else if (coveredByOtherScreen)
            {
                // If the screen is covered by another, it should transition off.
                if (UpdateTransition(gameTime, mTransitionOffTime, 1))
                {
                    // Still busy transitioning.
                    mScreenState = ScreenState.TransitionOff;
                }
                else
                {
                    // Transition finished!
                    mScreenState = ScreenState.Hidden;
                }
            }
            else
            {
                // Otherwise the screen should transition on and become active.
                if (UpdateTransition(gameTime, mTransitionOnTime, -1))
                {
                    // Still busy transitioning.
                    mScreenState = ScreenState.TransitionOn;
                }
                else
                {
                    // Transition finished!
                    mScreenState = ScreenState.Active;
                }
            }
        }

        /// <summary>
        /// Draw the screen.
        /// </summary>
        /// <param name="gameTime">time</param>
        public virtual void Draw(GameTime gameTime)
        {
            // darken down things if this is not a popup.
            if (!IsPopup)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }

        #endregion

        // Tells the screen to go away. Unlike ScreenManager.RemoveScreen, which instantly kills the screen, this method respects the transition timings and will give the screen a chance to gradually transition off.
        public void ExitScreen()
        {
            // With a zero off time the screen is removed at once and skips the fade.
            if (TransitionOffTime == TimeSpan.Zero)
            {
                // If the screen has a zero transition time, remove it immediately.
                ScreenManager.RemoveScreen(this);
            }
            else
            {
                // Otherwise flag that it should transition off and then exit.
                mIsExiting = true;
            }
        }

        private bool UpdateTransition(GameTime gameTime, TimeSpan time,
            int direction)
        {
            float transitionDelta;

            // A zero duration covers the full range in one step, so the transition ends on the
            // first Update.
            if (time == TimeSpan.Zero)
                transitionDelta = 1;
            else
                transitionDelta =
                    (float)(gameTime.ElapsedGameTime.TotalMilliseconds /
                            time.TotalMilliseconds);

            // Direction +1 moves toward hidden and -1 toward active. For example, 16.7 ms frames
            // over a 500 ms transition move about 0.033 per frame, so the full range takes about
            // 30 frames.
            mTransitionPosition += transitionDelta * direction;

            // Did we reach the end of the transition?
            if ((mTransitionPosition <= 0) || (mTransitionPosition >= 1))
            {
                // Clamping stops an overshoot such as 1.02 from carrying into the next transition.
                // Returning false tells Update the transition has finished.
                mTransitionPosition = MathHelper.Clamp(TransitionPosition, 0, 1);
                return false;
            }

            // Otherwise we are still busy transitioning.
            return true;
        }        
    }
}
