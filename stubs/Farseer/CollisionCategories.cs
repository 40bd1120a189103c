// Small replacement for Farseer Physics, written for this port from the game's calls only.
using System;

namespace FarseerGames.FarseerPhysics.Enums
{
    /// <summary>
    /// Collision filter bits. Two geoms meet when either one's category is in the other's
    /// CollidesWith (see PhysicsSimulator). Category1/Category3 are other names for Cat1/Cat3.
    /// </summary>
    [Flags]
    public enum CollisionCategories : int
    {
        None = 0,
        Cat1 = 1 << 0,
        Cat2 = 1 << 1,
        Cat3 = 1 << 2,
        Cat4 = 1 << 3,
        Category1 = Cat1,
        Category3 = Cat3,
        All = int.MaxValue,
    }
}
