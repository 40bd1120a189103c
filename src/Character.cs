/*
 * Controls the player character, built from three ragdolls for the right, left and front poses, of
 * which only mCurrentRagDoll is unfrozen and driven at a time. The constructor builds all three,
 * picks the right pose and calls Reset. That leaves the character frozen at the spawn point,
 * invisible and dead, so HandleInput feeds the cannon until MenuSelect calls Spawn. While the
 * character is alive, HandleInput maps B to dash or wall-run and the left stick to a horizontal
 * move vector. Update applies that vector as force and ticks the wall timeout, the expression, the
 * abilities and the invincibility flash. SetAbility must run before the first Update, because
 * Update iterates mAbilities, which only SetAbility creates.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using FarseerGames.FarseerPhysics.Dynamics;

using BRABEDOR.Framework;
using BRABEDOR.Screens;
using BRABEDOR.Abilities;
using BRABEDOR.Gameplay;

namespace BRABEDOR
{
    public class Character
    {
        /// <summary>
        /// Update clears this once it has stayed non-null for more than mWallDelay milliseconds;
        /// assigning another wall while one is held does not restart that count.
        /// </summary>
        public BrickWallJump Wall
        {
            get { return mWall; }
            set { mWall = value; }
        }

        public Vector2 WallNormal
        {
            get { return mWallNormal; }
            set { mWallNormal = value; }
        }

        public Props Grabbing
        {
            get { return mGrabbing; }
            set { mGrabbing = value; }
        }

        public Ragdoll CurrentRagdoll
        {
            get { return mCurrentRagDoll; }
        }

        public RagDollType CurrentRagdollType
        {
            get { return mCurrentType; }
        }

        /// <summary>
        /// Each ragdoll keeps its own Dash flag, so the setter writes it to the current one and
        /// every pose switch copies mDashReset onto the newly current ragdoll.
        /// </summary>
        public bool DashReset
        {
            get { return mDashReset; }
            set
            {
                mDashReset = value; 
                mCurrentRagDoll.Dash = value;
            }
        }


        public bool Dead
        {
            get { return mDead; }
            set { mDead = value; }
        }

        public uint Score
        {
            get { return mScore; }
        }

        public Vector2 Position
        {
            get { return mCurrentRagDoll.Position; }
        }

        public Vector2 Velocity
        {
            get { return mCurrentRagDoll.Velocity; }
        }

        /// <summary>
        /// True for mInvincibleDuration (2000) ms after SetInvincible zeroes mInvincibleTime; Reset
        /// sets the timer to the full duration so a respawned character starts without it.
        /// </summary>
        public bool IsInvincible
        {
            get { return mInvincibleTime < mInvincibleDuration; }
        }

        #region Data members
        /// <summary>
        /// Tracks which of the three ragdolls mCurrentRagDoll points to; the pose switch methods
        /// compare against it to skip the hand-over when the pose type already matches.
        /// </summary>
        private RagDollType mCurrentType = RagDollType.RIGHT;
        private bool mDashReset = true;

        private GameScreen mGameScreen;

        private RagdollSlinky mRagDollRight;
        private RagdollSlinky mRagDollLeft;
        private RagdollSlinky mRagDollFront;
        private RagdollSlinky mCurrentRagDoll;

        /// <summary>
        /// HandleInput sets this for as long as B is held, even if no ability was activated, and
        /// while it is set Update applies no stick movement force.
        /// </summary>
        private bool mUsingAbility;
        private Dictionary<AbilityType, Ability> mAbilities;
        /// <summary>
        /// Bit flags of AbilityType values; each bit gates both HandleInput's lookups in mAbilities
        /// and the per-frame ability updates.
        /// </summary>
        private int mAvailableAbilities;

        private float mHoldBDuration;

        private float mWallDelay = 300.0f;
        private float mWallDuration;
        private BrickWallJump mWall;
        private Vector2 mWallNormal;

        private Props mGrabbing;

        /// <summary>
        /// Scales the stick X into mMoveVec, and Update multiplies that by the frame time: full
        /// stick (1.0) on a 16 ms frame applies a force of 8 × 16 = 128.
        /// </summary>
        private float mMoveSpeed = 8.0f;
        private Vector2 mMoveVec = Vector2.Zero;


        /// <summary>
        /// Invincibility lasts 2000 ms, with alpha switching every 100 ms.
        /// </summary>
        private const float mInvincibleDuration = 2000.0f;
        private float mInvincibleTime;
        private const int mInvincibleFlashDuration = 100;
        private byte mAlpha;

        /// <summary>
        /// The expression holds until Update counts mExpressionDuration below zero, then returns to
        /// NONE.
        /// </summary>
        private Expression mExpression;
        private bool mExpressionChanged;
        private float mExpressionDuration;

        public void AddMainScore(uint score)
        {
            mScore += score;
        }

        /// <summary>
        /// Each hit restarts the 3000 ms timer, and a pain hit overwrites a happy one and the
        /// reverse.
        /// </summary>
        public void SlinkyHitsProps()
        {
            mExpression = Expression.HAPPY;
            mExpressionChanged = true;
            mExpressionDuration = 3000.0f;
        }

        public void SlinkyHitsHazards()
        {
            mExpression = Expression.PAIN;
            mExpressionChanged = true;
            mExpressionDuration = 3000.0f;
        }

        private Vector2 mSpawnPosition;

        private static Vector2 mOutOfMapPosition = new Vector2(-10000.0f, -10000.0f);
        private Cannon mCannon;
        private bool mDead;
        private uint mScore;

        /// <summary>
        /// Parks the current ragdoll at the spawn point, frozen, cleared of force and at alpha 0,
        /// and marks the character dead so HandleInput hands control to the cannon.
        /// </summary>
        public void Reset()
        {
            mAlpha = 0;
            mCurrentRagDoll.SetPosition(mSpawnPosition, Vector2.One * 0.5f, 0.0f);
            mCurrentRagDoll.ClearForce();
            mCurrentRagDoll.Freeze(true);
            mDead = true;

            mDashReset = true;
            mCurrentRagDoll.Dash = mDashReset;

            mCannon.Show();
            // Setting the timer to the full duration ends any invincibility and makes Update skip
            // its flash block, which would otherwise overwrite the alpha of 0 set above.
            mInvincibleTime = mInvincibleDuration;
        }

        public void ResetScore()
        {
            mScore = 0;
        }

        /// <summary>
        /// Unfreezes the current ragdoll at the spawn point, launches it with the cannon, eases the
        /// camera scale back to 1.0 and marks the character alive.
        /// </summary>
        public void Spawn()
        {
            mAlpha = 255;

            mCurrentRagDoll.SetPosition(mSpawnPosition, Vector2.One * 0.5f, 0.0f);
            mCurrentRagDoll.ClearForce();
            mCurrentRagDoll.Freeze(false);

            Vector2 cannonFacing = new Vector2(
               Utility.SinRadians(-mCannon.Rotation),
               Utility.CosRadians(mCannon.Rotation));

            // Normalising keeps the launch force at 16000 in magnitude whatever the cannon
            // rotation; the minus sign pushes the ragdoll against the computed facing vector.
            cannonFacing.Normalize();

            mCurrentRagDoll.ApplyForce(cannonFacing * -16000.0f);

            mCannon.Shoot();

            Camera.Instance.SetTargetScale(1.0f);
            Camera.Instance.SetQuadraticEase(1000.0f, Camera.CameraEaseMode.EASE_MODE_SCALE);

            mDead = false;
        }

        /// <summary>
        /// Revives the character at a given position without the cannon: there is no launch force
        /// and no shot, and invincibility is left as it is.
        /// </summary>
        public void SoftSpawn(Vector2 position)
        {
            mAlpha = 255;

            mCurrentRagDoll.SetPosition(position, Vector2.One * 0.5f, 0.0f);
            mCurrentRagDoll.ClearForce();
            mCurrentRagDoll.Freeze(false);

            Camera.Instance.SetTargetScale(1.0f);
            Camera.Instance.SetQuadraticEase(1000.0f, Camera.CameraEaseMode.EASE_MODE_SCALE);

            mDead = false;
        }

        public void DeleteEntity()
        {
            mRagDollRight.Delete();
            mRagDollLeft.Delete();
            mRagDollFront.Delete();
        }

        /// <summary>
        /// The cannon is fetched first because Reset, called last, calls mCannon.Show and also
        /// needs mCurrentRagDoll to be set.
        /// </summary>
        public Character(GameScreen gameScreen, Vector2 spawnPos)
        {
            mCannon = EntitiesManager.GetFirstCannon();
            mDead = true;

            mSpawnPosition = spawnPos;

            mGameScreen = gameScreen;

            /* Initialise the right-pose ragdoll. */
            mRagDollRight = new RagdollSlinky(gameScreen.ScreenManager.GraphicsDevice,
                gameScreen.ScreenManager.Content,
                PhysicsHelper.PhysicsSimulator,
                "./Content/xml/ragdoll/ragdoll.xml",
                spawnPos, 0.0f, Vector2.One * 0.35f, "Body", this);

            mRagDollRight.AddExpression(Framework.Expression.HAPPY, "./texture/character/slinky_head_side_happy");
            mRagDollRight.AddExpression(Framework.Expression.PAIN, "./texture/character/slinky_head_side_pain");
            mRagDollRight.Expression = Expression.NONE; // Default expression

            mRagDollRight.RagDollType = RagDollType.RIGHT;
            mRagDollRight.Loop        = false;
            mRagDollRight.PlaySpeed   = 1.5f;
            mRagDollRight.MaxImpulse  = 20.0f;

            /* Initialise the left-pose ragdoll. */
            mRagDollLeft = new RagdollSlinky(gameScreen.ScreenManager.GraphicsDevice,
                    gameScreen.ScreenManager.Content,
                    PhysicsHelper.PhysicsSimulator,
                    "./Content/xml/ragdoll/ragdoll_invert.xml",
                    spawnPos, 0.0f, Vector2.One * 0.35f, "Body",this);

            mRagDollLeft.AddExpression(Framework.Expression.HAPPY, "./texture/character/slinky_head_invert_happy");
            mRagDollLeft.AddExpression(Framework.Expression.PAIN, "./texture/character/slinky_head_invert_pain");
            mRagDollLeft.Expression = Expression.NONE; // Default expression

            mRagDollLeft.RagDollType = RagDollType.LEFT;
            mRagDollLeft.Loop        = false;
            mRagDollLeft.PlaySpeed   = 1.5f;
            mRagDollLeft.MaxImpulse  = 20.0f;

            /* Initialise the front-pose ragdoll. */
            mRagDollFront = new RagdollSlinky(gameScreen.ScreenManager.GraphicsDevice,
                    gameScreen.ScreenManager.Content,
                    PhysicsHelper.PhysicsSimulator,
                    "./Content/xml/ragdoll/ragdoll_front_2.xml",
                    spawnPos, 0.0f, Vector2.One * 0.35f, "Body", this);

            mRagDollFront.AddExpression(Framework.Expression.HAPPY, "./texture/character/slinky_head_front_happy");
            mRagDollFront.AddExpression(Framework.Expression.PAIN, "./texture/character/slinky_head_front_pain");
            mRagDollFront.Expression = Expression.NONE; // Default expression

            mRagDollFront.RagDollType = RagDollType.FRONT;
            mRagDollFront.Loop        = false;
            mRagDollFront.PlaySpeed   = 1.5f;
            mRagDollFront.MaxImpulse  = 20.0f;

            /* Right-pose ragdoll will be the initial state.*/
            mCurrentRagDoll = mRagDollRight;
            mCurrentType = RagDollType.RIGHT;
            mExpression = Expression.NONE;
            // Left and front start frozen at spawnPos; they are only moved to mOutOfMapPosition
            // after a pose switch swaps them out.
            mRagDollLeft.Freeze(true);
            mRagDollFront.Freeze(true);

            Reset();
        }

        /// <summary>
        /// mScreamCountDown drops by the frame time each Update. ScreamingHit sets it back to
        /// mScreamDelay, and so does Update once it has reached zero, if body 1 moves at 1500 or
        /// more or its Y velocity crosses the 100 threshold.
        /// </summary>
        private float mScreamCountDown = 500.0f;
        private const int mScreamDelay = 500;

        public void ScreamingHit()
        {
            mScreamCountDown = mScreamDelay;        
        }

        bool mScreamDirUp = false;

        public void Update(float elapsedMilliseconds)
        {
            mScreamCountDown -= elapsedMilliseconds;

            //Check velocity direction
            bool upDir;

            if(mCurrentRagDoll.GetBody(1).LinearVelocity.Y < 100)
                upDir = true;
            else
                upDir = false;
 

            if (mScreamCountDown <= 0)
            {
                if (mCurrentRagDoll.GetBody(1).LinearVelocity.Length() >= 1500)
                    mScreamCountDown = mScreamDelay;
                else if (mScreamDirUp != upDir)
                    mScreamCountDown = mScreamDelay;
            }

            mScreamDirUp = upDir;

            // Movement force is applied only while alive, not grabbing and not using an ability. A
            // stick X of 0.5 gives mMoveVec (4, 0) and a force of (64, 0) on a 16 ms frame, while
            // lengths at or below 0.01 are ignored.
            if (mDead == false && mGrabbing == null && mUsingAbility == false)
            {
                if (mMoveVec.Length() > 0.01)
                {
                    mCurrentRagDoll.ApplyForce("Body", mMoveVec * elapsedMilliseconds);
                }
            }

            mCurrentRagDoll.Update(elapsedMilliseconds);

            if (mWall != null)
            {
                mWallDuration += elapsedMilliseconds;

                if (mWallDuration > mWallDelay)
                {
                    mWall = null;
                    mWallDuration = 0.0f;
                }
            }

            if (mExpressionChanged)
            {
                // The check comes before the decrement, so the face reverts on the update after
                // the timer goes negative: from 3000 on 16 ms frames it reaches -8 after 188
                // updates and clears on the 189th.
                if (mExpressionDuration < 0.0f)
                {
                    mExpression = Expression.NONE;
                    mExpressionChanged = false;
                }
                else
                {
                    mExpressionDuration -= elapsedMilliseconds;
                }
            }

            // An ability is updated only when its key's bit is set in mAvailableAbilities.
            foreach (KeyValuePair<AbilityType, Ability> pair in mAbilities)
            {
                if ((mAvailableAbilities & (int)pair.Key) != 0)
                {
                    pair.Value.Update(elapsedMilliseconds);
                }
            }

            if (mUsingAbility)
            {
                mHoldBDuration += elapsedMilliseconds;
            }

            // Update alpha channel (flashing if invulnerable)
            if (mInvincibleTime < mInvincibleDuration)
            {
                // Once the timer reaches 2000 ms, alpha is set to 255 and this block stops running
                // until SetInvincible zeroes the timer again.
                mInvincibleTime += elapsedMilliseconds;
                if (mInvincibleTime >= mInvincibleDuration)
                {
                    mAlpha = 255;
                }
                else
                {
                    // Flash between transparent and opaque
                    int mod = (int)(mInvincibleTime / mInvincibleFlashDuration);
                    // The flash phase is the elapsed time in whole 100 ms steps: at 150 ms the
                    // step is 1 (odd) and alpha is 50, and at 250 ms it is 2 (even) and alpha is
                    // 255.
                    mAlpha = (byte)((mod % 2 == 0) ? 255 : 50);
                }
            }
        }

        /// <summary>
        /// While alive and not grabbing, holding B uses dash when dash is enabled and the stick is
        /// pushed past 0.5, and wall-run otherwise; releasing B deactivates both and clears the
        /// hold time. While grabbing, mUsingAbility and mMoveVec keep their last values, and while
        /// dead, input aims the cannon.
        /// </summary>
        public void HandleInput(InputState input)
        {
            if (mDead == false)
            {
                if (mGrabbing == null)
                {
                    if (input.B)
                    {
                        if ((mAvailableAbilities & (int)AbilityType.DASH) != 0 && input.LeftThumbStick.Length() > 0.5f)
                        {
                            mAbilities[AbilityType.DASH].Activate(input);
                        }
                        else if ((mAvailableAbilities & (int)AbilityType.WALL_RUN) != 0)
                        {
                            mAbilities[AbilityType.WALL_RUN].Activate(input);
                        }

                        mUsingAbility = true;
                    }
                    else
                    {
                        if ((mAvailableAbilities & (int)AbilityType.DASH) != 0)
                        {
                            mAbilities[AbilityType.DASH].Deactivate();
                        }

                        if ((mAvailableAbilities & (int)AbilityType.WALL_RUN) != 0)
                        {
                            mAbilities[AbilityType.WALL_RUN].Deactivate();
                        }

                        mUsingAbility = false;

                        mHoldBDuration = 0.0f;
                    }

                    // Only horizontal steering comes from the stick; Y is zeroed.
                    mMoveVec.X = input.LeftThumbStick.X * mMoveSpeed;
                    mMoveVec.Y = 0.0f;
                }
            }
            else
            {
                mCannon.HandleInput(input);

                if (input.MenuSelect)
                {
                    Spawn();
                }
            }
        }

        /// <summary>
        /// The expression is copied onto the current ragdoll at draw time so it follows whichever
        /// ragdoll is active after a pose switch.
        /// </summary>
        public void DrawCharacter(GameTime gameTime)
        {
            mCurrentRagDoll.Expression = mExpression;
            mCurrentRagDoll.Draw(mGameScreen.ScreenManager.SpriteBatch, mAlpha);
        }

        /// <summary>
        /// Only "sprint" is handled; other strings leave the ragdoll and animation untouched but
        /// still re-copy the dash flag.
        /// </summary>
        public void SwitchToLeftPose(String pose)
        {
            switch(pose)
            {
                case "sprint":
                    mCurrentRagDoll.Stop();

                    if (mCurrentType != RagDollType.LEFT)
                    {
                        // MatchRagDoll runs with the outgoing ragdoll while it is still in place,
                        // before that one is moved to mOutOfMapPosition and frozen.
                        mRagDollLeft.MatchRagDoll(mCurrentRagDoll);

                        mCurrentRagDoll.SetPosition(mOutOfMapPosition, mCurrentRagDoll.Scale, mCurrentRagDoll.Rotation);
                        mCurrentRagDoll.Freeze(true);

                        // The incoming ragdoll is still frozen, by the constructor or by an
                        // earlier swap, so it has to be unfrozen right after becoming current.
                        mCurrentRagDoll = mRagDollLeft;

                        //WARNING: This needs to be here!
                        mCurrentRagDoll.Freeze(false);

                        mCurrentType = RagDollType.LEFT;
                    }

                    mCurrentRagDoll.Play("sprint");

                    break;

                default:
                    break;

            }

            mCurrentRagDoll.Dash = mDashReset;
        }

        /// <summary>
        /// "leap" and "Ball" share the hand-over to the right ragdoll and differ only in the
        /// animation played; other strings only re-copy the dash flag.
        /// </summary>
        public void SwitchToRightPose(String pose)
        {
            switch(pose)
            {
                case "leap":
                case "Ball":

                    mCurrentRagDoll.Stop();

                    if (mCurrentType != RagDollType.RIGHT)
                    {
                        mRagDollRight.MatchRagDoll(mCurrentRagDoll);

                        mCurrentRagDoll.SetPosition(mOutOfMapPosition, mCurrentRagDoll.Scale, mCurrentRagDoll.Rotation);
                        mCurrentRagDoll.Freeze(true);

                        mCurrentRagDoll = mRagDollRight;

                        //WARNING: This needs to be here!
                        mCurrentRagDoll.Freeze(false);


                        mCurrentType = RagDollType.RIGHT;
                    }

                    if (pose == "leap")
                    {
                        mCurrentRagDoll.Play("leap");
                    }
                    else
                    {
                        mCurrentRagDoll.Play("Ball");
                    }

                    break;

                default:
                    break;
            }

            mCurrentRagDoll.Dash = mDashReset;
        }

        /// <summary>
        /// Same hand-over as the other pose switches, for the front ragdoll and the "star"
        /// animation.
        /// </summary>
        public void SwitchToFrontPose(String pose)
        {
            switch (pose)
            {
                case "star":

                    mCurrentRagDoll.Stop();

                    if (mCurrentType != RagDollType.FRONT)
                    {
                        mRagDollFront.MatchRagDoll(mCurrentRagDoll);

                        mCurrentRagDoll.SetPosition(mOutOfMapPosition, mCurrentRagDoll.Scale, mCurrentRagDoll.Rotation);
                        mCurrentRagDoll.Freeze(true);

                        mCurrentRagDoll = mRagDollFront;

                        mCurrentRagDoll.Freeze(false);

                        mCurrentType = RagDollType.FRONT;
                    }

                    mCurrentRagDoll.Play("star");

                    break;

                default:
                    break;
            }

            mCurrentRagDoll.Dash = mDashReset;
        }

        public void EndPose()
        {
            mCurrentRagDoll.Stop();
        }

        public void SetInvincible()
        {
            mInvincibleTime = 0;
        }

        /// <summary>
        /// Replaces the whole ability set. DASH_UP by itself also creates a dash with its dash-up
        /// option on. The LEGEND rank makes dash unlimited.
        /// </summary>
        public void SetAbility(int flags)
        {
            // Each call builds a new dictionary, so previous ability objects and their state are
            // dropped and the flags are stored exactly as given.
            mAvailableAbilities = flags;

            mAbilities = new Dictionary<AbilityType, Ability>();

            if ((flags & (int)AbilityType.DASH) != 0)
            {
                mAbilities.Add(AbilityType.DASH, new Dash(this, (flags & (int)AbilityType.DASH_UP) != 0));

                // The rank is read only here, so a later rank change affects dash only after
                // SetAbility runs again.
                if ( ProgressTracker.Instance.Rank == Rank.LEGEND )
                {
                    ((Dash)mAbilities [ AbilityType.DASH ]).UnlimitedDash = true;
                }
            }
            else if ((flags & (int)AbilityType.DASH_UP) != 0)
            {
                mAbilities.Add(AbilityType.DASH, new Dash(this, true));

                if ( ProgressTracker.Instance.Rank == Rank.LEGEND )
                {
                    ((Dash)mAbilities [ AbilityType.DASH ]).UnlimitedDash = true;
                }
            }
            
            if ((flags & (int)AbilityType.WALL_RUN) != 0)
            {
                mAbilities.Add(AbilityType.WALL_RUN, new WallJump(this));
            }
        }
        #endregion
    }
}
