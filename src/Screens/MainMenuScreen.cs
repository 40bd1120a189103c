/*
 * Runs the game's front-end menus as one GameScreen driven by a MainMenuState machine: the logo,
 * the main menu, the story status view with the caravan, the story world map, custom level select
 * and map editor slot select. HandleInput turns presses into selections and raises isFadingOut.
 * Each frame Update advances that state's fade or slide; once a fade-out ends it switches
 * mCurrState, or starts a LoadingScreen through one of the Load callbacks. Draw paints the
 * scrolling background, then the layers of whichever state is in mCurrState or mPrevState. Most
 * fields are static, so positions, alphas and the current state outlive any one instance.
 * LoadGraphicsContent must run before the first Update or Draw, because both read texture sizes.
 */
#region Using Statements
using System;
using System.IO;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using BRABEDOR.Framework;
using BRABEDOR.Mapeditor;
#endregion

namespace BRABEDOR.Screens
{
    #region structs
    public class MainMenuScreen : GameScreen
    {
        /// <summary>
        /// Pixels per frame that the main menu buttons slide while flying in, before they start to
        /// bounce, and while sliding out.
        /// </summary>
        const int transitionSpeed = 28;
        /// <summary>
        /// Taken off a button's X velocity every frame once it has passed its final X. A velocity
        /// of 9 runs 8.2, 7.4 and so on, turns negative and pulls the button back.
        /// </summary>
        const float transitionAcceleration = 0.8f;
        /// <summary>
        /// Starting X velocity for the bounce. The fade-out branch restores every button to this
        /// value so the next fly-in starts the same way.
        /// </summary>
        const float initialVelocityX = 9f;
        const int xOffset = 500;
        /// <summary>
        /// Assigned to inputDelay after each move. HandleInput takes deltaTime milliseconds off it
        /// per call and accepts input again once it is at or below 1, which is about 149 ms later.
        /// </summary>
        const int inputDuration = 150;
        const float mSpeed = 0.5f;
        const float mDist1 = 1.08f;
        const float mDist2 = 1.05f;
        const float mDist3 = 1f;
        /// <summary>
        /// Horizontal scroll steps, in pixels per Update, for the star layer, the near building
        /// layer and the scaled flipped building layer.
        /// </summary>
        const float mBgSpeed = 0.42866936f;
        const float mBgSpeed2 = 0.45351478f;
        const float mBgSpeed3 = 0.5f;
        /// <summary>
        /// Draw scales the second building layer by this, so its wrap distance in Update and its
        /// start offset in LoadGraphicsContent are the texture width times 1.5.
        /// </summary>
        const float mBg2Scale = 1.5f;
        /// <summary>
        /// Step added to a_mBgAlpha each frame. From 0 it runs 0, 2, … 252, 254 and then stops,
        /// because the guard only adds while the value is below 253, so the byte never wraps.
        /// </summary>
        const byte a_mBgSpeed = 2;

        /// <summary>
        /// Textures are static and are loaded again on every LoadGraphicsContent call; every
        /// instance of this screen draws with the same set.
        /// </summary>
        static Texture2D t_backgroundStars = null;
        static Texture2D t_backgroundBuildings = null;
        static Texture2D t_controlPanel = null;
        static Texture2D t_controlA = null;
        static Texture2D t_controlB = null;
        static Texture2D t_controlX = null;
        static Texture2D t_foreground_darken = null;
        static Texture2D t_foreground_lighten = null;
        static Texture2D t_press_start = null;
        static Texture2D t_showtime_title = null;
        static Texture2D t_showtime_title2 = null;
        static Texture2D t_1MainMenu_off = null;
        static Texture2D t_1MainMenu_on = null;
        static Texture2D t_2MainMenu_off = null;
        static Texture2D t_2MainMenu_on = null;
        static Texture2D t_3MainMenu_off = null;
        static Texture2D t_3MainMenu_on = null;
        static Texture2D t_4MainMenu_off = null;
        static Texture2D t_4MainMenu_on = null;
        static Texture2D t_5MainMenu_off = null;
        static Texture2D t_5MainMenu_on = null;
        static Texture2D t_6MainMenu_off = null;
        static Texture2D t_6MainMenu_on = null;
        static Texture2D t_storyWorldMap = null;
        static Texture2D t_storyTopArenaLocked = null;
        static Texture2D t_storyTopArenaUnlocked = null;
        static Texture2D t_storyBottomArenaLocked = null;
        static Texture2D t_storyBottomArenaUnlocked = null;
        static Texture2D t_storyPointUnlocked = null;
        static Texture2D t_storyPointLocked = null;
        static Texture2D t_storySelector = null;
        static Texture2D t_storySelectorStar = null;
        static Texture2D t_storyBuildingBG = null;
        static Texture2D t_storyClouds = null;
        static Texture2D t_storyLvlTitle = null;
        static Texture2D t_storyBottomArenaGlowing = null;
        static Texture2D t_storySpotLight = null;
        static Texture2D t_storyAchieveComplete = null;
        static Texture2D t_storyAchieveSecert = null;
        static Texture2D t_storyAchieveBalloon = null;
        static Texture2D t_storyAchieveTime = null;
        static Texture2D t_storyAchieveLifes = null;
        static Texture2D t_backgroundCustomLevel = null;
        static Texture2D t_Fence = null;
        static Texture2D t_CasinoBuilding = null;
        static Texture2D t_LowTownBuilding = null;
        static Texture2D t_RestaurantBuilding = null;
        static Texture2D t_CursorLight = null;

        /// <summary>
        /// Fade rate in alpha units per millisecond for the custom, editor, story map and story
        /// status fades. At a 16.7 ms frame that is about 10.9 per frame, so 0 to 255 takes roughly
        /// 390 ms.
        /// </summary>
        private float mSpecialFadeSpeed = 0.65f;
        /// <summary>
        /// Story level indices as the world map uses them: the loops in Draw put 0 to 8 on the
        /// lower arena and 9 to 17 on the upper arena, and 18 and 19 are the two secret points. The
        /// lock state of index 10 controls the upper arena art and the spotlights.
        /// </summary>
        private const int mArena1End = 9;
        private const int mArena2Start = 10;
        private const int mArena2End = 17;
        private const int mSecretLevel1 = 18;
        private const int mSecretLevel2 = 19;
        private const int MAXLEVELS_PER_WORLD = 9;

        /// <summary>
        /// Each scrolling layer has two copies. LoadGraphicsContent moves the second copy one
        /// (scaled) texture width to the left, so the pair always covers the screen as both drift
        /// right.
        /// </summary>
        static Vector2 p_backgroundStars1 = Vector2.Zero;
        static Vector2 p_backgroundStars2 = Vector2.Zero;
        static Vector2 p_backgroundBuildings11 = new Vector2(0, 200);
        static Vector2 p_backgroundBuildings12 = p_backgroundBuildings11;
        static Vector2 p_backgroundBuildings21 = new Vector2(0, 250);
        static Vector2 p_backgroundBuildings22 = p_backgroundBuildings21;
        static Vector2 p_controlsFinalLong = new Vector2(420, 630);
        static Vector2 p_controlsFinalShort = new Vector2(640, 630);
        static Vector2 p_controlsA = new Vector2(800, 630);
        static Vector2 p_controlsATEXT = new Vector2(850, 625);
        static Vector2 p_controlsB = new Vector2(1010, 630);
        static Vector2 p_controlsBTEXT = new Vector2(1060, 625);
        static Vector2 p_controlsX = new Vector2(585, 630);
        static Vector2 p_controlsXTEXT = new Vector2(635, 625);
        static Vector2 p_press_start = new Vector2(870, 500);
        static Vector2 p_showtime_title = new Vector2(117, 66);
        /// <summary>
        /// Starting X positions for the main menu buttons. They are staggered further left from top
        /// to bottom so each button arrives after the one above; the buy button starts far off to
        /// the right.
        /// </summary>
        static Vector2 p_singleplayer = new Vector2(-435, -10);
        static Vector2 p_customplayer = new Vector2(-1010, 160);
        static Vector2 p_mapeditor = new Vector2(-1520, 270);
        static Vector2 p_credits = new Vector2(-2030, 390);
        static Vector2 p_quit = new Vector2(-2530, 505);
        static Vector2 p_buynow = new Vector2(4420, 300);
        /// <summary>
        /// Resting positions the fly-in bounce settles around; the buy button snaps to its final X
        /// when its bounce ends.
        /// </summary>
        static Vector2 p_singleplayerFinal = new Vector2(65, -10);
        static Vector2 p_customplayerFinal = new Vector2(-40, 160);
        static Vector2 p_mapeditorFinal = new Vector2(-20, 250);
        static Vector2 p_creditsFinal = new Vector2(30, 390);
        static Vector2 p_quitFinal = new Vector2(-30, 505);
        static Vector2 p_buynowFinal = new Vector2(920, 300);
        static Vector2 p_customFinal = new Vector2(300, 320);
        static Vector2 p_storyFinal = new Vector2(300, 40);
        static Vector2 p_storyWorldMap = new Vector2(0, 55);
        static Vector2 p_storyWorldMapTitle = new Vector2(77, 55);
        static Vector2 p_storyLevelStatus = new Vector2(2, 580);
        static Vector2 p_storyTopArena = new Vector2(124, 249);
        static Vector2 p_storyBottomArena = new Vector2(0, 385);
        /// <summary>
        /// Draw negates this and uses it as the selector's origin, which pins texture point (26,
        /// 215) on the level point; the pulsing Y scale stretches the sprite around that point.
        /// </summary>
        static Vector2 p_storySelector = new Vector2(-26, -215);
        /// <summary>
        /// Offsets added to a level point when drawing the completed star, the plain unlocked
        /// marker or the locked marker, so each sprite sits centred on the point.
        /// </summary>
        static Vector2 p_storySelectorCompletedOffset = new Vector2(-29, -25);
        static Vector2 p_storySelectorUnlocked = new Vector2(-29, -27);
        static Vector2 p_storySelectionPointOffset = new Vector2(-24, -24);
        /// <summary>
        /// Twenty map coordinates indexed by story level index. Indices 0 to 8 rise in X left to
        /// right along the lower row, while 9 to 17 fall in X, so the upper row runs right to left;
        /// HandleInput's left and right logic depends on this order.
        /// </summary>
        static Vector2[] p_storySelectionPoint = new Vector2[] { new Vector2(169, 567), new Vector2(251, 578), 
            new Vector2(332, 587), new Vector2(515, 598), new Vector2(609, 602), new Vector2(707, 606), 
            new Vector2(889, 603), new Vector2(984, 599), new Vector2(1076, 594), new Vector2(895, 373),
            new Vector2(839, 399), new Vector2(766, 416), new Vector2(690, 423), new Vector2(622, 424),
            new Vector2(551, 419), new Vector2(467, 398), new Vector2(409, 377), new Vector2(351, 348),
            new Vector2(570, 275), new Vector2(710, 275) };
        static Vector2 p_storyCloudScoller = new Vector2(9, 105);
        /// <summary>
        /// Cloud scroll offset. Update moves it 0.5 px per frame up to 1262 and then resets it to
        /// 0; Draw adds it to the two base offsets, which are 1260 apart, so one copy always fills
        /// the gap.
        /// </summary>
        static Vector2 p_storyCloudPos = p_storyCloudScoller;
        static Vector2[] p_storyCloudScroll = new Vector2[] { new Vector2(-1260, 0),
            new Vector2(0, 0)};
        /// <summary>
        /// Spotlight anchors. Draw puts entries 2 and 3 behind the upper arena and entries 0 and 1
        /// in front of it, and gives each pair opposite rotations so the beams sweep as mirror
        /// images.
        /// </summary>
        static Vector2[] p_storySpotlightPos = new Vector2[] { new Vector2( 256, 482 ),
            new Vector2( 1000, 467 ), new Vector2( 475, 400 ), new Vector2( 750, 400 ) };
        /// <summary>
        /// Rotation origin inside the spotlight texture, so the beam swings about its base rather
        /// than its top-left corner.
        /// </summary>
        static Vector2 p_storySpotlightOrgin = new Vector2(38, 246);
        static Vector2 p_story5StarPos = new Vector2(839, 70);
        static Vector2 p_story5StarOffset = new Vector2(43, 0);
        /// <summary>
        /// Achievement icon positions shared by the custom and story views; the clean-finish icon
        /// is drawn at p_storyAchieveScore.
        /// </summary>
        static Vector2 p_storyAchieveComplete = new Vector2(357, 84);
        static Vector2 p_storyAchieveSecert = new Vector2(747, 77);
        static Vector2 p_storyAchieveBalloon = new Vector2(511, 79);
        static Vector2 p_storyAchieveTime = new Vector2(633, 80);
        static Vector2 p_storyAchieveScore = new Vector2(855, 75);
        static Vector2 p_storyAchieveText1 = new Vector2(250, 657);
        static Vector2 p_storyAchieveText2 = new Vector2(457, 657);
        static Vector2 p_storyAchieveText3 = new Vector2(650, 657);
        static Vector2 p_storyAchieveText4 = new Vector2(838, 657);
        static Vector2 p_storyAchieveText5 = new Vector2(1040, 657);
        static Vector2 p_StorymapName = new Vector2(650, 170);
        static Vector2 p_StorymapNumber = new Vector2(374, 167);
        static Vector2 p_StorymapFan = new Vector2(952, 147);
        static Vector2 p_backgroundCustomLevel = new Vector2(  0, 100);
        static Vector2 p_custommapName = new Vector2(255, 600);
        static Vector2 p_custommapScore = new Vector2(665, 600);
        static Vector2 p_custommapTime = new Vector2(920, 600);

