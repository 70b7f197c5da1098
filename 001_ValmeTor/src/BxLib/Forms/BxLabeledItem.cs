using System;
using System.Globalization;
using BxLibCore;
using SAPbouiCOM;

namespace BxLib
{
    /// <summary>
    /// A field of a framework form: a label and the item the value is entered in (edit text,
    /// extended edit, combo box or check box), with a linked-arrow button and a choose-from-list
    /// button when its flags ask for them. Values are read and written typed (ValueAsXxx), in the
    /// host's formats: dates yyyyMMdd, times HHmm, numbers with a point.
    /// </summary>
    public class BxLabeledItem : BxUIComponent
    {
        /// <summary>Flag: a button opens the choose-from-list of the linked object.</summary>
        public const uint FLAG_CHOOSEFROMLIST = 1u;
        /// <summary>Flag: a linked-arrow button opens the linked object.</summary>
        public const uint FLAG_LINKEDBUTTON = 2u;
        /// <summary>Flag: no choose-from-list button (for field sets, which have one otherwise).</summary>
        public const uint FLAG_NOCHOOSEFROMLIST = 1024u;
        /// <summary>A button next to the field picks a number (NumberChooserButton), as on the touch terminals.</summary>
        public const uint FLAG_NUMBERCHOOSER = 256u;
        /// <summary>Flag (in the forms' 140): the label shows the field's unit, which the form sets; empty until then.</summary>
        public const uint FLAG_UNITLABEL = 128u;

        private const int ButtonWidth = 15;

        private readonly BxItemBox myBox;
        private readonly SAPbouiCOM.Item myLabelItem;
        private readonly SAPbouiCOM.Item myDataEntryItem;
        private readonly SAPbouiCOM.Item myLinkedButton;
        private readonly SAPbouiCOM.Item myChooseFromListButton;
        private readonly BxDataType myDataType;
        private readonly BxLinkedObject myLinkedObject;
        private readonly uint myFlags;
        private readonly int myLength;
        private int myTop;

        /// <param name="position">Place in the box (0: after the items before it).</param>
        /// <param name="lookAheadLabel">A text shown after the field (null: none).</param>
        /// <param name="oneLine">The field takes one row of the box.</param>
        public BxLabeledItem(BxApplication app, BxItemBox box, int position, string caption, string uid, BxFormItemTypes type, uint flags,
            BxLinkedObject linkedObject, string dataSourceUID, string linkedObjectTable, BxDataType dataType, int length, string lookAheadLabel, bool oneLine)
            : this(box, caption, uid, (BoFormItemTypes)type, flags, linkedObject, dataSourceUID, linkedObjectTable, dataType, length, false)
        {
            LookAheadLabel = lookAheadLabel;
            box.AddItem(this, position);
        }

        internal BxLabeledItem(BxItemBox box, string caption, string uid, BoFormItemTypes type, uint flags, BxLinkedObject linkedObject,
            string dataSourceUID, string linkedObjectTable, BxDataType dataType, int length, bool readOnly, string valueSelectorUID = null)
            : base(box.App, null, null)
        {
            myBox = box;
            myFlags = flags;
            myDataType = dataType;
            myLinkedObject = linkedObject;
            myLength = length;
            LinkedObjectTable = linkedObjectTable;

            if (type == BoFormItemTypes.it_STATIC)
            {
                myDataEntryItem = box.NewItem(uid, BoFormItemTypes.it_STATIC);
                ((StaticText)myDataEntryItem.Specific).Caption = caption ?? "";
            }
            else
            {
                if (valueSelectorUID != null)
                    myLabelItem = box.NewItem(valueSelectorUID, BoFormItemTypes.it_COMBO_BOX); // in place of the label: picks e.g. the unit of the value
                else
                {
                    myLabelItem = box.NewItem("L" + uid, BoFormItemTypes.it_STATIC);
                    ((StaticText)myLabelItem.Specific).Caption = caption ?? "";
                }
                myDataEntryItem = box.NewItem(uid, type);
                myLabelItem.LinkTo = uid;
                if (type == BoFormItemTypes.it_CHECK_BOX)
                    ((CheckBox)myDataEntryItem.Specific).Caption = "";
                if (dataSourceUID != null)
                    BindToUserDataSource(dataSourceUID, type);
                if (readOnly || (flags & (uint)BxFlags.DataEntryReadOnly) != 0)
                    myDataEntryItem.Enabled = false;
                if (HasLinkedButton(flags, linkedObject))
                {
                    myLinkedButton = box.NewItem("K" + uid, BoFormItemTypes.it_LINKED_BUTTON);
                    myLinkedButton.LinkTo = uid;
                }
                if (HasChooseFromListButton(flags))
                {
                    myChooseFromListButton = box.NewItem("C" + uid, BoFormItemTypes.it_BUTTON);
                    ((SAPbouiCOM.Button)myChooseFromListButton.Specific).Caption = "...";
                }
            }
            box.ContainerForm.RegisterLabeledItem(this);
        }

