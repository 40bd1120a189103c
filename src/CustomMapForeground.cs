/*
 * Draws a two-tile road with a grass strip above it and bobs the grass up and down. One lazily
 * created instance is shared. LoadGraphicContent must run before Draw, because Draw uses the
 * stored ScreenManager's SpriteBatch, which the caller must already have begun. Update advances a
 * counter that drives the grass offset.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BRABEDOR.Screens;
using BRABEDOR.Framework;

namespace BRABEDOR
{
    public class CustomMapforeground
    {
        /// <summary>
        /// Created on first access to Instance and then kept, so positions and animation state
        /// carry over between uses.
        /// </summary>
        static CustomMapforeground mInstance = null;

        private ScreenManager mScreenManager;

        // Load Textures
        private Texture2D mRoad;
        private Texture2D mGrass;

        // Animation variables
        private float mTime;

        // For the road to be drawn
        private Vector2 mRoadPos1;
        /// <summary>
        /// The second tile sits 640 pixels right of the first at the same height, so the two copies
        /// are drawn side by side.
        /// </summary>
        private Vector2 mRoadPos2;
        private float mRoadScaleFactor;

        // For the grass to be drawn and animated
        private Vector2 mGrassPos1;
        private Vector2 mGrassPos2;
        private float mGrassScaleFactor;
        private Vector2 mGrassAnimationOffset;

        private CustomMapforeground()
        {
            Init();
        }

        public static CustomMapforeground Instance
        {
            get
            {
                if (mInstance == null)
                    mInstance = new CustomMapforeground();
                return mInstance;
            }
        }

        private void Init()
        {
            // Variables
            mTime = 0.0f;

            // Init pos
            mRoadPos1 = new Vector2(0.0f, 606.0f);
            mRoadPos2 = new Vector2(640.0f, 606.0f);
            mGrassPos1 = new Vector2(0.0f, 558.0f);
            mGrassPos2 = new Vector2(640.0f, 558.0f);

            // Init scale factors
            mRoadScaleFactor = 0.5f;
            mGrassScaleFactor = 0.5f;

            // Init animation variables
            mGrassAnimationOffset = new Vector2(0.0f, 0.0f);
        }

        /// <summary>
        /// Keeps the ScreenManager for Draw and loads both textures through its content manager.
        /// </summary>
        public void LoadGraphicContent(ScreenManager screenmanager)
        {           
            mScreenManager = screenmanager;
            mRoad = mScreenManager.Content.Load<Texture2D>("./texture/caravan/road/road");
            mGrass = mScreenManager.Content.Load<Texture2D>("./texture/caravan/road/grass");
        }

        public void Update()
        {
            // Grows by a fixed 10 per call, not by elapsed time, so the bob speed follows how
            // often Update is called.
            mTime += 10.0f;

            // The angle grows 0.5 degrees per call, so one full bob takes 720 calls. Adding 1
            // before scaling keeps Y between 0 and 20. For example, at mTime 1800 the angle is 90,
            // the sine is 1, and the grass sits 20 pixels lower.
            mGrassAnimationOffset.Y = (Utility.SinDegrees(mTime * 0.05f) + 1) * 10;
        }

        public void Draw(Color tColor)
        {
            mScreenManager.SpriteBatch.Draw(mRoad, mRoadPos1, null, tColor, 0.0f, Vector2.Zero,
                                            mRoadScaleFactor, SpriteEffects.None, 0.0f);
            mScreenManager.SpriteBatch.Draw(mRoad, mRoadPos2, null, tColor, 0.0f, Vector2.Zero,
                                            mRoadScaleFactor, SpriteEffects.None, 0.0f);

            // The grass is drawn after the road, so with in-order batching it overlaps the road.
            mScreenManager.SpriteBatch.Draw(mGrass, mGrassPos1 + mGrassAnimationOffset, null, tColor, 0.0f, Vector2.Zero,
                                            mGrassScaleFactor, SpriteEffects.None, 0.0f);
            mScreenManager.SpriteBatch.Draw(mGrass, mGrassPos2 + mGrassAnimationOffset, null, tColor, 0.0f, Vector2.Zero,
                                            mGrassScaleFactor, SpriteEffects.None, 0.0f);
        }
    }
}
