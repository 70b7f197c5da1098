/*
 * Shows one production order operation row in a dialog, lets the user edit it, and writes the
 * screen values back into that same row object on Update. The constructor passes the row, the
 * opening matrix (or null) and the matrix row to PreInitialize as a positional array.
 * InitializeComponent builds the widgets and tab folders, OnLoadCompleted adjusts tabs and menus,
 * and AfterLoadCompleted enables the outsourcing folder and calls LoadFormData to fill the widgets
 * from the row. On Update, ValidateFormData runs first and SaveFormData only runs if validation
 * passes; on close after an update, the job time is converted and handed back to the matrix's
 * container form. Outsourcing handlers keep in-house and supplier quantities and ratios consistent
 * with the planned quantity, and they throw when no matrix client is set.
 */
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using BxLibCore;
using BxLib;
using System.Data;
using ValmeTor.BusinessServiceFramework;
using ValmeTor.UISupport;
using BxPPSDataSets;
using BxPPSBLLModules;
using static BxPPSDataSets.DataObjects.BxPPSDataObjectSet;
using BxPPSBOImplementations;
using System.Drawing.Design;
using BxLibCore.UtilityClasses;
using Edit = SAPbouiCOM.EditText;
using Static = SAPbouiCOM.StaticText;
using Folder = SAPbouiCOM.Folder;
using DataTable = SAPbouiCOM.DataTable;
using CheckBox = SAPbouiCOM.CheckBox;
using Grid = SAPbouiCOM.Grid;
using SAPbouiCOM;
using System.Diagnostics;
using BxPPSDALInterfaces;
using ValmeTor.BxPPSForms;
using BxPPSLocalization;
using DataColumn = System.Data.DataColumn;

namespace ValmeTor.BxPPSForms
{
    /// <summary>
    /// Detail form for a single production order operation. It also acts as a choose-from-list
    /// client, so it can supply where clauses for the feature and preferred-resource lookups in the
    /// resource requirements folder. Most state lives in the shared operation row myProdOrderOp,
    /// which every load, validate and save step reads or writes.
    /// </summary>
    public class Frm_ProdOrderOperationDetails : BxPPSFormDA, BxIChooseFromListClient
    {

        /// <summary>
        /// The resource requirements folder is asked first, but only for its own feature field. A
        /// null result means the folder adds no filter, and the base form's clause is used. Every
        /// other field goes straight to the base implementation.
        /// </summary>
        public override string WorkCenterFeatureGetWhereClauseForCFL(string editTextUID)
        {
            if (editTextUID == mySubFolderResourceRequirements.Feature.DataEntryItemUniqueID)
            {
                string result = mySubFolderResourceRequirements.WorkCenterFeatureGetWhereClauseForCFL(editTextUID);
                if (result != null) return result;
            }
            return base.WorkCenterFeatureGetWhereClauseForCFL(editTextUID);
        }

        /// <summary>
        /// UID of the cost amount folder pane. The pane is created in InitializeComponent only when
        /// MaCC is enabled for production orders, so every use of it checks the same setting.
        /// </summary>
        public const string UID_COSTAMOUNTPANE = "BXPPTOCAP";

        /// <summary>
        /// Master data item whose item code equals the operation code, loaded in PreInitialize. Its
        /// PurchaseItemSBO flag decides whether the operation can be outsourced. Its inventory UoM
        /// is the target unit for the job time sent back to the matrix on close. Close sets it to
        /// null.
        /// </summary>
        protected BxPPSDataSets.BxPPSDataSet.ItemsRow myItem;

        /// <summary>
        /// Set at the start of PreInitialize. The constructor prints the elapsed milliseconds to
        /// debug output once the SBO form exists.
        /// </summary>
        private DateTime myBenchMarkTimer;

        public const string FORM_TYPE_CODE = "BXPPSPOOp";

        /// <summary>
        /// Matrix that opened this form, or null when the form was opened from a code or a row
        /// alone. When null, the outsourcing change handlers throw, and FormEvent_FormClose writes
        /// nothing back.
        /// </summary>
        protected SBOMtx_ProductionOrder myClient;

        /// <summary>
        /// Row of myClient that this operation belongs to. It is read from the instance parameters
        /// only when a client is given, so it stays 0 otherwise.
        /// </summary>
        protected int myClientRow;

        /// <summary>
        /// True only when myItem exists and is a purchase item; computed in OnLoadCompleted. It
        /// decides whether the outsourcing folder is enabled, loaded and saved, and whether the new
        /// PO/PQ buttons do anything.
        /// </summary>
        protected bool myIsOutsourcable;

        /// <summary>
        /// The operation row being edited. It is the object passed in through the instance
        /// parameters, and SaveFormData writes its values straight into it.
        /// </summary>
        protected BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow myProdOrderOp;

        #region Override methods from BxPPSFormDA and Form

        /// <summary>
        /// Same pattern as the feature lookup, but for the preferred resource field. A non-null
        /// folder clause wins; otherwise the base clause applies.
        /// </summary>
        public override string WorkCenterGetWhereClauseForCFL(string editTextUID)
        {
            if (editTextUID == mySubFolderResourceRequirements.PreferredResource.DataEntryItemUniqueID)
            {
                string result = mySubFolderResourceRequirements.WorkCenterGetWhereClauseForCFL(editTextUID);
                if (result != null) return result;
            }
            return base.WorkCenterGetWhereClauseForCFL(editTextUID);
        }

        #region Initialization and loading methods

        /// <summary>
        /// Runs once the form is loaded. It derives myIsOutsourcable from the item, adjusts tab
        /// widths and menus for code-built layouts, pushes the outsourcable flag into the
        /// outsourcing grid, and selects the resource requirements tab so it is the one shown
        /// first.
        /// </summary>
        protected override void OnLoadCompleted()
        {
            base.OnLoadCompleted();
            // A missing item counts as not outsourcable, the same as a non-purchase item.
            if (myItem != null && myItem.PurchaseItemSBO)
                myIsOutsourcable = true;
            else
                myIsOutsourcable = false;
            // Tabs are resized and menus switched off only when the form was built in code rather
            // than loaded from an SRF layout.
            if (!base.LoadedFromSRF)
            {
                // Each tab is widened by 20 units. The MaCC and parameter tabs are only touched
                // under the same settings that create them in InitializeComponent, because
                // otherwise their fields are null.
                int width = 20;
                Item item = mySubFolderResourceRequirements.FolderItem;
                item.Width = item.Width + width;
                item = mySubFolderOutsourcing.FolderItem;
                item.Width = item.Width + width;
                item = mySubFolderPDC.FolderItem;
                item.Width = item.Width + width;
                item = mySubFolderDates.FolderItem;
                item.Width = item.Width + width;
                item = mySubFolderRemarks.FolderItem;
                item.Width = item.Width + width;
                if (ValmeTor.ModuleSettings.MaCCEnabledForProductionOrder) 
                {
                    item = myCostAmountPane.FolderItem;
                    item.Width = item.Width + width;
                }
                if (App.ServiceManager.ConfigService.UseOperationParamsForPDC)
                {
                    item = mySubFolderParams.FolderItem;
                    item.Width = item.Width + width;
                }

                // The form edits only the single operation it was opened with, so adding, finding,
                // navigating and adding or deleting matrix rows are all disabled.
                EnableAddModeMenu = false;
                EnableNavigationButtons = false;
                EnableFindModeMenu = false;
                EnableMatrixDeleteRowMenu = false;
                EnableMatrixAddRowMenu = false;
            }
            // The outsourcing grid is told whether the operation may be outsourced at all. This
            // happens before AfterLoadCompleted enables or disables the folder.
            if (mySubFolderOutsourcing != null)
            {
                mySubFolderOutsourcing.GridOutsourcing.IsOutsourced = myIsOutsourcable;
            }
            mySubFolderResourceRequirements.Folder.Select();
        }

        /// <summary>
        /// After the base close, the item reference is dropped and a full garbage collection is
        /// forced.
        /// </summary>
        public override void Close()
        {
            base.Close();
            myItem = null;
            GC.Collect();
        }


        /// <summary>
        /// Unpacks the positional instance parameters built by the third constructor: index 0 is
        /// the operation row, index 1 is the matrix or null, and index 2 is the matrix row. It then
        /// loads the related data before handing control to the base PreInitialize.
        /// </summary>
        protected override void PreInitialize(object instanceParam)
        {
            // Starts the timer that the constructor reports once the SBO form exists.
            myBenchMarkTimer = App.GetDateTimeNow();

            // The cast and index order must match the constructor's new Object[] { prodOrderOp,
            // client, row }.
            object[] iP = (object[])instanceParam;
            myProdOrderOp = (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow)iP[0];
            myClient = (SBOMtx_ProductionOrder)iP[1];
            if (myClient != null)
            {
                // The row index is only meaningful together with a matrix; without one it is not
                // read and stays 0.
                myClientRow = (int)iP[2];
            }
            else
            {
                // Without a matrix, the SBO line number is looked up from the production order
                // line that matches the operation's code and stored in the row's transient field.
                // AfterLoadCompleted makes the same lookup again to build the form title.
                BxPPSDataSets.BxPPSDataSet.ProductionOrders_LinesRow prdOrdLine = App.BLLModulesManager.GetProdOrderBLLModule().
                    ProdOrderLineGetByObjEntry(App.DBConnectionParams, myProdOrderOp.Code);
                myProdOrderOp.ProductionOrderDocLineTrans = prdOrdLine.LineNumberSBO;
            }
            // May return null; OnLoadCompleted and FormEvent_FormClose both handle a null item.
            myItem = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, myProdOrderOp.OperationCode);

            // Makes sure the row carries its resource requirements and suppliers before the
            // folders read them in LoadFormData.
            App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationLoadResReqAndSuppliersIfMissing(App.DBConnectionParams, myProdOrderOp);

            // Base initialization runs last, after all fields used by later steps have been set.
            base.PreInitialize(instanceParam);
        }


        public SBOMtx_ProductionOrder Client
        {
            get { return myClient; }
        }
        public int ClientRow
        {
            get { return myClientRow; }
        }
        public bool IsOutsourcable
        {
            get { return myIsOutsourcable; }
        }
        /// <summary>
        /// Operation row code. SaveFormData stamps it onto every supplier row so each one points
        /// back to this operation.
        /// </summary>
        public string ObjEntry
        {
            get { return ProdOrderOperation.Code; }
        }
        public string OperationCode
        {
            get { return ProdOrderOperation.OperationCode; }
        }
        /// <summary>
        /// Reads the planned quantity from the row, not the screen. All in-house and supplier ratio
        /// calculations divide by or multiply with this value.
        /// </summary>
        public decimal PlannedQuantity
        {
            get { return myProdOrderOp.PlannedQuantity; }
        }
        public decimal TimeBase
        {
            get { return myProdOrderOp.TimeBase; }
        }
        public BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow ProdOrderOperation
        {
            get { return myProdOrderOp; }
        }

        /// <summary>
        /// Opens a form in edit mode with the specified production order operation
        /// </summary>
        public Frm_ProdOrderOperationDetails(ValmeTor app, string prodOrderOperationCodeToOpen)
            : this(app, app.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationGetByCode 
                (app.DBConnectionParams,prodOrderOperationCodeToOpen,true, true))
        { }

