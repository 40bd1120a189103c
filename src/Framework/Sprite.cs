using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

// The sprite class represents a glorified drawable texture
// with several features to easily change the opacity, rotation,
// scale and other important properties

namespace BRABEDOR.Framework
{
    /// <summary>
    /// Plays a list of frame textures in order at a set frame rate, and draws the current one.
    /// </summary>
    public class Sprite
    {
        // Flag to determine if the sprite is playing or paused
        private bool mLoop = true;
        /// <summary>
        /// Hidden sprites skip both render methods but still animate in Update.
        /// </summary>
        private bool mVisible = true;
        /// <summary>
        /// Animation advances only while this is true; a new sprite starts paused.
        /// </summary>
        private bool mStarted;

        // The position vector of the sprite in full screen coords
        private Vector2 mPosition = Vector2.Zero;

        // The scaling value of the sprite
        private Vector2 mScale = Vector2.One;

        // The translation origin of the sprite for proper rotation
        private Vector2 mOrigin = Vector2.Zero;

        // The current rotation in angles of the sprite
        private float mRotation;

        // Abgr pixel multi modification value of the sprite
        private Color mColor = Color.White;

        // Facing effect of the sprite
        private SpriteEffects mEffect;

        // FPS value
        private double mFPS;

        // FPS in second
        private double mSPF;

        // FPS in milliseconds
        private double mMSPF;

        // Index of the current sprite in the texture list
        private int mCurrFrame;

        // Time elapesed for the current sprite
        private float mFrameTime;

        // The list of textures of the sprite
        private List<Texture2D> mTextures;

        /// <summary>
        /// Layer depth passed to SpriteBatch.Draw.
        /// </summary>
        private float mDepth;
        private Sprite()
        {
        }

        #region Getter/Setter
        // Position in full screen coords
        public Vector2 Position
        {
            get { return this.mPosition; }
            set { this.mPosition = value; }
        }

        // Rotation in angles
        public float Rotation
        {
            get { return this.mRotation; }
            set { this.mRotation = value; }
        }

        // Scale factor magnifier
        public Vector2 ScaleFactor
        {
            get { return this.mScale; }
            set { this.mScale = value; }
        }

        // Facing effect
        public SpriteEffects Effect
        {
            get { return this.mEffect; }
            set { this.mEffect = value; }
        }

        // FPS value
        public double FPS
        {
            get { return mFPS;}
            set 
            {
                mFPS = value;
                mSPF = 1 / mFPS;
                mMSPF = 1000 / mFPS;
            }
        }

        // FPS in seconds value
        public double SPF
        {
            get { return mSPF;}
        }

        // Width, and finally :)
        public float Width
        {
            // Abs keeps width positive when a negative scale mirrors the sprite.
            get { return Math.Abs(mTextures[mCurrFrame].Width * mScale.X); }
        }

        // Height, yah!
        public float Height
        {
            // Abs keeps height positive when a negative scale mirrors the sprite.
            get { return Math.Abs(mTextures[mCurrFrame].Height * mScale.Y); }
        }

        // Origin of texture coordinate system in pixels
        public Vector2 Origin
        {
            // Computed from the first frame, so frames with different sizes all share it.
            get { return this.mOrigin; }
        }

        // Gets or sets the current frame of the sprite
        public int CurrentFrame
        {
            get { return this.mCurrFrame; }
            set
            {
                // Out-of-range values are clamped to the first or last frame instead of throwing.
                if (value < 0)
                {
                    mCurrFrame = 0;
                }
                else if (value >= mTextures.Count)
                {
                    mCurrFrame = mTextures.Count - 1;
                }
                else
                {
                    mCurrFrame = value;
                }
            }
        }

        // The total number of frames of the sprite
        public int Frames
        {
            get { return mTextures.Count; }
        }

        // Returns true if it is playing
        public bool Started
        {
            get { return mStarted; }
            set { mStarted = value; }
        }

        // Returns true if the sprite is to be played on loop when finished
        public bool Loop
        {
            get { return mLoop; }
            set { mLoop = value; }
        }

        // Returns true if the sprite is visible
        public bool Visible
        {
            get { return mVisible; }
            set { mVisible = value; }
        }

        // Color tint multi
        public Color ColorTint
        {
            get { return mColor; }
            set { mColor = value; }
        }

        // Depth (z-order) of the sprite
        public float Depth
        {
            get { return mDepth; }
            set { mDepth = value; }
        }
        #endregion

        /// <summary>
        /// Loads frames startFrame up to frames minus 1, names padded to numbering digits; e.g.
        /// "run", 3, from 0 to 4 loads "run000" to "run003". frames must be greater than startFrame
        /// or the origin lookup has no frame to read.
        /// </summary>
        public Sprite(ContentManager contentManager, String file, int numbering, int fps, int startFrame, int frames, Anchor origin)
        {
            mTextures = new List<Texture2D>();

            string ret = "";
            for (int i = startFrame; i < frames; i++)
            {
                // Converted and padded per frame, so 7 with numbering 2 becomes "07".
                ret = Convert.ToString(i);
                ret = ret.PadLeft(numbering, '0');
                mTextures.Add(contentManager.Load<Texture2D>(file + ret));
            }

            // Set the origin
            mOrigin = GetAnchor(origin, mTextures[0].Width, mTextures[0].Height);
            
            // Set the fps
            mFPS = fps;
            // fps is converted to double first, so these divisions are not integer divisions.
            mSPF = 1 / mFPS;
            mMSPF = 1000 / mFPS;
        }

