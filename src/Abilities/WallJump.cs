using System;
using System.Linq;
using Microsoft.Xna.Framework;

using BRABEDOR.Tricksystem;
using BRABEDOR.Tricksystem.Tricks;


namespace BRABEDOR.Abilities
{
  public class WallJump : Ability
  {
    const float mWallJumpMaxTime = 1000.0f; // Wall jump maximum time

    bool mActivated;  // Ability currently activated

    bool mWallJump;   // Wall jump flag
    float mWallJumpDuration;  // Wall jump duration

    public WallJump(Character parent)
      : base(parent)
    {
      mWallJump = false;
      mWallJumpDuration = 0.0f;
    }

    public override void Activate(InputState input)
    {
      mActivated = true;
    }


    public override void Update(float dt)
    {
      // Fires once per wall contact. mWallJump blocks repeats until the 1000 ms window ends, and
      // Wall is cleared below.
      if (mActivated && mParent.Wall != null && !mWallJump)
      {
        mWallJumpDuration = 0.0f;

        // Set up wall jump flag when jump from the wall
        mWallJump = true;
        mParent.SwitchToRightPose("Ball");

        // Mostly upward with a 0.3 push away from the wall. With a zero normal this is (0, -1).
        Vector2 force = (mParent.WallNormal) * 0.3f - Vector2.UnitY;
        force.Normalize();
        // in case the direction cannot be normalized, use a fallback direction
        if (float.IsNaN(force.X))
          force = Vector2.One;

        // Existing forces are cleared so the launch velocity is not mixed with them.
        mParent.CurrentRagdoll.ClearForce();

        mParent.CurrentRagdoll.ApplyLinearVelocity(force * 5000.0f);

        // Cause impact
        mParent.Wall.Jump();

        // Reset wall normal & wall body
        mParent.WallNormal = Vector2.Zero;
        // Cleared after Jump() so a later frame cannot reuse the same wall.
        mParent.Wall = null;

        // Tricks counter
        TricksWallJumper.Instance.WallJumped();
      }

      // Holds the Ball pose for 1000 ms after the jump before ending it.
      if (mWallJump)
      {
        mWallJumpDuration += dt;
        if (mWallJumpDuration > mWallJumpMaxTime)
        {
          mWallJump = false;
          mWallJumpDuration = 0.0f;
          mParent.EndPose();
        }
      }
    }


    public override void Deactivate()
    {
      mActivated = false;
    }

  }
}
