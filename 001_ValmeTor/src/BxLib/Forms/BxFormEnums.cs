namespace BxLib
{
    /// <summary>
    /// Border style of a framework form. The forms of the add-on name the same few styles under
    /// many spellings; each spelling is an alias of one of the host's border styles.
    /// </summary>
    public enum BxFormBorderStyle
    {
        fbs_Fixed = SAPbouiCOM.BoFormBorderStyle.fbs_Fixed,
        fbs_Sizable = SAPbouiCOM.BoFormBorderStyle.fbs_Sizable,
        fbs_None = SAPbouiCOM.BoFormBorderStyle.fbs_None,
        fbs_Floating = SAPbouiCOM.BoFormBorderStyle.fbs_Floating,
        fbs_FixedNoTitle = SAPbouiCOM.BoFormBorderStyle.fbs_FixedNoTitle,

        bsd_Fixed = fbs_Fixed, bx_FIXED = fbs_Fixed, fbs_Fix = fbs_Fixed, Fixed = fbs_Fixed, Fixed_Size = fbs_Fixed,
        FIXED_SIZE = fbs_Fixed, FixedDialog = fbs_Fixed, FixedSingle = fbs_Fixed, FixedShowAll = fbs_Fixed,
        bfbsFixedSmall = fbs_Fixed,
        bfbsDefault = fbs_Sizable, Default = fbs_Sizable, fbs_Sizeable = fbs_Sizable, fbsResizable = fbs_Sizable,
        Sizable = fbs_Sizable, Sizeable = fbs_Sizable, Resizeable = fbs_Sizable, FixedSizable = fbs_Sizable,
        FixedTitleResizable = fbs_Sizable,
        None = fbs_None,
        bbs_FixedNoTitle = fbs_FixedNoTitle, FixedNoTitleBar = fbs_FixedNoTitle,
    }

    /// <summary>
    /// Mode of a framework form; the values are those of the host's form modes, the other names
    /// are the spellings the forms use for them.
    /// </summary>
    public enum BxFormMode
    {
        fm_FIND_MODE = SAPbouiCOM.BoFormMode.fm_FIND_MODE,
        fm_OK_MODE = SAPbouiCOM.BoFormMode.fm_OK_MODE,
        fm_UPDATE_MODE = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE,
        fm_ADD_MODE = SAPbouiCOM.BoFormMode.fm_ADD_MODE,
        fm_VIEW_MODE = SAPbouiCOM.BoFormMode.fm_VIEW_MODE,
        fm_PRINT_MODE = SAPbouiCOM.BoFormMode.fm_PRINT_MODE,
        fm_EDIT_MODE = SAPbouiCOM.BoFormMode.fm_EDIT_MODE,

        Find = fm_FIND_MODE, FIND = fm_FIND_MODE, FindMode = fm_FIND_MODE, fmFind = fm_FIND_MODE, fmFindMode = fm_FIND_MODE,
        FormMode_FIND = fm_FIND_MODE, Find_None = fm_FIND_MODE,
        Ok = fm_OK_MODE, OK = fm_OK_MODE, OkMode = fm_OK_MODE, OKMode = fm_OK_MODE, ModeOk = fm_OK_MODE, mode_OK = fm_OK_MODE,
        fmOk = fm_OK_MODE, fmOK = fm_OK_MODE, fmOkMode = fm_OK_MODE, FormMode_OK = fm_OK_MODE,
        StatusOk = fm_OK_MODE, fm_BROWSE_MODE = fm_OK_MODE, Display = fm_OK_MODE,
        Update = fm_UPDATE_MODE, UPDATE = fm_UPDATE_MODE, UpdateMode = fm_UPDATE_MODE, fmUpdate = fm_UPDATE_MODE,
        fmUpdateMode = fm_UPDATE_MODE, FormMode_UPDATE = fm_UPDATE_MODE, MODE_UPDATE = fm_UPDATE_MODE,
        BO_MODE_UPDATE = fm_UPDATE_MODE, PreUpdate = fm_UPDATE_MODE,
        Add = fm_ADD_MODE, ADD = fm_ADD_MODE, ADD_MODE = fm_ADD_MODE, AddMode = fm_ADD_MODE, fmAdd = fm_ADD_MODE,
        fmAddMode = fm_ADD_MODE, MODE_ADD = fm_ADD_MODE,
        fm_View = fm_VIEW_MODE, fmView = fm_VIEW_MODE, ViewMode = fm_VIEW_MODE, READ = fm_VIEW_MODE,
        FormMode_VIEW = fm_VIEW_MODE,
        // The shift plan year form's names: BO_MODE_OK is a year not stored yet, saved by Add; BO_MODE_VIEW a stored
        // year shown as it is (OK mode: it may be removed, an edit puts it into update mode).
        BO_MODE_OK = fm_ADD_MODE, BO_MODE_VIEW = fm_OK_MODE,
        PrintMode = fm_PRINT_MODE, FormMode_PRINT = fm_PRINT_MODE,
        EditMode = fm_EDIT_MODE,
    }

    /// <summary>
    /// Height of a component in its layout, when it is not given as a number of item rows.
    /// </summary>
    public enum BxLayoutHeight
    {
        /// <summary>As high as the other components of the current row.</summary>
        CurrentRow = -1,
        /// <summary>All the height that is left below the components above.</summary>
        FillRemaining = -2,
        /// <summary>The rows the component says it needs (a grid: its row count).</summary>
        Rows = -3,
    }

    /// <summary>Kind of host item a field is (the names the field sets use).</summary>
    public enum BxFormItemTypes
    {
        IT_EDIT = SAPbouiCOM.BoFormItemTypes.it_EDIT,
        edit = IT_EDIT, ifEditText = IT_EDIT, kBxFormItemEdittext = IT_EDIT,
    }

    public enum BxNavigationType
    {
        FirstRecord = 0,
        PreviousRecord = 1,
        NextRecord = 2,
        LastRecord = 3,
    }

    /// <summary>Where a record navigation ended: on a record in between, or wrapped to the first or last one.</summary>
    public enum BxNavigationResultType
    {
        Found = 0,
        AtBottom = 1,
        AtTop = 2,
    }

    /// <summary>Where a new form is put on the client's desktop.</summary>
    public enum BxFormPosition
    {
        Default = 0,
        CenteredInScreen = 1,
    }

    /// <summary>How a form is opened when one of its type is already open: always as a new form.</summary>
    public enum OpenFormModeEnum
    {
        AlwaysNew = 0,
    }

    /// <summary>Which of a form's sizes follow the screen's scaling.</summary>
    public enum Form_DpiScaling
    {
        None = 0,
        Width = 1,
        Height = 2,
        Both = Width | Height,
    }

    /// <summary>Where a new form opened from another form is put.</summary>
    public enum BxFormStartPosition
    {
        Default = 0,
        CenterParent = 1,
    }

    /// <summary>How a number is formatted for display: quantities with the company's quantity decimals, sums with the sum decimals.</summary>
    public enum BxNumberType
    {
        None = 0,
        DefaultNumber = 1,
        Quantity = 2,
        SumNumber = 3,
        AnyQuantity = Quantity, ItemQty = Quantity, PlainQty = Quantity, Quantities = Quantity,
    }

    public enum BxItemBoxOrientationEnum
    {
        Vertical = 0,
        Horizontal = 1,
    }

    /// <summary>
    /// Object a labeled field links to (its linked-arrow button and choose-from-list). The values
    /// of the host's own objects are the host's linked-object numbers; the add-on's own tables and
    /// views are user-defined objects.
    /// </summary>
    public enum BxLinkedObject
    {
        None = SAPbouiCOM.BoLinkedObject.lf_None,
        UserDefinedObject = SAPbouiCOM.BoLinkedObject.lf_UserDefinedObject,
        TableOrView = SAPbouiCOM.BoLinkedObject.lf_UserDefined,
        BusinessPartner = SAPbouiCOM.BoLinkedObject.lf_BusinessPartner,
        Items = SAPbouiCOM.BoLinkedObject.lf_Items,
        SalesOrders = SAPbouiCOM.BoLinkedObject.lf_Order,
        Warehouse = SAPbouiCOM.BoLinkedObject.lf_Warehouses,
        ProductTree = SAPbouiCOM.BoLinkedObject.lf_ProductTree,
        Project = SAPbouiCOM.BoLinkedObject.lf_ProjectCodes,
        HR_Employees = SAPbouiCOM.BoLinkedObject.lf_Employee,
        ProductionOrder = SAPbouiCOM.BoLinkedObject.lf_ProductionOrder,

        _None = None, lf_None = None, lf_NONE = None, lo_None = None, LO_NONE = None, NONE = None, no_LinkedObject = None,
        undefined = None, Undefined = None, CTE_UNDEFINED = None, cNoMainFormObject = None, Auto = None,
        ChooseFromListUse = None, LayoutItem_Below = None, MatrixColumn = None,
        lf_UserDefinedObject = UserDefinedObject, lf_MaCCCostSchema = UserDefinedObject, lf_MaCCPriceSchema = UserDefinedObject,
        loAdmin = UserDefinedObject, loGridsReasonCodes = UserDefinedObject, loGridsResourceFeatures = UserDefinedObject,
        loGridsWorkCenters = UserDefinedObject,
        lf_BusinessPartner = BusinessPartner, loBusinessPartner = BusinessPartner, kBxLinkedBusinessPartners = BusinessPartner,
        lf_Items = Items, InventoryItem = Items, cItems = Items, kBxLinkedItems = Items,
        lf_SalesOrders = SalesOrders,
        cWarehouses = Warehouse,
        lf_ProjectCodes = Project,
        lf_Employees = HR_Employees,
        lf_ProductionOrder = ProductionOrder, lf_ProductionOrders = ProductionOrder,
    }

    /// <summary>
    /// Kind of value a labeled field or grid column holds; it decides how the field's text is read
    /// and written (BxLabeledItem.ValueAsXxx).
    /// </summary>
    public enum BxDataType
    {
        Text = 0,
        Integer = 1,
        Decimal = 2,
        Date = 3,
        Time = 4,
        DateTime = 5,
        Boolean = 6,
        ValidValue = 7,

        Alfanumeric = Text, Alpha = Text, ALPHA = Text, Alpha_String = Text, AlphabeticNumerical = Text, AlphaLink = Text,
        AlphaNumeric = Text, ALPHANUMERIC = Text, ALPHANUMERIC_STRING = Text, AsText = Text, Code = Text, Default = Text,
        dt_LONG_TEXT = Text, dt_MEMO = Text, dt_SHORT_TEXT = Text, DT_SHORT_TEXT = Text, dtAlphanumeric = Text,
        Freetext = Text, kBxDTText = Text, LongText = Text, None = Text, NormalText = Text, ShortText = Text, String = Text,
        AsInteger = Integer, dt_INTEGER = Integer, DT_INTEGER = Integer, INTEGER = Integer,
        dt_QUANTITY = Decimal, DT_QUANTITY = Decimal, dtDecimal = Decimal, FLOAT = Decimal, NUMERIC = Decimal,
        QUANTITY = Decimal, Sum = Decimal,
        AsDate = Date, dt_DATE = Date, DT_DATE = Date, dtDate = Date,
        dtDateTime = DateTime,
        dt_BOOLEAN = Boolean,
        Combo = ValidValue,
    }
}
