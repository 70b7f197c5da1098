using System;
using System.Collections.Generic;
using SAPbouiCOM;

namespace BxLib
{
    /// <summary>
    /// A form of the add-on, built by the framework on the host. The constructor does the whole
    /// opening: PreInitialize (which may cancel it), the host form is created and registered with
    /// the application (so the host's events for it reach ItemEventHandler, MenuEventHandler and
    /// FormDataEventHandler), InitializeComponent adds the components, Layout places them, then
    /// OnLoadCompleted and AfterLoadCompleted run and the form is shown.
    /// Derived forms override the ItemEvent_/FormEvent_/MenuEvent_/FormDataEvent_ handlers.
    /// </summary>
    public partial class BxFormUI : BxUIComponent, BxIChooseFromListClient
    {
        /// <summary>The host's standard buttons: "1" is OK/Add/Update/Find, "2" is Cancel.</summary>
        public virtual string OKButtonID { get { return "1"; } }
        public virtual string CancelButtonID { get { return "2"; } }

        public const string MENU_FIND = "1281";
        public const string MENU_ADD = "1282";
        public const string MENU_REMOVE = "1283";
        public const string MENU_CANCEL = "1284";
        public const string MENU_RESTORE = "1285";
        public const string MENU_CLOSE = "1286";
        public const string MENU_DUPLICATE = "1287";
        public const string MENU_NEXT = "1288";
        public const string MENU_PREVIOUS = "1289";
        public const string MENU_FIRST = "1290";
        public const string MENU_LAST = "1291";
        public const string MENU_ADDROW = "1292";
        public const string MENU_DELETEROW = "1293";
        public const string MENU_DUPLICATEROW = "1294";

        private const int ButtonWidth = 65;
        private const int ButtonHeight = 19;

        private SAPbouiCOM.Form mySBOForm;
        private readonly string myTypeID;
        private readonly string myUDO;
        private readonly int myBoxStacks;
        private readonly BxFormBorderStyle myBorderStyle;
        private readonly List<SAPbouiCOM.Item> myButtons = new List<SAPbouiCOM.Item>();
        private readonly Dictionary<string, BxLabeledItem> myLabeledItems = new Dictionary<string, BxLabeledItem>();
        private readonly BxFormMode myInitialMode;

        /// <summary>Set in PreInitialize to keep the form from opening.</summary>
        protected bool myCancelFormOpenAfterPreInitialize = false;
        /// <summary>Set while the Esc key closes the form (a close by Esc asks nothing).</summary>
        protected bool myIsEscKeyPressed = false;

        public BxFormUI(BxApplication app, BxFormBorderStyle formStyle, string typeID, string caption, int width, int height, int boxStacks = 1, string udo = null, object instanceParam = null)
            : this(app, formStyle, typeID, caption, width, height, boxStacks, BxFormMode.fm_OK_MODE, udo, instanceParam)
        {
        }

        public BxFormUI(BxApplication app, BxFormBorderStyle formStyle, string typeID, string caption, int width, int height, BxFormMode mode, string udo = null, object instanceParam = null)
            : this(app, formStyle, typeID, caption, width, height, 1, mode, udo, instanceParam)
        {
        }

        /// <summary>The host's form mode names the mode the form starts in.</summary>
        public BxFormUI(BxApplication app, BxFormBorderStyle formStyle, string typeID, string caption, int width, int height, SAPbouiCOM.BoFormMode mode, string udo, object instanceParam)
            : this(app, formStyle, typeID, caption, width, height, (BxFormMode)mode, udo, instanceParam)
        {
        }

        /// <summary>A form placed on the desktop as the position says.</summary>
        public BxFormUI(BxApplication app, BxFormBorderStyle formStyle, string typeID, string caption, int width, int height, BxFormPosition position, string udo, object instanceParam)
            : this(app, formStyle, typeID, caption, width, height, 1, BxFormMode.fm_OK_MODE, udo, instanceParam, position)
        {
        }

        public BxFormUI(BxApplication app, BxFormBorderStyle formStyle, string typeID, string caption, int width, int height, BxFormStartPosition position, string udo, object instanceParam)
            : this(app, formStyle, typeID, caption, width, height, 1, BxFormMode.fm_OK_MODE, udo, instanceParam,
                  position == BxFormStartPosition.CenterParent ? BxFormPosition.CenteredInScreen : BxFormPosition.Default)
        {
        }

        private BxFormUI(BxApplication app, BxFormBorderStyle formStyle, string typeID, string caption, int width, int height, int boxStacks, BxFormMode mode, string udo, object instanceParam,
            BxFormPosition position = BxFormPosition.Default)
            : base(app, null, null)
        {
            myTypeID = typeID;
            myUDO = udo;
            myBoxStacks = boxStacks;
            myBorderStyle = formStyle;
            myInitialMode = mode;
            PreInitialize(instanceParam);
            if (myCancelFormOpenAfterPreInitialize)
                return;

            FormCreationParams cp = (FormCreationParams)app.SBOApplication.CreateObject(BoCreatableObjectType.cot_FormCreationParams);
            cp.FormType = typeID;
            cp.UniqueID = typeID + "_" + (++ourFormCounter);
            cp.BorderStyle = (BoFormBorderStyle)formStyle;
            if (udo != null)
                cp.ObjectType = udo;
            cp.XmlData = ReadSRFFile();
            mySBOForm = app.SBOApplication.Forms.AddEx(cp);
            mySBOForm.Title = caption;
            mySBOForm.Width = width;
            mySBOForm.Height = height;
            mySBOForm.ClientWidth = width - 10;
            mySBOForm.ClientHeight = height - 30;
            if (position == BxFormPosition.CenteredInScreen)
            {
                mySBOForm.Left = Math.Max(0, (app.SBOApplication.Desktop.Width - width) / 2);
                mySBOForm.Top = Math.Max(0, (app.SBOApplication.Desktop.Height - height) / 2);
            }
            Open();
        }

