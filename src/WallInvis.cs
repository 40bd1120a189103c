/*
 * Defines an invisible static rectangular wall with a blank texture. It gets a collision body and
 * geometry like other walls, but is hidden once it has been set up.
 */
using Microsoft.Xna.Framework;

using BRABEDOR.Framework;
using BRABEDOR.Screens;

namespace BRABEDOR
{
  public class WallInvis: WallBase
  {
    public WallInvis(Vector2 position, Vector2 scaleFactor, float rotation)
      : base(EntityType.WALL_INVIS)
    {
      mSprite = new Sprite(ScreenManager.Instance.Content, "./texture/blank", Anchor.MID_MID);
     
      // Setup position & rotation
      SetupSprite(mSprite);

      // Scale factor setup
      ScaleFactor = scaleFactor;

      // Setting up collision body & geometry
      SetupPhysics(PhysicsHelper.PhysicsType.RECTANGLE, PhysicsHelper.CollideType.STATIC, 1.0f, 1.0f);

      // Position & rotation setup
      Position = position;
      Rotation = rotation;

      // Only Visible is cleared here, while the body and geometry stay as SetupPhysics created
      // them.
      Visible = false;
    }

    public WallInvis(PropsData data)
      : base(EntityType.WALL_INVIS)
    {
      FromData("./texture/blank", data);

      // The same hiding is applied after FromData, so walls loaded from data are invisible too.
      Visible = false;
    }
  }
}
