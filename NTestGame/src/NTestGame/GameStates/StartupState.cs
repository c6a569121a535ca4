/*
 * Placeholder first state: on its first Update it removes itself and pushes the main menu, and it
 * draws nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NGameBase.Managers;
using NGameBase;

namespace NTestGame.GameStates
{
    public class StartupState: GameState
    {
        public StartupState()
        {
            BlocksUpdate = true;
            BlocksDraw = true;
        }

        public override void Update(GameTime time)
        {
            // Pop this state off the stack.
            Singleton<GameStateManager>.Instance.PopState();
            // Popping before pushing leaves the menu in its place rather than above it.
            Singleton<GameStateManager>.Instance.PushState(new MenuState());
        }

        public override void Draw(GameTime time)
        {
            
        }
    }
}
