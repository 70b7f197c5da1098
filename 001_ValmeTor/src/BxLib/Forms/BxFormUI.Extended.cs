using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using SAPbouiCOM;

namespace BxLib
{
    /// <summary>
    /// What derived forms set or extend on the framework form: the item focused after a mode
    /// change, the data-loss question, the add-on's data and "go to" entries on a host form it
    /// extends (LoadExtendedData, ExtendFormRightClickMenu), printing, the values picked in the
    /// number/date choosers and choose-from-lists, and the form's stored preferences.
    /// </summary>
    public partial class BxFormUI
    {
        /// <summary>The host's print and print-preview menus.</summary>
        public const string MENU_PRINT = "519";
        public const string MENU_PRINTPREVIEW = "520";
        /// <summary>The host's Data menu, under which a form's right-click entries are put.</summary>
        public const string MENU_DATA = "1280";

        #region Focus after a mode change

        /// <summary>The item that gets the focus when the form goes to OK mode (null: the host's choice).</summary>
        protected virtual string UIDToFocusInOkMode { get { return null; } }
        /// <summary>The item that gets the focus when the form goes to add or find mode (null: the host's choice).</summary>
        protected virtual string UIDToFocusInAddOrFindMode { get { return null; } }

        private void FocusItemForMode(BxFormMode mode)
        {
            string uid = mode == BxFormMode.fm_OK_MODE ? UIDToFocusInOkMode
                : mode == BxFormMode.fm_ADD_MODE || mode == BxFormMode.fm_FIND_MODE ? UIDToFocusInAddOrFindMode : null;
            if (uid != null && FindItem(uid) != null)
                mySBOForm.ActiveItem = uid;
        }

        #endregion

        #region Data loss on Esc

        /// <summary>Esc asks the data-loss question when the form is in update or add mode.</summary>
        public virtual bool ConfirmDataLossOnESCPressedInUpdateAndAddMode { get { return false; } }
        /// <summary>Esc always asks the data-loss question.</summary>
        public virtual bool AlwaysConfirmDataLossOnESCPressed { get { return false; } }

        #endregion

        #region Building options

        /// <summary>False: the form is always built by its code, never from a stored form definition (SRF).</summary>
        protected virtual bool AllowLoadingFromSRF { get { return true; } }

        /// <summary>The form's user-defined fields are shown in a side form keyed by TxUDFFormPrimaryKeyItem.</summary>
        public virtual bool UseTxUDFForm { get { return false; } }
        public virtual System.Data.DataColumn TxUDFFormPrimaryKeyColumn { get { return null; } }
        public virtual BxLabeledItem TxUDFFormPrimaryKeyItem { get { return null; } }

        /// <summary>The host's View > User-Defined Fields menu: opens and closes the side form of a form with UseTxUDFForm.</summary>
        public const string MENU_VIEW_USERDEFINEDFIELDS = "6913";

        /// <summary>The open user-defined fields side form (null while it is closed).</summary>
        protected TxUDFForm myTxUDFForm;

        private void ToggleTxUDFForm()
        {
            if (myTxUDFForm != null)
                myTxUDFForm.Close();
            else
            {
                myTxUDFForm = new TxUDFForm(App, this);
                if (TxUDFFormPrimaryKeyItem != null)
                    myTxUDFForm.LoadFromDataBase(TxUDFFormPrimaryKeyItem.ValueAsString);
            }
        }

        internal void TxUDFFormClosed(TxUDFForm form)
        {
            if (myTxUDFForm == form)
                myTxUDFForm = null;
        }

        /// <summary>Fills the open side form with the user-defined field values of the record with the key.</summary>
        public void TxUDFFormLoadFromDataBase(string key)
        {
            if (myTxUDFForm != null)
                myTxUDFForm.LoadFromDataBase(key);
        }

        /// <summary>Fills the category choice of the user-defined fields side form; derived forms add their categories.</summary>
        protected virtual void AddValidValuesToUDFFormCategories(SAPbouiCOM.ComboBox categoriesComboBox)
        {
        }

