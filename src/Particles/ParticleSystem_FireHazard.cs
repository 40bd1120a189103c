/*
 * Emits fire particles scattered along a line in the hazard's rotation direction and ages them
 * each frame, raising their alpha while their scale shrinks with remaining life.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BRABEDOR.Framework;

namespace BRABEDOR.Particles
{
    public class ParticleSystem_FireHazard : ParticleSystem
    {
        private const uint mParticleCount = 4;
        private const int mParticleMinLife = 150;
        private const int mFireLength = 140;

        public ParticleSystem_FireHazard()
            : base(ParticleTextureManager.getTextureHolder(ParticleTextureManager.TexIndices.Fire))
        { }

        public override void spawnParticles(Vector2 position, float rotation)
        {
            // The same direction vector places each particle at a random distance from
            // RandomInt(mFireLength) along the line and seeds its velocity, with RandomNormalised
            // jitter added per axis.
            float velocityX = -Utility.SinRadians(rotation);
            float velocityY = Utility.CosRadians(rotation);

            for (int i = 0; i < mParticleCount; ++i)
            {
                LinkedListNode<Particle> particleNode = ParticleSystem_ParticlePool.GetParticle();
                Particle particle = particleNode.Value;

                mParticleList.Add(particleNode);

                int randLength = Utility.RandomInt(mFireLength);

                particle.setPosition(position.X + velocityX * randLength, position.Y + velocityY * randLength);
                // Life starts at mParticleMinLife plus a random amount from RandomInt(100).
                particle.mLife = mParticleMinLife + Utility.RandomInt(100);
                particle.setWhiteAlpha(50);
                particle.mRotation = rotation;

                particle.mVelocityX = velocityX + Utility.RandomNormalised();
                particle.mVelocityY = velocityY + Utility.RandomNormalised();
            }
        }

        public override void updateParticles()
        {

            for (int i = 0; i < mParticleList.Count; ++i)
            {
                Particle particle = mParticleList[i].Value;

                particle.updateLife();
                particle.updatePositionOnly();

                // Alpha rises by 2 per update from 50 and stops at 254, because 254 fails the 253
                // test; the guard keeps the byte from wrapping past 255.
                if (particle.mTint.A <= 253)
                {
                    particle.setWhiteAlpha((byte)(particle.mTint.A + 2));
                }

                // Scale follows remaining life: a life of 150 gives about 1.01 and a life of 75
                // gives about 0.51.
                particle.setScale((particle.mLife + 1) / (float)mParticleMinLife);
            }
        }
    }
}
