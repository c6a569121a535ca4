// Stand-in for Farseer Physics 1.x (not available here): the simulator that integrates bodies,
// applies springs, detects and resolves polygon collisions and raises Collision events.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerXNAPhysics.Collisions;
using FarseerGames.FarseerXNAPhysics.Dynamics;

namespace FarseerGames.FarseerXNAPhysics
{
    public class PhysicsSimulator
    {
        // A step is split so no body travels further than this (metres) per substep.
        private const float MaxTravelPerSubstep = 0.1f;
        private const int MaxSubsteps = 16;

        private List<RigidBody> m_Bodies = new List<RigidBody>();
        private List<FixedSpring> m_Springs = new List<FixedSpring>();

        public PhysicsSimulator(Vector2 gravity)
        {
            Gravity = gravity;
            Iterations = 5;
            AllowedPenetration = 0.01f;
            BiasFactor = 0.8f;
        }

        public Vector2 Gravity { get; set; }

        /// <summary>Impulse solver passes per (sub)step.</summary>
        public int Iterations { get; set; }

        /// <summary>Overlap (metres) left uncorrected so resting contacts stay touching.</summary>
        public float AllowedPenetration { get; set; }

        /// <summary>Fraction (0..1) of the remaining overlap removed per (sub)step.</summary>
        public float BiasFactor { get; set; }

        public void Add(RigidBody body)
        {
            if (body != null && !m_Bodies.Contains(body))
            {
                m_Bodies.Add(body);
            }
        }

        public void Remove(RigidBody body)
        {
            m_Bodies.Remove(body);
        }

        public void AddSpring(FixedSpring spring)
        {
            if (spring != null && !m_Springs.Contains(spring))
            {
                m_Springs.Add(spring);
            }
        }

        public void RemoveSpring(FixedSpring spring)
        {
            m_Springs.Remove(spring);
        }

        /// <summary>Finds the first added body whose polygon contains the world point.</summary>
        public CollisionPoint CollidePoint(Vector2 point)
        {
            foreach (RigidBody body in m_Bodies)
            {
                if (body.Geometry.Contains(point))
                {
                    return new CollisionPoint(body);
                }
            }
            return new CollisionPoint(null);
        }

        public void Update(float seconds)
        {
            if (seconds <= 0.0f)
            {
                return;
            }
            RigidBody[] bodies = m_Bodies.ToArray();
            FixedSpring[] springs = m_Springs.ToArray();

            float maxSpeed = 0.0f;
            foreach (RigidBody body in bodies)
            {
                maxSpeed = Math.Max(maxSpeed, body.PredictSpeed(Gravity, seconds));
            }
            int substeps = Math.Min(MaxSubsteps, Math.Max(1, (int)Math.Ceiling(maxSpeed * seconds / MaxTravelPerSubstep)));
            float dt = seconds / substeps;

            // One event per colliding pair per Update (the last substep's contacts), keyed by the pair's indices.
            SortedDictionary<int, CollisionEventArgs> events = new SortedDictionary<int, CollisionEventArgs>();
            for (int step = 0; step < substeps; step++)
            {
                foreach (RigidBody body in bodies)
                {
                    body.IntegrateVelocity(Gravity, dt);
                }
                foreach (FixedSpring spring in springs)
                {
                    if (m_Bodies.Contains(spring.Body))
                    {
                        spring.Apply(dt);
                    }
                }

                List<ContactPair> pairs = FindContacts(bodies);
                for (int i = 0; i < Math.Max(1, Iterations); i++)
                {
                    foreach (ContactPair pair in pairs)
                    {
                        pair.SolveVelocity();
                    }
                }
                foreach (RigidBody body in bodies)
                {
                    body.IntegratePosition(dt);
                }
                foreach (ContactPair pair in pairs)
                {
                    pair.CorrectPosition(AllowedPenetration, BiasFactor);
                    events[pair.Key] = new CollisionEventArgs(pair.Body1, pair.Body2, pair.Contacts);
                }
            }
            foreach (RigidBody body in bodies)
            {
                body.ClearForces();
            }

            // Handlers may change bodies or the simulator, so raise only after solving.
            foreach (CollisionEventArgs e in events.Values)
            {
                e.Body1.OnCollision(e);
                e.Body2.OnCollision(e);
            }
        }

