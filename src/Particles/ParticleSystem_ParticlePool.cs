using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace BRABEDOR.Particles
{
    /// <summary>
    /// Shared pool of reusable particles, handed out as list nodes so they can move between linked
    /// lists without new allocations.
    /// </summary>
    public static class ParticleSystem_ParticlePool
    {
        private const uint PoolCount = 5000;

        /// <summary>
        /// Linked list of particles,
        /// to limit particles and avoid garbage collection.
        /// Each time a particle dies, we can 
        /// add it to the list, and use the same address again.
        /// Share across all particle emitter.
        /// </summary>
        private static LinkedList<Particle> mPool;

        /// <summary>
        /// Current number of free particles inside the array
        /// </summary>
        private static uint mFreeCount;

        /// <summary>
        /// Current number of particles that are inside emitters.
        /// </summary>
        private static uint mUsedCount;

        public static void init()
        {
            Dispose();
            
            mPool = new LinkedList<Particle>();
            // 5000 particles are allocated up front.
            for (uint i = 0; i < PoolCount; i++)
            {
                mPool.AddLast(new Particle());
            }
            mFreeCount = PoolCount;
        }

        public static void Dispose()
        {
            if (mPool != null)
            {
                mPool.Clear();
            }
        }

        public static void ReturnParticle(LinkedListNode<Particle> node)
        {
            // reset the particle position and datas
            node.Value.reset();
            // put it back into the pool
            mPool.AddLast(node);
            // decrement used number
            mUsedCount--;
            mFreeCount++;
        }

        public static LinkedListNode<Particle> GetParticle()
        {
            LinkedListNode<Particle> tmp = null;
            if (mFreeCount > 0)
            {
                // get free particle from pool
                tmp = mPool.First;
                // remove it from pool
                mPool.RemoveFirst();
            }
            else
            {

                // no more free particle
                // a new one is created
                mPool.AddFirst(new Particle());
                tmp = mPool.First;
                mPool.RemoveFirst();
                // Balances the decrement below, so mFreeCount stays at 0.
                mFreeCount++;
            }
            // decrement number of free 
            mFreeCount -= 1;
            // increment number used
            mUsedCount += 1;
            return tmp;
        }
    }
}
