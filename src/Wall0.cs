using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using BRABEDOR.Framework;
using BRABEDOR.Screens;
using BRABEDOR.Gameplay;

namespace BRABEDOR
{
    /// <summary>
    /// Wall that uses theme wall data 0 and type WALL0; its behaviour comes from WallBase. The
    /// PropsData overload takes position and rotation from data.Body and scale from data, so a wall
    /// loaded from a map matches one built from explicit values.
    /// </summary>
    public class Wall0 : WallBase
    {
        /// <summary>
        /// Constructor for Wall0
        /// </summary>
        /// <param name="position">Vector2.number-> world position of wall</param>
        /// <param name="scaleFactor">Vector2.number-> scale factor of wall</param>
        /// <param name="rotation">Rotation of wall in radians</param>
        public Wall0(Vector2 position, Vector2 scaleFactor, float rotation) : base(position, scaleFactor, rotation, 
            EntityType.WALL0, ThemeManager.Instance.GetWallData(0))
        {
        }

		/// <summary>
		/// Constructor for Wall0
		/// </summary>
		/// <param name="data">PropsData-> The wall data</param>
        public Wall0(PropsData data) : base(data.Body.Position, data.ScaleFactor, data.Body.Rotation, EntityType.WALL0, ThemeManager.Instance.GetWallData(0))
        {
        }
    }
}
