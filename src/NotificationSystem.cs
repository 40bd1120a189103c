/*
 * Shows short two-line notifications that slide up from below the screen into one of seven stacked
 * slots, hold there, then slide off to the right. Init must run before AddNotification, because
 * Init creates the list and loads the font and window texture; Update and Draw do nothing until it
 * has run. AddNotification gives each new message a slot and end position, Update advances and
 * expires notifications, and Draw renders the window with both text lines placed relative to each
 * notification's current position.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BRABEDOR.Screens;

namespace BRABEDOR
{
    /// <summary>
    /// Class to handle the display of notification that sites at the bottom of the screen.
    /// </summary>
    public class NotificationSystem
    {
        /// <summary>
        /// Each notification runs through three phases as mDuration counts down from 4000 in units
        /// of dt. For the first 500 it eases from mStart to EndPos, for the middle 3000 it holds at
        /// EndPos, and for the last 500 it eases from EndPos to mEnding, after which the system
        /// removes it.
        /// </summary>
        protected class Notification
        {
            private static float mTargetTime = 4000.0f;

            public string mTopString;
            public string mBottomString;
            public float mDuration;

            public Vector2 EndPos
            {
                get { return mEndPos; } 
                // Setting the end slot also fixes the exit point at the same height with an x of
                // 1536, so the notification leaves by moving straight right from its slot.
                set 
                { 
                    mEndPos = value;
                    mEnding.X = 1536;
                    mEnding.Y = value.Y;
                }
            }

            private Vector2 mEndPos;
            private static Vector2 mStart = new Vector2(1024, 864);
            private Vector2 mEnding = new Vector2();

            public Vector2 mPosition;

            private bool mAudioOnce;

            public Notification()
            {
                // This starting position is overwritten by the first Update, which computes the
                // position from the current phase.
                mPosition = new Vector2(
                    Framework.Camera.Instance.ViewportSize.X * 0.5f,
                    Framework.Camera.Instance.ViewportSize.Y - 150);

                mDuration = mTargetTime;
                mAudioOnce = true;
            }

            public void Update(float dt)
            {
                // The sound plays on the first Update rather than on creation, so a notification
                // queued beyond the seven that Update advances stays silent until it moves into
                // the first seven.
                if (mAudioOnce)
                {
                    Framework.Sound.Instance.PlayCue("menu", "notification_sfx");
                    mAudioOnce = false;
                }

                mDuration -= dt;
                if (mDuration >= 3500)
                {
                    // Elapsed time in the entry phase is 4000 minus mDuration; for example, after
                    // 200 of dt, mDuration is 3800 and the ease is at 200 of 500.
                    mPosition = Framework.MotionTweener.EaseOutBack(
                        -(mDuration - mTargetTime), mStart, mEndPos, 500);
                }
                else if (mDuration >= 500)
                {
                    mPosition = mEndPos;
                }
                else
                {
                    // Elapsed time in the exit phase is 500 minus mDuration; at an mDuration of
                    // 300 the ease is 200 of 500 toward mEnding.
                    mPosition = Framework.MotionTweener.EaseInBack(
                        500.0f - mDuration, mEndPos, mEnding, 500);
                }
            }
        }

        private const float mBottomTextScale = 0.8f;
        private const float mMoveSpeed = 1.0f;
        private bool mInit = false;
        private static NotificationSystem mInstance = null;
        private SpriteFont mFont;
        private Texture2D mNotificationWindow;
        private Vector2 mNotificationOrigin;
        private int mCurrentSlot;
        List<Notification> mNotification;
        private Color mColor = Color.White;
        private int mDisplaySlot = 1;
        
        /// <summary>
        /// Slot 0 is the lowest, and each higher slot sits 84 pixels higher, up to slot 6 at 106.
        /// </summary>
        private Vector2[] mDisplayLocation = {
            new Vector2(1024, 610),
            new Vector2(1024, 526),
            new Vector2(1024, 442),
            new Vector2(1024, 358),
            new Vector2(1024, 274),
            new Vector2(1024, 190),
            new Vector2(1024, 106)
        };

        // Offset to make up for the new background (offet allocated in the time of mismatching art assets and 
        // programmer's code). To adjust, just change the article numbers in the vector2 constructor below.
        private static Vector2 mTopTextOffset = new Vector2(-180, -38);
        private static Vector2 mBottomTextOffset = new Vector2(-180, 0);
        private static Vector2 mTextBoxScale = new Vector2(1f, 1f);

        /// <summary>
        /// Created on first access, and the private constructor keeps this the only instance.
        /// </summary>
        public static NotificationSystem Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new NotificationSystem();
                }
                return mInstance;
            }
        }

        private NotificationSystem()
        {
        }

        public void Init()
        {
            if (!mInit)
            {
                mNotification = new List<Notification>();
                mFont = ScreenManager.Instance.Content.Load<SpriteFont>("./font/bell");
                mNotificationWindow = ScreenManager.Instance.Content.Load<Texture2D>("./texture/interface/notification");
                // Half the texture size, so the window is drawn centred on the notification's
                // position and the text offsets are measured from that centre.
                mNotificationOrigin = new Vector2(mNotificationWindow.Width >> 1, mNotificationWindow.Height >> 1);
                mInit = true;
            }
        }

        public void AddNotification(string msg1, string msg2)
        {
            Notification notification = new Notification();
            notification.mTopString = msg1;
            notification.mBottomString = msg2;

            // start it off on a new slot.
            if (mNotification.Count > 0)
            {
                // Takes the next slot in the cycle 0 to 6, so with no pause in between, the eighth
                // message reuses slot 0 even if the first is still showing there.
                mCurrentSlot = mDisplaySlot;
                mDisplaySlot ++;
                if (mDisplaySlot > 6)
                {
                    mDisplaySlot = 0;
                }
            }
            else
            {
                // With nothing on screen, the message takes the bottom slot and the next one is
                // queued for slot 1.
                mCurrentSlot = 0;
                mDisplaySlot = 1;
            }

            notification.EndPos = mDisplayLocation[mCurrentSlot];
            mNotification.Add(notification);
        }

        public void Update(float deltaTime)
        {
            if (!mInit)
                return;

            // Only the first seven notifications in the list are advanced; later ones keep their
            // full duration until earlier ones expire.
            for (int i = 0; i < mNotification.Count && i < 7; ++i)
            {
                mNotification[i].Update(deltaTime);
                if (mNotification[i].mDuration <= 0)
                {
                    mNotification.RemoveAt(i);
                    // Stepping back after RemoveAt makes the loop visit the notification that
                    // shifted into index i within the same frame.
                    --i;
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (!mInit)
                return;

            // SaveState makes End restore the device state this batch changed, so notifications
            // drawn over other screens leave those screens' settings intact.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);

            // Draws the same first seven that Update advances, so any further queued notifications
            // stay hidden.
            for (int i = 0; i < mNotification.Count && i < 7; ++i)
            {
                spriteBatch.Draw(mNotificationWindow, 
                    mNotification[i].mPosition, 
                    null, 
                    Color.White, 
                    0.0f, 
                    mNotificationOrigin, 
                    mTextBoxScale, 
                    SpriteEffects.None, 
                    0);

                spriteBatch.DrawString(mFont,
                    mNotification[i].mTopString,
                    mNotification[i].mPosition + mTopTextOffset,
                    Color.Black,
                    0.0f,
                    Vector2.Zero,
                    1.0f,
                    SpriteEffects.None,
                    0);

                // The bottom line is drawn at 0.8 scale, 38 pixels below the top line.
                spriteBatch.DrawString(mFont,
                    mNotification[i].mBottomString,
                    mNotification[i].mPosition + mBottomTextOffset,
                    Color.Black,
                    0.0f,
                    Vector2.Zero,
                    mBottomTextScale,
                    SpriteEffects.None,
                    0);
            }

            spriteBatch.End();
        }

    }
}
