/*
 * Extends the system bill-of-materials form with an operations matrix, a product filter on the
 * product chooser, rejected-warehouse defaulting, MaCC cost amounts, duplication and extra
 * persistence after saves. InitializeComponent creates myBoMmtx, and most row-level work is handed
 * to it, so every handler that touches it relies on initialization having run first. An add
 * records whether the product tree already exists before the action; after a successful add or
 * update, DoAddOrUpdateBoM saves cost amounts and operation data and runs the consistency steps.
 * Work requested while the form is not selected is stored and replayed on the next activation, or
 * re-queued through App.EventDelayer. Most event handlers return at once, without calling the
 * base, while App.IsNotProductionBaseAndPPSAddOnAlsoRunning is true.
 */
using System;
using System.Linq;
using System.Data;

using SAPbouiCOM;

using BxLib;
using BxLibCore;
using ValmeTor.Types;
using ValmeTor.Constants;
using BxDALInterfaces;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using static BxPPSDataSets.DataObjects.BxPPSDataObjectSet;
using BxPPSDataSets.DataTables;
using ValmeTor.BusinessServiceFramework;
using ValmeTor;

namespace ValmeTor.BxPPSForms
{
  /// <summary>
  /// Keeps per-form state that links the system form's events together, with myBoMmtx wrapping the
  /// matrix item "3".
  /// </summary>
  public class SBOFrm_BillOfMaterials : SBOFrm_BoMOrProdOrder
  {
    protected bool           myBoMAutoMilestone          = false;
    /// <summary>
    /// Item UIDs of the system form that this class reads and writes; UID_BOMQUANTITY below has the
    /// same value "17" as UID_MainQuantity.
    /// </summary>
    public const string       FORM_TYPE_CODE             = "672";
    public const string       MATRIX_CODE      = "3";
    public const string       UID_ProductCode            = "4";
    public const string       UID_TreeType               = "6";
    public const string       UID_Warehouse              = "16";
    public const string       UID_MainQuantity           = "17";
    public const string       UID_PriceList              = "7";

    /// <summary>
    /// Both IDs are added to the Goto menu only when MaCC is enabled, and MenuEventHandler
    /// dispatches on them after the action.
    /// </summary>
    protected const string    MNU_ListOfCalculatedBoMs   = "BXPPLOCBOM";
    public const string       UID_CostProductTrees       = "BXPCPTRS";

    /// <summary>
    /// Stays null until InitializeComponent creates it.
    /// </summary>
    private SBOMtx_BillOfMaterials  myBoMmtx = null;
    /// <summary>
    /// Set in PreInitialize; when non-null, FormEvent_FormLoad runs an automatic find followed by
    /// either duplication or opening an operation.
    /// </summary>
    protected BxPPSBoMDuplicationParams myDuplicationParams = null;

    public override string FormCaption { get { return myInitialSBOFormTitle + BxPPSLocalization.L.ResourceList + BxPPSLocalization.L.ExtendedByMelnomexBX; } }
    /// <summary>
    /// Captured before an add; when true, DoAddOrUpdateBoM skips the add handling.
    /// </summary>
    private bool myDoesProductTreeExist = false;
    public const string UID_BOMQUANTITY = "17";
    /// <summary>
    /// Last product code handled by validation (also set before an add); comparing against it keeps
    /// warehouse defaulting from repeating for an unchanged code.
    /// </summary>
    protected string myProductCode = null;
    /// <summary>
    /// Filled by ChooseFromList after selection; ItemEvent_Validate prefers this code over the
    /// field value and then clears it.
    /// </summary>
    protected string myProductCodeFromCFL = null;
    /// <summary>
    /// Tells ItemEvent_Validate that operations already received the chosen code, so it skips a
    /// second update and resets the flag.
    /// </summary>
    protected bool myHasProductCodeBeenUpdatedFromCFLResult = false;
    /// <summary>
    /// Re-entry guard: a nested ItemEvent_Validate call made while one is running does nothing.
    /// </summary>
    private bool myIsInValidate = false;
    /// <summary>
    /// Source product code captured before duplication; DuplicateBoMHeader reads it and
    /// SaveNewBoMValidateAndReload clears it.
    /// </summary>
    protected string myProductCodeBeingUpdated = null;
    /// <summary>
    /// Holds the arguments of a DoImportInitialValuesFromItemMasterDate call so it can be replayed
    /// later.
    /// </summary>
    public class RowToInitializeDelayed
    {
      public int EventDataRow = 0; 
      public BxChooseFromListEvent CFLEvent = null; 
      public BxPPSDataSet.VVBOMRowTypeEnum BeforeCFLRowType = BxPPSDataSet.VVBOMRowTypeEnum.Material;
      public RowToInitializeDelayed(int eventDataRow, BxChooseFromListEvent cflEvent, BxPPSDataSet.VVBOMRowTypeEnum beforeCFLRowType)
      { EventDataRow = eventDataRow; CFLEvent = cflEvent; BeforeCFLRowType = beforeCFLRowType; }
    }
    /// <summary>
    /// When non-null, FormEvent_FormActivate imports item-master values for that row after
    /// activation and then sets this back to null.
    /// </summary>
    public RowToInitializeDelayed RowToInitializeDelayedBecauseFormWasNotSelected = null;
    /// <summary>
    /// Set just before the reload that follows an automatic repair, so the next LoadExtendedData
    /// skips the repair check once and resets the flag.
    /// </summary>
    private bool myReloadAfterRepair = false;
    /// <summary>
    /// True while the duplicate wizard handles duplication; it stops the after-action branch of
    /// MenuEvent_Duplicate from duplicating rows again.
    /// </summary>
    protected bool myUseQuickDuplicate = false;
    private Frm_BoMDuplicateWizard myBoMDuplicateWizardForm = null;

