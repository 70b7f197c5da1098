/*
 * An abstract, editable grid that lists the features assigned to one resource. Each row has hidden
 * code and name columns, a linked feature code with choose-from-list lookup, a read-only
 * translated name, an active flag and three time scales. Derived classes supply the feature table,
 * the resource type, the per-resource query and a factory for empty tables. Loading queries the
 * resource's rows, fills in translated names and then reads user-defined field data for each row.
 * Saving goes through CreateTableForAddOrUpdate, which records the resource code that
 * OnSaveRowToDataTable writes onto every saved row, while a blank trailing row with defaults is
 * kept for entry.
 */
using System;
using System.Collections.Generic;
using BxLib;
using BxLibCore;
using System.Data;
using BxPPSDataSets;

namespace ValmeTor.BxPPSForms
{
    public abstract class Grd_ResourceAndFeatureBase : UISupport.BxPPSGridDA, BxIChooseFromListClient
    {
        /// <summary>
        /// This UID is passed to the base constructor as the grid's UID and is matched against
        /// choose-from-list contexts and validation events to recognise this grid.
        /// </summary>
        public const string UID_GrdResourceFeatures = "9MWCFE"; 

        /// <summary>
        /// CreateTableForAddOrUpdate sets this before it saves rows, and OnSaveRowToDataTable
        /// copies it into each row's Resource, so it must be set before any row is saved.
        /// </summary>
        protected string myResourceCodeBeingAddedOrUpdated;

        protected abstract BxPPSDataSet.IResourceFeatureDataTable ResourceFeatureTable { get; }

        protected abstract BxPPSDataSet.VVOperationResourceTypeEnum ResourceType { get; }

        protected abstract DataColumn ResourceFeatureTableCodeColumn { get; }

        protected abstract BxPPSDataSet.IResourceFeatureDataTable GetNewResourceFeaturesDataTable();

        public abstract BxPPSDataSet.IResourceFeatureDataTable ResourceFeaturesQuery(string resourceCode);

        public abstract BxPPSDataSet.IResourceRow GetFirstResourceForFeature(string featureCode);

        protected override bool UseUDF
        {
            get { return true; }
        }

        protected override DataTable UDFDataTable
        {
            get
            {
                // The double cast goes through object because the feature table interface is not
                // statically a DataTable; it throws at runtime if the implementation is not one.
                return (DataTable)(object)ResourceFeatureTable;
            }
        }

        protected override DataColumn UDFPrimaryKeyDataColumn
        {
            get
            {
                return ResourceFeatureTableCodeColumn;
            }
        }

        public Grd_ResourceAndFeatureBase(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows)
            : base(app, parent, layoutConditions, UID_GrdResourceFeatures, rows, false, null)
        {
        }

        /// <summary>
        /// Code and Name are loaded but hidden so edited and deleted rows can still be matched to
        /// database rows. The feature column links to the Items object and raises choose-from-list
        /// events. The base initialisation runs only after all columns are added.
        /// </summary>
        public override void InitializeComponent()
        {
            Editable = true;

            AddColumnForDataColumn(ResourceFeatureTable.CodeColumn).Visible = false;
            AddColumnForDataColumn(ResourceFeatureTable.NameColumn).Visible = false;

            BxGridColumn gc_feature = AddColumnForDataColumn(ResourceFeatureTable.FeatureColumn, SAPbouiCOM.BoLinkedObject.lf_Items);
            gc_feature.TriggerCFLEvents = true;

            AddColumnForDataColumn(ResourceFeatureTable.FeatureNameTransColumn).Editable = false;
            AddColumnForDataColumn(ResourceFeatureTable.IsActiveColumn);
            AddColumnForDataColumn(ResourceFeatureTable.SetupTimeScaleColumn);
            AddColumnForDataColumn(ResourceFeatureTable.JobTimeScaleColumn);
            AddColumnForDataColumn(ResourceFeatureTable.TeardownTimeScaleColumn);

            base.InitializeComponent();
        }

        #region Event Handling
        public override void ItemEvent_DoubleClick(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_DoubleClick(eventData, bubbleEvent);
            if (eventData.BeforeAction == true)
            {
                // A double click on the row header is cancelled before the default handling runs.
                if (eventData.ColUID == "RowsHeader") bubbleEvent.Value = false;
            }
        }

