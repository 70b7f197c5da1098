// Costing (MaCC): cost types, intermediate costs, cost amounts of the master data, the checks
// before a schema is written or removed, the calculator, and the calculated prices written into
// the SAP price lists.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BxDALInterfaces;
using BxLib;
using BxLibCore;
using BxPPSBLLModules.MaCC;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;

namespace BxPPSBLLModules
{
    /// <summary>The module's picture files that lists show as the level of a message.</summary>
    public interface PBxLayoutBllModule
    {
        /// <summary>
        /// Each property gives the path of the picture shown for a message of that level:
        /// information, warning or error.
        /// </summary>
        string PICPATH_InformationIcon { get; }
        string PICPATH_WarningIcon { get; }
        string PICPATH_ErrorIcon { get; }
    }

    public partial class BxPPSBLLModule : PBxLayoutBllModule
    {

        #region Cost types and intermediate costs

        public BxPPSDataObjectSet.MaCCCostTypeObjectList MaCCCostTypeQueryAll(BxDBConnectionParams dbParams)
        {
            BxPPSDataObjectSet.MaCCCostTypeObjectList list = new BxPPSDataObjectSet.MaCCCostTypeObjectList();
            // Reads every cost type, sorted by Code, into a data table and copies all its
            // properties into the object list.
            list.LoadFromDataTableWithAllProperties(RowsWhere(dbParams, new BxPPSDataSet.MaCCCostTypeDataTable(), null, null));
            return list;
        }

        /// <summary>The cost types by code with their names.</summary>
        public BxValidValues MaCCCostTypeQueryAsValidValues(BxDBConnectionParams dbParams, bool withEmptyValue)
        {
            // Shares CodeNameValues with the intermediate costs: rows come sorted by Code, and a
            // cost type without a name shows its code as text.
            return CodeNameValues(RowsWhere(dbParams, new BxPPSDataSet.MaCCCostTypeDataTable(), null, null), withEmptyValue);
        }

        /// <summary>
        /// A cost type can be removed only while no cost amount and no cost schema line uses it; a
        /// price may not be negative.
        /// </summary>
        public bool MaCCCostTypeCheckUpdate(BxDBConnectionParams dbParams, BxPPSDataSet.MaCCCostTypeDataTable rowsToAddOrUpdate, BxPPSDataSet.MaCCCostTypeDataTable rowsToDelete, out string message)
        {
            // The message stays empty when every check passes; the first failing row sets it and
            // ends the check.
            message = "";
            // In the price check, deleted rows are skipped because their current values can no
            // longer be read, and a null price is allowed. Only a value below zero fails: for
            // example, -1.5 on cost type X gives false with X named in the message.
            if (rowsToAddOrUpdate != null)
                foreach (BxPPSDataSet.MaCCCostTypeRow row in rowsToAddOrUpdate)
                    if (row.RowState != DataRowState.Deleted && !row.IsNull(rowsToAddOrUpdate.PriceColumn) && row.Price < 0)
                    {
                        message = "Cost type " + row.Code + ": the price may not be negative";
                        return false;
                    }
            if (rowsToDelete != null)
                foreach (DataRow row in rowsToDelete.Rows)
                {
                    // A row marked deleted keeps only its Original version, so the code is read
                    // from there; reading Current on it would throw.
                    string code = Convert.ToString(row[rowsToDelete.CodeColumn, row.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current]);
                    BxPPSDataSet.MaCCCostAmountDataTable amounts = new BxPPSDataSet.MaCCCostAmountDataTable();
                    BxPPSDataSet.MaCCCostSchemaLineDataTable lines = new BxPPSDataSet.MaCCCostSchemaLineDataTable();
                    // Builds one OR chain over the ten columns CostType0 to CostType9 of the
                    // schema line table, all compared with the same @0. A schema line therefore
                    // counts when it uses the type in any of its ten slots.
                    string inLines = string.Join(" OR ", Enumerable.Range(0, 10).Select(i => Q(lines.Columns["CostType" + i]) + " = @0"));
                    // Runs up to two COUNT queries per row to remove; the schema line count runs
                    // only when no cost amount uses the code. The first code found in use ends the
                    // check with false.
                    if (Count(dbParams, amounts, Q(amounts.CostTypeColumn) + " = @0", code) > 0 || Count(dbParams, lines, inLines, code) > 0)
                    {
                        message = "Cost type " + code + " is in use and cannot be removed";
                        return false;
                    }
                }
            return true;
        }

        public void MaCCCostTypeUpdate(BxDBConnectionParams dbParams, BxPPSDataSet.MaCCCostTypeDataTable rowsToAddOrUpdate, BxPPSDataSet.MaCCCostTypeDataTable rowsToDelete)
        {
            // Both tables are saved in one transaction. DeletedCopy turns the rows to remove into
            // a copy whose rows are all marked deleted (null stays null), so the save removes
            // their records.
            InTransaction(dbParams, tx => Save(tx, rowsToAddOrUpdate, DeletedCopy(rowsToDelete)));
        }

