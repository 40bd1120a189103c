// Small replacement for Farseer Physics, written for this port from the game's calls only.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;

namespace FarseerGames.FarseerPhysics
{
    /// <summary>
    /// The physics world, in pixels and seconds. Each Update integrates gravity and forces,
    /// finds contacts (sort-and-sweep on x, then exact circle/box tests), calls the geoms'
    /// Collision handlers, then solves contacts and joints with sequential impulses.
    /// Two geoms meet when either one's category is in the other's CollidesWith.
    /// </summary>
    public class PhysicsSimulator
    {
        #region Fields
        private const int Iterations = 10;
        private const float MaxTravel = 12f;   // px a body may move in one sub-step
        private const int MaxSubSteps = 8;
        private static readonly Comparison<Geom> mByMinX = (x, y) => x.mMin.X.CompareTo(y.mMin.X);

        private Vector2 mGravity;
        private List<Body> mBodyList = new List<Body>();
        private List<Geom> mGeomList = new List<Geom>();
        private List<Joint> mJointList = new List<Joint>();
        private ArbiterList mArbiterList = new ArbiterList();

        private List<Geom> mActiveGeoms = new List<Geom>();
        private List<Joint> mActiveJoints = new List<Joint>();
        private List<Arbiter> mTouching = new List<Arbiter>();
        private ContactList mScratch = new ContactList();
        // Handlers run once per pair per Update; later sub-steps reuse their answer.
        private Dictionary<(Geom, Geom), bool> mReported = new Dictionary<(Geom, Geom), bool>();
        #endregion

        /// <summary>
        /// The map size is not needed: the sort-and-sweep broad phase has no fixed bounds.
        /// </summary>
        public PhysicsSimulator(Vector2 gravity, float worldWidth, float worldHeight)
        {
            mGravity = gravity;
        }

        #region Lists
        public List<Body> BodyList { get { return mBodyList; } }
        public List<Geom> GeomList { get { return mGeomList; } }
        public List<Joint> JointList { get { return mJointList; } }
        public ArbiterList ArbiterList { get { return mArbiterList; } }

        public void Add(Geom geom)
        {
            if (!mGeomList.Contains(geom))
            {
                mGeomList.Add(geom);
            }
        }

        /// <summary>Same as Add: whether a geom moves is decided each step by its body's IsStatic.</summary>
        public void AddMoving(Geom geom)
        {
            Add(geom);
        }

        public void Remove(Geom geom)
        {
            mGeomList.Remove(geom);
        }

        public void RemoveMoving(Geom geom)
        {
            Remove(geom);
        }

        internal void Add(Body body)
        {
            mBodyList.Add(body);
        }

        public void Remove(Body body)
        {
            mBodyList.Remove(body);
        }

        internal void Add(Joint joint)
        {
            mJointList.Add(joint);
        }

        public void Remove(Joint joint)
        {
            mJointList.Remove(joint);
        }

        public void Clear()
        {
            mBodyList.Clear();
            mGeomList.Clear();
            mJointList.Clear();
            mArbiterList.Clear();
        }
        #endregion

        #region Update
        /// <summary>Advances the world by dt seconds, in sub-steps short enough that no body jumps far.</summary>
        public void Update(float dt)
        {
            if (dt <= 0f)
            {
                return;
            }
            mBodyList.RemoveAll(b => b.mIsDisposed);
            mGeomList.RemoveAll(g => g.mIsDisposed);
            mJointList.RemoveAll(j => j.mIsDisposed);
            mReported.Clear();

            float maxSpeed = 0f;
            foreach (Body body in mBodyList)
            {
                body.BeginStep();
                if (body.IsMoving)
                {
                    maxSpeed = Math.Max(maxSpeed, body.LinearVelocity.Length());
                }
            }
            // Farseer's simulator advances by the given dt in a single step, but this stub splits
            // dt into 1 to 8 equal sub-steps so that no moving body travels much over 12 px in one
            // of them. For example, at dt = 1/60 with gravity negligible, a top speed of 600 px/s
            // gives 10/12, which rounds up to 1 step; 1800 px/s gives 30/12 = 2.5, which rounds up
            // to 3.
            int steps = (int)MathHelper.Clamp((float)Math.Ceiling((maxSpeed + mGravity.Length() * dt) * dt / MaxTravel), 1, MaxSubSteps);
            for (int i = 0; i < steps; i++)
            {
                Step(dt / steps);
            }
        }

