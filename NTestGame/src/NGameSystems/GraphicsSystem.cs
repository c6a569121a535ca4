/*
 * Draws every sprite queued in GraphicsManager.TransparentSprites in one SpriteBatch pass and then
 * empties the queue. A sprite therefore shows only in frames where something re-adds it, as
 * PauseState.Draw does. Each sprite's position and scale are blended by its Parallax value between
 * world space and the active camera, so a sprite can scroll with the world, stay fixed on screen,
 * or sit somewhere in between.
 */
using NGameBase;
using NGameBase.Managers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerXNAPhysics;

namespace NGameSystems
{
    public class GraphicsSystem : IRenderSystem
    {

        private SpriteBatch m_SpriteBatch;


 
        public override bool Initialize()
        {
            base.Initialize();

            m_SpriteBatch = new SpriteBatch( Singleton<GraphicsManager>.Instance.Device );

            return true;
        }

        public override void Update( GameTime delta_time )
        {
        }

        public override void Render( GameTime delta_time )
        {
            // FrontToBack makes the batch sort the queued sprites by their Layer depth before
            // drawing.
            m_SpriteBatch.Begin( SpriteSortMode.FrontToBack, BlendState.AlphaBlend );


            Camera cam = Singleton< CameraManager >.Instance.ActiveCamera;

            foreach( NGameBase.Graphics.Sprite sprite in Singleton< GraphicsManager >.Instance.TransparentSprites )
            {
                NGameBase.Graphics.Sprite graphic_sprite = sprite;

                // Draw later uses RotationCenter as the origin, so the position is shifted by that
                // same offset, with Y negated, to keep the sprite in place.
                Vector2 worldPosition = graphic_sprite.Position + new Vector2( graphic_sprite.RotationCenter.X, -graphic_sprite.RotationCenter.Y );

                // With Parallax 0 the world position is unchanged, and with 1 the sprite sits at
                // the camera center. With 0.5, a world X of 100 and a camera X of 200 give 150.
                Vector2 parallaxPosition = worldPosition * ( Vector2.One - graphic_sprite.Parallax ) + cam.Center * graphic_sprite.Parallax;


                Vector2 screenPosition = Singleton<CameraManager>.Instance.ActiveCamera.TransformWorldToScreen( parallaxPosition );

                SpriteEffects effect = ( graphic_sprite.Mirrored ) ? SpriteEffects.FlipHorizontally : SpriteEffects.None;

                Vector2 scale = new Vector2( cam.Zoom );

                // Zoom is blended the same way: Parallax 0 uses the camera zoom, and 1 uses
                // cam.m_parallax_zoom.
                scale = scale * ( Vector2.One - graphic_sprite.Parallax ) + cam.m_parallax_zoom * graphic_sprite.Parallax;

                scale *= new Vector2( graphic_sprite.Scale );


                m_SpriteBatch.Draw( graphic_sprite.Texture, screenPosition, graphic_sprite.SrcRect, Color.White,
                    graphic_sprite.Rotation, graphic_sprite.RotationCenter, scale, effect,
                    graphic_sprite.Layer );
            }


            m_SpriteBatch.End();

            // The list is emptied after every render, so each producer must queue its sprites
            // again each frame.
            Singleton<GraphicsManager>.Instance.TransparentSprites.Clear();
        }

        public override bool ShutDown()
        {
            // Releases the batch that Initialize created, so Render must not run after this.
            m_SpriteBatch.Dispose();

            return true;
        }
    }
}
