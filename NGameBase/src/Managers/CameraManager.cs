/*
 * Holds the camera that is currently active, starting with a new default Camera that callers may
 * replace.
 */
namespace NGameBase.Managers
{
    public class CameraManager : Singleton<CameraManager>
    {
        private Camera m_ActiveCamera;
        public Camera ActiveCamera
        {
            get { return m_ActiveCamera; }
            set { m_ActiveCamera = value; }
        }

        private CameraManager()
        {
            m_ActiveCamera = new Camera();
        }
    }
}
