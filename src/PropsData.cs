#region File Description
//-----------------------------------------------------------------------------
// PropsData.cs
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BRABEDOR.Screens;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using BRABEDOR.Framework;
using System.Xml;
#endregion

namespace BRABEDOR
{
    /// <summary>
    ///  This is base definition of all the where all Hazards and Props Data come from.
    ///  This class holds the data of all these definition which is used by the Map 
    ///  Editor to pass to the game. They are previously loaded xml content of each 
    ///  object in the game. This class also holds physics data for its use.
    /// </summary>
    public class PropsData : IReadXML
    {
        #region Fields

        /// <summary>
        /// Data loaded from XML for one prop or hazard, along with its physics body and geometry.
        /// </summary>
        public string TextureName;

        public Vector2 Origin = Vector2.Zero;

        public Vector2 ScaleFactor = Vector2.One;

        public uint Score;

        public bool Visible = true;

        // Optional Data for Collision Box.
        public PhysicsHelper.CollideType CollideType;

        public Body Body = new Body();

        public Geom Geom = new Geom();

        public PhysicsHelper.PhysicsType PhysicsType = PhysicsHelper.PhysicsType.RECTANGLE;

        public float PhysicsScale = 1;

        #endregion

        #region Initialization

        public PropsData()
        {
            // Props are static unless a caller changes the body afterwards.
            this.Body.IsStatic = true;
        }

        public PropsData(XmlNode xmlNode)
        {
            this.Body.IsStatic = true;
            // Body is static before ReadXML runs, so position and rotation are set on a static
            // body.
            ReadXML(xmlNode);
        }

        #endregion

        public virtual void ReadXML(XmlNode xnode)
        {
            // Unknown attributes are ignored, and a missing attribute leaves its field default,
            // such as a scale of one.
            foreach (XmlAttribute attribute in xnode.Attributes)
            {
                switch (attribute.Name)
                {
                    case "Position":
                        Body.Position = Utility.StringToVec2(attribute.Value);
                        break;
                    case "Rotation":
                        Body.Rotation = Utility.StringToFloat(attribute.Value);
                        break;
                    case "Origin":
                        Origin = Utility.StringToVec2(attribute.Value);
                        break;
                    case "ScaleFactor":
                        ScaleFactor = Utility.StringToVec2(attribute.Value);
                        break;
                }
            }
        }
    }
}
