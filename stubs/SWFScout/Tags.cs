// Part of the SWFScout stand-in: the SWF tags a FlashMovie collects. Definitions that other calls
// still change (alpha of a bitmap, fill of a shape, position and name of a placed object, button
// states) are encoded only when the movie is saved.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace SWFScout
{
    internal class Tag
    {
        public int Code;
        public byte[] Data;
        public Tag(int code, byte[] data) { Code = code; Data = data; }
        public virtual byte[] Body() { return Data; }
    }

    /// <summary>DefineBitsLossless (20), or DefineBitsLossless2 (36) once an alpha mask is loaded.</summary>
    internal class ImageTag : Tag
    {
        public int Id, Width, Height;
        public string FileName, AlphaFileName;

        public ImageTag(int id, string fileName) : base(20, null) { Id = id; FileName = fileName; }

        public override byte[] Body()
        {
            int[] argb = Pixels(FileName, out Width, out Height);
            if (AlphaFileName != null)
            {
                int mw, mh;
                int[] mask = Pixels(AlphaFileName, out mw, out mh);
                // The mask's brightness is the alpha: white opaque, black transparent.
                for (int y = 0; y < Height; y++)
                    for (int x = 0; x < Width; x++)
                    {
                        int m = mask[(y * mh / Height) * mw + x * mw / Width];
                        int alpha = (((m >> 16) & 0xFF) + ((m >> 8) & 0xFF) + (m & 0xFF)) / 3;
                        argb[y * Width + x] = (alpha << 24) | (argb[y * Width + x] & 0xFFFFFF);
                    }
                Code = 36;
            }
            byte[] data = new byte[argb.Length * 4];
            for (int i = 0; i < argb.Length; i++)
            {
                int p = argb[i], a = Code == 36 ? (p >> 24) & 0xFF : 255;
                // Lossless: reserved byte 0, R, G, B; Lossless2: A and the colour premultiplied by it.
                data[i * 4] = (byte)(Code == 36 ? a : 0);
                data[i * 4 + 1] = (byte)(((p >> 16) & 0xFF) * a / 255);
                data[i * 4 + 2] = (byte)(((p >> 8) & 0xFF) * a / 255);
                data[i * 4 + 3] = (byte)((p & 0xFF) * a / 255);
            }
            var w = new SwfWriter();
            w.UI16(Id); w.UI8(5); w.UI16(Width); w.UI16(Height);
            w.Bytes(SwfWriter.Zlib(data));
            return w.ToArray();
        }

        static int[] Pixels(string fileName, out int width, out int height)
        {
            using (var bitmap = new Bitmap(fileName))
            {
                width = bitmap.Width;
                height = bitmap.Height;
                BitmapData bd = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                int[] pixels = new int[width * height];
                for (int y = 0; y < height; y++)
                    Marshal.Copy(bd.Scan0 + y * bd.Stride, pixels, y * width, width);
                bitmap.UnlockBits(bd);
                return pixels;
            }
        }
    }

    /// <summary>DefineShape3 (32): rectangles (rounded when a radius is given) with one solid or bitmap fill.</summary>
    internal class ShapeTag : Tag
    {
        public int Id;
        public List<int[]> Rects = new List<int[]>(); // x1, y1, x2, y2, corner radius
        public int[] Bounds;
        public int[] Rgba = { 255, 255, 255, 255 };
        public ImageTag Image;
        public SWFFillImageMode Mode;
        public bool Defined;

        public ShapeTag(int id) : base(32, null) { Id = id; }

        public override byte[] Body()
        {
            int[] b = Bounds;
            if (b == null && Rects.Count > 0)
            {
                b = (int[])Rects[0].Clone();
                foreach (int[] r in Rects)
                    b = new[] { Math.Min(b[0], r[0]), Math.Min(b[1], r[1]), Math.Max(b[2], r[2]), Math.Max(b[3], r[3]) };
            }
            b = b ?? new int[4];
            var w = new SwfWriter();
            w.UI16(Id);
            w.Rect(b[0], b[1], b[2], b[3]);
            w.UI8(1); // one fill style
            if (Image == null)
            {
                w.UI8(0x00);
                foreach (int c in Rgba) w.UI8(c);
            }
            else
            {
                // Clipped bitmap fill; the matrix maps bitmap pixels onto the shape's twips.
                int[] r = Rects.Count > 0 ? Rects[0] : b;
                w.UI8(0x41);
                w.UI16(Image.Id);
                if (Mode == SWFFillImageMode.imFIT)
                    w.Matrix((double)(r[2] - r[0]) / Image.Width, (double)(r[3] - r[1]) / Image.Height, r[0], r[1]);
                else
                    w.Matrix(20, 20, r[0], r[1]);
            }
            w.UI8(0); // no line styles
            w.UB(4, 1); w.UB(4, 0); // fill and line index bits
            bool first = true;
            foreach (int[] r in Rects)
            {
                int rad = Math.Min(r[4], Math.Min(r[2] - r[0], r[3] - r[1]) / 2);
                int dx = r[2] - r[0] - 2 * rad, dy = r[3] - r[1] - 2 * rad;
                // style change: move to the top edge, fill style 1 (on the right of a clockwise path)
                w.UB(1, 0); w.UB(1, 0); w.UB(1, 0); w.UB(1, first ? 1 : 0); w.UB(1, 0); w.UB(1, 1);
                int n = SwfWriter.Bits(r[0] + rad, r[1]);
                w.UB(5, n); w.UB(n, r[0] + rad); w.UB(n, r[1]);
                if (first) w.UB(1, 1);
                first = false;
                Line(w, dx, 0); Curve(w, rad, 0, 0, rad);
                Line(w, 0, dy); Curve(w, 0, rad, -rad, 0);
                Line(w, -dx, 0); Curve(w, -rad, 0, 0, -rad);
                Line(w, 0, -dy); Curve(w, 0, -rad, rad, 0);
            }
            w.UB(6, 0); // end of shape
            return w.ToArray();
        }

        static void Line(SwfWriter w, int dx, int dy)
        {
            if (dx == 0 && dy == 0) return;
            int n = Math.Max(2, SwfWriter.Bits(dx, dy));
            w.UB(1, 1); w.UB(1, 1); w.UB(4, n - 2); w.UB(1, 1); w.UB(n, dx); w.UB(n, dy);
        }

        static void Curve(SwfWriter w, int cx, int cy, int ax, int ay)
        {
            if (cx == 0 && cy == 0 && ax == 0 && ay == 0) return;
            int n = Math.Max(2, SwfWriter.Bits(cx, cy, ax, ay));
            w.UB(1, 1); w.UB(1, 0); w.UB(4, n - 2); w.UB(n, cx); w.UB(n, cy); w.UB(n, ax); w.UB(n, ay);
        }
    }

    /// <summary>PlaceObject2 (26): a character at a depth, with its position and instance name.</summary>
    internal class PlaceTag : Tag
    {
        public int Depth, CharacterId, X, Y;
        public string Name;

        public PlaceTag(int characterId, int depth) : base(26, null) { CharacterId = characterId; Depth = depth; }

        public override byte[] Body()
        {
            var w = new SwfWriter();
            w.UI8(0x06 | (Name != null ? 0x20 : 0)); // has matrix, has character (, has name)
            w.UI16(Depth);
            w.UI16(CharacterId);
            w.Matrix(1, 1, X, Y);
            if (Name != null) w.String(Name);
            return w.ToArray();
        }
    }

    /// <summary>DefineSprite (39): a one-frame movie clip holding placed shapes.</summary>
    internal class SpriteTag : Tag
    {
        public int Id;
        public bool Defined;
        public List<PlaceTag> Places = new List<PlaceTag>();

        public SpriteTag(int id) : base(39, null) { Id = id; }

        public override byte[] Body()
        {
            var w = new SwfWriter();
            w.UI16(Id);
            w.UI16(1);
            foreach (PlaceTag p in Places) w.Tag(p.Code, p.Body(), false);
            w.Tag(1, new byte[0], false); // ShowFrame
            w.Tag(0, new byte[0], false); // End
            return w.ToArray();
        }
    }

    /// <summary>DefineButton2 (34): shape records per state and the compiled event actions.</summary>
    internal class ButtonTag : Tag
    {
        public int Id;
        public bool TrackAsMenu, Defined;
        public List<int[]> Records = new List<int[]>(); // shape id, state bits
        public List<KeyValuePair<int, byte[]>> Events = new List<KeyValuePair<int, byte[]>>(); // condition bits, actions

        public ButtonTag(int id) : base(34, null) { Id = id; }

        public override byte[] Body()
        {
            var records = new SwfWriter();
            for (int i = 0; i < Records.Count; i++)
            {
                records.UB(4, 0); records.UB(4, Records[i][1]);
                records.UI16(Records[i][0]);
                records.UI16(i + 1);
                records.Matrix(1, 1, 0, 0);
                records.UB(1, 0); records.UB(1, 0); records.UB(4, 1); // colour transform without terms
                records.Align();
            }
            records.UI8(0);
            byte[] recordBytes = records.ToArray();
            var w = new SwfWriter();
            w.UI16(Id);
            w.UI8(TrackAsMenu ? 1 : 0);
            w.UI16(Events.Count > 0 ? 2 + recordBytes.Length : 0);
            w.Bytes(recordBytes);
            for (int i = 0; i < Events.Count; i++)
            {
                byte[] actions = Events[i].Value;
                w.UI16(i < Events.Count - 1 ? 4 + actions.Length + 1 : 0);
                w.UI8(Events[i].Key); w.UI8(0);
                w.Bytes(actions); w.UI8(0);
            }
            return w.ToArray();
        }
    }
}