        public BxFormUI(BxApplication app, SAPbouiCOM.Form frm)
            : this(app, frm, null)
        {
        }

        /// <summary>Wraps a form the host opened (a system form the add-on extends).</summary>
        public BxFormUI(BxApplication app, SAPbouiCOM.Form frm, object instanceParam)
            : base(app, null, null)
        {
            mySBOForm = frm;
            myTypeID = frm.TypeEx;
            myInitialMode = (BxFormMode)frm.Mode;
            LoadedFromSRF = true;
            PreInitialize(instanceParam);
            if (myCancelFormOpenAfterPreInitialize)
                return;
            Open();
        }

        private static int ourFormCounter;

        private void Open()
        {
            App.RegisterForm(this);
            Freeze();
            try
            {
                InitializeComponent();
                if (!LoadedFromSRF)
                    Layout(0, 0, mySBOForm.ClientWidth);
                if (!LoadedFromSRF || CreatedFromSRFFile)
                    FormMode = myInitialMode;
                if (!LoadedFromSRF || CreatedFromSRFFile)
                    RestoreFormPreferences();
                NotifyLoadCompleted(this);
                OnLoadCompleted();
                SaveToSRFFile();   // the layout with what OnLoadCompleted fills unless LoadedFromSRF; AfterLoadCompleted fills the data's values every time
                AfterLoadCompleted();
            }
            finally
            {
                UnFreeze();
            }
            if (mySetFormVisibleAutoAfterLoad)
            {
                mySBOForm.Visible = true;
                mySBOForm.Select();
            }
        }

        /// <summary>The form is shown as soon as it is loaded (false: the form shows itself later).</summary>
        protected bool mySetFormVisibleAutoAfterLoad = true;

        #region Properties

        public override BxFormUI ContainerForm { get { return this; } }
        public override int PaneLevel { get { return 0; } }

        public SAPbouiCOM.Form SBOForm { get { return mySBOForm; } }
        public SAPbouiCOM.Items SBOFormItems { get { return mySBOForm.Items; } }
        public SAPbouiCOM.ChooseFromListCollection SBOFormChooseFromLists { get { return mySBOForm.ChooseFromLists; } }
        /// <summary>The host form's unique ID (the key the application finds the form by).</summary>
        public string UniqueID { get { return mySBOForm == null ? null : mySBOForm.UniqueID; } }
        public string TypeID { get { return myTypeID; } }
        public string UDO { get { return myUDO; } }
        public int BoxStacks { get { return myBoxStacks; } }
        public BxFormBorderStyle BorderStyle { get { return myBorderStyle; } }
        /// <summary>True for a host form the framework wraps rather than builds, and for one created from its SRF file.</summary>
        public bool LoadedFromSRF { get; private set; }

        public virtual BxFormMode FormMode
        {
            get { return (BxFormMode)mySBOForm.Mode; }
            set
            {
                mySBOForm.Mode = (BoFormMode)value;
                FocusItemForMode(value);
            }
        }

        /// <summary>The modes the form may be put in (host SupportedModes, -1: all).</summary>
        public int SupportedModes
        {
            get { return mySBOForm.SupportedModes; }
            set { mySBOForm.SupportedModes = value; }
        }

        public bool EnableAddModeMenu { get { return GetMenu(MENU_ADD); } set { SetMenu(MENU_ADD, value); } }
        public bool EnableFindModeMenu { get { return GetMenu(MENU_FIND); } set { SetMenu(MENU_FIND, value); } }
        public bool EnableDuplicateMenu { get { return GetMenu(MENU_DUPLICATE); } set { SetMenu(MENU_DUPLICATE, value); } }
        public bool EnableRemoveMenu { get { return GetMenu(MENU_REMOVE); } set { SetMenu(MENU_REMOVE, value); } }
        public bool EnableMatrixDeleteRowMenu { get { return GetMenu(MENU_DELETEROW); } set { SetMenu(MENU_DELETEROW, value); } }

        private readonly Dictionary<string, bool> myMenuStates = new Dictionary<string, bool>();

        private bool GetMenu(string menuUID)
        {
            bool enabled;
            return !myMenuStates.TryGetValue(menuUID, out enabled) || enabled;
        }

        private void SetMenu(string menuUID, bool enabled)
        {
            myMenuStates[menuUID] = enabled;
            mySBOForm.EnableMenu(menuUID, enabled);
        }

        #endregion

        #region Building

