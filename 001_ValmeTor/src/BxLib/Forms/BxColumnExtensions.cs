using SAPbouiCOM;

namespace BxLib
{
    /// <summary>Cell access on a host matrix column.</summary>
    public static class BxColumnExtensions
    {
        /// <summary>The text of the column's edit-text cell in the row (rows from 1).</summary>
        public static string GetEditTextValue(this Column column, int row)
        {
            return ((EditText)column.Cells.Item(row).Specific).Value;
        }
    }
}
