using System;
using System.Globalization;
using Microsoft.Xna.Framework;

namespace BRABEDOR.Framework
{
    /// <summary>
    /// Shared maths, random numbers and the text formats of the XML files. Vectors are written
    /// "x,y", colours "r,g,b[,a]" and timers "m:ss", all culture-invariant.
    /// </summary>
    public static class Utility
    {
        #region Members

        /// <summary>
        /// One generator for the whole game. It is locked because LoadingScreen builds the next
        /// screen, and so its props, on a worker thread while the game thread keeps drawing.
        /// </summary>
        private static Random mRandom = new Random();

        #endregion

        #region Trigonometry

        public static float SinRadians(float radians)
        {
            return (float)Math.Sin(radians);
        }

        public static float CosRadians(float radians)
        {
            return (float)Math.Cos(radians);
        }

        public static float SinDegrees(float degrees)
        {
            return (float)Math.Sin(MathHelper.ToRadians(degrees));
        }

        /// <summary>
        /// Rotates a point about the origin by radians, the same way SpriteBatch and the physics
        /// bodies rotate (clockwise on screen, since y points down).
        /// </summary>
        public static Vector2 RotatePoint(Vector2 point, float radians)
        {
            float cos = (float)Math.Cos(radians);
            float sin = (float)Math.Sin(radians);
            return new Vector2(point.X * cos - point.Y * sin, point.X * sin + point.Y * cos);
        }

        /// <summary>
        /// Rotates the box spanned by lower and upper about the origin and returns the axis
        /// aligned box that holds the four rotated corners.
        /// </summary>
        public static void RotateAABB(Vector2 lower, Vector2 upper, float radians, out Vector2 rotatedLower, out Vector2 rotatedUpper)
        {
            Vector2 a = RotatePoint(lower, radians);
            Vector2 b = RotatePoint(upper, radians);
            Vector2 c = RotatePoint(new Vector2(lower.X, upper.Y), radians);
            Vector2 d = RotatePoint(new Vector2(upper.X, lower.Y), radians);

            rotatedLower = Vector2.Min(Vector2.Min(a, b), Vector2.Min(c, d));
            rotatedUpper = Vector2.Max(Vector2.Max(a, b), Vector2.Max(c, d));
        }

        #endregion

        #region Random

        /// <summary>
        /// 0 to max, both included: callers pass Count - 1 for an index and switch on 0..max.
        /// </summary>
        public static int RandomInt(int max)
        {
            return RandomInt(0, max);
        }

        /// <summary>
        /// min to max, both included.
        /// </summary>
        public static int RandomInt(int min, int max)
        {
            lock (mRandom)
            {
                return mRandom.Next(min, max + 1);
            }
        }

        /// <summary>
        /// 0 (included) to 1 (excluded).
        /// </summary>
        public static float RandomNormalised()
        {
            lock (mRandom)
            {
                return (float)mRandom.NextDouble();
            }
        }

        #endregion

        #region Text formats

        /// <summary>
        /// Writes "x,y" with the shortest text that reads back to the same floats.
        /// </summary>
        public static string Vec2ToString(Vector2 vector)
        {
            return vector.X.ToString("R", CultureInfo.InvariantCulture) + "," +
                   vector.Y.ToString("R", CultureInfo.InvariantCulture);
        }

        public static Vector2 StringToVec2(string text)
        {
            string[] parts = text.Split(',');
            if (parts.Length != 2)
            {
                throw new FormatException("Expected \"x,y\" but got \"" + text + "\".");
            }

            return new Vector2(StringToFloat(parts[0]), StringToFloat(parts[1]));
        }

        public static float StringToFloat(string text)
        {
            return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads "r,g,b" or "r,g,b,a", each 0 to 255; alpha defaults to 255.
        /// </summary>
        public static Color StringToColor(string text)
        {
            string[] parts = text.Split(',');
            if (parts.Length != 3 && parts.Length != 4)
            {
                throw new FormatException("Expected \"r,g,b[,a]\" but got \"" + text + "\".");
            }

            byte r = byte.Parse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture);
            byte g = byte.Parse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture);
            byte b = byte.Parse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture);
            byte a = parts.Length == 4 ? byte.Parse(parts[3], NumberStyles.Integer, CultureInfo.InvariantCulture) : (byte)255;

            return new Color(r, g, b, a);
        }

        /// <summary>
        /// Reads a time in the "m:ss" form HUD.NiceTimer writes and returns it in milliseconds,
        /// e.g. "1:30" gives 90000. Text in any other form, signs or seconds of 60 and more throw
        /// FormatException; a time too long for a uint throws OverflowException.
        /// </summary>
        public static uint StringToTimer(string text)
        {
            string[] parts = text.Trim().Split(':');
            if (parts.Length != 2)
            {
                throw new FormatException("Expected \"m:ss\" but got \"" + text + "\".");
            }

            uint minutes = uint.Parse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture);
            uint seconds = uint.Parse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture);
            if (seconds >= 60)
            {
                throw new FormatException("Seconds must be below 60 in \"" + text + "\".");
            }

            return checked((minutes * 60 + seconds) * 1000);
        }

        #endregion

        #region Colours

        /// <summary>
        /// White with the given alpha, not premultiplied.
        /// </summary>
        public static Color WhiteAlpha(byte alpha)
        {
            return new Color((byte)255, (byte)255, (byte)255, alpha);
        }

        /// <summary>
        /// White with an alpha from 0 to 1, not premultiplied.
        /// </summary>
        public static Color WhiteAlpha(float alpha)
        {
            return WhiteAlpha((byte)(MathHelper.Clamp(alpha, 0f, 1f) * 255f));
        }

        #endregion
    }
}
