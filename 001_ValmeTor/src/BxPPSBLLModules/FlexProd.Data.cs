// Flexible production (food module): the module's reads and writes of the daily plans, their
// items, bills of materials, shift days and production orders.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using BxDALInterfaces;
using BxLib;
using BxLibCore;
using BxPPSDataSets;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        /// <summary>The daily plans of the days from <paramref name="dateFrom"/> up to (not including) <paramref name="dateTo"/>.</summary>
        public BxPPSDataSet.FPDailyPlansDataTable FPDailyPlans_QueryByDateInterval(BxDBConnectionParams dbParams, DateTime dateFrom, DateTime dateTo, bool orderedByDay)
        {
            BxPPSDataSet.FPDailyPlansDataTable table = new BxPPSDataSet.FPDailyPlansDataTable();
            // Plans are ordered by day, then assembly line, then ordering sequence. Without
            // orderedByDay, null is passed as the ordering.
            string orderBy = orderedByDay ? Q(table.DayColumn) + ", " + Q(table.AssemblyWorkCenterColumn) + ", " + Q(table.OrderingSequenceColumn) : null;
            // Both bounds are cut to their date, so the interval is whole days and half-open: a
            // week from a Monday takes dateFrom on that Monday and dateTo on the next Monday. Any
            // time of day on either bound is dropped.
            return Fill(dbParams, table, Q(table.DayColumn) + " >= @0 AND " + Q(table.DayColumn) + " < @1", orderBy, dateFrom.Date, dateTo.Date);
        }

        /// <summary>The items of every part of the planning results, by item code.</summary>
        public BxDictionary<string, BxPPSDataSet.ItemsRow> GetItemsByItemCodesForPlanningResults(BxDBConnectionParams dbParams, ProductionMaterialPlanningResults planningResults)
        {
            BxDictionary<string, BxPPSDataSet.ItemsRow> items = new BxDictionary<string, BxPPSDataSet.ItemsRow>();
            List<string> codes = planningResults.Parts.Select(p => p.ItemCode).Distinct().ToList();
            // Parts of the same item give one code. With no parts, no query runs and the
            // dictionary stays empty.
            if (codes.Count > 0)
                foreach (BxPPSDataSet.ItemsRow row in ItemsQueryByItemCodes(dbParams, codes))
                    items[row.ItemCodeSBO] = row;
            return items;
        }

        /// <summary>
        /// The values of the user-defined fields <paramref name="fieldNames"/> of the user table's rows
        /// with the given codes, by code.
        /// </summary>
        public BxUserTableCustomRowCollection QueryUserDefinedFieldsForUserTableForCodes(BxDBConnectionParams dbParams, DataTable table, IEnumerable<string> codes, IEnumerable<string> fieldNames)
        {
            BxUserTableCustomRowCollection result = new BxUserTableCustomRowCollection();
            // ToList runs CheckedFieldName on every name at once, so one bad name throws before
            // anything is read, even when the code list is empty.
            List<string> fields = (fieldNames ?? new string[0]).Select(CheckedFieldName).ToList();
            List<string> codeList = (codes ?? new string[0]).ToList();
            // With nothing to select, the empty collection is returned without opening a
            // transaction.
            if (fields.Count == 0 || codeList.Count == 0)
                return result;
            DataTable values;
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                // Field names enter the SQL text only after CheckedFieldName has passed them. The
                // codes go in as the single bound parameter @0 for the IN list.
                string sql = "SELECT [Code], " + string.Join(", ", fields.Select(f => "[" + f + "]")) + " FROM " + Q(table) + " WHERE [Code] IN (" + Bind("@0", new object[] { codeList }, parameters) + ")";
                values = tx.Query(sql, Pairs(parameters));
                // The transaction only reads, and it is committed before the using block disposes
                // it.
                tx.Commit();
            }
            foreach (DataRow row in values.Rows)
            {
                BxUserTableCustomRow custom = new BxUserTableCustomRow();
                // Column 0 is [Code], because it is selected first.
                custom.Code = Convert.ToString(row[0]);
                foreach (string field in fields)
                    custom.FieldsValues[field] = row[field] is DBNull ? null : row[field];
                // A code returned twice keeps its last row.
                result[custom.Code] = custom;
            }
            return result;
        }

        /// <summary>A field name as it goes into SQL text: letters, digits and underscores only.</summary>
        private static string CheckedFieldName(string name)
        {
            // The pattern needs at least one character, so null and empty names throw as well.
            if (name == null || !Regex.IsMatch(name, "^[A-Za-z0-9_]+$"))
                throw new ArgumentException("Invalid field name: " + name);
            return name;
        }

        /// <summary>Writes the user-defined field values of the user table's rows (by their codes).</summary>
        internal void FlexProdSaveCustomFields(BxIADONETTransaction tx, DataTable table, BxUserTableCustomRowCollection customFields)
        {
            // With no collection there are no user-defined fields to write.
            if (customFields == null)
                return;
            // Each field of each row gets one UPDATE in the caller's transaction.
            // FPDailyPlans_SaveWeek calls this after saving the plan rows, so rows added in that
            // save are already in the table when their fields are written.
            foreach (BxUserTableCustomRow row in customFields.Values)
                foreach (KeyValuePair<string, object> field in row.FieldsValues)
                    Execute(tx, "UPDATE " + Q(table) + " SET [" + CheckedFieldName(field.Key) + "] = @0 WHERE [Code] = @1", field.Value, row.Code);
        }

        /// <summary>
        /// Lets FlexProd run several writes in one transaction on the module's connection, as
        /// FPDailyPlans_SaveWeek does with the plan rows and their fields.
        /// </summary>
        internal void FlexProdInTransaction(Action<BxIADONETTransaction> work)
        {
            InTransaction(DBConnectionParams, work);
        }

        /// <summary>
        /// Gives FlexProd the module's Save for a table, inside a transaction it got from
        /// FlexProdInTransaction.
        /// </summary>
        internal static void FlexProdSave(BxIADONETTransaction tx, DataTable table)
        {
            Save(tx, table);
        }

        /// <summary>The items of an item group (all items for group 0 or less).</summary>
        internal BxPPSDataSet.ItemsDataTable FlexProdItemsQueryByGroup(int itemGroup)
        {
            BxPPSDataSet.ItemsDataTable table = new BxPPSDataSet.ItemsDataTable();
            // For itemGroup 0 or less the filter is null, so every item is read. The group is
            // passed as @0 in both cases, and rows come ordered by item code.
            return Fill(DBConnectionParams, table, itemGroup > 0 ? Q(table.ItemsGroupCodeSBOColumn) + " = @0" : null, Q(table.ItemCodeSBOColumn), itemGroup);
        }

        /// <summary>The item lines of the item's bill of materials with their quantity for one piece of the product.</summary>
        internal List<KeyValuePair<string, decimal>> FlexProdBoMLinesPerPiece(string productCode)
        {
            BxPPSDataSet.ProductTrees_LinesDataTable lines = new BxPPSDataSet.ProductTrees_LinesDataTable();
            // Reads only the lines of the product's tree that have the item type or no type, in
            // line order.
            Fill(DBConnectionParams, lines, Q(lines.ParentItemSBOColumn) + " = @0 AND (" + Q(lines.TypeSBOColumn) + " = @1 OR " + Q(lines.TypeSBOColumn) + " IS NULL)", Q(lines.LineNumberSBOColumn),
                productCode, (int)SAPbobsCOM.ProductionItemType.pit_Item);
            List<KeyValuePair<string, decimal>> result = new List<KeyValuePair<string, decimal>>();
            // A product without such lines has no tree quantity to read. AddMaterials treats the
            // empty list as a base material, and GenerateProductionOrdersAndChains makes no order
            // for such a component.
            if (lines.Rows.Count == 0)
                return result;
            BxPPSDataSet.ProductTreesDataTable trees = new BxPPSDataSet.ProductTreesDataTable();
            object treeQuantity = Scalar(DBConnectionParams, "SELECT [Qauntity] FROM " + Q(trees) + " WHERE " + Q(trees.TreeCodeSBOColumn) + " = @0", productCode);
            // A missing or zero tree quantity counts as 1, so the division below never divides by
            // zero.
            decimal perTree = treeQuantity == null || Convert.ToDecimal(treeQuantity) == 0 ? 1 : Convert.ToDecimal(treeQuantity);
            foreach (BxPPSDataSet.ProductTrees_LinesRow line in lines)
                result.Add(new KeyValuePair<string, decimal>(line.ItemCodeSBO, (line.IsQuantitySBONull() ? 0 : line.QuantitySBO) / perTree));
            return result;
        }

        /// <summary>The productive seconds of the shift plan's day (null when the shift plan has no entry for it).</summary>
        internal int? FlexProdShiftPlanDayProductiveSeconds(string shiftPlan, DateTime day)
        {
            BxPPSDataSet.ShiftPlanDayDataTable days = new BxPPSDataSet.ShiftPlanDayDataTable();
            BxPPSDataSet.ShiftDayTypeDataTable types = new BxPPSDataSet.ShiftDayTypeDataTable();
            // Reads the shift plan's entry for the date, with the time of day dropped.
            Fill(DBConnectionParams, days, Q(days.ShiftPlanColumn) + " = @0 AND " + Q(days.DateColumn) + " = @1", null, shiftPlan, day.Date);
            // With no entry the result is null, and PlanDays_IsWorkingDay then falls back to
            // Monday to Friday.
            if (days.Rows.Count == 0)
                return null;
            // Only the day type of the first entry is looked up.
            Fill(DBConnectionParams, types, Q(types.CodeColumn) + " = @0", null, ((BxPPSDataSet.ShiftPlanDayRow)days.Rows[0]).ShiftDayType);
            // An unknown day type, or one without productive time, gives 0, which
            // PlanDays_IsWorkingDay counts as not a working day.
            return types.Rows.Count == 0 || ((BxPPSDataSet.ShiftDayTypeRow)types.Rows[0]).IsTotalProductiveTimeNull() ? 0 : ((BxPPSDataSet.ShiftDayTypeRow)types.Rows[0]).TotalProductiveTime;
        }

        /// <summary>
        /// Fills the given table with its active rows (IsActive true or not set) and returns their
        /// codes in code order. The table needs the columns IsActive and Code.
        /// GetDisplayConfigurationTest reads the assembly lines and teams this way.
        /// </summary>
        internal List<string> FlexProdActiveCodes(DataTable table)
        {
            DataColumn active = table.Columns["IsActive"];
            Fill(DBConnectionParams, table, Q(active) + " = @0 OR " + Q(active) + " IS NULL", Q(table.Columns["Code"]), true);
            return table.Rows.Cast<DataRow>().Select(r => Convert.ToString(r["Code"])).ToList();
        }

        /// <summary>The open (planned or released) production orders with the custom code: doc entry, item, due date, planned quantity.</summary>
        internal List<Tuple<int, string, DateTime, decimal>> FlexProdOpenProductionOrders(string customCode)
        {
            BxPPSDataSet.ProductionOrdersDataTable orders = new BxPPSDataSet.ProductionOrdersDataTable();
            // Open means status P or R, passed as one array for @1. Rows come ordered by doc
            // entry.
            Fill(DBConnectionParams, orders, Q(orders.CustomCodeColumn) + " = @0 AND [Status] IN (@1)", Q(orders.AbsoluteEntrySBOColumn), customCode, new[] { "P", "R" });
            // The due date loses its time, so it compares with the parts' allocated days in
            // GenerateProductionOrdersAndChains and with the day in ValidateDayAfterProdOrderGen.
            return orders.Cast<BxPPSDataSet.ProductionOrdersRow>().Select(o => Tuple.Create(o.AbsoluteEntrySBO, o.ItemNoSBO, o.DueDateSBO.Date, o.PlannedQuantitySBO)).ToList();
        }

        /// <summary>Planned and completed quantity of the production orders (not cancelled) with the custom code, by item and due date.</summary>
        internal Dictionary<Tuple<string, DateTime>, decimal[]> FlexProdProductionOrderQuantities(string customCode)
        {
            BxPPSDataSet.ProductionOrdersDataTable orders = new BxPPSDataSet.ProductionOrdersDataTable();
            // Every status but C is counted, so closed orders still add their planned and
            // completed quantities.
            Fill(DBConnectionParams, orders, Q(orders.CustomCodeColumn) + " = @0 AND [Status] <> @1", null, customCode, "C");
            Dictionary<Tuple<string, DateTime>, decimal[]> result = new Dictionary<Tuple<string, DateTime>, decimal[]>();
            foreach (BxPPSDataSet.ProductionOrdersRow o in orders)
            {
                Tuple<string, DateTime> key = Tuple.Create(o.ItemNoSBO, o.DueDateSBO.Date);
                decimal[] q;
                if (!result.TryGetValue(key, out q))
                    result[key] = q = new decimal[2];
                q[0] += o.PlannedQuantitySBO;
                // Example: two orders of the same item and due day, planned 3 and 2 and completed
                // 1 and 0, give [5, 1]. PlanDays puts these on the first part of that item and
                // day.
                q[1] += o.CompletedQuantitySBO;
            }
            return result;
        }

        /// <summary>Cancels the planned production order, closes the released one (as the cockpit does through the DI API).</summary>
        internal void FlexProdProductionOrderCloseOrCancel(int docEntry)
        {
            // Gets the DI API company object of the connection from the module's transaction
            // cache.
            SAPbobsCOM.Company company = BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(DBConnectionParams);
            SAPbobsCOM.ProductionOrders document = (SAPbobsCOM.ProductionOrders)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
            try
            {
                // An order that is not found gives -1, which takes the error path. A planned order
                // is cancelled; any other order found is set to closed and updated.
                int result = !document.GetByKey(docEntry) ? -1 : document.ProductionOrderStatus == SAPbobsCOM.BoProductionOrderStatusEnum.boposPlanned ? document.Cancel()
                    : UpdateStatus(document, SAPbobsCOM.BoProductionOrderStatusEnum.boposClosed);
                // Any result other than 0 is a DI API error, and the company's last error goes
                // into the exception together with the doc entry.
                if (result != 0)
                {
                    int code;
                    string text;
                    company.GetLastError(out code, out text);
                    throw new Exception(docEntry + ": " + code + " - " + text);
                }
            }
            finally
            {
                // Runs on success and after the throw above, so the document's COM object is
                // released either way.
                if (System.Runtime.InteropServices.Marshal.IsComObject(document))
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(document);
            }
        }

        private static int UpdateStatus(SAPbobsCOM.ProductionOrders document, SAPbobsCOM.BoProductionOrderStatusEnum status)
        {
            // The new status only takes effect through Update, whose DI API result code is
            // returned unchanged.
            document.ProductionOrderStatus = status;
            return document.Update();
        }

        /// <summary>
        /// Adds a planned standard production order through the DI API (its lines from the item's bill
        /// of materials) with the custom code and parent order; returns its doc entry.
        /// </summary>
        internal int FlexProdProductionOrderAdd(string itemCode, decimal quantity, DateTime dueDate, string customCode, int parentDocEntry)
        {
            SAPbobsCOM.Company company = BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(DBConnectionParams);
            SAPbobsCOM.ProductionOrders document = (SAPbobsCOM.ProductionOrders)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
            try
            {
                // This table is used only for the database names of the custom code and parent
                // order columns.
                BxPPSDataSet.ProductionOrdersDataTable orders = new BxPPSDataSet.ProductionOrdersDataTable();
                document.ProductionOrderType = SAPbobsCOM.BoProductionOrderTypeEnum.bopotStandard;
                document.ProductionOrderStatus = SAPbobsCOM.BoProductionOrderStatusEnum.boposPlanned;
                document.ItemNo = itemCode;
                // The DI API takes the quantity as a double.
                document.PlannedQuantity = (double)quantity;
                document.DueDate = dueDate;
                // The order starts on its due day.
                document.StartDate = dueDate;
                document.UserFields.Fields.Item(orders.CustomCodeColumn.DBColumnName()).Value = customCode;
                // Make passes 0 for main products and for components made without a parent order,
                // so in those cases no parent is set.
                if (parentDocEntry > 0)
                    document.UserFields.Fields.Item(orders.ParentProductionOrderColumn.DBColumnName()).Value = parentDocEntry;
                // Add returns 0 on success; any other result throws the company's last error with
                // the item code.
                if (document.Add() != 0)
                {
                    int code;
                    string text;
                    company.GetLastError(out code, out text);
                    throw new Exception(itemCode + ": " + code + " - " + text);
                }
                // The new object key is the added order's doc entry as text. Make counts the order
                // as made when this value is above 0.
                return int.Parse(company.GetNewObjectKey());
            }
            finally
            {
                // The document is released in every case, including when Add failed or the key
                // could not be parsed.
                if (System.Runtime.InteropServices.Marshal.IsComObject(document))
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(document);
            }
        }
    }
}
