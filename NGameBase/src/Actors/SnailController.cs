using System;
using System.Linq;
using NGameBase.Managers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;

namespace NGameBase.Actors
{
    public class SnailController : ControllerComponent
    {
        private const int num_lines = 8;

        // speed max in both dimensions (left/right)
        private int m_Speed;
        public int Speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }
        // different from normal speed. add this when z is pressed and update
        private int m_JumpSpeed;
        public int JumpSpeed
        {
            get { return m_JumpSpeed; }
            set { m_JumpSpeed = value; }
        }

        private int m_RunJumpBoost;
        public int RunJumpBoost
        {
            get { return m_RunJumpBoost; }
            set { m_RunJumpBoost = value; }
        }

        private VertexPositionColor[] m_LineList;
        private VertexBuffer m_VertexBuffer;
        private BasicEffect basicEffect;

        public SnailController()
        {
            Speed = 50;
            JumpSpeed = 0;
            RunJumpBoost = 5;
        }

        /// <summary>
        /// translates movement to somthing the actor can use. 
        /// (movement * speed - stuff the actor cant manage = f(movement, speed, actor))
        /// 
        /// special ability should be taken care of somewhere else.
        /// </summary>
        /// <param name="movement">x is movement to the right, y is up (scale = +-1)</param>
        public override void OnDigitalMove(Vector2 movement)
        {
            Vector2 vel = new Vector2();
            vel.X = movement.X * Speed;
            vel.Y = movement.Y * JumpSpeed + Math.Abs(movement.X) * RunJumpBoost;
            if (vel.LengthSquared() > 0)
            {
                // send event to change velocity

                GameEvent ev = new GameEvent("SetVelocity", this, vel);
                Owner.HandleLocalEvent(ev, false);
            }
        }

        /// <summary>
        /// translates analog movement to somthing the actor can use
        /// </summary>
        /// <param name="movement_vector">normalized analog movement value</param>
        public override void OnAnalogMove(Vector2 movement_vector)
        {
        }

        public override void Draw(GameTime gametime)
        {

        }

    }
}
