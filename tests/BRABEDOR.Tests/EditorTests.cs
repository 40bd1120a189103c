/*
 * Tests the map editor and custom maps by walking the main menu, the creation and options popups,
 * message boxes and the editor as a player would, pressing buttons on the virtual pad and stepping
 * frames. Most tests run inside Behind, which turns trial off, signs in, and afterwards restores
 * trial mode, the keyboard source and both sticks. The helpers chain together: OpenMenuEntry, then
 * OpenSlot, then the creation popup, then StartEditor and FinishLoading. Each waits until the menu
 * or popup takes input before or after a press, because presses during fades or input delays are
 * dropped. Setup writes slot files and records directly, and the checks read the saved map XML and
 * the progress file back from disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

using BRABEDOR.Framework;
using BRABEDOR.Gameplay;
using BRABEDOR.Interface;
using BRABEDOR.Mapeditor;
using BRABEDOR.Screens;

namespace BRABEDOR.Tests
{
    /// <summary>
    /// The map editor and custom maps (issue 11), entered through the main menu as a player does.
    /// Every test but the trial one turns trial off itself and back on in finally.
    /// </summary>
    [Collection("Game")]
    public class EditorTests
    {
        /// <summary>
        /// Each value is the number of D-pad Down presses from the top main-menu entry, which
        /// OpenMenuEntry makes before pressing A.
        /// </summary>
        const int CUSTOM = 1;
        const int MAP_EDITOR = 2;

        /// <summary>
        /// A small saved map: the cannon right under the goal, one bumper off the flight line.
        /// </summary>
        const string SavedMap =
            "<?xml version='1.0' encoding='UTF-8'?>\n" +
            "<Map name=\"Test Flight\">\n" +
            "  <GameObjectives TargetTime=\"90000\" />\n" +
            "  <Theme Name=\"restaurant\" MapWidth=\"2000\" MapHeight=\"2700\" />\n" +
            "  <Entity Name=\"BRABEDOR.Cannon\" Position=\"1000,2600\" Rotation=\"0\" ScaleFactor=\"1,1\" Origin=\"0,0\" />\n" +
            "  <Entity Name=\"BRABEDOR.GoalPost\" Position=\"1000,300\" Rotation=\"0\" ScaleFactor=\"1,1\" Origin=\"0,0\" />\n" +
            "  <Entity Name=\"BRABEDOR.Bumper\" Position=\"400,1500\" Rotation=\"0\" ScaleFactor=\"1,1\" Origin=\"0,0\" />\n" +
            "</Map>\n";

        /// <summary>
        /// The shared game; state left here carries into the next test in the collection.
        /// </summary>
        GameFixture mGame;

        public EditorTests(GameFixture game)
        {
            mGame = game;
        }

        #region Jobs

        /// <summary>
        /// In trial mode, both Custom and Map editor answer with the buy prompt. Answering A
        /// returns to the main menu with trial still on and opens none of the editor screens.
        /// </summary>
        [Fact]
        public void TrialAnswersCustomAndMapEditorWithTheBuyPrompt()
        {
            // The fixture starts in trial mode, and every other test restores it in finally.
            Assert.True(Guide.IsTrialMode);
            mGame.SignIn();
            OpenMenuEntry(CUSTOM);
            foreach (int entry in new[] { CUSTOM, MAP_EDITOR })
            {
                if (entry == MAP_EDITOR)
                {
                    // From Custom, one press down reaches Map editor.
                    MenuPress(Buttons.DPadDown, MainMenuState.MENU_STATE);
                    mGame.Press(Buttons.A);
                }
                MessageBoxScreen box = mGame.Top<MessageBoxScreen>();
                Assert.NotNull(box);
                Assert.Equal("Buy the game to use the map editor and play custom maps?", Text(box));
                mGame.Press(Buttons.A);
                WaitMenu(MainMenuState.MENU_STATE);
                Assert.True(Guide.IsTrialMode);
                Assert.False(mGame.Has<MessageBoxScreen>() || mGame.Has<MapCreationScreen>() || mGame.Has<MapEditorScreen>());
            }
        }

        /// <summary>
        /// A on an empty editor slot opens the creation popup. After the name is typed, the popup's
        /// entries are set with the presses below, and Start opens the editor on the blank template
        /// with those settings.
        /// </summary>
        [Fact]
        public void CreateMapOpensTheEditorOnTheBlankTemplate()
        {
            Behind(delegate
            {
                EmptySlot(1);
                OpenSlot(MAP_EDITOR, 1);
                mGame.Press(Buttons.A);
                Assert.NotNull(mGame.Top<MapCreationScreen>());

                Type("Big Top");
                PopupPress(Buttons.DPadDown);
                PopupPress(Buttons.DPadDown);
                PopupPress(Buttons.DPadDown);
                PopupPress(Buttons.A);
                PopupPress(Buttons.DPadDown);
                PopupPress(Buttons.DPadDown);
                PopupPress(Buttons.A);
                MapEditorScreen editor = StartEditor();

                // The asserts give what those presses lead to: slot 1, the typed name, the
                // restaurant theme, and 3500 by 11350. The template's cannon, goal post and secret
                // star must be present.
                Assert.Equal(1, editor.Level);
                Assert.Equal("Big Top", editor.LevelName);
                Assert.Equal("restaurant", ThemeManager.Instance.Theme);
                Assert.Equal(3500, ThemeManager.Instance.MapWidth);
                Assert.Equal(11350, ThemeManager.Instance.MapHeight);
                Assert.NotNull(EntitiesManager.GetFirstCannon());
                Assert.NotNull(EntitiesManager.GetFirstGoalPost());
                Assert.NotNull(EntitiesManager.GetFirstCollectableStar());
                // Creating a map writes no file. The slot file appears only when the map is saved.
                Assert.False(File.Exists(MapPath(1)));
            });
        }

        /// <summary>
        /// Walks through the editor's controls in one session, with each step building on the
        /// cursor, selected type and props left by the step before.
        /// </summary>
        [Fact]
        public void EditMovesZoomsPlacesCyclesRotatesScalesPicksUpAndDeletes()
        {
            Behind(delegate
            {
                OpenBlankEditor(0);
                Cannon cannon = EntitiesManager.GetFirstCannon();
                GoalPost goal = EntitiesManager.GetFirstGoalPost();

                // The stick moves the cursor, the right stick zooms.
                Vector2 start = MapEditorCursor.Instance.Position;
                // Holding the left stick right for 20 frames must carry the cursor more than 40
                // units right. Holding the right stick down for 10 frames must lower the camera
                // scale.
                Hold(() => VirtualGamePad.Instance.SetLeftStick(new Vector2(1, 0)), () => VirtualGamePad.Instance.SetLeftStick(Vector2.Zero), 20);
                Assert.True(MapEditorCursor.Instance.Position.X > start.X + 40);
                float scale = Camera.Instance.Scale;
                Hold(() => VirtualGamePad.Instance.SetRightStick(new Vector2(0, -1)), () => VirtualGamePad.Instance.SetRightStick(Vector2.Zero), 10);
                Assert.True(Camera.Instance.Scale < scale);

                // A places a bumper at the cursor.
                Vector2 bumperAt = MapEditorCursor.Instance.Position;
                mGame.Press(Buttons.A);
                // CreatedList.Last is the prop placed by this press.
                Bumper bumper = Assert.IsType<Bumper>(MapEditorFunc.CreatedList.Last());
                Assert.Equal(bumperAt, bumper.Position);
                Assert.Contains(bumper, Props());

                // D-pad Left from the first prop wraps to the last unlocked one, Right back.
                mGame.Press(Buttons.DPadLeft);
                Assert.Equal(ProgressTracker.Instance.MapEditorLastEntity, MapEditorFunc.EntityType);
                mGame.Press(Buttons.DPadRight);
                Assert.Equal(EntityType.BUMPER, MapEditorFunc.EntityType);
                // From BUMPER, BRICK_HARD's enum value in Right presses must land on BRICK_HARD,
                // one type per press.
                for (int i = 0; i < (int)EntityType.BRICK_HARD; i++) mGame.Press(Buttons.DPadRight);
                Assert.Equal(EntityType.BRICK_HARD, MapEditorFunc.EntityType);

                // RB turns one degree a frame, LT shrinks 0.01 a frame; the brick keeps both.
                mGame.Press(Buttons.RightShoulder, 30);
                mGame.Press(Buttons.LeftTrigger, 20);
                Hold(() => VirtualGamePad.Instance.SetLeftStick(new Vector2(0, -1)), () => VirtualGamePad.Instance.SetLeftStick(Vector2.Zero), 40);
                mGame.Press(Buttons.A);
                BrickHard brick = Assert.IsType<BrickHard>(MapEditorFunc.CreatedList.Last());
                Assert.InRange(brick.Rotation, MathHelper.ToRadians(29), MathHelper.ToRadians(31));
                Assert.InRange(brick.ScaleFactor.X, 0.79f, 0.81f);

                // B removes the last placed prop.
                mGame.Press(Buttons.B);
                Assert.DoesNotContain(brick, Props());
                Assert.Contains(bumper, Props());

                // X: selection mode. A over the bumper picks it up, A puts it down elsewhere.
                mGame.Press(Buttons.X);
                Assert.True(MapEditorInput.SelectionMode);
                // Puts the cursor back on the bumper through the game, so the pick-up below finds
                // it.
                mGame.Run(() => MapEditorCursor.Instance.Position = bumperAt);
                mGame.Press(Buttons.A);
                // A carried prop is out of the prop list until it is put down.
                Assert.DoesNotContain(bumper, Props());
                Hold(() => VirtualGamePad.Instance.SetLeftStick(new Vector2(-1, 0)), () => VirtualGamePad.Instance.SetLeftStick(Vector2.Zero), 30);
                Vector2 movedTo = MapEditorCursor.Instance.Position;
                mGame.Press(Buttons.A);
                Bumper moved = Props().OfType<Bumper>().Single();
                Assert.Equal(movedTo, moved.Position);

                // B deletes the prop under the cursor; the cannon and the goal post stay.
                mGame.Press(Buttons.B);
                Assert.Empty(Props().OfType<Bumper>());
                // The cannon and the goal post can neither be deleted with B nor moved with A,
                // stick and A. Each must stay where it was.
                foreach (Props fixedProp in new Props[] { cannon, goal })
                {
                    Vector2 at = fixedProp.Position;
                    mGame.Run(() => MapEditorCursor.Instance.Position = at);
                    mGame.Press(Buttons.B);
                    mGame.Press(Buttons.A);
                    Hold(() => VirtualGamePad.Instance.SetLeftStick(new Vector2(1, 0)), () => VirtualGamePad.Instance.SetLeftStick(Vector2.Zero), 20);
                    mGame.Press(Buttons.A);
                    Assert.Contains(fixedProp, Props());
                    Assert.Equal(at, fixedProp.Position);
                }
                Assert.Single(Props().OfType<Cannon>());
                Assert.Single(Props().OfType<GoalPost>());

                // Only one secret star: placing one takes the old one away, and B leaves it.
                mGame.Press(Buttons.X);
                mGame.Press(Buttons.DPadLeft);
                Assert.Equal(EntityType.COLLECTABLESTAR, MapEditorFunc.EntityType);
                Vector2 starAt = MapEditorCursor.Instance.Position;
                mGame.Press(Buttons.A);
                // Single: the blank template's star was removed when this one was placed.
                CollectableStar star = Props().OfType<CollectableStar>().Single();
                Assert.Equal(starAt, star.Position);
                // B does not take away the star, although it was the last prop placed.
                mGame.Press(Buttons.B);
                Assert.Contains(star, Props());
            });
        }

        /// <summary>
        /// Y saves the slot. The file must be named after the user and slot and must hold the name,
        /// theme, width and placed props. The slot's record must match in memory and in the
        /// progress file, and the HUD must show the save notice.
        /// </summary>
        [Fact]
        public void SaveWritesTheSlotFileAndRecord()
        {
            Behind(delegate
            {
                MapEditorScreen editor = OpenBlankEditor(2);
                mGame.Press(Buttons.A);
                Vector2 bumperAt = MapEditorCursor.Instance.Position;
                mGame.Press(Buttons.Y);

                string path = MapPath(2);
                Assert.Equal(Environment.UserName + "_umap2.xml", Path.GetFileName(path));
                XmlElement map = ReadXml(path).DocumentElement;
                Assert.Equal("Map", map.Name);
                Assert.Equal(editor.LevelName, map.GetAttribute("name"));
                XmlElement theme = (XmlElement)map.SelectSingleNode("Theme");
                // lowtown and 3500 are what the creation popup gives when it is left untouched, as
                // OpenBlankEditor leaves it.
                Assert.Equal("lowtown", theme.GetAttribute("Name"));
                Assert.Equal("3500", theme.GetAttribute("MapWidth"));
                XmlElement bumper = (XmlElement)map.SelectSingleNode("Entity[@Name='BRABEDOR.Bumper']");
                Assert.Equal(bumperAt, ToVector(bumper.GetAttribute("Position")));
                Assert.NotNull(map.SelectSingleNode("Entity[@Name='BRABEDOR.Cannon']"));
                Assert.NotNull(map.SelectSingleNode("Entity[@Name='BRABEDOR.GoalPost']"));

                LevelData info = ProgressTracker.Instance.CustomInfo[2];
                Assert.False(info.Locked);
                Assert.Equal("lowtown", info.Theme);
                Assert.Equal(path, info.File);
                XmlElement saved = SavedRecord(2);
                Assert.Equal("false", saved.GetAttribute("Locked"));
                Assert.Equal(path, saved.GetAttribute("File"));

                Assert.Equal("Saved ...", Field<string>(MapHUD.Instance, "mNotificationString"));
                Assert.True(Field<bool>(MapHUD.Instance, "mFade"));
            });
        }

        /// <summary>
        /// The options popup renames the map, sets the target time and saves. The map is then quit
        /// with No, so a prop placed after that save must not reach the file.
        /// </summary>
        [Fact]
        public void OptionsRenameSetTargetTimeSaveAndQuitWithoutSaving()
        {
            Behind(delegate
            {
                OpenBlankEditor(3);
                mGame.Press(Buttons.Start);
                Assert.NotNull(mGame.Top<MapOptionScreen>());

                Type("Clown Alley");
                PopupPress(Buttons.DPadDown);
                // "1:30" is 90 s, which is the 90000 asserted below. "soon" is not a time, and the
                // same assert shows it changes nothing.
                Type("1:30");
                Type("soon");
                PopupPress(Buttons.Start);
                mGame.Step(60);

                XmlElement map = ReadXml(MapPath(3)).DocumentElement;
                Assert.Equal("Clown Alley", map.GetAttribute("name"));
                Assert.Equal("90000", ((XmlElement)map.SelectSingleNode("GameObjectives")).GetAttribute("TargetTime"));
                XmlElement saved = SavedRecord(3);
                Assert.Equal("Clown Alley", saved.GetAttribute("Name"));
                Assert.Equal("90000", saved.GetAttribute("TimeTarget"));

                // Quit, answering No: the new prop is not saved and the slot list comes back.
                mGame.Press(Buttons.A);
                mGame.Press(Buttons.Start);
                // The third entry of the options popup is quit.
                PopupPress(Buttons.DPadDown);
                PopupPress(Buttons.DPadDown);
                PopupPress(Buttons.A);
                MessageBoxScreen box = mGame.Top<MessageBoxScreen>();
                Assert.Equal("Save map before quiting?", Text(box));
                mGame.Press(Buttons.B);
                WaitMenu(MainMenuState.MAP_EDITOR_SELECT_STATE);
                Assert.False(mGame.Has<MapEditorScreen>());
                Assert.Null(ReadXml(MapPath(3)).DocumentElement.SelectSingleNode("Entity[@Name='BRABEDOR.Bumper']"));
            });
        }

        /// <summary>
        /// Test play starts from the cursor, launches the character and ends either with Back or
        /// with the pause menu's quit. After either ending, test mode is off, no character is left,
        /// the cursor is back, and nothing was saved for the slot.
        /// </summary>
        [Fact]
        public void TestPlaySpawnsAtTheCursorAndEndsWithBackOrPauseQuit()
        {
            Behind(delegate
            {
                MapEditorScreen editor = OpenBlankEditor(0);
                Hold(() => VirtualGamePad.Instance.SetLeftStick(new Vector2(-1, 1)), () => VirtualGamePad.Instance.SetLeftStick(Vector2.Zero), 30);
                Vector2 cursor = MapEditorCursor.Instance.Position;

                // The first pass ends with Back, the second through the pause menu.
                foreach (bool byPause in new[] { false, true })
                {
                    mGame.Press(Buttons.Back);
                    MessageBoxScreen box = mGame.Top<MessageBoxScreen>();
                    Assert.Equal("Start testing from cursor position?", Text(box));
                    mGame.Press(Buttons.A);
                    Assert.True(editor.MapTestMode);
                    // The character must start within 50 units of the cursor, from a cannon
                    // already launched.
                    Assert.True(Vector2.Distance(cursor, EntitiesManager.CharacterList[0].Position) < 50);
                    Assert.True(EntitiesManager.GetFirstCannon().Launched);
                    mGame.Step(60);
                    // After 60 frames the character's Y has grown past the cursor's Y.
                    Assert.True(EntitiesManager.CharacterList[0].Position.Y > cursor.Y);

                    if (byPause)
                    {
                        mGame.Press(Buttons.Start);
                        Assert.NotNull(mGame.Top<PauseMenuScreen>());
                        PopupPress(Buttons.DPadDown);
                        PopupPress(Buttons.DPadDown);
                        PopupPress(Buttons.A);
                        Assert.Equal("Are you sure?", Text(mGame.Top<MessageBoxScreen>()));
                        mGame.Press(Buttons.A);
                    }
                    else
                    {
                        mGame.Press(Buttons.Back);
                    }
                    mGame.Step(30);
                    Assert.False(editor.MapTestMode);
                    Assert.Empty(EntitiesManager.CharacterList);
                    Assert.Equal(cursor, MapEditorCursor.Instance.Position);
                }
                // Test play writes nothing: the slot has no file and stays locked.
                Assert.False(File.Exists(MapPath(0)));
                Assert.True(ProgressTracker.Instance.CustomInfo[0].Locked);
            });
        }

        /// <summary>
        /// A bumper and a turned wall at a moved cursor are saved by quitting with Yes. Continue
        /// editing must then load every prop and hazard with the same description, and put each of
        /// them in CreatedList.
        /// </summary>
        [Fact]
        public void ContinueEditingLoadsEveryPropWhereItWasSaved()
        {
            Behind(delegate
            {
                OpenBlankEditor(1);
                mGame.Press(Buttons.A);
                // From BUMPER, WALL0's enum value in Right presses selects WALL0.
                for (int i = 0; i < (int)EntityType.WALL0; i++) mGame.Press(Buttons.DPadRight);
                mGame.Press(Buttons.LeftShoulder, 20);
                Hold(() => VirtualGamePad.Instance.SetLeftStick(new Vector2(1, 1)), () => VirtualGamePad.Instance.SetLeftStick(Vector2.Zero), 40);
                mGame.Press(Buttons.A);
                List<string> before = mGame.Run(() => Describe());

                // Quit, answering Yes: saved, back to the slot list.
                mGame.Press(Buttons.Start);
                PopupPress(Buttons.DPadDown);
                PopupPress(Buttons.DPadDown);
                PopupPress(Buttons.A);
                // A answers Yes to the save question.
                mGame.Press(Buttons.A);
                WaitMenu(MainMenuState.MAP_EDITOR_SELECT_STATE);
                MenuPress(Buttons.DPadRight, MainMenuState.MAP_EDITOR_SELECT_STATE);

                mGame.Press(Buttons.A);
                Assert.Equal("Continue editing existing map?", Text(mGame.Top<MessageBoxScreen>()));
                mGame.Press(Buttons.A);
                MapEditorScreen editor = FinishLoading<MapEditorScreen>();

                Assert.Equal(1, editor.Level);
                Assert.Equal(before, mGame.Run(() => Describe()));
                // Every loaded entity is also in CreatedList, one per described prop or hazard.
                Assert.Equal(before.Count, MapEditorFunc.CreatedList.Count);
            });
        }

        /// <summary>
        /// X on a saved slot asks to confirm. A deletes the file and resets the record, both in
        /// memory and in the progress file on disk.
        /// </summary>
        [Fact]
        public void DeleteRemovesTheFileAndEmptiesTheSlot()
        {
            Behind(delegate
            {
                SavedSlot(2);
                OpenSlot(MAP_EDITOR, 2);
                mGame.Press(Buttons.X);
                Assert.Equal("Confirm delete?", Text(mGame.Top<MessageBoxScreen>()));
                string path = MapPath(2);
                mGame.Press(Buttons.A);

                Assert.False(File.Exists(path));
                LevelData info = ProgressTracker.Instance.CustomInfo[2];
                Assert.True(info.Locked);
                Assert.Equal("NONE", info.Theme);
                Assert.Equal("NOT SET", info.Name);
                Assert.Equal("NONE", SavedRecord(2).GetAttribute("Theme"));
            });
        }

        /// <summary>
        /// An empty Custom slot only shows a message. The saved slot 0 is then played until the
        /// ragdoll wins, and the result must be recorded in slot 0 in memory and on disk.
        /// </summary>
        [Fact]
        public void PlayCustomMapRecordsTheResultInTheSlot()
        {
            Behind(delegate
            {
                EmptySlot(1);
                SavedSlot(0);
                OpenSlot(CUSTOM, 1);
                mGame.Press(Buttons.A);
                Assert.Equal("Create a map in the map editor first!", Text(mGame.Top<MessageBoxScreen>()));
                mGame.Press(Buttons.A);
                MenuPress(Buttons.DPadLeft, MainMenuState.CUSTOM_SELECT_STATE);
                mGame.Press(Buttons.A);
                FinishLoading<SingleGamePlayScreen>();

                Cannon cannon = EntitiesManager.GetFirstCannon();
                // A is pressed on every step until the cannon reports it has launched, for at most
                // 400 frames.
                mGame.StepUntil(delegate
                {
                    mGame.Press(Buttons.A);
                    return cannon.Launched;
                }, 400, "the cannon fires");
                mGame.StepUntil(() => GamePlayManager.Instance.GameCondition == GameCondition.WIN, 600, "the ragdoll reaches the goal");

                mGame.StepUntil(() => ProgressTracker.Instance.CustomInfo[0].Completed, 600, "the run recorded");
                // SavedSlot stored 90000 for TimeElapsed, so a smaller value shows the run's time
                // was written.
                Assert.True(ProgressTracker.Instance.CustomInfo[0].TimeElapsed < 90000);
                XmlElement saved = SavedRecord(0);
                // Bit 0 of StarFlag must be set in the saved record.
                Assert.Equal(1, int.Parse(saved.GetAttribute("StarFlag")) & 1);
                Assert.True(int.Parse(saved.GetAttribute("TimeElapsed")) < 90000);
            });
        }

        #endregion

        #region Rules

        /// <summary>
        /// The name is cut to its first 13 characters: "Sunday Circus" is 6 + 1 + 6. A cancelled
        /// entry keeps that name. Each slider, held 200 frames one way, stops at its end, and the
        /// asserts give 20000 for height and 2000 for width.
        /// </summary>
        [Fact]
        public void CreationCutsTheNameTo13KeepsItOnCancelAndStopsSlidersAtTheirRanges()
        {
            Behind(delegate
            {
                EmptySlot(1);
                OpenSlot(MAP_EDITOR, 1);
                mGame.Press(Buttons.A);
                Type("Sunday Circus Spectacular");
                // null gives an empty reader, which is a cancel.
                Type(null);
                PopupPress(Buttons.DPadDown);
                Hold(() => VirtualGamePad.Instance.SetLeftStick(new Vector2(1, 0)), () => VirtualGamePad.Instance.SetLeftStick(Vector2.Zero), 200);
                PopupPress(Buttons.DPadDown);
                Hold(() => VirtualGamePad.Instance.SetLeftStick(new Vector2(-1, 0)), () => VirtualGamePad.Instance.SetLeftStick(Vector2.Zero), 200);
                MapEditorScreen editor = StartEditor();

                Assert.Equal("Sunday Circus", editor.LevelName);
                Assert.Equal(20000, ThemeManager.Instance.MapHeight);
                Assert.Equal(2000, ThemeManager.Instance.MapWidth);
            });
        }

        /// <summary>
        /// The saved slot's file is replaced by cut-off XML. Continue editing must then open the
        /// blank template: the default theme at 2000 by 2700, without the saved map's bumper, and
        /// with exactly one cannon and one goal post.
        /// </summary>
        [Fact]
        public void MapThatFailsToLoadOpensAsTheBlankTemplate()
        {
            Behind(delegate
            {
                SavedSlot(3);
                File.WriteAllText(MapPath(3), "<Map><Theme Name=");
                OpenSlot(MAP_EDITOR, 3);
                mGame.Press(Buttons.A);
                // The first A asks "Continue editing existing map?" and the second answers Yes.
                mGame.Press(Buttons.A);
                FinishLoading<MapEditorScreen>();

                Assert.Equal("default", ThemeManager.Instance.Theme);
                Assert.Equal(2000, ThemeManager.Instance.MapWidth);
                Assert.Equal(2700, ThemeManager.Instance.MapHeight);
                Assert.Empty(Props().OfType<Bumper>());
                Assert.Single(Props().OfType<Cannon>());
                Assert.Single(Props().OfType<GoalPost>());
            });
        }

        [Fact]
        public void StoryMapMissingAskedBlankOrBrokenPlaysTheTemplateOnceAndKeepsABrokenFile()
        {
            // A missing file, a requested blank map and an unreadable file must each play the
            // template. Single checks it was loaded just once, and the unreadable file must be
            // left as it was.
            const string Broken = "<Map><Theme Name=";
            string file = Path.Combine(GameFixture.SaveDir, "broken-level.xml");
            bool firstRun = ProgressTracker.Instance.StoryInfo[0].FirstRun;
            Behind(delegate
            {
                // Deleting the file first makes the first pass the missing-file case.
                if (File.Exists(file)) File.Delete(file);
                foreach (string text in new[] { null, "blank", Broken })
                {
                    if (text == Broken) File.WriteAllText(file, Broken);
                    // Set on every pass, so LoadBlankMap is true only for the "blank" pass and
                    // false again for the broken-file pass.
                    mGame.Run(() => MapEditorImport.LoadBlankMap = text == "blank");
                    mGame.Show(() => new MainMenuScreen(MainMenuState.SHOWTIME_LOGO_STATE));
                    mGame.Show(() => new SingleGamePlayScreen(0, file, false));
                    Assert.Single(Props().OfType<Cannon>());
                    Assert.Single(Props().OfType<GoalPost>());
                }
                Assert.Equal(Broken, File.ReadAllText(file));
            });
            // Level 0's FirstRun is put back after the story runs above.
            ProgressTracker.Instance.StoryInfo[0].FirstRun = firstRun;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Runs the work with trial off, by the test's own call, and turns it back on.
        /// </summary>
        void Behind(Action work)
        {
            // The keyboard source is saved before anything can change it.
            TextReader keyboard = Guide.KeyboardSource;
            Guide.IsTrialMode = false;
            try
            {
                // Signing in happens inside try, so trial mode is restored even if signing in
                // fails.
                mGame.SignIn();
                work();
            }
            finally
            {
                Guide.IsTrialMode = true;
                Guide.KeyboardSource = keyboard;
                // Zeroing both sticks keeps a Hold cut short by a failing assert from pushing the
                // next test's cursor or camera.
                VirtualGamePad.Instance.SetLeftStick(Vector2.Zero);
                VirtualGamePad.Instance.SetRightStick(Vector2.Zero);
            }
        }

        static MainMenuState MenuState
        {
            // The menu's private current state, read by reflection.
            get { return (MainMenuState)GameFixture.MenuField("mCurrState"); }
        }

        static T Field<T>(object o, string name)
        {
            // Looks up the field on the object's runtime type. Private fields declared only on a
            // base class are not found this way.
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        static string Text(MessageBoxScreen box)
        {
            // A missing box fails here as an assert instead of as a null dereference.
            Assert.NotNull(box);
            return Field<string>(box, "mMessage");
        }

        /// <summary>
        /// Waits until the menu is in the state and takes input (no fade, no input delay).
        /// </summary>
        void WaitMenu(MainMenuState state)
        {
            // Ready means the menu is on top, has finished transitioning, is in the wanted state,
            // is not fading, and has an input delay of at most 1. The wait gives up after 900
            // frames.
            mGame.StepUntil(() => mGame.Top<MainMenuScreen>() != null && mGame.Top<MainMenuScreen>().IsFinishedTransitioning
                && MenuState == state && !(bool)GameFixture.MenuField("isFadingIn") && !(bool)GameFixture.MenuField("isFadingOut")
                && (float)GameFixture.MenuField("inputDelay") <= 1, 900, "menu in " + state);
        }

        void MenuPress(Buttons button, MainMenuState state)
        {
            mGame.Press(button);
            WaitMenu(state);
        }

        /// <summary>
        /// Title → main menu → entry → A.
        /// </summary>
        void OpenMenuEntry(int entry)
        {
            // The title screen takes A only once it is ready, and the main menu then opens on its
            // top entry.
            WaitMenu(MainMenuState.SHOWTIME_LOGO_STATE);
            mGame.Press(Buttons.A);
            WaitMenu(MainMenuState.MENU_STATE);
            for (int i = 0; i < entry; i++) MenuPress(Buttons.DPadDown, MainMenuState.MENU_STATE);
            mGame.Press(Buttons.A);
        }

        /// <summary>
        /// Main menu → Custom or Map editor → the slot selected.
        /// </summary>
        void OpenSlot(int entry, int slot)
        {
            // Custom uses its own slot-list state, and Map editor uses the editor's.
            MainMenuState state = entry == CUSTOM ? MainMenuState.CUSTOM_SELECT_STATE : MainMenuState.MAP_EDITOR_SELECT_STATE;
            OpenMenuEntry(entry);
            WaitMenu(state);
            // The custom list comes back on the slot last chosen.
            while ((int)GameFixture.MenuField("mCustomMenuSelect") > 0) MenuPress(Buttons.DPadLeft, state);
            // Counted from slot 0, so slot n takes n presses of Right.
            for (int i = 0; i < slot; i++) MenuPress(Buttons.DPadRight, state);
        }

        /// <summary>
        /// A press on the top popup once its input delay has run out (it reads a press only on
        /// the frame the button goes down).
        /// </summary>
        void PopupPress(Buttons button)
        {
            // The last screen is the top popup. A press made while its delay still runs would be
            // dropped, because the press is seen only on the frame the button goes down.
            GameScreen popup = ScreenManager.Instance.GetScreens().Last();
            mGame.StepUntil(() => Field<float>(popup, "mInputDelay") <= 0, 60, popup.GetType().Name + " takes input");
            mGame.Press(button);
        }

        /// <summary>
        /// A on the popup's current text entry, answered by the keyboard stand-in (null cancels).
        /// </summary>
        void Type(string line)
        {
            // A line with a newline is an answer, and an empty reader is a cancel.
            Guide.KeyboardSource = new StringReader(line == null ? "" : line + "\n");
            PopupPress(Buttons.A);
            // NewInput must be false as well, so the popup has already taken the answer before the
            // next step.
            mGame.StepUntil(() => !Guide.IsVisible && !DashBoard.Instance.WaitingForInput && !DashBoard.Instance.NewInput, 120, "keyboard answered");
        }

        void Hold(Action press, Action release, int frames)
        {
            press();
            mGame.Step(frames);
            release();
            // Two more frames let the game read the release before the next action.
            mGame.Step(2);
        }

        /// <summary>
        /// Start on the creation popup, then through the loading screen into the editor.
        /// </summary>
        MapEditorScreen StartEditor()
        {
            mGame.Press(Buttons.Start);
            return FinishLoading<MapEditorScreen>();
        }

        T FinishLoading<T>() where T : GameScreen
        {
            // Waits up to 3000 frames for the loading screen to finish. A then leaves the loading
            // screen, and the target screen must be on top and done transitioning.
            mGame.StepUntil(delegate
            {
                LoadingScreen loading = ScreenManager.Instance.GetScreens().OfType<LoadingScreen>().FirstOrDefault();
                return loading != null && Field<bool>(loading, "mLoadComplete");
            }, 3000, "loading done");
            mGame.Press(Buttons.A);
            mGame.StepUntil(() => mGame.Top<T>() != null && mGame.Top<T>().IsFinishedTransitioning, 300, typeof(T).Name);
            return mGame.Top<T>();
        }

        /// <summary>
        /// A new map in the slot, through the menu and the creation popup as it opens.
        /// </summary>
        MapEditorScreen OpenBlankEditor(int slot)
        {
            // The slot is emptied first so that A opens the creation popup instead of the continue
            // question.
            EmptySlot(slot);
            OpenSlot(MAP_EDITOR, slot);
            mGame.Press(Buttons.A);
            Assert.NotNull(mGame.Top<MapCreationScreen>());
            mGame.Step(30);
            return StartEditor();
        }

        string MapPath(int slot)
        {
            return mGame.Run(delegate
            {
                Assert.True(DashBoard.Instance.OpenContainer());
                string path = DashBoard.Instance.CustomMapPath(slot);
                DashBoard.Instance.CloseContainer();
                return path;
            });
        }

        /// <summary>
        /// Setup: no file and a fresh record in the slot.
        /// </summary>
        void EmptySlot(int slot)
        {
            // Removes the slot's file and replaces its record with a new LevelData.
            string path = MapPath(slot);
            if (File.Exists(path)) File.Delete(path);
            mGame.Run(() => ProgressTracker.Instance.CustomInfo[slot] = new LevelData());
        }

        /// <summary>
        /// Setup: a saved map in the slot, as the editor leaves it.
        /// </summary>
        void SavedSlot(int slot)
        {
            // Writes SavedMap and an unlocked record with the same name, theme and file. Its 90000
            // target and elapsed time are what the play and options tests compare against.
            string path = MapPath(slot);
            File.WriteAllText(path, SavedMap);
            mGame.Run(delegate
            {
                LevelData info = new LevelData();
                info.Locked = false;
                info.Name = "Test Flight";
                info.Theme = "restaurant";
                info.File = path;
                info.TimeTarget = 90000;
                info.TimeElapsed = 90000;
                ProgressTracker.Instance.CustomInfo[slot] = info;
            });
        }

        static XmlDocument ReadXml(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            return doc;
        }

        /// <summary>
        /// The slot's record as the progress file on disk has it.
        /// </summary>
        XmlElement SavedRecord(int slot)
        {
            string progress = mGame.Run(delegate
            {
                Assert.True(DashBoard.Instance.OpenContainer());
                string path = DashBoard.Instance.ProgressFilePath;
                DashBoard.Instance.CloseContainer();
                return path;
            });
            // The slot's record is the nth Custom/Level element in the progress file's document
            // order.
            return (XmlElement)ReadXml(progress).SelectNodes("//Custom/Level")[slot];
        }

        static Vector2 ToVector(string text)
        {
            // Splits "x,y" and parses both parts with the invariant culture, which is how the
            // saved Position attribute is written.
            string[] parts = text.Split(',');
            return new Vector2(float.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture),
                float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture));
        }

        List<Props> Props()
        {
            return mGame.Run(() => Enumerable.Range(0, EntitiesManager.PropCount).Select(i => EntitiesManager.GetProp(i)).ToList());
        }

        /// <summary>
        /// Every prop and hazard: type, position, rotation and scale.
        /// </summary>
        static List<string> Describe()
        {
            // Props and hazards are described with rounded numbers and sorted, so neither list
            // order nor small float differences from saving and loading affect the comparison.
            List<Entity> all = new List<Entity>();
            for (int i = 0; i < EntitiesManager.PropCount; i++) all.Add(EntitiesManager.GetProp(i));
            for (int i = 0; i < EntitiesManager.HazardCount; i++) all.Add(EntitiesManager.GetHazard(i));
            return all.Select(e => string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1:0.##},{2:0.##} {3:0.###} {4:0.##}",
                e.GetType().Name, e.Position.X, e.Position.Y, e.Rotation, e.ScaleFactor.X)).OrderBy(s => s).ToList();
        }

        #endregion
    }
}
