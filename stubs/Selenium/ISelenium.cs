// Stand-in for the Selenium RC .NET client (ThoughtWorks.Selenium.Core, namespace Selenium):
// the interfaces and the error that 007 BradeRia uses. The work is done by DefaultSelenium.cs.
using System;

namespace Selenium
{
    public interface ISelenium
    {
        void Start();
        void Stop();
        void SetSpeed(string value);
        void SetTimeout(string timeout);
        bool IsTextPresent(string pattern);
        string GetText(string locator);
    }

    /// <summary>Sends one Selenese command; answers "OK" or "OK,value", throws SeleniumException on an error.</summary>
    public interface ICommandProcessor
    {
        string DoCommand(string command, string[] args);
    }

    public class SeleniumException : Exception
    {
        public SeleniumException(string message) : base(message) { }
    }
}
