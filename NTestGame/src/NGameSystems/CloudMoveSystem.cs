/*
 * Makes cloud actors drift toward a flower chosen by the bees they touch. HandleEvent listens for
 * "globalcollision" events and acts only when the sender body belongs to an actor whose name
 * contains "Cloud" and the data body belongs to one whose name contains "Bee". In that case it
 * reads the bee's BeeController color and records the owner of a FlowerComponent of the same color
 * as that cloud's target in m_Clouds. Each Update sends every recorded cloud a "SetVelocity" event
 * pointing at its target. Initialize must run before Update or HandleEvent because it creates the
 * dictionary and registers the listener, and ShutDown removes that registration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NGameBase;
using NGameBase.Actors;
using NGameBase.Managers;
using NGameBase.AssetUtilities;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerXNAPhysics;
using FarseerGames.FarseerXNAPhysics.Dynamics;
using FarseerGames.FarseerXNAPhysics.Collisions;
using FarseerGames.FarseerXNAPhysics.Geometries;


namespace NGameSystems
{
    public class CloudMoveSystem : IGameSystem, IEventListener
    {
        /// <summary>
        /// Each cloud holds at most one target flower; a later matching collision replaces it, and
        /// HandleEvent only adds or replaces entries.
        /// </summary>
        Dictionary<Actor, Actor> m_Clouds;  


        public override bool Initialize()
        {
            base.Initialize();

            m_Clouds = new Dictionary<Actor, Actor>();

            Singleton<EventManager>.Instance.RegisterListener("globalcollision", this);

            return true;
        }

        public override void Update( GameTime gametime )
        {
            foreach( Actor cloud in m_Clouds.Keys )
            {
                Actor flower = m_Clouds[ cloud ];
                // Only X and Y feed the velocity. For example, a flower at (100,50) and a cloud at
                // (90,40) give a direction of (10,10) and a velocity of (100,100), so the cloud
                // slows as the gap shrinks.
                Vector3 dir = flower.Position - cloud.Position;
                Vector2 v2Dir = new Vector2( dir.X, dir.Y ) * 10;
                GameEvent velocityEvent = new GameEvent( "SetVelocity", this, v2Dir );

                cloud.HandleLocalEvent( velocityEvent, false );
            }
        }

        public override bool ShutDown()
        {
            Singleton<EventManager>.Instance.UnregisterListener("globalcollision", this);
            return true;
        }

        public override bool LoadLevel()
        {
            return true;
        }

        public override bool UnloadLevel()
        {
            return true;
        }

        public void HandleEvent( GameEvent ev )
        {
            if( ev.Name == "globalcollision" )
            {
                // The pair's order matters: the sender must be the cloud and the data must be the
                // bee, and a collision reported the other way round is ignored.
                RigidBody bodA = ( RigidBody ) ev.Sender;

                Physics2DComponent physicsA = ( Physics2DComponent ) bodA.Tag;
                

                Actor cloudActor = physicsA.Owner;

                if( !cloudActor.Name.Contains( "Cloud" ) )
                {
                    return;
                }

                RigidBody bodB = ( RigidBody ) ev.Data;

                Physics2DComponent physicsB = ( Physics2DComponent ) bodB.Tag;


                Actor beeActor = physicsB.Owner;

                if( !beeActor.Name.Contains( "Bee" ) )
                {
                    return;
                }

                foreach( ActorComponent aC in beeActor.Components )
                {
                    if( aC is BeeController )
                    {
                        EColor colorBee = ( ( BeeController ) aC ).Color;

                        // If several flowers share the bee's color, the last one in this list wins
                        // because each match overwrites the entry; if none matches, the cloud
                        // keeps its earlier target or has none.
                        foreach( ActorComponent flower in Singleton<DataManager>.Instance.ActorComponents[ typeof( FlowerComponent ) ] )
                        {
                            FlowerComponent fA = ( FlowerComponent ) flower;

                            if( fA.Color == colorBee )
                            {
                                m_Clouds[ cloudActor ] = fA.Owner;

                            }

                        }
                    }
                }
            }
            
        }
    }
}