        public BxPPSDataSet.MaCCCostTypeRow MaCCCostTypeGetByCode(BxDBConnectionParams dbParams, string code)
        {
            return RowWhere<BxPPSDataSet.MaCCCostTypeRow>(dbParams, new BxPPSDataSet.MaCCCostTypeDataTable(), "Code", code);
        }

        public BxPPSDataSet.MaCCIntermediateCostDataTable MaCCIntermediateCostQueryAll(BxDBConnectionParams dbParams)
        {
            return RowsWhere(dbParams, new BxPPSDataSet.MaCCIntermediateCostDataTable(), null, null);
        }

        public BxPPSDataSet.MaCCIntermediateCostRow MaCCIntermediateCostGetByCode(BxDBConnectionParams dbParams, string code)
        {
            return RowWhere<BxPPSDataSet.MaCCIntermediateCostRow>(dbParams, new BxPPSDataSet.MaCCIntermediateCostDataTable(), "Code", code);
        }

        /// <summary>The intermediate costs by code with their names.</summary>
        public BxValidValues MaCCIntermediateCostQueryAsValidValues(BxDBConnectionParams dbParams, bool withEmptyValue)
        {
            return CodeNameValues(MaCCIntermediateCostQueryAll(dbParams), withEmptyValue);
        }

        /// <summary>An intermediate cost can be removed only while no schema line stores into it.</summary>
        public bool MaCCIntermediateCostCheckUpdate(BxDBConnectionParams dbParams, BxPPSDataSet.MaCCIntermediateCostDataTable rowsToAddOrUpdate, BxPPSDataSet.MaCCIntermediateCostDataTable rowsToDelete, out string message)
        {
            message = "";
            // Only removals are checked; rowsToAddOrUpdate is not looked at, and a null
            // rowsToDelete passes at once.
            if (rowsToDelete == null)
                return true;
            foreach (DataRow row in rowsToDelete.Rows)
            {
                string code = Convert.ToString(row[rowsToDelete.CodeColumn, row.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current]);
                BxPPSDataSet.MaCCCostSchemaLineDataTable costLines = new BxPPSDataSet.MaCCCostSchemaLineDataTable();
                BxPPSDataSet.MaCCPriceSchemaLineDataTable priceLines = new BxPPSDataSet.MaCCPriceSchemaLineDataTable();
                // An intermediate cost is in use when a cost schema line or a price schema line
                // names it in its IntermediateCost column. The price schema count runs only when
                // the cost schema count is zero.
                if (Count(dbParams, costLines, Q(costLines.IntermediateCostColumn) + " = @0", code) > 0 || Count(dbParams, priceLines, Q(priceLines.IntermediateCostColumn) + " = @0", code) > 0)
                {
                    message = "Intermediate cost " + code + " is in use and cannot be removed";
                    return false;
                }
            }
            return true;
        }

        public void MaCCIntermediateCostUpdate(BxDBConnectionParams dbParams, BxPPSDataSet.MaCCIntermediateCostDataTable rowsToAddOrUpdate, BxPPSDataSet.MaCCIntermediateCostDataTable rowsToDelete)
        {
            // Saved like the cost types: the changed rows plus a copy of the removed ones marked
            // deleted, in one transaction.
            InTransaction(dbParams, tx => Save(tx, rowsToAddOrUpdate, DeletedCopy(rowsToDelete)));
        }

        private static BxValidValues CodeNameValues(DataTable table, bool withEmptyValue)
        {
            BxValidValues values = new BxValidValues();
            // With withEmptyValue, an entry with empty code and empty text comes first, so a field
            // can be left blank.
            if (withEmptyValue)
                values.Add("", "");
            // A row without a Name shows its Code as the text; for example, code "K1" with a null
            // name gives the pair K1/K1.
            foreach (DataRow row in table.Rows)
                values.Add(Convert.ToString(row["Code"]), row.IsNull("Name") ? Convert.ToString(row["Code"]) : Convert.ToString(row["Name"]));
            return values;
        }

