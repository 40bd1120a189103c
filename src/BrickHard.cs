using Microsoft.Xna.Framework;
using BRABEDOR.Framework;

namespace BRABEDOR
{
    /// <summary>
    /// Fixed curved brick (the editor's "Hard Brick (Curved)"); its physics body is static, so it
    /// does not move when hit. The straight twin is BrickStraightHard.
    /// </summary>
    public class BrickHard : Props
    {
        const string mTextureName = "./texture/props/brick_hard";

        public BrickHard(Vector2 position, Vector2 scaleFactor, float rotation)
            : base(EntityType.BRICK_HARD, scaleFactor, mTextureName)
        {
            SetupPhysics(PhysicsHelper.PhysicsType.RECTANGLE, PhysicsHelper.CollideType.STATIC, 1f, 1f);

            Position = position;
            Rotation = rotation;
        }

        public BrickHard(PropsData data) : base(EntityType.BRICK_HARD)
        {
            // The saved data holds the body; its default is static, like the other constructor's.
            FromData(mTextureName, data);
        }
    }
}
