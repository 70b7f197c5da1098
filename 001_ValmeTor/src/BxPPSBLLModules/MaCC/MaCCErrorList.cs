// Costing (MaCC): the messages a calculation gathers, and the trace of how a schema line's value
// was worked out (for the trace window of a calculation run with tracing on).
using System.Collections.Generic;
using BxPPSDataSets;

namespace BxPPSBLLModules.MaCC
{
    /// <summary>One message of a calculation with its level.</summary>
    public class MaCCError
    {
        public BxPPSDataSet.VVMRPErrorEntryTypeEnum Level { get; private set; }
        public string ErrorMessage { get; private set; }
        /// <summary>The calculated object (product or production order) the message is about.</summary>
        public string ObjectCode { get; private set; }

        public MaCCError(BxPPSDataSet.VVMRPErrorEntryTypeEnum level, string message, string objectCode)
        {
            Level = level;
            ErrorMessage = message;
            ObjectCode = objectCode;
        }
    }

    /// <summary>The messages of a calculation in the order they arose.</summary>
    public class MaCCErrorList : List<MaCCError>
    {
        public int ErrorCount
        {
            get { return FindAll(e => e.Level == BxPPSDataSet.VVMRPErrorEntryTypeEnum.Error || e.Level == BxPPSDataSet.VVMRPErrorEntryTypeEnum.Fatal).Count; }
        }
    }

    /// <summary>A value and where it came from: a field, its value and its source, with the parts it is made of.</summary>
    public class CalcDebugEntry
    {
        public string Field;
        public string Value;
        public string Source;
        public List<CalcDebugEntry> Parts = new List<CalcDebugEntry>();

        public CalcDebugEntry(string field, string value, string source)
        {
            Field = field;
            Value = value;
            Source = source;
        }
    }

    /// <summary>The cost types a structure line's costs come from, by cost type code.</summary>
    public class CalcCostDebugger
    {
        public Dictionary<string, CalcDebugEntry> Sources = new Dictionary<string, CalcDebugEntry>();
    }

    /// <summary>One name of a formula with its value; a source field also has its cost entry and cost types.</summary>
    public class CalcExpressionDebugLine
    {
        public string Field;
        public string Value;
        public string Source;
        public CalcDebugEntry CostEntry;
        public CalcCostDebugger CostDebugger;
    }

    /// <summary>How one schema line's result was worked out, name by name.</summary>
    public class CalcExpressionDebugger
    {
        private static readonly Dictionary<string, CalcExpressionDebugger> theDebuggers = new Dictionary<string, CalcExpressionDebugger>();

        public List<CalcExpressionDebugLine> Lines = new List<CalcExpressionDebugLine>();

        /// <summary>Keeps the trace under the code of the result line it belongs to.</summary>
        internal void Register(string resultCode)
        {
            lock (theDebuggers)
                theDebuggers[resultCode] = this;
        }

        /// <summary>The trace of the result line with the code, null when none was kept.</summary>
        public static CalcExpressionDebugger Find(string resultCode)
        {
            CalcExpressionDebugger debugger;
            lock (theDebuggers)
                return resultCode != null && theDebuggers.TryGetValue(resultCode, out debugger) ? debugger : null;
        }

        /// <summary>Forgets the traces of the result lines (when their calculator is done).</summary>
        internal static void Forget(IEnumerable<string> resultCodes)
        {
            lock (theDebuggers)
                foreach (string code in resultCodes)
                    theDebuggers.Remove(code);
        }
    }
}
