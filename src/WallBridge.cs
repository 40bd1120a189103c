/*
 * Creates bridge walls through WallBase with type WALL_BRIDGE and the theme's bridge data. One
 * constructor takes an explicit position, scale and rotation; the other takes a PropsData's body
 * position, rotation and scale factor.
 */
using Microsoft.Xna.Framework;
using BRABEDOR.Framework;

namespace BRABEDOR
{
    /// <summary>
    /// Summary description for WallBridge.
    /// </summary>
    public class WallBridge : WallBase
    {
        public WallBridge(Vector2 position, Vector2 scaleFactor, float rotation) :
            base(position, scaleFactor, rotation, EntityType.WALL_BRIDGE, ThemeManager.Instance.GetBridgeData())
        {

        }

        public WallBridge(PropsData data) :
            base(data.Body.Position, data.ScaleFactor, data.Body.Rotation, EntityType.WALL_BRIDGE, ThemeManager.Instance.GetBridgeData())
        {

        }
    }
}
