/*
 * Plain data holders for a wall: its texture file and loaded texture, a flip flag, three offsets,
 * and two lists of bounding boxes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace BRABEDOR.Framework
{
    public class WallBB
    {
        public Vector2 Size = Vector2.Zero;
        public Vector2 Origin = Vector2.Zero;
        public bool Sphere = false;
    }

    public class WallData
    {
        public string File = "";
        public Texture2D Texture;
        public bool Flip = false;
        public float UpperOffset = 0.0f;
        public float LowerOffset = 0.0f;
        public float XOffset = 0.0f;
        /// <summary>
        /// Both lists start null, so code that fills a WallData must create them before adding
        /// boxes.
        /// </summary>
        public List<WallBB> BoundingBoxes;
        public List<WallBB> FlipBoundingBoxes;
    }
}
