using System;
using NGameBase.Graphics;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;
using FarseerGames.FarseerXNAPhysics;
using NGameBase.Managers;
using NGameBase.AssetUtilities;
using FarseerGames.FarseerXNAPhysics.Dynamics;

namespace NGameBase.Actors
{
    /// <summary>
    /// Turns digital input into velocity events and attaches a fixed spring to a physics body found
    /// below the owner.
    /// </summary>
    public class BeeController : ControllerComponent
    {
        // vertex cloud for plate xna geometry drawing mode
        private VertexPositionColor[] m_LineList;

        // VertexBuffer used to hold plate xna vertices
        private VertexBuffer m_VertexBuffer;

        // Basic Effect for drawing lines
        private BasicEffect basicEffect;    

        // How many lines to draw
        private const int num_lines = 8;

        public BeeController()
            : base()
        {
            Speed = 100;
        }

        private EColor m_Color;
        private int m_Speed;
        private FixedSpring m_DragSpring;

        // Current bee color
        public EColor Color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        // Bee speed
        public int Speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }

        /// <summary>
        /// Connect is its first ability since there are only two possible to connect
        /// with the dummy xbox controller.
        /// </summary>
        [XmlIgnore()]
        public string FirstAbility
        {
            get { return "Connect"; }
        }

        /// <summary>
        /// Release is its second ability since there are only two possible to connect
        /// with the dummy xbox controller.
        /// </summary>
        [XmlIgnore()]
        public string SecondAbility
        {
            get { return "Release"; }
        }

        /// <summary>
        /// Set the margin to move. Ie -500,500 => move 500 units to the left. 500, -500 => move 500 units to the right.
        /// </summary>
        /// <param name="movement"></param>
        public override void OnDigitalMove(Vector2 movement)
        {
            Vector2 movement_vector = new Vector2();

            // Use digital, therefor normal input code is unnecesary and would introduce inconsistencies due
            // to the different scales of xbox inputs and keyboard inputs.
            movement_vector.X = movement.X * Speed;
            movement_vector.Y = movement.Y * Speed;

            // A zero vector sends no event, so releasing input does not set the velocity to zero.
            if (movement_vector.LengthSquared() > 0)
            {
                // The actual absolute movement defined by the speed but still relative to the object
                // ie, relative the game
                GameEvent ev = new GameEvent("SetVelocity", this, movement_vector);
                // The velocity is sent as an event to the owner rather than set directly on a
                // body.
                Owner.HandleLocalEvent(ev, false);
            }
        }

        /// <summary>
        /// Stub
        /// </summary>
        /// <param name="movement_vector"></param>
        public override void OnAnalogMove(Vector2 movement_vector)
        {
        }

        /// <summary>
        /// This toggles the magnet spring on and off. It attaches to the first "found" body below the player icon,
        /// and if the players drag away, the spring maintains its length max, which means no jerking movements
        /// </summary>
        /// <param name="ability"></param>
        public override void OnSpecialAbility(ControllerComponent.SpecialAbility ability)
        {
            if (ability == SpecialAbility.FirstAbility)
            {
                // The previous spring is removed first so only one spring exists at a time. The
                // first call passes null here.
                Singleton<PhysicsManager>.Instance.PhysicsSimulator.RemoveSpring(m_DragSpring);

                // Create new fixed spring
                Vector2 position = ConvertUnits.ToMeters(new Vector2(Owner.Position.X, Owner.Position.Y));
                Vector2 point_below = position;
                // Probes a point 600 pixels below the owner, converted to metres, for a body.
                point_below.Y -= ConvertUnits.ToMeters(600);
                CollisionPoint result = Singleton<PhysicsManager>.Instance.PhysicsSimulator.CollidePoint(point_below);
                if (result.IsCollison)
                {
                    // The anchor is the probe point in the body's local coordinates, and the
                    // constants 5.0f are spring and damping values. The fixed end is then moved to
                    // the owner.
                    m_DragSpring = new FixedSpring(result.RigidBody, result.RigidBody.GetLocalPosition(point_below), point_below, 5.0f, 5.0f);
                    Singleton<PhysicsManager>.Instance.PhysicsSimulator.AddSpring(m_DragSpring);
                    // If nothing is hit, the field still refers to the removed spring, and Update
                    // keeps moving that spring.
                    m_DragSpring.Position = position;
                }
            }
        }

