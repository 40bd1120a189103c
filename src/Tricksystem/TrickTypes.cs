/*
 * Lists trick kinds as enum values, numbered from zero in declaration order.
 */
namespace BRABEDOR.Tricksystem
{
    public enum TrickTypes
    {
        FLIPS3X,

        FLIPS4X,

        FLIPS5X,

        FLIPS6X,

        FLIPS7X,

        FLIPS8X,

        BALLOONBASHER,

        OVERTHEMOON,

        ROCKETRODEO,

        SPEEDDEMON,

        HIGHFLYER,

        FLAWLESSFLING,

        WALLJUMPER,

        SECRETSTAR,

        FLIPS,

        /// <summary>
        /// NONE comes last, so its value, 15, equals the number of members before it.
        /// </summary>
        NONE
    }
}
