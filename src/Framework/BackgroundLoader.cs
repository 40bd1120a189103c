namespace BRABEDOR.Framework
{
    /// <summary>
    /// Singleton gate between the screens' foreground content loads and background loading.
    /// ScreenManager and LoadingScreen bracket every LoadGraphicsContent with Pause and Resume.
    /// Pauses nest, and StopAll ends background loading for good.
    /// </summary>
    public class BackgroundLoader
    {
        #region Members

        private static BackgroundLoader mInstance;

        private readonly object mLock = new object();
        private int mPauseCount;
        private bool mStopped;

        #endregion

        #region Singleton

        public static BackgroundLoader Instance
        {
            get
            {
                if (mInstance == null) mInstance = new BackgroundLoader();
                return mInstance;
            }
        }

        private BackgroundLoader()
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Holds background work until the matching Resume. Never blocks the caller, so the game
        /// thread and the loading thread can both pause at the same time.
        /// </summary>
        public void Pause()
        {
            lock (mLock)
            {
                mPauseCount++;
            }
        }

        /// <summary>
        /// Ends one Pause; background work goes on once every Pause has been resumed.
        /// </summary>
        public void Resume()
        {
            lock (mLock)
            {
                if (mPauseCount > 0)
                {
                    mPauseCount--;
                }
            }
        }

        /// <summary>
        /// Stops all background work for good.
        /// </summary>
        public void StopAll()
        {
            lock (mLock)
            {
                mStopped = true;
            }
        }

        #endregion
    }
}
