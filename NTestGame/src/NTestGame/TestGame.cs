/*
 * The game's root type. Both constructors push a StartupState as the first state. LoadLevel swaps
 * the active level: it resets all players, shuts down any previous level, installs and initializes
 * the new one, and registers every actor component with the DataManager.
 */
using System;
using Microsoft.Xna.Framework;
using NGameBase;
using NGameBase.Managers;
using NTestGame.GameStates;

namespace NTestGame
{
    public class TestGame : GameBase
    {
        public TestGame()
            : base()
        {
            Singleton<GameStateManager>.Instance.PushState( new StartupState() );

            // Only the parameterless constructor sets the run state to RunWithInput.
            Singleton<DataManager>.Instance.RunState = DataManager.GameRunState.RunWithInput;
        }

        public TestGame( IntPtr window_handle )
            : base( window_handle )
        {
            // The window-handle constructor leaves RunState as the DataManager already holds it.
            Singleton<GameStateManager>.Instance.PushState( new StartupState() );
        }

        public void Initialize()
        {
            base.Initialize();
        }

        protected override void Update( GameTime gameTime )
        {
            base.Update( gameTime );
        }

        public override void LoadLevel( LevelBase level )
        {
            foreach( Player p in Singleton<DataManager>.Instance.Players )
            {
                // Players are reset before the old level is shut down.
                p.Reset();
            }

            if( Singleton<DataManager>.Instance.Level != null )
            {
                // Only an existing level is shut down, so the first load skips this step.
                Singleton<DataManager>.Instance.Level.ShutDown();
            }

            Singleton<DataManager>.Instance.Level = level;

            Singleton<DataManager>.Instance.Level.Initialize();


            // Components are registered after Initialize, so actors that Initialize adds to
            // level.Actors are registered too.
            foreach( NGameBase.Actors.Actor actor in level.Actors )
            {
                foreach( NGameBase.Actors.ActorComponent component in actor.Components )
                {
                    Singleton<DataManager>.Instance.AddActorComponent( component );
                }
            }
        }

        protected override void LoadGraphicsContent( bool loadAllContent )
        {

        }

        protected override void UnloadGraphicsContent( bool unloadAllContent )
        {
            
        }

        public void Reset()
        {
            
        }
    }
}
