/*
 * Turns a tab-separated list of screenshots, cursor points and captions into an SWF tutorial movie
 * through the SWFScout FlashMovie object. SBOImageMovie loads the input. BuildTxMovieFrames
 * compares each screenshot with the one before it and renders captions to temporary bitmaps. A
 * loop then emits frames: changed regions, an animated cursor with a click marker, caption bubbles
 * that halt playback until a button is pressed, and optional sounds. The movie object and the
 * depth, shape and visibility fields are shared state, so shapes are defined before the loop. An
 * ActionScript progress bar adds play, pause and seeking, and temporary files are deleted after
 * saving.
 */
using System.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SWFScout;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using SpeechLib;
using System.Diagnostics;


namespace TxFlashMovieGenerator
{
    /// <summary>
    /// Keeps the movie under construction and its drawing state in instance fields: depths,
    /// visibility flags, shape ids and the temp-file counter. The methods below read and update
    /// these fields in sequence while one movie is built.
    /// </summary>
    public class Program
    {
        // This class is defined to allow all configuration variables to be defined in one class
        public class FMGConfiguration
        {
            /// <summary>
            /// These are relative paths that DefineProgressBar and DefinePrevNextButtonShapes
            /// resolve against the executable's folder through ImageFile. Each one loaded with
            /// DefineShapeFromImageFileWithMask also needs a matching "_mask.bmp" file beside it.
            /// </summary>
            public string IMG_ProgressbarBar = "Images/progressbar_bar.jpg";
            public string IMG_ProgressbarBack = "Images/progressbar_back.jpg";
            public string IMG_ProgressbarLeft = "Images/progressbar_left.jpg";
            public string IMG_ProgressbarRight = "Images/progressbar_right.jpg";

            public string IMG_PauseButton = "Images/pausebutton.jpg";
            public string IMG_PauseButtonPressed = "Images/pausebutton_pressed.jpg";
            public string IMG_PlayButton = "Images/playbutton.jpg";
            public string IMG_PlayButtonPressed = "Images/playbutton_pressed.jpg";
            public string IMG_NextButton = "Images/nextbutton.jpg";        

            /// <summary>
            /// DefineSound receives these paths as given, not through ImageFile, so they resolve
            /// against the current working directory.
            /// </summary>
            public string SND_Click = "Images/click1.wav";
            public string SND_Typing = "Images/typing1.wav";

            public string SND_Clapping = "Images/clapping.mp3";

            /// <summary>
            /// All positions are in pixels: "FromBottom" and "FromRight" values are subtracted from
            /// the movie height or width, and the result is scaled to twips when placed.
            /// </summary>
            public int POSX_ProgressbarStart = 35;
            public int POSY_ProgressbarFromBottom = 23;
            public int POSX_ProgressbarEndFromRight = 1;
            public int POSY_PlayPauseButtonFromBottom = 23;

            /// <summary>
            /// The cap widths both shift the bar right of POSX_ProgressbarStart and shorten the bar
            /// width computed in DefineProgressBar.
            /// </summary>
            public int ProgressbarLeftWidth = 10;
            public int ProgressbarRightWidth = 10;
            public int POSX_PlayPauseButton = 1;
            /// <summary>
            /// When true, DefineProgressBar draws a white strip across the full movie width,
            /// POSY_BackRectangleFromBottom pixels high, at the bottom behind the controls.
            /// </summary>
            public bool DrawBackRectangleUnderProgressBarArea = true;
            public int POSY_BackRectangleFromBottom = 23;

            /// <summary>
            /// The next button's left edge is movie width minus this offset minus NextButtonWidth;
            /// for a 1024-pixel movie that is 1024 - 5 - 57 = 962.
            /// </summary>
            public int POSX_NextButtonFromRight = 5;
            public int NextButtonWidth = 57;

            public int POSY_NextButtonFromBottom = 50;

            /// <summary>
            /// Seconds of frames left out of the progress bar's frame total. At 15 frames per
            /// second this removes 45 frames in both the seek formula and UpdateProgressBar.
            /// </summary>
            public int SurplusFrameSecondsHack = 3;

            /// <summary>
            /// The version label's bottom edge sits this many pixels plus one above the movie's
            /// bottom edge.
            /// </summary>
            public int POSY_VersionImageFromBottom = 24;
        }

        /// <summary>
        /// Row gap that splits differences into separate rectangles in DifferenceBMP: a differing
        /// row more than 20 rows below the previous differing row starts a new rectangle.
        /// </summary>
        const int RECTANGLEDIFF_DELTAY = 20;
        /// <summary>
        /// The first line of an input file must begin with this tag followed by a tab; the rest of
        /// that line becomes the version string.
        /// </summary>
        const string FLASHINPUTHEADERTAG = "*FLASHMOVIEINPUT*\t";
        
        /// <summary>
        /// Holds a lower-cased substring matched against installed voice descriptions in
        /// TextToSpeechWav; an empty value matches the first voice listed.
        /// </summary>
        protected string VoiceSelected = "";
        protected bool VoiceInMovie = false; // Experimental


        int myCurrentFrame = 1;

        /// <summary>
        /// NextFrame attaches this script id to every frame. It stays -1 until DefineProgressBar
        /// compiles the UpdateProgressBar call, so frames emitted before that carry no action.
        /// </summary>
        int myNormalFrameActionID = -1;

        const long JPEGCOMPRESSION = 90;

        /// <summary>
        /// SWF coordinates are in twips, 20 to a pixel, so every pixel position and size is
        /// multiplied by this before it reaches the movie. The literal 20 in DefineProgressBar is
        /// the same factor.
        /// </summary>
        const int PIXELSIZE = 20; // PC screen - specific constant
        const int PIXELXCORR = -1;
        const int PIXELYCORR = -1;

        const int CLICKCORNERROUND = 17;

        /// <summary>
        /// Frames per second of the movie, also used to turn delays and cursor travel time into
        /// frame counts.
        /// </summary>
        const int MOVIEFRAMERATE = 15;
        /// <summary>
        /// Sets how many frames the click marker stays up. A cursor move shorter than one pixel
        /// waits CLICKFRAMES + 1 frames instead, with no marker.
        /// </summary>
        const int CLICKFRAMES = 6;
        /// <summary>
        /// These are pixel gaps used by CreateCommentBoxImage for the BOTTOM and TOP caption
        /// positions.
        /// </summary>
        const int BOTTOMWINDOWMARGIN = 40;
        const int TOPWINDOWMARGIN = 40;
        /// <summary>
        /// Cursor travel speed in pixels per second; MoveCursorInMovie divides the travel distance
        /// by it to choose the number of animation frames.
        /// </summary>
        const double CURSORSPEEDPERSECOND = 200;
        const int BUTTONDISTX = 135;
        const int BUTTONDISTY = 35; 
        const int BUTTONINTERDISTX = 60;

       




        /// <summary>
        /// Shifts the click image 16 pixels left of and above the click point before placing it.
        /// </summary>
        const int CLICKIMAGEDELTAX = -16;
        const int CLICKIMAGEDELTAY = -16;

        // Variables used by the Flash movie generator

        /// <summary>
        /// Contains the movie width in pixels
        /// </summary>
        protected int myMovieWidth;

        /// <summary>
        /// Contains the movie height in pixels
        /// </summary>
        protected int myMovieHeight;

        /// <summary>
        /// Counter for temporary file names: GetTempFile returns tmp-100, tmp-101 and so on,
        /// relative to the working directory, and the counter is never reset within an instance.
        /// </summary>
        protected int myTempFileBase = 100;

        ushort myCurrDepth = 100;
        /// <summary>
        /// Higher SWF depths draw on top, so the cursor at 30000 sits above the screenshot parts
        /// and version label and below the click image at 30001 and the control bar.
        /// </summary>
        ushort myCursorShapeTagDepth = 30000;
        /// <summary>
        /// Records whether something is placed at the cursor depth, so RemoveObject is only issued
        /// when an object is there.
        /// </summary>
        bool myIsCursorVisibleCurrently = false;
        /// <summary>
        /// Holds -1 when no version label is placed; otherwise it is the label's depth, which the
        /// frame loop checks to remove the label after one step.
        /// </summary>
        int myVersionStringDepth = -1;

        int myLastStopFrame = 0;

        // Configuration
        FMGConfiguration Conf = new FMGConfiguration();

        /// <summary>
        /// SBOImageMovie creates this object, and every drawing method uses it, so none of them can
        /// run before that call.
        /// </summary>
        FlashMovie mySwfMovie = null;

        /// <summary>
        /// Contains the temporary files (images, sounds) to delete after the movie is saved
        /// </summary>
        protected List<string> myImagesToClean;

        /// <summary>
        /// These are fixed depths for the bottom control bar. The white back rectangle lies lowest,
        /// the bar pieces come above it, and the seek, pause and play buttons sit on top.
        /// </summary>
        int myBackRectangleDepth = 30099;

        int myProgressbarLeftDepth = 30101; // Progress left/back/right should come FIRST, so buttons appear on top of them.
        int myProgressbarRightDepth = 30102;
        int myProgressbarFrontDepth = 30103;
        int myProgressbarBarDepth = 30110;
        int myNavigateButtonDepth = 30111;

