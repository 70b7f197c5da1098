// Item groups (the company's OITB table): group number and name lookups, and the group of an
// operation's item, changed through the DI API.
using System;
using System.Data;
using System.Runtime.InteropServices;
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

        /// <summary>
        /// Puts the operation's item (the item with the operation's code) into the item group with the
        /// name, through the DI API; nothing when the group does not exist. An error of the DI API is
        /// thrown with its code and text.
        /// </summary>
        public void ItemGroupUpdateForOperation(BxDBConnectionParams dbParams, string operationCode, string groupName)
        {
            int groupCode = ItemGroupGetCodeByGroupName(dbParams, groupName);
            if (groupCode == -1)
                return;
            SAPbobsCOM.Company company = BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(dbParams);
            SAPbobsCOM.Items item = (SAPbobsCOM.Items)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oItems);
            try
            {
                if (!item.GetByKey(operationCode))
                    throw new Exception("Item " + operationCode + " not found");
                if (item.ItemsGroupCode == groupCode)
                    return;
                item.ItemsGroupCode = groupCode;
                if (item.Update() != 0)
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
        }
    }
}
