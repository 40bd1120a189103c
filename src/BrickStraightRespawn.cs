/*
 * Defines a falling brick prop with the straight respawn-brick texture. It has the same behaviour
 * and score as the curved variant, and differs only in its texture and entity type.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics;

using BRABEDOR.Framework;
using BRABEDOR.Screens;


namespace BRABEDOR
{
  public class BrickStraightRespawn : FallingRectPropBase
  {
    const string TextureName = "./texture/props/brick_respawn_straight";
    private const uint mTargetScore = 50;
   
    public BrickStraightRespawn(Vector2 position, Vector2 scaleFactor, float rotation)
      : base(position, scaleFactor, rotation, EntityType.BRICK_STRAIGHT_RESPAWN, TextureName)
    {
      // The inherited mScore is set after the base constructor runs, identically in both
      // constructors.
      mScore = mTargetScore;
    }

    public BrickStraightRespawn(PropsData data)
      : base(data, EntityType.BRICK_STRAIGHT_RESPAWN, TextureName)
    {
      mScore = mTargetScore;
    }
  }
}
