// The add-on's database maintenance: indexes, foreign keys and check constraints derived from the data
// set, their validation and repair, the upgrade migrations and the clean-up jobs of the tools menu.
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
        /// <summary>The relations of the data set between two stored tables, on one column each.</summary>
        private static IEnumerable<DataRelation> StoredRelations()
        {
            return BxPPSDataSet.Me.Relations.Cast<DataRelation>().Where(r => r.ChildColumns.Length == 1
                && !BxCoreUtility.IsTransientColumn(r.ChildColumns[0]) && !BxCoreUtility.IsTransientColumn(r.ParentColumns[0])
                && r.ChildTable.ExtendedProperties.ContainsKey("DBTableName") && r.ParentTable.ExtendedProperties.ContainsKey("DBTableName"));
        }

        /// <summary>The condition on the child table of a relation for its rows whose parent is missing.</summary>
        private static string Orphans(DataRelation relation)
        {
            DataColumn child = relation.ChildColumns[0], parent = relation.ParentColumns[0];
            return Q(child) + " IS NOT NULL AND NOT EXISTS (SELECT 1 FROM " + Q(relation.ParentTable) + " P WHERE P." + Q(parent) + " = " + Q(relation.ChildTable) + "." + Q(child) + ")";
        }

        private static IEnumerable<string> AddOnTableNames()
        {
            return BxADONETDatabaseSetup.StoredTables(BxPPSDataSet.Me).Select(t => t.DBTableName()).Distinct();
        }

        /// <summary>Drops the constraints of the kind ("FOREIGN KEY", "CHECK") from the data set's tables.</summary>
        private static void DropConstraints(BxIADONETTransaction tx, string type)
        {
            List<string> tables = AddOnTableNames().ToList();
            DataTable constraints = tx.Query("SELECT TABLE_NAME, CONSTRAINT_NAME FROM information_schema.TABLE_CONSTRAINTS WHERE TABLE_SCHEMA = DATABASE() AND CONSTRAINT_TYPE = @t", "@t", type);
            foreach (DataRow c in constraints.Rows)
                if (tables.Contains((string)c["TABLE_NAME"]))
                    tx.ExecuteSQL("ALTER TABLE [" + c["TABLE_NAME"] + "] " + (type == "CHECK" ? "DROP CONSTRAINT [" : "DROP FOREIGN KEY [") + c["CONSTRAINT_NAME"] + "]");
        }

        /// <summary>
        /// Adds the look-up indexes the add-on's queries need: one on the child column of each relation
        /// of the data set (on the client's tables too, where the column is one of the add-on's fields).
        /// </summary>
        public void AddIncludesForIndexesAndSBOIndexes(BxIDALTransaction tx)
        {
            BxIADONETTransaction adoTx = (BxIADONETTransaction)tx;
            foreach (DataRelation relation in StoredRelations())
            {
                DataColumn column = relation.ChildColumns[0];
                string table = relation.ChildTable.DBTableName();
                if (!table.StartsWith("@", StringComparison.Ordinal) && !BxCoreUtility.IsUserDefinedField(column))
                    continue;
                string name = "IX_" + table.TrimStart('@') + "_" + column.DBColumnName();
                if (name.Length > 64)
                    name = name.Substring(0, 64);
                if (adoTx.Query("SELECT 1 FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @t AND COLUMN_NAME = @c", "@t", table, "@c", column.DBColumnName()).Rows.Count == 0
                    || adoTx.Query("SELECT 1 FROM information_schema.STATISTICS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @t AND INDEX_NAME = @i", "@t", table, "@i", name).Rows.Count > 0)
                    continue;
                adoTx.ExecuteSQL("CREATE INDEX [" + name + "] ON " + Q(relation.ChildTable) + " (" + Q(column) + ")");
            }
        }

        public void AddIncludesForIndexesAndSBOIndexes(BxDBConnectionParams dbParams)
        {
            InTransaction(dbParams, tx => AddIncludesForIndexesAndSBOIndexes((BxIDALTransaction)tx));
        }

        /// <summary>Drops the check constraints of the add-on's tables (they are installed again after an upgrade).</summary>
        public void RemoveCheckConstraints(BxIDALTransaction tx)
        {
            DropConstraints((BxIADONETTransaction)tx, "CHECK");
        }

        public void RemoveCheckConstraints(BxDBConnectionParams dbParams)
        {
            InTransaction(dbParams, tx => DropConstraints(tx, "CHECK"));
        }

        /// <summary>Drops the foreign keys of the add-on's tables.</summary>
        public void RemoveFKConstraints(BxIDALTransaction tx)
        {
            DropConstraints((BxIADONETTransaction)tx, "FOREIGN KEY");
        }

        public void RemoveFKConstraints(BxDBConnectionParams dbParams)
        {
            InTransaction(dbParams, tx => DropConstraints(tx, "FOREIGN KEY"));
        }

        /// <summary>Installs the foreign keys of the data set's relations (after clearing the references that point nowhere).</summary>
        public void InstallFKConstraints(BxDBConnectionParams dbParams)
        {
            FKConstraintsSetNull(dbParams);
            new BxADONETDatabaseSetup(dbParams) { InstallForeignKeys = true }.SetupOrUpgradeFromDataSet(BxPPSDataSet.Me);
        }

        /// <summary>
        /// Installs the add-on's custom constraints: each valid-value field of the add-on's tables only
        /// takes the values of its VV enum (or NULL).
        /// </summary>
        public void InstallTriggers(BxIDALTransaction tx)
        {
            BxIADONETTransaction adoTx = (BxIADONETTransaction)tx;
            foreach (DataTable table in BxADONETDatabaseSetup.StoredTables(BxPPSDataSet.Me).Where(t => t.DBTableName().StartsWith("@", StringComparison.Ordinal)))
            {
                HashSet<string> existing = BxADONETDatabaseSetup.ExistingColumns((BxADONETTransaction)adoTx, table.DBTableName());
                foreach (DataColumn column in BxADONETTransaction.PersistentColumns(table))
                {
                    Type enumType = typeof(BxPPSDataSet).GetNestedType(Convert.ToString(column.ExtendedProperties["ClrType"]));
                    if (enumType == null || !enumType.IsEnum || !existing.Contains(column.DBColumnName()))
                        continue;
                    string name = ("CK_" + table.DBTableName().TrimStart('@') + "_" + column.DBColumnName());
                    if (name.Length > 64)
                        name = name.Substring(0, 64);
                    string values = string.Join(", ", Enum.GetValues(enumType).Cast<object>().Select(v => Convert.ToInt32(v)).Distinct());
                    if (Convert.ToInt32(adoTx.ExecuteScalar("SELECT COUNT(*) FROM " + Q(table) + " WHERE " + Q(column) + " NOT IN (" + values + ")")) > 0)
                        continue; // stored values outside the valid ones: the field stays unchecked rather than the setup failing
                    adoTx.ExecuteSQL("ALTER TABLE " + Q(table) + " ADD CONSTRAINT [" + name + "] CHECK (" + Q(column) + " IS NULL OR " + Q(column) + " IN (" + values + "))");
                }
            }
        }

        /// <summary>Clears the references of the add-on's rows whose referenced row does not exist, so that foreign keys can be installed.</summary>
        public void FKConstraintsSetNull(BxDBConnectionParams dbParams)
        {
            InTransaction(dbParams, tx =>
            {
                foreach (DataRelation relation in StoredRelations())
                    tx.ExecuteSQL("UPDATE " + Q(relation.ChildTable) + " SET " + Q(relation.ChildColumns[0]) + " = NULL WHERE " + Orphans(relation));
            });
        }

        /// <summary>The relations of the data set that rows of the database break, as "table.field → table.field (n)", comma separated; "" when all hold.</summary>
        public string ValidateFKConstraints(BxDBConnectionParams dbParams)
        {
            List<string> invalid = new List<string>();
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                foreach (DataRelation relation in StoredRelations())
                {
                    int count = Convert.ToInt32(tx.ExecuteScalar("SELECT COUNT(*) FROM " + Q(relation.ChildTable) + " WHERE " + Orphans(relation)));
                    if (count > 0)
                        invalid.Add(relation.ChildTable.DBTableName() + "." + relation.ChildColumns[0].DBColumnName() + " -> "
                            + relation.ParentTable.DBTableName() + "." + relation.ParentColumns[0].DBColumnName() + " (" + count + ")");
                }
                tx.Commit();
            }
            return string.Join(", ", invalid);
        }

        /// <summary>The tables (quoted names) whose BxID field (U_BXPBxID) holds a value more than once, comma separated; "" when all are unique.</summary>
        public string ValidateBxIDColumns(BxDBConnectionParams dbParams, List<string> tableNames)
        {
            List<string> invalid = new List<string>();
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                foreach (string table in tableNames)
                {
                    object duplicates = tx.ExecuteScalar("SELECT COUNT(*) FROM (SELECT [U_BXPBxID] FROM " + table + " WHERE [U_BXPBxID] IS NOT NULL GROUP BY [U_BXPBxID] HAVING COUNT(*) > 1) D");
                    if (Convert.ToInt32(duplicates) > 0)
                        invalid.Add(table);
                }
                tx.Commit();
            }
            return string.Join(", ", invalid);
        }

        /// <summary>
        /// The upgrade from the databases that kept the operation times in the operation's time unit:
        /// the *InSeconds fields of operations become seconds (times the unit's length in seconds).
        /// </summary>
        public void UpgradeDBFromVersion1135_ChangeSeconds(BxDBConnectionParams dbParams)
        {
            BxPPSDataSet.TimeUnitsDataTable units = new BxPPSDataSet.TimeUnitsDataTable();
            InTransaction(dbParams, tx =>
            {
                foreach (DataTable table in new DataTable[] { new BxPPSDataSet.ManufacturingOperationDataTable(), new BxPPSDataSet.ProductTreeOperationDataTable(), new BxPPSDataSet.ProductionOrderOperationDataTable() })
                {
                    DataColumn uom = table.Columns["OperationTimeUoM"];
                    foreach (DataColumn column in table.Columns.Cast<DataColumn>().Where(c => c.ColumnName.EndsWith("InSeconds", StringComparison.Ordinal)))
                        tx.ExecuteSQL("UPDATE " + Q(table) + " SET " + Q(column) + " = " + Q(column) + " * (SELECT U." + Q(units.SecondsColumn) + " FROM " + Q(units)
                            + " U WHERE U." + Q(units.CodeColumn) + " = " + Q(table) + "." + Q(uom) + ") WHERE " + Q(uom) + " IN (SELECT " + Q(units.CodeColumn) + " FROM " + Q(units)
                            + " WHERE " + Q(units.SecondsColumn) + " > 0)");
                }
            });
        }

        /// <summary>The work centers saved with an amount of 0 (older versions) get the amount 1, in their capacity segments too.</summary>
        public void UpdateWorkCenterAmounts(BxDBConnectionParams dbParams)
        {
            BxPPSDataSet.ResourceCapacitySegmentDataTable segments = new BxPPSDataSet.ResourceCapacitySegmentDataTable();
            InTransaction(dbParams, tx => Execute(tx, "UPDATE " + Q(segments) + " SET " + Q(segments.AmountColumn) + " = 1 WHERE ("
                + Q(segments.AmountColumn) + " IS NULL OR " + Q(segments.AmountColumn) + " = 0) AND " + Q(segments.ResourceTypeColumn) + " = @0",
                BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter));
        }

        /// <summary>The migrations of every upgrade: the yes/no fields the upgrade added to the add-on's tables are "N" in the existing rows.</summary>
        public void DoDatabaseMigrations(BxDBConnectionParams dbParams)
        {
            InTransaction(dbParams, tx =>
            {
                foreach (DataTable table in BxADONETDatabaseSetup.StoredTables(BxPPSDataSet.Me).Where(t => t.DBTableName().StartsWith("@", StringComparison.Ordinal)))
                {
                    HashSet<string> existing = BxADONETDatabaseSetup.ExistingColumns((BxADONETTransaction)tx, table.DBTableName());
                    foreach (DataColumn column in BxADONETTransaction.PersistentColumns(table).Where(c => c.DataType == typeof(bool) && existing.Contains(c.DBColumnName())))
                        tx.ExecuteSQL("UPDATE " + Q(table) + " SET " + Q(column) + " = 'N' WHERE " + Q(column) + " IS NULL");
                }
            });
        }

        /// <summary>Deletes every allocation except the unavailabilities, and all capacity segments (they are generated again).</summary>
        public void FreeAllocationsRemoveCapacitySegments(BxDBConnectionParams dbParams)
        {
            BxPPSDataSet.ResourceAllocationDataTable allocations = new BxPPSDataSet.ResourceAllocationDataTable();
            BxPPSDataSet.ResourceCapacitySegmentDataTable segments = new BxPPSDataSet.ResourceCapacitySegmentDataTable();
            InTransaction(dbParams, tx =>
            {
                Execute(tx, "DELETE FROM " + Q(allocations) + " WHERE " + Q(allocations.AllocationTypeColumn) + " IS NULL OR " + Q(allocations.AllocationTypeColumn) + " <> @0",
                    BxPPSDataSet.VVAllocationTypeEnum.IsUnavailability);
                Execute(tx, "DELETE FROM " + Q(segments));
            });
        }

        /// <summary>
        /// Deletes the production order operations (with their requirements, suppliers and parameters) whose
        /// line (WOR1.U_BXPBxID) no longer exists; only those of the production order when one is given.
        /// </summary>
        public void RemoveUnreferencedProdOrderOperationsAndRelatedResourceRequirementsAndSuppliers(BxDBConnectionParams dbParams, int docEntry = -1)
        {
            BxPPSDataSet.ProductionOrderOperationDataTable operations = new BxPPSDataSet.ProductionOrderOperationDataTable();
            BxPPSDataSet.ProductionOrders_LinesDataTable lines = new BxPPSDataSet.ProductionOrders_LinesDataTable();
            string unreferenced = "SELECT " + Q(operations.CodeColumn) + " FROM " + Q(operations) + " WHERE " + Q(operations.CodeColumn) + " NOT IN (SELECT " + Q(lines.BxIDColumn)
                + " FROM " + Q(lines) + " WHERE " + Q(lines.BxIDColumn) + " IS NOT NULL)" + (docEntry < 0 ? "" : " AND " + Q(operations.ProductionOrderDocEntryColumn) + " = @0");
            InTransaction(dbParams, tx =>
            {
                Dictionary<string, object> values = new Dictionary<string, object>();
                string sql = Bind(unreferenced, new object[] { docEntry }, values);
                List<string> codes = tx.Query(sql, Pairs(values)).Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0])).ToList();
                if (codes.Count == 0)
                    return;
                BxPPSDataSet.ProductionOrderOperationResourceRequirementsDataTable requirements = new BxPPSDataSet.ProductionOrderOperationResourceRequirementsDataTable();
                BxPPSDataSet.ProductionOrderOperationSuppliersDataTable suppliers = new BxPPSDataSet.ProductionOrderOperationSuppliersDataTable();
                BxPPSDataSet.ProductionOrderOperationParametersDataTable parameters = new BxPPSDataSet.ProductionOrderOperationParametersDataTable();
                Execute(tx, "DELETE FROM " + Q(requirements) + " WHERE " + Q(requirements.ProductionOrderOperationIDColumn) + " IN (@0)", codes);
                Execute(tx, "DELETE FROM " + Q(suppliers) + " WHERE " + Q(suppliers.ProductionOrderOperationIDColumn) + " IN (@0)", codes);
                Execute(tx, "DELETE FROM " + Q(parameters) + " WHERE " + Q(parameters.ProductionOrderOperationIDColumn) + " IN (@0)", codes);
                Execute(tx, "DELETE FROM " + Q(operations) + " WHERE " + Q(operations.CodeColumn) + " IN (@0)", codes);
            });
        }

        /// <summary>Removes the production order's unreferenced operations when it has any.</summary>
        public void RemoveUnreferencedProdOrderOperationsAndRelatedResourceRequirementsAndSuppliersIfNeeded(BxDBConnectionParams dbParams, int docEntry)
        {
            if (docEntry > 0)
                RemoveUnreferencedProdOrderOperationsAndRelatedResourceRequirementsAndSuppliers(dbParams, docEntry);
        }

        /// <summary>Deletes the bill of materials operations (with requirements, suppliers and parameters) whose line (ITT1.U_BXPBxID) no longer exists.</summary>
        public void RemoveUnreferencedProdTreeOperationsAndRelatedResourceRequirementsAndSuppliersAndParameters(BxDBConnectionParams dbParams)
        {
            BxPPSDataSet.ProductTreeOperationDataTable operations = new BxPPSDataSet.ProductTreeOperationDataTable();
            BxPPSDataSet.ProductTrees_LinesDataTable lines = new BxPPSDataSet.ProductTrees_LinesDataTable();
            string unreferenced = "SELECT " + Q(operations.CodeColumn) + " FROM " + Q(operations) + " WHERE " + Q(operations.CodeColumn) + " NOT IN (SELECT " + Q(lines.BxIDColumn)
                + " FROM " + Q(lines) + " WHERE " + Q(lines.BxIDColumn) + " IS NOT NULL)";
            BxPPSDataSet.ProductTreeOperationResourceRequirementsDataTable requirements = new BxPPSDataSet.ProductTreeOperationResourceRequirementsDataTable();
            BxPPSDataSet.ProductTreeOperationSuppliersDataTable suppliers = new BxPPSDataSet.ProductTreeOperationSuppliersDataTable();
            BxPPSDataSet.ProductTreeOperationParametersDataTable parameters = new BxPPSDataSet.ProductTreeOperationParametersDataTable();
            InTransaction(dbParams, tx =>
            {
                Execute(tx, "DELETE FROM " + Q(requirements) + " WHERE " + Q(requirements.ProductTreeOperationIDColumn) + " IN (" + unreferenced + ")");
                Execute(tx, "DELETE FROM " + Q(suppliers) + " WHERE " + Q(suppliers.ProductTreeOperationIDColumn) + " IN (" + unreferenced + ")");
                Execute(tx, "DELETE FROM " + Q(parameters) + " WHERE " + Q(parameters.ProductTreeOperationIDColumn) + " IN (" + unreferenced + ")");
                Execute(tx, "DELETE FROM " + Q(operations) + " WHERE " + Q(operations.CodeColumn) + " IN (SELECT C.Code FROM (" + unreferenced.Replace("SELECT " + Q(operations.CodeColumn), "SELECT " + Q(operations.CodeColumn) + " AS Code") + ") C)");
            });
        }
    }
}
