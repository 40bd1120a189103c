using System.Linq;

// This class implements a singleton pattern in order to easily
// be accessed from outside objects and initialized only once

// The TricksHighFlyer class implements the high flying
// trick which occurs when the character gets picked up by
// by an entity and the thrown and a bit after is released 
// from the entity grasps

namespace BRABEDOR.Tricksystem.Tricks
{
    /// <summary>
    /// Watches only CharacterList[0]; the trick fires when it rises 800 units within 2000 time
    /// units after a throw release.
    /// </summary>
    public class TricksHighFlyer : TricksTracker
    {
        // Constant elapsing time value that the character inside the
        // entity's grasp is allowed to still fly in order to trigger the trick
        private const float mTime = 2000f;
        // Height point that the trick can possible occur
        private const float mDiffDistance = 800f;

        #region Singleton
        /// <summary>
        /// Created the first time Instance is read; there is no locking, so first access should
        /// come from a single thread.
        /// </summary>
        private static TricksHighFlyer mInstance = null;

        public static TricksHighFlyer Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new TricksHighFlyer();
                }
                
                return mInstance;
            }
        }

        private TricksHighFlyer() : base(TrickTypes.HIGHFLYER)
        {
        }

        #endregion

        // Elapsed time since the character was released from the entity with
        // a throw call
        private float mTimeDelay;

        // Whether the character was released or not and
        // high flyer trick activated
        private bool mReleased;

        // Position of character where release occured
        private float mStartPosY;

        /// <summary>
        /// Clears all tracking state, including the start height.
        /// </summary>
        public override void Init()
        {
            mTimeDelay = 0;
            mReleased = false;
            mStartPosY = 0;
        }

        /// <summary>
        /// Screen Y grows downward, so start Y minus current Y is the height climbed; e.g. start
        /// 1000, now 150 gives 850, which fires the trick.
        /// </summary>
        public override void Update(float dt)
        {
            // If the character is released
            if (mReleased)
            {
                // Elapse the elapsed time
                mTimeDelay += dt;

                // Check to see if the character has climb the minumum height to trigger the trick
                if ((mStartPosY - EntitiesManager.CharacterList[0].Position.Y) >= mDiffDistance)
                {
                    // Ensure that we are still in the timer mark
                    if (mTimeDelay < mTime)
                    {
                        // If we are trigger the high flyer trick
                        TrickSystem.Instance.ActivateNewTrick(TrickTypes.HIGHFLYER);
                        // Tracking stops after one award, so a single throw cannot give the trick
                        // twice.
                        mReleased = false;
                        mTimeDelay = 0;
                        mStartPosY = 0;
                    }
                }
                else
                {
                    // Otherwise, the character is falling down or not climbing up enough
                    // so reset the timer
                    if (mTimeDelay > mTime)
                    {
                        // Gives up once the time limit passes without enough height.
                        mReleased = false;
                        mTimeDelay = 0;
                        mStartPosY = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Call when the character is thrown; it records the start height and starts the timer.
        /// </summary>
        public void ReleaseFromGrabber()
        {
            mReleased = true;
            mTimeDelay = 0;
            mStartPosY = EntitiesManager.CharacterList[0].Position.Y;
        }

        /// <summary>
        /// Unlike Init, this leaves mStartPosY as it was; ReleaseFromGrabber overwrites it anyway.
        /// </summary>
        public override void Reset()
        {
            mReleased = false;
            mTimeDelay = 0;
        }
    }
}
