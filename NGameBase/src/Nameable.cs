using System.Xml.Serialization;

namespace NGameBase
{
    /// <summary>
    /// something that has a name
    /// </summary>
    public class Nameable
    {
        /// <summary>
        /// Null until assigned.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }
        private string m_Name;
    }
}
