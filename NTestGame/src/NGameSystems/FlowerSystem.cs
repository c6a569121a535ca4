/*
 * Keeps a running score per flower color and draws it as a HUD. Initialize subscribes to
 * "FlowerScore" events and seeds pink, yellow and white at zero. HandleEvent adds each scoring
 * flower's size to its color's total, and Update ends the game once a total passes 300. Render
 * draws a small backdrop with the totals over it. ShutDown undoes the subscription and frees the
 * sprite batch, so it must follow Initialize.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NGameBase.Managers;
using NGameBase;
using NGameBase.AssetUtilities;
using NGameBase.Graphics;
using NGameBase.Actors;
using NTestGame;
using NTestGame.GameStates;



namespace NGameSystems
{
    public class FlowerSystem : IRenderSystem, IEventListener
    {
        /// <summary>
        /// Totals per color; only the three colors seeded in Initialize have entries.
        /// </summary>
        Dictionary<EColor, int> m_PointMap;
        private SpriteBatch m_SpriteBatch;
        public override Boolean Initialize()
        {
            base.Initialize();
            Singleton<EventManager>.Instance.RegisterListener("FlowerScore", this);
            m_SpriteBatch = new SpriteBatch(Singleton<GraphicsManager>.Instance.Device);
            m_PointMap = new Dictionary<EColor, int>();
            m_PointMap[EColor.EPink] = 0;
            m_PointMap[EColor.EYellow] = 0;
            m_PointMap[EColor.EWhite] = 0;
            return true;
        }
        public override void Update(GameTime gametime)
        {
            foreach (KeyValuePair<EColor, int> item in m_PointMap)
            {
                // Strictly greater, so a total of exactly 300 does not end the game. The break
                // stops a second color over the limit in the same pass from pushing a second
                // GameOverState; the winner is the first such entry the dictionary yields.
                if (item.Value > 300)
                {
                    Singleton<GameStateManager>.Instance.PushState(new GameOverState(item.Key));
                    break;
                }
            }
        }

        public override Boolean ShutDown()
        {
            Singleton<EventManager>.Instance.UnregisterListener("FlowerScore", this);
            m_SpriteBatch.Dispose();
            return true;
        }

        public override Boolean LoadLevel()
        {
            return true;
        }

        public override Boolean UnloadLevel()
        {
            return true;
        }

        #region IEventListener Members

        public void HandleEvent(GameEvent gameevent)
        {
            if (gameevent.Name == "FlowerScore")
            {
                FlowerComponent flower = (FlowerComponent)gameevent.Sender;
                // Flowers of size 0 or 1 score nothing; a size-1 pink flower leaves the pink total
                // unchanged.
                if (flower.Size <= 1)
                {
                    return;
                }

                // Example: pink at 295 plus a size-7 flower gives 302, which the next Update sees
                // as over 300 and turns into a pink win.
                m_PointMap[flower.Color] += flower.Size;
            }
        }

        #endregion


        #region IRenderSystem Members

        public override void Render(GameTime gametime)
        {
            // BackToFront draws higher layer depths first, so the backdrop at depth 1.0 lands
            // behind the score text, which these DrawString calls place at depth 0.
            m_SpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);

            Vector2 scale = new Vector2(Singleton<GraphicsManager>.Instance.m_Aspect, 1.0f);
            Sprite sprite = new Sprite();

            sprite.Position = new Vector2(10, 30);
            sprite.Texture = Singleton<AssetManager>.Instance.GetAsset<Basic2DTexture, Texture2D>("SmallBackground");
            sprite.Scale = 0.4f;

            sprite.SrcRect.Width = sprite.Texture.Width;
            sprite.SrcRect.Height = sprite.Texture.Height;

            Camera cam = Singleton<CameraManager>.Instance.ActiveCamera;

            Vector2 position = sprite.Position + new Vector2(sprite.RotationCenter.X, -sprite.RotationCenter.Y);

            SpriteEffects spriteEffect = SpriteEffects.None;
            m_SpriteBatch.Draw(sprite.Texture, sprite.Position, sprite.SrcRect, Color.White, sprite.Rotation, sprite.RotationCenter, sprite.Scale, spriteEffect, 1.0f);


            SpriteFont font = Singleton<AssetManager>.Instance.GetAsset<FontAsset, SpriteFont>("Verdana");
            int x = 50;
            String pink = "Pink: " + m_PointMap[EColor.EPink].ToString();
            Vector2 pinkpos = new Vector2(x, 50);
            m_SpriteBatch.DrawString(font, pink, pinkpos, Color.Black);

            String yellow = "Yellow: " + m_PointMap[EColor.EYellow].ToString();
            Vector2 yellowpos = new Vector2(x, 70);
            m_SpriteBatch.DrawString(font, yellow, yellowpos, Color.Black);


            // The white score is shown only when some player plays white; it is drawn once per
            // such player, at the same spot.
            foreach(Player p in Singleton<DataManager>.Instance.Players)
            {
                if (p.Color == EColor.EWhite)
                {
                    String white = "White: " + m_PointMap[EColor.EWhite].ToString();
                    Vector2 whitepos = new Vector2(x, 90);
                    m_SpriteBatch.DrawString(font, white, whitepos, Color.Black);
                }
            }


            m_SpriteBatch.End();
        }

        #endregion
    }
}
