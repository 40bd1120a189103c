/*
 * Draws a pulsing "Press A to continue" prompt. Init loads the font and button texture and
 * measures their centres. Update bounces alpha between 100 and 255. Draw renders the text and a
 * small A-button icon, both scaled by an alpha the caller supplies.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using BRABEDOR.Framework;

namespace BRABEDOR
{
    public class ScreenItemPressAtoContiune
    {
        /// <summary>
        /// The run of spaces leaves room for the button icon drawn over it.
        /// </summary>
        private static readonly string mText = "Press     to continue"; 
        private SpriteFont mFont;
        private Texture2D mATexture;

        private Vector2 mPosition;
        private Vector2 mAPosition;
        private Vector2 mTextMidPoint;
        private Vector2 mAMidPoint;

        private float mAlphaSpeed = -0.2f;
        private float mAlpha;

        public Vector2 Position
        {
            get
            {
                return mPosition;
            }
            set
            {
                mPosition = value;
            }
        }

        public ScreenItemPressAtoContiune()
        { 
            
        }

        public void Init(Screens.ScreenManager screenmanager, Vector2 Position)
        {
            mFont = screenmanager.Content.Load<SpriteFont>("./font/bell");
            mATexture = screenmanager.Content.Load<Texture2D>("./texture/buttons/A-button");

            mTextMidPoint = mFont.MeasureString(mText) * 0.5f;
            mAMidPoint = new Vector2(mATexture.Width, mATexture.Height) * 0.5f;

            mPosition = Position;
            mAlpha = 255;

            // Offset from the text centre where the button icon sits, 45 units to the left.
            mAPosition = new Vector2(-45.0f, 0.0f);

        }

        public void Update(float dtMilli)
        {
            // At 0.2 per millisecond, a sweep from 255 down to 100 takes 775 ms before the
            // direction flips. If Init resets alpha to 255 while the speed is rising, the value
            // simply bounces on the next update.
            mAlpha += mAlphaSpeed * dtMilli;
            if (mAlpha > 255.0f)
            {
                mAlpha = 255.0f;
                mAlphaSpeed = -mAlphaSpeed;
            }
            else if (mAlpha < 100.0f)
            {
                mAlpha = 100.0f;
                mAlphaSpeed = -mAlphaSpeed;
            }
        }

        public void Draw(Screens.ScreenManager screenmanager, float Alpha)
        {
            // The caller's Alpha multiplies the pulse, so mAlpha 200 with Alpha 0.5 draws at 100.
            // Both draws use midpoint origins, which makes mPosition the centre of the text.
            screenmanager.SpriteBatch.DrawString(mFont, mText, mPosition, Utility.WhiteAlpha((byte)(mAlpha * Alpha)), 0.0f, mTextMidPoint, 1.0f, SpriteEffects.None, 0.0f);
            screenmanager.SpriteBatch.Draw(mATexture, mPosition + mAPosition, null, Utility.WhiteAlpha((byte)(mAlpha * Alpha)), 0.0f, mAMidPoint, 0.35f, SpriteEffects.None, 0.0f);
        }
    }
}
