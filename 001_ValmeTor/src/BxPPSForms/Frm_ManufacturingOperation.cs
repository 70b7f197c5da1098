using System;
using System.Data;
using System.Collections.Generic;
using System.ComponentModel;
using System.Resources;
using BxLibCore;
using BxExtensionModules;
using BxLib;
using SAPbouiCOM;
using SAPbobsCOM;
using BxPPSBLLModules;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using ValmeTor;
using ValmeTor.UISupport;
using BxPPSLocalization;
using DataTable = System.Data.DataTable;
using DataColumn = System.Data.DataColumn;

namespace ValmeTor.BxPPSForms
{
  /// <summary>
  /// Formular pro operace.
  /// </summary>
  public class Frm_ManufacturingOperation : BxPPSFormDANavigable
  {
    /// <summary>
    /// Kód typu formuláře.
    /// </summary>
    public const string FORM_TYPE_CODE = "BXPPSManOp";

    #region items
    /// <summary>
    /// UID položky <see cref="ResourceRequirementsGrid"/>.
    /// </summary>
    public const string UID_GRIDREQUIREMENTS = "BXPPSRqGrd";

    /// <summary>
    /// UID položky <see cref="ParametersGrid"/>.
    /// </summary>
    public const string UID_GRIDPARAMETERS = "BXPPSParGd";

    /// <summary>
    /// Kód operace.
    /// </summary>
    protected BxLabeledItem myOperationCodeItem;

    /// <summary>
    /// Název operace.
    /// </summary>
    protected BxLabeledItem myOperationNameItem;

    /// <summary>
    /// Příznak, zda je operace outsourcovatelná.
    /// </summary>
    protected BxLabeledItem myIsOutsourcableItem;

    /// <summary>
    /// Skupina položek.
    /// </summary>
    protected BxLabeledItem myItemGroupItem;


    //jednotka času
    /// <summary>
    /// Základní jednotka času.
    /// </summary>
    protected BxLabeledItem myTimeBaseItem;

    /// <summary>
    /// Typ přestávky.
    /// </summary>
    protected BxLabeledItem myOperationBreakItem;

    /// <summary>
    /// Příznak, zda je operace paralelní.
    /// </summary>
    protected BxLabeledItem myIsParallelItem;

    /// <summary>
    /// Maximální počet paralelních operací.
    /// </summary>
    protected BxLabeledItem myMaxParallelOperationsItem;

    /// <summary>
    /// Příznak, zda je preferovaný resource povinný.
    /// </summary>
    protected BxLabeledItem myIsMandatoryWorkCenterItem;

    /// <summary>
    /// Časová jednotka operace.
    /// </summary>
    protected BxLabeledItem myOperationTimeUoMItem;
    /// <summary>
    /// FK na vlastnost resource.
    /// </summary>
    protected BxPPSWorkCenterFeatureFKFieldSet myFeatureFKFieldSet;
    /// <summary>
    /// FK na resource.
    /// </summary>
    protected BxPPSWorkCenterFKFieldSet myWorkCenterFKFieldSet;

    /// <summary>
    /// Položka času přípravy.
    /// </summary>
    protected BxLabeledItem mySetupTimeItem;
    /// <summary>
    /// Položka času ochrany.
    /// </summary>
    protected BxLabeledItem mySafetyTimeItem;
    /// <summary>
    /// Položka času výroby.
    /// </summary>
    protected BxLabeledItem myJobTimeItem;
    /// <summary>
    /// Položka času údržby.
    /// </summary>
    protected BxLabeledItem myTeardownTimeItem;
    /// <summary>
    /// Položka času před.
    /// </summary>
    protected BxLabeledItem myBeforeTimeItem;
    /// <summary>
    /// Položka času po.
    /// </summary>
    protected BxLabeledItem myAfterTimeItem;
    /// <summary>
    /// Minimální velikost dávky.
    /// </summary>
    protected BxLabeledItem myMinJobQtyItem;
    /// <summary>
    /// Řada položek.
    /// </summary>
    protected BxLabeledItem myItemSeriesNameItem;
    /// <summary>
    /// Položka pro zadání alokačního okna.
    /// </summary>
    protected BxPPSTimeUoMComboEditText myAllocationWindowItem;
    //grids
    /// <summary>
    /// Grid dimenze.
    /// </summary>
    protected Grd_MaCCCostAmount myCostAmountGrid;
    /// <summary>
    /// Grid s požadavky na resources.
    /// </summary>
    protected Grd_OperationResourceRequirementsGridBase myResourceRequirementsGrid;

    /// <summary>
    /// Grid s parametry operace.
    /// </summary>
    protected Grd_OperationParametersBase myParametersGrid;
    #endregion
    /// <summary>
    /// Cache řad.
    /// </summary>
    protected BxDictionary<int, Tuple<string, int, bool, string, string, int>> myItemSeriesCache;

    /// <summary>
    /// Vybraná atiluve řada.
    /// </summary>
    protected int mySelectedItemSeries;

    /// <summary>
    /// Grid s požadavky na pracovní zdroje.
    /// </summary>
    public OperationResReqGrid ResourceRequirementsGrid
    {
      get
      {
        return (OperationResReqGrid)myResourceRequirementsGrid;
      }
    }

    /// <summary>
    /// Grid s parametry operace.
    /// </summary>
    public OperationParametersGrid ParametersGrid
    {
      get
      {
        return (OperationParametersGrid)myParametersGrid;
      }
    }
    #region class OperationParametersGrid
    /// <summary>
    /// Grid se seznamem parametrů pro PDC
    /// </summary>
    public class OperationParametersGrid : Grd_OperationParametersBase
    {
      /// <summary>
      /// Kontejner systémového formuláře <see cref="Frm_ManufacturingOperation"/>.
      /// </summary>
      public new Frm_ManufacturingOperation ContainerForm
      {
        get
        {
          return (Frm_ManufacturingOperation)myContainerForm;
        }
      }

      /// <summary>
      /// Dočasný uložený operační řádek v Gridu.
      /// </summary>
      protected BxPPSDataSets.BxPPSDataSet.ManufacturingOperationRow myTemporaryOperationRow;

      #region platform-specific definitions
      /// <summary>
      /// Operation Parameters data table.
      /// </summary>
      protected override DataTable myParametersDataTable
      {
        get
        {
          return BxPPSDataSet.Me.ManufacturingOperationParameters;
        }
      }

      /// <summary>
      /// Data column <see cref="BxPPSDataSet.ManufacturingOperationParameters.Code">ManufacturingOperationParameters.Code</see> mapped to data table <see cref="BxPPSDataSet.ManufacturingOperationParameters">OperationParameters</see>.
      /// </summary>
      protected override DataColumn myCodeDataColumn
      {
        get
        {
          return BxPPSDataSet.Me.ManufacturingOperationParameters.CodeColumn;
        }
      }

      /// <summary>
      /// Data column <see cref="BxPPSDataSet.ManufacturingOperationParameters.ParameterName">ManufacturingOperationParameters.ParameterName</see> mapped to data table <see cref="BxPPSDataSet.ManufacturingOperationParameters">OperationParameters</see>.
      /// </summary>
      protected override DataColumn myNameDataColumn
      {
        get
        {
          return BxPPSDataSet.Me.ManufacturingOperationParameters.ParameterNameColumn;
        }
      }

      /// <summary>
      /// Data column <see cref="BxPPSDataSet.ManufacturingOperationParameters.Number">ManufacturingOperationParameters.Number</see> mapped to data table <see cref="BxPPSDataSet.ManufacturingOperationParameters">OperationParameters</see>.
      /// </summary>
      protected override DataColumn myNumberDataColumn
      {
        get
        {
          return BxPPSDataSet.Me.ManufacturingOperationParameters.NumberColumn;
        }
      }

      /// <summary>
      /// Data column <see cref="BxPPSDataSet.ManufacturingOperationParameters.Type">ManufacturingOperationParameters.Type</see> mapped to data table <see cref="BxPPSDataSet.ManufacturingOperationParameters">OperationParameters</see>.
      /// </summary>
      protected override DataColumn myTypeDataColumn
      {
        get
        {
          return BxPPSDataSet.Me.ManufacturingOperationParameters.TypeColumn;
        }
      }

      /// <summary>
      /// Data column <see cref="BxPPSDataSet.ManufacturingOperationParameters.ValidValues">ManufacturingOperationParameters.ValidValues</see> mapped to data table <see cref="BxPPSDataSet.ManufacturingOperationParameters">OperationParameters</see>.
      /// </summary>
      protected override DataColumn myValidValuesDataColumn
      {
        get
        {
          return BxPPSDataSet.Me.ManufacturingOperationParameters.ValidValuesColumn;
        }
      }

      /// <summary>
      /// Data column <see cref="BxPPSDataSet.ManufacturingOperationParameters.DefaultValue">ManufacturingOperationParameters.DefaultValue</see> mapped to data table <see cref="BxPPSDataSet.ManufacturingOperationParameters">OperationParameters</see>.
      /// </summary>
      protected override DataColumn myDefaultValueDataColumn
      {
        get
        {
          return BxPPSDataSet.Me.ManufacturingOperationParameters.DefaultValueColumn;
        }
      }

      /// <summary>
      /// Data column <see cref="BxPPSDataSet.ManufacturingOperationParameters.PDCState">ManufacturingOperationParameters.PDCState</see> mapped to data table <see cref="BxPPSDataSet.ManufacturingOperationParameters">OperationParameters</see>.
      /// </summary>
      protected override DataColumn myPDCStateDataColumn
      {
        get
        {
          return BxPPSDataSet.Me.ManufacturingOperationParameters.PDCStateColumn;
        }
      }

      /// <summary>
      /// Data column <see cref="BxPPSDataSet.ManufacturingOperationParameters.PDCStateMandatory">ManufacturingOperationParameters.PDCStateMandatory</see> mapped to data table <see cref="BxPPSDataSet.ManufacturingOperationParameters">OperationParameters</see>.
      /// </summary>
      protected override DataColumn myPDCStateMandatoryDataColumn
      {
        get
        {
          return BxPPSDataSet.Me.ManufacturingOperationParameters.PDCStateMandatoryColumn;
        }
      }

      /// <summary>
      /// Data column <see cref="BxPPSDataSet.ManufacturingOperationParameters.QualityAssurance">ManufacturingOperationParameters.QualityAssurance</see> mapped to data table <see cref="BxPPSDataSet.ManufacturingOperationParameters">OperationParameters</see>.
      /// </summary>
      protected override DataColumn myQualityAssuranceDataColumn
      {
        get
        {
          return BxPPSDataSet.Me.ManufacturingOperationParameters.QualityAssuranceColumn;
        }
      }

      /// <summary>
      /// Data column <see cref="BxPPSDataSet.ManufacturingOperationParameters.QualityAssuranceMandatory">ManufacturingOperationParameters.QualityAssuranceMandatory</see> mapped to data table <see cref="BxPPSDataSet.ManufacturingOperationParameters">OperationParameters</see>.
      /// </summary>
      protected override DataColumn myQualityAssuranceMandatoryDataColumn
      {
        get
        {
          return BxPPSDataSet.Me.ManufacturingOperationParameters.QualityAssuranceMandatoryColumn;
        }
      }

      /// <summary>
      /// Data column <see cref="BxPPSDataSet.ManufacturingOperationParameters.MinimumValue">OperationParameters.MinimumValue</see> mapped to data table <see cref="BxPPSDataSet.ManufacturingOperationParameters">OperationParameters</see>.
      /// </summary>
      protected override DataColumn myMinimumValueDataColumn
      {
        get
        {
          return BxPPSDataSet.Me.ManufacturingOperationParameters.MinimumValueColumn;
        }
      }

      /// <summary>
      /// Data column <see cref="BxPPSDataSet.ManufacturingOperationParameters.MaximumValue">OperationParameters.MaximumValue</see> mapped to data table <see cref="BxPPSDataSet.ManufacturingOperationParameters">OperationParameters</see>.
      /// </summary>
      protected override DataColumn myMaximumValueDataColumn
      {
        get
        {
          return BxPPSDataSet.Me.ManufacturingOperationParameters.MaximumValueColumn;
        }
      }
      #endregion

      /// <summary>
      /// Konstruktor.
      /// </summary>
      /// <param name="app">Aplikace.</param>
      /// <param name="parent">Parentní grafická komponenta.</param>
      /// <param name="layoutConditions">Podmínky pro layouting.</param>
      /// <param name="uid">UID formuläře na SBO.</param>
      /// <param name="rows">Počet řádků.</param>
      /// <param name="systemGrid">Systémový grid.</param>
      /// <param name="instanceParam">Parametr instance.</param>
      public OperationParametersGrid(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, string uid, int rows, bool systemGrid, object instanceParam)
        : base(app, parent, layoutConditions, uid, rows, systemGrid, instanceParam)
      {

      }

