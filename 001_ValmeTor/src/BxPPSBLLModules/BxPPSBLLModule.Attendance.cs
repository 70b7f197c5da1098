// The attendance journal: bookings of employees coming and going, stored with a time stamp text
// (yyyyMMddHHmmss) and a signature over the booking's stored fields that shows later changes made
// outside the add-on.
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using BxDALInterfaces;
using BxLibCore;
using BxPPSDataSets;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        private const string ATTENDANCE_TIMESTAMP_FORMAT = "yyyyMMddHHmmss";

        /// <summary>The time stamp text stored for a booking at <paramref name="dateTime"/>.</summary>
        public string AttendanceLogDateTimeToTimeStamp(DateTime dateTime)
        {
            return dateTime.ToString(ATTENDANCE_TIMESTAMP_FORMAT, CultureInfo.InvariantCulture);
        }

        /// <summary>The booking time of a stored time stamp text (NULL_Date when it is empty or not one).</summary>
        public DateTime AttendanceLogTimeStampToDateTime(string timeStamp)
        {
            DateTime result;
            if (string.IsNullOrEmpty(timeStamp) || !DateTime.TryParseExact(timeStamp, ATTENDANCE_TIMESTAMP_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
                return BxCoreUtility.NULL_Date;
            return result;
        }

        /// <summary>The time of day as the time field shows it (HH:mm:ss).</summary>
        public string AttendanceLogDateTimeToTimeString(DateTime time)
        {
            return time.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The signature of a booking: a SHA-256 hash over its stored fields (all but the code, the
        /// name and the signature itself), in the column order of the table.
        /// </summary>
        public string AttendanceLogGenerateSignature(BxPPSDataSet.AttendanceLogRow row)
        {
            StringBuilder text = new StringBuilder();
            foreach (DataColumn column in row.Table.Columns)
            {
                if (column.ColumnName == "Code" || column.ColumnName == "Name" || column == ((BxPPSDataSet.AttendanceLogDataTable)row.Table).IntegritySignatureColumn || column.ExtendedProperties["DBColumnName"] == null)
                    continue;
                object value = DBValue(row.IsNull(column) ? null : row[column]);
                text.Append(column.ColumnName).Append('=').Append(value is IFormattable ? ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture) : Convert.ToString(value)).Append('\n');
            }
            using (SHA256 sha = SHA256.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(text.ToString())).Select(b => b.ToString("x2")));
        }

        /// <summary>The booking of the employee at exactly that date and time, or null.</summary>
        public BxPPSDataSet.AttendanceLogRow AttendanceLogGetByEmployeeAndDateTime(BxDBConnectionParams dbParams, int employeeID, DateTime dateTime)
        {
            BxPPSDataSet.AttendanceLogDataTable table = new BxPPSDataSet.AttendanceLogDataTable();
            return First<BxPPSDataSet.AttendanceLogRow>(Fill(dbParams, table, Q(table.EmployeeIDColumn) + " = @0 AND " + Q(table.TimeStampColumn) + " = @1", null, employeeID, AttendanceLogDateTimeToTimeStamp(dateTime)));
        }

        /// <summary>Adds the booking (it gets the next code).</summary>
        public void AttendanceLogInsert(BxDBConnectionParams dbParams, BxPPSDataSet.AttendanceLogRow row)
        {
            if (row.RowState == DataRowState.Detached)
                row.Table.Rows.Add(row);
            InTransaction(dbParams, tx => Save(tx, row.Table));
        }

        /// <summary>Writes the changed bookings.</summary>
        public void AttendanceLogUpdate(BxDBConnectionParams dbParams, BxPPSDataSet.AttendanceLogDataTable log)
        {
            // rows imported from another table come as unchanged: they are written as changed ones
            foreach (DataRow row in log.Rows)
                if (row.RowState == DataRowState.Unchanged)
                    row.SetModified();
            InTransaction(dbParams, tx => Save(tx, log));
        }

        /// <summary>
        /// The bookings of the employee (all when none is given), of the employees of the department
        /// (all when int.MinValue), between the days (inclusive; open when a date is empty), by time;
        /// canceled ones left out when <paramref name="withoutCanceled"/>.
        /// </summary>
        public BxPPSDataSet.AttendanceLogDataTable AttendanceLogQueryByParameters(BxDBConnectionParams dbParams, int employeeID, int department, DateTime dateFrom, DateTime dateTo, bool withoutCanceled)
        {
            BxPPSDataSet.AttendanceLogDataTable table = new BxPPSDataSet.AttendanceLogDataTable();
            return AttendanceLogFillShown(dbParams, Fill(dbParams, table, AttendanceLogWhere(table, employeeID, department, dateFrom, dateTo, withoutCanceled ? Q(table.CanceledColumn) + " <> 'Y'" : null), Q(table.TimeStampColumn) + ", " + Q(table.CodeColumn),
                employeeID, department, AttendanceLogDateTimeToTimeStamp(dateFrom.Date), AttendanceLogDateTimeToTimeStamp(dateTo.Date.AddDays(1))));
        }

        /// <summary>Fills what the journal's grids show beside the stored fields: the employee's name and department, the booked and the original day and time, the reason's name.</summary>
        private BxPPSDataSet.AttendanceLogDataTable AttendanceLogFillShown(BxDBConnectionParams dbParams, BxPPSDataSet.AttendanceLogDataTable table)
        {
            BxPPSDataSet.DepartmentsDataTable departments = DepartmentsQueryAll(dbParams);
            BxPPSDataSet.AbsenceReasonsDataTable reasons = AbsenceReasonsQueryAll(dbParams);
            foreach (BxPPSDataSet.AttendanceLogRow row in table)
            {
                BxPPSDataSet.EmployeesRow employee = EmployeeGetByBadgeID(dbParams, row.EmployeeID);
                if (employee != null)
                {
                    row.EmployeeNameTrans = BxDALforSBODIAPI.BxUtility.ConcatenateFullName(employee.FirstNameSBO, employee.MiddleNameSBO, employee.LastNameSBO, null);
                    row.DepartmentNameTrans = departments.Cast<BxPPSDataSet.DepartmentsRow>().Where(d => d.CodeSBO == employee.DepartmentSBO).Select(d => d.NameSBO).FirstOrDefault();
                }
                row.ReasonNameTrans = reasons.Cast<BxPPSDataSet.AbsenceReasonsRow>().Where(r => r.Code == row.ReasonCode).Select(r => r.Reason).FirstOrDefault();
                DateTime at = AttendanceLogTimeStampToDateTime(row.TimeStamp), original = AttendanceLogTimeStampToDateTime(row.TimeStampOriginal);
                row.PostingDateTrans = at.Date;
                row.PostingTimeTrans = new BxTime(at.Hour, at.Minute);
                row.OriginalPostingDateTrans = original.Date;
                row.OriginalPostingTimeTrans = new BxTime(original.Hour, original.Minute);
            }
            table.AcceptChanges();
            return table;
        }

        /// <summary>
        /// The bookings with an error (an error code) or an integrity error (changed outside the add-on: the signature
        /// no longer matches) of the employee, department and days, as in AttendanceLogQueryByParameters.
        /// </summary>
        public BxPPSDataSet.AttendanceLogDataTable AttendanceLogQueryForErrorReport(BxDBConnectionParams dbParams, int employeeID, int department, DateTime dateFrom, DateTime dateTo)
        {
            BxPPSDataSet.AttendanceLogDataTable table = AttendanceLogQueryByParameters(dbParams, employeeID, department, dateFrom, dateTo, false);
            foreach (BxPPSDataSet.AttendanceLogRow row in table.Cast<BxPPSDataSet.AttendanceLogRow>().ToList())
                if (string.IsNullOrEmpty(row.ErrorCode) && row.IntegritySignature == AttendanceLogGenerateSignature(row))
                    row.Delete();
            table.AcceptChanges();
            return table;
        }

        /// <summary>The WHERE text of the journal queries, with @0 employee, @1 department, @2 from, @3 to (exclusive).</summary>
        private static string AttendanceLogWhere(BxPPSDataSet.AttendanceLogDataTable table, int employeeID, int department, DateTime dateFrom, DateTime dateTo, string more)
        {
            BxPPSDataSet.EmployeesDataTable employees = new BxPPSDataSet.EmployeesDataTable();
            return And(
                employeeID > 0 ? Q(table.EmployeeIDColumn) + " = @0" : null,
                department != BxCoreUtility.NULL_Int ? Q(table.EmployeeIDColumn) + " IN (SELECT " + Q(employees.EmployeeIDSBOColumn) + " FROM " + Q(employees) + " WHERE " + Q(employees.DepartmentSBOColumn) + " = @1)" : null,
                BxCoreUtility.IsEmpty(dateFrom) ? null : Q(table.TimeStampColumn) + " >= @2",
                BxCoreUtility.IsEmpty(dateTo) ? null : Q(table.TimeStampColumn) + " < @3",
                more);
        }
    }
}
