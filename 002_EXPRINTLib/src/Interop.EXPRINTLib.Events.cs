/*
 * Declares a dispatch-only COM event interface with four events, plus a delegate for each event
 * whose parameters match the corresponding interface method.
 */
namespace EXPRINTLib
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    /// <summary>
    /// Calls arrive through IDispatch::Invoke and are routed by dispatch ID, so each DispId must
    /// equal the one the event source fires.
    /// </summary>
    [ComImport, Guid("04F750AE-DA4E-4164-8D7F-9588BFC681BA"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public interface _IExPrintEvents
    {
        /// <summary>
        /// -600 and -550 are the standard click and refresh dispatch IDs.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(-600)]
        void Click(int ID, int SelectedID);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(-550)]
        void Refresh();
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(1)]
        void Refreshing();
        /// <summary>
        /// Both strings cross as BSTRs, the same marshalling the AnchorClick delegate declares.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(450)]
        void AnchorClick([MarshalAs(UnmanagedType.BStr)] string AnchorID, [MarshalAs(UnmanagedType.BStr)] string Options);
    }

    /// <summary>
    /// ComVisible(false) hides these delegates from COM.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IExPrintEvents_AnchorClickEventHandler([MarshalAs(UnmanagedType.BStr)] string AnchorID, [MarshalAs(UnmanagedType.BStr)] string Options);

    [ComVisible(false)]
    public delegate void _IExPrintEvents_ClickEventHandler(int ID, int SelectedID);

    [ComVisible(false)]
    public delegate void _IExPrintEvents_RefreshEventHandler();

    [ComVisible(false)]
    public delegate void _IExPrintEvents_RefreshingEventHandler();
}
