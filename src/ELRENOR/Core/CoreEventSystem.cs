/*
 * Keeps the ambient owner of the listeners being added (a stack, so that contexts nest and reach into the
 * constructors called inside them) and, for each owner, the events it listens to, so that all of its listeners can
 * be removed at once.
 */
using System.Collections.Generic;

namespace ELRENOR.Core
{
    public class CoreEventSystem
    {
        readonly Stack<object> owners = new Stack<object>();
        readonly Dictionary<object, HashSet<CoreEvent>> eventsByOwner = new Dictionary<object, HashSet<CoreEvent>>(ReferenceEqualityComparer.Instance);

        public object CurrentOwner => owners.Count > 0 ? owners.Peek() : null;

        public void PushOwner(object owner) => owners.Push(owner);

        public void PopOwner() => owners.Pop();

        internal void Register(object owner, CoreEvent coreEvent)
        {
            if (owner == null)
            {
                return;
            }
            if (!eventsByOwner.TryGetValue(owner, out HashSet<CoreEvent> events))
            {
                eventsByOwner[owner] = events = new HashSet<CoreEvent>();
            }
            events.Add(coreEvent);
        }

        public void UnregisterOwner(object owner)
        {
            if (owner != null && eventsByOwner.Remove(owner, out HashSet<CoreEvent> events))
            {
                foreach (CoreEvent e in events)
                {
                    e.RemoveOwner(owner);
                }
            }
        }
    }
}
