/*
 * Checks the ownership rules of the game event system. Each listener is filed under an owner
 * object, and UnregisterFromAllEvents drops every listener of that owner from all events. A
 * Context scope gives an owner to listeners added without one. Listeners may remove themselves or
 * others while an event is raised, and the same callback added twice for one owner is kept once.
 * The tests remove what they add, so nothing stays on the shared events.
 */
using System.Collections.Generic;
using ELRENOR;
using Xunit;

namespace Game.Tests
{
    public class EventTests : PlayerTest
    {
        class Listener
        {
            public readonly List<string> calls = new List<string>();

            // Registers without naming an owner, as the perks' constructors do inside a context.
            public Listener(string name) => GameEventSystem.Events.localizationChanged.AddListener(() => calls.Add(name));
        }

        [Fact]
        public void ListenersAddedInAContextBelongToItsOwner_EvenFromConstructors()
        {
            var owner = new object();
            var other = new object();
            Listener inContext;
            using (GameEventSystem.Context(owner))
            {
                // Built inside the using block, so the listener its constructor adds belongs to
                // owner. The second Invoke, after owner is unregistered, adds no second "a", while
                // other's listener still receives 3.
                inContext = new Listener("a");
            }
            var outside = new List<int>();
            GameEventSystem.Events.onProfileSelected.AddListener(outside.Add, other);

            GameEventSystem.Events.localizationChanged.Invoke();
            GameEventSystem.UnregisterFromAllEvents(owner);
            GameEventSystem.Events.localizationChanged.Invoke();
            GameEventSystem.Events.onProfileSelected.Invoke(3);

            Assert.Equal(new[] { "a" }, inContext.calls);
            Assert.Equal(new[] { 3 }, outside);
            GameEventSystem.UnregisterFromAllEvents(other);
        }

        [Fact]
        public void AListenerMayLeaveOrRemoveAnotherWhileTheEventIsRaised()
        {
            var calls = new List<string>();
            var first = new object();
            var second = new object();
            GameEvent e = GameEventSystem.Events.localizationChanged;
            // The first callback unregisters both owners during the first Invoke. "second" must
            // not run in that same raise nor in the next one, and the list must not fail for being
            // changed mid-raise.
            e.AddListener(() => { calls.Add("first"); GameEventSystem.UnregisterFromAllEvents(first); GameEventSystem.UnregisterFromAllEvents(second); }, first);
            e.AddListener(() => calls.Add("second"), second);

            e.Invoke();
            e.Invoke();

            Assert.Equal(new[] { "first" }, calls);
        }

        [Fact]
        public void TheSameCallbackForTheSameOwnerIsKeptOnce()
        {
            int count = 0;
            var owner = new object();
            void Count() => count++;
            // Adding the local function twice for one owner keeps a single entry. One Invoke
            // counts 1, and one RemoveListener leaves nothing to count on the second Invoke.
            GameEventSystem.Events.localizationChanged.AddListener(Count, owner);
            GameEventSystem.Events.localizationChanged.AddListener(Count, owner);
            GameEventSystem.Events.localizationChanged.Invoke();
            GameEventSystem.Events.localizationChanged.RemoveListener(Count, owner);
            GameEventSystem.Events.localizationChanged.Invoke();
            Assert.Equal(1, count);
        }
    }
}
