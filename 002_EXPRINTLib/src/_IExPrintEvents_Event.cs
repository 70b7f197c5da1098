namespace EXPRINTLib {
    using System.Runtime.InteropServices;
    
    
     /// <summary>
     /// Managed side of the component's events (_IExPrintEvents). Its add_/remove_ accessors are
     /// the plain methods of _IExPrintEvents_EventProvider, so the interface itself is a marker.
     /// </summary>
     [ComEventInterface(typeof(_IExPrintEvents), typeof(_IExPrintEvents_EventProvider))]
     [ComVisible(false)]
    public interface _IExPrintEvents_Event {
    }
}
