/*
 * Runs one single-player level, either a story map or a custom map. The constructor records which
 * map to play and updates its first-run flags. LoadGraphicsContent imports the map, requires a
 * goal post and a cannon, adds a star if the map has none, spawns the character at the cannon and
 * configures the ShowTime game mode and the camera. Update then drives a state machine: a camera
 * pan, an optional tutorial, live play, and a game-over phase that waits for the clear screen
 * before going back to the main menu. Entities, camera, HUD, particles and physics are shared
 * singletons, which LoadGraphicsContent fills and UnloadGraphicsContent empties again.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using BRABEDOR.Framework;
using BRABEDOR.Particles;
using BRABEDOR.Tricksystem;
using BRABEDOR.Interface;
using BRABEDOR.Gameplay;
using static BRABEDOR.Framework.PhysicsHelper;
using BRABEDOR.Mapeditor;

namespace BRABEDOR.Screens
{
    public class SingleGamePlayScreen : GameScreen
    {
        /// <summary>
        /// States move in the order GAME_PAN, GAME_TUTORIAL, GAME_PLAY, GAME_OVER. Custom maps skip
        /// GAME_TUTORIAL, and Reset returns the screen to GAME_PAN.
        /// </summary>
        private enum SingleGameStates
        {
            GAME_PAN,
            GAME_TUTORIAL,
            GAME_PLAY,
            GAME_OVER
        };

        /// <summary>
        /// Music starts on the first Update rather than during loading, because LoadGraphicsContent
        /// stops all sounds just before that frame.
        /// </summary>
        bool mFirstFrame = true;
        private ContentManager mContentManager;
        /// <summary>
        /// When true, Draw adds the physics and spatial-grid debug overlay in world space.
        /// </summary>
        private bool mDebugView;

        /// <summary>
        /// Index into StoryInfo or CustomInfo, chosen by mLoadCustomMap; TutorialManager also uses
        /// it for story maps.
        /// </summary>
        private int mLevel;
        /// <summary>
        /// Map path handed to MapEditorImport.Open. For custom maps the constructor may replace it
        /// with the dashboard's path.
        /// </summary>
        private string mFile;
        private bool mLoadCustomMap;

        private SingleGameStates mCurrState;
        /// <summary>
        /// Holds the first-run value read before the tracker's flag is cleared, so the tutorial
        /// appears only on the level's first visit.
        /// </summary>
        private bool mFirstRun;
        /// <summary>
        /// Cue handle returned by PlayCue, kept so the music can be stopped on a win or a loss.
        /// </summary>
        private uint mBgMusic;
        /// <summary>
        /// True while a BuyScreen pushed by this screen is expected on top; it holds back the
        /// return to the main menu.
        /// </summary>
        private bool mBuyScreenShowing;

        /// <summary>
        /// Only sets up state; the map and all entities are loaded later, in LoadGraphicsContent.
        /// </summary>
        public SingleGamePlayScreen(int level, string file, bool customMap)
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            mLevel = level;
            mLoadCustomMap = customMap;
            mFile = file;

            if (!mLoadCustomMap)
            {
                // The flag is read before it is cleared, so a later visit to the same level sees
                // false.
                mFirstRun = ProgressTracker.Instance.StoryInfo[mLevel].FirstRun;
                ProgressTracker.Instance.StoryInfo[mLevel].FirstRun = false;

                // Levels 18 and 19 share first-run status: playing either one marks both as seen.
                // Both also bring the same Jumper Brick notification in Update.
                if (mLevel == 18 || mLevel == 19)
                {
                    ProgressTracker.Instance.StoryInfo[18].FirstRun = false;
                    ProgressTracker.Instance.StoryInfo[19].FirstRun = false;
                }
            }
            else
            {
                // If the container opens, the path passed in is replaced by the dashboard's custom
                // map path for mLevel. Otherwise the given file is kept.
                if (DashBoard.Instance.OpenContainer())
                {
                    mFile = DashBoard.Instance.CustomMapPath(mLevel);
                    DashBoard.Instance.CloseContainer();
                }

                mFirstRun = false; //everything always false for custom maps
            }

            // Registers this screen with EntitiesManager before any entity is created by the map
            // import.
            EntitiesManager.GameScreen = this;
        }

        /// <summary>
        /// Order matters here: the map must be imported before the goal, cannon and star lookups,
        /// and the game mode must exist before it is configured below.
        /// </summary>
        public override void LoadGraphicsContent()
        {
            ParticleManager.init(this);
            HUD.Instance.Init(ScreenManager.Content);
            ClearScreen.Instance.Init(ScreenManager.Content, ScreenManager.GraphicsDevice);
            MapEditorImport.CustomMapFlag = mLoadCustomMap;
            MapEditorImport.Open(mFile, this);
            PhysicsSimulatorView.setContent(ScreenManager.Content);

            PhysicsSimulatorView.LoadContent(ScreenManager.GraphicsDevice, mContentManager);
            // If no mode was chosen earlier, a default ShowTimeMode is created. The casts below
            // assume the mode is a ShowTimeMode.
            if (GamePlayManager.Instance.GameMode == null)
            {
                GamePlayManager.Instance.SetGameMode(GameModeType.SHOWTIME, new ShowTimeMode(0, false));
            }
            // A map without a goal post or a cannon cannot be played; each case throws.
            Props goal = EntitiesManager.GetFirstGoalPost();
            if (goal == null)
                throw new Exception("no goal post!");
            HUD.Instance.GoalPosition = ((GoalPost)goal).Position;
            Props cannon;
            cannon = EntitiesManager.GetFirstCannon();
            if (cannon == null)
            {
                throw new Exception("no cannon!");
            }
            Cannon CurrentCannon = ((Cannon)cannon);

            // Maps without a star get one, placed at the goal post position offset by (0, 100).
            CollectableStar star = EntitiesManager.GetFirstCollectableStar();
            if (star == null)
            {
                EntitiesManager.AddProp(new CollectableStar(EntitiesManager.GetFirstGoalPost().Position + new Vector2(0, 100)));
            }

            // The character starts at the cannon and becomes CharacterList[0], which Update, Draw
            // and Reset index directly.
            Character ch = new Character(this, CurrentCannon.Position);
            EntitiesManager.CharacterList.Add(ch);

            Camera.Instance.Reset();
            // Stores the squared length of the viewport midpoint vector. For example, a midpoint
            // of (640, 360) gives 409600 + 129600 = 539600.
            HUD.Instance.HalfScreenLengthSquared = Camera.Instance.ViewportMidPoint.LengthSquared();
            // The camera starts at its lowest game zoom, is placed at the goal post and eases
            // toward the character over 3000 ms; GAME_PAN waits for that ease to end.
            Camera.Instance.Scale = Camera.Instance.ScaleGameLowerLimit;
            Camera.Instance.PositionWrap = HUD.Instance.GoalPosition;
            Camera.Instance.SetTargetPosition(ch.Position);
            Camera.Instance.SetQuadraticEase(3000.0f, Camera.CameraEaseMode.EASE_MODE_POSITION);
            mCurrState = SingleGameStates.GAME_PAN;

            // Silences sounds left over from the previous screen. Level music starts on the first
            // Update.
            Sound.Instance.StopAll(Microsoft.Xna.Framework.Audio.AudioStopOptions.Immediate);

            ((ShowTimeMode)GamePlayManager.Instance.GameMode).Level = mLevel;
            ((ShowTimeMode)GamePlayManager.Instance.GameMode).Cannon = (Cannon)cannon;
            ((ShowTimeMode)GamePlayManager.Instance.GameMode).CustomLevel = mLoadCustomMap;
            // The collectable count comes from the custom or the story tracker, matching the kind
            // of map loaded.
            if (mLoadCustomMap)
            {
                ((ShowTimeMode)GamePlayManager.Instance.GameMode).CollectableCount = ProgressTracker.Instance.CustomInfo[mLevel].CollectableCount;
            }
            else
            {
                ((ShowTimeMode)GamePlayManager.Instance.GameMode).CollectableCount = ProgressTracker.Instance.StoryInfo[mLevel].CollectableCount;
            }
            ((ShowTimeMode)GamePlayManager.Instance.GameMode).UnlockAbilities();
            ((ShowTimeMode)GamePlayManager.Instance.GameMode).GameScreen = this;
            // The trick system is set up last, once the game mode and the character exist.
            TrickSystem.Instance.Init(this);
            base.LoadGraphicsContent();
        }

        /// <summary>
        /// Clears every shared singleton the level filled, so the next level or screen starts with
        /// no leftover bodies, entities, particles or mode.
        /// </summary>
        public override void UnloadGraphicsContent()
        {
            ParticleManager.destroy();
            PhysicsSimulator.Clear();
            EntitiesManager.ClearAllEntities();
            SpatialGrid.Instance.ClearGrid();
            ParticleManager.Reset();
            GamePlayManager.Instance.ClearGameMode();
            HUD.Instance.Reset();
            base.UnloadGraphicsContent();
        }

        /// <summary>
        /// The clear screen gets input only in GAME_OVER. Pause and entity input are handled only
        /// in GAME_PLAY.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (mCurrState == SingleGameStates.GAME_OVER)
            {
                ClearScreen.Instance.HandleInput(input);
            }
            if (mCurrState != SingleGameStates.GAME_PLAY)
            {
                return;
            }
            // Opens the pause menu on Start or when NumControllerConnectedEvent is 0. The third
            // argument is true only for story levels that have a tutorial.
            if (input.MenuStart || input.NumControllerConnectedEvent == 0)
            {
                if (!mLoadCustomMap && TutorialManager.Instance.HasTutorial(mLevel))
                {
                    ScreenManager.AddScreen(new PauseMenuScreen(this, mLevel, true));
                }
                else
                {
                    ScreenManager.AddScreen(new PauseMenuScreen(this, mLevel, false));
                }
            }
            // Entities still get this frame's input even after a pause menu has been pushed.
            EntitiesManager.HandleInput(input);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                           bool coveredByOtherScreen)
        {
            // Picks the track once: the "casino" theme plays arena2, and any other theme plays
            // arena1. The theme is read from whichever tracker matches the map type.
            if (mFirstFrame)
            {
                if (!mLoadCustomMap)
                {
                    if (ProgressTracker.Instance.StoryInfo[mLevel].Theme == "casino")
                    {
                        mBgMusic = Sound.Instance.PlayCue("game", "arena2");
                    }
                    else
                    {
                        mBgMusic = Sound.Instance.PlayCue("game", "arena1");
                    }
                }
                else
                {
                    if (ProgressTracker.Instance.CustomInfo[mLevel].Theme == "casino")
                    {
                        mBgMusic = Sound.Instance.PlayCue("game", "arena2");
                    }
                    else
                    {
                        mBgMusic = Sound.Instance.PlayCue("game", "arena1");
                    }
                }
                mFirstFrame = false;
            }



            // While another screen has focus, the state machine and entities freeze and the
            // accelerator brick's sound is stopped.
            if (IsActive)
            {
                switch (mCurrState)
                {
                    case SingleGameStates.GAME_PAN:
                        {
                            // The pan waits for the screen transition to finish and then for the
                            // camera ease. When the ease ends, custom maps go straight to play.
                            if (IsFinishedTransitioning)
                            {
                                if (Camera.Instance.IsEasing)
                                {
                                    Camera.Instance.UpdateEase((float)gameTime.ElapsedGameTime.TotalMilliseconds);
                                }
                                else
                                {
                                    mCurrState = mLoadCustomMap ? SingleGameStates.GAME_PLAY : SingleGameStates.GAME_TUTORIAL;
                                }
                            }
                        }
                        break;
                    case SingleGameStates.GAME_TUTORIAL:
                        {
                            // On the first story run of a level with a tutorial, this shows a
                            // notification for any newly unlocked editor prop and pushes the
                            // tutorial screen. In every case the state moves to GAME_PLAY within
                            // this single frame.
                            if (!mLoadCustomMap && TutorialManager.Instance.HasTutorial(mLevel) && mFirstRun)
                            {
                                if (mFirstRun)
                                {
                                    switch (mLevel)
                                    {
                                        case 3:
                                            NotificationSystem.Instance.AddNotification("New Map Editor Prop:", "Electric Hazard");
                                            break;
                                        case 9:
                                            NotificationSystem.Instance.AddNotification("New Map Editor Prop:", "Missile Launcher");
                                            break;
                                        case 10:
                                            NotificationSystem.Instance.AddNotification("New Map Editor Prop:", "Accelerator");
                                            break;
                                        case 12:
                                            NotificationSystem.Instance.AddNotification("New Map Editor Prop:", "Fire Hazard");
                                            break;
                                        case 18:
                                        case 19:
                                            NotificationSystem.Instance.AddNotification("New Map Editor Prop:", "Jumper Brick");
                                            break;
                                    }
                                }
                                ScreenManager.Instance.AddScreen(new TutorialScreen(mLevel, false));
                                mFirstRun = false;
                            }
                            mCurrState = SingleGameStates.GAME_PLAY;
                        }
                        break;
                    case SingleGameStates.GAME_PLAY:
                        {
                            if (Camera.Instance.IsEasing)
                            {
                                Camera.Instance.UpdateEase((float)gameTime.ElapsedGameTime.TotalMilliseconds);
                            }

                            // Physics takes seconds built from the Milliseconds part of the
                            // elapsed time (16 ms becomes 0.016f). Game mode and tricks get the
                            // raw milliseconds.
                            PhysicsSimulator.Update(gameTime.ElapsedGameTime.Milliseconds * 0.001f);
                            GamePlayManager.Instance.Update(gameTime.ElapsedGameTime.Milliseconds);
                            TrickSystem.Instance.Update(gameTime.ElapsedGameTime.Milliseconds);

                            // A win and a loss are handled the same way here. The GameCondition
                            // value stays readable later in GAME_OVER.
                            if (GamePlayManager.Instance.GameCondition == GameCondition.LOSE)
                            {
                                Sound.Instance.StopCue(mBgMusic, Microsoft.Xna.Framework.Audio.AudioStopOptions.Immediate);
                                mCurrState = SingleGameStates.GAME_OVER;
                            }
                            else
                                if (GamePlayManager.Instance.GameCondition == GameCondition.WIN)
                                {
                                    Sound.Instance.StopCue(mBgMusic, Microsoft.Xna.Framework.Audio.AudioStopOptions.Immediate);
                                    mCurrState = SingleGameStates.GAME_OVER;
                                }

                        }
                        break;
                    case SingleGameStates.GAME_OVER:
                        {
                            // Physics keeps stepping after the game ends, so bodies go on moving
                            // while the clear screen plays.
                            PhysicsSimulator.Update(gameTime.ElapsedGameTime.Milliseconds * 0.001f);
                            ClearScreen.Instance.Update(gameTime.ElapsedGameTime.Milliseconds);
                            if (ClearScreen.Instance.IsDone)
                            {
                                // In demo mode, after a win, a BuyScreen is pushed once. While it
                                // stays the topmost screen this branch keeps waiting. Once it is
                                // no longer on top, the flag clears and the main menu opens on the
                                // same frame.
                                if (ScreenManager.Instance.Demo && GamePlayManager.Instance.GameCondition == GameCondition.WIN)
                                {
                                    if (!mBuyScreenShowing)
                                    {
                                        ScreenManager.AddScreen(new BuyScreen());
                                        mBuyScreenShowing = true;
                                    }
                                    else
                                    {
                                        GameScreen[] screens = ScreenManager.GetScreens();
                                        if (!(screens[screens.Length - 1] is BuyScreen))
                                        {
                                            mBuyScreenShowing = false;
                                        }
                                    }
                                }
                                else
                                {
                                    mBuyScreenShowing = false;
                                }
                                if (!mBuyScreenShowing)
                                {
                                    // Leaves the level and opens the main menu. Because IsExiting
                                    // then becomes true, the game mode is cleared below.
                                    ExitScreen();
                                    ScreenManager.AddScreen(new MainMenuScreen());
                                }
                            }
                        }
                        break;
                    default:
                        // Reached only if mCurrState holds a value outside the four states.
                        throw new Exception("illegal game state");
                }

                // Runs in every state while the screen is active. It needs CharacterList[0] to
                // exist, as set up in LoadGraphicsContent.
                ThemeManager.Instance.Update(gameTime.ElapsedGameTime.Milliseconds, EntitiesManager.CharacterList[0].Position);
                EntitiesManager.Update(gameTime);
                ParticleManager.Update(gameTime);
                HUD.Instance.Update(gameTime.ElapsedGameTime.Milliseconds);
            }
            else
            {
                BrickAcceleratorHard.StopSound();
            }
            // base.Update always receives false for coveredByOtherScreen, so pause, tutorial and
            // buy screens are not passed on as covering this one.
            if (IsExiting)
            {
                GamePlayManager.Instance.ClearGameMode();
            }
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        public override void Draw(GameTime gameTime)
        {
            // Layers are drawn back to front: background, back entities, back particles, the
            // character, front entities, misc entities, foreground, front particles, an optional
            // debug overlay, and finally the HUD.
            ThemeManager.Instance.DrawBackground(ScreenManager.SpriteBatch);
            // Each camera-space batch is ended before particles or the character are drawn, so
            // those draws land between the entity layers rather than being sorted in with them.
            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront, SaveStateMode.None, Camera.Instance.CameraMatrix);
            EntitiesManager.DrawBack();
            ScreenManager.SpriteBatch.End();


            ParticleManager.DrawBack(ScreenManager.Instance.SpriteBatch);
            EntitiesManager.CharacterList[0].DrawCharacter(gameTime);
            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront, SaveStateMode.None, Camera.Instance.CameraMatrix);
            EntitiesManager.DrawFront();
            ScreenManager.SpriteBatch.End();
            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront, SaveStateMode.None, Camera.Instance.CameraMatrix);
            EntitiesManager.DrawMisc();
            ScreenManager.SpriteBatch.End();
            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, Camera.Instance.CameraMatrix);
            ThemeManager.Instance.DrawForeground(ScreenManager.SpriteBatch);
            ScreenManager.SpriteBatch.End();
            ParticleManager.DrawFront(ScreenManager.Instance.SpriteBatch);

            if (mDebugView)
            {
                ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, Camera.Instance.CameraMatrix);
                PhysicsSimulatorView.Draw(ScreenManager.SpriteBatch);
                SpatialGrid.Instance.DrawDebug(ScreenManager.SpriteBatch);
                ScreenManager.SpriteBatch.End();
            }

            // This batch has no camera matrix, so the HUD, tricks and clear screen are drawn in
            // screen space.
            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            HUD.Instance.RenderBasic(ScreenManager.SpriteBatch);

            // The trick display is hidden once the game is over; the clear screen is drawn in
            // every state.
            if (mCurrState != SingleGameStates.GAME_OVER)
            {
                TrickSystem.Instance.Draw();
            }
            ClearScreen.Instance.RenderBasic(ScreenManager.SpriteBatch);
            ScreenManager.SpriteBatch.End();
            base.Draw(gameTime);
        }

        #region Game Action methods

        /// <summary>
        /// Event handler that exits the whole game rather than only this screen.
        /// </summary>
        private void ExitMessageBoxAccepted(object sender, EventArgs e)
        {
            ScreenManager.Game.Exit();
        }

        #endregion

        /// <summary>
        /// Restarts the level without re-importing the map. It resets the character and its score,
        /// repeats the camera pan from 150 units above the goal post and restarts the music right
        /// away. mFirstRun is left unchanged, so a tutorial already shown does not return.
        /// </summary>
        public override void Reset()
        {
            Props cannon;
            // Throws if no cannon is present, as LoadGraphicsContent does.
            cannon = EntitiesManager.GetFirstCannon();
            if (cannon == null)
            {
                throw new Exception("no cannon!");
            }
            Cannon CurrentCannon = ((Cannon)cannon);

            ParticleManager.Reset();
            EntitiesManager.CharacterList[0].Reset();
            EntitiesManager.CharacterList[0].ResetScore();

            Camera.Instance.Reset();
            Camera.Instance.Scale = Camera.Instance.ScaleGameLowerLimit;
            Camera.Instance.PositionWrap = HUD.Instance.GoalPosition - new Vector2(0, 150);
            Camera.Instance.SetTargetPosition(EntitiesManager.CharacterList[0].Position);
            Camera.Instance.SetQuadraticEase(3000.0f, Camera.CameraEaseMode.EASE_MODE_POSITION);
            mCurrState = SingleGameStates.GAME_PAN;
            Sound.Instance.StopAll(Microsoft.Xna.Framework.Audio.AudioStopOptions.Immediate);
            // The same theme-to-track choice as the first frame of Update. Since mFirstFrame is
            // already false, music has to start here.
            if (!mLoadCustomMap)
            {
                if (ProgressTracker.Instance.StoryInfo[mLevel].Theme == "casino")
                {
                    mBgMusic = Sound.Instance.PlayCue("game", "arena2");
                }
                else
                {
                    mBgMusic = Sound.Instance.PlayCue("game", "arena1");
                }
            }
            else
            {
                if (ProgressTracker.Instance.CustomInfo[mLevel].Theme == "casino")
                {
                    mBgMusic = Sound.Instance.PlayCue("game", "arena2");
                }
                else
                {
                    mBgMusic = Sound.Instance.PlayCue("game", "arena1");
                }
            }
        }
    }
}
