// Stand-in for Farseer Physics 1.x (not available here): the small collision data types
// (vertex list, precision option, contact point and Collision event arguments).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerXNAPhysics.Dynamics;

namespace FarseerGames.FarseerXNAPhysics.Collisions
{
    public class Vertices : List<Vector2>
    {
        public Vertices()
        {
        }
    }

    /// <summary>Stored by PolygonRigidBody, otherwise unused.</summary>
    public enum CollisionPrecisionType
    {
        High
    }

    public class Contact
    {
        internal Contact(Vector2 position, Vector2 normal, float depth)
        {
            Position = position;
            Normal = normal;
            Depth = depth;
        }

        /// <summary>Unit normal pointing from Body1 to Body2.</summary>
        public Vector2 Normal { get; private set; }

        /// <summary>Contact point in world coordinates.</summary>
        public Vector2 Position { get; private set; }

        internal float Depth { get; private set; }
    }

    public class CollisionEventArgs : EventArgs
    {
        internal CollisionEventArgs(RigidBody body1, RigidBody body2, List<Contact> contacts)
        {
            Body1 = body1;
            Body2 = body2;
            Contacts = contacts;
        }

        public RigidBody Body1 { get; private set; }

        public RigidBody Body2 { get; private set; }

        /// <summary>One or two contacts; every Normal points from Body1 to Body2.</summary>
        public List<Contact> Contacts { get; private set; }
    }
}
