/*
 * Describes one input binding for a game control: whether it is read as analog or digital, which
 * device supplies it, and one slot each for a keyboard key, a pad input and a mouse input.
 */
namespace XGameLibrary
{
    public class XGameControlInput
    {
        private ControlInputType m_InputType;
        private ControlInputSource m_Source;
        private Microsoft.Xna.Framework.Input.Keys m_Key;
        private XGameInputPad m_Pad;
        private XGameInputMouse m_Mouse;

        public enum ControlInputSource
        {
            None,
            Gamepad,
            Mouse,
            Keyboard
        };

        public enum ControlInputType
        {
            Analog,
            Digital
        };

        /// <summary>
        /// Only the analog or digital choice is given here; the source and every slot start at None
        /// until the properties set them.
        /// </summary>
        public XGameControlInput(ControlInputType type)
        {
            m_InputType = type;
            m_Key = Microsoft.Xna.Framework.Input.Keys.None;
            m_Mouse = XGameInputMouse.None;
            m_Pad = XGameInputPad.None;
            m_Source = ControlInputSource.None;
        }

        /// <summary>
        /// Each property reads or writes its field with no check, so Source can change without Key,
        /// Pad or Mouse changing.
        /// </summary>
        public ControlInputType InputType { get { return m_InputType; } set { m_InputType = value; } }
        public ControlInputSource Source { get { return m_Source; } set { m_Source = value; } }
        public Microsoft.Xna.Framework.Input.Keys Key { get { return m_Key; } set { m_Key = value; } }
        public XGameInputPad Pad { get { return m_Pad; } set { m_Pad = value; } }
        public XGameInputMouse Mouse { get { return m_Mouse; } set { m_Mouse = value; } }
    }
}
