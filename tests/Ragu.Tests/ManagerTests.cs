/*
 * Checks that the engine's state stack, listener lists and timed-event queue keep working when the
 * objects they call change them during the call. Also checks that BaseClonableObject copies nested
 * lists and dictionaries. LeavingState and OneShot are the objects that change those lists from
 * inside their own calls.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using NGameBase;
using NGameBase.Managers;
using NTestGame.GameStates;
using Xunit;

namespace Ragu.Tests
{
    /// <summary>
    /// A state that does not block and leaves the stack on its first update.
    /// </summary>
    public class LeavingState : GameState
    {
        public override void Draw(GameTime time) { }

        public override void Update(GameTime time)
        {
            Singleton<GameStateManager>.Instance.PopState();
        }
    }

    /// <summary>
    /// A listener that unregisters itself and re-arms a timed event when called.
    /// </summary>
    public class OneShot : IEventListener
    {
        public int Count;

        public void HandleEvent(GameEvent ev)
        {
            Count++;
            // Unregistering while this same event is still being dispatched is the case under
            // test; after this, the instance ignores that event name.
            Singleton<EventManager>.Instance.UnregisterListener(ev.Name, this);
            // Queues a zero-delay Later event, which fires only when SendTimedEvents runs.
            Singleton<EventManager>.Instance.RegisterTimedEvent(new TimedEvent("Later", this, null, TimeSpan.Zero));
        }
    }

    public class Bag : BaseClonableObject
    {
        public List<Bag> Items = new List<Bag>();
        public Dictionary<string, Bag> Named = new Dictionary<string, Bag>();
    }

    /// <summary>
    /// The engine's lists of states, listeners and timed events, and cloning.
    /// </summary>
    public class ManagerTests
    {
        [Fact]
        public void StatesListenersAndTimedEvents_MayChangeTheirListsWhileTheyAreCalled()
        {
            TheGame.Run(() =>
            {
                TheGame.ToMenu();
                Singleton<GameStateManager>.Instance.PushState(new LeavingState());
                TheGame.Frames(1);
                // LeavingState popped itself during the frame, which leaves the menu on top.
                Assert.IsType<MenuState>(TheGame.Top);

                OneShot first = new OneShot();
                // second is never registered here, yet the test expects it to count the Ping.
                Listener second = new Listener("Ping");
                Singleton<EventManager>.Instance.RegisterListener("Ping", first);
                Singleton<EventManager>.Instance.RegisterListener("Ping", new OneShot());
                Singleton<EventManager>.Instance.SendEvent(new GameEvent("Ping", this, null));
                Assert.Equal(1, first.Count);
                Assert.Equal(1, second.Count);

                Singleton<EventManager>.Instance.RegisterListener("Later", first);
                Singleton<EventManager>.Instance.RegisterTimedEvent(new TimedEvent("Later", this, null, TimeSpan.Zero));
                // By this time three Later events are due: two queued by the Ping handlers and one
                // queued above. first counts only one of them, going from 1 to 2, because it
                // unregisters from Later on its first call.
                Singleton<EventManager>.Instance.SendTimedEvents(TheGame.Time(Singleton<DataManager>.Instance.GameTime.TotalGameTime.TotalSeconds + 0.5, 0.03));
                Assert.Equal(2, first.Count);
            });
        }

        [Fact]
        public void Clone_GivesTheCopyItsOwnListAndDictionaryOfClonedItems()
        {
            Bag bag = new Bag();
            Bag item = new Bag();
            bag.Items.Add(item);
            bag.Named["one"] = item;

            // The copy must get its own list and dictionary holding cloned items, while the
            // original keeps the very item it was given.
            Bag copy = (Bag)bag.Clone();
            Assert.NotSame(bag.Items, copy.Items);
            Assert.NotSame(bag.Named, copy.Named);
            Assert.Same(item, bag.Items[0]);
            Assert.Same(item, bag.Named["one"]);
            Assert.NotSame(item, copy.Items[0]);
            Assert.NotSame(item, copy.Named["one"]);
        }
    }
}