        /// <summary>A copy of the rows to remove, each marked deleted, so that saving removes their records.</summary>
        private static DataTable DeletedCopy(DataTable rows)
        {
            if (rows == null)
                return null;
            // Clone copies only the columns and constraints, with no rows.
            DataTable copy = rows.Clone();
            foreach (DataRow row in rows.Rows)
            {
                // AcceptChanges on the copy would drop rows still marked deleted. So each deleted
                // row is first restored to its original values with RejectChanges, imported, and
                // deleted again, which leaves the caller's row marked deleted as before.
                if (row.RowState == DataRowState.Deleted)
                {
                    row.RejectChanges();
                    copy.ImportRow(row);
                    row.Delete();
                }
                else
                    copy.ImportRow(row);
            }
            // Makes every imported row Unchanged, with its current values as the original ones.
            // The Delete that follows then marks each row deleted; an Added row would instead be
            // dropped from the table.
            copy.AcceptChanges();
            foreach (DataRow row in copy.Rows.Cast<DataRow>().ToList())
                row.Delete();
            return copy;
        }

        private int Count(BxDBConnectionParams dbParams, DataTable table, string where, params object[] args)
        {
            // The where text is appended after WHERE in every case, and args go to Scalar for its
            // @ parameters. Convert.ToInt32 accepts whatever numeric type the database returns for
            // COUNT(*).
            return Convert.ToInt32(Scalar(dbParams, "SELECT COUNT(*) FROM " + Q(table) + " WHERE " + where, args));
        }

        #endregion

        #region Cost amounts

        /// <summary>The column of a cost amount that names the master data record it belongs to.</summary>
        private static DataColumn CostAmountParentColumn(BxPPSDataSet.MaCCCostAmountDataTable table, BxPPSDataSet.MaCCCostAmountRow.ParentEnum parent)
        {
            // ProdOrder, and any value not listed, falls to the default: the ProductionOrder
            // column.
            switch (parent)
            {
                case BxPPSDataSet.MaCCCostAmountRow.ParentEnum.ProfitCenter: return table.ProfitCenterColumn;
                case BxPPSDataSet.MaCCCostAmountRow.ParentEnum.ResourceFeature: return table.ResourceFeatureColumn;
                case BxPPSDataSet.MaCCCostAmountRow.ParentEnum.ManufacturingOperation: return table.ManufacturingOperationColumn;
                case BxPPSDataSet.MaCCCostAmountRow.ParentEnum.ProductTree: return table.ProductTreeColumn;
                case BxPPSDataSet.MaCCCostAmountRow.ParentEnum.WorkCenter: return table.WorkCenterColumn;
                default: return table.ProductionOrderColumn;
            }
        }

        /// <summary>The cost amounts of the record (@0): a production order's own are not those of its operations, which carry the order too.</summary>
        private static string CostAmountParentWhere(BxPPSDataSet.MaCCCostAmountDataTable table, BxPPSDataSet.MaCCCostAmountRow.ParentEnum parent)
        {
            // For ProdOrder with key P1, the condition reads "<ProductionOrder> = @0 AND
            // COALESCE(<ProductionOrderOperation>, '') = ''", so amounts that also name an
            // operation are left out. Every other parent compares only its own column.
            return Q(CostAmountParentColumn(table, parent)) + " = @0" + (parent == BxPPSDataSet.MaCCCostAmountRow.ParentEnum.ProdOrder ? " AND COALESCE(" + Q(table.ProductionOrderOperationColumn) + ", '') = ''" : "");
        }

        /// <summary>Replaces the stored cost amounts of the operation <paramref name="code"/> (its details' grid) by <paramref name="costAmounts"/>, each given the operation.</summary>
        private static void OperationCostAmountsReplace(BxIADONETTransaction tx, BxPPSDataObjectSet.MaCCCostAmountObjectList costAmounts, Func<BxPPSDataSet.MaCCCostAmountDataTable, DataColumn> operationColumn,
            string code, Action<BxPPSDataObjectSet.MaCCCostAmountObjectRow> setOperation)
        {
            BxPPSDataSet.MaCCCostAmountDataTable amounts = new BxPPSDataSet.MaCCCostAmountDataTable();
            // All amounts stored for the operation are deleted first, so the list can then be
            // inserted as new rows without keeping its old codes.
            Execute(tx, "DELETE FROM " + Q(amounts) + " WHERE " + Q(operationColumn(amounts)) + " = @0", code);
            // Deleted list entries are left out. Every other amount gets the operation through
            // setOperation and is marked Added, so the save inserts it.
            foreach (BxPPSDataObjectSet.MaCCCostAmountObjectRow amount in costAmounts.Where(a => a.RowState != DataRowState.Deleted))
            {
                setOperation(amount);
                amount.RowState = DataRowState.Added;
            }
            // The list is copied into the empty table and saved inside the caller's transaction.
            costAmounts.SaveToDataTableWithAllProperties(amounts);
            Save(tx, amounts);
        }