        /// <summary>Runs first, before the host form exists; may set myCancelFormOpenAfterPreInitialize.</summary>
        protected virtual void PreInitialize(object instanceParam)
        {
        }

        /// <summary>Adds the form's components; derived forms add theirs and call the base last.</summary>
        public virtual void InitializeComponent()
        {
        }

        protected virtual void OnLoadCompleted()
        {
        }

        protected virtual void AfterLoadCompleted()
        {
        }

        /// <summary>Places the components from top to bottom and the buttons below them; returns the height used.</summary>
        public override int Layout(int left, int top, int width)
        {
            int height = LayoutChildren(left + 5, top + 5, width - 10) + 5;
            int x = left + 5;
            foreach (SAPbouiCOM.Item button in myButtons)
            {
                button.Left = x;
                button.Top = top + height + 5;
                button.Width = ButtonWidth;
                button.Height = ButtonHeight;
                x += ButtonWidth + 5;
            }
            if (myButtons.Count > 0)
                height += ButtonHeight + 10;
            return height;
        }

        /// <summary>Adds a button below the components of the form.</summary>
        public SAPbouiCOM.Item AddButton(string caption, string uid)
        {
            SAPbouiCOM.Item item = AddSBOItem(uid, BoFormItemTypes.it_BUTTON);
            ((SAPbouiCOM.Button)item.Specific).Caption = caption;
            myButtons.Add(item);
            return item;
        }

        public SAPbouiCOM.Item AddOKButton()
        {
            return AddButton("OK", OKButtonID);
        }

        public SAPbouiCOM.Item AddCancelButton()
        {
            return AddButton("Cancel", CancelButtonID);
        }

        private int myLastPaneLevel;

        /// <summary>A pane level no other folder pane of the form has.</summary>
        internal int NextPaneLevel()
        {
            return ++myLastPaneLevel;
        }

        private readonly Dictionary<string, BxGridDA> myGrids = new Dictionary<string, BxGridDA>();

        /// <summary>A grid of the form gets the host events of its item and the row menus.</summary>
        internal void RegisterEventComponent(string uid, BxGridDA grid)
        {
            myGrids[uid] = grid;
        }

        private readonly Dictionary<string, BxMatrix> myMatrices = new Dictionary<string, BxMatrix>();

        internal void RegisterMatrix(string uid, BxMatrix matrix)
        {
            myMatrices[uid] = matrix;
        }

        internal void RegisterLabeledItem(BxLabeledItem item)
        {
            myLabeledItems[item.DataEntryItemUniqueID] = item;
        }

        public SAPbouiCOM.Item FindItem(string uid)
        {
            foreach (SAPbouiCOM.Item item in mySBOForm.Items)
                if (item.UniqueID == uid)
                    return item;
            return null;
        }

        #endregion

        #region Values

        /// <summary>The value shown in a field of the form (labeled item or host item).</summary>
        public string GetFieldValue(string uid)
        {
            BxLabeledItem labeled;
            if (myLabeledItems.TryGetValue(uid, out labeled))
                return labeled.ValueAsString;
            SAPbouiCOM.Item item = FindItem(uid);
            if (item == null)
                return null;
            return GetSpecificValue(item.Specific);
        }

        public void SetFieldValue(string uid, string value)
        {
            BxLabeledItem labeled;
            if (myLabeledItems.TryGetValue(uid, out labeled))
            {
                labeled.ValueAsString = value;
                return;
            }
            SAPbouiCOM.Item item = FindItem(uid);
            if (item != null)
                SetSpecificValue(item.Specific, value);
        }

        internal static string GetSpecificValue(object specific)
        {
            if (specific is EditText)
                return ((EditText)specific).Value;
            if (specific is ComboBox)
                return ((ComboBox)specific).Value;
            if (specific is CheckBox)
                return ((CheckBox)specific).Checked ? "Y" : "N";
            if (specific is StaticText)
                return ((StaticText)specific).Caption;
            return null;
        }

        internal static void SetSpecificValue(object specific, string value)
        {
            if (specific is EditText)
                ((EditText)specific).Value = value ?? "";
            else if (specific is ComboBox)
                ((ComboBox)specific).Select(value ?? "", BoSearchKey.psk_ByValue);
            else if (specific is CheckBox)
                ((CheckBox)specific).Checked = value == "Y";
            else if (specific is StaticText)
                ((StaticText)specific).Caption = value ?? "";
        }

        public string GetUDSStringValue(BxLabeledItem item)
        {
            return item.ValueAsString;
        }

        /// <summary>The value of a user data source of the form.</summary>
        public string GetUDSStringValue(string dataSourceUID)
        {
            return mySBOForm.DataSources.UserDataSources.Item(dataSourceUID).ValueEx;
        }

        /// <summary>The value of a field of a database data source of the form, in its current record.</summary>
        public string GetDBDSValue(string tableName, string alias)
        {
            DBDataSource ds = mySBOForm.DataSources.DBDataSources.Item(tableName);
            return ds.GetValue(alias, ds.Offset);
        }

        /// <summary>The value of a field of a database data source of the form, in the given record (from 0).</summary>
        public string GetDBDSValue(string tableName, string alias, int record)
        {
            return mySBOForm.DataSources.DBDataSources.Item(tableName).GetValue(alias, record);
        }

