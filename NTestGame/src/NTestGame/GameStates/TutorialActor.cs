/*
 * Wraps a tutorial speech-bubble actor that is built as soon as the object is constructed. The
 * actor gets a 2D graphic of "SpeakBubble1" at scale 2.1 and a sound component with a one-second
 * wait. It is added to the current level's actors, and each of its components is registered with
 * the DataManager. Construction therefore needs a level loaded in the DataManager.
 */
using System;
using Microsoft.Xna.Framework;
using NGameBase;
using NGameBase.Actors;
using NGameBase.Managers;
using NGameBase.Graphics;

namespace NTestGame.GameStates
{
	public class TutorialActor
	{
		
    	#region Fields
		private Actor m_Actor;
		#endregion

        public TutorialActor()
        {
            SpawnActor();      
        }
    
    
        public Actor Actor
        {   
           get{ return m_Actor; }
           set{ m_Actor = value; }
        }

		private void SpawnActor()
        {
            const String id = "TutorialSpeakBubble";
            m_Actor = Singleton<Factory< Actor >>.Instance.Create();
            m_Actor.Name = id;

            Graphics2DComponent graphics = ( Graphics2DComponent )Singleton<Factory< ActorComponent >>.Instance.Create( "Graphics2DComponent" );
            graphics.Owner = m_Actor;
            graphics.Scale = 2.1f;
            graphics.Name = "Graphics2DComponent";
            graphics.TextureAsset = "SpeakBubble1";
            m_Actor.AddComponent( graphics );


            SoundComponent sndCmp = ( SoundComponent ) Singleton< Factory < ActorComponent > >.Instance.Create( "SoundComponent" );
            sndCmp.Owner = m_Actor;
            sndCmp.Name = "SoundComponent";
            sndCmp.WaitTime = new TimeSpan( 0, 0, 1 );
            sndCmp.SoundName = ESoundName.SmokeMachine.ToString();
            m_Actor.AddComponent( sndCmp );

            // The actor must be in the level before its components are registered, as in
            // CloudSystem.SpawnCloud.
            Singleton<DataManager>.Instance.Level.Actors.Add( m_Actor );

            foreach( ActorComponent component in m_Actor.Components )
            {
                Singleton<DataManager>.Instance.AddActorComponent( component );
            }
         }


	}
}
