/*
 * Extends a physics ragdoll with a ghost effect. BeginShowGhost records every body part's position
 * and rotation, Update holds the ghost and then fades it, and DrawBasic draws the live parts
 * followed by the frozen pose in ghost textures. The class also stores a ragdoll type, an
 * expression with per-expression face textures, and a dash flag. Draw wraps DrawBasic in its own
 * SpriteBatch Begin/End using the camera matrix.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;

namespace BRABEDOR.Framework
{
    public class RagdollSlinky : Ragdoll
    {
        private RagDollType mRagDollType = RagDollType.SHIFTY;
        public RagDollType RagDollType
        {
            get { return mRagDollType; }
            set { mRagDollType = value; }
        }

        #region Face

        private Dictionary<Expression, Texture2D> mFace = new Dictionary<Expression, Texture2D>();
        public Expression Expression
        {
            get { return mExpression; }
            set { mExpression = value; }
        }

        Expression mExpression;

        #endregion

        Texture2D mDashLegL;
        Texture2D mDashLegR;

        private bool mDash = false;
        public bool Dash
        {
            get { return mDash; }
            set { mDash = value; }
        }

        #region Ghost

        bool mDrawGhost;
        float mGhostDuration;
        /// <summary>
        /// Ghost alpha on a 0–255 scale; it starts at 180 and, once fading begins, loses
        /// mGhostFadeSpeed per unit of time.
        /// </summary>
        float mGhostAlpha = 180;
        float mGhostFadeSpeed = 0.15f;

        List<Texture2D> mGhostTexture;
        /// <summary>
        /// Both arrays hold one entry per body part and are sized once from mBodyParts.Count in the
        /// constructor, so the part count must not change afterwards.
        /// </summary>
        Vector2[] mBodyPositionSnapShot;
        float[] mBodyRotationSnapShot;

        #endregion

        public RagdollSlinky(GraphicsDevice graphicsDevice, ContentManager content, PhysicsSimulator physicsSimulator, string xmlDoc, Vector2 position,
                        float rotation, Vector2 scale, string rootNode, Character character) : 
            base(graphicsDevice, content, physicsSimulator, xmlDoc, position, rotation, scale, rootNode, character)
        {
            mDashLegR = content.Load<Texture2D>("./texture/character/ragdoll/ragdoll_lowerleg_dash");
            mDashLegL = content.Load<Texture2D>("./texture/character/ragdoll/ragdoll_lowerleg_dash_invert");

            // DrawGhost picks ghost textures by body-part index, so this list's order must match
            // mBodyParts and it needs at least as many entries as there are parts. The last four
            // entries repeat the four limb textures.
            mGhostTexture = new List<Texture2D>();
            mGhostTexture.Add(content.Load<Texture2D>("./texture/character/ragdollghost/ragdoll_body"));
            mGhostTexture.Add(content.Load<Texture2D>("./texture/character/ragdollghost/ragdoll_head"));
            mGhostTexture.Add(content.Load<Texture2D>("./texture/character/ragdollghost/ragdoll_lowerarm"));
            mGhostTexture.Add(content.Load<Texture2D>("./texture/character/ragdollghost/ragdoll_lowerleg"));
            mGhostTexture.Add(content.Load<Texture2D>("./texture/character/ragdollghost/ragdoll_upperarm"));
            mGhostTexture.Add(content.Load<Texture2D>("./texture/character/ragdollghost/ragdoll_upperleg"));

            mGhostTexture.Add(content.Load<Texture2D>("./texture/character/ragdollghost/ragdoll_lowerarm"));
            mGhostTexture.Add(content.Load<Texture2D>("./texture/character/ragdollghost/ragdoll_lowerleg"));
            mGhostTexture.Add(content.Load<Texture2D>("./texture/character/ragdollghost/ragdoll_upperarm"));
            mGhostTexture.Add(content.Load<Texture2D>("./texture/character/ragdollghost/ragdoll_upperleg"));

            mExpression = Expression.NONE;

            mBodyPositionSnapShot = new Vector2[mBodyParts.Count];
            mBodyRotationSnapShot = new float[mBodyParts.Count];
        }

        public void AddExpression(Expression expression, string texture)
        {
            // Dictionary.Add throws if the expression already has a texture, so each expression
            // can be added only once.
            mFace.Add(expression, mContent.Load<Texture2D>(texture));
        }

        public void BeginShowGhost()
        {
            // Each call restarts the effect: alpha goes back to 180, the timer to 0, and a fresh
            // snapshot replaces any earlier one.
            mGhostAlpha = 180;
            mGhostDuration = 0;

            // Vector2 and float are value types, so the snapshot stays still while the physics
            // bodies keep moving.
            for (int i = 0; i < mBodyParts.Count; i++)
            {
                mBodyPositionSnapShot[i] = mBodyParts[i].PhyBody.Position;
                mBodyRotationSnapShot[i] = mBodyParts[i].PhyBody.Rotation;
            }

            mDrawGhost = true;
        }

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);

            // Handle ghost
            if (mDrawGhost)
            {
                mGhostDuration += deltaTime;

                // The ghost holds its starting alpha for 500 units of time, then fades at 0.15 per
                // unit: 180 / 0.15 = 1200 more. With millisecond steps it therefore lasts about
                // 1.7 seconds.
                if (mGhostDuration >= 500f)
                {
                    mGhostAlpha -= mGhostFadeSpeed * deltaTime;

                    if (mGhostAlpha <= 0)
                    {
                        // Only the flag is cleared; the snapshot stays until the next
                        // BeginShowGhost.
                        mDrawGhost = false;
                    }
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch, byte alpha)
        {
            // BackToFront sorting makes each part's Depth decide the overlap order, and everything
            // is drawn through the camera matrix.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront, SaveStateMode.SaveState, Camera.Instance.CameraMatrix);
            DrawBasic(spriteBatch, alpha);
            spriteBatch.End();
        }

        public override void DrawBasic(SpriteBatch spriteBatch, byte alpha)
        {
            // One alpha is used for every live part, and each part's Scale is multiplied by the
            // ragdoll-wide mScale.
            Color color = Utility.WhiteAlpha(alpha);
            for (int i = 0; i < mBodyParts.Count; i++)
            {
                spriteBatch.Draw(mBodyParts[i].Texture, mBodyParts[i].PhyBody.Position,
                                 null, color,
                                 mBodyParts[i].PhyBody.Rotation, mBodyParts[i].Origin,
                                 mBodyParts[i].Scale * mScale, SpriteEffects.None,
                                 mBodyParts[i].Depth);
            }

            // Draw ghost
            if (mDrawGhost)
            {
                // The ghost is drawn in the same batch after the live parts, at each part's own
                // depth.
                DrawGhost(spriteBatch);
            }
        }

        private void DrawGhost(SpriteBatch spriteBatch)
        {
            // Clamping to 0–255 before the byte cast keeps the last, possibly negative, fade step
            // in range.
            Color color = Utility.WhiteAlpha((byte)MathHelper.Clamp(mGhostAlpha, 0f, 255f));

            for (int i = 0; i < mBodyParts.Count; i++)
            {
                spriteBatch.Draw(mGhostTexture[i], mBodyPositionSnapShot[i],
                 null, color,
                 mBodyRotationSnapShot[i], mBodyParts[i].Origin,
                 mBodyParts[i].Scale * mScale, SpriteEffects.None,
                 mBodyParts[i].Depth);
            }
        }
    }
}