        /// <summary>
        /// Update spring position so that the player moves along with it and not rotate about the
        /// original position
        /// </summary>
        /// <param name="gametime"></param>
        public override void Update(GameTime gametime)
        {
            base.Update(gametime);

            if (m_DragSpring != null)
            {
                Vector2 position = ConvertUnits.ToMeters(new Vector2(Owner.Position.X, Owner.Position.Y));
                // The fixed end follows the owner every frame, so the grabbed body is pulled along
                // with it.
                m_DragSpring.Position = position;
            }
        }

        /// <summary>
        /// Stub
        /// </summary>
        /// <param name="gametime"></param>
        public override void Draw(GameTime gametime)
        {
        }

        /// <summary>
        /// Render a line a certain color in the world coordinates of the active camera.
        /// </summary>
        /// <param name="vertex1"></param>
        /// <param name="vertex2"></param>
        /// <param name="color"></param>
        public void RenderLine(Vector2 vertex1, Vector2 vertex2, Color color)
        {
            // Transform world coordinates of line to screen coordinates, defined by the camera
            Vector2 screen_point1 = Singleton<CameraManager>.Instance.ActiveCamera.TransformWorldToScreen(vertex1);
            Vector2 screen_point2 = Singleton<CameraManager>.Instance.ActiveCamera.TransformWorldToScreen(vertex2);

            // The line list, its buffer and the effect are made on the first call
            if (m_VertexBuffer == null)
            {
                m_LineList = new VertexPositionColor[num_lines * 2];
                m_VertexBuffer = new VertexBuffer(Singleton<GraphicsManager>.Instance.Device, typeof(VertexPositionColor), m_LineList.Length, BufferUsage.WriteOnly);
                basicEffect = new BasicEffect(Singleton<GraphicsManager>.Instance.Device);
            }

            // Fill in the two end points of the line
            int i = 0;
            // Only the first two entries are rewritten, but the draw call below uses
            // m_LineList.Length / 2 lines, so any other entries are drawn as well.
            m_LineList[i++] = new VertexPositionColor(new Vector3(screen_point1.X, screen_point1.Y, 0), color);
            m_LineList[i++] = new VertexPositionColor(new Vector3(screen_point2.X, screen_point2.Y, 0), color);

            // Copy cloud of points to video memory
            m_VertexBuffer.SetData<VertexPositionColor>(m_LineList);
            

            // Tell the GPU where to find the vertices; the buffer carries their declaration
            Singleton<GraphicsManager>.Instance.Device.SetVertexBuffer(m_VertexBuffer);

            // Use a basic shader for line drawing
            basicEffect.DiffuseColor = color.ToVector3();

            float aspect = Singleton<GraphicsManager>.Instance.m_Aspect;
            float width = Singleton<GraphicsManager>.Instance.WindowWidth;
            float height = Singleton<GraphicsManager>.Instance.WindowHeight;

            // Setup parameters for shader
            basicEffect.View = Matrix.CreateLookAt(new Vector3(width/aspect/2, height /2, -2.0f), new Vector3(width /aspect/ 2, height / 2, 0.0f), -Vector3.Up);
            // Orthographic projection sized to the window in screen units, with an aspect-adjusted
            // width, so screen-space points map directly.
            basicEffect.Projection = Matrix.CreateOrthographic(width / aspect,height, width/height, 100.0f);

            // Use the effect
            try
            {
                foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    Singleton<GraphicsManager>.Instance.Device.DrawPrimitives(PrimitiveType.LineList, 0, m_LineList.Length / 2);
                }
            }
            catch (NullReferenceException)
            {
                Singleton<Logger>.Instance.Log(".");
            }
        }
    }
}
