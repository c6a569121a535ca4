/*
 * Team-selection lobby. In Update, each controller that presses Ok for the first time joins. That
 * creates a Player with the current team color, adds it to DataManager.Players and advances the
 * color. When every joined controller presses Abort in the same frame, the state pops itself. Draw
 * paints a full-window background and the join instructions for the current team. For each player
 * with a bee, it draws the controller's icon and index at the bee's screen position. Once more
 * than one player has joined, it also shows the start instructions. The constructor clears
 * DataManager.Players, so constructing this state discards any existing player list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NGameBase;
using NGameBase.AssetUtilities;
using NGameBase.Actors;
using NGameBase.Managers;

namespace NTestGame.GameStates
{
    public class PlayerSelectionState : GameState
    {
        #region Fields

        /// <summary>
        /// A bare actor made by SpawnActor. It has no components, is not added to the level and is
        /// only repositioned and updated here.
        /// </summary>
        Actor m_Actor;
        /// <summary>
        /// Controllers that have joined. The Contains checks use this list to keep a held Ok button
        /// from joining the same controller twice.
        /// </summary>
        private List<IController> m_OKControllers;
        private List<IController> m_AbortedControllers;
        /// <summary>
        /// Records the team color each joined controller received.
        /// </summary>
        private Dictionary< IController, EColor > m_Controllers;
        /// <summary>
        /// Color the next joiner gets. It starts at EColor's default value, and Draw labels any
        /// color other than Yellow or White as "Pink".
        /// </summary>
        private EColor m_CurrentColor;
        private Texture2D m_BgTexture;
        private SpriteBatch m_SpriteBatch;
        #endregion

        public PlayerSelectionState()
        {
            BlocksUpdate = true;
            BlocksDraw = false;

            m_SpriteBatch = new SpriteBatch( Singleton< GraphicsManager >.Instance.Device );
            m_OKControllers = new List< IController >();
            m_AbortedControllers = new List< IController >();

            m_Controllers = new Dictionary< IController, EColor >();
            // Each round starts with nobody joined, so players from an earlier round do not carry
            // over.
            Singleton< DataManager >.Instance.Players.Clear();
            m_BgTexture = Singleton< AssetManager >.Instance.GetAsset< Basic2DTexture, Texture2D >( "GameOverBackground" );

            SpawnActor();
        }

        public override void Update( GameTime time )
        {
            if( Singleton< DataManager >.Instance.RunState == DataManager.GameRunState.Paused )
            {
                // While paused, no joins or aborts are read.
                return;
            }

            if( Singleton< DataManager >.Instance.Level == null )
            {
                // A level must be loaded first, because joining may call SwitchColor, which
                // queries flower components.
                throw new Exception( "No level instance?!" );
            }

            int aborted = 0;

            foreach( IController controller in Singleton<InputManager>.Instance.Controllers )
            {
                if( controller.IsButtonPressed( ESpecialGameButtons.Ok ) && !m_OKControllers.Contains( controller ) )
                {
                    m_OKControllers.Add( controller );
                    m_Controllers[ controller ] = m_CurrentColor;

                    Player p = new Player( controller, m_CurrentColor );

                    Singleton< DataManager >.Instance.Players.Add( p );

                    SwitchColor();
                }
                else if( controller.IsButtonPressed( ESpecialGameButtons.Abort ) && m_OKControllers.Contains( controller ) )
                {
                    // Counts the joined controllers pressing Aborted this frame.
                    ++aborted;
                }
            }

            // The aborted > 0 test stops the state popping when nobody has joined (0 == 0). With
            // three players joined, all three must press Abort in the same frame; two out of three
            // keeps the lobby open.
            if( aborted > 0 && aborted == m_OKControllers.Count )
            {
                Singleton<GameStateManager>.Instance.PopState();
            }

            // While the camera is targeting, the placeholder actor is placed at the camera's
            // current target and updated.
            if( Singleton<CameraManager>.Instance.ActiveCamera.IsTargetting )
            {
                Matrix transform = Matrix.Identity;
                transform.Translation = new Vector3( Singleton<CameraManager>.Instance.ActiveCamera.CurrentTarget, 0f );
                m_Actor.Transform = transform;
                m_Actor.Update( time );
            }
        }

        private void SwitchColor()
        {
            // Colors cycle Pink → Yellow → White → Pink, but White is skipped when the current
            // data holds no white flower.
            if( m_CurrentColor == EColor.EPink )
            {
                m_CurrentColor = EColor.EYellow;
            }
            else if( m_CurrentColor == EColor.EYellow && ExistsWhiteFlower() )
            {
                m_CurrentColor = EColor.EWhite;
            }
            else if( m_CurrentColor == EColor.EYellow && !ExistsWhiteFlower() )
            {
                m_CurrentColor = EColor.EPink;
            }
            else if( m_CurrentColor == EColor.EWhite )
            {
                m_CurrentColor = EColor.EPink;
            }
        }

        /// <summary>
        /// Returns true as soon as any flower component has the color White.
        /// </summary>
        private bool ExistsWhiteFlower()
        {
            foreach( FlowerComponent fc in Singleton<DataManager>.Instance.GetFlowerComponents() )
            {
                if( fc.Color == EColor.EWhite )
                {
                    return true;
                }
            }

            return false;
        }

        public override void Draw( GameTime time )
        {
            m_SpriteBatch.Begin();

            // Stretches the background over the full window.
            Rectangle dim = new Rectangle( 0, 0, Singleton<GraphicsManager>.Instance.WindowWidth, Singleton<GraphicsManager>.Instance.WindowHeight );

            m_SpriteBatch.Draw( m_BgTexture, dim, null, Color.White, 0f, new Vector2( 0f, 0f ), SpriteEffects.None, 0.2f );


            string colorName = "Pink";
            if( m_CurrentColor == EColor.EYellow )
            {
                colorName = "Yellow";
            }
            else if( m_CurrentColor == EColor.EWhite )
            {
                colorName = "White";
            }

            
            
            SpriteFont font = Singleton< AssetManager >.Instance.GetAsset< FontAsset, SpriteFont >( "AltamonteNF" );

            //Display controllers (players)
            foreach (Player p in Singleton<DataManager>.Instance.Players) {

                // A player whose team has no flower has no bee to put an icon on; Player.Update
                // hands it the level's controller once this screen closes.
                if( p.CurrentControllerComponent == null )
                {
                    continue;
                }

                IController controller = p.Controller;

                string textureName = controller.GetIconName();

                Texture2D tex = Singleton<AssetManager>.Instance.GetAsset<Basic2DTexture,Texture2D>(textureName);

                
                // The icon is placed at the bee that owns the player's controller component,
                // converted to screen space below.
                Vector2 pos = new Vector2(p.CurrentControllerComponent.Owner.Position.X, p.CurrentControllerComponent.Owner.Position.Y);

                int screenX = (int)Singleton<CameraManager>.Instance.ActiveCamera.TransformWorldToScreen(pos).X;
                int screenY = (int)Singleton<CameraManager>.Instance.ActiveCamera.TransformWorldToScreen(pos).Y;

                float angle = 0.0f;
                // While Abort is held, the icon is drawn rotated to show that the player is
                // pressing it.
                if( controller.IsButtonPressed( ESpecialGameButtons.Abort ) )
                {
                    angle = 45f;
                }



                m_SpriteBatch.Draw( tex,
                    new Rectangle(screenX, screenY, 100, 100), null,
                    Color.White,
                    angle,
                    new Vector2( 0.0f, 0.0f ),
                    SpriteEffects.None,
                    1.0f );

                int playerIndex = controller.GetPlayerIndex();
                // The index label is drawn only for player indices below 5.
                if( playerIndex < 5 )
                {
                    m_SpriteBatch.DrawString( font,
                        playerIndex.ToString(),
                        new Vector2( screenX + 30, screenY + 30 ),
                        Color.DarkGreen,
                        0,
                        new Vector2( 0, 0 ),
                        0.5f,
                        SpriteEffects.None,
                        0.7f );
                }
            }



            Singleton<AssetManager>.Instance.GetAsset<FontAsset, SpriteFont>( "Verdana" );

            Color textColor = Color.Orange;

            string text = "To join the " + colorName + " team, ";
            {
                m_SpriteBatch.DrawString( font, text, new Vector2( 50f, 150f ), textColor, 0f, Vector2.Zero, 0.4f, SpriteEffects.None, 0.5f );

                text = "press Button A on your gamepad, or";
                m_SpriteBatch.DrawString( font, text, new Vector2( 50f, 200f ), textColor, 0f, Vector2.Zero, 0.4f, SpriteEffects.None, 0.5f );

                text = "press Shift on your keyboard!";
                m_SpriteBatch.DrawString( font, text, new Vector2( 50f, 250f ), textColor, 0f, Vector2.Zero, 0.4f, SpriteEffects.None, 0.5f );
            }

            // The start instructions appear only after at least two controllers have joined.
            if( m_OKControllers.Count > 1 )
            {
                text = "When you are ready to play, all players";
                m_SpriteBatch.DrawString( font, text, new Vector2( 50, 400 ), textColor, 0, new Vector2( 0, 0 ), 0.3f, SpriteEffects.None, 0.5f );

                text = "should press and hold the B button on their gamepad or";
                m_SpriteBatch.DrawString( font, text, new Vector2( 50, 450 ), textColor, 0, new Vector2( 0, 0 ), 0.3f, SpriteEffects.None, 0.5f );

                text = "their Control button on the keyboard";
                m_SpriteBatch.DrawString( font, text, new Vector2( 50, 500 ), textColor, 0, new Vector2( 0, 0 ), 0.3f, SpriteEffects.None, 0.5f );

                text = "The game will then start!!";
                m_SpriteBatch.DrawString( font, text, new Vector2( 50, 570), textColor, 0, new Vector2( 0, 0 ), 0.3f, SpriteEffects.None, 0.5f );


            }

            m_SpriteBatch.End();
        }


        /// <summary>
        /// Creates and names the placeholder actor only; it gets no components and is not
        /// registered anywhere.
        /// </summary>
        private void SpawnActor()
        {
            const String name = "PlayerSelectionBackground";
            m_Actor = Singleton< Factory < Actor > >.Instance.Create();
            m_Actor.Name = name;
        }
    }
}