        #endregion

        #region Host forms the add-on extends

        private string myLastObjectKey;
        private readonly List<KeyValuePair<string, string>> myGotoMenus = new List<KeyValuePair<string, string>>();
        /// <summary>The entries of the last right click, on whichever form.</summary>
        private static readonly List<string> myRightClickMenus = new List<string>();

        /// <summary>Loads the add-on's own data for the record the host has just loaded.</summary>
        protected virtual void LoadExtendedData(BxBusinessObjectInfo eventData, BxBubbleEvent bubbleEvent)
        {
            myLastObjectKey = eventData.ObjectKey;
        }

        /// <summary>Called after the form went to add mode (the Add menu).</summary>
        public virtual void PrepareAddMode(BxBubbleEvent bubbleEvent)
        {
        }

        /// <summary>Print or print preview of the form's document (menus 519, 520), before and after the host prints.</summary>
        public virtual void PrintEventHandler(BxPrintEvent eventData, BxBubbleEvent bubbleEvent)
        {
        }

        private string PrintObjectKey()
        {
            return myLastObjectKey == null ? "" : myLastObjectKey;
        }

        /// <summary>A "go to" entry the form's right-click menu always offers (menu UID, caption).</summary>
        public void AddToGotoMenuOnSBOSystemForm(string menuUID, string caption)
        {
            AddToGotoMenuOnSBOSystemForm(menuUID, caption, null);
        }

        public void AddToGotoMenuOnSBOSystemForm(string menuUID, string caption, string imagePath)
        {
            myGotoMenus.Add(new KeyValuePair<string, string>(menuUID, caption));
        }

        /// <summary>Adds the form's right-click entries: the "go to" entries; derived forms add theirs (AppendGoToRightClickMenu).</summary>
        protected virtual void ExtendFormRightClickMenu()
        {
            foreach (KeyValuePair<string, string> entry in myGotoMenus)
                AppendGoToRightClickMenu(entry.Key, entry.Value, null);
        }

        /// <summary>An entry of the right-click menu, shown under the host's Data menu until the next right click.</summary>
        protected void AppendGoToRightClickMenu(string menuUID, string caption, string imagePath)
        {
            if (App.MenuExists(menuUID))
                return;
            App.AppendMenu(App.GetMenuItem(MENU_DATA), menuUID, caption, BxMenuType.String);
            myRightClickMenus.Add(menuUID);
        }

        /// <summary>A right click on the form: the form's own entries are added (the application has removed those of the last one).</summary>
        public virtual void RightClickEventHandler(SAPbouiCOM.ContextMenuInfo eventInfo, BxBubbleEvent bubbleEvent)
        {
            if (!eventInfo.BeforeAction)
                return;
            ExtendFormRightClickMenu();
        }

        /// <summary>Removes the entries of the last right click (on any form): before each right click and when a form closes.</summary>
        internal static void RemoveRightClickMenus(BxApplication app)
        {
            foreach (string uid in myRightClickMenus)
                if (app.MenuExists(uid))
                    app.SBOApplication.Menus.RemoveEx(uid);
            myRightClickMenus.Clear();
        }

        #endregion

        #region Values picked for items

        /// <summary>The rows picked in a choose-from-list form this form opened; derived forms take the values they need.</summary>
        public virtual void OnCFLElementsPicked(System.Data.DataTable result, BxCFLContextBase context)
        {
        }

        /// <summary>A choose-from-list has put a value into the labeled item.</summary>
        public virtual void OnCFLFieldValueUpdated(BxLabeledItem item, string newValue)
        {
        }

        /// <summary>Leaves the find, add or update mode for the OK mode; a form in view mode stays in it.</summary>
        protected void ChangeToOKOrViewMode()
        {
            if (FormMode != BxFormMode.fm_VIEW_MODE && FormMode != BxFormMode.fm_OK_MODE)
                FormMode = BxFormMode.fm_OK_MODE;
        }

