/*
 * Shows four concept art pages as a popup carousel that the player pages through with left and
 * right. Five texture slots sit 682 pixels apart with the selected page in the middle. A page
 * change first reassigns the slots in SwapTexture, then Update slides all five by one shared
 * horizontal offset that returns to zero over 1000 ms. Update stores the frame time in the static
 * deltaTime, which HandleInput reads, and LoadGraphicsContent must run before any input because
 * the slots index the loaded texture list. Opening the screen clears the art's new-unlock flag.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using BRABEDOR.Framework;


namespace BRABEDOR.Screens
{
    class CaravanUnlockScreen2 : GameScreen
    {
        #region Fields
        /// <summary>
        /// Which concept art page are we displaying.
        /// </summary>
        int mSelectedEntry = 0;

        // Delta-time and delay for input
        static float deltaTime = 0f, inputDelay = 0f;
       

        /// <summary>
        /// Tint color for the unlocked features.
        /// </summary>
        static Color titleColor = Color.White;
        SpriteFont mFontType;

        /// <summary>
        /// Top-left corner of the caption, recomputed from mTextPlacement and the measured text so
        /// the caption stays centred on that point.
        /// </summary>
        Vector2 mTextPos;
        Vector2 mTextPlacement;

        /// <summary>
        /// Holds the four pages in load order; the slots and mTextArray are indexed with
        /// mSelectedEntry, whose wrap in HandleInput and SwapTexture assumes exactly four pages.
        /// </summary>
        List<Texture2D> mUnlockTexture;
        Texture2D mLowerBar;
        Vector2 mLowerBarPos;

        Vector2 mDisplayPos;

        /// <summary>
        /// Slot positions are 682 pixels apart with the third at the display position, so a
        /// one-step slide moves each page exactly onto its neighbour's place.
        /// </summary>
        Vector2 mUnlockPos1;
        Vector2 mUnlockPos2;
        Vector2 mUnlockPos3;
        Vector2 mUnlockPos4;
        Vector2 mUnlockPos5;
        /// <summary>
        /// Horizontal offset added to all five slots while a page change animates; zero at rest.
        /// </summary>
        Vector2 mUnlockAnimation;
        

        /// <summary>
        /// Textures for the five slots from left to right; the third is the selected page and the
        /// outer ones repeat pages because there are only four.
        /// </summary>
        Texture2D mActiveUnlock1;
        Texture2D mActiveUnlock2;
        Texture2D mActiveUnlock3;
        Texture2D mActiveUnlock4;
        Texture2D mActiveUnlock5;

        // Arrows
        Texture2D mArrow;
        Vector2 mArrow1;
        Vector2 mArrow2;
        Vector2 mArrowMid;
        float mArrowScale1;
        float mArrowScale2;
        /// <summary>
        /// Per-frame step of the arrow pulse; Update flips its sign at the scale bounds.
        /// </summary>
        float mArrowScaleForce;

        // Animator
        bool mAnimating;
        bool mAnimateRight;
        /// <summary>
        /// Milliseconds since the current slide began; the slide ends at 1000.
        /// </summary>
        float mAnimateTime;
        /// <summary>
        /// One caption per page, indexed by mSelectedEntry.
        /// </summary>
        string[] mTextArray = { "CONCEPT ART 1/4" , "CONCEPT ART 2/4", "CONCEPT ART 3/4" , "CONCEPT ART 4/4" };

        // B to go back
        ScreenItemPressBtoGoBack mBGoBack;

        string mText;
        #endregion


        /// <summary>
        /// Constructs the unlock screen
        /// </summary>
        public CaravanUnlockScreen2()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.4);

            // It should be a popup on top of the game screen
            IsPopup = true;

            mUnlockTexture = new List<Texture2D>();
            mLowerBarPos = new Vector2(0, 546);

            mDisplayPos = new Vector2(320, 80);

            mUnlockPos1 = new Vector2(-1044, 80);
            mUnlockPos2 = new Vector2(-362, 80);
            mUnlockPos3 = new Vector2(320, 80);
            mUnlockPos4 = new Vector2(1002, 80);
            mUnlockPos5 = new Vector2(1684, 80);
            mUnlockAnimation = new Vector2(0f);

            // Starts on the first caption to match entry 0; its centred position is computed once
            // the font is loaded.
            mText = mTextArray[0];
            mTextPlacement = new Vector2(640, 632);

            mAnimateTime = 0f;

            // Arrow
            mArrow1 = new Vector2(200, 632);
            mArrow2 = new Vector2(1080, 632 );
            mArrowScale1 = 1f;
            mArrowScale2 = 1f;
            mArrowScaleForce = 0.01f;
            mBGoBack = new ScreenItemPressBtoGoBack();

            // Opening the screen counts as seeing the unlock, so the flag is cleared and progress
            // saved only while it is still set, not on every visit.
            if (ProgressTracker.Instance.GetIsNewUnlocked(IsNewCaravanUnlock.UNLOCK2ART))
            {
                ProgressTracker.Instance.SetIsNewUnlock(IsNewCaravanUnlock.UNLOCK2ART, false);
                ProgressTracker.Instance.Save();
            }
        }

        /// <summary>
        /// Loads graphics content for this screen. This uses the shared ContentManager
        /// provided by the Game class, so the content will remain loaded forever.
        /// Whenever this screen is opened again and loads the same content,
        /// it will just get back another reference to the already loaded data.
        /// </summary>
        public override void LoadGraphicsContent()
        {
            ContentManager content = ScreenManager.Content;

            mFontType = content.Load<SpriteFont>("./font/bell");

            mUnlockTexture.Add(content.Load<Texture2D>("./texture/caravan/unlockart/environment_concepts_1"));
            mUnlockTexture.Add(content.Load<Texture2D>("./texture/caravan/unlockart/environment_concepts_2"));
            mUnlockTexture.Add(content.Load<Texture2D>("./texture/caravan/unlockart/environment_concepts_3"));
            mUnlockTexture.Add(content.Load<Texture2D>("./texture/caravan/unlockart/environment_concepts_4"));
            mLowerBar = content.Load<Texture2D>("./texture/caravan/unlockart/concept_text_box");
            mArrow = content.Load<Texture2D>("./texture/caravan/unlockart/arrows");

            // Seeds the slots as SwapTexture would for entry 0: two back wraps to 2, one back to
            // 3, then 0, 1 and 2.
            mActiveUnlock1 = mUnlockTexture[2];
            mActiveUnlock2 = mUnlockTexture[3];
            mActiveUnlock3 = mUnlockTexture[0];
            mActiveUnlock4 = mUnlockTexture[1];
            mActiveUnlock5 = mUnlockTexture[2];

            // Centres the caption on mTextPlacement; e.g. a caption measuring 200 by 30 lands at
            // (540, 617).
            mTextPos = mTextPlacement - (this.mFontType.MeasureString(mText) * 0.5f);
            // Arrow origin at the texture centre, so the pulsing scale in Draw grows and shrinks
            // around the arrow's middle.
            mArrowMid = new Vector2(mArrow.Width, mArrow.Height) * 0.5f;

            mBGoBack.Init(ScreenManager, new Vector2(1000f, 670));

            base.LoadGraphicsContent();
        }

        /// <summary>
        /// Event handler for when an entry is selected.
        /// </summary>
        void OnSelectEntry(int entryIndex)
        {
            
        }

        /// <summary>
        /// When the user cancels, close this screen.
        /// </summary>
        void OnCancel()
        {
            
            ExitScreen();
        }

        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to quit" message box. This uses the loading screen to
        /// transition from the game back to the main menu screen.
        /// </summary>
        void QuitMessageBoxAccepted(object sender, EventArgs e)
        {
            LoadingScreen.Load(new LoadScreen(LoadMainMenuScreen), false, false, false, "");
        }

        /// <summary>
        /// Load the sreen with the main menu screen in the background
        /// </summary>
        GameScreen LoadMainMenuScreen()
        {
            return new MainMenuScreen();
        }

        /// <summary>
        /// Draws the concept art pages, the caption and the arrows
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Every colour carries TransitionAlpha so the whole screen fades with the transition.
            Color cFadeWhite = Utility.WhiteAlpha(TransitionAlpha);
            Color cFadeLightGray = new Color((byte)200, (byte)200, (byte)200, TransitionAlpha);
            Color cFadeDarkGray = new Color((byte)128, (byte)128, (byte)128 , TransitionAlpha);

            // Darkens the screens behind to two thirds of the transition alpha, e.g. 170 when
            // fully on at 255.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            //Draw unlock
            
            ScreenManager.SpriteBatch.Draw(mActiveUnlock1, mUnlockPos1 + mUnlockAnimation, cFadeDarkGray);
            ScreenManager.SpriteBatch.Draw(mActiveUnlock2, mUnlockPos2 + mUnlockAnimation, cFadeDarkGray);
            // Only the middle slot is drawn at full white; its neighbours are dimmed to mid-gray.
            ScreenManager.SpriteBatch.Draw(mActiveUnlock3, mUnlockPos3 + mUnlockAnimation, cFadeWhite);
            ScreenManager.SpriteBatch.Draw(mActiveUnlock4, mUnlockPos4 + mUnlockAnimation, cFadeDarkGray);
            ScreenManager.SpriteBatch.Draw(mActiveUnlock5, mUnlockPos5 + mUnlockAnimation, cFadeDarkGray);

            ScreenManager.SpriteBatch.Draw(mLowerBar, mLowerBarPos, cFadeWhite);
            ScreenManager.SpriteBatch.DrawString(mFontType, mText, mTextPos, cFadeLightGray);
           
            // Animate the arrows
            ScreenManager.SpriteBatch.Draw(mArrow, mArrow1, null, cFadeLightGray, 0f, mArrowMid, mArrowScale1, SpriteEffects.FlipHorizontally,0.0f);
            // The left arrow is the same texture mirrored; both use the pulsing scale from Update.
            ScreenManager.SpriteBatch.Draw(mArrow, mArrow2, null, cFadeLightGray, 0f, mArrowMid, mArrowScale2, SpriteEffects.None, 0f);
            // The back prompt takes alpha as 0 to 1 rather than 0 to 255, hence the division.
            mBGoBack.Draw(ScreenManager, TransitionAlpha / 255f);
           

            ScreenManager.SpriteBatch.End();
        }

        /// <summary>
        /// Handle user input
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // To prevent different next/previous page speeds
            if (inputDelay >= -1f)
            {
                // deltaTime holds the last frame's milliseconds from Update; the countdown stops
                // once below -1, and input is read only while the value is at most 1.
                inputDelay -= deltaTime;
            }
            if (inputDelay <= 1f)
            {
                // Page changes are ignored until the running slide finishes, so the slots are
                // never reassigned mid-slide.
                if (!mAnimating)
                {
                    // Menu Left Page
                    if (input.MenuLeft)
                    {
                        mSelectedEntry--;

                        mAnimating = true;
                        // The flag picks the sign of the slide offset in Update.
                        mAnimateRight = false;

                    }
                    // Menu Right Page
                    if (input.MenuRight)
                    {
                        mSelectedEntry++;

                        mAnimating = true;
                        mAnimateRight = true ;
                    }

                    // Play animation
                    if (mAnimating)
                    {
                        // The index wraps within 0 to 3 before SwapTexture uses it, e.g. right
                        // from the fourth page (index 3) goes to index 0.
                        if (mSelectedEntry > 3)
                        {
                            mSelectedEntry = 0;
                        }
                        else if (mSelectedEntry < 0)
                        {
                            mSelectedEntry = 3;
                        }

                        SwapTexture();                          
                        // Restarts the slide clock that Update advances.
                        mAnimateTime = 0f;
                        Sound.Instance.PlayCue("menu", "PageFlip");
                    }
                    
                }
               


                // Back button/B button
                if (input.MenuCancel)
                {
                    // Cancel is read even during a slide and closes the screen at once.
                    OnCancel();
                    Sound.Instance.PlayCue("menu", "MenuReject");
                }

                
            }
        }

        /// <summary>
        /// Updates unlock screen
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Stored in the static field for HandleInput and used here as milliseconds.
            deltaTime = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // The pulse steps by 0.01 per frame, not per millisecond, so its speed follows the
            // frame rate; it turns back once the scale passes 1.3 or drops under 1, so it can pass
            // each bound by one step.
            mArrowScale1 += mArrowScaleForce;
            if (mArrowScale1 > 1.3f)
            {
                mArrowScaleForce = -mArrowScaleForce;
            }
            else if (mArrowScale1 < 1f)
            {
                mArrowScaleForce = -mArrowScaleForce;
            }
          
            mArrowScale2 = mArrowScale1;

            

            if (mAnimating)
            {
                mAnimateTime += deltaTime;
                // When the slide ends the offset snaps to zero so the pages rest exactly on their
                // slot positions.
                if (mAnimateTime >= 1000f)
                {
                    mAnimating = false;
                    mAnimateTime = 0f;
                    mUnlockAnimation.X = 0f;
                }
                else
                {
                    if (mAnimateRight)
                    {
                        // The new page is already in the middle slot, so the offset starts at +682
                        // to draw it where it stood before the swap; if the ease runs from 0 at
                        // time 0 to 682 at 1000 ms, the offset falls to 0 and the pages slide
                        // left.
                        mUnlockAnimation.X = (682 - MotionTweener.EaseInOutBack(mAnimateTime, 0, 682, 1000));
                    }
                    else
                    {
                        // Mirror case for a left move: the offset starts at -682 and rises toward
                        // 0, sliding the pages right.
                        mUnlockAnimation.X = (-682 - MotionTweener.EaseInOutBack(mAnimateTime, 0, -682, 1000));
                    }
                    
                }
                
            }
            mBGoBack.Update(deltaTime);
            // Passes false for coveredByOtherScreen, so the base update is never told this screen
            // is covered.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        /// <summary>
        /// Reassigns the five slots around mSelectedEntry, which must already be within 0 to 3, and
        /// recentres the caption; for entry 1 the slots get pages 3, 0, 1, 2, 3, and for entry 3
        /// they get 1, 2, 3, 0, 1.
        /// </summary>
        void SwapTexture()
        {

            int imageIndex = mSelectedEntry - 2;
            if (imageIndex < 0)
            {
                // Two back from entry 0 or 1 wraps forward, e.g. 0 - 2 = -2 becomes 2.
                imageIndex = 4 + imageIndex;
            }
            mActiveUnlock1 = mUnlockTexture[imageIndex];

            imageIndex = mSelectedEntry - 1;
            if (imageIndex < 0)
            {
                // Only -1 can occur here, which wraps to the last page.
                imageIndex = 3;
            }
            mActiveUnlock2 = mUnlockTexture[imageIndex];

            // Middle
            mActiveUnlock3 = mUnlockTexture[mSelectedEntry];
            mText = mTextArray[mSelectedEntry];
            mTextPos = mTextPlacement - (this.mFontType.MeasureString(mText) * 0.5f);

            imageIndex = mSelectedEntry + 1;
            if (imageIndex > 3)
            {
                imageIndex = 0;
            }
            mActiveUnlock4 = mUnlockTexture[imageIndex];

            imageIndex = mSelectedEntry + 2;
            if (imageIndex > 3)
            {
                // Two ahead from entry 2 or 3 wraps back, e.g. 3 + 2 = 5 becomes 1.
                imageIndex = imageIndex - 4;
            }
            mActiveUnlock5 = mUnlockTexture[imageIndex];

            

        }
    }
}
