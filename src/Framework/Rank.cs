/*
 * Player ranks numbered 1 to 7; no member has value 0.
 */
namespace BRABEDOR.Framework
{
    public enum Rank
    {
        LEGEND = 1,
        MAGNIFICENT = 2,
        AWESOME = 3,
        GREAT = 4, 
        ACROBAT = 5,
        NEWBIE = 6,
        UNKNOWN = 7
    }
}
