using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BRABEDOR.Screens;

namespace BRABEDOR
{
    // A singleton class that scrolls and draws the road the caravan
    // rolls on in the main menu, in front of the caravan
    public class CaravanRoad
    {
        private static CaravanRoad mInstance = null;

        private ScreenManager mScreenManager;

        private Texture2D mRoadTexture;

        /// <summary>
        /// The road sits on the bottom edge of the 720 high screen.
        /// </summary>
        private const float mScreenHeight = 720.0f;

        /// <summary>
        /// The nearest layer, so it scrolls faster than the grass (0.6 per update): about the
        /// ground speed of the caravan wheels, which turn one degree per update.
        /// </summary>
        private const float mScrollSpeed = 1.0f;

        // Two copies one texture width apart, sharing one displacement.
        private Vector2 mRoad1;
        private Vector2 mRoad2;
        private Vector2 mRoadDisplacement;

        #region Singleton
        public static CaravanRoad Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new CaravanRoad();
                }

                return mInstance;
            }
        }
        #endregion

        /// <summary>
        /// Textures are not loaded here; LoadGraphicContent must run before Update and Draw.
        /// </summary>
        private CaravanRoad()
        {
            mRoadDisplacement = Vector2.Zero;
        }

        /// <summary>
        /// Loads the road and lines its two copies up along the bottom of the screen.
        /// </summary>
        public void LoadGraphicContent(ScreenManager screenmanager)
        {
            mScreenManager = screenmanager;

            mRoadTexture = mScreenManager.Content.Load<Texture2D>("./texture/caravan/road/road");

            mRoad1 = new Vector2(0.0f, mScreenHeight - mRoadTexture.Height);
            mRoad2 = new Vector2(mRoadTexture.Width, mScreenHeight - mRoadTexture.Height);
        }

        /// <summary>
        /// Scrolls the road left; after one texture width the first copy is where the second
        /// began, so the jump back to 0 is not visible.
        /// </summary>
        public void Update()
        {
            mRoadDisplacement.X -= mScrollSpeed;
            if (mRoadDisplacement.X <= -mRoadTexture.Width) { mRoadDisplacement.X = 0.0f; }
        }

        /// <summary>
        /// Must be called inside an open SpriteBatch Begin/End, after the caravan so the road
        /// covers the bottom of its wheels.
        /// </summary>
        public void Draw(Color tColor)
        {
            mScreenManager.SpriteBatch.Draw(mRoadTexture, mRoad1 + mRoadDisplacement, tColor);
            mScreenManager.SpriteBatch.Draw(mRoadTexture, mRoad2 + mRoadDisplacement, tColor);
        }
    }
}
