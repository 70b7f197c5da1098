/*
 * Holds the settings for a test run as public fields that callers set directly. The constructor
 * sets ScreenCaptureEnabled to true. Every other bool starts false, MovieSpeed starts at 0, and
 * every string starts null.
 */
namespace TXTesterLibrary
{
    public class BxTestExecutorParameters
    {
        public bool AutoBackup;
        public bool FullBackup;
        public bool RemoteRun;
        public bool DebugMode;
        public bool ScreenCaptureEnabled;
        public int MovieSpeed;
        public bool AlwaysTakeScreenShots;
        public bool UseInteractiveMenus;
        public bool DebugToConsole;
        public string BackupPath;
        public string SQLConnectionString;
        public bool VoiceInMovie;
        public string VoiceSelected;
        public bool LibraryFN1;
        public bool DisableUserConfirmations;

        /// <summary>
        /// AutoBackup, FullBackup, BackupPath and VoiceSelected are not assigned here, so they keep
        /// their field defaults of false and null.
        /// </summary>
        public BxTestExecutorParameters()
        {
            RemoteRun = false;
            DebugMode = false;
            ScreenCaptureEnabled = true;
            MovieSpeed = 0; //Full Speed
            AlwaysTakeScreenShots = false;
            UseInteractiveMenus = false;
            DebugToConsole = false;
            SQLConnectionString = null;
            VoiceInMovie = false;
            LibraryFN1 = false;
            DisableUserConfirmations = false;
        }
    }
}
