/*
 * Sorts entities into 512 by 512 world-unit tiles so drawing only visits tiles the camera can see.
 * A singleton, created on first use, holds a 3D array of lists indexed by tile X, tile Y and
 * DrawType layer, and an entity that spans several tiles is listed in each. AddToGrid,
 * DeleteFromGrid and ResetDrawFlag do nothing until CreateGrid has built a grid for the map. Each
 * Draw stores the visible tile range, and the next ResetDrawFlag clears IsDrawn over that range.
 * Init only loads the line brush that DrawDebug needs.
 */
using System.Collections.Generic;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.DrawingSystem;
using BRABEDOR.Screens;

namespace BRABEDOR.Framework
{
    public class SpatialGrid
    {
        /// <summary>
        /// Tile size; the bit lengths below must stay log2 of these, because FindTile divides by
        /// shifting (2^9 = 512).
        /// </summary>
        private const float mGridWidth = 512.0f;
        private const float mGridHeight = 512.0f;
        private const int mGridWidthBitLength = 9;
        private const int mGridHeightBitLength = 9;

        private static SpatialGrid mInstance;
        /// <summary>
        /// Static, so the brush is loaded only once even if Init is called again.
        /// </summary>
        private static bool mInit = false;

        private LineBrush mLineBrush;
        private float mMapWidth;
        private float mMapHeight;
        private int mXTiles;
        private int mYTiles;
        /// <summary>
        /// Visible tile range from the latest Draw; ResetDrawFlag walks it on the next frame.
        /// </summary>
        private Vector2 mDrawnLowerTile = Vector2.Zero;
        private Vector2 mDrawnUpperTile = Vector2.Zero;
        /// <summary>
        /// Indexed as [tileX, tileY, (int)DrawType].
        /// </summary>
        private List<Entity>[,,] mSpatialGrid;

