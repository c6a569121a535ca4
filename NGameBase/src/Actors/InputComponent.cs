/*
 * Actor component that links one keyboard key to a player-one input control named after the
 * component's GUID, and sends a game event each Update in which that control reads 1 while the
 * game runs with input. Setting Key or InputType registers both values again as a pair, and a key
 * of None leaves the component disabled.
 */
using System;
using NGameBase.Managers;
using XGameLibrary;

namespace NGameBase.Actors
{
    [Serializable]
    public class InputComponent : ActorComponent
    {
        /// <summary>
        /// Event that will be sent on input.
        /// </summary>
        private string m_OnInput;
        private XGameControlInput.ControlInputType m_InputType;
        private Microsoft.Xna.Framework.Input.Keys m_Key;

        public InputComponent()
        {
            RegisterMappings(Microsoft.Xna.Framework.Input.Keys.None,
                             XGameControlInput.ControlInputType.Digital);
        }

        public string OnInput
        {
            get { return m_OnInput; }
            set { m_OnInput = value; }
        }

        public XGameControlInput.ControlInputType InputType
        {
            get { return m_InputType; }
            // The setter passes the current key along, so the control is registered again with the
            // same key and the new input type.
            set
            {
                RegisterMappings(m_Key, value);
            }
        }

        public Microsoft.Xna.Framework.Input.Keys Key
        {
            get { return m_Key; }
            set
            {
                // Changing the key also re-registers the control under the same GUID name with the
                // stored input type.
                RegisterMappings(value, m_InputType);
            }
        }

        private void RegisterMappings(Microsoft.Xna.Framework.Input.Keys key,
            XGameControlInput.ControlInputType input_type)
        {
            m_Key = key;
            m_InputType = input_type;
            // Register the input control for the game-component
            InputManager.Instance.Input.AddPlayerControl(Microsoft.Xna.Framework.PlayerIndex.One, 
                GUID.ToString(), m_InputType);
            // Assign the key to the control of player one
            InputManager.Instance.Input.AssignControlInput(Microsoft.Xna.Framework.PlayerIndex.One, 
                GUID.ToString(), m_Key);

            // Example: the constructor passes Keys.None, so a new component starts disabled until
            // a real key is assigned.
            Enabled = m_Key != Microsoft.Xna.Framework.Input.Keys.None;
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gametime)
        {
            if (DataManager.Instance.RunState != DataManager.GameRunState.RunWithInput)
                return;
            // The control is named by this component's GUID, so each InputComponent polls only its
            // own binding.
            if (InputManager.Instance.Input.ControlState(
                Microsoft.Xna.Framework.PlayerIndex.One, GUID.ToString()) == 1)
            {
                // The event carries the OnInput name, this component as sender and no data.
                GameEvent e = new GameEvent(m_OnInput, this, null);
                EventManager.Instance.SendEvent(e);
            }
        }
    }
}
