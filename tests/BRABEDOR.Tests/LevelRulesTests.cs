using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

using BRABEDOR.Framework;
using BRABEDOR.Gameplay;
using BRABEDOR.Interface;
using BRABEDOR.Screens;

namespace BRABEDOR.Tests
{
    /// <summary>
    /// The rules a story level's results rest on (ShowTimeMode): the five stars, the unlocks,
    /// lives lost to the pit and to hazards, and the retry. Each test plays a story level loaded
    /// from its map and hits its props as they report themselves.
    /// </summary>
    [Collection("Game")]
    public class LevelRulesTests
    {
        GameFixture mGame;

        public LevelRulesTests(GameFixture game)
        {
            mGame = game;
        }

        static ShowTimeMode Mode
        {
            get { return (ShowTimeMode)GamePlayManager.Instance.GameMode; }
        }

        static Character Player
        {
            get { return EntitiesManager.CharacterList[0]; }
        }

        /// <summary>
        /// A prop reporting the ragdoll's hit, as every prop does.
        /// </summary>
        void Hit(EntityType type, int times = 1)
        {
            mGame.Run(delegate
            {
                for (int i = 0; i < times; i++)
                {
                    GamePlayManager.Instance.HitEntity(type, Player, 10, Player.Position, 0f);
                }
            });
        }

        /// <summary>
        /// Drops the ragdoll below the map and lets the mode see it, as one play frame does.
        /// </summary>
        void FallIntoPit()
        {
            mGame.Run(delegate
            {
                Player.SoftSpawn(new Vector2(1024, ThemeManager.Instance.MapHeight + 400));
                GamePlayManager.Instance.Update(16);
            });
        }

        [Fact]
        public void EachOfTheFiveStarsHasItsOwnCondition()
        {
            StoryTests.Ready(mGame);
            StoryTests.ShowLevel(mGame, 0, false);
            // A life lost before a reset is not counted in the next run.
            Hit(EntityType.ELECTRICHAZARD);
            mGame.Run(() => GamePlayManager.Instance.ResetGame());

            // Every balloon, the secret star, on time, no life lost: five stars.
            Hit(EntityType.COLLECTABLES, 5);
            Hit(EntityType.COLLECTABLESTAR);
            Hit(EntityType.GOALPOST);
            Assert.Equal(GameCondition.WIN, GamePlayManager.Instance.GameCondition);
            Assert.Equal(0u, ClearScreen.Instance.LivesLost);
            Assert.Equal(5, ClearScreen.Instance.StarsAwarded);
            Assert.Equal(5, ProgressTracker.Instance.StoryInfo[0].TotalStars);

            // One balloon short, no star, late (the clock runs from the launch) and a life lost:
            // only the completion star.
            mGame.Run(() => GamePlayManager.Instance.ResetGame());
            Hit(EntityType.COLLECTABLES, 4);
            mGame.Run(delegate
            {
                Player.Spawn();
                GamePlayManager.Instance.Update(Mode.TargetTime + 1000);
            });
            Hit(EntityType.ELECTRICHAZARD);
            Hit(EntityType.GOALPOST);
            Assert.Equal(GameCondition.WIN, GamePlayManager.Instance.GameCondition);
            Assert.Equal(1, ClearScreen.Instance.StarsAwarded);
            Assert.True(ClearScreen.Instance.Completed);
            Assert.False(ClearScreen.Instance.CollectedAll || ClearScreen.Instance.SpecialStar || ClearScreen.Instance.FinishOnTime || ClearScreen.Instance.CleanFinish);
        }

        [Fact]
        public void OnlyAWinUnlocksTheNextLevelAndRankOpensTheSecretOnes()
        {
            StoryTests.Ready(mGame);
            StoryTests.ShowLevel(mGame, 0, false);
            mGame.Run(() => GamePlayManager.Instance.LoseGame());
            Assert.True(ProgressTracker.Instance.StoryInfo[1].Locked);
            Assert.False(ProgressTracker.Instance.StoryInfo[0].Completed);

            // 72 stars elsewhere; the win's three make MAGNIFICENT, which opens levels 19 and 20.
            mGame.Run(delegate
            {
                for (int i = 4; i < 18; i++)
                {
                    LevelData level = ProgressTracker.Instance.StoryInfo[i];
                    level.Completed = level.CollectedAll = level.FinishOnTime = level.SpecialStar = level.CleanFinish = true;
                }
                ProgressTracker.Instance.StoryInfo[3].Completed = ProgressTracker.Instance.StoryInfo[3].CleanFinish = true;
                ProgressTracker.Instance.StoryInfo[3].PowerUpCollected = 9;
                ProgressTracker.Instance.RefreshRank();
            });
            Assert.True(ProgressTracker.Instance.StoryInfo[18].Locked);
            StoryTests.ShowLevel(mGame, 0, false);
            // Two power-ups take the total from 9 past the safety net's 10.
            Hit(EntityType.COLLECTABLEHEALTH, 2);
            Hit(EntityType.GOALPOST);
            Assert.True(ProgressTracker.Instance.GetAchievement(Achievements.SAFETY_NET));
            Assert.False(ProgressTracker.Instance.StoryInfo[1].Locked);
            Assert.True(ProgressTracker.Instance.StoryInfo[2].Locked);
            Assert.Equal(Rank.MAGNIFICENT, ProgressTracker.Instance.Rank);
            Assert.False(ProgressTracker.Instance.StoryInfo[18].Locked || ProgressTracker.Instance.StoryInfo[19].Locked);
        }

