// Production orders: queries by filter, segment and planning state, the operations' converted
// times and booking statistics, milestone groups, the quantity an MRP plan adds to or takes
// from stock, and the small repairs of orders made outside the add-on.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BxDALInterfaces;
using BxLibCore;
using BxPPSBLLModules.QueryParamClasses;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        #region queries

        /// <summary>The orders of the filter (see <see cref="ProdOrderParams"/>), with their lines when asked for.</summary>
        public BxPPSDataObjectSet.ProductionOrdersObjectList ProdOrdersQueryFilterWithLines(BxDBConnectionParams dbParams, ProdOrderParams p)
        {
            // Each filter bound of ProdOrderParams becomes one condition of the where clause. A
            // bound that is not set yields null instead of a condition, and all conditions go to
            // And. The placeholders @0 to @18 keep fixed numbers, so every value is passed in the
            // Fill call below in the same position whether or not its condition is used.
            BxPPSDataSet.ProductionOrdersDataTable t = new BxPPSDataSet.ProductionOrdersDataTable();
            // The DateType picks which order date the date range applies to. Any value other than
            // release, begin, order or start date falls through to the due date.
            DataColumn date = p.DateType == BxPPSDataSet.ProductionOrdersRow.DateTypeEnum.ReleaseDate ? t.ReleaseDueDateColumn
                : p.DateType == BxPPSDataSet.ProductionOrdersRow.DateTypeEnum.BeginDate ? t.BeginDateColumn
                : p.DateType == BxPPSDataSet.ProductionOrdersRow.DateTypeEnum.OrderDate ? t.OrderDateSBOColumn
                : p.DateType == BxPPSDataSet.ProductionOrdersRow.DateTypeEnum.StartDate ? t.StartDateSBOColumn : t.DueDateSBOColumn;
            // The status condition is always part of the query, so only orders whose status has
            // its flag set in the parameters are returned. The codes are gathered here and passed
            // as one list for the IN (@12) placeholder.
            List<string> statuses = new List<string>();
            if (p.IsPlanned) statuses.Add(StatusCode(BxPPSDataSet.VVProductionOrderStatusEnum.Planned));
            if (p.IsReleased) statuses.Add(StatusCode(BxPPSDataSet.VVProductionOrderStatusEnum.Released));
            if (p.IsCancelled) statuses.Add(StatusCode(BxPPSDataSet.VVProductionOrderStatusEnum.Cancelled));
            if (p.IsClosed) statuses.Add(StatusCode(BxPPSDataSet.VVProductionOrderStatusEnum.Closed));
            // SeriesFrom and SeriesTo of zero or below count as no bound, and so does a negative
            // ItemGroup. OnlyErrors compares the allocation state with the Error value passed as
            // @13. HideSubassemblyOrders keeps orders whose parent order is NULL or not positive.
            // AdditionalFilters is appended as raw text and has no placeholder of its own.
            string where = And(
                BxCoreUtility.IsEmpty(p.DateFrom) ? null : Q(date) + " >= @0",
                BxCoreUtility.IsEmpty(p.DateTo) ? null : Q(date) + " <= @1",
                string.IsNullOrEmpty(p.ProductCodeFrom) ? null : Q(t.ItemNoSBOColumn) + " >= @2",
                string.IsNullOrEmpty(p.ProductCodeTo) ? null : Q(t.ItemNoSBOColumn) + " <= @3",
                BxCoreUtility.IsEmpty(p.ProductionOrderFrom) ? null : Q(t.DocumentNumberSBOColumn) + " >= @4",
                BxCoreUtility.IsEmpty(p.ProductionOrderTo) ? null : Q(t.DocumentNumberSBOColumn) + " <= @5",
                BxCoreUtility.IsEmpty(p.SeriesFrom) || p.SeriesFrom <= 0 ? null : Q(t.SeriesSBOColumn) + " >= @6",
                BxCoreUtility.IsEmpty(p.SeriesTo) || p.SeriesTo <= 0 ? null : Q(t.SeriesSBOColumn) + " <= @7",
                BxCoreUtility.IsEmpty(p.SalesOrderFrom) ? null : Q(t.OriginNumberSBOColumn) + " >= @8",
                BxCoreUtility.IsEmpty(p.SalesOrderTo) ? null : Q(t.OriginNumberSBOColumn) + " <= @9",
                string.IsNullOrEmpty(p.ProjectCodeFrom) ? null : Q(t.ProjectCodeSBOColumn) + " >= @10",
                string.IsNullOrEmpty(p.ProjectCodeTo) ? null : Q(t.ProjectCodeSBOColumn) + " <= @11",
                Q(t.ProductionOrderStatusSBOColumn) + " IN (@12)",
                p.OnlyErrors ? Q(t.AllocationStateColumn) + " = @13" : null,
                BxCoreUtility.IsEmpty(p.ItemGroup) || p.ItemGroup < 0 ? null : Q(t.ItemNoSBOColumn) + " IN (SELECT [ItemCode] FROM [OITM] WHERE [ItmsGrpCod] = @14)",
                p.DocEntriesFilter == null || p.DocEntriesFilter.Count == 0 ? null : Q(t.AbsoluteEntrySBOColumn) + " IN (@15)",
                p.DocNumbersFilter == null || p.DocNumbersFilter.Count == 0 ? null : Q(t.DocumentNumberSBOColumn) + " IN (@16)",
                string.IsNullOrEmpty(p.MTOScenario) ? null : Q(t.MTOScenarioColumn) + " = @17",
                string.IsNullOrEmpty(p.CustomCode) ? null : Q(t.CustomCodeColumn) + " = @18",
                p.HideSubassemblyOrders ? "(" + Q(t.ParentProductionOrderColumn) + " IS NULL OR " + Q(t.ParentProductionOrderColumn) + " <= 0)" : null,
                p.AdditionalFilters);
            // Sorting by item code or by item name (read from OITM by a subquery) always ends with
            // the doc entry, so orders with the same item keep a fixed order. Without either flag
            // the orders come in doc entry order.
            string orderBy = p.SortByItemCode ? Q(t.ItemNoSBOColumn) + ", " + Q(t.AbsoluteEntrySBOColumn)
                : p.SortByItemDescription ? "(SELECT [ItemName] FROM [OITM] WHERE [OITM].[ItemCode] = " + Q(t) + "." + Q(t.ItemNoSBOColumn) + "), " + Q(t.AbsoluteEntrySBOColumn)
                : Q(t.AbsoluteEntrySBOColumn);
            // The orders and, when asked for, their lines are read inside one read-only
            // transaction, so both reads see the same state of the database.
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                // The arguments line up with the placeholders: @12 takes the status list, @13 the
                // Error allocation state, @14 the item group, @15 and @16 the doc entry and doc
                // number lists, @17 the MTO scenario and @18 the custom code.
                Fill(tx, t, where, orderBy, p.DateFrom, p.DateTo, p.ProductCodeFrom, p.ProductCodeTo, p.ProductionOrderFrom, p.ProductionOrderTo, p.SeriesFrom, p.SeriesTo,
                    p.SalesOrderFrom, p.SalesOrderTo, p.ProjectCodeFrom, p.ProjectCodeTo, statuses, BxPPSDataSet.VVProductionOrderAllocationStateEnum.Error, p.ItemGroup,
                    p.DocEntriesFilter, p.DocNumbersFilter, p.MTOScenario, p.CustomCode);
                // The product's name is looked up once for each order and stored in the row before
                // the rows become objects. An item that cannot be found leaves an empty name
                // rather than null.
                foreach (BxPPSDataSet.ProductionOrdersRow row in t) // the cockpit's grid shows the product's name
                {
                    BxPPSDataSet.ItemsRow item = ItemsGetByItemCode(dbParams, row.ItemNoSBO);
                    row.ItemNameTrans = item == null ? "" : item.ItemNameSBO;
                }
                // The rows are turned into objects only after their names are set, so the objects
                // carry ItemNameTrans.
                BxPPSDataObjectSet.ProductionOrdersObjectList orders = ToObjects(t);
                // All lines of all returned orders are read in one query by their doc entries and
                // then handed out to their orders. The check on Count avoids running that query
                // with an empty list.
                if (p.WithLines && orders.Count > 0)
                {
                    BxPPSDataObjectSet.ProductionOrders_LinesObjectList lines = ToObjects(FillLines(tx, orders.Select(o => o.AbsoluteEntrySBO)));
                    foreach (BxPPSDataObjectSet.ProductionOrdersObjectRow order in orders)
                    {
                        // Every order gets a new list, so an order without lines ends with an
                        // empty list, not null, and any lines it held before are replaced.
                        order.ProductionOrders_Lines = new BxPPSDataObjectSet.ProductionOrders_LinesObjectList();
                        order.ProductionOrders_Lines.AddRange(lines.Where(l => l.DocumentAbsoluteEntrySBO == order.AbsoluteEntrySBO));
                    }
                }
                // The return happens inside the using block, so the transaction is disposed once
                // the objects are built.
                return orders;
            }
        }

        /// <summary>The orders whose allocations lie (partly) on the capacity segment's resource and time.</summary>
        public BxPPSDataObjectSet.ProductionOrdersObjectList ProdOrdersQueryUsingSegment(BxDBConnectionParams dbParams, BxPPSDataSet.ResourceCapacitySegmentRow segment)
        {
            // The segment's columns are looked up by name on the segment's own table. A table
            // without a ResourceCode column leaves the code null.
            BxPPSDataSet.ResourceAllocationDataTable a = new BxPPSDataSet.ResourceAllocationDataTable();
            BxPPSDataSet.ResourceCapacitySegmentDataTable s = (BxPPSDataSet.ResourceCapacitySegmentDataTable)segment.Table;
            DataColumn resource = s.Columns["ResourceCode"];
            string code = resource == null ? null : Convert.ToString(segment[resource]);
            // Date and time of each segment end are joined into one DateTime, so the overlap test
            // below can compare exact moments.
            DateTime from = BxCoreUtility.JoinDateTimeComposite((DateTime)segment[s.Columns["DateFrom"]], (BxTime)segment[s.Columns["TimeFrom"]]);
            DateTime to = BxCoreUtility.JoinDateTimeComposite((DateTime)segment[s.Columns["DateTo"]], (BxTime)segment[s.Columns["TimeTo"]]);
            // The database filter only compares dates: an allocation qualifies when one of its
            // four resource codes equals the segment's code, its order entry is positive, it
            // starts on or before the segment's end day (@1) and ends on or after the segment's
            // start day (@2).
            Fill(dbParams, a, And(Q(a.ProductionOrderDocEntryColumn) + " > 0", "(" + Q(a.WorkCenterCodeColumn) + " = @0 OR " + Q(a.EmployeeResCodeColumn) + " = @0 OR "
                + Q(a.ToolCodeColumn) + " = @0 OR " + Q(a.ConstraintCodeColumn) + " = @0)", Q(a.DateFromColumn) + " <= @1", Q(a.DateToColumn) + " >= @2"), null, code, to.Date, from.Date);
            // The date prefilter is refined here with the times, and the test is strict. For a
            // segment from 08:00 to 12:00, an allocation ending at 08:00 on the same day passes
            // the database filter but fails here, so merely touching the segment does not count.
            // Each order appears once even when several of its allocations overlap.
            List<int> docEntries = a.Cast<BxPPSDataSet.ResourceAllocationRow>()
                .Where(r => BxCoreUtility.JoinDateTimeComposite(r.DateFrom, r.TimeFrom) < to && BxCoreUtility.JoinDateTimeComposite(r.DateTo, r.TimeTo) > from)
                .Select(r => r.ProductionOrderDocEntry).Distinct().ToList();
            // Without any overlapping allocation an empty list is returned and no order query
            // runs.
            return docEntries.Count == 0 ? new BxPPSDataObjectSet.ProductionOrdersObjectList() : ProdOrdersQueryByDocEntries(dbParams, docEntries);
        }

        /// <summary>The open orders not made by the add-on (no BxID of the add-on).</summary>
        public BxPPSDataSet.ProductionOrdersDataTable ProdOrdersNonBX(BxDBConnectionParams dbParams)
        {
            // An order counts as not made by the add-on when its BxID is NULL or empty; closed and
            // cancelled orders are left out.
            BxPPSDataSet.ProductionOrdersDataTable t = new BxPPSDataSet.ProductionOrdersDataTable();
            return Fill(dbParams, t, And("COALESCE(" + Q(t.BxIDColumn) + ", '') = ''", Q(t.ProductionOrderStatusSBOColumn) + " NOT IN (@0)"), Q(t.AbsoluteEntrySBOColumn),
                new[] { BxPPSDataSet.VVProductionOrderStatusEnum.Closed, BxPPSDataSet.VVProductionOrderStatusEnum.Cancelled }.Select(StatusCode).ToList());
        }

        /// <summary>
        /// The doc entries of the orders in the order they are to be reallocated: by priority
        /// (the order of <paramref name="prodOrderPriority"/>' values, ascending), then due date and time.
        /// </summary>
        public List<int> ProdOrdersQueryOrderedDocEntriesForReallocation(BxDBConnectionParams dbParams, IDictionary<int, int> prodOrderPriority)
        {
            // Only the keys of the dictionary are queried, so every order that is found has an
            // entry in it and the lookup below cannot miss. Keys with no order in the database
            // simply do not appear in the result.
            BxPPSDataObjectSet.ProductionOrdersObjectList orders = ProdOrdersQueryByDocEntries(dbParams, prodOrderPriority.Keys);
            // A lower priority value comes first. Orders with equal priority are ordered by their
            // due date joined with their due time, the earliest first.
            return orders.OrderBy(o => prodOrderPriority[o.AbsoluteEntrySBO])
                .ThenBy(o => BxCoreUtility.JoinDateTimeComposite(o.DueDateSBO, o.DueTime)).Select(o => o.AbsoluteEntrySBO).ToList();
        }

        /// <summary>
        /// The planned orders with their lines, operations, requirements and suppliers loaded at
        /// once, and the virtual (not yet saved) orders given.
        /// </summary>
        public BxProdOrderDataSet ProdOrderQueryIfPlannedDSet(BxDBConnectionParams dbParams, BxPPSDataObjectSet.ProductionOrdersObjectList virtualProductionOrders)
        {
            // The result's dictionaries are keyed by doc entry or operation code, and whatever is
            // added later under the same key replaces what was there.
            BxProdOrderDataSet result = new BxProdOrderDataSet();
            BxPPSDataSet.ProductionOrdersDataTable t = new BxPPSDataSet.ProductionOrdersDataTable();
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                Fill(tx, t, Q(t.ProductionOrderStatusSBOColumn) + " = @0", Q(t.AbsoluteEntrySBOColumn), StatusCode(BxPPSDataSet.VVProductionOrderStatusEnum.Planned));
                // The virtual orders are added after the stored ones, so in the dictionary below a
                // virtual order with the doc entry of a stored order replaces it.
                List<BxPPSDataObjectSet.ProductionOrdersObjectRow> orders = ToObjects(t).ToList();
                if (virtualProductionOrders != null)
                    orders.AddRange(virtualProductionOrders);
                // Only the stored orders' doc entries are used for the later reads of lines and
                // operations; virtual orders are not in the database and bring their own lines.
                List<int> stored = t.Cast<BxPPSDataSet.ProductionOrdersRow>().Select(r => r.AbsoluteEntrySBO).ToList();
                foreach (BxPPSDataObjectSet.ProductionOrdersObjectRow order in orders)
                    result.ProductionOrdersDocEntryDictionary[order.AbsoluteEntrySBO] = order;
                foreach (BxPPSDataObjectSet.ProductionOrders_LinesObjectRow line in ToObjects(FillLines(tx, stored)))
                {
                    List<BxPPSDataObjectSet.ProductionOrders_LinesObjectRow> lines;
                    // Lines are grouped into one list for each order, and a list is created the
                    // first time an order's doc entry is seen.
                    if (!result.ProductionOrderLinesByDocEntry.TryGetValue(line.DocumentAbsoluteEntrySBO, out lines))
                        result.ProductionOrderLinesByDocEntry.Add(line.DocumentAbsoluteEntrySBO, lines = new List<BxPPSDataObjectSet.ProductionOrders_LinesObjectRow>());
                    lines.Add(line);
                }
                // A virtual order's own lines replace any stored lines under its doc entry. A
                // virtual order with null lines gets no entry here.
                if (virtualProductionOrders != null)
                    foreach (BxPPSDataObjectSet.ProductionOrdersObjectRow order in virtualProductionOrders.Where(o => o.ProductionOrders_Lines != null))
                        result.ProductionOrderLinesByDocEntry[order.AbsoluteEntrySBO] = order.ProductionOrders_Lines.ToList();
                BxPPSDataSet.ProductionOrderOperationDataTable ops = new BxPPSDataSet.ProductionOrderOperationDataTable();
                // The operations of the stored orders are read in one query and indexed by code.
                Fill(tx, ops, Q(ops.ProductionOrderDocEntryColumn) + " IN (@0)", null, stored);
                BxPPSDataObjectSet.ProductionOrderOperationObjectList operations = new BxPPSDataObjectSet.ProductionOrderOperationObjectList();
                operations.LoadFromDataTableWithAllProperties(ops);
                foreach (BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation in operations)
                    result.ProductionOrderOperationsByCode[operation.Code] = operation;
                // Operations held by lines, the virtual orders' lines included, are indexed as
                // well and replace a stored operation with the same code.
                foreach (BxPPSDataObjectSet.ProductionOrders_LinesObjectRow line in result.ProductionOrderLinesByDocEntry.Values.SelectMany(l => l).Where(l => l.ProductionOrdersOperation != null))
                    result.ProductionOrderOperationsByCode[line.ProductionOrdersOperation.Code] = line.ProductionOrdersOperation;
                // The codes come only from the operations read from the database, so requirements
                // and suppliers are loaded for those operations, and operations known only from
                // virtual lines get none.
                List<string> codes = operations.Select(o => o.Code).ToList();
                BxPPSDataSet.ProductionOrderOperationResourceRequirementsDataTable reqs = new BxPPSDataSet.ProductionOrderOperationResourceRequirementsDataTable();
                result.ProductionOrderOperationResourceRequirements.LoadFromDataTableWithAllProperties(Fill(tx, reqs, Q(reqs.ProductionOrderOperationIDColumn) + " IN (@0)", null, codes));
                BxPPSDataSet.ProductionOrderOperationSuppliersDataTable sups = new BxPPSDataSet.ProductionOrderOperationSuppliersDataTable();
                result.ProductionOrderOperationSuppliers.LoadFromDataTableWithAllProperties(Fill(tx, sups, Q(sups.ProductionOrderOperationIDColumn) + " IN (@0)", null, codes));
            }
            return result;
        }

        /// <summary>
        /// The material lines of the orders of the report's filter (document numbers, products,
        /// materials and material group, due dates), planned orders only when asked for.
        /// </summary>
        public BxPPSDataObjectSet.ProductionOrders_LinesObjectList ProdOrderLinesDataQueryForMaterialRequirementsReport(BxDBConnectionParams dbParams, BxPPSDataSet.QueryParameters p)
        {
            // The material lines are chosen by a subquery over the orders, so the order filters
            // and the line filters run as one statement.
            BxPPSDataSet.ProductionOrdersDataTable o = new BxPPSDataSet.ProductionOrdersDataTable();
            BxPPSDataSet.ProductionOrders_LinesDataTable l = new BxPPSDataSet.ProductionOrders_LinesDataTable();
            // Released orders are always included; planned ones only when IncludePlannedProdOrders
            // is set.
            List<string> statuses = new List<string> { StatusCode(BxPPSDataSet.VVProductionOrderStatusEnum.Released) };
            if (p.IncludePlannedProdOrders)
                statuses.Add(StatusCode(BxPPSDataSet.VVProductionOrderStatusEnum.Planned));
            // Document number and doc entry bounds of zero or below count as no bound. The date
            // range applies to the order's due date.
            string orders = "SELECT " + Q(o.AbsoluteEntrySBOColumn) + " FROM " + Q(o) + " WHERE " + And(Q(o.ProductionOrderStatusSBOColumn) + " IN (@0)",
                p.ProductionOrderDocNumFrom > 0 ? Q(o.DocumentNumberSBOColumn) + " >= @1" : null, p.ProductionOrderDocNumTo > 0 ? Q(o.DocumentNumberSBOColumn) + " <= @2" : null,
                p.ProductionOrderDocEntryFrom > 0 ? Q(o.AbsoluteEntrySBOColumn) + " >= @3" : null, p.ProductionOrderDocEntryTo > 0 ? Q(o.AbsoluteEntrySBOColumn) + " <= @4" : null,
                string.IsNullOrEmpty(p.ProductFrom) ? null : Q(o.ItemNoSBOColumn) + " >= @5", string.IsNullOrEmpty(p.ProductTo) ? null : Q(o.ItemNoSBOColumn) + " <= @6",
                BxCoreUtility.IsEmpty(p.DateFrom) ? null : Q(o.DueDateSBOColumn) + " >= @7", BxCoreUtility.IsEmpty(p.DateTo) ? null : Q(o.DueDateSBOColumn) + " <= @8");
            // Only lines of item type 4 are kept, and operation rows are left out. A NULL row type
            // is compared as -1, so such a line is not dropped by a comparison with NULL. A
            // material group of zero or below is no filter.
            string where = And(Q(l.DocumentAbsoluteEntrySBOColumn) + " IN (" + orders + ")", Q(l.ItemTypeSBOColumn) + " = 4", "COALESCE(" + Q(l.RowTypeColumn) + ", -1) <> @9",
                string.IsNullOrEmpty(p.MaterialFrom) ? null : Q(l.ItemNoSBOColumn) + " >= @10", string.IsNullOrEmpty(p.MaterialTo) ? null : Q(l.ItemNoSBOColumn) + " <= @11",
                p.MaterialGroup > 0 ? Q(l.ItemNoSBOColumn) + " IN (SELECT [ItemCode] FROM [OITM] WHERE [ItmsGrpCod] = @12)" : null);
            // Sorting by material first puts all lines of a material together, then by order and
            // by the line's visual order within it.
            Fill(dbParams, l, where, Q(l.ItemNoSBOColumn) + ", " + Q(l.DocumentAbsoluteEntrySBOColumn) + ", " + Q(l.VisualOrderSBOColumn), statuses,
                p.ProductionOrderDocNumFrom, p.ProductionOrderDocNumTo, p.ProductionOrderDocEntryFrom, p.ProductionOrderDocEntryTo, p.ProductFrom, p.ProductTo, p.DateFrom, p.DateTo,
                BxPPSDataSet.VVBOMRowTypeEnum.Operation, p.MaterialFrom, p.MaterialTo, p.MaterialGroup);
            // One item lookup runs for each line; a material whose item is not found gets an empty
            // name.
            foreach (BxPPSDataSet.ProductionOrders_LinesRow line in l) // the report shows each material's name
            {
                BxPPSDataSet.ItemsRow item = ItemsGetByItemCode(dbParams, line.ItemNoSBO);
                line.ItemNameTrans = item == null ? "" : item.ItemNameSBO;
            }
            // Accepting the changes keeps the names set just above from counting as pending edits
            // of the rows.
            l.AcceptChanges();
            return ToObjects(l);
        }

        #endregion

        #region operations

        /// <summary>
        /// Only by-products and unfinished products count as product rows; every other row type
        /// that is not an operation is treated as a material by the callers.
        /// </summary>
        private static bool IsProductRow(BxPPSDataSet.VVBOMRowTypeEnum rowType)
        {
            return rowType == BxPPSDataSet.VVBOMRowTypeEnum.ItemOutputByProductSBO || rowType == BxPPSDataSet.VVBOMRowTypeEnum.ItemOutputUnfinishedProductSBO;
        }

        /// <summary>The material lines of the order that the operation consumes (linked by OperationReference), inside the caller's transaction.</summary>
        private static BxPPSDataObjectSet.ProductionOrders_LinesObjectList LinesOfOperation(BxIADONETTransaction tx, string operationCode, bool products)
        {
            // A line belongs to the operation when its OperationReference holds the operation's
            // code. Only item type 4 lines are read, in visual order.
            BxPPSDataSet.ProductionOrders_LinesDataTable l = new BxPPSDataSet.ProductionOrders_LinesDataTable();
            Fill(tx, l, And(Q(l.OperationReferenceColumn) + " = @0", Q(l.ItemTypeSBOColumn) + " = 4"), Q(l.VisualOrderSBOColumn), operationCode);
            BxPPSDataObjectSet.ProductionOrders_LinesObjectList all = ToObjects(l);
            BxPPSDataObjectSet.ProductionOrders_LinesObjectList result = new BxPPSDataObjectSet.ProductionOrders_LinesObjectList();
            // Operation rows are dropped, and the products flag chooses between product rows and
            // material rows, so each line lands in exactly one of the two results.
            result.AddRange(all.Where(x => x.RowType != BxPPSDataSet.VVBOMRowTypeEnum.Operation && IsProductRow(x.RowType) == products));
            return result;
        }

        /// <summary>
        /// This overload opens its own read-only transaction for callers that have none and passes
        /// it to the overload above.
        /// </summary>
        private BxPPSDataObjectSet.ProductionOrders_LinesObjectList LinesOfOperation(BxDBConnectionParams dbParams, string operationCode, bool products)
        {
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
                return LinesOfOperation(tx, operationCode, products);
        }

        /// <summary>The material lines the operation needs.</summary>
        public BxPPSDataObjectSet.ProductionOrders_LinesObjectList MaterialsGetAllRequiredForProdOrderOperation(BxDBConnectionParams dbParams, string operationCode)
        {
            return LinesOfOperation(dbParams, operationCode, false);
        }

        /// <summary>The by- and unfinished product lines the operation makes.</summary>
        public BxPPSDataObjectSet.ProductionOrders_LinesObjectList ProdOrderProductLinesQueryForOperationCode(BxDBConnectionParams dbParams, string operationCode)
        {
            return LinesOfOperation(dbParams, operationCode, true);
        }

        /// <summary>The material lines of the operation's milestone group (the materials a booking of the operation consumes).</summary>
        public BxPPSDataObjectSet.ProductionOrders_LinesObjectList MaterialsGetAllMilestonedForProdOrderOperationAndPDCBooking(BxDBConnectionParams dbParams, BxPPSDataSet.PDCBookingRow booking)
        {
            // The booking only supplies its operation ID, so it must not be null.
            return Milestoned(dbParams, booking.ProductionOrderOperationID, false);
        }

        /// <summary>The product lines of the operation's milestone group.</summary>
        public BxPPSDataObjectSet.ProductionOrders_LinesObjectList ProductsGetAllMilestonedForProdOrderOperation(BxDBConnectionParams dbParams, string operationCode)
        {
            return Milestoned(dbParams, operationCode, true);
        }

        public BxPPSDataObjectSet.ProductionOrders_LinesObjectList ProductsGetAllMilestonedForProdOrderOperationAndPDCBooking(BxDBConnectionParams dbParams, BxPPSDataSet.PDCBookingRow booking)
        {
            return Milestoned(dbParams, booking.ProductionOrderOperationID, true);
        }

        /// <summary>
        /// The material (or product) lines in the milestone group of the operation's line; without
        /// a group, the lines linked to the operation itself.
        /// </summary>
        private BxPPSDataObjectSet.ProductionOrders_LinesObjectList Milestoned(BxDBConnectionParams dbParams, string operationCode, bool products)
        {
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                BxPPSDataSet.ProductionOrders_LinesDataTable l = new BxPPSDataSet.ProductionOrders_LinesDataTable();
                // The operation's own line is found by its BxID, which equals the operation code.
                BxPPSDataSet.ProductionOrders_LinesRow operationLine = First<BxPPSDataSet.ProductionOrders_LinesRow>(Fill(tx, l, Q(l.BxIDColumn) + " = @0", null, operationCode));
                // Without that line or without a milestone group, the lines linked to the
                // operation by OperationReference are returned instead, read in the same
                // transaction.
                if (operationLine == null || operationLine.IsNull(l.MilestoneGroupColumn) || operationLine.MilestoneGroup.Length == 0)
                    return LinesOfOperation(tx, operationCode, products);
                BxPPSDataSet.ProductionOrders_LinesDataTable group = new BxPPSDataSet.ProductionOrders_LinesDataTable();
                // The group is looked up within the same order only, so equal group names on other
                // orders do not mix in.
                Fill(tx, group, And(Q(group.DocumentAbsoluteEntrySBOColumn) + " = @0", Q(group.MilestoneGroupColumn) + " = @1", Q(group.ItemTypeSBOColumn) + " = 4"),
                    Q(group.VisualOrderSBOColumn), operationLine.DocumentAbsoluteEntrySBO, operationLine.MilestoneGroup);
                BxPPSDataObjectSet.ProductionOrders_LinesObjectList result = new BxPPSDataObjectSet.ProductionOrders_LinesObjectList();
                // The same split as in LinesOfOperation applies: operation rows are dropped, and
                // the flag chooses products or materials.
                result.AddRange(ToObjects(group).Where(x => x.RowType != BxPPSDataSet.VVBOMRowTypeEnum.Operation && IsProductRow(x.RowType) == products));
                return result;
            }
        }

        /// <summary>Loads the operation's resource requirements and suppliers when it holds none.</summary>
        public void ProdOrderOperationLoadResReqAndSuppliersIfMissing(BxDBConnectionParams dbParams, BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation)
        {
            // Requirements are queried only when the list is null or empty; a list that already
            // holds rows is kept as it is and not refreshed.
            if (operation.ResourceRequirements == null || operation.ResourceRequirements.Count == 0)
            {
                operation.ResourceRequirements = new BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectList();
                operation.ResourceRequirements.AddRange(ProdOrderOperationResourceRequirementsQueryByObjEntry(dbParams, operation.Code));
            }
            // Suppliers follow the same rule: a list with rows is left untouched, a null or empty
            // one is replaced by the stored suppliers.
            if (operation.Suppliers == null || operation.Suppliers.Count == 0)
            {
                operation.Suppliers = new BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectList();
                operation.Suppliers.AddRange(ProdOrderOperationSuppliersQueryByObjEntry(dbParams, operation.Code));
            }
        }

        /// <summary>Stores the operations of the order form's cache (by code) with their requirements, suppliers and parameters as asked for.</summary>
        public void ProductionOrderOperationCreateOrUpdate(BxDBConnectionParams dbParams, IDictionary<string, BxPPSDataObjectSet.ProductionOrderOperationObjectRow> operations, bool withRequirements, bool withSuppliers, bool withParameters)
        {
            // The dictionary's values are copied into a list in the dictionary's order and handed
            // to the list overload with the same flags.
            BxPPSDataObjectSet.ProductionOrderOperationObjectList list = new BxPPSDataObjectSet.ProductionOrderOperationObjectList();
            list.AddRange(operations.Values);
            ProductionOrderOperationCreateOrUpdate(dbParams, list, withRequirements, withSuppliers, withParameters);
        }

        /// <summary>The outsourcing purchase orders placed for the operation.</summary>
        public BxPPSDataSet.PurchaseOrderLineExtensionDataTable ProdOrderOperationPurchaseOrdersGetByOperationObjEntry(BxDBConnectionParams dbParams, string operationCode)
        {
            return PurchaseOrderLineExtensionsQueryByOperationBxId(dbParams, operationCode);
        }

        /// <summary>
        /// Sets the operation's times in its time unit: the unit times, the times booked by its
        /// shop floor bookings (setup, job, teardown), the times planned by its work center
        /// allocations, and what is open (planned less booked, never below zero).
        /// </summary>
        public void ProdOrderOperationCalculateConvertedTimeFields(BxDBConnectionParams dbParams, BxPPSDataObjectSet.ProductionOrderOperationObjectRow op)
        {
            // Every time is stored in seconds and converted here into the operation's own time
            // unit, OperationTimeUoM.
            BxUnitConversionModule uc = Manager.GetUnitConversionModule();
            string unit = op.OperationTimeUoM;
            op.SetupTimeConvertedTrans = uc.ConvertFromBaseTime(op.SetupTimeInSeconds, unit);
            op.JobTimeConvertedTrans = uc.ConvertFromBaseTime(op.JobTimeInSeconds, unit);
            op.TeardownTimeConvertedTrans = uc.ConvertFromBaseTime(op.TeardownTimeInSeconds, unit);
            op.SafetyTimeConvertedTrans = uc.ConvertFromBaseTime(op.SafetyTimeInSeconds, unit);
            op.BeforeTimeConvertedTrans = uc.ConvertFromBaseTime(op.BeforeTimeInSeconds, unit);
            op.AfterTimeConvertedTrans = uc.ConvertFromBaseTime(op.AfterTimeInSeconds, unit);
            // The booked totals sum the machine time of all work centers for the operation,
            // leaving out undone bookings; setup, job and teardown bookings are told apart by
            // their flags.
            op.BookedSetup = BookedTotalOfOperation(dbParams, op.Code, SetupOrTeardown(true));
            op.BookedJob = BookedTotalOfOperation(dbParams, op.Code, JobOnly());
            op.BookedTeardown = BookedTotalOfOperation(dbParams, op.Code, SetupOrTeardown(false));
            decimal job, setup, teardown;
            // The planned totals pass no work center, so they cover all work center allocations of
            // the operation.
            ProdOrderOperationGetTotalAllocationTimesPlanned(dbParams, op.Code, out job, out setup, out teardown);
            op.ConvertedBookedJobTrans = uc.ConvertFromBaseTime(op.BookedJob, unit);
            op.ConvertedBookedSetupTrans = uc.ConvertFromBaseTime(op.BookedSetup, unit);
            op.ConvertedBookedTeardownTrans = uc.ConvertFromBaseTime(op.BookedTeardown, unit);
            op.ConvertedPlannedJobTrans = uc.ConvertFromBaseTime(job, unit);
            op.ConvertedPlannedSetupTrans = uc.ConvertFromBaseTime(setup, unit);
            op.ConvertedPlannedTeardownTrans = uc.ConvertFromBaseTime(teardown, unit);
            // The open time is planned less booked and never drops below zero: with 3600 seconds
            // planned and 4000 booked, the open job time is 0, not -400.
            op.ConvertedOpenJobTrans = uc.ConvertFromBaseTime(Math.Max(0m, job - op.BookedJob), unit);
            op.ConvertedOpenSetupTrans = uc.ConvertFromBaseTime(Math.Max(0m, setup - op.BookedSetup), unit);
            op.ConvertedOpenTeardownTrans = uc.ConvertFromBaseTime(Math.Max(0m, teardown - op.BookedTeardown), unit);
        }

        /// <summary>The machine time of the operation's not undone bookings of one kind, all work centers.</summary>
        private decimal BookedTotalOfOperation(BxDBConnectionParams dbParams, string operationCode, string kind)
        {
            // Unlike BookedTotal, this sum has no work center condition. A SUM over no rows that
            // comes back as null gives 0.
            BxPPSDataSet.PDCBookingDataTable t = BxPPSDataSet.Me.PDCBooking;
            object value = Scalar(dbParams, "SELECT SUM(" + Q(t.MachineDurationColumn) + ") FROM " + Q(t) + " WHERE " + And(Q(t.ProductionOrderOperationIDColumn) + " = @0", NotUndone(t), kind), operationCode);
            return value == null ? 0m : Convert.ToDecimal(value);
        }

        /// <summary>
        /// Recomputes what the bookings of the operation add up to: the good and (or) rejected
        /// quantity of the operation, when asked for (its change is counted into the operation's
        /// completed and rejected quantity, as an outsourcing receipt adds to them), and the times
        /// and quantities booked on each of its work center allocations.
        /// </summary>
        public void ProdOrderOperationRecalculateStatistics(BxDBConnectionParams dbParams, string operationID, bool completedQuantity, bool rejectedQuantity)
        {
            // The bookings are read before the transaction opens; the sums below are taken from
            // these rows in memory.
            BxPPSDataSet.PDCBookingDataTable bookings = PDCBookingsQueryByProdOrderOperationCode(dbParams, operationID, false);
            // Each sum looks its column up by name and skips rows where that column is NULL, so
            // missing values add nothing.
            Func<IEnumerable<BxPPSDataSet.PDCBookingRow>, string, decimal> sum = (rows, column) => rows.Where(r => !r.IsNull(bookings.Columns[column])).Sum(r => Convert.ToDecimal(r[column]));
            BxPPSDataSet.ProductionOrderOperationDataTable ops = new BxPPSDataSet.ProductionOrderOperationDataTable();
            BxPPSDataSet.ResourceAllocationDataTable allocations = new BxPPSDataSet.ResourceAllocationDataTable();
            InTransaction(dbParams, tx =>
            {
                BxPPSDataSet.ProductionOrderOperationRow op = First<BxPPSDataSet.ProductionOrderOperationRow>(Fill(tx, ops, Q(ops.CodeColumn) + " = @0", null, operationID));
                if (op != null)
                {
                    // The booked quantities from before the recalculation are kept so that only
                    // their change is added below.
                    decimal bookedCompleted = Dec(op, "BookedCompletedQuantity"), bookedRejected = Dec(op, "BookedRejectedQuantity");
                    if (completedQuantity)
                        op.BookedCompletedQuantity = sum(bookings.Cast<BxPPSDataSet.PDCBookingRow>(), "CompletedQuantity");
                    if (rejectedQuantity)
                        op.BookedRejectedQuantity = sum(bookings.Cast<BxPPSDataSet.PDCBookingRow>(), "RejectedQuantity");
                    // The operation's quantity moves by the change of the booked quantity. With
                    // CompletedQuantity 10, 4 booked before and 6 booked now, it becomes 12. When
                    // a flag is off, the booked value stays as it was, the change is zero and the
                    // quantity keeps its value.
                    op.CompletedQuantity = Dec(op, "CompletedQuantity") + Dec(op, "BookedCompletedQuantity") - bookedCompleted;
                    op.RejectedQuantity = Dec(op, "RejectedQuantity") + Dec(op, "BookedRejectedQuantity") - bookedRejected;
                }
                // Only allocations of the work center resource type are recalculated.
                Fill(tx, allocations, And(Q(allocations.ProductionOrderOperationIDColumn) + " = @0", Q(allocations.ResourceTypeColumn) + " = @1"), null,
                    operationID, BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter);
                foreach (BxPPSDataSet.ResourceAllocationRow allocation in allocations)
                {
                    // An allocation takes the bookings of its own work center, so two allocations
                    // on the same work center get the same totals.
                    List<BxPPSDataSet.PDCBookingRow> own = bookings.Cast<BxPPSDataSet.PDCBookingRow>().Where(b => b.WorkCenter == allocation.WorkCenterCode).ToList();
                    decimal setup = sum(own.Where(b => !b.IsNull(bookings.IsSetupBookingColumn) && b.IsSetupBooking), "MachineDuration");
                    decimal teardown = sum(own.Where(b => !b.IsNull(bookings.IsTeardownBookingColumn) && b.IsTeardownBooking), "MachineDuration");
                    allocation[allocations.BookedSetupColumn] = setup;
                    allocation[allocations.BookedTeardownColumn] = teardown;
                    // The job time is whatever is not setup or teardown: with 5400 seconds in
                    // total, 1800 of setup and 600 of teardown, the job gets 3000.
                    allocation[allocations.BookedJobColumn] = sum(own, "MachineDuration") - setup - teardown;
                    allocation.BookedCompletedQuantity = sum(own, "CompletedQuantity");
                    allocation.BookedRejectedQuantity = sum(own, "RejectedQuantity");
                }
                // The operation and its allocations are saved in the same transaction. If the
                // operation was not found, its table holds no row and only the allocations are
                // saved.
                Save(tx, ops, allocations);
            });
        }

        /// <summary>
        /// The operation's supplier quantities for a new main quantity of the order: each supplier
        /// gets its share (supplier ratio) of the outsourced part, rounded up to the production multiple;
        /// the rest is done in house (the operation details form shows the row's in-house quantity after it).
        /// </summary>
        public void ProdOrderOperation_ReCalculateOperationSupplierQuantities(BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation, decimal newMainQuantity, decimal productionMultiple)
        {
            // Without a supplier list nothing changes, and InHouseQuantity keeps its value as
            // well.
            if (operation.Suppliers == null)
                return;
            // A non-outsourced operation outsources nothing. Otherwise the in-house share is taken
            // off the main quantity: 100 with an in-house ratio of 0.25 leaves 75 outsourced. A
            // ratio of zero or below outsources everything.
            decimal outsourced = operation.IsOutsourced ? newMainQuantity - (operation.InHouseRatio > 0 ? newMainQuantity * operation.InHouseRatio : 0m) : 0m;
            // The ratios are relative to their sum, so they need not add up to 1.
            decimal totalRatio = operation.Suppliers.Sum(s => s.SupplierRatio);
            foreach (BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectRow supplier in operation.Suppliers)
            {
                // When all ratios are zero, the outsourced quantity is split evenly. An empty
                // supplier list gives a total ratio of 0, but the loop never runs, so no division
                // by zero happens.
                decimal quantity = totalRatio > 0 ? outsourced * supplier.SupplierRatio / totalRatio : outsourced / operation.Suppliers.Count;
                // Each share is rounded up to a whole multiple: 75 split over three equal
                // suppliers is 25 each, which becomes 30 with a multiple of 10.
                if (productionMultiple > 0)
                    quantity = Math.Ceiling(quantity / productionMultiple) * productionMultiple;
                supplier.PlannedQuantity = quantity;
            }
            // The in-house quantity is taken from the unrounded outsourced amount, so the
            // suppliers' rounded quantities together can exceed the part outsourced.
            operation.InHouseQuantity = newMainQuantity - outsourced;
        }

        #endregion

        #region milestones

        /// <summary>The milestone group of an operation line: the operation's item code and line.</summary>
        public string GenerateMilestoneGroupForOperation(string operationItemCode, int row)
        {
            // The group joins the item code and the row with a "#", e.g. "ABC" and 3 give "ABC#3".
            return operationItemCode + "#" + row;
        }

        /// <summary>
        /// Completes the milestone groups of the lines, given from the last line to the first: a
        /// material joins the group of the nearest milestone operation after it, a by- or unfinished
        /// product the group of the nearest milestone operation before it; other lines keep none. A
        /// group is numbered by its operation's line counted from 1 (Row counts from 0), as the form
        /// and the main product's group number it.
        /// </summary>
        public void CompleteMilestoneGroupsNew(List<BxPPSDataSet.BoMOrProdOrderMatrixLineCache> linesLastFirst)
        {
            // The first pass runs from the last line to the first, so current always holds the
            // group of the nearest milestone operation after a line in document order. An
            // operation that is not a milestone gets an empty group but does not reset current, so
            // a material in front of it still joins the next milestone after it. Product rows are
            // left alone in this pass.
            string current = null;
            foreach (BxPPSDataSet.BoMOrProdOrderMatrixLineCache line in linesLastFirst)
            {
                if (line.RowType == BxPPSDataSet.VVBOMRowTypeEnum.Operation)
                {
                    if (line.MilestoneType == BxPPSDataSet.VVMilestoneTypeEnum.Milestone)
                        current = line.MilestoneGroup = GenerateMilestoneGroupForOperation(line.ItemCode, line.Row + 1);
                    else
                        line.MilestoneGroup = "";
                }
                else if (!IsProductRow(line.RowType))
                    line.MilestoneGroup = current ?? "";
            }
            // The second pass runs over the list backwards, which is document order from first to
            // last, so current is the nearest milestone before each line. A product in front of
            // every milestone gets an empty group. Example in document order: material M1,
            // milestone A (Row 1), product P, material M2, milestone B (Row 4); M1 gets "A#2", P
            // gets "A#2", M2 gets "B#5".
            current = null;
            for (int i = linesLastFirst.Count - 1; i >= 0; i--)
            {
                BxPPSDataSet.BoMOrProdOrderMatrixLineCache line = linesLastFirst[i];
                // Only milestone operations change current here; other operations and materials
                // keep the groups the first pass gave them.
                if (line.RowType == BxPPSDataSet.VVBOMRowTypeEnum.Operation && line.MilestoneType == BxPPSDataSet.VVMilestoneTypeEnum.Milestone)
                    current = line.MilestoneGroup;
                else if (IsProductRow(line.RowType))
                    line.MilestoneGroup = current ?? "";
            }
        }

        #endregion

        #region MRP

        /// <summary>
        /// What an MRP plan does to the stock, in inventory units: receipts (purchase, production,
        /// stock, the children a production order gives back, a shortage booked back) add,
        /// requirements (sales, forecasts, materials, minimum levels) take away. The plans hold
        /// inventory units. Every name of the type counts (ToString gives any one of a value's names,
        /// e.g. Plans for SalesOrderProduct).
        /// </summary>
        public void CalculateDeltaQuantity(ref decimal deltaQuantity, decimal quantity, bool isBaseUoM, BxPPSDataSet.VVMRPResourceTypeEnum resourceType, BxPPSDataObjectSet.ItemsObjectRow item)
        {
            // All names that share the value are gathered, aliases included, and lowercased, so
            // the keyword tests below do not depend on which name ToString would give.
            string[] names = Enum.GetNames(typeof(BxPPSDataSet.VVMRPResourceTypeEnum))
                .Where(n => Enum.Parse(typeof(BxPPSDataSet.VVMRPResourceTypeEnum), n).Equals(resourceType)).Select(n => n.ToLowerInvariant()).ToArray();
            // A value counts as a receipt when any of its names contains one of these fragments or
            // equals "po" or "productionorderissue". The exact name "productionorderissue" is a
            // receipt even though it contains "issue".
            bool isPurchase = names.Any(name => name.Contains("purchas") || name == "po" || name.Contains("prapo") || name.Contains("createchild") || name == "productionorderissue");
            // A name containing any of these fragments makes the value a requirement, unless it
            // was already found to be a receipt; receipts win.
            bool isRequirement = names.Any(name => new[] { "sales", "forecast", "material", "component", "issue", "input", "demand", "minim", "consume", "requirement", "sufo", "reservation", "blocker" }
                .Any(k => name.Contains(k))) && !isPurchase;
            // The result replaces the previous deltaQuantity instead of adding to it: a quantity
            // of 5 gives -5 for a requirement and +5 for anything else, including types that match
            // no keyword at all.
            deltaQuantity = (isRequirement ? -1m : 1m) * quantity;
        }

        #endregion
    }
}
