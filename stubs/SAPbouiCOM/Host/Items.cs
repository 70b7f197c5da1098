// Stand-in for the SAP Business One UI API (SAPbouiCOM): items of a form and their specific
// objects (edit text, static text, button, check box, combo box, folder, picture, ActiveX).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SAPbouiCOM.Host
{
    public class ItemsHost : HostObject, Items
    {
        private readonly FormHost myForm;
        public readonly List<ItemHost> List = new List<ItemHost>();
        public ItemsHost(FormHost form) { myForm = form; }
        public int Count { get { lock (List) return List.Count; } }
        public Item Item(object Index) { return Lookup.Find(List, Index, i => i.UniqueID, "Item"); }
        public ItemHost Get(string uid) { lock (List) return List.FirstOrDefault(i => i.UniqueID == uid); }

        public Item Add(string UniqueID, BoFormItemTypes Type)
        {
            lock (List)
            {
                if (List.Any(i => i.UniqueID == UniqueID)) throw Err.Make("Item - Already exists [" + UniqueID + "]");
                var item = new ItemHost(myForm, UniqueID, Type);
                List.Add(item);
                return item;
            }
        }
        public IEnumerator GetEnumerator() { lock (List) return new SnapshotEnumerator(List.ToArray()); }
    }

    public class ItemHost : HostObject, Item
    {
        public readonly FormHost Form;
        private readonly object mySpecific;

        public ItemHost(FormHost form, string uid, BoFormItemTypes type)
        {
            Form = form;
            UniqueID = uid;
            Type = type;
            switch (type)
            {
                case BoFormItemTypes.it_EDIT:
                case BoFormItemTypes.it_EXTEDIT: mySpecific = new EditTextHost(form, this, null); break;
                case BoFormItemTypes.it_STATIC: mySpecific = new StaticTextHost(form); break;
                case BoFormItemTypes.it_BUTTON: mySpecific = new ButtonHost(); break;
                case BoFormItemTypes.it_CHECK_BOX: mySpecific = new CheckBoxHost(form, this, null); break;
                case BoFormItemTypes.it_COMBO_BOX: mySpecific = new ComboBoxHost(form, this, null, new ValidValuesHost()); break;
                case BoFormItemTypes.it_FOLDER: mySpecific = new FolderHost(form, this); break;
                case BoFormItemTypes.it_PICTURE: mySpecific = new PictureBoxHost(form, this); break;
                case BoFormItemTypes.it_MATRIX: mySpecific = new MatrixHost(form, this); break;
                case BoFormItemTypes.it_GRID: mySpecific = new GridHost(form, this); break;
                case BoFormItemTypes.it_ACTIVE_X: mySpecific = new ActiveXHost(form.App); break;
                // Option buttons, linked buttons and any other type not listed get a Specific with
                // no members in this stub, unlike the UI API, where the Specific of an option
                // button is an OptionBtn and that of a linked button is a LinkedButton.
                default: mySpecific = new PlainSpecific(); break;
            }
        }

        public string UniqueID { get; private set; }
        public BoFormItemTypes Type { get; private set; }
        public object Specific { get { return mySpecific; } }
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; } = 80;
        public int Height { get; set; } = 15;
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public int FromPane { get; set; }
        public int ToPane { get; set; }
        public string LinkTo { get; set; } = "";
        public string Description { get; set; } = "";
        public bool AffectsFormMode { get; set; } = true;
        public bool DisplayDesc { get; set; }
        public bool RightJustified { get; set; }
        public int TextStyle { get; set; }
        public int ForeColor { get; set; } = -1;
        public int BackColor { get; set; } = -1;
        public int FontSize { get; set; }
        /// <summary>Per form mode (BoAutoFormMode bits): visible / editable settings.</summary>
        public readonly Dictionary<string, BoModeVisualBehavior> AutoManaged = new Dictionary<string, BoModeVisualBehavior>();

        public void SetAutoManagedAttribute(BoAutoManagedAttr Attribute, int AutoManagedMode, BoModeVisualBehavior Value)
        {
            AutoManaged[Attribute + "/" + AutoManagedMode] = Value;
        }

        private void Check(bool byCode = false)
        {
            if (!Form.IsOpen) throw Err.Make("Form - Invalid Form [" + Form.UniqueID + "]");
            if (!Visible || (!Enabled && !byCode)) throw Err.Make("Item - Can't set focus [" + UniqueID + "]");
        }

        /// <summary>
        /// A click as by the person: et_CLICK, then for pressable items et_ITEM_PRESSED and the
        /// item's own action between its before and after event. A subscriber's BubbleEvent=false
        /// in a before event stops the rest.
        /// </summary>
        public void Click(BoCellClickType ClickType = BoCellClickType.ct_Regular) { Click(ClickType, false); }

        /// <summary>byCode: the add-on selects a folder whose tab it disabled for the person (Folder.Select).</summary>
        internal void Click(BoCellClickType ClickType, bool byCode)
        {
            Check(byCode);
            if (!Form.Act(BoEventTypes.et_CLICK, UniqueID, "", -1, null)) return;
            if (mySpecific is SpecificBase sb && sb.AcceptsText || mySpecific is GridHost || mySpecific is MatrixHost)
            {
                Form.ActiveItemHost = this;
                Form.Raise(BoEventTypes.et_GOT_FOCUS, false, UniqueID);
            }
            Action press = null;
            switch (Type)
            {
                case BoFormItemTypes.it_BUTTON: press = PressButton; break;
                case BoFormItemTypes.it_CHECK_BOX: press = ((CheckBoxHost)mySpecific).Toggle; break;
                case BoFormItemTypes.it_FOLDER: press = ((FolderHost)mySpecific).SelectInGroup; break;
                case BoFormItemTypes.it_OPTION_BUTTON:
                case BoFormItemTypes.it_LINKED_BUTTON:
                case BoFormItemTypes.it_STATIC:
                case BoFormItemTypes.it_GRID:
                case BoFormItemTypes.it_PICTURE: press = () => { }; break;
            }
            if (press != null)
            {
                Form.App.Log("pressed " + Form.UniqueID + "." + UniqueID);
                Form.Act(BoEventTypes.et_ITEM_PRESSED, UniqueID, "", -1, press);
                // The standard buttons act after their event: "1" in OK or find mode, "2" (Cancel).
                if (Type == BoFormItemTypes.it_BUTTON && myPendingStandardAction != null)
                {
                    Action a = myPendingStandardAction;
                    myPendingStandardAction = null;
                    a();
                }
            }
        }

        private Action myPendingStandardAction;

        private void PressButton()
        {
            if (Form.TypeEx == ApplicationHost.MessageBoxFormType)
            {
                int answer = int.Parse(UniqueID);
                myPendingStandardAction = () => { Form.MessageBoxAnswer = answer; Form.Close(); };
            }
            else if (UniqueID == "2") myPendingStandardAction = Form.Close;
            else if (UniqueID == "1")
            {
                switch (Form.Mode)
                {
                    case BoFormMode.fm_OK_MODE: myPendingStandardAction = Form.App.OkButtonAction?.Invoke(Form) ?? Form.Close; break;
                    // The record is stored within the press: ITEM_PRESSED after follows the form data events, as in the client.
                    case BoFormMode.fm_ADD_MODE: Form.AddData(); break;
                    case BoFormMode.fm_UPDATE_MODE: Form.UpdateData(); break;
                    case BoFormMode.fm_FIND_MODE: myPendingStandardAction = () => Form.App.DataFinder?.Invoke(Form); break;
                }
            }
        }

        /// <summary>
        /// A choice from the item's choose-from-list (edit text or button) as by the person:
        /// et_CHOOSE_FROM_LIST before (a subscriber may stop the list), then after with the chosen
        /// objects' rows as SelectedObjects (keys of the list's object type; none = cancelled, null).
        /// </summary>
        public bool ChooseFromList(params string[] keys)
        {
            Check();
            string uid = (mySpecific as EditTextHost)?.ChooseFromListUID ?? (mySpecific as ButtonHost)?.ChooseFromListUID;
            if (string.IsNullOrEmpty(uid)) throw Err.Make("Item - No choose from list [" + UniqueID + "]");
            var cfl = (ChooseFromListHost)Form.ChooseFromLists.Item(uid);
            DataTableHost chosen = keys.Length == 0 ? null : cfl.Rows(Form.App, keys);
            if (!Form.RaiseChooseFromList(true, UniqueID, uid, null)) return false;
            Form.RaiseChooseFromList(false, UniqueID, uid, chosen);
            return true;
        }

        /// <summary>
        /// A value typed or chosen by the person: the value is set and validated
        /// (et_VALIDATE, or et_COMBO_SELECT for a combo box); BubbleEvent=false puts the old value back.
        /// </summary>
        public bool UserSetValue(string value)
        {
            Check();
            var sb = mySpecific as SpecificBase;
            if (sb == null || (!sb.AcceptsText && !(sb is ComboBoxHost))) throw Err.Make("Item - Can't set value [" + UniqueID + "]");
            return sb.UserSet(value, UniqueID, "", -1);
        }
    }

    /// <summary>Base of the specific objects that show a value (item-level or a matrix cell).</summary>
    public abstract class SpecificBase : HostObject
    {
        protected readonly FormHost myForm;
        private readonly Func<string> myGet;
        private readonly Action<string> mySet;
        private string myOwn = "";
        public readonly DataBindHost Bind;

        /// <param name="get">cell read (null: the item keeps its own value or reads its bound data source)</param>
        protected SpecificBase(FormHost form, Func<string> get, Action<string> set)
        {
            myForm = form;
            myGet = get;
            mySet = set;
            Bind = new DataBindHost(form);
        }

        public virtual bool AcceptsText { get { return false; } }
        /// <summary>A matrix cell of a column bound to a DB data source: a write by code (an add-on's) puts a form in OK mode into update mode.</summary>
        internal bool CodeWriteUpdates;
        /// <summary>The client's own reaction to a changed matrix cell, also when code wrote it.</summary>
        internal Action ClientReaction;

        /// <summary>A value written by code (Value, Select, Checked...), as the client takes it.</summary>
        protected void SetByCode(string value)
        {
            bool changed = RawValue != (value ?? "");
            if (CodeWriteUpdates && changed && myForm.Mode == BoFormMode.fm_OK_MODE) myForm.Mode = BoFormMode.fm_UPDATE_MODE;
            RawValue = value;
            if (changed) ClientReaction?.Invoke();
        }
        /// <summary>A matrix cell's specific object is made per call.</summary>
        protected override bool Transient { get { return myGet != null; } }

        public string RawValue
        {
            get
            {
                if (myGet != null) return myGet();
                if (Bind.DataBound) return Bind.Read();
                return myOwn;
            }
            set
            {
                if (mySet != null) mySet(value ?? "");
                else if (Bind.DataBound) Bind.Write(value ?? "");
                else myOwn = value ?? "";
            }
        }

        /// <summary>Whether typing into the item puts the form into update mode (Item.AffectsFormMode).</summary>
        protected bool AffectsFormMode(string itemUID)
        {
            ItemHost item = myForm.ItemsHost.Get(itemUID);
            return item == null || item.AffectsFormMode;
        }

        internal virtual bool UserSet(string value, string itemUID, string colUID, int row)
        {
            string old = RawValue;
            RawValue = value;
            bool changed = old != value;
            if (!myForm.Raise(BoEventTypes.et_VALIDATE, true, itemUID, colUID, row, changed))
            {
                RawValue = old;
                return false;
            }
            if (changed && AffectsFormMode(itemUID) && myForm.Mode == BoFormMode.fm_OK_MODE) myForm.Mode = BoFormMode.fm_UPDATE_MODE;
            myForm.Raise(BoEventTypes.et_VALIDATE, false, itemUID, colUID, row, changed);
            myForm.Raise(BoEventTypes.et_LOST_FOCUS, false, itemUID, colUID, row);
            return true;
        }
    }

    public class PlainSpecific : HostObject { }

    public class DataBindHost : HostObject, DataBind
    {
        private readonly FormHost myForm;
        public DataBindHost(FormHost form) { myForm = form; }
        public bool DataBound { get; private set; }
        public string TableName { get; private set; } = "";
        public string Alias { get; private set; } = "";
        public void SetBound(bool Bound, string TableName = "", string Alias = "")
        {
            if (Bound)
            {
                // The data source must exist when binding, as in the UI API.
                if (string.IsNullOrEmpty(TableName)) myForm.DataSourcesHost.Users.Item(Alias);
                else myForm.DataSourcesHost.DBs.Item(TableName);
            }
            DataBound = Bound;
            this.TableName = TableName ?? "";
            this.Alias = Alias ?? "";
        }
        /// <summary>Value of the bound source: a user data source, or the current record of a DB data source.</summary>
        public string Read(int record = -1)
        {
            if (TableName == "") return ((UserDataSourceHost)myForm.DataSourcesHost.Users.Item(Alias)).ValueEx;
            var db = (DBDataSourceHost)myForm.DataSourcesHost.DBs.Item(TableName);
            return db.GetValue(Alias, record < 0 ? db.Offset : record);
        }
        public void Write(string value, int record = -1)
        {
            if (TableName == "") { ((UserDataSourceHost)myForm.DataSourcesHost.Users.Item(Alias)).ValueEx = value; return; }
            var db = (DBDataSourceHost)myForm.DataSourcesHost.DBs.Item(TableName);
            db.SetValue(Alias, record < 0 ? db.Offset : record, value);
        }
    }

    public class EditTextHost : SpecificBase, EditText
    {
        public EditTextHost(FormHost form, ItemHost item, Func<string> get, Action<string> set = null) : base(form, get, set) { myItem = item; }
        private readonly ItemHost myItem;
        public override bool AcceptsText { get { return true; } }
        public string Value { get { return RawValue; } set { SetByCode(value); } }
        public string String { get { return RawValue; } set { SetByCode(value); } }
        public DataBind DataBind { get { return Bind; } }
        public bool Active
        {
            get { return myItem != null && myForm.ActiveItemHost == myItem; }
            set { if (value && myItem != null) myForm.ActiveItemHost = myItem; }
        }
        public string ChooseFromListUID { get; set; } = "";
        public string ChooseFromListAlias { get; set; } = "";
        public int ForeColor { get; set; } = -1;
        public int BackColor { get; set; } = -1;
    }

    public class StaticTextHost : SpecificBase, StaticText
    {
        public StaticTextHost(FormHost form) : base(form, null, null) { }
        public string Caption { get { return RawValue; } set { RawValue = value; } }
    }

    public class ButtonHost : HostObject, Button
    {
        public string Caption { get; set; } = "";
        public BoButtonTypes Type { get; set; }
        public string Image { get; set; } = "";
        public string ChooseFromListUID { get; set; } = "";
    }

    public class CheckBoxHost : SpecificBase, CheckBox
    {
        public CheckBoxHost(FormHost form, ItemHost item, Func<string> get, Action<string> set = null) : base(form, get, set) { }
        public bool Checked { get { return RawValue == ValOn; } set { SetByCode(value ? ValOn : ValOff); } }
        public string Caption { get; set; } = "";
        public string ValOn { get; set; } = "Y";
        public string ValOff { get; set; } = "N";
        public DataBind DataBind { get { return Bind; } }
        internal void Toggle() { Checked = !Checked; }
    }

    [Serializable]
    public class ValidValueData : ValidValue
    {
        public string Value { get; set; }
        public string Description { get; set; }
    }

    public class ValidValuesHost : HostObject, ValidValues
    {
        public readonly List<ValidValueData> List = new List<ValidValueData>();
        public int Count { get { lock (List) return List.Count; } }
        public ValidValue Item(object Index) { return Lookup.Find(List, Index, v => v.Value, "ValidValues"); }
        public ValidValue Add(string Value, string Description)
        {
            lock (List)
            {
                if (List.Any(v => v.Value == Value)) throw Err.Make("ValidValues - Value already exists [" + Value + "]");
                var v = new ValidValueData { Value = Value, Description = Description };
                List.Add(v);
                return v;
            }
        }
        public ValidValueData Find(object index, BoSearchKey key)
        {
            lock (List)
            {
                switch (key)
                {
                    case BoSearchKey.psk_Index:
                        // A text that is no number is a value (the add-on selects values with the default key).
                        if (index is string text && !int.TryParse(text, out _)) return List.FirstOrDefault(v => v.Value == text);
                        int i = Convert.ToInt32(index); return i >= 0 && i < List.Count ? List[i] : null;
                    case BoSearchKey.psk_ByDescription:
                        // A number (no text) is a position whatever the key (the add-on selects the first entry so).
                        if (index is int n) return n >= 0 && n < List.Count ? List[n] : null;
                        return List.FirstOrDefault(v => v.Description == Convert.ToString(index));
                    default: return List.FirstOrDefault(v => v.Value == Convert.ToString(index));
                }
            }
        }
        public void Remove(object Index, BoSearchKey SearchKey = BoSearchKey.psk_Index)
        {
            ValidValueData v = Find(Index, SearchKey);
            if (v == null) throw Err.Make("ValidValues - Value not found [" + Index + "]");
            lock (List) List.Remove(v);
        }
        public IEnumerator GetEnumerator() { lock (List) return new SnapshotEnumerator(List.ToArray()); }
    }

    public class ComboBoxHost : SpecificBase, ComboBox
    {
        private readonly ValidValuesHost myValues;
        public ComboBoxHost(FormHost form, ItemHost item, Func<string> get, ValidValuesHost values, Action<string> set = null) : base(form, get, set) { myValues = values; }
        public string Value { get { return RawValue; } }
        public ValidValue Selected { get { return myValues.Find(RawValue, BoSearchKey.psk_ByValue); } }
        public ValidValues ValidValues { get { return myValues; } }
        public DataBind DataBind { get { return Bind; } }
        public void Select(object Index, BoSearchKey SearchKey = BoSearchKey.psk_Index)
        {
            ValidValueData v = myValues.Find(Index, SearchKey);
            if (v == null) throw Err.Make("ComboBox - Value not found [" + Index + "]");
            SetByCode(v.Value);
        }
        internal override bool UserSet(string value, string itemUID, string colUID, int row)
        {
            ValidValueData v = myValues.Find(value, BoSearchKey.psk_ByValue) ?? myValues.Find(value, BoSearchKey.psk_ByDescription);
            if (v == null) throw Err.Make("ComboBox - Value not found [" + value + "]");
            string old = RawValue;
            RawValue = v.Value;
            if (!myForm.Raise(BoEventTypes.et_COMBO_SELECT, true, itemUID, colUID, row, old != v.Value))
            {
                RawValue = old;
                return false;
            }
            if (old != v.Value && AffectsFormMode(itemUID) && myForm.Mode == BoFormMode.fm_OK_MODE) myForm.Mode = BoFormMode.fm_UPDATE_MODE;
            myForm.Raise(BoEventTypes.et_COMBO_SELECT, false, itemUID, colUID, row, old != v.Value);
            return true;
        }
    }

    public class FolderHost : SpecificBase, Folder
    {
        private readonly ItemHost myItem;
        private string myGroup;
        public FolderHost(FormHost form, ItemHost item) : base(form, null, null) { myItem = item; myGroup = item.UniqueID; }
        public string Caption { get; set; } = "";
        public bool Selected { get; private set; }
        public DataBind DataBind { get { return Bind; } }
        /// <summary>The folder the group is known by (its first folder).</summary>
        internal string Group { get { return myGroup; } }
        /// <summary>Selecting a folder is pressing it (the add-on's pressed handler sets the pane).</summary>
        public void Select() { myItem.Click(BoCellClickType.ct_Regular, true); }
        public void GroupWith(string FolderUID)
        {
            var other = myForm.ItemsHost.Get(FolderUID)?.Specific as FolderHost;
            if (other == null) throw Err.Make("Folder - Invalid folder [" + FolderUID + "]");
            myGroup = other.myGroup;
        }
        internal void SelectInGroup()
        {
            foreach (ItemHost i in myForm.ItemsHost.List.ToArray())
                if (i.Specific is FolderHost f && f.myGroup == myGroup) f.Selected = false;
            Selected = true;
        }
    }

    public class PictureBoxHost : SpecificBase, PictureBox
    {
        public PictureBoxHost(FormHost form, ItemHost item, Func<string> get = null, Action<string> set = null) : base(form, get, set) { }
        public string Picture { get { return RawValue; } set { RawValue = value; } }
        public DataBind DataBind { get { return Bind; } }
    }

    /// <summary>An ActiveX item: its object is made by the host from the ProgID (ClassID).</summary>
    public class ActiveXHost : HostObject, ActiveX
    {
        private readonly ApplicationHost myApp;
        private string myClassID = "";
        private object myObject;
        public ActiveXHost(ApplicationHost app) { myApp = app; }
        public string ClassID
        {
            get { return myClassID; }
            set
            {
                myClassID = value;
                // If the host has no factory set, this stub throws for any ClassID. The client
                // instead creates the control from the ProgID itself.
                if (myApp.ActiveXFactory == null) throw Err.Make("ActiveX - Cannot create [" + value + "]");
                myObject = myApp.ActiveXFactory(value);
            }
        }
        public object Object { get { return myObject; } }
    }
}
