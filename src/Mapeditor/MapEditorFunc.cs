/*
 * Keeps the map editor's placement state: one hidden preview entity for each placeable kind, the
 * selected kind, and the scale and rotation to place it with. UpdateIcons moves the selected
 * preview to the cursor, and AddEntity copies that preview's scale and rotation into a new entity
 * at the cursor. AddEntity registers the new entity with EntitiesManager as a hazard or a prop and
 * records it in CreatedList, which RemoveEntity, DeletePrevious and the highlight tools work from.
 * The cursor tools find the entity under the cursor by hit-testing in that entity's local frame.
 * Init must run before the other methods, because the preview fields stay null until it builds
 * them. QuickSaveMap writes the level's progress record and exports the map.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BRABEDOR.Mapeditor
{
    public static class MapEditorFunc
    {
        /// <summary>
        /// Off-screen point where previews sit while they are not selected; InitIconList creates
        /// them here and ResetIcons puts them back.
        /// </summary>
        private static Vector2 mHidePosition = new Vector2(-1000, -1000);
        /// <summary>
        /// Preview entities in the order InitIconList adds them, which is also the order DrawIcons
        /// draws them in.
        /// </summary>
        private static List<Entity> mIconList = new List<Entity>();
        /// <summary>
        /// Entities placed through AddEntity. RemoveEntity takes them out, DeletePrevious walks it
        /// from the end as an undo, and UnHighlight resets the tint of only these entries.
        /// </summary>
        private static List<Entity> mCreatedList = new List<Entity>();

        /// <summary>
        /// Selected kind, scale and rotation; Init resets them to bumper, unit scale and zero, and
        /// CursorPickup loads them from a picked entity.
        /// </summary>
        private static EntityType mEntityType = EntityType.BUMPER;
        private static Vector2 mScaleValue = Vector2.One;
        private static float mRotateValue = 0.0f;

        //tiles
        private static Indicator mIndicator;
        /// <summary>
        /// These preview instances, with mIndicator above, are assigned only in InitIconList;
        /// UpdateIcons and AddEntity dereference them without null checks.
        /// </summary>
        private static GoldenIndicator mGoldenIndicator;
        private static Wall0 mWall0;
        private static Wall1 mWall1;
        private static Wall2 mWall2;
        private static Wall3 mWall3;
        private static Wall4 mWall4;
        private static WallBridge mWallBridge;
        private static BrickHard mBrickHard;
        private static BrickStraightHard mBrickStrHard;
        private static BrickStraightRespawn mBrickStrRespawn;
        private static BrickCurveRespawn mBrickCurveRespawn;
        private static BrickAcceleratorHard mBrickAcceleratorHard;
        private static BrickWallJump mBrickWallJump;
        private static Bumper mBumper;
        private static Cannon mCannon;
        private static Grabber mGrabber;
        private static MissileLauncher mMissileLauncher;
        private static Collectable mCollectable;
        private static CollectableHealth mCollectableHealth;
        private static CollectableStar mCollectableStar;
        private static GoalPost mGoalPost;
        private static FireHazardClockWise mFireHazard;
        private static FireHazardAntiClock mFireHazardAnti;
        private static ElectricHazard mElectricHazard;
        private static ZoomCameraIn mZoomCameraIn;
        private static ZoomCameraOut mZoomCameraOut;

        /// <summary>
        /// Editor screen passed to Init; QuickSaveMap reads its Level to choose the save slot and
        /// path.
        /// </summary>
        private static BRABEDOR.Screens.MapEditorScreen mParent;


        /// <summary>
        /// Chooses which preview UpdateIcons moves to the cursor; CursorPickup sets it to the
        /// picked entity's type.
        /// </summary>
        public static EntityType EntityType
        {
            get { return mEntityType; }
            set { mEntityType = value; }
        }

        /// <summary>
        /// Scale applied to most previews; the zoom camera previews take only its X component, and
        /// several kinds ignore it.
        /// </summary>
        public static Vector2 ScaleValue
        {
            get { return mScaleValue; }
            set { mScaleValue = value; }
        }

        /// <summary>
        /// Rotation in radians, since the accelerator brick and CursorPickup add Math.PI to it.
        /// </summary>
        public static float RotateValue
        {
            get { return mRotateValue; }
            set { mRotateValue = value; }
        }

        /// <summary>
        /// Returns the live list itself, so changes made by callers affect what DrawIcons and
        /// ResetIcons see.
        /// </summary>
        public static List<Entity> IconList
        {
            get { return mIconList; }
        }

        public static List<Entity> CreatedList
        {
            // Returns the live list, which RemoveEntity and AddEntity also change.
            get { return mCreatedList; }
        }

        #region Public
        /// <summary>
        /// Init the map editor entites
        /// </summary>
        /// <param name="parent">The parent MapEditor</param>
        public static void Init(BRABEDOR.Screens.MapEditorScreen parent)
        {
            // Kept for QuickSaveMap, which reads the level number from it.
            mParent = parent;

            // The selection is reset on every Init, so a new editor session starts with a bumper
            // at scale one and no rotation.
            mEntityType = EntityType.BUMPER;
            mScaleValue = Vector2.One;
            mRotateValue = 0.0f;

            // Builds the previews; AddEntity and UpdateIcons depend on the fields filled here.
            InitIconList();
        }

        /// <summary>
        /// Init the map editor icon entites
        /// </summary>
        private static void InitIconList()
        {
            ////////////////////////////
            //bricks
            ////////////////////////////
            mBrickHard = new BrickHard(mHidePosition, Vector2.One, 0);
            // Every preview starts at the hide position with unit scale and zero rotation, so none
            // is visible until UpdateIcons moves the selected one.
            mIconList.Add(mBrickHard);

            mBrickStrHard = new BrickStraightHard(mHidePosition, Vector2.One, 0);
            mIconList.Add(mBrickStrHard);

            mBrickStrRespawn = new BrickStraightRespawn(mHidePosition, Vector2.One, 0);
            mIconList.Add(mBrickStrRespawn);

            mBrickCurveRespawn = new BrickCurveRespawn(mHidePosition, Vector2.One, 0);
            mIconList.Add(mBrickCurveRespawn);

            mBrickAcceleratorHard = new BrickAcceleratorHard(mHidePosition, Vector2.One, 0);
            mIconList.Add(mBrickAcceleratorHard);

            mBrickWallJump = new BrickWallJump(mHidePosition, Vector2.One, 0);
            mIconList.Add(mBrickWallJump);

            ////////////////////////////
            //props
            ////////////////////////////
            mBumper = new Bumper(mHidePosition, Vector2.One, 0);
            mIconList.Add(mBumper);

            mIndicator = new Indicator(mHidePosition, Vector2.One, 0);
            mIconList.Add(mIndicator);

            mGoldenIndicator = new GoldenIndicator(mHidePosition, Vector2.One, 0);
            mIconList.Add(mGoldenIndicator);

            mGrabber = new Grabber(mHidePosition, Vector2.One, 0);
            mIconList.Add(mGrabber);

            mCannon = new Cannon(mHidePosition, Vector2.One, 0);
            mIconList.Add(mCannon);

            ////////////////////////////
            //walls
            ////////////////////////////
            mWall0 = new Wall0(mHidePosition, Vector2.One, 0);
            mIconList.Add(mWall0);

            mWall1 = new Wall1(mHidePosition, Vector2.One, 0);
            mIconList.Add(mWall1);

            mWall2 = new Wall2(mHidePosition, Vector2.One, 0);
            mIconList.Add(mWall2);

            mWall3 = new Wall3(mHidePosition, Vector2.One, 0);
            mIconList.Add(mWall3);

            mWall4 = new Wall4(mHidePosition, Vector2.One, 0);
            mIconList.Add(mWall4);

            mWallBridge = new WallBridge(mHidePosition, Vector2.One, 0);
            mIconList.Add(mWallBridge);

            mMissileLauncher = new MissileLauncher(mHidePosition, Vector2.One, 0);
            mIconList.Add(mMissileLauncher);

            ////////////////////////////
            //pickups
            ////////////////////////////
            mCollectable = new Collectable(mHidePosition, Vector2.One, 0);
            mIconList.Add(mCollectable);

            // The health and star pickups and the goal post take only a position, so they keep
            // whatever scale and rotation their constructors give them.
            mCollectableHealth = new CollectableHealth(mHidePosition);
            mIconList.Add(mCollectableHealth);

            mCollectableStar = new CollectableStar(mHidePosition);
            mIconList.Add(mCollectableStar);

            ////////////////////////////
            //GoalPost
            ////////////////////////////
            mGoalPost = new GoalPost(mHidePosition);
            mIconList.Add(mGoalPost);
            
            ////////////////////////////
            //Hazards
            ////////////////////////////
            mFireHazard = new FireHazardClockWise(mHidePosition, Vector2.One, 0);
            mIconList.Add(mFireHazard);

            mFireHazardAnti = new FireHazardAntiClock(mHidePosition, Vector2.One, 0);
            mIconList.Add(mFireHazardAnti);

            mElectricHazard = new ElectricHazard(mHidePosition, Vector2.One, 0);
            mIconList.Add(mElectricHazard);

            ////////////////////////////
            //Post Process
            ////////////////////////////
            mZoomCameraIn = new ZoomCameraIn(mHidePosition, Vector2.One, 0);
            mIconList.Add(mZoomCameraIn);

            mZoomCameraOut = new ZoomCameraOut(mHidePosition, Vector2.One, 0);
            mIconList.Add(mZoomCameraOut);


        }

        /// <summary>
        /// Reset the preview icon
        /// </summary>
        public static void ResetIcons()
        {
            // Parks every preview off screen at its default transform. UpdateIcons moves only the
            // selected preview, so without this call a preview that was selected earlier stays
            // where it was last drawn.
            foreach (Entity item in mIconList)
            {
                item.Position = mHidePosition;
                item.ScaleFactor = Vector2.One;
                item.Rotation = 0;

                // Props with front and back parts get the same values set through the
                // FrontandBackProps type as well.
                if (item is FrontandBackProps)
                {
                    ((FrontandBackProps)item).Position = mHidePosition;
                    ((FrontandBackProps)item).ScaleFactor = Vector2.One;
                    ((FrontandBackProps)item).Rotation = 0;
                }
            }
        }


        /// <summary>
        /// Update the preview icon
        /// </summary>
        public static void UpdateIcons()
        {            
            // Only the preview of the selected kind follows the cursor; any kind without a case
            // below leaves every preview where it is.
            switch (EntityType)
            {
                default:
                    break;

                #region props
                // The bumper takes the scale but not the rotation, so its preview keeps rotation 0
                // from construction or ResetIcons, and AddEntity copies that value.
                case EntityType.BUMPER:
                    mBumper.Position = MapEditorCursor.Instance.Position;
                    mBumper.ScaleFactor = ScaleValue;
                    break;

                case EntityType.WALL0:
                    mWall0.Position = MapEditorCursor.Instance.Position;
                    mWall0.Rotation = RotateValue;                    
                    mWall0.ScaleFactor = ScaleValue;
                    // Walls also take the cursor's Flip value, which the other kinds do not.
                    mWall0.Flip = MapEditorCursor.Instance.Flip;
                    break;

                case EntityType.WALL1:
                    mWall1.Position = MapEditorCursor.Instance.Position;
                    mWall1.Rotation = RotateValue;
                    mWall1.ScaleFactor = ScaleValue;
                    mWall1.Flip = MapEditorCursor.Instance.Flip;
                    break;

                case EntityType.WALL2:
                    mWall2.Position = MapEditorCursor.Instance.Position;
                    mWall2.Rotation = RotateValue;
                    mWall2.ScaleFactor = ScaleValue;
                    mWall2.Flip = MapEditorCursor.Instance.Flip;
                    break;

                case EntityType.WALL3:
                    mWall3.Position = MapEditorCursor.Instance.Position;
                    mWall3.Rotation = RotateValue;
                    mWall3.ScaleFactor = ScaleValue;
                    mWall3.Flip = MapEditorCursor.Instance.Flip;
                    break;

                case EntityType.WALL4:
                    mWall4.Position = MapEditorCursor.Instance.Position;
                    mWall4.Rotation = RotateValue;
                    mWall4.ScaleFactor = ScaleValue;
                    mWall4.Flip = MapEditorCursor.Instance.Flip;
                    break;

                case EntityType.WALL_BRIDGE:
                    mWallBridge.Position = MapEditorCursor.Instance.Position;
                    mWallBridge.Rotation = RotateValue;
                    mWallBridge.ScaleFactor = ScaleValue;
                    mWallBridge.Flip = MapEditorCursor.Instance.Flip;
                    break;

                case EntityType.GRABBER:
                    mGrabber.Position = MapEditorCursor.Instance.Position;
                    // The grabber is always placed at scale 0.5; only its preview is set, so the
                    // shared scale is left as it is for the other types.
                    mGrabber.ScaleFactor = 0.5f * new Vector2(1, 1);
                    break;

                case EntityType.COLLECTABLES:
                    mCollectable.Position = MapEditorCursor.Instance.Position;
                    mCollectable.ScaleFactor = ScaleValue;
                    break;

                // Health and star pickups only move; their scale and rotation are not touched
                // here.
                case EntityType.COLLECTABLEHEALTH:
                    mCollectableHealth.Position = MapEditorCursor.Instance.Position;
                    break;

                case EntityType.COLLECTABLESTAR:
                    mCollectableStar.Position = MapEditorCursor.Instance.Position;
                    break;
                #endregion
                #region bricks
                //bricks
                case EntityType.BRICK_HARD:
                    mBrickHard.Position = MapEditorCursor.Instance.Position;
                    mBrickHard.Rotation = RotateValue;
                    mBrickHard.ScaleFactor = ScaleValue;
                    break;

                case EntityType.BRICK_HARD_STRAIGHT:
                    mBrickStrHard.Position = MapEditorCursor.Instance.Position;
                    mBrickStrHard.Rotation = RotateValue;
                    mBrickStrHard.ScaleFactor = ScaleValue;
                    break;

                case EntityType.BRICK_STRAIGHT_RESPAWN:
                    mBrickStrRespawn.Position = MapEditorCursor.Instance.Position;
                    mBrickStrRespawn.Rotation = RotateValue;
                    mBrickStrRespawn.ScaleFactor = ScaleValue;
                    break;

                case EntityType.BRICK_CURVE_RESPAWN:
                    mBrickCurveRespawn.Position = MapEditorCursor.Instance.Position;
                    mBrickCurveRespawn.Rotation = RotateValue;
                    mBrickCurveRespawn.ScaleFactor = ScaleValue;
                    break;

                case EntityType.BRICK_ACCELERATOR_HARD:
                    mBrickAcceleratorHard.Position = MapEditorCursor.Instance.Position;
                    // The accelerator preview is turned an extra half turn. With RotateValue 0 the
                    // preview rotation is π, and AddEntity copies π into the placed brick.
                    mBrickAcceleratorHard.Rotation = RotateValue + (float)Math.PI;
                    mBrickAcceleratorHard.ScaleFactor = ScaleValue;
                    break;

                case EntityType.BRICK_WALL_JUMP:
                    mBrickWallJump.Position = MapEditorCursor.Instance.Position;
                    mBrickWallJump.Rotation = RotateValue;
                    mBrickWallJump.ScaleFactor = ScaleValue;
                    break;

                case EntityType.INDICATOR:
                    mIndicator.Position = MapEditorCursor.Instance.Position;
                    mIndicator.Rotation = RotateValue;
                    mIndicator.ScaleFactor = ScaleValue;
                    break;

                case EntityType.GOLDEN_INDICATOR:
                    mGoldenIndicator.Position = MapEditorCursor.Instance.Position;
                    mGoldenIndicator.Rotation = RotateValue;
                    mGoldenIndicator.ScaleFactor = ScaleValue;
                    break;

                // The missile launcher takes the rotation but not the scale; the cannon and goal
                // post below take only the position.
                case EntityType.MISSILE_LAUNCHER:
                    mMissileLauncher.Position = MapEditorCursor.Instance.Position;
                    mMissileLauncher.Rotation = RotateValue;
                    break;

                case EntityType.CANNON:
                    mCannon.Position = MapEditorCursor.Instance.Position;
                    break;

                case EntityType.GOALPOST:
                    mGoalPost.Position = MapEditorCursor.Instance.Position;
                    break;


                #endregion

                #region Hazards
                case EntityType.FIREHAZARD:
                    mFireHazard.Position = MapEditorCursor.Instance.Position;
                    mFireHazard.Rotation = RotateValue;
                    mFireHazard.ScaleFactor = ScaleValue;
                    break;

                case EntityType.FIREHAZARDANTI:
                    mFireHazardAnti.Position = MapEditorCursor.Instance.Position;
                    mFireHazardAnti.Rotation = RotateValue;
                    mFireHazardAnti.ScaleFactor = ScaleValue;
                    break;

                case EntityType.ELECTRICHAZARD:
                    mElectricHazard.Position = MapEditorCursor.Instance.Position;
                    mElectricHazard.Rotation = RotateValue;
                    mElectricHazard.ScaleFactor = ScaleValue;
                    break;

                    #endregion
                
                #region PostProcess

                case EntityType.ZOOM_CAMERA_IN:
                    mZoomCameraIn.Position = MapEditorCursor.Instance.Position;
                    mZoomCameraIn.Rotation = RotateValue;
                    // Only the horizontal scale is used and height stays 1; for example ScaleValue
                    // (2, 3) gives a scale factor of (2, 1).
                    mZoomCameraIn.ScaleFactor = new Vector2(ScaleValue.X, 1f);
                    break;

                case EntityType.ZOOM_CAMERA_OUT:
                    mZoomCameraOut.Position = MapEditorCursor.Instance.Position;
                    mZoomCameraOut.Rotation = RotateValue;
                    mZoomCameraOut.ScaleFactor = new Vector2(ScaleValue.X, 1f);
                    break;

                #endregion

            }

        }


        /// <summary>
        /// Draw all icons
        /// </summary>
        public static void DrawIcons(GameTime gameTime)
        {
            // Draws every preview each call, including the ones parked at the hide position; props
            // with front and back parts get a second pass for their front layer.
            foreach (Entity item in mIconList)
            {
                item.Draw();

                if (item is FrontandBackProps)
                {
                    ((FrontandBackProps)item).DrawFront();
                }
            }
        }

        /// <summary>
        /// Add new entity to the map
        /// </summary>
        /// <param name="entityType">The type to add</param>
        public static void AddEntity(EntityType entityType)
        {
            // Stays null for any type without a case below, in which case nothing is created or
            // registered.
            Entity entity = null;
            int i;

            switch (entityType)
            {
                    #region colliders
                case EntityType.BRICK_HARD:
                    // Each placed entity takes the cursor position but the preview's current scale
                    // and rotation, so UpdateIcons must have run for the same type first.
                    // Otherwise the values are those left by construction or ResetIcons.
                    entity = new BrickHard(MapEditorCursor.Instance.Position, mBrickHard.ScaleFactor, mBrickHard.Rotation);
                    break;

                case EntityType.BRICK_HARD_STRAIGHT:
                    entity = new BrickStraightHard(MapEditorCursor.Instance.Position, mBrickStrHard.ScaleFactor, mBrickStrHard.Rotation);
                    break;

                case EntityType.BRICK_STRAIGHT_RESPAWN:
                    entity = new BrickStraightRespawn(MapEditorCursor.Instance.Position, mBrickStrRespawn.ScaleFactor, mBrickStrRespawn.Rotation);
                    break;

                case EntityType.BRICK_CURVE_RESPAWN:
                    entity = new BrickCurveRespawn(MapEditorCursor.Instance.Position, mBrickCurveRespawn.ScaleFactor, mBrickCurveRespawn.Rotation);
                    break;

                case EntityType.BRICK_ACCELERATOR_HARD:
                    entity = new BrickAcceleratorHard(MapEditorCursor.Instance.Position, mBrickAcceleratorHard.ScaleFactor, mBrickAcceleratorHard.Rotation);
                    break;

                case EntityType.BRICK_WALL_JUMP:
                    entity = new BrickWallJump(MapEditorCursor.Instance.Position, mBrickWallJump.ScaleFactor, mBrickWallJump.Rotation);
                    break;

                case EntityType.BUMPER:
                    entity = new Bumper(MapEditorCursor.Instance.Position, mBumper.ScaleFactor, mBumper.Rotation);
                    break;

                case EntityType.INDICATOR:
                    entity = new Indicator(MapEditorCursor.Instance.Position, mIndicator.ScaleFactor, mIndicator.Rotation);
                    break;

                case EntityType.GOLDEN_INDICATOR:
                    entity = new GoldenIndicator(MapEditorCursor.Instance.Position, mGoldenIndicator.ScaleFactor, mGoldenIndicator.Rotation);
                    break;

                case EntityType.GRABBER:
                    entity = new Grabber(MapEditorCursor.Instance.Position, mGrabber.ScaleFactor, mGrabber.Rotation);
                    break;

                case EntityType.CANNON:
                    entity = new Cannon(MapEditorCursor.Instance.Position, mCannon.ScaleFactor, mCannon.Rotation);
                    break;

                case EntityType.MISSILE_LAUNCHER:
                    entity = new MissileLauncher(MapEditorCursor.Instance.Position, mMissileLauncher.ScaleFactor, mMissileLauncher.Rotation);
                    break;

                case EntityType.WALL0:
                    entity = new Wall0(MapEditorCursor.Instance.Position, mWall0.ScaleFactor, mWall0.Rotation);
                    break;

                case EntityType.WALL1:
                    entity = new Wall1(MapEditorCursor.Instance.Position, mWall1.ScaleFactor, mWall1.Rotation);
                    break;

                case EntityType.WALL2:
                    entity = new Wall2(MapEditorCursor.Instance.Position, mWall2.ScaleFactor, mWall2.Rotation);
                    break;

                case EntityType.WALL3:
                    entity = new Wall3(MapEditorCursor.Instance.Position, mWall3.ScaleFactor, mWall3.Rotation);
                    break;

                case EntityType.WALL4:
                    entity = new Wall4(MapEditorCursor.Instance.Position, mWall4.ScaleFactor, mWall4.Rotation);
                    break;

                case EntityType.WALL_BRIDGE:
                    entity = new WallBridge(MapEditorCursor.Instance.Position, mWallBridge.ScaleFactor, mWallBridge.Rotation);
                    break;
                    #endregion


                case EntityType.COLLECTABLES:
                    entity = new Collectable(MapEditorCursor.Instance.Position, mCollectable.ScaleFactor, mCollectable.Rotation);
                    break;

                case EntityType.COLLECTABLEHEALTH:
                    // Health pickups and the goal post are built from the position alone, like
                    // their previews.
                    entity = new CollectableHealth(MapEditorCursor.Instance.Position);
                    break;

                case EntityType.COLLECTABLESTAR:
                    // Only one star may exist among the created entities, so every earlier star is
                    // removed before the new one is made.
                    for (i = 0; i < mCreatedList.Count; i++)
                    {
                        if (mCreatedList[i] is CollectableStar)
                        {
                            RemoveEntity(mCreatedList[i]);
                            // RemoveEntity shrinks the list and shifts the next entry into index
                            // i, so i steps back to check that index again. With stars at 1 and 2:
                            // removing index 1 sets i to 0, the loop moves to 1 and finds the
                            // former index 2.
                            i--;
                        }
                    }

                    entity = new CollectableStar(MapEditorCursor.Instance.Position);
                    break;


                case EntityType.GOALPOST:
                    entity = new GoalPost(MapEditorCursor.Instance.Position);
                    break;

                case EntityType.FIREHAZARD:
                    entity = new FireHazardClockWise(MapEditorCursor.Instance.Position, mFireHazard.ScaleFactor, mFireHazard.Rotation);
                    break;

                case EntityType.FIREHAZARDANTI:
                    entity = new FireHazardAntiClock(MapEditorCursor.Instance.Position, mFireHazardAnti.ScaleFactor, mFireHazardAnti.Rotation);
                    break;

                case EntityType.ELECTRICHAZARD:
                    entity = new ElectricHazard(MapEditorCursor.Instance.Position, mElectricHazard.ScaleFactor, mElectricHazard.Rotation);
                    break;

                case EntityType.ZOOM_CAMERA_IN:
                    entity = new ZoomCameraIn(MapEditorCursor.Instance.Position, mZoomCameraIn.ScaleFactor, mZoomCameraIn.Rotation);
                    break;

                case EntityType.ZOOM_CAMERA_OUT:
                    entity = new ZoomCameraOut(MapEditorCursor.Instance.Position, mZoomCameraOut.ScaleFactor, mZoomCameraOut.Rotation);
                    break;

            }


            // An unhandled type leaves entity null and the method returns without any effect.
            if (entity != null)
            {
                // Hazards go to the hazard list. Every other kind handled above must derive from
                // Props, or the cast below throws InvalidCastException.
                if (entity is Hazard)
                {
                    EntitiesManager.AddHazards((Hazard)entity);
                }
                else
                {
                    EntitiesManager.AddProp((Props)entity);
                }
                // Recording the entity here is what makes it reachable by DeletePrevious,
                // UnHighlight and the star cleanup.
                mCreatedList.Add(entity);
            }
        }

        /// <summary>
        /// Remove created entites
        /// </summary>
        /// <param name="entity"></param>
        public static void RemoveEntity(Entity entity)
        {
            // Disposes first, then drops the entity from CreatedList. An entity that is not in the
            // list is still disposed, and List.Remove then simply returns false.
            entity.Dispose();
            mCreatedList.Remove(entity);
        }

        /// <summary>
        /// Deletes the previous added entity.
        /// </summary>
        public static void DeletePrevious()
        {
            // Walks from the newest entry and removes at most one entity, skipping goal posts,
            // cannons and stars so those survive an undo. An empty list, or one holding only those
            // kinds, is left unchanged.
            for (int i = mCreatedList.Count - 1; i >= 0; i--)
            {
                if (!(mCreatedList[i] is GoalPost) &&
                    !(mCreatedList[i] is Cannon) &&
                    !(mCreatedList[i] is CollectableStar))
                {
                    RemoveEntity(mCreatedList[i]);
                    break;
                }
            }
        }
        #endregion

        #region Tools
        /// <summary>
        /// highlight effect for entities
        /// </summary>
        /// <param name="entity"></param>
        public static void Highlight(Entity entity)
        {
            // Gray tint marks the hovered entity; UnHighlight restores white on created entities
            // only.
            entity.TintColor = Color.Gray;
        }

        /// <summary>
        /// remove highlight effect
        /// </summary>
        public static void UnHighlight()
        {
            // Null entries are skipped, so an entry that is null cannot stop the reset.
            foreach (Entity e in mCreatedList)
            {
                if (e != null)
                {
                    e.TintColor = Color.White;
                }
            }
        }

        /// <summary>
        /// cursor hover a entity
        /// </summary>
        public static void CursorOver()
        {
            // Clears all tints first so that at most one entity is highlighted after each call.
            UnHighlight();
            Entity e = GetCursorProp();

            if (e != null)
            {
                Highlight(e);
            }
        }

        /// <summary>
        /// Cursor delete entity
        /// </summary>
        public static void CursorDelete()
        {
            // Deletes whatever GetCursorProp finds, so cannons and goal posts, which it never
            // returns, cannot be deleted this way.
            Entity e = GetCursorProp();
            if (e != null)
            {
                RemoveEntity(e);
            }
        }

        /// <summary>
        /// Pickup entity in the map editor
        /// </summary>
        /// <returns>Wether the cursor picked up entity</returns>
        public static bool CursorPickup()
        {
            // Turns the entity under the cursor back into the current selection. It copies its
            // rotation, scale and type, refreshes the preview so it appears at the cursor at once,
            // and then removes the original. Returns false and changes nothing when no entity is
            // hit.
            Entity e = GetCursorProp();
            if (e != null)
            {
                // Undoes the half turn UpdateIcons adds for accelerators. A brick placed at
                // rotation π gives RotateValue 2π, and the preview then shows 3π, which is the
                // same orientation as π.
                if (e.Type == EntityType.BRICK_ACCELERATOR_HARD)
                {
                    RotateValue = e.Rotation + (float)Math.PI;
                }
                else
                {
                    RotateValue = e.Rotation;
                }
                // Type and transform are read from e before RemoveEntity disposes it.
                ScaleValue = e.ScaleFactor;
                mEntityType = e.Type;
                UpdateIcons();
                RemoveEntity(e);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first hazard, or failing that the first prop, whose box contains the cursor,
        /// or null when none does. Each list is scanned from its highest index down.
        /// </summary>
        private static Entity GetCursorProp()
        {
            Entity e = null;
            Vector2 vmin = new Vector2(0, 0);
            Vector2 vmax = new Vector2(0, 0);
            Vector2 actualPoint = new Vector2(0, 0);

            for (int i = EntitiesManager.HazardCount - 1; i >= 0; i--)
            {
                e = EntitiesManager.GetHazard(i);
                // Moves the cursor into the entity's local frame by subtracting the entity's
                // position and rotating by the negative rotation, so the box test below needs no
                // rotation.
                actualPoint = Framework.Utility.RotatePoint(MapEditorCursor.Instance.Position - e.Position, -e.Rotation);

                // The box starts at the scaled origin offset and spans Width by Height. For
                // example Origin (16, 16) and scale (2, 2) give vmin (-32, -32); with Width and
                // Height 64, vmax is (32, 32).
                vmin = -e.Origin * e.ScaleFactor;
                vmax = -e.Origin * e.ScaleFactor + new Vector2(e.Width, e.Height);
                if (HitTest(actualPoint, vmin, vmax))
                {
                    return e;
                }
            }

            for (int i = EntitiesManager.PropCount - 1; i >= 0; i--)
            {
                e = EntitiesManager.GetProp(i);
                actualPoint = Framework.Utility.RotatePoint(MapEditorCursor.Instance.Position - e.Position, -e.Rotation);

                vmin = -e.Origin * e.ScaleFactor;
                vmax = -e.Origin * e.ScaleFactor + new Vector2(e.Width, e.Height);
                // Cannons and goal posts are never returned, so hovering, deleting and picking up
                // ignore them; hazards have no such filter.
                if ((e.Type != EntityType.CANNON) && 
                    (e.Type != EntityType.GOALPOST) &&
                    HitTest(actualPoint, vmin, vmax))
                {
                    return e;
                }
            }

            return null;
        }

        /// <summary>
        /// Inclusive bounds test, so a point lying exactly on an edge counts as a hit.
        /// </summary>
        private static bool HitTest(Vector2 point, Vector2 min, Vector2 max)
        {
            if (point.X >= min.X &&
                point.Y >= min.Y &&
                point.X <= max.X &&
                point.Y <= max.Y)
            {
                return true;
            }

            return false;
        }

        public static void QuickSaveMap()
        {
            // Everything below runs only when the container opens, and CloseContainer is reached
            // only if no step before it throws.
            if (BRABEDOR.Framework.DashBoard.Instance.OpenContainer())
            {
                int level = mParent.Level;
                string path = Framework.DashBoard.Instance.CustomMapPath(level);

                // The level's custom record is reset to a fresh, unlocked, uncompleted state with
                // the current map name, theme and collectable count.
                Framework.ProgressTracker.Instance.CustomInfo[level].Name = MapEditorImport.MapName;
                Framework.ProgressTracker.Instance.CustomInfo[level].Score = 0;
                Framework.ProgressTracker.Instance.CustomInfo[level].Locked = false;
                Framework.ProgressTracker.Instance.CustomInfo[level].Theme = Framework.ThemeManager.Instance.Theme;
                Framework.ProgressTracker.Instance.CustomInfo[level].Collected = 0;
                Framework.ProgressTracker.Instance.CustomInfo[level].CollectableCount = EntitiesManager.GetCollectableCount();
                // Both the elapsed and the target time are set to the target time. The cast
                // requires the current game mode to be a ShowTimeMode, or it throws
                // InvalidCastException.
                Framework.ProgressTracker.Instance.CustomInfo[level].TimeElapsed = (int)((Gameplay.ShowTimeMode)Gameplay.GamePlayManager.Instance.GameMode).TargetTime;
                Framework.ProgressTracker.Instance.CustomInfo[level].TimeTarget = (int)((Gameplay.ShowTimeMode)Gameplay.GamePlayManager.Instance.GameMode).TargetTime;
                Framework.ProgressTracker.Instance.CustomInfo[level].File = path;
                Framework.ProgressTracker.Instance.CustomInfo[level].Completed = false;
                Framework.ProgressTracker.Instance.CustomInfo[level].SpecialStar = false;
                Framework.ProgressTracker.Instance.CustomInfo[level].CollectedAll = false;
                Framework.ProgressTracker.Instance.CustomInfo[level].FinishOnTime = false;
                Framework.ProgressTracker.Instance.CustomInfo[level].CleanFinish = false;

                // The record is filled and the achievement set before ProgressTracker.Save, so the
                // saved progress matches the map exported to the same path.
                Framework.ProgressTracker.Instance.SetAchievement(Framework.Achievements.STAGEHAND, true);
                MapEditorExport.SaveAs(path, MapEditorImport.MapName);
                Framework.ProgressTracker.Instance.Save();
                Framework.DashBoard.Instance.CloseContainer();
            }
         }
        #endregion


    }
}
