// Stand-in for the standard OLE font object (StdFont) that the ExPrint control hands out as its Font.
namespace EXPRINTLib
{
    internal class FontDisp : System.MarshalByRefObject, stdole.IFontDisp
    {
        public string Name { get; set; }
        public decimal Size { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Underline { get; set; }
        public bool Strikethrough { get; set; }
        public short Weight { get; set; }
        public short Charset { get; set; }
    }
}
