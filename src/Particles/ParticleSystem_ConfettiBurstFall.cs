/*
 * A burst of three confetti pieces flung in random directions, which then flutter down and fade
 * out. spawnParticles sets each piece's position, life, velocity, spin and scale. updateParticles
 * then runs a schedule keyed to remaining life before applying the particle's own dynamics.
 * Concrete subclasses only choose the texture.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Rnd = BRABEDOR.Framework.Utility;

namespace BRABEDOR.Particles
{
    public abstract class ParticleSystem_ConfettiBurstFall : ParticleSystem
    {
        /// <summary>
        /// Three pieces per spawnParticles call.
        /// </summary>
        const uint mParticleCount = 3;

        public ParticleSystem_ConfettiBurstFall(ParticleTextureHolder texture)
            : base(texture)
        {
        }

        public override void spawnParticles(Vector2 position, float rotation)
        {
            LinkedListNode<Particle> lp;
            Particle p;

            for (int i = 0; i < mParticleCount; ++i)
            {
                lp = ParticleSystem_ParticlePool.GetParticle();
                p = lp.Value;

                mParticleList.Add(lp);

                p.setPosition(ref position);
                p.mLife = 5000 + Rnd.RandomInt(1000);
                p.mRotation = Rnd.RandomNormalised() * 360;

                float angle = Rnd.RandomNormalised() * 360;
                float xVelocity = -Rnd.CosRadians(angle);
                float yVelocity = Rnd.SinRadians(angle);
                // Speed is 50 plus up to 150, scaled by 0.01; for a random value of 0.5 that is
                // 125 × 0.01 = 1.25.
                float speed = (Rnd.RandomNormalised() * 150f + 50);
                speed *= 0.01f;
                p.mVelocityX = xVelocity * speed;
                p.mVelocityY = yVelocity * speed;
                p.mAccelerationY = Rnd.RandomNormalised() * 0.02f;
                p.mFrictionY = p.mFrictionX = 0.99f;

                // One random value drives both spin and size; for 0.5 the speed is 0.35, giving
                // scale 0.35 and spin 0.35 × π/40.
                speed = (Rnd.RandomNormalised() * 0.3f + 0.2f);
                p.mRotateSpeed = speed * (MathHelper.PiOver4 / 10.0f);
                p.setScale(speed);
            }
        }

        public override void updateParticles()
        {
            Particle p;
            for (int i = 0; i < mParticleList.Count; ++i)
            {
                p = mParticleList[i].Value;
                // Life counts down from about 5000. The first time it drops below 3000 it is reset
                // to 1000 plus a random amount with stronger downward pull. Below 2000 the piece
                // sways, and below 300 it fades.
                p.updateLife();
                if (p.mLife < 300)
                {
                    // Alpha follows remaining life, for example 150 of 300 gives 0.5.
                    p.setWhiteAlpha((float)p.mLife / 300);
                }
                else if (p.mLife < 2000)
                {
                    // The previous sway offset is removed before the new one is added, so the sway
                    // does not pile up in the velocity.
                    p.mVelocityX -= p.mOffsetX;
                    p.mVelocityY -= p.mOffsetY;
                    p.mOffsetX = Rnd.SinRadians(p.mLife * 0.005f) * (0.8f * ((3000 - p.mLife) / 3000f));
                    p.mOffsetY = Rnd.SinRadians(p.mLife * 0.005f) * 0.8f * 0.1f;
                    p.mVelocityX += p.mOffsetX;
                    p.mVelocityY += p.mOffsetY;
                }
                else if (p.mLife < 3000)
                {
                    p.mLife = Rnd.RandomInt(1000) + 1000;
                    p.mAccelerationY = 0.03f;
                }
                p.updateDynamics();
            }
        }
    }
}
