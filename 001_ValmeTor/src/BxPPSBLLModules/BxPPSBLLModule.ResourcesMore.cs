// Record navigation (first, previous, next, last) of the shift day type, shift plan and
// resource forms, in the order of the records' codes.
using System;
using System.Data;
using BxDALInterfaces;
using BxLib;
using BxPPSDataSets;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        /// <summary>
        /// The code of the record the navigation moves to, in the order of the codes: next after the
        /// last wraps to the first (AtBottom), previous before the first to the last (AtTop); null
        /// when the table is empty.
        /// </summary>
        private string NavigateByCode(BxDBConnectionParams dbParams, DataTable table, BxNavigationType type, object pkValue, out BxNavigationResultType resultType)
        {
            string code = Q(table.Columns["Code"]), from = " FROM " + Q(table);
            string current = pkValue == null || pkValue is DBNull ? null : Convert.ToString(pkValue);
            object found = null;
            resultType = BxNavigationResultType.Found;
            if (type == BxNavigationType.NextRecord && !string.IsNullOrEmpty(current))
                found = Scalar(dbParams, "SELECT MIN(" + code + ")" + from + " WHERE " + code + " > @0", current);
            else if (type == BxNavigationType.PreviousRecord && !string.IsNullOrEmpty(current))
                found = Scalar(dbParams, "SELECT MAX(" + code + ")" + from + " WHERE " + code + " < @0", current);
            if (found == null)
            {
                bool toFirst = type == BxNavigationType.FirstRecord || type == BxNavigationType.NextRecord;
                found = Scalar(dbParams, "SELECT " + (toFirst ? "MIN(" : "MAX(") + code + ")" + from);
                if (!string.IsNullOrEmpty(current) && type == BxNavigationType.NextRecord)
                    resultType = BxNavigationResultType.AtBottom;
                else if (!string.IsNullOrEmpty(current) && type == BxNavigationType.PreviousRecord)
                    resultType = BxNavigationResultType.AtTop;
            }
            return found == null ? null : Convert.ToString(found);
        }

        public string ShiftDayTypeNavigate(BxDBConnectionParams dbParams, BxNavigationType type, object pkValue, out BxNavigationResultType resultType)
        {
            return NavigateByCode(dbParams, new BxPPSDataSet.ShiftDayTypeDataTable(), type, pkValue, out resultType);
        }

        public string ShiftPlanNavigate(BxDBConnectionParams dbParams, BxNavigationType type, object pkValue, out BxNavigationResultType resultType)
        {
            return NavigateByCode(dbParams, new BxPPSDataSet.ShiftPlanDataTable(), type, pkValue, out resultType);
        }

        /// <summary>Navigation among the resources of the type (work centers, employees, tools...).</summary>
        public string ResourceNavigate(BxDBConnectionParams dbParams, BxPPSDataSet.VVOperationResourceTypeEnum resourceType, BxNavigationType type, object pkValue, out BxNavigationResultType resultType)
        {
            return NavigateByCode(dbParams, NewResourceTable(resourceType), type, pkValue, out resultType);
        }
    }
}
