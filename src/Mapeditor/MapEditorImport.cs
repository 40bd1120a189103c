using System;
using System.Xml;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using BRABEDOR.Gameplay;
using BRABEDOR.Framework;
using static BRABEDOR.Framework.PhysicsHelper;
using BRABEDOR.Screens;

namespace BRABEDOR.Mapeditor
{
	/// <summary>
	/// Loads a map file into the current screen, reading the objective, theme and size, and
	/// entities from the root "Map" element's children in document order.
	/// </summary>
	public static class MapEditorImport
	{
        private const string mBlankMap = @"./Content/xml/map/blankMap.xml";

		private static GameScreen        mGameScreen;
		private static string            mFilename;
        private static bool              mCustomMapFlag;

        private static int               mMapWidth = 0;
        private static int               mMapHeight = 0;
        private static string            mMapTheme = "";

		private static bool mLoadBlankMap = false;
		private static string mMapName = "NOT SET";
		public static string MapName
		{
			get { return mMapName; }
			set { mMapName = value; }
		}

        public static bool LoadBlankMap
        {
            get { return mLoadBlankMap; }
            set { mLoadBlankMap = value; }
        }

        public static string MapTheme
		{
			get { return mMapTheme; }
			set { mMapTheme = value; }
		}

        public static int MapWidth
		{
			get { return mMapWidth; }
			set { mMapWidth = value; }
		}

        public static int MapHeight
        {
            get { return mMapHeight; }
            set { mMapHeight = value; }
        }

        public static bool CustomMapFlag
        {
            set { mCustomMapFlag = value; }
        }

        //----------------------------------------------------------------------
        // Import Map
        //----------------------------------------------------------------------
        public static void Open(string filename, GameScreen gameScreen)
		{
			mGameScreen = gameScreen;
            mFilename = filename;
            
            XmlDocument xmlDoc = new XmlDocument();

            // The blank-map request is a one-shot flag: it is cleared before the recursive Open so
            // that call takes the normal load path instead of looping.
            if (mLoadBlankMap)
            {
                mLoadBlankMap = false;
                if (mCustomMapFlag)
                    Open(MapEditorImport.mBlankMap, gameScreen);
                else
                {
                    // Remember the requested name because the recursive Open below overwrites
                    // mFilename with the blank template path.
                    string oldMapName = mFilename;

                    // Physics and entities are cleared first because the recursive Open already
                    // spawns the template's objects into the world. Before the first map of the
                    // run there is no simulator yet.
                    if (PhysicsSimulator != null)
                        PhysicsSimulator.Clear();
                    EntitiesManager.ClearAllEntities();

                    MapEditorImport.Open(MapEditorImport.mBlankMap, gameScreen);
                    // Writes the just-loaded template out under the requested name, so the next
                    // load of that name reads a copy of the template.
                    MapEditorExport.SaveAs(oldMapName, "NOT SET");
                    // The recursive Open has already spawned the template's entities.
                    return;
                }
            }
            else
            {
                bool containerOpen = false;
                Stream fileStream = null;
                try 
                {
                    string filePath;
                    if (mCustomMapFlag)
                    {
                        // For custom maps the filename is used as given and the storage container
                        // is opened around the read; it is closed only when the open succeeded.
                        containerOpen = DashBoard.Instance.OpenContainer();
                        filePath = mFilename;
                    }
                    else
                        filePath = Path.Combine(StorageContainer.TitleLocation, mFilename);
                    
                    fileStream = File.Open(filePath, FileMode.Open, FileAccess.Read);
                    XmlReader xmlReader = XmlReader.Create(fileStream);

                    xmlDoc.Load(xmlReader);

                    // On this path the stream and container are closed here; if Load throws, the
                    // catch below closes them.
                    fileStream.Flush();
                    fileStream.Close();
                    fileStream.Dispose();

                    if (mCustomMapFlag)
                    {
                        if (containerOpen)
                            DashBoard.Instance.CloseContainer();
                    }
                } 
                catch (Exception)
                {
                    if (fileStream != null)
                        fileStream.Close();
                    if (containerOpen)
                        DashBoard.Instance.CloseContainer();

                    // Any failure to open or parse the file, such as a missing map, falls back to
                    // the blank template, the same as an explicit blank-map request; the template
                    // is saved under the name only when no file of that name exists.
                    if (mCustomMapFlag)
                        Open(MapEditorImport.mBlankMap, gameScreen);
                    else
                    {
                        string oldMapName = mFilename;

                        if (PhysicsSimulator != null)
                            PhysicsSimulator.Clear();
                        EntitiesManager.ClearAllEntities();

                        MapEditorImport.Open(MapEditorImport.mBlankMap, gameScreen);
                        if (!File.Exists(oldMapName))
                            MapEditorExport.SaveAs(oldMapName, "NOT SET");
                        return;
                    }
                }
            }

            // Only a top-level element named "Map" is read; the XML declaration and any other
            // top-level nodes are skipped.
            foreach (XmlNode xNode in xmlDoc)
            {
                if (xNode.Name == "Map")
                {
                    foreach (XmlNode xChildNode in xNode.ChildNodes)
                    {
                        switch (xChildNode.Name)
                        {
                            // Read in Objective
                            case "GameObjectives":
                                ReadInObjective(xChildNode);
                                break;

                            case "Theme":
                                ReadInLevelDatas(xChildNode);
                                break;

                            // Read in entity
                            case "Entity":
                                ReadInEntity(xChildNode);
                                break;

                            default:
                                break;
                        }
                    }
                }
            }
		}

