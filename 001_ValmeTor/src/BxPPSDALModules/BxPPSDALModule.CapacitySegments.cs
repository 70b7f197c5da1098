/*
 * Builds a resource's capacity segments in memory from its shift plan and shift definitions, and
 * writes nothing to the database. Days come from the plan, are limited to the load range and
 * sorted by date; each day's shifts of the matching day type are sorted by start time.
 * NewCapacitySegment fills each row, and the public method links the rows into a doubly linked
 * chain by code and date. The lastSegmentRow and lastCode outputs let a later call continue the
 * same chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BxDALforADONET;
using BxDALInterfaces;
using BxLibCore;
using BxPPSDataSets;

namespace BxPPSDALModules
{
    public partial class BxPPSDALModule
    {
        /// <summary>
        /// Generates a resource's capacity segments from its shift model into segmentTable (created when null): one
        /// segment for each shift of each day of the shift plan between minLoadDate and maxLoadDate (NULL_Date: no
        /// limit), chained to each other through PrevCode/NextCode starting after previousSegmentRow. The shifts come
        /// from newShiftDataSet when given, else from the database. Nothing is written; min/maxLoadDate become the
        /// first and last day generated, lastSegmentRow/lastCode the last segment.
        /// </summary>
        public void ResourceCapacitySegmentCreateCoreToDataTable(BxIADONETTransaction tx, BxPPSDataSet.IResourceRow resRow,
            ref DateTime minLoadDate, ref DateTime maxLoadDate, BxPPSDataSet.ResourceCapacitySegmentRow previousSegmentRow,
            BxISequenceService sequenceService, ref BxPPSDataSet.ResourceCapacitySegmentDataTable segmentTable,
            ref BxPPSDataSet.ResourceCapacitySegmentRow lastSegmentRow, ref string lastCode, BxPPSDataSet newShiftDataSet)
        {
            if (segmentTable == null)
                segmentTable = new BxPPSDataSet.ResourceCapacitySegmentDataTable();
            // A null shift model becomes "", so only plan days with an empty plan code match.
            string shiftModel = resRow.IsNull(resRow.Table.Columns["ShiftModel"]) ? "" : resRow.ShiftModel;
            DateTime from = minLoadDate, to = maxLoadDate;

            List<BxPPSDataSet.ShiftPlanDayRow> days;
            List<BxPPSDataSet.ShiftRow> shifts;
            if (newShiftDataSet != null)
            {
                // Deleted rows are excluded because reading the current values of a deleted
                // DataRow throws.
                days = newShiftDataSet.ShiftPlanDay.Rows.Cast<BxPPSDataSet.ShiftPlanDayRow>().Where(d => d.RowState != System.Data.DataRowState.Deleted && d.ShiftPlan == shiftModel).ToList();
                shifts = newShiftDataSet.Shift.Rows.Cast<BxPPSDataSet.ShiftRow>().Where(s => s.RowState != System.Data.DataRowState.Deleted).ToList();
            }
            else
            {
                BxPPSDataSet.ShiftPlanDayDataTable dayTable = new BxPPSDataSet.ShiftPlanDayDataTable();
                tx.Fill(dayTable, BxCoreUtility.QDBColumnName(dayTable.ShiftPlanColumn) + " = @plan", null, "@plan", shiftModel);
                days = dayTable.Rows.Cast<BxPPSDataSet.ShiftPlanDayRow>().ToList();
                BxPPSDataSet.ShiftDataTable shiftTable = new BxPPSDataSet.ShiftDataTable();
                // All shifts are loaded and matched to each day by ShiftDayType below.
                tx.Fill(shiftTable, null, null);
                shifts = shiftTable.Rows.Cast<BxPPSDataSet.ShiftRow>().ToList();
            }
            // Dates are compared without time, and a NULL_Date bound leaves that side open.
            days = days.Where(d => (BxCoreUtility.IsNullDate(from) || d.Date.Date >= from.Date) && (BxCoreUtility.IsNullDate(to) || d.Date.Date <= to.Date))
                .OrderBy(d => d.Date).ToList();

            // A segment from an earlier call takes precedence over the given predecessor, so
            // repeated calls extend one chain.
            BxPPSDataSet.ResourceCapacitySegmentRow previous = lastSegmentRow ?? previousSegmentRow;
            DateTime firstDay = BxCoreUtility.NULL_Date, lastDay = BxCoreUtility.NULL_Date;
            foreach (BxPPSDataSet.ShiftPlanDayRow day in days)
            {
                foreach (BxPPSDataSet.ShiftRow shift in shifts.Where(s => s.ShiftDayType == day.ShiftDayType).OrderBy(s => s.FromTime.TotalMinutes))
                {
                    // Each segment uses one sequence number as both its code and its name.
                    BxPPSDataSet.ResourceCapacitySegmentRow row = NewCapacitySegment(segmentTable, resRow, day, shift, sequenceService.GetNextNumber());
                    // The first segment with no predecessor row still links back to lastCode, or
                    // "", with a NULL_Date previous date.
                    row.PrevCode = previous == null ? (lastCode ?? "") : previous.Code;
                    row.PrevSegmentDate = previous == null ? BxCoreUtility.NULL_Date : previous.DateFrom;
                    if (previous != null)
                    {
                        // The forward link of the previous row is filled only now; new rows start
                        // with an empty NextCode.
                        previous.NextCode = row.Code;
                        previous.NextSegmentDate = row.DateFrom;
                    }
                    segmentTable.AddResourceCapacitySegmentRow(row);
                    previous = row;
                    lastCode = row.Code;
                    // Only days that produced at least one segment count toward the reported
                    // range.
                    if (BxCoreUtility.IsNullDate(firstDay))
                        firstDay = day.Date.Date;
                    lastDay = day.Date.Date;
                }
            }
            lastSegmentRow = previous;
            // When nothing is generated, minLoadDate and maxLoadDate keep the values passed in.
            if (!BxCoreUtility.IsNullDate(firstDay))
            {
                minLoadDate = firstDay;
                maxLoadDate = lastDay;
            }
        }

        /// <summary>
        /// Fills a new row but does not add it to the table; the caller adds it after linking it.
        /// </summary>
        private static BxPPSDataSet.ResourceCapacitySegmentRow NewCapacitySegment(BxPPSDataSet.ResourceCapacitySegmentDataTable table,
            BxPPSDataSet.IResourceRow resRow, BxPPSDataSet.ShiftPlanDayRow day, BxPPSDataSet.ShiftRow shift, string code)
        {
            BxPPSDataSet.ResourceCapacitySegmentRow row = table.NewResourceCapacitySegmentRow();
            row.Code = row.Name = code;
            row.ResourceType = resRow.ResourceType;
            // All four resource codes are cleared, then exactly one receives the resource's code.
            // Any other resource type throws before the row is added.
            row.WorkCenterCode = row.EmployeeResCode = row.ToolCode = row.ConstraintCode = "";
            switch (resRow.ResourceType)
            {
                case BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter: row.WorkCenterCode = resRow.Code; break;
                case BxPPSDataSet.VVOperationResourceTypeEnum.EmployeeResource: row.EmployeeResCode = resRow.Code; break;
                case BxPPSDataSet.VVOperationResourceTypeEnum.Tool: row.ToolCode = resRow.Code; break;
                case BxPPSDataSet.VVOperationResourceTypeEnum.Constraint: row.ConstraintCode = resRow.Code; break;
                default: throw new ArgumentException("no capacity segments for resource type " + resRow.ResourceType);
            }
            row.ResourceCodeTrans = resRow.Code;
            // a shift that ends at or before its start ends on the next day
            DateTime fromDateTime = BxCoreUtility.JoinDateTimeComposite(day.Date.Date, shift.FromTime);
            DateTime toDateTime = BxCoreUtility.JoinDateTimeComposite(day.Date.Date, shift.ToTime);
            // Example: a shift from 22:00 to 06:00 on day D ends at D+1 06:00, so Duration is
            // 28800 seconds. Equal start and end times give a full 24 hours.
            if (toDateTime <= fromDateTime)
                toDateTime = toDateTime.AddDays(1);
            row.DateFrom = fromDateTime.Date;
            row.TimeFrom = shift.FromTime;
            row.DateTo = toDateTime.Date;
            row.TimeTo = shift.ToTime;
            row.Duration = BxCoreUtility.DoubleToDecimal((toDateTime - fromDateTime).TotalSeconds);
            // A null IsOvertime counts as false, while a null IsProductive counts as true.
            row.IsOvertime = !shift.IsNull(shift.Table.Columns["IsOvertime"]) && shift.IsOvertime;
            row.IsProductive = shift.IsNull(shift.Table.Columns["IsProductive"]) || shift.IsProductive;
            // Example: a shift ratio of 80 becomes 0.8, and a null ratio becomes 1.
            row.ProductiveRatio = shift.IsNull(shift.Table.Columns["ProductiveRatio"]) ? 1m : shift.ProductiveRatio / 100m; // the shift's ratio is a percentage, the segment's a factor
            // Checked through Columns.Contains because the IResourceRow's table may lack the
            // column.
            row.IsUnlimited = resRow.Table.Columns.Contains("IsUnlimited") && !resRow.IsNull(resRow.Table.Columns["IsUnlimited"]) && resRow.IsUnlimited;
            row.IsFree = true;
            row.IsClosed = false;
            // a work center is free or not: 1 of 1 when free, as the allocator stores it (AmountDB); the other resources offer their quantity
            decimal quantity = !resRow.Table.Columns.Contains("Quantity") || resRow.IsNull(resRow.Table.Columns["Quantity"]) ? 0m : resRow.Quantity;
            row.Amount = resRow.ResourceType == BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter ? 1m : quantity;
            row.MaxAmount = resRow.ResourceType == BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter ? 1m : quantity;
            row.ShiftCode = shift.Code;
            // Shift falls back to the shift code when the column is null.
            row.Shift = shift.IsNull(shift.Table.Columns["Shift"]) ? shift.Code : shift.Shift;
            row.ShiftDay = day.ShiftDayType;
            row.NextCode = "";
            row.NextSegmentDate = BxCoreUtility.NULL_Date;
            row.TotalUnavailableAmountTrans = 0m;
            row.UnavailableNotTakenTrans = 0m;
            return row;
        }
    }
}
