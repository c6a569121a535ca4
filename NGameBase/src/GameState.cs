/*
 * Abstract base for a game state, with draw and update hooks, an empty activation hook and two
 * flags, false by default, that block drawing and updating.
 */
using Microsoft.Xna.Framework;


namespace NGameBase
{
	public abstract class GameState
	{
		private bool m_BlocksDraw = false;
		private bool m_BlocksUpdate = false;

		public bool BlocksDraw
		{
			get { return m_BlocksDraw; }
			set { m_BlocksDraw = value; }
		}
		public bool BlocksUpdate
		{
			get { return m_BlocksUpdate; }
			set { m_BlocksUpdate = value; }
		}

		public abstract void Draw(GameTime time);
		public abstract void Update(GameTime time);

		public virtual void OnActivate() { }
	}
}
