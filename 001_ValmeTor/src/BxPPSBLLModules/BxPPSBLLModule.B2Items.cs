// Items and item groups, item properties, prices and units, the operation items of manufacturing
// operations, and the production orders that wait for an item.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using BxDALInterfaces;
using BxLib;
using BxLibCore;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        /// <summary>The item's price and currency in the price list (ITM1); both are left as they are when the item has no price there.</summary>
        public void ItemGetPriceAndCurrencyForPriceList(BxDBConnectionParams dbParams, string itemCode, int priceList, ref decimal price, ref string currency)
        {
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                DataTable rows = tx.Query("SELECT \"Price\", \"Currency\" FROM \"ITM1\" WHERE \"ItemCode\" = @i AND \"PriceList\" = @p", "@i", itemCode, "@p", priceList);
                if (rows.Rows.Count > 0)
                {
                    price = rows.Rows[0].IsNull(0) ? 0m : Convert.ToDecimal(rows.Rows[0][0]);
                    currency = Convert.ToString(rows.Rows[0][1]);
                }
                tx.Commit();
            }
        }

        /// <summary>The item groups with the valuation method (OITB.InvntSys: A, S, F) and the group of the name, whatever its method.</summary>
        public BxPPSDataSet.ItemGroupDataTable ItemGroupsQueryByValuationMethodAndDefaultGroupName(BxDBConnectionParams dbParams, string valuationMethod, string defaultGroupName)
        {
            BxPPSDataSet.ItemGroupDataTable table = new BxPPSDataSet.ItemGroupDataTable();
            return Fill(dbParams, table, "\"InvntSys\" = @0 OR " + Q(table.GroupNameSBOColumn) + " = @1", Q(table.GroupNameSBOColumn), valuationMethod, defaultGroupName);
        }

        /// <summary>
        /// True when nothing refers to the item: no bill of materials has it as product or component, no
        /// production order makes or uses it and no stock is left; otherwise false with the reason.
        /// </summary>
        public bool ItemIsRemovable(BxDBConnectionParams dbParams, string itemCode, out string message)
        {
            string[][] checks =
            {
                new[] { "SELECT COUNT(*) FROM \"OITT\" WHERE \"Code\" = @0", "bill of materials" },
                new[] { "SELECT COUNT(*) FROM \"ITT1\" WHERE \"Code\" = @0", "bill of materials component" },
                new[] { "SELECT COUNT(*) FROM \"OWOR\" WHERE \"ItemCode\" = @0", "production order" },
                new[] { "SELECT COUNT(*) FROM \"WOR1\" WHERE \"ItemCode\" = @0", "production order component" },
                new[] { "SELECT COUNT(*) FROM \"OITW\" WHERE \"ItemCode\" = @0 AND \"OnHand\" <> 0", "stock" },
            };
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                foreach (string[] check in checks)
                    if (Convert.ToInt32(Scalar(tx, check[0], itemCode)) > 0)
                    {
                        message = itemCode + ": " + check[1];
                        return false;
                    }
                tx.Commit();
            }
            message = "";
            return true;
        }

        /// <summary>The names of the 64 item properties (OITG, by number), "Property n" where a property has no name.</summary>
        public List<string> ItemProperties_GetNames()
        {
            Dictionary<int, string> names = new Dictionary<int, string>();
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, DBConnectionParams))
            {
                foreach (DataRow row in tx.Query("SELECT \"ItmsTypCod\", \"ItmsGrpNam\" FROM \"OITG\"").Rows)
                    names[Convert.ToInt32(row[0])] = Convert.ToString(row[1]);
                tx.Commit();
            }
            return Enumerable.Range(1, 64).Select(n => names.ContainsKey(n) && names[n].Length > 0 ? names[n] : "Property " + n).ToList();
        }

        /// <summary>
        /// The items by their properties (props[n] = property n+1 chosen): with <paramref name="or"/> any chosen
        /// property is enough, else all are needed; <paramref name="exactly"/> also requires the others not to be set.
        /// </summary>
        public BxPPSDataSet.ItemsDataTable ItemsQueryByItemProperties(BxDBConnectionParams dbParams, bool[] props, bool exactly, bool or)
        {
            BxPPSDataSet.ItemsDataTable table = new BxPPSDataSet.ItemsDataTable();
            List<string> chosen = new List<string>(), others = new List<string>();
            for (int n = 0; n < props.Length && n < 64; n++)
                (props[n] ? chosen : others).Add("\"QryGroup" + (n + 1) + "\" = 'Y'");
            string where = chosen.Count == 0 ? null : "(" + string.Join(or ? " OR " : " AND ", chosen) + ")";
            if (exactly && others.Count > 0)
                where = And(where, "NOT (" + string.Join(" OR ", others) + ")");
            return Fill(dbParams, table, where, Q(table.ItemCodeSBOColumn));
        }

        /// <summary>The items that the outsourced operations of bills of materials produce (the operations' main products).</summary>
        public List<string> ItemsForOutsourcedProductionTreeOperations(BxDBConnectionParams dbParams)
        {
            BxPPSDataSet.ProductTreeOperationDataTable operations = new BxPPSDataSet.ProductTreeOperationDataTable();
            Fill(dbParams, operations, Q(operations.IsOutsourcedColumn) + " = 'Y'", null);
            return operations.Cast<BxPPSDataSet.ProductTreeOperationRow>().Where(o => !o.IsMainProductCodeNull()).Select(o => o.MainProductCode).Distinct().ToList();
        }

        /// <summary>The quantity in the inventory unit converted into the purchase unit (items per purchase unit); other modes keep it.</summary>
        public decimal ItemsUoMConvertFromInventoryUnit(decimal quantity, BxPPSDataSet.VVUnitConversionTypeEnum mode, BxPPSDataObjectSet.ItemsObjectRow item)
        {
            if (mode == BxPPSDataSet.VVUnitConversionTypeEnum.PurchaseUnitMode && item.PurchaseItemsPerUnitSBO > 0)
                return quantity / item.PurchaseItemsPerUnitSBO;
            return quantity;
        }

        /// <summary>The items of the planning results' parts, by item code.</summary>
        private BxDictionary<string, BxPPSDataSet.ItemsRow> GetItemsByItemCodes(BxDBConnectionParams dbParams, IEnumerable<string> itemCodes)
        {
            BxPPSDataSet.ItemsDataTable table = new BxPPSDataSet.ItemsDataTable();
            Fill(dbParams, table, Q(table.ItemCodeSBOColumn) + " IN (@0)", null, itemCodes.Distinct().ToList());
            BxDictionary<string, BxPPSDataSet.ItemsRow> items = new BxDictionary<string, BxPPSDataSet.ItemsRow>();
            foreach (BxPPSDataSet.ItemsRow row in table)
                items[row.ItemCodeSBO] = row;
            return items;
        }

        /// <summary>
        /// Creates (or updates) the operation item of each manufacturing operation through the DI API, with the
        /// operation's code, description, item group and the operation role (copying the name of the duplicated item
        /// when one is given), then saves the operations with their requirements and parameters and, when given,
        /// their cost amounts.
        /// </summary>
        public void ManufacturingOperationItemsCreateOrUpdate(BxDBConnectionParams dbParams, BxPPSDataSet.ManufacturingOperationDataTable operations, BxPPSDataSet.ItemsRow itemToDuplicate,
            BxPPSDataObjectSet.MaCCCostAmountObjectList costAmounts, string warehouseCode, string valuationMethod)
        {
            SAPbobsCOM.Company company = BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(dbParams);
            foreach (BxPPSDataSet.ManufacturingOperationRow operation in operations)
            {
                SAPbobsCOM.Items item = (SAPbobsCOM.Items)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oItems);
                try
                {
                    bool exists = item.GetByKey(operation.OperationCode);
                    if (!exists)
                        item.ItemCode = operation.OperationCode;
                    string name = !operation.IsDescriptionTransNull() && operation.DescriptionTrans.Length > 0 ? operation.DescriptionTrans
                        : itemToDuplicate != null && !itemToDuplicate.IsItemNameSBONull() ? itemToDuplicate.ItemNameSBO : operation.Name;
                    item.ItemName = name;
                    if (!operation.IsItemGroupCodeTransNull() && operation.ItemGroupCodeTrans > 0)
                        item.ItemsGroupCode = operation.ItemGroupCodeTrans;
                    if ((exists ? item.Update() : item.Add()) != 0)
                    {
                        int code;
                        string text;
                        company.GetLastError(out code, out text);
                        throw new Exception(code + " - " + text);
                    }
                }
                finally
                {
                    if (Marshal.IsComObject(item))
                        Marshal.FinalReleaseComObject(item);
                }
                if (!BxCoreUtility.IsEmpty(warehouseCode))
                    InTransaction(dbParams, tx => Execute(tx, "UPDATE \"OITM\" SET \"DfltWH\" = @1 WHERE \"ItemCode\" = @0", operation.OperationCode, warehouseCode));
                // the operation item plays the operation's role (the item master and the BoM tell operations by it); its
                // inventory unit is the operation's time unit (a BoM line's quantity is the job time in it)
                InTransaction(dbParams, tx => Execute(tx, "UPDATE \"OITM\" SET " + Q(BxPPSDataSet.Me.Items.ItemRoleColumn) + " = @1, " + Q(BxPPSDataSet.Me.Items.InventoryUOMSBOColumn) + " = @2 WHERE \"ItemCode\" = @0", operation.OperationCode, BxPPSDataSet.VVItemRoleEnum.Operation, operation.OperationTimeUoM));
                // an outsourcable operation is a purchase item (the operation details tell outsourcable operations by it)
                if (!operation.IsIsOutsourcableTransNull())
                    InTransaction(dbParams, tx => Execute(tx, "UPDATE \"OITM\" SET \"PrchseItem\" = @1 WHERE \"ItemCode\" = @0", operation.OperationCode, operation.IsOutsourcableTrans ? "Y" : "N"));
            }
            InTransaction(dbParams, tx =>
            {
                // a new row with a stored operation's code (the form updates a copy of the operation it shows) updates it; a copy
                // of another operation under a new operation code (the item form's duplicate) is a new operation
                foreach (BxPPSDataSet.ManufacturingOperationRow operation in operations.Cast<BxPPSDataSet.ManufacturingOperationRow>().Where(o => o.RowState == DataRowState.Added && !o.IsCodeNull() && o.Code.Length > 0).ToList())
                {
                    object stored = Scalar(tx, "SELECT " + Q(operations.OperationCodeColumn) + " FROM " + Q(operations) + " WHERE " + Q(operations.CodeColumn) + " = @0", operation.Code);
                    if (stored != null && Convert.ToString(stored) != operation.OperationCode)
                        operation.Code = TEMP_CODE;
                    else if (stored != null)
                    {
                        operation.AcceptChanges();
                        operation.SetModified();
                    }
                }
                Save(tx, operations);
                foreach (BxPPSDataSet.ManufacturingOperationRow operation in operations)
                    ManufacturingOperationRequirementsSave(tx, operation);
                if (costAmounts != null)
                    MaCCCostAmountUpdate(tx, BxPPSDataSet.MaCCCostAmountRow.ParentEnum.ManufacturingOperation, operations[0].OperationCode, costAmounts);
            });
        }

        /// <summary>
        /// Saves the operation's work-center requirement as the form holds it (its feature, preferred work center and
        /// mandatory flag), then its other requirements (a removed one carries HasBeenDeleted) and its parameters.
        /// </summary>
        private static void ManufacturingOperationRequirementsSave(BxIADONETTransaction tx, BxPPSDataSet.ManufacturingOperationRow operation)
        {
            BxPPSDataSet.OperationResourceRequirementsDataTable workCenter = new BxPPSDataSet.OperationResourceRequirementsDataTable();
            Fill(tx, workCenter, Q(workCenter.OperationCodeColumn) + " = @0 AND " + Q(workCenter.ResourceTypeColumn) + " = @1", null, operation.OperationCode, BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter);
            if (!operation.IsWorkCenterFeatureTransNull() && operation.WorkCenterFeatureTrans.Length > 0)
            {
                BxPPSDataSet.OperationResourceRequirementsRow requirement = workCenter.Count > 0 ? workCenter[0] : workCenter.NewOperationResourceRequirementsRow();
                requirement.OperationCode = operation.OperationCode;
                requirement.ResourceType = BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter;
                requirement.Feature = operation.WorkCenterFeatureTrans;
                requirement.PreferredWorkCenter = operation.IsPreferredWorkCenterTransNull() ? "" : operation.PreferredWorkCenterTrans;
                requirement.IsMandatoryResource = !operation.IsIsMandatoryWorkCenterTransNull() && operation.IsMandatoryWorkCenterTrans;
                requirement.IsNeededForSetup = requirement.IsNeededForJob = requirement.IsNeededForTeardown = true; // as the requirements grid gives a new row
                requirement.HasBeenDeleted = false;
                if (workCenter.Count == 0)
                {
                    requirement.Code = TEMP_CODE;
                    workCenter.AddOperationResourceRequirementsRow(requirement);
                }
            }
            Save(tx, workCenter, operation.ResourceRequirements, operation.Parameters);
        }

        /// <summary>The operations with their requirements (not removed) and parameters; the operation item's name and the work-center requirement fill the form's name, feature, preferred work center (with their names) and mandatory flag.</summary>
        private BxPPSDataSet.ManufacturingOperationDataTable ManufacturingOperationRequirementsRead(BxIADONETTransaction tx, BxPPSDataSet.ManufacturingOperationDataTable operations)
        {
            foreach (BxPPSDataSet.ManufacturingOperationRow operation in operations)
            {
                BxPPSDataSet.OperationResourceRequirementsDataTable requirements = new BxPPSDataSet.OperationResourceRequirementsDataTable();
                operation.ResourceRequirements = Fill(tx, requirements, Q(requirements.OperationCodeColumn) + " = @0 AND (" + Q(requirements.HasBeenDeletedColumn) + " IS NULL OR " + Q(requirements.HasBeenDeletedColumn) + " <> 'Y')", Q(requirements.CodeColumn), operation.OperationCode);
                BxPPSDataSet.ManufacturingOperationParametersDataTable parameters = new BxPPSDataSet.ManufacturingOperationParametersDataTable();
                operation.Parameters = Fill(tx, parameters, Q(parameters.OperationCodeColumn) + " = @0", Q(parameters.NumberColumn), operation.OperationCode);
                operation.DescriptionTrans = Convert.ToString(Scalar(tx, "SELECT \"ItemName\" FROM \"OITM\" WHERE \"ItemCode\" = @0", operation.OperationCode));
                operation.IsOutsourcableTrans = Convert.ToString(Scalar(tx, "SELECT \"PrchseItem\" FROM \"OITM\" WHERE \"ItemCode\" = @0", operation.OperationCode)) == "Y";
                foreach (BxPPSDataSet.OperationResourceRequirementsRow workCenter in requirements.Cast<BxPPSDataSet.OperationResourceRequirementsRow>().Where(r => r.ResourceType == BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter).Take(1))
                {
                    operation.WorkCenterFeatureTrans = workCenter.Feature;
                    operation.PreferredWorkCenterTrans = workCenter.PreferredWorkCenter;
                    operation.IsMandatoryWorkCenterTrans = workCenter.IsMandatoryResource;
                    operation.WorkCenterFeatureNameTrans = FeatureName(tx, workCenter.Feature);
                    operation.PreferredWorkCenterNameTrans = ResourceName(tx, workCenter.PreferredWorkCenter, workCenter.ResourceType);
                }
                operation.AcceptChanges();
            }
            return operations;
        }

        private BxPPSDataSet.ManufacturingOperationDataTable ManufacturingOperationRequirementsRead(BxDBConnectionParams dbParams, BxPPSDataSet.ManufacturingOperationDataTable operations)
        {
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                ManufacturingOperationRequirementsRead(tx, operations);
                tx.Commit();
            }
            return operations;
        }

        /// <summary>The manufacturing operation of the operation item; when <paramref name="mustExist"/>, a missing one is an error instead of null.</summary>
        public BxPPSDataSet.ManufacturingOperationRow ManufacturingOperationGetByItemCode(BxDBConnectionParams dbParams, string itemCode, bool mustExist)
        {
            BxPPSDataSet.ManufacturingOperationRow row = ManufacturingOperationGetByItemCode(dbParams, itemCode);
            if (row == null && mustExist)
                throw new InvalidOperationException("No manufacturing operation for the item " + itemCode);
            return row;
        }

        /// <summary>The code of the manufacturing operation the navigation moves to, in the order of the operation codes.</summary>
        public string ManufacturingOperationNavigate(BxDBConnectionParams dbParams, BxNavigationType type, object pkValue, out BxNavigationResultType resultType)
        {
            BxPPSDataSet.ManufacturingOperationDataTable table = new BxPPSDataSet.ManufacturingOperationDataTable();
            string code = NavigateByCode(dbParams, table, type, pkValue is string && ((string)pkValue).Length > 0
                ? Scalar(dbParams, "SELECT " + Q(table.CodeColumn) + " FROM " + Q(table) + " WHERE " + Q(table.OperationCodeColumn) + " = @0", pkValue) : pkValue, out resultType);
            return code == null ? null : Convert.ToString(Scalar(dbParams, "SELECT " + Q(table.OperationCodeColumn) + " FROM " + Q(table) + " WHERE " + Q(table.CodeColumn) + " = @0", code));
        }

        /// <summary>The manufacturing operations matching the WHERE text (as given); their requirements and parameters are read with them into <paramref name="dataSet"/> when one is given.</summary>
        public BxPPSDataSet.ManufacturingOperationDataTable ManufacturingOperationsQueryWithRequirementsAndParameters(BxDBConnectionParams dbParams, string where, DataSet dataSet)
        {
            BxPPSDataSet.ManufacturingOperationDataTable operations = new BxPPSDataSet.ManufacturingOperationDataTable();
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                tx.Fill(operations, where, Q(operations.OperationCodeColumn));
                ManufacturingOperationRequirementsRead(tx, operations);
                if (dataSet != null && operations.Count > 0)
                {
                    List<string> codes = operations.Cast<BxPPSDataSet.ManufacturingOperationRow>().Select(o => o.OperationCode).ToList();
                    BxPPSDataSet.OperationResourceRequirementsDataTable requirements = new BxPPSDataSet.OperationResourceRequirementsDataTable();
                    BxPPSDataSet.ManufacturingOperationParametersDataTable parameters = new BxPPSDataSet.ManufacturingOperationParametersDataTable();
                    Fill(tx, requirements, Q(requirements.OperationCodeColumn) + " IN (@0)", null, codes);
                    Fill(tx, parameters, Q(parameters.OperationCodeColumn) + " IN (@0)", Q(parameters.NumberColumn), codes);
                    dataSet.Tables.Add(requirements);
                    dataSet.Tables.Add(parameters);
                }
                tx.Commit();
            }
            return operations;
        }

        /// <summary>
        /// The open lines of planned and released production orders that still need the item, with the
        /// beginning of their order and of the operation they belong to, earliest first.
        /// </summary>
        public BxPPSDataSet.MaterialWaitersReportDataTable MaterialWaitersQueryByItemCode(BxDBConnectionParams dbParams, string itemCode)
        {
            BxPPSDataSet.MaterialWaitersReportDataTable report = new BxPPSDataSet.MaterialWaitersReportDataTable();
            BxPPSDataSet.ProductionOrdersDataTable orders = new BxPPSDataSet.ProductionOrdersDataTable();
            BxPPSDataSet.ProductionOrders_LinesDataTable lines = new BxPPSDataSet.ProductionOrders_LinesDataTable();
            BxPPSDataSet.ProductionOrderOperationDataTable operations = new BxPPSDataSet.ProductionOrderOperationDataTable();
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                DataTable rows = tx.Query("SELECT O." + Q(orders.DocumentNumberSBOColumn) + " AS DocNum, L." + Q(lines.LineNumberSBOColumn) + " AS LineNum, O." + Q(orders.BeginDateColumn) + " AS OrderDate, O."
                    + Q(orders.BeginTimeColumn) + " AS OrderTime, P." + Q(operations.BeginDateColumn) + " AS OpDate, P." + Q(operations.BeginTimeColumn) + " AS OpTime, L."
                    + Q(lines.PlannedQuantitySBOColumn) + " - COALESCE(L." + Q(lines.IssuedQuantitySBOColumn) + ", 0) AS Quantity FROM " + Q(lines) + " L INNER JOIN " + Q(orders) + " O ON O."
                    + Q(orders.AbsoluteEntrySBOColumn) + " = L." + Q(lines.DocumentAbsoluteEntrySBOColumn) + " LEFT JOIN " + Q(operations) + " P ON P." + Q(operations.CodeColumn) + " = L."
                    + Q(lines.OperationReferenceColumn) + " WHERE L." + Q(lines.ItemNoSBOColumn) + " = @i AND O.\"Status\" IN ('P', 'R') AND L." + Q(lines.PlannedQuantitySBOColumn) + " > COALESCE(L."
                    + Q(lines.IssuedQuantitySBOColumn) + ", 0) ORDER BY O." + Q(orders.BeginDateColumn) + ", O." + Q(orders.BeginTimeColumn), "@i", itemCode);
                foreach (DataRow row in rows.Rows)
                {
                    BxPPSDataSet.MaterialWaitersReportRow line = report.NewMaterialWaitersReportRow();
                    line.ProductionOrderDocNumTrans = Convert.ToInt32(row["DocNum"]);
                    line.ProductionOrderDocLineTrans = Convert.ToInt32(row["LineNum"]);
                    if (!row.IsNull("OrderDate"))
                        line.ProdOrderBeginDateTrans = Convert.ToDateTime(row["OrderDate"]);
                    line.ProdOrderBeginTimeTrans = row.IsNull("OrderTime") ? new BxTime() : new BxTime(Convert.ToInt32(row["OrderTime"]));
                    if (!row.IsNull("OpDate"))
                        line.OperationBeginDateTrans = Convert.ToDateTime(row["OpDate"]);
                    line.OperationBeginTimeTrans = row.IsNull("OpTime") ? new BxTime() : new BxTime(Convert.ToInt32(row["OpTime"]));
                    line.QuantityTrans = Convert.ToDecimal(row["Quantity"]);
                    report.AddMaterialWaitersReportRow(line);
                }
                tx.Commit();
            }
            return report;
        }
    }
}
