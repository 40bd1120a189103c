// Small replacement for Farseer Physics, written for this port from the game's calls only.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FarseerGames.FarseerPhysics.DrawingSystem
{
    /// <summary>Draws straight lines of one thickness and colour with a stretched white pixel.</summary>
    public class LineBrush
    {
        private int mThickness;
        private Color mColor;
        private Texture2D mPixel;

        public LineBrush(int thickness, Color color)
        {
            mThickness = thickness;
            mColor = color;
        }

        public void Load(GraphicsDevice graphicsDevice)
        {
            mPixel = new Texture2D(graphicsDevice, 1, 1);
            mPixel.SetData(new Color[] { Color.White });
        }

        /// <summary>Draws inside a SpriteBatch.Begin/End pair the caller opened.</summary>
        public void Draw(SpriteBatch spriteBatch, Vector2 start, Vector2 end)
        {
            Vector2 d = end - start;
            float angle = (float)Math.Atan2(d.Y, d.X);
            spriteBatch.Draw(mPixel, start, null, mColor, angle, new Vector2(0f, 0.5f),
                new Vector2(d.Length(), mThickness), SpriteEffects.None, 0f);
        }
    }

    public static class DrawingHelper
    {
        /// <summary>A filled rectangle texture with a one-pixel border.</summary>
        public static Texture2D CreateRectangleTexture(GraphicsDevice graphicsDevice, int width, int height, Color fillColor, Color borderColor)
        {
            Color[] data = new Color[width * height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    bool border = x == 0 || y == 0 || x == width - 1 || y == height - 1;
                    data[y * width + x] = border ? borderColor : fillColor;
                }
            }
            Texture2D texture = new Texture2D(graphicsDevice, width, height);
            texture.SetData(data);
            return texture;
        }
    }
}
