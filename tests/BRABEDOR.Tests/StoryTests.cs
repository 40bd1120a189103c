/*
 * Plays story mode through the game fixture as a player would, pressing pad buttons, stepping
 * frames and checking which screen is on top, the menu state, saved progress and notices. Each
 * test calls Ready first, because the tracker, the main menu's statics and the screen stack carry
 * over between tests in the "Game" collection. Private state is read, and some set, by reflection:
 * the play state, menu fields, message text and notice strings. Waits go through StepUntil with a
 * frame limit and a description of what was expected, which is what a failure reports. Other test
 * classes reuse Ready, ShowLevel, PlayState and PanAndFire.
 */
using System;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

using BRABEDOR.Framework;
using BRABEDOR.Gameplay;
using BRABEDOR.Interface;
using BRABEDOR.Screens;

namespace BRABEDOR.Tests
{
    /// <summary>
    /// The story jobs as a player takes them: caravan, world map, a level, results, saved
    /// progress, pause, tutorials, and the caravan's badge, gallery and rank-up screens.
    /// </summary>
    [Collection("Game")]
    public class StoryTests
    {
        GameFixture mGame;

        public StoryTests(GameFixture game)
        {
            mGame = game;
        }

        #region Helpers

        /// <summary>
        /// Signs in (once a run) and starts from a new player's progress.
        /// </summary>
        internal static void Ready(GameFixture game)
        {
            // The full sign-in is skipped only when the player is still signed in, the tracker has
            // story levels loaded and the container opens. Opening it is part of the check, so it
            // is closed again at once.
            bool ready = game.Run(delegate
            {
                if (!DashBoard.Instance.SignedIn() || ProgressTracker.Instance.StoryInfo == null || !DashBoard.Instance.OpenContainer())
                {
                    return false;
                }
                DashBoard.Instance.CloseContainer();
                return true;
            });
            if (!ready)
            {
                // If any of the three checks fails, the whole sign-in runs again.
                game.SignIn();
            }
            game.Run(delegate
            {
                // Progress is reset whether or not sign-in ran, so every test starts as a new
                // player with only level 1 unlocked.
                ProgressTracker.Instance.GenerateDefaultFile();
                // No stars are left waiting for the rank-up board from a previous test.
                CaravanRankupScreen.pmStarToAdd = 0;
                // The menu keeps its selections and pending stamps in statics, as after a start.
                SetMenuField("mSelectedEntry", 0);
                SetMenuField("mStoryMenuSelect", 0);
                // The menu fields are reset in the same Run as the progress, before any test shows
                // a menu.
                SetMenuField("mStoryMenuNextSelect", -1);
                SetMenuField("mStoryNewFlags", 0);
            });
        }

        /// <summary>
        /// A story level loaded from its map, as the world map's loader makes it.
        /// </summary>
        internal static SingleGamePlayScreen ShowLevel(GameFixture game, int level, bool firstRun)
        {
            return game.Show(delegate
            {
                // FirstRun is set before the screen is built, so a level shown with true gets its
                // tutorial and one shown with false goes straight to the pan and play.
                ProgressTracker.Instance.StoryInfo[level].FirstRun = firstRun;
                return new SingleGamePlayScreen(level, ProgressTracker.Instance.StoryInfo[level].File, false);
            });
        }

