#region File Description
//-----------------------------------------------------------------------------
// MapEditorScreen.cs
//
// The Map Editor!
//-----------------------------------------------------------------------------
#endregion

#region Using Directives
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;

using BRABEDOR.Mapeditor;
using BRABEDOR.Framework;
using BRABEDOR.Gameplay;
using BRABEDOR.Interface;
using BRABEDOR.Tricksystem;
using BRABEDOR.Particles;
#endregion

namespace BRABEDOR.Screens
{
    /// <summary>
    /// The MapEditor Screen!
    /// </summary>
    public class MapEditorScreen : GameScreen
    {
        #region Member Variabled & Properties
        /// <summary>
        /// Level
        /// </summary>
        static private int mLevel = 0;
        /// <summary>
        /// The property writes a static field, so every MapEditorScreen instance shares the value.
        /// The constructor overwrites it on each construction.
        /// </summary>
        public int Level
        {
            set { MapEditorScreen.mLevel = value; }
            get { return MapEditorScreen.mLevel; }
        }

        /// <summary>
        /// Level
        /// </summary>
        static private string mLevelName = "";
        /// <summary>
        /// LevelName is also static and shared. The constructor fills it from
        /// MapEditorImport.MapName.
        /// </summary>
        public string LevelName
        {
            set { MapEditorScreen.mLevelName = value; }
            get { return MapEditorScreen.mLevelName; }
        }

        /// <summary>
        /// Show Debug View
        /// </summary>
        static private bool mDebugView = false;

        /// <summary>
        /// Map Test mode
        /// </summary>
        private bool mMapTestMode = false;
        /// <summary>
        /// This flag chooses which of the paired handlers HandleInput, Update and Draw run. Setting
        /// it directly skips the camera, character and cursor setup that StartMapTest and
        /// EndMapTest perform.
        /// </summary>
        public bool MapTestMode
        {
            set { mMapTestMode = value; }
            get { return mMapTestMode; }
        }

        /// <summary>
        /// Play from cursor position
        /// </summary>
        private bool mSpawnFromCursor = false;

        /// <summary>
        /// Current state of the game
        /// </summary>
        private enum GameStates
        {
            /// <summary>
            /// Only MapTestUpdate and MapTestHandleInput use these states. PAN waits for the camera
            /// ease to finish, PLAY runs gameplay, and OVER shows the clear screen until it reports
            /// done.
            /// </summary>
            GAME_PAN = 0,
            GAME_TUTORIAL,
            GAME_PLAY,
            GAME_OVER
        }
        /// <summary>
        /// Reset sets this back to GAME_PAN. GAME_PLAY is entered only from GAME_PAN once the
        /// camera stops easing.
        /// </summary>
        private GameStates mCurrState = GameStates.GAME_PAN;

        /// <summary>
        /// Escape button Key
        /// </summary>
        bool mReleased = false;

        /// <summary>
        /// Stored camera scale
        /// </summary>
        float mCameraScale;

        /// <summary>
        /// Stored camera position
        /// </summary>
        Vector2 mCameraPosition;

        /// <summary>
        /// Last camera position
        /// </summary>
        Vector2 mCameraLasPos;

        /// <summary>
        /// cursor previous position
        /// </summary>
        Vector2 mCursorPrevPos;

        /// <summary>
        /// Stored target time
        /// </summary>
        int mTargetTime;
        public int TargetTime
        {
            set { mTargetTime = value; }
            get { return mTargetTime; }
        }

        /// <summary>
        /// First run flag to prevent Update() from starting bgm twice 
        /// </summary>
        bool mFirstRun = true;

        SpriteFont mFont;

        Texture2D mBackButton;
        Vector2 mBackButtonPosition;
        Vector2 mBackButtonOrigin;
        /// <summary>
        /// The fade is an alpha value between 0 and 255. Update bounces it between 100 and 255.
        /// </summary>
        float mBackButtonFade;
        float mBackButtonFadeSpeed;
        bool mFadingUp;

