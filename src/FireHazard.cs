/*
 * A rotating hazard that carries a second, static physics rectangle, the fire, attached beyond one
 * edge of its body. The fire turns with the body and flings any ragdoll it touches away, reporting
 * a hit once. The constructors build the base hazard with FromData and remember the starting pose
 * for Reset. SetupFire then creates the fire body and geometry, hooks their collision event and,
 * in the map editor, prepares a shared half-transparent circle showing the fire's reach. Update
 * copies the body's rotation onto the fire and spawns fire particles, and Dispose removes both
 * fire objects from the simulator.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using BRABEDOR.Particles;
using BRABEDOR.Framework;
using BRABEDOR.Gameplay;
using Microsoft.Xna.Framework.Graphics;
using BRABEDOR.Screens;

namespace BRABEDOR
{
    public class FireHazard : Hazard
    {
        /// <summary>
        /// Radians per millisecond: 1000 ms gives about 1.571 rad, a quarter turn, so a full turn
        /// takes about 4 seconds.
        /// </summary>
        protected const float mRotationPerMS = 0.0015707965f;
        protected const string mTextureName = "./texture/hazard/firehazard";

        private Body mFireBody;
        private Geom mFireGeom;
        private Vector2 mOriginalPosition;
        private float mOriginalRotation;
        /// <summary>
        /// Shared by every instance. It is loaded by the first hazard built in the map editor, and
        /// the circle's scale and origin are computed from that hazard's fire radius and reused by
        /// later ones.
        /// </summary>
        private static Texture2D mCircleTexture = null;
        private static float mCircleScaleFireRadius = 1;
        private static Color mCircleAlpha;
        private static Vector2 mCircleOrigin;

        /// <summary>
        /// The bounds are ±170 units scaled per axis, for example (-340, -170) for a scale factor
        /// of (2, 1).
        /// </summary>
        public override Vector2 GetLowerBound()
        {
            return new Vector2(-170.0f * ScaleFactor.X, -170.0f * ScaleFactor.Y);
        }

        public override Vector2 GetUpperBound()
        {
            return new Vector2(170.0f * ScaleFactor.X, 170.0f * ScaleFactor.Y);
        }
        public FireHazard(EntityType type,Vector2 position, Vector2 scaleFactor, float rotation)
            : base(type)
        {
            HazardData hazardData = new HazardData();
            hazardData.Body.Position = position;
            hazardData.Body.Rotation = rotation;
            hazardData.Origin = Vector2.Zero;
            hazardData.ScaleFactor = scaleFactor;
            hazardData.Visible = true;
            // With collision response off, contacts with the hazard body produce no physical push.
            hazardData.Geom.CollisionResponseEnabled = false;
            hazardData.PhysicsScale = 1.0f;
            mOriginalPosition = position;
            mOriginalRotation = rotation;
            FromData(mTextureName, hazardData);
            // SetupFire reads ScaleFactor, Height, mPhysicsScale and mBody, so it follows
            // FromData.
            SetupFire(); 
        }

        public FireHazard(EntityType type, HazardData data) : base(type)
        {
            FromData(mTextureName, data);
            // Here the original pose is taken from the data rather than from arguments.
            mOriginalPosition = data.Body.Position;
            mOriginalRotation = data.Body.Rotation;
            SetupFire(); 
        }

        private void SetupFire()
        {
            // Example: scale (1, 1), physics scale 1 and Height 100 give a 50 by 100 fire, offset
            // 100 units from the centre, with fireRadius 150.
            float fireWidth = 50.0f * ScaleFactor.X * mPhysicsScale;
            float fireHeight = 100.0f * ScaleFactor.Y * mPhysicsScale;
            float fireRadius = (Height / 2.0f) + fireHeight;
            mFireBody = BodyFactory.Instance.CreateRectangleBody(PhysicsHelper.PhysicsSimulator, fireWidth, fireHeight, 5.0f);
            // An offset of half the hazard height plus half the fire height puts the fire
            // rectangle flush against the hazard's edge along its local Y axis.
            mFireGeom = GeomFactory.Instance.CreateRectangleGeom(mFireBody, fireWidth, fireHeight, new Vector2(0.0f, (Height + fireHeight) / 2.0f),0 );
            PhysicsHelper.PhysicsSimulator.Add(mFireGeom);
            mFireBody.IsStatic = true;
            mFireBody.Enabled = true;
            mFireBody.Tag = this;
            mFireGeom.Tag = this;
            // Cat4 colliding only with Cat3 limits the fire to objects in category 3.
            mFireGeom.CollisionCategories = FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat4;
            mFireGeom.CollidesWith = FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat3;
            mFireGeom.Collision += new Geom.CollisionEventHandler(FireCollide);
            // The fire body is static and placed once at the hazard's position. Update changes
            // only its rotation, so the offset geometry swings around this point.
            mFireBody.Position = mBody.Position;
            if (mCircleTexture == null && EntitiesManager.GameScreen is MapEditorScreen)
            {
                mCircleTexture = ScreenManager.Instance.Content.Load<Texture2D>("./texture/props/prop_radius_cue");
                mCircleAlpha = Utility.WhiteAlpha(128);
                // The scale calculation below treats the texture as a circle of one radius, so a
                // non-square texture throws.
                if (mCircleTexture.Width != mCircleTexture.Height)
                {
                    throw new Exception("width and height of circle texture should be the same");
                }

                int radius = mCircleTexture.Width >> 1;

                // Continuing the example, a 256 px wide texture has radius 128, giving a scale of
                // 150 / 128 ≈ 1.17.
                mCircleScaleFireRadius = fireRadius / radius;

                mCircleOrigin = new Vector2(radius, radius);
            }
            else if(mCircleTexture != null && EntitiesManager.GameScreen is SingleGamePlayScreen)
            {
                // Building a hazard on the gameplay screen drops the editor circle, so Draw skips
                // it there.
                mCircleTexture = null;
            }
        }

        /// <summary>
        /// Removes the fire body and geometry from the simulator and disposes them before the base
        /// cleans up the hazard itself.
        /// </summary>
        public override void Dispose()
        {
            if (mFireBody != null)
            {
                PhysicsHelper.PhysicsSimulator.Remove(mFireBody);
                mFireBody.Dispose();
            }
            if (mFireGeom != null)
            {
                PhysicsHelper.PhysicsSimulator.Remove(mFireGeom);
                mFireGeom.Dispose();
            }
            base.Dispose();
        }

        /// <summary>
        /// Base reset runs first, then the body's position and rotation are restored from
        /// construction; the geometry and the fire follow the body.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            mBody.Position = mOriginalPosition;
            mBody.Rotation = mOriginalRotation;
        }

        public override void Update(float elapsedMilliseconds)
        {
            // Only rotation is copied; because the fire geometry is offset from the body, this
            // swings the flames around the hazard.
            mFireBody.Rotation = mBody.Rotation;

            if (IsDrawn)
            {
                // Particles follow the fire body's position and rotation and are spawned only
                // while the hazard is drawn.
                ParticleManager.SpawnParticle(ParticleType.FIRE_HAZARD, mFireBody.Position,mFireBody.Rotation);
            }
            base.Update(elapsedMilliseconds);
        }

        public override void Draw()
        {
            // The reach circle shows only while editing, not in the editor's test mode, and it is
            // drawn before the hazard sprite.
            if (mCircleTexture != null && !((MapEditorScreen)EntitiesManager.GameScreen).MapTestMode)
            {
                ScreenManager.Instance.SpriteBatch.Draw(mCircleTexture, mGeom.Position, null, mCircleAlpha, 0,
                    mCircleOrigin, mCircleScaleFireRadius, SpriteEffects.None, 0.0f);
            }
            base.Draw();
        }


        /// <summary>
        /// Returning true keeps the contact for the hazard body itself; hits are applied only in
        /// FireCollide.
        /// </summary>
        public override bool CollideCallback(FarseerGames.FarseerPhysics.Collisions.Geom geometry1, FarseerGames.FarseerPhysics.Collisions.Geom geometry2, FarseerGames.FarseerPhysics.Collisions.ContactList contactList)
        {
            return true;
        }

        public bool FireCollide(FarseerGames.FarseerPhysics.Collisions.Geom geometry1, FarseerGames.FarseerPhysics.Collisions.Geom geometry2, FarseerGames.FarseerPhysics.Collisions.ContactList contactList)
        {
            // Only ragdoll parts, tagged with BodyTag, are affected; other geometry touching the
            // fire is ignored, but the method still returns true.
            if (geometry2.Tag is BodyTag)
            {
                Ragdoll ragdoll = ((BodyTag)geometry2.Tag).mRagDoll;
                // The velocity of the ragdoll's Body part is mirrored about the first contact
                // normal. For example, velocity (100, 0) against normal (-1, 0) reflects to (-100,
                // 0), normalises to (-1, 0) and becomes (-5000, 0).
                Vector2 bounceDirection = Vector2.Reflect(ragdoll.GetBody("Body").LinearVelocity, contactList[0].Normal);
                bounceDirection.Normalize();

                // A zero velocity normalises to NaN, so the direction falls back to (1, 1), which
                // is not unit length and gives a speed of about 7071.
                if (float.IsNaN(bounceDirection.X))
                    bounceDirection = Vector2.One;

                // Pending forces are cleared before the fling velocity is applied.
                ragdoll.ClearForce();
                ragdoll.ApplyLinearVelocity(bounceDirection * 5000.0f);
                // The hit is reported only while mHit is false. Setting it and restarting
                // mHitDuration stops continued contact from reporting again on each step until
                // mHit is cleared.
                if (!mHit)
                {
                    mHitDuration = 0.0f;
                    mHit = true;
                    GamePlayManager.Instance.HitEntity(Type, ((BodyTag)geometry2.Tag).mCharacter, 0, contactList[0].Position, 0.0f);
                }
            }

            return true;
        }
    }


    public class FireHazardClockWise : FireHazard
    {
        public FireHazardClockWise(Vector2 Position, Vector2 ScaleFactor, float Rotation) : base(EntityType.FIREHAZARD, Position, ScaleFactor, Rotation)
        {
        }

        public FireHazardClockWise(HazardData data)
            : base(EntityType.FIREHAZARD, data)
        {
        }

        /// <summary>
        /// Rotation is advanced before base.Update, so the fire copies this frame's angle. With
        /// XNA's downward Y axis, a growing angle turns clockwise; at 16 ms per frame that is about
        /// 0.025 rad per frame.
        /// </summary>
        public override void Update(float elapsedMilliseconds)
        {
            mBody.Rotation   += (mRotationPerMS * elapsedMilliseconds);
            base.Update(elapsedMilliseconds);
        }
    }
}
