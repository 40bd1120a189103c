using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using BRABEDOR.Screens;

namespace BRABEDOR.Framework
{
  /// <summary>
  /// Singleton camera holding a view matrix built from position, scale and rotation. Position is
  /// clamped so the view never shows past the map edges at the current scale.
  /// </summary>
  public class Camera
  {
    /// <summary>
    /// Flags that can be combined: POSITION_SCALE is POSITION | SCALE, and the ease code tests each
    /// bit separately.
    /// </summary>
    public enum CameraEaseMode
    {
      EASE_MODE_NONE              = 0x0,
      EASE_MODE_POSITION          = 0x1,
      EASE_MODE_SCALE             = 0x2,
      EASE_MODE_POSITION_SCALE    = 0x3
    }

    /// <summary>
    /// Beyond this distance from the unclamped position, the camera is pulled so the target sits no
    /// farther than this behind.
    /// </summary>
    private const float mMaxLagDistance = 150.0f;
    private const float mLagRatio = 0.01f;

    private static Camera mInstance;
    private bool mInit = false;
    private float mMinX, mMaxX, mMinY, mMaxY;

    public static Camera Instance
    {
      get
      {
        if (mInstance == null)
          mInstance = new Camera();

        return mInstance;
      }
    }

    // Variables that related to camera matrix & transformation control
    private Matrix mCameraMatrix; // Camera matrix
    private float mScaleSpeed; // Camera matrix scale offset
    private float mScaleUpperLimit, mScaleLowerLimit; // Camera matrix scale limits
    private Vector2 mPosition, mNoWrapPosition; // Camera matrix translation
    private float mScale; // Camera matrix custom scale
    private float mRotation; // Camera matrix rotation

    private Vector2 mViewportSize; // The size to the viewport
    private Vector2 mViewportMidPoint; // The middle point of the viewport

    // Variables related to the tracked position offset to give a feeling of recovery
    // as the camera will cover back the player last velocity offset (affected with lag)
    // once the player slows down
    private Vector2 mTrackedPositionOffset = Vector2.Zero;
    private Vector2 mTrackedPreviousPositionOffset = Vector2.Zero;

    // Variables related to easing transition
    private float mEaseTotalElapsedTime;
    private float mEaseDuration;
    private float mEaseTimeStep;

    // Variables related to easing transition's start value
    private Vector2 mEaseBeginPosition;

    // Variables related to easing transition's final value
    private Vector2 mTargetPosition;

    // Variables related to easing transition's calculation
    private Vector2 mEaseTotalTranslation;

    // Variables related to control the easing transition
    private CameraEaseMode mEaseMode;

    // Variables related to easing transition's final value
    private float mTargetScale;

    // Variables related to easing transition's start value
    private float mEaseBeginScale;

    // Variables related to easing transition's calculation
    private float mEaseTotalScaleDiff;

    private Camera()
    {

    }

    public Matrix CameraMatrix
    {
      get { return mCameraMatrix; }
    }

    public float ScaleSpeed
    {
      get { return mScaleSpeed;  }
      set { mScaleSpeed = value; }
    }

    public float ScaleUpperLimit
    {
      get { return mScaleUpperLimit;  }
      set { mScaleUpperLimit = value; }
    }

    public float ScaleLowerLimit
    {
      get { return mScaleLowerLimit;  }
      set { mScaleLowerLimit = value; }
    }

    public float ScaleGameLowerLimit
    {
      get {
          // Never below 0.6, even when the map-fit lower limit is smaller.
          return mScaleLowerLimit >= 0.6f ? mScaleLowerLimit : 0.6f; }
     }

    public Vector2 Position
    {
      get { return mPosition; }
    }

    public Vector2 PositionWrap
    {
      set
      {
        // The unclamped value is kept so that lag follows the real target rather than the clamped
        // edge.
        mNoWrapPosition = value;
        mPosition = value;

        // When the map is narrower than the view, min is greater than max and the max check wins.
        if (mPosition.X < mMinX)
          mPosition.X = mMinX;

        if (mPosition.X > mMaxX)
          mPosition.X = mMaxX;

        if (mPosition.Y < mMinY)
          mPosition.Y = mMinY;

        if (mPosition.Y > mMaxY)
          mPosition.Y = mMaxY;

        UpdateMatrix();
      }
    }

