/*
 * Drives the player's saved progress through the game fixture. Each test signs in, has the tracker
 * read, change or write its file inside mGame.Run, and then checks ProgressTracker.Instance. The
 * tracker singleton and the signed-in storage container are shared with the other classes in the
 * "Game" collection, so each test first signs in and, where it needs a known state, generates the
 * default progress. Helpers find the progress file's path, put progress into memory so that a
 * reset to defaults can be seen, check every default value, and flatten a tracker into text for
 * comparison.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Xunit;

using BRABEDOR.Framework;
using BRABEDOR.Gameplay;
using BRABEDOR.Screens;

namespace BRABEDOR.Tests
{
    /// <summary>
    /// The player's saved progress (ProgressTracker) as the game reads, changes and writes it:
    /// WarningScreen's Init, ShowTimeMode's end-of-level update, Save.
    /// </summary>
    [Collection("Game")]
    public class ProgressTests
    {
        /// <summary>
        /// The fixture that xUnit passes to every class in the "Game" collection; all tests here go
        /// through it.
        /// </summary>
        GameFixture mGame;

        public ProgressTests(GameFixture game)
        {
            mGame = game;
        }

        [Fact]
        public void MissingOrUnreadableProgressFileStartsFromDefaults()
        {
            // Signing in first makes the storage container available, so ProgressFile can open it
            // and read the path.
            mGame.SignIn();
            string file = ProgressFile();

            // A new player: no file when the warning screen reads the progress.
            File.Delete(file);
            // The tracker is spoiled before the second sign-in, so AssertDefaults fails if the
            // in-memory values survive a start with no file.
            Spoil();
            mGame.SignIn();
            AssertDefaults();
            // The defaults must also be written to disk, not only set in memory.
            Assert.True(File.Exists(file), "the defaults were not written");

            // Files that must leave the tracker on defaults: plain text; a Progress element with a
            // real rank and abilities but no levels; and the default file just written, with its
            // rank changed to KING. The third entry reads the file now, before the loop overwrites
            // it.
            string[] unreadable =
            {
                "not a progress file",
                "<?xml version=\"1.0\"?><Progress Rank=\"LEGEND\" Abilities=\"7\" />",
                File.ReadAllText(file).Replace("Rank=\"UNKNOWN\"", "Rank=\"KING\""),
            };
            // Each case spoils the tracker again, so a pass cannot come from the defaults the
            // previous case left in memory.
            foreach (string text in unreadable)
            {
                File.WriteAllText(file, text);
                Spoil();
                // Here Init is called directly rather than through sign-in.
                mGame.Run(ProgressTracker.Instance.Init);
                AssertDefaults();
            }
        }

        [Fact]
        public void FinishingLevel0RecordsItsStarsAndUnlocksLevel1()
        {
            mGame.SignIn();
            // Starting from defaults means only level 0 is unlocked and no stars are counted
            // before the run.
            mGame.Run(ProgressTracker.Instance.GenerateDefaultFile);
            LevelData level0 = ProgressTracker.Instance.StoryInfo[0];

            // The run can change this static; keeping its value lets the finally block put it back
            // for the tests that follow.
            int starsToShow = CaravanRankupScreen.pmStarToAdd;
            try
            {
                mGame.Show(() => new SingleGamePlayScreen(0, level0.File, false));
                mGame.Step(1);
                // The character is dropped just above the goal post's sensor and falls in.
                mGame.Run(delegate
                {
                    EntitiesManager.CharacterList[0].SoftSpawn(EntitiesManager.GetFirstGoalPost().Position + new Vector2(0, 60));
                    // The physics is stepped directly, 0.016 s at a time, for at most 30 steps
                    // (about 0.48 s). It stops as soon as the condition leaves PLAYING.
                    for (int i = 0; i < 30 && GamePlayManager.Instance.GameCondition == GameCondition.PLAYING; i++)
                    {
                        PhysicsHelper.PhysicsSimulator.Update(0.016f);
                    }
                });
            }
            finally
            {
                // The world map's rank-up board would show these stars; no test goes there now.
                CaravanRankupScreen.pmStarToAdd = starsToShow;
            }
            Assert.Equal(GameCondition.WIN, GamePlayManager.Instance.GameCondition);

            // Completed, on time (no time ran) and clean (no life lost); not every balloon.
            Assert.True(level0.Completed && level0.FinishOnTime && level0.CleanFinish);
            Assert.False(level0.CollectedAll || level0.SpecialStar);
            // Three stars, one each for the three flags asserted true above; the two false flags
            // add none.
            Assert.Equal(3, ProgressTracker.Instance.CountTotalStars());
            // Only the next level unlocks; level 2 stays locked.
            Assert.False(ProgressTracker.Instance.StoryInfo[1].Locked, "level 1 still locked");
            Assert.True(ProgressTracker.Instance.StoryInfo[2].Locked);

            // It was saved: the next start reads it back.
            mGame.Run(ProgressTracker.Instance.Init);
            // These checks pass only if Init reads back what the win saved, not just what is
            // already in memory.
            Assert.Equal(3, ProgressTracker.Instance.StoryInfo[0].TotalStars);
            Assert.False(ProgressTracker.Instance.StoryInfo[1].Locked);
        }

        [Fact]
        public void SaveThenInitOnAFreshTrackerGivesBackTheSameProgress()
        {
            mGame.SignIn();
            ProgressTracker tracker = ProgressTracker.Instance;
            mGame.Run(tracker.GenerateDefaultFile);
            // Each field that Describe compares gets a non-default value on a story level and on a
            // custom level, so any field the save or load drops shows up as a difference.
            LevelData story = tracker.StoryInfo[4];
            story.Locked = false;
            story.FirstRun = false;
            story.Score = 12345;
            // 0x1b is binary 11011: four bits set with bit 2 clear, so each bit must survive the
            // round trip separately.
            story.StarFlag = 0x1b;
            story.Collected = 4;
            story.PowerUpCollected = 1;
            story.TimeElapsed = 41000;
            LevelData custom = tracker.CustomInfo[6];
            custom.Locked = false;
            // The name holds a non-ASCII letter and the XML-reserved characters &, < and >, which
            // must be escaped on save and restored on load.
            custom.Name = "Über & <co>";
            custom.Theme = "casino";
            custom.File = Path.Combine(GameFixture.SaveDir, "umap6.xml");
            custom.TimeTarget = 90000;
            tracker.SetAchievement(Achievements.STAGEHAND, true);
            tracker.SetAchievementValue(Achievements.TRICKSTER, 42);
            tracker.Rank = Rank.AWESOME;
            tracker.Abilities = 5;
            tracker.MapEditorLastEntity = EntityType.MISSILE_LAUNCHER;
            tracker.SetIsNewUnlock(IsNewCaravanUnlock.UNLOCK3ART, true);
            tracker.Wheel = true;
            tracker.Roof = true;
            tracker.FirstRun = false;
            // The text is captured before saving, so the comparison is against the values that
            // were set, not against whatever the file holds.
            string saved = Describe(tracker);

            mGame.Run(tracker.Save);
            // A fresh tracker, as at the next start.
            typeof(ProgressTracker).GetField("mInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            mGame.Run(ProgressTracker.Instance.Init);

            // This confirms that the reset worked; without a new object, the equality below would
            // hold trivially.
            Assert.NotSame(tracker, ProgressTracker.Instance);
            Assert.Equal(saved, Describe(ProgressTracker.Instance));
        }

        #region Helpers
        string ProgressFile()
        {
            // The assert fails the test if the container cannot be opened; the container is closed
            // again so later steps can open it.
            return mGame.Run(delegate
            {
                Assert.True(DashBoard.Instance.OpenContainer());
                string file = DashBoard.Instance.ProgressFilePath;
                DashBoard.Instance.CloseContainer();
                return file;
            });
        }

        /// <summary>Gives the tracker in memory some progress a default start must not keep.</summary>
        static void Spoil()
        {
            // Each value differs from what AssertDefaults expects: an unlocked level 5, a custom
            // name, a non-default rank, FirstRun false and one achievement.
            ProgressTracker.Instance.StoryInfo[5].Locked = false;
            ProgressTracker.Instance.CustomInfo[0].Name = "old";
            ProgressTracker.Instance.Rank = Rank.LEGEND;
            ProgressTracker.Instance.FirstRun = false;
            ProgressTracker.Instance.SetAchievement(Achievements.SUPERSTAR, true);
        }

        static void AssertDefaults()
        {
            ProgressTracker tracker = ProgressTracker.Instance;
            Assert.Equal(20, tracker.StoryInfo.Count);
            // The whole sequence is compared, so an extra unlocked level anywhere fails, not only
            // at index 1.
            Assert.Equal(new[] { false }.Concat(Enumerable.Repeat(true, 19)), tracker.StoryInfo.Select(l => l.Locked));
            Assert.All(tracker.StoryInfo, l => Assert.True(l.FirstRun && l.StarFlag == 0 && l.Score == 0));
            // Every default story level must name a map that exists under the test output folder.
            Assert.All(tracker.StoryInfo, l => Assert.True(File.Exists(Path.Combine(AppContext.BaseDirectory, l.File)), l.File));
            Assert.Equal(8, tracker.CustomInfo.Count);
            Assert.All(tracker.CustomInfo, l => Assert.True(l.Locked && l.Name == "NOT SET" && l.Theme == "NONE"));
            Assert.Equal(Rank.UNKNOWN, tracker.Rank);
            Assert.Equal(0, tracker.Abilities);
            Assert.True(tracker.FirstRun);
            // Every achievement except NONE must be unset, which catches the SUPERSTAR that Spoil
            // sets.
            Assert.All(Enum.GetValues(typeof(Achievements)).Cast<Achievements>().Where(a => a != Achievements.NONE),
                a => Assert.False(tracker.GetAchievement(a), a.ToString()));
        }

        /// <summary>
        /// Builds one text from the tracker: a line per level (story, then custom, fields joined by
        /// |), a line per achievement with its flag and value, a line per caravan unlock, and a
        /// last line with rank, abilities, editor entity, first-run and caravan part flags. Equal
        /// texts mean every one of these values matched.
        /// </summary>
        static string Describe(ProgressTracker tracker)
        {
            List<string> lines = new List<string>();
            foreach (LevelData l in tracker.StoryInfo.Concat(tracker.CustomInfo))
            {
                lines.Add(string.Join("|", l.Locked, l.FirstRun, l.Name, l.Theme, l.Score, l.StarFlag, l.Collected, l.CollectableCount,
                    l.PowerUpCollected, l.PowerUpCollectableCount, l.TimeElapsed, l.TimeTarget, l.File));
            }
            foreach (Achievements a in Enum.GetValues(typeof(Achievements)))
            {
                if (a != Achievements.NONE)
                {
                    lines.Add(a + " " + tracker.GetAchievement(a) + " " + tracker.GetAchievementValue(a));
                }
            }
            foreach (IsNewCaravanUnlock u in Enum.GetValues(typeof(IsNewCaravanUnlock)))
            {
                lines.Add(u + " " + tracker.GetIsNewUnlocked(u));
            }
            lines.Add(string.Join("|", tracker.Rank, tracker.Abilities, tracker.MapEditorLastEntity, tracker.FirstRun,
                tracker.Wheel, tracker.Body, tracker.Window, tracker.Bottom, tracker.Curtain, tracker.Emblem, tracker.Side, tracker.Roof));
            return string.Join("\n", lines);
        }
        #endregion
    }
}
