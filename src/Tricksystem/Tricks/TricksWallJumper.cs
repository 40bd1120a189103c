/*
 * Detects two wall jumps in quick succession and reports the WALLJUMPER trick. Each jump adds 2000
 * to a timer that Update drains by elapsed time; reaching 3000 fires the trick and knocks the
 * timer back below zero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BRABEDOR.Framework;
using BRABEDOR.Screens;

namespace BRABEDOR.Tricksystem.Tricks
{
    public class TricksWallJumper : TricksTracker
    {
        /// <summary>
        /// Created on first access; the private constructor leaves this as the only way to get one.
        /// </summary>
        public static TricksWallJumper Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new TricksWallJumper();
                }

                return mInstance;
            }
        }

        private TricksWallJumper() : base(TrickTypes.WALLJUMPER)
        {
        }

        private float mTimeDelay;

        private static TricksWallJumper mInstance;

        public override void Init()
        {
            mTimeDelay = 0;
        }

        /// <summary>
        /// Example: a jump gives 2000, which falls to 1400 after 600 ms; a second jump makes 3400,
        /// so the trick fires and the timer drops to 3400 - 4000 - dt, below 0, then clamps to 0 on
        /// the next call. A second jump therefore has to come within 1000 ms of the first.
        /// </summary>
        public override void Update(float dt)
        {
            if (mTimeDelay <= 0)
            {
                mTimeDelay = 0;
                return;
            }

            if (mTimeDelay < 3000)
            {
                mTimeDelay -= dt;
                return;
            }

            if (mTimeDelay >= 3000)
            {
                mTimeDelay -= 4000;
                mTimeDelay -= dt;
                TrickSystem.Instance.ActivateNewTrick(TrickTypes.WALLJUMPER);       
            }         
        }

        public override void Reset()
        {
            mTimeDelay = 0;
        }

        public void WallJumped()
        {
            mTimeDelay += 2000;    
        }
    }
}
