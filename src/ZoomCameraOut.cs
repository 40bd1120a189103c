/*
 * Camera trigger prop that asks the shared camera to ease its zoom toward 0.75 on contact while
 * Hit is false. It is built either from a position, scale and rotation with its own static
 * rectangle physics, or from saved PropsData. Both paths end in Setup, which turns off the body's
 * collision response and hides the prop during single-player play.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Enums;

namespace BRABEDOR
{
    public class ZoomCameraOut : Props
    {
        const string mTextureName = "./texture/props/zoom_camera_out";
        const float mZoomOutScale = 0.75f;

        public ZoomCameraOut(Vector2 position,Vector2 scaleFactor, float rotation)
            : base(EntityType.ZOOM_CAMERA_OUT, scaleFactor, mTextureName)
        {
            SetupPhysics(Framework.PhysicsHelper.PhysicsType.RECTANGLE, Framework.PhysicsHelper.CollideType.STATIC, 1f, 1f);

            Position = position;
            Rotation = rotation;

            Setup();
        }

        public ZoomCameraOut(PropsData data):
            base(EntityType.ZOOM_CAMERA_OUT)
        {
            FromData(mTextureName, data);

            Setup();
        }

        private void Setup()
        {
            // With response disabled, contacts are reported without pushing bodies apart. The prop
            // lists no category of its own and tests against Cat3 only.
            mGeom.CollisionResponseEnabled = false;
            mGeom.CollisionCategories = CollisionCategories.None;
            mGeom.CollidesWith = CollisionCategories.Cat3;

            // Hidden only when the owning screen is a SingleGamePlayScreen.
            if (EntitiesManager.GameScreen is Screens.SingleGamePlayScreen)
            {
                Visible = false;
            }
        }

        public override void PropCollideCallback(Geom geometry1, Geom geometry2, ContactList contactList)
        {
            // The zoom is requested only while Hit is false, but the base handling below runs on
            // every contact.
            if (!Hit)
            {
                Framework.Camera.Instance.SetTargetScale(mZoomOutScale);
                // Quadratic ease in scale mode over 1000, toward the target scale just set.
                Framework.Camera.Instance.SetQuadraticEase(1000, Framework.Camera.CameraEaseMode.EASE_MODE_SCALE);
            }

            base.PropCollideCallback(geometry1, geometry2, contactList);
        }
    }
}