        /// <summary>
        /// A single-frame sprite; its default frame rate has no visible effect.
        /// </summary>
        public Sprite(ContentManager contentManager, String file, Anchor origin)
        {
            mTextures = new List<Texture2D>();

            // Load texture
            mTextures.Add(contentManager.Load<Texture2D>(file));
            
            // Set the origin
            mOrigin = GetAnchor(origin, mTextures[0].Width, mTextures[0].Height);

            // Set the fps
            mFPS = 5;
            mSPF = 1 / mFPS;
            mMSPF = 1000 / mFPS;
        }

        /// <summary>
        /// Wraps an already loaded texture in a single-frame sprite.
        /// </summary>
        public Sprite(Texture2D texture, Anchor origin)
        {
            mTextures = new List<Texture2D>();

            // Load texture
            mTextures.Add(texture);

            // Set the origin
            mOrigin = GetAnchor(origin, mTextures[0].Width, mTextures[0].Height);

            // Set the fps
            mFPS = 5;
            mSPF = 1 / mFPS;
            mMSPF = 1000 / mFPS;
        }

        // Gets the origin of the texture based on the passed anchor value
        private Vector2 GetAnchor(Anchor type, int width, int height)
        {
            // An unknown anchor falls through to the top-left origin.
            Vector2 temp = new Vector2();
            temp.X = temp.Y = 0;

            switch (type)
            {
                case Anchor.TOP_LEFT:
                    {
                        temp.X = 0;
                        temp.Y = 0;
                    }; break;
                case Anchor.TOP_MID:
                    {
                        // Shifting right by one halves the size and rounds odd sizes down, so
                        // width 101 gives 50.
                        temp.X = width >> 1;
                        temp.Y = 0;
                    }; break;
                case Anchor.TOP_RIGHT:
                    {
                        temp.X = width;
                        temp.Y = 0;
                    }; break;
                case Anchor.MID_LEFT:
                    {
                        temp.X = 0;
                        temp.Y = height >> 1;
                    }; break;
                case Anchor.MID_MID:
                    {
                        temp.X = width >> 1;
                        temp.Y = height >> 1;
                    }; break;
                case Anchor.MID_RIGHT:
                    {
                        temp.X = width;
                        temp.Y = height >> 1;
                    }; break;
                case Anchor.BOT_LEFT:
                    {
                        temp.X = 0;
                        temp.Y = height;
                    }; break;
                case Anchor.BOT_MID:
                    {
                        temp.X = width >> 1;
                        temp.Y = height;
                    }; break;
                case Anchor.BOT_RIGHT:
                    {
                        temp.X = width;
                        temp.Y = height;
                    }; break;
                default: break;
            }

            return temp;
        }
        // Goes back a frame
        public void PrevFrame()
        {
            mCurrFrame--;

            // Clamp it upwards if its gone under the bounds
            if (mCurrFrame < 0)
            {
                // Going back from the first frame wraps to the last frame, even when looping is
                // off.
                mCurrFrame = mTextures.Count - 1;
            }
        }

        // Advances a frame forward. If it reaches the max, then
        // it will stop or loop depending on the setting
        public void NextFrame()
        {
            // At the end without looping the index steps back to the last frame and playback
            // stops.
            mCurrFrame++;

            if (mCurrFrame > (mTextures.Count - 1))
            {
                if (mLoop)
                {
                    mCurrFrame = 0;
                }
                else
                {
                    // Undoes the increment so the index never goes past the last texture.
                    mCurrFrame--;
                    mStarted = false;
                }
            }
        }

        // Update method call to manage the frame rates
        public void Update(float deltaTime)
        {
            if (mStarted)
            {
                // At most one frame per update; leftover time carries over so the average rate
                // stays right.
                if (mFrameTime >= mMSPF)
                {
                    // Subtracting instead of setting to zero keeps the extra time, e.g. frame time
                    // 220 with 200 per frame leaves 20, to which this update's time is added.
                    mFrameTime += deltaTime - (float)mMSPF;
                    NextFrame();
                }
                else
                {
                    mFrameTime += deltaTime;
                }
            }
        }

        // Standard render function to draw the texture to the screen
        public void Render(SpriteBatch spriteBatch)
        {
            if (!mVisible)
                return;

            // Opens and closes its own batch, so it must not be called inside another Begin/End
            // pair; use RenderBasic there.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
            spriteBatch.Draw(mTextures[mCurrFrame], mPosition, null, mColor, mRotation, mOrigin, mScale, mEffect, mDepth);
            spriteBatch.End();
        }

        // Ignores the begin and end call to the sprite batch for easier management
        // by external sources. To be used only in special sprite batch calls begin-end
        // segments
        public void RenderBasic(SpriteBatch spriteBatch)
        {
            if (!mVisible)
                return;

            // Expects the caller to have already called Begin on the batch.
            spriteBatch.Draw(mTextures[mCurrFrame], mPosition, null, mColor, mRotation, mOrigin, mScale, mEffect, mDepth);
        }

        // Pauses the animation
        public void Pause()
        {
            mStarted = false;
        }

        // Restarts the animation and resets the current frame
        public void Stop()
        {
            mStarted = false;
            // Also goes back to the first frame, unlike Pause.
            mCurrFrame = 0;
        }

        // Begins the animation
        public void Play()
        {
            // Continues from the current frame; call Stop first to play from the start.
            mStarted = true;
        }

        // Scale the sprite by a modifier
        public void Scale(Vector2 scaleFactor)
        {
            // Multiplies the scale for each part, so scaling by 2 twice gives 4.
            mScale *= scaleFactor;
        }

        // Scale the sprite by a modifier
        public void SetScale(Vector2 scaleFactor)
        {
            mScale = scaleFactor;
        }
    }
}
