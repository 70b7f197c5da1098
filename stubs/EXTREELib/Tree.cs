// Stand-in for the Exontrol Tree ActiveX control (interop EXTREELib, ProgID "Exontrol.Tree"), a native
// renderer that cannot run here. The tree is the list half of the Gantt stand-in: the same columns
// (a column named in a cell call is added when missing) and items (handles, parents, captions,
// cell data, expansion and selection), without a chart. It keeps the pictures named for <img> tags.
// A host that creates ActiveX items by ProgID finds the class by its ProgId attribute.
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace EXTREELib
{
    [ProgId("Exontrol.Tree")]
    public class Tree : EXGANTTLib.GanttObject
    {
        private readonly EXGANTTLib.Gantt myList = new EXGANTTLib.Gantt();
        private readonly Dictionary<string, object> myPictures = new Dictionary<string, object>();

        public EXGANTTLib.Columns Columns { get { return myList.Columns; } }
        public EXGANTTLib.Items Items { get { return myList.Items; } }

        public void BeginUpdate() { myList.BeginUpdate(); }
        public void EndUpdate() { myList.EndUpdate(); }

        /// <summary>A picture (file name or picture object) that captions show with &lt;img&gt;Key&lt;/img&gt;.</summary>
        public object get_HTMLPicture(string Key) { object p; return myPictures.TryGetValue(Key, out p) ? p : null; }
        public void set_HTMLPicture(string Key, object pVal) { myPictures[Key] = pVal; }
    }
}
