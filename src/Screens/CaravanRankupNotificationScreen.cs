/*
 * Shows a rank-up notice in three timed states. First, a 500 ms intro slides the border arrows in
 * and fades in the backing and rank-up art. Next, the screen waits for menu-select while an A
 * prompt pulses. Last, a 500 ms outro slides the arrows out and fades the art before the screen
 * exits. CaravanRankupScreen.mActive is set on construction and cleared only when the outro ends.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using BRABEDOR.Framework;

namespace BRABEDOR.Screens {
	public class CaravanRankupNotificationScreen : GameScreen {
        /// <summary>
        /// 0 is the intro, 1 waits for input, and 2 is the outro. Only HandleInput moves the state
        /// from 1 to 2.
        /// </summary>
        int mState;
        Texture2D mBacking;
        Texture2D mArrow;
        Texture2D mRankup;
        Vector2 mBackingPos;
        Vector2 mArrow1Pos;
        Vector2 mArrow2Pos;
        Vector2 mArrowOffset;
        Vector2 mRankupPos;
        float mTime;
        float mAlpha;
        ScreenItemPressAtoContiune mContinueA;


        public CaravanRankupNotificationScreen() {
            CaravanRankupScreen.mActive = true;
            mState = 0;
            mTime = 0;
            mBackingPos		 = new Vector2(	 0, 270);
            mArrow1Pos		 = new Vector2( -62, 191);
            mArrow2Pos		 = new Vector2(1342, 529);
			mArrowOffset	 = new Vector2(	 0);
            mRankupPos		 = new Vector2( 500, 280);
            mAlpha = 0;
            mContinueA = new ScreenItemPressAtoContiune();

        }

        public override void LoadGraphicsContent() {
            mBacking = ScreenManager.Content.Load<Texture2D>("./texture/caravan/rankup/notification_background");
            mArrow = ScreenManager.Content.Load<Texture2D>("./texture/caravan/rankup/notification_border");
            mRankup = ScreenManager.Content.Load<Texture2D>("./texture/caravan/rankup/rank_up");

            mContinueA.Init(ScreenManager, new Vector2(900, 420));
			
			// The arrows start out shifted by one full texture width before the first Update.
			mArrowOffset.X = mArrow.Width;
		}

        public override void HandleInput(InputState input) {
			if(input.MenuSelect && mState == 1) {
				mState = 2;
				mTime = 0;
			}
		}
		
		public override void Draw(GameTime gameTime) {
			ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            ScreenManager.SpriteBatch.Draw(mBacking, mBackingPos, Utility.WhiteAlpha(mAlpha));

            ScreenManager.SpriteBatch.Draw(mRankup, mRankupPos, Utility.WhiteAlpha(mAlpha));
			ScreenManager.SpriteBatch.Draw(mArrow, mArrow1Pos + mArrowOffset, Color.White);
			// Rotating by pi around the top-left corner makes this arrow extend left and up from
			// mArrow2Pos. Subtracting the offset moves it opposite to the first arrow.
			ScreenManager.SpriteBatch.Draw(mArrow, mArrow2Pos - mArrowOffset, null, Color.White, (float)Math.PI, 
											Vector2.Zero, 1.0f, SpriteEffects.None, 0);

            if (mState == 1)
                mContinueA.Draw(ScreenManager, mAlpha);
            
            ScreenManager.SpriteBatch.End();
		}

		public override void Update(GameTime gameTime,
								    bool otherScreenHasFocus,
								    bool coveredByOtherScreen) {
			// mTime is in milliseconds and grows in every state, and each change of state sets it
			// back to zero. In state 1 the prompt's pulse is stepped by a fixed 10 per call, not
			// by this elapsed time.
			mTime += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
			if(mState == 0) {
				if(mTime >= 500) {
					mState = 1;
					mTime = 0;
                    mAlpha = 1;
					mArrowOffset.X = 0;
				} else {
					mArrowOffset.X = mArrow.Width - MotionTweener.EaseOutCirc(mTime, 0, mArrow.Width, 500);
					// The art stays transparent for the first 250 ms and then rises in a straight
					// line, so 375 ms gives 0.5 and 500 ms gives 1.
					mAlpha = Math.Max(0, (mTime - 250)*0.004f);
				}
                }
                else if(mState == 1)
                    mContinueA.Update(10);
                else if (mState == 2) {
                    if (mTime >= 500) {
                        CaravanRankupScreen.mActive = false;
                        ExitScreen();
                    } else {
                        mArrowOffset.X = -MotionTweener.EaseInCirc(mTime, 0, mArrow.Width, 500);
                        // The art fades out over the first 250 ms, so 125 ms gives 0.5, and from
                        // 250 ms on it stays at 0 while the arrows finish sliding.
                        mAlpha = (250 - Math.Min(mTime, 250)) * 0.004f;
                    }
                }
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
		}

    }

}
