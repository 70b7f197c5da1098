using System;
using SAPbouiCOM;

namespace BxLib
{
    /// <summary>Helpers between the data set columns and the client's items.</summary>
    public static class TxUtility
    {
        /// <summary>The type of the user data source that holds values of the column.</summary>
        public static BoDataType GetBxDataTypeForDataColumn(System.Data.DataColumn column)
        {
            Type t = column.DataType;
            if (t == typeof(short)) return BoDataType.dt_SHORT_NUMBER;
            if (t == typeof(int) || t == typeof(long) || t.IsEnum) return BoDataType.dt_LONG_NUMBER;
            if (t == typeof(decimal) || t == typeof(double) || t == typeof(float)) return BoDataType.dt_QUANTITY;
            if (t == typeof(DateTime)) return BoDataType.dt_DATE;
            return column.MaxLength > 254 ? BoDataType.dt_LONG_TEXT : BoDataType.dt_SHORT_TEXT;
        }
    }
}