        /// <summary>
        /// The play and pause buttons occupy the same position at separate depths; the
        /// UpdatePlayPause script shows exactly one of them at a time.
        /// </summary>
        int myPlayButtonDepth = 30202;
        int myPauseButtonDepth = 30203;

        protected int myClickSoundIdx;
        protected int myTypingSoundIdx;

        bool myIsClickImageVisible = false;
        ushort myClickImageDepth = 30001;
        ushort myPrevButtonDepth = 30003;
        ushort myNextButtonDepth = 30004;
        int myPrevButtonShape;
        int myNextButtonShape;
        /// <summary>
        /// Set by DrawPrevNextButtons and cleared by ClearPrevNextButtons; the frame loop reads it
        /// to know whether buttons must be removed after a caption bubble.
        /// </summary>
        bool myPrevNextButtonsVisible = false;
        int myClickImageShape;
        int myCursorShape;

        /// <summary>
        /// Describes one input line. The fields are tab-separated: image path, source point "x;y",
        /// destination point "x;y", comment and comment position. Example:
        /// "a.png\t10;20\t300;40\tClick here\tBOTTOM" yields DestinationPoint (300,40), Comment
        /// "Click here" and CommentPosition "BOTTOM".
        /// </summary>
        public class InputData
        {
            public string ImageFileName;
            public Point SourcePoint;
            public Point DestinationPoint;
            public string Comment;
            public string CommentPosition;


            public InputData(string line)
            {
                var splitLine = line;
                var lines = splitLine.Split(new[] { '\t' });
                int num = 0;
                // Split always returns at least one element, so ImageFileName is always set; a
                // blank line gives an empty name.
                if (lines.Length > num) 
                {
                    ImageFileName = lines[num];
                    num++;
                    // Parsing stops at the first point field that lacks a semicolon, leaving every
                    // later field null.
                    if (lines.Length > num && lines[num].Contains(";")) 
                    {
                        var splitted = (lines[num]).Split(new[] { ';' });
                        int sourceptX, sourceptY;
                        // If either part is not an integer, the point keeps its default of (0,0).
                        if (int.TryParse(splitted[0], out sourceptX) && int.TryParse(splitted[1], out sourceptY)) 
                        {
                            SourcePoint = new Point(sourceptX, sourceptY);
                        }

                        num++;
                        if (lines.Length > num && lines[num].Contains(";")) 
                        {
                            splitted = (lines[num]).Split(new[] { ';' });
                            if (int.TryParse(splitted[0], out sourceptX) && int.TryParse(splitted[1], out sourceptY)) 
                            {
                                DestinationPoint = new Point(sourceptX, sourceptY);
                            }
                            num++;
                            if (lines.Length > num)
                            {
                                // Turns the literal two-character escapes backslash-r-backslash-n
                                // and backslash-n from the file into real newlines. The longer
                                // escape is replaced first; replacing backslash-n first would
                                // leave a stray backslash-r in the text.
                                Comment = lines[num].Replace("\\r\\n", "\n").Replace("\\n", "\n");
                                num++;
                                if (lines.Length > num)
                                {
                                    // CreateCommentBoxImage upper-cases this value and recognises
                                    // CENTER, BOTTOM and TOP.
                                    CommentPosition = lines[num];
                                }
                            }
                        }    
                    }
                }
            }
        }

        /// <summary>
        /// One step of the movie, built by BuildTxMovieFrames and consumed in order by the frame
        /// loop in SBOImageMovie; all coordinates are in screenshot pixels.
        /// </summary>
        public class TxMovieFrame
        {
            /// <summary>
            /// Pairs a bitmap file with the pixel rectangle where it is drawn in the movie.
            /// </summary>
            public class ImagePart
            {
                public int X;
                public int Y;
                public int Width;
                public int Height;
                public string Filename;

                public ImagePart(string filename, int x, int y, int width, int height)
                {
                    Filename = filename;
                    X = x;
                    Y = y;
                    Width = width;
                    Height = height;
                }
            }

            public List<ImagePart> ImageParts; // when null, nothing new is drawn on the frame
            /// <summary>
            /// Set to true only for the first screenshot, whose single part covers the whole frame.
            /// </summary>
            public bool ImagePartFullScreen;

            /// <summary>
            /// The cursor target, taken from the input's destination point. If either coordinate is
            /// 0, MoveCursorInMovie does not leave the cursor visible after the move.
            /// </summary>
            public Point Cursor;
            /// <summary>
            /// Holds the caption bubble image; it stays null for lines without a comment and for
            /// typing and delay entries.
            /// </summary>
            public ImagePart Comment;
            public string VoiceFilename = null;
            /// <summary>
            /// An extra pause in seconds after the step; MovieDelay turns it into frames.
            /// </summary>
            public double Delay = 0.0;
            public bool StopFrame = false;
            /// <summary>
            /// BuildTxMovieFrames sets this only to "typing" or leaves it null.
            /// </summary>
            public string SoundEffect = null;
        }


        /// <summary>
        /// Takes the input file and an optional output path. Voice is off when the program starts
        /// here, so no speech or sound effects are generated.
        /// </summary>
        public static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                Program prog= new Program();

