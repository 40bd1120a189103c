/*
 * Keeps one particle system per ParticleType in static lists and drives their whole lifecycle.
 * init sets up the shared texture manager and particle pool once, then builds each system. It
 * files each system in mAllParticleSystemList at the index equal to its type value, and also in
 * either the alpha-blended or the additive list, which fixes its blend mode when drawn. Update and
 * both draw passes walk only the two blend lists, while spawning looks systems up by type index in
 * the full list. Drawing throws before init, whereas spawning quietly does nothing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace BRABEDOR.Particles {
    public static class ParticleManager{
        public const int mParticleUpdateStep = 10;
        /// <summary>
        /// Derived from the step: 10 ms times 0.001 gives 0.01 seconds.
        /// </summary>
        public const float mUpdateSeconds = mParticleUpdateStep*0.001f;
        public const float mGravity = 100.0f;
        public const float mGravityTS = 1.0f;

        public const float m90DegreeInRadian = (float)Math.PI / 2;
        public const float m45DegreeInRadian = (float)Math.PI / 4;
        public const float m270DegreeInRadion = (float)(Math.PI / 2) * 3;
        public const float m360DegreeInRadian = (float)(Math.PI) * 2;

        /// <summary>
        /// Makes repeated init or destroy calls do nothing; it is also checked by drawing and
        /// spawning.
        /// </summary>
        public static bool mInit = false;

        /// <summary>
        /// Only gates new spawns in InternalSpawnParticle; particles already alive keep updating
        /// and drawing.
        /// </summary>
        public static bool mAllowSpawning = true;

        /// <summary>
        /// Indexed by the integer value of ParticleType, so entries can be null for types that have
        /// no system of their own.
        /// </summary>
        public static List<ParticleSystem> mAllParticleSystemList = new List<ParticleSystem>();
        /// <summary>
        /// Systems here are updated and drawn with alpha blending; every non-null system sits in
        /// exactly one of this list or the additive list.
        /// </summary>
        public static List<ParticleSystem> ParticleSystemList = new List<ParticleSystem>();
        public static List<ParticleSystem> ParticleSystemAdditiveList = new List<ParticleSystem>();
        /// <summary>
        /// 将动画内存初始化的函数
        /// </summary>
        public static int init(BRABEDOR.Screens.GameScreen _gameScreen) {
            //初始化
            if (!mInit) {
                // Set before the work below so a second call skips the whole setup.
                mInit = true;

                ParticleTextureManager.Init(_gameScreen.ScreenManager.Content);
                //初始化 ParticleSystem 的内存池
                ParticleSystem_ParticlePool.init();

                for (int i = 0; i < (int)ParticleType.COUNT; i++) {
                    ParticleSystem ps = null;

                    // Types with no case here, such as composite types handled by SpawnParticle,
                    // leave ps null.
                    switch ((ParticleType)i) {
                        case ParticleType.CONFETTI_GREEN:
                            ps = new ParticleSystem_ConfettiGreen();
                            ParticleSystemList.Add(ps);
                            break;
                        case ParticleType.CONFETTI_ORANGE:
                            ps = new ParticleSystem_ConfettiOrange();
                            ParticleSystemList.Add(ps);
                            break;
                        case ParticleType.CONFETTI_PURPLE:
                            ps = new ParticleSystem_ConfettiPurple();
                            ParticleSystemList.Add(ps);
                            break;
                        case ParticleType.CONFETTI_RED:
                            ps = new ParticleSystem_ConfettiRed();
                            ParticleSystemList.Add(ps);
                            break;
                        case ParticleType.SMOKE_FOG:
                            ps = new ParticleSystem_SmokeFog();
                            ParticleSystemList.Add(ps);
                            break;
                        case ParticleType.FIRE_RING_FRONT:
                            ps = new ParticleSystem_FireRingFront();
                            ParticleSystemAdditiveList.Add(ps);
                            break;
                        case ParticleType.ROCKETS:
                            ps = new ParticleSystem_Rocket();
                            ParticleSystemList.Add(ps);
                            break;
                        case ParticleType.SPARK:
                            ps = new ParticleSystem_Spark();
                            ParticleSystemAdditiveList.Add(ps);
                            break;
                        case ParticleType.SPARKBURST:
                            ps = new ParticleSystem_SparkBurst();
                            ParticleSystemList.Add(ps);
                            break;
                        case ParticleType.FIRE_HAZARD:
                            ps = new ParticleSystem_FireHazard();
                            ParticleSystemAdditiveList.Add(ps);
                            break;
                        default:
                            break;
                    }
                    if(ps!=null){
                        // Lets a system know its own slot in mAllParticleSystemList.
                        ps.mSystemIndex = i;
                    }
                    // Null is added too, so slot i always holds the system for type i, for example
                    // (int)ParticleType.SPARK holds the spark system; InternalSpawnParticle
                    // depends on this.
                    mAllParticleSystemList.Add(ps);
                }
            }

            return 0;
        }

        public static int destroy() {

            if (mInit) {
                mInit = false;
                // Empties all three lists, so a later init starts from an empty state and rebuilds
                // every system.
                DeleteAllParticle();

                ParticleTextureManager.Dispose();

                ParticleSystem_ParticlePool.Dispose();
            }

            return 0;
        }

        /// <summary>
        /// Clears the particles of each system but keeps the systems and lists, unlike
        /// DeleteAllParticle which drops them.
        /// </summary>
        public static void Reset() {
            foreach (ParticleSystem ps in mAllParticleSystemList) {
                if (ps != null) {
                    ps.Clear();
                }
            }
        }

        public static int DeleteAllParticle() {
            ParticleSystemList.Clear();
            ParticleSystemAdditiveList.Clear();
            // Removes from the front each time, calling Clear on each non-null system before it
            // goes.
            while (mAllParticleSystemList.Count > 0) {
                if (mAllParticleSystemList[0] != null) {
                    mAllParticleSystemList[0].Clear();
                }

                mAllParticleSystemList.RemoveAt(0);
            }

            return 0;
        }

        public static int Update(GameTime gameTime) {
            // Elapsed time is rounded to whole milliseconds here.
            uint timepast = Convert.ToUInt32(gameTime.ElapsedGameTime.TotalMilliseconds);
            return baseUpdate(timepast);
        }

        private static int baseUpdate(uint timepast)
        {
            // Alpha-blended systems update before additive ones; each update call takes no time
            // argument.
            for (int i = 0; i < ParticleSystemList.Count; i++)
            {
                ParticleSystemList[i].update();
            }
            for (int i = 0; i < ParticleSystemAdditiveList.Count; i++)
            {
                ParticleSystemAdditiveList[i].update();
            }

            return 0;
        }

        /// <summary>
        /// 游戏对象层渲染的接口
        /// </summary>
        public static int DrawBack(SpriteBatch spriteBatch) {
            // Drawing without init is treated as an error, unlike spawning, which just returns.
            if (!mInit) {
                throw new Exception("Particle System not init");
            }
            // Deferred sorting draws in call order, so list order decides overlap; every particle
            // goes through the camera's matrix.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, BRABEDOR.Framework.Camera.Instance.CameraMatrix);

            for (int i = 0; i < ParticleSystemList.Count; i++) {
                ParticleSystemList[i].drawBack(spriteBatch);
            }
            // A SpriteBatch must be ended before it can begin again with a different blend mode.
            spriteBatch.End();

            // The additive batch is drawn second, so these systems land on top of the
            // alpha-blended ones.
            spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None,  BRABEDOR.Framework.Camera.Instance.CameraMatrix);
            
            for (int i = 0; i < ParticleSystemAdditiveList.Count; i++) {
                ParticleSystemAdditiveList[i].drawBack(spriteBatch);
            }

            spriteBatch.End();

            return 0;
        }
        /// <summary>
        /// 游戏对象之外层渲染的接口
        /// </summary>
        public static int DrawFront(SpriteBatch spriteBatch) {
            if (!mInit) {
                throw new Exception("Particle System not init");
            }
            // Same two-batch order as DrawBack, but each system's front layer is drawn.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, BRABEDOR.Framework.Camera.Instance.CameraMatrix);

            for (int i = 0; i < ParticleSystemList.Count; i++) {
                ParticleSystemList[i].drawFront(spriteBatch);
            }
            spriteBatch.End();
            
            spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, BRABEDOR.Framework.Camera.Instance.CameraMatrix);

            for (int i = 0; i < ParticleSystemAdditiveList.Count; i++) {
                ParticleSystemAdditiveList[i].drawFront(spriteBatch);
            }

            spriteBatch.End();

            return 0;
        }


        /// <summary>
        /// Returns 0 in every case, including when nothing is spawned.
        /// </summary>
        public static int SpawnParticle(ParticleType particleType, Vector2 position, float rotation) {
            if (!mInit) {
                return 0;
            }

            // The composite confetti type spawns all four colour systems at the same position and
            // rotation.
            if (particleType == ParticleType.CONFETTI) {
                InternalSpawnParticle(ParticleType.CONFETTI_GREEN, position, rotation);
                InternalSpawnParticle(ParticleType.CONFETTI_ORANGE, position, rotation);
                InternalSpawnParticle(ParticleType.CONFETTI_PURPLE, position, rotation);
                InternalSpawnParticle(ParticleType.CONFETTI_RED, position, rotation);
            }
            else if (particleType == ParticleType.FIRE_RING) {
                // The composite fire ring type maps onto its front system only.
                InternalSpawnParticle(ParticleType.FIRE_RING_FRONT, position, rotation);
            } 
            else {
                InternalSpawnParticle(particleType, position, rotation);
            }
            
            return 0;
        }

        private static int InternalSpawnParticle(ParticleType particleType, Vector2 position, float rotation) {
            // Checked on every internal spawn, so composite types are blocked as a whole too.
            if (!mAllowSpawning) {
                return 0;
            }

            if (!mInit) {
                return 0;
            }

            // Relies on the slot alignment set up in init; a null slot means the type has no
            // system and the spawn is skipped.
            int particleSystemIndex = (int)particleType;
            if (mAllParticleSystemList[particleSystemIndex] != null) {
                mAllParticleSystemList[particleSystemIndex].spawnParticles(position, rotation);
            }

            return 0;
        }


        
    }
}
