/*
 * Star kinds as single bits 0x1 to 0x10, combinable into one mask.
 */
namespace BRABEDOR.Gameplay
{
    public enum StarType
    {
        COMPLETED = 0x00000001,
        SPECIAL_STAR = 0x00000002,
        COLLECTION = 0x00000004,
        TIME = 0x00000008,
        CLEAN_FINISH = 0x00000010
    }
}
