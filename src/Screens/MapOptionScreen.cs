#region File Description
//-----------------------------------------------------------------------------
// MapOptionScreen.cs
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BRABEDOR.Framework;
using BRABEDOR.Gameplay;
using BRABEDOR.Mapeditor;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using BRABEDOR.Interface;
#endregion

namespace BRABEDOR.Screens
{
    /// <summary>
    /// Popup over the map editor with three entries, map name, target time and quit, moved through
    /// with up and down and chosen with select. Start saves and closes the popup, while quit asks
    /// whether to save before returning to the main menu.
    /// </summary>
    public class MapOptionScreen : GameScreen
    {
        #region Fields
        /// <summary>
        /// The values also serve as indices into mSelectorPosition and mSelectorScale and as the
        /// wrap bounds for up and down, so adding an entry means growing those arrays too.
        /// </summary>
        protected enum Option
        {
            NAME,
            TARGET_TIME,
            QUIT,
        }

        private MapEditorScreen mParent;

        private SpriteFont mSpriteFont;
        private SpriteFont mSpriteFont2;
        private Texture2D mBaseTexture;
        private Vector2 mBasePosition;
        private Vector2 mBaseOrigin;
        private Texture2D mSelectorTexture;
        private Vector2 mSelectorOrigin;
        private Vector2[] mSelectorPosition;
        private Vector2[] mSelectorScale;

        //Text Positions
        private Vector2 mMapNamePosition;
        private Vector2 mTargetTimePosition;

        private Option mCurrentSelection;
        private bool mSelected;

        private float mDeltaTime;
        /// <summary>
        /// Countdown that blocks menu input after each accepted action; it is set to 200 and
        /// reduced by mDeltaTime on each HandleInput call.
        /// </summary>
        private float mInputDelay;
        /// <summary>
        /// Index into ProgressTracker.Instance.CustomInfo, the record that saves from this screen
        /// update.
        /// </summary>
        private int mLevel;
        private string mMapName;
        private uint mTargetTime;

        #endregion

        #region Initialization

        public MapOptionScreen(int level, string mapName, MapEditorScreen parent)
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.0);
            TransitionOffTime = TimeSpan.FromSeconds(1.0);

            IsPopup = true;

