/*
 * Draws the A-button icon centred on a position, with an opacity that pulses between 100 and 255
 * and is scaled by a fade factor the owning screen supplies. Init must run before Update or Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BRABEDOR.Framework;
using BRABEDOR.Screens;

namespace BRABEDOR
{
    public class ScreenItemA
    {
        Texture2D mATexture;
        Vector2 mPosition;
        Vector2 mAMidPoint;
        float mAlpha;
        float mAlphaSpeed = -0.2f;

        public Vector2 Position
        {
            set { mPosition = value; }
            get { return mPosition; }
        }

        public ScreenItemA()
        {

        }

        public void Init(ScreenManager screenmanager, Vector2 Position)
        {
            mATexture = screenmanager.Content.Load<Texture2D>("./texture/buttons/A-button");
            mAMidPoint = new Vector2(mATexture.Width, mATexture.Height) * 0.5f;
            mPosition = Position;
            mAlpha = 255;
        }

        public void Update(float dtMilli)
        {
            // At 0.2 per millisecond, one swing from 255 down to 100 takes 775 ms, and the sign
            // flips at each bound so the pulse reverses.
            mAlpha += mAlphaSpeed * dtMilli;
            if (mAlpha > 255)
            {
                mAlpha = 255;
                mAlphaSpeed = -mAlphaSpeed;
            }
            else if (mAlpha < 100)
            {
                mAlpha = 100;
                mAlphaSpeed = -mAlphaSpeed;
            }
        }

        public void Draw(ScreenManager screenmanager, float Alpha)
        {
            // The byte alpha is the pulse value times the caller's fade, so a pulse of 200 with a
            // fade of 0.5 gives 100. The mAMidPoint origin makes mPosition the icon's centre.
            screenmanager.SpriteBatch.Draw(mATexture, mPosition, null, Utility.WhiteAlpha((byte)(mAlpha*Alpha)), 0f,
                                           mAMidPoint, 0.8f, SpriteEffects.None, 0);
        }
    }
}