        /// <summary>
        /// The message is drawn centred on this point, because MapTestDraw uses half its measured
        /// size as the origin.
        /// </summary>
        Vector2 mMessagePos = new Vector2(1020, 650);
        Color mMessageColor = new Color(200, 200, 200);
        string mMessage = "Press     to stop testing.";
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="level">Level Number</param>
        public MapEditorScreen(int level)
        {
            // The constructor writes the static fields directly, so a new screen replaces the
            // level and name seen by any other instance.
            mLevel = level;
            mLevelName = MapEditorImport.MapName;

            TransitionOnTime = TimeSpan.FromSeconds(1.0);//length of the transition off animation
            TransitionOffTime = TimeSpan.FromSeconds(1.0);

            // The screen registers itself with EntitiesManager before any content or entities load
            // in LoadGraphicsContent.
            EntitiesManager.GameScreen = this;

            ProgressTracker.Instance.CheckMapUnlockables();

            // All sound is cut here. Update restarts the arena music on its first run through
            // mFirstRun.
            Sound.Instance.StopAll(AudioStopOptions.Immediate);
        }
        #endregion

        #region Graphic Load/Unload
        /// <summary>
        /// Load graphics content for the game screen.
        /// </summary>
        public override void LoadGraphicsContent()
        {
            // Everything below depends on the storage container opening. If it fails, a message
            // box is shown and the screen exits, but base.LoadGraphicsContent still runs
            // afterwards.
            if (DashBoard.Instance.OpenContainer())
            {
                // The custom-map flag is set before Open, so the import reads it while loading the
                // map.
                MapEditorImport.CustomMapFlag = true;
                MapEditorImport.Open(DashBoard.Instance.CustomMapPath(mLevel), this);
                // The container is closed right after the import, before any other content is
                // loaded.
                DashBoard.Instance.CloseContainer();


                mFont = ScreenManager.Content.Load<SpriteFont>("./font/bell");

                mBackButton = ScreenManager.Content.Load<Texture2D>("./texture/buttons/back_button");
                mBackButtonPosition = new Vector2(945, 650);
                // Shifting by one halves the size, which puts the origin at the texture centre. A
                // 64x32 texture gets an origin of (32,16).
                mBackButtonOrigin = new Vector2(mBackButton.Width >> 1, mBackButton.Height >> 1);
                mBackButtonFade = 0;
                // Each millisecond moves the fade by 255 * 0.0008 = 0.204. Going from 100 to 255
                // therefore takes about 760 ms.
                mBackButtonFadeSpeed = 0.0008f;
                mFadingUp = false;

                PhysicsHelper.PhysicsSimulatorView.setContent(ScreenManager.Content);
                PhysicsHelper.PhysicsSimulatorView.LoadContent(ScreenManager.GraphicsDevice, ScreenManager.Content);

                ParticleManager.init(this);

                ClearScreen.Instance.Init(ScreenManager.Content, ScreenManager.GraphicsDevice);
                HUD.Instance.Init(ScreenManager.Content);
                MapHUD.Instance.Init(ScreenManager.Content);

                MapEditorFunc.Init(this);
                MapEditorInput.Init(this);

                // A ShowTime mode is installed only when no mode exists. StartMapTest and
                // EndMapTest cast GameMode to ShowTimeMode, so any other mode left here would make
                // those casts throw.
                if (GamePlayManager.Instance.GameMode == null)
                    GamePlayManager.Instance.SetGameMode(GameModeType.SHOWTIME, new ShowTimeMode(0, false));

                // Every map must contain a cannon, a goal post and a collectable star. AddEntity
                // is preceded by a cursor move, so the cursor position decides where a missing
                // entity is created. For example, with MapWidth 2000 and MapHeight 1200, a missing
                // cannon goes to (1000, 1118).
                Props cannon = EntitiesManager.GetFirstCannon();
                if (cannon == null)
                {
                    MapEditorCursor.Instance.Position = new Vector2(ThemeManager.Instance.MapWidth >> 1, ThemeManager.Instance.MapHeight - 82);
                    MapEditorFunc.AddEntity(EntityType.CANNON);
                }

                Props goal = EntitiesManager.GetFirstGoalPost();
                if (goal == null)
                {
                    MapEditorCursor.Instance.Position = new Vector2(ThemeManager.Instance.MapWidth >> 1, 300);
                    MapEditorFunc.AddEntity(EntityType.GOALPOST);
                }

                Props star = EntitiesManager.GetFirstCollectableStar();
                if (star == null)
                {
                    MapEditorCursor.Instance.Position = new Vector2(ThemeManager.Instance.MapWidth >> 1, 400);
                    MapEditorFunc.AddEntity(EntityType.COLLECTABLESTAR);
                }

                // The camera is reset after any automatic placements have moved the cursor. The
                // cursor and trick system are initialised only after that.
                Camera.Instance.Reset();

                MapEditorCursor.Instance.Init(this);
                TrickSystem.Instance.Init(this);
            }
            else
            {
                MessageBoxScreen MessageBox = new MessageBoxScreen("Loading map failed!");
                ScreenManager.AddScreen(MessageBox);

                this.ExitScreen();
            }

            base.LoadGraphicsContent();
        }

