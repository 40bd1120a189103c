/*
 * Turns gamepad state into map editor actions once per frame, moving the cursor, placing, picking
 * up, deleting and rotating props, scaling, zooming, saving and opening the options screen. All
 * state is static and shared across frames: mReleased makes most buttons act once per press, and
 * SelectionMode switches the A and B buttons between placing new props and picking up existing
 * ones. Init must run before HandleInput, because Options builds its screen from the parent that
 * Init stores. The actions themselves work through MapEditorFunc's static values (EntityType,
 * RotateValue, ScaleValue) and report to MapHUD.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using BRABEDOR.Framework;
using BRABEDOR.Interface;
using BRABEDOR.Screens;


namespace BRABEDOR.Mapeditor
{
    public static class MapEditorInput
    {
        #region Fields
        /// <summary>
        /// Re-arm latch for the one-shot buttons. It is set true only on a frame where no button in
        /// HandleInput's else-if chain is held, and each one-shot action clears it, so holding a
        /// button fires that action just once.
        /// </summary>
        private static bool mReleased = false;
        /// <summary>
        /// Whether the next A press in selection mode puts down instead of picking up. It becomes
        /// true after any pickup attempt, whatever CursorPickup returned.
        /// </summary>
        private static bool mPickedUp = false;
        /// <summary>
        /// The components multiply the stick separately, so the stick's Y is negated while its X
        /// keeps its sign.
        /// </summary>
        private static Vector2 mMoveSpeed = new Vector2(4f, -4f);
        private const float mRotationSpeed = 0.017453292f; // 1.0f degree in radians
        private static MapEditorScreen mParent;
        /// <summary>
        /// Entity type held when selection mode was entered, restored by ToggleMode on leaving it.
        /// </summary>
        private static EntityType mPreviousEntity;
        public static bool SelectionMode = false;

        #endregion

        #region Init

        /// <summary>
        /// mReleased starts false, so a button still held when the editor opens does nothing until
        /// it is let go.
        /// </summary>
        public static void Init(MapEditorScreen parent)
        {
            mParent = parent;
            mReleased = false;
            mPickedUp = false;
            SelectionMode = false;

            MapHUD.Instance.SelectedProp = MapEditorFunc.EntityType;
            MapHUD.Instance.PickedUp = false;
        }
        #endregion

        #region Input
        public static void HandleInput(InputState input)
        {
            // Dividing by the camera scale keeps the cursor's on-screen speed constant. For
            // example, a stick at (1, 1) with scale 2 gives (2, -2).
            Vector2 movement = input.LeftThumbStick * mMoveSpeed / Camera.Instance.Scale;
            MapEditorCursor.Instance.MoveCursor(movement);

            //Apply selection shading to cursor icon
            if (SelectionMode)
            {
                MapEditorFunc.CursorOver();
            }


            //Place Object
            if (input.A)
            {
                // Only one branch of this chain runs per frame, so A outranks every button below
                // it when several are held.
                if (mReleased)
                {
                    if (SelectionMode)
                    {
                        if (mPickedUp == false)
                        {
                            // The HUD gets CursorPickup's real result, but mPickedUp is set
                            // regardless.
                            MapHUD.Instance.PickedUp = PickUp();
                            
                            mPickedUp = true;
                        }
                        else
                        {
                            PutDown();
                            MapHUD.Instance.PickedUp = false;
                            mPickedUp = false;
                        }
                    }
                    else
                    {
                        Place();
                    }

                    mReleased = false;
                }
            }
            //Delete Object
            else if (input.B)
            {
                if (mReleased)
                {
                    Delete();
                    mReleased = false;
                }
            }
            //Toggle Selection Mode
            else if (input.X)
            {
                if (mReleased)
                {
                    ToggleMode();
                    mReleased = false;
                }
            }

            else if (input.Y)
            {
                if (mReleased)
                {
                    QuickSave();
                    mReleased = false;
                }
            }

            //Rotate Counter Clockwise
            else if (input.LB)
            {
                // LB and RB repeat every frame they are held without touching mReleased. Ten
                // frames of LB subtract about 0.1745 radians (10 degrees).
                MapEditorFunc.RotateValue -= mRotationSpeed;
            }

            //Rotate Clockwise
            else if (input.RB)
            {
                MapEditorFunc.RotateValue += mRotationSpeed;
            }

            else if (input.LT)
            {
                // The triggers also repeat every frame, changing the scale by 0.01 each time.
                ScaleDown();
            }

            else if (input.RT)
            {
                ScaleUp();
            }

            else if (input.DPadLeft)
            {
                // Prop cycling is ignored in selection mode, but it still needs a fresh press.
                if (mReleased == true && SelectionMode == false)
                {
                    CyclePreviousPropType();
                    mReleased = false;
                }
            }

            else if (input.DPadRight)
            {
                if (mReleased == true && SelectionMode == false)
                {
                    CycleNextPropType();
                    mReleased = false;
                }
            }

            else if (input.MenuStart)
            {
                if (mReleased == true)
                {
                    Options();
                    mReleased = false;
                }
            }

            else
            {
                // Reached only when none of the chain's buttons is held. Thumbsticks do not count,
                // so moving or zooming does not block re-arming.
                mReleased = true;
            }

            // Zoom runs every frame outside the button chain. It has no clamp here.
            Camera.Instance.Scale += input.RightThumbStick.Y * Camera.Instance.ScaleSpeed;

            //Update the icons
            MapEditorFunc.UpdateIcons();
        }
        #endregion

        /// <summary>
        /// Clears the latch, so any one-shot button must be released and pressed again before it
        /// acts.
        /// </summary>
        public static void DelayInput()
        {
            mReleased = false;
        }

        #region Actions
        private static bool PickUp()
        {
            mPickedUp = true;
            return MapEditorFunc.CursorPickup();
        }

        private static void Delete()
        {
            if (SelectionMode)
            {
                // In selection mode B removes what the cursor is over. In placement mode it
                // removes the previously placed entity.
                MapEditorFunc.CursorDelete();
            }
            else
            {
                MapEditorFunc.DeletePrevious();
            }
        }

        private static void Place()
        {
            BRABEDOR.Framework.Sound.Instance.PlayCue("game", "mapeditorPlaceObj");
            MapEditorFunc.AddEntity(MapEditorFunc.EntityType);
        }

        /// <summary>
        /// Places an entity of the current EntityType, then sets EntityType to NONE so that
        /// selection mode again holds nothing.
        /// </summary>
        private static void PutDown()
        {
            BRABEDOR.Framework.Sound.Instance.PlayCue("game", "mapeditorPlaceObj");
            MapEditorFunc.AddEntity(MapEditorFunc.EntityType);
            MapEditorFunc.EntityType = EntityType.NONE;
            MapEditorFunc.ResetIcons();
        }

        private static void ToggleMode()
        {
            // Icons are reset before either switch, so no shading carries over between modes.
            MapEditorFunc.ResetIcons();

            if (SelectionMode)
            {
                SelectionMode = false;
                MapEditorFunc.EntityType = mPreviousEntity;
                MapHUD.Instance.SelectedProp = MapEditorFunc.EntityType;
                MapHUD.Instance.ShowPlacementMessage();
                MapEditorFunc.UnHighlight();
            }
            else
            {
                SelectionMode = true;
                // The placement type is stored before being replaced by NONE, so leaving selection
                // mode brings it back.
                mPreviousEntity = MapEditorFunc.EntityType;
                MapEditorFunc.EntityType = EntityType.NONE;
                MapHUD.Instance.SelectedProp = MapEditorFunc.EntityType;
                MapHUD.Instance.ShowSelectionMessage();
            }
        }

        private static void QuickSave()
        {
            MapEditorFunc.QuickSaveMap();
            MapHUD.Instance.ShowSaveMessage();
        }
        private static void ScaleUp()
        {
            // The limit is checked before the step, so the scale can just pass it. A value of 1.50
            // passes the check and becomes 1.51, which then blocks further steps. ScaleDown
            // likewise stops once the value has dropped just below 0.7.
            if (MapEditorFunc.ScaleValue.X <= 1.5)
                MapEditorFunc.ScaleValue += new Vector2(0.01f, 0.01f);
        }

        private static void ScaleDown()
        {
            if (MapEditorFunc.ScaleValue.X >= 0.7)
                MapEditorFunc.ScaleValue -= new Vector2(0.01f, 0.01f);
        }

        private static void CycleNextPropType()
        {
            // The enum is stepped by its underlying value. Going past ProgressTracker's last
            // unlocked entity wraps to BUMPER.
            MapEditorFunc.EntityType += 1;
            if (MapEditorFunc.EntityType > ProgressTracker.Instance.MapEditorLastEntity)
            {
                MapEditorFunc.EntityType = EntityType.BUMPER;
            }
            MapEditorFunc.ResetIcons();
            // A new prop type starts unrotated at scale 1.
            MapEditorFunc.RotateValue = 0;
            MapEditorFunc.ScaleValue = Vector2.One;
            MapHUD.Instance.SelectedProp = MapEditorFunc.EntityType;
        }

        private static void CyclePreviousPropType()
        {
            // Stepping below value 0 wraps to the last unlocked entity.
            MapEditorFunc.EntityType -= 1;
            if (MapEditorFunc.EntityType < 0)
            {
                MapEditorFunc.EntityType = ProgressTracker.Instance.MapEditorLastEntity;
            }
            MapEditorFunc.ResetIcons();
            MapEditorFunc.RotateValue = 0;
            MapEditorFunc.ScaleValue = Vector2.One;
            MapHUD.Instance.SelectedProp = MapEditorFunc.EntityType;
        }

        private static void Options()
        {
            // The option screen gets the parent's level and name, and is pushed on top of the
            // editor.
            MapOptionScreen optionScreen = new MapOptionScreen(mParent.Level, mParent.LevelName, mParent);
            ScreenManager.Instance.AddScreen(optionScreen);
        }
        #endregion
    }
}
