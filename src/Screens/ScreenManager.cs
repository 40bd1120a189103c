using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;

using BRABEDOR.Framework;

namespace BRABEDOR.Screens
{
    /// <summary>
    /// The screen manager is a component which manages one or more GameScreen
    /// instances. It maintains the stack of screens, calls their Update and Draw
    /// methods at the appropriate times, and automatically routes input to the
    /// topmost active screen.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        #region Members

        static ScreenManager mInstance;
        IGraphicsDeviceService mGraphicsDeviceService;
        SpriteBatch mSpriteBatch;
        SpriteFont mFont;
        SpriteFont mFont2;
        Texture2D mBlankTexture;

        List<GameScreen> mScreens = new List<GameScreen>();
        List<GameScreen> mScreensToUpdate = new List<GameScreen>();

        /// <summary>
        /// Shares the InputState singleton, so anything reading InputState.Instance sees the state
        /// polled in Update.
        /// </summary>
        InputState mInput = BRABEDOR.InputState.Instance;

        bool mTraceEnabled;

        #endregion

        #region Properties

        //Makes the Scene Manager a Singleton Class
        public static ScreenManager Instance { get { return mInstance; } }

        /// <summary>
        /// The game that owns this screen manager.
        /// </summary>
        public Game Game { get { return base.Game; } }
        public InputState InputState { get { return mInput; } }

        /// <summary>
        /// A default GraphicsDevice shared by all the screens.
        /// </summary>
        public GraphicsDevice GraphicsDevice { get { return base.GraphicsDevice; } }
        public ContentManager Content { get { return Game.Content; } }
        public SpriteBatch SpriteBatch { get { return mSpriteBatch; } }
        public SpriteFont Font { get { return mFont; } }
        public SpriteFont Font2 { get { return mFont2; } }
        public bool Demo { get { return Guide.IsTrialMode; } }
        public bool TraceEnabled { get { return mTraceEnabled; } set { mTraceEnabled = value; } }

        #endregion

        #region Initialization

        /// <summary>
        /// Constructs a new screen manager component.
        /// </summary>
        public ScreenManager(Game game)
            : base(game)
        {
            // Instance is a single static, so a second manager would replace the first that
            // screens rely on.
            if (mInstance != null) throw new InvalidOperationException("Screen manager was created more than once.");

            mGraphicsDeviceService = (IGraphicsDeviceService)game.Services.GetService(typeof(IGraphicsDeviceService));
            if (mGraphicsDeviceService == null) throw new InvalidOperationException("No graphics device service.");

            mInstance = this;
        }

        /// <summary>
        /// Load the content that the game needs and starts the background loader
        /// </summary>
        protected override void LoadContent()
        {
            // Pauses background loading while screens load, so the two do not load content at the
            // same time.
            BackgroundLoader.Instance.Pause();

            mSpriteBatch = new SpriteBatch(GraphicsDevice);
            mFont = Content.Load<SpriteFont>("./font/retroMedium");
            mFont2 = Content.Load<SpriteFont>("./font/retroSmall");
            mBlankTexture = Content.Load<Texture2D>("./texture/blank");

            foreach (GameScreen screen in mScreens)
            {
                screen.LoadGraphicsContent();
            }

            BackgroundLoader.Instance.Resume();
        }


        /// <summary>
        /// Unload the content and stop loading
        /// </summary>
        protected override void UnloadContent()
        {
            // Content.Unload frees every asset loaded through the shared ContentManager, including
            // the screens' assets, before UnloadGraphicsContent runs.
            BackgroundLoader.Instance.StopAll();
            BackgroundLoader.Instance.Pause();

            Content.Unload();
            foreach (GameScreen screen in mScreens)
            {
                screen.UnloadGraphicsContent();
            }

            BackgroundLoader.Instance.Pause();
        }


        #endregion

        #region Public Methods

