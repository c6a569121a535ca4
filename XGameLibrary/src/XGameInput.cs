using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace XGameLibrary
{
    /// <summary>
    /// Gamepad controls a binding can name.
    /// </summary>
    public enum XGameInputPad
    {
        None,
        A,
        B,
        THUMBSTICK_LEFT_X,
        THUMBSTICK_LEFT_Y
    }

    /// <summary>
    /// Mouse controls a binding can name.
    /// </summary>
    public enum XGameInputMouse
    {
        None
    }

    /// <summary>
    /// Named controls per player, each bound to a key or a pad control. Update takes one snapshot
    /// of the keyboard and the pads per frame, and ControlState reads the bindings against it.
    /// </summary>
    public class XGameInput : GameComponent
    {
        private Dictionary<PlayerIndex, Dictionary<string, XGameControlInput>> m_Controls;
        private GamePads m_GamePads;
        private KeyboardState m_Keyboard;

        public XGameInput(Game game)
            : base(game)
        {
            m_Controls = new Dictionary<PlayerIndex, Dictionary<string, XGameControlInput>>();
            m_GamePads = new GamePads();
        }

        public override void Update(GameTime gameTime)
        {
            m_Keyboard = Keyboard.GetState();
            m_GamePads.Update();
        }

        /// <summary>
        /// Creates the named control for the player; an existing control of that name is replaced.
        /// </summary>
        public void AddPlayerControl(PlayerIndex player, string name, XGameControlInput.ControlInputType type)
        {
            if (!m_Controls.ContainsKey(player))
                m_Controls[player] = new Dictionary<string, XGameControlInput>();
            m_Controls[player][name] = new XGameControlInput(type);
        }

        public void AssignControlInput(PlayerIndex player, string name, Keys key)
        {
            XGameControlInput control = m_Controls[player][name];
            control.Source = XGameControlInput.ControlInputSource.Keyboard;
            control.Key = key;
        }

        public void AssignControlInput(PlayerIndex player, string name, XGameInputPad pad)
        {
            XGameControlInput control = m_Controls[player][name];
            control.Source = XGameControlInput.ControlInputSource.Gamepad;
            control.Pad = pad;
        }

        /// <summary>
        /// A digital control gives 1 while held and 0 otherwise; an analog stick axis gives -1 to 1,
        /// Y pointing down as the joystick reports it.
        /// </summary>
        public float ControlState(PlayerIndex player, string name)
        {
            XGameControlInput control = m_Controls[player][name];
            if (control.Source == XGameControlInput.ControlInputSource.Keyboard)
                return control.Key != Keys.None && m_Keyboard.IsKeyDown(control.Key) ? 1 : 0;
            if (control.Source != XGameControlInput.ControlInputSource.Gamepad)
                return 0;

            GamePadState pad = m_GamePads[player].State;
            switch (control.Pad)
            {
                case XGameInputPad.A:
                    return pad.Buttons.A == ButtonState.Pressed ? 1 : 0;
                case XGameInputPad.B:
                    return pad.Buttons.B == ButtonState.Pressed ? 1 : 0;
                case XGameInputPad.THUMBSTICK_LEFT_X:
                    return pad.ThumbSticks.Left.X;
                case XGameInputPad.THUMBSTICK_LEFT_Y:
                    // Joystick axes point down; XboxController turns this into the game's Y up.
                    return -pad.ThumbSticks.Left.Y;
            }
            return 0;
        }
    }

    /// <summary>
    /// Holds one pad's state as read at the last Update.
    /// </summary>
    public class GamePadHelper
    {
        private PlayerIndex m_Player;
        private GamePadState m_State;

        public GamePadHelper(PlayerIndex player)
        {
            m_Player = player;
        }

        public GamePadState State
        {
            get { return m_State; }
        }

        public void Update()
        {
            m_State = GamePad.GetState(m_Player);
        }
    }
}
