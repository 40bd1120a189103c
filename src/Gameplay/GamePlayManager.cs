/*
 * Holds one shared GamePlayManager that records the active game mode type and its GameMode object.
 * It passes entity hits, tricks, win, lose, reset and per-frame updates on to that object.
 * SetGameMode must run before any of these calls except Update, which is the only one that accepts
 * a null mode. ClearGameMode sets the type back to NONE and the mode to null.
 */
using Microsoft.Xna.Framework;
using BRABEDOR.Tricksystem;



namespace BRABEDOR.Gameplay
{
    public class GamePlayManager
    {

        /// <summary>
        /// Instance creates this on its first read and keeps it for the rest of the run, and the
        /// private constructor leaves Instance as the only way to get one.
        /// </summary>
        static GamePlayManager mInstance = null;
        GameModeType mCurrentGameMode;
        GameMode mCurrentGamePlay;

        private GamePlayManager()
        {
        }

        public static GamePlayManager Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new GamePlayManager();
                }
                return mInstance;
            }
        }

        public GameModeType GameModeType
        {
            get { return mCurrentGameMode; }
        }

        public GameMode GameMode
        {
            get { return mCurrentGamePlay; }
        }

        public GameCondition GameCondition
        {
            // This reads through the current mode, so it throws if no mode has been set or after
            // ClearGameMode.
            get { return mCurrentGamePlay.GameCondition; }
        }

        public void ClearGameMode()
        {
            mCurrentGameMode = GameModeType.NONE;
            mCurrentGamePlay = null;
        }

        public void SetGameMode(GameModeType gameMode, GameMode gameModeBase)
        {
            mCurrentGameMode = gameMode;
            mCurrentGamePlay = gameModeBase;
        }

        /// <summary>
        /// This and the trick, win, lose and reset calls below pass straight through to the current
        /// mode with no null check.
        /// </summary>
        public void HitEntity(EntityType propType, Character character, uint score, Vector2 position, float speed)
        {
            mCurrentGamePlay.EntityHit(propType, character, score, position, speed);
        }

        public void PerformTrick(TrickTypes trickType)
        {
            mCurrentGamePlay.PerformTrick(trickType);
        }

        public void WinGame()
        {
            mCurrentGamePlay.WinGame();
        }

        public void LoseGame()
        {
            mCurrentGamePlay.LoseGame();
        }

        public void ResetGame()
        {
            mCurrentGamePlay.ResetGame();
        }

        public void Update(float dt)
        {
            if (mCurrentGamePlay != null)
            {
                mCurrentGamePlay.Update(dt);
            }
        }

    }
}