		// Read In Objective
        //----------------------------------------------------------------------
        /// <summary>
        /// Read in the target time of the level
        /// </summary>  
        /// <param name="xmlNode">XmlNode that contain Objective "TargetTime" Data</param>
        //----------------------------------------------------------------------
		private static void ReadInObjective(XmlNode xmlNode)
		{
			// A missing TargetTime attribute leaves the target at 0; a negative or non-numeric
			// value makes Convert.ToUInt32 throw.
			uint targetTime = 0;
			foreach (XmlAttribute attribute in xmlNode.Attributes)
			{
				// Target Time
				if (attribute.Name == "TargetTime")
					targetTime = Convert.ToUInt32(attribute.Value);
			}

			// The second ShowTimeMode argument is true only inside the map editor. On any other
			// screen type no game mode is set.
			if (mGameScreen is SingleGamePlayScreen)
                GamePlayManager.Instance.SetGameMode(GameModeType.SHOWTIME, new ShowTimeMode(targetTime, false));
			else if (mGameScreen is MapEditorScreen)
				GamePlayManager.Instance.SetGameMode(GameModeType.SHOWTIME, new ShowTimeMode(targetTime, true));
		}

		// Read In Level Datas
        //----------------------------------------------------------------------
        /// <summary>
        /// Read in all the level data for the game's map
        /// </summary>
        /// <param name="xmlNode">XmlNode that contain the theme name and map size</param>
        //----------------------------------------------------------------------
        private static void ReadInLevelDatas(XmlNode xmlNode) 
		{
            // Defaults apply when the Theme node omits an attribute, giving a 1280 by 4096 map
            // with the "default" theme.
            string theme = "default";
            int mapWidth = 1280;
            int mapHeight = 4096;

			foreach (XmlAttribute attribute in xmlNode.Attributes)
			{
				if (attribute.Name == "Name")
				{
					theme = attribute.Value;
					// A theme, width or height set beforehand through the public properties
					// overrides the file's value once and is then reset. For example, MapWidth =
					// 2560 makes this load 2560 wide and later loads read the file again.
					if (mMapTheme != "")
					{
						theme = mMapTheme;
						mMapTheme = "";
					}
				}
				if (attribute.Name == "MapWidth")
				{
					mapWidth = Convert.ToInt32(attribute.Value);
					// The override is applied only when the attribute is present in the file;
					// without it the default is used and the override stays pending.
					if (mMapWidth > 0)
					{
						mapWidth = mMapWidth;
						mMapWidth = 0;
					}
				}
				if (attribute.Name == "MapHeight")
				{
					mapHeight = Convert.ToInt32(attribute.Value);
					if (mMapHeight > 0)
					{
						mapHeight = mMapHeight;
						mMapHeight = 0;
					}
				}
			}

            //let the spatial grid fit the map exactly, so that there are no extra cells
            SpatialGrid.Instance.CreateGrid(mapWidth, mapHeight);
			// The grid, physics world and theme all receive the same final size, so they stay in
			// step. The vector passed to physics has only a Y component of 580.
			PhysicsHelper.InitPhysics(new Vector2(0, 580), mapWidth, mapHeight);
            ThemeManager.Instance.SetTheme(theme, mapWidth, mapHeight);
		}

