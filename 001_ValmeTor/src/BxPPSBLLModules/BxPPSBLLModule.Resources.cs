// Resources seen through their common interface (IResourceRow), resource allocations and the capacity
// segments of the resources.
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
        #region resources of any type

        /// <summary>The table that holds the resources of the type (work centers, employee resources, tools or constraints).</summary>
        private static DataTable NewResourceTable(BxPPSDataSet.VVOperationResourceTypeEnum resourceType)
        {
            // Employee and LaborResource share the employee resource table, so both types read and
            // write the same rows. Any other type throws ArgumentException, which is why
            // ResourceCodesQueryForResourceFeatures checks the type before calling here.
            switch (resourceType)
            {
                case BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter:
                    return new BxPPSDataSet.WorkCenterDataTable();
                case BxPPSDataSet.VVOperationResourceTypeEnum.Employee:
                case BxPPSDataSet.VVOperationResourceTypeEnum.LaborResource:
                    return new BxPPSDataSet.EmpResourceDataTable();
                case BxPPSDataSet.VVOperationResourceTypeEnum.Tool:
                    return new BxPPSDataSet.ToolDataTable();
                case BxPPSDataSet.VVOperationResourceTypeEnum.Constraint:
                    return new BxPPSDataSet.ConstraintDataTable();
                default:
                    throw new ArgumentException("Unhandled resource type: " + resourceType);
            }
        }

        /// <summary>The resources' table seen as the common view of resources.</summary>
        private static BxPPSDataSet.IResourceDataTable ToIResource(DataTable resources, BxPPSDataSet.VVOperationResourceTypeEnum resourceType)
        {
            // A plain cast that throws InvalidCastException for a table that does not implement
            // the common view; the resource type plays no part in it.
            return (BxPPSDataSet.IResourceDataTable)resources;
        }

        public BxPPSDataSet.IResourceRow ResourceGetByCode(BxDBConnectionParams dbParams, string code, BxPPSDataSet.VVOperationResourceTypeEnum resourceType)
        {
            // The read-only transaction lives only for this one lookup. The using block disposes
            // it once the inner call has returned its row.
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
                return ResourceGetByCodeInner(tx, code, resourceType);
        }

        public BxPPSDataSet.IResourceRow ResourceGetByCodeInner(BxIADONETTransaction tx, string code, BxPPSDataSet.VVOperationResourceTypeEnum resourceType)
        {
            // The table's type follows the resource type, and the "Code" column is found by name
            // because the four resource tables share no common typed column.
            DataTable table = NewResourceTable(resourceType);
            // No ORDER BY is given, so when several rows share the code, the database decides
            // which one comes first.
            Fill(tx, table, Q(table.Columns["Code"]) + " = @0", null, code);
            // Returns null when nothing matched; otherwise the first row, cast to the common row
            // view.
            return table.Rows.Count == 0 ? null : (BxPPSDataSet.IResourceRow)table.Rows[0];
        }

        /// <summary>The resources of the type matching the WHERE text (null for all), by code.</summary>
        public BxPPSDataSet.IResourceDataTable ResourcesQuery(BxDBConnectionParams dbParams, BxPPSDataSet.VVOperationResourceTypeEnum resourceType, string where)
        {
            DataTable table = NewResourceTable(resourceType);
            // The WHERE text goes in as given and the rows are ordered by Code. Per the summary,
            // null reads every resource of the type.
            return ToIResource(Fill(dbParams, table, where, Q(table.Columns["Code"])), resourceType);
        }

        /// <summary>The feature link table of the resource type and its column naming the resource (null for types without one).</summary>
        private static DataTable NewFeatureLinkTable(BxPPSDataSet.VVOperationResourceTypeEnum resourceType, out string resourceColumn)
        {
            // Each branch sets the column of the link table that names the resource (Employee and
            // LaborResource both use EmployeeResCode) before it returns. An unknown type throws
            // and leaves the out value unset.
            switch (resourceType)
            {
                case BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter:
                    resourceColumn = "WorkCenter";
                    return new BxPPSDataSet.WorkCenterFeaturesDataTable();
                case BxPPSDataSet.VVOperationResourceTypeEnum.Employee:
                case BxPPSDataSet.VVOperationResourceTypeEnum.LaborResource:
                    resourceColumn = "EmployeeResCode";
                    return new BxPPSDataSet.EmployeeFeaturesDataTable();
                case BxPPSDataSet.VVOperationResourceTypeEnum.Tool:
                    resourceColumn = "ToolCode";
                    return new BxPPSDataSet.ToolFeaturesDataTable();
                case BxPPSDataSet.VVOperationResourceTypeEnum.Constraint:
                    resourceColumn = "ConstraintCode";
                    return new BxPPSDataSet.ConstraintFeaturesDataTable();
                default:
                    throw new ArgumentException("Unhandled resource type: " + resourceType);
            }
        }

        /// <summary>
        /// Copies rows of a common view (resources, resource features) into a table of the same
        /// columns, renamed where <paramref name="renames"/> says; added rows stay added, the
        /// others become changed (stored or added), deleted rows deleted.
        /// </summary>
        private static void CopyRows(DataTable source, DataTable target, bool delete, params string[] renames)
        {
            // Each source row makes one new row in the target, whatever its state, so the target
            // ends with as many rows as the source has.
            foreach (DataRow row in source.Rows)
            {
                // A deleted row only has its Original version, and reading Current from it would
                // throw DeletedRowInaccessibleException. Its values are therefore read from
                // Original.
                DataRowVersion version = row.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current;
                // NewRow starts the copy with the target's column defaults, which stay in place
                // for every column skipped below.
                DataRow copy = target.NewRow();
                foreach (DataColumn column in source.Columns)
                {
                    string name = column.ColumnName;
                    // The renames come in pairs of old and new name; an odd last entry is ignored.
                    // The loop keeps matching against the renamed name, so pairs chain. With
                    // ["Resource", "ToolCode"], the source column Resource fills the target's
                    // ToolCode, and ["A", "B", "B", "C"] sends A to C.
                    for (int i = 0; i + 1 < renames.Length; i += 2)
                        if (renames[i] == name)
                            name = renames[i + 1];
                    // Source columns missing from the target are dropped, and null source values
                    // leave the default in place rather than writing DBNull.
                    if (target.Columns.Contains(name) && !row.IsNull(column, version))
                        copy[name] = row[column, version];
                }
                // Adding the copy puts it in the Added state.
                target.Rows.Add(copy);
                // A new source row stays Added when it is not being deleted, so a later save
                // inserts it.
                if (row.RowState == DataRowState.Added && !delete)
                    continue;
                // The copy has to be Unchanged at this point. Delete on an Added row would remove
                // the row outright instead of marking it Deleted, and SetModified throws for a row
                // that is not Unchanged.
                copy.AcceptChanges();
                // With delete set, every row becomes Deleted, including source rows that were
                // Added. Otherwise only rows already deleted in the source stay deleted, and all
                // the rest are marked Modified.
                if (delete || row.RowState == DataRowState.Deleted)
                    copy.Delete();
                else
                    copy.SetModified();
            }
        }

        /// <summary>
        /// Stores the resources of the type (new ones added, others changed), the feature links to
        /// add or change and those to remove, and the resources' cost amounts, all or nothing.
        /// </summary>
        public void ResourceUpdate(BxDBConnectionParams dbParams, BxPPSDataSet.VVOperationResourceTypeEnum resourceType, BxPPSDataSet.IResourceDataTable resources, BxPPSDataSet.IResourceFeatureDataTable featuresToAddOrUpdate, BxPPSDataSet.IResourceFeatureDataTable featuresToDelete, BxPPSDataObjectSet.MaCCCostAmountObjectList costAmounts)
        {
            // The resources are copied into a fresh table of the type, so the caller's table and
            // its row states are not saved directly.
            DataTable table = NewResourceTable(resourceType);
            if (resources != null)
                CopyRows((DataTable)resources, table, false);
            string resourceColumn;
            DataTable links = NewFeatureLinkTable(resourceType, out resourceColumn);
            // Clone copies only the schema, so the removals get their own empty link table of the
            // same type.
            DataTable unlinks = links.Clone();
            if (featuresToAddOrUpdate != null)
                CopyRows((DataTable)featuresToAddOrUpdate, links, false, "Resource", resourceColumn);
            if (featuresToDelete != null)
                CopyRows((DataTable)featuresToDelete, unlinks, true, "Resource", resourceColumn);
            // the cost amounts (a work center's) belong to the resource
            string costOwner = costAmounts == null ? null : table.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted).Select(r => Convert.ToString(r["Code"])).FirstOrDefault();
            // The resource rows, the link rows and the cost amounts are all written inside the one
            // transaction.
            InTransaction(dbParams, tx =>
            {
                // The resources, the links to add or change and the links to remove are passed to
                // one Save call, in that order.
                Save(tx, table, links, unlinks);
                if (costOwner != null)
                    MaCCCostAmountUpdate(tx, BxPPSDataSet.MaCCCostAmountRow.ParentEnum.WorkCenter, costOwner, costAmounts);
            });
            // Reached only after InTransaction has returned. It marks the caller's rows unchanged,
            // so the same changes are not sent again.
            if (resources != null)
                resources.AcceptChanges();
        }

        /// <summary>The feature links of a resource, in the common view.</summary>
        private BxPPSDataSet.IResourceFeatureDataTable ResourceFeatureLinks(BxDBConnectionParams dbParams, BxPPSDataSet.VVOperationResourceTypeEnum resourceType, string resourceCode)
        {
            string resourceColumn;
            // The link table and its resource column both come from the resource type, so the same
            // filter works for every type.
            DataTable links = NewFeatureLinkTable(resourceType, out resourceColumn);
            // The link rows are those whose resource column holds the code, ordered by the link's
            // own Code.
            Fill(dbParams, links, Q(links.Columns[resourceColumn]) + " = @0", Q(links.Columns["Code"]), resourceCode);
            return (BxPPSDataSet.IResourceFeatureDataTable)links;
        }

        public BxPPSDataSet.IResourceFeatureDataTable EmployeeFeaturesQuery(BxDBConnectionParams dbParams, string resourceCode)
        {
            // The Employee type is used, which reads the same link table that LaborResource would.
            return ResourceFeatureLinks(dbParams, BxPPSDataSet.VVOperationResourceTypeEnum.Employee, resourceCode);
        }

        public BxPPSDataSet.IResourceFeatureDataTable ToolFeaturesQuery(BxDBConnectionParams dbParams, string resourceCode)
        {
            return ResourceFeatureLinks(dbParams, BxPPSDataSet.VVOperationResourceTypeEnum.Tool, resourceCode);
        }

        public BxPPSDataSet.IResourceFeatureDataTable ConstraintFeaturesQuery(BxDBConnectionParams dbParams, string resourceCode)
        {
            return ResourceFeatureLinks(dbParams, BxPPSDataSet.VVOperationResourceTypeEnum.Constraint, resourceCode);
        }

        /// <summary>
        /// Fills the resource table with the resources that have the feature through an (active,
        /// when <paramref name="onlyActive"/>) link and are active themselves when asked for, and
        /// match the caller's WHERE text; all resources of the type when the feature is empty.
        /// </summary>
        private T ResourcesForFeature<T>(BxDBConnectionParams dbParams, T table, BxPPSDataSet.VVOperationResourceTypeEnum resourceType, string feature, string where, bool onlyActive) where T : DataTable
        {
            // The link table gives the subquery its source table and the column that names the
            // resource.
            string resourceColumn;
            DataTable links = NewFeatureLinkTable(resourceType, out resourceColumn);
            // With no feature there is no link condition at all. Otherwise the resource's Code
            // must appear among the links for that feature, and with onlyActive the link itself
            // must be active ('Y') too.
            string linked = string.IsNullOrEmpty(feature) ? null : Q(table.Columns["Code"]) + " IN (SELECT " + Q(links.Columns[resourceColumn]) + " FROM " + Q(links) + " WHERE " + Q(links.Columns["Feature"]) + " = @0"
                + (onlyActive ? " AND " + Q(links.Columns["IsActive"]) + " = 'Y'" : "") + ")";
            // And receives up to three conditions: the link test, the resource's own IsActive =
            // 'Y' when onlyActive, and the caller's WHERE text. The feature is always bound as @0,
            // even when unused, so a caller's WHERE text must not use @0 itself. Example: a tool
            // with feature F and onlyActive gives Code IN (links where Feature = @0 AND IsActive =
            // 'Y') AND IsActive = 'Y'.
            return Fill(dbParams, table, And(linked, onlyActive ? Q(table.Columns["IsActive"]) + " = 'Y'" : null, where), Q(table.Columns["Code"]), feature);
        }

        public BxPPSDataSet.WorkCenterDataTable WorkCentersQueryForFeature(BxDBConnectionParams dbParams, string feature, string where, bool onlyActive)
        {
            return ResourcesForFeature(dbParams, new BxPPSDataSet.WorkCenterDataTable(), BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter, feature, where, onlyActive);
        }

        public BxPPSDataSet.WorkCenterDataTable WorkCentersQueryForFeature(BxDBConnectionParams dbParams, string feature, bool onlyActive = false)
        {
            // This overload has no WHERE text; onlyActive defaults to false, so inactive resources
            // and inactive links count as well.
            return WorkCentersQueryForFeature(dbParams, feature, null, onlyActive);
        }

        public BxPPSDataSet.EmpResourceDataTable EmpResourcesQueryForFeature(BxDBConnectionParams dbParams, string feature, string where, bool onlyActive)
        {
            // The Employee type is used for every employee resource query here.
            return ResourcesForFeature(dbParams, new BxPPSDataSet.EmpResourceDataTable(), BxPPSDataSet.VVOperationResourceTypeEnum.Employee, feature, where, onlyActive);
        }

        public BxPPSDataSet.EmpResourceDataTable EmpResourcesQueryForFeature(BxDBConnectionParams dbParams, string feature, bool onlyActive = false)
        {
            return EmpResourcesQueryForFeature(dbParams, feature, null, onlyActive);
        }

        public BxPPSDataSet.EmpResourceDataTable EmployeesQueryForFeature(BxDBConnectionParams dbParams, string feature, string where, bool onlyActive)
        {
            // Same result as EmpResourcesQueryForFeature; the two names give the same query.
            return EmpResourcesQueryForFeature(dbParams, feature, where, onlyActive);
        }

        public BxPPSDataSet.EmpResourceDataTable EmployeesQueryForFeature(BxDBConnectionParams dbParams, string feature, bool onlyActive = false)
        {
            // Calls EmpResourcesQueryForFeature directly with no WHERE text, so it matches the
            // other overload.
            return EmpResourcesQueryForFeature(dbParams, feature, null, onlyActive);
        }

        public BxPPSDataSet.ToolDataTable ToolsQueryForFeature(BxDBConnectionParams dbParams, string feature, string where, bool onlyActive)
        {
            // Tools are matched through the tool feature links by ToolCode.
            return ResourcesForFeature(dbParams, new BxPPSDataSet.ToolDataTable(), BxPPSDataSet.VVOperationResourceTypeEnum.Tool, feature, where, onlyActive);
        }

        public BxPPSDataSet.ToolDataTable ToolsQueryForFeature(BxDBConnectionParams dbParams, string feature, bool onlyActive = false)
        {
            return ToolsQueryForFeature(dbParams, feature, null, onlyActive);
        }

        public BxPPSDataSet.ConstraintDataTable ConstraintsQueryForFeature(BxDBConnectionParams dbParams, string feature, string where, bool onlyActive)
        {
            // Constraints are matched through the constraint feature links by ConstraintCode.
            return ResourcesForFeature(dbParams, new BxPPSDataSet.ConstraintDataTable(), BxPPSDataSet.VVOperationResourceTypeEnum.Constraint, feature, where, onlyActive);
        }

        public BxPPSDataSet.ConstraintDataTable ConstraintsQueryForFeature(BxDBConnectionParams dbParams, string feature, bool onlyActive = false)
        {
            return ConstraintsQueryForFeature(dbParams, feature, null, onlyActive);
        }

        /// <summary>The codes of the resources of the type that have the feature (all of the type when the feature is empty); none for a type without resources of its own (All, Any...).</summary>
        public List<string> ResourceCodesQueryForResourceFeatures(BxDBConnectionParams dbParams, BxPPSDataSet.VVOperationResourceTypeEnum resourceType, string feature, bool onlyActive)
        {
            // The allowed types are exactly those NewResourceTable can build. Any other type gets
            // an empty list here instead of the ArgumentException the table factory would throw.
            if (!new[] { BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter, BxPPSDataSet.VVOperationResourceTypeEnum.Employee, BxPPSDataSet.VVOperationResourceTypeEnum.LaborResource,
                BxPPSDataSet.VVOperationResourceTypeEnum.Tool, BxPPSDataSet.VVOperationResourceTypeEnum.Constraint }.Contains(resourceType))
                return new List<string>();
            // No extra WHERE text is passed, so only the feature and onlyActive narrow the result,
            // and the rows come back ordered by Code.
            DataTable table = ResourcesForFeature(dbParams, NewResourceTable(resourceType), resourceType, feature, null, onlyActive);
            // A row whose Code is DBNull would make the string cast throw InvalidCastException.
            return table.Rows.Cast<DataRow>().Select(r => (string)r["Code"]).ToList();
        }

        #endregion

        #region resource allocations

        /// <summary>The allocation column that names the resource of the type.</summary>
        private static DataColumn ResourceCodeColumn(DataTable table, BxPPSDataSet.VVOperationResourceTypeEnum resourceType)
        {
            // The column is looked up by name, so the same switch serves both the allocation table
            // and the capacity segment table, which have these code columns. A table without the
            // column gives null.
            switch (resourceType)
            {
                case BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter:
                    return table.Columns["WorkCenterCode"];
                case BxPPSDataSet.VVOperationResourceTypeEnum.Employee:
                case BxPPSDataSet.VVOperationResourceTypeEnum.LaborResource:
                    return table.Columns["EmployeeResCode"];
                case BxPPSDataSet.VVOperationResourceTypeEnum.Tool:
                    return table.Columns["ToolCode"];
                case BxPPSDataSet.VVOperationResourceTypeEnum.Constraint:
                    return table.Columns["ConstraintCode"];
                default:
                    throw new ArgumentException("Unhandled resource type: " + resourceType);
            }
        }

        public BxPPSDataSet.ResourceAllocationDataTable ResourceAllocationQuery(BxDBConnectionParams dbParams, string where, string orderBy)
        {
            BxPPSDataSet.ResourceAllocationDataTable table = new BxPPSDataSet.ResourceAllocationDataTable();
            // Only null falls back to the default order; an empty string is passed on as it is.
            return Fill(dbParams, table, where, orderBy ?? AllocationOrder(table));
        }

        private static string AllocationOrder(BxPPSDataSet.ResourceAllocationDataTable table)
        {
            // Start date, then start time, then Code, so allocations that start at the same moment
            // still come back in a fixed order.
            return Q(table.DateFromColumn) + ", " + Q(table.TimeFromColumn) + ", " + Q(table.CodeColumn);
        }

        public BxPPSDataSet.ResourceAllocationRow ResourceAllocationGetByCode(BxDBConnectionParams dbParams, string code)
        {
            BxPPSDataSet.ResourceAllocationDataTable table = new BxPPSDataSet.ResourceAllocationDataTable();
            // First yields null when no allocation has the code, and that null flows through the
            // checks below.
            BxPPSDataSet.ResourceAllocationRow row = First<BxPPSDataSet.ResourceAllocationRow>(Fill(dbParams, table, Q(table.CodeColumn) + " = @0", null, code));
            // the operation (its item's name) and its order's product, which the job scheduling control panel shows on the allocation's bar
            BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation = row == null || row.IsProductionOrderOperationIDNull() ? null : ProdOrderOperationGetByCode(dbParams, row.ProductionOrderOperationID);
            if (operation != null)
            {
                // Two separate item lookups: one for the operation's item and one for the order's
                // main product. Either can come back null.
                BxPPSDataSet.ItemsRow item = ItemsGetByItemCode(dbParams, operation.OperationCode), product = ItemsGetByItemCode(dbParams, operation.MainProductCode);
                row.OperationCodeTrans = operation.OperationCode;
                row.OperationNameTrans = item == null ? "" : item.ItemNameSBO;
                row.MainProductCodeTrans = operation.MainProductCode;
                row.MainProductNameTrans = product == null ? "" : product.ItemNameSBO;
                // The Trans fields are display values only. Accepting the changes keeps them from
                // counting as changes of the row, so a later save of this row does not see it as
                // modified.
                row.AcceptChanges();
            }
            return row;
        }

        public BxPPSDataSet.ResourceAllocationRow ResourceAllocationGetByCodeInner(BxIADONETTransaction tx, string code)
        {
            BxPPSDataSet.ResourceAllocationDataTable table = new BxPPSDataSet.ResourceAllocationDataTable();
            // This uses the caller's transaction and, unlike ResourceAllocationGetByCode, leaves
            // the Trans display fields empty.
            return First<BxPPSDataSet.ResourceAllocationRow>(Fill(tx, table, Q(table.CodeColumn) + " = @0", null, code));
        }

        /// <summary>Stores the new allocation row inside the caller's transaction.</summary>
        public void ResourceAllocationCreateInner(BxIADONETTransaction tx, BxPPSDataSet.ResourceAllocationRow allocationRow)
        {
            // A new table of its own holds the copy, so the caller's row and its table are not
            // changed by the save.
            BxPPSDataSet.ResourceAllocationDataTable table = new BxPPSDataSet.ResourceAllocationDataTable();
            // The ItemArray values become a new Added row in this table.
            table.Rows.Add(allocationRow.ItemArray); // ImportRow would skip a row not yet in a table (as the forms make it)
            // the forms name the resource in ResourceCodeTrans only; it is stored in the code field of its type
            if (table.Rows[0].IsNull(ResourceCodeColumn(table, allocationRow.ResourceType)))
                table.Rows[0][ResourceCodeColumn(table, allocationRow.ResourceType)] = table.Rows[0][table.ResourceCodeTransColumn];
            // AcceptChanges followed by SetAdded leaves the row Added with the values set above,
            // so Save inserts it.
            table.Rows[0].AcceptChanges();
            table.Rows[0].SetAdded();
            Save(tx, table);
            // Save can leave a different Code on the stored row. It is copied back so the caller's
            // row carries the stored code, and the caller's row is only touched when the code
            // changed.
            if (allocationRow.Code != ((BxPPSDataSet.ResourceAllocationRow)table.Rows[0]).Code)
                allocationRow.Code = ((BxPPSDataSet.ResourceAllocationRow)table.Rows[0]).Code;
        }

        public void ResourceAllocationDeleteByCodesInner(BxIADONETTransaction tx, IEnumerable<string> codes)
        {
            BxPPSDataSet.ResourceAllocationDataTable table = new BxPPSDataSet.ResourceAllocationDataTable();
            // The codes are put into one list that binds to @0. The callers in this file only call
            // this with at least one code.
            Execute(tx, "DELETE FROM " + Q(table) + " WHERE " + Q(table.CodeColumn) + " IN (@0)", codes.ToList());
        }

        public BxPPSDataSet.ResourceAllocationDataTable ResourceAllocationsQueryByOperationID(BxDBConnectionParams dbParams, string operationID)
        {
            BxPPSDataSet.ResourceAllocationDataTable table = new BxPPSDataSet.ResourceAllocationDataTable();
            // Rows come in allocation order: start date, start time, then Code.
            return Fill(dbParams, table, Q(table.ProductionOrderOperationIDColumn) + " = @0", AllocationOrder(table), operationID);
        }

        public BxPPSDataSet.ResourceAllocationDataTable ResourceAllocationsGetByProdOrderDocEntries(BxDBConnectionParams dbParams, IEnumerable<int> docEntries)
        {
            BxPPSDataSet.ResourceAllocationDataTable table = new BxPPSDataSet.ResourceAllocationDataTable();
            // Every doc entry in the list binds to @0 as one IN list.
            return Fill(dbParams, table, Q(table.ProductionOrderDocEntryColumn) + " IN (@0)", AllocationOrder(table), docEntries.ToList());
        }

        /// <summary>The order's allocations that have not ended yet (ending today or later).</summary>
        public BxPPSDataSet.ResourceAllocationDataTable ResourceAllocationGetOpenByProdOrderDocEntry(BxDBConnectionParams dbParams, int docEntry)
        {
            BxPPSDataSet.ResourceAllocationDataTable table = new BxPPSDataSet.ResourceAllocationDataTable();
            // The test is on the end date against DateTime.Today, so an allocation ending today
            // still counts as open, and its end time is not looked at.
            return Fill(dbParams, table, And(Q(table.ProductionOrderDocEntryColumn) + " = @0", Q(table.DateToColumn) + " >= @1"), AllocationOrder(table), docEntry, DateTime.Today);
        }

        /// <summary>The order's allocations of one resource type, inside the caller's transaction.</summary>
        public BxPPSDataSet.ResourceAllocationDataTable ResourceAllocationGetByProdOrderDocEntryInsideTransaction(int docEntry, BxPPSDataSet.VVOperationResourceTypeEnum resourceType, BxIADONETTransaction tx)
        {
            BxPPSDataSet.ResourceAllocationDataTable table = new BxPPSDataSet.ResourceAllocationDataTable();
            // The resource type is bound as @1, so only that type's allocations of the order come
            // back, read inside the caller's transaction.
            return Fill(tx, table, And(Q(table.ProductionOrderDocEntryColumn) + " = @0", Q(table.ResourceTypeColumn) + " = @1"), AllocationOrder(table), docEntry, resourceType);
        }

        /// <summary>The work center allocations of the order.</summary>
        public BxPPSDataSet.ResourceAllocationDataTable WorkCenterAllocationsQueryByProdOrderDocEntry(BxDBConnectionParams dbParams, int docEntry)
        {
            BxPPSDataSet.ResourceAllocationDataTable table = new BxPPSDataSet.ResourceAllocationDataTable();
            // Same query as the transactional one above, fixed to work centers and run on the
            // connection parameters.
            return Fill(dbParams, table, And(Q(table.ProductionOrderDocEntryColumn) + " = @0", Q(table.ResourceTypeColumn) + " = @1"), AllocationOrder(table), docEntry, BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter);
        }

        /// <summary>
        /// Removes the allocations of the resource and frees the capacity segments they held, in
        /// one transaction.
        /// </summary>
        public void ResourceAllocationDeleteAndResourceCapacitySegmentsSetFreeByResourceAllocationCodes(BxDBConnectionParams dbParams, BxPPSDataSet.VVOperationResourceTypeEnum resourceType, string resourceCode, object application)
        {
            // Both tables are used only inside the transaction: the allocations are read there,
            // and the segment table supplies the table and column names.
            BxPPSDataSet.ResourceAllocationDataTable allocations = new BxPPSDataSet.ResourceAllocationDataTable();
            BxPPSDataSet.ResourceCapacitySegmentDataTable segments = new BxPPSDataSet.ResourceCapacitySegmentDataTable();
            InTransaction(dbParams, tx =>
            {
                // The allocations are chosen by resource type and by the type's own code column,
                // for example EmployeeResCode for an employee.
                Fill(tx, allocations, And(Q(allocations.ResourceTypeColumn) + " = @0", Q(ResourceCodeColumn(allocations, resourceType)) + " = @1"), null, resourceType, resourceCode);
                List<string> codes = Codes(allocations);
                // When nothing is allocated, no update or delete statement runs.
                if (codes.Count == 0)
                    return;
                // The segments are freed before the allocations are deleted. They become free
                // ('Y') and lose their allocation code, so no segment is left pointing at a
                // removed allocation.
                Execute(tx, "UPDATE " + Q(segments) + " SET " + Q(segments.IsFreeColumn) + " = 'Y', " + Q(segments.ResourceAllocationCodeColumn) + " = NULL WHERE " + Q(segments.ResourceAllocationCodeColumn) + " IN (@0)", codes);
                ResourceAllocationDeleteByCodesInner(tx, codes);
            });
        }

        /// <summary>
        /// Links the resource's capacity segments again in the order of their start (each to its
        /// previous and next one, with their dates); the number of segments whose links changed.
        /// </summary>
        public int ResourceCapacitySegmentReChain(BxDBConnectionParams dbParams, BxPPSDataSet.VVOperationResourceTypeEnum resourceType, string resourceCode)
        {
            // The count is set inside the transaction's lambda and returned once the transaction
            // call has returned.
            BxPPSDataSet.ResourceCapacitySegmentDataTable table = new BxPPSDataSet.ResourceCapacitySegmentDataTable();
            int changed = 0;
            InTransaction(dbParams, tx =>
            {
                // The segments are read in start order, with Code as the tie-break. That order is
                // the chain being rebuilt.
                Fill(tx, table, And(Q(table.ResourceTypeColumn) + " = @0", Q(ResourceCodeColumn(table, resourceType)) + " = @1"), Q(table.DateFromColumn) + ", " + Q(table.TimeFromColumn) + ", " + Q(table.CodeColumn), resourceType, resourceCode);
                List<BxPPSDataSet.ResourceCapacitySegmentRow> rows = table.Cast<BxPPSDataSet.ResourceCapacitySegmentRow>().ToList();
                for (int i = 0; i < rows.Count; i++)
                {
                    BxPPSDataSet.ResourceCapacitySegmentRow row = rows[i];
                    // The first segment has no previous one and the last has no next one, so both
                    // ends get "" and never null.
                    string prev = i > 0 ? rows[i - 1].Code : "";
                    string next = i + 1 < rows.Count ? rows[i + 1].Code : "";
                    // A stored null counts as "", so the chain ends already stored as null are not
                    // rewritten. Only the codes are compared: a segment with the right codes but
                    // old neighbour dates is skipped. Example: A, B, C with B stored as A/D gives
                    // B the links A/C and counts one change.
                    if ((row.IsPrevCodeNull() ? "" : row.PrevCode) == prev && (row.IsNextCodeNull() ? "" : row.NextCode) == next)
                        continue;
                    row.PrevCode = prev;
                    row.NextCode = next;
                    // The neighbour dates are the neighbours' start dates, and NULL_Date at the
                    // ends.
                    row.PrevSegmentDate = i > 0 ? rows[i - 1].DateFrom : BxCoreUtility.NULL_Date;
                    row.NextSegmentDate = i + 1 < rows.Count ? rows[i + 1].DateFrom : BxCoreUtility.NULL_Date;
                    changed++;
                }
                // Save runs even when nothing changed; the table then holds no modified rows.
                Save(tx, table);
            });
            return changed;
        }

        /// <summary>The allocations of the work centers (or other resources with those codes) that overlap the days from..to.</summary>
        public BxPPSDataSet.ResourceAllocationDataTable ResourceAllocationQueryByDateAndResourceIdentifiers(BxDBConnectionParams dbParams, List<string> resourceCodes, DateTime dateFrom, DateTime dateTo)
        {
            BxPPSDataSet.ResourceAllocationDataTable table = new BxPPSDataSet.ResourceAllocationDataTable();
            // One code list is matched against all four resource code columns through the same @0.
            // With ["WC1"], a work center or an employee with code WC1 matches alike.
            string anyResource = "(" + string.Join(" OR ", new[] { table.WorkCenterCodeColumn, table.EmployeeResCodeColumn, table.ToolCodeColumn, table.ConstraintCodeColumn }.Select(c => Q(c) + " IN (@0)")) + ")";
            // Two date ranges overlap when one ends on or after the other starts and starts on or
            // before the other ends. Example: an allocation on days 3 to 5 and the days 5 to 7
            // match, because 5 >= 5 and 3 <= 7.
            return Fill(dbParams, table, And(anyResource, Q(table.DateToColumn) + " >= @1", Q(table.DateFromColumn) + " <= @2"), AllocationOrder(table), resourceCodes, dateFrom.Date, dateTo.Date);
        }

        /// <summary>The allocations of the resources of one type that overlap the days from..to.</summary>
        public BxPPSDataSet.ResourceAllocationDataTable ResourceAllocationsQueryByResourcesAndWithinDays(BxDBConnectionParams dbParams, BxPPSDataSet.VVOperationResourceTypeEnum resourceType, IEnumerable<string> resourceCodes, DateTime dateFrom, DateTime dateTo)
        {
            BxPPSDataSet.ResourceAllocationDataTable table = new BxPPSDataSet.ResourceAllocationDataTable();
            // The type binds to @0 and the codes to @1, so equal codes of another resource type do
            // not match. The day bounds are the same as in the query above.
            return Fill(dbParams, table, And(Q(table.ResourceTypeColumn) + " = @0", Q(ResourceCodeColumn(table, resourceType)) + " IN (@1)", Q(table.DateToColumn) + " >= @2", Q(table.DateFromColumn) + " <= @3"),
                AllocationOrder(table), resourceType, resourceCodes.ToList(), dateFrom.Date, dateTo.Date);
        }

        /// <summary>The unavailabilities on the resources of the allocations that overlap their time span, inside the caller's transaction.</summary>
        public BxPPSDataSet.ResourceAllocationDataTable ResourceAllocationsQueryUnavailableForAllocationsInTX(BxPPSDataSet.ResourceAllocationDataTable allocations, BxIADONETTransaction tx)
        {
            BxPPSDataSet.ResourceAllocationDataTable table = new BxPPSDataSet.ResourceAllocationDataTable();
            // Deleted rows are skipped, because their Current values cannot be read.
            List<BxPPSDataSet.ResourceAllocationRow> rows = allocations.Cast<BxPPSDataSet.ResourceAllocationRow>().Where(r => r.RowState != DataRowState.Deleted).ToList();
            if (rows.Count == 0)
                return table;
            List<string> parts = new List<string>();
            // @0 is the unavailability kind; @1 and @2 span all given rows, from the earliest
            // start to the latest end. The values are used as they are, without cutting them to
            // the date.
            List<object> args = new List<object> { BxPPSDataSet.VVAllocationTypeEnum.IsUnavailability, rows.Min(r => r.DateFrom), rows.Max(r => r.DateTo) };
            foreach (DataColumn column in new[] { table.WorkCenterCodeColumn, table.EmployeeResCodeColumn, table.ToolCodeColumn, table.ConstraintCodeColumn })
            {
                // For each code column the distinct codes that are neither null nor empty are
                // gathered from the rows. The parameter number is the count of arguments so far,
                // so with work center and tool codes the parts use @3 and @4.
                List<string> codes = rows.Where(r => !r.IsNull(column.ColumnName) && !BxCoreUtility.IsEmpty((string)r[column.ColumnName])).Select(r => (string)r[column.ColumnName]).Distinct().ToList();
                if (codes.Count == 0)
                    continue;
                parts.Add(Q(column) + " IN (@" + args.Count + ")");
                args.Add(codes);
            }
            // When no row names any resource, no query is made.
            if (parts.Count == 0)
                return table;
            // The per-column IN parts are joined with OR and passed to And as one condition,
            // together with the kind and the overlap test.
            return Fill(tx, table, And(Q(table.AllocationTypeColumn) + " = @0", Q(table.DateToColumn) + " >= @1", Q(table.DateFromColumn) + " <= @2", string.Join(" OR ", parts)), AllocationOrder(table), args.ToArray());
        }

        /// <summary>The allocations of operations that run between the days from..to; with <paramref name="onlyOperations"/> no unavailabilities.</summary>
        public BxPPSDataSet.ResourceAllocationDataTable ResourceAllocationsQueryReleasedBetweenDates(BxDBConnectionParams dbParams, DateTime dateFrom, DateTime dateTo, bool onlyOperations)
        {
            BxPPSDataSet.ResourceAllocationDataTable table = new BxPPSDataSet.ResourceAllocationDataTable();
            // With onlyOperations only rows with an order doc entry above zero come back. A NULL
            // doc entry fails that SQL comparison too.
            return Fill(dbParams, table, And(Q(table.DateToColumn) + " >= @0", Q(table.DateFromColumn) + " <= @1", onlyOperations ? Q(table.ProductionOrderDocEntryColumn) + " > 0" : null),
                AllocationOrder(table), dateFrom.Date, dateTo.Date);
        }

        /// <summary>Stores the rows of <paramref name="updateTable"/> and removes the allocations of <paramref name="deleteTable"/>, inside the caller's transaction.</summary>
        public void ResourceAllocationUpdateAndDeleteInTX(BxPPSDataSet.ResourceAllocationDataTable updateTable, BxPPSDataSet.ResourceAllocationDataTable deleteTable, BxIADONETTransaction tx)
        {
            // The stored rows are saved first, and the removals then go out as one DELETE by code.
            if (updateTable != null)
                Save(tx, updateTable);
            // Codes reads the Original version of deleted rows, so rows of the delete table in any
            // state give their code.
            if (deleteTable != null && deleteTable.Rows.Count > 0)
                ResourceAllocationDeleteByCodesInner(tx, Codes(deleteTable));
        }

        /// <summary>The Code of every row, deleted rows included.</summary>
        private static List<string> Codes(DataTable table)
        {
            DataColumn code = table.Columns["Code"];
            // The cast to string throws when a Code is DBNull.
            return table.Rows.Cast<DataRow>().Select(r => (string)(r.RowState == DataRowState.Deleted ? r[code, DataRowVersion.Original] : r[code])).ToList();
        }

        #endregion

        #region capacity segments

        public BxPPSDataSet.ResourceCapacitySegmentDataTable ResourceCapacitySegmentQueryByDateAndResourceTypeAndIdentifiers(BxDBConnectionParams dbParams, BxDictionary<BxPPSDataSet.VVOperationResourceTypeEnum, List<string>> resourceCodesByType, DateTime dateFrom, DateTime dateTo, bool withAllocations)
        {
            // The transaction is only for reading and is disposed by the using block after the
            // inner query.
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
                return ResourceCapacitySegmentQueryByDateAndResourceTypeAndIdentifiersInner(tx, resourceCodesByType, dateFrom, dateTo, withAllocations);
        }

        /// <summary>
        /// The segments of the resources (by type and code; an empty code list means every resource
        /// of the type) starting within the days from..to, each end open when it is the empty date.
        /// </summary>
        public BxPPSDataSet.ResourceCapacitySegmentDataTable ResourceCapacitySegmentQueryByDateAndResourceTypeAndIdentifiersInner(BxIADONETTransaction tx, BxDictionary<BxPPSDataSet.VVOperationResourceTypeEnum, List<string>> resourceCodesByType, DateTime dateFrom, DateTime dateTo, bool withAllocations)
        {
            BxPPSDataSet.ResourceCapacitySegmentDataTable table = new BxPPSDataSet.ResourceCapacitySegmentDataTable();
            List<string> parts = new List<string>();
            List<object> args = new List<object>();
            // Each resource type adds one bracketed condition to an OR. With {WorkCenter: [A, B],
            // Tool: []} this gives (ResourceType = @0 AND WorkCenterCode IN (@1)) OR (ResourceType
            // = @2), and the arguments are WorkCenter, [A, B] and Tool.
            foreach (KeyValuePair<BxPPSDataSet.VVOperationResourceTypeEnum, List<string>> pair in resourceCodesByType)
            {
                string typePart = Q(table.ResourceTypeColumn) + " = @" + args.Count;
                args.Add(pair.Key);
                // A null or empty code list leaves out the code condition, so every resource of
                // that type matches.
                if (pair.Value != null && pair.Value.Count > 0)
                {
                    typePart += " AND " + Q(ResourceCodeColumn(table, pair.Key)) + " IN (@" + args.Count + ")";
                    args.Add(pair.Value);
                }
                parts.Add("(" + typePart + ")");
            }
            // An empty map gives an empty table without a query.
            if (parts.Count == 0)
                return table;
            string fromPart = null, toPart = null;
            // An empty from-date leaves out the lower bound.
            if (!BxCoreUtility.IsEmpty(dateFrom))
            {
                fromPart = Q(table.DateFromColumn) + " >= @" + args.Count;
                args.Add(dateFrom.Date);
            }
            // The upper bound also tests the segment's start. It is left out for an empty date or
            // for DateTime.MaxValue's date.
            if (!BxCoreUtility.IsEmpty(dateTo) && dateTo < DateTime.MaxValue.Date)
            {
                toPart = Q(table.DateFromColumn) + " <= @" + args.Count;
                args.Add(dateTo.Date);
            }
            // The dates take the next free parameter numbers, for example @3 and @4 after the
            // three arguments of the example above.
            return Fill(tx, table, And(string.Join(" OR ", parts), fromPart, toPart), Q(table.DateFromColumn) + ", " + Q(table.TimeFromColumn), args.ToArray());
        }

        public void ResourceCapacitySegmentUpdateAndDelete(BxDBConnectionParams dbParams, BxPPSDataSet.ResourceCapacitySegmentDataTable updateTable, BxPPSDataSet.ResourceCapacitySegmentDataTable deleteTable)
        {
            // The inner method runs inside one transaction opened from the connection parameters.
            InTransaction(dbParams, tx => ResourceCapacitySegmentUpdateAndDeleteInner(tx, updateTable, deleteTable));
        }

        /// <summary>Stores the segments of <paramref name="updateTable"/> (new ones are added) and removes those of <paramref name="deleteTable"/>.</summary>
        public void ResourceCapacitySegmentUpdateAndDeleteInner(BxIADONETTransaction tx, BxPPSDataSet.ResourceCapacitySegmentDataTable updateTable, BxPPSDataSet.ResourceCapacitySegmentDataTable deleteTable)
        {
            // Save writes the update table's rows, with new rows added.
            if (updateTable != null)
                Save(tx, updateTable);
            // Removal is by code in one DELETE, taking deleted rows' codes from their Original
            // version. It is skipped when the table is empty.
            if (deleteTable != null && deleteTable.Rows.Count > 0)
                Execute(tx, "DELETE FROM " + Q(deleteTable) + " WHERE " + Q(deleteTable.CodeColumn) + " IN (@0)", Codes(deleteTable));
        }

        #endregion
    }
}
