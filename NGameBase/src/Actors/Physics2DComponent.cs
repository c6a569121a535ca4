/*
 * Links an actor to a body in the Farseer physics simulator. Each update copies the body's pose
 * onto the owner, and owner changes are pushed back into the body. Each setter writes straight to
 * the body when one exists and otherwise calls CreateBodyFromProperties, which builds a body only
 * once vertices, an owner and the polygon type are all present. PolygonAsset supplies those
 * vertices, scaled to the owner's bounding box and converted to meters. Collisions raise local and
 * global events and mark ground contact, HandleEvent turns SetVelocity into forces, and
 * OnDeserialized replays stored settings to rebuild the body.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NGameBase.Managers;
using NGameBase.AssetUtilities;
using FarseerGames.FarseerXNAPhysics.Collisions;
using FarseerGames.FarseerXNAPhysics.Dynamics;
using NGameBase.Serializing;

namespace NGameBase.Actors
{
    [Serializable()]
    public class Physics2DComponent : ActorComponent, IEventListener, IGameSerializable
    {
        #region constants
        public enum ERigidBodyType
        {
            EPoint,
            ECircle,
            ERect,
            EPolygon
        }
        #endregion


        #region fields
        /// <summary>
        /// Maps to the body's IsStatic flag.
        /// </summary>
        private bool m_Stuck;

        /// <summary>
        /// Meters; the Position property converts to and from pixels.
        /// </summary>
        private Vector2 m_Position;
        /// <summary>
        /// Polygon outline in meters, centred on the owner's box, filled by PolygonAsset.
        /// </summary>
        private Vertices m_Vertices;
        private RigidBody m_RigidBody;
        private ERigidBodyType m_Type;

        /// <summary>
        /// True while Update writes the owner's transform, so OwnerUpdated does not push that same
        /// pose back into the body.
        /// </summary>
        private bool m_IsUpdatingOwner;

        private string m_PolygonFilename;
        private BoundingBox m_Box;
        private float m_Mass;
        private float m_Orientation;
        private Vector2 m_Velocity;
        private bool m_IgnoreGravity;
        private int m_CollisionGroup;
        #endregion


        #region constructor / destructor / enabling
        public Physics2DComponent()
        {
            // A point type passes no guard in CreateBodyFromProperties, so m_RigidBody stays null
            // here.
            SetPoint();

            m_CollisionGroup = 0;
        }

        public override void Destroy()
        {
            base.Destroy();
            // Removes the body from the simulator so it no longer steps or collides.
            PhysicsManager.Instance.PhysicsSimulator.Remove(m_RigidBody);
        }

        public override bool Enabled
        {
            get
            {
                return m_Enabled;
            }
            set
            {
                m_Enabled = value;
                // Enabling adds the body back to the simulator and disabling takes it out.
                if (m_Enabled)
                {
                    PhysicsManager.Instance.PhysicsSimulator.Add(m_RigidBody);
                }
                else
                {
                    PhysicsManager.Instance.PhysicsSimulator.Remove(m_RigidBody);
                }
            }
        }
        #endregion


        #region body creation methods
        private void CreateBodyFromProperties()
        {
            // Each guard leaves any existing body untouched.
            if (m_Vertices == null)
            {
                return;
            }

            if (Owner == null)
            {
                return;
            }

            if (m_Type != ERigidBodyType.EPolygon)
            {
                return;
            }

            //remove old body if exists
            PhysicsManager.Instance.PhysicsSimulator.Remove(m_RigidBody);

            //create body
            m_RigidBody = new PolygonRigidBody(Mass, 1.0f, m_Vertices, 0.05f, CollisionPrecisionType.High);
            // Friction and moment of inertia are fixed; the rest comes from stored fields, so
            // settings made before the body existed carry over.
            m_RigidBody.FrictionCoefficient = 0.5f;
            m_RigidBody.IsStatic = m_Stuck;
            m_RigidBody.MomentOfInertia = 10.0f;
            m_RigidBody.IgnoreGravity = m_IgnoreGravity;
            m_RigidBody.CollisionGroup = m_CollisionGroup;
            m_RigidBody.LinearVelocity = m_Velocity;
            m_RigidBody.Orientation = m_Orientation;

            // The tag lets code holding only the body find this component.
            m_RigidBody.Tag = this;

            // Actors whose name contains Cloud go into collision group 2 whatever CollisionGroup
            // holds.
            if (Owner.Name.Contains("Cloud"))
            {
                m_RigidBody.CollisionGroup = 2;
            }

            PhysicsManager.Instance.PhysicsSimulator.Add(m_RigidBody);

            //update
            Position = new Vector2(Owner.Position.X, Owner.Position.Y);

            // The handler is attached to each new body; the previous body was removed from the
            // simulator above.
            m_RigidBody.Collision += new EventHandler<CollisionEventArgs>(m_RigidBody_Collision);
        }
        #endregion


        #region update methods
        /// <summary>
        /// Does nothing until a body exists; with no polygon set, m_RigidBody is null here.
        /// </summary>
        public override void Update(GameTime gametime)
        {
            base.Update(gametime);

            if (m_RigidBody == null)
            {
                return;
            }

            m_IsUpdatingOwner = true;
            
            // Copies the simulated pose onto the owner, converted from meters to pixels.
            Owner.Transform = ConvertUnits.ToPixels(m_RigidBody.BodyMatrix);

            //hack for orienting the actor upright
            double goal = Owner.Rotation;
            // Rotation 0 gives goal 0.5, so the torque below is zero when upright; rotation pi/2
            // gives goal 1 and a torque of 0.5 * 500 = 250.
            goal += Math.PI / 2;
            goal /= Math.PI;


            // Fast spins get a torque of 20 times the angular velocity against them; otherwise a
            // tilted owner is pushed toward upright and its orientation shrinks by 2% per frame.
            if (Math.Abs(m_RigidBody.AngularVelocity) > 10)
            {
                    m_RigidBody.ApplyTorque(-1 * m_RigidBody.AngularVelocity * 20.0f);
            }
            else
            {
                if (Owner.Rotation != 0)
                {
                    m_RigidBody.ApplyTorque((float)(goal - 0.5) * 500);
                    m_RigidBody.Orientation *= 0.98f;
                }
            }

            //friction thing
            m_RigidBody.ApplyForce(-m_RigidBody.LinearVelocity * m_RigidBody.Mass);

            // After the drag force above, speed is capped at 20 except for actors named with Rain:
            // velocity (30, 40), length 50, becomes (12, 16).
            if (!Owner.Name.Contains("Rain"))
            {
                float speedlimit = 20.0f;
                if (m_RigidBody.LinearVelocity.Length() > speedlimit)
                {
                    Vector2 vel = m_RigidBody.LinearVelocity;
                    vel.Normalize();
                    vel *= speedlimit;
                    m_RigidBody.LinearVelocity = vel;
                }
            }

            if (Owner.Name.Contains("Cloud"))
            {
                // A new Random is created each frame; the jitter gives a unit-length push of 5
                // (none when both draws are zero) plus a small constant force of 0.3 in Y.
                Random r = new Random();
                Vector2 dir = new Vector2(r.Next(-100, 100), r.Next(-100, 100));
                if (dir != Vector2.Zero)
                {
                    dir.Normalize();
                }
                m_RigidBody.ApplyForce(dir * 5);
                // The push also adds a torque of 10 times its X part.
                m_RigidBody.ApplyTorque(dir.X * 10);
                m_RigidBody.ApplyForce(new Vector2(0, 0.3f));
            }

            // Cleared so later owner changes from elsewhere reach the body again.
            m_IsUpdatingOwner = false;
        }

        public override void OwnerUpdated()
        {
            if (m_IsUpdatingOwner)
            {
                return;
            }
            // The Transform setter also tries to build a body if none exists yet.
            Transform = Owner.Transform;
        }
        #endregion
        
        #region setter methods for different shapes
        public void SetPoint()
        {
            m_Type = ERigidBodyType.EPoint;

            CreateBodyFromProperties();
            
        }

        public void SetRect(BoundingBox box)
        {
            // Stores the box in meters and switches type, but only polygons get a body, so no
            // rectangle body is made.
            m_Box = ConvertUnits.ToMeters(box);
            m_Type = ERigidBodyType.ERect;

            CreateBodyFromProperties();
        }

        private void SetPolygon()
        {
            m_Type = ERigidBodyType.EPolygon;

            CreateBodyFromProperties();
        }
        #endregion



        #region collision handling
        void m_RigidBody_Collision(object sender, CollisionEventArgs e)
        {           
            // Only the first contact point is examined.
            Contact contact = e.Contacts[0];
            // The normal's sign depends on which side of the pair this body is: as Body2 a Y above
            // 0.5 counts as ground, as Body1 a Y below -0.5 does.
            if (e.Body2 == m_RigidBody && contact.Normal.Y > 0.5)
            {
                Owner.TouchedGroundLastFrame = true;
            }
            else if (e.Body1 == m_RigidBody && contact.Normal.Y < -0.5)
            {
                Owner.TouchedGroundLastFrame = true;
            }

            // Raindrop actors get a push along the contact normal at the contact point.
            if (Owner.Name.Contains("Raindrop"))
            {
                // make splash
                 m_RigidBody.ApplyForceAtLocalPoint(contact.Normal * 5, contact.Position);
            }

            // Whichever body in the pair is not this one becomes the event data.
            RigidBody other = e.Body1;
            if (m_RigidBody == other)
            {
                other = e.Body2;  
            }
            GameEvent ev = new GameEvent("collision", sender, other);
            Owner.HandleLocalEvent(ev, false);

            GameEvent evglobal = new GameEvent("globalcollision", sender, other);
            EventManager.Instance.SendEvent(evglobal);

            RigidBody senderBody = (RigidBody)sender;
            // A sender heavier than 0.3 ends the handler here; for lighter senders this body's
            // linear and angular velocity are zeroed.
            if (senderBody.Mass > 0.3)
            {
                return;
            }

            m_RigidBody.LinearVelocity = new Vector2();
            m_RigidBody.AngularVelocity = 0;
        }
        #endregion

        #region properties
        public float Mass
        {
            get
            {
                return m_Mass;
            }
            set
            {
                m_Mass = value;
                // Without a body the setter tries to build one; otherwise it changes the live
                // body's mass.
                if (m_RigidBody == null)
                {
                    CreateBodyFromProperties();
                }
                else
                {
                    m_RigidBody.Mass = m_Mass;
                }
            }
        }

        public ERigidBodyType Type
        {
            get
            {
                return m_Type;
            }
            set
            {
                //store state
                bool stuck = Stuck;
                // Stuck is read before the switch and reapplied after it, so a rebuilt shape keeps
                // the static flag.
                m_Type = value;

                //create proper shape
                switch (m_Type)
                {
                    case ERigidBodyType.EPoint:
                        SetPoint();
                        break;

                    case ERigidBodyType.ECircle:
                        break;

                    case ERigidBodyType.ERect:
                        // Uses the owner's box when there is an owner, else a 2x2x2 box about the
                        // origin, before conversion to meters.
                        if (Owner != null)
                        {
                            SetRect(Owner.BoundingBox);
                        }
                        else
                        {
                            BoundingBox bb = new BoundingBox(new Vector3(-1, -1, -1), new Vector3(1, 1, 1));
                            SetRect(bb);
                        }
                        break;

                    case ERigidBodyType.EPolygon:
                        SetPolygon();
                        break;
                }
                //restore state
                Stuck = stuck;
            }
        }

        public Vector2 Position
        {
            get
            {
                return ConvertUnits.ToPixels(m_Position);
            }
            set
            {
                m_Position = ConvertUnits.ToMeters(value);
                if (m_RigidBody == null)
                {
                    CreateBodyFromProperties();
                }
                else
                {
                    // Moves the live body directly.
                    m_RigidBody.Position = m_Position;
                }
            }
        }

        public Vector3 Position3
        {
            get
            {
                Vector2 p = Position;
                return new Vector3(p.X, p.Y, 0);
            }
            set
            {
                Position = new Vector2(value.X, value.Y);
            }
        }

        public Matrix Transform
        {
            get
            {
                // Without a body, the pose is rebuilt from the stored orientation and position
                // before conversion to pixels.
                return ConvertUnits.ToPixels(m_RigidBody == null ? Matrix.CreateRotationZ(m_Orientation) * Matrix.CreateTranslation(new Vector3(m_Position, 0)) : m_RigidBody.BodyMatrix);
            }
            set
            {
                // Goes through Position, so the translation's Z is dropped.
                Position3 = value.Translation;
                // Angle of the matrix's Right vector about Z; a Right of (0, 1) gives pi/2.
                m_Orientation = (float)Math.Atan2(value.Right.Y, value.Right.X);
                if (m_RigidBody == null)
                {
                    CreateBodyFromProperties();
                }
                else
                {
                    m_RigidBody.Orientation = m_Orientation;
                }
            }
        }

        public Vector2 Velocity
        {
            get
            {
                // Live body velocity when a body exists, else the stored value, in pixels.
                return ConvertUnits.ToPixels(m_RigidBody == null ? m_Velocity : m_RigidBody.LinearVelocity);
            }
            set
            {
                m_Velocity = ConvertUnits.ToMeters(value);
                if (m_RigidBody == null)
                {
                    CreateBodyFromProperties();
                }
                else
                {
                    m_RigidBody.LinearVelocity = m_Velocity;
                }
            }
        }

        public bool Stuck
        {
            get
            {
                return m_Stuck;
            }
            set
            {
                m_Stuck = value;
                if (m_RigidBody == null)
                {
                    CreateBodyFromProperties();
                }
                else
                {
                    m_RigidBody.IsStatic = m_Stuck;
                }
            }
        }

        public bool IgnoreGravity
        {
            get
            {
                return m_IgnoreGravity;
            }
            set
            {
                m_IgnoreGravity = value;
                if (m_RigidBody == null)
                {
                    CreateBodyFromProperties();
                }
                else
                {
                    m_RigidBody.IgnoreGravity = m_IgnoreGravity;
                }
            }
        }

        public int CollisionGroup
        {
            get
            {
                return m_CollisionGroup;
            }
            set
            {
                m_CollisionGroup = value;

                if (m_RigidBody == null)
                {
                    CreateBodyFromProperties();
                }
                else
                {
                    m_RigidBody.CollisionGroup = m_CollisionGroup;
                }
            }
        }

        public Vertices GetVertices()
        {
            // World-space vertices of the body, or an empty list when none exists.
            if (m_RigidBody != null)
                return m_RigidBody.Geometry.WorldVertices;
            else
                return new Vertices();
        }

        /// <summary>
        /// The file name of a polygon asset. The bounding box of the owning actor needs to be set before this function is called.
        /// </summary>
        [TypeConverter(typeof(PropertyContentConverter<PolygonAsset>))]
        public string PolygonAsset
        {
            get
            {
                return m_PolygonFilename;
            }
            set
            {
                m_PolygonFilename = value;
                // An empty name or missing owner leaves vertices and body as they are; the name is
                // still stored, and OnDeserialized reapplies a non-empty one.
                if (m_PolygonFilename == "")
                {
                    return;
                }

                if (Owner == null)
                {
                    return;
                }

                if (m_Vertices == null)
                {
                    m_Vertices = new Vertices();
                }

                m_Vertices.Clear();
                Vector2 boxSize = new Vector2();
                boxSize.X = Owner.BoundingBox.Max.X - Owner.BoundingBox.Min.X;
                boxSize.Y = Owner.BoundingBox.Max.Y - Owner.BoundingBox.Min.Y;
                List<Vector2> vertices = AssetManager.Instance.GetUnprocessedAsset<List<Vector2>, PolygonAsset>(m_PolygonFilename);
                vertices.Reverse();
                foreach (Vector2 point in vertices)
                {
                    Vector2 scaled = point;
                    // Points are fractions of the owner's box, centred with Y flipped: in a 100x50
                    // box, (0.25, 0.2) becomes (-25, 15) pixels before meter conversion.
                    scaled.X = point.X * boxSize.X - boxSize.X / 2;
                    scaled.Y = boxSize.Y - point.Y * boxSize.Y - boxSize.Y / 2;
                    m_Vertices.Add(ConvertUnits.ToMeters(scaled));
                }
                
                // With vertices, an owner and the polygon type, every guard in
                // CreateBodyFromProperties now passes and the body is replaced.
                SetPolygon();
            }
        }
        #endregion

        public override void HandleEvent(GameEvent ev)
        {
            if (ev.Name == "SetVelocity")
            {
                // Data must be a Vector2 and a body must exist; the vector is applied as a force,
                // not assigned.
                Vector2 val = (Vector2)ev.Data;

                m_RigidBody.ApplyForce(val);
                // A force against the current X velocity sends Mirror to the owner, which
                // Graphics2DComponent answers by toggling Mirrored.
                if (Velocity.X * val.X < 0)
                {
                    // send mirror message
                    GameEvent evm = new GameEvent("Mirror", this, val);
                    Owner.HandleLocalEvent(evm, true);
                }

                // A positive Y force clears the ground flag.
                if (val.Y > 0)
                {
                    Owner.TouchedGroundLastFrame = false;
                }
            }
        }

        public void OnDeserialized()
        {
      
            // Stuck is captured and reapplied around the replay, as in the Type setter.
            bool stuck = Stuck;
            if (m_PolygonFilename != null && m_PolygonFilename != "")
            {
                PolygonAsset= m_PolygonFilename;
            }

            // Reassigning the stored type reruns its shape setup.
            Type = m_Type;

            Stuck = stuck;

            // Final build attempt from all restored fields; it returns early unless a polygon,
            // vertices and owner are present.
            CreateBodyFromProperties();
        }
    }
}
