/*
 * Gathers the settings for one test execution into public fields that callers set directly after
 * construction.
 */
using System.Collections.Generic;

namespace TXTesterLibraryWinForm
{
    public class BxTestExecutorParameters
    {
        public string ScriptFile;
        public List<string> ScriptFileList;
        public string Executable;
        public string Arguments;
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
        public string HANASchema;
        public bool VoiceInMovie;
        public string VoiceSelected;
        public bool LibraryFN1;
        public bool DisableUserConfirmations;

        public BxTestExecutorParameters()
        {
            ScriptFile = null;
            // The list starts empty rather than null, so files can be added without a null check.
            ScriptFileList = new List<string>();
            Executable = null;
            Arguments = null;
            RemoteRun = false;
            DebugMode = false;
            // Screen capture is the only flag turned on here; AutoBackup, FullBackup, BackupPath,
            // HANASchema, VoiceSelected and DisableUserConfirmations are never assigned here and
            // stay false or null.
            ScreenCaptureEnabled = true;
            MovieSpeed = 0;
            AlwaysTakeScreenShots = false;
            UseInteractiveMenus = false;
            DebugToConsole = false;
            SQLConnectionString = null;
            VoiceInMovie = false;
            LibraryFN1 = false;
        }
    }
}
