using BRABEDOR.Framework;

namespace BRABEDOR.Tricksystem.Tricks
{
    /// <summary>
    /// A trick that activates when a player is grabbed by a different grabber five times in a row,
    /// with at most 2.5 seconds between one grab and the next.
    /// </summary>
    public class TricksFlawlessFling : TricksTracker
    {
        #region Fields

        private static TricksFlawlessFling mInstance;
        
        //when number of flings hits 5
        private int mFlings;

        //max 2.5 seconds between one fling to the next.
        private float mTimeDelay;
        private const float mTime = 2500f; //milliseconds

        private Grabber mGrabberRef = null;

        #endregion

        #region Properties

        public static TricksFlawlessFling Instance
        {
            get
            {
                if (mInstance == null)
                    mInstance = new TricksFlawlessFling();

                return mInstance;
            }
        }

        #endregion

        #region inherited

        private TricksFlawlessFling() : base(TrickTypes.FLAWLESSFLING) { }

        public override void Init()
        {
            mFlings = 0;
            mTimeDelay = 0f;
            mGrabberRef = null;
        }

        public override void Update(float dt)
        {
            // The countdown runs only while a chain is in progress; when it runs out the chain
            // starts over.
            if (mFlings > 0)
            {
                mTimeDelay -= dt;

                if (mTimeDelay <= 0f)
                {
                    mFlings = 0;
                }
            }
        }

        public override void Reset()
        {
            // Unlike Init, the last grabber is kept, so the first grab after a reset by that same
            // grabber does not count.
            mFlings = 0;
            mTimeDelay = 0f;
        }

        #endregion
        #region functions

        public void GrabByGrabber(Grabber grabberRef)
        {
            // A grab by a different grabber extends the chain and resets the 2.5 s window;
            // grabbing the same grabber again breaks the chain.
            if (mGrabberRef != grabberRef)
            {
                mGrabberRef = grabberRef;
                mTimeDelay = mTime;
                mFlings++;

                // The fifth grab in a row fires the trick and starts a new chain at zero; the last
                // grabber stays stored, so regrabbing it first breaks the chain.
                if (mFlings >= 5)
                {
                    mFlings = 0;
                    TrickSystem.Instance.ActivateNewTrick(TrickTypes.FLAWLESSFLING);
                }
            }
            else 
            {
                mFlings = 0;
                mTimeDelay = 0;
            }
        }

        #endregion
    }
}