        /// <summary>
        /// Opens a form in edit mode with the specified production order operation
        /// </summary>
        public Frm_ProdOrderOperationDetails(ValmeTor app, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow prodOrderOpToOpen)
            : this(app, (SBOMtx_ProductionOrder)null, prodOrderOpToOpen, 0)
        { }

        /// <summary>
        /// Time fields whose unit caption follows the operation time UoM. AddLabelItemWithUnit
        /// fills this list, and LoadFormData sets every caption from the row.
        /// </summary>
        protected List<BxLabeledItem> myTimeUnitLabeledItems = new List<BxLabeledItem>();

        /// <summary>
        /// Re-entry guard for ItemEvent_Click. While it simulates a click on an outsourcing grid
        /// cell, the click event that this raises is not simulated again.
        /// </summary>
        private bool myInRowSelectionClick = false;

        /// <summary>
        /// Set in the before-action of every Update press, even when validation fails.
        /// FormEvent_FormClose writes back to the matrix only when this flag is true.
        /// </summary>
        protected bool myWasUpdatedBefore = false;

        /// <summary>
        /// Main constructor. It packs the row, the matrix and the matrix row into the array that
        /// PreInitialize unpacks by position, and opens a fixed-border 800 by 530 form centred on
        /// its parent.
        /// </summary>
        public Frm_ProdOrderOperationDetails(ValmeTor app, SBOMtx_ProductionOrder client,
            BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow prodOrderOp, int row)
            : base((BxApplication)app, BxFormBorderStyle.FixedSingle, FORM_TYPE_CODE,
            L.ProductionOrderOperationDetails, 800, 530, BxFormStartPosition.CenterParent, null, new Object[] { prodOrderOp, client, row })
        {
            // The benchmark is printed only once the SBO form has actually been created.
            if (SBOForm != null)
            {
                System.Diagnostics.Debug.WriteLine("FormBenchmarkTime= " + (App.GetDateTimeNow() - myBenchMarkTimer).TotalMilliseconds + " ms");
            }

            // When opened from a matrix, its container form is made visible again.
            if (Client != null && Client.ContainerForm != null)
                Client.ContainerForm.SBOForm.Visible = true;
        }

        /// <summary>
        /// Cache for IsProdOrderReleased: null until the first read, and only assigned inside that
        /// getter.
        /// </summary>
        private bool? myIsProdOrderReleased;
        /// <summary>
        /// Queries the production order once, by doc entry, on first use and caches whether its SBO
        /// status is Released. An empty doc entry caches false. The cache is never cleared, so a
        /// status change made while the form is open is not picked up.
        /// </summary>
        protected bool IsProdOrderReleased
        {
            get
            {
                if (!myIsProdOrderReleased.HasValue)
                {
                    if (!BxCoreUtility.IsEmpty(myProdOrderOp.ProductionOrderDocEntry))
                    {
                        myIsProdOrderReleased = App.BusinessTransactions.ProductionOrder_GetByDocEntry(App.DBConnectionParams, myProdOrderOp.ProductionOrderDocEntry).
                            ProductionOrderStatusSBO == BxPPSDataSets.BxPPSDataSet.VVProductionOrderStatusEnum.Released;
                    }
                    else
                        myIsProdOrderReleased = false;
                }
                // After the block above, HasValue is always true, so this returns the cached
                // status.
                return myIsProdOrderReleased.HasValue && myIsProdOrderReleased.Value;
            }
        }

