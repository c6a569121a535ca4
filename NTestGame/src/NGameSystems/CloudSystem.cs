/*
 * Builds and tracks clouds spawned at runtime. SpawnCloud assembles an actor named "SpawnedCloud"
 * from three factory-made components (a 2D graphic, a physics body and a spawner). It stores the
 * actor in m_Clouds with a zero age, adds it to the level and registers each component with the
 * DataManager. Update walks the level's actors and counts spawned clouds and actors whose names
 * contain "Plant". Initialize must run first, because it creates the dictionary and the random
 * generator and sets the lifetime to 20 seconds and the spawn interval to 10.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NGameBase;
using NGameBase.Actors;
using NGameBase.Managers;
using NGameBase.AssetUtilities;
using Microsoft.Xna.Framework;

namespace NGameSystems
{
    public class CloudSystem : IGameSystem, IEventListener
    {
        TimeSpan m_TimeToLive;

        /// <summary>
        /// Pairs each cloud made by SpawnCloud with a TimeSpan that starts at zero when the cloud
        /// is added.
        /// </summary>
        Dictionary<Actor, TimeSpan> m_Clouds;

        Random m_Random;


        private float m_TimeToSpawnCloud;
        private float m_ElapsedTime;

        public override bool Initialize()
        {
            base.Initialize();
            m_Clouds = new Dictionary<Actor, TimeSpan>();
            m_TimeToLive = new TimeSpan( 0, 0, 20 );
            m_Random = new Random();

            m_TimeToSpawnCloud = 10f;
            m_ElapsedTime = 0;

            return true;
        }


        public override void Update( GameTime gametime ) {
            int numClouds = 0;
            int numPlants = 0;

            foreach( Actor a in Singleton<DataManager>.Instance.Level.Actors )
            {
                // The cloud test is an exact match, so only actors built by SpawnCloud count. The
                // plant test matches "Plant" anywhere in the name. The else keeps any one actor
                // from being counted twice.
                if( a.Name == "SpawnedCloud" )
                {
                    ++numClouds;
                }
                else if( a.Name.Contains( "Plant" ) )
                {
                    ++numPlants;
                }
            }
        }




        private void SpawnCloud()
        {
            String id = "SpawnedCloud";
            Actor cloud = Singleton<Factory<Actor>>.Instance.Create();
            cloud.Name = id;

            Graphics2DComponent graphics = ( Graphics2DComponent )Singleton<Factory< ActorComponent >>.Instance.Create( "Graphics2DComponent" );
            graphics.Owner = cloud;
            graphics.Scale = 1;
            graphics.Name = "Graphics2DComponent";
            graphics.TextureAsset = "Cloud1";
            cloud.AddComponent( graphics );

            Physics2DComponent phys = ( Physics2DComponent )Singleton<Factory< ActorComponent >>.Instance.Create( "Physics2DComponent" );
            phys.Owner = cloud;
            phys.Name = "Physics2DComponent";
            phys.Mass = 1;
            phys.PolygonAsset = "Cloud1";
            phys.CollisionGroup = 2;
            cloud.AddComponent( phys );

            SpawnComponent sc = ( SpawnComponent )Singleton<Factory<ActorComponent>>.Instance.Create( "SpawnComponent" );
            sc.Owner = cloud;
            sc.Name = "SpawnComponent";
            sc.TimeBetweenSpawns = 10;
            sc.TimesToSend = -1;
            sc.SpawnAreaSize = new Vector2( 400, 50 );
            sc.SpawnOffset = new Vector2( 0, -100 );
            sc.TimeToKeepActorsAlive = 10;
            cloud.AddComponent( sc );

            // Dictionary.Add throws if this actor is already a key.
            m_Clouds.Add( cloud, new TimeSpan() );

            // The actor goes into the level before its components are registered with the
            // DataManager, which is how systems find components by type. TutorialActor and
            // TestGame.LoadLevel follow the same order.
            Singleton<DataManager>.Instance.Level.Actors.Add( cloud );

            foreach( ActorComponent component in cloud.Components )
            {
                Singleton<DataManager>.Instance.AddActorComponent( component );
            }
        }








        public override bool ShutDown() {
            return true;
        }

        public override bool LoadLevel() {
            return true;
        }

        public override bool UnloadLevel() {
            return true;
        }

        public void HandleEvent( GameEvent ev ) {


           
        }
    }
}
