#region Using Statements
using System;
using BRABEDOR.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace BRABEDOR.Screens
{
    /// <summary>
    /// Popup that shows a message over the dimmed screens below it. YES_NO boxes raise Accepted
    /// on A and Cancelled on B; OK boxes close only on A, raising Accepted; POPUP boxes take no
    /// input and stay until their owner calls ExitScreen. An answered box exits itself.
    /// </summary>
    public class MessageBoxScreen : GameScreen
    {
        #region Members

        private string mMessage;
        private MessageBoxType mType;

        private SpriteFont mFont;
        private Texture2D mBlankTexture;
        private Texture2D mAButton;
        private Texture2D mBButton;

        private const string mYesText = "Yes";
        private const string mNoText = "No";
        private const string mOkText = "Ok";

        private const float mButtonScale = 0.4f;
        private const float mPadding = 30f;
        private const float mBorder = 3f;
        private const float mIconGap = 10f;
        private const float mEntryGap = 60f;

        private Rectangle mBoxRectangle;
        private Vector2 mMessagePosition;
        private float mMessageScale;
        private Vector2 mAButtonPosition;
        private Vector2 mALabelPosition;
        private Vector2 mBButtonPosition;
        private Vector2 mBLabelPosition;

        #endregion

        #region Events

        public event EventHandler<EventArgs> Accepted;
        public event EventHandler<EventArgs> Cancelled;

        #endregion

        #region Initialization

        /// <summary>
        /// A yes/no question.
        /// </summary>
        public MessageBoxScreen(string message)
            : this(message, MessageBoxType.YES_NO)
        {
        }

        public MessageBoxScreen(string message, MessageBoxType type)
        {
            mMessage = message;
            mType = type;

            IsPopup = true;
            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        /// <summary>
        /// Loads the art and lays the box out around the message, centred on the screen. A
        /// message wider than 80% of the screen is scaled down to fit.
        /// </summary>
        public override void LoadGraphicsContent()
        {
            mFont = ScreenManager.Font;
            mBlankTexture = ScreenManager.Content.Load<Texture2D>("./texture/blank");
            mAButton = ScreenManager.Content.Load<Texture2D>("./texture/buttons/A-button");
            mBButton = ScreenManager.Content.Load<Texture2D>("./texture/buttons/B-button");

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 centre = new Vector2(viewport.Width, viewport.Height) * 0.5f;

            Vector2 messageSize = mFont.MeasureString(mMessage);
            mMessageScale = Math.Min(1f, viewport.Width * 0.8f / messageSize.X);
            messageSize *= mMessageScale;

            // The button row: the A entry, and for yes/no the B entry beside it.
            string aLabel = mType == MessageBoxType.YES_NO ? mYesText : mOkText;
            Vector2 aIcon = new Vector2(mAButton.Width, mAButton.Height) * mButtonScale;
            Vector2 bIcon = new Vector2(mBButton.Width, mBButton.Height) * mButtonScale;
            float aWidth = aIcon.X + mIconGap + mFont.MeasureString(aLabel).X;
            float bWidth = bIcon.X + mIconGap + mFont.MeasureString(mNoText).X;

            float rowWidth = 0f;
            float rowHeight = 0f;
            if (mType == MessageBoxType.YES_NO)
            {
                rowWidth = aWidth + mEntryGap + bWidth;
                rowHeight = Math.Max(Math.Max(aIcon.Y, bIcon.Y), mFont.LineSpacing);
            }
            else if (mType == MessageBoxType.OK)
            {
                rowWidth = aWidth;
                rowHeight = Math.Max(aIcon.Y, mFont.LineSpacing);
            }

            float rowGap = rowHeight > 0f ? mPadding * 0.5f : 0f;
            Vector2 boxSize = new Vector2(Math.Max(messageSize.X, rowWidth), messageSize.Y + rowGap + rowHeight) + Vector2.One * mPadding * 2f;
            Vector2 boxTopLeft = centre - boxSize * 0.5f;
            mBoxRectangle = new Rectangle((int)boxTopLeft.X, (int)boxTopLeft.Y, (int)boxSize.X, (int)boxSize.Y);

            mMessagePosition = new Vector2(centre.X - messageSize.X * 0.5f, boxTopLeft.Y + mPadding);

            // Icons and labels are centred on the row's middle line.
            float rowMiddle = mMessagePosition.Y + messageSize.Y + rowGap + rowHeight * 0.5f;
            float x = centre.X - rowWidth * 0.5f;
            mAButtonPosition = new Vector2(x, rowMiddle - aIcon.Y * 0.5f);
            mALabelPosition = new Vector2(x + aIcon.X + mIconGap, rowMiddle - mFont.LineSpacing * 0.5f);
            x += aWidth + mEntryGap;
            mBButtonPosition = new Vector2(x, rowMiddle - bIcon.Y * 0.5f);
            mBLabelPosition = new Vector2(x + bIcon.X + mIconGap, rowMiddle - mFont.LineSpacing * 0.5f);

            base.LoadGraphicsContent();
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// A accepts any box but a POPUP; B cancels only a yes/no box. The box then exits.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (mType == MessageBoxType.POPUP || IsExiting)
            {
                return;
            }

            if (input.MenuSelect)
            {
                if (Accepted != null)
                {
                    Accepted(this, EventArgs.Empty);
                }

                ExitScreen();
            }
            else if (mType == MessageBoxType.YES_NO && input.MenuCancel)
            {
                if (Cancelled != null)
                {
                    Cancelled(this, EventArgs.Empty);
                }

                ExitScreen();
            }
        }

        #endregion

        #region Draw

        public override void Draw(GameTime gameTime)
        {
            // Darken down the screens beneath the popup.
            ScreenManager.FadeBackBufferToBlack((TransitionAlpha * 2) / 3);

            Color white = Utility.WhiteAlpha(TransitionAlpha);
            Color boxColor = new Color((byte)20, (byte)20, (byte)20, (byte)(TransitionAlpha * 0.9f));
            Rectangle border = mBoxRectangle;
            border.Inflate((int)mBorder, (int)mBorder);

            // The colours are not premultiplied, like every WhiteAlpha tint.
            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            ScreenManager.SpriteBatch.Draw(mBlankTexture, border, white);
            ScreenManager.SpriteBatch.Draw(mBlankTexture, mBoxRectangle, boxColor);

            ScreenManager.SpriteBatch.DrawString(mFont, mMessage, mMessagePosition, white, 0f, Vector2.Zero, mMessageScale, SpriteEffects.None, 0f);

            if (mType != MessageBoxType.POPUP)
            {
                ScreenManager.SpriteBatch.Draw(mAButton, mAButtonPosition, null, white, 0f, Vector2.Zero, mButtonScale, SpriteEffects.None, 0f);
                ScreenManager.SpriteBatch.DrawString(mFont, mType == MessageBoxType.YES_NO ? mYesText : mOkText, mALabelPosition, white);
            }

            if (mType == MessageBoxType.YES_NO)
            {
                ScreenManager.SpriteBatch.Draw(mBButton, mBButtonPosition, null, white, 0f, Vector2.Zero, mButtonScale, SpriteEffects.None, 0f);
                ScreenManager.SpriteBatch.DrawString(mFont, mNoText, mBLabelPosition, white);
            }

            ScreenManager.SpriteBatch.End();
        }

        #endregion
    }
}
