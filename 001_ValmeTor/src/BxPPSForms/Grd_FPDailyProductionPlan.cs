/*
 * Shows a daily production plan in an SAP Business One grid, one row per plan line grouped by day,
 * with item, work center, team, quantities and extra columns named in configuration.
 * InitializeComponent lays out the fixed columns and parses the configured extra columns into
 * UserColumnEntry records. Refresh later fills those records' columns from item lookups and from
 * user-defined fields queried by row code. Editing an item code or quantity recomputes the
 * inventory quantity. Save writes grid rows back into a table, gives new rows sequence-numbered
 * codes, and returns each row's user-defined field values in a collection.
 */
using System;
using System.Collections.Generic;
using BxLib;
using BxLibCore;
using BxPPSDataSets;
using BxPPSDataSets.BxPPSDataSetTableAdapters;
using BxPPSBLLModules;
using System.Data;
using SAPbouiCOM;
using System.Text.RegularExpressions;
using BxPPSLocalization;
using BxPPSBOImplementations;
using ValmeTor.UISupport;
using DataColumn = System.Data.DataColumn;

namespace ValmeTor.BxPPSForms {
    public class Grd_FPDailyProductionPlan:BxPPSGridDA {
        /// <summary>
        /// These IDs name grid columns that are not bound to a FPDailyPlans data column, so cells
        /// in them are addressed by ID string rather than by DataColumn.
        /// </summary>
        public const string UID_GRID = "DPPGrid";
        public const string UID_GRID_COL_DAY = "DAYS";
        public const string UID_GRID_COL_VALIDATOR = "VALIDATOR";
        public const string UID_GRID_COL_ITEMNAME = "ITEMNAME";
        public const string UID_GRID_COL_NEWQTY = "NEWQTY";
        public const string UID_GRID_COL_MAIN = "MAIN";
        public const string UID_GRID_COL_UOM = "UOM";
        public const string UID_ITEMLIST_COL_ITEMNAME = "Name";

        /// <summary>
        /// One parsed entry of the configured extra columns. TableName decides where
        /// AddUserColumnData takes the value from: the per-item cache for the Items table, or the
        /// plan line's user-defined fields for the FPDailyPlans table. ColumnID is always the field
        /// name.
        /// </summary>
        public class UserColumnEntry {
            public string TableName;
            public string Field;
            public string ColumnID;
            public BoGridColumnType GridColumnType;
            public BoFieldsType FieldType;
            public int Length;
            public bool Editable;
            public string Title;
            public BxValidValues ValidValues;

            public UserColumnEntry(string tableName, string field, string columnID, string title, BoGridColumnType gridColumnType, BoFieldsType fieldType, int length, bool editable, BxValidValues validValues) {
                TableName = tableName;
                Field = field;
                ColumnID = columnID;
                Title = title;
                GridColumnType = gridColumnType;
                FieldType = fieldType;
                Length = length;
                Editable = editable;
                ValidValues = validValues;
            }

        }

        /// <summary>
        /// Supplies the AssemblyWorkCenters and TeamItems lists that become the combo values of the
        /// work center and team columns.
        /// </summary>
        protected Frm_FPDailyProductionPlan myParentForm;
        protected BxGridColumn myItemCodeColumn;

        protected BxGridColumn myAssemblyWorkCenterColumn;
        protected BxGridColumn myOrderingSequenceColumn;
        protected BxGridColumn myTeamIdColumn;

        /// <summary>
        /// Filled once by AddUserSpecifiedColumns during InitializeComponent; Refresh and
        /// AddUserColumnData iterate it, so it must exist before the first Refresh.
        /// </summary>
        protected List<UserColumnEntry> myUserColumns;
        /// <summary>
        /// Created anew by each Save and filled row by row through SaveCustomFieldsForRow while the
        /// base class saves the grid.
        /// </summary>
        protected BxUserTableCustomRowCollection myCustomFieldsForRowCodes;