        /// <summary>
        /// Fields that are set to readonly if prod order op not editable
        /// </summary>
        protected void EnableFieldsForReadOnlyMode()
        {

            // Freezing stops redraws while many item attributes change; UnFreeze at the end of the
            // method undoes it.
            Freeze();
            // For a non-editable operation, everything is first made read-only, and then the
            // listed buttons, items, link buttons and grids are made editable again one by one.
            // The later calls override the blanket call, so their order matters.
            if (!myProdOrderOp.IsEditableTrans) // except remarks
            {
                SetAllItemsEditable(BoAutoFormMode.afm_All, false);//set everything to readonly inc matrix
                // Each call like this one puts a single item back into the editable state after
                // the blanket read-only call above.
                this.SBOFormItems.Item(OKButtonID).SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                this.SBOFormItems.Item(CancelButtonID).SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                this.SBOFormItems.Item(UID_BTALLOCATIONS).SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                this.SBOFormItems.Item("BXPPSRsRq").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                this.SBOFormItems.Item("BXPPSOutsr").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                this.SBOFormItems.Item("BXFDROPPDC").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                this.SBOFormItems.Item("BXPPSOpRms").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                this.SBOFormItems.Item("BXFDROPDAT").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                this.SBOFormItems.Item("BXPPSNPO").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                this.SBOFormItems.Item("BXPPSNPQ").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                // The parameters item exists only when operation parameters are used for PDC, so
                // it is only touched under that setting.
                if (App.ServiceManager.ConfigService.UseOperationParamsForPDC)
                    this.SBOFormItems.Item("BXPPSPara").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                // Remarks fields are reopened after the read-only pass so the user can still edit
                // them.
                mySubFolderRemarks.SetAllItemsEditable(BoAutoFormMode.afm_All, true);

                // The cost pane and grid exist only with MaCC enabled, so they are touched only
                // under the same setting.
                if (ValmeTor.ModuleSettings.MaCCEnabledForProductionOrder)
                {
                    this.SBOFormItems.Item(myCostAmountPane.UniqueID).SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                    this.SBOFormItems.Item(myCostAmountGrid.UniqueID).SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                }
                this.SBOFormItems.Item(mySubFolderOutsourcing.GridOutsourcing.UniqueID).SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                // The PDC time UoM combo has to stay selectable even when the operation is
                // read-only.
                this.SBOFormItems.Item(mySubFolderPDC.TimeUoMItem.DataEntryItemUniqueID).SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);//need to be set editable
                this.SBOFormItems.Item(mySubFolderResourceRequirements.Feature.LinkedButtonUniqueID).SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                this.SBOFormItems.Item(mySubFolderResourceRequirements.PreferredResource.LinkedButtonUniqueID).SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                mySubFolderOutsourcing.GridOutsourcing.SetReadOnlyMode(true, IsProdOrderReleased);//Leave editable data in outsourcing grid
                if (App.ServiceManager.ConfigService.UseOperationParamsForPDC)
                {
                    // For a read-only operation, the parameters grid is editable only when the
                    // configuration allows editing operations that have bookings.
                    mySubFolderParams.ParametersGrid.Editable =  App.ServiceManager.ConfigService.ProductionOrderOperationEditableIfHasBookings;//restore auto manage
                }
            }
            else
            {
                // For an editable operation, the Allocations button is hidden unless the
                // production order is released.
                if (!IsProdOrderReleased)
                    this.SBOFormItems.Item(UID_BTALLOCATIONS).Visible = false;
                mySubFolderOutsourcing.GridOutsourcing.SetReadOnlyMode(false, IsProdOrderReleased);
                if (App.ServiceManager.ConfigService.UseOperationParamsForPDC)
                {
                    // Editable when the order is not released, or when the configuration allows
                    // editing despite bookings. For example, a released order with that setting
                    // off gives a read-only parameters grid.
                    mySubFolderParams.ParametersGrid.Editable = (!IsProdOrderReleased || App.ServiceManager.ConfigService.ProductionOrderOperationEditableIfHasBookings);//restore auto manage
                }
            }
            UnFreeze();
        }

        /// <summary>
        /// Adds a labeled field 140 units wide for a time column and records it in
        /// myTimeUnitLabeledItems, so its unit caption later follows the operation time UoM. The
        /// six time fields of the operation use it.
        /// </summary>
        protected BxLabeledItem AddLabelItemWithUnit(BxItemBox box, DataColumn col)
        {
            BxLabeledItem result =
             box.AddLabeledItemForDataTableColumn(col, 140, BxLinkedObject.None);
            myTimeUnitLabeledItems.Add(result);
            return result;
        }

        /// <summary>
        /// Create widgets and arrange them on form - NONE of this should fail even if the form
        /// is not initialized completely. Put data validation and loading in other functions
        /// </summary>
        public override void InitializeComponent()
        {
            //box for myOperationCodeItem and operation name
            BxItemBox box = new BxItemBox(App, this, new BxLayoutConditions(1, true, 5, false));
            myCodeItem = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.CodeColumn);
            myCodeItem.Enable = false;
            if (!App.IsSystemInformationMenuChecked)
                myCodeItem.Visible = false;

            myOperationCodeItem = box.AddLabeledItemForDataTableColumn(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrderOperation.OperationCodeColumn);
            myOperationCodeItem.Enable = false;
            myOperationNameItem = box.AddLabeledItemForDataTableColumn(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrderOperation.OperationNameColumn);
            myOperationNameItem.Enable = false;

            myBeforeTimeItem = AddLabelItemWithUnit(box, BxPPSDataSet.Me.ProductionOrderOperation.BeforeTimeConvertedTransColumn);
            mySafetyTimeItem = AddLabelItemWithUnit(box, BxPPSDataSet.Me.ProductionOrderOperation.SafetyTimeConvertedTransColumn);
            mySetupTimeItem = AddLabelItemWithUnit(box, BxPPSDataSet.Me.ProductionOrderOperation.SetupTimeConvertedTransColumn);
            myJobTimeItem = AddLabelItemWithUnit(box, BxPPSDataSet.Me.ProductionOrderOperation.JobTimeConvertedTransColumn);
            myTeardownTimeItem = AddLabelItemWithUnit(box, BxPPSDataSet.Me.ProductionOrderOperation.TeardownTimeConvertedTransColumn);
            myAfterTimeItem = AddLabelItemWithUnit(box, BxPPSDataSet.Me.ProductionOrderOperation.AfterTimeConvertedTransColumn);
            myTimeBaseItem = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.TimeBaseColumn);
            myPlannedQuantityItem = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.PlannedQuantityColumn); myPlannedQuantityItem.Enable = false;
            myCompletedQuantityItem = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.CompletedQuantityColumn); myCompletedQuantityItem.Enable = false;
            myRejectedQuantityItem = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.RejectedQuantityColumn); myRejectedQuantityItem.Enable = false;

            box = new BxItemBox(App, this, new BxLayoutConditions(1, false, 5, false));

            myOperationBreakItem = box.AddLabeledComboBox(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrderOperation.OperationBreakColumn, false),
                BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ProductionOrderOperation.OperationBreakColumn), 0);
            if (!base.LoadedFromSRF)
            {
                myOperationBreakItem.ComboBox.ValidValues.Add(BxPPSDataSet.VVOperationBreakType.ToInt(BxPPSDataSet.VVOperationBreakTypeEnum.None).ToString(), BxPPSDataSet.VVOperationBreakType.Me.DescriptionOf(BxPPSDataSet.VVOperationBreakTypeEnum.None));
                myOperationBreakItem.ComboBox.ValidValues.Add(BxPPSDataSet.VVOperationBreakType.ToInt(BxPPSDataSet.VVOperationBreakTypeEnum.AfterJobDay).ToString(), BxPPSDataSet.VVOperationBreakType.Me.DescriptionOf(BxPPSDataSet.VVOperationBreakTypeEnum.AfterJobDay));
                myOperationBreakItem.ComboBox.ValidValues.Add(BxPPSDataSet.VVOperationBreakType.ToInt(BxPPSDataSet.VVOperationBreakTypeEnum.AfterShift).ToString(), BxPPSDataSet.VVOperationBreakType.Me.DescriptionOf(BxPPSDataSet.VVOperationBreakTypeEnum.AfterShift));
                myOperationBreakItem.ComboBox.ValidValues.Add(BxPPSDataSet.VVOperationBreakType.ToInt(BxPPSDataSet.VVOperationBreakTypeEnum.AfterTimePeriod).ToString(), BxPPSDataSet.VVOperationBreakType.Me.DescriptionOf(BxPPSDataSet.VVOperationBreakTypeEnum.AfterTimePeriod));
                myOperationBreakItem.ComboBox.ValidValues.Add(BxPPSDataSet.VVOperationBreakType.ToInt(BxPPSDataSet.VVOperationBreakTypeEnum.DevisalViaRework).ToString(), BxPPSDataSet.VVOperationBreakType.Me.DescriptionOf(BxPPSDataSet.VVOperationBreakTypeEnum.DevisalViaRework));
                myOperationBreakItem.ComboBox.ValidValues.Add(BxPPSDataSet.VVOperationBreakType.ToInt(BxPPSDataSet.VVOperationBreakTypeEnum.AfterJobDayCompletion).ToString(), BxPPSDataSet.VVOperationBreakType.Me.DescriptionOf(BxPPSDataSet.VVOperationBreakTypeEnum.AfterJobDayCompletion));
            }

            myOperationTimeUoMItem = box.AddLabeledComboBox(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrderOperation.OperationTimeUoMColumn,false),
                BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ProductionOrderOperation.OperationTimeUoMColumn), 0);

            if (!base.LoadedFromSRF)
            {
                foreach (BxPPSDataSets.BxPPSDataSet.TimeUnitsRow row in App.BLLModulesManager
                    .GetUnitConversionModule().TimeUnits)
                {
                    myOperationTimeUoMItem.ComboBox.ValidValues.Add(row.Code, row.Name);
                }
            }

            myIsParallelOperationItem = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.IsParallelOperationColumn);
            myIsOverlappingOperationItem = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.IsOverlappingOperationColumn);
            myMaxParallelOperationsItem = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.MaxParallelOperationsColumn);
            myOverlappingQuantityItem = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.OverlappingQuantityColumn);
            myAllocationWindowItem = new BxPPSTimeUoMComboEditText(App, box, BxPPSDataSet.Me.ProductionOrderOperation.AllocationWindowColumn, false,
                BxPPSDataSet.Me.ProductionOrderOperation.AllocationWindowUoMColumn);
            myMinJobQuantityItem = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.MinJobQuantityColumn);
            myMessageItem = box.AddLabeledExtEdit(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrderOperation.MessageColumn,false),
                BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ProductionOrderOperation.MessageColumn), 0, 3,
                BxLinkedObject.None,
                BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ProductionOrderOperation.MessageColumn), null, BxDataType.Alpha, 0x10000);

            myMessageItem.Enable = false;
            myIsPinnedItem = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.IsPinnedColumn);
            myPinnedStartDate = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.PinnedStartDateColumn);
            myPinnedStartTime = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.PinnedStartTimeColumn);

            myBxPPSFolderTabStrip = new BxTabStrip(App, this, new BxLayoutConditions(2, true, 5, false));
            mySubFolderResourceRequirements = App.ServiceManager.UIFactory.NewFdr_ProdOrderOpDetailsResReqNew(myBxPPSFolderTabStrip);
            mySubFolderDates = App.ServiceManager.UIFactory.NewFdr_ProdOrderOpDetailsDatesNew(myBxPPSFolderTabStrip);
            mySubFolderOutsourcing = App.ServiceManager.UIFactory.NewFdr_ProdOrderOpDetailsOutsourcingNew(myBxPPSFolderTabStrip);
            mySubFolderPDC = App.ServiceManager.UIFactory.NewFdr_ProdOrderOpDetailsPDCBookingsNew(myBxPPSFolderTabStrip);
            mySubFolderRemarks = App.ServiceManager.UIFactory.NewFdr_ProdOrderOpDetailsRemarksNew(myBxPPSFolderTabStrip);
           

            if (ValmeTor.ModuleSettings.MaCCEnabledForProductionOrder)
            {
                myCostAmountPane = new BxFolderPane(App, myBxPPSFolderTabStrip, L.MaCCCostAmounts, UID_COSTAMOUNTPANE, 1);
                myCostAmountGrid = App.ServiceManager.UIFactory.NewGrd_MaCCCostAmount(myCostAmountPane, new BxLayoutConditions(1, true, 5, false), 12);               
            }

            if (App.ServiceManager.ConfigService.UseOperationParamsForPDC) //Add parameter folder in the right position to avoid shiting our fixed id
            {
                mySubFolderParams = App.ServiceManager.UIFactory.NewFdr_ProdOrderOpDetailsParamNew(myBxPPSFolderTabStrip);
            }

            AddOKButton();
            AddCancelButton();
            AddButton(L.Allocations, UID_BTALLOCATIONS);

            base.InitializeComponent();
            EnableFormPreferencesForFirstMatrix = false;
        }

        #endregion
        /// <summary>
        /// Relabels the six time fields with a new unit and, when convertTimes is true, converts
        /// each displayed value from the old unit to the new one through the unit conversion
        /// module. The old unit is read from the safety time caption. If that caption is empty, for
        /// example because no data has been loaded yet, nothing happens.
        /// </summary>
        protected void OnOperationTimeUoMChanged(string newOperationTimeUoM, bool convertTimes)
        {
            // The safety time caption can stand in for all six fields, because LoadFormData and
            // this method always set the six captions together.
            string oldOperationTimeUoM = mySafetyTimeItem.ValueSelectorAsStaticText.Caption;
            if (BxCoreUtility.IsEmpty(oldOperationTimeUoM)) return;
            mySafetyTimeItem.ValueSelectorAsStaticText.Caption = newOperationTimeUoM;
            mySetupTimeItem.ValueSelectorAsStaticText.Caption = newOperationTimeUoM;
            myJobTimeItem.ValueSelectorAsStaticText.Caption = newOperationTimeUoM;
            myTeardownTimeItem.ValueSelectorAsStaticText.Caption = newOperationTimeUoM;
            myBeforeTimeItem.ValueSelectorAsStaticText.Caption = newOperationTimeUoM;
            myAfterTimeItem.ValueSelectorAsStaticText.Caption = newOperationTimeUoM;
            // Example: a setup time of 2 shown in an hour unit becomes 120 after switching to a
            // minute unit, if the module converts hours to minutes by 60. Every field goes through
            // the same ConvertFromTo call.
            if (convertTimes && !BxCoreUtility.IsEmpty(oldOperationTimeUoM))
            {
                mySafetyTimeItem.ValueAsDecimal = App.BLLModulesManager.GetUnitConversionModule()
                    .ConvertFromTo(mySafetyTimeItem.ValueAsDecimal, oldOperationTimeUoM, newOperationTimeUoM);

                mySetupTimeItem.ValueAsDecimal = App.BLLModulesManager.GetUnitConversionModule()
                    .ConvertFromTo(mySetupTimeItem.ValueAsDecimal, oldOperationTimeUoM, newOperationTimeUoM);

                myJobTimeItem.ValueAsDecimal = App.BLLModulesManager.GetUnitConversionModule()
                    .ConvertFromTo(myJobTimeItem.ValueAsDecimal, oldOperationTimeUoM, newOperationTimeUoM);

                myTeardownTimeItem.ValueAsDecimal = App.BLLModulesManager.GetUnitConversionModule()
                    .ConvertFromTo(myTeardownTimeItem.ValueAsDecimal, oldOperationTimeUoM, newOperationTimeUoM);

                myBeforeTimeItem.ValueAsDecimal = App.BLLModulesManager.GetUnitConversionModule()
                    .ConvertFromTo(myBeforeTimeItem.ValueAsDecimal, oldOperationTimeUoM, newOperationTimeUoM);

                myAfterTimeItem.ValueAsDecimal = App.BLLModulesManager.GetUnitConversionModule()
                    .ConvertFromTo(myAfterTimeItem.ValueAsDecimal, oldOperationTimeUoM, newOperationTimeUoM);
            }
        }

        /// <summary>
        /// Reacts after a combo selection. A change in the operation time UoM relabels and converts
        /// the times; a change in the PDC folder's time UoM is passed on to that folder.
        /// </summary>
        public override void ItemEvent_ComboSelect(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ComboSelect(eventData, bubbleEvent);
            if (!eventData.BeforeAction)
            {
                //UoM Of Operation Changed
                if (eventData.ItemUID == myOperationTimeUoMItem.DataEntryItem.UniqueID)
                {
                    // The selected value is the time unit code that InitializeComponent added as a
                    // valid value.
                    string newOperationTimeUoM = myOperationTimeUoMItem.ComboBox.Selected.Value;
                    OnOperationTimeUoMChanged(newOperationTimeUoM, true);
                }
                    //TimeUoM in PDC folder changed
                else if (eventData.ItemUID == mySubFolderPDC.TimeUoMItem.DataEntryItemUniqueID)
                {
                    mySubFolderPDC.OnTimeUoMChanged(mySubFolderPDC.TimeUoMItem.ComboBox.Selected.Value);
                }
            }
        }


        /// <summary>
        /// Runs after loading. It enables the outsourcing folder only for outsourcable operations,
        /// with its items enabled only when the row is outsourced. It then adjusts grid behaviour,
        /// extends the title with the document number and line, and finally fills the widgets
        /// through LoadFormData.
        /// </summary>
        protected override void AfterLoadCompleted()
        {
            base.AfterLoadCompleted();
            if (!myIsOutsourcable)
                mySubFolderOutsourcing.Disable();
            else
            {
                mySubFolderOutsourcing.Enable();
                if (!myProdOrderOp.IsOutsourced)
                    EnableItemsInFolderOutsourcing(false);
                else
                    EnableItemsInFolderOutsourcing(true);
            }

            // Editing the quantity to order does not change the form mode. The form can therefore
            // stay in Ok mode, which the new PO and new PQ buttons in ItemEvent_ItemPressed
            // require.
            mySubFolderOutsourcing.GridOutsourcing.QuantityToOrderColumn.Column.AffectsFormMode = false;

            // Form preferences are switched on for the PDC bookings grid only; InitializeComponent
            // switches them off for the first matrix.
            EnableFormPreferencesForMatrixID(mySubFolderPDC.PDCBookingsGrid.UniqueID, true);

            // Example title suffix: with document number 500 and SBO line number 3, the text
            // appended is " - [" + L.DocNum + ": 500, " + L.Line + "3]". The line number follows
            // L.Line directly, with no separator.
            if (!BxCoreUtility.IsEmpty(myProdOrderOp.Code))
            {
                BxPPSDataSets.BxPPSDataSet.ProductionOrders_LinesRow prdOrdLine = App.BLLModulesManager.GetProdOrderBLLModule().
                    ProdOrderLineGetByObjEntry(App.DBConnectionParams, myProdOrderOp.Code);

                if (prdOrdLine != null)
                {
                    SBOForm.Title = SBOForm.Title + " - [" + L.DocNum + ": " + myProdOrderOp.ProductionOrderDocNum.ToString() +
                            ", " + L.Line + prdOrdLine.LineNumberSBO.ToString() + "]";
                }
            }
          

            // Widgets are filled only when the SBO form exists.
            if (SBOForm != null) 
            {
                LoadFormData();
            }
        }

        /// <summary>
        /// Shows the values of the production order operation on the form
        /// </summary>
        protected virtual void LoadFormData()
        {
            // Every widget update runs inside try/finally, so the form is unfrozen even if one of
            // the load steps throws.
            try
            {
                // Fills the row's converted time fields in the operation's time unit, and these
                // are the values the six time widgets show. SaveFormData goes the other way and
                // writes the InSeconds fields.
                App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationCalculateConvertedTimeFields(App.DBConnectionParams, myProdOrderOp);
                Freeze();
                myCodeItem.ValueAsString = myProdOrderOp.Code;
                myOperationCodeItem.ValueAsString = myProdOrderOp.OperationCode;
                myOperationNameItem.ValueAsString = myProdOrderOp.OperationName;

                myBeforeTimeItem.ValueAsDecimal = myProdOrderOp.BeforeTimeConvertedTrans;
                mySafetyTimeItem.ValueAsDecimal = myProdOrderOp.SafetyTimeConvertedTrans;
                mySetupTimeItem.ValueAsDecimal = myProdOrderOp.SetupTimeConvertedTrans;
                myJobTimeItem.ValueAsDecimal = myProdOrderOp.JobTimeConvertedTrans;
                myTeardownTimeItem.ValueAsDecimal = myProdOrderOp.TeardownTimeConvertedTrans;
                myAfterTimeItem.ValueAsDecimal = myProdOrderOp.AfterTimeConvertedTrans;

                myTimeBaseItem.ValueAsDecimal = myProdOrderOp.TimeBase;
                myPlannedQuantityItem.ValueAsDecimal = myProdOrderOp.PlannedQuantity;
                myCompletedQuantityItem.ValueAsDecimal = myProdOrderOp.CompletedQuantity;
                myRejectedQuantityItem.ValueAsDecimal = myProdOrderOp.RejectedQuantity;

                // The dates folder reads its own fields directly from the row.
                mySubFolderDates.LoadData(myProdOrderOp);

                // The break type enum is turned into the same integer that InitializeComponent
                // used as the combo's valid value.
                myOperationBreakItem.ValueAsInt = BxPPSDataSet.VVOperationBreakType.ToInt(myProdOrderOp.OperationBreak);
                myOperationTimeUoMItem.ValueAsString = myProdOrderOp.OperationTimeUoM;

                myIsParallelOperationItem.ValueAsBool = myProdOrderOp.IsParallelOperation;
                myIsOverlappingOperationItem.ValueAsBool = myProdOrderOp.IsOverlappingOperation;
                myOverlappingQuantityItem.ValueAsDecimal = myProdOrderOp.OverlappingQuantity;
                // A null max parallel operations value is replaced by 0 on the row itself, so just
                // loading the form can change the row.
                if (BxCoreUtility.IsNullInt(myProdOrderOp.MaxParallelOperations))
                    myProdOrderOp.MaxParallelOperations = 0;
                myMaxParallelOperationsItem.ValueAsInt = myProdOrderOp.MaxParallelOperations;
                myAllocationWindowItem.Item.ValueAsDecimal = myProdOrderOp.AllocationWindow;
                // The allocation window unit is selected by its value, not by its index.
                myAllocationWindowItem.ComboBox.Select(myProdOrderOp.AllocationWindowUoM, BoSearchKey.psk_ByValue);
                myMinJobQuantityItem.ValueAsDecimal = myProdOrderOp.MinJobQuantity;
                myMessageItem.ValueAsString = myProdOrderOp.Message;

                myIsPinnedItem.ValueAsBool = myProdOrderOp.IsPinned;
                myPinnedStartDate.ValueAsDateTime = myProdOrderOp.PinnedStartDate;
                myPinnedStartTime.ValueAsTime = myProdOrderOp.PinnedStartTime;

                // Sets every time field caption to the row's unit. OnOperationTimeUoMChanged later
                // reads this caption as the old unit.
                foreach (BxLabeledItem item in myTimeUnitLabeledItems)
                    item.ValueSelectorAsStaticText.Caption = myProdOrderOp.OperationTimeUoM;

                mySubFolderResourceRequirements.LoadFromDataRow(myProdOrderOp);
                // The outsourcing folder is loaded only for outsourcable operations; otherwise it
                // keeps its defaults.
                if (myIsOutsourcable)
                    mySubFolderOutsourcing.LoadFromDataRow(myProdOrderOp);
                // Ok mode is set partway through loading, before the PDC, parameter and read-only
                // steps. It is checked and set again after the finally block.
                FormMode = BxFormMode.Ok;
                mySubFolderPDC.LoadFromDataRow(myProdOrderOp);

                mySubFolderRemarks.SetPictureAndText(myProdOrderOp.PictureName, myProdOrderOp.OperationDescription);

                BxPPSDataSet.MaCCCostAmountDataTable maccCostAmounts = BxPPSDataSet.Me.NewMaCCCostAmountDataTable();

                // The cost grid exists only with MaCC enabled.
                if (ValmeTor.ModuleSettings.MaCCEnabledForProductionOrder)
                    myCostAmountGrid.SetData(myProdOrderOp.CostAmounts);

                if (App.ServiceManager.ConfigService.UseOperationParamsForPDC)
                    mySubFolderParams.LoadFromDataRow(myProdOrderOp);

                // Editability is applied after all values are in place, based on the row's
                // IsEditableTrans and the release status.
                EnableFieldsForReadOnlyMode();

                //disable autofrommode for cfl fields
                SBOFormItems.Item("BXPPSRsRq").AffectsFormMode = false;
                // These items do not switch the form out of Ok mode when they are used.
                SBOFormItems.Item("BXPPSOutsr").AffectsFormMode = false;
                SBOFormItems.Item("BXFDROPPDC").AffectsFormMode = false;
                SBOFormItems.Item("BXPPSOpRms").AffectsFormMode = false;
            
                if (App.ServiceManager.ConfigService.UseOperationParamsForPDC)
                    SBOFormItems.Item("BXPPSPara").AffectsFormMode = false;
            }
            finally
            {
                UnFreeze();
            }
            //hack - sets editable fields to ok - changing mode makes everything writeable
            if (FormMode != BxFormMode.Ok)
                FormMode = BxFormMode.Ok;
        }

        /// <summary>
        /// Update dataRow with all values on screen
        /// </summary>
        protected virtual void SaveFormData(BxBubbleEvent bubbleEvent)
        {
            // A single unit conversion module is used for all six time conversions below.
            BxUnitConversionModule uom = App.BLLModulesManager.GetUnitConversionModule();

            myProdOrderOp.Code = myCodeItem.ValueAsString;
            myProdOrderOp.OperationCode = myOperationCodeItem.ValueAsString;
            myProdOrderOp.OperationName = myOperationNameItem.ValueAsString;
            // The unit is stored before the times, because each time is converted using the row's
            // OperationTimeUoM.
            myProdOrderOp.OperationTimeUoM = myOperationTimeUoMItem.ValueAsString;
            // Each displayed time is converted to the base unit and stored in the InSeconds
            // fields. Example: a job time of 1.5 in an hour unit is stored as 5400 when the base
            // is seconds.
            myProdOrderOp.BeforeTimeInSeconds = uom.ConvertToBaseTime(myBeforeTimeItem.ValueAsDecimal, myProdOrderOp.OperationTimeUoM);
            myProdOrderOp.SafetyTimeInSeconds = uom.ConvertToBaseTime(mySafetyTimeItem.ValueAsDecimal, myProdOrderOp.OperationTimeUoM);
            myProdOrderOp.SetupTimeInSeconds = uom.ConvertToBaseTime(mySetupTimeItem.ValueAsDecimal, myProdOrderOp.OperationTimeUoM);
            myProdOrderOp.JobTimeInSeconds = uom.ConvertToBaseTime(myJobTimeItem.ValueAsDecimal, myProdOrderOp.OperationTimeUoM);
            myProdOrderOp.TeardownTimeInSeconds = uom.ConvertToBaseTime(myTeardownTimeItem.ValueAsDecimal, myProdOrderOp.OperationTimeUoM);
            myProdOrderOp.AfterTimeInSeconds = uom.ConvertToBaseTime(myAfterTimeItem.ValueAsDecimal, myProdOrderOp.OperationTimeUoM);
            myProdOrderOp.TimeBase = myTimeBaseItem.ValueAsDecimal;
            // A time base of zero or below is stored as 1. Validation blocks exactly zero, so only
            // a negative value reaches this line and becomes 1.
            if (myProdOrderOp.TimeBase <= 0)
                myProdOrderOp.TimeBase = 1;
            myProdOrderOp.PlannedQuantity = myPlannedQuantityItem.ValueAsDecimal;
            myProdOrderOp.CompletedQuantity = myCompletedQuantityItem.ValueAsDecimal;
            myProdOrderOp.RejectedQuantity = myRejectedQuantityItem.ValueAsDecimal;
            // ToEnum turns the combo integer back into the break type enum, mirroring ToInt in
            // LoadFormData.
            myProdOrderOp.OperationBreak = BxPPSDataSet.VVOperationBreakType.ToEnum(myOperationBreakItem.ValueAsInt);
            myProdOrderOp.IsParallelOperation = myIsParallelOperationItem.ValueAsBool;
            myProdOrderOp.IsOverlappingOperation = myIsOverlappingOperationItem.ValueAsBool;
            myProdOrderOp.MaxParallelOperations = myMaxParallelOperationsItem.ValueAsInt;
            myProdOrderOp.AllocationWindow = myAllocationWindowItem.Item.ValueAsDecimal;
            myProdOrderOp.AllocationWindowUoM = myAllocationWindowItem.ComboBox.Selected.Value;
            myProdOrderOp.MinJobQuantity = myMinJobQuantityItem.ValueAsDecimal;
            myProdOrderOp.OverlappingQuantity = myOverlappingQuantityItem.ValueAsDecimal;
            myProdOrderOp.Message = myMessageItem.ValueAsString;

            myProdOrderOp.IsPinned = myIsPinnedItem.ValueAsBool;
            myProdOrderOp.PinnedStartDate = myPinnedStartDate.ValueAsDateTime;
            myProdOrderOp.PinnedStartTime = myPinnedStartTime.ValueAsTime;

            // The resource requirements are replaced as a whole by the folder's table.
            myProdOrderOp.ResourceRequirements = mySubFolderResourceRequirements.GetDataTable();

            // For outsourcable operations, the outsourcing values are saved and then written back
            // to the screen, so the folder stays frozen until the finally block.
            if (myIsOutsourcable)
            {
                try
                {
                    Freeze();

                    // The checkbox decides which of the two branches below is taken.
                    myProdOrderOp.IsOutsourced = mySubFolderOutsourcing.IsOutSourced.ValueAsBool;
                    if (myProdOrderOp.IsOutsourced)
                    {
                        // Purchase orders for this operation are reloaded from the database before
                        // NormalizeQuantities uses them.
                        myProdOrderOp.PurchaseOrders =
                            App.BLLModulesManager.GetProdOrderBLLModule().
                            ProdOrderOperationPurchaseOrdersGetByOperationObjEntry(App.DBConnectionParams, myProdOrderOp.Code);

                        mySubFolderOutsourcing.NormalizeQuantities(PlannedQuantity, myProdOrderOp, bubbleEvent);

                        // Suppliers come from the grid. Each supplier row is then stamped with
                        // this operation's code and operation code, so rows added in the grid are
                        // linked to this operation.
                        myProdOrderOp.Suppliers = mySubFolderOutsourcing.GridOutsourcing.GetDataTable();
                        foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectRow supp in myProdOrderOp.Suppliers)
                        {
                            supp.ProductionOrderOperationID = this.ObjEntry;
                            supp.OperationCode = this.OperationCode;
                        }


                        // These values are stored first and may be replaced further down once the
                        // supplier quantities have been recalculated.
                        myProdOrderOp.InHouseQuantity = mySubFolderOutsourcing.InHouseQuantity.ValueAsDecimal;
                        myProdOrderOp.InHouseRatio = mySubFolderOutsourcing.InHouseRatio.ValueAsDecimal;
                        myProdOrderOp.OutsourcingLeadTime = mySubFolderOutsourcing.OutsourcingLeadTime.ValueAsInt;

                        //if we have changed the planned quantity of the parent operation in the matrix before opening this window
                        //then we should regenerate quantities in grid for the suppliers

                        // To put it in simple word - if planned qty suddenly changed (on PO matrix or Main grid of this form), the existing
                        // quantities on order (also quantities received in the last case), will be recaluated to reflect the difference
                        // in planned quantity.

                        BxPPSDataSets.BxPPSDataSet.ItemsRow itm = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, myProdOrderOp.MainProductCode);

                        // When in-house plus outsourced quantities no longer add up to the planned
                        // quantity, the supplier quantities are recalculated using the main
                        // product's production multiple. Example: planned 100, in-house 40 and
                        // suppliers 50 give a total of 90, which is not 100, so the recalculation
                        // runs.
                        if (myProdOrderOp.TotalInHouseAndOutsourcedQuantityTrans != this.PlannedQuantity)
                        {
                            App.ServiceManager.OpenBxPPSBSProductionOrder().
                                ProdOrderOperation_ReCalculateOperationSupplierQuantitiesNew(ProdOrderOperation, PlannedQuantity, 
                                itm.ProductionMultiple);
                        }
                        
                        // The grid is refilled from the row's suppliers, so the screen shows any
                        // recalculated quantities.
                        mySubFolderOutsourcing.GridOutsourcing.FillGrid(myProdOrderOp.Suppliers, true);

                        // The recalculated in-house quantity is written to the field and then read
                        // back, so the row holds the value as the field returns it, together with
                        // the ratio, UoM and items per unit.
                        mySubFolderOutsourcing.InHouseQuantity.ValueAsDecimal = myProdOrderOp.InHouseQuantity;
                        myProdOrderOp.InHouseQuantity = mySubFolderOutsourcing.InHouseQuantity.ValueAsDecimal;
                        myProdOrderOp.InHouseRatio = mySubFolderOutsourcing.InHouseRatio.ValueAsDecimal;
                        myProdOrderOp.OutsourcingUoM = mySubFolderOutsourcing.OutsourcingUoM.ValueAsString;
                        myProdOrderOp.ItemsPerOutsourcingUnit = mySubFolderOutsourcing.ItemsPerOutsourcingUoM.ValueAsDecimal;
                    }
                    else
                    {
                        // If the operation is not outsourced, everything is in-house: the quantity
                        // equals the planned quantity and the ratio is 1. Supplier rows are kept,
                        // but their quantities and ratios are set to zero.
                        myProdOrderOp.InHouseQuantity = myProdOrderOp.PlannedQuantity;
                        myProdOrderOp.InHouseRatio = 1.0m;
                        myProdOrderOp.OutsourcingUoM = mySubFolderOutsourcing.OutsourcingUoM.ValueAsString;
                        myProdOrderOp.ItemsPerOutsourcingUnit = mySubFolderOutsourcing.ItemsPerOutsourcingUoM.ValueAsDecimal;
                        foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectRow osup in myProdOrderOp.Suppliers)
                        {
                            osup.PlannedQuantity = 0m;
                            osup.SupplierRatio = 0m;
                        }

                        // Grid and fields are refreshed so the screen shows the zeroed supplier
                        // state.
                        mySubFolderOutsourcing.GridOutsourcing.FillGrid(myProdOrderOp.Suppliers, true);
                        mySubFolderOutsourcing.InHouseQuantity.ValueAsDecimal = myProdOrderOp.InHouseQuantity;
                        mySubFolderOutsourcing.InHouseRatio.ValueAsDecimal = myProdOrderOp.InHouseRatio;
                    }
                }
                finally
                {
                    UnFreeze();
                }
            }
            else
            {
                // A non-outsourcable operation gets an empty supplier list and a full in-house
                // quantity.
                myProdOrderOp.Suppliers = new ProductionOrderOperationSuppliersObjectList();
                myProdOrderOp.InHouseQuantity = myProdOrderOp.PlannedQuantity;
                myProdOrderOp.InHouseRatio = 1.0m;
            }

            myProdOrderOp.OperationDescription = mySubFolderRemarks.Description;
            myProdOrderOp.PictureName = mySubFolderRemarks.PictureName;

            // Cost amounts and parameters are saved only when their widgets exist, under the same
            // settings that create them.
            if (ValmeTor.ModuleSettings.MaCCEnabledForProductionOrder)
                myProdOrderOp.CostAmounts = myCostAmountGrid.GetData();
            if (App.ServiceManager.ConfigService.UseOperationParamsForPDC)
                myProdOrderOp.Parameters = mySubFolderParams.GetDataTable();
        }

        /// <summary>
        /// Reads the checkbox directly, so it reflects the screen rather than the saved row.
        /// </summary>
        public bool CurrentIsOutsourced
        {
            get { return mySubFolderOutsourcing.IsOutSourced.Checked; }
        }

        public decimal CurrentInHouseQty
        {
            get { return mySubFolderOutsourcing.InHouseQuantity.ValueAsDecimal; }
        }

        /// <summary>
        /// Runs the row-level business validation, and then the screen checks. The row still holds
        /// its pre-update values here, because OnUpdateButtonPressed calls this before
        /// SaveFormData. The break type checks exclude each other. Only when the break type passes
        /// do the remaining checks run, each on its own, so several messages can appear and any one
        /// of them sets bubbleEvent to false.
        /// </summary>
        protected virtual void ValidateFormData(BxBubbleEvent bubbleEvent, bool forUpdate)
        {
            //Just fire the validation event and see if everything is OK... else have a problem!
            BxPPSValidations.ProductionOrderOperation_Validate(App.BxPPSDIApplication, myProdOrderOp, false);

            // A break type of None is always rejected.
            if (myOperationBreakItem.ValueAsInt == (int)BxPPSDataSet.VVOperationBreakType.None)
            {
                App.ShowErrorText(L.OperationBreakTypeMustBeSet);
                bubbleEvent.Value = false;
            }
            else if (App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation
                 && (myOperationBreakItem.ValueAsInt == (int)BxPPSDataSet.VVOperationBreakType.AfterShift
                 || myOperationBreakItem.ValueAsInt == (int)BxPPSDataSet.VVOperationBreakType.AfterTimePeriod
                 || myOperationBreakItem.ValueAsInt == (int)BxPPSDataSet.VVOperationBreakType.AfterJobDayCompletion))
            {
                App.ShowErrorText(L.ThisKindOfOperationBreakTypeIsNotAllowedInMultiDimensionalAllocationEnvironment);
                bubbleEvent.Value = false;
            }
            else if ((myIsParallelOperationItem.Checked) && (myOperationBreakItem.ValueAsInt == (int)BxPPSDataSet.VVOperationBreakType.AfterShift
                 || myOperationBreakItem.ValueAsInt == (int)BxPPSDataSet.VVOperationBreakType.AfterTimePeriod
                 || myOperationBreakItem.ValueAsInt == (int)BxPPSDataSet.VVOperationBreakType.AfterJobDayCompletion))
            {
                App.ShowErrorText(L.ThisKindOfOperationBreakTypeIsNotAllowedIfParallelAllocationIsEnabled);
                bubbleEvent.Value = false;
            }
            else
            {
                // A mandatory resource requires a preferred resource to be entered.
                if (mySubFolderResourceRequirements.IsMandatoryResource.Checked &&
                    BxUIComponentBase.IsEmpty(mySubFolderResourceRequirements.PreferredResource.DataEntryAsEditText.Value))
                {
                    App.ShowErrorText(L.MustSpecifyMandatoryResource);
                    bubbleEvent.Value = false;
                }

                if (BxUIComponentBase.IsEmpty(mySubFolderResourceRequirements.Feature.DataEntryAsEditText.Value))
                {
                    App.ShowErrorText(L.ResourceFeatureIsMissing);
                    bubbleEvent.Value = false;
                }

                // A time base of zero only shows blue text but still blocks the save. Negative
                // values pass here and SaveFormData stores them as 1.
                if (myTimeBaseItem.ValueAsDecimal == 0)
                {
                    App.ShowBlueText(L.ValidValueOfFieldCanNotBeAGivenValueFormat(((Static)myTimeBaseItem.LabelItem.Specific).Caption, myTimeBaseItem.ValueAsDecimal.ToString()));
                    bubbleEvent.Value = false;
                }


                if (mySubFolderOutsourcing.OutsourcingLeadTime.ValueAsInt < 0)
                {
                    App.ShowErrorText(L.LeadTimeMustBeANonNegativeNumber);
                    bubbleEvent.Value = false;
                }
                // Job time must be greater than zero in the displayed unit.
                decimal jobTime = myJobTimeItem.ValueAsDecimal;
                if (jobTime <= 0.0m)
                {
                    App.ShowErrorText(L.JobTimeMustBeGreaterThan0);
                    bubbleEvent.Value = false;
                }

                // The folder checks set bubbleEvent to false themselves when they fail.
                mySubFolderResourceRequirements.ValidateFeatureHasWorkCenter(bubbleEvent);
                mySubFolderResourceRequirements.ValidateAmounts(bubbleEvent);
            
                // The cost grid is validated only if nothing has failed so far, and its result
                // becomes the overall result.
                if (ValmeTor.ModuleSettings.MaCCEnabledForProductionOrder)
                    if (bubbleEvent.Value)
                        bubbleEvent.Value = myCostAmountGrid.ValidateData();

                // With multi-dimension allocation, the user is warned when setup or teardown
                // requirements exist but the matching time is empty. Button 1 is Yes; any other
                // answer blocks the save. The teardown prompt is skipped once the setup prompt has
                // been cancelled.
                if (App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation)
                {
                    bool hasSetupResReq, hasJobResReq, hasTeardownResReq;
                    mySubFolderResourceRequirements.ResourceRequirementsGrid.
                        ContainsRequirementsByType(out hasSetupResReq, out hasJobResReq, out hasTeardownResReq);
                    if (bubbleEvent.Value && hasSetupResReq && BxCoreUtility.IsEmpty(mySetupTimeItem.ValueAsDecimal))
                    {
                        int userAnswer = App.MessageBox(L.SetupRequirementsWillBeIgnoredBecauseSetupTimeIsEmptyDoYouWantToContinue, 1, L.Yes, L.Cancel, null);
                        if (userAnswer != 1)
                            bubbleEvent.Value = false;
                    }
                    if (bubbleEvent.Value && hasTeardownResReq && BxCoreUtility.IsEmpty(myTeardownTimeItem.ValueAsDecimal))
                    {
                        int userAnswer = App.MessageBox(L.TeardownRequirementsWillBeIgnoredBecauseTeardownTimeIsEmptyDoYouWantToContinue, 1, L.Yes, L.Cancel, null);
                        if (userAnswer != 1)
                            bubbleEvent.Value = false;
                    }
                }
            }
        }

        protected const string UID_ProductName = "PRDNAME";

        /// <summary>
        /// UID of the Allocations button. InitializeComponent adds it, ItemEvent_ItemPressed opens
        /// the allocation view from it, and EnableFieldsForReadOnlyMode hides it for unreleased
        /// editable operations.
        /// </summary>
        public const string UID_BTALLOCATIONS = "BXBTALLOC";

        protected BxTabStrip myBxPPSFolderTabStrip;

        private Fdr_ProdOrderOpDetailsResReq mySubFolderResourceRequirements;

        private Fdr_ProdOrderOpDetailsOutsourcing mySubFolderOutsourcing;

        private Fdr_ProdOrderOpDetailsPDCBookings mySubFolderPDC;

        private Fdr_ProdOrderOpDetailsDates mySubFolderDates;

        private Fdr_ProdOrderOpDetailsRemarks mySubFolderRemarks;

        /// <summary>
        /// Created only when operation parameters are used for PDC; every use checks the same
        /// setting.
        /// </summary>
        private Fdr_ProdOrderOpDetailsParam mySubFolderParams;

        protected BxLabeledItem myCodeItem;
        protected BxLabeledItem myOperationCodeItem;
        protected BxLabeledItem myOperationNameItem;
        protected BxLabeledItem myBeforeTimeItem;
        protected BxLabeledItem mySafetyTimeItem;
        protected BxLabeledItem mySetupTimeItem;
        protected BxLabeledItem myJobTimeItem;
        protected BxLabeledItem myTeardownTimeItem;
        protected BxLabeledItem myAfterTimeItem;
        protected BxLabeledItem myTimeBaseItem;
        protected BxLabeledItem myPlannedQuantityItem;
        protected BxLabeledItem myCompletedQuantityItem;
        protected BxLabeledItem myRejectedQuantityItem;
        protected BxLabeledItem myOperationBreakItem;
        protected BxLabeledItem myOperationTimeUoMItem;
        protected BxLabeledItem myIsParallelOperationItem;
        protected BxLabeledItem myIsOverlappingOperationItem;
        protected BxLabeledItem myOverlappingQuantityItem;
        protected BxLabeledItem myMaxParallelOperationsItem;
        protected BxPPSTimeUoMComboEditText myAllocationWindowItem;
        protected BxLabeledItem myMinJobQuantityItem;
        protected BxLabeledItem myMessageItem;

        /// <summary>
        /// The cost amount pane and grid exist only with MaCC enabled for production orders.
        /// </summary>
        protected BxFolderPane myCostAmountPane;
        protected Grd_MaCCCostAmount myCostAmountGrid;

        protected BxLabeledItem myIsPinnedItem;
        protected BxLabeledItem myPinnedStartDate;
        protected BxLabeledItem myPinnedStartTime;
 

        //see OnUpdateButtonPressed
        protected decimal myNewJobTimeToWriteToMatrix;

        /// <summary>
        /// Menu UIDs that OnCreateNewPurchaseQuotation activates in order after a quotation has
        /// been created.
        /// </summary>
        public const string UID_MENU_PURCHASE_QUOTATION = "39698";
        public const string UID_MENU_LAST_DATA_RECORD = "1291";

        /// <summary>
        /// Each in-house handler sets its own flag. The other handler, on its next call, sees that
        /// flag, clears it and returns without recalculating, so the two handlers do not keep
        /// rewriting each other's field.
        /// </summary>
        protected bool myInHouseQuantityHasJustBeenUpdated = false;
        protected bool myInHouseRatioHasJustBeenUpdated = false;

        /// <summary>
        /// Last in-house ratio and quantity written by the handlers, parsed back from the fields.
        /// An incoming value equal to the stored one is ignored.
        /// </summary>
        public decimal OldInHouseRatio = 0;
        public decimal OldInHouseQuantity = 0;
        /// <summary>
        /// Set while ItemEvent_GotFocus moves focus and toggles the outsourcing items, so the focus
        /// events this causes do not repeat the work.
        /// </summary>
        protected bool myIsFixingSBOCheckBoxBug = false;
        /// <summary>
        /// Recalculates the in-house ratio from a new in-house quantity. It throws when there is no
        /// matrix client. Zero sets both fields to zero. Otherwise ratio = quantity / planned: for
        /// example, 50 of a planned 200 gives 0.25. A zero planned quantity makes the decimal
        /// division throw.
        /// </summary>
        protected void OnInHouseQuantityChanged(decimal newInHouseQuantity)
        {
            if (myClient == null) throw new Exception(L.ChangesNotAllowedInReadOnlyMode);
            myInHouseQuantityHasJustBeenUpdated = true;

            // Skips the work when the ratio handler has just run, or when the value has not
            // changed, and clears the ratio flag.
            if (myInHouseRatioHasJustBeenUpdated || (newInHouseQuantity == OldInHouseQuantity))
            {
                myInHouseRatioHasJustBeenUpdated = false; // reseting flag
                return;
            }

            if (newInHouseQuantity == 0)
            {
                SetUDSDecimalValue(mySubFolderOutsourcing.InHouseQuantity, 0m);
                SetUDSDecimalValue(mySubFolderOutsourcing.InHouseRatio, 0m);

                OldInHouseQuantity = 0;
                OldInHouseRatio = 0;
            }
            else
            {
                decimal inHouseRatio = newInHouseQuantity / PlannedQuantity;

                SetUDSDecimalValue(mySubFolderOutsourcing.InHouseQuantity, newInHouseQuantity);
                SetUDSDecimalValue(mySubFolderOutsourcing.InHouseRatio, inHouseRatio);
                // Old values are parsed from the field text, so later comparisons use exactly what
                // the fields show.
                OldInHouseQuantity = BxCoreUtility.DecimalParse(mySubFolderOutsourcing.InHouseQuantity.DataEntryAsEditText.Value);
                OldInHouseRatio = BxCoreUtility.DecimalParse(mySubFolderOutsourcing.InHouseRatio.DataEntryAsEditText.Value);
            }

            this.OnSupplierQuantitiesChanged();
        }

        /// <summary>
        /// Counterpart of the quantity handler: quantity = ratio × planned. For example, 0.25 of a
        /// planned 200 gives 50. It throws without a client, and zero sets both fields to zero.
        /// </summary>
        protected void OnInHouseRatioQuantityChanged(decimal newInHouseRatio)
        {
            if (myClient == null) throw new Exception(L.ChangesNotAllowedInReadOnlyMode);
            myInHouseRatioHasJustBeenUpdated = true;

            // Skips the work right after the quantity handler has run, or when the ratio is
            // unchanged, and clears the quantity flag.
            if (myInHouseQuantityHasJustBeenUpdated || (newInHouseRatio == OldInHouseRatio))
            {
                myInHouseQuantityHasJustBeenUpdated = false; // reseting flag
                return;
            }

            if (newInHouseRatio == 0)
            {
                SetUDSDecimalValue(mySubFolderOutsourcing.InHouseQuantity, 0m);
                SetUDSDecimalValue(mySubFolderOutsourcing.InHouseRatio, 0m);

                OldInHouseQuantity = 0;
                OldInHouseRatio = 0;
            }
            else
            {
                decimal inHouseQuantity = newInHouseRatio * PlannedQuantity;

                SetUDSDecimalValue(mySubFolderOutsourcing.InHouseQuantity, inHouseQuantity);
                SetUDSDecimalValue(mySubFolderOutsourcing.InHouseRatio, newInHouseRatio);
                OldInHouseQuantity = BxCoreUtility.DecimalParse(mySubFolderOutsourcing.InHouseQuantity.DataEntryAsEditText.Value);
                OldInHouseRatio = BxCoreUtility.DecimalParse(mySubFolderOutsourcing.InHouseRatio.DataEntryAsEditText.Value);

            }

            this.OnSupplierQuantitiesChanged();
        }

        /// <summary>
        /// Sets one supplier grid row's planned quantity and its ratio to the operation's planned
        /// quantity. Example: 30 of a planned 120 gives a ratio of 0.25. Zero sets both columns to
        /// zero. It throws when there is no matrix client.
        /// </summary>
        public void OnSupplierQuantityChanged(decimal newSupplierQuantity, int row)
        {
            if (myClient == null) throw new Exception(L.ChangesNotAllowedInReadOnlyMode);
            if (newSupplierQuantity == 0)
            {
                mySubFolderOutsourcing.GridOutsourcing.SetValueDecimal(mySubFolderOutsourcing.GridOutsourcing.PlannedQuantityColumn.UniqueID, row, 0m);
                mySubFolderOutsourcing.GridOutsourcing.SetValueDecimal(mySubFolderOutsourcing.GridOutsourcing.SupplierRatioColumn.UniqueID, row, 0m);
            }
            else
            {
                decimal supplierRatio = newSupplierQuantity / PlannedQuantity;

                mySubFolderOutsourcing.GridOutsourcing.SetValueDecimal(mySubFolderOutsourcing.GridOutsourcing.PlannedQuantityColumn.UniqueID, row, newSupplierQuantity);
                mySubFolderOutsourcing.GridOutsourcing.SetValueDecimal(mySubFolderOutsourcing.GridOutsourcing.SupplierRatioColumn.UniqueID, row, supplierRatio);
            }

            this.OnSupplierQuantitiesChanged();
        }

        /// <summary>
        /// Sets one supplier grid row from a ratio: quantity = ratio × planned. For example, 0.5 of
        /// 120 gives 60. Zero sets both columns to zero, and it throws without a client.
        /// </summary>
        public void OnSupplierRatioChanged(decimal newSupplierRatio, int row)
        {
            if (myClient == null) throw new Exception(L.ChangesNotAllowedInReadOnlyMode);
            if (newSupplierRatio == 0)
            {
                mySubFolderOutsourcing.GridOutsourcing.SetValueDecimal(mySubFolderOutsourcing.GridOutsourcing.PlannedQuantityColumn.UniqueID, row, 0m);
                mySubFolderOutsourcing.GridOutsourcing.SetValueDecimal(mySubFolderOutsourcing.GridOutsourcing.SupplierRatioColumn.UniqueID, row, 0m);
            }
            else
            {
                decimal supplierQuantity = newSupplierRatio * PlannedQuantity;

                mySubFolderOutsourcing.GridOutsourcing.SetValueDecimal(mySubFolderOutsourcing.GridOutsourcing.PlannedQuantityColumn.UniqueID, row, supplierQuantity);
                mySubFolderOutsourcing.GridOutsourcing.SetValueDecimal(mySubFolderOutsourcing.GridOutsourcing.SupplierRatioColumn.UniqueID, row, newSupplierRatio);
            }

            this.OnSupplierQuantitiesChanged();
        }
        /// <summary>
        /// After validation of an outsourcing field, sends in-house quantity and ratio changes to
        /// their handlers, and replaces a zero items-per-outsourcing-unit value with 1.
        /// </summary>
        public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_Validate(eventData, bubbleEvent);
            if (!eventData.BeforeAction)
            {
                if (eventData.ItemUID == mySubFolderOutsourcing.InHouseQuantity.DataEntryItemUniqueID)
                {
                    OnInHouseQuantityChanged(mySubFolderOutsourcing.InHouseQuantity.ValueAsDecimal);
                }
                else
                    if (eventData.ItemUID == mySubFolderOutsourcing.InHouseRatio.DataEntryItemUniqueID)
                    {
                        OnInHouseRatioQuantityChanged(mySubFolderOutsourcing.InHouseRatio.ValueAsDecimal);
                    }
                    else
                        if (eventData.ItemUID == mySubFolderOutsourcing.ItemsPerOutsourcingUoM.DataEntryItemUniqueID)
                        {
                            // Only zero is reset; a negative value is left as entered.
                            if (mySubFolderOutsourcing.ItemsPerOutsourcingUoM.ValueAsDecimal == 0)
                            {
                                mySubFolderOutsourcing.ItemsPerOutsourcingUoM.ValueAsDecimal = 1;
                            }


                        }
            }
        }

        /// <summary>
        /// Switches the outsourcing grid and its three fields between editable and locked. When
        /// enabling, the grid's DisableSomeFields is called afterwards, so those columns stay
        /// locked even while the rest of the grid is open.
        /// </summary>
        protected void EnableItemsInFolderOutsourcing(bool enable)
        {
            mySubFolderOutsourcing.GridOutsourcing.SetEditable(enable);
            if (enable)
                mySubFolderOutsourcing.GridOutsourcing.DisableSomeFields();
            mySubFolderOutsourcing.InHouseQuantity.Enable = enable;
            mySubFolderOutsourcing.InHouseRatio.Enable = enable;
            mySubFolderOutsourcing.OutsourcingLeadTime.Enable = enable;
        }

        /// <summary>
        /// When the in-house quantity or ratio field gets focus on an editable operation, brings
        /// the enabled state back in line with the outsourced checkbox. Focus is moved to the setup
        /// time field before the items are disabled, and is put back on the original item after
        /// they are enabled.
        /// </summary>
        public override void ItemEvent_GotFocus(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_GotFocus(eventData, bubbleEvent);
            if (eventData.ItemUID == mySubFolderOutsourcing.InHouseQuantity.DataEntryItem.UniqueID ||
                eventData.ItemUID == mySubFolderOutsourcing.InHouseRatio.DataEntryItem.UniqueID)
            {
                if (myProdOrderOp.IsEditableTrans && !myIsFixingSBOCheckBoxBug)
                {
                    if (!mySubFolderOutsourcing.IsOutSourced.Checked)
                    {
                        myIsFixingSBOCheckBoxBug = true; //we don't want the folder window updating too many time so just go ahead and fix it!!
                        this.SBOForm.ActiveItem = BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ProductionOrderOperation.SetupTimeConvertedTransColumn);
                        EnableItemsInFolderOutsourcing(false);
                        myIsFixingSBOCheckBoxBug = false;
                    }
                    else
                    {
                        myIsFixingSBOCheckBoxBug = true; //we don't want the folder window updating too many time so just go ahead and fix it!!
                        EnableItemsInFolderOutsourcing(true);
                        this.SBOForm.ActiveItem = eventData.ItemUID;
                        myIsFixingSBOCheckBoxBug = false;
                    }
                }
            }
        }

        /// <summary>
        /// Creates a purchase order for one supplier of this operation. It reloads the item, the
        /// operation, the supplier row and the production order from the database, and delegates
        /// creation to BxPPSBSMRP. If a document is returned, it opens it, adds it to the purchase
        /// documents grid and updates that supplier's quantities.
        /// </summary>
        protected void OnCreateNewPurchaseOrder(string supplierCode, decimal quantity)
        {
            BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow opRow;
            BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrderRow;
            BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectRow supplierRow;
            BxPPSDataSets.BxPPSDataSet.ItemsRow itmRow;

            BxPPSBLLModule bll = App.BLLModulesManager.GetProdOrderBLLModule();

            itmRow = bll.ItemsGetByItemCode(App.DBConnectionParams, myProdOrderOp.OperationCode);

            //with SBO version 2007 the operation item must have exactly 1 item per purchase unit
            if ((App.SBOVersionIs2007) && (itmRow.PurchaseItemsPerUnitSBO != 1))
            {
                App.ShowErrorText(L.OperationItemsItemsPerPuchaseUnitProperty);
                return;
            }


            // Rows are read from the database rather than the screen, which is why the caller
            // requires saved data, with the form and its container in Ok mode.
            opRow = bll.ProdOrderOperationGetByCode(App.DBConnectionParams, myProdOrderOp.Code);
            supplierRow = bll.ProdOrderOperationSupplierGetByObjEntryAndSupplierCode(App.DBConnectionParams, myProdOrderOp.Code, supplierCode);
            prodOrderRow = bll.ProdOrderGetByDocEntry(App.DBConnectionParams, opRow.ProductionOrderDocEntry);

            KeyValuePair<BxPPSDataSets.BxPPSDataSet.PurchaseOrdersRow, BxPPSDataSets.BxPPSDataSet.PurchaseOrderLineExtensionRow> pr =
                BxPPSBSMRP.OnCreateNewPurchaseOrder(App, supplierRow, opRow, prodOrderRow, quantity);
            BxPPSDataSets.BxPPSDataSet.PurchaseOrdersRow PurOrdDRow = pr.Key;
            BxPPSDataSets.BxPPSDataSet.PurchaseOrderLineExtensionRow PurLineExtRow = pr.Value;
            // A null key means no order was created, and the screen is left unchanged.
            if (PurOrdDRow != null)
            {
                App.SBOApplication.OpenForm(BoFormObjectEnum.fo_PurchaseOrder, null, PurOrdDRow.DocEntrySBO.ToString());
                mySubFolderOutsourcing.GridPurchaseDocs.AddPurchaseOrderRow
                (L.PurchaseOrder, PurLineExtRow.PurchaseOrderDocNum, PurLineExtRow.PurchaseOrderDocEntry, PurLineExtRow.Supplier,
                PurLineExtRow.SupplierNameTrans, PurLineExtRow.QuantityOnOrder,
                PurLineExtRow.QuantityReceived, PurLineExtRow.PurchaseOrderDueDateTrans, PurLineExtRow.PurchaseOrderID,
                PurOrdDRow.CancelledSBO, PurOrdDRow.DocStatusSBO, PurLineExtRow.OutsourcingQuantityOnOrder);
                mySubFolderOutsourcing.UpdateQuantitiesForSupplier(PurLineExtRow.Supplier);
            }
        }

        /// <summary>
        /// Same flow as OnCreateNewPurchaseOrder, but for a purchase quotation. The new quotation
        /// is shown by activating two menus instead of opening the document by key.
        /// </summary>
        protected void OnCreateNewPurchaseQuotation(string supplierCode, decimal quantity)
        {
            BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow opRow;
            BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrderRow;
            BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectRow supplierRow;
            BxPPSDataSets.BxPPSDataSet.ItemsRow itmRow;

            BxPPSBLLModule bll = App.BLLModulesManager.GetProdOrderBLLModule();

            itmRow = bll.ItemsGetByItemCode(App.DBConnectionParams, myProdOrderOp.OperationCode);

            //with SBO version 2007 the operation item must have exactly 1 item per purchase unit
            if ((App.SBOVersionIs2007) && (itmRow.PurchaseItemsPerUnitSBO != 1))
            {
                App.ShowErrorText(L.OperationItemsItemsPerPuchaseUnitProperty);
                return;
            }


            opRow = bll.ProdOrderOperationGetByCode(App.DBConnectionParams, myProdOrderOp.Code);
            supplierRow = bll.ProdOrderOperationSupplierGetByObjEntryAndSupplierCode(App.DBConnectionParams, myProdOrderOp.Code, supplierCode);
            prodOrderRow = bll.ProdOrderGetByDocEntry(App.DBConnectionParams, opRow.ProductionOrderDocEntry);

            KeyValuePair<BxPPSDataSets.BxPPSDataSet.PurchaseQuotationsRow, BxPPSDataSets.BxPPSDataSet.PurchaseQuotationLineExtensionRow> pr =
                BxPPSBSMRP.OnCreateNewPurchaseQuotation(App, supplierRow, opRow, prodOrderRow, quantity);
            BxPPSDataSets.BxPPSDataSet.PurchaseQuotationsRow PurOrdDRow = pr.Key;
            BxPPSDataSets.BxPPSDataSet.PurchaseQuotationLineExtensionRow PurLineExtRow = pr.Value;
            if (PurOrdDRow != null)
            {
                // The purchase quotation menu is activated first and then the last data record
                // menu, so the order of these two calls matters.
                App.ActivateMenuItem(UID_MENU_PURCHASE_QUOTATION);
                App.ActivateMenuItem(UID_MENU_LAST_DATA_RECORD);
                mySubFolderOutsourcing.GridPurchaseDocs.AddPurchaseQuotationRow
                (L.PurchaseQuotation, PurLineExtRow.PurchaseQuotationDocNum, PurLineExtRow.PurchaseQuotationDocEntry, PurLineExtRow.Supplier,
                PurLineExtRow.SupplierNameTrans, PurLineExtRow.QuantityQuoted,
                PurLineExtRow.PurchaseQuotationDueDateTrans, PurLineExtRow.PurchaseQuotationID,
                PurOrdDRow.DocStatusSBO, PurLineExtRow.OutsourcingQuantityQuoted, PurLineExtRow.QuantityReceivedNoOrder, PurLineExtRow.PurchaseQuotationRequiredDateTrans);
                
                mySubFolderOutsourcing.UpdateQuantitiesForSupplier(PurLineExtRow.Supplier);

            }
        }
        /// <summary>
        /// Handles button presses after the action. The picture and allocation buttons act only
        /// when the press was not cancelled. The new PO and new PQ buttons run a series of checks
        /// and then create one document per eligible supplier row of the outsourcing grid.
        /// </summary>
        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
            if (!eventData.BeforeAction)
            {

                if (bubbleEvent.Value)
                {
                    if (eventData.ItemUID == "BTNPICB")
                        mySubFolderRemarks.OnPictureBrowseButtonPressed();
                    else
                        if (eventData.ItemUID == "BTNPICD")
                            mySubFolderRemarks.OnPictureDeleteButtonPressed();
                        else if (eventData.ItemUID == UID_BTALLOCATIONS)
                        {

                            BxPPSDataSets.BxPPSDataSet.ProductionOrders_LinesRow ProdOrdLine =
                             App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetByObjEntry(App.DBConnectionParams, myProdOrderOp.Code);
                            App.ServiceManager.UIFactory.NewFrm_ResourceAllocationView(myProdOrderOp.ProductionOrderDocEntry,
                                ProdOrdLine.LineNumberSBO + 1);

                        }
                }

                if (eventData.ItemUID == "BXPPSNPQ" || eventData.ItemUID == "BXPPSNPO") //new PQ or PO
                {
                    if (myIsOutsourcable)
                    {
                        // Documents are created only from saved data: this form must be in Ok
                        // mode, and so must the matrix's container form when there is one.
                        if (FormMode == BxFormMode.Ok && ((myClient == null) || (myClient != null && myClient.ContainerForm.FormMode == BxFormMode.Ok)))
                        {
                            BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrderOpRow =
                                App.BLLModulesManager.GetProdOrderBLLModule().
                                ProdOrderGetByDocEntry(App.DBConnectionParams, myProdOrderOp.ProductionOrderDocEntry);

                            // Release status is read fresh here, not from the cached
                            // IsProdOrderReleased.
                            if (prodOrderOpRow.ProductionOrderStatusSBO == BxPPSDataSets.BxPPSDataSet.VVProductionOrderStatusEnum.Released)
                            {
                                Fdr_ProdOrderOpDetailsOutsourcing.ProdOrderOpSuppliersGrid grdSub = mySubFolderOutsourcing.GridOutsourcing;

                                // The row count is captured once before the loop starts.
                                for (int r = 0, loopTo = grdSub.RowCount; r < loopTo; r++)
                                {
                                    decimal qtyToOrder = grdSub.GetQuantityToOrder(r);
                                    string supplier = grdSub.GetSupplierForRow(r);

                                    if (!BxCoreUtility.IsEmpty(supplier))
                                    {
                                        BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectRow supRow =
                                            App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationSupplierGetByObjEntryAndSupplierCode(
                                            App.DBConnectionParams, myProdOrderOp.Code, supplier);
                                        // A supplier that is not yet in the database has not been
                                        // saved, so that row produces an error message and is
                                        // skipped.
                                        if (supRow == null)
                                        {
                                            App.ShowErrorText(L.MustSaveProductionOrderBeforeGeneratingPurchaseOrder);
                                        }
                                        else
                                        {
                                            decimal OpPlQty = grdSub.GetPlannedQuantity(r);
                                            decimal OpQtyOnOrder = grdSub.GetQuantityOnOrder(r);
                                            decimal OpTotalQtyOnOrderForAllSup = grdSub.GetTotalQuantityOnOrder();
                                            // The amount on order plus the amount to order must
                                            // not exceed this supplier's planned quantity.
                                            // Otherwise a blue message names the row, counted from
                                            // 1.
                                            if ((OpQtyOnOrder + qtyToOrder) <= OpPlQty)
                                            {
                                                                                           
                                                if ((qtyToOrder > 0) && !BxLib.BxUIComponentBase.IsEmpty(supplier))
                                                {
                                                    //Just to avoid failing this validation from another point into the system,
                                                    //we perform this validation again in here
                                                    decimal inHseTemp = mySubFolderOutsourcing.InHouseQuantity.ValueAsDecimal;
                                                    BxPPSDataSets.BxPPSDataSet.ProductionOrders_LinesRow ProdOrdLine =
                                                        App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetByObjEntry(
                                                        App.DBConnectionParams, myProdOrderOp.Code);
                                                    // Compares against the production order's
                                                    // PlannedQuantitySBO. Example: 60 on order, 30
                                                    // in-house and 20 to order give 110, which is above
                                                    // 100, so the user is asked to confirm; button 1
                                                    // means Ok.
                                                    if ((OpTotalQtyOnOrderForAllSup + inHseTemp + qtyToOrder) > prodOrderOpRow.PlannedQuantitySBO)
                                                    {
                                                        if (App.MessageBox(L.SupplierQuantityOnOrderWillExceedOperationQuantityWantToCreateNewPurchaseOrderFormat(supplier), 1, L.Ok, L.Cancel, "") == 1)
                                                        {
                                                            switch (eventData.ItemUID)
                                                            {
                                                                case "BXPPSNPO":
                                                                    OnCreateNewPurchaseOrder(supplier, qtyToOrder);
                                                                    break;
                                                                case "BXPPSNPQ":
                                                                    OnCreateNewPurchaseQuotation(supplier, qtyToOrder);
                                                                    break;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        switch (eventData.ItemUID)
                                                        {
                                                            case "BXPPSNPO":
                                                                OnCreateNewPurchaseOrder(supplier, qtyToOrder);
                                                                break;
                                                            case "BXPPSNPQ":
                                                                OnCreateNewPurchaseQuotation(supplier, qtyToOrder);
                                                                break;
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                                App.ShowBlueText(L.SumOfQtyOnOrdQtyToOrdIsGreaterThanPlQtyLineFormat(r + 1));
                                        }
                                    }
                                }
                            }
                            else
                                App.ShowErrorText(L.PurchaseOrderIsOnlyAvailableForReleasedProductionOrders);
                        }
                        else
                            App.ShowErrorText(L.MustSaveProductionOrderBeforeGeneratingPurchaseOrder);
                    }
                    else
                        App.ShowErrorText(L.PurchaseOrderIsOnlyAvailableForOutsourcedOperations);
                }
            }
        }

        public void OnSupplierQuantitiesChanged()
        {
            decimal qty = mySubFolderOutsourcing.GetTotalQuantity();
            if (qty > 0.0m)
            {
                decimal newInHouseQuantity = ((mySubFolderOutsourcing.InHouseQuantity.ValueAsDecimal * PlannedQuantity) / qty);
            }

        }

        /// <summary>
        /// Total supplier quantity, as computed by the outsourcing folder.
        /// </summary>
        public decimal GetTotalOutsourcingQuantity()
        {
            return mySubFolderOutsourcing.GetTotalQuantity();
        }

        public decimal GetInHouseQuantity()
        {
            return mySubFolderOutsourcing.InHouseQuantity.ValueAsDecimal;
        }

        /// <summary>
        /// Reacts to clicks after the action and calls the base handler last. A click on the
        /// outsourced checkbox flips the grid and fields; a click on the grid re-enables it and may
        /// simulate a cell click.
        /// </summary>
        public override void ItemEvent_Click(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (!eventData.BeforeAction)
            {
                if (myIsOutsourcable)
                {
                    if (eventData.ItemUID == mySubFolderOutsourcing.IsOutSourced.DataEntryItemUniqueID)
                    {
            
                        if (myProdOrderOp.IsEditableTrans)
                        {
                            // The value read here is inverted before use, so the code treats
                            // Checked as the state from before this click took effect.
                            bool isOut = mySubFolderOutsourcing.IsOutSourced.Checked;
                            this.SBOForm.ActiveItem = BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ProductionOrderOperation.SetupTimeConvertedTransColumn); //hack. Moves away from our item and prevents an SBO error in grid cf.

                            mySubFolderOutsourcing.GridOutsourcing.IsOutsourced = !isOut;

                            EnableItemsInFolderOutsourcing(!isOut);
                        }
                        
                    }
                    else if (eventData.ItemUID == mySubFolderOutsourcing.GridOutsourcing.UniqueID)
                    {
                     
                        if (myProdOrderOp.IsEditableTrans)
                        {
                            if (!mySubFolderOutsourcing.IsOutSourced.Checked)
                            {
                                this.SBOForm.ActiveItem = BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ProductionOrderOperation.SetupTimeConvertedTransColumn); //hack. Moves away from our item and prevents an SBO error in grid cf.
                                EnableItemsInFolderOutsourcing(false);
                            }
                            else
                            {
                                // When the active item is the one with this UID, nothing is
                                // re-enabled or clicked.
                                if (this.SBOForm.ActiveItem != "BXPPSSGrd")
                                {
                                    EnableItemsInFolderOutsourcing(true);
                                    // The clicked cell is clicked again through the grid API,
                                    // except in the supplier name column and except for row 0. The
                                    // guard flag stops the click this raises from being simulated
                                    // again.
                                    if ((!myInRowSelectionClick) && (eventData.ColUID != BxCoreUtility.GetNormalizedColumnName(mySubFolderOutsourcing.GridOutsourcing.SupplierNameDataColumn)))
                                    {
                                        try
                                        {
                                            myInRowSelectionClick = true;
                                            if (eventData.Row > 0)
                                                mySubFolderOutsourcing.GridOutsourcing.AsGridColumns.Item(eventData.ColUID).Click(eventData.Row, false, 0);
                                        }
                                        finally
                                        {
                                            myInRowSelectionClick = false;
                                        }
                                    }

                                }
                            }
                        }
                    }
                } //IsOutSourcable
            }//Before Action
            base.ItemEvent_Click(eventData, bubbleEvent);
        }

        /// <summary>
        /// Only after an Update with a matrix client: the before-action converts the job time and
        /// pushes the row into the matrix; the after-action, in Ok mode, hands the job time and row
        /// indexes to the container form and notifies the parent production order form.
        /// </summary>
        public override void FormEvent_FormClose(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.FormEvent_FormClose(eventData, bubbleEvent);
            if (myWasUpdatedBefore)
            {
                if (myClient != null)
                {
                    if (eventData.BeforeAction)
                    {
                        // A time base of zero or below counts as 1 here too.
                        double timeBase = this.myTimeBaseItem.ValueAsDouble;
                        if (timeBase <= 0)
                            timeBase = 1.0;
                        // Job time per time base, converted to the item's inventory UoM, or left
                        // in the operation unit when there is no item. Example: 30 in a minute
                        // unit with a time base of 10 gives 3, which is 0.05 if the inventory unit
                        // is hours.
                        double JobTimeInTimeBase = this.myJobTimeItem.ValueAsDouble / timeBase;
                        string operationTimeUnit = this.myOperationTimeUoMItem.ValueAsString;
                        this.myNewJobTimeToWriteToMatrix = App.BLLModulesManager.GetUnitConversionModule().ConvertFromTo(
                            BxCoreUtility.DoubleToDecimal(JobTimeInTimeBase),
                            operationTimeUnit, myItem != null ? myItem.InventoryUOMSBO : operationTimeUnit);
                        // The matrix row is updated from the operation row only when the operation
                        // is editable.
                        if (myProdOrderOp.IsEditableTrans)
                            myClient.UpdateRowDataFromnBO(ProdOrderOperation, myClientRow);
                    }
                    else
                    {
                        // Values are handed over only in Ok mode; the existing note explains what
                        // depends on this.
                        if (FormMode == BxFormMode.Ok) //otherwise NewJobTimeToWriteToMatrix won't be cleared
                        {
                            myClient.ContainerForm.NewJobTimeToWriteToMatrixRow = myClientRow;
                            myClient.ContainerForm.NewJobTimeToWriteToMatrix = myNewJobTimeToWriteToMatrix;
                            myClient.ContainerForm.NewRefreshOperationPictureRow = myClientRow;

                            //for notification to client
                            myClient.ParentProdOrderForm.NotifyFormOnOperationDetailsChange();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// On Update before the action, validation runs first and SaveFormData runs only if it
        /// passes. myWasUpdatedBefore is set either way, so a later close still takes the
        /// write-back path.
        /// </summary>
        public override void OnUpdateButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.OnUpdateButtonPressed(eventData, bubbleEvent);
            if (eventData.BeforeAction)
            {
                ValidateFormData(bubbleEvent, true);
                if (bubbleEvent.Value)
                {
                    SaveFormData(bubbleEvent);
                }
                myWasUpdatedBefore = true;
            }
        }

        #endregion Override methods from BxPPSFormDA and Form
    }
}
