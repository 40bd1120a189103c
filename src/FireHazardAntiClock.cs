/*
 * Fire hazard that turns the opposite way to FireHazardClock: each update lowers the body rotation
 * by mRotationPerMS per elapsed millisecond, then runs the base update.
 */
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Dynamics;

namespace BRABEDOR
{
    public class FireHazardAntiClock : FireHazard
    {
        public FireHazardAntiClock(Vector2 Position, Vector2 ScaleFactor, float Rotation) : base(EntityType.FIREHAZARDANTI, Position, ScaleFactor, Rotation) { }
        public FireHazardAntiClock(HazardData data) : base(EntityType.FIREHAZARDANTI, data) { }

        public override void Update(float elapsedMilliseconds)
        {
            mBody.Rotation -= mRotationPerMS * elapsedMilliseconds;
            base.Update(elapsedMilliseconds);
        }
    }
}
