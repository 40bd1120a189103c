using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Enums;
using BRABEDOR.Framework;

namespace BRABEDOR
{
    /// <summary>
    /// Static prop that keeps one missile (Bullet) in the air: while a level or a map test plays it
    /// fires one along its facing, and the next once that one has exploded.
    /// </summary>
    public class MissileLauncher : Props
    {
        const string mTextureName = "./texture/props/missile/missile_launcher";

        /// <summary>
        /// The last missile fired; null until the first shot and after Reset.
        /// </summary>
        Bullet mMissile;

        public MissileLauncher(Vector2 position, Vector2 scaleFactor, float rotation)
            : base(EntityType.MISSILE_LAUNCHER, scaleFactor, mTextureName)
        {
            SetupPhysics(PhysicsHelper.PhysicsType.RECTANGLE, 1f, 1f);

            Position = position;
            Rotation = rotation;

            Setup();
        }

        public MissileLauncher(PropsData data)
            : base(EntityType.MISSILE_LAUNCHER)
        {
            FromData(mTextureName, data);

            Setup();
        }

        private void Setup()
        {
            // A missile explodes on any Cat1 geom it touches, and it starts inside the launcher.
            // In no category, the launcher stays solid to the ragdoll (Cat3) but out of the
            // missile's way.
            mGeom.CollisionCategories = CollisionCategories.None;
            mGeom.CollidesWith = CollisionCategories.Cat3;
        }

        public override void Reset()
        {
            base.Reset();

            // EntitiesManager.ResetEntities disposes the dynamic props, this missile included,
            // right after the resets, so the next Update fires a fresh one.
            mMissile = null;
        }

        public override void Update(float elapsedMilliseconds)
        {
            base.Update(elapsedMilliseconds);

            // Entities are updated only while a level or a map test runs, never in the editor's
            // edit mode, and the missile aims its grabber at CharacterList[0], so it needs the
            // character.
            if (EntitiesManager.CharacterList.Count > 0 &&
                (mMissile == null || !mMissile.IsAlive))
            {
                Fire();
            }
        }

        private void Fire()
        {
            // The missile flies along (cos, sin) of its rotation, the launcher's facing. As a
            // dynamic prop it is updated and drawn every frame, removed by its own explosion and
            // cleared on reset.
            mMissile = new Bullet(Position, Vector2.One, Rotation);
            EntitiesManager.AddDynamicProp(mMissile);
        }
    }
}
