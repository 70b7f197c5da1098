#pragma warning disable 1591, 0108, 0169, 0649

namespace EXPRINTLib
{
    
    #region Event ProvideClasses
    // Event provider classes for native connectionpoints.
    

    internal sealed partial class _IExPrintEvents_EventProvider : _IExPrintEvents_Event, System.IDisposable
    {
        // ConnectionPoint members
        private  System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

        private  System.Collections.ArrayList m_aEventSinkHelpers;

        private  System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        private  void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint tempConnectionPoint = null;
            System.Guid CLSID_ConnectionPoint = new System.Guid(new byte[] {
                    (byte)0xAE, (byte)0x50, (byte)0xF7, (byte)0x04, (byte)0x4E, (byte)0xDA, (byte)0x64, (byte)0x41, (byte)0x8D, (byte)0x7F, (byte)0x95, (byte)0x88, (byte)0xBF, (byte)0xC6, (byte)0x81, (byte)0xBA
                });
            m_ConnectionPointContainer.FindConnectionPoint( ref CLSID_ConnectionPoint, out tempConnectionPoint);
            m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint) tempConnectionPoint;
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        public  void add_Click(_IExPrintEvents_ClickEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IExPrintEvents_SinkHelper wrapperObject = new _IExPrintEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise( (object) wrapperObject, out cookie);
                wrapperObject.m_dwCookie = cookie;
                wrapperObject.m_ClickDelegate = handler;
                this.m_aEventSinkHelpers.Add( (object) wrapperObject);
            }
        }
        
        public  void remove_Click(_IExPrintEvents_ClickEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers == null)
                {
                    return ;
                }
                int count = m_aEventSinkHelpers.Count;
                for (int index = 0; index < count; index++)
                {
                    _IExPrintEvents_SinkHelper wrapperObject =  (_IExPrintEvents_SinkHelper) m_aEventSinkHelpers[index];
                    if ((wrapperObject.m_ClickDelegate != null) && wrapperObject.m_ClickDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt( index);
                        m_ConnectionPoint.Unadvise( wrapperObject.m_dwCookie);
                        if (count == 1)
                        {
                            System.Runtime.InteropServices.Marshal.ReleaseComObject( m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }
        
        public  void add_Refresh(_IExPrintEvents_RefreshEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IExPrintEvents_SinkHelper wrapperObject = new _IExPrintEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise( (object) wrapperObject, out cookie);
                wrapperObject.m_dwCookie = cookie;
                wrapperObject.m_RefreshDelegate = handler;
                this.m_aEventSinkHelpers.Add( (object) wrapperObject);
            }
        }
        
        public  void remove_Refresh(_IExPrintEvents_RefreshEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers == null)
                {
                    return ;
                }
                int count = m_aEventSinkHelpers.Count;
                for (int index = 0; index < count; index++)
                {
                    _IExPrintEvents_SinkHelper wrapperObject =  (_IExPrintEvents_SinkHelper) m_aEventSinkHelpers[index];
                    if ((wrapperObject.m_RefreshDelegate != null) && wrapperObject.m_RefreshDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt( index);
                        m_ConnectionPoint.Unadvise( wrapperObject.m_dwCookie);
                        if (count == 1)
                        {
                            System.Runtime.InteropServices.Marshal.ReleaseComObject( m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }
        
        public  void add_Refreshing(_IExPrintEvents_RefreshingEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IExPrintEvents_SinkHelper wrapperObject = new _IExPrintEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise( (object) wrapperObject, out cookie);
                wrapperObject.m_dwCookie = cookie;
                wrapperObject.m_RefreshingDelegate = handler;
                this.m_aEventSinkHelpers.Add( (object) wrapperObject);
            }
        }
        
        public  void remove_Refreshing(_IExPrintEvents_RefreshingEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers == null)
                {
                    return ;
                }
                int count = m_aEventSinkHelpers.Count;
                for (int index = 0; index < count; index++)
                {
                    _IExPrintEvents_SinkHelper wrapperObject =  (_IExPrintEvents_SinkHelper) m_aEventSinkHelpers[index];
                    if ((wrapperObject.m_RefreshingDelegate != null) && wrapperObject.m_RefreshingDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt( index);
                        m_ConnectionPoint.Unadvise( wrapperObject.m_dwCookie);
                        if (count == 1)
                        {
                            System.Runtime.InteropServices.Marshal.ReleaseComObject( m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }
        
        public  void add_AnchorClick(_IExPrintEvents_AnchorClickEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IExPrintEvents_SinkHelper wrapperObject = new _IExPrintEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise( (object) wrapperObject, out cookie);
                wrapperObject.m_dwCookie = cookie;
                wrapperObject.m_AnchorClickDelegate = handler;
                this.m_aEventSinkHelpers.Add( (object) wrapperObject);
            }
        }
        
        public  void remove_AnchorClick(_IExPrintEvents_AnchorClickEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers == null)
                {
                    return ;
                }
                int count = m_aEventSinkHelpers.Count;
                for (int index = 0; index < count; index++)
                {
                    _IExPrintEvents_SinkHelper wrapperObject =  (_IExPrintEvents_SinkHelper) m_aEventSinkHelpers[index];
                    if ((wrapperObject.m_AnchorClickDelegate != null) && wrapperObject.m_AnchorClickDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt( index);
                        m_ConnectionPoint.Unadvise( wrapperObject.m_dwCookie);
                        if (count == 1)
                        {
                            System.Runtime.InteropServices.Marshal.ReleaseComObject( m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }
        
        public  _IExPrintEvents_EventProvider(  object container)
        {
            m_ConnectionPointContainer = ( System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)  container;
        }
        
        public  void Dispose()
        {
            this.Finalize();
            System.GC.SuppressFinalize( this);
        }
    }// class _IExPrintEvents_EventProvider
    #endregion

}
