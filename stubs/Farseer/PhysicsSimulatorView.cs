// Small replacement for Farseer Physics, written for this port from the game's calls only.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.DrawingSystem;

namespace FarseerGames.FarseerPhysics
{
    /// <summary>
    /// Debug drawing of the physics world: geom outlines (static grey, moving green, sensors
    /// yellow) and the contact points of the latest step (red). Loads no content asset.
    /// </summary>
    public class PhysicsSimulatorView
    {
        private const int CircleSegments = 16;

        private PhysicsSimulator mPhysicsSimulator;
        private ContentManager mContent;
        private LineBrush mStaticBrush = new LineBrush(1, Color.Gray);
        private LineBrush mMovingBrush = new LineBrush(1, Color.LimeGreen);
        private LineBrush mSensorBrush = new LineBrush(1, Color.Yellow);
        private LineBrush mContactBrush = new LineBrush(3, Color.Red);
        private Vector2[] mCorners = new Vector2[4];
        private Vector2[] mNormals = new Vector2[4];

        public PhysicsSimulatorView(PhysicsSimulator physicsSimulator)
        {
            mPhysicsSimulator = physicsSimulator;
        }

        /// <summary>Keeps the content manager of the screen that shows the view.</summary>
        public void setContent(ContentManager content)
        {
            mContent = content;
        }

        public void LoadContent(GraphicsDevice graphicsDevice, ContentManager content)
        {
            mContent = content;
            mStaticBrush.Load(graphicsDevice);
            mMovingBrush.Load(graphicsDevice);
            mSensorBrush.Load(graphicsDevice);
            mContactBrush.Load(graphicsDevice);
        }

        /// <summary>Draws inside a SpriteBatch.Begin/End pair the caller opened.</summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            foreach (Geom geom in mPhysicsSimulator.GeomList)
            {
                if (geom.Body == null)
                {
                    continue;
                }
                LineBrush brush = !geom.CollisionResponseEnabled ? mSensorBrush :
                    (geom.Body.IsStatic ? mStaticBrush : mMovingBrush);
                geom.Refresh();
                if (geom.mRadius > 0)
                {
                    for (int i = 0; i < CircleSegments; i++)
                    {
                        float a0 = MathHelper.TwoPi * i / CircleSegments;
                        float a1 = MathHelper.TwoPi * (i + 1) / CircleSegments;
                        brush.Draw(spriteBatch,
                            geom.mCenter + geom.mRadius * new Vector2((float)Math.Cos(a0), (float)Math.Sin(a0)),
                            geom.mCenter + geom.mRadius * new Vector2((float)Math.Cos(a1), (float)Math.Sin(a1)));
                    }
                    brush.Draw(spriteBatch, geom.mCenter, geom.mCenter + geom.mAxis * geom.mRadius);
                }
                else
                {
                    geom.GetBox(mCorners, mNormals);
                    for (int i = 0; i < 4; i++)
                    {
                        brush.Draw(spriteBatch, mCorners[i], mCorners[(i + 1) % 4]);
                    }
                }
            }
            foreach (Arbiter arbiter in mPhysicsSimulator.ArbiterList.mItems)
            {
                foreach (Contact contact in arbiter.mContacts)
                {
                    mContactBrush.Draw(spriteBatch, contact.Position - Vector2.UnitX * 1.5f, contact.Position + Vector2.UnitX * 1.5f);
                }
            }
        }
    }
}