    public float Scale
    {
      get { return mScale; }
      set
      {
        mScale = value;

        // Clamping tests the incoming value, so if the lower limit exceeds the upper limit the
        // upper limit wins.
        if (value < ScaleLowerLimit)
          mScale = ScaleLowerLimit;

        if (value > ScaleUpperLimit)
          mScale = ScaleUpperLimit;

        // Update wrap boundaries
        UpdateMinMax();

        UpdateMatrix();
      }
    }

    public float Rotation
    {
      get { return mRotation; }
      set
      {
        mRotation = value;
        UpdateMatrix();
      }
    }

    public Vector2 ViewportSize
    {
      get { return mViewportSize; }
    }

    public Vector2 ViewportMidPoint
    {
      get { return mViewportMidPoint; }
    }

    public bool IsEasing
    {
      get { return mEaseMode != CameraEaseMode.EASE_MODE_NONE; }
    }

    // Initialize camera parameters once
    public void Init()
    {
      // Viewport size is read only on the first call, so later viewport changes are not picked up.
      if (!mInit)
      {
        mViewportSize = new Vector2(
          ScreenManager.Instance.GraphicsDevice.Viewport.Width,
          ScreenManager.Instance.GraphicsDevice.Viewport.Height);

        mViewportMidPoint = new Vector2(
          ScreenManager.Instance.GraphicsDevice.Viewport.Width / 2,
          ScreenManager.Instance.GraphicsDevice.Viewport.Height / 2);

        mPosition = Vector2.Zero;
        mRotation = 0.0f;
        mScale = 1.0f;

        ScaleSpeed = 0.005f;
        ScaleUpperLimit = 1.0f;
        ScaleLowerLimit = 0.6f;

        Reset();

        mInit = true;
      }
    }

    public void Reset()
    {
        mPosition = mViewportMidPoint;
        mRotation = 0.0f;
        // Lowest zoom at which the map fills the viewport width. For example, an 800 wide viewport
        // on a 2000 wide map gives 0.4.
        ScaleLowerLimit  = (float)ScreenManager.Instance.GraphicsDevice.Viewport.Width / ThemeManager.Instance.MapWidth;
        // Setting Scale after the lower limit also refreshes the clamp bounds for the new map.
        Scale = 1.0f;

        UpdateMatrix();
    }

    public void SetLagWrapPosition(Vector2 position)
    {
      Vector2 distVector = position - mNoWrapPosition;

      Vector2 newCameraPosition;
      
      // Inside the lag radius the camera moves only 1% of the gap per call. Outside it, the excess
      // beyond 150 is also added, so a gap of 200 moves 2 + 50 = 52.
      if (distVector.LengthSquared() > (mMaxLagDistance * mMaxLagDistance))
      {
        // have to layer the distance vector to maxLagDistance capped then add onto noWrapPosition
        float vLength = (float)Math.Sqrt(distVector.LengthSquared()) - mMaxLagDistance;
        
        // Compute the offset vector
        Vector2 offsetVector = distVector;
        offsetVector.Normalize();

        // Fix condition, when the distance vector is later abnormal (NaN), assigned to zero vector
        if (float.IsNaN(offsetVector.X) || float.IsNaN(offsetVector.Y))
          offsetVector = Vector2.Zero;

        newCameraPosition = mNoWrapPosition + distVector * mLagRatio + offsetVector * vLength;
      }
      else
      {
        newCameraPosition = mNoWrapPosition + distVector * mLagRatio;
      }

      // Feeds back into itself divided by 30, so a steady offset o settles near o/29 and decays
      // toward zero once cleared.
      mTrackedPreviousPositionOffset.X = (mTrackedPreviousPositionOffset.X + mTrackedPositionOffset.X) / 30.0f;
      mTrackedPreviousPositionOffset.Y = (mTrackedPreviousPositionOffset.Y + mTrackedPositionOffset.Y) / 30.0f;

      newCameraPosition.X += mTrackedPreviousPositionOffset.X;
      newCameraPosition.Y += mTrackedPreviousPositionOffset.Y;
      
      // Setting the position with wrap function
      PositionWrap = newCameraPosition;
      UpdateMatrix();
    }

