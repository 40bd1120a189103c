/*
 * Loads named visual themes from an XML file and draws the chosen one's background and curtains
 * around the play area. It also builds the wall column on each side of the map. Init must be
 * called once before anything else: it parses every themeset, loading its textures through the
 * content manager, and stores the sets by name. SetTheme then picks a set, records the map size
 * and runs CreateForeground. CreateForeground adds wall and invisible-wall entities and fills in
 * the set's background positions. Each frame, Update moves the curtain alphas toward their
 * targets, and DrawBackground and DrawForeground render the current set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using BRABEDOR.Screens;

namespace BRABEDOR.Framework
{
    /// <summary>
    /// Single shared instance reached through Instance; the private constructor means no other
    /// instance can be made. Every member except Init reads mCurrentThemeSet, so these members
    /// throw until SetTheme has succeeded.
    /// </summary>
    public class ThemeManager
    {
        /// <summary>
        /// Per-theme data. Textures and wall data are filled once by ReadInThemeSet; the positions,
        /// scale and alphas are written by CreateForeground and Update. Each theme has one
        /// instance, which stays in the dictionary and is changed in place.
        /// </summary>
        protected class ThemeSet
        {
            public string mTheme;
            public Texture2D mBackground;
            public Texture2D mMoon;
            public Texture2D mBlackHole;
            public Texture2D mNebula;
            public Texture2D mStadium;
            public Texture2D mClouds;
            public Texture2D mCurtain;

            public WallData mBridge;
            public List<WallData> mWallData;

            public Vector2 mMoonPosition;
            public Vector2 mBlackHolePosition;
            public Vector2 mBlackHoleScale;
            public Vector2 mNebulaPosition;
            public Vector2 mNebulaPosition2;
            public Vector2 mCloudLeftPos;
            public Vector2 mCloudRightPos;
            public Vector2 mCurtainLeftPos;
            public Vector2 mCurtainRightPos;
            /// <summary>
            /// Curtain opacities in the range 0.5 to 1.0, kept there by the clamps in Update.
            /// </summary>
            public float mCurtainLeftAlpha;
            public float mCurtainRightAlpha;
            /// <summary>
            /// Top-centre of the stadium texture, so each stadium tile is centred horizontally on
            /// its draw position.
            /// </summary>
            public Vector2 mStadiumOrigin;
        }

        /// <summary>
        /// Alpha change per unit of dt in Update; with dt of 16 this is 0.016 per call.
        /// </summary>
        private const float mFadeSpeed = 0.001f;
        /// <summary>
        /// Extra scale applied after the camera matrix when tiling the background, so tiles appear
        /// at half size on screen.
        /// </summary>
        private const float mBgScale = 0.5f;


        /// <summary>
        /// Created lazily on first read of Instance.
        /// </summary>
        private static ThemeManager mInstance = null;
        /// <summary>
        /// Set only after a full successful load; a later Init call then does nothing, even with a
        /// different file.
        /// </summary>
        private bool mInit;
        private ContentManager mContentManager;
        private ThemeSet mCurrentThemeSet;
        /// <summary>
        /// Theme name to set, filled by Init and looked up by SetTheme.
        /// </summary>
        private Dictionary<string, ThemeSet> mThemeSets;
        /// <summary>
        /// Map size in world units, stored by SetTheme and used by the layout, the curtain tests
        /// and the stadium and background placement.
        /// </summary>
        private int mMapWidth;
        private int mMapHeight;
        /// <summary>
        /// Recomputed on every Update from the character position; true means that curtain fades
        /// toward half opacity.
        /// </summary>
        private bool mFadeLeftCurtain;
        private bool mFadeRightCurtain;

        #region Properties

        /// <summary>
        /// Returns the one instance, constructing it on the first call.
        /// </summary>
        public static ThemeManager Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new ThemeManager();
                }
                return mInstance;
            }
        }

        /// <summary>
        /// Reads the name of the current set, so it throws before a successful SetTheme.
        /// </summary>
        public string Theme
        {
            get
            {
                return this.mCurrentThemeSet.mTheme;
            }
        }

        public int MapWidth
        {
            get
            {
                return this.mMapWidth;
            }
        }

        public int MapHeight
        {
            get
            {
                return this.mMapHeight;
            }
        }

        #endregion

        #region Initialiser + Public Methods

        /// <summary>
        /// Private so that the class can only be reached through Instance.
        /// </summary>
        private ThemeManager()
        {

        }

        /// <summary>
        /// Parses the theme file and loads every texture it names. This must run before SetTheme,
        /// because SetTheme reads mThemeSets.
        /// </summary>
        public void Init(string filename, ContentManager contentManager)
        {
            // A repeated call returns at once; the first file loaded stays in effect.
            if (!mInit)
            {
                mContentManager = contentManager;

                // Load all themes from xml
                mThemeSets = new Dictionary<string, ThemeSet>();
                ThemeSet currTheme = null;
                XmlDocument doc = new XmlDocument();
                // A missing file or malformed XML throws here, before mInit is set, so a later
                // call tries the whole load again.
                doc.Load(filename);
                // Enumerating an XmlDocument visits its top-level nodes; only an element named
                // themes is read, and other children are skipped.
                foreach (XmlNode mainnode in doc)
                {
                    if (mainnode.Name == "themes")
                    {
                        foreach (XmlNode themenode in mainnode.ChildNodes)
                        {
                            if (themenode.Name == "themeset")
                            {
                                currTheme = ReadInThemeSet(themenode);
                                // Dictionary.Add throws ArgumentException on a duplicate theme
                                // name and ArgumentNullException when the themeset had no name
                                // attribute.
                                mThemeSets.Add(currTheme.mTheme, currTheme);
                            }
                        }
                    }
                }

                // Marks the load as done so that later calls are ignored.
                mInit = true;
            }
        }

        /// <summary>
        /// Makes a loaded theme current for a map of the given size, then lays out its walls and
        /// background. Each call adds a fresh set of wall entities.
        /// </summary>
        public void SetTheme(string theme, int width, int height)
        {
            // TryGetValue writes the found set, or null on a miss, straight into mCurrentThemeSet,
            // so a failed lookup also clears the current theme before the exception.
            if (mThemeSets.TryGetValue(theme, out mCurrentThemeSet))
            {
                mMapWidth = width;
                mMapHeight = height;
                // Runs after the map size is stored, because the layout and the positions it
                // computes depend on mMapWidth and mMapHeight.
                CreateForeground();
            }
            else
            {
                throw new NotSupportedException("Theme does not exist");
            }
        }

        /// <summary>
        /// Index order is the order of foreground elements in the XML. An index at or past the end
        /// gives null, and the two offset getters below give 0.
        /// </summary>
        public Texture2D GetWallTexture(int index)
        {
            if(index < this.mCurrentThemeSet.mWallData.Count)
            {
                return this.mCurrentThemeSet.mWallData[index].Texture;
            }
            return null;
        }

        public float GetWallUpperOffset(int index)
        {
            if(index < this.mCurrentThemeSet.mWallData.Count)
            {
                return this.mCurrentThemeSet.mWallData[index].UpperOffset;
            }
            return 0.0f;
        }

        public float GetWallLowerOffset(int index)
        {
            if (index < this.mCurrentThemeSet.mWallData.Count)
            {
                return this.mCurrentThemeSet.mWallData[index].LowerOffset;
            }
            return 0.0f;
        }

        /// <summary>
        /// Returns the shared WallData object itself, so changes made by a caller affect the stored
        /// theme.
        /// </summary>
        public WallData GetWallData(int index)
        {
            if (index < this.mCurrentThemeSet.mWallData.Count)
            {
                return this.mCurrentThemeSet.mWallData[index];
            }
            return null;
        }

        /// <summary>
        /// Null when the current theme had no bridge element.
        /// </summary>
        public WallData GetBridgeData()
        {
            return this.mCurrentThemeSet.mBridge;
        }

        /// <summary>
        /// Fades a curtain toward half opacity while the character is inside its corner region, and
        /// back toward full opacity otherwise.
        /// </summary>
        public void Update(float dt, Vector2 characterPos)
        {
            // The left region spans x from 0 to the curtain width and y from 0 to 260 above the
            // curtain's bottom edge; for a curtain of 400 by 900 this is x below 400 and y below
            // 640.
            if (characterPos.X < this.mCurrentThemeSet.mCurtain.Width && characterPos.Y < this.mCurrentThemeSet.mCurtain.Height - 260)
            {
                mFadeLeftCurtain = true;
            }
            else
            {
                mFadeLeftCurtain = false;
            }

            // The mirror region on the right side, x greater than MapWidth minus the curtain
            // width, using the same height limit.
            if (characterPos.X > this.MapWidth - this.mCurrentThemeSet.mCurtain.Width && characterPos.Y < this.mCurrentThemeSet.mCurtain.Height - 260)
            {
                mFadeRightCurtain = true;
            }
            else
            {
                mFadeRightCurtain = false;
            }

            // Linear fade clamped to [0.5, 1.0]. With dt of 16, alpha falls 0.016 per call and
            // takes about 32 calls to go from 1.0 to 0.5.
            if (mFadeLeftCurtain)
            {
                this.mCurrentThemeSet.mCurtainLeftAlpha -= mFadeSpeed * dt;
                this.mCurrentThemeSet.mCurtainLeftAlpha = Math.Max(0.5f, this.mCurrentThemeSet.mCurtainLeftAlpha);
            }
            else
            {
                this.mCurrentThemeSet.mCurtainLeftAlpha += mFadeSpeed * dt;
                this.mCurrentThemeSet.mCurtainLeftAlpha = Math.Min(1.0f, this.mCurrentThemeSet.mCurtainLeftAlpha);
            }

            if (mFadeRightCurtain)
            {
                this.mCurrentThemeSet.mCurtainRightAlpha -= mFadeSpeed * dt;
                this.mCurrentThemeSet.mCurtainRightAlpha = Math.Max(0.5f, this.mCurrentThemeSet.mCurtainRightAlpha);
            }
            else
            {
                this.mCurrentThemeSet.mCurtainRightAlpha += mFadeSpeed * dt;
                this.mCurrentThemeSet.mCurtainRightAlpha = Math.Min(1.0f, this.mCurrentThemeSet.mCurtainRightAlpha);
            }
        }

        
        /// <summary>
        /// Draws the tiled background in its own half-scaled batch, then the sky objects, clouds
        /// and stadium in a second batch that uses the plain camera matrix. Both batches use
        /// Deferred sorting, so later Draw calls appear on top of earlier ones.
        /// </summary>
        public void DrawBackground(SpriteBatch spriteBatch)
        {
            float sizeX = this.mCurrentThemeSet.mBackground.Width;
            float sizeY = this.mCurrentThemeSet.mBackground.Height;
            // World position of the view's top-left corner: the camera centre minus half the
            // viewport, divided by the zoom.
            Vector2 viewTopLeft = Camera.Instance.Position - Camera.Instance.ViewportMidPoint * (1.0f / Camera.Instance.Scale);
            int startPosX = (int)(viewTopLeft.X / sizeX);
            int startPosY = (int)(viewTopLeft.Y / sizeY);
            // The int cast truncates toward zero, so a negative coordinate needs one more step
            // left. For example, x = -300 with 512-wide tiles gives 0, and the decrement makes it
            // -1, whose tile covers -512 to 0.
            if (viewTopLeft.X < 0)
            {
                startPosX--;
            }
            if (viewTopLeft.Y < 0)
            {
                startPosY--;
            }

            // Viewport size in background-tile space, divided by both the camera scale and
            // mBgScale; a 1280-wide viewport at scale 1 gives 2560.
            float viewWidth = ScreenManager.Instance.GraphicsDevice.Viewport.Width * (1.0f / (Camera.Instance.Scale * mBgScale));
            float viewHeight = ScreenManager.Instance.GraphicsDevice.Viewport.Height * (1.0f / (Camera.Instance.Scale * mBgScale));
            // Column and row counts, each plus one for partial tiles. With viewWidth 2560 and
            // 512-wide tiles, numX is 6, and the inclusive loop below draws 7 columns.
            int numX = (int)(viewWidth / sizeX) + 1;
            int numY = (int)(viewHeight / sizeY) + 1;

            Vector2 drawPos = Vector2.Zero;

            // The scale is applied after the camera transform, halving everything this batch
            // draws.
            Matrix bgMatrix = Camera.Instance.CameraMatrix * Matrix.CreateScale(mBgScale);
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, bgMatrix);

            // Both bounds are inclusive, so numX + 1 columns by numY + 1 rows are drawn, starting
            // one tile left of the view when it is negative.
            for (int i = startPosX; i <= startPosX + numX; i++)
            {
                for (int j = startPosY; j <= startPosY + numY; j++)
                {
                    drawPos.X = i * sizeX;
                    drawPos.Y = j * sizeY;
                    spriteBatch.Draw(this.mCurrentThemeSet.mBackground, drawPos, null, Color.White, 0.0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);   
                }
            }

            spriteBatch.End();

            // The second batch draws in world space with no extra scale.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, Camera.Instance.CameraMatrix);

            // Draw order sets layering: black hole, then moon, then both nebulae, then clouds,
            // then stadium. Positions and the black-hole scale come from CreateForeground, so this
            // needs a prior SetTheme.
            spriteBatch.Draw(this.mCurrentThemeSet.mBlackHole, this.mCurrentThemeSet.mBlackHolePosition, null, Color.White, 0.0f, Vector2.Zero, this.mCurrentThemeSet.mBlackHoleScale, SpriteEffects.None, 0);
            spriteBatch.Draw(this.mCurrentThemeSet.mMoon, this.mCurrentThemeSet.mMoonPosition, null, Color.White, 0.0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
            spriteBatch.Draw(this.mCurrentThemeSet.mNebula, this.mCurrentThemeSet.mNebulaPosition, null, Color.White, 0.0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
            spriteBatch.Draw(this.mCurrentThemeSet.mNebula, this.mCurrentThemeSet.mNebulaPosition2, null, Color.White, 0.0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);

            // Both clouds are drawn at 1.25 times size; the right one is mirrored.
            spriteBatch.Draw(this.mCurrentThemeSet.mClouds, this.mCurrentThemeSet.mCloudLeftPos, null, Color.White, 0.0f, Vector2.Zero, 1.25f, SpriteEffects.None, 0);
            spriteBatch.Draw(this.mCurrentThemeSet.mClouds, this.mCurrentThemeSet.mCloudRightPos, null, Color.White, 0.0f, Vector2.Zero, 1.25f, SpriteEffects.FlipHorizontally, 0);

            // Draw stadium        
            int numRows = 3;
            // Stadium tiles spread outward from the horizontal centre of the map, at half the map
            // width.
            float mapCentreX = this.MapWidth >> 1;
            // Step sizes are smaller than the texture, so adjacent tiles overlap by 30 pixels
            // across and 220 pixels down.
            sizeX = this.mCurrentThemeSet.mStadium.Width - 30;
            sizeY = this.mCurrentThemeSet.mStadium.Height - 220;
            // Enough columns to cover half the map width. With a map 3000 wide and a step of 500,
            // the centre is 1500 and numX is 4.
            numX = (int)(mapCentreX / sizeX) + 1;

            // Draw right
            for (int i = 0; i <= numX; i++)
            {
                // Rows go from the top row (j = 3) to the bottom row, so lower rows are drawn over
                // upper ones. With MapHeight 4000 and a row step of 400, the rows sit at y 2690,
                // 3090 and 3490.
                for(int j = numRows; j > 0; j--)
                {
                    // The right half starts at the map centre (i = 0), so the centre tile is drawn
                    // once here; the left loop starts at -1 to avoid drawing it twice.
                    drawPos.X = mapCentreX + (i * sizeX);
                    drawPos.Y = (this.MapHeight - 110) - (j * sizeY);
                    spriteBatch.Draw(this.mCurrentThemeSet.mStadium, drawPos, null, Color.White, 0.0f, this.mCurrentThemeSet.mStadiumOrigin, Vector2.One, SpriteEffects.None, 0);
                }
            }

            // Draw left
            for (int i = -1; i >= -numX; i--)
            {
                // Mirror of the right-hand loop, placing numX columns to the left of the centre
                // tile.
                for (int j = numRows; j > 0; j--)
                {
                    drawPos.X = mapCentreX + (i * sizeX);
                    drawPos.Y = (this.MapHeight - 110) - (j * sizeY);
                    spriteBatch.Draw(this.mCurrentThemeSet.mStadium, drawPos, null, Color.White, 0.0f, this.mCurrentThemeSet.mStadiumOrigin, Vector2.One, SpriteEffects.None, 0);
                }
            }

            // Ends the world-space batch; DrawForeground does not open one of its own.
            spriteBatch.End();
        }

        /// <summary>
        /// Draws into a batch the caller has already begun. The two curtains share one texture, the
        /// right one mirrored, and each uses the alpha that Update last set.
        /// </summary>
        public void DrawForeground(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(this.mCurrentThemeSet.mCurtain, this.mCurrentThemeSet.mCurtainLeftPos, null, Utility.WhiteAlpha( this.mCurrentThemeSet.mCurtainLeftAlpha ), 0.0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
            spriteBatch.Draw(this.mCurrentThemeSet.mCurtain, this.mCurrentThemeSet.mCurtainRightPos, null, Utility.WhiteAlpha( this.mCurrentThemeSet.mCurtainRightAlpha ), 0.0f, Vector2.Zero, Vector2.One, SpriteEffects.FlipHorizontally, 0);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds one ThemeSet from a themeset element. Textures load as their elements are met.
        /// Each foreground element appends a WallData in document order, which fixes the indexes
        /// used by GetWallData and CreateForeground. Unknown elements and attributes are skipped.
        /// </summary>
        private ThemeSet ReadInThemeSet(XmlNode node)
        {
            ThemeSet themeSet = new ThemeSet();
            themeSet.mWallData = new List<WallData>();

            // Only the first name attribute is taken; without one, mTheme stays null and the Add
            // in Init throws.
            foreach(XmlAttribute attribute in node.Attributes)
            {
                if(attribute.Name == "name")
                {
                    themeSet.mTheme = attribute.Value;
                    break;
                }
            }

            // wallIndex keeps pointing at the latest foreground for the bounding-box pass after
            // the switch.
            int wallIndex = 0;
            int normalIndex = 0, flippedIndex = 0;
            // Two passes per child element: the switch reads the element's own attributes, and the
            // if chain after it reads nested bounding boxes.
            foreach (XmlNode subnode in node.ChildNodes)
            {
                string nodeName = subnode.Name;
                switch (nodeName)
                {
                    case "background":
                        // For single-texture elements, the first texture attribute is used. A
                        // later element of the same name replaces the texture loaded earlier.
                        foreach (XmlAttribute attribute in subnode.Attributes)
                        {
                            if (attribute.Name == "texture")
                            {
                                themeSet.mBackground = mContentManager.Load<Texture2D>(attribute.Value);
                                break;
                            }
                        }
                        break;
                        
                    case "foreground":
                        {
                            // wallIndex is the index of the entry just added. The bounding box pass
                            // below relies on it still pointing at this foreground.
                            themeSet.mWallData.Add(new WallData());
                            wallIndex = themeSet.mWallData.Count - 1;
                                    
                            // initialse BB index
                            normalIndex = 0;  
                            flippedIndex = 0;

                            // initialise collections
                            themeSet.mWallData[wallIndex].BoundingBoxes = new List<WallBB>();
                            themeSet.mWallData[wallIndex].FlipBoundingBoxes = new List<WallBB>();

                            // Unlike the single-texture cases there is no break, so a repeated
                            // attribute overwrites the earlier value.
                            foreach (XmlAttribute attribute in subnode.Attributes)
                            {                            
                                if (attribute.Name == "texture")
                                {
                                    themeSet.mWallData[wallIndex].Texture = mContentManager.Load<Texture2D>(attribute.Value);
                                    themeSet.mWallData[wallIndex].File = attribute.Value;
                                }
                                else if (attribute.Name == "flip")
                                {
                                    // Convert.ToBoolean accepts "true" or "false" in any case and
                                    // throws FormatException for any other text.
                                    themeSet.mWallData[wallIndex].Flip = Convert.ToBoolean(attribute.Value);
                                }
                                else if (attribute.Name == "upperOffset")
                                {
                                    themeSet.mWallData[wallIndex].UpperOffset = Utility.StringToFloat(attribute.Value);
                                }
                                else if (attribute.Name == "lowerOffset")
                                {
                                    themeSet.mWallData[wallIndex].LowerOffset = Utility.StringToFloat(attribute.Value);
                                }
                                else if (attribute.Name == "xOffset")
                                {
                                    themeSet.mWallData[wallIndex].XOffset = Utility.StringToFloat(attribute.Value);
                                }
                            }
                        }
                        break;
                       
                    case "stadium":
                        foreach (XmlAttribute attribute in subnode.Attributes)
                        {
                            if (attribute.Name == "texture")
                            {
                                themeSet.mStadium = mContentManager.Load<Texture2D>(attribute.Value);                       
                                // The origin is half the width across and zero down; the integer
                                // shift rounds an odd width down.
                                themeSet.mStadiumOrigin = new Vector2(themeSet.mStadium.Width >> 1, 0);
                                break;
                            }
                        }
                        break;

                    case "moon":
                        foreach (XmlAttribute attribute in subnode.Attributes)
                        {
                            if (attribute.Name == "texture")
                            {
                                themeSet.mMoon = mContentManager.Load<Texture2D>(attribute.Value);
                                break;
                            }
                        }
                        break;

                    case "nebula":
                        foreach (XmlAttribute attribute in subnode.Attributes)
                        {
                            if (attribute.Name == "texture")
                            {
                                themeSet.mNebula = mContentManager.Load<Texture2D>(attribute.Value);
                                break;
                            }
                        }
                        break;

                    case "blackhole":
                        foreach (XmlAttribute attribute in subnode.Attributes)
                        {
                            if (attribute.Name == "texture")
                            {
                                themeSet.mBlackHole = mContentManager.Load<Texture2D>(attribute.Value);
                                break;
                            }
                        }
                        break;

                    case "cloud":
                        foreach (XmlAttribute attribute in subnode.Attributes)
                        {
                            if (attribute.Name == "texture")
                            {
                                themeSet.mClouds = mContentManager.Load<Texture2D>(attribute.Value);
                                break;
                            }
                        }
                        break;

                    case "curtain":
                        foreach (XmlAttribute attribute in subnode.Attributes)
                        {
                            if (attribute.Name == "texture")
                            {
                                themeSet.mCurtain = mContentManager.Load<Texture2D>(attribute.Value);
                                break;
                            }
                        }
                        break;    

                    case "bridge":
                        // Only one bridge per theme; a second bridge element replaces the first,
                        // boxes included.
                        themeSet.mBridge = new WallData();
                        
                        // initialise BB index
                        normalIndex = 0;  
                        flippedIndex = 0;

                        // initialise collections
                        themeSet.mBridge.BoundingBoxes = new List<WallBB>();
                        themeSet.mBridge.FlipBoundingBoxes = new List<WallBB>();

                        foreach (XmlAttribute attribute in subnode.Attributes)
                        {                            
                            if (attribute.Name == "texture")
                            {
                                themeSet.mBridge.Texture = mContentManager.Load<Texture2D>(attribute.Value);
                                themeSet.mBridge.File = attribute.Value;
                            }
                            else if (attribute.Name == "flip")
                            {
                                themeSet.mBridge.Flip = Convert.ToBoolean(attribute.Value);
                            }
                        }
                        break;               
                }

                // Runs after the switch, so the WallData or bridge and its box lists already exist
                // before boxes are added.
                if (nodeName == "foreground")
                {
                    foreach(XmlNode foregroundChild in subnode.ChildNodes)
                    {
                        XmlNode innerNode = foregroundChild;
                        if(innerNode.Name == "normal")
                        {
                            foreach(XmlNode normalChild in innerNode.ChildNodes)
                            {
                                XmlNode normalNode = normalChild;
                                if (normalNode.Name == "boundingbox")
                                {
                                    // Each boundingbox appends a WallBB and then sets whichever of
                                    // sphere, size and origin it carries; missing attributes keep
                                    // the WallBB defaults.
                                    themeSet.mWallData[wallIndex].BoundingBoxes.Add(new WallBB());
                                    normalIndex = themeSet.mWallData[wallIndex].BoundingBoxes.Count - 1;
                                    foreach (XmlAttribute normalAttribute in normalNode.Attributes)
                                    {
                                        switch (normalAttribute.Name)
                                        {                                            
                                            case "sphere":
                                                themeSet.mWallData[wallIndex].BoundingBoxes[normalIndex].Sphere = Convert.ToBoolean(normalAttribute.Value);
                                                break;

                                            case "size":                                                
                                                themeSet.mWallData[wallIndex].BoundingBoxes[normalIndex].Size = Utility.StringToVec2(normalAttribute.Value);
                                                break;

                                            case "origin":
                                                themeSet.mWallData[wallIndex].BoundingBoxes[normalIndex].Origin = Utility.StringToVec2(normalAttribute.Value);
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                        else if (innerNode.Name == "flip")
                        {
                            foreach (XmlNode flippedChild in innerNode.ChildNodes)
                            {
                                XmlNode flippedNode = flippedChild;
                                if (flippedNode.Name == "boundingbox")
                                {
                                    // Boxes under flip go to a separate list. CreateForeground
                                    // reads the first flip box's origin when placing the
                                    // right-hand column.
                                    themeSet.mWallData[wallIndex].FlipBoundingBoxes.Add(new WallBB());
                                    flippedIndex = themeSet.mWallData[wallIndex].FlipBoundingBoxes.Count - 1;
                                    foreach (XmlAttribute flippedAttribute in flippedNode.Attributes)
                                    {
                                        switch (flippedAttribute.Name)
                                        {
                                            case "sphere":
                                                themeSet.mWallData[wallIndex].FlipBoundingBoxes[flippedIndex].Sphere = Convert.ToBoolean(flippedAttribute.Value);
                                                break;

                                            case "size": 
                                                themeSet.mWallData[wallIndex].FlipBoundingBoxes[flippedIndex].Size = Utility.StringToVec2(flippedAttribute.Value);
                                                break;

                                            case "origin":
                                                themeSet.mWallData[wallIndex].FlipBoundingBoxes[flippedIndex].Origin = Utility.StringToVec2(flippedAttribute.Value);
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (nodeName == "bridge")
                {
                    // Same box parsing as for foregrounds, written into mBridge.
                    foreach(XmlNode bridgeChild in subnode.ChildNodes)
                    {
                        XmlNode innerNode = bridgeChild;
                        if (innerNode.Name == "normal")
                        {
                            foreach (XmlNode normalChild in innerNode.ChildNodes)
                            {
                                XmlNode normalNode = normalChild;
                                if (normalNode.Name == "boundingbox")
                                {
                                    themeSet.mBridge.BoundingBoxes.Add(new WallBB());
                                    normalIndex = themeSet.mBridge.BoundingBoxes.Count - 1;
                                    foreach (XmlAttribute normalAttribute in normalNode.Attributes)
                                    {
                                        switch (normalAttribute.Name)
                                        {
                                            case "sphere":
                                                themeSet.mBridge.BoundingBoxes[normalIndex].Sphere = Convert.ToBoolean(normalAttribute.Value);
                                                break;

                                            case "size":
                                                themeSet.mBridge.BoundingBoxes[normalIndex].Size = Utility.StringToVec2(normalAttribute.Value);
                                                break;

                                            case "origin":
                                                themeSet.mBridge.BoundingBoxes[normalIndex].Origin = Utility.StringToVec2(normalAttribute.Value);
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                        else if (innerNode.Name == "flip")
                        {
                            foreach (XmlNode flippedChild in innerNode.ChildNodes)
                            {
                                XmlNode flippedNode = flippedChild;
                                if (flippedNode.Name == "boundingbox")
                                {
                                    themeSet.mBridge.FlipBoundingBoxes.Add(new WallBB());
                                    flippedIndex = themeSet.mBridge.FlipBoundingBoxes.Count - 1;
                                    foreach (XmlAttribute flippedAttribute in flippedNode.Attributes)
                                    {
                                        switch (flippedAttribute.Name)
                                        {
                                            case "sphere":
                                                themeSet.mBridge.FlipBoundingBoxes[flippedIndex].Sphere = Convert.ToBoolean(flippedAttribute.Value);
                                                break;
                                            case "size":
                                                themeSet.mBridge.FlipBoundingBoxes[flippedIndex].Size = Utility.StringToVec2(flippedAttribute.Value);
                                                break;
                                            case "origin":
                                                themeSet.mBridge.FlipBoundingBoxes[flippedIndex].Origin = Utility.StringToVec2(flippedAttribute.Value);
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return themeSet;
        }

        /// <summary>
        /// Builds a random wall column down each side of the map, topped by wall 4, then adds three
        /// invisible walls and sets the background layout for the current map size. The first
        /// bounding box of walls 0 to 4 is read, and on the right side also the first flip box of
        /// walls 0 to 3.
        /// </summary>
        private void CreateForeground()
        {
            // World y of the capping piece on both sides, and how far each column sits outside the
            // map edge.
            int startY = 1050;
            int spriteOverlap = 100;
            int type;
            // Holds the previous piece type so the same type is never picked twice in a row. It
            // starts at 0, so the first left piece is never type 0, and it is not reset between
            // the two sides.
            int prev = 0;
            int randomCap = 3;
            float leftX;

            // The left column is anchored 100 units left of x = 0.
            leftX = -spriteOverlap;

            // The scan starts under the top piece, which sits at y = startY: startY plus the
            // height of wall 4's first box, minus its lower offset. For example, with a box height
            // of 400 and a lower offset of 50 this gives 1050 + 400 - 50 = 1400. The layout needs
            // at least five foreground entries, and each needs a first bounding box; otherwise
            // GetWallData returns null or the list index throws.
            int posY = startY + (int)this.GetWallData(4).BoundingBoxes[0].Size.Y - (int)this.GetWallData(4).LowerOffset;
            // Pieces are added until the running y passes 500 below the map bottom. Each piece
            // must move posY forward, meaning its box height exceeds the sum of its two offsets,
            // or the loop does not end.
            while (posY < (this.MapHeight + 500))
            {
                type = 0;
                // Draws again until the type differs from the previous piece.
                do
                {
                    type = Utility.RandomInt(randomCap);
                } while (type == prev);
                switch (type)
                {
                    case 0:
                        {
                            // Each case backs up by the upper offset, places the piece, then moves
                            // down by box height minus lower offset. With height 600, upper 40 and
                            // lower 60, posY goes from 1400 to 1360 and then to 1900, a net step
                            // of 500.
                            posY -= (int)GetWallData(0).UpperOffset;
                            // Centre x is the anchor minus XOffset plus half the box width,
                            // corrected by the box origin; centre y is the backed-up posY plus
                            // half the box height minus the origin's y.
                            EntitiesManager.AddMiscEnt(new Wall0(new Vector2(leftX - this.GetWallData(0).XOffset + this.GetWallData(0).BoundingBoxes[0].Size.X * 0.5f - this.GetWallData(0).BoundingBoxes[0].Origin.X, posY + this.GetWallData(0).BoundingBoxes[0].Size.Y * 0.5f - this.GetWallData(0).BoundingBoxes[0].Origin.Y), 
                                Vector2.One, 0.0f));
                            posY += (int)this.GetWallData(0).BoundingBoxes[0].Size.Y - (int)GetWallData(0).LowerOffset;     
                            prev = 0;
                        }
                        break;

                    case 1:
                        {
                            posY -= (int)GetWallData(1).UpperOffset;
                            EntitiesManager.AddMiscEnt(new Wall1(new Vector2(leftX - this.GetWallData(1).XOffset + this.GetWallData(1).BoundingBoxes[0].Size.X * 0.5f - this.GetWallData(1).BoundingBoxes[0].Origin.X, posY + this.GetWallData(1).BoundingBoxes[0].Size.Y * 0.5f - this.GetWallData(1).BoundingBoxes[0].Origin.Y), 
                                Vector2.One, 0.0f));
                            posY += (int)this.GetWallData(1).BoundingBoxes[0].Size.Y - (int)GetWallData(1).LowerOffset;
                            prev = 1;
                        }
                        break;

                    case 2:
                        {
                            posY -= (int)GetWallData(2).UpperOffset;
                            EntitiesManager.AddMiscEnt(new Wall2(new Vector2(leftX - this.GetWallData(2).XOffset + this.GetWallData(2).BoundingBoxes[0].Size.X * 0.5f - this.GetWallData(2).BoundingBoxes[0].Origin.X, posY + this.GetWallData(2).BoundingBoxes[0].Size.Y * 0.5f - this.GetWallData(2).BoundingBoxes[0].Origin.Y), 
                                Vector2.One, 0.0f));
                            posY += (int)this.GetWallData(2).BoundingBoxes[0].Size.Y - (int)GetWallData(2).LowerOffset; 
                            prev = 2;
                        }
                        break;

                    case 3:
                        {
                            posY -= (int)GetWallData(3).UpperOffset;
                            EntitiesManager.AddMiscEnt(new Wall3(new Vector2(leftX - this.GetWallData(3).XOffset + this.GetWallData(3).BoundingBoxes[0].Size.X * 0.5f - this.GetWallData(3).BoundingBoxes[0].Origin.X, posY + this.GetWallData(3).BoundingBoxes[0].Size.Y * 0.5f - this.GetWallData(3).BoundingBoxes[0].Origin.Y), 
                                Vector2.One, 0.0f));
                            posY += (int)this.GetWallData(3).BoundingBoxes[0].Size.Y - (int)GetWallData(3).LowerOffset;
                            prev = 3;
                        }
                        break;
                }
            }           
            // The capping piece 4 is added after the column below it, at y = startY. It is centred
            // by half its texture width rather than by its bounding box.
            EntitiesManager.AddMiscEnt(new Wall4(new Vector2(leftX - this.GetWallData(4).XOffset + (this.GetWallTexture(4).Width >> 1), startY), Vector2.One, 0.0f));
            
            // Opposite Side
            float rightX = this.mMapWidth + spriteOverlap;
            // The right column restarts from the same y just below the cap, so both sides begin
            // level.
            posY = startY + (int)this.GetWallData(4).BoundingBoxes[0].Size.Y - (int)GetWallData(4).LowerOffset;
            while (posY < (this.MapHeight + 500))
            {
                type = 0;
                do
                {
                    type = Utility.RandomInt(randomCap);
                } while (type == prev);
                switch (type)
                {
                    case 0:
                        {
                            posY -= (int)GetWallData(0).UpperOffset;                           
                            // Mirrored placement: XOffset is added and half the width subtracted.
                            // The x correction uses the flip box origin, while the y terms still
                            // use the normal box.
                            EntitiesManager.AddMiscEnt(new Wall0(new Vector2(rightX + GetWallData(0).XOffset - this.GetWallData(0).BoundingBoxes[0].Size.X * 0.5f - this.GetWallData(0).FlipBoundingBoxes[0].Origin.X, posY + this.GetWallData(0).BoundingBoxes[0].Size.Y * 0.5f - this.GetWallData(0).BoundingBoxes[0].Origin.Y), 
                                Vector2.One, 0.0f));
                            posY += (int)this.GetWallData(0).BoundingBoxes[0].Size.Y - (int)GetWallData(0).LowerOffset;
                            prev = 0;
                        }
                        break;

                    case 1:
                        {
                            posY -= (int)GetWallData(1).UpperOffset;
                            EntitiesManager.AddMiscEnt(new Wall1(new Vector2(rightX + GetWallData(1).XOffset - this.GetWallData(1).BoundingBoxes[0].Size.X * 0.5f - this.GetWallData(1).FlipBoundingBoxes[0].Origin.X, posY + this.GetWallData(1).BoundingBoxes[0].Size.Y * 0.5f - this.GetWallData(1).BoundingBoxes[0].Origin.Y), 
                                Vector2.One, 0.0f));
                            posY += (int)this.GetWallData(1).BoundingBoxes[0].Size.Y - (int)GetWallData(1).LowerOffset;
                            prev = 1;
                        }
                        break;

                    case 2:
                        {
                            posY -= (int)GetWallData(2).UpperOffset;
                            EntitiesManager.AddMiscEnt(new Wall2(new Vector2(rightX + GetWallData(2).XOffset - this.GetWallData(2).BoundingBoxes[0].Size.X * 0.5f - this.GetWallData(2).FlipBoundingBoxes[0].Origin.X, posY + this.GetWallData(2).BoundingBoxes[0].Size.Y * 0.5f - this.GetWallData(2).BoundingBoxes[0].Origin.Y), 
                                Vector2.One, 0.0f));
                            posY += (int)this.GetWallData(2).BoundingBoxes[0].Size.Y - (int)GetWallData(2).LowerOffset;
                            prev = 2;
                        }
                        break;

                    case 3:
                        {
                            posY -= (int)GetWallData(3).UpperOffset;
                            EntitiesManager.AddMiscEnt(new Wall3(new Vector2(rightX + GetWallData(3).XOffset - this.GetWallData(3).BoundingBoxes[0].Size.X * 0.5f - this.GetWallData(3).FlipBoundingBoxes[0].Origin.X, posY + this.GetWallData(3).BoundingBoxes[0].Size.Y * 0.5f - this.GetWallData(3).BoundingBoxes[0].Origin.Y), 
                                Vector2.One, 0.0f));
                            posY += (int)this.GetWallData(3).BoundingBoxes[0].Size.Y - (int)GetWallData(3).LowerOffset;
                            prev = 3;
                        }
                        break;
                }
            }
            // Right-hand cap, mirrored from the left one by adding XOffset and subtracting half
            // the texture width.
            EntitiesManager.AddMiscEnt(new Wall4(new Vector2(rightX + GetWallData(4).XOffset - (this.GetWallTexture(4).Width >> 1), startY), Vector2.One, 0.0f));
            
            // Additional Walls
            EntitiesManager.AddMiscEnt(new WallInvis(new Vector2(10, 500), new Vector2(10, 250), 0.0f));
            // Three invisible walls at fixed spots: near x = 10, at the top centre, and near
            // MapWidth - 10. With MapWidth 3000, the top one sits at (1500, 0) with a second
            // vector of (750, 10).
            EntitiesManager.AddMiscEnt(new WallInvis(new Vector2(MapWidth >> 1, 0), new Vector2(MapWidth / 4, 10), 0.0f));
            EntitiesManager.AddMiscEnt(new WallInvis(new Vector2(MapWidth - 10, 500), new Vector2(10, 250), 0.0f));

            // Init background pos and scale
            this.mCurrentThemeSet.mMoonPosition = new Vector2((MapWidth - this.mCurrentThemeSet.mMoon.Width) * 0.5f, 0);
            // The moon is centred across the top of the map; with MapWidth 3000 and a moon 512
            // wide it sits at x 1244. One nebula touches its left edge, and the other sits at the
            // moon's bottom-right corner.
            this.mCurrentThemeSet.mNebulaPosition = this.mCurrentThemeSet.mMoonPosition - new Vector2(this.mCurrentThemeSet.mNebula.Width, 0);
            this.mCurrentThemeSet.mNebulaPosition2 = this.mCurrentThemeSet.mMoonPosition + new Vector2(this.mCurrentThemeSet.mMoon.Width, this.mCurrentThemeSet.mMoon.Height);
            // Stretches the black hole to 1.25 times the map width and the full map height, then
            // places its top-left corner at the map's bottom edge.
            this.mCurrentThemeSet.mBlackHoleScale = new Vector2((float)MapWidth / this.mCurrentThemeSet.mBlackHole.Width * 1.25f, (float)MapHeight / this.mCurrentThemeSet.mBlackHole.Height);
            this.mCurrentThemeSet.mBlackHolePosition = new Vector2(0.0f, MapHeight);
            // Both clouds sit 1500 units above the map bottom. The right one is placed so its
            // right edge falls 460 units inside the map's right edge.
            this.mCurrentThemeSet.mCloudLeftPos = new Vector2(225f, MapHeight - 1500);
            this.mCurrentThemeSet.mCloudRightPos = new Vector2(MapWidth - 460 - this.mCurrentThemeSet.mClouds.Width, MapHeight - 1500);
            this.mCurrentThemeSet.mCurtainLeftPos = new Vector2(0.0f, 0.0f);
            // The curtains cover the top-left and top-right corners, matching the regions tested
            // in Update.
            this.mCurrentThemeSet.mCurtainRightPos = new Vector2(MapWidth - this.mCurrentThemeSet.mCurtain.Width, 0.0f);
            // Alphas are reset because the ThemeSet is shared, so reselecting a theme starts with
            // opaque curtains.
            this.mCurrentThemeSet.mCurtainLeftAlpha = 1.0f;
            this.mCurrentThemeSet.mCurtainRightAlpha = 1.0f;
        }

        #endregion
    }
}
