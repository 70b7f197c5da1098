using System;
using System.Globalization;

namespace BxLib
{
    /// <summary>
    /// The host's choose-from-list event (after the user chose): the rows chosen, as the host's
    /// data table of the chosen objects (null or empty when the list was cancelled).
    /// </summary>
    public class BxChooseFromListEvent : BxItemEvent
    {
        private readonly SAPbouiCOM.DataTable mySelectedObjects;

        public BxChooseFromListEvent(SAPbouiCOM.ItemEvent inner, SAPbouiCOM.DataTable selectedObjects)
            : base(inner)
        {
            mySelectedObjects = selectedObjects;
        }

        public SAPbouiCOM.DataTable SelectedObjects { get { return mySelectedObjects; } }

        /// <summary>Number of objects chosen.</summary>
        public int RowCount
        {
            get { return mySelectedObjects == null ? 0 : mySelectedObjects.Rows.Count; }
        }

        /// <summary>The key (first column) of the chosen object in the row.</summary>
        public string CFLResult(int row)
        {
            return CFLMultiResult(row, 0);
        }

        /// <summary>A column of a chosen object's row, as text.</summary>
        public string CFLMultiResult(int row, int column)
        {
            if (row < 0 || row >= RowCount)
                throw new ArgumentOutOfRangeException("row", "The choose-from-list has no chosen row " + row + ".");
            object value = mySelectedObjects.GetValue(column, row);
            return value is DateTime ? ((DateTime)value).ToString("yyyyMMdd", CultureInfo.InvariantCulture)
                : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
