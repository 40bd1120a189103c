/*
 * Counts full turns of the first character's Body in one direction and awards a flip trick at each
 * new whole turn from three to eight. Each Update stores the latest reading in mTotalRotation,
 * adds every same-direction change to mTrackedRotation, and restarts the count when the direction
 * changes or the reading jumps too far. Reset keeps mTotalRotation, so the next change is still
 * measured from the last reading, while Init also clears it.
 */
using Microsoft.Xna.Framework;
using BRABEDOR.Screens;

namespace BRABEDOR.Tricksystem.Tricks
{
    public class TricksFlips : TricksTracker
    {
        private const int mTrickLimit = 8;
        private const int mFirstTrick = 3;
        private static TricksFlips mInstance;
        private float mTotalRotation;
        private float mTrackedRotation;
        private int mRotatePositive;
        private int mTrickPlayed;

        public static TricksFlips Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new TricksFlips();
                }

                return mInstance;
            }
        }
        private TricksFlips() 
            : base(TrickTypes.FLIPS)
        {
        }

        public override void Init()
        {
            mTotalRotation = 0.0f;
            mRotatePositive = 0;
            mTrackedRotation = 0.0f;
            mTrickPlayed = mFirstTrick;
        }

        public override void Update(float dt)
        {
            if (EntitiesManager.CharacterList[0].Grabbing != null)
            {
                Reset();
            }
            // Dividing by TwoPi turns radians into turns, so a value of 3.0 means three full
            // turns.
            float currentRotation = (EntitiesManager.CharacterList[0].CurrentRagdoll.GetBody("Body").TotalRotation) / MathHelper.TwoPi;

            if (mTotalRotation > currentRotation)
            {
                float difference = mTotalRotation - currentRotation;
                // mRotatePositive is 1 while the reading falls and 2 while it rises. After a reset
                // it is 0, so the first frame in a direction only records that direction and adds
                // nothing.
                if (difference > MathHelper.PiOver4 || mRotatePositive != 1)
                {
                    Reset();
                    mRotatePositive = 1;
                }
                else
                {
                    mTrackedRotation += difference;
                }
            }
            else
            {
                float differance = currentRotation - mTotalRotation;
                if (differance > MathHelper.PiOver4 || mRotatePositive != 2)
                {
                    Reset();
                    mRotatePositive = 2;
                }
                else
                {
                    mTrackedRotation += differance;
                }
            }

            mTotalRotation = currentRotation;
            // mTrickPlayed starts at 3, so 3 turns activates (TrickTypes)0, 4 turns activates
            // (TrickTypes)1, and so on up to 8 turns and (TrickTypes)5. At most one trick fires
            // per frame.
            if (mTrackedRotation >= mTrickPlayed && mTrickPlayed <= mTrickLimit)
            {
                TrickSystem.Instance.ActivateNewTrick((TrickTypes)(mTrickPlayed - mFirstTrick));
                mTrickPlayed++;
            }
        }

        public override void Reset()
        {
            mRotatePositive = 0;
            mTrackedRotation = 0.0f;
            mTrickPlayed = mFirstTrick;
        }
    }
}
