/*
 * Loads the particle textures, each a source rectangle within a single shared atlas asset, and
 * stores them in a list whose positions match the TexIndices values. Init must run before
 * getTextureHolder, which reads the list by casting the enum to an int. Init calls loadNewTexture
 * once per enum member in declaration order, and loadNewTexture refuses any call that would break
 * that order. Dispose empties the list so that Init can fill it again.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace BRABEDOR.Particles
{
    public static class ParticleTextureManager
    {
        
        /// <summary>
        /// Each value's integer is its position in mTextureList, so a new member needs a matching
        /// loadNewTexture call at the same position in Init.
        /// </summary>
        public enum TexIndices
        {
            /// <summary>
            /// Holds a 2x2 corner of the atlas and sits at index 0.
            /// </summary>
            Fault,
            YellowStar,
            GlowYellowStar,
            GreenConfetti,
            RedConfetti,
            OrangeConfetti,
            PurpleConfetti,
            Smoke1,
            Smoke2,
            Smoke3,
            Fire,
            GlowLine,
            Rocket,
        };

        private static Microsoft.Xna.Framework.Content.ContentManager mContent;
        /// <summary>
        /// Filled only by loadNewTexture, so entry n always holds the texture for the TexIndices
        /// member whose value is n.
        /// </summary>
        private static List<ParticleTextureHolder> mTextureList = new List<ParticleTextureHolder>();

        /// <summary>
        /// Calling Init a second time without Dispose throws on the first load, because the list
        /// already holds 13 entries while Fault is 0.
        /// </summary>
        public static int Init(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            // Stored so that loadNewTexture can load through the same content manager.
            mContent = content; // content object

            //fault
            loadNewTexture("./texture/particles/all_particles",
                 ParticleTextureManager.TexIndices.Fault,
                 new Microsoft.Xna.Framework.Rectangle(0,0,2,2));

             //YellowStar
            loadNewTexture("./texture/particles/all_particles",
                 ParticleTextureManager.TexIndices.YellowStar,
                 new Microsoft.Xna.Framework.Rectangle(41, 92, 68, 64));
            //GlowYellowStar
            loadNewTexture("./texture/particles/all_particles",
                 ParticleTextureManager.TexIndices.GlowYellowStar,
                 new Microsoft.Xna.Framework.Rectangle(35, 0, 94, 91));
            //GreenConfetti
            loadNewTexture("./texture/particles/all_particles",
                 ParticleTextureManager.TexIndices.GreenConfetti,
                 new Microsoft.Xna.Framework.Rectangle(0, 100, 27, 25));
            //RedConfetti
            loadNewTexture("./texture/particles/all_particles",
                 ParticleTextureManager.TexIndices.RedConfetti,
                 new Microsoft.Xna.Framework.Rectangle(0, 52, 24, 47));
            //OrangeConfetti
            loadNewTexture("./texture/particles/all_particles",
                 ParticleTextureManager.TexIndices.OrangeConfetti,
                 new Microsoft.Xna.Framework.Rectangle(0, 3, 17, 40));
            //PurpleConfetti
            loadNewTexture("./texture/particles/all_particles",
                 ParticleTextureManager.TexIndices.PurpleConfetti,
                 new Microsoft.Xna.Framework.Rectangle(0, 18, 15, 51));
            //Smoke1
            loadNewTexture("./texture/particles/all_particles",
                 ParticleTextureManager.TexIndices.Smoke1,
                 new Microsoft.Xna.Framework.Rectangle(79, 181, 65, 75));
            //Smoke2
            loadNewTexture("./texture/particles/all_particles",
                 ParticleTextureManager.TexIndices.Smoke2,
                 new Microsoft.Xna.Framework.Rectangle(0, 182, 78, 74));
            //Smoke3
            loadNewTexture("./texture/particles/all_particles",
                 ParticleTextureManager.TexIndices.Smoke3,
                 new Microsoft.Xna.Framework.Rectangle(145, 158, 74, 98));

            //Fire
            loadNewTexture("./texture/particles/all_particles",
                 ParticleTextureManager.TexIndices.Fire,
                 new Microsoft.Xna.Framework.Rectangle(130, 0, 95, 114));
            //GlowLine
            loadNewTexture("./texture/particles/all_particles",
                 ParticleTextureManager.TexIndices.GlowLine,
                 new Microsoft.Xna.Framework.Rectangle(0, 126, 40, 9));
            //Rocket
            loadNewTexture("./texture/particles/all_particles",
                 ParticleTextureManager.TexIndices.Rocket,
                 new Microsoft.Xna.Framework.Rectangle(0, 159, 99, 17));

            // The return value is always 0.
            return 0;
        }

        /// <summary>
        /// The check is what keeps the list aligned with the enum. For example, loading Smoke1
        /// (value 7) while only 6 entries exist throws instead of shifting every later index.
        /// </summary>
        private static void loadNewTexture(String location, ParticleTextureManager.TexIndices t, Rectangle? rect)
        {
            // debug 
            if (mTextureList.Count != (int)t)
            {
                throw new Exception("this texture is not loaded in order of enum");
            }
            // Every call passes the same asset path, and ContentManager caches assets by name, so
            // each holder shares one atlas texture and differs only in its rectangle.
            mTextureList.Add(new ParticleTextureHolder(mContent.Load<Texture2D>(location), rect));
        }

        /// <summary>
        /// An index outside the loaded entries, for example any call before Init, throws from the
        /// list indexer.
        /// </summary>
        public static ParticleTextureHolder getTextureHolder(ParticleTextureManager.TexIndices i)
        {
            return mTextureList[(int)i];
        }

        /// <summary>
        /// Clears only the holder list and leaves the textures to the content manager. It always
        /// returns 0.
        /// </summary>
        public static int Dispose()
        {
            mTextureList.Clear();
            return 0;
        }
    }
}
