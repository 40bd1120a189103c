/*
 * Purple confetti: the ParticleSystem_ConfettiBurstFall behaviour unchanged, drawn with the
 * PurpleConfetti texture holder from ParticleTextureManager.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Rnd = BRABEDOR.Framework.Utility;

namespace BRABEDOR.Particles
{
    public class ParticleSystem_ConfettiPurple : ParticleSystem_ConfettiBurstFall
    {
        public ParticleSystem_ConfettiPurple()
            : base(ParticleTextureManager.getTextureHolder(ParticleTextureManager.TexIndices.PurpleConfetti))
        {
        }
    }
}