        protected virtual bool HasLinkedButton(uint flags, BxLinkedObject linkedObject)
        {
            return (flags & FLAG_LINKEDBUTTON) != 0;
        }

        protected virtual bool HasChooseFromListButton(uint flags)
        {
            return (flags & FLAG_CHOOSEFROMLIST) != 0;
        }

        private void BindToUserDataSource(string dataSourceUID, BoFormItemTypes type)
        {
            Form form = myBox.ContainerForm.SBOForm;
            UserDataSource uds = null;
            foreach (UserDataSource existing in form.DataSources.UserDataSources)
                if (existing.UID == dataSourceUID)
                    uds = existing;
            if (uds == null)
                uds = form.DataSources.UserDataSources.Add(dataSourceUID, SBODataType(myDataType), myLength > 0 ? myLength : 254);
            DataBind bind = null;
            object specific = myDataEntryItem.Specific;
            if (specific is EditText) bind = ((EditText)specific).DataBind;
            else if (specific is ComboBox) bind = ((ComboBox)specific).DataBind;
            else if (specific is CheckBox) bind = ((CheckBox)specific).DataBind;
            if (bind != null)
                bind.SetBound(true, "", dataSourceUID);
            UserDataSourceUID = dataSourceUID;
        }

        internal static BoDataType SBODataType(BxDataType type)
        {
            switch (type)
            {
                case BxDataType.Integer: return BoDataType.dt_LONG_NUMBER;
                case BxDataType.Decimal: return BoDataType.dt_QUANTITY;
                case BxDataType.Date: return BoDataType.dt_DATE;
                default: return BoDataType.dt_SHORT_TEXT;
            }
        }

        #region Items

        public BxItemBox Box { get { return myBox; } }
        public SAPbouiCOM.Item LabelItem { get { return myLabelItem; } }
        public SAPbouiCOM.Item DataEntryItem { get { return myDataEntryItem; } }
        public string DataEntryItemUniqueID { get { return myDataEntryItem.UniqueID; } }
        public SAPbouiCOM.EditText DataEntryAsEditText { get { return (EditText)myDataEntryItem.Specific; } }
        public SAPbouiCOM.ComboBox DataEntryAsComboBox { get { return (ComboBox)myDataEntryItem.Specific; } }
        public SAPbouiCOM.CheckBox DataEntryAsCheckBox { get { return (CheckBox)myDataEntryItem.Specific; } }
        public SAPbouiCOM.EditText EditText { get { return DataEntryAsEditText; } }
        public SAPbouiCOM.ComboBox ComboBox { get { return DataEntryAsComboBox; } }
        /// <summary>The label as a static text (the item that shows what the field is).</summary>
        public SAPbouiCOM.StaticText ValueSelectorAsStaticText { get { return (StaticText)(myLabelItem ?? myDataEntryItem).Specific; } }
        public SAPbouiCOM.ComboBox ValueSelectorAsComboBox { get { return (ComboBox)(myLabelItem ?? myDataEntryItem).Specific; } }
        public SAPbouiCOM.Item ChooseFromListButton { get { return myChooseFromListButton; } }
        public string ChooseFromListButtonUniqueID { get { return myChooseFromListButton == null ? null : myChooseFromListButton.UniqueID; } }
        public string LinkedButtonUniqueID { get { return myLinkedButton == null ? null : myLinkedButton.UniqueID; } }
        public string UserDataSourceUID { get; private set; }
        public string LinkedObjectTable { get; private set; }
        public BxLinkedObject LinkedObject { get { return myLinkedObject; } }
        public BxDataType DataType { get { return myDataType; } }
        public uint Flags { get { return myFlags; } }
        public int Top { get { return myTop; } }

