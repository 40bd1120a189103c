using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Xml;
using BRABEDOR.Screens;
using BRABEDOR.Framework;
using BRABEDOR.Gameplay;

namespace BRABEDOR
{
    /// <summary>
    /// Hazard specific properties.
    /// </summary>
    public class HazardData : IReadXML
    {
        /// <summary>
        /// the origin of the prop's sprite
        /// </summary>
        public Vector2 Origin = Vector2.Zero;

        /// <summary>
        /// the scale factor of the prop's sprite
        /// </summary>
        public Vector2 ScaleFactor = Vector2.One;

        /// <summary>
        /// the prop's sprite's texture name
        /// </summary>
        public String TextureName;

        /// <summary>
        /// the score if the hazard is not a floor
        /// </summary>
        public uint Score;

        /// <summary>
        /// whether the hazard is visible
        /// </summary>
        public bool Visible;

        /// <summary>
        /// the hazard's collision type
        /// </summary>
        public PhysicsHelper.CollideType CollideType;

        /// <summary>
        /// the prop's body
        /// </summary>
        public FarseerGames.FarseerPhysics.Dynamics.Body Body;

        /// <summary>
        /// the prop's geom
        /// </summary>
        public FarseerGames.FarseerPhysics.Collisions.Geom Geom;

        /// <summary>
        /// the prop's physics type
        /// </summary>
        public PhysicsHelper.PhysicsType PhysicsType;

        /// <summary>
        /// the prop's physics scale
        /// </summary>
        public float PhysicsScale;

        /// <summary>
        /// a constructor for HazardData
        /// </summary>
        public HazardData()
        {
            // These are the defaults for any attribute missing from the XML: visible, a static
            // rectangle body and physics scale 1, so FromData builds physics.
            Visible = true;
            Body = new FarseerGames.FarseerPhysics.Dynamics.Body();
            Geom = new FarseerGames.FarseerPhysics.Collisions.Geom();

            Body.IsStatic=true;
            PhysicsType=PhysicsHelper.PhysicsType.RECTANGLE;
            PhysicsScale=1.0f;
        }

        /// <summary>
        /// a constructor for HazardData
        /// </summary>
        public HazardData(System.Xml.XmlNode xmlNode):this()
        {
            // this() sets the defaults first, and the XML then overrides them.
            ReadXML(xmlNode);
        }