        /// <summary>
        /// These overrides point the base class's user-defined field handling at the FPDailyPlans
        /// table, keyed by its Code column, which LoadLineCustomFields and SaveCustomFieldsForRow
        /// rely on.
        /// </summary>
        protected override bool UseUDF { get { return true; } }
        protected override System.Data.DataTable UDFDataTable { get { return BxPPSDataSet.Me.FPDailyPlans; } }
        protected override DataColumn UDFPrimaryKeyDataColumn { get { return BxPPSDataSet.Me.FPDailyPlans.CodeColumn; } }

        public Grd_FPDailyProductionPlan(ValmeTor app, Frm_FPDailyProductionPlan parent)
            : base(app, parent, new BxLayoutConditions(BxLayoutCondition.HorizontalTakeProportionally), UID_GRID, 30) {
            myParentForm = parent;
        }

        /// <summary>
        /// Columns appear in the order they are added. The visible DAYS column carries only the day
        /// label written by Refresh, while the bound Day column stays hidden.
        /// base.InitializeComponent runs last, after the configured user columns are added.
        /// </summary>
        public override void InitializeComponent() {
            // The base constructor builds the columns, before the constructor's body sets the field.
            myParentForm = (Frm_FPDailyProductionPlan)Parent;
            AddColumnForDataColumn(BxPPSDataSet.Me.FPDailyPlans.CodeColumn, BoLinkedObject.lf_None).Visible = false;
            AddColumnForDataColumn(BxPPSDataSet.Me.FPDailyPlans.NameColumn, BoLinkedObject.lf_None).Visible = false;
            
            BxGridColumn col = AddColumn(L.Days, UID_GRID_COL_DAY, BoGridColumnType.gct_EditText, BoFieldsType.ft_Digit, 20);
            col.Editable = false;
            col = AddColumnForDataColumn(BxPPSDataSet.Me.FPDailyPlans.DayColumn, BoLinkedObject.lf_None);
            col.Editable = false;
            col.Visible = false;

            myAssemblyWorkCenterColumn = AddColumnForDataColumn(BxPPSDataSet.Me.FPDailyPlans.AssemblyWorkCenterColumn, BoLinkedObject.lf_None);
            myAssemblyWorkCenterColumn.ValidValues = GetWorkCenterValidValues(myParentForm.AssemblyWorkCenters);
            myAssemblyWorkCenterColumn.ComboDisplayDescription = false;
            myAssemblyWorkCenterColumn.ComboNoTranslation = true;

            myItemCodeColumn = AddColumnForDataColumn(BxPPSDataSet.Me.FPDailyPlans.ItemCodeColumn, BoLinkedObject.lf_Items, BxCoreUtility.DBColumnName(BxPPSDataSet.Me.Items.ItemCodeSBOColumn));
            
            col = AddColumn(L.ItemName, UID_GRID_COL_ITEMNAME, BoGridColumnType.gct_EditText, BoFieldsType.ft_AlphaNumeric, BxCoreUtility.GetDataColumnEditSize(BxPPSDataSet.Me.Items.ItemNameSBOColumn));
            col.Editable = false;

            col = AddColumnForDataColumn(BxPPSDataSet.Me.FPDailyPlans.NewQuantityProdUoMTransColumn, BoLinkedObject.lf_None);
            col.Editable = true;

            myTeamIdColumn = AddColumnForDataColumn(BxPPSDataSet.Me.FPDailyPlans.TeamIdentifierColumn, BoLinkedObject.lf_None);
            myTeamIdColumn.ValidValues = GetTeamValidValues(myParentForm.TeamItems);
            myTeamIdColumn.ComboDisplayDescription = false;
            myTeamIdColumn.ComboNoTranslation = true;

            myOrderingSequenceColumn = AddColumnForDataColumn(BxPPSDataSet.Me.FPDailyPlans.OrderingSequenceColumn, BoLinkedObject.lf_None);

            
            col = AddColumnForDataColumn(BxPPSDataSet.Me.FPDailyPlans.QuantityInInvUoMColumn, BoLinkedObject.lf_None);
            col.Editable = false;

            col = AddColumn(L.UoM, UID_GRID_COL_UOM, BoGridColumnType.gct_EditText, BoFieldsType.ft_AlphaNumeric, BxCoreUtility.GetDataColumnEditSize(BxPPSDataSet.Me.Items.InventoryUOMSBOColumn));
            col.Editable = false;

            col = AddColumnForDataColumn(BxPPSDataSet.Me.FPDailyPlans.QuantityInProdUoMColumn, BoLinkedObject.lf_None);
            col.Editable = false;
            col.Visible = false;

            col = AddColumnForDataColumn(BxPPSDataSet.Me.FPDailyPlans.SetupTimeColumn, BoLinkedObject.lf_None);
            col.Editable = true;

            col = AddColumnForDataColumn(BxPPSDataSet.Me.FPDailyPlans.VersionColumn, BoLinkedObject.lf_None);
            col.Visible = false;

            myUserColumns = new List<UserColumnEntry>();
            AddUserSpecifiedColumns();

            base.InitializeComponent();
        }

