using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;

using BRABEDOR.Screens;
using BRABEDOR.Framework;
using BRABEDOR.Tricksystem.Tricks;

namespace BRABEDOR
{
    public class GrabberData : PropsData
    {
        /// <summary>
        /// Grabbers always get a circular physics shape, whatever the XML node holds.
        /// </summary>
        public GrabberData(XmlNode xmlNode) : base(xmlNode) {
            PhysicsType = PhysicsHelper.PhysicsType.CIRCLE;
        }
    }

    public class Grabber : ControllableProp
    {
        private const float mForcePower = 1000f; //prop applies this much force on character when character is being grabbed.
        /// <summary>
        /// Both speed limits are squared so they can be compared with LengthSquared without a
        /// square root; between the two values no force is applied.
        /// </summary>
        private const float mMaxSpeedSquared = 800000f; //max speed character can reach when flung by prop.
        private const float mTooFastSpeedSquared = 880000f;
        private const float mPullSpeed = 0.4f;          //speed of pulling in/releasing the ragdoll.
        private const float mMinHandLength = 110f;      //shortest length that grabber hand extends to.
        private const float mMinGrabDist = 50f;         //prop must be at least this distance away from character to actually do a proper grab.
        private const float mHandSpeed = 5f;            //speed that the hand extends
        /// <summary>
        /// A grab can only start within this distance, and an extending hand that passes it
        /// releases the character.
        /// </summary>
        private const float mMaxStretchDistance = 300f; //maximum distance the hand is allowed to extent.
        /// <summary>
        /// Textures and origins are static and loaded by the first grabber, so every instance
        /// shares them.
        /// </summary>
        private static Vector2 mHandExtensionOrigin;
        private static Vector2 mHandOpenOrigin;
        private static Vector2 mHandCloseOrigin;
        private static Vector2 mOverlayOrigin;

        private Vector2 mHandScale = Vector2.One; //scale of hand extension sprite.
        private Vector2 mPerpendicularForce = Vector2.Zero; //normalized vector perpendicular to the relative position of ragdoll 1 to ragdoll 2
                                                        //normalized in case of angular jitter.
        
        private SliderJoint mSliderJoint; //joint that tethers prop and character together for the slinky
        private float mHandLength;       //length of hand extension
        /// <summary>
        /// True means the grabber is idle; HandleInput sets it to false to start a grab, and
        /// releaseBody returns early while it is true.
        /// </summary>
        private bool mReleasedButton; //refers to A button. set to true upon spawn. only property that resets upon died or reset button
        private uint mStretchSound; //sound of grabber from start of stretch to grab
        private Ragdoll mRagDoll; //character ref for speed
        private float mAngle;           //angle the grabber arm is at relative to the grabber position
        private static Texture2D mHandExtension = null;
        private static Texture2D mHandOpenTexture = null;  //texture for hand.
        private static Texture2D mHandCloseTexture = null;
        private static int mHandTextureLength = 0;

        private static Texture2D mOverlay = null;
        private bool mHandClosed; //whether or not to draw the open or closed hand
        private bool mIsRotateRight; //direction to rotate when character is on prop
        private float mPrevAngle; //angle in previous frame

        private bool mAllowToggleRotate; //when right stick is down, it cannot toggle the direction of rotation.
                                         //input must toggle back to neutral before it's allowed to toggle again
                                         //set to true when grab occurs

        //radius cue shown in the map editor
        private static Texture2D mCircleTexture = null;
        private static Color mCircleAlpha;
        private static Vector2 mCircleOrigin;
        private static float mCircleScaleGrabRadius = 1f;
        private static float mCircleScaleSlinkyRadius = 1f;


        /// <summary>
        /// On the single game screen the bounds are a fixed 150 per axis; elsewhere they cover the
        /// full stretch radius.
        /// </summary>
        public override Vector2 GetLowerBound()
        {
            //NOTE: bounds are modified for single game because the grabber in single game doesn't scale the
            //same amount as x and y.
            if (EntitiesManager.GameScreen is Screens.SingleGamePlayScreen)
                return new Vector2(-150f * ScaleFactor.X, -150f * ScaleFactor.Y);
            else
                return new Vector2(-mMaxStretchDistance * ScaleFactor.X, -mMaxStretchDistance * ScaleFactor.Y);
        }

