/*
 * Awards the rocket rodeo trick once the player has stayed attached to a missile for a set time.
 * AttachedToMissile starts the timer, Update adds dt to it while attached, and Reset or Init stops
 * it.
 */
using BRABEDOR.Screens;

namespace BRABEDOR.Tricksystem.Tricks
{
    public class TricksRocketRodeo : TricksTracker
    {
        private const float mTime = 5000.0f;
        private static TricksRocketRodeo mInstance;
        private float mTimeDelay;
        private bool mAttached;

        public static TricksRocketRodeo Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new TricksRocketRodeo();
                }

                return mInstance;
            }
        }

        private TricksRocketRodeo()
            : base(TrickTypes.ROCKETRODEO)
        {

        }

        public override void Init()
        {
            mTimeDelay = 0.0f;
            mAttached = false;
        }

        public override void Update(float dt)
        {
            if (mAttached)
            {
                mTimeDelay += dt;
                // After 5000 in dt's units the trick fires once and attachment is cleared, so it
                // fires again only after another AttachedToMissile call.
                if (mTimeDelay >= mTime)
                {
                    mAttached = false;
                    mTimeDelay = 0.0f;

                    TrickSystem.Instance.ActivateNewTrick(TrickTypes.ROCKETRODEO);
                }
            }
        }

        public override void Reset()
        {
            mAttached = false;
            mTimeDelay = 0.0f;
        }

        public void AttachedToMissile()
        {
            mAttached = true;
            // Restarting the timer means each new attach waits the full time.
            mTimeDelay = 0.0f;
        }
    }
}
