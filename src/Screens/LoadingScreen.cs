/*
 * Runs the transition between screens: Load tells every current screen to exit and adds a
 * LoadingScreen in their place. For a fast load, once Draw sees that this is the only screen left,
 * Update builds the next screen on the main thread, swaps it in, and nothing is drawn. For a slow
 * load, the constructor starts a worker thread that builds the next screen and loads its graphics.
 * Meanwhile Update animates a spinning image, cross-fades the "Loading" text into a "Press A"
 * prompt, and cycles random hints, then hands the screen over once loading completes, either at
 * once or after the player presses select. The static Init must run first, since it loads the
 * shared textures, font and hint XML.
 */
#region File Description

#endregion

#region Using Statements

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using BRABEDOR.Framework;

#endregion

namespace BRABEDOR.Screens
{
    /// <summary>
    /// The loading screen coordinates transitions between the menu system and the
    /// game itself.
    /// </summary>
    public class LoadingScreen : GameScreen
    {
        #region Fields

        private static SpriteFont mFont = null;
        private bool mLoadingIsSlow = false;
        private bool mOtherScreensAreGone = false;
        /// <summary>
        /// Factory for the next screen, called on the main thread for fast loads and on the worker
        /// thread for slow ones.
        /// </summary>
        private LoadScreen mLoadNextScreen = null;
        private Thread mWorkerThread = null;
        /// <summary>
        /// Volatile because the worker thread writes it and the main thread reads it.
        /// </summary>
        private volatile bool mLoadComplete;
        /// <summary>
        /// Static: shared by all loading screens and filled only by Init.
        /// </summary>
        static Texture2D mLoadingBackground;
        static Texture2D mLoadingSlinky;
        static Vector2 mSlinkyOrigin;

        //Position of the image and text
        static Vector2 mSlinkyPosition = new Vector2(1150, 660);
        static Vector2 mLoadingTextPosition;

        //Hint stuff
        public static void Init()
        {
            // Hints are loaded before any texture, so a missing or encrypted hints file throws
            // before anything else is loaded.
            mHintGroups = new Dictionary<string, List<HintEntry>>();
            LoadHints();

            mLoadingBackground = ScreenManager.Instance.Content.Load<Texture2D>("./texture/loading_screen/loading_screen");
            mLoadingSlinky = ScreenManager.Instance.Content.Load<Texture2D>("./texture/loading_screen/loading_slinky");
            // The rotation pivot is the image centre moved 10 pixels down.
            mSlinkyOrigin = new Vector2(mLoadingSlinky.Width / 2, mLoadingSlinky.Height / 2 + 10);
            mFont = ScreenManager.Instance.Content.Load<SpriteFont>("./font/bell");
            mATexture = ScreenManager.Instance.Content.Load<Texture2D>("./texture/buttons/A-button");
            mAOrigin = new Vector2(mATexture.Width / 2, mATexture.Height / 2);

            // Each piece of text is right-aligned so that it ends one image width left of the
            // spinner's X. For example, with an image width of 100 and text 120 wide, the text
            // starts at 1150 - 100 - 120 = 930. The A icon sits 60 pixels further left, at half
            // the text's height below the spinner's Y.
            mAPosition = new Vector2(mSlinkyPosition.X - mLoadingSlinky.Width - mFont.MeasureString(mLoadingText).X - 60,
                mSlinkyPosition.Y + mFont.MeasureString(mLoadingText).Y * 0.5f);
            mLoadingTextPosition = new Vector2(mSlinkyPosition.X - mLoadingSlinky.Width - mFont.MeasureString(mLoadingText).X,
                mSlinkyPosition.Y - 15);
            mPressAPosition = new Vector2(mSlinkyPosition.X - mLoadingSlinky.Width - mFont.MeasureString(mPressAText).X,
                mSlinkyPosition.Y);
        }