        public override Vector2 GetUpperBound()
        {
            if (EntitiesManager.GameScreen is Screens.SingleGamePlayScreen)
                return new Vector2(150f * ScaleFactor.X, 150f * ScaleFactor.Y);
            else
                return new Vector2(mMaxStretchDistance * ScaleFactor.X, mMaxStretchDistance * ScaleFactor.Y);
        }

        #region override prop stuff

        public Grabber(Vector2 position, Vector2 scaleFactor, float rotation)
            : base(EntityType.GRABBER)
        {
            Sprite sprite = new Sprite(ScreenManager.Instance.Content, "./texture/props/grabber/base_gears/base_gears_00000", Anchor.MID_MID);
            sprite.ScaleFactor = scaleFactor;
            SetupSprite(sprite);

            SetupPhysics(PhysicsHelper.PhysicsType.CIRCLE, 0.8f, 1f);

            Position = position;
            Rotation = rotation;

            setup();
        }

        public Grabber(GrabberData data)
            : base(EntityType.GRABBER)
        {
            Sprite sprite = new Sprite(ScreenManager.Instance.Content, "./texture/props/grabber/base_gears/base_gears_00000", Anchor.MID_MID);
            FromData(sprite, data);
            
            setup();
        }

        private void setup()
        {
            if (mHandExtension == null)
            {
                mHandExtension = ScreenManager.Instance.Content.Load<Texture2D>("./texture/props/grabber/grabber_arm");
	            // Origins sit at the bottom centre of each texture, so drawing with mAngle pivots
	            // the sprite around the grabber.
	            mHandExtensionOrigin = new Vector2(mHandExtension.Width >> 1, mHandExtension.Height);

                mHandOpenTexture = ScreenManager.Instance.Content.Load<Texture2D>("./texture/props/grabber/grabber_hand_open");
	            mHandOpenOrigin = new Vector2(mHandOpenTexture.Width >> 1, mHandOpenTexture.Height);

                mHandCloseTexture = ScreenManager.Instance.Content.Load<Texture2D>("./texture/props/grabber/grabber_hand_closed");
                mHandCloseOrigin = new Vector2(mHandCloseTexture.Width >> 1, mHandCloseTexture.Height);

                // Half of the two hand heights averaged: (closed + open) / 4. setHandLength
                // subtracts it so the arm ends where the hand is drawn.
                mHandTextureLength = (mHandCloseTexture.Height + mHandOpenTexture.Height) >> 2; 

                mOverlay = ScreenManager.Instance.Content.Load<Texture2D>("./texture/props/grabber/foreground");
                mOverlayOrigin = new Vector2((mOverlay.Width >> 1) + 4, (mOverlay.Height >> 1) - 4);

            }
            // Hand length is set even when the textures were loaded by another instance, since
            // each grabber keeps its own length and scale.
            setHandLength(mMinHandLength);
            mReleasedButton = true;
            mScore = 0;
            
            mPrevAngle = 0f;
            mAllowToggleRotate = false;

            // The radius cue is loaded only in the map editor and dropped on the single game
            // screen, so Draw treats a non-null texture as meaning editor mode.
            if (mCircleTexture == null && EntitiesManager.GameScreen is Screens.MapEditorScreen)
            {
                mCircleTexture = ScreenManager.Instance.Content.Load<Texture2D>("./texture/props/prop_radius_cue");
                mCircleAlpha = Utility.WhiteAlpha(128);
                if (mCircleTexture.Width != mCircleTexture.Height)
                    throw new Exception("width and height of circle texture should be the same");

                // A square texture is needed so one scale turns its radius into both the grab
                // radius and the slinky radius.
                float circleRadius = mCircleTexture.Width >> 1;
                mCircleScaleGrabRadius = mMaxStretchDistance / circleRadius;
                mCircleScaleSlinkyRadius = mMinHandLength / circleRadius;
                mCircleOrigin = new Vector2(circleRadius, circleRadius);
            }

            else if (mCircleTexture != null && EntitiesManager.GameScreen is Screens.SingleGamePlayScreen)
                mCircleTexture = null;
        }
        public override void Dispose()
        {
            releaseBody();

            base.Dispose();
        }