        /// <summary>
        /// Unload graphics content for the game screen.
        /// </summary>
        public override void UnloadGraphicsContent()
        {
            // The singletons and static managers outlive this screen, so unloading must empty them
            // explicitly. Otherwise the next screen would inherit this map's entities, bodies and
            // particles.
            Sound.Instance.StopAll(AudioStopOptions.Immediate);

            Camera.Instance.Reset();
            ParticleManager.destroy();
            ParticleManager.Reset();

            EntitiesManager.ClearAllEntities();

            MapEditorFunc.ResetIcons();
            MapEditorFunc.IconList.Clear();
            MapEditorFunc.CreatedList.Clear();
            // The selected editor entity type goes back to BUMPER, so the next editor session
            // starts with that choice.
            MapEditorFunc.EntityType = EntityType.BUMPER;

            // The arbiter list is cleared together with the simulator and the spatial grid, so no
            // contact pairs from this map remain.
            PhysicsHelper.PhysicsSimulator.ArbiterList.Clear();
            PhysicsHelper.PhysicsSimulator.Clear();
            SpatialGrid.Instance.ClearGrid();

            GamePlayManager.Instance.ClearGameMode();
            HUD.Instance.Reset();

            base.UnloadGraphicsContent();
        }
        #endregion

        #region Handle input
        /// <summary>
        /// Overridden input handler, detects either map test or map editing
        /// and calls handle methods according to it.
        /// </summary>
        /// <param name="input">current input state</param>
        public override void HandleInput(InputState input)
        {
            // mReleased gives edge detection. The back action fires only on the first frame of a
            // press that follows a frame without MenuBack. Because mReleased starts false, a
            // button already held when the screen opens does nothing until it is released.
            if (input.MenuBack)
            {
                if (mReleased)
                {
                    if (!mMapTestMode)
                    {
                        // In edit mode, back asks for confirmation. Only the Accepted event starts
                        // a test, so declining leaves the editor unchanged.
                        MessageBoxScreen confirmPlayScreen = new MessageBoxScreen("Start testing from cursor position?");
                        confirmPlayScreen.Accepted += MessageBoxAccepted;
                        ScreenManager.AddScreen(confirmPlayScreen);
                    }
                    else
                    {
                        EndMapTest();
                    }
                }
                mReleased = false;
            }
            else 
            {
                mReleased = true;
            }

            // The dispatch reads the flag after the back handling. If EndMapTest just ran, this
            // same frame's input goes to the editor handler.
            if(mMapTestMode)
                MapTestHandleInput(input);
            else
                MapEditorHandleInput(input);
        }

        /// <summary>
        /// Message box 'yes' event handler
        /// </summary>
        void MessageBoxAccepted(Object sender, EventArgs e)
        {
            // The flag is set before StartMapTest because StartMapTest reads it to decide where
            // the character spawns.
            mSpawnFromCursor = true;
            StartMapTest();
        }
        #endregion

        #region Handle level skip
        /// <summary>
        /// Reset restarts a test run in place. It requires a cannon and a character at index 0 of
        /// CharacterList, and it returns to GAME_PAN so play waits for the camera ease to finish.
        /// </summary>
        public override void Reset()
        {
            Props iCannon = EntitiesManager.GetFirstCannon();
            if(iCannon == null)
                throw new Exception("no cannon!");

            Cannon cannon = (Cannon)iCannon;

            ParticleManager.Reset();
            EntitiesManager.CharacterList[0].Reset();
            EntitiesManager.CharacterList[0].ResetScore();

            Camera.Instance.Reset();
            Camera.Instance.Scale = Camera.Instance.ScaleGameLowerLimit;

            // The camera starts 150 units above the goal and eases over 3000 ms toward the
            // character. MapTestUpdate stays in GAME_PAN until this ease ends.
            Camera.Instance.PositionWrap = HUD.Instance.GoalPosition - new Vector2(0, 150);
            Camera.Instance.SetTargetPosition(EntitiesManager.CharacterList[0].Position);

            Camera.Instance.SetQuadraticEase(3000, Camera.CameraEaseMode.EASE_MODE_POSITION);

            mCurrState = GameStates.GAME_PAN;

            Sound.Instance.StopAll(AudioStopOptions.Immediate);

            // The "casino" theme gets the arena2 cue and every other theme gets arena1. The same
            // choice is repeated in Update, StartMapTest and EndMapTest.
            if (ThemeManager.Instance.Theme == "casino")
                Sound.Instance.PlayCue("game", "arena2");
            else
                Sound.Instance.PlayCue("game", "arena1");
        }
        #endregion

