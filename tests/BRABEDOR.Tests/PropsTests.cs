using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Xunit;

using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;

using BRABEDOR.Framework;
using BRABEDOR.Particles;
using BRABEDOR.Screens;

namespace BRABEDOR.Tests
{
    /// <summary>
    /// The props the first commit's maps name but nobody wrote (BrickHard, ZoomCameraIn,
    /// MissileLauncher), loaded from a map through MapEditorImport and played in
    /// SingleGamePlayScreen.
    /// </summary>
    [Collection("Game")]
    public class PropsTests
    {
        GameFixture mGame;

        public PropsTests(GameFixture game)
        {
            mGame = game;
        }

        [Fact]
        public void LauncherFiresMissileThatExplodesAtTheEndOfItsLife()
        {
            LoadLevel(
                Entity("BrickHard", 600, 3000) +
                Entity("ZoomCameraIn", 1600, 1000) +
                Entity("MissileLauncher", 1024, 3400, -MathHelper.PiOver2));
            List<Props> props = Enumerable.Range(0, EntitiesManager.PropCount).Select(EntitiesManager.GetProp).ToList();
            Assert.Single(props.OfType<BrickHard>());
            Assert.Single(props.OfType<ZoomCameraIn>());
            Assert.Single(props.OfType<MissileLauncher>());

            mGame.Step(1);
            Bullet missile = TestLevel.DynamicProps().OfType<Bullet>().Single();
            Assert.True(missile.IsAlive);

            int frames = Play(800, () => !missile.IsAlive);

            // 12.5 s of life at 16 ms a frame, flying up along the launcher's facing.
            Assert.InRange(frames, 775, 785);
            Assert.True(missile.Position.Y < 3400 - 1000, "flew to " + missile.Position);
            Assert.NotEmpty(ParticleManager.mAllParticleSystemList[(int)ParticleType.SPARKBURST].particleList);
            // The spent missile is gone and the launcher has fired the next.
            Play(1);
            Assert.DoesNotContain(missile, TestLevel.DynamicProps());
            Assert.True(TestLevel.DynamicProps().OfType<Bullet>().Single().IsAlive);
        }

        [Fact]
        public void ZoomCameraInEasesTheCameraBackIn()
        {
            // Launched up from the cannon: through a zoom-out zone, then a zoom-in zone.
            const float outZone = 2600;
            const float inZone = 1100;
            Character character = LoadLevel(
                Entity("ZoomCameraOut", 1024, outZone) +
                Entity("ZoomCameraIn", 1024, inZone));

            mGame.Run(character.Spawn);
            Assert.True(Play(100, () => character.Position.Y < outZone - 100) < 100, "never passed the zoom-out zone");
            // The zones are 200 high and the head rides 40 above the root.
            Assert.True(Play(200, () => character.Position.Y < inZone + 140) < 200, "never reached the zoom-in zone");
            float zoomedOut = Camera.Instance.Scale;
            Play(70);

            Assert.InRange(zoomedOut, 0.74f, 0.77f);
            Assert.True(Camera.Instance.Scale > 0.98f, "camera scale " + Camera.Instance.Scale);
        }

        [Fact]
        public void MapPropsGetScaledSensorsAndLayerDepthsInRange()
        {
            // As after about a thousand entities made by earlier loads.
            typeof(Entity).GetField("mLastDepth", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0.0005f);
            LoadLevel(Entity("BrickWallJump", 1024, 3000).Replace("ScaleFactor=\"1,1\"", "ScaleFactor=\"2,2\""));
            List<Props> props = Enumerable.Range(0, EntitiesManager.PropCount).Select(EntitiesManager.GetProp).ToList();
            FieldInfo depth = typeof(Entity).GetField("mDepth", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.All(props, p => Assert.InRange((float)depth.GetValue(p), 0f, 1f));

            // The wall-jump sensor of a brick at twice the size: 35% of its width, 25 units
            // times the scale to the side, as the editor's bricks have it.
            BrickWallJump brick = props.OfType<BrickWallJump>().Single();
            Geom sensor = (Geom)typeof(BrickWallJump).GetField("mGeom2", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(brick);
            Vector2 halfSize = (Vector2)typeof(Geom).GetField("mHalfSize", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sensor);
            Assert.Equal(brick.Position.X + 50, sensor.Position.X, 2);
            Assert.Equal(brick.Width * 0.35f, halfSize.X * 2, 2);
        }

        [Fact]
        public void BumperPushesTheRagdollAway()
        {
            Character character = LoadLevel(Entity("Bumper", 1024, 3000));
            Bumper bumper = Enumerable.Range(0, EntitiesManager.PropCount).Select(EntitiesManager.GetProp).OfType<Bumper>().Single();

            mGame.Run(() => character.SoftSpawn(new Vector2(1024, 2800)));
            Assert.True(Play(100, () => bumper.Hit) < 100, "never reached the bumper");
            // The touching part's force for the next step: the bumper's push, away from its centre.
            Body part = Enumerable.Range(0, 10).Select(character.CurrentRagdoll.GetBody).OrderBy(b => (b.Position - bumper.Position).Length()).First();
            Vector2 force = (Vector2)typeof(Body).GetField("mForce", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(part);
            Assert.True(Vector2.Dot(Vector2.Normalize(force), Vector2.Normalize(part.Position - bumper.Position)) > 0.9f, "pushed with " + force);
        }

        #region Helpers
        static string Entity(string name, float x, float y, float rotation = 0f)
        {
            return TestLevel.Entity(name, x, y, rotation);
        }

        Character LoadLevel(string entities)
        {
            return TestLevel.Load(mGame, entities);
        }

        /// <summary>
        /// Runs up to maxFrames of SingleGamePlayScreen's play state (camera ease, physics,
        /// entities; 16 ms each), stopping once "until" holds. Returns the frames run.
        /// </summary>
        int Play(int maxFrames, Func<bool> until = null)
        {
            return mGame.Run(delegate
            {
                GameTime time = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16));
                int frames = 0;
                for (; frames < maxFrames && (until == null || !until()); frames++)
                {
                    if (Camera.Instance.IsEasing)
                    {
                        Camera.Instance.UpdateEase(16);
                    }
                    PhysicsHelper.PhysicsSimulator.Update(0.016f);
                    EntitiesManager.Update(time);
                }
                return frames;
            });
        }
        #endregion
    }
}
