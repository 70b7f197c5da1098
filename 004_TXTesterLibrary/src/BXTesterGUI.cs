/*
 * Declares the contracts between script commands and the tester user interface. Commands expose an
 * execution status and a skip value, and the extended interface adds auto-message-box and
 * event-tracing settings. IBxTesterGUI lets a script runner set the current file, highlight lines,
 * pause between steps and report errors and completion.
 */
using System;

namespace TXTesterLibrary
{
    public interface IBXTestScriptCommand
    {
#pragma warning disable 108,114
        ExecutionStatus ExecutionStatus { get; set; }
        string Skip { get; set; }
#pragma warning restore 108,114
    }



    public interface IBXTestScriptCommandWithAutoMsgBoxAndTraceEvents : IBXTestScriptCommand
    {
#pragma warning disable 108,114
        string AutoMsgBox { get; set; }
        bool TraceEvents { get; set; }
        bool TraceEventsSpecified { get; set; }
#pragma warning restore 108,114
    }

    public interface IBxTesterGUI
    {
        void SetCurrentFile(String filename);
        void DisplayNextCommand(String nextCommand);
        /// <summary>
        /// Because scripLineIndex is passed by ref, an implementation can change the index the
        /// caller holds after the call.
        /// </summary>
        void HighLightLine(int line, ref int scripLineIndex);
        void PauseThreadUntilNextCommandAllowed();
        bool StopRequested { get; set;}
        int StartLineIndex { get; set;}
        void Error(String status, String text);
        void Start();
        void Step();
        void Stop();
        void StepHappened();
        void ExecutionCompleted(bool success);
    }
}
