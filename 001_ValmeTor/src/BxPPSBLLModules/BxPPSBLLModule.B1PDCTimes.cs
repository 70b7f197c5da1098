// Shop floor data collection: the last bookings of a work center on an operation, the times and
// quantities booked so far, the times planned by its allocations, and the posting codes a new
// booking may take after the last one.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BxDALInterfaces;
using BxLibCore;
using BxPPSDataSets;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        private static string BookingOrderDescending(BxPPSDataSet.PDCBookingDataTable table)
        {
            return Q(table.PostingDateColumn) + " DESC, " + Q(table.PostingTimeColumn) + " DESC, CAST(" + Q(table.CodeColumn) + " AS DECIMAL(20,0)) DESC";
        }

        /// <summary>The bookings of the work center on the operation, the newest first (an empty work center or operation is no filter).</summary>
        private BxPPSDataSet.PDCBookingDataTable BookingsNewestFirst(BxDBConnectionParams dbParams, string workCenter, string operationID, bool includeUndone, string more, params object[] moreArgs)
        {
            BxPPSDataSet.PDCBookingDataTable table = new BxPPSDataSet.PDCBookingDataTable();
            object[] args = new object[] { workCenter, operationID }.Concat(moreArgs).ToArray();
            return Fill(dbParams, table, And(string.IsNullOrEmpty(workCenter) ? null : Q(table.WorkCenterColumn) + " = @0",
                string.IsNullOrEmpty(operationID) ? null : Q(table.ProductionOrderOperationIDColumn) + " = @1",
                includeUndone ? null : NotUndone(table), more), BookingOrderDescending(table), args);
        }

        /// <summary>The last booking of the work center on the operation, or null.</summary>
        public BxPPSDataSet.PDCBookingRow PDCBookingGetLast(BxDBConnectionParams dbParams, string workCenter, string operationID, bool includeUndone)
        {
            return First<BxPPSDataSet.PDCBookingRow>(BookingsNewestFirst(dbParams, workCenter, operationID, includeUndone, null));
        }

        /// <summary>The employee's last booking (of the work center and operation when given), or null.</summary>
        public BxPPSDataSet.PDCBookingRow PDCBookingGetLast(BxDBConnectionParams dbParams, string workCenter, string operationID, bool includeUndone, int employeeID)
        {
            BxPPSDataSet.PDCBookingDataTable columns = BxPPSDataSet.Me.PDCBooking;
            return First<BxPPSDataSet.PDCBookingRow>(BookingsNewestFirst(dbParams, workCenter, operationID, includeUndone, Q(columns.EmployeeIDColumn) + " = @2", employeeID));
        }

        /// <summary>The last booking of each (work center, operation) pair, in the pairs' order; null where there is none.</summary>
        public List<BxPPSDataSet.PDCBookingRow> PDCBookingGetLast(BxDBConnectionParams dbParams, List<KeyValuePair<string, string>> workCenterAndOperationIDs, bool includeUndone)
        {
            List<BxPPSDataSet.PDCBookingRow> result = new List<BxPPSDataSet.PDCBookingRow>();
            if (workCenterAndOperationIDs.Count == 0)
                return result;
            BxPPSDataSet.PDCBookingDataTable table = new BxPPSDataSet.PDCBookingDataTable();
            Fill(dbParams, table, And(Q(table.ProductionOrderOperationIDColumn) + " IN (@0)", includeUndone ? null : NotUndone(table)),
                BookingOrderDescending(table), workCenterAndOperationIDs.Select(p => p.Value).Distinct().ToList());
            foreach (KeyValuePair<string, string> pair in workCenterAndOperationIDs)
                result.Add(table.Cast<BxPPSDataSet.PDCBookingRow>().FirstOrDefault(r => r.ProductionOrderOperationID == pair.Value && r.WorkCenter == pair.Key));
            return result;
        }

        private static string SetupOrTeardown(bool isSetup)
        {
            BxPPSDataSet.PDCBookingDataTable columns = BxPPSDataSet.Me.PDCBooking;
            return Q(isSetup ? columns.IsSetupBookingColumn : columns.IsTeardownBookingColumn) + " = 'Y'";
        }

        private static string JobOnly()
        {
            BxPPSDataSet.PDCBookingDataTable columns = BxPPSDataSet.Me.PDCBooking;
            return "COALESCE(" + Q(columns.IsSetupBookingColumn) + ", 'N') <> 'Y' AND COALESCE(" + Q(columns.IsTeardownBookingColumn) + ", 'N') <> 'Y'";
        }

        /// <summary>The last setup (or teardown) booking of the work center on the operation, or null.</summary>
        public BxPPSDataSet.PDCBookingRow PDCBookingGetLastSetupOrTeardownBooking(BxDBConnectionParams dbParams, string workCenter, string operationID, bool isSetup, bool includeUndone)
        {
            return First<BxPPSDataSet.PDCBookingRow>(BookingsNewestFirst(dbParams, workCenter, operationID, includeUndone, SetupOrTeardown(isSetup)));
        }

        private static decimal SecondsSince(BxPPSDataSet.PDCBookingRow booking, DateTime at)
        {
            if (booking == null)
                return 0m;
            double seconds = (at - BxCoreUtility.JoinDateTimeComposite(booking.PostingDate, booking.PostingTime)).TotalSeconds;
            return seconds > 0 ? (decimal)seconds : 0m;
        }

        /// <summary>The seconds from the last setup (or teardown) booking of the work center on the operation to <paramref name="at"/>; 0 without one.</summary>
        public decimal PDCBookingGetTimeSinceLastSetupOrTeardownBooking(BxDBConnectionParams dbParams, string workCenter, string operationID, bool isSetup, DateTime at)
        {
            return SecondsSince(PDCBookingGetLastSetupOrTeardownBooking(dbParams, workCenter, operationID, isSetup, false), at);
        }

        /// <summary>The seconds from the last job booking (neither setup nor teardown) of the work center on the operation to <paramref name="at"/>; 0 without one.</summary>
        public decimal PDCBookingGetTimeSinceLastJobBooking(BxDBConnectionParams dbParams, string workCenter, string operationID, DateTime at)
        {
            return SecondsSince(First<BxPPSDataSet.PDCBookingRow>(BookingsNewestFirst(dbParams, workCenter, operationID, false, JobOnly())), at);
        }

        /// <summary>
        /// The duration still to be booked at <paramref name="at"/>: the time since the last booking
        /// of the same kind (setup, teardown or job) as <paramref name="postingCode"/>.
        /// </summary>
        public TimeSpan PDCBookingGetDurationRemaining(BxDBConnectionParams dbParams, string workCenter, string operationID, DateTime at, BxPPSDataSet.VVPDCPostingCodeEnum postingCode)
        {
            string name = postingCode.ToString();
            string kind = name.StartsWith("Setup", StringComparison.Ordinal) || postingCode == BxPPSDataSet.VVPDCPostingCodeEnum.BookingIndependentSetup ? SetupOrTeardown(true)
                : name.StartsWith("Teardown", StringComparison.Ordinal) || postingCode == BxPPSDataSet.VVPDCPostingCodeEnum.BookingIndependentTeardown ? SetupOrTeardown(false) : JobOnly();
            return TimeSpan.FromSeconds((double)SecondsSince(First<BxPPSDataSet.PDCBookingRow>(BookingsNewestFirst(dbParams, workCenter, operationID, false, kind)), at));
        }

        /// <summary>
        /// The machine time booked for setup (or teardown) by the work center on the operation since
        /// its last start of setup (or teardown), that booking included.
        /// </summary>
        public decimal ProdOrderOperationGetTotalSetupOrTeardownTimeBookedSinceLastStartSetupOrTeardown(BxDBConnectionParams dbParams, string workCenter, string operationID, bool isSetup)
        {
            BxPPSDataSet.VVPDCPostingCodeEnum start = isSetup ? BxPPSDataSet.VVPDCPostingCodeEnum.Setup_Start : BxPPSDataSet.VVPDCPostingCodeEnum.Teardown_Start;
            decimal total = 0m;
            foreach (BxPPSDataSet.PDCBookingRow booking in BookingsNewestFirst(dbParams, workCenter, operationID, false, SetupOrTeardown(isSetup)))
            {
                if (!booking.IsNull(booking.Table.Columns["MachineDuration"]))
                    total += booking.MachineDuration;
                if (booking.PostingCode == start)
                    break;
            }
            return total;
        }

        /// <summary>
        /// The good (or, with <paramref name="rejected"/>, the rejected) quantity booked by the work
        /// center on the operation; only by job bookings with <paramref name="jobBookingsOnly"/>.
        /// </summary>
        public decimal TotalCompletedOrRejectedQuantityBookedForWorkCenterAndOperationID(BxDBConnectionParams dbParams, string workCenter, string operationID, bool rejected, bool jobBookingsOnly, bool includeUndone)
        {
            return BookedTotal(dbParams, workCenter, operationID, rejected ? "RejectedQuantity" : "CompletedQuantity", includeUndone, jobBookingsOnly ? JobOnly() : null);
        }

        /// <summary>As <see cref="TotalCompletedOrRejectedQuantityBookedForWorkCenterAndOperationID"/>, of the bookings with the posting code.</summary>
        public decimal TotalCompletedOrRejectedQuantityBookedForWorkCenterAndOperationIDAndPostingCode(BxDBConnectionParams dbParams, string workCenter, string operationID, bool rejected, bool jobBookingsOnly, bool includeUndone, BxPPSDataSet.VVPDCPostingCodeEnum postingCode)
        {
            BxPPSDataSet.PDCBookingDataTable columns = BxPPSDataSet.Me.PDCBooking;
            return BookedTotal(dbParams, workCenter, operationID, rejected ? "RejectedQuantity" : "CompletedQuantity", includeUndone,
                And(jobBookingsOnly ? JobOnly() : null, Q(columns.PostingCodeColumn) + " = @2"), postingCode);
        }

        /// <summary>The machine time booked by the work center on the operation for setup, job and/or teardown, in seconds.</summary>
        public decimal TotalDurationBookedForWorkCenterAndOperationID(BxDBConnectionParams dbParams, string workCenter, string operationID, bool setup, bool job, bool teardown, bool includeUndone)
        {
            List<string> kinds = new List<string>();
            if (setup)
                kinds.Add(SetupOrTeardown(true));
            if (job)
                kinds.Add(JobOnly());
            if (teardown)
                kinds.Add(SetupOrTeardown(false));
            if (kinds.Count == 0)
                return 0m;
            return BookedTotal(dbParams, workCenter, operationID, "MachineDuration", includeUndone, "(" + string.Join(") OR (", kinds) + ")");
        }

        private decimal BookedTotal(BxDBConnectionParams dbParams, string workCenter, string operationID, string columnName, bool includeUndone, string more, params object[] moreArgs)
        {
            BxPPSDataSet.PDCBookingDataTable table = new BxPPSDataSet.PDCBookingDataTable();
            string where = And(Q(table.WorkCenterColumn) + " = @0", Q(table.ProductionOrderOperationIDColumn) + " = @1", includeUndone ? null : NotUndone(table), more);
            object value = Scalar(dbParams, "SELECT SUM(" + Q(table.Columns[columnName]) + ") FROM " + Q(table) + " WHERE " + where,
                new object[] { workCenter, operationID }.Concat(moreArgs).ToArray());
            return value == null ? 0m : Convert.ToDecimal(value);
        }

        /// <summary>The sum of a planned time of the operation's work center allocations (of one work center unless it is empty), in seconds.</summary>
        private decimal AllocationTotal(BxDBConnectionParams dbParams, string operationID, string workCenter, DataColumn column)
        {
            BxPPSDataSet.ResourceAllocationDataTable table = BxPPSDataSet.Me.ResourceAllocation;
            object value = Scalar(dbParams, "SELECT SUM(" + Q(column) + ") FROM " + Q(table) + " WHERE "
                + And(Q(table.ProductionOrderOperationIDColumn) + " = @0", Q(table.ResourceTypeColumn) + " = @1", string.IsNullOrEmpty(workCenter) ? null : Q(table.WorkCenterCodeColumn) + " = @2"),
                operationID, BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter, workCenter);
            return value == null ? 0m : Convert.ToDecimal(value);
        }

        public decimal ProdOrderOperationGetTotalAllocationJobTimePlanned(BxDBConnectionParams dbParams, string operationID, string workCenter)
        {
            return AllocationTotal(dbParams, operationID, workCenter, BxPPSDataSet.Me.ResourceAllocation.PlannedJobColumn);
        }

        public decimal ProdOrderOperationGetTotalAllocationSetupTimePlanned(BxDBConnectionParams dbParams, string operationID, string workCenter)
        {
            return AllocationTotal(dbParams, operationID, workCenter, BxPPSDataSet.Me.ResourceAllocation.PlannedSetupColumn);
        }

        public decimal ProdOrderOperationGetTotalAllocationTeardownTimePlanned(BxDBConnectionParams dbParams, string operationID, string workCenter)
        {
            return AllocationTotal(dbParams, operationID, workCenter, BxPPSDataSet.Me.ResourceAllocation.PlannedTeardownColumn);
        }

        /// <summary>The job, setup and teardown times planned by all work center allocations of the operation.</summary>
        public void ProdOrderOperationGetTotalAllocationTimesPlanned(BxDBConnectionParams dbParams, string operationID, out decimal job, out decimal setup, out decimal teardown)
        {
            job = ProdOrderOperationGetTotalAllocationJobTimePlanned(dbParams, operationID, null);
            setup = ProdOrderOperationGetTotalAllocationSetupTimePlanned(dbParams, operationID, null);
            teardown = ProdOrderOperationGetTotalAllocationTeardownTimePlanned(dbParams, operationID, null);
        }

        /// <summary>
        /// The work center allocations of the released orders (of one order number unless it is
        /// negative) on operations that are milestones and not closed, at most <paramref name="maxRows"/>.
        /// </summary>
        public BxPPSDataSet.ResourceAllocationDataTable WorkCenterAllocationsQueryOpenByProdOrderDocNumForMilestonedOperations(BxDBConnectionParams dbParams, int prodOrderDocNum, int maxRows)
        {
            BxPPSDataSet.ResourceAllocationDataTable a = new BxPPSDataSet.ResourceAllocationDataTable();
            BxPPSDataSet.ProductionOrdersDataTable o = BxPPSDataSet.Me.ProductionOrders;
            BxPPSDataSet.ProductionOrders_LinesDataTable l = BxPPSDataSet.Me.ProductionOrders_Lines;
            BxPPSDataSet.ProductionOrderOperationDataTable p = BxPPSDataSet.Me.ProductionOrderOperation;
            Fill(dbParams, a, And(Q(a.ResourceTypeColumn) + " = @0",
                Q(a.ProductionOrderDocEntryColumn) + " IN (SELECT " + Q(o.AbsoluteEntrySBOColumn) + " FROM " + Q(o) + " WHERE " + And(Q(o.ProductionOrderStatusSBOColumn) + " = @1", prodOrderDocNum > 0 ? Q(o.DocumentNumberSBOColumn) + " = @2" : null) + ")",
                Q(a.ProductionOrderOperationIDColumn) + " IN (SELECT " + Q(l.BxIDColumn) + " FROM " + Q(l) + " WHERE " + Q(l.MilestoneTypeColumn) + " = @3)",
                Q(a.ProductionOrderOperationIDColumn) + " NOT IN (SELECT " + Q(p.CodeColumn) + " FROM " + Q(p) + " WHERE " + Q(p.StateColumn) + " = @4)"),
                Q(a.DateFromColumn) + ", " + Q(a.TimeFromColumn), BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter, StatusCode(BxPPSDataSet.VVProductionOrderStatusEnum.Released),
                prodOrderDocNum, BxPPSDataSet.VVMilestoneTypeEnum.Milestone, BxPPSDataSet.VVOperationLineStateEnum.Closed);
            if (maxRows > 0)
            {
                while (a.Rows.Count > maxRows)
                    a.Rows.RemoveAt(a.Rows.Count - 1);
            }
            // what the wizard's allocation list shows beside the allocation: its operation (its item's name) and its work center's name
            foreach (BxPPSDataSet.ResourceAllocationRow row in a)
            {
                BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation = ProdOrderOperationGetByCode(dbParams, row.ProductionOrderOperationID);
                BxPPSDataSet.ItemsRow item = operation == null ? null : ItemsGetByItemCode(dbParams, operation.OperationCode);
                BxPPSDataSet.WorkCenterRow center = WorkCenterGetByCode(dbParams, row.WorkCenterCode);
                row.OperationCodeTrans = operation == null ? "" : operation.OperationCode;
                row.OperationNameTrans = item == null ? "" : item.ItemNameSBO;
                row.WorkCenterNameTrans = center == null ? "" : center.Name;
            }
            a.AcceptChanges();
            return a;
        }

        /// <summary>
        /// The posting codes a new booking may take after <paramref name="lastBooking"/>: a started
        /// setup, job or teardown may be booked partially, interrupted or completed; an interrupted
        /// one resumed; after a completed setup the job starts, after a completed job the teardown
        /// (when the operation has one); with nothing going on a setup (when the operation has one),
        /// a job or a teardown may start.
        /// </summary>
        public List<BxPPSDataSet.VVPDCPostingCodeEnum> PostingCodesGetAllowed(BxDBConnectionParams dbParams, decimal setupTimeInSeconds, decimal teardownTimeInSeconds, BxPPSDataSet.PDCBookingRow lastBooking)
        {
            List<BxPPSDataSet.VVPDCPostingCodeEnum> codes = new List<BxPPSDataSet.VVPDCPostingCodeEnum>();
            string last = lastBooking == null || lastBooking.IsNull(lastBooking.Table.Columns["PostingCode"]) ? "" : lastBooking.PostingCode.ToString();
            int separator = last.IndexOf('_');
            string phase = separator > 0 ? last.Substring(0, separator) : "";
            string step = separator > 0 ? last.Substring(separator + 1) : "";
            Func<string, BxPPSDataSet.VVPDCPostingCodeEnum> code = name => (BxPPSDataSet.VVPDCPostingCodeEnum)Enum.Parse(typeof(BxPPSDataSet.VVPDCPostingCodeEnum), name);
            if (phase.Length > 0 && (step == "Start" || step == "Resume" || step == "Partial"))
                codes.AddRange(new[] { "Partial", "Break", "Complete" }.Select(s => code(phase + "_" + s)));
            else if (phase.Length > 0 && step == "Break")
                codes.Add(code(phase + "_Resume"));
            else if (phase == "Setup" && step == "Complete")
                codes.Add(BxPPSDataSet.VVPDCPostingCodeEnum.Job_Start);
            else if (phase == "Job" && step == "Complete" && teardownTimeInSeconds > 0)
                codes.Add(BxPPSDataSet.VVPDCPostingCodeEnum.Teardown_Start);
            else
            {
                if (setupTimeInSeconds > 0)
                    codes.Add(BxPPSDataSet.VVPDCPostingCodeEnum.Setup_Start);
                codes.Add(BxPPSDataSet.VVPDCPostingCodeEnum.Job_Start);
                if (teardownTimeInSeconds > 0)
                    codes.Add(BxPPSDataSet.VVPDCPostingCodeEnum.Teardown_Start);
            }
            return codes;
        }
    }

    public partial class BxUnitConversionModule
    {
        /// <summary>Seconds in the time unit, for callers that count in double.</summary>
        public double ConvertFromBaseTime(double seconds, string timeUnit)
        {
            return (double)ConvertFromBaseTime((decimal)seconds, timeUnit);
        }

        /// <summary>A time in the unit in seconds, for callers that count in double.</summary>
        public double ConvertToBaseTime(double value, string timeUnit)
        {
            return (double)ConvertToBaseTime((decimal)value, timeUnit);
        }

        /// <summary>A whole number of the unit in seconds (so that an int is no ambiguous argument).</summary>
        public decimal ConvertToBaseTime(int value, string timeUnit)
        {
            return ConvertToBaseTime((decimal)value, timeUnit);
        }

        /// <summary>Whole seconds in the time unit (so that an int is no ambiguous argument).</summary>
        public decimal ConvertFromBaseTime(int seconds, string timeUnit)
        {
            return ConvertFromBaseTime((decimal)seconds, timeUnit);
        }
    }
}
