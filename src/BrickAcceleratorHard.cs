/*
 * Defines an accelerator brick prop: a static rectangle whose contacts are not resolved. Instead
 * it launches the first character in a fixed direction and drives a looping travel sound.
 * Collisions set shared static state (mIsTraveling, mTravelingTime, mStartPoint and the pose
 * flag). UpdateTraveling reads mIsTraveling and clears it each time it runs, so travel lasts only
 * while contacts keep being reported between calls. Once contacts stop, it counts mTravelingTime
 * down from 500, plays the exit cue once, fades the category volume and finally stops the sustain
 * cue. StopSound ends all of this at once, and because the state is static, every accelerator
 * brick shares one traveling state.
 */
using System;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using BRABEDOR.Framework;

namespace BRABEDOR
{
    public class BrickAcceleratorHard : FrontandBackProps
    {
        private const string mTextureName = "./texture/props/acceleratorbrick/accelerator_back";
        private const string mFrontTextureName = "./texture/props/acceleratorbrick/accelerator_front";

        private const float mFrontOffsetX = 0f;
        private const float mFrontOffsetY = -20f;

        /// <summary>
        /// Shared by all instances: set by PropCollideCallback, and cleared at the end of every
        /// UpdateTraveling and in StopSound.
        /// </summary>
        public static bool mIsTraveling = false;
        public static bool mIsPosing = false;
        /// <summary>
        /// Starts true so the exit cue cannot play before any travel has set it false.
        /// </summary>
        public static bool mPlayEndOnce = true;
        /// <summary>
        /// Countdown in the units of UpdateTraveling's dt: held at 500 while traveling, with 0
        /// meaning idle; PropCollideCallback plays the start cue only at 0 or below.
        /// </summary>
        public static float mTravelingTime = 0f;
        public static Vector2 mStartPoint = Vector2.Zero;
        /// <summary>
        /// Handle of the looping sustain cue; 0 means none is playing.
        /// </summary>
        public static uint mSustainCue = 0;

        private static Microsoft.Xna.Framework.Audio.AudioCategory mAcceleratorCate;
        static private Vector2 mDownVec = new Vector2(0f, 1f);

        /// <summary>
        /// Rotates the unrotated box of plus or minus 70 by plus or minus 40, scaled by the sprite,
        /// and keeps the lower corner of the result; GetUpperBound does the same and keeps the
        /// upper corner.
        /// </summary>
        public override Vector2 GetLowerBound()
        {
            Vector2 lower, upper;
            Utility.RotateAABB(
                new Vector2(-70f * mSprite.ScaleFactor.X, -40f * mSprite.ScaleFactor.Y),
                new Vector2(70f * mSprite.ScaleFactor.X, 40f * mSprite.ScaleFactor.Y),
                Rotation,
                out lower,
                out upper);

            return lower;
        }

        public override Vector2 GetUpperBound()
        {
            Vector2 lower, upper;
            Utility.RotateAABB(
                new Vector2(-70f * mSprite.ScaleFactor.X, -40f * mSprite.ScaleFactor.Y),
                new Vector2(70f * mSprite.ScaleFactor.X, 40f * mSprite.ScaleFactor.Y),
                Rotation,
                out lower,
                out upper);

            return upper;
        }

        //normal constructor
        public BrickAcceleratorHard(Vector2 position, Vector2 scaleFactor, float rotation)
            : base(EntityType.BRICK_ACCELERATOR_HARD, scaleFactor, mTextureName, mFrontTextureName)
        {
            SetupPhysics(PhysicsHelper.PhysicsType.RECTANGLE, PhysicsHelper.CollideType.STATIC, 1f, 1f);

            Position = position;
            Rotation = rotation;

            // Contacts still reach PropCollideCallback, but Farseer does not push the bodies
            // apart, so the brick does not block the character.
            mGeom.CollisionResponseEnabled = false;
            // The front sprite is shifted 20 units in negative Y from the back sprite.
            FrontSpriteOffSet = new Vector2(mFrontOffsetX, mFrontOffsetY);
        }

        public BrickAcceleratorHard(PropsData data)
            : base(data, EntityType.BRICK_ACCELERATOR_HARD, mTextureName, mFrontTextureName)
        {
            mGeom.CollisionResponseEnabled = false;
            FrontSpriteOffSet = new Vector2(mFrontOffsetX, mFrontOffsetY);
        }

