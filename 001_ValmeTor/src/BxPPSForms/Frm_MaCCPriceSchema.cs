/*
 * Maintains price schemas, each a code and name with a grid of lines, through find, navigate, add,
 * update, duplicate and remove. Every record shown on the form is copied into a row of a new
 * standalone price-schema table. The record's Added or Modified state is copied onto that row
 * before LoadDataForDataRow fills the fields and grid. Saving goes the other way. Field and grid
 * values are written into a fresh row with its state set, converted to an object list and checked,
 * and only then updated. Clearing installs an empty row so find mode always has a current row to
 * hold search criteria.
 */
using System;
using System.Data;
using System.Windows.Forms;

using BxLib;
using BxLibCore;
using BxPPSLocalization;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using ValmeTor.UISupport;
using BxPPSIBOImplementations;
using BxPPSBLLModules;
using BxPPSBOImplementations;
using MaCCPriceSchemaDataTable = BxPPSDataSets.BxPPSDataSet.MaCCPriceSchemaDataTable;
using MaCCPriceSchemaRow = BxPPSDataSets.BxPPSDataSet.MaCCPriceSchemaRow;
using MaCCPriceSchemaLineRow = BxPPSDataSets.BxPPSDataSet.MaCCPriceSchemaLineRow;
using MaCCPriceSchemaObjectRow = BxPPSDataSets.DataObjects.BxPPSDataObjectSet.MaCCPriceSchemaObjectRow;
using MaCCPriceSchemaObjectList = BxPPSDataSets.DataObjects.BxPPSDataObjectSet.MaCCPriceSchemaObjectList;

namespace ValmeTor.BxPPSForms
{
    public class Frm_MaCCPriceSchema : BxPPSFormDANavigable
    {
        public const string FORM_TYPE_CODE = "BXPMCCPSF";

        protected BxLib.BxLabeledItem                   myCodeItem;
        protected BxLib.BxLabeledItem                   myNameItem;
        protected Grd_MaCCPriceSchemaLines              myLinesGrid;

        public Frm_MaCCPriceSchema(BxLib.BxApplication app, string priceSchemaCode)
            : base(app, FORM_TYPE_CODE, L.MaCCPriceSchema, 800, 400, 2)
        {
            // An empty code opens the form in find mode with blank values; otherwise the given
            // schema is loaded.
            if (BxCoreUtility.IsEmpty(priceSchemaCode))
            {
                FormMode = BxFormMode.fmFind;
                ClearValues();
            }
            else
            {
                LoadPriceSchema(priceSchemaCode);
            }
        }

        public override void InitializeComponent()
        {
            BxLib.BxItemBox box = new BxLib.BxItemBox(App, this, dataColumnCaption: true, uppercase: false, windowWidthRatio: 0.5, layoutConditions: new BxLib.BxLayoutConditions(1));
            myCodeItem = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.MaCCPriceSchema.CodeColumn, caption: L.MaCCPriceSchemaCode);
            myCodeItem.EditableInOKMode = false;
            myCodeItem.EditableInAddMode = true;
            myCodeItem.EditableInFindMode = true;
            
            myNameItem = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.MaCCPriceSchema.NameColumn, caption: L.MaCCPriceSchemaName);
            myLinesGrid = App.ServiceManager.UIFactory.NewGrd_MaCCPriceSchemaLines(this, layoutConditions: new BxLib.BxLayoutConditions(2), rows: 18);
            
            AddOKButton();
            AddCancelButton();

            EnableMatrixAddRowMenu = true;
            EnableMatrixDeleteRowMenu = true;
            EnableNavigationButtons = true;

