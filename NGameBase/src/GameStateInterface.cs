/*
 * Contract for a game state that can be drawn and updated with game time.
 */
using Microsoft.Xna.Framework;

namespace NGameBase
{
    interface GameStateInterface
    {
        void Draw(GameTime time);
        void Update(GameTime time);
    }
}
