// Stand-in for XNA 3.1's SpriteBatch.Begin overloads (SpriteBlendMode, SaveStateMode), which
// XNA 4.0 and MonoGame dropped. They hand on to MonoGame's Begin with 3.1's blending: alpha
// blending is NOT premultiplied there.
namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode
    {
        None,
        AlphaBlend,
        Additive
    }

    /// <summary>
    /// 3.1 restored the device states after End with SaveState. MonoGame's SpriteBatch sets its
    /// own states at Begin, and the game draws nothing but sprites, so nothing is restored.
    /// </summary>
    public enum SaveStateMode
    {
        None,
        SaveState
    }

    public static class SpriteBatch31
    {
        /// <summary>
        /// 3.1's Additive: source scaled by its own alpha, added to what is there.
        /// </summary>
        private static readonly BlendState mAdditive = new BlendState
        {
            Name = "SpriteBatch31.Additive",
            ColorSourceBlend = Blend.SourceAlpha,
            AlphaSourceBlend = Blend.SourceAlpha,
            ColorDestinationBlend = Blend.One,
            AlphaDestinationBlend = Blend.One
        };

        public static void Begin(this SpriteBatch spriteBatch, SpriteBlendMode blendMode)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, ToBlendState(blendMode));
        }

        public static void Begin(this SpriteBatch spriteBatch, SpriteBlendMode blendMode, SpriteSortMode sortMode,
            SaveStateMode stateMode)
        {
            spriteBatch.Begin(sortMode, ToBlendState(blendMode));
        }

        public static void Begin(this SpriteBatch spriteBatch, SpriteBlendMode blendMode, SpriteSortMode sortMode,
            SaveStateMode stateMode, Matrix transformMatrix)
        {
            spriteBatch.Begin(sortMode, ToBlendState(blendMode), transformMatrix: transformMatrix);
        }

        private static BlendState ToBlendState(SpriteBlendMode blendMode)
        {
            switch (blendMode)
            {
                case SpriteBlendMode.AlphaBlend:
                    return BlendState.NonPremultiplied;
                case SpriteBlendMode.Additive:
                    return mAdditive;
                default:
                    return BlendState.Opaque;
            }
        }
    }
}
