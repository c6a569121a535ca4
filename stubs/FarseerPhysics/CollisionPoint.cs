// Stand-in for Farseer Physics 1.x (not available here): result of PhysicsSimulator.CollidePoint.
using FarseerGames.FarseerXNAPhysics.Dynamics;

namespace FarseerGames.FarseerXNAPhysics
{
    public class CollisionPoint
    {
        internal CollisionPoint(RigidBody body)
        {
            IsCollison = body != null;
            RigidBody = body;
        }

        /// <summary>True when a body contains the point (the spelling is the original API's).</summary>
        public bool IsCollison { get; private set; }

        /// <summary>The body containing the point, or null.</summary>
        public RigidBody RigidBody { get; private set; }
    }
}
