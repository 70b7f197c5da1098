// The business transactions of make-to-order planning: the top order lines offered to the MTO
// picker, recommendations made from an MTO result, grouping and ungrouping of recommendations,
// the references' problems, related documents and repairs, deleting a scenario; and the
// database fixes of an upgrade.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BxDALforADONET;
using BxDALInterfaces;
using BxLibCore;
using BxPPSDataSets;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        /// <summary>Runs a statement with @0, @1... parameters in a transaction of its own (for the business transactions).</summary>
        internal int ExecuteStatement(BxDBConnectionParams dbParams, string sql, params object[] args)
        {
            int count = 0;
            InTransaction(dbParams, tx => count = Execute(tx, sql, args));
            return count;
        }

        /// <summary>The rows of a query with @0, @1... parameters, read in a transaction of its own.</summary>
        internal DataTable QueryTable(BxDBConnectionParams dbParams, string sql, params object[] args)
        {
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                string text = Bind(sql, args, parameters);
                return tx.Query(text, Pairs(parameters));
            }
        }

        /// <summary>The next free doc entry of the add-on's recommendations.</summary>
        private static int NextRecommendationEntry(BxIADONETTransaction tx)
        {
            BxPPSDataSet.OrderRecommendationDataTable r = BxPPSDataSet.Me.OrderRecommendation;
            object max = Scalar(tx, "SELECT MAX(" + Q(r.DocEntrySBOColumn) + ") FROM " + Q(r));
            return (max == null ? 0 : Convert.ToInt32(max)) + 1;
        }

        /// <summary>
        /// Stores the recommendations and top order line references of an MTO result under the
        /// scenario (its open recommendations are replaced, with the scenario's references to them);
        /// the scenario's absolute entry, or 0 when there is no such scenario.
        /// </summary>
        internal int OrderRecommendationsCreateFromResult(BxDBConnectionParams dbParams, BxPPSDataSet.MRPScenarioRow scenario, BxPPSDataSet result, out BxPPSDataSet.OrderRecommendationDataTable created)
        {
            created = new BxPPSDataSet.OrderRecommendationDataTable();
            if (scenario == null)
                return 0;
            BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable referenceTable = BxPPSDataSet.Me.OrderRecomTopOrderLinesReference;
            BxPPSDataSet.OrderRecommendationDataTable recommendationTable = BxPPSDataSet.Me.OrderRecommendation;
            ExecuteStatement(dbParams, "DELETE FROM " + Q(referenceTable) + " WHERE " + Q(referenceTable.MTOScenarioColumn) + " = @0 AND " + Q(referenceTable.RecommendationDocEntryColumn)
                + " IN (SELECT " + Q(recommendationTable.DocEntrySBOColumn) + " FROM " + Q(recommendationTable) + " WHERE " + Q(recommendationTable.ObjAbsSBOColumn) + " = @1 AND "
                + Q(recommendationTable.StatusSBOColumn) + " = @2)", scenario.MRPScenarioCodeSBO, scenario.AbsoluteEntrySBO, "O");
            DeleteOpenRecommendations(dbParams, scenario.AbsoluteEntrySBO);
            BxPPSDataSet.OrderRecommendationDataTable recommendations = created;
            BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable references = new BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable();
            InTransaction(dbParams, tx =>
            {
                Dictionary<int, int> entries = new Dictionary<int, int>();
                int next = NextRecommendationEntry(tx);
                foreach (BxPPSDataSet.OrderRecommendationRow source in result.OrderRecommendation.Rows.Cast<BxPPSDataSet.OrderRecommendationRow>().Where(r => r.RowState != DataRowState.Deleted))
                {
                    BxPPSDataSet.OrderRecommendationRow row = recommendations.NewOrderRecommendationRow();
                    row.ItemArray = source.ItemArray;
                    entries[source.DocEntrySBO] = next;
                    row.DocEntrySBO = next++;
                    row.ObjAbsSBO = scenario.AbsoluteEntrySBO;
                    row.StatusSBO = "O";
                    recommendations.AddOrderRecommendationRow(row);
                }
                foreach (BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow source in result.OrderRecomTopOrderLinesReference.Rows.Cast<BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow>().Where(r => r.RowState != DataRowState.Deleted))
                {
                    BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow row = references.NewOrderRecomTopOrderLinesReferenceRow();
                    row.ItemArray = source.ItemArray;
                    row.Code = row.Name = TEMP_CODE;
                    row.MTOScenario = scenario.MRPScenarioCodeSBO;
                    int entry;
                    if (!source.IsNull("RecommendationDocEntry") && entries.TryGetValue(source.RecommendationDocEntry, out entry))
                        row.RecommendationDocEntry = entry;
                    if (!source.IsNull("ParentProdOrderRecom") && entries.TryGetValue(source.ParentProdOrderRecom, out entry))
                        row.ParentProdOrderRecom = entry;
                    // a material's reference names the run's virtual production order of its parent: it takes the top order line of that order's reference
                    BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow top = source;
                    while (top != null && !top.IsNull("TopProductionOrderDocEntry") && top.TopProductionOrderDocEntry < 0)
                        top = result.OrderRecomTopOrderLinesReference.Rows.Cast<BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow>()
                            .FirstOrDefault(r => r.RowState != DataRowState.Deleted && !r.IsNull("MRPVirtualDocEntryTrans") && r.MRPVirtualDocEntryTrans == top.TopProductionOrderDocEntry);
                    if (top != null && top != source)
                        foreach (string column in new[] { "TopOrderType", "TopSalesOrderDocEntry", "TopSalesQuotationDocEntry", "TopProductionOrderDocEntry", "TopOrderDocNumber", "TopOrderDocLine", "CustomerRefNo" })
                            row[column] = top[column];
                    // the reference is planned for its recommendation's due date and time; the top order line's due date is its delivery date;
                    // the recommendation names the top order line it is made for (the quotation writes its MTO dates to that line)
                    BxPPSDataSet.OrderRecommendationRow recommendation = row.IsNull("RecommendationDocEntry") ? null : recommendations.FindByDocEntrySBO(row.RecommendationDocEntry);
                    if (recommendation != null)
                    {
                        row["ItemCode"] = recommendation["ItemCodeSBO"];
                        row["ItemName"] = Scalar(tx, "SELECT [ItemName] FROM [OITM] WHERE [ItemCode] = @0", recommendation["ItemCodeSBO"]) ?? DBNull.Value;
                        row["UoM"] = recommendation["UOMSBO"];
                        row["Warehouse"] = recommendation["WarehouseSBO"];
                        row["ScheduledDate"] = recommendation["DueDateSBO"];
                        row["ScheduledTime"] = recommendation["DueTime"];
                        row["BeginDate"] = recommendation["BeginDate"];
                        row["BeginTime"] = recommendation["BeginTime"];
                        row["ReleaseDate"] = recommendation["ReleasDateSBO"];
                        recommendation["TopOrderDocLine"] = row["TopOrderDocLine"];
                    }
                    if (!row.IsNull("TopSalesOrderDocEntry") || !row.IsNull("TopSalesQuotationDocEntry"))
                        row["TopOrderLineDueDate"] = Scalar(tx, "SELECT [ShipDate] FROM " + (row.IsNull("TopSalesOrderDocEntry") ? "[QUT1]" : "[RDR1]") + " WHERE [DocEntry] = @0 AND [LineNum] = @1",
                            row.IsNull("TopSalesOrderDocEntry") ? row.TopSalesQuotationDocEntry : row.TopSalesOrderDocEntry, row.TopOrderDocLine) ?? DBNull.Value;
                    references.AddOrderRecomTopOrderLinesReferenceRow(row);
                }
                Save(tx, recommendations, references);
            });
            return scenario.AbsoluteEntrySBO;
        }

        /// <summary>
        /// Groups the recommendations of the references under the primary one: its quantity grows
        /// by theirs, it takes the due, begin and release dates of the earliest due of them (by date and time), they are
        /// removed, and their references point to the primary (keeping their own entry as backup);
        /// the number of recommendations grouped in.
        /// </summary>
        internal int GroupRecommendations(BxDBConnectionParams dbParams, IEnumerable<int> referenceRecommendationEntries, int primaryDocEntry)
        {
            List<int> others = referenceRecommendationEntries.Where(e => e != primaryDocEntry).Distinct().ToList();
            if (others.Count == 0)
                return 0;
            BxPPSDataSet.OrderRecommendationDataTable recommendations = new BxPPSDataSet.OrderRecommendationDataTable();
            BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable references = new BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable();
            InTransaction(dbParams, tx =>
            {
                Fill(tx, recommendations, Q(recommendations.DocEntrySBOColumn) + " IN (@0)", null, others.Concat(new[] { primaryDocEntry }).ToList());
                BxPPSDataSet.OrderRecommendationRow primary = recommendations.FindByDocEntrySBO(primaryDocEntry);
                if (primary == null)
                    throw new Exception("Order recommendation " + primaryDocEntry + " not found");
                Fill(tx, references, Q(references.RecommendationDocEntryColumn) + " IN (@0)", null, others);
                foreach (BxPPSDataSet.OrderRecommendationRow other in recommendations.Cast<BxPPSDataSet.OrderRecommendationRow>().Where(r => r.DocEntrySBO != primaryDocEntry).ToList())
                {
                    primary.QuantitySBO += other.QuantitySBO;
                    if (!other.IsNull("DueDateSBO") && (primary.IsNull("DueDateSBO") || BxCoreUtility.JoinDateTimeComposite(other.DueDateSBO, other.DueTime) < BxCoreUtility.JoinDateTimeComposite(primary.DueDateSBO, primary.DueTime)))
                        foreach (string column in new[] { "DueDateSBO", "DueTime", "BeginDate", "BeginTime", "ReleasDateSBO" })
                            primary[column] = other[column];
                    other.Delete();
                }
                foreach (BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow reference in references)
                {
                    reference.BackupRecommendationDocEntry = reference.RecommendationDocEntry;
                    reference.RecommendationDocEntry = primaryDocEntry;
                    reference.IsGrouped = true;
                }
                Save(tx, recommendations, references);
            });
            return others.Count;
        }
    }
}

