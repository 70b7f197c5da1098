// Resource allocations (unavailabilities, conflicts, views), capacity segments (generation, usage,
// amount check), linked features, the base data of shift generation and the years of shift plans.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BxDALInterfaces;
using BxLib;
using BxLibCore;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        /// <summary>The condition for the allocations of the table that overlap the period: @0 date from, @1 time from, @2 date to, @3 time to.</summary>
        private static string Overlapping(BxPPSDataSet.ResourceAllocationDataTable t)
        {
            // An allocation overlaps the period when it starts before the period ends and ends
            // after the period starts. Both comparisons are strict, so periods that only touch do
            // not overlap. For example, an allocation whose DateTo is @0 and whose time to is 1000
            // does not overlap a period that starts on that day at 1000, because 1000 > 1000 is
            // false. A null time from counts as 0, the start of the day.
            string start = "(" + Q(t.DateFromColumn) + " < @2 OR (" + Q(t.DateFromColumn) + " = @2 AND COALESCE(" + Q(t.TimeFromColumn) + ", 0) < @3))";
            // A null time to counts as 2400, so an allocation with no end time lasts to the end of
            // its DateTo day.
            string end = "(" + Q(t.DateToColumn) + " > @0 OR (" + Q(t.DateToColumn) + " = @0 AND COALESCE(" + Q(t.TimeToColumn) + ", 2400) > @1))";
            return start + " AND " + end;
        }

        /// <summary>The condition for allocations of the resource (@4) of the type.</summary>
        private static string OfResource(BxPPSDataSet.ResourceAllocationDataTable t, BxPPSDataSet.VVOperationResourceTypeEnum resourceType)
        {
            // The resource code column depends on the type. Callers must therefore put the code at
            // @4 and the type at @5, after the four period parameters that Overlapping uses.
            return Q(ResourceCodeColumn(t, resourceType)) + " = @4 AND " + Q(t.ResourceTypeColumn) + " = @5";
        }

        private static int TimeValue(BxTime time)
        {
            // A missing time becomes 0, the same value that Overlapping's COALESCE gives a null
            // time from.
            return time == null || time.IsNull() ? 0 : time.SBOInternalFormatInteger;
        }

        /// <summary>The code of the allocation (among those matching <paramref name="where"/>) the navigation moves to, in the order of the codes.</summary>
        private string NavigateWhere(BxDBConnectionParams dbParams, DataTable table, string where, BxNavigationType type, object pkValue, out BxNavigationResultType resultType)
        {
            // The WHERE text is used as given in each of the queries below, and the codes are
            // ordered the way the database orders the Code column.
            string code = Q(table.Columns["Code"]), from = " FROM " + Q(table) + " WHERE " + where;
            // A null or DBNull key means there is no current record, so Next and Previous act like
            // First and Last.
            string current = pkValue == null || pkValue is DBNull ? null : Convert.ToString(pkValue);
            object found = null;
            // Found is also the result when the table has no matching rows and null is returned.
            resultType = BxNavigationResultType.Found;
            // Next takes the smallest code above the current one and Previous takes the largest
            // code below it.
            if (!string.IsNullOrEmpty(current) && (type == BxNavigationType.NextRecord || type == BxNavigationType.PreviousRecord))
                found = Scalar(dbParams, type == BxNavigationType.NextRecord ? "SELECT MIN(" + code + ")" + from + " AND " + code + " > @0" : "SELECT MAX(" + code + ")" + from + " AND " + code + " < @0", current);
            // This branch runs when Scalar gives null: for First and Last, when there is no
            // current key, or when the end of the range was passed.
            if (found == null)
            {
                // Navigation wraps around. With codes 1, 2 and 3, Next from 3 finds nothing above
                // 3, returns 1 and reports AtBottom. Previous from 1 returns 3 and reports AtTop.
                // Any type other than First and Next goes to the largest code.
                bool toFirst = type == BxNavigationType.FirstRecord || type == BxNavigationType.NextRecord;
                found = Scalar(dbParams, "SELECT " + (toFirst ? "MIN(" : "MAX(") + code + ")" + from);
                if (!string.IsNullOrEmpty(current) && type == BxNavigationType.NextRecord)
                    resultType = BxNavigationResultType.AtBottom;
                else if (!string.IsNullOrEmpty(current) && type == BxNavigationType.PreviousRecord)
                    resultType = BxNavigationResultType.AtTop;
            }
            return found == null ? null : Convert.ToString(found);
        }

        /// <summary>Navigation among the unavailabilities (the allocations of type IsUnavailability).</summary>
        public string ResourceAllocationNavigate(BxDBConnectionParams dbParams, BxNavigationType type, object pkValue, out BxNavigationResultType resultType)
        {
            BxPPSDataSet.ResourceAllocationDataTable table = new BxPPSDataSet.ResourceAllocationDataTable();
            // The unavailability enum value is written into the SQL as its integer, so this call
            // needs no parameters.
            return NavigateWhere(dbParams, table, Q(table.AllocationTypeColumn) + " = " + (int)BxPPSDataSet.VVAllocationTypeEnum.IsUnavailability, type, pkValue, out resultType);
        }

        /// <summary>The resources of the type matching the WHERE text (null for all) in the order given (as given).</summary>
        public BxPPSDataSet.IResourceDataTable ResourcesQuery(BxDBConnectionParams dbParams, BxPPSDataSet.VVOperationResourceTypeEnum resourceType, string where, string orderBy)
        {
            // NewResourceTable picks the table that matches the resource type, and Fill casts it
            // to the shared resource interface.
            DataTable table = NewResourceTable(resourceType);
            // With no order given, the rows are sorted by the Code column.
            return (BxPPSDataSet.IResourceDataTable)Fill(dbParams, table, where, orderBy ?? Q(table.Columns["Code"]));
        }

        /// <summary>A work center that became unlimited has no capacity: its allocations and capacity segments are deleted.</summary>
        public void ResourceAllocationAndResourceCapacitySegmentsDeleteForUnlimitedWorkCenter(BxDBConnectionParams dbParams, string workCenterCode)
        {
            // Only rows of type WorkCenter for this code are deleted. Rows of other resource types
            // that carry the same work center code are kept.
            BxPPSDataSet.ResourceAllocationDataTable allocations = new BxPPSDataSet.ResourceAllocationDataTable();
            BxPPSDataSet.ResourceCapacitySegmentDataTable segments = new BxPPSDataSet.ResourceCapacitySegmentDataTable();
            // Both deletes run inside one InTransaction call, so allocations and segments are
            // removed together.
            InTransaction(dbParams, tx =>
            {
                Execute(tx, "DELETE FROM " + Q(allocations) + " WHERE " + Q(allocations.WorkCenterCodeColumn) + " = @0 AND " + Q(allocations.ResourceTypeColumn) + " = @1",
                    workCenterCode, BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter);
                Execute(tx, "DELETE FROM " + Q(segments) + " WHERE " + Q(segments.WorkCenterCodeColumn) + " = @0 AND " + Q(segments.ResourceTypeColumn) + " = @1",
                    workCenterCode, BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter);
            });
        }

        /// <summary>The unavailabilities of the resource that overlap the period, other than the one with <paramref name="exceptCode"/>.</summary>
        public BxPPSDataSet.ResourceAllocationDataTable ResourceAllocationQueryExistingUnavabilityInTimeRangeandResource(BxDBConnectionParams dbParams, string resourceCode,
            BxPPSDataSet.VVOperationResourceTypeEnum resourceType, DateTime dateFrom, BxTime timeFrom, DateTime dateTo, BxTime timeTo, string exceptCode)
        {
            // Parameters: @0 to @3 the period as whole dates and time values, @4 and @5 the
            // resource, @6 the unavailability type and @7 the excluded code. When exceptCode is
            // null, its condition is left out and @7 goes unused.
            BxPPSDataSet.ResourceAllocationDataTable table = new BxPPSDataSet.ResourceAllocationDataTable();
            return Fill(dbParams, table, And(Overlapping(table), OfResource(table, resourceType), Q(table.AllocationTypeColumn) + " = @6", exceptCode == null ? null : Q(table.CodeColumn) + " <> @7"),
                AllocationOrder(table), dateFrom.Date, TimeValue(timeFrom), dateTo.Date, TimeValue(timeTo), resourceCode, resourceType, BxPPSDataSet.VVAllocationTypeEnum.IsUnavailability, exceptCode);
        }

        /// <summary>The allocations of orders on the resource of the proposed unavailability that overlap it (the proposed row itself left out when it is an update).</summary>
        public BxPPSDataSet.ResourceAllocationDataTable ResourceAllocationQueryAllocationConflictForProposedAllocation(BxDBConnectionParams dbParams, BxPPSDataSet.ResourceAllocationRow proposed, bool isUpdate)
        {
            // This uses the same overlap and resource conditions as the unavailability check, but
            // keeps only allocations whose type is not an unavailability. The resource code comes
            // from the proposed row's ResourceCodeTrans.
            BxPPSDataSet.ResourceAllocationDataTable table = new BxPPSDataSet.ResourceAllocationDataTable();
            Fill(dbParams, table, And(Overlapping(table), OfResource(table, proposed.ResourceType), Q(table.AllocationTypeColumn) + " <> @6", isUpdate ? Q(table.CodeColumn) + " <> @7" : null),
                AllocationOrder(table), proposed.DateFrom.Date, TimeValue(proposed.TimeFrom), proposed.DateTo.Date, TimeValue(proposed.TimeTo), proposed.ResourceCodeTrans,
                proposed.ResourceType, BxPPSDataSet.VVAllocationTypeEnum.IsUnavailability, isUpdate ? proposed.Code : null);
            // Each conflicting row is marked with the details of the proposed unavailability.
            foreach (BxPPSDataSet.ResourceAllocationRow row in table)
                SetConflict(row, proposed);
            // Accepting the changes leaves the marked rows Unchanged, so a later save of this
            // table does not treat the transient fields as edits.
            table.AcceptChanges();
            return table;
        }

        /// <summary>Marks the allocation with the unavailability it conflicts with.</summary>
        private static void SetConflict(BxPPSDataSet.ResourceAllocationRow row, BxPPSDataSet.ResourceAllocationRow unavailability)
        {
            // These are transient fields shown beside the conflicting allocation. The reason name
            // is copied as it is on the unavailability row, so callers set it before this call.
            row.ConflictingAllocIDTrans = unavailability.Code;
            row.ConflictingDateFromTrans = unavailability.DateFrom;
            row.ConflictingTimeFromTrans = unavailability.TimeFrom;
            row.ConflictingDateToTrans = unavailability.DateTo;
            row.ConflictingTimeToTrans = unavailability.TimeTo;
            row.ConflictingIsManualTrans = unavailability.IsManual;
            row.ConflictingReasonNameTrans = unavailability.ReasonNameTrans;
            // In a typed row, reading a null ReasonCode throws, so the conflicting reason code
            // stays unset when the unavailability has none.
            if (!unavailability.IsReasonCodeNull())
                row.ConflictingReasonCodeTrans = unavailability.ReasonCode;
        }

        /// <summary>The allocations that use the reason code (a reason in use cannot be removed).</summary>
        public BxPPSDataSet.ResourceAllocationDataTable ResourceAllocationQueryFKCheckDeleteReason(BxDBConnectionParams dbParams, string reasonCode)
        {
            BxPPSDataSet.ResourceAllocationDataTable table = new BxPPSDataSet.ResourceAllocationDataTable();
            // The rows come back unordered, since only their existence matters for the check.
            return Fill(dbParams, table, Q(table.ReasonCodeColumn) + " = @0", null, reasonCode);
        }

        /// <summary>
        /// The allocations of the resource (of the type) from..to, narrowed (where given) to the feature,
        /// the product, the production order (doc entry) and line, and the operation code.
        /// </summary>
        public BxPPSDataSet.ResourceAllocationDataTable ResourceAllocationQueryForView(BxDBConnectionParams dbParams, string resourceCode, BxPPSDataSet.VVOperationResourceTypeEnum resourceType,
            DateTime dateFrom, DateTime dateTo, string featureCode, string productCode, int docEntry, int docLine, string operationCode)
        {
            BxPPSDataSet.ResourceAllocationDataTable t = new BxPPSDataSet.ResourceAllocationDataTable();
            BxPPSDataSet.ProductionOrderOperationDataTable operations = new BxPPSDataSet.ProductionOrderOperationDataTable();
            BxPPSDataSet.ProductionOrderOperationResourceRequirementsDataTable requirements = new BxPPSDataSet.ProductionOrderOperationResourceRequirementsDataTable();
            BxPPSDataSet.ProductionOrdersDataTable orders = new BxPPSDataSet.ProductionOrdersDataTable();
            BxPPSDataSet.ProductionOrders_LinesDataTable lines = new BxPPSDataSet.ProductionOrders_LinesDataTable();
            // Parameters: @0 type, @1 resource, @2 and @3 dates, @4 feature, @5 product, @6 doc
            // entry, @7 line and @8 operation code. Every empty filter is left out. The date test
            // works on whole days: an allocation is kept when it starts on or before dateTo and
            // ends on or after dateFrom.
            Fill(dbParams, t, And(
                    Q(t.ResourceTypeColumn) + " = @0",
                    BxCoreUtility.IsEmpty(resourceCode) ? null : Q(ResourceCodeColumn(t, resourceType)) + " = @1",
                    BxCoreUtility.IsEmpty(dateTo) ? null : Q(t.DateFromColumn) + " <= @3",
                    BxCoreUtility.IsEmpty(dateFrom) ? null : Q(t.DateToColumn) + " >= @2",
                    BxCoreUtility.IsEmpty(featureCode) ? null : Q(t.RequirementCodeColumn) + " IN (SELECT " + Q(requirements.CodeColumn) + " FROM " + Q(requirements) + " WHERE " + Q(requirements.FeatureColumn) + " = @4)",
                    BxCoreUtility.IsEmpty(productCode) ? null : Q(t.ProductionOrderDocEntryColumn) + " IN (SELECT " + Q(orders.AbsoluteEntrySBOColumn) + " FROM " + Q(orders) + " WHERE " + Q(orders.ItemNoSBOColumn) + " = @5)",
                    docEntry <= 0 ? null : Q(t.ProductionOrderDocEntryColumn) + " = @6",
                    docEntry <= 0 || docLine < 0 ? null : Q(t.ProductionOrderOperationIDColumn) + " IN (SELECT " + Q(lines.BxIDColumn) + " FROM " + Q(lines) + " WHERE " + Q(lines.DocumentAbsoluteEntrySBOColumn)
                        + " = @6 AND " + Q(lines.LineNumberSBOColumn) + " = @7)",
                    BxCoreUtility.IsEmpty(operationCode) ? null : Q(t.ProductionOrderOperationIDColumn) + " IN (SELECT " + Q(operations.CodeColumn) + " FROM " + Q(operations) + " WHERE " + Q(operations.OperationCodeColumn) + " = @8)"),
                AllocationOrder(t), resourceType, resourceCode, dateFrom.Date, dateTo.Date, featureCode, productCode, docEntry, docLine, operationCode);
            // what the view shows beside the allocation: the resource's name, its requirement's feature, the operation (its item's name) and its order's product
            foreach (BxPPSDataSet.ResourceAllocationRow row in t)
            {
                // Each row runs its own lookups for the resource, requirement, feature, operation
                // and item, so the cost grows with the number of rows.
                BxPPSDataSet.IResourceRow resource = BxCoreUtility.IsEmpty(row.ResourceCodeTrans) ? null : ResourceGetByCode(dbParams, row.ResourceCodeTrans, row.ResourceType);
                // The name goes into the column for the row's resource type. Any type other than
                // work center, employee or tool is written to the constraint name column.
                if (resource != null)
                    row[row.ResourceType == BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter ? t.WorkCenterNameTransColumn : row.ResourceType == BxPPSDataSet.VVOperationResourceTypeEnum.EmpResource ? t.EmpResourceNameTransColumn
                        : row.ResourceType == BxPPSDataSet.VVOperationResourceTypeEnum.Tool ? t.ToolNameTransColumn : t.ConstraintNameTransColumn] = ((DataRow)resource)["Name"];
                // The feature is reached through the allocation's requirement. Rows without a
                // requirement, or whose requirement or feature is not found, keep their feature
                // fields empty.
                BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow requirement = row.IsRequirementCodeNull() ? null : ProdOrderOperationResourceRequirementsGetByCode(dbParams, row.RequirementCode);
                BxPPSDataSet.ResourceFeatureRow feature = requirement == null ? null : ResourceFeatureGetByCode(dbParams, requirement.Feature);
                if (feature != null)
                {
                    row.FeatureTrans = feature.Code;
                    row[t.FeatureNameTransColumn] = feature[feature.Table.Columns["Name"]];
                }
                BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation = row.IsProductionOrderOperationIDNull() ? null : ProdOrderOperationGetByCode(dbParams, row.ProductionOrderOperationID);
                if (operation != null)
                {
                    // The operation code is also used as an item code to get the operation's
                    // display name. It is empty when no item is found.
                    BxPPSDataSet.ItemsRow item = ItemsGetByItemCode(dbParams, operation.OperationCode);
                    row.OperationCodeTrans = operation.OperationCode;
                    row.OperationNameTrans = item == null ? "" : item.ItemNameSBO;
                    row.MainProductCodeTrans = operation.MainProductCode;
                }
            }
            // Accepted, so that the filled-in display fields do not count as changes.
            t.AcceptChanges();
            return t;
        }

        /// <summary>The allocations of the segments' work centers that are unavailabilities or belong to one of the segments.</summary>
        public BxPPSDataSet.ResourceAllocationDataTable ResourceAllocationsQueryForSegments_WorkCenterOrUnavailable(BxDBConnectionParams dbParams, BxPPSDataSet.ResourceCapacitySegmentDataTable segments)
        {
            BxPPSDataSet.ResourceAllocationDataTable t = new BxPPSDataSet.ResourceAllocationDataTable();
            // Deleted rows are skipped, since a deleted DataRow cannot be read.
            List<BxPPSDataSet.ResourceCapacitySegmentRow> rows = segments.Cast<BxPPSDataSet.ResourceCapacitySegmentRow>().Where(s => s.RowState != DataRowState.Deleted).ToList();
            // With no segments, an empty table is returned and no query runs.
            if (rows.Count == 0)
                return t;
            // Segments without a work center add nothing to the IN list. Duplicates are removed,
            // so each code is passed once.
            List<string> workCenters = rows.Where(s => !s.IsWorkCenterCodeNull()).Select(s => s.WorkCenterCode).Distinct().ToList();
            List<string> allocationCodes = rows.Where(s => !s.IsResourceAllocationCodeNull()).Select(s => s.ResourceAllocationCode).Distinct().ToList();
            // The date window runs from the earliest segment start to the latest segment end, in
            // whole days. It covers every allocation of those work centers in that span that is an
            // unavailability or whose code a segment references.
            return Fill(dbParams, t, Q(t.ResourceTypeColumn) + " = @0 AND " + Q(t.WorkCenterCodeColumn) + " IN (@1) AND (" + Q(t.AllocationTypeColumn) + " = @2 OR " + Q(t.CodeColumn) + " IN (@3))"
                + " AND " + Q(t.DateToColumn) + " >= @4 AND " + Q(t.DateFromColumn) + " <= @5", AllocationOrder(t), BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter, workCenters,
                BxPPSDataSet.VVAllocationTypeEnum.IsUnavailability, allocationCodes, rows.Min(s => s.DateFrom).Date, rows.Max(s => s.DateTo).Date);
        }

        /// <summary>The released allocations of the operation on the work center, and those of the operation on unlimited work centers.</summary>
        public BxPPSDataSet.ResourceAllocationDataTable ResourceAllocationsReleasedAndUnlimitedQueryByOperationIDAndWorkCenter(BxDBConnectionParams dbParams, string operationID, string workCenterCode)
        {
            BxPPSDataSet.ResourceAllocationDataTable t = new BxPPSDataSet.ResourceAllocationDataTable();
            BxPPSDataSet.WorkCenterDataTable workCenters = new BxPPSDataSet.WorkCenterDataTable();
            // Every row is on the given work center. The Released filter applies unless that work
            // center has IsUnlimited = 'Y', in which case every allocation of the operation on it
            // is returned.
            return Fill(dbParams, t, Q(t.ProductionOrderOperationIDColumn) + " = @0 AND " + Q(t.ResourceTypeColumn) + " = @1 AND " + Q(t.WorkCenterCodeColumn) + " = @2 AND ("
                + Q(t.AllocationTypeColumn) + " = @3 OR " + Q(t.WorkCenterCodeColumn) + " IN (SELECT " + Q(workCenters.CodeColumn) + " FROM " + Q(workCenters) + " WHERE " + Q(workCenters.IsUnlimitedColumn) + " = 'Y'))",
                AllocationOrder(t), operationID, BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter, workCenterCode, BxPPSDataSet.VVAllocationTypeEnum.Released);
        }

        /// <summary>The allocations of a job or material requirements report: within the dates, on the work centers, operations and products from..to and of the feature.</summary>
        public BxPPSDataSet.ResourceAllocationDataTable ResourceAllocationsQueryForParams(BxDBConnectionParams dbParams, BxPPSDataSet.QueryParameters p)
        {
            BxPPSDataSet.ResourceAllocationDataTable t = new BxPPSDataSet.ResourceAllocationDataTable();
            BxPPSDataSet.ProductionOrderOperationDataTable operations = new BxPPSDataSet.ProductionOrderOperationDataTable();
            BxPPSDataSet.ProductionOrderOperationResourceRequirementsDataTable requirements = new BxPPSDataSet.ProductionOrderOperationResourceRequirementsDataTable();
            BxPPSDataSet.ProductionOrdersDataTable orders = new BxPPSDataSet.ProductionOrdersDataTable();
            // This opens a subquery and its parenthesis. Each use below appends its own condition
            // and the closing ")".
            string ofOrders = Q(t.ProductionOrderDocEntryColumn) + " IN (SELECT " + Q(orders.AbsoluteEntrySBOColumn) + " FROM " + Q(orders) + " WHERE ";
            // Parameters: @0 type, @1 and @2 dates, @3 and @4 work centers, @5 and @6 operations,
            // @7 and @8 products, @9 feature, @10 and @11 doc numbers, @12 and @13 doc entries.
            // Each range end is inclusive and optional. Codes are compared the way the database
            // compares the columns. Only allocations tied to an operation are returned.
            return Fill(dbParams, t, And(
                    Q(t.ResourceTypeColumn) + " = @0",
                    Q(t.ProductionOrderOperationIDColumn) + " IS NOT NULL",
                    BxCoreUtility.IsEmpty(p.DateTo) ? null : Q(t.DateFromColumn) + " <= @2",
                    BxCoreUtility.IsEmpty(p.DateFrom) ? null : Q(t.DateToColumn) + " >= @1",
                    BxCoreUtility.IsEmpty(p.WorkCenterFrom) ? null : Q(t.WorkCenterCodeColumn) + " >= @3",
                    BxCoreUtility.IsEmpty(p.WorkCenterTo) ? null : Q(t.WorkCenterCodeColumn) + " <= @4",
                    BxCoreUtility.IsEmpty(p.OperationFrom) && BxCoreUtility.IsEmpty(p.OperationTo) ? null : Q(t.ProductionOrderOperationIDColumn) + " IN (SELECT " + Q(operations.CodeColumn) + " FROM "
                        + Q(operations) + " WHERE " + And(BxCoreUtility.IsEmpty(p.OperationFrom) ? null : Q(operations.OperationCodeColumn) + " >= @5", BxCoreUtility.IsEmpty(p.OperationTo) ? null : Q(operations.OperationCodeColumn) + " <= @6") + ")",
                    BxCoreUtility.IsEmpty(p.ProductFrom) && BxCoreUtility.IsEmpty(p.ProductTo) ? null : ofOrders
                        + And(BxCoreUtility.IsEmpty(p.ProductFrom) ? null : Q(orders.ItemNoSBOColumn) + " >= @7", BxCoreUtility.IsEmpty(p.ProductTo) ? null : Q(orders.ItemNoSBOColumn) + " <= @8") + ")",
                    BxCoreUtility.IsEmpty(p.Feature) ? null : Q(t.RequirementCodeColumn) + " IN (SELECT " + Q(requirements.CodeColumn) + " FROM " + Q(requirements) + " WHERE " + Q(requirements.FeatureColumn) + " = @9)",
                    p.IncludePlannedProdOrders ? null : ofOrders + "\"Status\" = 'R')",
                    p.ProductionOrderDocNumFrom <= 0 ? null : Q(t.ProductionOrderDocNumColumn) + " >= @10",
                    p.ProductionOrderDocNumTo <= 0 ? null : Q(t.ProductionOrderDocNumColumn) + " <= @11",
                    p.ProductionOrderDocEntryFrom <= 0 ? null : Q(t.ProductionOrderDocEntryColumn) + " >= @12",
                    p.ProductionOrderDocEntryTo <= 0 ? null : Q(t.ProductionOrderDocEntryColumn) + " <= @13"),
                AllocationOrder(t), BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter, p.DateFrom.Date, p.DateTo.Date, p.WorkCenterFrom, p.WorkCenterTo, p.OperationFrom, p.OperationTo,
                p.ProductFrom, p.ProductTo, p.Feature, p.ProductionOrderDocNumFrom, p.ProductionOrderDocNumTo, p.ProductionOrderDocEntryFrom, p.ProductionOrderDocEntryTo);
        }

        /// <summary>
        /// The capacity segments of the work center (all work centers for an empty code, of the feature where
        /// given) between the dates, productive and overtime ones as asked (VV_BOTH: either).
        /// </summary>
        public BxPPSDataSet.ResourceCapacitySegmentDataTable ResourceCapacitySegmentQueryForWCUsage(BxDBConnectionParams dbParams, string workCenterCode, DateTime dateFrom, DateTime dateTo,
            string featureCode, BxPPSDataSet.VVYesNoBoth productive, BxPPSDataSet.VVYesNoBoth overtime)
        {
            BxPPSDataSet.ResourceCapacitySegmentDataTable t = new BxPPSDataSet.ResourceCapacitySegmentDataTable();
            BxPPSDataSet.WorkCenterFeaturesDataTable features = new BxPPSDataSet.WorkCenterFeaturesDataTable();
            // A segment is selected by its start date alone, which must fall within
            // dateFrom..dateTo. An empty work center code keeps all work centers, and a feature
            // keeps only the work centers linked to it.
            Fill(dbParams, t, And(
                    Q(t.ResourceTypeColumn) + " = @0",
                    BxCoreUtility.IsEmpty(workCenterCode) ? null : Q(t.WorkCenterCodeColumn) + " = @1",
                    Q(t.DateFromColumn) + " >= @2", Q(t.DateFromColumn) + " <= @3",
                    BxCoreUtility.IsEmpty(featureCode) ? null : Q(t.WorkCenterCodeColumn) + " IN (SELECT " + Q(features.WorkCenterColumn) + " FROM " + Q(features) + " WHERE " + Q(features.FeatureColumn) + " = @4)",
                    productive == BxPPSDataSet.VVYesNoBoth.VV_BOTH ? null : Q(t.IsProductiveColumn) + (productive == BxPPSDataSet.VVYesNoBoth.VV_YES ? " = 'Y'" : " <> 'Y'"),
                    overtime == BxPPSDataSet.VVYesNoBoth.VV_BOTH ? null : Q(t.IsOvertimeColumn) + (overtime == BxPPSDataSet.VVYesNoBoth.VV_YES ? " = 'Y'" : " <> 'Y'")),
                Q(t.WorkCenterCodeColumn) + ", " + Q(t.DateFromColumn) + ", " + Q(t.TimeFromColumn), BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter, workCenterCode, dateFrom.Date, dateTo.Date, featureCode);
            // Rows are ordered by work center, date and time from. A missing work center gives an
            // empty name.
            foreach (BxPPSDataSet.ResourceCapacitySegmentRow row in t) // the usage grid shows each segment's work center name
            {
                BxPPSDataSet.WorkCenterRow center = WorkCenterGetByCode(dbParams, row.WorkCenterCode);
                row.WorkCenterNameTrans = center == null ? "" : center.Name;
            }
            t.AcceptChanges();
            return t;
        }

        /// <summary>
        /// The work center segments between the dates whose amount is wrong: with <paramref name="amountCheck"/> those
        /// whose unavailable capacity exceeds their amount, always those with no or a negative amount. Each comes with
        /// its resource's code and the amount it is repaired to: its maximum amount (1 for a segment without one, as a work center's).
        /// </summary>
        public BxPPSDataSet.ResourceCapacitySegmentDataTable ResourceCapacitySegmentsAmountValidationCheck(BxDBConnectionParams dbParams, DateTime dateFrom, DateTime dateTo, bool amountCheck)
        {
            BxPPSDataSet.ResourceCapacitySegmentDataTable t = new BxPPSDataSet.ResourceCapacitySegmentDataTable();
            // This query has no resource type condition, so segments of any type can come back. A
            // null or negative amount is always selected. Only with amountCheck does an
            // unavailable capacity (0 when null) above the amount also select a segment.
            Fill(dbParams, t, And(Q(t.DateFromColumn) + " >= @0", Q(t.DateFromColumn) + " <= @1", "(" + Q(t.AmountColumn) + " IS NULL OR " + Q(t.AmountColumn) + " < 0"
                + (amountCheck ? " OR COALESCE(" + Q(t.UnavailableCapacityColumn) + ", 0) > " + Q(t.AmountColumn) : "") + ")"),
                Q(t.WorkCenterCodeColumn) + ", " + Q(t.DateFromColumn) + ", " + Q(t.TimeFromColumn), dateFrom.Date, dateTo.Date);
            foreach (BxPPSDataSet.ResourceCapacitySegmentRow row in t)
            {
                // The code is read from the column that matches the segment's own resource type.
                row.ResourceCodeTrans = Convert.ToString(row[ResourceCodeColumn(t, row.ResourceType)]);
                // A MaxAmount of null or 0 repairs to 1. For example, a MaxAmount of 3 gives 3 and
                // a null MaxAmount gives 1.
                row.AmountFixedTrans = row.IsMaxAmountNull() || row.MaxAmount == 0m ? 1m : row.MaxAmount;
            }
            // Accepted, so that the transient fields are not seen as edits.
            t.AcceptChanges();
            return t;
        }

        /// <summary>Generates and stores the capacity segments of the resources (by type) for the days from..to that have none yet, from their shift models.</summary>
        public void ResourceCapacitySegmentsCreate(BxDBConnectionParams dbParams, List<KeyValuePair<BxPPSDataSet.VVOperationResourceTypeEnum, List<string>>> resourceCodesByType, DateTime dateFrom, DateTime dateTo)
        {
            BxPPSDALModules.BxPPSDALModule dal = Manager.DALModulesManager.GetDALModule();
            BxISequenceService sequence = Manager.GetSequenceService();
            // All resources are generated and saved inside one InTransaction call.
            InTransaction(dbParams, tx =>
            {
                BxPPSDataSet.ResourceCapacitySegmentDataTable existing = new BxPPSDataSet.ResourceCapacitySegmentDataTable();
                foreach (KeyValuePair<BxPPSDataSet.VVOperationResourceTypeEnum, List<string>> pair in resourceCodesByType)
                    foreach (string code in pair.Value)
                    {
                        BxPPSDataSet.IResourceRow resource = ResourceGetByCodeInner(tx, code, pair.Key);
                        // Codes whose resource is not found are skipped without notice.
                        if (resource == null)
                            continue;
                        DataColumn codeColumn = ResourceCodeColumn(existing, pair.Key);
                        // These are the days in the window that already have segments for this
                        // resource, taken from each segment's start date.
                        HashSet<DateTime> covered = new HashSet<DateTime>(tx.Query("SELECT DISTINCT " + Q(existing.DateFromColumn) + " FROM " + Q(existing) + " WHERE " + Q(codeColumn) + " = @c AND "
                            + Q(existing.ResourceTypeColumn) + " = @t AND " + Q(existing.DateFromColumn) + " >= @f AND " + Q(existing.DateFromColumn) + " <= @u",
                            "@c", code, "@t", (int)pair.Key, "@f", dateFrom.Date, "@u", dateTo.Date).Rows.Cast<DataRow>().Select(r => Convert.ToDateTime(r[0]).Date));
                        // one generation over the whole window (the shift plan is read once), less the days that have segments; the chain is made again below
                        DateTime min = dateFrom.Date, max = dateTo.Date;
                        // The DAL call creates the segment table through the ref parameter, so it
                        // starts null. The min and max it may move are not read afterwards.
                        BxPPSDataSet.ResourceCapacitySegmentDataTable segments = null;
                        BxPPSDataSet.ResourceCapacitySegmentRow last = null;
                        string lastCode = null;
                        dal.ResourceCapacitySegmentCreateCoreToDataTable(tx, resource, ref min, ref max, null, sequence, ref segments, ref last, ref lastCode, null);
                        // Generated segments that start on a covered day are dropped. The list is
                        // built first, because removing rows while enumerating the table would
                        // break the enumeration.
                        foreach (BxPPSDataSet.ResourceCapacitySegmentRow row in segments.Cast<BxPPSDataSet.ResourceCapacitySegmentRow>().Where(r => covered.Contains(r.DateFrom.Date)).ToList())
                            segments.RemoveResourceCapacitySegmentRow(row);
                        // Only the segments for days that had none are stored.
                        Save(tx, segments);
                    }
            });
            // The chain is rebuilt for every listed code after the transaction block, including
            // codes that were skipped. It is rebuilt through dbParams, not through the
            // transaction.
            foreach (KeyValuePair<BxPPSDataSet.VVOperationResourceTypeEnum, List<string>> pair in resourceCodesByType)
                foreach (string code in pair.Value)
                    ResourceCapacitySegmentReChain(dbParams, pair.Key, code);
        }

        /// <summary>The features of the type linked to the resource (all the type's features for an empty resource), narrowed by the WHERE text (as given).</summary>
        public BxPPSDataSet.ResourceFeatureDataTable ResourceFeaturesQueryLinked(BxDBConnectionParams dbParams, BxPPSDataSet.VVOperationResourceTypeEnum resourceType, string resourceCode, string where)
        {
            BxPPSDataSet.ResourceFeatureDataTable t = new BxPPSDataSet.ResourceFeatureDataTable();
            string linked = null;
            // With no resource code, only the resource type condition and the given WHERE text
            // apply, and @1 goes unused.
            if (!BxCoreUtility.IsEmpty(resourceCode))
            {
                string resourceColumn;
                // NewFeatureLinkTable returns the link table for the type and, through
                // resourceColumn, the name of its column that holds the resource code.
                DataTable links = NewFeatureLinkTable(resourceType, out resourceColumn);
                linked = Q(t.CodeColumn) + " IN (SELECT " + Q(links.Columns["Feature"]) + " FROM " + Q(links) + " WHERE " + Q(links.Columns[resourceColumn]) + " = @1)";
            }
            // The caller's WHERE text is added as it is and can use only @0 and @1.
            return Fill(dbParams, t, And(Q(t.ResourceTypeColumn) + " = @0", linked, where), Q(t.CodeColumn), resourceType, resourceCode);
        }

        /// <summary>Fills the data set with what generating the capacity of resources of the type from <paramref name="startDate"/> needs: the shift plan days from <paramref name="now"/> on (a shift change is compared from now) and all shifts.</summary>
        public void LoadShiftGenerationBaseDataIntoDataSet(BxDBConnectionParams dbParams, BxPPSDataSet.VVOperationResourceTypeEnum resourceType, DateTime now, DateTime startDate, BxPPSDataSet dataSet)
        {
            // The reads share one read-only transaction, so the days and shifts come from the same
            // view of the data. The commit ends that transaction.
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                // Only the shift plan days from the start of now's day onward are loaded, sorted
                // by date. Shifts and day types are loaded in full.
                Fill(tx, dataSet.ShiftPlanDay, Q(dataSet.ShiftPlanDay.DateColumn) + " >= @0", Q(dataSet.ShiftPlanDay.DateColumn), now.Date);
                Fill(tx, dataSet.Shift, null, null);
                Fill(tx, dataSet.ShiftDayType, null, null);
                tx.Commit();
            }
        }

        /// <summary>A data set with the resources of the codes, the days of their shift plans from..to and all shifts and day types.</summary>
        public BxPPSDataSet LoadShiftGenerationBaseDataWithResources(BxDBConnectionParams dbParams, List<string> workCenterCodes, List<string> employeeCodes, List<string> toolCodes,
            List<string> constraintCodes, DateTime startDate, DateTime endDate)
        {
            BxPPSDataSet ds = new BxPPSDataSet();
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                // A null list is replaced with an empty one before it is passed as the IN list.
                Fill(tx, ds.WorkCenter, Q(ds.WorkCenter.CodeColumn) + " IN (@0)", null, workCenterCodes ?? new List<string>());
                Fill(tx, ds.EmpResource, Q(ds.EmpResource.CodeColumn) + " IN (@0)", null, employeeCodes ?? new List<string>());
                Fill(tx, ds.Tool, Q(ds.Tool.CodeColumn) + " IN (@0)", null, toolCodes ?? new List<string>());
                Fill(tx, ds.Constraint, Q(ds.Constraint.CodeColumn) + " IN (@0)", null, constraintCodes ?? new List<string>());
                // These are the distinct ShiftModel values of all loaded resources, used as shift
                // plan codes. Resources without a shift model add nothing.
                List<string> plans = ds.WorkCenter.Cast<DataRow>().Concat(ds.EmpResource.Cast<DataRow>()).Concat(ds.Tool.Cast<DataRow>()).Concat(ds.Constraint.Cast<DataRow>())
                    .Where(r => !r.IsNull("ShiftModel")).Select(r => (string)r["ShiftModel"]).Distinct().ToList();
                Fill(tx, ds.ShiftPlan, Q(ds.ShiftPlan.CodeColumn) + " IN (@0)", null, plans);
                // The end date is exclusive here. With a startDate of the 1st and an endDate of
                // the 31st, days from the 1st through the 30th are loaded.
                Fill(tx, ds.ShiftPlanDay, Q(ds.ShiftPlanDay.ShiftPlanColumn) + " IN (@0) AND " + Q(ds.ShiftPlanDay.DateColumn) + " >= @1 AND " + Q(ds.ShiftPlanDay.DateColumn) + " < @2",
                    Q(ds.ShiftPlanDay.DateColumn), plans, startDate.Date, endDate.Date);
                Fill(tx, ds.Shift, null, null);
                Fill(tx, ds.ShiftDayType, null, null);
                tx.Commit();
            }
            return ds;
        }

        /// <summary>The years that the shift plan has days in, one row each (first column: the year), in order.</summary>
        public DataTable ShiftPlanYearQuery(BxDBConnectionParams dbParams, string shiftPlanCode)
        {
            BxPPSDataSet.ShiftPlanDayDataTable t = new BxPPSDataSet.ShiftPlanDayDataTable();
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                // YEAR of each day's date, with duplicates removed and sorted ascending by the
                // first column.
                DataTable years = tx.Query("SELECT DISTINCT YEAR(" + Q(t.DateColumn) + ") AS \"Year\" FROM " + Q(t) + " WHERE " + Q(t.ShiftPlanColumn) + " = @p ORDER BY 1", "@p", shiftPlanCode);
                // The commit only ends the read-only transaction. The table that was read is
                // returned after it.
                tx.Commit();
                return years;
            }
        }

        /// <summary>The last day that any capacity segment exists for (the empty date when there are none).</summary>
        public DateTime GetLastCapacityDate(BxDBConnectionParams dbParams)
        {
            BxPPSDataSet.ResourceCapacitySegmentDataTable t = new BxPPSDataSet.ResourceCapacitySegmentDataTable();
            // This takes the latest start date across the segments of all resources of every type.
            object last = Scalar(dbParams, "SELECT MAX(" + Q(t.DateFromColumn) + ") FROM " + Q(t));
            // With no segments, MAX gives null, and the empty date is returned.
            return last == null ? BxCoreUtility.NULL_Date : Convert.ToDateTime(last);
        }
    }
}

