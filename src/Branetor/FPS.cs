using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Branetor
{
    /// <summary>
    /// GameComponent objects have no graphical representation, while
    /// DrawableGameComponents do. FPS has a visual representation,
    /// so it is a DrawableGameComponent.
    /// </summary>
    public class FPS : DrawableGameComponent
    {
        #region Const Strings

        /// <summary>
        /// Each label's text is measured and drawn with its number appended, so the strings end in
        /// a space and carry no value of their own.
        /// </summary>
        private const string m_stringUpdatesPerSecond = "Updates per Second: ";
        private const string m_stringFramesPerSecond = "Frames per Second: ";
        private const string m_stringHighestFPS = "Highest FPS: ";
        private const string m_stringLowestFPS = "Lowest FPS: ";

        #endregion

        #region Fields

        // Visual repesentation
        SpriteFont m_font;

        // Batch for drawing the string
        SpriteBatch m_batch;

        // Color of the font
        Color m_color = Color.Black;

        // Game instance
        Game m_game;

        // Content Path
        String m_fontString;
        
        //Background texture
        Texture2D m_backgroundTexture;

        //Background texture rectangle
        Rectangle m_rectangle;

        // Position on screen to draw strings
        Vector2 m_vectorFPS;
        Vector2 m_vectorFrames;
        Vector2 m_vectorHighest;
        Vector2 m_vectorLowest;

        // Time passed since last update region
        int m_elaspedMilliseconds;

        // Last update region
        int m_rateTime;
        int m_rateFrames;

        //Total ticks for each rate
        int m_updates;
        int m_frames;

        //Highest and lowest fps
        int m_highestFPS;
        /// <summary>
        /// Starts far above any real frame rate so the first completed second always becomes the
        /// lowest; OnEnabledChanged restores the same value.
        /// </summary>
        int m_lowestFPS = 10000;

        #endregion

        /// <param name="game">The Game the component belongs to</param>
        /// <param name="fontName">The font used to draw the FPS.</param>
        public FPS(Game game, string fontName)
            : base(game)
        {
            m_game = game;
            m_fontString = fontName;

            // Display over any other drawable components
            DrawOrder = Int32.MaxValue;
        }

        /// <summary>
        /// Loads the font and creates a SpriteBatch instance.
        /// Called when the GameComponent is initialized.
        /// </summary>
        protected override void LoadContent()
        {
            m_font = m_game.Content.Load<SpriteFont>(m_fontString);
            m_batch = new SpriteBatch(m_game.GraphicsDevice);

            // A 1x1 texture that SpriteBatch stretches over m_rectangle to draw a plain filled
            // background.
            m_backgroundTexture = new Texture2D(m_game.GraphicsDevice, 1, 1, false, SurfaceFormat.Color);
            
            //White semi-transparent background.
            m_backgroundTexture.SetData<Color>(new Color[]
                                               { new Color(new Vector4(Vector3.One, 0.5f)) });

            //The origin of the text is at (100, 100).
            Vector2 offset = new Vector2(m_font.Spacing, m_font.LineSpacing);
            Vector2 origin = new Vector2(100, 100);

            //The positions of the strings will be calculated by adding offet amounts.
            m_vectorFPS = new Vector2(m_font.Spacing, m_font.Spacing) + origin;
            m_vectorFrames = offset + origin;
            m_vectorHighest = offset + m_vectorFrames;
            m_vectorLowest = offset + m_vectorHighest;

            // Width is sized for the longest label followed by a six-digit sample value, so rates
            // up to 100000 fit inside the background.
            int width = (int)Math.Ceiling(m_font.MeasureString(m_stringUpdatesPerSecond + "100000").X);

            // Height runs from the origin down to the bottom of the last line, so all four strings
            // sit inside the box.
            int height = (int)Math.Ceiling((m_vectorLowest.Y + m_font.LineSpacing) - origin.Y);
            
            m_rectangle = new Rectangle(100,
                                        100,
                                        width,
                                        height);
          
            base.LoadContent();
        }

        /// <summary>
        /// Increments the tick count.
        /// Called when this GameComponent is to be updated.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
			//return if disabled
			if (!Enabled)
				return;

            m_updates++;

            // Milliseconds is only the millisecond part of the TimeSpan, so a single step of one
            // second or more adds too little here.
            m_elaspedMilliseconds += gameTime.ElapsedGameTime.Milliseconds;

            // Once more than a second has gathered, the frame count for that window is stored and
            // compared with the highest and lowest values.
            if (m_elaspedMilliseconds > 1000) //1 sec counter
            {
                //Record last tick count
                m_rateFrames = m_frames;
                m_rateTime   = m_updates;
                
                // Set the new highest fps
                if (m_frames > m_highestFPS)
                    m_highestFPS = m_frames;

                // Set the new lowest fps
                if (m_frames < m_lowestFPS)
                    m_lowestFPS = m_frames;

                m_frames = 0;
                m_updates = 0;

                // Subtracting instead of zeroing keeps the extra time, e.g. 1016 ms leaves 16 ms
                // counted toward the next second.
                m_elaspedMilliseconds -= 1000;
            }

            // This overwrites the count stored above on every update, so the displayed update rate
            // is the instant rate from the last step, e.g. 16.67 ms gives 59.
            m_rateTime = (int)((1 / gameTime.ElapsedGameTime.TotalMilliseconds) * 1000);
            
            base.Update(gameTime);
        }

        /// <summary>
        /// Increments the frame count.
        /// Called when this GameComponent is to be drawn.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
			//return if disabled
			if (!Enabled)
				return;

            m_frames++;
            // Instant frame rate from the last step, shown in place of the per-second frame count;
            // m_frames still drives highest and lowest.
            m_rateFrames = (int)(1 / gameTime.ElapsedGameTime.TotalMilliseconds * 1000);

            m_batch.Begin(SpriteBlendMode.AlphaBlend);

            // Render the background rectangle
            m_batch.Draw(m_backgroundTexture, m_rectangle, Color.White); 
            
            // Render the strings
            m_batch.DrawString(m_font, m_stringUpdatesPerSecond + m_rateTime.ToString(), m_vectorFPS, m_color);
            m_batch.DrawString(m_font, m_stringFramesPerSecond + m_rateFrames.ToString(), m_vectorFrames, m_color);
            m_batch.DrawString(m_font, m_stringHighestFPS + m_highestFPS.ToString(), m_vectorHighest, m_color);
            m_batch.DrawString(m_font, m_stringLowestFPS + m_lowestFPS.ToString(), m_vectorLowest, m_color);

            m_batch.End();

            base.Draw(gameTime);
        }

        /// <summary>
        /// Reset the the tick and frame counters.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        protected override void OnEnabledChanged(object sender, EventArgs args)
        {
            // Both enabling and disabling clear every counter, so statistics never carry across a
            // pause, and the lowest value starts over at its sentinel.
            m_updates = 0;
            m_frames = 0;
            m_highestFPS = 0;
            m_lowestFPS = 10000;
            m_rateFrames = 0;
            m_rateTime = 0;
            m_elaspedMilliseconds = 0;

            base.OnEnabledChanged(sender, args);
        }
    }
}
