using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Resources;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

// Writes the .resources files of the add-on's forms (res/*.resources, embedded by BxPPSAddOn.csproj under
// these names) with blank placeholders, as many images as each form indexes. Not part of the build; run with mono:
//   mcs -r:System.Windows.Forms.dll -r:System.Drawing.dll MakePlaceholders.cs && mono MakePlaceholders.exe 001_ValmeTor/res
// The image lists' streams are written by hand: mono's ImageListStreamer cannot serialize one made from a list.
class Gen {
    static Bitmap Blank(int w, int h) {
        var b = new Bitmap(w, h, PixelFormat.Format32bppArgb);
        using (var g = Graphics.FromImage(b)) g.Clear(Color.Transparent);
        return b;
    }
    // An ImageListStreamer's serialized form: "Data" = "MSFt" + run-length pairs (count, byte) of
    // the image list header and one 32-bit bitmap holding the images 4 to a row, here all blank.
    [Serializable]
    class Strip : ISerializable {
        readonly int count;
        public Strip(int count) { this.count = count; }
        public void GetObjectData(SerializationInfo info, StreamingContext context) {
            info.SetType(typeof(ImageListStreamer));
            int cols = 4, rows = (count + cols - 1) / cols, w = cols * 16, h = rows * 16;
            var ms = new MemoryStream(); var b = new BinaryWriter(ms);
            b.Write((ushort)0x4C49); b.Write((ushort)0x101);                       // "IL", version
            b.Write((ushort)count); b.Write((ushort)count); b.Write((ushort)cols);  // images, max, grow
            b.Write((ushort)16); b.Write((ushort)16); b.Write(0xFFFFFFFF);          // size, no back colour
            b.Write((ushort)0x20);                                                  // 32-bit colour, no mask
            for (int i = 0; i < 4; i++) b.Write((short)-1);                         // no overlays
            int pixels = w * h * 4;
            b.Write((byte)'B'); b.Write((byte)'M'); b.Write(14 + 40); b.Write(0); b.Write(14 + 40);      // size of the headers; the bits follow
            b.Write(40); b.Write(w); b.Write(h); b.Write((short)1); b.Write((short)32);
            b.Write(0); b.Write(pixels); b.Write(0); b.Write(0); b.Write(0); b.Write(0);
            b.Write(new byte[pixels]);
            var raw = ms.ToArray();
            var data = new MemoryStream(); data.Write(new byte[] { 77, 83, 70, 116 }, 0, 4);
            for (int i = 0; i < raw.Length; ) {
                int n = 1; while (i + n < raw.Length && n < 255 && raw[i + n] == raw[i]) n++;
                data.WriteByte((byte)n); data.WriteByte(raw[i]); i += n;
            }
            info.AddValue("Data", data.ToArray());
        }
    }
    static Icon BlankIcon() {
        // one 16x16 32-bit image, all pixels transparent (ICO header + BITMAPINFOHEADER + XOR + AND mask)
        var ms = new MemoryStream(); var w = new BinaryWriter(ms);
        int xor = 16 * 16 * 4, and = 16 * 4, size = 40 + xor + and;
        w.Write((short)0); w.Write((short)1); w.Write((short)1);
        w.Write((byte)16); w.Write((byte)16); w.Write((byte)0); w.Write((byte)0);
        w.Write((short)1); w.Write((short)32); w.Write(size); w.Write(22);
        w.Write(40); w.Write(16); w.Write(32); w.Write((short)1); w.Write((short)32);
        w.Write(0); w.Write(xor + and); w.Write(0); w.Write(0); w.Write(0); w.Write(0);
        w.Write(new byte[xor]);
        var mask = new byte[and]; for (int i = 0; i < and; i++) mask[i] = 0xFF; w.Write(mask);
        ms.Position = 0;
        return new Icon(ms);
    }
    static void Write(string file, params object[] pairs) {
        using (var rw = new ResourceWriter(file))
            for (int i = 0; i < pairs.Length; i += 2) {
                if (pairs[i + 1] is Strip) {
                    // stored under ImageListStreamer's own type name, which its serialized form carries
                    var ms = new MemoryStream();
                    new BinaryFormatter().Serialize(ms, pairs[i + 1]);
                    rw.AddResourceData((string)pairs[i], typeof(ImageListStreamer).AssemblyQualifiedName, ms.ToArray());
                } else rw.AddResource((string)pairs[i], pairs[i + 1]);
            }
        Console.WriteLine("wrote " + file);
    }
    static void Main(string[] args) {
        string d = args[0];
        Write(Path.Combine(d, "ValmeTor.ObneTecForms.UC_BoMTreeView.resources"), "Images.ImageStream", new Strip(11));
        Write(Path.Combine(d, "ValmeTor.BxPPSForms.UC_BoMUsage.resources"), "Images.ImageStream", new Strip(11));
        Write(Path.Combine(d, "ValmeTor.BxPPSForms.UC_MRPResult.resources"), "gridImageList.ImageStream", new Strip(4));
        Write(Path.Combine(d, "ValmeTor.BxPPSForms.WinFrm_MRPResults.resources"), "gridImageList.ImageStream", new Strip(4), "$this.Icon", BlankIcon());
        Write(Path.Combine(d, "ValmeTor.BxPPSForms.WinFrm_AllocationDebug.resources"),
            "myMoveFirstButton.Image", Blank(16, 16), "myMovePrevButton.Image", Blank(16, 16),
            "myMoveNextButton.Image", Blank(16, 16), "myMoveLastButton.Image", Blank(16, 16));
        Write(Path.Combine(d, "ValmeTor.BxPPSForms.Compatibility.Frm_OperationSequenceDiagram.resources"),
            "GanttControl.OcxState", new AxHost.State(new MemoryStream(), 1, false, null),
            "LinkProdOrder.Image", Blank(16, 16), "LinkItem.Image", Blank(16, 16), "$this.Icon", BlankIcon());
        Write(Path.Combine(d, "GalnoVik.GalnoVikFilterForm.resources"), "ImageList.ImageStream", new Strip(7));
    }
}
