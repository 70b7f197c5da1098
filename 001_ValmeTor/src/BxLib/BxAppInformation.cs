using System;
using System.Reflection;

namespace BxAppInformation
{
    /// <summary>Name and version of the add-on's assembly.</summary>
    public static class BxAppInfo
    {
        public static string Version
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }
    }
}
