/*
 * Holds one process-wide physics simulator and its view behind static properties. InitPhysics must
 * run before any code reads PhysicsSimulator, which stays null until then, and calling it again
 * replaces both objects.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using BRABEDOR.Framework;

namespace BRABEDOR.Framework
{
    public static class PhysicsHelper
    {
        /// <summary>
        /// Values are single bits so categories can be combined with bitwise OR, e.g. PROP |
        /// CHARACTER is 0x05.
        /// </summary>
        public enum CollideCatergory : int
        {
            NONE        = 0,
            PROP        = 0x01,
            COLLECTABLE = 0x02,
            CHARACTER   = 0x04,
            FIRE        = 0x08,
        };

        public enum PhysicsType : int
        { CIRCLE, RECTANGLE, };

        public enum CollideType : int
        { STATIC, MOVING, };

        private static PhysicsSimulator mPhysicsSimulator;
        private static PhysicsSimulatorView mPhysicsSimulatorView;

        public static PhysicsSimulator PhysicsSimulator { get { return mPhysicsSimulator; } }
        public static PhysicsSimulatorView PhysicsSimulatorView { get { return mPhysicsSimulatorView; } }

        public static void InitPhysics(Vector2 gravity, float mapWidth, float mapHeight)
        {
            mPhysicsSimulator = new PhysicsSimulator(gravity, mapWidth, mapHeight);
            mPhysicsSimulatorView = new PhysicsSimulatorView(mPhysicsSimulator);
        }
    }
}