        [Fact]
        public void ThePitCostsALifeAndSendsThePlayerBackToTheCannon()
        {
            StoryTests.Ready(mGame);
            StoryTests.ShowLevel(mGame, 0, false);
            mGame.Run(() => Player.Spawn());

            FallIntoPit();
            Assert.Equal(2u, HUD.Instance.Lives);
            Assert.True(Player.Dead, "back in the cannon");
            Assert.Equal(Mode.Cannon.Position, Player.Position);
            Assert.False(Mode.CleanFinish);
            Assert.Equal(GameCondition.PLAYING, GamePlayManager.Instance.GameCondition);

            // The last life ends the run.
            FallIntoPit();
            FallIntoPit();
            Assert.Equal(GameCondition.LOSE, GamePlayManager.Instance.GameCondition);
            Assert.Equal(3, ProgressTracker.Instance.GetAchievementValue(Achievements.CLUMSY_CLOWN));
        }

        [Fact]
        public void AHazardCostsOneLifeAndThenTheRagdollIsBrieflyInvincible()
        {
            StoryTests.Ready(mGame);
            bool trial = Guide.IsTrialMode;
            Guide.IsTrialMode = false;
            try
            {
                // Level 4's electric fence at (700, 2300), touched by the ragdoll in play.
                StoryTests.ShowLevel(mGame, 3, false);
                mGame.Run(delegate
                {
                    Player.SoftSpawn(new Vector2(700, 2300));
                    for (int i = 0; i < 10; i++)
                    {
                        PhysicsHelper.PhysicsSimulator.Update(0.016f);
                        GamePlayManager.Instance.Update(16);
                    }
                });
                Assert.Equal(2u, HUD.Instance.Lives);
                Assert.True(Player.IsInvincible);

                // A second touch at once costs nothing.
                mGame.Run(delegate
                {
                    Player.SoftSpawn(new Vector2(700, 2300));
                    for (int i = 0; i < 10; i++)
                    {
                        PhysicsHelper.PhysicsSimulator.Update(0.016f);
                        GamePlayManager.Instance.Update(16);
                    }
                });
                Assert.Equal(2u, HUD.Instance.Lives);
                Assert.False(Mode.CleanFinish);
            }
            finally
            {
                Guide.IsTrialMode = trial;
            }
        }

        [Fact]
        public void RetryAfterTheLastLifeStartsTheRunAfresh()
        {
            StoryTests.Ready(mGame);
            SingleGamePlayScreen screen = StoryTests.ShowLevel(mGame, 0, false);
            StoryTests.PanAndFire(mGame, screen);
            mGame.Step(3);
            Hit(EntityType.COLLECTABLES, 2);
            mGame.Run(() => Mode.SetLife(1));
            FallIntoPit();
            Assert.Equal(GameCondition.LOSE, GamePlayManager.Instance.GameCondition);

            // "Do you want to retry?" Yes.
            mGame.StepUntil(() => mGame.Top<MessageBoxScreen>() != null, 300, "the retry question");
            mGame.Press(Microsoft.Xna.Framework.Input.Buttons.A);
            mGame.StepUntil(() => !mGame.Has<MessageBoxScreen>(), 60, "the answer");
            Assert.Equal(GameCondition.PLAYING, GamePlayManager.Instance.GameCondition);
            Assert.Equal("GAME_PAN", StoryTests.PlayState(screen));
            Assert.Equal(0u, Mode.BalloonsCollected);
            Assert.Equal(0f, Mode.ElapsedTime);
            Assert.True(Mode.CleanFinish);
            Assert.Equal(0u, Player.Score);
            Assert.True(Player.Dead, "back in the cannon");

            // A second loss, and No goes back to the menu.
            mGame.StepUntil(() => StoryTests.PlayState(screen) == "GAME_PLAY", 300, "the pan again");
            mGame.Step(1);
            Assert.Equal(3u, HUD.Instance.Lives);
            mGame.Run(() => Mode.SetLife(1));
            Hit(EntityType.ELECTRICHAZARD);
            mGame.StepUntil(() => mGame.Top<MessageBoxScreen>() != null, 300, "the retry question");
            mGame.Press(Microsoft.Xna.Framework.Input.Buttons.B);
            mGame.StepUntil(() => mGame.Has<MainMenuScreen>() && !mGame.Has<SingleGamePlayScreen>(), 200, "the menu");
        }
    }
}