        internal static string PlayState(SingleGamePlayScreen screen)
        {
            // Returns the private play state's name as text, such as GAME_PAN or GAME_PLAY, so
            // callers can compare strings without using its type.
            return typeof(SingleGamePlayScreen).GetField("mCurrState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen).ToString();
        }

        static void SetMenuField(string name, object value)
        {
            typeof(MainMenuScreen).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
        }

        static MainMenuState MenuState()
        {
            return (MainMenuState)GameFixture.MenuField("mCurrState");
        }

        static string TopName()
        {
            // The last screen in the manager's list is the one treated as on top.
            return ScreenManager.Instance.GetScreens().Last().GetType().Name;
        }

        static string Message(MessageBoxScreen box)
        {
            return (string)typeof(MessageBoxScreen).GetField("mMessage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
        }

        /// <summary>
        /// The notices NotificationSystem is showing over the game.
        /// </summary>
        static string Notices()
        {
            // Each notice becomes its top and bottom strings joined by a space, with notices
            // separated by a semicolon, so one message can be found with Contains.
            System.Collections.IList list = (System.Collections.IList)typeof(NotificationSystem).GetField("mNotification", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(NotificationSystem.Instance);
            return string.Join(";", list.Cast<object>().Select(n => n.GetType().GetField("mTopString").GetValue(n) + " " + n.GetType().GetField("mBottomString").GetValue(n)));
        }

        static ShowTimeMode Mode
        {
            // This cast throws InvalidCastException unless a ShowTimeMode is the current game
            // mode, which is the case while a story level runs.
            get { return (ShowTimeMode)GamePlayManager.Instance.GameMode; }
        }

        /// <summary>
        /// Steps until the menu's slide or fade in has finished and it takes input.
        /// </summary>
        void MenuIdle(string what)
        {
            // All four conditions must hold at once; a press made while the menu is still sliding
            // or fading would be lost.
            mGame.StepUntil(() => mGame.Top<MainMenuScreen>() != null && mGame.Top<MainMenuScreen>().IsFinishedTransitioning
                && !(bool)GameFixture.MenuField("isFadingIn") && !(bool)GameFixture.MenuField("isFadingOut"), 300, what);
        }

        /// <summary>
        /// A press, then the frames menus wait before taking the next one.
        /// </summary>
        void Tap(Buttons button)
        {
            mGame.Press(button);
            // Because of these steps, an assert written right after Tap already sees the screen's
            // response to the press.
            mGame.Step(8);
        }

        /// <summary>
        /// Waits for the camera's pan from the goal to the cannon, then fires straight up.
        /// </summary>
        internal static void PanAndFire(GameFixture game, SingleGamePlayScreen screen)
        {
            // Requiring IsActive as well means the press reaches the level and not a screen
            // covering it. At most 300 steps are allowed for the pan.
            game.StepUntil(() => PlayState(screen) == "GAME_PLAY" && screen.IsActive, 300, "the pan from the goal to the cannon");
            // The cannon is fired with its starting aim, which the callers rely on to reach level
            // 1's goal.
            game.Press(Buttons.A);
        }

        #endregion

        [Fact]
        public void CaravanRollsInAndMovesOverItsItems()
        {
            Ready(mGame);
            mGame.Show(() => new MainMenuScreen(MainMenuState.MENU_STATE));
            MenuIdle("the menu slid in");
            // A on the menu's first entry opens the caravan.
            Tap(Buttons.A);

            // The caravan takes input once the status state is reached with the piggy (selection
            // 0) chosen.
            mGame.StepUntil(() => MenuState() == MainMenuState.STORY_STATUS_STATE && Caravan.Instance.Selection == 0, 300, "the caravan rolled in, piggy selected");
            mGame.Step(10);
            // Left moves the selection from 0 to 1, and right brings it back to 0.
            Tap(Buttons.DPadLeft);
            Assert.Equal(1, Caravan.Instance.Selection);
            Tap(Buttons.DPadRight);
            Assert.Equal(0, Caravan.Instance.Selection);

            Tap(Buttons.B);
            // B leaves the caravan and returns to the main menu.
            mGame.StepUntil(() => MenuState() == MainMenuState.MENU_STATE, 200, "back to the main menu");
        }

        [Fact]
        public void WorldMapTeachesSelectsAndStartsOnlyUnlockedLevels()
        {
            Ready(mGame);
            mGame.Show(() => new MainMenuScreen(MainMenuState.STORY_SELECT_STATE));
            // A new player's tracker has FirstRun set, so the first visit to the world map opens
            // its tutorial and clears the flag, as the next assert shows.
            mGame.StepUntil(() => mGame.Has<TutorialScreen>(), 200, "the map tutorial on the first visit");
            Assert.False(ProgressTracker.Instance.FirstRun);
            mGame.Step(30);
            // Right turns the tutorial's page; A then closes it because the last page has been
            // seen.
            Tap(Buttons.DPadRight);
            mGame.Step(60);
            Tap(Buttons.A);
            mGame.StepUntil(() => !mGame.Has<TutorialScreen>(), 60, "the tutorial closed");

            // Level 2 is locked: the selector stays on level 1.
            Tap(Buttons.DPadRight);
            // mSelectedEntry is the 0-based level index, so 0 means the selector did not move past
            // level 1.
            Assert.Equal(0, (int)GameFixture.MenuField("mSelectedEntry"));

            // In trial, level 4 asks to buy; accepting opens the marketplace, which buys nothing.
            mGame.Run(delegate
            {
                // Indices 1 to 3 (levels 2 to 4) are unlocked directly, so the selector can reach
                // level 4.
                for (int i = 1; i <= 3; i++) ProgressTracker.Instance.StoryInfo[i].Locked = false;
            });
            Tap(Buttons.DPadRight);
            Tap(Buttons.DPadRight);
            Tap(Buttons.DPadRight);
            // Index 3 is level 4, the first level that asks a trial player to buy.
            Assert.Equal(3, (int)GameFixture.MenuField("mSelectedEntry"));
            Tap(Buttons.A);
            MessageBoxScreen buy = mGame.Top<MessageBoxScreen>();
            Assert.NotNull(buy);
            Assert.Contains("Buy the game", Message(buy));
            Tap(Buttons.A);
            mGame.StepUntil(() => !mGame.Has<MessageBoxScreen>(), 60, "the buy prompt closed");
            // Trial mode stays on after the marketplace, and no loading screen appears, so level 4
            // did not start.
            Assert.True(Guide.IsTrialMode);
            Assert.False(mGame.Has<LoadingScreen>());

            // Level 1: A opens the loading screen with hints, A there starts the level.
            Tap(Buttons.DPadLeft);
            Tap(Buttons.DPadLeft);
            Tap(Buttons.DPadLeft);
            Tap(Buttons.A);
            // mLoadComplete is private and read by reflection; the loading screen loads the level
            // while it shows hints.
            mGame.StepUntil(() => mGame.Top<LoadingScreen>() != null && (bool)typeof(LoadingScreen).GetField("mLoadComplete", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mGame.Top<LoadingScreen>()), 200, "the level loaded behind the hints");
            mGame.Step(5);
            // A finished load does not start the level by itself; it waits for A.
            Assert.False(mGame.Has<SingleGamePlayScreen>());
            Tap(Buttons.A);
            mGame.StepUntil(() => mGame.Has<SingleGamePlayScreen>(), 60, "the level started");
            // Level 0 in the mode is the first story level.
            Assert.Equal(0, Mode.Level);
        }

        [Fact]
        public void LevelOneIsWonByFiringAtTheGoal()
        {
            Ready(mGame);
            SingleGamePlayScreen screen = ShowLevel(mGame, 0, false);
            Vector2 goal = HUD.Instance.GoalPosition;
            // The level opens with the camera on the goal; the pan to the cannon comes next.
            Assert.True(Vector2.Distance(Camera.Instance.Position, goal) < 10, "the camera starts on the goal");
            mGame.StepUntil(() => PlayState(screen) == "GAME_PLAY", 300, "the pan from the goal to the cannon");
            Character character = EntitiesManager.CharacterList[0];
            // After the pan the camera is more than 200 units below the goal, at the cannon.
            Assert.True(Camera.Instance.Position.Y > goal.Y + 200, "the camera pans down to the cannon");

            // The stick aims the cannon; aimed back to the middle, A fires.
            VirtualGamePad.Instance.SetLeftStick(new Vector2(-1, 0));
            mGame.Step(3);
            VirtualGamePad.Instance.SetLeftStick(Vector2.Zero);
            mGame.Step(1);
            Assert.True(Mode.Cannon.Rotation < -0.05f);
            // The same three steps of full right stick undo the turn before A fires.
            VirtualGamePad.Instance.SetLeftStick(new Vector2(1, 0));
            mGame.Step(3);
            VirtualGamePad.Instance.SetLeftStick(Vector2.Zero);
            mGame.Press(Buttons.A);
            // The press fires the cannon in the same frame.
            Assert.True(Mode.Cannon.Launched);

            // The flight to the goal may take up to 240 steps.
            mGame.StepUntil(() => GamePlayManager.Instance.GameCondition != GameCondition.PLAYING, 240, "the ragdoll reached the goal");
            Assert.Equal(GameCondition.WIN, GamePlayManager.Instance.GameCondition);
            Assert.True(Mode.BalloonsCollected > 0, "balloons popped on the way");
            Assert.True(character.Score > 0);
            // A direct hit loses no life, so all three remain.
            Assert.Equal(3u, HUD.Instance.Lives);
            // Fans are the score divided by 100 in integer division; for example, a score of 1250
            // shows 12 fans.
            Assert.Equal(character.Score / 100, HUD.Instance.Fans);
        }

        [Fact]
        public void ResultsStampTheRunAndTheMapUnlocksTheNextLevel()
        {
            Ready(mGame);
            // Level 1 as the world map starts it (WorldMapTeachesSelectsAndStartsOnlyUnlockedLevels).
            mGame.Show(() => new MainMenuScreen(MainMenuState.STORY_SELECT_STATE));
            // The level is shown over the world map, so leaving it returns to that menu.
            ShowLevel(mGame, 0, false);
            PanAndFire(mGame, mGame.Top<SingleGamePlayScreen>());
            mGame.StepUntil(() => GamePlayManager.Instance.GameCondition == GameCondition.WIN, 240, "the win");

            // Completed, on time and clean: three stars, a quote, then A when the stamps are done.
            Assert.Equal(3, ClearScreen.Instance.StarsAwarded);
            Assert.True(ClearScreen.Instance.Completed && ClearScreen.Instance.FinishOnTime && ClearScreen.Instance.CleanFinish);
            // mState is private and compared by name; the stamps and stars may take up to 600
            // steps to reach DONE.
            mGame.StepUntil(() => typeof(ClearScreen).GetField("mState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ClearScreen.Instance).ToString() == "DONE", 600, "the stamps and stars");
            // A comment quote was chosen for the run.
            Assert.NotEqual("", (string)typeof(ClearScreen).GetField("mCommentLine1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ClearScreen.Instance));
            Tap(Buttons.A);

            // Trial: the buy offer, whose Continue (B) opens after 5 s.
            mGame.StepUntil(() => mGame.Top<BuyScreen>() != null, 60, "the buy offer after a trial win");
            // These steps pass the offer's wait before Continue (B) can be used.
            mGame.Step(330);
            Tap(Buttons.B);
            mGame.StepUntil(() => mGame.Has<MainMenuScreen>() && !mGame.Has<SingleGamePlayScreen>(), 120, "back on the world map");
            Assert.Equal(MainMenuState.STORY_SELECT_STATE, MenuState());
            Assert.True(Guide.IsTrialMode);

            // The three new stamps animate in, the selector moves to the unlocked level 2 and the
            // rank-up board counts the stars.
            mGame.StepUntil(() => (int)GameFixture.MenuField("mStoryNewFlags") == 0, 200, "the new stamps");
            // The win unlocked level 2 and only level 2.
            Assert.False(ProgressTracker.Instance.StoryInfo[1].Locked);
            Assert.True(ProgressTracker.Instance.StoryInfo[2].Locked);
            mGame.StepUntil(() => TopName() == "CaravanRankupScreen", 60, "the rank-up board");
            mGame.Step(60);
            // Entry 1 is level 2, the level just unlocked.
            Assert.Equal(1, (int)GameFixture.MenuField("mSelectedEntry"));
        }

        [Fact]
        public void ProgressIsSavedAndReadBackAfterARestart()
        {
            Ready(mGame);
            // Two stars short of NEWBIE (5 stars) before level 1 is won with three.
            mGame.Run(delegate
            {
                // Level 6 completed and clean gives two stars. With level 1's three from the win,
                // the total is five, which is NEWBIE.
                ProgressTracker.Instance.StoryInfo[5].Completed = true;
                ProgressTracker.Instance.StoryInfo[5].CleanFinish = true;
                // The rank is refreshed for the two stars before the win, so it is the win's
                // update that raises it to NEWBIE.
                ProgressTracker.Instance.RefreshRank();
            });
            SingleGamePlayScreen screen = ShowLevel(mGame, 0, false);
            PanAndFire(mGame, screen);
            mGame.StepUntil(() => GamePlayManager.Instance.GameCondition == GameCondition.WIN, 240, "the win");
            uint score = EntitiesManager.CharacterList[0].Score;
            Assert.Equal(Rank.NEWBIE, ProgressTracker.Instance.Rank);
            // The rank-up is also announced through the notification system.
            Assert.Contains("Rank Upgraded! You're a NEWBIE!", Notices());

            // A restart reads the file the win wrote.
            mGame.Run(delegate
            {
                // Memory is changed before Init, so the asserts below only pass if the values come
                // from the file.
                ProgressTracker.Instance.StoryInfo[0].Completed = false;
                ProgressTracker.Instance.Rank = Rank.UNKNOWN;
                ProgressTracker.Instance.Init();
            });
            LevelData level = ProgressTracker.Instance.StoryInfo[0];
            Assert.True(level.Completed && level.FinishOnTime && level.CleanFinish);
            Assert.False(level.SpecialStar);
            // The score read back equals the character's score at the win.
            Assert.Equal(score, level.Score);
            Assert.False(ProgressTracker.Instance.StoryInfo[1].Locked);
            Assert.Equal(Rank.NEWBIE, ProgressTracker.Instance.Rank);
            // Three stars from level 1 plus two from level 6, all read back from the file.
            Assert.Equal(5, ProgressTracker.Instance.CountTotalStars());
        }

        [Fact]
        public void PauseResumesShowsTheTutorialRetriesAndQuits()
        {
            Ready(mGame);
            SingleGamePlayScreen screen = ShowLevel(mGame, 0, false);
            mGame.StepUntil(() => PlayState(screen) == "GAME_PLAY", 300, "the pan from the goal to the cannon");
            Tap(Buttons.Start);
            // Start during play puts the pause menu on top.
            Assert.NotNull(mGame.Top<PauseMenuScreen>());

            // Y shows the level's tutorial; A leaves it; B resumes.
            mGame.Step(20);
            Tap(Buttons.Y);
            mGame.StepUntil(() => mGame.Top<TutorialScreen>() != null, 30, "the tutorial from the pause menu");
            mGame.Step(30);
            Tap(Buttons.A);
            mGame.StepUntil(() => mGame.Top<PauseMenuScreen>() != null, 60, "back in the pause menu");
            mGame.Step(30);
            Tap(Buttons.B);
            mGame.StepUntil(() => !mGame.Has<PauseMenuScreen>(), 60, "resumed");

            // Retry asks first, then restarts the run from the pan.
            Tap(Buttons.Start);
            mGame.Step(30);
            Tap(Buttons.DPadDown);
            mGame.Step(20);
            Tap(Buttons.A);
            // Retry asks for confirmation with a message containing "sure"; the second A accepts
            // it.
            Assert.Contains("sure", Message(mGame.Top<MessageBoxScreen>()));
            Tap(Buttons.A);
            mGame.StepUntil(() => !mGame.Has<PauseMenuScreen>() && !mGame.Has<MessageBoxScreen>(), 60, "the retry");
            // The same screen object restarts, so PlayState on it shows the pan again rather than
            // a new screen.
            Assert.Equal("GAME_PAN", PlayState(screen));

            // Quit asks first, then goes back to the menu.
            mGame.StepUntil(() => PlayState(screen) == "GAME_PLAY", 300, "the pan again");
            Tap(Buttons.Start);
            mGame.Step(30);
            Tap(Buttons.DPadUp);
            mGame.Step(20);
            Tap(Buttons.A);
            // Quit confirms the same way as Retry.
            Assert.Contains("sure", Message(mGame.Top<MessageBoxScreen>()));
            Tap(Buttons.A);
            // After quitting, the level's screen is gone and the menu is on the stack.
            mGame.StepUntil(() => mGame.Has<MainMenuScreen>() && !mGame.Has<SingleGamePlayScreen>(), 200, "the menu after quitting");
        }

        [Fact]
        public void TutorialShowsTheFirstTimeAndPagesLeftAndRight()
        {
            Ready(mGame);
            // Level 3 (index 2) with FirstRun set opens its tutorial when shown, and showing it
            // clears the flag.
            SingleGamePlayScreen screen = ShowLevel(mGame, 2, true);
            mGame.StepUntil(() => mGame.Top<TutorialScreen>() != null, 300, "the level's tutorial on its first run");
            Assert.False(ProgressTracker.Instance.StoryInfo[2].FirstRun);
            mGame.Step(30);

            // A does not skip pages not yet seen.
            Tap(Buttons.A);
            // A on a page before the last leaves the tutorial open.
            Assert.NotNull(mGame.Top<TutorialScreen>());
            // Right then left visits the next page and comes back; once that page has been seen, A
            // closes the tutorial even from the first page.
            Tap(Buttons.DPadRight);
            mGame.Step(60);
            Tap(Buttons.DPadLeft);
            mGame.Step(60);
            Tap(Buttons.A);
            mGame.StepUntil(() => !mGame.Has<TutorialScreen>(), 60, "the tutorial closed");
            // Closing the tutorial leaves the level in its play state.
            Assert.Equal("GAME_PLAY", PlayState(screen));

            // A tutorial of one page is on its last page at once, so A leaves it.
            TutorialManager tutorials = TutorialManager.Instance;
            mGame.Run(delegate
            {
                // A one-page tutorial is put under key 99 in the public tables, using the first
                // panel and description of tutorial 2.
                tutorials.mTutorials[99] = tutorials.GetTutorialPanels(2).GetRange(0, 1);
                tutorials.mTutorialDescription[99] = tutorials.GetTutorialDescription(2).GetRange(0, 1);
                ScreenManager.Instance.AddScreen(new TutorialScreen(99, false));
            });
            mGame.Step(30);
            // With a single page, A on the first page closes it at once.
            Tap(Buttons.A);
            mGame.StepUntil(() => !mGame.Has<TutorialScreen>(), 60, "the one-page tutorial closed");
            // The entries are removed so key 99 does not carry over into later tests.
            mGame.Run(() => tutorials.mTutorials.Remove(99) && tutorials.mTutorialDescription.Remove(99));
        }

        [Fact]
        public void CaravanOpensBadgesGalleriesAndTheRankUpBoard()
        {
            Ready(mGame);
            mGame.Show(() => new MainMenuScreen(MainMenuState.STORY_STATUS_STATE));
            // Selection 0 shows that the caravan has rolled in and takes input.
            mGame.StepUntil(() => Caravan.Instance.Selection == 0, 300, "the caravan rolled in");
            mGame.Step(10);

            // Badges 1-3 open the three achievement pages; B closes each.
            string[] pages = { "CaravanAchievementScreen3", "CaravanAchievementScreen2", "CaravanAchievementScreen1" };
            foreach (string page in pages)
            {
                Tap(Buttons.DPadLeft);
                Tap(Buttons.A);
                Assert.Equal(page, TopName());
                mGame.Step(30);
                Tap(Buttons.B);
                // B returns to the main menu before the next badge is tried.
                mGame.StepUntil(() => TopName() == "MainMenuScreen", 60, page + " closed");
            }

            // A new player's rank shows the poster gallery only.
            Tap(Buttons.DPadLeft);
            // The fourth left press lands on selection 6, the poster gallery.
            Assert.Equal(6, Caravan.Instance.Selection);
            Tap(Buttons.A);
            Assert.Equal("CaravanUnlockScreen1", TopName());
            Assert.False(ProgressTracker.Instance.GetIsNewUnlocked(IsNewCaravanUnlock.UNLOCK1ART));
            mGame.Step(30);
            Tap(Buttons.B);
            mGame.StepUntil(() => TopName() == "MainMenuScreen", 60, "the gallery closed");
            Tap(Buttons.DPadRight);
            Assert.Equal(0, Caravan.Instance.Selection);

            // A fifth star: the board counts it, announces NEWBIE and the new art, and A closes it.
            mGame.Run(delegate
            {
                // Level 1 completed, on time and clean (3 stars) plus level 2 completed and clean
                // (2) make the five stars for NEWBIE. pmStarToAdd 1 has the board count one of
                // them as new.
                ProgressTracker.Instance.StoryInfo[0].Completed = true;
                ProgressTracker.Instance.StoryInfo[0].FinishOnTime = true;
                ProgressTracker.Instance.StoryInfo[0].CleanFinish = true;
                ProgressTracker.Instance.StoryInfo[1].Completed = true;
                ProgressTracker.Instance.StoryInfo[1].CleanFinish = true;
                ProgressTracker.Instance.RefreshRank();
                CaravanRankupScreen.pmStarToAdd = 1;
                ScreenManager.Instance.AddScreen(new CaravanRankupScreen());
            });
            // The board shows the rank-up notice first and then the new-art notice, each closed
            // with A, before returning to the board itself.
            mGame.StepUntil(() => TopName() == "CaravanRankupNotificationScreen", 200, "the rank-up notice");
            mGame.Step(30);
            Tap(Buttons.A);
            mGame.StepUntil(() => TopName() == "CaravanNewArtNotificationScreen", 200, "the new art notice");
            mGame.Step(30);
            Tap(Buttons.A);
            mGame.StepUntil(() => TopName() == "CaravanRankupScreen", 100, "the board again");
            mGame.Step(40);
            Tap(Buttons.A);
            mGame.StepUntil(() => TopName() == "MainMenuScreen", 100, "the board closed");

            // At NEWBIE the doodle gallery opens too.
            Tap(Buttons.DPadUp);
            // Up from selection 0 reaches 5, the doodle gallery, which is now open to a NEWBIE.
            Assert.Equal(5, Caravan.Instance.Selection);
        }
    }
}
