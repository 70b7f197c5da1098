// Item groups (the company's OITB table): group number and name lookups.
using System;
using System.Data;
using BxDALInterfaces;
using BxLibCore;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        /// <summary>The number of the item group with the name, or -1 when there is none.</summary>
        public int ItemGroupGetCodeByGroupName(BxDBConnectionParams dbParams, string groupName)
        {
            object code = Scalar(dbParams, "SELECT \"ItmsGrpCod\" FROM \"OITB\" WHERE \"ItmsGrpNam\" = @0", groupName);
            return code == null ? -1 : Convert.ToInt32(code);
        }

        /// <summary>The name of the item group with the number, or "" when there is none.</summary>
        public string ItemGroupGetNameByGroupCode(BxDBConnectionParams dbParams, int groupCode)
        {
            return Convert.ToString(Scalar(dbParams, "SELECT \"ItmsGrpNam\" FROM \"OITB\" WHERE \"ItmsGrpCod\" = @0", groupCode));
        }

        /// <summary>True when an item group with the name exists.</summary>
        public bool ItemGroupOperationExists(BxDBConnectionParams dbParams, string groupName)
        {
            return ItemGroupGetCodeByGroupName(dbParams, groupName) != -1;
        }

        /// <summary>The item groups as valid values (number, name) by name; an empty value first when <paramref name="withEmptyValue"/>.</summary>
        public BxValidValues ItemGroupQueryAsValidValues(BxDBConnectionParams dbParams, bool withEmptyValue)
        {
            BxValidValues values = new BxValidValues();
            if (withEmptyValue)
                values.Add("", "");
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                foreach (DataRow row in tx.Query("SELECT \"ItmsGrpCod\", \"ItmsGrpNam\" FROM \"OITB\" ORDER BY \"ItmsGrpNam\"").Rows)
                    values.Add(Convert.ToString(row[0]), Convert.ToString(row[1]));
                tx.Commit();
            }
            return values;
        }
    }
}
