/*
 * Shared base for editable grids of operation parameters. Each subclass supplies the DataTable and
 * its data columns, and this class builds the same set of grid columns over them. The type column
 * is a combo filled from the operation parameter types, and choosing a type copies that type's
 * default value, limits and valid values into the row. After item presses, a blank row is appended
 * once the last row has a name, and rows without code or name are left out on save. On save, a row
 * with no code gets a fresh number from the sequence service, which is also recorded in
 * myCreatedRows.
 */
using System.Collections.Generic;
using System.Data;
using ValmeTor.BusinessServiceFramework;
using BxLib;
using BxLibCore;
using ValmeTor.UISupport;

using SAPbouiCOM;
using BxPPSDataSets;
using DataColumn = System.Data.DataColumn;
using DataTable = System.Data.DataTable;

namespace ValmeTor.BxPPSForms
{
    public abstract class Grd_OperationParametersBase : BxPPSGridDA
    {
        protected BxGridColumn myCodeColumn;
        protected BxGridColumn myNameColumn;
        protected BxGridColumn myNumberColumn;
        protected BxGridColumn myTypeColumn;
        protected BxGridColumn myValidValuesColumn;
        protected BxGridColumn myDefaultValueColumn;
        protected BxGridColumn myPDCStateColumn;
        protected BxGridColumn myPDCStateMandatoryColumn;
        protected BxGridColumn myQualityAssuranceColumn;
        protected BxGridColumn myQualityAssuranceMandatoryColumn;
        protected BxGridColumn myMinimumValueColumn;
        protected BxGridColumn myMaximumValueColumn;
        protected List<string> myCreatedRows;
        protected List<string> myDeletedRows;

        #region DataTable definition

        /// <summary>
        /// Subclasses return the table and the columns the grid binds to. InitializeComponent and
        /// OnLoadCompleted read them, so they must be ready before those run.
        /// </summary>
        protected abstract DataTable myParametersDataTable { get; }
        protected abstract DataColumn myCodeDataColumn { get; }
        protected abstract DataColumn myNameDataColumn { get; }
        protected abstract DataColumn myNumberDataColumn { get; }
        protected abstract DataColumn myTypeDataColumn { get; }
        protected abstract DataColumn myValidValuesDataColumn { get; }
        protected abstract DataColumn myDefaultValueDataColumn { get; }
        protected abstract DataColumn myPDCStateDataColumn { get; }
        protected abstract DataColumn myPDCStateMandatoryDataColumn { get; }
        protected abstract DataColumn myQualityAssuranceDataColumn { get; }
        protected abstract DataColumn myQualityAssuranceMandatoryDataColumn { get; }
        protected abstract DataColumn myMinimumValueDataColumn { get; }
        protected abstract DataColumn myMaximumValueDataColumn { get; }
        #endregion

        /// <summary>
        /// Narrows App to ValmeTor for access to its BLL modules.
        /// </summary>
        protected new ValmeTor App { get { return base.App; } }

        public Grd_OperationParametersBase(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, string uid, int rows, bool systemGrid, object instanceParam)
            : base(app, parent, layoutConditions, uid, rows, systemGrid, instanceParam)
        {
        }

        /// <summary>
        /// Columns are created in a fixed order from the subclass's data columns. The type combo
        /// lists every type returned by OperationParameterTypesQueryAll, mapped Code to Name.
        /// DisableSomeFields runs before base.InitializeComponent.
        /// </summary>
        public override void InitializeComponent()
        {
            myCodeColumn = this.AddColumnForDataColumn(myCodeDataColumn, BoLinkedObject.lf_None);
            myNameColumn = this.AddColumnForDataColumn(myNameDataColumn, BoLinkedObject.lf_None);
            myNumberColumn = this.AddColumnForDataColumn(myNumberDataColumn, BoLinkedObject.lf_None);
            myTypeColumn = this.AddColumnForDataColumn(myTypeDataColumn, BoLinkedObject.lf_None);
            myTypeColumn.ComboDisplayDescription = true;
            myTypeColumn.ComboNoTranslation = true;
            BxValidValues _validValues = new BxValidValues();
            BxPPSDataSet.OperationParameterTypesDataTable operationParameterTypes = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().OperationParameterTypesQueryAll(App.DBConnectionParams);
            foreach (BxPPSDataSet.OperationParameterTypesRow operationParameterType in operationParameterTypes)
            {
                _validValues.Add(operationParameterType.Code, operationParameterType.Name);
            }
            myTypeColumn.ValidValues = _validValues;
            myValidValuesColumn = this.AddColumnForDataColumn(myValidValuesDataColumn, BoLinkedObject.lf_None);
            myDefaultValueColumn = this.AddColumnForDataColumn(myDefaultValueDataColumn, BoLinkedObject.lf_None);
            myPDCStateColumn = this.AddColumnForDataColumn(myPDCStateDataColumn, BoLinkedObject.lf_None); ;
            myPDCStateMandatoryColumn = this.AddColumnForDataColumn(myPDCStateMandatoryDataColumn, BoLinkedObject.lf_None);
            myQualityAssuranceColumn = this.AddColumnForDataColumn(myQualityAssuranceDataColumn, BoLinkedObject.lf_None);
            myQualityAssuranceMandatoryColumn = this.AddColumnForDataColumn(myQualityAssuranceMandatoryDataColumn, BoLinkedObject.lf_None);
            myMinimumValueColumn = this.AddColumnForDataColumn(myMinimumValueDataColumn, BoLinkedObject.lf_None);
            myMaximumValueColumn = this.AddColumnForDataColumn(myMaximumValueDataColumn, BoLinkedObject.lf_None);

            DisableSomeFields();
            base.InitializeComponent();
        }

