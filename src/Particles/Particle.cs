/*
 * Holds the mutable state of one particle and the per-step updates a caller applies to it.
 * updateDynamics applies acceleration, friction, position and rotation, while updatePositionOnly
 * and updateScaleOnly move or resize without the rest. updateLife counts life down and sets the
 * removal mark, which reset clears along with every other field so the instance can be used again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BRABEDOR.Framework;

namespace BRABEDOR.Particles
{
    public class Particle
    {
        private Vector2 mPosVec = Vector2.Zero;
        private Vector2 mScaleVec = Vector2.One;
        public float mRotation;
        public Color mTint = Utility.WhiteAlpha(255);
        public float mVelocityX;
        public float mVelocityY;
        public float mAccelerationX;
        public float mAccelerationY;
        /// <summary>
        /// Friction multiplies velocity on each updateDynamics call: 1 leaves it unchanged and
        /// values below 1 slow the particle.
        /// </summary>
        public float mFrictionX = 1f;
        public float mFrictionY = 1f;
        public float mRotateSpeed;
        public float mScaleSpeed;
        public float mOffsetX;
        public float mOffsetY;
        public int mLife;
        private bool mMarkForRemove = false;

        public Vector2 Position { get { return mPosVec; } }
        public Vector2 Scale { get { return mScaleVec; } }
        public bool MarkedForRemove { get { return mMarkForRemove; } }

        public void setPosition(ref Vector2 pos)
        {
            mPosVec.X = pos.X;
            mPosVec.Y = pos.Y;
        }

        public void setPosition(float x, float y)
        {
            mPosVec.X = x;
            mPosVec.Y = y;
        }

        public void setScale(float xyScale)
        {
            mScaleVec.X = xyScale;
            mScaleVec.Y = xyScale;
        }

        public void setScale(float xScale, float yScale)
        {
            mScaleVec.X = xScale;
            mScaleVec.Y = yScale;
        }

        public void scale(float xyScale)
        {
            mScaleVec.X *= xyScale;
            mScaleVec.Y *= xyScale;
        }

        public void scale(float xScale, float yScale)
        {
            mScaleVec.X *= xScale;
            mScaleVec.Y *= yScale;
        }

        public void setWhiteAlpha(byte alpha)
        {
            mTint = Utility.WhiteAlpha(alpha);
        }

        public void setWhiteAlpha(float alpha)
        {
            mTint = Utility.WhiteAlpha(alpha);
        }

        public void updatePositionOnly()
        {
            mPosVec.X += mVelocityX;
            mPosVec.Y += mVelocityY;
        }

        public void updatePositionOnly(float factor)
        {
            mPosVec.X += mVelocityX * factor;
            mPosVec.Y += mVelocityY * factor;
        }

        public void updateLife()
        {
            // Life drops by a fixed 10 per call regardless of elapsed time, so mLife 100 lasts 10
            // calls.
            mLife -= 10;

            if (mLife <= 0)
            {
                mMarkForRemove = true;
            }
        }

        public void updateDynamics()
        {
            // Acceleration is added first, the result is damped by friction, then the position
            // moves by it. Example: velocity 10, acceleration 2 and friction 0.5 give velocity 6
            // and a 6-unit move.
            mVelocityX += mAccelerationX;
            mVelocityY += mAccelerationY;
            mVelocityX *= mFrictionX;
            mVelocityY *= mFrictionY;
            mPosVec.X += mVelocityX;
            mPosVec.Y += mVelocityY;
            mRotation += mRotateSpeed;
        }

        public void updateScaleOnly()
        {
            // Only positive axes grow, so a negative mScaleSpeed can push an axis to zero or
            // below, after which it is frozen there. Example: 0.05 with speed -0.1 becomes -0.05
            // and stays.
            if (mScaleVec.X > 0f)
            {
                mScaleVec.X += mScaleSpeed;
            }
            if (mScaleVec.Y > 0f)
            {
                mScaleVec.Y += mScaleSpeed;
            }
        }

        public void forceRemove()
        {
            mMarkForRemove = true;
        }

        public void reset()
        {
            // With mLife at 0 the caller must set mLife before updateLife, which would otherwise
            // mark the particle on its first call.
            mLife = 0;
            setWhiteAlpha(255);
            mPosVec.X = 0f;
            mPosVec.Y = 0f;
            mScaleVec.X = 1f;
            mScaleVec.Y = 1f;
            mVelocityX = 0f;
            mVelocityY = 0f;
            mAccelerationX = 0f;
            mAccelerationY = 0f;
            mFrictionX = 1f;
            mFrictionY = 1f;
            mRotation = 0f;
            mRotateSpeed = 0f;
            mScaleSpeed = 0f;
            mOffsetX = 0f;
            mOffsetY = 0f;
            mMarkForRemove = false;
        }
    }
}
