namespace EXPRINTLib {
    using System.Runtime.InteropServices;
    
    
     /// <summary>
     /// Coclass interface of the component: what callers hold a print object by. It shares the id of
     /// IExPrint and adds the event interface. The class behind it is PrintClass.
     /// </summary>
     [Guid("9895A7AD-74B6-45DE-931A-820DCFCAC2DD")]
    public interface Print : IExPrint, _IExPrintEvents_Event {
    }
}