        /// <summary>
        /// The configured value is a comma-separated list of entries shaped like
        /// Table.Field(Dir)(Dir:Data). For example, "T.U_W(D:Width)(E)" gives table "T", field
        /// "U_W" and directives "(D:Width)(E)". Empty entries are dropped and each entry is
        /// trimmed.
        /// </summary>
        public void AddUserSpecifiedColumns() {
            string[] cols = App.ServiceManager.ConfigService.FlexProdDailyPlanGridExtraColumns.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            BxGridColumn col;
            foreach (string c in cols) {
                string s = c.Trim();
                string tableName = null;
                string field = null;
                string directives = null;
                Match m = Regex.Match(s, @"^(\w*)\.([^(]*)(.*)"); 
                if (m.Success) {
                    tableName = m.Groups[1].Value;
                    if (tableName.EndsWith(".")) tableName = tableName.Substring(0, tableName.Length - 1); //for some reason, it works for every other table (as well as tableName = "" two lines before), but for empty table name, the "." at the end must be removed or it fails
                    field = m.Groups[2].Value;
                    directives = m.Groups[3].Value;
                } else {
                    // Entries without a "Table." prefix land here. Both groups may match nothing,
                    // so this match succeeds for any string. "U_W(E)" gives field "U_W",
                    // directives "(E)" and an empty table name.
                    m = Regex.Match(s, @"([^(]*)(.*)");
                    if (m.Success) {
                        tableName = "";
                        field = m.Groups[1].Value;
                        directives = m.Groups[2].Value;
                    }
                }
                if (field != null) {
                    // An empty table name means a field of the plan table itself.
                    if (BxCoreUtility.IsEmpty(tableName)) tableName = BxCoreUtility.DBTableName(BxPPSDataSet.Me.FPDailyPlans);

                    // Unknown fields abort initialization with an exception. The description falls
                    // back to the field name, and the edit size is set to 100 whatever the
                    // metadata says.
                    BxPPSBLLModule.SAPFieldMetaData md = App.BLLModulesManager.GetBLLModule().GetSAPFieldDefinition(App.DBConnectionParams, tableName, field);
                    if (md == null) throw new Exception(string.Format("Cannot add UDF to grid: {0}.{1}", tableName, field));
                    if (md.Description == null) md.Description = field;
                    bool editable = false;
                    md.EditSize = 100;
                    //parse directives
                    MatchCollection ms = Regex.Matches(directives, @"[(]([^)]*)[)]");
                    foreach(Match w in ms) {
                        string dir = w.Groups[1].Value;
                        string dirData = "";
                        int dividerPos = dir.IndexOf(":");
                        if (dividerPos >= 0) {
                            dirData = dir.Substring(dividerPos + 1);
                            dir = dir.Substring(0, dividerPos);
                        }

                        switch (dir) {
                            case "D" : //title override
                                md.Description = dirData;
                                break;
                            case "E": //editable
                                editable = true;
                                break;
                            // CB replaces any metadata valid values with exactly Y and N, which
                            // the check below turns into a checkbox column.
                            case "CB":
                                md.ValidValues = new BxValidValues();
                                md.ValidValues.Add("Y", "Y");
                                md.ValidValues.Add("N", "N");
                                break;
                        }
                    }
                    // Any valid values make the column a combo box. Exactly the keys Y and N make
                    // it a checkbox of length 1 instead. The field type is always alphanumeric.
                    string columnID = field;
                    BoGridColumnType gct = BoGridColumnType.gct_EditText;
                    BxValidValues vv = md.ValidValues;
                    if (vv != null && vv.Count > 0) {
                        gct = BoGridColumnType.gct_ComboBox;
                        if (vv.Keys.Count == 2 && vv.ContainsKey("Y") && vv.ContainsKey("N")) {
                            gct = BoGridColumnType.gct_CheckBox;
                            md.EditSize = 1;
                        }
                    }
                    myUserColumns.Add(new UserColumnEntry(tableName, field, columnID, md.Description, gct, BoFieldsType.ft_AlphaNumeric, md.EditSize, editable, vv));
                }
            }
            // Grid columns are added only after every entry has been parsed, so an exception above
            // leaves no user column added. Checkbox columns get no valid values; combos show
            // descriptions untranslated.
            foreach (UserColumnEntry uc in myUserColumns) {
                col = AddColumn(uc.Title, uc.ColumnID, uc.GridColumnType, uc.FieldType, uc.Length);
                if (uc.ValidValues != null && uc.ValidValues.Count > 0 && uc.GridColumnType != BoGridColumnType.gct_CheckBox) {
                    col.ValidValues = uc.ValidValues;
                    col.ComboDisplayDescription = true;
                    col.ComboNoTranslation = true;
                }
                col.Editable = uc.Editable;
            }
        }

