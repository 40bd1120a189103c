/*
 * Emits small bursts of glow-line particles taken from a shared pool and shrinks each one as its
 * life runs down. spawnParticles adds pool nodes to mParticleList, and each call to
 * updateParticles ages and rescales every node in that list.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BRABEDOR.Framework;

namespace BRABEDOR.Particles
{
    public class ParticleSystem_Spark : ParticleSystem
    {
        private const uint mParticleCount = 3;

        public ParticleSystem_Spark() : base(ParticleTextureManager.getTextureHolder(ParticleTextureManager.TexIndices.GlowLine))
        {
        }

        /// <summary>
        /// Spawn particles
        /// </summary>
        /// <param name="position">Position of particles</param> 
        public override void spawnParticles(Vector2 position, float rotation)
        {
            for (int i = 0; i < mParticleCount; ++i)
            {
                LinkedListNode<Particle> node = ParticleSystem_ParticlePool.GetParticle();
                Particle particle = node.Value;
                mParticleList.Add(node);
                // Each axis gets RandomNormalised()*10-5 added to it, so a value of 0.5 leaves the
                // particle exactly on position and 0 moves it 5 units back.
                particle.setPosition(position.X + Utility.RandomNormalised() * 10 - 5, position.Y + Utility.RandomNormalised() * 10 - 5);
                particle.mLife = Utility.RandomInt(500) + 500;
                particle.mRotation = rotation;
            }
        }

        /// <summary>
        /// Update particles
        /// </summary>
        public override void updateParticles()
        {
            for (int i = 0; i < mParticleList.Count; ++i)
            {
                Particle particle = mParticleList[i].Value;
                particle.updateLife();

                // Scale follows remaining life: a life of 999 gives 1.0, and a life of 0 gives
                // 0.001, so the particle shrinks as it ages.
                particle.setScale((particle.mLife + 1) * 0.001f);
            }
        }
    }
}
