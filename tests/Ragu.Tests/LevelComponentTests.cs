/*
 * Loads small levels written as XML through TheGame and checks what the trigger, movement,
 * graphics, sound, controller and smart components do once they are built from that XML. Each test
 * runs inside TheGame.Run on the game's thread and loads its actors first. It then drives them in
 * one of three ways: by stepping the returned MainGameState 30 ms at a time, by sending events
 * through the EventManager singleton, or by calling an actor or component directly. EventRecorder
 * is attached wherever a test must see which events reached an actor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using NGameBase;
using NGameBase.Actors;
using NGameBase.Managers;
using NTestGame.GameStates;
using Xunit;

namespace Ragu.Tests
{
    /// <summary>
    /// Records the events its actor hands it.
    /// </summary>
    public class EventRecorder : ActorComponent
    {
        /// <summary>
        /// Holds every event in arrival order, and tests search it with Find or Contains rather
        /// than by index.
        /// </summary>
        public List<GameEvent> Events = new List<GameEvent>();

        public override void HandleEvent(GameEvent ev)
        {
            Events.Add(ev);
        }
    }

    /// <summary>
    /// What each component does when a level file uses it.
    /// </summary>
    public class LevelComponentTests
    {
        /// <summary>
        /// Builds a Bell at the origin whose trigger fires Ring while the actor named Walker is
        /// within 100 units; extra XML, such as activation events, is appended after the trigger's
        /// own properties.
        /// </summary>
        private static string Bell(string events)
        {
            return TheGame.Actor("Bell", 0, 0, TheGame.Component("TriggerComponent",
                "<TriggerDistance>100</TriggerDistance><TriggerName>Ring</TriggerName><ActorName>Walker</ActorName>" + events));
        }

        /// <summary>
        /// Walker starts 50 units from the Bell, inside its 100-unit trigger distance, and moves 10
        /// units along +X each time Ring arrives.
        /// </summary>
        private static string Walker()
        {
            return TheGame.Actor("Walker", 50, 0, TheGame.Component("MovementComponent",
                "<Speed>10</Speed><MovementDirection><X>1</X><Y>0</Y><Z>0</Z></MovementDirection><OnMove>Ring</OnMove>"));
        }

        [Fact]
        public void TriggerAndMovement_TheTriggerRingsWhileItsActorIsNearAndEachRingMovesIt()
        {
            TheGame.Run(() =>
            {
                MainGameState game = TheGame.LoadActors(Bell(""), Walker());
                // One 30 ms step rings once, which moves the walker from 50 to 60.
                TheGame.Step(game, 1);
                Assert.Equal(60, TheGame.Named("Walker").Position.X);
                // Twenty more steps would carry the walker far past 100 if the ringing went on. It
                // is expected to stop at exactly 100, so at a distance equal to TriggerDistance
                // the bell no longer rings.
                TheGame.Step(game, 20);
                Assert.Equal(100, TheGame.Named("Walker").Position.X);
            });
        }

        [Fact]
        public void ActivationEvents_SwitchAComponentOffAndOn()
        {
            TheGame.Run(() =>
            {
                MainGameState game = TheGame.LoadActors(Bell("<ActivationEvent>Wake</ActivationEvent><DeactivationEvent>Hush</DeactivationEvent>"), Walker());
                // Hush is sent before any step, so the trigger is off from the start and three
                // steps leave the walker at 50.
                Singleton<EventManager>.Instance.SendEvent(new GameEvent("Hush", this, null));
                TheGame.Step(game, 3);
                Assert.Equal(50, TheGame.Named("Walker").Position.X);
                // Wake switches the trigger back on, and a single step rings once, moving the
                // walker from 50 to 60.
                Singleton<EventManager>.Instance.SendEvent(new GameEvent("Wake", this, null));
                TheGame.Step(game, 1);
                Assert.Equal(60, TheGame.Named("Walker").Position.X);
            });
        }

        [Fact]
        public void Graphics_SpritesQueueWithLayerAndParallaxMirrorOnEventAndAModelGivesBounds()
        {
            TheGame.Run(() =>
            {
                TheGame.LoadActors(
                    TheGame.Actor("Hill", 100, 0, TheGame.Component("Graphics2DComponent",
                        "<TextureAsset>Cloud1</TextureAsset><Layer>0.7</Layer><ParallaxFactor><X>0.5</X><Y>0</Y></ParallaxFactor>")),
                    TheGame.Actor("Box", 0, 0, TheGame.Component("Graphics3DComponent", "<Scale>2</Scale><ModelAsset>Cube</ModelAsset>")));
                Actor hill = TheGame.Named("Hill");
                Graphics2DComponent picture = TheGame.Part<Graphics2DComponent>(hill);
                // Putting the camera at X 200 gives the 0.5 parallax factor something to act on.
                Singleton<CameraManager>.Instance.ActiveCamera.Center = new Vector2(200, 0);
                // The list is emptied before and after the draw so that index 0 is the hill's
                // sprite and nothing queued here is left for later frames.
                Singleton<GraphicsManager>.Instance.TransparentSprites.Clear();
                hill.Draw(TheGame.Time(1, 0.03));
                NGameBase.Graphics.Sprite sprite = Singleton<GraphicsManager>.Instance.TransparentSprites[0];
                Singleton<GraphicsManager>.Instance.TransparentSprites.Clear();
                Assert.Equal(0.7f, sprite.Layer);
                // The expected 50 is spelled out as a sum. The first 100 is the actor's X, 150 is
                // half of the 300-wide source rectangle checked below, and the last 100 matches
                // the camera's 200 scaled by the 0.5 parallax factor.
                Assert.Equal(100 - 150 + 100, sprite.Position.X);
                Assert.Equal(300, sprite.SrcRect.Width);

                // Mirror is handed straight to the actor rather than sent through the
                // EventManager.
                hill.HandleLocalEvent(new GameEvent("Mirror", this, null), false);
                Assert.True(picture.Mirrored);

                BoundingBox bounds = TheGame.Named("Box").BoundingBox;
                // Only the span is checked: a Cube scaled by 2 at the origin must reach at least
                // from -1 to 1 on X.
                Assert.True(bounds.Min.X <= -1 && bounds.Max.X >= 1);
            });
        }

        [Fact]
        public void Sound_PlaysOnItsEventNoOftenerThanItsWaitTime()
        {
            TheGame.Run(() =>
            {
                TheGame.LoadActors(TheGame.Actor("Horn", 0, 0, TheGame.Component("SoundComponent",
                    "<SoundName>Raindrop1</SoundName><WaitTime>PT0.5S</WaitTime><PlayOnEvent>Honk</PlayOnEvent>")));
                SoundComponent horn = TheGame.Part<SoundComponent>(TheGame.Named("Horn"));
                // Each Update stores the game time that the next Honk is measured against. Here
                // that is 1 s, so the first Honk plays and m_LastPlayed becomes 1 s.
                horn.Update(TheGame.Time(1, 0.03));
                Singleton<EventManager>.Instance.SendEvent(new GameEvent("Honk", this, null));
                Assert.Equal(TimeSpan.FromSeconds(1), TheGame.Field<TimeSpan>(horn, "m_LastPlayed"));
                // At 1.3 s only 0.3 s has passed, which is under the 0.5 s WaitTime (written as an
                // XML duration), so this Honk is skipped and m_LastPlayed stays at 1 s.
                horn.Update(TheGame.Time(1.3, 0.03));
                Singleton<EventManager>.Instance.SendEvent(new GameEvent("Honk", this, null));
                Assert.Equal(TimeSpan.FromSeconds(1), TheGame.Field<TimeSpan>(horn, "m_LastPlayed"));
                // At 1.6 s, 0.6 s has passed since the last play, so the horn plays again.
                horn.Update(TheGame.Time(1.6, 0.03));
                Singleton<EventManager>.Instance.SendEvent(new GameEvent("Honk", this, null));
                Assert.Equal(TimeSpan.FromSeconds(1.6), TheGame.Field<TimeSpan>(horn, "m_LastPlayed"));
            });
        }

        /// <summary>
        /// Builds a creature driven by the named controller type, with a Cloud1 picture and a body
        /// of mass 5 that ignores gravity so it does not fall while it is steered.
        /// </summary>
        private static string Creature(string name, float x, string controller)
        {
            return TheGame.Actor(name, x, 0,
                TheGame.Component("Graphics2DComponent", "<TextureAsset>Cloud1</TextureAsset>"),
                TheGame.Component("Physics2DComponent", "<Mass>5</Mass><IgnoreGravity>true</IgnoreGravity><PolygonAsset>Cloud1</PolygonAsset>"),
                TheGame.Component(controller, ""));
        }

        [Fact]
        public void Controllers_APlayerWithoutABeeSteersTheLevelsFirstOrSecondController()
        {
            TheGame.Run(() =>
            {
                TheGame.ToMenu();
                // Replaces the menu's first level entry with a temporary level, given as a path
                // relative to the Game folder. The level holds a white flower, a snail at -1000
                // and an elephant at 1000.
                TheGame.Field<List<string>>(TheGame.Top, "m_LevelNames")[0] = Path.GetRelativePath("Game", TheGame.LevelFile(
                    TheGame.Actor("WhitePlant", 0, 0, TheGame.Component("FlowerComponent", "<Color>EWhite</Color>")),
                    Creature("Snail", -1000, "SnailController"), Creature("Elephant", 1000, "ElephantController")));
                // Each key is pressed and released over two frames: first Enter, then each Shift
                // key.
                TheGame.Press(Keys.Enter, Keys.LeftShift, Keys.RightShift);
                TheGame.Hold(Keys.LeftControl, Keys.RightControl, Keys.A, Keys.Right);
                TheGame.Frames(30);
                // Both creatures start 1000 units out and must each move more than 20 units toward
                // the middle within 30 frames.
                Assert.True(TheGame.Named("Snail").Position.X > -980 && TheGame.Named("Elephant").Position.X < 980);
            });
        }

        [Fact]
        public void Smart_NearActorsExchangeMappingsAndDoActionSendsTheReaction()
        {
            TheGame.Run(() =>
            {
                // Each SmartComponent maps an action to the reaction it gives; the frog's copy
                // maps Shake where the others map Jump.
                string mapping = "<ActionReactionMapping><Item><Key><Action>Jump</Action></Key><Value><Action>Flatten</Action></Value></Item></ActionReactionMapping>";
                MainGameState game = TheGame.LoadActors(
                    TheGame.Actor("Frog", 0, 0, TheGame.Component("SmartComponent", mapping.Replace("Jump", "Shake") + "<ActionDistance>300</ActionDistance>")),
                    TheGame.Actor("Fly", 100, 0, TheGame.Component("SmartComponent", mapping + "<ActionDistance>300</ActionDistance>")),
                    TheGame.Actor("Stone", 900, 0, TheGame.Component("SmartComponent", mapping + "<ActionDistance>300</ActionDistance>")));
                EventRecorder frog = new EventRecorder();
                EventRecorder fly = new EventRecorder();
                EventRecorder stone = new EventRecorder();
                TheGame.Named("Frog").AddComponent(frog);
                TheGame.Named("Fly").AddComponent(fly);
                TheGame.Named("Stone").AddComponent(stone);
                // Each recorder is registered with DataManager as well as being added to its
                // actor.
                Singleton<DataManager>.Instance.AddActorComponent(frog);
                Singleton<DataManager>.Instance.AddActorComponent(fly);
                Singleton<DataManager>.Instance.AddActorComponent(stone);
                // One step lets the smart components find each other before any action is done.
                TheGame.Step(game, 1);

                // The frog does Jump. The fly, 100 away, maps Jump to Flatten, so it must receive
                // DoAction carrying Flatten with the frog as sender. The stone, 900 away, is
                // beyond the 300 ActionDistance and receives nothing.
                TheGame.Named("Frog").HandleLocalEvent(new GameEvent("DoAction", this, NGameBase.Actors.Action.Jump), false);
                GameEvent reaction = fly.Events.Find(e => e.Name == "DoAction");
                Assert.Equal(NGameBase.Actors.Action.Flatten, reaction.Data);
                Assert.Same(TheGame.Named("Frog"), reaction.Sender);
                Assert.DoesNotContain(stone.Events, e => e.Name == "DoAction");

                // The frog updates first, yet its offer still reaches the fly.
                TheGame.Named("Fly").HandleLocalEvent(new GameEvent("DoAction", this, NGameBase.Actors.Action.Shake), false);
                // Here the frog's own mapping turns the fly's Shake into Flatten.
                Assert.Contains(frog.Events, e => e.Name == "DoAction" && NGameBase.Actors.Action.Flatten.Equals(e.Data));
            });
        }
    }
}
