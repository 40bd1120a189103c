/*
 * A popup gallery that shows four concept art images in a sliding strip of five slots. The
 * selected image sits in the centre at full brightness, with the two before and the two after it
 * dimmed on either side, wrapping around the list. Left and right input move the selection,
 * SwapTexture refills the slots and caption at once, and Update then slides the strip over one
 * second with an eased offset so the change looks continuous. New moves wait until that slide
 * ends. Cancel closes the screen, and opening it clears and saves the new-unlock flag for this
 * art.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using BRABEDOR.Framework;

namespace BRABEDOR.Screens
{
    class CaravanUnlockScreen1 : GameScreen
    {
        /// <summary>
        /// Static, so it is shared by every instance and kept between openings. Update stores the
        /// last frame's milliseconds here, and HandleInput reads it.
        /// </summary>
        private static float deltaTime = 0.0f;
        /// <summary>
        /// HandleInput counts this down by deltaTime until it passes -1 and accepts input whenever
        /// it is at most 1; it starts at 0.
        /// </summary>
        private static float inputDelay = 0.0f;
        private static Color titleColor = Color.White;
        private int mSelectedEntry;
        private SpriteFont mFontType;

        private Vector2 mTextPos;
        private Vector2 mTextPlacement; 
        private List<Texture2D> mUnlockTexture;

        private Texture2D mLowerBar;
        private Vector2 mLowerBarPos;

        private Vector2 mDisplayPos;
        /// <summary>
        /// The slots are 682 px apart (320 + 362), with slot 3 at x 320 as the centre.
        /// </summary>
        private Vector2 mUnlockPos1;
        private Vector2 mUnlockPos2;
        private Vector2 mUnlockPos3;
        private Vector2 mUnlockPos4;
        private Vector2 mUnlockPos5;
        /// <summary>
        /// A horizontal offset added to every slot while sliding; it is 0 at rest.
        /// </summary>
        private Vector2 mUnlockAnimation;

        private Texture2D mActiveUnlock1;
        private Texture2D mActiveUnlock2;
        private Texture2D mActiveUnlock3;
        private Texture2D mActiveUnlock4;
        private Texture2D mActiveUnlock5;

        private Texture2D mArrow;
        private Vector2 mArrow1;
        private Vector2 mArrow2;
        private Vector2 mArrowMid;
        private float mArrowScale1;
        private float mArrowScale2;
        /// <summary>
        /// The per-frame change in arrow scale; its sign flips at the ends, so the arrows pulse
        /// between about 1.0 and 1.3.
        /// </summary>
        private float mArrowScaleForce;

        private bool mAnimating;
        private bool mAnimateRight;
        private float mAnimateTime;

        private ScreenItemPressBtoGoBack mBGoBack;

        private string mText;
        /// <summary>
        /// Captions are indexed like mUnlockTexture, so both must keep the same length and order.
        /// </summary>
        private string[] mTextArray = {"CONCEPT ART 1/4", "CONCEPT ART 2/4", "CONCEPT ART 3/4", "CONCEPT ART 4/4"};

        public CaravanUnlockScreen1()
        {
            TransitionOnTime = System.TimeSpan.FromSeconds(0.5f);
            TransitionOffTime = System.TimeSpan.FromSeconds(0.4f);

            IsPopup = true;
            mUnlockTexture = new List<Texture2D>();
            mLowerBarPos = new Vector2(0, 546.0f);
            mDisplayPos = new Vector2(320.0f, 80.0f);
            mUnlockPos1 = new Vector2(-1044.0f, 80.0f);
            mUnlockPos2 = new Vector2(-362.0f, 80.0f);
            mUnlockPos3 = new Vector2(320.0f, 80.0f);
            mUnlockPos4 = new Vector2(1002.0f, 80.0f);
            mUnlockPos5 = new Vector2(1684.0f, 80.0f);
            mUnlockAnimation = new Vector2(0,0);
            mText = mTextArray[0];
            mTextPlacement = new Vector2(640.0f, 632.0f);
            mAnimateTime = 0;
            mArrow1 = new Vector2(200.0f, 632.0f);
            mArrow2 = new Vector2(1080.0f, 632.0f);
            mArrowScale1 = 1.0f;
            mArrowScale2 = 1.0f;
            mArrowScaleForce = 0.01f;
            mBGoBack = new ScreenItemPressBtoGoBack();

            // The flag is cleared and saved only when it is set, so reopening the screen does not
            // save again.
            if (ProgressTracker.Instance.GetIsNewUnlocked(IsNewCaravanUnlock.UNLOCK1ART))
            {
                ProgressTracker.Instance.SetIsNewUnlock(IsNewCaravanUnlock.UNLOCK1ART, false);
                ProgressTracker.Instance.Save();
            }
        }

        public override void LoadGraphicsContent()
        {
            mFontType = this.ScreenManager.Content.Load<SpriteFont>("./font/bell");
            mUnlockTexture.Add(this.ScreenManager.Content.Load<Texture2D>("./texture/caravan/unlockart/character_concept_dresdan"));
            mUnlockTexture.Add(this.ScreenManager.Content.Load<Texture2D>("./texture/caravan/unlockart/character_concept_morpho"));
            mUnlockTexture.Add(this.ScreenManager.Content.Load<Texture2D>("./texture/caravan/unlockart/character_concept_mysty"));
            mUnlockTexture.Add(this.ScreenManager.Content.Load<Texture2D>("./texture/caravan/unlockart/character_concept_slinky"));

            mLowerBar = this.ScreenManager.Content.Load<Texture2D>("./texture/caravan/unlockart/concept_text_box");
            mArrow = this.ScreenManager.Content.Load<Texture2D>("./texture/caravan/unlockart/arrows");
           
            // These match what SwapTexture gives for selection 0: the slots hold indices 2, 3, 0,
            // 1, 2, since 0 - 2 wraps to 4 - 2 = 2.
            mActiveUnlock1 = mUnlockTexture[2];
            mActiveUnlock2 = mUnlockTexture[3];
            mActiveUnlock3 = mUnlockTexture[0];
            mActiveUnlock4 = mUnlockTexture[1];
            mActiveUnlock5 = mUnlockTexture[2];

            // Subtracting half the measured size centres the caption on mTextPlacement.
            mTextPos = mTextPlacement - mFontType.MeasureString(mText) * 0.5f;
            mArrowMid = new Vector2(mArrow.Width, mArrow.Height) * 0.5f;

            mBGoBack.Init(this.ScreenManager, new Vector2(1000.0f, 670.0f));

            base.LoadGraphicsContent();
        }

        void OnSelectEntry(int entryIndex)
        {
        }

        void OnCancel()
        {
            ExitScreen();
        }

        void QuitMessageBoxAccepted(object sender, System.EventArgs e)
        {
            LoadingScreen.Load(new LoadScreen(LoadMainMenuScreen), false, false, false, "");
        }

        GameScreen LoadMainMenuScreen()
        {
            return new MainMenuScreen();
        }

        public override void Draw(GameTime gameTime)
        {
            Color normalColor = Utility.WhiteAlpha(TransitionAlpha);
            Color notImportantColor = new Color((byte)200, (byte)200, (byte)200, TransitionAlpha);
            Color notImportantColorAlpha = new Color((byte)128, (byte)128, (byte)128, TransitionAlpha);
            // The screens behind are darkened to two thirds of the transition alpha.
            this.ScreenManager.FadeBackBufferToBlack( TransitionAlpha * 2 / 3);

            this.ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            // Only the centre slot is drawn in full white; the side slots use grey 128 to dim
            // them, and every colour fades with TransitionAlpha.
            this.ScreenManager.SpriteBatch.Draw(mActiveUnlock1, mUnlockPos1 + mUnlockAnimation, notImportantColorAlpha);
            this.ScreenManager.SpriteBatch.Draw(mActiveUnlock2, mUnlockPos2 + mUnlockAnimation, notImportantColorAlpha);
            this.ScreenManager.SpriteBatch.Draw(mActiveUnlock3, mUnlockPos3 + mUnlockAnimation, normalColor);
            this.ScreenManager.SpriteBatch.Draw(mActiveUnlock4, mUnlockPos4 + mUnlockAnimation, notImportantColorAlpha);
            this.ScreenManager.SpriteBatch.Draw(mActiveUnlock5, mUnlockPos5 + mUnlockAnimation, notImportantColorAlpha);

            this.ScreenManager.SpriteBatch.Draw(mLowerBar, mLowerBarPos, normalColor);
            this.ScreenManager.SpriteBatch.DrawString(mFontType, mText, mTextPos, notImportantColor);

            // Both arrows share one texture; the left one is flipped to point the other way.
            this.ScreenManager.SpriteBatch.Draw(mArrow, mArrow1, null, notImportantColor, 0.0f, mArrowMid, mArrowScale1, SpriteEffects.FlipHorizontally, 0.0f);
            this.ScreenManager.SpriteBatch.Draw(mArrow, mArrow2, null, notImportantColor, 0.0f, mArrowMid, mArrowScale2, SpriteEffects.None, 0.0f);
            mBGoBack.Draw(this.ScreenManager, TransitionAlpha / 255.0f);
            this.ScreenManager.SpriteBatch.End();
        }

        public override void HandleInput(InputState input)
        {
            if (inputDelay >= -1.0f)
            {
                inputDelay -= deltaTime;
            }

            if (inputDelay <= 1.0f)
            {
                // New moves wait until the current slide ends, but cancel below is checked even
                // mid-slide.
                if (!mAnimating)
                {
                    if (input.MenuLeft)
                    {
                        mSelectedEntry--;
                        mAnimating = true;
                        mAnimateRight = false;
                    }
                    // Pressing both directions in the same frame leaves the index unchanged, but
                    // the slide still plays rightward because this branch sets mAnimateRight last.
                    if (input.MenuRight)
                    {
                        mSelectedEntry++;
                        mAnimating = true;
                        mAnimateRight = true;
                    }

                    if (mAnimating)
                    {
                        // Wraps in both directions: moving right from 3 gives 0, and moving left
                        // from 0 gives 3.
                        if (mSelectedEntry > (mUnlockTexture.Count - 1))
                        {
                            mSelectedEntry = 0;
                        }
                        else if (mSelectedEntry < 0)
                        {
                            mSelectedEntry = mUnlockTexture.Count - 1;
                        }

                        // The slots and caption change immediately, and Update's sliding offset
                        // then hides the jump.
                        SwapTexture();

                        mAnimateTime = 0;
                        Sound.Instance.PlayCue("menu", "PageFlip");
                    }
                }
                if (input.MenuCancel)
                {
                    OnCancel();
                    Sound.Instance.PlayCue("menu", "MenuReject");
                }
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                             bool coveredByOtherScreen)
        {
            deltaTime = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // The pulse advances per frame, not per millisecond, so its speed follows the frame
            // rate: at 0.01 per frame it takes about 30 frames each way.
            mArrowScale1 += mArrowScaleForce;

            if (mArrowScale1 > 1.3f)
            {
                mArrowScaleForce = -mArrowScaleForce;
            }
            else if (mArrowScale1 < 1.0f)
            {
                mArrowScaleForce = -mArrowScaleForce;
            }
            mArrowScale2 = mArrowScale1;

            if (mAnimating)
            {
                mAnimateTime += deltaTime;

                // After 1000 ms the slide ends and the offset is set to exactly 0.
                if (mAnimateTime >= 1000)
                {
                    mAnimating = false;
                    mAnimateTime = 0;
                    mUnlockAnimation.X = 0;
                }
                else
                {
                    // The textures are already swapped, so the offset is the slot spacing (682 px)
                    // minus the eased progress. This lets the new centre image be drawn from where
                    // it sat before, x 1002 when moving right, back to x 320.
                    if (mAnimateRight)
                    {
                        mUnlockAnimation.X = (320.0f + 362) - MotionTweener.EaseInOutBack(mAnimateTime, 0, 320.0f + 362, 1000.0f);
                    }
                    else
                    {
                        mUnlockAnimation.X = (-320.0f - 362) - MotionTweener.EaseInOutBack(mAnimateTime, 0, -320.0f - 362, 1000.0f);
                    }
                }
            }

            mBGoBack.Update(deltaTime);

            // The base is always told the screen is not covered.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        /// <summary>
        /// Fills the five slots with indices selected - 2 through selected + 2, wrapping with
        /// Count. A single step past either end lands on Count - 1 or 0. Example, selection 3 of 4:
        /// the slots get 1, 2, 3, 0 and 5 - 4 = 1. With fewer than two textures the ±2 indices
        /// would fall outside the list.
        /// </summary>
        void SwapTexture()
        {
            int tmp = mSelectedEntry - 2;
            if (tmp < 0)
            {
                tmp = ((mUnlockTexture.Count) + tmp);
            }
            mActiveUnlock1 = mUnlockTexture[tmp];

            tmp = mSelectedEntry - 1;
            if (tmp < 0)
            {
                tmp = (mUnlockTexture.Count - 1);
            }
            mActiveUnlock2 = mUnlockTexture[tmp];
            mActiveUnlock3 = mUnlockTexture[mSelectedEntry];
            // The caption is re-centred each time because its measured width can change.
            mText = mTextArray[mSelectedEntry];
            mTextPos = mTextPlacement - mFontType.MeasureString(mText) * 0.5f;

            tmp = mSelectedEntry + 1;
            if (tmp > (mUnlockTexture.Count - 1))
            {
                tmp = 0;
            }
            mActiveUnlock4 = mUnlockTexture[tmp];

            tmp = mSelectedEntry + 2;
            if (tmp > (mUnlockTexture.Count - 1))
            {
                tmp = tmp - (mUnlockTexture.Count);
            }
            mActiveUnlock5 = mUnlockTexture[tmp];
        }
    }
}
