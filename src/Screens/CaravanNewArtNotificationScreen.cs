/*
 * Defines two full-screen overlays. CaravanNewArtNotificationScreen runs a three-phase animation
 * held in mState, with mTime in milliseconds: phase 0 slides two border arrows in and fades the
 * art in over 500 ms, phase 1 waits for a select press, and phase 2 slides the arrows on and fades
 * out over 500 ms before exiting. It sets CaravanRankupScreen.mActive while it is shown and clears
 * it on exit. BuyScreen offers buying the game or continuing, and lets cancel close it only after
 * five seconds have passed since its transition-in ended.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using BRABEDOR.Framework;

namespace BRABEDOR.Screens
{
    public class CaravanNewArtNotificationScreen : GameScreen
    {
        /// <summary>
        /// 0 means entering, 1 means waiting for select, and 2 means leaving; only HandleInput
        /// moves the state from 1 to 2.
        /// </summary>
        int mState;

        Texture2D mBacking;
        Texture2D mArrow;
        Texture2D mNewArt;
        
        Vector2 mBackingPos;
        Vector2 mArrow1Pos;
        Vector2 mArrow2Pos;
        /// <summary>
        /// Horizontal slide applied to both arrows, in opposite directions.
        /// </summary>
        Vector2 mArrowOffset;
        Vector2 mNewArtPos;
        
        float mTime;
        float mAlpha;

        ScreenItemPressAtoContiune mContinueA;

        public CaravanNewArtNotificationScreen()
        {
            // Cleared only when phase 2 finishes and the screen exits.
            CaravanRankupScreen.mActive = true;
            mState = 0;
            mTime = 0f;
            mBackingPos = new Vector2(0, 270);
            mArrow1Pos = new Vector2(-62, 191);
            mArrow2Pos = new Vector2(1342, 529);
            mArrowOffset = new Vector2(0, 0);
            mNewArtPos = new Vector2(680, 270);
            mAlpha = 0f;

            mContinueA = new ScreenItemPressAtoContiune();
        }

        public override void LoadGraphicsContent()
        {
            mBacking = ScreenManager.Content.Load<Texture2D>("./texture/caravan/rankup/notification_background");
            mArrow = ScreenManager.Content.Load<Texture2D>("./texture/caravan/rankup/notification_border");
            mNewArt = ScreenManager.Content.Load<Texture2D>("./texture/caravan/rankup/unlocked_new_art");
            mContinueA.Init(ScreenManager, new Vector2(900, 420));

            // The arrows start one texture width out; Update reads mArrow, so this must run before
            // it.
            mArrowOffset.X = mArrow.Width;
        }

        public override void HandleInput(InputState input)
        {
            if (input.MenuSelect)
            {
                // Presses during the intro or the outro are ignored.
                if (mState == 1)
                {
                    mState = 2;
                    mTime = 0f;
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            ScreenManager.SpriteBatch.Draw(mBacking, mBackingPos, Utility.WhiteAlpha(mAlpha));
            ScreenManager.SpriteBatch.Draw(mNewArt, mNewArtPos, Utility.WhiteAlpha(mAlpha));

            // The second arrow is rotated by pi around its top-left corner, so it extends up and
            // left from mArrow2Pos and moves opposite to the first.
            ScreenManager.SpriteBatch.Draw(mArrow, mArrow1Pos + mArrowOffset, Color.White);

            ScreenManager.SpriteBatch.Draw(mArrow, mArrow2Pos - mArrowOffset, null, Color.White,
                MathHelper.Pi, Vector2.Zero, 1.0f, SpriteEffects.None, 0f);

            if (mState == 1)
            {
                mContinueA.Draw(ScreenManager, mAlpha);
            }

            ScreenManager.SpriteBatch.End();
        }

        public override void Update(GameTime gameTime,
                                    bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Accumulates in every phase and is reset on each change, so each phase is timed from
            // 0.
            mTime += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            if (mState == 0)
            {
                if (mTime >= 500f)
                {
                    mState = 1;
                    mTime = 0f;
                    mAlpha = 1f;
                    mArrowOffset.X = 0f;
                }
                else
                {
                    // The offset runs from the arrow width toward 0 and is snapped to 0 when the
                    // phase ends.
                    mArrowOffset.X = mArrow.Width - MotionTweener.EaseOutCirc(mTime, 0, mArrow.Width, 500);
                    // Stays at 0 for the first 250 ms, then rises to 1 at 500 ms; for example, t =
                    // 375 gives 0.5.
                    mAlpha = Math.Max(0, (mTime - 250f) * 0.004f);
                }
            }
            else if (mState == 1)
            {
                mContinueA.Update(10f);
            }
            else if (mState == 2)
            {
                if (mTime >= 500f)
                {
                    CaravanRankupScreen.mActive = false;
                    ExitScreen();
                }
                else
                {
                    // The arrows move from 0 to minus one width, away in the direction opposite to
                    // their entry.
                    mArrowOffset.X = -MotionTweener.EaseInCirc(mTime, 0, mArrow.Width, 500);
                    // Fades from 1 to 0 over the first 250 ms and then stays at 0; for example, t
                    // = 100 gives 0.6.
                    mAlpha = (250f - Math.Min(mTime, 250f)) * 0.004f;
                }
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
    }

    public class BuyScreen : GameScreen  
    {
        Vector2 mAButtonPos = new Vector2(140, 605);
        Vector2 mBButtonPos = new Vector2(500, 605);
        Vector2 mBuyStrPosition = new Vector2(190, 610);
        Vector2 mContinueStrPosition = new Vector2(550, 610);
        string mBuyString = "Buy Now!";
        string mContinueString = "Continue";

        Texture2D mBuyScreen;
        Texture2D mAButton;
        Texture2D mBButton;
        SpriteFont mSpriteFont;

        /// <summary>
        /// Cancel is refused until mDuration exceeds this.
        /// </summary>
        float mWaitTime = 5000f; // in milliseconds
        float mDuration;
        

        public BuyScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.3f);
            TransitionOffTime = TimeSpan.FromSeconds(0.3f);
        }

        public override void LoadGraphicsContent()
        {
            mSpriteFont = ScreenManager.Content.Load<SpriteFont>("./font/bell");
            mBuyScreen = ScreenManager.Content.Load<Texture2D>("./texture/advertisement_screen");
            mAButton = ScreenManager.Content.Load<Texture2D>("./texture/buttons/A-button");
            mBButton = ScreenManager.Content.Load<Texture2D>("./texture/buttons/B-button");
           
        }

        public override void HandleInput(InputState input)
        {
            // No input is taken until the transition-in completes.
            if (!IsFinishedTransitioning) return;

            if (input.MenuSelect)
            {
                if (DashBoard.Instance.CanPlayerBuyGame())
                {

                    DashBoard.Instance.ShowMarketPlace();
                }
                else
                {
                    MessageBoxScreen messageBox = new MessageBoxScreen("You do not have the correct privileges to buy.", MessageBoxType.OK);
                    ScreenManager.AddScreen(messageBox);
                }
                // Exits whether the marketplace or the message box was shown.
                ExitScreen();
            }
            else if (input.MenuCancel)
            {
                if (mDuration > mWaitTime)
                {
                    ExitScreen();
                }
                
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (IsFinishedTransitioning)
            {
                // Counts only after the transition-in, so the five-second wait starts after it.
                mDuration += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            // Black text whose alpha is TransitionAlpha, from 0 to 255.
            Color color = new Color(0, 0, 0, (int)(TransitionAlpha));

            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            ScreenManager.SpriteBatch.Draw(mBuyScreen, Vector2.Zero, Utility.WhiteAlpha(TransitionAlpha));
            ScreenManager.SpriteBatch.Draw(mAButton, mAButtonPos, null, Utility.WhiteAlpha(TransitionAlpha), 0f, Vector2.Zero, 0.4f, SpriteEffects.None, 0);
            ScreenManager.SpriteBatch.DrawString(mSpriteFont, mBuyString, mBuyStrPosition, color);
            ScreenManager.SpriteBatch.Draw(mBButton, mBButtonPos, null, Utility.WhiteAlpha(TransitionAlpha), 0f, Vector2.Zero, 0.4f, SpriteEffects.None, 0);

            if (mDuration < mWaitTime)
            {
                // The countdown uses its own 5 seconds and is rounded to nearest by
                // Convert.ToInt32: 0 ms shows (5), 2700 ms shows (2), and (0) appears from about
                // 4500 ms.
                ScreenManager.SpriteBatch.DrawString(mSpriteFont, mContinueString + " (" + Convert.ToInt32((5f - mDuration * 0.001f)) + ")", mContinueStrPosition, color);
            }
            else
            {
                ScreenManager.SpriteBatch.DrawString(mSpriteFont, mContinueString, mContinueStrPosition, color);
            }
            ScreenManager.SpriteBatch.End();
        }
    }
}
