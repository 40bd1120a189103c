/*
 * A singleton heads-up display that draws lives, fan count, a target time, the running timer and
 * an arrow pointing toward a goal. Init loads fonts and textures once and sets fixed screen
 * positions; Update and both render methods do nothing until it has run. Each Update moves the
 * shown score toward the real score, and fades and turns the arrow by how far the goal is from the
 * camera. RenderBasic draws into a batch the caller has already begun, while Render wraps it in
 * its own Begin and End. Game code sets Lives, Fans, Timer, TimeTarget, GoalPosition and
 * HalfScreenLengthSquared directly.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

using BRABEDOR.Framework;
using Rnd = BRABEDOR.Framework.Utility;

namespace BRABEDOR.Interface
{
    public class HUD
    {
        static HUD mInstance = null;

        private bool mInit = false;

        // fonts

        private SpriteFont mSpriteFontMain;
        private SpriteFont mSpriteFontBig;

        // goal notifier

        private Texture2D mArrow;
        private Vector2 mArrowOrigin;
        private Vector2 mArrowPosition;

        // hud menus

        private Texture2D mSignBoardLife;
        private Vector2 mSignBoardLifePos;
        private Vector2 mSignBoardLifeOrigin;

        private Texture2D mSignBoardTime;
        private Vector2 mSignBoardTimePos;
        private Vector2 mSignBoardTimeOrigin;

        // hud texts
        private Vector2 mLifePos;
        private Vector2 mFanPos;

        private Vector2 mTimePos;
        private Vector2 mTargetPos;

        // logic

        private float mArrowAngle;

        private uint mScore;
        /// <summary>
        /// The score value actually shown, which Update moves toward mScore so the count rolls up
        /// instead of jumping.
        /// </summary>
        private uint mScoreTicker;

        private Vector2 mGoalPosition;
        /// <summary>
        /// Compared against the squared goal distance, so no square root is needed; a goal nearer
        /// than this hides the arrow.
        /// </summary>
        private float mHalfScreenLengthSquared;

        /// <summary>
        /// Arrow opacity from 0 to 255, stepped by 15 per Update.
        /// </summary>
        private byte mArrowAlpha;

        // public fields

        private uint mLives;
        private float mTimer;
        private float mTimeTarget; // in milliseconds


        // properities

        public static HUD Instance
        {
            get
            {
                if (mInstance == null)
                {
                    // Created on first access; the constructor is private, so this is the only
                    // instance.
                    mInstance = new HUD();
                }
                return mInstance;
            }
        }

        private HUD()
        {
        }

        public Vector2 GoalPosition { get { return mGoalPosition; } set { mGoalPosition = value; } }
        public float HalfScreenLengthSquared { get { return mHalfScreenLengthSquared; } set { mHalfScreenLengthSquared = value; } }

        public uint Lives { get { return mLives; } set { mLives = value; } }
        public float Timer { get { return mTimer; } set { mTimer = value; } }
        public float TimeTarget { get { return mTimeTarget; } set { mTimeTarget = value; } }

        public uint Fans { get { return mScore; } set { mScore = value; } }

        // methods

        public void Init(ContentManager contentManager)
        {
            // Runs its loading once; later calls are ignored, including any different content
            // manager.
            if (!mInit)
            {
                mSpriteFontMain = contentManager.Load<SpriteFont>(@"./font/bell");
                mSpriteFontBig = contentManager.Load<SpriteFont>(@"./font/bellBig");
                mArrow = contentManager.Load<Texture2D>(@"./texture/hud_bar/goal_arrow");

                // Pivot at the texture centre, so the arrow spins in place; the shift halves the
                // integer size.
                mArrowOrigin = new Vector2(mArrow.Width >> 1, mArrow.Height >> 1);
                mArrowPosition = new Vector2(640, 110);
                mArrowAngle = 0;

                mSignBoardLife = contentManager.Load<Texture2D>(@"./texture/hud_bar/live_HUD");
                mSignBoardLifePos = new Vector2(50, 0);
                mSignBoardLifeOrigin = new Vector2(0, 0);

                mSignBoardTime = contentManager.Load<Texture2D>(@"./texture/hud_bar/time_HUD");
                mSignBoardTimePos = new Vector2(1230, 0);
                // Origin at the board's right edge, so position 1230 is its right edge and it
                // extends leftward.
                mSignBoardTimeOrigin = new Vector2(mSignBoardTime.Width, 0);

                mLifePos = new Vector2(145, 110);
                mFanPos = new Vector2(135, 225);

                mTargetPos = new Vector2(1150, 93);
                mTimePos = new Vector2(1170, 185);


                mGoalPosition = Vector2.Zero;
                mHalfScreenLengthSquared = 0;

                mScore = 0;
                // Starts with 3 lives; Reset restores the same score, lives and timer but leaves
                // the ticker and arrow state.
                mLives = 3;
                mTimer = 0;

                mInit = true;
            }
        }

        public void Reset()
        {
            mScore = 0;
            mLives = 3;
            mTimer = 0;
        }

        public void Update(float dt)
        {
            if (!mInit)
                return;

            // score update

                float dampFilter = (mScore - mScoreTicker) * 0.005f;

                // The ticker gains 0.5% of the remaining gap times dt, and never less than 1; for
                // example score 1000, ticker 0, dt 16 gives 5 × 16 = 80. The unsigned difference
                // is only used when the score is ahead.
                if (mScore > mScoreTicker)
                {
                    mScoreTicker += Convert.ToUInt32(MathHelper.Max(dampFilter * dt, 1));
                }
                else
                {
                    // When the score falls, for example after Reset, the ticker snaps straight to
                    // it.
                    mScoreTicker = mScore;
                }

            // goal arrow update
            Vector2 diff = mGoalPosition - Camera.Instance.Position;
            // Goal within the radius: the arrow fades out and its angle is left unchanged because
            // of the early return.
            if (diff.LengthSquared() < mHalfScreenLengthSquared)
            {
                if (mArrowAlpha > 15)
                {
                    mArrowAlpha -= 15;
                }
                else
                {
                    mArrowAlpha = 0;
                }

                return;
            }

            // Otherwise it fades in; anything from 240 upward is set to 255 so the byte does not
            // pass its maximum.
            if (mArrowAlpha < 240)
            {
                mArrowAlpha += 15;
            }
            else
            {
                mArrowAlpha = 255;
            }

            // Angle is measured clockwise from screen-up because screen Y grows downward; a goal
            // straight above gives 0, and one to the right gives π/2.
            float angle = (float)Math.Atan2(diff.X, -diff.Y);

            // Moves the arrow halfway to the new angle each Update, for example 0 toward 1.0 gives
            // 0.5, then 0.75; differences up to 0.03 radians are left alone.
            if (Math.Abs(angle - mArrowAngle) > 0.03f)
            {
                mArrowAngle = (mArrowAngle + angle) / 2;
            }
        }

        public void Render(SpriteBatch spriteBatch)
        {
            if (!mInit)
                return;

            // Render owns its batch; use RenderBasic instead when already inside a Begin/End pair.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            RenderBasic(spriteBatch);

            spriteBatch.End();
        }

        public void RenderBasic(SpriteBatch spriteBatch)
        {
            if (!mInit)
                return;

            // Arrow drawn at 0.7 scale, tinted white with the current fade alpha.
            spriteBatch.Draw(mArrow, mArrowPosition, null, new Color((byte)255, (byte)255, (byte)255, mArrowAlpha), mArrowAngle, mArrowOrigin, Vector2.One * 0.7f, SpriteEffects.None, 0);
            spriteBatch.Draw(mSignBoardLife, mSignBoardLifePos, null, Color.White, 0, mSignBoardLifeOrigin, 1, SpriteEffects.None, 0);
            spriteBatch.Draw(mSignBoardTime, mSignBoardTimePos, null, Color.White, 0, mSignBoardTimeOrigin, 1, SpriteEffects.None, 0);

            Color fontColor = new Color(200, 200, 200, 255);

            // draw lives
            spriteBatch.DrawString(mSpriteFontBig, Convert.ToString(mLives), mLifePos,
                                   fontColor, 0, Vector2.Zero,
                                   1.2f, SpriteEffects.None, 0);

            // draw score
            spriteBatch.DrawString(mSpriteFontMain, NiceNumber(mScoreTicker), mFanPos - mSpriteFontMain.MeasureString(NiceNumber(mScoreTicker)) * 0.5f,
                                    fontColor, 0, Vector2.Zero,
                                    0.95f, SpriteEffects.None, 0);

            // Each text is centred on its anchor by subtracting half its measured size.
            spriteBatch.DrawString(mSpriteFontMain, NiceTimer(mTimeTarget), mTargetPos - mSpriteFontMain.MeasureString(NiceTimer(mTimeTarget)) * 0.5f,
                                    fontColor, 0, Vector2.Zero,
                                    0.95f, SpriteEffects.None, 0);
            
            //draw timer
            spriteBatch.DrawString(mSpriteFontMain, NiceTimer(mTimer), mTimePos - mSpriteFontMain.MeasureString(NiceTimer(mTimer)) * 0.5f,
                                    fontColor, 0, Vector2.Zero,
                                    0.95f, SpriteEffects.None, 0);

           
        }

        /// <summary>
        /// Groups digits in threes from the right with commas: 123456 completes "456" at i = 3
        /// (comma added since i &gt; 0), then "123" at i = 0, giving "123,456"; leftover digits are
        /// prepended at the end.
        /// </summary>
        public string NiceNumber(uint number)
        {
            string s = "";
            string ss = "";
            string numberString = Convert.ToString(number);

            for (int i = numberString.Length - 1; i >= 0; --i)
            {
                
                ss = numberString[i] + ss;
                if (ss.Length == 3)
                {
                    s = ss + s;
                    ss = "";

                    if (i > 0)
                        s = "," + s;
                }
            }
            s = ss + s;
            return s;
        }

        /// <summary>
        /// Formats as minutes:seconds with two-digit seconds, so 65 gives "1:05"; only the Minutes
        /// component is used, so whole hours are not shown.
        /// </summary>
        public string NiceTimer(float seconds)
        {
            string s = "";

            TimeSpan t = TimeSpan.FromSeconds(seconds);

            s += t.Minutes + ":";
            if (t.Seconds < 10)
                s += "0" + t.Seconds;
            else
                s += t.Seconds;

            return s;
        }
    }
}
