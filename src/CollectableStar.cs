/*
 * Builds a static, animated collectable star, either from a bare position or from loaded
 * PropsData. Both constructors force a physics scale of 0.7, make the body static with collision
 * response off, start the sprite and call Reset.
 */
using System;
using BRABEDOR.Framework;
using Microsoft.Xna.Framework;
using BRABEDOR.Screens;

namespace BRABEDOR
{
    public class CollectableStar : CollectableBase
    {
        private const String mTextureName = "./texture/props/secretstar/star_";

        public CollectableStar(Vector2 position)
            : base(EntityType.COLLECTABLESTAR)
        {
            PropsData p = new PropsData();
            p.Body.Position = position;
            p.Body.Rotation = 0.0f;
            p.Origin = Vector2.Zero;
            p.ScaleFactor = Vector2.One;
            p.Visible = true;
            // Collision response is turned off in the data and again on mGeom after FromData, so
            // contact does not push other bodies.
            p.Geom.CollisionResponseEnabled = false;
            p.PhysicsScale = 0.7f;

            Sprite s = new Sprite(ScreenManager.Instance.Content, mTextureName, 5, 30, 0, 20, Anchor.MID_MID);

            FromData(s, p);
            mSprite.Play();

            mBody.IsStatic = true;
            mBody.LinearDragCoefficient = 5.0f;
            mGeom.CollisionResponseEnabled = false;

            Reset();
        }

        public CollectableStar(PropsData data)
            : base(EntityType.COLLECTABLESTAR)
        {
            // Whatever the loaded data held, the physics scale becomes 0.7.
            data.PhysicsScale = 0.7f;

            Sprite s = new Sprite(ScreenManager.Instance.Content, mTextureName, 5, 30, 0, 20, Anchor.MID_MID);

            FromData(s, data);
            mSprite.Play();

            mBody.IsStatic = true;
            mBody.LinearDragCoefficient = 5.0f;
            mGeom.CollisionResponseEnabled = false;

            Reset();

        }

    }
}
