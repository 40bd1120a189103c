/*
 * Draws the map editor's on-screen HUD: three panel textures, button labels that change with the
 * editor mode, the selected prop's name, and a notice that fades in, holds, then fades out. One
 * lazily created instance is shared. Init must run before RenderBasic draws anything, because
 * RenderBasic skips everything until mInit is set. Update advances both fades, and RenderBasic
 * only reads the alpha values that Update leaves. Callers set SelectedProp and PickedUp, which
 * only change the text that is drawn.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using BRABEDOR.Mapeditor;
using BRABEDOR.Framework;

namespace BRABEDOR.Interface
{
    public class MapHUD
    {
        /// <summary>
        /// Creates the single instance on first read and returns that same object afterwards; the
        /// private constructor leaves this as the only way to get one.
        /// </summary>
        public static MapHUD Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new MapHUD();
                }
                return mInstance;
            }
        }

        private MapHUD() { }

        private static MapHUD mInstance;

        /// <summary>
        /// Set once by Init; it keeps content from loading twice and lets RenderBasic draw.
        /// </summary>
        private bool mInit;

        private SpriteFont mSpriteFont;

        private EntityType mSelectedProp;

        private Texture2D mMapHUD1;
        private Texture2D mMapHUD2;
        private Texture2D mMapHUD3;

        private Vector2 mMapHUD1_Pos;
        private Vector2 mMapHUD2_Pos;
        private Vector2 mMapHUD3_Pos;

        private Vector2 mPropPosition;

        private Vector2 mAPosition;
        private Vector2 mBPosition;
        private Vector2 mXPosition;
        private Vector2 mYPosition;

        private string mPropName;

        /// <summary>
        /// Centre point of the notice text, not its left edge; RenderBasic shifts it left by half
        /// the scaled text width.
        /// </summary>
        private Vector2 mNotificationPosition = new Vector2(640.0f, 150.0f);
        private string mNotificationString = "Saved ...";
        private float mNotificationElapsedTime = 0.0f;
        private float mNotificationFadeAlpha = 0.0f;
        /// <summary>
        /// Measured in the same units as the dt passed to Update; counting starts only after the
        /// fade-in has finished.
        /// </summary>
        private float mNotificationHoldTime = 1000.0f;
        /// <summary>
        /// Alpha moves by 255 * 0.0018 * dt per update, so a full fade in or out takes about 556
        /// units of dt, and a whole notice lasts about 556 + 1000 + 556.
        /// </summary>
        private float mNotificationFadeSpeed = 0.0018f;
        private bool mFadeIn;
        private bool mFadeOut;
        private bool mFade;

        private bool mPickedUp;

        private bool mHUDFade;
        /// <summary>
        /// Starts at 0, so the panels fade in from transparent; after the first Update it stays
        /// between 128 and 255.
        /// </summary>
        private float mHUDFadeAlpha;
        /// <summary>
        /// With 0.0005, going from 128 to 255 takes about 996 units of dt.
        /// </summary>
        private float mFadeSpeed = 0.0005f;
        #region Init LoadContent

        public bool PickedUp { get { return mPickedUp; } set { mPickedUp = value; } }

        /// <summary>
        /// Setting the prop also caches its display name; enum values not listed fall to "error".
        /// The name is only shown in placement mode.
        /// </summary>
        public EntityType SelectedProp
        {
            set
            {
                mSelectedProp = value;

                switch (mSelectedProp)
                {
                    case EntityType.NONE :
                        mPropName = "None";
                        break;
                    case EntityType.INDICATOR:
                        mPropName = "Indicator";
                        break;
                    case EntityType.GOLDEN_INDICATOR:
                        mPropName = "Golden Indicator";
                        break;
                    case EntityType.BRICK_CURVE_RESPAWN:
                        mPropName = "Brick (Curved)";
                        break;
                    case EntityType.BRICK_HARD:
                        mPropName = "Hard Brick (Curved)";
                        break;
                    case EntityType.BRICK_HARD_STRAIGHT:
                        mPropName = "Hard Brick (Straight)";
                        break;
                    case EntityType.BRICK_STRAIGHT_RESPAWN:
                        mPropName = "Brick (Straight)";
                        break;
                    case EntityType.BRICK_ACCELERATOR_HARD:
                        mPropName = "Accelerator";
                        break;
                    case EntityType.BRICK_WALL_JUMP:
                        mPropName = "Jumper Brick";
                        break;
                    case EntityType.BUMPER:
                        mPropName = "Bumper";
                        break;
                    case EntityType.CANNON:
                        mPropName = "Cannon";
                        break;
                    case EntityType.GRABBER:
                        mPropName = "Grabber";
                        break;
                    case EntityType.COLLECTABLES:
                        mPropName = "Balloons";
                        break;
                    case EntityType.COLLECTABLEHEALTH:
                        mPropName = "Health";
                        break;
                    case EntityType.COLLECTABLESTAR:
                        mPropName = "Special Star";
                        break;
                    case EntityType.MISSILE_LAUNCHER:
                        mPropName = "Missile Launcher";
                        break;
                    case EntityType.GOALPOST:
                        mPropName = "Goal Post";
                        break;
                    case EntityType.WALL0:
                        mPropName = "Wall 1";
                        break;
                    case EntityType.WALL1:
                        mPropName = "Wall 2";
                        break;
                    case EntityType.WALL2:
                        mPropName = "Wall 3";
                        break;
                    case EntityType.WALL3:
                        mPropName = "Wall 4";
                        break;
                    case EntityType.WALL4:
                        mPropName = "Wall 5";
                        break;
                    case EntityType.WALL_BRIDGE:
                        mPropName = "Bridge";
                        break;
                    case EntityType.FIREHAZARD:
                        mPropName = "Clockwise Fire";
                        break;
                    case EntityType.FIREHAZARDANTI:
                        mPropName = "Anti-Clockwise Fire";
                        break;
                    case EntityType.ELECTRICHAZARD:
                        mPropName = "Electric Hazard";
                        break;
                    case EntityType.ZOOM_CAMERA_IN:
                        mPropName = "Zoom In";
                        break;
                    case EntityType.ZOOM_CAMERA_OUT:
                        mPropName = "Zoom Out";
                        break;
                    default :
                        mPropName = "error";
                        break;
                }
            }

            get
            {
                return mSelectedProp;
            }
        }

        /// <summary>
        /// Loads the font and the three panel textures and fixes the screen positions. Later calls
        /// do nothing, so the content manager passed first is the one used.
        /// </summary>
        public void Init(ContentManager contentManager) {
            if (!mInit)
            {
                mSpriteFont = contentManager.Load<SpriteFont>("./font/biondi");

                mMapHUD1 = contentManager.Load<Texture2D>("./texture/map_hud/map_editor_HUD_1");
                mMapHUD2 = contentManager.Load<Texture2D>("./texture/map_hud/map_editor_HUD_2");
                mMapHUD3 = contentManager.Load<Texture2D>("./texture/map_hud/map_editor_HUD_3");
                
                mMapHUD1_Pos = new Vector2(100.0f, 450.0f);
                mMapHUD2_Pos = new Vector2(354.0f, 565.0f);
                mMapHUD3_Pos = new Vector2(993.0f, 450.0f);

                // Label positions for the A, B, X and Y buttons, stacked in the right-hand panel.
                mAPosition = new Vector2(1100.0f, 645.0f);
                mBPosition = new Vector2(1100.0f, 598.0f);
                mXPosition = new Vector2(1100.0f, 550.0f);
                mYPosition = new Vector2(1100.0f, 500.0f);

                mPropPosition = new Vector2(580.0f, 608.0f);

                // Empty until SelectedProp is first set, so in placement mode no prop name appears
                // before then.
                mPropName = "";

                mPickedUp = false;

                mInit = true;
            }    
        }
        #endregion

        #region Update

        /// <summary>
        /// Restarts the notice from alpha 0 even if one is already showing; the other two Show
        /// methods reset the same state and change only the text.
        /// </summary>
        public void ShowSaveMessage()
        {
            mNotificationString = "Saved ...";
            mFade = true;
            mFadeIn = true;
            mFadeOut = false;
            mNotificationElapsedTime = 0.0f;
            mNotificationFadeAlpha = 0.0f;
        }

        public void ShowPlacementMessage()
        {
            mNotificationString = "Placement Mode ...";
            mFade = true;
            mFadeIn = true;
            mFadeOut = false;
            mNotificationElapsedTime = 0.0f;
            mNotificationFadeAlpha = 0.0f;
        }

        public void ShowSelectionMessage()
        {
            mNotificationString = "Selection Mode ...";
            mFade = true;
            mFadeIn = true;
            mFadeOut = false;
            mNotificationElapsedTime = 0.0f;
            mNotificationFadeAlpha = 0.0f;
        }

        /// <summary>
        /// Must be called every frame for the fades to move, since no timing happens in
        /// RenderBasic.
        /// </summary>
        public void Update(float dt)
        {
            if (mFade)
            {
                if (mFadeIn)
                {
                    // Fade-in phase; for example, with dt 16 each update adds about 7.3 to the
                    // alpha, clamped at 255.
                    mNotificationFadeAlpha += (255.0f) * mNotificationFadeSpeed * dt;
                    if (mNotificationFadeAlpha > 255.0f)
                    {
                        mNotificationFadeAlpha = 255.0f;
                        mFadeIn = false;
                    }
                }
                else
                {
                    // Hold time accumulates only once fade-in is over, and it keeps growing during
                    // fade-out, which is harmless because mFadeOut is already set.
                    mNotificationElapsedTime += dt;
                }
                if (mNotificationElapsedTime > mNotificationHoldTime)
                {
                    mFadeOut = true;
                }
                if (mFadeOut)
                {
                    mNotificationFadeAlpha -= (255.0f) * mNotificationFadeSpeed * dt;
                    // Clamping to 0 also keeps Convert.ToByte in RenderBasic in range. Clearing
                    // mFade stops all notice updates until a Show method runs again.
                    if (mNotificationFadeAlpha < 0.0f)
                    {
                        mNotificationFadeAlpha = 0.0f;
                        mFadeOut = false;
                        mFade = false;
                    }
                }
            }

            // Subtracting the camera's top-left from the cursor gives its screen position. For
            // example, camera (1000,800) with midpoint (640,360) has top-left (360,440); a cursor
            // at (700,900) is at screen y 460, which is over 400, so the panels dim.
            if ((((MapEditorCursor.Instance.Position - (Camera.Instance.Position - Camera.Instance.ViewportMidPoint)).Y > 400.0f)))
            {
                mHUDFade = true;
            }
            else
            {
                mHUDFade = false;
            }

            if (mHUDFade)
            {
                mHUDFadeAlpha -= (255.0f) * mFadeSpeed * dt;
                // The floor of 128 keeps the panels half visible while the cursor is over them.
                mHUDFadeAlpha = Math.Max(128.0f, mHUDFadeAlpha);
            }
            else
            {
                mHUDFadeAlpha += (255.0f) * mFadeSpeed * dt;
                // Clamping at 255 keeps the value a valid byte for Convert.ToByte.
                mHUDFadeAlpha = Math.Min(255.0f, mHUDFadeAlpha);
            }
            
        }

        #endregion

        #region Render

        /// <summary>
        /// Draws through the given batch, so the caller must have begun it. Panels and button
        /// labels use the HUD alpha; the prop label and notice do not.
        /// </summary>
        public void RenderBasic(SpriteBatch spriteBatch)
        {
            if (mInit)
            {
                spriteBatch.Draw(mMapHUD1, mMapHUD1_Pos, Utility.WhiteAlpha(Convert.ToByte(mHUDFadeAlpha)));
                spriteBatch.Draw(mMapHUD2, mMapHUD2_Pos, Utility.WhiteAlpha(Convert.ToByte(mHUDFadeAlpha)));
                spriteBatch.Draw(mMapHUD3, mMapHUD3_Pos, Utility.WhiteAlpha(Convert.ToByte(mHUDFadeAlpha)));

                // The Y button label is the same in both modes.
                spriteBatch.DrawString(mSpriteFont, "Save Map", mYPosition, Utility.WhiteAlpha(Convert.ToByte(mHUDFadeAlpha)));

                // In selection mode, X switches to placement, A picks up or places depending on
                // PickedUp, and B deletes.
                if (MapEditorInput.SelectionMode)
                {
                    spriteBatch.DrawString(mSpriteFont, "Placement", mXPosition, Utility.WhiteAlpha(Convert.ToByte(mHUDFadeAlpha)));
                    if (mPickedUp)
                    {
                        spriteBatch.DrawString(mSpriteFont, "Place", mAPosition, Utility.WhiteAlpha(Convert.ToByte(mHUDFadeAlpha)));
                    }
                    else
                    {
                        spriteBatch.DrawString(mSpriteFont, "Pick Up", mAPosition, Utility.WhiteAlpha(Convert.ToByte(mHUDFadeAlpha)));
                    }
                    spriteBatch.DrawString(mSpriteFont, "Delete", mBPosition, Utility.WhiteAlpha(Convert.ToByte(mHUDFadeAlpha)));
                }
                else
                {
                    // In placement mode, X switches back to selection, A places the current prop
                    // and B undoes.
                    spriteBatch.DrawString(mSpriteFont, "Selection", mXPosition, Utility.WhiteAlpha(Convert.ToByte(mHUDFadeAlpha)));
                    spriteBatch.DrawString(mSpriteFont, "Place", mAPosition, Utility.WhiteAlpha(Convert.ToByte(mHUDFadeAlpha)));
                    spriteBatch.DrawString(mSpriteFont, "Undo", mBPosition, Utility.WhiteAlpha(Convert.ToByte(mHUDFadeAlpha)));
                }

                if (MapEditorInput.SelectionMode)
                {
                    // Drawn in opaque white, so the prop label stays fully visible even when the
                    // panels are dimmed.
                    spriteBatch.DrawString(mSpriteFont, "Prop Selection", mPropPosition, Color.White, 0.0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0.0f);
                }
                else
                {
                    spriteBatch.DrawString(mSpriteFont, mPropName, mPropPosition, Color.White, 0.0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0.0f);
                }

                // The notice is scaled by 1.3, so it is offset by half its scaled width. It is drawn
                // every frame and is invisible only while alpha is 0.
                spriteBatch.DrawString(mSpriteFont, mNotificationString, mNotificationPosition - (mSpriteFont.MeasureString(mNotificationString)).X * Vector2.UnitX * 0.5f * 1.3f, new Color(180, 180, 180, (int)(Convert.ToByte(mNotificationFadeAlpha))), 0.0f, Vector2.Zero, Vector2.One * 1.3f, SpriteEffects.None, 0.0f);
            }
        }

        #endregion
    }
}
