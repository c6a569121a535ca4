/*
 * Draws rotating coloured rings under small flowers for the first 15 seconds, and keeps per-colour
 * totals from flower score events. Update adds each frame's elapsed time to m_Time, and Render
 * uses that total both as the cut-off and as the rings' rotation angle. Initialize must run before
 * Render, since it creates the sprite batch that Render draws with and ShutDown disposes.
 */
using System;
using System.Collections.Generic;
using NGameBase;
using NGameBase.Actors;
using NGameBase.Managers;
using NGameBase.AssetUtilities;
using NGameBase.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace NGameSystems
{
    public class HighlightSystem : IRenderSystem, IEventListener
    {
        private TimeSpan m_Time;

        /// <summary>
        /// Totals for flowers above size 1, kept per colour.
        /// </summary>
        Dictionary<EColor, int> m_PointMap;

        private SpriteBatch m_SpriteBatch;
 
        public override bool Initialize()
        {
            base.Initialize();

            m_SpriteBatch = new SpriteBatch( Singleton<GraphicsManager>.Instance.Device );

            m_Time = new TimeSpan();

            return true;
        }

        public override void Update( GameTime gametime )
        {
            // Accumulates time since Initialize; it drives both how long the rings stay visible
            // and how far they have turned.
            m_Time += gametime.ElapsedGameTime;
        }

        public override bool ShutDown()
        {
            m_SpriteBatch.Dispose();
            return true;
        }

        public override bool LoadLevel()
        {
            return true;
        }

        public override bool UnloadLevel()
        {
            return true;
        }

        public void HandleEvent( GameEvent ev )
        {
            if( ev.Name == "FlowerScore" )
            {
                // The event sender is cast straight to FlowerComponent, so a FlowerScore event
                // sent by any other type throws here.
                FlowerComponent flower = ( FlowerComponent )ev.Sender;
                if( flower.Size > 1 )
                {
                    // A pink flower of size 3 adds 3 to the pink total; a flower of size 1 adds
                    // nothing.
                    m_PointMap[ flower.Color ] += flower.Size;
                }
            }
        }

        public override void Render( GameTime gametime )
        {
            // Rings are shown only for the first 15 seconds.
            if( m_Time.TotalSeconds > 15 )
            {
                return;
            }

            m_SpriteBatch.Begin( SpriteSortMode.FrontToBack, BlendState.AlphaBlend );

            // A new Sprite is built for every qualifying flower on every frame; nothing is cached
            // between frames.
            foreach( FlowerComponent fC in Singleton<DataManager>.Instance.GetFlowerComponents() )
            {
                // Only flowers of size 2 or less are ringed.
                if( fC.Size <= 2 )
                {
                    // Only X and Y of the owner's world position are used, and Z is dropped before
                    // the camera maps it to the screen.
                    Vector2 screenPosition = new Vector2( fC.Owner.Position.X, fC.Owner.Position.Y );
                    screenPosition = Singleton<CameraManager>.Instance.ActiveCamera.TransformWorldToScreen( screenPosition );

                    // A flower colour outside the three listed leaves this empty, and it is still
                    // passed to the asset lookup.
                    string textureName = "";
                    if( fC.Color == EColor.EPink )
                    {
                        textureName = "RingPink";
                    }
                    else if( fC.Color == EColor.EYellow )
                    {
                        textureName = "RingYellow";
                    }
                    else if( fC.Color == EColor.EWhite )
                    {
                        textureName = "RingWhite";
                    }

                    Sprite sprite = new Sprite();
                    sprite.Texture = Singleton< AssetManager >.Instance.GetAsset< Basic2DTexture, Texture2D >( textureName );

                    // Half the texture size puts the pivot at its middle, so the ring spins in
                    // place; a 128 by 64 texture pivots at (64, 32).
                    Vector2 rotationCenter = new Vector2( sprite.Texture.Width, sprite.Texture.Height ) * 0.5f;

                    sprite.Position = screenPosition;
                    // Shifts the ring 50 pixels down from the flower's screen position.
                    sprite.Position.Y += 50;
                    // Halves the drawn size of the texture.
                    sprite.Scale = 0.5f;
                    sprite.SrcRect.Width = sprite.Texture.Width;
                    sprite.SrcRect.Height = sprite.Texture.Height;

                    SpriteEffects effect = SpriteEffects.None;

                    // The elapsed seconds are used directly as the angle in radians, so a ring
                    // makes one full turn about every 6.28 seconds.
                    m_SpriteBatch.Draw( sprite.Texture, sprite.Position, sprite.SrcRect, Color.White,
                         (float) m_Time.TotalSeconds, rotationCenter, sprite.Scale, effect, 1.0f );
                }
            }


            m_SpriteBatch.End();
            
        }
    }
}