        public static void UpdateTraveling(float dt)
        {
            // AudioCategory is a struct, so an unfetched one has a null Name; the category is
            // looked up on the first call.
            if (mAcceleratorCate.Name == null)
            {
                mAcceleratorCate = Sound.Instance.GetCategory("game", "Accelerator");
            }

            if (mIsTraveling)
            {
                // Held at 500 on every traveling update so the fade after leaving starts from
                // full; this also overwrites the 250 set by the collision.
                mTravelingTime = 500f;

                mPlayEndOnce = false;
                // Distance from where travel began, scaled so that 2000 units or more gives 1; it
                // only feeds the cue's Z below.
                float buzzyVol = (EntitiesManager.CharacterList[0].Position - mStartPoint).Length() / 2000f;
                if (buzzyVol > 1f)
                {
                    buzzyVol = 1f;
                }
                else if (buzzyVol < 0f)
                {
                    buzzyVol = 0f;
                }

                mAcceleratorCate.SetVolume(1.0f);

                Vector2 acceleratorDown = mDownVec;
                Vector2 movingVec =
                    EntitiesManager.CharacterList[0].Velocity;
                // A zero velocity normalizes to NaN, so the direction falls back to (0,1).
                movingVec.Normalize();
                if (float.IsNaN(movingVec.X))
                {
                    movingVec.X = 0f;
                    movingVec.Y = 1f;
                }

                // Maps the dot product with (0,1) from the range -1..1 to 0..1: moving along +Y
                // gives 1, and moving along -Y gives 0.
                float dotresult = Vector2.Dot(movingVec, acceleratorDown);
                dotresult += 1f;
                dotresult *= 0.5f;

                // Z combines both terms. For example, moving along +Y gives 1000, and being 1000
                // units from the start point adds 2000, so Z is 3000; the range is 0 to 5000.
                Vector3 listenerPos = new Vector3(
                    Camera.Instance.Position.X,
                    Camera.Instance.Position.Y,
                    dotresult * 1000f + buzzyVol * 4000f);

                // The sustain cue is started once and afterwards only moved.
                if (mSustainCue == 0)
                {
                    mSustainCue = Sound.Instance.PlayPositionalCue("game", "accelerator_sustain", listenerPos);
                }
                else
                {
                    Sound.Instance.UpdateCuePosition(mSustainCue, listenerPos);
                }
            }
            else
            {
                mTravelingTime -= dt;

                // Fires once, on the first non-traveling update after more than 100 of dt has
                // passed since leaving.
                if (mTravelingTime < 400f && !mPlayEndOnce)
                {
                    mPlayEndOnce = true;

                    Sound.Instance.PlayCue("game", "accelerator_exit");
                }

                // At the end of the fade the sustain cue is stopped and the countdown is clamped
                // to 0, so the next contact plays the start cue again.
                if (mTravelingTime < 0)
                {
                    mTravelingTime = 0f;

                    if (mSustainCue != 0)
                    {
                        Sound.Instance.StopCue(mSustainCue, Microsoft.Xna.Framework.Audio.AudioStopOptions.Immediate);
                        mSustainCue = 0;
                    }
                }

                if (mIsPosing)
                {
                    EntitiesManager.CharacterList[0].EndPose();
                    mIsPosing = false;
                }

                // The volume follows the countdown: 500 gives 1, 250 gives 0.5, and 0 silences the
                // category.
                mAcceleratorCate.SetVolume(mTravelingTime / 500f);
            }

            // Cleared on every call, so the next update counts as traveling only if a collision
            // sets it again first.
            mIsTraveling = false;
        }

        /// <summary>
        /// Resets travel immediately, with no exit cue and no fade.
        /// </summary>
        public static void StopSound()
        {
            if (mSustainCue != 0)
            {
                Sound.Instance.StopCue(mSustainCue, Microsoft.Xna.Framework.Audio.AudioStopOptions.Immediate);
                mSustainCue = 0;
            }

            if (mIsPosing)
            {
                EntitiesManager.CharacterList[0].EndPose();
                mIsPosing = false;
            }

            mIsTraveling = false;
            mTravelingTime = 0f;
        }

        public override void PropCollideCallback(Geom geometry1, Geom geometry2, ContactList contactList)
        {
            if (geometry2.Tag is BodyTag)
            {
                mIsTraveling = true;
                EntitiesManager.CharacterList[0].DashReset = true;

                // A new start point and start cue are set only when the previous travel has fully
                // faded.
                if (mTravelingTime <= 0)
                {
                    Sound.Instance.PlayCue("game", "accelerator_start");
                    mTravelingTime = 250f;
                    mStartPoint = geometry1.Position;
                }

                Ragdoll character = ((BodyTag)(geometry2.Tag)).mRagDoll;

                if (!mIsPosing)
                {
                    EntitiesManager.CharacterList[0].SwitchToRightPose("Ball");
                    mIsPosing = true;
                }

                // This is (0,1) rotated by the brick's Rotation, the direction in which the brick
                // pushes.
                Vector2 normalDirection = new Vector2(
                    Utility.SinRadians(-Rotation),
                    Utility.CosRadians(Rotation));

                normalDirection.Normalize();
                if (float.IsNaN(normalDirection.X))
                {
                    normalDirection = Vector2.Zero;
                }

                // Unit vector from the character's body to the brick centre; it is zero if the two
                // coincide.
                Vector2 toward = geometry1.Position - character.GetBody("Body").Position;
                toward.Normalize();
                if (float.IsNaN(toward.X))
                {
                    toward = Vector2.Zero;
                }

                // The brick direction is weighted twice the pull toward the centre. For example,
                // at Rotation 0 with the body 100 units to the left, (0,2) plus (1,0) normalizes
                // to about (0.45,0.89), giving a velocity of about (626,1252).
                normalDirection *= 2.0f;
                normalDirection += toward;

                normalDirection.Normalize();
                if (float.IsNaN(normalDirection.X))
                {
                    normalDirection = Vector2.Zero;
                }

                // The velocity is replaced, not added to, on every contact.
                character.GetBody("Body").LinearVelocity =
                    normalDirection * 1400f;
            }
        }
    }
}
