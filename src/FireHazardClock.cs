/*
 * Fire hazard that raises the body rotation by mRotationPerMS per elapsed millisecond each update.
 */
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Dynamics;

namespace BRABEDOR
{
    public class FireHazardClock : FireHazard
    {
        public FireHazardClock(Vector2 Position, Vector2 ScaleFactor,float Rotation) : base(EntityType.FIREHAZARD, Position, ScaleFactor, Rotation) { }
        public FireHazardClock(HazardData data) : base(EntityType.FIREHAZARD, data) { }

        public override void Update(float elapsedMilliseconds)
        {
            // Rotation changes before base.Update, so the base update sees this frame's angle.
            mBody.Rotation += mRotationPerMS * elapsedMilliseconds;
            base.Update(elapsedMilliseconds);
        }
    }
}
