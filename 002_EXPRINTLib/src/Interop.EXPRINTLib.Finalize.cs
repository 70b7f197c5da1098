#pragma warning disable 0465
namespace EXPRINTLib
{
    // The rest of _IExPrintEvents_EventProvider: the Finalize that Dispose calls. It unadvises every
    // sink still connected and releases the connection point.
    internal sealed partial class _IExPrintEvents_EventProvider
    {
        private void Finalize()
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    return;
                foreach (_IExPrintEvents_SinkHelper wrapperObject in m_aEventSinkHelpers)
                    m_ConnectionPoint.Unadvise(wrapperObject.m_dwCookie);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
            }
        }
    }
}
