/*
 * Win screen for the color that passed the score limit. The constructor picks the matching win
 * image and loads a background. Draw shows the background stretched over the window with the win
 * image in front. Update waits for escape or the Ok button, then clears the whole state stack and
 * starts over at the menu.
 */
using Microsoft.Xna.Framework;
using NGameBase.Managers;
using Microsoft.Xna.Framework.Graphics;
using NGameBase.AssetUtilities;
using Microsoft.Xna.Framework.Input;
using NGameBase;

namespace NTestGame.GameStates
{
    public class GameOverState : GameState
    {
        public GameOverState(EColor color)
        {
            BlocksUpdate = true;
            BlocksDraw = false;

            m_SpriteBatch = new SpriteBatch(Singleton<GraphicsManager>.Instance.Device);

            // Only pink, yellow and white have an image; any other color leaves m_WinTexture null.
            if (color == EColor.EPink)
            {
                m_WinTexture = Singleton<AssetManager>.Instance.GetAsset<Basic2DTexture, Texture2D>("PinkWins");
            }
            else if (color == EColor.EYellow)
            {
                m_WinTexture = Singleton<AssetManager>.Instance.GetAsset<Basic2DTexture, Texture2D>("YellowWins");
            }
            else if (color == EColor.EWhite)
            {
                m_WinTexture = Singleton<AssetManager>.Instance.GetAsset<Basic2DTexture, Texture2D>("WhiteWins");
            }

            m_BgTexture = Singleton<AssetManager>.Instance.GetAsset<Basic2DTexture, Texture2D>("GameOverBackground");
        }

        Texture2D m_WinTexture;
        Texture2D m_BgTexture;
        SpriteBatch m_SpriteBatch;

        public override void Draw(GameTime time)
        {
            m_SpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);

            Rectangle bg_rect = new Rectangle(0, 0, Singleton<GraphicsManager>.Instance.WindowWidth, Singleton<GraphicsManager>.Instance.WindowHeight);
            // Depth 0.2 against 0.1 for the win image: with BackToFront sorting the background is
            // drawn first and stays behind.
            m_SpriteBatch.Draw(m_BgTexture, bg_rect , null, Color.White, 0f, new Vector2(0), SpriteEffects.None, 0.2f);

            float scale = 0.2f;

            int x = (int)(Singleton<GraphicsManager>.Instance.WindowWidth * scale);
            int width = (int)(Singleton<GraphicsManager>.Instance.WindowWidth - Singleton<GraphicsManager>.Instance.WindowWidth * scale);
            int y = (int)(Singleton<GraphicsManager>.Instance.WindowHeight * scale);
            int height = (int)(Singleton<GraphicsManager>.Instance.WindowHeight - Singleton<GraphicsManager>.Instance.WindowHeight * scale);

            Vector2 size = new Vector2(Singleton<GraphicsManager>.Instance.WindowWidth / 2, Singleton<GraphicsManager>.Instance.WindowHeight / 2);

            
            Vector2 pos = new Vector2(0f, 50f);
            Rectangle rect = new Rectangle(x, y, width, height);
            

            // Drawn at 70% of its size, 50 pixels from the top and flush with the left edge,
            // whatever the window size.
            m_SpriteBatch.Draw(m_WinTexture, pos, null, Color.White, 0f, new Vector2(0), 0.7f, SpriteEffects.None, 0.1f);

            m_SpriteBatch.End();

        }

        public override void Update(GameTime time)
        {
            if (Singleton<InputManager>.Instance.GetToggledState("MenuEscape") ||
                Singleton<InputManager>.Instance.DoesPlayerPressButton(ESpecialGameButtons.Ok))
            {
                // Popping everything first removes the finished game and any states beneath it, so
                // the new menu becomes the only state on the stack.
                Singleton<GameStateManager>.Instance.PopAllStates();
                Singleton<GameStateManager>.Instance.PushState(new MenuState());
            }
        }
    }
}
