using System;
using System.Linq;
using NGameBase.Managers;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace NGameBase.Actors
{
    public class ElephantController : ControllerComponent
    {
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

        [XmlIgnore]
        public string FirstAbility
        {
            get { return "Push"; }
        }

        [XmlIgnore]
        public string SecondAbility
        {
            get { return "Spruta Vatten"; }
        }

        public ElephantController() 
        {
            // RunJumpBoost stays 0 here, so walking gives no upward push unless it is set from
            // data.
            Speed = 100;
            JumpSpeed = 50;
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
            // A horizontal input of either direction adds RunJumpBoost upward. Moving sideways
            // with no jump gives Y equal to RunJumpBoost.
            vel.Y = movement.Y * JumpSpeed + Math.Abs(movement.X) * RunJumpBoost;
            // A zero vector sends no event, so releasing input does not stop the actor through
            // this path.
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

        /// <summary>
        /// translates special ability to somthing the actor can use
        /// </summary>
        /// <param name="ability">special ability enum</param>
        public override void OnSpecialAbility(SpecialAbility ability)
        {
            switch (ability)
            {
                case SpecialAbility.ENone:
                    break;
            }
        }

        public override void Draw(GameTime gametime)
        {

        }
    }
}
