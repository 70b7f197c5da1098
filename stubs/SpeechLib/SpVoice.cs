// Stands in for SpeechLib, the interop of Microsoft's SAPI 5 speech API (SpVoice, SpFileStream,
// voice tokens), which is Windows-only. Hands on to Debian's espeak-ng: voices are those of
// `espeak-ng --voices`, and speaking into an SpFileStream writes a WAV file with `espeak-ng -w`.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace SpeechLib
{
    public enum SpeechVoiceSpeakFlags { SVSFlagsAsync = 1 }

    public enum SpeechStreamFileMode { SSFMCreateForWrite = 3 }

    public interface ISpeechObjectToken
    {
        /// <summary>The voice's name and language, e.g. "English_(America) (en-us)".</summary>
        string GetDescription(int locale);
    }

    public interface ISpeechObjectTokens : IEnumerable
    {
        ISpeechObjectToken Item(int index);
    }

    internal class VoiceToken : ISpeechObjectToken
    {
        public string Language, Name;
        public string GetDescription(int locale) { return Name + " (" + Language + ")"; }
    }

    internal class VoiceTokens : List<ISpeechObjectToken>, ISpeechObjectTokens
    {
        public ISpeechObjectToken Item(int index) { return this[index]; }
    }

    /// <summary>Speaks into a file; in SAPI it can also write to a memory stream, not needed here.</summary>
    public class SpFileStream
    {
        internal string FileName;

        public void Open(string fileName, SpeechStreamFileMode mode, bool doEvents)
        {
            FileName = fileName;
        }

        /// <summary>espeak-ng writes and closes the file itself when it ends.</summary>
        public void Close()
        {
        }
    }

    public class SpVoice
    {
        Process mySpeaking;

        public ISpeechObjectToken Voice { get; set; }
        public SpFileStream AudioOutputStream { get; set; }

        /// <summary>The installed espeak-ng voices; the filters (SAPI attribute strings) are not applied.</summary>
        public ISpeechObjectTokens GetVoices(string requiredAttributes, string optionalAttributes)
        {
            var voices = new VoiceTokens();
            // Columns: Pty Language Age/Gender VoiceName File Other-languages
            string[] lines = Run("--voices", null).Split('\n');
            foreach (string line in lines.Skip(1))
            {
                string[] cols = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (cols.Length >= 4)
                    voices.Add(new VoiceToken { Language = cols[1], Name = cols[3] });
            }
            return voices;
        }

        /// <summary>Speaks the text into AudioOutputStream's file (no output stream: to the sound card). Returns the stream number.</summary>
        public int Speak(string text, SpeechVoiceSpeakFlags flags)
        {
            WaitUntilDone(-1);
            string args = (Voice is VoiceToken ? "-v " + ((VoiceToken)Voice).Language + " " : "")
                + (AudioOutputStream != null ? "-w \"" + AudioOutputStream.FileName + "\" " : "") + "--stdin";
            mySpeaking = Start(args, text);
            if ((flags & SpeechVoiceSpeakFlags.SVSFlagsAsync) == 0)
                WaitUntilDone(-1);
            return 1;
        }

        /// <summary>Waits for the speaking to end; msTimeout -1 waits without limit. True when it ended.</summary>
        public bool WaitUntilDone(int msTimeout)
        {
            if (mySpeaking == null)
                return true;
            if (!mySpeaking.WaitForExit(msTimeout))
                return false;
            int code = mySpeaking.ExitCode;
            string error = mySpeaking.StandardError.ReadToEnd();
            mySpeaking.Dispose();
            mySpeaking = null;
            if (code != 0)
                throw new InvalidOperationException("espeak-ng failed (" + code + "): " + error);
            return true;
        }

        static Process Start(string args, string input)
        {
            var info = new ProcessStartInfo("espeak-ng", args)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            Process process = Process.Start(info);
            process.StandardInput.Write(input ?? "");
            process.StandardInput.Close();
            return process;
        }

        static string Run(string args, string input)
        {
            using (Process process = Start(args, input))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }
}
