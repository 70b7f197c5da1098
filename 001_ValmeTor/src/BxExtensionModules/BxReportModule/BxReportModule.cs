using System;
using BxLib;

namespace BxExtensionModules.BxReportModule
{
    /// <summary>The application's report module. The switches are read by the reports while they build their data.</summary>
    public class BxReportModule
    {
        /// <summary>Reports write the schema (.xsd) of the data they build beside the add-on.</summary>
        public static bool DumpXSDFiles = false;
        /// <summary>Report layouts are loaded from their XML files with diagnostics.</summary>
        public static bool DebugLoadXML = false;

        private readonly BxApplication myApplication;

        public BxReportModule(BxApplication app)
        {
            myApplication = app;
        }
    }
}