                bool isVoice = false;
                string voiceSelect = null;
                if (args.Length > 1)
                {
                    prog.SBOImageMovie(args[0], args[1], isVoice, voiceSelect);
                }
                else
                {
                    prog.SBOImageMovie(args[0], null, isVoice, voiceSelect);
                }
            }       
            else
            {
                Console.WriteLine("Usage: TxFlashMovieGenerator inputFile.xxx outputFile.swf");                
            }
        }


        // compares bmp1 and bmp2 
        // returns List<Rectangle> with the different rectangles
        public static unsafe List<Rectangle> DifferenceBMP(Bitmap bmp1, Bitmap bmp2)
        {
            // Screenshots of different sizes are not compared; the empty list means the frame gets
            // no new image parts.
            if (bmp1.Width != bmp2.Width || bmp1.Height != bmp2.Height)
            {
                System.Console.WriteLine("Images\' size aren\'t the same.");
                return new List<Rectangle>();
            }

            // Both bitmaps are locked as 24-bit RGB, so each pixel is three bytes and the two
            // buffers can be walked in step whatever the files' own formats are.
            BitmapData bd1 = bmp1.LockBits(new Rectangle(0, 0, bmp1.Width, bmp1.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            BitmapData bd2 = bmp2.LockBits(new Rectangle(0, 0, bmp2.Width, bmp2.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

            List<Rectangle> regionRects = new List<Rectangle>();

            int px;                 // byte offset within the row
            int py;

            int minX = int.MaxValue;   // the most top-left pixel of the region 
            int maxX = int.MinValue;   // the most right-bottom pixel of the region
            int minY = int.MaxValue;
            int maxY = int.MinValue;

            ResetMinMaxCoords(ref minX, ref maxX, ref minY, ref maxY);

            int lastY = int.MinValue;
            // These are the padding bytes at the end of each row. The inner loop advances width*3
            // bytes, and adding this value moves the pointer to the next row's start. Example:
            // width 101 gives 303 data bytes in a 304-byte stride, so one byte is skipped per row.
            int strideDiff1 = bd1.Stride - bd1.Width * 3;
            int strideDiff2 = bd2.Stride - bd2.Width * 3;

            unsafe
            {
                byte* scan0_1 = (byte*) bd1.Scan0;
                byte* scan0_2 = (byte*) bd2.Scan0;
                for (py = 0; py < bd2.Height; py++, scan0_1 += strideDiff1, scan0_2 += strideDiff2)
                {                        
                    // px counts bytes, so px / 3 is the pixel column; a difference in any one
                    // colour channel marks the whole pixel.
                    for (px = 0; px < bd1.Width * 3; px++, scan0_1++, scan0_2++)
                    {
                        if (*scan0_1 != *scan0_2)
                        {
                            // A differing byte more than RECTANGLEDIFF_DELTAY rows below the last
                            // one closes the current rectangle and starts a new one. Example:
                            // differences on rows 10 and 35 give two rectangles, since 35 > 30,
                            // while rows 10 and 30 give one.
                            if (lastY != int.MinValue && py > lastY + RECTANGLEDIFF_DELTAY)
                            {
                                FixupCoordinates(bmp1, ref minX, ref maxX, ref minY, ref maxY);
                                regionRects.Add(new Rectangle(minX, minY, maxX - minX, maxY - minY));
                                ResetMinMaxCoords(ref minX, ref maxX, ref minY, ref maxY);
                            }

                            // Grows the open bounding box to include this pixel and records its
                            // row for the gap test.
                            if (minX > px / 3)
                                minX = px / 3;
                            if (maxX < px / 3)
                                maxX = px / 3;
                            if (minY > py)
                                minY = py;
                            if (maxY < py)
                                maxY = py;
                            lastY = py;
                        }
                    }
                }
                // Closes the rectangle still open at the end. If no byte differed, lastY is still
                // MinValue and the list stays empty, so identical screenshots add no parts.
                if (lastY != int.MinValue)
                {
                    FixupCoordinates(bmp1, ref minX, ref maxX, ref minY, ref maxY);
                    regionRects.Add(new Rectangle(minX, minY, maxX - minX, maxY - minY));
                }

                bmp1.UnlockBits(bd1);
                bmp2.UnlockBits(bd2);

                return regionRects;
            }
        }

        /// <summary>
        /// Pads a bounding box by one pixel left and top and two pixels right and bottom, clamped
        /// to the bitmap, so max minus min gives the width and height. Example: columns 10..12
        /// become minX 9 and maxX 14, a width of 5 covering columns 9..13. Near the right edge,
        /// maxX becomes the bitmap width.
        /// </summary>
        static void FixupCoordinates(Bitmap bmp1, ref int minX, ref int maxX, ref int minY, ref int maxY)
        {
            // Fixup coordinates
            minX = minX > 1 ? minX - 1 : 0;
            minY = minY > 1 ? minY - 1 : 0;
            maxX = maxX < bmp1.Width - 2 ? maxX + 2 : bmp1.Width;
            maxY = maxY < bmp1.Height - 2 ? maxY + 2 : bmp1.Height;
        }

        /// <summary>
        /// Resets all four bounds to sentinels so the first difference of the next rectangle sets
        /// every one of them.
        /// </summary>
        static void ResetMinMaxCoords(ref int minX, ref int maxX, ref int minY, ref int maxY)
        {
            minX = int.MaxValue;
            maxX = int.MinValue;
            minY = int.MaxValue;
            maxY = int.MinValue;
        }
        
        /// <summary>
        /// Returns the installed GDI+ encoder whose MIME type matches exactly, or null if none
        /// does.
        /// </summary>
        static ImageCodecInfo GetEncoderInfo(String mimeType)
        {
            int i;
            ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
            for (i = 0; i < encoders.Length; i++)
            {
                if (encoders[i].MimeType == mimeType)
                    return encoders[i];
            }
            return null;
        }

        void Debug(string message)
        {
            System.Diagnostics.Debug.WriteLine(message);
        }

        void SaveBMP(Image image, string fileName)
        {
            Debug("Saving BMP: " + fileName);
            Bitmap bitmap = new Bitmap(image.Width, image.Height, PixelFormat.Format24bppRgb); // Some formats with more than 3 bytes/pixel caused trouble with SWFScout
            Graphics graphics = Graphics.FromImage(bitmap);
            graphics.DrawImageUnscaled(image, 0, 0);
            bitmap.Save(fileName, ImageFormat.Bmp);
            graphics.Dispose();
            bitmap.Dispose();
        }

        /// <summary>
        /// Saves through the JPEG encoder with the given Quality parameter (0 to 100);
        /// JPEGCOMPRESSION holds 90 for this purpose.
        /// </summary>
        static void SaveJPGWithCompressionSetting(Image image, string fileName, long compression)
        {
            EncoderParameters encoderParams = new EncoderParameters(1);
            encoderParams.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, compression);
            ImageCodecInfo myImageCodecInfo = GetEncoderInfo("image/jpeg");
            image.Save(fileName, myImageCodecInfo, encoderParams);
        }

        /// <summary>
        /// Returns true for null or a zero-length string; any other value, including a non-empty
        /// string or a non-string object, returns false.
        /// </summary>
        public static bool IsEmpty(object val)
        {
            if (val == null)
                return true;
            if (val is string)
                return ((string)val).Length == 0;

            return false;
        }

        /// <summary>
        /// Renders text to a WAV file with a SpeechLib voice chosen by VoiceSelected and blocks
        /// until the file is complete.
        /// </summary>
        protected void TextToSpeechWav(string text, string filename)
        {
            SpVoice speaker = new SpVoice();
            string curVoiceStr = "default";

            int nameSelect = 0;

            // Empty filter strings list every installed voice.
            ISpeechObjectTokens voices = speaker.GetVoices("", "");            
            

            int i = 0;
            bool found = false;
            foreach (ISpeechObjectToken curVoice in voices)
            {
                string curVoiceStrT = curVoice.GetDescription(nameSelect);

                // VoiceSelected was lower-cased in SBOImageMovie, so this is a case-insensitive
                // substring match. The first match wins, an empty selection matches the first
                // voice, and with no match the default voice stays.
                if (curVoiceStrT.ToLower().Contains(VoiceSelected))
                {
                    curVoiceStr = curVoiceStrT;
                    
                    // The index i counts the loop's position, so the matching token can be fetched
                    // again with Item.
                    speaker.Voice = voices.Item(i);

                    found = true;
                    break;
                }
                i++;
            }
            Debug("Speaking text to wav (" + filename + ") Voice: " + curVoiceStr + " : " + text);

            // Speech is started asynchronously into the file stream. WaitUntilDone(-1) then blocks
            // until it ends, so the stream closes only after the whole WAV has been written.
            SpeechLib.SpeechVoiceSpeakFlags SpFlags = SpeechLib.SpeechVoiceSpeakFlags.SVSFlagsAsync;
            SpeechLib.SpeechStreamFileMode SpFileMode = SpeechLib.SpeechStreamFileMode.SSFMCreateForWrite;
            SpFileStream SpFileStream = new SpFileStream();
            SpFileStream.Open(filename, SpFileMode, false);
            speaker.AudioOutputStream = SpFileStream;
            speaker.Speak(text, SpFlags);
            speaker.WaitUntilDone(-1/*Timeout.Infinite*/);
            SpFileStream.Close();
        }

        public void Test()
        {
            TextToSpeechWav("hello this is a test", "test1.wav");
            TextToSpeechWav("hello this is a test two", "test2.wav");
        }

        /// <summary>
        /// Builds the whole movie from inputFileName and writes outputFileName plus an HTML page
        /// for it. Every shape and frame method below relies on the setup order kept here.
        /// </summary>
        public void SBOImageMovie(string inputFileName, string outputFileName, bool voice, string voiceSelect)
        {
            try
            {
                if (outputFileName == null)
                {
                    outputFileName = "output.swf";
                }

                // The voice flag is reset on each call, but VoiceSelected keeps its earlier value
                // when voice is false.
                VoiceInMovie = false;
                if (voice)
                {
                    VoiceInMovie = true;                    
                    VoiceSelected = (voiceSelect == null ? "" : voiceSelect.ToLower());
                }
                if (VoiceSelected == null)
                    VoiceSelected = "";

                // Load the input file list into input data
                List<InputData> inputDataList;
                string versionString;
                // Returns an empty list for a missing or zero-length file, which ends the run here
                // without an exception; a file with a wrong header throws instead.
                LoadInputFileLines(inputFileName, out inputDataList, out versionString);
                if (inputDataList.Count == 0)
                {
                    System.Console.WriteLine("No screenshots in input file " + inputFileName + " (missing or empty)");
                    return;
                }

                // Check all images exist:
                foreach (InputData idata in inputDataList)
                {                        
                    // All images are checked before anything is written. A missing screenshot, or
                    // a blank input line with its empty file name, therefore stops the run before
                    // any movie exists.
                    if (!File.Exists(idata.ImageFileName))
                    {
                        System.Console.WriteLine("Can not open imagefile " + idata.ImageFileName);
                        return;
                    }
                }

                myImagesToClean = new List<string>();

                // The first screenshot alone sets the movie size; a later screenshot of another
                // size produces no difference parts.
                string fileName = inputDataList[0].ImageFileName;
                Image im = Image.FromFile(fileName);
                myMovieWidth = im.Width;
                myMovieHeight = im.Height;

                im.Dispose();

                System.Console.WriteLine("Creating flash movie: " + outputFileName);

                // Create Flash movie
                mySwfMovie = new FlashMovie();
                mySwfMovie.InitLibrary("licensee@company.example", "YOUR-LICENSE-KEY");

                // The movie size is given in twips: a 1024x768 screenshot gives 20480x15360.
                mySwfMovie.BeginMovie(0, 0,
                        myMovieWidth * PIXELSIZE,
                        myMovieHeight * PIXELSIZE,                     
                        SWFSystemCoord.scTWIPS,
                        MOVIEFRAMERATE,
                        0x7);

                mySwfMovie.Compressed = true;
                mySwfMovie.SetBackgroundColor(255,255,255);

                mySwfMovie.AddPreloader(SWFPreloaderType.ptSOLID, 0, 0, 0, 180, 0, 255, 0, 30, "Loading (%d% completed)...", -1);

                int cf = mySwfMovie.AddFont("Arial", 40, true, false, false, false, 0);
                int invalid1 = mySwfMovie.AddFont("Arial", 12, true, false, false, false, 0);

                mySwfMovie.ShowFrame(1); // Move past preloader                

                // Frames are built first. This runs every screenshot comparison and caption
                // rendering, and registers their temp files, before any content after the
                // preloader is added.
                List<TxMovieFrame> txMovieFrames = BuildTxMovieFrames(inputDataList);

                int firstAnimFrame = 1;
                myLastStopFrame = firstAnimFrame;

                // Shared shapes are defined once here and placed many times later. Sounds are
                // defined only with voice, because the click and typing sounds are started only in
                // that mode.
                CreateCursorShape();
                Point lastCursorPos = new Point(0, 0);


                if (VoiceInMovie)
                    DefineSounds();

                DefinePrevNextButtonShapes();

                DefineClickShape();

                // This frame is shown before DefineProgressBar sets myNormalFrameActionID, so it
                // carries no progress update.
                NextFrame(1);

                // DefineProgressBar places the controls, compiles the player functions, records
                // FirstAnimFrame as the current frame count and then emits its own frame.
                DefineProgressBar();                
                myLastStopFrame = firstAnimFrame;

                bool versionStringWritten = false;
                // The last captioned frame gets no next button, so the final bubble simply stops
                // the movie.
                TxMovieFrame lastCommentTxFrame = FindLastFrameWithComment(txMovieFrames);
          
                // Build movie
                foreach (TxMovieFrame txFrame in txMovieFrames)
                {
                    // The new image parts are placed first; MoveCursorInMovie then emits frames,
                    // so the changed regions appear in the first cursor frame.
                    DrawImagesOnFrame(txFrame);
                    MoveCursorInMovie(lastCursorPos, txFrame.Cursor);
                    lastCursorPos = txFrame.Cursor;

                    // Shows the comment bubble (if available)
                    if (txFrame.Comment != null)
                    {
                        if (txFrame != lastCommentTxFrame)
                            DrawPrevNextButtons();

                        if (!versionStringWritten)
                        {
                            // The version label appears only with the first caption and is removed
                            // after the frame that ends this loop step.
                            MessageVersionString(versionString);
                            versionStringWritten = true;
                        }
                        // The cursor is removed so that it does not sit over the frozen caption
                        // frame.
                        RemoveCursorIfVisible();

                        if (VoiceInMovie && txFrame.VoiceFilename != null)
                        {
                            MessageVoice(txFrame.VoiceFilename);
                        }
                        MessageBubble(txFrame.Comment);


                        // The next button is removed after the bubble's frame, so it is gone once
                        // playback continues.
                        if (myPrevNextButtonsVisible)
                            ClearPrevNextButtons();

                        myLastStopFrame = firstAnimFrame;
                    }

                    if (txFrame.SoundEffect != null)
                    {
                        // The typing sound plays only with voice on, because myTypingSoundIdx is
                        // defined only in that mode.
                        if (VoiceInMovie && txFrame.SoundEffect == "typing")
                        {
                            StartTypingSound();
                        }
                    }

                    if (txFrame.Delay > 0.0)
                        MovieDelay(txFrame.Delay);

                    // One frame ends each step; the version label stays visible from the caption
                    // frame through this frame.
                    NextFrame(1);

                    if (myVersionStringDepth != -1)
                        ClearVersionString();
                }


                // The last frame sets the player to paused, updates the bar and stops, so the
                // movie does not loop.
                int scriptId = mySwfMovie.AddScript();
                mySwfMovie.SCRIPT_Compile("UpdatePlayPause(false); UpdateProgressBar(); stop();");
                mySwfMovie.SetFrameActions(scriptId);

                mySwfMovie.EndMovie();
                mySwfMovie.SaveToFile(outputFileName);

                // Write HTML file that can include the flash file, for easier testing.
                CreateHTMLForFlash(outputFileName, outputFileName + ".html", myMovieWidth, myMovieHeight);

                // A full collection with finalizers runs before the deletes, which releases file
                // handles still held by objects that were not disposed.
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();

                // Cleanup temp files
                foreach (string curFilename in myImagesToClean)
                {
                    File.Delete(curFilename);
                }

                // The input screenshots themselves are deleted after a successful save, so they
                // exist only until the movie is made.
                foreach (InputData idata in inputDataList)
                {
                    if (File.Exists(idata.ImageFileName))
                        File.Delete(idata.ImageFileName);
                }
                System.Console.WriteLine("Done.");
            }
            catch (FileNotFoundException err)
            {
                // A missing file is rethrown as a new FileNotFoundException whose message wraps
                // the original one; every other exception propagates unchanged.
                throw (new FileNotFoundException("File " + err.Message + " was not found."));
            }
            catch
            {
                throw;
            }
            finally
            {
                System.GC.Collect();
            }
        }


        /// <summary>
        /// Throws before calling the library when the file is missing; otherwise it returns the
        /// library's sound id.
        /// </summary>
        protected int DefineSound(string filename)
        {   
            if (!File.Exists(filename))
                throw new Exception("Cannot open sound: " + filename);

            return mySwfMovie.AddSoundFromFileName(filename);
        }

        void DefineSounds()
        {
            myClickSoundIdx = DefineSound(Conf.SND_Click);
            myTypingSoundIdx = DefineSound(Conf.SND_Typing);
        }

        void MessageVoice(string filename)
        {
            // Each call adds the generated WAV as a new sound and starts it on the current frame;
            // the stopAllSounds frame in MessageBubble ends it.
            int soundIdx = mySwfMovie.AddSoundFromFileName(filename);
            mySwfMovie.StartSound2(soundIdx, false, 0, false, false);
        }

        void RemoveCursorIfVisible()
        {
            if (myIsCursorVisibleCurrently)
            {
                mySwfMovie.RemoveObject(myCursorShapeTagDepth);
                myIsCursorVisibleCurrently = false;
            }
        }

        /// <summary>
        /// Searches backward and returns the last frame that has a caption bubble, or null when
        /// none has one.
        /// </summary>
        TxMovieFrame FindLastFrameWithComment(List<TxMovieFrame> txMovie)
        {
            for (int i = txMovie.Count - 1; i >= 0; i--)
            {
                if (txMovie[i].Comment != null)
                    return txMovie[i];
            }
            return null;
        }

        int GetCurrentFrame()
        {
            return myCurrentFrame;
        }

        /// <summary>
        /// Emits numFramesToAdd frames and attaches the UpdateProgressBar action to each once
        /// DefineProgressBar has set myNormalFrameActionID. A count of zero or less emits nothing.
        /// </summary>
        void NextFrame(int numFramesToAdd)
        {
            for (int i = 1; i <= numFramesToAdd; i++)
            {
                if (myNormalFrameActionID >= 0)
                    mySwfMovie.SetFrameActions(myNormalFrameActionID);
                mySwfMovie.ShowFrame(1);
            }
        }


        void MovieDelay(double delay)
        {
            // Converts seconds to frames at 15 fps. Examples: 0.8 s gives 12 frames, 1.4 s gives
            // 21, and 0.5 s gives 7.5, which Math.Round's default round-half-to-even turns into 8.
            int frames = (int)Math.Round(MOVIEFRAMERATE * delay);
            NextFrame(frames);
        }


        /// <summary>
        /// Turns each input line into one TxMovieFrame in the same order; the image comparison,
        /// caption bitmaps and speech files are all produced here.
        /// </summary>
        List<TxMovieFrame> BuildTxMovieFrames(List<InputData> inputDataList)
        {
            List<TxMovieFrame> txMovieFrames = new List<TxMovieFrame>();

            string lastFileName = null;
            foreach (InputData curInputData in inputDataList)
            {
                TxMovieFrame txFrame = new TxMovieFrame();

                // Each screenshot is compared with the previous line's screenshot; the first has
                // none and is taken whole.
                txFrame.ImageParts = CreateImageDifference(lastFileName, curInputData.ImageFileName, out txFrame.ImagePartFullScreen);
                txFrame.Cursor = curInputData.DestinationPoint;
                if (!IsEmpty(curInputData.Comment))
                {
                    // Typed-text lines get a typing sound and a delay instead of a bubble; the
                    // text after the marker sets the delay length.
                    if (curInputData.Comment.StartsWith("*SETFIELD*") || curInputData.Comment.StartsWith("*SENDTEXT*"))
                    {
                        String s = "test123";
                        if (curInputData.Comment.StartsWith("*SETFIELD*"))
                            s = curInputData.Comment.Substring("*SETFIELD*".Length);
                        if (curInputData.Comment.StartsWith("*SENDTEXT*"))
                            s = curInputData.Comment.Substring("*SENDTEXT*".Length);

                        txFrame.SoundEffect = "typing";

                        // Example: "*SENDTEXT*hello" leaves "hello", five characters, which gives
                        // 0.8 s, or 12 frames. Text of two characters or fewer gets neither delay
                        // nor sound.
                        if (s.Length <= 2)
                        {
                            txFrame.Delay = 0.0;
                            txFrame.SoundEffect = null;
                        }
                        else if (s.Length < 8)
                            txFrame.Delay = 0.8;
                        else if (s.Length < 16)
                            txFrame.Delay = 1.0;
                        else
                            txFrame.Delay = 1.4;
                    }
                    else if (curInputData.Comment == "*DELAY*")
                    {
                        // Only add a delay
                        txFrame.Delay = 0.5;
                    }
                    else
                    {
                        // Every other comment becomes a caption bubble.
                        txFrame.Comment = CreateCommentBoxImage(curInputData.Comment, curInputData.CommentPosition);
                        txFrame.StopFrame = true;

                        if (VoiceInMovie)
                            txFrame.VoiceFilename = CreateCommentVoice(curInputData.Comment);
                    }
                }
                txMovieFrames.Add(txFrame);
                lastFileName = curInputData.ImageFileName;
            }

            return txMovieFrames;
        }

        string CreateCommentVoice(string text)
        {
            // Writes the speech for text to a new temp WAV and registers that file for deletion.
            string filename = GetTempFile() + ".wav";

            TextToSpeechWav(text, filename);

            AddImageTempToCleanup(filename);

            return filename;
        }

        protected void AddImageTempToCleanup(string filename)
        {
            myImagesToClean.Add(filename);
        }

        /// <summary>
        /// Returns the next free base name, without an extension; callers append .bmp or .wav.
        /// </summary>
        protected string GetTempFile()
        {
            return "tmp-" + (myTempFileBase++);
        }

        /// <summary>
        /// Returns the width and height of the text that is displayed with the specified text and boundaries.
        /// </summary>
        /// <param name="text">The text to measure.</param>
        /// <param name="font">The font to use.</param>
        /// <param name="maxWidth">The bouding box's width. Height is virtually unlimited.</param>
        /// <param name="format">The string format to use, mainly for alignment.</param>
        /// <param name="width">The determined width.</param>
        /// <param name="height">The determined height.</param>
        public static void MeasureDisplayStringWidthAndHeight(string text, Font font, int maxWidth, StringFormat format, out int width, out int height)
        {
            // IMPORTANT: accuracy seems to be lost when using trailing spaces, so trim your
            // string before calling this method!

            Bitmap bmp = new Bitmap(maxWidth, 1000);
            Graphics g = Graphics.FromImage(bmp);

            RectangleF bounds = new RectangleF(0, 0, maxWidth, 1000);

            // One character range spanning the whole text yields a single region whose bounds
            // cover every wrapped line.
            CharacterRange[] ranges = { new CharacterRange(0, text.Length) };
            Region[] regions = new Region[1];

            format.SetMeasurableCharacterRanges(ranges);
            regions = g.MeasureCharacterRanges(text, font, bounds, format);
            bounds = regions[0].GetBounds(g);

            // The bounds are truncated to int and one is added, so a right edge of 49.6 gives a
            // width of 50.
            height = (int)bounds.Bottom + 1;
            width = (int)bounds.Right + 1;
        }

        /// <summary>
        /// Renders a caption into a yellow, black-bordered bitmap 500 pixels wide and places it in
        /// the movie. The box height fits the wrapped text plus 20 pixels.
        /// </summary>
        TxMovieFrame.ImagePart CreateCommentBoxImage(string comment, string position)
        {
            Font gSysFont = new Font("Arial", 20, FontStyle.Bold);
            StringFormat gSFormat = new StringFormat();
            // Captions shorter than 24 characters are centred; longer ones keep the default near
            // alignment.
            if (comment.Length < 24)
                gSFormat.Alignment = StringAlignment.Center;

            int posX = 0, posY = 0;
            int width = 500;
            int height = 200;
            int margin = 5;

            int actWidth, actHeight;
            MeasureDisplayStringWidthAndHeight(comment, gSysFont, width - margin - margin, gSFormat, out actWidth, out actHeight);

            // Example: text measuring 50 pixels high gives a box height of 70.
            height = actHeight + 2 * 10;

            Bitmap bitmap = new Bitmap(width, height);
            Graphics graphics = Graphics.FromImage(bitmap);
            SolidBrush brush = new SolidBrush(Color.Black);
            Pen pen = new Pen(Color.Black);
            using (SolidBrush fillBrush = new SolidBrush(Color.Yellow))
                graphics.FillRectangle(fillBrush, 0, 0, width - 1, height - 1);

            graphics.DrawRectangle(pen, 0, 0, width - 1 - 1, height - 1 - 1);

            graphics.DrawString(comment, gSysFont, brush, new RectangleF(margin, margin, width - 2 * margin, height - 2 * margin), gSFormat);

            string filename = GetTempFile() + ".bmp";
            SaveBMP(bitmap, filename);
            AddImageTempToCleanup(filename);
            graphics.Dispose();
            bitmap.Dispose();
            brush.Dispose();
            pen.Dispose();
            gSysFont.Dispose();

            // A null position means CENTER. An unknown value leaves posX and posY at 0, the
            // top-left corner.
            if (position == null)
                position = "CENTER";
            position = position.ToUpper();
            if (position == "CENTER")
            {
                // Example for a 1024x768 movie and a 70-pixel box: CENTER gives (262, 349), BOTTOM
                // gives y = 768 - 70 - 2 - 40 = 656, and TOP gives y = 40.
                posX = (myMovieWidth - width) / 2;
                posY = (myMovieHeight - height) / 2;
            }
            else if (position == "BOTTOM")
            {
                posX = (myMovieWidth - width) / 2;
                posY = myMovieHeight - height - 2 - BOTTOMWINDOWMARGIN;
            }
            else if (position == "TOP")
            {
                posX = (myMovieWidth - width) / 2;
                posY = TOPWINDOWMARGIN;
            }


            TxMovieFrame.ImagePart part = new TxMovieFrame.ImagePart(filename, posX, posY, width, height);
            return part;
        }

        /// <summary>
        /// Places each changed region of the step on the current frame; null or empty part lists
        /// add nothing.
        /// </summary>
        void DrawImagesOnFrame(TxMovieFrame tframe)
        {
            if (tframe.ImageParts == null)
                return;

            foreach (TxMovieFrame.ImagePart part in tframe.ImageParts)
            {
                int imgId = mySwfMovie.AddImageFromFilename(part.Filename);

                int shapeId = mySwfMovie.AddShape();
                // Each part becomes a rectangle of its pixel size in twips, clip-filled with its
                // bitmap. The SHAPE_ calls carry no id and follow AddShape directly.
                mySwfMovie.SHAPE_RoundRect(0, 0, part.Width * PIXELSIZE, part.Height * PIXELSIZE, 0);
                mySwfMovie.SHAPE_SetImageFill(imgId, SWFFillImageMode.imCLIP);

                Debug("Adding img: " + part.Filename);
                // Both branches place the part at CurrentMaxDepth; only a lone full-screen part is
                // pinned to the origin.
                if (tframe.ImageParts.Count == 1 && tframe.ImagePartFullScreen)
                {
                    mySwfMovie.PlaceShape(shapeId, mySwfMovie.CurrentMaxDepth);
                    mySwfMovie.PLACE_SetTranslate(0, 0);
                }
                else
                {
                    mySwfMovie.PlaceShape(shapeId, mySwfMovie.CurrentMaxDepth);
                    mySwfMovie.PLACE_SetTranslate(part.X * PIXELSIZE, part.Y * PIXELSIZE);
                }
            }
        }

        void CreatePreLoader()
        {            
        }

        void CreateHTMLForFlash(string flashFilename, string htmlFilename, int width, int height)
        {
            // In this page {0} is the movie's file name only, so the page must sit in the SWF's
            // folder; {1} and {2} are the pixel width and height.
            const string FLASHHTMLTEMPLATE = @"<HTML>
<BODY>
<CENTER>
<object classid=""clsid:d27cdb6e-ae6d-11cf-96b8-444553540000"" codebase=""http://fpdownload.macromedia.com/pub/shockwave/cabs/flash/swflash.cab#version=8,0,0,0"" width=""{1}"" height=""{2}"" name=""flashdemo"">
<param name=""allowScriptAccess"" value=""always"" />
<param name=""movie"" value=""{0}"" />
<param name=""quality"" value=""high"" />
<embed src=""{0}"" quality=""high"" width=""{1}"" height=""{2}"" name=""flashdemo"" allowScriptAccess=""always"" type=""application/x-shockwave-flash"" pluginspage=""http://www.macromedia.com/go/getflashplayer"" />
</object>
</CENTER>
</BODY>
</HTML>";
            string content = string.Format(FLASHHTMLTEMPLATE, Path.GetFileName(flashFilename), width, height);
            File.WriteAllText(htmlFilename, content);
        }

        /// <summary>
        /// Reads the input file into InputData entries and the version string. A missing or empty
        /// file yields an empty list and an empty version, not an error.
        /// </summary>
        void LoadInputFileLines(string inputFileName, out List<InputData> inputDataList, out string versionString)
        {
            inputDataList = new List<InputData>();
            versionString = "";
            if (File.Exists(inputFileName) && new FileInfo(inputFileName).Length > 0)
            {
                inputDataList = new List<InputData>();

                StreamReader sr = new StreamReader(inputFileName, Encoding.UTF8);
                string line = sr.ReadLine();

                // A file without the header tag on its first line is rejected with an exception
                // after the reader is closed.
                if (line == null || !line.StartsWith(FLASHINPUTHEADERTAG))
                {
                    sr.Close();
                    throw new Exception("Bad input file (wrong format!)");
                }

                versionString = line.Substring(FLASHINPUTHEADERTAG.Length);
                
                // Every remaining line becomes an entry, blank lines included.
                while (!sr.EndOfStream)
                {
                    inputDataList.Add(new InputData(sr.ReadLine()));
                }
                sr.Close();
            }
        }

        /// <summary>
        /// Returns the straight-line distance in pixels; for (0,0) and (3,4) it is 5.
        /// </summary>
        public static double PointDistance(Point a, Point b)
        {
            double x = (double)(a.X - b.X);
            double y = (double)(a.Y - b.Y);

            return Math.Sqrt(x * x + y * y);
        }

        /// <summary>
        /// Animates the cursor from source to destination one frame at a time, shows the click
        /// marker at the destination, and leaves the cursor placed there. Every frame it needs is
        /// emitted here.
        /// </summary>
        void MoveCursorInMovie(Point source, Point destination)
        {            
            if (myIsCursorVisibleCurrently)
            {
                mySwfMovie.RemoveObject(myCursorShapeTagDepth);
                myIsCursorVisibleCurrently = false;
            }

            int currX = 0;
            int currY = 0;

            double distance = PointDistance(destination, source);
            if (distance >= 1.0)
            {
                // The number of frames is travel time times the frame rate, truncated. Example:
                // 400 pixels gives 400*15/200 = 30 frames. Distances under about 13 pixels give 0,
                // so the loop runs once at the source.
                int frames = (int)(distance * MOVIEFRAMERATE / CURSORSPEEDPERSECOND);
                double xInc = frames > 0 ? (double)(destination.X - source.X) / frames : 0.0;
                double yInc = frames > 0 ? (double)(destination.Y - source.Y) / frames : 0.0;
                // The loop runs frames + 1 times. On each pass the cursor is placed, one frame is
                // shown and the cursor is removed, so only one cursor copy exists at a time.
                for (int i = 0; i <= frames; i++)
                {
                    currX = (int)(source.X + i * xInc);
                    currY = (int)(source.Y + i * yInc);

                    mySwfMovie.PlaceShape(myCursorShape, myCursorShapeTagDepth);
                    mySwfMovie.PLACE_SetPosition(currX * PIXELSIZE, currY * PIXELSIZE);
                    myIsCursorVisibleCurrently = true;
                    NextFrame(1);

                    mySwfMovie.RemoveObject(myCursorShapeTagDepth);
                    myIsCursorVisibleCurrently = false;
                }
                
                bool loopMe = true;
                if (loopMe)
                {
                    // The click marker, and the click sound with voice, stay for CLICKFRAMES
                    // frames and are then removed.
                    DrawClickImage(destination.X, destination.Y);

                    if (VoiceInMovie)
                        StartClickSound();

                    NextFrame(CLICKFRAMES);

                    if (myIsClickImageVisible)
                        ClearClickImage();
                }
            }
            else
            {
                // When there is no movement, no click is shown and the same number of frames is
                // waited.
                NextFrame(CLICKFRAMES + 1);
            }
            

            currX = destination.X;
            currY = destination.Y;
            // The cursor stays placed only when both coordinates are nonzero; the next move or a
            // caption removes it.
            if (destination.X != 0 && destination.Y != 0)
            {
                mySwfMovie.PlaceShape(myCursorShape, myCursorShapeTagDepth);
                mySwfMovie.PLACE_SetPosition(currX * PIXELSIZE, currY * PIXELSIZE);
                myIsCursorVisibleCurrently = true;
            }
        }

        void StartClickSound()
        {
            mySwfMovie.StartSound2(myClickSoundIdx, false, 0, false, false);
        }

        void StartTypingSound()
        {
            mySwfMovie.StartSound2(myTypingSoundIdx, false, 0, true, false);
        }

        /// <summary>
        /// Renders the version string into a small light-grey bitmap near the bottom-left corner
        /// and returns its temp file and position.
        /// </summary>
        TxMovieFrame.ImagePart CreateVersionImage(string versionString)
        {
            Font gSysFont = new Font("Arial", 8, FontStyle.Bold);
            StringFormat gSFormat = new StringFormat();
            gSFormat.Alignment = StringAlignment.Near;

            int margin = 2;
            
            int textX = 2;
            int textY = 2;

            int actWidth, actHeight;
            int maxWidth = 500;
            MeasureDisplayStringWidthAndHeight(versionString, gSysFont, maxWidth - margin - margin, gSFormat, out actWidth, out actHeight);

            // The box adds 4 pixels to the text height and 8 to the text width.
            int versionHeight = actHeight + 2 * 2;
            int versionWidth = actWidth + 2 * 4;

            Bitmap bitmap = new Bitmap(versionWidth, versionHeight);
            Graphics graphics = Graphics.FromImage(bitmap);
            SolidBrush brush = new SolidBrush(Color.Black);
            Pen pen = new Pen(Color.Black);

            graphics.FillRectangle(new SolidBrush(Color.LightGray), 0, 0, versionWidth - 1, versionHeight - 1);

            brush = new SolidBrush(Color.Black);
            graphics.DrawString(versionString, gSysFont, brush, new RectangleF(textX, textY, versionWidth - 2 * textX, versionHeight - 2 * textY), gSFormat);

            string filename = GetTempFile() + ".bmp";
            SaveBMP(bitmap, filename);
            AddImageTempToCleanup(filename);

            int xpos = 1;
            // Example: in a 768-pixel-high movie, a 16-pixel label gets y = 768 - 16 - 24 - 1 =
            // 727.
            int dy = myMovieHeight - versionHeight - Conf.POSY_VersionImageFromBottom - 1;

            TxMovieFrame.ImagePart part = new TxMovieFrame.ImagePart(filename, xpos, dy, versionWidth, versionHeight);
            return part;
        }

        int DefineShapeFromImageFile(string filename)
        {
            return DefineShapeFromImageFile(filename, null);
        }

        int DefineShapeFromImageFileWithMask(string filename)
        {
            // Derives the mask name by replacing ".jpg" with "_mask.bmp": progressbar_bar.jpg uses
            // progressbar_bar_mask.bmp. A name without ".jpg" is passed unchanged as its own mask.
            return DefineShapeFromImageFile(filename, filename.Replace(".jpg","_mask.bmp"));
        }

        /// <summary>
        /// Defines a rectangle shape sized from the image file in twips and fills it with that
        /// image. If an alpha file is given, its transparency is loaded right after the image is
        /// added.
        /// </summary>
        int DefineShapeFromImageFile(string filename, string alphaFilename)
        {
            int shapeId = mySwfMovie.AddShape();
            Image im = Image.FromFile(filename);
            mySwfMovie.SHAPE_Rectangle(0, 0, im.Width * PIXELSIZE, im.Height * PIXELSIZE);
            im.Dispose();
            int imageId = mySwfMovie.AddImageFromFilename(filename);

            if (!IsEmpty(alphaFilename))
                mySwfMovie.IMAGE_LoadAlphaFromFile(alphaFilename);
            mySwfMovie.SHAPE_SetImageFill(imageId, SWFFillImageMode.imFIT);

            return shapeId;
        }

        void MessageVersionString(string versionString)
        {
            // this should be on top of everything
            TxMovieFrame.ImagePart part = CreateVersionImage(versionString);
            int shapeId = DefineShapeFromImageFile(part.Filename);

            // Depth 29999 is just below the cursor at 30000, so the label lies above the
            // screenshot parts but under the cursor and controls.
            myVersionStringDepth = 29999;
            mySwfMovie.PlaceShape(shapeId, myVersionStringDepth);
            mySwfMovie.PLACE_SetPosition(part.X * PIXELSIZE, part.Y * PIXELSIZE);
        }

        void ClearVersionString()
        {
            // Removes the label and resets the depth to -1, so the frame loop stops calling this
            // method.
            mySwfMovie.RemoveObject(myVersionStringDepth);
            myVersionStringDepth = -1;
        }

        /// <summary>
        /// Shows a caption on one frame that stops playback. The next frame no longer has the
        /// bubble, so pressing the next button resumes without it.
        /// </summary>
        void MessageBubble(TxMovieFrame.ImagePart commentImage)
        {           
            int shapeId = DefineShapeFromImageFile(commentImage.Filename);
            // The bubble is placed at CurrentMaxDepth, the same depth used for the screenshot
            // parts in DrawImagesOnFrame.
            int commentDepth = mySwfMovie.CurrentMaxDepth;
            mySwfMovie.PlaceShape(shapeId, commentDepth);
            mySwfMovie.PLACE_SetPosition(commentImage.X * PIXELSIZE, commentImage.Y * PIXELSIZE);            

            // Stops the movie on the comment until the user continues
            int scriptId = mySwfMovie.AddScript();
            mySwfMovie.SCRIPT_Compile("UpdatePlayPause(false); UpdateProgressBar(); stop();");
            // The stop script is attached before NextFrame, which also attaches the progress
            // update, so the stopped frame carries both actions.
            mySwfMovie.SetFrameActions(scriptId);

            NextFrame(1);
            mySwfMovie.RemoveObject((int)commentDepth);

            if (VoiceInMovie)
            {
                // With voice on, an extra frame stops every sound, so a caption's speech ends once
                // the user moves on.
                int scriptId2 = mySwfMovie.AddScript();
                mySwfMovie.SCRIPT_Compile("stopAllSounds();");
                mySwfMovie.SetFrameActions(scriptId2);

                NextFrame(1);
            }
        }


        /// <summary>
        /// Builds the bottom control bar and the player's ActionScript functions, then emits one
        /// frame. Frames emitted after this carry the progress update.
        /// </summary>
        void DefineProgressBar()
        {
            // This is the bar width in pixels between the caps. Example: a 1024-pixel movie gives
            // 1024 - 35 - 1 - 10 - 10 = 968, and with a height of 768 the bar's y is 745.
            int width = myMovieWidth - Conf.POSX_ProgressbarStart - Conf.POSX_ProgressbarEndFromRight - Conf.ProgressbarLeftWidth - Conf.ProgressbarRightWidth;

            int y = myMovieHeight - Conf.POSY_ProgressbarFromBottom;

            if (Conf.DrawBackRectangleUnderProgressBarArea)
            {
                int shid0 = mySwfMovie.AddShape();
                mySwfMovie.SHAPE_Rectangle(0, 0, myMovieWidth * 20, Conf.POSY_BackRectangleFromBottom * 20);                
                mySwfMovie.SHAPE_SetSolidColor(255, 255, 255, false, 0);
                mySwfMovie.PlaceShape(shid0, myBackRectangleDepth);                
                mySwfMovie.PLACE_SetPosition(0, (myMovieHeight - Conf.POSY_BackRectangleFromBottom) * 20);
            }
            
            // The filled bar is wrapped in a sprite named ProgressBar so the script can change its
            // _width.
            int shid1 = DefineShapeFromImageFileWithMask(ImageFile(Conf.IMG_ProgressbarBar));
            int spriteProgressBarBackId = mySwfMovie.AddSprite();            
            mySwfMovie.SPRITE_PlaceShape(shid1, myProgressbarBarDepth);
            mySwfMovie.PlaceSprite(spriteProgressBarBackId, myProgressbarBarDepth);
            mySwfMovie.PLACE_Name = "ProgressBar";
            mySwfMovie.PLACE_SetPosition((Conf.POSX_ProgressbarStart + Conf.ProgressbarLeftWidth) * 20, y * 20);

            int shid2 = DefineShapeFromImageFileWithMask(ImageFile(Conf.IMG_ProgressbarLeft));
            mySwfMovie.PlaceShape(shid2, myProgressbarLeftDepth);
            mySwfMovie.PLACE_SetPosition(Conf.POSX_ProgressbarStart * 20, y * 20);

            int shid3 = DefineShapeFromImageFileWithMask(ImageFile(Conf.IMG_ProgressbarRight));
            mySwfMovie.PlaceShape(shid3, myProgressbarRightDepth);
            // The right cap starts one pixel before the bar's end: for the 968-pixel example it
            // sits at x = 35 + 10 + 968 - 1 = 1012.
            mySwfMovie.PLACE_SetPosition((Conf.POSX_ProgressbarStart + Conf.ProgressbarLeftWidth + width - 1) * 20, y*20);

            // The bar background is also a sprite, named ProgressBarFront; the init script
            // stretches it to the full bar width.
            int shid4 = DefineShapeFromImageFileWithMask(ImageFile(Conf.IMG_ProgressbarBack));
            int spriteProgressBarFrontId = mySwfMovie.AddSprite();            
            mySwfMovie.SPRITE_PlaceShape(shid4, myProgressbarFrontDepth);
            mySwfMovie.PlaceSprite(spriteProgressBarFrontId, myProgressbarFrontDepth);
            mySwfMovie.PLACE_Name = "ProgressBarFront";
            mySwfMovie.PLACE_SetPosition((Conf.POSX_ProgressbarStart + Conf.ProgressbarLeftWidth) * 20, y * 20);

            int initScriptId = mySwfMovie.AddScript();

            // Progress movieclip shapes

            int innerShape = mySwfMovie.AddShape();
            // The pressed-state shape: a white rectangle of the bar width and 600 twips (30
            // pixels) high.
            mySwfMovie.SHAPE_SetSolidColor(255, 255, 255, false, 0);
            mySwfMovie.SHAPE_Rectangle(0, 0, width * 20, 600);
            mySwfMovie.SHAPE_SetBounds(0, 0, width * 20, 600);

            // Button with outer area shape
            int outerShape = mySwfMovie.AddShape();
            mySwfMovie.SHAPE_SetSolidColor(255, 255, 255, true, 0);
            mySwfMovie.SHAPE_Rectangle(0, 0, width * 20, 600);
            mySwfMovie.SHAPE_SetBounds(0, 0, width * 20, 600);

            // Creates the button
            int progressBarButtonId = mySwfMovie.AddButton(false, true);
            // The seek button uses the outer shape for hit, up and over and the inner shape when
            // pressed.
            mySwfMovie.BUTTON_AddShape(outerShape, SWFButtonState.bsHIT);
            mySwfMovie.BUTTON_AddShape(outerShape, SWFButtonState.bsUP);
            mySwfMovie.BUTTON_AddShape(outerShape, SWFButtonState.bsOVER);
            mySwfMovie.BUTTON_AddShape(innerShape, SWFButtonState.bsDOWN);

            // Maps the mouse x to a frame between FirstAnimFrame and the total minus 45 surplus
            // frames. Example: width 968, 1000 frames and FirstAnimFrame 10, with the mouse 484
            // pixels into the bar, give int(484*945/968 + 11) = 483. Results at or below
            // FirstAnimFrame + 1 become FirstAnimFrame + 2.
            string progressBarAction = "\n on(press) {" +
                "\n var num = int( (_root._xmouse - 1 - " + (Conf.POSX_ProgressbarStart + Conf.ProgressbarLeftWidth) + ") * (_root._totalframes - " +
                (int)(Conf.SurplusFrameSecondsHack * mySwfMovie.FramesPerSecond) + " - _root.FirstAnimFrame) /  " + width + " + _root.FirstAnimFrame + 1);" +
                "\n if (num <= _root.FirstAnimFrame + 1) { num = _root.FirstAnimFrame + 2; }" +
                "\n\t_root.gotoAndStop(num);" +
                "\n if (isRunning) { play(); } \n }";

            mySwfMovie.BUTTON_CompileEvent(progressBarAction);

            mySwfMovie.PlaceButton(progressBarButtonId, myNavigateButtonDepth);
            mySwfMovie.PLACE_Name = "NavigateButton";
            // The seek button is placed 800 twips, or 40 pixels, from the left and 30 pixels above
            // the bottom edge.
            mySwfMovie.PLACE_SetPosition(800, (myMovieHeight - 30) * PIXELSIZE);



            // The pause button shows its pressed image on hover; pressing it marks the player
            // stopped and halts the root timeline.
            int shapePauseButton = DefineShapeFromImageFileWithMask(ImageFile(Conf.IMG_PauseButton));
            int shapePauseButtonDown = DefineShapeFromImageFileWithMask(ImageFile(Conf.IMG_PauseButtonPressed));

            int pauseButtonId = mySwfMovie.AddButton(false, true);
            mySwfMovie.BUTTON_AddShape(shapePauseButton, SWFButtonState.bsHIT);
            mySwfMovie.BUTTON_AddShape(shapePauseButton, SWFButtonState.bsUP);
            mySwfMovie.BUTTON_AddShape(shapePauseButtonDown, SWFButtonState.bsOVER);
            mySwfMovie.BUTTON_AddShape(shapePauseButton, SWFButtonState.bsDOWN);

            mySwfMovie.BUTTON_CompileEvent("on(press) { UpdatePlayPause(false); _root.stop(); }");

            mySwfMovie.PlaceButton(pauseButtonId, myPauseButtonDepth);
            mySwfMovie.PLACE_Name = "PauseButton";
            mySwfMovie.PLACE_SetPosition(Conf.POSX_PlayPauseButton * PIXELSIZE, (myMovieHeight - Conf.POSY_PlayPauseButtonFromBottom) * PIXELSIZE);


            int shapePlayButton = DefineShapeFromImageFileWithMask(ImageFile(Conf.IMG_PlayButton));
            int shapePlayButtonDown = DefineShapeFromImageFileWithMask(ImageFile(Conf.IMG_PlayButtonPressed));

            int playButtonId = mySwfMovie.AddButton(false, true);
            mySwfMovie.BUTTON_AddShape(shapePlayButton, SWFButtonState.bsHIT);
            mySwfMovie.BUTTON_AddShape(shapePlayButton, SWFButtonState.bsUP);
            mySwfMovie.BUTTON_AddShape(shapePlayButtonDown, SWFButtonState.bsOVER);
            mySwfMovie.BUTTON_AddShape(shapePlayButton, SWFButtonState.bsDOWN);

            // The play button is placed at the same spot as the pause button; pressing it marks
            // the player running and resumes.
            mySwfMovie.BUTTON_CompileEvent("on(press) { UpdatePlayPause(true); _root.play(); }");

            mySwfMovie.PlaceButton(playButtonId, myPlayButtonDepth);
            mySwfMovie.PLACE_Name = "PlayButton";
            mySwfMovie.PLACE_SetPosition(Conf.POSX_PlayPauseButton * PIXELSIZE, (myMovieHeight - Conf.POSY_PlayPauseButtonFromBottom) * PIXELSIZE);


            // NextFrame attaches this script to every frame from here on, so the bar follows
            // playback.
            myNormalFrameActionID = mySwfMovie.AddScript();
            mySwfMovie.SCRIPT_Compile("UpdateProgressBar();");

            int progressBarScript = mySwfMovie.AddScript();
            // FirstAnimFrame is fixed to the frame count at this point. UpdateProgressBar scales
            // the bar by current frame over total minus surplus minus FirstAnimFrame plus one.
            // Example: width 968, 1000 frames and FirstAnimFrame 10 give at frame 473: 968*473/946
            // = 484, half the bar. The width is capped at the bar width.
            string progressBarDefScript = @"
                var isRunning = true;
                var FirstAnimFrame = " + mySwfMovie.FramesCount + @";

                function UpdatePlayPause( isRun ) {
                    _root.isRunning = isRun;
                    _root.PlayButton._visible = !isRun;
                    _root.PauseButton._visible = isRun;
                }

                function UpdateProgressBar() {
		            var newWidth = " + width + @" * _root._currentframe / (_root._totalframes - " + (int)(Conf.SurplusFrameSecondsHack * mySwfMovie.FramesPerSecond) + @" - _root.FirstAnimFrame + 1);                     
		            if (newWidth > " + width + @") { newWidth = " + width + @"; }
                    _root.ProgressBar._width = newWidth;
                }

                UpdatePlayPause(true);
                _root.ProgressBarFront._width = " + width + @";
";
            mySwfMovie.SCRIPT_Compile(progressBarDefScript);

            // Compile errors do not stop the build; they are only written to the debug output.
            if (!IsEmpty(mySwfMovie.ASCompilerLog))
                Debug("Compile problem:\n" + mySwfMovie.ASCompilerLog);

            // Adds a frame after the initialization
            NextFrame(1);

        }

        /// <summary>
        /// Defines the click marker shape: its outline size comes from mouseclick.bmp, its pixels
        /// from mouseclick.jpg and its transparency from mouseclickalpha.bmp.
        /// </summary>
        void DefineClickShape()
        {            
            myClickImageShape = mySwfMovie.AddShape();
            Image im = Image.FromFile(ImageFile("Images/mouseclick.bmp"));
            mySwfMovie.SHAPE_Rectangle(0, 0, im.Width * PIXELSIZE, im.Height * PIXELSIZE);
            im.Dispose();
            int imageId = mySwfMovie.AddImageFromFilename(ImageFile("Images/mouseclick.jpg"));
            mySwfMovie.IMAGE_LoadAlphaFromFile(ImageFile("Images/mouseclickalpha.bmp"));
            mySwfMovie.SHAPE_SetImageFill(imageId, SWFFillImageMode.imFIT);
        }

        void DefinePrevNextButtonShapes()
        {
            // The previous-button shape uses no mask; the next-button shape uses the "_mask.bmp"
            // file beside IMG_NextButton.
            myPrevButtonShape = DefineShapeFromImageFile(ImageFile("Images/prevbutton1.bmp"));
            myNextButtonShape = DefineShapeFromImageFileWithMask(ImageFile(Conf.IMG_NextButton));
        }

        /// <summary>
        /// Places the click marker at its fixed depth above the cursor and marks it visible, so
        /// MoveCursorInMovie removes it after CLICKFRAMES frames.
        /// </summary>
        void DrawClickImage(int x, int y)
        {
            mySwfMovie.PlaceShape(myClickImageShape, myClickImageDepth);
            mySwfMovie.PLACE_SetPosition((x + CLICKIMAGEDELTAX) * PIXELSIZE, (y + CLICKIMAGEDELTAY) * PIXELSIZE);

            myIsClickImageVisible = true;
        }

        void ClearClickImage()
        {
            mySwfMovie.RemoveObject(myClickImageDepth);
            myIsClickImageVisible = false;
        }

        void DrawPrevNextButtons()
        {                        
            // A new button object is created for each caption. Any press resumes playback and
            // marks the player running.
            int nextButtonId = mySwfMovie.AddButton(false, true);

            mySwfMovie.BUTTON_AddShape(myNextButtonShape, SWFButtonState.bsHIT);
            mySwfMovie.BUTTON_AddShape(myNextButtonShape, SWFButtonState.bsUP);
            mySwfMovie.BUTTON_AddShape(myNextButtonShape, SWFButtonState.bsOVER);
            mySwfMovie.BUTTON_AddShape(myNextButtonShape, SWFButtonState.bsDOWN);            
            mySwfMovie.BUTTON_CompileEvent("on(press) { UpdatePlayPause(true); play(); }");
            mySwfMovie.PlaceButton(nextButtonId, (int)myNextButtonDepth);
            
            // Example for a 1024x768 movie: the button sits at pixel (962, 718), with its
            // bottom-right area near the lower-right corner above the control bar.
            mySwfMovie.PLACE_SetPosition((myMovieWidth - Conf.POSX_NextButtonFromRight - Conf.NextButtonWidth) * PIXELSIZE, (myMovieHeight - Conf.POSY_NextButtonFromBottom) * PIXELSIZE);

            myPrevNextButtonsVisible = true;
        }

        void ClearPrevNextButtons()
        {                        
            // Removes the objects at both button depths and clears the flag checked by the frame
            // loop.
            mySwfMovie.RemoveObject(myPrevButtonDepth);
            mySwfMovie.RemoveObject(myNextButtonDepth);
            myPrevNextButtonsVisible = false;
        }

        string ImageLocation // Where the EXE is, not where the files came from or are currently located:
        {
            get
            {
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
        }

        string ImageFile(string imageFile)
        {            
            // Resolves a relative asset path against the executable's folder, so the images are
            // found whatever the working directory is.
            return Path.Combine(ImageLocation, imageFile);
        }

        /// <summary>
        /// Defines the shape that is used as the mouse cursor
        /// </summary>
        void CreateCursorShape()
        {
            // The outline size comes from cursor.bmp, the pixels from cursor.jpg and the
            // transparency from cursoralpha.bmp. The image and alpha calls follow AddShape
            // directly because they carry no shape id.
            myCursorShape = mySwfMovie.AddShape();
            Image im = Image.FromFile(ImageFile("Images/cursor.bmp"));
            mySwfMovie.SHAPE_Rectangle(0, 0, im.Width * PIXELSIZE, im.Height * PIXELSIZE);
            im.Dispose();
            int imageId = mySwfMovie.AddImageFromFilename(ImageFile("Images/cursor.jpg"));
            mySwfMovie.IMAGE_LoadAlphaFromFile(ImageFile("Images/cursoralpha.bmp"));
            mySwfMovie.SHAPE_SetImageFill(imageId, SWFFillImageMode.imFIT);
        }



        /// <summary>
        /// Returns the bitmaps to draw for currentFile: the whole image for the first frame,
        /// otherwise one cropped bitmap per changed rectangle. Every file is registered for
        /// cleanup.
        /// </summary>
        List<TxMovieFrame.ImagePart> CreateImageDifference(string baseFile, string currentFile, out bool isFullScreen)
        {
            List<TxMovieFrame.ImagePart> resParts = new List<TxMovieFrame.ImagePart>();

            if (baseFile == null)
            {
                // First image
                Bitmap currImage = Image.FromFile(currentFile) as Bitmap;

                // The first screenshot is copied to "<name>.bmp" as a single full-screen part at
                // the origin.
                string filename = currentFile + ".bmp";
                SaveBMP(currImage, filename);

                AddImageTempToCleanup(filename);
                resParts.Add(new TxMovieFrame.ImagePart(filename, 0, 0, currImage.Width, currImage.Height));
                isFullScreen = true;

                currImage.Dispose();
                return resParts;
            }

            isFullScreen = false;
            Bitmap bmp1 = Image.FromFile(baseFile) as Bitmap;
            Bitmap bmp2 = Image.FromFile(currentFile) as Bitmap;

            List<Rectangle> differenceRects = DifferenceBMP(bmp1, bmp2);
            for (int i = 0; i < differenceRects.Count; i++)
            {
                Rectangle rect = differenceRects[i];
                // Copies the changed rectangle out of the new screenshot at its original scale, so
                // the part drawn at rect.X, rect.Y overwrites just that region.
                Bitmap copyBmp = new Bitmap(rect.Width, rect.Height);
                Graphics g = Graphics.FromImage(copyBmp);
                g.DrawImage(bmp2, new Rectangle(0,0,rect.Width,rect.Height), rect, GraphicsUnit.Pixel);

                // Part files are named after the screenshot with the rectangle index, for example
                // shot.png0_diff.bmp and shot.png1_diff.bmp.
                string filename = currentFile + i + "_diff.bmp";
                SaveBMP(copyBmp, filename);
                
                resParts.Add(new TxMovieFrame.ImagePart(filename, rect.X, rect.Y, rect.Width, rect.Height));
                AddImageTempToCleanup(filename);

                copyBmp.Dispose();
                g.Dispose();
            }
            bmp1.Dispose();
            bmp2.Dispose();
            return resParts;            
        }
    }
}
