// Stand-in for the SAP Business One UI API (SAPbouiCOM): the types the add-on and the UI test
// library program against. As in the UI API, the public types are interfaces; their objects live
// in the host stand-in's process (SAPbouiCOM.Host, run by stubs/SAPBusinessOne) and are reached
// over .NET Remoting. SboGuiApiClass is the entry point (see Host/Session.cs).
using System.Collections;

namespace SAPbouiCOM
{
    public delegate void _IApplicationEvents_ItemEventEventHandler(string FormUID, ref ItemEvent pVal, out bool BubbleEvent);
    public delegate void _IApplicationEvents_MenuEventEventHandler(ref MenuEvent pVal, out bool BubbleEvent);
    public delegate void _IApplicationEvents_FormDataEventEventHandler(ref BusinessObjectInfo BusinessObjectInfo, out bool BubbleEvent);
    public delegate void _IApplicationEvents_RightClickEventEventHandler(ref ContextMenuInfo eventInfo, out bool BubbleEvent);
    public delegate void _IApplicationEvents_ProgressBarEventEventHandler(ref ProgressBarEvent pVal, out bool BubbleEvent);
    public delegate void _IApplicationEvents_AppEventEventHandler(BoAppEventTypes EventType);
    public delegate void _IApplicationEvents_StatusBarEventEventHandler(string Text, BoStatusBarMessageType messageType);

    public interface SboGuiApi
    {
        void Connect(string ConnectionString);
        Application GetApplication(int Index = -1);
    }

    public interface Application
    {
        Forms Forms { get; }
        Menus Menus { get; }
        Company Company { get; }
        Desktop Desktop { get; }
        StatusBar StatusBar { get; }
        BoLanguages Language { get; }
        bool MetadataAutoRefresh { get; set; }
        void SendKeys(string Keys);
        void ActivateMenuItem(string MenuUID);
        int MessageBox(string Text, int DefaultBtn = 1, string Btn1Caption = "Ok", string Btn2Caption = "", string Btn3Caption = "");
        void SetStatusBarMessage(string Text, BoMessageTime Seconds = BoMessageTime.bmt_Short, bool IsError = true);
        object CreateObject(BoCreatableObjectType ObjectType);
        Form OpenForm(BoFormObjectEnum FormType, string ObjectType, string ObjectKey);

        event _IApplicationEvents_ItemEventEventHandler ItemEvent;
        event _IApplicationEvents_MenuEventEventHandler MenuEvent;
        event _IApplicationEvents_FormDataEventEventHandler FormDataEvent;
        event _IApplicationEvents_RightClickEventEventHandler RightClickEvent;
        event _IApplicationEvents_ProgressBarEventEventHandler ProgressBarEvent;
        event _IApplicationEvents_AppEventEventHandler AppEvent;
        event _IApplicationEvents_StatusBarEventEventHandler StatusBarEvent;
    }

    public interface Company
    {
        string DatabaseName { get; }
        string ServerName { get; }
        string Name { get; }
        string UserName { get; }
        object GetDICompany();
    }

    public interface Desktop
    {
        string Title { get; set; }
        int Width { get; }
        int Height { get; }
    }

    public interface StatusBar
    {
        void SetText(string Text, BoMessageTime Seconds = BoMessageTime.bmt_Short, BoStatusBarMessageType Type = BoStatusBarMessageType.smt_Error);
        ProgressBar CreateProgressBar(string Text, int Maximum, bool Stopable);
    }

    public interface ProgressBar
    {
        int Value { get; set; }
        int Maximum { get; set; }
        string Text { get; set; }
        void Stop();
    }

    // ---- events ----
    public interface ItemEvent
    {
        bool ActionSuccess { get; }
        bool BeforeAction { get; }
        int CharPressed { get; }
        string ColUID { get; }
        BoEventTypes EventType { get; }
        int FormMode { get; }
        int FormType { get; }
        int FormTypeCount { get; }
        string FormTypeEx { get; }
        string FormUID { get; }
        bool InnerEvent { get; }
        bool ItemChanged { get; }
        string ItemUID { get; }
        BoModifiersEnum Modifiers { get; }
        int PopUpIndicator { get; }
        int Row { get; }
    }
    /// <summary>A choose-from-list item event: the list used and, after a choice, the chosen objects' rows (null when cancelled).</summary>
    public interface IChooseFromListEvent : ItemEvent
    {
        string ChooseFromListUID { get; }
        DataTable SelectedObjects { get; }
    }
    public interface MenuEvent
    {
        string MenuUID { get; }
        bool BeforeAction { get; }
        bool InnerEvent { get; }
    }
    public interface BusinessObjectInfo
    {
        string FormUID { get; }
        string FormTypeEx { get; }
        BoEventTypes EventType { get; }
        bool BeforeAction { get; }
        bool ActionSuccess { get; }
        string ObjectKey { get; }
        string Type { get; }
    }
    public interface ContextMenuInfo
    {
        string FormUID { get; }
        string ItemUID { get; }
        string ColUID { get; }
        int Row { get; }
        BoEventTypes EventType { get; }
        bool BeforeAction { get; }
        bool ActionSuccess { get; }
    }
    public interface ProgressBarEvent
    {
        bool ActionSuccess { get; }
        bool BeforeAction { get; }
        BoProgressBarEventTypes EventType { get; }
    }

