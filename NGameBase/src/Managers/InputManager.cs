using System.Collections.Generic;
using XGameLibrary;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace NGameBase.Managers
{
    /// <summary>
    /// Holds the shared input object, four gamepad and two keyboard controllers, and toggle states
    /// for named controls.
    /// </summary>
    public class InputManager : Singleton<InputManager>
    {
        XGameInput m_GameInput;
        List<IController> m_Controllers;
        Dictionary<string, bool> m_KeyStates;

        /// <summary>
        /// Gets access to the game input.
        /// </summary>
        public XGameInput Input
        {
            get { return m_GameInput; }
        }

        /// <summary>
        /// Gets the list of controllers.
        /// </summary>
        public List<IController> Controllers
        {
            get { return m_Controllers; }
        }

        private InputManager()
        {
        }

        public void Initialize(GameBase game)
        {
            // Create the game input and add it to the global components
            m_GameInput = new XGameInput(game);
            m_KeyStates = new Dictionary<string, bool>();
            m_Controllers = new List<IController>();

            // Order matters: list position becomes the index passed to RegisterControls, so
            // gamepads get 0–3 and keyboards 4 and 5.
            m_Controllers.Add(new XboxController());
            m_Controllers.Add(new XboxController());
            m_Controllers.Add(new XboxController());
            m_Controllers.Add(new XboxController());
            m_Controllers.Add(new KeyboardController());
            m_Controllers.Add(new KeyboardController());

            for(int i = 0; i < m_Controllers.Count; ++i)
            {
                m_Controllers[i].RegisterControls(i);
            }
        }

        public void Update(GameTime time)
        {
            m_GameInput.Update(time);

            List<string> toggle_records = new List<string>();
            // Re-arms each toggle control once it reads released, so the next press counts again.
            foreach (string control in m_KeyStates.Keys)
            {
                bool state = Singleton<InputManager>.Instance.Input.ControlState(PlayerIndex.One, control) == 1;
                if (!state)
                    toggle_records.Add(control);
            }

            // Changed after the loop, since editing the dictionary while enumerating its keys
            // would throw.
            foreach (string control in toggle_records)
                m_KeyStates[control] = true;
        }

        /// <summary>
        /// Checks if the control state when last checked was false and now is true.
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        public bool GetToggledState(string control)
        {
            bool state = Singleton<InputManager>.Instance.Input.ControlState(PlayerIndex.One, control) == 1;
            if (state && m_KeyStates[control])
            {
                m_KeyStates[control] = false;
                return true;
            }

            return false;
        }

        public void RegisterToggleControl(string control)
        {
            bool state = Singleton<InputManager>.Instance.Input.ControlState(PlayerIndex.One, control) == 1;
            // A control already held when registered is not armed, so that press does not count.
            m_KeyStates[control] = !state;
        }

        /// <summary>
        /// Checks if a player has pressed a special game button.
        /// Futhermore, it is checked if the button was pressed
        /// after the last Update-call.
        /// </summary>
        /// <param name="button">The game-button.</param>
        /// <returns>True if the button was pressed.</returns>
        public bool DoesPlayerPressButton(ESpecialGameButtons button)
        {
            // True if any controller holds the button, with no check that it was just pressed.
            foreach (IController controller in Controllers)
            {
                if (controller.IsButtonPressed(button))
                    return true;
            }

            return false;
        }
    }
}
