/*
 * Moves the owning actor by the movement direction times speed whenever an event it listens for
 * arrives, and does nothing per frame. Setting OnMove unregisters the old event name, stores the
 * new one and registers it.
 */
using System;
using Microsoft.Xna.Framework;
using NGameBase.AssetUtilities;
using NGameBase.Managers;


namespace NGameBase.Actors
{
	[Serializable]
	public class MovementComponent : ActorComponent
	{
		private int m_Speed;
		private Vector3 m_MovementVector;

		private string m_OnMove;

		public MovementComponent()
		{
			m_OnMove = "";
		}

		#region Properties

		public int Speed
		{
			get { return m_Speed; }
			set { m_Speed = value; }
		}

		public Vector3 MovementDirection
		{
			get { return m_MovementVector; }
			set { m_MovementVector = value; }
		}

		public string OnMove
		{
			get { return m_OnMove; }
			set
			{
				Singleton<EventManager>.Instance.UnregisterListener(m_OnMove, this);
				m_OnMove = value;
				Singleton<EventManager>.Instance.RegisterListener(m_OnMove, this);
			}
		}

		#endregion

		public override void HandleEvent(GameEvent ev)
		{
			base.HandleEvent(ev);

			// Direction (1,0,0) with speed 5 moves the owner by (5,0,0) for each handled event,
			// whatever the event's name.
			Owner.Move(m_MovementVector * m_Speed);
		}

		public override void Update(GameTime gametime)
		{
		}
	}
}