            mLevel = level;
            mMapName = mapName;
            mParent = parent;
        }

        public override void LoadGraphicsContent()
        {
            mSpriteFont = ScreenManager.Content.Load<SpriteFont>("./font/arial14");
            mSpriteFont2 = ScreenManager.Content.Load<SpriteFont>("./font/arial14");
            mBaseTexture = ScreenManager.Content.Load<Texture2D>("./texture/map_hud/map_editor_popup_options");
            mSelectorTexture = ScreenManager.Content.Load<Texture2D>("./texture/map_hud/map_editor_select");

            mBasePosition = new Vector2(640, 360);
            mBaseOrigin = new Vector2(mBaseTexture.Width >> 1, mBaseTexture.Height >> 1);
            mSelectorOrigin = new Vector2(mSelectorTexture.Width >> 1, mSelectorTexture.Height >> 1);

            mSelectorPosition = new Vector2[3];
            mSelectorPosition[(int)Option.NAME] = new Vector2(485f, 225f);
            mSelectorPosition[(int)Option.TARGET_TIME] = new Vector2(485f, 335);
            mSelectorPosition[(int)Option.QUIT] = new Vector2(735f, 549);

            mSelectorScale = new Vector2[3];
            mSelectorScale[(int)Option.NAME] = new Vector2(1.1f, 1.1f);
            mSelectorScale[(int)Option.TARGET_TIME] = new Vector2(1.1f, 1.1f);
            mSelectorScale[(int)Option.QUIT] = new Vector2(2.2f, 1.9f);

            mMapNamePosition = new Vector2(545, 217);
            mTargetTimePosition = new Vector2(550, 327);

            mCurrentSelection = Option.NAME;
            mSelected = false;

            // Reads the current target time from the game mode, which must be a ShowTimeMode or
            // the cast throws.
            mTargetTime = (uint)((ShowTimeMode)GamePlayManager.Instance.GameMode).TargetTime; // this is time in ms.

            base.LoadGraphicsContent();
        }
        #endregion

        #region HandleInput, Update, Draw
        /// <summary>
        /// helper function to handle menu input to adjust the current screen.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // mDeltaTime is the frame time Update stored last. For example, with 16 ms frames,
            // after the delay is reset to 200 the thirteenth call brings it to -8 and input is
            // read again.
            if (mInputDelay >= 0)
            {
                mInputDelay -= mDeltaTime;
            }
            
            if (mInputDelay <= 0)
            {
                if (input.MenuSelect)
                {
                    if (mCurrentSelection == Option.QUIT)
                    {
                        MessageBoxScreen messageBox = new MessageBoxScreen("Save map before quiting?");
                        messageBox.Accepted += MessageBoxAccepted;
                        messageBox.Cancelled += MessageBoxDecline;
                        ScreenManager.AddScreen(messageBox);
                    }
                    else if (mCurrentSelection == Option.NAME)
                    {
                        // The on-screen keyboard returns its text later: Update picks it up
                        // through DashBoard.Instance.NewInput and stores it for whichever option
                        // is selected at that time.
                        DashBoard.Instance.ShowKeyBoard("Map Editor", "Enter name for the map.", mMapName);
                    }
                    else if (mCurrentSelection == Option.TARGET_TIME)
                    {
                        // Milliseconds are converted to whole seconds for NiceTimer; for example,
                        // 90500 becomes 90.
                        DashBoard.Instance.ShowKeyBoard("Map Editor", "Enter target time to complete the level.", HUD.Instance.NiceTimer((int)(mTargetTime * 0.001f)));
                    }

                    mInputDelay = 200;
                }
                else if (input.MenuCancel)
                {
                    if (!mSelected)
                    {
                        // Cancel closes the popup without passing the edited name or time to the
                        // editor or saving them.
                        ExitScreen();
                    }
                    else
                    {
                        mSelected = false;
                    }

                    mInputDelay = 200;
                }
                else if (input.MenuStart)
                {
                    // Start closes the popup and passes name and time to the parent editor, the
                    // importer and the game mode, then saves both the map and the progress record.
                    // MessageBoxAccepted repeats the saving steps but does not update the parent.
                    ExitScreen();
                    mParent.LevelName = mMapName;
                    mParent.TargetTime = (int)mTargetTime;
                    MapEditorImport.MapName = mMapName;
                    ((ShowTimeMode)GamePlayManager.Instance.GameMode).TargetTime = mTargetTime;

                    MapEditorFunc.QuickSaveMap();
                    ProgressTracker.Instance.CustomInfo[mLevel].Name = MapEditorImport.MapName;
                    // TimeElapsed is set to the target time as well.
                    ProgressTracker.Instance.CustomInfo[mLevel].TimeElapsed = (int)mTargetTime;
                    ProgressTracker.Instance.CustomInfo[mLevel].TimeTarget = (int)mTargetTime;
                    ProgressTracker.Instance.Save();
                }
                else if (input.MenuUp)
                {
                    // Up from NAME gives -1, which wraps to QUIT; down from QUIT gives 3, which
                    // wraps to NAME.
                    mCurrentSelection--;
                    if ((int)mCurrentSelection < 0)
                    {
                        mCurrentSelection = Option.QUIT;
                    }

                    mInputDelay = 200;
                }
                else if (input.MenuDown)
                {
                    mCurrentSelection++;
                    if ((int)mCurrentSelection > (int)Option.QUIT)
                    {
                        mCurrentSelection = Option.NAME;
                    }

                    mInputDelay = 200;
                }
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Milliseconds is only the milliseconds component of the elapsed TimeSpan, from 0 to
            // 999.
            mDeltaTime = gameTime.ElapsedGameTime.Milliseconds;

            if (DashBoard.Instance.NewInput)
            {
                switch (mCurrentSelection)
                {
                    case Option.NAME:
                        // get the level name
                        mMapName = DashBoard.Instance.LastInput;
                        // Names are cut to their first 13 characters, so a 20-character entry
                        // loses its last 7.
                        if (mMapName.Length > 13)
                        {
                            mMapName = mMapName.Remove(13, mMapName.Length - 13);
                        }
                        mSelected = false;
                        break;

                    case Option.TARGET_TIME:
                        // get the time.
                        try
                        {
                            // If the parse throws a FormatException or an OverflowException, the
                            // previous target time is kept.
                            mTargetTime = Utility.StringToTimer(DashBoard.Instance.LastInput);
                        }
                        catch (FormatException)
                        {
                        }
                        catch (OverflowException)
                        {
                        }
                        mSelected = false;
                        break;
                }
            }

            // In demo mode this check runs every frame: unless a BuyScreen is the topmost screen,
            // loading of the main menu is started.
            if (ScreenManager.Instance.Demo)
            {
                GameScreen[] screens = ScreenManager.GetScreens();
                if (!(screens[screens.Length - 1] is BuyScreen))
                {
                    LoadingScreen.Load(new LoadScreen(LoadMapEditorSelectScreenCallback), false, false, false, "");
                }
            }

            // False is passed for coveredByOtherScreen whatever the screen manager reported.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        public override void Draw(GameTime gameTime)
        {
            // Darkens what is behind the popup by two thirds of the transition alpha, giving 170
            // when the alpha is 255.
            ScreenManager.FadeBackBufferToBlack((TransitionAlpha * 2) / 3);
            Color color = Utility.WhiteAlpha(TransitionAlpha);

            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            ScreenManager.SpriteBatch.Draw(mBaseTexture, mBasePosition, null, Utility.WhiteAlpha(TransitionAlpha), 0.0f, mBaseOrigin, Vector2.One, SpriteEffects.None, 0.0f);

            // Only the index equal to mCurrentSelection is drawn, and the selection stays within 0
            // to 2, so only the three entries of the selector arrays are read.
            for (int i = 0; i < 6; ++i)
            {
                if ((int)mCurrentSelection == i)
                {
                    ScreenManager.SpriteBatch.Draw(mSelectorTexture, mSelectorPosition[i], null, color, 0.0f, mSelectorOrigin, mSelectorScale[i], SpriteEffects.None, 0.0f);
                }
            }

            ScreenManager.SpriteBatch.DrawString(mSpriteFont2, mMapName,
                mMapNamePosition,
                new Color(0, 0, 0, (int)(TransitionAlpha)), 0.0f, Vector2.Zero,
                Vector2.One, SpriteEffects.None, 0.0f);
            // Shows the time in the same whole-second form that is passed to the keyboard.
            ScreenManager.SpriteBatch.DrawString(mSpriteFont2, HUD.Instance.NiceTimer((int)(mTargetTime * 0.001f)),
                mTargetTimePosition,
                new Color(0, 0, 0, (int)(TransitionAlpha)), 0.0f, Vector2.Zero,
                Vector2.One, SpriteEffects.None, 0.0f);

            ScreenManager.SpriteBatch.End();
        }
        #endregion

        #region Handle Message Boxes
        /// <summary>
        /// Event handler for when the quit game menu entry is selected.
        /// </summary>
        void MessageBoxAccepted(object sender, EventArgs e)
        {
            // Saves the map and the progress record with the current name and time. In demo mode
            // it then shows the buy screen instead of leaving for the main menu.
            MapEditorImport.MapName = mMapName;
            ((ShowTimeMode)GamePlayManager.Instance.GameMode).TargetTime = mTargetTime;
            MapEditorFunc.QuickSaveMap();
            ProgressTracker.Instance.CustomInfo[mLevel].Name = MapEditorImport.MapName;
            ProgressTracker.Instance.CustomInfo[mLevel].TimeElapsed = (int)mTargetTime;
            ProgressTracker.Instance.CustomInfo[mLevel].TimeTarget = (int)mTargetTime;
            ProgressTracker.Instance.Save();

            if (ScreenManager.Instance.Demo)
            {
                ScreenManager.AddScreen(new BuyScreen());
            }
            else
            {
                LoadingScreen.Load(new LoadScreen(LoadMapEditorSelectScreenCallback), false, false, false, "");
            }
        }

        /// <summary>
        /// Event handler for when the quit game menu entry is selected.
        /// </summary>
        void MessageBoxDecline(object sender, EventArgs e)
        {
            // Leaves without saving, so the values edited on this screen are not stored.
            if (ScreenManager.Instance.Demo)
            {
                ScreenManager.AddScreen(new BuyScreen());
            }
            else
            {
                LoadingScreen.Load(new LoadScreen(LoadMapEditorSelectScreenCallback), false, false, false, "");
            }
        }
        #endregion

        #region Load Screens

        /// <summary>
        /// Called by the loading screen: it closes the editor screen underneath and hands back a
        /// main menu screen to load.
        /// </summary>
        public GameScreen LoadMapEditorSelectScreenCallback()
        {
            mParent.ExitScreen();
            return new MainMenuScreen();
        }
        #endregion

    }
}
