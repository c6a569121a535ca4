/*
 * Base for the components that Actor.Draw renders; each keeps a position offset and must implement
 * Draw, which is called only while the component is enabled.
 */
using System;
using Microsoft.Xna.Framework;
using NGameBase.Serializing;

namespace NGameBase.Actors
{
    [Serializable]
    public abstract class DrawableComponent : ActorComponent
    {
        public Vector3 OffsetFromParent
        {
            get { return m_Offset; }
            set { m_Offset = value; }
        }

        public abstract void Draw(GameTime gametime);
        protected Vector3 m_Offset;
    }
}
