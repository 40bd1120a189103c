using Microsoft.Xna.Framework;
using BRABEDOR.Screens;

namespace BRABEDOR.Tricksystem.Tricks
{
    /// <summary>
    /// If the player manages to keep flying and not fall down, accelerating faster
    /// and faster, he/she should be rewarded with a "Speed Demon" trick at some point
    /// This trick is awarded for maintaining a certain velocity mark
    /// </summary>
    public class TricksTerminalVelocity : TricksTracker
    {
        private const float mSpeed = 1000.0f;
        /// <summary>
        /// The squared speed, 1,000,000, is compared with LengthSquared so no square root is
        /// needed.
        /// </summary>
        private const float mSpeedSquared = mSpeed * mSpeed;
        private static TricksTerminalVelocity mInstance;

        private bool mReachSpeed;
        private float mDelayTime;

        public static TricksTerminalVelocity Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new TricksTerminalVelocity();
                }

                return mInstance;
            }
        }

        private TricksTerminalVelocity() : base(TrickTypes.SPEEDDEMON)
        {
        }

        public override void Init()
        {
            mReachSpeed = false;
            mDelayTime = 0.0f;
        }

        public override void Update(float dt)
        {
            // Assumes at least one character exists, and only the first one is tracked.
            Vector2 playerV = EntitiesManager.CharacterList[0].Velocity;
            if (playerV.LengthSquared() >= mSpeedSquared)
            {
                // Make sure the player is in the flying state and not luanching the cannon
                if (playerV.Y > 0.0f)
                {
                    if (mDelayTime >= 1000.0f)
                    {
                        // Fires once per streak. Losing speed or direction clears the flag and the
                        // timer, so a new streak can fire it again.
                        if (!mReachSpeed)
                        {
                            // Activate the trick!
                            mReachSpeed = true;
                            TrickSystem.Instance.ActivateNewTrick(TrickTypes.SPEEDDEMON);
                        }
                    }
                    else
                    {
                        mDelayTime += dt;
                    }
                }
                else
                {
                    // Any frame with Y <= 0 restarts the hold time from zero.
                    mReachSpeed = false;
                    mDelayTime = 0.0f;
                }
            }
            else
            {
                mReachSpeed = false;
                mDelayTime = 0.0f;
            }
        }

        public override void Reset()
        {
            mReachSpeed = false;
            mDelayTime = 0.0f;
        }
    }
}
