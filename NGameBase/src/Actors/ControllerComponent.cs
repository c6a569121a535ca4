/*
 * Base for drawable components that take player input: each instance adds itself to the data
 * manager's controller list when built and removes itself in Destroy, and subclasses override only
 * the empty move and ability hooks they need.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using NGameBase.Managers;
using NGameBase.AssetUtilities;
using NGameBase.Graphics;

namespace NGameBase.Actors
{
    [Serializable()]
    public abstract class ControllerComponent : DrawableComponent
    {
        public enum SpecialAbility
        {
            ENone,
            FirstAbility,
            SecondAbility,
        }

        private bool m_IsControlled;

        public ControllerComponent()
            : base()
        {
            // Every instance is registered here, so one that is never destroyed stays in the
            // shared list.
            Singleton<DataManager>.Instance.ControllerComponents.Add(this);
        }

        public override void Destroy()
        {
            base.Destroy();

            Singleton<DataManager>.Instance.ControllerComponents.Remove(this);
        }

        public bool IsControlled
        {
            get { return m_IsControlled; }
            set { m_IsControlled = value; }
        }

        public virtual void OnDigitalMove(Vector2 movement) { }
        public virtual void OnAnalogMove(Vector2 movement_vector) { }
        public virtual void OnSpecialAbility(SpecialAbility ability) { }
    }
}
