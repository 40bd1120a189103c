/*
 * Nine anchor points: top, middle and bottom rows, each left, mid or right.
 */
namespace BRABEDOR.Framework
{
    public enum Anchor
    {
        TOP_LEFT,
        TOP_MID,
        TOP_RIGHT,

        MID_LEFT,
        MID_MID,
        MID_RIGHT,

        BOT_LEFT,
        BOT_MID,
        BOT_RIGHT
    };
}