        /// <summary>
        /// Data column mappings are calculated before the columns are resized and the base load
        /// handling runs.
        /// </summary>
        public override void OnLoadCompleted(BxFormUI form) {
            CalculateDataColumnMappings(BxPPSDataSet.Me.FPDailyPlans);
            base.AutoResizeColumns();
            base.OnLoadCompleted(form);
        }

        /// <summary>
        /// After validation of the item code or new-quantity cell, the inventory quantity of that
        /// same row is recomputed. The base handling runs first.
        /// </summary>
        public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent) {
            base.ItemEvent_Validate(eventData, bubbleEvent);
            if (!eventData.BeforeAction && eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.FPDailyPlans.ItemCodeColumn)) {
                UpdateInventoryQuantityField(eventData.Row);
            }
            if (!eventData.BeforeAction && eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.FPDailyPlans.NewQuantityProdUoMTransColumn)) {
                UpdateInventoryQuantityField(eventData.Row);
            }
        }

        /// <summary>
        /// After an item is chosen in the item code column, only the first chosen item is looked
        /// up, and its name and inventory unit are written into the unbound name and UoM cells of
        /// that row.
        /// </summary>
        public override void ItemEvent_ChooseFromList(BxItemEvent eventData, BxBubbleEvent bubbleEvent) {
            base.ItemEvent_ChooseFromList(eventData, bubbleEvent);
            if (!eventData.BeforeAction) {
                if (eventData.ColUID == myItemCodeColumn.UniqueID) {
                    BxChooseFromListEvent e = (BxChooseFromListEvent)eventData;
                    if (e.RowCount > 0) {
                        BxPPSDataSet.ItemsRow r = App.BusinessTransactions.Items_GetByItemCode(App.DBConnectionParams, e.CFLResult(0));
                        SetValueString(eventData.Row, UID_GRID_COL_ITEMNAME, r.ItemNameSBO);
                        SetValueString(eventData.Row, UID_GRID_COL_UOM, r.InventoryUOMSBO);
                    }
                }
            }
        }

        /// <summary>
        /// A press with row index -1 appends an empty row before the base handler runs, unless the
        /// last row is already empty.
        /// </summary>
        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent) {
            if (!eventData.BeforeAction && eventData.Row == -1) AppendRowIfNeeded();
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
        }

        public void AppendRowIfNeeded() {
            if (!LastRowIsEmpty()) base.AppendRows(1);
        }

        /// <summary>
        /// Only the item code decides emptiness. An empty grid returns false, so AppendRowIfNeeded
        /// also adds a first row to an empty grid.
        /// </summary>
        public bool LastRowIsEmpty() {
            if (RowCount == 0) return false;
            if (!BxCoreUtility.IsEmpty(GetDataTableData().GetValueString(RowCount - 1, BxPPSDataSet.Me.FPDailyPlans.ItemCodeColumn))) return false;
            return true;
        }

        /// <summary>
        /// Items-table columns read from itemCustomFields by item code, giving "" for items not in
        /// the cache. Numeric text is rounded through FlexProd.Round before display. Plan-table
        /// columns read the line's user-defined fields by row Code and are skipped for codes not
        /// loaded.
        /// </summary>
        protected void AddUserColumnData(int i, BxPPSDataSet.FPDailyPlansRow row, Dictionary<string, Dictionary<string, string>> itemCustomFields, BxUserTableCustomRowCollection lineCustomFields) {
            foreach (UserColumnEntry uc in myUserColumns) {
                if (uc.TableName == BxCoreUtility.DBTableName(BxPPSDataSet.Me.Items)) {
                    string strValue = itemCustomFields.ContainsKey(row.ItemCode) ? itemCustomFields[row.ItemCode][uc.Field] : "";
                    decimal dVal;
                    if (decimal.TryParse(strValue, out dVal)) strValue = BxPPSBLLModules.FlexProd.Round(dVal).ToString();
                    SetValueString(i, uc.ColumnID, strValue);
                } else if (uc.TableName == BxCoreUtility.DBTableName(BxPPSDataSet.Me.FPDailyPlans)) {
                    if (lineCustomFields.ContainsKey(row.Code)) {
                        object val = lineCustomFields[row.Code].FieldsValues[uc.Field];
                        SetValueObject(uc.ColumnID, i, val);
                    }
                }
            }
            // Every loaded field of the line is then written to the column named after it, with a
            // leading "U_" or "T_" removed; for example "U_Shift" goes to column "Shift".
            if (lineCustomFields.ContainsKey(row.Code)) {
                BxUserTableCustomRow r = lineCustomFields[row.Code];
                foreach (string name in r.FieldsValues.Keys) {
                    string cName = name;
                    if (cName.StartsWith("U_") || cName.StartsWith("T_")) cName = cName.Substring(2);
                    object val = r.FieldsValues[name];
                    SetValueObject(cName, i, val);
                }
            }
        }

        /// <summary>
        /// Codes starting with "-" belong to rows not stored yet, which OnSaveRowToDataTable also
        /// treats as new, so only stored codes are queried. Only the base class's UDFFieldNames are
        /// requested.
        /// </summary>
        protected BxUserTableCustomRowCollection LoadLineCustomFields(BxPPSDataSet.FPDailyPlansDataTable table) {
            List<string> codes = new List<string>();
            foreach (BxPPSDataSet.FPDailyPlansRow row in table) if (!row.Code.StartsWith("-")) codes.Add(row.Code);
            BxUserTableCustomRowCollection lineCustomFields = App.BLLModulesManager.GetBLLModule().QueryUserDefinedFieldsForUserTableForCodes(App.DBConnectionParams, BxPPSDataSet.Me.FPDailyPlans, codes, UDFFieldNames);
            return lineCustomFields;
        }

        /// <summary>
        /// Inventory quantity is the new quantity in production units times the item's
        /// ItemsPerProductionUnit. For example, 12 × 6 = 72. A blank item code or an unknown item
        /// gives 0. The form is unfrozen in finally even if a lookup throws.
        /// </summary>
        public void UpdateInventoryQuantityField(int rowNum) {
            try {
                ParentForm.Freeze();
                string itemCode = GetValueString(BxPPSDataSet.Me.FPDailyPlans.ItemCodeColumn, rowNum).Trim();
                decimal newQIUoM = 0;
                if (!string.IsNullOrEmpty(itemCode)) {
                    BxPPSDataSet.ItemsRow itemRow = App.BLLModulesManager.GetBLLModule().ItemsGetByItemCode(App.DBConnectionParams, itemCode);
                    if (itemRow != null) {
                        newQIUoM = GetValueDecimal(BxPPSDataSet.Me.FPDailyPlans.NewQuantityProdUoMTransColumn, rowNum) * itemRow.ItemsPerProductionUnit;
                    }
                }
                SetValueDecimal(rowNum, BxPPSDataSet.Me.FPDailyPlans.QuantityInInvUoMColumn, newQIUoM);
            } finally {
                ParentForm.UnFreeze();
            }
        }

        /// <summary>
        /// Works in two passes. The first looks up each distinct item code once and caches its row
        /// and its Items-table custom values. The second writes the grid.
        /// </summary>
        public void Refresh(BxPPSDataSet.FPDailyPlansDataTable table) {
            ContainerForm.Freeze();
            try {
                Dictionary<string, Dictionary<string, string>> itemCustomFields = new Dictionary<string, Dictionary<string, string>>();
                Dictionary<string, BxPPSDataSet.ItemsRow> itemInfoCache = new Dictionary<string, BxPPSDataSet.ItemsRow>();
                foreach (BxPPSDataSet.FPDailyPlansRow row in table) {
                    if (!BxCoreUtility.IsEmpty(row.ItemCode) && !itemInfoCache.ContainsKey(row.ItemCode)) {
                        BxPPSDataSet.ItemsRow itemRow = App.BusinessTransactions.Items_GetByItemCode(App.DBConnectionParams, row.ItemCode);
                        if (itemRow != null) {
                            // The caches are keyed by ItemCodeSBO, while the second pass and
                            // AddUserColumnData look them up by the plan row's ItemCode.
                            itemInfoCache.Add(itemRow.ItemCodeSBO, itemRow);
                            itemCustomFields.Add(itemRow.ItemCodeSBO, new Dictionary<string, string>());
                            foreach (UserColumnEntry uc in myUserColumns) {
                                // query all user-specified fields from the Items table
                                if (uc.TableName == BxCoreUtility.DBTableName(BxPPSDataSet.Me.Items)) {
                                    string strValue = App.BLLModulesManager.GetBLLModule().ItemsFieldValueGetByColumnNameAndItemCode(App.DBConnectionParams, uc.Field, row.ItemCode);
                                    itemCustomFields[itemRow.ItemCodeSBO][uc.Field] = strValue;
                                }
                            }
                        }
                    }
                }
                // Line user-defined fields are fetched in one query for all stored codes rather
                // than per row.
                BxUserTableCustomRowCollection lineCustomFields = LoadLineCustomFields(table);

                // One row more than the table holds is appended, leaving an empty last row for
                // entering a new line.
                AsGridDataTable.Rows.Clear();
                AppendRows(table.Rows.Count + 1);
                DateTime prevDay = DateTime.MinValue;
                int daySerial = 0;
                bool anyReleased = false;
                bool anyModified = false;
                int i = 0;
                foreach (BxPPSDataSet.FPDailyPlansRow row in table) {
                    SetValueString(i, BxPPSDataSet.Me.FPDailyPlans.CodeColumn, row.Code);
                    SetValueDate(i, BxPPSDataSet.Me.FPDailyPlans.DayColumn, row.Day);
                    // Counters reset whenever the day changes, so rows of one day must be adjacent
                    // in the table, or that day is labelled again. For three rows on one day, the
                    // first shows the date as "MM.dd.", the second the weekday name and the third
                    // nothing.
                    if (prevDay != row.Day) {
                        daySerial = 0;
                        anyReleased = false;
                        anyModified = false;
                        prevDay = row.Day;
                    }
                    if (daySerial <= 1) {
                        SetValueString(i, UID_GRID_COL_DAY, daySerial == 0 ? row.Day.ToString("MM.dd.") : row.Day.ToString("dddd"));
                    }
                    daySerial++;

                    // Rows without an item code still get their code, day label and colour, but
                    // their item cells stay blank.
                    if (!row.IsItemCodeNull()) {
                        BxPPSDataSet.ItemsRow itemRow = null;
                        // itemRow ends up null when the item lookup above found nothing; the
                        // item-derived cells are then left blank and the inventory quantity is 0.
                        itemInfoCache.TryGetValue(row.ItemCode, out itemRow);
                        // Both computed quantities are written back into the source table row as
                        // well as into the grid.
                        row.QuantityInInvUoM = itemRow == null ? 0 : row.QuantityInProdUoM * itemRow.ItemsPerProductionUnit;
                        // The editable new-quantity column starts at the stored quantity.
                        // OnSaveRowToDataTable copies it back into QuantityInProdUoM on save.
                        row.NewQuantityProdUoMTrans = row.QuantityInProdUoM;
                        if (!row.IsAssemblyWorkCenterNull()) SetValueString(i, BxPPSDataSet.Me.FPDailyPlans.AssemblyWorkCenterColumn, row.AssemblyWorkCenter);
                        SetValueString(i, BxPPSDataSet.Me.FPDailyPlans.ItemCodeColumn, row.ItemCode);
                        SetValueString(i, UID_GRID_COL_ITEMNAME, itemRow == null ? "" : itemRow.ItemNameSBO);
                        SetValueInt(i, BxPPSDataSet.Me.FPDailyPlans.OrderingSequenceColumn, row.OrderingSequence);
                        SetValueDecimal(i, BxPPSDataSet.Me.FPDailyPlans.QuantityInProdUoMColumn, row.QuantityInProdUoM);
                        SetValueDecimal(i, BxPPSDataSet.Me.FPDailyPlans.QuantityInInvUoMColumn, row.QuantityInInvUoM);
                        SetValueDecimal(i, BxPPSDataSet.Me.FPDailyPlans.NewQuantityProdUoMTransColumn, row.NewQuantityProdUoMTrans);
                        SetValueString(i, UID_GRID_COL_UOM, itemRow == null ? "" : itemRow.InventoryUOMSBO);
                        SetValueString(i, BxPPSDataSet.Me.FPDailyPlans.TeamIdentifierColumn, row.TeamIdentifier);
                        SetValueDecimal(i, BxPPSDataSet.Me.FPDailyPlans.SetupTimeColumn, row.SetupTime);
                        if (row.Modified) anyModified = true;
                        if (row.Released) anyReleased = true;
                        AddUserColumnData(i, row, itemCustomFields, lineCustomFields);
                        if (row.Released) anyReleased = true;
                    }
                    // The flags accumulate within a day. Once a row of that day is modified, it
                    // and every later row of that day are yellow. Otherwise they are light green
                    // once any row so far is released, else light gray.
                    System.Drawing.Color bgColor = anyModified ? System.Drawing.Color.Yellow : (anyReleased ? System.Drawing.Color.LightGreen : System.Drawing.Color.LightGray);
                    AsGrid.CommonSetting.SetCellBackColor(i+1, 3, BxCoreUtility.ColorToInt32(bgColor));
                    i++;
                }
            } finally {
                ContainerForm.UnFreeze();
            }
        }

        /// <summary>
        /// The list starts with an empty entry so that no work center can be selected; the team
        /// list below is built the same way.
        /// </summary>
        private BxValidValues GetWorkCenterValidValues(List<string> assemblyWorkCenters) {
            BxValidValues v = new BxValidValues();
            v.Add("", "");
            foreach (string s in assemblyWorkCenters) v.Add(s, s);
            return v;
        }

        private BxValidValues GetTeamValidValues(List<string> teamItems) {
            BxValidValues v = new BxValidValues();
            v.Add("", "");
            foreach (string s in teamItems) v.Add(s, s);
            return v;
        }

        /// <summary>
        /// A row is saved if it has an item code, or if it has a stored code, non-empty and not
        /// starting with "-". A stored line whose item was cleared is therefore still saved, while
        /// empty new rows are dropped.
        /// </summary>
        protected override bool CanSaveFilledRowToDataTable(System.Data.DataRow row, int i) {
            if (!BxCoreUtility.IsEmpty(((BxPPSDataSet.FPDailyPlansRow)row).ItemCode)
                || (!((BxPPSDataSet.FPDailyPlansRow)row).Code.StartsWith("-") && !BxCoreUtility.IsEmpty(((BxPPSDataSet.FPDailyPlansRow)row).Code))) return true;
            return false;
        }

        /// <summary>
        /// Reads the grid row's user-defined field columns and files them under the row's final
        /// code for the caller of Save.
        /// </summary>
        protected void SaveCustomFieldsForRow(string code, int i) {
            BxUserTableCustomRow row = ReadUDFColumnsFromGridRow(i);
            row.Code = code;
            myCustomFieldsForRowCodes.Add(code, row);
        }

        /// <summary>
        /// Rows with an empty or "-" code are new and get the next sequence number as code. Name
        /// mirrors the code and the edited quantity replaces the stored one. The user-defined
        /// fields are read only after base saving, so they are filed under the final code. Existing
        /// rows are then marked through SetRowStateAddedOrModified.
        /// </summary>
        protected override void OnSaveRowToDataTable(System.Data.DataTable table, System.Data.DataRow row, int i) {
            bool existing = true;
            if (BxCoreUtility.IsEmpty(((BxPPSDataSet.FPDailyPlansRow)row).Code) || ((BxPPSDataSet.FPDailyPlansRow)row).Code.StartsWith("-")) {
                ((BxPPSDataSet.FPDailyPlansRow)row).Code = App.BLLModulesManager.GetSequenceService().GetNextNumber().ToString();
                existing = false;
            }
            ((BxPPSDataSet.FPDailyPlansRow)row).QuantityInProdUoM = ((BxPPSDataSet.FPDailyPlansRow)row).NewQuantityProdUoMTrans;
            ((BxPPSDataSet.FPDailyPlansRow)row).Name = ((BxPPSDataSet.FPDailyPlansRow)row).Code;
            base.OnSaveRowToDataTable(table, row, i);
            SaveCustomFieldsForRow(((BxPPSDataSet.FPDailyPlansRow)row).Code, i);
            if (existing) BxCoreUtility.SetRowStateAddedOrModified(row, true);
        }

        /// <summary>
        /// Resets the collection, lets the base class save the grid into the table through
        /// CanSaveFilledRowToDataTable and OnSaveRowToDataTable, and hands the collected
        /// user-defined fields back through the out parameter.
        /// </summary>
        public void Save(BxPPSDataSet.FPDailyPlansDataTable table, out BxUserTableCustomRowCollection customFieldsForRowCodes) {
            myCustomFieldsForRowCodes = new BxUserTableCustomRowCollection();
            SaveToDataTableNew(table, false);
            customFieldsForRowCodes = myCustomFieldsForRowCodes;
        }
    }
}
