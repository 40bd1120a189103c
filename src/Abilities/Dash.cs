using System.Linq;
using Microsoft.Xna.Framework;
using BRABEDOR.Framework;

// The Dash class implements the dash ability which when activated
// allows the character to move in any of the 4 cardinals dir at much
// higher speed than standard entity movement

namespace BRABEDOR.Abilities
{
    /// <summary>
    /// Dash moves only left, right or up, never down, and only once per reset of the parent's
    /// DashReset flag.
    /// </summary>
    public class Dash : Ability
    {
        // Constant dash velocity
        private const float mDashingVelocity = 1200f;

        // Max dash time
        private const float mDashMaxTime = 200f;

        // The treshold to find out if the dash will be allowed or not
        private const float mThresHold = 0.7f;

        // The direction of the dash
        private Vector2 mDashDirection;

        // The current time since the dash was pressed
        private float mDashDuration;

        // Is the dash in progress or not
        private bool mDash = false;

        // Is the dash in vertical direction allowed
        private bool mDashUp = false;
        /// <summary>
        /// When true, every activation restores DashReset, so dashes can be chained without limit.
        /// </summary>
        public bool UnlimitedDash = false;

        // Is the dash duration surpassed the max time?
        private bool mDashEnded = false;

        /// <summary>
        /// dashUp decides whether an upward stick push may start a dash.
        /// </summary>
        public Dash(Character parent, bool dashUp) : base(parent)
        {
            mDashUp = dashUp;
        }

        public override void Activate(InputState input)
        {
            // Must run before the reset check below so unlimited dashes always pass it.
            if (UnlimitedDash)
                mParent.DashReset = true;
            // Ensure that we are not in the middle of a dash
            if (!mDash)
            {
                // Ensure we are allowed to dash
                if (mParent.DashReset == true)
                {
                    // Taking the input from the left thumb stick, determine the direction
                    mDashDirection = input.LeftThumbStick;

                    // If it surpassed to the left directions, which means that with the multiplier it would be going left
                    if (mDashDirection.X < -mThresHold)
                    {
                        // Ensure the direction is left
                        mDashDirection = -Vector2.UnitX;

                        // Clear the character's physical forces and put the reset to false
                        mParent.CurrentRagdoll.ClearForce();
                        // Uses up the dash; DashReset must be set true again elsewhere before the
                        // next dash.
                        mParent.DashReset = false;

                        // Make the state of the dash to true
                        mDash = true;
                        mDashEnded = false;
                        // Left and right dashes use different pose names.
                        mParent.SwitchToLeftPose("sprint");
                    }
                    // If the direction will be to the right direction
                    else if (mDashDirection.X > mThresHold)
                    {
                        // Ensure the direction is right
                        mDashDirection = Vector2.UnitX;

                        // Clear the character's physical forces and put the reset to false
                        mParent.CurrentRagdoll.ClearForce();
                        mParent.DashReset = false;

                        // Make the state of the dash to true
                        mDash = true;
                        mDashEnded = false;
                        // A right dash switches to the "leap" pose.
                        mParent.SwitchToRightPose("leap");
                    }
                    // Otherwise if it surpassed to the up directions and the dash up is allowed
                    else if (mDashDirection.Y > mThresHold && mDashUp)
                    {
                        // Ensure the direction is upwards
                        mDashDirection = -Vector2.UnitY;

                        // Clear the character's physical forces and put the reset to false
                        mParent.CurrentRagdoll.ClearForce();
                        // Upward dash also uses up the reset.
                        mParent.DashReset = false;

                        // Make the state of the dash to true
                        mDash = true;
                        mDashEnded = false;

                        // An upward dash keeps the pose that matches the way the ragdoll already
                        // faces.
                        if (mParent.CurrentRagdollType == RagDollType.LEFT)
                            mParent.SwitchToLeftPose("sprint");
                        else
                            mParent.SwitchToRightPose("leap");
                    }
                    else
                    {
                        // If the input didn't support any, make the direction 0
                        mDashDirection = Vector2.Zero;
                    }
                }
                else
                {
                    // And if the character does not have the reset mechanism turned on, then make the direction 0
                    // This is a just precaution after extensive play testing
                    mDashDirection = Vector2.Zero;
                }
            }
        }

        /// <summary>
        /// dt is accumulated against a 200 limit, so it is in the same units; at 16 per frame a
        /// dash lasts about 13 frames.
        /// </summary>
        public override void Update(float dt)
        {
            // If someone initiated the dash
            if (mDash)
            {
                // Add the the elapsed time this cycle
                mDashDuration += dt;

                // Ensure, that the dash duration hasn't surpassed the max dash time
                if (mDashDuration <= mDashMaxTime && mDashDirection.Length() > 0.5f)
                {
                    // Lock velocity to that of the direction vector
                    mParent.CurrentRagdoll.ApplyLinearVelocity(mDashDirection * mDashingVelocity);

                    // Play audio cue, once, on the dash's first frame
                    if (mDashDuration == dt)
                        Sound.Instance.PlayCue("game", "slinky_dash");
                }
                else if (!mDashEnded)
                {
                    // If the time has surpassed, reset the timer and end the dash
                    mDashDuration = 0;
                    // Marks the stop as done so the stopping code runs once rather than every
                    // frame.
                    mDashEnded = true;

                    // clear the pose
                    mParent.EndPose();

                    // Cause the character to stop
                    mParent.CurrentRagdoll.ApplyLinearVelocity(Vector2.Zero);
                    mParent.CurrentRagdoll.GetRootBody().ClearForce();
                    // Pending force and impulse are cleared so the character does not drift on
                    // after the dash.
                    mParent.CurrentRagdoll.GetRootBody().ClearImpulse();
                }
                // Always ensure the angular velocity is 0, because rotational mods will definetly interfere with the dash ability
                mParent.CurrentRagdoll.GetRootBody().AngularVelocity = 0;
                // Runs every frame while mDash is set, including after the dash has ended.
                mParent.CurrentRagdoll.GetRootBody().ClearTorque();
            }
        }

        /// <summary>
        /// Ends any dash at once and resets state so the next activation starts clean.
        /// </summary>
        public override void Deactivate()
        {
            // If the dash was cancelled, exported from physics handler when
            // this character was unrenderer, stop his movement
            if (mDash)
            {
                mParent.CurrentRagdoll.ApplyLinearVelocity(Vector2.Zero);
                mParent.CurrentRagdoll.GetRootBody().ClearForce();
                mParent.CurrentRagdoll.GetRootBody().ClearImpulse();
                mParent.EndPose();

                mDashDuration = 0;
                mDash = false;
                // mDash is cleared only here, so new dashes are refused until Deactivate is
                // called.
                mDashEnded = true;
            }
        }
    }
}