        public override void Update(float elapsedMilliseconds)
        {
            base.Update(elapsedMilliseconds);

            // An inactive grabber lets go of the character every update and does nothing else.
            if (!IsActivated)
            {
                releaseBody();
                return;
            }

            //assume single player game
            Vector2 relPos = EntitiesManager.CharacterList[0].Position - Position;

            // Atan2(x, -y) measures the angle from straight up, clockwise in screen space, which
            // matches an arm sprite pointing up with its origin at the bottom.
            mAngle = (float)Math.Atan2(relPos.X, -relPos.Y);

            //hand length
            float handToCharacterDist = relPos.Length();

            //grab state 1 (start grabbing sequence)
            //the speed depends on distance from hand length.
            if (EntitiesManager.CharacterList[0].Grabbing == this && !mReleasedButton)
            {
                //stretch the slinky only if character is greater than minimum distance
                if (mSliderJoint == null)
                {
                    // The hand only extends while the character is more than mMinGrabDist beyond
                    // it; closer than that, it grabs.
                    if (handToCharacterDist - mHandLength > mMinGrabDist)
                    {
                        // Each step covers a tenth of the remaining gap plus a fixed speed; the
                        // texture length is added back because setHandLength subtracts it.
                        setHandLength(mHandLength + (handToCharacterDist - mHandLength) / 10f + mHandSpeed + mHandTextureLength);

                        //hand is already stretched at max, release ragdoll.
                        if (mHandLength > mMaxStretchDistance)
                            releaseBody();
                    }
                    else
                    {
                        grabBody();
                    }
                }

                //grabbing mode: pull in or extend hand
                else
                {
                    // While tethered, the arm follows the character's real distance.
                    setHandLength(handToCharacterDist);

                    //pull in only if min-max distance is at a distance at least the smallest distance
                    if (mSliderJoint.Max > mSliderJoint.Min)
                    {
                        //pull in!
                        mSliderJoint.Max -= mPullSpeed * elapsedMilliseconds;
                    }
                        //max distance between limbs is equal, check to see whether hand has done pulling back
                    else
                    {
                        //continue extending hand to max
                        if (mHandLength < mMinHandLength)
                        {
                            // If the shortened arm is still below the minimum length, the limit is
                            // loosened again before release.
                            mSliderJoint.Max += mPullSpeed * elapsedMilliseconds;
                        }
                        //releases both the slider joint and stops the hand movement.
                        else
                        {
                            releaseBody();
                        }
                    }
                }
            }
            else
            {
                //slinky hand has retracted all the way and released player
                if (mSliderJoint == null)
                {
                    if (handToCharacterDist < mMinHandLength)
                    {
                        // A character inside the resting length makes the arm shrink to keep the
                        // hand mMinGrabDist short of it.
                        setHandLength(handToCharacterDist - mMinGrabDist);
                    }
                    else
                        setHandLength(mMinHandLength);

                    //determine grabber direction.
					//When grabber arm is straight, it still needs to rotate the same way so store the previous angle.
                    float angle = mAngle;
                    float prevAngle = mPrevAngle;
                    // Atan2 jumps between +pi and -pi straight below the grabber; adding 2pi to
                    // one side keeps the difference small so the rotation sign stays correct
                    // across that seam.
                    if (angle < -MathHelper.PiOver2 && prevAngle > MathHelper.PiOver2)
                        angle += MathHelper.TwoPi;
                    if (angle > MathHelper.PiOver2 && prevAngle < -MathHelper.PiOver2)
                        prevAngle += MathHelper.TwoPi;

                    mIsRotateRight = angle - prevAngle > 0;
                }
            }
            // Stored on every update, so the rotate direction is always judged from the last
            // frame's movement.
            mPrevAngle = mAngle;
            

            //grabbing mode AND the player is active: rotate player around prop by applying some perpendicular
            //velocity to player's position.
            if (mSliderJoint != null)
            {
                setHandLength(handToCharacterDist);

                //set motion of body when it's at a max speed
                Vector2 ropeVelocity = mSliderJoint.Body2.LinearVelocity;
                float ropeSpeedSquared = ropeVelocity.LengthSquared();
                // Below the speed cap the character is pushed sideways to swing it; above the
                // upper limit it is pushed against its velocity; in between no force is added.
                if ( ropeSpeedSquared < mMaxSpeedSquared)
                {
                    if (mIsRotateRight)
                    {
                        // Rotating relPos by 90 degrees gives the tangent; the sign chooses
                        // clockwise or anticlockwise.
                        mPerpendicularForce.X = -relPos.Y;
                        mPerpendicularForce.Y = relPos.X;
                    }
                    else
                    {
                        mPerpendicularForce.X = relPos.Y;
                        mPerpendicularForce.Y = -relPos.X;
                    }
                    // Normalizing keeps the push the same size at any distance.
                    mPerpendicularForce.Normalize();
                    mSliderJoint.Body2.ApplyForce(mPerpendicularForce * mForcePower * 0.1f);
                }
                else if (ropeSpeedSquared > mTooFastSpeedSquared)
                {
                    mPerpendicularForce = -ropeVelocity;
                    mPerpendicularForce.Normalize();
                    // The braking force is twice the swing force.
                    mSliderJoint.Body2.ApplyForce(mPerpendicularForce * mForcePower * 2f * 0.1f);
                }
            }
        }

