/*
 * IUnknown-based callback interface whose one method draws a page into a device context handle and
 * may change the by-reference continue flag.
 */
namespace EXPRINTLib {
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    
    
     [ComImport()]
     [InterfaceType(1)]
     [Guid("9A7B1864-C090-4E42-B41D-4E21712EA23A")]
    public interface IPrintExt {
        
         [MethodImpl(MethodImplOptions.InternalCall)]
        void DrawPage([In()] [MarshalAs(UnmanagedType.Struct)] object Options, int hDC, [MarshalAs(UnmanagedType.Interface)] Page Page, ref bool pbContinue);
    }
}
