/*
 * Builds a golden indicator prop that shows one of three gold arrow textures, picked at random
 * each time one is constructed. Both constructors follow the same steps: choose a sprite, set its
 * scale, pass it to SetupSprite, then set Position and Rotation, taken either from explicit
 * arguments or from a PropsData record's body.
 */
using Microsoft.Xna.Framework;
using BRABEDOR.Framework;
using BRABEDOR.Screens;
using FarseerGames.FarseerPhysics.Dynamics;

namespace BRABEDOR
{
    public class GoldenIndicator : Props
    {
        /// <summary>
        /// This is a golden indicator prop
        /// </summary>
        public GoldenIndicator(Vector2 position, Vector2 scaleFactor, float rotation)
            : base(EntityType.GOLDEN_INDICATOR)
        {
            Sprite sprite = null;
            // The value from RandomInt picks the texture: 0, 1 and 2 map to the three gold arrow
            // files, and any other value falls to default, which reuses the first arrow so sprite
            // is never left null.
            switch (Utility.RandomInt(0, 2))
            {
                case 0:
                    sprite = new Sprite(ScreenManager.Instance.Content, "./texture/props/pointy_arrow_gold", Anchor.MID_MID);
                    break;
                case 1:
                    sprite = new Sprite(ScreenManager.Instance.Content, "./texture/props/pointy_arrow_gold2", Anchor.MID_MID);
                    break;
                case 2:
                    sprite = new Sprite(ScreenManager.Instance.Content, "./texture/props/pointy_arrow_gold3", Anchor.MID_MID);
                    break;
                default:
                    sprite = new Sprite(ScreenManager.Instance.Content, "./texture/props/pointy_arrow_gold", Anchor.MID_MID);
                    break;
            }

            sprite.ScaleFactor = scaleFactor;
            SetupSprite(sprite);
           
            Position = position;
            Rotation = rotation;
        }

        /// <summary>
        /// Rebuilds the prop from saved data. The texture is picked at random again, and only the
        /// scale, body position and body rotation are read from data.
        /// </summary>
        public GoldenIndicator(PropsData data) : base(EntityType.GOLDEN_INDICATOR)
        {
            Sprite sprite = null;
            switch (Utility.RandomInt(0, 2))
            {
                case 0:
                    sprite = new Sprite(ScreenManager.Instance.Content, "./texture/props/pointy_arrow_gold", Anchor.MID_MID);
                    break;
                case 1:
                    sprite = new Sprite(ScreenManager.Instance.Content, "./texture/props/pointy_arrow_gold2", Anchor.MID_MID);
                    break;
                case 2:
                    sprite = new Sprite(ScreenManager.Instance.Content, "./texture/props/pointy_arrow_gold3", Anchor.MID_MID);
                    break;
                default:
                    sprite = new Sprite(ScreenManager.Instance.Content, "./texture/props/pointy_arrow_gold", Anchor.MID_MID);
                    break;
            }

            sprite.ScaleFactor = data.ScaleFactor;
            SetupSprite(sprite);

            Position = data.Body.Position;
            Rotation = data.Body.Rotation;
        }
    }
}
