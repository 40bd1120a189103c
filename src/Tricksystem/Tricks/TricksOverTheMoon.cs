/*
 * Detects the over-the-moon trick. While the first character has a smaller Y than the first goal
 * post, it must start beyond one end of the post, pass over its span and leave past the opposite
 * end. Update tracks this with a small state machine that records the start side and whether the
 * middle has been reached. Init or Reset must run first to read the post's position and width.
 * Moving to the post's Y or beyond clears all progress.
 */
using FarseerGames.FarseerPhysics;

namespace BRABEDOR.Tricksystem.Tricks
{
    /// <summary>
    /// Summary description for TricksOverTheMoon.
    /// </summary>
    public class TricksOverTheMoon : TricksTracker
    {
        static TricksOverTheMoon mInstance;

        private Microsoft.Xna.Framework.Vector2 mMoonPos;
        private Microsoft.Xna.Framework.Vector2 mCharPos;
        float mHalfLenght;
        float mRight;
        float mLeft;
        /// <summary>
        /// 0 is waiting for a start side, 1 means the run started right of the span, and 2 means it
        /// started left of it.
        /// </summary>
        int mState;
        /// <summary>
        /// Set once the character is inside the span after a start side has been recorded.
        /// </summary>
        bool mCentered;

        public static TricksOverTheMoon Instance
        {
            get
            { 
                if (mInstance == null)
                {
                    mInstance = new TricksOverTheMoon();
                }
                return mInstance;
            }
        }

        private TricksOverTheMoon():
            base(TrickTypes.OVERTHEMOON)
        {
        }

        public override void Init()
        {
            mMoonPos = EntitiesManager.GetFirstGoalPost().Position;
            mHalfLenght = EntitiesManager.GetFirstGoalPost().Width * 0.5f;
            // Span edges: a post at X 600 with width 200 gives left 500 and right 700.
            mRight = mMoonPos.X + mHalfLenght;
            mLeft = mMoonPos.X - mHalfLenght;

            mState = 0;
            mCentered = false;
        }

        public override void Update(float dt)
        {
            mCharPos = EntitiesManager.CharacterList[0].Position;
            
            if(mCharPos.Y < mMoonPos.Y)
            {
                // In state 0, being inside the span records nothing, so a run must begin outside
                // it.
                if (mState == 0)
                {
                    if(mCharPos.X > mRight)
                    {
                        mState = 1;
                        mCentered = false;
                    }
                    else if(mCharPos.X < mLeft)
                    {
                        mState = 2;
                        mCentered = false;
                    }
                    return;
                }
                else if(mCharPos.X <= mRight && mCharPos.X >= mLeft)
                {  
                    mCentered = true;
                    return;
                }

                if(mState == 1)
                {        
                    // For example, starting at 750 (right), passing 600 and now at 450 fires the
                    // trick and restarts tracking. Outside the span before centring, nothing
                    // changes.
                    if(mCharPos.X < mLeft && mCentered)
                    {
                        TrickSystem.Instance.ActivateNewTrick(TrickTypes.OVERTHEMOON);
                        mCentered = false;
                        mState = 0;
                    }
                    else if(mCharPos.X > mRight && mCentered)
                    {
                        // Returning to the start side after centring cancels the run without a
                        // trick.
                        mCentered = false;
                        mState = 0;
                    }
                }
                else if(mState == 2)
                {
                    if(mCharPos.X > mRight && mCentered)
                    {
                        TrickSystem.Instance.ActivateNewTrick(TrickTypes.OVERTHEMOON);
                        mCentered = false;
                        mState = 0;
                    }
                    else if(mCharPos.X < mLeft && mCentered)
                    {
                        mCentered = false;
                        mState = 0;
                    }
                }
                else
                {
                    mCentered = false;
                    mState = 0;
                    return;
                }
                
            }
            else
            {
                // At or past the post's Y, the attempt is abandoned.
                mCentered = false;
                mState = 0;
            }
        }

        public override void Reset()
        {
            // Recomputes the span from the current first goal post and clears progress, exactly as
            // Init does.
            mMoonPos = EntitiesManager.GetFirstGoalPost().Position;
            mHalfLenght = EntitiesManager.GetFirstGoalPost().Width * 0.5f;
            mRight = mMoonPos.X + mHalfLenght;
            mLeft = mMoonPos.X - mHalfLenght;

            mCentered = false;
            mState = 0;
        }
    }
}
