using System;
using System.Data;

namespace BxLibCore
{
    /// <summary>
    /// A plain object holding the values of one typed data row: loaded from a row, worked on
    /// without the data set, and saved back into a row.
    /// </summary>
    [Serializable]
    public abstract class BxDataObjectRow<TRow> where TRow : DataRow
    {
        public abstract void LoadFromDataRow(TRow row);

        public abstract void SaveToDataRow(TRow row);
    }
}
