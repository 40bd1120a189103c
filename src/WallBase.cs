using System;
using System.Collections.Generic;
using System.Linq;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BRABEDOR.Framework;

// The WallBase class is a subclass of Props and handles
// and implements the ability of a common "wall" obstacle.
// It is made of WallBB's which only serve purpose to
// describe the bounding boxes of each wall because it is not 
// a simple rectangle or a perfect square.

namespace BRABEDOR
{
    /// <summary>
    /// A static wall prop whose collision shape is a set of circle and rectangle geoms on one
    /// rectangle body, so that irregular wall outlines can be approximated.
    /// </summary>
    public class WallBase : Props
    {
        /// <summary>
        /// Speed, not force: the bounce direction is normalized and multiplied by this, so a
        /// character always leaves a wall at this speed.
        /// </summary>
        protected const float mFeedbackForce = 2500f;

        // Whether the wall is supposed to appear mirrored or not
        protected bool mFlip;
        
        // Collection of geoms that make up the wall's Farseer physics body
        protected List<Geom> mGeomList;

        /// <summary>
        /// Setting this only changes the sprite's facing; the geoms built in the constructor keep
        /// their original layout.
        /// </summary>
        public bool Flip
        {
            get { return mFlip; }
            set 
            { 
                // Walls whose data forbids mirroring ignore the setter, so the sprite and
                // collision shape cannot disagree.
                if(mAllowFlip)
                {
                    mFlip = value;
                    mSprite.Effect = (mFlip == true) ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
                }
            }
        }

        // Useful when the level doesn't permit the wall to be mirrored
        protected bool mAllowFlip = true;

        public WallBase(EntityType type) : base(type)
        {
        }

