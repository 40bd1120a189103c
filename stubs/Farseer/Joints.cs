// Small replacement for Farseer Physics, written for this port from the game's calls only.
using System;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Dynamics
{
    /// <summary>
    /// A velocity constraint between two bodies, solved by sequential impulses. Errors left in
    /// the positions are fed back with a bias of BiasFactor per step.
    /// </summary>
    public abstract class Joint : IDisposable
    {
        /// <summary>
        /// Every joint uses a fixed bias of 0.2 in this stub, while Farseer's joints have a
        /// BiasFactor property that callers can set for each joint.
        /// </summary>
        internal const float BiasFactor = 0.2f;

        protected Body mBody1;
        protected Body mBody2;
        internal bool mIsDisposed;

        protected Joint(Body body1, Body body2)
        {
            mBody1 = body1;
            mBody2 = body2;
        }

        /// <summary>False while either body is disabled, dead, or neither can move.</summary>
        internal bool IsActive
        {
            get
            {
                return !mIsDisposed && mBody1.Enabled && mBody2.Enabled && !mBody1.mIsDisposed &&
                    !mBody2.mIsDisposed && (mBody1.IsMoving || mBody2.IsMoving);
            }
        }

        /// <summary>Marks the joint dead; the simulator drops it at its next step.</summary>
        public void Dispose()
        {
            mIsDisposed = true;
        }

        internal abstract void PreStep(float invDt);
        internal abstract void ApplyImpulse();

        /// <summary>Effective mass of relative rotation.</summary>
        protected float AngularMass()
        {
            float k = mBody1.InvInertia + mBody2.InvInertia;
            return k > 0 ? 1f / k : 0f;
        }

        protected static float Cross(Vector2 a, Vector2 b)
        {
            return a.X * b.Y - a.Y * b.X;
        }
    }

    /// <summary>Pins a point of each body together (a hinge).</summary>
    public class RevoluteJoint : Joint
    {
        private Vector2 mLocalAnchor1;
        private Vector2 mLocalAnchor2;
        private Vector2 mR1;
        private Vector2 mR2;
        private Vector2 mBias;
        private float mM11, mM12, mM22;   // inverse of the 2x2 effective mass matrix

        internal RevoluteJoint(Body body1, Body body2, Vector2 worldAnchor) : base(body1, body2)
        {
            mLocalAnchor1 = Body.Rotate(worldAnchor - body1.Position, -body1.Rotation);
            mLocalAnchor2 = Body.Rotate(worldAnchor - body2.Position, -body2.Rotation);
        }

        /// <summary>Current distance in pixels between the two bodies' anchor points.</summary>
        public float JointError
        {
            get { return Vector2.Distance(mBody1.ToWorld(mLocalAnchor1), mBody2.ToWorld(mLocalAnchor2)); }
        }

        internal override void PreStep(float invDt)
        {
            mR1 = Body.Rotate(mLocalAnchor1, mBody1.Rotation);
            mR2 = Body.Rotate(mLocalAnchor2, mBody2.Rotation);
            float m = mBody1.InvMass + mBody2.InvMass;
            float i1 = mBody1.InvInertia;
            float i2 = mBody2.InvInertia;
            float k11 = m + i1 * mR1.Y * mR1.Y + i2 * mR2.Y * mR2.Y;
            float k12 = -i1 * mR1.X * mR1.Y - i2 * mR2.X * mR2.Y;
            float k22 = m + i1 * mR1.X * mR1.X + i2 * mR2.X * mR2.X;
            float det = k11 * k22 - k12 * k12;
            det = det != 0 ? 1f / det : 0f;
            mM11 = det * k22;
            mM12 = -det * k12;
            mM22 = det * k11;
            Vector2 error = (mBody2.Position + mR2) - (mBody1.Position + mR1);
            mBias = -BiasFactor * invDt * error;
        }

        internal override void ApplyImpulse()
        {
            Vector2 dv = mBias - (mBody2.VelocityAt(mR2) - mBody1.VelocityAt(mR1));
            Vector2 impulse = new Vector2(mM11 * dv.X + mM12 * dv.Y, mM12 * dv.X + mM22 * dv.Y);
            mBody1.AddImpulseAt(-impulse, mR1);
            mBody2.AddImpulseAt(impulse, mR2);
        }
    }

    /// <summary>Drives Body2.Rotation - Body1.Rotation to TargetAngle, with at most MaxImpulse per step.</summary>
    public class AngleJoint : Joint
    {
        private float mMass;
        private float mBias;
        private float mAccumulated;

        internal AngleJoint(Body body1, Body body2) : base(body1, body2)
        {
            MaxImpulse = float.MaxValue;
        }

        public float TargetAngle { get; set; }
        public float MaxImpulse { get; set; }

        internal override void PreStep(float invDt)
        {
            mMass = AngularMass();
            mBias = -BiasFactor * invDt * (mBody2.Rotation - mBody1.Rotation - TargetAngle);
            mAccumulated = 0f;
        }

        internal override void ApplyImpulse()
        {
            float impulse = mMass * (mBias - (mBody2.AngularVelocity - mBody1.AngularVelocity));
            float old = mAccumulated;
            mAccumulated = MathHelper.Clamp(old + impulse, -MaxImpulse, MaxImpulse);
            impulse = mAccumulated - old;
            mBody1.AddAngularImpulse(-impulse);
            mBody2.AddAngularImpulse(impulse);
        }
    }

    /// <summary>Keeps Body2.Rotation - Body1.Rotation between the lower and upper limit.</summary>
    public class AngleLimitJoint : Joint
    {
        private float mLower;
        private float mUpper;
        private float mMass;
        private float mBias;
        private float mAccumulated;
        private int mSide;   // -1 below the lower limit, +1 above the upper, 0 free

        internal AngleLimitJoint(Body body1, Body body2, float lowerLimit, float upperLimit) : base(body1, body2)
        {
            mLower = lowerLimit;
            mUpper = upperLimit;
        }

        internal override void PreStep(float invDt)
        {
            float angle = mBody2.Rotation - mBody1.Rotation;
            mSide = angle < mLower ? -1 : (angle > mUpper ? 1 : 0);
            mMass = AngularMass();
            mBias = -BiasFactor * invDt * (angle - (mSide < 0 ? mLower : mUpper));
            mAccumulated = 0f;
        }

        internal override void ApplyImpulse()
        {
            if (mSide == 0)
            {
                return;
            }
            float impulse = mMass * (mBias - (mBody2.AngularVelocity - mBody1.AngularVelocity));
            float old = mAccumulated;
            mAccumulated = mSide < 0 ? Math.Max(old + impulse, 0f) : Math.Min(old + impulse, 0f);
            impulse = mAccumulated - old;
            mBody1.AddAngularImpulse(-impulse);
            mBody2.AddAngularImpulse(impulse);
        }
    }

    /// <summary>Keeps the distance between an anchor on each body between Min and Max (a rope or rod).</summary>
    public class SliderJoint : Joint
    {
        private Vector2 mLocalAnchor1;
        private Vector2 mLocalAnchor2;
        private Vector2 mR1;
        private Vector2 mR2;
        private Vector2 mNormal;
        private float mMass;
        private float mBias;
        private float mAccumulated;
        private int mSide;   // -1 shorter than Min, +1 longer than Max, 0 free

        internal SliderJoint(Body body1, Vector2 anchor1, Body body2, Vector2 anchor2, float min, float max) : base(body1, body2)
        {
            mLocalAnchor1 = anchor1;
            mLocalAnchor2 = anchor2;
            Min = min;
            Max = max;
        }

        public Body Body2 { get { return mBody2; } }
        public float Min { get; private set; }
        public float Max { get; set; }

        internal override void PreStep(float invDt)
        {
            mR1 = Body.Rotate(mLocalAnchor1, mBody1.Rotation);
            mR2 = Body.Rotate(mLocalAnchor2, mBody2.Rotation);
            Vector2 d = (mBody2.Position + mR2) - (mBody1.Position + mR1);
            float length = d.Length();
            mSide = length > Max ? 1 : (length < Min ? -1 : 0);
            if (length < 1e-4f)
            {
                mSide = 0;
            }
            if (mSide == 0)
            {
                return;
            }
            mNormal = d / length;
            float c1 = Cross(mR1, mNormal);
            float c2 = Cross(mR2, mNormal);
            float k = mBody1.InvMass + mBody2.InvMass + mBody1.InvInertia * c1 * c1 + mBody2.InvInertia * c2 * c2;
            mMass = k > 0 ? 1f / k : 0f;
            mBias = -BiasFactor * invDt * (length - (mSide > 0 ? Max : Min));
            mAccumulated = 0f;
        }

        internal override void ApplyImpulse()
        {
            if (mSide == 0)
            {
                return;
            }
            float vn = Vector2.Dot(mBody2.VelocityAt(mR2) - mBody1.VelocityAt(mR1), mNormal);
            float impulse = mMass * (mBias - vn);
            float old = mAccumulated;
            mAccumulated = mSide > 0 ? Math.Min(old + impulse, 0f) : Math.Max(old + impulse, 0f);
            Vector2 p = mNormal * (mAccumulated - old);
            mBody1.AddImpulseAt(-p, mR1);
            mBody2.AddImpulseAt(p, mR2);
        }
    }

    /// <summary>Makes joints and registers them with the simulator.</summary>
    public class JointFactory
    {
        private static JointFactory mInstance = new JointFactory();

        public static JointFactory Instance { get { return mInstance; } }

        private JointFactory()
        {
        }

        /// <summary>Hinge at a world point, taken where the bodies are now.</summary>
        public RevoluteJoint CreateRevoluteJoint(PhysicsSimulator physicsSimulator, Body body1, Body body2, Vector2 worldAnchor)
        {
            RevoluteJoint joint = new RevoluteJoint(body1, body2, worldAnchor);
            physicsSimulator.Add(joint);
            return joint;
        }

        public AngleJoint CreateAngleJoint(PhysicsSimulator physicsSimulator, Body body1, Body body2)
        {
            AngleJoint joint = new AngleJoint(body1, body2);
            physicsSimulator.Add(joint);
            return joint;
        }

        public AngleLimitJoint CreateAngleLimitJoint(PhysicsSimulator physicsSimulator, Body body1, Body body2, float lowerLimit, float upperLimit)
        {
            AngleLimitJoint joint = new AngleLimitJoint(body1, body2, lowerLimit, upperLimit);
            physicsSimulator.Add(joint);
            return joint;
        }

        /// <summary>Anchors are in each body's own frame.</summary>
        public SliderJoint CreateSliderJoint(PhysicsSimulator physicsSimulator, Body body1, Vector2 anchor1, Body body2, Vector2 anchor2, float min, float max)
        {
            SliderJoint joint = new SliderJoint(body1, anchor1, body2, anchor2, min, max);
            physicsSimulator.Add(joint);
            return joint;
        }
    }
}
