/*
 * Pop-up debug menu that shows one cheat label at a time and, on select, applies the matching
 * change to ProgressTracker, NotificationSystem or the story menu. Update stores the frame's
 * elapsed milliseconds in a static field. HandleInput spends that time from an input delay that
 * throttles repeated presses. Draw dims the screens beneath and prints the selected label with an
 * arrow. When mShowFileInfo is set, a file list is drawn under the label, and cancel clears that
 * list before it would close the screen.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using BRABEDOR.Framework;
using BRABEDOR.Tricksystem;

namespace BRABEDOR.Screens
{
    class CheatMainMenuScreen : GameScreen
    {
        /// <summary>
        /// These are static, so every instance shares the frame time and input delay, and both
        /// survive the screen closing and reopening.
        /// </summary>
        static float deltaTime = 0;
        static float inputDelay = 0;
        static Color titleColor = Color.White;

        private int mSelectedEntry = 0;
        private SpriteFont mFontType;
        private Vector2 mFirstTextPos;

        /// <summary>
        /// Labels are looked up by mSelectedEntry, and OnSelectEntry compares against
        /// CheatMainMenuEnum values cast to int. The enum's values must match these positions, or
        /// the label shown will not match the action run.
        /// </summary>
        private string[] mCheatText = { "Reset all Status", "Unlock all story mode",
                                        "Reset Rank", "Max Rank",
                                        "Reset caravan upgrade", "Pimp the caravan",
                                        "Give all map editor entity", "Delete all files in StorageContainer",
                                        "Show all files in StorageContainer", "Display 1 notification",
                                        "Enable Trial Mode", "Disable Trial Mode"};
        private FileInfo[] mFileInfo;
        private bool mShowFileInfo = false;

        public CheatMainMenuScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.4);

            IsPopup = true;
        }

        public override void LoadGraphicsContent()
        {
            mFontType = ScreenManager.Content.Load<SpriteFont>("./font/arial");
            mFirstTextPos = new Vector2(100, 100);

            base.LoadGraphicsContent();
        }

        void OnSelectEntry(int entryIndex)
        {
            switch (entryIndex)
            {
                case (int)CheatMainMenuEnum.RESETSTATUS:
                    // Rewrites the progress data to its defaults, then points the story menu back
                    // at level 0.
                    ProgressTracker.Instance.GenerateDefaultFile();
                    MainMenuScreen.StoryMenuSetNextLevel(0);
                    break;

                case (int)CheatMainMenuEnum.UNLOCKALLSTORY:
                    foreach (LevelData data in ProgressTracker.Instance.StoryInfo)
                    {
                        data.Locked = false;
                    }
                    break;

                case (int)CheatMainMenuEnum.RESETRANK:
                    ProgressTracker.Instance.Rank = Rank.UNKNOWN;
                    break;

                // Besides setting the top rank, sets all five star flags on each story level in
                // one chained assignment.
                case (int)CheatMainMenuEnum.MAXRANK:
                    ProgressTracker.Instance.Rank = Rank.LEGEND;
                    foreach (LevelData data in ProgressTracker.Instance.StoryInfo)
                    {
                        data.Completed = data.CollectedAll = data.FinishOnTime = data.CleanFinish = data.SpecialStar = true;
                    }   
                    break;

                case (int)CheatMainMenuEnum.RESETCARAVAN:
                    // Clears all eight caravan part flags. The next case sets the same eight to
                    // true.
                    ProgressTracker.Instance.Wheel = false;
                    ProgressTracker.Instance.Body = false;
                    ProgressTracker.Instance.Window = false;
                    ProgressTracker.Instance.Bottom = false;
                    ProgressTracker.Instance.Curtain = false;
                    ProgressTracker.Instance.Emblem = false;
                    ProgressTracker.Instance.Side = false;
                    ProgressTracker.Instance.Roof = false;
                    break;
                case (int)CheatMainMenuEnum.PIMPEDCARAVAN:
                    ProgressTracker.Instance.Wheel = true;
                    ProgressTracker.Instance.Body = true;
                    ProgressTracker.Instance.Window = true;
                    ProgressTracker.Instance.Bottom = true;
                    ProgressTracker.Instance.Curtain = true;
                    ProgressTracker.Instance.Emblem = true;
                    ProgressTracker.Instance.Side = true;
                    ProgressTracker.Instance.Roof = true;
                    break;

                case (int)CheatMainMenuEnum.GIVEALLENTITY:
                    // Only sets the map editor's last-entity value to BRICK_WALL_JUMP.
                    ProgressTracker.Instance.MapEditorLastEntity = EntityType.BRICK_WALL_JUMP;
                    break;

                case (int)CheatMainMenuEnum.SHOWANOTIFICATION:
                    NotificationSystem.Instance.AddNotification("TOP PART LAH!!!", "THE BOTTOM 1 LAH!!!");
                    break;
            }
        }


        void OnCancel()
        {
            ExitScreen();
        }

        public GameScreen LoadMainMenuScreen()
        {
            return new MainMenuScreen();
        }

        void QuitMessageBoxAccepted(object sender, EventArgs e)
        {
            // Goes to a new MainMenuScreen through the loading screen, with LoadMainMenuScreen as
            // the factory.
            LoadingScreen.Load(new LoadScreen(LoadMainMenuScreen), false, false, false, "");
        }


        public override void Draw(GameTime gameTime)
        {
            // Darkens the screens underneath by up to two thirds of the transition alpha, so the
            // dimming fades in and out with the transition.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            // Only the selected label is drawn, and the arrow sits 25 pixels to its left.
            ScreenManager.SpriteBatch.DrawString(mFontType, "->", mFirstTextPos - new Vector2(25, 0), Color.White);
            ScreenManager.SpriteBatch.DrawString(mFontType, mCheatText[mSelectedEntry], mFirstTextPos, Color.White);

            if (mShowFileInfo && mFileInfo != null)
            {
                int i = 0;
                foreach (FileInfo file in mFileInfo)
                {
                    // Each full path goes on its own row, 20 pixels apart, starting 50 pixels
                    // below the label.
                    ScreenManager.SpriteBatch.DrawString(mFontType, file.FullName, mFirstTextPos + new Vector2(0, 50+(i*20)), Color.White);
                    ++i;
                }
            }

            ScreenManager.SpriteBatch.End();
        }

        public override void HandleInput(InputState input)
        {
            // Subtracts the last frame's milliseconds. It stops once the delay is below -1, so the
            // value cannot fall without limit.
            if (inputDelay >= -1.0f)
            {
                inputDelay -= deltaTime;
            }

            // A press sets the delay to 100, so input is read again only after about 99 ms of
            // frames. At 16 ms per frame that is the seventh frame: 100 - 7*16 = -12.
            if (inputDelay <= 1.0f)
            {
                if (input.MenuUp && !mShowFileInfo)
                {
                    mSelectedEntry--;

                    // Up and down wrap within 0 to 7: up from 0 goes to 7, and down from 7 goes to
                    // 0.
                    if (mSelectedEntry < 0)
                        mSelectedEntry = 7;

                    inputDelay = 100.0f;
                }

                if (input.MenuDown && !mShowFileInfo)
                {
                    mSelectedEntry++;

                    if (mSelectedEntry > 7)
                        mSelectedEntry = 0;

                    inputDelay = 100.0f;
                }

                // Select, like the up and down moves, is ignored while the file list is shown.
                if ((input.MenuSelect && !mShowFileInfo))
                {
                    OnSelectEntry(mSelectedEntry);
                    inputDelay = 100.0f;
                }
                else if (input.MenuCancel)
                {
                    // Cancel does not reset the delay. With the file list open it only hides and
                    // drops the list; otherwise it closes this screen.
                    if (!mShowFileInfo)
                        OnCancel();
                    else
                    {
                        mShowFileInfo = false;
                        mFileInfo = null;
                    }
                }
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            deltaTime = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // Passing false keeps this screen updating as if nothing covered it.
            base.Update(gameTime, otherScreenHasFocus, false);
        }
    }
}