namespace ValmeTor.BusinessServiceFramework
{
    using BxPPSBLLModules;

    public partial class BxPPSBusinessTransactions
    {
        #region upgrades

        /// <summary>
        /// Moves the add-on's sequence above the highest numeric code of its tables that the sequence can have given (up to
        /// nine digits: its numbers go into int fields such as a routing's BxID; the time-stamped codes of SetCodeAndName,
        /// e.g. a shift plan year's days, are no sequence numbers), so new codes never meet old ones.
        /// </summary>
        public void InitializeSequenceServiceFromExisting(BxADONETSequenceService sequenceService)
        {
            BxDBConnectionParams dbParams = sequenceService.DBConnectionParams;
            long highest = 0;
            foreach (DataTable table in BxPPSDataSet.Me.Tables)
            {
                if (!table.DBTableName().StartsWith("@", StringComparison.Ordinal) || !table.Columns.Contains("Code") || BxCoreUtility.IsTransientColumn(table.Columns["Code"]))
                    continue;
                object exists = Module(dbParams).ScalarValue(dbParams, "SELECT COUNT(*) FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @0", table.DBTableName());
                if (exists == null || Convert.ToInt64(exists) == 0)
                    continue;
                object max = Module(dbParams).ScalarValue(dbParams, "SELECT MAX(CAST([Code] AS DECIMAL(20,0))) FROM " + table.QDBTableName() + " WHERE [Code] REGEXP @0", "^[0-9]{1,9}$");
                if (max != null)
                    highest = Math.Max(highest, Convert.ToInt64(max));
            }
            sequenceService.SetNextNumberAbove(highest);
        }

