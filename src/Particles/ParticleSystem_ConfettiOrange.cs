/*
 * Orange confetti: the ParticleSystem_ConfettiBurstFall behaviour unchanged, drawn with the
 * OrangeConfetti texture holder from ParticleTextureManager.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Rnd = BRABEDOR.Framework.Utility;

namespace BRABEDOR.Particles
{
    public class ParticleSystem_ConfettiOrange : ParticleSystem_ConfettiBurstFall
    {
        public ParticleSystem_ConfettiOrange()
            : base(ParticleTextureManager.getTextureHolder(ParticleTextureManager.TexIndices.OrangeConfetti))
        {
        }
    }
}
