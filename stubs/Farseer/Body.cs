// Small replacement for Farseer Physics, written for this port from the game's calls only.
using System;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Dynamics
{
    /// <summary>
    /// A rigid body in pixels, seconds and radians. Its Position is the centre of mass. Static
    /// or disabled bodies never move from the simulation (code may still place them).
    /// </summary>
    public class Body : IDisposable
    {
        #region Fields
        private Vector2 mPosition;
        private Vector2 mLastPosition;
        private float mRotation;
        private float mTotalRotation;
        private Vector2 mLinearVelocity;
        private float mAngularVelocity;
        private float mMass = 1f;
        private float mInertiaPerMass = 1f;

        // Pushes waiting for the next step: force acts over the whole step, impulses at once.
        internal Vector2 mForce;
        private Vector2 mStepForce;
        internal Vector2 mImpulse;
        internal float mAngularImpulse;
        internal bool mIsDisposed;
        #endregion

        public Body()
        {
            Enabled = true;
            LinearDragCoefficient = 0.001f;
            RotationalDragCoefficient = 0.001f;
        }

        internal Body(float mass, float inertiaPerMass) : this()
        {
            mInertiaPerMass = inertiaPerMass;
            Mass = mass;
        }

        #region Properties
        public Vector2 Position { get { return mPosition; } set { mPosition = value; } }
        public float Rotation { get { return mRotation; } set { mRotation = value; } }
        public Vector2 LinearVelocity { get { return mLinearVelocity; } set { mLinearVelocity = value; } }
        public float AngularVelocity { get { return mAngularVelocity; } set { mAngularVelocity = value; } }

        /// <summary>Position before the latest simulator step.</summary>
        public Vector2 LastPosition { get { return mLastPosition; } }

        /// <summary>Rotation turned by the simulation since creation, never wrapped.</summary>
        public float TotalRotation { get { return mTotalRotation; } }

        /// <summary>The moment of inertia keeps the shape it was made with and scales with the mass.</summary>
        public float Mass { get { return mMass; } set { mMass = value; } }

        public bool IsStatic { get; set; }
        public bool Enabled { get; set; }
        public bool IgnoreGravity { get; set; }
        /// <summary>Drag force per unit velocity (force = -coefficient * velocity).</summary>
        public float LinearDragCoefficient { get; set; }
        /// <summary>Drag torque per unit angular velocity.</summary>
        public float RotationalDragCoefficient { get; set; }
        public object Tag { get; set; }

        /// <summary>True when the simulation moves this body.</summary>
        internal bool IsMoving { get { return Enabled && !IsStatic && !mIsDisposed; } }
        internal float InvMass { get { return IsMoving ? 1f / mMass : 0f; } }
        internal float InvInertia { get { return IsMoving ? 1f / (mMass * mInertiaPerMass) : 0f; } }
        #endregion

        #region Forces
        public void ApplyForce(Vector2 force)
        {
            mForce += force;
        }

        public void ApplyImpulse(Vector2 impulse)
        {
            mImpulse += impulse;
        }

        public void ApplyAngularImpulse(float impulse)
        {
            mAngularImpulse += impulse;
        }

        /// <summary>Clears forces waiting for the next step and the one acting in this step.</summary>
        public void ClearForce()
        {
            mForce = Vector2.Zero;
            mStepForce = Vector2.Zero;
        }

        public void ClearImpulse()
        {
            mImpulse = Vector2.Zero;
        }

        /// <summary>Drops the rotational push still waiting for the next step.</summary>
        public void ClearTorque()
        {
            mAngularImpulse = 0f;
        }

        /// <summary>Stops the body where it is: velocities and pending pushes are cleared.</summary>
        public void SoftResetDynamics()
        {
            mLinearVelocity = Vector2.Zero;
            mAngularVelocity = 0f;
            ClearForce();
            mImpulse = Vector2.Zero;
            mAngularImpulse = 0f;
        }
        #endregion

        #region Simulation
        /// <summary>Forces applied before the step act during it; later ones wait for the next.</summary>
        internal void BeginStep()
        {
            mLastPosition = mPosition;
            mStepForce = mForce;
            mForce = Vector2.Zero;
        }

        /// <summary>Velocity part of a sub-step: gravity, the step's force, pending impulses, drag.</summary>
        internal void IntegrateVelocity(Vector2 gravity, float dt)
        {
            float invMass = 1f / mMass;
            float invInertia = 1f / (mMass * mInertiaPerMass);
            if (!IgnoreGravity)
            {
                mLinearVelocity += gravity * dt;
            }
            mLinearVelocity += (mStepForce * dt + mImpulse) * invMass;
            mAngularVelocity += mAngularImpulse * invInertia;
            mImpulse = Vector2.Zero;
            mAngularImpulse = 0f;
            // Implicit drag, stable for any coefficient.
            mLinearVelocity /= 1f + LinearDragCoefficient * invMass * dt;
            mAngularVelocity /= 1f + RotationalDragCoefficient * invInertia * dt;
        }

        internal void IntegratePosition(float dt)
        {
            mPosition += mLinearVelocity * dt;
            mRotation += mAngularVelocity * dt;
            mTotalRotation += mAngularVelocity * dt;
        }

        internal Vector2 VelocityAt(Vector2 r)
        {
            return mLinearVelocity + new Vector2(-mAngularVelocity * r.Y, mAngularVelocity * r.X);
        }

        internal void AddImpulseAt(Vector2 impulse, Vector2 r)
        {
            mLinearVelocity += impulse * InvMass;
            mAngularVelocity += (r.X * impulse.Y - r.Y * impulse.X) * InvInertia;
        }

        internal void AddAngularImpulse(float impulse)
        {
            mAngularVelocity += impulse * InvInertia;
        }

        /// <summary>A body-local point turned into world space.</summary>
        internal Vector2 ToWorld(Vector2 local)
        {
            return mPosition + Rotate(local, mRotation);
        }

        internal static Vector2 Rotate(Vector2 v, float angle)
        {
            float c = (float)Math.Cos(angle);
            float s = (float)Math.Sin(angle);
            return new Vector2(v.X * c - v.Y * s, v.X * s + v.Y * c);
        }
        #endregion

        /// <summary>Marks the body dead; the simulator drops it at its next step.</summary>
        public void Dispose()
        {
            mIsDisposed = true;
        }
    }

    /// <summary>Makes bodies with the mass and moment of inertia of their shape.</summary>
    public class BodyFactory
    {
        private static BodyFactory mInstance = new BodyFactory();

        public static BodyFactory Instance { get { return mInstance; } }

        private BodyFactory()
        {
        }

        /// <summary>A disc body, registered with the simulator.</summary>
        public Body CreateCircleBody(PhysicsSimulator physicsSimulator, float radius, float mass)
        {
            Body body = new Body(mass, radius * radius * 0.5f);
            physicsSimulator.Add(body);
            return body;
        }

        /// <summary>A box body, registered with the simulator.</summary>
        public Body CreateRectangleBody(PhysicsSimulator physicsSimulator, float width, float height, float mass)
        {
            Body body = new Body(mass, (width * width + height * height) / 12f);
            physicsSimulator.Add(body);
            return body;
        }
    }
}
