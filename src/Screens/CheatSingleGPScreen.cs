/*
 * A debug popup that lists six cheat actions one at a time for a running ShowTimeMode game. Up and
 * down cycle through the entries, wrapping between 0 and 5. Select applies the chosen action
 * through OnSelectEntry, and cancel exits. A shared millisecond delay spaces out accepted presses.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using BRABEDOR.Framework;
using BRABEDOR.Gameplay;
using BRABEDOR.Particles;

namespace BRABEDOR.Screens
{
    class CheatSingleGPScreen : GameScreen
    {
        int mSelectedEntry = 0;
        /// <summary>
        /// Draw shows mCheatText[index], but OnSelectEntry picks the action by matching the same
        /// index to CheatSingleGPEnum values. Keep both in the same order so each label fits its
        /// action.
        /// </summary>
        string[] mCheatText = { "Win the game", "Lose the game", 
            "Give user over nine thousand health!!!!111ONEONEONEELEVEN", "Enable Spawning of Particle",
            "Disable Spawning of Particle", "Give all Abilities"};
        SpriteFont mFontType;
        Vector2 mFirstTextPos;
        /// <summary>
        /// Last frame time in milliseconds, set in Update. ScreenManager runs HandleInput first, so
        /// it uses the previous frame's value.
        /// </summary>
        static float deltaTime = 0.0f;
        static float inputDelay = 0.0f;
        static Color titleColor = Color.White;

        public CheatSingleGPScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.4);

            IsPopup = true;
        }

        public override void LoadGraphicsContent()
        {
            mFontType = ScreenManager.Content.Load<SpriteFont>("./font/arial");
            mFirstTextPos = new Vector2(100.0f, 100.0f);

            base.LoadGraphicsContent();
        }

        private void OnSelectEntry(int entryIndex)
        {
            switch (entryIndex)
            {
                // Each result flag is set, and the collected count is matched to the total, before
                // WinGame is called.
                case (int)CheatSingleGPEnum.WINGAME:
                    ((ShowTimeMode)GamePlayManager.Instance.GameMode).CleanFinish = true;
                    ((ShowTimeMode)GamePlayManager.Instance.GameMode).CollectedAll = true;
                    ((ShowTimeMode)GamePlayManager.Instance.GameMode).BalloonsCollected =
                        ((ShowTimeMode)GamePlayManager.Instance.GameMode).CollectableCount;
                    ((ShowTimeMode)GamePlayManager.Instance.GameMode).OnTime = true;
                    ((ShowTimeMode)GamePlayManager.Instance.GameMode).SecretStar = true;
                    ((ShowTimeMode)GamePlayManager.Instance.GameMode).WinGame();
                    break;
                case (int)CheatSingleGPEnum.LOSEGAME:
                    ((ShowTimeMode)GamePlayManager.Instance.GameMode).LoseGame();
                    break;
                case (int)CheatSingleGPEnum.NINENINENINENINEHEALTH:
                    ((ShowTimeMode)GamePlayManager.Instance.GameMode).SetLife(9999);
                    break;
                case (int)CheatSingleGPEnum.ENABLEPARTICLE:
                    ParticleManager.mAllowSpawning = true;
                    break;
                case (int)CheatSingleGPEnum.DISABLEPARTICLE:
                    ParticleManager.mAllowSpawning = false;
                    break;
                // Acts on the first entry in EntitiesManager.CharacterList.
                case (int)CheatSingleGPEnum.UNLOCK_ABILITY:
                    EntitiesManager.CharacterList[0].SetAbility(7);
                    break;
            }
        }

        private void OnCancel()
        {
            ExitScreen();
        }

        void QuitMessageBoxAccepted(object sender, EventArgs e)
        {
            LoadingScreen.Load(new LoadScreen(LoadMainMenuScreen), false, false, false, "");
        }

        GameScreen LoadMainMenuScreen()
        {
            return new MainMenuScreen();
        }

        #region Draw
        public override void Draw(GameTime gameTime)
        {
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);
            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            // Only the selected entry is drawn, with an arrow 25 pixels to its left.
            ScreenManager.SpriteBatch.DrawString(mFontType, "->", mFirstTextPos - new Vector2(25.0f, 0.0f), Color.White);
            ScreenManager.SpriteBatch.DrawString(mFontType, mCheatText[mSelectedEntry], mFirstTextPos, Color.White);
            ScreenManager.SpriteBatch.End();

        }

        #endregion

        #region Handle Input
        public override void HandleInput(InputState input)
        {
            // After an accepted press, inputDelay is 100. At about 16.7 ms per frame it reaches 0
            // on the sixth call, and the next press is taken then.
            if(inputDelay >= -1.0f){inputDelay -= deltaTime;}
            if (inputDelay <= 1.0f)
            {
            if (input.MenuUp == true) 
            {
                mSelectedEntry--;
                if (mSelectedEntry < 0 )
                {
                    // Wraps to the last index. The 5 follows the six entries in mCheatText.
                    mSelectedEntry = 5;
                }
                inputDelay = 100.0f;
            }
            if (input.MenuDown == true)
            {
                mSelectedEntry++;
                if (mSelectedEntry > 5)
                {
                    mSelectedEntry = 0;
                }
                inputDelay = 100.0f;
            }
            if (input.MenuSelect == true)
            {
                OnSelectEntry(mSelectedEntry);
                inputDelay = 100.0f;
                // Returning here skips the cancel check, so select and cancel in one frame never
                // both act.
                return;
            }
            if (input.MenuCancel == true)
            {
                OnCancel();
            }
        }
        }

        #endregion

        #region Update
        
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,  bool coveredByOtherScreen)
        {
            deltaTime = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            // Records frame time for the input delay and always passes false for
            // coveredByOtherScreen.
            base.Update(gameTime, otherScreenHasFocus, false);
        }
        #endregion
    }
}
