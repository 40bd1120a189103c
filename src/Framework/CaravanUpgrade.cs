/*
 * Eight single-bit caravan upgrades, 0x1 to 0x80, that combine into one mask; NONE is empty.
 */
namespace BRABEDOR.Framework
{
    public enum CaravanUpgrade
    {

        NONE = 0x000000000,

        WHEEL = 0x000000001,
        BODY = 0x000000002,
        WINDOW = 0x000000004,
        BOTTOM = 0x000000008,
        CURTAIN = 0x000000010,

        EMBLEM = 0x000000020,
        SIDE = 0x000000040,
        ROOF = 0x000000080
    }
}
