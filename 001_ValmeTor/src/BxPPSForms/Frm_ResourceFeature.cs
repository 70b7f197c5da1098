/*
 * Maintains resource feature records in an editable grid built on Frm_TableGridBase. It loads
 * features through a BLL query and adds a resource type combo column. On save it splits deletions
 * and type changes into those that are applied and those held back because work centers,
 * constraints, employees, tools or operation requirements still reference the feature. Constructor
 * arguments reach PreInitialize as an object array, where they are stored; AfterLoadCompleted then
 * uses the stored code to preselect a row. Two extra buttons act on the single selected feature
 * according to its resource type.
 */
using System.Data;
using BxPPSDataSets;
using BxLibCore;
using BxLib;
using BxPPSLocalization;
using BxPPSBLLModules;
using SAPbouiCOM;
using DataTable = System.Data.DataTable;

namespace ValmeTor.BxPPSForms
{
    public class Frm_ResourceFeature : Frm_TableGridBase
    {
        #region Constructors


        public Frm_ResourceFeature(ValmeTor app)
            : this(app, null, null)
        {
        }

        public Frm_ResourceFeature(ValmeTor app, string featureToSelect)
            : this(app, featureToSelect, null)
        {
        }

        public Frm_ResourceFeature(ValmeTor app, CFL_ResourceFeature cflResourceFeature)
            : this(app, null, cflResourceFeature)
        {
        }

        /// <summary>
        /// The title depends on the same multi-dimension allocation flag that later controls the
        /// resource type column's visibility. The two optional values are packed by position (0 is
        /// the feature code, 1 is the lookup), and PreInitialize reads them back in that order.
        /// </summary>
        public Frm_ResourceFeature(ValmeTor app, string featureToSelect, CFL_ResourceFeature cflResourceFeature)
            : base(app, app.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation? L.ResourceFeatures : L.WorkCenterFeatures, FORM_TYPE_CODE, new object[] { featureToSelect, cflResourceFeature })
        {
        }

        #endregion Constructors
        #region Fields and properties
        
        /// <summary>
        /// The getter casts base.Table, so reading it after another DataTable type has been
        /// assigned throws an invalid cast exception.
        /// </summary>
        public new BxPPSDataSet.ResourceFeatureDataTable Table
        {
            get { return (BxPPSDataSet.ResourceFeatureDataTable)base.Table; }
            set { base.Table = value; }
        }

        public const string FORM_TYPE_CODE = "BXPPSResFT";
        public const string UID_BTWORKCENTERS = "BXPPSBTWCS";
        public const string UID_BTCOSTAMOUNTS = "BXPPSBTCAS";

        /// <summary>
        /// Created in OnCreateGridColumns; AfterLoadCompleted, OnAppendRow and
        /// OnFillRowToAddOrUpdate all rely on it being set by then.
        /// </summary>
        protected BxGridColumn myResourceTypeColumn;
        /// <summary>
        /// Null or empty means no row is preselected after loading.
        /// </summary>
        protected string myFeatureCodeToSelect;
        protected CFL_ResourceFeature myCFLWorkCenterFeature;

        #endregion Fields and properties
        #region Form events

        protected override void PreInitialize(object instanceParam)
        {
            // Assigned before the base call, so the data table is already set when base
            // initialization runs.
            myDataTable = BxPPSDataSet.Me.ResourceFeature;
            // Element 1 of the outer parameter array is the two-element array built by the
            // constructor; a different layout makes these casts throw.
            object[] arrayInstanceParam = (object[])((object[])instanceParam)[1];
            myFeatureCodeToSelect = (string)arrayInstanceParam[0];
            myCFLWorkCenterFeature = (CFL_ResourceFeature)arrayInstanceParam[1];
            base.PreInitialize(instanceParam);
        }

        /// <summary>
        /// The cost amounts button is added only when the MaCC module setting is on, so its UID may
        /// never raise an event.
        /// </summary>
        public override void InitializeComponent()
        {
            base.InitializeComponent();

            AddButton(L.Resources, UID_BTWORKCENTERS);
            if (ValmeTor.ModuleSettings.MaCCEnabled)
                AddButton(L.MaCCCostAmounts, UID_BTCOSTAMOUNTS);
        }

