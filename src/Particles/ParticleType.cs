/*
 * Particle kinds counting up from NONE = 0; COUNT is 11, and CONFETTI and FIRE_RING come after it
 * at 12 and 13.
 */
namespace BRABEDOR.Particles
{
    public enum ParticleType
    {
        NONE = 0,
        SMOKE_FOG,
        SPARK,
        SPARKBURST,

        //idle particles
        CONFETTI_GREEN,
        CONFETTI_ORANGE,
        CONFETTI_PURPLE,
        CONFETTI_RED,

        //UI particles
        ROCKETS,

        //Hazards effect particles
        FIRE_HAZARD,

        FIRE_RING_FRONT,

        COUNT,

        CONFETTI,
        FIRE_RING
    }
}
