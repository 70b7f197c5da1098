// Stand-in for the enumerations of the SAP Business One UI API (SAPbouiCOM).
// Only the members the callers name; values follow the UI API documentation.
namespace SAPbouiCOM
{
    public enum BoEventTypes
    {
        et_ALL_EVENTS = -1, et_ITEM_PRESSED = 1, et_KEY_DOWN = 2, et_GOT_FOCUS = 3, et_LOST_FOCUS = 4,
        et_COMBO_SELECT = 5, et_CLICK = 6, et_DOUBLE_CLICK = 7, et_MATRIX_LINK_PRESSED = 8,
        et_MATRIX_COLLAPSE_PRESSED = 9, et_VALIDATE = 10, et_MATRIX_LOAD = 11, et_DATASOURCE_LOAD = 12,
        et_FORM_LOAD = 16, et_FORM_UNLOAD = 17, et_FORM_ACTIVATE = 18, et_FORM_DEACTIVATE = 19,
        et_FORM_CLOSE = 20, et_FORM_RESIZE = 21, et_FORM_KEY_DOWN = 22, et_FORM_MENU_HILIGHT = 23,
        et_PRINT = 24, et_PRINT_DATA = 25, et_EDIT_REPORT = 26, et_CHOOSE_FROM_LIST = 27,
        et_RIGHT_CLICK = 28, et_MENU_CLICK = 32, et_FORM_DATA_ADD = 33, et_FORM_DATA_UPDATE = 34,
        et_FORM_DATA_DELETE = 35, et_FORM_DATA_LOAD = 36, et_PICKER_CLICKED = 37, et_GRID_SORT = 38,
        et_Drag = 39, et_FORM_DRAW = 40, et_UDO_FORM_BUILD = 41, et_UDO_FORM_OPEN = 42, et_FORM_VISIBLE = 45
    }
    public enum BoFormMode { fm_FIND_MODE = 0, fm_OK_MODE = 1, fm_UPDATE_MODE = 2, fm_ADD_MODE = 3, fm_VIEW_MODE = 4, fm_PRINT_MODE = 5, fm_EDIT_MODE = 6 }
    public enum BoModifiersEnum { mt_None = 0, mt_SHIFT = 1, mt_CTRL = 2, mt_ALT = 4 }
    public enum BoProgressBarEventTypes { pbet_ProgressBarCreated = 0, pbet_ProgressBarReleased = 1, pbet_ProgressBarStopped = 2 }
    public enum BoAppEventTypes { aet_ShutDown = 1, aet_CompanyChanged = 2, aet_LanguageChanged = 3, aet_ServerTerminition = 4, aet_FontChanged = 5 }
    public enum BoLanguages { ln_Hebrew = 1, ln_Spanish_Ar = 2, ln_English = 3, ln_Polish = 5, ln_English_Sg = 6, ln_Spanish_Pa = 7, ln_English_Gb = 8, ln_German = 9, ln_Serbian = 10, ln_Danish = 11, ln_Norwegian = 12, ln_Italian = 13, ln_Hungarian = 14, ln_Chinese = 15, ln_Dutch = 16, ln_Finnish = 17, ln_Greek = 18, ln_Portuguese = 19, ln_Swedish = 20, ln_English_Cy = 21, ln_French = 22, ln_Spanish = 23, ln_Russian = 24, ln_Spanish_La = 25, ln_Czech_Cz = 26, ln_Slovak_Sk = 27, ln_Korean_Kr = 28, ln_Portuguese_Br = 29, ln_Japanese_Jp = 30, ln_Turkish_Tr = 35 }
    public enum BoFormItemTypes
    {
        it_BUTTON = 4, it_STATIC = 8, it_EDIT = 16, it_FOLDER = 99, it_RECTANGLE = 100, it_COMBO_BOX = 113,
        it_LINKED_BUTTON = 116, it_PICTURE = 117, it_EXTEDIT = 118, it_CHECK_BOX = 121, it_OPTION_BUTTON = 122,
        it_MATRIX = 127, it_GRID = 128, it_PANE_COMBO_BOX = 104, it_ACTIVE_X = 102, it_BUTTON_COMBO = 129
    }
    public enum BoCellClickType { ct_Regular = 1, ct_Double = 2, ct_Linked = 3, ct_Collapsed = 4 }
    public enum BoMenuType { mt_STRING = 1, mt_POPUP = 2, mt_SEPERATOR = 3 }
    public enum BoMessageTime { bmt_Short = 0, bmt_Medium = 1, bmt_Long = 2 }
    public enum BoStatusBarMessageType { smt_None = 0, smt_Warning = 1, smt_Error = 2, smt_Success = 3 }
    public enum BoDataType { dt_SHORT_NUMBER = 0, dt_LONG_NUMBER = 1, dt_SHORT_TEXT = 2, dt_LONG_TEXT = 3, dt_DATE = 4, dt_RATE = 5, dt_SUM = 6, dt_PRICE = 7, dt_QUANTITY = 8, dt_PERCENT = 9, dt_MEASURE = 10 }
    public enum BoFieldsType { ft_NotDefined = 0, ft_AlphaNumeric = 1, ft_Integer = 2, ft_Text = 3, ft_Date = 4, ft_Float = 5, ft_ShortNumber = 6, ft_Quantity = 7, ft_Price = 8, ft_Rate = 9, ft_Measure = 10, ft_Sum = 11, ft_Percent = 12, ft_Digit = 13 }
    public enum BoGridColumnType { gct_EditText = 0, gct_ComboBox = 1, gct_CheckBox = 2, gct_Picture = 3 }
    public enum BoConditionOperation { co_NONE = 0, co_EQUAL = 1, co_GRATER_THAN = 2, co_LESS_THAN = 3, co_GRATER_EQUAL = 4, co_LESS_EQUAL = 5, co_NOT_EQUAL = 6, co_CONTAIN = 7, co_NOT_CONTAIN = 8, co_START = 9, co_END = 10, co_BETWEEN = 11, co_NOT_BETWEEN = 12, co_IS_NULL = 13, co_NOT_NULL = 14 }
    public enum BoConditionRelationship { cr_NONE = 0, cr_AND = 1, cr_OR = 2 }
    public enum BoCreatableObjectType { cot_FormCreationParams = 0, cot_MenuCreationParams = 1, cot_Conditions = 2, cot_ChooseFromListCreationParams = 3, cot_DataBrowser = 4 }
    public enum BoSearchKey { psk_Index = 0, psk_ByValue = 1, psk_ByDescription = 2 }
    public enum BoOrderType { ot_RowOrder = 0, ot_SelectionOrder = 1 }
    public enum BoMatrixSelect { ms_None = 0, ms_Single = 1, ms_Auto = 2 }
    public enum BoMatrixXmlSelect { mxs_All = 0, mxs_Selected = 1 }
    public enum BoModeVisualBehavior { mvb_False = 0, mvb_True = 1, mvb_Default = 2 }
    public enum BoAutoManagedAttr { ama_Visible = 1, ama_Editable = 2 }
    public enum BoAutoWindowSize { af_NONE = 0 }
    public enum BoAutoFormMode { afm_Ok = 1, afm_Add = 2, afm_Find = 4, afm_View = 8, afm_All = -1 }
    public enum BoTextStyle { ts_PLAIN = 0, ts_BOLD = 1, ts_ITALIC = 2, ts_UNDERLINE = 4 }
    public enum BoButtonTypes { bt_Caption = 0, bt_Image = 1 }
    public enum BoFormBorderStyle { fbs_Fixed = 0, fbs_Sizable = 1, fbs_None = 2, fbs_Floating = 3, fbs_FixedNoTitle = 4 }
    public enum BoFormStateEnum { fs_Maximized = 1, fs_Minimized = 2, fs_Restore = 3 }
    public enum BoFormObjectEnum
    {
        fo_None = 0, fo_Items = 4, fo_Item = 4, fo_Order = 17, fo_PurchaseOrder = 22, fo_PurchaseQuotation = 540000006,
        fo_PurchaseRequest = 1470000113, fo_ProductTree = 66, fo_ProductionOrder = 202
    }
    public enum BoLinkedObject
    {
        lf_None = -1, lf_UserDefinedObject = -2, lf_UserDefined = -3, lf_BusinessPartner = 2, lf_Items = 4,
        lf_Order = 17, lf_PurchaseOrder = 22, lf_PurchaseOrders = 22, lf_Warehouses = 64, lf_ProductTree = 66,
        lf_StockTransfers = 67, lf_InventoryTransfer = 67, lf_Employee = 171, lf_ProductionOrder = 202,
        lf_ProfitCenter = 61, lf_ProjectCodes = 63, lf_Projects = 63, lf_BPLOV = 2, lf_PurchaseQuotation = 540000006
    }
}