        /// <summary>
        /// Global fade for the background, menu buttons and control bar. ResetScreen does not clear
        /// it, so after the first fade-in later instances start fully visible.
        /// </summary>
        static byte a_mBgAlpha = 0;
        /// <summary>
        /// The logo title pulses between a_titleAlphaMin and a_titleAlphaMax, stepping
        /// a_titleAlphaSpeed per frame; the flag is true while rising. Fade-in and fade-out steps
        /// are multiplied by a_titleFadingMultiplier, giving 4 per frame.
        /// </summary>
        static byte a_titleAlpha = 0;
        static bool a_titleAlphaFlag = false;
        static byte a_titleAlphaSpeed = 2;
        static byte a_titleAlphaMin = 100;
        static byte a_titleAlphaMax = 255;
        static byte a_titleFadingMultiplier = 2;

        /// <summary>
        /// Same pulse scheme for the press-start prompt, with its own direction flag and limits.
        /// </summary>
        static byte a_startAlpha = 0;
        static bool a_startAlphaFlag = false;
        static byte a_startAlphaSpeed = 2;
        static byte a_startAlphaMin = 100;
        static byte a_startAlphaMax = 255;

        static byte a_foregroundAlpha = 0;
        static byte a_titleDarkAlpha = 0;

        /// <summary>
        /// Set once a button has passed its final X at constant speed; from then on it moves by its
        /// decaying velocity instead. All flags and velocities are reset when the menu slides out.
        /// </summary>
        static bool f_singleplayer = false;
        static bool f_customselect = false;
        static bool f_mapeditor = false;
        static bool f_credits = false;
        static bool f_quit = false;
        static bool f_buynow = false;
        static float p_singleplayerVelocityX = initialVelocityX;
        static float p_customplayerVelocityX = initialVelocityX;
        static float p_mapeditorVelocityX = initialVelocityX;
        static float p_creditsVelocityX = initialVelocityX;
        static float p_quitVelocityX = initialVelocityX;
        static float p_buynowVelocityX = initialVelocityX;

        /// <summary>
        /// Set when the player picks a level. The fade-out branches of the story and custom states
        /// then skip the alpha fade and start the LoadingScreen straight away; the Load callbacks
        /// clear it.
        /// </summary>
        bool mLoadLevel;
        /// <summary>
        /// Instance fields, so the one-time setup in LoadGraphicsContent and the menu music in
        /// Update happen once per new MainMenuScreen, not once per program.
        /// </summary>
        bool mInit;
        bool mFirstRun = true;
        /// <summary>
        /// Meaning depends on the state: 0 to 5 on the main menu, a story level index on the map, a
        /// slot 0 to 7 in custom or editor select. INDEX_BACK (-1) marks a back request, which
        /// Update turns into a state change when the fade-out ends.
        /// </summary>
        static int mSelectedEntry;
        /// <summary>
        /// The story level shown and highlighted on the map. It is static, so the map reopens on
        /// the same level; mSelectedEntry is copied from it every idle frame.
        /// </summary>
        static int mStoryMenuSelect = 0;
        /// <summary>
        /// Pending story selection applied after the star stamping ends; -1 means nothing is
        /// pending.
        /// </summary>
        static int mStoryMenuNextSelect = -1;
        /// <summary>
        /// Pulse for the lower arena glow overlay: it bounces between 0 and 255 in steps of 2, and
        /// the flag is true while rising.
        /// </summary>
        static byte b_buildingglow = 0;
        static bool b_buildingglowBounce = false;
        static byte b_buildglowspeed = 2;

        static StorySelectSpotlight mSpotlight1 = new StorySelectSpotlight();
        static StorySelectSpotlight mSpotlight2 = new StorySelectSpotlight();
        /// <summary>
        /// Handle of the world map ambience cue started on entering the map; cancelling out of the
        /// map stops it with it.
        /// </summary>
        static uint mNoiseCue;

        static int selectedMap = 0;

        const int MaxNumBuilding = 8;
        /// <summary>
        /// Horizontal spacing between custom map slots, equal to the fence width, with Y left at 0.
        /// </summary>
        static Vector2 fixedBuildingWidth;
        /// <summary>
        /// Bottom-left corners of the eight custom slots. Draw subtracts each sprite's height so
        /// every building stands on the same baseline.
        /// </summary>
        static List<Vector2> buildingPositions;

        string s_ControlA = "Select";
        string s_ControlB = "Back";
        string s_ControlX = "Delete";

        static SpriteFont t_storyMapFontBig = null;
        /// <summary>
        /// Bit i set means achievement star i is still being stamped in on the world map. Update
        /// animates the lowest set bit first and clears it after 400 ms; mStoryNewStars holds each
        /// star's current draw scale.
        /// </summary>
        static int mStoryNewFlags = 0;
        static float mStoryNewDuration = 0;
        static float[] mStoryNewStars = new float[5];

        /// <summary>
        /// Milliseconds in the last Update. HandleInput reads the same value to count down
        /// inputDelay.
        /// </summary>
        static float deltaTime;
        static float inputDelay;
        /// <summary>
        /// Internal fade flags, separate from the base screen transition. HandleInput ignores input
        /// while either is set, and each state's Update branch clears them when its animation ends.
        /// </summary>
        static bool isFadingOut;
        static bool isFadingIn;

        static MainMenuState mCurrState;
        /// <summary>
        /// A non-null value names a state whose fade-out has finished. Update skips that state's
        /// branch while it matches mCurrState, and Draw keeps drawing its layers. The parameterless
        /// constructor also uses it as the state to return to, for example custom select after a
        /// custom level has been played.
        /// </summary>
        static MainMenuState? mPrevState;

        /// <summary>
        /// Can go above 255: leaving the status view sets it to 765, so the caravan keeps animating
        /// at full opacity for about 785 ms before the visible fade; Draw clamps it to 0..255.
        /// </summary>
        float mStoryStatusAlpha;
        #endregion
#region StaticMethod
        /// <summary>
        /// Queues star starIndex (0 to 4) to be stamped in on the next world map visit by setting
        /// its bit in mStoryNewFlags. Any other index throws. Draw maps bits 0 to 4 to the
        /// complete, balloon, time, secret and clean-finish icons.
        /// </summary>
        public static void StoryNewStar( int starIndex )
        {
            if (starIndex < 0 || starIndex >= 5)
            {
                throw new Exception("star index out of range. use values 1 to 5");
            }
            mStoryNewFlags |= (1 << starIndex);
        }
        /// <summary>
        /// Queues the level after the current one, clamped to the last StoryInfo index: with 20
        /// entries, 8 gives 9 and 19 stays 19. Update applies it only after every queued star has
        /// finished.
        /// </summary>
        public static void StoryMenuNextSelect()
        {
            mStoryMenuNextSelect = mStoryMenuSelect + 1;

            if (mStoryMenuNextSelect >= ProgressTracker.Instance.StoryInfo.Count)
            {
                mStoryMenuNextSelect = ProgressTracker.Instance.StoryInfo.Count - 1;
            }
        }
        /// <summary>
        /// Queues an exact level index with no range check; it is applied the same way as
        /// StoryMenuNextSelect.
        /// </summary>
        public static void StoryMenuSetNextLevel(int level)
        {
            mStoryMenuNextSelect = level;
        }

        static int mCustomMenuSelect = 0;
        static float a_mBgCustomAlpha = 0;
        static float a_mBgStoryAlpha = 0;

        /// <summary>
        /// Cursor light scale and origin in custom and editor select; Update pulses the Y scale and
        /// LoadGraphicsContent sets the origin.
        /// </summary>
        static Vector2 mLightSelectorScaleFactor = Vector2.One;
        static Vector2 mLightSelectorOrigin = Vector2.Zero;

        Vector2 mStoryLightSelectorScaleFactor = Vector2.One;
        #endregion

        #region Initialization
        /// <summary>
        /// Returns to the state recorded in mPrevState if one was left, otherwise keeps the static
        /// mCurrState, so the menu reopens where the player left it.
        /// </summary>
        public MainMenuScreen()
        {
            if (mPrevState.HasValue)
            {
                mCurrState = mPrevState.Value;
                mPrevState = null;
            }
            ResetScreen();
        }
        /// <summary>
        /// Opens the menu at a given state and drops any recorded previous state.
        /// </summary>
        public MainMenuScreen( MainMenuState state )
        {
            mCurrState = state;
            mPrevState = null;

            ResetScreen();
        }
        /// <summary>
        /// Resets only the scrolling background, the logo placement, the input delay and the fade
        /// flags, and starts a fade-in. Button positions, a_mBgAlpha and mSelectedEntry keep their
        /// static values.
        /// </summary>
        void ResetScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            p_backgroundStars1 = Vector2.Zero;
            p_backgroundStars2 = Vector2.Zero;
            p_backgroundBuildings11 = new Vector2(0, 200);
            p_backgroundBuildings12 = p_backgroundBuildings11;
            p_backgroundBuildings21 = new Vector2(0, 250);
            p_backgroundBuildings22 = p_backgroundBuildings21;
            p_press_start = new Vector2(870, 500);
            p_showtime_title = new Vector2(117, 66);
            deltaTime = 0;
            inputDelay = 0;
            isFadingOut = false;
            isFadingIn = true;

            a_mBgCustomAlpha = 0;
            mStoryStatusAlpha = 0;

            // Puts the caravan and its background back to their start so the status view animates
            // afresh.
            Caravan.Instance.Reset();
            CaravanBackground.Instance.Reset();

