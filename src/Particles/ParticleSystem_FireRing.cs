#region File Description
//-----------------------------------------------------------------------------
// Fire Ring Particle System
//-----------------------------------------------------------------------------
#endregion


#region Using Directives
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;

using BRABEDOR.Framework;
using BRABEDOR.Particles;
using BRABEDOR.Screens;
#endregion


namespace BRABEDOR.Particles
{
    /// <summary>
    /// Fire Ring Particle System
    /// </summary>
    public abstract class ParticleSystem_FireRing : ParticleSystem
    {
        #region Constants
        /// <summary>
        /// Particle count
        /// </summary>
        private const uint mParticleCount = 1u;

        /// <summary>
        /// X offset of the ring edges
        /// </summary>
        private const float mXoffset = 30f;
        #endregion

        #region Constructor
        /// <summary>
        /// Program constructor
        /// </summary>
        public ParticleSystem_FireRing(bool isDrawFront) : base(ParticleTextureManager.getTextureHolder(ParticleTextureManager.TexIndices.Fire), isDrawFront)
        {
        }
        #endregion

        #region Protected - Spawning functions
        /// <summary>
        /// Spawn fire particles on a line / edge
        /// </summary>
        /// <param name="beginX">Begin X</param>
        /// <param name="beginY">Begin Y</param>
        /// <param name="endX">End X</param>
        /// <param name="endY">End Y</param>
        /// <param name="scale">Scale</param>
        protected void spawnFireLine(float beginX, float beginY, float endX, float endY, float scale)
        {
            // The segment runs from (beginX, beginY) to (endX, endY), and these deltas let a
            // single random fraction pick a point on it. For example, with a segment from (0,0) to
            // (100,20) and a fraction of 0.5, the particle lands at (50,10).
            float diffX = endX - beginX;
            float diffY = endY - beginY;

            // A quarter of the caller's scale sets the base particle size. With 0.8, as
            // ParticleSystem_FireRingFront passes, scaleBase is 0.2.
            float scaleBase = scale * 0.25f;

            float scaling;
            float x;
            float y;

            // Each call takes exactly one particle node from the shared pool and appends it to
            // this system's list. A ring edge therefore gains one particle per spawn call.
            LinkedListNode<Particle> node = ParticleSystem_ParticlePool.GetParticle();
            Particle p = node.Value;
            mParticleList.Add(node);

            // One random fraction moves both coordinates, so the point stays on the straight line
            // between the two endpoints.
            scaling = Utility.RandomNormalised();

            x = beginX + diffX * scaling;
            y = beginY + diffY * scaling;

            p.setPosition(x, y);

            // Subtracting 0.5 centres the random rotation on zero, so particles tilt either way.
            p.mRotation = Utility.RandomNormalised() * 1.0f - 0.5f;
            // The vertical speed is the negated scale times a random factor, so larger fires get
            // faster negative-Y motion. With scale 0.8, the value lies between 0 and -0.8 times
            // the random factor's range.
            p.mVelocityY = -scale * Utility.RandomNormalised();
            // The lifetime is 750 plus a random extra from RandomInt(300). updateParticles starts
            // shrinking the particle once its life falls below 300.
            p.mLife = Utility.RandomInt(300) + 750;

            // A second, independent random value picks the size, so the size does not depend on
            // where the particle sits on the line.
            scaling = Utility.RandomNormalised();

            // The width is always twice the height. With scaleBase 0.2 and a random value of 0.5,
            // the scale becomes (0.2, 0.1).
            p.setScale(scaleBase * scaling * 2.0f, scaleBase * scaling);
            // This scale speed applies while the particle is in the updateScaleOnly branch of
            // updateParticles.
            p.mScaleSpeed = 0.0025f;
        }
        #endregion

        #region Protected - Use because of the unique ring fashion
        /// <summary>
        /// Update Particles...
        /// </summary>
        public override void updateParticles()
        {
            // This replaces the base update with a per-particle pass that indexes mParticleList
            // directly and changes how particles shrink near the end of their life.
            int it = 0;
            Particle p;

            for (it = 0; it < mParticleList.Count; ++it)
            {
                p = mParticleList[it].Value;

                // Life is updated before the check, so the threshold test sees this frame's
                // remaining life.
                p.updateLife();
                // Below 300 life, each update multiplies the scale by 0.9. For example, 0.2
                // becomes 0.18 and then 0.162, giving a quick fade-out shrink. Above 300, the
                // normal scale-only update runs instead.
                if (p.mLife < 300)
                {
                    p.scale(0.90f);
                }
                else
                {
                    p.updateScaleOnly();
                }
                // Position is advanced in both branches, so shrinking particles keep rising.
                p.updatePositionOnly();
            }
        }
        #endregion
    }

    #region Front Fire Rings
    /// <summary>
    /// Fire Ring System
    /// </summary>
    public class ParticleSystem_FireRingFront : ParticleSystem_FireRing
    {
        #region Constructor
        /// <summary>
        /// Constructor of the fire ring
        /// </summary>
        public ParticleSystem_FireRingFront() : base(true)
        {
        }
        #endregion

        #region Public - Spawning functions
        /// <summary>
        /// Spawn new particle from cannon
        /// </summary>
        /// <param name="position">position</param>
        /// <param name="rotation">NOT USED</param>
        public override void spawnParticles(Vector2 position, float rotation)
        {
            //Bottom left
            spawnFireLine(position.X - 233, position.Y + 124,
                          position.X - 123, position.Y + 153, 0.8f);
            //Bottom
            spawnFireLine(position.X - 123, position.Y + 153,
                          position.X + 7, position.Y + 159, 0.8f);
            //Bottom right
            spawnFireLine(position.X + 7, position.Y + 159,
                          position.X + 142, position.Y + 153, 0.8f);
            //Right
            spawnFireLine(position.X + 142, position.Y + 153,
                          position.X + 252, position.Y + 123, 0.8f);
        }
        #endregion
    }
    #endregion
}
