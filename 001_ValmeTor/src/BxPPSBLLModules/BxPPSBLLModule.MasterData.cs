// Master data: items, business partners, work centers and the other resources, their features,
// manufacturing operations and the shift model.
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
        #region items and business partners

        /// <summary>
        /// Reads one item by its SBO item code; First takes the row out of the filled table, with
        /// no ORDER BY text given.
        /// </summary>
        public BxPPSDataSet.ItemsRow ItemsGetByItemCode(BxDBConnectionParams dbParams, string itemCode)
        {
            BxPPSDataSet.ItemsDataTable table = new BxPPSDataSet.ItemsDataTable();
            return First<BxPPSDataSet.ItemsRow>(Fill(dbParams, table, Q(table.ItemCodeSBOColumn) + " = @0", null, itemCode));
        }

        /// <summary>
        /// Same lookup as ItemsGetByItemCode, but Fill runs on the caller's open transaction tx
        /// instead of a new connection. It therefore reads inside that transaction and takes part
        /// in its commit or rollback.
        /// </summary>
        public BxPPSDataSet.ItemsRow ItemsGetByItemCodeInner(string itemCode, object dal, BxIADONETTransaction tx)
        {
            BxPPSDataSet.ItemsDataTable table = new BxPPSDataSet.ItemsDataTable();
            return First<BxPPSDataSet.ItemsRow>(Fill(tx, table, Q(table.ItemCodeSBOColumn) + " = @0", null, itemCode));
        }

        public BxPPSDataSet.ItemsDataTable ItemsQueryByItemCodes(BxDBConnectionParams dbParams, IEnumerable<string> itemCodes)
        {
            BxPPSDataSet.ItemsDataTable table = new BxPPSDataSet.ItemsDataTable();
            // The codes are turned into a list once and bound to @0 as the IN list. The result is
            // ordered by item code.
            return Fill(dbParams, table, Q(table.ItemCodeSBOColumn) + " IN (@0)", Q(table.ItemCodeSBOColumn), itemCodes.ToList());
        }

        /// <summary>
        /// Items matching the caller's WHERE text (null for all); with <paramref name="isOperation"/>
        /// only the items that are manufacturing operations.
        /// </summary>
        public BxPPSDataSet.ItemsDataTable ItemsQuery(BxDBConnectionParams dbParams, bool isOperation, string where)
        {
            BxPPSDataSet.ItemsDataTable table = new BxPPSDataSet.ItemsDataTable();
            BxPPSDataSet.ManufacturingOperationDataTable operations = new BxPPSDataSet.ManufacturingOperationDataTable();
            // Operations are keyed by item code: an item counts as an operation when its SBO code
            // appears in the operation table's operation code column. This matches how
            // ManufacturingOperationGetByItemCode looks operations up. When isOperation is false,
            // no subquery text is built.
            string operationWhere = isOperation ? Q(table.ItemCodeSBOColumn) + " IN (SELECT " + Q(operations.OperationCodeColumn) + " FROM " + Q(operations) + ")" : null;
            // The caller's WHERE text is used as given, so it must refer to the item table's
            // columns. Rows are ordered by item code.
            return Fill(dbParams, table, And(where, operationWhere), Q(table.ItemCodeSBOColumn));
        }

        public BxPPSDataSet.BusinessPartnersRow BusinessPartnerGet(BxDBConnectionParams dbParams, string cardCode)
        {
            BxPPSDataSet.BusinessPartnersDataTable table = new BxPPSDataSet.BusinessPartnersDataTable();
            // Reads one business partner by its SBO card code.
            return First<BxPPSDataSet.BusinessPartnersRow>(Fill(dbParams, table, Q(table.CardCodeSBOColumn) + " = @0", null, cardCode));
        }

        public BxPPSDataSet.BusinessPartnersDataTable BusinessPartnersQuery(BxDBConnectionParams dbParams, string where)
        {
            BxPPSDataSet.BusinessPartnersDataTable table = new BxPPSDataSet.BusinessPartnersDataTable();
            // The caller's WHERE text is passed through unchanged; rows are ordered by card code.
            return Fill(dbParams, table, where, Q(table.CardCodeSBOColumn));
        }

        #endregion

        #region work centers, employee resources, tools, constraints

        public BxPPSDataSet.WorkCenterRow WorkCenterGetByCode(BxDBConnectionParams dbParams, string code)
        {
            BxPPSDataSet.WorkCenterDataTable table = new BxPPSDataSet.WorkCenterDataTable();
            // Reads one work center by code.
            return First<BxPPSDataSet.WorkCenterRow>(Fill(dbParams, table, Q(table.CodeColumn) + " = @0", null, code));
        }

        /// <summary>Work centers matching the WHERE text, in the given order; at most <paramref name="maxRows"/> of them unless 0.</summary>
        public BxPPSDataSet.WorkCenterDataTable WorkCentersQuery(BxDBConnectionParams dbParams, string where = null, string orderBy = null, int maxRows = 0)
        {
            BxPPSDataSet.WorkCenterDataTable table = new BxPPSDataSet.WorkCenterDataTable();
            // A null orderBy falls back to the work center code. All matching rows are read from
            // the database, and only then trimmed in memory.
            Fill(dbParams, table, where, orderBy ?? Q(table.CodeColumn));
            // Because trimming comes after ordering, the rows kept are the first maxRows in
            // orderBy order.
            KeepFirst(table, maxRows);
            return table;
        }

        public BxPPSDataSet.WorkCenterDataTable WorkCentersQueryByWorkCenterCodes(BxDBConnectionParams dbParams, IEnumerable<string> codes)
        {
            BxPPSDataSet.WorkCenterDataTable table = new BxPPSDataSet.WorkCenterDataTable();
            // A null code list becomes an empty list, so Fill always gets a list to bind to @0.
            // Rows are ordered by code.
            return Fill(dbParams, table, Q(table.CodeColumn) + " IN (@0)", Q(table.CodeColumn), (codes ?? new string[0]).ToList());
        }

        public BxPPSDataSet.WorkCenterFeaturesDataTable WorkCenterFeaturesQuery(BxDBConnectionParams dbParams, string workCenterCode)
        {
            BxPPSDataSet.WorkCenterFeaturesDataTable table = new BxPPSDataSet.WorkCenterFeaturesDataTable();
            // Returns the feature links of one work center, ordered by feature code.
            return Fill(dbParams, table, Q(table.WorkCenterColumn) + " = @0", Q(table.FeatureColumn), workCenterCode);
        }

        public BxPPSDataSet.WorkCenterFeaturesDataTable WorkCenterFeaturesQueryWhere(BxDBConnectionParams dbParams, string where)
        {
            // Same as WorkCenterFeaturesQueryWhereOrderBy with no ORDER BY text.
            return WorkCenterFeaturesQueryWhereOrderBy(dbParams, where, null);
        }

        public BxPPSDataSet.WorkCenterFeaturesDataTable WorkCenterFeaturesQueryWhereOrderBy(BxDBConnectionParams dbParams, string where, string orderBy)
        {
            // A fresh table is filled with the caller's WHERE and ORDER BY text as given.
            return Fill(dbParams, new BxPPSDataSet.WorkCenterFeaturesDataTable(), where, orderBy);
        }

        public BxPPSDataSet.EmployeeFeaturesDataTable EmployeeFeaturesQueryWhereOrderBy(BxDBConnectionParams dbParams, string where, string orderBy)
        {
            // Works like WorkCenterFeaturesQueryWhereOrderBy, but on employee features.
            return Fill(dbParams, new BxPPSDataSet.EmployeeFeaturesDataTable(), where, orderBy);
        }

        public BxPPSDataSet.EmpResourceRow EmpResourceGetByCode(BxDBConnectionParams dbParams, string code)
        {
            BxPPSDataSet.EmpResourceDataTable table = new BxPPSDataSet.EmpResourceDataTable();
            // Reads one employee resource by code.
            return First<BxPPSDataSet.EmpResourceRow>(Fill(dbParams, table, Q(table.CodeColumn) + " = @0", null, code));
        }

        public BxPPSDataSet.ToolDataTable ToolsQueryByToolCodes(BxDBConnectionParams dbParams, IEnumerable<string> codes)
        {
            BxPPSDataSet.ToolDataTable table = new BxPPSDataSet.ToolDataTable();
            // A null code list becomes an empty list; tools are ordered by code.
            return Fill(dbParams, table, Q(table.CodeColumn) + " IN (@0)", Q(table.CodeColumn), (codes ?? new string[0]).ToList());
        }

        public BxPPSDataSet.ConstraintDataTable ConstraintsQueryByConstraintCodes(BxDBConnectionParams dbParams, IEnumerable<string> codes)
        {
            BxPPSDataSet.ConstraintDataTable table = new BxPPSDataSet.ConstraintDataTable();
            // A null code list becomes an empty list; constraints are ordered by code.
            return Fill(dbParams, table, Q(table.CodeColumn) + " IN (@0)", Q(table.CodeColumn), (codes ?? new string[0]).ToList());
        }

        #endregion

        #region resource features

        public BxPPSDataSet.ResourceFeatureRow ResourceFeatureGetByCode(BxDBConnectionParams dbParams, string code)
        {
            BxPPSDataSet.ResourceFeatureDataTable table = new BxPPSDataSet.ResourceFeatureDataTable();
            // Reads one resource feature by its code.
            return First<BxPPSDataSet.ResourceFeatureRow>(Fill(dbParams, table, Q(table.CodeColumn) + " = @0", null, code));
        }

        /// <summary>Features matching the WHERE text in the given order (by code when none); at most <paramref name="maxRows"/> unless 0.</summary>
        public BxPPSDataSet.ResourceFeatureDataTable ResourceFeaturesQuery(BxDBConnectionParams dbParams, string where, string orderBy, int maxRows)
        {
            BxPPSDataSet.ResourceFeatureDataTable table = new BxPPSDataSet.ResourceFeatureDataTable();
            // A null orderBy falls back to the feature code.
            Fill(dbParams, table, where, orderBy ?? Q(table.CodeColumn));
            // For example, 25 matching rows with maxRows 10 leave the first 10 in that order.
            KeepFirst(table, maxRows);
            return table;
        }

        public BxPPSDataSet.ResourceFeatureDataTable ResourceFeaturesQueryForFeatureList(BxDBConnectionParams dbParams, IEnumerable<string> featureCodes, int maxRows)
        {
            BxPPSDataSet.ResourceFeatureDataTable table = new BxPPSDataSet.ResourceFeatureDataTable();
            // The feature codes are bound as one IN list, with null treated as empty. Rows come
            // back in code order, not in the order of featureCodes.
            Fill(dbParams, table, Q(table.CodeColumn) + " IN (@0)", Q(table.CodeColumn), (featureCodes ?? new string[0]).ToList());
            // Trimming keeps the lowest codes, because the rows are sorted by code first.
            KeepFirst(table, maxRows);
            return table;
        }

        /// <summary>The features of the work center's feature links.</summary>
        public BxPPSDataSet.ResourceFeatureDataTable ResourceFeaturesQueryForWorkCenter(BxDBConnectionParams dbParams, string workCenterCode)
        {
            BxPPSDataSet.ResourceFeatureDataTable table = new BxPPSDataSet.ResourceFeatureDataTable();
            BxPPSDataSet.WorkCenterFeaturesDataTable links = new BxPPSDataSet.WorkCenterFeaturesDataTable();
            // The subquery picks the feature codes linked to the work center, so a feature with no
            // link row is left out. Each feature appears once even if linked twice, since the
            // outer query reads the feature table.
            return Fill(dbParams, table, Q(table.CodeColumn) + " IN (SELECT " + Q(links.FeatureColumn) + " FROM " + Q(links) + " WHERE " + Q(links.WorkCenterColumn) + " = @0)", Q(table.CodeColumn), workCenterCode);
        }

        /// <summary>Stores the added and changed features and removes the deleted ones, all or nothing.</summary>
        public void ResourceFeaturesUpdate(BxDBConnectionParams dbParams, BxPPSDataSet.ResourceFeatureDataTable rowsToAddOrUpdate, BxPPSDataSet.ResourceFeatureDataTable rowsToDelete)
        {
            InTransaction(dbParams, tx =>
            {
                // The save runs before the delete. A code present in both tables is therefore
                // stored and then removed within the same transaction, so it ends up deleted.
                Save(tx, rowsToAddOrUpdate);
                // The delete is skipped for a null or empty table, so no empty IN list is sent.
                // Rows are deleted by their codes, as taken by Codes, not by the rows' own state.
                if (rowsToDelete != null && rowsToDelete.Rows.Count > 0)
                    Execute(tx, "DELETE FROM " + Q(rowsToDelete) + " WHERE " + Q(rowsToDelete.CodeColumn) + " IN (@0)", Codes(rowsToDelete));
            });
        }

        #endregion

        #region manufacturing operations

        public BxPPSDataSet.ManufacturingOperationRow ManufacturingOperationGetByItemCode(BxDBConnectionParams dbParams, string itemCode)
        {
            BxPPSDataSet.ManufacturingOperationDataTable table = new BxPPSDataSet.ManufacturingOperationDataTable();
            // The operation is found by using the item code as the operation code. As in
            // ManufacturingOperationSearch, the filled table goes through
            // ManufacturingOperationRequirementsRead before First takes the row.
            return First<BxPPSDataSet.ManufacturingOperationRow>(ManufacturingOperationRequirementsRead(dbParams, Fill(dbParams, table, Q(table.OperationCodeColumn) + " = @0", null, itemCode)));
        }

        public BxPPSDataSet.OperationResourceRequirementsDataTable OperationResourceRequirementsQuery(BxDBConnectionParams dbParams, string where, string orderBy)
        {
            // Uses the caller's WHERE and ORDER BY text unchanged.
            return Fill(dbParams, new BxPPSDataSet.OperationResourceRequirementsDataTable(), where, orderBy);
        }

        public BxPPSDataSet.ManufacturingOperationParametersDataTable OperationParametersGetByOperationCode(BxDBConnectionParams dbParams, string operationCode)
        {
            BxPPSDataSet.ManufacturingOperationParametersDataTable table = new BxPPSDataSet.ManufacturingOperationParametersDataTable();
            // Returns one operation's parameters, ordered by their number column.
            return Fill(dbParams, table, Q(table.OperationCodeColumn) + " = @0", Q(table.NumberColumn), operationCode);
        }

        public BxPPSDataSet.ReasonCodesRow ReasonCodeGetByCode(BxDBConnectionParams dbParams, string code)
        {
            BxPPSDataSet.ReasonCodesDataTable table = new BxPPSDataSet.ReasonCodesDataTable();
            // Reads one reason code by code.
            return First<BxPPSDataSet.ReasonCodesRow>(Fill(dbParams, table, Q(table.CodeColumn) + " = @0", null, code));
        }

        public BxPPSDataSet.ReasonCodesRow ReasonCodeGetByName(BxDBConnectionParams dbParams, string name)
        {
            BxPPSDataSet.ReasonCodesDataTable table = new BxPPSDataSet.ReasonCodesDataTable();
            // Looks up by name; when several rows share a name, First picks among them with no
            // ORDER BY text given.
            return First<BxPPSDataSet.ReasonCodesRow>(Fill(dbParams, table, Q(table.NameColumn) + " = @0", null, name));
        }

        #endregion

        #region shifts

        public BxPPSDataSet.ShiftDataTable ShiftQueryByShiftDayType(BxDBConnectionParams dbParams, string shiftDayType)
        {
            BxPPSDataSet.ShiftDataTable table = new BxPPSDataSet.ShiftDataTable();
            // Returns the shifts of one day type in order of their start time.
            return Fill(dbParams, table, Q(table.ShiftDayTypeColumn) + " = @0", Q(table.FromTimeColumn), shiftDayType);
        }

        public BxPPSDataSet.ShiftDataTable ShiftsQueryByCodes(BxDBConnectionParams dbParams, IEnumerable<string> codes)
        {
            BxPPSDataSet.ShiftDataTable table = new BxPPSDataSet.ShiftDataTable();
            // A null code list becomes an empty list. Shifts come back ordered by start time, not
            // by code.
            return Fill(dbParams, table, Q(table.CodeColumn) + " IN (@0)", Q(table.FromTimeColumn), (codes ?? new string[0]).ToList());
        }

        /// <summary>The days of the shift plan in the year, narrowed to from..to where they are given.</summary>
        public BxPPSDataSet.ShiftPlanDayDataTable ShiftPlanDayQueryForYear(BxDBConnectionParams dbParams, string shiftPlan, int year, DateTime? from, DateTime? to)
        {
            BxPPSDataSet.ShiftPlanDayDataTable table = new BxPPSDataSet.ShiftPlanDayDataTable();
            // The defaults cover the whole year, with both bounds at midnight.
            DateTime first = new DateTime(year, 1, 1), last = new DateTime(year, 12, 31);
            // A from date later than January 1 narrows the start to that date, with its time part
            // dropped. A from date after the year makes first later than last, and then no row can
            // match.
            if (from.HasValue && from.Value > first) first = from.Value.Date;
            // A to date earlier than December 31 narrows the end to that date, with its time part
            // dropped. A to date on December 31 with a time part is not earlier than last, so last
            // stays at midnight.
            if (to.HasValue && to.Value < last) last = to.Value.Date;
            // Both bounds are inclusive. Parameters @0, @1 and @2 take shiftPlan, first and last
            // in that order.
            return Fill(dbParams, table, And(Q(table.ShiftPlanColumn) + " = @0", Q(table.DateColumn) + " >= @1", Q(table.DateColumn) + " <= @2"), Q(table.DateColumn), shiftPlan, first, last);
        }

        public void ShiftPlanDayUpdate(BxPPSDataSet.ShiftPlanDayDataTable days, BxDBConnectionParams dbParams)
        {
            // All changes in days are saved in one transaction. Unlike the other methods, this one
            // takes the table as its first argument.
            InTransaction(dbParams, tx => Save(tx, days));
        }

        #endregion

        /// <summary>Drops the rows after the first <paramref name="maxRows"/> (none when 0).</summary>
        private static void KeepFirst(DataTable table, int maxRows)
        {
            // Zero and negative values both mean no limit, and the table is left untouched.
            if (maxRows <= 0)
                return;
            // Rows are removed from the end, so the earliest rows in the filled order remain. For
            // 12 rows and maxRows 5, the loop runs 7 times.
            while (table.Rows.Count > maxRows)
                table.Rows.RemoveAt(table.Rows.Count - 1);
            // Marks the remaining rows unchanged, so the trimmed table carries no pending changes
            // if it is later saved.
            table.AcceptChanges();
        }
    }
}
