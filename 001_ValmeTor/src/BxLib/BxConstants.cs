using SAPbouiCOM;

namespace BxLib
{
    /// <summary>Values the framework's callers compare with or pass on.</summary>
    public static class BxConstants
    {
        /// <summary>The empty value of a field (the host gives an empty field as "").</summary>
        public const string C_Empty = "";
    }

    /// <summary>Constants of the framework's host-side helpers.</summary>
    public static class BxSBOTools
    {
        /// <summary>A field without a linked object.</summary>
        public const BxLinkedObject BxForeignKey_NONE = BxLinkedObject.None;
    }

    /// <summary>Reading and writing the cells of a host matrix column.</summary>
    public static class BxUIColumn
    {
        /// <summary>The text of the column's cell in the row (rows from 1).</summary>
        public static string GetEditTextValue(Column column, int row)
        {
            return BxFormUI.GetSpecificValue(column.Cells.Item(row).Specific);
        }

        /// <summary>Writes the text into the column's cell in the row; the host's events for the change are not raised meanwhile.</summary>
        public static void SetTextValue(BxApplication app, Column column, int row, string value)
        {
            bool events = app.EnableEvents;
            app.EnableEvents = false;
            try
            {
                BxFormUI.SetSpecificValue(column.Cells.Item(row).Specific, value);
            }
            finally
            {
                app.EnableEvents = events;
            }
        }
    }
}
