/*
 * Pause popup over a level in play: a three-entry menu (resume, retry, quit) in the centre,
 * flanked by two stats panels that slide in from the screen edges. The constructor reads the
 * current ShowTime game mode once to build the balloon, time, secret star and clean-finish text,
 * so the stats are a snapshot taken when the game is paused. Textures and layout positions are
 * static and loaded only by the first instance; Update drives the slide tweens from mDuration and
 * pulses the Y-button alpha, and Draw offsets each element by those tween values. Retry and quit
 * each open a confirmation box whose Accepted event carries out the action.
 */
#region Using Statements
using System;
using BRABEDOR.Framework;
using BRABEDOR.Gameplay;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BRABEDOR.Interface;
#endregion

namespace BRABEDOR.Screens
{
    public class PauseMenuScreen : GameScreen
    {
        private static SpriteFont mSpriteFont;
        private static Texture2D mPauseScreen;
        private static Texture2D mRetry;
        private static Texture2D mResume;
        private static Texture2D mQuit;

        /// <summary>
        /// The screen that opened the pause menu; its type decides what retry and quit do.
        /// </summary>
        private GameScreen mParent;

        private static Texture2D mStatsLeft;
        private static Texture2D mStatsRight;
        private static Vector2 mPauseScreenPosition;
        private static Vector2 mPauseScreenOrigin;
        private static Vector2 mRetryPosition;
        private static Vector2 mRetryOrigin;
        private static Vector2 mResumePosition;
        private static Vector2 mResumeOrigin;
        private static Vector2 mQuitPosition;
        private static Vector2 mQuitOrigin;
        private static Vector2 mStatsLeftPos;
        private static Vector2 mStatsRightPos;
        /// <summary>
        /// Milliseconds since the current slide animation started; set to 0 before ExitScreen so
        /// the slide-out runs from its beginning.
        /// </summary>
        private float mDuration;

        /// <summary>
        /// mInterp is the horizontal slide of the stats panels and their text, from 0 up to the
        /// left panel's width; mInterp2 is the vertical slide of the centre panel and entry images,
        /// from 0 up to the panel's height.
        /// </summary>
        private float mInterp;
        private float mInterp2;

        /// <summary>
        /// Input wait counter, lowered by 10 on each HandleInput call rather than by elapsed time.
        /// </summary>
        private float mInputDelay;

        /// <summary>
        /// Drawn only when mShowTutorial is set, next to the pulsing Y-button sprite.
        /// </summary>
        private const string mTutorialMsg = "Press     for tutorial.";
        private static Vector2 mTutorialPosition;

        /// <summary>
        /// Stat strings built once in the constructor and drawn unchanged every frame.
        /// </summary>
        private string mBalloonText = "";
        private string mTimeText = "";
        private string mSecretStar = "";
        private string mPerfectRun = "";
        /// <summary>
        /// Level index handed to TutorialManager and TutorialScreen.
        /// </summary>
        private int mLevel;

        #region YButton addition

        private static Texture2D mYButton;
        private static Vector2 mYButtonPosition;
        private static Vector2 mYButtonOrigin;
        private static Vector2 mYButtonScale;
        /// <summary>
        /// Alpha of the Y-button sprite, pulsing between 100 and 255; mFadingUp gives the
        /// direction.
        /// </summary>
        private static float mYButtonFade;
        private static float mYButtonFadeSpeed;

        private static Vector2 mBallonTextPos;
        private static Vector2 mTimeTextPos;

        private static Vector2 mSecretStarPos;
        private static Vector2 mPerfectRunPos;
        private static bool mFadingUp;

        /// <summary>
        /// When false, the Y button is neither drawn nor handled.
        /// </summary>
        private bool mShowTutorial;

        #endregion

        /// <summary>
        /// Highlighted entry: 0 resume, 1 retry, 2 quit; it wraps at both ends.
        /// </summary>
        private int mSelectedEntry;
        private const string mAlertMsg = "Are you sure?";
      
        #region Initialization


        public PauseMenuScreen(GameScreen parent, int level, bool showTutorial)
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            IsPopup = true;

            mParent = parent;
            mLevel = level;

            mShowTutorial = showTutorial;

            // Create our menu entries.
            mBalloonText = "("+((ShowTimeMode)GamePlayManager.Instance.GameMode).BalloonsCollected +"/"+((ShowTimeMode)GamePlayManager.Instance.GameMode).CollectableCount+")"; 

            string actualTime;
            string targetTime;

            // ElapsedTime and TargetTime are in milliseconds and are scaled to seconds; only the
            // elapsed value is rounded, e.g. 61500 ms gives 61.5, which Math.Round turns into 62
            // (exact halves go to the even number, so 62.5 would also give 62).
            actualTime = HUD.Instance.NiceTimer((float)Math.Round(((ShowTimeMode)GamePlayManager.Instance.GameMode).ElapsedTime * 0.001f));
            targetTime = HUD.Instance.NiceTimer(((ShowTimeMode)GamePlayManager.Instance.GameMode).TargetTime * 0.001f);

