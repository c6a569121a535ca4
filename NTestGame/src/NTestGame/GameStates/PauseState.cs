/*
 * Pause overlay state. It sets BlocksUpdate and clears BlocksDraw. Each Draw queues a "Pause"
 * sprite centered on the active camera for GraphicsSystem to render. Update pops this state when
 * the "Pause" input toggles.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NGameBase;
using NGameBase.Managers;
using NGameBase.Graphics;
using NGameBase.AssetUtilities;

namespace NTestGame.GameStates
{
	public class PauseState : GameState
	{
    	#region Fields

		private Sprite sprite;
		#endregion
	
		public PauseState()
		{ 
			BlocksUpdate = true;
			BlocksDraw = false;
	
			sprite = new Sprite();
			sprite.Texture = Singleton<AssetManager>.Instance.GetAsset<Basic2DTexture, Texture2D>( "Pause" );
			// Sizing SrcRect to the full texture makes the whole image draw rather than a
			// sub-region.
			sprite.SrcRect.Width = sprite.Texture.Width;
			sprite.SrcRect.Height = sprite.Texture.Height;
			sprite.Scale = 1f;
		}
    
		#region Draw
		public override void Draw( GameTime time )
		{
            sprite.Position = Singleton<CameraManager>.Instance.ActiveCamera.Center;


            // The sprite is queued again on every Draw because GraphicsSystem clears the list
            // after each render.
            Singleton<GraphicsManager>.Instance.TransparentSprites.Add( sprite );
		}
		#endregion
	
		#region Update
		public override void Update( GameTime time )
		{
            bool pause = Singleton<InputManager>.Instance.GetToggledState( "Pause" );

            if (pause) {
                // Popping removes this overlay.
                Singleton<GameStateManager>.Instance.PopState();
            }
		}
		#endregion
	}
}
