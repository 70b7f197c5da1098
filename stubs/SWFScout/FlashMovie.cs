// Stands in for SWFScout's FlashMovie (commercial library that writes Flash movies). A small
// working replacement, written from the calls the flash-movie generator makes: it collects
// bitmaps, shapes, sprites, buttons, sounds, placements and frame actions and saves them as a
// real SWF file (CWS/zlib when Compressed). ActionScript: see ActionCompiler.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace SWFScout
{
    public class FlashMovie
    {
        readonly List<Tag> myTags = new List<Tag>();
        readonly Dictionary<int, object> myCharacters = new Dictionary<int, object>();
        readonly List<byte[]> myScripts = new List<byte[]>();
        readonly StringBuilder myLog = new StringBuilder();
        int myNextId = 1, myNextDepth = 1, myFrames, myFps, myVersion, myPreloaderDepth = -1;
        int[] myBounds = new int[4];
        bool myFrameHasContent;
        ImageTag myLastImage;
        ShapeTag myShape;
        SpriteTag mySprite;
        ButtonTag myButton;
        PlaceTag myLastPlace;
        string myLicensee;

        static readonly Dictionary<string, int> ButtonEvents = new Dictionary<string, int>
        {
            // condition bits of the first flag byte of a button action
            { "press", 0x04 }, { "release", 0x08 }, { "rollOver", 0x01 }, { "rollOut", 0x02 },
        };

        public bool Compressed { get; set; }
        public int FramesPerSecond { get { return myFps; } }
        public int FramesCount { get { return myFrames; } }
        /// <summary>The depth just above the last one handed out through it: placing there takes it.</summary>
        public int CurrentMaxDepth { get { return myNextDepth; } }
        public string ASCompilerLog { get { return myLog.ToString(); } }

        /// <summary>The stand-in needs no registration; the licensee is only kept.</summary>
        public void InitLibrary(string licensee, string key)
        {
            myLicensee = licensee;
        }

        public void BeginMovie(int xmin, int ymin, int xmax, int ymax, SWFSystemCoord coord, int fps, int version)
        {
            myBounds = new[] { xmin, ymin, xmax, ymax };
            myFps = fps;
            myVersion = version;
        }

        public void SetBackgroundColor(int r, int g, int b)
        {
            myTags.Add(new Tag(9, new[] { (byte)r, (byte)g, (byte)b }));
        }

        /// <summary>
        /// A bar of the given size and colour, centred in the first frame while the rest loads. The
        /// loading text is not drawn: the stand-in embeds no font outlines.
        /// </summary>
        public void AddPreloader(SWFPreloaderType type, int textR, int textG, int textB, int barWidth, int barR, int barG, int barB, int barHeight, string text, int fontId)
        {
            int shape = AddShape();
            SHAPE_SetSolidColor(barR, barG, barB, false, 0);
            SHAPE_Rectangle(0, 0, barWidth * 20, barHeight * 20);
            myPreloaderDepth = CurrentMaxDepth;
            PlaceShape(shape, myPreloaderDepth);
            PLACE_SetPosition((myBounds[2] - myBounds[0] - barWidth * 20) / 2, (myBounds[3] - myBounds[1] - barHeight * 20) / 2);
        }

        /// <summary>Reserves a font id; no glyphs are written since no text member is called.</summary>
        public int AddFont(string name, int size, bool bold, bool italic, bool underline, bool strikeout, int charset)
        {
            return myNextId++;
        }

        public int AddImageFromFilename(string fileName)
        {
            if (!File.Exists(fileName))
                throw new FileNotFoundException("Image not found: " + fileName, fileName);
            myLastImage = new ImageTag(myNextId++, fileName);
            myCharacters[myLastImage.Id] = myLastImage;
            myTags.Add(myLastImage);
            return myLastImage.Id;
        }

        /// <summary>Gives the last added image an alpha channel from the brightness of a mask image.</summary>
        public void IMAGE_LoadAlphaFromFile(string fileName)
        {
            if (!File.Exists(fileName))
                throw new FileNotFoundException("Alpha image not found: " + fileName, fileName);
            myLastImage.AlphaFileName = fileName;
        }

        public int AddShape()
        {
            myShape = new ShapeTag(myNextId++);
            myCharacters[myShape.Id] = myShape;
            return myShape.Id;
        }

        public void SHAPE_Rectangle(int x1, int y1, int x2, int y2)
        {
            SHAPE_RoundRect(x1, y1, x2, y2, 0);
        }

        public void SHAPE_RoundRect(int x1, int y1, int x2, int y2, int radius)
        {
            myShape.Rects.Add(new[] { x1, y1, x2, y2, radius });
        }

        public void SHAPE_SetBounds(int x1, int y1, int x2, int y2)
        {
            myShape.Bounds = new[] { x1, y1, x2, y2 };
        }

        /// <summary>Solid fill; with useAlpha the alpha (0 = invisible, e.g. a button's hit area) applies.</summary>
        public void SHAPE_SetSolidColor(int r, int g, int b, bool useAlpha, int alpha)
        {
            myShape.Rgba = new[] { r, g, b, useAlpha ? alpha : 255 };
            myShape.Image = null;
        }

        public void SHAPE_SetImageFill(int imageId, SWFFillImageMode mode)
        {
            myShape.Image = (ImageTag)myCharacters[imageId];
            myShape.Mode = mode;
        }

        public int AddSprite()
        {
            mySprite = new SpriteTag(myNextId++);
            myCharacters[mySprite.Id] = mySprite;
            return mySprite.Id;
        }

        public void SPRITE_PlaceShape(int shapeId, int depth)
        {
            mySprite.Places.Add(myLastPlace = new PlaceTag(DefineShape(shapeId), depth));
        }

        public int AddButton(bool trackAsMenu, bool withActions)
        {
            myButton = new ButtonTag(myNextId++) { TrackAsMenu = trackAsMenu };
            myCharacters[myButton.Id] = myButton;
            return myButton.Id;
        }

        public void BUTTON_AddShape(int shapeId, SWFButtonState state)
        {
            myButton.Records.Add(new[] { DefineShape(shapeId), (int)state });
        }

        /// <summary>Compiles "on(event) { statements }" into an action of the last added button.</summary>
        public void BUTTON_CompileEvent(string script)
        {
            Match m = Regex.Match(script, @"^\s*on\s*\(\s*(\w+)\s*\)\s*\{(.*)\}\s*$", RegexOptions.Singleline);
            int condition;
            if (!m.Success || !ButtonEvents.TryGetValue(m.Groups[1].Value, out condition))
            {
                myLog.AppendLine("Not compiled (button event): " + Regex.Replace(script, @"\s+", " ").Trim());
                return;
            }
            myButton.Events.Add(new KeyValuePair<int, byte[]>(condition, ActionCompiler.Compile(m.Groups[2].Value, myLog)));
        }

        public void PlaceShape(int shapeId, int depth)
        {
            Place(DefineShape(shapeId), depth);
        }

        public void PlaceSprite(int spriteId, int depth)
        {
            var sprite = (SpriteTag)myCharacters[spriteId];
            if (!sprite.Defined) myTags.Add(sprite);
            sprite.Defined = true;
            Place(spriteId, depth);
        }

        public void PlaceButton(int buttonId, int depth)
        {
            var button = (ButtonTag)myCharacters[buttonId];
            if (!button.Defined) myTags.Add(button);
            button.Defined = true;
            Place(buttonId, depth);
        }

        public void PLACE_SetPosition(int x, int y)
        {
            myLastPlace.X = x;
            myLastPlace.Y = y;
        }

        public void PLACE_SetTranslate(int x, int y)
        {
            PLACE_SetPosition(x, y);
        }

        public string PLACE_Name { set { myLastPlace.Name = value; } }

        public void RemoveObject(int depth)
        {
            myTags.Add(new Tag(28, new[] { (byte)depth, (byte)(depth >> 8) }));
            myFrameHasContent = true;
        }

        public int AddSoundFromFileName(string fileName)
        {
            byte[] wav = File.ReadAllBytes(fileName);
            if (wav.Length < 12 || Encoding.ASCII.GetString(wav, 0, 4) != "RIFF" || Encoding.ASCII.GetString(wav, 8, 4) != "WAVE")
                throw new NotSupportedException("Not a WAV file: " + fileName);
            int channels = 0, rate = 0, bits = 0, dataStart = -1, dataLength = 0;
            for (int pos = 12; pos + 8 <= wav.Length; pos += 8 + BitConverter.ToInt32(wav, pos + 4))
            {
                string chunk = Encoding.ASCII.GetString(wav, pos, 4);
                if (chunk == "fmt " && BitConverter.ToInt16(wav, pos + 8) == 1)
                {
                    channels = BitConverter.ToInt16(wav, pos + 10);
                    rate = BitConverter.ToInt32(wav, pos + 12);
                    bits = BitConverter.ToInt16(wav, pos + 22);
                }
                else if (chunk == "data")
                {
                    dataStart = pos + 8;
                    dataLength = Math.Min(BitConverter.ToInt32(wav, pos + 4), wav.Length - dataStart);
                    break;
                }
            }
            int rateCode = Array.IndexOf(new[] { 5512, 11025, 22050, 44100 }, rate == 5513 ? 5512 : rate);
            if (dataStart < 0 || channels == 0 || rateCode < 0 || (bits != 8 && bits != 16))
                throw new NotSupportedException("Only PCM WAV at 5.5, 11, 22 or 44 kHz, 8 or 16 bit: " + fileName);
            var w = new SwfWriter();
            int id = myNextId++;
            w.UI16(id);
            w.UB(4, 3); w.UB(2, rateCode); w.UB(1, bits == 16 ? 1 : 0); w.UB(1, channels == 2 ? 1 : 0); // uncompressed little-endian
            w.UI32(dataLength / (channels * bits / 8));
            byte[] data = new byte[dataLength];
            Array.Copy(wav, dataStart, data, 0, dataLength);
            w.Bytes(data);
            myTags.Add(new Tag(14, w.ToArray()));
            return id;
        }

        /// <summary>StartSound: syncStop stops the sound, noMultiple does not start it while it plays; no envelope points are given.</summary>
        public void StartSound2(int soundId, bool syncStop, int loops, bool noMultiple, bool envelope)
        {
            var w = new SwfWriter();
            w.UI16(soundId);
            w.UB(2, 0); w.UB(1, syncStop ? 1 : 0); w.UB(1, noMultiple ? 1 : 0); w.UB(1, 0); w.UB(1, loops > 0 ? 1 : 0); w.UB(2, 0);
            if (loops > 0) w.UI16(loops);
            myTags.Add(new Tag(15, w.ToArray()));
            myFrameHasContent = true;
        }

        public int AddScript()
        {
            myScripts.Add(new byte[0]);
            return myScripts.Count - 1;
        }

        /// <summary>Compiles into the last added script; statements it cannot compile go to ASCompilerLog.</summary>
        public void SCRIPT_Compile(string actionScript)
        {
            byte[] compiled = ActionCompiler.Compile(actionScript, myLog);
            byte[] old = myScripts[myScripts.Count - 1];
            byte[] joined = new byte[old.Length + compiled.Length];
            old.CopyTo(joined, 0);
            compiled.CopyTo(joined, old.Length);
            myScripts[myScripts.Count - 1] = joined;
        }

        /// <summary>Runs the script in the current frame (a DoAction; nothing when no statement compiled).</summary>
        public void SetFrameActions(int scriptId)
        {
            byte[] actions = myScripts[scriptId];
            if (actions.Length == 0)
                return;
            byte[] body = new byte[actions.Length + 1];
            actions.CopyTo(body, 0);
            myTags.Add(new Tag(12, body));
            myFrameHasContent = true;
        }

        public void ShowFrame(int count)
        {
            for (int i = 0; i < count; i++)
            {
                myTags.Add(new Tag(1, new byte[0]));
                myFrames++;
                myFrameHasContent = false;
                if (myPreloaderDepth > 0)
                {
                    RemoveObject(myPreloaderDepth);
                    myPreloaderDepth = -1;
                }
            }
        }

        /// <summary>Closes the last frame if anything was added to it, and ends the tag list.</summary>
        public void EndMovie()
        {
            if (myFrameHasContent)
                ShowFrame(1);
            myTags.Add(new Tag(0, new byte[0]));
        }

        public void SaveToFile(string fileName)
        {
            var body = new SwfWriter();
            body.Rect(myBounds[0], myBounds[1], myBounds[2], myBounds[3]);
            body.UI8(0); body.UI8(myFps); // frame rate, 8.8 fixed point
            body.UI16(myFrames);
            foreach (Tag tag in myTags)
            {
                byte[] tagBody = tag.Body(); // an image sets its code (with or without alpha) here
                body.Tag(tag.Code, tagBody, tag is ImageTag || tag.Code == 14);
            }
            byte[] data = body.ToArray();
            using (var file = new FileStream(fileName, FileMode.Create))
            {
                var header = new SwfWriter();
                header.Bytes(Encoding.ASCII.GetBytes(Compressed ? "CWS" : "FWS"));
                header.UI8(myVersion);
                header.UI32(8 + data.Length);
                header.Bytes(Compressed ? SwfWriter.Zlib(data) : data);
                byte[] bytes = header.ToArray();
                file.Write(bytes, 0, bytes.Length);
            }
        }

        int DefineShape(int shapeId)
        {
            var shape = (ShapeTag)myCharacters[shapeId];
            if (!shape.Defined) myTags.Add(shape);
            shape.Defined = true;
            return shapeId;
        }

        void Place(int characterId, int depth)
        {
            myTags.Add(myLastPlace = new PlaceTag(characterId, depth));
            if (depth == myNextDepth) myNextDepth++;
            myFrameHasContent = true;
        }
    }
}
