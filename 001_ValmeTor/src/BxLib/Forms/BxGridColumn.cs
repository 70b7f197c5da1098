using BxLibCore;
using SAPbouiCOM;

namespace BxLib
{
    /// <summary>
    /// A column of a BxGridDA grid: the host grid column of the same UID. Settings are written to
    /// the host column at once.
    /// </summary>
    public class BxGridColumn
    {
        private readonly BxGridDA myGrid;
        private readonly string myUniqueID;
        private BxValidValues myValidValues;

        internal BxGridColumn(BxGridDA grid, string uid, System.Data.DataColumn dataColumn, BoLinkedObject linkedObject)
        {
            myGrid = grid;
            myUniqueID = uid;
            DataColumn = dataColumn;
            LinkedObject = linkedObject;
        }

        public BxGridDA Grid { get { return myGrid; } }
        public string UniqueID { get { return myUniqueID; } }
        /// <summary>The data set column the grid column shows (null for a column added by UID).</summary>
        public System.Data.DataColumn DataColumn { get; private set; }
        public BoLinkedObject LinkedObject { get; set; }
        /// <summary>The host grid column.</summary>
        public SAPbouiCOM.GridColumn Column { get { return myGrid.AsGrid.Columns.Item(myUniqueID); } }

        /// <summary>Clicks the column's cell in the row (grid rows from 0), as the person would.</summary>
        public void Click(int row, bool doubleClick = false, int modifiers = 0)
        {
            Column.Click(row, doubleClick, modifiers);
        }

        public string Caption
        {
            get { return Column.TitleObject.Caption; }
            set { Column.TitleObject.Caption = value; }
        }

        public bool Editable
        {
            get { return Column.Editable; }
            set { Column.Editable = value; }
        }

        public bool Visible
        {
            get { return Column.Visible; }
            set { Column.Visible = value; }
        }

        public int Width
        {
            get { return Column.Width; }
            set { Column.Width = value; }
        }

        /// <summary>How the host shows the column's cells (edit text, combo box, check box, picture).</summary>
        public BoGridColumnType UIType
        {
            get { return Column.Type; }
            set { Column.Type = value; }
        }

        /// <summary>The values a combo box column offers; setting them makes the column a combo box.</summary>
        public BxValidValues ValidValues
        {
            get { return myValidValues; }
            set
            {
                myValidValues = value;
                if (value != null)
                    UIType = BoGridColumnType.gct_ComboBox;
            }
        }

        /// <summary>A combo box column shows the descriptions of its values instead of the values.</summary>
        public bool ComboDisplayDescription { get; set; }
        /// <summary>The descriptions of a combo box column are shown as given, not translated.</summary>
        public bool ComboNoTranslation { get; set; }
        /// <summary>The column's cells raise choose-from-list events (OnChooseFromListFormRequested).</summary>
        public bool TriggerCFLEvents { get; set; }
        /// <summary>The host choose-from-list attached to the column, if any.</summary>
        public BxChooseFromListUI CFL { get; set; }
        /// <summary>The conditions the column's choose-from-list is limited by (null: none).</summary>
        public BxFormUI.CFLCondition[] CFLConditions { get; set; }

        /// <summary>The text a cell shows: for a combo box column with descriptions, the value's description.</summary>
        public string DisplayText(string value)
        {
            if (ComboDisplayDescription && myValidValues != null && value != null && myValidValues.ContainsKey(value))
                return myValidValues[value];
            return value;
        }
    }
}
