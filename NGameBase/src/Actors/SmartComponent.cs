using System;
using System.Collections.Generic;
using System.Linq;
using NGameBase.Managers;

namespace NGameBase.Actors
{
    /// <summary>
    /// Lets nearby actors learn which actions this actor answers and with which reaction.
    /// </summary>
    [Serializable]
    public class SmartComponent : ActorComponent
    {
        /// <summary>
        /// Mappings offered by other actors, keyed by the offering actor; each offer is withdrawn
        /// at the start of its actor's next Update.
        /// </summary>
        private Dictionary<Actor, IDictionary<Action, Action>> _otherActorsActionReactionMappings = new Dictionary<Actor, IDictionary<Action, Action>>();

        private SerializableDictionary<Action, Action> _actionReactionMapping;
        public SerializableDictionary<Action, Action> ActionReactionMapping
        {
            get
            {
                return _actionReactionMapping;
            }
            set
            {
                _actionReactionMapping = value;
            }
        }

        private List<Action> _actions;
        public List<Action> Actions
        {
            get
            {
                return _actions;
            }
            set
            {
                _actions = value;
            }
        }

        private float _actionDistance;
        public float ActionDistance
        {
            get
            {
                return _actionDistance;
            }
            set
            {
                _actionDistance = value;
            }
        }


        public void SetInvokableActions(Actor actor, IDictionary<Action, Action> actionReactionMapping)
        {
            //first inform the Actor of his new invokable action-mappings
            Owner.HandleLocalEvent(new GameEvent("InvokeableActions", actor, actionReactionMapping), false);
            // Assigning by key means a repeated offer from the same actor replaces its earlier
            // mapping instead of adding a duplicate.
            _otherActorsActionReactionMappings[actor] = actionReactionMapping;

        }

        public override void HandleEvent(GameEvent ev)
        {
            // For each actor whose mapping holds the action, that actor is sent the matching
            // reaction, with this owner as the sender.
            if (ev.Name == "DoAction")
            {
                Action action = (Action)ev.Data;

                //this event should contain some kind of data and say something like "this actor wants us to act this way"
                //now we wanna check if this action-reaction is something that we have stored in the other Actors dictionary
                foreach (var item in _otherActorsActionReactionMappings)
                {
                    if (item.Value.ContainsKey(action))
                    {
                        //another actor wants us to do some action, he got permission from us, now we take over and do some stuff
                        item.Key.HandleLocalEvent(new GameEvent("DoAction", Owner, item.Value[action]), true);
                    }
                }
            }

            //make sure to let down the inheritance-chain handle the remaining behaviour
            base.HandleEvent(ev);
        }

        /// <summary>
        /// Offers this actor's mapping to every other actor within ActionDistance that has a
        /// SmartComponent.
        /// </summary>
        public override void Update(Microsoft.Xna.Framework.GameTime gametime)
        {
            // Offers made last frame are withdrawn first, so an actor that moves out of range
            // loses its permission.
            foreach (var actor in DataManager.Instance.Level.Actors)
            {
                SmartComponent smartComp = (SmartComponent)actor.Components.Find(c => c.GetType() == typeof(SmartComponent));
                if (smartComp != null)
                {
                    smartComp._otherActorsActionReactionMappings.Remove(Owner);
                }
            }

            //find close actors which have a SmartComponent
            foreach (var actor in DataManager.Instance.Level.Actors)
            {
                if (actor != Owner)
                {
                    // Distance is measured between actor centres in 3D.
                    Microsoft.Xna.Framework.Vector3 actorDist = actor.GetCenter() - Owner.GetCenter();

					if (actorDist.Length() < _actionDistance)
					{
                        // Matches the exact type only, so a subclass of SmartComponent is not
                        // found.
                        SmartComponent smartComp = (SmartComponent)actor.Components.Find(
                                c => c.GetType() == typeof(SmartComponent));
                        if (smartComp != null)
                        {
                            //give him the action-reaction mapping to store it in his cache, he only starts calling the reaction-methods once we send an event
                            smartComp.SetInvokableActions(Owner, this.ActionReactionMapping);
                        }
					}
                }
            }
        }
    }
}
