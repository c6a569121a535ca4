/*
 * Represents a game object as a tree: each actor holds components that give it behaviour, plus
 * sub-actors whose transforms are stored relative to it. Update, Draw, event handling and change
 * notification all walk the same tree, visiting this actor's components first and then recursing
 * into sub-actors. Position changes go through SignalUpdated so every component in the subtree
 * hears about them. After XML loading, OnDeserialized must run to rebuild the owner and parent
 * links that serialization skips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using NGameBase.Managers;
using NGameBase.Serializing;

namespace NGameBase.Actors
{
    /// <summary>
    /// Class which describes an Actor in the game. An Actor is just a container of components
    /// which each describes a certain attribute of the Actor. e.g. you can have the physical component
    /// which describes the physics of the actor, a graphical component which describes
    /// how the actor is displayed, etc.
    /// </summary>
    [Serializable]
    public class Actor : LevelComponent, IGameSerializable
    {
        /// <summary>
        /// All the subactors bound to this actor.
        /// </summary>
        [Browsable(false)]
        public List<Actor> SubActors
        {
            get { return m_SubActors; }
            set
            {
                m_SubActors = value;
                // Replacing the list changes which children inherit this actor's transform, so
                // everything underneath is notified.
                SignalUpdated();
            }
        }

        public override bool Enabled
        {
            get { return m_Enabled; }
            set
            {
                m_Enabled = value;
                // Only this actor's own components are switched; sub-actors keep their own Enabled
                // value, though Update and Draw skip them while this actor is disabled.
                foreach (ActorComponent comp in m_Components)
                {
                    comp.Enabled = value;
                }
            }
        }

        public bool TouchedGroundLastFrame
        {
            get { return m_TouchedGroundLastFrame; }
            set { m_TouchedGroundLastFrame = value; }
        }

        [XmlElement("pos")]
        public Vector3 Position
        {
            get { return Transform.Translation; }
        }

        /// <summary>
        /// Absolute transform of actor in space :)
        /// </summary>
        public Matrix Transform
        {
            get
            {
                // The stored matrix is local whenever the parent is an Actor, so the world matrix
                // composes it with the parent's world matrix, recursively up the chain; XNA's
                // row-vector order applies the local part first.
                if (Parent is Actor)
                    return m_Transform * (Parent as Actor).Transform;
                else
                    return m_Transform;
            }
            set
            {
                // Converts a world matrix back to local space; e.g. with the parent at world
                // translation (5,0,0), setting world translation (7,0,0) stores local translation
                // (2,0,0).
                if (Parent is Actor)
                    m_Transform = value * Matrix.Invert((Parent as Actor).Transform);
                else
                    m_Transform = value;

                SignalUpdated();
            }
        }

        /// <summary>
        /// Describes the Z-axis rotation in radians.
        /// </summary>
        public float Rotation
        {
            get
            {
                Matrix mat = Transform;
                // Reads the angle of the world Right axis and negates it, matching the negated
                // angle used by the setter; e.g. setting 0.5 stores RotationZ(-0.5), whose Right
                // axis gives atan2 = -0.5, read back as 0.5.
                return -(float)Math.Atan2(mat.Right.Y, mat.Right.X);
            }
            set
            {
                // Builds a pure Z rotation and keeps only the current world translation, so any
                // scale or rotation about other axes is replaced.
                Matrix transform = Matrix.CreateRotationZ(-value);
                transform.Translation = Transform.Translation;
                Transform = transform;
            }
        }

        public void Move(Vector3 dist)
        {
            // Adds to the local translation, so the distance is measured in the parent actor's
            // frame rather than in world space.
            m_Transform.Translation += dist;
            SignalUpdated();
        }

        [XmlIgnore]
        public BoundingBox BoundingBox
        {
            get
            {
                // The merge starts from a zero-size box at the origin, so the result always
                // contains that point even when there are no components.
                BoundingBox bounds = new BoundingBox();

                foreach (ActorComponent comp in m_Components)
                    bounds = BoundingBox.CreateMerged(bounds, comp.GetBoundingBox());
                return bounds;
            }
        }

        public Vector3 GetCenter()
        {
            // Offsets the position by the midpoint of the merged bounds; e.g. position (10,0,0)
            // with bounds (-2,-2,0) to (2,4,0) gives (10,1,0).
            return Position + (BoundingBox.Max + BoundingBox.Min) * 0.5f;
        }

        public void HandleLocalEvent(GameEvent e, bool recursive)
        {
            foreach (ActorComponent comp in m_Components)
            {
                if (comp.Enabled)
                    comp.HandleEvent(e);
            }
            // Recursion reaches only enabled sub-actors, but this actor's own Enabled flag isn't
            // checked, so a disabled actor's enabled components still receive the event.
            if (recursive)
            {
                foreach (Actor a in m_SubActors)
                {
                    if (a.Enabled)
                        a.HandleLocalEvent(e, true);
                }
            }
        }

        public void Update(GameTime gametime)
        {
            if (!Enabled)
                return;

            foreach (ActorComponent comp in m_Components)
            {
                if (comp.Enabled)
                    comp.Update(gametime);
            }

            // Sub-actors are called unconditionally; each one checks its own Enabled flag on
            // entry.
            foreach (Actor a in m_SubActors)
            {
                a.Update(gametime);
            }
        }

        /// <summary>
        /// Recurses into sub-actors because their world transforms are derived from this one, so a
        /// move here changes their positions as well.
        /// </summary>
        protected void SignalUpdated()
        {
            foreach (ActorComponent comp in m_Components)
            {
                comp.OwnerUpdated();
            }
            foreach (Actor a in m_SubActors)
            {
                a.SignalUpdated();
            }
        }

        public void Draw(GameTime gametime)
        {
            if (!Enabled)
                return;

            foreach (ActorComponent comp in m_Components)
            {
                // Only DrawableComponent instances are drawn; other component types take part only
                // in Update and event handling.
                DrawableComponent dcomp = comp as DrawableComponent;
                if (dcomp != null && dcomp.Enabled)
                    dcomp.Draw(gametime);
            }

            foreach (Actor a in m_SubActors)
            {
                a.Draw(gametime);
            }
        }

        [Browsable(false)]
        public List<ActorComponent> Components
        {
            get { return m_Components; }
            set
            {
                m_Components = value;
            }
        }
        public void AddComponent(ActorComponent component)
        {
            m_Components.Add(component);
        }
        public void RemoveComponent(ActorComponent component)
        {
            m_Components.Remove(component);
        }

        public Actor()
        {
            // New actors start parented to the currently loaded level, or to null if none is set;
            // OnDeserialized reparents sub-actors to their owning actor.
            Parent = Singleton<DataManager>.Instance.Level;
            m_Transform = Matrix.Identity;
            m_SubActors = new List<Actor>();
            m_Components = new List<ActorComponent>();
        }

        public void OnDeserialized()
        {
            foreach (ActorComponent comp in m_Components)
            {
                // Owner can be assigned only once, so this works on freshly deserialized
                // components whose Parent is still null, and throws if run a second time on the
                // same actor.
                comp.Owner = this;
                if (comp is IGameSerializable)
                    (comp as IGameSerializable).OnDeserialized();
            }

            foreach (Actor a in m_SubActors)
            {
                // Only direct sub-actors are reparented here; their own components keep whatever
                // owner links they already have.
                a.Parent = this;
            }
        }

        private List<Actor> m_SubActors;
        private bool m_TouchedGroundLastFrame;
        /// <summary>
        /// Local transform, relative to the parent when the parent is an Actor and otherwise in
        /// world space.
        /// </summary>
        private Matrix m_Transform;
        private List<ActorComponent> m_Components;
    }
}
