/*
 * Face states: happy, pain, or none.
 */
namespace BRABEDOR.Framework
{
    public enum Expression
    {
        HAPPY,
        PAIN,
        NONE
    }
}
