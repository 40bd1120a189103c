/*
 * Builds a jointed physics figure from an XML file and drives it either as a free ragdoll or
 * through keyframe animation. The constructor calls Open, which reads body parts, joints and
 * animations into lists with name-to-index dictionaries. Open then creates a Farseer body and geom
 * for each part, a revolute joint for each joint part, and either an AngleJoint or an
 * AngleLimitJoint for it. Play swaps the limit joints for AngleJoints and sets flags, Update then
 * advances frames and RefreshFrame steers the AngleJoint target angles, and Stop puts the limit
 * joints back. Index i means the same joint in mJointParts, mTargetAngle and every keyframe's
 * JointKeyFrame list, so keyframes must give one rotation per joint in joint order. SetPosition
 * and MatchRagDoll move the bodies and then rebuild every joint at the new place.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Enums;

using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace BRABEDOR.Framework
{
    //physics ragdoll built from body parts and joints, with keyframe animation
    public class Ragdoll
    {
        /// <summary>
        /// Frame index inside the current animation; Stop sets it back to 0, and so does NextFrame
        /// when looping wraps around.
        /// </summary>
        public int CurrentFrame
        {
            get
            {
                return mCurrentFrame;
            }
        }

        /// <summary>
        /// Index into mAnimations, or -1 when nothing is selected: at start, after Stop, or after
        /// Play with an unknown name.
        /// </summary>
        public int CurrentAnimationIndex
        {
            get
            {
                return mCurrentAnimation;
            }
        }

        /// <summary>
        /// Returns an empty string when no animation is selected or the stored index is past the
        /// end of the list.
        /// </summary>
        public string CurrentAnimationName
        {
            get
            {
                if (mCurrentAnimation != -1 && mCurrentAnimation < mAnimations.Count)
                {
                    return mAnimations[mCurrentAnimation].Name;
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Update multiplies deltaTime by this before adding it to mFrameTime, so 2 advances frames
        /// twice as fast and 0 keeps the current frame from ever advancing.
        /// </summary>
        public float PlaySpeed
        {
            get
            {
                return mPlaySpeed;
            }
            set
            {
                mPlaySpeed = value;
            }
        }

        /// <summary>
        /// Read by NextFrame at the end of an animation. Without looping, the frame counter keeps
        /// climbing past the last frame and RefreshFrame holds the last keyframe's pose. PlayedOnce
        /// is set either way.
        /// </summary>
        public bool Loop
        {
            get
            {
                return mLoop;
            }
            set
            {
                mLoop = value;
            }
        }

        /// <summary>
        /// Only copied onto the AngleJoints inside EnableRagDoll(false), which runs on Play or on a
        /// reposition during animation. A new value set mid-animation takes effect at the next such
        /// call. The constructor sets it to 1000.
        /// </summary>
        public float MaxImpulse
        {
            get
            {
                return mMaxImpulse;
            }
            set
            {
                mMaxImpulse = value;
            }
        }

        /// <summary>
        /// Multiplier that Transit applies to the angle difference between the current pose and the
        /// first keyframe; the default is 0.5.
        /// </summary>
        public float TransitionSpeed
        {
            get
            {
                return mTransitionSpeed;
            }
            set
            {
                mTransitionSpeed = value;
            }
        }

        /// <summary>
        /// Live position of the root part's physics body, not the spawn position stored in
        /// mPosition.
        /// </summary>
        public Vector2 Position
        {
            get
            {
                return mBodyParts[mRootNode].PhyBody.Position;
            }
        }

        /// <summary>
        /// Root body's position from the previous physics step, as kept by the body.
        /// </summary>
        public Vector2 LastPosition
        {
            get
            {
                return mBodyParts[mRootNode].PhyBody.LastPosition;
            }
        }

        /// <summary>
        /// Linear velocity of the root body only; other parts can move differently.
        /// </summary>
        public Vector2 Velocity
        {
            get
            {
                return mBodyParts[mRootNode].PhyBody.LinearVelocity;
            }
        }

        /// <summary>
        /// The ragdoll-wide scale given to the constructor; SetPosition does not change it.
        /// </summary>
        public Vector2 Scale
        {
            get
            {
                return mScale;
            }
        }

        /// <summary>
        /// The root body's rotation in radians, as the physics engine holds it. The constructor's
        /// rotation argument is in degrees.
        /// </summary>
        public float Rotation
        {
            get
            {
                return GetRootBody().Rotation;
            }
        }

        /// <summary>
        /// Set by NextFrame once the frame passes the animation's last frame, and cleared by Play.
        /// </summary>
        public bool PlayedOnce
        {
            get
            {
                return mPlayedOnce;
            }
        }

        /// <summary>
        /// Three fields carry initializers: play speed defaults to 1, no animation is selected
        /// (-1), and transition speed is 0.5.
        /// </summary>
        protected float mPlaySpeed = 1f;
        protected int mCurrentAnimation = -1;
        protected float mTransitionSpeed = 0.5f;

        protected GraphicsDevice mGraphics;
        protected ContentManager mContent;
        /// <summary>
        /// Bodies and joints are created and removed through this simulator. The rectangle geoms
        /// are registered, and Delete works, through PhysicsHelper.PhysicsSimulator instead.
        /// </summary>
        protected PhysicsSimulator mPhysicsSimulator;
        protected Character mCharacter;

        /// <summary>
        /// Built by the XML readers in document order. mTargetAngle gets one entry per joint, in
        /// the same order as mJointParts.
        /// </summary>
        protected List<BodyPart> mBodyParts;
        protected List<JointPart> mJointParts;
        protected List<Animation> mAnimations;
        protected List<float> mTargetAngle;

        /// <summary>
        /// Name-to-index maps into the three lists above. Dictionary.Add fills them, so names must
        /// be unique.
        /// </summary>
        protected Dictionary<string, int> mBodyPartName;
        protected Dictionary<string, int> mJointName;
        protected Dictionary<string, int> mAnimationName;

        /// <summary>
        /// Spawn position, ragdoll-wide scale, and rotation in degrees. Open and the constructor
        /// use them to place parts; later moves read the live bodies instead.
        /// </summary>
        protected Vector2 mPosition;
        protected Vector2 mScale;
        protected float mRotation;

        /// <summary>
        /// Index of the root part. It falls back to 0 when the requested name is not found.
        /// </summary>
        protected int mRootNode;
        /// <summary>
        /// Taken from the ragdoll element's "origin" attribute, and zero when that attribute is
        /// absent. It is added to every part position and joint anchor.
        /// </summary>
        protected Vector2 mWorldOffset;
        protected float mMaxImpulse;

        /// <summary>
        /// Milliseconds spent in the current frame. Update compares it with SPF * 1000, so
        /// deltaTime is expected in milliseconds.
        /// </summary>
        protected float mFrameTime;
        protected int mCurrentFrame;

        /// <summary>
        /// mAnimating is set by Play and cleared by Stop. mPlay is cleared by Pause. mTransiting is
        /// set by Play and then updated by each Transit call.
        /// </summary>
        protected bool mAnimating;
        protected bool mPlay;
        protected bool mLoop;
        protected bool mPlayedOnce;
        protected bool mTransiting;

        //constructor of ragdoll, read xml data, and create agdoll based on xml data
        public Ragdoll(GraphicsDevice graphicsDevice, ContentManager content, PhysicsSimulator physicsSimulator, string xmlDoc, Vector2 position,float rotation, Vector2 scale,string rootNode, Character character)
        {
            mGraphics = graphicsDevice;
            mContent = content;
            mPhysicsSimulator = physicsSimulator;
            mCharacter = character;

            mBodyParts = new List<BodyPart>();
            mJointParts = new List<JointPart>();
            mAnimations = new List<Animation>();
            mTargetAngle = new List<float>();

            mBodyPartName = new Dictionary<string, int>();
            mJointName = new Dictionary<string, int>();
            mAnimationName = new Dictionary<string, int>();

            // These must be set before Open runs, because Open reads mPosition, mScale and
            // mRotation to place the bodies. It also needs mContent for textures and
            // mPhysicsSimulator for the factories.
            mPosition = position;
            mScale = scale;
            mRotation = rotation;

            Open(xmlDoc);
            // An unknown root name silently picks the first part. With no parts at all, Position,
            // GetRootBody and the root-force methods would throw.
            if (mBodyPartName.ContainsKey(rootNode))
            {
                mRootNode = mBodyPartName[rootNode];
            }
            else
            {
                mRootNode = 0;
            }
            
            // Set after Open, so the joints created there do not get it. It only reaches
            // AngleJoints through EnableRagDoll(false).
            MaxImpulse = 1000;
        }

        //open and parse a xml doc of ragdoll
        private void Open(string filename)
        {
            // The argument is a file path loaded straight from disk, not a content-pipeline asset.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(filename);
            // Only top-level "ragdoll" elements are read. Their collections are handled in
            // document order, so bodyPartCollection must come before jointCollection: the joint
            // reader checks part names against mBodyPartName.
            foreach (XmlNode node in xmlDoc.ChildNodes)
            {
                if (node.Name == "ragdoll")
                {
                    foreach (XmlAttribute attribute in node.Attributes)
                    {
                        if (attribute.Name == "origin")
                        {
                            mWorldOffset = Utility.StringToVec2(attribute.Value);
                        }
                    }

                    foreach (XmlNode childNode in node.ChildNodes)
                    {
                        switch (childNode.Name)
                        {
                            case "bodyPartCollection":
                                ReadBodyPartElement(childNode);
                                break;

                            case "jointCollection":
                                ReadJointPartElement(childNode);
                                break;

                            case "animationCollection":
                                ReadAnimationElement(childNode);
                                break;
                        }
                    }
                }
            }

            // A new BodyTag is made for each part and then shared by that part's body and geom.
            BodyTag tag = null;
            //create instance of body parts, and store them
            foreach (BodyPart bodyPart in mBodyParts)
            {
                // Circle parts use Size.X as the radius. For example, Size.X 20 with part scale 1
                // and ragdoll scale 2 gives a radius of 40. Size.Y is ignored.
                if (bodyPart.Type == BodyType.CIRCLE)
                {
                    bodyPart.PhyBody = FarseerGames.FarseerPhysics.Dynamics.BodyFactory.Instance.CreateCircleBody(mPhysicsSimulator,
                        bodyPart.Size.X * bodyPart.Scale.X * mScale.X,
                        bodyPart.Mass);

                    // The local offset (Size/2 - Origin) * scales moves the shape so that the body
                    // position sits at the sprite origin. Draw renders at that same origin, so
                    // shape and sprite line up. For example, Size (40,20) with Origin (0,10) gives
                    // an offset of (20,0) before scaling.
                    bodyPart.PhyGeom = FarseerGames.FarseerPhysics.Collisions.GeomFactory.Instance.CreateCircleGeom(mPhysicsSimulator,
                        bodyPart.PhyBody,
                        bodyPart.Size.X * bodyPart.Scale.X * mScale.X,
                        bodyPart.Segment,
                        (bodyPart.Size * 0.5f - bodyPart.Origin) * bodyPart.Scale * mScale,
                        0.0f);
                }
                else
                {
                    // Rectangle bodies and geoms use both scaled Size components as width and
                    // height, with the same origin-based offset as circles.
                    bodyPart.PhyBody = FarseerGames.FarseerPhysics.Dynamics.BodyFactory.Instance.CreateRectangleBody(mPhysicsSimulator,
                        bodyPart.Size.X * bodyPart.Scale.X * mScale.X,
                        bodyPart.Size.Y * bodyPart.Scale.Y * mScale.Y,
                        bodyPart.Mass);

                    bodyPart.PhyGeom = FarseerGames.FarseerPhysics.Collisions.GeomFactory.Instance.CreateRectangleGeom(
                    bodyPart.PhyBody,
                    bodyPart.Size.X * bodyPart.Scale.X * mScale.X,
                    bodyPart.Size.Y * bodyPart.Scale.Y * mScale.Y,
                    (bodyPart.Size * 0.5f - bodyPart.Origin) * bodyPart.Scale * mScale,
                    0.0f, 0.0f);
                    // Only rectangle geoms are handed to AddMoving. Unlike the circle geom, the
                    // rectangle geom is created without a simulator argument.
                    PhysicsHelper.PhysicsSimulator.AddMoving(bodyPart.PhyGeom);
                }
                // The part's own rotation and the ragdoll rotation are both in degrees here and
                // are added after conversion to radians.
                bodyPart.PhyBody.Rotation = MathHelper.ToRadians(bodyPart.Rotation) + MathHelper.ToRadians(mRotation);
                // The part position is rotated about the ragdoll origin, scaled, and added to the
                // spawn position plus the world offset. With rotation 0, spawn (100,50), zero
                // offset, part (0,10) and scale (2,2), the body lands at (100,70).
                bodyPart.PhyBody.Position = mPosition + mWorldOffset + Utility.RotatePoint(bodyPart.Position, MathHelper.ToRadians(mRotation)) * mScale;

                bodyPart.PhyGeom.RestitutionCoefficient = bodyPart.Restitution;
                bodyPart.PhyGeom.FrictionCoefficient = bodyPart.Friction;

                // The XML reader never sets these two fields, so every part keeps the BodyPart
                // defaults: Cat3, and the enum's default value for CollidesWith.
                bodyPart.PhyGeom.CollisionCategories = bodyPart.CollideCategory;
                bodyPart.PhyGeom.CollidesWith = bodyPart.CollideWith;

                // The tag links each body and geom back to its part name, owning Character and
                // this Ragdoll, for any code that only holds the physics object.
                tag = new BodyTag();
                tag.mName = bodyPart.Name;
                tag.mCharacter = mCharacter;
                tag.mRagDoll = this;
                bodyPart.PhyBody.Tag = tag;
                bodyPart.PhyGeom.Tag = tag;
            }

            //create instance of joint between body part
            foreach (JointPart jointPart in mJointParts)
            {
                // Throws KeyNotFoundException when body0 or body1 was missing or named an unknown
                // part, because the joint reader then leaves the name as an empty string.
                jointPart.BodyPart0 = mBodyParts[mBodyPartName[jointPart.Body0]];
                jointPart.BodyPart1 = mBodyParts[mBodyPartName[jointPart.Body1]];

                // The anchor goes through the same rotate, scale and offset transform as the part
                // positions, so it keeps its place relative to the parts.
                jointPart.RevoluteJoint = FarseerGames.FarseerPhysics.Dynamics.JointFactory.Instance.CreateRevoluteJoint(mPhysicsSimulator, jointPart.BodyPart0.PhyBody, jointPart.BodyPart1.PhyBody,
                    mPosition + mWorldOffset + Utility.RotatePoint(jointPart.Anchor, MathHelper.ToRadians(mRotation)) * mScale);

                // A lower and upper limit of both zero means an unlimited joint, which gets a
                // plain AngleJoint. Any nonzero limit gets an AngleLimitJoint built from the
                // limits in degrees.
                if (jointPart.UpperLimit == 0 && jointPart.LowerLimit == 0)
                {
                    jointPart.AngleJoint = FarseerGames.FarseerPhysics.Dynamics.JointFactory.Instance.CreateAngleJoint(mPhysicsSimulator, jointPart.BodyPart0.PhyBody, jointPart.BodyPart1.PhyBody);
                }
                else
                {
                    jointPart.AngleLimitJoint = FarseerGames.FarseerPhysics.Dynamics.JointFactory.Instance.CreateAngleLimitJoint(mPhysicsSimulator, jointPart.BodyPart0.PhyBody, jointPart.BodyPart1.PhyBody,
                        MathHelper.ToRadians(jointPart.LowerLimit), MathHelper.ToRadians(jointPart.UpperLimit));
                }
                // Records the child's rotation minus the parent's at spawn time;
                // EnableRagDoll(false) overwrites the entry with the live value.
                mTargetAngle.Add(jointPart.BodyPart1.PhyBody.Rotation - jointPart.BodyPart0.PhyBody.Rotation);
            }
        }

        //read body part info from xml
        private void ReadBodyPartElement(XmlNode xmlNode)
        {
            BodyPart bodyPart;
            string name;
            foreach (XmlNode bodyNode in xmlNode.ChildNodes)
            {
                if (bodyNode.Name == "bodyPart")
                {
                    bodyPart = new BodyPart();
                    // Parts without a name attribute are stored under "default", while their Name
                    // field stays an empty string.
                    name = "default";
                    foreach (XmlAttribute attribute in bodyNode.Attributes)
                    {
                        switch (attribute.Name)
                        {
                            case "name":
                                name = attribute.Value;
                                bodyPart.Name = name;
                                break;
                            case "mass":
                                bodyPart.Mass = Utility.StringToFloat(attribute.Value);
                                break;

                            case "type":
                                // The type comparison ignores case. Any value other than "circle"
                                // falls back to a rectangle, the same as "rectangle" itself.
                                if (string.Compare(attribute.Value, "circle", true) == 0)
                                {
                                    bodyPart.Type = BodyType.CIRCLE;
                                }
                                else if (string.Compare(attribute.Value, "rectangle", true) == 0)
                                {
                                    bodyPart.Type = BodyType.RECTANGLE;
                                }
                                else
                                {
                                    bodyPart.Type = BodyType.RECTANGLE;
                                }
                                break;

                            case "segment":
                                // Convert.ToInt32 throws FormatException if the segment count is
                                // not an integer; the same applies to the other integer attributes
                                // below.
                                bodyPart.Segment = Convert.ToInt32(attribute.Value);
                                break;

                            case "size":
                                bodyPart.Size = Utility.StringToVec2(attribute.Value);
                                break;

                            case "position":
                                bodyPart.Position = Utility.StringToVec2(attribute.Value);
                                break;

                            case "scale":
                                bodyPart.Scale = Utility.StringToVec2(attribute.Value);
                                break;

                            case "rotation":
                                bodyPart.Rotation = Utility.StringToFloat(attribute.Value);
                                break;

                            case "depth":
                                bodyPart.Depth = Utility.StringToFloat(attribute.Value);
                                break;

                            case "color":
                                bodyPart.Color = Utility.StringToColor(attribute.Value);
                                break;

                            case "texture":
                                bodyPart.TextureFile = attribute.Value;
                                // The texture is loaded as soon as the attribute is read. The
                                // extension is stripped because content assets are named without
                                // one, so "parts/arm.png" loads "parts/arm".
                                bodyPart.Texture = mContent.Load<Texture2D>(RemoveExtension(bodyPart.TextureFile));
                                break;

                            case "origin":
                                bodyPart.Origin = Utility.StringToVec2(attribute.Value);
                                break;

                            // The three bounding-box values are stored on the part but not read
                            // anywhere in this class.
                            case "bboffset":
                                bodyPart.BBOffset = Utility.StringToVec2(attribute.Value);
                                break;

                            case "bbrotation":
                                bodyPart.BBRotation = Utility.StringToFloat(attribute.Value);
                                break;

                            case "bbscale":
                                bodyPart.BBScale = Utility.StringToVec2(attribute.Value);
                                break;

                            case "friction":
                                bodyPart.Friction = Utility.StringToFloat(attribute.Value);
                                break;

                            case "restitution":
                                bodyPart.Restitution = Utility.StringToFloat(attribute.Value);
                                break;

                        }
                    }

                    mBodyParts.Add(bodyPart);
                    // Dictionary.Add throws on a duplicate name. A part with no name attribute
                    // is stored as "default", so two unnamed parts also throw.
                    mBodyPartName.Add(name, mBodyParts.Count - 1);
                }
            }
        }

        //remove file extention from a filename
        private string RemoveExtension(string filename)
        {
            // With an empty extension, ChangeExtension leaves a trailing period, such as
            // "parts/arm.png" becoming "parts/arm.", and the Remove call then drops that period.
            // An empty filename comes back empty, and removing at index -1 throws
            // ArgumentOutOfRangeException.
            string tempName = Path.ChangeExtension(filename, "");
            return tempName.Remove(tempName.Length - 1,1);
        }

        //read joint info from xml
        private void ReadJointPartElement(XmlNode xmlNode)
        {
            JointPart jointPart;
            string name;
            foreach (XmlNode jointPartNode in xmlNode.ChildNodes)
            {
                if (jointPartNode.Name == "joint")
                {
                    jointPart = new JointPart();
                    name = "default";
                    foreach (XmlAttribute attribute in jointPartNode.Attributes)
                    {
                        switch (attribute.Name)
                        {
                            case "name":
                                name = attribute.Value;
                                jointPart.Name = name;
                                break;

                            case "body0":
                                // Only names of already-read parts are accepted; otherwise Body0
                                // stays empty and Open fails when it resolves the joint.
                                if (mBodyPartName.ContainsKey(attribute.Value))
                                {
                                    jointPart.Body0 = attribute.Value;
                                }
                                
                                break;

                            case "body1":
                                if (mBodyPartName.ContainsKey(attribute.Value))
                                {
                                    jointPart.Body1 = attribute.Value;
                                }
                                break;

                            case "upperLimit":
                                // Limits are in degrees and are converted when the AngleLimitJoint
                                // is built. Leaving both out, or setting both to 0, makes the
                                // joint unlimited.
                                jointPart.UpperLimit = Utility.StringToFloat(attribute.Value);
                                break;

                            case "lowerLimit":
                                jointPart.LowerLimit = Utility.StringToFloat(attribute.Value);
                                break;

                            case "anchor":
                                // The anchor is in the same local space as part positions and goes
                                // through the same transform in Open, SetPosition and
                                // MatchRagDoll.
                                jointPart.Anchor = Utility.StringToVec2(attribute.Value);
                                break;
                        }
                    }

                    mJointParts.Add(jointPart);
                    // Unnamed joints are stored as "default" in the same way, so a duplicate
                    // here throws ArgumentException.
                    mJointName.Add(name, mJointParts.Count - 1);
                }
            }
        }

        //read animation info from xml
        private void ReadAnimationElement(XmlNode xmlNode)
        {
            Animation animation;
            KeyFrame keyFrame;
            string name;
            foreach (XmlNode animationNode in xmlNode.ChildNodes)
            {
                if (animationNode.Name == "animation")
                {
                    animation = new Animation();
                    name = "default";
                    foreach (XmlAttribute attribute in animationNode.Attributes)
                    {
                        switch (attribute.Name)
                        {
                            case "name":
                                name = attribute.Value;
                                animation.Name = name;
                                break;

                            case "fps":
                                // If fps is 0, SPF becomes infinity and frames never advance. If
                                // the attribute is left out, FPS and SPF keep their defaults of 15
                                // frames a second.
                                animation.FPS = Convert.ToInt32(attribute.Value);
                                // Seconds per frame. For example, fps 15 gives about 0.0667 s,
                                // which Update turns into about 66.7 ms.
                                animation.SPF = 1.0f / animation.FPS;
                                break;

                            case "framecount":
                                // Number of frames before the animation ends or loops; it defaults
                                // to 15 and is independent of how many keyframes are listed.
                                animation.Frame = Convert.ToInt32(attribute.Value);
                                break;
                        }
                    }

                    foreach (XmlNode keyframeNode in animationNode.ChildNodes)
                    {
                        if (keyframeNode.Name == "keyframe")
                        {
                            keyFrame = new KeyFrame();
                            ReadKeyFrameElement(keyframeNode, keyFrame);
                            // A duplicate frame number makes Dictionary.Add throw. KeyFrameIndex
                            // keeps document order, and RefreshFrame's search relies on keyframes
                            // listed in ascending frame order.
                            animation.KeyFrames.Add(keyFrame.Frame, keyFrame);
                            animation.KeyFrameIndex.Add(keyFrame.Frame);
                        }
                    }

                    mAnimations.Add(animation);
                    // Animations follow the same rule: a second unnamed or a duplicate name
                    // makes Add throw.
                    mAnimationName.Add(name, mAnimations.Count - 1);
                }
            }
        }

        //read key frame info from xml
        private void ReadKeyFrameElement(XmlNode xmlNode, KeyFrame keyframe)
        {
            foreach (XmlAttribute attribute in xmlNode.Attributes)
            {
                if (attribute.Name == "frame")
                {
                    // A keyframe without a frame attribute stays at frame 0.
                    keyframe.Frame = Convert.ToInt32(attribute.Value);
                }
            }
            {
                {
                    foreach (XmlNode keyframeNode in xmlNode.ChildNodes)
                    {
                        if (keyframeNode.Name == "jointKey")
                        {
                            foreach (XmlAttribute attribute in keyframeNode.Attributes)
                            {
                                if (attribute.Name == "rotation")
                                {
                                    // Each jointKey adds its rotation in degrees, in document
                                    // order, and position i is later used for joint i. A jointKey
                                    // with no rotation adds nothing and shifts the later values
                                    // onto earlier joints.
                                    keyframe.JointKeyFrame.Add(Utility.StringToFloat(attribute.Value));
                                }
                            }
                        }
                    }
                }
            }
        }

        //run the animation named "animation"
        public bool Play(string animation)
        {
            // An unknown name returns false and clears the selection, without touching the other
            // animation flags.
            if (mAnimationName.ContainsKey(animation))
            {
                if (mAnimating)
                {
                    // Stopping first resets the frame time and frame to 0 and restores the limit
                    // joints, so the new animation starts from frame 0.
                    Stop();
                }
                mAnimating = true;
                mPlay = true;
                mPlayedOnce = false;
                mTransiting = true;
                mCurrentAnimation = mAnimationName[animation];
                // Swaps the limit joints for AngleJoints that hold the current pose, so the
                // keyframe targets can steer every joint.
                EnableRagDoll(false);
                return true;
            }
            else
            {
                mCurrentAnimation = -1;
                return false;
            }
        }

        //pause animation
        public void Pause()
        {
            // Pause only clears mPlay. mAnimating stays true, so the AngleJoints keep their last
            // targets and Update skips the free-ragdoll branch. Within this class only Play sets
            // mPlay again, and it restarts from frame 0.
            if(mAnimating)
            {
                if(mPlay)
                {
                    mPlay = false;
                    return;
                }
            }
        }

        //stop animation
        public void Stop()
        {
            mPlay = false;
            mTransiting = false;
            mAnimating = false;
            // For limited joints this rebuilds the AngleLimitJoint and drops the AngleJoint.
            // Unlimited joints keep their AngleJoint with the last animated target and MaxImpulse.
            EnableRagDoll(true);
            mFrameTime = 0;
            mCurrentAnimation = -1;
            mCurrentFrame = 0;
        }

        //proceed to next frame, if play till the end, will return to begining
        private void NextFrame()
        {
            if (mAnimating)
            {
                if (mCurrentAnimation < mAnimations.Count && mCurrentAnimation >= 0)
                {
                    // With Frame 15, valid frames are 0 to 14. Reaching 15 sets PlayedOnce and,
                    // when looping, wraps back to 0.
                    mCurrentFrame ++;
                    if (mCurrentFrame > mAnimations[mCurrentAnimation].Frame - 1)
                    {
                        if (mLoop)
                        {
                            mCurrentFrame = 0;
                        }
                        mPlayedOnce = true;
                    }
                }
            }
        }

        //interpolate joint target angles for the current frame
        private void RefreshFrame()
        {
            if (mCurrentAnimation == -1)
            {
                return;
            }
            // This finds the nearest keyframe at or before the current frame and the first one
            // after it. Past the last keyframe, nextKeyFrame is that keyframe too, so its pose is
            // held.
            int prevKeyFrame = 0;
            int nextKeyFrame = 0;
            // Worked case: with keyframes 0, 10 and 20 at current frame 4, prev is 0 and next is
            // 10. At frame 25 both are 20.
            for (int i = 0; i < mAnimations[mCurrentAnimation].KeyFrameIndex.Count; i ++)
            {
                if (mAnimations[mCurrentAnimation].KeyFrameIndex[i] <= mCurrentFrame)
                {
                    prevKeyFrame = mAnimations[mCurrentAnimation].KeyFrameIndex[i];
                    nextKeyFrame = prevKeyFrame;
                }
                if (mAnimations[mCurrentAnimation].KeyFrameIndex[i] > mCurrentFrame)
                {
                    nextKeyFrame = mAnimations[mCurrentAnimation].KeyFrameIndex[i];
                    break;
                }
            }
            float totalMs = 1.0f;
            float elapsedMs = 0.0f;
            // When both indices match, the blend mixes a keyframe with itself, so the timing
            // values do not change the result.
            if (nextKeyFrame == prevKeyFrame)
            {
                totalMs = mAnimations[mCurrentAnimation].SPF * 1000f;
                elapsedMs = mFrameTime;
            }
            else
            {
                totalMs = ((float)(nextKeyFrame - prevKeyFrame)) * mAnimations[mCurrentAnimation].SPF * 1000f;
                // Elapsed time counts the whole frames since prev plus the time inside the current
                // frame. At 15 fps, frame 4 with 33.3 ms elapsed gives 300 of 666.7 ms, so the
                // blend factor is 0.45.
                elapsedMs = (mCurrentFrame - prevKeyFrame) * mAnimations[mCurrentAnimation].SPF * 1000f + mFrameTime;
            }
            float percentComp = elapsedMs / totalMs;
            for (int i = 0; i < mJointParts.Count; i ++)
            {
                // Keyframe angles are blended in degrees and then converted. This needs an
                // AngleJoint on every joint, which Play ensures through EnableRagDoll(false), and
                // at least one keyframe rotation per joint. When the current frame comes before
                // the first listed keyframe, prev stays 0, so a keyframe at frame 0 must exist.
                mJointParts[i].AngleJoint.TargetAngle = MathHelper.ToRadians(
                    mAnimations[mCurrentAnimation].KeyFrames[prevKeyFrame].JointKeyFrame[i] * (1 - percentComp) +
                    mAnimations[mCurrentAnimation].KeyFrames[nextKeyFrame].JointKeyFrame[i] * percentComp);
            }
        }

        //transit from previous motion into final motion if then are total different at begining
        private void Transit()
        {
            if (mCurrentAnimation == -1)
            {
                return;
            }
            // Reads the first listed keyframe, so an animation with no keyframes throws here.
            int prevKeyFrame =mAnimations[mCurrentAnimation].KeyFrameIndex[0];
            bool cont = false;
            for (int i = 0; i < mJointParts.Count; i++)
            {
                float targetAngle = MathHelper.ToRadians(mAnimations[mCurrentAnimation].KeyFrames[prevKeyFrame].JointKeyFrame[i]);
                float currentAngle = mJointParts[i].BodyPart1.PhyBody.Rotation - mJointParts[i].BodyPart0.PhyBody.Rotation;
                float angleDiff0 = Math.Abs(targetAngle - currentAngle);
                float angleDiff1 = Math.Abs(currentAngle - targetAngle);
                // The threshold of 1 is in radians, about 57 degrees.
                if (angleDiff0 > angleDiff1 && angleDiff0 > 1f)
                {
                    mJointParts[i].AngleJoint.TargetAngle = (targetAngle - currentAngle) * mTransitionSpeed;
                    cont = true;
                }
                else if (angleDiff1 > angleDiff0 && angleDiff1 > 1f)
                {
                    mJointParts[i].AngleJoint.TargetAngle = (currentAngle - targetAngle) * mTransitionSpeed;
                    cont = true;
                }
            }
            // The joint loop's outcome, recorded in cont, is kept here: while it is true, the next
            // Update calls Transit again, and once it is false, frame playback begins.
            mTransiting = cont;
        }

        //enable/disable the ragdoll joint setup
        private void EnableRagDoll(bool state)
        {
            if (state)
            {
                for (int i = 0; i < mJointParts.Count; i ++)
                {
                    // Unlimited joints only need an AngleJoint; one is created if none exists.
                    if (mJointParts[i].UpperLimit == 0 && mJointParts[i].LowerLimit == 0 && mJointParts[i].AngleJoint == null)
                    {
                        mJointParts[i].AngleJoint = FarseerGames.FarseerPhysics.Dynamics.JointFactory.Instance.CreateAngleJoint(mPhysicsSimulator,
                            mJointParts[i].BodyPart0.PhyBody, mJointParts[i].BodyPart1.PhyBody);
                    }
                    else if ((mJointParts[i].UpperLimit != 0 || mJointParts[i].LowerLimit != 0) && mJointParts[i].AngleLimitJoint == null)
                    {
                        mJointParts[i].AngleLimitJoint = FarseerGames.FarseerPhysics.Dynamics.JointFactory.Instance.CreateAngleLimitJoint(mPhysicsSimulator,
                        mJointParts[i].BodyPart0.PhyBody, mJointParts[i].BodyPart1.PhyBody, MathHelper.ToRadians(mJointParts[i].LowerLimit), MathHelper.ToRadians(mJointParts[i].UpperLimit));
                        if (mJointParts[i].AngleJoint != null)
                        {
                            mPhysicsSimulator.Remove(mJointParts[i].AngleJoint);
                            mJointParts[i].AngleJoint = null;
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < mJointParts.Count; i ++)
                {
                    if (mJointParts[i].AngleLimitJoint != null)
                    {
                        // Any limit joint is removed so that only the AngleJoint constrains the
                        // angle while animating.
                        mPhysicsSimulator.Remove(mJointParts[i].AngleLimitJoint);
                        mJointParts[i].AngleLimitJoint = null;
                    }
                    if (mJointParts[i].AngleJoint == null)
                    {
                        mJointParts[i].AngleJoint = FarseerGames.FarseerPhysics.Dynamics.JointFactory.Instance.CreateAngleJoint(mPhysicsSimulator,
                            mJointParts[i].BodyPart0.PhyBody, mJointParts[i].BodyPart1.PhyBody);
                    }
                    // The target is set to the live relative angle, so each joint holds the pose
                    // it has now instead of snapping. The cached angle in mTargetAngle is
                    // refreshed at the same time.
                    mTargetAngle[i] = mJointParts[i].BodyPart1.PhyBody.Rotation - mJointParts[i].BodyPart0.PhyBody.Rotation;
                    mJointParts[i].AngleJoint.TargetAngle = mTargetAngle[i];
                    mJointParts[i].AngleJoint.MaxImpulse = mMaxImpulse;
                }
            }
        }

        //update the info of the ragdoll, play animation, or pull overstretched parts back toward the root
        public virtual void Update(float deltaTime)
        {
            //if playing an animation, run the frame one by one to complete the animation, else, do physics motion
            if (mAnimating && mPlay)
            {
                if (!mTransiting)
                {
                    // The threshold is in milliseconds. The tick that crosses it resets the time
                    // and does not add that tick's delta. At 16.7 ms ticks and 15 fps, the time
                    // reaches 66.8 on the fourth tick and the frame advances on the fifth.
                    if (mFrameTime >= mAnimations[mCurrentAnimation].SPF * 1000.0)
                    {
                        mFrameTime = 0;
                        NextFrame();
                    }
                    else
                    {
                        mFrameTime += deltaTime * mPlaySpeed;
                    }

                    // Runs every tick, so the targets move smoothly within a frame and not only at
                    // frame changes.
                    RefreshFrame();
                }
                else
                {
                    Transit();
                }
            }

            // Runs in ragdoll mode only. It checks joints that have both a revolute joint and a
            // limit joint, which means the limited joints.
            if (!mAnimating)
            {
                for (int i = 0; i < mJointParts.Count; i++)
                {
                    if (mJointParts[i].RevoluteJoint != null && mJointParts[i].AngleLimitJoint != null)
                    {
                        // When the pin drifts more than 20 apart, the child part stops colliding,
                        // loses its dynamics, and is sent toward the root body. Its speed is ten
                        // times the error, so an error of 30 gives 300.
                        if (mJointParts[i].RevoluteJoint.JointError > 20f)
                        {
                            mJointParts[i].BodyPart1.PhyGeom.CollisionEnabled = false;
                            mJointParts[i].BodyPart1.PhyGeom.CollisionResponseEnabled = false;
                            mJointParts[i].BodyPart1.PhyBody.SoftResetDynamics();
                            Vector2 dir = GetRootBody().Position - mJointParts[i].BodyPart1.PhyBody.Position;
                            dir.Normalize();
                            mJointParts[i].BodyPart1.PhyBody.LinearVelocity = dir * mJointParts[i].RevoluteJoint.JointError * 10f;
                        }
                        else
                        {
                            // Collision comes back once the error is 20 or less, including on the
                            // next tick after a pull-back.
                            mJointParts[i].BodyPart1.PhyGeom.CollisionEnabled = true;
                            mJointParts[i].BodyPart1.PhyGeom.CollisionResponseEnabled = true;
                        }
                    }
                }
            }
        }

        //draw the body parts of the ragdoll
        public virtual void Draw(SpriteBatch spriteBatch, byte alpha)
        {
            // Every part is tinted white with the given alpha; each BodyPart's Color value is not
            // used for drawing.
            Color color = Utility.WhiteAlpha(alpha);

            // BackToFront sorts by each part's Depth, so parts nearer 1 are drawn behind those
            // nearer 0. SaveState restores the device state after End.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront, SaveStateMode.SaveState);
            for (int i = 0; i < mBodyParts.Count; i ++)
            {
                // Drawn at the body position with the part's Origin, the same point the geom
                // offset in Open was built around. The scale is part scale times ragdoll scale,
                // component by component.
                spriteBatch.Draw(mBodyParts[i].Texture, mBodyParts[i].PhyBody.Position, null, color, mBodyParts[i].PhyBody.Rotation,
                    mBodyParts[i].Origin, mBodyParts[i].Scale * mScale, SpriteEffects.None, mBodyParts[i].Depth);
            }
            spriteBatch.End();
        }

        //draw all ragdoll body part, without updating sprite info
        public virtual void DrawBasic(SpriteBatch spriteBatch, byte alpha)
        {
            // Draws the same way as Draw but without Begin or End, so the caller must have a
            // SpriteBatch open.
            Color color = Utility.WhiteAlpha(alpha);
            for (int i = 0; i < mBodyParts.Count; i++)
            {
                spriteBatch.Draw(
                    mBodyParts[i].Texture,
                    mBodyParts[i].PhyBody.Position,
                    null,
                    color,
                    mBodyParts[i].PhyBody.Rotation,
                    mBodyParts[i].Origin,
                    mBodyParts[i].Scale * mScale,
                    SpriteEffects.None,
                    mBodyParts[i].Depth);
            }
        }

        //replicate the state of one ragdoll onto this one
        public void MatchRagDoll(Ragdoll ragdoll)
        {
            // Reading another ragdoll's private mWorldOffset is allowed because both objects are
            // of the same class. The other's root rotation is already in radians, so it is used
            // without conversion.
            Vector2 position = ragdoll.Position - ragdoll.mWorldOffset;
            float rotation = ragdoll.GetRootBody().Rotation;
            int count = 0;
            foreach (BodyPart bodyPart in mBodyParts)
            {
                bodyPart.PhyBody.Position = position + mWorldOffset + Utility.RotatePoint(bodyPart.Position, rotation) * mScale;
                bodyPart.PhyBody.Rotation = MathHelper.ToRadians(bodyPart.Rotation) + rotation;
                bodyPart.PhyBody.SoftResetDynamics();
                // Part i copies the velocity of part i of the other ragdoll, which assumes both
                // have their parts in the same order and number.
                bodyPart.PhyBody.LinearVelocity = ragdoll.GetBody(count).LinearVelocity;
                count ++;
            }

            // The cached angles are rebuilt in joint order in the loop below, one entry per joint.
            mTargetAngle.Clear();
            foreach (JointPart jointPart in mJointParts)
            {
                if (jointPart.RevoluteJoint != null)
                {
                    // The old revolute joint is removed and disposed, then replaced a few lines
                    // down, at the anchor's new world position.
                    mPhysicsSimulator.Remove(jointPart.RevoluteJoint);
                    jointPart.RevoluteJoint.Dispose();
                }
                if (jointPart.AngleLimitJoint != null)
                {
                    mPhysicsSimulator.Remove(jointPart.AngleLimitJoint);
                    jointPart.AngleLimitJoint.Dispose();
                    jointPart.AngleLimitJoint = null;
                }
                if (jointPart.AngleJoint != null)
                {
                    mPhysicsSimulator.Remove(jointPart.AngleJoint);
                    jointPart.AngleJoint.Dispose();
                    jointPart.AngleJoint = null;
                }

                jointPart.RevoluteJoint = FarseerGames.FarseerPhysics.Dynamics.JointFactory.Instance.CreateRevoluteJoint(mPhysicsSimulator, jointPart.BodyPart0.PhyBody, jointPart.BodyPart1.PhyBody,
                    position + mWorldOffset + Utility.RotatePoint(jointPart.Anchor, rotation) * mScale);

                // All three joint kinds were removed above, so the zero/zero rule decides again
                // which angle joint exists; a running animation gets its AngleJoints back below.
                if (jointPart.UpperLimit == 0 && jointPart.LowerLimit == 0)
                {
                    jointPart.AngleJoint = FarseerGames.FarseerPhysics.Dynamics.JointFactory.Instance.CreateAngleJoint(mPhysicsSimulator, jointPart.BodyPart0.PhyBody, jointPart.BodyPart1.PhyBody);
                }
                else
                {
                    jointPart.AngleLimitJoint = FarseerGames.FarseerPhysics.Dynamics.JointFactory.Instance.CreateAngleLimitJoint(mPhysicsSimulator, jointPart.BodyPart0.PhyBody, jointPart.BodyPart1.PhyBody,
                        MathHelper.ToRadians(jointPart.LowerLimit), MathHelper.ToRadians(jointPart.UpperLimit));
                }
                mTargetAngle.Add(jointPart.BodyPart1.PhyBody.Rotation - jointPart.BodyPart0.PhyBody.Rotation);
            }
            // If an animation is running, the limit joints just built are swapped back to
            // AngleJoints holding the new pose.
            if (mAnimating)
            {
                EnableRagDoll(false);
            }
        }

        //set the ragdoll position
        public void SetPosition(Vector2 position, Vector2 scale,float rotation)
        {
            // Subtracting the world offset here and adding it back below cancels out. With
            // rotation 0, position (200,100), part (0,10) and scale (1,1), the body lands at
            // (200,110).
            Vector2 tempPos = position - mWorldOffset;
            // Rotation here is in radians and is used as given, unlike the constructor's degrees.
            // Velocities are left as they were, unlike in MatchRagDoll.
            float tempRotation = rotation;
            int count = 0;
            foreach (BodyPart bodyPart in mBodyParts)
            {
                bodyPart.PhyBody.Position = tempPos + mWorldOffset + Utility.RotatePoint(bodyPart.Position, tempRotation) * mScale;
                bodyPart.PhyBody.Rotation = MathHelper.ToRadians(bodyPart.Rotation) + tempRotation;

                count++;
            }

            // The rebuild below repeats MatchRagDoll: old joints are removed and disposed, new
            // ones are made at the moved anchors, and the cached angles are refilled.
            mTargetAngle.Clear();
            foreach (JointPart jointPart in mJointParts)
            {
                if (jointPart.RevoluteJoint != null)
                {
                    mPhysicsSimulator.Remove(jointPart.RevoluteJoint);
                    jointPart.RevoluteJoint.Dispose();
                }
                if (jointPart.AngleLimitJoint != null)
                {
                    mPhysicsSimulator.Remove(jointPart.AngleLimitJoint);
                    jointPart.AngleLimitJoint.Dispose();
                    jointPart.AngleLimitJoint = null;
                }
                if (jointPart.AngleJoint != null)
                {
                    mPhysicsSimulator.Remove(jointPart.AngleJoint);
                    jointPart.AngleJoint.Dispose();
                    jointPart.AngleJoint = null;
                }

                jointPart.RevoluteJoint = FarseerGames.FarseerPhysics.Dynamics.JointFactory.Instance.CreateRevoluteJoint(mPhysicsSimulator, 
                    jointPart.BodyPart0.PhyBody, jointPart.BodyPart1.PhyBody,
                    tempPos + mWorldOffset + Utility.RotatePoint(jointPart.Anchor, tempRotation) * mScale);

                if (jointPart.UpperLimit == 0 && jointPart.LowerLimit == 0)
                {
                    jointPart.AngleJoint = FarseerGames.FarseerPhysics.Dynamics.JointFactory.Instance.CreateAngleJoint(mPhysicsSimulator, jointPart.BodyPart0.PhyBody, jointPart.BodyPart1.PhyBody);
                }
                else
                {
                    jointPart.AngleLimitJoint = FarseerGames.FarseerPhysics.Dynamics.JointFactory.Instance.CreateAngleLimitJoint(mPhysicsSimulator, jointPart.BodyPart0.PhyBody, jointPart.BodyPart1.PhyBody,
                        MathHelper.ToRadians(jointPart.LowerLimit), MathHelper.ToRadians(jointPart.UpperLimit));
                }
                mTargetAngle.Add(jointPart.BodyPart1.PhyBody.Rotation - jointPart.BodyPart0.PhyBody.Rotation);
            }
            if (mAnimating)
            {
                EnableRagDoll(false);
            }
        }

        //get the root body, root is center of the ragdoll
        public Body GetRootBody()
        {
            return mBodyParts[mRootNode].PhyBody;
        }

        //get a body with name body name
        public Body GetBody(string name)
        {
            // Throws KeyNotFoundException for an unknown part name, as do all the overloads below
            // that take a node name.
            return mBodyParts[mBodyPartName[name]].PhyBody;
        }

        //get a body with index index
        public Body GetBody(int index)
        {
            // Indices follow the bodyPart order in the XML file.
            return mBodyParts[index].PhyBody;
        }

        //apply force to root body
        public void ApplyForce(Vector2 force)
        {
            // Applies the force to the root body only; the other parts move only through their
            // joints.
            mBodyParts[mRootNode].PhyBody.ApplyForce(force);
        }

        //apply force to specified body
        public void ApplyForce(string node, Vector2 force)
        {
            mBodyParts[mBodyPartName[node]].PhyBody.ApplyForce(force);
        }

        //apply linear velocity to root body
        public void ApplyLinearVelocity(Vector2 velocity)
        {
            // Replaces the root's velocity rather than adding to it, as the named-part version
            // does for its part.
            mBodyParts[mRootNode].PhyBody.LinearVelocity = velocity;
        }

        //apply linear velocity to specified body
        public void ApplyLinearVelocity(string node, Vector2 velocity)
        {
            mBodyParts[mBodyPartName[node]].PhyBody.LinearVelocity = velocity;
        }

        //apply angular impulse to root body
        public void ApplyAngularImpulse(float force)
        {
            mBodyParts[mRootNode].PhyBody.ApplyAngularImpulse(force);
        }

        //apply angular impulse to specified body
        public void ApplyAngularImpulse(string node,float force)
        {
            mBodyParts[mBodyPartName[node]].PhyBody.ApplyAngularImpulse(force);
        }

        //apply impulse to root body
        public void ApplyImpulse(Vector2 impulse)
        {
            mBodyParts[mRootNode].PhyBody.ApplyImpulse(impulse);
        }

        //apply impulse to specified body
        public void ApplyImpulse(string node, Vector2 impulse)
        {
            mBodyParts[mBodyPartName[node]].PhyBody.ApplyImpulse(impulse);
        }

        //clear all motion
        public void ClearForce()
        {
            foreach (BodyPart bodyPart in mBodyParts)
            {
                // Zeroes both velocities, then clears the force, impulse and torque gathered for
                // the next step, on every part.
                bodyPart.PhyBody.AngularVelocity = 0f;
                bodyPart.PhyBody.LinearVelocity = Vector2.Zero;
                bodyPart.PhyBody.ClearForce();
                bodyPart.PhyBody.ClearImpulse();
                bodyPart.PhyBody.ClearTorque();
            }
        }

        //clear motion of a body
        public void ClearForce(string node)
        {
            BodyPart bodyPart = mBodyParts[mBodyPartName[node]];
            bodyPart.PhyBody.AngularVelocity = 0f;
            bodyPart.PhyBody.LinearVelocity = Vector2.Zero;
            bodyPart.PhyBody.ClearForce();
            bodyPart.PhyBody.ClearImpulse();
            bodyPart.PhyBody.ClearTorque();
        }

        //freeze or thaw all body part
        public void Freeze(bool state)
        {
            foreach (BodyPart bodyPart in mBodyParts)
            {
                // true disables every body and false enables every body again.
                bodyPart.PhyBody.Enabled = !state;
            }
        }

        //get the force applied to the whole body
        public Vector2 GetForce()
        {
            return Vector2.One;
        }

        //get the force applied to specified body
        public Vector2 GetForce(string node)
        {
            return Vector2.One;
        }

        //delete every body part
        public void Delete()
        {
            for (int i = 0; i < mBodyParts.Count; i++)
            {
                // Bodies, geoms and all three joint kinds are taken out of
                // PhysicsHelper.PhysicsSimulator's lists directly rather than through
                // mPhysicsSimulator.Remove. The Ragdoll's own lists keep their entries.
                PhysicsHelper.PhysicsSimulator.BodyList.Remove(mBodyParts[i].PhyBody);
                PhysicsHelper.PhysicsSimulator.GeomList.Remove(mBodyParts[i].PhyGeom);
            }
            for (int i = 0; i < mJointParts.Count; i++)
            {
                PhysicsHelper.PhysicsSimulator.JointList.Remove(mJointParts[i].AngleJoint);
                PhysicsHelper.PhysicsSimulator.JointList.Remove(mJointParts[i].AngleLimitJoint);
                PhysicsHelper.PhysicsSimulator.JointList.Remove(mJointParts[i].RevoluteJoint);
            }
        }

        //nested class for body part
        protected class BodyPart
        {
            /// <summary>
            /// Stays a rectangle unless the type attribute says "circle".
            /// </summary>
            public BodyType Type = BodyType.RECTANGLE;

            public string Name = "";
            public Vector2 Size = Vector2.One;
            public Vector2 Position = Vector2.Zero;
            public Vector2 Scale = Vector2.One;

            /// <summary>
            /// PhyBody and PhyGeom stay null until Open creates them after all XML parsing is done.
            /// </summary>
            public Body PhyBody = null;

            public Geom PhyGeom = null;
            public Texture2D Texture = null;
            public string TextureFile = "";
            //origin of sprite
            public Vector2 Origin = Vector2.Zero;
            //for visual presentation, not being used, geometry outline is draw against physical body, 
            public Vector2 BBOffset = Vector2.Zero;
            //for visual presentation, not being used, geometry outline is draw against physical body, 
            public float BBRotation = 0;
            //for visual presentation, not being used, geometry outline is draw against physical body, 
            public Vector2 BBScale = Vector2.One;
            /// <summary>
            /// Default values used when the XML omits an attribute: mass 1, one circle segment,
            /// friction and restitution 1.
            /// </summary>
            public float Mass = 1.0f;
            public int Segment = 1;
            public float Friction = 1.0f;
            public float Restitution = 1.0f;
            public Color Color = Color.White;
            /// <summary>
            /// Passed as the SpriteBatch layer depth; it is read from the "depth" attribute.
            /// </summary>
            public float Depth = 1.0f;
            public float Rotation = 0.0f;
            /// <summary>
            /// The XML reader never sets either collision field, so every part keeps these
            /// defaults.
            /// </summary>
            public CollisionCategories CollideCategory = CollisionCategories.Cat3;
            public CollisionCategories CollideWith;
            public List<JointPart> Joints = new List<JointPart>();

            public override string ToString()
            {
                return Name;
            }
        }

        //nested class for joint part
        protected class JointPart
        {
            public string Name = "";

            /// <summary>
            /// Names of the parent and child parts; they stay empty when the XML names an unknown
            /// part. Angles are measured as child rotation minus parent rotation.
            /// </summary>
            public string Body0 = "";
            public string Body1 = "";
            //joint between two body part
            public BodyPart BodyPart0, BodyPart1;
            public Vector2 Anchor = Vector2.Zero;
            /// <summary>
            /// Both limits are in degrees, and both being zero marks an unlimited joint.
            /// </summary>
            public float UpperLimit = 0f;
            public float LowerLimit = 0f;
            /// <summary>
            /// The revolute joint exists once Open has run. An AngleJoint exists for unlimited
            /// joints or while animating, and an AngleLimitJoint exists for limited joints in
            /// ragdoll mode.
            /// </summary>
            public RevoluteJoint RevoluteJoint;
            public AngleJoint AngleJoint;
            public AngleLimitJoint AngleLimitJoint;

            public override string ToString()
            {
                return Name;
            }
        }

        //nested class for animation
        protected class Animation
        {
            public string Name = "";
            /// <summary>
            /// With no fps or framecount attributes, an animation runs 15 frames at 15 frames a
            /// second. SPF is in seconds.
            /// </summary>
            public int FPS = 15;
            public int Frame = 15;
            public float SPF = 1.0f / 15;
            //key is the frame index
            public Dictionary<int, KeyFrame> KeyFrames = new Dictionary<int, KeyFrame>();
            /// <summary>
            /// Frame numbers in XML order, which RefreshFrame searches from the start.
            /// </summary>
            public List<int> KeyFrameIndex = new List<int>();

            public override string ToString()
            {
                return Name;
            }
        }

        //nested class for key frame of animation
        protected class KeyFrame
        {
            /// <summary>
            /// Frame number this pose belongs to; it is 0 when the XML gives none.
            /// </summary>
            public int Frame = 0;
            /// <summary>
            /// Rotations in degrees, with entry i giving the target for joint i as child angle
            /// minus parent angle.
            /// </summary>
            public List<float> JointKeyFrame = new List<float>();
        }
    }
}
