/*
 * Achievement flags, each a distinct single bit from 0x1 to 0x800, so earned achievements combine
 * into one mask by bitwise OR; NONE is the empty mask.
 */
namespace BRABEDOR.Framework
{
    public enum Achievements
    {
        NONE = 0x000000000,

        //Caravan pts
        BEST_NEW_TALENT = 0x000000001,
        STAGEHAND = 0x000000002,
        RISE_TO_FAME = 0x000000004, //unlockable

        //stars after
        LOWTOWN_LEGEND = 0x000000008,
        HIGH_ROLLER = 0x000000010,

        //score
        SUPERSTAR = 0x000000020,
        CLASSIC_ACT = 0x000000040, //unlockable
        FAN_FAVOURITE = 0x000000080, //unlockable

        //levels
        SAFETY_NET = 0x000000100,
        TRICKSTER = 0x000000200, //unlockable

        //died alot
        CLUMSY_CLOWN = 0x000000400,
        LIVING_DANGEROUSLY = 0x000000800
    };
}
