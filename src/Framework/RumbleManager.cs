using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace BRABEDOR.Framework
{
    /// <summary>
    /// Singleton that vibrates the active player's pad for a set time. Update must be called once
    /// a frame so the motors are stopped when the time runs out.
    /// </summary>
    public class RumbleManager
    {
        #region Members

        private static RumbleManager mInstance;

        /// <summary>
        /// The pad that was told to vibrate, so the stop goes to the same pad even if another
        /// one became the active player meanwhile.
        /// </summary>
        private PlayerIndex mPlayer;

        /// <summary>
        /// Milliseconds of vibration left; zero when the pad is still.
        /// </summary>
        private float mTimeLeft;

        #endregion

        #region Singleton

        public static RumbleManager Instance
        {
            get
            {
                if (mInstance == null) mInstance = new RumbleManager();
                return mInstance;
            }
        }

        private RumbleManager()
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Vibrates both motors of the active pad at strength (0 to 1) for durationMs
        /// milliseconds. A new call replaces the one still running.
        /// </summary>
        public void SetRumble(float strength, float durationMs)
        {
            if (mTimeLeft > 0f && mPlayer != InputState.Instance.ActivePlayer)
            {
                GamePad.SetVibration(mPlayer, 0f, 0f);
            }

            mPlayer = InputState.Instance.ActivePlayer;
            mTimeLeft = durationMs;
            GamePad.SetVibration(mPlayer, strength, strength);
        }

        /// <summary>
        /// Counts the vibration down and stops the pad when its time is up.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (mTimeLeft <= 0f)
            {
                return;
            }

            mTimeLeft -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (mTimeLeft <= 0f)
            {
                mTimeLeft = 0f;
                GamePad.SetVibration(mPlayer, 0f, 0f);
            }
        }

        #endregion
    }
}
