/*
 * Base of the holders of typed events: keeps the event system they belong to and runs the extra setup actions
 * given to it once the events exist.
 */
using System;

namespace ELRENOR.Core
{
    public class CoreEventHolder
    {
        protected readonly CoreEventSystem coreEventSystem;

        public CoreEventHolder(CoreEventSystem coreEventSystem, params Action<CoreEventSystem>[] extraActions)
        {
            this.coreEventSystem = coreEventSystem;
            foreach (Action<CoreEventSystem> action in extraActions)
            {
                action(coreEventSystem);
            }
        }
    }
}
