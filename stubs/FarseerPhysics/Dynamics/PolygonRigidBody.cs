// Stand-in for Farseer Physics 1.x (not available here): a rigid body shaped by a polygon.
using FarseerGames.FarseerXNAPhysics.Collisions;

namespace FarseerGames.FarseerXNAPhysics.Dynamics
{
    public class PolygonRigidBody : RigidBody
    {
        private float m_GridCellSize;
        private CollisionPrecisionType m_Precision;

        /// <summary>
        /// vertices are body-local, in either winding, and are copied. Collision uses their convex
        /// hull; gridCellSize and precision are only stored.
        /// </summary>
        public PolygonRigidBody(float mass, float momentOfInertia, Vertices vertices, float gridCellSize, CollisionPrecisionType precision)
            : base(mass, momentOfInertia, vertices)
        {
            m_GridCellSize = gridCellSize;
            m_Precision = precision;
        }
    }
}
