// The company's user field definitions (CUFD): field numbers and descriptions.
using System;
using BxDALInterfaces;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        /// <summary>The number of the user field (name without "U_") of the table, or -1 when it does not exist.</summary>
        public int GetUDFFieldID(BxDBConnectionParams dbParams, string tableName, string fieldName)
        {
            object id = Scalar(dbParams, "SELECT \"FieldID\" FROM \"CUFD\" WHERE \"TableID\" = @0 AND \"AliasID\" = @1", tableName, fieldName);
            return id == null ? -1 : Convert.ToInt32(id);
        }

        /// <summary>The description of the user field (name without "U_") of the table, or null when it does not exist.</summary>
        public string GetUserTableFieldDescriptionFromSBO(BxDBConnectionParams dbParams, string tableName, string fieldName)
        {
            return (string)Scalar(dbParams, "SELECT \"Descr\" FROM \"CUFD\" WHERE \"TableID\" = @0 AND \"AliasID\" = @1", tableName, fieldName);
        }
    }
}
