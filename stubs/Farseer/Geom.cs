// Small replacement for Farseer Physics, written for this port from the game's calls only.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Enums;

namespace FarseerGames.FarseerPhysics.Collisions
{
    /// <summary>One touching point: Normal points from the handler's own geom to the other.</summary>
    public class Contact
    {
        internal float mPenetration;

        internal Contact(Vector2 position, Vector2 normal, float penetration)
        {
            Position = position;
            Normal = normal;
            mPenetration = penetration;
        }

        public Vector2 Position { get; private set; }
        public Vector2 Normal { get; private set; }
    }

    /// <summary>The contacts of one pair of geoms in one step.</summary>
    public class ContactList : List<Contact>
    {
        /// <summary>The same points seen from the other geom (normals reversed).</summary>
        internal ContactList Reversed()
        {
            ContactList list = new ContactList();
            foreach (Contact contact in this)
            {
                list.Add(new Contact(contact.Position, -contact.Normal, contact.mPenetration));
            }
            return list;
        }
    }

    /// <summary>
    /// A collision shape fixed to a body: a circle (radius) or a box (half extents), placed at an
    /// offset and rotation in the body's frame.
    /// </summary>
    public class Geom : IDisposable
    {
        /// <summary>Called with the handler's own geom first. Returning false cancels the response.</summary>
        public delegate bool CollisionEventHandler(Geom geometry1, Geom geometry2, ContactList contactList);

        public CollisionEventHandler Collision;

        #region Fields
        internal Body mBody;
        internal Vector2 mOffset;
        internal float mRotationOffset;
        internal float mRadius;         // > 0 for a circle
        internal Vector2 mHalfSize;     // for a box
        internal bool mIsDisposed;

        // World pose and bounds, refreshed by the simulator before each collision pass.
        internal Vector2 mCenter;
        internal Vector2 mAxis;
        internal Vector2 mMin;
        internal Vector2 mMax;
        #endregion

        public Geom()
        {
            CollisionCategories = CollisionCategories.All;
            CollidesWith = CollisionCategories.All;
            CollisionEnabled = true;
            CollisionResponseEnabled = true;
            FrictionCoefficient = 0.2f;
            RestitutionCoefficient = 0f;
        }

        internal Geom(Body body, float radius, Vector2 halfSize, Vector2 offset, float rotationOffset) : this()
        {
            mBody = body;
            mRadius = radius;
            mHalfSize = halfSize;
            mOffset = offset;
            mRotationOffset = rotationOffset;
        }

        #region Properties
        public Body Body { get { return mBody; } }
        public CollisionCategories CollisionCategories { get; set; }
        public CollisionCategories CollidesWith { get; set; }
        public bool CollisionEnabled { get; set; }
        /// <summary>False makes a sensor: handlers run but nothing is pushed.</summary>
        public bool CollisionResponseEnabled { get; set; }
        public float FrictionCoefficient { get; set; }
        public float RestitutionCoefficient { get; set; }
        public object Tag { get; set; }

        /// <summary>World position of the shape's centre.</summary>
        public Vector2 Position { get { return mBody.ToWorld(mOffset); } }

        /// <summary>World rotation; setting it turns the body so the geom gets this rotation.</summary>
        public float Rotation
        {
            get { return mBody.Rotation + mRotationOffset; }
            set { mBody.Rotation = value - mRotationOffset; }
        }
        #endregion

        /// <summary>Marks the geom dead; the simulator drops it at its next step.</summary>
        public void Dispose()
        {
            mIsDisposed = true;
        }

        internal void Refresh()
        {
            float angle = mBody.Rotation + mRotationOffset;
            mCenter = mBody.ToWorld(mOffset);
            mAxis = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
            Vector2 extent;
            if (mRadius > 0)
            {
                extent = new Vector2(mRadius, mRadius);
            }
            else
            {
                float ax = Math.Abs(mAxis.X);
                float ay = Math.Abs(mAxis.Y);
                extent = new Vector2(ax * mHalfSize.X + ay * mHalfSize.Y, ay * mHalfSize.X + ax * mHalfSize.Y);
            }
            mMin = mCenter - extent;
            mMax = mCenter + extent;
        }

        /// <summary>Box corners, and the outward normal of the edge from corner i to corner i+1.</summary>
        internal void GetBox(Vector2[] corners, Vector2[] normals)
        {
            Vector2 u = mAxis;
            Vector2 v = new Vector2(-u.Y, u.X);
            Vector2 hu = u * mHalfSize.X;
            Vector2 hv = v * mHalfSize.Y;
            corners[0] = mCenter + hu + hv;
            corners[1] = mCenter - hu + hv;
            corners[2] = mCenter - hu - hv;
            corners[3] = mCenter + hu - hv;
            normals[0] = v;
            normals[1] = -u;
            normals[2] = -v;
            normals[3] = u;
        }
    }

    /// <summary>Makes circle and box geoms on a body.</summary>
    public class GeomFactory
    {
        private static GeomFactory mInstance = new GeomFactory();

        public static GeomFactory Instance { get { return mInstance; } }

        private GeomFactory()
        {
        }

        /// <summary>A circle centred on the body. The edge count is not needed: circles are exact.</summary>
        public Geom CreateCircleGeom(Body body, float radius, int edgeCount)
        {
            return new Geom(body, radius, Vector2.Zero, Vector2.Zero, 0f);
        }

        /// <summary>A circle at an offset from the body, registered with the simulator.</summary>
        public Geom CreateCircleGeom(PhysicsSimulator physicsSimulator, Body body, float radius, int edgeCount, Vector2 offset, float rotationOffset)
        {
            Geom geom = new Geom(body, radius, Vector2.Zero, offset, rotationOffset);
            physicsSimulator.Add(geom);
            return geom;
        }

        public Geom CreateRectangleGeom(Body body, float width, float height, Vector2 offset, float rotationOffset)
        {
            return new Geom(body, 0f, new Vector2(width, height) * 0.5f, offset, rotationOffset);
        }

        /// <summary>As above; the last value (a precision setting in the callers' data) is not needed.</summary>
        public Geom CreateRectangleGeom(Body body, float width, float height, Vector2 offset, float rotationOffset, float precision)
        {
            return CreateRectangleGeom(body, width, height, offset, rotationOffset);
        }

        /// <summary>A box centred on the body, registered with the simulator.</summary>
        public Geom CreateRectangleGeom(PhysicsSimulator physicsSimulator, Body body, float width, float height)
        {
            return CreateRectangleGeom(physicsSimulator, body, width, height, Vector2.Zero, 0f);
        }

        /// <summary>A box at an offset from the body, registered with the simulator.</summary>
        public Geom CreateRectangleGeom(PhysicsSimulator physicsSimulator, Body body, float width, float height, Vector2 offset, float rotationOffset)
        {
            Geom geom = CreateRectangleGeom(body, width, height, offset, rotationOffset);
            physicsSimulator.Add(geom);
            return geom;
        }

        /// <summary>A plain box, the same shape CreateRectangleGeom makes.</summary>
        public Geom CreateSimpleRectangleGeom(Body body, float width, float height, Vector2 offset, float rotationOffset)
        {
            return CreateRectangleGeom(body, width, height, offset, rotationOffset);
        }

        public Geom CreateSimpleRectangleGeom(PhysicsSimulator physicsSimulator, Body body, float width, float height, Vector2 offset, float rotationOffset)
        {
            return CreateRectangleGeom(physicsSimulator, body, width, height, offset, rotationOffset);
        }
    }
}