        public override void ItemEvent_MatrixLinkPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_MatrixLinkPressed(eventData, bubbleEvent);

            if (eventData.BeforeAction == true)
            {
                if (eventData.Row >= 0)
                {
                    // Only the feature column opens the feature form, and the event is suppressed
                    // even when the code is empty, so the default link action never runs for this
                    // column.
                    if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(ResourceFeatureTable.FeatureColumn))
                    {
                        string resourceFeatureCode = GetValueString(ResourceFeatureTable.FeatureColumn, eventData.Row);
                        if (!BxCoreUtility.IsEmpty(resourceFeatureCode))
                        {
                            App.ServiceManager.UIFactory.NewFrm_ResourceFeature(resourceFeatureCode);
                        }
                        bubbleEvent.Value = false;
                    }
                }
            }
        }

        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            // After a press that is not on a particular row, the grid makes sure a blank entry row
            // exists.
            if (eventData.BeforeAction == false && eventData.Row == -1)
                AppendRowIfNeeded();
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
        }
        #endregion

        #region Data Table Operations
        public override void OnLoadCompleted(BxFormUI form)
        {
            base.OnLoadCompleted(form);

            // Column mappings are computed only after the form has loaded, based on the feature
            // table's columns.
            CalculateDataColumnMappings((DataTable)(object)ResourceFeatureTable);
        }

        /// <summary>
        /// Without forceAdd, rows are saved as new or edited according to their hidden code. With
        /// forceAdd, every saved row gets a fresh sequence value as both Code and Name and is
        /// marked as added, so none of them replaces an existing database row.
        /// </summary>
        public virtual BxPPSDataSet.IResourceFeatureDataTable CreateTableForAddOrUpdate(string resourceCode, bool forceAdd)
        {
            BxPPSDataSet.IResourceFeatureDataTable result = GetNewResourceFeaturesDataTable();
            myResourceCodeBeingAddedOrUpdated = resourceCode;
            this.SaveToDataTableNew((DataTable)(object)result, false);
            if (forceAdd)
            {
                foreach (BxPPSDataSet.IResourceFeatureRow resourceFeatureRow in result.Rows)
                {
                    resourceFeatureRow.Code = resourceFeatureRow.Name = App.ServiceManager.GetNextSequence();
                    BxCoreUtility.SetRowStateAddedOrModified((DataRow)(object)resourceFeatureRow, false);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the database rows for the resource minus those still shown in the grid, which
        /// leaves only the rows removed in the UI. For example, if the database holds A, B and C
        /// and the grid still shows A and C, the result holds B. Grid rows with an empty code
        /// (unsaved) or an empty feature (blank) are ignored.
        /// </summary>
        public virtual BxPPSDataSet.IResourceFeatureDataTable CreateTableForDelete(string resourceCode)
        {
            BxPPSDataSet.IResourceFeatureDataTable resourceFeatures = ResourceFeaturesQuery(resourceCode);
            BxDictionary<string, BxPPSDataSet.IResourceFeatureRow> dict = new BxDictionary<string, BxPPSDataSet.IResourceFeatureRow>();
            foreach (BxPPSDataSet.IResourceFeatureRow resourceFeatureRow in resourceFeatures.Rows)
            {
                dict.Add(resourceFeatureRow.Code, resourceFeatureRow);
            }

            for (int i = 0; i < RowCount; i++)
            {
                string code = GetValueString(resourceFeatures.CodeColumn, i);
                if (!IsEmpty(code)) //skip new rows
                { //skip empty rows
                    if (!IsEmpty(GetValueString(resourceFeatures.FeatureColumn, i)))
                    {
                        if (dict.ContainsKey(code)) resourceFeatures.Rows.Remove((DataRow)(object)dict[code]);
                    }
                }
            }

            return resourceFeatures;
        }

        /// <summary>
        /// Distinct feature codes are collected so the translated names can be fetched in one query
        /// and matched by feature code. A row with no match keeps its queried FeatureNameTrans.
        /// User-defined field data is read per grid index only after the rows are in the grid.
        /// </summary>
        public virtual void LoadDataForResourceCode(string resourceCode)
        {
            BxPPSDataSet.IResourceFeatureDataTable result = null;
            result = ResourceFeaturesQuery(resourceCode);

            List<string> featureCodes = new List<string>();
            foreach (BxPPSDataSet.IResourceFeatureRow row in result.Rows) if (!featureCodes.Contains(row.Feature)) featureCodes.Add(row.Feature);

            BxPPSDataSet.ResourceFeatureDataTable translatedNames = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceFeaturesQueryForFeatureList(App.DBConnectionParams, featureCodes, 0);

            foreach (BxPPSDataSet.IResourceFeatureRow row in result.Rows)
            {
                BxPPSDataSet.ResourceFeatureRow rfr = translatedNames.FindRowByCode(row.Feature);
                if (rfr != null) row.FeatureNameTrans = rfr.Name;
            }

            LoadFromDataTableNew((DataTable)(object)result, true);

            for (int i = 0; i < RowCount; i++)
            {
                LoadUDFDataFromDatabase(i);
            }
        }

        public void ClearAll()
        {
            Empty();
        }

        /// <summary>
        /// A row is appended only when the grid is empty or its last row has a feature code, so at
        /// most one blank row is added. The new row defaults to active with all three scales at
        /// 1.0. The form is unfrozen in finally, so a failed set does not leave it frozen.
        /// </summary>
        public void AppendRowIfNeeded()
        {
            if (!LastRowIsEmpty())
            {
                try
                {
                    ContainerForm.Freeze();
                    AppendRows(1);
                    SetValueBool(ResourceFeatureTable.IsActiveColumn, RowCount - 1, true);
                    SetValueDecimal(ResourceFeatureTable.JobTimeScaleColumn, RowCount - 1, 1.0m);
                    SetValueDecimal(ResourceFeatureTable.SetupTimeScaleColumn, RowCount - 1, 1.0m);
                    SetValueDecimal(ResourceFeatureTable.TeardownTimeScaleColumn, RowCount - 1, 1.0m);
                }
                finally
                {
                    ContainerForm.UnFreeze();
                }
            }
        }

        /// <summary>
        /// An empty grid counts as not empty here, so AppendRowIfNeeded still adds the first row.
        /// Only the feature code decides emptiness, so default scale values do not matter.
        /// </summary>
        public bool LastRowIsEmpty()
        {
            if (RowCount == 0) return false;
            SBODataTableDA data = GetDataTableData();
            if (!BxCoreUtility.IsEmpty(data.GetValueString(RowCount - 1, ResourceFeatureTable.FeatureColumn))) return false; //last row is not empty
            return true;
        }

        /// <summary>
        /// Removes blank trailing rows one at a time and stops once a row with a feature remains or
        /// the grid is empty.
        /// </summary>
        public void DeleteNotNeededRows()
        {
            while (LastRowIsEmpty())
                DeleteRow(RowCount - 1);
        }

        #endregion

        #region CFL
        /// <summary>
        /// If the feature text is empty, a tab opens the lookup popup and any other trigger clears
        /// the row through OnFeatureCodeDeleted. If the text is not empty, the code is looked up,
        /// and an unknown code or a feature of a different resource type opens the popup. Otherwise
        /// the translated name is set directly. The base handler always runs afterwards with the
        /// possibly changed flags.
        /// </summary>
        public override void OnChooseFromListBeingTriggered(string columnID, int row, bool tabPressedBefore, bool controlPressedWithTab, ref string currentText, ref bool doCFLPopupForm)
        {
            if (columnID == BxCoreUtility.GetNormalizedColumnName(ResourceFeatureTable.FeatureColumn))
            {
                if (IsEmpty(currentText))
                {
                    if (tabPressedBefore)
                        doCFLPopupForm = true;
                    else
                        OnFeatureCodeDeleted(row);
                }
                else
                {
                    BxPPSDataSet.ResourceFeatureRow row_rf = App.BLLModulesManager.GetBLLModule().ResourceFeatureGetByCode(App.DBConnectionParams, currentText);
                    // The null check comes first, so an unknown code never reaches the
                    // ResourceType access.
                    if (row_rf == null || row_rf.ResourceType != ResourceType)
                    {
                        doCFLPopupForm = true;
                    }
                    if(!doCFLPopupForm)
                        OnFeatureCodeChanged(row_rf, row);
                }
            }
            base.OnChooseFromListBeingTriggered(columnID, row, tabPressedBefore, controlPressedWithTab, ref currentText, ref doCFLPopupForm);
        }

        public override void OnChooseFromListFormRequested(string columnID, int row, string currentValue)
        {
            // The lookup is limited to this grid's resource type and tagged with the grid UID and
            // row, which is how OnCFLElementsPicked routes the pick back to the right cell.
            if (columnID == BxCoreUtility.GetNormalizedColumnName(ResourceFeatureTable.FeatureColumn))
                App.ServiceManager.UIFactory.NewCFL_ResourceFeature(this as BxIChooseFromListClient,
                    BxCoreUtility.GetNormalizedColumnName(ResourceFeatureTable.FeatureColumn),
                    ResourceType,
                    currentValue,
                     null,
                    UID_GrdResourceFeatures,
                    row, false
                    );
            base.OnChooseFromListFormRequested(columnID, row, currentValue);
        }

        public override void OnCFLElementsPicked(DataTable result, BxCFLContextBase context)
        {
            if (context.MatrixID == UID_GrdResourceFeatures)
            {
                if (context.ItemUID == BxCoreUtility.GetNormalizedColumnName(ResourceFeatureTable.FeatureColumn))
                {

                    // Only the first picked row is used, and its "Code" column becomes the feature
                    // code.
                    if (result != null && result.Rows.Count > 0)
                    {
                        System.Data.DataRow row_r = result.Rows[0];
                        string resFC = row_r["Code"].ToString();
                        SetValueString(ResourceFeatureTable.FeatureColumn, context.MatrixRow, resFC);

                        BxPPSDataSet.ResourceFeatureRow targetRow = App.BLLModulesManager.GetBLLModule().ResourceFeatureGetByCode(App.DBConnectionParams, resFC);

                        OnFeatureCodeChanged(targetRow, context.MatrixRow);
                        // Switching from OK to update mode marks the form as changed so the pick
                        // can be saved.
                        if (ParentForm.FormMode == BxFormMode.fm_OK_MODE) ParentForm.FormMode = BxFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            base.OnCFLElementsPicked(result, context);
        }

        protected void OnFeatureCodeChanged(BxPPSDataSet.ResourceFeatureRow row, int gridRow)
        {
            SetValueString(ResourceFeatureTable.FeatureNameTransColumn, gridRow, row.Name);
        }

        /// <summary>
        /// A cleared feature resets the scales to 0 rather than the default 1.0 and deactivates the
        /// row. CanSaveRowToDataTable skips rows without a feature, so these values are never
        /// written.
        /// </summary>
        protected void OnFeatureCodeDeleted(int gridRow)
        {
            SetValueString(ResourceFeatureTable.FeatureNameTransColumn, gridRow, "");
            SetValueDecimal(ResourceFeatureTable.JobTimeScaleColumn, gridRow, 0.0m);
            SetValueDecimal(ResourceFeatureTable.TeardownTimeScaleColumn, gridRow, 0.0m);
            SetValueDecimal(ResourceFeatureTable.SetupTimeScaleColumn, gridRow, 0.0m);
            SetValueBool(ResourceFeatureTable.IsActiveColumn, gridRow, false);
        }

        #endregion

        #region Save Data

        /// <summary>
        /// Rows without a feature code, including the blank entry row, are left out of the saved
        /// table.
        /// </summary>
        protected override bool CanSaveRowToDataTable(DataTable table, int i)
        {
            if (BxCoreUtility.IsEmpty(GetValueString(ResourceFeatureTable.FeatureColumn, i)))
                return false;

            return base.CanSaveRowToDataTable(table, i);
        }

        /// <summary>
        /// Both the table and the row must implement the feature interfaces, or an exception is
        /// thrown. A row with an empty hidden code is treated as new and gets a sequence value as
        /// Code and Name. Otherwise its stored code and name are kept and it is marked as modified.
        /// The base call also writes user-defined fields, and the row state is set after it.
        /// </summary>
        protected override void OnSaveRowToDataTable(DataTable table, DataRow row, int i)
        {
            if (!((object)table is BxPPSDataSet.IResourceFeatureDataTable))
                throw new Exception("Invalid DataTable Type");
            BxPPSDataSet.IResourceFeatureDataTable t = (BxPPSDataSet.IResourceFeatureDataTable)(object)table;

            if (!((object)row is BxPPSDataSet.IResourceFeatureRow))
                throw new Exception("Invalid DataRow Type");
            BxPPSDataSet.IResourceFeatureRow r = (BxPPSDataSet.IResourceFeatureRow)(object)row;
            bool isEdit = false;

            if (IsEmpty(GetValueString(t.CodeColumn, i))) //new row
            {
                r.Code = App.ServiceManager.GetNextSequence();
                r.Name = r.Code;
            }
            else //old row
            {
                isEdit = true;
                r.Code = GetValueString(t.CodeColumn, i);
                r.Name = GetValueString(t.NameColumn, i);
            }

            r.Resource = myResourceCodeBeingAddedOrUpdated;
            base.OnSaveRowToDataTable(table, row, i); //to save udf too

            BxCoreUtility.SetRowStateAddedOrModified(row, isEdit);
        }

        /// <summary>
        /// Before a feature code is accepted, it is compared with every other row, and each
        /// duplicate shows an error and blocks the change. Scale values that are zero or negative
        /// are rejected. After validation, a blank row is appended if needed.
        /// </summary>
        public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (eventData.BeforeAction && eventData.ItemUID == UID_GrdResourceFeatures && eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(ResourceFeatureTable.FeatureColumn))
            {
                string id = GetValueString(ResourceFeatureTable.FeatureColumn, eventData.Row);

                if (!IsEmpty(id))
                {
                    for (int i = 0; i < RowCount; i++)
                    {
                        if (eventData.Row != i)
                        {
                            if (id == GetValueString(ResourceFeatureTable.FeatureColumn, i))
                            {
                                // The row number in the message is the edited row converted to
                                // one-based, so index 2 is reported as row 3.
                                App.ShowErrorText(BxPPSLocalization.L.FeatureCodeInRowAlreadyExistsFormat(id, eventData.Row + 1));
                                bubbleEvent.Value = false;
                            }
                        }
                    }
                }
            }

            if (eventData.BeforeAction && eventData.ItemUID == UID_GrdResourceFeatures && (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(ResourceFeatureTable.JobTimeScaleColumn) || eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(ResourceFeatureTable.SetupTimeScaleColumn) || eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(ResourceFeatureTable.TeardownTimeScaleColumn)))
            {
                decimal scale = GetValueDecimal(eventData.ColUID, eventData.Row);

                if (scale <= 0)
                {
                    App.ShowErrorText(BxPPSLocalization.L.ValueMustBePositive);
                    bubbleEvent.Value = false;
                }
            }

            if (!eventData.BeforeAction)
                AppendRowIfNeeded();
            base.ItemEvent_Validate(eventData, bubbleEvent);
        }
        /// <summary>
        /// Set only by ValidateRowsForUnlimited and read by callers after it returns.
        /// </summary>
        public bool SwitchedToUnlimited { get; private set; }

        /// <summary>
        /// For each feature, the first resource that uses it is compared with the requested
        /// unlimited flag. If that resource is unlimited and this one is not, an error is shown and
        /// false is returned at once. If this one is unlimited and that resource is not,
        /// SwitchedToUnlimited is set and checking continues. For example, with isUnlimited true
        /// and a feature whose first resource is limited, the method returns true and
        /// SwitchedToUnlimited is true.
        /// </summary>
        public bool ValidateRowsForUnlimited(bool isUnlimited)
        {
            SwitchedToUnlimited = false;
            for (int rowIndex = 0; rowIndex < RowCount; rowIndex++)
            {
                string featureCode = GetValueString(ResourceFeatureTable.FeatureColumn, rowIndex);
                if (!IsEmpty(featureCode))
                {
                    BxPPSDataSet.IResourceRow resourceRow = GetFirstResourceForFeature(featureCode);
                    if (resourceRow != null)
                    {
                        if (resourceRow.IsUnlimited != isUnlimited)
                        {
                            if (resourceRow.IsUnlimited == true)
                            {
                                App.ShowErrorText(BxPPSLocalization.L.FeatureCanOnlyBeAddedToAnUnlimitedResourceFormat(featureCode));
                                return false;
                            }
                            SwitchedToUnlimited = true;
                        }
                    }

                }
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Writes user-defined field data for each grid row by index, the counterpart of the
        /// loading loop in LoadDataForResourceCode.
        /// </summary>
        public virtual void SaveUDFData()
        {
            for (int i = 0; i < RowCount; i++)
            {
                SaveUDFDataToDatabase(i);
            }
        }
    }
}
