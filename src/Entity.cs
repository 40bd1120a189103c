/*
 * An abstract game object that pairs a rendered sprite with an optional Farseer body and geometry.
 * Each constructor first takes a layer depth from the shared counter. Then either the texture
 * constructor builds the sprite, or the basic constructor is followed by SetupSprite. SetupPhysics
 * must come after the sprite, because it sizes the body from Width and Height. Setting Position
 * and Rotation moves both sprite and body, while Draw copies the geometry's pose back onto the
 * sprite each frame. Collisions go from the geometry's Collision handler through Collide to the
 * overridable CollideCallback, and Dispose takes body and geometry out of the simulator.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;

using FarseerGames.FarseerPhysics;

using BRABEDOR.Screens;
using BRABEDOR.Framework;

namespace BRABEDOR
{
    public abstract class Entity : IDisposable
    {
        /// <summary>
        /// Shared across all entities: each new entity gets a depth 0.001 lower, so later-created
        /// entities get a lower layer depth. Below zero it wraps back up by one, so the depth
        /// stays in the sprite batch's range of 0 to 1.
        /// </summary>
        protected static float mLastDepth = 1.0f;

        /// <summary>
        /// True once a sprite exists; SetupSprite throws if it is already set, and SetupPhysics
        /// throws if it is still false.
        /// </summary>
        protected bool mIsInit = false;
        protected EntityType mType = EntityType.NONE;

        protected bool mIsDrawn = false;    // false means entity will not be drawn in RenderBasic function call

        //rendered sprite
        protected Sprite mSprite;

        // physical representation of prop
        protected Body mBody;
        protected Geom mGeom;
        /// <summary>
        /// Records which simulator call added the geometry, so Dispose can remove it with the
        /// matching call.
        /// </summary>
        protected PhysicsHelper.CollideType mCollideType;
        /// <summary>
        /// Multiplies the sprite size to size the physics shape; for example a 64-pixel-wide sprite
        /// with scale 0.8 gets a 51.2-wide rectangle or a 25.6 radius circle.
        /// </summary>
        protected float mPhysicsScale = 1;

        // camera value
        protected float mDepth;

       // constructor deconstructors

        public Entity(EntityType type)
        {
            mType = type;
            // The first entity gets 0.999, the next 0.998, and so on; after about a thousand
            // entities the counter passes zero and is lifted back near 1.
            mLastDepth -= 0.001f;
            if (mLastDepth < 0.0f)
            {
                mLastDepth += 1.0f;
            }
            mDepth = mLastDepth;
            // Left false so the subclass must supply a sprite through SetupSprite before calling
            // SetupPhysics.
            mIsInit = false;
        }

        public Entity(EntityType type, Vector2 scaleFactor, string textureName)
        {
            mType = type;
            // Loads the texture through the screen manager's content and anchors the sprite at its
            // centre.
            mSprite = new Sprite(ScreenManager.Instance.Content, textureName, Anchor.MID_MID);
            mSprite.ScaleFactor = scaleFactor;

            mLastDepth -= 0.001f;
            if (mLastDepth < 0.0f)
            {
                mLastDepth += 1.0f;
            }
            mDepth = mLastDepth;
            // The sprite exists now, so a later SetupSprite call on this entity throws.
            mIsInit = true;
        }

        public virtual void Dispose ()
        {
            // The body is removed from the simulator before it is disposed.
            if (mBody != null)
            {
                PhysicsHelper.PhysicsSimulator.Remove(mBody);
                mBody.Dispose();
            }
            
            if (mGeom != null)
            {
                // Removal mirrors how SetupPhysics added the geometry, static or moving.
                if (mCollideType == PhysicsHelper.CollideType.STATIC)
                {
                    PhysicsHelper.PhysicsSimulator.Remove(mGeom);
                }
                else if (mCollideType == PhysicsHelper.CollideType.MOVING)
                {
                    PhysicsHelper.PhysicsSimulator.RemoveMoving(mGeom);
                }
                mGeom.Dispose();
            }
        }

        // components set up functions

#region setups
        protected void SetupSprite(Sprite sprite)
        {
            // Only valid after the basic constructor; a second sprite setup is rejected.
            if (mIsInit)
            {
                throw new Exception("Entity already initialized. Call basic constructor Entity(EntityType)");
            }

            mSprite = sprite;

            mIsInit = true;
        }

        protected void SetupPhysics(PhysicsHelper.PhysicsType physicsType, PhysicsHelper.CollideType collideType, float physicsScale, float mass)
        {
            if (!mIsInit)
            {
                // Width and Height read mSprite, so the shape cannot be sized without it.
                throw new Exception("no sprite defined yet in this prop!");
            }

            mPhysicsScale = physicsScale;

            if (physicsType == PhysicsHelper.PhysicsType.CIRCLE)
            {
                // Circle radius is half the scaled sprite width, so a non-square sprite is fitted
                // by its width only.
                mBody = BodyFactory.Instance.CreateCircleBody(PhysicsHelper.PhysicsSimulator, Width / 2 * mPhysicsScale, mass);
            }
            else if (physicsType == PhysicsHelper.PhysicsType.RECTANGLE)
            {
                mBody = BodyFactory.Instance.CreateRectangleBody(PhysicsHelper.PhysicsSimulator, Width * mPhysicsScale, Height * mPhysicsScale, mass);
            }

            if (physicsType == PhysicsHelper.PhysicsType.CIRCLE)
            {
                // The geometry uses the same radius or size as the body, so the collision shape
                // matches the mass shape.
                mGeom = FarseerGames.FarseerPhysics.Collisions.GeomFactory.Instance.CreateCircleGeom(mBody, Width / 2 * mPhysicsScale, 10);
            }
            else if (physicsType == PhysicsHelper.PhysicsType.RECTANGLE)
            {
                mGeom = FarseerGames.FarseerPhysics.Collisions.GeomFactory.Instance.CreateSimpleRectangleGeom(mBody, Width * mPhysicsScale, Height * mPhysicsScale, Vector2.Zero, 0);
            }

            mCollideType = collideType;
            // Static and moving geometries go into separate simulator lists; the choice is stored
            // above for Dispose.
            if (mCollideType == PhysicsHelper.CollideType.STATIC)
            {
                PhysicsHelper.PhysicsSimulator.Add(mGeom);
            }
            else if (mCollideType == PhysicsHelper.CollideType.MOVING)
            {
                PhysicsHelper.PhysicsSimulator.AddMoving(mGeom);
            }
            
            // Routes the simulator's contacts into Collide, whose return value goes back to the
            // simulator.
            mGeom.Collision = new Geom.CollisionEventHandler(Collide);

            // Every body starts static and enabled; callers such as Props may overwrite IsStatic
            // afterwards.
            mBody.IsStatic = true;
            mBody.Enabled = true;
            // Tags point back to this entity, so collision code holding only a body or geometry
            // can reach it.
            mBody.Tag = this;
            mGeom.Tag = this;
        }

#endregion
        #region accessors
        public EntityType Type { get { return mType; } }
        public bool IsInit { get { return mIsInit; } }

        public bool IsDrawn { get { return mIsDrawn; } set { mIsDrawn = value; } }

        /// <summary>
        /// Width and Height come from the sprite, so they need mSprite to be set.
        /// </summary>
        public float Width { get { return mSprite.Width; } }
        public float Height { get { return mSprite.Height; } }

        public Vector2 Origin { get { return mSprite.Origin; } }

        public float PhysicsScale { get { return mPhysicsScale; } }
        public Body Body { get { return mBody; } }
        public Geom Geom { get { return mGeom; } }

        // dual sided -> affects both the physics and rendering component

        public Vector2 Position
        {
            get { return mSprite.Position; }
            // Moves the body too, so sprite and physics start each placement at the same point.
            set
            {
                mSprite.Position = value;
                if (mBody != null)
                {
                    mBody.Position = value;
                }
            }
        }

        public float Rotation
        {
            get
            {
                return mSprite.Rotation;
            }
            set
            {
                mSprite.Rotation = value;
                if (mBody != null)
                {
                    mBody.Rotation = value;
                }
            }
        }

        public Vector2 ScaleFactor { get { return mSprite.ScaleFactor; } set { mSprite.ScaleFactor = value; } }

        public Color TintColor { get { return mSprite.ColorTint; } set { mSprite.ColorTint = value; } }
        public bool Visible { get { return mSprite.Visible; } set { mSprite.Visible = value; } }
        
        #endregion

        /// <summary>
        /// Rotates the sprite's centred box by Rotation and returns the minimum corner as an offset
        /// from the centre; Position is not added.
        /// </summary>
        public virtual Vector2 GetLowerBound()
        {
            Vector2 lower, upper;
            Utility.RotateAABB(new Vector2(-mSprite.Width * 0.5f, -mSprite.Height * 0.5f), new Vector2(mSprite.Width * 0.5f, mSprite.Height * 0.5f), Rotation, out lower, out upper);
            return lower;
        }

        /// <summary>
        /// Same rotated box as GetLowerBound, returning the maximum corner.
        /// </summary>
        public virtual Vector2 GetUpperBound()
        {
            Vector2 lower, upper;
            Utility.RotateAABB(new Vector2(-mSprite.Width * 0.5f, -mSprite.Height * 0.5f), new Vector2(mSprite.Width * 0.5f, mSprite.Height * 0.5f), Rotation, out lower, out upper);
            return upper;
        }

        /// <summary>
        /// Clears the body's motion state where a body exists and rewinds the sprite animation to
        /// frame 0.
        /// </summary>
        public virtual void Reset()
        {
            if (mBody != null)
            {
                mBody.SoftResetDynamics();
            }
            if (mSprite != null)
            {
                mSprite.CurrentFrame = 0;
            }
        }

        /// <summary>
        /// When a geometry exists its simulated pose wins over any pose set on the sprite; the
        /// depth from construction is reapplied on every draw.
        /// </summary>
        public virtual void Draw()
        {
            if (mGeom != null)
            {
                mSprite.Position = mGeom.Position;
                mSprite.Rotation = mGeom.Rotation;
            }
            mSprite.Depth = mDepth;
            mSprite.RenderBasic(ScreenManager.Instance.SpriteBatch);
        }

        /// <summary>
        /// Advances only the sprite; the body is not touched here.
        /// </summary>
        public virtual void Update(float elapsedMilliseconds)
        {
            mSprite.Update(elapsedMilliseconds);
        }

        public virtual bool CollideCallback(Geom geometry1, Geom geometry2, ContactList contactList)
        {
            return true;
        }

        /// <summary>
        /// Fixed delegate target for the geometry, so subclasses change collision behaviour by
        /// overriding CollideCallback.
        /// </summary>
        public bool Collide(Geom geometry1, Geom geometry2, ContactList contactList)
        {
            return CollideCallback(geometry1, geometry2, contactList);
        }
    }
}