        //----------------------------------------------------------------------
        /// <summary>
        /// Read in all the entity for the game's map
        /// </summary>
        /// <param name="xnode">XmlNode that contain the entity data</param>
        //----------------------------------------------------------------------
        private static void ReadInEntity(XmlNode xnode) 
		{
            // The Name attribute must exist; if it is absent the indexer returns null and the
            // access throws.
            Entity entity = null;

			// Read Props
			string attVal = xnode.Attributes["Name"].Value;

			// Unrecognized names leave entity null and the node is silently skipped.
			if (attVal == "BRABEDOR.Indicator")
				entity = new Indicator(new PropsData(xnode));
			else if (attVal == "BRABEDOR.GoldenIndicator")
				entity = new GoldenIndicator(new PropsData(xnode));
			else if (attVal == "BRABEDOR.BrickCurveRespawn")
				entity = new BrickCurveRespawn(new PropsData(xnode));

			else if (attVal == "BRABEDOR.BrickHard")
				entity = new BrickHard(new PropsData(xnode));
			else if (attVal == "BRABEDOR.BrickStraightHard")
				entity = new BrickStraightHard(new PropsData(xnode));
			else if (attVal == "BRABEDOR.BrickStraightRespawn")
				entity = new BrickStraightRespawn(new PropsData(xnode));
			else if (attVal == "BRABEDOR.BrickAcceleratorHard")
				entity = new BrickAcceleratorHard(new PropsData(xnode));
			else if (attVal == "BRABEDOR.BrickWallJump")
				entity = new BrickWallJump(new PropsData(xnode));
			else if (attVal == "BRABEDOR.Bumper")
				entity = new Bumper(new BumperData(xnode));
			else if (attVal == "BRABEDOR.Cannon")
				entity = new Cannon(new PropsData(xnode));
			else if (attVal == "BRABEDOR.Grabber")
				entity = new Grabber(new GrabberData(xnode));

			else if (attVal == "BRABEDOR.Wall0")
				entity = new Wall0(new PropsData(xnode));
			else if (attVal == "BRABEDOR.Wall1")
				entity = new Wall1(new PropsData(xnode));
			else if (attVal == "BRABEDOR.Wall2")
				entity = new Wall2(new PropsData(xnode));
			else if (attVal == "BRABEDOR.Wall3")
				entity = new Wall3(new PropsData(xnode));
			else if (attVal == "BRABEDOR.Wall4")
				entity = new Wall4(new PropsData(xnode));
			else if (attVal == "BRABEDOR.WallBridge")
				entity = new WallBridge(new PropsData(xnode));

			else if (attVal == "BRABEDOR.Collectable")
                entity = new Collectable(new PropsData(xnode));
            else if (attVal == "BRABEDOR.CollectableHealth")
                entity = new CollectableHealth(new PropsData(xnode));
            else if (attVal == "BRABEDOR.CollectableStar")
                entity = new CollectableStar(new PropsData(xnode));
            else if (attVal == "BRABEDOR.MissileLauncher")
                entity = new MissileLauncher(new PropsData(xnode));
            else if (attVal == "BRABEDOR.GoalPost")
                entity = new GoalPost(new PropsData(xnode));

            else if (attVal == "BRABEDOR.FireHazardClockWise")
                entity = new FireHazardClockWise(new HazardData(xnode));
            else if (attVal == "BRABEDOR.FireHazardAntiClock")
                entity = new FireHazardAntiClock(new HazardData(xnode));
            else if (attVal == "BRABEDOR.ElectricHazard")
                entity = new ElectricHazard(new HazardData(xnode));

            else if (attVal == "BRABEDOR.ZoomCameraIn")
                entity = new ZoomCameraIn(new PropsData(xnode));
            else if (attVal == "BRABEDOR.ZoomCameraOut")
                entity = new ZoomCameraOut(new PropsData(xnode));


            // Add into list
            if (entity != null) {
                // if map editor, then add in created list
                if (mGameScreen is MapEditorScreen)
                    MapEditorFunc.CreatedList.Add(entity);

                // An entity that is neither Props nor Hazard is not given to the EntitiesManager,
                // though in the editor it still goes into CreatedList.
                if (entity is Props)
                    EntitiesManager.AddProp((Props)entity);
                else if (entity is Hazard)
                    EntitiesManager.AddHazards((Hazard)entity);
            }
		}
	}
}
