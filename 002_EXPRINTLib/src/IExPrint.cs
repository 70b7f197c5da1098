/*
 * Declares the dual COM interface of the print object, through which .NET code calls it: caption
 * and font setup, print and preview, indexed captions, tooltips and pictures, icon handling and
 * per-field settings. Calls through the vtable follow declaration order, so members must keep
 * their order. Methods tagged SpecialName are property accessors, and a get_/set_ pair sharing one
 * DispId forms a single indexed property.
 */
namespace EXPRINTLib {
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    
    
     /// <summary>
     /// TypeLibType 4160 combines the FDual and FDispatchable flags, so the interface can be called
     /// both through its vtable and through IDispatch.
     /// </summary>
     [ComImport()]
     [Guid("9895A7AD-74B6-45DE-931A-820DCFCAC2DD")]
     [TypeLibType(4160)]
    public interface IExPrint {
        
         /// <summary>
         /// TypeLibFunc 65 marks this member hidden and restricted in the type library.
         /// </summary>
         [DispId(65535)]
         [TypeLibFunc(65)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void __FAILEDTOIMPORTACTIVEX([ComAliasName("stdole.OLE_XPOS_PIXELS")] int X, [ComAliasName("stdole.OLE_YPOS_PIXELS")] int Y);
        
         /// <summary>
         /// DispId -512 is the standard font property; let_Font assigns a font by reference, while
         /// the Font property below only reads it.
         /// </summary>
         [DispId(-512)]
         [SpecialName]
         [MethodImpl(MethodImplOptions.InternalCall)]
        void let_Font([In()] [MarshalAs(UnmanagedType.Interface)] [ComAliasName("stdole.IFontDisp")] stdole.IFontDisp ppFont);
        
         [DispId(2)]
         [SpecialName]
         [MethodImpl(MethodImplOptions.InternalCall)]
        void let_PrintExt([In()] [MarshalAs(UnmanagedType.IUnknown)] object pVal);
        
         /// <summary>
         /// Callers may omit ShowUI; it then goes to COM as a missing VARIANT.
         /// </summary>
         [DispId(3)]
         [MethodImpl(MethodImplOptions.InternalCall)]
        void DoPrint([In()] [MarshalAs(UnmanagedType.Struct)] [Optional()] object ShowUI);
        
         [DispId(4)]
         [MethodImpl(MethodImplOptions.InternalCall)]
        void Preview();
        
         /// <summary>
         /// ItemCaption is indexed by ItemCaptionEnum: this getter and the setter below share
         /// DispId 15 and read and write the text of one item.
         /// </summary>
         [DispId(15)]
         [SpecialName]
         [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_ItemCaption(ItemCaptionEnum Item);

         [DispId(15)]
         [SpecialName]
         [MethodImpl(MethodImplOptions.InternalCall)]
        void set_ItemCaption(ItemCaptionEnum Item, [In()] [MarshalAs(UnmanagedType.BStr)] string pVal);
        
         /// <summary>
         /// Key is required; Caption, Position and Alignment are optional VARIANTs, so a call may
         /// pass only some of them.
         /// </summary>
         [DispId(16)]
         [MethodImpl(MethodImplOptions.InternalCall)]
        void ExtraCaption([In()] [MarshalAs(UnmanagedType.Struct)] object Key, [In()] [MarshalAs(UnmanagedType.Struct)] [Optional()] object Caption, [In()] [MarshalAs(UnmanagedType.Struct)] [Optional()] object Position, [In()] [MarshalAs(UnmanagedType.Struct)] [Optional()] object Alignment);
        
         [DispId(19)]
         [SpecialName]
         [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_Encode64([MarshalAs(UnmanagedType.Struct)] object Picture);
        
         [DispId(20)]
         [SpecialName]
         [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_Encode64Icons([MarshalAs(UnmanagedType.Struct)] object Icons);
        
         /// <summary>
         /// DispId -550 is the standard Refresh method identifier.
         /// </summary>
         [DispId(-550)]
         [MethodImpl(MethodImplOptions.InternalCall)]
        void Refresh();
        
         [DispId(26)]
         [SpecialName]
         [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_ItemToolTip(ItemCaptionEnum Item);

         [DispId(26)]
         [SpecialName]
         [MethodImpl(MethodImplOptions.InternalCall)]
        void set_ItemToolTip(ItemCaptionEnum Item, [In()] [MarshalAs(UnmanagedType.BStr)] string pVal);
        
         [DispId(27)]
         [MethodImpl(MethodImplOptions.InternalCall)]
        void Images([MarshalAs(UnmanagedType.Struct)] object Handle);
        
         [DispId(28)]
         [MethodImpl(MethodImplOptions.InternalCall)]
        int ReplaceIcon([In()] [MarshalAs(UnmanagedType.Struct)] [Optional()] object Icon, [In()] [MarshalAs(UnmanagedType.Struct)] [Optional()] object Index);
        
         /// <summary>
         /// HTMLPicture is keyed by string: the getter returns a VARIANT and the setter stores one
         /// under the same key.
         /// </summary>
         [DispId(29)]
         [SpecialName]
         [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object get_HTMLPicture([MarshalAs(UnmanagedType.BStr)] string Key);

         [DispId(29)]
         [SpecialName]
         [MethodImpl(MethodImplOptions.InternalCall)]
        void set_HTMLPicture([MarshalAs(UnmanagedType.BStr)] string Key, [In()] [MarshalAs(UnmanagedType.Struct)] object pVal);
        
         [DispId(40)]
         [MethodImpl(MethodImplOptions.InternalCall)]
        int CopyTo([MarshalAs(UnmanagedType.BStr)] string Path);
        
         /// <summary>
         /// The print object's properties as callers use them (their DispIds are not known here):
         /// the page caption, its font, position and alignment, the page orientation, the settings
         /// by field (values go as boxed ints) and the object to print.
         /// </summary>
        string Caption { set; }
        /// <summary>
        /// Font is read-only here; assign a font through let_Font.
        /// </summary>
        stdole.IFontDisp Font { get; }
        PositionEnum CaptionPosition { set; }
        AlignmentEnum CaptionAlignment { set; }
        PageOrientationEnum PageOrientation { set; }
        object get_Settings(FieldsEnum Field);
        void set_Settings(FieldsEnum Field, object pVal);
        object PrintExt { set; }
    }
}
