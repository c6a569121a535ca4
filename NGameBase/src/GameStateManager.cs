using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace NGameBase
{
    /// <summary>
    /// this manages the game state. the game states update in order that this maintains.
    /// 
    /// logic could be: game states are kept in FIFO container. they can block the game state following it. thats it!
    /// this could of course also be used when the game state is about to be destroyed. say you want to display a confirmation ("are you sure youre going to exit?")
    /// </summary>
    public class GameStateManager : Singleton<GameStateManager>
    {
        public LinkedList<GameState> ActiveGameStates
        {
            get { return m_ActiveGameStates; }
            set { m_ActiveGameStates = value; }
        }
        private LinkedList<GameState> m_ActiveGameStates;

        private GameStateManager() {
            m_ActiveGameStates = new LinkedList<GameState>();
        }

        /// <summary>
        /// update the states from the top down. stop updating when a state blocks.
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            // Exit only asks the game to close. The loop below then runs over an empty list, which
            // does nothing.
            if (ActiveGameStates.Count == 0)
            {
                Singleton<NGameBase.Managers.DataManager>.Instance.Game.Exit();
            }

            // The first node is the top of the stack, since PushState adds at the front. States
            // below a blocking state get no update. A copy is walked, so a state may push or pop.
            foreach(GameState state in ActiveGameStates.ToList())
            {
                state.Update(gameTime);
                if (state.BlocksUpdate)
                {
                    break;
                }
            }

            // Sound updates even when every state blocks.
            Singleton<NGameBase.Managers.SoundManager>.Instance.Update(gameTime);
        }

        /// <summary>
        /// draw the states to the rendertarget. starts from the lowest blocking game state
        /// and moves up.
        /// </summary>
        /// <param name="gameTime"></param>
        public void Draw(GameTime gameTime)
        {
            if (ActiveGameStates.Count == 0)
            {
                Singleton<NGameBase.Managers.DataManager>.Instance.Game.Exit();
            }

            // The list is collected top-down as far as the first state that blocks drawing. It is
            // then reversed so lower states draw first and the top state draws last, on top.
            List<GameState> statesToDraw = new List<GameState>();
            foreach (GameState state in ActiveGameStates)
            {
                statesToDraw.Add(state);
                if (state.BlocksDraw)
                {
                    break;
                }
            }
            // reverse
            statesToDraw.Reverse();
            foreach(GameState state in statesToDraw)
            {
                state.Draw(gameTime);
            }
        }

        public void PushState(GameState state)
        {
            ActiveGameStates.AddFirst(state);
        }

        public void PopState()
        {
            // Throws if the stack is empty. The state that is uncovered gets OnActivate, but a
            // pushed state gets no such call.
            ActiveGameStates.RemoveFirst();
            if (ActiveGameStates.Count > 0)
            {
                ActiveGameStates.First.Value.OnActivate();
            }
        }

        public void PopAllStates()
        {
            // An empty stack makes the next Update or Draw call Game.Exit.
            m_ActiveGameStates.Clear();
        }
    }
}
