/*
 * Holds the game-wide state that actors and components share: the run state, the loaded level, the
 * game, the content manager, the players, and a registry of live components grouped by their exact
 * runtime type. Initialize must run before ContentManager or Players are used; it also subscribes
 * to "RemoveActor" events, which remove the actor carried in the event data from the current
 * level. The nearest-actor search walks every level actor and sub-actor, measuring distance in the
 * XY plane from each actor's center.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using NGameBase.Actors;
using Microsoft.Xna.Framework.Content;

namespace NGameBase.Managers
{
    public class DataManager : Singleton<DataManager>, IEventListener
    {
        public enum GameRunState
        {
            Paused = 0,
            RunWithoutInput = 1,
            RunWithInput = 2
        }

        private DataManager()
        {
            m_ActorComponents = new Dictionary<Type, List<ActorComponent>>();
            m_ControllerComponents = new List<ControllerComponent>();
            // Input is enabled from the start; the game is not paused.
            m_RunState = GameRunState.RunWithInput;
            m_GameTime = new GameTime();
        }

        public void Initialize(GameBase game, IServiceProvider provider)
        {
            m_Game = game;
            m_ContentManager = new ContentManager(provider);
            m_Players = new List<Player>();
            Singleton<EventManager>.Instance.RegisterListener("RemoveActor", this);
        }

        public GameTime GameTime
        {
            get { return m_GameTime; }
            set { m_GameTime = value; }
        }
        public GameRunState RunState
        {
            get { return m_RunState; }
            set { m_RunState = value; }
        }
        public LevelBase Level
        {
            get { return m_LoadedLevel; }
            set { m_LoadedLevel = value; }
        }
        public GameBase Game
        {
            get { return m_Game; }
        }
        public ContentManager ContentManager
        {
            get { return m_ContentManager; }
        }


        public List<ControllerComponent> ControllerComponents
        {
            get
            { return m_ControllerComponents; }
        }

        public List<FlowerComponent> GetFlowerComponents()
        {
            List<FlowerComponent> flowers = new List<FlowerComponent>();
            // Lookup is by exact type, so subclasses of FlowerComponent are not returned here.
            if (!m_ActorComponents.ContainsKey(typeof(FlowerComponent)))
                return flowers;
            foreach (ActorComponent component in m_ActorComponents[typeof(FlowerComponent)])
            {
                flowers.Add((FlowerComponent)component);
            }
            return flowers;
        }

        public Actor FindClosestActor(Vector2 pos)
        {
            // Starting limit; actors at or beyond 1,000,000 units are never reported, and null is
            // returned when nothing is closer.
            float nearest_dist = 1000000;
            Actor nearest_actor = null;

            foreach (Actor actor in Level.Actors)
            {
                // nearest_dist is shared by reference across the whole search, so a later result
                // is non-null only when it beats every actor seen before it.
                Actor closest_actor = FindClosestActor(actor, pos, ref nearest_dist);
                if (closest_actor != null)
                {
                    nearest_actor = closest_actor;
                }
            }
            return nearest_actor;
        }

        private Actor FindClosestActor(Actor actor, Vector2 position, ref float nearest_dist)
        {
            Actor nearest_actor = null;
            float dist = GetDistanceToActor(position, actor);
            // A strict comparison keeps the earlier actor on ties; e.g. A at distance 5 then its
            // sub-actor B at 3 gives B, but B at 5 keeps A.
            if (nearest_dist > dist)
            {
                nearest_dist = dist;
                nearest_actor = actor;
            }
            foreach (Actor sub in actor.SubActors)
            {
                Actor closest_actor = FindClosestActor(sub, position, ref nearest_dist);
                if (closest_actor != null)
                {
                    nearest_actor = closest_actor;
                }
            }
            return nearest_actor;
        }
        public float GetDistanceToActor(Vector2 pos, Actor actor)
        {
            // Z is dropped, so depth doesn't affect the distance.
            Vector2 actor_pos = new Vector2(actor.GetCenter().X, actor.GetCenter().Y);
            return (pos - actor_pos).Length();
        }

        public Dictionary<Type, List<ActorComponent>> ActorComponents
        {
            get { return m_ActorComponents; }
        }
        public void AddActorComponent(ActorComponent comp)
        {
            // Keyed by the runtime type, so each concrete subclass gets its own list; adding the
            // same component twice stores it twice.
            if (!m_ActorComponents.ContainsKey(comp.GetType()))
                m_ActorComponents[comp.GetType()] = new List<ActorComponent>();

            m_ActorComponents[comp.GetType()].Add(comp);
        }
        public void RemoveActorComponent(ActorComponent comp)
        {
            // Throws KeyNotFoundException if no component of this exact type was ever added.
            m_ActorComponents[comp.GetType()].Remove(comp);
            if (comp is ControllerComponent)
            {
                // Controllers live both in the type map and in this separate list, so both are
                // cleared.
                m_ControllerComponents.Remove((ControllerComponent)comp);
            }
            // Destroy runs before the duplicate check, so a component added twice is destroyed and
            // then the exception is thrown.
            comp.Destroy();
            if (m_ActorComponents[comp.GetType()].Contains(comp))
                throw new Exception("object existed more than once!");
        }

        public List<Player> Players
        {
            get { return m_Players; }
            set { m_Players = value; }
        }

        public void HandleEvent(GameEvent ev)
        {
            if (ev.Name == "RemoveActor")
            {
                // The event data must be an Actor; anything else throws InvalidCastException.
                Actor actor = (Actor)ev.Data;
                Level.RemoveActor(actor);
            }
        }

        private GameTime m_GameTime;
        private GameRunState m_RunState;
        private LevelBase m_LoadedLevel;
        private GameBase m_Game;
        private ContentManager m_ContentManager;
        private List<ControllerComponent> m_ControllerComponents;
        private Dictionary<Type, List<ActorComponent>> m_ActorComponents;
        private List<Player> m_Players;
    }
}
