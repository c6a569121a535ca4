// Stand-in for Farseer Physics 1.x (not available here): rigid body state, force accumulators,
// transforms and the Collision event.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerXNAPhysics.Collisions;
using FarseerGames.FarseerXNAPhysics.Geometries;

namespace FarseerGames.FarseerXNAPhysics.Dynamics
{
    public abstract class RigidBody
    {
        private float m_Mass;
        private float m_InverseMass;
        private float m_MomentOfInertia;
        private float m_InverseMomentOfInertia;
        private Vector2 m_Force;
        private float m_Torque;
        private Geometry m_Geometry;

        public event EventHandler<CollisionEventArgs> Collision;

        protected RigidBody(float mass, float momentOfInertia, IList<Vector2> vertices)
        {
            Mass = mass;
            MomentOfInertia = momentOfInertia;
            FrictionCoefficient = 0.5f;
            m_Geometry = new Geometry(this, vertices);
        }

        public Vector2 Position { get; set; }

        /// <summary>Radians, counter-clockwise.</summary>
        public float Orientation { get; set; }

        public Vector2 LinearVelocity { get; set; }

        public float AngularVelocity { get; set; }

        /// <summary>Static bodies never move and act as infinite mass in contacts.</summary>
        public bool IsStatic { get; set; }

        public bool IgnoreGravity { get; set; }

        /// <summary>Bodies sharing the same non-zero group do not collide.</summary>
        public int CollisionGroup { get; set; }

        public float FrictionCoefficient { get; set; }

        public object Tag { get; set; }

        /// <summary>Zero or less gives zero inverse mass: forces and contacts then do not move the body.</summary>
        public float Mass
        {
            get { return m_Mass; }
            set
            {
                m_Mass = value;
                m_InverseMass = value > 0.0f ? 1.0f / value : 0.0f;
            }
        }

        public float MomentOfInertia
        {
            get { return m_MomentOfInertia; }
            set
            {
                m_MomentOfInertia = value;
                m_InverseMomentOfInertia = value > 0.0f ? 1.0f / value : 0.0f;
            }
        }

        public Matrix BodyMatrix => Matrix.CreateRotationZ(Orientation) * Matrix.CreateTranslation(Position.X, Position.Y, 0.0f);

        public Geometry Geometry => m_Geometry;

        internal float InverseMass => IsStatic ? 0.0f : m_InverseMass;

        internal float InverseMomentOfInertia => IsStatic ? 0.0f : m_InverseMomentOfInertia;

        public void ApplyForce(Vector2 force)
        {
            m_Force += force;
        }

        public void ApplyTorque(float torque)
        {
            m_Torque += torque;
        }

        /// <summary>Force in world coordinates applied at a point given in body coordinates.</summary>
        public void ApplyForceAtLocalPoint(Vector2 force, Vector2 localPoint)
        {
            m_Force += force;
            m_Torque += PolygonCollider.Cross(Vector2.Transform(localPoint, Matrix.CreateRotationZ(Orientation)), force);
        }

        public Vector2 GetLocalPosition(Vector2 worldPoint)
        {
            return Vector2.Transform(worldPoint - Position, Matrix.CreateRotationZ(-Orientation));
        }

        /// <summary>Velocity of a world point moving with the body (zero for static bodies).</summary>
        internal Vector2 GetPointVelocity(Vector2 worldPoint)
        {
            Vector2 offset = worldPoint - Position;
            return IsStatic ? Vector2.Zero : LinearVelocity + new Vector2(-offset.Y, offset.X) * AngularVelocity;
        }

        /// <summary>Changes the velocities by an impulse applied at offset (world point - Position).</summary>
        internal void ApplyImpulse(Vector2 impulse, Vector2 offset)
        {
            LinearVelocity += impulse * InverseMass;
            AngularVelocity += PolygonCollider.Cross(offset, impulse) * InverseMomentOfInertia;
        }

        internal void IntegrateVelocity(Vector2 gravity, float dt)
        {
            Vector2 force = IgnoreGravity ? m_Force : m_Force + gravity * m_Mass;
            ApplyImpulse(force * dt, Vector2.Zero);
            AngularVelocity += m_Torque * InverseMomentOfInertia * dt;
        }

        internal void IntegratePosition(float dt)
        {
            if (!IsStatic)
            {
                Position += LinearVelocity * dt;
                Orientation += AngularVelocity * dt;
            }
        }

        /// <summary>Rough top speed during a step of dt, used to choose substeps.</summary>
        internal float PredictSpeed(Vector2 gravity, float dt)
        {
            Vector2 acceleration = m_Force * m_InverseMass + (IgnoreGravity ? Vector2.Zero : gravity);
            return IsStatic ? 0.0f : Math.Max(LinearVelocity.Length(), (LinearVelocity + acceleration * dt).Length());
        }

        internal void ClearForces()
        {
            m_Force = Vector2.Zero;
            m_Torque = 0.0f;
        }

        internal void OnCollision(CollisionEventArgs e)
        {
            Collision?.Invoke(this, e);
        }
    }
}
