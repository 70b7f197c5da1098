// Plain lookups of the add-on's setup tables: one row by its code or name, all rows, or the rows
// matching the caller's WHERE text.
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
        /// <summary>The row of the table whose column holds the value, or null.</summary>
        private R RowWhere<R>(BxDBConnectionParams dbParams, DataTable table, string columnName, object value) where R : DataRow
        {
            // Builds the condition "<column> = @0" from the table's own column, so the value
            // travels as parameter @0 and not in the SQL text, and asks for no ordering.
            // Columns[columnName] is null when the table has no column of that name, so callers
            // pass an existing one such as Code or Name.
            return First<R>(Fill(dbParams, table, Q(table.Columns[columnName]) + " = @0", null, value));
        }

        /// <summary>The rows matching the WHERE text (all when none), by <paramref name="orderBy"/> or by code.</summary>
        private T RowsWhere<T>(BxDBConnectionParams dbParams, T table, string where, string orderBy) where T : DataTable
        {
            DataColumn code = table.Columns["Code"];
            // A caller's orderBy always wins; otherwise the rows come sorted by the quoted Code
            // column. For example, ShiftPlanQuery(dbParams, where) sorts by Code. A table without
            // a Code column gives null here, so no order is passed at all.
            return Fill(dbParams, table, where, orderBy ?? (code == null ? null : Q(code)));
        }

        public BxPPSDataSet.AbsenceReasonsDataTable AbsenceReasonsQueryAll(BxDBConnectionParams dbParams)
        {
            // A null WHERE and a null order read every absence reason, sorted by Code when the
            // table has that column.
            return RowsWhere(dbParams, new BxPPSDataSet.AbsenceReasonsDataTable(), null, null);
        }

        public BxPPSDataSet.AttendanceLogRow AttendanceLogGetByKey(BxDBConnectionParams dbParams, string code)
        {
            // Matches the log entry on its Code column through RowWhere.
            return RowWhere<BxPPSDataSet.AttendanceLogRow>(dbParams, new BxPPSDataSet.AttendanceLogDataTable(), "Code", code);
        }

        public BxPPSDataSet.ItemSubGroupsDataTable ItemSubGroupsQueryAll()
        {
            // Unlike its neighbours, this takes no connection parameters and reads with the
            // module's own DBConnectionParams.
            return RowsWhere(DBConnectionParams, new BxPPSDataSet.ItemSubGroupsDataTable(), null, null);
        }

        public BxPPSDataSet.OperationParameterTypesRow OperationParameterTypeGetByKey(BxDBConnectionParams dbParams, string code)
        {
            return RowWhere<BxPPSDataSet.OperationParameterTypesRow>(dbParams, new BxPPSDataSet.OperationParameterTypesDataTable(), "Code", code);
        }

        public BxPPSDataSet.OperationParameterTypesDataTable OperationParameterTypesQueryAll(BxDBConnectionParams dbParams)
        {
            return RowsWhere(dbParams, new BxPPSDataSet.OperationParameterTypesDataTable(), null, null);
        }

        public BxPPSDataSet.ManufacturingOperationParametersRow OperationParametersGetByKey(BxDBConnectionParams dbParams, string code)
        {
            return RowWhere<BxPPSDataSet.ManufacturingOperationParametersRow>(dbParams, new BxPPSDataSet.ManufacturingOperationParametersDataTable(), "Code", code);
        }

        public BxPPSDataSet.OperationResourceRequirementsRow OperationResourceRequirementsGetByKey(BxDBConnectionParams dbParams, string code)
        {
            return RowWhere<BxPPSDataSet.OperationResourceRequirementsRow>(dbParams, new BxPPSDataSet.OperationResourceRequirementsDataTable(), "Code", code);
        }

        public BxPPSDataSet.ProductionOrderOperationParametersRow ProdOrderOperationParametersGetByCode(BxDBConnectionParams dbParams, string code)
        {
            return RowWhere<BxPPSDataSet.ProductionOrderOperationParametersRow>(dbParams, new BxPPSDataSet.ProductionOrderOperationParametersDataTable(), "Code", code);
        }

        public BxPPSDataSet.ProductionOrderOperationParametersRow ProdOrderOperationParametersGetByKey(BxDBConnectionParams dbParams, string code)
        {
            // The key is the Code, so this is the same lookup as
            // ProdOrderOperationParametersGetByCode.
            return ProdOrderOperationParametersGetByCode(dbParams, code);
        }

        public BxPPSDataSet.ProductTreeOperationParametersRow ProductTreeOperationParametersGetByKey(BxDBConnectionParams dbParams, string code)
        {
            return RowWhere<BxPPSDataSet.ProductTreeOperationParametersRow>(dbParams, new BxPPSDataSet.ProductTreeOperationParametersDataTable(), "Code", code);
        }

        public BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow ProdOrderOperationResourceRequirementsGetByCode(BxDBConnectionParams dbParams, string code)
        {
            // The table is built only to name its Code column; RequirementsWhere reads the rows as
            // object rows.
            BxPPSDataSet.ProductionOrderOperationResourceRequirementsDataTable table = new BxPPSDataSet.ProductionOrderOperationResourceRequirementsDataTable();
            // FirstOrDefault gives null when no requirement has the code, and the read-only
            // transaction ends with the using block.
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
                return RequirementsWhere(tx, Q(table.CodeColumn) + " = @0", code).FirstOrDefault();
        }

        public BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectRow ProductTreeOperationResourceRequirementsGetByKey(BxDBConnectionParams dbParams, string code)
        {
            BxPPSDataSet.ProductTreeOperationResourceRequirementsDataTable table = new BxPPSDataSet.ProductTreeOperationResourceRequirementsDataTable();
            // Fills the data table with the rows whose Code is the given value, then copies them
            // into an object list with all properties. FirstOrDefault gives null when none
            // matched.
            Fill(dbParams, table, Q(table.CodeColumn) + " = @0", null, code);
            BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectList list = new BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectList();
            list.LoadFromDataTableWithAllProperties(table);
            return list.FirstOrDefault();
        }

        public BxPPSDataSet.PDCBookingDataTable PDCBookingsQuery(BxDBConnectionParams dbParams, string where, string orderBy)
        {
            BxPPSDataSet.PDCBookingDataTable table = new BxPPSDataSet.PDCBookingDataTable();
            // Without a caller's order, BookingOrder(table) supplies the sort; a null WHERE reads
            // every booking.
            return Fill(dbParams, table, where, orderBy ?? BookingOrder(table));
        }

        public BxPPSDataSet.ReasonCodesDataTable ReasonCodesQuery(BxDBConnectionParams dbParams, string where = null, string orderBy = null)
        {
            // Both arguments are optional, so ReasonCodesQuery(dbParams) reads all reason codes
            // sorted by Code.
            return RowsWhere(dbParams, new BxPPSDataSet.ReasonCodesDataTable(), where, orderBy);
        }

        public BxPPSDataSet.ShiftDayTypeRow ShiftDayTypeGetByCode(BxDBConnectionParams dbParams, string code)
        {
            return RowWhere<BxPPSDataSet.ShiftDayTypeRow>(dbParams, new BxPPSDataSet.ShiftDayTypeDataTable(), "Code", code);
        }

        public BxPPSDataSet.ShiftDayTypeRow ShiftDayTypeGetByName(BxDBConnectionParams dbParams, string name)
        {
            // The same lookup as by code, but matching the Name column.
            return RowWhere<BxPPSDataSet.ShiftDayTypeRow>(dbParams, new BxPPSDataSet.ShiftDayTypeDataTable(), "Name", name);
        }

        public BxPPSDataSet.ShiftDayTypeDataTable ShiftDayTypeQuery(BxDBConnectionParams dbParams, string where)
        {
            // The caller's WHERE text goes in unchanged; null reads every day type, sorted by
            // Code.
            return RowsWhere(dbParams, new BxPPSDataSet.ShiftDayTypeDataTable(), where, null);
        }

        public BxPPSDataSet.ShiftPlanRow ShiftPlanGetByCode(BxDBConnectionParams dbParams, string code)
        {
            return RowWhere<BxPPSDataSet.ShiftPlanRow>(dbParams, new BxPPSDataSet.ShiftPlanDataTable(), "Code", code);
        }

        public BxPPSDataSet.ShiftPlanRow ShiftPlanGetByName(BxDBConnectionParams dbParams, string name)
        {
            return RowWhere<BxPPSDataSet.ShiftPlanRow>(dbParams, new BxPPSDataSet.ShiftPlanDataTable(), "Name", name);
        }

        public BxPPSDataSet.ShiftPlanDataTable ShiftPlanQuery(BxDBConnectionParams dbParams, string where)
        {
            return RowsWhere(dbParams, new BxPPSDataSet.ShiftPlanDataTable(), where, null);
        }

        /// <summary>The operations whose code or operation code starts with the text (all when empty).</summary>
        public BxPPSDataObjectSet.ProductionOrderOperationObjectList ProdOrderOperationsQuery(BxDBConnectionParams dbParams, string text)
        {
            BxPPSDataSet.ProductionOrderOperationDataTable table = new BxPPSDataSet.ProductionOrderOperationDataTable();
            // Null or empty text gives no WHERE; otherwise both columns are compared with LIKE
            // against one parameter. For example, text "OP1" becomes "OP1%", which matches OP1 and
            // OP10 but not XOP1. A % or _ typed in the text also acts as a LIKE wildcard.
            string where = string.IsNullOrEmpty(text) ? null : "(" + Q(table.CodeColumn) + " LIKE @0 OR " + Q(table.OperationCodeColumn) + " LIKE @0)";
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
                return OperationsWhere(tx, false, false, where, (text ?? "") + "%");
        }
    }
}
