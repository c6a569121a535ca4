/*
 * Binds one gamepad slot to named controls in the shared input manager and reads them back.
 * RegisterControls must run first, since it sets the player index that GetMovement and
 * IsButtonPressed use for every lookup. Movement comes from the left thumbstick with Y flipped,
 * and menu and ability buttons are looked up by name and count as pressed when their state equals
 * 1.
 */
using System;
using Microsoft.Xna.Framework;
using static XGameLibrary.XGameControlInput;
using XGameLibrary;
using NGameBase.Managers;

namespace NGameBase
{
    public class XboxController : IController
    {
        public string GetIconName()
        {
            return "XboxController";
        }

        /// <summary>
        /// Get the enum index of the xbox controller
        /// </summary>
        /// <returns></returns>
        public int GetPlayerIndex()
        {
            // Maps the stored index to a 1-based number, e.g. PlayerIndex.Two gives 2; before
            // RegisterControls the field holds its default, PlayerIndex.One, which gives 1.
            if (m_PlayerIndex == PlayerIndex.One)
                return 1;
            else if (m_PlayerIndex == PlayerIndex.Two)
                return 2;
            else if (m_PlayerIndex == PlayerIndex.Three)
                return 3;
            else if (m_PlayerIndex == PlayerIndex.Four)
                return 4;

            // Reached only if the field holds a value outside the four named indices, which is
            // then treated as player four.
            return 4;
        }

        private PlayerIndex m_PlayerIndex;

        /// <summary>
        /// Register the movement, menu and ability controls of the xbox controller
        /// </summary>
        /// <param name="controller_index"></param>
        public void RegisterControls(int controller_index)
        {
            // Only 0 to 3 are accepted; the zero-based value is cast straight to PlayerIndex, so 0
            // gives PlayerIndex.One.
            if (controller_index < 0 || controller_index >= 4)
                throw new Exception();

            m_PlayerIndex = (PlayerIndex)controller_index;

            // Analog joystick x-coordinates
            Singleton<InputManager>.Instance.Input.AddPlayerControl(m_PlayerIndex, "AnalogMoveX", ControlInputType.Analog);
            Singleton<InputManager>.Instance.Input.AssignControlInput(m_PlayerIndex, "AnalogMoveX", XGameInputPad.THUMBSTICK_LEFT_X);

            // Analog joystick y-coordinates
            Singleton<InputManager>.Instance.Input.AddPlayerControl(m_PlayerIndex, "AnalogMoveY", ControlInputType.Analog);
            Singleton<InputManager>.Instance.Input.AssignControlInput(m_PlayerIndex, "AnalogMoveY", XGameInputPad.THUMBSTICK_LEFT_Y);

            // Buttons for menu system, like OK, esc
            Singleton<InputManager>.Instance.Input.AddPlayerControl(m_PlayerIndex, "Ok", ControlInputType.Digital);
            Singleton<InputManager>.Instance.Input.AssignControlInput(m_PlayerIndex, "Ok", XGameInputPad.A);

            Singleton<InputManager>.Instance.Input.AddPlayerControl(m_PlayerIndex, "Abort", ControlInputType.Digital);
            Singleton<InputManager>.Instance.Input.AssignControlInput(m_PlayerIndex, "Abort", XGameInputPad.B);

            // Buttons for special abilities
            Singleton<InputManager>.Instance.Input.AddPlayerControl(m_PlayerIndex, "FirstAbility", ControlInputType.Digital);
            // A is bound both to Ok and to FirstAbility, and B to both Abort and SecondAbility, so
            // one press reads as pressed for both controls.
            Singleton<InputManager>.Instance.Input.AssignControlInput(m_PlayerIndex, "FirstAbility", XGameInputPad.A);

            Singleton<InputManager>.Instance.Input.AddPlayerControl(m_PlayerIndex, "SecondAbility", ControlInputType.Digital);
            Singleton<InputManager>.Instance.Input.AssignControlInput(m_PlayerIndex, "SecondAbility", XGameInputPad.B);


        }

        /// <summary>
        /// Get two-dimensional orientation of left joystick
        /// </summary>
        /// <returns>Vector2 of left joystick.</returns>
        public Vector2 GetMovement()
        {
            // Y is negated after reading, so a stick Y of 0.5 is returned as -0.5 in the game's
            // coordinates.
            Vector2 movement;
            movement.X = Singleton<InputManager>.Instance.Input.ControlState(m_PlayerIndex, "AnalogMoveX");
            movement.Y = Singleton<InputManager>.Instance.Input.ControlState(m_PlayerIndex, "AnalogMoveY");

            // Transform from joystick to our coordinate scheme.
            movement.Y = movement.Y * -1;
            return movement;
        }

        public bool IsButtonPressed(ESpecialGameButtons button)
        {
            // A button counts as pressed only when its control state is exactly 1; any other enum
            // value falls through to the exception.
            if (button == ESpecialGameButtons.Ok)
                return Singleton<InputManager>.Instance.Input.ControlState(m_PlayerIndex, "Ok") == 1;
            else if (button == ESpecialGameButtons.Abort)
                return Singleton<InputManager>.Instance.Input.ControlState(m_PlayerIndex, "Abort") == 1;
            else if (button == ESpecialGameButtons.FirstAbility)
                return Singleton<InputManager>.Instance.Input.ControlState(m_PlayerIndex, "FirstAbility") == 1;
            else if (button == ESpecialGameButtons.SecondAbility)
                return Singleton<InputManager>.Instance.Input.ControlState(m_PlayerIndex, "SecondAbility") == 1;

            throw new Exception("No such control");
        }
    }
}
