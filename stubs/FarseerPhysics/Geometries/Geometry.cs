// Stand-in for Farseer Physics 1.x (not available here): a body's polygon in local and world space.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerXNAPhysics.Collisions;
using FarseerGames.FarseerXNAPhysics.Dynamics;

namespace FarseerGames.FarseerXNAPhysics.Geometries
{
    public class Geometry
    {
        private RigidBody m_Body;
        private Vector2[] m_LocalVertices;
        private Vector2[] m_LocalHull;

        /// <summary>Copies the vertices, turning them counter-clockwise if they are clockwise.</summary>
        internal Geometry(RigidBody body, IList<Vector2> vertices)
        {
            m_Body = body;
            m_LocalVertices = new List<Vector2>(vertices).ToArray();
            if (PolygonCollider.SignedArea(m_LocalVertices) < 0.0f)
            {
                System.Array.Reverse(m_LocalVertices);
            }
            m_LocalHull = PolygonCollider.ConvexHull(m_LocalVertices);
            foreach (Vector2 vertex in m_LocalHull)
            {
                Radius = System.Math.Max(Radius, vertex.Length());
            }
        }

        /// <summary>Distance from the body position to the farthest hull vertex.</summary>
        internal float Radius { get; private set; }

        /// <summary>A new list of the polygon's vertices (counter-clockwise) for the body's current transform.</summary>
        public Vertices WorldVertices
        {
            get
            {
                Matrix transform = m_Body.BodyMatrix;
                Vertices result = new Vertices();
                foreach (Vector2 vertex in m_LocalVertices)
                {
                    result.Add(Vector2.Transform(vertex, transform));
                }
                return result;
            }
        }

        /// <summary>The convex hull in world space, or null if the polygon is degenerate.</summary>
        internal Vector2[] GetWorldHull()
        {
            if (m_LocalHull.Length < 3)
            {
                return null;
            }
            Matrix transform = m_Body.BodyMatrix;
            Vector2[] result = new Vector2[m_LocalHull.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = Vector2.Transform(m_LocalHull[i], transform);
            }
            return result;
        }

        internal bool Contains(Vector2 worldPoint)
        {
            return m_LocalVertices.Length >= 3 && PolygonCollider.ContainsPoint(m_LocalVertices, m_Body.GetLocalPosition(worldPoint));
        }
    }
}
