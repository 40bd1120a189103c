/*
 * Defines a prop that accepts input only while it was recently on screen, and a missile built on
 * it that flies straight, carries a grabber arm aimed at the first character, and can be ridden.
 * Each Update first refreshes activation from IsDrawn, then Bullet moves, ages, flashes and drives
 * the arm. HandleInput only starts a grab when the button is pressed within reach, and steers once
 * the character is inside. grabBody and releaseBody begin and end a ride, and share the slider
 * joint, the character's Grabbing reference, the sound cues and the camera state. The life timer
 * or a collision ends the missile through explode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Enums;
using BRABEDOR.Framework;
using BRABEDOR.Screens;
using BRABEDOR.Particles;
using BRABEDOR.Tricksystem.Tricks;

namespace BRABEDOR
{
    /// <summary>
    /// Bullet's HandleInput returns at once when IsActivated is false, so input reaches this prop
    /// only while it is activated.
    /// </summary>
    public abstract class ControllableProp : Props
    {
        protected const int mDeactivateDuration = 100; // ms

        /// <summary>
        /// Milliseconds since the prop was last drawn, counted only while activated.
        /// </summary>
        protected float mDeactivateCounter;
        private bool mIsActivated;

        public bool IsActivated
        {
            get { return mIsActivated; }
        }

        public ControllableProp(EntityType type) : base(type) { }
        public ControllableProp(EntityType type, Vector2 scaleFactor, string textureName)
            : base(type, scaleFactor, textureName) { }

        public override void Reset()
        {
            base.Reset();
            mDeactivateCounter = 0.0f;
            mIsActivated = false;
        }

        /// <summary>
        /// A drawn prop re-registers itself and zeroes the counter every frame, so the counter
        /// grows only after it leaves the screen. Example: with 16 ms frames, the drawn frame ends
        /// at 16 and the sixth unseen frame reaches 112, which is past 100 and clears the flag.
        /// </summary>
        public override void Update(float elapsedMilliseconds)
        {
            // Add bullet to list of active controllable props
            if (IsDrawn)
            {
                EntitiesManager.AddActiveControllableProp(this);
                mIsActivated = true;
                mDeactivateCounter = 0.0f;
            }

            if (mIsActivated)
            {
                // Deactivate after some time
                mDeactivateCounter += elapsedMilliseconds;
                if (mDeactivateCounter > mDeactivateDuration)
                {
                    mDeactivateCounter = 0.0f;
                    mIsActivated = false;
                }
            }

            base.Update(elapsedMilliseconds);
        }

        public abstract void HandleInput(InputState input);
    }

    /// <summary>
    /// Speeds are units per millisecond and timers are milliseconds, because every Update scales by
    /// elapsedMilliseconds.
    /// </summary>
    public class Bullet : ControllableProp
    {
        static Color mExplodeTint = Color.Red;
        /// <summary>
        /// These textures and origins are static, so all instances share them. The first
        /// constructed Bullet loads them, found by mHandExtension still being null.
        /// </summary>
        static Texture2D mHandExtension = null;
        static Texture2D mHandOpenTexture = null;
        static Texture2D mHandCloseTexture = null;
        /// <summary>
        /// setHandLength subtracts this from every requested length, so mHandLength holds the arm
        /// alone, without the hand.
        /// </summary>
        static int mHandTextureLength = 0;
        static Texture2D mOverlay = null;

        public const string TextureName = "./texture/props/missile/missile";

        const float mSmokeTime = 1000.0f;

        /// <summary>
        /// Starting speed. Each millisecond of riding adds mSpeedUpRate until the speed reaches
        /// mMaxSpeed.
        /// </summary>
        public const float mMinSpeed = 0.1f;
        /// <summary>
        /// Also used in Update as the angular-velocity threshold above which spin is damped.
        /// </summary>
        const float mSpeedUpRate = 0.01f * 1.0f;
        const float mMaxSpeed = 0.4f;

        /// <summary>
        /// The last 2500 ms of this lifetime drive the red flashing in Update.
        /// </summary>
        public const float mLifeTime = 12500.0f;

        const float mCamScale = 0.75f;

        /// <summary>
        /// Passed to SetupPhysics, and also used as the rate per millisecond at which the slider
        /// joint's Max shrinks while reeling in.
        /// </summary>
        const float mPullSpeed = 0.8f;

        // Hand length constants
        float mHandLength = 0;
        /// <summary>
        /// Resting reach of the arm. mMinGrabDist is the gap that counts as reaching the character,
        /// and the distance the idle arm stops short of it.
        /// </summary>
        const float mMinHandLength = 150.0f;
        const float mMinGrabDist = 20.0f;

        const float mHandSpeed = 5.0f;

        /// <summary>
        /// Serves twice: as the radius within which HandleInput starts a grab, and as the arm
        /// length at which extension gives up.
        /// </summary>
        const float mMaxStretchDistance = 250f;

        // Grabber hand scale and offset
        static Vector2 mGrabberOffset;
        static Vector2 mHandExtensionOrigin = Vector2.Zero;
        static Vector2 mHandOpenOrigin = Vector2.Zero;
        static Vector2 mHandCloseOrigin = Vector2.Zero;
        static Vector2 mOverlayOrigin = Vector2.Zero;

        // Speed
        float mSpeed = mMinSpeed;
        // Firing direction
        Vector2 mDirection;
        /// <summary>
        /// Lets Update rebuild mDirection only when Rotation has actually changed.
        /// </summary>
        float mPrevRotation;
        // Angle of rotation of grabber arms
        float mAngle;

        // Hand is opened otherwise
        bool mHandClosed;

        /// <summary>
        /// Cleared by explode and Dispose. HandleInput refuses new grabs once it is false.
        /// </summary>
        bool mAlive;
        public bool IsAlive { get { return mAlive; } }
        /// <summary>
        /// Advances only while mIsCountLife is set. CollideCallback and the first grab rewrite it.
        /// </summary>
        float mLifeCounter;
        float mSmokeCounter;

        /// <summary>
        /// Half the missile width behind its centre. It is rotated by Rotation at each emission.
        /// </summary>
        Vector2 mSmokeOffset;

        // Release button
        bool mReleasedButton = true;

        // Grabbing
        Vector2 mGrabScaleFactor = Vector2.One;
        /// <summary>
        /// Only Y is changed, by setHandLength, to stretch the arm texture.
        /// </summary>
        Vector2 mHandScale = Vector2.One;
        uint mStretchSound;
        Ragdoll mRagDoll;
        SliderJoint mSliderJoint;
        /// <summary>
        /// mIsInsideBullet becomes true once the joint has fully reeled the character in.
        /// mIsCountLife gates the life counter.
        /// </summary>
        bool mIsInsideBullet;
        bool mIsCountLife;

        /// <summary>
        /// The first grab restarts the full lifetime and clears any flash tint.
        /// </summary>
        bool mIsFirstGrab = true;

        /// <summary>
        /// Sound cue handles, where 0 means no cue is playing: one for riding, one for the
        /// traveling loop.
        /// </summary>
        uint mPlayCueNumber;
        uint mBaseCueNumber;

        public Bullet(Vector2 position, Vector2 scaleFactor, float rotation) :
            base(EntityType.BULLET, scaleFactor, TextureName)
        {
            // Category 1 colliding only with category 1 limits contacts to other geometry in that
            // category.
            SetupPhysics(PhysicsHelper.PhysicsType.RECTANGLE, PhysicsHelper.CollideType.MOVING, mPullSpeed, 1.0f);
            mGeom.CollisionCategories = CollisionCategories.Cat1;
            mGeom.CollidesWith = CollisionCategories.Cat1;

            mBody.IsStatic = false;
            // Motion is set directly from mDirection and mSpeed each frame, so gravity is switched
            // off.
            mBody.IgnoreGravity = true;

            Position = position;

            Rotation = rotation;
            mPrevRotation = rotation;

            // Load textures for grabber hand when necessary
            if (mHandExtension == null)
            {
                mGrabberOffset = new Vector2(-13.0f, 0.0f);

                mHandExtension = ScreenManager.Instance.Content.Load<Texture2D>("./texture/props/grabber/grabber_arm");
                mHandExtensionOrigin = new Vector2(mHandExtension.Width >> 1, mHandExtension.Height);

                mHandOpenTexture = ScreenManager.Instance.Content.Load<Texture2D>("./texture/props/grabber/grabber_hand_open");
                mHandOpenOrigin = new Vector2(mHandOpenTexture.Width >> 1, mHandOpenTexture.Height);

                mHandCloseTexture = ScreenManager.Instance.Content.Load<Texture2D>("./texture/props/grabber/grabber_hand_closed");
                mHandCloseOrigin = new Vector2(mHandCloseTexture.Width >> 1, mHandCloseTexture.Height);

                // Compute length of hand
                mHandTextureLength = (mHandCloseTexture.Height + mHandOpenTexture.Height) >> 2;

                mOverlay = ScreenManager.Instance.Content.Load<Texture2D>("./texture/props/grabber/foreground");
                mOverlayOrigin = new Vector2((mOverlay.Width >> 1) + 3, (mOverlay.Height - 7) >> 1);
            }

            // Arm, hands and overlay are drawn at half the missile's scale.
            mGrabScaleFactor = scaleFactor * 0.5f;
            setHandLength(mMinHandLength);

            // Unit heading taken from the firing angle. Update rebuilds it when Rotation changes.
            mDirection = new Vector2(Utility.CosRadians(rotation), Utility.SinRadians(rotation));

            Vector2 diff = EntitiesManager.CharacterList[0].Position - Position;
            // Atan2(x, -y) measures the angle clockwise from straight up, with screen Y pointing
            // down. A character directly above gives 0, and one directly to the right gives pi/2.
            // This matches the arm texture, whose origin is at the bottom centre.
            mAngle = (float)Math.Atan2(diff.X, -diff.Y);

            mLifeCounter = 0.0f;
            mSmokeCounter = 0.0f;

            mSmokeOffset = new Vector2(-Width / 2.0f, 0.0f);

            mIsInsideBullet = false;
            mIsCountLife = true;

            mIsFirstGrab = true;

            mAlive = true;

            // A new instance has no cue yet, so the traveling loop always starts here.
            if (mBaseCueNumber == 0)
            {
                mBaseCueNumber = Sound.Instance.PlayPositionalCue("game", "missile_traveling", Position);
            }
        }

        /// <summary>
        /// releaseBody runs before the cues are stopped because it can restart the traveling cue.
        /// Stopping afterwards leaves no cue playing.
        /// </summary>
        public override void Dispose()
        {
            mAlive = false;
            releaseBody();

            if (mBaseCueNumber != 0)
            {
                Sound.Instance.StopCue(mBaseCueNumber, AudioStopOptions.AsAuthored);
                mBaseCueNumber = 0;
            }

            if (mPlayCueNumber > 0)
            {
                Sound.Instance.StopCue(mPlayCueNumber, AudioStopOptions.AsAuthored);
                mPlayCueNumber = 0;
            }

            base.Dispose();
        }

        public override void Update(float elapsedMilliseconds)
        {
            base.Update(elapsedMilliseconds);

            // Smoke keeps timing even when the life count is paused.
            if (mIsCountLife)
            {
                mLifeCounter += elapsedMilliseconds;
            }
            mSmokeCounter += elapsedMilliseconds;

            // Check if life is over
            float timeRemaining = mLifeTime - mLifeCounter;
            // explode removes the missile, so the rest of the frame is skipped.
            if (timeRemaining <= 0) 
            {
                mLifeCounter = 0.0f;
                explode();
                return;
            }

            // Move forward
            Position += mDirection * mSpeed * elapsedMilliseconds;
            // The body is moved with the scripted position so physics contacts follow the missile.
            mBody.Position = Position;

            // When the missile is offscreen for more than 100 ms, it drops any rider and skips
            // effects and arm logic. It still moves and ages.
            if (!IsActivated)
            {
                releaseBody();
                return;
            }

            // Time based effects
            if (timeRemaining < 500.0f)  // flash red
            {
                // Over the last 2500 ms the tint runs in five 500 ms ramps: white to red, red to
                // white, white to red, red to white, white to red. It ends fully red at explosion.
                // Example: with 1250 ms left, this calls fadeToExplode(250, 500), so alpha is 0.5
                // and the tint is (255, 127, 127).
                fadeToExplode(timeRemaining, 500.0f);
            }
            else if (timeRemaining < 1000.0f) // return
            {
                fadeToExplode(500.0f - (timeRemaining - 500.0f), 500.0f);
            }
            else if (timeRemaining < 1500.0f) // flash for 1000 ms
            {
                fadeToExplode(timeRemaining - 1000.0f, 500.0f);
            }
            else if (timeRemaining < 2000.0f) // return
            {
                fadeToExplode(500.0f - (timeRemaining - 1500.0f), 500.0f);
            }
            else if (timeRemaining < 2500.0f) // flash for 500 ms
            {
                fadeToExplode(timeRemaining - 2000.0f, 500.0f);
            }

            // Control smoke emission
            if (mSmokeCounter > mSmokeTime)
            {
                // Smoke fires at most once per second. Offscreen intervals still reset the counter
                // without spawning.
                mSmokeCounter = 0.0f;

                // Only emit smoke particles if onscreen
                if (IsDrawn)
                {
                    ParticleManager.SpawnParticle(ParticleType.SMOKE_FOG,
                        Position + Utility.RotatePoint(mSmokeOffset, Rotation), Rotation);
                }
            }

            // Counter uneven/unbalanced rotation
            if (mBody.AngularVelocity > mSpeedUpRate || mBody.AngularVelocity < -mSpeedUpRate)
            {
                // The impulse is scaled from the current spin, so turning from contacts or the
                // joint is cancelled and the heading stays under scripted control.
                mBody.ApplyAngularImpulse(-mBody.AngularVelocity * 100.0f);
            }

            // Counter translation
            if (mBody.LinearVelocity.LengthSquared() > 1.0f)
            {
                // Any drift faster than 1 unit is pushed back, because position comes only from
                // mDirection.
                mBody.ApplyForce(-mBody.LinearVelocity * 100.0f);
            }

            if (mPrevRotation != Rotation)
            {
                // Steering in HandleInput changes Rotation. This keeps the flight direction in
                // step with it.
                mDirection.X = Utility.CosRadians(Rotation);
                mDirection.Y = Utility.SinRadians(Rotation);
                mPrevRotation = Rotation;
            }

            // Calculate angle of rotation of grabber hand
            Vector2 rot_diff = EntitiesManager.CharacterList[0].Position - Position;
            // Recomputed every frame so the arm keeps pointing at the character as both move.
            mAngle = (float)Math.Atan2(rot_diff.X, -rot_diff.Y);

            // Open grabber again
            if (mReleasedButton && mHandLength != (mMinHandLength - mHandTextureLength))
            {
                // setHandLength(mMinHandLength) stores mMinHandLength - mHandTextureLength, which
                // is the resting value tested above. Adding mHandTextureLength back cancels the
                // subtraction inside setHandLength, so a longer arm loses a tenth of its excess
                // plus 5 each frame. Example: 250 becomes 250 - 10 - 5 = 235.
                if (mHandLength > mMinHandLength)
                {
                    setHandLength(mHandLength - ((mHandLength - mMinHandLength) / 10.0f)
                        - mHandSpeed + mHandTextureLength);
                }
                else
                {
                    setHandLength(mMinHandLength);
                }
            }
            
            // Main mechanics for grabber arm
            float diff = rot_diff.Length();
            if (EntitiesManager.CharacterList[0].Grabbing == this)
            {
                // Letting go during any stage of a grab ends the ride.
                if (mReleasedButton)
                {
                    releaseBody();
                }
                else if (mSliderJoint == null)
                {
                    // Extension adds a tenth of the remaining gap plus 5 per frame. diff is
                    // rewritten here and applied by the setHandLength after the branch. Example:
                    // arm 100 and distance 200 give 100 + 10 + 5 = 115.
                    if (diff - mHandLength > mMinGrabDist)
                    {
                        // Extend hand
                        diff = mHandLength + ((diff - mHandLength) / 10.0f)
                            + mHandSpeed + mHandTextureLength;

                        // Release body if hand reaches max distance
                        if (mHandLength > mMaxStretchDistance)
                        {
                            releaseBody();
                            // Setting the released flag also lets the retraction step above shrink
                            // the arm again.
                            mReleasedButton = true;
                        }
                    }
                    else
                    {
                        // The arm is within 20 units of the character, so the joint is created.
                        grabBody();
                    }
                }
                else
                {
                    if (mIsInsideBullet)
                    {
                        // Update bullet speed when inside bullet
                        if (mSpeed < mMaxSpeed)
                        {
                            // Example: from 0.1 at 0.01 per ms, 16 ms frames give 0.26, then 0.42.
                            // The speed can end slightly above mMaxSpeed.
                            mSpeed += mSpeedUpRate * elapsedMilliseconds;
                        }
                        // rot_diff points from the missile to the character, so the negated force
                        // pulls the rider onto the missile.
                        EntitiesManager.CharacterList[0].CurrentRagdoll.ApplyForce(-rot_diff * 10.0f);

                        // The camera leads ahead along the flight direction, in proportion to the
                        // current speed.
                        Camera.Instance.SetTrackedPositionOffset(mDirection * mSpeed * elapsedMilliseconds * 50.0f);
                    }
                    else
                    {
                        setHandLength(diff);
                        if (mSliderJoint.Max > mSliderJoint.Min)
                        {
                            // Reeling in shortens the joint by 0.8 per millisecond. Example: a
                            // 200-unit joint at 16 ms frames loses 12.8 per frame and closes in
                            // about 16 frames.
                            mSliderJoint.Max -= mPullSpeed * elapsedMilliseconds;
                        }
                        else
                        {
                            // Max is clamped to Min so the joint never inverts. From then on the
                            // missile is ridden.
                            mSliderJoint.Max = mSliderJoint.Min;
                            mIsInsideBullet = true;
                            mIsCountLife = true; // Restart lifecounter
                        }
                    }
                }
                
                // Bullet length is adjusted according to the distance to you
                setHandLength(diff);
            }
            else
            {
                // When the character is near but not grabbing, the arm stops 20 units short of
                // them.
                if (diff < mMinHandLength)
                {
                    setHandLength(diff - mMinGrabDist);
                }
                else
                {
                    setHandLength(mMinHandLength);
                }
            }

            // Update sound position
            if (mPlayCueNumber != 0)
            {
                // Both cues follow the moving missile.
                Sound.Instance.UpdateCuePosition(mPlayCueNumber, Position);
            }
            if (mBaseCueNumber != 0)
            {
                Sound.Instance.UpdateCuePosition(mBaseCueNumber, Position);
            }
        }

        // Fades bullet to red to indicate that it's going to explode soon
        void fadeToExplode(float time, float duration)
        {
            // Time is expected in 0..duration. With the red tint, R stays 255 while G and B equal
            // alpha * 255, so alpha 1 gives white and alpha 0 gives pure red.
            float alpha = time / duration;
            float inv_alpha = 1.0f - alpha;
            byte a = (byte)(alpha * 255.0f);
            TintColor = new Color(
                (byte)(mExplodeTint.R * inv_alpha + a), 
                (byte)(mExplodeTint.G * inv_alpha + a), 
                (byte)(mExplodeTint.B * inv_alpha + a));
        }

        public override void HandleInput(InputState input)
        {
            if (!IsActivated)
            {
                return;
            }


            if (input.A) // Button pressed
            {
                // A grab starts only on a fresh press, when the character holds no other prop and
                // the missile is alive.
                if (mReleasedButton && 
                    EntitiesManager.CharacterList[0].Grabbing == null &&
                    mAlive)
                {
                    mRagDoll = EntitiesManager.CharacterList[0].CurrentRagdoll;
                    Vector2 diff = mRagDoll.Position - mBody.Position;
                    float dist = diff.Length();

                    // Attach bullet to the ragdoll if it is within a certain distance
                    if (dist < mMaxStretchDistance)
                    {
                        // Being within reach only marks the grab as started. Update extends the
                        // arm each frame, and grabBody creates the joint once it arrives.
                        mStretchSound = Sound.Instance.PlayCue("game", "grabber_stretch");
                        EntitiesManager.CharacterList[0].Grabbing = this;
                        mReleasedButton = false;
                    }
                }

                if (mIsInsideBullet)
                {
                    // Turning inside bullet
                    Rotation += input.LeftThumbStick.X * 0.03f;

                    mRagDoll = EntitiesManager.CharacterList[0].CurrentRagdoll;
                    Vector2 diff = mBody.Position - mRagDoll.Position;
                    // The rider is pulled back only when more than 5 units away, because 25 is 5
                    // squared. The velocity grows with the separation.
                    if (diff.LengthSquared() > 25.0f)
                    {
                        mRagDoll.ApplyLinearVelocity(diff * mHandSpeed);
                    }
                }
            }
            else // Button released
            {
                // Detach bullet from ragdoll
                mReleasedButton = true;

                // Releasing stops the stretch sound even if the arm never reached the character.
                if (mStretchSound != 0)
                {
                    Sound.Instance.StopCue(mStretchSound, AudioStopOptions.Immediate);
                    mStretchSound = 0;
                }
            }
        }

        void explode()
        {
            // Marking the missile dead first keeps HandleInput from starting a new grab.
            mAlive = false;

            // releaseBody may restart the traveling cue, so the stop below comes after it.
            releaseBody();

            ParticleManager.SpawnParticle(ParticleType.CONFETTI, Position, 0.0f);
            ParticleManager.SpawnParticle(ParticleType.CONFETTI, Position, 0.0f);
            ParticleManager.SpawnParticle(ParticleType.SPARKBURST, Position, 0.0f);
            ParticleManager.SpawnParticle(ParticleType.SPARKBURST, Position, 0.0f);

            Sound.Instance.PlayPositionalCue("game", "missile_explode", Position);

            if (mBaseCueNumber != 0)
            {
                Sound.Instance.StopCue(mBaseCueNumber, AudioStopOptions.AsAuthored);
                mBaseCueNumber = 0;
            }

            // Removal from the manager ends all further updates for this missile.
            EntitiesManager.RemoveDynamicProp(this);
        }

        // Adjust length of grabber arms
        void setHandLength(float length)
        {
            // Draw scales the arm by mGrabScaleFactor * mHandScale, so its drawn height works out
            // to mHandLength / ScaleFactor.Y.
            mHandLength = length - mHandTextureLength;
            mHandScale.Y = mHandLength / (mHandExtension.Height * ScaleFactor.Y * mGrabScaleFactor.Y);
        }

        void grabBody()
        {
            mRagDoll = EntitiesManager.CharacterList[0].CurrentRagdoll;
            Vector2 diff = mRagDoll.Position - mBody.Position;
            float dist = diff.Length();

            // The joint starts at the current distance with Min 0. Update then lowers Max to reel
            // the rider in.
            mSliderJoint = JointFactory.Instance.CreateSliderJoint(PhysicsHelper.PhysicsSimulator,
                mBody, 
                Vector2.Zero,
                mRagDoll.GetBody("Body"),
                Vector2.Zero,
                0.0f,
                Math.Abs(dist));
            

            mHandClosed = true;
            setHandLength(dist);

            Sound.Instance.StopCue(mStretchSound, AudioStopOptions.Immediate);
            Sound.Instance.PlayCue("game", "grabber_grab");

            mSprite.Play();
            // Marks the character as holding this missile, so releaseBody and the other grab
            // checks see it.
            EntitiesManager.CharacterList[0].DashReset = true;
            EntitiesManager.CharacterList[0].Grabbing = this;

            // Clears motion the body gathered before the joint existed.
            mBody.SoftResetDynamics();

            if (mIsFirstGrab)
            {
                mIsFirstGrab = false;
                mLifeCounter = 0f;
                // fadeToExplode(500, 500) gives alpha 1, which is a white, untinted missile.
                fadeToExplode(500.0f, 500.0f);
            }

            // Riding swaps the traveling loop for the riding cue. releaseBody swaps them back.
            if (mPlayCueNumber == 0)
            {
                mPlayCueNumber = Sound.Instance.PlayPositionalCue("game", "missile_travel2", Position);
            }
            if (mBaseCueNumber != 0)
            {
                Sound.Instance.StopCue(mBaseCueNumber, AudioStopOptions.AsAuthored);
                mBaseCueNumber = 0;
            }

            EntitiesManager.CharacterList[0].SwitchToRightPose("Ball");

            TricksRocketRodeo.Instance.AttachedToMissile();

            // Zooms out to 0.75 over 1000 ms while riding.
            Camera.Instance.SetTargetScale(mCamScale);
            Camera.Instance.SetQuadraticEase(1000.0f, Camera.CameraEaseMode.EASE_MODE_SCALE);
        }

        // Release ragdoll from bullet
        void releaseBody()
        {
            // Can be called at any time. The joint part runs only if a joint exists, and the rest
            // only if the character is holding this missile. Update, explode and Dispose all rely
            // on this.
            if (mSliderJoint != null)
            {
                PhysicsHelper.PhysicsSimulator.Remove(mSliderJoint);
                mSliderJoint.Dispose();
                mSliderJoint = null;
            }

            if (EntitiesManager.CharacterList[0].Grabbing == this)
            {
                EntitiesManager.CharacterList[0].Grabbing = null;
                setHandLength(mMinHandLength);
                mHandClosed = false;
                mSprite.Stop();

                if (mPlayCueNumber > 0)
                {
                    Sound.Instance.StopCue(mPlayCueNumber, AudioStopOptions.AsAuthored);
                    mPlayCueNumber = 0;
                }

                if (mBaseCueNumber == 0)
                {
                    mBaseCueNumber = Sound.Instance.PlayPositionalCue("game", "missile_traveling", Position);
                }

                mBody.SoftResetDynamics();

                EntitiesManager.CharacterList[0].EndPose();

                TricksRocketRodeo.Instance.Reset();

                // Restores the normal zoom and removes the look-ahead offset set while riding.
                Camera.Instance.SetTargetScale(1.0f);
                Camera.Instance.SetQuadraticEase(1000.0f, Camera.CameraEaseMode.EASE_MODE_SCALE);
                Camera.Instance.OffTrackedPositionOffset();
            }
        }

        public override bool CollideCallback(Geom geometry1, Geom geometry2, ContactList contactList)
        {
            // Bullet hit player
            if (geometry2.Tag is BodyTag)
            {
                // A player touch restarts a paused life count. A running count is left as it is.
                if (!mIsCountLife)
                {
                    mIsCountLife = true;
                    // A player touching a bullet whose life count is stopped leaves it only
                    // 1000 ms to live. That lands in the final warning phase.
                    mLifeCounter = mLifeTime - 1000.0f;
                }
            }
            else if (geometry2.Tag is Bullet)
            {
                // The missile being ridden survives a missile-to-missile contact, while one not
                // being ridden explodes.
                if (EntitiesManager.CharacterList[0].Grabbing != this)
                {
                    explode();
                }
            }
            else
            {
                // Any other contact explodes the missile.
                explode();
            }

            // Returns true for every contact, including those that explode the missile.
            return true;
        }

        public override void Draw()
        {
            // The arm pivots 13 units behind the centre along the heading.
            Vector2 drawPos = mGeom.Position + Utility.RotatePoint(mGrabberOffset, Rotation);

            // Origin at the bottom centre makes rotation by mAngle swing the arm toward the
            // character. The small depth offsets keep the arm, hand and overlay in a fixed order
            // around the missile.
            ScreenManager.Instance.SpriteBatch.Draw(
                mHandExtension, 
                drawPos, 
                null, 
                TintColor, 
                mAngle,
                mHandExtensionOrigin, 
                mGrabScaleFactor * mHandScale, 
                SpriteEffects.None, 
                mDepth - 0.0001f);
            
            // Draw grabber prop
            base.Draw();

            // Draw right hand openings
            if (mHandClosed)
            {
                // The origin is pushed down by the arm height times mHandScale in texture pixels.
                // After mGrabScaleFactor scaling, this equals the drawn arm length, so the hand
                // sits at the arm's tip.
                ScreenManager.Instance.SpriteBatch.Draw(
                    mHandCloseTexture, 
                    drawPos, 
                    null, 
                    TintColor, 
                    mAngle,
                    mHandCloseOrigin
                        + Vector2.UnitY * mHandExtension.Height * mHandScale,
                    mGrabScaleFactor, 
                    SpriteEffects.None, 
                    mDepth - 0.0002f);
            }
            else
            {
                ScreenManager.Instance.SpriteBatch.Draw(
                    mHandOpenTexture,
                    drawPos,
                    null,
                    TintColor,
                    mAngle,
                    mHandOpenOrigin
                        + Vector2.UnitY * mHandExtension.Height * mHandScale,
                    mGrabScaleFactor,
                    SpriteEffects.None,
                    mDepth - 0.0002f);
            }
 
            // The overlay shares the arm's pivot and angle but is not stretched.
            ScreenManager.Instance.SpriteBatch.Draw(
                mOverlay,
                drawPos,
                null,
                TintColor,
                mAngle,
                mOverlayOrigin,
                mGrabScaleFactor * 1.0f,
                SpriteEffects.None,
                mDepth - 0.0003f);
        }
    }
}