        #region Update and Draw
        /// <summary>
        /// UPdate method
        /// </summary>
        /// <param name="gameTime">game time</param>
        /// <param name="otherScreenHasFocus">focus flag</param>
        /// <param name="coveredByOtherScreen">cover flag</param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The constructor stopped all sound, so music starts here, and only on the first
            // Update.
            if (mFirstRun)
            {
                if (ThemeManager.Instance.Theme == "casino")
                    Sound.Instance.PlayCue("game", "arena2");
                else
                    Sound.Instance.PlayCue("game", "arena1");

                mFirstRun = false;
            }

            if (mMapTestMode)
                MapTestUpdate(gameTime);
            else
                MapEditorUpdate(gameTime);

            if (mFadingUp)
            {
                // The change is scaled by frame time, which keeps the pulse speed independent of
                // frame rate. A 16 ms frame moves the fade by about 3.26.
                mBackButtonFade += 255 * mBackButtonFadeSpeed * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (mBackButtonFade > 255)
                {
                    mBackButtonFade = 255;
                    mFadingUp = false;
                }
            }
            else
            {
                mBackButtonFade -= 255 * mBackButtonFadeSpeed * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (mBackButtonFade < 100)
                {
                    mBackButtonFade = 100;
                    mFadingUp = true;
                }
            }

            // Passing false for coveredByOtherScreen makes the base update treat this screen as
            // uncovered, even while the confirmation or pause screen is on top of it.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        /// <summary>
        /// Draw method 
        /// </summary>
        /// <param name="gameTime">game time</param>
        public override void Draw(GameTime gameTime)
        {
            if (mMapTestMode)
                MapTestDraw(gameTime);
            else
                MapEditorDraw(gameTime);

            base.Draw(gameTime);
        }
        #endregion

        #region Testing modes
        /// <summary>
        /// Start map testing
        /// </summary>
        public void StartMapTest()
        {
            // The mode flag is set first, so Update and Draw switch to the test handlers from the
            // next frame.
            mMapTestMode = true;

            //prep hud
            Props goal = EntitiesManager.GetFirstGoalPost();
            if (goal == null)
                throw new Exception("no goal post!");
            // GoalPosition is the point the camera pans from when the test does not start at the
            // cursor.
            HUD.Instance.GoalPosition = ((GoalPost)goal).Position;

            Props iCannon = EntitiesManager.GetFirstCannon();
            if (iCannon == null)
                throw new Exception("no cannon!");

            Cannon cannon = (Cannon)iCannon;
            cannon.Reset();

            //Camera
            mCameraScale = Camera.Instance.Scale;
            // The editor camera's scale and position are saved here so EndMapTest can ease back to
            // them.
            mCameraPosition = Camera.Instance.Position;

            Camera.Instance.Reset();
            // The HUD receives the squared length of the viewport midpoint vector. A midpoint of
            // (640,360) gives 540100.
            HUD.Instance.HalfScreenLengthSquared = Camera.Instance.ViewportMidPoint.LengthSquared();
            Camera.Instance.Scale = Camera.Instance.ScaleGameLowerLimit;

            //Character
            Camera.Instance.SetTargetPosition(cannon.Position);
            // The character is created at the cannon. Spawning from the cursor soft-spawns it at
            // the cursor, disables the cannon and starts no ease. Otherwise the camera sits at the
            // goal and eases over 3000 ms toward the cannon target set above, and that ease drives
            // GAME_PAN.
            Character character = new Character(this, cannon.Position);
            if (mSpawnFromCursor)
            {
                Camera.Instance.PositionWrap = MapEditorCursor.Instance.Position;
                character.SoftSpawn(MapEditorCursor.Instance.Position);
                cannon.Disable();
            }
            else
            {
                Camera.Instance.PositionWrap = HUD.Instance.GoalPosition;
                Camera.Instance.SetQuadraticEase(3000, Camera.CameraEaseMode.EASE_MODE_POSITION);
            }

            // Other code reaches this character as CharacterList[0], including Reset,
            // MapTestUpdate and MapTestDraw.
            EntitiesManager.CharacterList.Add(character);

            //Game mode
            ((ShowTimeMode)GamePlayManager.Instance.GameMode).Level = mLevel;
            ((ShowTimeMode)GamePlayManager.Instance.GameMode).Cannon = cannon;
            ((ShowTimeMode)GamePlayManager.Instance.GameMode).CustomLevel = true;
            ((ShowTimeMode)GamePlayManager.Instance.GameMode).CollectableCount = EntitiesManager.GetCollectableCount();
            ((ShowTimeMode)GamePlayManager.Instance.GameMode).UnlockAbilities();
            ((ShowTimeMode)GamePlayManager.Instance.GameMode).GameScreen = this;

            HUD.Instance.Reset();

            Sound.Instance.StopAll(AudioStopOptions.Immediate);

            if (ThemeManager.Instance.Theme == "casino")
                Sound.Instance.PlayCue("game", "arena2");
            else
                Sound.Instance.PlayCue("game", "arena1");

            // The cursor position is saved, then the cursor is parked at (-1000,-1000), outside
            // the positive map area, for the duration of the test. EndMapTest puts it back.
            mCursorPrevPos = MapEditorCursor.Instance.Position;
            MapEditorCursor.Instance.Position = new Vector2(-1000, -1000);

            MapEditorFunc.UpdateIcons();
            MapEditorFunc.UnHighlight();
        }

