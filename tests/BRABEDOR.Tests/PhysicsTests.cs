using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Xunit;

using FarseerGames.FarseerPhysics.Dynamics;

using BRABEDOR.Framework;
using BRABEDOR.Particles;
using BRABEDOR.Screens;

namespace BRABEDOR.Tests
{
    /// <summary>
    /// The physics replacement (stubs/Farseer) under the game's own objects: a level is loaded
    /// through SingleGamePlayScreen (MapEditorImport, Character with its three rigs), then the
    /// world is stepped as the screen's play state steps it.
    /// </summary>
    [Collection("Game")]
    public class PhysicsTests
    {
        const float Gravity = 580f;

        GameFixture mGame;

        public PhysicsTests(GameFixture game)
        {
            mGame = game;
        }

        [Fact]
        public void LaunchedRagdollFallsUnderGravityWithPartsJoined()
        {
            Character character = LoadLevel("");

            mGame.Run(character.Spawn);
            Ragdoll ragdoll = character.CurrentRagdoll;
            float start = ragdoll.Position.Y;
            float maxJointError = 0f;
            int apex = -1;
            Vector2 v1 = Vector2.Zero;
            for (int frame = 1; frame <= 300 && (apex < 0 || frame <= apex + 60); frame++)
            {
                StepPhysics(1);
                maxJointError = Math.Max(maxJointError, mGame.Run(() =>
                    PhysicsHelper.PhysicsSimulator.JointList.OfType<RevoluteJoint>().Max(j => j.JointError)));
                if (apex < 0 && frame > 1 && MassCentreVelocity(ragdoll).Y >= 0)
                {
                    apex = frame;
                    v1 = MassCentreVelocity(ragdoll);
                }
            }
            Vector2 v2 = MassCentreVelocity(ragdoll);

            Assert.True(apex > 0 && ragdoll.Position.Y < start - 500, "launched up from " + start + ", apex at frame " + apex);
            // Coming down, 60 frames add about g * 0.96 s to the downward speed (less a little
            // drag, which the light limbs feel most).
            Assert.InRange(v2.Y - v1.Y, Gravity * 0.96f * 0.9f, Gravity * 0.96f * 1.02f);
            Assert.True(maxJointError < 3f, "limbs came apart: joint error " + maxJointError);
        }

        [Fact]
        public void RagdollBouncesOffWallAndWallHandlerRuns()
        {
            // A wall of the theme's first foreground, 512 high, hanging over the cannon.
            Character character = LoadLevel(Entity("Wall0", 1024, 3000));
            float wallBottom = 3000 + 256;

            mGame.Run(character.Spawn);
            Ragdoll ragdoll = character.CurrentRagdoll;
            float highest = float.MaxValue;
            float fastestUp = 0f;
            for (int frame = 0; frame < 45 && (frame == 0 || ragdoll.Velocity.Y < 0); frame++)
            {
                StepPhysics(1);
                fastestUp = Math.Min(fastestUp, ragdoll.Velocity.Y);
                highest = Math.Min(highest, ragdoll.Position.Y);
            }
            StepPhysics(10);

            Assert.True(fastestUp < -1000, "flew up at " + fastestUp);
            // WallBase's handler turns the character back (its root at the fixed bounce speed).
            Assert.True(MassCentreVelocity(ragdoll).Y > 800, "bounced down at " + MassCentreVelocity(ragdoll));
            Assert.True(highest > wallBottom - 60, "went into the wall: root at " + highest);
            // ...and the hit reaches the game mode, which puffs smoke at the contact.
            Assert.NotEmpty(ParticleManager.mAllParticleSystemList[(int)ParticleType.SMOKE_FOG].particleList);
        }

        [Fact]
        public void SensorReportsWithoutPushing()
        {
            // A camera zone: a 200x200 box with no collision response, from 2900 to 3100.
            Character character = LoadLevel(Entity("ZoomCameraOut", 1024, 3000));
            Props zone = Enumerable.Range(0, EntitiesManager.PropCount).Select(EntitiesManager.GetProp).OfType<ZoomCameraOut>().Single();

            mGame.Run(() => character.SoftSpawn(new Vector2(1024, 2700)));
            Ragdoll ragdoll = character.CurrentRagdoll;
            StepPhysics(90);

            Assert.True(zone.Hit, "the zone's handler did not run");
            Assert.True(ragdoll.Position.Y > 3200, "held up by the zone: " + ragdoll.Position);
            // 90 frames of 16 ms in free fall (less the drag the light limbs feel): nothing pushed
            // back.
            Assert.InRange(MassCentreVelocity(ragdoll).Y, Gravity * 1.44f * 0.9f, Gravity * 1.44f * 1.01f);
        }

