/*
 * Builds a static rectangular prop with a second, offset rectangle on the same body that reports
 * contacts but never pushes back. When a character's body touches that second rectangle while the
 * prop is not hit, the prop stores itself and a unit normal on the character. Jump plays the
 * sprite once, and Update rewinds and stops it when the last frame is reached.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using BRABEDOR.Screens;
using BRABEDOR.Framework;


namespace BRABEDOR
{
    public class BrickWallJump : Props
    {
        /// <summary>
        /// Sensor rectangle: 35% of the sprite width and the full sprite height, shifted 25 units
        /// times ScaleFactor.X along local X from the body centre.
        /// </summary>
        Geom mGeom2;

        public BrickWallJump(Vector2 position, Vector2 scaleFactor, float rotation)
            : base(EntityType.BRICK_WALL_JUMP)
        {
            mSprite = new Sprite(ScreenManager.Instance.Content, "./texture/props/wall jump brick/wall_jump_brick_", 1, 15, 1, 5, Anchor.MID_MID);
            mSprite.ScaleFactor = scaleFactor;
            mSprite.Loop = false;
            SetupSprite(mSprite);
            SetupPhysics(PhysicsHelper.PhysicsType.RECTANGLE, PhysicsHelper.CollideType.STATIC, 1f, 1f);
            mGeom2 = GeomFactory.Instance.CreateRectangleGeom(PhysicsHelper.PhysicsSimulator, mBody, mSprite.Width * 0.35f, mSprite.Height, Vector2.UnitX * 25 * ScaleFactor.X, 0f);
            mGeom2.Collision = mGeom.Collision;
            // The sensor's contacts are reported but get no physical response, so it only detects
            // overlap while the main rectangle gives the solid surface.
            mGeom2.CollisionResponseEnabled = false;
            Position = position;
            Rotation = rotation;
            ScaleFactor = scaleFactor;
        }

        public BrickWallJump(PropsData data)
            : base(EntityType.BRICK_WALL_JUMP)
        {
            mSprite = new Sprite(ScreenManager.Instance.Content, "./texture/props/wall jump brick/wall_jump_brick_", 1, 15, 1, 5, Anchor.MID_MID);
            mSprite.Loop = false;
            FromData(mSprite, data);
            // As in the other constructor: the sprite's size is already scaled, and the 25-unit
            // offset is scaled here.
            mGeom2 = GeomFactory.Instance.CreateRectangleGeom(PhysicsHelper.PhysicsSimulator, mBody, mSprite.Width * 0.35f, mSprite.Height, Vector2.UnitX * 25 * ScaleFactor.X, 0f);
            mGeom2.Collision = mGeom.Collision;
            mGeom2.CollisionResponseEnabled = false;
        }

        public void Jump()
        {
            mSprite.Play();
        }

        public override void Update(float elapsedMilliseconds)
        {
            base.Update(elapsedMilliseconds);

            // Rewinding to frame 0 and stopping once the last frame is shown keeps the sprite idle
            // until the next Jump plays it from the start.
            if (mSprite.CurrentFrame == mSprite.Frames - 1)
            {
                mSprite.CurrentFrame = 0;
                mSprite.Stop();
            }
        }

        public override void PropCollideCallback(Geom geometry1, Geom geometry2, ContactList contactList)
        {
            if ((geometry2.Tag is BodyTag) && !Hit && (geometry1 == mGeom2))
            {
                // Local +X rotated by the prop's rotation, so for Rotation 0 the normal is (1, 0).
                // Normalizing keeps it unit length whatever the rotation helper returns.
                Vector2 normal = Utility.RotatePoint(Vector2.UnitX, Rotation);
                normal.Normalize();
                ((BodyTag)geometry2.Tag).mCharacter.Wall = this;
                ((BodyTag)geometry2.Tag).mCharacter.WallNormal = normal;
            }
            base.PropCollideCallback(geometry1, geometry2, contactList);
        }
    }
}