        /// <summary>Adds a user data source to the host form (length 0: the type's own, for numbers and dates); one a field already bound under the UID is given back.</summary>
        public SAPbouiCOM.UserDataSource CreateUserDataSource(string uid, BoDataType dataType, int length = 0)
        {
            return FindUserDataSource(uid) ?? mySBOForm.DataSources.UserDataSources.Add(uid, dataType, length);
        }

        /// <summary>The foreign-key field set whose code item has the UID (null if none).</summary>
        public BxFKFieldSet GetFKFieldSetForDataEntryItemUID(string uid)
        {
            BxLabeledItem item;
            return myLabeledItems.TryGetValue(uid, out item) ? item as BxFKFieldSet : null;
        }

        /// <summary>
        /// A field of a form data event's object key, which the host gives as XML
        /// (&lt;DocumentParams&gt;&lt;DocEntry&gt;12&lt;/DocEntry&gt;&lt;/DocumentParams&gt;); null if it has no such field.
        /// </summary>
        public static string GetValueFromObjectKeyXML(string objectKey, string fieldName)
        {
            if (IsEmpty(objectKey))
                return null;
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.LoadXml(objectKey);
            System.Xml.XmlNode node = doc.DocumentElement.Name == fieldName ? doc.DocumentElement : doc.DocumentElement.SelectSingleNode(".//" + fieldName);
            return node == null ? null : node.InnerText;
        }

        public int GetUDSIntValue(BxLabeledItem item)
        {
            return item.ValueAsInt;
        }

        public void SetUDSStringValue(BxLabeledItem item, string value)
        {
            item.ValueAsString = value;
        }

        public void SetUDSIntValue(BxLabeledItem item, int value)
        {
            item.ValueAsInt = value;
        }

        /// <summary>The first filled-in value of the form's fields, for test scripts.</summary>
        public string GetTestDataSourceValue()
        {
            foreach (BxLabeledItem item in myLabeledItems.Values)
                if (!IsEmpty(item.ValueAsString))
                    return item.ValueAsString;
            return null;
        }

        #endregion

        #region Form services

        /// <summary>The host manages the items' editability by form mode (SetAutoManagedAttribute, EditableInXxxMode).</summary>
        public bool AutoManaged
        {
            get { return mySBOForm.AutoManaged; }
            set { mySBOForm.AutoManaged = value; }
        }

        /// <summary>Sends the Tab key to the client: the active field is left and validated.</summary>
        public void PressTab()
        {
            App.SBOApplication.SendKeys("{TAB}");
        }

        public void Freeze()
        {
            mySBOForm.Freeze(true);
        }

        public void UnFreeze()
        {
            mySBOForm.Freeze(false);
        }

        public void RedrawScreen()
        {
            mySBOForm.Update();
        }

        public virtual void Close()
        {
            mySBOForm.Close();
        }

        /// <summary>
        /// Asks whether unsaved changes may be dropped; true if the form has none (not in update
        /// or add mode) or the user answers the first button.
        /// </summary>
        protected virtual bool CanGoOnWithDataLoss()
        {
            return ConfirmDataLoss();
        }

        /// <summary>True when unsaved changes may be dropped: the form has none (not in update mode) or the user agrees.</summary>
        public virtual bool ConfirmDataLoss()
        {
            if (FormMode != BxFormMode.fm_UPDATE_MODE)
                return true;
            return AskDataLoss();
        }

        private bool AskDataLoss()
        {
            return App.MessageBox("Unsaved data will be lost. Continue?", 2, "Yes", "No") == 1;
        }

        /// <summary>Shows a failed check's message and puts the cursor on the item it names.</summary>
        protected virtual void DisplayValidationException(BxValidationException ex)
        {
            App.ShowErrorText(ex.Message);
            if (!IsEmpty(ex.ItemUID) && FindItem(ex.ItemUID) != null)
                mySBOForm.ActiveItem = ex.ItemUID;
        }

        #endregion

        #region Choose-from-list

        protected BxFormUI myServerForm;
        private readonly Dictionary<string, string> myCFLTriggers = new Dictionary<string, string>();

        /// <summary>The choose-from-list form open for this form (null if none).</summary>
        public BxFormUI ServerForm { get { return myServerForm; } }

        /// <summary>While a choose-from-list form is open for this form, this form takes no input.</summary>
        public void DisableForServerForm(BxFormUI serverForm)
        {
            myServerForm = serverForm;
        }

        internal void EnableAfterServerForm(BxFormUI serverForm)
        {
            if (myServerForm == serverForm)
                myServerForm = null;
        }

        /// <summary>The edit text opens a choose-from-list when Tab is pressed in it.</summary>
        /// <summary>One condition of a choose-from-list: the field (alias), how it is compared, the value.</summary>
        public class CFLCondition
        {
            public CFLCondition(string alias, BoConditionOperation operation, string value)
            {
                Alias = alias;
                Operation = operation;
                Value = value;
            }

            public string Alias { get; private set; }
            public BoConditionOperation Operation { get; private set; }
            public string Value { get; private set; }
        }

