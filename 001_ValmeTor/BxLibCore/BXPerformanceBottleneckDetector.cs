using System;
using System.Diagnostics;

namespace BxLibCore
{
    /// <summary>
    /// Times the block it wraps (using (new BXPerformanceBottleneckDetector("name", seconds)) {...})
    /// and writes a debug line when it took longer than the threshold in seconds.
    /// </summary>
    public class BXPerformanceBottleneckDetector : IDisposable
    {
        private readonly string myName;
        private readonly double myThresholdSeconds;
        private readonly Stopwatch myWatch = Stopwatch.StartNew();

        public BXPerformanceBottleneckDetector(string name)
            : this(name, 0.0)
        {
        }

        public BXPerformanceBottleneckDetector(string name, double thresholdSeconds)
        {
            myName = name;
            myThresholdSeconds = thresholdSeconds;
        }

        public TimeSpan Elapsed
        {
            get { return myWatch.Elapsed; }
        }

        public void Dispose()
        {
            myWatch.Stop();
            if (myWatch.Elapsed.TotalSeconds >= myThresholdSeconds)
                BxCoreUtility.DebugWriteLine(string.Format("PERF {0}: {1:0.000} s", myName, myWatch.Elapsed.TotalSeconds));
        }
    }
}
