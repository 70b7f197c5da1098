/*
 * Binds a .NET class to the creatable COM print coclass: every method is extern with InternalCall,
 * so the runtime forwards each call to the COM object instead of running .NET code. It exposes the
 * IExPrint members with the same DispIds and marshalling, implements Print and IPrintExt, and
 * raises COM events through _IExPrintEvents_Event. Signatures here must match IExPrint exactly,
 * since calls through either one reach the same COM object.
 */
namespace EXPRINTLib {
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    
    
     /// <summary>
     /// TypeLibType 2 is FCanCreate, ClassInterface 0 is ClassInterfaceType.None, and the event
     /// source list is separated and ended by null characters.
     /// </summary>
     [ComImport()]
     [TypeLibType(2)]
     [ClassInterface((short)0)]
     [Guid("4DEB0D2B-6EBD-4A22-9835-48AB9CDC8088")]
     [ComSourceInterfaces("EXPRINTLib._IExPrintEvents\0\0")]
    public class PrintClass : IExPrint, Print, _IExPrintEvents_Event, IPrintExt {
        
         /// <summary>
         /// Hidden, restricted member (TypeLibFunc 65) kept with DispId 65535 to mirror IExPrint.
         /// </summary>
         [DispId(65535)]
         [TypeLibFunc(65)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void __FAILEDTOIMPORTACTIVEX([ComAliasName("stdole.OLE_XPOS_PIXELS")] int X, [ComAliasName("stdole.OLE_YPOS_PIXELS")] int Y);
        
         [DispId(-512)]
         [SpecialName]
         [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void let_Font([In()] [MarshalAs(UnmanagedType.Interface)] [ComAliasName("stdole.IFontDisp")] stdole.IFontDisp ppFont);
        
         /// <summary>
         /// Hands the object to the COM side as a raw IUnknown pointer, not through IDispatch.
         /// </summary>
         [DispId(2)]
         [SpecialName]
         [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void let_PrintExt([In()] [MarshalAs(UnmanagedType.IUnknown)] object pVal);
        
         /// <summary>
         /// ShowUI may be omitted; C# then passes Type.Missing, which goes out as a missing
         /// VARIANT.
         /// </summary>
         [DispId(3)]
         [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void DoPrint([In()] [MarshalAs(UnmanagedType.Struct)] [Optional()] object ShowUI);
        
         [DispId(4)]
         [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Preview();
        
         /// <summary>
         /// The getter and setter of the ItemCaption indexed property share DispId 15 and are keyed
         /// by ItemCaptionEnum.
         /// </summary>
         [DispId(15)]
         [SpecialName]
         [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string get_ItemCaption(ItemCaptionEnum Item);

         [DispId(15)]
         [SpecialName]
         [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void set_ItemCaption(ItemCaptionEnum Item, [In()] [MarshalAs(UnmanagedType.BStr)] string pVal);
        
         /// <summary>
         /// Only Key is required; the other three VARIANTs may be omitted.
         /// </summary>
         [DispId(16)]
         [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void ExtraCaption([In()] [MarshalAs(UnmanagedType.Struct)] object Key, [In()] [MarshalAs(UnmanagedType.Struct)] [Optional()] object Caption, [In()] [MarshalAs(UnmanagedType.Struct)] [Optional()] object Position, [In()] [MarshalAs(UnmanagedType.Struct)] [Optional()] object Alignment);
        
         [DispId(19)]
         [SpecialName]
         [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string get_Encode64([MarshalAs(UnmanagedType.Struct)] object Picture);
        
         [DispId(20)]
         [SpecialName]
         [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string get_Encode64Icons([MarshalAs(UnmanagedType.Struct)] object Icons);
        
         [DispId(-550)]
         [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Refresh();
        
         /// <summary>
         /// ItemToolTip works like ItemCaption, under DispId 26.
         /// </summary>
         [DispId(26)]
         [SpecialName]
         [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string get_ItemToolTip(ItemCaptionEnum Item);

         [DispId(26)]
         [SpecialName]
         [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void set_ItemToolTip(ItemCaptionEnum Item, [In()] [MarshalAs(UnmanagedType.BStr)] string pVal);
        
         [DispId(27)]
         [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Images([MarshalAs(UnmanagedType.Struct)] object Handle);
        
         /// <summary>
         /// Both arguments are optional VARIANTs; the int result comes straight from the COM
         /// method.
         /// </summary>
         [DispId(28)]
         [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int ReplaceIcon([In()] [MarshalAs(UnmanagedType.Struct)] [Optional()] object Icon, [In()] [MarshalAs(UnmanagedType.Struct)] [Optional()] object Index);
        
         /// <summary>
         /// The HTMLPicture getter and setter share DispId 29 and use the string Key as their
         /// index.
         /// </summary>
         [DispId(29)]
         [SpecialName]
         [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object get_HTMLPicture([MarshalAs(UnmanagedType.BStr)] string Key);

         [DispId(29)]
         [SpecialName]
         [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void set_HTMLPicture([MarshalAs(UnmanagedType.BStr)] string Key, [In()] [MarshalAs(UnmanagedType.Struct)] object pVal);
        
         [DispId(40)]
         [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int CopyTo([MarshalAs(UnmanagedType.BStr)] string Path);
        
         /// <summary>
         /// DrawPage has no DispId because IPrintExt is IUnknown-based, so it is reached only
         /// through the vtable.
         /// </summary>
         [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void DrawPage([In()] [MarshalAs(UnmanagedType.Struct)] object Options, int hDC, [MarshalAs(UnmanagedType.Interface)] Page Page, ref bool pbContinue);
    }
}