        private void grabBody()
        {
            mRagDoll = EntitiesManager.CharacterList[0].CurrentRagdoll;
            Vector2 relPos = mRagDoll.Position - mBody.Position;
            float ropeLength = relPos.Length();
            mSliderJoint = JointFactory.Instance.CreateSliderJoint(
                PhysicsHelper.PhysicsSimulator, mBody, Vector2.Zero, mRagDoll.GetBody("Body"), Vector2.Zero, mMinHandLength, Math.Abs(ropeLength));

            mHandClosed = true;
            setHandLength(ropeLength);

            // The stretch cue ends once the hand catches.
            Sound.Instance.StopCue(mStretchSound, AudioStopOptions.Immediate);

            Sound.Instance.PlayCue("game", "grabber_grab");
            mSprite.Play();

            //reset dash
            EntitiesManager.CharacterList[0].DashReset = true;
            EntitiesManager.CharacterList[0].Grabbing = this;
            mAllowToggleRotate = true;


            //Flawless Fling trick
            TricksFlawlessFling.Instance.GrabByGrabber(this);
        }

        private void releaseBody()
        {
            // Guards against repeated calls: Update and HandleInput can both release in the same
            // frame, and Reset relies on the flag to get through to the cleanup.
            if (mReleasedButton)
                return;

            mReleasedButton = true;

            setHandLength(mMinHandLength);

            if (mSliderJoint != null)
            {
                PhysicsHelper.PhysicsSimulator.Remove(mSliderJoint);
                mSliderJoint = null;
            }
            // The character's Grabbing slot is cleared only if this grabber holds it, so a grab
            // held by another grabber stays.
            if (EntitiesManager.CharacterList[0].Grabbing == this)
                EntitiesManager.CharacterList[0].Grabbing = null;

            mHandClosed = false;
            mSprite.Stop();
            
            if (mStretchSound != 0)
            {
                Sound.Instance.StopCue(mStretchSound, AudioStopOptions.Immediate);
                mStretchSound = 0;
            }

            //High Flyer trick
            TricksHighFlyer.Instance.ReleaseFromGrabber();
        }

        /// <summary>
        /// Resets the grabber state and releases the slider joint and stretch sound
        /// </summary>
        public override void Reset()
        {
            // The flag is set to false first so the releaseBody call below always runs its
            // cleanup.
            mReleasedButton = false;
            mHandClosed = false;
            mIsRotateRight = false;
            mPerpendicularForce = Vector2.Zero;
            mAllowToggleRotate = false;
            mPrevAngle = 0f;
            releaseBody();
            base.Reset();
        }

