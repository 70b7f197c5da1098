// Stand-in for the SAP Business One UI API (SAPbouiCOM): forms held by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SAPbouiCOM.Host
{
    /// <summary>
    /// Keeps the open forms in one locked list and makes each newly created form the active one. An
    /// empty uid gets a generated "F_" id, an empty type takes the uid, and TypeCount is the lowest
    /// number not yet used by an open form of that type. FormHost raises its item, data and
    /// right-click events through the ApplicationHost. It stores added and updated documents
    /// through the host's DataAdder and DataUpdater delegates, and any exception they throw goes to
    /// the status bar.
    /// </summary>
    public class FormsHost : HostObject, Forms
    {
        private readonly ApplicationHost myApp;
        public readonly List<FormHost> List = new List<FormHost>();
        private int myNextId = 1;
        public FormHost ActiveFormHost;

        public FormsHost(ApplicationHost app) { myApp = app; }

        public int Count { get { lock (List) return List.Count; } }
        public Form ActiveForm { get { return ActiveFormHost; } }
        public Form Item(object Index) { return Lookup.Find(List, Index, f => f.UniqueID, "Form"); }

        /// <summary>Form by type and type count (the n-th open form of that type, from 1).</summary>
        public Form GetForm(string Type, int Count)
        {
            lock (List)
            {
                FormHost f = List.FirstOrDefault(x => x.TypeEx == Type && x.TypeCount == Count);
                if (f != null) return f;
            }
            throw Err.Make("Form - Not found [" + Type + ", " + Count + "]");
        }

        public Form Add(string UniqueID, string FormType = "", int count = 0)
        {
            return Create(UniqueID, FormType);
        }

        public Form AddEx(FormCreationParams CreationPackage)
        {
            FormHost f = Create(CreationPackage.UniqueID, CreationPackage.FormType);
            f.BorderStyle = CreationPackage.BorderStyle;
            f.ObjectType = CreationPackage.ObjectType;
            if (!string.IsNullOrEmpty(CreationPackage.XmlData)) FormXml.Read(f, CreationPackage.XmlData);
            return f;
        }

        public FormHost Create(string uid, string formType)
        {
            lock (List)
            {
                if (string.IsNullOrEmpty(uid)) uid = "F_" + myNextId++;
                if (List.Any(x => x.UniqueID == uid)) throw Err.Make("Form - Already exists [" + uid + "]");
                if (string.IsNullOrEmpty(formType)) formType = uid;
                int typeCount = 1;
                while (List.Any(x => x.TypeEx == formType && x.TypeCount == typeCount)) typeCount++;
                var f = new FormHost(myApp, uid, formType, typeCount);
                List.Add(f);
                ActiveFormHost = f;
                myApp.Log("form opened: " + uid + " (type " + formType + ")");
                return f;
            }
        }

        /// <summary>
        /// Opens a form as the client does for a system form: et_FORM_LOAD before (a subscriber may
        /// stop the opening), build (the host fills in items), et_FORM_LOAD after. Null when stopped.
        /// </summary>
        public FormHost Open(string formType, Action<FormHost> build)
        {
            FormHost f = Create(null, formType);
            build?.Invoke(f);
            if (!f.Raise(BoEventTypes.et_FORM_LOAD, true))
            {
                Remove(f);
                return null;
            }
            f.Raise(BoEventTypes.et_FORM_LOAD, false);
            f.Raise(BoEventTypes.et_FORM_ACTIVATE, false);
            return f;
        }

        internal void Remove(FormHost f)
        {
            lock (List)
            {
                List.Remove(f);
                if (ActiveFormHost == f) ActiveFormHost = List.LastOrDefault();
            }
        }

        public IEnumerator GetEnumerator() { lock (List) return new SnapshotEnumerator(List.ToArray()); }
    }

    public class FormCreationParamsHost : HostObject, FormCreationParams
    {
        public string UniqueID { get; set; } = "";
        public string FormType { get; set; } = "";
        public BoFormBorderStyle BorderStyle { get; set; } = BoFormBorderStyle.fbs_Sizable;
        public string ObjectType { get; set; } = "";
        public string XmlData { get; set; } = "";
    }

    public class FormHost : HostObject, Form
    {
        internal readonly ApplicationHost App;
        public readonly ItemsHost ItemsHost;
        public readonly DataSourcesHost DataSourcesHost;
        private readonly ChooseFromListCollectionHost myCfls;
        private BoFormMode myMode = BoFormMode.fm_OK_MODE;
        internal ItemHost ActiveItemHost;
        public BoFormBorderStyle BorderStyle;
        public string ObjectType = "";
        public bool IsOpen { get; private set; } = true;
        /// <summary>A message box form's answer: the number of the button pressed (0 while none).</summary>
        public int MessageBoxAnswer;

        public FormHost(ApplicationHost app, string uid, string type, int typeCount)
        {
            App = app;
            UniqueID = uid;
            TypeEx = type;
            TypeCount = typeCount;
            Title = type;
            ItemsHost = new ItemsHost(this);
            DataSourcesHost = new DataSourcesHost(this);
            myCfls = new ChooseFromListCollectionHost();
            myMenu = new MenusHost(app, null);
        }

        private readonly MenusHost myMenu;
        /// <summary>Standard menu entries switched on or off while this form is active.</summary>
        public readonly Dictionary<string, bool> MenuStates = new Dictionary<string, bool>();
        public bool AutoManaged { get; set; }
        public int SupportedModes { get; set; } = -1;
        /// <summary>The form's own (right-click) menu entries.</summary>
        public Menus Menu { get { return myMenu; } }
        public void EnableMenu(string MenuUID, bool EnableFlag) { MenuStates[MenuUID] = EnableFlag; }

        /// <summary>A right click as by the person: RightClickEvent before (a subscriber may stop it) and after.</summary>
        public bool RightClick(string itemUID, string colUID, int row)
        {
            var e = new ContextMenuInfoData { FormUID = UniqueID, ItemUID = itemUID ?? "", ColUID = colUID ?? "", Row = row, EventType = BoEventTypes.et_RIGHT_CLICK, BeforeAction = true };
            if (!App.RaiseRightClickEvent(e)) return false;
            e.BeforeAction = false;
            e.ActionSuccess = true;
            App.RaiseRightClickEvent(e);
            return true;
        }

        public string UniqueID { get; private set; }
        public string TypeEx { get; private set; }
        public int Type { get { int t; return int.TryParse(TypeEx, out t) ? t : 0; } }
        public int TypeCount { get; private set; }
        public string Title { get; set; }
        public BoFormMode Mode { get { return myMode; } set { if (value == BoFormMode.fm_FIND_MODE && myMode != value) App.FindModeEntered?.Invoke(this); myMode = value; } }
        public Items Items { get { return ItemsHost; } }
        public DataSources DataSources { get { return DataSourcesHost; } }
        public ChooseFromListCollection ChooseFromLists { get { return myCfls; } }
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; } = 400;
        public int Height { get; set; } = 300;
        public int ClientWidth { get; set; } = 390;
        public int ClientHeight { get; set; } = 270;
        public bool Visible { get; set; }
        public bool Selected { get { return App.Forms.ActiveFormHost == this; } }
        public int PaneLevel { get; set; }
        public string DefButton { get; set; } = "";
        /// <summary>UID of the item with the focus; setting it moves the focus (et_GOT_FOCUS).</summary>
        public string ActiveItem
        {
            get { return ActiveItemHost?.UniqueID ?? ""; }
            set
            {
                ItemHost item = ItemsHost.Get(value);
                if (item == null) throw Err.Make("Item - Invalid item [" + value + "]");
                ActiveItemHost = item;
                Raise(BoEventTypes.et_GOT_FOCUS, false, value);
            }
        }
        public BoFormStateEnum State { get; set; } = BoFormStateEnum.fs_Restore;
        public int FreezeCount { get; private set; }

        /// <summary>Raises an item event of this form; returns the subscribers' BubbleEvent.</summary>
        public bool Raise(BoEventTypes type, bool before, string itemUID = "", string colUID = "", int row = -1, bool itemChanged = false, BoModifiersEnum modifiers = BoModifiersEnum.mt_None, int charPressed = 0)
        {
            var e = new ItemEventData
            {
                EventType = type, BeforeAction = before, ActionSuccess = !before, FormUID = UniqueID,
                FormTypeEx = TypeEx, FormType = Type, FormTypeCount = TypeCount, FormMode = (int)myMode,
                ItemUID = itemUID ?? "", ColUID = colUID ?? "", Row = row, ItemChanged = itemChanged, Modifiers = modifiers,
                CharPressed = charPressed
            };
            return App.RaiseItemEvent(this, e);
        }

        /// <summary>Raises et_CHOOSE_FROM_LIST for an item (or a matrix cell); returns the subscribers' BubbleEvent.</summary>
        internal bool RaiseChooseFromList(bool before, string itemUID, string cflUID, DataTableHost chosen, string colUID = "", int row = -1)
        {
            var e = new ChooseFromListEventData
            {
                EventType = BoEventTypes.et_CHOOSE_FROM_LIST, BeforeAction = before, ActionSuccess = !before, FormUID = UniqueID,
                FormTypeEx = TypeEx, FormType = Type, FormTypeCount = TypeCount, FormMode = (int)myMode,
                ItemUID = itemUID, ColUID = colUID, Row = row, ChooseFromListUID = cflUID, SelectedObjects = chosen
            };
            return App.RaiseItemEvent(this, e);
        }

        /// <summary>Runs an action between the before and after event; false if a subscriber stopped it.</summary>
        internal bool Act(BoEventTypes type, string itemUID, string colUID, int row, Action action, bool itemChanged = false)
        {
            if (!Raise(type, true, itemUID, colUID, row, itemChanged)) return false;
            action?.Invoke();
            Raise(type, false, itemUID, colUID, row, itemChanged);
            return true;
        }

        /// <summary>Raises a form data event (add, update, load...); false if a subscriber stopped it.</summary>
        public bool RaiseData(BoEventTypes type, bool before, string key = "", bool success = true)
        {
            return App.RaiseFormDataEvent(new BusinessObjectInfoData
            {
                FormUID = UniqueID, FormTypeEx = TypeEx, EventType = type, BeforeAction = before,
                ActionSuccess = !before && success, ObjectKey = key, Type = ObjectType
            });
        }

        /// <summary>Add mode, button "1": FORM_DATA_ADD before, the host stores the document, FORM_DATA_ADD after (the form still shows it), the form empties.</summary>
        internal void AddData()
        {
            if (!RaiseData(BoEventTypes.et_FORM_DATA_ADD, true)) return;
            string key = "";
            bool ok = true;
            try { if (App.DataAdder != null) key = App.DataAdder(this); }
            catch (Exception e)
            {
                ok = false;
                App.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            RaiseData(BoEventTypes.et_FORM_DATA_ADD, false, key, ok);
            if (ok) App.NewRecord?.Invoke(this);
            if (ok && key != "") App.StatusBar.SetText("Operation completed successfully", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
        }

        /// <summary>Update mode, button "1": FORM_DATA_UPDATE before, the host stores the changes, FORM_DATA_UPDATE after; OK mode when stored.</summary>
        internal void UpdateData()
        {
            if (!RaiseData(BoEventTypes.et_FORM_DATA_UPDATE, true)) return;
            string key = "";
            bool ok = true;
            try { if (App.DataUpdater != null) key = App.DataUpdater(this); }
            catch (Exception e)
            {
                ok = false;
                App.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            if (ok) Mode = BoFormMode.fm_OK_MODE;
            RaiseData(BoEventTypes.et_FORM_DATA_UPDATE, false, key, ok);
            if (ok && key != "") App.StatusBar.SetText("Operation completed successfully", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
        }

        public void Close()
        {
            if (!IsOpen) throw Err.Make("Form - Invalid Form [" + UniqueID + "]");
            if (!Raise(BoEventTypes.et_FORM_CLOSE, true)) return;
            Raise(BoEventTypes.et_FORM_UNLOAD, true);
            bool wasActive = Selected;
            App.Forms.Remove(this);
            IsOpen = false;
            App.Log("form closed: " + UniqueID);
            Raise(BoEventTypes.et_FORM_UNLOAD, false);
            Raise(BoEventTypes.et_FORM_CLOSE, false);
            // the form below becomes the active one, with its activation event
            if (wasActive) App.Forms.ActiveFormHost?.Raise(BoEventTypes.et_FORM_ACTIVATE, false);
        }

        public void Select()
        {
            if (App.Forms.ActiveFormHost == this) return;
            App.Forms.ActiveFormHost?.Raise(BoEventTypes.et_FORM_DEACTIVATE, false);
            App.Forms.ActiveFormHost = this;
            Raise(BoEventTypes.et_FORM_ACTIVATE, false);
        }

        /// <summary>The form's definition as XML (FormCreationParams.XmlData creates a form from it).</summary>
        public string GetAsXML() { return FormXml.Write(this); }

        // Drawing is not done by the stand-in; freezing only counts.
        public void Freeze(bool newVal) { FreezeCount += newVal ? 1 : (FreezeCount > 0 ? -1 : 0); }
        public void Update() { }
        public void Refresh() { }
    }
}
