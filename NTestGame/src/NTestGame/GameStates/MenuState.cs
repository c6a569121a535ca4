/*
 * Shows the title menu and turns menu input into changes to the state stack. The constructor loads
 * the art, the level order list and the option list. Draw renders the options each frame from
 * m_CurrentOptionIndex and m_CurrentLevelIndex, and Update either moves those two indices or acts
 * on the highlighted option. Options are matched by their text, so the strings added in the
 * constructor, the "Level" checks in Draw and Update, and the switch cases must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using NGameBase;
using NGameBase.Managers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using NGameBase.AssetUtilities;
using Microsoft.Xna.Framework.Content;

namespace NTestGame.GameStates
{
    public class MenuState : GameState
    {
        private Texture2D m_Background;
        private Texture2D m_Arrow;
        private SpriteBatch m_SpriteBatch;
        /// <summary>
        /// Option order sets both the on-screen order and the index order that Update steps
        /// through.
        /// </summary>
        private List<string> m_MenuOptions;
        private int m_CurrentOptionIndex;
        private List<string> m_LevelNames;
        private int m_CurrentLevelIndex;
        private string m_GamePath;

        private TimeSpan m_LastBlinkTime;
        private TimeSpan m_BlinkInterval1;
        private TimeSpan m_BlinkInterval2;

		public MenuState()
		{
            BlocksUpdate = true;
            BlocksDraw = false;

            // Runs on each construction, including the fresh MenuState pushed beneath a started
            // game and the one TutorialState pushes when it ends.
            Singleton<SoundManager>.Instance.PlayMusic("mus_menu");

            m_MenuOptions = new List<string>();
            m_MenuOptions.Add("Start");
            m_MenuOptions.Add("Level");
            m_MenuOptions.Add("Tutorial");
            m_MenuOptions.Add("Fullscreen");
            m_MenuOptions.Add("Credits");
            m_MenuOptions.Add("Quit");
            m_CurrentOptionIndex = 0;

            m_Background = Singleton<AssetManager>.Instance.GetAsset<Basic2DTexture, Texture2D>("Background_IntroNew");
            m_Arrow = Singleton<AssetManager>.Instance.GetAsset<Basic2DTexture, Texture2D>("Arrow");
            // This folder string is joined to file names by plain concatenation, here and in
            // Update, so it has to end with its own separator.
            m_GamePath = Singleton<AssetManager>.Instance.GetAssetFolder<GameAsset>(true);

            // The level list must hold at least one name, because Draw indexes it with
            // m_CurrentLevelIndex on every frame starting from 0, and an empty list throws there.
            m_LevelNames = Singleton<SerializingManager>.Instance.LoadFromFile<List<string>>(m_GamePath + @"LevelOrder.game");
            m_CurrentLevelIndex = 0;

			m_SpriteBatch = new SpriteBatch(Singleton<GraphicsManager>.Instance.Device);

            m_LastBlinkTime = new TimeSpan();
            m_BlinkInterval1 = new TimeSpan(1000000L);
            m_BlinkInterval2 = new TimeSpan(1000000L);
		}
		override public void Draw(GameTime time)
		{
			// BackToFront sorts by layer depth, so the background at depth 1.0 ends up behind the
			// title and options at depth 0.0, whatever order they are drawn in.
			m_SpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);

            Rectangle backgroundRectangle = new Rectangle(0, 
                                                          0, 
                                                          Singleton<GraphicsManager>.Instance.WindowWidth, 
                                                          Singleton<GraphicsManager>.Instance.WindowHeight);

            m_SpriteBatch.Draw(m_Background, backgroundRectangle, null, Color.White, 0.0f, new Vector2(0.0f, 0.0f), SpriteEffects.None, 1.0f);

            SpriteFont font = Singleton<AssetManager>.Instance.GetAsset < FontAsset, SpriteFont >("AltamonteNF");
            string startMessage = "Ragu";
            m_SpriteBatch.DrawString(font, startMessage, new Vector2(270, 150), Color.Green, 0.0f, new Vector2(0.0f, 0.0f), 1.0f, SpriteEffects.None, 0.0f);

            // Options stack downwards 50 pixels apart from y 270, so Start is at 270, Level at 320
            // and Quit, the sixth, at 520. The highlighted option is drawn darker than the rest.
            for (int i = 0; i < m_MenuOptions.Count; i++)
            {
                Color drawColor;
                float xPos = 280;
                if (i == m_CurrentOptionIndex)
                {
                    drawColor = Color.DarkGreen;
                }
                else
                {
                    drawColor = Color.LightGreen;
                }

                string drawString = m_MenuOptions[i];
                // The Level entry shows the chosen level instead of its own text. The file name is
                // cut at its first dot and wrapped in arrows, so "Meadow.level" becomes "< Meadow
                // >", and it starts 35 pixels further left to make room for the arrows.
                if (drawString == "Level")
                {
                    drawString = m_LevelNames[m_CurrentLevelIndex].Split('.')[0];
                    drawString = "< " + drawString + " >";
                    xPos = 245;
                }

                m_SpriteBatch.DrawString(font, 
                                         drawString, 
                                         new Vector2(xPos, 270 + i*50), 
                                         drawColor,
                                         0.0f,
                                         new Vector2(0.0f, 0.0f),
                                         0.6f,
                                         SpriteEffects.None,
                                         0.0f);
            }

			m_SpriteBatch.End();
		}
		override public void Update(GameTime time)
		{
            // The else-if chain handles at most one input per frame, and Up takes priority. The
            // sound plays on every press, even at the first or last option where the index stays
            // put.
            if (Singleton<InputManager>.Instance.GetToggledState("MenuUp"))
            {
                Singleton<SoundManager>.Instance.PlaySound("Raindrop4");
                if (m_CurrentOptionIndex > 0)
                {
                    m_CurrentOptionIndex--;
                }
            }
            else if (Singleton<InputManager>.Instance.GetToggledState("MenuDown"))
            {
                Singleton<SoundManager>.Instance.PlaySound("Raindrop4");
                if (m_CurrentOptionIndex < m_MenuOptions.Count-1)
                {
                    m_CurrentOptionIndex++;
                }
            }
            else if (Singleton<InputManager>.Instance.GetToggledState("MenuLeft") && m_MenuOptions[m_CurrentOptionIndex] == "Level")
            {
                Singleton<SoundManager>.Instance.PlaySound("Raindrop4");
                // The index wraps in both directions. With three levels, Left from index 0 goes to
                // 2, and Right from 2 goes back to 0.
                m_CurrentLevelIndex--;
                if (m_CurrentLevelIndex < 0)
                {
                    m_CurrentLevelIndex = m_LevelNames.Count-1;
                }
            }
            else if (Singleton<InputManager>.Instance.GetToggledState("MenuRight") && m_MenuOptions[m_CurrentOptionIndex] == "Level")
            {
                Singleton<SoundManager>.Instance.PlaySound("Raindrop4");
                m_CurrentLevelIndex++;
                if (m_CurrentLevelIndex >= m_LevelNames.Count)
                {
                    m_CurrentLevelIndex = 0;
                }
            }
            else if (Singleton<InputManager>.Instance.GetToggledState("MenuOk"))
            {

                Singleton<SoundManager>.Instance.PlaySound("Raindrop4");
                string subMenuString = m_MenuOptions[m_CurrentOptionIndex];
                switch (subMenuString)
                {
                    case "Start":
                        {
                            // In this push order the new menu sits at the bottom, the game for the
                            // selected level sits above it, and the player selection is pushed
                            // last. The Level case below does the same, so confirming either entry
                            // starts the shown level.
                            Singleton<GameStateManager>.Instance.PopAllStates();
                            Singleton<GameStateManager>.Instance.PushState(new MenuState());

                            string levelString = m_GamePath + m_LevelNames[m_CurrentLevelIndex];
                            Singleton<GameStateManager>.Instance.PushState(new MainGameState(levelString));
                            Singleton<GameStateManager>.Instance.PushState(new PlayerSelectionState());
                        }
                        break;
                    case "Tutorial":
                        {
                            // Every state is popped, so a game the menu was opened over does not
                            // stay below the tutorial game and its overlay.
                            Singleton<GameStateManager>.Instance.PopAllStates();
                            // No MenuState is pushed here, because TutorialState pushes one itself
                            // once its last page is confirmed.
                            string levelString = m_GamePath + "Tutorial.level";
                            Singleton<GameStateManager>.Instance.PushState(new MainGameState(levelString));
                            Singleton<GameStateManager>.Instance.PushState(new TutorialState());
                        }
                        break;
                    case "Level":
                        {
                            Singleton<GameStateManager>.Instance.PopAllStates();
                            Singleton<GameStateManager>.Instance.PushState(new MenuState());

                            string levelString = m_GamePath + m_LevelNames[m_CurrentLevelIndex];
                            Singleton<GameStateManager>.Instance.PushState(new MainGameState(levelString));
                            Singleton<GameStateManager>.Instance.PushState(new PlayerSelectionState());
                        }
                        break;
                    case "Fullscreen":
                        {
                            Singleton<GraphicsManager>.Instance.ToggleFullscreen();
                        }
                        break;
                    case "Credits":
                        {
                            // Credits is pushed over this menu without popping it, so the menu
                            // stays on the stack beneath.
                            Singleton<GameStateManager>.Instance.PushState(new CreditsState());
                        }
                        break;
                    case "Quit":
                        {
                            Singleton<DataManager>.Instance.Game.Exit();
                        }
                        break;
                }
            }
            else if (Singleton<InputManager>.Instance.GetToggledState("MenuEscape"))
            {
                // Pops one state from the manager and pushes nothing in its place.
                Singleton<GameStateManager>.Instance.PopState();
            }
		}
    }
}
