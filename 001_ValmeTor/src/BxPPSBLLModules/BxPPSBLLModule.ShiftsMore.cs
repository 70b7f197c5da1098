// Shift day types with their shifts.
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
        /// <summary>
        /// Marks rows for saving by their code: a row whose record is there already is written over
        /// (it may come as a new row of a table built for saving), a row without a code is added.
        /// </summary>
        private static void MarkForUpsert(DataTable table)
        {
            DataColumn code = table.Columns["Code"];
            foreach (DataRow row in table.Rows.Cast<DataRow>().Where(r => r.RowState == DataRowState.Added || r.RowState == DataRowState.Unchanged).ToList())
            {
                if (row.IsNull(code) || ((string)row[code]).Length == 0 || (string)row[code] == TEMP_CODE)
                    continue;
                row.AcceptChanges();
                row.SetModified();
            }
        }

        /// <summary>Stores the shift day type and its shifts and deletes the shifts taken off it, all or nothing.</summary>
        public void ShiftDayTypeUpdate(BxDBConnectionParams dbParams, BxPPSDataSet.ShiftDayTypeDataTable shiftDayTypes, BxPPSDataSet.ShiftDataTable shiftsToAddOrUpdate, BxPPSDataSet.ShiftDataTable shiftsToDelete)
        {
            InTransaction(dbParams, tx =>
            {
                if (shiftDayTypes != null)
                {
                    MarkForUpsert(shiftDayTypes);
                    Save(tx, shiftDayTypes);
                }
                if (shiftsToDelete != null)
                {
                    BxPPSDataSet.ShiftDataTable shifts = new BxPPSDataSet.ShiftDataTable();
                    List<string> codes = shiftsToDelete.Cast<DataRow>().Select(r => r[shiftsToDelete.CodeColumn, r.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current])
                        .Where(c => !(c is DBNull)).Select(c => (string)c).ToList();
                    if (codes.Count > 0)
                        Execute(tx, "DELETE FROM " + Q(shifts) + " WHERE " + Q(shifts.CodeColumn) + " IN (@0)", codes);
                }
                if (shiftsToAddOrUpdate != null)
                {
                    MarkForUpsert(shiftsToAddOrUpdate);
                    Save(tx, shiftsToAddOrUpdate);
                }
            });
        }

        /// <summary>Deletes the shift day type with its shifts.</summary>
        public void ShiftDayTypeRemove(BxDBConnectionParams dbParams, string shiftDayTypeCode)
        {
            BxPPSDataSet.ShiftDataTable shifts = new BxPPSDataSet.ShiftDataTable();
            BxPPSDataSet.ShiftDayTypeDataTable dayTypes = new BxPPSDataSet.ShiftDayTypeDataTable();
            InTransaction(dbParams, tx =>
            {
                Execute(tx, "DELETE FROM " + Q(shifts) + " WHERE " + Q(shifts.ShiftDayTypeColumn) + " = @0", shiftDayTypeCode);
                Execute(tx, "DELETE FROM " + Q(dayTypes) + " WHERE " + Q(dayTypes.CodeColumn) + " = @0", shiftDayTypeCode);
            });
        }
    }
}
