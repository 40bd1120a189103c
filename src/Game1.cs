using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using BRABEDOR.Framework;
using BRABEDOR.Screens;

namespace BRABEDOR
{
    /// <summary>
    /// The start: the graphics device, the console services, the sound libraries and the screen
    /// manager, with the opening cutscene as the first screen.
    /// </summary>
    public class Game1 : Game
    {
        #region Members

        GraphicsDeviceManager mGraphics;
        ScreenManager mScreenManager;

        #endregion

        #region Initialization

        public Game1()
        {
            // The device manager must exist before the screen manager, which asks for its service.
            mGraphics = new GraphicsDeviceManager(this);
            mGraphics.PreferredBackBufferWidth = 1280;
            mGraphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";

            // The pad is updated before the screen manager reads it in the same frame.
            Components.Add(new VirtualGamePad(this));
            mScreenManager = new ScreenManager(this);
            Components.Add(mScreenManager);
            DashBoard.Instance.Init(this, InputState.Instance);

            Sound.Instance.Init();
            foreach (string library in new string[] { "menu", "game", "cutscene" })
            {
                string path = "Content/audio/" + library;
                Sound.Instance.OpenSoundLibrary(library, path + ".xgs", path + ".xwb", path + ".xsb");
            }
        }

        protected override void Initialize()
        {
            base.Initialize();

            LoadingScreen.Init();
            mScreenManager.AddScreen(new CutScreen());
        }

        protected override void UnloadContent()
        {
            Sound.Instance.Unload();
            base.UnloadContent();
        }

        #endregion

        #region Update and Draw

        protected override void Update(GameTime gameTime)
        {
            Sound.Instance.Update();
            RumbleManager.Instance.Update(gameTime);
            NotificationSystem.Instance.Update((float)gameTime.ElapsedGameTime.TotalMilliseconds);

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            base.Draw(gameTime);

            NotificationSystem.Instance.Draw(mScreenManager.SpriteBatch);
        }

        #endregion
    }
}