        /// <summary>The conditions as host conditions, joined with AND (null or none: null).</summary>
        public SAPbouiCOM.Conditions ToSBOConditions(CFLCondition[] conditions)
        {
            if (conditions == null || conditions.Length == 0)
                return null;
            SAPbouiCOM.Conditions result = (SAPbouiCOM.Conditions)App.SBOApplication.CreateObject(BoCreatableObjectType.cot_Conditions);
            for (int i = 0; i < conditions.Length; i++)
            {
                if (conditions[i] == null)
                    continue;
                if (result.Count > 0)
                    result.Item(result.Count - 1).Relationship = BoConditionRelationship.cr_AND;
                SAPbouiCOM.Condition c = result.Add();
                c.Alias = conditions[i].Alias;
                c.Operation = conditions[i].Operation;
                c.CondVal = conditions[i].Value ?? "";
            }
            return result;
        }

        /// <summary>A host choose-from-list of the object type on the form, limited by the conditions.</summary>
        public SAPbouiCOM.ChooseFromList AddChooseFromList(string objectType, CFLCondition[] conditions)
        {
            ChooseFromListCreationParams cp = (ChooseFromListCreationParams)App.SBOApplication.CreateObject(BoCreatableObjectType.cot_ChooseFromListCreationParams);
            cp.UniqueID = "CFL" + mySBOForm.ChooseFromLists.Count.ToString(System.Globalization.CultureInfo.InvariantCulture);
            cp.ObjectType = objectType;
            cp.MultiSelection = false;
            SAPbouiCOM.ChooseFromList cfl = mySBOForm.ChooseFromLists.Add(cp);
            SAPbouiCOM.Conditions sboConditions = ToSBOConditions(conditions);
            if (sboConditions != null)
                cfl.SetConditions(sboConditions);
            return cfl;
        }

        public void AddChooseFromListTrigger(string editTextUID)
        {
            myCFLTriggers[editTextUID] = editTextUID;
        }

        /// <summary>The button opens the choose-from-list of the edit text (and Tab in the edit text does).</summary>
        public void AddChooseFromListTrigger(string buttonUID, string editTextUID)
        {
            if (buttonUID != null)
                myCFLTriggers[buttonUID] = editTextUID;
            myCFLTriggers[editTextUID] = editTextUID;
        }

        /// <summary>
        /// A trigger fired: the derived form may change the text or decide that no list is needed
        /// (the base: a button always opens the list, Tab only with a text typed).
        /// </summary>
        public virtual void OnChooseFromListBeingTriggered(string editTextUID, bool triggeredByEditText, bool tabPressedBefore, bool controlPressedWithTab, ref string currentText, ref bool doCFLPopupForm)
        {
        }

        /// <summary>The list for the edit text is to be shown; derived forms open their choose-from-list form.</summary>
        public virtual void OnChooseFromListFormRequested(string editTextUID, bool triggeredByEditText, string currentText)
        {
        }

        private bool HandleCFLTrigger(BxItemEvent eventData)
        {
            string editTextUID;
            if (eventData.ItemUID == null || !myCFLTriggers.TryGetValue(eventData.ItemUID, out editTextUID))
                return false;
            bool byEditText = eventData.ItemUID == editTextUID;
            bool tab = eventData.EventType == BoEventTypes.et_KEY_DOWN && eventData.CharPressed == 9;
            bool press = eventData.EventType == BoEventTypes.et_ITEM_PRESSED && !byEditText;
            if (!(eventData.BeforeAction ? tab : press))
                return false;
            string text = GetFieldValue(editTextUID) ?? "";
            bool popup = press || !IsEmpty(text);
            OnChooseFromListBeingTriggered(editTextUID, byEditText, tab, tab && (eventData.Modifiers & BoModifiersEnum.mt_CTRL) != 0, ref text, ref popup);
            if (popup)
                OnChooseFromListFormRequested(editTextUID, byEditText, text);
            return popup;
        }

        #endregion

        #region Event dispatch