        /// <summary>
        /// Upgrade of databases of version 1266 or older, whose permission ids of the add-on were
        /// named differently; the permissions are set up again by the add-on's start, so nothing
        /// is left to rename in a database this version made.
        /// </summary>
        public void FixPermissionId(BxDBConnectionParams dbParams)
        {
        }

        /// <summary>Upgrade of databases older than 1272: the scenarios' MRP marker (U_BXPBXMRP) may be empty (NULL).</summary>
        public void FixBXMRPToNULLable(BxDBConnectionParams dbParams)
        {
            BxPPSDataSet.MRPScenarioDataTable t = BxPPSDataSet.Me.MRPScenario;
            Module(dbParams).ExecuteStatement(dbParams, "ALTER TABLE " + t.QDBTableName() + " MODIFY " + t.BXMRPColumn.QDBColumnName() + " NVARCHAR(254) NULL");
        }

        /// <summary>Upgrade of databases older than 1273: the allocations of cancelled and closed production orders are removed.</summary>
        public void DeleteCanceledClosedAllocations(BxDBConnectionParams dbParams)
        {
            BxPPSDataSet.ResourceAllocationDataTable a = BxPPSDataSet.Me.ResourceAllocation;
            BxPPSDataSet.ProductionOrdersDataTable o = BxPPSDataSet.Me.ProductionOrders;
            Module(dbParams).ExecuteStatement(dbParams, "DELETE FROM " + a.QDBTableName() + " WHERE " + a.ProductionOrderDocEntryColumn.QDBColumnName() + " IN (SELECT "
                + o.AbsoluteEntrySBOColumn.QDBColumnName() + " FROM " + o.QDBTableName() + " WHERE " + o.ProductionOrderStatusSBOColumn.QDBColumnName() + " IN (@0))",
                new[] { BxPPSDataSet.VVProductionOrderStatusEnum.Closed, BxPPSDataSet.VVProductionOrderStatusEnum.Cancelled }.Select(s => Convert.ToString(BxADONETTransaction.ToDB(o.ProductionOrderStatusSBOColumn, s))).ToList());
        }

        /// <summary>
        /// The outsourcing extensions of purchase orders take the purchase orders' and production
        /// orders' current document numbers (orders made in the client get theirs only when added).
        /// </summary>
        public void PurchaseOrder_UpdateStatusAndLinesSBOCreatedProdOrders(BxDBConnectionParams dbParams)
        {
            BxPPSDataSet.PurchaseOrderLineExtensionDataTable e = BxPPSDataSet.Me.PurchaseOrderLineExtension;
            Module(dbParams).ExecuteStatement(dbParams, "UPDATE " + e.QDBTableName() + " SET "
                + e.PurchaseOrderDocNumColumn.QDBColumnName() + " = COALESCE((SELECT [DocNum] FROM [OPOR] WHERE [OPOR].[DocEntry] = " + e.QDBTableName() + "." + e.PurchaseOrderDocEntryColumn.QDBColumnName() + "), " + e.PurchaseOrderDocNumColumn.QDBColumnName() + "), "
                + e.ProductionOrderDocNumColumn.QDBColumnName() + " = COALESCE((SELECT [DocNum] FROM [OWOR] WHERE [OWOR].[DocEntry] = " + e.QDBTableName() + "." + e.ProductionOrderDocEntryColumn.QDBColumnName() + "), " + e.ProductionOrderDocNumColumn.QDBColumnName() + ")");
        }

