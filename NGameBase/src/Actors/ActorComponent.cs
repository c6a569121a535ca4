/*
 * Defines the base for actor parts: each component is bound to exactly one Actor through its
 * Parent and can be switched on and off by named game events. Setting ActivationEvent or
 * DeactivationEvent registers the component with the EventManager under that name, and HandleEvent
 * flips Enabled when a matching event arrives. The XmlInclude list tells XmlSerializer which
 * derived types may appear in an actor's component list.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using NGameBase.Managers;
using Microsoft.Xna.Framework;

namespace NGameBase.Actors
{
    /// <summary>
    /// A base class which describes a component for an Actor.
    /// </summary>
    [Serializable, XmlInclude(typeof(MovementComponent)), XmlInclude(typeof(SpawnComponent)), XmlInclude(typeof(TriggerComponent)), XmlInclude(typeof(SoundComponent)), XmlInclude(typeof(Graphics2DComponent)), XmlInclude(typeof(SnailController)), XmlInclude(typeof(BeeController)), XmlInclude(typeof(ControllerComponent)), XmlInclude(typeof(ElephantController)), XmlInclude(typeof(FlowerComponent)), XmlInclude(typeof(Graphics3DComponent)), XmlInclude(typeof(InputComponent)), XmlInclude(typeof(Animated2DComponent)), XmlInclude(typeof(Physics2DComponent)), XmlInclude(typeof(SmartComponent))]
    public abstract class ActorComponent : LevelComponent, IEventListener
    {
        private string m_ActivationEvent;
        private string m_DeactivationEvent;

        [XmlIgnore, Browsable(false)]
        public Actor Owner
        {
            // Throws InvalidCastException if the parent is some other kind of LevelComponent.
            get { return (Actor)Parent; }
            set
            {
                // Binding is one-time: assigning an owner to a component that already has a parent
                // throws.
                if (Parent != null)
                    throw new Exception("!!");
                Parent = value;
            }
        }

        public virtual void OwnerUpdated() { }
        public virtual BoundingBox GetBoundingBox()
        {
            return new BoundingBox();
        }

        [Category("General")]
        public string ActivationEvent
        {
            get { return m_ActivationEvent; }
            set
            {
                // The old name is unregistered before the new one is registered, so renaming never
                // leaves the component listening on both events.
                if (m_ActivationEvent != null)
                    Singleton<EventManager>.Instance.UnregisterListener(m_ActivationEvent, this);
                m_ActivationEvent = value;
                Singleton<EventManager>.Instance.RegisterListener(m_ActivationEvent, this);
            }
        }

        [Category("General")]
        public string DeactivationEvent
        {
            get { return m_DeactivationEvent; }
            set
            {
                // Same swap as ActivationEvent, kept separate so a component can listen for both
                // names.
                if (m_DeactivationEvent != null)
                    Singleton<EventManager>.Instance.UnregisterListener(m_DeactivationEvent, this);
                m_DeactivationEvent = value;
                Singleton<EventManager>.Instance.RegisterListener(m_DeactivationEvent, this);
            }
        }

        /// <summary>
        /// Deactivation is checked first, so it wins when both events share a name.
        /// </summary>
        public virtual void HandleEvent(GameEvent ev)
        {
            // Names are compared with ordinary string equality; an event that matches neither name
            // leaves Enabled unchanged.
            if (m_DeactivationEvent != null && ev.Name == m_DeactivationEvent)
                Enabled = false;
            else if (m_ActivationEvent != null && ev.Name == m_ActivationEvent)
                Enabled = true;
        }

        public virtual void Update(GameTime gametime) { }
        public virtual void Destroy() { }
    }
}
