/*
 * Red confetti: the ParticleSystem_ConfettiBurstFall behaviour unchanged, drawn with the
 * RedConfetti texture holder from ParticleTextureManager.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Rnd = BRABEDOR.Framework.Utility;

namespace BRABEDOR.Particles
{
    public class ParticleSystem_ConfettiRed : ParticleSystem_ConfettiBurstFall
    {
        public ParticleSystem_ConfettiRed()
            : base(ParticleTextureManager.getTextureHolder(ParticleTextureManager.TexIndices.RedConfetti))
        {
           
        }
    }
}
