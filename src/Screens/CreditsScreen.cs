/*
 * Credits pop-up that shows a sideways carousel of six pictures, five slots at a time, with the
 * centre one at full brightness. Left, right or a countdown moves the selection.
 * UpdateUnlockTexture then reassigns all five slot textures at once, and Update slides the whole
 * strip by one slot width with an eased offset so the change reads as a page turn. Pulsing arrows,
 * a text bar and a back prompt are drawn on top, and cancel closes the screen.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using BRABEDOR.Framework;

namespace BRABEDOR.Screens
{
    class CreditsScreen : GameScreen
    {
        /// <summary>
        /// These are static, so all instances share the last frame time and the input delay.
        /// </summary>
        static float deltaTime = 0;
        static float inputDelay = 0;
        static Color titleColor = Color.White;

        private SpriteFont mFontType;

        // Portrait
        private List<Texture2D> mUnlockTexture;
        private Texture2D mLowerBar;
        private Vector2 mLowerBarPos;

        private Vector2 mDisplayPos;

        /// <summary>
        /// Slots are 682 pixels apart, with the third at mDisplayPos, so two slots lie on each side
        /// of the centre.
        /// </summary>
        private Vector2 mUnlockPos1;
        private Vector2 mUnlockPos2;
        private Vector2 mUnlockPos3;
        private Vector2 mUnlockPos4;
        private Vector2 mUnlockPos5;
        /// <summary>
        /// X offset added to every slot when drawing. It is nonzero only while a slide runs.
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
        /// Change in arrow scale per update. Its sign flips to make the arrows pulse.
        /// </summary>
        private float mArrowScaleForce;

        private bool mAnimating;
        private bool mAnimateRight;
        private float mAnimateTime;

        /// <summary>
        /// Milliseconds left before the carousel flips right on its own.
        /// </summary>
        private float mAutoAnimateTime;
        private int mSelectedEntry = 0;
        private Vector2 mTextPlacement;
        private ScreenItemPressBtoGoBack mBGoBack;

        public CreditsScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.4);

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

            mTextPlacement = new Vector2(640, 632);

            mAnimateTime = 0;

            mAutoAnimateTime = 6000;

            mArrow1 = new Vector2(200, 632);
            mArrow2 = new Vector2(1080, 632);
            mArrowScale1 = 1.0f;
            mArrowScale2 = 1.0f;
            mArrowScaleForce = 0.01f;

            mBGoBack = new ScreenItemPressBtoGoBack();
        }

        public override void LoadGraphicsContent()
        {
            mFontType = ScreenManager.Content.Load<SpriteFont>("./font/bell");

            // Three pictures are added twice, giving six entries, which the modulo-6 wrap in
            // UpdateUnlockTexture relies on.
            mUnlockTexture.Add(ScreenManager.Content.Load<Texture2D>("./texture/credits/credits_1"));
            mUnlockTexture.Add(ScreenManager.Content.Load<Texture2D>("./texture/credits/credits_2"));
            mUnlockTexture.Add(ScreenManager.Content.Load<Texture2D>("./texture/credits/credits3"));
            mUnlockTexture.Add(ScreenManager.Content.Load<Texture2D>("./texture/credits/credits_1"));
            mUnlockTexture.Add(ScreenManager.Content.Load<Texture2D>("./texture/credits/credits_2"));
            mUnlockTexture.Add(ScreenManager.Content.Load<Texture2D>("./texture/credits/credits3"));
            mLowerBar = ScreenManager.Content.Load<Texture2D>("./texture/caravan/unlockart/concept_text_box");
            mArrow = ScreenManager.Content.Load<Texture2D>("./texture/caravan/unlockart/arrows");


            // These match what UpdateUnlockTexture gives for selection 0: two back wraps to 4 and
            // 5, then 0, 1 and 2.
            mActiveUnlock1 = mUnlockTexture[4];
            mActiveUnlock2 = mUnlockTexture[5];
            mActiveUnlock3 = mUnlockTexture[0];
            mActiveUnlock4 = mUnlockTexture[1];
            mActiveUnlock5 = mUnlockTexture[2];

            // Centre of the arrow texture, used as the draw origin so the arrows scale around
            // their middle.
            mArrowMid = new Vector2(mArrow.Width, mArrow.Height) * 0.5f;

            mBGoBack.Init(ScreenManager, new Vector2(640, 630));

            base.LoadGraphicsContent();
        }

        public override void HandleInput(InputState input)
        {
            // The delay is only lowered here and stops once below -1.
            if (inputDelay >= -1.0f)
            {
                inputDelay -= deltaTime;
            }

            if (inputDelay <= 1.0f)
            {
                if (!mAnimating)
                {
                    if (input.MenuLeft)
                    {
                        mSelectedEntry--;

                        mAnimating = true;
                        mAnimateRight = false;
                        // A manual move holds off the automatic flip for 12 seconds instead of 6.
                        mAutoAnimateTime = 12000;
                    }

                    if (input.MenuRight)
                    {
                        mSelectedEntry++;

                        mAnimating = true;
                        mAnimateRight = true;
                        mAutoAnimateTime = 12000;
                    }

                    if (mAnimating)
                    {
                        // Wraps the selection into 0..5 before it is used as a list index.
                        if (mSelectedEntry > 5)
                            mSelectedEntry = 0;
                        else if (mSelectedEntry < 0)
                            mSelectedEntry = 5;

                        UpdateUnlockTexture();

                        // Restarts the slide from its first frame.
                        mAnimateTime = 0;

                        Sound.Instance.PlayCue("menu", "PageFlip");
                    }
                }

                // Cancel is checked even while a slide is running.
                if (input.MenuCancel)
                {
                    ExitScreen();
                    Sound.Instance.PlayCue("menu", "MenuReject");
                }
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            deltaTime = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // Scale moves 0.01 per update and reverses once it passes 1.3 or drops below 1.0, so
            // it swings roughly between those values. Both arrows use the same scale.
            mArrowScale1 += mArrowScaleForce;
            if (mArrowScale1 > 1.3)
                mArrowScaleForce = -mArrowScaleForce;
            else if (mArrowScale1 < 1.0)
                mArrowScaleForce = -mArrowScaleForce;

            mArrowScale2 = mArrowScale1;

            // Counts down during slides too, but a flip fires only when no slide is running, and
            // it then rearms to 6 seconds.
            mAutoAnimateTime -= deltaTime;
            if (!mAnimating && mAutoAnimateTime <= 0.0f)
            {
                mAutoAnimateTime = 6000;
                FlipRight();
            }

            if (mAnimating)
            {
                mAnimateTime += deltaTime;

                // A slide lasts 1000 ms. At the end the offset snaps to 0, so the strip lands
                // exactly on the slot positions.
                if (mAnimateTime >= 1000)
                {
                    mAnimating = false;
                    mAnimateTime = 0;

                    mUnlockAnimation.X = 0;
                }
                else
                {
                    if (mAnimateRight)
                    {

                        // The textures have already shifted one slot left. Starting the strip 682
                        // pixels to the right therefore keeps each picture where it was, so the
                        // new centre is first drawn at 320+682=1002, the old right slot. The
                        // offset is 682 minus the tween value, and the tween is given start 0 and
                        // change 682 over 1000 ms.
                        mUnlockAnimation.X = (682) - MotionTweener.EaseInOutBack(mAnimateTime, 0, 682, 1000);
                    }
                    else
                    {
                        // Mirror of the right slide. The strip starts 682 pixels to the left, so
                        // the new centre is first drawn at -362, where its old left neighbour was.
                        mUnlockAnimation.X = (-682) - MotionTweener.EaseInOutBack(mAnimateTime, 0, -682, 1000);
                    }
                }
            }

            mBGoBack.Update(deltaTime);

            // Passing false keeps this screen updating as if nothing covered it.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        public override void Draw(GameTime gameTime)
        {
            Color tColor = Utility.WhiteAlpha(TransitionAlpha);
            // Arrows are light grey and side pictures mid grey, both faded with the transition;
            // the centre picture uses full white.
            Color tArrowColor = new Color(200, 200, 200, (int)(TransitionAlpha));
            Color tHalfColor = new Color(128, 128, 128, (int)(TransitionAlpha));

            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            // Slot positions never change; only the shared mUnlockAnimation offset moves the
            // pictures.
            ScreenManager.SpriteBatch.Draw(mActiveUnlock1, mUnlockPos1 + mUnlockAnimation, tHalfColor);
            ScreenManager.SpriteBatch.Draw(mActiveUnlock2, mUnlockPos2 + mUnlockAnimation, tHalfColor);
            ScreenManager.SpriteBatch.Draw(mActiveUnlock3, mUnlockPos3 + mUnlockAnimation, tColor);
            ScreenManager.SpriteBatch.Draw(mActiveUnlock4, mUnlockPos4 + mUnlockAnimation, tHalfColor);
            ScreenManager.SpriteBatch.Draw(mActiveUnlock5, mUnlockPos5 + mUnlockAnimation, tHalfColor);

            ScreenManager.SpriteBatch.Draw(mLowerBar, mLowerBarPos, tColor);
            ScreenManager.SpriteBatch.Draw(mArrow, mArrow1, null, tArrowColor, 0, mArrowMid, mArrowScale1, SpriteEffects.FlipHorizontally, 0);
            ScreenManager.SpriteBatch.Draw(mArrow, mArrow2, null, tArrowColor, 0, mArrowMid, mArrowScale2, SpriteEffects.None, 0);

            // The prompt gets the transition alpha scaled to 0..1.
            mBGoBack.Draw(ScreenManager, TransitionAlpha / 255.0f);

            ScreenManager.SpriteBatch.End();
        }

        GameScreen LoadMainMenuScreen()
        {
            return new MainMenuScreen();
        }

        private void UpdateUnlockTexture()
        {
            // Neighbour indices wrap by adding or subtracting 6. With selection 1, two back is -1,
            // which becomes 5; with selection 5, two ahead is 7, which becomes 1.
            int index = mSelectedEntry - 2;
            if (index < 0)
                index = 6 + index;

            mActiveUnlock1 = mUnlockTexture[index];

            index = mSelectedEntry - 1;
            if (index < 0)
                index = 6 + index;

            mActiveUnlock2 = mUnlockTexture[index];

            mActiveUnlock3 = mUnlockTexture[mSelectedEntry];

            index = mSelectedEntry + 1;
            if (index > 5)
                index -= 6;
            mActiveUnlock4 = mUnlockTexture[index];

            index = mSelectedEntry + 2;
            if (index > 5)
                index -= 6;
            mActiveUnlock5 = mUnlockTexture[index];
        }

        /// <summary>
        /// Same steps as a right press in HandleInput, but it leaves mAutoAnimateTime alone; Update
        /// resets that before calling here.
        /// </summary>
        private void FlipRight()
        {
            mAnimating = true;
            mAnimateRight = true;

            mSelectedEntry++;

            if (mSelectedEntry > 5)
                mSelectedEntry = 0;
            else if (mSelectedEntry < 0)
                mSelectedEntry = 5;

            UpdateUnlockTexture();

            mAnimateTime = 0;

            Sound.Instance.PlayCue("menu", "PageFlip");
        }

    }
}
