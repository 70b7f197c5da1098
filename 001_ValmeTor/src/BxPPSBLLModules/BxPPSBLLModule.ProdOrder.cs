// Production orders, their lines (materials, products and operation lines) and the operations
// with their resource requirements and suppliers.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BxDALInterfaces;
using BxLibCore;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        #region production orders

        /// <summary>
        /// Copies each row of the filled order table into a new object list through
        /// LoadFromDataTableWithAllProperties; the overload below does the same for order lines.
        /// </summary>
        private static BxPPSDataObjectSet.ProductionOrdersObjectList ToObjects(BxPPSDataSet.ProductionOrdersDataTable table)
        {
            BxPPSDataObjectSet.ProductionOrdersObjectList list = new BxPPSDataObjectSet.ProductionOrdersObjectList();
            list.LoadFromDataTableWithAllProperties(table);
            return list;
        }

        private static BxPPSDataObjectSet.ProductionOrders_LinesObjectList ToObjects(BxPPSDataSet.ProductionOrders_LinesDataTable table)
        {
            BxPPSDataObjectSet.ProductionOrders_LinesObjectList list = new BxPPSDataObjectSet.ProductionOrders_LinesObjectList();
            list.LoadFromDataTableWithAllProperties(table);
            return list;
        }

        private static BxPPSDataSet.ProductionOrdersDataTable FillOrders(BxIADONETTransaction tx, string where, params object[] args)
        {
            BxPPSDataSet.ProductionOrdersDataTable table = new BxPPSDataSet.ProductionOrdersDataTable();
            return Fill(tx, table, where, Q(table.AbsoluteEntrySBOColumn), args);
        }

        private static BxPPSDataSet.ProductionOrders_LinesDataTable FillLines(BxIADONETTransaction tx, IEnumerable<int> docEntries)
        {
            BxPPSDataSet.ProductionOrders_LinesDataTable table = new BxPPSDataSet.ProductionOrders_LinesDataTable();
            return Fill(tx, table, Q(table.DocumentAbsoluteEntrySBOColumn) + " IN (@0)", Q(table.DocumentAbsoluteEntrySBOColumn) + ", " + Q(table.VisualOrderSBOColumn), docEntries.ToList());
        }

        /// <summary>The orders with the doc entries; with <paramref name="withLines"/> each with its lines.</summary>
        private static BxPPSDataObjectSet.ProductionOrdersObjectList OrdersByDocEntries(BxIADONETTransaction tx, IEnumerable<int> docEntries, bool withLines)
        {
            // The doc entries are turned into a list once, so a lazy sequence is enumerated a
            // single time and the same keys serve both the order and the line query.
            List<int> keys = docEntries.ToList();
            BxPPSDataSet.ProductionOrdersDataTable table = new BxPPSDataSet.ProductionOrdersDataTable();
            BxPPSDataObjectSet.ProductionOrdersObjectList orders = ToObjects(FillOrders(tx, Q(table.AbsoluteEntrySBOColumn) + " IN (@0)", keys));
            // Lines are read only when asked for and when at least one order was found; with
            // withLines false the orders' ProductionOrders_Lines is not set here.
            if (withLines && orders.Count > 0)
            {
                // All lines of all orders come in one query and are then split per order: for keys
                // 5 and 7, order 5 gets only the lines whose DocumentAbsoluteEntrySBO is 5.
                BxPPSDataObjectSet.ProductionOrders_LinesObjectList lines = ToObjects(FillLines(tx, keys));
                foreach (BxPPSDataObjectSet.ProductionOrdersObjectRow order in orders)
                {
                    // Each order gets a new list of its own, replacing whatever it held before.
                    order.ProductionOrders_Lines = new BxPPSDataObjectSet.ProductionOrders_LinesObjectList();
                    order.ProductionOrders_Lines.AddRange(lines.Where(l => l.DocumentAbsoluteEntrySBO == order.AbsoluteEntrySBO));
                }
            }
            return orders;
        }

        /// <summary>
        /// The order without its lines, or null from FirstOrDefault when none matches; the
        /// read-only transaction lasts just for the query.
        /// </summary>
        public BxPPSDataObjectSet.ProductionOrdersObjectRow ProdOrderGetByDocEntry(BxDBConnectionParams dbParams, int docEntry)
        {
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
                return OrdersByDocEntries(tx, new[] { docEntry }, false).FirstOrDefault();
        }

        /// <summary>The order with its lines.</summary>
        public BxPPSDataObjectSet.ProductionOrdersObjectRow ProdOrderGetByDocEntryWithProdOrderLine(BxDBConnectionParams dbParams, int docEntry)
        {
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
                return OrdersByDocEntries(tx, new[] { docEntry }, true).FirstOrDefault();
        }

        /// <summary>The order's row holding its line rows (ProductionOrders_Lines), or null.</summary>
        public BxPPSDataSet.ProductionOrdersRow ProdOrderGetByDocEntryWithProdOrderLines(BxDBConnectionParams dbParams, int docEntry)
        {
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                BxPPSDataSet.ProductionOrdersDataTable orders = new BxPPSDataSet.ProductionOrdersDataTable();
                BxPPSDataSet.ProductionOrdersRow order = First<BxPPSDataSet.ProductionOrdersRow>(FillOrders(tx, Q(orders.AbsoluteEntrySBOColumn) + " = @0", docEntry));
                // Works on data set rows rather than objects; the line rows are attached only when
                // the order exists, so an unknown entry returns null without a line query.
                if (order != null)
                    order.ProductionOrders_Lines = FillLines(tx, new[] { docEntry }).Cast<BxPPSDataSet.ProductionOrders_LinesRow>().ToList();
                return order;
            }
        }

        /// <summary>
        /// Matches the order's document number instead of its entry and attaches no lines;
        /// FirstOrDefault gives null when none matches.
        /// </summary>
        public BxPPSDataObjectSet.ProductionOrdersObjectRow ProdOrderGetByDocNum(BxDBConnectionParams dbParams, int docNum)
        {
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                BxPPSDataSet.ProductionOrdersDataTable table = new BxPPSDataSet.ProductionOrdersDataTable();
                return ToObjects(FillOrders(tx, Q(table.DocumentNumberSBOColumn) + " = @0", docNum)).FirstOrDefault();
            }
        }

        /// <summary>
        /// Opens its own read-only transaction; lines are attached per order only when withLines is
        /// true.
        /// </summary>
        public BxPPSDataObjectSet.ProductionOrdersObjectList ProdOrdersQueryByDocEntries(BxDBConnectionParams dbParams, IEnumerable<int> docEntries, bool withLines = false)
        {
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
                return OrdersByDocEntries(tx, docEntries, withLines);
        }

        /// <summary>
        /// Uses the caller's transaction instead of opening one, and never attaches lines.
        /// </summary>
        public BxPPSDataObjectSet.ProductionOrdersObjectList ProdOrdersQueryByDocEntriesInTransaction(IEnumerable<int> docEntries, object dal, BxIADONETTransaction tx)
        {
            return OrdersByDocEntries(tx, docEntries, false);
        }

        /// <summary>
        /// The order's lines as objects, in FillLines' ordering, read in a transaction of its own.
        /// </summary>
        public BxPPSDataObjectSet.ProductionOrders_LinesObjectList ProdOrderLinesQueryByDocEntry(BxDBConnectionParams dbParams, int docEntry)
        {
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
                return ToObjects(FillLines(tx, new[] { docEntry }));
        }

        /// <summary>
        /// The same line query as ProdOrderLinesQueryByDocEntry, run inside the caller's
        /// transaction.
        /// </summary>
        public BxPPSDataObjectSet.ProductionOrders_LinesObjectList ProdOrderLinesQueryByDocEntryInner(object dal, BxIADONETTransaction tx, int docEntry)
        {
            return ToObjects(FillLines(tx, new[] { docEntry }));
        }

        public BxPPSDataSet.ProductionOrders_LinesRow ProdOrderLineGetByDocEntryAndDocLine(BxDBConnectionParams dbParams, int docEntry, int lineNumber)
        {
            BxPPSDataSet.ProductionOrders_LinesDataTable table = new BxPPSDataSet.ProductionOrders_LinesDataTable();
            // And joins the two conditions; @0 takes docEntry and @1 lineNumber, in the order the
            // arguments follow.
            return First<BxPPSDataSet.ProductionOrders_LinesRow>(Fill(dbParams, table, And(Q(table.DocumentAbsoluteEntrySBOColumn) + " = @0", Q(table.LineNumberSBOColumn) + " = @1"), null, docEntry, lineNumber));
        }

        /// <summary>The order line of the object (operation or material) with the BxID.</summary>
        public BxPPSDataSet.ProductionOrders_LinesRow ProdOrderLineGetByObjEntry(BxDBConnectionParams dbParams, string bxID)
        {
            BxPPSDataSet.ProductionOrders_LinesDataTable table = new BxPPSDataSet.ProductionOrders_LinesDataTable();
            BxPPSDataSet.ProductionOrders_LinesRow line = First<BxPPSDataSet.ProductionOrders_LinesRow>(Fill(dbParams, table, Q(table.BxIDColumn) + " = @0", null, bxID));
            // The order is loaded only when a line was found; its doc number and the item's name
            // are then copied into DocNumberTrans and ItemNameTrans.
            BxPPSDataObjectSet.ProductionOrdersObjectRow order = line == null ? null : ProdOrderGetByDocEntry(dbParams, line.DocumentAbsoluteEntrySBO);
            if (order != null)
            {
                line.DocNumberTrans = order.DocumentNumberSBO;
                BxPPSDataSet.ItemsRow item = ItemsGetByItemCode(dbParams, line.ItemNoSBO);
                // An item code that finds no item leaves an empty name rather than null.
                line.ItemNameTrans = item == null ? "" : item.ItemNameSBO;
                // AcceptChanges marks the row unchanged again, so the copied display values do not
                // count as edits of the line.
                line.AcceptChanges();
            }
            return line;
        }

        #endregion

        #region production order operations

        /// <summary>The operations matching the WHERE text, with their resource requirements (and MaCC cost amounts) and suppliers when asked for.</summary>
        private static BxPPSDataObjectSet.ProductionOrderOperationObjectList OperationsWhere(BxIADONETTransaction tx, bool withRequirements, bool withSuppliers, string where, params object[] args)
        {
            BxPPSDataSet.ProductionOrderOperationDataTable table = new BxPPSDataSet.ProductionOrderOperationDataTable();
            // Operations are read with their order entry and Code as Fill's ordering argument.
            Fill(tx, table, where, Q(table.ProductionOrderDocEntryColumn) + ", " + Q(table.CodeColumn), args);
            BxPPSDataObjectSet.ProductionOrderOperationObjectList operations = new BxPPSDataObjectSet.ProductionOrderOperationObjectList();
            operations.LoadFromDataTableWithAllProperties(table);
            // With no operations the method returns before any further query, so no order,
            // requirement or supplier lookup runs with an empty key list.
            if (operations.Count == 0)
                return operations;
            // the operation's main product is the product of its order, its order number and quantity the order's
            BxPPSDataSet.ProductionOrdersDataTable orders = new BxPPSDataSet.ProductionOrdersDataTable();
            // Each order is read once: operations A and B of order 10 and C of order 11 give the
            // list {10, 11} and two order rows.
            Fill(tx, orders, Q(orders.AbsoluteEntrySBOColumn) + " IN (@0)", null, operations.Select(o => o.ProductionOrderDocEntry).Distinct().ToList());
            // An operation whose order is not found keeps the values it was loaded with for these
            // fields.
            foreach (BxPPSDataSet.ProductionOrdersRow order in orders)
                foreach (BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation in operations.Where(o => o.ProductionOrderDocEntry == order.AbsoluteEntrySBO))
                {
                    operation.ProductionOrderDocNum = order.DocumentNumberSBO;
                    // For each operation whose order is found, the quantity is overwritten with
                    // the order's planned quantity, while a main product already set on the
                    // operation is kept.
                    operation.OperationQuantity = order.PlannedQuantitySBO;
                    if (string.IsNullOrEmpty(operation.MainProductCode))
                        operation.MainProductCode = order.ItemNoSBO;
                }
            if (!(withRequirements || withSuppliers))
                return operations;
            // Requirements, cost amounts and suppliers all refer to the operation's Code, so one
            // list of codes keys every child query.
            List<string> codes = operations.Select(o => o.Code).ToList();
            if (withRequirements)
            {
                // All requirements and MaCC cost amounts of all operations are read in two queries
                // and then split per operation by Code; cost amounts come with CostType as the
                // ordering argument.
                BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectList requirements = RequirementsWhere(tx, Q(new BxPPSDataSet.ProductionOrderOperationResourceRequirementsDataTable().ProductionOrderOperationIDColumn) + " IN (@0)", codes);
                BxPPSDataSet.MaCCCostAmountDataTable amountTable = new BxPPSDataSet.MaCCCostAmountDataTable();
                BxPPSDataObjectSet.MaCCCostAmountObjectList amounts = new BxPPSDataObjectSet.MaCCCostAmountObjectList();
                amounts.LoadFromDataTableWithAllProperties(Fill(tx, amountTable, Q(amountTable.ProductionOrderOperationColumn) + " IN (@0)", Q(amountTable.CostTypeColumn), codes));
                foreach (BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation in operations)
                {
                    // Both lists are new for each operation, so an operation with no stored
                    // requirements gets an empty list, not null.
                    operation.ResourceRequirements = new BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectList();
                    operation.ResourceRequirements.AddRange(requirements.Where(r => r.ProductionOrderOperationID == operation.Code));
                    operation.CostAmounts = new BxPPSDataObjectSet.MaCCCostAmountObjectList();
                    operation.CostAmounts.AddRange(amounts.Where(a => a.ProductionOrderOperation == operation.Code));
                }
            }
            if (withSuppliers)
            {
                // Suppliers of all operations are read in one query and each operation gets a new
                // list holding only those whose ProductionOrderOperationID equals its Code.
                BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectList suppliers = SuppliersWhere(tx, Q(new BxPPSDataSet.ProductionOrderOperationSuppliersDataTable().ProductionOrderOperationIDColumn) + " IN (@0)", codes);
                foreach (BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation in operations)
                {
                    operation.Suppliers = new BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectList();
                    operation.Suppliers.AddRange(suppliers.Where(s => s.ProductionOrderOperationID == operation.Code));
                }
            }
            return operations;
        }

        /// <summary>
        /// Reads the requirements matching the WHERE text, with Code as Fill's ordering argument,
        /// and loads them as objects.
        /// </summary>
        private static BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectList RequirementsWhere(BxIADONETTransaction tx, string where, params object[] args)
        {
            BxPPSDataSet.ProductionOrderOperationResourceRequirementsDataTable table = new BxPPSDataSet.ProductionOrderOperationResourceRequirementsDataTable();
            Fill(tx, table, where, Q(table.CodeColumn), args);
            BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectList list = new BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectList();
            list.LoadFromDataTableWithAllProperties(table);
            return list;
        }

        /// <summary>
        /// Reads the suppliers matching the WHERE text, with operation ID and supplier code as
        /// Fill's ordering argument, and loads them as objects.
        /// </summary>
        private static BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectList SuppliersWhere(BxIADONETTransaction tx, string where, params object[] args)
        {
            BxPPSDataSet.ProductionOrderOperationSuppliersDataTable table = new BxPPSDataSet.ProductionOrderOperationSuppliersDataTable();
            Fill(tx, table, where, Q(table.ProductionOrderOperationIDColumn) + ", " + Q(table.SupplierCodeColumn), args);
            BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectList list = new BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectList();
            list.LoadFromDataTableWithAllProperties(table);
            return list;
        }

        /// <summary>The operation with the code (null when there is none), with its resource requirements and suppliers when asked for.</summary>
        public BxPPSDataObjectSet.ProductionOrderOperationObjectRow ProdOrderOperationGetByCode(BxDBConnectionParams dbParams, string code, bool withRequirements = false, bool withSuppliers = false)
        {
            // Opens a read-only transaction and passes null for dal to the inner lookup.
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
                return ProdOrderOperationGetByCodeInner(code, withRequirements, withSuppliers, null, tx);
        }

        public BxPPSDataObjectSet.ProductionOrderOperationObjectRow ProdOrderOperationGetByCodeInner(string code, bool withRequirements, bool withSuppliers, object dal, BxIADONETTransaction tx)
        {
            BxPPSDataSet.ProductionOrderOperationDataTable table = new BxPPSDataSet.ProductionOrderOperationDataTable();
            // The operation is loaded through OperationsWhere, so it already carries its order
            // number, quantity and main product.
            BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation = OperationsWhere(tx, withRequirements, withSuppliers, Q(table.CodeColumn) + " = @0", code).FirstOrDefault();
            // the operation details show the names of its requirements' feature and preferred resource
            if (operation != null && withRequirements)
                foreach (BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow r in operation.ResourceRequirements)
                {
                    // Each requirement costs two more lookups, one for the feature name and one
                    // for the resource name; FeatureName gives null when no feature row is found.
                    r.FeatureNameTrans = FeatureName(tx, r.Feature);
                    r.PreferredResourceNameTrans = ResourceName(tx, r.PreferredWorkCenter, r.ResourceType);
                }
            return operation;
        }

        /// <summary>The name of the feature (null when there is none).</summary>
        private static string FeatureName(BxIADONETTransaction tx, string code)
        {
            BxPPSDataSet.ResourceFeatureDataTable features = new BxPPSDataSet.ResourceFeatureDataTable();
            // Reads the feature rows with the code and returns the first one's name; with no row
            // the result is null.
            Fill(tx, features, Q(features.CodeColumn) + " = @0", null, code);
            return features.Rows.Count == 0 ? null : features[0].Name;
        }

        /// <summary>The name of the resource of the type (null when there is none).</summary>
        private string ResourceName(BxIADONETTransaction tx, string code, BxPPSDataSet.VVOperationResourceTypeEnum resourceType)
        {
            // An empty code skips the resource query and yields null; otherwise
            // ResourceGetByCodeInner looks the code up for the given resource type.
            BxPPSDataSet.IResourceRow resource = BxCoreUtility.IsEmpty(code) ? null : ResourceGetByCodeInner(tx, code, resourceType);
            return resource == null ? null : resource.Name;
        }

        public BxPPSDataObjectSet.ProductionOrderOperationObjectList ProdOrderOperationsQueryByCodesInsideTransaction(object dal, BxIADONETTransaction tx, IEnumerable<string> codes, bool withRequirements, bool withSuppliers)
        {
            BxPPSDataSet.ProductionOrderOperationDataTable table = new BxPPSDataSet.ProductionOrderOperationDataTable();
            // The codes are turned into a list for the single IN placeholder; the caller decides
            // whether requirements and suppliers are attached.
            return OperationsWhere(tx, withRequirements, withSuppliers, Q(table.CodeColumn) + " IN (@0)", codes.ToList());
        }

        /// <summary>The operations of the order with their resource requirements and suppliers.</summary>
        public BxPPSDataObjectSet.ProductionOrderOperationObjectList ProdOrderOperationsQueryForDocEntry(BxDBConnectionParams dbParams, int docEntry)
        {
            BxPPSDataSet.ProductionOrderOperationDataTable table = new BxPPSDataSet.ProductionOrderOperationDataTable();
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
                return OperationsWhere(tx, true, true, Q(table.ProductionOrderDocEntryColumn) + " = @0", docEntry);
        }

        public BxPPSDataObjectSet.ProductionOrderOperationObjectList ProdOrderOperationsQueryForDocEntries(BxDBConnectionParams dbParams, IEnumerable<int> docEntries)
        {
            BxPPSDataSet.ProductionOrderOperationDataTable table = new BxPPSDataSet.ProductionOrderOperationDataTable();
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
                return OperationsWhere(tx, true, true, Q(table.ProductionOrderDocEntryColumn) + " IN (@0)", docEntries.ToList());
        }

        public BxPPSDataObjectSet.ProductionOrderOperationObjectList ProdOrderOperationsGetByProductionOrders(BxDBConnectionParams dbParams, BxPPSDataObjectSet.ProductionOrdersObjectList orders)
        {
            // Only the orders' AbsoluteEntrySBO values are used; the operations are read again
            // from the database.
            return ProdOrderOperationsQueryForDocEntries(dbParams, orders.Select(o => o.AbsoluteEntrySBO));
        }

        public BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectList ProdOrderOperationResourceRequirementsQuery(BxDBConnectionParams dbParams, string where)
        {
            // The WHERE text is passed to Fill as it stands, with no parameters, inside a
            // read-only transaction.
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
                return RequirementsWhere(tx, where);
        }

        public BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectList ProdOrderOperationResourceRequirementsQueryByObjEntry(BxDBConnectionParams dbParams, string operationCode)
        {
            BxPPSDataSet.ProductionOrderOperationResourceRequirementsDataTable table = new BxPPSDataSet.ProductionOrderOperationResourceRequirementsDataTable();
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
                return RequirementsWhere(tx, Q(table.ProductionOrderOperationIDColumn) + " = @0", operationCode);
        }

        public BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectList ProdOrderOperationSuppliersQuery(BxDBConnectionParams dbParams, string where)
        {
            // The WHERE text is passed to Fill as it stands, with no parameters, inside a
            // read-only transaction.
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
                return SuppliersWhere(tx, where);
        }

        public BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectList ProdOrderOperationSuppliersQueryByObjEntry(BxDBConnectionParams dbParams, string operationCode)
        {
            BxPPSDataSet.ProductionOrderOperationSuppliersDataTable table = new BxPPSDataSet.ProductionOrderOperationSuppliersDataTable();
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
                return SuppliersWhere(tx, Q(table.ProductionOrderOperationIDColumn) + " = @0", operationCode);
        }

        /// <summary>
        /// Stores the operations (each in the state it is in: added, changed or deleted) and, when
        /// asked for, their resource requirements (with their MaCC cost amounts), suppliers and parameters, all or nothing.
        /// </summary>
        public void ProductionOrderOperationCreateOrUpdate(BxDBConnectionParams dbParams, BxPPSDataObjectSet.ProductionOrderOperationObjectList operations, bool withRequirements, bool withSuppliers, bool withParameters)
        {
            // SaveOperations runs inside the transaction that InTransaction opens for this call.
            InTransaction(dbParams, tx => SaveOperations(tx, operations, withRequirements, withSuppliers, withParameters));
        }

        /// <summary>Stores the operation row alone (not its requirements or suppliers) inside the caller's transaction.</summary>
        public void ProductionOrderOperationUpdateOnlyOperInsideTransaction(BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation, BxIADONETTransaction tx)
        {
            BxPPSDataObjectSet.ProductionOrderOperationObjectList list = new BxPPSDataObjectSet.ProductionOrderOperationObjectList();
            // SaveOperations marks as modified only operations with a non-empty code other than
            // TEMP_CODE; this marks the single operation too when it is unchanged, whatever its
            // code.
            if (operation.RowState == DataRowState.Unchanged)
                operation.RowState = DataRowState.Modified;
            list.Add(operation);
            // All three flags are false, so only the operation row itself is stored.
            SaveOperations(tx, list, false, false, false);
        }

        private static void SaveOperations(BxIADONETTransaction tx, BxPPSDataObjectSet.ProductionOrderOperationObjectList operations, bool withRequirements, bool withSuppliers, bool withParameters)
        {
            BxPPSDataSet.ProductionOrderOperationDataTable table = new BxPPSDataSet.ProductionOrderOperationDataTable();
            // create or update: an operation with its code is written as changed (the forms change the loaded objects without
            // marking them), and Save adds it where it is not stored yet
            foreach (BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation in operations.Where(o => o.RowState != DataRowState.Deleted && !string.IsNullOrEmpty(o.Code) && o.Code != TEMP_CODE))
                operation.RowState = DataRowState.Modified;
            // The whole list, with added, changed and deleted operations, goes into one data table
            // and one Save before any child rows are written, because the children take
            // operation.Code as their parent key.
            operations.SaveToDataTableWithAllProperties(table);
            Save(tx, table);
            // Children are handled per operation after the operation rows are stored; a null child
            // list leaves that operation's stored children as they are, while an empty requirement
            // list removes them all.
            foreach (BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation in operations)
            {
                if (withRequirements && operation.ResourceRequirements != null)
                {
                    BxPPSDataSet.ProductionOrderOperationResourceRequirementsDataTable requirements = new BxPPSDataSet.ProductionOrderOperationResourceRequirementsDataTable();
                    // the list replaces the stored requirements (the details form rebuilds the work center's with the code "1")
                    Execute(tx, "DELETE FROM " + Q(requirements) + " WHERE " + Q(requirements.ProductionOrderOperationIDColumn) + " = @0", operation.Code);
                    foreach (BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow requirement in operation.ResourceRequirements)
                    {
                        requirement.ProductionOrderOperationID = operation.Code;
                        // Rows flagged HasBeenDeleted are marked Deleted; all others are marked
                        // Added, whatever state they had, because the DELETE above has already
                        // removed the stored copies.
                        if (requirement.HasBeenDeleted)
                            requirement.RowState = DataRowState.Deleted;
                        else
                        {
                            requirement.RowState = DataRowState.Added;
                            if (requirement.Code == "1")
                                requirement.Code = TEMP_CODE;
                        }
                    }
                    operation.ResourceRequirements.SaveToDataTableWithAllProperties(requirements);
                    Save(tx, requirements);
                }
                if (withRequirements && operation.CostAmounts != null) // the MaCC cost amounts of the operation (its details' grid) replace the stored ones
                    OperationCostAmountsReplace(tx, operation.CostAmounts, t => t.ProductionOrderOperationColumn, operation.Code, a => a.ProductionOrderOperation = operation.Code);
                // Unlike the requirements, suppliers are not deleted first and keep the row state
                // they already have; each gets the operation's code as its parent key.
                if (withSuppliers && operation.Suppliers != null)
                {
                    BxPPSDataSet.ProductionOrderOperationSuppliersDataTable suppliers = new BxPPSDataSet.ProductionOrderOperationSuppliersDataTable();
                    foreach (BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectRow supplier in operation.Suppliers)
                        supplier.ProductionOrderOperationID = operation.Code;
                    operation.Suppliers.SaveToDataTableWithAllProperties(suppliers);
                    Save(tx, suppliers);
                }
                // Parameters are saved as they stand, with no parent key set here.
                if (withParameters && operation.Parameters != null)
                    Save(tx, operation.Parameters);
            }
        }

        #endregion
    }
}
