/*
 * Animates and draws a layered night backdrop through one lazily created instance.
 * LoadGraphicContent must run before Draw, because it stores the screen manager whose sprite batch
 * Draw uses and loads every texture. Each Update call advances a step counter by 10, moves the
 * moon along an eased path and scrolls the sky, building, houses and grass left at different
 * speeds, wrapping each offset back to zero. Draw paints the layers back to front with the
 * caller's tint. Reset rewinds only the counter, the building offset and the moon height; the
 * other scroll offsets keep their values.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using BRABEDOR.Framework;
using BRABEDOR.Screens;

namespace BRABEDOR
{
    // A singleton class that animates and draws the scrolling
    // night backdrop with sky, moon, clouds, buildings, houses and grass
    public class CaravanBackground
    {
        private static CaravanBackground mInstance = null;

        private ScreenManager mScreenManager;

        private Color mColor;
        /// <summary>
        /// Step counter, not elapsed time: it grows by a fixed 10 per Update, so the moon's timing
        /// depends on how often Update is called.
        /// </summary>
        private float mTimeDelay;

        // sky 
        private Vector2 mSky1;
        /// <summary>
        /// The two sky copies sit 1280 apart and share one offset, so wrapping the offset at -1280
        /// puts the layer back where it started.
        /// </summary>
        private Vector2 mSky2;
        private Vector2 mSkyDisplacement;
        
        // clouds
        private Vector2 mCloud1;
        private Vector2 mCloud2;
        
        //building
        private Vector2 mBuilding;
        private Vector2 mBuildingDisplacement;
        
        //houses
        private Vector2 mHouses1;
        private Vector2 mHouses2;
        private Vector2 mHousesDisplacement;

        //moon
        private Vector2 mMoon;

        //grass
        private Vector2 mGrass1;
        private Vector2 mGrass2;
        private Vector2 mGrassDisplacement;

        //sky
        private Texture2D mSkyTexture;

        //building
        private Texture2D mBuildingTexture;

        //moon
        private Texture2D mMoonTexture;

        //clouds
        private Texture2D mCloudTexture;

        //house
        private Texture2D mHouseTexture;

        //grass
        private Texture2D mGrassTexture;

        #region Singleton
        public static CaravanBackground Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new CaravanBackground();
                }

                return mInstance;
            }
        }
        #endregion

        private CaravanBackground()
        {
            Init();
        }

        private void Init()
        {
            mColor = new Color(255, 255, 255, 255);
            
            // sky data
            mSky1 = new Vector2(0.0f, 0.0f);
            mSky2 = new Vector2(1280.0f, 0.0f);
            mSkyDisplacement = new Vector2(0.0f, 0.0f);

            // cloud data
            mCloud1 = new Vector2(0.0f, 50.0f);
            mCloud2 = new Vector2(400.0f, 50.0f);
            
            // building data
            mBuilding = new Vector2(1280.0f, 0.0f);
            // The building starts 600 left of its 1280 base, so it is first drawn at x 680, y 100.
            mBuildingDisplacement = new Vector2(-600.0f, 100.0f);

            // houses data
            mHouses1 = new Vector2(0.0f, 0.0f);
            mHouses2 = new Vector2(1280.0f, 0.0f);
            mHousesDisplacement = new Vector2(0.0f, 400.0f);

            // moon data
            mMoon = new Vector2(850.0f, -545.0f);

            // grass data
            mGrass1 = new Vector2(0.0f, 50.0f);
            mGrass2 = new Vector2(1280.0f, 50.0f);
            mGrassDisplacement = new Vector2(0.0f, 420.0f);

            // timer
            mTimeDelay = 0.0f;
        }

        public void Reset()
        { 
            // reset timer
            mTimeDelay = 0.0f;
            // Restores the same building offset and moon height that Init sets.
            mBuildingDisplacement.X = -600.0f;
            mBuildingDisplacement.Y = 100.0f;

            mMoon.Y = -545.0f;
        }

        public void LoadGraphicContent(ScreenManager screenmanager)
        {
            mScreenManager = screenmanager;

            // load sky texture
            mSkyTexture = mScreenManager.Content.Load<Texture2D>("./texture/menu2/background_sky");

            // load building texture
            mBuildingTexture = mScreenManager.Content.Load<Texture2D>("./texture/caravan/background/arena_1_bg");

            // load moon texture
            mMoonTexture = mScreenManager.Content.Load<Texture2D>("./texture/caravan/background/moon");

            // load cloud texture
            mCloudTexture = mScreenManager.Content.Load<Texture2D>("./texture/background/clouds");

            // load house texture
            mHouseTexture = mScreenManager.Content.Load<Texture2D>("./texture/caravan/background/big_top_cityscape_2");

            // load grass texture
            mGrassTexture = mScreenManager.Content.Load<Texture2D>("./texture/caravan/road/grass");
        }

        public void Update(Boolean FadingOut)
        {
            // timer
            mTimeDelay = mTimeDelay + 10;
            if (FadingOut)
            {
                // While fading out, the counter wraps after 1150, which restarts the tween.
                if (mTimeDelay > 1150)
                {
                    mTimeDelay = 0;
                }
                // The change of 495 is the distance between the heights -50 and -545, so the moon
                // is moved from -50 back toward -545.
                mMoon.Y = -50 - MotionTweener.EaseInBack(mTimeDelay, 0, (545 - 50), 1150);
            }
            else
            {
                // For the first 750 counter units (75 updates), the moon eases from -545 toward
                // -50. After that, it bobs two pixels around -50. For example, a counter of 900
                // gives sin(450°) = 1, so the moon is at -48.
                if (mTimeDelay <= 750) mMoon.Y = -545 + MotionTweener.EaseOutBack(mTimeDelay, 0, (545 - 50), 750);
                else
                {
                    mMoon.Y = -50 + Utility.SinDegrees(mTimeDelay * 0.5f) * 2.0f;
                }
            }
            

            // update sky
            mSkyDisplacement.X -= 0.02f;
            // At 0.02 per update, the sky wraps after 64000 updates.
            if (mSkyDisplacement.X <= -1280.0f) { mSkyDisplacement.X = 0.0f; }

            // update building
            mBuildingDisplacement.X -= 0.20f;
            // The building wraps at -2560, twice the other layers' limit. Starting from -600, the
            // first wrap comes after 9800 updates.
            if (mBuildingDisplacement.X <= -2560.0f) { mBuildingDisplacement.X = 0.0f; }

             // update grass
            mGrassDisplacement.X -= 0.60f;
            // At 0.6 per update, the grass wraps after about 2134 updates, the fastest of the
            // layers.
            if (mGrassDisplacement.X <= -1280.0f) { mGrassDisplacement.X = 0.0f; }

            // update house
            mHousesDisplacement.X -= 0.30f;
            // At 0.3 per update, the houses wrap after about 4267 updates.
            if (mHousesDisplacement.X <= -1280.0f) { mHousesDisplacement.X = 0.0f; }
        }

        public void Draw(Color tColor)
        {
            // Darker grey tint for the grass that keeps the caller's alpha, so the grass fades
            // together with the other layers.
            Color tColor2 = new Color(100, 100, 100, (int)(tColor.A));

            // Draw sky
            mScreenManager.SpriteBatch.Draw(mSkyTexture, mSky1 + mSkyDisplacement, tColor);
            mScreenManager.SpriteBatch.Draw(mSkyTexture, mSky2 + mSkyDisplacement, tColor);

            // draw moon
            mScreenManager.SpriteBatch.Draw(mMoonTexture, mMoon, null, tColor, 0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);

            // draw clouds
            mScreenManager.SpriteBatch.Draw(mCloudTexture, mCloud1, tColor);
            // The second cloud is drawn flipped horizontally at x 400, so it appears mirrored next
            // to the first.
            mScreenManager.SpriteBatch.Draw(mCloudTexture, mCloud2, null, tColor, 0f, Vector2.Zero, 1.0f, SpriteEffects.FlipHorizontally, 0.0f);

            // draw building
            mScreenManager.SpriteBatch.Draw(mBuildingTexture, mBuilding + mBuildingDisplacement, tColor);

            // draw house
            mScreenManager.SpriteBatch.Draw(mHouseTexture, mHouses1 + mHousesDisplacement, tColor);
            mScreenManager.SpriteBatch.Draw(mHouseTexture, mHouses2 + mHousesDisplacement, tColor);

            // draw grass
            mScreenManager.SpriteBatch.Draw(mGrassTexture, mGrass1 + mGrassDisplacement, tColor2);
            mScreenManager.SpriteBatch.Draw(mGrassTexture, mGrass2 + mGrassDisplacement, tColor2);
        }
    }
}
