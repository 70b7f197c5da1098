/*
 * Maintains cost types in an editable table grid. Frm_TableGridBase provides the generic loading,
 * row tracking and saving, and this class supplies the typed table, the query, extra columns and
 * the database update. Besides the base columns it adds a price, a read-only currency column
 * holding the local currency, and a time-unit combo box. The local currency and the time-unit
 * valid values are fetched once in PreInitialize. The combo receives its values only after loading
 * completes.
 */
using System.Data;

using BxLib;
using BxLibCore;

using BxPPSDataSets;
using static BxPPSDataSets.BxPPSDataSet;

using SAPbouiCOM;
using DataTable = System.Data.DataTable;

namespace ValmeTor.BxPPSForms
{
  public class Frm_MaCCCostType : Frm_TableGridBase
  {
    public new const string FORM_TYPE_CODE = "BXPPSMaCCT";

    /// <summary>
    /// The currency column exists only in the grid and is never read back into a row, so it is
    /// display-only.
    /// </summary>
    protected const string UID_Currency = "BXPCrrncy";
    protected string myLocalCurrency;
    protected BxValidValues myVVTimeUnits;
    protected BxGridColumn myTimeUnitColumn;

    protected override string GridUID() { return "MaCCCT";  }

    public Frm_MaCCCostType( BxApplication app )
      : base(app, BxPPSLocalization.L.MaCCCostTypes, FORM_TYPE_CODE)
    { }

		protected override void  PreInitialize(object instanceParam)
		{
			base.PreInitialize (instanceParam);
			// The local currency and time units are fetched after the base pre-initialization and
			// reused for every row.
			myLocalCurrency = App.BLLModulesManager.GetBLLModule().MaCCGetLocalCurrency( App.DBConnectionParams );
			myVVTimeUnits = App.BLLModulesManager.GetBLLModule().TimeUnitsQueryAsValidValues( App.DBConnectionParams, false );
		}
    protected override void OnCreateGridColumns()
    {
      base.OnCreateGridColumns();
      myGrid.AddColumnForDataColumn( BxPPSDataSet.Me.MaCCCostType.PriceColumn, BoLinkedObject.lf_None );
      // A three-character, non-editable text column filled from myLocalCurrency.
      myGrid.AddColumn( BxPPSLocalization.L.Currency, UID_Currency, BoGridColumnType.gct_EditText,
        BoFieldsType.ft_AlphaNumeric, 3, BoLinkedObject.lf_None ).Editable = false;
      
      // The column UID is the normalized name of the TimeUnit data column, which lets the row fill
      // and read-back methods address it through that data column. The combo shows descriptions
      // and skips translation.
      myTimeUnitColumn = myGrid.AddColumn( BxResourceManagerSet.Me.GetDataColumnCaption( BxPPSDataSet.Me.MaCCCostType.TimeUnitColumn, true ),
        BxCoreUtility.GetNormalizedColumnName( BxPPSDataSet.Me.MaCCCostType.TimeUnitColumn ), BoGridColumnType.gct_ComboBox, BoFieldsType.ft_AlphaNumeric,
        8, BoLinkedObject.lf_None );
      myTimeUnitColumn.ComboDisplayDescription = true;
			myTimeUnitColumn.ComboNoTranslation = true;
    }

		protected override void  AfterLoadCompleted()
		{
			base.AfterLoadCompleted ();

			// Valid values are attached after the base load has completed.
			myTimeUnitColumn.ValidValues = myVVTimeUnits;
		}
    protected override DataTable DataTableFactory()
    {
      return BxPPSDataSet.Me.NewMaCCCostTypeDataTable();
    }

    /// <summary>
    /// The business module's result list is copied into a typed cost type table.
    /// </summary>
    protected override DataTable OnQueryDataTable()
    {
      MaCCCostTypeDataTable result = BxPPSDataSet.Me.NewMaCCCostTypeDataTable();
      App.BLLModulesManager.GetBLLModule().MaCCCostTypeQueryAll(
        App.DBConnectionParams ).SaveToDataTable( result );
      return result;
    }

    /// <summary>
    /// For each row, price, local currency and time unit are written into the grid's data table at
    /// the row's index.
    /// </summary>
    protected override void OnRowAddedToGrid(SBODataTableDA dt, DataRow row, int index)
    {
      base.OnRowAddedToGrid(dt, row, index);
      MaCCCostTypeRow typedRow = row as MaCCCostTypeRow;
      dt.SetValueDecimal( index, BxPPSDataSet.Me.MaCCCostType.PriceColumn, typedRow.Price );
			dt.SetValueString( index, UID_Currency, myLocalCurrency );
      dt.SetValueString( index, BxPPSDataSet.Me.MaCCCostType.TimeUnitColumn, typedRow.TimeUnit );
    }

    /// <summary>
    /// Only price and time unit are read back from the grid; the currency column is ignored.
    /// </summary>
    protected override void OnFillRowToAddOrUpdate(DataRow row, int index)
    {
      base.OnFillRowToAddOrUpdate(row, index);
      MaCCCostTypeRow typedRow = row as MaCCCostTypeRow;
      SBODataTableDA dt = myGrid.GetDataTableData();
      typedRow.Price = dt.GetValueDecimal( index, BxPPSDataSet.Me.MaCCCostType.PriceColumn );
      typedRow.TimeUnit = dt.GetValueString( index, BxPPSDataSet.Me.MaCCCostType.TimeUnitColumn );
    }

    protected override void OnUpdateDB(DataTable rowsToAddOrUpdate, DataTable rowsToDelete)
    {
      string msg;
      // Both the changed rows and the deleted rows go to the check; if the check fails, its
      // message is shown and nothing is written.
      if(!App.BLLModulesManager.GetBLLModule().MaCCCostTypeCheckUpdate(
        App.DBConnectionParams, rowsToAddOrUpdate as MaCCCostTypeDataTable,
        rowsToDelete as MaCCCostTypeDataTable, out msg ) )
      {
        App.ShowErrorText( msg );
      }
      else
        App.BLLModulesManager.GetBLLModule().MaCCCostTypeUpdate(
          App.DBConnectionParams, rowsToAddOrUpdate as MaCCCostTypeDataTable, rowsToDelete as MaCCCostTypeDataTable );
    }

    protected override void OnAppendRow(int rowCount)
    {
      base.OnAppendRow(rowCount);
      // The appended row is taken to be the last one, so with three rows after appending, index 2
      // gets the currency.
      myGrid.SetValueString( UID_Currency, myGrid.RowCount - 1, myLocalCurrency  );
    }

    /// <summary>
    /// Deletion is never refused here; a refusal can only come from MaCCCostTypeCheckUpdate, which
    /// also receives the rows to delete.
    /// </summary>
    protected override bool OnCanDeleteRow(string code, out string reason)
    {
      reason = string.Empty;
      return true;
    }

    protected override DataRow OnRowGetByCode(string code)
    {
      // Looks up a row by code with the cost type lookup.
      return App.BLLModulesManager.GetBLLModule().MaCCCostTypeGetByCode( App.DBConnectionParams, code );
    }
  }
}
