// Part of the SWFScout stand-in: writes the SWF binary records (bytes, bit fields, RECT, MATRIX,
// tag headers) and zlib streams.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace SWFScout
{
    internal class SwfWriter
    {
        readonly MemoryStream myStream = new MemoryStream();
        int myBits, myBitCount;

        public void UI8(int v) { Align(); myStream.WriteByte((byte)v); }
        public void UI16(int v) { UI8(v); UI8(v >> 8); }
        public void UI32(long v) { UI16((int)(v & 0xFFFF)); UI16((int)(v >> 16)); }
        public void Bytes(byte[] b) { Align(); myStream.Write(b, 0, b.Length); }
        public void String(string s) { Bytes(Encoding.UTF8.GetBytes(s)); UI8(0); }

        /// <summary>Writes the n low bits of v, most significant first (signed values in two's complement).</summary>
        public void UB(int n, long v)
        {
            for (int i = n - 1; i >= 0; i--)
            {
                myBits = (myBits << 1) | (int)((v >> i) & 1);
                if (++myBitCount == 8)
                {
                    myStream.WriteByte((byte)myBits);
                    myBits = myBitCount = 0;
                }
            }
        }

        public void Align()
        {
            if (myBitCount > 0)
                UB(8 - myBitCount, 0);
        }

        /// <summary>Number of bits a signed bit field needs to hold all the values.</summary>
        public static int Bits(params int[] values)
        {
            int n = 1;
            foreach (int v in values)
                while (v < -(1L << (n - 1)) || v >= (1L << (n - 1)))
                    n++;
            return n;
        }

        public void Rect(int xmin, int ymin, int xmax, int ymax)
        {
            int n = Bits(xmin, xmax, ymin, ymax);
            UB(5, n); UB(n, xmin); UB(n, xmax); UB(n, ymin); UB(n, ymax);
            Align();
        }

        public void Matrix(double scaleX, double scaleY, int translateX, int translateY)
        {
            bool scaled = scaleX != 1.0 || scaleY != 1.0;
            UB(1, scaled ? 1 : 0);
            if (scaled)
            {
                int sx = (int)Math.Round(scaleX * 65536), sy = (int)Math.Round(scaleY * 65536);
                int n = Bits(sx, sy);
                UB(5, n); UB(n, sx); UB(n, sy);
            }
            UB(1, 0); // no rotation
            int t = Bits(translateX, translateY);
            UB(5, t); UB(t, translateX); UB(t, translateY);
            Align();
        }

        /// <summary>A tag: code and length in the short header, or the long one for big or bitmap/sound tags.</summary>
        public void Tag(int code, byte[] body, bool longHeader)
        {
            if (longHeader || body.Length >= 0x3F)
            {
                UI16((code << 6) | 0x3F);
                UI32(body.Length);
            }
            else
                UI16((code << 6) | body.Length);
            Bytes(body);
        }

        public byte[] ToArray()
        {
            Align();
            return myStream.ToArray();
        }

        /// <summary>zlib stream (RFC 1950): header, deflate data, Adler-32 of the input.</summary>
        public static byte[] Zlib(byte[] data)
        {
            var output = new MemoryStream();
            output.WriteByte(0x78);
            output.WriteByte(0x9C);
            using (var deflate = new DeflateStream(output, CompressionMode.Compress, true))
                deflate.Write(data, 0, data.Length);
            uint a = 1, b = 0;
            foreach (byte x in data)
            {
                a = (a + x) % 65521;
                b = (b + a) % 65521;
            }
            uint adler = (b << 16) | a;
            output.WriteByte((byte)(adler >> 24));
            output.WriteByte((byte)(adler >> 16));
            output.WriteByte((byte)(adler >> 8));
            output.WriteByte((byte)adler);
            return output.ToArray();
        }
    }
}
