/*
 * Exercises the input layer inside TheGame.Run: InputManager's toggled state for the Pause
 * control, and InputComponent actors built from XML that send a named event through EventManager
 * while their key is held. Listener is the counting receiver for those events. It registers itself
 * for one event name when constructed and adds one to Count for every event handed to it.
 */
using Microsoft.Xna.Framework.Input;
using NGameBase;
using NGameBase.Actors;
using NGameBase.Managers;
using Xunit;

namespace Ragu.Tests
{
    /// <summary>
    /// Counts the events it is registered for.
    /// </summary>
    public class Listener : IEventListener
    {
        /// <summary>
        /// Public so that tests can read how many events arrived since the listener was created.
        /// </summary>
        public int Count;

        public Listener(string name)
        {
            Singleton<EventManager>.Instance.RegisterListener(name, this);
        }

        public void HandleEvent(GameEvent ev)
        {
            Count++;
        }
    }

    /// <summary>
    /// The input layer as GameBase sets it up: toggled menu keys and the key-driven level component.
    /// </summary>
    public class InputTests
    {
        [Fact]
        public void ToggledControl_FiresOncePerPressAndAgainOnlyAfterARelease()
        {
            TheGame.Run(() =>
            {
                InputManager input = Singleton<InputManager>.Instance;
                // P is held before the first Update, so that Update sees a fresh press of the
                // Pause control.
                TheGame.Hold(Keys.P);
                input.Update(TheGame.Time(1, 0.03));
                Assert.True(input.GetToggledState("Pause"));
                // Reading the toggled state consumes it: a second read in the same frame is false,
                // and so is a later frame with P still held.
                Assert.False(input.GetToggledState("Pause"));
                input.Update(TheGame.Time(1.03, 0.03));
                Assert.False(input.GetToggledState("Pause"));

                // A read comes back true again only after a frame with P up and then a new press.
                TheGame.Hold();
                input.Update(TheGame.Time(1.06, 0.03));
                Assert.False(input.GetToggledState("Pause"));
                TheGame.Hold(Keys.P);
                input.Update(TheGame.Time(1.09, 0.03));
                Assert.True(input.GetToggledState("Pause"));
                // The test ends with P released and that release processed by one more Update.
                TheGame.Hold();
                input.Update(TheGame.Time(1.12, 0.03));
            });
        }

        [Fact]
        public void InputComponent_SendsItsEventWhileItsKeyIsHeldAndNoKeyLeavesItDisabled()
        {
            TheGame.Run(() =>
            {
                // Lever binds the Pull event to K. Idle has no Key element, which must leave its
                // component disabled.
                TheGame.LoadActors(
                    TheGame.Actor("Lever", 0, 0, TheGame.Component("InputComponent", "<OnInput>Pull</OnInput><Key>K</Key>")),
                    TheGame.Actor("Idle", 0, 0, TheGame.Component("InputComponent", "<OnInput>Pull</OnInput>")));
                InputComponent lever = TheGame.Part<InputComponent>(TheGame.Named("Lever"));
                Assert.True(lever.Enabled);
                Assert.False(TheGame.Part<InputComponent>(TheGame.Named("Idle")).Enabled);

                Listener pulls = new Listener("Pull");
                TheGame.Hold(Keys.K);
                // InputManager.Update runs before the lever updates so they can see K held. Each
                // of the two lever updates with K down sends one Pull, giving 2.
                Singleton<InputManager>.Instance.Update(TheGame.Time(1, 0.03));
                lever.Update(TheGame.Time(1, 0.03));
                lever.Update(TheGame.Time(1.03, 0.03));
                Assert.Equal(2, pulls.Count);

                TheGame.Hold();
                // Once K is released and InputManager has updated, a further lever update sends
                // nothing.
                Singleton<InputManager>.Instance.Update(TheGame.Time(1.06, 0.03));
                lever.Update(TheGame.Time(1.06, 0.03));
                Assert.Equal(2, pulls.Count);
            });
        }
    }
}
