using System;
using System.Collections.Generic;
using System.Data;
using BxLibCore;
using SAPbouiCOM;

namespace BxLib
{
    /// <summary>
    /// A box of labeled items, one below the other: each row holds a label on the left part of
    /// the box (LabelRatio of its width) and the data entry item on the rest.
    /// </summary>
    public class BxItemBox : BxUIComponent
    {
        public const int COLUMN_COUNT_1 = 1;

        private readonly List<BxLabeledItem> myItems = new List<BxLabeledItem>();
        private readonly bool myFramed;
        private readonly bool myRightJustifiedLabels;
        private readonly double myLabelRatio;
        private SAPbouiCOM.Item myFrame;

        public BxItemBox(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions)
            : this(app, parent, false, false, 0.5, layoutConditions)
        {
        }

        /// <param name="framed">A rectangle is drawn around the box.</param>
        /// <param name="rightJustifiedLabels">The labels are right-justified next to their fields.</param>
        /// <param name="labelRatio">The part of the box's width the labels take.</param>
        public BxItemBox(BxApplication app, BxUIComponent parent, bool framed, bool rightJustifiedLabels, double labelRatio, BxLayoutConditions layoutConditions)
            : base(app, parent, layoutConditions)
        {
            myFramed = framed;
            myRightJustifiedLabels = rightJustifiedLabels;
            myLabelRatio = labelRatio <= 0 || labelRatio >= 1 ? 0.5 : labelRatio;
        }

        /// <param name="dataColumnCaption">Fields of data set columns are labeled with the columns' captions (as they always are here).</param>
        /// <param name="uppercase">Labels in capitals; not supported by this host, labels are shown as given.</param>
        /// <param name="windowWidthRatio">The part of the box's width the labels take.</param>
        public BxItemBox(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, bool dataColumnCaption, bool uppercase, double windowWidthRatio)
            : this(app, parent, false, false, windowWidthRatio, layoutConditions)
        {
        }

        public IList<BxLabeledItem> Items { get { return myItems; } }
        public double LabelRatio { get { return myLabelRatio; } }

        /// <summary>Adds a labeled item made outside the box (a field set); position 0 puts it last.</summary>
        internal void AddItem(BxLabeledItem item, int position)
        {
            if (position > 0 && position <= myItems.Count)
                myItems.Insert(position - 1, item);
            else
                myItems.Add(item);
            if (myRightJustifiedLabels && item.LabelItem != null)
                item.LabelItem.RightJustified = true;
        }

        private BxLabeledItem Add(BxLabeledItem item)
        {
            myItems.Add(item);
            if (myRightJustifiedLabels && item.LabelItem != null)
                item.LabelItem.RightJustified = true;
            return item;
        }

        /// <summary>A text over the whole width of the box.</summary>
        public BxLabel AddLabel(string caption, string uid)
        {
            return (BxLabel)Add(new BxLabel(this, caption, uid));
        }

        public BxLabeledItem AddLabeledEditText(string caption, string uid)
        {
            return AddLabeledEditText(caption, uid, 0u);
        }

        public BxLabeledItem AddLabeledEditText(string caption, string uid, uint flags)
        {
            return AddLabeledEditText(caption, uid, flags, BxLinkedObject.None, uid, null, BxDataType.Text, 0, false);
        }

        public BxLabeledItem AddLabeledEditText(string caption, string uid, uint flags, BxLinkedObject linkedObject)
        {
            return AddLabeledEditText(caption, uid, flags, linkedObject, uid, null, BxDataType.Text, 0, false);
        }

        public BxLabeledItem AddLabeledEditText(string caption, string uid, uint flags, BxLinkedObject linkedObject, string dataSourceUID, string linkedObjectTable, BxDataType dataType)
        {
            return AddLabeledEditText(caption, uid, flags, linkedObject, dataSourceUID, linkedObjectTable, dataType, 0, false);
        }

        /// <param name="big">The field is twice as high (touch screens).</param>
        public BxLabeledItem AddLabeledEditText(string caption, string uid, uint flags, bool big)
        {
            BxLabeledItem item = AddLabeledEditText(caption, uid, flags);
            item.BigItem = big;
            return item;
        }

