/*
 * The game's event system: the one EventHolder of every game event (Events), and Context(owner), which makes the
 * listeners added inside its using block belong to that owner until it is disposed.
 */
using System;
using ELRENOR.Core;

namespace ELRENOR
{
    public class GameEventSystem : CoreEventSystem
    {
        public sealed class GameEventContext : EventHolder, IDisposable
        {
            internal GameEventContext(CoreEventSystem coreEventSystem) : base(coreEventSystem)
            {
            }

            public void Dispose() => coreEventSystem.PopOwner();
        }

        public static GameEventSystem Instance { get; } = new GameEventSystem();

        static GameEventContext events;

        public static EventHolder Events => events ?? (events = new GameEventContext(Instance));

        public static GameEventContext Context(object owner)
        {
            if (events == null)
            {
                events = new GameEventContext(Instance);
            }
            Instance.PushOwner(owner);
            return events;
        }

        public static void UnregisterFromAllEvents(object owner) => Instance.UnregisterOwner(owner);
    }
}
