/*
 * A static rectangular hard-brick prop, built either from an explicit position, scale and rotation
 * or from saved PropsData.
 */
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using BRABEDOR.Framework;

namespace BRABEDOR
{
    public class BrickStraightHard : Props
    {
        const string mTextureName = "./texture/props/brick_hard_straight";

        public BrickStraightHard(Vector2 position, Vector2 scaleFactor, float rotation)
            : base(EntityType.BRICK_HARD_STRAIGHT, scaleFactor, mTextureName)
        {
            // Physics is set up before Position and Rotation are assigned.
            SetupPhysics(PhysicsHelper.PhysicsType.RECTANGLE, PhysicsHelper.CollideType.STATIC, 1f, 1f);

            Position = position;
            Rotation = rotation;
        }

        public BrickStraightHard(PropsData data) : base(EntityType.BRICK_HARD_STRAIGHT)
        {
            // Texture, scale, position and rotation all come from the saved data through FromData.
            FromData(mTextureName, data);
        }
    }
}