    public void SetTrackedPositionOffset(Vector2 offset)
    {
      mTrackedPositionOffset = offset;
    }

    

    public void OffTrackedPositionOffset()
    {
      mTrackedPositionOffset = Vector2.Zero;
    }

    public void SetTargetPosition(Vector2 targetPosition)
    {
      mTargetPosition = targetPosition;
    }

    public void SetTargetScale(float targetScale)
    {
      mTargetScale = targetScale;
    }

    /// <summary>
    /// Requires SetTargetPosition and/or SetTargetScale first. Differences are doubled because each
    /// half of the curve covers half the total change.
    /// </summary>
    public void SetQuadraticEase(float duration, CameraEaseMode easeMode)
    {
      mEaseMode = easeMode;

      if ((mEaseMode & CameraEaseMode.EASE_MODE_POSITION) != 0)
      {
        mEaseBeginPosition = Position;
        mEaseTotalTranslation =  2.0f * (mTargetPosition - mEaseBeginPosition);
      }
      
      if ((mEaseMode & CameraEaseMode.EASE_MODE_SCALE) != 0)
      {
        mEaseBeginScale = Scale;
        mEaseTotalScaleDiff = 2.0f * (mTargetScale - mEaseBeginScale);
      }

      mEaseDuration = duration;
      mEaseTotalElapsedTime = 0.0f;
      // Never read by UpdateEase. A zero duration gives infinity here.
      mEaseTimeStep = 10.0f / mEaseDuration;
    }

    public void UpdateEase(float elapsedTime)
    {
      mEaseTotalElapsedTime += elapsedTime;

      // If the elpased time is over the duration, stop the easing mode
      float percentage = mEaseTotalElapsedTime / mEaseDuration;
      // Once past the duration the ease stops without snapping to the target, so the last applied
      // frame is the final value.
      if (percentage > 1.0f)
      {
        mEaseMode = CameraEaseMode.EASE_MODE_NONE;
        return;
      }

      // Calculate position & scale using quadratic ease
      if (percentage < 0.5)
      {
        if ((mEaseMode & CameraEaseMode.EASE_MODE_SCALE) != 0)
        {
          Scale = mEaseTotalScaleDiff * percentage * percentage + mEaseBeginScale;
        }

        if ((mEaseMode & CameraEaseMode.EASE_MODE_POSITION) != 0)
        {
          PositionWrap = mEaseTotalTranslation * percentage * percentage + mEaseBeginPosition;
        }
      }
      else
      {
        if ((mEaseMode & CameraEaseMode.EASE_MODE_SCALE) != 0)
        {
          Scale = -mEaseTotalScaleDiff * ((1.0f - percentage) * (1.0f - percentage) - 0.5f) + mEaseBeginScale;
        }

        if ((mEaseMode & CameraEaseMode.EASE_MODE_POSITION) != 0)
        {
          PositionWrap = -mEaseTotalTranslation * ((1.0f - percentage) * (1.0f - percentage) - 0.5f) + mEaseBeginPosition;
        }
      }
    }

    private void UpdateMatrix()
    {
      // Scale about the origin, then offset so the world point at mPosition lands on the viewport
      // centre.
      mCameraMatrix = Matrix.CreateScale(mScale, mScale, 0) * Matrix.CreateRotationZ(mRotation) *
                      Matrix.CreateTranslation(mViewportMidPoint.X - mPosition.X * mScale, mViewportMidPoint.Y - mPosition.Y * mScale, 0);
    }

    private void UpdateMinMax()
    {
      // Half the viewport in world units. For example, a midpoint X of 400 at scale 0.5 keeps the
      // camera X between 800 and MapWidth - 800.
      float invScale = 1.0f / mScale;
      mMinX = mViewportMidPoint.X * invScale;
      mMaxX = ThemeManager.Instance.MapWidth - (mViewportMidPoint.X * invScale);
      mMinY = mViewportMidPoint.Y * invScale;
      mMaxY = ThemeManager.Instance.MapHeight - (mViewportMidPoint.Y * invScale);
    }
  }
}
