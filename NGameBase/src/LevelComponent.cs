using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace NGameBase
{
    /// <summary>
    /// A LevelComponent is a base-class for most objects on the level inkluding the level itself.
    /// </summary>
    [Serializable]
    public class LevelComponent
    {
        [Category("General")]
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        [Category("General")]
        public virtual bool Enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        [XmlIgnore]
        public string GUID
        {
            get { return m_Guid.ToString(); }
        }

        /// <summary>
        /// Get an string containing the full guid path which is a unique identifier for this particular LevelComponent in the level.
        /// </summary>
        /// <returns>String of the full guid path to the LevelComponent</returns>
        public string GetFullGUIDPath()
        {
            string guid_path = GUID;
            for (LevelComponent c = m_Parent; c != null; c = c.Parent)
                guid_path = c.GUID + "/" + guid_path;
            return guid_path;
        }
        [Browsable(false), XmlIgnore]
        public LevelComponent Parent
        {
            get { return m_Parent; }
            set { m_Parent = value; }
        }

        /// <summary>
        /// Every new instance gets a fresh GUID and is named after its runtime type; the GUID is
        /// not serialized, so a loaded copy gets new ones.
        /// </summary>
        public LevelComponent()
        {
            m_Guid = Guid.NewGuid();
            Name = GetType().Name;
            m_Enabled = true;
        }

        protected bool m_Enabled = true;
        private string m_Name;
        private Guid m_Guid;
        private LevelComponent m_Parent;
    }
}
