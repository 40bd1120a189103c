/*
 * Game state: still playing, won, or lost.
 */
namespace BRABEDOR.Gameplay
{
    public enum GameCondition
    {
        PLAYING,
        WIN,
        LOSE
    }
}
