/*
 * Physics body shapes: circle or rectangle.
 */
namespace BRABEDOR.Framework
{
    public enum BodyType
    {
        CIRCLE,
        RECTANGLE
    };
}
