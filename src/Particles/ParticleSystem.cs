/*
 * An abstract base for one particle effect, holding its live particles as linked-list nodes taken
 * from ParticleSystem_ParticlePool. Subclasses add particles in spawnParticles and move them in
 * updateParticles. update runs that step, then returns each particle marked for removal to the
 * pool. It reports 1 once the list is empty, so a caller can tell the system is finished.
 * mIsDrawFront decides whether the system draws in the back or the front pass.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BRABEDOR.Framework;

using Rnd = BRABEDOR.Framework.Utility;

namespace BRABEDOR.Particles
{
    public abstract class ParticleSystem
    {
        public int mSystemIndex = -1;

        public ParticleTextureHolder mTexture;

        protected List<LinkedListNode<Particle>> mParticleList = new List<LinkedListNode<Particle>>();

        public List<LinkedListNode<Particle>> particleList { get { return mParticleList; } }

        public bool mIsDrawFront = false;

        public ParticleSystem(ParticleTextureHolder texture)
        {
            mTexture = texture;
            mIsDrawFront = false;
        }

        public ParticleSystem(ParticleTextureHolder texture, bool isDrawFront)
        {
            mTexture = texture;
            mIsDrawFront = isDrawFront;
        }

        /// <summary>
        /// Returns 0 while particles remain and 1 when empty; an empty system skips its update, so
        /// 1 first appears on the call after the last particles were removed.
        /// </summary>
        public int update()
        {
            int code = 0;
            if (mParticleList.Count > 0)
            {
                updateParticles();
                clearDeadParticles();
            }
            else
            {
                code = 1;
            }
            return code;
        }

        public void drawBack(SpriteBatch spriteBatch)
        {
            if (mParticleList.Count > 0 && !mIsDrawFront)
                drawParticles(spriteBatch);
        }

        public void drawFront(SpriteBatch spriteBatch)
        {
            if (mParticleList.Count > 0 && mIsDrawFront)
                drawParticles(spriteBatch);
        }

        /// <summary>
        /// All particles share the holder's texture, source rectangle and origin; tint, rotation,
        /// position and scale come from each particle, at layer depth 0.
        /// </summary>
        private void drawParticles(SpriteBatch spriteBatch)
        {
            Particle p;
            foreach (LinkedListNode<Particle> lp in mParticleList)
            {
                p = lp.Value;
                spriteBatch.Draw(
                    mTexture.Texture, p.Position,
                    mTexture.Rectangle, p.mTint,
                    p.mRotation, mTexture.Origin,
                    p.Scale, SpriteEffects.None,
                    0);
            }
        }

        public void clearDeadParticles()
        {
            // The predicate hands each dead node back to the pool as RemoveAll drops it from this
            // list.
            mParticleList.RemoveAll(removeDeadParticles);
        }

        private static bool removeDeadParticles(LinkedListNode<Particle> lp)
        {
            if (lp.Value.MarkedForRemove)
            {
                ParticleSystem_ParticlePool.ReturnParticle(lp);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Marks every particle for removal and clears them, then throws if any remain, so after
        /// Clear all nodes are back in the pool.
        /// </summary>
        public void Clear()
        {
            if (mParticleList.Count > 0)
            {
                foreach (LinkedListNode<Particle> lp in mParticleList)
                {
                    lp.Value.forceRemove();
                }
                clearDeadParticles();

            }
            if(mParticleList.Count != 0)
            {
                throw new System.Exception("something wrong here. Should all be cleared and returned to pool!");
            }
        }


        public abstract void spawnParticles(Vector2 position, float rotation);

        public abstract void updateParticles();
    }
}