        public override void OnLoadCompleted(BxFormUI form)
        {
            base.OnLoadCompleted(form);
            // The column mappings are computed against the subclass table once the form has
            // loaded.
            CalculateDataColumnMappings(myParametersDataTable);
        }



        /// <summary>
        /// Locks and hides the code column, which is filled automatically on save. Overrides can
        /// lock further columns.
        /// </summary>
        public virtual void DisableSomeFields()
        {
            myCodeColumn.Editable = false;
            myCodeColumn.Visible = false; // User doesn't need it
        }

        /// <summary>
        /// A negative row offset counts as not filled.
        /// </summary>
        protected bool CheckNameFieldFilled(int rowOfs)
        {
            if (rowOfs >= 0)
            {
                string operationName = this.GetValueString(myNameDataColumn, rowOfs);
                return !BxCoreUtility.IsEmpty(operationName);
            }
            return false;
        }

        public void AppendRowIfNeeded()
        {
            // With no rows, a first row is always appended. Otherwise a row is added only when the
            // last row already has a name, so unnamed rows do not pile up at the end.
            if (RowCount > 0)
            {
                if (!CheckNameFieldFilled(RowCount - 1))
                    return;
            }

            AppendRows(1);
        }

        protected override void OnSaveRowToDataTable(DataTable table, DataRow row, int i)
        {
            // Clears IsDeleted for the three known parameter row types before the custom fields
            // are set. Other row types skip this step.
            if (row is BxPPSDataSet.ManufacturingOperationParametersRow)
                (row as BxPPSDataSet.ManufacturingOperationParametersRow).IsDeleted = false;
            else if (row is BxPPSDataSet.ProductTreeOperationParametersRow)
                (row as BxPPSDataSet.ProductTreeOperationParametersRow).IsDeleted = false;
            else if (row is BxPPSDataSet.ProductionOrderOperationParametersRow)
                (row as BxPPSDataSet.ProductionOrderOperationParametersRow).IsDeleted = false;

            SetCustomFieldsOnSave(row);
            base.OnSaveRowToDataTable(table, row, i);
        }

        protected override bool CanSaveFilledRowToDataTable(DataRow row, int i)
        {
            BxIDataRow idataRow = row as BxIDataRow;
            string operationName = this.GetValueString(myNameDataColumn, i);

            // A row with neither a code nor a name, such as an empty trailing row, is not saved.
            if (BxCoreUtility.IsEmpty(idataRow.Code) && BxCoreUtility.IsEmpty(operationName))
                return false;

            return base.CanSaveFilledRowToDataTable(row, i);
        }

        protected virtual void SetCustomFieldsOnSave(DataRow row)
        {
            BxIDataRow idataRow = row as BxIDataRow;
            // Name mirrors Code. When Code is empty, both take the next sequence number, and the
            // new code is added to myCreatedRows.
            idataRow.Name = idataRow.Code;

            if (BxCoreUtility.IsEmpty(idataRow.Code))
            {
                idataRow.Code = idataRow.Name = App.BLLModulesManager.GetSequenceService().GetNextNumber();
                myCreatedRows.Add(idataRow.Code);
            }
        }

        protected override void OnRowsAppended(int rowsAppended)
        {
            base.OnRowsAppended(rowsAppended);
            int rowCount = RowCount;
            // The appended rows are the last ones. For example, with RowCount 5 after appending 2,
            // defaults go to rows 4 and 3.
            for (int i = 1; i <= rowsAppended; i++)
            {
                this.SetRowDefaultValues(rowCount - i);
            }
        }

        /// <summary>
        /// Sets only the PDC-state-mandatory flag and both quality-assurance flags to false.
        /// PDCState itself is left unset.
        /// </summary>
        protected virtual void SetRowDefaultValues(int row)
        {
            this.SetValueBool(myPDCStateMandatoryDataColumn, row, false);
            this.SetValueBool(myQualityAssuranceDataColumn, row, false);
            this.SetValueBool(myQualityAssuranceMandatoryDataColumn, row, false);
        }

        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            // The check runs after the press is handled, before the base handler is called.
            if (!eventData.BeforeAction)
                AppendRowIfNeeded();

            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
        }

        public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_Validate(eventData, bubbleEvent);
            // Type defaults are applied after the new type value is committed. A type code with no
            // matching row leaves the row untouched.
            if (!eventData.BeforeAction)
            {
                if (eventData.ColUID == myTypeColumn.UniqueID)
                {
                    BxPPSDataSet.OperationParameterTypesRow typeRow = App.BLLModulesManager.GetMasterDataBLLModule().OperationParameterTypeGetByKey(App.DBConnectionParams, GetValueString(myTypeDataColumn, eventData.Row));
                    if (typeRow != null)
                    {
                        try
                        {
                            this.ContainerForm.Freeze();
                            // The flag is switched on only for these four writes and switched off
                            // again afterwards.
                            SetOnlyNonEmptyValuesWithSetValue = true;
                            SetValueString(myDefaultValueDataColumn, eventData.Row, typeRow.DefaultValueDefault);
                            SetValueDecimal(myMaximumValueDataColumn, eventData.Row, typeRow.MaximumValueDefault);
                            SetValueDecimal(myMinimumValueDataColumn, eventData.Row, typeRow.MinimumValueDefault);
                            SetValueString(myValidValuesDataColumn, eventData.Row, typeRow.ValidValues);
                            SetOnlyNonEmptyValuesWithSetValue = false;
                        }
                        finally
                        {
                            this.ContainerForm.UnFreeze();
                        }
                    }
                }
            }
        }
    }
}