        /// <summary>Called by the application for every host item or form event of this form.</summary>
        public virtual void ItemEventHandler(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (myServerForm != null && eventData.BeforeAction && eventData.EventType != BoEventTypes.et_FORM_ACTIVATE
                && eventData.EventType != BoEventTypes.et_FORM_DEACTIVATE && eventData.EventType != BoEventTypes.et_FORM_CLOSE
                && eventData.EventType != BoEventTypes.et_FORM_UNLOAD)
            {
                // The open choose-from-list form is brought forward and this form's input refused.
                myServerForm.SBOForm.Select();
                bubbleEvent.Value = false;
                return;
            }
            if (eventData.EventType == BoEventTypes.et_ITEM_PRESSED && eventData.BeforeAction)
                foreach (BxLabeledItem item in myLabeledItems.Values)
                    if (item.LinkedButtonUniqueID != null && item.LinkedButtonUniqueID == eventData.ItemUID)
                    {
                        item.OnLinkPressed(bubbleEvent);
                        if (!bubbleEvent.Value)
                            return;
                    }
            if (HandleCFLTrigger(eventData) && eventData.BeforeAction)
            {
                bubbleEvent.Value = false;
                return;
            }
            BxGridDA grid;
            if (eventData.ItemUID != null && myGrids.TryGetValue(eventData.ItemUID, out grid))
            {
                grid.ItemEventHandler(eventData, bubbleEvent);
                if (!bubbleEvent.Value)
                    return;
            }
            BxMatrix matrix;
            if (eventData.ItemUID != null && myMatrices.TryGetValue(eventData.ItemUID, out matrix))
            {
                matrix.ItemEventHandler(eventData, bubbleEvent);
                if (!bubbleEvent.Value)
                    return;
            }
            BxLabeledItem cflItem;
            if (eventData.EventType == BoEventTypes.et_CHOOSE_FROM_LIST && !eventData.BeforeAction && eventData.ItemUID != null
                && myLabeledItems.TryGetValue(eventData.ItemUID, out cflItem))
                OnCFLFieldValueUpdated(cflItem, GetFieldValue(eventData.ItemUID));
            switch (eventData.EventType)
            {
                case BoEventTypes.et_ITEM_PRESSED: ItemEvent_ItemPressed(eventData, bubbleEvent); break;
                case BoEventTypes.et_CLICK: ItemEvent_Click(eventData, bubbleEvent); break;
                case BoEventTypes.et_DOUBLE_CLICK: ItemEvent_DoubleClick(eventData, bubbleEvent); break;
                case BoEventTypes.et_VALIDATE: ItemEvent_Validate(eventData, bubbleEvent); break;
                case BoEventTypes.et_COMBO_SELECT: ItemEvent_ComboSelect(eventData, bubbleEvent); break;
                case BoEventTypes.et_GOT_FOCUS: ItemEvent_GotFocus(eventData, bubbleEvent); break;
                case BoEventTypes.et_LOST_FOCUS: ItemEvent_LostFocus(eventData, bubbleEvent); break;
                case BoEventTypes.et_KEY_DOWN: ItemEvent_KeyDown(eventData, bubbleEvent); break;
                case BoEventTypes.et_MATRIX_LINK_PRESSED: ItemEvent_MatrixLinkPressed(eventData, bubbleEvent); break;
                case BoEventTypes.et_MATRIX_COLLAPSE_PRESSED: ItemEvent_MatrixCollapsePressed(eventData, bubbleEvent); break;
                case BoEventTypes.et_CHOOSE_FROM_LIST: ItemEvent_ChooseFromList(eventData, bubbleEvent); break;
                case BoEventTypes.et_FORM_LOAD: FormEvent_FormLoad(eventData, bubbleEvent); break;
                case BoEventTypes.et_FORM_CLOSE: FormEvent_FormClose(eventData, bubbleEvent); if (!eventData.BeforeAction) App.UnregisterForm(this); break;
                case BoEventTypes.et_FORM_UNLOAD: FormEvent_FormUnload(eventData, bubbleEvent); break;
                case BoEventTypes.et_FORM_ACTIVATE: FormEvent_FormActivate(eventData, bubbleEvent); break;
                case BoEventTypes.et_FORM_DEACTIVATE: FormEvent_FormDeactivate(eventData, bubbleEvent); break;
                case BoEventTypes.et_FORM_RESIZE: FormEvent_FormResize(eventData, bubbleEvent); break;
                case BoEventTypes.et_FORM_KEY_DOWN: FormEvent_FormKeyDown(eventData, bubbleEvent); break;
            }
            if (ItemEventHandled != null && bubbleEvent.Value)
                ItemEventHandled(eventData);
        }

        /// <summary>Raised after the form has handled a host event of one of its items (extensions of the form listen).</summary>
        public event Action<BxItemEvent> ItemEventHandled;

        /// <summary>Called by the application for the menu events while this form is the active one.</summary>
        public virtual void MenuEventHandler(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            switch (eventData.MenuUID)
            {
                case MENU_FIND: MenuEvent_FindMode(eventData, bubbleEvent); break;
                case MENU_ADD: MenuEvent_AddMode(eventData, bubbleEvent); break;
                case MENU_REMOVE: MenuEvent_Remove(eventData, bubbleEvent); break;
                case MENU_CANCEL: MenuEvent_Cancel(eventData, bubbleEvent); break;
                case MENU_CLOSE: MenuEvent_Close(eventData, bubbleEvent); break;
                case MENU_DUPLICATE: MenuEvent_Duplicate(eventData, bubbleEvent); break;
                case MENU_NEXT:
                case MENU_PREVIOUS:
                case MENU_FIRST:
                case MENU_LAST: HandleNavigationEvents(eventData, bubbleEvent); break;
                case MENU_ADDROW: MenuEvent_AddRow(eventData, bubbleEvent); break;
                case MENU_DELETEROW: MenuEvent_DeleteRow(eventData, bubbleEvent); break;
                case MENU_DUPLICATEROW: MenuEvent_DuplicateRow(eventData, bubbleEvent); break;
                case MENU_VIEW_USERDEFINEDFIELDS:
                    if (UseTxUDFForm && TxUDFFormPrimaryKeyColumn != null && !eventData.BeforeAction)
                        ToggleTxUDFForm();
                    break;
                case MENU_PRINT:
                case MENU_PRINTPREVIEW: PrintEventHandler(new BxPrintEvent(UniqueID, eventData.BeforeAction, PrintObjectKey()), bubbleEvent); break;
            }
        }