        /// <summary>Values of a combo box are shown as given, not looked up in the string tables.</summary>
        public bool ComboNoTranslation { get; set; }

        public bool Enable
        {
            get { return myDataEntryItem.Enabled; }
            set
            {
                myDataEntryItem.Enabled = value;
                if (myChooseFromListButton != null)
                    myChooseFromListButton.Enabled = value;
            }
        }

        public bool Visible
        {
            get { return myDataEntryItem.Visible; }
            set
            {
                myDataEntryItem.Visible = value;
                if (myLabelItem != null) myLabelItem.Visible = value;
                if (myLinkedButton != null) myLinkedButton.Visible = value;
                if (myChooseFromListButton != null) myChooseFromListButton.Visible = value;
            }
        }

        /// <summary>Whether the field can be edited in the form's add mode (the host applies it when the mode changes).</summary>
        public bool EditableInAddMode { set { SetEditable(BoAutoFormMode.afm_Add, value); } }
        public bool EditableInFindMode { set { SetEditable(BoAutoFormMode.afm_Find, value); } }
        public bool EditableInOKMode { set { SetEditable(BoAutoFormMode.afm_Ok, value); } }

        private void SetEditable(BoAutoFormMode mode, bool editable)
        {
            myDataEntryItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, (int)mode,
                editable ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);
        }

        public string LookAheadLabel { get; internal set; }

        /// <summary>Width of the data entry item in characters (0: the width the box gives).</summary>
        public int FixedWidthChars { get; set; }

        /// <summary>The button next to the field that picks a number (null: none).</summary>
        public SAPbouiCOM.Item NumberChooserButton { get; private set; }

        /// <summary>Adds the number chooser button; the form finds the field by the button's UID.</summary>
        internal void AddNumberChooserButton()
        {
            NumberChooserButton = myBox.NewItem("N" + myDataEntryItem.UniqueID, BoFormItemTypes.it_BUTTON);
            ((SAPbouiCOM.Button)NumberChooserButton.Specific).Caption = "#";
            ContainerForm.myNumberChooserLabeledItems[NumberChooserButton.UniqueID] = this;
        }
        public SAPbouiCOM.Item LinkedButtonItem { get { return myLinkedButton; } }
        /// <summary>A labeled item is laid out by its box (it is no child component of it).</summary>
        public override BxFormUI ContainerForm { get { return myBox.ContainerForm; } }
        public override int PaneLevel { get { return myBox.PaneLevel; } }

        /// <summary>The host choose-from-list attached to the field (AddChooseFromList), or null.</summary>
        public BxChooseFromListUI CFL { get; private set; }
        public string ChooseFromListButtonChooseFromListUID { get { return CFL == null ? null : CFL.ID; } }

        /// <summary>
        /// Attaches a host choose-from-list of the object type (2 business partners, 4 items, 63
        /// projects...) to the field: the chosen object's `alias` field is put in; conditions
        /// (null: none) restrict the list.
        /// </summary>
        public BxChooseFromListUI AddChooseFromList(BxFormUI form, int objectType, string alias, SAPbouiCOM.Conditions conditions = null)
        {
            ChooseFromListCreationParams cp = (ChooseFromListCreationParams)App.SBOApplication.CreateObject(BoCreatableObjectType.cot_ChooseFromListCreationParams);
            cp.UniqueID = "CFL" + DataEntryItemUniqueID;
            cp.ObjectType = objectType.ToString(CultureInfo.InvariantCulture);
            cp.MultiSelection = false;
            CFL = new BxChooseFromListUI(form.SBOForm.ChooseFromLists.Add(cp));
            if (conditions != null)
                CFL.SBOChooseFromList.SetConditions(conditions);
            if (myDataEntryItem.Specific is EditText)
            {
                DataEntryAsEditText.ChooseFromListUID = CFL.ID;
                DataEntryAsEditText.ChooseFromListAlias = alias;
            }
            if (myChooseFromListButton != null)
                ((SAPbouiCOM.Button)myChooseFromListButton.Specific).ChooseFromListUID = CFL.ID;
            return CFL;
        }

