// The Tricks class is the superclass of all tricks in the game
// and provides minimum guidelines for the specifications of a trick

namespace BRABEDOR.Tricksystem
{
    /// <summary>
    /// Base for trick trackers; each one stores the trick type it reports.
    /// </summary>
    public abstract class TricksTracker
    {
        // The type of the trick
        protected TrickTypes mTrickTypes;

        // Methods that each concrete subclass must implement
        public abstract void Init();
        /// <summary>
        /// dt is elapsed time in the units the subclass compares against.
        /// </summary>
        public abstract void Update(float dt);
        /// <summary>
        /// Reset clears state in a way each subclass defines, which may differ from Init.
        /// </summary>
        public abstract void Reset();

        // Constructor
        public TricksTracker(TrickTypes type)
        {
            // Fixed at construction; subclasses pass their own type.
            mTrickTypes = type;
        }
    }
}
