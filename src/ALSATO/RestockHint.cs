/*
 * Hints at the restock button for an item that has run out. Each consumption that leaves an item
 * button unavailable queues an entry holding the restocker covering that item and the current
 * level time. The oldest queued entry decides both the button shown and when the hint may appear.
 * A restock removes the entries for every item the restocker supplies and, if it had entries
 * itself, hides the hint once the queue is empty. The restock buttons are gathered from the scene
 * and the queue emptied at each shift start.
 */
using System.Collections.Generic;
using ALSATO;
using ELRENOR;
using ALSATO.LevelScheduling;

namespace ALSATO
{
    public class RestockHint : GameHint
    {
        /// <summary>
        /// One queued restock need: the emptied item, the restocker that refills it and the level
        /// time it emptied.
        /// </summary>
        protected class Hint
        {
            public ItemButton emptyItemButton;
            public Restock restocker;
            public int startedAtLevelTime;

            public Hint(ItemButton emptyItemButton, Restock restocker, int startedAtLevelTime)
            {
                this.emptyItemButton = emptyItemButton;
                this.restocker = restocker;
                this.startedAtLevelTime = startedAtLevelTime;
            }
        }
        public const int defaultPriority = 100;
        protected List<RestockButton> restockButtons = new List<RestockButton>();
        protected List<Hint> futureHints = new List<Hint>();

        public override int Priority => defaultPriority;

        protected override int showHintAtLevelTime
        {
            get
            {
                // With nothing queued the threshold is 0, though WantToShowHint is false in that
                // case.
                if (futureHints.Count < 1)
                {
                    return 0;
                }
                
                // Example: an oldest entry queued at 12000 with a delay of 4000 allows the hint
                // from level time 16000.
                return futureHints[index: 0].startedAtLevelTime + ScriptableObjectSingleton<GameParameters>.Instance.restockHintAppearanceDelay;
            }
        }

        protected override void Init(EventHolder events)
        {
            events.startOfShift.AddListener(callback: OnStartOfShift);
            events.consumeItem.AddListener(callback: OnConsumeItem);
            events.restock.AddListener(callback: OnRestock);
        }

        protected void OnStartOfShift(Level level)
        {
            restockButtons.Clear();
            restockButtons.AddRange(collection: UnityEngine.Object.FindObjectsOfType<RestockButton>());

            futureHints.Clear();
        }

        protected void OnConsumeItem(ItemButton itemButton)
        {
            // Items still available after being consumed need no restock.
            if (!itemButton || itemButton.IsAvailable())
                return;

            RestockButton restocker = FindRestockerOfItem(itemButton: itemButton);

            // Only items listed by some restock button found at shift start get queued.
            if (restocker)
            {
                Hint hint = new Hint(emptyItemButton: itemButton, restocker: restocker.restock, startedAtLevelTime: LevelScheduler.LevelTime);
                futureHints.Add(item: hint);
            }
        }

        protected void OnRestock(Restock restocker)
        {
            if (restocker == null)
                return;

            // This check runs before the item-based removal below, which can already remove all of
            // this restocker's entries.
            bool containsRestocker = false;
            foreach (var hint in futureHints)
            {
                if (hint.restocker == restocker)
                {
                    containsRestocker = true;
                    break;
                }
            }

            foreach (var itemButton in restocker.itemButtons)
            {
                RemoveAllHintsContaining(itemButton: itemButton);
            }

            if (!containsRestocker)
            {
                return;
            }

            RemoveAllHintsContaining(restocker: restocker);

            // The hide request is made only when no entries remain, so a queue still holding other
            // restockers keeps the arrow shown.
            if (!WantToShowHint())
            {
                HintManager.Instance.RequestHideHint(gameHint: this);
            }
        }

        public override bool WantToShowHint()
        {
            return futureHints.Count > 0;
        }

        public override GameButton GetGameButtonHint()
        {
            if (futureHints.Count < 1)
            {
                return null;
            }

            return futureHints[index: 0].restocker.parentButton;
        }

        protected void RemoveAllHintsContaining(Restock restocker)
        {
            // Removing inside a foreach invalidates the enumerator, so each removal restarts the
            // search by recursion until no entry matches.
            foreach (var hint in futureHints)
            {
                if (hint.restocker == restocker)
                {
                    futureHints.Remove(item: hint);
                    RemoveAllHintsContaining(restocker: restocker);
                    return;
                }
            }
        }

        protected void RemoveAllHintsContaining(ItemButton itemButton)
        {
            foreach (var hint in futureHints)
            {
                if (hint.emptyItemButton == itemButton)
                {
                    futureHints.Remove(item: hint);
                    RemoveAllHintsContaining(itemButton: itemButton);
                    return;
                }
            }
        }

        protected RestockButton FindRestockerOfItem(ItemButton itemButton)
        {
            foreach (var restockButton in restockButtons)
            {
                // The first restock button listing the item wins.
                if (restockButton.restock.itemButtons.Contains(item: itemButton))
                {
                    return restockButton;
                }
            }

            return null;
        }

        public override string GetStatusString()
        {
            return "";
        }
    }
}