        /// <summary>The linked-arrow button was pressed (before the host acts); derived fields open the linked object.</summary>
        public virtual void OnLinkPressed(BxBubbleEvent bubbleEvent)
        {
        }

        /// <summary>The data entry item is twice as high (touch screens).</summary>
        public bool BigItem { get; set; }

        protected internal virtual void Place(int left, int top, int labelWidth, int entryWidth)
        {
            myTop = top;
            if (myLabelItem == null)
                SetBounds(myDataEntryItem, left, top, labelWidth + entryWidth);
            else
            {
                SetBounds(myLabelItem, left, top, labelWidth - 2);
                PlaceEntry(left + labelWidth, top, entryWidth);
            }
            if (BigItem)
                myDataEntryItem.Height = 2 * BxUIComponent.RowHeight;
        }

        /// <summary>Places the linked button, the data entry item and the choose-from-list button in the given width.</summary>
        protected void PlaceEntry(int left, int top, int entryWidth)
        {
            int labelWidth = 0;
            int buttons = (myLinkedButton != null ? ButtonWidth : 0) + (myChooseFromListButton != null ? ButtonWidth : 0) + (NumberChooserButton != null ? ButtonWidth : 0);
            if (FixedWidthChars > 0)
                entryWidth = Math.Min(entryWidth, FixedWidthChars * 7 + buttons);
            int x = left + labelWidth;
            if (myLinkedButton != null)
            {
                SetBounds(myLinkedButton, x, top, ButtonWidth - 2);
                x += ButtonWidth;
            }
            SetBounds(myDataEntryItem, x, top, entryWidth - buttons);
            if (myChooseFromListButton != null)
                SetBounds(myChooseFromListButton, x + entryWidth - buttons + 1, top, ButtonWidth - 2);
            if (NumberChooserButton != null)
                SetBounds(NumberChooserButton, x + entryWidth - ButtonWidth + 1, top, ButtonWidth - 2);
        }

        protected static void SetBounds(SAPbouiCOM.Item item, int left, int top, int width)
        {
            item.Left = left;
            item.Top = top;
            item.Width = Math.Max(width, 1);
            item.Height = BxUIComponent.RowHeight;
        }

        #endregion

        #region Values

        /// <summary>The value as the host holds it (combo: the selected value, check box: Y/N).</summary>
        public string ValueAsString
        {
            get { return BxFormUI.GetSpecificValue(myDataEntryItem.Specific) ?? ""; }
            set
            {
                // a combo's user data source takes any value, as the client's does (the PDC wizard empties its posting codes)
                if (UserDataSourceUID != null && myDataEntryItem.Specific is ComboBox)
                    myBox.ContainerForm.SBOForm.DataSources.UserDataSources.Item(UserDataSourceUID).ValueEx = value ?? "";
                else
                    BxFormUI.SetSpecificValue(myDataEntryItem.Specific, value);
            }
        }

        public int ValueAsInt
        {
            get
            {
                string s = ValueAsString.Trim();
                return s.Length == 0 ? 0 : int.Parse(s, NumberStyles.Integer, CultureInfo.InvariantCulture);
            }
            set { ValueAsString = value == BxLibCore.BxCoreUtility.NULL_Int ? "" : value.ToString(CultureInfo.InvariantCulture); }
        }

        public decimal ValueAsDecimal
        {
            get
            {
                string s = ValueAsString.Trim();
                return s.Length == 0 ? 0m : decimal.Parse(s, NumberStyles.Number, CultureInfo.InvariantCulture);
            }
            // without the trailing zeros of the value's scale (a stored 1.000000 is the combo value "1")
            set { ValueAsString = value.ToString("0.############################", CultureInfo.InvariantCulture); }
        }