        static void LoadHints()
        {
            if (System.IO.File.Exists(mHintFile) == false)
            {
                throw new Exception("Hints file missing.");
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(mHintFile);
            // Takes the second child as the root, which assumes the first is the XML declaration.
            if (doc.ChildNodes[1].Name == "EncryptedData")
            {
                throw new Exception("Hints file was encrypted.");
            }

            HintEntry entry = null;
            // Carried across groups: entries of a HintGroup with no name attribute go to the group
            // named last.
            string groupName = "";

            foreach (XmlNode node in doc.ChildNodes)
            {
                if (node.Name == "Hints")
                {
                    foreach (XmlNode hintGroups in node.ChildNodes)
                    {
                        if (hintGroups.Name == "HintGroup")
                        {
                            foreach (XmlAttribute attrib in hintGroups.Attributes)
                            {
                                if (attrib.Name == "name")
                                {
                                    // Dictionary.Add throws an ArgumentException if two groups
                                    // share a name.
                                    mHintGroups.Add(attrib.Value, new List<HintEntry>());
                                    groupName = attrib.Value;
                                }
                            }

                            foreach (XmlNode hintEntry in hintGroups.ChildNodes)
                            {
                                if (hintEntry.Name == "HintEntry")
                                {
                                    entry = new HintEntry();
                                    // A hint missing Line1 or Line2 shows "Error" for that line.
                                    entry.Line1 = "Error";
                                    entry.Line2 = "Error";
                                    foreach (XmlNode hintDetails in hintEntry.ChildNodes)
                                    {
                                        if (hintDetails.Name == "Line1")
                                        {
                                            entry.Line1 = hintDetails.InnerText;
                                        }
                                        else if (hintDetails.Name == "Line2")
                                        {
                                            entry.Line2 = hintDetails.InnerText;
                                        }
                                    }

                                    mHintGroups[groupName].Add(entry);
                                }
                            }
                        }
                    }
                }
            }

        }


        static Texture2D mATexture;
        static Vector2 mAOrigin;
        static Vector2 mAPosition;
        /// <summary>
        /// Alpha of the A icon, pulsed by Update between 100 and 255.
        /// </summary>
        float mAButtonFade = 0;
        float mAButtonFadeSpeed = 0.0008f;
        bool mFadingUp = true;

        /// <summary>
        /// Radians per millisecond, so a 16 ms frame turns the spinner 0.032 radians.
        /// </summary>
        static float mRotationSpeed = 0.002f;
        /// <summary>
        /// Static, so the spinner's angle carries over from one loading screen to the next.
        /// </summary>
        static float mSlinkyRotation = 0;
        static string mLoadingText = "Loading";
        /// <summary>
        /// Alpha of the "Loading" text and spinner, faded out once loading finishes.
        /// </summary>
        float mMsg1Alpha = 255;

        static Vector2 mPressAPosition;
        static string mPressAText = "Press     to continue";
        /// <summary>
        /// Alpha of the "Press to continue" prompt, faded in after mMsg1Alpha reaches 0.
        /// </summary>
        float mMsg2Alpha = 0;
        float mFadeSpeed = 0.002f;
        /// <summary>
        /// mFadeOutPrev is raised by the worker thread; Update then turns it into mFadeInCurrent,
        /// so the two fades run one after the other.
        /// </summary>
        bool mFadeInCurrent = false;
        bool mFadeOutPrev = false;

        static Vector2 mHintPosition = new Vector2(100, 530);
        static string mLine1 = "";
        static string mLine2 = "";
        float mHintAlpha = 0;
        /// <summary>
        /// Milliseconds into the current hint's cycle.
        /// </summary>
        float mHintDuration = 0;

        /// <summary>
        /// One hint cycle lasts 500 ms fading in, 4000 ms held and 500 ms fading out, then 500 ms
        /// blank before the next hint starts.
        /// </summary>
        static float mHintFadeInTime = 500;
        static float mHintHoldDuration = 4000;
        static float mHintFadeOutTime = 500;

        /// <summary>
        /// Set by Load before the constructor runs, because the constructor's GetHint reads
        /// mHintGroup.
        /// </summary>
        static bool mShowHints;
        static bool mManualAdvance;
        static string mHintGroup;

        static string mHintFile = "./Content/xml/hints.xml";
        private class HintEntry
        {
            public string Line1;
            public string Line2;
        }
        static Dictionary<string, List<HintEntry>> mHintGroups;


        /// <summary>
        /// Screen built by the worker, held until handed to the screen manager. It is nulled after
        /// the handoff so that it is never added twice.
        /// </summary>
        GameScreen mGameScreen;
        #endregion

        #region Initialization


        /// <summary>
        /// The constructor is private: loading screens should
        /// be activated via the static Load method instead.
        /// </summary>
        private LoadingScreen(LoadScreen loadNextScreen, bool loadingIsSlow)
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            this.mLoadNextScreen = loadNextScreen;
            this.mLoadingIsSlow = loadingIsSlow;

            // Only a slow load starts the worker and picks a first hint. A fast load draws
            // nothing, so it needs neither.
            if (this.mLoadingIsSlow == true)
            {
                this.mLoadComplete = false;
                this.mWorkerThread = new Thread(new ThreadStart(LoadingThread));
                this.mWorkerThread.Name = "LoadingScreen";
                this.mWorkerThread.Start();
                // Not a popup, so the screen manager treats this screen as covering the ones below
                // it.
                IsPopup = false;

                GetHint();
            }
        }

