using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using NGameBase.Managers;
using Microsoft.Xna.Framework.Graphics;
using NGameBase.AssetUtilities;
using Microsoft.Xna.Framework.Input;
using NGameBase.Actors;
using NGameBase;

namespace NTestGame.GameStates
{
    public class CreditsState : GameState
    {
        /// <summary>
        /// One entry per screen row, drawn in list order.
        /// </summary>
        List<String> m_CreditsTexts;

        public CreditsState()
        {
            BlocksUpdate = true;
            BlocksDraw = false;

            m_SpriteBatch = new SpriteBatch(Singleton<GraphicsManager>.Instance.Device);
            m_CreditsLogo = Singleton<AssetManager>.Instance.GetAsset<Basic2DTexture, Texture2D>("Credits");
            m_Background = Singleton<AssetManager>.Instance.GetAsset<Basic2DTexture, Texture2D>("SmallBackground");

            m_CreditsTexts = new List<string>();

            m_CreditsTexts.Add("Project Lead");
            m_CreditsTexts.Add("Alex 'Nova' Berg");
            m_CreditsTexts.Add("");
            m_CreditsTexts.Add("(Last-minute :D) Design:");
            m_CreditsTexts.Add("Alex 'Nova' Berg");
            m_CreditsTexts.Add("Maria 'Pixel' Lund");
            m_CreditsTexts.Add("Oskar 'Orbit' Dahl");
            m_CreditsTexts.Add("Erik 'Ember' Holm");
            m_CreditsTexts.Add("");
            m_CreditsTexts.Add("Programming:");
            m_CreditsTexts.Add("Alex 'Nova' Berg");
            m_CreditsTexts.Add("Oskar 'Orbit' Dahl");
            m_CreditsTexts.Add("Erik 'Ember' Holm");
            m_CreditsTexts.Add("Jonas 'Quill' Strand");
            m_CreditsTexts.Add("Maria 'Pixel' Lund");
            m_CreditsTexts.Add("Filip 'Spark' Holm");
            m_CreditsTexts.Add("");
            m_CreditsTexts.Add("Art:");m_CreditsTexts.Add("Maria 'Pixel' Lund");
            m_CreditsTexts.Add("");
            m_CreditsTexts.Add("Sound:");
            m_CreditsTexts.Add("Maria 'Pixel' Lund");
            m_CreditsTexts.Add("Alex 'Nova' Berg");
            m_CreditsTexts.Add("Oskar 'Orbit' Dahl");
            m_CreditsTexts.Add("");
            m_CreditsTexts.Add("Music:");
            m_CreditsTexts.Add("Karl 'Tempo' Ek");
            m_CreditsTexts.Add("");
            m_CreditsTexts.Add("Thanks to:");
            m_CreditsTexts.Add("Sara Viklund");

            m_CreditsTexts.Add("www.thanks-site.example");
            m_CreditsTexts.Add("www.creamundo.com/index.php?lang=en");

          
            
            // The first line starts at the lower edge of the visible band, which is exclusive, so
            // the list scrolls in from below.
            m_currh = 500;
        }
        SpriteBatch m_SpriteBatch;
        Texture2D m_CreditsLogo;
        Texture2D m_Background;
        float m_currh;
        public override void Draw(GameTime time)
        {
            // With BackToFront, the backdrop at depth 1 goes behind the logo at 0.5, which goes
            // behind the text at 0.
            m_SpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
            m_SpriteBatch.Draw(m_Background, new Rectangle(0,0, 800, 600), null, Color.White, 0, new Vector2(0), SpriteEffects.None, 1f);
            m_SpriteBatch.Draw(m_CreditsLogo, new Vector2(50, 250), null, Color.White, 0, new Vector2(0), 0.3f, SpriteEffects.None, 0.5f);

            SpriteFont font = Singleton<AssetManager>.Instance.GetAsset<FontAsset, SpriteFont>("AltamonteNF");
            for (int i = 0; i < m_CreditsTexts.Count; i++)
            {
                String text = m_CreditsTexts[i];
                float lineY = i * 50 + m_currh;
                // Lines outside the 75 to 500 band, both ends excluded, are skipped, so they
                // appear and vanish at those heights rather than at the screen edge.
                if (lineY > 75 && lineY < 500)
                {
                    m_SpriteBatch.DrawString(font, text, new Vector2(250, lineY), Color.Pink, 0, new Vector2(0), 0.3f, SpriteEffects.None, 0f);
                }
            }

            m_SpriteBatch.End();
        }

        public override void Update(GameTime time)
        {

            // Scrolls 75 pixels per second of game time; at 60 fps that is 1.25 pixels a frame.
            m_currh -= (float)time.ElapsedGameTime.TotalSeconds * 75;
            // With the 32 entries listed, this fires below -1450, when the last line (i = 31) sits
            // at y = 100. Resetting to 600 puts the first line below the band, so it reappears
            // after about 1.3 seconds at 75 pixels per second.
            if (m_currh < (-m_CreditsTexts.Count * 50 + 150))
            {
                m_currh = 600;
            }

            if (Singleton<InputManager>.Instance.GetToggledState("MenuOk") ||
                        Singleton<InputManager>.Instance.GetToggledState("MenuEscape"))
            {
                Singleton<GameStateManager>.Instance.PopState();
                // The batch is disposed together with the pop, so this instance must not be drawn
                // again afterwards.
                m_SpriteBatch.Dispose();
            }
        }
    }
}