    // ---- menus ----
    public interface Menus : IEnumerable
    {
        int Count { get; }
        MenuItem Item(object Index);
        MenuItem Add(string UniqueID, string String, BoMenuType Type, int Position);
        MenuItem AddEx(MenuCreationParams CreationParams);
        bool Exists(string UniqueID);
        void RemoveEx(string UniqueID);
    }
    public interface MenuItem
    {
        string UID { get; }
        string String { get; set; }
        BoMenuType Type { get; }
        bool Enabled { get; set; }
        bool Checked { get; set; }
        string Image { get; set; }
        Menus SubMenus { get; }
        void Activate();
    }
    public interface MenuCreationParams
    {
        string UniqueID { get; set; }
        string String { get; set; }
        BoMenuType Type { get; set; }
        int Position { get; set; }
        bool Enabled { get; set; }
        bool Checked { get; set; }
        string Image { get; set; }
    }

    // ---- forms ----
    public interface Forms : IEnumerable
    {
        int Count { get; }
        Form ActiveForm { get; }
        Form Item(object Index);
        Form GetForm(string Type, int Count);
        Form Add(string UniqueID, string FormType = "", int count = 0);
        Form AddEx(FormCreationParams CreationPackage);
    }
    public interface FormCreationParams
    {
        string UniqueID { get; set; }
        string FormType { get; set; }
        BoFormBorderStyle BorderStyle { get; set; }
        string ObjectType { get; set; }
        string XmlData { get; set; }
    }
    public interface Form : IForm { }
    /// <summary>
    /// Declares only part of the UI API's form interface; the real one also has properties such as
    /// DataBrowser and Settings, which are absent here.
    /// </summary>
    public interface IForm
    {
        string UniqueID { get; }
        string TypeEx { get; }
        int Type { get; }
        int TypeCount { get; }
        string Title { get; set; }
        BoFormMode Mode { get; set; }
        Items Items { get; }
        DataSources DataSources { get; }
        ChooseFromListCollection ChooseFromLists { get; }
        int Left { get; set; }
        int Top { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        int ClientWidth { get; set; }
        int ClientHeight { get; set; }
        bool Visible { get; set; }
        bool Selected { get; }
        int PaneLevel { get; set; }
        string DefButton { get; set; }
        string ActiveItem { get; set; }
        bool AutoManaged { get; set; }
        int SupportedModes { get; set; }
        Menus Menu { get; }
        void EnableMenu(string MenuUID, bool EnableFlag);
        BoFormStateEnum State { get; set; }
        void Close();
        void Select();
        void Freeze(bool newVal);
        void Update();
        void Refresh();
        string GetAsXML();
    }

    // ---- items ----
    public interface Items : IEnumerable
    {
        int Count { get; }
        Item Item(object Index);
        Item Add(string UniqueID, BoFormItemTypes Type);
    }
    public interface IItem
    {
        string UniqueID { get; }
        BoFormItemTypes Type { get; }
        object Specific { get; }
        int Left { get; set; }
        int Top { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        bool Visible { get; set; }
        bool Enabled { get; set; }
        int FromPane { get; set; }
        int ToPane { get; set; }
        string LinkTo { get; set; }
        string Description { get; set; }
        bool AffectsFormMode { get; set; }
        bool DisplayDesc { get; set; }
        bool RightJustified { get; set; }
        int TextStyle { get; set; }
        int ForeColor { get; set; }
        int BackColor { get; set; }
        int FontSize { get; set; }
        void Click(BoCellClickType ClickType = BoCellClickType.ct_Regular);
        void SetAutoManagedAttribute(BoAutoManagedAttr Attribute, int AutoManagedMode, BoModeVisualBehavior Value);
    }
    public interface Item : IItem { }

