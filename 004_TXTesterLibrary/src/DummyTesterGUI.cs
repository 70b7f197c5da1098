/*
 * No-op IBxTesterGUI implementation. Every method returns immediately, StopRequested always reads
 * false and StartLineIndex always reads 0, and both setters discard their values. A caller driving
 * a script through it therefore never waits in PauseThreadUntilNextCommandAllowed and never sees a
 * stop request.
 */
using System;

namespace TXTesterLibrary
{
    public class DummyTesterGUI : IBxTesterGUI
    {
        public void SetCurrentFile(string filename)
        {
        }
        public void DisplayNextCommand(string nextCommand)
        {
        }
        public void PauseThreadUntilNextCommandAllowed()
        {
        }
        public bool StopRequested
        {
            get { return false; }
            set { }
        }
        public void Error(String status, String text)
        {
        }
        public void StepHappened()
        {
        }
        public void ExecutionCompleted(bool success)
        {
        }
        /// <summary>
        /// The ref parameter is never assigned, so the caller's scripLineIndex stays unchanged.
        /// </summary>
        public void HighLightLine(int line, ref int scripLineIndex)
        {
        }
        public int StartLineIndex
        {
            get { return 0; }
            set { ;}
        }

        public void Start()
        {
        }
        public void Step()
        {
        }
        public void Stop()
        {
        }
    }
}