        public static SpatialGrid Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new SpatialGrid();
                }
                return mInstance;
            }
        }

        private SpatialGrid()
        {
        }

        public Vector2 DrawnLowerTile
        {
            get { return mDrawnLowerTile; }
        }

        public Vector2 DrawnUpperTile
        {
            get { return mDrawnUpperTile; }
        }

        public List<Entity>[,,] GetSpatialGrid
        {
            get { return mSpatialGrid; }
        }

        public void Init(GraphicsDevice graphicDevice)
        {
            if (!mInit)
            {
                mLineBrush = new LineBrush(5, Color.White);
                mLineBrush.Load(graphicDevice);

                mInit = true;
            }
        }
        /// <summary>
        /// Replaces any earlier grid and adds two extra tiles per axis. Example: a 1000 by 600 map
        /// gives ceil(1.95)+2 = 4 by ceil(1.17)+2 = 4 tiles.
        /// </summary>
        public void CreateGrid(float mapWidth, float mapHeight)
        {
            if (mSpatialGrid != null)
            {
                ClearGrid();
            }

            mMapWidth = mapWidth;
            mMapHeight = mapHeight;
            mXTiles = ((int)Math.Ceiling((mMapWidth / mGridWidth))) + 2;
            mYTiles = ((int)Math.Ceiling((mMapHeight / mGridHeight))) + 2;

            // One list for every tile and every DrawType layer, so no cell is left null.
            mSpatialGrid = new List<Entity>[mXTiles, mYTiles, 4];
            for (int i = 0; i < mXTiles; ++i)
            {
                for (int j = 0; j < mYTiles; ++j)
                {
                    mSpatialGrid[i, j, (int)DrawType.BACK_PROP] = new List<Entity>();
                    mSpatialGrid[i, j, (int)DrawType.MISC_PROP] = new List<Entity>();
                    mSpatialGrid[i, j, (int)DrawType.HAZARD] = new List<Entity>();
                    mSpatialGrid[i, j, (int)DrawType.FRONT_PROP] = new List<Entity>();
                }
            }
        }

        /// <summary>
        /// World bounds are the entity's bound offsets added to its position. Example: position x
        /// 700 with offsets -200 and 330 spans 500 to 1030, which is tiles 0 to 2, so the entity is
        /// listed in three columns.
        /// </summary>
        public void AddToGrid(DrawType type, Entity ent)
        {
            if (mSpatialGrid == null)
            {
                return;
            }

            Vector2 entPosition = ent.Position;
            Vector2 lowerBound = ent.GetLowerBound() + entPosition;
            Vector2 upperBound = ent.GetUpperBound() + entPosition;
            Vector2 lowerTile;
            Vector2 upperTile;


            FindTile(lowerBound, upperBound, out lowerTile, out upperTile);
            // Cleared so a newly added entity is drawn on the next pass even if it was flagged
            // before.
            ent.IsDrawn = false;

            for (int i = (int)lowerTile.X; i <= ((int)upperTile.X); ++i)
            {
                for (int j = (int)lowerTile.Y; j <= ((int)upperTile.Y); ++j)
                {
                    mSpatialGrid[i, j, (int)type].Add(ent);
                }
            }
        }

        /// <summary>
        /// Must be called while the entity still has the position and bounds it had in AddToGrid,
        /// since the cells are worked out again from them. It is removed from all four layers, not
        /// just the one it was added to.
        /// </summary>
        public void DeleteFromGrid(Entity ent)
        {
            if (mSpatialGrid == null)
            {
                return;
            }

            Vector2 entPosition = ent.Position;
            Vector2 lowerBound = ent.GetLowerBound() + entPosition;
            Vector2 upperBound = ent.GetUpperBound() + entPosition;
            Vector2 lowerTile;
            Vector2 upperTile;

            FindTile(lowerBound, upperBound, out lowerTile, out upperTile);
            for (int i = (int)lowerTile.X; i <= ((int)upperTile.X); ++i)
            {
                for (int j = (int)lowerTile.Y; j <= ((int)upperTile.Y); ++j)
                {
                    for (int k = 0; k <= (int)DrawType.FRONT_PROP; ++k)
                    {
                        mSpatialGrid[i, j, k].Remove(ent);
                    }
                }
            }
        }

        /// <summary>
        /// Only covers the tiles that were visible at the last Draw.
        /// </summary>
        public void ResetDrawFlag()
        {
            if (mSpatialGrid == null)
            {
                return;
            }

            List<Entity> entList;
            for (int i = (int)mDrawnLowerTile.X; i <= ((int)mDrawnUpperTile.X); ++i)
            {
                for (int j = (int)mDrawnLowerTile.Y; j <= ((int)mDrawnUpperTile.Y); ++j)
                {
                    for (int k = 0; k <= (int)DrawType.FRONT_PROP; ++k)
                    {
                        entList = mSpatialGrid[i, j, k];
                        foreach (Entity ent in entList)
                        {
                            ent.IsDrawn = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// mXTiles and mYTiles are left as they are; CreateGrid must run again before the grid is
        /// used.
        /// </summary>
        public void ClearGrid()
        {
            for (int i = 0; i < mXTiles; ++i)
            {
                for (int j = 0; j < mYTiles; ++j)
                {
                    for (int k = 0; k <= (int)DrawType.FRONT_PROP; ++k)
                    {
                        mSpatialGrid[i, j, k].Clear();
                    }
                }
            }

            mSpatialGrid = null;
            mDrawnLowerTile = Vector2.Zero;
            mDrawnUpperTile = Vector2.Zero;
        }

        /// <summary>
        /// The visible world rectangle is the camera position plus or minus the viewport half-size
        /// divided by the zoom. Example: half-size (640,360), scale 0.5 and camera at (2000,1000)
        /// give x 720 to 3280 and y 280 to 1720, which is tiles 1 to 6 and 0 to 3 before clamping.
        /// </summary>
        public void Draw(DrawType drawType)
        {
            Vector2 offsetScreenCoor = Camera.Instance.ViewportMidPoint * (1.0f / Camera.Instance.Scale);
            Vector2 viewportLeftTop = new Vector2(Camera.Instance.Position.X - offsetScreenCoor.X, Camera.Instance.Position.Y - offsetScreenCoor.Y);
            Vector2 viewportRightBottom = new Vector2(Camera.Instance.Position.X + offsetScreenCoor.X, Camera.Instance.Position.Y + offsetScreenCoor.Y);

            FindTile(viewportLeftTop, viewportRightBottom, out mDrawnLowerTile, out mDrawnUpperTile);

            if (drawType == DrawType.FRONT_PROP)
            {
                //Search for FrontAndBack Props
                HashSet<Entity> drawnFronts = new HashSet<Entity>();
                for (int i = (int)mDrawnLowerTile.X; i <= ((int)mDrawnUpperTile.X); ++i)
                {
                    for (int j = (int)mDrawnLowerTile.Y; j <= ((int)mDrawnUpperTile.Y); ++j)
                    {
                        // Every entity in the FRONT_PROP layer is cast to FrontandBackProps;
                        // nothing else may be added to that layer. IsDrawn is already set by the
                        // back pass, so the set keeps a ring spanning several visible tiles from
                        // drawing its front once per tile.
                        foreach (FrontandBackProps ent in mSpatialGrid[i, j, (int)drawType])
                        {
                            if (drawnFronts.Add(ent))
                            {
                                ent.DrawFront();
                            }
                        }
                    }
                }
            }
            else
            {
                // The layers share IsDrawn, so an entity listed in several visible tiles, or
                // already drawn by an earlier pass this frame, is drawn only once.
                List<Entity> entList;
                for (int i = (int)mDrawnLowerTile.X; i <= ((int)mDrawnUpperTile.X); ++i)
                {
                    for (int j = (int)mDrawnLowerTile.Y; j <= ((int)mDrawnUpperTile.Y); ++j)
                    {
                        entList = mSpatialGrid[i, j, (int)drawType];
                        foreach (Entity ent in entList)
                        {
                            if (!ent.IsDrawn)
                            {
                                ent.Draw();
                                ent.IsDrawn = true;
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// The float is cut to an int, and shifting right by 9 then divides by 512 and rounds
        /// negatives down; the upper bound gets +1 first. Results are clamped into the grid, so an
        /// entity wholly outside it ends with lower above upper and covers no cell. Example: x from
        /// -2000 to -1000 gives lower -4, clamped to 0, and upper -999&gt;&gt;9 = -2, an empty
        /// range.
        /// </summary>
        private void FindTile(Vector2 lowerBound, Vector2 upperBound, out Vector2 lowerTile, out Vector2 upperTile)
        {
            lowerTile = new Vector2(((int)lowerBound.X >> mGridWidthBitLength), ((int)lowerBound.Y >> mGridHeightBitLength));
            upperTile = new Vector2((((int)upperBound.X + 1) >> mGridWidthBitLength), (((int)upperBound.Y + 1) >> mGridHeightBitLength));

            lowerTile.X = Math.Max(0, lowerTile.X);
            lowerTile.Y = Math.Max(0, lowerTile.Y);
            upperTile.X = Math.Min(mXTiles - 1, upperTile.X);
            upperTile.Y = Math.Min(mYTiles - 1, upperTile.Y);
        }

        /// <summary>
        /// Draws grid lines every 512 units from one tile before the map to one past it. Each cell
        /// is labelled with its tile indices minus one, and the range seen by the last Draw is
        /// printed at the camera position. The text is scaled by 1/zoom. Needs Init to have loaded
        /// the brush.
        /// </summary>
        public void DrawDebug(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < mXTiles; ++i)
            {
                mLineBrush.Draw(spriteBatch, new Vector2((i * mGridWidth), -mGridHeight), new Vector2((i * mGridWidth), mMapHeight + mGridHeight));
            }

            for (int j = 0; j < mYTiles; ++j)
            {
                mLineBrush.Draw(spriteBatch, new Vector2(-mGridWidth, (j * mGridHeight)), new Vector2(mMapWidth + mGridWidth, (j * mGridHeight)));

            }
            for (int i = 0; i < mXTiles; ++i )
            {
                for (int j = 0; j < mYTiles; ++j)
                {
                    spriteBatch.DrawString(ScreenManager.Instance.Font2, "(" + (i-1) + "," + (j-1) + ")", 
                        new Vector2(i * mGridWidth - mGridWidth * 0.5f, j * mGridHeight - mGridHeight * 0.5f), Color.White, 0, Vector2.Zero, 1 / Camera.Instance.Scale, SpriteEffects.None, 0);
                }
            }

            spriteBatch.DrawString(ScreenManager.Instance.Font2, "Looking at: (" + mDrawnLowerTile.X + "," + mDrawnLowerTile.Y + ")("+
                mDrawnUpperTile.X + "," + mDrawnUpperTile.Y + ")", Camera.Instance.Position, Color.White, 0, Vector2.Zero, 1 / Camera.Instance.Scale, SpriteEffects.None, 0);
        }
    }
}