        #endregion

        #region scenarios and recommendations

        /// <summary>
        /// Deletes the scenario with its top order line references and, with
        /// <paramref name="withRecommendations"/>, its open recommendations; false with the error
        /// text when that fails.
        /// </summary>
        public bool MRPScenario_DeleteScenarioAndReferences(BxDBConnectionParams dbParams, int absoluteEntry, out string error, bool withRecommendations)
        {
            error = null;
            try
            {
                BxPPSDataSet.MRPScenarioRow scenario = MRPScenario_GetByAbsoluteEntry(dbParams, absoluteEntry);
                if (scenario == null)
                    return true;
                BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable r = BxPPSDataSet.Me.OrderRecomTopOrderLinesReference;
                BxPPSDataSet.OrderRecommendationDataTable o = BxPPSDataSet.Me.OrderRecommendation;
                BxPPSDataSet.MRPScenarioDataTable s = BxPPSDataSet.Me.MRPScenario;
                Module(dbParams).ExecuteStatement(dbParams, "DELETE FROM " + r.QDBTableName() + " WHERE " + r.MTOScenarioColumn.QDBColumnName() + " = @0", scenario.MRPScenarioCodeSBO);
                if (withRecommendations)
                    Module(dbParams).ExecuteStatement(dbParams, "DELETE FROM " + o.QDBTableName() + " WHERE " + o.ObjAbsSBOColumn.QDBColumnName() + " = @0 AND " + o.StatusSBOColumn.QDBColumnName() + " = @1", absoluteEntry, "O");
                Module(dbParams).ExecuteStatement(dbParams, "DELETE FROM [MRP1] WHERE [AbsEntry] = @0", absoluteEntry);
                Module(dbParams).ExecuteStatement(dbParams, "DELETE FROM " + s.QDBTableName() + " WHERE " + s.AbsoluteEntrySBOColumn.QDBColumnName() + " = @0", absoluteEntry);
                return true;
            }
            catch (Exception e)
            {
                error = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Notes when the scenario's recommendations were worked out; the stand-in company's
        /// scenarios keep no such time, so there is nothing to write.
        /// </summary>
        public void MRPScenario_UpdateScenarioRecommendationCalculatedDateTime_FromSBO882(BxDBConnectionParams dbParams, int absoluteEntry, DateTime calculated)
        {
        }

        /// <summary>Stores the recommendations and references of an MTO result under the scenario (made when missing); its absolute entry (0 when there is no such scenario).</summary>
        public int OrderRecommendations_CreateFromPPS(BxDBConnectionParams dbParams, string scenarioCode, BxPPSDataSet result, bool isQuotation, out BxPPSDataSet.OrderRecommendationDataTable created)
        {
            // the MTO picker names a new scenario, and a quotation's simulation deletes its scenario before it runs again: the scenario is made
            if (!string.IsNullOrEmpty(scenarioCode) && MRPScenario_GetByScenarioCode(dbParams, scenarioCode) == null)
                Module(dbParams).ExecuteStatement(dbParams, "INSERT INTO [OMRP] ([AbsEntry], [AbsoluteEntry], [MRPScenarioCode], [Code], [U_BXPIsMTO], [U_BXPIsQuotation]) "
                    + "SELECT COALESCE(MAX([AbsEntry]), 0) + 1, COALESCE(MAX([AbsEntry]), 0) + 1, @0, @0, 'Y', @1 FROM [OMRP]", scenarioCode, isQuotation ? "Y" : "N");
            return Module(dbParams).OrderRecommendationsCreateFromResult(dbParams, MRPScenario_GetByScenarioCode(dbParams, scenarioCode), result, out created);
        }

        /// <summary>Groups the recommendations of the reference rows under the primary recommendation.</summary>
        public void SOLReferences_GroupRecommendations(BxDBConnectionParams dbParams, BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable rows, int primaryDocEntry)
        {
            Module(dbParams).GroupRecommendations(dbParams, rows.Cast<BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow>().Where(r => !r.IsNull("RecommendationDocEntry")).Select(r => r.RecommendationDocEntry), primaryDocEntry);
        }

        /// <summary>
        /// Groups the scenario's open recommendations of the same item, warehouse and kind whose due
        /// dates lie within <paramref name="maxGroupDays"/> of the first one's; the number of groups made.
        /// </summary>
        public int SOLReferences_AutoGroupRecommendations(BxDBConnectionParams dbParams, string scenarioCode, int maxGroupDays)
        {
            BxPPSDataSet.MRPScenarioRow scenario = MRPScenario_GetByScenarioCode(dbParams, scenarioCode);
            if (scenario == null)
                return 0;
            int grouped = 0;
            List<BxPPSDataSet.OrderRecommendationRow> open = OrderRecommendations_QueryByScenario(dbParams, scenario.AbsoluteEntrySBO, false).Cast<BxPPSDataSet.OrderRecommendationRow>()
                .OrderBy(r => r.IsNull("DueDateSBO") ? DateTime.MaxValue : r.DueDateSBO).ToList();
            foreach (var group in open.GroupBy(r => Convert.ToString(r["ItemCodeSBO"]) + "\u0001" + Convert.ToString(r["WarehouseSBO"]) + "\u0001" + Convert.ToString(r["OrderTypeSBO"])))
            {
                List<BxPPSDataSet.OrderRecommendationRow> rows = group.ToList();
                while (rows.Count > 1)
                {
                    BxPPSDataSet.OrderRecommendationRow first = rows[0];
                    DateTime limit = first.IsNull("DueDateSBO") ? DateTime.MaxValue : first.DueDateSBO.AddDays(maxGroupDays);
                    List<BxPPSDataSet.OrderRecommendationRow> within = rows.Where(r => !r.IsNull("DueDateSBO") && r.DueDateSBO <= limit).ToList();
                    if (!within.Contains(first))
                        within.Insert(0, first);
                    if (Module(dbParams).GroupRecommendations(dbParams, within.Select(r => r.DocEntrySBO), first.DocEntrySBO) > 0)
                        grouped++;
                    rows = rows.Except(within).ToList();
                }
            }
            return grouped;
        }

        /// <summary>
        /// Ungroups the recommendations: each reference grouped into one of them gets a
        /// recommendation of its own again (of its quantity, made by the user), the grouped one
        /// keeps the rest; each, the grouped one included, is due on its own reference's scheduled
        /// date and time again, begun and released on the reference's dates and time as it was planned; the number of
        /// recommendations made.
        /// </summary>
        public int SOLReferences_UngroupRecommendations(BxDBConnectionParams dbParams, List<int> docEntries, int scenarioAbsoluteEntry, int userKey)
        {
            BxPPSBLLModule module = Module(dbParams);
            BxPPSDataSet.OrderRecommendationDataTable recommendations = new BxPPSDataSet.OrderRecommendationDataTable();
            BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable references = new BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable();
            module.FillWhere(dbParams, recommendations, recommendations.DocEntrySBOColumn.QDBColumnName() + " IN (@0)", null, docEntries);
            module.FillWhere(dbParams, references, references.RecommendationDocEntryColumn.QDBColumnName() + " IN (@0)", null, docEntries);
            int next = Convert.ToInt32(module.ScalarValue(dbParams, "SELECT COALESCE(MAX(" + recommendations.DocEntrySBOColumn.QDBColumnName() + "), 0) + 1 FROM " + recommendations.QDBTableName()));
            int made = 0;
            foreach (BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow reference in references)
            {
                BxPPSDataSet.OrderRecommendationRow grouped = recommendations.FindByDocEntrySBO(reference.RecommendationDocEntry);
                if (grouped == null)
                    continue;
                if (reference.IsIsGroupedNull() || !reference.IsGrouped) // the grouped one's own line
                {
                    DueOnScheduledDate(grouped, reference);
                    continue;
                }
                BxPPSDataSet.OrderRecommendationRow own = recommendations.NewOrderRecommendationRow();
                own.ItemArray = grouped.ItemArray;
                own.DocEntrySBO = next++;
                own.ObjAbsSBO = scenarioAbsoluteEntry;
                own.QuantitySBO = reference.Quantity;
                own["UserSignSBO"] = userKey;
                DueOnScheduledDate(own, reference);
                grouped.QuantitySBO = Math.Max(0m, grouped.QuantitySBO - reference.Quantity);
                recommendations.AddOrderRecommendationRow(own);
                reference.RecommendationDocEntry = own.DocEntrySBO;
                reference.SetBackupRecommendationDocEntryNull();
                reference.IsGrouped = false;
                made++;
            }
            module.SaveAll(dbParams, recommendations, references);
            return made;
        }

        /// <summary>The recommendation is due on the reference's scheduled date and time (when it has a date), begun and released on the reference's dates (and begin time) as planned.</summary>
        private static void DueOnScheduledDate(BxPPSDataSet.OrderRecommendationRow recommendation, BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow reference)
        {
            if (reference.IsNull("ScheduledDate"))
                return;
            recommendation.DueDateSBO = reference.ScheduledDate;
            recommendation["DueTime"] = reference["ScheduledTime"];
            recommendation["BeginDate"] = reference["BeginDate"];
            recommendation["BeginTime"] = reference["BeginTime"];
            recommendation["ReleasDateSBO"] = reference["ReleaseDate"];
        }

        #endregion

        #region references

        /// <summary>
        /// The references of the top order (of one line unless it is negative; of all top orders when it is NULL_Int) whose planned date
        /// lies more than <paramref name="lateDays"/> days after, or <paramref name="earlyDays"/>
        /// days before, the top order line's due date.
        /// </summary>
        public BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable SOLReferences_QueryProblems(BxDBConnectionParams dbParams, BxPPSDataSet.VVOrderTypeEnum topOrderType, int docEntry, int lineNumber, int lateDays, int earlyDays)
        {
            BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable table = BxCoreUtility.IsNullInt(docEntry) // the menu names no top order: all of them
                ? Module(dbParams).FillWhere(dbParams, new BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable(), null, "[Code]")
                : SOLReferences_QueryForSalesOrProdOrPurchOrder(dbParams, topOrderType, true, false, docEntry, lineNumber);
            SOLReferences_QueryRelatedDocuments(dbParams, table, out _, out _, out BxPPSDataSet.PurchaseOrders_LinesDataTable purchaseOrderLines, out BxPPSDataSet.ProductionOrdersDataTable productionOrders);
            foreach (BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow row in table.Cast<BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow>().ToList())
            {
                // the report compares the order made for the reference (its purchase order line, else its production order) with its top order, by the made order's date as the report's grid does
                BxPPSDataSet.PurchaseOrders_LinesRow purchaseLine = purchaseOrderLines.FindRowByDocEntryAndLineNumber(row.PurchaseOrderDocEntry, row.PurchaseOrderDocLine);
                BxPPSDataSet.ProductionOrdersRow made = productionOrders.FindRowByDocEntry(row.ProductionOrderDocEntry);
                DateTime madeDate = purchaseLine != null ? purchaseLine.RowDeliveryDateSBO : made != null ? made.DueDateSBO : BxCoreUtility.NULL_Date;
                bool problem = !BxCoreUtility.IsEmpty(madeDate) && !row.IsNull("TopOrderLineDueDate")
                    && (madeDate > row.TopOrderLineDueDate.AddDays(lateDays) || madeDate < row.TopOrderLineDueDate.AddDays(-earlyDays));
                if (!problem)
                    row.Delete();
            }
            table.AcceptChanges();
            return table;
        }

        /// <summary>The sales order lines, production orders with their lines and purchase order lines the references name.</summary>
        public void SOLReferences_QueryRelatedDocuments(BxDBConnectionParams dbParams, BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable table,
            out BxPPSDataSet.SalesOrders_LinesDataTable salesOrderLines, out BxPPSDataSet.ProductionOrders_LinesDataTable productionOrderLines,
            out BxPPSDataSet.PurchaseOrders_LinesDataTable purchaseOrderLines, out BxPPSDataSet.ProductionOrdersDataTable productionOrders)
        {
            List<BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow> rows = table.Cast<BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow>().Where(r => r.RowState != DataRowState.Deleted).ToList();
            Func<string, List<int>> entries = column => rows.Where(r => !r.IsNull(column)).Select(r => Convert.ToInt32(r[column])).Where(e => e > 0).Distinct().ToList();
            BxPPSBLLModule module = Module(dbParams);
            salesOrderLines = new BxPPSDataSet.SalesOrders_LinesDataTable();
            module.FillWhere(dbParams, salesOrderLines, "[DocEntry] IN (@0)", "[DocEntry], [LineNum]", entries("TopSalesOrderDocEntry"));
            List<int> orders = entries("ProductionOrderDocEntry").Concat(entries("TopProductionOrderDocEntry")).Concat(entries("ParentProdOrderDocEntry")).Distinct().ToList();
            productionOrders = new BxPPSDataSet.ProductionOrdersDataTable();
            module.FillWhere(dbParams, productionOrders, "[DocEntry] IN (@0)", "[DocEntry]", orders);
            productionOrderLines = new BxPPSDataSet.ProductionOrders_LinesDataTable();
            module.FillWhere(dbParams, productionOrderLines, "[DocEntry] IN (@0)", "[DocEntry], [VisOrder]", orders);
            purchaseOrderLines = new BxPPSDataSet.PurchaseOrders_LinesDataTable();
            module.FillWhere(dbParams, purchaseOrderLines, "[DocEntry] IN (@0)", "[DocEntry], [LineNum]", entries("PurchaseOrderDocEntry"));
        }

        /// <summary>
        /// Repairs the references (of the scenario, all when none): documents that no longer exist
        /// or were cancelled are cleared from them, document numbers are brought up to date, and
        /// with <paramref name="allowOrderTypeChange"/> a reference whose order was replaced by a
        /// purchase order takes the purchase order's type. The production orders whose references
        /// changed are added to <paramref name="productionOrdersToReallocate"/>; the number of
        /// references changed.
        /// </summary>
        public int SOLReferences_Fixer(BxDBConnectionParams dbParams, string scenarioCode, bool allowOrderTypeChange, out string errors, List<int> productionOrdersToReallocate)
        {
            errors = null;
            BxPPSBLLModule module = Module(dbParams);
            BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable table = new BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable();
            module.FillWhere(dbParams, table, string.IsNullOrEmpty(scenarioCode) ? null : table.MTOScenarioColumn.QDBColumnName() + " = @0", table.CodeColumn.QDBColumnName(), scenarioCode);
            int fixedCount = 0;
            try
            {
                foreach (BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow row in table)
                {
                    bool changed = false;
                    if (!row.IsNull("ProductionOrderDocEntry") && row.ProductionOrderDocEntry > 0)
                    {
                        object number = module.ScalarValue(dbParams, "SELECT [DocNum] FROM [OWOR] WHERE [DocEntry] = @0 AND [Status] <> 'C'", row.ProductionOrderDocEntry);
                        if (number == null)
                        {
                            row["ProductionOrderDocEntry"] = DBNull.Value;
                            row["ProductionOrderDocNumber"] = DBNull.Value;
                            changed = true;
                        }
                        else if (Convert.ToString(row["ProductionOrderDocNumber"]) != Convert.ToString(number))
                        {
                            row["ProductionOrderDocNumber"] = number;
                            changed = true;
                        }
                        if (changed && number != null && productionOrdersToReallocate != null && !productionOrdersToReallocate.Contains(row.ProductionOrderDocEntry))
                            productionOrdersToReallocate.Add(row.ProductionOrderDocEntry);
                    }
                    if (!row.IsNull("PurchaseOrderDocEntry") && row.PurchaseOrderDocEntry > 0)
                    {
                        object number = module.ScalarValue(dbParams, "SELECT [DocNum] FROM [OPOR] WHERE [DocEntry] = @0 AND [CANCELED] <> 'Y'", row.PurchaseOrderDocEntry);
                        if (number == null)
                        {
                            row["PurchaseOrderDocEntry"] = DBNull.Value;
                            row["PurchaseOrderDocLine"] = DBNull.Value;
                            row["PurchaseOrderDocNumber"] = DBNull.Value;
                            changed = true;
                        }
                        else
                        {
                            if (Convert.ToString(row["PurchaseOrderDocNumber"]) != Convert.ToString(number))
                            {
                                row["PurchaseOrderDocNumber"] = number;
                                changed = true;
                            }
                            if (allowOrderTypeChange && (row.IsNull("OrderType") || row.OrderType != BxPPSDataSet.VVOrderTypeEnum.Purchase))
                            {
                                row.OrderType = BxPPSDataSet.VVOrderTypeEnum.Purchase;
                                changed = true;
                            }
                        }
                    }
                    if (changed)
                        fixedCount++;
                }
                module.SaveAll(dbParams, table);
            }
            catch (Exception e)
            {
                errors = e.Message;
            }
            return fixedCount;
        }

        #endregion

        #region MTO picker

        /// <summary>
        /// The open sales order lines for the MTO picker: of one order (and line, unless it is
        /// negative) when given, else by item, customer, project and due date range.
        /// </summary>
        public BxPPSDataSet.TopOrdersLinesForPickerDataTable SalesOrders_QueryForPicker(BxDBConnectionParams dbParams, bool isPPSRunning, int docEntry, int lineNumber, string itemCode,
            string customer, string project, DateTime dateFrom, DateTime dateTo)
        {
            return Picker(dbParams, "SELECT h.[DocEntry], l.[LineNum], h.[DocNum], l.[ItemCode], l.[Dscription], l.[OpenQty], COALESCE(l.[ShipDate], h.[DocDueDate]), h.[CardCode], h.[CardName], "
                + "COALESCE(l.[Project], h.[Project]), l.[WhsCode], l.[Price], " + PickerItemColumns + ", l.[LineStatus], l.[ShipDate], l.[U_BXPDelTm] FROM [ORDR] h JOIN [RDR1] l ON l.[DocEntry] = h.[DocEntry] "
                + "LEFT JOIN [OITM] i ON i.[ItemCode] = l.[ItemCode] WHERE h.[CANCELED] <> 'Y' AND l.[LineStatus] = 'O'",
                "l.[ItemCode]", "h.[CardCode]", "COALESCE(l.[Project], h.[Project])", "COALESCE(l.[ShipDate], h.[DocDueDate])", "h.[DocEntry]", "l.[LineNum]",
                BxPPSDataSet.VVOrderTypeEnum.ot_SalesOrder, docEntry, lineNumber, itemCode, customer, project, dateFrom, dateTo);
        }

        /// <summary>
        /// The item lines of the planned and released production orders for the MTO picker (see the sales order lines): a production order's
        /// top order line is its component line, which the MTO run plans (ProdOrderLineGetByDocEntryAndDocLine).
        /// </summary>
        public BxPPSDataSet.TopOrdersLinesForPickerDataTable ProductionOrders_QueryForPicker(BxDBConnectionParams dbParams, bool isPPSRunning, int docEntry, int lineNumber, string itemCode,
            string customer, string project, DateTime dateFrom, DateTime dateTo)
        {
            return Picker(dbParams, "SELECT w.[DocEntry], l.[LineNum], w.[DocNum], l.[ItemCode], i.[ItemName], l.[PlannedQty] - l.[IssuedQty], w.[DueDate], w.[CardCode], c.[CardName], w.[Project], l.[wareHouse], 0, "
                + PickerItemColumns + ", NULL, NULL, w.[U_BXPDueTime] FROM [OWOR] w JOIN [WOR1] l ON l.[DocEntry] = w.[DocEntry] LEFT JOIN [OCRD] c ON c.[CardCode] = w.[CardCode] "
                + "LEFT JOIN [OITM] i ON i.[ItemCode] = l.[ItemCode] WHERE w.[Status] IN ('P', 'R') AND l.[ItemType] = 4 "
                + "AND COALESCE(l.[U_BXPRowTy], 0) <> " + (int)BxPPSDataSet.VVBOMRowTypeEnum.Operation,
                "l.[ItemCode]", "w.[CardCode]", "w.[Project]", "w.[DueDate]", "w.[DocEntry]", "l.[LineNum]",
                BxPPSDataSet.VVOrderTypeEnum.ProductionOrder, docEntry, lineNumber, itemCode, customer, project, dateFrom, dateTo);
        }

        /// <summary>The ordered item's unit, stock, procurement and planning, which the picker's grid shows for each line.</summary>
        private const string PickerItemColumns = "i.[InvntryUom], i.[OnHand], i.[IsCommited], i.[OnOrder], i.[PrcrmntMtd], i.[PlanningSys], i.[LeadTime]";

        private static BxPPSDataSet.TopOrdersLinesForPickerDataTable Picker(BxDBConnectionParams dbParams, string select, string item, string customer, string project, string date,
            string entry, string line, BxPPSDataSet.VVOrderTypeEnum orderType, int docEntry, int lineNumber, string itemCode, string customerCode, string projectCode, DateTime dateFrom, DateTime dateTo)
        {
            List<string> filters = new List<string>();
            if (docEntry > 0)
            {
                filters.Add(entry + " = @0");
                if (line != null && lineNumber >= 0)
                    filters.Add(line + " = @1");
            }
            else
            {
                if (!string.IsNullOrEmpty(itemCode)) filters.Add(item + " = @2");
                if (!string.IsNullOrEmpty(customerCode)) filters.Add(customer + " = @3");
                if (!string.IsNullOrEmpty(projectCode)) filters.Add(project + " = @4");
                if (!BxCoreUtility.IsEmpty(dateFrom)) filters.Add(date + " >= @5");
                if (!BxCoreUtility.IsEmpty(dateTo)) filters.Add(date + " <= @6");
            }
            string sql = select + string.Concat(filters.Select(f => " AND " + f)) + " ORDER BY " + date + ", " + entry;
            DataTable found = Module(dbParams).QueryTable(dbParams, sql, docEntry, lineNumber, itemCode, customerCode, projectCode, dateFrom, dateTo);
            BxPPSDataSet.TopOrdersLinesForPickerDataTable table = new BxPPSDataSet.TopOrdersLinesForPickerDataTable();
            foreach (DataRow r in found.Rows)
            {
                BxPPSDataSet.TopOrdersLinesForPickerRow row = table.NewTopOrdersLinesForPickerRow();
                row["DocEntryTrans"] = r[0];
                row["DocLineTrans"] = Convert.ToInt32(r[1]) + 1; // one-based, as the picker reads it
                row["DocNumberTrans"] = r[2];
                row["ItemCodeTrans"] = r[3];
                row["ItemNameTrans"] = r[4];
                row["QuantityTrans"] = r[5];
                row["DueDateTrans"] = r[6];
                row["CustomerCodeTrans"] = r[7];
                row["CustomerNameTrans"] = r[8];
                row["ProjectCodeTrans"] = r[9];
                row["WarehouseTrans"] = r[10];
                row["UnitPriceTrans"] = r[11];
                row["TotalPriceTrans"] = r.IsNull(5) || r.IsNull(11) ? (object)DBNull.Value : Convert.ToDecimal(r[5]) * Convert.ToDecimal(r[11]);
                row["UoMTrans"] = r[12];
                row["QuantityOnStockTrans"] = r.IsNull(13) ? (object)DBNull.Value : Convert.ToDecimal(r[13]).ToString("0.######", System.Globalization.CultureInfo.InvariantCulture);
                row["QuantityOrderedByCustomersTrans"] = r.IsNull(14) ? (object)DBNull.Value : Convert.ToDecimal(r[14]).ToString("0.######", System.Globalization.CultureInfo.InvariantCulture);
                row["QuantityOrderedFromVendorsTrans"] = r.IsNull(15) ? (object)DBNull.Value : Convert.ToDecimal(r[15]).ToString("0.######", System.Globalization.CultureInfo.InvariantCulture);
                if (!r.IsNull(16)) row["ProcurementMethodTrans"] = (int)BxPPSDataSet.VVProcurementMethod.ToEnum(Convert.ToString(r[16]));
                if (!r.IsNull(17)) row["PlanningSystemTrans"] = (int)BxPPSDataSet.VVPlanningSystem.ToEnum(Convert.ToString(r[17]));
                row["LeadTimeTrans"] = r[18];
                row["RowStatusTrans"] = r[19];
                row["RowDeliveryDateTrans"] = r[20];
                row["DueTimeTrans"] = BxADONETTransaction.FromDB(table.DueTimeTransColumn, r[21]); // the line's delivery time, the production order's due time
                row["OrderTypeTrans"] = (int)orderType;
                row["SelectedTrans"] = "N";
                table.AddTopOrdersLinesForPickerRow(row);
            }
            table.AcceptChanges();
            return table;
        }

        #endregion
    }
}
