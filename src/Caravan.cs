/*
 * Animates and draws a single shared caravan on a menu screen. It is built from a base texture
 * with skin layers, a rank title, a rank-up counter, three unlockable items, three achievement
 * badges and a piggy, all placed as offsets from one moving origin. LoadGraphicContent must run
 * before Draw, because it stores the screen manager and computes the half-size origins that every
 * draw call uses. Each Update eases the caravan in from off-screen left, bobs it up and down and
 * spins its wheels; once FirstTransition is set, it accelerates off to the right instead. The
 * Select methods move an integer cursor over the items, and Draw highlights whichever item matches
 * it, reading rank, story and achievement state from ProgressTracker.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using BRABEDOR.Screens;
using BRABEDOR.Framework;

namespace BRABEDOR
{
    /// <summary>
    /// One shared caravan whose position, cursor and animation state persist between uses. The
    /// constructor is private, so Instance is the only way to reach it, and Reset is how a fresh
    /// entrance is started.
    /// </summary>
    public class Caravan
    {
        /// <summary>
        /// Backing field for Instance; it stays null until the first read.
        /// </summary>
        private static Caravan mInstance;
        /// <summary>
        /// The first read builds the caravan, which runs Init, and every later read returns that
        /// same object. Content is not loaded here, so LoadGraphicContent still has to be called
        /// before Draw.
        /// </summary>
        public static Caravan Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new Caravan();
                }
                return mInstance;
            }
        }

        #region Fields

        //screen manager
        private ScreenManager mScreenManager;

        //Variables
        private Vector2 mRankUpMid;
        /// <summary>
        /// Added to mOrigin + mPosTitle to place the rank-up circle, and the star count is centered
        /// on that same point.
        /// </summary>
        private Vector2 mRankupPos;
        /// <summary>
        /// Screen position of the caravan's center, since the base is drawn with its half-size as
        /// origin. Every other part is drawn at mOrigin plus its own offset, so moving this one
        /// vector moves the whole caravan. X eases from -400 toward 600 in Update, and Y is
        /// rewritten every Update by the bob.
        /// </summary>
        private Vector2 mOrigin;
        /// <summary>
        /// This and the following offsets are relative to mOrigin and mark each part's center,
        /// because each part is drawn with its own half-size origin.
        /// </summary>
        private Vector2 mPosWheelFront;
        private Vector2 mPosWheelBack;
        private Vector2 mPosBody;
        private Vector2 mPosWindow;
        private Vector2 mPosBottom;
        private Vector2 mPosCurtain;
        private Vector2 mPosEmblem;
        private Vector2 mPosSide;
        private Vector2 mPosRoof;
        private Vector2 mPosTitle;
        private Vector2 mPosTitle2;
        private Vector2 mPosTitleSelector;
        /// <summary>
        /// Piggy offset. Update overwrites its Y every call as 125 minus twice the bob, so the Y
        /// set in Init only lasts until the first Update.
        /// </summary>
        private Vector2 mPosPiggy;
        private Vector2 mPosUnlock1;
        private Vector2 mPosUnlock2;
        private Vector2 mPosUnlock3;
        /// <summary>
        /// Badge offsets from left to right; slot 1 is highlighted at cursor 3, slot 2 at 2 and
        /// slot 3 at 1.
        /// </summary>
        private Vector2 mPosAchievement1;
        private Vector2 mPosAchievement2;
        private Vector2 mPosAchievement3;

        //texture
        private Texture2D mNew;
        /// <summary>
        /// Font used only for the rank-up star count.
        /// </summary>
        private SpriteFont mFontType;
        private Texture2D mRankUp;


        /// <summary>
        /// Drawn every frame beneath all other layers.
        /// </summary>
        private Texture2D mCaravanBase;
            private Texture2D mWheelBase;

            /// <summary>
            /// Overlay textures, each drawn in Draw only when its rank or story condition holds.
            /// </summary>
            private Texture2D mWheelSkin;
            private Texture2D mBodySkin;
            private Texture2D mWindowSkin;
            private Texture2D mBottomSkin;
            private Texture2D mCurtainSkin;
            private Texture2D mEmblemSkin;
            private Texture2D mSideSkin;
            private Texture2D mRoofSkin;

        //titles
        private Texture2D mTitleUnknown;
        private Texture2D mTitleNewbie;
        private Texture2D mTitleAcrobat;
        private Texture2D mTitleAwesome;
        private Texture2D mTitleGreat;
        private Texture2D mTitleLegend;
        private Texture2D mTitleMagnificent;

        /// <summary>
        /// The selected variant is drawn when the cursor is 0.
        /// </summary>
        private Texture2D mPiggySkinNotSelected;
        private Texture2D mPiggySkinSelected;
        
        /// <summary>
        /// Unlock pairs: item 1 is highlighted at cursor 6, item 2 at 5 and item 3 at 4; each pair
        /// shares one midpoint.
        /// </summary>
        private Texture2D m1UnlockSelected;//poster
        private Texture2D m1UnlockUnselected;//poster

        private Texture2D m2UnlockSelected;//doodle
        private Texture2D m2UnlockUnselected;//doodle

        private Texture2D m3UnlockSelected;//artcard
        private Texture2D m3UnlockUnselected;//artcard

        /// <summary>
        /// Four variants per badge, loaded from the complete/uncomplete and select/unselect assets.
        /// Draw picks one by whether all four of the badge's achievements are held and whether the
        /// cursor is on it.
        /// </summary>
        private Texture2D mAchievementEACS;//Expert Atheletics
        private Texture2D mAchievementEACU;

        private Texture2D mAchievementEAUS;
        private Texture2D mAchievementEAUU;

        private Texture2D mAchievementHACS;//Hungry Audiences
        private Texture2D mAchievementHACU;

        private Texture2D mAchievementHAUS;
        private Texture2D mAchievementHAUU;

        private Texture2D mAchievementMACS;//Mysterious Artist
        private Texture2D mAchievementMACU;

        private Texture2D mAchievementMAUS;
        private Texture2D mAchievementMAUU;

        //midpoints
        private Vector2 mNewMid;
        /// <summary>
        /// Half sizes filled in by LoadGraphicContent and passed as draw origins, so each part's
        /// position marks its center.
        /// </summary>
        private Vector2 mCaravanMid;
            /// <summary>
            /// Pivot shared by both the plain and the upgraded wheel textures.
            /// </summary>
            private Vector2 mWheelMid;

            private Vector2 mBodyMid;
            private Vector2 mWindowMid;
            private Vector2 mBottomMid;
            private Vector2 mCurtainMid;
            private Vector2 mEmblemMid;
            private Vector2 mSideMid;
            private Vector2 mRoofMid;

        /// <summary>
        /// Shared origin for all seven title textures.
        /// </summary>
        private Vector2 mMidTitle;
        private Vector2 mMidPiggy;

        /// <summary>
        /// Taken from the highlighted textures and also used for the unselected ones.
        /// </summary>
        private Vector2 m1MidUnlock;//poster
        private Vector2 m2MidUnlock;//doodle
        private Vector2 m3MidUnlock;//artcard

        /// <summary>
        /// Draw origins for the badges, also used by the Get…Pos methods.
        /// </summary>
        private Vector2 mMidAchivementEA;
        private Vector2 mMidAchivementHA;
        private Vector2 mMidAchivementMA;

        /// <summary>
        /// Cursor value. -1 means none, and every Select method ignores input while it holds that
        /// value. 0 is the piggy, 1–3 are badge slots 3, 2 and 1, and 4–6 are unlock items 3, 2 and
        /// 1. Because those slots sit further left as the number rises, SelectLeft increments the
        /// cursor.
        /// </summary>
        private int mSelection;
        /// <summary>
        /// False until the entrance passes X 520; Update then sets the cursor to 0 once. It also
        /// gates the clamp at 600, and only Reset clears it.
        /// </summary>
        private bool mCaravanCanSelect;
        /// <summary>
        /// Angle in degrees for the bob. It gains 7 on each Update and is never wrapped, because
        /// only its sine is used.
        /// </summary>
        private float mTimePassed;//floating controller

        //caravan rotation
        private float mWheel1Rotation;
        private float mWheel2Rotation;
        /// <summary>
        /// Base spin of one degree per Update, added even while the caravan stands still.
        /// </summary>
        private float mWheelRotationSpeed;

        /// <summary>
        /// False while entering or resting; true makes Update accelerate the caravan off to the
        /// right.
        /// </summary>
        private bool mFirstTransition;
        /// <summary>
        /// Exit step size. It starts at 1 and is multiplied by 1.05 on each Update while leaving;
        /// Reset restores it to 1.
        /// </summary>
        private float mMoveOffSpeed;

        #endregion
        
        //post
        public int Selection
        {
            // Written as given with no range check; writing -1 turns the Select methods off.
            get { return mSelection; }
            set { mSelection = value; }
        }
        //get
        public bool FirstTransition
        {
            // Setting this true switches Update from the entrance to the exit.
            get { return mFirstTransition; }
            set { mFirstTransition = value; }
        }

        /// <summary>
        /// Only reachable through Instance, so Init runs exactly once per caravan.
        /// </summary>
        private Caravan()
        {
            Init();
        }

        //Initialization
        private void Init()
        {
            // Sets layout offsets and animation start values. Midpoints depend on texture sizes,
            // so they are left to LoadGraphicContent.
            mRankUpMid = new Vector2(35.0f, 40.0f);
            mRankupPos = new Vector2(150.0f, 20.0f);
            //starting position of the caravan
            mOrigin = new Vector2(-400, 375);
            // Wheel offsets are 395 pixels apart, with both wheels at the same height.
            mPosWheelFront = new Vector2(115, 180);
            mPosWheelBack = new Vector2(-280, 180);
            mPosBody = new Vector2(-74, 87);
            mPosWindow = new Vector2(-93, -52);
            mPosBottom = new Vector2(-80, 180);
            mPosCurtain = new Vector2(-85, -57);
            mPosEmblem = new Vector2(-89, 92);
            mPosSide = new Vector2(-368, -31);
            mPosRoof = new Vector2(-93, -158);
            mPosTitle = new Vector2(-100, -230);
            mPosTitle2 = new Vector2(-100, -220);
            mPosTitleSelector = new Vector2(-100, -230);
            // Places the piggy to the right of the body; SelectLeft moves the cursor away from it
            // toward the badges.
            mPosPiggy = new Vector2(395, 125);
            mPosUnlock1 = new Vector2(-315, -75);
            mPosUnlock2 = new Vector2(-80, -75);
            mPosUnlock3 = new Vector2(145, -55);
            mPosAchievement1 = new Vector2(-150, 100);
            mPosAchievement2 = new Vector2(-100, 100);
            mPosAchievement3 = new Vector2(-35, 100);

            // The back wheel starts at 2π, the same angle as 0, so the two wheels are drawn half a
            // turn apart while spinning at equal rates.
            mWheel1Rotation = MathHelper.Pi;
            mWheel2Rotation = MathHelper.TwoPi;
            // One degree is π/180, about 0.01745 radians per Update.
            mWheelRotationSpeed = MathHelper.ToRadians(1);

            // The cursor starts on the piggy at construction, whereas Reset sets it to -1.
            mSelection = 0;

            mFirstTransition = false;
            mMoveOffSpeed = 1.0f;
        }
        /// <summary>
        /// Moves the cursor one number down, toward the piggy. Any step that lands on 3 or below 0
        /// is sent to 0, so moving right from the first unlock slot ends on the piggy. Landing on 5
        /// also jumps to 0 when Rank is after NEWBIE in the enum's order, and landing on 4 jumps to
        /// 0 when Rank is after GREAT. Example: from 6 with Rank after NEWBIE, 6 → 5 → 0; from 4, 4
        /// → 3 → 0; from 2, the cursor moves to 1.
        /// </summary>
        public void SelectRight()
        {
            // The cursor is off until Update re-enables it, so input is ignored.
            if (mSelection == -1) return;
            mSelection--;
            // Only 4 and 5 can reach this test, because 6 was just decremented to 5.
            if (mSelection > 3)
            {
                
                if (mSelection == 5 && ProgressTracker.Instance.Rank > Rank.NEWBIE)
                {
                    mSelection = 0;
                }
                else if (mSelection == 4 && ProgressTracker.Instance.Rank > Rank.GREAT) 
                {
                    mSelection = 0;
                }
            }
            // From 0, the decrement gives -1, which this branch holds at 0.
            if (mSelection < 0)
            {
                mSelection = 0;
            }
            else if (mSelection == 3)
            {
                mSelection = 0;
            }
        }
        /// <summary>
        /// Moves the cursor one number up: 0 → 1 → 2 → 3 across the piggy and the badges, then 4 →
        /// 5 → 6 across the unlocks. Values past 6 are held at 6.
        /// </summary>
        public void SelectLeft()
        {
            if (mSelection == -1) return;
            mSelection++;
            if (mSelection > 6)
            {
                mSelection = 6;
            }
            else if (mSelection == 4)
            {
                // Stepping from 3 to 4 jumps to 6 when Rank is UNKNOWN or ordered before it;
                // otherwise the cursor returns to 3 and stays put.
                if (ProgressTracker.Instance.Rank <= Rank.UNKNOWN)
                {
                    mSelection = 6;
                }
                else
                {
                    mSelection = 3;
                }  
            }
        }
        /// <summary>
        /// Moves from the lower row (0–3) to the item three above, but only when Rank is UNKNOWN or
        /// ordered before it; otherwise it does nothing.
        /// </summary>
        public void SelectUp()
        {
            if (mSelection == -1) return;
            if (mSelection < 4 && ProgressTracker.Instance.Rank <= Rank.UNKNOWN)
            {
                // The three checks run in sequence, so one call can cascade. Example: from 1 the
                // cursor lands on 4; if Rank is after GREAT it moves to 5, and if Rank is also
                // after NEWBIE it moves on to 6.
                mSelection += 3;
                if (mSelection == 3 && ProgressTracker.Instance.Rank > Rank.AWESOME)
                {
                    mSelection = 4;
                }
                if (mSelection == 4 && ProgressTracker.Instance.Rank > Rank.GREAT)
                {
                    mSelection = 5;
                }
                if (mSelection == 5 && ProgressTracker.Instance.Rank > Rank.NEWBIE)
                {
                    mSelection = 6;
                }
            }
        }
        /// <summary>
        /// Moves from the upper row to the item three below: 4 → 1, 5 → 2, 6 → 3. Values 0–3 are
        /// left alone.
        /// </summary>
        public void SelectDown()
        {
            if (mSelection == -1) return;

            //if the curser is higher than the player
            if (mSelection > 3)
            {
                mSelection -= 3;
            }
        }
        /// <summary>
        /// Puts the caravan back at X -400 for a fresh entrance. The cursor is set to -1, so Select
        /// calls do nothing until Update passes X 520 and sets it to 0. Y, the bob angle and the
        /// wheel angles are left as they are.
        /// </summary>
        public void Reset()
        {
            mOrigin.X = -400;
            mSelection = -1;
            mCaravanCanSelect = false;
            mFirstTransition = false;
            mMoveOffSpeed = 1.0f;
        }

        //Load content method
        public void LoadGraphicContent(ScreenManager screenmanager)
        {
            // Kept for Draw, which draws through this manager's SpriteBatch; Draw cannot run
            // before this has been called.
            mScreenManager = screenmanager;

            // ContentManager.Load caches assets by name, so calling this method again returns the
            // already loaded objects.
            mNew = mScreenManager.Content.Load<Texture2D>("./texture/caravan/new");
            mFontType = mScreenManager.Content.Load<SpriteFont>("./font/bell");
            mRankUp = mScreenManager.Content.Load<Texture2D>("./texture/caravan/rankup/to_next_rank");

            mCaravanBase = mScreenManager.Content.Load<Texture2D>("./texture/caravan/caravan_plain");
                mWheelBase = mScreenManager.Content.Load<Texture2D>("./texture/caravan/wheel_plain");

                // Each skin is paired with one condition in Draw that decides whether it appears.
                mWheelSkin = mScreenManager.Content.Load<Texture2D>("./texture/caravan/wheel_upgrade");
                mBodySkin = mScreenManager.Content.Load<Texture2D>("./texture/caravan/achievement_upgrade");
                mWindowSkin = mScreenManager.Content.Load<Texture2D>("./texture/caravan/body_upgrade");
                mBottomSkin = mScreenManager.Content.Load<Texture2D>("./texture/caravan/bottom_tile_upgrade");
                mCurtainSkin = mScreenManager.Content.Load<Texture2D>("./texture/caravan/curtain_upgrade");
                mEmblemSkin = mScreenManager.Content.Load<Texture2D>("./texture/caravan/emblem_upgrade");
                mSideSkin = mScreenManager.Content.Load<Texture2D>("./texture/caravan/side_upgrade");
                mRoofSkin = mScreenManager.Content.Load<Texture2D>("./texture/caravan/roof_upgrade");
            
                mTitleUnknown = mScreenManager.Content.Load<Texture2D>("./texture/caravan/slinky_the_unknown");
                mTitleNewbie = mScreenManager.Content.Load<Texture2D>("./texture/caravan/slinky_the_newbie");
                mTitleAcrobat = mScreenManager.Content.Load<Texture2D>("./texture/caravan/slinky_the_acrobat");
                mTitleAwesome = mScreenManager.Content.Load<Texture2D>("./texture/caravan/slinky_the_awesome");
                mTitleGreat = mScreenManager.Content.Load<Texture2D>("./texture/caravan/slinky_the_great");
                mTitleLegend = mScreenManager.Content.Load<Texture2D>("./texture/caravan/slinky_the_legend");
                mTitleMagnificent = mScreenManager.Content.Load<Texture2D>("./texture/caravan/slinky_the_magnificent");
                
                mPiggySkinNotSelected = mScreenManager.Content.Load<Texture2D>("./texture/caravan/piggy_unselect");
                mPiggySkinSelected = mScreenManager.Content.Load<Texture2D>("./texture/caravan/piggy_select");

                m1UnlockSelected = mScreenManager.Content.Load<Texture2D>("./texture/caravan/unlock/concept_1_highlight");
                m1UnlockUnselected = mScreenManager.Content.Load<Texture2D>("./texture/caravan/unlock/concept_1");

                m2UnlockSelected = mScreenManager.Content.Load<Texture2D>("./texture/caravan/unlock/concept_2_highlight");
                m2UnlockUnselected = mScreenManager.Content.Load<Texture2D>("./texture/caravan/unlock/concept_2");

                m3UnlockSelected = mScreenManager.Content.Load<Texture2D>("./texture/caravan/unlock/concept_3_highlight");
                m3UnlockUnselected = mScreenManager.Content.Load<Texture2D>("./texture/caravan/unlock/concept_3");

                mAchievementEACS = mScreenManager.Content.Load<Texture2D>("./texture/caravan/achievement/ea_complete_select");
                mAchievementEACU = mScreenManager.Content.Load<Texture2D>("./texture/caravan/achievement/ea_complete_unselect");
                mAchievementEAUS = mScreenManager.Content.Load<Texture2D>("./texture/caravan/achievement/ea_uncomplete_select");
                mAchievementEAUU = mScreenManager.Content.Load<Texture2D>("./texture/caravan/achievement/ea_uncomplete_unselect");

                mAchievementHACS = mScreenManager.Content.Load<Texture2D>("./texture/caravan/achievement/ha_complete_select");
                mAchievementHACU = mScreenManager.Content.Load<Texture2D>("./texture/caravan/achievement/ha_complete_unselect");
                mAchievementHAUS = mScreenManager.Content.Load<Texture2D>("./texture/caravan/achievement/ha_uncomplete_select");
                mAchievementHAUU = mScreenManager.Content.Load<Texture2D>("./texture/caravan/achievement/ha_uncomplete_unselect");

                mAchievementMACS = mScreenManager.Content.Load<Texture2D>("./texture/caravan/achievement/ma_complete_select");
                mAchievementMACU = mScreenManager.Content.Load<Texture2D>("./texture/caravan/achievement/ma_complete_unselect");
                mAchievementMAUS = mScreenManager.Content.Load<Texture2D>("./texture/caravan/achievement/ma_uncomplete_select");
                mAchievementMAUU = mScreenManager.Content.Load<Texture2D>("./texture/caravan/achievement/ma_uncomplete_unselect");

            //Midpoints
            mNewMid = new Vector2(mNew.Width, mNew.Height) * 0.5f;
            // Half of width and height; passed as the draw origin, it centers the texture on its
            // position. Example: a 200×100 texture gives (100, 50).
            mCaravanMid = new Vector2(mCaravanBase.Width, mCaravanBase.Height) * 0.5f;
                mWheelMid = new Vector2(mWheelBase.Width, mWheelBase.Height) * 0.5f;
                    // Moves the wheel pivot and placement point 3.5 pixels right of the plain
                    // wheel's center.
                    mWheelMid.X += 3.5f;
            
                mBodyMid = new Vector2(mBodySkin.Width, mBodySkin.Height) * 0.5f;
                mWindowMid = new Vector2(mWindowSkin.Width, mWindowSkin.Height) * 0.5f;
                mBottomMid = new Vector2(mBottomSkin.Width, mBottomSkin.Height) * 0.5f;
                mCurtainMid = new Vector2(mCurtainSkin.Width, mCurtainSkin.Height) * 0.5f;
                mEmblemMid = new Vector2(mEmblemSkin.Width, mEmblemSkin.Height) * 0.5f;
                mSideMid = new Vector2(mSideSkin.Width, mSideSkin.Height) * 0.5f;
                mRoofMid = new Vector2(mRoofSkin.Width, mRoofSkin.Height) * 0.5f;

            // The newbie texture's size stands in for all seven titles.
            mMidTitle = new Vector2(mTitleNewbie.Width, mTitleNewbie.Height) * 0.5f;
            mMidPiggy = new Vector2(mPiggySkinNotSelected.Width, mPiggySkinNotSelected.Height) * 0.5f;

            // Unlock midpoints come from the highlighted textures and are used for both variants
            // of each item.
            m1MidUnlock = new Vector2(m1UnlockSelected.Width, m1UnlockSelected.Height) * 0.5f;
            m2MidUnlock = new Vector2(m2UnlockSelected.Width, m2UnlockSelected.Height) * 0.5f;
            m3MidUnlock = new Vector2(m3UnlockSelected.Width, m3UnlockSelected.Height) * 0.5f;

            // Badge midpoints come from the complete-select textures; all four variants of a badge
            // use them, and so do the Get…Pos methods.
            mMidAchivementEA = new Vector2(mAchievementEACS.Width, mAchievementEACS.Height) * 0.5f;
            mMidAchivementHA = new Vector2(mAchievementHACS.Width, mAchievementHACS.Height) * 0.5f;
            mMidAchivementMA = new Vector2(mAchievementMACS.Width, mAchievementMACS.Height) * 0.5f;
        }

        /// <summary>
        /// Takes no elapsed time, so every speed here is per call, and how fast things move depends
        /// on how often this is called.
        /// </summary>
        public void Update()
        {
            // At 7 degrees per call, one full bob cycle takes 360 / 7 ≈ 51.4 calls.
            mTimePassed += 7;//the speed of floatimg

            // Horizontal distance moved this call, reused below to add wheel spin; it stays 0 once
            // the caravan rests at 600.
            float nCurrentSpeed = 0.0f;
            //check to see if the caravan is reach the middle of the screen
            if (mFirstTransition == false)
            {
                // Entrance easing: each step is 2% of the remaining distance to 600, so the gap
                // shrinks by 2% per call. Example: from -400 the first step is (600 - (-400)) ×
                // 0.02 = 20; at X 520 it is 1.6.
                if (mOrigin.X < 600f)
                {

                    nCurrentSpeed = (600f - mOrigin.X);
                    nCurrentSpeed *= 0.02f;
                    // Once the gap is 0.5 or less, the 2% step would be 0.01 or less, so a flat
                    // step of 1 finishes the approach instead; this step can carry X past 600.
                    if (nCurrentSpeed <= 0.01f)
                    {
                        nCurrentSpeed = 1;
                    }

                    mOrigin.X += nCurrentSpeed;

                    //if the caravan already reach the middle
                    //and still got plenty of distance
                    //it becomes able to be selected
                    if (mCaravanCanSelect == false && mOrigin.X > 520)
                    {
                        mCaravanCanSelect = true;
                        mSelection = 0;
                    }
                    else if (mOrigin.X > 600) //fixing origin
                    {
                        mOrigin.X = 600;
                    }
                }
            }
            else//transition to other screen, speed up then off screen
            {
                // Exit speed grows by 5% per call: 1.05, 1.1025, and so on, reaching about 10 per
                // call after some 47 calls. X keeps growing for as long as Update runs in this
                // state.
                mMoveOffSpeed *= 1.05f;
                mOrigin.X += mMoveOffSpeed;
                nCurrentSpeed = mMoveOffSpeed;
            }

            //float effect
            float temp = (float)Math.Sin(MathHelper.ToRadians(mTimePassed));
            // Y bobs between 374 and 376. The piggy's offset moves twice as far the opposite way,
            // so its screen Y is 375 + t + 125 − 2t = 500 − t, moving against the caravan by the
            // same 1 pixel.
            mOrigin.Y = 375 + temp;
            mPosPiggy.Y = 125 - temp * 2;

            //wheel rotation
            mWheel1Rotation += mWheelRotationSpeed + nCurrentSpeed * 0.01f;
            // Both wheels get the base degree plus 0.01 radian per pixel moved. Example: the first
            // entrance step of 20 gives 0.01745 + 0.2 ≈ 0.217 radians.
            mWheel2Rotation += mWheelRotationSpeed + nCurrentSpeed * 0.01f;
            // One subtraction keeps the angle within 2π as long as the per-call increase stays
            // below 2π, which holds while the speed is under about 626.
            if (mWheel1Rotation > MathHelper.TwoPi)
            {
                mWheel1Rotation -= MathHelper.TwoPi;
            }
            if (mWheel2Rotation > MathHelper.TwoPi)
            {
                mWheel2Rotation -= MathHelper.TwoPi;
            }
        }

        /// <summary>
        /// Draws every part at mOrigin plus its offset through the shared SpriteBatch, so it runs
        /// between that batch's Begin and End and after LoadGraphicContent. Every call passes layer
        /// depth 0, so in the default deferred mode later draws cover earlier ones: base, skins,
        /// title and counter, bottom, body, emblem, wheels, piggy, unlocks, badges, then the new
        /// tags on top.
        /// </summary>
        public void Draw()
        {
            //Draw Caravan
            mScreenManager.SpriteBatch.Draw(mCaravanBase, mOrigin, null, Color.White,
                                            0.0f, mCaravanMid, 1.0f, SpriteEffects.None, 0);

            //narriw difficulty
            if (ProgressTracker.Instance.Rank <= Rank.UNKNOWN)
            {
                // Rank tests compare enum order, so "<= X" holds for X and every value ordered
                // before it.
                mScreenManager.SpriteBatch.Draw(mSideSkin, mOrigin + mPosSide, null, Color.White,
                                                    0.0f, mSideMid, 1.0f, SpriteEffects.None, 0);
            }

            //color battle
            if (ProgressTracker.Instance.StoryInfo[19].Completed == true)
            {
                // Indexes StoryInfo at 19, so that collection must hold at least 20 entries.
                mScreenManager.SpriteBatch.Draw(mCurtainSkin, mOrigin + mPosCurtain, null, Color.White,
                                                    0.0f, mCurtainMid, 1.0f, SpriteEffects.None, 0);
            }

            //wider window
            if (ProgressTracker.Instance.Rank <= Rank.MAGNIFICENT)
            {
                // Same rank-order test as the side skin, with MAGNIFICENT as the bound.
                mScreenManager.SpriteBatch.Draw(mWindowSkin, mOrigin + mPosWindow, null, Color.White,
                                                    0.0f, mWindowMid, 1.0f, SpriteEffects.None, 0);
            }

            //sun effect
            if (ProgressTracker.Instance.Rank <= Rank.NEWBIE)
            {
                mScreenManager.SpriteBatch.Draw(mRoofSkin, mOrigin + mPosRoof, null, Color.White,
                                                    0.0f, mRoofMid, 1.0f, SpriteEffects.None, 0);
            }    

            //title
            if (ProgressTracker.Instance.Rank == Rank.NEWBIE)
            {
                // Exactly one title is drawn per frame. Any Rank not listed, including UNKNOWN,
                // falls to the final branch.
                mScreenManager.SpriteBatch.Draw(mTitleNewbie, mOrigin + mPosTitle, null, Color.White,
                                                0.0f, mMidTitle, 1.0f, SpriteEffects.None, 0);
            }
            else if (ProgressTracker.Instance.Rank == Rank.ACROBAT)
            {
                mScreenManager.SpriteBatch.Draw(mTitleAcrobat, mOrigin + mPosTitle, null, Color.White,
                                                0.0f, mMidTitle, 1.0f, SpriteEffects.None, 0);
            }
            else if (ProgressTracker.Instance.Rank == Rank.GREAT)
            {
                mScreenManager.SpriteBatch.Draw(mTitleGreat, mOrigin + mPosTitle, null, Color.White,
                                                0.0f, mMidTitle, 1.0f, SpriteEffects.None, 0);
            }
            else if (ProgressTracker.Instance.Rank == Rank.AWESOME)
            {
                mScreenManager.SpriteBatch.Draw(mTitleAwesome, mOrigin + mPosTitle, null, Color.White,
                                                0.0f, mMidTitle, 1.0f, SpriteEffects.None, 0);
            }
            else if (ProgressTracker.Instance.Rank == Rank.MAGNIFICENT)
            {
                mScreenManager.SpriteBatch.Draw(mTitleMagnificent, mOrigin + mPosTitle, null, Color.White,
                                                0.0f, mMidTitle, 1.0f, SpriteEffects.None, 0);
            }
            else if (ProgressTracker.Instance.Rank == Rank.LEGEND)
            {
                mScreenManager.SpriteBatch.Draw(mTitleLegend, mOrigin + mPosTitle, null, Color.White,
                                                0.0f, mMidTitle, 1.0f, SpriteEffects.None, 0);
            }
            else
            {
                // The fallback title uses mPosTitle2, which sits 10 pixels lower than the others.
                mScreenManager.SpriteBatch.Draw(mTitleUnknown, mOrigin + mPosTitle2, null, Color.White,
                                                0.0f, mMidTitle, 1.0f, SpriteEffects.None, 0);
            }

            //rankup
            if (ProgressTracker.Instance.Rank != Rank.LEGEND)
            {
                //rank up circle
                mScreenManager.SpriteBatch.Draw(mRankUp, mOrigin + mPosTitle + mRankupPos, null, Color.White,
                                                    0.0f, mRankUpMid, 1.0f, SpriteEffects.None, 0);

                //number display
                int total_stars = ProgressTracker.Instance.CountTotalStars();
                // Shows how many stars are still needed to reach the next threshold of 5, 10, 30,
                // 50, 75 or 100. Example: 12 stars falls in the below-30 band, giving 30 − 12 =
                // 18; exactly 100 gives 0, and above 100 no band matches, so the preset "0" stays.
                string s = "0";
                if (total_stars < 5)
                {
                    int n = 5 - total_stars;
                    s = n.ToString();
                }
                else if (total_stars < 10)
                {
                    int n = 10 - total_stars;
                    s = n.ToString();
                }
                else if (total_stars < 30)
                {
                    int n = 30 - total_stars;
                    s = n.ToString();
                }
                else if (total_stars < 50)
                {
                    int n = 50 - total_stars;
                    s = n.ToString();
                }
                else if (total_stars < 75)
                {
                    int n = 75 - total_stars;
                    s = n.ToString();
                }
                else if (total_stars <= 100)
                {
                    int n = 100 - total_stars;
                    s = n.ToString();
                }

                // Subtracting half the measured text size centers the red number on the same point
                // where the circle's (35, 40) origin pixel is placed.
                mScreenManager.SpriteBatch.DrawString(mFontType, s,
                                   mOrigin + mPosTitle + mRankupPos - (mFontType.MeasureString(s)*0.5f),
                                   Color.Red);
            }

            //Bottom tip
            if (ProgressTracker.Instance.Rank <= Rank.AWESOME)
            {
                // Drawn before the body and emblem, so those appear above it.
                mScreenManager.SpriteBatch.Draw(mBottomSkin, mOrigin + mPosBottom, null, Color.White,
                                                    0.0f, mBottomMid, 1.0f, SpriteEffects.None, 0);
            }

            //Front skin
            //achievement
            if (ProgressTracker.Instance.StoryInfo[18].Completed == true)
            {
                // Indexes StoryInfo at 18, using the same per-entry Completed flag as the curtain.
                mScreenManager.SpriteBatch.Draw(mBodySkin, mOrigin + mPosBody, null, Color.White,
                                                    0.0f, mBodyMid, 1.0f, SpriteEffects.None, 0);
            }
            //emblem
            if (ProgressTracker.Instance.Rank <= Rank.ACROBAT)
            {
                mScreenManager.SpriteBatch.Draw(mEmblemSkin, mOrigin + mPosEmblem, null, Color.White,
                                                    0.0f, mEmblemMid, 1.0f, SpriteEffects.None, 0);
            }   
            //wheel
            if (ProgressTracker.Instance.Rank <= Rank.GREAT)
            {
                // Both wheels share one pivot but use separate angles. Below the GREAT test, the
                // plain wheel is used instead.
                mScreenManager.SpriteBatch.Draw(mWheelSkin, mOrigin + mPosWheelFront, null, Color.White,
                                                    mWheel1Rotation, mWheelMid, 1.0f, SpriteEffects.None, 0);
                mScreenManager.SpriteBatch.Draw(mWheelSkin, mOrigin + mPosWheelBack, null, Color.White,
                                                    mWheel2Rotation, mWheelMid, 1.0f, SpriteEffects.None, 0);
            }
            else
            {
                mScreenManager.SpriteBatch.Draw(mWheelBase, mOrigin + mPosWheelFront, null, Color.White,
                                    mWheel1Rotation, mWheelMid, 1.0f, SpriteEffects.None, 0);
                mScreenManager.SpriteBatch.Draw(mWheelBase, mOrigin + mPosWheelBack, null, Color.White,
                                    mWheel2Rotation, mWheelMid, 1.0f, SpriteEffects.None, 0);
            }

            //Piggy skin
            if (mSelection == 0)
            {
                // The piggy is always drawn; only its variant depends on whether the cursor is 0.
                mScreenManager.SpriteBatch.Draw(mPiggySkinSelected, mOrigin + mPosPiggy, null, Color.White,
                                                    0f, mMidPiggy, 1.0f, SpriteEffects.None, 0);
            }
            else
            {
                mScreenManager.SpriteBatch.Draw(mPiggySkinNotSelected, mOrigin + mPosPiggy, null, Color.White,
                                                    0f, mMidPiggy, 1.0f, SpriteEffects.None, 0);
            }
            //unlockable 
            if (ProgressTracker.Instance.Rank <= Rank.GREAT)
            {
                //Unlock object(artcard)
                if (mSelection == 4)
                {
                    // Item 3 is highlighted at cursor 4 and is shown only when Rank is GREAT or
                    // ordered before it.
                    mScreenManager.SpriteBatch.Draw(m3UnlockSelected, mOrigin + mPosUnlock3, null, Color.White,
                                                        0f, m3MidUnlock, 1.0f, SpriteEffects.None, 0);
                }
                else
                {
                    mScreenManager.SpriteBatch.Draw(m3UnlockUnselected, mOrigin + mPosUnlock3, null, Color.White,
                                                        0f, m3MidUnlock, 1.0f, SpriteEffects.None, 0);
                }
                //new tag on unlock object
                if (ProgressTracker.Instance.GetIsNewUnlocked(IsNewCaravanUnlock.UNLOCK3ART) == true)
                {
                    // The new tag is centered on the same point as the item and is drawn after it,
                    // so it lies on top.
                    mScreenManager.SpriteBatch.Draw(mNew, mOrigin + mPosUnlock3, null, Color.White,
                                                    0.0f, mNewMid, 1.0f, SpriteEffects.None, 0);
                }
            }  
            // Item 2 is shown only when Rank is NEWBIE or ordered before it, and it is highlighted
            // at cursor 5.
            if (ProgressTracker.Instance.Rank <= Rank.NEWBIE)
            {
                //Unlock object(doodle)
                if (mSelection == 5)
                {
                    mScreenManager.SpriteBatch.Draw(m2UnlockSelected, mOrigin + mPosUnlock2, null, Color.White,
                                                        0f, m2MidUnlock, 1.0f, SpriteEffects.None, 0);
                }
                else
                {
                    mScreenManager.SpriteBatch.Draw(m2UnlockUnselected, mOrigin + mPosUnlock2, null, Color.White,
                                                        0f, m2MidUnlock, 1.0f, SpriteEffects.None, 0);
                }
                //new tag on unlock object
                if (ProgressTracker.Instance.GetIsNewUnlocked(IsNewCaravanUnlock.UNLOCK2ART) == true)
                {
                    // Drawn after item 2, on the same center.
                    mScreenManager.SpriteBatch.Draw(mNew, mOrigin + mPosUnlock2, null, Color.White,
                                                    0.0f, mNewMid, 1.0f, SpriteEffects.None, 0);
                }
            }
            // Item 1 is shown only when Rank is UNKNOWN or ordered before it, and it is
            // highlighted at cursor 6.
            if (ProgressTracker.Instance.Rank <= Rank.UNKNOWN)
            {
                //Unlock object(poster)
                if (mSelection == 6)
                {
                    mScreenManager.SpriteBatch.Draw(m1UnlockSelected, mOrigin + mPosUnlock1, null, Color.White,
                                                        0f, m1MidUnlock, 1.0f, SpriteEffects.None, 0);
                }
                else
                {
                    mScreenManager.SpriteBatch.Draw(m1UnlockUnselected, mOrigin + mPosUnlock1, null, Color.White,
                                                        0f, m1MidUnlock, 1.0f, SpriteEffects.None, 0);
                }
                //new tag on unlock object
                if (ProgressTracker.Instance.GetIsNewUnlocked(IsNewCaravanUnlock.UNLOCK1ART) == true)
                {
                    // Drawn after item 1, on the same center.
                    mScreenManager.SpriteBatch.Draw(mNew, mOrigin + mPosUnlock1, null, Color.White,
                                                    0.0f, mNewMid, 1.0f, SpriteEffects.None, 0);
                }
            }

            //Show Achievement Badges
            //Expert Atheletics
            if(ProgressTracker.Instance.GetAchievement(Achievements.BEST_NEW_TALENT) &&
                ProgressTracker.Instance.GetAchievement(Achievements.STAGEHAND) &&
                ProgressTracker.Instance.GetAchievement(Achievements.CLASSIC_ACT) &&
                ProgressTracker.Instance.GetAchievement(Achievements.RISE_TO_FAME))
            {
                // Badge slot 1 is drawn at every rank. The complete variant needs all four listed
                // achievements, and the highlight follows cursor 3. All badges are drawn at 0.9
                // scale.
                if(mSelection == 3)
                {
                    mScreenManager.SpriteBatch.Draw(mAchievementEACS, mOrigin + mPosAchievement1, null, Color.White,
                                                0.0f, mMidAchivementEA, 0.9f, SpriteEffects.None, 0);
                }
                else
                {
                    mScreenManager.SpriteBatch.Draw(mAchievementEACU, mOrigin + mPosAchievement1, null, Color.White,
                                                    0.0f, mMidAchivementEA, 0.9f, SpriteEffects.None, 0);
                }
            }
            else//uncompleted
            {
                if(mSelection == 3)
                {
                    mScreenManager.SpriteBatch.Draw(mAchievementEAUS, mOrigin + mPosAchievement1, null, Color.White,
                                                0.0f, mMidAchivementEA, 0.9f, SpriteEffects.None, 0);
                }
                else
                {
                    mScreenManager.SpriteBatch.Draw(mAchievementEAUU, mOrigin + mPosAchievement1, null, Color.White,
                                                    0.0f, mMidAchivementEA, 0.9f, SpriteEffects.None, 0);
                }
            }


            //Mysterious Artist
            if (ProgressTracker.Instance.GetAchievement(Achievements.LOWTOWN_LEGEND) &&
                ProgressTracker.Instance.GetAchievement(Achievements.HIGH_ROLLER) &&
                ProgressTracker.Instance.GetAchievement(Achievements.FAN_FAVOURITE) &&
                ProgressTracker.Instance.GetAchievement(Achievements.SAFETY_NET))
            {
                // Badge slot 2 follows cursor 2, using the same complete-or-not rule with its own
                // four achievements.
                if (mSelection == 2)
                {
                    mScreenManager.SpriteBatch.Draw(mAchievementMACS, mOrigin + mPosAchievement2, null, Color.White,
                                                0.0f, mMidAchivementMA, 0.9f, SpriteEffects.None, 0);
                }
                else
                {
                    mScreenManager.SpriteBatch.Draw(mAchievementMACU, mOrigin + mPosAchievement2, null, Color.White,
                                                    0.0f, mMidAchivementMA, 0.9f, SpriteEffects.None, 0);
                }
            }
            else//uncompleted
            {
                if (mSelection == 2)
                {
                    mScreenManager.SpriteBatch.Draw(mAchievementMAUS, mOrigin + mPosAchievement2, null, Color.White,
                                                0.0f, mMidAchivementMA, 0.9f, SpriteEffects.None, 0);
                }
                else
                {
                    mScreenManager.SpriteBatch.Draw(mAchievementMAUU, mOrigin + mPosAchievement2, null, Color.White,
                                                    0.0f, mMidAchivementMA, 0.9f, SpriteEffects.None, 0);
                }
            }


            //Hungry Audience
            if(ProgressTracker.Instance.GetAchievement(Achievements.SUPERSTAR) &&
                ProgressTracker.Instance.GetAchievement(Achievements.TRICKSTER) &&
                ProgressTracker.Instance.GetAchievement(Achievements.CLUMSY_CLOWN) &&
                ProgressTracker.Instance.GetAchievement(Achievements.LIVING_DANGEROUSLY))
            {
                // Badge slot 3 follows cursor 1 and is the badge closest to the piggy.
                if (mSelection == 1)
                {
                    mScreenManager.SpriteBatch.Draw(mAchievementHACS, mOrigin + mPosAchievement3, null, Color.White,
                                                0.0f, mMidAchivementHA, 0.9f, SpriteEffects.None, 0);
                }
                else
                {
                    mScreenManager.SpriteBatch.Draw(mAchievementHACU, mOrigin + mPosAchievement3, null, Color.White,
                                                    0.0f, mMidAchivementHA, 0.9f, SpriteEffects.None, 0);
                }
            }
            else//uncompleted
            {
                if(mSelection == 1)
                {
                    mScreenManager.SpriteBatch.Draw(mAchievementHAUS, mOrigin + mPosAchievement3, null, Color.White,
                                                0.0f, mMidAchivementHA, 0.9f, SpriteEffects.None, 0);
                }
                else
                {
                    mScreenManager.SpriteBatch.Draw(mAchievementHAUU, mOrigin + mPosAchievement3, null, Color.White,
                                                    0.0f, mMidAchivementHA, 0.9f, SpriteEffects.None, 0);
                }
            }           

            //New Tag on Achievement badges
            if (ProgressTracker.Instance.GetIsNewUnlocked(IsNewCaravanUnlock.UNLOCK1ACHIEVEMENT) == true)
            {
                // Badge new tags are drawn at full scale over whichever badge variant is showing,
                // whether complete or not.
                mScreenManager.SpriteBatch.Draw(mNew, mOrigin + mPosAchievement1, null, Color.White,
                                                0.0f, mNewMid, 1.0f, SpriteEffects.None, 0);
            }
            if (ProgressTracker.Instance.GetIsNewUnlocked(IsNewCaravanUnlock.UNLOCK2ACHIEVEMENT) == true)
            {
                mScreenManager.SpriteBatch.Draw(mNew, mOrigin + mPosAchievement2, null, Color.White,
                                                0.0f, mNewMid, 1.0f, SpriteEffects.None, 0);
            }
            if (ProgressTracker.Instance.GetIsNewUnlocked(IsNewCaravanUnlock.UNLOCK3ACHIEVEMENT) == true)
            {
                mScreenManager.SpriteBatch.Draw(mNew, mOrigin + mPosAchievement3, null, Color.White,
                                                0.0f, mNewMid, 1.0f, SpriteEffects.None, 0);
            }
        }


        //================achievement badge positions=======
        public Vector2 GetAchievement1Pos()
        {
            // Returns the point shifted from the badge's drawn center by an eighth of its half
            // size toward the lower right, and it moves with the bob and the entrance. Example: a
            // 80×80 badge has half size (40, 40), giving center + (5, 5).
            return (mOrigin + mPosAchievement1 + mMidAchivementEA*0.125f);
        }

        /// <summary>
        /// Same rule as slot 1, applied to slot 2 with its own midpoint.
        /// </summary>
        public Vector2 GetAchievement2Pos()
        {
            return (mOrigin + mPosAchievement2 + mMidAchivementMA*0.125f);
        }

        /// <summary>
        /// Same rule as slot 1, applied to slot 3 with its own midpoint.
        /// </summary>
        public Vector2 GetAchievement3Pos()
        {
            return (mOrigin + mPosAchievement3 + mMidAchivementHA*0.125f);
        }
    }
}
