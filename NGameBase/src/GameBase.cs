using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using NGameBase.Managers;
using NGameBase;
using NGameBase.Actors;

namespace NGameBase
{
    /// <summary>
    /// Owns the frame loop. Construction sets up the data and graphics managers, Initialize sets up
    /// input, physics and the shared keys, then each frame runs Update followed by Draw.
    /// </summary>
    public abstract class GameBase : Microsoft.Xna.Framework.Game
    {
        public GameBase()
            : base()
        {
            // A zero handle is passed on to the graphics manager when no external window is
            // supplied.
            PreInitialize(IntPtr.Zero);
        }

        public GameBase(IntPtr window_handle) : base()
        {
            PreInitialize(window_handle);
        }

        /// <summary>
        /// To debug simple drawable components
        /// </summary>
        private DrawableComponent m_Component;

        public DrawableComponent ActiveComponent
        {
            get { return m_Component; }
            set { m_Component = value; }
        }

        /// <summary>
        /// Constructs all the managers, singletons, that are used in the game.
        /// </summary>
        protected void PreInitialize(IntPtr window_handle)
        {
            Singleton<DataManager>.Instance.Initialize(this, Services);
            Singleton<GraphicsManager>.Instance.Initialize(Services, window_handle);
            // Fixed 30 ms steps give about 33 updates per second.
            IsFixedTimeStep = true;
            TargetElapsedTime = new TimeSpan(0, 0, 0, 0, 30);
            
        }

        /// <summary>
        /// Defines all basic controls
        /// </summary>
        protected override void Initialize()
        {
            Singleton<InputManager>.Instance.Initialize(this);
            Singleton<PhysicsManager>.Instance.Initialize();

            // Player controls are registered before the menu keys, and all of this must happen
            // after InputManager.Initialize.
            foreach (Player p in Singleton<DataManager>.Instance.Players)
                p.RegisterControls();
            Singleton<InputManager>.Instance.Input.AddPlayerControl(PlayerIndex.One, "Pause", XGameLibrary.XGameControlInput.ControlInputType.Digital);
            Singleton<InputManager>.Instance.Input.AssignControlInput(PlayerIndex.One, "Pause", Keys.P);
            // The menu keys are toggles, so holding a key does not repeat the action every frame.
            Singleton<InputManager>.Instance.RegisterToggleControl("Pause");
            Singleton<InputManager>.Instance.Input.AddPlayerControl(PlayerIndex.One, "MenuUp", XGameLibrary.XGameControlInput.ControlInputType.Digital);
            Singleton<InputManager>.Instance.Input.AssignControlInput(PlayerIndex.One, "MenuUp", Keys.Up);
            Singleton<InputManager>.Instance.RegisterToggleControl("MenuUp");
            Singleton<InputManager>.Instance.Input.AddPlayerControl(PlayerIndex.One, "MenuDown", XGameLibrary.XGameControlInput.ControlInputType.Digital);
            Singleton<InputManager>.Instance.Input.AssignControlInput(PlayerIndex.One, "MenuDown", Keys.Down);
            Singleton<InputManager>.Instance.RegisterToggleControl("MenuDown");
            Singleton<InputManager>.Instance.Input.AddPlayerControl(PlayerIndex.One, "MenuLeft", XGameLibrary.XGameControlInput.ControlInputType.Digital);
            Singleton<InputManager>.Instance.Input.AssignControlInput(PlayerIndex.One, "MenuLeft", Keys.Left);
            Singleton<InputManager>.Instance.RegisterToggleControl("MenuLeft");
            Singleton<InputManager>.Instance.Input.AddPlayerControl(PlayerIndex.One, "MenuRight", XGameLibrary.XGameControlInput.ControlInputType.Digital);
            Singleton<InputManager>.Instance.Input.AssignControlInput(PlayerIndex.One, "MenuRight", Keys.Right);
            Singleton<InputManager>.Instance.RegisterToggleControl("MenuRight");
            Singleton<InputManager>.Instance.Input.AddPlayerControl(PlayerIndex.One, "MenuOk", XGameLibrary.XGameControlInput.ControlInputType.Digital);
            Singleton<InputManager>.Instance.Input.AssignControlInput(PlayerIndex.One, "MenuOk", Keys.Enter);
            Singleton<InputManager>.Instance.RegisterToggleControl("MenuOk");
            Singleton<InputManager>.Instance.Input.AddPlayerControl(PlayerIndex.One, "MenuEscape", XGameLibrary.XGameControlInput.ControlInputType.Digital);
            Singleton<InputManager>.Instance.Input.AssignControlInput(PlayerIndex.One, "MenuEscape", Keys.Escape);
            Singleton<InputManager>.Instance.RegisterToggleControl("MenuEscape");
            // Called last, so the managers exist before the framework's own initialization and
            // content loading run.
            base.Initialize();
        }

        /// <summary>
        /// Tick the game manually using an external aka soon unfrozen game time.
        /// </summary>
        public void ManualTick()
        {
            // Tick runs the framework update. Draw and Present are then done here by hand.
            Tick();

            // Use a dummy gametime if paused, otherwise the game will update
            if (Singleton<DataManager>.Instance.RunState == DataManager.GameRunState.Paused)
                Draw(new GameTime());
            else
                Draw(Singleton<DataManager>.Instance.GameTime);

            // Skip present normally called after each draw in the windows bookkeeping loop,
            // not called here since this is called externally.
            Singleton<GraphicsManager>.Instance.Device.Present();
        }

        /// <summary>
        /// Increase the game time and update the game state
        /// </summary>
        /// <param name="gameTime"></param>
        protected override void Update(GameTime gameTime)
        {
            // Stored before the input and state updates so they read this frame's time. ManualTick
            // reuses it as well.
            Singleton<DataManager>.Instance.GameTime = gameTime;
            Singleton<InputManager>.Instance.Update(gameTime);

            Singleton<GameStateManager>.Instance.Update(gameTime);

            base.Update(gameTime);
        }

        /// <summary>
        /// Render the scene using the sprite batch.
        /// </summary>
        /// <param name="gameTime"></param>
        protected override void Draw(GameTime gameTime)
        {
            // Clearing must come before the state manager draws, or the previous frame would show
            // through.
            Singleton<GraphicsManager>.Instance.Device.Clear(Color.CornflowerBlue);

            Singleton<GameStateManager>.Instance.Draw(gameTime);
            base.Draw(gameTime);
        }

        /// <summary>
        /// Stub, needed if a variable number of GPU resources were created that is not handled by the run time.
        /// </summary>
        /// <param name="loadAllContent"></param>
        protected virtual void LoadGraphicsContent(bool loadAllContent)
        {
        }

        /// <summary>
        /// Stub.
        /// </summary>
        /// <param name="unloadAllContent"></param>
        protected virtual void UnloadGraphicsContent(bool unloadAllContent)
        {
        }

        /// <summary>
        /// Load a new level. Will construct all the components mentioned in the xml file.
        /// </summary>
        /// <param name="level"></param>
        public abstract void LoadLevel(LevelBase level);
    }
}
