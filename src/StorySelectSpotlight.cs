/*
 * Produces a swinging rotation angle, in radians, for a spotlight, moving back and forth between a
 * random upper and a random lower bound. Update must be called once per frame to advance it, and
 * GetRotation returns the current angle. Each time the angle reaches a bound, it snaps to that
 * bound, reverses, picks a new speed and redraws that bound.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BRABEDOR
{
    public class StorySelectSpotlight
    {
        #region Fields

        /// <summary>
        /// True while the angle rises toward f_spotlightUp, and false while it falls toward
        /// f_spotlightLow.
        /// </summary>
        private bool b_spotlightbounce;
        private float f_spotlightRot;
        private float f_spotlightSpeed;
        private float f_spotlightUp;
        private float f_spotlightLow;
        
        private static int i_spotlightminspeed = 20;
        private static int i_spotlightmaxspeed = 30;

        #endregion

        #region Constructor

        public StorySelectSpotlight()
        {
            f_spotlightRot = MathHelper.ToRadians
                (BRABEDOR.Framework.Utility.RandomInt(90) - 45);
            // The speed is a degree value from RandomInt(20, 30) scaled by 0.01 per Update. For
            // example, 25 degrees gives 0.25 degrees per Update.
            f_spotlightSpeed = MathHelper.ToRadians(BRABEDOR.Framework.Utility.RandomInt(i_spotlightminspeed, i_spotlightmaxspeed)) * 0.01f;
            f_spotlightUp = MathHelper.ToRadians(BRABEDOR.Framework.Utility.RandomInt(30) + 50);
            f_spotlightLow = MathHelper.ToRadians(BRABEDOR.Framework.Utility.RandomInt(30) - 80);
            b_spotlightbounce = false;
        }

        #endregion

        #region Update

        public void Update()
        {
            if (b_spotlightbounce)
            {
                // Steps only if the step would stay inside the bound. Otherwise it lands exactly
                // on the bound and never overshoots.
                if (f_spotlightRot + f_spotlightSpeed < f_spotlightUp)
                {
                    f_spotlightRot += f_spotlightSpeed;
                }
                else
                {
                    b_spotlightbounce = false;
                    f_spotlightRot = f_spotlightUp;
                    f_spotlightSpeed = MathHelper.ToRadians(BRABEDOR.Framework.Utility.RandomInt(i_spotlightminspeed, i_spotlightmaxspeed)) * 0.01f;
                    // Later upper bounds come from RandomInt(70) + 10 degrees, a different range
                    // from the first one set in the constructor.
                    f_spotlightUp = MathHelper.ToRadians(BRABEDOR.Framework.Utility.RandomInt(70) + 10);
                }
            }
            else
            {
                if (f_spotlightRot - f_spotlightSpeed > f_spotlightLow)
                {
                    f_spotlightRot -= f_spotlightSpeed;
                }
                else
                {
                    b_spotlightbounce = true;
                    f_spotlightRot = f_spotlightLow;
                    f_spotlightSpeed = MathHelper.ToRadians(BRABEDOR.Framework.Utility.RandomInt(i_spotlightminspeed, i_spotlightmaxspeed)) * 0.01f;
                    // The lower bound is redrawn as the negative of RandomInt(70) + 10 degrees,
                    // which mirrors the upper range.
                    f_spotlightLow = -MathHelper.ToRadians(BRABEDOR.Framework.Utility.RandomInt(70) + 10);
                }
            }
        }

        #endregion

        #region Acessor

        public float GetRotation()
        {
            return f_spotlightRot;
        }

        #endregion
    }
}
