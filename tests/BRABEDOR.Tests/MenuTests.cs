/*
 * Drives the main menu by pressing pad buttons on the shared fixture game and stepping it frame by
 * frame. Results are checked by reading the menu's private fields through GameFixture.MenuField
 * and other screens' fields by reflection. Every test first reaches the menu through OpenMenu:
 * sign in, wait for the title, press Start, then wait for MENU_STATE with no fade running.
 * MenuPress steps after each press so the next press is taken. The quit test puts Game's private
 * exit flags back, so later tests on the same fixture keep a running game.
 */
using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

using BRABEDOR.Screens;

namespace BRABEDOR.Tests
{
    /// <summary>
    /// The main menu from the title: moving over the entries, quitting, the credits and the buy
    /// entry of the trial.
    /// </summary>
    [Collection("Game")]
    public class MenuTests
    {
        GameFixture mGame;

        public MenuTests(GameFixture game)
        {
            mGame = game;
        }

        /// <summary>
        /// Index of the highlighted entry, read from the menu's private mSelectedEntry.
        /// </summary>
        static int Selected
        {
            get { return (int)GameFixture.MenuField("mSelectedEntry"); }
        }

        /// <summary>
        /// Signs in, leaves the title with Start and waits until the menu takes input.
        /// </summary>
        void OpenMenu()
        {
            mGame.SignIn();
            // Start is pressed only once the title has finished its transition and fade-in. The
            // step limit keeps a stuck screen from hanging the test.
            mGame.StepUntil(() => mGame.Top<MainMenuScreen>().IsFinishedTransitioning && !(bool)GameFixture.MenuField("isFadingIn"), 300, "title taking input");
            mGame.Press(Buttons.Start);
            mGame.StepUntil(() => (MainMenuState)GameFixture.MenuField("mCurrState") == MainMenuState.MENU_STATE
                && !(bool)GameFixture.MenuField("isFadingIn") && !(bool)GameFixture.MenuField("isFadingOut"), 400, "main menu taking input");
        }

        /// <summary>
        /// Presses a button and waits out the menu's 150 ms input cool-down.
        /// </summary>
        void MenuPress(Buttons button)
        {
            mGame.Press(button);
            // At the 16 ms a step that the credits test's bound assumes, ten steps come to 160 ms,
            // past the cool-down.
            mGame.Step(10);
        }

        [Fact]
        public void MenuSelectionMovesWrapsAndBGoesBackToTitle()
        {
            OpenMenu();
            Assert.Equal(0, Selected);

            // Worked case: Down takes 0 to 1. Two Ups take 1 to 0 and then wrap to 4, the last of
            // five entries. Down at 4 wraps back to 0.
            MenuPress(Buttons.DPadDown);
            Assert.Equal(1, Selected);
            MenuPress(Buttons.DPadUp);
            MenuPress(Buttons.DPadUp);
            Assert.Equal(4, Selected);
            MenuPress(Buttons.DPadDown);
            Assert.Equal(0, Selected);
            // The trial's buy entry is to the right; Up and Down do not leave it.
            MenuPress(Buttons.DPadRight);
            Assert.Equal(5, Selected);
            MenuPress(Buttons.DPadDown);
            Assert.Equal(5, Selected);

            // A plain Press, because the wait below watches the state change itself.
            mGame.Press(Buttons.B);
            mGame.StepUntil(() => (MainMenuState)GameFixture.MenuField("mCurrState") == MainMenuState.SHOWTIME_LOGO_STATE, 300, "title after B");
            Assert.NotNull(mGame.Top<MainMenuScreen>());
        }

        [Fact]
        public void QuitAcceptedOnTheExitPromptExitsTheGame()
        {
            // Game's private exit flags, fetched up front so the finally block can clear them
            // whatever the asserts do.
            FieldInfo shouldExit = typeof(Game).GetField("_shouldExit", BindingFlags.NonPublic | BindingFlags.Instance);
            FieldInfo suppressDraw = typeof(Game).GetField("_suppressDraw", BindingFlags.NonPublic | BindingFlags.Instance);
            try
            {
                OpenMenu();
                // One Up from 0 wraps to entry 4, which opens the exit prompt.
                MenuPress(Buttons.DPadUp);
                Assert.Equal(4, Selected);

                mGame.Press(Buttons.A);
                // Exiting is still false here, so the first A only opened the prompt.
                mGame.StepUntil(() => mGame.Top<MessageBoxScreen>() != null && mGame.Top<MessageBoxScreen>().IsFinishedTransitioning, 60, "exit prompt");
                Assert.False(mGame.Exiting);
                mGame.Press(Buttons.A);
                // Checked with no step in between: the confirming press sets Exiting at once.
                Assert.True(mGame.Exiting);
            }
            finally
            {
                // The fixture's game keeps running for the later tests.
                mGame.Run(delegate
                {
                    shouldExit.SetValue(mGame.Game, false);
                    suppressDraw.SetValue(mGame.Game, false);
                });
            }
        }

