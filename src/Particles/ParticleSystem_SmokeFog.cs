using System.Collections.Generic;
using Microsoft.Xna.Framework;
using BRABEDOR.Framework;

namespace BRABEDOR.Particles
{
    /// <summary>
    /// A small cloud of smoke puffs that drift up, turn, swell and fade: the puff of a wall hit and
    /// the trail a missile leaves.
    /// </summary>
    public class ParticleSystem_SmokeFog : ParticleSystem
    {
        private const uint mParticleCount = 4;
        /// <summary>
        /// Puffs start up to this far from the spawn point on each axis.
        /// </summary>
        private const float mSpread = 12.0f;
        private const int mParticleMinLife = 500;
        /// <summary>
        /// Alpha ratio of a fresh puff; it fades out over its last mFadeLife of life.
        /// </summary>
        private const float mMaxAlpha = 0.6f;
        private const float mFadeLife = 500.0f;

        public ParticleSystem_SmokeFog()
            : base(ParticleTextureManager.getTextureHolder(ParticleTextureManager.TexIndices.Smoke1))
        {
        }

        public override void spawnParticles(Vector2 position, float rotation)
        {
            // A system draws all its particles with one rectangle, so the smoke shape (Smoke1-3)
            // is picked only while no smoke is showing.
            if (mParticleList.Count == 0)
            {
                mTexture = ParticleTextureManager.getTextureHolder(
                    ParticleTextureManager.TexIndices.Smoke1 + Utility.RandomInt(2));
            }

            for (int i = 0; i < mParticleCount; ++i)
            {
                LinkedListNode<Particle> node = ParticleSystem_ParticlePool.GetParticle();
                Particle particle = node.Value;
                mParticleList.Add(node);

                particle.setPosition(position.X + (Utility.RandomNormalised() * 2 - 1) * mSpread,
                                     position.Y + (Utility.RandomNormalised() * 2 - 1) * mSpread);
                // 500 to 800 life, 10 per update: about 50 to 80 frames.
                particle.mLife = mParticleMinLife + Utility.RandomInt(300);
                particle.setScale(0.3f + Utility.RandomNormalised() * 0.2f);
                particle.mScaleSpeed = 0.006f;
                particle.setWhiteAlpha(mMaxAlpha);

                particle.mRotation = rotation + Utility.RandomNormalised() * MathHelper.TwoPi;
                particle.mRotateSpeed = (Utility.RandomNormalised() - 0.5f) * 0.02f;

                // Slow sideways drift and a rise, damped a little every update.
                particle.mVelocityX = (Utility.RandomNormalised() - 0.5f) * 0.6f;
                particle.mVelocityY = -0.2f - Utility.RandomNormalised() * 0.4f;
                particle.mFrictionX = particle.mFrictionY = 0.98f;
            }
        }

        public override void updateParticles()
        {
            for (int i = 0; i < mParticleList.Count; ++i)
            {
                Particle particle = mParticleList[i].Value;

                particle.updateLife();
                particle.updateDynamics();
                particle.updateScaleOnly();

                if (particle.mLife < mFadeLife)
                {
                    particle.setWhiteAlpha(mMaxAlpha * particle.mLife / mFadeLife);
                }
            }
        }
    }
}
