/*
 * Keeps one shared delay value for the balloon-bashing trick. Each pop adds 1000 and Update drains
 * it at 2.5 per unit of dt. Once the value reaches 5000, the trick is activated, 5000 is removed
 * and a crowd cue plays.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input.Touch;
using FarseerGames.FarseerPhysics;
using BRABEDOR.Framework;

namespace BRABEDOR.Tricksystem.Tricks
{
    public class TricksBalloonBasher : TricksTracker
    {
        private static TricksBalloonBasher mInstance; //singleton instance of this trick
        private float mTimeMultiplier = 2.5f;
        private float mTimeDelay;
        private TricksBalloonBasher()
            : base(TrickTypes.BALLOONBASHER)
        {
        }

        public static TricksBalloonBasher Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new TricksBalloonBasher();
                }

                return mInstance;
            }
        }

        public override void Init()
        {
            mTimeDelay = 0;
        }

        public override void Update(float dt)
        {

            if (mTimeDelay <= 0)
            {
                // A negative remainder left by draining is clamped back to 0 here.
                mTimeDelay = 0;
                return;
            }
            else if (mTimeDelay < 5000)
            {
                // Example: one pop of 1000 drains to zero after 400 units of dt, so five pops must
                // come close together to reach 5000.
                mTimeDelay -= dt * mTimeMultiplier;
            }
            else if (mTimeDelay >= 5000)
            {
                mTimeDelay -= 5000;
                mTimeDelay -= dt * mTimeMultiplier;
                TrickSystem.Instance.ActivateNewTrick(TrickTypes.BALLOONBASHER);
                Sound.Instance.PlayCue("game", "crowd_bewildered");
            }

        }

        public override void Reset()
        {
            mTimeDelay = 0;
        }

        public void BalloonPoped()
        {
            mTimeDelay += 1000;
        }
    }
}
