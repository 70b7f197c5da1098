using System;
using BxLibCore;

namespace BxLib
{
    /// <summary>Writes what the string tables log (missing keys, debugging) to the application's log.</summary>
    public class BxDefaultResourceManagerLogTextHandler : BxIResourceManagerLogTextHandler
    {
        private readonly BxApplication myApplication;

        public BxDefaultResourceManagerLogTextHandler(BxApplication app)
        {
            myApplication = app;
        }

        public void LogText(string text)
        {
            myApplication.DebugWriteLine(text);
        }
    }
}