      /// <summary>
      /// Vrátí zapsané položky v gridu ve formátu <see cref="DataTable"/> pro typovanou tabulku <b><see cref="BxPPSDataSets.BxPPSDataSet.ManufacturingOperationParameters">OperationParameters</see></b>.
      /// </summary>
      /// <param name="opRow">Načtený operační řádek.</param>
      /// <returns>Načtená tabulka parametrů gridu.</returns>
      public BxPPSDataSets.BxPPSDataSet.ManufacturingOperationParametersDataTable GetDataTable(BxPPSDataSets.BxPPSDataSet.ManufacturingOperationRow opRow)
      {
        // GetDataTable must run before rows are saved. SetCustomFieldsOnSave takes OperationCode
        // from this stored row, and would fail on null if it were not set.
        myTemporaryOperationRow = opRow;
        BxPPSDataSets.BxPPSDataSet.ManufacturingOperationParametersDataTable result = BxPPSDataSet.Me.NewManufacturingOperationParametersDataTable();
        // The created and deleted lists are rebuilt on every call. SaveToDataTable and
        // SetCustomFieldsOnSave fill them while rows are copied out of the grid.
        myCreatedRows = new List<string>();
        myDeletedRows = new List<string>();
        SaveToDataTable(result, false);
        // AcceptChanges resets every row to Unchanged. The loop below then sets each state
        // explicitly, so the outcome depends only on the two lists.
        result.AcceptChanges();
        // Each row ends up in one of three states. Rows in the created list become Added, and rows
        // in the deleted list are only flagged HasBeenDeleted. Every other row is marked Modified,
        // so it is written back even if nothing changed.
        foreach (BxPPSDataSet.ManufacturingOperationParametersRow row in result)
        {
          if (myCreatedRows.Contains(row.Code))
            row.SetAdded();
          else if (myDeletedRows.Contains(row.Code))
            row.HasBeenDeleted = true;
          else
            row.SetModified();
        }
        return result;
      }

      /// <summary>
      /// Doplní pole ukládaného řádku parametru.
      /// </summary>
      /// <param name="row">Ukládaný řádek.</param>
      protected override void SetCustomFieldsOnSave(DataRow row)
      {
        BxPPSDataSet.ManufacturingOperationParametersRow rowToSave = (BxPPSDataSet.ManufacturingOperationParametersRow)row;
        // A parameter row that has a Code but no ParameterName is taken as a row removed from the
        // grid. Its name is reloaded from the database so the row still carries one, and its code
        // is recorded as deleted. This is skipped after a duplicate, because those rows are new.
        if (!ContainerForm.AfterDuplicate && !rowToSave.Code.IsEmpty() && rowToSave.ParameterName.IsEmpty())
        {
          BxPPSDataSet.ManufacturingOperationParametersRow srcRow = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().OperationParametersGetByKey(App.DBConnectionParams, rowToSave.Code);

          // If the stored parameter is not found, the name stays empty, but the code is still
          // listed as deleted.
          if (srcRow != null)
            rowToSave.ParameterName = srcRow.ParameterName;
          myDeletedRows.Add(rowToSave.Code);
        }
        // After a duplicate, the code is cleared so each parameter row is stored as a new record
        // instead of overwriting the source operation's rows.
        if (ContainerForm.AfterDuplicate)
        {
          rowToSave.Code = "";
        }

        base.SetCustomFieldsOnSave(row);
        // This runs after the base call, so the owning operation's code always wins over whatever
        // the base class wrote.
        rowToSave.OperationCode = myTemporaryOperationRow.OperationCode;
      }

      /// <summary>
      /// Naplní data v gridu.
      /// </summary>
      /// <param name="parameters">Předávaná tabulka obsahující data do gridu.</param>
      /// <param name="doFreeze">Aktivně zmrazit UI</param>
      public virtual void FillGrid(BxPPSDataSets.BxPPSDataSet.ManufacturingOperationParametersDataTable parameters, bool doFreeze)
      {
        // Loading comes first. DisableSomeFields then acts on the rows that are already in the
        // grid.
        LoadFromDataTable(parameters, doFreeze);
        DisableSomeFields();
      }
    }
    #endregion

    #region class OperationResReqGrid
    /// <summary>
    /// Grid s požadavky operace na pracovní zdroje.
    /// </summary>
    public class OperationResReqGrid : Grd_OperationResourceRequirementsGridBase
    {
      /// <summary>
      /// Kontejner systémového formuláře <see cref="Frm_ManufacturingOperation"/>.
      /// </summary>
      public new Frm_ManufacturingOperation ContainerForm
      {
        get
        {
          return (Frm_ManufacturingOperation)myContainerForm;
        }
      }

      /// <summary>
      /// Dočasný uložený operační řádek v Gridu.
      /// </summary>
      protected BxPPSDataSets.BxPPSDataSet.ManufacturingOperationRow myTemporaryOperationRow;

      #region platform-specific definitions
      /// <summary>
      /// Resource requirements data table.
      /// </summary>
      protected override DataTable myRequirementsDataTable
      {
        get
        {
          return BxPPSDataSet.Me.OperationResourceRequirements;
        }
      }

      /// <summary>
      /// Data column <see cref="BxPPSDataSet.OperationResourceRequirements.Code">OperationResourceRequirements.Code</see> mapped to data table <see cref="BxPPSDataSet.OperationResourceRequirements">OperationResourceRequirements</see>.
      /// </summary>
      protected override DataColumn myCodeDataColumn
      {
        get
        {
          return BxPPSDataSet.Me.OperationResourceRequirements.CodeColumn;
        }
      }

      /// <summary>
      /// Data column <see cref="BxPPSDataSet.OperationResourceRequirements.Name">OperationResourceRequirements.Name</see> mapped to data table <see cref="BxPPSDataSet.OperationResourceRequirements">OperationResourceRequirements</see>.
      /// </summary>
      protected override DataColumn myNameDataColumn
      {
        get
        {
          return BxPPSDataSet.Me.OperationResourceRequirements.NameColumn;
        }
      }

      /// <summary>
      /// Data column <see cref="BxPPSDataSet.OperationResourceRequirements.Feature">OperationResourceRequirements.Feature</see> mapped to data table <see cref="BxPPSDataSet.OperationResourceRequirements">OperationResourceRequirements</see>.
      /// </summary>
      protected override DataColumn myFeatureCodeDataColumn
      {
        get
        {
          return BxPPSDataSet.Me.OperationResourceRequirements.FeatureColumn;
        }
      }

      /// <summary>
      /// Data column <see cref="BxPPSDataSet.OperationResourceRequirements.FeatureNameTrans">OperationResourceRequirements.FeatureNameTrans</see> mapped to data table <see cref="BxPPSDataSet.OperationResourceRequirements">OperationResourceRequirements</see>.
      /// </summary>
      protected override DataColumn myFeatureNameDataColumn
      {
        get
        {
          return BxPPSDataSet.Me.OperationResourceRequirements.FeatureNameTransColumn;
        }
      }

      /// <summary>
      /// Data column <see cref="BxPPSDataSet.OperationResourceRequirements.ResourceCode">OperationResourceRequirements.ResourceCode</see> mapped to data table <see cref="BxPPSDataSet.OperationResourceRequirements">OperationResourceRequirements</see>.
      /// </summary>
      protected override DataColumn myResourceCodeDataColumn
      {
        get
        {
          return BxPPSDataSet.Me.OperationResourceRequirements.PreferredWorkCenterColumn;
        }
      }

      /// <summary>
      /// Data column <see cref="BxPPSDataSet.OperationResourceRequirements.ResourceNameTrans">OperationResourceRequirements.ResourceNameTrans</see> mapped to data table <see cref="BxPPSDataSet.OperationResourceRequirements">OperationResourceRequirements</see>.
      /// </summary>
      protected override DataColumn myResourceNameDataColumn
      {
        get
        {
          return BxPPSDataSet.Me.OperationResourceRequirements.PreferredResourceNameTransColumn;
        }
      }

      /// <summary>
      /// Data column <see cref="BxPPSDataSet.OperationResourceRequirements.IsMandatoryResource">OperationResourceRequirements.IsMandatoryResource</see> mapped to data table <see cref="BxPPSDataSet.OperationResourceRequirements">OperationResourceRequirements</see>.
      /// </summary>
      protected override DataColumn myIsMandatoryResourceDataColumn
      {
        get
        {
          return BxPPSDataSet.Me.OperationResourceRequirements.IsMandatoryResourceColumn;
        }
      }

      /// <summary>
      /// Data column <see cref="BxPPSDataSet.OperationResourceRequirements.ResourceType">OperationResourceRequirements.ResourceType</see> mapped to data table <see cref="BxPPSDataSet.OperationResourceRequirements">OperationResourceRequirements</see>.
      /// </summary>
      protected override DataColumn myResourceTypeDataColumn
      {
        get
        {
          return BxPPSDataSet.Me.OperationResourceRequirements.ResourceTypeColumn;
        }
      }

      /// <summary>
      /// Data column <see cref="BxPPSDataSet.OperationResourceRequirements.Amount">OperationResourceRequirements.Amount</see> mapped to data table <see cref="BxPPSDataSet.OperationResourceRequirements">OperationResourceRequirements</see>.
      /// </summary>
      protected override DataColumn myAmountDataColumn
      {
        get
        {
          return BxPPSDataSet.Me.OperationResourceRequirements.AmountColumn;
        }
      }

      /// <summary>
      /// Data column <see cref="BxPPSDataSet.OperationResourceRequirements.IsNeededForSetup">OperationResourceRequirements.IsNeededForSetup</see> mapped to data table <see cref="BxPPSDataSet.OperationResourceRequirements">OperationResourceRequirements</see>.
      /// </summary>
      protected override DataColumn myIsNeededForSetupDataColumn
      {
        get
        {
          return BxPPSDataSet.Me.OperationResourceRequirements.IsNeededForSetupColumn;
        }
      }

      /// <summary>
      /// Data column <see cref="BxPPSDataSet.OperationResourceRequirements.IsNeededForJob">OperationResourceRequirements.IsNeededForJob</see> mapped to data table <see cref="BxPPSDataSet.OperationResourceRequirements">OperationResourceRequirements</see>.
      /// </summary>
      protected override DataColumn myIsNeededForJobDataColumn
      {
        get
        {
          return BxPPSDataSet.Me.OperationResourceRequirements.IsNeededForJobColumn;
        }
      }

      /// <summary>
      /// Data column <see cref="BxPPSDataSet.OperationResourceRequirements.IsNeededForTeardown">OperationResourceRequirements.IsNeededForTeardown</see> mapped to data table <see cref="BxPPSDataSet.OperationResourceRequirements">OperationResourceRequirements</see>.
      /// </summary>
      protected override DataColumn myIsNeededForTeardownDataColumn
      {
        get
        {
          return BxPPSDataSet.Me.OperationResourceRequirements.IsNeededForTeardownColumn;
        }
      }
      #endregion

      /// <summary>
      /// Konstruktor.
      /// </summary>
      /// <param name="app">Aplikace.</param>
      /// <param name="parent">Parentní grafická komponenta.</param>
      /// <param name="layoutConditions">Podmínky pro layouting.</param>
      /// <param name="uid">UID formuláře na SBO.</param>
      /// <param name="rows">Počet řádků.</param>
      /// <param name="systemGrid">Systémový grid.</param>
      /// <param name="instanceParam">Parametr instance.</param>
      public OperationResReqGrid(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, string uid, int rows, bool systemGrid, object instanceParam)
        : base(app, parent, layoutConditions, uid, rows, systemGrid, instanceParam)
      {

      }

      /// <summary>
      /// Vrátí zapsané položky v gridu ve formátu DataTable pro typovanou tabulku <b><see cref="BxPPSDataSets.BxPPSDataSet.OperationResourceRequirements">OperationResourceRequirements</see></b>.
      /// </summary>
      /// <param name="opRow">Načtený operační řádek.</param>
      /// <returns>Načtená tabulka požadavků z Gridu.</returns>
      public BxPPSDataSets.BxPPSDataSet.OperationResourceRequirementsDataTable GetDataTable(BxPPSDataSets.BxPPSDataSet.ManufacturingOperationRow opRow)
      {
        myTemporaryOperationRow = opRow;
        BxPPSDataSets.BxPPSDataSet.OperationResourceRequirementsDataTable result = BxPPSDataSet.Me.NewOperationResourceRequirementsDataTable();
        myCreatedRows = new List<string>();
        myDeletedRows = new List<string>();
        SaveToDataTable(result, false);
        result.AcceptChanges();
        foreach (BxPPSDataSet.OperationResourceRequirementsRow row in result)
        {
          if (myCreatedRows.Contains(row.Code))
            row.SetAdded();
          else if (myDeletedRows.Contains(row.Code))
            row.HasBeenDeleted = true;
          else
            row.SetModified();
        }
        return result;
      }

