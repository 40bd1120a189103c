/*
 * Defines a wall prop whose appearance comes from ThemeManager's wall data number 1. The PropsData
 * constructor unpacks position, scale and rotation into the same base call.
 */
using Microsoft.Xna.Framework;

using BRABEDOR.Framework;
using BRABEDOR.Screens;

namespace BRABEDOR
{
  public class Wall1: WallBase
  {
    public Wall1(Vector2 position, Vector2 scaleFactor, float rotation)
      : base(position, scaleFactor, rotation, EntityType.WALL1, ThemeManager.Instance.GetWallData(1))
    {
    }

    public Wall1(PropsData data)
      : base(data.Body.Position, data.ScaleFactor, data.Body.Rotation, EntityType.WALL1, ThemeManager.Instance.GetWallData(1))
    {
    }
  }
}
