/*
 * Receives _IExPrintEvents calls from the COM object and forwards each one to its matching public
 * delegate field, doing nothing when that field is null. m_dwCookie keeps an int cookie that stays
 * 0 until it is set. The internal constructor starts every field at zero or null.
 */
namespace EXPRINTLib {
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    
    
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class _IExPrintEvents_SinkHelper : _IExPrintEvents {
        
        public _IExPrintEvents_ClickEventHandler m_ClickDelegate;
        
        public _IExPrintEvents_RefreshEventHandler m_RefreshDelegate;
        
        public _IExPrintEvents_RefreshingEventHandler m_RefreshingDelegate;
        
        public _IExPrintEvents_AnchorClickEventHandler m_AnchorClickDelegate;
        
        public int m_dwCookie;
        
        public void Click(int a, int b) {
            // The null check lets an event with no subscribed handler arrive without throwing.
            if ((this.m_ClickDelegate != null)) {
                this.m_ClickDelegate(a, b);
            }
        }
        
        public void Refresh() {
            if ((this.m_RefreshDelegate != null)) {
                this.m_RefreshDelegate();
            }
        }
        
        public void Refreshing() {
            if ((this.m_RefreshingDelegate != null)) {
                this.m_RefreshingDelegate();
            }
        }
        
        public void AnchorClick(string a, string b) {
            if ((this.m_AnchorClickDelegate != null)) {
                this.m_AnchorClickDelegate(a, b);
            }
        }
        
        /// <summary>
        /// Internal, so only code in this assembly can create a sink.
        /// </summary>
        internal _IExPrintEvents_SinkHelper() {
            this.m_dwCookie = 0;
            this.m_ClickDelegate = null;
            this.m_RefreshDelegate = null;
            this.m_RefreshingDelegate = null;
            this.m_AnchorClickDelegate = null;
        }
    }
}