            mTimeText = "(" + actualTime +"/"+targetTime + ")";
         
            if (((ShowTimeMode)GamePlayManager.Instance.GameMode).SecretStar)
            {
                mSecretStar = "Collected";
            }
            else
            {
                mSecretStar = "Not Collected";
            }
            
            if(((ShowTimeMode)GamePlayManager.Instance.GameMode).CleanFinish)
            {
                mPerfectRun = "Yes";
            }
            else
            {
                mPerfectRun = "No";
            }
            
            // Starting at 0 means the first HandleInput call drops it to -10 and reads input at
            // once.
            mInputDelay = 0f;
        }

        #endregion

        /// <summary>
        /// Shared by all instances, so content and positions load once and later pause menus reuse
        /// the static fields.
        /// </summary>
        static bool mLoaded = false;
        public override void LoadGraphicsContent()
        {
            if (!mLoaded)
            {
                mSpriteFont = ScreenManager.Content.Load<SpriteFont>("./font/bell");

                mPauseScreen = ScreenManager.Content.Load<Texture2D>("./texture/menu2/pause_screen");
                mRetry = ScreenManager.Content.Load<Texture2D>("./texture/menu2/retry");
                mResume = ScreenManager.Content.Load<Texture2D>("./texture/menu2/resume");
                mQuit = ScreenManager.Content.Load<Texture2D>("./texture/menu2/quit");
                mStatsLeft = ScreenManager.Content.Load<Texture2D>("./texture/menu2/pause_menu_stats");
                mStatsRight = ScreenManager.Content.Load<Texture2D>("./texture/menu2/pause_menu_stats2");

                // The panel and the three entry images start one panel height above their resting
                // y; Draw adds mInterp2, which grows to that height, so e.g. the panel comes to
                // rest at y 360.
                mPauseScreenPosition = new Vector2(640, 360 - mPauseScreen.Height);

                mPauseScreenOrigin = new Vector2(mPauseScreen.Width>>1, mPauseScreen.Height>>1);

                mResumePosition = new Vector2(640, 333 - mPauseScreen.Height);
                mResumeOrigin = new Vector2(mResume.Width >> 1, mResume.Height>>1);

                mRetryPosition = new Vector2(639, 435 - mPauseScreen.Height);
                mRetryOrigin = new Vector2(mRetry.Width >> 1, mRetry.Height>>1);

                mQuitPosition = new Vector2(641, 535 - mPauseScreen.Height);
                mQuitOrigin = new Vector2(mQuit.Width >> 1, mQuit.Height>>1);

                // The stats panels start just off screen, the left one at x = -width and the right
                // one at the viewport's right edge; Draw moves them inward by mInterp.
                mStatsLeftPos = new Vector2(-mStatsLeft.Width, 280);

                mStatsRightPos = new Vector2(Camera.Instance.ViewportSize.X, 280);

                // Text positions carry the same off-screen offset as their panel so they travel
                // with it.
                mBallonTextPos = new Vector2(110 - mStatsLeft.Width, 420);

                mTimeTextPos = new Vector2(310 - mStatsLeft.Width, 420);

                mSecretStarPos = new Vector2(950 + mStatsRight.Width, 420);

                mPerfectRunPos = new Vector2(1170 + mStatsRight.Width, 420);

                mTutorialPosition = new Vector2(840, 590);

                #region YButton addition

                mYButton = ScreenManager.Content.Load<Texture2D>("./texture/buttons/Y-button");
                mYButtonPosition = new Vector2(954, 606);
                mYButtonOrigin = new Vector2(mYButton.Width >>1, mYButton.Height >> 1);
                mYButtonScale = new Vector2(0.4f);
                mYButtonFade = 0f;
                // At this speed the alpha changes by 255 × 0.0008 ≈ 0.2 per millisecond, so one
                // swing between 100 and 255 takes about 760 ms.
                mYButtonFadeSpeed = 0.0008f;
                mFadingUp = false;

                #endregion

                mLoaded = true;
            }

            base.LoadGraphicsContent();
        }


        #region Handle Input


        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // After a move sets 250, the counter reaches 0 on the 25th call, and input is read
            // again on that call.
            mInputDelay -= 10;
            if (mInputDelay > 0)
                return;

