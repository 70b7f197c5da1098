using System;
using BxPPSDataSets;

namespace BxPPSBOImplementations
{
    /// <summary>
    /// A line of a top order (sales order, quotation, production order...): its order type, the
    /// document's DocEntry and the zero-based line number. Two references to the same line are equal.
    /// </summary>
    public class BxOrderReference : IEquatable<BxOrderReference>
    {
        public BxOrderReference(BxPPSDataSet.VVOrderTypeEnum orderType, int docEntry, int line)
        {
            OrderType = orderType;
            DocEntry = docEntry;
            Line = line;
        }

        public BxPPSDataSet.VVOrderTypeEnum OrderType { get; private set; }
        public int DocEntry { get; private set; }
        public int Line { get; private set; }

        public bool Equals(BxOrderReference other)
        {
            return other != null && other.OrderType == OrderType && other.DocEntry == DocEntry && other.Line == Line;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as BxOrderReference);
        }

        public override int GetHashCode()
        {
            return ((int)OrderType * 397 ^ DocEntry) * 397 ^ Line;
        }

        public override string ToString()
        {
            return OrderType + " " + DocEntry + "/" + Line;
        }
    }
}
