/*
 * A wall variant whose constructors both pass the WALL3 type and the theme's wall data at index 3
 * to WallBase, taking position, scale and rotation either directly or from PropsData.
 */
using Microsoft.Xna.Framework;
using BRABEDOR.Framework;

namespace BRABEDOR
{
    public class Wall3 : WallBase
    {
        public Wall3(Vector2 position, Vector2 scaleFactor, float rotation) :
            base(position, scaleFactor, rotation, EntityType.WALL3, ThemeManager.Instance.GetWallData(3))
        {
        }

        public Wall3(PropsData data)
            : base(data.Body.Position, data.ScaleFactor, data.Body.Rotation, EntityType.WALL3, ThemeManager.Instance.GetWallData(3  ))
        {
        }
    }
}