        /// <summary>
        /// Reads xml data for the prop
        /// </summary>
        /// <param name="xnode">the xml node</param>
        public virtual void ReadXML(System.Xml.XmlNode xnode)
        {
            // Only Position, Rotation, Origin and ScaleFactor are read. Other attributes,
            // including the Name written by WriteXML, are ignored, and missing ones keep their
            // defaults.
            foreach (System.Xml.XmlAttribute attr in xnode.Attributes)
            {
                switch (attr.Name)
                {
                    case "Position":
                        Body.Position = Utility.StringToVec2(attr.Value);
                        break;
                    case "Rotation":
                        Body.Rotation = Utility.StringToFloat(attr.Value);
                        break;
                    case "Origin":
                        Origin = Utility.StringToVec2(attr.Value);
                        break;
                    case "ScaleFactor":
                        ScaleFactor = Utility.StringToVec2(attr.Value);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// A hazard is a subclass of prop. It contains a virtual methods for collision.
    /// </summary>
    public abstract class Hazard : Entity
    {
        /// <summary>
        /// delay of rechecking a collision.
        /// </summary>
        protected const float mHitDelay = 500;

        /// <summary>
        /// the duration since the last collision hit on this prop
        /// </summary>
        protected float mHitDuration;

        /// <summary>
        /// whether the prop is hit during the frame
        /// </summary>
        protected bool mHit;

        /// <summary>
        /// constructor for Hazard
        /// </summary>
        public Hazard(EntityType type)
            : base(type)
        {
        }

        public Hazard(EntityType type, Vector2 ScaleFactor , string TextureName)
            : base(type, ScaleFactor, TextureName)
        {
        }

        /// <summary>
        /// initialize a prop with data.
        /// </summary>
        /// <param name="textureName">the texture name of the prop</param>
        /// <param name="data">the data of the prop</param>
        protected void FromData(string textureName, HazardData data)
        {
            // The sprite is anchored at its middle.
            FromData(new Sprite(ScreenManager.Instance.Content, textureName, Anchor.MID_MID), data);
        }

        /// <summary>
        /// initialize a prop with data.
        /// </summary>
        /// <param name="sprite">the sprite of the prop</param>
        /// <param name="data">the data of the prop</param>
        protected void FromData(Sprite sprite, HazardData data)
        {
            mSprite = sprite;
            mSprite.ScaleFactor = data.ScaleFactor;
            mIsInit = true;
            // A PhysicsScale of zero or less gives a sprite with no body or geom.
            if (data.PhysicsScale > 0) SetupPhysics(data);
            Position = data.Body.Position;
            Rotation = data.Body.Rotation;
        }
       
        /// <summary>
        /// Setup the physics of the prop
        /// </summary>
        /// <param name="physicsType">the type of the physics</param>
        /// <param name="physicsScale">the scale of the physics</param>
        /// <param name="mass">the mass of the physics</param>
        protected void SetupPhysics(PhysicsHelper.PhysicsType physicsType,
            float physicsScale, float mass)
        {
            // Hazards are always static. With category Cat1 and colliding only with Cat3, geoms
            // outside Cat3 pass through without a callback.
            SetupPhysics(physicsType, PhysicsHelper.CollideType.STATIC, physicsScale, mass);
            mGeom.CollisionCategories = FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat1;
            mGeom.CollidesWith = FarseerGames.FarseerPhysics.Enums.CollisionCategories.Cat3;
        }

		/// <summary>
		/// Setup the physics of the hazard
		/// </summary>
		/// <param name="data">the prop's data</param>
        protected void SetupPhysics(HazardData data)
        {
            // The base setup creates the body and geom first. The values from data are copied onto
            // them afterwards and override what that setup chose.
            SetupPhysics(data.PhysicsType, data.PhysicsScale, data.Body.Mass);
            mBody.Enabled = data.Body.Enabled;
            mBody.IgnoreGravity = data.Body.IgnoreGravity;
            mBody.IsStatic = data.Body.IsStatic;
            mBody.LinearDragCoefficient = data.Body.LinearDragCoefficient;
            mBody.RotationalDragCoefficient = data.Body.RotationalDragCoefficient;
            mBody.Mass = data.Body.Mass;

            mGeom.CollisionEnabled = data.Geom.CollisionEnabled;
            mGeom.CollisionResponseEnabled = data.Geom.CollisionResponseEnabled;
            mGeom.FrictionCoefficient = data.Geom.FrictionCoefficient;
            mGeom.RestitutionCoefficient = data.Geom.RestitutionCoefficient;
        }

        /// <summary>
        /// Dispose the prop
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            EntitiesManager.RemoveHazard(this);
        }

        /// <summary>
        /// update the prop's internal state.
        /// </summary>
        /// <param name="elapsedMilliseconds">time</param>
        public override void Update(float elapsedMilliseconds)
        {
            // Scoring gate: mHit stays set until more than 500 ms pass with no contact, because
            // every contact resets mHitDuration. A ragdoll resting on a hazard scores once; with
            // 16 ms frames, a new hit can score about 32 frames after the last contact.
            if (mHit)
            {
                // if this prop has been hit multiple times enough
                if (mHitDuration > mHitDelay)
                {
                    mHit = false;
                    mHitDuration = 0;
                }
                else
                {
                    mHitDuration += elapsedMilliseconds;
                }
            }
        }

        
        /// <summary>
        /// Write the prop's internal state to xml file.
        /// </summary>
        /// <param name="xmlWriter">the xml file</param>
        public virtual void WriteXML(System.Xml.XmlWriter xmlWriter)
        {
            // FromData must run before WriteXML.
            if (!mIsInit) throw new Exception("no sprite defined yet in this prop!");            

            xmlWriter.WriteStartElement("Entity");
            xmlWriter.WriteStartAttribute("Name");
            xmlWriter.WriteValue(ToString());
            xmlWriter.WriteEndAttribute();

            xmlWriter.WriteStartAttribute("Position");
            // The attribute names match the ones HazardData.ReadXML parses. Rotation is written as
            // a plain float and the vectors go through Vec2ToString.
            xmlWriter.WriteValue(Utility.Vec2ToString(mSprite.Position));
            xmlWriter.WriteEndAttribute();

            xmlWriter.WriteStartAttribute("Rotation");
            xmlWriter.WriteValue(mSprite.Rotation);
            xmlWriter.WriteEndAttribute();

            xmlWriter.WriteStartAttribute("ScaleFactor");
            xmlWriter.WriteValue(Utility.Vec2ToString(mSprite.ScaleFactor));
            xmlWriter.WriteEndAttribute();

            xmlWriter.WriteStartAttribute("Origin");
            xmlWriter.WriteValue(Utility.Vec2ToString(mSprite.Origin));
            xmlWriter.WriteEndAttribute();

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// the callback for when a hazards collides with a geom
        /// </summary>
        /// <param name="geometry1">the first geom</param>
        /// <param name="geometry2">the second geom</param>
        /// <param name="contactList">the contacts</param>
        public virtual void PropCollideCallback(FarseerGames.FarseerPhysics.Collisions.Geom geometry1,
                FarseerGames.FarseerPhysics.Collisions.Geom geometry2, FarseerGames.FarseerPhysics.Collisions.ContactList contactList)
        {
            // Only ragdoll parts tagged with BodyTag count as hits.
            if (geometry2.Tag is BodyTag)
            {
                // if this prop has not been hit before in an update
                if (!mHit)
                {
                    mHit = true;
                    // Passes score 0, the first contact point and the speed of the ragdoll's root
                    // body.
                    GamePlayManager.Instance.HitEntity(this.Type,
                        ((BodyTag)(geometry2.Tag)).mCharacter, 
                        0, contactList[0].Position, ((BodyTag)(geometry2.Tag)).mRagDoll.GetRootBody().LinearVelocity.Length());
                }
                // This resets on every contact, including ones that did not score, so the 500 ms
                // cooldown counts from the last touch.
                mHitDuration = 0;
            }
        }

        public override bool CollideCallback(FarseerGames.FarseerPhysics.Collisions.Geom geometry1, FarseerGames.FarseerPhysics.Collisions.Geom geometry2, FarseerGames.FarseerPhysics.Collisions.ContactList contactList)
        {
            PropCollideCallback(geometry1, geometry2, contactList);
            // Returning true keeps Farseer's collision response, so hazards stay solid as well as
            // scoring.
            return true;
        }
    }
}