            // Up and down wrap around the three entries, e.g. up from 0 goes to 2 and down from 2
            // goes to 0.
            if (input.MenuUp)
            {
                mSelectedEntry--;
                if (mSelectedEntry < 0)
                    mSelectedEntry = 2;

                mInputDelay = 250;

                Sound.Instance.PlayCue("menu", "MenuMove");
            }
            else if (input.MenuDown)
            {
                mSelectedEntry++;
                if (mSelectedEntry > 2)
                    mSelectedEntry = 0;

                mInputDelay = 250;

                Sound.Instance.PlayCue("menu", "MenuMove");
            }
            else if (input.Y && mShowTutorial)
            {
                if (TutorialManager.Instance.HasTutorial(mLevel))
                {
                    ScreenManager.AddScreen(new TutorialScreen(mLevel, true));
                }
            }

            // Select and cancel are checked even while a move was just registered, since they sit
            // outside the move/tutorial chain. Cancel behaves like Resume.
            if (input.MenuSelect)
            {
                OnSelectEntry(mSelectedEntry);
            }
            else if (input.MenuCancel)
            {
                // Reset so the slide-out tween starts from its first frame.
                mDuration = 0f;
                ExitScreen();
            }
        }

        #endregion
        #region Handle Menu Selection

        /// <summary>
        /// Resume exits at once; retry and quit act only after the player accepts the "Are you
        /// sure?" box.
        /// </summary>
        void OnSelectEntry(int entryIndex)
        {
            switch (entryIndex)
            {
                case 0: // resume
                    mDuration = 0f;
                    ExitScreen();
                    break;
                case 1: //RESET
                    {
                        MessageBoxScreen messageBox = new MessageBoxScreen(mAlertMsg);
                        messageBox.Accepted += new EventHandler<EventArgs>(ResetMessageBoxAccepted);

                        ScreenManager.AddScreen(messageBox);
                    }
                    break;
                case 2: //Quit
                    {
                        MessageBoxScreen messageBox = new MessageBoxScreen(mAlertMsg);
                        messageBox.Accepted += new EventHandler<EventArgs>(QuitMessageBoxAccepted);
                        ScreenManager.AddScreen(messageBox);
                    }
                    break;
            } 
        }
        #endregion
      
        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            mDuration += (float)gameTime.ElapsedGameTime.TotalMilliseconds;


            // For the first 700 ms both offsets ease from 0 up to the full panel width and height.
            if (mDuration <= 700f)
            {
                mInterp = MotionTweener.EaseOutBack(mDuration, 0, mStatsLeft.Width, 700);
                mInterp2 = MotionTweener.EaseOutBack(mDuration, 0, mPauseScreen.Height, 700);
            }

            // While exiting, the same tween is subtracted from the full size and replaces the
            // values set just above, so the offsets run back toward 0; e.g. the left offset goes
            // from mStatsLeft.Width at mDuration 0 down to 0 at 700.
            if (IsExiting)
            {
                mInterp = mStatsLeft.Width - MotionTweener.EaseOutBack(mDuration, 0, mStatsLeft.Width, 700);
                mInterp2 = mPauseScreen.Height - MotionTweener.EaseOutBack(mDuration, 0, mPauseScreen.Height, 700);
            }


            #region YButton addition

            // The alpha rises until it is clamped at 255, then falls until it is clamped at 100.
            // Since the first instance starts at 0 with mFadingUp false, its first frame snaps the
            // alpha to 100 and turns it upward.
            if (mFadingUp)
            {
                mYButtonFade += 255f * mYButtonFadeSpeed * (float)(gameTime.ElapsedGameTime.TotalMilliseconds);
                if (mYButtonFade > 255)
                {
                    mYButtonFade = 255;
                    mFadingUp = false;
                }
            }
            else
            {
                mYButtonFade -= 255f * mYButtonFadeSpeed * (float)(gameTime.ElapsedGameTime.TotalMilliseconds);
                if (mYButtonFade < 100)
                {
                    mYButtonFade = 100;
                    mFadingUp = true;
                }
            }

            #endregion


            // coveredByOtherScreen is always passed as false, even when a confirmation box or
            // tutorial sits on top of this popup.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        public override void Draw(GameTime gameTime)
        {


            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack((TransitionAlpha * 2) / 3);

            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            // Every element is drawn with the transition alpha, so the whole popup fades with its
            // transition.
            Color col = Utility.WhiteAlpha(TransitionAlpha);
            // Drawn around its centre; mInterp2 slides it down together with the entry images.
            ScreenManager.SpriteBatch.Draw(mPauseScreen, mPauseScreenPosition + Vector2.UnitY * mInterp2, null, col, 0f, mPauseScreenOrigin, Vector2.One, SpriteEffects.None, 0f);

            // Only the selected entry's image is drawn on the panel.
            if (mSelectedEntry == 0)
                ScreenManager.SpriteBatch.Draw(mResume, mResumePosition + Vector2.UnitY * mInterp2, null, col, 0f, mResumeOrigin, Vector2.One, SpriteEffects.None, 0f);
            else if (mSelectedEntry == 1)
                ScreenManager.SpriteBatch.Draw(mRetry, mRetryPosition + Vector2.UnitY * mInterp2, null, col, 0f, mRetryOrigin, Vector2.One, SpriteEffects.None, 0f);
            else if (mSelectedEntry == 2)
                ScreenManager.SpriteBatch.Draw(mQuit, mQuitPosition + Vector2.UnitY * mInterp2, null, col, 0f, mQuitOrigin, Vector2.One, SpriteEffects.None, 0);

            // The left panel moves right by mInterp and the right panel moves left by the same
            // amount.
            ScreenManager.SpriteBatch.Draw(mStatsLeft, mStatsLeftPos + (Vector2.UnitX * mInterp), null, col, 0f, Vector2.Zero, 
                Vector2.One, SpriteEffects.None, 0);
            ScreenManager.SpriteBatch.Draw(mStatsRight, mStatsRightPos - (Vector2.UnitX * mInterp), null, col, 0f, Vector2.Zero,
                Vector2.One, SpriteEffects.None, 0);


            //SpriteFont.Measurestring was used in place of Width which is more accurate.
            ScreenManager.SpriteBatch.DrawString(mSpriteFont, mBalloonText, mBallonTextPos - (Vector2.UnitX * (mSpriteFont.MeasureString(mBalloonText).X * 0.5f) * 0.7f) + (Vector2.UnitX * mInterp), col, 0, Vector2.Zero, 0.7f, SpriteEffects.None, 0);
            // Each string is centred on its position by subtracting half its measured width times
            // the 0.7 scale, e.g. a 100 px measure shifts it 35 px left; left texts add mInterp to
            // follow the left panel, right texts subtract it to follow the right panel.
            ScreenManager.SpriteBatch.DrawString(mSpriteFont, mTimeText, mTimeTextPos - (Vector2.UnitX * (mSpriteFont.MeasureString(mTimeText).X * 0.5f) * 0.7f) + (Vector2.UnitX * mInterp), col, 0, Vector2.Zero, 0.7f, SpriteEffects.None, 0);
            ScreenManager.SpriteBatch.DrawString(mSpriteFont, mSecretStar, mSecretStarPos - (Vector2.UnitX * (mSpriteFont.MeasureString(mSecretStar).X * 0.5f) * 0.7f) - (Vector2.UnitX * mInterp), col, 0, Vector2.Zero, 0.7f, SpriteEffects.None, 0);
            ScreenManager.SpriteBatch.DrawString(mSpriteFont, mPerfectRun, mPerfectRunPos - (Vector2.UnitX * (mSpriteFont.MeasureString(mPerfectRun).X * 0.5f) * 0.7f) - (Vector2.UnitX * mInterp), col, 0, Vector2.Zero, 0.7f, SpriteEffects.None, 0);

            if(mShowTutorial)
            {
                // Convert.ToByte rounds the float alpha, which stays between 100 and 255 once
                // Update has run.
                ScreenManager.Instance.SpriteBatch.Draw(mYButton, mYButtonPosition, null, Utility.WhiteAlpha(Convert.ToByte(mYButtonFade)), 0f, mYButtonOrigin, mYButtonScale, SpriteEffects.None, 0f);
                ScreenManager.Instance.SpriteBatch.DrawString(mSpriteFont, mTutorialMsg, mTutorialPosition, new Color(200, 200, 200, 255), 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            }
            ScreenManager.SpriteBatch.End();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Progress is saved before the reset only when the parent is a normal play screen; the
        /// game is reset and the popup exits in every case.
        /// </summary>
        private void ResetMessageBoxAccepted(object sender, EventArgs e)
        {
            if (mParent is SingleGamePlayScreen)
            {
                ProgressTracker.Instance.Save();
            }

            GamePlayManager.Instance.ResetGame();
            mDuration = 0f;
            ExitScreen();
        }

        /// <summary>
        /// From normal play, progress is saved and the main menu loads through the loading screen;
        /// from the map editor the test run ends and the popup closes. For any other parent type
        /// the popup stays open.
        /// </summary>
        private void QuitMessageBoxAccepted(object sender, EventArgs e)
        {
            if (mParent is SingleGamePlayScreen)
            {
                ProgressTracker.Instance.Save();
                LoadingScreen.Load(new LoadScreen(LoadMainMenuScreen), false, false, false, "");
            }
            else if (mParent is MapEditorScreen)
            {
                ((MapEditorScreen)mParent).EndMapTest();
                mDuration = 0f;
                ExitScreen();
            }
        }

        /// <summary>
        /// Factory passed to LoadingScreen.Load as the LoadScreen delegate.
        /// </summary>
        private GameScreen LoadMainMenuScreen()
        {
            return new MainMenuScreen();
        }

        #endregion
    }
}