        /// <summary>
        /// Static settings go into fields before the screen is built, so every instance reads the
        /// values of the latest call.
        /// </summary>
        public static void Load(LoadScreen loadNextScreen, bool loadingIsSlow, bool showHints, bool manualAdvance, string hintGroup)
        {
            mShowHints = showHints;
            mManualAdvance = manualAdvance;
            mHintGroup = hintGroup;

            // Tell all the current screens to transition off.
            foreach (GameScreen screen in ScreenManager.Instance.GetScreens())
            {
                // The screens only begin their exit transitions here. Draw later checks whether
                // they have gone.
                screen.ExitScreen();
            }

            // Create and activate the loading screen
            LoadingScreen loadingScreen = new LoadingScreen(loadNextScreen, loadingIsSlow);
            ScreenManager.Instance.AddScreen(loadingScreen);
        }

        #endregion


        #region Update and Draw

        /// <summary>
        /// Handles user input.
        /// </summary>
        /// <param name="input"></param>
        public override void HandleInput(InputState input)
        {
            // Manual advance: select only counts after the worker has finished.
            if (this.mLoadingIsSlow == true
                && this.mLoadComplete == true
                && input.MenuSelect == true)
            {
                if (this.mGameScreen != null)
                {
                    ScreenManager.Instance.AddToScreenList(mGameScreen);
                    mGameScreen = null;
                }

                ExitScreen();
            }

            // Once a hint is almost fully shown, cancel moves its timer to the end of the hold.
            // The next Update then adds elapsed time and starts the fade-out.
            if (input.MenuCancel == true && mHintAlpha > 245)
            {
                mHintDuration = mHintFadeInTime + mHintHoldDuration;
            }

            base.HandleInput(input);

        }


        /// <summary>
        /// Updates the loading screen
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="otherScreenHasFocus"></param>
        /// <param name="coveredByOtherScreen"></param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            if (mOtherScreensAreGone == true)
            {
                // Fast path: the screen removes itself and builds the next screen synchronously
                // within this one Update. BackgroundLoader is paused only while graphics content
                // loads.
                if (mLoadingIsSlow == false)
                {
                    ScreenManager.Instance.RemoveScreen(this);
                    ExitScreen();

                    GameScreen nextScreen = mLoadNextScreen();
                    nextScreen.ScreenManager = ScreenManager.Instance;
                    BackgroundLoader.Instance.Pause();
                    nextScreen.LoadGraphicsContent();
                    BackgroundLoader.Instance.Resume();
                    ScreenManager.Instance.AddToScreenList(nextScreen);
                }
                else
                {
                    // The spinner only turns once the previous screens have gone.
                    mSlinkyRotation += mRotationSpeed * elapsedTime;
                }
            }