        [Fact]
        public void CategoriesLetTheMissilePassLauncherAndBalloonButNotWalls()
        {
            // The launcher fires up from inside itself, through a balloon, into a wall.
            LoadLevel(
                Entity("MissileLauncher", 1024, 3400, -MathHelper.PiOver2) +
                Entity("Collectable", 1024, 3100) +
                Entity("Wall0", 1024, 2600));
            float wallBottom = 2600 + 256;

            List<Vector2> path = mGame.Run(delegate
            {
                List<Vector2> positions = new List<Vector2>();
                Bullet missile = null;
                for (int frame = 0; frame < 600; frame++)
                {
                    // The play state's order: physics, then the entities.
                    PhysicsHelper.PhysicsSimulator.Update(0.016f);
                    EntitiesManager.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16)));
                    missile = missile ?? TestLevel.DynamicProps().OfType<Bullet>().FirstOrDefault();
                    if (missile == null || !missile.IsAlive) break;
                    positions.Add(missile.Position);
                }
                return positions;
            });

            Assert.NotEmpty(path);
            // It exploded at the wall, having gone through the launcher and the balloon.
            Assert.InRange(path.Last().Y, wallBottom, wallBottom + 120);
            Assert.False(Enumerable.Range(0, EntitiesManager.PropCount).Select(EntitiesManager.GetProp).OfType<Collectable>().Single().Hit);
        }

        [Fact]
        public void RagdollJointsKeepTheirKindThroughAnimationMovesAndDelete()
        {
            Character character = LoadLevel("");
            Ragdoll ragdoll = TestRagdoll(character), other = TestRagdoll(character);
            string[] animated = { "AngleJoint", "AngleJoint" };

            // Stopping gives the limited (unnamed) joint its limit back and leaves the free one free.
            mGame.Run(() => { ragdoll.Play("wave"); ragdoll.Stop(); });
            Assert.Equal(new[] { "AngleJoint", "AngleLimitJoint" }, AngleJointsInWorld(ragdoll));

            // Joints rebuilt by a match or a move while playing stay driven, and after the next Play.
            mGame.Run(() => { ragdoll.Play("wave"); ragdoll.Update(16f); ragdoll.MatchRagDoll(other); ragdoll.Update(16f); ragdoll.Play("wave"); });
            Assert.Equal(animated, AngleJointsInWorld(ragdoll));
            mGame.Run(() => { ragdoll.Update(16f); ragdoll.SetPosition(new Vector2(600, 1200), Vector2.One, 0f); ragdoll.Update(16f); ragdoll.Play("wave"); });
            Assert.Equal(animated, AngleJointsInWorld(ragdoll));

            // Deleting the limp rig takes all its joints out of the world.
            mGame.Run(() => { ragdoll.Stop(); ragdoll.Delete(); other.Delete(); });
            Assert.Equal(new[] { "", "" }, AngleJointsInWorld(ragdoll));
        }

        [Fact]
        public void RagdollAnimationStaysBetweenItsKeyframes()
        {
            Ragdoll ragdoll = TestRagdoll(LoadLevel(""));
            List<Vector3> targets = mGame.Run(delegate
            {
                // (frame, degrees of joint 0, degrees of joint 1) after each update of 16 ms.
                List<Vector3> list = new List<Vector3>();
                ragdoll.Loop = true;
                ragdoll.Play("wave");
                for (int i = 0; i < 100; i++)
                {
                    ragdoll.Update(16f);
                    float[] angles = JointParts(ragdoll).Select(part => MathHelper.ToDegrees(((AngleJoint)part.GetType().GetField("AngleJoint").GetValue(part)).TargetAngle)).ToArray();
                    list.Add(new Vector3(ragdoll.CurrentFrame, angles[0], angles[1]));
                }
                return list;
            });

            // At 15 fps (the default) a frame lasts 6 updates (the one that moves on adds no time).
            Assert.InRange(targets.FindIndex(t => t.X == 9), 50, 60);
            foreach (Vector3 t in targets)
            {
                // Joint 0 goes from 0 to 40 degrees and joint 1 from 10 to -20, then they hold (a
                // frame's time can run one update past its end).
                Assert.InRange(t.Y, -5f, 45f);
                Assert.InRange(t.Z, -25f, 15f);
            }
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

        /// <summary>Steps the world as SingleGamePlayScreen's play state does, 16 ms a frame.</summary>
        void StepPhysics(int frames)
        {
            mGame.Run(delegate
            {
                for (int i = 0; i < frames; i++)
                {
                    PhysicsHelper.PhysicsSimulator.Update(0.016f);
                }
            });
        }

        /// <summary>The velocity of the rig's centre of mass (its ten parts).</summary>
        static Vector2 MassCentreVelocity(Ragdoll ragdoll)
        {
            Vector2 momentum = Vector2.Zero;
            float mass = 0f;
            for (int i = 0; i < 10; i++)
            {
                momentum += ragdoll.GetBody(i).LinearVelocity * ragdoll.GetBody(i).Mass;
                mass += ragdoll.GetBody(i).Mass;
            }
            return momentum / mass;
        }

        /// <summary>
        /// An arm rig at (600,1000): a free shoulder, a limited wrist with no name, and "wave", an
        /// animation of 10 frames with no fps and keyframes at frames 0 and 4 only.
        /// </summary>
        Ragdoll TestRagdoll(Character character)
        {
            string file = Path.Combine(GameFixture.SaveDir, "test-ragdoll.xml");
            File.WriteAllText(file, "<ragdoll origin=\"0,0\">\n<bodyPartCollection>\n" +
                "<bodyPart name=\"Body\" size=\"20,40\" />\n" +
                "<bodyPart name=\"Arm\" size=\"10,30\" position=\"0,-40\" />\n" +
                "<bodyPart name=\"Hand\" size=\"10,20\" position=\"0,-70\" />\n" +
                "</bodyPartCollection>\n<jointCollection>\n" +
                "<joint name=\"shoulder\" body0=\"Body\" body1=\"Arm\" anchor=\"0,-20\" />\n" +
                "<joint body0=\"Arm\" body1=\"Hand\" anchor=\"0,-55\" lowerLimit=\"-30\" upperLimit=\"30\" />\n" +
                "</jointCollection>\n<animationCollection>\n<animation name=\"wave\" framecount=\"10\">\n" +
                "<keyframe frame=\"0\"><jointKey rotation=\"0\" /><jointKey rotation=\"10\" /></keyframe>\n" +
                "<keyframe frame=\"4\"><jointKey rotation=\"40\" /><jointKey rotation=\"-20\" /></keyframe>\n" +
                "</animation>\n</animationCollection>\n</ragdoll>\n");
            return mGame.Run(() => new Ragdoll(mGame.Game.GraphicsDevice, mGame.Game.Content, PhysicsHelper.PhysicsSimulator,
                file, new Vector2(600, 1000), 0f, Vector2.One, "Body", character));
        }

        /// <summary>The ragdoll's joint parts (a private nested class), in file order.</summary>
        static List<object> JointParts(Ragdoll ragdoll)
        {
            return ((System.Collections.IEnumerable)typeof(Ragdoll).GetField("mJointParts", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ragdoll)).Cast<object>().ToList();
        }

        /// <summary>For each joint part, which of its angle joints are in the world ("" for none).</summary>
        string[] AngleJointsInWorld(Ragdoll ragdoll)
        {
            return mGame.Run(() => JointParts(ragdoll).Select(part => string.Join("+", new[] { "AngleJoint", "AngleLimitJoint" }.Where(kind =>
                PhysicsHelper.PhysicsSimulator.JointList.Contains((Joint)part.GetType().GetField(kind).GetValue(part))))).ToArray());
        }

        #endregion
    }

    /// <summary>
    /// Test maps played as the game plays a story level (PhysicsTests, PropsTests).
    /// </summary>
    internal static class TestLevel
    {
        /// <summary>Story slot 1 has no tutorial; the test maps never reach its goal.</summary>
        const int Level = 1;

        public static string Entity(string name, float x, float y, float rotation = 0f)
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "<Entity Name=\"BRABEDOR.{0}\" Position=\"{1},{2}\" Rotation=\"{3}\" ScaleFactor=\"1,1\" Origin=\"0,0\" />\n",
                name, x, y, rotation);
        }

        /// <summary>
        /// Plays a themed 2048x4096 map holding the given entities, a cannon at (1024,3900) and a
        /// goal post far off at (300,700), as story level 1; returns its character (in the cannon).
        /// </summary>
        public static Character Load(GameFixture game, string entities)
        {
            Directory.CreateDirectory(GameFixture.SaveDir);
            string file = Path.Combine(GameFixture.SaveDir, "test-level.xml");
            File.WriteAllText(file,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Map name=\"test\">\n" +
                "<GameObjectives TargetTime=\"60000\" />\n" +
                "<Theme Name=\"lowtown\" MapWidth=\"2048\" MapHeight=\"4096\" />\n" +
                Entity("Cannon", 1024, 3900) + Entity("GoalPost", 300, 700) + entities + "</Map>\n");

            // Levels are entered from the menu, which sets up the theme, camera and grid.
            game.Show(() => new MainMenuScreen(MainMenuState.SHOWTIME_LOGO_STATE));
            game.Show(() => new SingleGamePlayScreen(Level, file, false));
            game.Step(1);
            return EntitiesManager.CharacterList.Single();
        }

        /// <summary>EntitiesManager's props added in play (missiles); the list is private.</summary>
        public static List<Props> DynamicProps()
        {
            return (List<Props>)typeof(EntitiesManager).GetField("mDynamicallyAddedProps", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }
    }
}
