using System;
using System.Collections.Generic;
using System.Linq;
using NGameBase.Actors;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using NGameBase.Managers;

namespace NGameBase
{
    /// <summary>
    /// this is the class that serializes on disk
    /// </summary>
    [Serializable()]
    public abstract class LevelBase : LevelComponent
    {
        /// <summary>
        /// list of actors that are to be added / spawned to the level on next update
        /// </summary>
        private List<Actor> m_ActorsToSpawn;

        /// <summary>
        /// list of actors in the level
        /// </summary>
        private List<Actor> m_Actors;

        /// <summary>
        /// list of actors that are to be removed on next update
        /// </summary>
        private List<Actor> m_ActorsToRemove;

        /// <summary>
        /// list of game system that are relevant for the level
        /// /IGameSystem/
        /// </summary>
        private List<IGameSystem> m_GameSystems;


        private List<IGameSystem> m_RenderSystems;

        public LevelBase()
        {
            m_Actors = new List<Actor>();
            m_ActorsToSpawn = new List<Actor>();
            m_ActorsToRemove = new List<Actor>();
            m_GameSystems = new List<IGameSystem>();
            m_RenderSystems = new List<IGameSystem>();
        }

        public void Initialize()
        {
            foreach (IGameSystem system in m_GameSystems)
            {
                system.Initialize();
            }
            foreach (IGameSystem system in m_RenderSystems)
            {
                system.Initialize();
            }
        }
        public void ShutDown()
        {
            // makes the level clean up after itself.
            foreach (Actor actor in Actors)
            {
                foreach (ActorComponent component in actor.Components)
                {
                    Singleton<DataManager>.Instance.RemoveActorComponent(component);
                }
            }

            foreach (IGameSystem system in m_GameSystems)
            {
                system.ShutDown();
            }
            foreach (IGameSystem system in m_RenderSystems)
            {
                system.ShutDown();
            }
        }

        public List<Actor> ActorsToSpawn
        {
            get
            {
                return m_ActorsToSpawn;
            }
        }

        public List<Actor> Actors
        {
            get
            {
                return m_Actors;
            }
        }

        public List<Actor> ActorsToRemove
        {
            get { return m_ActorsToRemove; }
        }

        /// <summary>
        /// this outgoes 'Spawned' status - status code is akin to the actor being created.
        /// server could be assigning these ids.
        /// </summary>
        /// <param name="actor"></param>
        public void AddActor(Actor actor)
        {
            // Only actors already live are checked. Adding the same actor twice before the next
            // update queues it twice.
            if (m_Actors.Contains(actor))
            {
                throw (new Exception("apa"));
            }
            // The actor is queued, not live. It joins Actors on the next update, so it is not in
            // Actors straight after this call.
            m_ActorsToSpawn.Add(actor);
        }

        /// <summary>
        /// removes
        /// </summary>
        /// <param name="actor"></param>
        public void RemoveActor(Actor actor)
        {
            // Deferred so callers can remove actors while iterating Actors, as FlowerComponent
            // does. Duplicates are not filtered.
            m_ActorsToRemove.Add(actor);
        }

        /// <summary>
        /// Systems are not serialized, so they must be rebuilt after a level is loaded.
        /// </summary>
        [XmlIgnore]
        public List<IGameSystem> GameSystems
        {
            get
            {
                return m_GameSystems;
            }
            set
            {
                m_GameSystems = value;
            }
        }

        [XmlIgnore]
        public List<IGameSystem> RenderSystems
        {
            get { return m_RenderSystems; }
            set { m_RenderSystems = value; }
        }
        
    } // end of class LevelBase
}
