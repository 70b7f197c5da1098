/*
 * Shows and edits the parameters of one bill-of-materials operation as a folder in the operation
 * details form. The grid exists only when the configuration's UseOperationParamsForPDC flag is
 * set, so every entry point first checks it for null. LoadFromDataRow fills the grid from rows
 * copied into a fresh table. GetDataTable returns a table whose row states are set by the codes
 * that the nested grid collected in myCreatedRows and myDeletedRows. SetCustomFieldsOnSave fills
 * in missing parameter names from master data and stamps each row with the container form's
 * operation code and entry.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SAPbouiCOM;

using BxLib;
using BxLibCore;

using BxPPSBLLModules;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using static BxPPSDataSets.BxPPSDataSet;

using ValmeTor.UISupport;
using ValmeTor.BxPPSReports;
using ValmeTor.BusinessServiceFramework;

using TxLocalization;
using BxPPSLocalization;

using BxDALforADONET;
using BxPPSDALModules;

namespace ValmeTor.BxPPSForms
{
  /// <summary>
  /// Class to hold the Dialog for Operation Parameters
  /// </summary>
  public class Fdr_BoMOpDetailsParam : Fdr_OperationParamBase
  {
    /// <summary>
    /// Casts the base container, so this throws InvalidCastException if the folder sits in any form
    /// other than Frm_BoMOperationDetails.
    /// </summary>
    public new Frm_BoMOperationDetails ContainerForm { get { return (Frm_BoMOperationDetails)base.ContainerForm; } }
    /// <summary>
    /// Returns null when InitializeComponent did not create the grid, because casting a null field
    /// yields null.
    /// </summary>
    public Fdr_BoMOpDetailsParam.BoMOpParamGrid ParametersGrid { get { return (Fdr_BoMOpDetailsParam.BoMOpParamGrid)myParametersGrid; } }

    #region GridProps
    /// <summary>
    /// Supplies the twelve columns that Fdr_OperationParamBase requires, all taken from the
    /// ProductTreeOperationParameters table of the shared BxPPSDataSet.Me.
    /// </summary>
    protected override System.Data.DataColumn myCodeDataColumn { get { return BxPPSDataSet.Me.ProductTreeOperationParameters.CodeColumn; } }
    protected override System.Data.DataColumn myNameDataColumn { get { return BxPPSDataSet.Me.ProductTreeOperationParameters.ParameterNameColumn; } }
    protected override System.Data.DataColumn myNumberDataColumn { get { return BxPPSDataSet.Me.ProductTreeOperationParameters.NumberColumn; } }
    protected override System.Data.DataColumn myTypeDataColumn { get { return BxPPSDataSet.Me.ProductTreeOperationParameters.TypeColumn; } }
    protected override System.Data.DataColumn myValidValuesDataColumn { get { return BxPPSDataSet.Me.ProductTreeOperationParameters.ValidValuesColumn; } }
    protected override System.Data.DataColumn myDefaultValueDataColumn { get { return BxPPSDataSet.Me.ProductTreeOperationParameters.DefaultValueColumn; } }
    protected override System.Data.DataColumn myPDCStateDataColumn { get { return BxPPSDataSet.Me.ProductTreeOperationParameters.PDCStateColumn; } }
    protected override System.Data.DataColumn myPDCStateMandatoryDataColumn { get { return BxPPSDataSet.Me.ProductTreeOperationParameters.PDCStateMandatoryColumn; } }
    protected override System.Data.DataColumn myQualityAssuranceDataColumn { get { return BxPPSDataSet.Me.ProductTreeOperationParameters.QualityAssuranceColumn; } }
    protected override System.Data.DataColumn myQualityAssuranceMandatoryDataColumn { get { return BxPPSDataSet.Me.ProductTreeOperationParameters.QualityAssuranceMandatoryColumn; } }
    protected override System.Data.DataColumn myMinimumValueDataColumn { get { return BxPPSDataSet.Me.ProductTreeOperationParameters.MinimumValueColumn; } }
    protected override System.Data.DataColumn myMaximumValueDataColumn { get { return BxPPSDataSet.Me.ProductTreeOperationParameters.MaximumValueColumn; } }
    #endregion

    public const string FOLDER_ID="BXPPSPara";
    public const string UID_GRIDPARAMS="BXPPSPaGrd";

    public Fdr_BoMOpDetailsParam(BxApplication app, BxTabStrip parent):
      base(app, parent, BxPPSLocalization.L.Parameters, FOLDER_ID)
    {
    }

    /// <summary>
    /// The base call builds the item box first. The grid is added after it, and only when operation
    /// parameters are used for PDC; otherwise the grid field stays null.
    /// </summary>
    public override void InitializeComponent()
    {
      base.InitializeComponent();

      if (App.ServiceManager.ConfigService.UseOperationParamsForPDC)
        myParametersGrid=new Fdr_BoMOpDetailsParam.BoMOpParamGrid(App, this, new BxLayoutConditions(2, true, 5, false), 
                  UID_GRIDPARAMS, 10, false, null);
    }

    /// <summary>
    /// Updates the folder with data from an object in the application's datagraph.
    /// It's called from the container's LoadFromArray.
    /// </summary>
    /// <param name="bomOp">BoM operation from master data</param>
    public void LoadFromDataRow(BxPPSDataObjectSet.ProductTreeOperationObjectRow bomOp)
    {
      // Used only inside the grid branch, so with no grid the operation's parameters are read but
      // never shown.
      List<ProductTreeOperationParametersRow> parameters=bomOp.Parameters;

      if (ParametersGrid!=null)
      {
        // Each row is created from this fresh table and filled by CloneRowTyped, so the grid is
        // loaded from rows that do not belong to bomOp's parameter list.
        ProductTreeOperationParametersDataTable dataTable=BxPPSDataSet.Me.NewProductTreeOperationParametersDataTable();

        foreach (ProductTreeOperationParametersRow pParam in parameters)
        {
          ProductTreeOperationParametersRow dupPParam=dataTable.NewProductTreeOperationParametersRow();
          BxCoreUtility.CloneRowTyped<ProductTreeOperationParametersRow>(pParam, dupPParam);

          dataTable.AddProductTreeOperationParametersRow(dupPParam);
        }

        ParametersGrid.FillGrid(dataTable, false);
      }
    }

    /// <summary>
    /// Callers always get a table. With no grid it is a new, empty one, so nothing is saved and
    /// nothing is deleted.
    /// </summary>
    public ProductTreeOperationParametersDataTable GetDataTable()
    {
      ProductTreeOperationParametersDataTable dataTable;

      if (ParametersGrid!=null)
      {
        dataTable=ParametersGrid.GetDataTable();
      }
      else
      {
        dataTable=BxPPSDataSet.Me.NewProductTreeOperationParametersDataTable();
      }

      return dataTable;
    }

    /// <summary>
    /// Grid bound to the ProductTreeOperationParameters columns. It adds save-time handling that
    /// sorts rows into added, deleted and modified.
    /// </summary>
    public class BoMOpParamGrid: Grd_OperationParametersBase
    {
      public new Frm_BoMOperationDetails ContainerForm { get { return (Frm_BoMOperationDetails)base.ContainerForm; } }

      #region Grid Props
      protected override System.Data.DataTable myParametersDataTable { get { return BxPPSDataSet.Me.ProductTreeOperationParameters; } }
      protected override System.Data.DataColumn myCodeDataColumn { get { return BxPPSDataSet.Me.ProductTreeOperationParameters.CodeColumn; } }
      protected override System.Data.DataColumn myNameDataColumn { get { return BxPPSDataSet.Me.ProductTreeOperationParameters.ParameterNameColumn; } }
      protected override System.Data.DataColumn myNumberDataColumn { get { return BxPPSDataSet.Me.ProductTreeOperationParameters.NumberColumn; } }
      protected override System.Data.DataColumn myTypeDataColumn { get { return BxPPSDataSet.Me.ProductTreeOperationParameters.TypeColumn; } }
      protected override System.Data.DataColumn myValidValuesDataColumn { get { return BxPPSDataSet.Me.ProductTreeOperationParameters.ValidValuesColumn; } }
      protected override System.Data.DataColumn myDefaultValueDataColumn { get { return BxPPSDataSet.Me.ProductTreeOperationParameters.DefaultValueColumn; } }
      protected override System.Data.DataColumn myPDCStateDataColumn { get { return BxPPSDataSet.Me.ProductTreeOperationParameters.PDCStateColumn; } }
      protected override System.Data.DataColumn myPDCStateMandatoryDataColumn { get { return BxPPSDataSet.Me.ProductTreeOperationParameters.PDCStateMandatoryColumn; } }
      protected override System.Data.DataColumn myQualityAssuranceDataColumn { get { return BxPPSDataSet.Me.ProductTreeOperationParameters.QualityAssuranceColumn; } }
      protected override System.Data.DataColumn myQualityAssuranceMandatoryDataColumn { get { return BxPPSDataSet.Me.ProductTreeOperationParameters.QualityAssuranceMandatoryColumn; } }
      protected override System.Data.DataColumn myMinimumValueDataColumn { get { return BxPPSDataSet.Me.ProductTreeOperationParameters.MinimumValueColumn; } }
      protected override System.Data.DataColumn myMaximumValueDataColumn { get { return BxPPSDataSet.Me.ProductTreeOperationParameters.MaximumValueColumn; } }

      #endregion

      public BoMOpParamGrid(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, string uid, int rows, bool systemGrid, object instanceParam) :
        base(app, parent, layoutConditions, uid, rows, systemGrid, instanceParam)
      {
      }

      /// <summary>
      /// Both code lists are recreated first, so each call starts with no codes left over from an
      /// earlier save.
      /// </summary>
      public virtual ProductTreeOperationParametersDataTable GetDataTable()
      {
        ProductTreeOperationParametersDataTable dataTable=BxPPSDataSet.Me.NewProductTreeOperationParametersDataTable();
        myCreatedRows=new List<string>();
        myDeletedRows=new List<string>();

        // Add all created and modified rows immediately
        SaveToDataTable(dataTable, false);

        // We accept changes because we return everything in the dialog as added rows
        dataTable.AcceptChanges();
 
        //for each different status, set the row status accordingly
        foreach (ProductTreeOperationParametersRow row in dataTable)
        {
          // AcceptChanges left every row Unchanged, which SetAdded and SetModified require. A code
          // found in both lists counts as added, because created rows are checked first. Rows
          // flagged HasBeenDeleted keep the Unchanged state and carry only the flag.
          if (myCreatedRows.Contains(row.Code))
            row.SetAdded();
          else if (myDeletedRows.Contains(row.Code))
            row.HasBeenDeleted=true;
          else
            row.SetModified();
        }

        return dataTable;
      }

      protected override void SetCustomFieldsOnSave(System.Data.DataRow row)
      {

        // Only a row that has a Code but no ParameterName is looked up by that code in master
        // data. If found, the row takes the stored name. If not found, the code goes into
        // myDeletedRows, and GetDataTable then flags the row HasBeenDeleted.
        ProductTreeOperationParametersRow optrow=(ProductTreeOperationParametersRow)row;
        if (!BxCoreUtility.IsEmpty(optrow.Code) && BxCoreUtility.IsEmpty(optrow.ParameterName))
        {
          ProductTreeOperationParametersRow dbOptRow=App.BLLModulesManager.GetMasterDataBLLModule().ProductTreeOperationParametersGetByKey(App.DBConnectionParams, optrow.Code);
          if (dbOptRow!=null)
            optrow.ParameterName=dbOptRow.ParameterName;
          else
            myDeletedRows.Add(optrow.Code);
        }

        base.SetCustomFieldsOnSave(row);

        // Set after the base call, so the row always ends up with the container form's operation
        // code and entry, whatever the base wrote.
        optrow.OperationCode=ContainerForm.OperationCode;
        optrow.ProductTreeOperationID=ContainerForm.ObjEntry;
      }

      /// <summary>
      /// Fills the grid with the parameters in the argument.
      /// </summary>
      /// <param name="parameters">operation parameter set to laod from</param>
      public virtual void FillGrid(ProductTreeOperationParametersDataTable parameters, bool doFreeze)
      {
        // DisableSomeFields runs after loading so that it acts on the rows just put into the grid.
        LoadFromDataTable(parameters, doFreeze);
        DisableSomeFields();
      }
    }
  }
}
