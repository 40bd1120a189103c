/*
 * Implements a rectangular prop that stays static until a ragdoll hits it fast enough. It then
 * becomes a dynamic body that falls, and once it has moved far enough from its start it fades out,
 * then hides and disables its body and collision. Both constructors record the starting pose, so
 * Reset can restore the untouched, static, fully opaque state.
 */
using System;using FarseerGames.FarseerPhysics.Collisions;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics;
using Microsoft.Xna.Framework.Graphics;

using BRABEDOR.Framework;
using BRABEDOR.Screens;

namespace BRABEDOR
{
  public abstract class FallingRectPropBase : Props
  {
    /// <summary>
    /// Compared against the length of the ragdoll root body's linear velocity, so the ragdoll must
    /// be moving faster than 200 to trigger a drop.
    /// </summary>
    protected const int mMinImpactVelocity = 200;
    /// <summary>
    /// Alpha lost per millisecond: fading from 1.0 to 0 takes 1.0 / 0.0025 = 400 ms.
    /// </summary>
    protected const float mFadeSpeed = 0.0025f;
    protected const float mFallDistance = 200.0f;

    protected Vector2 mOriginalPosition;
    protected float mOriginalRotation;
    protected bool mFade;
    protected bool mDropFlag;
    protected float mTransitionAlpha = 1.0f;

    // Constructor
    public FallingRectPropBase(Vector2 position, Vector2 scaleFactor, float rotation, EntityType type, string textureName)
      : base(type, scaleFactor, textureName)
    {
      // Setting up collision body & geometry
      SetupPhysics(PhysicsHelper.PhysicsType.RECTANGLE, PhysicsHelper.CollideType.STATIC, 1.0f, 1.0f);

      // Position & rotation setup
      Position = position;
      Rotation = rotation;

      mOriginalPosition = position;
      mOriginalRotation = rotation;
    }

    // Constructor
    public FallingRectPropBase(PropsData data, EntityType type, string textureName)
      : base(type)
    {
      FromData(textureName, data);

      // Captured only after FromData has applied the stored pose, so Reset returns to the data's
      // placement.
      mOriginalPosition = Position;
      mOriginalRotation = Rotation;
    }

    // Reset parameters
    public override void Reset()
    {
      base.Reset();

      // Reset position & rotation
      Position = mOriginalPosition;
      Rotation = mOriginalRotation;

      // Reset physics body status
      mBody.IsStatic = true;

      // Reset visibility
      Visible = true;
      mBody.Enabled = true;
      mGeom.CollisionEnabled = true;

      // Reset fade out
      mFade = false;

      // Reset drop flag
      mDropFlag = false;
      mTransitionAlpha = 1.0f;
      TintColor = Utility.WhiteAlpha(mTransitionAlpha);
    }

    // Update function
    public override void Update(float elapsedMilliseconds)
    {
      // Check fade out & destroyed or not
      if (mDropFlag)
      {
        // Fading starts only after the body has moved more than 200 units along positive Y from
        // where it started.
        if (Position.Y > (mOriginalPosition.Y + mFallDistance))
          mFade = true;

        if (mFade)
        {
          mTransitionAlpha -= mFadeSpeed * elapsedMilliseconds;
          // Clamped at zero, and only then are drawing, body and collision switched off, so the
          // prop stays collidable while it fades.
          if (mTransitionAlpha < 0.0f)
          {
            mTransitionAlpha = 0.0f;

            // Fade out finished, set object unvisible
            Visible = false;
            mBody.Enabled = false;
            mGeom.CollisionEnabled = false;
          }

          TintColor = Utility.WhiteAlpha(mTransitionAlpha);
        }
      }

      base.Update(elapsedMilliseconds);
    }

    // Collision callback
    public override void PropCollideCallback(Geom geometry1, Geom geometry2, ContactList contactList)
    {
      if (geometry2.Tag is BodyTag)
      {
        Ragdoll ragdoll = ((BodyTag)geometry2.Tag).mRagDoll;

        // Drop the prop when the ragdoll hits it fast enough
        if (ragdoll.GetRootBody().LinearVelocity.Length() > mMinImpactVelocity && !Hit && mBody.IsStatic)
        {
          mBody.IsStatic = false;
          mDropFlag = true;
        }

        // Reset on every ragdoll contact, even ones too slow to drop the prop.
        mHitDuration = 0.0f;
      }

      base.PropCollideCallback(geometry1, geometry2, contactList);
    }
  }
}