            if (mFadingUp)
            {
                // Each millisecond adds 255 * 0.0008 = 0.204, so going from 100 to 255 takes about
                // 760 ms.
                mAButtonFade += 255 * mAButtonFadeSpeed * elapsedTime;
                if (mAButtonFade > 255)
                {
                    mAButtonFade = 255;
                    mFadingUp = false;
                }
            }
            else
            {
                mAButtonFade -= 255 * mAButtonFadeSpeed * elapsedTime;
                if (mAButtonFade < 100)
                {
                    mAButtonFade = 100;
                    mFadingUp = true;
                }
            }

            if (mFadeOutPrev)
            {
                // Each millisecond removes 255 * 0.002 = 0.51, so each fade lasts about 500 ms.
                mMsg1Alpha -= 255 * mFadeSpeed * elapsedTime;
                if (mMsg1Alpha < 0)
                {
                    mFadeOutPrev = false;
                    mFadeInCurrent = true;
                    mMsg1Alpha = 0;
                }
            }
            if (mFadeInCurrent)
            {
                mMsg2Alpha += 255 * mFadeSpeed * elapsedTime;
                if (mMsg2Alpha > 255)
                {
                    mFadeInCurrent = false;
                    mMsg2Alpha = 255;
                }
            }

            //Increment timer in milliseconds.
            mHintDuration += elapsedTime;

            //Fade in at beginning.
            if (mHintDuration < mHintFadeInTime)
            {
                // For example, 250 ms into the cycle gives 255 * 250 / 500 = 127.5.
                mHintAlpha = 255 * (mHintDuration / mHintFadeInTime);

                if (mHintAlpha > 255)
                    mHintAlpha = 255;
            }
            else if (mHintDuration > mHintFadeInTime + mHintHoldDuration)
            {
                // For example, at 4750 ms: 255 - 255 * (250 / 500) = 127.5.
                mHintAlpha = 255 - 255 * ((mHintDuration - mHintFadeInTime - mHintHoldDuration) / mHintFadeOutTime);
                if (mHintAlpha < 0)
                    mHintAlpha = 0;

                // The next hint is picked 1000 ms after the hold ends, which leaves 500 ms fully
                // transparent after the fade-out.
                if (mHintAlpha < 0.1f && mHintDuration > mHintFadeInTime + mHintHoldDuration + 1000)
                {
                    GetHint();
                    mHintDuration = 0;
                }
            }


            // Automatic advance: the screen is handed over on the first Update after the worker
            // finishes.
            if (this.mLoadingIsSlow == true
                && this.mLoadComplete == true
                && mManualAdvance == false)
            {
                if (this.mGameScreen != null)
                {
                    ScreenManager.Instance.AddToScreenList(mGameScreen);
                    mGameScreen = null;
                }

                ExitScreen();
            }


        }


        /// <summary>
        /// Draws the loading screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // If we are the only active screen, that means all the previous screens
            // must have finished transitioning off.  We check for this in the Draw
            // method, rather than in Update.
            if (ScreenState == ScreenState.Active && ScreenManager.Instance.GetScreens().Length == 1)
            {
                mOtherScreensAreGone = true;
            }

            // Nothing is drawn for a fast load.
            if (this.mLoadingIsSlow == true)
            {
                ScreenManager.Instance.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);

                ScreenManager.Instance.SpriteBatch.Draw(mLoadingBackground, Vector2.Zero, Color.White);