        /// <summary>The cost amounts stored for the master data record (profit center, work center, bill of materials...).</summary>
        public BxPPSDataObjectSet.MaCCCostAmountObjectList MaCCCostAmountQuery(BxDBConnectionParams dbParams, BxPPSDataSet.MaCCCostAmountRow.ParentEnum parent, string parentKey)
        {
            BxPPSDataSet.MaCCCostAmountDataTable table = new BxPPSDataSet.MaCCCostAmountDataTable();
            BxPPSDataObjectSet.MaCCCostAmountObjectList list = new BxPPSDataObjectSet.MaCCCostAmountObjectList();
            // The parent's key is bound as @0 of CostAmountParentWhere, and the amounts are sorted
            // by cost type.
            list.LoadFromDataTableWithAllProperties(Fill(dbParams, table, CostAmountParentWhere(table, parent), Q(table.CostTypeColumn), parentKey));
            return list;
        }

        /// <summary>Makes every cost amount a new one (a copied record gets copies of the amounts, not the originals).</summary>
        public void MaCCCostAmountSetAllAdded(BxPPSDataObjectSet.MaCCCostAmountObjectList costAmounts)
        {
            // A null list is left alone.
            if (costAmounts == null)
                return;
            foreach (BxPPSDataObjectSet.MaCCCostAmountObjectRow amount in costAmounts)
            {
                // Each amount becomes Added, and its Code and Name become TEMP_CODE.
                // MaCCCostAmountUpdate treats TEMP_CODE rows as new and keeps no stored record for
                // them.
                amount.RowState = DataRowState.Added;
                amount.Code = amount.Name = TEMP_CODE;
            }
        }

