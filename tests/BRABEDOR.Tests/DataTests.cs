/*
 * Drives the running game through the shared GameFixture to check that the game's own code reads
 * and writes its data correctly: it writes or copies files into save slots, shows screens, presses
 * pad buttons, steps frames and then reads state back from the managers or from disk. Typed text
 * reaches the game through Guide.KeyboardSource, and editor access depends on Guide.IsTrialMode.
 * Both are global, so every test that changes them puts them back in finally. Slot paths are
 * looked up only while the storage container is open, and the container is closed again right
 * after.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

using BRABEDOR.Framework;
using BRABEDOR.Gameplay;
using BRABEDOR.Screens;

namespace BRABEDOR.Tests
{
    /// <summary>
    /// The game's data as its own code reads and writes it: maps through the editor
    /// (MapEditorExport / MapEditorImport, the options popup), the message boxes' answers, the
    /// XACT libraries and the story maps.
    /// </summary>
    [Collection("Game")]
    public class DataTests
    {
        /// <summary>
        /// The custom slot used for the round-trip map. It is not one of slots 0 to 3, which
        /// EditorTests empties and fills.
        /// </summary>
        const int EditorSlot = 5;

        /// <summary>
        /// Tests in the "Game" collection share one fixture and run one after another, so whatever
        /// a test leaves behind (screens, slots, trial mode) is what the next test starts from.
        /// </summary>
        GameFixture mGame;

        public DataTests(GameFixture game)
        {
            mGame = game;
        }

        /// <summary>
        /// A map file is written into the slot, opened in the editor and its placements captured.
        /// The target time is then typed in the options popup, and Start saves the map. Reopening
        /// the slot must give the same placements list and 125000 ms instead of the file's 60000.
        /// </summary>
        [Fact]
        public void EditedMapSavesAndReadsBackWithSamePlacesAndTargetTime()
        {
            mGame.SignIn();
            TextReader keyboard = Guide.KeyboardSource;
            // In trial mode the editor answers only with the buy prompt (see EditorTests), so
            // trial is turned off for the whole test.
            Guide.IsTrialMode = false;
            try
            {
                string file = ContainerPath(EditorSlot);
                // The file is written before the editor opens, so the editor's import is what
                // reads the non-round places and turns.
                File.WriteAllText(file, MapWithEveryKindOfData());
                mGame.Show(() => new MapEditorScreen(EditorSlot));
                mGame.Step(65);
                List<string> loaded = Placements();
                // One entry in Placements format: the entity type, the position through
                // Utility.Vec2ToString, and the rotation in round-trip "R" form. It only matches
                // if the import kept 333.33334 and 0.3926991 exactly.
                Assert.Contains("BUMPER 333.33334,1777.125 0.3926991", loaded);

                // Start: the options popup. Its time text is typed on the keyboard.
                mGame.Press(Buttons.Start);
                mGame.StepUntil(() => mGame.Top<MapOptionScreen>() != null, 30, "the options popup");
                mGame.Step(65);
                mGame.Press(Buttons.DPadDown);
                mGame.Step(15);
                // "2:05" is 2 × 60 + 5 = 125 s, which is the 125000 ms asserted below. The two
                // entries after it are not valid times, and the same assert shows they leave
                // 125000 in place.
                EnterTime("2:05");
                EnterTime("soon");
                EnterTime("1:75");
                // Start saves the map and leaves the popup.
                mGame.Press(Buttons.Start);
                mGame.Step(5);
                Assert.Equal(125000f, ((ShowTimeMode)GamePlayManager.Instance.GameMode).TargetTime);

                // Showing the editor again on the same slot reads the file that Start just saved.
                // The lists are compared in order: props first, then hazards, each by index.
                mGame.Show(() => new MapEditorScreen(EditorSlot));
                mGame.Step(2);
                Assert.Equal(loaded, Placements());
                Assert.Equal(125000f, ((ShowTimeMode)GamePlayManager.Instance.GameMode).TargetTime);
            }
            finally
            {
                // Trial mode goes back on because the other tests start from it (EditorTests
                // asserts it on entry).
                Guide.IsTrialMode = true;
                Guide.KeyboardSource = keyboard;
            }
        }

        /// <summary>
        /// Slot 0 gets a real map file and an unlocked record. From the slot list, B on "Continue
        /// editing existing map?" must open the creation screen, and A on "Confirm delete?" must
        /// delete the map. Both answers are handled by the menu that asked.
        /// </summary>
        [Fact]
        public void MessageBoxAnswersReachTheMenuThatAsks()
        {
            mGame.SignIn();
            Guide.IsTrialMode = false;
            try
            {
                // Slot 0 holds a map.
                string file = ContainerPath(0);
                File.Copy(Path.Combine(AppContext.BaseDirectory, "Content/xml/map/blankMap.xml"), file, true);
                // The asserts at the end read this same record object, so the delete has to change
                // this record itself.
                LevelData slot = ProgressTracker.Instance.CustomInfo[0];
                slot.Locked = false;
                slot.Name = "mine";
                slot.Theme = "lowtown";
                slot.File = file;

                // The map editor's slots, as the menu shows them coming back from the editor.
                MainMenuScreen menu = mGame.Show(() => new MainMenuScreen(MainMenuState.MAP_EDITOR_SELECT_STATE));
                // At least one press, repeated until the menu's selected entry is 0. MenuPress
                // waits for the menu to take input before and after each press.
                do
                {
                    MenuPress(Buttons.DPadLeft);
                } while ((int)GameFixture.MenuField("mSelectedEntry") != 0);

                // "Continue editing existing map?" B: Cancelled opens the creation screen.
                mGame.Press(Buttons.A);
                mGame.StepUntil(() => mGame.Top<MessageBoxScreen>() != null, 30, "the continue-editing question");
                mGame.Step(15);
                mGame.Press(Buttons.B);
                mGame.StepUntil(() => mGame.Has<MapCreationScreen>(), 30, "the map creation screen");
                mGame.StepUntil(() => !mGame.Has<MessageBoxScreen>(), 30, "the answered box closing");
                mGame.Step(65);
                mGame.Press(Buttons.B);
                // B on the creation screen leaves it and returns to the slot list.
                mGame.StepUntil(() => !mGame.Has<MapCreationScreen>(), 90, "back at the slots");

                // "Confirm delete?" A: Accepted deletes the map.
                mGame.Step(15);
                mGame.Press(Buttons.X);
                mGame.StepUntil(() => mGame.Top<MessageBoxScreen>() != null, 30, "the delete question");
                mGame.Step(15);
                mGame.Press(Buttons.A);
                mGame.Step(15);

                // An emptied slot is locked again and its name is reset to "NOT SET".
                Assert.True(slot.Locked, "the slot was not emptied");
                Assert.Equal("NOT SET", slot.Name);
                Assert.False(File.Exists(file), "the map file is still there");
                // The menu that asked the question must still be the top menu screen, not a new
                // one.
                Assert.Same(menu, mGame.Top<MainMenuScreen>());
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
        }

        /// <summary>
        /// Each (sound bank, cue) pair must start playing, which means PlayCue returns a nonzero
        /// value. Each category name must come back from the "game" bank.
        /// </summary>
        [Fact]
        public void SoundLibrariesPlayTheCuesAndGiveTheCategoriesTheCodeUses()
        {
            string[][] cues =
            {
                new[] { "menu", "Main_Menu" },
                new[] { "menu", "MenuSelect" },
                new[] { "menu", "star_5" },
                new[] { "game", "arena2" },
                new[] { "game", "wallHit" },
                new[] { "game", "missile_traveling" },
                new[] { "game", "triple flip" },
                new[] { "game", "off the wall" },
                new[] { "cutscene", "opening_cutscene2" },
            };
            mGame.Run(delegate
            {
                foreach (string[] cue in cues)
                {
                    Assert.True(Sound.Instance.PlayCue(cue[0], cue[1]) != 0, cue[0] + "/" + cue[1]);
                }
                foreach (string category in new[] { "Accelerator", "Crowd", "CrowdBooing" })
                {
                    Assert.Equal(category, Sound.Instance.GetCategory("game", category).Name);
                }
                // Stops every cue immediately so the music and effects started here do not keep
                // playing into later tests.
                Sound.Instance.StopAll(Microsoft.Xna.Framework.Audio.AudioStopOptions.Immediate);
            });
        }

        /// <summary>
        /// Each story level's file must exist and load with a cannon and a goal post. The level is
        /// entered through the menu state that the real game passes through first.
        /// </summary>
        [Fact]
        public void EveryStoryMapLoadsWithACannonAndAGoalPost()
        {
            // Levels are entered from the menu, which sets up the theme, camera and grid.
            mGame.Show(() => new MainMenuScreen(MainMenuState.SHOWTIME_LOGO_STATE));
            List<LevelData> story = ProgressTracker.Instance.StoryInfo;
            // The FirstRun flags are copied before any level is shown, and finally puts each one
            // back, so later tests see the flags they would have seen without this test.
            bool[] firstRun = story.Select(l => l.FirstRun).ToArray();
            try
            {
                for (int i = 0; i < story.Count; i++)
                {
                    // The loop variable is copied so that the lambda passed to Show uses this
                    // pass's index.
                    int level = i;
                    // A missing story map would be replaced by the blank template.
                    Assert.True(File.Exists(Path.Combine(AppContext.BaseDirectory, story[level].File)), story[level].File);
                    mGame.Show(() => new SingleGamePlayScreen(level, story[level].File, false));
                    Assert.NotNull(EntitiesManager.GetFirstCannon());
                    Assert.NotNull(EntitiesManager.GetFirstGoalPost());
                }
            }
            finally
            {
                for (int i = 0; i < story.Count; i++)
                {
                    story[i].FirstRun = firstRun[i];
                }
            }
        }

        [Fact]
        public void SpritesPlayAtTheirFrameRate()
        {
            // Loads a level with one ElectricHazard at (1024, 3000), then reads that hazard's
            // private sprite by reflection.
            TestLevel.Load(mGame, TestLevel.Entity("ElectricHazard", 1024, 3000));
            Sprite sprite = (Sprite)typeof(Entity).GetField("mSprite", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(EntitiesManager.GetHazard(0));

            // Two seconds of play at 60 frames a second: the hazard's 12 frames a second, then 6.
            Assert.InRange(FrameChanges(sprite, 120), 23, 24);
            sprite.FPS = 6;
            Assert.InRange(FrameChanges(sprite, 120), 11, 12);
        }

        /// <summary>
        /// Wall pieces 2 and 3 get X offsets of 40 and 80. The theme is laid out again until the
        /// left column holds both pieces. Each left piece's X must then follow from its own offset
        /// and its first bounding box.
        /// </summary>
        [Fact]
        public void LeftWallPiecesTakeTheirOwnXOffset()
        {
            TestLevel.Load(mGame, "");
            ThemeManager theme = ThemeManager.Instance;
            try
            {
                mGame.Run(delegate
                {
                    theme.GetWallData(2).XOffset = 40;
                    theme.GetWallData(3).XOffset = 80;
                    // The column is random: it is laid out until it holds both pieces.
                    List<Entity> left = new List<Entity>();
                    // Stops as soon as both kinds are present. After 50 layouts without them, the
                    // Contains asserts below fail.
                    for (int i = 0; i < 50 && !(left.Any(e => e is Wall2) && left.Any(e => e is Wall3)); i++)
                    {
                        // Clearing the old entities first means only the new layout is counted.
                        EntitiesManager.ClearMiscEntities();
                        theme.SetTheme(theme.Theme, theme.MapWidth, theme.MapHeight);
                        // The left column is every Wall2 or Wall3 in the left half of the map.
                        left = MiscEntities().Where(e => e.Position.X < theme.MapWidth / 2 && (e is Wall2 || e is Wall3)).ToList();
                    }
                    Assert.Contains(left, e => e is Wall2);
                    Assert.Contains(left, e => e is Wall3);
                    foreach (Entity wall in left)
                    {
                        // Wall2 takes its data from index 2 and Wall3 from index 3, so a piece is
                        // checked against its own offset: -140 or -180, plus half the box width,
                        // minus the box origin X.
                        WallData data = theme.GetWallData(wall is Wall2 ? 2 : 3);
                        // The column line is 100 left of the map.
                        Assert.Equal(-100 - data.XOffset + data.BoundingBoxes[0].Size.X * 0.5f - data.BoundingBoxes[0].Origin.X, wall.Position.X, 3);
                    }
                });
            }
            finally
            {
                mGame.Run(delegate
                {
                    // Sets both offsets to 0 and lays the walls out again, so later tests in the
                    // shared game do not see the 40 and 80 offsets.
                    theme.GetWallData(2).XOffset = 0;
                    theme.GetWallData(3).XOffset = 0;
                    EntitiesManager.ClearMiscEntities();
                    theme.SetTheme(theme.Theme, theme.MapWidth, theme.MapHeight);
                });
            }
        }

        #region Helpers
        /// <summary>Steps the game frame by frame; returns how often the sprite's frame changed.</summary>
        int FrameChanges(Sprite sprite, int frames)
        {
            // One comparison per stepped frame: a frame is counted when CurrentFrame differs
            // before and after that step.
            int changes = 0;
            for (int i = 0; i < frames; i++)
            {
                int frame = sprite.CurrentFrame;
                mGame.Step();
                if (sprite.CurrentFrame != frame) changes++;
            }
            return changes;
        }

        /// <summary>The theme's wall pieces and the other misc entities; the list is private.</summary>
        static List<Entity> MiscEntities()
        {
            // The private static list is read by reflection, because EntitiesManager offers no
            // getter for it.
            return (List<Entity>)typeof(EntitiesManager).GetField("mMiscEntitiesList", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        string ContainerPath(int slot)
        {
            // The path lookup is wrapped in opening and closing the container, and the assert
            // fails the test if the container cannot be opened.
            return mGame.Run(delegate
            {
                Assert.True(DashBoard.Instance.OpenContainer());
                string file = DashBoard.Instance.CustomMapPath(slot);
                DashBoard.Instance.CloseContainer();
                return file;
            });
        }

        /// <summary>Presses a button once the main menu takes input (no fade, no cool-down).</summary>
        void MenuPress(Buttons button)
        {
            // The menu ignores presses while it transitions, fades or counts down its input delay.
            // Checking ready before the press keeps the press from being lost, and checking it
            // after lets the next call start from a menu that takes input.
            Func<bool> ready = () => mGame.Top<MainMenuScreen>().IsFinishedTransitioning &&
                !(bool)GameFixture.MenuField("isFadingIn") && !(bool)GameFixture.MenuField("isFadingOut") && (float)GameFixture.MenuField("inputDelay") <= 1;
            mGame.StepUntil(ready, 300, "the menu taking input");
            mGame.Press(button);
            mGame.StepUntil(ready, 300, "the menu taking input");
        }

        /// <summary>A on the selected entry, then a line typed on the on-screen keyboard.</summary>
        void EnterTime(string line)
        {
            // The newline ends the typed line. An empty reader (see ConsoleTests) would be a
            // cancel instead.
            StringReader keyboard = new StringReader(line + "\n");
            Guide.KeyboardSource = keyboard;
            mGame.Press(Buttons.A);
            // Both conditions are needed: the reader is empty once the line has been read, and
            // WaitingForInput is false once the dashboard has taken the answer.
            mGame.StepUntil(() => keyboard.Peek() < 0 && !DashBoard.Instance.WaitingForInput, 120, "the keyboard reading " + line);
            mGame.Step(15);
        }

        /// <summary>Type, place and turn of every prop and hazard in the level.</summary>
        static List<string> Placements()
        {
            // Props first, then hazards, each in index order.
            List<Entity> entities = new List<Entity>();
            entities.AddRange(Enumerable.Range(0, EntitiesManager.PropCount).Select(EntitiesManager.GetProp));
            entities.AddRange(Enumerable.Range(0, EntitiesManager.HazardCount).Select(EntitiesManager.GetHazard));
            // Invariant culture keeps the decimal point fixed, and "R" writes the rotation so that
            // it reads back as the same float.
            return entities.Select(e => string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}",
                e.Type, Utility.Vec2ToString(e.Position), e.Rotation.ToString("R", CultureInfo.InvariantCulture))).ToList();
        }

        /// <summary>
        /// A map with the four kinds of entity data (props, bumpers, grabbers, hazards) at places
        /// and turns that are not round numbers.
        /// </summary>
        static string MapWithEveryKindOfData()
        {
            // Each entry is type|position|rotation. The types cover props, bumpers, grabbers and
            // hazards, with fractional positions and turns.
            string[] entities =
            {
                "Cannon|1024,3900|0",
                "GoalPost|700.5,600.25|0",
                "CollectableStar|512.75,900.5|0",
                "Bumper|333.33334,1777.125|0.3926991",
                "Grabber|1500.0625,2200.5|0",
                "FireHazardClockWise|800.125,2500.875|1.0471976",
                "Wall1|300.5,1500.25|0",
                "BrickHard|1200.3,3000.7|-1.2345678",
                "MissileLauncher|1700.25,3300.5|3.1415927",
                "ZoomCameraIn|1024.5,1200.125|0",
                "Collectable|900.9,2900.1|0",
            };
            // TargetTime 60000 differs from the 125000 ms typed in the test, so the later assert
            // shows the new time was saved. Each entity's Name gets the BRABEDOR. prefix.
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Map name=\"roundtrip\">\n" +
                "<GameObjectives TargetTime=\"60000\" />\n" +
                "<Theme Name=\"casino\" MapWidth=\"2048\" MapHeight=\"4096\" />\n" +
                string.Concat(entities.Select(e => e.Split('|')).Select(e =>
                    "<Entity Name=\"BRABEDOR." + e[0] + "\" Position=\"" + e[1] + "\" Rotation=\"" + e[2] + "\" ScaleFactor=\"1,1\" Origin=\"0,0\" />\n")) +
                "</Map>\n";
        }
        #endregion
    }
}
