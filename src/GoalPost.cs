/*
 * A ring-shaped goal post with back and front sprites, whose physics is three static rectangles:
 * two solid side posts and a middle bar that only senses contact. When a character's "Body" geom
 * touches the bar, PropCollideCallback switches all three off and reports the hit to
 * GamePlayManager. Reset switches them back on. While the post is flagged as drawn, it spawns
 * fire-ring particles on each update.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using BRABEDOR.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using BRABEDOR.Gameplay;
using BRABEDOR.Particles;

namespace BRABEDOR
{
    public class GoalPost : FrontandBackProps
    {
        private const float mFrontGoalPostOffsetX = -3f;
        private const float mFrontGoalPostOffsetY = 131f;
        private const string mBackTextureName = "./texture/props/goalpost/ring_back";
        private const string mFrontTextureName = "./texture/props/goalpost/ring_front";

        private Body mLeftBody;
        private Body mRightBody;
        private Body mMidBody;
        private Geom mLeftBox;
        private Geom mRightBox;
        private Geom mMidBox;

        public GoalPost(Vector2 position)
            : base(EntityType.GOALPOST, Vector2.One, GoalPost.mBackTextureName, GoalPost.mFrontTextureName)
        {
            Position = position;
            // Places the front ring sprite at (-3, 131) from the back sprite.
            FrontSpriteOffSet = new Vector2(mFrontGoalPostOffsetX, mFrontGoalPostOffsetY);
            Setup();
        }

        /// <summary>
        /// Only the body position is read from data; the scale stays at one.
        /// </summary>
        public GoalPost(PropsData data) 
            : base(EntityType.GOALPOST, Vector2.One, GoalPost.mBackTextureName, GoalPost.mFrontTextureName)
        {
            Position = data.Body.Position;
            FrontSpriteOffSet = new Vector2(mFrontGoalPostOffsetX, mFrontGoalPostOffsetY);
            Setup();
        }

        /// <summary>
        /// Width and Height are set by the base constructor, which runs before this. Example: 200
        /// by 300 gives 10 by 90 posts at x -80 and +90, y 120, and a 180 by 30 bar at y 100, all
        /// relative to Position.
        /// </summary>
        private void Setup()
        {
            mLeftBody = BodyFactory.Instance.CreateRectangleBody(PhysicsHelper.PhysicsSimulator, Width * 0.05f, Height * 0.3f, 1);
            mRightBody = BodyFactory.Instance.CreateRectangleBody(PhysicsHelper.PhysicsSimulator, Width * 0.05f, Height * 0.3f, 1);
            mMidBody = BodyFactory.Instance.CreateRectangleBody(PhysicsHelper.PhysicsSimulator, Width * 0.9f, Height * 0.1f, 1);
            mLeftBody.Position = Position + new Vector2(-Width * 0.5f + 20, 60 + Height * 0.2f);
            mRightBody.Position = Position + new Vector2(Width * 0.5f - 10, 60 + Height * 0.2f);
            mMidBody.Position = Position + new Vector2(0, 100);

            mLeftBox = GeomFactory.Instance.CreateRectangleGeom(PhysicsHelper.PhysicsSimulator, mLeftBody, Width * 0.05f, Height * 0.3f);
            mRightBox = GeomFactory.Instance.CreateRectangleGeom(PhysicsHelper.PhysicsSimulator, mRightBody, Width * 0.05f, Height * 0.3f);
            mMidBox = GeomFactory.Instance.CreateRectangleGeom(PhysicsHelper.PhysicsSimulator, mMidBody, Width * 0.9f, Height * 0.1f);

            mLeftBody.IsStatic = true;
            mLeftBody.Enabled = true;
            mLeftBody.Tag = this;
            mLeftBox.Tag = this;

            mRightBody.IsStatic = true;
            mRightBody.Enabled = true;
            mRightBody.Tag = this;
            mRightBox.Tag = this;

            mMidBox.Collision = Collide;
            // With category None and CollidesWith Cat3, the bar only meets Cat3 geoms, and with
            // collision response off it detects contact without pushing back.
            mMidBox.CollisionCategories = FarseerGames.FarseerPhysics.Enums.CollisionCategories.None;
            mMidBox.CollidesWith = FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat3;
            mMidBody.IsStatic = true;
            mMidBody.Enabled = true;
            mMidBody.Tag = this;
            mMidBox.Tag = this;
            mMidBox.CollisionResponseEnabled = false;
        }

        public override void Reset()
        {
            mMidBox.CollisionEnabled = true;
            mLeftBox.CollisionEnabled = true;
            mRightBox.CollisionEnabled = true;
        }

        public override void Update(float elapsedMilliseconds)
        {
            // IsDrawn is set by the grid's drawing pass, so particles spawn only while the post
            // has been drawn.
            if (IsDrawn)
            {
                ParticleManager.SpawnParticle(ParticleType.FIRE_RING, Position, 0);
            }

            base.Update(elapsedMilliseconds);
        }

        /// <summary>
        /// Only a BodyTag named "Body" counts, so other ragdoll parts are ignored. Turning off all
        /// three geoms stops further contacts until Reset. The hit is reported with the first
        /// contact point and the speed of the ragdoll's root body.
        /// </summary>
        public override void PropCollideCallback(Geom geometry1, Geom geometry2, ContactList contactList)
        {
            if (geometry2.Tag is BodyTag && !Hit && ((BodyTag)geometry2.Tag).mName == "Body")
            {
                mMidBox.CollisionEnabled = false;
                mLeftBox.CollisionEnabled = false;
                mRightBox.CollisionEnabled = false;

                GamePlayManager.Instance.HitEntity(
                    this.Type, 
                    ((BodyTag)geometry2.Tag).mCharacter, 
                    mScore, 
                    contactList[0].Position,
                    ((BodyTag)geometry2.Tag).mRagDoll.GetRootBody().LinearVelocity.Length());
            }
        }
    }
}
