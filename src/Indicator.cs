/*
 * Defines an arrow prop that only draws a sprite. Both constructors build the sprite themselves
 * and never call SetupPhysics, so no collision body or geometry is created here.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using FarseerGames.FarseerPhysics;

using BRABEDOR.Framework;
using BRABEDOR.Screens;

namespace BRABEDOR
{
  public class Indicator : Props
  {
    private const string mTextureName = "./texture/props/pointy_arrow";

    public Indicator(Vector2 position, Vector2 scaleFactor, float rotation)
      : base(EntityType.INDICATOR)
    {
      // Construct sprite object
      Sprite sprite = new Sprite(ScreenManager.Instance.Content, mTextureName, Anchor.MID_MID);
      sprite.ScaleFactor = scaleFactor; 
      // Setup position & rotation
      SetupSprite(sprite);
      Position = position;
      Rotation = rotation;
    }

    public Indicator(PropsData data)
      :base(EntityType.INDICATOR)
    {
      Sprite sprite = new Sprite(ScreenManager.Instance.Content, mTextureName, Anchor.MID_MID);
      sprite.ScaleFactor = data.ScaleFactor;
      SetupSprite(sprite);

      // Position & rotation setup
      Position = data.Body.Position;
      Rotation = data.Body.Rotation;
    }
  }
}
