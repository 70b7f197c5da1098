/*
 * Lets the test runner drive a front end that shows progress, pauses between steps and reports
 * stop requests and the start line.
 */
using System;

namespace TXTesterLibraryWinForm
{
    public interface IBxTesterGUI
    {
        void SetCurrentFile(string filename);
        void DisplayNextCommand(string nextCommand);
        /// <summary>
        /// The index is passed by ref, so the caller sees any change the implementation makes.
        /// </summary>
        void HighLightLine(int line,ref int scripLineIndex);
        void PauseThreadUntilNextCommandAllowed();
        bool StopRequested { get; set; }
        int StartLineIndex { get;set; }
        void Error(string status, String text);
        void Start();
        void Step();
        void Stop();
        void StepHappened();
        void ExecutionCompleted(bool success);
    }
}
