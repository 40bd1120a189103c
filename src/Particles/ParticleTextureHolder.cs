/*
 * Holds a texture, the source rectangle to draw from it and that rectangle's centre point, for
 * particle drawing. The rectangle and origin are fixed at construction, and Dispose releases the
 * texture, after which Texture returns null.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace BRABEDOR.Particles
{
    public class ParticleTextureHolder : IDisposable
    {
        #region Internal Variables
        #region Member Variables Decalaration
        private Texture2D mTexture;
        private Vector2 mOrigin;
        private Rectangle mRectangle;
        #endregion
        #endregion
        #region Properties
        /// <summary>
        /// Gets the mTexture
        /// </summary>
        public Texture2D Texture
        {
            get { return mTexture; }
        }

        /// <summary>
        /// Gets the mOrigin
        /// </summary>
        public Vector2 Origin
        {
            get { return mOrigin; }
        }

        /// <summary>
        /// Gets the mRectangle
        /// </summary>
        public Rectangle Rectangle
        {
            get { return mRectangle; }
        }
        #endregion
        #region Initialisation
        /// <summary>
        /// Constructor
        /// </summary>
        public ParticleTextureHolder(Texture2D texture, Rectangle? rectangle)
        {
            mTexture = texture;
            // Create rectangle and center it around the texture's origin
            if (rectangle.HasValue)
            {
                mRectangle = rectangle.Value;
            }
            else
            {
                // When no rectangle is given the whole texture is used, so texture must not be
                // null on this path.
                mRectangle = new Rectangle(0, 0, texture.Width, texture.Height);
            }
            // Origin is half the rectangle's size, measured from the rectangle's own corner, and
            // the shift drops the remainder for odd sizes: a 65x32 rectangle gives (32, 16).
            mOrigin = new Vector2(mRectangle.Width >> 1, mRectangle.Height >> 1);
        }
        #endregion
        #region IDisposable implementation

        public void Dispose()
        {
            mTexture.Dispose();
            mTexture = null;

        }

        #endregion
    }
}
