/*
 * Runs one level of play. The constructor starts the in-game music and loads the level file into
 * the game. Update steps physics, players, timed events, the actor list and the level's game
 * systems in a fixed order, then opens the menu or pause screen on request. Draw refreshes the
 * camera and draws the actors, then the level's render systems on top.
 */
using System;
using Microsoft.Xna.Framework;
using NTestGame;
using NGameBase;
using System.Collections.Generic;
using NGameBase.Actors;
using NGameBase.Graphics;
using NGameBase.Managers;
using NGameSystems;
using NGameBase.AssetUtilities;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace NTestGame.GameStates
{
    public class MainGameState : GameState
    {
        public MainGameState(string level_filename)
        {        
            BlocksUpdate = true;
            BlocksDraw = true; 
            
            Singleton<SoundManager>.Instance.PlayMusic("mus_ingame_001");

            Level level = Singleton<SerializingManager>.Instance.LoadFromFile<Level>(level_filename);

            Singleton<DataManager>.Instance.Game.LoadLevel(level);
        }

        /// <summary>
        /// Restarts the in-game track each time this state is activated, not only on construction.
        /// </summary>
        public override void OnActivate()
        {
            Singleton<SoundManager>.Instance.PlayMusic("mus_ingame_001");
        }

        public override void Update(GameTime time)
        {
            // Nothing is stepped while the run state is Paused, so the level check below
            // only applies once running.
            if (Singleton<DataManager>.Instance.RunState == DataManager.GameRunState.Paused) return;

            // Once running, a missing level is treated as fatal rather than skipped.
            if (Singleton<DataManager>.Instance.Level == null) throw new Exception("No level loaded?!");

            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                // Quit game
                Singleton<GameStateManager>.Instance.PopState();
                // Returning skips the rest of the frame, so nothing is stepped after the state has
                // been popped.
                return;
            }

            Singleton<PhysicsManager>.Instance.Update(time);

            foreach (Player player in Singleton<DataManager>.Instance.Players)
            {
                player.Update(time);
            }

            Singleton<EventManager>.Instance.SendTimedEvents(time);

            // Queued spawns and removals are applied here, outside the actor loop below, so Actors
            // is not changed while it is enumerated. An actor queued both to spawn and to remove
            // in the same frame is added and then removed.
            foreach (Actor actorToSpawn in Singleton<DataManager>.Instance.Level.ActorsToSpawn)
            {
                Singleton<DataManager>.Instance.Level.Actors.Add(actorToSpawn);
            }
            foreach (Actor actorToRemove in Singleton<DataManager>.Instance.Level.ActorsToRemove)
            {
                Singleton<DataManager>.Instance.Level.Actors.Remove(actorToRemove);

                // Each removed actor's components are also taken out of the data manager, not just
                // the actor from the level.
                foreach (ActorComponent ac in actorToRemove.Components)
                {
                    Singleton<DataManager>.Instance.RemoveActorComponent(ac);
                }
            }
            // Clearing after both loops keeps a queued actor from being applied again next frame.
            Singleton<DataManager>.Instance.Level.ActorsToSpawn.Clear();
            Singleton<DataManager>.Instance.Level.ActorsToRemove.Clear();

            foreach (Actor actor in Singleton<DataManager>.Instance.Level.Actors)
            {
                actor.Update(time);
            }

            // Game systems run after all actors have updated this frame.
            foreach (IGameSystem gameSystem in Singleton<DataManager>.Instance.Level.GameSystems)
            {
                gameSystem.Update(time);
            }

            bool menu_pushed = Singleton<InputManager>.Instance.GetToggledState("MenuEscape");
            if (menu_pushed)
            {
                Singleton<GameStateManager>.Instance.PushState(new MenuState());
            }

            bool pause_pushed = Singleton<InputManager>.Instance.GetToggledState("Pause");
            if (pause_pushed)
            {
                Singleton<GameStateManager>.Instance.PushState(new PauseState());
            }
        }

        public override void Draw(GameTime time)
        {
            if (Singleton<DataManager>.Instance.Level != null)
            {
                // The camera is updated before any actor draws, so all of them use this frame's
                // view.
                Singleton<CameraManager>.Instance.ActiveCamera.Update();

                foreach (Actor actor in Singleton<DataManager>.Instance.Level.Actors)
                {
                    actor.Draw(time);
                }

                // Render systems come after the actors, so their output, such as the flower
                // scores, is drawn over the scene.
                foreach (IRenderSystem renderSystem in Singleton<DataManager>.Instance.Level.RenderSystems)
                {
                    renderSystem.Render(time);
                }

            }
        }
    }
}
