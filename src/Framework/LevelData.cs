namespace BRABEDOR.Framework
{
    /// <summary>
    /// This class contains saved information about a single level.
    /// </summary>
    public class LevelData
    {
        /// <summary>
        /// New levels start locked and unplayed until saved data says otherwise.
        /// </summary>
        public bool Locked = true;          // Indicates whether this level is locked.
        public bool FirstRun = true;        // Indicates whether this level is being played for the first time.
        public string Name = "NOT SET";     // The name of the level.
        public string Theme = "NONE";       // The theme of the level.
        public uint Score;                  // The highest score the player has achieved in this level.
        /// <summary>
        /// Bit layout: bit 0 is Completed, bit 1 is SpecialStar, bit 2 is CollectedAll, bit 3 is
        /// FinishOnTime and bit 4 is CleanFinish. For example, StarFlag 0b01101 (13) means
        /// Completed, CollectedAll and FinishOnTime are set, so TotalStars is 3.
        /// </summary>
        public int StarFlag;                // StarFlag is a bit field that indicates what stars
                                            //     the player has achieved for this level.
        public uint Collected;              // The highest number of collectables the player has achieved.
        public uint CollectableCount;       // Total number of collectables in this level.
        public uint PowerUpCollected;       // The highest number of power ups the player has collected.
        public uint PowerUpCollectableCount;// The total number of power ups in this level.
        public int TimeElapsed;             // The fastest time the player has completed this level in.
        public int TimeTarget;              // This is the target time to achieve the 'FinishOnTime' star.

        public bool Completed
        {
            // Each star property sets or clears only its own bit and leaves the others unchanged.
            get { return ((StarFlag & 1) != 0); }
            set 
            {
                if (value == true)
                    StarFlag = StarFlag | 1;
                else
                    StarFlag = StarFlag & ~1;
            }
        }

        public bool SpecialStar
        {
            get { return ((StarFlag & (1 << 1)) != 0); }
            set
            {
                if (value == true)
                    StarFlag = StarFlag | (1 << 1);
                else
                    StarFlag = StarFlag & ~(1 << 1);
            }
        }

        public bool CollectedAll
        {
            get { return ((StarFlag & (1 << 2)) != 0); }
            set
            {
                if (value == true)
                    StarFlag = StarFlag | (1 << 2);
                else
                    StarFlag = StarFlag & ~(1 << 2);
            }
        }

        public bool FinishOnTime
        {
            get { return ((StarFlag & (1 << 3)) != 0); }
            set
            {
                if (value == true)
                    StarFlag = StarFlag | (1 << 3);
                else
                    StarFlag = StarFlag & ~(1 << 3);
            }
        }

        public bool CleanFinish
        {
            get { return ((StarFlag & (1 << 4)) != 0); }
            set
            {
                if (value == true)
                    StarFlag = StarFlag | (1 << 4);
                else
                    StarFlag = StarFlag & ~(1 << 4);
            }
        }

        private string mFile;
        public string File
        {
            get { return mFile; }
            set { mFile = value; }
        }

        /// <summary>
        /// Counts only bits 0 to 4. Any higher bits set in StarFlag are ignored, so the result is
        /// always between 0 and 5.
        /// </summary>
        public int TotalStars
        {
            get
            {
                int result = 0;
                if (Completed) result++;
                
                if (SpecialStar) result++;
                if (CollectedAll) result++;
                if (FinishOnTime) result++;
                if (CleanFinish) result++;

                return result;
            }
        }
    }
}