            base.InitializeComponent();
        }

        protected override void OnLoadCompleted()
        {
            base.OnLoadCompleted();
            CalculateDataColumnMappings(BxPPSDataSet.Me.MaCCPriceSchema);
        }

        protected void ClearValues()
        {
            MaCCPriceSchemaDataTable dataTable = BxPPSDataSet.Me.NewMaCCPriceSchemaDataTable();
            // Gives the form a current row with empty code and name, so later SaveToDataRow calls
            // have a target.
            dataTable.AddMaCCPriceSchemaRow("", "");
            LoadDataForDataRow(dataTable[0]);
            myCodeItem.ValueAsString = "";
        }

        protected bool LoadPriceSchema(string code)
        {
            MaCCPriceSchemaObjectRow priceSchema = App.BLLModulesManager.GetBLLModule().MaCCPriceSchemaGetByCode(App.DBConnectionParams, code);
            // Returns false when no schema has the given code, leaving the form unchanged.
            if (priceSchema != null)
            {
                FormMode = BxFormMode.fmOK;
                MaCCPriceSchemaDataTable dataTable = BxPPSDataSet.Me.NewMaCCPriceSchemaDataTable();
                MaCCPriceSchemaRow priceSchemaRow = dataTable.NewMaCCPriceSchemaRow();
                // Added maps to SetRowStateAddedOrModified(false) and Modified to true, the same
                // flag meaning Save uses for add and update.
                priceSchema.SaveToDataRowWithAllProperties(priceSchemaRow);
                dataTable.AddMaCCPriceSchemaRow(priceSchemaRow);
                if (priceSchema.RowState == DataRowState.Added) BxCoreUtility.SetRowStateAddedOrModified(priceSchemaRow, false);
                else if (priceSchema.RowState == DataRowState.Modified) BxCoreUtility.SetRowStateAddedOrModified(priceSchemaRow, true);
                LoadDataForDataRow(priceSchemaRow);
                // The row lives in a standalone table, so the shared data set is untouched and the
                // form keeps it as its current row.
                priceSchemaRow = null;
                return true;
            }
            else return false;
        }

        public override void OnFindButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.OnFindButtonPressed(eventData, bubbleEvent);

            if (!eventData.BeforeAction)
            {
                // Criteria typed on the form are written into the current row, which then serves
                // as the search template.
                SaveToDataRow(CurrentDataRow);
                MaCCPriceSchemaDataTable table = App.BLLModulesManager.GetBLLModule().MaCCPriceSchemaSearch(App.DBConnectionParams, CurrentDataRow);
                // No match shows an error and cancels the event. One match is loaded directly.
                // Several matches open a choose-from-list on the code field.
                switch (table.Count)
                {
                    case 0:
                        App.ShowErrorText(L.NoMatchingRecordsFound);
                        bubbleEvent.Value = false;
                        break;
                    case 1:
                        bubbleEvent.Value = LoadPriceSchema(table[0].Code);
                        break;
                    default:
                        App.ServiceManager.UIFactory.NewCFL_MaCCPriceSchemas(this, myCodeItem.DataEntryItem.UniqueID, table);
                        break;
                }
            }
        }

        public override void OnCFLElementsPicked(DataTable result, BxCFLContextBase context)
        {
            // Only picks made for the code field load a schema, and only the first picked row is
            // used.
            if (context.ItemUID == myCodeItem.DataEntryItem.UniqueID)
            {
                if (result != null && result.Rows.Count > 0)
                {
                    LoadPriceSchema(result.Rows[0][BxPPSDataSet.Me.MaCCPriceSchema.CodeColumn.ColumnName].ToString());
                }
            }
            base.OnCFLElementsPicked(result, context);
        }

        /// <summary>
        /// Hides the base property with a typed view. The cast fails if the stored row is not a
        /// price-schema row.
        /// </summary>
        protected new MaCCPriceSchemaRow CurrentDataRow
        {
            get
            {
                return (MaCCPriceSchemaRow)myCurrentDataRow;
            }
            set 
            {
                myCurrentDataRow = value;     
            }
        }

        protected override object CurrentDataRowPKValue
        {
            get
            {
                // Returns null when no row is loaded, so navigation has no key to start from.
                if (CurrentDataRow == null) return null;
                return CurrentDataRow.Code;
            }
        }

        protected override DataRow NavigateRecord(object pkValue, BxNavigationType type, out BxNavigationResultType resultType)
        {
            // Builds the returned row the same way LoadPriceSchema does, including the Added or
            // Modified state.
            MaCCPriceSchemaObjectRow priceSchema = App.BLLModulesManager.GetBLLModule().MaCCPriceSchemaNavigate(App.DBConnectionParams, type, pkValue as string, out resultType);
            MaCCPriceSchemaDataTable dataTable = BxPPSDataSet.Me.NewMaCCPriceSchemaDataTable();
            MaCCPriceSchemaRow priceSchemaRow = dataTable.NewMaCCPriceSchemaRow();
            priceSchema.SaveToDataRowWithAllProperties(priceSchemaRow);
            dataTable.AddMaCCPriceSchemaRow(priceSchemaRow);
            if (priceSchema.RowState == DataRowState.Added) BxCoreUtility.SetRowStateAddedOrModified(priceSchemaRow, false);
            else if (priceSchema.RowState == DataRowState.Modified) BxCoreUtility.SetRowStateAddedOrModified(priceSchemaRow, true);
            return priceSchemaRow;
        }

        protected override void LoadDataForDataRow(DataRow row)
        {
            base.LoadDataForDataRow(row);
            // Rejects rows of any other type, because the grid and fields expect a price-schema
            // row with Lines.
            if (!(row is MaCCPriceSchemaRow)) throw new Exception(L.WrongType);
            CurrentDataRow = row as MaCCPriceSchemaRow;
            // Freezes the form while fields and grid are filled and unfreezes it afterwards.
            Freeze();
            LoadFromDataRow(CurrentDataRow);
            myLinesGrid.SetData(CurrentDataRow.Lines);

            UnFreeze();
        }

        protected override void SaveToDataRow(DataRow row)
        {
            base.SaveToDataRow(row);
            MaCCPriceSchemaRow macc = row as MaCCPriceSchemaRow;
            // The grid's current lines replace the row's Lines, so edits in the grid reach the
            // save and search paths.
            macc.Lines = myLinesGrid.GetData();
        }

        protected bool Save(bool update)
        {
            string err;
            MaCCPriceSchemaDataTable dataTable = BxPPSDataSet.Me.NewMaCCPriceSchemaDataTable();
            // Each save builds a new row in a new table and makes it the current row, so the
            // loaded row itself is never edited. The update flag marks it Modified (true) or Added
            // (false).
            CurrentDataRow = dataTable.NewMaCCPriceSchemaRow();
            SaveToDataRow(CurrentDataRow);
            dataTable.AddMaCCPriceSchemaRow(CurrentDataRow);
            BxCoreUtility.SetRowStateAddedOrModified(CurrentDataRow, update);            
            MaCCPriceSchemaObjectRow priceSchemaRow = new MaCCPriceSchemaObjectRow();            
            
            priceSchemaRow.LoadFromDataRowWithAllProperties(CurrentDataRow);
            // On a failed check, nothing is written and false is returned; the callers use this to
            // cancel the button event.
            if (!App.BLLModulesManager.GetBLLModule().MaCCPriceSchemaCheckUpdate(App.DBConnectionParams, priceSchemaRow, out err))
            {
                App.ShowErrorText(err);
                return false;
            }
            else
            {
                MaCCPriceSchemaObjectList objectTable = new MaCCPriceSchemaObjectList();
                objectTable.LoadFromDataTableWithAllProperties(dataTable);
                App.BLLModulesManager.GetBLLModule().MaCCPriceSchemaUpdate(App.DBConnectionParams, objectTable);
                return true;
            }
        }

        public override void OnUpdateButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.OnUpdateButtonPressed(eventData, bubbleEvent);
            if (eventData.BeforeAction)
            {
                // Saves only if the base handler has not already cancelled the event.
                if (bubbleEvent.Value) bubbleEvent.Value = Save(true);
            }
        }

        

        public override void OnAddButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.OnAddButtonPressed(eventData, bubbleEvent);
            if (eventData.BeforeAction)
            {
                if (bubbleEvent.Value) bubbleEvent.Value = Save(false);
            }
            else
            {
                // Once an add has gone through, the form is cleared for the next entry.
                ClearValues();
            }
        }

        protected override void OnDuplicate()
        {
            base.OnDuplicate();
            // Captures the current field and grid values before the form switches to add mode.
            SaveToDataRow(CurrentDataRow);
            FormMode = BxFormMode.fmAdd;

            BxCoreUtility.SetCodeAndName(CurrentDataRow, 1, true);
            foreach (MaCCPriceSchemaLineRow row in CurrentDataRow.Lines)
            {
                // Replaces each line's code and name, so duplicated lines no longer carry the
                // codes of the source schema's lines.
                row.Code = row.Name = App.BLLModulesManager.GetBLLModule().TempCode;
            }
            LoadDataForDataRow(CurrentDataRow);
        }

        public override bool ConfirmRemoval()
        {
            SaveToDataRow(CurrentDataRow);
            string err;
            // The module's delete check runs before the base confirmation; a refusal shows its
            // error and stops the removal.
            if (!App.BLLModulesManager.GetBLLModule().MaCCPriceSchemaCheckDelete(App.DBConnectionParams, CurrentDataRow.Code, out err))
            {
                App.ShowErrorText(err);
                return false;
            }
            return base.ConfirmRemoval();
        }
        protected override bool OnRemove()
        {
            // The base removal runs first. The schema is then deleted by code and the form returns
            // to an empty find mode. The base result is returned unchanged.
            bool result = base.OnRemove();
            SaveToDataRow(CurrentDataRow);
            App.BLLModulesManager.GetBLLModule().MaCCPriceSchemaDelete(App.DBConnectionParams, CurrentDataRow.Code);
            FormMode = BxFormMode.fmFind;
            ClearValues();
            return result;
        }

        #region IEvents

        public override void MenuEvent_AddMode(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.MenuEvent_AddMode(eventData, bubbleEvent);
            // Clears the form only after the mode change has gone through.
            if (!eventData.BeforeAction && bubbleEvent.Value) ClearValues();
        }

        public override void MenuEvent_FindMode(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.MenuEvent_FindMode(eventData, bubbleEvent);
            if (!eventData.BeforeAction && bubbleEvent.Value) ClearValues();
        }

        public override void MenuEvent_AddRow(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            // Row add and delete menu events go to the lines grid, which owns the rows.
            myLinesGrid.MenuEvent_AddRow(eventData, bubbleEvent);
        }

        public override void MenuEvent_DeleteRow(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            myLinesGrid.MenuEvent_DeleteRow(eventData, bubbleEvent);
        }
        #endregion
    }
}