    public SBOFrm_BillOfMaterials(BxApplication app, Form form, BxPPSBoMDuplicationParams duplicationParams)
      : base(app, form, duplicationParams)
    {
    }
    /// <summary>
    /// The cast needs instanceParam to be a BxPPSBoMDuplicationParams or null; any other type
    /// throws. Storing it before the base call makes it available during base initialization.
    /// </summary>
    protected override void PreInitialize(object instanceParam)
    {
      myDuplicationParams = (BxPPSBoMDuplicationParams)instanceParam;
      base.PreInitialize(instanceParam);
    }
    
    /// <summary>
    /// After activation, applies each kind of pending work once and then clears it. For example, a
    /// pending job time of 0.5 with a main quantity of 4 writes a base quantity of 2.0.
    /// </summary>
    public override void FormEvent_FormActivate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      base.FormEvent_FormActivate(eventData, bubbleEvent);
      if (!eventData.BeforeAction)
      {
        // BxCoreUtility.NULL_Int marks that no row is pending.
        if (NewJobTimeToWriteToMatrixRow != BxCoreUtility.NULL_Int) 
        { 
          myBoMmtx.SetBaseQuantity(NewJobTimeToWriteToMatrixRow, NewJobTimeToWriteToMatrix * GetMainQuantity()); 
          NewJobTimeToWriteToMatrix = 0.0M; 
          NewJobTimeToWriteToMatrixRow = BxCoreUtility.NULL_Int; 
        }
        if (NewRefreshOperationPictureRow != BxCoreUtility.NULL_Int) 
        { 
          myBoMmtx.RefreshOperationLinePicture(NewRefreshOperationPictureRow); 
          NewRefreshOperationPictureRow = BxCoreUtility.NULL_Int; 
        }
        if (RowToInitializeDelayedBecauseFormWasNotSelected != null) 
        {
          myBoMmtx.DoImportInitialValuesFromItemMasterDate(
            RowToInitializeDelayedBecauseFormWasNotSelected.EventDataRow,
            RowToInitializeDelayedBecauseFormWasNotSelected.CFLEvent, 
            RowToInitializeDelayedBecauseFormWasNotSelected.BeforeCFLRowType);
          RowToInitializeDelayedBecauseFormWasNotSelected = null;
        }
      }
    }
    /// <summary>
    /// Freeze and the progress bar are undone in finally even if creating the matrix wrapper
    /// throws; base.InitializeComponent runs only afterwards, when myBoMmtx exists.
    /// </summary>
    public override void InitializeComponent()
    {
      try
      {
        App.StartProgressBar(BxPPSLocalization.L.ConstructingExtendedBillOfMaterialsForm, 10);
        base.Freeze();
        myBoMmtx = ServiceManager.UIFactory.NewSBOMtx_BillOfMaterialsNew(this, SBOFormItems.Item(MATRIX_CODE));
        myBoMmtx.BoMAutoMilestone = App.ServiceManager.ConfigService.BOMAutoMilestone;
      }
      finally
      {
        base.UnFreeze();
        App.StopProgressBar();
      }
      base.InitializeComponent();
    }
    public override void ItemEvent_ChooseFromList(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      if (App.IsNotProductionBaseAndPPSAddOnAlsoRunning)
        return;
      // The product code field is looked up on every call; only events for that field get the
      // extra handling, and all events still reach the base.
      Item prdFld = FindItem(UID_ProductCode);
      EditText prdFldSpecific = (EditText)prdFld.Specific;
      if (eventData.ItemUID == prdFld.UniqueID)
      {
        if (eventData.BeforeAction)
        {
          // Before the list opens, replaces its conditions with a single one: item role equals the
          // Product role value, so only product items are offered.
          var cnds = new ConditionsClass();
          var cnd = cnds.Add();
          cnd.BracketOpenNum = 2;
          cnd.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.Items.ItemRoleColumn);
          cnd.Operation = BoConditionOperation.co_EQUAL;
          cnd.CondVal = BxCoreUtility.IntToString(
            (int)BxPPSDataSet.VVItemRole.ToInt(BxPPSDataSet.VVItemRoleEnum.Product));
          cnd.BracketCloseNum = 2;
          SBOFormChooseFromLists.Item(prdFldSpecific.ChooseFromListUID).SetConditions(cnds);
        }
        else
        {
          // Takes the first selected row. Operations get the code right away, and the two fields
          // below tell ItemEvent_Validate which code to use and that this update is already done.
          string itemCode = ((BxChooseFromListEvent)eventData).CFLResult(0);
          myBoMmtx.UpdateMainProductCodeForAllOperations(itemCode);
          myHasProductCodeBeenUpdatedFromCFLResult = true;
          myProductCodeFromCFL = itemCode;
        }
      }
      base.ItemEvent_ChooseFromList(eventData, bubbleEvent);
    }
    /// <summary>
    /// After load, either closes the form through its Cancel button when ShouldBeClosed is set, or
    /// follows the duplication parameters. In that case it finds and loads the source product, then
    /// either runs the duplicate wizard for the destination product and closes, or opens the
    /// details of the requested operation.
    /// </summary>
    public override void FormEvent_FormLoad(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      base.FormEvent_FormLoad (eventData, bubbleEvent);
      if (App.IsNotProductionBaseAndPPSAddOnAlsoRunning)
        return;
      if (!eventData.BeforeAction)
      {
        if (ShouldBeClosed)
        {
          SBOFormItems.Item(CancelButtonID).Click(BoCellClickType.ct_Regular);
          ShouldBeClosed = false;
        }
        else if (myDuplicationParams != null)
        {
          var sourceProduct = 
            App.BLLModulesManager.GetMasterDataBLLModule().ProductTreeGetByProductCode(App.DBConnectionParams, myDuplicationParams.SourceProduct);
          base.Select();
          // Find mode, the source code and an OK click load the source BoM into the form before
          // any further step reads it.
          FormMode = BxFormMode.fmFindMode;
          SetFieldValue(UID_ProductCode, myDuplicationParams.SourceProduct);
          SBOFormItems.Item(OKButtonID).Click(BoCellClickType.ct_Regular);
          if (!BxCoreUtility.IsEmpty(myDuplicationParams.DestinationProduct))
          {
            // Records the loaded source code the same way MenuEvent_Duplicate does, because the
            // wizard's save path reads it.
            myProductCodeBeingUpdated = this.GetProductCode();
            int bomRowCount = myBoMmtx._RawRowCountFromSBO;
            myBoMDuplicateWizardForm = null;
            myBoMDuplicateWizardForm = new Frm_BoMDuplicateWizard(App, this, myBoMmtx, bomRowCount);
            myBoMDuplicateWizardForm.DataReady();
            myBoMDuplicateWizardForm.SetProductCode(myDuplicationParams.DestinationProduct);
            // Triggers the wizard's item "BXPCRTU" directly, then closes this form.
            myBoMDuplicateWizardForm.SBOFormItems.Item("BXPCRTU").Click(BoCellClickType.ct_Regular);
            SBOForm.Close();
          }
          else if (!BxCoreUtility.IsEmpty(myDuplicationParams.Operation))
          {
            // A negative result means the operation was not found, and nothing is opened.
            int lineBxID = myBoMmtx.FindBxID(myDuplicationParams.Operation);
            if (lineBxID >= 0)
              myBoMmtx.OpenBoMOperationDetailsForm(lineBxID);
          }
        }
      }
    }
    public string GetTreeType()
    {
      return GetFieldValue(UID_TreeType);
    }
    /// <summary>
    /// Compares the raw tree type field value with "P".
    /// </summary>
    public bool IsProductionTreeType()
    { 
      return GetTreeType() == "P"; 
    }
    /// <summary>
    /// Turns off form preferences for the first matrix before the base load completes, then checks
    /// the matrix columns without showing an error.
    /// </summary>
    protected override void OnLoadCompleted()
    {
      EnableFormPreferencesForFirstMatrix = false;
      base.OnLoadCompleted();
      myBoMmtx.CheckColumnsVisibleAndEditable(/*showError*/ false);
      AddGotoMenusIfMaCC();
    }
    /// <summary>
    /// Called on load completion and after every extended data load; nothing is added when MaCC is
    /// disabled.
    /// </summary>
    protected void AddGotoMenusIfMaCC()
    {
      if (ModuleSettings.MaCCEnabled) 
      {
        AddToGotoMenuOnSBOSystemForm(
                        UID_CostProductTrees,
                        BxPPSLocalization.L.MaCCCalculateProductTrees);
        AddToGotoMenuOnSBOSystemForm(
          MNU_ListOfCalculatedBoMs,
          BxPPSLocalization.L.ListOfCalculatedBillOfMaterials);
      }
    }
    /// <summary>
    /// Stops before the base load if the column check fails, and shows the error. After a
    /// successful load outside find mode, asks the master-data module to repair the product tree.
    /// If it reports a repair, it reloads by re-entering the code in OK mode and clicking OK,
    /// flagging the reload so it is not repaired again.
    /// </summary>
    protected override void LoadExtendedData(BxBusinessObjectInfo eventData, BxBubbleEvent bubbleEvent)
    {
      if (!myBoMmtx.CheckColumnsVisibleAndEditable(/*show error*/ true))
        return;

      base.LoadExtendedData(eventData, bubbleEvent);
      if (bubbleEvent.Value)
      {
        string prdCode = GetProductCode();
        if (SBOForm.Mode != BoFormMode.fm_FIND_MODE)
        {
          if (!myReloadAfterRepair)
          {
            bool repairedAndMustReload = false;
            App.BLLModulesManager.GetMasterDataBLLModule().ProductTreeRepairIfBroken(App.DBConnectionParams, prdCode, constVal.UDFImageName, ref repairedAndMustReload, App.ServiceManager.ConfigService.BoMRejectedWarehouse );
            if (repairedAndMustReload)
            {
              try
              {
                // Re-selects this form only when another form is active; any exception here is
                // swallowed so the reload still proceeds.
                if (App.SBOApplication.Forms.ActiveForm != null && App.SBOApplication.Forms.ActiveForm != this.SBOForm)
                {
                  SBOForm.Select();
                }
              }
              catch(Exception){}
              FormMode = BxFormMode.fmOkMode;
              if (FormMode == BxFormMode.fmOkMode)
              {
                SetFieldValue(UID_ProductCode, prdCode);
                myReloadAfterRepair = true;
                base.ClickOKButton();
                App.ShowBlueText(BxPPSLocalization.L.BoMHasBeenAutomaticallyRecoveredFromInconsistantState);
              }
              else
              {
                App.ShowErrorText(BxPPSLocalization.L.BoMHasBeenAutomaticallyRecoveredFromInconsistantStatePleaseReloadForm);
              }
            }
          }
          else
            myReloadAfterRepair = false;
        }
      }
      AddGotoMenusIfMaCC();
    }
    /// <summary>
    /// Before the OK button is handled, cancels the press when the matrix column check fails; that
    /// check shows its own error.
    /// </summary>
    public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      if (App.IsNotProductionBaseAndPPSAddOnAlsoRunning)
        return;
      if (!bubbleEvent.Value)
        return; //this is a hack
      base.ItemEvent_ItemPressed(eventData, bubbleEvent);
      if (eventData.BeforeAction)
      {
        if (eventData.ItemUID == OKButtonID)
        {
          if (!myBoMmtx.CheckColumnsVisibleAndEditable(true))
          {
            bubbleEvent.Value = false;
          }
          else 
          {
          }
        }
        else
        {
        }
      }
    }
    /// <summary>
    /// Base validation and the UDF edits run with the form frozen and events disabled; finally
    /// re-enables them even on failure. The rejected warehouse UDF is filled only when empty: first
    /// with the configured BoMRejectedWarehouse if it exists, otherwise with the header warehouse.
    /// A configured warehouse that does not exist adds a blue message.
    /// </summary>
    public override void ValidateFormData(BxUTObject boToValidate, bool forUpdate)
    {
      try 
      { 
        App.StartProgressBar(BxPPSLocalization.L.BillOfMaterialValidate, 2);
        Freeze();
        App.EnableEvents = false;
        
        base.ValidateFormData(boToValidate, forUpdate);
        bool isUDFFormOpenBefore;
        string wasUDFCategoryUID;
        // Returns the UDF form's prior open state and category, which RestoreUDFFormState puts
        // back below.
        OpenUDFFormAllCategories(out isUDFFormOpenBefore, out wasUDFCategoryUID);
        string rejectedWarehouse = GetFieldValueFromUDFForm(
          BxCoreUtility.DBTableName(BxPPSDataSet.Me.ProductTrees), 
          BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductTrees.RejectedWarehouseColumn) );
        App.IncrementProgressBar();
        if (BxCoreUtility.IsEmpty(rejectedWarehouse))
        {
          //set the rejected warehouse
          string whs = App.ServiceManager.ConfigService.BoMRejectedWarehouse;
          if ( BxCoreUtility.IsEmpty(whs) )
          {
            whs = GetWarehouse();
          }
          else if (!App.BLLModulesManager.GetBLLModule().WarehousesExists(App.DBConnectionParams, whs))
          {
            App.ShowBlueText(BxPPSLocalization.L.RejectedWarehouseSetOnBXCoreSettingsFormDo);
            whs = GetWarehouse();
          }
          SetFieldValueInUDFForm(
            BxCoreUtility.DBTableName(BxPPSDataSet.Me.ProductTrees),
            BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductTrees.RejectedWarehouseColumn),
            whs );
          App.IncrementProgressBar();
        }
        RestoreUDFFormState(isUDFFormOpenBefore, wasUDFCategoryUID);
      }
      finally
      { 
        App.EnableEvents = true; 
        base.UnFreeze();
        App.StopProgressBar();
      }
      // Runs only if the validation above did not throw.
      myBoMmtx.AboutToAddOrUpdateBoM(forUpdate);
    }

    /// <summary>
    /// Row-count threshold above which MenuEvent_Duplicate hands duplication to the wizard instead
    /// of the system duplicate.
    /// </summary>
    internal int RowCountLimit_Slowness { get { return int.MaxValue; } }

    /// <summary>
    /// Copies the product tree from the recorded source code to newItemCode in the database.
    /// Clearing the duplication state in finally means a failed copy does not leave a stale source
    /// code or quick-duplicate flag. Afterwards the form is re-selected and set to add mode.
    /// </summary>
    public void SaveNewBoMValidateAndReload(string newItemCode)
    {
      using (new BXPerformanceBottleneckDetector("SaveNewProdOrderValidateAndReload: " + newItemCode, 0))
      {
        string myProductCodeBeingUpdated_ = this.myProductCodeBeingUpdated;
        try
        {
          App.BLLModulesManager.GetMasterDataBLLModule().ProductTreesDuplicate(App.DBConnectionParams, newItemCode,
            myProductCodeBeingUpdated_);
        }
        finally
        {
          myProductCodeBeingUpdated = null;
          myUseQuickDuplicate = false;
        }

        Select(); //have to reselect
        FormMode = BxFormMode.fmAddMode;
      }
    }
    /// <summary>
    /// Order matters: cost amounts are written, then operation data is saved, and only after that
    /// are the in-house quantity fix and the DB consistency check run against the stored BoM.
    /// </summary>
    protected void DoAddOrUpdateBoM(bool update)
    {
      if (!update && myDoesProductTreeExist)
      {
        // nothing to do because after add handling call update handling
        return;
      }
      if (ModuleSettings.MaCCEnabled)
      {
        // On an add, every cost amount is marked as added first, so the update call inserts the
        // amounts instead of updating rows.
        if (!update)
          App.BLLModulesManager.GetBLLModule().MaCCCostAmountSetAllAdded(CostAmounts);
        App.BLLModulesManager.GetBLLModule().MaCCCostAmountUpdate(
          App.DBConnectionParams, 
          BxPPSDataSet.MaCCCostAmountRow.ParentEnum.ProductTree, 
          GetProductCode(), 
          CostAmounts);
      }
      myBoMmtx.SaveBoMOperationData(update);
      App.BLLModulesManager.GetBLLModule().ProductTreeFixInHouseQuantity(App.DBConnectionParams, GetProductCode());
      App.BxPPSDIApplication.ValidateBoMDBConsistency(GetProductCode());
    }
    public override void FormDataEvent_Update(BxBusinessObjectInfo eventData, BxBubbleEvent bubbleEvent)
    {
      if (App.IsNotProductionBaseAndPPSAddOnAlsoRunning)
        return;
      base.FormDataEvent_Update (eventData, bubbleEvent);
      if (!eventData.BeforeAction && eventData.ActionSuccess)
        DoAddOrUpdateBoM(/*update*/ true);
    }
    public override void OnUpdateDbRecord(BxUTObject boToUpdate, BxBubbleEvent bubbleEvent)
    {
      base.OnUpdateDbRecord(boToUpdate, bubbleEvent);
    }
    /// <summary>
    /// The else branch runs both before the action and after a failed add. It records the product
    /// code and whether a tree already exists, which DoAddOrUpdateBoM checks after a successful
    /// add.
    /// </summary>
    public override void FormDataEvent_Add(BxBusinessObjectInfo eventData, BxBubbleEvent bubbleEvent)
    {
      if (App.IsNotProductionBaseAndPPSAddOnAlsoRunning)
        return;
      base.FormDataEvent_Add (eventData, bubbleEvent);
      if (!eventData.BeforeAction && eventData.ActionSuccess)
        DoAddOrUpdateBoM(/*update*/ false);
      else
      { 
        myProductCode = GetProductCode();
        myDoesProductTreeExist = (null != App.BLLModulesManager.GetMasterDataBLLModule().ProductTreeGetByProductCode(App.DBConnectionParams, myProductCode));
      }
    }
    public override void OnAddNewDbRecord(BxUTObject boToAdd, BxBubbleEvent bubbleEvent)
    {
      base.OnAddNewDbRecord(boToAdd, bubbleEvent);
    }
    /// <summary>
    /// Writes the chosen date into the matrix cell as a short date string, which follows the
    /// current culture's format.
    /// </summary>
    public override void OnDateChosen(string itemUID, object columnID, int row, DateTime chosenDate)
    {
      myBoMmtx.SetCellValue(columnID.ToString(), row, chosenDate.ToShortDateString());
    }
    public override void MenuEvent_Remove(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
    {
      base.MenuEvent_Remove (eventData, bubbleEvent);
    }
    /// <summary>
    /// Before deletion, and only if nothing cancelled it, removes the tree's operations while the
    /// product code can still be read from the form. After deletion, a service removes operations,
    /// resource requirements and suppliers that nothing references any more.
    /// </summary>
    public override void FormDataEvent_Delete(BxBusinessObjectInfo eventData, BxBubbleEvent bubbleEvent)
    {
      if (App.IsNotProductionBaseAndPPSAddOnAlsoRunning)
        return;
      base.FormDataEvent_Delete (eventData, bubbleEvent);
      if (eventData.BeforeAction && bubbleEvent.Value)
      {
        App.BLLModulesManager.GetMasterDataBLLModule().ProductTreeOperationsDeleteForProductTreeCode(App.DBConnectionParams, GetProductCode());
      }
      if (!eventData.BeforeAction && bubbleEvent.Value)
      {
        ServiceManager.OpenBxPPSBSBOM().RemoveUnreferencedBoMOperationsAndRelatedResourceRequirementsAndSuppliers();
      }
    }
    public string GetProductCode()
    {
      return GetFieldValue(UID_ProductCode);
    }
    public string GetWarehouse()
    {
      return GetFieldValue(UID_Warehouse);
    }
    /// <summary>
    /// A blank field counts as 1, so callers that multiply by it never get zero from an empty
    /// field; "2.5" parses to 2.5.
    /// </summary>
    public override decimal GetMainQuantity()
    {
      string str = GetFieldValue(UID_MainQuantity);
      if (IsEmpty(str))
        return 1.0M;
      else
        return BxCoreUtility.DecimalParse(str);
    }
    /// <summary>
    /// Before the add-on check and the base call, a click on the row-type or milestone-type column
    /// of any non-milestone row is cancelled. In add mode with no product code, a click on the
    /// matrix is cancelled and focus moves to the product code field.
    /// </summary>
    public override void ItemEvent_Click(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      if ( eventData.BeforeAction 
        && eventData.ItemUID == MATRIX_CODE
        && eventData.Row > 0
        && myBoMmtx.GetItemType(eventData.Row) != BxPPSDataSet.VVBOMItemTypeEnum.Milestone
        && ( eventData.ColUID == BxPPSDataSet.Me.ProductTrees_Lines.RowTypeColumn.ColumnName 
          || eventData.ColUID == BxPPSDataSet.Me.ProductTrees_Lines.MilestoneTypeColumn.ColumnName )  )
      {
        bubbleEvent.Value = false;
      }
      
      if (App.IsNotProductionBaseAndPPSAddOnAlsoRunning)
        return;
      base.ItemEvent_Click(eventData, bubbleEvent);
      if (eventData.BeforeAction 
        && this.FormMode == BxFormMode.fmAddMode
        && eventData.ItemUID == MATRIX_CODE)
      {
        if (BxUIComponentBase.IsEmpty(GetProductCode()))
        {
          App.ShowErrorText(BxPPSLocalization.L.EnterProductCodeFirst); //MultiSAP
          SBOFormItems.Item(UID_ProductCode).Click(BoCellClickType.ct_Regular);
          bubbleEvent.Value = false;
        }
      }
      if (!eventData.BeforeAction)
      {
        if (eventData.ItemUID == "1")
        { 
        }
      }
    }
    public override void ItemEvent_KeyDown(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      // Same guard as in ItemEvent_Click; the base handler runs only if the key press was not
      // cancelled.
      if (eventData.BeforeAction
        && this.FormMode == BxFormMode.fmAddMode
        && eventData.ItemUID == MATRIX_CODE)
      {
        if (BxUIComponentBase.IsEmpty(GetProductCode()))
        {
          App.ShowErrorText(BxPPSLocalization.L.EnterProductCodeFirst); //MultiSAP
          SBOFormItems.Item(UID_ProductCode).Click(BoCellClickType.ct_Regular);
          bubbleEvent.Value = false;
        }
      }
      if (bubbleEvent.Value)
        base.ItemEvent_KeyDown(eventData, bubbleEvent);
    }

    /// <summary>
    /// A change in main quantity rescales the operation quantities. A change in product code
    /// outside find mode updates the operations and, when the code differs from the last one
    /// handled, sets the header warehouse and the rejected warehouse UDF.
    /// </summary>
    public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      if (!myIsInValidate)
      {
        try
        {
          myIsInValidate = true;
          
          if (App.IsNotProductionBaseAndPPSAddOnAlsoRunning)
            return;
          base.ItemEvent_Validate(eventData, bubbleEvent);

          if (!eventData.BeforeAction)
          {
            if (eventData.ItemUID == UID_MainQuantity)
            {
              myBoMmtx.UpdateOperationLineQuantitiesBasedOnBOMQuantityIfNeeded(GetMainQuantity());
            }
            else if (eventData.ItemUID == UID_ProductCode)
            {
              if (this.FormMode != BxFormMode.fmFindMode)
              {

                if (!SBOForm.Selected)
                {
                  // Re-queues this validate event for the form type when the form is not selected;
                  // myProductCode is left unchanged so the delayed run still sees a change.
                  App.EventDelayer.Add(BxEventTypes.ItemEvent, false, FORM_TYPE_CODE, eventData);
                  return;
                }

                string productCodeCurrent;
                if (BxCoreUtility.IsEmpty(myProductCodeFromCFL))
                  productCodeCurrent = GetProductCode();
                else
                {
                  productCodeCurrent = myProductCodeFromCFL;
                  myProductCodeFromCFL = null;
                }
                if (!this.myHasProductCodeBeenUpdatedFromCFLResult)
                  myBoMmtx.UpdateMainProductCodeForAllOperations(productCodeCurrent);
                else
                  myHasProductCodeBeenUpdatedFromCFLResult = false;
                // Only a new code reaches the warehouse steps, so validating the same code again
                // does not reset them.
                if (productCodeCurrent != myProductCode)
                {
                  myProductCode = productCodeCurrent;
                  if (!BxCoreUtility.IsEmpty(productCodeCurrent))
                  {
                    string warehouse = GetDBDSValue(BxCoreUtility.DBTableName(BxPPSDataSet.Me.ProductTrees), BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductTrees.ToWarehouseSBOColumn) );
                    BxPPSDataSet.ItemsRow itemsRow = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, productCodeCurrent);
                    if (itemsRow != null)
                    {
                      // The header warehouse is defaulted only when the stored value is empty and
                      // the field is visible and enabled: the item's default warehouse first,
                      // otherwise the company default.
                      if (BxCoreUtility.IsEmpty(warehouse))
                      {
                        //not initialized
                        Item whsFld = FindItem(UID_Warehouse);
                        if (whsFld.Visible && whsFld.Enabled)
                        {
                          if (!BxCoreUtility.IsEmpty(itemsRow.DefaultWarehouseSBO))
                            warehouse = itemsRow.DefaultWarehouseSBO;
                          else
                            warehouse = App.DICompany.DefaultWarehouse;
                          SetFieldValue(UID_Warehouse, warehouse);
                        }
                      }
                      // The rejected warehouse is the configured one if it is set and exists,
                      // otherwise the header warehouse. When the item is not found, the stored
                      // header value is written unchanged, even if empty.
                      string nonRejectedWarehouse = warehouse; 
                      warehouse = App.ServiceManager.ConfigService.BoMRejectedWarehouse;
                      if (BxCoreUtility.IsEmpty(warehouse))
                      {
                        warehouse = nonRejectedWarehouse;
                      }
                      else if (!App.BLLModulesManager.GetBLLModule().WarehousesExists(App.DBConnectionParams, warehouse))
                      {
                        App.ShowBlueText(BxPPSLocalization.L.RejectedWarehouseSetOnBXCoreSettingsFormDo);
                        warehouse = nonRejectedWarehouse;
                      }
                    }
                    bool isUDFFormOpenBefore;
                    string wasUDFCategoryUID;
                    OpenUDFFormAllCategories(out isUDFFormOpenBefore, out wasUDFCategoryUID);
                    SetFieldValueInUDFForm(
                      BxCoreUtility.DBTableName(BxPPSDataSet.Me.ProductTrees),
                      BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductTrees.RejectedWarehouseColumn),
                      warehouse);
                    RestoreUDFFormState(isUDFFormOpenBefore, wasUDFCategoryUID);
                    if ( !SBOForm.Selected ) //if user meant to select other form warehouse UDF was set, then vice versa
                      SBOForm.Select(); //Select this form here because mightbe they cancel the opening of udf dialog later on and the screen will be showing the udf form by selection of the system
                  }
                }
              }
            }
          }
        }
        finally
        {
          myIsInValidate = false;
        }
      }
    }

    /// <summary>
    /// Duplication is allowed only in OK mode. Before the action it records the source code. After
    /// the action it copies the cost amounts as added, duplicates all matrix rows and copies the
    /// header fields from the source tree.
    /// </summary>
    public override void MenuEvent_Duplicate(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
    {
      if (App.IsNotProductionBaseAndPPSAddOnAlsoRunning)
        return;
      base.MenuEvent_Duplicate (eventData, bubbleEvent);

      if (eventData.BeforeAction && bubbleEvent.Value)
      {
        if (!(this.FormMode == BxFormMode.fmOkMode))
        {
          App.ShowBlueText(BxPPSLocalization.L.DuplicationIsSupportedOnlyInOKModeSaveDataFirst);
          bubbleEvent.Value = false;
        }
        else
        {
          myProductCodeBeingUpdated = this.GetProductCode();
          myUseQuickDuplicate = false;
          int bomRowCount = myBoMmtx._RawRowCountFromSBO;
          myBoMDuplicateWizardForm = null;
          // Above the threshold, the wizard takes over and the system duplicate is cancelled.
          if (bomRowCount > RowCountLimit_Slowness)
          {
            myBoMDuplicateWizardForm = new Frm_BoMDuplicateWizard(App, this, myBoMmtx, bomRowCount);
            myUseQuickDuplicate = true;
            myBoMDuplicateWizardForm.DataReady();
            bubbleEvent.Value = false;
          }
        }
      }
      else if (!eventData.BeforeAction && bubbleEvent.Value)
      { //duplicated just (FormMode == BxFormMode.fmAddMode)
        if (!myUseQuickDuplicate)
        {
          if (ModuleSettings.MaCCEnabled)
            App.BLLModulesManager.GetBLLModule().MaCCCostAmountSetAllAdded(CostAmounts);
          myBoMmtx.DuplicateAllRows();
          DuplicateBoMHeader(myProductCodeBeingUpdated);
        }
        else
        {
          //after quick duplicate
          myUseQuickDuplicate = false;
        }
      }
    }
    
    public override void MenuEventHandler(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
    {
      // After any of the four listed menu UIDs, operations and cost amounts are cleared before the
      // base runs; the CostAmounts getter then reloads them for the next record.
      if ( !eventData.BeforeAction 
        && (eventData.MenuUID == "1290" || eventData.MenuUID == "1288" || eventData.MenuUID == "1289" || eventData.MenuUID == "1291") )
      {
        myBoMmtx.ClearBoMOperations();
        CostAmounts = null;
      }
      base.MenuEventHandler(eventData, bubbleEvent);
      if ( bubbleEvent.Value )
      {
        if (!eventData.BeforeAction )
        {
          switch (eventData.MenuUID)
          {
            case UID_CostProductTrees:
              OnOpenCostProductTreesFormButtonPressed();
              break;
            case MNU_ListOfCalculatedBoMs:
              OnOpenCalculationList();
              break;
          }
        }
      }
    }

    /// <summary>
    /// In OK or update mode the list opens filtered to the current product code; otherwise it opens
    /// unfiltered.
    /// </summary>
    private void OnOpenCalculationList()
    {
      if (FormMode == BxFormMode.fmOkMode || FormMode == BxFormMode.fmUpdateMode)
      {
        App.ServiceManager.UIFactory.NewFrm_BoMCalculationList(GetProductCode());
      }
      else 
        App.ServiceManager.UIFactory.NewFrm_BoMCalculationList();
    }


    //delayed load, MaCC
    protected BxPPSDataObjectSet.MaCCCostAmountObjectList myCostAmounts = null;
    /// <summary>
    /// Loaded lazily on first read outside find mode and cached after that. It stays null in find
    /// mode, and setting it to null forces a new query on the next read.
    /// </summary>
    public BxPPSDataObjectSet.MaCCCostAmountObjectList CostAmounts
    {
      get 
      {
        if (myCostAmounts == null && this.FormMode != BxFormMode.fmFindMode)
        {
          myCostAmounts = App.BLLModulesManager.GetBLLModule().MaCCCostAmountQuery(App.DBConnectionParams,
            BxPPSDataSet.MaCCCostAmountRow.ParentEnum.ProductTree,
            this.GetProductCode()); 
        }
        return myCostAmounts;
      }
      set { myCostAmounts = value; }
    }


    protected void OnOpenCostProductTreesFormButtonPressed()
    {
      App.ServiceManager.UIFactory.ServiceManager.UIFactory.NewFrm_MaCCProductTreeCalculationParameters(this.GetProductCode());
    }
    protected void OnOpenCostAmountFormButtonPressed()
    {
      // Opens the cost amount form only when cost amounts could be loaded, and passes it to
      // DisableForServerForm.
      if (CostAmounts != null)
      {
        DisableForServerForm(     App.ServiceManager
                                   .UIFactory
                                   .NewFrm_MaCCCostAmountsOfProductTree(this));

      }
    }
    /// <summary>
    /// Reads the source tree from the database and copies its price list and tree type into this
    /// form's header; nothing is written when no source tree is found.
    /// </summary>
    protected void DuplicateBoMHeader(string sourceItemCode)
    {
      BxPPSDataObjectSet.ProductTreesObjectRow prdTreeSrcRow =
        App.BLLModulesManager.GetBLLModule().ProductTreeGetByProductCode(App.DBConnectionParams, sourceItemCode);
      if (!BxCoreUtility.IsEmpty(prdTreeSrcRow))
      {
        SetFieldValue(UID_PriceList, BxCoreUtility.IntToString(prdTreeSrcRow.PriceListSBO));
        SetFieldValue(UID_TreeType, BxPPSDataSet.VVTreeTypes.ToString(prdTreeSrcRow.TreeTypeSBO));
      }
    }
  }
}
