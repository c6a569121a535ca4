/*
 * Forwards text to the ILog set through SetLogger; until one is set, Log does nothing.
 */
namespace NGameBase
{
    public class Logger : Singleton<Logger>
    {
        private Logger()
        {
        }
        public void SetLogger(ILog log)
        {
            m_Log = log;
        }
        public void Log(string text)
        {
            if (m_Log != null)
                m_Log.Log(text);
        }

        private ILog m_Log;
    }
}