                if (mLoadComplete == true && mManualAdvance == true)
                {
                    // Taking the smaller of the pulse and the prompt alpha makes the icon fade in
                    // with the text before it starts pulsing.
                    ScreenManager.Instance.SpriteBatch.Draw(mATexture, mAPosition, null, 
                        Utility.WhiteAlpha(Convert.ToByte(Math.Min(mAButtonFade, mMsg2Alpha))), 
                        0, mAOrigin, 0.35f, SpriteEffects.None, 0);

                    ScreenManager.Instance.SpriteBatch.DrawString(mFont, mPressAText, mPressAPosition, new Color((byte)200, (byte)200, (byte)200, Convert.ToByte(mMsg2Alpha)),
                        0, Vector2.Zero, 1.2f, SpriteEffects.None, 0);
                }
                else
                {
                    ScreenManager.Instance.SpriteBatch.DrawString(mFont, mLoadingText, mLoadingTextPosition, new Color((byte)200, (byte)200, (byte)200, Convert.ToByte(mMsg1Alpha)),
                        0, Vector2.Zero, 1, SpriteEffects.None, 0);

                    ScreenManager.Instance.SpriteBatch.Draw(mLoadingSlinky, mSlinkyPosition, null, Utility.WhiteAlpha(Convert.ToByte(mMsg1Alpha)),
                        mSlinkyRotation, mSlinkyOrigin, 0.7f, SpriteEffects.None, 0);
                }

                if (mShowHints)
                {
                    ScreenManager.Instance.SpriteBatch.DrawString(mFont, mLine1, mHintPosition, new Color((byte)200, (byte)200, (byte)200, Convert.ToByte(mHintAlpha)),
                        0, Vector2.Zero, 1, SpriteEffects.None, 0);
                    ScreenManager.Instance.SpriteBatch.DrawString(mFont, mLine2, mHintPosition + new Vector2(0, 35), new Color((byte)200, (byte)200, (byte)200, Convert.ToByte(mHintAlpha)),
                        0, Vector2.Zero, 1, SpriteEffects.None, 0);
                }

                ScreenManager.Instance.SpriteBatch.End();
                
                base.Draw(gameTime);
            }
        }

        /// <summary>
        /// Runs on the worker thread. mGameScreen is written before the volatile mLoadComplete, so
        /// a main thread that sees the load as complete also sees the screen.
        /// </summary>
        public void LoadingThread()
        {
            this.mLoadComplete = false;
            GameScreen nextScreen = mLoadNextScreen.Invoke();
            nextScreen.ScreenManager = ScreenManager.Instance;
            BackgroundLoader.Instance.Pause();
            nextScreen.LoadGraphicsContent();
            BackgroundLoader.Instance.Resume();

            mGameScreen = nextScreen;
            mLoadComplete = true;
            // Starts the cross-fade from "Loading" to the prompt.
            mFadeOutPrev = true;
        }
        #endregion

        #region Hints

        //Specific group to pick from.
        void GetHint()
        {
            int groupIndex = 0;
            int hintIndex = 0;

            // A non-empty group name that exists picks only from that group. Otherwise a random
            // group is chosen first.
            if (mHintGroup != "" && mHintGroups.ContainsKey(mHintGroup))
            {
                hintIndex = Utility.RandomInt(0, mHintGroups[mHintGroup].Count - 1);
                mLine1 = mHintGroups[mHintGroup][hintIndex].Line1;
                mLine2 = mHintGroups[mHintGroup][hintIndex].Line2;
            }
            else
            {
                groupIndex = Utility.RandomInt(0, mHintGroups.Keys.Count - 1);
                int i = 0;
                string groupName = "";
                // Walks the dictionary keys to the randomly chosen position, because the keys
                // cannot be indexed directly.
                foreach (string key in mHintGroups.Keys)
                {
                    if (i == groupIndex)
                    {
                        groupName = key;
                        break;
                    }
                    i++;
                }
                hintIndex = Utility.RandomInt(0, mHintGroups[groupName].Count - 1);
                mLine1 = mHintGroups[groupName][hintIndex].Line1;
                mLine2 = mHintGroups[groupName][hintIndex].Line2;
            }
        }
        #endregion
    }
}
