/*
 * Lazily creates one shared object that draws a layered, animated backdrop: a star tile scrolling
 * upward, a fixed tent image, two nebula sprites, two swaying clouds and three bobbing grass
 * strips. LoadGraphicContent must run before Draw, because Draw uses the stored ScreenManager's
 * SpriteBatch and the loaded textures. Each Update call advances a shared time counter, recomputes
 * the cloud and grass offsets from it, and moves the star tile up with wraparound. Draw issues the
 * sprites from back to front into a SpriteBatch the caller has already begun.
 */
namespace BRABEDOR
{
    using BRABEDOR.Framework;
    using BRABEDOR.Screens;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    public class CustomMapBackgound
    {
        /// <summary>
        /// Holds the single shared object, which is created on the first read of Instance.
        /// </summary>
        private static CustomMapBackgound mInstance;
        private ScreenManager mScreenManager;
        /// <summary>
        /// Grows by 10 on each Update call and feeds both sine-based offsets.
        /// </summary>
        private float mTime;
        private Texture2D mGrass;
        private Texture2D mTent;
        private Texture2D mStarMap;
        private Texture2D mCloud;
        private Texture2D mNebula;
        private Vector2 mGrassPos1;
        private Vector2 mGrassPos2;
        private Vector2 mGrassPos3;
        private Vector2 mTentPos;
        private Vector2 mStarMapPos1;
        private Vector2 mStarMapPos2;
        private Vector2 mCloudPos1;
        private Vector2 mCloudPos2;
        private Vector2 mNebulaPos1;
        private Vector2 mNebulaPos2;
        private float mGrassScaleFactor;
        private float mStarMapScaleFactor;
        private float mCloudScaleFactor;
        private float mNebulaScaleFactor1;
        private float mNebulaScaleFactor2;
        private float mStarMapAnimationSpeed;
        private Vector2 mStarMapAnimationOffset;
        private float mStarMapAnimationLimit;
        private Vector2 mCloudAnimationOffset;
        private Vector2 mGrassAnimationOffset;

        /// <summary>
        /// Only Instance calls this constructor. Init sets the positions here, but the textures
        /// stay unset until LoadGraphicContent runs.
        /// </summary>
        private CustomMapBackgound()
        {
            this.Init();
        }

        public void Draw(Color tColor)
        {
            // Grass uses a fixed grey tint that keeps the caller's alpha, so the grass fades
            // together with the other layers. For example, an alpha of 128 gives
            // (100,100,100,128).
            Color color = new Color(100, 100, 100, (int)(tColor.A));
            // The two star tiles sit 720 units apart vertically and share one offset, so the
            // second tile fills the space the first one vacates as it moves up.
            this.mScreenManager.SpriteBatch.Draw(this.mStarMap, this.mStarMapPos1 + this.mStarMapAnimationOffset, null, tColor, 0f, Vector2.Zero, this.mStarMapScaleFactor, SpriteEffects.None, 0f);
            this.mScreenManager.SpriteBatch.Draw(this.mStarMap, this.mStarMapPos2 + this.mStarMapAnimationOffset, null, tColor, 0f, Vector2.Zero, this.mStarMapScaleFactor, SpriteEffects.None, 0f);
            this.mScreenManager.SpriteBatch.Draw(this.mTent, this.mTentPos, null, tColor, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            this.mScreenManager.SpriteBatch.Draw(this.mNebula, this.mNebulaPos1, null, tColor, 0f, Vector2.Zero, this.mNebulaScaleFactor1, SpriteEffects.None, 0f);
            this.mScreenManager.SpriteBatch.Draw(this.mNebula, this.mNebulaPos2, null, tColor, 0f, Vector2.Zero, this.mNebulaScaleFactor2, SpriteEffects.None, 0f);
            // The first cloud subtracts the offset and the second adds it, so the clouds move
            // apart and back together. The second cloud is also mirrored horizontally.
            this.mScreenManager.SpriteBatch.Draw(this.mCloud, this.mCloudPos1 - this.mCloudAnimationOffset, null, tColor, 0f, Vector2.Zero, this.mCloudScaleFactor, SpriteEffects.None, 0f);
            this.mScreenManager.SpriteBatch.Draw(this.mCloud, this.mCloudPos2 + this.mCloudAnimationOffset, null, tColor, 0f, Vector2.Zero, this.mCloudScaleFactor, SpriteEffects.FlipHorizontally, 0f);
            // The three grass strips sit 640 units apart, at x = -320, 320 and 960, and all bob
            // with the same vertical offset.
            this.mScreenManager.SpriteBatch.Draw(this.mGrass, this.mGrassPos1 + this.mGrassAnimationOffset, null, color, 0f, Vector2.Zero, this.mGrassScaleFactor, SpriteEffects.None, 0f);
            this.mScreenManager.SpriteBatch.Draw(this.mGrass, this.mGrassPos2 + this.mGrassAnimationOffset, null, color, 0f, Vector2.Zero, this.mGrassScaleFactor, SpriteEffects.None, 0f);
            this.mScreenManager.SpriteBatch.Draw(this.mGrass, this.mGrassPos3 + this.mGrassAnimationOffset, null, color, 0f, Vector2.Zero, this.mGrassScaleFactor, SpriteEffects.None, 0f);
        }

        private void Init()
        {
            this.mTime = 0f;
            this.mGrassPos1 = new Vector2(-320f, 500f);
            this.mGrassPos2 = new Vector2(320f, 500f);
            this.mGrassPos3 = new Vector2(960f, 500f);
            this.mGrassScaleFactor = 0.5f;
            this.mTentPos = new Vector2(150f, 105f);
            this.mStarMapPos1 = new Vector2(0f, 0f);
            this.mStarMapPos2 = new Vector2(0f, 720f);
            this.mStarMapScaleFactor = 1.25f;
            this.mStarMapAnimationSpeed = 0.05f;
            this.mStarMapAnimationOffset = new Vector2(0f, 0f);
            // This limit equals the 720-unit gap between the star tiles, so resetting the offset
            // to 0 puts the second tile exactly where the first one started.
            this.mStarMapAnimationLimit = -720f;
            this.mCloudPos1 = new Vector2(50f, 260f);
            this.mCloudPos2 = new Vector2(650f, 260f);
            this.mCloudScaleFactor = 0.6f;
            this.mNebulaPos1 = new Vector2(300f, 200f);
            this.mNebulaPos2 = new Vector2(265f, 50f);
            this.mNebulaScaleFactor1 = 0.5f;
            this.mNebulaScaleFactor2 = 1f;
            this.mGrassAnimationOffset = new Vector2(0f, 0f);
        }

        /// <summary>
        /// Keeps the manager for later Draw calls. Calling this again replaces the loaded textures.
        /// </summary>
        public void LoadGraphicContent(ScreenManager screenmanager)
        {
            this.mScreenManager = screenmanager;
            this.mGrass = this.mScreenManager.Content.Load<Texture2D>("./texture/caravan/road/grass");
            this.mTent = this.mScreenManager.Content.Load<Texture2D>("./texture/caravan/background/arena_1_bg");
            this.mStarMap = this.mScreenManager.Content.Load<Texture2D>("./texture/background/sky_tile");
            this.mCloud = this.mScreenManager.Content.Load<Texture2D>("./texture/background/clouds");
            this.mNebula = this.mScreenManager.Content.Load<Texture2D>("./texture/background/nebula");
        }

        public void Update()
        {
            this.mTime += 10f;
            // At 0.05 units per call, the offset reaches -720 after 14,400 calls and then resets
            // to 0.
            this.mStarMapAnimationOffset.Y -= this.mStarMapAnimationSpeed;
            if (this.mStarMapAnimationOffset.Y <= this.mStarMapAnimationLimit)
            {
                this.mStarMapAnimationOffset.Y = 0f;
            }
            // The angle argument grows by 0.5 per call for the clouds and by 0.25 per call for the
            // grass. Adding 1 before scaling maps a sine in [-1,1] to a cloud offset of 0..40 and
            // a grass offset of 0..20, so neither offset is ever negative.
            this.mCloudAnimationOffset.X = (Utility.SinDegrees(this.mTime * 0.05f) + 1f) * 20f;
            this.mGrassAnimationOffset.Y = (Utility.SinDegrees(this.mTime * 0.025f) + 1f) * 10f;
        }

        public static CustomMapBackgound Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new CustomMapBackgound();
                }
                return mInstance;
            }
        }
    }
}
