/*
 * Defines a static electric hazard that plays a looping animated sprite and reacts when a ragdoll
 * body touches it. On contact it knocks the ragdoll away along its reflected velocity and reports
 * a hit to the gameplay manager. Both constructors build the same sprite and a physics body shrunk
 * by mPhysicScaler, and Update keeps the animation running.
 */
using System;
using BRABEDOR.Framework;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;

namespace BRABEDOR
{
    public class ElectricHazard : Hazard
    {
        private const string mTexture = "./texture/hazard/electric_hazard";
        /// <summary>
        /// The physics shape is 80% of the sprite size, and the data constructor applies the same
        /// factor to data.PhysicsScale.
        /// </summary>
        private const float mPhysicScaler = 0.8f;

        public ElectricHazard(Microsoft.Xna.Framework.Vector2 Position,
                              Microsoft.Xna.Framework.Vector2 ScaleFactor, float Rotation)
            :
            base(EntityType.ELECTRICHAZARD)
        {
            Sprite _sprite = new Sprite(Screens.ScreenManager.Instance.Content,
                                              mTexture, 1, 12, 1, 5, Anchor.MID_MID);
            _sprite.Scale(ScaleFactor);
            SetupSprite(_sprite);

            mSprite.Play();
            SetupPhysics(PhysicsHelper.PhysicsType.RECTANGLE, PhysicsHelper.CollideType.STATIC,
                            mPhysicScaler, 1.0f);
            this.Position = Position;
            this.Rotation = Rotation;
        }

        public ElectricHazard(HazardData data)
            : base(EntityType.ELECTRICHAZARD)
        {
            Sprite _sprite = new Sprite(Screens.ScreenManager.Instance.Content,
                                            mTexture, 1, 12, 1, 5, Anchor.MID_MID);
            // Multiplies the physics scale before FromData uses it, so a scale of 1.0 becomes 0.8,
            // matching the other constructor.
            data.PhysicsScale *= mPhysicScaler;
            FromData(_sprite, data);
            mSprite.Play();
        }

        public override void Update(float elapsedMilliseconds)
        {
            mSprite.Update(elapsedMilliseconds);
            base.Update(elapsedMilliseconds);
        }

        public override void PropCollideCallback(FarseerGames.FarseerPhysics.Collisions.Geom geometry1,
                                                 FarseerGames.FarseerPhysics.Collisions.Geom geometry2,
                                                 FarseerGames.FarseerPhysics.Collisions.ContactList contactList)
        {

            if (geometry2.Tag is BodyTag)
            {
                Ragdoll _ragdoll = (geometry2.Tag as BodyTag).mRagDoll;

                // Mirrors the ragdoll's main body velocity about the first contact normal. For
                // example, velocity (10, 0) against normal (-1, 0) reflects to (-10, 0),
                // normalises to (-1, 0) and is applied as (-5000, 0).
                Microsoft.Xna.Framework.Vector2 _reflection = Microsoft.Xna.Framework.Vector2.Reflect(_ragdoll.GetBody("Body").LinearVelocity, contactList[0].Normal);
                _reflection.Normalize();

                // A zero velocity normalises to NaN, so a fixed (1, 1) direction is used instead.
                if (float.IsNaN(_reflection.X))
                {
                    _reflection = Microsoft.Xna.Framework.Vector2.One;
                }
                _ragdoll.ClearForce();
                _ragdoll.ApplyLinearVelocity(_reflection * 5000.0f);

                // Knockback is applied on every contact, but the hit is reported only while mHit
                // is false. Reporting sets mHit and restarts mHitDuration at zero.
                if (!mHit)
                {
                    mHitDuration = 0.0f;
                    mHit = true;
                    Gameplay.GamePlayManager.Instance.HitEntity(this.Type, (geometry2.Tag as BodyTag).mCharacter, 0, contactList[0].Position, 0.0f);
                }
            }  
        }
    }
}
