/*
 * Defines a static round bumper prop and the data class it can be built from. When a player
 * ragdoll touches a bumper that is not yet hit, it emits particles according to impact speed and
 * pushes the ragdoll away, then passes the contact to the base prop callback. A hit bumper is
 * drawn with its lit texture.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using BRABEDOR.Framework;
using BRABEDOR.Screens;
using BRABEDOR.Particles;

namespace BRABEDOR
{
    public class BumperData : PropsData
    {
        /// <summary>
        /// Default data is a circle with mass 2. The XML constructor fixes the shape only and
        /// leaves mass to the base data.
        /// </summary>
        public BumperData()
            : base()
        {
            PhysicsType = PhysicsHelper.PhysicsType.CIRCLE;
            Body.Mass = 2;
        }

        public BumperData(System.Xml.XmlNode xmlNode)
            : base(xmlNode)
        {
            PhysicsType = PhysicsHelper.PhysicsType.CIRCLE;
        }

    }

    public class Bumper : Props
    {
        const string mTextureName = "./texture/props/bumper";
        const string mTextureLName = "./texture/props/bumper_lighted";
        const uint mBumperScore = 50;//Points system for bumper prop

        Texture2D mTextureL; // Lighted texture shown when hit

        public Bumper(Vector2 position, Vector2 scaleFactor, float rotation)
            : base(EntityType.BUMPER, scaleFactor, mTextureName)
        {
            // A static circle, so the bumper does not move when struck.
            SetupPhysics(PhysicsHelper.PhysicsType.CIRCLE, PhysicsHelper.CollideType.STATIC, 0.8f, 2);

            Position = position;
            Rotation = rotation;
            mTextureL = ScreenManager.Instance.Content.Load<Texture2D>(mTextureLName);
            // The score value is fixed at 50 for both constructors.
            mScore = mBumperScore;
        }

        public Bumper(BumperData data)
            : base(EntityType.BUMPER)
        {
            FromData(mTextureName, data);
            mTextureL = ScreenManager.Instance.Content.Load<Texture2D>(mTextureLName);
            mScore = mBumperScore;
        }

        public override void Draw()
        {
            // Use Lit Texture if hit
            if (Hit)
            {
                // Drawn with the same transform as the unlit texture, so the two swap in place.
                ScreenManager.Instance.SpriteBatch.Draw(mTextureL, Position, null, TintColor,
                    Rotation, Origin, ScaleFactor, SpriteEffects.None, mDepth);
            }
            else
            {
                base.Draw();
            }
        }

        public override void PropCollideCallback(Geom geometry1, Geom geometry2, ContactList contactList)
        {
            if (geometry2.Tag is BodyTag)
            {
                Ragdoll ragdoll = ((BodyTag)geometry2.Tag).mRagDoll;

                if (!Hit)
                {
                    Vector2 diff = geometry2.Position - geometry1.Position;
                    // This angle from bumper to body aims the spark particles.
                    float angle = (float)Math.Atan2(diff.Y, diff.X);

                    float linearVel = ragdoll.GetBody("Body").LinearVelocity.Length();

                    // Faster impacts add effects: above 1000 a spark, and above 1500 confetti as
                    // well.
                    if (linearVel > 1000)
                    {
                        ParticleManager.SpawnParticle(ParticleType.SPARK, geometry2.Position, angle);
                    }

                    if (linearVel > 1500)
                    {
                        ParticleManager.SpawnParticle(ParticleType.CONFETTI, geometry2.Position, 0);
                    }

                    Vector2 Direction = diff;
                    Direction.Normalize();

                    // Normalizing a zero vector, when the centres coincide, gives NaN. A zero push
                    // is used instead.
                    if (float.IsNaN(Direction.X))
                    {
                        Direction = Vector2.Zero;
                    }

                    // The push has a fixed strength of 10000 and ignores impact speed.
                    Direction *= 10000;
                    geometry2.Body.ApplyForce(Direction);
                }
            }

            base.PropCollideCallback(geometry1, geometry2, contactList);
        }
    }
}
