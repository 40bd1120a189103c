/*
 * Grid layers; values 0 to 3 index SpatialGrid's third array dimension.
 */
namespace BRABEDOR.Framework
{
    public enum DrawType
    {
        BACK_PROP = 0,
        MISC_PROP = 1,
        HAZARD = 2,
        FRONT_PROP = 3

    }
}
