/*
 * Balloon and health pickups share CollectableBase, and each is a static body whose geometry
 * reports contacts without a physical response. Once Hit is set after the base Props callback, the
 * body and collision are switched off and Update fades the tint from alpha 1 to 0, after which the
 * entity stops updating. Reset restores collision, category and full alpha. The health pickup also
 * grows while fading and gets its scale back on Reset, while the balloon picks a random texture
 * and carries a score.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Enums;
using BRABEDOR.Framework;
using BRABEDOR.Screens;

namespace BRABEDOR
{
    /// <summary>
    /// Entity for collecting balloon
    /// </summary>
    public class CollectableBase : Props
    {
        /// <summary>
        /// Alpha lost per millisecond, so fading from 1 to 0 takes about 333 ms, roughly 20 frames
        /// at 60 fps.
        /// </summary>
        protected const float mFadeSpeed = 0.003f;
        protected float mAlpha = 1.0f;

        public CollectableBase(EntityType type) : base(type)
        {
        }

        public override void Reset()
        {
            mBody.Enabled = true;
            mGeom.CollisionEnabled = true;
            mGeom.CollisionCategories = CollisionCategories.Cat2;
            mAlpha = 1.0f;
            TintColor = Utility.WhiteAlpha(mAlpha);
            base.Reset();
        }

        public override void Update(float elapsedMilliseconds)
        {
            // A fully faded collectable does nothing more, not even sprite animation, until Reset
            // sets alpha back to 1.
            if (mAlpha <= 0.0f)
            {
                return;
            }

            if (Hit)
            {
                mAlpha -= mFadeSpeed * elapsedMilliseconds;
                // Clamping keeps alpha at exactly 0 so the early return above catches it.
                mAlpha = MathHelper.Max(0.0f, mAlpha);
            }

            TintColor = Utility.WhiteAlpha(mAlpha);
            mSprite.Update(elapsedMilliseconds);
        }

        public override void PropCollideCallback(Geom geometry1, Geom geometry2, ContactList contactList)
        {
            base.PropCollideCallback(geometry1, geometry2, contactList);

            // Read after the base callback runs; disabling the body and geometry once Hit is set
            // keeps the pickup from colliding again while it fades.
            if (Hit)
            {
                mBody.Enabled = false;
                mGeom.CollisionEnabled = false;
            }
        }
    }

    public class CollectableHealth : CollectableBase
    {
        private const string mTextureName = "./texture/props/powerup/life_up_icon";
        /// <summary>
        /// Scale given at construction, restored by Reset to undo the growth applied while fading.
        /// </summary>
        private Vector2 mOriginalScaleFactor;

        public CollectableHealth(Vector2 position)
            : base(EntityType.COLLECTABLEHEALTH)
        {
            PropsData data = new PropsData();
            data.Body.Position = position;
            data.Body.Rotation = 0.0f;
            data.Origin = Vector2.Zero;   //centered at sprite center, at 400x100 scale use (-200, -50) for left and (200, -50) for right
            data.ScaleFactor = Vector2.One;
            data.Visible = true;
            data.PhysicsScale = 1.0f;
            FromData(mTextureName, data);
            mOriginalScaleFactor = data.ScaleFactor;

            mBody.IsStatic = true;
            mBody.LinearDragCoefficient = 5.0f;
            mGeom.CollisionResponseEnabled = false;
            // Reset runs last so collision, category Cat2 and alpha are set after FromData has
            // built the body and geometry.
            Reset();
        }

        public CollectableHealth(PropsData data)
            : base(EntityType.COLLECTABLEHEALTH)
        {
            FromData(mTextureName, data);
            mOriginalScaleFactor = data.ScaleFactor;
            mBody.IsStatic = true;
            mBody.LinearDragCoefficient = 5.0f;
            mGeom.CollisionResponseEnabled = false;
            Reset();
        }

        public override void Reset()
        {
            ScaleFactor = mOriginalScaleFactor;
            base.Reset();
        }

        public override void Update(float elapsedMilliseconds)
        {
            // Tested before the base update so the scale stops growing once the fade is done.
            if (mAlpha <= 0.0f)
            {
                return;
            }

            base.Update(elapsedMilliseconds);

            if (Hit)
            {
                // Grows 10% per update while fading. Over about 20 frames this is 1.1^20, roughly
                // 6.7 times the original scale.
                ScaleFactor *= 1.1f;
            }
        }
    }

    public class Collectable : CollectableBase
    {
        private const string mTextureBlueName = "./texture/props/blue_balloon";
        private const string mTextureRedName = "./texture/props/red_balloon";
        private const string mTextureGreenName = "./texture/props/green_balloon";

        private const uint mBalloonScore = 200;

        public Collectable(Vector2 position, Vector2 scaleFactor, float rotation)
            : base(EntityType.COLLECTABLES)
        {
            // Blue is kept as the default for any value the switch does not list.
            string texture = mTextureBlueName;
            switch (Utility.RandomInt(2))
            {
                case 0: texture = mTextureBlueName; break;
                case 1: texture = mTextureRedName; break;
                case 2: texture = mTextureGreenName; break;
            }

            PropsData data = new PropsData();
            data.Body.Position = position;
            data.Body.Rotation = rotation;
            data.Origin = Vector2.Zero;   //centered at sprite center, at 400x100 scale use (-200, -50) for left and (200, -50) for right
            data.ScaleFactor = scaleFactor;
            data.Visible = true;
            data.PhysicsScale = 1.0f;
            FromData(texture, data);

            mBody.IsStatic = true;
            mBody.LinearDragCoefficient = 5.0f;
            mGeom.CollisionResponseEnabled = false;
            // Sets mScore to the balloon value of 200.
            mScore = mBalloonScore;
            Reset();
        }

        public Collectable(PropsData data)
            : base(EntityType.COLLECTABLES)
        {
            string texture = mTextureBlueName;
            switch (Utility.RandomInt(2))
            {
                case 0: texture = mTextureBlueName; break;
                case 1: texture = mTextureRedName; break;
                case 2: texture = mTextureGreenName; break;
            }

            FromData(texture, data);

            mBody.IsStatic = true;
            mBody.LinearDragCoefficient = 5.0f;
            mGeom.CollisionResponseEnabled = false;
            mScore = mBalloonScore;
            Reset();
        }
    }
}
