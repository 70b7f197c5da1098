// Holidays and shift plans of the resources, and the missing capacity found by a run.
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
        /// <summary>The holiday dates of the company holiday calendar.</summary>
        public BxPPSDataSet.HolidaysDataTable HolidayDatesQueryByHolidayCode(BxDBConnectionParams dbParams, string holidayCode)
        {
            BxPPSDataSet.HolidaysDataTable table = new BxPPSDataSet.HolidaysDataTable();
            // Fill binds holidayCode as @p0 for the bracket-quoted HldCode text and returns the
            // rows in start-date order; an unknown code gives an empty table, not null.
            return Fill(dbParams, table, "[HldCode] = @0", Q(table.StartDateSBOColumn), holidayCode);
        }

        /// <summary>The holiday calendar's record (its weekend days).</summary>
        public BxPPSDataSet.HolidayYearsDataTable HolidayGetByHolidayCode(BxDBConnectionParams dbParams, string holidayCode)
        {
            // No ORDER BY is passed; an unknown code yields an empty table rather than null, so
            // callers must check the row count before reading the record.
            return Fill(dbParams, new BxPPSDataSet.HolidayYearsDataTable(), "[HldCode] = @0", null, holidayCode);
        }

        /// <summary>The codes of the resources of the type that work to the shift plan.</summary>
        public List<string> ResourcesQueryByShiftModel(BxDBConnectionParams dbParams, string shiftPlanCode, BxPPSDataSet.VVOperationResourceTypeEnum resourceType)
        {
            // Columns are looked up by the names ShiftModel and Code, so the table picked for each
            // resource type must carry both columns.
            DataTable table = NewResourceTable(resourceType);
            Fill(dbParams, table, Q(table.Columns["ShiftModel"]) + " = @0", Q(table.Columns["Code"]), shiftPlanCode);
            // Codes come back in code order; a plan no resource uses gives an empty list.
            return table.Rows.Cast<DataRow>().Select(r => (string)r["Code"]).ToList();
        }

        /// <summary>The codes of the resources of the type whose shift plan has a day of the day type on or after the date.</summary>
        public List<string> ResourcesQueryByShiftDayTypeAndDateFrom(BxDBConnectionParams dbParams, string shiftDayTypeCode, DateTime dateFrom, BxPPSDataSet.VVOperationResourceTypeEnum resourceType)
        {
            DataTable table = NewResourceTable(resourceType);
            BxPPSDataSet.ShiftPlanDayDataTable days = new BxPPSDataSet.ShiftPlanDayDataTable();
            // The subquery picks every plan with at least one day of the day type from the date
            // on; IN matches each resource once, however many such days its plan has.
            string plans = Q(table.Columns["ShiftModel"]) + " IN (SELECT " + Q(days.ShiftPlanColumn) + " FROM " + Q(days) + " WHERE " + Q(days.ShiftDayTypeColumn) + " = @0 AND " + Q(days.DateColumn) + " >= @1)";
            // dateFrom.Date drops the time of day, so a from-value late in a day still includes
            // that same day's plan days.
            Fill(dbParams, table, plans, Q(table.Columns["Code"]), shiftDayTypeCode, dateFrom.Date);
            return table.Rows.Cast<DataRow>().Select(r => (string)r["Code"]).ToList();
        }

        /// <summary>
        /// True when a resource (work center, employee resource, tool or constraint) works to the
        /// shift plan; <paramref name="isShared"/> tells whether more than one does.
        /// </summary>
        public bool ShiftPlanIsReferenced(BxDBConnectionParams dbParams, string shiftPlanCode, out bool isShared)
        {
            // The counts of all four resource tables are summed: one work center plus one tool on
            // the plan gives 2, so the method returns true and isShared true; a single user gives
            // true and false; none gives false and false.
            int users = 0;
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
                foreach (BxPPSDataSet.VVOperationResourceTypeEnum type in new[] { BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter, BxPPSDataSet.VVOperationResourceTypeEnum.Employee, BxPPSDataSet.VVOperationResourceTypeEnum.Tool, BxPPSDataSet.VVOperationResourceTypeEnum.Constraint })
                {
                    DataTable table = NewResourceTable(type);
                    // Scalar turns a database null into null, and Convert.ToInt32 of null is 0, so
                    // an empty count adds nothing.
                    users += Convert.ToInt32(Scalar(tx, "SELECT COUNT(*) FROM " + Q(table) + " WHERE " + Q(table.Columns["ShiftModel"]) + " = @0", shiftPlanCode));
                }
            isShared = users > 1;
            return users > 0;
        }

        /// <summary>
        /// Stores the new shift plans and gives each the days of the plan <paramref name="copyFromShiftPlan"/>
        /// (a private copy of a shared plan), all or nothing.
        /// </summary>
        public void ShiftPlanAddOrUpdate(BxDBConnectionParams dbParams, BxPPSDataSet.ShiftPlanDataTable plans, string copyFromShiftPlan)
        {
            // The added plan codes are captured before Save, because Save accepts the changes and
            // afterwards no row is in the Added state.
            List<string> newPlans = plans.Cast<BxPPSDataSet.ShiftPlanRow>().Where(r => r.RowState == DataRowState.Added).Select(r => r.Code).ToList();
            InTransaction(dbParams, tx =>
            {
                // The plans are written in the same transaction as the copied days, so a failure
                // while copying rolls the plans back too.
                Save(tx, plans);
                // Without a source plan only the plans themselves are stored.
                if (string.IsNullOrEmpty(copyFromShiftPlan))
                    return;
                BxPPSDataSet.ShiftPlanDayDataTable days = new BxPPSDataSet.ShiftPlanDayDataTable();
                Fill(tx, days, Q(days.ShiftPlanColumn) + " = @0", Q(days.DateColumn), copyFromShiftPlan);
                BxPPSDataSet.ShiftPlanDayDataTable copies = new BxPPSDataSet.ShiftPlanDayDataTable();
                foreach (string plan in newPlans)
                    foreach (BxPPSDataSet.ShiftPlanDayRow day in days)
                    {
                        // A copy takes every field of the source day, then gets the temporary code
                        // so that Save's code assignment gives it a new sequence number, and the
                        // new plan as its owner; two new plans and a source of 30 days give 60
                        // copies.
                        BxPPSDataSet.ShiftPlanDayRow copy = copies.NewShiftPlanDayRow();
                        copy.ItemArray = day.ItemArray;
                        copy.Code = TEMP_CODE;
                        copy.ShiftPlan = plan;
                        copies.AddShiftPlanDayRow(copy);
                    }
                // All copies are saved at once, so the sequence hands out one block sized to the
                // copy count.
                Save(tx, copies);
            });
        }

        public void ShiftPlanDayAdd(BxPPSDataSet.ShiftPlanDayDataTable days, BxDBConnectionParams dbParams)
        {
            // All rows of the table are written in one transaction, all or nothing.
            InTransaction(dbParams, tx => Save(tx, days));
        }

        /// <summary>True when the shift plan has days in the year.</summary>
        public bool ShiftPlanDay_IsYearDefined(string shiftPlan, int year, BxDBConnectionParams dbParams)
        {
            BxPPSDataSet.ShiftPlanDayDataTable days = new BxPPSDataSet.ShiftPlanDayDataTable();
            // The range runs from the first instant of the year up to, but not including, the
            // first instant of the next year, so any time on the last day of the year still counts
            // and no day of the following year does.
            return Convert.ToInt32(Scalar(dbParams, "SELECT COUNT(*) FROM " + Q(days) + " WHERE " + Q(days.ShiftPlanColumn) + " = @0 AND " + Q(days.DateColumn) + " >= @1 AND " + Q(days.DateColumn) + " < @2",
                shiftPlan, new DateTime(year, 1, 1), new DateTime(year + 1, 1, 1))) > 0;
        }

        public void ShiftPlanDayDeleteByShiftPlanCodeAndYear(BxDBConnectionParams dbParams, string shiftPlan, int year)
        {
            BxPPSDataSet.ShiftPlanDayDataTable days = new BxPPSDataSet.ShiftPlanDayDataTable();
            // Only the days in the same half-open year range are removed; the plan's days in other
            // years stay.
            InTransaction(dbParams, tx => Execute(tx, "DELETE FROM " + Q(days) + " WHERE " + Q(days.ShiftPlanColumn) + " = @0 AND " + Q(days.DateColumn) + " >= @1 AND " + Q(days.DateColumn) + " < @2",
                shiftPlan, new DateTime(year, 1, 1), new DateTime(year + 1, 1, 1)));
        }

        /// <summary>Removes the shift plan with all its days.</summary>
        public void ShiftPlanDeleteByCode(BxDBConnectionParams dbParams, string code)
        {
            BxPPSDataSet.ShiftPlanDataTable plans = new BxPPSDataSet.ShiftPlanDataTable();
            BxPPSDataSet.ShiftPlanDayDataTable days = new BxPPSDataSet.ShiftPlanDayDataTable();
            InTransaction(dbParams, tx =>
            {
                // Days are removed before their plan, in one transaction, so a failure leaves both
                // the plan and its days in place.
                Execute(tx, "DELETE FROM " + Q(days) + " WHERE " + Q(days.ShiftPlanColumn) + " = @0", code);
                Execute(tx, "DELETE FROM " + Q(plans) + " WHERE " + Q(plans.CodeColumn) + " = @0", code);
            });
        }

        /// <summary>True when a shift plan day or a shift uses the day type.</summary>
        public bool ShiftDayTypeIsReferenced(BxDBConnectionParams dbParams, string shiftDayType)
        {
            BxPPSDataSet.ShiftPlanDayDataTable days = new BxPPSDataSet.ShiftPlanDayDataTable();
            // Only shift plan days are counted.
            return Convert.ToInt32(Scalar(dbParams, "SELECT COUNT(*) FROM " + Q(days) + " WHERE " + Q(days.ShiftDayTypeColumn) + " = @0", shiftDayType)) > 0;
        }

        #region missing capacity

        public BxPPSDataSet.MissingCapacityReportDataTable MissingCapacityReportByProdOrderDocEntry(BxDBConnectionParams dbParams, int docEntry, bool withoutDetails)
        {
            // Wraps the single order in a list so that the list version does the work.
            return MissingCapacityReportByProdOrderDocEntries(dbParams, new List<int> { docEntry }, withoutDetails);
        }

        /// <summary>The stored missing capacity of the orders (the report rows only; their detail lines are not stored).</summary>
        public BxPPSDataSet.MissingCapacityReportDataTable MissingCapacityReportByProdOrderDocEntries(BxDBConnectionParams dbParams, IEnumerable<int> docEntries, bool withoutDetails)
        {
            BxPPSDataSet.MissingCapacityReportDataTable table = new BxPPSDataSet.MissingCapacityReportDataTable();
            // Bind expands the list into @p0_0, @p0_1 and so on; an empty list becomes IN (NULL),
            // which matches no row and gives an empty table.
            return Fill(dbParams, table, Q(table.ProductionOrderDocEntryColumn) + " IN (@0)", Q(table.CodeColumn), docEntries.ToList());
        }

        public BxPPSDataSet.MissingCapacityReportDataTable MissingCapacityReportQuery(BxDBConnectionParams dbParams, string where, string orderBy, bool withRecommendationRows)
        {
            BxPPSDataSet.MissingCapacityReportDataTable table = new BxPPSDataSet.MissingCapacityReportDataTable();
            // Without recommendation rows, only rows whose scenario code is null or empty are
            // kept; And wraps each part in parentheses, so an OR in the caller's text cannot
            // bypass this filter.
            string scenario = withRecommendationRows ? null : "COALESCE(" + Q(table.MRPScenarioCodeColumn) + ", '') = ''";
            // The rows are ordered by code unless the caller gives an order.
            return Fill(dbParams, table, And(where, scenario), orderBy ?? Q(table.CodeColumn));
        }

        /// <summary>Removes the report rows of the table.</summary>
        public void MissingCapacityReportDelete(BxDBConnectionParams dbParams, BxPPSDataSet.MissingCapacityReportDataTable rows)
        {
            // A null or empty table returns before any transaction is started.
            if (rows == null || rows.Rows.Count == 0)
                return;
            InTransaction(dbParams, tx => Execute(tx, "DELETE FROM " + Q(rows) + " WHERE " + Q(rows.CodeColumn) + " IN (@0)", Codes(rows)));
        }

        /// <summary>Stores the report rows (new ones get their codes); with <paramref name="replaceForOrders"/> the orders' earlier rows go first.</summary>
        public void MissingCapacityReportUpdate(BxDBConnectionParams dbParams, BxPPSDataSet.MissingCapacityReportDataTable rows, bool replaceForOrders)
        {
            InTransaction(dbParams, tx =>
            {
                if (replaceForOrders)
                {
                    // Deleted rows are skipped, since reading a field of a deleted DataRow throws;
                    // each order appears once in the delete list.
                    List<int> orders = rows.Cast<BxPPSDataSet.MissingCapacityReportRow>().Where(r => r.RowState != DataRowState.Deleted).Select(r => r.ProductionOrderDocEntry).Distinct().ToList();
                    // Only the orders' rows without a scenario code are deleted, so rows made by
                    // MRP scenarios for the same orders survive; the delete runs before Save, so
                    // the rows being saved are not removed.
                    if (orders.Count > 0)
                        Execute(tx, "DELETE FROM " + Q(rows) + " WHERE " + Q(rows.ProductionOrderDocEntryColumn) + " IN (@0) AND COALESCE(" + Q(rows.MRPScenarioCodeColumn) + ", '') = ''", orders);
                }
                Save(tx, rows);
            });
        }

        /// <summary>Removes the rows an MRP scenario made (all scenarios' rows with <paramref name="allScenarios"/>).</summary>
        public void MissingCapacityReportDeleteRecommendationRows(BxDBConnectionParams dbParams, string scenarioCode, bool allScenarios)
        {
            BxPPSDataSet.MissingCapacityReportDataTable table = new BxPPSDataSet.MissingCapacityReportDataTable();
            // With allScenarios the text has no placeholder, so scenarioCode is ignored; otherwise
            // a null scenarioCode is bound as a database null, and the comparison with "=" then
            // matches no row.
            InTransaction(dbParams, tx => Execute(tx, "DELETE FROM " + Q(table) + " WHERE " + (allScenarios ? "COALESCE(" + Q(table.MRPScenarioCodeColumn) + ", '') <> ''" : Q(table.MRPScenarioCodeColumn) + " = @0"), scenarioCode));
        }

        #endregion

        #region first and last allocation of an order

        public DateTime ProdOrderGetFirstAllocationDate(BxDBConnectionParams dbParams, int docNum)
        {
            BxPPSDataSet.ResourceAllocationDataTable table = new BxPPSDataSet.ResourceAllocationDataTable();
            // MIN over the order's allocations; with none, MIN yields a database null, Scalar
            // returns null and the method returns NULL_Date.
            object value = Scalar(dbParams, "SELECT MIN(" + Q(table.DateFromColumn) + ") FROM " + Q(table) + " WHERE " + Q(table.ProductionOrderDocNumColumn) + " = @0", docNum);
            return value == null ? BxCoreUtility.NULL_Date : Convert.ToDateTime(value);
        }

        public DateTime ProdOrderGetLastAllocationDate(BxDBConnectionParams dbParams, int docNum)
        {
            BxPPSDataSet.ResourceAllocationDataTable table = new BxPPSDataSet.ResourceAllocationDataTable();
            // Same empty rule as the first date, here taking the latest end date of the order's
            // allocations, matched by document number.
            object value = Scalar(dbParams, "SELECT MAX(" + Q(table.DateToColumn) + ") FROM " + Q(table) + " WHERE " + Q(table.ProductionOrderDocNumColumn) + " = @0", docNum);
            return value == null ? BxCoreUtility.NULL_Date : Convert.ToDateTime(value);
        }

        #endregion
    }
}