        /// <summary>Each cost type may appear once, and every filled amount needs a cost type.</summary>
        public bool MaCCCostAmountCheckUpdate(BxDBConnectionParams dbParams, BxPPSDataObjectSet.MaCCCostAmountObjectList costAmounts, out string error)
        {
            error = "";
            HashSet<string> seen = new HashSet<string>();
            // The valid cost types are read once from the database before the loop; rows marked
            // deleted are not checked.
            BxValidValues costTypes = MaCCCostTypeQueryAsValidValues(dbParams, false);
            foreach (BxPPSDataObjectSet.MaCCCostAmountObjectRow amount in costAmounts)
            {
                if (amount.RowState == DataRowState.Deleted)
                    continue;
                // Each row is checked in this order: missing type, unknown type, repeated type;
                // the first failure ends with false. For example, types A, B, A give "Cost type A
                // is entered twice" at the third row.
                if (string.IsNullOrEmpty(amount.CostType))
                {
                    error = "A cost amount has no cost type";
                    return false;
                }
                if (!costTypes.ContainsKey(amount.CostType))
                {
                    error = "Cost type " + amount.CostType + " does not exist";
                    return false;
                }
                if (!seen.Add(amount.CostType))
                {
                    error = "Cost type " + amount.CostType + " is entered twice";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Stores the cost amounts of the record: those in the list are added or changed, the
        /// record's stored ones that are no longer in it are removed.
        /// </summary>
        public void MaCCCostAmountUpdate(BxDBConnectionParams dbParams, BxPPSDataSet.MaCCCostAmountRow.ParentEnum parent, string parentKey, BxPPSDataObjectSet.MaCCCostAmountObjectList costAmounts)
        {
            // Runs the static overload below inside InTransaction, so its delete and its save
            // share one transaction.
            InTransaction(dbParams, tx => MaCCCostAmountUpdate(tx, parent, parentKey, costAmounts));
        }

        private static void MaCCCostAmountUpdate(BxIADONETTransaction tx, BxPPSDataSet.MaCCCostAmountRow.ParentEnum parent, string parentKey, BxPPSDataObjectSet.MaCCCostAmountObjectList costAmounts)
        {
            BxPPSDataSet.MaCCCostAmountDataTable table = new BxPPSDataSet.MaCCCostAmountDataTable();
            DataColumn parentColumn = CostAmountParentColumn(table, parent);
            // The list is copied into a fresh table. A null list leaves the table empty, and the
            // DELETE below then removes every stored amount of the record.
            if (costAmounts != null)
                costAmounts.SaveToDataTableWithAllProperties(table);
            List<string> kept = new List<string>();
            // Each remaining row gets the record's key in the parent's column. Codes other than
            // null and TEMP_CODE belong to records already stored and are collected as kept.
            foreach (BxPPSDataSet.MaCCCostAmountRow row in table.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted))
            {
                row[parentColumn] = parentKey;
                if (!row.IsNull(table.CodeColumn) && row.Code != TEMP_CODE)
                    kept.Add(row.Code);
            }
            // Deletes the record's stored amounts whose code is not kept; with nothing kept, the
            // NOT IN part is dropped and all of them go. For example, stored codes 1, 2, 3 and a
            // list holding 1, 3 and one TEMP_CODE row keep 1 and 3 and delete 2; Save then updates
            // 1 and 3 and inserts the new row. For ProdOrder, the operation amounts fall outside
            // the condition and stay.
            Execute(tx, "DELETE FROM " + Q(table) + " WHERE " + CostAmountParentWhere(table, parent) + (kept.Count > 0 ? " AND " + Q(table.CodeColumn) + " NOT IN (@1)" : ""), parentKey, kept);
            Save(tx, table);
        }

        #endregion

        #region Cost and price schemas

        public DataRow MaCCCostSchemaNavigate(BxDBConnectionParams dbParams, BxNavigationType type, string pkValue, out BxNavigationResultType resultType)
        {
            // NavigateByCode finds the code to move to and sets resultType; a null code ends with
            // null.
            string code = NavigateByCode(dbParams, new BxPPSDataSet.MaCCCostSchemaDataTable(), type, pkValue, out resultType);
            BxPPSDataObjectSet.MaCCCostSchemaObjectRow schema = code == null ? null : MaCCCostSchemaGetByCode(dbParams, code);
            if (schema == null)
                return null;
            // The object row is copied into a fresh row of a new table, and AcceptChanges makes it
            // Unchanged, so it reads as a stored record and not as a new one.
            BxPPSDataSet.MaCCCostSchemaDataTable table = new BxPPSDataSet.MaCCCostSchemaDataTable();
            BxPPSDataSet.MaCCCostSchemaRow row = table.NewMaCCCostSchemaRow();
            schema.SaveToDataRowWithAllProperties(row);
            table.AddMaCCCostSchemaRow(row);
            row.AcceptChanges();
            return row;
        }

        public BxPPSDataObjectSet.MaCCPriceSchemaObjectRow MaCCPriceSchemaNavigate(BxDBConnectionParams dbParams, BxNavigationType type, string pkValue, out BxNavigationResultType resultType)
        {
            string code = NavigateByCode(dbParams, new BxPPSDataSet.MaCCPriceSchemaDataTable(), type, pkValue, out resultType);
            // The price schema is returned as the object row itself, with no copy into a DataRow.
            return code == null ? null : MaCCPriceSchemaGetByCode(dbParams, code);
        }

        /// <summary>A schema needs a code, each line a formula or a value, and line IDs that are not used twice.</summary>
        public bool MaCCCostSchemaCheckUpdate(BxDBConnectionParams dbParams, BxPPSDataObjectSet.MaCCCostSchemaObjectRow schema, out string message)
        {
            // Both schema kinds share CheckSchema, which reads the lines by the column names
            // LineID, Formula and LineNo.
            return CheckSchema(schema.Code, schema.Lines.Cast<DataRow>(), out message);
        }

        public bool MaCCPriceSchemaCheckUpdate(BxDBConnectionParams dbParams, BxPPSDataObjectSet.MaCCPriceSchemaObjectRow schema, out string message)
        {
            return CheckSchema(schema.Code, schema.Lines.Cast<DataRow>(), out message);
        }

        private static bool CheckSchema(string code, IEnumerable<DataRow> lines, out string message)
        {
            message = "";
            // An empty or null code fails before any line is looked at.
            if (string.IsNullOrEmpty(code))
            {
                message = "The schema needs a code";
                return false;
            }
            HashSet<int> ids = new HashSet<int>();
            foreach (DataRow line in lines.Where(l => l.RowState != DataRowState.Deleted))
            {
                // A null LineID counts as 0, and 0 is never checked for repeats. For example, IDs
                // 0, 0, 5, 5 pass the first three lines and fail at the second 5.
                int id = line.IsNull("LineID") ? 0 : Convert.ToInt32(line["LineID"]);
                if (id != 0 && !ids.Add(id))
                {
                    message = "Line ID " + id + " is used twice";
                    return false;
                }
                // A blank or whitespace formula is not checked. Any other goes to
                // MaCCFormula.Check, and its error is reported with the line's LineNo.
                string formula = line.IsNull("Formula") ? "" : Convert.ToString(line["Formula"]);
                string error;
                if (formula.Trim().Length > 0 && !MaCCFormula.Check(formula, out error))
                {
                    message = "Line " + line["LineNo"] + ": " + error;
                    return false;
                }
            }
            return true;
        }

        /// <summary>A cost schema set on an item or a bill of materials cannot be removed.</summary>
        public bool MaCCCostSchemaCheckDelete(BxDBConnectionParams dbParams, string code, out string message)
        {
            BxPPSDataSet.ItemsDataTable items = new BxPPSDataSet.ItemsDataTable();
            // Only the items' CostSchema column is counted; an empty message means the schema may
            // go.
            message = Count(dbParams, items, Q(items.CostSchemaColumn) + " = @0", code) > 0 ? "Cost schema " + code + " is set on items and cannot be removed" : "";
            return message.Length == 0;
        }

        public bool MaCCPriceSchemaCheckDelete(BxDBConnectionParams dbParams, string code, out string message)
        {
            BxPPSDataSet.ItemsDataTable items = new BxPPSDataSet.ItemsDataTable();
            // The same check, on the items' PriceSchema column.
            message = Count(dbParams, items, Q(items.PriceSchemaColumn) + " = @0", code) > 0 ? "Price schema " + code + " is set on items and cannot be removed" : "";
            return message.Length == 0;
        }

        #endregion

        #region Calculation

        /// <summary>A calculator that prices with the company's price lists (perpetual inventory).</summary>
        public MaCCCalculator MaCCNewCalculator(BxDBConnectionParams dbParams, BxUnitConversionModule unitConversion, bool updateNSVInDT, bool collectCalculationDetails)
        {
            // Both price lists are handed to the calculator as null, and MaCCCalculator decides
            // what null means.
            return new MaCCCalculator(this, dbParams, unitConversion, null, null, collectCalculationDetails);
        }

        /// <summary>A calculator that prices bought items from <paramref name="buyPriceList"/> and made ones from <paramref name="makePriceList"/>.</summary>
        public MaCCCalculator MaCCNewCalculator(BxDBConnectionParams dbParams, BxUnitConversionModule unitConversion, bool updateNSVInDT, BxPPSDataSet.PriceListRow buyPriceList, BxPPSDataSet.PriceListRow makePriceList, bool collectCalculationDetails)
        {
            // The same as above, but the two price list rows are handed to the calculator.
            return new MaCCCalculator(this, dbParams, unitConversion, buyPriceList, makePriceList, collectCalculationDetails);
        }

        /// <summary>The item's price and currency in the price list (0 and "" when it has none).</summary>
        internal decimal MaCCItemPrice(BxDBConnectionParams dbParams, string itemCode, int priceList, out string currency)
        {
            currency = "";
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                // Reads Price and Currency for the one item and price list from ITM1, with both
                // values bound as @p0 and @p1 rather than put in the text.
                DataTable t = tx.Query("SELECT \"Price\", \"Currency\" FROM \"ITM1\" WHERE \"ItemCode\" = @p0 AND \"PriceList\" = @p1", "@p0", itemCode, "@p1", priceList);
                tx.Commit();
                // No row, or a null price, gives 0 and leaves the currency empty. A stored price
                // with a null currency gives "", since Convert.ToString of a database null is
                // empty.
                if (t.Rows.Count == 0 || t.Rows[0].IsNull(0))
                    return 0m;
                currency = Convert.ToString(t.Rows[0][1]);
                return Convert.ToDecimal(t.Rows[0][0]);
            }
        }

        /// <summary>
        /// Writes the new prices into the items' price lists through the DI API, all or nothing:
        /// every row when <paramref name="allRows"/>, else only those marked UpdateIt. False (with
        /// the DI error shown) when an item cannot be written.
        /// </summary>
        public bool MaCCPriceListUpdate(BxDBConnectionParams dbParams, BxPPSDataSet.MaCCCalculatedPriceDataTable prices, bool allRows)
        {
            SAPbobsCOM.Company company = BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(dbParams);
            // A transaction is started only when none is open on the company. When a caller
            // already has one, its commit or rollback stays with that caller.
            bool started = !company.InTransaction;
            if (started)
                company.StartTransaction();
            try
            {
                foreach (BxPPSDataSet.MaCCCalculatedPriceRow price in prices.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted))
                {
                    // Without allRows, a row is skipped when UpdateItTrans is null or false.
                    if (!allRows && (price.IsNull(prices.UpdateItTransColumn) || !price.UpdateItTrans))
                        continue;
                    // A fresh Items object is fetched for each row; an unknown item code throws
                    // and so ends in the catch below.
                    SAPbobsCOM.Items item = (SAPbobsCOM.Items)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oItems);
                    if (!item.GetByKey(price.ItemCodeTrans))
                        throw new Exception("Item " + price.ItemCodeTrans + " not found");
                    // Walks every price list line of the item and sets the price on each line
                    // whose number is the row's PriceListTrans, passing the decimal as a double.
                    // The currency is set only when the row has a non-empty one. When no line
                    // matches, Update still runs with nothing changed.
                    for (int i = 0; i < item.PriceList.Count; i++)
                    {
                        item.PriceList.SetCurrentLine(i);
                        if (item.PriceList.PriceList != price.PriceListTrans)
                            continue;
                        item.PriceList.Price = (double)price.NewPriceTrans;
                        if (!price.IsNull(prices.CurrencyTransColumn) && price.CurrencyTrans.Length > 0)
                            item.PriceList.Currency = price.CurrencyTrans;
                    }
                    // A non-zero result from Update becomes an exception carrying the DI error
                    // code and text.
                    if (item.Update() != 0)
                    {
                        int code;
                        string text;
                        company.GetLastError(out code, out text);
                        throw new Exception(code + " - " + text);
                    }
                }
                if (started)
                    company.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_Commit);
                return true;
            }
            catch (Exception)
            {
                // Any failure rolls back only a transaction that this call started and that is
                // still open. The method then returns false instead of passing the exception on.
                if (started && company.InTransaction)
                    company.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                return false;
            }
        }

        /// <summary>
        /// Stores a calculation, all or nothing: the headers, then their price schema lines and
        /// structure (whose CalcResult holds the header's key from <paramref name="headerKeys"/>
        /// until the header has its code), then the structure's cost schema lines and cost types
        /// (StructureLine likewise from <paramref name="structureKeys"/>).
        /// </summary>
        internal void MaCCCalculationSave(BxDBConnectionParams dbParams, BxPPSDataSet.CalcResultsDataTable headers, List<string> headerKeys,
            BxPPSDataSet.CalcResLinesDataTable lines, BxPPSDataSet.CalcResStructureDataTable structure, List<string> structureKeys,
            BxPPSDataSet.CalcResStructCostSchemaDataTable costSchemaLines, BxPPSDataSet.CalcResStructCostTypeDataTable costTypes)
        {
            InTransaction(dbParams, tx =>
            {
                // Headers are saved first so each gets its stored Code, which Relink then writes
                // into the CalcResult column of the lines and structure. The structure rows must
                // be saved before their codes replace the keys in StructureLine of the cost schema
                // lines and cost types.
                Save(tx, headers);
                Relink(headers, headerKeys, "CalcResult", lines, structure);
                Save(tx, lines, structure);
                Relink(structure, structureKeys, "StructureLine", costSchemaLines, costTypes);
                Save(tx, costSchemaLines, costTypes);
            });
        }

        /// <summary>Puts the stored codes of the parents in place of their keys in the children's link column.</summary>
        private static void Relink(DataTable parents, List<string> keys, string linkColumn, params DataTable[] children)
        {
            // keys[i] must belong to parents.Rows[i], since the map pairs them by position. So
            // keys holds no more entries than parents has rows, and a repeated key keeps the last
            // code.
            Dictionary<string, string> codes = new Dictionary<string, string>();
            for (int i = 0; i < keys.Count; i++)
                codes[keys[i]] = Convert.ToString(parents.Rows[i]["Code"]);
            foreach (DataTable child in children)
                foreach (DataRow row in child.Rows)
                {
                    string code;
                    // Link values that are not among the keys are left unchanged. For example,
                    // keys K1 and K2 with header codes 101 and 102 turn a line whose CalcResult is
                    // K2 into 102.
                    if (codes.TryGetValue(Convert.ToString(row[linkColumn]), out code))
                        row[linkColumn] = code;
                }
        }

        /// <summary>Reads the stored calculation with the code (header, price schema lines, structure, cost schema lines and cost types).</summary>
        internal void MaCCCalculationLoad(BxDBConnectionParams dbParams, string code, BxPPSDataSet.CalcResultsDataTable headers, BxPPSDataSet.CalcResLinesDataTable lines,
            BxPPSDataSet.CalcResStructureDataTable structure, BxPPSDataSet.CalcResStructCostSchemaDataTable costSchemaLines, BxPPSDataSet.CalcResStructCostTypeDataTable costTypes)
        {
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                // All five tables are read in one read-only transaction: the header by its code,
                // its price schema lines sorted by LineNo, and the structure sorted by Hierarchy.
                Fill(tx, headers, Q(headers.CodeColumn) + " = @0", null, code);
                Fill(tx, lines, Q(lines.CalcResultColumn) + " = @0", Q(lines.LineNoColumn), code);
                Fill(tx, structure, Q(structure.CalcResultColumn) + " = @0", Q(structure.HierarchyColumn), code);
                // The structure must be read first, because its codes are the list bound to @0 of
                // the IN conditions for the cost schema lines and cost types.
                List<string> structureCodes = structure.Rows.Cast<DataRow>().Select(r => Convert.ToString(r["Code"])).ToList();
                Fill(tx, costSchemaLines, Q(costSchemaLines.StructureLineColumn) + " IN (@0)", Q(costSchemaLines.LineNoColumn), structureCodes);
                Fill(tx, costTypes, Q(costTypes.StructureLineColumn) + " IN (@0)", Q(costTypes.CostTypeColumn), structureCodes);
                tx.Commit();
            }
            // After the reads, the header's display fields are filled from the loaded lines with
            // no further query.
            MaCCCalculationFillPriceLists(headers, lines);
        }

        /// <summary>
        /// Fills the PriceListNTrans, ResultNTrans and CurrencyNTrans fields of stored calculation
        /// headers from their first eight price schema lines with a price list (for the lists of
        /// calculations); the lines are read when none are given.
        /// </summary>
        internal void MaCCCalculationFillPriceLists(BxDBConnectionParams dbParams, BxPPSDataSet.CalcResultsDataTable headers)
        {
            BxPPSDataSet.CalcResLinesDataTable lines = new BxPPSDataSet.CalcResLinesDataTable();
            // Collects the codes of the headers not marked deleted. All their lines are read in
            // one query, sorted by header and line number, so each header's lines keep their
            // order.
            List<string> codes = headers.Cast<BxPPSDataSet.CalcResultsRow>().Where(h => h.RowState != DataRowState.Deleted).Select(h => h.Code).ToList();
            Fill(dbParams, lines, Q(lines.CalcResultColumn) + " IN (@0)", Q(lines.CalcResultColumn) + ", " + Q(lines.LineNoColumn), codes);
            MaCCCalculationFillPriceLists(headers, lines);
        }

        private static void MaCCCalculationFillPriceLists(BxPPSDataSet.CalcResultsDataTable headers, BxPPSDataSet.CalcResLinesDataTable lines)
        {
            foreach (BxPPSDataSet.CalcResultsRow header in headers.Cast<BxPPSDataSet.CalcResultsRow>().Where(h => h.RowState != DataRowState.Deleted))
            {
                int n = 0;
                // Remembers whether the header was unchanged, so the display fields written below
                // don't leave it marked modified.
                bool unchanged = header.RowState == DataRowState.Unchanged;
                // Takes, in the lines' order, at most eight of the header's lines whose price list
                // is set and not 0, numbering them 1 to 8. For example, lines with price lists 0,
                // 3, 5 give PriceList1Trans "3" and PriceList2Trans "5", and fields 3 to 8 are not
                // touched.
                foreach (BxPPSDataSet.CalcResLinesRow line in lines.Cast<BxPPSDataSet.CalcResLinesRow>()
                    .Where(l => Equals(l[lines.CalcResultColumn], header.Code) && !l.IsNull(lines.PriceListColumn) && l.PriceList != 0).Take(8))
                {
                    n++;
                    header["PriceList" + n + "Trans"] = line.PriceList.ToString();
                    header["Result" + n + "Trans"] = line.IsNull(lines.NewPriceColumn) ? 0m : line.NewPrice;
                    header["Currency" + n + "Trans"] = line.IsNull(lines.CurrencyColumn) ? "" : line.Currency;
                }
                // Only a header that was unchanged has the marking undone; added or modified
                // headers keep their state.
                if (unchanged)
                    header.AcceptChanges();
            }
        }

        /// <summary>Deletes what belongs to the stored calculations with the codes: price schema lines, structure, its cost schema lines and cost types.</summary>
        internal static void MaCCCalculationDeleteDetails(BxIADONETTransaction tx, List<string> codes)
        {
            BxPPSDataSet.CalcResLinesDataTable lines = new BxPPSDataSet.CalcResLinesDataTable();
            BxPPSDataSet.CalcResStructureDataTable structure = new BxPPSDataSet.CalcResStructureDataTable();
            BxPPSDataSet.CalcResStructCostSchemaDataTable costSchemaLines = new BxPPSDataSet.CalcResStructCostSchemaDataTable();
            BxPPSDataSet.CalcResStructCostTypeDataTable costTypes = new BxPPSDataSet.CalcResStructCostTypeDataTable();
            // The subquery selects the codes of the structure rows belonging to the calculations;
            // the cost schema lines and cost types are found through it.
            string structureCodes = "SELECT " + Q(structure.CodeColumn) + " FROM " + Q(structure) + " WHERE " + Q(structure.CalcResultColumn) + " IN (@0)";
            // Cost schema lines and cost types are deleted before the structure, since they are
            // found only through structure rows that still exist. The headers themselves are not
            // deleted here, and all four statements run in the caller's transaction.
            Execute(tx, "DELETE FROM " + Q(costSchemaLines) + " WHERE " + Q(costSchemaLines.StructureLineColumn) + " IN (" + structureCodes + ")", codes);
            Execute(tx, "DELETE FROM " + Q(costTypes) + " WHERE " + Q(costTypes.StructureLineColumn) + " IN (" + structureCodes + ")", codes);
            Execute(tx, "DELETE FROM " + Q(structure) + " WHERE " + Q(structure.CalcResultColumn) + " IN (@0)", codes);
            Execute(tx, "DELETE FROM " + Q(lines) + " WHERE " + Q(lines.CalcResultColumn) + " IN (@0)", codes);
        }

        #endregion
    }
}