namespace ValmeTor.BusinessServiceFramework
{
    /// <summary>The module of the queries across allocations that the conflict forms run.</summary>
    public class BLLQueriesModule : BxPPSBLLModules.BxPPSBLLModule
    {
        /// <summary>
        /// The manager is only passed on to the base module.
        /// </summary>
        public BLLQueriesModule(BxPPS_BLL.BxPPS_BLLModulesManager manager) : base(manager)
        {
        }

        /// <summary>The allocations of orders that overlap an unavailability of their resource, each marked with the unavailability.</summary>
        public BxPPSDataSet.ResourceAllocationDataTable ResourceAllocationQueryAllocationConflict(BxDBConnectionParams dbParams)
        {
            // Every unavailability is loaded. Its enum value is written into the SQL as an integer
            // next to the quoted column name.
            BxPPSDataSet.ResourceAllocationDataTable unavailabilities = ResourceAllocationQuery(dbParams, new BxPPSDataSet.ResourceAllocationDataTable().AllocationTypeColumn.QDBColumnName() + " = "
                + (int)BxPPSDataSet.VVAllocationTypeEnum.IsUnavailability, null);
            BxPPSDataSet.ResourceAllocationDataTable conflicts = new BxPPSDataSet.ResourceAllocationDataTable();
            foreach (BxPPSDataSet.ResourceAllocationRow unavailability in unavailabilities)
            {
                BxPPSDataSet.ReasonCodesRow reason = unavailability.IsReasonCodeNull() ? null : ReasonCodeGetByCode(dbParams, unavailability.ReasonCode);
                // This is set before the conflict query, because SetConflict copies the
                // unavailability's reason name into each conflicting row.
                unavailability.ReasonNameTrans = reason == null ? "" : reason.Name; // the conflicts form shows it beside the reason code
                // Passing true leaves out the unavailability itself, because its own code is
                // excluded.
                foreach (BxPPSDataSet.ResourceAllocationRow row in ResourceAllocationQueryAllocationConflictForProposedAllocation(dbParams, unavailability, true))
                    if (conflicts.FindByCode(row.Code) == null)
                        conflicts.ImportRow(row);
            }
            return conflicts;
        }
    }
}
