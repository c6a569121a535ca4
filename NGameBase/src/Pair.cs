namespace NGameBase
{
    /// <summary>
    /// Two values kept together, e.g. an animation frame's tile index and whether it is flipped.
    /// </summary>
    public class Pair<T1, T2>
    {
        private T1 m_First;
        private T2 m_Second;

        public T1 First
        {
            get { return m_First; }
            set { m_First = value; }
        }

        public T2 Second
        {
            get { return m_Second; }
            set { m_Second = value; }
        }
    }
}
