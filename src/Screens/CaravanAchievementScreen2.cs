/*
 * Shows a second page of four caravan achievement items side by side, lets the player move a
 * highlight left and right, and closes on cancel. The constructor creates the items, starts their
 * fly-in from the caravan's second achievement position and clears the matching new-unlock flag.
 * LoadGraphicsContent then gives each item its locked and unlocked textures, slot and achievement,
 * and highlights the first one. Update stores the frame time in a static field that HandleInput
 * reads to count down its input delay, so repeated moves are paced by Update running.
 * selectedEntry and the items' Active flags are changed together so that only the highlighted item
 * is active.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using BRABEDOR.Framework;

namespace BRABEDOR.Screens
{
    class CaravanAchievementScreen2 : GameScreen
    {
        /// <summary>
        /// Milliseconds of wait set after each left or right press before HandleInput reads
        /// another.
        /// </summary>
        private static float inputDuration = 150f;
        /// <summary>
        /// Length of the last frame in milliseconds, written by Update and read by HandleInput;
        /// being static, it and inputDelay keep their values from one instance of this screen to
        /// the next.
        /// </summary>
        private static float deltaTime = 0f;
        /// <summary>
        /// Index 0 to 3 of the highlighted item; it decides which item is Active and which one Draw
        /// puts on top.
        /// </summary>
        private int selectedEntry;
        /// <summary>
        /// Remaining wait in milliseconds; left and right are read only once it has fallen to 1 or
        /// below.
        /// </summary>
        private static float inputDelay = 0f;

        private static Color titleColor = Color.White;
        /// <summary>
        /// mAchievementItem1 to mAchievementItem4 are the slots for selectedEntry 0 to 3, left to
        /// right.
        /// </summary>
        private CaravanAchievementItem mAchievementItem1;
        private CaravanAchievementItem mAchievementItem2;
        private CaravanAchievementItem mAchievementItem3;
        private CaravanAchievementItem mAchievementItem4;
        

        private ScreenItemPressBtoGoBack mPressB;

        /// <summary>
        /// Bar texture drawn after the items and before the press-B prompt, from y 546.
        /// </summary>
        private Texture2D mLowerBar;
        private Vector2 mLowerBarPos;



        public CaravanAchievementScreen2()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.4f);

            IsPopup = false;

            mAchievementItem1 = new CaravanAchievementItem();
            mAchievementItem2 = new CaravanAchievementItem();
            mAchievementItem3 = new CaravanAchievementItem();
            mAchievementItem4 = new CaravanAchievementItem();

            // All four items fly in from the same point over 0.5 s, matching TransitionOnTime.
            Vector2 target = Caravan.Instance.GetAchievement2Pos();
            mAchievementItem1.SetTransitionIn(target, 0.5f);
            mAchievementItem2.SetTransitionIn(target, 0.5f);
            mAchievementItem3.SetTransitionIn(target, 0.5f);
            mAchievementItem4.SetTransitionIn(target, 0.5f);

            
            // Opening this page consumes the new-unlock flag; the save runs only when the flag was
            // set, so reopening the page does not write progress again.
            if (ProgressTracker.Instance.GetIsNewUnlocked(IsNewCaravanUnlock.UNLOCK2ACHIEVEMENT))
            {
                ProgressTracker.Instance.SetIsNewUnlock(IsNewCaravanUnlock.UNLOCK2ACHIEVEMENT, false);
                ProgressTracker.Instance.Save();
            }

            mPressB = new ScreenItemPressBtoGoBack();
        }


        public override void LoadGraphicsContent()
        {
            base.LoadGraphicsContent();

            // Each item gets its locked and unlocked texture, a slot 256 px apart along y 630, and
            // its achievement.
            mAchievementItem1.Init(ScreenManager, "./texture/caravan/achievement/locked/04lowtownlegends", "./texture/caravan/achievement/unlocked/04lowtownlegends", 
                new Vector2(256, 630), Achievements.LOWTOWN_LEGEND);
            mAchievementItem2.Init(ScreenManager, "./texture/caravan/achievement/locked/05highroller", "./texture/caravan/achievement/unlocked/05highroller", 
                new Vector2(512, 630), Achievements.HIGH_ROLLER);
            mAchievementItem3.Init(ScreenManager, "./texture/caravan/achievement/locked/08fanfavourite", "./texture/caravan/achievement/unlocked/08fanfavourite", 
                new Vector2(768, 630), Achievements.FAN_FAVOURITE);
            mAchievementItem4.Init(ScreenManager, "./texture/caravan/achievement/locked/09safetynet", "./texture/caravan/achievement/unlocked/09safetynet", 
                new Vector2(1024, 630), Achievements.SAFETY_NET);

            // The first slot starts highlighted to match selectedEntry's default of 0.
            mAchievementItem1.Active = true;



            mLowerBar = ScreenManager.Content.Load<Texture2D>("./texture/caravan/unlockart/concept_text_box");
            mLowerBarPos = new Vector2(0, 546);


            mPressB.Init(ScreenManager, new Vector2(640, 630));
        }


        public override void Draw(GameTime gameTime)
        {
            //Darkens the background screen when this screen is open:
            ScreenManager.FadeBackBufferToBlack((TransitionAlpha * 2) / 3);

            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            // In each branch the selected item is drawn last so it lands on top of its neighbours;
            // each Draw receives true when that achievement is not yet earned.
            if(selectedEntry == 0)
            {
                mAchievementItem2.Draw(!ProgressTracker.Instance.GetAchievement(Achievements.HIGH_ROLLER));
                mAchievementItem3.Draw(!ProgressTracker.Instance.GetAchievement(Achievements.FAN_FAVOURITE));
                mAchievementItem4.Draw(!ProgressTracker.Instance.GetAchievement(Achievements.SAFETY_NET));
                mAchievementItem1.Draw(!ProgressTracker.Instance.GetAchievement(Achievements.LOWTOWN_LEGEND));
            }
            else if(selectedEntry == 1)
            {
                mAchievementItem1.Draw(!ProgressTracker.Instance.GetAchievement(Achievements.LOWTOWN_LEGEND));
                mAchievementItem3.Draw(!ProgressTracker.Instance.GetAchievement(Achievements.FAN_FAVOURITE));
                mAchievementItem4.Draw(!ProgressTracker.Instance.GetAchievement(Achievements.SAFETY_NET));
                mAchievementItem2.Draw(!ProgressTracker.Instance.GetAchievement(Achievements.HIGH_ROLLER));
            }
            else if(selectedEntry == 2)
            {
                mAchievementItem1.Draw(!ProgressTracker.Instance.GetAchievement(Achievements.LOWTOWN_LEGEND));
                mAchievementItem2.Draw(!ProgressTracker.Instance.GetAchievement(Achievements.HIGH_ROLLER));
                mAchievementItem4.Draw(!ProgressTracker.Instance.GetAchievement(Achievements.SAFETY_NET));
                mAchievementItem3.Draw(!ProgressTracker.Instance.GetAchievement(Achievements.FAN_FAVOURITE));
            }
            else if(selectedEntry == 3)
            {
                mAchievementItem1.Draw(!ProgressTracker.Instance.GetAchievement(Achievements.LOWTOWN_LEGEND));
                mAchievementItem2.Draw(!ProgressTracker.Instance.GetAchievement(Achievements.HIGH_ROLLER));
                mAchievementItem3.Draw(!ProgressTracker.Instance.GetAchievement(Achievements.FAN_FAVOURITE));
                mAchievementItem4.Draw(!ProgressTracker.Instance.GetAchievement(Achievements.SAFETY_NET));
            }

            // The bar fades in and out with the screen's transition alpha.
            ScreenManager.SpriteBatch.Draw(mLowerBar, mLowerBarPos, Utility.WhiteAlpha(TransitionAlpha));

            // The press-B prompt is held back until the fly-in has finished.
            if (IsFinishedTransitioning)
            {
                mPressB.Draw(ScreenManager, 1f);
            }
            ScreenManager.SpriteBatch.End();
        }


        public override void HandleInput(InputState input)
        {
            // Counts the delay down by the last frame time but stops once it is below -1, so it
            // cannot keep drifting; e.g. with 16 ms frames, 150 becomes 6 after 9 calls and -10
            // after 10, so the tenth call can read input.
            if(inputDelay >= -1f)
            {
                inputDelay -= deltaTime;
            }


            // Input is ignored while the screen transitions, though the delay above keeps counting
            // down.
            if (!IsFinishedTransitioning)
                return;

            // Left and right are tested one after the other, not as alternatives, so both can act
            // in one call.
            if(inputDelay <= 1)
            {
                if(input.MenuLeft)
                {
                    inputDelay = inputDuration;
                    // The move sound plays only when the selection can really move; at the left
                    // end the press is silent but still restarts the delay.
                    if (selectedEntry != 0)
                    {
                        Sound.Instance.PlayCue("menu", "MenuMove");
                    }
                    selectedEntry--;
                    if (selectedEntry < 0)
                    {
                        selectedEntry = 0;
                    }

                    // Every item is deactivated first, then only the one at selectedEntry is made
                    // active.
                    mAchievementItem1.Active = false;
                    mAchievementItem2.Active = false;
                    mAchievementItem3.Active = false;
                    mAchievementItem4.Active = false;

                    if(selectedEntry == 0) { mAchievementItem1.Active = true;}
                    else if(selectedEntry == 1) { mAchievementItem2.Active = true; }
                    else if(selectedEntry == 2) { mAchievementItem3.Active = true; }
                    else if(selectedEntry == 3) { mAchievementItem4.Active = true; }
                }

                if(input.MenuRight)
                {
                    inputDelay = inputDuration;
                    // Same as the left branch in the other direction: silent at slot 3 and clamped
                    // to 3.
                    if (selectedEntry != 3)
                    {
                        Sound.Instance.PlayCue("menu", "MenuMove");
                    }
                    selectedEntry++;
                    if(selectedEntry > 3)
                    {
                        selectedEntry = 3;
                    }

                    mAchievementItem1.Active = false;
                    mAchievementItem2.Active = false;
                    mAchievementItem3.Active = false;
                    mAchievementItem4.Active = false;

                    if (selectedEntry == 0) { mAchievementItem1.Active = true; }
                    else if (selectedEntry == 1) { mAchievementItem2.Active = true; }
                    else if (selectedEntry == 2) { mAchievementItem3.Active = true; }
                    else if (selectedEntry == 3) { mAchievementItem4.Active = true; }
                }

                // Cancel deactivates all items, sends them back to the caravan point over 0.4 s to
                // match TransitionOffTime, and exits.
                if (input.MenuCancel)
                {
                    mAchievementItem1.Active = false;
                    mAchievementItem2.Active = false;
                    mAchievementItem3.Active = false;
                    mAchievementItem4.Active = false;

                    Vector2 target = Caravan.Instance.GetAchievement2Pos();
                    mAchievementItem1.SetTransitionOff(target, 0.4f);
                    mAchievementItem2.SetTransitionOff(target, 0.4f);
                    mAchievementItem3.SetTransitionOff(target, 0.4f);
                    mAchievementItem4.SetTransitionOff(target, 0.4f);

                    ExitScreen();
                    Sound.Instance.PlayCue("menu", "MenuReject");
                }
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Frame time in milliseconds, kept for HandleInput's delay countdown and for the
            // prompt's update.
            deltaTime = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            mAchievementItem1.Update();
            mAchievementItem2.Update();
            mAchievementItem3.Update();
            mAchievementItem4.Update();
            mPressB.Update(deltaTime);

            // Passes false for coveredByOtherScreen whatever the caller passed in.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

    }
}
