/*
 * Draws the line "Press     to go Back" with a B-button icon next to it, centred on one position,
 * and both pulse together in opacity between 100 and 255. Init must load the font and texture
 * first, Update moves the pulse, and Draw multiplies it by the screen's fade.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BRABEDOR.Framework;
using BRABEDOR.Screens;

namespace BRABEDOR
{
    public class ScreenItemPressBtoGoBack
    {
        SpriteFont mFont;
        Texture2D mBTexture;
        Vector2 mPosition;
        Vector2 mBPosition;
        Vector2 mTextMidPoint;
        Vector2 mBMidPoint;
        float mAlpha;
        float mAlphaSpeed = -0.2f;

        string mText = "Press     to go Back";

        public Vector2 Position
        {
            set { mPosition = value; }
            get { return mPosition; }
        }

        public ScreenItemPressBtoGoBack()
        {

        }

        public void Init(ScreenManager screenmanager, Vector2 Position)
        {
            mFont = screenmanager.Content.Load<SpriteFont>("./font/bell");
            mBTexture = screenmanager.Content.Load<Texture2D>("./texture/buttons/B-button");
            // Half the measured string size puts the text's origin at its centre, so mPosition
            // marks the middle of the whole line.
            mTextMidPoint = mFont.MeasureString(mText) * 0.5f;
            mBMidPoint = new Vector2(mBTexture.Width, mBTexture.Height) * 0.5f;
            mPosition = Position;
            mAlpha = 255;
            // The icon sits 45 pixels left of the text centre. Changing mText moves that centre,
            // which changes where the icon lands among the words.
            mBPosition = new Vector2(-45, 0);
        }

        public void Update(float dtMilli)
        {
            // A pulse of 0.2 per millisecond takes 775 ms to go from 255 to 100, and the speed
            // flips sign at each clamp.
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
            screenmanager.SpriteBatch.DrawString(mFont, mText, mPosition, Utility.WhiteAlpha((byte)(mAlpha*Alpha)),
                                                 0f, mTextMidPoint, 1.0f, SpriteEffects.None, 0);

            // The icon uses the same alpha as the text so the two fade as one, and it is drawn at
            // 0.35 scale around its own centre.
            screenmanager.SpriteBatch.Draw(mBTexture, mPosition + mBPosition, null, Utility.WhiteAlpha((byte)(mAlpha*Alpha)), 0f,
                                           mBMidPoint, 0.35f, SpriteEffects.None, 0);
        }
    }
}
