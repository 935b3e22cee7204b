/*
 * Scopes a capture: construction makes the given object the manager's captured object, and Dispose
 * releases it, so a using block holds capture only for its duration.
 */
using System;

namespace Obvolin
{
    class CaptureManager : IDisposable
    {
        private UIObjectManager m_Manager;
        private IUIObject m_CapturedObject;

        private CaptureManager(UIObjectManager Manager, IUIObject o)
        {
            m_Manager = Manager;
            m_CapturedObject = o;
            m_Manager.Capture(m_CapturedObject);
        }
        #region IDisposable Members

        public void Dispose()
        {
            m_Manager.ReleaseCapture(m_CapturedObject);
        }

        #endregion
    }
}