        /// <summary>
        /// Stop map testing
        /// </summary>
        public void EndMapTest()
        {
            // Clearing the flag first hands the next frame back to the editor handlers.
            mMapTestMode = false;

            ((ShowTimeMode)GamePlayManager.Instance.GameMode).ResetGame();

            // The camera starts from the last position recorded during GAME_PLAY. It then eases
            // over 1500 ms back to the editor view saved in StartMapTest.
            Camera.Instance.PositionWrap = mCameraLasPos;
            Camera.Instance.SetTargetPosition(mCameraPosition);
            Camera.Instance.SetTargetScale(mCameraScale);
            Camera.Instance.SetQuadraticEase(1500, Camera.CameraEaseMode.EASE_MODE_POSITION);
            

            // Removing the character is safe only because the test handlers, which index
            // CharacterList[0], no longer run once the flag is false.
            EntitiesManager.CharacterList.Clear();

            ClearScreen.Instance.Reset();

            Sound.Instance.StopAll(AudioStopOptions.Immediate);

            if (ThemeManager.Instance.Theme == "casino")
                Sound.Instance.PlayCue("game", "arena2");
            else
                Sound.Instance.PlayCue("game", "arena1");

            // Input is delayed so the press that ended the test is not also acted on by the
            // editor.
            MapEditorInput.DelayInput();
            MapEditorCursor.Instance.Position = mCursorPrevPos;
        }
        #endregion

        #region Map Editor Handlers
        /// <summary>
        /// Input handler for editing mode.
        /// </summary>
        /// <param name="input">current input state</param>
        private void MapEditorHandleInput(InputState input)
        {
            MapEditorInput.HandleInput(input);
        }

        /// <summary>
        /// This is called when the game should update itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values</param>
        private void MapEditorUpdate(GameTime gameTime)
        {
            //Update themes
            ThemeManager.Instance.Update(gameTime.ElapsedGameTime.Milliseconds,
                                        MapEditorCursor.Instance.Position);

            if (IsActive)
            {
                //Update physics
                PhysicsHelper.PhysicsSimulator.Update(gameTime.ElapsedGameTime.Milliseconds * 0.001f);
            }

            // While an ease runs, such as the one EndMapTest starts, the camera follows the ease.
            // Once it finishes, the camera tracks the cursor every frame.
            if (Camera.Instance.IsEasing)
                Camera.Instance.UpdateEase((float)gameTime.ElapsedGameTime.TotalMilliseconds);
            else
                Camera.Instance.PositionWrap = MapEditorCursor.Instance.Position;

            MapHUD.Instance.Update(gameTime.ElapsedGameTime.Milliseconds);
        }

