/*
 * Checks the game's start: pressing Start during the cutscene leads to the warning screen, and
 * that screen's sign-in leaves a storage container whose progress file lies under the fixture's
 * save folder.
 */
using Microsoft.Xna.Framework.Input;
using System;
using Xunit;

using BRABEDOR.Framework;

using BRABEDOR.Screens;

namespace BRABEDOR.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        GameFixture mGame;

        public StartTests(GameFixture game)
        {
            mGame = game;
        }

        [Fact]
        public void CutsceneSkipsToWarningScreen()
        {
            mGame.Show(() => new CutScreen());
            mGame.Step(30);
            mGame.Press(Buttons.Start);
            mGame.StepUntil(() => mGame.Has<WarningScreen>(), 300, "warning screen");
        }

        [Fact]
        public void WarningScreenSignsInAndOpensStorage()
        {
            mGame.SignIn();

            Assert.True(DashBoard.Instance.SignedIn());
            Assert.True(DashBoard.Instance.OpenContainer());
            string progress = DashBoard.Instance.ProgressFilePath;
            DashBoard.Instance.CloseContainer();
            Assert.StartsWith(GameFixture.SaveDir, progress);
            // The file name is the operating system's user name followed by _progress.xml.
            Assert.EndsWith(Environment.UserName + "_progress.xml", progress);
        }
    }
}