        /// <summary>Called by the application for the form data events (add, update, delete, load).</summary>
        public virtual void FormDataEventHandler(BxBusinessObjectInfo eventData, BxBubbleEvent bubbleEvent)
        {
            switch (eventData.EventType)
            {
                case BoEventTypes.et_FORM_DATA_ADD: FormDataEvent_Add(eventData, bubbleEvent); break;
                case BoEventTypes.et_FORM_DATA_UPDATE: FormDataEvent_Update(eventData, bubbleEvent); break;
                case BoEventTypes.et_FORM_DATA_DELETE: FormDataEvent_Delete(eventData, bubbleEvent); break;
                case BoEventTypes.et_FORM_DATA_LOAD: FormDataEvent_Load(eventData, bubbleEvent); break;
            }
        }

        #endregion

        #region Item events

        /// <summary>
        /// A press of button "1" is handed to the handler of the form's mode (OnAddButtonPressed,
        /// OnUpdateButtonPressed, OnFindButtonPressed, OnOkButtonPressed) before the host acts, where
        /// it may stop it, and again after, to the handler of the mode the press began in, with the
        /// before phase's result. After a folder is pressed, its pane is shown.
        /// </summary>
        public virtual void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (eventData.ItemUID == OKButtonID)
            {
                if (eventData.BeforeAction)
                    myPressedMode = FormMode;
                switch (myPressedMode)
                {
                    case BxFormMode.fm_ADD_MODE: OnAddButtonPressed(eventData, bubbleEvent); break;
                    case BxFormMode.fm_UPDATE_MODE: OnUpdateButtonPressed(eventData, bubbleEvent); break;
                    case BxFormMode.fm_FIND_MODE: OnFindButtonPressed(eventData, bubbleEvent); break;
                    case BxFormMode.fm_OK_MODE: OnOkButtonPressed(eventData, bubbleEvent); break;
                }
            }
            else if (!eventData.BeforeAction)
            {
                BxFolderPane pane = FindFolderPane(this, eventData.ItemUID);
                if (pane != null)
                {
                    mySBOForm.PaneLevel = pane.PaneLevel;
                    OnFolderPaneSelected(eventData, bubbleEvent, pane.PaneLevel);
                }
            }
        }

        private BxFormMode myPressedMode;

        private static BxFolderPane FindFolderPane(BxUIComponent component, string itemUID)
        {
            foreach (BxUIComponent child in component.Children)
            {
                BxFolderPane pane = child as BxFolderPane;
                if (pane != null && pane.UniqueID == itemUID)
                    return pane;
                pane = FindFolderPane(child, itemUID);
                if (pane != null)
                    return pane;
            }
            return null;
        }

