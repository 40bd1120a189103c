/*
 * Runs trick announcements as a lazily created singleton. Init loads the font and banner textures
 * once, precomputes centred text positions and registers the trick trackers; later Init calls only
 * reset them. Update ticks every tracker and animates the banner. ActivateNewTrick reports a trick
 * to GamePlayManager, replaces any playing announcer cue, adds the trick's score and restarts the
 * banner that Draw renders. The audio, text, text position and score arrays are all indexed by
 * (int)TrickTypes, so their order must follow the enum.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BRABEDOR.Tricksystem.Tricks;
using BRABEDOR.Screens;
using BRABEDOR.Framework;
using BRABEDOR.Gameplay;

namespace BRABEDOR.Tricksystem
{
    public class TrickSystem
    {
        private static TrickSystem mInstance = null;
        /// <summary>
        /// Makes Init load everything only once; a second Init only resets the tricks and keeps the
        /// GameScreen, font and textures from the first call.
        /// </summary>
        private bool mInit = false;
        private GameScreen mGameScreen;
        private SpriteFont mFontType;
        /// <summary>
        /// NONE means no banner is shown; any other value is the index into the announcement arrays
        /// for the banner being drawn.
        /// </summary>
        private TrickTypes mActiveState; //NONE; default. Double flips as one

        /// <summary>
        /// Id returned by PlayCue for the last announcer line; 0 means none is tracked.
        /// </summary>
        private uint mAnnouncerCue;

        /// <summary>
        /// Indexed by (int)TrickTypes in ActivateNewTrick, like the text and score arrays.
        /// </summary>
        private string[] mAnnouncementAudio = {  
                "triple flip",         
                "quad flip",            
                "quint flip",           
                "sex flip",             
                "sept flip",            
                "oct flip",             
                "balloon basher",
                "over the moon",
                "rocket rodeo",      
                "terminal velocity",    
                "high flyer",           
                "flawless fling",       
                "off the wall",
                "star_sfx"
        };

        private string[] mAccouncementText = {  "3x - Triple Flip!",        
                                                "4x - Quadruple Flip!",            
                                                "5x - Quintuple Flip!",       
                                                "6x - Sextuple Flip!",         
                                                "7x - Septuple Flip!",        
                                                "8x - Octuple Flip!",         
                                                "Balloon Basher!",
                                                "Over the Moon!",
                                                "Rocket Rodeo",              
                                                "Terminal Velocity!",      
                                                "High Flyer",          
                                                "Flawless Fling",      
                                                "Off the Wall",
                                                ""};

        /// <summary>
        /// Each entry centres its text on mAnnouncementPos by subtracting half the measured size,
        /// so a string measuring 200 × 40 starts at (540, 755).
        /// </summary>
        private List<Vector2> mAccouncementTextPos; 
        private Vector2 mAnnouncementPos = new Vector2(640, 775);

        //Background for annoucement
        private Texture2D mTrickNormalBack;
        private Texture2D mTrickStarBack;
        private Texture2D mTrickBacking;
        private Vector2 mTrickBackingOrigin;
        private Vector2 mTrickNormalOrigin;
        private Vector2 mTrickStarOrigin;
        private Vector2 mCenter;
        /// <summary>
        /// Draw subtracts mLerp and mLerp2 from the banner's Y, so a positive mLerp raises it
        /// during the ease-in and the negated ease-out value in mLerp2 lowers it again.
        /// </summary>
        private float mLerp;
        private float mLerp2;
        private float mLerpDuration;
        /// <summary>
        /// These are the start and end values passed to EaseOutBack; ActivateNewTrick sets the end
        /// to 150 for normal tricks and to 250 for the secret star.
        /// </summary>
        private float mLerpBegin; //Used in Motion Tweener
        private float mLerpEnd;

        //DON'T TOUCH
        private uint[] mTrickScore = {  300, //Triple Flip, //1
                                        100, //Quad Flip (Add 100) //2
                                        100, //5 //3
                                        100, //6 //4
                                        100, //7 //5
                                        100, //8 //6
                                        100, //Balloon Basher //7
                                        300, //Over the moon //8
                                        500, //Rocket Rodeo //9
                                        500, //Terminal Velocity  //10
                                        800, //High Flyer //11
                                        1000, //Flawless Fling, //12
                                        500,
                                        0 //13
                                     };

        

        //Dont Touch
        private List<TricksTracker> mTricksList = new List<TricksTracker>();

        /// <summary>
        /// Private, so the only instance comes from the Instance property, which creates it on
        /// first access.
        /// </summary>
        private TrickSystem()
        {

        }

        public static TrickSystem Instance
        {
            get
            {
                if (mInstance == null)
                    mInstance = new TrickSystem();

                return mInstance;
            }
        }
        
        public void Init(GameScreen gamescreen)
        {
            if (!mInit)
            {
                mInit = true;

                mActiveState = TrickTypes.NONE;

                mAnnouncerCue = 0;

                mGameScreen = gamescreen;
                mFontType = mGameScreen.ScreenManager.Content.Load<SpriteFont>("./font/bell");

                mTrickNormalBack = mGameScreen.ScreenManager.Content.Load<Texture2D>("./texture/hud_bar/fans_HUD");
                mTrickNormalOrigin = new Vector2(mTrickNormalBack.Width, mTrickNormalBack.Height) * 0.5f;

                mTrickStarBack = mGameScreen.ScreenManager.Content.Load<Texture2D>("./texture/hud_bar/secret_star_notification");
                // Halving (height - 100) puts the origin 50 px above the texture's vertical
                // centre, so the star backing is drawn 50 px lower than a centred one would be.
                mTrickStarOrigin = new Vector2(mTrickStarBack.Width, mTrickStarBack.Height - 100) * 0.5f;
                mCenter = new Vector2(640, 775);
                mLerpBegin = 0.0f;
                mLerpEnd = 150.0f;

                //Initialise the other positions. Must be place in here after mFontType is loaded
                mAccouncementTextPos = new List<Vector2>();
                for (int i = 0; i < mAccouncementText.Length; i++)
                {
                    mAccouncementTextPos.Add(mAnnouncementPos - (mFontType.MeasureString(mAccouncementText[i]) * 0.5f));
                }

                // mTricksList is filled only here and is iterated by Update and ResetAllTrick;
                // every tracker is added before any of their Init methods runs.
                mTricksList.Add(TricksBalloonBasher.Instance);
                mTricksList.Add(TricksWallJumper.Instance);
                mTricksList.Add(TricksTerminalVelocity.Instance);
                mTricksList.Add(TricksOverTheMoon.Instance);
                mTricksList.Add(TricksRocketRodeo.Instance);
                mTricksList.Add(TricksHighFlyer.Instance);
                mTricksList.Add(TricksFlawlessFling.Instance);
                mTricksList.Add(TricksFlips.Instance);
                
                //New Tricks
                foreach (TricksTracker tricks in mTricksList)
                {
                    tricks.Init();
                }
            }
            else
            {
                ResetAllTrick();
            }
        }

        /// <summary>
        /// Trackers are updated every frame whether or not a banner is showing, before the banner
        /// timer advances.
        /// </summary>
        public void Update(float deltaTimeInMilliSec)
        {
            foreach (TricksTracker tricks in mTricksList)
            {
                tricks.Update(deltaTimeInMilliSec);
            }

            //Update the tric
            if (mActiveState != TrickTypes.NONE)
            {
                mLerpDuration += deltaTimeInMilliSec;

                // The banner runs through three 1000 ms phases: ease-in up to 1000 ms, hold up to
                // 2000 ms, and ease-out up to 3000 ms, after which it switches off. At 2500 ms,
                // for example, mLerp2 is EaseOutBack evaluated 500 ms into the ease-out, while
                // mLerp keeps its last ease-in value.
                if (mLerpDuration <= 1000)
                {
                    //Fade In
                    mLerp = MotionTweener.EaseOutBack(mLerpDuration, mLerpBegin, mLerpEnd, 1000.0f);
                }
                else if (mLerpDuration <= 2000)
                {
                    //Wait
                    return;
                }
                else if (mLerpDuration <= 3000)
                {
                    //Fade Out
                    mLerp2 = -MotionTweener.EaseOutBack(mLerpDuration - 2000, mLerpBegin, mLerpEnd, 1000.0f);
                }
                else
                {
                    //ReInitialise for New Combo
                    mActiveState = TrickTypes.NONE;
                }
            }
            else
            {
                // Keeping the timer and offsets at zero while idle means the next banner starts
                // from its base position.
                mLerpDuration = 0;
                mLerp = 0;
                mLerp2 = 0;
            }
        }

        /// <summary>
        /// Must be called between SpriteBatch.Begin and End. mTrickBacking is always set when this
        /// branch runs, because ActivateNewTrick is the only place that sets mActiveState to
        /// something other than NONE, and it assigns the backing at the same time.
        /// </summary>
        public void Draw()
        {
            if (mActiveState != TrickTypes.NONE)
            {
                //Draw the Back
                mGameScreen.ScreenManager.SpriteBatch.Draw(
                    mTrickBacking,
                    mCenter - new Vector2(0.0f, mLerp) - new Vector2(0.0f, mLerp2),
                    null,
                    Color.White,
                    0.0f,
                    mTrickBackingOrigin,
                    1.0f,
                    SpriteEffects.None,
                    0.0f);

                //Draw the Text
                mGameScreen.ScreenManager.SpriteBatch.DrawString(mFontType,
                    mAccouncementText[(int)mActiveState],
                     mAccouncementTextPos[(int)mActiveState] - new Vector2(0.0f, mLerp) - new Vector2(0.0f, mLerp2), Color.White);
            }
        }

        /// <summary>
        /// NONE is ignored. Calling again while a banner is showing replaces its text and restarts
        /// the 3000 ms sequence from zero.
        /// </summary>
        public void ActivateNewTrick(TrickTypes tricktype)
        {
            if (tricktype != TrickTypes.NONE) //Manual add in calling
            {
                //GamePlayManager will handle repoeated calls
                GamePlayManager.Instance.PerformTrick(tricktype);

                //Change active state
                mActiveState = tricktype;

                // The previous announcer line is stopped immediately so it does not overlap the
                // new one.
                if (mAnnouncerCue != 0)
                {
                    //Stop any ongoing ones that are playing
                    Sound.Instance.StopCue(mAnnouncerCue, Microsoft.Xna.Framework.Audio.AudioStopOptions.Immediate);

                    //Set it to 0
                    mAnnouncerCue = 0;
                }

                mAnnouncerCue = Sound.Instance.PlayCue("game", mAnnouncementAudio[(int)tricktype]);
                // The trick's mTrickScore entry goes to CharacterList[0], so a character must be
                // registered with EntitiesManager before any trick fires.
                EntitiesManager.CharacterList[0].AddMainScore(mTrickScore[(int)tricktype]);

                //Reset the begin end Loop
                mLerpDuration = 0;
                mLerp = 0;
                mLerp2 = 0;

                // The secret star uses its own backing texture and rises 250 instead of 150.
                if (tricktype != TrickTypes.SECRETSTAR)
                {
                    mTrickBacking = mTrickNormalBack;
                    mTrickBackingOrigin = mTrickNormalOrigin;
                    mLerpBegin = 0.0f;
                    mLerpEnd = 150.0f;
                }
                else
                {
                    mTrickBacking = mTrickStarBack;
                    mTrickBackingOrigin = mTrickStarOrigin;
                    mLerpBegin = 0.0f;
                    mLerpEnd = 250.0f;
                }
            }
            //use cases: Through collision resolution
        }

        /// <summary>
        /// Resets every tracker, hides the banner and cuts off any announcer line, leaving the same
        /// idle state that Update keeps while no trick is active.
        /// </summary>
        public void ResetAllTrick() //Should be called whenever character is respawn
        {
            //Check whether we should do a flawless fling.
            //Flawless Fling: The character lands on the ground after a single jump (With no interruptions)
            //Done through Reset()
            foreach (TricksTracker tricks in mTricksList)
            {
                tricks.Reset();
            }

            mActiveState = TrickTypes.NONE;

            if (mAnnouncerCue != 0)
            {
                //Stop any ongoing ones that are playing
                Sound.Instance.StopCue(mAnnouncerCue, Microsoft.Xna.Framework.Audio.AudioStopOptions.Immediate);

                //Set it to 0
                mAnnouncerCue = 0;
            }

            mLerpDuration = 0;
            mLerp = 0;
            mLerp2 = 0;
        }
    }

}
