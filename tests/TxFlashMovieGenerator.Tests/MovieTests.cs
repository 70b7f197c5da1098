/*
 * These tests drive the movie generator's Program inside a fresh temp folder, which the
 * constructor makes the current directory and Dispose restores and deletes. The movie test draws
 * PNG screenshots, writes a tab-separated input list and calls SBOImageMovie. It then inflates the
 * compressed SWF and walks its tag records by hand to count frames, bitmap tags and Stop actions.
 * Other tests check the speech WAV output, the console message for missing or empty input, and the
 * HTML written beside a movie in a subfolder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using TxFlashMovieGenerator;
using Xunit;

public class MovieTests : IDisposable
{
    readonly string myDir = Path.Combine(Path.GetTempPath(), "fmg-" + Guid.NewGuid().ToString("N"));
    readonly string myOldDir = Environment.CurrentDirectory;

    public MovieTests()
    {
        Directory.CreateDirectory(myDir);
        Environment.CurrentDirectory = myDir; // the program writes its temp files here
    }

    public void Dispose()
    {
        Environment.CurrentDirectory = myOldDir;
        Directory.Delete(myDir, true);
    }

    /// <summary>
    /// Draws a 320×200 white image with one blue rectangle. Rectangle.Empty gives a plain white
    /// shot, so the next shot differs only where its mark is.
    /// </summary>
    static void Shot(string path, Rectangle mark)
    {
        using (var bmp = new Bitmap(320, 200))
        using (var g = Graphics.FromImage(bmp))
        {
            g.Clear(Color.White);
            g.FillRectangle(Brushes.Blue, mark);
            bmp.Save(path);
        }
    }

    [Fact]
    public void MovieHoldsShotsAndStopsOnEachComment()
    {
        Shot("a.png", Rectangle.Empty);
        Shot("b.png", new Rectangle(20, 20, 40, 10));
        Shot("c.png", new Rectangle(20, 150, 40, 10)); // changes b's mark and adds one 130 rows lower: 2 regions
        File.WriteAllText("in.txt", "*FLASHMOVIEINPUT*\tv1\n" +
            "a.png\t0;0\t100;50\tFirst comment\tCENTER\n" +
            "b.png\t100;50\t100;50\t*SETFIELD*abcdef\tCENTER\n" +
            "c.png\t100;50\t30;150\tSecond\\ncomment\tTOP\n");

        new Program().SBOImageMovie("in.txt", "out.swf", false, null);

        byte[] file = File.ReadAllBytes("out.swf");
        // "CWS" marks a zlib-compressed SWF, and the byte after it is the SWF version.
        Assert.Equal("CWS", System.Text.Encoding.ASCII.GetString(file, 0, 3));
        Assert.Equal(7, file[3]);
        byte[] swf;
        // Skips the 8-byte SWF header and the 2-byte zlib header, because DeflateStream reads only
        // the raw deflate data.
        using (var inflate = new DeflateStream(new MemoryStream(file, 10, file.Length - 10), CompressionMode.Decompress))
        using (var output = new MemoryStream())
        {
            inflate.CopyTo(output);
            swf = output.ToArray();
        }
        // The header's length field counts the uncompressed body plus the 8 header bytes.
        Assert.Equal(BitConverter.ToInt32(file, 4), 8 + swf.Length);
        // A RECT is a 5-bit size n followed by four n-bit fields, rounded up to whole bytes. For n
        // = 15, that is 5 + 60 = 65 bits, which takes 9 bytes.
        int pos = (5 + 4 * (swf[0] >> 3) + 7) / 8; // past the RECT
        // The frame rate is an 8.8 fixed value, so its second byte is the whole part, 15.
        Assert.Equal(15, swf[pos + 1]);
        int frameCount = BitConverter.ToUInt16(swf, pos + 2);

        int frames = 0, bitmaps = 0, code = -1;
        var stopFrames = new List<int>();
        // Each tag header is 16 bits: a 10-bit code and a 6-bit length. A length of 0x3F means a
        // 32-bit length follows. The loop ends after the End tag, code 0.
        for (pos += 4; code != 0; )
        {
            code = BitConverter.ToUInt16(swf, pos) >> 6;
            int length = BitConverter.ToUInt16(swf, pos) & 0x3F;
            pos += 2;
            if (length == 0x3F) { length = BitConverter.ToInt32(swf, pos); pos += 4; }
            if (code == 1) frames++;
            if (code == 20 || code == 21 || code == 35 || code == 36) bitmaps++;
            // Code 1 is ShowFrame and 20, 21, 35 and 36 are bitmap definitions. Code 12 is
            // DoAction, and 0x07 is Stop. The action belongs to the frame being built, so it is
            // recorded as frames + 1.
            if (code == 12 && Actions(swf, pos).Contains(0x07)) stopFrames.Add(frames + 1);
            pos += length;
        }
        // The walk must consume the body exactly, with no bytes left over or overrun.
        Assert.Equal(swf.Length, pos);
        Assert.Equal(frameCount, frames);
        // a full + 1 region of b + 2 of c, 2 bubbles, the version label, 12 control images
        Assert.Equal(1 + 1 + 2 + 2 + 1 + 12, bitmaps);
        // each comment frame stops, and so does the last frame
        Assert.Equal(3, stopFrames.Count);
        // The third stop must fall on the last frame.
        Assert.Equal(frames, stopFrames[2]);
        // The HTML embed takes its size from the 320×200 screenshots.
        Assert.Contains("width=\"320\" height=\"200\"", File.ReadAllText("out.swf.html"));
        Assert.False(File.Exists("a.png")); // the shots are consumed
        Assert.Empty(Directory.GetFiles(myDir, "tmp-*"));
    }

    /// <summary>
    /// Lists action codes up to ActionEnd, 0. Codes below 0x80 are one byte; others carry a 2-byte
    /// length and that many payload bytes.
    /// </summary>
    static List<int> Actions(byte[] swf, int pos)
    {
        var codes = new List<int>();
        for (int c; (c = swf[pos]) != 0; pos += c < 0x80 ? 1 : 3 + BitConverter.ToUInt16(swf, pos + 1))
            codes.Add(c);
        return codes;
    }

    [Fact]
    public void SpeechTestWritesTwoWavFiles()
    {
        // Test is expected to leave test1.wav and test2.wav in the current folder, each a RIFF
        // file over 10000 bytes.
        new Program().Test();

        foreach (string wav in new[] { "test1.wav", "test2.wav" })
        {
            byte[] bytes = File.ReadAllBytes(wav);
            Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(bytes, 0, 4));
            Assert.True(bytes.Length > 10000, wav + " holds no speech");
        }
    }

    [Fact]
    public void MissingOrEmptyInputEndsWithMessage()
    {
        // The missing file and the empty file must both end with the same message, and no
        // output.swf may appear.
        File.WriteAllText("empty.txt", "");
        var console = new StringWriter();
        TextWriter old = Console.Out;
        Console.SetOut(console);
        try
        {
            new Program().SBOImageMovie("missing.txt", null, false, null);
            new Program().SBOImageMovie("empty.txt", null, false, null);
        }
        finally
        {
            Console.SetOut(old);
        }
        Assert.Contains("No screenshots in input file missing.txt", console.ToString());
        Assert.Contains("No screenshots in input file empty.txt", console.ToString());
        Assert.False(File.Exists("output.swf"));
    }

    [Fact]
    public void HtmlBesideAMovieInAFolderNamesTheMovieByItsFileName()
    {
        Shot("a.png", Rectangle.Empty);
        File.WriteAllText("in.txt", "*FLASHMOVIEINPUT*\tv1\na.png\t0;0\t100;50\tFirst\tCENTER\n");
        Directory.CreateDirectory("sub");

        // Even with the movie in a subfolder, the HTML must refer to it by its file name alone,
        // "out.swf".
        new Program().SBOImageMovie("in.txt", Path.Combine("sub", "out.swf"), false, null);

        string html = File.ReadAllText(Path.Combine("sub", "out.swf.html"));
        Assert.Contains("value=\"out.swf\"", html);
        Assert.Contains("src=\"out.swf\"", html);
    }
}
