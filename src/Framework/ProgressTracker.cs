/*
 * Keeps the player's progress in memory and moves it to and from an XML file in the save
 * container. The constructor builds a new player's state and reads each story map file for its
 * targets and counts. Init then replaces that state with the saved file when the file loads
 * cleanly; otherwise it resets to defaults and tries to write them out. Load parses everything
 * into locals and assigns the fields only once the whole file has passed its checks. Save and Load
 * mirror each other attribute for attribute, and achievements, unseen caravan items and caravan
 * parts are kept as bit masks. Star totals, rank and map editor unlocks are worked out from the
 * story level list when they are asked for.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

using Microsoft.Xna.Framework.Storage;
#endregion

namespace BRABEDOR.Framework
{
    /// <summary>
    /// Singleton holding the player's progress: story and custom map records, achievements,
    /// rank, abilities, map editor props and caravan flags. Init loads it from
    /// DashBoard.ProgressFilePath and Save writes all of it back there.
    /// </summary>
    public class ProgressTracker
    {
        #region Constants
        /// <summary>
        /// Story levels 0-8 are arena 1, 9-17 arena 2, 18 and 19 the secret levels.
        /// </summary>
        private const int mTotalLevels = 20;
        /// <summary>
        /// Used both as the count of arena 1 levels in CountArena1Stars and as the first index of
        /// arena 2 in CountArena2Stars.
        /// </summary>
        private const int mArena1Levels = 9;
        /// <summary>
        /// An end index, not a count: arena 2 covers indices 9 to 17, which is nine levels.
        /// </summary>
        private const int mArena2Levels = 18;
        /// <summary>
        /// Number of custom map slots; Load rejects a file whose Custom list has any other count.
        /// </summary>
        private const int mCustomLevels = 8;

        /// <summary>
        /// Story map files, relative to StorageContainer.TitleLocation, are
        /// Content/xml/map/level01.xml to level20.xml.
        /// </summary>
        private const string mStoryMapFormat = "Content/xml/map/level{0:00}.xml";

        /// <summary>
        /// One name per story level, indexed like mStoryInfo; SetDefaults reads it for every index
        /// below mTotalLevels, so it needs at least that many entries.
        /// </summary>
        private static readonly string[] mStoryNames =
        {
            "First Flight", "Big Top Bounce", "Balloon Parade", "Sparks Fly", "Ringmaster's Call",
            "High Wire", "Tumble Town", "Clown Alley", "Lowtown Finale",
            "Incoming!", "Full Throttle", "Lucky Sevens", "Ring of Fire", "Double Down",
            "Jackpot Jump", "Rocket Boost", "High Stakes", "Grand Finale",
            "Hall of Mirrors", "The Last Laugh"
        };

        /// <summary>
        /// Total stars needed for NEWBIE, ACROBAT, GREAT, AWESOME, MAGNIFICENT and LEGEND, the
        /// steps of the rank-up board.
        /// </summary>
        private static readonly int[] mRankStars = { 5, 10, 30, 50, 75, 100 };
        /// <summary>
        /// Matched to mRankStars by index, so both arrays must keep the same length and order;
        /// RefreshRank depends on the thresholds rising.
        /// </summary>
        private static readonly Rank[] mRankSteps =
        {
            Rank.NEWBIE, Rank.ACROBAT, Rank.GREAT, Rank.AWESOME, Rank.MAGNIFICENT, Rank.LEGEND
        };
        #endregion

        #region Variables
        private static ProgressTracker mInstance;

        /// <summary>
        /// Story levels by index 0 to 19; SetDefaults and Load replace the whole list rather than
        /// editing it.
        /// </summary>
        private List<LevelData> mStoryInfo;
        private List<LevelData> mCustomInfo;
        /// <summary>
        /// Bit mask of Achievements values, each member used as its own flag bit.
        /// </summary>
        private int mAchievements;
        /// <summary>
        /// One counter per achievement except NONE, starting at 0; Save writes one Achievement
        /// element per key.
        /// </summary>
        private Dictionary<Achievements, int> mAchievementValues;
        private Rank mRank;
        private int mAbilities;
        private EntityType mMapEditorLastEntity;
        /// <summary>
        /// Bit mask of IsNewCaravanUnlock flags that mark caravan items the player has not yet
        /// seen.
        /// </summary>
        private int mIsNewUnlock;
        /// <summary>
        /// Flags of the caravan parts, read and written through the Wheel to Roof properties.
        /// </summary>
        private CaravanUpgrade mCaravanUpgrade;
        private bool mFirstRun;
        #endregion

        #region Singleton
        public static ProgressTracker Instance
        {
            get
            {
                // The first access runs the constructor, which reads every story map file from
                // disk.
                if (mInstance == null) mInstance = new ProgressTracker();
                return mInstance;
            }
        }

        private ProgressTracker()
        {
            // Fills in a complete new player state, so the properties work before Init has loaded
            // anything.
            SetDefaults();
        }
        #endregion

        #region Properties
        public List<LevelData> StoryInfo
        {
            // Returns the list itself, not a copy; Load and SetDefaults swap in a new list, so a
            // reference kept from before Init no longer tracks the progress.
            get { return mStoryInfo; }
        }

        public List<LevelData> CustomInfo
        {
            get { return mCustomInfo; }
        }

        public int TotalLevels
        {
            get { return mTotalLevels; }
        }

        /// <summary>
        /// Number of levels in arena 1, which starts at level 0.
        /// </summary>
        public int Arena1Levels
        {
            get { return mArena1Levels; }
        }

        /// <summary>
        /// Index one past the last level of arena 2, which starts at Arena1Levels.
        /// </summary>
        public int Arena2Levels
        {
            get { return mArena2Levels; }
        }

        public Rank Rank
        {
            get { return mRank; }
            set { mRank = value; }
        }

        /// <summary>
        /// Bit mask of Abilities.AbilityType values earned in story mode.
        /// </summary>
        public int Abilities
        {
            get { return mAbilities; }
            set { mAbilities = value; }
        }

        /// <summary>
        /// Last prop the map editor may cycle to; the props from BUMPER up to it are unlocked.
        /// </summary>
        public EntityType MapEditorLastEntity
        {
            get { return mMapEditorLastEntity; }
            set { mMapEditorLastEntity = value; }
        }

        /// <summary>
        /// True until the story map tutorial has been shown once.
        /// </summary>
        public bool FirstRun
        {
            get { return mFirstRun; }
            set { mFirstRun = value; }
        }

        public bool Wheel
        {
            // Each caravan property reads or sets one flag of mCaravanUpgrade and leaves the other
            // parts as they are.
            get { return GetCaravanUpgrade(CaravanUpgrade.WHEEL); }
            set { SetCaravanUpgrade(CaravanUpgrade.WHEEL, value); }
        }

        public bool Body
        {
            get { return GetCaravanUpgrade(CaravanUpgrade.BODY); }
            set { SetCaravanUpgrade(CaravanUpgrade.BODY, value); }
        }

        public bool Window
        {
            get { return GetCaravanUpgrade(CaravanUpgrade.WINDOW); }
            set { SetCaravanUpgrade(CaravanUpgrade.WINDOW, value); }
        }

        public bool Bottom
        {
            get { return GetCaravanUpgrade(CaravanUpgrade.BOTTOM); }
            set { SetCaravanUpgrade(CaravanUpgrade.BOTTOM, value); }
        }

        public bool Curtain
        {
            get { return GetCaravanUpgrade(CaravanUpgrade.CURTAIN); }
            set { SetCaravanUpgrade(CaravanUpgrade.CURTAIN, value); }
        }

        public bool Emblem
        {
            get { return GetCaravanUpgrade(CaravanUpgrade.EMBLEM); }
            set { SetCaravanUpgrade(CaravanUpgrade.EMBLEM, value); }
        }

        public bool Side
        {
            get { return GetCaravanUpgrade(CaravanUpgrade.SIDE); }
            set { SetCaravanUpgrade(CaravanUpgrade.SIDE, value); }
        }

        public bool Roof
        {
            get { return GetCaravanUpgrade(CaravanUpgrade.ROOF); }
            set { SetCaravanUpgrade(CaravanUpgrade.ROOF, value); }
        }
        #endregion

        #region Load / Save
        /// <summary>
        /// Loads the progress file from the save container. With no storage device, no file or
        /// an unreadable file, the player starts from the default progress.
        /// </summary>
        public void Init()
        {
            // Becomes true only when Load completes, which decides whether the defaults replace
            // the state below.
            bool loaded = false;

            // Without an open container the file is not read at all, and the defaults path runs.
            if (DashBoard.Instance.OpenContainer())
            {
                try
                {
                    string path = DashBoard.Instance.ProgressFilePath;
                    if (File.Exists(path))
                    {
                        // Load throws on a malformed file before touching any field, so a failure
                        // here leaves the constructor's defaults in place.
                        Load(path);
                        loaded = true;
                    }
                }
                catch (Exception)
                {
                    // Any read or format error means the file is unusable.
                    loaded = false;
                }
                finally
                {
                    // The container is closed here before GenerateDefaultFile runs, because its
                    // Save opens the container again.
                    DashBoard.Instance.CloseContainer();
                }
            }

            if (!loaded)
            {
                // Covers no device, no file and a rejected file alike; with no device, Save writes
                // nothing and only the in-memory reset remains.
                GenerateDefaultFile();
            }
        }

        /// <summary>
        /// Resets the progress to that of a new player and writes it to the progress file.
        /// </summary>
        public void GenerateDefaultFile()
        {
            // Also rereads every story map file, since SetDefaults rebuilds the story list.
            SetDefaults();
            Save();
        }

        /// <summary>
        /// Writes the whole progress to the progress file. Without a storage device nothing is
        /// written.
        /// </summary>
        public void Save()
        {
            // Returns quietly when the container cannot open; other errors during the write
            // propagate once the finally block has closed the container.
            if (!DashBoard.Instance.OpenContainer()) return;

            try
            {
                XmlWriterSettings settings = new XmlWriterSettings { Indent = true, Encoding = Encoding.UTF8 };
                // File.Create replaces any existing file; the inner using disposes the writer
                // first, so its buffered XML is flushed before the stream closes.
                using (FileStream file = File.Create(DashBoard.Instance.ProgressFilePath))
                using (XmlWriter writer = XmlWriter.Create(file, settings))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement("Progress");
                    // Rank and MapEditorLastEntity are stored by enum name, so renaming their
                    // members makes Enum.Parse in Load reject old files; CaravanUpgrade is stored
                    // as a number, so renumbering its flags changes what old files mean.
                    writer.WriteAttributeString("Rank", mRank.ToString());
                    writer.WriteAttributeString("Abilities", XmlConvert.ToString(mAbilities));
                    writer.WriteAttributeString("MapEditorLastEntity", mMapEditorLastEntity.ToString());
                    writer.WriteAttributeString("IsNewUnlock", XmlConvert.ToString(mIsNewUnlock));
                    writer.WriteAttributeString("CaravanUpgrade", XmlConvert.ToString((int)mCaravanUpgrade));
                    writer.WriteAttributeString("FirstRun", XmlConvert.ToString(mFirstRun));

                    // The unlocked state comes from the mAchievements bit, not from the counter,
                    // so each element carries both.
                    foreach (Achievements achievement in mAchievementValues.Keys)
                    {
                        writer.WriteStartElement("Achievement");
                        writer.WriteAttributeString("Name", achievement.ToString());
                        writer.WriteAttributeString("Unlocked", XmlConvert.ToString(GetAchievement(achievement)));
                        writer.WriteAttributeString("Value", XmlConvert.ToString(mAchievementValues[achievement]));
                        writer.WriteEndElement();
                    }

                    // Load requires both lists with exactly mTotalLevels and mCustomLevels
                    // entries, so writing any other count would make the next Init reject the
                    // file.
                    WriteLevels(writer, "Story", mStoryInfo);
                    WriteLevels(writer, "Custom", mCustomInfo);

                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }
            }
            finally
            {
                DashBoard.Instance.CloseContainer();
            }
        }
        #endregion

        #region Achievements
        public bool GetAchievement(Achievements achievement)
        {
            return (mAchievements & (int)achievement) != 0;
        }

        /// <summary>
        /// Setting an achievement that was not yet earned marks its caravan badge as new.
        /// </summary>
        public void SetAchievement(Achievements achievement, bool value)
        {
            if (value)
            {
                // Checked before the bit is set, so the badge is marked new only the first time;
                // setting an already earned achievement again leaves the badge's mark alone.
                if (!GetAchievement(achievement))
                {
                    SetIsNewUnlock(GetAchievementBadge(achievement), true);
                }
                mAchievements |= (int)achievement;
            }
            else
            {
                // Clearing an achievement does not clear its badge's new mark.
                mAchievements &= ~(int)achievement;
            }
        }

        public int GetAchievementValue(Achievements achievement)
        {
            // Indexes the dictionary directly, so a key without an entry throws
            // KeyNotFoundException; NONE gets no entry when the dictionary is seeded.
            return mAchievementValues[achievement];
        }

        public void SetAchievementValue(Achievements achievement, int value)
        {
            // The indexer adds a missing key, so this can create a counter even for NONE, which
            // Save would then write out.
            mAchievementValues[achievement] = value;
        }

        /// <summary>
        /// The count an achievement needs. Scores are in points (100 points = 1 fan). 0 means the
        /// achievement has no counter.
        /// </summary>
        public int GetAchievementTarget(Achievements achievement)
        {
            // Any achievement not listed, such as STAGEHAND, falls through to 0.
            switch (achievement)
            {
                case Achievements.BEST_NEW_TALENT:      return 2000;    // score above this in level 1
                case Achievements.CLASSIC_ACT:          return 10000;   // score in one run
                case Achievements.FAN_FAVOURITE:        return 50000;   // best story scores added up
                case Achievements.SAFETY_NET:           return 10;      // story power ups collected
                case Achievements.TRICKSTER:            return 100;     // tricks performed
                case Achievements.CLUMSY_CLOWN:         return 25;      // falls into the pit
                case Achievements.LIVING_DANGEROUSLY:   return 50;      // hazards hit
                default:                                return 0;
            }
        }
        #endregion

        #region Caravan Unlocks
        public bool GetIsNewUnlocked(IsNewCaravanUnlock unlock)
        {
            // The same bit test as GetAchievement, applied to the mask of unseen caravan items.
            return (mIsNewUnlock & (int)unlock) != 0;
        }

        public void SetIsNewUnlock(IsNewCaravanUnlock unlock, bool value)
        {
            if (value)
                mIsNewUnlock |= (int)unlock;
            else
                mIsNewUnlock &= ~(int)unlock;
        }
        #endregion

        #region Stars / Rank
        public int CountTotalStars()
        {
            // Sums every story level, including the secret levels 18 and 19, which count in no
            // arena total.
            return CountStars(0, mStoryInfo.Count);
        }

        public int CountArena1Stars()
        {
            return CountStars(0, mArena1Levels);
        }

        public int CountArena2Stars()
        {
            // Indices 9 up to but not including 18, the nine arena 2 levels.
            return CountStars(mArena1Levels, mArena2Levels);
        }

        public uint CountTotalPowerUpCollected()
        {
            uint total = 0;
            // Story levels only; custom levels are not counted.
            foreach (LevelData level in mStoryInfo)
            {
                total += level.PowerUpCollected;
            }
            return total;
        }

        /// <summary>
        /// Sets the rank from the total stars. Reaching NEWBIE or GREAT marks the concept art
        /// gallery the caravan shows from that rank as new.
        /// </summary>
        public void RefreshRank()
        {
            int stars = CountTotalStars();
            Rank rank = Rank.UNKNOWN;
            // The thresholds rise, so the last step met wins: 32 stars meets 5, 10 and 30 and ends
            // at GREAT, fewer than 5 leaves UNKNOWN, and 100 or more gives LEGEND.
            for (int i = 0; i < mRankStars.Length; ++i)
            {
                if (stars >= mRankStars[i]) rank = mRankSteps[i];
            }

            if (mRank > Rank.NEWBIE && rank <= Rank.NEWBIE)
            {
                SetIsNewUnlock(IsNewCaravanUnlock.UNLOCK2ART, true);
            }
            if (mRank > Rank.GREAT && rank <= Rank.GREAT)
            {
                SetIsNewUnlock(IsNewCaravanUnlock.UNLOCK3ART, true);
            }
            // Assigned every time, so the stored rank follows the current star total, not the
            // highest rank ever reached.
            mRank = rank;
        }
        #endregion

        #region Map Editor
        /// <summary>
        /// Unlocks the map editor props introduced by the story levels played so far: level 4
        /// the electric hazard, 10 the missile launcher, 11 the accelerator, 13 the fire hazards
        /// and the secret levels the jumper brick.
        /// </summary>
        public void CheckMapUnlockables()
        {
            // Later checks overwrite earlier ones, so the result is the prop of the highest listed
            // level that was played, even if lower ones were not; indices are zero based, so
            // Played(3) is level 4.
            EntityType last = EntityType.BASIC;
            if (Played(3)) last = EntityType.ELECTRICHAZARD;
            if (Played(9)) last = EntityType.MISSILE_LAUNCHER;
            if (Played(10)) last = EntityType.BRICK_ACCELERATOR_HARD;
            if (Played(12)) last = EntityType.FIREHAZARDANTI;
            if (Played(18) || Played(19)) last = EntityType.BRICK_WALL_JUMP;

            // Only ever raises the stored prop, so a file that already unlocked more keeps it; the
            // comparison depends on EntityType listing the props in unlock order.
            if (last > mMapEditorLastEntity)
            {
                mMapEditorLastEntity = last;
            }
        }
        #endregion

        #region Private Methods
        private void SetDefaults()
        {
            // A new list rather than a cleared one, so any reference to the old list is left as it
            // was.
            mStoryInfo = new List<LevelData>();
            for (int i = 0; i < mTotalLevels; ++i)
            {
                LevelData level = new LevelData();
                level.Name = mStoryNames[i];
                // Index 0 gives level01.xml and index 19 gives level20.xml, because of the
                // two-digit padding in the format.
                level.File = string.Format(mStoryMapFormat, i + 1);
                // Only the first story level starts unlocked.
                level.Locked = (i != 0);
                // One disk read per story level; a missing map only leaves that level's defaults.
                ReadStoryMap(level);
                mStoryInfo.Add(level);
            }

            mCustomInfo = new List<LevelData>();
            // Eight slots with no map file; Load demands exactly this many.
            for (int i = 0; i < mCustomLevels; ++i)
            {
                LevelData level = new LevelData();
                level.File = "";
                mCustomInfo.Add(level);
            }

            mAchievements = 0;
            mAchievementValues = new Dictionary<Achievements, int>();
            // Enum.GetValues lists every member, so a new achievement gets a counter with no edit
            // here; NONE is left out.
            foreach (Achievements achievement in Enum.GetValues(typeof(Achievements)))
            {
                if (achievement != Achievements.NONE) mAchievementValues[achievement] = 0;
            }

            mRank = Rank.UNKNOWN;
            mAbilities = 0;
            mMapEditorLastEntity = EntityType.BASIC;
            // The first concept art gallery is open from the start and not yet seen.
            mIsNewUnlock = (int)IsNewCaravanUnlock.UNLOCK1ART;
            mCaravanUpgrade = CaravanUpgrade.NONE;
            mFirstRun = true;
        }

        /// <summary>
        /// Takes a story level's theme, target time, balloon and power up counts from its map
        /// file. A missing or broken map leaves them at their defaults.
        /// </summary>
        private void ReadStoryMap(LevelData level)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                // The path is taken from the game's title folder, not from the save container.
                doc.Load(Path.Combine(StorageContainer.TitleLocation, level.File));
            }
            catch (IOException)
            {
                // A missing or unreadable map keeps the LevelData defaults, and so does bad XML
                // below.
                return;
            }
            catch (XmlException)
            {
                return;
            }

            XmlElement map = doc.DocumentElement;
            // A file whose root is not Map is treated like a missing one.
            if (map == null || map.Name != "Map") return;

            foreach (XmlNode node in map.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                // Skips comments, whitespace and any other node that is not an element.
                if (element == null) continue;

                if (element.Name == "GameObjectives" && element.HasAttribute("TargetTime"))
                {
                    level.TimeTarget = XmlConvert.ToInt32(element.GetAttribute("TargetTime"));
                    // The elapsed time starts at the target, so a level not yet played records
                    // exactly its target time.
                    level.TimeElapsed = level.TimeTarget;
                }
                else if (element.Name == "Theme")
                {
                    // A Theme element without a Name attribute gives "default".
                    level.Theme = element.HasAttribute("Name") ? element.GetAttribute("Name") : "default";
                }
                else if (element.Name == "Entity")
                {
                    string name = element.GetAttribute("Name");
                    // Entities are matched by their full type name, so renaming either class would
                    // leave these counts at zero; every other entity is ignored.
                    if (name == "BRABEDOR.Collectable") level.CollectableCount++;
                    else if (name == "BRABEDOR.CollectableHealth") level.PowerUpCollectableCount++;
                }
            }
        }

        private void Load(string path)
        {
            XmlDocument doc = new XmlDocument();
            // Nothing external, such as a DTD, is resolved while the save file is parsed.
            doc.XmlResolver = null;
            doc.Load(path);

            XmlElement root = doc.DocumentElement;
            if (root == null || root.Name != "Progress")
            {
                // Throwing here, like any parse error below, sends Init down the defaults path.
                throw new XmlException("Not a progress file");
            }

            // The header values go into locals first; the fields change only after every check has
            // passed, so a failure midway never leaves a half-loaded state.
            Rank rank = (Rank)Enum.Parse(typeof(Rank), root.GetAttribute("Rank"));
            int abilities = XmlConvert.ToInt32(root.GetAttribute("Abilities"));
            EntityType lastEntity = (EntityType)Enum.Parse(typeof(EntityType), root.GetAttribute("MapEditorLastEntity"));
            int isNewUnlock = XmlConvert.ToInt32(root.GetAttribute("IsNewUnlock"));
            CaravanUpgrade caravan = (CaravanUpgrade)XmlConvert.ToInt32(root.GetAttribute("CaravanUpgrade"));
            bool firstRun = XmlConvert.ToBoolean(root.GetAttribute("FirstRun"));

            int achievements = 0;
            Dictionary<Achievements, int> values = new Dictionary<Achievements, int>();
            // Achievements missing from the file keep a counter of 0 and stay locked.
            foreach (Achievements achievement in Enum.GetValues(typeof(Achievements)))
            {
                if (achievement != Achievements.NONE) values[achievement] = 0;
            }
            List<LevelData> story = null;
            List<LevelData> custom = null;

            foreach (XmlNode node in root.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                if (element == null) continue;

                if (element.Name == "Achievement")
                {
                    // An unknown name makes Enum.Parse throw and rejects the whole file; a
                    // repeated name overwrites the earlier counter and ORs in its bit.
                    Achievements achievement = (Achievements)Enum.Parse(typeof(Achievements), element.GetAttribute("Name"));
                    if (XmlConvert.ToBoolean(element.GetAttribute("Unlocked"))) achievements |= (int)achievement;
                    values[achievement] = XmlConvert.ToInt32(element.GetAttribute("Value"));
                }
                else if (element.Name == "Story")
                {
                    // A second Story element replaces the first list, and the same goes for
                    // Custom.
                    story = ReadLevels(element);
                }
                else if (element.Name == "Custom")
                {
                    custom = ReadLevels(element);
                }
            }

            // Both lists must exist with these exact counts, since other methods index story
            // levels by fixed numbers such as Played(18).
            if (story == null || story.Count != mTotalLevels || custom == null || custom.Count != mCustomLevels)
            {
                throw new XmlException("Wrong number of levels in progress file");
            }

            // Loaded story levels keep their saved targets and counts; unlike SetDefaults, this
            // path does not reread the map files.
            mRank = rank;
            mAbilities = abilities;
            mMapEditorLastEntity = lastEntity;
            mIsNewUnlock = isNewUnlock;
            mCaravanUpgrade = caravan;
            mFirstRun = firstRun;
            mAchievements = achievements;
            mAchievementValues = values;
            mStoryInfo = story;
            mCustomInfo = custom;
        }

        private static List<LevelData> ReadLevels(XmlElement parent)
        {
            // Only Level elements count, and their order in the file becomes the level index.
            List<LevelData> levels = new List<LevelData>();
            foreach (XmlNode node in parent.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                if (element == null || element.Name != "Level") continue;

                LevelData level = new LevelData();
                // Numeric and boolean attributes must be present and well formed, or XmlConvert
                // throws and the file is rejected; Name, Theme and File are taken as they are
                // found.
                level.Locked = XmlConvert.ToBoolean(element.GetAttribute("Locked"));
                level.FirstRun = XmlConvert.ToBoolean(element.GetAttribute("FirstRun"));
                level.Name = element.GetAttribute("Name");
                level.Theme = element.GetAttribute("Theme");
                level.Score = XmlConvert.ToUInt32(element.GetAttribute("Score"));
                level.StarFlag = XmlConvert.ToInt32(element.GetAttribute("StarFlag"));
                level.Collected = XmlConvert.ToUInt32(element.GetAttribute("Collected"));
                level.CollectableCount = XmlConvert.ToUInt32(element.GetAttribute("CollectableCount"));
                level.PowerUpCollected = XmlConvert.ToUInt32(element.GetAttribute("PowerUpCollected"));
                level.PowerUpCollectableCount = XmlConvert.ToUInt32(element.GetAttribute("PowerUpCollectableCount"));
                level.TimeElapsed = XmlConvert.ToInt32(element.GetAttribute("TimeElapsed"));
                level.TimeTarget = XmlConvert.ToInt32(element.GetAttribute("TimeTarget"));
                level.File = element.GetAttribute("File");
                levels.Add(level);
            }
            return levels;
        }

        private static void WriteLevels(XmlWriter writer, string name, List<LevelData> levels)
        {
            // Writes the same attribute names that ReadLevels reads; changing a name on only one
            // side makes every later load fail.
            writer.WriteStartElement(name);
            foreach (LevelData level in levels)
            {
                writer.WriteStartElement("Level");
                writer.WriteAttributeString("Locked", XmlConvert.ToString(level.Locked));
                writer.WriteAttributeString("FirstRun", XmlConvert.ToString(level.FirstRun));
                writer.WriteAttributeString("Name", level.Name);
                writer.WriteAttributeString("Theme", level.Theme);
                writer.WriteAttributeString("Score", XmlConvert.ToString(level.Score));
                writer.WriteAttributeString("StarFlag", XmlConvert.ToString(level.StarFlag));
                writer.WriteAttributeString("Collected", XmlConvert.ToString(level.Collected));
                writer.WriteAttributeString("CollectableCount", XmlConvert.ToString(level.CollectableCount));
                writer.WriteAttributeString("PowerUpCollected", XmlConvert.ToString(level.PowerUpCollected));
                writer.WriteAttributeString("PowerUpCollectableCount", XmlConvert.ToString(level.PowerUpCollectableCount));
                writer.WriteAttributeString("TimeElapsed", XmlConvert.ToString(level.TimeElapsed));
                writer.WriteAttributeString("TimeTarget", XmlConvert.ToString(level.TimeTarget));
                writer.WriteAttributeString("File", level.File ?? "");
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        private int CountStars(int first, int end)
        {
            int stars = 0;
            // A half-open range: first is included and end is not, so (0, 9) covers the nine arena
            // 1 levels.
            for (int i = first; i < end; ++i)
            {
                stars += mStoryInfo[i].TotalStars;
            }
            return stars;
        }

        /// <summary>
        /// A story level counts as played once it has been started (FirstRun cleared), which is
        /// when its "New Map Editor Prop" notice is shown.
        /// </summary>
        private bool Played(int level)
        {
            // Indexed directly, so level must be a valid story index.
            return !mStoryInfo[level].FirstRun;
        }

        private static IsNewCaravanUnlock GetAchievementBadge(Achievements achievement)
        {
            // Groups the achievements onto the three caravan achievement badges; any achievement
            // not listed, including a newly added one, lands on the third badge.
            switch (achievement)
            {
                case Achievements.BEST_NEW_TALENT:
                case Achievements.STAGEHAND:
                case Achievements.CLASSIC_ACT:
                case Achievements.RISE_TO_FAME:
                    return IsNewCaravanUnlock.UNLOCK1ACHIEVEMENT;
                case Achievements.LOWTOWN_LEGEND:
                case Achievements.HIGH_ROLLER:
                case Achievements.FAN_FAVOURITE:
                case Achievements.SAFETY_NET:
                    return IsNewCaravanUnlock.UNLOCK2ACHIEVEMENT;
                default:
                    return IsNewCaravanUnlock.UNLOCK3ACHIEVEMENT;
            }
        }

        private bool GetCaravanUpgrade(CaravanUpgrade part)
        {
            // True when the mask holds the part's flag.
            return (mCaravanUpgrade & part) != 0;
        }

        private void SetCaravanUpgrade(CaravanUpgrade part, bool value)
        {
            if (value)
                mCaravanUpgrade |= part;
            else
                mCaravanUpgrade &= ~part;
        }
        #endregion
    }
}