        public override void ItemEvent_DoubleClick(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_DoubleClick(eventData, bubbleEvent);

            // Only the before-action phase of a double-click on the grid is handled, so setting
            // bubbleEvent to false can still cancel it.
            if (eventData.BeforeAction && eventData.ItemUID == myGrid.UniqueID)
            {
                // Double-clicks on the row header are cancelled; other columns keep their default
                // behaviour.
                if (eventData.ColUID == "RowsHeader")
                    bubbleEvent.Value = false;
            }
        }

        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);

            // Runs after the action, and only if neither the base handler nor an earlier step
            // cancelled the event.
            if (!eventData.BeforeAction && bubbleEvent.Value)
            {
                if (eventData.ItemUID == UID_BTWORKCENTERS ||
                    eventData.ItemUID == UID_BTCOSTAMOUNTS)
                {
                    string code = GetSelectedCode();
                    string description = GetSelectedDescription();

                    // A null code or description is treated as no usable selection, and the user
                    // is asked to pick a row.
                    if (code == null || description == null)
                    {
                        App.ShowBlueText(L.SelectRow);
                    }
                    else
                    {
                        switch (eventData.ItemUID)
                        {
                            case UID_BTWORKCENTERS:
                                // The resource type arrives as an int and is cast to the enum. Any
                                // value that matches none of the four cases, including a missing
                                // selection, falls to the default branch.
                                int r = GetSelectedOperationResourceType();
                                switch ((BxPPSDataSet.VVOperationResourceTypeEnum)r)
                                {
                                    case BxPPSDataSet.VVOperationResourceTypeEnum.ResourceType_Constraint:
                                        App.ServiceManager.UIFactory.NewCFL_Constraint(null, null, code, description, null, null);
                                        break;
                                    case BxPPSDataSet.VVOperationResourceTypeEnum.ResourceType_Employee:
                                        App.ServiceManager.UIFactory.NewCFL_EmpResource(null, null, code, description, null, null);
                                        break;
                                    case BxPPSDataSet.VVOperationResourceTypeEnum.ResourceType_Tool:
                                        App.ServiceManager.UIFactory.NewCFL_Tool(null, null, code, description, null, null);
                                        break;
                                    case BxPPSDataSet.VVOperationResourceTypeEnum.ResourceType_WorkCenter:
                                        App.ServiceManager.UIFactory.NewCFL_WorkCenter(null, null, code, description, null, null);
                                        break;
                                    default:
                                        App.ShowBlueText(L.SelectResourceType);
                                        break;
                                }
                                break;

                            case UID_BTCOSTAMOUNTS:
                                // When the selection is not exactly one row, this returns the
                                // enum's default value, which reaches the default branch unless
                                // that value is WorkCenter.
                                var rt = GetSelectedResourceType();
                                switch (rt)
                                {
                                    case BxPPSDataSet.VVOperationResourceTypeEnum.ResourceType_WorkCenter:
                                        App.ServiceManager.UIFactory.NewFrm_MaCCCostAmountsOfResourceFeature(code, this);
                                        break;
                                    default:
                                        App.ShowBlueText(L.CostAmountsAreSupportedOnlyForWorkCenters);
                                        break;
                                }
                                break;
                        }
                    }
                }
            }
        }

        protected BxPPSDataSet.VVOperationResourceTypeEnum GetSelectedResourceType()
        {
            // GetLength(0) on a one-dimensional array equals its length. With zero or several
            // selected rows, the default enum value is returned instead of reading the grid.
            int[] selectedRows = myGrid.GetSelectedRows();
            if (selectedRows.GetLength(0) != 1)
                return default(BxPPSDataSet.VVOperationResourceTypeEnum);
            else
                return BxPPSDataSet.VVOperationResourceType.ToEnum(myGrid.GetValueInt(BxPPSDataSet.Me.ResourceFeature.ResourceTypeColumn, selectedRows[0]));
        }

        protected override void AfterLoadCompleted()
        {
            base.AfterLoadCompleted();

            // Hidden when multi-dimension allocation is off, which matches the constructor
            // choosing the work center features title in that case.
            this.myResourceTypeColumn.Visible = App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation;

            if (!BxCoreUtility.IsEmpty(myFeatureCodeToSelect))
            {
                int selectedRow = -1;
                // A linear scan stops at the first row whose code matches exactly. Case and
                // whitespace are not normalised.
                for (int i = 0; i < myGrid.RowCount; i++)
                {
                    string code = myGrid.GetValueString(BxPPSDataSet.Me.ResourceFeature.CodeColumn, i);
                    if (code == myFeatureCodeToSelect)
                    {
                        selectedRow = i;
                        break;
                    }
                }

                // Clicking the row header selects the row, as if the user had chosen it. If no row
                // matched, nothing happens.
                if (selectedRow >= 0)
                    myGrid.FindColumn("RowsHeader").Click(selectedRow, false);
            }
        }

        #endregion Form events
        #region Form batch events handlers: abstract members which must be implemented

        protected override void OnCreateGridColumns()
        {
            base.OnCreateGridColumns();

            // Added after the base columns, with no linked-object arrow. ComboDisplayDescription
            // makes the combo show the value's description rather than its stored number.
            myResourceTypeColumn = myGrid.AddColumnForDataColumn(this.Table.ResourceTypeColumn, SAPbouiCOM.BoLinkedObject.lf_None);
            myResourceTypeColumn.ComboDisplayDescription = true;
        }

        protected override void OnRowAddedToGrid(SBODataTableDA dt, System.Data.DataRow row, int index)
        {
            base.OnRowAddedToGrid(dt, row, index);

            // The raw cell value goes through a string and is then parsed as an int, so DBNull and
            // numeric strings both take the same path before they are written to the grid's data
            // table.
            dt.SetValueInt(index, row.Table.Columns[this.Table.ResourceTypeColumn.ColumnName], BxCoreUtility.IntParse(BxCoreUtility.ToString(row[this.Table.ResourceTypeColumn.ColumnName])));
        }

        protected override void OnAppendRow(int rowCount)
        {
            base.OnAppendRow(rowCount);

            // The appended row is the last one, at index rowCount - 1. For example, after
            // appending to a grid of two rows, rowCount is 3 and row 2 is defaulted to WorkCenter.
            this.myGrid.SetValueInt(myResourceTypeColumn.UniqueID, rowCount - 1, BxPPSDataSet.VVOperationResourceType.ToInt(BxPPSDataSet.VVOperationResourceTypeEnum.ResourceType_WorkCenter));
        }

        protected override DataTable OnQueryDataTable()
        {
            return App.BLLModulesManager.GetBLLModule().ResourceFeaturesQuery(App.DBConnectionParams, null, null, 0);
        }

        /// <summary>
        /// An empty code always blocks deletion. Only work center references are checked here;
        /// OnUpdateDB checks four more kinds of reference at save time.
        /// </summary>
        protected override bool OnCanDeleteRow(string code, out string reason)
        {
            reason = "";

            if (!BxCoreUtility.IsEmpty(code))
            {
                var workCenters = App.BLLModulesManager.GetMasterDataBLLModule().WorkCentersQueryForFeature(App.DBConnectionParams, code, false);
                if (workCenters != null && workCenters.Count > 0)
                {
                    reason = L.FeatureCodeCouldNotBeRemovedIsReferencedByOneOrMoreResourcesFormat(code);
                    return false;
                }
            }
            else
            {
                reason = L.PleaseSelectARow;
                return false;
            }

            return true;
        }

        protected override DataTable DataTableFactory()
        {
            return BxPPSDataSet.Me.NewResourceFeatureDataTable();
        }

        protected override void OnFillRowToAddOrUpdate(System.Data.DataRow row, int rowNum)
        {
            BxPPSDataSet.ResourceFeatureRow rowToAdd = row as BxPPSDataSet.ResourceFeatureRow;
            // The resource type comes from the grid combo column for this row, converted from its
            // stored int.
            rowToAdd.ResourceType = BxPPSDataSet.VVOperationResourceType.ToEnum(myGrid.GetValueInt(myResourceTypeColumn.UniqueID, rowNum));

            // When the code already exists in the database, the stored FeatureLimitExt replaces
            // whatever the row held. New codes keep their own value.
            var rowDB = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceFeatureGetByCode(App.DBConnectionParams, rowToAdd.Code);
            if (rowDB != null)
            {
                rowToAdd.FeatureLimitExt = rowDB.FeatureLimitExt;
            }
        }

        protected override void OnUpdateDB(DataTable rowsToAddOrUpdate, DataTable rowsToDelete)
        {
            // Rows are sorted into these tables. Only the first two are sent to
            // ResourcesFeaturesUpdate, so anything left out of them is not written.
            BxPPSDataSet.ResourceFeatureDataTable rowsToReallyDelete = BxPPSDataSet.Me.NewResourceFeatureDataTable();
            BxPPSDataSet.ResourceFeatureDataTable rowsToReallyAddOrUpdate = BxPPSDataSet.Me.NewResourceFeatureDataTable();
            BxPPSDataSet.ResourceFeatureDataTable rowsToBeRolledBack = BxPPSDataSet.Me.NewResourceFeatureDataTable();

            // Each list collects codes separated by ", ", and the trailing two characters are
            // trimmed when the message is built.
            string rowsToRollbackCodesList = "";
            string usedByWorkCentersCodes = "";
            string usedByConstraintsCodes = "";
            string usedByResourcesCodes = "";
            string usedByToolsCodes = "";
            string usedByManufacturingOperationsCodes = "";

            // Each deleted feature is checked against five kinds of reference. Any hit keeps it
            // out of the delete. The usedBy lists build up across all blocked codes, so the
            // message does not pair each blocking code with its feature.
            foreach (BxPPSDataSet.ResourceFeatureRow toDelete in rowsToDelete as BxPPSDataSet.ResourceFeatureDataTable)
            {
                bool blockingFoundForThiscode = false;

                var workCenters = App.BLLModulesManager.GetMasterDataBLLModule().WorkCentersQueryForFeature(App.DBConnectionParams, toDelete.Code, false);
                if (workCenters != null && workCenters.Count > 0)
                {
                    foreach (BxPPSDataSet.WorkCenterRow wc in workCenters)
                        usedByWorkCentersCodes += wc.Code + ", ";
                    blockingFoundForThiscode = true;
                }

                BxPPSDataSet.OperationResourceRequirementsDataTable blockingOprOfres =
                    App.BLLModulesManager.GetMasterDataBLLModule().OperationResourceRequirementsQueryForResourceFeature(App.DBConnectionParams, toDelete.Code);
                if (blockingOprOfres != null && blockingOprOfres.Count > 0)
                {
                    foreach (BxPPSDataSet.OperationResourceRequirementsRow wc in blockingOprOfres)
                        usedByManufacturingOperationsCodes += wc.OperationCode + ", ";
                    blockingFoundForThiscode = true;
                }

                var constraints = App.BLLModulesManager.GetMasterDataBLLModule().ConstraintsQueryForFeature(App.DBConnectionParams, toDelete.Code, false);
                if (constraints != null && constraints.Count > 0)
                {
                    foreach (BxPPSDataSet.ConstraintRow con in constraints)
                        usedByConstraintsCodes += con.Code + ", ";
                    blockingFoundForThiscode = true;
                }

                var employees = App.BLLModulesManager.GetMasterDataBLLModule().EmployeesQueryForFeature(App.DBConnectionParams, toDelete.Code, false);
                if (employees != null && employees.Count > 0)
                {
                    foreach (BxPPSDataSet.EmpResourceRow emp in employees)
                        usedByResourcesCodes += emp.Code + ", ";
                    blockingFoundForThiscode = true;
                }

                var tools = App.BLLModulesManager.GetMasterDataBLLModule().ToolsQueryForFeature(App.DBConnectionParams, toDelete.Code, false);
                if (tools != null && tools.Count > 0)
                {
                    foreach (BxPPSDataSet.ToolRow tool in tools)
                        usedByToolsCodes += tool.Code + ", ";
                    blockingFoundForThiscode = true;
                }

                // One feature can add codes to several usedBy lists but appears in the rollback
                // list once.
                if (blockingFoundForThiscode)
                    rowsToRollbackCodesList += toDelete.Code + ", ";
                else
                    rowsToReallyDelete.ImportRow(toDelete);
            }

            // Plain edits pass straight through. A change of resource type on an existing feature
            // is refused if work centers, constraints, employees or tools reference it; operation
            // requirements are not checked for this case.
            foreach (BxPPSDataSet.ResourceFeatureRow toAddOrUpdate in rowsToAddOrUpdate as BxPPSDataSet.ResourceFeatureDataTable)
            {
                var existing = App.BLLModulesManager.GetMasterDataBLLModule().ResourceFeatureGetByCode(App.DBConnectionParams, toAddOrUpdate.Code);
                // IsEmpty on the fetched row counts as not existing, so new codes always go to
                // rowsToReallyAddOrUpdate.
                if (!BxCoreUtility.IsEmpty(existing) && existing.ResourceType != toAddOrUpdate.ResourceType)
                {
                    if (App.BLLModulesManager.GetMasterDataBLLModule().WorkCentersQueryForFeature(App.DBConnectionParams, toAddOrUpdate.Code, false).Count > 0 ||
                        App.BLLModulesManager.GetMasterDataBLLModule().ConstraintsQueryForFeature(App.DBConnectionParams, toAddOrUpdate.Code, false).Count > 0 ||
                        App.BLLModulesManager.GetMasterDataBLLModule().EmployeesQueryForFeature(App.DBConnectionParams, toAddOrUpdate.Code, false).Count > 0 ||
                        App.BLLModulesManager.GetMasterDataBLLModule().ToolsQueryForFeature(App.DBConnectionParams, toAddOrUpdate.Code, false).Count > 0)
                        rowsToBeRolledBack.ImportRow(toAddOrUpdate);
                    else
                        rowsToReallyAddOrUpdate.ImportRow(toAddOrUpdate);
                }
                else
                {
                    rowsToReallyAddOrUpdate.ImportRow(toAddOrUpdate);
                }
            }

            //update the resource feature
            App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceFeaturesUpdate(App.DBConnectionParams, rowsToReallyAddOrUpdate, rowsToReallyDelete);

            // A message is shown only when a deletion was blocked. Type changes that are held back
            // produce no message here.
            if (!string.IsNullOrEmpty(rowsToRollbackCodesList))
            {
                // Substring drops the trailing separator. For example, "F1, F2, " (length 8)
                // becomes "F1, F2".
                string blue
                  = L.TheFollowingFeaturesHaveNotBeenDeletedFormat(rowsToRollbackCodesList.Substring(0, rowsToRollbackCodesList.Length - 2));
                if (!string.IsNullOrEmpty(usedByConstraintsCodes))
                    blue += "\r\n" + L.BlockingConstraintsFormat(usedByConstraintsCodes.Substring(0, usedByConstraintsCodes.Length - 2));
                if (!string.IsNullOrEmpty(usedByResourcesCodes))
                    blue += "\r\n" + L.BlockingEmployeesFormat(usedByResourcesCodes.Substring(0, usedByResourcesCodes.Length - 2));
                if (!string.IsNullOrEmpty(usedByManufacturingOperationsCodes))
                    blue += "\r\n" + L.BlockingManufOpersFormat(usedByManufacturingOperationsCodes.Substring(0, usedByManufacturingOperationsCodes.Length - 2));
                if (!string.IsNullOrEmpty(usedByToolsCodes))
                    blue += "\r\n" + L.BlockingToolsFormat(usedByToolsCodes.Substring(0, usedByToolsCodes.Length - 2));
                if (!string.IsNullOrEmpty(usedByWorkCentersCodes))
                    blue += "\r\n" + L.BlockingWorkCentersFormat(usedByWorkCentersCodes.Substring(0, usedByWorkCentersCodes.Length - 2));
                App.MessageBox(blue);
            }

            // Called after every save, whether or not any deletion or type change was held back.
            RefreshTable();
        }

        protected override DataRow OnRowGetByCode(string code)
        {
            // Looks the code up through GetBLLModule, while the save path uses the master data and
            // manufacturing resource management modules for the same lookup.
            return App.BLLModulesManager.GetBLLModule().ResourceFeatureGetByCode(App.DBConnectionParams, code);
        }

        #endregion Form batch events handlers
        #region Other forms event handlers
        protected override string GridUID()
        {
            // Item UID of the grid. Event handlers compare against it through myGrid.UniqueID.
            return "9ResFet";
        }
        #endregion Other forms event handlers
    }
}
