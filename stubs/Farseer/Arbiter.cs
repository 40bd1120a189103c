// Small replacement for Farseer Physics, written for this port from the game's calls only.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;

namespace FarseerGames.FarseerPhysics.Dynamics
{
    /// <summary>The touching pairs found in the latest step.</summary>
    public class ArbiterList
    {
        /// <summary>
        /// This stub offers only Clear and keeps the pairs in an internal list, unlike Farseer's
        /// own ArbiterList, which is a List&lt;Arbiter&gt; that callers can enumerate and index.
        /// </summary>
        internal readonly List<Arbiter> mItems = new List<Arbiter>();

        public void Clear()
        {
            mItems.Clear();
        }
    }

    /// <summary>Contact response between two geoms: non-penetration, restitution and friction.</summary>
    internal class Arbiter
    {
        private const float Slop = 0.5f;               // px of overlap left alone
        private const float RestitutionThreshold = 30f; // px/s; slower hits do not bounce

        internal readonly Geom mGeomA;
        internal readonly Geom mGeomB;
        internal readonly ContactList mContacts;
        private Vector2[] mRA;
        private Vector2[] mRB;
        private float[] mMassNormal;
        private float[] mMassTangent;
        private float[] mBias;
        private float[] mNormalImpulse;
        private float[] mTangentImpulse;
        private float mFriction;

        internal Arbiter(Geom geomA, Geom geomB, ContactList contacts)
        {
            mGeomA = geomA;
            mGeomB = geomB;
            mContacts = contacts;
        }

        /// <summary>Restitution is the larger of the two, so one bouncy geom bounces off anything.</summary>
        internal void PreStep(float invDt)
        {
            int count = mContacts.Count;
            mRA = new Vector2[count];
            mRB = new Vector2[count];
            mMassNormal = new float[count];
            mMassTangent = new float[count];
            mBias = new float[count];
            mNormalImpulse = new float[count];
            mTangentImpulse = new float[count];
            mFriction = (float)Math.Sqrt(mGeomA.FrictionCoefficient * mGeomB.FrictionCoefficient);
            float restitution = Math.Max(mGeomA.RestitutionCoefficient, mGeomB.RestitutionCoefficient);
            Body a = mGeomA.Body;
            Body b = mGeomB.Body;
            for (int i = 0; i < count; i++)
            {
                Contact c = mContacts[i];
                Vector2 n = c.Normal;
                Vector2 t = new Vector2(-n.Y, n.X);
                mRA[i] = c.Position - a.Position;
                mRB[i] = c.Position - b.Position;
                mMassNormal[i] = EffectiveMass(a, b, mRA[i], mRB[i], n);
                mMassTangent[i] = EffectiveMass(a, b, mRA[i], mRB[i], t);
                float vn = Vector2.Dot(b.VelocityAt(mRB[i]) - a.VelocityAt(mRA[i]), n);
                float bounce = vn < -RestitutionThreshold ? -restitution * vn : 0f;
                float push = Joint.BiasFactor * invDt * Math.Max(c.mPenetration - Slop, 0f);
                mBias[i] = Math.Max(bounce, push);
            }
        }

        private static float EffectiveMass(Body a, Body b, Vector2 ra, Vector2 rb, Vector2 dir)
        {
            float ca = ra.X * dir.Y - ra.Y * dir.X;
            float cb = rb.X * dir.Y - rb.Y * dir.X;
            float k = a.InvMass + b.InvMass + a.InvInertia * ca * ca + b.InvInertia * cb * cb;
            return k > 0 ? 1f / k : 0f;
        }

        internal void ApplyImpulse()
        {
            Body a = mGeomA.Body;
            Body b = mGeomB.Body;
            for (int i = 0; i < mContacts.Count; i++)
            {
                Vector2 n = mContacts[i].Normal;
                Vector2 t = new Vector2(-n.Y, n.X);

                Vector2 dv = b.VelocityAt(mRB[i]) - a.VelocityAt(mRA[i]);
                float pn = mMassNormal[i] * (mBias[i] - Vector2.Dot(dv, n));
                float old = mNormalImpulse[i];
                mNormalImpulse[i] = Math.Max(old + pn, 0f);
                Vector2 p = n * (mNormalImpulse[i] - old);
                a.AddImpulseAt(-p, mRA[i]);
                b.AddImpulseAt(p, mRB[i]);

                dv = b.VelocityAt(mRB[i]) - a.VelocityAt(mRA[i]);
                float pt = -mMassTangent[i] * Vector2.Dot(dv, t);
                float limit = mFriction * mNormalImpulse[i];
                old = mTangentImpulse[i];
                mTangentImpulse[i] = MathHelper.Clamp(old + pt, -limit, limit);
                p = t * (mTangentImpulse[i] - old);
                a.AddImpulseAt(-p, mRA[i]);
                b.AddImpulseAt(p, mRB[i]);
            }
        }
    }
}