        /// <summary>
        /// Adds a new screen to the screen manager.
        /// </summary>
        public void AddScreen(GameScreen screen)
        {
            // Must be set before LoadGraphicsContent, because screens load through
            // ScreenManager.Content.
            screen.ScreenManager = this;

            //Load the graphic content for the screen
            if (mGraphicsDeviceService != null &&
                mGraphicsDeviceService.GraphicsDevice != null)
            {
                BackgroundLoader.Instance.Pause();
                screen.LoadGraphicsContent();
                BackgroundLoader.Instance.Resume();
            }

            mScreens.Add(screen);
        }

        /// <summary>
        /// Adds without setting ScreenManager or loading content. The caller must do both.
        /// </summary>
        public void AddToScreenList(GameScreen screen)
        {
            mScreens.Add(screen);
        }
        /// <summary>
        /// Removes a screen from the screen manager. You should normally
        /// use GameScreen.ExitScreen instead of calling this directly, so
        /// the screen can gradually transition off rather than just being
        /// instantly removed.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            //Removes the Graphic Content for the Screen
            if (mGraphicsDeviceService != null && mGraphicsDeviceService.GraphicsDevice != null)
            {
                screen.UnloadGraphicsContent();
            }

            mScreens.Remove(screen);
            // Also removed from the update queue, so a screen removed during Update is not updated
            // later in that frame.
            mScreensToUpdate.Remove(screen);
        }


        /// <summary>
        /// Expose an array holding all the screens. We return a copy rather
        /// than the real master list, because screens should only ever be added
        /// or removed using the AddScreen and RemoveScreen methods.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            return mScreens.ToArray();
        }




        /// <summary>
        /// Helper draws a translucent black fullscreen sprite, used for fading
        /// screens in and out, and for darkening the background behind popups.
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;

            mSpriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            // Alpha is cast to byte, so it must be between 0 and 255.
            mSpriteBatch.Draw(mBlankTexture, new Rectangle(0, 0, viewport.Width, viewport.Height), new Color(0, 0, 0, (int)((byte)alpha)));
            mSpriteBatch.End();

        }

        /// <summary>
        /// Helper draws a translucent black fullscreen sprite, but without calling
        /// Begin or End on the SpriteBatch
        /// </summary>
        /// 
        public void FadeBackBufferToBlackBasic(int alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;


            // Must be called between a Begin and End that the caller owns.
            mSpriteBatch.Draw(mBlankTexture, new Rectangle(0, 0, viewport.Width, viewport.Height), new Color(0, 0, 0, (int)((byte)alpha)));
        }
        /// <summary>
        /// Outlines an specified area. Designed for debug use only and not release
        /// </summary>
        public void DrawRectangle(Rectangle rectangle, Color color)
        {
            SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            SpriteBatch.Draw(mBlankTexture, rectangle, color);

            SpriteBatch.End();
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Allows each screen to run logic.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            //Read the keyboard, mouse and gamepad state
            mInput.Update();

            // Works on a copy so screens can add or remove screens while being updated.
            mScreensToUpdate.Clear();
            foreach (GameScreen screen in mScreens)
            {
                mScreensToUpdate.Add(screen);
            }

            // When the game window is inactive, no screen receives input.
            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;


            //Loop through all the screens
            while (mScreensToUpdate.Count > 0)
            {
                //Move to the next screen
                    GameScreen screen = mScreensToUpdate[mScreensToUpdate.Count - 1];
                mScreensToUpdate.RemoveAt(mScreensToUpdate.Count - 1);


                //Update the screen
                if (screen.ScreenState == ScreenState.TransitionOn || screen.ScreenState == ScreenState.Active)
                {
                    //Handle the input for the screen
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(mInput);

                        screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
                        otherScreenHasFocus = true;
                        coveredByOtherScreen = !screen.IsPopup;
                    }
                    else if (!screen.IsPopup && coveredByOtherScreen == false)
                    {
                        screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
                        coveredByOtherScreen = true;
                    }
                    else
                    {
                        screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
                    }

                }
                else
                {
                    // Screens that are transitioning off or hidden are still updated, so their
                    // transitions can finish.
                    screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
                }
            }

        }

        /// <summary>
        /// Tells each screen to draw itself.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Drawn from the bottom up, so later screens appear on top.
            foreach (GameScreen screen in mScreens)
            {
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }
        }

        #endregion

    }
}
