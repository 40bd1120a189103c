/*
 * Runs the player's cannon: a stick-steered body held within ±35 degrees, which slides away along
 * +Y when fired and slides back when shown, plus a tutorial image that pulses while the cannon is
 * up. HandleInput turns it and plays a rotate cue. Shoot, Hide and Disable take it away, and Show
 * and Reset bring it back. Update advances the slide and the tutorial fade, which DrawFront then
 * renders. Together, mHide and mSliding select the state: sliding out, sliding in, hidden, or
 * ready for input.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using BRABEDOR.Framework;

namespace BRABEDOR
{
    public class Cannon : FrontandBackProps
    {
        const string mTextureName = "./texture/props/cannon/cannon";
        const string mTextureLauncherName = "./texture/props/cannon/launcher";
        /// <summary>
        /// Elapsed time is added to the slide directly, so one unit of time moves one unit of
        /// distance.
        /// </summary>
        const float mSlideDistance = 255f;

        const float mRotateSpeed = 0.05f;
        /// <summary>
        /// 35/360 × 2π ≈ 0.611, so the cannon can swing about 0.611 rad either side of zero.
        /// </summary>
        const float mRotationLeftLimit = -35f / 360 * MathHelper.TwoPi;
        const float mRotationRightLimit = 35f / 360 * MathHelper.TwoPi;

        static Texture2D mCannonTutorialTexture;
        Vector2 mCannonTutorialShowPosition;
        /// <summary>
        /// Tutorial alpha on a 0–255 scale, divided by 255 when drawn; elapsed time changes it one
        /// unit per unit of time.
        /// </summary>
        float mCannonTutorialFade;
        bool mCannonTutorialFadeDown;
        float mCannonTutorialLagTimer;

        private Sprite mLauncherSprite;
 
        /// <summary>
        /// Becomes true once the cannon has fired or been disabled; Show sets it false again.
        /// </summary>
        public bool Launched = false;
        private bool mHide = false;
        private bool mSliding = false;
        /// <summary>
        /// Current shift along +Y from mOriginalPosition, from 0 (in place) to mSlideDistance
        /// (fully away).
        /// </summary>
        private float mSlideOffset = 0f;
        Vector2 mOriginalPosition;

        /// <summary>
        /// Rotation at which the rotate cue last started; the cue plays again only after the cannon
        /// turns more than 0.2 rad from here.
        /// </summary>
        float mPrevRotation = 0;
        uint mPlayingCue;

        #region SetUp

        public Cannon(Vector2 position, Vector2 scaleFactor, float rotation)
            : base(EntityType.CANNON)
        {
            // Launcher Sprite
            mLauncherSprite = new Sprite(Screens.ScreenManager.Instance.Content, mTextureLauncherName, Anchor.MID_MID);

            // Cannon Sprite
            Sprite mSpriteCannon = new Sprite(Screens.ScreenManager.Instance.Content, mTextureName, Anchor.BOT_MID);
            mSpriteCannon.ScaleFactor = scaleFactor;

            SetupSprite(mSpriteCannon);

            // Set position and rotation.
            Position = position;
            // The rotation is applied here and copied to the launcher, then the cannon's own
            // Rotation is reset to 0 below, so only the launcher keeps the constructed angle.
            Rotation = rotation;

            mLauncherSprite.Position = position;
            mLauncherSprite.Rotation = rotation;

            // Saved before any slide; Update and Reset measure every slide offset from this point.
            mOriginalPosition = Position;

            // Rotation reset.
            Rotation = 0;

            // Setup Tutorial
            mCannonTutorialTexture = Screens.ScreenManager.Instance.Content.Load<Texture2D>("./texture/tutorial/cannon_tutorial");
            mCannonTutorialShowPosition = Position;
            // Shifting by half the texture size (>> 1) centres the tutorial image on the cannon,
            // e.g. a 128-wide texture moves 64 left. The position is fixed here and does not
            // follow the slide.
            mCannonTutorialShowPosition.X -= mCannonTutorialTexture.Width >> 1;
            mCannonTutorialShowPosition.Y -= mCannonTutorialTexture.Height >> 1;
            mCannonTutorialFade = 0;
            mCannonTutorialFadeDown = false;
            mCannonTutorialLagTimer = 0;
        }

        public Cannon(PropsData data)
            : base(EntityType.CANNON)
        {
            // Launcher Sprite
            mLauncherSprite = new Sprite(Screens.ScreenManager.Instance.Content, mTextureLauncherName, Anchor.MID_MID);

            // Cannon Sprite
            Sprite mSpriteCannon = new Sprite(Screens.ScreenManager.Instance.Content, mTextureName, Anchor.BOT_MID);
            mSpriteCannon.ScaleFactor = data.ScaleFactor;

            SetupSprite(mSpriteCannon);

            // Set position and rotation.
            Position = data.Body.Position;
            Rotation = data.Body.Rotation;

            mLauncherSprite.Position = data.Body.Position;
            mLauncherSprite.Rotation = data.Body.Rotation;

            mOriginalPosition = Position;

            // Rotation reset.
            Rotation = 0;

            // Setup Tutorial
            mCannonTutorialTexture = Screens.ScreenManager.Instance.Content.Load<Texture2D>("./texture/tutorial/cannon_tutorial");
            mCannonTutorialShowPosition = Position;
            mCannonTutorialShowPosition.X -= mCannonTutorialTexture.Width >> 1;
            mCannonTutorialShowPosition.Y -= mCannonTutorialTexture.Height >> 1;
            mCannonTutorialFade = 0;
            mCannonTutorialFadeDown = false;
            mCannonTutorialLagTimer = 0;
        }

        #endregion

        public override void Reset()
        {
            base.Reset();

            mHide = false;
            mSliding = false;
            Rotation = 0;
            mSlideOffset = 0f;
            mCannonTutorialFadeDown = false;
            mCannonTutorialLagTimer = 0;
            mCannonTutorialFade = 0;

            // Reset puts the cannon at its original point with rotation 0, then Show sets the
            // offset to mSlideDistance, so the next Update moves it out along +Y and slides it
            // back in.
            Position = mOriginalPosition;
            mLauncherSprite.Position = mOriginalPosition;

            Show();
        }

        public void HandleInput(InputState input)
        {
            // Steering works only while the cannon is shown and not sliding.
            if (!mHide && !mSliding)
            {
                // A full stick adds 0.05 rad per call, and the result is then clamped to the ±35
                // degree limits.
                Rotation += input.LeftThumbStick.X * mRotateSpeed;
                if (Rotation < mRotationLeftLimit)
                    Rotation = mRotationLeftLimit;
                else if (Rotation > mRotationRightLimit)
                    Rotation = mRotationRightLimit;

                // The rotate cue restarts whenever the cannon has turned more than 0.2 rad since
                // the last start, e.g. a turn from 0 to 0.25. Any call below that threshold stops
                // the last started cue.
                if (System.Math.Abs(mPrevRotation - Rotation) > 0.2f)
                {
                    mPlayingCue = Sound.Instance.PlayCue("game", "cannon_rotate");
                    mPrevRotation = Rotation;
                }
                else
                {
                    Sound.Instance.StopCue(mPlayingCue, Microsoft.Xna.Framework.Audio.AudioStopOptions.AsAuthored);
                }
            }
        }

        public override void Update(float elapsedMilliseconds)
        {
            // While sliding, mHide picks the direction: hiding grows the offset from 0 to
            // mSlideDistance, showing shrinks it back to 0. For example, at 16 per step each slide
            // takes 16 steps.
            if (mSliding)
            {
                if (mHide)
                {
                    mSlideOffset += elapsedMilliseconds;
                    if (mSlideOffset >= mSlideDistance)
                    {
                        mSlideOffset = mSlideDistance;
                        mSliding = false;
                        Visible = false;
                    }
                }
                else
                {
                    mSlideOffset -= elapsedMilliseconds;
                    if (mSlideOffset <= 0)
                    {
                        mSlideOffset = 0f;
                        mSliding = false;
                    }
                }

                Position = new Vector2(mOriginalPosition.X, mOriginalPosition.Y + mSlideOffset);
            }

            // Tutorial Arrow
            if (mHide)
            {
                // Once hidden, the tutorial fades to 0 and stays there; it can dip below 0 for one
                // step before the next call sets it to 0.
                if (mCannonTutorialFade > 0)
                    mCannonTutorialFade -= elapsedMilliseconds;
                else
                    mCannonTutorialFade = 0;
            }
            else
            {
                if (mCannonTutorialFadeDown == true)
                {
                    mCannonTutorialFade -= elapsedMilliseconds;
                    if (mCannonTutorialFade < 0)
                    {
                        mCannonTutorialFade = 0;
                        mCannonTutorialFadeDown = false;
                    }
                }
                else
                {
                    // While shown, the tutorial cycles: it fades up to 255, holds until the lag
                    // timer passes 3000, fades down to 0, then starts over. The lag timer advances
                    // only on steps where the fade is clamped at 255.
                    mCannonTutorialFade += elapsedMilliseconds;
                    if (mCannonTutorialFade > 255f)
                    {
                        mCannonTutorialFade = 255f;

                        mCannonTutorialLagTimer += elapsedMilliseconds;
                        if (mCannonTutorialLagTimer > 3000)
                        {
                            mCannonTutorialFadeDown = true;
                            mCannonTutorialLagTimer = 0f;
                        }
                    }
                }
            }

            base.Update(elapsedMilliseconds);
        }

        public override void DrawFront()
        {
            // This class is built with the type-only base constructor, so it has no front sprite
            // and Visible reads the cannon sprite.
            if (Visible == false) return;

            base.Draw();
            
            // Launcher
            mLauncherSprite.Position = Position;
            // Small depth offsets keep a fixed layering: the launcher sits just below the cannon's
            // depth value and the tutorial image just below that.
            mLauncherSprite.Depth = mSprite.Depth - 0.00001f;
            mLauncherSprite.RenderBasic(Screens.ScreenManager.Instance.SpriteBatch);

            // Tutorial Arrow
            Screens.ScreenManager.Instance.SpriteBatch.Draw(mCannonTutorialTexture, mCannonTutorialShowPosition, null,
                                                            Utility.WhiteAlpha(mCannonTutorialFade / 255f), 0f, 
                                                            Vector2.Zero, Vector2.One, 
                                                            SpriteEffects.None, mSprite.Depth - 0.00002f);
        }

        /// <summary>
        /// Jumps straight to the fully hidden state with no slide, as if a hide had already
        /// finished.
        /// </summary>
        public void Disable()
        {
            Visible = false;
            mSliding = false;
            mHide = true;
            mSlideOffset = mSlideDistance;
            mCannonTutorialFadeDown = false;
            mCannonTutorialLagTimer = 0;
            Launched = true;
        }

        public void Shoot()
        {
            // Hide starts the slide and already sets Launched; the sounds play at once, not when
            // the slide ends.
            Hide();

            Sound.Instance.PlayCue("game", "cannon_shoot");
            Sound.Instance.PlayCue("game", "crowd_bewildered");

            Launched = true;
        }

        private void Hide()
        {
            mSliding = true;
            mHide = true;
            mSlideOffset = 0f;
            mCannonTutorialFadeDown = false;
            mCannonTutorialLagTimer = 0f;
            Launched = true;
        }

        /// <summary>
        /// Starting at mSlideDistance with mSliding set, the cannon slides back in over the
        /// following updates.
        /// </summary>
        public void Show()
        {
            Visible = true;
            mSliding = true;
            mHide = false;
            mSlideOffset = mSlideDistance;
            Launched = false;
        }
    }
}