        /// <param name="uKeyLabel">BxLabeledItem.FLAG_* bits.</param>
        /// <param name="dataSourceUID">The user data source the field is bound to (omitted: the one named like the field).</param>
        /// <param name="uidForExpandMatrixRow">The matrix whose rows the field expands; this host has none, it is not used.</param>
        /// <param name="editSize">Maximum length of the value (0: the data type's default).</param>
        /// <param name="big">The field is twice as high (the touch-screen wizard's fields).</param>
        /// <param name="lookAheadLabel">A text shown after the field (null: none).</param>
        /// <param name="subType">The client's edit text sub type; this host shows every edit text alike, it is not used.</param>
        /// <param name="looksAheadByItemEditTextNumberChooser">A button next to the field picks a number (NumberChooserButton).</param>
        /// <param name="intWidth">Width of the field in characters (0: the box's column width).</param>
        /// <param name="itemSize">Width of the field in characters (0: the box's column width).</param>
        /// <param name="textboxFixedWidth">Width of the field in characters (0: the box's column width).</param>
        public BxLabeledItem AddLabeledEditText(string caption, string uid, uint uKeyLabel = 0u, BxLinkedObject linkedObject = BxLinkedObject.None, string dataSourceUID = null, string uidForExpandMatrixRow = null, BxDataType dataType = BxDataType.Text, int editSize = 0, bool big = false,
            string lookAheadLabel = null, int subType = 0, bool looksAheadByItemEditTextNumberChooser = false, int intWidth = 0, int itemSize = 0, int textboxFixedWidth = 0)
        {
            BxLabeledItem item = Add(new BxLabeledItem(this, caption, uid, BoFormItemTypes.it_EDIT, uKeyLabel, linkedObject, dataSourceUID ?? uid, null, dataType, editSize, false));
            item.BigItem = big;
            item.LookAheadLabel = lookAheadLabel;
            item.FixedWidthChars = Math.Max(intWidth, Math.Max(itemSize, textboxFixedWidth));
            if (looksAheadByItemEditTextNumberChooser || (uKeyLabel & BxLabeledItem.FLAG_NUMBERCHOOSER) != 0)
                item.AddNumberChooserButton();
            return item;
        }

        public BxLabeledItem AddLabeledExtEdit(string caption, string uid)
        {
            return AddLabeledExtEdit(caption, uid, 0u, 1, BxLinkedObject.None, uid, null, BxDataType.LongText, 0);
        }

        /// <param name="uKeyLabel">BxLabeledItem.FLAG_* bits.</param>
        /// <param name="rows">Lines of text the client shows; this host's extended edit scrolls, it is not used.</param>
        /// <param name="uidForExpandMatrixRow">The matrix whose rows the field expands; this host has none, it is not used.</param>
        public BxLabeledItem AddLabeledExtEdit(string caption, string uid, uint uKeyLabel, int rows, BxLinkedObject linkedObject, string dataSourceUID, string uidForExpandMatrixRow, BxDataType dataType, int editSize)
        {
            return Add(new BxLabeledItem(this, caption, uid, BoFormItemTypes.it_EXTEDIT, uKeyLabel, linkedObject, dataSourceUID, null, dataType, editSize, false));
        }

        /// <param name="big">The check box is twice as high (touch screens); it is bound by the caller.</param>
        public BxLabeledItem AddLabeledCheckbox(string caption, string uid, bool big)
        {
            BxLabeledItem item = AddLabeledCheckbox(caption, uid, (string)null);
            item.BigItem = big;
            return item;
        }

        public BxLabeledItem AddLabeledCheckbox(string caption, string uid, string dataSourceUID)
        {
            return Add(new BxLabeledItem(this, caption, uid, BoFormItemTypes.it_CHECK_BOX, 0u, BxLinkedObject.None, dataSourceUID, null, BxDataType.Boolean, 1, false));
        }

        public BxLabeledItem AddLabeledComboBox(string caption, string uid)
        {
            return AddLabeledComboBox(caption, uid, 0u, null);
        }

        public BxLabeledItem AddLabeledComboBox(string caption, string uid, uint flags)
        {
            return AddLabeledComboBox(caption, uid, flags, null);
        }

        public BxLabeledItem AddLabeledComboBox(string caption, string uid, uint flags, BxValidValues validValues)
        {
            BxLabeledItem item = AddLabeledComboBox(caption, uid, flags, BxLinkedObject.None, uid, null, BxDataType.ValidValue, 0);
            if (validValues != null)
                item.SetValidValues(validValues, false);
            return item;
        }

        public BxLabeledItem AddLabeledComboBox(string caption, string uid, uint flags, BxValidValues validValues, bool addEmptyValue)
        {
            BxLabeledItem item = AddLabeledComboBox(caption, uid, flags, BxLinkedObject.None, uid, null, BxDataType.ValidValue, 0);
            if (validValues != null)
                item.SetValidValues(validValues, addEmptyValue);
            return item;
        }

