/*
 * Presents a level's tutorial as a sideways carousel of image panels with a centred caption
 * beneath them. It runs as a popup. LoadGraphicsContent loads the panel textures and captions from
 * TutorialManager and fills a five-slot window centred on the selected panel. In HandleInput, Left
 * and Right change mSelectedEntry, and UpdatePanel then refills the window and caption at once.
 * Update then eases a horizontal offset back to zero over one second so the panels appear to
 * slide. The A prompt, and exiting with it, are enabled only once skipping is allowed: by the
 * caller, by there being a single panel, or by reaching the last panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Storage;

namespace BRABEDOR.Screens
{
    public class TutorialScreen : GameScreen
    {
        // tutorial entry
        int mSelectedEntry = 0;
        /// <summary>
        /// A countdown in milliseconds, decreased in HandleInput by the mDeltaTime that Update
        /// records. Nothing in this class raises it above its starting 0, so the input gate passes
        /// from the first frame.
        /// </summary>
        float mInputDelay = 0;
        float mDeltaTime;
        
        // gfx
        SpriteFont mFontType;
        
        //Description
        List<string> mDescription;

        /// <summary>
        /// mTextPlacement is the caption's centre point, and mTextPos is the top-left corner
        /// derived from it and the measured text.
        /// </summary>
        Vector2 mTextPlacement, mTextPos;

        //lowerBar
        Texture2D mLowerBar;
        Vector2 mLowerBarPos;

        // active panel[5] : offsets -2, -1, 0, 1, 2 from the selected entry
        Texture2D[] mActivePanel;

        // tutorial panel
        List<Texture2D> mTutorialPanel;

        // panel positions
        Vector2[] mPanelPosition;

        //arrows;
        Texture2D mArrow;
        /// <summary>
        /// Left and right arrow centres sit on the caption line at y 632. mArrowMid is the
        /// texture's centre, used as the draw origin.
        /// </summary>
        Vector2 mArrow1, mArrow2, mArrowMid;
        /// <summary>
        /// Both scales follow one pulsing value. mArrowScaleFactor is the per-Update step, and its
        /// sign gives the direction.
        /// </summary>
        float mArrowScale1, mArrowScale2, mArrowScaleFactor;

        //animation
        Vector2 mAnimation;
        /// <summary>
        /// mAnimating blocks further navigation until the slide finishes. mAnimateRight picks which
        /// side the slide starts from. mAnimateTime counts elapsed milliseconds.
        /// </summary>
        bool mAnimating;
        bool mAnimateRight;
        float mAnimateTime;

        //press A To Continue
        ScreenItemPressAtoContiune mAContiune;

        String mText;

        /// <summary>
        /// The key passed to TutorialManager to fetch this tutorial's captions and panel paths.
        /// </summary>
        int mLevel;

        /// <summary>
        /// Set by the caller, and also forced true once the last panel is shown (at once when there
        /// is only one).
        /// </summary>
        bool mAllowSkip ;

        /// <summary>
        /// Only stores its arguments. Content is loaded later in LoadGraphicsContent, once
        /// ScreenManager is available.
        /// </summary>
        public TutorialScreen(int level, bool allowSkip )
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.4);
            IsPopup = true;

            mLevel = level;

            mAllowSkip = allowSkip;
        }

        public override void LoadGraphicsContent()
        {
            mFontType = ScreenManager.Content.Load<SpriteFont>("./font/bell");

            // Captions are read by the same index as panels in UpdatePanel, so this list needs at
            // least as many entries as there are panel paths.
            mDescription = BRABEDOR.Framework.TutorialManager.Instance.GetTutorialDescription(mLevel);

            mTextPlacement = new Vector2(640f, 632f);
            // Centring subtracts half the measured size. For example, a caption measuring 400x30
            // gets its top-left at (440, 617).
            mText = mDescription[0];

            //center text
            mTextPos = mTextPlacement - (mFontType.MeasureString(mText) * 0.5f);

            //lower bar
            mLowerBar = ScreenManager.Content.Load<Texture2D>(
                    "./texture/caravan/unlockart/concept_text_box");
            mLowerBarPos = new Vector2(0f, 546f);

            // tutorial panel
            mTutorialPanel = new List<Texture2D>();
            List<string> panelPaths = BRABEDOR.Framework.TutorialManager.Instance.GetTutorialPanels(mLevel);
            // A null list means TutorialManager found no tutorial for mLevel, which is reported as
            // a failure here.
            if (panelPaths == null)
            {
                throw new Exception("Fail at retrieving tutorial from xml.");
            }
            foreach (string tex in panelPaths)
            {
                mTutorialPanel.Add(ScreenManager.Content.Load<Texture2D>(tex));
            }
            // With only one panel there is nothing to page through, so the continue prompt is
            // available immediately.
            if (mTutorialPanel.Count == 1)
            {
                mAllowSkip = true;
            }
            
            //active panel
            mActivePanel = new Texture2D[5];
            // Slots hold the panels at offsets -2 and -1 from the selection, and entry 0 has
            // nothing before it.
            mActivePanel[0] = null;
            mActivePanel[1] = null;
            //load first and second text;
            mActivePanel[2] = mTutorialPanel[0];
            // Slots 3 and 4 stay null when the tutorial has fewer panels than would reach them.
            if (mTutorialPanel.Count > 1)
            {
                mActivePanel[3] = mTutorialPanel[1];
            }
            else
            {
                mActivePanel[3] = null;
            }
            if (mTutorialPanel.Count > 2)
            {
                mActivePanel[4] = mTutorialPanel[2];
            }
            else
            {
                mActivePanel[4] = null;
            }
            
            //placement
            mPanelPosition = new Vector2[5];
            // Slots are 682 px apart, with slot 2 at x 320 as the visible centre. Slots 0 and 4
            // lie off screen so their panels can slide into view during the animation.
            mPanelPosition[0] = new Vector2(-1044f, 80f);
            mPanelPosition[1] = new Vector2(-362f, 80f);
            mPanelPosition[2] = new Vector2(320f, 80f);
            mPanelPosition[3] = new Vector2(1002f, 80f);
            mPanelPosition[4] = new Vector2(1684f, 80f);

            //arrow
            mArrow = ScreenManager.Content.Load<Texture2D>("./texture/caravan/unlockart/arrows");
            mArrow1 = new Vector2(200f, 632f);
            mArrow2 = new Vector2(1080f, 632f);
            mArrowScale1 = 1f;
            mArrowScale2 = 1f;
            // Each Update changes the scale by 0.01, which produces the pulse between about 1.0
            // and 1.3.
            mArrowScaleFactor = 0.01f;
            // Drawing around the texture centre makes the arrows grow and shrink in place instead
            // of from their corner.
            mArrowMid = new Vector2(mArrow.Width, mArrow.Height) * 0.5f;

            mAnimation = new Vector2(0f, 0f);
            mAnimateTime = 0f;

            mAContiune = new ScreenItemPressAtoContiune();
            mAContiune.Init(ScreenManager, new Vector2(640f,630f));


            // Called after this screen's own content has been loaded.
            base.LoadGraphicsContent();
        }

        public override void HandleInput(InputState input)
        {
            // Keeps counting down until just below -1, then stops, so the value stays small.
            if (mInputDelay >= - 1f)
            {
                mInputDelay -= mDeltaTime;
            }
            if (mInputDelay <= 1f)
            {
                // Navigation is ignored mid-slide, so each slide covers exactly one step.
                if (!mAnimating)
                {
                    // move left
                    if (input.MenuLeft && mSelectedEntry > 0)
                    {
                        mSelectedEntry -= 1;
                        mAnimating = true;
                        mAnimateRight = false;
                    }
                    // move right
                    if (input.MenuRight && mSelectedEntry < mTutorialPanel.Count - 1)
                    {
                        mSelectedEntry += 1;
                        mAnimating = true;
                        mAnimateRight = true;
                        // Once the last panel has been reached, skipping stays allowed even if the
                        // player pages back.
                        if (mSelectedEntry == mTutorialPanel.Count - 1)
                        {
                            mAllowSkip = true;
                        }
                    }
                    if (mAnimating == true)
                    {
                        // UpdatePanel moves the textures into their new slots right away.
                        // mAnimateTime is reset so that Update's offset starts from the displaced
                        // position.
                        UpdatePanel();
                        mAnimateTime = 0f;
                        BRABEDOR.Framework.Sound.Instance.PlayCue("menu", "PageFlip");
                    }
                }

                // if all panels have been viewed
                if (input.MenuSelect && mAllowSkip) 
                {
                    ExitScreen();
                    BRABEDOR.Framework.Sound.Instance.PlayCue("menu", "MenuReject");
                }
            }
        }

        /// <summary>
        /// Builds a new MainMenuScreen on each call.
        /// </summary>
        GameScreen LoadMainMenuScreen()
        {
            return new MainMenuScreen();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Frame time in milliseconds, used by both the slide timer and HandleInput's
            // countdown.
            mDeltaTime = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // The scale rises by 0.01 per Update until it passes 1.3, then falls until it drops
            // below 1.0. That is roughly 30 updates in each direction.
            mArrowScale1 += mArrowScaleFactor;
            if (mArrowScale1 > 1.3f)
            {
                mArrowScaleFactor = -mArrowScaleFactor;
            }
            else if (mArrowScale1 < 1.0f)
            {
                mArrowScaleFactor = -mArrowScaleFactor;
            }
            mArrowScale2 = mArrowScale1;

            // The prompt is animated only while it is shown, matching the check in Draw.
            if (mAllowSkip)
            {
                mAContiune.Update(mDeltaTime);
            }
            
            // animate
            if (mAnimating == true)
            {
                mAnimateTime += mDeltaTime;
                // 1 second
                if (mAnimateTime >= 1000f)
                {
                    mAnimating = false;
                    mAnimateTime = 0;
                    mAnimation.X = 0f;
                }
                else
                {
                    // The panels already hold their new slots, so the offset pushes them back one
                    // slot spacing, 682 px, toward where they came from. For a move right, the new
                    // centre panel starts at about the old slot 3 position and eases left to slot
                    // 2. The left move mirrors this with -682.
                    mAnimation.X = mAnimateRight ? 682f - BRABEDOR.Framework.MotionTweener.EaseInOutBack(mAnimateTime, 0, 682f, 1000f)
                                                : -682f - BRABEDOR.Framework.MotionTweener.EaseInOutBack(mAnimateTime, 0, -682f, 1000f);
                }
            }

            // Detect transition complete
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        public override void Draw(GameTime gameTime)
        {
            //Draw
            Color white = new Color(255, 255, 255, (int)(TransitionAlpha));
            //a little bit darker for the letters
            Color letterColor = new Color(200, 200, 200, (int)(TransitionAlpha));
            // Side panels are tinted mid-grey, so only the centre panel appears at full
            // brightness.
            Color normal = new Color(128, 128, 128, (int)(TransitionAlpha));

            // Dims the screens underneath to two thirds of the transition alpha before drawing the
            // popup over them.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);
            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            //the 5 panels
            for (int i = 0; i < 5; i++)
            {
                if (mActivePanel[i] != null)
                {
                    // Slot 2 always holds the selected panel and is drawn in white. The other
                    // slots use the grey tint.
                    if (i != 2)
                    {
                        ScreenManager.SpriteBatch.Draw(mActivePanel[i],
                            mPanelPosition[i] + mAnimation,
                            normal);
                    }
                    else
                    {
                        ScreenManager.SpriteBatch.Draw(mActivePanel[i],
                            mPanelPosition[i] + mAnimation,
                            white);
                    }
                }
            }

            //lower bar
            ScreenManager.SpriteBatch.Draw(mLowerBar,
                mLowerBarPos,
                white);

            //upper bar - flip mLowerBar
            ScreenManager.SpriteBatch.Draw(mLowerBar,
                mLowerBarPos + Vector2.UnitY * 55f,
                null,
                white,
                0f,
                Vector2.Zero,
                1.0f,
                SpriteEffects.FlipVertically,
                0f);

            //lower bar - text
            ScreenManager.SpriteBatch.DrawString(
                mFontType,
                mText,
                mTextPos,
                letterColor);

            //arrows
            if (mSelectedEntry > 0)
            {
                // The left arrow is the right-pointing texture flipped, shown only when there is
                // an earlier panel.
                ScreenManager.SpriteBatch.Draw(mArrow, mArrow1, null,
                    letterColor, 0f, mArrowMid, mArrowScale1,
                    SpriteEffects.FlipHorizontally, 0f);
            }
            // The right arrow is shown only while at least one panel lies beyond the current one.
            if (mSelectedEntry < mTutorialPanel.Count-1)
            {
                ScreenManager.SpriteBatch.Draw(mArrow, mArrow2, null,
                    letterColor, 0f, mArrowMid, mArrowScale2,
                    SpriteEffects.None, 0f);
            }

            // Press A to Continue
            if (mAllowSkip)
            {
                // The prompt takes its alpha on a 0 to 1 scale, so TransitionAlpha is divided by
                // 255.
                mAContiune.Draw(ScreenManager, TransitionAlpha / 255.0f);
            }

            ScreenManager.SpriteBatch.End();
        }

        /// <summary>
        /// Refills the window so that slot i holds the panel at mSelectedEntry + i - 2, or null
        /// when that index is outside the list. For example, with five panels and mSelectedEntry 3,
        /// the slots become panels 1, 2, 3, 4 and null.
        /// </summary>
        void UpdatePanel()
        {
            int index = mSelectedEntry - 2;
            if (index >= 0)
            {
                mActivePanel[0] = mTutorialPanel[index]; 
            }
            else
            {
                mActivePanel[0] = null;
            }

            index = mSelectedEntry - 1;
            if (index >= 0)
            {
                mActivePanel[1] = mTutorialPanel[index];
            }
            else
            {
                mActivePanel[1] = null;
            }

            mActivePanel[2] = mTutorialPanel[mSelectedEntry];
            // The caption follows the selection and is re-centred with the same half-size
            // subtraction used at load.
            mText = mDescription[mSelectedEntry];
            mTextPos = mTextPlacement - (mFontType.MeasureString(mText) * 0.5f);

            index = mSelectedEntry + 1;
            if (index <= mTutorialPanel.Count - 1)
            {
                mActivePanel[3] = mTutorialPanel[index];
            }
            else
            {
                mActivePanel[3] = null;
            }

            index = mSelectedEntry + 2;
            if (index <= mTutorialPanel.Count - 1)
            {
                mActivePanel[4] = mTutorialPanel[index];
            }
            else
            {
                mActivePanel[4] = null;
            }
        }
    }
}
