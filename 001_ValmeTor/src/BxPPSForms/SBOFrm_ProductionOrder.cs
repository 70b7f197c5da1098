/*
 * Extends a SAP Business One production order system form with allocation error and warning
 * buttons, overlay cost fields, goto-menu entries and MTO actions, and keeps extra order data in
 * user-defined fields and business-layer tables. Grid work goes through an SBOMtx_ProductionOrder
 * wrapper created in InitializeComponent. Every UDF write opens the UDF side form with all
 * categories and then restores it. Loading a record runs LoadExtendedData, which shows the stored
 * allocation state, asks the business layer to repair an inconsistent order and may reload it, and
 * recalculates cost fields. An OK press is checked in ItemEvent_ItemPressed; after the system add
 * or update, DoAddProdOrder or DoUpdateProdOrder saves operation data, runs allocation and reloads
 * the order in find mode. Shared fields (original status, doc entry being saved, Operations and
 * Materials caches, an in-progress flag) carry state between these handlers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;

using BxLibCore;
using BxLib;

using SAPbouiCOM;
using SAPbobsCOM;
using BxPPSDataSets;
using BxDALforSBODIAPI;
using ValmeTor.UISupport;

namespace ValmeTor.BxPPSForms
{
/// <summary>
/// Event handler class for the production order form. The base class supplies field access
/// (GetDBDSValue, SetFieldValue, UDF form handling) and the event dispatch that calls the overrides
/// below in their before-action and after-action phases.
/// </summary>
public class SBOFrm_ProductionOrder : SBOFrm_BoMOrProdOrder
{
	/// <summary>
	/// FormEvent_FormActivate writes this value briefly into item "3" when an operation-details
	/// change was signalled, then writes the item's original text back.
	/// </summary>
	public const string FORM_TYPE_CODE = "65211";
	public const string CFLFORMID_BillOfMaterial = "10065";
	/// <summary>
	/// Same UID as UID_Grid; both name the lines matrix.
	/// </summary>
	public const string MATRIX_CODE = "37";
	public const string PRODOBJENTRYSEQ="PRODOENS";

	/// <summary>
	/// UIDs of the two image buttons added in InitializeComponent. Both share one position, and
	/// pressing either shows the stored allocation message.
	/// </summary>
	public const string UID_ALLOCATIONERROR = "BXALERR";
	public const string UID_ALLOCATIONWARNING = "BXALWAR";

	/// <summary>
	/// Goto-menu UIDs registered in OnLoadCompleted when the production base module is enabled, and
	/// handled in MenuEventHandler.
	/// </summary>
	protected const string MNU_SequenceDiagram="BXPPSSeqDgPrO";
	protected const string MNU_RptJobRequirements="BXPPSJobReq";
	protected const string MNU_RptMaterialRequirements="BXPPSMatReq";
	protected const string MNU_AllocationStatus="BXPPSAllStt";
	protected const string MNU_AllocationReport="BXPPSAlRp";
	protected const string MNU_MissingCapacityReport="BXPPSMCP";
	protected const string MNU_CostProductionOrder="BXPCPRO";
	protected const string MNU_WorkCenterAllocations="BXPPSWCAll";
	protected const string MNU_JobSchedulingControlPanel="BXPJSCP";
	protected const string MNU_ListOfCalculatedProdOrders="BXPPLOCPO";
	/// <summary>
	/// Public menu UIDs. The two BoM entries are registered in OnLoadCompleted; the MTO entries are
	/// registered in LoadExtendedData when the MTO module is enabled.
	/// </summary>
	public const string MENU_LoadFromBoM="BXPLFB";
	public const string MENU_LoadBomUDFValues="BXPLBU";
	public const string MENU_MTOPlanning="BXMTOPL";
	public const string MENU_MTOProcurementOrders="BXMTOPR";
	public const string MENU_MTOProcurementGraph="BXMTOPG";
	public const string MENU_CreateReworkOrder="BXCRWO";
	public const string MENU_Recommendations="BXRECOM";
	public const string MENU_ProblemReport="BXPROB";

	/// <summary>
	/// UIDs of system form items that the code reads or writes directly, for example during
	/// find-mode reloads by document number and due date.
	/// </summary>
	public const string UID_DocNum = "18";
	public const string UID_DueDate = "26";
	protected const string UID_PlannedQuantity = "12";
	protected const string UID_ProductNo = "6";
	protected const string UID_ProductName = "8";
	protected const string UID_ProdOrderStatus = "10";
	protected const string UID_ProdOrderType = "20";
	protected const string UID_Grid = "37";
	public const string UID_Series = "22";
	/// <summary>
	/// Status captured when the first record loads (and on add mode and duplication), then
	/// refreshed after each save. DoUpdateProdOrder compares it with the current status to detect a
	/// change from "R" to "P" or from "P" to "R".
	/// </summary>
	public string StoredOriginalProductionOrderStatus
	{
		get
		{
			return myStoredOriginalProductionOrderStatus;
		}
	}
	/// <summary>
	/// Status as loaded for the current record. The context menu handlers use it to decide whether
	/// a report or diagram may be shown.
	/// </summary>
	public string OriginalProductionOrderStatus
	{
		get
		{
			return myOriginalProductionOrderStatus;
		}
	}
	protected const string UID_Warehouse = "78";
	protected const string UID_CostAmounts = "BXPCSTA";

	/// <summary>
	/// Folder UIDs of the components and summary panes. Several steps switch to the components pane
	/// because the matrix is handled there, then switch back.
	/// </summary>
	protected const string UID_FolderComponents = "35";
	protected const string UID_FolderSummary = "36";

	/// <summary>
	/// System items that hold actual costs. OverrideCostFieldsIfNeeded reads their text, and the
	/// New* overlay items placed over them show corrected values.
	/// </summary>
	protected const string UID_ActualComponentCost = "39";
	protected const string UID_ActualAdditionalCost = "140";
	protected const string UID_ActualProductCost = "41";
	protected const string UID_TotalVariance = "43";
	protected const string UID_VariancePerProduct = "45";
	protected const string UID_VariancePercent = "47";

	public const string COMPONENTSFOLDER = "35";
	public const string SUMMARYFOLDER = "36";

	/// <summary>
	/// Created or found in InitializeComponent. LoadExtendedData makes at most one of the pair
	/// visible, based on the stored allocation state.
	/// </summary>
	protected SAPbouiCOM.Item myAllocationErrorButtonItem;
	protected SAPbouiCOM.Button myAllocationErrorButton;
	protected SAPbouiCOM.Item myAllocationWarningButtonItem;
	protected SAPbouiCOM.Button myAllocationWarningButton;

	/// <summary>
	/// True when InitializeProdOrderFromBoM found an empty matrix. It blocks the OK press, and it
	/// is the only case in which the Load from BoM menu does any work. Cleared on each record load.
	/// </summary>
	protected bool myBoMLoadNeeded=false;

	/// <summary>
	/// Scenario of the first MTO reference row found by EnableMTOMenu, or null. Used for the
	/// planning warning, and as both a precondition and a value for rework orders.
	/// </summary>
	protected string myMTOScenarioCode;

	/// <summary>
	/// Set by NotifyFormOnOperationDetailsChange in update mode and consumed by the next
	/// FormEvent_FormActivate.
	/// </summary>
	protected bool myNotifyFormOnOperationDetailsChange;

	/// <summary>
	/// Repair state. Set in LoadExtendedData when the business layer reports a repair; consumed by
	/// HandleRepairResults. myIsHandlingRepairResults stops the find-mode reload inside
	/// HandleRepairResults from starting another repair pass. myIsGoingToFindModeAfterRepair stops
	/// ItemEvent_Validate from handling results that a repair thread already handles.
	/// </summary>
	protected bool myHasBeenRepaired;
	protected bool myRepairNeedsUpdate;
	protected int myDocEntryBeingRepaired;
	protected bool myIsGoingToFindModeAfterRepair;
	protected bool myIsHandlingRepairResults;
	protected bool myHasUndoneReceiptFromProductions;
	/// <summary>
	/// Document number (Key) and due date (Value) of the record under repair. Captured before the
	/// repair so HandleRepairResults can find the record again in find mode.
	/// </summary>
	protected KeyValuePair<int, DateTime> myDocNumAndDueDateBeeingRepaired;
	/// <summary>
	/// Doc entry of the last order passed through DoAllocation_Part1. Read when checking purchase
	/// orders after allocation, and when matching the last MRP log for the sequence diagram.
	/// </summary>
	protected int myDocEntryLastAllocation;
	/// <summary>
	/// Re-entry guard for DoAddProdOrder and DoUpdateProdOrder. The add path may call the update
	/// path, and the update runs its body only while this is false.
	/// </summary>
	private bool myIsUpdatingOrAddingProdOrderInProgress;
	/// <summary>
	/// Log of the last allocation run, filled by reference in DoAllocation_Part1. Null until an
	/// allocation has run on this form; the allocation report menu checks for this.
	/// </summary>
	private BusinessServiceFramework.MRP.BxPPSMRPStatistics myLastMRPRunLogData;
	/// <summary>
	/// True from the before-action phase of an OK press until its after-action phase.
	/// FormDataEvent_Add and FormDataEvent_Update treat data events arriving while it is false as
	/// coming from closing the form, and run the save logic there.
	/// </summary>
	protected bool myIsOkButtonPressed;
	protected bool myIsCancelButtonPressed;
	/// <summary>
	/// Doc entry used by the save, close and allocation steps. Each path sets it first, so methods
	/// that read it, such as OnProductionOrderChangedReleasedToPlanned, depend on the caller's
	/// order of calls.
	/// </summary>
	protected int myDocEntryBeingAddedOrUpdated;

	/// <summary>
	/// When true, DoAllocation_Part1 calls ValidateProdOrderFromDatabase once with the freshly read
	/// order, then clears this flag.
	/// </summary>
	public bool DelayedProdOrderValidationWaiting = false;
	protected string myStoredOriginalProductionOrderStatus = "";
	protected string myOriginalProductionOrderStatus = "";
	/// <summary>
	/// Thread running HandleRepairResults on newer client versions; cleared again in that method's
	/// finally block.
	/// </summary>
	private Thread myRepairThread = null;
	/// <summary>
	/// Operation rows keyed by the BxID of the matrix resource rows, filled by FillOperationsCache
	/// from the database. Compared against the current grid before an OK press to detect deleted
	/// operations.
	/// </summary>
	public BxDictionary<string, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow> Operations =
		new BxDictionary<string, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow>();
	/// <summary>
	/// Material rows keyed by BxID. Each value holds the 1-based matrix row and the item code as
	/// they were when the cache was filled.
	/// </summary>
	public BxDictionary<string, KeyValuePair<int, string>> Materials = new BxDictionary<string, KeyValuePair<int, string>>();
	/// <summary>
	/// Set when OK is pressed in update mode with status "L". Once the form reaches view mode, the
	/// after-action phase calls CloseProductionOrder(false) to release allocations.
	/// </summary>
	private bool myBeforeCloseEvent = false;
	/// <summary>
	/// Set by SaveNewProdOrderValidateAndReload for the duration of its OK click. While set,
	/// ValidateFormData, DoAddProdOrder and the OK-press validation skip their normal work.
	/// </summary>
	protected bool mySkipValidationForCurrentAdd = false;

	private SAPbouiCOM.Folder mySummaryFolder;
	/// <summary>
	/// Looked up once and cached; SetAllCostFieldsVisibility reads its Selected state.
	/// </summary>
	public SAPbouiCOM.Folder SummaryFolder
	{
		get
		{
			if(mySummaryFolder==null)
				mySummaryFolder = (SAPbouiCOM.Folder)base.FindItem(UID_FolderSummary).Specific;
			return mySummaryFolder;
		}
	}

        /// <summary>
        /// Gets an edit item for an overlay cost field. It tries to add one; if the add throws (for
        /// example because the UID already exists), it uses the existing item and rethrows only
        /// when none is found. The item then takes the original field's position and size so it
        /// covers that field exactly.
        /// </summary>
        protected virtual SAPbouiCOM.Item CreateNewCostFieldsProperties(string uid, SAPbouiCOM.Item originalField)
        {
        	SAPbouiCOM.Item newItem=null;
        	try
        	{
	        	newItem = base.SBOFormItems.Add(uid, BoFormItemTypes.it_EDIT);
        	} catch (Exception ex)
        	{
        		newItem=base.FindItem(uid);
        		if(newItem==null)
        			throw new Exception("Error in CreateNewCostFieldsProperties: ",ex);
        	}
                newItem.Top = originalField.Top;
                newItem.Left = originalField.Left;
                newItem.Width = originalField.Width;
                newItem.Height = originalField.Height;
                return newItem;
        }

    /// <summary>
    /// Shows the overlay cost items only while undone receipts exist and the summary folder is
    /// selected; otherwise hides them. Visible is assigned only when it differs. All four items are
    /// disabled on every call so their text cannot be edited. Callers already inside a freeze pass
    /// false so freezes are not nested.
    /// </summary>
    protected virtual void SetAllCostFieldsVisibility(bool doFreeze)
    {
    	try
    	{
    		if(doFreeze)
    			base.Freeze();
        	bool setvis = (myHasUndoneReceiptFromProductions && SummaryFolder.Selected);
        	if(NewActualComponentCostItem.Visible!=setvis)
        		NewActualComponentCostItem.Visible=setvis;
        	if(NewActualAdditionalCostItem.Visible!=setvis)
		        NewActualAdditionalCostItem.Visible=setvis;
        	if(NewActualProductCostItem.Visible!=setvis)
		        NewActualProductCostItem.Visible=setvis;
        	if(NewTotalVarianceItem.Visible!=setvis)
		        NewTotalVarianceItem.Visible=setvis;
                NewActualComponentCostItem.Enabled=false;
                NewActualAdditionalCostItem.Enabled=false;
                NewActualProductCostItem.Enabled=false;
                NewTotalVarianceItem.Enabled=false;
        } finally
        {

    		if(doFreeze)
    			base.UnFreeze();
        }
    }

    /// <summary>
    /// Original system item, looked up on first access and cached. The same pattern repeats for the
    /// other three cost fields below.
    /// </summary>
    protected SAPbouiCOM.Item myActualComponentCostItemCached;
    protected SAPbouiCOM.Item ActualComponentCostItem
    {
    	get
    	{
    		if(myActualComponentCostItemCached==null)
    			myActualComponentCostItemCached = base.FindItem(UID_ActualComponentCost);
		return myActualComponentCostItemCached;
    	}
    }

    /// <summary>
    /// Overlay item created on first access from the original's geometry and cached. The same
    /// pattern repeats for the additional cost, product cost and total variance fields.
    /// </summary>
    protected SAPbouiCOM.Item myNewActualComponentCostItemCached;
    protected SAPbouiCOM.Item NewActualComponentCostItem
    {
    	get
    	{
    		if(myNewActualComponentCostItemCached==null)
    			myNewActualComponentCostItemCached = CreateNewCostFieldsProperties(UID_NewActualComponentCost, ActualComponentCostItem);
		return myNewActualComponentCostItemCached;
    	}
    }

    protected SAPbouiCOM.Item myActualAdditionalCostItemCached;
    protected SAPbouiCOM.Item ActualAdditionalCostItem
    {
    	get
    	{
    		if(myActualAdditionalCostItemCached==null)
    			myActualAdditionalCostItemCached = base.FindItem(UID_ActualAdditionalCost);
		return myActualAdditionalCostItemCached;
    	}
    }

    protected SAPbouiCOM.Item myNewActualAdditionalCostItemCached;
    protected SAPbouiCOM.Item NewActualAdditionalCostItem
    {
    	get
    	{
    		if(myNewActualAdditionalCostItemCached==null)
    			myNewActualAdditionalCostItemCached = CreateNewCostFieldsProperties(UID_NewActualAdditionalCost, ActualAdditionalCostItem);
		return myNewActualAdditionalCostItemCached;
    	}
    }

    protected SAPbouiCOM.Item myActualProductCostItemCached;
    protected SAPbouiCOM.Item ActualProductCostItem
    {
    	get
    	{
    		if(myActualProductCostItemCached==null)
    			myActualProductCostItemCached = base.FindItem(UID_ActualProductCost);
		return myActualProductCostItemCached;
    	}
    }

    protected SAPbouiCOM.Item myNewActualProductCostItemCached;
    protected SAPbouiCOM.Item NewActualProductCostItem
    {
    	get
    	{
    		if(myNewActualProductCostItemCached==null)
    			myNewActualProductCostItemCached = CreateNewCostFieldsProperties(UID_NewActualProductCost, ActualProductCostItem);
		return myNewActualProductCostItemCached;
    	}
    }

    protected SAPbouiCOM.Item myTotalVarianceItemCached;
    protected SAPbouiCOM.Item TotalVarianceItem
    {
    	get
    	{
    		if(myTotalVarianceItemCached==null)
    			myTotalVarianceItemCached = base.FindItem(UID_TotalVariance);
		return myTotalVarianceItemCached;
    	}
    }

    protected SAPbouiCOM.Item myNewTotalVarianceItemCached;
    protected SAPbouiCOM.Item NewTotalVarianceItem
    {
    	get
    	{
    		if(myNewTotalVarianceItemCached==null)
    			myNewTotalVarianceItemCached = CreateNewCostFieldsProperties(UID_NewTotalVariance, TotalVarianceItem);
		return myNewTotalVarianceItemCached;
    	}
    }

	/// <summary>
	/// Reads the base quantity UDF bound to the production order data source and parses it with
	/// BxCoreUtility.DoubleParse.
	/// </summary>
	public double BaseQuantity
	{
		get
		{
			string value = GetDBDSValue(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.BaseQuantityColumn));
			return BxCoreUtility.DoubleParse(value);
		}
	}

	/// <summary>
	/// Same column as Granularity, but returned as decimal and without replacing zero by one.
	/// </summary>
	public decimal OperationGranularity
	{
		get
		{
			string value = GetDBDSValue(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.OperationGranularityColumn));
			return BxCoreUtility.DecimalParse(value);
		}
	}

    /// <summary>
    /// Wrapper around the lines matrix, created in InitializeComponent. Every method that touches
    /// rows, operations or BoM loading goes through it, so it must exist before those handlers run.
    /// </summary>
    private SBOMtx_ProductionOrder myProductionOrderMtx;

	/// <summary>
	/// UIDs of the overlay items that sit on top of the system cost items; each is the prefix BXP
	/// followed by the original UID.
	/// </summary>
	protected const string UID_NewActualComponentCost = "BXP39";
    protected const string UID_NewActualAdditionalCost = "BXP140";
    protected const string UID_NewActualProductCost = "BXP41";
    protected const string UID_NewTotalVariance = "BXP43";
    protected const string UID_NewVariancePerProduct = "BXP45";
    protected const string UID_NewVariancePercent = "BXP47";
    protected const string UID_Remarks = "3";

	public const string MENU_MTOSalesOrderReferences="BXMTOSRF";

	/// <summary>
	/// Cached in InitializeComponent. ItemEvent_Validate compares the validated UID with it, and
	/// SetProductCode writes through it.
	/// </summary>
	private SAPbouiCOM.Item myProductNo = null;
	protected SAPbouiCOM.Item myPlannedQuantity = null;
	protected SAPbouiCOM.Item myDocNum = null;

	/// <summary>
	/// Document number passed in as the instance parameter. When non-zero, FormEvent_FormLoad opens
	/// that order in find mode.
	/// </summary>
	protected int myDocNumToFind;

	/// <summary>
	/// Lazy cache behind CostAmounts; changed only through that property.
	/// </summary>
	protected BxPPSDataSets.DataObjects.BxPPSDataObjectSet.MaCCCostAmountObjectList myCostAmounts;

	/// <summary>
	/// When the form is not built from an SRF definition, a test data source is created. On a
	/// Cancel press, ItemEvent_ItemPressed reads and clears it to redirect to a report or diagram.
	/// </summary>
	public SBOFrm_ProductionOrder(BxApplication app, SAPbouiCOM.Form form, int docNum) : base(app, form, docNum)
	{
		if (!LoadedFromSRF)
		{
			CreateTestDataSource();
		}
	}

	/// <summary>
	/// Stores the document number before base.PreInitialize runs, so the instance parameter must be
	/// a boxed int. Then lists the UDF columns that the UDF side form keeps disabled because this
	/// code writes them itself.
	/// </summary>
	protected override void PreInitialize(object instanceParam)
	{
		myDocNumToFind = (int) instanceParam;
		//Disable all fields which should stay persistent
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.AllocationChecksumColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.AllocationMessageColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.AllocationStateColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.BaseQuantityColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.BeginDateColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.BeginTimeColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.BxIDColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.CompletedOutsourcedQuantityColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.EarliestBeginDateColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.EarliestBeginTimeColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.EarliestEndDateColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.EarliestEndTimeColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.EndDateColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.EndTimeColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.IsDueAndBeginDatesInvalidatedColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.LatestBeginDateColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.LatestBeginTimeColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.ManualPlanningColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.MilestoneGroupColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.MTOScenarioColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.OutsourcedQuantityOnOrderColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.ParentDueDateColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.ParentDueTimeColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.ParentProductionOrderColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.ParentSalesOrderColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.PlannedDueDateColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.PlannedDueTimeColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.PlannedOutsourcedQuantityColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.PreferredBeginDateColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.PreferredBeginTimeColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.PreferredEndDateColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.PreferredEndTimeColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.RejectedOutsourcedQuantityColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.ReleaseDueDateColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.ReleaseDueTimeColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.TopOrderDocLineColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.StateColumn.ColumnName);
		myUIDsToDisableInUDFForm.Add(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.MissingCapacityColumn.ColumnName);
		base.PreInitialize(instanceParam);
	}

	/// <summary>
	/// Places both allocation buttons at the same spot: at the top of item "17", 46 pixels wide
	/// plus a 5 pixel gap to its left. With item "17" at Left 300, both buttons land at Left 249.
	/// Runs after load and on every resize.
	/// </summary>
	protected void ReAllocateAllocateErrorButton()
	{
		SAPbouiCOM.Item docITem = base.FindItem("17");
		myAllocationErrorButtonItem.Left = docITem.Left - 46 - 5;
		myAllocationErrorButtonItem.Top = docITem.Top;
		myAllocationWarningButtonItem.Left = docITem.Left - 46 - 5;
		myAllocationWarningButtonItem.Top = docITem.Top;
	}

	/// <summary>
	/// After activation, applies pending matrix updates recorded in NewJobTimeToWriteToMatrixRow (a
	/// base quantity for one row) and NewRefreshOperationPictureRow (a picture refresh for one
	/// row). The markers are then reset to BxCoreUtility.NULL_Int so each update runs once.
	/// </summary>
	public override void FormEvent_FormActivate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
	{
		base.FormEvent_FormActivate(eventData, bubbleEvent);
		if (!eventData.BeforeAction)
		{
			#region BaseQuantity Hack
			if (NewJobTimeToWriteToMatrixRow != BxCoreUtility.NULL_Int)
			{
				// The matrix is reachable only on the components pane, so the summary pane is
				// swapped out before the write and restored after it.
				bool componentsSelected = IsComponentsFolderSelected();
				if (!componentsSelected)
					SelectComponentsOrSummaryFolder(true);
				this.myProductionOrderMtx.SetBaseQuantity(NewJobTimeToWriteToMatrixRow, NewJobTimeToWriteToMatrix);
				if (!componentsSelected)
					SelectComponentsOrSummaryFolder(false);
				NewJobTimeToWriteToMatrix = 0.0M;
				NewJobTimeToWriteToMatrixRow = BxCoreUtility.NULL_Int;
			}
			#endregion
			#region Operation Hack
			if (NewRefreshOperationPictureRow != BxCoreUtility.NULL_Int)
			{
				this.myProductionOrderMtx.RefreshOperationLinePicture(NewRefreshOperationPictureRow);
				NewRefreshOperationPictureRow = BxCoreUtility.NULL_Int;
			}
			#endregion
		}
		// Runs in both phases of the event. The item first receives FORM_TYPE_CODE and then its
		// own saved text again, so it ends with its original text.
		if (this.myNotifyFormOnOperationDetailsChange)
		{
			string s = ((SAPbouiCOM.EditText)this.SBOFormItems.Item("3").Specific).Value;
			((SAPbouiCOM.EditText)this.SBOFormItems.Item("3").Specific).Value = FORM_TYPE_CODE;
			((SAPbouiCOM.EditText)this.SBOFormItems.Item("3").Specific).Value = s;
			this.myNotifyFormOnOperationDetailsChange = false;
		}
	}

	/// <summary>
	/// Builds the extra UI while the form is frozen. It reuses the two allocation buttons from an
	/// SRF layout or adds them, and makes them hidden 46 by 46 image buttons on the same panes as
	/// item "17". It also caches the product, quantity and document number items and creates the
	/// matrix wrapper. UnFreeze runs in finally before base.InitializeComponent, so the base runs
	/// on an unfrozen form.
	/// </summary>
	public override void InitializeComponent()
	{
		try
		{
			this.App.StartProgressBar(BxPPSLocalization.L.ConstructingExtendedProductionOrderForm, 10);

			this.Freeze();

			SAPbouiCOM.Item docITem = base.FindItem("17");

			if(LoadedFromSRF)
			{
				myAllocationErrorButtonItem = base.FindItem(UID_ALLOCATIONERROR);
				myAllocationWarningButtonItem = base.FindItem(UID_ALLOCATIONWARNING);
			}

			if (myAllocationErrorButtonItem == null)
				myAllocationErrorButtonItem = base.SBOFormItems.Add(UID_ALLOCATIONERROR, BoFormItemTypes.it_BUTTON);
			if (myAllocationWarningButtonItem == null)
				myAllocationWarningButtonItem = base.SBOFormItems.Add(UID_ALLOCATIONWARNING, BoFormItemTypes.it_BUTTON);

			myAllocationErrorButton = myAllocationErrorButtonItem.Specific as SAPbouiCOM.Button;
			myAllocationErrorButton.Type = BoButtonTypes.bt_Image;
			myAllocationErrorButton.Image = BxDALforSBODIAPI.BxUtility.PathGetFullBxImagePath(this.App.DICompany._DICompany, this.App.BLLModulesManager.GetBLLModule().PICPATH_AllocationError);
			myAllocationErrorButtonItem.FromPane = docITem.FromPane;
			myAllocationErrorButtonItem.ToPane = docITem.ToPane;
			myAllocationErrorButtonItem.Width = 46;
			myAllocationErrorButtonItem.Height = 46;
			myAllocationErrorButtonItem.Visible = false;

			myAllocationWarningButton = myAllocationWarningButtonItem.Specific as SAPbouiCOM.Button;
			myAllocationWarningButton.Type = BoButtonTypes.bt_Image;
			myAllocationWarningButton.Image = BxDALforSBODIAPI.BxUtility.PathGetFullBxImagePath(this.App.DICompany._DICompany, this.App.BLLModulesManager.GetBLLModule().PICPATH_AllocationWarning);
			myAllocationWarningButtonItem.FromPane = docITem.FromPane;
			myAllocationWarningButtonItem.ToPane = docITem.ToPane;
			myAllocationWarningButtonItem.Width = 46;
			myAllocationWarningButtonItem.Height = 46;
			myAllocationWarningButtonItem.Visible = false;

			myProductNo = base.SBOFormItems.Item(UID_ProductNo);
			myPlannedQuantity = base.SBOFormItems.Item(UID_PlannedQuantity);
			myDocNum = base.SBOFormItems.Item(UID_DocNum);

			myProductionOrderMtx = ServiceManager.UIFactory.NewSBOMtx_ProductionOrderNew(this, base.SBOFormItems.Item(UID_Grid));
			App.StopProgressBar();
		}
		finally
		{
			this.UnFreeze();
		}
		base.InitializeComponent();
	}

	/// <summary>
	/// Loads this order's cost amounts on first read, keyed by its doc entry. In find mode nothing
	/// is loaded and null is returned.
	/// </summary>
	public BxPPSDataSets.DataObjects.BxPPSDataObjectSet.MaCCCostAmountObjectList CostAmounts
	{
		get
		{
			if (myCostAmounts == null && this.FormMode != BxFormMode.FindMode)
			{
				myCostAmounts =
					this.App.BLLModulesManager.GetBLLModule().MaCCCostAmountQuery(
						this.App.DBConnectionParams,
						BxPPSDataSets.BxPPSDataSet.MaCCCostAmountRow.ParentEnum.ProdOrder,
						GetProductionOrderDocEntry().ToString());
			}
			return myCostAmounts;
		}
		set
		{
			myCostAmounts = value;
		}
	}


	/// <summary>
	/// Runs once the form has loaded. It turns off form preferences for the first matrix before the
	/// base runs, clears the BoM flag, and checks matrix columns with false as argument. It then
	/// places the allocation buttons and registers goto-menu entries according to module settings
	/// and configuration.
	/// </summary>
	protected override void OnLoadCompleted()
	{
		EnableFormPreferencesForFirstMatrix=false;
		base.OnLoadCompleted();
		myBoMLoadNeeded = false;
		myProductionOrderMtx.CheckColumnsVisibleAndEditable(false);
		ReAllocateAllocateErrorButton();

		string menuimage =
			BxDALforSBODIAPI.BxUtility.PathGetFullBxImagePath(this.App.DICompany._DICompany,
				this.App.BLLModulesManager.GetBLLModule().PICPATH_MRP);

		if (ModuleSettings.ProductionBaseEnabled)
		{
			base.AddToGotoMenuOnSBOSystemForm(
				MENU_LoadFromBoM,
				BxPPSLocalization.L.LoadFromBoM,
				menuimage);
			base.AddToGotoMenuOnSBOSystemForm(
				MENU_LoadBomUDFValues,
				BxPPSLocalization.L.LoadBomUDF,
				menuimage);
			base.AddToGotoMenuOnSBOSystemForm(
				MNU_SequenceDiagram,
				BxPPSLocalization.L.OperationsSequenceDiagram,
				menuimage);
			base.AddToGotoMenuOnSBOSystemForm(
				MNU_RptJobRequirements,
				BxPPSLocalization.L.JobRequirementsReport,
				menuimage);
			base.AddToGotoMenuOnSBOSystemForm(
				MNU_RptMaterialRequirements,
				BxPPSLocalization.L.MaterialRequirementsReport,
				menuimage);
			base.AddToGotoMenuOnSBOSystemForm(
				MNU_AllocationStatus,
				BxPPSLocalization.L.AllocationStatus,
				menuimage);
			base.AddToGotoMenuOnSBOSystemForm(
				MNU_AllocationReport,
				BxPPSLocalization.L.AllocationReport,
				menuimage);
			if (App.ServiceManager.ConfigService.ProdOrderUseMissingCapacityReport)
			{
				base.AddToGotoMenuOnSBOSystemForm(
					MNU_MissingCapacityReport,
					BxPPSLocalization.L.MissingCapacityReport,
					menuimage);
			}
			// The label switches between resource and work center wording based on the
			// multi-dimension allocation setting; the menu UID stays the same.
			base.AddToGotoMenuOnSBOSystemForm(
				MNU_WorkCenterAllocations,
				App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation ? BxPPSLocalization.L.ResourceAllocations : BxPPSLocalization.L.WorkCenterAllocations,
				menuimage);

			base.AddToGotoMenuOnSBOSystemForm(
				MNU_ListOfCalculatedProdOrders,
				BxPPSLocalization.L.ListOfCalculatedProductionOrders,
				menuimage);

			base.AddToGotoMenuOnSBOSystemForm(
				MNU_JobSchedulingControlPanel,
				BxPPSLocalization.L.JobSchedulingControlPanel,
				menuimage);

			// The costing entry is registered without an image.
			if (ModuleSettings.MaCCEnabledForProductionOrder)
			{
				base.AddToGotoMenuOnSBOSystemForm(
					MNU_CostProductionOrder,
					BxPPSLocalization.L.MACCCalculateProductionOrder,
					null);
			}
		}
	}

	/// <summary>
	/// After the load, either closes the form at once by clicking Cancel when ShouldBeClosed is
	/// set, or opens the requested order: switch to find mode, enter the number, click OK.
	/// </summary>
	public override void FormEvent_FormLoad(BxItemEvent eventData,
		BxBubbleEvent bubbleEvent)
	{
		base.FormEvent_FormLoad(eventData, bubbleEvent);
		if (!eventData.BeforeAction)
		{
			if (ShouldBeClosed)
			{
				SBOFormItems.Item(CancelButtonID).Click(BoCellClickType.ct_Regular);
				ShouldBeClosed = false;
			}
			else
			{
				if (myDocNumToFind != 0)
				{
					this.Select();
					this.FormMode = BxFormMode.FindMode;
					((SAPbouiCOM.EditText)base.FindItem(UID_DocNum).Specific).Value = BxCoreUtility.IntToString(this.myDocNumToFind);
					// Tells ItemEvent_ItemPressed not to open the UDF side form for this
					// programmatic OK click.
					this.myClickFromFormLoad = true;
					this.ClickOKButton();
					this.myClickFromFormLoad = false;
				}
			}
		}
	}

	/// <summary>
	/// Shows another order in this form. Unlike the load path, it does not set myClickFromFormLoad,
	/// so the OK press handling opens the UDF side form as it does for a user click.
	/// </summary>
	public virtual void LoadRecord(int documentNumber)
	{
		this.Select();
		if (this.FormMode != BxFormMode.FindMode)
			this.FormMode = BxFormMode.FindMode;
		this.SetFieldValue(UID_DocNum, BxCoreUtility.IntToString(documentNumber));
		base.FindItem(this.OKButtonID).Click(BoCellClickType.ct_Regular);
	}

	/// <summary>
	/// Operation granularity with zero replaced by one, so callers can divide by it: a stored value
	/// parsing to 0 yields 1.
	/// </summary>
	public virtual double Granularity
	{
		get
		{
			string value = this.GetDBDSValue(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.OperationGranularityColumn));
			double res = BxCoreUtility.DoubleParse(value);
			if (res == 0)
				res = 1;
			return res;
		}
	}

	/// <summary>
	/// Set by OnUpdateButtonPressed when a stored line's item differs from the grid. Passed to the
	/// allocation run, and reset after the reload in DoAllocation_Part2.
	/// </summary>
	protected bool myForceReallocation=false;

	/// <summary>
	/// Planned quantity for which operation quantities were last recalculated.
	/// ValidatePlannedQuantity recalculates only when the field differs from it.
	/// </summary>
	protected decimal myQuantityBeforeValidate = 1.0M;
	protected void HideAllocationErrorButton()
	{
		myAllocationErrorButtonItem.Visible = false;
		myAllocationWarningButtonItem.Visible =false;
	}

	/// <summary>
	/// Entering find mode turns the due date black again. If the base handler did not cancel the
	/// event, both allocation buttons are hidden afterwards.
	/// </summary>
	public override void MenuEvent_FindMode(BxMenuEvent eventData,
		BxBubbleEvent bubbleEvent)
	{
		base.MenuEvent_FindMode(eventData, bubbleEvent);
		SetDueDateColorToBlack();
		if (!eventData.BeforeAction)
			if (bubbleEvent.Value)
				HideAllocationErrorButton();
	}

	/// <summary>
	/// After the switch to add mode, the current status becomes both the stored and the original
	/// status, and the product code baseline is reset. Before the switch, a pending updating flag
	/// is cleared.
	/// </summary>
	public override void MenuEvent_AddMode(BxMenuEvent eventData,
		BxBubbleEvent bubbleEvent)
	{
		base.MenuEvent_AddMode(eventData, bubbleEvent);

		if (!eventData.BeforeAction)
		{
			myStoredOriginalProductionOrderStatus=myOriginalProductionOrderStatus =
				GetProductionOrderStatus();
			myProductCode = GetProductCode();
			SetDueDateColorToBlack();
			if (bubbleEvent.Value)
				HideAllocationErrorButton();
		}
		else
		{
			if (this.myUpdatingInProgress)
				this.myUpdatingInProgress = false;
		}
	}

	/// <summary>
	/// Prepares the order before the system saves it. Returns early in three cases: when the
	/// IsNotProductionBaseAndPPSAddOnAlsoRunning check is true; for wizard adds, after recording
	/// the matrix's document key; and when no product code is set, after a message. Otherwise it
	/// sets the State UDF and lets the matrix write its data while the UDF form is fully opened.
	/// </summary>
	public override void ValidateFormData(BxUTObject boToValidate, bool forUpdate)
	{
		if (this.App.IsNotProductionBaseAndPPSAddOnAlsoRunning) return;

		if (mySkipValidationForCurrentAdd)
		{
			myProductionOrderMtx._DocNumBeingAddedOrUpdated=
				myProductionOrderMtx.GetProductionOrderDocumAndSeries();
			return;
		}
		if (BxCoreUtility.IsEmpty(GetProductCode()))
		{
			App.MessageBox(BxPPSLocalization.L.PleaseFillProductCodeFirst);
			return;
		}
		using (new BXPerformanceBottleneckDetector("ValidateFormData", 0.0))
		{
			base.ValidateFormData(boToValidate, forUpdate);
			if (!AboutToAddOrUpdate())
				return;

			bool wasOpened; string oldCategory;
			bool componentsSelected = IsComponentsFolderSelected();
			if (!componentsSelected)
				SelectComponentsOrSummaryFolder(true);
			OpenUDFFormAllCategories(out wasOpened, out oldCategory);
			//AboutToAddOrUpdateProdOrder relies on the UDF fields being available:
			myProductionOrderMtx.AboutToAddOrUpdateProdOrder(true);
			RestoreUDFFormState(wasOpened, oldCategory);

			if (!componentsSelected)
				SelectComponentsOrSummaryFolder(false);
		}
	}

	/// <summary>
	/// Tabbing into a matrix cell that must not be edited moves on. Columns "2" and "14" are
	/// skipped on rows where IsPDCBookingForOperationRow(row, false) holds; column "4" on rows
	/// where it holds with true. The event is then cancelled so the base handler does not run.
	/// </summary>
	public override void ItemEvent_GotFocus(BxItemEvent eventData,
		BxBubbleEvent bubbleEvent)
	{
		//skip by tab the cells which must not be edited:
		if (myProductionOrderMtx != null &&
		    eventData.ItemUID == myProductionOrderMtx.UniqueID &&
		    eventData.Row > 0 &&
		    (((eventData.ColUID == "2" ||
		      eventData.ColUID == "14") &&
		     myProductionOrderMtx.IsPDCBookingForOperationRow(eventData.Row, false)) ||
		     (eventData.ColUID == "4" &&
		     myProductionOrderMtx.IsPDCBookingForOperationRow(eventData.Row, true))
		    )
		   )
		{
			base.PressTab();
			bubbleEvent.Value = false;
		}
		else
			base.ItemEvent_GotFocus(eventData, bubbleEvent);
	}

	/// <summary>
	/// First value of the row chosen in a choose-from-list, kept until
	/// DoValidateAfterProductEntered consumes it.
	/// </summary>
	private string myCFLChosedProductNo = null;
	/// <summary>
	/// Captures the chosen product only in the after-action phase and only for
	/// BxChooseFromListEvent data, taking row 0, column 0 of the result.
	/// </summary>
	public override void ItemEvent_ChooseFromList(BxItemEvent eventData,
		BxBubbleEvent bubbleEvent)
	{
		base.ItemEvent_ChooseFromList(eventData, bubbleEvent);
		if (!eventData.BeforeAction)
		{
			if (eventData is BxChooseFromListEvent)
			{
				BxChooseFromListEvent cflEvent = (BxChooseFromListEvent) eventData;
				myCFLChosedProductNo =
					cflEvent.CFLMultiResult(0, 0);
			}
		}
	}

	/// <summary>
	/// Reloads operations from the BoM when the product code changed, or when the list choice
	/// picked the same product again. Only happens if the last click came from a form type other
	/// than "0" or was the OK button. A failed load restores the folder and returns false. On
	/// success the components folder stays selected and the new quantity becomes the baseline.
	/// </summary>
	protected bool DoValidateAfterProductEntered()
	{
		string newPrdCode = GetProductCode();
		if ((newPrdCode != this.myProductCode) ||
			((this.myCFLChosedProductNo != null) &&
				(this.myCFLChosedProductNo == this.myProductCode)))
		{
			this.myCFLChosedProductNo = null;

			this.myProductCode = newPrdCode;
			if (!BxCoreUtility.IsEmpty(newPrdCode))
			{
				if ((App.LastItemClicked.FormTypeEx != "0") || (App.LastItemClicked.ItemUID == this.OKButtonID))
				{
					bool componentsSelected = IsComponentsFolderSelected();
					if (!componentsSelected)
						SelectComponentsOrSummaryFolder(true);
					if (!InitializeProdOrderFromBoM(myProductCode))
					{
						if (!componentsSelected)
							SelectComponentsOrSummaryFolder(false);
						return false;
					}
					myQuantityBeforeValidate = GetPlannedQuantity();
				}
			}
		}
		// A quantity change that arrived before operations existed is applied now that the BoM has
		// been loaded.
		if (myIsRecalculateMatrixNeeded)
			ValidatePlannedQuantity();
		return true;
	}

	/// <summary>
	/// True when a planned quantity change arrived in add mode before any operation row existed;
	/// the recalculation is retried after a BoM load.
	/// </summary>
	private bool myIsRecalculateMatrixNeeded = false;
	/// <summary>
	/// Recalculates operation and supplier quantities for a new planned quantity. In add mode with
	/// no operations, it only marks the work as pending. Otherwise, for a change from 10 to 25 it
	/// stores 25 as the baseline and recalculates with 25 and the item's production multiple. An
	/// unchanged quantity does nothing, and wizard adds skip the work.
	/// </summary>
	private void ValidatePlannedQuantity()
	{
		if( this.FormMode == BxFormMode.AddMode &&
		    myProductionOrderMtx.ProdOrderOperationsCount==0)
		{
			this.myIsRecalculateMatrixNeeded = true;
		}
		else
		{
			this.myIsRecalculateMatrixNeeded = false;
			decimal nqua = GetPlannedQuantity();
			if (nqua != myQuantityBeforeValidate)
			{
				if (!this.mySkipValidationForCurrentAdd)
				{
					// The baseline moves before the item lookup, so a failed lookup is not retried
					// for the same value.
					myQuantityBeforeValidate = nqua;
					double granularity =
						this.Granularity;
					BxPPSDataSets.BxPPSDataSet.ItemsRow itemsRow =
						this.App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(
							this.App.DBConnectionParams,
							GetProductCode());
					if (BxCoreUtility.IsEmpty(itemsRow))
					{
						this.App.ShowErrorText(BxPPSLocalization.L.Error);
					}
					else
					{
						myProductionOrderMtx.ReCalculateAllOperationPlannedQuantitiesAndCreateIfNotExist(nqua);
						myProductionOrderMtx.ReCalculateAllOperationSuppliersQuantitiesAndCreateIfNotExist(nqua, itemsRow.ProductionMultiple);
					}
				}
			}
		}
	}

	/// <summary>
	/// In the after-action phase and outside find mode, runs the product or quantity logic for
	/// those two items; a failed BoM load returns before base.ItemEvent_Validate. After the base
	/// handler, handles repair results left by LoadExtendedData, unless they are already being
	/// handled or a repair thread owns them.
	/// </summary>
	public override void ItemEvent_Validate(BxItemEvent eventData,
		BxBubbleEvent bubbleEvent)
	{
		if (this.App.IsNotProductionBaseAndPPSAddOnAlsoRunning) return;

		if (!eventData.BeforeAction)
		{
			if (eventData.ItemUID == myProductNo.UniqueID)
			{
				if (this.FormMode != BxFormMode.FindMode)
				{
					if (!DoValidateAfterProductEntered())
						return;
				}
			}
			else if (eventData.ItemUID == UID_PlannedQuantity)
			{
				if (this.FormMode != BxFormMode.FindMode)
				{
					ValidatePlannedQuantity();
				}
			}
		}
		base.ItemEvent_Validate(eventData, bubbleEvent);
		if (!eventData.BeforeAction)
		{
			if (myHasBeenRepaired)
			{
				if (!myIsHandlingRepairResults && !myIsGoingToFindModeAfterRepair)
				{
					HandleRepairResults();
				}
			}
		}
	}

	/// <summary>
	/// Product code the form last took over. Compared with the bound value to decide whether a
	/// product entry needs a new BoM load.
	/// </summary>
	private string myProductCode;

	#region onAddStartingControls

	/// <summary>
	/// Clears the product code baseline for a new order, unless immediate release after add is
	/// configured.
	/// </summary>
	public override void PrepareAddMode(BxBubbleEvent bubbleEvent)
	{
		base.PrepareAddMode(bubbleEvent);
		if(!App.ServiceManager.ConfigService.ImmediateReleaseAfterAdd)
			myProductCode = null;
	}
	#endregion

	/// <summary>
	/// Before a click, blocks clicks on the row type, milestone and operation reference columns of
	/// non-resource rows. For an OK click in add or update mode: commits the value being typed with
	/// a tab (only if the UDF form was not already open), assigns a new BxID from the sequence if
	/// none is stored and a product is set, and on client version 8.1 or later moves focus to the
	/// due date.
	/// </summary>
	public override void ItemEvent_Click(BxItemEvent eventData,
		BxBubbleEvent bubbleEvent)
	{
		if (eventData.BeforeAction)
		{
			if ((eventData.ItemUID == UID_Grid) &&
				(myProductionOrderMtx.GetItemType(eventData.Row)!=BxPPSDataSets.BxPPSDataSet.VVBOMItemTypeEnum.Resource) &&
				((eventData.ColUID == BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders_Lines.RowTypeColumn.ColumnName)||
				(eventData.ColUID == BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders_Lines.MilestoneTypeColumn.ColumnName)||
				(eventData.ColUID == BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders_Lines.MilestoneGroupColumn.ColumnName)||
				(eventData.ColUID == BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders_Lines.OperationReferenceColumn.ColumnName)
				)
				)
			{
				bubbleEvent.Value = false;
			}
		}

		// Placed after the column check, so those clicks stay blocked even when the rest of this
		// handler and the base handler are skipped.
		if (this.App.IsNotProductionBaseAndPPSAddOnAlsoRunning) return;

		if (
			eventData.BeforeAction &&
			((this.FormMode == BxFormMode.UpdateMode) || (this.FormMode == BxFormMode.AddMode))
			&& (eventData.ItemUID == this.OKButtonID))
		{
			bool udfFormWasOpen;
			bool wasOpen = true;
			string udfFormCategory;
			string oldCateogry = "-1";
			this.GetUDFFormState(out udfFormWasOpen, out udfFormCategory);
			// The finally block restores the UDF form from the state returned by
			// OpenUDFFormAllCategories; oldCateogry starts at "-1" in case opening throws.
			try
			{
				this.OpenUDFFormAllCategories(out wasOpen, out oldCateogry);

				//Force a TAB to leave the user field with its actual value:
				if (!udfFormWasOpen)
				{
					base.PressTab();
				}
				if (BxUIComponentBase.IsEmpty(GetDBDSValue(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.BxIDColumn))))
					if (!(BxUIComponentBase.IsEmpty(this.myProductCode)))
					{
						SetFieldValueInUDFForm(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.BxIDColumn), this.App.ServiceManager.GetNextSequence());
					}
			}
			finally
			{
				RestoreUDFFormState(wasOpen, oldCateogry);
			}

			if(App.DBConnectionParams.SBOVersion >= SBOVersionEnum.SBOVersion81)
				this.SetFocusToDueDateNoErrorMessage();
		}
		base.ItemEvent_Click(eventData, bubbleEvent);
	}

	/// <summary>
	/// Clicks the due date item on the container form while UpdatingUDFForm is raised. The flag is
	/// lowered in finally even if the click throws.
	/// </summary>
	public virtual void SetFocusToDueDateNoErrorMessage()
	{
		try
		{
			this.ContainerForm.UpdatingUDFForm=true;
			ContainerForm.FindItem(UID_DueDate).Click(BoCellClickType.ct_Regular);
		}
		finally
		{
			this.ContainerForm.UpdatingUDFForm=false;
		}
	}

	/// <summary>
	/// Order type read in the before-action phase of a type combo selection, so the after-action
	/// phase can tell whether the type really changed.
	/// </summary>
	private string myProdOrderTypeCached=null;

	/// <summary>
	/// Reacts to status and type combo changes after the selection. In update mode, a status change
	/// from original "P" to "R" fills the allocation strategy with the configured default when it
	/// is None. A change from original "R" back to "P" is undone (the combo is reset to Released)
	/// when PDC bookings, non-cancelled purchase orders for outsourced operations, or goods receipt
	/// PO documents exist.
	/// </summary>
	public override void ItemEvent_ComboSelect(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
	{
		if (this.App.IsNotProductionBaseAndPPSAddOnAlsoRunning) return;

		if (!eventData.BeforeAction)
		{
			if (eventData.ItemUID == UID_ProdOrderStatus)
			{
				if (eventData.FormMode == BxFormMode.UpdateMode)
				{
					if (IsProductionOrderReleased() && myOriginalProductionOrderStatus == "P")
					{
						bool wasOpened;
						string oldCategory;
						OpenUDFFormAllCategories(out wasOpened, out oldCategory);
						if (GetFieldValueFromUDFForm(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.AllocationStrategyColumn)) == BxPPSDataSets.BxPPSDataSet.VVAllocationStrategyEnum.None.ToString())
						{
							SetFieldValueInUDFForm(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.AllocationStrategyColumn), this.App.ServiceManager.ConfigService.DefaultProdOrderAllocationStrategy.ToString());
						}
						RestoreUDFFormState(wasOpened, oldCategory);
					}
					else if (IsProductionOrderPlanned() && myOriginalProductionOrderStatus == "R")
					{
						BxPPSDataSets.BxPPSDataSet.PDCBookingDataTable pDCBookingDataTable = this.App.BLLModulesManager.GetPDCBLLModule().PDCBookingsQueryByProdOrderDocEntry(this.App.DBConnectionParams, this.GetProductionOrderDocEntry(), false);
						// The checks do not stop after one rejection, so one selection can produce
						// more than one error text.
						if (pDCBookingDataTable != null && pDCBookingDataTable.Count > 0)
						{
							SetProductionOrderStatus(BxPPSDataSets.BxPPSDataSet.VVProductionOrderStatusEnum.Released);
							this.App.ShowErrorText(BxPPSLocalization.L.CannotSetTheProductionOrderStatusBackToPlannedBecauseItHasPDCBookings);
						}
						int prodOrderDocEntry = this.GetProductionOrderDocEntry();
						if (prodOrderDocEntry > 0)
						{
							BxPPSDataSets.BxPPSDataSet.PurchaseOrderLineExtensionDataTable dataTable = App.BLLModulesManager.GetBLLModule().PurchaseOrderLineExtensionsGetByProductionOrderDocEntry(App.DBConnectionParams, prodOrderDocEntry);
							List<int> purchaseOrderDocEntries = new List<int>();
							foreach (BxPPSDataSets.BxPPSDataSet.PurchaseOrderLineExtensionRow row in dataTable)
							{
								purchaseOrderDocEntries.Add(row.PurchaseOrderDocEntry);
							}
							// Purchase orders are found through the line extensions that link them
							// to this order; with no link, the status change is accepted.
							if (purchaseOrderDocEntries.Count > 0)
							{
								string filterPOForNonCancelled =
									BxCoreUtility.ClauseEQ(BxPPSDataSets.BxPPSDataSet.Me.PurchaseOrders.CancelledSBOColumn, false) +
									" AND " +
									BxCoreUtility.ClauseIN<int>(BxPPSDataSets.BxPPSDataSet.Me.PurchaseOrders.DocEntrySBOColumn, purchaseOrderDocEntries);
								BxPPSDataSets.BxPPSDataSet.PurchaseOrdersDataTable dataTableNonCancelled = 
									App.BLLModulesManager.GetBLLModule().PurchaseOrdersQuery(App.DBConnectionParams, filterPOForNonCancelled, null);
								if (dataTableNonCancelled.Count > 0)
								{
									SetProductionOrderStatus(BxPPSDataSets.BxPPSDataSet.VVProductionOrderStatusEnum.Released);
									App.ShowErrorText(BxPPSLocalization.L.PurchaseOrdersForOutsourcedOperationsShouldB1);
								}
								else
								{
									string filterPOForCancelled =
										BxCoreUtility.ClauseEQ(BxPPSDataSets.BxPPSDataSet.Me.PurchaseOrders.CancelledSBOColumn, true) +
										" AND " +
										BxCoreUtility.ClauseIN<int>(BxPPSDataSets.BxPPSDataSet.Me.PurchaseOrders.DocEntrySBOColumn, purchaseOrderDocEntries);
									dataTableNonCancelled = 
										App.BLLModulesManager.GetBLLModule().PurchaseOrdersQuery(App.DBConnectionParams, filterPOForCancelled, null);
									//No goods receipts allowed
									List<int> referencedGRDocEntries =
										App.BLLModulesManager.GetBLLModule().GoodsReceiptPODocEntriesByProductionOrderDocEntry(App.DBConnectionParams, prodOrderDocEntry);
									if (referencedGRDocEntries.Count > 0)
									{
										SetProductionOrderStatus(BxPPSDataSets.BxPPSDataSet.VVProductionOrderStatusEnum.Released);									
										App.ShowErrorText(BxPPSLocalization.L.GoodsReceiptPODocumentsExistForThisProducti);
									}
								}
							}
						}
					}
				}
			}
			else if (eventData.ItemUID == UID_ProdOrderType)
			{
				// A changed order type with a product set reloads from the BoM, under the same
				// last-click condition as DoValidateAfterProductEntered.
				if (this.FormMode != BxFormMode.FindMode)
				{
					string newProdOrderType = ((SAPbouiCOM.ComboBox)base.SBOFormItems.Item(UID_ProdOrderType).Specific).Selected.Value;
					if (newProdOrderType != myProdOrderTypeCached)
					{
						string prdCode = GetProductCode();
						if (!BxCoreUtility.IsEmpty(prdCode))
						{
							if ((App.LastItemClicked.FormTypeEx != "0") || (App.LastItemClicked.ItemUID == this.OKButtonID))
							{
								bool componentsSelected = IsComponentsFolderSelected();
								if (!componentsSelected)
									SelectComponentsOrSummaryFolder(true);
								if (!InitializeProdOrderFromBoM(myProductCode))
								{
									if (!componentsSelected)
										SelectComponentsOrSummaryFolder(false);
								}
								else
									myQuantityBeforeValidate = GetPlannedQuantity();
							}
						}

					}
				}
			}
		}
		else
		{
			// Before the selection, remember the type so the after-action phase can compare.
			if (eventData.ItemUID == UID_ProdOrderType)
			{
				if (this.FormMode != BxFormMode.FindMode)
				{
					myProdOrderTypeCached = GetProductionOrderType();
				}
			}
		}
	}

	protected bool myWasOpened = false;
	protected string myOldCategory = null;

	internal int RowCountLimit_Slowness
	{
		get
		{
			return Int32.MaxValue;
		}
	}

	/// <summary>
	/// Retrieves the BoM from DB, initialize the prod order and fill the cache (Operations, Materials)
	/// </summary>
	protected bool InitializeProdOrderFromBoM(string itemCode)
	{
		// Fills the order from the product's BoM; returns false only when the matrix column check
		// fails or the matrix has no rows. For order type "P" it only copies the BoM's rejected
		// warehouse into the UDF, and returns true even without a BoM. For other types it repairs
		// the BoM, reads it with its recursively expanded phantom lines and their operations, and
		// writes base quantity and header UDFs. The matrix then creates rows and the caches are
		// refilled.
		if (App.IsNotProductionBaseAndPPSAddOnAlsoRunning) return true;

		bool validationResult = false;
		if (!myProductionOrderMtx.CheckColumnsVisibleAndEditable(true)) return false;
		string prodOrderType = GetProductionOrderType();
		if (prodOrderType == "P")
		{
			bool wasOpened = true;
			string oldCategory = "-1";
			try
			{
				BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreesObjectRow bomObjRow =
					this.App.BLLModulesManager.GetMasterDataBLLModule().ProductTreeGetByProductCode(this.App.DBConnectionParams, itemCode);
				if (bomObjRow != null)
				{
					OpenUDFFormAllCategories(out wasOpened, out oldCategory);
					try
					{
						this.Freeze();
						this.SetFieldValueInUDFForm(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.RejectedWarehouseColumn), bomObjRow.RejectedWarehouse);
					}
					finally
					{
						this.UnFreeze();
					}
				}
			}
			finally
			{
				RestoreUDFFormState(wasOpened, oldCategory);
			}
			return true;
		}
		else
		{
			using (new BXPerformanceBottleneckDetector("InitializeProdOrderFromBoM", 0.0))
			{
				bool wasOpened = true;
				string oldCategory = "-1";
				
				try
				{
					OpenUDFFormAllCategories(out wasOpened, out oldCategory);

					// The matrix must already contain rows from the system form. An empty matrix
					// marks the BoM load as needed, which blocks saving until the Load from BoM
					// menu is used.
					int rowCount = myProductionOrderMtx._RawRowCountFromSBO;
					if (rowCount == 0)
					{
						myBoMLoadNeeded = true;
						App.ShowErrorText(BxPPSLocalization.L.ProductionOrderPleaseLoadBoM);
						return false;
					}

					Frm_ProductionOrderCreateWizard prodOrderWizard = null;
					if (rowCount > RowCountLimit_Slowness)
					{
						DoValidateAfterProductEntered();
						prodOrderWizard = new Frm_ProductionOrderCreateWizard(App, this, myProductionOrderMtx, itemCode, null, null, rowCount);
					}

					// Repairs a broken BoM in the database before it is read, so the read below
					// sees the repaired version.
					this.App.BLLModulesManager.GetMasterDataBLLModule().ProductTreeRepairIfBroken(
						App.DBConnectionParams, itemCode, "treeviewimg", ref validationResult,
						App.ServiceManager.ConfigService.BoMRejectedWarehouse);
					BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreesObjectRow bomObjRow =
						this.App.BLLModulesManager.GetMasterDataBLLModule().ProductTreeGetByProductCode(this.App.DBConnectionParams, itemCode);
					if (bomObjRow != null)
					{
						BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTrees_LinesObjectList bomLinesExpanded =
							this.App.BLLModulesManager.GetMasterDataBLLModule().ProductTreesLineQueryByProductCodeRecursiveExpandedWithPhantom(
								this.App.DBConnectionParams, itemCode, true);
						this.App.BLLModulesManager.GetMasterDataBLLModule().BoMLinesLoadOperationsConsiderPhantom(
							this.App.DBConnectionParams, bomLinesExpanded, itemCode);
						try
						{
							this.Freeze();
							// Base quantity is the BoM header quantity, written into the UDF as a
							// decimal string.
							this.SetFieldValueInUDFForm(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.BaseQuantityColumn), BxCoreUtility.DecimalToString(bomObjRow.QuantitySBO));
							CopyBoMHeadUDFsOverToProdOrderHead(itemCode);
						}
						finally
						{
							this.UnFreeze();
						}

						if(prodOrderWizard !=null)
						{
							prodOrderWizard.DataReady(bomObjRow, bomLinesExpanded);

							RestoreUDFFormState(wasOpened, oldCategory);
							return true;
						}

						// Runs outside the freeze. The expanded lines list is cleared afterwards,
						// since only the matrix rows and caches are needed from here on.
						InitializeProdOrderRowsFromBoMAndFillOperationsCache(itemCode, bomObjRow,
						                                                     bomLinesExpanded);
						bomLinesExpanded.Clear();
						bomLinesExpanded = null;
					}
					else
					{
						// A missing BoM shows an error, but the method still returns true.
						this.App.ShowErrorText(BxPPSLocalization.L.CannotFindBoMForItemFormat(itemCode));
					}
				}
				finally
				{
					RestoreUDFFormState(wasOpened, oldCategory);
				}
			}

			return true;
		}
	}

	/// <summary>
	/// Copies the BoM header's user-defined fields to the order's UDFs. An empty item code (as the
	/// menu passes) is replaced by the order's product code. The production order object is never
	/// loaded; it only supplies the field list. A field is copied when type and subtype match and,
	/// for alphanumeric fields, the BoM size fits: alpha 20 into alpha 50 is copied, 50 into 20 is
	/// skipped. The using blocks dispose both DI API wrappers.
	/// </summary>
	protected void CopyBoMHeadUDFsOverToProdOrderHead(string itemCode)
	{
				using(COMObjRef<SAPbobsCOM.ProductTrees> bomBOJ=
				      new COMObjRef<SAPbobsCOM.ProductTrees>(App.DICompany._DICompany, SAPbobsCOM.BoObjectTypes.oProductTrees))
				{
					using(COMObjRef<SAPbobsCOM.ProductionOrders> prodOrderBOJ=
				      new COMObjRef<SAPbobsCOM.ProductionOrders>(App.DICompany._DICompany, SAPbobsCOM.BoObjectTypes.oProductionOrders))
					{
						if (BxCoreUtility.IsEmpty(itemCode))
							itemCode = GetDBDSValue(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders),BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.ItemNoSBOColumn)).TrimEnd();
						if (!BxCoreUtility.IsEmpty(itemCode))
						{
							bomBOJ.Obj.GetByKey(itemCode);

							SAPbobsCOM.Fields bomflds = bomBOJ.Obj.UserFields.Fields;
							SAPbobsCOM.Fields prodOrderflds = prodOrderBOJ.Obj.UserFields.Fields;

							int bomcnt = bomBOJ.Obj.UserFields.Fields.Count;
							for (int j=0;j<bomcnt;j++)
							{
								string name = bomflds.Item(j).Name;
								// The BxID field is left out so the order keeps its own
								// identifier.
								if(name==BxPPSDataSets.BxPPSDataSet.Me.ProductTrees.BxIDColumn.ColumnName)
									continue;
								SAPbobsCOM.Field bomfld=bomflds.Item(j);
								try
								{
									SAPbobsCOM.Field prodOrderfld=prodOrderflds.Item(name);
									if((bomfld!=null) && (prodOrderfld!=null))
									{
										if((bomfld.Type==prodOrderfld.Type) && (bomfld.SubType==prodOrderfld.SubType) &&
										   ((bomfld.Type!=BoFieldTypes.db_Alpha) || ((prodOrderfld.Type==BoFieldTypes.db_Alpha) && (bomfld.Size<=prodOrderfld.Size))))
										{
											SetFieldValueInUDFForm(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders),name,BxCoreUtility.ToString(bomfld.Value));
										}
									}
								}
								catch
								{
									//The field may not exist on the production order; continue with the next one.
								}
							}
						}
					}
				}
	}

	/// <summary>
	/// The matrix rows are created first because both caches are read from them.
	/// </summary>
	public void InitializeProdOrderRowsFromBoMAndFillOperationsCache(string productNo,
		BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreesObjectRow bom,
		BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTrees_LinesObjectList bomLinesExpanded)
	{
		myProductionOrderMtx.InitializeProdOrderRowsFromBoM(productNo, bom, bomLinesExpanded);
		FillLinesCache();
	}

	private void FillLinesCache()
	{
		FillOperationsCache();
		FillMaterialsCache();
	}

	/// <summary>
	/// Rows are 1-based. A BxID that occurs on two item rows keeps the later row.
	/// </summary>
	private void FillMaterialsCache()
	{
		Materials = new BxDictionary<string, KeyValuePair<int, string>>();
		BusinessServiceFramework.BxPPSBSProductionOrder.ProdOrderValidateWrapperBase wrapProvider = myProductionOrderMtx.GetProdWrapper();
		int rows=wrapProvider.RowCount;
		for (int i = 1; i <= rows; i++)
		{
			if (wrapProvider.GetRowType(i) == BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.Item)
			{
				string uid = wrapProvider.GetBxID(i);
				Materials[uid] = new KeyValuePair<int, string>(i,wrapProvider.GetItemCode(i));
			}
		}
	}

	/// <summary>
	/// Collects the distinct BxIDs of resource rows in grid order and loads those operations in one
	/// query. Only operations found in the database are kept, and for duplicate codes in the result
	/// the first row wins. An operation without a stored row is absent from the cache.
	/// </summary>
	private void FillOperationsCache()
	{
		Operations = new BxDictionary<string, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow>();
		List<string> operationUIDs = new List<string>();

		BusinessServiceFramework.BxPPSBSProductionOrder.ProdOrderValidateWrapperBase wrapProvider = myProductionOrderMtx.GetProdWrapper();
		int rows=wrapProvider.RowCount;
		for (int i = 1; i <= rows; i++)
		{
			if (wrapProvider.GetRowType(i) == BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.Resource)
			{
				string uid = wrapProvider.GetBxID(i);
				if(!operationUIDs.Contains(uid))
					operationUIDs.Add(uid);
			}
		}
		BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectList operationObjList =
			this.App.BLLModulesManager.GetBLLModule().ProdOrderOperationsQueryByCodes(this.App.DBConnectionParams,
			                                                                          operationUIDs);
		BxDictionary<string, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow> operationsDict =
			new BxDictionary<string, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow>();
		foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow o in operationObjList)
		{
			if(!operationsDict.ContainsKey(o.Code))
				operationsDict.Add(o.Code, o);
		}
		foreach (string uid in operationUIDs)
		{
			BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow oRow;
			if( operationsDict.TryGetValue(uid, out oRow) )
				Operations.Add(uid,oRow);
		}

	}

	/// <summary>
	/// The base class's main quantity is the planned quantity.
	/// </summary>
	public override decimal GetMainQuantity()
	{
		return this.GetPlannedQuantity();
	}

	/// <summary>
	/// These getters read the bound value of the production order data source through GetDBDSValue
	/// and parse it with BxCoreUtility helpers.
	/// </summary>
	public decimal GetPlannedQuantity()
	{
		return BxCoreUtility.DecimalParse(GetDBDSValue(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.PlannedQuantitySBOColumn)));
	}

	public string GetProductCode()
	{
		return GetDBDSValue(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.ItemNoSBOColumn));
	}

	public string GetWarehouse()
	{
		return GetDBDSValue(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.WarehouseSBOColumn));
	}

	/// <summary>
	/// Reads the displayed field, not the data source.
	/// </summary>
	public string GetProductName()
	{
		return GetFieldValue(UID_ProductName);
	}

	/// <summary>
	/// The milestone type is stored as an integer code and converted with VVMilestoneType.ToEnum.
	/// </summary>
	public virtual BxPPSDataSets.BxPPSDataSet.VVMilestoneTypeEnum GetMilestoneType()
	{
		string value = GetDBDSValue(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.MilestoneTypeColumn));
		return BxPPSDataSets.BxPPSDataSet.VVMilestoneType.ToEnum(BxCoreUtility.IntParse(value));
	}

	/// <summary>
	/// Opens the UDF side form with all categories so the field can be written, then restores the
	/// side form to its previous state. Every UDF write in this class follows this
	/// open-write-restore sequence.
	/// </summary>
	public virtual void SetMilestoneGroup(string milestoneGroup)
	{
		bool wasOpened;
		string oldCategory;

		OpenUDFFormAllCategories(out wasOpened, out oldCategory);
		SetFieldValueInUDFForm(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.MilestoneGroupColumn), milestoneGroup);
		RestoreUDFFormState(wasOpened, oldCategory);
	}

	public virtual void SetPlannedOutsourcedQuantity(decimal plannedOutsourcedQuantity)
	{
		bool wasOpened;
		string oldCategory;

		OpenUDFFormAllCategories(out wasOpened, out oldCategory);
		SetFieldValueInUDFForm(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.PlannedOutsourcedQuantityColumn), BxCoreUtility.DecimalToString(plannedOutsourcedQuantity));
		RestoreUDFFormState(wasOpened, oldCategory);
	}

	public virtual void SetOutsourcedOnOrderQuantity(decimal outsourcedOnOrderQuantity)
	{
		bool wasOpened;
		string oldCategory;

		OpenUDFFormAllCategories(out wasOpened, out oldCategory);
		SetFieldValueInUDFForm(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.OutsourcedQuantityOnOrderColumn), BxCoreUtility.DecimalToString(outsourcedOnOrderQuantity));
		RestoreUDFFormState(wasOpened, oldCategory);
	}

	public virtual decimal GetPlannedOutsourcedQuantity()
	{
		decimal result = BxCoreUtility.DecimalParse(GetDBDSValue(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.PlannedOutsourcedQuantityColumn)));
		return result;
	}

	public virtual decimal GetOutsourcedOnOrderQuantity()
	{
		decimal result = BxCoreUtility.DecimalParse(GetDBDSValue(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.OutsourcedQuantityOnOrderColumn)));
		return result;
	}

	/// <summary>
	/// Writes the product item directly; ClearProductCodeBecauseWizardAbort calls it with an empty
	/// string.
	/// </summary>
	public void SetProductCode(string prodCode)
	{
		((SAPbouiCOM.EditText)myProductNo.Specific).Value = prodCode;
	}

	/// <summary>
	/// CloseProductionOrder treats a result of 0 as no doc entry on the form and falls back to the
	/// stored one.
	/// </summary>
	public int GetProductionOrderDocEntry()
	{
		int result = BxCoreUtility.IntParse(GetDBDSValue(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.AbsoluteEntrySBOColumn)));
		return result;
	}
	public int GetProductionOrderDocNum()
	{
		string docNum= GetDBDSValue(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.DocumentNumberSBOColumn));
		return BxCoreUtility.IntParse(docNum);
	}
	public System.DateTime GetEarliestDueDate()
	{
		return BxCoreUtility.DateParse(GetDBDSValue(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.EarliestEndDateColumn)));
	}

	public BxTime GetEarliestDueTime()
	{
		return new BxTime(GetDBDSValue(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.EarliestEndTimeColumn)));
	}

	public System.DateTime GetDueDate()
	{
		return BxCoreUtility.DateParse(GetDBDSValue(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.DueDateSBOColumn)));
	}

	public BxTime GetDueTime()
	{
		return new BxTime(GetDBDSValue(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.DueTimeColumn)));
	}

	public string GetDueDateAsString()
	{
		return GetDBDSValue(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.DueDateSBOColumn));
	}

	public string GetDueTimeAsString()
	{
		return GetDBDSValue(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.DueTimeColumn));		
	}


	public string GetProductionOrderStatus()
	{
		string result = GetDBDSValue(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.ProductionOrderStatusSBOColumn));
		return result;
	}
	public int GetAllocationState()
	{
		return BxCoreUtility.IntParse(GetDBDSValue(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.AllocationStateColumn)));
	}

	public string GetAllocationMessage()
	{
		return GetDBDSValue(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.AllocationMessageColumn));
	}
	public string GetProductionOrderType()
	{
		return GetDBDSValue(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.ProductionOrderTypeSBOColumn));
	}

	/// <summary>
	/// Status letters used throughout this class: "L" or "C" for the two finished states, "R" for
	/// released, "P" for planned.
	/// </summary>
	public bool IsProductionOrderCancelledOrClosed()
	{
		string value = GetProductionOrderStatus();
		return value == "L" ||
			value == "C";
	}

	public bool IsProductionOrderReleased()
	{
		string value = GetProductionOrderStatus();
		return value == "R";
	}

	public bool IsProductionOrderPlanned()
	{
		string value = GetProductionOrderStatus();
		return value == "P";
	}

	/// <summary>
	/// The series argument is used as an index into the series combo; then the document number is
	/// entered.
	/// </summary>
	public void SetProductionOrderDocNumAndSeries(int docNum, string series)
	{
		(this.SBOFormItems.Item(UID_Series).Specific as SAPbouiCOM.ComboBox).Select(series,BoSearchKey.psk_Index);
		this.SetFieldValue(UID_DocNum, BxCoreUtility.IntToString(docNum));
	}

	/// <summary>
	/// Used in find mode to locate a record; the due date is entered before the document number.
	/// </summary>
	public void SetProductionOrderDocNumAndDueDate(int docNum, DateTime dueDate)
	{
		this.SetFieldValue(UID_DueDate, BxCoreUtility.DateToString(dueDate));
		this.SetFieldValue(UID_DocNum, BxCoreUtility.IntToString(docNum));
	}

	/// <summary>
	/// Writes the status combo through SetFieldValue; the combo handler uses this to undo a change
	/// back to planned.
	/// </summary>
	public void SetProductionOrderStatus(BxPPSDataSets.BxPPSDataSet.VVProductionOrderStatusEnum status)
	{
		string stringValue=BxPPSDataSets.BxPPSDataSet.VVProductionOrderStatus.ToString(status);				
		this.SetFieldValue(UID_ProdOrderStatus, stringValue);
	}
	/// <summary>
	/// Ignored outside update mode; the flag is consumed by the next form activation.
	/// </summary>
	public void NotifyFormOnOperationDetailsChange()
	{
		if (this.FormMode != BxFormMode.UpdateMode)
			return;
		myNotifyFormOnOperationDetailsChange = true;
	}
	/// <summary>
	/// Sets the order's State UDF to 1 before a save; returns true in every case.
	/// </summary>
	protected bool AboutToAddOrUpdate()
	{
		bool wasOpened;
		string oldCategory;
		OpenUDFFormAllCategories(out wasOpened, out oldCategory);
		SetFieldValueInUDFForm(
			BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders),
			BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.StateColumn),
			1.ToString());
		RestoreUDFFormState(wasOpened, oldCategory);
		return true;
	}

	/// <summary>
	/// Called when a record loads. Before the IsNotProductionBaseAndPPSAddOnAlsoRunning check, it
	/// shows the allocation buttons, sets the quantity baseline and clears the matrix operation
	/// cache. After a successful base load it records statuses and product code, asks the business
	/// layer to repair an inconsistent order (reallocating and reloading if it did), and releases
	/// allocations of finished orders. It then colours the due date, recalculates cost overlays and
	/// adds MTO menu entries.
	/// </summary>
	protected override void LoadExtendedData(BxBusinessObjectInfo eventData,
		BxBubbleEvent bubbleEvent)
	{
		myBoMLoadNeeded=false;
		if (!myProductionOrderMtx.CheckColumnsVisibleAndEditable(true)) return;

		// Allocation state 2 shows the error button. Any other state with a non-empty allocation
		// message shows the warning button. Otherwise both stay hidden.
		bool allocStateIsError = (GetAllocationState() == 2);
		bool showWarning = !allocStateIsError && !BxCoreUtility.IsEmpty(GetAllocationMessage());
		myAllocationErrorButtonItem.Visible = allocStateIsError;
		myAllocationWarningButtonItem.Visible = showWarning;
		
		// The baseline comes from the displayed quantity text, so a later validation recalculates
		// only when the user changes it.
		myQuantityBeforeValidate = BxCoreUtility.DecimalParse(((SAPbouiCOM.EditText)myPlannedQuantity.Specific).Value);
		myProductionOrderMtx.ClearProdOrderOperations();

		if (this.App.IsNotProductionBaseAndPPSAddOnAlsoRunning) return;
		base.LoadExtendedData(eventData, bubbleEvent);
		if (bubbleEvent.Value)
		{
			// Set only while still empty, so it keeps the first load's status until a save
			// refreshes it.
			if (BxCoreUtility.IsEmpty(myStoredOriginalProductionOrderStatus))
				myStoredOriginalProductionOrderStatus=GetProductionOrderStatus();
			myOriginalProductionOrderStatus=GetProductionOrderStatus();
			myProductCode = GetProductCode();
			// Skipped while HandleRepairResults reloads the record, so a repaired order is not
			// repaired again in the same pass.
			if(!myIsHandlingRepairResults)
			{
				bool hasBeenRepaired = false;
				bool repairNeedsUpdate = false;
				// Captures the key data before repairing, because the repair results are handled
				// by a find-mode reload.
				myDocEntryBeingRepaired = GetProductionOrderDocEntry();
				myDocNumAndDueDateBeeingRepaired = myProductionOrderMtx.GetProductionOrderDocumAndSeries();
				this.App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderRepairIfBrokenByDocEntry(
					App.DBConnectionParams, myDocEntryBeingRepaired, "treeviewimg", ref hasBeenRepaired,
					ref repairNeedsUpdate,
					App.ServiceManager.ConfigService.DefaultProdOrderAllocationStrategy);
				string loadedSts;
				// A repaired order is reallocated at once without a run log; the reload below then
				// shows the repaired data.
				if (hasBeenRepaired)
				{
					myHasBeenRepaired = true;
					myRepairNeedsUpdate = repairNeedsUpdate;
					BusinessServiceFramework.MRP.BxPPSMRPStatistics statistics=null;
					ServiceManager.OpenBxPPSBSProductionOrder().DoAllocationForDocEntry(myDocEntryBeingRepaired,App,false,ref statistics);
				}

				#region Early closing of released production orders which have been removed from allocation
				loadedSts = GetProductionOrderStatus();
				// On client version 8.8.1 or later, the reload runs on a new thread with the UI
				// culture copied. Otherwise it runs inline, and the going-to-find-mode flag is
				// cleared afterwards.
				if (myHasBeenRepaired)
				{
					this.myIsGoingToFindModeAfterRepair = true;
					if(this.App.SBOVersionIs881OrLater)
					{
						this.myRepairThread = new Thread(new ThreadStart(this.HandleRepairResults));
						this.myRepairThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
						this.myRepairThread.Start();
					}
					else
					{
						HandleRepairResults();
						this.myIsGoingToFindModeAfterRepair = false;
					}
				}
				else
				{
					// An unrepaired order loaded in a finished state has its allocations released,
					// with a message if anything was released.
					if (loadedSts == "C" ||
					    loadedSts == "L")
					{
						if (ServiceManager.OpenBxPPSBSMRP().CloseOrCancelProductionOrderByDocEntry(myDocEntryBeingRepaired))
						{
							this.App.ShowBlueText(BxPPSLocalization.L.AllocationsForThisProductionOrderHasBeenReleased);
						}
					}
				}
				#endregion
			}
		}

		// The due date turns red when the earliest end is later than the due date: earliest end 12
		// May 14:00 against due 12 May 08:00 is red; the same time or earlier is black.
		DateTime earliestEndDate =
			BxCoreUtility.JoinDateTimeComposite(GetEarliestDueDate(),GetEarliestDueTime());
		DateTime dueDate =
			BxCoreUtility.JoinDateTimeComposite(GetDueDate(),GetDueTime());
		
		if (earliestEndDate > dueDate)
		{
			this.SetDueDateColorToRed();
		}
		else
		{
			this.SetDueDateColorToBlack();
		}
		OverrideCostFieldsIfNeeded();
		#region MTO Menu Link
		// MTO planning is offered whenever MTO from production is configured. The other MTO
		// entries and the references entry also need at least one MTO reference row for this
		// order.
		if (ModuleSettings.MTOEnabled)
		{
			bool enableMTOMenu=EnableMTOMenu();

			if (this.App.ServiceManager.ConfigService.MTOFromProduction)
			{
				base.AddToGotoMenuOnSBOSystemForm(
					MENU_MTOPlanning,
					BxPPSLocalization.L.MTOPlanning,
					BxDALforSBODIAPI.BxUtility.PathGetFullBxImagePath(this.App.DICompany._DICompany, this.App.RightMenuIcon_MTOPlanning));
				if (enableMTOMenu)
				{
					base.AddToGotoMenuOnSBOSystemForm(
						MENU_MTOProcurementOrders,
						BxPPSLocalization.L.MTOProcurementOrders,
						BxDALforSBODIAPI.BxUtility.PathGetFullBxImagePath(this.App.DICompany._DICompany, this.App.RightMenuIcon_MTOOrders));
					base.AddToGotoMenuOnSBOSystemForm(
						MENU_MTOProcurementGraph,
						BxPPSLocalization.L.MTOProcurementGraph,
						BxDALforSBODIAPI.BxUtility.PathGetFullBxImagePath(this.App.DICompany._DICompany, this.App.RightMenuIcon_MTOGraph));
					base.AddToGotoMenuOnSBOSystemForm(
						MENU_Recommendations,
						BxPPSLocalization.L.OrderRecommendation,
						BxDALforSBODIAPI.BxUtility.PathGetFullBxImagePath(this.App.DICompany._DICompany, this.App.RightMenuIcon_MTOGraph));
					base.AddToGotoMenuOnSBOSystemForm(
						MENU_ProblemReport,
						BxPPSLocalization.L.MTOProblemReport,
						BxDALforSBODIAPI.BxUtility.PathGetFullBxImagePath(this.App.DICompany._DICompany, this.App.RightMenuIcon_MTOGraph));
					base.AddToGotoMenuOnSBOSystemForm(
						MENU_CreateReworkOrder,
						BxPPSLocalization.L.CreateReworkOrder,
						BxDALforSBODIAPI.BxUtility.PathGetFullBxImagePath(this.App.DICompany._DICompany, this.App.RightMenuIcon_MTOOrders));
				}
			}
			if (enableMTOMenu)
				base.AddToGotoMenuOnSBOSystemForm(
					MENU_MTOSalesOrderReferences,
					BxPPSLocalization.L.MTOTopOrderReferences,
					BxDALforSBODIAPI.BxUtility.PathGetFullBxImagePath(this.App.DICompany._DICompany, this.App.RightMenuIcon_MTOReferences));
		}
		#endregion
	}


	/// <summary>
	/// Looks for MTO reference rows of this order, first with the third query argument false, then
	/// (only if none are found) with it true. The scenario of the first row found goes into
	/// myMTOScenarioCode, which is reset to null beforehand. A doc entry of 0 or less returns false
	/// without a query.
	/// </summary>
	private bool EnableMTOMenu()
	{
		myMTOScenarioCode = null;
		int prodOrderDocEntry = GetProductionOrderDocEntry();
		if (prodOrderDocEntry > 0)
		{
			int cnt = 0;
			BxPPSDataSets.BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable dataTable =
				App.BusinessTransactions.SOLReferences_QueryForSalesOrProdOrPurchOrder(
					App.DBConnectionParams, BxPPSDataSets.BxPPSDataSet.VVOrderTypeEnum.ProductionOrder, false,
					false, prodOrderDocEntry, 0);
			if (dataTable.Count > 0)
			{
				myMTOScenarioCode = (dataTable[0] as BxPPSDataSets.BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow).MTOScenario;
				cnt += dataTable.Count;
			}
			if (cnt == 0)
			{
				dataTable = App.BusinessTransactions.SOLReferences_QueryForSalesOrProdOrPurchOrder(
					App.DBConnectionParams, BxPPSDataSets.BxPPSDataSet.VVOrderTypeEnum.ProductionOrder, true,
					false, prodOrderDocEntry, 0);
				if (dataTable.Count > 0)
				{
					myMTOScenarioCode = (dataTable[0] as BxPPSDataSets.BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow).MTOScenario;
					cnt += dataTable.Count;
				}
			}
			return cnt > 0;
		}
		return false;
	}

	#region BugFixedStuffHandling
	/// <summary>
	/// Reloads a repaired order: switches to find mode, enters the captured document number and due
	/// date and clicks OK. When the repair needs an update and the status was not "C" or "L", it
	/// then switches to update mode with a prompt. Exceptions other than ThreadAbortException go to
	/// App.HandleException. On version 8.8.1 or later the thread fields are cleared in finally.
	/// </summary>
	protected virtual void HandleRepairResults()
	{
		try
		{
			try
			{
				if(myHasBeenRepaired && !myIsHandlingRepairResults)
				{
					this.myIsHandlingRepairResults = true;
					myProductCode = GetProductCode();

					string curSts = GetProductionOrderStatus();

					// Setting find mode may not take effect, so the mode is checked. If it did not
					// switch, the user is only asked to refresh.
					this.FormMode = BxFormMode.FindMode;
					if (this.FormMode == BxFormMode.FindMode)
					{
						SetProductionOrderDocNumAndDueDate(
							myDocNumAndDueDateBeeingRepaired.Key,
							myDocNumAndDueDateBeeingRepaired.Value);
						ClickOKButton();
						if (this.myRepairNeedsUpdate && curSts != "C" && 
							curSts != "L")
						{
							this.FormMode = BxFormMode.UpdateMode;
							App.ShowBlueText(BxPPSLocalization.L.ProductionOrderHasBeenAutomaticallyRecoveredFromInconsistantStatePleaseUpdateIt);
						}
						else
						{
							App.ShowBlueText(BxPPSLocalization.L.ProductionOrderHasBeenAutomaticallyRecoveredFromInconsistantState);
						}
					}
					else
					{
						App.ShowBlueText(BxPPSLocalization.L.ProductionOrderHasBeenRecoveredFromInconsistantStatePleaseRefreshIt);
					}
					myHasBeenRepaired = false;
					this.myIsHandlingRepairResults = false;
				}
			}
			catch(Exception e)
			{
				if (!(e is ThreadAbortException))
					this.App.HandleException(e);
			}
		}
		finally
		{
			if(this.App.SBOVersionIs881OrLater)
			{
				this.myIsGoingToFindModeAfterRepair=false;
				this.myRepairThread = null;
			}
		}
	}
	#endregion


	/// <summary>
	/// When the order has undone receipts from production, recomputes the cost figures shown in the
	/// overlay items. Displayed costs are split into number and currency and parsed. Component
	/// warehouse journal rows give m1, product rows give m2, and journal lines of transaction type
	/// "30" give br. Example: actual component 1000 and m1 200 give 800; product 1500 and m2 300
	/// give 1200; additional 100 and br -50 give 150; variance is 1200 - 800 - 150 = 250.
	/// </summary>
	protected virtual void OverrideCostFieldsIfNeeded()
	{
		int docEntry = BxCoreUtility.IntParse(GetDBDSValue(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.AbsoluteEntrySBOColumn)));
		BxPPSDataSets.BxPPSDataSet.GoodsReceiptDataTable drOK;
		BxPPSDataSets.BxPPSDataSet.WarehouseJournal_PartialForIDX3DataTable whjt;
		BxPPSDataSets.BxPPSDataSet.JournalEntryLines_PartialForIDX1DataTable jegt;
		App.BLLModulesManager.GetProdOrderBLLModule().ProductionOrderQueryUndoneReceiptFromProductions(App.DBConnectionParams, docEntry, out drOK, out whjt, out jegt);
		if (drOK.Count > 0)
		{
			string prdCode = GetProductCode();
			//get components cost&currency
			string valueComponent, valueAdd, valueProd, valueCurrChk;
			PriceCurrencySplit(((SAPbouiCOM.EditText)ActualComponentCostItem.Specific).Value, out valueComponent, out valueCurrChk);
			PriceCurrencySplit(((SAPbouiCOM.EditText)ActualAdditionalCostItem.Specific).Value, out valueAdd, out valueCurrChk);
			PriceCurrencySplit(((SAPbouiCOM.EditText)ActualProductCostItem.Specific).Value, out valueProd, out valueCurrChk);
			decimal actualComponentCost = BxCoreUtility.DoubleToDecimal(this.App.ServiceManager.OpenBxSBOValueFormater().DoubleParse(valueComponent));
			decimal actualAdditionalCost = BxCoreUtility.DoubleToDecimal(this.App.ServiceManager.OpenBxSBOValueFormater().DoubleParse(valueAdd));
			decimal actualProdCost = BxCoreUtility.DoubleToDecimal(this.App.ServiceManager.OpenBxSBOValueFormater().DoubleParse(valueProd));
			
			decimal doneComponentCostSetByPDC = this.App.BLLModulesManager.GetProdOrderBLLModule().ProductionOrderQueryComponentCost(this.App.DBConnectionParams, docEntry, true);
			decimal doneComponentCost = this.App.BLLModulesManager.GetProdOrderBLLModule().ProductionOrderQueryComponentCost(this.App.DBConnectionParams, docEntry, false);
			
			// When the displayed component cost equals the PDC-set cost, component rows count net
			// quantity (in minus out); otherwise only the in quantity. If it matches neither
			// query, a note is shown but the calculation continues.
			bool calcWithPrevCost = (actualComponentCost == doneComponentCostSetByPDC);
			if (actualComponentCost != doneComponentCostSetByPDC && actualComponentCost != doneComponentCost)
			{
				App.ShowBlueText(BxPPSLocalization.L.PDCUndoCouldNotCalculateTheComponentCost);
			}

			decimal br, m1 = 0.0M, m2=0.0M;
			foreach (BxPPSDataSets.BxPPSDataSet.WarehouseJournal_PartialForIDX3Row r in whjt)
			{
				if (r.ItemCodeSBO == prdCode)
					m2 += r.PriceSBO * r.OutQtySBO;
				else
				{
					if (calcWithPrevCost)
						m1 += r.PriceSBO * (r.InQtySBO - r.OutQtySBO);
					else
						m1 += r.PriceSBO * r.InQtySBO;
				}
			}
			br = 0.0M;
			foreach (BxPPSDataSets.BxPPSDataSet.JournalEntryLines_PartialForIDX1Row r in jegt)
			{
				// br is the negated sum, so the subtraction below adds these lines' debits back to
				// the additional cost.
				if (r.TransTypeSBO == "30")
					br -= r.DebitAmountSBO;
			}
			decimal newComponentCost = actualComponentCost - m1;
			decimal newProdCost = actualProdCost - m2;
			decimal newAdditionalCost = actualAdditionalCost - br;
			decimal newVariancePerProduct = newProdCost - newComponentCost - newAdditionalCost;
			try
			{
				// Each overlay value gets the currency split off last, which comes from the
				// product cost field. The form is made visible before freezing, and focus moves to
				// the planned quantity item. Visibility is set with freeze false because this
				// block already holds a freeze.
				this.SBOForm.Visible=true;
				this.Freeze();

				((SAPbouiCOM.EditText)NewActualComponentCostItem.Specific).Value = this.App.ServiceManager.OpenBxSBOValueFormater().DecimalToString(newComponentCost, BxNumberType.SumNumber) + " " + valueCurrChk;
				((SAPbouiCOM.EditText)NewActualAdditionalCostItem.Specific).Value = this.App.ServiceManager.OpenBxSBOValueFormater().DecimalToString(newAdditionalCost, BxNumberType.SumNumber) + " " + valueCurrChk;
				((SAPbouiCOM.EditText)NewActualProductCostItem.Specific).Value = this.App.ServiceManager.OpenBxSBOValueFormater().DecimalToString(newProdCost, BxNumberType.SumNumber) + " " + valueCurrChk;
				((SAPbouiCOM.EditText)NewTotalVarianceItem.Specific).Value = this.App.ServiceManager.OpenBxSBOValueFormater().DecimalToString(newVariancePerProduct, BxNumberType.SumNumber) + " " + valueCurrChk;

				myHasUndoneReceiptFromProductions=true;

				myPlannedQuantity.Click(BoCellClickType.ct_Regular);

				SetAllCostFieldsVisibility(false);
			}
			finally
			{
				this.UnFreeze();
			}
		}
		else
		{
			// With no undone receipts, the flag is cleared and the overlays are hidden;
			// SetAllCostFieldsVisibility freezes on its own here.
			myHasUndoneReceiptFromProductions=false;
			SetAllCostFieldsVisibility(true);
		}
	}

	/// <summary>
	/// Applies the business-layer journal entry correction for the order's doc entry. Called only
	/// when an order is closed, not cancelled.
	/// </summary>
	protected virtual void DoJournalEntryCorrectionForProdOrderClose()
	{
		int docEntry = BxCoreUtility.IntParse(GetDBDSValue(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.AbsoluteEntrySBOColumn)));
		App.BLLModulesManager.GetProdOrderBLLModule().ProductionOrderDoJournalEntryCorrectionForClose( App.DBConnectionParams, docEntry );
	}

	/// <summary>
	/// Splits a displayed amount into number and currency, treating digits, '.', ',', space and '-'
	/// as number characters. "EUR 1.234,50" gives currency "EUR" and price "1.234,50". "1,234.50
	/// USD" gives price "1,234.50" and currency "USD". An empty string gives two empty strings, and
	/// text with no number characters becomes all currency.
	/// </summary>
	protected virtual void PriceCurrencySplit(string priceAndCurrency, out string price, out string currency)
	{
		char[] digits = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', '.', ',', ' ', '-' };
		List<char> digCont=new List<char>(digits);
		int i;
		for (i = 0;i<priceAndCurrency.Length;i++)
		{
			if (digCont.Contains(priceAndCurrency[i]))
			{
				break;
			}
		}
		// i is 0 only when the first character belongs to the number, meaning the number leads and
		// the currency follows.
		if (i == 0)
		{
			for (i = 0; i < priceAndCurrency.Length; i++)
			{
				if (!digCont.Contains(priceAndCurrency[i]))
				{
					break;
				}
			}
			price = priceAndCurrency.Substring(0,i).Trim();
			currency = priceAndCurrency.Substring(i).Trim();
		}
		else
		{
			currency = priceAndCurrency.Substring(0,i).Trim();
			price = priceAndCurrency.Substring(i).Trim();
		}
	}

	/// <summary>
	/// The two colour setters mark the due date red when the earliest end date is past it, and
	/// black otherwise.
	/// </summary>
	protected virtual void SetDueDateColorToBlack()
	{
		this.SBOFormItems.Item(UID_DueDate).ForeColor = BxCoreUtility.ColorToInt32(Color.Black);
	}

	protected virtual void SetDueDateColorToRed()
	{
		this.SBOFormItems.Item(UID_DueDate).ForeColor = BxCoreUtility.ColorToInt32(Color.Red);
	}

	
	/// <summary>
	/// After a row deletion, the matrix operation cache is brought in line with the remaining rows:
	/// unreferenced operations are dropped and missing ones loaded.
	/// </summary>
	public override void MenuEvent_DeleteRow(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
	{
		base.MenuEvent_DeleteRow(eventData, bubbleEvent);
		if (!eventData.BeforeAction)
		{
			//SBO deletes the text rows from the grid at Validate_AfterAction, so the operations are synchronized here
			myProductionOrderMtx.RemoveUnReferencedProdOrderOperations();
			myProductionOrderMtx.LoadAllProdOrderOperationsIfNotExist();
		}
	}

	/// <summary>
	/// Before a cancel, the doc entry is remembered so the after-action phase can fall back to it.
	/// CanCloseOrCancel(true) performs no checks for cancellation. After the cancel, allocations
	/// are released without journal correction.
	/// </summary>
	public override void MenuEvent_Cancel(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
	{
		if (this.App.IsNotProductionBaseAndPPSAddOnAlsoRunning) return;
		base.MenuEvent_Cancel(eventData, bubbleEvent);

		if (bubbleEvent.Value)
		{
			if (eventData.BeforeAction)
			{
				myDocEntryBeingAddedOrUpdated = GetProductionOrderDocEntry();
				if (!CanCloseOrCancel(true))
					bubbleEvent.Value = false;
			}
			else
				CloseProductionOrder(true);
		}
	}

	/// <summary>
	/// The doc entry is remembered in both phases. Before closing, the PDC checks can veto the
	/// close; after it, allocations are released and the journal correction runs.
	/// </summary>
	public override void MenuEvent_Close(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
	{
		if (this.App.IsNotProductionBaseAndPPSAddOnAlsoRunning) return;
		base.MenuEvent_Close(eventData, bubbleEvent);

		if (bubbleEvent.Value)
		{
			myDocEntryBeingAddedOrUpdated = GetProductionOrderDocEntry();
			if (eventData.BeforeAction)
			{
				if (!CanCloseOrCancel(false))
					bubbleEvent.Value = false;
			}
			else
				CloseProductionOrder(false);
		}
	}

	/// <summary>
	/// Reads myDocEntryBeingAddedOrUpdated, so it must be set first, as DoUpdateProdOrder does.
	/// </summary>
	public virtual void OnProductionOrderChangedReleasedToPlanned()
	{
		if (ServiceManager.OpenBxPPSBSMRP().ProductionOrderReleasedToPlannedByDocEntry(myDocEntryBeingAddedOrUpdated))
		{
			this.App.ShowBlueText(BxPPSLocalization.L.AllocationsForThisProductionOrderHasBeenReleased);
		}
	}

	/// <summary>
	/// Cancellation always passes. A close is refused when any unprocessed PDC booking still has
	/// material quantities; for example, two unprocessed bookings with one material quantity row
	/// block the close with an error. Otherwise, if bookings with inventory process state 1 exist,
	/// the user must confirm with the first button.
	/// </summary>
	public virtual bool CanCloseOrCancel(bool cancelled)
	{
		bool canClose = true;
		if (!cancelled)
		{
			//Check non-processed PDC bookings
			int docEntry = Int32.Parse(base.GetDBDSValue(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.AbsoluteEntrySBOColumn)));
			BxPPSDataSets.BxPPSDataSet.PDCBookingDataTable notProcessed = this.App.BLLModulesManager.GetBLLModule().PDCBookingsQueryNonProcessedByProdOrderDocEntry(this.App.DBConnectionParams, docEntry, false);
			if (notProcessed.Count > 0)
			{
				List<string> codes = new List<string>();
				foreach (BxPPSDataSets.BxPPSDataSet.PDCBookingRow row in notProcessed)
				{
					codes.Add(row.Code);
				}
				BxPPSDataSets.BxPPSDataSet.PDCMaterialQuantitiesDataTable notInvDone = this.App.BLLModulesManager.GetBLLModule().PDCMaterialQuantitiesQueryByBookingCodes(this.App.DBConnectionParams, codes);
				if (notInvDone.Count > 0)
				{
					this.App.ShowErrorText(BxPPSLocalization.L.NotPossibleCloseProdOrderNonProcessedPDCBookingsMaterials);
					canClose = false;
				}
			}

			if (canClose)
			{
				string str = BxCoreUtility.ClauseEQ(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.InventoryProcessStateColumn , 1)
					+ " AND " + BxCoreUtility.ClauseEQ(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.ProductionOrderDocEntryColumn, docEntry);
				notProcessed = this.App.BLLModulesManager.GetBLLModule().PDCBookingsQuery(this.App.DBConnectionParams, str, null);
				if (notProcessed.Count > 0 && App.MessageBox(BxPPSLocalization.L.PDCErrorProdOrder, 1, BxPPSLocalization.L.Yes, BxPPSLocalization.L.No, null) != 1)
				{
					canClose = false;
				}
			}
		}

		this.App.DebugWriteLine(BxPPSLocalization.L.DocNumBeingClosedIsFormat(GetProductionOrderDocNum()));
		return canClose;
	}

	/// <summary>
	/// Releases the order's allocations and, for a close, applies the journal entry correction. A
	/// form doc entry of 0 is replaced by the one captured in the before-action phase.
	/// </summary>
	public virtual void CloseProductionOrder(bool cancelled)
	{
		int prodOrderDocEntry = GetProductionOrderDocEntry();
		if (prodOrderDocEntry == 0)
		{
			prodOrderDocEntry = myDocEntryBeingAddedOrUpdated;
		}
		if (ServiceManager.OpenBxPPSBSMRP().CloseOrCancelProductionOrderByDocEntry(prodOrderDocEntry))
		{
			this.App.ShowBlueText(BxPPSLocalization.L.AllocationsForThisProductionOrderHasBeenReleased);
		}
		if (!cancelled)
			DoJournalEntryCorrectionForProdOrderClose();
	}

	/// <summary>
	/// Shows the date warning from CheckProdOrderDatesAfterAllocationMessage, if any, in a message
	/// box.
	/// </summary>
	protected void CheckProdOrderDatesAfterAllocation()
	{
		string checkResult = this.CheckProdOrderDatesAfterAllocationMessage();
		if (!BxUIComponentBase.IsEmpty(checkResult))
			this.App.MessageBox(checkResult);
	}

	/// <summary>
	/// Returns one warning or null. For status "P" it compares earliest end with the due date, then
	/// (when nothing is completed) earliest begin with today; for "R" it does the same with end and
	/// begin. "now" is today's date at midnight, so a begin today at 08:00 is not earlier than
	/// today, while yesterday at 23:00 is. Other statuses return null.
	/// </summary>
	public string CheckProdOrderDatesAfterAllocationMessage()
	{
		string result = null;
		DateTime dueDate = BxCoreUtility.JoinDateTimeComposite(GetDueDate(), GetDueTime());
		DateTime now = this.App.GetDateTimeNow().Date;
		string prodOrderStatus = GetProductionOrderStatus();
		if (prodOrderStatus == "P")
		{
			DateTime earliestBeginDate =
				BxCoreUtility.JoinDateTimeComposite(
					BxCoreUtility.DateParse(
						GetDBDSValue(
							BxCoreUtility.DBTableName(
								BxPPSDataSets.BxPPSDataSet.Me.
									ProductionOrders),
							BxCoreUtility.DBColumnName(
								BxPPSDataSets.BxPPSDataSet.Me.
									ProductionOrders.
										EarliestBeginDateColumn))),
					BxCoreUtility.TimeParse(
						GetDBDSValue(
							BxCoreUtility.DBTableName(
								BxPPSDataSets.BxPPSDataSet.Me.
									ProductionOrders),
							BxCoreUtility.DBColumnName(
								BxPPSDataSets.BxPPSDataSet.Me.
									ProductionOrders.
										EarliestBeginTimeColumn))));
			DateTime earlierEndDate =
				BxCoreUtility.JoinDateTimeComposite(
					BxCoreUtility.DateParse(
						GetDBDSValue(
							BxCoreUtility.DBTableName(
								BxPPSDataSets.BxPPSDataSet.Me.
									ProductionOrders),
							BxCoreUtility.DBColumnName(
								BxPPSDataSets.BxPPSDataSet.Me.
									ProductionOrders.
										EarliestEndDateColumn))),
					BxCoreUtility.TimeParse(
						GetDBDSValue(
							BxCoreUtility.DBTableName(
								BxPPSDataSets.BxPPSDataSet.Me.
									ProductionOrders),
							BxCoreUtility.DBColumnName(
								BxPPSDataSets.BxPPSDataSet.Me.
									ProductionOrders.
										EarliestEndTimeColumn))));

			decimal qtyCompleted =
				BxCoreUtility.DecimalParse(
					GetDBDSValue(
						BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders),
						BxCoreUtility.DBColumnName(
							BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.
								CompletedQuantitySBOColumn)));
			if (earlierEndDate > dueDate)
				result =
					BxPPSLocalization.
						L.WarningEarliestDueDateIsLaterThanDueDate;
			else if (earliestBeginDate < now && qtyCompleted<=0)
				result =
					BxPPSLocalization.
						L.WarningEarliestBeginDateIsLaterThanDueDate;
		}
		else if (prodOrderStatus == "R")
		{
			DateTime endDate =
				BxCoreUtility.JoinDateTimeComposite(
					BxCoreUtility.DateParse(
						GetDBDSValue(
							BxCoreUtility.DBTableName(
								BxPPSDataSets.BxPPSDataSet.Me.
									ProductionOrders),
							BxCoreUtility.DBColumnName(
								BxPPSDataSets.BxPPSDataSet.Me.
									ProductionOrders.EndDateColumn))),
					BxCoreUtility.TimeParse(
						GetDBDSValue(
							BxCoreUtility.DBTableName(
								BxPPSDataSets.BxPPSDataSet.Me.
									ProductionOrders),
							BxCoreUtility.DBColumnName(
								BxPPSDataSets.BxPPSDataSet.Me.
									ProductionOrders.EndTimeColumn))));
			DateTime beginDate =
				BxCoreUtility.JoinDateTimeComposite(
					BxCoreUtility.DateParse(
						GetDBDSValue(
							BxCoreUtility.DBTableName(
								BxPPSDataSets.BxPPSDataSet.Me.
									ProductionOrders),
							BxCoreUtility.DBColumnName(
								BxPPSDataSets.BxPPSDataSet.Me.
									ProductionOrders.BeginDateColumn))),
					BxCoreUtility.TimeParse(
						GetDBDSValue(
							BxCoreUtility.DBTableName(
								BxPPSDataSets.BxPPSDataSet.Me.
									ProductionOrders),
							BxCoreUtility.DBColumnName(
								BxPPSDataSets.BxPPSDataSet.Me.
									ProductionOrders.BeginTimeColumn))));

			decimal qtyCompleted =
				BxCoreUtility.DecimalParse(
					GetDBDSValue(
						BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders),
						BxCoreUtility.DBColumnName(
							BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.
								CompletedQuantitySBOColumn)));

			if (endDate > dueDate)
				result =
					BxPPSLocalization.L.WarningEndDateIsLaterThanDueDate;
			else if (beginDate < now && qtyCompleted <= 0)
				result =
					BxPPSLocalization.
						L.WarningBeginDateIsEarlierThanToday;
		}
		return result;
	}

	/// <summary>
	/// Before duplication, only OK and view mode are allowed. After it, the caches are reset, the
	/// copy gets a new BxID and an empty MTO scenario, and the matrix duplicates all rows while UDF
	/// field disabling runs silently. Unless the IsNotProductionBaseAndPPSAddOnAlsoRunning check
	/// returned first, the final status assignment runs in both phases.
	/// </summary>
	public override void MenuEvent_Duplicate(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
	{
		if (this.App.IsNotProductionBaseAndPPSAddOnAlsoRunning) return;
		base.MenuEvent_Duplicate(eventData, bubbleEvent);
		if (eventData.BeforeAction && bubbleEvent.Value)
		{
			if ( (((this.FormMode !=BxFormMode.OkMode) &&
			       (this.FormMode != BxFormMode.ViewMode))))
			{
				this.App.ShowBlueText(BxPPSLocalization.L.DuplicationIsSupportedOnlyInOKModeSaveDataFirst);
				bubbleEvent.Value = false;
			}
		}
		else if (!eventData.BeforeAction && bubbleEvent.Value)
		{
			this.Operations = new BxDictionary<string, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow>();
			this.Materials = new BxDictionary<string, KeyValuePair<int, string>>();
			bool wasOpened;
			string oldCategory;
			OpenUDFFormAllCategories(out wasOpened, out oldCategory);
			SetFieldValueInUDFForm(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.BxIDColumn), this.App.ServiceManager.GetNextSequence());
			SetFieldValueInUDFForm(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.MTOScenarioColumn), string.Empty);
			RestoreUDFFormState(wasOpened, oldCategory);
			
			bool cflSelected = IsComponentsFolderSelected();

			if (!cflSelected)
				SelectComponentsOrSummaryFolder(true);

			try
			{
				this.myUDFFieldsSilentDisabling = true;
				myProductionOrderMtx.DuplicateAllRows();
			}
			finally
			{
				this.myUDFFieldsSilentDisabling = false;
			}
			if (!cflSelected)
				SelectComponentsOrSummaryFolder(false);
		}
		myStoredOriginalProductionOrderStatus=myOriginalProductionOrderStatus = GetProductionOrderStatus();
	}

	/// <summary>
	/// Method used to select carousel folders in production order form
	/// </summary>
	/// <param name="componentsOrSummary">true for components folder, false for summary folder</param>
	public void SelectComponentsOrSummaryFolder(bool componentsOrSummary)
	{
		// Clicks the folder tab as a user would; the pane switches through that click.
		string folderId;
		if (componentsOrSummary)
			folderId = UID_FolderComponents;
		else
			folderId = UID_FolderSummary;
		// Works for either folder, since the folder UID is chosen just above.
		this.SBOFormItems.Item(folderId).Click(BoCellClickType.ct_Regular);
	}

	public bool IsComponentsFolderSelected()
	{
		return
			((SAPbouiCOM.Folder)this.SBOFormItems.Item(UID_FolderComponents).Specific).Selected;
	}

	#region Duplication Support
	/// <summary>
	/// After a record load, the caches are refilled from the matrix. If the post office names an
	/// operation line (-1 means none), the cell of column "0" on that line is double-clicked; the
	/// +1 turns the stored number into the 1-based matrix row.
	/// </summary>
	public override void FormDataEvent_Load(BxBusinessObjectInfo eventData, BxBubbleEvent bubbleEvent)
	{
		base.FormDataEvent_Load(eventData, bubbleEvent);
		if (!eventData.BeforeAction)
		{
			FillLinesCache();
			int rowToSelect = App.ServiceManager.PostOffice.ProductionOrderOperationLineNumToShowInProductionOrderForm;
			if(rowToSelect!=-1)
			{
		       ((SAPbouiCOM.Column)((SAPbouiCOM.Matrix)(this.SBOFormItems.Item(UID_Grid).Specific as SAPbouiCOM.Matrix)).Columns.Item("0")).Cells.Item(rowToSelect + 1).Click(BoCellClickType.ct_Double, 0);
			}
			if (BxCoreUtility.IsEmpty(this.myStoredOriginalProductionOrderStatus))
				myStoredOriginalProductionOrderStatus=GetProductionOrderStatus();
			myOriginalProductionOrderStatus=GetProductionOrderStatus();
			
		}
	}


	/// <summary>
	/// After the system add, the add-on save logic runs with buttonPressed true, so on its full
	/// path it clears the event's bubble value.
	/// </summary>
	public override void OnAddNewDbRecord(BxUTObject boToAdd, BxBubbleEvent bubbleEvent)
	{
		base.OnAddNewDbRecord(boToAdd, bubbleEvent);
		if (this.App.IsNotProductionBaseAndPPSAddOnAlsoRunning) return;
		DoAddProdOrder(true, bubbleEvent);
	}


	#endregion

	/// <summary>
	/// The row image width is set after the resize; the buttons are repositioned in both phases.
	/// </summary>
	public override void FormEvent_FormResize(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
	{
		if (!eventData.BeforeAction)
			myProductionOrderMtx.SetRowImgWidth();
		base.FormEvent_FormResize(eventData, bubbleEvent);
		ReAllocateAllocateErrorButton();
	}

	/// <summary>
	/// For original status "P", a preview warning is shown. The diagram then uses the last run log
	/// when it holds exactly one order, the last allocated one; otherwise it uses the doc entry.
	/// For "R" or "L", the diagram needs due and begin dates in the OWOR data source (format
	/// yyyyMMdd); a null date shows an error. Any other status is rejected.
	/// </summary>
	protected void OnSequenceDiagramContextMenu()
	{
		if(myOriginalProductionOrderStatus=="P")
		{
			App.MessageBox(BxPPSLocalization.L.SequenceDiagramFormWillShowOnlyAPreviewOf);
			if ( myLastMRPRunLogData != null && 
				 myLastMRPRunLogData.ProductionOrderListForMRP!=null &&
				 myLastMRPRunLogData.ProductionOrderListForMRP.Count==1 &&
			     myLastMRPRunLogData.ProductionOrderListForMRP[0].AbsoluteEntrySBO ==
				myDocEntryLastAllocation)
			{
				if(App.ServiceManager.ConfigService.CompatibilityModeForActiveXComponents)
					Compatibility.Frm_OperationSequenceDiagram.Start(App, myLastMRPRunLogData);
				else
					App.ServiceManager.UIFactory.NewFrm_SequenceDiagram(myDocEntryLastAllocation, myLastMRPRunLogData);
			}
			else
			{
				int prodOrderDocEntry=BxCoreUtility.IntParse(GetDBDSValue(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.AbsoluteEntrySBOColumn)));
				if(App.ServiceManager.ConfigService.CompatibilityModeForActiveXComponents)
					Compatibility.Frm_OperationSequenceDiagram.Start(App, prodOrderDocEntry);
				else
					App.ServiceManager.UIFactory.NewFrm_SequenceDiagram(prodOrderDocEntry);
			}
		}
		else if (myOriginalProductionOrderStatus == "R" || 
					myOriginalProductionOrderStatus == "L")
		{
			// These initial dates are replaced by the data source values on the next two lines.
			DateTime dueDate = System.DateTime.Today, beginDate = System.DateTime.Today.AddDays(30);
			dueDate = BxCoreUtility.DateParse(((SAPbouiCOM.DBDataSource)this.SBOFormDBDataSources.Item("OWOR")).GetValue(BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.DueDateSBOColumn),0), "yyyyMMdd");
			beginDate = BxCoreUtility.DateParse(((SAPbouiCOM.DBDataSource)this.SBOFormDBDataSources.Item("OWOR")).GetValue(BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.BeginDateColumn),0), "yyyyMMdd");
			if (BxCoreUtility.IsNullDate(beginDate) || BxCoreUtility.IsNullDate(dueDate))
			{
				App.ShowErrorText(BxPPSLocalization.L.CanOnlyVisualizeAllocatedProductionOrders);
			}
			else
			{
				int prodOrderDocEntry = 
				BxCoreUtility.IntParse(GetDBDSValue(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.AbsoluteEntrySBOColumn)));
				if(App.ServiceManager.ConfigService.CompatibilityModeForActiveXComponents)
					Compatibility.Frm_OperationSequenceDiagram.Start(App, prodOrderDocEntry);
				else
					App.ServiceManager.UIFactory.NewFrm_SequenceDiagram(prodOrderDocEntry);
			}
		}
		else
			App.ShowErrorText(BxPPSLocalization.L.FunctionIsApplicableOnlyForReleasedProductionOrders);
	}

	/// <summary>
	/// Only in OK mode for orders originally released. The query covers exactly this order: each
	/// range's start and end are the same document number and doc entry.
	/// </summary>
	protected void OnRptMaterialRequirementsContextMenu()
	{
		if (this.FormMode == BxFormMode.OkMode && myOriginalProductionOrderStatus == "R")
		{
			BxPPSDataSets.BxPPSDataSet.QueryParameters qp = new BxPPSDataSets.BxPPSDataSet.QueryParameters();
			qp.ProductionOrderDocNumFrom = GetProductionOrderDocNum();
			qp.ProductionOrderDocNumTo = qp.ProductionOrderDocNumFrom;
			qp.ProductionOrderDocEntryFrom = GetProductionOrderDocEntry();
			qp.ProductionOrderDocEntryTo = qp.ProductionOrderDocEntryFrom;
			qp.IsJobRequirements = true;
			App.ServiceManager.ReportFactory.NewRpt_MaterialRequirements(qp).ShowDialogAndPrint(this);
		}
		else
			App.ShowErrorText(BxPPSLocalization.L.MaterialRequirementsReportOnlyWorksInOkModeAndForReleasedProductionOrders);

	}

	/// <summary>
	/// Same single-order query as the material report, opened as the job requirements report.
	/// </summary>
	protected void OnRptJobRequirementsContextMenu()
	{
		if (this.FormMode == BxFormMode.OkMode && myOriginalProductionOrderStatus == "R")
		{

			BxPPSDataSets.BxPPSDataSet.QueryParameters qp = new BxPPSDataSets.BxPPSDataSet.QueryParameters();
			qp.ProductionOrderDocNumFrom = GetProductionOrderDocNum();
			qp.ProductionOrderDocNumTo = qp.ProductionOrderDocNumFrom;
			qp.ProductionOrderDocEntryFrom = GetProductionOrderDocEntry();
			qp.ProductionOrderDocEntryTo = qp.ProductionOrderDocEntryFrom;
			qp.IsJobRequirements = true;
			App.ServiceManager.ReportFactory.NewRpt_JobRequirements(qp).ShowDialogAndPrint(this);
		}
		else
			App.ShowErrorText(BxPPSLocalization.L.JobRequirementsReportOnlyWorksInOkModeAndForReleasedProductionOrders);
	}

	/// <summary>
	/// Allocation status is shown for planned or released orders only.
	/// </summary>
	protected void OnAllocationStatusContextMenu()
	{
		if (myOriginalProductionOrderStatus == "R" || myOriginalProductionOrderStatus == "P")
		{
			myProductionOrderMtx.ShowAllocationStatusMessage(true);			
		}
		else
			App.ShowErrorText(BxPPSLocalization.L.CanOnlyDisplayAllocationStatusForPlannedOrReleasedProductionOrders);
	}

	protected void OnWorkCenterAllocationsMenu()
	{
		if (myOriginalProductionOrderStatus == "R")
		{
			App.ServiceManager.UIFactory.NewFrm_ResourceAllocationView(GetProductionOrderDocEntry());
		}
		else
		{
			App.ShowErrorText(BxPPSLocalization.L.CanOnlyDisplayAllocationsForReleasedProductionOrders);
		}
	}

	/// <summary>
	/// Opens the costing form for the bound doc entry, in OK or view mode only.
	/// </summary>
	protected void OnOpenCostProductionOrderFormButtonPressed()
	{
		if ( this.FormMode == BxFormMode.OkMode || this.FormMode == BxFormMode.ViewMode)
		{
			int docEntry = BxCoreUtility.IntParse(GetDBDSValue(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders), BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.AbsoluteEntrySBOColumn)));
			App.ServiceManager.UIFactory.ServiceManager.UIFactory.NewFrm_MaCCProductionOrderCalculationParameters(docEntry);
		}
		else
		{
			App.ShowErrorText(BxPPSLocalization.L.MustBeInOKModeToCalculate);
		}
	}

	/// <summary>
	/// Callers must check myLastMRPRunLogData first; MenuEventHandler does.
	/// </summary>
	protected void OnAllocationReportContextMenu()
	{
		App.ServiceManager.UIFactory.NewFrm_AllocationReport(myLastMRPRunLogData.GetAllLogEntries());
	}

	/// <summary>
	/// Empty resource types are set to None before the table becomes an object list for the report
	/// form. If the order is not found, nothing opens.
	/// </summary>
	protected void OnMissingCapacityReportContextMenu()
	{
		BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow row = App.BLLModulesManager.GetBLLModule().ProdOrderGetByDocEntry(App.DBConnectionParams, this.GetProductionOrderDocEntry());
		if (row != null)
		{
			BxPPSDataSets.BxPPSDataSet.MissingCapacityReportDataTable missCap = App.BLLModulesManager.GetBLLModule().MissingCapacityReportByProdOrderDocEntry(App.DBConnectionParams, row.AbsoluteEntrySBO, true);
			foreach (BxPPSDataSets.BxPPSDataSet.MissingCapacityReportRow r in missCap)
			{
				if (r.IsResourceTypeEmpty())
					r.ResourceType = BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.None;
			}
			BxPPSDataSets.DataObjects.BxPPSDataObjectSet.MissingCapacityReportObjectList lst = new BxPPSDataSets.DataObjects.BxPPSDataObjectSet.MissingCapacityReportObjectList();
			lst.LoadFromDataTableWithAllProperties(missCap);
			App.ServiceManager.UIFactory.NewFrm_MissingCapacityReport(lst, true);
		}
	}

	/// <summary>
	/// Handles the add-on menus after the base handler, only in the after-action phase and when
	/// nothing cancelled the event. Non-MTO entries are skipped when the
	/// IsNotProductionBaseAndPPSAddOnAlsoRunning check is true; MTO entries are handled whenever
	/// the MTO module is enabled.
	/// </summary>
	public override void MenuEventHandler(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
	{
		base.MenuEventHandler(eventData, bubbleEvent);

		if (bubbleEvent.Value)
		{
			if (!eventData.BeforeAction)
			{
				if (!App.IsNotProductionBaseAndPPSAddOnAlsoRunning)
				{
					switch (eventData.MenuUID)
					{
						case MNU_AllocationReport:
							if (myLastMRPRunLogData != null)
								OnAllocationReportContextMenu();
							else
								App.ShowErrorText(BxPPSLocalization.L.AllocationReportCanOnlyBeDisplayedRightAfte);
							break;
						case MNU_MissingCapacityReport: OnMissingCapacityReportContextMenu(); break;
						case MNU_AllocationStatus: OnAllocationStatusContextMenu(); break;
						case MNU_SequenceDiagram: OnSequenceDiagramContextMenu(); break;
						case MNU_RptJobRequirements: OnRptJobRequirementsContextMenu(); break;
						case MNU_RptMaterialRequirements: OnRptMaterialRequirementsContextMenu(); break;
						case MNU_WorkCenterAllocations: OnWorkCenterAllocationsMenu(); break;
						case MNU_CostProductionOrder: OnOpenCostProductionOrderFormButtonPressed(); break;
						case MNU_ListOfCalculatedProdOrders: OnOpenCalculationList(); break;
						case MNU_JobSchedulingControlPanel: OnOpenJobSchedulingControlPanel(); break;
						case MENU_LoadFromBoM: OnLoadFromBoMContextMenu(); break;
						case MENU_LoadBomUDFValues: CopyBoMHeadUDFsOverToProdOrderHead(null); break;
					}
				}
				if (ModuleSettings.MTOEnabled)
				{
					switch (eventData.MenuUID)
					{
						case MENU_MTOSalesOrderReferences: OnMTOSalesOrderReferencesMenuPressed(); break;
						
						case MENU_MTOPlanning:
						case MENU_MTOProcurementOrders:
						case MENU_MTOProcurementGraph:
						case MENU_Recommendations:
						case MENU_ProblemReport:
						case MENU_CreateReworkOrder:
							OnMTORightMenuPressed(eventData.MenuUID);
							break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Runs an MTO action for the order, or for the first selected line. Requires the MTO license
	/// and OK, view or print mode, and a selected line must carry an item code. The grid row is
	/// converted to the SAP line number before dispatch.
	/// </summary>
	protected virtual void OnMTORightMenuPressed(string menuID)
	{
		if (!App.CheckBXMTOBasicLicenseAndShowIfErrorInStatus())
			return;

		if (this.FormMode != BxFormMode.OkMode
		    && this.FormMode != BxFormMode.ViewMode
		    && this.FormMode != BxFormMode.PrintMode)
		{
			this.App.ShowBlueText(TxLocalization.F.ThisOptionIsOnlyAvailableInOKMode);
			return;
		}
		int lineNum = myProductionOrderMtx.FirstSelectedRow;
		if (lineNum < 0)
			lineNum=-1;
		string itemCode=null;
		if (lineNum > 0)
		{
			itemCode = myProductionOrderMtx.GetItemCode(lineNum);
			if (BxCoreUtility.IsEmpty(itemCode))
			{
				this.App.ShowErrorText(BxPPSLocalization.L.NoItemCodeSelected);
				return;
			}
		}
		SAPbouiCOM.DBDataSource dataSource =
			this.SBOFormDBDataSources.Item(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders));
		int docEntry =
			BxCoreUtility.IntParse(dataSource.GetValue(BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.AbsoluteEntrySBOColumn), 0));
		int docNum =
			BxCoreUtility.IntParse(
				dataSource.GetValue(
					BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.DocumentNumberSBOColumn), 0));
		int lineNumInSAP = this.App.BusinessTransactions.ProductionOrderLines_GetLineNumberFromGridRowNumber(this.App.DBConnectionParams, docEntry, lineNum);

		switch (menuID)
		{
			// If a scenario is already set, the user is warned first, but the picker still opens.
			case MENU_MTOPlanning:
			{
				if (!BxCoreUtility.IsEmpty(myMTOScenarioCode))
					App.MessageBox(string.Format(BxPPSLocalization.L.MTOPlanningOrderWarningFormat, myMTOScenarioCode));
				this.App.ServiceManager.UIFactory.NewFrm_SOLPicker(BxPPSDataSets.BxPPSDataSet.VVOrderTypeEnum.ProductionOrder, docEntry, docNum, lineNumInSAP, this);
				return;
			}
			case MENU_MTOProcurementOrders:
			{
				this.App.ServiceManager.UIFactory.NewFrm_ProcurementOrders(BxPPSDataSets.BxPPSDataSet.VVOrderTypeEnum.ProductionOrder, docEntry, docNum, lineNumInSAP, lineNum);
				return;
			}
			case MENU_MTOProcurementGraph:
			{
				this.App.ServiceManager.UIFactory.NewFrm_ProcurementGraph(BxPPSDataSets.BxPPSDataSet.VVOrderTypeEnum.ProductionOrder, docEntry, docNum, lineNumInSAP, lineNum,
				                                                dataSource.GetValue(
					                                                BxCoreUtility.DBColumnName(
						                                                BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.
							                                                MTOScenarioColumn), 0));
				return;
			}
			case MENU_Recommendations:
			{
				BxPPSDataSets.BxPPSDataSet.MRPScenarioDataTable scenTable =
					this.App.BusinessTransactions.SOLReferences_QueryScenariosBySalesOrProductionOrderAndLine(
						this.App.DBConnectionParams, BxPPSDataSets.BxPPSDataSet.VVOrderTypeEnum.ProductionOrder, docEntry, lineNumInSAP);
				if (scenTable.Count > 0)
				{
					// Each scenario found overwrites the same post office fields and activates
					// menu "4368" again, so with several scenarios the last one remains in the
					// post office.
					foreach (BxPPSDataSets.BxPPSDataSet.MRPScenarioRow r in scenTable)
					{
						this.App.ServiceManager.PostOffice.OrderRecommendationsSelectionCriteria_ScenarioAbsEntry =
							r.AbsoluteEntrySBO;
						this.App.ServiceManager.PostOffice.OrderRecommendationsSelectionCriteria_ProductionOrdersRefreshData =
							new BusinessServiceFramework.BxPPSPostOffice.ProductionOrdersRefreshData(this,docNum);
						this.App.ActivateMenuItem("4368");
					}
				}
				else
					this.App.ShowBlueText(BxPPSLocalization.L.NoRecommendationFound);
				return;
			}
			case MENU_ProblemReport:
			{
				this.App.ServiceManager.UIFactory.NewFrm_MTOProblemReport(BxPPSDataSets.BxPPSDataSet.VVOrderTypeEnum.ProductionOrder, docEntry, lineNumInSAP);
				return;
			}
			case MENU_CreateReworkOrder:
			{
				// Without a selected item or an MTO scenario, nothing happens and no message is
				// shown.
				if (!BxCoreUtility.IsEmpty(itemCode) && 
					!BxCoreUtility.IsEmpty(myMTOScenarioCode))
					CreateReworkOrder(itemCode,myProductionOrderMtx.GetProdWrapper().GetPlannedQuantity(lineNum), docEntry, docNum,
						dataSource.GetValue(BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.CustomCodeColumn), 0));
			    return;
			}
		}
	}


	/// <summary>
	/// Creates a special planned production order for the given item, using the configured rework
	/// item's BoM lines as components. The item must have BoM lines and a rework item code must be
	/// configured. On success, the base order's MTO reference rows are rewritten for the new order
	/// (rework item code and name, base order as parent) and stored. The new order number goes to
	/// the post office before two menus are activated. A failed add shows the DI API error.
	/// </summary>
	private void CreateReworkOrder(string itemCode, decimal prodQuantity, int baseDocEntry, int baseDocNumber, string customCode)
	{
		BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTrees_LinesObjectList prodTreeLines = App.BLLModulesManager.GetBLLModule().ProductTreesLineQueryByProductCode(App.DBConnectionParams, itemCode);
		if (prodTreeLines != null && prodTreeLines.Count > 0)
		{
			string reworkItemCode = App.ServiceManager.ConfigService.ReworkOrderSpecialBoMItemCode;
			if(BxCoreUtility.IsEmpty(reworkItemCode))
			{
				App.ShowErrorText(BxPPSLocalization.L.MissingReworkOrderSpecialBoMItemCode);
				return;
			}
			BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTrees_LinesObjectList reworkLines = App.BLLModulesManager.GetBLLModule().ProductTreesLineQueryByProductCode(App.DBConnectionParams, reworkItemCode);
			{
				string filter =
					BxCoreUtility.ClauseEQ(BxPPSDataSets.BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ProductionOrderDocEntryColumn, baseDocEntry);
				BxPPSDataSets.BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable dataTable =
					App.BusinessTransactions.SOLReferences_QueryFiltered(App.DBConnectionParams, filter, BxPPSDataSets.BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.CodeColumn.ColumnName);
				using (COMObjRef<SAPbobsCOM.ProductionOrders> prodOrder = new COMObjRef<SAPbobsCOM.ProductionOrders>(App.DICompany._DICompany, SAPbobsCOM.BoObjectTypes.oProductionOrders))
				{
					prodOrder.Obj.ItemNo = itemCode;
					// Due tomorrow by the current clock; the scenario and custom code come from
					// the base order.
					prodOrder.Obj.DueDate = DateTime.Now.AddDays(1);
					prodOrder.Obj.PlannedQuantity = (double) prodQuantity;
					prodOrder.Obj.ProductionOrderType = BoProductionOrderTypeEnum.bopotSpecial;
					prodOrder.Obj.ProductionOrderStatus = BoProductionOrderStatusEnum.boposPlanned;
					prodOrder.Obj.UserFields.Fields.Item(BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.MTOScenarioColumn)).Value = this.myMTOScenarioCode;
					prodOrder.Obj.UserFields.Fields.Item(BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.CustomCodeColumn)).Value = customCode;
					int x = 0;
					foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTrees_LinesObjectRow bomLine in reworkLines)
					{
						// Each BoM line fills the current line, then Lines.Add is called; x tracks
						// the line index.
						prodOrder.Obj.Lines.SetCurrentLine(x);
						prodOrder.Obj.Lines.ItemType = SAPbobsCOM.ProductionItemType.pit_Item;
						prodOrder.Obj.Lines.ItemNo = bomLine.ItemCodeSBO;
						prodOrder.Obj.Lines.PlannedQuantity = (double) bomLine.QuantitySBO;
						prodOrder.Obj.Lines.Warehouse = bomLine.WarehouseSBO;
						prodOrder.Obj.Lines.UserFields.Fields.Item(
							BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders_Lines.RowTypeColumn)).Value =(int)bomLine.RowType;
						prodOrder.Obj.Lines.UserFields.Fields.Item(
							BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders_Lines.RowImageColumn)).Value = bomLine.RowImage;
						prodOrder.Obj.Lines.UserFields.Fields.Item(
							BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders_Lines.MilestoneTypeColumn)).Value = (int)bomLine.MilestoneType;
						prodOrder.Obj.Lines.Add();
						x++;
					}
					int result = prodOrder.Obj.Add();
					if (result == 0)
					{
						// The new key is the AbsoluteEntry as a string; it is parsed to reread the
						// order's document number.
						string newKey = this.App.DICompany._DICompany.GetNewObjectKey();

						prodOrder.Obj.GetByKey(int.Parse(newKey));
						int docNum = prodOrder.Obj.DocumentNumber;
						BxPPSDataSets.BxPPSDataSet.ItemsRow itemRow =
							this.App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(this.App.DBConnectionParams, reworkItemCode);
						foreach (BxPPSDataSets.BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow newRow in dataTable)
						{
							newRow.ItemCode = itemRow.ItemCodeSBO;
							newRow.ItemName = itemRow.ItemNameSBO;
							newRow.ProductionOrderDocEntry = int.Parse(newKey);
							newRow.ProductionOrderDocNumber = docNum;
							newRow.ParentProdOrderDocEntry = baseDocEntry;
							newRow.ParentProdOrderDocNumber = baseDocNumber;
						}
						this.App.BusinessTransactions.SOLReferences_Create(
							this.App.DBConnectionParams, dataTable);

						App.ServiceManager.PostOffice.PrO_ProductionOrderDocNumToDisplayWhenProdOrderFormOpened = docNum;
						this.App.ActivateMenuItem("4369");
						this.App.ActivateMenuItem("1304");
					}
					else
					{
						App.ShowErrorText(App.DICompany._DICompany.GetLastErrorDescription());
						return;
					}
				}
			}
		}
		else
			App.ShowBlueText(BxPPSLocalization.L.ThisOptionAvailableForItemsWithBoM);
	}	

	/// <summary>
	/// With a record shown, the calculation list opens filtered to its document number; otherwise
	/// it opens unfiltered.
	/// </summary>
	protected void OnOpenCalculationList()
	{
		if (this.FormMode == BxFormMode.EditMode || 
		    this.FormMode == BxFormMode.OkMode ||
			this.FormMode == BxFormMode.UpdateMode ||
            this.FormMode == BxFormMode.ViewMode)
		{
			
			App.ServiceManager.UIFactory.NewFrm_CalculationList(GetProductionOrderDocNum());
		}
		else
			App.ServiceManager.UIFactory.NewFrm_CalculationList();
	}

	/// <summary>
	/// Opens the scheduling panel for this order's date range (from begin to one day past the end),
	/// filtered to its document number. Finished orders return silently. Planned orders query
	/// released and planned orders; all others query released only.
	/// </summary>
	private void OnOpenJobSchedulingControlPanel()
	{
		if (this.FormMode != BxFormMode.OkMode && 
		    this.FormMode != BxFormMode.ViewMode &&
		    this.FormMode != BxFormMode.PrintMode &&
		    this.FormMode != BxFormMode.UpdateMode
		    )
		{
			this.App.ShowBlueText(TxLocalization.F.ThisOptionIsOnlyAvailableInOKMode);
			return;
		}
		BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow row =
			App.BLLModulesManager.GetBLLModule().ProdOrderGetByDocEntry(
				App.DBConnectionParams, GetProductionOrderDocEntry());
		GalnoVik.GalnoVikParameters.QueryTypes queryType =
			GalnoVik.GalnoVikParameters.QueryTypes.Released;
		switch (row.ProductionOrderStatusSBO)
		{
			case BxPPSDataSets.BxPPSDataSet.VVProductionOrderStatusEnum.Cancelled:
				return;
			case BxPPSDataSets.BxPPSDataSet.VVProductionOrderStatusEnum.Closed:
				return;
			case BxPPSDataSets.BxPPSDataSet.VVProductionOrderStatusEnum.Planned:
				queryType =
					GalnoVik.GalnoVikParameters.QueryTypes.ReleasedAndPlanned;
				break;
		}

		GalnoVik.GalnoVikParameters parameters =
			new GalnoVik.GalnoVikParameters(this.App,
			                                    row.BeginDate,
			                                    row.EndDate.AddDays(1),
			                                   queryType,
			                                   true,
			                                   "",
			                                   "",
			                                   null,
			                                   new int[] {row.DocumentNumberSBO},
			                                   GalnoVik.GalnoVikParameters.ProductionOrderAndResourceFilterBehaviors.Union);
		this.App.ServiceManager.UIFactory.NewFrm_JobSchedulingControlPanel(parameters);
	}


	/// <summary>
	/// A successful load resets the baseline quantity, applies any pending quantity recalculation
	/// and clears the flag. A failed load only restores the folder.
	/// </summary>
	protected void OnLoadFromBoMContextMenu()
	{
		//Load from BoM is only needed if it did not happen when the document was changed
		if (myBoMLoadNeeded)
		{
			bool cflSelected = IsComponentsFolderSelected();

			if (!cflSelected)
				SelectComponentsOrSummaryFolder(true);
			if (!InitializeProdOrderFromBoM(myProductCode))
			{
				if (!cflSelected)
					SelectComponentsOrSummaryFolder(false);
			}
			else
			{
				myQuantityBeforeValidate = GetPlannedQuantity();

				if (myIsRecalculateMatrixNeeded)
					ValidatePlannedQuantity();
					
				myBoMLoadNeeded=false;
			}
		}
		else
		{
			App.ShowErrorText(BxPPSLocalization.L.ProductionOrderBoMAlreadyLoaded);
		}
	}

	/// <summary>
	/// Opens the MTO references form with header data read from row 0 of the production order data
	/// source. Needs the MTO license and OK, view, print or update mode.
	/// </summary>
	protected virtual void OnMTOSalesOrderReferencesMenuPressed()
	{
		if (!App.CheckBXMTOBasicLicenseAndShowIfErrorInStatus())
			return;

		if(this.FormMode != BxFormMode.OkMode
		   && this.FormMode != BxFormMode.ViewMode
		   && this.FormMode != BxFormMode.PrintMode
		   && this.FormMode != BxFormMode.UpdateMode)
		{
			this.App.ShowBlueText(TxLocalization.F.ThisOptionIsOnlyAvailableInOKMode);
			return;
		}

		SAPbouiCOM.DBDataSource dataSource =
			this.SBOFormDBDataSources.Item(BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders));
		int docEntry =
			BxCoreUtility.IntParse(dataSource.GetValue(BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.AbsoluteEntrySBOColumn), 0));
		int docNum =
			BxCoreUtility.IntParse(
				dataSource.GetValue(
					BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.DocumentNumberSBOColumn), 0));
		string itemNo =
			dataSource.GetValue(
				BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.ItemNoSBOColumn), 0)
				.TrimEnd();
		decimal quantity =
			BxCoreUtility.DecimalParse(
				dataSource.GetValue(
					BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.PlannedQuantitySBOColumn), 0));
		string unit =
			dataSource.GetValue(
				BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.InventoryUOMSBOColumn), 0)
				.TrimEnd();
		DateTime dueDate =
			BxCoreUtility.DateParse(
				dataSource.GetValue(
					BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.DueDateSBOColumn), 0));
		string itemName = this.App.BusinessTransactions.Items_GetByItemCode(this.App.DBConnectionParams, itemNo).ItemNameSBO;

		App.ServiceManager.UIFactory.NewFrm_SOLReferences(BxPPSDataSets.BxPPSDataSet.VVOrderTypeEnum.ProductionOrder, docEntry, docNum, -1, 0,
		                                       itemNo, itemName, quantity, unit, dueDate);
	}

	/// <summary>
	/// Main OK and Cancel logic. Before an OK press in add or update mode, it checks matrix
	/// columns, product code, a pending BoM load, and deleted operations still tied to purchase
	/// orders or PDC bookings; in update mode it also rewrites purchase order line materials.
	/// Cancel can redirect to a report. Press flags are kept for both phases, a close in update
	/// mode is completed afterwards, and the UDF form is restored in finally.
	/// </summary>
	public override void ItemEvent_ItemPressed(BxItemEvent eventData,
		BxBubbleEvent bubbleEvent)
	{
		if (this.App.IsNotProductionBaseAndPPSAddOnAlsoRunning) return;
		using (
			new BXPerformanceBottleneckDetector(
				"ItemEvent_ItemPressed:" + eventData, 0.0))
		{
			bool wasOpen = true;
			string oldCateogry = "-1";
			bool udfStateStored = false;
			try
			{
				// A press that is already cancelled returns here; the finally block still restores
				// the UDF form if needed.
				if (!bubbleEvent.Value)
					return;

				if (!eventData.BeforeAction)
				{
					if ((eventData.ItemUID == UID_ALLOCATIONERROR) || (eventData.ItemUID == UID_ALLOCATIONWARNING))
					{
						string message = this.GetAllocationMessage();
						// Stored messages use "\r" as line separator, which is replaced by the
						// platform newline for display.
						App.MessageBox(message.Replace("\r", Environment.NewLine));
					}
				}
				if (eventData.BeforeAction)
				{
					// These two buttons are blocked with an error text.
					if ((eventData.ItemUID == "1880000003") || (eventData.ItemUID == "1880000004"))
					{
						App.
							ShowErrorText(BxPPSLocalization.L.ThisFunctionIsInaccessibleWithBXPPS);
						bubbleEvent.Value = false;
					}
					if (eventData.ItemUID == this.OKButtonID)
					{
						if (eventData.ItemUID != UID_Grid)
						{
							// The UDF form is opened only for user-triggered OK presses;
							// udfStateStored records that the finally block must restore it.
							if (!myClickFromFormLoad && eventData.ItemUID != this.CancelButtonID)
							{
								OpenUDFFormAllCategories(out wasOpen, out oldCateogry);
								udfStateStored = true;
							}
						}


						if (!myProductionOrderMtx.CheckColumnsVisibleAndEditable(true))
						{
							bubbleEvent.Value = false;
							return;
						}
						if (this.FormMode == BxFormMode.AddMode || this.FormMode == BxFormMode.UpdateMode)
						{
							#region Validation
							if (!this.mySkipValidationForCurrentAdd)
							{
								if (BxCoreUtility.IsEmpty(GetProductCode()))
								{
									App.MessageBox(BxPPSLocalization.L.PleaseFillProductCodeFirst);
									bubbleEvent.Value = false;
									return;
								}
								#region Materials Def.
								if (App.IsNotProductionBaseAndPPSAddOnAlsoRunning)
								{
									int res = App.MessageBox(BxPPSLocalization.L.DoYouWantToSaveTheProductionOrderAfterSavingBxPPSWillCalculateAndAllocateTheProductionOrder,1,BxPPSLocalization.L.Yes,BxPPSLocalization.L.No,"");
									if(res!=1)
									{
										bubbleEvent.Value=false;
										return;
									}
								}
								#endregion

								if (myBoMLoadNeeded)
								{
									App.MessageBox(BxPPSLocalization.L.ProductionOrderBoMNeedLoad);
									bubbleEvent.Value = false;
									return;
								}
								// The row count cache is set for the deletion check and reset if
								// the check vetoes or throws; the exception is rethrown, wrapped
								// with the same message.
								try
								{
									myProductionOrderMtx.SetRowCountValidateCached();
									if (IsDeletedOperationRowWithPurchaseOrderOrPDC())
									{
										bubbleEvent.Value = false;
										myProductionOrderMtx.ResetRowCountValidateCached();
										return;
									}
								}
								catch(Exception e)
								{
									myProductionOrderMtx.ResetRowCountValidateCached();
									throw new Exception(e.Message, e);
								}
							}
							#endregion
							// Syncs purchase order line materials with the grid. Current item and
							// external logic component rows are collected by BxID, the first row
							// winning. A stored material whose line is gone and that has nothing
							// delivered or in transfer is cloned with a new code. The clone takes
							// the item code and BxID now at its cached row, and a planned quantity
							// of grid quantity times (1 - in-house ratio): 10 with ratio 0.25
							// gives 7.5. All other stored rows are dropped from the table.
							if (this.FormMode == BxFormMode.UpdateMode)
							{
								#region Update purchase order line materials
								BxDictionary<string, int> currLines = new BxDictionary<string, int>();

								BusinessServiceFramework.BxPPSBSProductionOrder.ProdOrderValidateWrapperBase wrapProvider = myProductionOrderMtx.GetProdWrapper();
								int rows=wrapProvider.RowCount;
								for (int i = 1; i <= rows; i++)
								{
									if (wrapProvider.GetRowType(i) == BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.Item ||
									    wrapProvider.GetRowType(i) == BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.BxExtLogicComponent)
									{
										string uid = wrapProvider.GetBxID(i);

										int dummy;
										if (!currLines.TryGetValue(uid, out dummy))
											currLines.Add(uid, i);
									}
								}

								#region Deleted rows are removed from the purchase order line materials too
								BxPPSDataSets.BxPPSDataSet.PurchaseOrderLineMaterialsDataTable
									deletedPOMaterialsDT =
										App.BLLModulesManager.GetBLLModule().PurchaseOrderLineMaterialsGetByProdOrderDocEntry(
											GetProductionOrderDocEntry());

								List<BxPPSDataSets.BxPPSDataSet.PurchaseOrderLineMaterialsRow> newRows =
									new List<BxPPSDataSets.BxPPSDataSet.PurchaseOrderLineMaterialsRow>();

								// Runs backwards because rows are removed from the table during
								// the loop.
								for (int i = deletedPOMaterialsDT.Count - 1;
								     i >= 0;
								     i--)
								{
									BxPPSDataSets.BxPPSDataSet.PurchaseOrderLineMaterialsRow dro =
										deletedPOMaterialsDT[i];
									if (!currLines.ContainsKey(dro.ProductionOrderMaterialLineID) &&
									    (dro.QuantityDelivered <= 0) &&
									    dro.QuantityToTransferTrans <=0 
									 )
									{
										BxPPSDataSets.BxPPSDataSet.PurchaseOrderLineMaterialsRow nrow =
											deletedPOMaterialsDT.NewPurchaseOrderLineMaterialsRow();
										BxCoreUtility.CloneRowTyped(
											dro, nrow);
										nrow.Code = nrow.Name = App.ServiceManager.GetNextSequence();
										//Copy from cache to newrow:
										int matRow = Materials[dro.ProductionOrderMaterialLineID].Key;
										nrow.MaterialCode = wrapProvider.GetItemCode(matRow);
										nrow.ProductionOrderMaterialLineID =
											wrapProvider.GetBxID(matRow);
										nrow.QuantityDelivered =
											0.0M;

										//The planned quantity is recalculated, because the BoM may have changed
										BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow
											poor =
												App.BLLModulesManager.GetBLLModule().ProdOrderOperationGetByCode(
													App.DBConnectionParams,
													nrow.ProductionOrderOperationID);
										nrow.QuantityPlanned =
											wrapProvider.GetPlannedQuantity(matRow) *
											(1 - poor.InHouseRatio);
										nrow.QuantityTransfered =
											0.0M;

										newRows.Add(nrow);
									}
									else
									{
										deletedPOMaterialsDT.RemovePurchaseOrderLineMaterialsRow(dro);
									}
								}
								// The rows left in the table and the new clones are handed to the
								// business layer together.
								App.BLLModulesManager.GetBLLModule().PurchaseOrderLineMaterialsDeleteAndUpdate(
									deletedPOMaterialsDT, newRows);
								#endregion
								#endregion
							}
						}
					}
					else if (eventData.ItemUID == this.CancelButtonID)
					{
						// A value in the test data source turns the Cancel press into the matching
						// report or diagram action, and cancels the press itself.
						string testDataRedirect = GetTestDataSourceValueAndClear();
						if (!BxUIComponentBase.IsEmpty(testDataRedirect))
						{
							bubbleEvent.Value = false;
							if (testDataRedirect == MNU_RptJobRequirements)
								OnRptJobRequirementsContextMenu();
							else if (testDataRedirect == MNU_RptMaterialRequirements)
								OnRptMaterialRequirementsContextMenu();
							else if (testDataRedirect == MNU_SequenceDiagram)
								OnSequenceDiagramContextMenu();
							else if (testDataRedirect == MNU_CostProductionOrder)
								OnOpenCostProductionOrderFormButtonPressed();
							return;
						}
					}
				}

				// The flags are true in the before-action phase and false after it, so data events
				// between the two phases can recognise an OK press.
				if (eventData.ItemUID == this.OKButtonID)
				{
					myIsOkButtonPressed = eventData.BeforeAction;
					if(this.FormMode == BxFormMode.AddMode)
					{
						this.myUDFFieldsSilentDisabling = eventData.BeforeAction;
					}
				}
				else if (eventData.ItemUID == this.CancelButtonID)
				{
					myIsCancelButtonPressed = eventData.BeforeAction;
				}

				// Closing via OK in update mode with status "L" is remembered, so that once the
				// form reaches view mode the after-action phase can release allocations and apply
				// the journal correction.
				if (eventData.BeforeAction && eventData.ItemUID == this.OKButtonID && eventData.FormMode == BxFormMode.UpdateMode)
				{
					if (this.GetProductionOrderStatus() == "L")
					{
						myBeforeCloseEvent = true;
					}
				}

				if (!eventData.BeforeAction && eventData.ItemUID == this.OKButtonID && myBeforeCloseEvent && eventData.FormMode == BxFormMode.ViewMode)
				{
					if (this.GetProductionOrderStatus() == "L")
					{
						this.CloseProductionOrder(false);
						myBeforeCloseEvent = false;
					}
				}

				// A folder switch recomputes overlay visibility, since it depends on the summary
				// folder being selected.
				if (!eventData.BeforeAction &&
				    (eventData.ItemUID == UID_FolderComponents || eventData.ItemUID == UID_FolderSummary))
				{
					SetAllCostFieldsVisibility(true);
				}
				using (
					new BXPerformanceBottleneckDetector(
						"ItemEvent_ItemPressed-2:" + eventData, 0.0))
				{
					base.ItemEvent_ItemPressed(eventData, bubbleEvent);
				}
			}
			finally
			{
				if (udfStateStored)
					RestoreUDFFormState(wasOpen, oldCateogry);
			}
		
			// After any press on client version 8.1 or later, if the pressed item is an edit text,
			// it is clicked on the container form and menu "5383" is activated, or "5377" if the
			// first does not exist. Any exception in this block is ignored.
			if (!eventData.BeforeAction)
			{
				if(App.DBConnectionParams.SBOVersion >= SBOVersionEnum.SBOVersion81)
				{
					try
					{
						object offItemSpecific = this.FindItem(eventData.ItemUID).Specific;
						if (offItemSpecific is SAPbouiCOM.EditText)
						{
							this.ContainerForm.FindItem(eventData.ItemUID).Click(BoCellClickType.ct_Regular);
							if (App.MenuExists("5383"))
							{
								App.ActivateMenuItem("5383");
							}
							else if (App.MenuExists("5377"))
							{
								App.ActivateMenuItem("5377");
							}
						}
					}
					catch (Exception)
					{
					}
				}
			}
		}
	}
	
	
	/// <summary>
	/// Returns true with an error text as soon as a cached operation that is no longer on the grid
	/// has a linked purchase order or PDC bookings; the purchase order check comes first.
	/// Operations still on the grid are not checked.
	/// </summary>
	private bool IsDeletedOperationRowWithPurchaseOrderOrPDC()
	{
		List<string> currRowOIDs = new List<string>();
		BusinessServiceFramework.BxPPSBSProductionOrder.ProdOrderValidateWrapperBase wrapped = myProductionOrderMtx.GetProdWrapper();
		int rows=wrapped.RowCount;
		for (int i = 1; i <= rows; i++)
		{
			if (wrapped.GetRowType(i) == BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.Resource)
			{
				currRowOIDs.Add(wrapped.GetBxID(i));
			}
		}
		BxPPSBLLModules.BxPPSBLLModule bll = App.BLLModulesManager.GetBLLModule();
		BxPPSDataSets.BxPPSDataSet.PurchaseOrderLineExtensionDataTable poext;
		BxPPSDataSets.BxPPSDataSet.PDCBookingDataTable pdcb;
		bool checkErrors =
			String.Compare(
				myOriginalProductionOrderStatus,
				"R", true, System.Globalization.CultureInfo.InvariantCulture) == 0;
		foreach (string uid in Operations.Keys)
		{
			if (!currRowOIDs.Contains(uid))
			{
				poext = bll.ProdOrderOperationPurchaseOrdersGetByOperationObjEntry(App.DBConnectionParams, Operations[uid].Code);
				if (poext != null && poext.Count > 0)
				{
					App.ShowErrorText(BxPPSLocalization.L.OperationCantBeDeletedBecauseItIsConnectFormat(Operations[uid].OperationCode, uid));
					return true;
				}
				pdcb = bll.PDCBookingsQueryByProdOrderOperationCode(App.DBConnectionParams,
				                                                                  Operations[uid].OperationCode, true);
				if (pdcb != null && pdcb.Count > 0)
				{
					App.ShowErrorText(BxPPSLocalization.L.OperationCantBeDeletedBecauseThereIsAPDFormat(Operations[uid].OperationCode, uid));
					return true;
				}
			}
		}
		return false;
	}


	protected bool myIsAllocationTriggeredByFormClose;

	/// <summary>
	/// Before the update, a database line whose item differs from the grid row at line number + 1
	/// forces reallocation; the +1 maps 0-based line numbers to 1-based rows. For status "L" the
	/// close checks run. If a milestone operation is incomplete (for example 8 of 10 completed),
	/// the user must confirm with the first button.
	/// </summary>
	public override void OnUpdateButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
	{
		//A changed item in a material row forces a reallocation:
		int docEntry= GetProductionOrderDocEntry();
		if (eventData.BeforeAction && !BxCoreUtility.IsEmpty(docEntry))
		{
			BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrders_LinesObjectList l= App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLinesQueryByDocEntry(App.DBConnectionParams, docEntry);
			foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrders_LinesObjectRow ro in l)
			{
				if (ro.ItemNoSBO != myProductionOrderMtx.GetItemCode(ro.LineNumberSBO+1))
				{
					myForceReallocation=true;
					break;
				}
			}
		}
		
		
		base.OnUpdateButtonPressed(eventData, bubbleEvent);
		if (bubbleEvent.Value)
		{
			if (eventData.BeforeAction)
			{
				if (GetProductionOrderStatus() == "L")
				{
					myDocEntryBeingAddedOrUpdated = docEntry;
					if (
						CanCloseOrCancel(false))
					{
						bool anyOperationIncompleted = false;
						BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectList ops =
							App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationsQueryForDocEntry(
								App.DBConnectionParams, myDocEntryBeingAddedOrUpdated);
						BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrders_LinesObjectList lines =
							App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLinesQueryByDocEntry(App.DBConnectionParams,
							                                                                            myDocEntryBeingAddedOrUpdated);
						foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow op in ops)
						{
							BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrders_LinesObjectRow line =
								lines.FindRowByBxID(op.Code);
							if (line.MilestoneType == BxPPSDataSets.BxPPSDataSet.VVMilestoneTypeEnum.Milestone
								&& op.CompletedQuantity < op.PlannedQuantity)
							{
								anyOperationIncompleted = true;
								break;
							}
						}
						if (anyOperationIncompleted)
						{
							int buttonPressed =
								App.MessageBox(BxPPSLocalization.L.
								                                      			SomeOperationsAreNotCompletedAreYouSureYouWantToCloseThisProductionOrder,
								                                      	1, BxPPSLocalization.L.Yes, BxPPSLocalization.L.No, null);
							if (buttonPressed != 1)
								bubbleEvent.Value = false;
						}
					}
					else
						bubbleEvent.Value = false;
				}
			}
		}
	}



	/// <summary>
	/// After the system update, the add-on save logic runs unless the
	/// IsNotProductionBaseAndPPSAddOnAlsoRunning check is true.
	/// </summary>
	public override void OnUpdateDbRecord(BxUTObject boToUpdate, BxBubbleEvent bubbleEvent)
	{
		base.OnUpdateDbRecord(boToUpdate, bubbleEvent);
		if (this.App.IsNotProductionBaseAndPPSAddOnAlsoRunning) return;
		DoUpdateProdOrder();
	}

	/// <summary>
	/// Runs only with costing enabled for production orders. For a new order, all amounts are first
	/// marked as added so the update writes them as inserts. CostAmounts loads them lazily and
	/// yields null in find mode.
	/// </summary>
	protected void SaveMaCCDataForProdOrder(bool update, int docEntry)
	{
		if (ModuleSettings.MaCCEnabledForProductionOrder)
		{
			if(!update)
				this.App.BLLModulesManager.GetBLLModule().MaCCCostAmountSetAllAdded(this.CostAmounts);
			this.App.BLLModulesManager.GetBLLModule().MaCCCostAmountUpdate(
				this.App.DBConnectionParams,
				BxPPSDataSets.BxPPSDataSet.MaCCCostAmountRow.ParentEnum.ProdOrder,
				docEntry.ToString(), this.CostAmounts);
		}
	}

	/// <summary>
	/// True only during the OK click issued from FormEvent_FormLoad.
	/// </summary>
	private bool myClickFromFormLoad=false;

	/// <summary>
	/// Post-add work for a new order; skipped for wizard adds and guarded against re-entry. Takes
	/// the doc entry from the add event, copies BoM UDFs and sets up milestones. With immediate
	/// release, the order is released through the DI API and the update path runs with the add key.
	/// Otherwise, operation data is saved, allocation runs and database consistency is checked.
	/// </summary>
	protected void DoAddProdOrder(bool buttonPressed, BxBubbleEvent bubbleEvent)
	{
		if (this.mySkipValidationForCurrentAdd)
			return;

		if (!this.myIsUpdatingOrAddingProdOrderInProgress)
		{
			try
			{
				myDocEntryBeingAddedOrUpdated = myLastAddEventObjectKey;
				App.BLLModulesManager.GetBLLModule().UDFCopyFromBoMToProdOrder(App.DBConnectionParams,  myDocEntryBeingAddedOrUpdated);
				ServiceManager.OpenBxPPSBSProductionOrder().SetupMilestonesForProdOrderNew(myDocEntryBeingAddedOrUpdated);
				if (this.App.ServiceManager.ConfigService.ImmediateReleaseAfterAdd)
				{
					using (COMObjRef<SAPbobsCOM.ProductionOrders> prodOrder = 
					       new COMObjRef<SAPbobsCOM.ProductionOrders>(this.App.DICompany._DICompany,SAPbobsCOM.BoObjectTypes.oProductionOrders))
					{
						prodOrder.Obj.GetByKey(myDocEntryBeingAddedOrUpdated);
						prodOrder.Obj.ProductionOrderStatus=BoProductionOrderStatusEnum.boposReleased;
						// A failed DI update throws with the error code and description.
						if (prodOrder.Obj.Update() != 0)
							throw new Exception(this.App.DICompany._DICompany.GetLastErrorCode() + " " + this.App.DICompany._DICompany.GetLastErrorDescription());
					}
					myCameFromDoAddProdOrder=true;
					try
					{
						DoUpdateProdOrder();
					}
					finally
					{
						myCameFromDoAddProdOrder=false;
					}
					// Returns before the in-progress flag is set, so DoUpdateProdOrder's own guard
					// lets it run.
					return;
				}
				this.myIsUpdatingOrAddingProdOrderInProgress = true;
				if (myDocEntryBeingAddedOrUpdated == 0)
					throw new Exception("Couldn't get last add docEntry");
				BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow pordo = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(App.DBConnectionParams,myDocEntryBeingAddedOrUpdated);
				myProductionOrderMtx.SaveProdOrderOperationData(pordo);
				myProductCode = null;
				DoAllocation();
				try
				{
					// When the first check (false argument) returns true, unreferenced operations
					// and their requirements are removed and the check is repeated with true. An
					// exception whose message contains the localized consistency failure text
					// triggers the same clean-up and the one-argument check; any other exception
					// is caught without further action.
					if (this.App.BxPPSDIApplication.ValidateProductionOrdersDBConsistency(myDocEntryBeingAddedOrUpdated, false))
					{
						App.BLLModulesManager.GetBLLModule().RemoveUnreferencedProdOrderOperationsAndRelatedResourceRequirementsAndSuppliers(App.DBConnectionParams,
						                                                                                                       pordo.AbsoluteEntrySBO);
						this.App.BxPPSDIApplication.ValidateProductionOrdersDBConsistency(myDocEntryBeingAddedOrUpdated,true);
					}
				}
				catch(Exception ex)
				{
					if(ex.Message.Contains(BxPPSLocalization.L.DatabaseConsistencyValidationFailed))
					{
						App.BLLModulesManager.GetBLLModule().RemoveUnreferencedProdOrderOperationsAndRelatedResourceRequirementsAndSuppliers(App.DBConnectionParams,
						                                                                                                       pordo.AbsoluteEntrySBO);
						this.App.BxPPSDIApplication.ValidateProductionOrdersDBConsistency(myDocEntryBeingAddedOrUpdated);
					}
				}
				// On the button path, the event's bubble value is cleared after the work.
				if (buttonPressed)
					bubbleEvent.Value = false;
			}
			finally
			{
				this.myIsUpdatingOrAddingProdOrderInProgress = false;
			}
		}
	}

	/// <summary>
	/// Before a close not started by Cancel, pending add or update data is prepared as for a save:
	/// State UDF set, components folder selected, matrix writes done with the UDF form fully
	/// opened. After the close, the matrix cache is cleared.
	/// </summary>
	public override void FormEvent_FormClose(BxItemEvent eventData,
		BxBubbleEvent bubbleEvent)
	{
		if (this.App.IsNotProductionBaseAndPPSAddOnAlsoRunning) return;

		base.FormEvent_FormClose(eventData, bubbleEvent);
		if (eventData.BeforeAction)
		{
			if (!myIsCancelButtonPressed)
			{
				if (this.FormMode == BxFormMode.AddMode || this.FormMode == BxFormMode.UpdateMode)
				{
					if (!AboutToAddOrUpdate())
						return;

					bool wasOpen;
					string oldCategory;
					bool componentsSelected = IsComponentsFolderSelected();
					if (!componentsSelected)
						SelectComponentsOrSummaryFolder(true);
					OpenUDFFormAllCategories(out wasOpen, out oldCategory);
					#region Save
					myProductionOrderMtx.AboutToAddOrUpdateProdOrder(
						this.FormMode == BxFormMode.UpdateMode);
					RestoreUDFFormState(wasOpen, oldCategory);
					if (!componentsSelected)
						SelectComponentsOrSummaryFolder(false);
					#endregion
				}
			}
		}
		else
		{
			myProductionOrderMtx.ClearCache();
		}
	}

	#region AddEvent with key lookup
	/// <summary>
	/// AbsoluteEntry of the last added order, parsed from the add event's object key XML; 0 until
	/// an add has happened.
	/// </summary>
	protected int myLastAddEventObjectKey = 0;

	/// <summary>
	/// The key is parsed before the IsNotProductionBaseAndPPSAddOnAlsoRunning check, so it is
	/// always recorded. An add without an OK press is treated as coming from closing the form, and
	/// the post-add work runs here if the add succeeded.
	/// </summary>
	public override void FormDataEvent_Add(BxBusinessObjectInfo eventData, BxBubbleEvent bubbleEvent)
	{
		base.FormDataEvent_Add(eventData, bubbleEvent);
		if (!eventData.BeforeAction)
		{
			string key = BxFormUI.GetValueFromObjectKeyXML(eventData.ObjectKey, "AbsoluteEntry");
			myLastAddEventObjectKey = BxCoreUtility.IntParse(key);
		}
		if (this.App.IsNotProductionBaseAndPPSAddOnAlsoRunning) 
			return;
		if (!this.myIsOkButtonPressed)
		{
			this.myIsAllocationTriggeredByFormClose = true;
			if (!eventData.BeforeAction && eventData.ActionSuccess)
				DoAddProdOrder(false, bubbleEvent);
		}
	}
	#endregion
	
	/// <summary>
	/// True while DoAddProdOrder calls DoUpdateProdOrder, telling it to use the add key instead of
	/// the form's doc entry.
	/// </summary>
	private bool myCameFromDoAddProdOrder = false;

	/// <summary>
	/// Post-save work; skipped while the form is still in update mode unless triggered by a close,
	/// and guarded against re-entry. Saves operation and costing data, then either releases
	/// allocations of a finished order or allocates, handling a change from released to planned
	/// first. A change from planned to released invalidates due and begin dates and may generate
	/// outsourcing purchase orders. Statuses are then refreshed and consistency is checked.
	/// </summary>
	protected void DoUpdateProdOrder()
	{
		if (this.FormMode == BxFormMode.UpdateMode && !this.myIsAllocationTriggeredByFormClose)
			return;
		if (!this.myIsUpdatingOrAddingProdOrderInProgress)
		{
			try
			{
				bool immediateRelease = App.ServiceManager.ConfigService.ImmediateReleaseAfterAdd;
				this.myIsUpdatingOrAddingProdOrderInProgress = true;
				if(!myCameFromDoAddProdOrder)
					myDocEntryBeingAddedOrUpdated = GetProductionOrderDocEntry();
				else
					myDocEntryBeingAddedOrUpdated =  myLastAddEventObjectKey;
				BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow pordo = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(App.DBConnectionParams,myDocEntryBeingAddedOrUpdated);
				myProductionOrderMtx.SaveProdOrderOperationData(pordo);
				// The update argument is the inverse of immediate release, so with immediate
				// release the amounts are saved as added.
				SaveMaCCDataForProdOrder(!immediateRelease, myDocEntryBeingAddedOrUpdated);
				if (IsProductionOrderCancelledOrClosed())
				{
					// Both finished states take the close path, including the journal correction.
					CloseProductionOrder(false);
				}
				else
				{
					if (IsProductionOrderPlanned() &&
					    this.myStoredOriginalProductionOrderStatus=="R")
						OnProductionOrderChangedReleasedToPlanned();
					DoAllocation();
					List<int> docEntryList=new List<int>();
					docEntryList.Add(myDocEntryBeingAddedOrUpdated);
					// With immediate release, outsourcing purchase orders are generated here for
					// orders coming from the add path, and the planned-to-released branch below
					// skips them, so they are generated once.
					if(immediateRelease)
					{
						if(myCameFromDoAddProdOrder)
						{
							if(App.ServiceManager.ConfigService.AutomaticGenerationOfOutsourcingPurchaseOrdersOnProductionOrderReleaseFromRecommendation)
							{
								BusinessServiceFramework.BxPPSBSMRP.GeneratePurchaseOrdersForOutsourcedOperations(App,docEntryList);
							}
						}
					}
				}

				if (myStoredOriginalProductionOrderStatus=="P" &&
					IsProductionOrderReleased())
				{
					this.App.BLLModulesManager.GetBLLModule().ProdOrderInvalidateDueAndBeginDates(this.App.DBConnectionParams);
					if(!immediateRelease)
					{
						List<int> docEntryList=new List<int>();
						docEntryList.Add(myDocEntryBeingAddedOrUpdated);
						if(App.ServiceManager.ConfigService.AutomaticGenerationOfOutsourcingPurchaseOrdersOnProductionOrderReleaseFromRecommendation)
						{
							BusinessServiceFramework.BxPPSBSMRP.GeneratePurchaseOrdersForOutsourcedOperations(App,docEntryList);
						}
					}
				}
				// Both statuses become the saved one, so the next save compares against it.
				myStoredOriginalProductionOrderStatus=myOriginalProductionOrderStatus = GetProductionOrderStatus();
				try
				{
					if (this.App.BxPPSDIApplication.ValidateProductionOrdersDBConsistency(myDocEntryBeingAddedOrUpdated, false))
					{
						App.BLLModulesManager.GetBLLModule().RemoveUnreferencedProdOrderOperationsAndRelatedResourceRequirementsAndSuppliers(App.DBConnectionParams,
						                                                                                       pordo.AbsoluteEntrySBO);
						this.App.BxPPSDIApplication.ValidateProductionOrdersDBConsistency(myDocEntryBeingAddedOrUpdated,true);
					}
				}
				catch(Exception ex)
				{
					// On a consistency failure, the in-house quantity is fixed before the same
					// clean-up and recheck as in the add path.
					if(ex.Message.Contains(BxPPSLocalization.L.DatabaseConsistencyValidationFailed))
					{
						//Try to repair it:
						this.App.BLLModulesManager.GetBLLModule().ProdOrderFixInHouseQuantity(this.App.DBConnectionParams, myDocEntryBeingAddedOrUpdated);
						App.BLLModulesManager.GetBLLModule().RemoveUnreferencedProdOrderOperationsAndRelatedResourceRequirementsAndSuppliers(App.DBConnectionParams,
						                                                                                       pordo.AbsoluteEntrySBO);
						this.App.BxPPSDIApplication.ValidateProductionOrdersDBConsistency(myDocEntryBeingAddedOrUpdated);
					}
				}
				App.BLLModulesManager.GetProdOrderBLLModule().RemoveUnreferencedProdOrderOperationsAndRelatedResourceRequirementsAndSuppliersIfNeeded(App.DBConnectionParams,myDocEntryBeingAddedOrUpdated);
			}
			finally
			{
				this.myIsUpdatingOrAddingProdOrderInProgress = false;
			}
		}
	}

	private void ValidateProdOrderFromDatabase(BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder)
	{
	}

	/// <summary>
	/// Adds an order built by the wizard and reloads it. Validation is skipped during the OK click,
	/// and quantity is written only when it differs. A product code still present afterwards means
	/// the add did not go through: the code is cleared and an error shown. Otherwise the new order
	/// is found by the last add key and loaded in find mode, with App.AutoClickMessageBoxButton set
	/// to "1" during the reload and its previous value restored.
	/// </summary>
	public void SaveNewProdOrderValidateAndReload(string itemCode, decimal quantity, DateTime date,
		BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreesObjectRow bom,
		BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTrees_LinesObjectList bomExpandedLines)
	{
		using (new BXPerformanceBottleneckDetector("SaveNewProdOrderValidateAndReload: " + itemCode, 0.0))
		{
			try
			{
				mySkipValidationForCurrentAdd = true;
				this.SetFieldValue(UID_DueDate, BxCoreUtility.DateToString(date));
				if (BxCoreUtility.DecimalParse(this.GetFieldValue(UID_PlannedQuantity)) != quantity)
				{
					this.SetFieldValue(UID_PlannedQuantity, BxCoreUtility.DecimalToString(quantity));
				}
				this.ClickOKButton();
			}
			finally
			{
				mySkipValidationForCurrentAdd = false;
			}
			if (!BxCoreUtility.IsEmpty(GetProductCode()))
			{
				ClearProductCodeBecauseWizardAbort();
				App.MessageBox(BxPPSLocalization.L.CannotAddProductionOrderPleaseCorrectTheRe);
				return;
			}
			this.Select();
			string previousAutoClick = App.AutoClickMessageBoxButton;
			try
			{
				App.AutoClickMessageBoxButton = "1";
				this.FormMode = BxFormMode.FindMode;
				if (this.FormMode == BxFormMode.FindMode)
				{
					BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow pordo =
						App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(App.DBConnectionParams, myLastAddEventObjectKey);
					SetProductionOrderDocNumAndDueDate(pordo.DocumentNumberSBO, pordo.DueDateSBO);
					myProductCode = itemCode;
					this.ClickOKButton();
					this.RedrawScreen();
				}
				else
				{
					throw new Exception(BxPPSLocalization.L.FormCannotBeSwitchedIntoFINDMode);
				}
			}
			finally
			{
				App.AutoClickMessageBoxButton = previousAutoClick;
			}
		}
	}

	/// <summary>
	/// Runs allocation inline, or on a new thread when configured, then compares purchase orders
	/// linked to outsourced operations with the order. A due date difference is reported only while
	/// the outsourced quantity is not yet completed: planned 10 with in-house ratio 0.4 leaves 6,
	/// so 5 completed warns and 6 does not. A quantity difference is always reported. All findings
	/// go into one message box.
	/// </summary>
	protected virtual void DoAllocation()
	{
		BxPPSDataSets.BxPPSDataSet.PurchaseOrderLineExtensionDataTable _pOfssLines;
		if(App.ServiceManager.ConfigService.ProdOrderRunAllocationInSeparateThread)
		{
			AllocationLongTimeThreadRunner runner=new AllocationLongTimeThreadRunner(this);
			Thread thread=new Thread(new ThreadStart(runner.Work));
			thread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
			thread.Start();
		}
		else
		{
			DoAllocation_Part1();
			DoAllocation_Part2();
		}

		//Warn if an outsourced operation's due date or quantity differs from its purchase order
		_pOfssLines=
			App.BLLModulesManager.GetBLLModule().PurchaseOrderLineExtensionsGetByProductionOrderDocEntry(App.DBConnectionParams,myDocEntryLastAllocation);
		if(_pOfssLines.Count > 0)
		{
			string msg="";
			foreach (BxPPSDataSets.BxPPSDataSet.PurchaseOrderLineExtensionRow extension in _pOfssLines)
			{
				BxPPSDataSets.BxPPSDataSet.PurchaseOrdersRow po=App.BLLModulesManager.GetBLLModule().PurchaseOrderGetByDocEntry(
					App.DBConnectionParams,extension.PurchaseOrderDocEntry);
				BxPPSDataSets.BxPPSDataSet.PurchaseOrders_LinesRow poline= App.BLLModulesManager.GetBLLModule().PurchaseOrderLineGetByDocEntryAndItemCode(
					App.DBConnectionParams,po.DocEntrySBO,extension.OperationCode);
				BxPPSDataSets.BxPPSDataSet.ProductionOrders_LinesRow pordln=App.BLLModulesManager.GetBLLModule().ProdOrderLineGetByObjEntry(
					App.DBConnectionParams,extension.ProductionOrderOperationLineID);
				if(po.DocDueDateSBO!=pordln.DueDate)
				{
					bool warnOK=true;
					if(!string.IsNullOrEmpty(pordln.BxID))
					{
						BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow pordop=
							App.BLLModulesManager.GetBLLModule().ProdOrderOperationGetByCode(
							App.DBConnectionParams,pordln.BxID);
						if(pordop != null)
							warnOK = pordop.CompletedQuantity < (pordop.PlannedQuantity * (1 - pordop.InHouseRatio));
					}
					if(warnOK)
						msg += BxPPSLocalization.L.DueDateOfTheOutsourcedOperationInLineIsFormat(
							pordln.ItemNoSBO,
							pordln.VisualOrderSBO+1,
							po.DocNumSBO) + "\r\n";
				}
				if(poline.QuantitySBO != extension.QuantityOnOrder)
					msg += BxPPSLocalization.L.PurchaseOrderLineQuantityIsDifferentFromTh2Format(
						extension.QuantityOnOrder,
						extension.OperationCode,
						pordln.VisualOrderSBO+1,
						po.DocNumSBO,
						poline.QuantitySBO,
						poline.ItemCodeSBO) + "\r\n";
			}
			if(msg.Length > 0)
				App.MessageBox(msg);
		}
	}

	/// <summary>
	/// Allocates myDocEntryBeingAddedOrUpdated with logging and the force flag, and throws if the
	/// order cannot be read afterwards. Records it as the last allocated order, reads it with its
	/// lines for the delayed validation, and keeps its product code for DoAllocation_Part2.
	/// </summary>
	public virtual void DoAllocation_Part1()
	{
		ServiceManager.OpenBxPPSBSProductionOrder().DoAllocationForDocEntry(myDocEntryBeingAddedOrUpdated, App, true, ref myLastMRPRunLogData, false, myForceReallocation);
		
		BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow temp = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(App.DBConnectionParams, myDocEntryBeingAddedOrUpdated);
		if (temp == null) throw new Exception("Cannot read Production Order for DocEntry=" + myDocEntryBeingAddedOrUpdated);
		this.myDocEntryLastAllocation = myDocEntryBeingAddedOrUpdated;

		BxPPSDataSets.BxPPSDataSet.ProductionOrdersRow pProdOrder = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntryWithProdOrderLines(App.DBConnectionParams, myDocEntryBeingAddedOrUpdated);
		BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow pProdOrderObj = null;
		if (pProdOrder != null)
		{
			pProdOrderObj = new BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow();
			pProdOrderObj.LoadFromDataRowWithAllProperties(pProdOrder);
		}

		if (DelayedProdOrderValidationWaiting)
		{
			ValidateProdOrderFromDatabase(pProdOrderObj);
			DelayedProdOrderValidationWaiting = false;
		}
		myTmpProductCode = pProdOrderObj.ItemNoSBO;
	}

	/// <summary>
	/// Read by DoAllocation_Part2 to choose the finish message.
	/// </summary>
	protected bool myTmpDoPartialAllocation = false;
	protected string myTmpProductCode = null;
	protected string myTmpLastClosedOperationID = null;

	/// <summary>
	/// Unless the allocation came from closing the form, reloads the order in find mode; the reload
	/// is skipped only in add mode with reloading disabled. On that reload path it optionally
	/// minimizes and maximizes the form to reset its scroll state, resets the force flag and shows
	/// date warnings. The finish text is shown in every case.
	/// </summary>
	public virtual void DoAllocation_Part2()
	{
		string prodCode = myTmpProductCode;
		if (!this.myIsAllocationTriggeredByFormClose)
		{
			if (this.FormMode != BxFormMode.AddMode || !App.ServiceManager.ConfigService.DontReloadProductionOrderAfterAddOrUpdate)
			{
				try
				{
					this.Freeze();
					this.FormMode = BxFormMode.FindMode;
					if (this.FormMode == BxFormMode.FindMode)
					{
						BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow pordo =
							this.App.BLLModulesManager.GetProdOrderBLLModule().
								ProdOrderGetByDocEntry(this.App.DBConnectionParams,
								                           myDocEntryBeingAddedOrUpdated);

						SetProductionOrderDocNumAndDueDate(pordo.DocumentNumberSBO, pordo.DueDateSBO);

						myProductCode = prodCode;
						this.ClickOKButton();
						this.RedrawScreen();
						if(App.ServiceManager.ConfigService.ResetShrinkedProdOrderScrollBarState)
						{
							// Only when the form is not already minimized, so the state change
							// makes the full round trip.
							if(SBOForm.State != BoFormStateEnum.fs_Minimized)
							{
								this.SBOForm.State = BoFormStateEnum.fs_Minimized;
								this.SBOForm.State = BoFormStateEnum.fs_Maximized;
							}
						}
					}
					else
					{
						throw new Exception(BxPPSLocalization.L.FormCannotBeSwitchedIntoFINDMode);
					}
				}
				finally
				{
					this.UnFreeze();
					myForceReallocation=false;
				}
				CheckProdOrderDatesAfterAllocation();
			}
		}
		
		if(myTmpDoPartialAllocation)
			this.App.ShowGreenText(BxPPSLocalization.L.MRPPartialReallocationAfterOperationForProductionOrderFinishedFormat(myTmpLastClosedOperationID));
		else
			this.App.ShowGreenText(BxPPSLocalization.L.MRPAllocationForProductionOrderFinished);
	}

	#region Set FormMod=FindMode for allocated Production Orders
	/// <summary>
	/// An update without an OK press is treated as coming from closing the form. Before it, the
	/// State UDF is set and the matrix writes its data; the update is vetoed only if that
	/// preparation fails. After it, the post-save work runs.
	/// </summary>
	public override void FormDataEvent_Update(BxBusinessObjectInfo eventData, BxBubbleEvent bubbleEvent)
	{
		base.FormDataEvent_Update(eventData, bubbleEvent);
		
		if (this.App.IsNotProductionBaseAndPPSAddOnAlsoRunning) return;

		if (!this.myIsOkButtonPressed && bubbleEvent.Value)
		{
			this.myIsAllocationTriggeredByFormClose = true;
			if (eventData.BeforeAction)
			{
				if (!AboutToAddOrUpdate())
				{
					bubbleEvent.Value = false;
					return;
				}
				bool componentsSelected = IsComponentsFolderSelected();
				if (!componentsSelected)
					SelectComponentsOrSummaryFolder(true);
				myProductionOrderMtx.AboutToAddOrUpdateProdOrder(true);
				if (!componentsSelected)
					SelectComponentsOrSummaryFolder(false);
			}
			if (!eventData.BeforeAction)
				DoUpdateProdOrder();
		}
	}
	#endregion

	/// <summary>
	/// Clears the product code when the wizard is aborted or its add failed.
	/// </summary>
	internal void ClearProductCodeBecauseWizardAbort()
	{
		SetProductCode("");
	}

	/// <summary>
	/// Public pass-throughs to the base implementations. Each open in this class is paired with a
	/// restore that uses the values the open returned.
	/// </summary>
	public void OpenUDFFormAllCategories(out bool wasOpened, out string oldCategory)
	{
		base.OpenUDFFormAllCategories(out wasOpened, out oldCategory);
	}

	public void RestoreUDFFormState(bool wasOpened, string oldCategory)
	{
		base.RestoreUDFFormState(wasOpened, oldCategory);
	}
}
}