    public interface DataBind
    {
        bool DataBound { get; }
        string TableName { get; }
        string Alias { get; }
        void SetBound(bool Bound, string TableName = "", string Alias = "");
    }
    /// <summary>
    /// Declares fewer members than the UI API's EditText, which also has properties such as
    /// TabOrder and SuppressZeros, so code that uses those will not compile against this stub.
    /// </summary>
    public interface EditText
    {
        string Value { get; set; }
        string String { get; set; }
        DataBind DataBind { get; }
        bool Active { get; set; }
        string ChooseFromListUID { get; set; }
        string ChooseFromListAlias { get; set; }
        int ForeColor { get; set; }
        int BackColor { get; set; }
    }
    public interface StaticText
    {
        string Caption { get; set; }
    }
    public interface Button
    {
        string Caption { get; set; }
        BoButtonTypes Type { get; set; }
        string Image { get; set; }
        string ChooseFromListUID { get; set; }
    }
    public interface CheckBox
    {
        bool Checked { get; set; }
        string Caption { get; set; }
        string ValOn { get; set; }
        string ValOff { get; set; }
        DataBind DataBind { get; }
    }
    public interface IValidValue
    {
        string Value { get; }
        string Description { get; }
    }
    public interface ValidValue : IValidValue { }
    public interface ValidValues : IEnumerable
    {
        int Count { get; }
        ValidValue Item(object Index);
        ValidValue Add(string Value, string Description);
        void Remove(object Index, BoSearchKey SearchKey = BoSearchKey.psk_Index);
    }
    public interface ComboBox : IComboBox { }
    public interface IComboBox
    {
        string Value { get; }
        ValidValue Selected { get; }
        ValidValues ValidValues { get; }
        DataBind DataBind { get; }
        void Select(object Index, BoSearchKey SearchKey = BoSearchKey.psk_Index);
    }
    public interface Folder
    {
        string Caption { get; set; }
        bool Selected { get; }
        DataBind DataBind { get; }
        void Select();
        void GroupWith(string FolderUID);
    }
    public interface PictureBox
    {
        string Picture { get; set; }
        DataBind DataBind { get; }
    }
    public interface ActiveX
    {
        string ClassID { get; set; }
        object Object { get; }
    }

    // ---- matrix ----
    public interface CellPosition
    {
        int rowIndex { get; }
        string ColumnUID { get; }
        object Specific { get; }
    }
    /// <summary>
    /// Declares fewer members than the UI API's Matrix, which also has Item and CommonSetting
    /// properties (the Grid below declares both), so a Matrix reached through this stub cannot use
    /// them.
    /// </summary>
    public interface Matrix
    {
        Columns Columns { get; }
        int RowCount { get; }
        int VisualRowCount { get; }
        BoMatrixSelect SelectionMode { get; set; }
        void AddRow(int RowCount = 1, int Position = -1);
        void DeleteRow(int Row);
        void Clear();
        void LoadFromDataSource();
        void FlushToDataSource();
        void GetLineData(int Row);
        void SetLineData(int Row);
        object GetCellSpecific(object ColumnUID, int RowNumber);
        void SelectRow(int Row, bool Select, bool MultiSelect);
        bool IsRowSelected(int Row);
        int GetNextSelectedRow(int AfterRow = 0, BoOrderType OrderType = BoOrderType.ot_SelectionOrder);
        CellPosition GetCellFocus();
        void SetCellFocus(int Row, int Column);
        void AutoResizeColumns();
        void SetCellWithoutValidation(int RowNumber, string ColumnUID, string Value);
        string SerializeAsXML(BoMatrixXmlSelect XmlSelect);
    }
    public interface Columns : IEnumerable
    {
        int Count { get; }
        Column Item(object Index);
        Column Add(string UniqueID, BoFormItemTypes Type);
    }
    public interface Column
    {
        string UniqueID { get; }
        BoFormItemTypes Type { get; }
        Cells Cells { get; }
        DataBind DataBind { get; }
        ValidValues ValidValues { get; }
        string Description { get; set; }
        ColumnTitle TitleObject { get; }
        bool Editable { get; set; }
        bool Visible { get; set; }
        int Width { get; set; }
        bool DisplayDesc { get; set; }
        bool RightJustified { get; set; }
        bool AffectsFormMode { get; set; }
        int BackColor { get; set; }
        int ForeColor { get; set; }
        string ChooseFromListUID { get; set; }
        string ChooseFromListAlias { get; set; }
    }
    public interface ColumnTitle
    {
        string Caption { get; set; }
        bool Sortable { get; set; }
    }
    public interface Cells
    {
        int Count { get; }
        Cell Item(object Index);
    }
    public interface Cell
    {
        object Specific { get; }
        void Click(BoCellClickType ClickType = BoCellClickType.ct_Regular, int modifiers = 0);
    }

