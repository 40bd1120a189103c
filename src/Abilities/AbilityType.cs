/*
 * Ability flags: NONE, then DASH, DASH_UP and WALL_RUN as single bits.
 */
namespace BRABEDOR.Abilities
{
    public enum AbilityType
    {
        NONE = 0x000000000,
        DASH = 0x000000001,
        DASH_UP = 0x000000002,

        WALL_RUN = 0x000000004
    };
}
