using System;
using Microsoft.Xna.Framework;

namespace BRABEDOR.Framework
{
    /// <summary>
    /// Easing curves. The float forms take (time, begin, change, duration) and return begin at
    /// time 0 and begin + change at time = duration. The Vector2 forms take the end position
    /// instead of the change, as NotificationSystem passes absolute positions.
    /// </summary>
    public static class MotionTweener
    {
        /// <summary>
        /// How far the back curves overshoot (about 10%).
        /// </summary>
        private const float mOvershoot = 1.70158f;

        #region Back

        public static float EaseInBack(float t, float begin, float change, float duration)
        {
            t /= duration;
            return change * t * t * ((mOvershoot + 1f) * t - mOvershoot) + begin;
        }

        public static float EaseOutBack(float t, float begin, float change, float duration)
        {
            t = t / duration - 1f;
            return change * (t * t * ((mOvershoot + 1f) * t + mOvershoot) + 1f) + begin;
        }

        public static float EaseInOutBack(float t, float begin, float change, float duration)
        {
            // The overshoot is scaled so each half overshoots as far as the single curves do.
            float s = mOvershoot * 1.525f;
            t /= duration * 0.5f;
            if (t < 1f)
            {
                return change * 0.5f * (t * t * ((s + 1f) * t - s)) + begin;
            }

            t -= 2f;
            return change * 0.5f * (t * t * ((s + 1f) * t + s) + 2f) + begin;
        }

        public static Vector2 EaseInBack(float t, Vector2 begin, Vector2 end, float duration)
        {
            return begin + (end - begin) * EaseInBack(t, 0f, 1f, duration);
        }

        public static Vector2 EaseOutBack(float t, Vector2 begin, Vector2 end, float duration)
        {
            return begin + (end - begin) * EaseOutBack(t, 0f, 1f, duration);
        }

        #endregion

        #region Circular

        public static float EaseInCirc(float t, float begin, float change, float duration)
        {
            t /= duration;
            return -change * ((float)Math.Sqrt(1f - t * t) - 1f) + begin;
        }

        public static float EaseOutCirc(float t, float begin, float change, float duration)
        {
            t = t / duration - 1f;
            return change * (float)Math.Sqrt(1f - t * t) + begin;
        }

        #endregion
    }
}
