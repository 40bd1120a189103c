/*
 * Green confetti: the ParticleSystem_ConfettiBurstFall behaviour unchanged, drawn with the
 * GreenConfetti texture holder from ParticleTextureManager.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Rnd = BRABEDOR.Framework.Utility;

namespace BRABEDOR.Particles
{
    public class ParticleSystem_ConfettiGreen : ParticleSystem_ConfettiBurstFall
    {
        public ParticleSystem_ConfettiGreen()
            : base(ParticleTextureManager.getTextureHolder(ParticleTextureManager.TexIndices.GreenConfetti))
        {
        }
    }
}