            // Stops all audio at once so nothing from the previous screen carries over; Update
            // then starts the menu music on its first frame.
            Sound.Instance.StopAll(AudioStopOptions.Immediate);
        }
        public override void LoadGraphicsContent() 
        {
            // Singleton setup guarded by the instance flag mInit; the texture loads below run on
            // every call.
            if (!mInit)
            {
                ThemeManager.Instance.Init("./Content/xml/themes.xml", ScreenManager.Content);
                Camera.Instance.Init();
                NotificationSystem.Instance.Init();
                TutorialManager.Instance.Init();

                SpatialGrid.Instance.Init(this.ScreenManager.GraphicsDevice);
                mInit = true;
            }

            t_backgroundStars = ScreenManager.Content.Load<Texture2D>( "./texture/menu2/background_sky" );
            t_backgroundBuildings = ScreenManager.Content.Load<Texture2D>("./texture/menu2/background_buildings");
            t_controlPanel = ScreenManager.Content.Load<Texture2D>("./texture/menu2/control_panel");
            t_controlA = ScreenManager.Content.Load<Texture2D>("./texture/buttons/A-button");
            t_controlB = ScreenManager.Content.Load<Texture2D>("./texture/buttons/B-button");
            t_controlX = ScreenManager.Content.Load<Texture2D>("./texture/buttons/X_button");
            t_foreground_darken = ScreenManager.Content.Load<Texture2D>("./texture/menu2/foreground_darken");
            t_foreground_lighten = ScreenManager.Content.Load<Texture2D>("./texture/menu2/foreground_lighten");
            t_press_start = ScreenManager.Content.Load<Texture2D>("./texture/menu2/press_start");
            t_showtime_title = ScreenManager.Content.Load<Texture2D>("./texture/menu2/showtime_title");
            t_showtime_title2 = ScreenManager.Content.Load<Texture2D>("./texture/menu2/showtime_title_dark");
            t_1MainMenu_off = ScreenManager.Content.Load<Texture2D>("./texture/menu2/mainMenuButtons/singleplayer_off");
            t_1MainMenu_on = ScreenManager.Content.Load<Texture2D>("./texture/menu2/mainMenuButtons/singleplayer_on");
            t_2MainMenu_off = ScreenManager.Content.Load<Texture2D>("./texture/menu2/mainMenuButtons/custom_off");
            t_2MainMenu_on = ScreenManager.Content.Load<Texture2D>("./texture/menu2/mainMenuButtons/custom_on");
            t_3MainMenu_off = ScreenManager.Content.Load<Texture2D>("./texture/menu2/mainMenuButtons/mapeditor_off");
            t_3MainMenu_on = ScreenManager.Content.Load<Texture2D>("./texture/menu2/mainMenuButtons/mapeditor_on");
            t_4MainMenu_off = ScreenManager.Content.Load<Texture2D>("./texture/menu2/mainMenuButtons/credits_off");
            t_4MainMenu_on = ScreenManager.Content.Load<Texture2D>("./texture/menu2/mainMenuButtons/credits_on");
            t_5MainMenu_off = ScreenManager.Content.Load<Texture2D>("./texture/menu2/mainMenuButtons/quit_off");
            t_5MainMenu_on = ScreenManager.Content.Load<Texture2D>("./texture/menu2/mainMenuButtons/quit_on");
            t_6MainMenu_off = ScreenManager.Content.Load<Texture2D>("./texture/menu2/mainMenuButtons/buy_off");
            t_6MainMenu_on = ScreenManager.Content.Load<Texture2D>("./texture/menu2/mainMenuButtons/buy_on");
            t_storyWorldMap = ScreenManager.Content.Load<Texture2D>("./texture/worldmap/world_map_background");
            t_storyTopArenaLocked = ScreenManager.Content.Load<Texture2D>("./texture/worldmap/arena2_locked");
            t_storyTopArenaUnlocked = ScreenManager.Content.Load<Texture2D>("./texture/worldmap/arena2_unlocked");
            t_storyBottomArenaLocked = ScreenManager.Content.Load<Texture2D>("./texture/worldmap/arena1_locked");
            t_storyBottomArenaUnlocked = ScreenManager.Content.Load<Texture2D>("./texture/worldmap/arena1_hotel_unlocked");
            t_storyPointUnlocked = ScreenManager.Content.Load<Texture2D>("./texture/worldmap/level_point");
            t_storyPointLocked = ScreenManager.Content.Load<Texture2D>("./texture/worldmap/level_point_locked");
            t_storySelector = ScreenManager.Content.Load<Texture2D>("./texture/worldmap/selector_world_map");
            t_storySelectorStar = ScreenManager.Content.Load<Texture2D>("./texture/worldmap/star");
            t_storyBuildingBG = ScreenManager.Content.Load<Texture2D>("./texture/worldmap/world_map_background_buildings");
            t_storyClouds = ScreenManager.Content.Load<Texture2D>("./texture/worldmap/clouds");
            t_storyLvlTitle = ScreenManager.Content.Load<Texture2D>("./texture/worldmap/world_map_UI");
            t_storyBottomArenaGlowing = ScreenManager.Content.Load<Texture2D>("./texture/worldmap/arena1_unlocked_glow");
            t_storySpotLight = ScreenManager.Content.Load<Texture2D>("./texture/worldmap/spotlight");
            t_storyAchieveComplete = ScreenManager.Content.Load<Texture2D>("./texture/worldmap/ring_icon");
            t_storyAchieveSecert = ScreenManager.Content.Load<Texture2D>("./texture/worldmap/secret_star_icon");
            t_storyAchieveBalloon = ScreenManager.Content.Load<Texture2D>("./texture/worldmap/balloons_icon");
            t_storyAchieveTime = ScreenManager.Content.Load<Texture2D>("./texture/worldmap/timer_icon");
            t_storyAchieveLifes = ScreenManager.Content.Load<Texture2D>("./texture/worldmap/perfect_run");

            t_backgroundCustomLevel = ScreenManager.Instance.Content.Load<Texture2D>("./texture/menu2/customSelect/custom_level_select_bg");

            t_Fence             = ScreenManager.Instance.Content.Load<Texture2D>("./texture/menu2/customSelect/empty_fence");
            t_CasinoBuilding    = ScreenManager.Instance.Content.Load<Texture2D>("./texture/menu2/customSelect/casino_building");
            t_LowTownBuilding   = ScreenManager.Instance.Content.Load<Texture2D>("./texture/menu2/customSelect/lowtown_building");
            t_RestaurantBuilding= ScreenManager.Instance.Content.Load<Texture2D>("./texture/menu2/customSelect/restaurant_building");
            t_CursorLight       = ScreenManager.Instance.Content.Load<Texture2D>("./texture/menu2/customSelect/cursor_light");

            // Anchors the cursor light 10 px above its bottom edge, so when the Y scale pulses the
            // beam stretches up from the slot's baseline.
            mLightSelectorOrigin.Y = t_CursorLight.Height - 10;

            t_storyMapFontBig = ScreenManager.Instance.Content.Load<SpriteFont>("./font/BiondiWorldMapBig");
            // Rebuilt on each load so slot spacing follows the current fence texture width.
            fixedBuildingWidth = new Vector2(t_Fence.Width, 0);
            buildingPositions = new List<Vector2>();

            // Slot positions mark the bottom of each sprite. With a fence 100 px high the baseline
            // is Y 640, and the eight slots sit at X 160, 160+w, … 160+7w for fence width w.
            Vector2 pos = new Vector2( 160, 540 + t_Fence.Height );

            for (int i = 0; i < MaxNumBuilding; i++)
            {
                buildingPositions.Add(pos);
                pos += fixedBuildingWidth;
            }

            // Puts each second copy one texture width to the left of the first (1.5 widths for the
            // scaled layer) so the pair tiles seamlessly.
            p_backgroundStars2.X = -t_backgroundStars.Width;
            p_backgroundBuildings12.X = -t_backgroundBuildings.Width;
            p_backgroundBuildings22.X = -t_backgroundBuildings.Width * mBg2Scale;

            Caravan.Instance.LoadGraphicContent(ScreenManager.Instance);
            CaravanRoad.Instance.LoadGraphicContent(ScreenManager.Instance);
            CaravanBackground.Instance.LoadGraphicContent(ScreenManager.Instance);

            CustomMapforeground.Instance.LoadGraphicContent(ScreenManager.Instance);
            CustomMapBackgound.Instance.LoadGraphicContent(ScreenManager.Instance);
            base.LoadGraphicsContent();
        }
        public override void UnloadGraphicsContent() { base.UnloadGraphicsContent(); }
        #endregion
        #region Handle Input

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Counts down by the last frame's milliseconds but stops once below -1, so the delay
            // never runs far negative during idle time.
            if (inputDelay >= -1.0f)
            {
                inputDelay -= deltaTime;
            }

            // No menu input while the ScreenManager transition on or off is still running.
            if (!IsFinishedTransitioning)
            {
                return;
            }