    // ---- grid and data table ----
    public interface Grid
    {
        GridColumns Columns { get; }
        DataTable DataTable { get; set; }
        GridRows Rows { get; }
        BoMatrixSelect SelectionMode { get; set; }
        void AutoResizeColumns();
        int CollapseLevel { get; set; }
        /// <summary>The form item the grid is.</summary>
        Item Item { get; }
        CommonSetting CommonSetting { get; }
    }
    /// <summary>Settings of single cells of a grid (rows and columns from 1).</summary>
    public interface CommonSetting
    {
        void SetCellBackColor(int Row, int Column, int Color);
    }
    public interface GridColumns : IEnumerable
    {
        int Count { get; }
        GridColumn Item(object Index);
    }
    public interface GridColumn
    {
        string UniqueID { get; }
        BoGridColumnType Type { get; set; }
        ColumnTitle TitleObject { get; }
        string Description { get; set; }
        bool Editable { get; set; }
        bool Visible { get; set; }
        int Width { get; set; }
        bool RightJustified { get; set; }
        bool AffectsFormMode { get; set; }
        int BackColor { get; set; }
        void Click(int RowIndex, bool DoubleClick = false, int Modifiers = 0);
    }
    public interface GridRows
    {
        int Count { get; }
        SelectedRows SelectedRows { get; }
        void CollapseAll();
        void ExpandAll();
    }
    /// <summary>The selected rows; enumerating gives their indexes in row order.</summary>
    public interface SelectedRows : IEnumerable
    {
        int Count { get; }
        int Item(object Index, BoOrderType OrderType = BoOrderType.ot_RowOrder);
        void Add(int Row);
        void Remove(int Index);
        void Clear();
    }
    public interface DataTable
    {
        string UniqueID { get; }
        DataColumns Columns { get; }
        DataRows Rows { get; }
        bool IsEmpty { get; }
        object GetValue(object Column, int rowIndex);
        void SetValue(object Column, int rowIndex, object Value);
        void ExecuteQuery(string Query);
        void Clear();
    }
    public interface DataColumns : IEnumerable
    {
        int Count { get; }
        DataColumn Item(object Index);
        DataColumn Add(string UID, BoFieldsType ColFieldType, int MaxLength = 0);
    }
    public interface DataColumn
    {
        string Name { get; }
        BoFieldsType Type { get; }
        DataCells Cells { get; }
    }
    public interface DataCells
    {
        int Count { get; }
        DataCell Item(object Index);
    }
    public interface DataCell
    {
        object Value { get; set; }
    }
    public interface DataRows
    {
        int Count { get; }
        void Add(int Count = 1);
        void Remove(int Index);
        void Clear();
    }

    // ---- data sources ----
    public interface DataSources
    {
        UserDataSources UserDataSources { get; }
        DBDataSources DBDataSources { get; }
        DataTables DataTables { get; }
    }
    public interface UserDataSources : IEnumerable
    {
        int Count { get; }
        UserDataSource Item(object Index);
        UserDataSource Add(string UID, BoDataType DataType, int Length = 10);
    }
    public interface UserDataSource
    {
        string UID { get; }
        BoDataType DataType { get; }
        int Length { get; }
        string Value { get; }
        string ValueEx { get; set; }
    }
    public interface DBDataSources : IEnumerable
    {
        int Count { get; }
        DBDataSource Item(object Index);
        DBDataSource Add(string TableName);
    }
    public interface DBDataSource
    {
        string TableName { get; }
        int Size { get; }
        int Offset { get; set; }
        string GetValue(object Index, int RecordNumber);
        void SetValue(object Index, int RecordNumber, string NewVal);
        void InsertRecord(int RecordNumber);
        void RemoveRecord(int RecordNumber);
        void Clear();
        void Query(Conditions Conditions = null);
    }
    public interface DataTables : IEnumerable
    {
        int Count { get; }
        DataTable Item(object Index);
        DataTable Add(string UID);
    }

    // ---- choose from list and conditions ----
    public interface Conditions
    {
        int Count { get; }
        Condition Item(object Index);
        Condition Add();
        string GetAsXML();
        void LoadFromXML(string XmlString);
    }
    public interface Condition
    {
        string Alias { get; set; }
        BoConditionOperation Operation { get; set; }
        string CondVal { get; set; }
        BoConditionRelationship Relationship { get; set; }
        int BracketOpenNum { get; set; }
        int BracketCloseNum { get; set; }
    }
    public interface ChooseFromListCreationParams
    {
        string UniqueID { get; set; }
        string ObjectType { get; set; }
        bool MultiSelection { get; set; }
    }
    public interface ChooseFromListCollection : IEnumerable
    {
        int Count { get; }
        ChooseFromList Item(object Index);
        ChooseFromList Add(ChooseFromListCreationParams CreationParams);
    }
    public interface ChooseFromList
    {
        string UniqueID { get; }
        string ObjectType { get; }
        bool MultiSelection { get; }
        Conditions GetConditions();
        void SetConditions(Conditions Conditions);
    }
}