        public virtual void OnFolderPaneSelected(BxItemEvent eventData, BxBubbleEvent bubbleEvent, int paneLevel) { }
        public virtual void OnAddButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent) { }
        public virtual void OnUpdateButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent) { }
        public virtual void OnFindButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent) { }
        protected virtual void OnOkButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent) { }

        public virtual void ItemEvent_Click(BxItemEvent eventData, BxBubbleEvent bubbleEvent) { }
        public virtual void ItemEvent_DoubleClick(BxItemEvent eventData, BxBubbleEvent bubbleEvent) { }

        /// <summary>An edited value is validated: its labeled item's own check runs (BxLabeledItem.Validate).</summary>
        public virtual void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            BxLabeledItem labeled;
            if (eventData.BeforeAction && eventData.ItemChanged && myLabeledItems.TryGetValue(eventData.ItemUID, out labeled))
            {
                string error = labeled.Validate();
                if (error != null)
                {
                    App.ShowErrorText(error);
                    bubbleEvent.Value = false;
                }
            }
        }

        public virtual void ItemEvent_ComboSelect(BxItemEvent eventData, BxBubbleEvent bubbleEvent) { }
        public virtual void ItemEvent_GotFocus(BxItemEvent eventData, BxBubbleEvent bubbleEvent) { }
        public virtual void ItemEvent_LostFocus(BxItemEvent eventData, BxBubbleEvent bubbleEvent) { }
        public virtual void ItemEvent_KeyDown(BxItemEvent eventData, BxBubbleEvent bubbleEvent) { }
        public virtual void ItemEvent_MatrixLinkPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent) { }
        public virtual void ItemEvent_MatrixCollapsePressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent) { }
        public virtual void ItemEvent_ChooseFromList(BxItemEvent eventData, BxBubbleEvent bubbleEvent) { }

        public virtual void FormEvent_FormLoad(BxItemEvent eventData, BxBubbleEvent bubbleEvent) { }

        public virtual void FormEvent_FormClose(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (eventData.BeforeAction)
                StoreFormPreferences();
            if (!eventData.BeforeAction)
                myIsEscKeyPressed = false;
        }

        public virtual void FormEvent_FormUnload(BxItemEvent eventData, BxBubbleEvent bubbleEvent) { }
        /// <summary>After the form is activated, the fields it keeps disabled in its user-defined fields side form are disabled.</summary>
        public virtual void FormEvent_FormActivate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (!eventData.BeforeAction)
                DisableUDFFormItems();
        }
        public virtual void FormEvent_FormDeactivate(BxItemEvent eventData, BxBubbleEvent bubbleEvent) { }
        public virtual void FormEvent_FormResize(BxItemEvent eventData, BxBubbleEvent bubbleEvent) { }

        /// <summary>
        /// Esc (27) on the form closes it without the data-loss question, unless the form asks it
        /// on Esc always (AlwaysConfirmDataLossOnESCPressed) or in update and add mode
        /// (ConfirmDataLossOnESCPressedInUpdateAndAddMode): then it asks here and a "no" keeps the form.
        /// </summary>
        public virtual void FormEvent_FormKeyDown(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (!eventData.BeforeAction || eventData.CharPressed != 27)
                return;
            bool unsaved = FormMode == BxFormMode.fm_UPDATE_MODE || FormMode == BxFormMode.fm_ADD_MODE;
            if ((AlwaysConfirmDataLossOnESCPressed || (unsaved && ConfirmDataLossOnESCPressedInUpdateAndAddMode)) && !AskDataLoss())
            {
                bubbleEvent.Value = false;
                return;
            }
            myIsEscKeyPressed = true;
        }

        #endregion

        #region Menu events

        public virtual void MenuEvent_FindMode(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (!eventData.BeforeAction)
                FormMode = BxFormMode.fm_FIND_MODE;
        }

        public virtual void MenuEvent_AddMode(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (!eventData.BeforeAction)
            {
                FormMode = BxFormMode.fm_ADD_MODE;
                PrepareAddMode(bubbleEvent);
            }
        }

        public virtual void MenuEvent_Remove(BxMenuEvent eventData, BxBubbleEvent bubbleEvent) { }
        public virtual void MenuEvent_Cancel(BxMenuEvent eventData, BxBubbleEvent bubbleEvent) { }

        /// <summary>The Data menu's Close closes the shown document (the client's action), not the form: the document forms' extensions read the form after it.</summary>
        public virtual void MenuEvent_Close(BxMenuEvent eventData, BxBubbleEvent bubbleEvent) { }

        public virtual void MenuEvent_Duplicate(BxMenuEvent eventData, BxBubbleEvent bubbleEvent) { }
        /// <summary>The row menus go to the grid that is the form's active item.</summary>
        public virtual void MenuEvent_AddRow(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            BxGridDA grid = ActiveGrid;
            if (grid != null)
                grid.MenuEvent_AddRow(eventData, bubbleEvent);
        }

        public virtual void MenuEvent_DeleteRow(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            BxGridDA grid = ActiveGrid;
            if (grid != null)
                grid.MenuEvent_DeleteRow(eventData, bubbleEvent);
        }

        public virtual void MenuEvent_DuplicateRow(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            BxGridDA grid = ActiveGrid;
            if (grid != null)
                grid.MenuEvent_DuplicateRow(eventData, bubbleEvent);
            BxMatrix matrix;
            string active = mySBOForm.ActiveItem;
            if (active != null && myMatrices.TryGetValue(active, out matrix))
                matrix.MenuEvent_DuplicateRow(eventData, bubbleEvent);
        }

        private BxGridDA ActiveGrid
        {
            get
            {
                BxGridDA grid;
                string active = mySBOForm.ActiveItem;
                return active != null && myGrids.TryGetValue(active, out grid) ? grid : null;
            }
        }

        /// <summary>The record navigation menus, handed to OnMoveNext/Previous/First/Last after the host's action.</summary>
        protected virtual void HandleNavigationEvents(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            switch (eventData.MenuUID)
            {
                case MENU_NEXT: OnMoveNext(eventData, bubbleEvent); break;
                case MENU_PREVIOUS: OnMovePrevious(eventData, bubbleEvent); break;
                case MENU_FIRST: OnMoveFirst(eventData, bubbleEvent); break;
                case MENU_LAST: OnMoveLast(eventData, bubbleEvent); break;
            }
        }

        protected virtual void OnMoveNext(BxMenuEvent eventData, BxBubbleEvent bubbleEvent) { }
        public virtual void OnMovePrevious(BxMenuEvent eventData, BxBubbleEvent bubbleEvent) { }
        public virtual void OnMoveFirst(BxMenuEvent eventData, BxBubbleEvent bubbleEvent) { }
        public virtual void OnMoveLast(BxMenuEvent eventData, BxBubbleEvent bubbleEvent) { }

        #endregion

        #region Form data events

        public virtual void FormDataEvent_Add(BxBusinessObjectInfo eventData, BxBubbleEvent bubbleEvent) { }
        public virtual void FormDataEvent_Update(BxBusinessObjectInfo eventData, BxBubbleEvent bubbleEvent) { }
        public virtual void FormDataEvent_Delete(BxBusinessObjectInfo eventData, BxBubbleEvent bubbleEvent) { }
        /// <summary>After the host loaded a record into the form, the add-on's own data for it is loaded (LoadExtendedData).</summary>
        public virtual void FormDataEvent_Load(BxBusinessObjectInfo eventData, BxBubbleEvent bubbleEvent)
        {
            if (!eventData.BeforeAction)
                LoadExtendedData(eventData, bubbleEvent);
        }

        #endregion
    }
}