        // Constructor
        public WallBase(Vector2 position, Vector2 scaleFactor, float rotation, EntityType type, WallData wallData)
            : base(type, scaleFactor, wallData.File)
        {
            // Ignore the scaling of the sprite
            mPhysicsScale = 1f;
            // Must be set before the geoms are built, because every bounding box size and origin
            // is multiplied by it.
            ScaleFactor = scaleFactor;

            // If the wall is allowed to be mirrored
            if (wallData.Flip == true)
            {
                // Checks from which side of the map, the wall was loaded from
                // and based on that determines if it should be mirrored or not
                if (position.X > ThemeManager.Instance.MapWidth >> 1)
                {
                    // Walls loaded right of the map's horizontal centre are mirrored, so
                    // mirrorable walls face inward from either side.
                    mFlip = true;
                }

                mAllowFlip = true;
            }
            else
            {
                // Set the boolean values accordingly
                mAllowFlip = false;
                // Both flags stay false here, so a later Flip assignment cannot mirror this wall.
                mFlip = false;
            }

            // Based on the flip value, mirror the wall's sprite
            mSprite.Effect = (mFlip == true) ? SpriteEffects.FlipHorizontally : SpriteEffects.None;

            // Create the physic's body based on wall's width and height and static scaling
            mBody = BodyFactory.Instance.CreateRectangleBody(PhysicsHelper.PhysicsSimulator, Width * mPhysicsScale, Height * mPhysicsScale, 1.0f);
            // Static, so other bodies bounce off the wall and it never moves.
            mBody.IsStatic = true;
            mBody.Enabled = true;
            // The tag lets collision code find this wall from the body.
            mBody.Tag = this;

            // Create a list to all the geometries
            mGeomList = new List<Geom>();

            // If we need to mirror the wall
            if (mFlip)
            {
                // Iterates through the flip wall bounding boxes
                foreach (WallBB wallBB in wallData.FlipBoundingBoxes)
                {
                    // If its a sphere
                    if (wallBB.Sphere)
                    {
                        // Create a circle geometry with the specified params
                        mGeomList.Add(GeomFactory.Instance.CreateCircleGeom(PhysicsHelper.PhysicsSimulator, mBody, wallBB.Size.X * ScaleFactor.X, 16, wallBB.Origin * ScaleFactor, 0f));
                    }
                    else
                    {
                        // Otherwise, its a simple rectangle
                        mGeomList.Add(GeomFactory.Instance.CreateSimpleRectangleGeom(PhysicsHelper.PhysicsSimulator, mBody, wallBB.Size.X * ScaleFactor.X, wallBB.Size.Y * ScaleFactor.Y, wallBB.Origin * ScaleFactor, 0f));
                    }

                    // Set the collision handler
                    mGeomList[mGeomList.Count - 1].Collision = new Geom.CollisionEventHandler(Collide);

                    // Set the collision categories of the last geom to props, with collisions with ragdolls only
                    mGeomList[mGeomList.Count - 1].CollisionCategories = FarseerGames.FarseerPhysics.Enums.CollisionCategories.Category1;
                    // Geoms sit in category 1 and only collide with category 3.
                    mGeomList[mGeomList.Count - 1].CollidesWith = FarseerGames.FarseerPhysics.Enums.CollisionCategories.Category3;
                    // Each geom is tagged with the wall so a hit on any part can be traced back to
                    // it.
                    mGeomList[mGeomList.Count - 1].Tag = this;
                }
            }
            else
            {
                // Same as above, only for non-mirrored walls
                // Iterate through all the bounding boxes of the wall
                foreach (WallBB wallBB in wallData.BoundingBoxes)
                {
                    // If its a sphere
                    if (wallBB.Sphere)
                    {
                        // Create a circle geometry with the specified params
                        mGeomList.Add(GeomFactory.Instance.CreateCircleGeom(PhysicsHelper.PhysicsSimulator, mBody, wallBB.Size.X * ScaleFactor.X, 16, wallBB.Origin * ScaleFactor, 0f));
                    }
                    else
                    {
                        // Otherwise, it's simply a rectangle
                        mGeomList.Add(GeomFactory.Instance.CreateSimpleRectangleGeom(PhysicsHelper.PhysicsSimulator, mBody, wallBB.Size.X * ScaleFactor.X, wallBB.Size.Y * ScaleFactor.Y, wallBB.Origin * ScaleFactor, 0f));
                    }

                    // Set the collision handler
                    mGeomList[mGeomList.Count - 1].Collision = new Geom.CollisionEventHandler(Collide);

                    // Set the collision categories of the last geom to props, with collisions with ragdolls only
                    mGeomList[mGeomList.Count - 1].CollisionCategories = FarseerGames.FarseerPhysics.Enums.CollisionCategories.Category1;
                    // Same category setup as the mirrored branch; the two branches differ only in
                    // which box list they read.
                    mGeomList[mGeomList.Count - 1].CollidesWith = FarseerGames.FarseerPhysics.Enums.CollisionCategories.Category3;
                    mGeomList[mGeomList.Count - 1].Tag = this;
                }
            }

            // Set the position and rotation
            Position = position;
            // Position and rotation are applied after the geoms exist, so every part of the wall
            // moves with the body.
            Rotation = rotation;
        }

        // The collide callback function for when a prop collides with something
        public override void PropCollideCallback(Geom geometry1, Geom geometry2, ContactList contactList)
        {
            // The base response runs first; the bounce below then replaces the character's
            // velocity.
            base.PropCollideCallback(geometry1, geometry2, contactList);

            // Only ragdoll parts carry a BodyTag; collisions with anything else get no bounce.
            if (geometry2.Tag is BodyTag)
            {
                Ragdoll character = ((BodyTag)geometry2.Tag).mRagDoll;

                // Only the first contact point is used, even when several are reported.
                Vector2 reflect = Vector2.Reflect(character.GetRootBody().LinearVelocity, contactList[0].Normal);
                reflect.Normalize();

                // if the reflection vector is invalid or too short, use the contact normal instead
                if (float.IsNaN(reflect.X) || reflect.Length() < 0.5f)
                {
                    // A character at rest has zero velocity, and normalizing zero gives NaN; the
                    // contact normal still pushes it away from the wall.
                    reflect = contactList[0].Normal;
                }

                character.ClearForce();
                // Forces are cleared first so the bounce velocity is not mixed with forces already
                // applied this step.
                character.ApplyLinearVelocity(reflect * mFeedbackForce);
            }
        }
    }
}