        /// <param name="uidForExpandMatrixRow">The matrix whose rows the field expands; this host has none, it is not used.</param>
        /// <param name="validValues">The values offered (null: none yet).</param>
        /// <param name="textboxFixedWidth">Width of the field in characters (0: the box's column width).</param>
        public BxLabeledItem AddLabeledComboBox(string caption, string uid, uint uKeyLabel = 0u, BxLinkedObject linkedObject = BxLinkedObject.None, string dataSourceUID = null, string uidForExpandMatrixRow = null, BxDataType dataType = BxDataType.ValidValue, int editSize = 0,
            BxValidValues validValues = null, int textboxFixedWidth = 0)
        {
            BxLabeledItem item = Add(new BxLabeledItem(this, caption, uid, BoFormItemTypes.it_COMBO_BOX, uKeyLabel, linkedObject, dataSourceUID ?? uid, null, dataType, editSize, false));
            item.FixedWidthChars = textboxFixedWidth;
            if (validValues != null)
                item.SetValidValues(validValues, false);
            return item;
        }

        /// <summary>
        /// A field for a column of the add-on's data set: caption from the column's caption, the
        /// data type from the column's type, the length from its MaxLength, UID from its name; a
        /// column of valid values (ClrType VV...Enum) is a combo box of them.
        /// </summary>
        public BxLabeledItem AddLabeledItemForDataTableColumn(System.Data.DataColumn column, uint flags = 0u, BxLinkedObject linkedObject = BxLinkedObject.None,
            string caption = null, string label = null, string lookAheadLabel = null, int lookAheadLabelLength = 0, bool objEntryEditable = false)
        {
            BxDataType dataType = DataTypeOf(column.DataType);
            BoFormItemTypes type = dataType == BxDataType.Boolean ? BoFormItemTypes.it_CHECK_BOX : BoFormItemTypes.it_EDIT;
            string text = caption ?? label ?? ((flags & BxLabeledItem.FLAG_UNITLABEL) != 0 ? "" : IsEmpty(column.Caption) ? column.ColumnName : column.Caption);
            string uid = UIDFor(column);
            BxValidValues vv = ValidValuesOf(column);
            if (vv != null)
                return AddLabeledComboBox(text, uid, flags, linkedObject, uid, null, BxDataType.ValidValue, 0, vv);
            return Add(new BxLabeledItem(this, text, uid, type, flags, linkedObject, uid, column.Table == null ? null : column.Table.TableName,
                dataType, column.MaxLength > 0 ? column.MaxLength : 0, false));
        }

        /// <summary>A field for the column; bigItem: twice as high, for touch screens.</summary>
        public BxLabeledItem AddLabeledItemForDataTableColumn(System.Data.DataColumn column, uint flags, BxLinkedObject linkedObject, bool bigItem)
        {
            return AddLabeledItemForDataTableColumn(column, flags, linkedObject, null, bigItem);
        }

        public BxLabeledItem AddLabeledItemForDataTableColumn(System.Data.DataColumn column, uint flags, BxLinkedObject linkedObject, string caption, bool bigItem)
        {
            BxLabeledItem item = AddLabeledItemForDataTableColumn(column, flags, linkedObject, caption);
            item.BigItem = bigItem;
            return item;
        }

        /// <param name="bindToUserDataSource">The field is bound to the user data source named like the column.</param>
        /// <param name="valueSelectorUID">UID of a combo box shown in place of the label (null: a label).</param>
        public BxLabeledItem AddLabeledItemForDataTableColumn(System.Data.DataColumn column, uint flags, BxLinkedObject linkedObject, string caption, bool bigItem, bool readOnly,
            bool bindToUserDataSource, string lookAheadLabel, string linkedObjectTable, bool objEntryEditable, string valueSelectorUID)
        {
            BxDataType dataType = DataTypeOf(column.DataType);
            string uid = UIDFor(column);
            BxLabeledItem item = Add(new BxLabeledItem(this, caption ?? (IsEmpty(column.Caption) ? column.ColumnName : column.Caption), uid,
                dataType == BxDataType.Boolean ? BoFormItemTypes.it_CHECK_BOX : BoFormItemTypes.it_EDIT, flags, linkedObject, bindToUserDataSource ? uid : null,
                linkedObjectTable, dataType, column.MaxLength > 0 ? column.MaxLength : 0, readOnly, valueSelectorUID));
            item.BigItem = bigItem;
            item.LookAheadLabel = lookAheadLabel;
            return item;
        }

        /// <summary>The valid values of a data-set column of valid values (VV...Enum), else null.</summary>
        private static BxValidValues ValidValuesOf(System.Data.DataColumn column)
        {
            string clr = column.ExtendedProperties["ClrType"] as string;
            Type vv = clr != null && clr.StartsWith("VV") && clr.EndsWith("Enum") && column.Table != null && column.Table.GetType().DeclaringType != null
                ? column.Table.GetType().DeclaringType.GetNestedType(clr.Substring(0, clr.Length - 4)) : null;
            return vv == null ? null : (BxValidValues)vv.GetField("Me", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.FlattenHierarchy).GetValue(null);
        }

