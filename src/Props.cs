/*
 * An abstract scoring prop: an Entity whose geometry collides statically in category 1 against
 * category 3. It reports a hit to GamePlayManager when a geometry tagged with a BodyTag touches
 * it. FromData builds the sprite, score, pose and optional physics from PropsData, and WriteXML
 * writes the sprite's name, pose, scale and origin. Once a hit is reported, further contacts only
 * restart a timer, so a new hit can register after mHitDelay milliseconds without contact. Dispose
 * also unregisters the prop from EntitiesManager.
 */
using System;
using System.Xml;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using FarseerGames.FarseerPhysics.Collisions;
using BRABEDOR.Screens;
using BRABEDOR.Framework;
using BRABEDOR.Gameplay;

namespace BRABEDOR
{
    public abstract class Props: Entity
    {
        protected uint mScore;
        protected float mHitDuration;
        /// <summary>
        /// Milliseconds without contact needed before the prop can score another hit.
        /// </summary>
        protected float mHitDelay = 500.0f;

        private bool mHit = false;

        // properties

        public uint Score { get { return mScore; } }
        public bool Hit { get { return mHit; } }

        // constructor

        public Props (EntityType type)
            : base (type)
        {
        }

        public Props (EntityType type, Vector2 scaleFactor, string textureName)
            : base (type, scaleFactor, textureName)
        {
        }

        // setups

        protected void FromData (string textureName, PropsData data)
        {
            FromData(new Sprite(ScreenManager.Instance.Content, textureName, Anchor.MID_MID), data);
        }

        protected void FromData (Sprite sprite, PropsData data)
        {
            // Assigns the sprite directly rather than through SetupSprite, so it does not throw on
            // an already initialised entity; mIsInit is then set so SetupPhysics accepts the call.
            mSprite = sprite;
            mSprite.ScaleFactor = data.ScaleFactor;
            mScore = data.Score;

            mIsInit = true;

            // A PhysicsScale of zero or less leaves the prop without a body or geometry, so
            // setting Position then only moves the sprite.
            if (data.PhysicsScale > 0)
            {
                SetupPhysics(data);
            }

            // Set after physics, so the body gets the same starting pose as the sprite.
            Position = data.Body.Position;
            Rotation = data.Body.Rotation;
        }

        protected void SetupPhysics(PhysicsHelper.PhysicsType physicsType, float physicsScale, float mass)
        {
           
            // Props always use the static collide type and are filtered to collide only with
            // category 3.
            SetupPhysics(physicsType, PhysicsHelper.CollideType.STATIC, physicsScale, mass);
            mGeom.CollisionCategories = FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat1;
            mGeom.CollidesWith = FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat3;
        }

        private void SetupPhysics(PropsData data)
        {
            // Data values are copied after creation and override the IsStatic = true set by
            // Entity.SetupPhysics.
            SetupPhysics(data.PhysicsType, data.PhysicsScale, data.Body.Mass);
            mBody.Enabled = data.Body.Enabled;
            mBody.IgnoreGravity = data.Body.IgnoreGravity;
            mBody.IsStatic = data.Body.IsStatic;
            mBody.LinearDragCoefficient = data.Body.LinearDragCoefficient;
            mBody.RotationalDragCoefficient = data.Body.RotationalDragCoefficient;
            mBody.Mass = data.Body.Mass;
            mGeom.CollisionEnabled = data.Geom.CollisionEnabled;
            mGeom.CollisionResponseEnabled = data.Geom.CollisionResponseEnabled;
            mGeom.FrictionCoefficient = data.Geom.FrictionCoefficient;
            mGeom.RestitutionCoefficient = data.Geom.RestitutionCoefficient;

        }

        public virtual void WriteXML(XmlWriter xmlWriter)
        {
            // Writing requires a sprite; Name is ToString(), which is the type name unless a
            // subclass overrides it.
            if (!mIsInit)
            {
                throw new Exception("no sprite defined yet in this prop!");
            }

            xmlWriter.WriteStartElement("Entity");
                xmlWriter.WriteStartAttribute("Name");
                    xmlWriter.WriteValue(ToString());
                xmlWriter.WriteEndAttribute();

                xmlWriter.WriteStartAttribute("Position");
                    xmlWriter.WriteValue(Utility.Vec2ToString(mSprite.Position));
                xmlWriter.WriteEndAttribute();

                xmlWriter.WriteStartAttribute("Rotation");
                    xmlWriter.WriteValue(mSprite.Rotation);
                xmlWriter.WriteEndAttribute();

                xmlWriter.WriteStartAttribute("ScaleFactor");
                    xmlWriter.WriteValue(Utility.Vec2ToString(mSprite.ScaleFactor));
                xmlWriter.WriteEndAttribute();

                xmlWriter.WriteStartAttribute("Origin");
                    xmlWriter.WriteValue(Utility.Vec2ToString(mSprite.Origin));
                xmlWriter.WriteEndAttribute();
            xmlWriter.WriteEndElement();
        }

        public override void Dispose()
        {
            base.Dispose();

            // Unregisters from the entities manager after the physics objects are removed.
            EntitiesManager.RemoveProp(this);
        }

        public override void Reset()
        {
            // Clears the hit flag so the prop can score again after a reset.
            mHit = false;
            base.Reset();
        }

        public override void Update(float elapsedMilliseconds)
        {
            base.Update(elapsedMilliseconds);

            // Each Update adds elapsed time while hit; for example at 16 ms steps with no further
            // contact, mHitDuration passes 500 after 32 updates and the flag clears.
            if (mHit)
            {
                if (mHitDuration > mHitDelay)
                {
                    mHit = false;
                    mHitDuration = 0;
                }
                else
                {
                    mHitDuration += elapsedMilliseconds;
                }
            }
        }

        public virtual void PropCollideCallback(Geom geometry1, Geom geometry2, ContactList contactList)
        {
            // Only geometries tagged with a BodyTag count. The report carries the prop's type, the
            // tag's character, this prop's score, the first contact point and the ragdoll root
            // body's speed.
            if (geometry2.Tag is BodyTag)
            {
                if (!mHit)
                {
                    mHit = true;
                    GamePlayManager.Instance.HitEntity(Type, ((BodyTag)geometry2.Tag).mCharacter, mScore, contactList[0].Position, ((BodyTag)geometry2.Tag).mRagDoll.GetRootBody().LinearVelocity.Length());
                }
                // Any contact during the hit period restarts the timer, so continuous contact
                // keeps the prop in its hit state.
                mHitDuration = 0;
            }

        }

        /// <summary>
        /// Always returns true, which Collide passes back to the simulator.
        /// </summary>
        public override bool CollideCallback(Geom geometry1, Geom geometry2, ContactList contactList)
        {
            PropCollideCallback(geometry1, geometry2, contactList);
            return true;
        }
    }
}
