/*
 * Owns one physics simulator, created with gravity pointing toward negative Y, and advances it by
 * each frame's elapsed time. Its gravity, iteration count, allowed penetration and bias factor are
 * exposed as pass-through properties.
 */
using FarseerGames.FarseerXNAPhysics;
using Microsoft.Xna.Framework;


namespace NGameBase.Managers
{
	public class PhysicsManager : Singleton<PhysicsManager>
	{
		private PhysicsSimulator m_PhysicsSimulator;

		PhysicsManager()
		{
			// Negative Y is down on screen, because Camera flips Y when mapping to pixels.
			m_PhysicsSimulator = new PhysicsSimulator(new Vector2(0.0f, -10.182f));
		}

		public void Update(GameTime gametime)
		{
			// Steps the whole elapsed time; a 16 ms frame steps 0.016 s.
			m_PhysicsSimulator.Update((float)gametime.ElapsedGameTime.TotalSeconds);
		}

		public PhysicsSimulator PhysicsSimulator
		{
			get { return m_PhysicsSimulator; }
		}

		public Vector2 Gravity
		{
			get { return m_PhysicsSimulator.Gravity; }
			set { m_PhysicsSimulator.Gravity = value; }
		}

		public int IterationsPerCollision
		{
			get { return m_PhysicsSimulator.Iterations; }
			set { m_PhysicsSimulator.Iterations = value; }
		}

		public float AllowedCollisionPenetration
		{
			get { return m_PhysicsSimulator.AllowedPenetration; }
			set { m_PhysicsSimulator.AllowedPenetration = value; }
		}

		public float ImpulseBiasFactor
		{
			get { return m_PhysicsSimulator.BiasFactor; }
			set { m_PhysicsSimulator.BiasFactor = value; }
		}

		internal void Initialize()
		{
		}
	}
}