        /// <summary>Like AddLabeledItemForDataTableColumn (a column of valid values is a combo box of them), without a user data source behind the field.</summary>
        public BxLabeledItem AddLabeledItemForDataTableColumnWithoutUDS(System.Data.DataColumn column)
        {
            BxDataType dataType = DataTypeOf(column.DataType);
            BxValidValues vv = ValidValuesOf(column);
            BoFormItemTypes type = vv != null ? BoFormItemTypes.it_COMBO_BOX : dataType == BxDataType.Boolean ? BoFormItemTypes.it_CHECK_BOX : BoFormItemTypes.it_EDIT;
            BxLabeledItem item = Add(new BxLabeledItem(this, IsEmpty(column.Caption) ? column.ColumnName : column.Caption, UIDFor(column), type, 0u,
                BxLinkedObject.None, null, null, vv != null ? BxDataType.ValidValue : dataType, vv != null ? 0 : column.MaxLength > 0 ? column.MaxLength : 0, false));
            if (vv != null)
                item.SetValidValues(vv, false);
            return item;
        }

        /// <param name="flags">BxLabeledItem.FLAG_* bits; the caller fills the values.</param>
        public BxLabeledItem AddLabeledComboBoxForDataColumn(System.Data.DataColumn column, uint flags)
        {
            string uid = UIDFor(column);
            return AddLabeledComboBox(IsEmpty(column.Caption) ? column.ColumnName : column.Caption, uid, flags,
                BxLinkedObject.None, uid, null, BxDataType.ValidValue, column.MaxLength > 0 ? column.MaxLength : 0);
        }

        public BxLabeledItem AddLabeledComboBoxForDataColumn(System.Data.DataColumn column, BxValidValues validValues = null)
        {
            string uid = UIDFor(column);
            BxLabeledItem item = AddLabeledComboBox(IsEmpty(column.Caption) ? column.ColumnName : column.Caption, uid, 0u,
                BxLinkedObject.None, uid, null, BxDataType.ValidValue, column.MaxLength > 0 ? column.MaxLength : 0);
            if (validValues != null)
                item.SetValidValues(validValues, false);
            return item;
        }

        /// <summary>A column's field has the column's normalized name as UID: the forms look it up by that name.</summary>
        internal static string UIDFor(System.Data.DataColumn column)
        {
            return column.GetNormalizedColumnName();
        }

        internal static BxDataType DataTypeOf(Type type)
        {
            if (type == typeof(int) || type == typeof(long) || type == typeof(short))
                return BxDataType.Integer;
            if (type == typeof(decimal) || type == typeof(double) || type == typeof(float))
                return BxDataType.Decimal;
            if (type == typeof(DateTime))
                return BxDataType.Date;
            if (type == typeof(BxTime))
                return BxDataType.Time;
            if (type == typeof(bool))
                return BxDataType.Boolean;
            return BxDataType.Text;
        }

        protected override int PreferredHeight
        {
            get
            {
                int rows = Math.Max(LayoutConditions.Rows, (myItems.Count + Columns - 1) / Columns);
                return rows * (RowHeight + RowGap);
            }
        }

        /// <summary>Columns of labeled items in the box (the layout's RowItemCount, at least one).</summary>
        public int Columns
        {
            get { return LayoutConditions.Orientation == ItemBoxLayoutOrientation.AlonAbscissa ? Math.Max(1, myItems.Count) : Math.Max(1, LayoutConditions.RowItemCount); }
        }

        /// <summary>Places the labeled items row by row, Columns in a row; returns the height of the box.</summary>
        public override int Layout(int left, int top, int width)
        {
            int columnWidth = width / Columns;
            int labelWidth = (int)(columnWidth * myLabelRatio);
            for (int i = 0; i < myItems.Count; i++)
            {
                int column = i % Columns;
                int y = top + (i / Columns) * (RowHeight + RowGap);
                myItems[i].Place(left + column * columnWidth, y, labelWidth, columnWidth - labelWidth - 2);
            }
            int height = PreferredHeight;
            if (myFramed)
            {
                if (myFrame == null)
                    myFrame = AddSBOItem("BOX" + ContainerForm.SBOForm.Items.Count, BoFormItemTypes.it_RECTANGLE);
                myFrame.Left = left - 2;
                myFrame.Top = top - 2;
                myFrame.Width = width + 4;
                myFrame.Height = height + 4;
            }
            return height + LayoutChildren(left, top + height, width);
        }

        internal SAPbouiCOM.Item NewItem(string uid, BoFormItemTypes type)
        {
            return AddSBOItem(uid, type);
        }
    }
}