        private void setHandLength(float length)
        {
            // The hand texture length is taken off so the arm plus hand reaches the given
            // distance; the Y scale stretches the arm sprite to that length.
            mHandLength = length - mHandTextureLength;
            mHandScale.Y = (mHandLength) / (mHandExtension.Height * ScaleFactor.Y);
        }

        /// <summary>
        /// Draws the arm of the grabber.
        /// </summary>
        public override void Draw()
        {
            // A non-null cue texture means the map editor, so the cast holds there; cues are
            // hidden in map test mode.
            if (mCircleTexture != null && !((MapEditorScreen)EntitiesManager.GameScreen).MapTestMode)
            {
                ScreenManager.Instance.SpriteBatch.Draw(mCircleTexture, mGeom.Position, null, mCircleAlpha,
                    0f, mCircleOrigin, mCircleScaleGrabRadius, SpriteEffects.None, mDepth - 0.0001f);
                ScreenManager.Instance.SpriteBatch.Draw(mCircleTexture, mGeom.Position, null, mCircleAlpha,
                    0f, mCircleOrigin, mCircleScaleSlinkyRadius, SpriteEffects.None, mDepth - 0.0002f);
            }
                

            // Depths step down by 0.0001 for each layer so the cues, arm, base, hand and overlay
            // always stack in the same order.
            ScreenManager.Instance.SpriteBatch.Draw(mHandExtension, mGeom.Position, null, TintColor,
                mAngle, mHandExtensionOrigin, ScaleFactor * mHandScale, SpriteEffects.None, mDepth - 0.0003f);
            base.Draw();

            if (mHandClosed)
            {
                ScreenManager.Instance.SpriteBatch.Draw(mHandCloseTexture, mGeom.Position, null, TintColor,
                    mAngle, mHandCloseOrigin + Vector2.UnitY * mHandExtension.Height * mHandScale, ScaleFactor, SpriteEffects.None, mDepth - 0.0004f);
            }
            else
            {
                ScreenManager.Instance.SpriteBatch.Draw(mHandOpenTexture, mGeom.Position, null, TintColor,
                    mAngle, mHandOpenOrigin + Vector2.UnitY * mHandExtension.Height * mHandScale, ScaleFactor, SpriteEffects.None, mDepth - 0.0004f);
            }

            ScreenManager.Instance.SpriteBatch.Draw(mOverlay, mGeom.Position, null, TintColor,
            mAngle, mOverlayOrigin, ScaleFactor, SpriteEffects.None, mDepth - 0.0005f);
        }

        public override void HandleInput(InputState input)
        {
            if (!IsActivated)
                return;

            if (input.A)
            {
                // A new grab needs the button state idle, no other grabber holding the character,
                // and the character within stretch range.
                if (mReleasedButton && EntitiesManager.CharacterList[0].Grabbing == null)
                {
                    mRagDoll = EntitiesManager.CharacterList[0].CurrentRagdoll;
                    Vector2 relPos = mRagDoll.Position - mBody.Position;
                    float ropeLength = relPos.Length();

                    if (ropeLength < mMaxStretchDistance)
                    {
                        mStretchSound = Sound.Instance.PlayCue("game", "grabber_stretch");
                        EntitiesManager.CharacterList[0].Grabbing = this;
                        mReleasedButton = false;
                    }
                }
                //check for toggle of rotate direction
                if (input.LeftThumbStick.Y < -0.9f)
                {
                    if (mAllowToggleRotate && mSliderJoint != null)
                    {
                        mIsRotateRight = !mIsRotateRight;
                        mAllowToggleRotate = false;

                        //clear existing force from previous rotational direction so
                        //the new force from the changed direction is used instead.
                        mRagDoll = EntitiesManager.CharacterList[0].CurrentRagdoll;
                        // The force already on the ragdoll is cleared so the old direction's push
                        // does not cancel the new one.
                        mRagDoll.ClearForce();
                    }
                }
                else
                    mAllowToggleRotate = true;
            }
            else
            {
                // Letting go of A releases the character straight away.
                releaseBody();
            } 
        }

        #endregion
    }
}
