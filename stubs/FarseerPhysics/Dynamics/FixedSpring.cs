// Stand-in for Farseer Physics 1.x (not available here): a damped spring from a point on a body
// to a fixed (but movable) world point.
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerXNAPhysics.Dynamics
{
    public class FixedSpring
    {
        private RigidBody m_Body;
        private Vector2 m_BodyAnchor;
        private float m_SpringConstant;
        private float m_DampingConstant;

        public FixedSpring(RigidBody body, Vector2 bodyAnchor, Vector2 worldPoint, float springConstant, float dampingConstant)
        {
            m_Body = body;
            m_BodyAnchor = bodyAnchor;
            Position = worldPoint;
            m_SpringConstant = springConstant;
            m_DampingConstant = dampingConstant;
        }

        /// <summary>The fixed world end of the spring.</summary>
        public Vector2 Position { get; set; }

        internal RigidBody Body => m_Body;

        /// <summary>Applies springConstant * stretch - dampingConstant * anchor velocity for dt, at the anchor
        /// (a static body is not moved because its inverse mass is zero).</summary>
        internal void Apply(float dt)
        {
            Vector2 anchor = Vector2.Transform(m_BodyAnchor, m_Body.BodyMatrix);
            Vector2 force = m_SpringConstant * (Position - anchor) - m_DampingConstant * m_Body.GetPointVelocity(anchor);
            m_Body.ApplyImpulse(force * dt, anchor - m_Body.Position);
        }
    }
}
