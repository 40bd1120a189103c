/*
 * Produces a one-shot radial burst of glowing sparks. spawnParticles takes 20 pooled particles at
 * one point and gives each a random direction, speed, scale and spin. updateParticles moves them
 * and fades them out over the last part of their life.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using BRABEDOR.Framework;

namespace BRABEDOR.Particles
{
    public class ParticleSystem_SparkBurst : ParticleSystem
    {
        private const uint mParticleCount = 20;
        /// <summary>
        /// A full circle, so the random angle can point in any direction.
        /// </summary>
        private const float gSparkLineDirection = MathHelper.TwoPi;
        private const float mFactor = 0.010000001f;

        public ParticleSystem_SparkBurst() :
            base(ParticleTextureManager.getTextureHolder(ParticleTextureManager.TexIndices.GlowYellowStar))
        {
        }


        public override void spawnParticles(Vector2 position, float rotation)
        {
            LinkedListNode<Particle> _particleNode;
            Particle _p;
            for (int i = 0; i < mParticleCount; i++)
            {
                _particleNode = ParticleSystem_ParticlePool.GetParticle();
                _p = _particleNode.Value;

                mParticleList.Add(_particleNode);

                _p.setPosition(ref position);
                _p.mLife = 2000;
                // Scale is 0.3 plus 0.3 times the random factor.
                _p.setScale(0.3f + Utility.RandomNormalised() * 0.3f);

                float _angle = Utility.RandomNormalised() * gSparkLineDirection;
                // A random factor of 0.5 gives (75 + 100) * 0.01 = 1.75.
                float _speed = (Utility.RandomNormalised() * 150.0f + 100.0f) * mFactor;
                _p.mVelocityX = -Utility.CosRadians(_angle) * _speed;
                _p.mVelocityY = +Utility.SinRadians(_angle) * _speed;
                _p.mAccelerationY = 0.01f;
                // A friction of 0.99 slows the sparks each update, while the small Y acceleration
                // pulls them along Y.
                _p.mFrictionX = _p.mFrictionY = 0.99f;

                _p.mRotateSpeed = Utility.RandomNormalised() * 0.05f;
                _p.setWhiteAlpha(200);
            }
        }


        public override void updateParticles()
        {
            Particle _p;

            for (int i = 0; i < particleList.Count; i++)
            {
                _p = particleList[i].Value;

                //  Update the particle
                _p.updateLife();
                _p.updateDynamics();
                               
                // Over the last 600 units of life, alpha drops linearly from 1 to 0; life 300
                // gives 0.5.
                if (_p.mLife < 600)
                {
                    _p.setWhiteAlpha((_p.mLife / 600.0f));
                }
            }
        }
    }
}
