/*
 * Extends the pointer manager with game-specific blockers and swaps pointable lists. Loading sets
 * the Loading blocker when a level finishes or the loading screen is requested, and clears it when
 * the screen closes. Preparing a mission replaces the active pointable list with the mission's own
 * Pointables. Finishing the mission or clearing the level restores the normal list.
 */
using System;
using UnityEngine;
using ELRENOR;
using System.Linq;

namespace ALSATO
{
    public class ALSATOPointerManager : PointerManager
    {
        /// <summary>
        /// Each value is a distinct bit, so several blockers can be active in one mask at once.
        /// </summary>
        [Flags]
        public enum eALSATOBlockedBy
        {
            Shop = 0x10,
            Cinematic = 0x20,
            Loading = 0x40,
            Challenge = 0x80,
            Tips = 0x100,
            FTUE = 0x200,
        }

        public String AlternateListNames
        {
            get
            {
                // Builds a name list with a space before each entry; it is empty when there are no
                // alternate objects.
                return _alternateObjects.Aggregate("", (s, pointable) => s + " " + pointable.name);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // Listeners are registered inside a context owned by this manager.
            using (GameEventSystem.Context(this))
            {
                var gameEvents = GameEventSystem.Events;
                gameEvents.levelFinished.AddListener(BlockForLoading);
                gameEvents.onClearLevel.AddListener(OnClearLevel);
                gameEvents.requestOpenLoadingScreen.AddListener(BlockForLoading);
                gameEvents.requestCloseLoadingScreen.AddListener(UnblockForLoading);
                gameEvents.missionPrepare.AddListener(OnPrepareMission);
                gameEvents.missionFinished.AddListener(OnMissionFinished);
            }
        }

        private void OnClearLevel()
        {
            RestorePointableList();
        }

        private void OnMissionFinished(BaseObjective arg0)
        {
            RestorePointableList();
        }

        private void RestorePointableList()
        {
            _alternateObjects.Clear();
            // Empties the mission list before switching back, so a later mission starts from a
            // clear list.
            pointableObjects = _pointableObjects;
        }

        private void OnPrepareMission(BaseObjective arg0)
        {
            // A second mission prepared before the first has finished or the level is cleared
            // raises an exception instead of overwriting the list.
            if (IsUsingAlternateList)
            {
                throw new Exception("Only one mission is supposed to start");
            }
        
            _alternateObjects.Clear();
            // Collects every Pointable under the objective, so only the mission's objects respond
            // to the pointer.
            _alternateObjects.AddRange(arg0.GetComponentsInChildren<Pointable>());
            pointableObjects = _alternateObjects;   
        }

        #region Blocker management

        private void BlockForLoading()
        {
            BlockFor((int)eALSATOBlockedBy.Loading);
        }

        private void UnblockForLoading()
        {
            UnblockFor((int)eALSATOBlockedBy.Loading);
        }

        /// <summary>
        /// Appends the name of each game blocker currently set to the base class's list.
        /// </summary>
        protected override string GetBlockerList()
        {
            var result = base.GetBlockerList();
            foreach (eALSATOBlockedBy blocker in Enum.GetValues(typeof(eALSATOBlockedBy)))
            {
                if (IsBlockedBy((int) blocker))
                {
                    result += " " + blocker.ToString();
                }
            }

            return result;
        }

        #endregion
    }
}
