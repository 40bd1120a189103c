/*
 * Game modes: NONE is 0 and SHOWTIME is 1.
 */
namespace BRABEDOR.Gameplay
{
    public enum GameModeType
    {
        NONE = 0,
        SHOWTIME = 1
    }
}
