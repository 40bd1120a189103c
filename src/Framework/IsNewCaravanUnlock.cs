/*
 * Six single-bit unlock flags, three art and three achievement, combinable; NONE is empty.
 */
namespace BRABEDOR.Framework
{
    public enum IsNewCaravanUnlock
    {
        NONE = 0x000000000,
        UNLOCK1ART = 0x000000001,
        UNLOCK2ART = 0x000000002,
        UNLOCK3ART = 0x000000004,
        UNLOCK1ACHIEVEMENT = 0x000000008,
        UNLOCK2ACHIEVEMENT = 0x000000010,
        UNLOCK3ACHIEVEMENT = 0x000000020
    }
}
