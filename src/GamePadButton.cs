/*
 * Gamepad buttons; GP_A to GP_BACK are 0 to 2, and the rest count on to GP_UP at 13.
 */
namespace BRABEDOR
{
    public enum GamePadButton
    {
        GP_A = 0,
        GP_B = 1,
        GP_BACK = 2,
        GP_LSHOULDER,
        GP_LSTICK,
        GP_RSHOULDER,
        GP_RSTICK,
        GP_START,
        GP_X,
        GP_Y,
        GP_DOWN,
        GP_LEFT,
        GP_RIGHT,
        GP_UP
    }
}
