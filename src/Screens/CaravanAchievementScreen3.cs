/*
 * Shows four achievement items in a row, lets the player move the Active item left and right
 * between them, and closes on cancel. The constructor starts every item's transition from the
 * caravan's third achievement position, and LoadGraphicsContent then loads each item's locked and
 * unlocked art, which Draw relies on. Update stores the frame's elapsed milliseconds in deltaTime,
 * which HandleInput uses to count down the repeat delay. selectedEntry stays between 0 and 3 and
 * picks both the Active item and which item Draw puts last.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using BRABEDOR.Screens;
using BRABEDOR.Framework;


namespace BRABEDOR.Screens
{
    internal class CaravanAchievementScreen3 : GameScreen
    {
        int selectedEntry = 0;
        /// <summary>
        /// inputDuration, deltaTime and inputDelay are static, so they are shared by every instance
        /// of this screen and keep their values between openings.
        /// </summary>
        static float inputDuration = 150;
        static float deltaTime = 0;
        static float inputDelay = 0;

        static Color titleColor = Color.White;

        CaravanAchievementItem mAchievementItem1;
        CaravanAchievementItem mAchievementItem2;
        CaravanAchievementItem mAchievementItem3;
        CaravanAchievementItem mAchievementItem4;

        ScreenItemPressBtoGoBack mPressB;

        Texture2D mLowerBar;
        Vector2 mLowerBarPos;

        public CaravanAchievementScreen3()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.4);
            IsPopup = false;

            mAchievementItem1 = new CaravanAchievementItem();
            mAchievementItem2 = new CaravanAchievementItem();
            mAchievementItem3 = new CaravanAchievementItem();
            mAchievementItem4 = new CaravanAchievementItem();
            // All four items start their transition in from the same point, the third achievement
            // position reported by Caravan.
            Vector2 position = Caravan.Instance.GetAchievement3Pos();
            mAchievementItem1.SetTransitionIn(position, 0.5f);
            mAchievementItem2.SetTransitionIn(position, 0.5f);
            mAchievementItem3.SetTransitionIn(position, 0.5f);
            mAchievementItem4.SetTransitionIn(position, 0.5f);

            // Opening the screen clears the new-unlock flag for this set and saves progress only
            // when the flag was set, so no save happens on later visits.
            if (ProgressTracker.Instance.GetIsNewUnlocked(IsNewCaravanUnlock.UNLOCK3ACHIEVEMENT) == true)
            {
                ProgressTracker.Instance.SetIsNewUnlock(IsNewCaravanUnlock.UNLOCK3ACHIEVEMENT, false);
                ProgressTracker.Instance.Save();
            }

            mPressB = new ScreenItemPressBtoGoBack();
        }

        public override void LoadGraphicsContent()
        {
            base.LoadGraphicsContent();

            // Items sit along y = 630 at x 256, 512, 768 and 1024, 256 units apart, each with its
            // locked and unlocked texture from parallel paths.
            mAchievementItem1.Init(ScreenManager, "./texture/caravan/achievement/locked/06superstar", "./texture/caravan/achievement/unlocked/06superstar", new Vector2(256, 630), Achievements.SUPERSTAR);
            mAchievementItem2.Init(ScreenManager, "./texture/caravan/achievement/locked/10trickster", "./texture/caravan/achievement/unlocked/10trickster", new Vector2(512, 630), Achievements.TRICKSTER);
            mAchievementItem3.Init(ScreenManager, "./texture/caravan/achievement/locked/11clumsyclown", "./texture/caravan/achievement/unlocked/11clumsyclown", new Vector2(768, 630), Achievements.CLUMSY_CLOWN);
            mAchievementItem4.Init(ScreenManager, "./texture/caravan/achievement/locked/12livingdangerously", "./texture/caravan/achievement/unlocked/12livingdangerously", new Vector2(1024, 630), Achievements.LIVING_DANGEROUSLY);

            // Matches the initial selectedEntry of 0.
            mAchievementItem1.Active = true;

            mLowerBar = ScreenManager.Content.Load<Texture2D>("./texture/caravan/unlockart/concept_text_box");
            mLowerBarPos = new Vector2(0, 546);

            // The back prompt sits at (640, 630), on the same row as the items.
            mPressB.Init(ScreenManager, new Vector2(640, 630));
        }

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            // The selected item is drawn last so it lies on top of its neighbours. Each Draw gets
            // true when that achievement has not been earned yet.
            if (selectedEntry == 0)
            {
                mAchievementItem2.Draw(!ProgressTracker.Instance.GetAchievement(Achievements.TRICKSTER));
                mAchievementItem3.Draw(!ProgressTracker.Instance.GetAchievement(Achievements.CLUMSY_CLOWN));
                mAchievementItem4.Draw(!ProgressTracker.Instance.GetAchievement(Achievements.LIVING_DANGEROUSLY));
                mAchievementItem1.Draw(!ProgressTracker.Instance.GetAchievement(Achievements.SUPERSTAR));
            }
            else if (selectedEntry == 1)
            {
                mAchievementItem1.Draw(!ProgressTracker.Instance.GetAchievement(Achievements.SUPERSTAR));
                mAchievementItem3.Draw(!ProgressTracker.Instance.GetAchievement(Achievements.CLUMSY_CLOWN));
                mAchievementItem4.Draw(!ProgressTracker.Instance.GetAchievement(Achievements.LIVING_DANGEROUSLY));
                mAchievementItem2.Draw(!ProgressTracker.Instance.GetAchievement(Achievements.TRICKSTER));
            }
            else if (selectedEntry == 2)
            {
                mAchievementItem1.Draw(!ProgressTracker.Instance.GetAchievement(Achievements.SUPERSTAR));
                mAchievementItem2.Draw(!ProgressTracker.Instance.GetAchievement(Achievements.TRICKSTER));
                mAchievementItem4.Draw(!ProgressTracker.Instance.GetAchievement(Achievements.LIVING_DANGEROUSLY));
                mAchievementItem3.Draw(!ProgressTracker.Instance.GetAchievement(Achievements.CLUMSY_CLOWN));
            }
            else if (selectedEntry == 3)
            {
                mAchievementItem1.Draw(!ProgressTracker.Instance.GetAchievement(Achievements.SUPERSTAR));
                mAchievementItem2.Draw(!ProgressTracker.Instance.GetAchievement(Achievements.TRICKSTER));
                mAchievementItem3.Draw(!ProgressTracker.Instance.GetAchievement(Achievements.CLUMSY_CLOWN));
                mAchievementItem4.Draw(!ProgressTracker.Instance.GetAchievement(Achievements.LIVING_DANGEROUSLY));
            }

            ScreenManager.SpriteBatch.Draw(mLowerBar, mLowerBarPos, Utility.WhiteAlpha(TransitionAlpha));

            // The back prompt appears only after the transition is finished, the same point at
            // which HandleInput starts reading input.
            if (IsFinishedTransitioning)
            {
                mPressB.Draw(ScreenManager, 1f);
            }

            ScreenManager.SpriteBatch.End();
        }

        public override void HandleInput(InputState input)
        {
            // Counts the repeat delay down by the last frame's elapsed milliseconds. It stops once
            // below -1, so it ends at most one frame's time below -1.
            if (inputDelay >= -1)
            {
                inputDelay -= deltaTime;
            }

            // The delay keeps counting during a transition, but no input is read until it ends.
            if (!IsFinishedTransitioning)
            {
                return;
            }

            // A press sets the delay to 150 ms. At 60 fps, about 16.7 ms per frame, it falls to 1
            // or less after nine frames, so moves are spaced at least that far apart.
            if (inputDelay <= 1)
            {
                if (input.MenuLeft)
                {
                    inputDelay = inputDuration;
                    // The move sound plays only if the selection will actually change. At the left
                    // end the press is still consumed and restarts the delay.
                    if (selectedEntry != 0)
                    {
                        Sound.Instance.PlayCue("menu", "MenuMove");
                    }
                    selectedEntry--;
                    if (selectedEntry < 0)
                    {
                        selectedEntry = 0;
                    }

                    // Clearing all four and then setting one keeps exactly one item Active, the
                    // one at selectedEntry.
                    mAchievementItem1.Active = false;
                    mAchievementItem2.Active = false;
                    mAchievementItem3.Active = false;
                    mAchievementItem4.Active = false;

                    if (selectedEntry == 0)
                    {
                        mAchievementItem1.Active = true;
                    }
                    else if (selectedEntry == 1)
                    {
                        mAchievementItem2.Active = true;
                    }
                    else if (selectedEntry == 2)
                    {
                        mAchievementItem3.Active = true;
                    }
                    else if (selectedEntry == 3)
                    {
                        mAchievementItem4.Active = true;
                    }
                }

                if (input.MenuRight)
                {
                    inputDelay = inputDuration;
                    // At the right end (3) no sound plays and the index is clamped back to 3.
                    if (selectedEntry != 3)
                    {
                        Sound.Instance.PlayCue("menu", "MenuMove");
                    }
                    selectedEntry++;
                    if (selectedEntry > 3)
                    {
                        selectedEntry = 3;
                    }

                    mAchievementItem1.Active = false;
                    mAchievementItem2.Active = false;
                    mAchievementItem3.Active = false;
                    mAchievementItem4.Active = false;

                    if (selectedEntry == 0)
                    {
                        mAchievementItem1.Active = true;
                    }
                    else if (selectedEntry == 1)
                    {
                        mAchievementItem2.Active = true;
                    }
                    else if (selectedEntry == 2)
                    {
                        mAchievementItem3.Active = true;
                    }
                    else if (selectedEntry == 3)
                    {
                        mAchievementItem4.Active = true;
                    }
                }

                if (input.MenuCancel)
                {
                    // Deactivates every item and sends them all back toward the third achievement
                    // position before ExitScreen, using the same 0.4 s as TransitionOffTime.
                    mAchievementItem1.Active = false;
                    mAchievementItem2.Active = false;
                    mAchievementItem3.Active = false;
                    mAchievementItem4.Active = false;

                    Vector2 position = Caravan.Instance.GetAchievement3Pos();
                    mAchievementItem1.SetTransitionOff(position, 0.4f);
                    mAchievementItem2.SetTransitionOff(position, 0.4f);
                    mAchievementItem3.SetTransitionOff(position, 0.4f);
                    mAchievementItem4.SetTransitionOff(position, 0.4f);

                    ExitScreen();
                    Sound.Instance.PlayCue("menu", "MenuReject");
                }
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Read by HandleInput to count down inputDelay.
            deltaTime = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            mAchievementItem1.Update();
            mAchievementItem2.Update();
            mAchievementItem3.Update();
            mAchievementItem4.Update();

            mPressB.Update(deltaTime);

            // coveredByOtherScreen is always passed to the base as false, so the base update
            // treats this screen as never covered.
            base.Update(gameTime, otherScreenHasFocus, false);
        }
    }
}
