using System.IO;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

using BRABEDOR.Framework;

namespace BRABEDOR.Tests
{
    /// <summary>
    /// The console's on-screen keyboard as the map-name and options popups call it through
    /// DashBoard: a typed line comes back, and a cancel keeps the default text.
    /// </summary>
    [Collection("Game")]
    public class ConsoleTests
    {
        GameFixture mGame;

        public ConsoleTests(GameFixture game)
        {
            mGame = game;
        }

        /// <summary>
        /// Opens the keyboard as the popups do, with a default, and waits for the answer that
        /// the popups read from NewInput and LastInput.
        /// </summary>
        string Keyboard(string typed, string defaultText)
        {
            TextReader source = Guide.KeyboardSource;
            try
            {
                Guide.KeyboardSource = new StringReader(typed);
                mGame.Run(() => DashBoard.Instance.ShowKeyBoard("Map Editor", "Enter name for the map.", defaultText));
                Assert.True(DashBoard.Instance.WaitingForInput);
                mGame.StepUntil(() => DashBoard.Instance.NewInput, 120, "keyboard answer");
                Assert.False(DashBoard.Instance.WaitingForInput);
                string line = DashBoard.Instance.LastInput;
                Assert.False(DashBoard.Instance.NewInput);
                return line;
            }
            finally
            {
                Guide.KeyboardSource = source;
            }
        }

        [Fact]
        public void KeyboardGivesTheTypedLineOrKeepsTheDefaultOnCancel()
        {
            mGame.StepUntil(() => !DashBoard.Instance.IsGuideVisible, 60, "no Guide dialog open");

            Assert.Equal("Big Top", Keyboard("Big Top\n", "NOT SET"));
            // End of input is the cancel: the popup keeps what it had.
            Assert.Equal("NOT SET", Keyboard("", "NOT SET"));
        }

        [Fact]
        public void KeyboardAskedWhileTheGuideIsOpenCanBeAskedAgain()
        {
            mGame.StepUntil(() => !DashBoard.Instance.IsGuideVisible, 60, "no Guide dialog open");
            TextReader source = Guide.KeyboardSource;
            try
            {
                // Another dialog is open: this request shows nothing, and a later one is taken.
                Guide.KeyboardSource = new StringReader("");
                mGame.Run(() => Guide.BeginShowKeyboardInput(Microsoft.Xna.Framework.PlayerIndex.One, "", "", "", null, null));
                mGame.Run(() => DashBoard.Instance.ShowKeyBoard("Map Editor", "Enter name for the map.", "NOT SET"));
                mGame.StepUntil(() => !DashBoard.Instance.IsGuideVisible, 60, "the other dialog closing");
            }
            finally
            {
                Guide.KeyboardSource = source;
            }
            Assert.Equal("Big Top", Keyboard("Big Top\n", "NOT SET"));
        }
    }
}
