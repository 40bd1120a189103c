/*
 * Shows a popup carousel of five unlocked concept-art images. Five draw slots 682 pixels apart
 * hold the selected image in the centre and two neighbours on each side; SwapTexture fills them
 * using wrapping indices. Left and right change mSelectedEntry, swap the slot textures at once and
 * start a 1000 ms slide, during which mUnlockAnimation moves the whole strip from one slot over
 * back to rest. Constructing the screen clears the art's new-unlock flag, and cancel exits.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using BRABEDOR.Framework;
using BRABEDOR.Screens;

namespace BRABEDOR.Screens
{
    class CaravanUnlockScreen3 : GameScreen
    {
        /// <summary>
        /// Index 0 to 4 of the centred image; it wraps in HandleInput.
        /// </summary>
        int mSelectedEntry = 0;
        SpriteFont mFontType;
                
        Vector2 mTextPos;
        Vector2 mTextPlacement;

        List<Texture2D> mUnlockTexture;
        Texture2D mLowerBar;

        Vector2 mLowerBarPos;
        Vector2 mDisplayPos;
        Vector2 mUnlockPos1;
        Vector2 mUnlockPos2;
        Vector2 mUnlockPos3;
        Vector2 mUnlockPos4;
        Vector2 mUnlockPos5;
        /// <summary>
        /// Horizontal offset added to all five slots during a slide; it is 0 at rest.
        /// </summary>
        Vector2 mUnlockAnimation;
        
        Texture2D mActiveUnlock1;
        Texture2D mActiveUnlock2;
        Texture2D mActiveUnlock3;
        Texture2D mActiveUnlock4;
        Texture2D mActiveUnlock5;

        string[] mTextArray = 
        {
            "CONCEPT ART 1/5",
            "CONCEPT ART 2/5",
            "CONCEPT ART 3/5",
            "CONCEPT ART 4/5",
            "CONCEPT ART 5/5"
        };
        string mText;

        Texture2D mArrow;
        Vector2 mArrow1;
        Vector2 mArrow2;
        Vector2 mArrowMid;
        float mArrowScale1;
        float mArrowScale2;
        float mArrowScaleForce;

        bool mAnimating = false;
        bool mAnimateRight = false;
        float mAnimateTime;

        ScreenItemPressBtoGoBack mBGoBack;

        /// <summary>
        /// Update stores the frame's milliseconds here and HandleInput reads them; being static,
        /// these values are shared by every instance.
        /// </summary>
        static float deltaTime = 0f;
        static float inputDelay = 0f;
        static Color titleColor = Color.White;

        public CaravanUnlockScreen3()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.4f);

            // Marked as a popup so the screens underneath stay drawn; Draw darkens them.
            IsPopup = true;

            mUnlockTexture = new List<Texture2D>();
            mLowerBarPos = new Vector2(0, 546);
            mDisplayPos = new Vector2(320, 80);
            mUnlockPos1 = new Vector2(-1044, 80);
            mUnlockPos2 = new Vector2(-362, 80);
            mUnlockPos3 = new Vector2(320, 80);
            mUnlockPos4 = new Vector2(1002, 80);
            mUnlockPos5 = new Vector2(1684, 80);
            mUnlockAnimation = new Vector2(0, 0);
            mText = mTextArray[0];            
            mTextPlacement = new Vector2(640, 632);
            mAnimateTime = 0f;

            mArrow1 = new Vector2(200, 632);
            mArrow2 = new Vector2(1080, 632);
            mArrowScale1 = 1f;
            mArrowScale2 = 1f;
            mArrowScaleForce = 0.01f;

            mBGoBack = new ScreenItemPressBtoGoBack();

            // Saves only when the flag was set.
            if (ProgressTracker.Instance.GetIsNewUnlocked(IsNewCaravanUnlock.UNLOCK3ART))
            {
                ProgressTracker.Instance.SetIsNewUnlock(IsNewCaravanUnlock.UNLOCK3ART, false);
                ProgressTracker.Instance.Save();
            }
        }

        public override void LoadGraphicsContent()
        {
            mFontType = ScreenManager.Content.Load<SpriteFont>("./font/bell");
            mUnlockTexture.Add(ScreenManager.Content.Load<Texture2D>("./texture/caravan/unlockart/unlockable-concepts_1"));
            mUnlockTexture.Add(ScreenManager.Content.Load<Texture2D>("./texture/caravan/unlockart/unlockable-concepts_2"));
            mUnlockTexture.Add(ScreenManager.Content.Load<Texture2D>("./texture/caravan/unlockart/unlockable-concepts_3"));
            mUnlockTexture.Add(ScreenManager.Content.Load<Texture2D>("./texture/caravan/unlockart/unlockable-concepts_4"));
            mUnlockTexture.Add(ScreenManager.Content.Load<Texture2D>("./texture/caravan/unlockart/unlockable-concepts_5"));
            mLowerBar = ScreenManager.Content.Load<Texture2D>("./texture/caravan/unlockart/concept_text_box");
            mArrow = ScreenManager.Content.Load<Texture2D>("./texture/caravan/unlockart/arrows");

            // This is the arrangement SwapTexture gives for entry 0: the two before it wrap to 3
            // and 4, followed by 0, 1 and 2.
            mActiveUnlock1 = mUnlockTexture[3];
            mActiveUnlock2 = mUnlockTexture[4];
            mActiveUnlock3 = mUnlockTexture[0];
            mActiveUnlock4 = mUnlockTexture[1];
            mActiveUnlock5 = mUnlockTexture[2];

            // Centres the caption on mTextPlacement by subtracting half its measured size.
            mTextPos = mTextPlacement - (mFontType.MeasureString(mText) * 0.5f);

            // The arrow origin is its centre, so the scaling pulses around that point.
            mArrowMid = new Vector2(mArrow.Width, mArrow.Height) * 0.5f;
            mBGoBack.Init(ScreenManager, new Vector2(1000, 670));

            base.LoadGraphicsContent();
        }


        void OnSelectEntry(int entryIndex)
        {
        }


        void OnCancel()
        {
            ExitScreen();
        }

        void QuitMessageBoxAccepted(object sender, EventArgs e)
        {
            // Returns to the main menu through the loading screen, which builds it with
            // LoadMainMenuScreen.
            LoadingScreen.Load(new LoadScreen(LoadMainMenuScreen), false, false, false, "");
        }

        GameScreen LoadMainMenuScreen()
        {
            return new MainMenuScreen();
        }

        public override void Draw(GameTime gameTime)
        {
            Color color = Utility.WhiteAlpha(TransitionAlpha);
            Color colorMain = new Color(200, 200, 200, (int)(TransitionAlpha));
            Color colorSub = new Color(128, 128, 128, (int)(TransitionAlpha));

            // TransitionAlpha runs from 0 to 255 here, as it is divided by byte.MaxValue below, so
            // the background darkens by up to two thirds.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            // Only the centre slot uses the full-colour tint; the four outer slots use the grey
            // colorSub.
            ScreenManager.SpriteBatch.Draw(mActiveUnlock1, mUnlockPos1 + mUnlockAnimation, colorSub);
            ScreenManager.SpriteBatch.Draw(mActiveUnlock2, mUnlockPos2 + mUnlockAnimation, colorSub);
            ScreenManager.SpriteBatch.Draw(mActiveUnlock3, mUnlockPos3 + mUnlockAnimation, color);
            ScreenManager.SpriteBatch.Draw(mActiveUnlock4, mUnlockPos4 + mUnlockAnimation, colorSub);
            ScreenManager.SpriteBatch.Draw(mActiveUnlock5, mUnlockPos5 + mUnlockAnimation, colorSub);

            ScreenManager.SpriteBatch.Draw(mLowerBar, mLowerBarPos, color);

            ScreenManager.SpriteBatch.DrawString(mFontType, mText, mTextPos, colorMain);

            // The left arrow is the same texture flipped horizontally.
            ScreenManager.SpriteBatch.Draw(mArrow, mArrow1, null, colorMain, 0f, mArrowMid, mArrowScale1, SpriteEffects.FlipHorizontally, 0f);
            ScreenManager.SpriteBatch.Draw(mArrow, mArrow2, null, colorMain, 0f, mArrowMid, mArrowScale2, SpriteEffects.None, 0f);

            mBGoBack.Draw(ScreenManager, ((float)TransitionAlpha) / byte.MaxValue);

            ScreenManager.SpriteBatch.End();
        }

        public override void HandleInput(InputState input)
        {
            if (inputDelay >= -1f)
            {
                inputDelay -= deltaTime;
            }

            if (inputDelay <= 1f)
            {
                // Left and right are ignored during a slide; cancel is not.
                if (!mAnimating)
                {
                    if (input.MenuLeft)
                    {
                        mSelectedEntry--;
                        mAnimating = true;
                        mAnimateRight = false;
                    }
                    // Pressing both in one frame leaves the index unchanged but still starts a
                    // rightward slide.
                    if (input.MenuRight)
                    {
                        mSelectedEntry++;
                        mAnimating = true;
                        mAnimateRight = true;
                    }
                    // The textures are swapped before the slide, so the strip starts one slot off
                    // and eases back; for example, after moving right from 0, the new centre image
                    // starts at x 1002, where it sat before.
                    if (mAnimating)
                    {
                        if (mSelectedEntry > 4)
                        {
                            mSelectedEntry = 0;
                        }
                        else if (mSelectedEntry < 0)
                        {
                            mSelectedEntry = 4;
                        }
                        SwapTexture();
                        mAnimateTime = 0f;
                        Framework.Sound.Instance.PlayCue("menu", "PageFlip");                        
                    }
                }

                if (input.MenuCancel)
                {
                    OnCancel();
                    Framework.Sound.Instance.PlayCue("menu", "MenuReject");
                }
            }
        }

        public override void Update(GameTime gameTime,
                                    bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            deltaTime = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // Pulses between about 1.0 and 1.3 in steps of 0.01 per Update, reversing when it
            // leaves that range; the speed depends on the frame rate, not on time.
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
                
                // The slide ends after 1000 ms and the offset snaps to 0.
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
                        // 682 is the slot spacing; subtracting the eased 0 to 682 moves the strip
                        // from one slot to the right back to rest.
                        mUnlockAnimation.X = (682f - MotionTweener.EaseInOutBack(mAnimateTime, 0, 682, 1000));
                    }
                    else
                    {
                        // Mirror of the rightward case, starting one slot to the left.
                        mUnlockAnimation.X = (-682f - MotionTweener.EaseInOutBack(mAnimateTime, 0, -682, 1000));
                    }
                }
            }

            mBGoBack.Update(deltaTime);


            // Passes false for coveredByOtherScreen whatever was received, so the base transition
            // logic treats this screen as uncovered.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        /// <summary>
        /// Fills the five slots with entries from selected-2 to selected+2, modulo 5, and updates
        /// the caption; for example, entry 4 gives 2, 3, 4, 0, 1, and entry 0 gives 3, 4, 0, 1, 2.
        /// </summary>
        void SwapTexture()
        {
            int temp = mSelectedEntry - 2;
            if (temp < 0)
            {
                // Only -2 or -1 can reach here, and adding 5 wraps them to 3 or 4.
                temp = 5 + temp;
            }
            mActiveUnlock1 = mUnlockTexture[temp];

            temp = mSelectedEntry - 1;
            if (temp < 0)
            {
                // Only -1 is possible here, so it wraps to the last entry.
                temp = 4;
            }
            mActiveUnlock2 = mUnlockTexture[temp];

            mActiveUnlock3 = mUnlockTexture[mSelectedEntry];
            mText = mTextArray[mSelectedEntry];
            mTextPos = mTextPlacement - (mFontType.MeasureString(mText) * 0.5f);

            temp = mSelectedEntry + 1;
            if (temp > 4)
            {
                temp = 0;
            }
            mActiveUnlock4 = mUnlockTexture[temp];

            temp = mSelectedEntry + 2;
            if (temp > 4)
            {
                // 5 or 6 wraps to 0 or 1.
                temp = temp - 5;
            }
            mActiveUnlock5 = mUnlockTexture[temp];
        }
    }
}
