/*
 * Defines a wall prop that hands its placement, EntityType.WALL4 and the theme's wall data entry 4
 * to WallBase, either from explicit values or from saved prop data.
 */
using Microsoft.Xna.Framework;
using BRABEDOR.Framework;

namespace BRABEDOR
{
    public class Wall4 : WallBase
    {
        public Wall4(Vector2 position, Vector2 scaleFactor, float rotation)
            : base(position, scaleFactor, rotation, EntityType.WALL4, ThemeManager.Instance.GetWallData(4)) { }

        /// <summary>
        /// Position and rotation come from the data's Body, while the scale comes straight from the
        /// data itself.
        /// </summary>
        public Wall4(PropsData data)
            : base(data.Body.Position, data.ScaleFactor, data.Body.Rotation, EntityType.WALL4,
                ThemeManager.Instance.GetWallData(4)) { }
    }
}
