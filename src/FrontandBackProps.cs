/*
 * A base for props drawn as two layers: a back sprite handled by Props and an optional front
 * sprite drawn at an offset that turns and scales with the prop. The Rotation, ScaleFactor and
 * FrontSpriteOffSet setters each recompute the cached transformed offset, and DrawFront uses it to
 * place the front sprite. Subclasses built with the type-only constructor get no front sprite, so
 * Visible and the setters then act on the back sprite alone.
 */
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using BRABEDOR.Framework;

namespace BRABEDOR
{
    public abstract class FrontandBackProps : Props
    {
        private Vector2 mFrontSpriteOffSet = Vector2.Zero;
        public Vector2 FrontSpriteOffSet
        {
            get { return mFrontSpriteOffSet; }
            set
            {
                mFrontSpriteOffSet = value;
                mTransformedSpriteOffset = Utility.RotatePoint(mFrontSpriteOffSet, Rotation) * ScaleFactor;
            }
        }

        /// <summary>
        /// Holds RotatePoint's result multiplied per component by ScaleFactor; e.g. a rotated
        /// offset of (10, 5) with scale (2, 3) gives (20, 15).
        /// </summary>
        Vector2 mTransformedSpriteOffset = Vector2.Zero;

        private Sprite mFrontSprite;

        #region SettingsForAll

        public bool Visible
        {
            get 
            { 
                if(mFrontSprite != null)
                    return mFrontSprite.Visible; 
                else
                    return mSprite.Visible; 
            }
            set
            {
                if (mFrontSprite != null)
                    mFrontSprite.Visible = value; 

                mSprite.Visible = value;
            }
        }

        /// <summary>
        /// These members use new, not override, so a call through a Props-typed reference reaches
        /// the base setter and skips the front-sprite and offset updates.
        /// </summary>
        public new Vector2 ScaleFactor
        {
            get { return base.ScaleFactor; }
            set 
            { 
                base.ScaleFactor = value;
                if (mFrontSprite != null)
                    mFrontSprite.SetScale(value);

                mTransformedSpriteOffset = Utility.RotatePoint(mFrontSpriteOffSet, Rotation) * ScaleFactor;
            }
        }

        public new Vector2 Position
        {
            get { return base.Position; }
            set { base.Position = value; }
        }

        public new float Rotation
        {
            get { return base.Rotation; }
            set 
            { 
                base.Rotation = value;
                 
                if(mFrontSprite != null)
                    mFrontSprite.Rotation = mSprite.Rotation;

                mTransformedSpriteOffset = Utility.RotatePoint(mFrontSpriteOffSet, Rotation) * ScaleFactor;
            }
        }

        #endregion

        #region BodyCreation

        public FrontandBackProps(EntityType type, Vector2 scaleFactor, string backtextureName, string frontTextureName)
            : base(type, scaleFactor, backtextureName)
        {
            // Front Sprite
            mFrontSprite = new Sprite(Screens.ScreenManager.Instance.Content, frontTextureName, Anchor.MID_MID);
            mFrontSprite.ScaleFactor = scaleFactor;
        }

        public FrontandBackProps(PropsData data, EntityType type, string backtextureName, string frontTextureName) : base(type)
        {
             // From Data
            FromData(backtextureName, data);

            // Front Sprite
            mFrontSprite = new Sprite(Screens.ScreenManager.Instance.Content, frontTextureName, Anchor.MID_MID);
            mFrontSprite.ScaleFactor = data.ScaleFactor;

            // Set position.
            Position = data.Body.Position;
            Rotation = data.Body.Rotation;
        }

        public FrontandBackProps(EntityType type) : base(type)
        {
        }

        #endregion

        public virtual void DrawFront()
        {
            mFrontSprite.ColorTint = TintColor;
            mFrontSprite.Position = mSprite.Position + mTransformedSpriteOffset;
            // A slightly smaller depth than the back sprite keeps the front layer ordered against
            // it. The tint is copied on every draw so it follows changes to TintColor.
            mFrontSprite.Depth = mDepth - 0.0001f;
            mFrontSprite.RenderBasic(Screens.ScreenManager.Instance.SpriteBatch);
        }  
    }
}
