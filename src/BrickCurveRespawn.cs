/*
 * Defines a falling brick prop with the curved respawn-brick texture. All dropping, fading and
 * resetting comes from FallingRectPropBase, and the two constructors differ only in taking
 * explicit placement or a PropsData record.
 */
using System;using BRABEDOR.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics;

using BRABEDOR.Screens;


namespace BRABEDOR
{
  public class BrickCurveRespawn : FallingRectPropBase
  {
    const string mTextureName = "./texture/props/brick_respawn_curve";
    private const uint mTargetScore = 50;

    public BrickCurveRespawn(Vector2 position, Vector2 scaleFactor, float rotation)
      : base(position, scaleFactor, rotation, EntityType.BRICK_CURVE_RESPAWN, mTextureName)
    {
      // Both constructors assign the same inherited mScore after the base constructor, so either
      // construction path carries 50.
      mScore = mTargetScore;
    }


    public BrickCurveRespawn(PropsData data)
      : base(data, EntityType.BRICK_CURVE_RESPAWN, mTextureName)
    {
      mScore = mTargetScore;
    }
  }
}
