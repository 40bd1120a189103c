/*
 * Keeps one shared map-editor cursor. Init places it at the map centre and loads its two textures
 * the first time. MoveCursor shifts the cursor, clamps it inside the map margins and sets Flip by
 * which half of the map it is in. Draw renders the hand cursor or the normal cursor depending on
 * MapEditorInput.SelectionMode. Init must run before Draw, because Draw uses the stored screen's
 * SpriteBatch.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BRABEDOR;
using BRABEDOR.Framework;
using BRABEDOR.Screens;

namespace BRABEDOR.Mapeditor
{
    /// <summary>
    /// Summary description for MapEditorCursor.
    /// </summary>
    public class MapEditorCursor
    {
        /// <summary>
        /// takes care of the texture and position of the cursor
        /// </summary>
        static MapEditorCursor mInstance;

        /// <summary>
        /// Set after the first texture load, so later Init calls only recentre the cursor.
        /// </summary>
        bool mInit;

        GameScreen mGameScreen;
        Texture2D mTexture;
        Vector2 mOrigin;
        /// <summary>
        /// Margin kept between the cursor and every map edge.
        /// </summary>
        int mSafeZone = 150;
        
        Texture2D mHandTexture;
        Vector2 mHandOrigin;

        public bool Flip = false;

        public Vector2 Position = new Vector2(0.0f, 0.0f);
        public static MapEditorCursor Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new MapEditorCursor();
                }
                return mInstance;
            }
        }

        private  MapEditorCursor()
        { 
        }

        public void Init(GameScreen gameScreen)
        {
            mGameScreen = gameScreen;
            // Halves the map size with a shift; a width of 1280 puts X at 640.
            Position.X = ThemeManager.Instance.MapWidth >> 1;
            Position.Y = ThemeManager.Instance.MapHeight >> 1;
            
            if (!mInit)
            {
                mTexture = mGameScreen.ScreenManager.Content.Load<Texture2D>
                    ("./texture/map_hud/map_editor_cursor");               
                // Origins at the texture centres make Position the middle of the drawn cursor.
                mOrigin.X = mTexture.Width >> 1;
                mOrigin.Y = mTexture.Height >> 1;

                mHandTexture = mGameScreen.ScreenManager.Content.Load<Texture2D>
                    ("./texture/interface/handcursor");
                mHandOrigin.X = mHandTexture.Width >> 1;
                mHandOrigin.Y = mHandTexture.Height >> 1;
                mInit = true;
            }
        }

       

        /// <summary>
        /// draw our cursor.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            // Expects the caller to have already begun the SpriteBatch, since no Begin or End is
            // done here.
            if (MapEditorInput.SelectionMode)
            {
                mGameScreen.ScreenManager.SpriteBatch.Draw(mHandTexture, Position, null, Color.White,
                    0.0f, mHandOrigin, 1.0f, SpriteEffects.None, 0.0f);  
            }
            else
            {
                mGameScreen.ScreenManager.SpriteBatch.Draw(mTexture, Position, null, Color.White,
                    0.0f, mOrigin, 1.0f, SpriteEffects.None, 0.0f);  
            }
            
        }

        public void MoveCursor(Vector2 moveVector)
        {
       
            
            Position += moveVector;

            // Clamps each axis to the range from mSafeZone to size minus mSafeZone. With width
            // 1280, an X of 1200 moved by 50 becomes 1250 and is pulled back to 1130.
            if (Position.X <= mSafeZone)
            {
                Position.X = mSafeZone; 
            }
            if (Position.Y >= (ThemeManager.Instance.MapHeight - mSafeZone))
            {
                Position.Y = (ThemeManager.Instance.MapHeight - mSafeZone);
            }
            if (Position.X >= (ThemeManager.Instance.MapWidth - mSafeZone))
            {
                Position.X = (ThemeManager.Instance.MapWidth - mSafeZone);
            }
           
            if (Position.Y <= mSafeZone)
            {
                Position.Y = mSafeZone;
            }



            // Flip is true only strictly right of the horizontal centre: with width 1280, X 641
            // gives true and X 640 gives false.
            if (Position.X > ThemeManager.Instance.MapWidth >>1) 
            {
                Flip = true;
            }
            else
            {
                Flip = false;
            }   
        }




    }
}
