/*
 * Runs the end-of-level results screen as a single shared instance. Init loads fonts, textures and
 * the quote XML once, and the caller fills in the level statistics through the properties. The
 * caller then calls BeginShowClearScreen, and calls Update, HandleInput and Render each frame
 * until IsDone turns true. Update steps a state machine: it fades a victory or lose sign in and
 * out, then either offers a retry box on failure or drops the stats panel in, stamps each earned
 * category, pops the awarded stars with sound cues and fades in a quote picked for the star count.
 * Render only reads the alphas, scales and offsets Update produces, so drawing never changes
 * timing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using BRABEDOR.Framework;
using BRABEDOR.Screens;
using Microsoft.Xna.Framework.Input;
using BRABEDOR.Gameplay;
using System.Collections.Generic;
using System.Xml;

namespace BRABEDOR.Interface
{
	/// <summary>
	/// The private constructor means callers reach the shared object only through Instance, which
	/// creates it on first use; its state carries over from one level end to the next.
	/// </summary>
	public class ClearScreen
	{
		#region Declarations
		/// <summary>
		/// Stages of the results sequence in the order Update moves through them. SIGN_FADE and
		/// SIGN_END show the sign. The WIN_ stages run only after a completed level. DONE is the
		/// only state in which HandleInput accepts the continue press.
		/// </summary>
		enum CLEARSCREEN_STATE
		{
			SIGN_FADE,
			SIGN_END,
			WIN_DROP_DOWN,
			WIN_FADE_IN_DELAY,
			WIN_FADE_IN_COMPLETED,
			WIN_FADE_IN_BALLOON,
			WIN_FADE_IN_TIME,
			WIN_FADE_IN_SECRET_STAR,
			WIN_FADE_IN_PERFECT_RUN,
			WIN_STAR_DELAY,
			WIN_FADE_IN_STARS,
			WIN_COMMENT_DELAY,
			WIN_FADE_IN_COMMENTS,
			DONE
		};
					
		/// <summary>
		/// One entry read from the quote XML. Fields stay empty strings when their element is
		/// absent.
		/// </summary>
		class Quote
		{
			public string CommentLine1 = "";
			public string CommentLine2 = "";
			public string mAuthor = "";
		};
				
		/// <summary>
		/// Backing field for Instance, created lazily and never cleared.
		/// </summary>
		static ClearScreen mInstance = null;
		/// <summary>
		/// Guards the one-time loading in Init, so later Init calls only run Reset.
		/// </summary>
		bool mInit;
		
		const string 	mContinueMsg = "Press     to continue.";
		/// <summary>
		/// Alpha gained per unit of dt by the continue message in the DONE state.
		/// </summary>
		static float		mContinueMsgSpeed = 0.4f;
		static Vector2	mContinueMsgPosition;
		static float 	mContinueMsgAlpha;
		
		/// <summary>
		/// Current stage. Reset does not touch it, so it is set to SIGN_FADE by
		/// BeginShowClearScreen.
		/// </summary>
		CLEARSCREEN_STATE			mState;
				
		SpriteFont					mFontComment;
		SpriteFont					mFontAuthor;
		SpriteFont					mSpriteFont;
		
		Texture2D					mVictoryScreen;
		Vector2						mVictoryOrigin;
		Vector2						mVictoryPosition;
		/// <summary>
		/// Vertical offset added to the panel and its stat text, produced by the drop-down tween
		/// from 0 toward 680.
		/// </summary>
		float						mInterp;
		/// <summary>
		/// Shared timer for the drop-down, fade-in delay, star delay and comment delay stages; each
		/// stage that uses it zeroes it on leaving, except the drop-down.
		/// </summary>
		float						mDuration;
		
		Texture2D					mAwesome;
		Vector2						mAwesomeOrigin;
		/// <summary>
		/// Five stamp slots whose x values line up with the five stat text columns in
		/// mVictoryStarTextPos.
		/// </summary>
		Vector2[]					mAwesomePosition;
		float[]						mAwesomeScale;
		float[]						mAwesomeAlpha;
		/// <summary>
		/// Shared timer for the current stamp in ShowAwesome and for the star pop in ShowStars;
		/// callers zero it after each finished stamp.
		/// </summary>
		float						mAwesomeDuration;
		
		Texture2D					mStar;
		Vector2						mStarOrigin;
		Vector2						mStarPosition;
		float[]						mStarScale;
		float[]						mStarAlpha;
		/// <summary>
		/// Elapsed time in the star stage, compared against the fixed cue times 0, 180, 360, 520
		/// and 680.
		/// </summary>
		float						mStarDuration;
		
		/// <summary>
		/// One flag per star cue, so each cue plays at most once per showing until Reset sets them
		/// back to true.
		/// </summary>
		bool[]						mStarAudio;
		
		Texture2D					mVictorySign;
		Vector2						mVictorySignOrigin;
		Texture2D					mLoseSign;
		Vector2						mLoseSignOrigin;
		Vector2						mSignPosition;
		float						mSignAlpha;
		
		/// <summary>
		/// Column captions under the panel. Index 0 is completion, 1 collectables, 2 time, 3 secret
		/// star and 4 clean finish, matching the ShowAwesome indices used by Update.
		/// </summary>
		string[]					mVictoryStarText;
		Vector2[]					mVictoryStarTextPos;
		float[]						mVictoryStarTextAlpha;
		
		/// <summary>
		/// Quote lists indexed by star count, 0 through 5, so StarsAwarded must stay in that range
		/// when BeginShowClearScreen reads from it.
		/// </summary>
		List<Quote>[]				mStarQuotes;
		
		string						mCommentLine1;
		string						mCommentLine2;
		string						mAuthor;
		float						mCommentAlpha;
		Vector2						mCommentPosition;
		Vector2						mCommentScale;
		Vector2						mAuthorPosition;
		Vector2						mAuthorScale;
		
		/// <summary>
		/// Darkening of the back buffer; it grows each update and is capped at 150, which keeps
		/// Convert.ToByte within range.
		/// </summary>
		float						mBackgroundAlpha;
		
		string						mScoreString;
		Vector2						mScorePosition;
		Vector2						mScoreScale;
		
		static Texture2D			mAButton;
		static Vector2				mAButtonPosition;
		static Vector2				mAButtonOrigin;
		static Vector2				mAButtonScale;
		/// <summary>
		/// Pulsing alpha of the A button, bounced between 100 and 255 by Update.
		/// </summary>
		static float				mAButtonFade;
		static float				mAButtonFadeSpeed;
		/// <summary>
		/// Direction of the A-button pulse: true while rising toward 255, false while falling
		/// toward 100.
		/// </summary>
		static bool					mFadingUp;
				
		/// <summary>
		/// Background fade rate, scaled by 255 in Update; with dt of 16 each update adds 255 ×
		/// 0.001 × 16 = 4.08, reaching the 150 cap after about 37 updates.
		/// </summary>
		float						mFadeSpeed = 0.001f;
		
		float						mSignFadeSpeed = 0.15f;
		float						mSignMoveSpeed = 0.15f;
		float						mCommentFadeSpeed = 0.8f;
		
		/// <summary>
		/// Set once the retry box has been added, which stops a second box on later updates while
		/// the state stays SIGN_END and also stops RenderBasic darkening the back buffer behind the
		/// box.
		/// </summary>
		bool						mHideBackground;
		
		bool						mCompleted;
		bool						mSpecialStar;
		bool						mCollectedAll;
		bool						mFinishOnTime;
		bool						mCleanFinish;
		
		float						mTimeElapsed;
		float						mTargetTime;
		uint						mCollected;
		uint						mCollectableCount;
		uint						mLivesLost;
		uint						mTotalPoints;
		/// <summary>
		/// Number of stars to draw and the quote list to pick from; the star arrays hold five
		/// entries, so values above 5 overrun them.
		/// </summary>
		int							mStars;
		
		/// <summary>
		/// Gate for Render and RenderBasic; set by BeginShowClearScreen and cleared by Reset and
		/// HandleInput.
		/// </summary>
		bool						mShowClearScreen;
		/// <summary>
		/// Polled by the owner through IsDone; true after the continue press in DONE or after the
		/// retry box is cancelled.
		/// </summary>
		bool						mIsDone;
        #endregion

        #region Constructor and Properties
        ClearScreen()
        {
            
        }

        public static ClearScreen Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new ClearScreen();
                }
                return mInstance;
            }
        }

        public bool IsDone
        {
            get { return mIsDone; }
        }

        /// <summary>
        /// Setting the score also rebuilds its display string through the HUD formatter.
        /// </summary>
        public uint Score
        {
            get
            {
                return mTotalPoints;
            }
            set
            {
                mTotalPoints = value;
                mScoreString = HUD.Instance.NiceNumber(mTotalPoints);
            }
        }

        public int StarsAwarded
        {
            get
            {
                return mStars;
            }
            set
            {
                mStars = value;
            }
        }

        /// <summary>
        /// Stores the result and writes the caption in column 0; mVictoryStarText is created in
        /// Init, so this and the other caption setters must run after Init.
        /// </summary>
        public bool Completed
        {
            get
            {
                return mCompleted;
            }
            set
            {
                mCompleted = value;
                if (value == true)
                {
                    mVictoryStarText[0] = "SUCCESS";
                }
                else
                {
                    mVictoryStarText[0] = "FAILED";
                }
            }
        }

        /// <summary>
        /// Column 3 shows whether the secret star was found.
        /// </summary>
        public bool SpecialStar
        {
            get
            {
                return mSpecialStar;
            }
            set
            {
                mSpecialStar = value;
                if (value == true)
                {
                    mVictoryStarText[3] = "Yes";
                }
                else
                {
                    mVictoryStarText[3] = "No";
                }
            }
        }

        public bool CollectedAll
        {
            get
            {
                return mCollectedAll;
            }
            set
            {
                mCollectedAll = value;
            }
        }

        /// <summary>
        /// Column 1 is rebuilt from both counts on each set, so setting Collected and
        /// CollectableCount in either order gives the same caption, e.g. 3 and 10 give "(3/10)".
        /// </summary>
        public uint Collected
        {
            get
            {
                return mCollected;
            }
            set
            {
                mCollected = value;
                mVictoryStarText[1] = "(" + mCollected + "/" + mCollectableCount + ")";
            }
        }

        public uint CollectableCount
        {
            get
            {
                return mCollectableCount;
            }
            set
            {
                mCollectableCount = value;
                mVictoryStarText[1] = "(" + mCollected + "/" + mCollectableCount + ")";
            }
        }

        /// <summary>
        /// Only gates the time stamp in Update; the column 2 caption comes from TimeElapsed and
        /// TargetTime.
        /// </summary>
        public bool FinishOnTime
        {
            get
            {
                return mFinishOnTime;
            }
            set
            {
                mFinishOnTime = value;
            }
        }

        /// <summary>
        /// The value is rounded to a whole number before it is stored, e.g. 83.6 becomes 84. The
        /// caption pairs the elapsed time with the target time truncated to int.
        /// </summary>
        public float TimeElapsed
        {
            get
            {
                return mTimeElapsed;
            }
            set
            {
                mTimeElapsed = (float)Math.Round(value);
                mVictoryStarText[2] = "(" + (HUD.Instance.NiceTimer(mTimeElapsed)) + "/" + (HUD.Instance.NiceTimer((int)mTargetTime)) + ")";
            }
        }

        /// <summary>
        /// Rebuilds the same column 2 caption as TimeElapsed, so the two may be set in either
        /// order.
        /// </summary>
        public float TargetTime
        {
            get
            {
                return mTargetTime;
            }
            set
            {
                mTargetTime = value;
                mVictoryStarText[2] = "(" + (HUD.Instance.NiceTimer(mTimeElapsed)) + "/" + (HUD.Instance.NiceTimer((int)mTargetTime)) + ")";
            }
        }

        /// <summary>
        /// Column 4 shows whether the run finished clean.
        /// </summary>
        public bool CleanFinish
        {
            get
            {
                return mCleanFinish;
            }
            set
            {
                mCleanFinish = value;
                if (mCleanFinish == true)
                {
                    mVictoryStarText[4] = "Yes";
                }
                else
                {
                    mVictoryStarText[4] = "No";
                }
            }
        }

        /// <summary>
        /// Stored only; nothing in this class reads it.
        /// </summary>
        public uint LivesLost
        {
            get
            {
                return mLivesLost;
            }
            set
            {
                mLivesLost = value;
            }
        }

        #endregion

        #region Load, Update and Render
        /// <summary>
        /// Loads content and builds the fixed layout once, then resets the per-level statistics on
        /// every call; the properties and BeginShowClearScreen depend on arrays created here.
        /// </summary>
        public void Init(ContentManager contentManager, GraphicsDevice graphicsDevice)
        {
            if (!mInit)
            {
                // Start of conditional initialization

                mState = CLEARSCREEN_STATE.WIN_DROP_DOWN;

                mFontComment = contentManager.Load<SpriteFont>("./font/bell");
                mFontAuthor = contentManager.Load<SpriteFont>("./font/biondi");
                mSpriteFont = contentManager.Load<SpriteFont>("./font/bell");


                mVictoryScreen = contentManager.Load<Texture2D>("./texture/clear_screen/level_end_stats");
                // Origins are the texture centre (width and height halved by the shift), so draws
                // are positioned by centre.
                mVictoryOrigin = new Vector2(mVictoryScreen.Width >> 1, mVictoryScreen.Height >> 1);
                // The panel starts 680 above the viewport centre; adding the drop-down offset
                // mInterp of up to 680 in RenderBasic brings it down to the centre.
                mVictoryPosition = Camera.Instance.ViewportMidPoint - Vector2.UnitY * 680.0f;

                mContinueMsgPosition = new Vector2(500.0f, 593.0f);

                mAButton = contentManager.Load<Texture2D>("./texture/buttons/A-button");
                mAButtonPosition = new Vector2(605.0f, 610.0f);
                mAButtonOrigin = new Vector2(mAButton.Width >> 1, mAButton.Height >> 1);
                mAButtonScale = new Vector2(0.4f);
                mAButtonFade = 0.0f;
                mAButtonFadeSpeed = 0.0008f;
                mFadingUp = false;

                mAwesome = contentManager.Load<Texture2D>("./texture/clear_screen/stat_complete");
                mAwesomeOrigin = new Vector2(mAwesome.Width >> 1, mAwesome.Height >> 1);

                // Stamp x positions match the stat text columns below so each stamp lands on its
                // column.
                mAwesomePosition = new Vector2[5];
                mAwesomePosition[0] = new Vector2(360, 360);
                mAwesomePosition[1] = new Vector2(505, 360);
                mAwesomePosition[2] = new Vector2(645, 360);
                mAwesomePosition[3] = new Vector2(787, 360);
                mAwesomePosition[4] = new Vector2(925, 360);

                // Starting scale of 3 is only the pre-animation value; ShowAwesome and ShowStars
                // overwrite it on their first call.
                mAwesomeScale = new float[5];
                mAwesomeScale[0] = 3.0f;
                mAwesomeScale[1] = 3.0f;
                mAwesomeScale[2] = 3.0f;
                mAwesomeScale[3] = 3.0f;
                mAwesomeScale[4] = 3.0f;

                mAwesomeAlpha = new float[5];
                mAwesomeAlpha[0] = 0.0f;
                mAwesomeAlpha[1] = 0.0f;
                mAwesomeAlpha[2] = 0.0f;
                mAwesomeAlpha[3] = 0.0f;
                mAwesomeAlpha[4] = 0.0f;

                mStarScale = new float[5];
                mStarScale[0] = 3.0f;
                mStarScale[1] = 3.0f;
                mStarScale[2] = 3.0f;
                mStarScale[3] = 3.0f;
                mStarScale[4] = 3.0f;

                mStarAlpha = new float[5];
                mStarAlpha[0] = 0.0f;
                mStarAlpha[1] = 0.0f;
                mStarAlpha[2] = 0.0f;
                mStarAlpha[3] = 0.0f;
                mStarAlpha[4] = 0.0f;

                // true means the cue for that star has not played yet.
                mStarAudio = new bool[5];
                mStarAudio[0] = true;
                mStarAudio[1] = true;
                mStarAudio[2] = true;
                mStarAudio[3] = true;
                mStarAudio[4] = true;

                // Placeholder captions that stay until the matching property setters run.
                mVictoryStarText = new string[5];
                mVictoryStarText[0] = "Error";
                mVictoryStarText[1] = "Error";
                mVictoryStarText[2] = "Error";
                mVictoryStarText[3] = "Error";
                mVictoryStarText[4] = "Error";

                mVictoryStarTextPos = new Vector2[5];
                mVictoryStarTextPos[0] = new Vector2(360, 286);
                mVictoryStarTextPos[1] = new Vector2(505, 286);
                mVictoryStarTextPos[2] = new Vector2(645, 286);
                mVictoryStarTextPos[3] = new Vector2(787, 286);
                mVictoryStarTextPos[4] = new Vector2(925, 286);

                mVictoryStarTextAlpha = new float[5];
                mVictoryStarTextAlpha[0] = 0.0f;
                mVictoryStarTextAlpha[1] = 0.0f;
                mVictoryStarTextAlpha[2] = 0.0f;
                mVictoryStarTextAlpha[3] = 0.0f;
                mVictoryStarTextAlpha[4] = 0.0f;

                // Both sign textures are loaded because RenderBasic chooses between them by
                // Completed on every draw.
                mLoseSign = contentManager.Load<Texture2D>("./texture/clear_screen/lose");
                mLoseSignOrigin = new Vector2(mLoseSign.Width >> 1, mLoseSign.Height >> 1);

                mVictorySign = contentManager.Load<Texture2D>("./texture/clear_screen/victory");
                mVictorySignOrigin = new Vector2(mVictorySign.Width >> 1, mVictorySign.Height >> 1);

                mSignPosition = Camera.Instance.ViewportMidPoint;

                mStar = contentManager.Load<Texture2D>("./texture/clear_screen/review_star");
                mStarOrigin = new Vector2(mStar.Width >> 1, mStar.Height >> 1);

                mStarPosition = new Vector2(640, 430);

                mScoreString = "";
                mScorePosition = new Vector2(320f, 191f);
                mScoreScale = new Vector2(1.0f);

                // Six lists, one per possible star count from 0 to 5, filled by ReadInComments
                // below.
                mStarQuotes = new List<Quote>[6];
                mStarQuotes[0] = new List<Quote>();
                mStarQuotes[1] = new List<Quote>();
                mStarQuotes[2] = new List<Quote>();
                mStarQuotes[3] = new List<Quote>();
                mStarQuotes[4] = new List<Quote>();
                mStarQuotes[5] = new List<Quote>();

                mCommentLine1 = "";
                mCommentLine2 = "";
                mAuthor = "";
                mCommentAlpha = 0.0f;
                mCommentPosition = new Vector2(275f, 490f);
                mCommentScale = new Vector2(1.1f);
                mAuthorPosition = new Vector2(900f, 550f);
                mAuthorScale = new Vector2(1.0f);

                mShowClearScreen = false;

                mIsDone = false;

                // Must follow the allocation of mStarQuotes above, since it adds to those lists.
                ReadInComments();

                mInit = true;
            }

            // Runs on every Init call, including after the first, to clear the previous level's
            // statistics and animation values.
            Reset();
        }

        /// <summary>
        /// Ignores the select press until the sequence reaches DONE, so the player cannot skip the
        /// animation; the press then hides the screen and raises IsDone.
        /// </summary>
        public void HandleInput(InputState input)
        {
            if (input.MenuSelect)
            {
                if (mState == CLEARSCREEN_STATE.DONE)
                {
                    mIsDone = true;
                    mShowClearScreen = false;
                }
            }
        }

        /// <summary>
        /// Advances the background fade, the current stage and the A-button pulse by dt. Stage
        /// thresholds such as 900, 2000 and 400 are in the same units as dt.
        /// </summary>
        public void Update(float dt)
        {
            mBackgroundAlpha += 255.0f * mFadeSpeed * dt;
            mBackgroundAlpha = Math.Min(150.0f, mBackgroundAlpha);

            switch (mState)
            {
                case CLEARSCREEN_STATE.SIGN_FADE:
                    {
                        // Sign fades in at 0.15 per unit of dt; with dt of 16 that is 2.4 per
                        // update, about 107 updates to reach 255.
                        mSignAlpha += mSignFadeSpeed * dt;
                        mSignAlpha = Math.Min(255.0f, mSignAlpha);

                        if (mSignAlpha >= 255.0f)
                        {
                            mState = CLEARSCREEN_STATE.SIGN_END;
                            mDuration = 0.0f;
                        }
                    }
                    break;
                case CLEARSCREEN_STATE.SIGN_END:
                    {
                        // The sign drifts upward while it fades out, and the clamp at 0 keeps the
                        // byte conversion in RenderBasic in range.
                        mSignPosition.Y -= mSignMoveSpeed * dt;
                        mSignAlpha -= mSignFadeSpeed * dt;
                        mSignAlpha = Math.Max(0.0f, mSignAlpha);

                        if (mSignAlpha <= 0.0f)
                        {
                            // A failed level never enters the WIN_ stages; it stays in SIGN_END
                            // and instead offers a retry box whose handlers decide what happens
                            // next.
                            if (mCompleted)
                            {
                                mState = CLEARSCREEN_STATE.WIN_DROP_DOWN;
                                mDuration = 0.0f;
                            }
                            else
                            {
                                if (!mHideBackground)
                                {
                                    mHideBackground = true;
                                    MessageBoxScreen messageBox = new MessageBoxScreen("Do you want to retry?");

                                    messageBox.Accepted += RetryMessageBoxAccepted;
                                    messageBox.Cancelled += RetryMessageBoxCancelled;

                                    ScreenManager.Instance.AddScreen(messageBox);
                                }
                            }
                        }
                    }
                    break;
                case CLEARSCREEN_STATE.WIN_DROP_DOWN:
                    {					
						// Clamping to 900 before the tween call means the final frame evaluates
						// the tween at exactly its full duration, so the panel settles at its end
						// offset.
						mDuration += dt;						
						if( mDuration >= 900.0f )
						{
							mDuration = 900.0f;
							mState = CLEARSCREEN_STATE.WIN_FADE_IN_DELAY;
						}
						
						// Arguments are elapsed time, start 0, change 680 and duration 900.
						mInterp = MotionTweener.EaseOutBack( mDuration,0.0f, 680.0f, 900.0f );
                    }
                    break;
                case CLEARSCREEN_STATE.WIN_FADE_IN_DELAY:
                    {
						// mDuration arrives here still at 900 from the drop-down, so the 2000
						// threshold is reached after 1100 more units, not 2000.
						mDuration += dt;
						if( mDuration >= 2000.0f )
						{
							mState = CLEARSCREEN_STATE.WIN_FADE_IN_COMPLETED;
							mDuration = 0.0f;
						}
					    
                    }
                    break;
                case CLEARSCREEN_STATE.WIN_FADE_IN_COMPLETED:
                    {
                        // The completion stamp plays unconditionally, since this stage is reached
                        // only when mCompleted was true in SIGN_END.
                        if (ShowAwesome(0, dt))
                        {
                            mState = CLEARSCREEN_STATE.WIN_FADE_IN_BALLOON;
                            mAwesomeDuration = 0.0f;
                        }
                    }
                    break;
                case CLEARSCREEN_STATE.WIN_FADE_IN_BALLOON:
                    {
                        // Each stamp stage skips straight on when its condition is false.
                        // mAwesomeDuration was already zeroed by the previous stamp, so the next
                        // stamp still starts from 0.
                        if (!mCollectedAll)
                        {
                            mState = CLEARSCREEN_STATE.WIN_FADE_IN_TIME;
                        }
                        else if (ShowAwesome(1, dt))
                        {
                            mState = CLEARSCREEN_STATE.WIN_FADE_IN_TIME;
                            mAwesomeDuration = 0.0f;
                        }
                    }
                    break;
                case CLEARSCREEN_STATE.WIN_FADE_IN_TIME:
                    {
                        if (!mFinishOnTime)
                        {
                            mState = CLEARSCREEN_STATE.WIN_FADE_IN_SECRET_STAR;
                        }
                        else if (ShowAwesome(2, dt))
                        {
                            mState = CLEARSCREEN_STATE.WIN_FADE_IN_SECRET_STAR;
                            mAwesomeDuration = 0.0f;
                        }
                    }
                    break;
                case CLEARSCREEN_STATE.WIN_FADE_IN_SECRET_STAR:
                    {
                        if (!mSpecialStar)
                        {
                            mState = CLEARSCREEN_STATE.WIN_FADE_IN_PERFECT_RUN;
                        }
                        else if (ShowAwesome(3, dt))
                        {
                            mState = CLEARSCREEN_STATE.WIN_FADE_IN_PERFECT_RUN;
                            mAwesomeDuration = 0.0f;
                        }
                    }
                    break;
                case CLEARSCREEN_STATE.WIN_FADE_IN_PERFECT_RUN:
                    {
                        if (!mCleanFinish)
                        {
                            mState = CLEARSCREEN_STATE.WIN_STAR_DELAY;
                        }
                        else if (ShowAwesome(4, dt))
                        {
                            mState = CLEARSCREEN_STATE.WIN_STAR_DELAY;
                            mAwesomeDuration = 0.0f;
                        }
                    }
                    break;
                case CLEARSCREEN_STATE.WIN_STAR_DELAY:
                    {
                        // mDuration was zeroed when the fade-in delay ended and is unused since,
                        // so this waits the full 1000.
                        mDuration += dt;
                        if (mDuration >= 1000.0f)
                        {
                            mState = CLEARSCREEN_STATE.WIN_FADE_IN_STARS;
                            mDuration = 0.0f;
                        }
                    }
                    break;
                case CLEARSCREEN_STATE.WIN_FADE_IN_STARS:
                    {
                        bool showcomment = false;

                        // The else-if chain plays at most one cue per update, in order, at star
                        // times 0, 180, 360, 520 and 680. The first three cues play whatever
                        // mStars is, while cues four and five play only when that many stars are
                        // awarded.
                        if ( mStarAudio[0] && mStarDuration >= 0.0f )
                        {
                            Sound.Instance.PlayCue("menu", "star_1");
                            mStarAudio[0] = false;
                        }
                        else if ( mStarAudio[1] && mStarDuration >= 180.0f )
                        {
                            Sound.Instance.PlayCue("menu", "star_2");
                            mStarAudio[1] = false;
                        }
                        else if ( mStarAudio[2] && mStarDuration >= 360.0f )
                        {
                            Sound.Instance.PlayCue("menu", "star_3");
                            mStarAudio[2] = false;
                            // With 0 to 3 stars the stage ends on the third cue; with 4 stars it
                            // ends on the fourth, and with 5 stars on the fifth.
                            if( mStars < 4 )
                                showcomment = true;
                        }
                        else if ( mStarAudio[3] && mStarDuration >= 520.0f )
                        {
                            Sound.Instance.PlayCue("menu", "star_4");
                            mStarAudio[3] = false;
                            if( mStars < 5 )
                                showcomment = true;
                        }
                        else if ( mStarAudio[4] && mStarDuration >= 680.0f )
                        {
                            Sound.Instance.PlayCue("menu", "star_5");
                            mStarAudio[4] = false;
                            showcomment = true;
                        }
                        else if ( mStars < 3 && mStarDuration > 350.0f )
                        {
                            showcomment = true;
                        }
						
						mStarDuration += dt;
                        // Every awarded star pops together, and each ShowStars call adds dt to the
                        // shared mAwesomeDuration, so with n stars that timer advances n × dt per
                        // update.
                        for (int i = 0; i < mStars; ++i)
                        {
                            ShowStars( i, dt );
                        }
						
                        if (showcomment)
                        {
                            mState = CLEARSCREEN_STATE.WIN_COMMENT_DELAY;
                            mAwesomeDuration = 0.0f;
                        }
                    }
                    break;
                case CLEARSCREEN_STATE.WIN_COMMENT_DELAY:
                    {
                        mDuration += dt;
                        // mDuration was zeroed when the star delay ended, so the quote appears 500
                        // after the last star cue.
                        if (mDuration >= 500.0f)
                        {
                            mState = CLEARSCREEN_STATE.WIN_FADE_IN_COMMENTS;
                            mDuration = 0.0f;
                        }
                    }
                    break;
                case CLEARSCREEN_STATE.WIN_FADE_IN_COMMENTS:
                    {
                        mCommentAlpha += mCommentFadeSpeed * dt;
                        mCommentAlpha = Math.Min(255.0f, mCommentAlpha);

                        // The exact comparison works because Math.Min above clamps the value to
                        // exactly 255.
                        if (mCommentAlpha == 255.0f)
                        {
                            mState = CLEARSCREEN_STATE.DONE;
                        }
                    }
                    break;
                case CLEARSCREEN_STATE.DONE:
                    {
                        mContinueMsgAlpha += mContinueMsgSpeed * dt;
                        mContinueMsgAlpha = Math.Min(255.0f, mContinueMsgAlpha);
                    }
                    break;
            }

            // The A button pulses between 100 and 255 in every state, but RenderBasic draws it at
            // the lower of this value and the continue message alpha, so it stays hidden until
            // DONE.
            if (mFadingUp)
            {
                mAButtonFade += 255.0f * mAButtonFadeSpeed * dt;

                if (mAButtonFade > 255)
                {
                    mAButtonFade = 255;
                    mFadingUp = false;
                }
            }
            else
            {
                mAButtonFade -= 255.0f * mAButtonFadeSpeed * dt;

                if (mAButtonFade < 100)
                {
                    mAButtonFade = 100;
                    mFadingUp = true;
                }
            }
        }

        /// <summary>
        /// Picks the quote for the current star count and starts the sequence at SIGN_FADE.
        /// StarsAwarded must therefore be set first, and the list for that count needs at least one
        /// quote because an element is read from it.
        /// </summary>
        public void BeginShowClearScreen()
        {
            int randomIndex = Utility.RandomInt(mStarQuotes[mStars].Count - 1);
            mCommentLine1 = mStarQuotes[mStars][randomIndex].CommentLine1;
            mCommentLine2 = mStarQuotes[mStars][randomIndex].CommentLine2;
            mAuthor = mStarQuotes[mStars][randomIndex].mAuthor;

            mState = CLEARSCREEN_STATE.SIGN_FADE;
            mShowClearScreen = true;

            // The continue message alpha is cleared here and not in Reset, so it restarts at 0 for
            // each showing.
            mContinueMsgAlpha = 0;
            mIsDone = false;

            mHideBackground = false;
        }

        /// <summary>
        /// Clears the backing fields directly and bypasses the setters, so mVictoryStarText keeps
        /// its last captions until the properties are set again. mState, mIsDone and the chosen
        /// quote are also left as they are.
        /// </summary>
        public void Reset()
        {
            mCompleted = false;
            mSpecialStar = false;
            mCollectedAll = false;
            mFinishOnTime = false;
            mCleanFinish = false;
            mTargetTime = 0;
            mTimeElapsed = 0;
            mCollected = 0;
            mCollectableCount = 0;
            mTotalPoints = 0;
            mStars = 0;
            mBackgroundAlpha = 0.0f;

            mAwesomeScale[0] = 3.0f;
            mAwesomeScale[1] = 3.0f;
            mAwesomeScale[2] = 3.0f;
            mAwesomeScale[3] = 3.0f;
            mAwesomeScale[4] = 3.0f;

            mAwesomeAlpha[0] = 0.0f;
            mAwesomeAlpha[1] = 0.0f;
            mAwesomeAlpha[2] = 0.0f;
            mAwesomeAlpha[3] = 0.0f;
            mAwesomeAlpha[4] = 0.0f;

            mStarScale[0] = 3.0f;
            mStarScale[1] = 3.0f;
            mStarScale[2] = 3.0f;
            mStarScale[3] = 3.0f;
            mStarScale[4] = 3.0f;

            mStarAlpha[0] = 0.0f;
            mStarAlpha[1] = 0.0f;
            mStarAlpha[2] = 0.0f;
            mStarAlpha[3] = 0.0f;
            mStarAlpha[4] = 0.0f;

            mStarAudio[0] = true;
            mStarAudio[1] = true;
            mStarAudio[2] = true;
            mStarAudio[3] = true;
            mStarAudio[4] = true;

            mCommentAlpha = 0.0f;
            mInterp = 0.0f;
            mDuration = 0.0f;
            mAwesomeDuration = 0.0f;
            mStarDuration = 0.0f;
            // The sign returns to the viewport centre because SIGN_END moved it upward.
            mSignPosition = Camera.Instance.ViewportMidPoint;
            mSignAlpha = 0.0f;
            mHideBackground = false;
            // Also hides the screen, so BeginShowClearScreen must follow before anything is drawn
            // again.
            mShowClearScreen = false;
        }

        // Opaque alphas are best rendered between SpriteBath.Begin() and End().
        public void Render(SpriteBatch spriteBatch)
        {
            if (!mShowClearScreen)
                return;

            // Wraps RenderBasic in its own alpha-blended batch for callers that are not already
            // inside one.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            RenderBasic(spriteBatch);
            spriteBatch.End();
        }

        /// <summary>
        /// Draws into an already begun batch. The A button and continue message go through
        /// ScreenManager's SpriteBatch rather than the parameter, so that batch must also be begun.
        /// </summary>
        public void RenderBasic(SpriteBatch spriteBatch)
        {
            if (!mShowClearScreen)
                return;

            // Skipped once the retry box is up or after cancel, so the box is not drawn over a
            // darkened frame from this screen.
            if (!mHideBackground)
                ScreenManager.Instance.FadeBackBufferToBlackBasic(Convert.ToByte(mBackgroundAlpha));

            if (Completed)
            {
                spriteBatch.Draw(mVictorySign, mSignPosition, null, Utility.WhiteAlpha(Convert.ToByte(mSignAlpha)), 0, mVictorySignOrigin, 1.0f, SpriteEffects.None, 0);
            }
            else
            {
                spriteBatch.Draw(mLoseSign, mSignPosition, null, Utility.WhiteAlpha(Convert.ToByte(mSignAlpha)), 0, mLoseSignOrigin, 1.0f, SpriteEffects.None, 0);
            }

            // The panel slides with mInterp, the offset the drop-down stage produces.
            spriteBatch.Draw(mVictoryScreen, mVictoryPosition + mInterp * Vector2.UnitY, null, Utility.WhiteAlpha(Convert.ToByte(255)), 0, mVictoryOrigin, 1.0f, SpriteEffects.None, 0);

            for (int i = 0; i < 5; i++)
            {
                // Each caption is centred on its column. Half the measured width is scaled by the
                // 0.75 draw scale, and the (mInterp − 619) term makes the text ride down with the
                // panel, landing 61 below its base position when mInterp reaches 680.
                spriteBatch.DrawString(mFontComment, mVictoryStarText[i], mVictoryStarTextPos[i] - Vector2.UnitX * mFontComment.MeasureString(mVictoryStarText[i]).X * 0.5f * 0.75f + (mInterp - 619.0f) * Vector2.UnitY, Color.Black, 0, new Vector2(), 0.75f, SpriteEffects.None, 0);
            }

            for (int i = 0; i < 5; i++)
            {
                // All five stamps are drawn every frame, but they stay invisible at alpha 0 until
                // ShowAwesome sets their alpha to 255.
                spriteBatch.Draw(mAwesome, mAwesomePosition[i], null, Utility.WhiteAlpha(Convert.ToByte(mAwesomeAlpha[i])), 0, mAwesomeOrigin, mAwesomeScale[i], SpriteEffects.None, 0);
            }

            // Centres the row of stars on mStarPosition. For example, with 3 stars and a 64-wide
            // texture the shift is 64 × 2 / 2 = 64, giving x of 576, 640 and 704.
            Vector2 starpadjustment = Vector2.UnitX * mStar.Width * (mStars - 1);
            starpadjustment.X = starpadjustment.X * 0.5f;

            for (int i = 0; i < mStars; ++i)
            {
                spriteBatch.Draw(mStar, mStarPosition - starpadjustment + Vector2.UnitX * mStar.Width * i, null, Utility.WhiteAlpha(Convert.ToByte(mStarAlpha[i])), 0, mStarOrigin, mStarScale[i], SpriteEffects.None, 0);
            }

            // Both quote lines and the author share mCommentAlpha, so they fade in together during
            // WIN_FADE_IN_COMMENTS.
            spriteBatch.DrawString(mFontComment, mCommentLine1, mCommentPosition, new Color(0, 0, 0, (int)(Convert.ToByte(mCommentAlpha))), 0, Vector2.Zero, mCommentScale, SpriteEffects.None, 0);
            spriteBatch.DrawString(mFontComment, mCommentLine2, mCommentPosition + Vector2.UnitY * 30.0f, new Color(0, 0, 0, (int)(Convert.ToByte(mCommentAlpha))), 0, Vector2.Zero, mCommentScale, SpriteEffects.None, 0);
            // The author is right-aligned so its text ends at x 900, by subtracting its measured
            // width times the author scale.
            spriteBatch.DrawString(mFontAuthor, mAuthor, mAuthorPosition - Vector2.UnitX * mFontAuthor.MeasureString(mAuthor).X * mAuthorScale.X, new Color(0, 0, 0, (int)(Convert.ToByte(mCommentAlpha))), 0, Vector2.Zero, mAuthorScale, SpriteEffects.None, 0);

            // Taking the minimum keeps the button no brighter than the continue message, which is
            // 0 until DONE.
            ScreenManager.Instance.SpriteBatch.Draw(mAButton, mAButtonPosition, null, Utility.WhiteAlpha(Convert.ToByte(Math.Min(mAButtonFade, mContinueMsgAlpha))), 0, mAButtonOrigin, mAButtonScale, SpriteEffects.None, 0);
            ScreenManager.Instance.SpriteBatch.DrawString(mSpriteFont, mContinueMsg, mContinueMsgPosition, new Color(0, 0, 0, (int)(Convert.ToByte(mContinueMsgAlpha))), 0, Vector2.Zero, 0.9f, SpriteEffects.None, 0);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Fills mStarQuotes from the quote XML. Sections zeroStar to fiveStar map to indices 0 to
        /// 5, only quote children are read, and any other section or child name is ignored.
        /// </summary>
        void ReadInComments()
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, Load does not fetch external resources such as DTDs referenced by
            // the file.
            doc.XmlResolver = null;
            // A relative path, resolved against the process working directory rather than through
            // the content manager.
            doc.Load("./Content/xml/clearScreenQuotes.xml");

            // Iterating the document visits its top-level nodes, so the clearScreenQuotes element
            // must be the root to be found.
            foreach (XmlNode parent in doc)
            {
                if (parent.Name == "clearScreenQuotes")
                {
                    foreach (XmlNode child in parent.ChildNodes)
                    {
                        switch (child.Name)
                        {
                            case "zeroStar":
                                {
                                    foreach (XmlNode element in child.ChildNodes)
                                    {
                                        if (element.Name == "quote")
                                        {
                                            mStarQuotes[0].Add(ReadInQuotes(element));
                                        }
                                    }
                                }
                                break;
                            case "oneStar":
                                {
                                    foreach (XmlNode element in child.ChildNodes)
                                    {
                                        if (element.Name == "quote")
                                        {
                                            mStarQuotes[1].Add(ReadInQuotes(element));
                                        }
                                    }
                                }
                                break;
                            case "twoStar":
                                {
                                    foreach (XmlNode element in child.ChildNodes)
                                    {
                                        if (element.Name == "quote")
                                        {
                                            mStarQuotes[2].Add(ReadInQuotes(element));
                                        }
                                    }
                                }
                                break;
                            case "threeStar":
                                {
                                    foreach (XmlNode element in child.ChildNodes)
                                    {
                                        if (element.Name == "quote")
                                        {
                                            mStarQuotes[3].Add(ReadInQuotes(element));
                                        }
                                    }
                                }
                                break;
                            case "fourStar":
                                {
                                    foreach (XmlNode element in child.ChildNodes)
                                    {
                                        if (element.Name == "quote")
                                        {
                                            mStarQuotes[4].Add(ReadInQuotes(element));
                                        }
                                    }
                                }
                                break;
                            case "fiveStar":
                                {
                                    foreach (XmlNode element in child.ChildNodes)
                                    {
                                        if (element.Name == "quote")
                                        {
                                            mStarQuotes[5].Add(ReadInQuotes(element));
                                        }
                                    }
                                }
                                break;

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a Quote from the text of its comment1, comment2 and author children; a repeated
        /// child overwrites the earlier one, and each read element needs a text child because
        /// FirstChild.Value is taken from it.
        /// </summary>
        Quote ReadInQuotes(XmlNode node)
        {
            Quote quote = new Quote();
            foreach (XmlNode element in node.ChildNodes)
            {
                switch (element.Name)
                {
                    case "comment1":
                        {
                            quote.CommentLine1 = element.FirstChild.Value;
                            break;
                        }
                    case "comment2":
                        {
                            quote.CommentLine2 = element.FirstChild.Value;
                            break;
                        }
                    case "author":
                        {
                            quote.mAuthor = element.FirstChild.Value;
                            break;
                        }
                }
            }
            return quote;
        }

        /// <summary>
        /// Stamps one stat column, returning true once the 400-long animation ends so the caller
        /// can move on and zero mAwesomeDuration.
        /// </summary>
        bool ShowAwesome(int index, float dt)
        {
            // Plays the stamp sound on the first call of a stamp, while the shared timer is still
            // near 0.
            if (mAwesomeDuration <= 1.0f)
            {
                Sound.Instance.PlayCue("menu", "stamp_awesome");
            }
            mAwesomeAlpha[index] = 255.0f;
            mAwesomeDuration += dt;
            if (mAwesomeDuration >= 400.0f)
            {
                mAwesomeScale[index] = 1.0f;
                return true;
            }

            // Scale goes from 2 toward 1 as the tween runs from 0 to 1, so the stamp shrinks onto
            // its slot.
            mAwesomeScale[index] = 2.0f - MotionTweener.EaseOutBack(mAwesomeDuration, 0.0f, 1.0f, 400.0f);
            return false;
        }

        /// <summary>
        /// Same shrink from 2 to 1 as ShowAwesome but over 350 and without sound; Update ignores
        /// the return value.
        /// </summary>
        bool ShowStars(int index, float dt)
        {
            mStarAlpha[index] = 255.0f;
            mAwesomeDuration += dt;
            if (mAwesomeDuration >= 350.0f)
            {
                mStarScale[index] = 1.0f;
                return true;
            }

            mStarScale[index] = 2.0f - MotionTweener.EaseOutBack(mAwesomeDuration, 0.0f, 1.0f, 350.0f);
            return false;
        }

        /// <summary>
        /// On accepting a retry, the game is reset through GamePlayManager and this screen is
        /// cleared and hidden; mIsDone stays false.
        /// </summary>
        void RetryMessageBoxAccepted(object sender, EventArgs e)
        {
            //send event to game play manager
            GamePlayManager.Instance.ResetGame();
            Reset();
        }

        void RetryMessageBoxCancelled(object sender, EventArgs e)
        {
            // Reset sets mHideBackground back to false, so it is set to true again after the call;
            // reversing that order would let RenderBasic darken the frame again.
            Reset();
            ((MessageBoxScreen)sender).ExitScreen();
            mHideBackground = true;
            // Signals the owner that the screen has finished even though the sequence never
            // reached DONE.
            mIsDone = true;
        }
        #endregion
    }
}
