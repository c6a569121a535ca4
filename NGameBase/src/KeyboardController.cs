/*
 * Keyboard input for two players: index 4 uses WASD with left Shift and Ctrl, index 5 uses the
 * arrows with right Shift and Ctrl. RegisterControls must run first to build the key map;
 * GetMovement and IsButtonPressed read the live keyboard state on each call and look keys up in
 * that map.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using NGameBase.Actors;


namespace NGameBase
{
	public class KeyboardController : IController
	{
		private int m_PlayerIndex;

		private Dictionary<String, Keys> m_InputMap;

		public String GetIconName()
		{
			if (m_PlayerIndex == 4)
				return "AWSDControl";
			return "ArrowControl";
		}

		public int GetPlayerIndex()
		{
			// One-based: index 4 reports 5.
			return m_PlayerIndex + 1;
		}

		// Maps the game actions to the keys...
		public void RegisterControls(int controller_index)
		{
			// Indices 0 to 3 throw; any index above 5 leaves the map empty, so later lookups throw
			// KeyNotFoundException.
			if (controller_index <= 3)
				throw new Exception();

			m_PlayerIndex = controller_index;

			m_InputMap = new Dictionary<string, Keys>();

			if (controller_index == 4)
			{
				m_InputMap["MoveUp"] = Keys.W;
				m_InputMap["MoveLeft"] = Keys.A;
				m_InputMap["MoveDown"] = Keys.S;
				m_InputMap["MoveRight"] = Keys.D;

				m_InputMap["Ok"] = Keys.LeftShift;
				m_InputMap["Abort"] = Keys.LeftControl;

				// Ok and FirstAbility share a key, as do Abort and SecondAbility, so one press
				// reports both buttons.
				m_InputMap["FirstAbility"] = Keys.LeftShift;
				m_InputMap["SecondAbility"] = Keys.LeftControl;

			}
			else if (controller_index == 5)
			{
				m_InputMap["MoveUp"] = Keys.Up;
				m_InputMap["MoveLeft"] = Keys.Left;
				m_InputMap["MoveDown"] = Keys.Down;
				m_InputMap["MoveRight"] = Keys.Right;

				m_InputMap["Ok"] = Keys.RightShift;
				m_InputMap["Abort"] = Keys.RightControl;

				m_InputMap["FirstAbility"] = Keys.RightShift;
				m_InputMap["SecondAbility"] = Keys.RightControl;
			}
		}

		public Vector2 GetMovement()
		{
			Vector2 movement = new Vector2();

			KeyboardState keyboardState = Keyboard.GetState();

			// Later checks overwrite earlier ones: Up and Down together give Y -1, Left and Right
			// give X 1, and diagonals stay (±1, ±1) without normalizing.
			if (keyboardState.IsKeyDown(m_InputMap["MoveUp"]))
				movement.Y = 1;

			if (keyboardState.IsKeyDown(m_InputMap["MoveDown"]))
				movement.Y = -1;

			if (keyboardState.IsKeyDown(m_InputMap["MoveLeft"]))
				movement.X = -1;

			if (keyboardState.IsKeyDown(m_InputMap["MoveRight"]))
				movement.X = 1;

			return movement;
		}

		public bool IsButtonPressed(ESpecialGameButtons button)
		{
			KeyboardState keyboardState = Keyboard.GetState();

			if (button == ESpecialGameButtons.Ok)
				return keyboardState.IsKeyDown(m_InputMap["Ok"]);
			else if (button == ESpecialGameButtons.Abort)
				return keyboardState.IsKeyDown(m_InputMap["Abort"]);
			else if (button == ESpecialGameButtons.FirstAbility)
				return keyboardState.IsKeyDown(m_InputMap["FirstAbility"]);
			else if (button == ESpecialGameButtons.SecondAbility)
				return keyboardState.IsKeyDown(m_InputMap["SecondAbility"]);

			// Any other button value throws.
			throw new Exception("No such control");
		}
	}
}