      /// <summary>
      /// Pomocné funkce pro uložení data do grudu.
      /// </summary>
      /// <param name="row">Vkládaný řádek.</param>
      protected override void SetCustomFieldsOnSave(DataRow row)
      {
        BxPPSDataSet.OperationResourceRequirementsRow rowToSave = (BxPPSDataSet.OperationResourceRequirementsRow)row;
        // A requirement row with Code and Name but no Feature is treated as removed from the grid.
        // Its feature is reloaded from the database and its code is listed as deleted.
        if (!rowToSave.Code.IsEmpty() && !rowToSave.Name.IsEmpty())
        {
          if (rowToSave.Feature.IsEmpty())
          {
            BxPPSDataSets.BxPPSDataSet.OperationResourceRequirementsRow srcRow
              = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().OperationResourceRequirementsGetByKey(App.DBConnectionParams, rowToSave.Code);
            rowToSave.Feature = srcRow.Feature;
            myDeletedRows.Add(rowToSave.Code);
          }
        }

        base.SetCustomFieldsOnSave(row);
        // Requirement rows take the operation's Name, not its OperationCode. On Add, both are set
        // to the typed code before saving.
        rowToSave.OperationCode = myTemporaryOperationRow.Name;
      }
      /// <summary>
      /// Naplní data do gridu.
      /// </summary>
      /// <param name="requirements">Datová tabulka, obsahující data do gridu.</param>
      /// <param name="doFreeze">Aktivně zmrazit UI.</param>
      public virtual void FillGrid(BxPPSDataSets.BxPPSDataSet.OperationResourceRequirementsDataTable requirements, bool doFreeze)
      {
        // Distinct feature codes and, per resource type, distinct non-empty resource codes are
        // collected first. Each lookup below then runs as one query, not one per row.
        List<string> resFeaturList = new List<string>();
        BxDictionary<BxPPSDataSet.VVOperationResourceTypeEnum, List<string>> resCodeListForResType = new BxDictionary<BxPPSDataSet.VVOperationResourceTypeEnum, List<string>>();
        //Build the list of needed features, which will be materialized
        foreach (BxPPSDataSet.OperationResourceRequirementsRow row in requirements)
        {
          if (!resFeaturList.Contains(row.Feature))
            resFeaturList.Add(row.Feature);
          if (!resCodeListForResType.ContainsKey(row.ResourceType))
            resCodeListForResType.Add(row.ResourceType, new List<string>());
          if (!resCodeListForResType[row.ResourceType].Contains(row.PreferredWorkCenter) && !row.PreferredWorkCenter.IsEmpty())
            resCodeListForResType[row.ResourceType].Add(row.PreferredWorkCenter);
        }
        //materialize the features
        BxPPSDataSet.ResourceFeatureDataTable resFeatures = App.BLLModulesManager
          .GetManufacturingResourceManagementBLLModule().ResourceFeaturesQueryForFeatureList(App.DBConnectionParams, resFeaturList, 0);

        // A resource type that no row uses gets an empty table instead of a database query. The
        // later FindRowByCode calls then simply return null.
        BxPPSDataSet.WorkCenterDataTable workCenters
          = resCodeListForResType.ContainsKey(BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter)
          ? App.BLLModulesManager.GetMasterDataBLLModule().WorkCentersQueryByWorkCenterCodes(App.DBConnectionParams, resCodeListForResType[BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter])
          : BxPPSDataSet.Me.NewWorkCenterDataTable();

        BxPPSDataSet.EmpResourceDataTable buildingBlocks
          = resCodeListForResType.ContainsKey(BxPPSDataSet.VVOperationResourceTypeEnum.BuildingBlock)
          ? App.BLLModulesManager.GetBLLModule().DataTableQueryByCodes<BxPPSDataSet.EmpResourceDataTable>(App.DBConnectionParams, resCodeListForResType[BxPPSDataSet.VVOperationResourceTypeEnum.BuildingBlock])
          : BxPPSDataSet.Me.NewEmpResourceDataTable();

        BxPPSDataSet.ToolDataTable tools
          = resCodeListForResType.ContainsKey(BxPPSDataSet.VVOperationResourceTypeEnum.Tool)
          ? App.BLLModulesManager.GetMasterDataBLLModule().ToolsQueryByToolCodes(App.DBConnectionParams, resCodeListForResType[BxPPSDataSet.VVOperationResourceTypeEnum.Tool])
          : BxPPSDataSet.Me.NewToolDataTable();

        BxPPSDataSet.ConstraintDataTable constraints
          = resCodeListForResType.ContainsKey(BxPPSDataSet.VVOperationResourceTypeEnum.Constraint)
          ? App.BLLModulesManager.GetMasterDataBLLModule().ConstraintsQueryByConstraintCodes(App.DBConnectionParams, resCodeListForResType[BxPPSDataSet.VVOperationResourceTypeEnum.Constraint])
          : BxPPSDataSet.Me.NewConstraintDataTable();

        //find all
        foreach (BxPPSDataSet.OperationResourceRequirementsRow row in requirements)
        {
          // An unknown feature or resource leaves the translated name untouched, and the row is
          // still shown.
          BxPPSDataSet.ResourceFeatureRow feature = resFeatures.FindRowByCode(row.Feature);
          if (feature != null)
            row.FeatureNameTrans = feature.Name;

          switch (row.ResourceType)
          {
            case BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter:
              BxPPSDataSet.WorkCenterRow workCenter = workCenters.FindRowByCode(row.PreferredWorkCenter);
              if (workCenter != null)
                row.PreferredResourceNameTrans = workCenter.Name;
              break;
            case BxPPSDataSet.VVOperationResourceTypeEnum.BuildingBlock:
              BxPPSDataSet.EmpResourceRow buildingBlock = buildingBlocks.FindRowByCode(row.PreferredWorkCenter);
              if (buildingBlock != null)
                row.PreferredResourceNameTrans = buildingBlock.Name;
              break;
            case BxPPSDataSet.VVOperationResourceTypeEnum.Tool:
              BxPPSDataSet.ToolRow tool = tools.FindRowByCode(row.PreferredWorkCenter);
              if (tool != null)
                row.PreferredResourceNameTrans = tool.Name;
              break;
            case BxPPSDataSet.VVOperationResourceTypeEnum.Constraint:
              BxPPSDataSet.ConstraintRow constraint = constraints.FindRowByCode(row.PreferredWorkCenter);
              if (constraint != null)
                row.PreferredResourceNameTrans = constraint.Name;
              break;
            // Any resource type outside these four aborts the whole fill with an exception, so a
            // new enum value needs a case here.
            default:
              throw new Exception(BxPPSLocalization.C.ExceptionUnhandledResourceType(row.ResourceType.ToString()));
          }
        }

        // Names are resolved before LoadFromDataTable, so the grid shows them on first display.
        LoadFromDataTable(requirements, doFreeze);
        DisableSomeFields();
      }
    }
    #endregion
    /// <summary>
    /// Konstruktor formuláře pro operace.
    /// </summary>
    /// <param name="app">Odkaz na aplikaci.</param>
    /// <param name="itemCodeToDisplay">Kód položky</param>
    public Frm_ManufacturingOperation(BxApplication app, string itemCodeToDisplay)
      : base(app, FORM_TYPE_CODE, BxPPSLocalization.L.ManufacturingOperations, 800, 450, 6, null, null)
    {
      try
      {
        // The form is frozen for the whole construction so that intermediate mode and value
        // changes are not redrawn. UnFreeze runs even if loading throws.
        Freeze();
        // A null item code opens the form in Find mode. Any other code loads that item and must
        // belong to a manufacturing operation.
        if (itemCodeToDisplay == null)
        {
          FormMode = BxFormMode.Find;
          ClearValues();
          ((SAPbouiCOM.Form)SBOForm).ActiveItem = UIDToFocusInAddOrFindMode;
        }
        else
        {
          // Header fields are locked before loading. LoadDataForItem may switch to Add mode when
          // the item has no operation record yet.
          SetFieldsEditable(false);
          LoadDataForItem(itemCodeToDisplay);
        }
      }
      finally
      {
        UnFreeze();
      }
    }

    #region TXUDFForm
    /// <summary>
    /// Use TX User Defined Fields form
    /// </summary>
    public override bool UseTxUDFForm
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Primary key column of TX UDF form.
    /// </summary>
    public override DataColumn TxUDFFormPrimaryKeyColumn
    {
      get
      {
        return BxPPSDataSet.Me.ManufacturingOperation.OperationCodeColumn;
      }
    }

    /// <summary>
    /// Primary key item of TX UDF form.
    /// </summary>
    public override BxLabeledItem TxUDFFormPrimaryKeyItem
    {
      get
      {
        return myOperationCodeItem;
      }
    }
    #endregion

    /// <summary>
    /// Vyvolává se při klepnutí na tlačítko <b>Update</b>.
    /// </summary>
    /// <param name="eventData">Data tohoto události.</param>
    /// <param name="bubbleEvent">Signalizace, zda se má událost předávat dále jako Bubble event.</param>
    public override void OnUpdateButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      // Before the update proceeds, the row is reloaded from the database by Name, so
      // CurrentDataRow matches the stored state.
      base.OnUpdateButtonPressed(eventData, bubbleEvent);
      if (eventData.BeforeAction)
      {
        BxPPSDataSet.ManufacturingOperationRow currentRow = App.BLLModulesManager.GetBLLModule().ManufacturingOperationGetByItemCode(App.DBConnectionParams, CurrentDataRow.Name);
        LoadDataForDataRow(currentRow);
      }
    }
    /// <summary>
    /// Nastaví defaultní hodnoty pro operaci.
    /// </summary>
    protected virtual void SetDefaultValues()
    {
      // The defaults for a new operation are: break interval, outsourcable, and no time unit
      // caption until a unit is chosen.
      myOperationBreakItem.ValueAsInt = (int)BxPPSDataSet.VVOperationBreakType.ToInt(BxPPSDataSet.VVOperationBreakTypeEnum.BreakInterval);
      myIsOutsourcableItem.ValueAsBool = true;
      OnOperationTimeUoMErased();
      
      int grpCode = App.BLLModulesManager.GetMasterDataBLLModule().ItemGroupGetCodeByGroupName(App.DBConnectionParams, App.ServiceManager.ConfigService.ItemGroupForOperation);
      // An empty group code becomes -1. That is the key SetItemGroupValues gives the configured
      // group when it is not among the queried groups.
      if (grpCode.IsEmpty())
        grpCode = -1;
      myItemGroupItem.ValueAsInt = grpCode;
      InitSeriesCache(); 
      // The first series is preselected. The combo is disabled when no unlocked item series exist.
      myItemSeriesNameItem.ComboBox.Select(0, BoSearchKey.psk_Index);
      if (myItemSeriesCache.Count == 0)
        myItemSeriesNameItem.Enable = false;
    }

    /// <summary>
    /// Inicializuje informace o cached řadách.
    /// </summary>
    protected virtual void InitSeriesCache()
    {
      // The series cache is built only once per save cycle. SaveToDataRow sets it to null, so the
      // next call reloads the current next numbers.
      if (myItemSeriesCache == null)
      {
        myItemSeriesCache = new BxDictionary<int, Tuple<string, int, bool, string, string, int>>();
        // The query result replaces the empty dictionary. Keys are series numbers, and Item1 is
        // the text shown in the combo.
        myItemSeriesCache = App.BLLModulesManager.GetBLLModule().GetDocumentNumberingSeriesWithNextValueByTypeUnlocked(App.DBConnectionParams, BoObjectTypes.oItems);
        BxValidValues vv = new BxValidValues();
        foreach (var kvp in myItemSeriesCache)
          vv.Add(kvp.Key, kvp.Value.Item1);
        myItemSeriesNameItem.SetValidValues(vv, false);
        // A series can only be chosen in Add mode. Once an item exists, its series is fixed.
        myItemSeriesNameItem.EditableInAddMode = true;
        myItemSeriesNameItem.EditableInFindMode = false;
        myItemSeriesNameItem.EditableInOKMode = false;
      }
    }

    bool myAfterDuplicate;

    /// <summary>
    /// Naposledy nastavená výchozí skupina položek.
    /// </summary>
    string myDefaultGroupCache;

    /// <summary>
    /// Hodnota true, pokud právě probíhá obnovení výběru skupiny položek ve validaci.
    /// </summary>
    bool myIsInValidate;

    /// <summary>
    /// Hodnota true, pokud je tento formulář po použití funkcí duplikáty otevřen.
    /// </summary>
    public bool AfterDuplicate
    {
      get
      {
        return myAfterDuplicate;
      }
    }

