using System;
using BxPPSDataSets;

namespace ValmeTor.BxPPSForms {
    /// <summary>
    /// The drawing side of the MRP results grid: the grid classes (the WinForms ones in
    /// UC_MRPResult and WinFrm_MRPResults) override these to build their rows, focus and
    /// highlight plan rows; the base draws nothing.
    /// </summary>
    public partial class MRPResultsGridUIBase {
        /// <summary>Images of the first column: none, block expanded, block collapsed (details hidden).</summary>
        public enum ExpandImageIndex { Null = 0, Expanded = 1, Hidden = 2 };

        /// <summary>
        /// The rows of one item's block, as offsets from its item row (the recommended receipts,
        /// in the order of RowTypeEnum); RowCount is the block's size.
        /// </summary>
        public enum ResultLine { RecommendedReceipts = 0, InitialStock, Receipts, GrossRequirements, FinalStock, RowCount };

        /// <summary>Columns in front of the date columns (frozen).</summary>
        protected virtual int LockedColumns { get { return 0; } }

        public virtual void DrawGrid(DateTime minDate, DateTime maxDate, TimePeriodEnum timePeriod) {
        }

        public virtual void FocusOnItem(BxPPSDataSet.MRPResourcePlanRow resourcePlanRow, bool keepPreviousHighlight) {
        }

        public virtual void ClearHighlights() {
        }
    }
}
