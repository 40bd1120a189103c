/*
 * Emits single rocket particles that fly off along a rotation angle and bend under vertical
 * acceleration. Each one trails a spark every update and adds a spark burst near the end of its
 * life.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using BRABEDOR.Particles;
using BRABEDOR.Framework;

namespace BRABEDOR.Particles
{
    class ParticleSystem_Rocket : ParticleSystem
    {
        public ParticleSystem_Rocket() :
            base(ParticleTextureManager.getTextureHolder(ParticleTextureManager.TexIndices.Rocket), true)
        {   
            
        }

        public override void spawnParticles(Vector2 position, float rotation)
        {  
            LinkedListNode<Particle> _particleNode = ParticleSystem_ParticlePool.GetParticle();
            Particle _p = _particleNode.Value;
            
            mParticleList.Add(_particleNode);

            // Lifetime is 700 plus Utility.RandomInt(100), so rockets end at slightly different
            // times.
            _p.mLife = Utility.RandomInt(100) + 700;
            _p.setPosition(ref position);
            // X is negated, so rotation 0 gives a velocity of (-7.5, 0).
            _p.mVelocityX = -Utility.CosRadians(rotation) * 7.5f;
            _p.mVelocityY = Utility.SinRadians(rotation) * 7.5f;
            _p.mAccelerationY = 0.2f;
            _p.mRotation = rotation;            
        }

        public override void updateParticles()
        {
            Particle _p;

            for (int i = 0; i < mParticleList.Count; i++)
            {
                _p = mParticleList[i].Value;
                _p.updateLife();

                // This is checked after updateLife, so every update with life below 10 adds a
                // spark burst on top of the trailing spark.
                if (_p.mLife < 10)
                {
                    ParticleManager.SpawnParticle(ParticleType.SPARKBURST, _p.Position, _p.mRotation);
                }
                ParticleManager.SpawnParticle(ParticleType.SPARK, _p.Position, _p.mRotation);
                
                _p.updateDynamics();
                // Re-aims the particle along its current velocity once acceleration has bent its
                // path.
                _p.mRotation = (float)Math.Atan2(_p.mVelocityY, _p.mVelocityX);
            }
        }
    }
}