    /// <summary>
    /// Handler  pro klepnutí na tlačítko <b>Add</b>.
    /// </summary>
    /// <param name="eventData">Data události klepnutí na tlačítko.</param>
    /// <param name="bubbleEvent">Signalizace zda se má událost předávat dále jako Bubble event.</param>
    public override void OnAddButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      // When Add is pressed before the action, the form is cleared and the defaults are reapplied,
      // ready for the next new operation.
      base.OnAddButtonPressed(eventData, bubbleEvent);
      if (eventData.BeforeAction)
      {
        try
        {
          Freeze();
          // User data sources are emptied before ClearValues, so no bound value from the previous
          // record survives into the defaults.
          EmptyAllBxPPSUserDataSources();
          ClearValues();
          SetDefaultValues();
          App.ShowGreenText(BxPPSLocalization.L.OperationHasBeenSuccessfullyCreated);
        }
        finally
        {
          UnFreeze();
        }
      }
    }

    
    /// <summary>
    /// Nastavuje menné hlavičky.
    /// </summary>
    /// <param name="editable">Příznak, zda mají být menné hlavičky edovatelné.</param>
    protected virtual void SetFieldsEditable(bool editable)
    {
      // Only the code and the outsourcable flag follow this switch. Other fields keep their own
      // mode-based editability.
      myOperationCodeItem.Enable = editable;
      myIsOutsourcableItem.Enable = editable;
    }

    /// <summary>
    /// Uživatelské rozhraní na controly, které mají dostat fokus v režimu Add nebo Find.
    /// </summary>
    protected override string UIDToFocusInAddOrFindMode
    {
      get
      {
        return myOperationCodeItem.DataEntryItem.UniqueID;
      }
    }

    /// <summary>
    /// Uživatelské rozhraní na controly, které mají dostat fokus v režimu OK.
    /// </summary>
    protected override string UIDToFocusInOkMode
    {
      get
      {
        return myOperationNameItem.DataEntryItem.UniqueID;
      }
    }

    /// <summary>
    /// Called when loading of the form is completed.
    /// </summary>
    protected override void OnLoadCompleted()
    {
      base.OnLoadCompleted();
      EnableFormPreferencesForFirstMatrix = false;
      // A layout loaded from SRF already holds the time unit values. Adding them again would
      // create duplicates.
      if (!LoadedFromSRF)
        FillComboBoxValues();
      // Column mappings are calculated after the combos exist, because they bind to the created
      // items.
      CalculateDataColumnMappings(BxPPSDataSet.Me.ManufacturingOperation);
      //Activate first tab
      if (ModuleSettings.MaCCEnabled)
        myResourceFeaturesPane.Folder.Select();
    }

    /// <summary>
    /// After load completed.
    /// </summary>
    protected override void AfterLoadCompleted()
    {
      base.AfterLoadCompleted();
      // Without multi-dimension allocation the requirements grid stays hidden. ClearValues and the
      // save checks also skip it.
      if (!App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation)
        myResourceRequirementsGrid.Visible = false;

      // The delete-row menu starts disabled. ItemEvent_ItemPressed enables it only on the cost
      // amount tab.
      EnableMatrixDeleteRowMenu = false;
    }

    /// <summary>
    /// Nastaví valid values pro combo box skupin položek podle kódu skupiny.
    /// </summary>
    /// <param name="groupNumber">Kód vybrané skupiny položek.</param>
    protected virtual void SetItemGroupValues(int groupNumber)
    {
      SetItemGroupValues(App.BLLModulesManager.GetMasterDataBLLModule().ItemGroupGetNameByGroupCode(App.DBConnectionParams, groupNumber));
    }

    /// <summary>
    /// Nastaví valid values pro combo box skupin položek.
    /// </summary>
    /// <param name="defaultGroup">Defaultní skupina položky.</param>
    protected virtual void SetItemGroupValues(string defaultGroup)
    {
      BxValidValues defsList = new BxValidValues();
      // An empty default name is passed as "" and never as null. The list holds groups with the
      // configured valuation method.
      var grpColl = App.BLLModulesManager.GetMasterDataBLLModule().ItemGroupsQueryByValuationMethodAndDefaultGroupName(App.DBConnectionParams, App.ServiceManager.ConfigService.OperationItemValuationMethod, defaultGroup.IsEmpty() ? "" : defaultGroup);
      //if grpColl is empty, no group exists for given method or opertion item group cannot be used, so it will be added
      List<string> tempList = new List<string>();
      foreach (BxPPSDataSet.ItemGroupRow row in grpColl)
      {
        if (!tempList.Contains(row.GroupNameSBO))
          tempList.Add(row.GroupNameSBO);
        defsList.Add(row.NumberSBO, row.GroupNameSBO);
      }
      // If the configured operation group is not among the results, it is added under key -1. The
      // user can then pick it, and it is created on save.
      if (!tempList.Contains(App.ServiceManager.ConfigService.ItemGroupForOperation))
        defsList.Add(-1, App.ServiceManager.ConfigService.ItemGroupForOperation);
      myItemGroupItem.SetValidValues(defsList, false);

      if (!defaultGroup.IsEmpty())
      {
        // The chosen default is cached. ItemEvent_Validate can then restore it if the combo loses
        // its selection.
        myItemGroupItem.ComboBox.Select(defaultGroup, BoSearchKey.psk_ByDescription);
        myDefaultGroupCache = defaultGroup;
      }
    }

    /// <summary>
    /// Vybere řadu položek v combo boxu řad.
    /// </summary>
    /// <param name="series">Defaultní řada položky.</param>
    protected virtual void SetItemSeriesValues(int series)
    {
      InitSeriesCache();

      // Series 0 means none stored, and the first entry is chosen. Any other value is selected by
      // key.
      if (!series.IsEmpty())
      {
        myItemSeriesNameItem.ComboBox.Select(series, BoSearchKey.psk_ByValue);
      }
      else
        myItemSeriesNameItem.ComboBox.Select(0, BoSearchKey.psk_Index);
    }

    /// <summary>
    /// Naplní combo boxy pro časovou jednotku operace.
    /// </summary>
    protected void FillComboBoxValues()
    {
      BxPPSDataSet.TimeUnitsDataTable timeUnits = App.BLLModulesManager.GetUnitConversionModule().TimeUnits;

      foreach (BxPPSDataSet.TimeUnitsRow timeUnit in timeUnits)
      {
        myOperationTimeUoMItem.ComboBox.ValidValues.Add(timeUnit.Code, timeUnit.Name);
      }
    }

    /// <summary>
    /// Clears the values in controls.
    /// </summary>
    protected void ClearValues()
    {
      // Each grid is emptied only when its feature is enabled, because the grid is created only
      // then.
      if (App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation)
        myResourceRequirementsGrid.Empty();
      if (App.ServiceManager.ConfigService.UseOperationParamsForPDC)
        myParametersGrid.Empty();
      if (ModuleSettings.MaCCEnabled)
        myCostAmountGrid.ClearAll();
      // The time base defaults to 1. Saving with 0 is rejected.
      myTimeBaseItem.ValueAsDecimal = 1.0M;

      // The configured default display unit is selected if the combo offers it. Otherwise the
      // first unit is used.
      string hours = App.ServiceManager.ConfigService.DisplayTimeUoMDefault;
      bool found = false;
      foreach (SAPbouiCOM.ValidValue time in myOperationTimeUoMItem.ComboBox.ValidValues) // looking for hours
      {
        if (time.Value == hours)
        {
          myOperationTimeUoMItem.ComboBox.Select(hours, BoSearchKey.psk_ByValue);
          found = true;
          break;
        }
      }
      if (!found)
      {
        myOperationTimeUoMItem.ComboBox.Select(0, BoSearchKey.psk_Index); // selects the first item of combobox
      }
    }

    /// <summary>
    /// Menu event handler for entering Add mode.
    /// </summary>
    /// <param name="eventData">Event data.</param>
    /// <param name="bubbleEvent">Bubble event validity flag.</param>
    public override void MenuEvent_AddMode(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
    {
      base.MenuEvent_AddMode(eventData, bubbleEvent);
      try
      {
        Freeze();
        
        // The code is blanked before the defaults are set, so a code from the previous record
        // cannot be reused.
        myOperationCodeItem.ValueAsString = "";
        ClearValues();
        SetFieldsEditable(true);
        SetDefaultValues();
        // Group and series are set after SetDefaultValues, so the configured operation group and
        // the first series end up selected.
        SetItemGroupValues(App.ServiceManager.ConfigService.ItemGroupForOperation);
        SetItemSeriesValues(0);
        // The click moves focus into the code field, so typing a code starts right away.
        myOperationCodeItem.DataEntryItem.Click();
      }
      finally
      {
        UnFreeze();
      }
    }

    /// <summary>
    /// Menu event handler for entering Find mode.
    /// </summary>
    /// <param name="eventData">Event data.</param>
    /// <param name="bubbleEvent">Bubble event validity flag.</param>
    public override void MenuEvent_FindMode(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
    {
      base.MenuEvent_FindMode(eventData, bubbleEvent);
      try
      {
        Freeze();
        // Captions are cleared before values, so no unit is shown next to the empty search fields.
        OnOperationTimeUoMErased();
        ClearValues();
        SetFieldsEditable(true);
      }
      finally
      {
        UnFreeze();
      }
    }

    //\\\///\\\///\\\ Methods /\\\///\\\///\\\... 
    /// <summary>
    /// Položka duplikované operace.
    /// </summary>
    protected BxPPSDataSet.ItemsRow myOperationItemToDuplicate;
    /// <summary>
    /// OnDuplicate
    /// </summary>
    protected override void OnDuplicate()
    {
      base.OnDuplicate();
      // The source item is kept so that saving the duplicate can copy item data from it. It is
      // cleared again after a successful save.
      myOperationItemToDuplicate = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, CurrentDataRow.Name);
      string oldCode = CurrentDataRow.Code;
      CurrentDataRow.SetCodeAndName(1, true);
      // Cost amounts are read before LoadDataForDataRow, which reloads the cost grid from the
      // database by operation code. They are then marked Added so they are saved as new rows for
      // the copy.
      BxPPSDataObjectSet.MaCCCostAmountObjectList costs = null;
      if (ModuleSettings.MaCCEnabled)
        costs = myCostAmountGrid.GetData();
      LoadDataForDataRow(CurrentDataRow);
      SetFieldsEditable(true);
      // Add mode is set after loading, because LoadDataForDataRow restores the mode it found on
      // entry.
      FormMode = BxFormMode.Add;
      if (ModuleSettings.MaCCEnabled)
      {
        App.BLLModulesManager.GetBLLModule().MaCCCostAmountSetAllAdded(costs);
        myCostAmountGrid.SetData(costs);
      }
      //Parameters of PDC
      if (App.ServiceManager.ConfigService.UseOperationParamsForPDC && CurrentDataRow.Parameters != null)
      {
        BxPPSDataSet.ManufacturingOperationParametersDataTable parDt = (BxPPSDataSet.ManufacturingOperationParametersDataTable)CurrentDataRow.Parameters.Clone();
        int reqCount = CurrentDataRow.Parameters.Count;
        string start;
        string stop;
        // A block of sequence codes as large as the parameter count is reserved. IncrementSequence
        // advances start through that block.
        App.ServiceManager.GetSequenceBlock(reqCount, out start, out stop);
        foreach (BxPPSDataSet.ManufacturingOperationParametersRow row in CurrentDataRow.Parameters)
        {
          var newRow = parDt.NewManufacturingOperationParametersRow();
          row.CloneRowTyped(newRow);
          newRow.Code = newRow.Name = BxPPS_BLL.BxPPS_BLLModulesManager.Get(App.DBConnectionParams).IncrementSequence(ref start);
          parDt.AddManufacturingOperationParametersRow(newRow);
        }
        ParametersGrid.FillGrid(parDt, true);
        // This flag stays set until an Add save or the load of a record resets it. Until then the
        // parameter grid keeps clearing codes on save.
        myAfterDuplicate = true;
      }
    }
    /// <summary>
    /// Removes the current record.
    /// </summary>
    protected override bool OnRemove()
    {
      // The base result is overridden when the item cannot be removed, and the reason returned by
      // the check is shown.
      bool result = base.OnRemove();
      string itemCode = myOperationCodeItem.ValueAsString;
      string message;
      if (App.BLLModulesManager.GetMasterDataBLLModule().ItemIsRemovable(App.DBConnectionParams, itemCode, out message))
      {
        // The operation record is deleted only if one exists for the item. An item without an
        // operation passes without a delete.
        if (App.BLLModulesManager.GetMasterDataBLLModule().ManufacturingOperationGetByItemCode(App.DBConnectionParams, itemCode, false) != null)
        {
          App.BLLModulesManager.GetMasterDataBLLModule().ManufacturingOperationDeleteByItemCode(App.DBConnectionParams, itemCode);

          // After a delete, the form moves on by activating this menu item.
          App.ActivateMenuItem("1281");
        }
      }
      else
      {
        result = false;
        App.ShowErrorText(message);
      }
      return result;
    }

    /// <summary>
    /// Handler pro menu event => Duplicate.
    /// </summary>
    /// <param name="eventData">Data události menu položky.</param>
    /// <param name="bubbleEvent">Signalizace, zda se má událost předávat dále jako Bubble event.</param>
    public override void MenuEvent_Duplicate(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
    {
      base.MenuEvent_Duplicate(eventData, bubbleEvent);
    }

    /// <summary>
    /// Initilizes controls on form when loading.
    /// </summary>
    public override void InitializeComponent()
    {
      BxItemBox inputBox = new BxItemBox(App, this, true, false, 0.5, new BxLayoutConditions(3, true, 5, false));
      myItemSeriesNameItem = inputBox.AddLabeledComboBox("Series", UID_ItemSeries, 0, BxLinkedObject.None, UID_ItemSeries, null, BxDataType.ValidValue, 20);
      myItemSeriesNameItem.ComboNoTranslation = true;
      SetItemSeriesValues(0);

      myOperationCodeItem = inputBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ManufacturingOperation.NameColumn, 2, BxLinkedObject.Items, BxPPSLocalization.L.OperationCode);//myOperationCode
      myOperationNameItem = inputBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ManufacturingOperation.DescriptionTransColumn, 0, BxLinkedObject.None, BxPPSLocalization.L.OperationName);//myOperationName
      inputBox = new BxItemBox(App, this, true, false, 0.5, new BxLayoutConditions(3, false, 5, true));

      myIsOutsourcableItem = inputBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ManufacturingOperation.IsOutsourcableTransColumn);//myIsOutsorcable
      myItemGroupItem = inputBox.AddLabeledComboBox(BxPPSLocalization.L.ItemGroup, UID_ItemGroup, 0, BxLinkedObject.None, UID_ItemGroup, null, BxDataType.ValidValue, 20);//myItemGroup
      myItemGroupItem.ComboNoTranslation = true;
      SetItemGroupValues("");

      inputBox = new BxItemBox(App, this, true, false, 0.5, new BxLayoutConditions(3, true, 5, false));
      myBeforeTimeItem = inputBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ManufacturingOperation.BeforeTimeConvertedTransColumn, 140);// myBeforeTimeItemCoded
      mySafetyTimeItem = inputBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ManufacturingOperation.SafetyTimeConvertedTransColumn, 140);// mySafetyTimeCoded  
      mySetupTimeItem = inputBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ManufacturingOperation.SetupTimeConvertedTransColumn, 140);// mySetupTimeCoded
      myJobTimeItem = inputBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ManufacturingOperation.JobTimeConvertedTransColumn, 140);// myJobTimeCoded
      myTeardownTimeItem = inputBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ManufacturingOperation.TeardownTimeConvertedTransColumn, 140);// myTeardownTimeCoded
      myAfterTimeItem = inputBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ManufacturingOperation.AfterTimeConvertedTransColumn, 140);// myAfterTimeCoded
      myTimeBaseItem = inputBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ManufacturingOperation.TimeBaseColumn);

      inputBox = new BxItemBox(App, this, true, false, 0.5, new BxLayoutConditions(3, false, 5, true));
      myOperationBreakItem = inputBox.AddLabeledComboBox(BxLibCore.BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ManufacturingOperation.OperationBreakColumn, false), BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ManufacturingOperation.OperationBreakColumn), 0, BxLinkedObject.None, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ManufacturingOperation.OperationBreakColumn), null, BxDataType.Integer, 11);
      if (!LoadedFromSRF)
      {
        //Fill valid values
        myOperationBreakItem.ComboBox.ValidValues.Add(BxPPSDataSet.VVOperationBreakType.ToInt(BxPPSDataSet.VVOperationBreakTypeEnum.NoBreak).ToString(), BxPPSLocalization.D.VVOperationBreakType_0);
        myOperationBreakItem.ComboBox.ValidValues.Add(BxPPSDataSet.VVOperationBreakType.ToInt(BxPPSDataSet.VVOperationBreakTypeEnum.BreakInterval).ToString(), BxPPSLocalization.D.VVOperationBreakType_3);
        myOperationBreakItem.ComboBox.ValidValues.Add(BxPPSDataSet.VVOperationBreakType.ToInt(BxPPSDataSet.VVOperationBreakTypeEnum.SetupBreakInterval).ToString(), BxPPSLocalization.D.VVOperationBreakType_1);
        myOperationBreakItem.ComboBox.ValidValues.Add(BxPPSDataSet.VVOperationBreakType.ToInt(BxPPSDataSet.VVOperationBreakTypeEnum.JobBreakInterval).ToString(), BxPPSLocalization.D.VVOperationBreakType_2);
        myOperationBreakItem.ComboBox.ValidValues.Add(BxPPSDataSet.VVOperationBreakType.ToInt(BxPPSDataSet.VVOperationBreakTypeEnum.TeardownBreakInterval).ToString(), BxPPSLocalization.D.VVOperationBreakType_5);
        myOperationBreakItem.ComboBox.ValidValues.Add(BxPPSDataSet.VVOperationBreakType.ToInt(BxPPSDataSet.VVOperationBreakTypeEnum.JobActivityBreakInterval).ToString(), BxPPSLocalization.D.VVOperationBreakType_4);

      }
      myOperationTimeUoMItem = inputBox.AddLabeledComboBox(BxLibCore.BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ManufacturingOperation.OperationTimeUoMColumn, false), BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ManufacturingOperation.OperationTimeUoMColumn), 0, BxLinkedObject.None, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ManufacturingOperation.OperationTimeUoMColumn), null, BxDataType.ValidValue, BxLibCore.BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSet.Me.ManufacturingOperation.OperationTimeUoMColumn));
      myIsParallelItem = inputBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ManufacturingOperation.IsParallelOperationColumn);
      myMaxParallelOperationsItem = inputBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ManufacturingOperation.MaxParallelOperationsColumn);

      myAllocationWindowItem = new BxPPSTimeUoMComboEditText(App, inputBox, BxPPSDataSet.Me.ManufacturingOperation.AllocationWindowColumn, false, BxPPSDataSet.Me.ManufacturingOperation.AllocationWindowUoMColumn);

      myMinJobQtyItem = inputBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ManufacturingOperation.MinJobQuantityColumn);

      BxUIComponent tabStripContainer = this;
      int extendedPaneWidth = 20;

      if (ModuleSettings.MaCCEnabled)
      {
        /*-- Tabbed Panes --*/
        myTabStrip = new BxTabStrip(App, this, new BxLayoutConditions(6, true, 5, false));

        myResourceFeaturesPane = new BxFolderPane(App, myTabStrip, BxPPSLocalization.L.ResourceFeatures, UID_FEATUREPANE, 6);
        myResourceFeaturesPane.FolderItem.Width += extendedPaneWidth;
        tabStripContainer = myResourceFeaturesPane;
      }
      inputBox = new BxItemBox(App, tabStripContainer, true, false, 0.5, new BxLayoutConditions(3, true, 5, false));
      myFeatureFKFieldSet = AddWorkCenterFeatureFKFieldSet(inputBox, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ManufacturingOperation.WorkCenterFeatureTransColumn), BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ManufacturingOperation.WorkCenterFeatureNameTransColumn), BxLibCore.BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ManufacturingOperation.WorkCenterFeatureTransColumn, false), true, true); //myFeature,myFeatureDescription 
      myIsMandatoryWorkCenterItem = inputBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ManufacturingOperation.IsMandatoryWorkCenterTransColumn);
      myWorkCenterFKFieldSet = AddWorkCenterFKFieldSet(inputBox, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ManufacturingOperation.PreferredWorkCenterTransColumn), BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ManufacturingOperation.PreferredWorkCenterNameTransColumn), BxLibCore.BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ManufacturingOperation.PreferredWorkCenterTransColumn, false), true, false); //myWorkCenter,myWorkCenterDescription 

      SBOFormItems.Item(BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ManufacturingOperation.DescriptionTransColumn)).SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 4, BoModeVisualBehavior.mvb_True);
      SBOFormItems.Item(BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ManufacturingOperation.IsOutsourcableTransColumn)).SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 4, BoModeVisualBehavior.mvb_True);

      myResourceRequirementsGrid = new OperationResReqGrid(App, tabStripContainer, new BxLayoutConditions(6, true, 5, false), UID_GRIDREQUIREMENTS, 9, false, null);
      if (ModuleSettings.MaCCEnabled)
      {

        myCostAmountPane = new BxFolderPane(App, myTabStrip, BxPPSLocalization.L.MaCCCostAmounts, UID_COSTAMOUNTPANE, 6);
        myCostAmountPane.FolderItem.Width += extendedPaneWidth;
        myCostAmountGrid = App.ServiceManager.UIFactory.NewGrd_MaCCCostAmount(myCostAmountPane, new BxLayoutConditions(6, true, 5, false), 12);
      }

      if (App.ServiceManager.ConfigService.UseOperationParamsForPDC)
      {
        myParametersPane = new BxFolderPane(App, myTabStrip, BxPPSLocalization.L.Parameters, UID_PARAMETERSPANE, 6);
        myParametersPane.FolderItem.Width += extendedPaneWidth;
        myParametersGrid = new OperationParametersGrid(App, myParametersPane, new BxLayoutConditions(6, true, 5, false), UID_GRIDPARAMETERS, 12, false, null);
      }
      //OKButton and Cancel button     
      AddOKButton();
      AddCancelButton();
      base.InitializeComponent();
    }

    /// <summary>
    /// Vrátí podmínku pro CFL vlastností pracovních center, omezenou na vybrané pracovní centrum.
    /// </summary>
    /// <param name="editTextUID">UID editačního pole.</param>
    /// <returns>Podmínka WHERE pro CFL.</returns>
    public override string WorkCenterFeatureGetWhereClauseForCFL(string editTextUID)
    {
      // Features offered in the choose list are limited to those linked to the chosen work center.
      // With no work center selected, the base condition applies.
      if (editTextUID == myFeatureFKFieldSet.DataEntryItemUniqueID)
      {
        string whereClause = "";
        string workCenter = myWorkCenterFKFieldSet.ValueAsString;
        if (!workCenter.IsEmpty())
        {
          // The work center value goes in through ClauseEQ, which builds the comparison used in
          // the subquery.
          whereClause = whereClause + BxPPSDataSet.Me.ResourceFeature.CodeColumn.QDBColumnName() + " IN ( SELECT " + BxPPSDataSet.Me.WorkCenterFeatures.FeatureColumn.QDBColumnName() + " FROM " + BxLibCore.BxCoreUtility.QDBTableName(BxPPSDataSet.Me.WorkCenterFeatures) + " WHERE " + BxPPSDataSet.Me.WorkCenterFeatures.WorkCenterColumn.ClauseEQ(workCenter) + ")";
        }
        if (!whereClause.IsEmpty())
          return whereClause;
      }
      return base.WorkCenterFeatureGetWhereClauseForCFL(editTextUID);
    }

    /// <summary>
    /// Vrátí podmínku pro CFL pracovních center, omezenou na vybranou vlastnost.
    /// </summary>
    /// <param name="editTextUID">UID editačního pole.</param>
    /// <returns>Podmínka WHERE pro CFL.</returns>
    public override string WorkCenterGetWhereClauseForCFL(string editTextUID)
    {
      // This mirrors the feature filter: work centers are limited to those that carry the chosen
      // feature.
      if (editTextUID == myWorkCenterFKFieldSet.DataEntryItemUniqueID)
      {
        string whereClause = "";
        string feature = myFeatureFKFieldSet.ValueAsString;
        if (!feature.IsEmpty())
        {
          whereClause = whereClause + BxPPSDataSet.Me.WorkCenter.CodeColumn.QDBColumnName() + " IN ( SELECT " + BxPPSDataSet.Me.WorkCenterFeatures.WorkCenterColumn.QDBColumnName() + " FROM " + BxLibCore.BxCoreUtility.QDBTableName(BxPPSDataSet.Me.WorkCenterFeatures) + " WHERE " + BxPPSDataSet.Me.WorkCenterFeatures.FeatureColumn.ClauseEQ(feature) + ")";
        }
        if (!whereClause.IsEmpty())
          return whereClause;
      }
      return base.WorkCenterGetWhereClauseForCFL(editTextUID);
    }

    /// <summary>
    /// Obsluha výběru hodnoty v combo boxu.
    /// </summary>
    /// <param name="eventData">Item event data.</param>
    /// <param name="bubbleEvent">Bubble event context and return value.</param>
    public override void ItemEvent_ComboSelect(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      base.ItemEvent_ComboSelect(eventData, bubbleEvent);
      if (!eventData.BeforeAction)
      {
        if (myOperationTimeUoMItem != null)
        {
          // Both the combo and its button UID count as a change of time unit.
          if (eventData.ItemUID == myOperationTimeUoMItem.ChooseFromListButtonUniqueID || eventData.ItemUID == myOperationTimeUoMItem.DataEntryItem.UniqueID)
          {
            string newTimeUoM = myOperationTimeUoMItem.ComboBox.Selected.Value;
            // Changing the unit converts the entered times, so each field keeps the same duration
            // in the new unit.
            OnOperationTimeUoMChanged(newTimeUoM, true);
          }
        }
        if (myItemSeriesNameItem != null)
        {
          if (eventData.ItemUID == myItemSeriesNameItem.ChooseFromListButtonChooseFromListUID || eventData.ItemUID == myItemSeriesNameItem.DataEntryItem.UniqueID)
          {
            mySelectedItemSeries = BxLibCore.BxCoreUtility.ToInt(myItemSeriesNameItem.ComboBox.Selected.Value);
            // Tuple layout: Item3 true means the code is entered by hand. Otherwise Item2, Item4,
            // Item5 and Item6 compose the next number, and the code field is locked.
            Tuple<string, int, bool, string, string, int> series = myItemSeriesCache[mySelectedItemSeries];
            if (series.Item3)
            {
              myOperationCodeItem.Enable = true;
            }
            else
            {
              myOperationCodeItem.ValueAsString = BxLibCore.BxCoreUtility.ComposeNewNumber(series.Item2, series.Item4, series.Item5, series.Item6);
              myOperationCodeItem.Enable = false;
            }
          }
        }
      }
    }

    /// <summary>
    /// OnCFLElementsPicked.
    /// </summary>
    /// <param name="result">Vybrané prvky.</param>
    /// <param name="context">Kontext CFL.</param>
    public override void OnCFLElementsPicked(DataTable result, BxCFLContextBase context)
    {
      // Only a pick from the operation code list loads a record. The first picked row's Name is
      // used as the item code.
      if (context.ItemUID == myOperationCodeItem.DataEntryItem.UniqueID)
      {
        if (result != null && result.Rows.Count > 0)
        {
          BxPPSDataSet.ManufacturingOperationRow operationRow = App.BLLModulesManager.GetMasterDataBLLModule().ManufacturingOperationGetByItemCode(App.DBConnectionParams, result.Rows[0][BxPPSDataSet.Me.ManufacturingOperation.NameColumn.ColumnName].ToString());
          // Ok mode is set before loading, so LoadDataForDataRow restores Ok afterwards.
          FormMode = BxFormMode.Ok;
          LoadDataForDataRow(operationRow);
          SetFieldsEditable(false);
        }
      }
      base.OnCFLElementsPicked(result, context);
    }

    /// <summary>
    /// Zpracování změny časové jednotky operace
    /// </summary>
    /// <param name="newOperationTimeUoM">Kód nové časové jednotky.</param>
    /// <param name="convertTimes">Hodnota true, pokud se mají provádět konverze.</param>
    protected void OnOperationTimeUoMChanged(string newOperationTimeUoM, bool convertTimes)
    {
      // The previous unit is read from the safety time caption before any caption is overwritten.
      // All six captions always hold the same unit.
      string timeUoMCode = mySafetyTimeItem.ValueSelectorAsStaticText.Caption;
      mySafetyTimeItem.ValueSelectorAsStaticText.Caption = newOperationTimeUoM;
      mySetupTimeItem.ValueSelectorAsStaticText.Caption = newOperationTimeUoM;
      myJobTimeItem.ValueSelectorAsStaticText.Caption = newOperationTimeUoM;
      myTeardownTimeItem.ValueSelectorAsStaticText.Caption = newOperationTimeUoM;
      myBeforeTimeItem.ValueSelectorAsStaticText.Caption = newOperationTimeUoM;
      myAfterTimeItem.ValueSelectorAsStaticText.Caption = newOperationTimeUoM;
      // An empty previous caption, as after OnOperationTimeUoMErased or on first load, means there
      // is no source unit, so only the captions change. With a linear conversion, 2 in hours
      // becomes 120 in minutes.
      if (convertTimes && !timeUoMCode.IsEmpty())
      {
        mySafetyTimeItem.ValueAsDecimal = App.BLLModulesManager.GetUnitConversionModule().ConvertFromTo(mySafetyTimeItem.ValueAsDecimal, timeUoMCode, newOperationTimeUoM);
        mySetupTimeItem.ValueAsDecimal = App.BLLModulesManager.GetUnitConversionModule().ConvertFromTo(mySetupTimeItem.ValueAsDecimal, timeUoMCode, newOperationTimeUoM);
        myJobTimeItem.ValueAsDecimal = App.BLLModulesManager.GetUnitConversionModule().ConvertFromTo(myJobTimeItem.ValueAsDecimal, timeUoMCode, newOperationTimeUoM);
        myTeardownTimeItem.ValueAsDecimal = App.BLLModulesManager.GetUnitConversionModule().ConvertFromTo(myTeardownTimeItem.ValueAsDecimal, timeUoMCode, newOperationTimeUoM);
        myBeforeTimeItem.ValueAsDecimal = App.BLLModulesManager.GetUnitConversionModule().ConvertFromTo(myBeforeTimeItem.ValueAsDecimal, timeUoMCode, newOperationTimeUoM);
        myAfterTimeItem.ValueAsDecimal = App.BLLModulesManager.GetUnitConversionModule().ConvertFromTo(myAfterTimeItem.ValueAsDecimal, timeUoMCode, newOperationTimeUoM);
      }
    }

    /// <summary>
    /// Zpracování vymazání hodnoty časové jednotky operace.
    /// </summary>
    protected void OnOperationTimeUoMErased()
    {
      // Empty captions mark the unit as unknown. The next change of unit then does not convert.
      mySafetyTimeItem.ValueSelectorAsStaticText.Caption = "";
      mySetupTimeItem.ValueSelectorAsStaticText.Caption = "";
      myJobTimeItem.ValueSelectorAsStaticText.Caption = "";
      myTeardownTimeItem.ValueSelectorAsStaticText.Caption = "";
      myBeforeTimeItem.ValueSelectorAsStaticText.Caption = "";
      myAfterTimeItem.ValueSelectorAsStaticText.Caption = "";
    }

    /// <summary>
    /// Kontrola při validatech určitých políček
    /// </summary>
    /// <param name="eventData">Item event data.</param>
    /// <param name="bubbleEvent">Bubble event context and return value.</param>
    public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      // The code checks run only when a new operation is entered and the form is not closing. Both
      // checks always run, so both errors can be shown.
      if (eventData.BeforeAction && eventData.ItemUID == myOperationCodeItem.DataEntryItemUniqueID && !myIsClosingForm && (FormMode == BxFormMode.Add))
      {
        string itemCode = myOperationCodeItem.ValueAsString;
        OperationAlreadyExistsCheck(bubbleEvent, itemCode);
        ItemAlreadyExistsCheck(bubbleEvent, itemCode);

        BxPPSDataSet.ItemsRow item = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, itemCode);
        // An existing regular item cannot be turned into an operation, and gets its own message.
        if (item != null && item.ItemRole == BxPPSDataSet.VVItemRoleEnum.Regular)
        {
          App.ShowErrorText(BxPPSLocalization.L.ItemAlreadyExistsCannotBeChangedIntoOperationFormat(itemCode));
          bubbleEvent.Value = false;
        }

      }

      if (eventData.BeforeAction && (eventData.FormMode == BxFormMode.Add || eventData.FormMode == BxFormMode.Update))
      {
        if (eventData.ItemUID == myAfterTimeItem.DataEntryItemUniqueID || eventData.ItemUID == myBeforeTimeItem.DataEntryItemUniqueID || eventData.ItemUID == myJobTimeItem.DataEntryItemUniqueID || eventData.ItemUID == mySetupTimeItem.DataEntryItemUniqueID || eventData.ItemUID == mySafetyTimeItem.DataEntryItemUniqueID || eventData.ItemUID == myTeardownTimeItem.DataEntryItemUniqueID)
        {
          // A time field must parse as a number that is zero or more. A negative value or text
          // blocks leaving the field.
          string cachedValue = GetFieldValue(eventData.ItemUID);
          bool failed = !cachedValue.DoubleParseable();
          if (!failed)
            failed = cachedValue.DoubleParse() < 0;
          if (failed)
          {
            App.ShowErrorText(BxPPSLocalization.L.ValueOfTIMEFIELDMustBePositiveNumberFormat(eventData.ItemUID));
            bubbleEvent.Value = false;
          }
        }
        else if (eventData.ItemUID == myFeatureFKFieldSet.DataEntryItemUniqueID)
        {
          // A preferred work center requires a feature. Clearing the feature while a work center
          // is set is refused.
          if (!GetFieldValue(myWorkCenterFKFieldSet.DataEntryItemUniqueID).IsEmpty() && GetFieldValue(myFeatureFKFieldSet.DataEntryItemUniqueID).IsEmpty())
          {
            App.ShowErrorText(BxPPSLocalization.L.FeatureShouldBeFilledForPreferredWorkCenter);
            bubbleEvent.Value = false;
          }
        }
      }

      if (!eventData.BeforeAction)
      {
        if (!myIsInValidate)
        {
          // After validation, a group combo left without a selection gets the cached default back.
          if (myDefaultGroupCache != null)
          {
            if (myItemGroupItem.DataEntryAsComboBox.ValidValues != null)
            {
              if (myItemGroupItem.ComboBox.Selected == null)
              {
                // The flag stops the Select below from re-entering this block through the events
                // it raises.
                myIsInValidate = true;
                // Selecting changes the form mode, so the old mode is restored. This stops the
                // form from appearing edited.
                BoFormMode oldMode = SBOForm.Mode;
                myItemGroupItem.ComboBox.Select(myDefaultGroupCache, BoSearchKey.psk_ByDescription);
                SBOForm.Mode = oldMode;
                // The cache is cleared so the restore happens only once per default set.
                myDefaultGroupCache = null;
                myIsInValidate = false;
              }
            }
          }
        }
      }

      base.ItemEvent_Validate(eventData, bubbleEvent);
    }

    /// <summary>
    /// Kontrola existence operace.
    /// </summary>
    /// <param name="bubbleEvent">Bubble event context and return value.</param>
    /// <param name="opCode">Kód operace.</param>
    /// <returns>True, pokud v systému již existuje taková operace, jinak False.</returns>
    bool OperationAlreadyExistsCheck(BxBubbleEvent bubbleEvent, string opCode)
    {
      BxPPSDataSet.ManufacturingOperationRow operationRow = App.BLLModulesManager.GetMasterDataBLLModule().ManufacturingOperationGetByItemCode(App.DBConnectionParams, opCode);
      if (operationRow != null)
      {
        App.ShowErrorText(BxPPSLocalization.L.OperationAlreadyExistsFormat(opCode));
        bubbleEvent.Value = false;
        return true;
      }
      return false;
    }
    /// <summary>
    /// Kontrola existence položky.
    /// </summary>
    /// <param name="bubbleEvent">Bubble event context and return value.</param>
    /// <param name="itemCode">Kód položky.</param>
    /// <returns>True, pokud již existuje položka s daným kódem, jinak False.</returns>
    bool ItemAlreadyExistsCheck(BxBubbleEvent bubbleEvent, string itemCode)
    {
      BxPPSDataSet.ItemsRow itemRow = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, itemCode);
      if (itemRow != null)
      {
        App.ShowErrorText(BxPPSLocalization.L.ItemAlreadyExistsFormat(itemCode));
        bubbleEvent.Value = false;
        return true;
      }

      return false;
    }

    /// <summary>
    /// ItemEvent_ChooseFromList události
    /// </summary>
    /// <param name="eventData">Item event data.</param>
    /// <param name="bubbleEvent">Bubble event context and return value.</param>
    public override void ItemEvent_ChooseFromList(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      base.ItemEvent_ChooseFromList(eventData, bubbleEvent);
      if (bubbleEvent.Value)
      {
        if (eventData.BeforeAction)
        {
          if (eventData.ItemUID == myItemGroupItem.DataEntryItemUniqueID || eventData.ItemUID == myItemGroupItem.ChooseFromListButtonUniqueID)
          {
            // The item group list shows only groups whose inventory valuation method (InvntSys)
            // equals the configured operation method.
            SAPbouiCOM.Conditions cnds = new SAPbouiCOM.ConditionsClass();
            SAPbouiCOM.Condition cnd;
            cnd = cnds.Add();
            cnd.BracketOpenNum = 1;
            cnd.Alias = "InvntSys";
            cnd.Operation = BoConditionOperation.co_EQUAL;
            cnd.CondVal = App.ServiceManager.ConfigService.OperationItemValuationMethod;
            cnd.BracketCloseNum = 1;
            SBOFormChooseFromLists.Item(myItemGroupItem.CFL.ID).SetConditions(cnds);
          }
        }
      }
    }

    /// <summary>
    /// Obsluha události button pressed.
    /// </summary>
    /// <param name="eventData">Item event data.</param>
    /// <param name="bubbleEvent">Bubble event data a výsledek obsluhy.</param>
    public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      if (eventData.BeforeAction)
      {
        if (eventData.ItemUID == OKButtonID)// proklik OK v rezimu UPDATE_MODE
        {
          if (FormMode == BxFormMode.Add || FormMode == BxFormMode.Update)
          {
            try
            {
              // The flag marks that a save is running while the checks below run. PressTab commits
              // the field being edited first, so its validation runs and its value is read.
              myUpdatingInProgress = true;
              PressTab();
              string feature = myFeatureFKFieldSet.ValueAsString;

              // The entered feature must have at least one linked work center, or the save stops.
              BxPPSDataSet.WorkCenterDataTable workCenters = App.BLLModulesManager.GetMasterDataBLLModule().WorkCentersQueryForFeature(App.DBConnectionParams, feature, true);

              if (workCenters == null || workCenters.Count == 0)
              {
                App.ShowErrorText(BxPPSLocalization.L.ResourceFeatureDoesntHaveLinkedWorkCenterFormat(feature));
                bubbleEvent.Value = false;
                return;
              }

              // A time base of 0 is refused.
              if (myTimeBaseItem.ValueAsDecimal == 0)
              {
                App.ShowBlueText(BxPPSLocalization.L.ValidValueOfFieldCanNotBeAGivenValueFormat(((SAPbouiCOM.StaticText)myTimeBaseItem.LabelItem.Specific).Caption, myTimeBaseItem.ValueAsDecimal.ToString()));
                bubbleEvent.Value = false;
                return;
              }

              //adding Data from Screen to Operation captions
              BxPPSDataSet.ManufacturingOperationDataTable opDt = BxPPSDataSet.Me.NewManufacturingOperationDataTable();
              BxPPSDataSet.ManufacturingOperationRow opRow = opDt.NewManufacturingOperationRow();
              if (FormMode == BxFormMode.Add)
              {
                string opCode = myOperationCodeItem.ValueAsString;
                // Existence is checked again on save, because the field's validation may not have
                // run for the current code.
                if (OperationAlreadyExistsCheck(bubbleEvent, opCode) || ItemAlreadyExistsCheck(bubbleEvent, opCode))
                {
                  bubbleEvent.Value = false;
                  return;
                }
                // The parameter rows take their operation code from this row while it is saved.
                opRow.OperationCode = opCode;
                SaveToDataRow(opRow);
                myAfterDuplicate = false;
                // Code is left empty for a new operation. Name and OperationCode both carry the
                // typed code, and an empty code stops the save.
                opRow.Code = "";
                opRow.OperationCode = opRow.Name = myOperationCodeItem.ValueAsString;

                if (opRow.Name.IsEmpty())
                {
                  App.ShowErrorText(BxPPSLocalization.L.MustDefineOperationCode);
                  bubbleEvent.Value = false;
                  return;
                }
              }
              else
              {
                // On update, the current row is cloned first, so columns without a control on the
                // form keep their stored values.
                CurrentDataRow.CloneRowTyped(opRow);
                SaveToDataRow(opRow);
              }
              // This check runs after SaveToDataRow, which fills JobTimeInSeconds. A job time of
              // zero or less is refused in any unit.
              if (opRow.JobTimeInSeconds <= 0.0M)
              {
                App.ShowErrorText(BxPPSLocalization.L.JobTimeMustBeGreaterThan0);
                bubbleEvent.Value = false;
                return;
              }
              if (myFeatureFKFieldSet.ValueAsString.IsEmpty())
              {
                App.ShowErrorText(BxPPSLocalization.L.WorkCenterFeatureCanNotBeEmpty);
                bubbleEvent.Value = false;
                return;
              }
              //MaCC
              if (ModuleSettings.MaCCEnabled && !myCostAmountGrid.ValidateData())
              {
                bubbleEvent.Value = false;
                return;
              }
              if (App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation && myResourceRequirementsGrid != null)
              {
                ResourceRequirementsGrid.ValidateAmounts(bubbleEvent);

                if (!bubbleEvent.Value)
                {
                  return;
                }
              }

              // Break type 0 means nothing is selected.
              if (myOperationBreakItem.ValueAsInt == 0)
              {
                App.ShowErrorText(BxPPSLocalization.L.OperationBreakTypeMustBeSet); // pokud nezadame  break type
                bubbleEvent.Value = false;
                return;
              }
              // Job, job-activity and teardown break intervals are refused under multi-dimension
              // allocation. The same set is refused below for parallel operations.
              if (App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation && (myOperationBreakItem.ValueAsInt == (int)BxPPSDataSet.VVOperationBreakTypeEnum.TeardownBreakInterval || myOperationBreakItem.ValueAsInt == (int)BxPPSDataSet.VVOperationBreakTypeEnum.JobBreakInterval || myOperationBreakItem.ValueAsInt == (int)BxPPSDataSet.VVOperationBreakTypeEnum.JobActivityBreakInterval))
              {
                App.ShowErrorText(BxPPSLocalization.L.ThisKindOfOperationBreakTypeIsNotAllowedInMultiDimensionalAllocationEnvironment);
                bubbleEvent.Value = false;
                return;
              }
              if (myIsParallelItem.Checked && (myOperationBreakItem.ValueAsInt == (int)BxPPSDataSet.VVOperationBreakTypeEnum.TeardownBreakInterval || myOperationBreakItem.ValueAsInt == (int)BxPPSDataSet.VVOperationBreakTypeEnum.JobBreakInterval || myOperationBreakItem.ValueAsInt == (int)BxPPSDataSet.VVOperationBreakTypeEnum.JobActivityBreakInterval))
              {
                App.ShowErrorText(BxPPSLocalization.L.ThisKindOfOperationBreakTypeIsNotAllowedIfParallelAllocationIsEnabled);
                bubbleEvent.Value = false;
                return;
              }

              if (opRow.IsMandatoryWorkCenterTrans && opRow.PreferredWorkCenterTrans.IsEmpty())
              {
                App.ShowErrorText(BxPPSLocalization.L.WorkCenterIsMandatoryButEmptyForOperationFormat(opRow.Name));
                bubbleEvent.Value = false;
                return;
              }

              // The group code taken from the combo may be the -1 placeholder. It is replaced
              // below by the code found for the group name.
              opRow.ItemGroupCodeTrans = myItemGroupItem.ValueAsInt;
              opRow.ItemGroupNameTrans = myItemGroupItem.ComboBox.Selected.Description;
              opDt.AddManufacturingOperationRow(opRow);

              if (!App.BLLModulesManager.GetMasterDataBLLModule().ItemGroupOperationExists(App.DBConnectionParams, opRow.ItemGroupNameTrans))
              {
                // Answer 1 is Yes, which creates the group and refreshes the combo. No continues
                // the save without creating it.
                int answer = App.MessageBox(BxPPSLocalization.L.ItemGroupDoesntExistDoYouWantToCreateFormat(opRow.ItemGroupNameTrans), 1, BxPPSLocalization.L.Yes, BxPPSLocalization.L.No);
                switch (answer)
                {
                  case 1:
                    App.AddOperationItemGroup(opRow.ItemGroupNameTrans, App.ServiceManager.ConfigService.OperationItemValuationMethod);
                    SetItemGroupValues(opRow.ItemGroupNameTrans);
                    break;
                }
              }
              // The group code is looked up again by name after a possible creation.
              opRow.ItemGroupCodeTrans = App.BLLModulesManager.GetMasterDataBLLModule().ItemGroupGetCodeByGroupName(App.DBConnectionParams, opRow.ItemGroupNameTrans);
              string wareHouseCode = App.ServiceManager.ConfigService.DefaultWarehouseForOperationItem;
              // The configured default warehouse must exist, or the item cannot be created. The
              // message goes to both the status bar and a dialog.
              if (!App.BLLModulesManager.GetMasterDataBLLModule().WarehousesExists(App.DBConnectionParams, wareHouseCode))
              {
                App.ShowErrorText(BxPPSLocalization.L.WarehouseConfiguredInSettingsDoesNotExistsFormat(wareHouseCode));
                App.MessageBox(BxPPSLocalization.L.WarehouseConfiguredInSettingsDoesNotExistsFormat(wareHouseCode));
                bubbleEvent.Value = false;
                return;
              }

              // One call creates or updates the item and the operation. It takes the duplicate
              // source, the cost amounts when enabled, the warehouse and the valuation method.
              App.BLLModulesManager.GetMasterDataBLLModule().ManufacturingOperationItemsCreateOrUpdate(App.DBConnectionParams, opDt, myOperationItemToDuplicate, ModuleSettings.MaCCEnabled ? myCostAmountGrid.GetData() : null, wareHouseCode, App.ServiceManager.ConfigService.OperationItemValuationMethod);
              myOperationItemToDuplicate = null;
            }
            finally
            {
              myUpdatingInProgress = false;
            }
          }
        }
      }
      else
      {
        // The delete-row menu is enabled only on the cost amount tab. The features and parameters
        // tabs keep it off.
        if (eventData.ItemUID == UID_FEATUREPANE)
        {
          EnableMatrixDeleteRowMenu = false;
        }
        else if (eventData.ItemUID == UID_COSTAMOUNTPANE)
        {
          EnableMatrixDeleteRowMenu = true;
        }
        else if (eventData.ItemUID == UID_PARAMETERSPANE)
        {
          EnableMatrixDeleteRowMenu = false;
        }
      }

      base.ItemEvent_ItemPressed(eventData, bubbleEvent);
    }

    /// <summary>
    /// Nastaví skupinu položek pro operaci.
    /// </summary>
    /// <param name="opRow">Operační řádek.</param>
    private void UpdateItemGroupForOperation(BxPPSDataSet.ManufacturingOperationRow opRow)
    {
      App.BLLModulesManager.GetMasterDataBLLModule().ItemGroupUpdateForOperation(App.DBConnectionParams, opRow.OperationCode, App.ServiceManager.ConfigService.ItemGroupForOperation);
    }

    /// <summary>
    /// Funkce pro uložení data do DataTable.
    /// </summary>
    /// <param name="row">Vstupní row.</param>
    protected override void SaveToDataRow(DataRow row)
    {
      // The base class fills the displayed values first. The stored times in seconds are then
      // derived from them and the chosen unit.
      base.SaveToDataRow(row);

      BxUnitConversionModule converter = App.BLLModulesManager.GetUnitConversionModule();
      BxPPSDataSet.ManufacturingOperationRow parsedRow = (BxPPSDataSet.ManufacturingOperationRow)row;

      // Times are stored in seconds. With hours selected, 1.5 becomes 5400.
      parsedRow.BeforeTimeInSeconds = converter.ConvertToBaseTime(parsedRow.BeforeTimeConvertedTrans, parsedRow.OperationTimeUoM);
      parsedRow.AfterTimeInSeconds = converter.ConvertToBaseTime(parsedRow.AfterTimeConvertedTrans, parsedRow.OperationTimeUoM);
      parsedRow.SafetyTimeInSeconds = converter.ConvertToBaseTime(parsedRow.SafetyTimeConvertedTrans, parsedRow.OperationTimeUoM);
      parsedRow.SetupTimeInSeconds = converter.ConvertToBaseTime(parsedRow.SetupTimeConvertedTrans, parsedRow.OperationTimeUoM);
      parsedRow.JobTimeInSeconds = converter.ConvertToBaseTime(parsedRow.JobTimeConvertedTrans, parsedRow.OperationTimeUoM);
      parsedRow.TeardownTimeInSeconds = converter.ConvertToBaseTime(parsedRow.TeardownTimeConvertedTrans, parsedRow.OperationTimeUoM);
      // Each grid property is null when its grid was not created, and then that part is skipped.
      if (ResourceRequirementsGrid != null)
        parsedRow.ResourceRequirements = ResourceRequirementsGrid.GetDataTable(parsedRow);

      if (ParametersGrid != null)
        parsedRow.Parameters = ParametersGrid.GetDataTable(parsedRow);

      // The series chosen in the combo is carried into the row. The cache is then dropped, so the
      // next use reloads fresh next numbers.
      parsedRow.ItemSeriesTrans = mySelectedItemSeries;
      myItemSeriesCache = null;
    }

    /// <summary>
    /// Funkce pro načtení dat z DataTable.
    /// </summary>
    /// <param name="row">Vstupní row.</param>
    protected override void LoadFromDataRow(DataRow row)
    {
      BxUnitConversionModule converter = App.BLLModulesManager.GetUnitConversionModule();
      BxPPSDataSet.ManufacturingOperationRow parsedRow = (BxPPSDataSet.ManufacturingOperationRow)row;

      // The display values are converted before base.LoadFromDataRow, so the controls bound to
      // them receive the values in the operation's unit.
      parsedRow.BeforeTimeConvertedTrans = converter.ConvertFromBaseTime(parsedRow.BeforeTimeInSeconds, parsedRow.OperationTimeUoM);
      parsedRow.AfterTimeConvertedTrans = converter.ConvertFromBaseTime(parsedRow.AfterTimeInSeconds, parsedRow.OperationTimeUoM);
      parsedRow.SafetyTimeConvertedTrans = converter.ConvertFromBaseTime(parsedRow.SafetyTimeInSeconds, parsedRow.OperationTimeUoM);
      parsedRow.SetupTimeConvertedTrans = converter.ConvertFromBaseTime(parsedRow.SetupTimeInSeconds, parsedRow.OperationTimeUoM);
      parsedRow.JobTimeConvertedTrans = converter.ConvertFromBaseTime(parsedRow.JobTimeInSeconds, parsedRow.OperationTimeUoM);
      parsedRow.TeardownTimeConvertedTrans = converter.ConvertFromBaseTime(parsedRow.TeardownTimeInSeconds, parsedRow.OperationTimeUoM);

      base.LoadFromDataRow(row);

      // A Code that does not convert to a positive sequence number is treated as a record not yet
      // saved. The operation code field is then blanked. Otherwise the item group is read from the
      // item itself, because the row does not carry it.
      if (BxPPS_BLL.BxPPS_BLLModulesManager.Get(App.DBConnectionParams).SequenceToLong(parsedRow.Code) <= 0L)
        myOperationCodeItem.ValueAsString = "";
      else
      {
        //the number in the doctype item is not in the datarow => therefore the dt has to be queried
        BxPPSDataSet.ItemsRow itemDt = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, parsedRow.Name);
        myItemGroupItem.ValueAsInt = itemDt.ItemsGroupCodeSBO;
      }
      // Work center requirements are excluded. The grid shows only the other resource types.
      BxPPSDataSet.OperationResourceRequirementsDataTable resReqDt = parsedRow.ResourceRequirements.FindRowsByResourceTypeNotWorkCenter();
      if (ResourceRequirementsGrid != null)
        ResourceRequirementsGrid.FillGrid(resReqDt, false);

      if (ParametersGrid != null)
        ParametersGrid.FillGrid(parsedRow.Parameters, false);
     
    }

    /// <summary>
    /// Naplní data do formuláře.
    /// </summary>
    /// <param name="row">Vstupní DataRow.</param>
    protected override void LoadDataForDataRow(DataRow row)
    {
      base.LoadDataForDataRow(row);
      // A record loaded ends a duplicate that was not saved; OnDuplicate sets the flag again after its load.
      myAfterDuplicate = false;

      // The type is checked only after the base call has run with the row.
      if (!(row is BxPPSDataSet.ManufacturingOperationRow))
        throw new Exception(BxPPSLocalization.L.WrongType);

      BxPPSDataSet.ManufacturingOperationRow operationRow = (BxPPSDataSet.ManufacturingOperationRow)row;

      try
      {
        Freeze();

        // Loading and SetFieldsEditable change the form mode. The mode found on entry is restored
        // at the end.
        BxFormMode oldMode = FormMode;
        // A null MaxParallelOperations is set to 0 before binding.
        if (BxLibCore.BxCoreUtility.IsNullInt(operationRow.MaxParallelOperations))
          operationRow.MaxParallelOperations = 0;
        LoadFromDataRow(row);
        // convertTimes is false because the values are already converted for this unit. Only the
        // captions are updated.
        OnOperationTimeUoMChanged(operationRow.OperationTimeUoM, false);

        SetFieldsEditable(false);
        BxPPSDataSet.ItemsRow item = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, operationRow.Name);
        if (item != null)
        {
          // Group and series are set only when the item exists.
          SetItemGroupValues(item.ItemsGroupCodeSBO);
          SetItemSeriesValues(operationRow.ItemSeriesTrans);
        }
        // CurrentDataRow is set after the fields are loaded. The UDF form then loads by
        // OperationCode.
        CurrentDataRow = operationRow;
        TxUDFFormLoadFromDataBase(operationRow.OperationCode);
        FormMode = oldMode;
      }
      finally
      {
        UnFreeze();
      }
      // Cost amounts are loaded outside the freeze, by operation code.
      if (ModuleSettings.MaCCEnabled)
        myCostAmountGrid.SetData(App.BLLModulesManager.GetBLLModule().MaCCCostAmountQuery(App.DBConnectionParams, BxPPSDataSet.MaCCCostAmountRow.ParentEnum.ManufacturingOperation, operationRow.OperationCode));
    }

    /// <summary>
    /// Zavolá funkci LoadDataForDataRow na základě kódu zadané operace.
    /// </summary>
    /// <param name="itemCode">Kód položky.</param>
    protected void LoadDataForItem(string itemCode)
    {
      BxPPSDataSet.ItemsRow item = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, itemCode);
      if (item != null)
      {
        // An item of any other role is refused with an exception.
        if (item.ItemRole != BxPPSDataSet.VVItemRoleEnum.ManufacturingOperation)
          throw new Exception(BxPPSLocalization.L.ItemMustBeOperationFormat(itemCode));

        
          BxPPSDataSet.ManufacturingOperationRow operationRow = App.BLLModulesManager.GetBLLModule().ManufacturingOperationGetByItemCode(App.DBConnectionParams, item.ItemCodeSBO);
          // An operation item with no operation record opens in Add mode, with code and name taken
          // from the item.
          if (operationRow != null)
          {
            LoadDataForDataRow(operationRow);
            FormMode = BxFormMode.Ok;
          }
          else
          {
            myOperationCodeItem.ValueAsString = item.ItemCodeSBO;
            myOperationNameItem.ValueAsString = item.ItemNameSBO;
            FormMode = BxFormMode.Add;
            CurrentDataRow = null;
          }
        
      }
      else
      if (itemCode != null)
        throw new Exception(BxPPSLocalization.L.NoItemFoundForCodeFormat(itemCode));
    }

    /// <summary>
    /// Handler akce button Find.
    /// </summary>
    /// <param name="eventData">Data události buttonu.</param>
    /// <param name="bubbleEvent">Signalizace, zda se má událost předávat dále jako Bubble event.</param>
    public override void OnFindButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      base.OnFindButtonPressed(eventData, bubbleEvent);
      if (!eventData.BeforeAction)
      {
        string operationCodeFind = (myOperationCodeItem.ValueAsString);
        // With no group selected, -1 means no group filter.
        int itemGroupFind = (myItemGroupItem.ComboBox.Selected == null) ? -1 : Int32.Parse(myItemGroupItem.ComboBox.Selected.Value);
        BxPPSDataSet.ManufacturingOperationDataTable operationDt = App.BLLModulesManager.GetBLLModule().ManufacturingOperationSearch(App.DBConnectionParams, operationCodeFind);
        List<string> itemCodesInOperations = new List<string>();
        foreach (BxPPSDataSet.ManufacturingOperationRow row in operationDt)
        {
          itemCodesInOperations.Add(row.OperationCode);
        }
        // With more than one match, the result is replaced by the matched operations whose code is
        // an item of the selected group, loaded with requirements and parameters. A single match is
        // not filtered by group.
        if (itemCodesInOperations.Count > 1)
        {
          BxPPSDataSet.ItemsDataTable itemDt = App.BLLModulesManager.GetBLLModule().ItemsQuery(App.DBConnectionParams, true, itemGroupFind < 0 ? null : BxPPSDataSet.Me.Items.ItemsGroupCodeSBOColumn.ClauseEQ(itemGroupFind));
          List<string> itemCodesInGroup = new List<string>();
          foreach (BxPPSDataSet.ItemsRow item in itemDt)
          {
            itemCodesInGroup.Add(item.ItemCodeSBO);
          }
          itemCodesInOperations.RemoveAll(code => !itemCodesInGroup.Contains(code));
          if (itemCodesInOperations.Count > 0)
            operationDt = App.BLLModulesManager.GetBLLModule().ManufacturingOperationsQueryWithRequirementsAndParameters(App.DBConnectionParams, BxPPSDataSet.Me.ManufacturingOperation.OperationCodeColumn.ClauseIN(itemCodesInOperations), null);
          else
            operationDt = new BxPPSDataSet.ManufacturingOperationDataTable();
        }
        if (operationDt != null)
        {
          // No match shows an error, and one match loads directly. Several matches open a choose
          // list over the found operations.
          switch (operationDt.Count)
          {
            case 0:
              App.ShowErrorText(BxPPSLocalization.L.NoMatchingRecordsFound);
              break;
            case 1:
              FormMode = BxFormMode.Ok;
              LoadDataForDataRow(operationDt[0]);
              SetFieldsEditable(false);
              break;
            default:
              App.ServiceManager.UIFactory.NewCFL_ManufacturingOperations(this, myOperationCodeItem.DataEntryItem.UniqueID, operationDt);
              break;
          }
        }
        else
        {
          App.ShowErrorText(BxPPSLocalization.L.NoMatchingRecordsFound);
          bubbleEvent.Value = false;
        }
      }
    }

    //\\\///\\\///\\\ Properties ///\\\///\\\///...
    /// <summary>
    /// Data aktuálně zobrazovaného řádku.
    /// </summary>
    protected BxPPSDataSet.ManufacturingOperationRow CurrentDataRow
    {
      get
      {
        return (BxPPSDataSet.ManufacturingOperationRow)myCurrentDataRow;
      }
      set
      {
        myCurrentDataRow = value;
      }
    }

    /// <summary>
    /// Hodnota primárního klíče datového řádku zobrazovaného na formuláři, pomocí níž je tento formulář možné otevřít v maximálně jedné instanci.
    /// </summary>
    protected override object CurrentDataRowPKValue
    {
      get
      {
        // Name is the key that keeps the form open in at most one instance per operation. Null
        // means no record is shown.
        if (CurrentDataRow == null)
          return null;
        else
          return CurrentDataRow.Name;
      }
    }

    /// <summary>
    /// Navigace na dalším řádku.
    /// </summary>
    /// <param name="pkValue">Primární klíč.</param>
    /// <param name="type">Typ navigace.</param>
    /// <param name="resultType">Výsledek navigace.</param>
    /// <returns>Řádek operace, na který se navigovalo.</returns>
    protected override DataRow NavigateRecord(object pkValue, BxNavigationType type, out BxNavigationResultType resultType)
    {
      string resultOperationCode = App.BLLModulesManager.GetBLLModule().ManufacturingOperationNavigate(App.DBConnectionParams, type, pkValue, out resultType);
      // The code field is locked after navigation, because a shown record's code cannot change.
      myOperationCodeItem.Enable = false;
      return App.BLLModulesManager.GetMasterDataBLLModule().ManufacturingOperationGetByItemCode(App.DBConnectionParams, resultOperationCode);

    }

    #region definitions
    /// <summary>
    /// Záložky formuláře.
    /// </summary>
    protected BxTabStrip myTabStrip;
    /// <summary>
    /// Záložka vlastností pracovních zdrojů.
    /// </summary>
    protected BxFolderPane myResourceFeaturesPane;
    /// <summary>
    /// Záložka nákladových částek.
    /// </summary>
    protected BxFolderPane myCostAmountPane;
    /// <summary>
    /// Záložka parametrů operace.
    /// </summary>
    protected BxFolderPane myParametersPane;

    /// <summary>
    /// Konstanta UID týkající se vlastnosti panelů.
    /// </summary>
    protected const string UID_FEATUREPANE = "BXPPSWCFP";
    /// <summary>
    /// Konstanta UID Gridu s křížovou alokací.
    /// </summary>
    protected const string UID_COSTAMOUNTPANE = "BXPPSWCCAP";
    /// <summary>
    /// Konstanta UID pro grid s parametry operace.
    /// </summary>
    protected const string UID_PARAMETERSPANE = "BXPPSPARP";
    /// <summary>
    /// Konstanta UID pro itemGroup.
    /// </summary>
    protected const string UID_ItemGroup = "BXPPSITMGR";
    /// <summary>
    /// Konstanta UID pro ItemSeries.
    /// </summary>
    protected const string UID_ItemSeries = "BXPPSITSRS";
    #endregion
  }
}