            // Input is accepted only after the repeat delay has run out and no internal fade is in
            // progress.
            if (inputDelay <= 1 && !isFadingOut && !isFadingIn)
            {
                switch (mCurrState)
                {
                    // input handle for logo state
                    case MainMenuState.SHOWTIME_LOGO_STATE:
                        // Start or Select begins the logo fade-out; Update switches to MENU_STATE
                        // when it ends. Resetting the entry highlights the first button.
                        if (input.MenuStart || input.MenuSelect)
                        {
                            isFadingOut = true;
                            mSelectedEntry = 0;
                            Sound.Instance.PlayCue("menu", "MenuSelect");
                        }
                        break;
                    // input handle for main menu state
                    case MainMenuState.MENU_STATE:
                        // Main menu entries: 0 story, 1 custom levels, 2 map editor, 3 credits, 4
                        // quit, 5 buy, which is reachable only in the demo.
                        if (input.MenuSelect)
                        {
                            Sound.Instance.PlayCue("menu", "MenuSelect");
                            // Story, custom and editor only start a fade-out here; the switch in
                            // Update's fade-out branch reads mSelectedEntry and picks the next
                            // state.
                            if (mSelectedEntry == 0)
                            {
                                isFadingOut = true;
                            }
                            else if (mSelectedEntry == 1 || mSelectedEntry == 2)
                            {
                                // In the demo, custom maps and the editor offer the marketplace
                                // instead of opening.
                                if (ScreenManager.Instance.Demo)
                                {
                                    MessageBoxScreen messageBox = new MessageBoxScreen("Buy the game to use the map editor and play custom maps?");
                                    messageBox.Accepted += MapBuyBoxAccepted;
                                    ScreenManager.AddScreen(messageBox);
                                }
                                else
                                {
                                    // Storage must be selected and connected before the custom or
                                    // editor lists can load; otherwise a message is shown and the
                                    // menu stays put.
                                    if (DashBoard.Instance.CheckContainerInvalid)
                                    {
                                        MessageBoxScreen messageBox = new MessageBoxScreen("No storage device selected. Unable to load maps.",MessageBoxType.OK);
                                        ScreenManager.AddScreen( messageBox );
                                    }
                                    else if (DashBoard.Instance.CheckContainerDisconnected)
                                    {
                                        MessageBoxScreen messageBox = new MessageBoxScreen("Unable to load maps as Memory Unit was disconnected.", MessageBoxType.OK);
                                        ScreenManager.AddScreen(messageBox);
                                    }
                                    else
                                    {
                                        isFadingOut = true;
                                    }
                                }
                            }
                            else if (mSelectedEntry == 3)
                            {
                                // Credits open on top without leaving the menu state.
                                ScreenManager.AddScreen(new CreditsScreen());
                            }
                            else if (mSelectedEntry == 4)
                            {
                                // Input Handle: Back Key
                                OnCancel();
                            }
                            else if (mSelectedEntry == 5)
                            {
                                // Resets the highlight before the buy screen so the menu comes
                                // back on the first entry.
                                mSelectedEntry = 0;
                                ScreenManager.AddScreen(new BuyScreen());
                            }
                        }
                        else if (input.MenuUp && mSelectedEntry != 5)
                        {
                            mSelectedEntry -= 1;
                            inputDelay = inputDuration;

                            if (mSelectedEntry < 0)
                            {
                                mSelectedEntry = 4;
                            }
                            Sound.Instance.PlayCue("menu", "MenuMove");
                        }
                        else if (input.MenuDown && mSelectedEntry != 5)
                        {
                            mSelectedEntry += 1;
                            inputDelay = inputDuration;

                            if (mSelectedEntry > 4)
                            {
                                mSelectedEntry = 0;
                            }
                            Sound.Instance.PlayCue("menu", "MenuMove");
                        }
                        else if (input.MenuLeft && mSelectedEntry == 5 && ScreenManager.Instance.Demo)
                        {
                            mSelectedEntry = 0;
                            inputDelay = inputDuration;

                            Sound.Instance.PlayCue("menu", "MenuMove");
                        }
                        else if (input.MenuRight && ScreenManager.Instance.Demo)
                        {
                            mSelectedEntry = 5;
                            inputDelay = inputDuration;

                            Sound.Instance.PlayCue("menu", "MenuMove");
                        }
                        else if (input.MenuCancel)
                        {
                            // Input Handle: Back Key
                            Sound.Instance.PlayCue("menu", "MenuReject");
                            // Backing out of the main menu fades it out with INDEX_BACK, and
                            // Update returns to the logo state.
                            isFadingOut = true;
                            mSelectedEntry = INDEX_BACK;
                        }
                        break;
                    // input handle for level status state
                    case MainMenuState.STORY_STATUS_STATE:
                        // Directions go to the caravan. These are separate ifs, so several
                        // directions pressed in the same frame are all applied.
                        if (input.MenuLeft)
                        {
                            Caravan.Instance.SelectLeft();
                            inputDelay = inputDuration;

                            Sound.Instance.PlayCue("menu", "MenuMove");
                        }
                        if (input.MenuRight)
                        {
                            Caravan.Instance.SelectRight();
                            inputDelay = inputDuration;

                            Sound.Instance.PlayCue("menu", "MenuMove");
                        }
                        if (input.MenuUp)
                        {
                            Caravan.Instance.SelectUp();
                            inputDelay = inputDuration;

                            Sound.Instance.PlayCue("menu", "MenuMove");
                        }
                        if (input.MenuDown)
                        {
                            Caravan.Instance.SelectDown();
                            inputDelay = inputDuration;

                            Sound.Instance.PlayCue("menu", "MenuMove");
                        }
                        if (input.MenuSelect)
                        {
                            // Caravan selections: 0 goes on to the world map, 6, 5 and 4 open
                            // unlock screens, and 3, 2 and 1 open achievement screens.
                            int tSelect = Caravan.Instance.Selection;

                            if (tSelect == 0)
                            {
                                Sound.Instance.PlayCue("menu", "MenuSelect");
                                isFadingOut = true;
                                // 765 keeps the caravan at full opacity for part of the fade-out;
                                // setting Selection to -1 stops the cancel check below from
                                // starting a second fade-out.
                                mStoryStatusAlpha = 255*3;
                                Caravan.Instance.Selection = -1;
                            }
                            else if (tSelect == 6)
                            {
                                // Ranks are compared as ints. The unlock screen opens only while
                                // the rank is at or below the threshold; above it the press does
                                // nothing and no sound plays.
                                if ((int)ProgressTracker.Instance.Rank <= (int)Rank.UNKNOWN)
                                {
                                    ScreenManager.Instance.AddScreen(new CaravanUnlockScreen1());
                                    Sound.Instance.PlayCue("menu", "MenuSelect");
                                }
                            }
                            else if (tSelect == 5)
                            {
                                if ((int)ProgressTracker.Instance.Rank <= (int)Rank.NEWBIE)
                                {
                                    ScreenManager.Instance.AddScreen(new CaravanUnlockScreen2());
                                    Sound.Instance.PlayCue("menu", "MenuSelect");
                                }
                            }
                            else if (tSelect == 4)
                            {
                                if ((int)ProgressTracker.Instance.Rank <= (int)Rank.GREAT)
                                {
                                    ScreenManager.Instance.AddScreen(new CaravanUnlockScreen3());
                                    Sound.Instance.PlayCue("menu", "MenuSelect");
                                }
                            }
                            else if (tSelect == 3)
                            {
                                ScreenManager.Instance.AddScreen(new CaravanAchievementScreen1());

                                Sound.Instance.PlayCue("menu", "MenuSelect");
                            }
                            else if (tSelect == 2)
                            {
                                ScreenManager.Instance.AddScreen(new CaravanAchievementScreen2());

                                Sound.Instance.PlayCue("menu", "MenuSelect");
                            }
                            else if (tSelect == 1)
                            {
                                ScreenManager.Instance.AddScreen(new CaravanAchievementScreen3());

                                Sound.Instance.PlayCue("menu", "MenuSelect");
                            }
                        }
                        // Back is ignored once Selection is -1, that is, after a fade-out from
                        // this view has already begun.
                        if (input.MenuCancel && Caravan.Instance.Selection != -1)
                        {
                            // Input Handle: Back Key
                            Sound.Instance.PlayCue("menu", "MenuReject");
                            isFadingOut = true;
                            mSelectedEntry = INDEX_BACK;
                            mStoryStatusAlpha = 255 * 3;
                            Caravan.Instance.Selection = -1;
                        }
                        break;
                    // input handle for story level state
                    case MainMenuState.STORY_SELECT_STATE:
                        // Map navigation is locked while any star stamp animation is running.
                        if (mStoryNewFlags > 0)
                        {
                            break;
                        }
                        if (input.MenuLeft)
                        {
                            // On the upper row, indices 9 to 17 run right to left on screen, so
                            // left means the next higher index, up to 17. From secret 19, left
                            // moves to secret 18. A move happens only if the target is unlocked.
                            if (mSelectedEntry > (MAXLEVELS_PER_WORLD-1))
                            {
                                if ( mSelectedEntry < mArena2End )
                                {
                                    if ( !ProgressTracker.Instance.StoryInfo[mSelectedEntry+1].Locked )
                                    {
                                        mSelectedEntry += 1;
                                    }
                                }
                                else if ( mSelectedEntry == mSecretLevel2 && !ProgressTracker.Instance.StoryInfo[mSecretLevel1].Locked)
                                {
                                    mSelectedEntry = mSecretLevel1;
                                }
                            }
                            else if (mSelectedEntry > 0)
                            {
                                if (!ProgressTracker.Instance.StoryInfo[mSelectedEntry-1].Locked)
                                {
                                    mSelectedEntry -= 1;
                                }
                            }
                                   
                            // The delay, sound and mStoryMenuSelect update happen even if no move
                            // was possible.
                            inputDelay = inputDuration;

                            Sound.Instance.PlayCue("menu", "MenuMove");
                            mStoryMenuSelect = mSelectedEntry;
                        }
                        else if (input.MenuRight)
                        {
                            // Right on the upper row steps to the lower index, which stops at 10
                            // because index 9 is already rightmost; from secret 18 it moves to 19.
                            // On the lower row it steps up to 8.
                            if (mSelectedEntry > (MAXLEVELS_PER_WORLD-1))
                            {
                                if (mSelectedEntry > mArena1End && mSelectedEntry < mSecretLevel1 )
                                {
                                    if (!ProgressTracker.Instance.StoryInfo[mSelectedEntry-1].Locked)
                                    {
                                        mSelectedEntry -= 1;
                                    }
                                }
                                else if ( mSelectedEntry == mSecretLevel1 && !ProgressTracker.Instance.StoryInfo[mSecretLevel2].Locked)
                                {
                                    mSelectedEntry = mSecretLevel2;
                                }
                            }
                            else if (mSelectedEntry < (MAXLEVELS_PER_WORLD-1))
                            {
                                if (!ProgressTracker.Instance.StoryInfo[mSelectedEntry+1].Locked)
                                {
                                    mSelectedEntry += 1;
                                }
                            }   
                            
                            inputDelay = inputDuration;

                            Sound.Instance.PlayCue("menu", "MenuMove");
                            mStoryMenuSelect = mSelectedEntry;
                        }
                        else if (input.MenuUp)
                        {
                            // From the lower row, up goes to the upper point 17 - i, which lies
                            // above it: 0 goes to 17 and 8 goes to 9.
                            if (mSelectedEntry < MAXLEVELS_PER_WORLD)
                            {
                                if (!ProgressTracker.Instance.StoryInfo[mArena2End-mSelectedEntry].Locked)
                                {
                                    mSelectedEntry = (mArena2End-mSelectedEntry);
                                }
                            }
                            else if ( mSelectedEntry < 13 )
                            {
                                if (!ProgressTracker.Instance.StoryInfo[mSecretLevel2].Locked)
                                {
                                    mSelectedEntry = mSecretLevel2;
                                }
                                else if (!ProgressTracker.Instance.StoryInfo[mSecretLevel1].Locked)
                                {
                                    mSelectedEntry = mSecretLevel1;
                                }
                            }
                            else
                            {
                                if (!ProgressTracker.Instance.StoryInfo[mSecretLevel1].Locked)
                                {
                                    mSelectedEntry = mSecretLevel1;
                                }
                            }

                            inputDelay = inputDuration;

                            Sound.Instance.PlayCue("menu", "MenuMove");
                            mStoryMenuSelect = mSelectedEntry;
                        }
                        else if (input.MenuDown)
                        {
                            // Down mirrors up: upper point i goes to lower point 17 - i (12 goes
                            // to 5), secret 18 goes to 14 and secret 19 goes to 12, each only if
                            // unlocked.
                            if (mSelectedEntry > (MAXLEVELS_PER_WORLD-1) && mSelectedEntry < mSecretLevel1)
                            {
                                if (!ProgressTracker.Instance.StoryInfo[mArena2End-mSelectedEntry].Locked)
                                {
                                    mSelectedEntry = mArena2End-mSelectedEntry;
                                }
                            }
                            else if (mSelectedEntry == mSecretLevel1)
                            {
                                if (!ProgressTracker.Instance.StoryInfo[14].Locked)
                                {
                                    mSelectedEntry = 14;
                                }
                            }
                            else if (mSelectedEntry == mSecretLevel2)
                            {
                                if (!ProgressTracker.Instance.StoryInfo[12].Locked)
                                {
                                    mSelectedEntry = 12;
                                }
                            }

                            inputDelay = inputDuration;

                            Sound.Instance.PlayCue("menu", "MenuMove");
                            mStoryMenuSelect = mSelectedEntry;
                        }

                        if (input.MenuSelect)
                        {
                            // In the demo, level index 3 asks to buy the game. The break leaves
                            // the switch, so the cancel check is skipped this frame.
                            if (mSelectedEntry == 3 && ScreenManager.Instance.Demo)
                            {
                                MessageBoxScreen messageBox = new MessageBoxScreen("Buy the game to play this and other amazing levels?");
                                messageBox.Accepted += MapBuyBoxAccepted;
                                ScreenManager.AddScreen(messageBox);
                                break;
                            }
                            else
                            {
                                // Picking an unlocked level sets mLoadLevel, so Update starts the
                                // LoadingScreen at once instead of fading the map.
                                if (!ProgressTracker.Instance.StoryInfo[mSelectedEntry].Locked)
                                {
                                    inputDelay = inputDuration;

                                    Sound.Instance.PlayCue("menu", "MenuSelect");
                                    isFadingOut = true;
                                    mLoadLevel = true;
                                }
                            }
                        }
                        if (input.MenuCancel)
                        {
                            // Input Handle: Back Key
                            inputDelay = inputDuration;

                            Sound.Instance.PlayCue("menu", "MenuReject");
                            // Stops the ambience loop that Update started on entering the map.
                            Sound.Instance.StopCue( mNoiseCue, AudioStopOptions.AsAuthored );
                            isFadingOut = true;
                            mSelectedEntry = INDEX_BACK;
                        }
                        break;
                    // input handle for custom level state
                    case MainMenuState.CUSTOM_SELECT_STATE:
                        // Slots 0 to 7 are clamped, not wrapped, and mCustomMenuSelect follows so
                        // Draw highlights the slot.
                        if (input.MenuLeft)
                        {
                            if (mSelectedEntry > 0)
                            {
                                mSelectedEntry -= 1;

                            }

                            inputDelay = inputDuration;

                            Sound.Instance.PlayCue("menu", "MenuMove");
                            mCustomMenuSelect = mSelectedEntry;
                        }
                        else if (input.MenuRight)
                        {
                            if (mSelectedEntry < (MAX_CUSTOM_MAPS - 1))
                            {
                                mSelectedEntry += 1;
                            }

                            inputDelay = inputDuration;

                            Sound.Instance.PlayCue("menu", "MenuMove");
                            mCustomMenuSelect = mSelectedEntry;
                        }

                        if (input.MenuSelect)
                        {
                            // A Theme of "NONE" marks an empty slot; deleting a map writes this
                            // value.
                            if (ProgressTracker.Instance.CustomInfo[mSelectedEntry].Theme == "NONE")
                            {
                                MessageBoxScreen messageBox = new MessageBoxScreen("Create a map in the map editor first!", MessageBoxType.OK);
                                ScreenManager.AddScreen(messageBox);
                            }
                            else
                            {
                                Sound.Instance.PlayCue("menu", "MenuSelect");
                                isFadingOut = true;
                                mLoadLevel = true;
                            }
                        }
                        // A disconnected memory unit forces the same back-out as pressing back.
                        if (input.MenuCancel || DashBoard.Instance.CheckContainerDisconnected)
                        {
                            // Input Handle: Back Key
                            Sound.Instance.PlayCue("menu", "MenuReject");
                            isFadingOut = true;
                            mSelectedEntry = INDEX_BACK;
                        }
                        break;
                    // input handle for map editor select state
                    case MainMenuState.MAP_EDITOR_SELECT_STATE:
                        if (input.MenuLeft)
                        {
                            if (mSelectedEntry > 0)
                            {
                                mSelectedEntry -= 1;
                            }
                            inputDelay = inputDuration;

                            Sound.Instance.PlayCue("menu", "MenuMove");
                            mCustomMenuSelect = mSelectedEntry;
                        }
                        else if (input.MenuRight)
                        {
                            if (mSelectedEntry < (MAX_CUSTOM_MAPS - 1))
                            {
                                mSelectedEntry += 1;
                            }

                            inputDelay = inputDuration;

                            Sound.Instance.PlayCue("menu", "MenuMove");
                            mCustomMenuSelect = mSelectedEntry;
                        }

                        if (input.MenuSelect)
                        {
                            // The free-space check runs before anything else in the editor.
                            if (!DashBoard.Instance.CheckContainerHasFreeMemory)
                            {
                                MessageBoxScreen messageBox = new MessageBoxScreen("You need 500KB of available space to edit a map.", MessageBoxType.OK);
                                ScreenManager.AddScreen(messageBox);
                            }
                            else
                            {
                                // An unlocked slot holds a map: accepting the prompt loads it into
                                // the editor, declining opens MapCreationScreen. A locked slot
                                // goes straight to MapCreationScreen.
                                if (!ProgressTracker.Instance.CustomInfo[mSelectedEntry].Locked)
                                {
                                    Sound.Instance.PlayCue("menu", "MenuSelect");
                                    MessageBoxScreen messageBox = new MessageBoxScreen("Continue editing existing map?");
                                    messageBox.Accepted += MapCreateMessageBoxAccepted;
                                    messageBox.Cancelled += MapCreateMessageBoxDecline;
                                    ScreenManager.AddScreen(messageBox);
                                }
                                else
                                {
                                    Sound.Instance.PlayCue("menu", "MenuSelect");
                                    MapCreationScreen mapCreationScreen = new MapCreationScreen(this, ProgressTracker.Instance.CustomInfo[mSelectedEntry].Name);
                                    ScreenManager.AddScreen(mapCreationScreen);
                                }
                            }
                        }

                        // Delete asks for confirmation; the accept handler acts on
                        // mCustomMenuSelect.
                        if (input.X)
                        {
                            MessageBoxScreen messageBox = new MessageBoxScreen("Confirm delete?");
                            messageBox.Accepted += MapDeleteMessageBoxAccepted;
                            ScreenManager.AddScreen(messageBox);
                        }
                        if (input.MenuCancel || DashBoard.Instance.CheckContainerDisconnected)
                        {
                            // Input Handle: Back Key
                            Sound.Instance.PlayCue("menu", "MenuReject");
                            isFadingOut = true;
                            mSelectedEntry = INDEX_BACK;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Number of custom and editor slots; it must match MaxNumBuilding and the size of the
        /// CustomInfo list.
        /// </summary>
        const int MAX_CUSTOM_MAPS = 8;

        const int INDEX_BACK = -1;

        #endregion
        #region Update and Draw
        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
            bool coveredByOtherScreen)
        {
            // ResetScreen stopped all sound, so the menu music starts on this instance's first
            // frame.
            if (mFirstRun)
            {
                Sound.Instance.PlayCue("menu", "Main_Menu");
                mFirstRun = false;
            }

            TimeSpan elapsed = gameTime.ElapsedGameTime;
            // Elapsed time in milliseconds; every time-based fade below and the input countdown
            // use it.
            deltaTime = (float)elapsed.TotalMilliseconds;

            // The disconnect warning is shown once; DashBoard keeps the flag, so later menu
            // instances do not show it again.
            if (!DashBoard.Instance.StorageDisconnectedWarningDisplayed)
            {
                if (DashBoard.Instance.CheckContainerDisconnected)
                {
                    MessageBoxScreen messageBox = new MessageBoxScreen("Memory Unit disconnected. Game will not save your progress!", MessageBoxType.OK);
                    ScreenManager.AddScreen(messageBox);
                    DashBoard.Instance.StorageDisconnectedWarningDisplayed = true;
                }
            }

            if (a_mBgAlpha < 253)
            {
                a_mBgAlpha += a_mBgSpeed;
            }

            p_backgroundStars1.X += mBgSpeed;
            p_backgroundStars2.X += mBgSpeed;
            p_backgroundBuildings11.X += mBgSpeed2;
            p_backgroundBuildings12.X += mBgSpeed2;
            
            p_backgroundBuildings21.X += mBgSpeed3;
            p_backgroundBuildings22.X += mBgSpeed3;

            // When a copy moves past one width to the right, it jumps back to one width left plus
            // one step, so it rejoins directly behind the other copy.
            if (p_backgroundStars1.X > t_backgroundStars.Width)
            {
                p_backgroundStars1.X = -t_backgroundStars.Width + mBgSpeed;
            }
            if (p_backgroundStars2.X > t_backgroundStars.Width)
            {
                p_backgroundStars2.X = -t_backgroundStars.Width + mBgSpeed;
            }

            if (p_backgroundBuildings11.X > t_backgroundBuildings.Width)
            {
                p_backgroundBuildings11.X = -t_backgroundBuildings.Width + mBgSpeed2;
            }
            if (p_backgroundBuildings12.X > t_backgroundBuildings.Width)
            {
                p_backgroundBuildings12.X = -t_backgroundBuildings.Width + mBgSpeed2;
            }

            // The scaled layer wraps at 1.5 texture widths to match its draw scale.
            if (p_backgroundBuildings21.X > t_backgroundBuildings.Width * mBg2Scale)
            {
                p_backgroundBuildings21.X = -t_backgroundBuildings.Width * mBg2Scale + mBgSpeed3;
            }
            if (p_backgroundBuildings22.X > t_backgroundBuildings.Width * mBg2Scale)
            {
                p_backgroundBuildings22.X = -t_backgroundBuildings.Width * mBg2Scale + mBgSpeed3;
            }

            switch (mCurrState)
            {
                case MainMenuState.SHOWTIME_LOGO_STATE:
                    if (isFadingIn)
                    {
                        // Fade-in raises each logo alpha by 4 per frame while it is at most 251.
                        // The foreground goes 0, 4, … 252, which takes 63 frames, and then ends
                        // the fade.
                        if (a_titleAlpha <= (255 - (a_titleAlphaSpeed * a_titleFadingMultiplier)))
                            a_titleAlpha += (byte)(a_titleAlphaSpeed * a_titleFadingMultiplier);

                        if (a_titleDarkAlpha <= (255 - (a_titleAlphaSpeed * a_titleFadingMultiplier)))
                            a_titleDarkAlpha += (byte)(a_titleAlphaSpeed * a_titleFadingMultiplier);

                        if (a_startAlpha <= (255 - (a_startAlphaSpeed * a_titleFadingMultiplier)))
                            a_startAlpha += (byte)(a_startAlphaSpeed * a_titleFadingMultiplier);

                        if (a_foregroundAlpha <= (255 - (a_titleAlphaSpeed * a_titleFadingMultiplier)))
                            a_foregroundAlpha += (byte)(2 * a_titleFadingMultiplier);

                        if (a_foregroundAlpha > (255 - (a_titleAlphaSpeed * a_titleFadingMultiplier)))
                            isFadingIn = false;
                        else
                            return;
                    }
                    else if (isFadingOut)
                    {
                        // Fade-out lowers each alpha by 4 while it is at least 4. The dark title
                        // decides the end: once it is below 4, the state moves to MENU_STATE with
                        // a fresh fade-in.
                        if (a_titleAlpha >= (a_titleAlphaSpeed * a_titleFadingMultiplier))
                            a_titleAlpha -= (byte)(a_titleAlphaSpeed * a_titleFadingMultiplier);

                        if (a_foregroundAlpha >= (a_titleAlphaSpeed * a_titleFadingMultiplier))
                            a_foregroundAlpha -= (byte)(a_titleAlphaSpeed * a_titleFadingMultiplier);

                        if (a_startAlpha >= (a_startAlphaSpeed * a_titleFadingMultiplier))
                            a_startAlpha -= (byte)(a_startAlphaSpeed * a_titleFadingMultiplier);

                        if (a_titleDarkAlpha >= (a_titleAlphaSpeed * a_titleFadingMultiplier))
                        {
                            a_titleDarkAlpha -= (byte)(a_titleAlphaSpeed * a_titleFadingMultiplier);
                            return;
                        }
                        else
                        {
                            isFadingOut = false;
                            isFadingIn = true;
                            mCurrState = MainMenuState.MENU_STATE;
                        }
                    }
                    else
                    {
                        // Logo color fading up and down
                        if (a_titleAlphaFlag)
                        {
                            // The pulse sums are computed as int, so 254 + 2 is compared as 256
                            // and does not wrap. The title clamps to 255 and turns back; on the
                            // way down it clamps at 100.
                            if ((a_titleAlpha + a_titleAlphaSpeed) >= a_titleAlphaMax)
                            {
                                a_titleAlpha = a_titleAlphaMax;
                                a_titleAlphaFlag = false;
                            }
                            else
                                a_titleAlpha += a_titleAlphaSpeed;
                        }
                        else
                        {
                            if ((a_titleAlpha - a_titleAlphaSpeed) < a_titleAlphaMin)
                            {
                                a_titleAlpha = a_titleAlphaMin;
                                a_titleAlphaFlag = true;
                            }
                            else
                                a_titleAlpha -= a_titleAlphaSpeed;
                        }

                        // Logo indicators fading up and down
                        if (a_startAlphaFlag)
                        {
                            // The prompt turns only when the sum is strictly above the maximum, so
                            // 253 + 2 first reaches 255 exactly and clamps on the next step.
                            if ((a_startAlpha + a_startAlphaSpeed) > a_startAlphaMax)
                            {
                                a_startAlpha = a_startAlphaMax;
                                a_startAlphaFlag = false;
                            }
                            else
                                a_startAlpha += a_startAlphaSpeed;
                        }
                        else
                        {
                            if ((a_startAlpha - a_startAlphaSpeed) < a_startAlphaMin)
                            {
                                a_startAlpha = a_startAlphaMin;
                                a_startAlphaFlag = true;
                            }
                            else
                                a_startAlpha -= a_startAlphaSpeed;
                        }
                    }
                    break;

                case MainMenuState.MENU_STATE:
                    // Skipped after the menu has finished sliding out and left mPrevState at
                    // MENU_STATE.
                    if (mPrevState == null || mPrevState != MainMenuState.MENU_STATE)
                    {
                        if (isFadingIn)
                        {
                            // Singleplayer title position fading in
                            if (!f_singleplayer && p_singleplayerFinal.X >= p_singleplayer.X)
                                p_singleplayer.X += transitionSpeed;
                            else
                                f_singleplayer = true;

                            if (f_singleplayer && p_singleplayerFinal.X <= p_singleplayer.X)
                            {
                                p_singleplayerVelocityX -= transitionAcceleration;

                                p_singleplayer.X += p_singleplayerVelocityX;
                            }

                            // Customplayer position fading in
                            if (!f_customselect && p_customplayerFinal.X >= p_customplayer.X)
                                p_customplayer.X += transitionSpeed;
                            else
                                f_customselect = true;

                            if (f_customselect && p_customplayerFinal.X <= p_customplayer.X)
                            {
                                p_customplayerVelocityX -= transitionAcceleration;

                                p_customplayer.X += p_customplayerVelocityX;
                            }

                            // Mapeditor position fading in
                            if (!f_mapeditor && p_mapeditorFinal.X >= p_mapeditor.X)
                                p_mapeditor.X += transitionSpeed;
                            else
                                f_mapeditor = true;

                            if (f_mapeditor && p_mapeditorFinal.X <= p_mapeditor.X)
                            {
                                p_mapeditorVelocityX -= transitionAcceleration;

                                p_mapeditor.X += p_mapeditorVelocityX;
                            }

                            // Credits title position fading in
                            if (!f_credits && p_creditsFinal.X >= p_credits.X)
                                p_credits.X += transitionSpeed;
                            else
                                f_credits = true;

                            if (f_credits && p_creditsFinal.X <= p_credits.X)
                            {
                                p_creditsVelocityX -= transitionAcceleration;

                                p_credits.X += p_creditsVelocityX;
                            }

                            // Quit title position fading in
                            if (!f_quit && p_quitFinal.X >= p_quit.X)
                                p_quit.X += transitionSpeed;
                            else
                                f_quit = true;

                            if (f_quit && p_quitFinal.X <= p_quit.X)
                            {
                                p_quitVelocityX -= transitionAcceleration;

                                p_quit.X += p_quitVelocityX;
                            }
                            else if (!ScreenManager.Instance.Demo && f_quit && ((p_quitFinal.X + 100) >= p_quit.X))
                            {
                                isFadingIn = false;

                                p_buynow = p_buynowFinal;
                                f_buynow = true;
                            }

                            // Buynow title position fading in
                            if (!f_buynow && p_buynowFinal.X <= p_buynow.X)
                                p_buynow.X -= transitionSpeed;
                            else
                                f_buynow = true;

                            if (f_buynow && p_buynowFinal.X >= p_buynow.X)
                            {
                                p_buynowVelocityX -= transitionAcceleration;

                                p_buynow.X -= p_buynowVelocityX;
                            }
                            else if (f_buynow && p_buynowFinal.X <= p_buynow.X)
                            {
                                isFadingIn = false;
                                p_buynow.X = p_buynowFinal.X;
                            }
                        }
                        else if (isFadingOut)
                        {
                            // Buttons slide left and the buy button slides right. From 65, single
                            // player drops below -1000 after 39 frames, which ends the slide.
                            p_singleplayer.X -= transitionSpeed;
                            p_quit.X -= transitionSpeed;
                            p_credits.X -= transitionSpeed;
                            p_mapeditor.X -= transitionSpeed;
                            p_customplayer.X -= transitionSpeed;
                            p_buynow.X += transitionSpeed;

                            if (p_singleplayer.X < -1000)
                            {
                                // Marks the menu as finished, restores every button's start
                                // position, velocity and flag for the next fly-in, and then routes
                                // on the chosen entry.
                                mPrevState = MainMenuState.MENU_STATE;
                                p_singleplayer = new Vector2(-435, -10);
                                p_customplayer = new Vector2(-1010, 160);
                                p_mapeditor = new Vector2(-1520, 270);
                                p_credits = new Vector2(-2030, 390);
                                p_quit = new Vector2(-2530, 505);
                                p_buynow = new Vector2(4420, 300);
                                p_singleplayerVelocityX = initialVelocityX;
                                p_customplayerVelocityX = initialVelocityX;
                                p_mapeditorVelocityX = initialVelocityX;
                                p_creditsVelocityX = initialVelocityX;
                                p_quitVelocityX = initialVelocityX;
                                p_buynowVelocityX = initialVelocityX;
                                f_singleplayer = false;
                                f_customselect = false;
                                f_mapeditor = false;
                                f_credits = false;
                                f_quit = false;
                                f_buynow = false;
                                isFadingOut = false;
                                isFadingIn = true;

                                switch (mSelectedEntry)
                                {
                                    // Story, custom, editor and back clear mPrevState so the new
                                    // state's Update branch runs. Entries 3 and 4 leave mPrevState
                                    // at MENU_STATE.
                                    case 0:
                                        mCurrState = MainMenuState.STORY_STATUS_STATE;
                                        mPrevState = null;

                                        Caravan.Instance.Reset();
                                        CaravanBackground.Instance.Reset();

                                        mStoryStatusAlpha = 0;
                                        break;
                                    case 1:
                                        mCurrState = MainMenuState.CUSTOM_SELECT_STATE;
                                        mPrevState = null;
                                        break;
                                    case 2:
                                        mCurrState = MainMenuState.MAP_EDITOR_SELECT_STATE;
                                        mPrevState = null;
                                        break;
                                    case 3:
                                        break;
                                    case 4:
                                        OnCancel();
                                        break;
                                    case -1:
                                        mCurrState = MainMenuState.SHOWTIME_LOGO_STATE;
                                        mPrevState = null;
                                        break;
                                }

                                mSelectedEntry = 0;
                            }
                            else
                            {
                                return;
                            }
                        }

                        // Outside the demo, a leftover buy selection falls back to the first
                        // entry.
                        if (mSelectedEntry == 5 && !ScreenManager.Instance.Demo)
                        {
                            mSelectedEntry = 0;
                        }
                    }
                    break;

                case MainMenuState.MAP_EDITOR_SELECT_STATE:
                    if (mPrevState == null || mPrevState != MainMenuState.MAP_EDITOR_SELECT_STATE)
                    {
                        if (isFadingIn)
                        {
                            // The slot highlight is held at 0 for every fade-in frame of the
                            // editor list.
                            mCustomMenuSelect = 0;
                            if (a_mBgCustomAlpha < 255)
                            {
                                a_mBgCustomAlpha += mSpecialFadeSpeed * deltaTime;
                            }
                            if (a_mBgCustomAlpha >= 255)
                            {
                                a_mBgCustomAlpha = 255;
                                isFadingIn = false;
                            }
                        }
                        else if (isFadingOut)
                        {
                            if (a_mBgCustomAlpha > 0)
                            {
                                a_mBgCustomAlpha -= mSpecialFadeSpeed * deltaTime;
                            }
                            if (a_mBgCustomAlpha <= 0)
                            {
                                a_mBgCustomAlpha = 0;
                            }
                            else
                            {
                                return;
                            }

                            mPrevState = MainMenuState.MAP_EDITOR_SELECT_STATE;
                            isFadingOut = false;
                            isFadingIn = true;
                            // Only back reaches here in this state, because HandleInput sets
                            // isFadingOut with INDEX_BACK only; any other entry throws.
                            selectedMap = mSelectedEntry;

                            switch (mSelectedEntry)
                            {
                                case -1:
                                    mCurrState = MainMenuState.MENU_STATE;
                                    mSelectedEntry = 0;
                                    break;
                                default:
                                    throw new Exception("no such entry");
                            }
                        }

                        // Pulses the cursor light's Y scale between 0.5 and 1.0 as the sine term
                        // swings over -1 to 1, with the angle growing 0.25 per millisecond of game
                        // time.
                        mLightSelectorScaleFactor.Y = 0.75f + Utility.SinDegrees((float)gameTime.TotalGameTime.TotalMilliseconds * 0.25f) * 0.25f;

                        CustomMapforeground.Instance.Update();
                        CustomMapBackgound.Instance.Update();
                    }
                    break;

                case MainMenuState.STORY_STATUS_STATE:
                    if (mPrevState == null || mPrevState != MainMenuState.STORY_STATUS_STATE)
                    {
                        if (isFadingIn)
                        {
                            // The status view fades in only to 128 before input opens; the idle
                            // branch below keeps raising it to 255.
                            if ((mStoryStatusAlpha + (mSpecialFadeSpeed * deltaTime)) < 128.0f)
                            {
                                mStoryStatusAlpha += (mSpecialFadeSpeed * deltaTime);
                            }
                            else
                            {
                                isFadingIn = false;
                            }

                        }
                        else if (isFadingOut)
                        {
                            // During fade-out the caravan keeps updating in its transition mode,
                            // so it animates while the view fades.
                            if ((mStoryStatusAlpha - (mSpecialFadeSpeed * deltaTime)) > 0.0f)
                            {
                                Caravan.Instance.FirstTransition = true;
                                mStoryStatusAlpha -= (mSpecialFadeSpeed*deltaTime);
                                Caravan.Instance.Update();
                                CaravanRoad.Instance.Update();
                                CaravanBackground.Instance.Update(true);
                            }
                            else
                            {
                                mStoryStatusAlpha = 0;

                                isFadingOut = false;
                                isFadingIn = true;

                                switch (mSelectedEntry)
                                {
                                    case -1:
                                        // Back returns to any recorded previous state, otherwise
                                        // to the main menu. Every other exit goes to the world map
                                        // and starts its ambience loop.
                                        if (mPrevState != null)
                                        {
                                            mCurrState = mPrevState.Value;
                                        }
                                        else
                                        {
                                            mCurrState = MainMenuState.MENU_STATE;
                                        }
                                        mPrevState = null;
                                        mSelectedEntry = 0;
                                        break;
                                    default:
                                        mCurrState = MainMenuState.STORY_SELECT_STATE;
                                        mNoiseCue = Sound.Instance.PlayCue("menu", "World_Map_Ambience");
                                        break;
                                }

                                mSelectedEntry = 0;
                            }
                        }
                        else
                        {
                            if ((mStoryStatusAlpha + (mSpecialFadeSpeed * deltaTime)) >= 255.0f)
                            {
                                mStoryStatusAlpha = 255;
                            }
                            else
                            {
                                mStoryStatusAlpha += (mSpecialFadeSpeed * deltaTime);
                            }
                            Caravan.Instance.Update();
                            CaravanRoad.Instance.Update();
                            CaravanBackground.Instance.Update(false);
                        }
                    }
                    break;

                case MainMenuState.STORY_SELECT_STATE:
                    if (mPrevState == null || mPrevState != MainMenuState.STORY_SELECT_STATE)
                    {
                        if (isFadingIn)
                        {
                            // Reopens the map on the last viewed level and holds the selection
                            // there while the fade runs.
                            mSelectedEntry = mStoryMenuSelect;
                            if ((a_mBgStoryAlpha + (mSpecialFadeSpeed * deltaTime)) < 255)
                            {
                                a_mBgStoryAlpha += (mSpecialFadeSpeed * deltaTime);
                            }
                            else
                            {
                                a_mBgStoryAlpha = 255;
                                isFadingIn = false;

                                // The first completed map fade-in shows the tutorial once and
                                // saves, so it is not shown again.
                                if (ProgressTracker.Instance.FirstRun)
                                {
                                    ScreenManager.Instance.AddScreen(new TutorialScreen(-1, false));
                                    ProgressTracker.Instance.FirstRun = false;
                                    ProgressTracker.Instance.Save();
                                }
                            }
                        }
                        else if (isFadingOut)
                        {
                            // Without a chosen level, the map fades out and then either returns to
                            // the status view, with the caravan reset, or loads the level in
                            // mSelectedEntry.
                            if (!mLoadLevel)
                            {
                                if (a_mBgStoryAlpha - (mSpecialFadeSpeed * deltaTime) > 0)
                                {
                                    a_mBgStoryAlpha -= (mSpecialFadeSpeed * deltaTime);
                                }
                                else
                                {
                                    mPrevState = MainMenuState.STORY_SELECT_STATE;
                                    a_mBgStoryAlpha = 0;

                                    isFadingOut = false;
                                    isFadingIn = true;

                                    selectedMap = mSelectedEntry;

                                    switch (mSelectedEntry)
                                    {
                                        case -1:
                                            mCurrState = MainMenuState.STORY_STATUS_STATE;
                                            mPrevState = null;

                                            Caravan.Instance.Reset();
                                            CaravanBackground.Instance.Reset();

                                            mStoryStatusAlpha = 0;

                                            mSelectedEntry = 0;
                                            break;

                                        default:
                                            isFadingOut = false;
                                            isFadingIn = true;
                                            LoadingScreen.Load(LoadSinglePlayerStoryScreen, true, true, true, "");
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                // Starts the load in the same frame the level was chosen. Clearing
                                // isFadingOut makes sure it is called only once.
                                LoadingScreen.Load(LoadSinglePlayerStoryScreen, true, true, true, "");

                                mSelectedEntry = 0;

                                isFadingOut = false;
                                isFadingIn = true;
                            }
                        }
                        else
                        {
                            // The stamp sound plays while the star's timer is at most 1 ms, which
                            // is the first frame of each star, since the timer resets per star.
                            if (mStoryNewFlags > 0)
                            {
                                if (mStoryNewDuration <= 1.0f)
                                {
                                    Sound.Instance.PlayCue("menu", "stamp_awesome");
                                }
                                mStoryNewDuration += deltaTime;
                                // Only the lowest set bit animates each frame. Its scale is 2
                                // minus an ease-out-back curve over 400 ms, so the star shrinks
                                // from double size, dips past 1 and settles at 1. At 400 ms the
                                // bit clears and the timer restarts for the next star.
                                for (int i = 0; i < 5; ++i)
                                {
                                    int e = 1 << i;
                                    if ((mStoryNewFlags & e) > 0)
                                    {
                                        if (mStoryNewDuration >= 400.0f)
                                        {
                                            mStoryNewStars[i] = 0;
                                            mStoryNewFlags &= ~e;
                                            mStoryNewDuration = 0;
                                            break;
                                        }
                                        mStoryNewStars[i] = 2 - MotionTweener.EaseOutBack(mStoryNewDuration, 0, 1, 400);
                                        break;
                                    }
                                }
                                // When the last star has finished, any queued selection is applied
                                // and, if stars are waiting, the rank-up screen opens.
                                if (mStoryNewFlags == 0)
                                {
                                    // a hack to set next menu location
                                    if (mStoryMenuNextSelect > -1)
                                    {
                                        mStoryMenuSelect = mStoryMenuNextSelect;
                                        mStoryMenuNextSelect = -1;
                                    }

                                    if( CaravanRankupScreen.pmStarToAdd > 0 )
                                    {
                                        ScreenManager.AddScreen(new CaravanRankupScreen());
                                    }
                                }
                            }

                            // Keeps mSelectedEntry equal to the level shown, so fade-out and
                            // loading use the same index that Draw highlights.
                            mSelectedEntry = mStoryMenuSelect;
                        }

                        mStoryLightSelectorScaleFactor.Y = 0.75f + Utility.SinDegrees((float)gameTime.TotalGameTime.TotalMilliseconds * 0.25f) * 0.25f;

                        if (p_storyCloudPos.X < 1262)
                        {
                            p_storyCloudPos.X += 0.5f;
                        }
                        else
                        {
                            p_storyCloudPos.X = 0;
                        }

                        if (b_buildingglowBounce)
                        {
                            // The glow rises while the sum stays under 255 and then clamps to 255;
                            // it falls while it stays above 0 and then clamps to 0, so the byte
                            // never wraps.
                            if ((b_buildingglow + b_buildglowspeed) < 255)
                            {
                                b_buildingglow += b_buildglowspeed;
                            }
                            else
                            {
                                b_buildingglowBounce = false;
                                b_buildingglow = 255;
                            }
                        }
                        else
                        {
                            if ((b_buildingglow - b_buildglowspeed) > 0)
                            {
                                b_buildingglow -= b_buildglowspeed;
                            }
                            else
                            {
                                b_buildingglowBounce = true;
                                b_buildingglow = 0;
                            }
                        }

                        mSpotlight1.Update();
                        mSpotlight2.Update();
                    }
                    break;
                case MainMenuState.CUSTOM_SELECT_STATE:
                    if (mPrevState == null || mPrevState != MainMenuState.CUSTOM_SELECT_STATE)
                    {
                        if (isFadingIn)
                        {
                            if (a_mBgCustomAlpha < 255)
                            {
                                a_mBgCustomAlpha += mSpecialFadeSpeed * deltaTime;
                            }
                            if (a_mBgCustomAlpha >= 255)
                            {
                                a_mBgCustomAlpha = 255;
                                isFadingIn = false;
                                // The highlight is restored from mCustomMenuSelect only when the
                                // fade-in is done, so custom select reopens on the last slot.
                                mSelectedEntry = mCustomMenuSelect;
                            }
                        }
                        else if (isFadingOut)
                        {
                            if (!mLoadLevel)
                            {
                                if (a_mBgCustomAlpha > 0)
                                {
                                    a_mBgCustomAlpha -= mSpecialFadeSpeed * deltaTime;
                                }
                                if (a_mBgCustomAlpha <= 0)
                                {
                                    a_mBgCustomAlpha = 0;
                                }
                                else
                                {
                                    return;
                                }

                                mPrevState = MainMenuState.CUSTOM_SELECT_STATE;
                                isFadingOut = false;
                                isFadingIn = true;
                                selectedMap = mSelectedEntry;

                                switch (mSelectedEntry)
                                {
                                    case -1:
                                        mCurrState = MainMenuState.MENU_STATE;
                                        mSelectedEntry = 0;
                                        break;
                                    default:
                                        // Any non-back exit returns the menu underneath to
                                        // MENU_STATE and loads the custom level in
                                        // mCustomMenuSelect.
                                        mCurrState = MainMenuState.MENU_STATE;
                                        isFadingOut = false;
                                        isFadingIn = true;
                                        LoadingScreen.Load(LoadSinglePlayerCustomScreen, true, true, true, "");
                                        break;
                                }
                            }
                            else
                            {
                                LoadingScreen.Load(LoadSinglePlayerCustomScreen, true, true, true, "");

                                // Records custom select as the previous state, so a new
                                // parameterless MainMenuScreen comes back to this list after the
                                // level.
                                mPrevState = MainMenuState.CUSTOM_SELECT_STATE;
                                mSelectedEntry = 0;

                                isFadingOut = false;
                                isFadingIn = true;
                            }
                        }

                        mLightSelectorScaleFactor.Y = 0.75f + Utility.SinDegrees((float)gameTime.TotalGameTime.TotalMilliseconds * 0.25f) * 0.25f;

                        CustomMapforeground.Instance.Update();
                        CustomMapBackgound.Instance.Update();
                    }
                    break;
            }

            // Passes false for coveredByOtherScreen, so the base class is never told this screen
            // is covered, even under a message box.
            base.Update( gameTime, otherScreenHasFocus, false );
        }

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // a_mBgAlpha is the master fade for the background, the buttons and the control bar.
            Color backgroundColor = Utility.WhiteAlpha(a_mBgAlpha);
            this.ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            // Draw Background
            this.ScreenManager.SpriteBatch.Draw(t_backgroundStars, p_backgroundStars1, backgroundColor);
            this.ScreenManager.SpriteBatch.Draw(t_backgroundStars, p_backgroundStars2, backgroundColor);
            // The near building layer is always drawn opaque; only the stars and the flipped 1.5x
            // layer use the fading alpha.
            this.ScreenManager.SpriteBatch.Draw(t_backgroundBuildings, p_backgroundBuildings11, null, Utility.WhiteAlpha(255), 0.0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
            this.ScreenManager.SpriteBatch.Draw(t_backgroundBuildings, p_backgroundBuildings12, null, Utility.WhiteAlpha(255), 0.0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
            this.ScreenManager.SpriteBatch.Draw(t_backgroundBuildings, p_backgroundBuildings21, null, backgroundColor, 0.0f, Vector2.Zero, Vector2.One * mBg2Scale, SpriteEffects.FlipHorizontally, 0);
            this.ScreenManager.SpriteBatch.Draw(t_backgroundBuildings, p_backgroundBuildings22, null, backgroundColor, 0.0f, Vector2.Zero, Vector2.One * mBg2Scale, SpriteEffects.FlipHorizontally, 0);


            switch (mCurrState)
            {
                case MainMenuState.SHOWTIME_LOGO_STATE:


                    // Draw Logo
                    this.ScreenManager.SpriteBatch.Draw(t_showtime_title2, p_showtime_title, Utility.WhiteAlpha(a_titleDarkAlpha));
                    this.ScreenManager.SpriteBatch.Draw(t_showtime_title, p_showtime_title, Utility.WhiteAlpha(a_titleAlpha));

                    // Front Indicator
                    this.ScreenManager.SpriteBatch.Draw(t_press_start, p_press_start, Utility.WhiteAlpha(a_startAlpha));

                    // Foreground Effect
                    this.ScreenManager.SpriteBatch.Draw(t_foreground_darken, Vector2.Zero, backgroundColor);
                    this.ScreenManager.SpriteBatch.Draw(t_foreground_lighten, Vector2.Zero, Utility.WhiteAlpha(a_foregroundAlpha));
                    break;

            }

            // Buttons draw while the menu is current or has just been left, so the slide-out stays
            // visible; the selected entry uses its "on" texture.
            if (mCurrState == MainMenuState.MENU_STATE || mPrevState == MainMenuState.MENU_STATE)
            {
                if (mSelectedEntry == 4)
                    this.ScreenManager.SpriteBatch.Draw(t_5MainMenu_on, p_quit, backgroundColor);
                else
                    this.ScreenManager.SpriteBatch.Draw(t_5MainMenu_off, p_quit, backgroundColor);

                if (mSelectedEntry == 3)
                    this.ScreenManager.SpriteBatch.Draw(t_4MainMenu_on, p_credits, backgroundColor);
                else
                    this.ScreenManager.SpriteBatch.Draw(t_4MainMenu_off, p_credits, backgroundColor);

                // The custom levels button is tilted by -1.5 degrees.
                if (mSelectedEntry == 1)
                    this.ScreenManager.SpriteBatch.Draw(t_2MainMenu_on, p_customplayer, null, backgroundColor, MathHelper.ToRadians(-1.5f), Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
                else
                    this.ScreenManager.SpriteBatch.Draw(t_2MainMenu_off, p_customplayer, null, backgroundColor, MathHelper.ToRadians(-1.5f), Vector2.Zero, Vector2.One, SpriteEffects.None, 0);

                if (mSelectedEntry == 2)
                    this.ScreenManager.SpriteBatch.Draw(t_3MainMenu_on, p_mapeditor, backgroundColor);
                else
                    this.ScreenManager.SpriteBatch.Draw(t_3MainMenu_off, p_mapeditor, backgroundColor);

                if (mSelectedEntry == 0)
                    this.ScreenManager.SpriteBatch.Draw(t_1MainMenu_on, p_singleplayer, backgroundColor);
                else
                    this.ScreenManager.SpriteBatch.Draw(t_1MainMenu_off, p_singleplayer, backgroundColor);

                if (ScreenManager.Instance.Demo)
                {
                    if (mSelectedEntry == 5)
                        this.ScreenManager.SpriteBatch.Draw(t_6MainMenu_on, p_buynow, backgroundColor);
                    else
                        this.ScreenManager.SpriteBatch.Draw(t_6MainMenu_off, p_buynow, backgroundColor);
                }
            }

            if (mCurrState == MainMenuState.MAP_EDITOR_SELECT_STATE || mPrevState == MainMenuState.MAP_EDITOR_SELECT_STATE || mCurrState == MainMenuState.CUSTOM_SELECT_STATE || mPrevState == MainMenuState.CUSTOM_SELECT_STATE)
            {
                // The custom view never shows brighter than the global background fade.
                // Convert.ToByte rounds the float alpha to the nearest byte.
                byte alpha = Convert.ToByte(MathHelper.Min(backgroundColor.A, a_mBgCustomAlpha));
                Color viewColor = Utility.WhiteAlpha(alpha);

                // Shifting right by 1 halves the alpha, so the cursor light is half as opaque as
                // the view (200 gives 100).
                Color cursorLightColor = new Color(255, 255, 255, viewColor.A >> 1);
                Color numberColor = new Color(255, 0, 0, (int)(viewColor.A));
                Color redcolor = new Color(255, 180, 0, (int)(viewColor.A));

                CustomMapBackgound.Instance.Draw(viewColor);

                this.ScreenManager.SpriteBatch.Draw(t_CursorLight, buildingPositions[mCustomMenuSelect], null, cursorLightColor, 0.0f, mLightSelectorOrigin, mLightSelectorScaleFactor, SpriteEffects.None, 0);

                for (int i = 0; i < Convert.ToByte(MaxNumBuilding); ++i)
                {
                    // A themed building is centred over its fence-wide slot and stands on the slot
                    // baseline. A 200 px building in a 150 px slot shifts 25 px left; any other
                    // theme shows the empty fence.
                    if (ProgressTracker.Instance.CustomInfo[i].Theme == "casino")
                        this.ScreenManager.SpriteBatch.Draw(t_CasinoBuilding, buildingPositions[i] - new Vector2((t_CasinoBuilding.Width - t_Fence.Width) / 2, t_CasinoBuilding.Height), viewColor);
                    else if (ProgressTracker.Instance.CustomInfo[i].Theme == "lowtown")
                        this.ScreenManager.SpriteBatch.Draw(t_LowTownBuilding, buildingPositions[i] - new Vector2((t_LowTownBuilding.Width - t_Fence.Width) / 2, t_LowTownBuilding.Height), viewColor);
                    else if (ProgressTracker.Instance.CustomInfo[i].Theme == "restaurant")
                        this.ScreenManager.SpriteBatch.Draw(t_RestaurantBuilding, buildingPositions[i] - new Vector2((t_RestaurantBuilding.Width - t_Fence.Width) / 2, t_RestaurantBuilding.Height), viewColor);
                    else
                        this.ScreenManager.SpriteBatch.Draw(t_Fence, buildingPositions[i] - new Vector2(0, t_Fence.Height), viewColor);
                }

                CustomMapforeground.Instance.Draw(viewColor);

                this.ScreenManager.SpriteBatch.Draw(t_storyLvlTitle, p_storyWorldMapTitle, viewColor);

                if (ProgressTracker.Instance.CustomInfo[mCustomMenuSelect].Completed)
                {
                    this.ScreenManager.SpriteBatch.Draw(t_storyAchieveComplete, p_storyAchieveComplete, viewColor);
                }
                if (ProgressTracker.Instance.CustomInfo[mCustomMenuSelect].SpecialStar)
                {
                    this.ScreenManager.SpriteBatch.Draw(t_storyAchieveSecert, p_storyAchieveSecert, viewColor);
                }
                if (ProgressTracker.Instance.CustomInfo[mCustomMenuSelect].CollectedAll)
                {
                    this.ScreenManager.SpriteBatch.Draw(t_storyAchieveBalloon, p_storyAchieveBalloon, viewColor);
                }
                if (ProgressTracker.Instance.CustomInfo[mCustomMenuSelect].FinishOnTime)
                {
                    this.ScreenManager.SpriteBatch.Draw(t_storyAchieveTime, p_storyAchieveTime, viewColor);
                }
                if (ProgressTracker.Instance.CustomInfo[mCustomMenuSelect].CleanFinish)
                {
                    this.ScreenManager.SpriteBatch.Draw(t_storyAchieveLifes, p_storyAchieveScore, viewColor);
                }

                // Slot numbers display 1-based and are centred on their anchor by half their
                // measured size, at 0.4 scale.
                string messageNum = Convert.ToString(mCustomMenuSelect + 1);
                Vector2 stringNum = t_storyMapFontBig.MeasureString(messageNum) * 0.5f;

                this.ScreenManager.SpriteBatch.DrawString(t_storyMapFontBig, messageNum, p_StorymapNumber, numberColor, 0.0f, stringNum, 0.4f, SpriteEffects.None, 0);
                this.ScreenManager.SpriteBatch.DrawString(t_storyMapFontBig, ProgressTracker.Instance.CustomInfo[mCustomMenuSelect].Name.ToUpper(), p_StorymapName, redcolor, 0.0f, t_storyMapFontBig.MeasureString(ProgressTracker.Instance.CustomInfo[mCustomMenuSelect].Name.ToUpper()) * 0.5f, new Vector2(0.75f, 1.0f), SpriteEffects.None, 0);

                // The score is shown divided by 100.
                string messageFan = Convert.ToString(ProgressTracker.Instance.CustomInfo[mCustomMenuSelect].Score / 100);
                Vector2 stringFan = t_storyMapFontBig.MeasureString(messageFan) * 0.5f;

                this.ScreenManager.SpriteBatch.DrawString(t_storyMapFontBig, messageFan, p_StorymapFan, redcolor, 0.0f, stringFan, new Vector2(0.3f, 0.65f), SpriteEffects.None, 0);
            }

            if (mCurrState == MainMenuState.STORY_SELECT_STATE || mPrevState == MainMenuState.STORY_SELECT_STATE)
            {
                // Layers from back to front: sky map, two cloud copies, buildings, rear
                // spotlights, upper arena, upper points, front spotlights, lower arena and its
                // glow, lower points, secret points, title UI, icons, text, selector.
                Color viewColor = Utility.WhiteAlpha((byte)a_mBgStoryAlpha);
                Color redcolor = new Color(255, 180, 0, (int)(viewColor.A));
                Color numberColor = new Color(255, 0, 0, (int)(viewColor.A));
                // The glow never outshines the map fade: the smaller of the map alpha and the
                // pulse is used.
                Color glowColor = Utility.WhiteAlpha((byte)(a_mBgStoryAlpha < b_buildingglow ? a_mBgStoryAlpha : b_buildingglow));

                this.ScreenManager.SpriteBatch.Draw(t_storyWorldMap, p_storyWorldMap, viewColor);
                this.ScreenManager.SpriteBatch.Draw(t_storyClouds, p_storyCloudScroll[0] + p_storyCloudPos, viewColor);
                this.ScreenManager.SpriteBatch.Draw(t_storyClouds, p_storyCloudScroll[1] + p_storyCloudPos, viewColor);
                this.ScreenManager.SpriteBatch.Draw(t_storyBuildingBG, p_storyWorldMap, viewColor);

                // Both spotlight pairs appear only once level index 10 is unlocked, and each pair
                // turns in opposite directions.
                if (!ProgressTracker.Instance.StoryInfo[mArena2Start].Locked)
                {
                    this.ScreenManager.SpriteBatch.Draw(t_storySpotLight, p_storySpotlightPos[2], null, viewColor, mSpotlight2.GetRotation(), p_storySpotlightOrgin, 1.0f, SpriteEffects.None, 0);
                    this.ScreenManager.SpriteBatch.Draw(t_storySpotLight, p_storySpotlightPos[3], null, viewColor, -mSpotlight2.GetRotation(), p_storySpotlightOrgin, 1.0f, SpriteEffects.None, 0);
                }

                if (!ProgressTracker.Instance.StoryInfo[mArena2Start].Locked)
                {
                    this.ScreenManager.SpriteBatch.Draw(t_storyTopArenaUnlocked, p_storyTopArena, viewColor);
                }
                else
                {
                    this.ScreenManager.SpriteBatch.Draw(t_storyTopArenaLocked, p_storyTopArena, viewColor);
                }
                
                // Upper row points 9 to 17: locked marker, completed star or plain unlocked
                // marker.
                for (int i=(MAXLEVELS_PER_WORLD);i<mSecretLevel1;++i)
                {
                    if (ProgressTracker.Instance.StoryInfo[i].Locked)
                    {
                        this.ScreenManager.SpriteBatch.Draw(t_storyPointLocked, p_storySelectionPoint[i]+p_storySelectionPointOffset, viewColor);
                    }
                    else if (ProgressTracker.Instance.StoryInfo[i].Completed)
                    {
                        this.ScreenManager.SpriteBatch.Draw(t_storySelectorStar, p_storySelectionPoint[i] + p_storySelectorCompletedOffset, viewColor);
                    }
                    else
                    {
                        this.ScreenManager.SpriteBatch.Draw(t_storyPointUnlocked, p_storySelectionPoint[i]+p_storySelectorUnlocked, viewColor);
                    }
                }

                if (!ProgressTracker.Instance.StoryInfo[mArena2Start].Locked)
                {
                    this.ScreenManager.SpriteBatch.Draw(t_storySpotLight, p_storySpotlightPos[0], null, viewColor, mSpotlight1.GetRotation(), p_storySpotlightOrgin, 1.0f, SpriteEffects.None, 0);
                    this.ScreenManager.SpriteBatch.Draw(t_storySpotLight, p_storySpotlightPos[1], null, viewColor, -mSpotlight1.GetRotation(), p_storySpotlightOrgin, 1.0f, SpriteEffects.None, 0);
                }

                this.ScreenManager.SpriteBatch.Draw(t_storyBottomArenaUnlocked, p_storyBottomArena, viewColor);
                this.ScreenManager.SpriteBatch.Draw(t_storyBottomArenaGlowing, p_storyBottomArena, glowColor);

                for (int i = 0; i < MAXLEVELS_PER_WORLD; ++i)
                {
                    if (ProgressTracker.Instance.StoryInfo[i].Locked)
                    {
                        this.ScreenManager.SpriteBatch.Draw(t_storyPointLocked, p_storySelectionPoint[i] + p_storySelectionPointOffset, viewColor);
                    }
                    else if (ProgressTracker.Instance.StoryInfo[i].Completed)
                    {
                        this.ScreenManager.SpriteBatch.Draw(t_storySelectorStar, p_storySelectionPoint[i] + p_storySelectorCompletedOffset, viewColor);
                    }
                    else
                    {
                        this.ScreenManager.SpriteBatch.Draw(t_storyPointUnlocked, p_storySelectionPoint[i] + p_storySelectorUnlocked, viewColor);
                    }
                }

                // Secret points are hidden entirely while locked, unlike the regular points.
                if (!ProgressTracker.Instance.StoryInfo[mSecretLevel1].Locked)
                {
                    if (ProgressTracker.Instance.StoryInfo[mSecretLevel1].Completed)
                    {
                        this.ScreenManager.SpriteBatch.Draw(t_storySelectorStar, p_storySelectionPoint[mSecretLevel1] + p_storySelectorCompletedOffset, viewColor);
                    }
                    else
                    {
                        this.ScreenManager.SpriteBatch.Draw(t_storyPointUnlocked, p_storySelectionPoint[mSecretLevel1] + p_storySelectorUnlocked, viewColor);
                    }
                }

                if (!ProgressTracker.Instance.StoryInfo[mSecretLevel2].Locked)
                {
                    if (ProgressTracker.Instance.StoryInfo[mSecretLevel2].Completed)
                    {
                        this.ScreenManager.SpriteBatch.Draw(t_storySelectorStar, p_storySelectionPoint[mSecretLevel2] + p_storySelectorCompletedOffset, viewColor);
                    }
                    else
                    {
                        this.ScreenManager.SpriteBatch.Draw(t_storyPointUnlocked, p_storySelectionPoint[mSecretLevel2] + p_storySelectorUnlocked, viewColor);
                    }
                }

                this.ScreenManager.SpriteBatch.Draw( t_storyLvlTitle, p_storyWorldMapTitle, viewColor );

                // Each achievement icon draws at its animated scale while its stamp bit is set,
                // growing from its top-left corner; otherwise it draws at normal size only if the
                // current level has that achievement.
                if ( ( mStoryNewFlags & 0x01 ) > 0 )
                {
                    this.ScreenManager.SpriteBatch.Draw(t_storyAchieveComplete, p_storyAchieveComplete, null, viewColor, 0.0f, Vector2.Zero, mStoryNewStars[0], SpriteEffects.None, 0 );
                }
                else if ( ProgressTracker.Instance.StoryInfo[mStoryMenuSelect].Completed )
                {                    
                    this.ScreenManager.SpriteBatch.Draw( t_storyAchieveComplete, p_storyAchieveComplete, viewColor );
                }
                if ((mStoryNewFlags & 0x02) > 0)
                {
                    this.ScreenManager.SpriteBatch.Draw(t_storyAchieveBalloon, p_storyAchieveBalloon, null, viewColor, 0.0f, Vector2.Zero, mStoryNewStars[1], SpriteEffects.None, 0);
                }
                else if (ProgressTracker.Instance.StoryInfo[mStoryMenuSelect].CollectedAll)
                {
                    this.ScreenManager.SpriteBatch.Draw(t_storyAchieveBalloon, p_storyAchieveBalloon, viewColor);
                }
                if ((mStoryNewFlags & 0x04) > 0)
                {
                    this.ScreenManager.SpriteBatch.Draw(t_storyAchieveTime, p_storyAchieveTime, null, viewColor, 0.0f, Vector2.Zero, mStoryNewStars[2], SpriteEffects.None, 0 );
                }
                else if ( ProgressTracker.Instance.StoryInfo[mStoryMenuSelect].FinishOnTime )
                {
                    this.ScreenManager.SpriteBatch.Draw( t_storyAchieveTime, p_storyAchieveTime, viewColor );
                }
                if ((mStoryNewFlags & 0x08) > 0)
                {
                    this.ScreenManager.SpriteBatch.Draw(t_storyAchieveSecert, p_storyAchieveSecert, null, viewColor, 0.0f, Vector2.Zero, mStoryNewStars[3], SpriteEffects.None, 0 );
                }
                else if ( ProgressTracker.Instance.StoryInfo[mStoryMenuSelect].SpecialStar )
                {
                    this.ScreenManager.SpriteBatch.Draw( t_storyAchieveSecert, p_storyAchieveSecert, viewColor );
                }
                if ((mStoryNewFlags & 0x10) > 0)
                {
                    this.ScreenManager.SpriteBatch.Draw(t_storyAchieveLifes, p_storyAchieveScore, null, viewColor, 0.0f, Vector2.Zero, mStoryNewStars[4], SpriteEffects.None, 0 );
                }
                else if ( ProgressTracker.Instance.StoryInfo[mStoryMenuSelect].CleanFinish )
                {
                    this.ScreenManager.SpriteBatch.Draw( t_storyAchieveLifes, p_storyAchieveScore, viewColor );
                }

                string messageNum;

                // Indices 0 to 17 display as 1 to 18, and the secret levels as S1 and S2.
                if (mStoryMenuSelect < mSecretLevel1)
                {
                    messageNum = Convert.ToString(mStoryMenuSelect+1);
                }
                else if( mStoryMenuSelect == mSecretLevel1 )
                {
                    messageNum = "S1";
                }
                else
                {
                    messageNum = "S2";
                }

                Vector2 stringNum = t_storyMapFontBig.MeasureString(messageNum) * 0.5f;

                this.ScreenManager.SpriteBatch.DrawString(t_storyMapFontBig, messageNum, p_StorymapNumber, numberColor, 0.0f, stringNum, 0.4f, SpriteEffects.None, 0);
                this.ScreenManager.SpriteBatch.DrawString(t_storyMapFontBig, ProgressTracker.Instance.StoryInfo[mStoryMenuSelect].Name, p_StorymapName, redcolor, 0.0f, t_storyMapFontBig.MeasureString(ProgressTracker.Instance.StoryInfo[mStoryMenuSelect].Name) * 0.5f, new Vector2(0.75f, 1.0f), SpriteEffects.None, 0);

                string messageFan = Convert.ToString(ProgressTracker.Instance.StoryInfo[mStoryMenuSelect].Score / 100);
                Vector2 stringFan = t_storyMapFontBig.MeasureString(messageFan) * 0.5f;

                this.ScreenManager.SpriteBatch.DrawString(t_storyMapFontBig, messageFan, p_StorymapFan, redcolor, 0.0f, stringFan, new Vector2(0.3f, 0.65f), SpriteEffects.None, 0);
                this.ScreenManager.SpriteBatch.Draw(t_storySelector, p_storySelectionPoint[mStoryMenuSelect], null, viewColor, 0.0f, -p_storySelector, mStoryLightSelectorScaleFactor, SpriteEffects.None, 0);
            }

            if (mCurrState == MainMenuState.STORY_STATUS_STATE || mPrevState == MainMenuState.STORY_STATUS_STATE)
            {
                // mStoryStatusAlpha starts at 765 on leaving and may dip under 0 in one step, so
                // it is clamped before the cast to byte.
                float statusAlpha = mStoryStatusAlpha > 255.0f ? 255.0f : mStoryStatusAlpha;
                statusAlpha = statusAlpha < 0.0f ? 0.0f : statusAlpha;

                Color statusColor = Utility.WhiteAlpha((byte)statusAlpha);

                CaravanBackground.Instance.Draw(statusColor);

                Caravan.Instance.Draw();
                CaravanRoad.Instance.Draw(statusColor);
            }

            // The control bar shows on every state but the logo. The editor list uses the long
            // panel with an extra Delete hint for X.
            if (mCurrState != MainMenuState.SHOWTIME_LOGO_STATE)
            {
                Color gray = new Color(200, 200, 200, (int)(backgroundColor.A));

                if (mCurrState == MainMenuState.MAP_EDITOR_SELECT_STATE)
                {
                    this.ScreenManager.SpriteBatch.Draw(t_controlPanel, p_controlsFinalLong, backgroundColor);

                    this.ScreenManager.SpriteBatch.Draw(t_controlX, p_controlsX, null, backgroundColor, 0f, Vector2.Zero, 0.9f, SpriteEffects.None, 0);

                    this.ScreenManager.SpriteBatch.DrawString(t_storyMapFontBig, s_ControlX, p_controlsXTEXT, gray, 0.0f, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
                }
                else
                {
                    this.ScreenManager.SpriteBatch.Draw(t_controlPanel, p_controlsFinalShort, backgroundColor);
                }

                this.ScreenManager.SpriteBatch.Draw(t_controlA, p_controlsA, null, backgroundColor, 0f, Vector2.Zero, 0.325f, SpriteEffects.None, 0);
                this.ScreenManager.SpriteBatch.DrawString(t_storyMapFontBig, s_ControlA, p_controlsATEXT, gray, 0.0f, Vector2.Zero, 0.75f, SpriteEffects.None, 0);

                this.ScreenManager.SpriteBatch.Draw(t_controlB, p_controlsB, null, backgroundColor, 0f, Vector2.Zero, 0.325f, SpriteEffects.None, 0);

                this.ScreenManager.SpriteBatch.DrawString(t_storyMapFontBig, s_ControlB, p_controlsBTEXT, gray, 0.0f, Vector2.Zero, 0.75f, SpriteEffects.None, 0);

                // The darkening overlay is drawn last so it sits over everything in the batch.
                this.ScreenManager.SpriteBatch.Draw(t_foreground_darken, Vector2.Zero, backgroundColor);
            }

            this.ScreenManager.SpriteBatch.End();


            base.Draw(gameTime);
        }
        #endregion

        #region Menu Entry Handlers (Load Level)
        /// <summary>
        /// LoadingScreen calls this to build the story level from mStoryMenuSelect and its file;
        /// false marks a story level. Clearing mLoadLevel lets later map fade-outs run normally.
        /// </summary>
        private GameScreen LoadSinglePlayerStoryScreen()
        {
            mSelectedEntry = 0;
            mLoadLevel = false;
            return new SingleGamePlayScreen(mStoryMenuSelect, ProgressTracker.Instance.StoryInfo[mStoryMenuSelect].File,false);
        }

        /// <summary>
        /// Same as the story callback, but for the custom slot in mCustomMenuSelect; true marks a
        /// custom level.
        /// </summary>
        private GameScreen LoadSinglePlayerCustomScreen()
        {
            mSelectedEntry = 0;
            mLoadLevel = false;
            return new SingleGamePlayScreen(mCustomMenuSelect, ProgressTracker.Instance.CustomInfo[mCustomMenuSelect].File, true);
        }

        /// <summary>
        /// Closes the menu, then opens the editor on the existing map. MapEditorImport.MapName is
        /// static, so it must be set before MapEditorScreen is constructed.
        /// </summary>
        private GameScreen LoadMapEditorScreen()
        {
            ExitScreen();
            MapEditorImport.MapName = ProgressTracker.Instance.CustomInfo[mCustomMenuSelect].Name;
            MapEditorScreen mapEditorScreen = new MapEditorScreen(mSelectedEntry);
            mSelectedEntry = 0;
            return mapEditorScreen;
        }
        /// <summary>
        /// Opens the editor with MapEditorImport.LoadBlankMap set instead of a map name.
        /// </summary>
        private GameScreen LoadBlankMapEditorScreen()
        {
            ExitScreen();
            MapEditorImport.LoadBlankMap = true;
            MapEditorScreen mapEditorScreen = new MapEditorScreen(mSelectedEntry);
            mSelectedEntry = 0;
            return mapEditorScreen;
        }
        /// <summary>
        /// Public so another screen holding this instance can start the editor on a blank map
        /// through the loading screen.
        /// </summary>
        public void StartBlankMap()
        {
            LoadingScreen.Load(LoadBlankMapEditorScreen, true, true, true, "");
        }
        #endregion
        #region Handle Back (Confirmation Dialog)/State Transition

        /// <summary>
        /// When the user cancels the main menu, ask if they want to exit the game.
        /// </summary>
        void OnCancel()
        {
            MessageBoxScreen messageBox = new MessageBoxScreen("Exit CarneyVale: Showtime?");
            messageBox.Accepted += ExitMessageBoxAccepted;
            ScreenManager.AddScreen(messageBox);
        }
        void ExitMessageBoxAccepted(object sender, EventArgs e)
        {
            ScreenManager.Game.Exit();
        }
        /// <summary>
        /// The demo buy prompts for maps and locked levels both open the marketplace.
        /// </summary>
        void MapBuyBoxAccepted(object sender, EventArgs e)
        {
            DashBoard.Instance.ShowMarketPlace();
        }
        void MapCreateMessageBoxAccepted(object sender, EventArgs e)
        {
            LoadingScreen.Load(LoadMapEditorScreen, true, true, true, "");
        }

        /// <summary>
        /// Only a slot holding a map is cleared. The file is deleted only if the container opens,
        /// but the slot record is reset and saved either way. Locked and Theme "NONE" make the slot
        /// read as empty to both lists.
        /// </summary>
        void MapDeleteMessageBoxAccepted(object sender, EventArgs e)
        {
            if (!ProgressTracker.Instance.CustomInfo[mCustomMenuSelect].Locked)
            {
                if (DashBoard.Instance.OpenContainer())
                {
                    if (File.Exists(ProgressTracker.Instance.CustomInfo[mCustomMenuSelect].File))
                        File.Delete(ProgressTracker.Instance.CustomInfo[mCustomMenuSelect].File);

                    DashBoard.Instance.CloseContainer();
                }

                ProgressTracker.Instance.CustomInfo[mCustomMenuSelect].Name = "NOT SET";

                ProgressTracker.Instance.CustomInfo[mCustomMenuSelect].Score = 0;
                ProgressTracker.Instance.CustomInfo[mCustomMenuSelect].Locked = true;
                ProgressTracker.Instance.CustomInfo[mCustomMenuSelect].Theme = "NONE";
                ProgressTracker.Instance.CustomInfo[mCustomMenuSelect].Collected = 0;
                ProgressTracker.Instance.CustomInfo[mCustomMenuSelect].CollectableCount = 0;
                ProgressTracker.Instance.CustomInfo[mCustomMenuSelect].TimeElapsed = 0;
                ProgressTracker.Instance.CustomInfo[mCustomMenuSelect].TimeTarget = 0;
                ProgressTracker.Instance.CustomInfo[mCustomMenuSelect].Completed = false;
                ProgressTracker.Instance.CustomInfo[mCustomMenuSelect].SpecialStar = false;
                ProgressTracker.Instance.CustomInfo[mCustomMenuSelect].CollectedAll = false;
                ProgressTracker.Instance.CustomInfo[mCustomMenuSelect].FinishOnTime = false;
                ProgressTracker.Instance.CustomInfo[mCustomMenuSelect].CleanFinish = false;
                ProgressTracker.Instance.CustomInfo[mCustomMenuSelect].File = "";

                ProgressTracker.Instance.Save();
            }
        }

        /// <summary>
        /// Declining "continue editing" starts a new map in the same slot, named after the slot's
        /// current record.
        /// </summary>
        void MapCreateMessageBoxDecline(object sender, EventArgs e)
        {
            MapCreationScreen mapCreationScreen = new MapCreationScreen(this, ProgressTracker.Instance.CustomInfo[mSelectedEntry].Name);
            ScreenManager.AddScreen(mapCreationScreen);
        }
    }
#endregion
}
