/*
 * Shows a popup board that slides in, counts newly earned stars into the caravan rank ladder one
 * at a time, announces each rank crossed, and waits for the player to continue. Update drives it
 * all through mState: 0 and 1 slide the board in and bounce it, 2 counts pmStarToAdd down and
 * works out the current bracket, 5 waits on notification screens pushed on top, 3 shows the
 * continue prompt, and 4 slides the board away. Draw recomputes the shown count every frame as
 * total stars minus pmStarToAdd, so the ladder fills as Update counts down. HandleInput acts only
 * in state 3.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace BRABEDOR.Screens
{
    /// <summary>
    /// A popup, so screens beneath are still drawn. ScreenManager gives input only to the top
    /// screen, so while a notification screen sits above this one, HandleInput here is not called
    /// but Update still runs.
    /// </summary>
    class CaravanRankupScreen : GameScreen
    {
        #region Constants
        #endregion
        #region Variables & Properties

        /// <summary>
        /// Stars earned but not yet shown. This screen only decrements it, in state 2, so callers
        /// set it before adding the screen. Being static, it keeps its value after the screen
        /// exits.
        /// </summary>
        public static int pmStarToAdd = 0;
        /// <summary>
        /// Phase of the state machine in Update, from 0 to 5.
        /// </summary>
        private int mState = 0;
        /// <summary>
        /// Stars still needed for the next rank. Update sets it in state 2, and Draw prints it on
        /// the selector.
        /// </summary>
        private int mStarText = 0;
        /// <summary>
        /// Tick accumulator for state 2. It grows by a fixed 10 per update rather than by game
        /// time, so counting speed follows the frame rate.
        /// </summary>
        private float mElapsedTime;
        /// <summary>
        /// Highest star count still inside each bracket. Draw shows a bar once the count exceeds
        /// the value, so bar 1 appears at 5 stars, matching the 5, 10, 30, 50, 75 and 100 limits in
        /// Update.
        /// </summary>
        private const int mRankIsHowManyStar1 = 4;
        private const int mRankIsHowManyStar2 = 9;
        private const int mRankIsHowManyStar3 = 29;
        private const int mRankIsHowManyStar4 = 49;
        private const int mRankIsHowManyStar5 = 74;
        private const int mRankIsHowManyStar6 = 99;
        /// <summary>
        /// Bracket seen on the last state-2 update, from 1 to 7. The value 0 means none is recorded
        /// yet, so the first evaluation only records the bracket and announces nothing.
        /// </summary>
        private int mCRank = 0;

        /// <summary>
        /// Static tint, reset to white in LoadGraphicsContent.
        /// </summary>
        static private Color mColor;
        private SpriteFont mFontType;
        private Texture2D mBoard;
        private Vector2 mBoardPos;
        /// <summary>
        /// Half the board size. Draw subtracts it, so mBoardPos is the board's centre.
        /// </summary>
        private Vector2 mBoardMidPos;
        /// <summary>
        /// Pixels per update for the slide-in. It is set in LoadGraphicsContent and decays during
        /// the bounce.
        /// </summary>
        private float mMoveSpeed;

        /// <summary>
        /// Bars 1 to 6 are drawn at mRankPos1 to mRankPos6. mRankPos0 holds only the selector,
        /// before the first bar is earned.
        /// </summary>
        private Texture2D mRankBar1;//0: 5
        private Texture2D mRankBar2;//1: 10
        private Texture2D mRankBar3;//2: 30
        private Texture2D mRankBar4;//3: 50
        private Texture2D mRankBar5;//4: 75
        private Texture2D mRankBar6;//5: 100
        /// <summary>
        /// Slot offsets from the board centre; y falls as the rank rises, so higher ranks sit
        /// higher on screen.
        /// </summary>
        private Vector2 mRankPos0;
        private Vector2 mRankPos1;
        private Vector2 mRankPos2;
        private Vector2 mRankPos3;
        private Vector2 mRankPos4;
        private Vector2 mRankPos5;
        private Vector2 mRankPos6;

        private Texture2D mSelector;
        private Vector2 mSelectorPos;
        /// <summary>
        /// Offset from the selector's drawn corner to the point the star count is centred on.
        /// </summary>
        private Vector2 mSelectorMid;

        private ScreenItemA mAContiune;

        /// <summary>
        /// State 5 advances only while this static flag is false.
        /// </summary>
        public static bool mActive = false;
        /// <summary>
        /// Elapsed milliseconds of the last frame, written in Update. ScreenManager calls
        /// HandleInput before Update, so HandleInput sees the previous frame's value.
        /// </summary>
        static float deltaTime = 0.0f;
        static float inputDelay = 0.0f;
        static Color titleColor = Color.Red;
        /// <summary>
        /// Follow-up notifications. Each entry of 1 becomes one CaravanNewArtNotificationScreen in
        /// state 5.
        /// </summary>
        List<int> mNotificationQ;
        #endregion

        #region Initialization

        public CaravanRankupScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.4);
            IsPopup = true;

            mRankPos0 = new Vector2(-405.0f, 222.0f);
            mRankPos1 = new Vector2(-405.0f, 134.0f);
            mRankPos2 = new Vector2(-405.0f, 51.0f);
            mRankPos3 = new Vector2(-405.0f, -34.0f);
            mRankPos4 = new Vector2(-405.0f, -118.0f);
            mRankPos5 = new Vector2(-405.0f, -202.0f);
            mRankPos6 = new Vector2(-405.0f, -288.0f);
            
            // Added to a slot offset to place the selector to the right of that slot.
            mSelectorPos = new Vector2(650.0f, -2f);
            mElapsedTime = 0f;

            mAContiune = new ScreenItemA();
            mNotificationQ = new List<int>();
            mNotificationQ.Clear();
            // The cue plays when the screen is constructed, before it is added or loaded.
            Framework.Sound.Instance.PlayCue("menu", "MenuSelect");
        }

        public override void LoadGraphicsContent()
        {
            mColor = Color.White;

            mMoveSpeed = 15f;
            mFontType = ScreenManager.Content.Load<SpriteFont>("./font/bell");
            mBoard = ScreenManager.Content.Load<Texture2D>("./texture/caravan/rankup/rank_system_default");
            // The centre starts half a board height above the top edge, so the whole board begins
            // off-screen.
            mBoardPos = new Vector2(640.0f, 0 - mBoard.Height * 0.5f);
            mBoardMidPos = new Vector2(mBoard.Width, mBoard.Height) * 0.5f;

            mRankBar1 = ScreenManager.Content.Load<Texture2D>("./texture/caravan/rankup/newbie");
            mRankBar2 = ScreenManager.Content.Load<Texture2D>("./texture/caravan/rankup/acrobat");
            mRankBar3 = ScreenManager.Content.Load<Texture2D>("./texture/caravan/rankup/great");
            mRankBar4 = ScreenManager.Content.Load<Texture2D>("./texture/caravan/rankup/awesome");
            mRankBar5 = ScreenManager.Content.Load<Texture2D>("./texture/caravan/rankup/magnificent");
            mRankBar6 = ScreenManager.Content.Load<Texture2D>("./texture/caravan/rankup/legendary");

            mSelector = ScreenManager.Content.Load<Texture2D>("./texture/caravan/rankup/to_next_rank");
            // Fixed point on the selector texture where the star count is centred.
            mSelectorMid = new Vector2(35f, 40f);
            
            // The continue prompt is only drawn and updated in state 3.
            mAContiune.Init(ScreenManager, new Vector2(1100.0f, 610.0f));
            base.LoadGraphicsContent();
        }

        #endregion

        #region Update Functions

        private void OnSelectEntry(int entryIndex)
        {
        }

        private void OnCancel()
        {
            ExitScreen();
        }

        void QuitMessageBoxAccepted(object sender, EventArgs e)
        {
            // Hands LoadMainMenuScreen to LoadingScreen as the factory for the next screen.
            LoadingScreen.Load(new LoadScreen(LoadMainMenuScreen), false, false, false, "");
        }


        public GameScreen LoadMainMenuScreen()
        {
            return new MainMenuScreen();
        }


        #endregion

        #region Draw
        public override void Draw(GameTime gameTime)
        {
            // Runs before Begin because FadeBackBufferToBlack opens and closes its own sprite
            // batch.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);
            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            ScreenManager.SpriteBatch.Draw(mBoard, mBoardPos - mBoardMidPos, mColor);
            
            // The count as it stands mid-animation. For example, with 12 total stars and 2 left to
            // add it is 10: bars 1 and 2 are drawn, and the selector sits at slot 3.
            int volatileStarLocalCount = Framework.ProgressTracker.Instance.CountTotalStars() - pmStarToAdd;
            if (volatileStarLocalCount > mRankIsHowManyStar1)
            {
                ScreenManager.SpriteBatch.Draw(mRankBar1, mBoardPos + mRankPos1, mColor);
                if (volatileStarLocalCount > mRankIsHowManyStar2)
                {
                    ScreenManager.SpriteBatch.Draw(mRankBar2, mBoardPos + mRankPos2, mColor);
                    if (volatileStarLocalCount > mRankIsHowManyStar3)
                    {
                        ScreenManager.SpriteBatch.Draw(mRankBar3, mBoardPos + mRankPos3, mColor);
                        if (volatileStarLocalCount > mRankIsHowManyStar4)
                        {
                            ScreenManager.SpriteBatch.Draw(mRankBar4, mBoardPos + mRankPos4, mColor);
                            if (volatileStarLocalCount > mRankIsHowManyStar5)
                            {
                                ScreenManager.SpriteBatch.Draw(mRankBar5, mBoardPos + mRankPos5, mColor);
                                if (volatileStarLocalCount > mRankIsHowManyStar6)
                                {
                                    ScreenManager.SpriteBatch.Draw(mRankBar6, mBoardPos + mRankPos6, mColor);
                                }
                                else
                                {
                                    // Each else branch draws the selector at the first unearned
                                    // slot, with mStarText on it.
                                    ScreenManager.SpriteBatch.Draw(mSelector, mBoardPos + mRankPos5 + mSelectorPos, mColor);
                                    string mShowStarText = mStarText.ToString();
                                    Vector2 mSelectorMidHalve = mFontType.MeasureString(mShowStarText) * 0.5f;
                                    // Selector corner plus mSelectorMid, minus half the measured
                                    // text size, centres the number on that point whatever its
                                    // digit count.
                                    ScreenManager.SpriteBatch.DrawString(mFontType, mStarText.ToString(), mBoardPos + mRankPos5 + mSelectorPos + mSelectorMid - mSelectorMidHalve, Color.Red);
                                }
                            }
                            else
                            {
                                ScreenManager.SpriteBatch.Draw(mSelector, mBoardPos + mRankPos4 + mSelectorPos, mColor);
                                string mShowStarText = mStarText.ToString();
                                Vector2 mSelectorMidHalve = mFontType.MeasureString(mShowStarText) * 0.5f;
                                ScreenManager.SpriteBatch.DrawString(mFontType, mStarText.ToString(), mBoardPos + mRankPos4 + mSelectorPos + mSelectorMid - mSelectorMidHalve, Color.Red);
                            }
                        }
                        else
                        {
                            ScreenManager.SpriteBatch.Draw(mSelector, mBoardPos + mRankPos3 + mSelectorPos, mColor);
                            string mShowStarText = mStarText.ToString();
                            Vector2 mSelectorMidHalve = mFontType.MeasureString(mShowStarText) * 0.5f;
                            ScreenManager.SpriteBatch.DrawString(mFontType, mStarText.ToString(), mBoardPos + mRankPos3 + mSelectorPos + mSelectorMid - mSelectorMidHalve, Color.Red);
                        }
                    }
                    else
                    {
                        ScreenManager.SpriteBatch.Draw(mSelector, mBoardPos + mRankPos2 + mSelectorPos, mColor);
                        string mShowStarText = mStarText.ToString();
                        Vector2 mSelectorMidHalve = mFontType.MeasureString(mShowStarText) * 0.5f;
                        ScreenManager.SpriteBatch.DrawString(mFontType, mStarText.ToString(), mBoardPos + mRankPos2 + mSelectorPos + mSelectorMid - mSelectorMidHalve, Color.Red);
                    }
                }
                else
                {
                    ScreenManager.SpriteBatch.Draw(mSelector, mBoardPos + mRankPos1 + mSelectorPos, mColor);
                    string mShowStarText = mStarText.ToString();
                    Vector2 mSelectorMidHalve = mFontType.MeasureString(mShowStarText) * 0.5f;
                    ScreenManager.SpriteBatch.DrawString(mFontType, mStarText.ToString(), mBoardPos + mRankPos1 + mSelectorPos + mSelectorMid - mSelectorMidHalve, Color.Red);
                }
            }
            else
            {
                // Below 5 stars no bar is earned, so the selector sits at the bottom slot,
                // mRankPos0.
                ScreenManager.SpriteBatch.Draw(mSelector, mBoardPos + mRankPos0 + mSelectorPos, mColor);
                string mShowStarText = mStarText.ToString();
                Vector2 mSelectorMidHalve = mFontType.MeasureString(mShowStarText) * 0.5f;
                ScreenManager.SpriteBatch.DrawString(mFontType, mStarText.ToString(), mBoardPos + mRankPos0 + mSelectorPos + mSelectorMid - mSelectorMidHalve, Color.Red);
            }

            if (mState == 3)
            {
                mAContiune.Draw(ScreenManager, 1f);
            }


            ScreenManager.SpriteBatch.End();
            

        }

        #endregion

        #region Handle Input


        public override void HandleInput(InputState input)
        {
            // Counts inputDelay down by the last frame time until it drops below -1. It is static,
            // so the count carries over between instances.
            if (inputDelay >= -1.0f) { inputDelay -= deltaTime; }


            // Select is honoured only once the star count has finished, which is state 3.
            if (inputDelay <= 1.0f && input.MenuSelect == true && mState == 3)
            {
                // State 4 is set before ExitScreen. ScreenManager still updates screens that are
                // transitioning, so the board slides up while the screen fades.
                mState = 4;
                OnCancel();
                Framework.Sound.Instance.PlayCue("menu", "MenuSelect");
            }
        }

        #endregion

        #region Update

       
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,  bool coveredByOtherScreen)
        {
            deltaTime = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            // Always passes false for coveredByOtherScreen, whatever the caller reports.
            base.Update(gameTime, otherScreenHasFocus, false);
            
            int volatileStarLocalCount;

            if (mState == 0)
            {
                // Slide down at mMoveSpeed. It stops once the centre is 125 below mBoardMidPos.Y,
                // which puts the top edge at y 125.
                mBoardPos.Y += mMoveSpeed;
                if (mBoardPos.Y >= mBoardMidPos.Y + 125f)
                {
                    mState = 1;
                }
            }
            else if (mState == 1)
            {
                // Speed shrinks by 15% each update while the board moves back up, giving an easing
                // bounce.
                mMoveSpeed *= 0.85f;
                mBoardPos.Y -= mMoveSpeed;
                if (mBoardPos.Y <= mBoardMidPos.Y + 55f)
                {
                    // Clamped so the top edge rests at exactly y 55.
                    mBoardPos.Y = mBoardMidPos.Y + 55f;
                    mState = 2;
                }
            }
            else if (mState == 2)
            {
                // From 0, the total passes 100 after 11 updates and drops to -140. It then needs
                // 25 more updates per star, about every 0.4 s at 60 frames per second.
                mElapsedTime += 10f;
                if (mElapsedTime > 100.0f)
                {
                    mElapsedTime -= 250.0f;
                    // When a tick finds nothing left to add, counting ends and the continue prompt
                    // appears.
                    if (pmStarToAdd > 0)
                    {
                        pmStarToAdd--;
                    }
                    else
                    {
                        mState = 3;
                        mElapsedTime = 0f;
                    }
                }
                // Recomputed each update even between ticks, so mStarText and mCRank stay current.
                volatileStarLocalCount = Framework.ProgressTracker.Instance.CountTotalStars() - pmStarToAdd;
                // Bracket by visible count. For example, a count of 27 falls under 30, so
                // mStarText is 3 and the bracket is 3.
                if (volatileStarLocalCount < 5)
                {
                    mStarText = 5 - (volatileStarLocalCount);
                    // Announces only when a recorded bracket changes to a new one. The move to
                    // state 5 pauses counting until the notification is gone.
                    if (mCRank != 0 && mCRank != 1)
                    {
                        ScreenManager.AddScreen(new CaravanRankupNotificationScreen());
                        mState = 5;
                        Framework.Sound.Instance.PlayCue("menu", "achievement_unlocked");
                        Framework.Sound.Instance.PlayCue("game", "slinky_dash");
                    }
                    mCRank = 1;
                }
                else if (volatileStarLocalCount < 10)
                {
                    mStarText = 10 - (volatileStarLocalCount);
                    if (mCRank != 0 && mCRank != 2)
                    {
                        ScreenManager.AddScreen(new CaravanRankupNotificationScreen());
                        // Entering this bracket also queues a new-art notification. Only the
                        // brackets under 10, 30, 75 and 100 add one.
                        mNotificationQ.Add(1);
                        mState = 5;
                        Framework.Sound.Instance.PlayCue("menu", "achievement_unlocked");
                        Framework.Sound.Instance.PlayCue("game", "slinky_dash");
                    }
                    mCRank = 2;
                }
                else if (volatileStarLocalCount < 30)
                {
                    mStarText = 30 - (volatileStarLocalCount);
                    if (mCRank != 0 && mCRank != 3)
                    {
                        ScreenManager.AddScreen(new CaravanRankupNotificationScreen());
                        mNotificationQ.Add(1);
                        mState = 5;
                        Framework.Sound.Instance.PlayCue("menu", "achievement_unlocked");
                        Framework.Sound.Instance.PlayCue("game", "slinky_dash");
                    }
                    mCRank = 3;
                }
                else if (volatileStarLocalCount < 50)
                {
                    mStarText = 50 - (volatileStarLocalCount);
                    if (mCRank != 0 && mCRank != 4)
                    {
                        ScreenManager.AddScreen(new CaravanRankupNotificationScreen());
                        mState = 5;
                        Framework.Sound.Instance.PlayCue("menu", "achievement_unlocked");
                        Framework.Sound.Instance.PlayCue("game", "slinky_dash");
                    }
                    mCRank = 4;
                }
                else if (volatileStarLocalCount < 75)
                {
                    mStarText = 75 - (volatileStarLocalCount);
                    if (mCRank != 0 && mCRank != 5)
                    {
                        ScreenManager.AddScreen(new CaravanRankupNotificationScreen());
                        mNotificationQ.Add(1);
                        mState = 5;
                        Framework.Sound.Instance.PlayCue("menu", "achievement_unlocked");
                        Framework.Sound.Instance.PlayCue("game", "slinky_dash");
                    }
                    mCRank = 5;
                }
                else if (volatileStarLocalCount < 100)
                {
                    mStarText = 100 - (volatileStarLocalCount);
                    if (mCRank != 0 && mCRank != 6)
                    {
                        ScreenManager.AddScreen(new CaravanRankupNotificationScreen());
                        mNotificationQ.Add(1);
                        mState = 5;
                        Framework.Sound.Instance.PlayCue("menu", "achievement_unlocked");
                        Framework.Sound.Instance.PlayCue("game", "slinky_dash");
                    }
                    mCRank = 6;
                }
                else if (volatileStarLocalCount >= 100)
                {
                    if (mCRank != 0 && mCRank != 7)
                    {
                        ScreenManager.AddScreen(new CaravanRankupNotificationScreen());
                        mState = 5;
                        Framework.Sound.Instance.PlayCue("menu", "achievement_unlocked");
                        Framework.Sound.Instance.PlayCue("game", "slinky_dash");
                    }
                    mCRank = 7;
                }
            }
            else if (mState == 3)
            {
                // Advances the continue prompt by the same fixed step each update.
                mAContiune.Update(10f);
            }
            else if (mState == 4)
            {
                // Leaves at 20 pixels per update.
                mBoardPos.Y -= 20f;
            }
            else if (mState == 5 && mActive == false)
            {
                // Shows one queued notification each time mActive is false, staying in state 5
                // until the queue is empty.
                if (mNotificationQ.Count > 0)
                {
                    if (mNotificationQ[0] == 1)
                    {
                        ScreenManager.AddScreen(new CaravanNewArtNotificationScreen());
                        mNotificationQ.RemoveAt(0);
                        Framework.Sound.Instance.PlayCue("menu", "achievement_unlocked");
                        Framework.Sound.Instance.PlayCue("game", "slinky_dash");
                    }
                }
                else
                {
                    // The queue is empty, so counting resumes where it paused.
                    mState = 2;
                }
            }
        }

        #endregion
    }
}