        private void Step(float dt)
        {
            foreach (Body body in mBodyList)
            {
                if (body.IsMoving)
                {
                    body.IntegrateVelocity(mGravity, dt);
                }
            }

            FindContacts();

            float invDt = 1f / dt;
            mActiveJoints.Clear();
            foreach (Joint joint in mJointList)
            {
                if (joint.IsActive)
                {
                    joint.PreStep(invDt);
                    mActiveJoints.Add(joint);
                }
            }
            List<Arbiter> arbiters = mArbiterList.mItems;
            foreach (Arbiter arbiter in arbiters)
            {
                arbiter.PreStep(invDt);
            }
            for (int i = 0; i < Iterations; i++)
            {
                foreach (Arbiter arbiter in arbiters)
                {
                    arbiter.ApplyImpulse();
                }
                foreach (Joint joint in mActiveJoints)
                {
                    joint.ApplyImpulse();
                }
            }

            foreach (Body body in mBodyList)
            {
                if (body.IsMoving)
                {
                    body.IntegratePosition(dt);
                }
            }
        }

        private static bool CanCollide(Geom geom)
        {
            return geom.CollisionEnabled && !geom.mIsDisposed && geom.Body != null && geom.Body.Enabled && !geom.Body.mIsDisposed;
        }

        /// <summary>Fills the arbiter list with the touching pairs that get a response.</summary>
        private void FindContacts()
        {
            mActiveGeoms.Clear();
            foreach (Geom geom in mGeomList)
            {
                if (CanCollide(geom))
                {
                    geom.Refresh();
                    mActiveGeoms.Add(geom);
                }
            }
            mActiveGeoms.Sort(mByMinX);

            mTouching.Clear();
            for (int i = 0; i < mActiveGeoms.Count; i++)
            {
                Geom a = mActiveGeoms[i];
                for (int j = i + 1; j < mActiveGeoms.Count && mActiveGeoms[j].mMin.X <= a.mMax.X; j++)
                {
                    Geom b = mActiveGeoms[j];
                    if (b.mMin.Y > a.mMax.Y || b.mMax.Y < a.mMin.Y || a.Body == b.Body ||
                        (!a.Body.IsMoving && !b.Body.IsMoving) ||
                        ((a.CollisionCategories & b.CollidesWith) == 0 && (b.CollisionCategories & a.CollidesWith) == 0))
                    {
                        continue;
                    }
                    Narrowphase.Collide(a, b, mScratch);
                    if (mScratch.Count > 0)
                    {
                        ContactList contacts = new ContactList();
                        contacts.AddRange(mScratch);
                        mScratch.Clear();
                        mTouching.Add(new Arbiter(a, b, contacts));
                    }
                }
            }

            // Handlers run after detection, so they may change the world freely.
            mArbiterList.Clear();
            foreach (Arbiter arbiter in mTouching)
            {
                Geom a = arbiter.mGeomA;
                Geom b = arbiter.mGeomB;
                bool respond;
                if (!mReported.TryGetValue((a, b), out respond) && !mReported.TryGetValue((b, a), out respond))
                {
                    respond = true;
                    if (a.Collision != null)
                    {
                        respond &= a.Collision(a, b, arbiter.mContacts);
                    }
                    if (b.Collision != null)
                    {
                        respond &= b.Collision(b, a, arbiter.mContacts.Reversed());
                    }
                    mReported[(a, b)] = respond;
                }
                if (respond && a.CollisionResponseEnabled && b.CollisionResponseEnabled && CanCollide(a) && CanCollide(b))
                {
                    mArbiterList.mItems.Add(arbiter);
                }
            }
        }
        #endregion
    }
}
