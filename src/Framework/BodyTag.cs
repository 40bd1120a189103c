using System;

namespace BRABEDOR.Framework
{
    /// <summary>
    /// Tags the body part with information, which allows for easy collision detection
    /// and finding to which character and rag doll they are associated with.
    /// </summary>
    /// <remarks>
    /// Object instantiated inside the Character or Ragdoll.
    /// </remarks>
    public class BodyTag
    {
        /// <summary>
        /// Assigned to a physics body so collision handlers can get from the body back to its
        /// character and rag doll.
        /// </summary>
        public BodyTag(){}

        public string mName;
        public Character mCharacter;
        public Ragdoll mRagDoll;
    }
}
