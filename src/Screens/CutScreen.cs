/*
 * Plays a scrolling intro cutscene. Narration times and lines are read from XML when the screen is
 * constructed, and a voice cue starts on the first update. The four background panels then scroll
 * left by half a unit per update, and each caption fades out and the next fades in once elapsed
 * time passes its line's time. When the panorama has scrolled far enough, or Start is pressed, the
 * voice stops and the screen exits. Near the end of the exit transition, it hands over to a
 * loading screen that stops all sound and opens WarningScreen.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FarseerGames.FarseerPhysics.DrawingSystem;
using System.Xml;
using Microsoft.Xna.Framework.Content;
using BRABEDOR.Framework;

namespace BRABEDOR.Screens
{
    class CutScreen : GameScreen
    {
        /// <summary>
        /// State is static and shared by every instance; the constructor resets it, so each showing
        /// starts from the beginning.
        /// </summary>
        static Vector2 backgroundPos = new Vector2(0.0f, 73.0f);
        static float mScrollSpeed = -0.5f;
        static int mNarrationCounter = 0;
        static float mTimeDelay = 0;
        static SpriteFont t_spriteFont = null;

        static Texture2D background1;
        static Texture2D background2;
        static Texture2D background3;
        static Texture2D background4;
        static Texture2D backgroundEnd;

        private static ContentManager mContentManager;

        /// <summary>
        /// Paired by index: each Lines element adds one time, in milliseconds of elapsed screen
        /// time, and one narration string.
        /// </summary>
        static List<float> mTimeList = new List<float>();
        static List<string> mNarrationList = new List<string>();
        /// <summary>
        /// Set once the loading screen has been requested, which stops both the scroll-end exit and
        /// the hand-over from running again.
        /// </summary>
        bool mLoad;
        static int mFadeAlpha = 255;
        static int mFadeSpeed = 5;
        static bool mFadeIn =false;
        static bool mFadeTrigger = false;
        /// <summary>
        /// Handle of the narration voice cue; 0 means no cue is held.
        /// </summary>
        uint mSpeachID;
        /// <summary>
        /// Makes the voice cue start on the first Update rather than at construction.
        /// </summary>
        bool firstLoad = true;
        

        /// <summary>
        /// Constructor.
        /// </summary>
        public CutScreen()
        {
            this.TransitionOnTime = TimeSpan.FromSeconds(0.5);
            this.TransitionOffTime = TimeSpan.FromSeconds(0.5);
            this.IsPopup = false;
            backgroundPos = new Vector2(0.0f, 73.0f);
            mNarrationCounter = 0;
            mTimeDelay = 0;
            mFadeAlpha = 255;
            mFadeIn = false;
            mFadeTrigger = false;
            XMLopen("./Content/xml/cutSceenNarration.xml");
            mSpeachID = 0;
        }

        public override void LoadGraphicsContent()
        {
            mContentManager = new ContentManager(ScreenManager.Game.Services, "Content");
            background1 = mContentManager.Load<Texture2D>("./texture/menu2/openingcutscene/opening_cutscene1");
            background2 = mContentManager.Load<Texture2D>("./texture/menu2/openingcutscene/opening_cutscene2");
            background3 = mContentManager.Load<Texture2D>("./texture/menu2/openingcutscene/opening_cutscene3");
            background4 = mContentManager.Load<Texture2D>("./texture/menu2/openingcutscene/opening_cutscene4");
            // A solid 1280x578 rectangle placed after the last panel.
            backgroundEnd = DrawingHelper.CreateRectangleTexture(ScreenManager.GraphicsDevice, 1280, 578, new Color(56, 0, 85), new Color(56, 0, 85));
            
            t_spriteFont = mContentManager.Load<SpriteFont>("./font/bell");
            base.LoadGraphicsContent();

        }

        public override void UnloadGraphicsContent()
        {
            // Clearing the static lists stops the next constructor's XML read from appending to
            // old lines.
            mTimeList.Clear();
            mNarrationList.Clear();
            background1.Dispose();
            background2.Dispose();
            background3.Dispose();
            background4.Dispose();
            backgroundEnd.Dispose();

            // Unloading the private ContentManager also releases the font loaded through it.
            mContentManager.Unload();
            mContentManager.Dispose();
            base.UnloadGraphicsContent();
        }


        public override void HandleInput(InputState input)
        {
            if (input.MenuStart == true)
            {
                // Stops the voice immediately so it does not keep playing through the exit
                // transition.
                if (mSpeachID != 0)
                {
                    Sound.Instance.StopCue(mSpeachID, Microsoft.Xna.Framework.Audio.AudioStopOptions.Immediate);
                    mSpeachID = 0;
                }
                ExitScreen();
            }
        }

        /// <summary>
        /// Runs one caption fade step per update. Fading out from 255 by 5 per call reaches 5 after
        /// 50 calls, which advances to the next line and starts the fade-in. The fade-in climbs
        /// back to 255 after another 50 calls and clears the trigger.
        /// </summary>
        static void FadeFunction()
        {
            if (mFadeTrigger)
            {
                if (mFadeIn)
                {
                    mFadeAlpha += mFadeSpeed;
                    if (mFadeAlpha > 255 - mFadeSpeed)
                    {
                        mFadeIn = false;
                        mFadeTrigger = false;
                    }
                }
                else
                {
                    mFadeAlpha -= mFadeSpeed;
                    if (mFadeAlpha < 1 + mFadeSpeed)
                    {
                        mFadeIn = true;
                        mNarrationCounter++;
                    }
                }   
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, 
                                                       bool coveredByOtherScreen)
        {
            if (firstLoad)
            {
                mSpeachID = Sound.Instance.PlayCue("cutscene", "opening_cutscene2");
                firstLoad = false;
            }
            FadeFunction();
            // Accumulates elapsed milliseconds and is never reset here, so each line's Time counts
            // from the start of the screen.
            mTimeDelay+= gameTime.ElapsedGameTime.Milliseconds;
            // At -0.5 per update, X falls below -3103 after 6207 updates.
            backgroundPos.X += mScrollSpeed;

            if (backgroundPos.X < -3103.0f && !mLoad)
            {
                if (mSpeachID != 0)
                {
                    Sound.Instance.StopCue(mSpeachID, Microsoft.Xna.Framework.Audio.AudioStopOptions.Immediate);
                    mSpeachID = 0;
                }
                ExitScreen();
            }

            // Once the current line's time has passed, a fade starts unless it is the last line,
            // which stays on screen.
            if (mTimeList[mNarrationCounter] < mTimeDelay)
            {
                if(mNarrationCounter < mTimeList.Count - 1)
                    mFadeTrigger = true;
            }

            // Waits until the exit transition is at least 90% through before requesting the
            // loading screen.
            if (IsExiting && TransitionPosition >= 0.9 && !mLoad)
            {
                LoadingScreen.Load(new LoadScreen(LoadWarningScreen),
                                false, false, false, "");
                mLoad = true;                
            }

            

            // Passes false for coveredByOtherScreen, so the base update never treats this screen
            // as covered.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        GameScreen LoadWarningScreen()
        {
            // Runs when the loading screen builds its next screen, stopping every sound with
            // AsAuthored options before WarningScreen is created.
            Sound.Instance.StopAll(Microsoft.Xna.Framework.Audio.AudioStopOptions.AsAuthored);
            return new WarningScreen();
        }

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            ScreenManager.SpriteBatch.Draw(background1, backgroundPos, Color.White);
            // The panels sit 1024 units apart, so the four pictures form one strip that moves with
            // backgroundPos.
            ScreenManager.SpriteBatch.Draw(background2, backgroundPos + new Vector2(1024.0f, 0.0f), Color.White);
            ScreenManager.SpriteBatch.Draw(background3, backgroundPos + new Vector2(2048.0f, 0.0f), Color.White);
            ScreenManager.SpriteBatch.Draw(background4, backgroundPos + new Vector2(3072.0f, 0.0f), Color.White);
            ScreenManager.SpriteBatch.Draw(backgroundEnd, new Vector2((backgroundPos.X + 3800.0f), 71.0f), Color.White);


            // Centres the caption, drawn at 0.8 scale, on a 1280-wide screen: a string 500 wide
            // scales to 400 and starts at X 440. Its alpha comes from the fade state.
            ScreenManager.SpriteBatch.DrawString(t_spriteFont, mNarrationList[mNarrationCounter],
                new Vector2((1280.0f - t_spriteFont.MeasureString(mNarrationList[mNarrationCounter]).X * 0.8f) / 2 , 655), 
                new Color(255, 255, 255, (int)((byte)mFadeAlpha)), 0.0f, Vector2.Zero, 0.8f, SpriteEffects.None, 0.0f); 
            
            ScreenManager.SpriteBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Reads only the Lines children of the CutScene element and appends their Time and
        /// Narration attributes to the static lists in document order. Other elements and
        /// attributes are ignored.
        /// </summary>
        private static void XMLopen(String _filename)
        {
            System.Xml.XmlDocument _xmlOpen = new XmlDocument();
            _xmlOpen.Load(_filename);
            foreach (XmlNode loc_node in _xmlOpen.ChildNodes)
            {
                if (loc_node.Name == "CutScene")
                {
                    foreach (XmlNode item in loc_node.ChildNodes)
                    {
                        switch (item.Name)
                        {
                            case "Lines":
                                foreach (XmlAttribute it in item.Attributes)
                                {
                                    switch (it.Name)
                                    {
                                        case "Time":
                                            mTimeList.Add(Utility.StringToFloat(it.Value));
                                            break;
                                        case "Narration":
                                            mNarrationList.Add(it.Value);
                                            break;
                                    }
                                }
                                break;
                        }
                    }
                }
            }
        }
        
    }
}
