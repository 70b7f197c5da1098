// Employees (OHEM) and departments (OUDP) for the attendance journal.
using System;
using BxDALInterfaces;
using BxLibCore;
using BxPPSDataSets;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        /// <summary>All departments by code.</summary>
        public BxPPSDataSet.DepartmentsDataTable DepartmentsQueryAll(BxDBConnectionParams dbParams)
        {
            BxPPSDataSet.DepartmentsDataTable table = new BxPPSDataSet.DepartmentsDataTable();
            return Fill(dbParams, table, null, Q(table.CodeSBOColumn));
        }

        /// <summary>
        /// The value of the employee's field that holds the card code (the configured field of OHEM), as
        /// text; "" when no field is configured, or the employee or the field's value is missing.
        /// </summary>
        public string EmployeeGetCardCode(BxDBConnectionParams dbParams, int employeeID, string fieldName)
        {
            if (string.IsNullOrEmpty(fieldName))
                return "";
            BxPPSDataSet.EmployeesDataTable table = new BxPPSDataSet.EmployeesDataTable();
            return Convert.ToString(Scalar(dbParams, "SELECT \"" + FieldName(fieldName) + "\" FROM " + Q(table) + " WHERE " + Q(table.EmployeeIDSBOColumn) + " = @0", employeeID));
        }
    }
}