        [Fact]
        public void FullScreenOnTopHidesTheOneBeneath()
        {
            // Forty steps let the warning screen settle before a full-screen BuyScreen is added
            // above it. The test passes once the warning's state turns Hidden within 60 steps.
            WarningScreen warning = mGame.Show(() => new WarningScreen());
            mGame.Step(40);
            mGame.Run(() => ScreenManager.Instance.AddScreen(new BuyScreen()));
            mGame.StepUntil(() => warning.ScreenState == ScreenState.Hidden, 60, "the warning screen hidden under the buy screen");
        }

        [Fact]
        public void CreditsTurnByThemselvesAndWithLeftRightAndBReturnsToMenu()
        {
            OpenMenu();
            // Three Downs from 0 reach entry 3. A opens the credits at once, so the screen is
            // checked without stepping.
            MenuPress(Buttons.DPadDown);
            MenuPress(Buttons.DPadDown);
            MenuPress(Buttons.DPadDown);
            mGame.Press(Buttons.A);
            CreditsScreen credits = mGame.Top<CreditsScreen>();
            Assert.NotNull(credits);
            FieldInfo page = typeof(CreditsScreen).GetField("mSelectedEntry", BindingFlags.NonPublic | BindingFlags.Instance);
            FieldInfo animating = typeof(CreditsScreen).GetField("mAnimating", BindingFlags.NonPublic | BindingFlags.Instance);
            Func<int> Page = () => (int)page.GetValue(credits);
            Assert.Equal(0, Page());

            // A page turn every 6 s, each a 1 s slide that takes no input.
            mGame.StepUntil(() => Page() == 1, 6200 / 16 + 10, "page turned by itself");
            mGame.StepUntil(() => !(bool)animating.GetValue(credits), 70, "end of the slide");
            // Each press waits for the slide to end. Left takes page 1 to 0, Left at 0 wraps to 5,
            // the last of six pages, and Right at 5 wraps to 0.
            mGame.Press(Buttons.DPadLeft);
            Assert.Equal(0, Page());
            mGame.StepUntil(() => !(bool)animating.GetValue(credits), 70, "end of the slide");
            mGame.Press(Buttons.DPadLeft);
            Assert.Equal(5, Page());
            mGame.StepUntil(() => !(bool)animating.GetValue(credits), 70, "end of the slide");
            mGame.Press(Buttons.DPadRight);
            Assert.Equal(0, Page());

            mGame.Press(Buttons.B);
            mGame.StepUntil(() => !mGame.Has<CreditsScreen>(), 60, "credits closed");
            Assert.NotNull(mGame.Top<MainMenuScreen>());
            Assert.Equal(MainMenuState.MENU_STATE, (MainMenuState)GameFixture.MenuField("mCurrState"));
        }

        [Fact]
        public void BuyEntryInTrialAnswersNoPrivilegesAndStaysInTrial()
        {
            OpenMenu();
            // Right reaches entry 5, the trial's buy entry.
            MenuPress(Buttons.DPadRight);
            mGame.Press(Buttons.A);
            mGame.StepUntil(() => mGame.Top<BuyScreen>() != null && mGame.Top<BuyScreen>().IsFinishedTransitioning, 60, "buy screen");

            // "Continue" (B) is refused for the first 5 s.
            mGame.Press(Buttons.B);
            // Twenty steps, about 320 ms, fall well inside the refusal time, so the buy screen
            // must still be on top.
            mGame.Step(20);
            Assert.NotNull(mGame.Top<BuyScreen>());

            mGame.Press(Buttons.A);
            MessageBoxScreen message = mGame.Top<MessageBoxScreen>();
            Assert.NotNull(message);
            // The message text is private and read from mMessage.
            Assert.Equal("You do not have the correct privileges to buy.",
                typeof(MessageBoxScreen).GetField("mMessage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(message));
            mGame.StepUntil(() => !mGame.Has<BuyScreen>(), 60, "buy screen closed");
            // Once the buy screen closes, both the platform's trial flag and the screen manager's
            // Demo flag must still be set.
            Assert.True(Guide.IsTrialMode);
            Assert.True(ScreenManager.Instance.Demo);
        }
    }
}