        /// <summary>
        /// Draws the map editor mode to the screen. 
        /// </summary>
        /// <param name="gameTime"></param>
        private void MapEditorDraw(GameTime gameTime)
        {
            ThemeManager.Instance.DrawBackground(ScreenManager.SpriteBatch);

            // The editor draws in several batches, each using the camera matrix. Entities use
            // back-to-front sorting, while icons and the cursor use deferred mode so they draw in
            // call order above the entities.
            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront,
                                  SaveStateMode.None,
                                  Camera.Instance.CameraMatrix);
            EntitiesManager.DrawBack();
            EntitiesManager.DrawFront();
            ScreenManager.SpriteBatch.End();

            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred,
                                  SaveStateMode.None,
                                  Camera.Instance.CameraMatrix);
            MapEditorFunc.DrawIcons(gameTime);
            MapEditorCursor.Instance.Draw(gameTime); 
            ScreenManager.SpriteBatch.End();

            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront,
                                  SaveStateMode.None,
                                  Camera.Instance.CameraMatrix);
            EntitiesManager.DrawMisc();
            ScreenManager.SpriteBatch.End();

            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred,
                                  SaveStateMode.None,
                                  Camera.Instance.CameraMatrix);
            ThemeManager.Instance.DrawForeground(ScreenManager.SpriteBatch);
            if (mDebugView)
            {
                PhysicsHelper.PhysicsSimulatorView.Draw(ScreenManager.SpriteBatch);
                SpatialGrid.Instance.DrawDebug(ScreenManager.SpriteBatch);
            }
            ScreenManager.SpriteBatch.End();

            // This last batch has no camera matrix, so the HUD is drawn in screen space rather
            // than map space.
            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred,
                                  SaveStateMode.None);
            if (mMapTestMode)
                HUD.Instance.RenderBasic(ScreenManager.SpriteBatch);
            else
            {
                MapHUD.Instance.RenderBasic(ScreenManager.SpriteBatch);
            }
            ScreenManager.SpriteBatch.End();
        }
        #endregion

        #region Map Test Mode Handlers
        /// <summary>
        /// Input handler for testing mode.
        /// </summary>
        /// <param name="input">current input state</param>
        private void MapTestHandleInput(InputState input)
        {
            // In GAME_OVER, only the clear screen receives input. In GAME_PAN, nothing does.
            // Pausing and entity input happen only in GAME_PLAY.
            if (mCurrState == GameStates.GAME_OVER)
                ClearScreen.Instance.HandleInput(input);

            if (mCurrState != GameStates.GAME_PLAY)
                return;

            if (input.MenuStart)
                ScreenManager.AddScreen(new PauseMenuScreen(this, mLevel, false));

            EntitiesManager.HandleInput(input);
        }

        /// <summary>
        /// This is called when the game should update itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values</param>
        private void MapTestUpdate(GameTime gameTime)
        {
            if (IsActive)
            {
                // The pan ends only when the camera stops easing, so how long the pan lasts
                // depends on the ease started by StartMapTest or Reset.
                if (mCurrState == GameStates.GAME_PAN)
                {
                    if (Camera.Instance.IsEasing)
                        Camera.Instance.UpdateEase((float)gameTime.ElapsedGameTime.TotalMilliseconds);
                    else
                        mCurrState = GameStates.GAME_PLAY;
                }
                else if (mCurrState == GameStates.GAME_PLAY)
                {
                    if (Camera.Instance.IsEasing)
                        Camera.Instance.UpdateEase((float)gameTime.ElapsedGameTime.TotalMilliseconds);

                    // Gameplay and tricks advance only in GAME_PLAY. When the game condition
                    // leaves PLAYING, the state switches to GAME_OVER on the same frame.
                    PhysicsHelper.PhysicsSimulator.Update(gameTime.ElapsedGameTime.Milliseconds * 0.001f);
                    GamePlayManager.Instance.Update(gameTime.ElapsedGameTime.Milliseconds);

                    //Update tricks
                    TrickSystem.Instance.Update(gameTime.ElapsedGameTime.Milliseconds);

                    if (GamePlayManager.Instance.GameCondition != GameCondition.PLAYING)
                    {
                        mCurrState = GameStates.GAME_OVER;
                    }

                    // The camera position is recorded on every play frame. EndMapTest starts its
                    // return ease from it.
                    mCameraLasPos = Camera.Instance.Position;
                }
                else if (mCurrState == GameStates.GAME_OVER)
                {
                    // Physics keeps running during GAME_OVER, so bodies keep moving while the
                    // clear screen plays.
                    PhysicsHelper.PhysicsSimulator.Update(gameTime.ElapsedGameTime.Milliseconds * 0.001f);

                    ClearScreen.Instance.Update(gameTime.ElapsedGameTime.Milliseconds);

                    if (ClearScreen.Instance.IsDone)
                    {
                        // The early return is needed because EndMapTest clears CharacterList, and
                        // the updates below read CharacterList[0].
                        EndMapTest();
                        return;
                    }
                }
                else
                    throw new Exception("illegal game state");

                // In test mode, the theme follows the character rather than the cursor.
                ThemeManager.Instance.Update(gameTime.ElapsedGameTime.Milliseconds,
                                         EntitiesManager.CharacterList[0].Position);


                EntitiesManager.Update(gameTime);
                ParticleManager.Update(gameTime);
                HUD.Instance.Update(gameTime.ElapsedGameTime.Milliseconds);
            }
        }

        /// <summary>
        /// Draws the map test mode to the screen. 
        /// </summary>
        /// <param name="gameTime"></param>
        private void MapTestDraw(GameTime gameTime)
        {
            ThemeManager.Instance.DrawBackground(ScreenManager.SpriteBatch);

            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront,
                       SaveStateMode.None,
                       Camera.Instance.CameraMatrix);
            EntitiesManager.DrawBack();
            ScreenManager.SpriteBatch.End();

           
            // The back particles are drawn after the back entities and before the character. The
            // front particles are drawn after the foreground layer, so front fire rings appear
            // above everything except the HUD.
            ParticleManager.DrawBack(ScreenManager.Instance.SpriteBatch);

            EntitiesManager.CharacterList[0].DrawCharacter(gameTime);

            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront,
                                  SaveStateMode.None,
                                  Camera.Instance.CameraMatrix);
            EntitiesManager.DrawFront();
            ScreenManager.SpriteBatch.End();

            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront,
                                  SaveStateMode.None,
                                  Camera.Instance.CameraMatrix);
            EntitiesManager.DrawMisc();
            ScreenManager.SpriteBatch.End();

            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred,
                                  SaveStateMode.None,
                                  Camera.Instance.CameraMatrix);
            ThemeManager.Instance.DrawForeground(ScreenManager.SpriteBatch);
            ScreenManager.SpriteBatch.End();

            ParticleManager.DrawFront(ScreenManager.Instance.SpriteBatch);

            if (mDebugView)
            {
                ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred,
                                  SaveStateMode.None,
                                  Camera.Instance.CameraMatrix);
                PhysicsHelper.PhysicsSimulatorView.Draw(ScreenManager.SpriteBatch);
                SpatialGrid.Instance.DrawDebug(ScreenManager.SpriteBatch);
                ScreenManager.SpriteBatch.End();
            }

            // This final batch has no camera matrix, so the HUD, trick display, back button,
            // message and clear screen are all drawn in screen space.
            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            HUD.Instance.RenderBasic(ScreenManager.SpriteBatch);
            if (mCurrState != GameStates.GAME_OVER)
            {
                TrickSystem.Instance.Draw();
            }

            // Update clamps the fade to 100–255, which keeps Convert.ToByte within range once an
            // update has run.
            ScreenManager.Instance.SpriteBatch.Draw(mBackButton, mBackButtonPosition, null,
                Utility.WhiteAlpha(Convert.ToByte(mBackButtonFade)),
                0.0f, mBackButtonOrigin, 1.5f, SpriteEffects.None, 0);
            // Using half the measured size as the origin centres the text on mMessagePos.
            ScreenManager.SpriteBatch.DrawString(mFont, mMessage, mMessagePos, mMessageColor,
                0, mFont.MeasureString(mMessage) * 0.5f, 1f, SpriteEffects.None, 0);

            // The clear screen is rendered last in the batch, so it sits above the HUD and the
            // back-button prompt.
            ClearScreen.Instance.RenderBasic(ScreenManager.SpriteBatch);

            ScreenManager.SpriteBatch.End();
        }
        #endregion
    }
}
