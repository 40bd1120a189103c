using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Enums;

namespace BRABEDOR
{
    /// <summary>
    /// Trigger prop that zooms the camera back in once when touched; the mirror of ZoomCameraOut.
    /// It has no physical response of its own.
    /// </summary>
    public class ZoomCameraIn : Props
    {
        const string mTextureName = "./texture/props/zoom_camera_in";
        /// <summary>
        /// The closest zoom: Camera clamps its scale to ScaleUpperLimit (1), the scale the
        /// character's launch and a released missile also ease back to.
        /// </summary>
        const float mZoomInScale = 1.0f;

        public ZoomCameraIn(Vector2 position, Vector2 scaleFactor, float rotation)
            : base(EntityType.ZOOM_CAMERA_IN, scaleFactor, mTextureName)
        {
            SetupPhysics(Framework.PhysicsHelper.PhysicsType.RECTANGLE, Framework.PhysicsHelper.CollideType.STATIC, 1f, 1f);

            Position = position;
            Rotation = rotation;

            Setup();
        }

        public ZoomCameraIn(PropsData data)
            : base(EntityType.ZOOM_CAMERA_IN)
        {
            FromData(mTextureName, data);

            Setup();
        }

        private void Setup()
        {
            // Sensor only: contacts reach the callback but never push bodies apart. It belongs to
            // no category and collides only with the ragdoll's Cat3.
            mGeom.CollisionResponseEnabled = false;
            mGeom.CollisionCategories = CollisionCategories.None;
            mGeom.CollidesWith = CollisionCategories.Cat3;

            // Hidden in single-game play; seen in the map editor and its test play.
            if (EntitiesManager.GameScreen is Screens.SingleGamePlayScreen)
            {
                Visible = false;
            }
        }

        public override void PropCollideCallback(Geom geometry1, Geom geometry2, ContactList contactList)
        {
            // Checked before the base call, which sets Hit; it clears again once contact has
            // stopped for the hit delay.
            if (!Hit)
            {
                Framework.Camera.Instance.SetTargetScale(mZoomInScale);
                Framework.Camera.Instance.SetQuadraticEase(1000, Framework.Camera.CameraEaseMode.EASE_MODE_SCALE);
            }

            base.PropCollideCallback(geometry1, geometry2, contactList);
        }
    }
}
