/*
 * Base for game rules with empty virtual hooks for entity hits, tricks, reset and per-frame
 * update. WinGame and LoseGame record the outcome in mGameCondition, which the GameCondition
 * property reports.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BRABEDOR.Framework;
using BRABEDOR.Tricksystem;

namespace BRABEDOR.Gameplay
{
    public class GameMode
    {   
        /// <summary>
        /// Holds the enum default until WinGame or LoseGame runs. ResetGame here does not change
        /// it.
        /// </summary>
        protected GameCondition mGameCondition;

        public GameCondition GameCondition
        {
            get { return mGameCondition; }
        }

        #region Reponse/Action method
        public virtual void EntityHit(EntityType propType, Character character, uint score, Vector2 position, float speed)
        {
        }

        public virtual void PerformTrick(TrickTypes trick)
        {
        }

        public virtual void WinGame()
        {
            mGameCondition = GameCondition.WIN;
        }

        public virtual void LoseGame()
        {
            mGameCondition = GameCondition.LOSE;
        }

        public virtual void ResetGame()
        {
        }

        public virtual void Update(float dt)
        {
        }
        #endregion
    }
}