        /// <summary>Shows the first (true) or the last record, as the client's record navigation menus do.</summary>
        protected void FindFirstOrLastRecord(bool first)
        {
            App.ActivateMenuItem(first ? MENU_FIRST : MENU_LAST);
        }

        /// <summary>The fields with a number chooser button, by the button's UID.</summary>
        protected internal readonly Dictionary<string, BxLabeledItem> myNumberChooserLabeledItems = new Dictionary<string, BxLabeledItem>();

        /// <summary>A number was picked with the number chooser of an item (of a grid cell: column and row).</summary>
        public virtual void OnNumberChosen(string itemUID, object columnID, int row, decimal chosenNumber)
        {
        }

        /// <summary>A date was picked with the date chooser of an item (of a grid cell: column and row).</summary>
        public virtual void OnDateChosen(string itemUID, object columnID, int row, DateTime chosenDate)
        {
        }

        #endregion

        #region Preferences

        /// <summary>The form keeps its size and place between openings (stored per form type).</summary>
        protected virtual bool UseBxFormPreferences { get { return false; } }

        private const string PrefPosition = "BxFormPosition";

        /// <summary>The file the form type's preferences are kept in (under the user's application data).</summary>
        private string PreferencesFile
        {
            get
            {
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), App.AddOnID, "FormPreferences");
                return Path.Combine(folder, myTypeID + ".xml");
            }
        }

        private XElement LoadPreferences()
        {
            string file = PreferencesFile;
            return File.Exists(file) ? XElement.Load(file) : new XElement("FormPreferences");
        }

        /// <summary>The values stored for the key for this form type; null when nothing is stored.</summary>
        public List<string> GetFormPreferenceList(string key)
        {
            foreach (XElement e in LoadPreferences().Elements("Preference"))
                if ((string)e.Attribute("Key") == key)
                {
                    List<string> values = new List<string>();
                    foreach (XElement v in e.Elements("Value"))
                        values.Add(v.Value);
                    return values;
                }
            return null;
        }

        /// <summary>Stores the values for the key for this form type; null removes them.</summary>
        public void SetFormPreferenceList(string key, List<string> values)
        {
            XElement root = LoadPreferences();
            foreach (XElement e in new List<XElement>(root.Elements("Preference")))
                if ((string)e.Attribute("Key") == key)
                    e.Remove();
            if (values != null)
            {
                XElement pref = new XElement("Preference", new XAttribute("Key", key));
                foreach (string v in values)
                    pref.Add(new XElement("Value", v));
                root.Add(pref);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(PreferencesFile));
            root.Save(PreferencesFile);
        }

        /// <summary>With UseBxFormPreferences, the stored size and place are given to the opened form.</summary>
        private void RestoreFormPreferences()
        {
            if (EnableFormPreferencesForFirstMatrix)
                foreach (string gridUID in myGrids.Keys)
                {
                    EnableFormPreferencesForMatrixID(gridUID);
                    break;
                }
            if (!UseBxFormPreferences)
                return;
            List<string> p = GetFormPreferenceList(PrefPosition);
            if (p == null || p.Count != 4)
                return;
            mySBOForm.Left = int.Parse(p[0], CultureInfo.InvariantCulture);
            mySBOForm.Top = int.Parse(p[1], CultureInfo.InvariantCulture);
            mySBOForm.Width = int.Parse(p[2], CultureInfo.InvariantCulture);
            mySBOForm.Height = int.Parse(p[3], CultureInfo.InvariantCulture);
        }

        /// <summary>With UseBxFormPreferences, the form's size and place are stored when it closes.</summary>
        private void StoreFormPreferences()
        {
            StoreGridPreferences();
            if (!UseBxFormPreferences)
                return;
            SetFormPreferenceList(PrefPosition, new List<string> {
                mySBOForm.Left.ToString(CultureInfo.InvariantCulture), mySBOForm.Top.ToString(CultureInfo.InvariantCulture),
                mySBOForm.Width.ToString(CultureInfo.InvariantCulture), mySBOForm.Height.ToString(CultureInfo.InvariantCulture) });
        }

        #endregion

        #region Record fields and data rows

        /// <summary>Set while the form writes values itself, so its handlers do not react to them.</summary>
        protected bool myUpdatingInProgress;
        /// <summary>Set while the form disables user-defined fields, so the changes raise no questions.</summary>
        protected bool myUDFFieldsSilentDisabling;
        /// <summary>Set while values are written into the user-defined fields of the form.</summary>
        public bool UpdatingUDFForm { get; set; }
        /// <summary>The number of buttons the form's bottom row is laid out for.</summary>
        public int ExpectedBottomButtons { get; set; }

        public SAPbouiCOM.DBDataSources SBOFormDBDataSources { get { return mySBOForm.DataSources.DBDataSources; } }
        public SAPbouiCOM.UserDataSources SBOFormUserDataSources { get { return mySBOForm.DataSources.UserDataSources; } }

        /// <summary>Column name -> field UID, per table (by table name).</summary>
        private readonly Dictionary<string, Dictionary<string, string>> myRowMappings = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>Fixes which field of the form each column of tables of this schema goes to (the field made for the column).</summary>
        public void CalculateDataColumnMappings(System.Data.DataTable table)
        {
            Dictionary<string, string> map = new Dictionary<string, string>();
            foreach (System.Data.DataColumn c in table.Columns)
            {
                string uid = BxItemBox.UIDFor(c);
                if (myLabeledItems.ContainsKey(uid))
                    map[c.ColumnName] = uid;
            }
            myRowMappings[table.TableName] = map;
        }

        private Dictionary<string, string> RowMappingFor(System.Data.DataTable table)
        {
            if (!myRowMappings.ContainsKey(table.TableName))
                CalculateDataColumnMappings(table);
            return myRowMappings[table.TableName];
        }

        /// <summary>Shows the row's values in the fields made for its columns.</summary>
        protected virtual void LoadFromDataRow(System.Data.DataRow row)
        {
            foreach (KeyValuePair<string, string> m in RowMappingFor(row.Table))
            {
                BxLabeledItem item = myLabeledItems[m.Value];
                object value = row[m.Key];
                if (value is DBNull) item.ValueAsString = "";
                else if (value is bool) item.ValueAsBool = (bool)value;
                else if (value is DateTime) item.ValueAsDateTime = (DateTime)value;
                else if (value is BxLibCore.BxTime) item.ValueAsTime = (BxLibCore.BxTime)value;
                else if (value is Enum) item.ValueAsInt = Convert.ToInt32(value, CultureInfo.InvariantCulture);
                else item.ValueAsString = Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            // a field set's name (its right field, made for a column of the row as well) shows the row's name
            foreach (System.Data.DataColumn c in row.Table.Columns)
                foreach (BxLabeledItem item in myLabeledItems.Values)
                    if (item is BxFKFieldSet && ((BxFKFieldSet)item).RightDataEntryItemUniqueID == BxItemBox.UIDFor(c))
                        ((BxFKFieldSet)item).RightValueAsString = Convert.ToString(row[c], CultureInfo.InvariantCulture);
        }

        /// <summary>Writes the values of the fields made for the row's columns into the row (an empty field: DBNull where allowed).</summary>
        protected virtual void SaveToDataRow(System.Data.DataRow row)
        {
            foreach (KeyValuePair<string, string> m in RowMappingFor(row.Table))
            {
                System.Data.DataColumn c = row.Table.Columns[m.Key];
                if (c.ReadOnly)
                    continue;
                BxLabeledItem item = myLabeledItems[m.Value];
                Type t = c.DataType;
                if (IsEmpty(item.ValueAsString) && t != typeof(bool))
                {
                    if (c.AllowDBNull) row[c] = DBNull.Value;
                    else if (t == typeof(string)) row[c] = "";
                    continue;
                }
                if (t == typeof(bool)) row[c] = item.ValueAsBool;
                else if (t == typeof(DateTime)) row[c] = item.ValueAsDateTime;
                else if (t == typeof(BxLibCore.BxTime)) row[c] = item.ValueAsTime;
                else if (t.IsEnum) row[c] = Enum.ToObject(t, item.ValueAsInt);
                else if (t == typeof(string)) row[c] = item.ValueAsString;
                else row[c] = Convert.ChangeType(item.ValueAsDecimal, t, CultureInfo.InvariantCulture);
            }
        }

        #endregion

        #region Host forms: buttons, user-defined fields

        public void Select()
        {
            mySBOForm.Select();
        }

        /// <summary>Presses the form's OK button ("1") as the user would.</summary>
        public void ClickOKButton()
        {
            mySBOForm.Items.Item(OKButtonID).Click(BoCellClickType.ct_Regular);
        }

        /// <summary>The form is no longer held by a server form (a wizard it opened goes away without closing).</summary>
        public void DisableForServerFormClear()
        {
            myServerForm = null;
        }

        /// <summary>
        /// The user-defined fields side form: in the client stand-in the fields' values are held by the
        /// form's own data sources, so every field can be reached without opening the side form;
        /// nothing was open before (wasOpened false, no category) and nothing is to be restored.
        /// </summary>
        public void OpenUDFFormAllCategories(out bool wasOpened, out string oldCategory)
        {
            GetUDFFormState(out wasOpened, out oldCategory);
        }

        public void GetUDFFormState(out bool wasOpened, out string oldCategory)
        {
            wasOpened = false;
            oldCategory = "";
        }

        public void RestoreUDFFormState(bool wasOpened, string oldCategory)
        {
        }

        /// <summary>The value of a (user-defined) field of the record shown, from the form's data source of the table.</summary>
        public string GetFieldValueFromUDFForm(string tableName, string fieldName)
        {
            return SBOFormDBDataSources.Item(tableName).GetValue(fieldName, 0).Trim();
        }

        public void SetFieldValueInUDFForm(string tableName, string fieldName, string value)
        {
            UpdatingUDFForm = true;
            try
            {
                string old = SBOFormDBDataSources.Item(tableName).GetValue(fieldName, 0).Trim();
                SBOFormDBDataSources.Item(tableName).SetValue(fieldName, 0, value ?? "");
                // a value changed in the user-defined fields of a shown record is to be updated, as one typed there
                if (old != (value ?? "").Trim() && mySBOForm.Mode == BoFormMode.fm_OK_MODE)
                    mySBOForm.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            finally
            {
                UpdatingUDFForm = false;
            }
        }

        /// <summary>A label added to a host form the add-on extends.</summary>
        public SAPbouiCOM.Item AddStaticText(int left, int top, string caption, int width)
        {
            SAPbouiCOM.Item item = mySBOForm.Items.Add("BXS" + mySBOForm.Items.Count.ToString(CultureInfo.InvariantCulture), BoFormItemTypes.it_STATIC);
            item.Left = left;
            item.Top = top;
            item.Width = width;
            ((SAPbouiCOM.StaticText)item.Specific).Caption = caption;
            return item;
        }

        /// <summary>An edit text added to a host form the add-on extends.</summary>
        public SAPbouiCOM.Item AddEditText(int left, int top, int width, string uid)
        {
            SAPbouiCOM.Item item = mySBOForm.Items.Add(uid, BoFormItemTypes.it_EDIT);
            item.Left = left;
            item.Top = top;
            item.Width = width;
            return item;
        }

        #endregion

        #region Values of the form's fields and data sources

        protected const string EMPTY_STRING = "";
        /// <summary>The user data source test scripts hand values to the form through.</summary>
        public const string UID_TESTDATASOURCE = "BXTESTDS";

        private BxLabeledItem ItemFor(string uid)
        {
            BxLabeledItem item;
            return myLabeledItems.TryGetValue(uid, out item) ? item : null;
        }

        private string UDSValue(string uid)
        {
            BxLabeledItem item = ItemFor(uid);
            return item != null ? item.ValueAsString : GetUDSStringValue(uid);
        }

        /// <summary>Writes a field's value (the field with the UID, else the user data source).</summary>
        private void SetUDSValue(string uid, string value)
        {
            BxLabeledItem item = ItemFor(uid);
            if (item != null)
                item.ValueAsString = value;
            else
                mySBOForm.DataSources.UserDataSources.Item(uid).ValueEx = value ?? "";
        }

        public void SetUDSStringValue(string uid, string value) { SetUDSValue(uid, value); }
        public void SetUDSIntValue(string uid, int value) { SetUDSValue(uid, value.ToString(CultureInfo.InvariantCulture)); }
        public void SetUDSDecimalValue(string uid, decimal value) { SetUDSValue(uid, value.ToString(CultureInfo.InvariantCulture)); }
        public void SetUDSDateTimeValue(string uid, DateTime value) { SetUDSValue(uid, BxGridDA.FromDate(value)); }
        public void SetUDSBoolValue(string uid, bool value) { SetUDSValue(uid, value ? "Y" : "N"); }
        public int GetUDSIntValue(string uid) { return BxGridDA.ToInt(UDSValue(uid)); }
        public decimal GetUDSDecimalValue(string uid) { return BxGridDA.ToDecimal(UDSValue(uid)); }

        public decimal GetUDSDecimalValue(BxLabeledItem item) { return item.ValueAsDecimal; }
        public void SetUDSDecimalValue(BxLabeledItem item, decimal value) { item.ValueAsDecimal = value; }
        public DateTime GetUDSDateTimeValue(BxLabeledItem item) { return item.ValueAsDateTime; }
        public void SetUDSDateTimeValue(BxLabeledItem item, DateTime value) { item.ValueAsDateTime = value; }
        public bool GetUDSBoolValue(BxLabeledItem item) { return item.ValueAsBool; }
        public void SetUDSBoolValue(BxLabeledItem item, bool value) { item.ValueAsBool = value; }
        public bool GetUDSBoolValue(string uid) { return UDSValue(uid) == "Y"; }
        public short GetUDSShortValue(string uid) { string v = UDSValue(uid); return IsEmpty(v) ? (short)0 : short.Parse(v.Trim(), CultureInfo.InvariantCulture); }
        public DateTime GetUDSDateTimeValue(string uid) { return BxGridDA.ToDate(UDSValue(uid)); }
        // the user data source named like a data set column (its normalized name)
        public string GetUDSStringValue(System.Data.DataColumn column) { return GetUDSStringValue(BxGridDA.ColumnUID(column)); }
        public int GetUDSIntValue(System.Data.DataColumn column) { return GetUDSIntValue(BxGridDA.ColumnUID(column)); }
        public short GetUDSShortValue(System.Data.DataColumn column) { return GetUDSShortValue(BxGridDA.ColumnUID(column)); }
        public DateTime GetUDSDateTimeValue(System.Data.DataColumn column) { return GetUDSDateTimeValue(BxGridDA.ColumnUID(column)); }
        public decimal GetUDSDecimalValue(System.Data.DataColumn column) { return GetUDSDecimalValue(BxGridDA.ColumnUID(column)); }

        public int GetFieldValueInt(string uid)
        {
            return BxGridDA.ToInt(GetFieldValue(uid));
        }

        /// <summary>The form's user data source with the UID, null when it has none.</summary>
        public SAPbouiCOM.UserDataSource FindUserDataSource(string uid)
        {
            foreach (SAPbouiCOM.UserDataSource ds in mySBOForm.DataSources.UserDataSources)
                if (ds.UID == uid)
                    return ds;
            return null;
        }

        public void CreateTestDataSourceIfNotExists()
        {
            if (FindUserDataSource(UID_TESTDATASOURCE) == null)
                CreateUserDataSource(UID_TESTDATASOURCE, BoDataType.dt_LONG_TEXT, 254);
        }

        /// <summary>The value a test script put into the test data source; the source is emptied.</summary>
        public string GetTestDataSourceValueAndClear()
        {
            SAPbouiCOM.UserDataSource ds = FindUserDataSource(UID_TESTDATASOURCE);
            if (ds == null)
                return null;
            string value = ds.ValueEx;
            ds.ValueEx = "";
            return value;
        }

        public SAPbouiCOM.DBDataSource CreateDBDataSourceIfDoesNotExist(string tableName)
        {
            foreach (SAPbouiCOM.DBDataSource ds in mySBOForm.DataSources.DBDataSources)
                if (ds.TableName == tableName)
                    return ds;
            return mySBOForm.DataSources.DBDataSources.Add(tableName);
        }

        #endregion

        #region Buttons and menus

        public void ClickButton(string uid)
        {
            mySBOForm.Items.Item(uid).Click(BoCellClickType.ct_Regular);
        }

        public void ClickCancelButton()
        {
            ClickButton(CancelButtonID);
        }

        public void SetButtonEnabled(string uid, bool enabled)
        {
            mySBOForm.Items.Item(uid).Enabled = enabled;
        }

        /// <summary>A button of twice the usual height (touch screens).</summary>
        public SAPbouiCOM.Item AddBigButton(string caption, string uid)
        {
            SAPbouiCOM.Item button = AddButton(caption, uid);
            button.Height = 2 * button.Height;
            return button;
        }

        /// <summary>Whether a host menu (add row 1292, delete row 1293, ...) is enabled while the form is active.</summary>
        public void EnableMenu(string menuUID, bool enabled)
        {
            SetMenu(menuUID, enabled);
        }

        public bool EnableNavigationButtons
        {
            get { return GetMenu(MENU_NEXT); }
            set { foreach (string m in new[] { MENU_NEXT, MENU_PREVIOUS, MENU_FIRST, MENU_LAST }) SetMenu(m, value); }
        }

        public bool EnableMatrixAddRowMenu { get { return GetMenu(MENU_ADDROW); } set { SetMenu(MENU_ADDROW, value); } }
        public bool EnableRestoreMenu { get { return GetMenu(MENU_RESTORE); } set { SetMenu(MENU_RESTORE, value); } }
        public bool EnableCancelMenu { get { return GetMenu(MENU_CANCEL); } set { SetMenu(MENU_CANCEL, value); } }

        #endregion

        #region Grid preferences

        private bool myEnableFormPreferences = true;

        /// <summary>Whether the form keeps the column widths of its grids (EnableFormPreferencesForMatrixID).</summary>
        public void EnableFormPreferences(bool enabled)
        {
            myEnableFormPreferences = enabled;
        }

        /// <summary>The first grid of the form keeps its column widths without being named.</summary>
        public bool EnableFormPreferencesForFirstMatrix { get; set; } = true;

        /// <summary>
        /// The grid keeps its column widths between openings: stored ones are given to it now, and
        /// the current ones are stored when the form closes (store: only store, do not apply now).
        /// </summary>
        public void EnableFormPreferencesForMatrixID(string gridUID)
        {
            EnableFormPreferencesForMatrixID(gridUID, false);
        }

        public void EnableFormPreferencesForMatrixID(string gridUID, bool storeOnly)
        {
            BxGridDA grid;
            if (!myEnableFormPreferences || gridUID == null || !myGrids.TryGetValue(gridUID, out grid))
                return;
            if (!myPreferenceGrids.Contains(grid))
                myPreferenceGrids.Add(grid);
            List<string> widths = storeOnly ? null : GetFormPreferenceList("Grid." + gridUID);
            if (widths == null)
                return;
            for (int i = 0; i < widths.Count && i < grid.ColumnCount; i++)
                grid.Column(i).Width = int.Parse(widths[i], CultureInfo.InvariantCulture);
        }

        private readonly List<BxGridDA> myPreferenceGrids = new List<BxGridDA>();

        private void StoreGridPreferences()
        {
            foreach (BxGridDA grid in myPreferenceGrids)
            {
                List<string> widths = new List<string>();
                for (int i = 0; i < grid.ColumnCount; i++)
                    widths.Add(grid.Column(i).Width.ToString(CultureInfo.InvariantCulture));
                SetFormPreferenceList("Grid." + grid.UniqueID, widths);
            }
        }

        #endregion

        #region Form state

        public bool Visible
        {
            get { return mySBOForm.Visible; }
            set { mySBOForm.Visible = value; }
        }

        /// <summary>The form wraps a form the host opened (a system form the add-on extends).</summary>
        public bool IsExtendedForm { get { return LoadedFromSRF; } }

        /// <summary>While set, the form writes values itself (myUpdatingInProgress).</summary>
        public bool UpdatingInProgress
        {
            get { return myUpdatingInProgress; }
            set { myUpdatingInProgress = value; }
        }

        /// <summary>The records the form's data source of the table holds.</summary>
        public int GetDBDSSize(string tableName)
        {
            return SBOFormDBDataSources.Item(tableName).Size;
        }

        /// <summary>Empties every field of the form; a field bound to a user data source through its data source (a combo box need not offer "").</summary>
        public void EmptyAllBxPPSUserDataSources()
        {
            // a field's user data source is emptied (a combo box has no empty value to select)
            foreach (BxLabeledItem item in myLabeledItems.Values)
                if (item.UserDataSourceUID != null)
                    mySBOForm.DataSources.UserDataSources.Item(item.UserDataSourceUID).ValueEx = "";
                else
                    item.ValueAsString = "";
        }

        /// <summary>A time typed into the field must be a time of day (HH:mm or HHmm); otherwise the entry is refused with a message.</summary>
        protected void ValidateTimeField(string uid, BxBubbleEvent bubbleEvent)
        {
            string text = GetFieldValue(uid);
            if (!IsEmpty(text) && BxLibCore.BxCoreUtility.TimeParse(text).IsNull())
            {
                App.ShowErrorText("Invalid time: " + text);
                bubbleEvent.Value = false;
            }
        }

        #endregion

        #region The user-defined fields side form

        /// <summary>Fields of the side form the user may not change (disabled whenever the form is activated).</summary>
        protected readonly List<string> myUIDsToDisableInUDFForm = new List<string>();
        /// <summary>Fields of the side form the add-on does not use; disabled as well.</summary>
        protected readonly List<string> myUIDsToDisableAndNotUsedInUDFForm = new List<string>();

        /// <summary>The host's user-defined fields side form of this form when it is open (form type "-" + the form's type), else null.</summary>
        public SAPbouiCOM.Form UDFForm
        {
            get
            {
                foreach (SAPbouiCOM.Form f in App.SBOApplication.Forms)
                    if (f.TypeEx == "-" + mySBOForm.TypeEx)
                        return f;
                return null;
            }
        }

        private void DisableUDFFormItems()
        {
            if (myUIDsToDisableInUDFForm.Count == 0 && myUIDsToDisableAndNotUsedInUDFForm.Count == 0)
                return;
            SAPbouiCOM.Form udf = UDFForm;
            if (udf == null)
                return;
            myUDFFieldsSilentDisabling = true;
            try
            {
                foreach (SAPbouiCOM.Item item in udf.Items)
                    if (myUIDsToDisableInUDFForm.Contains(item.UniqueID) || myUIDsToDisableAndNotUsedInUDFForm.Contains(item.UniqueID))
                        item.Enabled = false;
            }
            finally
            {
                myUDFFieldsSilentDisabling = false;
            }
        }

        #endregion
    }
}
