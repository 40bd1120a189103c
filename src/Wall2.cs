/*
 * Wall variant that hands type WALL2 and the theme's wall data for index 2 to WallBase, built
 * either from explicit values or from loaded props data.
 */
using Microsoft.Xna.Framework;
using BRABEDOR.Framework;

namespace BRABEDOR
{
    public class Wall2 : WallBase
    {
        public Wall2(Vector2 position, Vector2 scaleFactor, float rotation) 
            : base(position, scaleFactor, rotation, EntityType.WALL2, ThemeManager.Instance.GetWallData(2))
        {
        }

        public Wall2(PropsData data)
            : base(data.Body.Position, data.ScaleFactor, data.Body.Rotation, EntityType.WALL2, ThemeManager.Instance.GetWallData(2))
        {
        }
    }
}