        public double ValueAsDouble
        {
            get { return (double)ValueAsDecimal; }
        }

        public bool ValueAsBool
        {
            get
            {
                if (myDataEntryItem.Specific is CheckBox)
                    return ((CheckBox)myDataEntryItem.Specific).Checked;
                return ValueAsString == "Y";
            }
            set
            {
                if (myDataEntryItem.Specific is CheckBox)
                    ((CheckBox)myDataEntryItem.Specific).Checked = value;
                else
                    ValueAsString = value ? "Y" : "N";
            }
        }

        public bool Checked
        {
            get { return ValueAsBool; }
            set { ValueAsBool = value; }
        }

        /// <summary>The date in the field (yyyyMMdd); DateTime.MinValue when empty.</summary>
        public DateTime ValueAsDateTime
        {
            get
            {
                string s = ValueAsString.Trim();
                if (s.Length == 0)
                    return DateTime.MinValue;
                return DateTime.ParseExact(s, "yyyyMMdd", CultureInfo.InvariantCulture);
            }
            set { ValueAsString = value == DateTime.MinValue ? "" : value.ToString("yyyyMMdd", CultureInfo.InvariantCulture); }
        }

        /// <summary>The time in the field (HHmm); an empty BxTime when empty.</summary>
        public BxTime ValueAsTime
        {
            get
            {
                string s = ValueAsString.Trim();
                return s.Length == 0 ? new BxTime() : new BxTime(s);
            }
            set { ValueAsString = value == null || value.IsNull() ? "" : value.SBOInternalFormat; }
        }

        /// <summary>
        /// Checks the text against the field's data type and length; the error text, or null when
        /// the value is fine (an empty value always is).
        /// </summary>
        public virtual string Validate()
        {
            string s = ValueAsString.Trim();
            if (s.Length == 0)
                return null;
            if (myLength > 0 && s.Length > myLength && myDataType == BxDataType.Text)
                return "The value of " + Caption + " is longer than " + myLength + " characters.";
            try
            {
                switch (myDataType)
                {
                    case BxDataType.Integer: { int i = ValueAsInt; } break;
                    case BxDataType.Decimal: { decimal d = ValueAsDecimal; } break;
                    case BxDataType.Date: { DateTime t = ValueAsDateTime; } break;
                    case BxDataType.Time: { BxTime t = ValueAsTime; } break;
                }
            }
            catch (FormatException)
            {
                return "The value of " + Caption + " is not a valid " + myDataType.ToString().ToLowerInvariant() + ".";
            }
            catch (OverflowException)
            {
                return "The value of " + Caption + " is out of range.";
            }
            catch (ArgumentException)
            {
                return "The value of " + Caption + " is not a valid " + myDataType.ToString().ToLowerInvariant() + ".";
            }
            return null;
        }

        public string Caption
        {
            get { return ((StaticText)(myLabelItem ?? myDataEntryItem).Specific).Caption; }
        }

        #endregion

        #region Combo box

        /// <summary>Fills the combo box with the valid values (value, description), after an empty one if asked.</summary>
        public void SetValidValues(BxValidValues validValues, bool addEmptyValue)
        {
            ValidValues vv = DataEntryAsComboBox.ValidValues;
            while (vv.Count > 0)
                vv.Remove(0, BoSearchKey.psk_Index);
            if (addEmptyValue && !validValues.ContainsKey(""))
                vv.Add("", "");
            foreach (string value in validValues.Keys)
                vv.Add(value, validValues[value]);
        }

        public string GetSelectedComboBoxValue()
        {
            ValidValue selected = DataEntryAsComboBox.Selected;
            return selected == null ? null : selected.Value;
        }

        public void SetSelectedComboBoxValue(string value)
        {
            DataEntryAsComboBox.Select(value, BoSearchKey.psk_ByValue);
        }

        #endregion

        public override string ToString()
        {
            return DataEntryItemUniqueID + "=" + ValueAsString;
        }
    }
}
