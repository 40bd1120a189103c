/*
 * Popup where the player sets a name, height, width and theme for a new blank map and starts the
 * editor with them. A cursor moves over four rows; Select on the name opens the on-screen
 * keyboard, whose result Update takes and trims, and Select on the theme opens a list browsed with
 * up and down until Select commits or Cancel reverts. The thumbstick moves two sliders between 0
 * and 1, and Start scales them onto size limits and hands everything to MapEditorImport before the
 * owning menu's StartBlankMap. Update's frame time drives the input delay and slider speed.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;
using BRABEDOR.Framework;
using BRABEDOR.Mapeditor;
#endregion

namespace BRABEDOR.Screens
{
    /// <summary>
    /// LoadGraphicsContent resets the form, so each load starts on the name row with both sliders
    /// centred and the lowtown theme.
    /// </summary>
    public class MapCreationScreen : GameScreen
    {
        #region Fields


        /// <summary>
        /// Rows in cursor order; up and down step the integer value and wrap between NAME and
        /// THEME, so the cursor stays within the four entries of the selector arrays and never
        /// reaches NONE.
        /// </summary>
        enum Options
        {
            NAME,
            HEIGHT,
            WIDTH,
            THEME,
            NONE,
        }

        /// <summary>
        /// Values double as indexes into mPreview and as the browsed index mSelectedTheme; Draw
        /// prints the member names as the theme list.
        /// </summary>
        enum Theme
        {
            LOWTOWN = 0,
            CASINO = 1,
            RESTAURANT = 2,
        }

        /// <summary>
        /// Size limits that the sliders interpolate between when Start is pressed.
        /// </summary>
        private const float mMinWidth = 2000f;
        private const float mMaxWidth = 5000f;
        private const float mMinHeight = 2700f;
        private const float mMaxHeight = 20000f;

        SpriteFont mFont;

        Texture2D mBase;
        Vector2 mBasePosition;
        Vector2 mBaseOrigin;

        Texture2D mSelector;
        Vector2 mSelectorOrigin;
        Vector2[] mSelectorPosition;
        Vector2[] mSelectorScale;

        Texture2D mSlider;
        Vector2 mSliderPosition1;
        Vector2 mSliderPosition2;
        Vector2 mSliderOrigin;
        /// <summary>
        /// Pixel travel of a slider handle across the 0 to 1 range.
        /// </summary>
        float mSliderLength;
        /// <summary>
        /// Slider change per millisecond of frame time.
        /// </summary>
        float mSliderSpeed;

        Texture2D[] mPreview;
        Vector2 mPreviewPosition;
        Vector2 mPreviewOrigin;

        Vector2 mMapNamePosition;
        Vector2 mThemeNamePosition;
        Vector2 mThemeSelectorScale;
        Vector2 mThemeSelectorPosition;

        MainMenuScreen mMainMenu;
   
        /// <summary>
        /// Last frame's milliseconds, set in Update.
        /// </summary>
        float mDeltaTime = 0.0f;
        /// <summary>
        /// Milliseconds left before HandleInput reacts again.
        /// </summary>
        float mInputDelay = 0.0f;

        Options mSelectedOption = Options.NAME;
        /// <summary>
        /// Theme being browsed in the list; mTheme holds the committed one, and Cancel copies it
        /// back here.
        /// </summary>
        int mSelectedTheme = 0;
        /// <summary>
        /// True while a sub-edit is open, either the keyboard for the name or the theme list; it
        /// hides the row cursor in Draw.
        /// </summary>
        bool mSelected = false;

        string mMapName = null;
        /// <summary>
        /// Slider positions in 0 to 1 for height and width.
        /// </summary>
        float mSlider1Value = 0.5f;
        float mSlider2Value = 0.5f;
        MapCreationScreen.Theme mTheme = MapCreationScreen.Theme.LOWTOWN;
        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public MapCreationScreen(MainMenuScreen mainMenuScreen, string mapName)
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.0);
            TransitionOffTime = TimeSpan.FromSeconds(1.0);
            IsPopup = true;
            // Kept so Start can call StartBlankMap on the menu that opened this popup.
            mMainMenu = mainMenuScreen;
            // Shown in the form and offered as the keyboard's default text.
            mMapName = mapName;
        }

        /// <summary>
        /// Load graphics content for the screen.
        /// </summary>
        public override void LoadGraphicsContent() 
        {
            mFont = ScreenManager.Content.Load<SpriteFont>("./font/arial14");
            mBase = ScreenManager.Content.Load<Texture2D>("./texture/map_HUD/map_editor_popup");
            mSelector = ScreenManager.Content.Load<Texture2D>("./texture/map_HUD/map_editor_select");
            mSlider = ScreenManager.Content.Load<Texture2D>("./texture/map_HUD/map_editor_slider");

            mPreview = new Texture2D[3];
            mPreview[0] = ScreenManager.Content.Load<Texture2D>("./texture/map_HUD/map-editor_preview_lowtown");
            mPreview[1] = ScreenManager.Content.Load<Texture2D>("./texture/map_HUD/map-editor_preview_casino");
            mPreview[2] = ScreenManager.Content.Load<Texture2D>("./texture/map_HUD/map-editor_preview_restaurant");
            mPreviewPosition = new Vector2(648f,437f);
            mPreviewOrigin = new Vector2(mPreview[0].Width >> 1, mPreview[0].Height >> 1);

            mBasePosition = Framework.Camera.Instance.ViewportMidPoint;
            // Origins at half the texture size, halved as integers by >> 1, so the panel is
            // centred on the viewport midpoint.
            mBaseOrigin = new Vector2(mBase.Width >> 1, mBase.Height >> 1);

            mSelectorOrigin = new Vector2(mSelector.Width >> 1, mSelector.Height >> 1);
            mSelectorPosition = new Vector2[4];
            // One cursor position and stretch per row, indexed by the Options value.
            mSelectorPosition[0] = new Vector2(488f,228f);
            mSelectorPosition[1] = new Vector2(484f,304f);
            mSelectorPosition[2] = new Vector2(484f,364f);
            mSelectorPosition[3] = new Vector2(500f,430f);

            mSelectorScale = new Vector2[4];
            mSelectorScale[0] = new Vector2(1f);
            mSelectorScale[1] = new Vector2(1.2f, 1f);
            mSelectorScale[2] = new Vector2(1.2f, 1f);
            mSelectorScale[3] = new Vector2(1.3f, 1f);

            mSliderLength = 250f;
            mSliderPosition1 = new Vector2(560f, 302f);
            mSliderPosition2 = new Vector2(560f, 367f);
            mSliderOrigin = new Vector2(mSlider.Width >> 1, mSlider.Height >> 1);

            mThemeNamePosition = new Vector2(465f,480f);
            mThemeSelectorScale = new Vector2(1.8f, 0.6f);
            mThemeSelectorPosition = new Vector2(535f, 490f);
            // Resets the form each time content loads, overriding the field initialisers.
            mSelectedTheme = 0;

            mMapNamePosition = new Vector2(550f, 217f);
            mSliderSpeed = 0.001f;

            mSelectedOption = Options.NAME;
            mSlider1Value = 0.5f;
            mSlider2Value = 0.5f;
            mTheme = Theme.LOWTOWN;

            base.LoadGraphicsContent();
        }
       
        #endregion

        #region Handle Input
        public override void HandleInput(InputState input)
        {

            // Start confirms the popup: the theme, name and size are written to MapEditorImport
            // before StartBlankMap starts the loading thread that reads them.
            if(input.MenuStart)
            {
                // The popup is removed directly rather than through ExitScreen as Cancel does.
                ScreenManager.RemoveScreen(this);
                switch(mTheme)
                {
                    case(Theme.LOWTOWN):
                        MapEditorImport.MapTheme = "lowtown";
                    break;

                    case(Theme.CASINO):
                        MapEditorImport.MapTheme = "casino";
                    break;

                    case(Theme.RESTAURANT):
                        MapEditorImport.MapTheme = "restaurant";
                    break;

                }
                MapEditorImport.MapName = mMapName;
                // Sliders map linearly onto the limits; with both at 0.5 the map is 2700 + 17300 ×
                // 0.5 = 11350 high and 2000 + 3000 × 0.5 = 3500 wide, and Convert.ToInt32 rounds
                // to the nearest integer.
                MapEditorImport.MapHeight   = Convert.ToInt32(mMinHeight + (mMaxHeight - mMinHeight) * mSlider1Value);
                MapEditorImport.MapWidth    = Convert.ToInt32(mMinWidth + (mMaxWidth - mMinWidth) * mSlider2Value);
                mMainMenu.StartBlankMap();
            }

            // The delay counts down by the frame time; each action below sets it again and all but
            // Cancel return, so at most one action runs per pass and repeats are spaced by the set
            // delay.
            if(mInputDelay >= 0.0f)
                mInputDelay -= mDeltaTime;

            if (mInputDelay <= 0.0f)
            {
                if(input.MenuUp)
                {
                    if(!mSelected)
                    {
                        // Decrementing past NAME wraps to THEME.
                        mSelectedOption--;
                        if((int)mSelectedOption < (int)Options.NAME)
                            mSelectedOption = Options.THEME;
                    }
                    else if(mSelected)
                    {
                        if (mSelectedOption == Options.THEME)
                        {
                            // In the theme list the choice clamps at the first theme rather than
                            // wrapping.
                            mSelectedTheme--;
                            if (mSelectedTheme < 0)
                                mSelectedTheme = 0;
                        }
                    }

                    mInputDelay = 200f;
                    return;
                }
                if (input.MenuDown)
                {
                    if (!mSelected)
                    {
                        mSelectedOption++;
                        if ((int)mSelectedOption > (int)Options.THEME)
                            mSelectedOption = Options.NAME;
                    }
                    else if (mSelected)
                    {
                        if (mSelectedOption == Options.THEME)
                        {
                            mSelectedTheme++;
                            // Clamps at the last theme.
                            if (mSelectedTheme > (int)Theme.RESTAURANT)
                                mSelectedTheme = (int)Theme.RESTAURANT;
                        }
                    }

                    mInputDelay = 200f;
                    return;
                }
                // Any push of the stick counts; on rows without a slider it still sets the 100 ms
                // delay and ends the pass, so Select and Cancel are not reached while it is held.
                if (input.LeftThumbStick.X < 0.0f)
                {
                    switch(mSelectedOption)
                    {
                        case Options.HEIGHT:
                        // Each step is the frame time times 0.001; at about 16.7 ms per frame that
                        // is about 0.017, and with the 100 ms delay a step lands about every six
                        // frames, so crossing the full range takes roughly 60 steps or six
                        // seconds.
                        mSlider1Value -= mSliderSpeed * mDeltaTime;
                        mSlider1Value = Math.Max(mSlider1Value, 0f);
                        break;

                        case Options.WIDTH:
                        mSlider2Value -= mSliderSpeed * mDeltaTime;
                        mSlider2Value = Math.Max(mSlider2Value, 0f);
                        break;

                    }
                    mInputDelay = 100f;
                    return;
                }
                if (input.LeftThumbStick.X > 0.0f)
                {
                    switch (mSelectedOption)
                    {
                        case Options.HEIGHT:
                        mSlider1Value += mSliderSpeed * mDeltaTime;
                        mSlider1Value = Math.Min(mSlider1Value, 1f);
                        break;

                        case Options.WIDTH:
                        mSlider2Value += mSliderSpeed * mDeltaTime;
                        mSlider2Value = Math.Min(mSlider2Value, 1f);
                        break;

                    }
                    mInputDelay = 100f;
                    return;
                }
                if (input.MenuSelect)
                {
                    if(!mSelected)
                    {
                        // Opens the keyboard with the current name as default; mSelected stays set
                        // until Update sees the keyboard's result.
                        if(mSelectedOption == Options.NAME)
                        {
                            Framework.DashBoard.Instance.ShowKeyBoard("Map Editor", "Enter name for the map.", mMapName);
                            mSelected = true;
                        }
                        else if (mSelectedOption == Options.THEME)
                        {
                            mSelected = true;
                        }
                    }
                    else if (mSelected)
                    {
                        if (mSelectedOption == Options.THEME)
                        {
                            // Commits the browsed theme; its int value maps straight onto the
                            // enum.
                            mTheme = (Theme)mSelectedTheme;
                            mSelected = false;
                        }
                    }

                    mInputDelay = 200f;
                    return;
                } 
                if (input.MenuCancel)
                {
                    if (!mSelected)
                    {
                        // Cancel with no sub-edit open closes the popup with its transition.
                        ExitScreen();
                    }
                    else if (mSelected)
                    {
                        mSelected = false;
                        // Leaving the theme list discards the browsed choice.
                        mSelectedTheme = (int)mTheme;
                    }

                    mInputDelay = 200f;
                }
            }

        }
        #endregion

        #region Update and Draw
        /// <summary>
        /// Updates the state of the map creation screen.
        /// </summary>
        public override void Update(GameTime gameTime,bool otherScreenHasFocus,bool coveredByOtherScreen)
        {
            mDeltaTime = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // A finished keyboard entry replaces the name and closes the name sub-edit.
            if(Framework.DashBoard.Instance.NewInput)
            {
                mMapName = Framework.DashBoard.Instance.LastInput;
                // Names longer than 13 characters keep only the first 13, e.g. a 20-character name
                // loses its last 7.
                if(mMapName.Length > 13)
                    mMapName =  mMapName.Remove(13, mMapName.Length - 13);
                mSelected = false;
            }
            // Passes false for coveredByOtherScreen, so the base update never sees this popup as
            // covered.
            base.Update(gameTime, otherScreenHasFocus,false);
        }

        public override void Draw(GameTime gameTime)
        {
            // Darkens the screens behind to two fifths of the transition alpha, e.g. 102 at 255.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 5);

            Color cFadeWhite = Utility.WhiteAlpha(TransitionAlpha);

            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            ScreenManager.SpriteBatch.Draw(mBase, mBasePosition, null, cFadeWhite, 0f, mBaseOrigin, Vector2.One, SpriteEffects.None, 0f);
            // The row cursor is hidden while a sub-edit is open.
            if(!mSelected)
                ScreenManager.SpriteBatch.Draw(mSelector, mSelectorPosition[(int)mSelectedOption], null, cFadeWhite, 0f, mSelectorOrigin, mSelectorScale[(int)mSelectedOption], SpriteEffects.None, 0f);

            // The handle sits value × mSliderLength right of the track start, e.g. 560 + 0.5 × 250
            // = 685, and is brighter while its row is selected.
            if (mSelectedOption == Options.HEIGHT)
                ScreenManager.SpriteBatch.Draw(mSlider, mSliderPosition1 + Vector2.UnitX * mSlider1Value * mSliderLength, null, new Color(200,200,200, (int)(TransitionAlpha)), 0f, mSliderOrigin, Vector2.One, SpriteEffects.None, 0f);
            else
                ScreenManager.SpriteBatch.Draw(mSlider, mSliderPosition1 + Vector2.UnitX * mSlider1Value * mSliderLength, null, new Color(128, 128, 128, (int)(TransitionAlpha)), 0f, mSliderOrigin, Vector2.One, SpriteEffects.None, 0f);

            // Shows the slider as 1 to 100: (int)(0.5 × 99 + 1) = 50.
            int number = (int)(mSlider1Value * 99f + 1f);
            // The label origin is half the number's width and twice the height of a sample string,
            // so the text is centred over the handle and raised above it at 0.7 scale.
            ScreenManager.SpriteBatch.DrawString(mFont, number.ToString(), mSliderPosition1 + Vector2.UnitX * mSlider1Value * mSliderLength, cFadeWhite, 0f, new Vector2(mFont.MeasureString(Convert.ToString(number)).X * 0.5f, mFont.MeasureString(Convert.ToString("0.00")).Y * 2f), Vector2.One * 0.7f, SpriteEffects.None, 0f);

            if (mSelectedOption == Options.WIDTH)
                ScreenManager.SpriteBatch.Draw(mSlider, mSliderPosition2 + Vector2.UnitX * mSlider2Value * mSliderLength, null, new Color(200, 200, 200, (int)(TransitionAlpha)), 0f, mSliderOrigin, Vector2.One, SpriteEffects.None, 0f);
            else
                ScreenManager.SpriteBatch.Draw(mSlider, mSliderPosition2 + Vector2.UnitX * mSlider2Value * mSliderLength, null, new Color(128, 128, 128, (int)(TransitionAlpha)), 0f, mSliderOrigin, Vector2.One, SpriteEffects.None, 0f);

            number = (int)(mSlider2Value * 99f + 1f);
            ScreenManager.SpriteBatch.DrawString(mFont, number.ToString(), mSliderPosition2 + Vector2.UnitX * mSlider2Value * mSliderLength, cFadeWhite, 0f, new Vector2(mFont.MeasureString(Convert.ToString(number)).X * 0.5f, mFont.MeasureString(Convert.ToString("0.00")).Y * 2f), Vector2.One * 0.7f, SpriteEffects.None, 0f);
                      

            ScreenManager.SpriteBatch.DrawString(mFont, mMapName, mMapNamePosition, new Color(0, 0, 0, (int)(TransitionAlpha)));

            // The theme highlight moves down 29 pixels per browsed index and stays visible outside
            // the theme list too.
            ScreenManager.SpriteBatch.Draw(mSelector, mThemeSelectorPosition + mSelectedTheme * 29 * Vector2.UnitY, null, cFadeWhite, 0f, mSelectorOrigin, mThemeSelectorScale, SpriteEffects.None, 0f);
            // Lists every theme by its enum name, spaced by 1.2 times the text height.
            for(int i = 0; i <= (int)Theme.RESTAURANT; i++)
            {
                string text = Convert.ToString((Theme)i);
                ScreenManager.SpriteBatch.DrawString(mFont, text, mThemeNamePosition + mFont.MeasureString(text).Y * i * Vector2.UnitY * 1.2f, new Color(0, 0, 0, (int)(TransitionAlpha)));
            }

            // The preview follows the browsed theme and is brightened while the theme list is
            // open.
            if(mSelected && mSelectedOption == Options.THEME)
                ScreenManager.SpriteBatch.Draw(mPreview[mSelectedTheme], mPreviewPosition, null, new Color(200,200,200, (int)(TransitionAlpha)), 0f,mSliderOrigin, Vector2.One, SpriteEffects.None, 0f);
            else
                ScreenManager.SpriteBatch.Draw(mPreview[mSelectedTheme], mPreviewPosition, null, new Color(128,128,128, (int)(TransitionAlpha)), 0f,mSliderOrigin, Vector2.One, SpriteEffects.None, 0f);
        
            ScreenManager.SpriteBatch.End();
        }

        #endregion
    }
}