        private List<ContactPair> FindContacts(RigidBody[] bodies)
        {
            Vector2[][] hulls = new Vector2[bodies.Length][];
            for (int i = 0; i < bodies.Length; i++)
            {
                hulls[i] = bodies[i].Geometry.GetWorldHull();
            }
            List<ContactPair> pairs = new List<ContactPair>();
            for (int i = 0; i < bodies.Length; i++)
            {
                for (int j = i + 1; j < bodies.Length; j++)
                {
                    RigidBody a = bodies[i];
                    RigidBody b = bodies[j];
                    float reach = a.Geometry.Radius + b.Geometry.Radius;
                    if ((a.IsStatic && b.IsStatic) || hulls[i] == null || hulls[j] == null
                        || (a.CollisionGroup != 0 && a.CollisionGroup == b.CollisionGroup)
                        || Vector2.DistanceSquared(a.Position, b.Position) > reach * reach)
                    {
                        continue;
                    }
                    List<Contact> contacts = new List<Contact>(2);
                    if (PolygonCollider.Collide(hulls[i], hulls[j], contacts))
                    {
                        pairs.Add(new ContactPair(a, b, contacts, i * bodies.Length + j));
                    }
                }
            }
            return pairs;
        }

        /// <summary>The contacts of one colliding pair plus the solver's per-contact data.</summary>
        private class ContactPair
        {
            public RigidBody Body1;
            public RigidBody Body2;
            public List<Contact> Contacts;
            public int Key;

            private float m_Friction;
            private float[] m_NormalImpulse;
            private float[] m_TangentImpulse;

            public ContactPair(RigidBody body1, RigidBody body2, List<Contact> contacts, int key)
            {
                Body1 = body1;
                Body2 = body2;
                Contacts = contacts;
                Key = key;
                m_Friction = (float)Math.Sqrt(Math.Max(0.0f, body1.FrictionCoefficient * body2.FrictionCoefficient));
                m_NormalImpulse = new float[contacts.Count];
                m_TangentImpulse = new float[contacts.Count];
            }

            /// <summary>
            /// One solver pass: inelastic along the normal, Coulomb friction along the tangent. Every
            /// contact's impulse is computed from the same velocities and applied divided by the
            /// contact count, so symmetric contacts (a box flat on the ground) do not induce spin.
            /// </summary>
            public void SolveVelocity()
            {
                Vector2 normal = Contacts[0].Normal;
                SolveDirection(normal, m_NormalImpulse, null);
                SolveDirection(new Vector2(normal.Y, -normal.X), m_TangentImpulse, m_NormalImpulse);
            }

            /// <summary>Moves the bodies apart along the normal by their inverse mass share.</summary>
            public void CorrectPosition(float allowedPenetration, float biasFactor)
            {
                float inverseMassSum = Body1.InverseMass + Body2.InverseMass;
                if (inverseMassSum <= 0.0f)
                {
                    return;
                }
                float depth = 0.0f;
                foreach (Contact contact in Contacts)
                {
                    depth = Math.Max(depth, contact.Depth);
                }
                float correction = Math.Max(0.0f, depth - allowedPenetration) * biasFactor / inverseMassSum;
                Vector2 normal = Contacts[0].Normal;
                Body1.Position -= normal * (correction * Body1.InverseMass);
                Body2.Position += normal * (correction * Body2.InverseMass);
            }

            private void SolveDirection(Vector2 direction, float[] accumulated, float[] normalImpulse)
            {
                float[] delta = new float[Contacts.Count];
                for (int i = 0; i < Contacts.Count; i++)
                {
                    Vector2 point = Contacts[i].Position;
                    Vector2 relative = Body2.GetPointVelocity(point) - Body1.GetPointVelocity(point);
                    float impulse = accumulated[i] - Vector2.Dot(relative, direction) / EffectiveMass(point, direction) / Contacts.Count;
                    if (normalImpulse == null)
                    {
                        impulse = Math.Max(0.0f, impulse);
                    }
                    else
                    {
                        impulse = MathHelper.Clamp(impulse, -m_Friction * normalImpulse[i], m_Friction * normalImpulse[i]);
                    }
                    delta[i] = impulse - accumulated[i];
                    accumulated[i] = impulse;
                }
                for (int i = 0; i < Contacts.Count; i++)
                {
                    Body1.ApplyImpulse(direction * -delta[i], Contacts[i].Position - Body1.Position);
                    Body2.ApplyImpulse(direction * delta[i], Contacts[i].Position - Body2.Position);
                }
            }

            private float EffectiveMass(Vector2 point, Vector2 direction)
            {
                float c1 = PolygonCollider.Cross(point - Body1.Position, direction);
                float c2 = PolygonCollider.Cross(point - Body2.Position, direction);
                float k = Body1.InverseMass + Body2.InverseMass
                    + Body1.InverseMomentOfInertia * c1 * c1 + Body2.InverseMomentOfInertia * c2 * c2;
                return k > 0.0f ? k : float.PositiveInfinity;
            }
        }
    }
}
