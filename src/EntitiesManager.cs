/*
 * Keeps every live game entity in static lists grouped by role and sends each frame's input,
 * update and draw work to them. Props, hazards and misc entities are also placed in the
 * SpatialGrid when they are added. Drawing goes through that grid, so only visible tiles are
 * drawn. Dynamically added props stay out of the grid and are drawn and updated from their own
 * list, and their removal is queued until the end of Update. DrawBack has to come first among the
 * draw calls in a frame, because only it resets the grid's drawn flags.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using BRABEDOR.Framework;
using BRABEDOR.Screens;
using BRABEDOR.Abilities;

namespace BRABEDOR
{
    public static class EntitiesManager
    {
        /// <summary>
        /// Every prop, including FrontandBackProps, which are also kept in mPropsDrawFrontList.
        /// </summary>
        private static List<Props> mPropsEntitiesList = new List<Props>();
        private static List<FrontandBackProps> mPropsDrawFrontList = new List<FrontandBackProps>();
        private static List<Hazard> mHazardsEntitiesList = new List<Hazard>();
        private static List<Character> mCharacterEntitiesList = new List<Character>();
        private static List<Entity> mMiscEntitiesList = new List<Entity>();
        /// <summary>
        /// Props that asked for input; HandleInput picks the nearest and clears this list, so a
        /// prop must be added again every frame to stay a candidate.
        /// </summary>
        private static List<ControllableProp> mActiveControllablePropsList = new List<ControllableProp>();

        /// <summary>
        /// Props spawned during play; they are never put in the grid, so DrawBack and Update handle
        /// them directly from this list.
        /// </summary>
        private static List<Props> mDynamicallyAddedProps = new List<Props>();
        /// <summary>
        /// Removals queued by RemoveDynamicProp and applied at the end of Update, so a removal
        /// asked for during an update does not change mDynamicallyAddedProps while it is being
        /// looped over.
        /// </summary>
        private static List<Props> mDynamicallyDeletedProps = new List<Props>();
        private static GameScreen mGameScreen;

        public static GameScreen GameScreen
        {
            get { return mGameScreen; }
            set { mGameScreen = value; }
        }

        public static List<Character> CharacterList
        {
            get
            {
                return mCharacterEntitiesList;
            }
        }

        public static int PropCount
        {
            get
            {
                return mPropsEntitiesList.Count;
            }
        }

        public static int HazardCount
        {
            get
            {
                return mHazardsEntitiesList.Count;
            }
        }

        /// <summary>
        /// i must be in 0 to PropCount-1, or List indexing throws.
        /// </summary>
        public static Props GetProp(int i)
        {
            return mPropsEntitiesList[i];
        }

        public static Hazard GetHazard(int i)
        {
            return mHazardsEntitiesList[i];
        }

        /// <summary>
        /// Compares squared distances to the first character, which skips the square root and gives
        /// the same order; the first active prop seeds the search, and on a tie the earlier prop is
        /// kept. Needs at least one character when the active list is not empty, and returns null
        /// when it is empty. Example: with the character at (0,0), props at (3,4) and (1,1) give 25
        /// and 2, so the second is returned.
        /// </summary>
        public static ControllableProp GetNearestControllableProp(bool isClearActiveList)
        {
            if (mActiveControllablePropsList.Count > 0)
            {
                Vector2 characterPosition = mCharacterEntitiesList[0].Position;
                ControllableProp nearestProp = mActiveControllablePropsList[0];
                Vector2 toProp = nearestProp.Position - characterPosition;
                float distance = toProp.LengthSquared();

                foreach (ControllableProp prop in mActiveControllablePropsList)
                {
                    toProp = prop.Position - characterPosition;
                    if (toProp.LengthSquared() < distance)
                    {
                        distance = toProp.LengthSquared();
                        nearestProp = prop;
                    }
                }

                // Clearing after the choice means the next call only sees props added since.
                if (isClearActiveList)
                {
                    mActiveControllablePropsList.Clear();
                }

                return nearestProp;
            }
            else
            {
                return null;
            }
        }

        
        /// <summary>
        /// List.Find gives null when no prop matches, so these getters return null rather than
        /// throwing; with several matches, the first one added is returned.
        /// </summary>
        public static Cannon GetFirstCannon()
        {
            return (Cannon)mPropsEntitiesList.Find(IsCannon);
        }

        public static GoalPost GetFirstGoalPost()
        {
            return (GoalPost)mPropsEntitiesList.Find(IsGoalPost);
        }

        public static CollectableStar GetFirstCollectableStar()
        {
            return (CollectableStar)mPropsEntitiesList.Find(IsCollectableStar);

        }

        /// <summary>
        /// Counts only props typed COLLECTABLES; COLLECTABLEHEALTH and COLLECTABLESTAR are
        /// different values. Example: two COLLECTABLES props and one COLLECTABLESTAR prop give 2.
        /// </summary>
        public static uint GetCollectableCount()
        {
            uint retVal = 0;
            for (int i = 0; i < mPropsEntitiesList.Count; ++i )
            {
                if (mPropsEntitiesList[i].Type == EntityType.COLLECTABLES)
                {
                    ++retVal;
                }
            }
            return retVal;
        }

        public static void ClearAllEntities()
        {
            mActiveControllablePropsList.Clear();

            ClearDynamic();
            ClearPropsEntities();
            ClearHazardEntities();
            ClearMiscEntities();
            ClearCharactersEntities();
        }

        /// <summary>
        /// Disposes both the live dynamic props and the ones still waiting for deletion, and
        /// empties both lists.
        /// </summary>
        public static void ClearDynamic()
        {
            while (mDynamicallyAddedProps.Count > 0)
            {
                mDynamicallyAddedProps[0].Dispose();
                // A prop also queued for deletion is disposed here only, not again below.
                mDynamicallyDeletedProps.Remove(mDynamicallyAddedProps[0]);
                mDynamicallyAddedProps.RemoveAt(0);
            }
            mDynamicallyAddedProps.Clear();

            while (mDynamicallyDeletedProps.Count > 0)
            {
                mDynamicallyDeletedProps[0].Dispose();
                mDynamicallyDeletedProps.RemoveAt(0);
            }
            mDynamicallyDeletedProps.Clear();
        }

        public static void ClearPropsEntities()
        {
            // This loop never removes the prop itself, so it only ends if Dispose takes the prop
            // out of this list.
            while (mPropsEntitiesList.Count > 0)
            {
                mPropsEntitiesList[0].Dispose();
            }
            mPropsEntitiesList.Clear();
        }

        public static void ClearHazardEntities()
        {
            // As with props, Dispose must take the hazard out of this list for the loop to end.
            while (mHazardsEntitiesList.Count > 0)
            {
                mHazardsEntitiesList[0].Dispose();
            }
            mHazardsEntitiesList.Clear();
        }

        public static void ClearMiscEntities()
        {
            // Unlike props and hazards, misc entities are removed here after Dispose.
            while (mMiscEntitiesList.Count > 0)
            {
                mMiscEntitiesList[0].Dispose();
                mMiscEntitiesList.RemoveAt(0);
            }
            mMiscEntitiesList.Clear();
        }

        public static void ClearCharactersEntities()
        {
            while (mCharacterEntitiesList.Count > 0)
            {
                // Characters are released through DeleteEntity, not Dispose, and removed here.
                mCharacterEntitiesList[0].DeleteEntity();
                mCharacterEntitiesList.RemoveAt(0);
            }
            mCharacterEntitiesList.Clear();
        }
        
        /// <summary>
        /// Grid cells come from the prop's position and bounds at this moment, so set its position
        /// first. If no grid exists yet, the prop is still listed and updated but is never drawn by
        /// the grid.
        /// </summary>
        public static void AddProp(Props prop)
        {
            mPropsEntitiesList.Add(prop);
            SpatialGrid.Instance.AddToGrid(DrawType.BACK_PROP, prop);

            // FrontandBackProps go in two grid layers: BACK_PROP for the back sprite and
            // FRONT_PROP for the front.
            if (prop is FrontandBackProps)
            {
                mPropsDrawFrontList.Add((FrontandBackProps)prop);
                SpatialGrid.Instance.AddToGrid(DrawType.FRONT_PROP, prop);
            }
        }

        public static void AddMiscEnt(Entity entity)
        {
            mMiscEntitiesList.Add(entity);
            SpatialGrid.Instance.AddToGrid(DrawType.MISC_PROP, entity);
        }

        public static void AddHazards(Hazard hazard)
        {
            mHazardsEntitiesList.Add(hazard);
            SpatialGrid.Instance.AddToGrid(DrawType.HAZARD, hazard);
        }

        public static void AddActiveControllableProp(ControllableProp prop)
        {
            mActiveControllablePropsList.Add(prop);
        }

        public static void AddDynamicProp(Props prop)
        {
            mDynamicallyAddedProps.Add(prop);
        }

        /// <summary>
        /// The grid works out cells from the prop's current position and bounds, which must still
        /// match those it had when added.
        /// </summary>
        public static void RemoveProp(Props prop)
        {
            mPropsEntitiesList.Remove(prop);
            if (prop is FrontandBackProps)
            {
                mPropsDrawFrontList.Remove((FrontandBackProps)prop);
            }
            SpatialGrid.Instance.DeleteFromGrid(prop);
        }

        public static void RemoveHazard(Hazard hazard)
        {
            mHazardsEntitiesList.Remove(hazard);
            SpatialGrid.Instance.DeleteFromGrid(hazard);
        }

        /// <summary>
        /// Only queues the prop; it is taken out and disposed at the end of the next Update.
        /// </summary>
        public static void RemoveDynamicProp(Props prop)
        {
            mDynamicallyDeletedProps.Add(prop);
        }

        /// <summary>
        /// Clears the drawn flags over the tiles seen last frame, then draws the back and hazard
        /// layers. Each entity is drawn once, even if it spans several tiles. Dynamic props are
        /// drawn last and flagged as drawn.
        /// </summary>
        public static void DrawBack()
        {
            SpatialGrid.Instance.ResetDrawFlag();
            SpatialGrid.Instance.Draw(DrawType.BACK_PROP);
            SpatialGrid.Instance.Draw(DrawType.HAZARD);

            foreach (Props prop in mDynamicallyAddedProps)
            {
                prop.Draw();
                prop.IsDrawn = true;
            }
        }

        public static void DrawFront()
        {
            SpatialGrid.Instance.Draw(DrawType.FRONT_PROP);
        }

        /// <summary>
        /// Relies on the IsDrawn flags cleared in DrawBack; without that call in the same frame,
        /// misc entities still flagged from before are skipped.
        /// </summary>
        public static void DrawMisc()
        {
            SpatialGrid.Instance.Draw(DrawType.MISC_PROP);
        }

        /// <summary>
        /// Every character gets input, but of the active controllable props only the one nearest
        /// the first character does, and this call clears the active list.
        /// </summary>
        public static void HandleInput(InputState input)
        {
            foreach (Character ent in mCharacterEntitiesList)
            {
                ent.HandleInput(input);
            }

            ControllableProp prop = GetNearestControllableProp(true);
            if (prop != null)
            {
                prop.HandleInput(input);
            }

            foreach (ControllableProp props in mActiveControllablePropsList)
            {
                props.HandleInput(input);
            }
        }

        public static void Update(GameTime gameTime)
        {
            // Converted to float milliseconds, the unit every Update below takes.
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            foreach (Character ent in mCharacterEntitiesList)
            {
                ent.Update(elapsedTime);
            }

            foreach (Props prop in mPropsEntitiesList)
            {
                prop.Update(elapsedTime);
            }

            foreach (Entity prop in mMiscEntitiesList)
            {
                prop.Update(elapsedTime);
            }

            foreach (Hazard prop in mHazardsEntitiesList)
            {
                prop.Update(elapsedTime);
            }

            foreach (Props prop in mDynamicallyAddedProps)
            {
                prop.Update(elapsedTime);
            }

            // Queued removals run after all updates, so a prop queued during this frame's updates
            // has still been updated.
            while (mDynamicallyDeletedProps.Count > 0)
            {
                Props prop = mDynamicallyDeletedProps[0];
                mDynamicallyAddedProps.Remove(prop);
                mDynamicallyDeletedProps.RemoveAt(0);

                prop.Dispose();
            }
        }

        /// <summary>
        /// Props that are FrontandBackProps are in both mPropsEntitiesList and mPropsDrawFrontList,
        /// so their Reset runs twice. Characters are not reset here, and dynamic props are disposed
        /// rather than reset.
        /// </summary>
        public static void ResetEntities()
        {
            foreach (Entity prop in mPropsEntitiesList)
            {
                prop.Reset();
            }

            foreach (Entity prop in mPropsDrawFrontList)
            {
                prop.Reset();
            }

            foreach (Entity prop in mHazardsEntitiesList)
            {
                prop.Reset();
            }

            foreach (Entity prop in mMiscEntitiesList)
            {
                prop.Reset();
            }

            ClearDynamic();
        }

        private static bool IsCannon(Props p)
        {
            return p is Cannon;
        }

        private static bool IsGoalPost(Props p)
        {
            return p is GoalPost;
        }

        private static bool IsCollectableStar(Props p)
        {
            return p is CollectableStar;
        }
    }
}
