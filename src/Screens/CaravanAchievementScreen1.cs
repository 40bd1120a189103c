/*
 * Shows four achievement icons in a row, locked or unlocked according to ProgressTracker, and lets
 * the player move a highlighted selection left and right or back out. Update stores the frame time
 * in the static deltaTime, and HandleInput spends it on the static inputDelay countdown that
 * throttles repeated presses. Because these fields are static, every instance of the screen shares
 * them. selectedEntry decides which item is Active and in what order Draw paints the icons. On
 * cancel, the items fly back to the caravan's achievement position before the screen exits.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Storage;

namespace BRABEDOR.Screens
{
    class CaravanAchievementScreen1: GameScreen
    {
        // How long the user have to wait before pressing the next buttons
        static float inputDuration = 150f;

        // How much time between each update.
        static float deltaTime = 0;

        // Duration before next input is accepted
        static float inputDelay = 0;

        // Color of welcome sign
        static Color titleColor = Color.White;

        // The primary selected entry
        int selectedEntry = 0;

        /// <summary>
        /// Items 1 to 4 correspond to selectedEntry values 0 to 3.
        /// </summary>
        CaravanAchievementItem mAchievementItem1;
        CaravanAchievementItem mAchievementItem2;
        CaravanAchievementItem mAchievementItem3;
        CaravanAchievementItem mAchievementItem4;

        // press B to go back
        ScreenItemPressBtoGoBack mPressB;

        //lowerBar
        Texture2D mLowerBar;
        /// <summary>
        /// Set to x 0, y 546 in LoadGraphicsContent.
        /// </summary>
        Vector2 mLowerBarPos;


        public CaravanAchievementScreen1()
            : base()
        {
            // These durations match the 0.5 s fly-in and the 0.4 s fly-out given to the items, so
            // the icons move in step with the screen fade.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.4);
            IsPopup = false;

            //container
            mAchievementItem1 = new CaravanAchievementItem();
            mAchievementItem2 = new CaravanAchievementItem();
            mAchievementItem3 = new CaravanAchievementItem();
            mAchievementItem4 = new CaravanAchievementItem();

            // All four icons start their fly-in from the same point, the caravan's first
            // achievement position, and then spread to the positions set in LoadGraphicsContent.
            Vector2 tmp = Caravan.Instance.GetAchievement1Pos();
            mAchievementItem1.SetTransitionIn(tmp, 0.5f);
            mAchievementItem2.SetTransitionIn(tmp, 0.5f);
            mAchievementItem3.SetTransitionIn(tmp, 0.5f);
            mAchievementItem4.SetTransitionIn(tmp, 0.5f);

            //remove red dot if player did see it.
            if (BRABEDOR.Framework.ProgressTracker.Instance.GetIsNewUnlocked(BRABEDOR.Framework.IsNewCaravanUnlock.UNLOCK1ACHIEVEMENT))
            {
                // The flag is cleared and saved only when it is currently set, so reopening the
                // screen does not write progress again.
                BRABEDOR.Framework.ProgressTracker.Instance.SetIsNewUnlock(BRABEDOR.Framework.IsNewCaravanUnlock.UNLOCK1ACHIEVEMENT, false);
                BRABEDOR.Framework.ProgressTracker.Instance.Save();
            }

            // press B to Go back
            mPressB = new ScreenItemPressBtoGoBack();
        }

        /// <summary>
        /// Each Init takes the locked and unlocked texture paths, the item's final centre on screen
        /// and the achievement it reports.
        /// </summary>
        public override void LoadGraphicsContent()
        {
            base.LoadGraphicsContent();
            // setting Array Item 1-4

            mAchievementItem1.Init(ScreenManager,
                "./texture/caravan/achievement/locked/01bestnewtalent",
                "./texture/caravan/achievement/unlocked/01bestnewtalent",
                new Vector2(256f, 630f),
                BRABEDOR.Framework.Achievements.BEST_NEW_TALENT);
            // The icons are spaced 256 px apart along y 630: x is 256, 512, 768 and 1024.
            mAchievementItem2.Init(ScreenManager,
                "./texture/caravan/achievement/locked/02stagehand",
                "./texture/caravan/achievement/unlocked/02stagehand",
                new Vector2(512f, 630f),
                BRABEDOR.Framework.Achievements.STAGEHAND);
            mAchievementItem3.Init(ScreenManager,
                "./texture/caravan/achievement/locked/07classicact",
                "./texture/caravan/achievement/unlocked/07classicact",
                new Vector2(768f, 630f),
                BRABEDOR.Framework.Achievements.CLASSIC_ACT);
            mAchievementItem4.Init(ScreenManager,
                "./texture/caravan/achievement/locked/03risetofame",
                "./texture/caravan/achievement/unlocked/03risetofame",
                new Vector2(1024f, 630f),
                BRABEDOR.Framework.Achievements.RISE_TO_FAME);
            //set first.
            mAchievementItem1.Active = true;

            //lower bar
            mLowerBar = ScreenManager.Content.Load<Texture2D>(
                    "./texture/caravan/unlockart/concept_text_box");
            // Later the bar is drawn tinted by TransitionAlpha, so it fades together with the
            // screen.
            mLowerBarPos = new Vector2(0f, 546f);



            // press B To Go Back.
            mPressB.Init(ScreenManager, new Vector2(640f, 630f));


        }

        /// <summary>
        /// Draws the four icons, then the lower bar, then the back prompt, all within a single
        /// sprite batch.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Darkens whatever is behind this screen by two thirds of the current transition
            // alpha.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);


            #region Bad Code

            // All this if else spagetti just for the texture not to overlap..
            // and since it doesn't really matter..(Only 4) its alright :)

            // If its the first Sprite
            if (selectedEntry == 0)
            {
                // Draw from right to left
                mAchievementItem2.Draw(!BRABEDOR.Framework.ProgressTracker.Instance.GetAchievement(BRABEDOR.Framework.Achievements.STAGEHAND));
                // Each Draw receives true when ProgressTracker reports the achievement as not yet
                // earned, which selects the locked look.
                mAchievementItem3.Draw(!BRABEDOR.Framework.ProgressTracker.Instance.GetAchievement(BRABEDOR.Framework.Achievements.CLASSIC_ACT));
                mAchievementItem4.Draw(!BRABEDOR.Framework.ProgressTracker.Instance.GetAchievement(BRABEDOR.Framework.Achievements.RISE_TO_FAME));

                // The selected icon is always drawn last in its branch, so it renders above any
                // neighbour it overlaps, including its glow.
                mAchievementItem1.Draw(!BRABEDOR.Framework.ProgressTracker.Instance.GetAchievement(BRABEDOR.Framework.Achievements.BEST_NEW_TALENT));
            }
            // if its the second Sprite
            else if (selectedEntry == 1)
            {
                mAchievementItem1.Draw(!BRABEDOR.Framework.ProgressTracker.Instance.GetAchievement(BRABEDOR.Framework.Achievements.BEST_NEW_TALENT));

                mAchievementItem3.Draw(!BRABEDOR.Framework.ProgressTracker.Instance.GetAchievement(BRABEDOR.Framework.Achievements.CLASSIC_ACT));
                mAchievementItem4.Draw(!BRABEDOR.Framework.ProgressTracker.Instance.GetAchievement(BRABEDOR.Framework.Achievements.RISE_TO_FAME));

                // Item 2 is drawn last here because selectedEntry 1 is the highlighted entry.
                mAchievementItem2.Draw(!BRABEDOR.Framework.ProgressTracker.Instance.GetAchievement(BRABEDOR.Framework.Achievements.STAGEHAND));
            }
            // If its the third Sprite
            else if (selectedEntry == 2)
            {
                mAchievementItem1.Draw(!BRABEDOR.Framework.ProgressTracker.Instance.GetAchievement(BRABEDOR.Framework.Achievements.BEST_NEW_TALENT));
                mAchievementItem2.Draw(!BRABEDOR.Framework.ProgressTracker.Instance.GetAchievement(BRABEDOR.Framework.Achievements.STAGEHAND));

                mAchievementItem4.Draw(!BRABEDOR.Framework.ProgressTracker.Instance.GetAchievement(BRABEDOR.Framework.Achievements.RISE_TO_FAME));

                // Item 3 comes last for selectedEntry 2, so it sits on top.
                mAchievementItem3.Draw(!BRABEDOR.Framework.ProgressTracker.Instance.GetAchievement(BRABEDOR.Framework.Achievements.CLASSIC_ACT));
            }
            // if its the fourth Sprite
            else if (selectedEntry == 3)
            {
                mAchievementItem1.Draw(!BRABEDOR.Framework.ProgressTracker.Instance.GetAchievement(BRABEDOR.Framework.Achievements.BEST_NEW_TALENT));
                mAchievementItem2.Draw(!BRABEDOR.Framework.ProgressTracker.Instance.GetAchievement(BRABEDOR.Framework.Achievements.STAGEHAND));
                mAchievementItem3.Draw(!BRABEDOR.Framework.ProgressTracker.Instance.GetAchievement(BRABEDOR.Framework.Achievements.CLASSIC_ACT));
               
                // For selectedEntry 3 the natural order already puts item 4 on top.
                mAchievementItem4.Draw(!BRABEDOR.Framework.ProgressTracker.Instance.GetAchievement(BRABEDOR.Framework.Achievements.RISE_TO_FAME));
            }

            #endregion

            //lower bar
            ScreenManager.SpriteBatch.Draw(mLowerBar,
                mLowerBarPos, BRABEDOR.Framework.Utility.WhiteAlpha(TransitionAlpha));

            // Only Draw When Finished
            if (this.IsFinishedTransitioning)
            {
                // press B to Go To previous Screen
                mPressB.Draw(ScreenManager, 1.0f);
            }


            // Ends the batch that Begin opened at the top of Draw, which must happen before the
            // frame is presented.
            ScreenManager.SpriteBatch.End();
        }

        /// <summary>
        /// Take the input from the user and convert it to something
        /// this program can use
        /// </summary>
        /// <param name="input">InputState</param>
        public override void HandleInput(InputState input)
        {
            // Allow input only when finished transitioning.
            if (inputDelay >= -1f)      // stop after 1f timer
                inputDelay -= deltaTime;

            // The countdown above runs even during transitions. It stops once it falls below -1,
            // so it cannot keep decreasing forever.
            if (!IsFinishedTransitioning)
                return;

            // After a press sets inputDelay to 150, and with frames of about 16.67 ms, the value
            // reaches 0 after nine HandleInput calls and input is accepted again.
            if (inputDelay <= 1f)
            {
                // move cursor left
                if (input.MenuLeft)
                {
                    // The delay restarts even when the selection is already at the left edge, so
                    // holding Left still repeats at the throttled rate.
                    inputDelay = inputDuration;
                    // if not left most item play sound
                    if (selectedEntry != 0)
                        BRABEDOR.Framework.Sound.Instance.PlayCue("menu", "MenuMove");

                    // Select the item on the left..
                    selectedEntry -= 1;
                    // For example, from 0 a Left gives -1, which is clamped back to 0. No sound
                    // plays because the check above saw 0.
                    if (selectedEntry < 0)
                        selectedEntry = 0;

                    // Update Active item (Active item will have Glow Effect)
                    mAchievementItem1.Active = false;
                    // Clearing all four and then setting one keeps exactly one item glowing, the
                    // one that matches selectedEntry.
                    mAchievementItem2.Active = false;
                    mAchievementItem3.Active = false;
                    mAchievementItem4.Active = false;

                    if (selectedEntry == 0)
                        mAchievementItem1.Active = true;
                    else if (selectedEntry == 1)
                        mAchievementItem2.Active = true;
                    else if (selectedEntry == 2)
                        mAchievementItem3.Active = true;
                    else if (selectedEntry == 3)
                        mAchievementItem4.Active = true;
                }

                // Move cursor right
                if (input.MenuRight)
                {
                    // Same throttle as Left. Moving right is capped at index 3, the fourth item.
                    inputDelay = inputDuration;
                    // if not right most item play sound
                    if (selectedEntry != 3)
                        BRABEDOR.Framework.Sound.Instance.PlayCue("menu", "MenuMove");

                    selectedEntry += 1;
                    // From 3 a Right gives 4, which is clamped back to 3, and the sound check
                    // above already skipped the cue.
                    if (selectedEntry > 3)
                        selectedEntry = 3;

                    // Update Active item (Active item will have Glow Effect)
                    mAchievementItem1.Active = false;
                    mAchievementItem2.Active = false;
                    mAchievementItem3.Active = false;
                    mAchievementItem4.Active = false;

                    if (selectedEntry == 0)
                        mAchievementItem1.Active = true;
                    else if (selectedEntry == 1)
                        mAchievementItem2.Active = true;
                    else if (selectedEntry == 2)
                        mAchievementItem3.Active = true;
                    else if (selectedEntry == 3)
                        mAchievementItem4.Active = true;
                }

                // exit caravan
                if (input.MenuCancel)
                {
                    // Don't glow
                    mAchievementItem1.Active = false;
                    mAchievementItem2.Active = false;
                    mAchievementItem3.Active = false;
                    mAchievementItem4.Active = false;

                    // transit off
                    Vector2 orgin = Caravan.Instance.GetAchievement1Pos();
                    // The icons fly back to the point they came from over 0.4 s, matching
                    // TransitionOffTime.
                    mAchievementItem1.SetTransitionOff(orgin, 0.4f);
                    mAchievementItem2.SetTransitionOff(orgin, 0.4f);
                    mAchievementItem3.SetTransitionOff(orgin, 0.4f);
                    mAchievementItem4.SetTransitionOff(orgin, 0.4f);

                    // ExitScreen starts the screen's own transition off. The reject cue plays
                    // right after.
                    ExitScreen();
                    BRABEDOR.Framework.Sound.Instance.PlayCue("menu", "MenuReject");
                }
            }
        }


        /// <summary>
        /// Animates the achievement items and the go back icon.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Stored as milliseconds in the static field, so HandleInput's countdown uses whatever
            // frame time Update last recorded.
            deltaTime = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // animate item
            mAchievementItem1.Update();
            // Each item advances its own transition and glow every frame, whether or not input is
            // accepted.
            mAchievementItem2.Update();
            mAchievementItem3.Update();
            mAchievementItem4.Update();

            // Press B to Go Back Icon
            mPressB.Update(deltaTime);

            // Detect transition complete
            base.Update(gameTime, otherScreenHasFocus, false);
        }
    }
}
