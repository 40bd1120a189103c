/*
 * Draws one achievement icon, locked or unlocked, with an optional progress counter, and animates
 * it through three states kept in mState. State 0 slides and grows the icon from a start point
 * into place, state 1 grows it toward 0.7 scale while Active and shrinks it back to 0.5 otherwise,
 * and state 2 slides and shrinks it back out. Init must run first, since it loads the textures and
 * font and fixes the resting positions. SetTransitionIn and SetTransitionOff set the start point
 * and duration, and Update advances the animation by a fixed 10 ms per call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using BRABEDOR.Framework;
using BRABEDOR.Screens;

namespace BRABEDOR
{
    public class CaravanAchievementItem
    {
        /// <summary>
        /// Read by Update only in state 1, to pick growing or shrinking.
        /// </summary>
        public bool Active
        {
            get { return mActive; }
            set { mActive = value; }
        }

        private ScreenManager mScreenManager;

        private Color mColor;

        private Vector2 mPos;

        private Vector2 mTextPos;

        private Vector2 mMidPoint;

        private Texture2D mLocked;

        private Texture2D mUnlocked;

        private float mScale;

        private bool mActive;

        private Achievements mAchievement;

        private SpriteFont mFont;

        /// <summary>
        /// 0 is transitioning in (set by the constructor), 1 is resting and 2 is transitioning off;
        /// Update moves 0 to 1, SetTransitionOff sets 2, and Update never leaves 2.
        /// </summary>
        private int mState;

        /// <summary>
        /// Transition durations are in milliseconds, and mTranTime counts up from 0 toward them.
        /// </summary>
        private float mTransitionIn;

        private float mTransitionOff;

        private float mTranTime;

        private Vector2 mTransPos;

        private Vector2 mEndPos;

        private Vector2 mEndTextPos;

        /// <summary>
        /// Captured when the transition off starts, so the shrink begins from wherever the hover
        /// animation left the scale, anywhere from 0.5 to 0.7.
        /// </summary>
        private float mEndOffStartScale;

        public CaravanAchievementItem()
        {
            mTransitionIn = 0;
            mTransitionOff = 0;
            mState = 0;
            mTranTime = 0;
        }

        /// <summary>
        /// Converts seconds to milliseconds and restarts the clock but leaves mState as it is, so
        /// it only matters while the item is still in state 0. If it is never called, mTransitionIn
        /// stays 0 and the first Update computes 10 / 0, which is infinity, so the item snaps
        /// straight to rest.
        /// </summary>
        public void SetTransitionIn(Vector2 pos, float transitionIn)
        {
            mTransPos = pos;
            mTransitionIn = transitionIn * 1000;
            mTranTime = 0;
        }

        public void SetTransitionOff(Vector2 pos, float transitionOff)
        {
            mTransPos = pos;
            mTransitionOff = transitionOff * 1000;
            mEndOffStartScale = mScale;
            mState = 2;
            mTranTime = 0;
        }

        public void Init(ScreenManager ScreenManager, string Locked, string UnLocked, Vector2 Position, Achievements achievement)
        {
            mScreenManager = ScreenManager;
            mAchievement = achievement;
            mColor = new Color((byte)255, (byte)255, (byte)255, (byte)255);
            mLocked = mScreenManager.Content.Load<Texture2D>(Locked);
            mUnlocked = mScreenManager.Content.Load<Texture2D>(UnLocked);
            mFont = mScreenManager.Content.Load<SpriteFont>("./font/Arial");

            mPos = Position;
            // The counter text rests 182 px above the given position.
            mTextPos = Position;
            mTextPos.Y -= 182;
            mEndTextPos = mTextPos;

            // Half the locked texture's size is the draw origin for both textures and the
            // reference for text placement.
            mMidPoint = new Vector2(mLocked.Width, mLocked.Height) * 0.5f;
            // Draw centres the sprite on mPos, so raising mPos by half the height puts the icon's
            // bottom edge on the given position at scale 1.
            mPos.Y -= mMidPoint.Y;

            mScale = 0.0f;
            mActive = false;
            mEndPos = mPos;
        }

        /// <summary>
        /// Each call advances exactly 10 ms, whatever the real frame time: a 0.5 s transition takes
        /// 50 calls.
        /// </summary>
        public void Update()
        {
            if (mState == 1)
            {
                if (mActive && mScale < 0.7f)
                {
                    // Steps of 0.025 take 8 calls to go from 0.5 to 0.7, and the clamp stops float
                    // drift past the limit.
                    mScale += 0.025f;
                    if (mScale > 0.7f)
                        mScale = 0.7f;

                     mTextPos = mEndTextPos;
                     // The text follows the icon's growth. The offset is 0 at scale 0.5; at 0.7
                     // with a 200 px tall texture (mMidPoint.Y 100) it is 70 - 50 - 35 * 0.2 = 13
                     // px down.
                     mTextPos.Y += (mMidPoint.Y * mScale - mMidPoint.Y * 0.5f - 35 * (mScale - 0.5f));
                }
                else if (!mActive && mScale > 0.5f)
                {
                    mScale -= 0.025f;
                    if (mScale < 0.5f)
                        mScale = 0.5f;

                    mTextPos = mEndTextPos;
                    mTextPos.Y += (mMidPoint.Y * mScale - mMidPoint.Y * 0.5f - 35 * (mScale - 0.5f));
                }
            }
            else if (mState == 0)
            {
                mTranTime += 10;
                float time = mTranTime / mTransitionIn;
                if (time < 1.0f)
                {
                    mScale = time * 0.5f;
                    mPos = mTransPos + (mEndPos - mTransPos) * time;
                    // The text slides in from the same start point as the icon, not from an offset
                    // of it.
                    mTextPos = mTransPos + (mEndTextPos - mTransPos) * time;
                }
                else
                {
                    mTranTime = 0;
                    mState = 1;
                    mPos = mEndPos;
                    mScale = 0.5f;
                    mTextPos = mEndTextPos;
                }
            }
            else if (mState == 2)
            {
                mTranTime += 10;
                float time = mTranTime / mTransitionOff;
                if (time < 1.0f)
                {
                    // Plays the transition-in motion backwards, from the rest position toward
                    // mTransPos, with scale going from the captured start toward 0. Once time
                    // reaches 1 nothing is updated, and the last frame stays in place.
                    mScale = (1 - time) * mEndOffStartScale;
                    mPos = mTransPos + (mEndPos - mTransPos) * (1 - time);
                    mTextPos = mTransPos + (mEndTextPos - mTransPos) * (1 - time);
                }
            }

        }

        /// <summary>
        /// Must be called between the caller's SpriteBatch.Begin and End. IsLocked picks the
        /// texture.
        /// </summary>
        public void Draw(bool IsLocked)
        {
            if (IsLocked)
                mScreenManager.SpriteBatch.Draw(mLocked, mPos, null, mColor, 0, mMidPoint, new Vector2(mScale, mScale), SpriteEffects.None, 0.0f);
            else
                mScreenManager.SpriteBatch.Draw(mUnlocked, mPos, null, mColor, 0, mMidPoint, new Vector2(mScale, mScale), SpriteEffects.None, 0.0f);

            // The counter appears only for achievements with a positive target, and never for
            // BEST_NEW_TALENT.
            if (ProgressTracker.Instance.GetAchievementTarget(mAchievement) > 0 && mAchievement != Achievements.BEST_NEW_TALENT)
            {
                string s;
                if (mAchievement == Achievements.FAN_FAVOURITE || mAchievement == Achievements.BEST_NEW_TALENT || mAchievement == Achievements.CLASSIC_ACT)
                {
                    // These stats are shown in hundreds using integer division: a value of 250
                    // with a target of 1000 reads "2/10".
                    int statValue = BRABEDOR.Framework.ProgressTracker.Instance.GetAchievementValue(mAchievement) / 100;
                    s = statValue.ToString() + "/" + (BRABEDOR.Framework.ProgressTracker.Instance.GetAchievementTarget(mAchievement) / 100).ToString();
                }
                else
                {
                    int statValue = BRABEDOR.Framework.ProgressTracker.Instance.GetAchievementValue(mAchievement);
                    s = statValue.ToString() + "/" + BRABEDOR.Framework.ProgressTracker.Instance.GetAchievementTarget(mAchievement).ToString(); 
                }

                // Using half the measured size as the origin centres the text on mTextPos, and the
                // text scales with the icon.
                Vector2 origin = mFont.MeasureString(s) * 0.5f;
                mScreenManager.SpriteBatch.DrawString(mFont, s, mTextPos, Color.Black, 0.0f, origin, mScale, SpriteEffects.None, 0.05f);
            }
        }
    }
}
