/*
 * Edits one bill-of-materials operation row that a product tree matrix hands over, together with
 * that matrix and the row index. The constructor packs the row, the matrix and the index into
 * instance parameters, and PreInitialize unpacks them. InitializeComponent builds two item boxes
 * and a tab strip of sub-folders. After loading, AfterLoadCompleted sets whether the outsourcing
 * folder can be edited, then calls LoadFormData, which fills the controls from the row and shows
 * times stored in seconds in the operation time unit. Pressing Update validates the controls and
 * then writes them back into the same row object. Closing after an update pushes the row back into
 * the matrix row and passes the recomputed job time to the matrix's container form.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using SAPbouiCOM;
using BxLib;
using BxLibCore;
using BxPPSLocalization;
using BxPPSDataSets;
using static BxPPSDataSets.DataObjects.BxPPSDataObjectSet;
using BxPPSBLLModules;
using ValmeTor.BusinessServiceFramework;
using ValmeTor.UISupport;
using DataColumn = System.Data.DataColumn;

namespace ValmeTor.BxPPSForms
{
   /// <summary>
   /// The shared state is myBoMOp, which is edited in place. Two values read at construction decide
   /// which sub-folders exist, and the code checks them again before it touches those sub-folders:
   /// ModuleSettings.MaCCEnabled and ConfigService.UseOperationParamsForPDC.
   /// </summary>
   public class Frm_BoMOperationDetails : BxPPSFormDA, BxIChooseFromListClient
   {
      /// <summary>
      /// Used as the item UID of the cost amount folder pane, which InitializeComponent creates
      /// only when MaCC is enabled.
      /// </summary>
      public const string UID_COSTAMOUNTPANE = "BXPPTOCAP";   // TREE OPERATION COST AMOUNT PANE - BYD WON'T ALLOW LONGER THAN 10!  

      /// <summary>
      /// Item master row found by the operation code. It is null when no item has that code.
      /// OnLoadCompleted uses it to set myIsOutsourcable, and FormEvent_FormClose reads its
      /// inventory unit from it.
      /// </summary>
      protected BxPPSDataSet.ItemsRow myItem;
       
      /// <summary>
      /// Passed to the base constructor as the form type.
      /// </summary>
      public const string     FORM_TYPE_CODE = "BXPPSBoMOp";
      public const string     UID_BxPPSFOLDER = "BPBOMOPFDR";
      
      /// <summary>
      /// Gives the base App as the ValmeTor application type, so its module managers and
      /// configuration service can be reached.
      /// </summary>
      public ValmeTor        App { get { return (ValmeTor) base.App; } }

      /// <summary>
      /// Matrix that opened this form. FormEvent_FormClose writes the edited row back into it.
      /// </summary>
      protected SBOMtx_BillOfMaterials                      myClient;
      /// <summary>
      /// Index of the edited row in myClient. It is used both for the row update and for the rows
      /// that the container form refreshes.
      /// </summary>
      protected int                                         myClientRow;
      /// <summary>
      /// The operation row being edited. LoadFormData reads it, and SaveFormData overwrites its
      /// fields directly instead of working on a copy.
      /// </summary>
      private ProductTreeOperationObjectRow                 myBoMOp;
      /// <summary>
      /// True only when myItem was found and is a purchase item. It is set in OnLoadCompleted.
      /// </summary>
      protected bool                                        myIsOutsourcable; 
      /// <summary>
      /// Main quantity of the bill of materials. SaveFormData passes it to NormalizeQuantities when
      /// the operation is outsourced.
      /// </summary>
      protected decimal                                     myBoMMainQuantity;
      public SBOMtx_BillOfMaterials        Client           { get { return myClient; }}
      public int                           ClientRow        { get { return myClientRow; }}

      public bool                          IsOutsourcable   { get { return myIsOutsourcable; }} 
      /// <summary>
      /// Reads the outsourcing check box at the time of the call, not a stored value.
      /// </summary>
      public bool                          CurrentIsOutsourced
      {
         get
         {
            return mySubFolderOutsourcing.IsOutSourced.Checked;
         }
      }
      /// <summary>
      /// The row's Code. SaveFormData stamps it on every supplier row as the owning operation.
      /// </summary>
      public string                        ObjEntry
      {
         get
         {
            return myBoMOp.Code;
         }
      }

      public string OperationCode
      {
         get
         {
            return myBoMOp.OperationCode;
         }
      }

      /// <summary>
      /// Start time for the debug timing output. PreInitialize sets it, and the constructor and
      /// OnLoadCompleted write elapsed milliseconds from it.
      /// </summary>
      private DateTime   benchMarkTimer;
      /// <summary>
      /// True only when the operation item exists and is a purchase item. When false, the
      /// outsourcing folder is not loaded, clicks on it are not handled, and SaveFormData stores an
      /// empty supplier list.
      /// </summary>
      protected bool     myIsOperationOutsourcing = false;
      
      // **********************************************************************************************************************

      public Frm_BoMOperationDetails(BxLib.BxApplication app, SBOMtx_BillOfMaterials client, ProductTreeOperationObjectRow bomOp, int row, decimal bomMainQuantity)
         : base(app, BxFormBorderStyle.Default, FORM_TYPE_CODE, L.BOMOperationDetails, 800, 450, 2,null, new object[]{bomOp, client, row})
      {
         DateTime   tsck = app.GetDateTimeNow();
         // Kept for SaveFormData, where it feeds quantity normalisation.
         myBoMMainQuantity = bomMainQuantity;
         Debug.WriteLine("FormBenchmarkTime= " + (app.GetDateTimeNow() - benchMarkTimer).TotalMilliseconds + " ms");
      }

      /// <summary>
      /// Unpacks the object array that the constructor built. The indexes 0, 1 and 2 must stay in
      /// the order row, matrix, row index, or the casts fail.
      /// </summary>
      protected override void PreInitialize(object instanceParam)
      {
         benchMarkTimer = App.GetDateTimeNow();
         object[] instanceParams = (object[])instanceParam;
         myBoMOp = (ProductTreeOperationObjectRow)instanceParams[0];
         myClient = (SBOMtx_BillOfMaterials)instanceParams[1];
         myClientRow = (int)instanceParams[2];

         // The operation code is looked up as an item code. The result can be null, and later code
         // checks for that.
         myItem = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, myBoMOp.OperationCode);

         mySetFormVisibleAutoAfterLoad = true;

         // Called after the fields are set, so base initialisation can already use them.
         base.PreInitialize(instanceParam);
      }

      /// <summary>
      /// Holds the six time fields that show a unit caption. LoadFormData sets their captions from
      /// this list in one loop.
      /// </summary>
      protected List<BxLabeledItem> myTimeUnitLabeledItems = new List<BxLabeledItem>();
      /// <summary>
      /// Adds a field 140 wide for a time column and registers it, so its unit caption follows the
      /// operation time unit.
      /// </summary>
      protected BxLabeledItem AddLabelItemWithUnit(BxLib.BxItemBox box, DataColumn col)
      {
         BxLabeledItem item = box.AddLabeledItemForDataTableColumn(col, 140);
         myTimeUnitLabeledItems.Add(item);
         return item;
      }

      /// <summary>
      /// For the feature field of the resource requirements folder, the folder's own filter wins.
      /// If the folder returns null, or the field is a different one, the base filter is used.
      /// </summary>
      public override string WorkCenterFeatureGetWhereClauseForCFL(string editTextUID)
      {
         if (editTextUID == mySubFolderResourceRequirements.Feature.DataEntryItemUniqueID)
         {
            string customWhereClause = mySubFolderResourceRequirements.WorkCenterFeatureGetWhereClauseForCFL(editTextUID);
            if (customWhereClause != null)
               return customWhereClause;
         }

         return base.WorkCenterFeatureGetWhereClauseForCFL(editTextUID);
      }

      /// <summary>
      /// Same rule as above, applied to the preferred resource field. A null filter from the folder
      /// falls back to the base filter.
      /// </summary>
      public override string WorkCenterGetWhereClauseForCFL(string editTextUID)
      {
         if (editTextUID == mySubFolderResourceRequirements.PreferredResource.DataEntryItemUniqueID)
         {
            string customWhereClause = mySubFolderResourceRequirements.WorkCenterGetWhereClauseForCFL(editTextUID);
            if (customWhereClause != null)
               return customWhereClause;
         }

         return base.WorkCenterGetWhereClauseForCFL(editTextUID);
      }

      /// <summary>
      /// The folders are created in InitializeComponent. mySubFolderParams stays null unless
      /// UseOperationParamsForPDC is on.
      /// </summary>
      protected BxTabStrip myBxPPSFolderTabStrip;
      protected Fdr_BoMOpDetailsResReq mySubFolderResourceRequirements;
      protected Fdr_BoMOpDetailsOutsourcing mySubFolderOutsourcing;
      protected Fdr_BoMOpDetailsRemarks mySubFolderRemarks;
      protected Fdr_BoMOpDetailsParam mySubFolderParams;
      
      
      protected BxLib.BxLabeledItem myCodeItem;
      protected BxLib.BxLabeledItem myOperationCodeItem;
      protected BxLib.BxLabeledItem myOperationNameItem;
      protected BxLib.BxLabeledItem myMainProductCodeItem;
      protected BxLib.BxLabeledItem myMainProductNameItem;
      protected BxLib.BxLabeledItem myBeforeTimeItem;
      protected BxLib.BxLabeledItem mySafetyTimeItem;
      protected BxLib.BxLabeledItem mySetupTimeItem;
      protected BxLib.BxLabeledItem myJobTimeItem;
      protected BxLib.BxLabeledItem myTeardownTimeItem;
      protected BxLib.BxLabeledItem myAfterTimeItem;
      protected BxLib.BxLabeledItem myTimeBaseItem;
      protected BxLib.BxLabeledItem myOperationBreakItem;
      protected BxLib.BxLabeledItem myOperationTimeUoMItem;
      protected BxLib.BxLabeledItem myIsParallelOperationItem;
      protected BxLib.BxLabeledItem myIsOverlappingOperationItem;
      protected BxLib.BxLabeledItem myOverlappingQuantityItem;
      protected BxLib.BxLabeledItem myMaxParallelOperationsItem;
      /// <summary>
      /// Value and unit pair bound to the ManufacturingOperation allocation window columns.
      /// LoadFormData and SaveFormData move its value and selected unit to and from the row.
      /// </summary>
      protected BxPPSTimeUoMComboEditText myAllocationWindowItem;
      protected BxLib.BxLabeledItem myMinJobQuantityItem;

      /// <summary>
      /// Both stay null unless MaCC is enabled. Every later use is guarded by the same setting.
      /// </summary>
      protected BxFolderPane myCostAmountPane = null;
      protected Grd_MaCCCostAmount myCostAmountGrid = null;

      /// <summary>
      /// When the form is not loaded from an SRF file, the identity fields are made read-only, and
      /// the code field is hidden unless the system information menu is checked. The break type
      /// combo gets the six break types, and the time unit combo gets every unit the unit
      /// conversion module lists. A second item lookup decides myIsOperationOutsourcing: purchase
      /// item means true, and a missing item means false. The cost amount pane and the parameters
      /// folder are created only under their flags. OK and Cancel are added before
      /// base.InitializeComponent runs.
      /// </summary>
      public override void InitializeComponent()
      {
         BxItemBox  row1Box = new BxItemBox(App, this, new BxLayoutConditions(1, true, 5));  // first column together with Folder
         myCodeItem = row1Box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductTreeOperation.CodeColumn);
         myOperationCodeItem = row1Box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductTreeOperation.OperationCodeColumn);
         myOperationNameItem = row1Box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductTreeOperation.OperationNameColumn);
         myMainProductCodeItem = row1Box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductTreeOperation.MainProductCodeColumn);
         myMainProductNameItem = row1Box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductTreeOperation.MainProductNameTransColumn);
         myBeforeTimeItem = AddLabelItemWithUnit(row1Box, BxPPSDataSet.Me.ProductTreeOperation.BeforeTimeConvertedTransColumn);
         mySafetyTimeItem = AddLabelItemWithUnit(row1Box, BxPPSDataSet.Me.ProductTreeOperation.SafetyTimeConvertedTransColumn);
         mySetupTimeItem = AddLabelItemWithUnit(row1Box, BxPPSDataSet.Me.ProductTreeOperation.SetupTimeConvertedTransColumn);
         myJobTimeItem = AddLabelItemWithUnit(row1Box, BxPPSDataSet.Me.ProductTreeOperation.JobTimeConvertedTransColumn);
         myTeardownTimeItem = AddLabelItemWithUnit(row1Box, BxPPSDataSet.Me.ProductTreeOperation.TeardownTimeConvertedTransColumn);
         myAfterTimeItem = AddLabelItemWithUnit(row1Box, BxPPSDataSet.Me.ProductTreeOperation.AfterTimeConvertedTransColumn);
         myTimeBaseItem = row1Box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductTreeOperation.TimeBaseColumn);

         BxItemBox row2Box = new BxItemBox(App, this, new BxLayoutConditions(1, false, 5));
         myOperationBreakItem = row2Box.AddLabeledComboBox(BxLibCore.BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductTreeOperation.OperationBreakColumn, false), BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ProductTreeOperation.OperationBreakColumn));
         myOperationTimeUoMItem = row2Box.AddLabeledComboBox(BxLibCore.BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductTreeOperation.OperationTimeUoMColumn, false), BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ProductTreeOperation.OperationTimeUoMColumn));
         myIsParallelOperationItem = row2Box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductTreeOperation.IsParallelOperationColumn);
         myIsOverlappingOperationItem = row2Box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductTreeOperation.IsOverlappingOperationColumn);
         myMaxParallelOperationsItem = row2Box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductTreeOperation.MaxParallelOperationsColumn);
         myOverlappingQuantityItem = row2Box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductTreeOperation.OverlappingQuantityColumn);
         myAllocationWindowItem = new BxPPSTimeUoMComboEditText(App, row2Box, BxPPSDataSet.Me.ManufacturingOperation.AllocationWindowColumn, false, BxPPSDataSet.Me.ManufacturingOperation.AllocationWindowUoMColumn);
         myMinJobQuantityItem = row2Box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductTreeOperation.MinJobQuantityColumn);

      

         if (!LoadedFromSRF)
         {
            myCodeItem.Enable = false;
            if (!App.IsSystemInformationMenuChecked)
               myCodeItem.Visible = false;
            myOperationCodeItem.Enable = false;
            myOperationNameItem.Enable = false;
            myMainProductCodeItem.Enable = false;
            myMainProductNameItem.Enable = false;

            myOperationBreakItem.ComboBox.ValidValues.Add(BxPPSDataSet.VVOperationBreakType.ToInt(BxPPSDataSet.VVOperationBreakTypeEnum.Continuously).ToString(), BxPPSDataSet.VVOperationBreakType.Me.DescriptionOf(BxPPSDataSet.VVOperationBreakTypeEnum.Continuously));
            myOperationBreakItem.ComboBox.ValidValues.Add(BxPPSDataSet.VVOperationBreakType.ToInt(BxPPSDataSet.VVOperationBreakTypeEnum.BeforeSafetyTime).ToString(), BxPPSDataSet.VVOperationBreakType.Me.DescriptionOf(BxPPSDataSet.VVOperationBreakTypeEnum.BeforeSafetyTime));
            myOperationBreakItem.ComboBox.ValidValues.Add(BxPPSDataSet.VVOperationBreakType.ToInt(BxPPSDataSet.VVOperationBreakTypeEnum.BeforeSetupTime).ToString(), BxPPSDataSet.VVOperationBreakType.Me.DescriptionOf(BxPPSDataSet.VVOperationBreakTypeEnum.BeforeSetupTime));
            myOperationBreakItem.ComboBox.ValidValues.Add(BxPPSDataSet.VVOperationBreakType.ToInt(BxPPSDataSet.VVOperationBreakTypeEnum.BeforeJobTime).ToString(), BxPPSDataSet.VVOperationBreakType.Me.DescriptionOf(BxPPSDataSet.VVOperationBreakTypeEnum.BeforeJobTime));
            myOperationBreakItem.ComboBox.ValidValues.Add(BxPPSDataSet.VVOperationBreakType.ToInt(BxPPSDataSet.VVOperationBreakTypeEnum.BeforeTeardownTime).ToString(), BxPPSDataSet.VVOperationBreakType.Me.DescriptionOf(BxPPSDataSet.VVOperationBreakTypeEnum.BeforeTeardownTime));
            myOperationBreakItem.ComboBox.ValidValues.Add(BxPPSDataSet.VVOperationBreakType.ToInt(BxPPSDataSet.VVOperationBreakTypeEnum.AfterTeardownTime).ToString(), BxPPSDataSet.VVOperationBreakType.Me.DescriptionOf(BxPPSDataSet.VVOperationBreakTypeEnum.AfterTeardownTime));

            foreach (BxPPSDataSet.TimeUnitsRow timeUnit in App.BLLModulesManager.GetUnitConversionModule().TimeUnits)
            {
               myOperationTimeUoMItem.ComboBox.ValidValues.Add(timeUnit.Code, timeUnit.Name);
            }
         }

         myBxPPSFolderTabStrip = new BxTabStrip(App, this, new BxLayoutConditions(2, true, 5));
         mySubFolderResourceRequirements = App.ServiceManager.UIFactory.NewFdr_BoMOpDetailsResReqNew(myBxPPSFolderTabStrip);

         myIsOperationOutsourcing = false;
         BxPPSDataSet.ItemsRow operationRow = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, myBoMOp.OperationCode);
         if (operationRow != null)
            if (operationRow.PurchaseItemSBO == true)
               myIsOperationOutsourcing = true;
         
         mySubFolderOutsourcing = App.ServiceManager.UIFactory.NewFdr_BoMOpDetailsOutsourcingNew(myBxPPSFolderTabStrip);
         mySubFolderRemarks = App.ServiceManager.UIFactory.NewFdr_BoMOpDetailsRemarksNew(myBxPPSFolderTabStrip);

         if (ModuleSettings.MaCCEnabled)
         {
            myCostAmountPane = new BxFolderPane(App, myBxPPSFolderTabStrip, L.MaCCCostAmounts, UID_COSTAMOUNTPANE, 1);
            myCostAmountGrid = App.ServiceManager.UIFactory.NewGrd_MaCCCostAmount(myCostAmountPane, new BxLayoutConditions(1, true, 5), 9);
         }


         if (App.ServiceManager.ConfigService.UseOperationParamsForPDC)
         {
            mySubFolderParams = App.ServiceManager.UIFactory.NewFdr_BoMOpDetailsParamNew(myBxPPSFolderTabStrip);
         }

         AddOKButton();
         AddCancelButton();
         base.InitializeComponent();
      }
      

      /// <summary>
      /// Decides whether the operation is outsourcable and adjusts the layout. When the form is not
      /// loaded from an SRF file, every folder tab is made 20 wider, add mode, find mode and
      /// navigation are switched off, and matrix row deletion is allowed.
      /// </summary>
      protected override void OnLoadCompleted()
      {
         Debug.WriteLine("FormBenchmark002a= " + (App.GetDateTimeNow() - benchMarkTimer).TotalMilliseconds + " ms");
         base.OnLoadCompleted();
         Debug.WriteLine("FormBenchmark002b= " + (App.GetDateTimeNow() - benchMarkTimer).TotalMilliseconds + " ms");

         // A missing item counts as not outsourcable, just like a non-purchase item.
         if ((myItem == null) || (myItem.PurchaseItemSBO == false))  // if normal item all disable 
            myIsOutsourcable = false;
         else
            myIsOutsourcable = true;

         if (!LoadedFromSRF)
         {
            int widthExtender = 20;

            if (mySubFolderResourceRequirements != null)
               mySubFolderResourceRequirements.FolderItem.Width += widthExtender;
            mySubFolderOutsourcing.FolderItem.Width += widthExtender;
            mySubFolderRemarks.FolderItem.Width += widthExtender;

            // The same settings checks as in InitializeComponent, so panes that were never created
            // are not touched.
            if (ModuleSettings.MaCCEnabled)
               myCostAmountPane.FolderItem.Width += widthExtender;

            if (App.ServiceManager.ConfigService.UseOperationParamsForPDC)
               mySubFolderParams.FolderItem.Width += widthExtender;

            EnableAddModeMenu = false;
            EnableNavigationButtons = false;
            EnableFindModeMenu = false;

            EnableMatrixDeleteRowMenu = true;
         }

         // The resource requirements tab opens first.
         mySubFolderResourceRequirements.Folder.Select();
      }

      /// <summary>
      /// Runs before LoadFormData, so the outsourcing state set here is based on the check box
      /// before the row's outsourcing data is loaded.
      /// </summary>
      protected override void AfterLoadCompleted()
      {
         if (!myIsOperationOutsourcing)  // Operation item may change on ProductTree screen.
         {                               // We have to block outsourcing in this case.
            // For a non-purchase operation, the check box is disabled and the outsourcing fields
            // are locked.
            mySubFolderOutsourcing.IsOutSourced.Enable = false;
            SetOutsourcingEditable(false);
         }
         else
         {
            // Passes the opposite of the check box's current state.
            SetOutsourcingEditable(! mySubFolderOutsourcing.IsOutSourced.Checked);
         }
         base.AfterLoadCompleted();
         // The formatted search extension is created before the data is loaded, and only when the
         // configuration turns it on.
         if (App.ServiceManager.ConfigService.UserDefinedFormattedSearchAuto)
         {
            myFormattedSearchExtension = new BxFormattedSearchEngineExtension(this);
            myFormattedSearchExtension.Initialize();
         }
         LoadFormData();
      }

      protected BxFormattedSearchEngineExtension myFormattedSearchExtension;
      
      /// <summary>
      /// Copies the row into the controls between Freeze and UnFreeze. The finally block ensures
      /// the form is unfrozen even if a lookup throws. Stored times are in seconds and are shown in
      /// OperationTimeUoM. For example, if that unit is 60 seconds, a stored 300 is shown as 5.
      /// </summary>
      protected virtual void LoadFormData()
      {
         try
         {
            BxUnitConversionModule unitModule = App.BLLModulesManager.GetUnitConversionModule();
            Freeze();

            myCodeItem.ValueAsString = myBoMOp.Code;
            myOperationCodeItem.ValueAsString = myBoMOp.OperationCode;
            myOperationNameItem.ValueAsString = myBoMOp.OperationName;
            myMainProductCodeItem.ValueAsString = myBoMOp.MainProductCode;
            myMainProductNameItem.ValueAsString = myBoMOp.MainProductNameTrans;
            myBeforeTimeItem.ValueAsDecimal = unitModule.ConvertFromBaseTime(myBoMOp.BeforeTimeInSeconds, myBoMOp.OperationTimeUoM);
            mySafetyTimeItem.ValueAsDecimal = unitModule.ConvertFromBaseTime(myBoMOp.SafetyTimeInSeconds, myBoMOp.OperationTimeUoM);
            mySetupTimeItem.ValueAsDecimal = unitModule.ConvertFromBaseTime(myBoMOp.SetupTimeInSeconds, myBoMOp.OperationTimeUoM);
            myJobTimeItem.ValueAsDecimal = unitModule.ConvertFromBaseTime(myBoMOp.JobTimeInSeconds, myBoMOp.OperationTimeUoM);
            myTeardownTimeItem.ValueAsDecimal = unitModule.ConvertFromBaseTime(myBoMOp.TeardownTimeInSeconds, myBoMOp.OperationTimeUoM);
            myAfterTimeItem.ValueAsDecimal = unitModule.ConvertFromBaseTime(myBoMOp.AfterTimeInSeconds, myBoMOp.OperationTimeUoM);
            myTimeBaseItem.ValueAsDecimal = myBoMOp.TimeBase;
            myOperationBreakItem.ValueAsInt = BxPPSDataSet.VVOperationBreakType.ToInt(myBoMOp.OperationBreak);
            myOperationTimeUoMItem.ValueAsString = myBoMOp.OperationTimeUoM;
            myIsParallelOperationItem.ValueAsBool = myBoMOp.IsParallelOperation;
            myIsOverlappingOperationItem.ValueAsBool = myBoMOp.IsOverlappingOperation;
            myOverlappingQuantityItem.ValueAsDecimal = myBoMOp.OverlappingQuantity;
            // A null maximum is written back into the row as 0, so the row itself changes before
            // it is displayed.
            if (BxCoreUtility.IsNullInt(myBoMOp.MaxParallelOperations))
               myBoMOp.MaxParallelOperations = 0;
            myMaxParallelOperationsItem.ValueAsInt = myBoMOp.MaxParallelOperations;

            myAllocationWindowItem.Item.ValueAsDecimal = myBoMOp.AllocationWindow;
            // The allocation window unit is selected by value, as SaveFormData reads back the
            // selected value.
            myAllocationWindowItem.ComboBox.Select(myBoMOp.AllocationWindowUoM, BoSearchKey.psk_ByValue);

            myMinJobQuantityItem.ValueAsDecimal = myBoMOp.MinJobQuantity;

            // Setting these captions also ends the early-exit case in OnOperationTimeUoMChanged,
            // which depends on the caption not being empty.
            foreach (BxLabeledItem item in myTimeUnitLabeledItems)
               item.ValueSelectorAsStaticText.Caption = myBoMOp.OperationTimeUoM;

            // Cost amounts are read from the database only when the row does not carry them yet. A
            // row that already has a list shows it unchanged.
            if (myBoMOp.CostAmounts == null)
               myBoMOp.CostAmounts = App.BLLModulesManager.GetMasterDataBLLModule().ProductTreeOperationCostAmountsQueryByObjEntry(App.DBConnectionParams, myBoMOp.Code);

            // Parameters are read only when missing, and are copied into a new list owned by the
            // row.
            if (myBoMOp.Parameters == null)
            {
               myBoMOp.Parameters = new List<BxPPSDataSet.ProductTreeOperationParametersRow>();
               foreach (BxPPSDataSet.ProductTreeOperationParametersRow tParameter in App.BLLModulesManager.GetMasterDataBLLModule().ProductTreeOperationParametersQueryByObjEntry(App.DBConnectionParams, myBoMOp.Code))
               {
                  myBoMOp.Parameters.Add(tParameter);
               }
            }
            
            // Resource requirements are always loaded. Outsourcing data is loaded only for
            // purchase-item operations.
            mySubFolderResourceRequirements.LoadFromDataRow(myBoMOp);
            
            if (myIsOperationOutsourcing)
               mySubFolderOutsourcing.LoadFromDataRow(myBoMOp);
            mySubFolderRemarks.SetPictureAndText(myBoMOp.PictureName, myBoMOp.OperationDescription);

            if (ModuleSettings.MaCCEnabled)
               myCostAmountGrid.SetData(myBoMOp.CostAmounts);

            if (App.ServiceManager.ConfigService.UseOperationParamsForPDC)
               mySubFolderParams.LoadFromDataRow(myBoMOp);
         }
         finally
         {
            UnFreeze();
         }
         // Puts the form into OK mode after the controls are filled, if it is not already there.
         if (FormMode != BxFormMode.ModeOk)
            this.FormMode = BxFormMode.ModeOk;
      }

      /// <summary>
      /// Writes every control back into myBoMOp. It runs only after ValidateFormData has passed.
      /// </summary>
      protected virtual void SaveFormData(BxBubbleEvent bubbleEvent)
      {
         BxUnitConversionModule unitModule = App.BLLModulesManager.GetUnitConversionModule();
         
         myBoMOp.Code = myCodeItem.ValueAsString;
         myBoMOp.OperationCode = myOperationCodeItem.ValueAsString;
         myBoMOp.OperationName = myOperationNameItem.ValueAsString;
         // The time unit must be read before the six conversions below, which use it. For example,
         // 5 in a 60-second unit is stored as 300 seconds.
         myBoMOp.OperationTimeUoM = myOperationTimeUoMItem.ValueAsString;
         myBoMOp.MainProductCode = myMainProductCodeItem.ValueAsString;
         myBoMOp.MainProductNameTrans = myMainProductNameItem.ValueAsString;
         myBoMOp.BeforeTimeInSeconds = unitModule.ConvertToBaseTime(myBeforeTimeItem.ValueAsDecimal, myBoMOp.OperationTimeUoM);
         myBoMOp.SafetyTimeInSeconds = unitModule.ConvertToBaseTime(mySafetyTimeItem.ValueAsDecimal, myBoMOp.OperationTimeUoM);
         myBoMOp.SetupTimeInSeconds = unitModule.ConvertToBaseTime(mySetupTimeItem.ValueAsDecimal, myBoMOp.OperationTimeUoM);
         myBoMOp.JobTimeInSeconds = unitModule.ConvertToBaseTime(myJobTimeItem.ValueAsDecimal, myBoMOp.OperationTimeUoM);
         myBoMOp.TeardownTimeInSeconds = unitModule.ConvertToBaseTime(myTeardownTimeItem.ValueAsDecimal, myBoMOp.OperationTimeUoM);
         myBoMOp.AfterTimeInSeconds = unitModule.ConvertToBaseTime(myAfterTimeItem.ValueAsDecimal, myBoMOp.OperationTimeUoM);
         myBoMOp.TimeBase = myTimeBaseItem.ValueAsDecimal;
         myBoMOp.OperationBreak = BxPPSDataSet.VVOperationBreakType.ToEnum(myOperationBreakItem.ValueAsInt);
         myBoMOp.IsParallelOperation = myIsParallelOperationItem.ValueAsBool;
         myBoMOp.IsOverlappingOperation = myIsOverlappingOperationItem.ValueAsBool;
         myBoMOp.MaxParallelOperations = myMaxParallelOperationsItem.ValueAsInt;
         
         myBoMOp.AllocationWindow = myAllocationWindowItem.Item.ValueAsDecimal;
         // Reads the value of the selected unit. This matches the select-by-value in LoadFormData.
         myBoMOp.AllocationWindowUoM = ((IValidValue)myAllocationWindowItem.ComboBox.Selected).Value;

         myBoMOp.MinJobQuantity = myMinJobQuantityItem.ValueAsDecimal;
         myBoMOp.OverlappingQuantity = myOverlappingQuantityItem.ValueAsDecimal;

         // The outsourcing fields are stored only for purchase-item operations.
         if (myIsOperationOutsourcing)
         {
            myBoMOp.IsOutsourced = mySubFolderOutsourcing.IsOutSourced.ValueAsBool;
            if (myBoMOp.IsOutsourced)
            {
               // NormalizeQuantities may adjust the in-house quantity or set bubbleEvent, so the
               // quantity is read after it returns. The rest of the save continues whatever
               // bubbleEvent holds.
               mySubFolderOutsourcing.NormalizeQuantities(Convert.ToDecimal(myBoMMainQuantity), bubbleEvent);
               myBoMOp.InHouseQuantity = mySubFolderOutsourcing.InHouseQuantity.ValueAsDecimal;
            }
            else
            {
               // When the operation is not outsourced, the whole operation quantity is made in
               // house.
               myBoMOp.InHouseQuantity = myBoMOp.OperationQuantity;
            }
            myBoMOp.OutsourcingUoM = mySubFolderOutsourcing.OutsourcingUoM.ValueAsString;
            myBoMOp.ItemsPerOutsourcingUnit = mySubFolderOutsourcing.ItemsPerOutsourcingUoM.ValueAsDecimal;
            myBoMOp.OutsourcingLeadTime = mySubFolderOutsourcing.OutsourcingLeadTime.ValueAsInt;
            // The supplier list is replaced with the grid contents. Each row is then tied to this
            // operation's Code and operation code.
            myBoMOp.Suppliers = mySubFolderOutsourcing.Grid.GetDataTable();
            foreach (ProductTreeOperationSuppliersObjectRow row in myBoMOp.Suppliers)
            {
               row.ProductTreeOperationID = ObjEntry;
               row.OperationCode = OperationCode;
            }
         }
         else
         {
            // A non-purchase operation always ends up with no suppliers and the full quantity in
            // house.
            myBoMOp.Suppliers = new ProductTreeOperationSuppliersObjectList();
            myBoMOp.InHouseQuantity = myBoMOp.OperationQuantity;
         }
         // Resource requirements, remarks and the optional cost amounts and parameters replace the
         // row's previous values.
         myBoMOp.ResourceRequirements = mySubFolderResourceRequirements.GetDataTable();
         myBoMOp.OperationDescription = mySubFolderRemarks.Description;
         myBoMOp.PictureName = mySubFolderRemarks.PictureName;

         if (ModuleSettings.MaCCEnabled)
            myBoMOp.CostAmounts = myCostAmountGrid.GetData();


         if (App.ServiceManager.ConfigService.UseOperationParamsForPDC)
            myBoMOp.Parameters = BxCoreUtility.ConvertDataTableToList<BxPPSDataSet.ProductTreeOperationParametersRow>(mySubFolderParams.GetDataTable());
      }

      /// <summary>
      /// The old unit is read from the safety time caption, since all six time fields share one
      /// caption. It is empty only before LoadFormData has set the captions, and in that case
      /// nothing is changed. Otherwise all six captions are relabelled, and when convertTimes is
      /// set each value is converted from the old unit to the new one. For example, with a
      /// 60-second old unit and a 3600-second new unit, 120 becomes 2.
      /// </summary>
      protected void OnOperationTimeUoMChanged(string newOperationTimeUoM, bool convertTimes)
      {
         // All caption is the same, only one is checked
         string capFrom = mySafetyTimeItem.ValueSelectorAsStaticText.Caption;
         // In case of early form update quit silently
         if (BxCoreUtility.IsEmpty(capFrom))
            return;

         mySafetyTimeItem.ValueSelectorAsStaticText.Caption = newOperationTimeUoM;
         mySetupTimeItem.ValueSelectorAsStaticText.Caption = newOperationTimeUoM;
         myJobTimeItem.ValueSelectorAsStaticText.Caption = newOperationTimeUoM;
         myTeardownTimeItem.ValueSelectorAsStaticText.Caption = newOperationTimeUoM;
         myBeforeTimeItem.ValueSelectorAsStaticText.Caption = newOperationTimeUoM;
         myAfterTimeItem.ValueSelectorAsStaticText.Caption = newOperationTimeUoM;

         if (convertTimes && !BxCoreUtility.IsEmpty(capFrom))
         {
            mySafetyTimeItem.ValueAsDecimal = App.BLLModulesManager.GetUnitConversionModule().ConvertFromTo(mySafetyTimeItem.ValueAsDecimal, capFrom, newOperationTimeUoM);
            mySetupTimeItem.ValueAsDecimal = App.BLLModulesManager.GetUnitConversionModule().ConvertFromTo(mySetupTimeItem.ValueAsDecimal, capFrom, newOperationTimeUoM);
            myJobTimeItem.ValueAsDecimal = App.BLLModulesManager.GetUnitConversionModule().ConvertFromTo(myJobTimeItem.ValueAsDecimal, capFrom, newOperationTimeUoM);
            myTeardownTimeItem.ValueAsDecimal = App.BLLModulesManager.GetUnitConversionModule().ConvertFromTo(myTeardownTimeItem.ValueAsDecimal, capFrom, newOperationTimeUoM);
            myBeforeTimeItem.ValueAsDecimal = App.BLLModulesManager.GetUnitConversionModule().ConvertFromTo(myBeforeTimeItem.ValueAsDecimal, capFrom, newOperationTimeUoM);
            myAfterTimeItem.ValueAsDecimal = App.BLLModulesManager.GetUnitConversionModule().ConvertFromTo(myAfterTimeItem.ValueAsDecimal, capFrom, newOperationTimeUoM);
         }
      }

      /// <summary>
      /// Acts only after the selection, when the combo already holds the new time unit. Values on
      /// screen are converted so that the duration they express stays the same.
      /// </summary>
      public override void ItemEvent_ComboSelect(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
      {
         base.ItemEvent_ComboSelect(eventData, bubbleEvent);
         if (!eventData.BeforeAction)
         {
            if (eventData.ItemUID == myOperationTimeUoMItem.DataEntryItem.UniqueID)
            {
               string newOperationTimeUoM = ((IValidValue)myOperationTimeUoMItem.ComboBox.Selected).Value;
               OnOperationTimeUoMChanged(newOperationTimeUoM, true);
            }
         }
      }

      /// <summary>
      /// Checks the controls before SaveFormData runs. ProductTreeOperation_Validate receives the
      /// row as it was before this update. The first three checks are exclusive: the first one that
      /// fails shows its message and ends validation. Only when none of them fails do the remaining
      /// checks run, and each of those can clear bubbleEvent and show its own message.
      /// </summary>
      protected virtual void ValidateFormData(BxBubbleEvent bubbleEvent, bool forUpdate)
      {
         BxPPSValidations.ProductTreeOperation_Validate(App, myBoMOp, false);

         // 0 means no break type has been chosen.
         if (myOperationBreakItem.ValueAsInt == 0)
         {
            App.ShowErrorText(L.OperationBreakTypeMustBeSet);
            bubbleEvent.Value = false;
         }
         else if (App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation
            && ((myOperationBreakItem.ValueAsInt == (int)BxPPSDataSet.VVOperationBreakTypeEnum.BeforeTeardownTime)
               || (myOperationBreakItem.ValueAsInt == (int)BxPPSDataSet.VVOperationBreakTypeEnum.BeforeJobTime)
               || (myOperationBreakItem.ValueAsInt == (int)BxPPSDataSet.VVOperationBreakTypeEnum.AfterTeardownTime)))
         {
            // With multi-dimension allocation, breaks before job time, before teardown or after
            // teardown are rejected.
            App.ShowErrorText(L.ThisKindOfOperationBreakTypeIsNotAllowedInMultiDimensionalAllocationEnvironment);
            bubbleEvent.Value = false;
         }
         else if (myIsParallelOperationItem.Checked
            && ((myOperationBreakItem.ValueAsInt == (int)BxPPSDataSet.VVOperationBreakTypeEnum.BeforeTeardownTime)
               || (myOperationBreakItem.ValueAsInt == (int)BxPPSDataSet.VVOperationBreakTypeEnum.BeforeJobTime)
               || (myOperationBreakItem.ValueAsInt == (int)BxPPSDataSet.VVOperationBreakTypeEnum.AfterTeardownTime)))
         {
            // The same three break types are rejected for parallel operations.
            App.ShowErrorText(L.ThisKindOfOperationBreakTypeIsNotAllowedIfParallelAllocationIsEnabled);
            bubbleEvent.Value = false;
         }
         else
         {
            // A mandatory resource needs a preferred resource entered.
            if (mySubFolderResourceRequirements.IsMandatoryResource.Checked && BxLib.BxUIComponentBase.IsEmpty(mySubFolderResourceRequirements.PreferredResource.DataEntryAsEditText.Value))
            {
               App.ShowErrorText(L.MandatoryResourceIsMissing);
               bubbleEvent.Value = false;
            }

            if (BxLib.BxUIComponentBase.IsEmpty(mySubFolderResourceRequirements.Feature.DataEntryAsEditText.Value))
            {
               App.ShowErrorText(L.ResourceFeatureIsMissing);
               bubbleEvent.Value = false;
            }

            // A time base of 0 blocks the update even though it is shown as a blue message.
            // FormEvent_FormClose divides by this value.
            if (myTimeBaseItem.ValueAsDecimal == 0.0M)
            {
               App.ShowBlueText(L.ValidValueOfFieldCanNotBeAGivenValueFormat(((StaticText)myTimeBaseItem.LabelItem.Specific).Caption, myTimeBaseItem.ValueAsDecimal.ToString()));
               bubbleEvent.Value = false;
            }

            if (myJobTimeItem.ValueAsDecimal <= 0.0M)
            {
               App.ShowErrorText(L.JobTimeMustBeGreaterThan0);
               bubbleEvent.Value = false;
            }
            if (mySubFolderOutsourcing.OutsourcingLeadTime.ValueAsInt < 0)
            {
               App.ShowErrorText(L.LeadTimeMustBeANonNegativeNumber);
               bubbleEvent.Value = false;
            }
            // The folder validators receive bubbleEvent and can clear it themselves.
            mySubFolderResourceRequirements.ValidateFeatureHasWorkCenter(bubbleEvent);
            mySubFolderResourceRequirements.ValidateAmounts(bubbleEvent);
            mySubFolderOutsourcing.ValidateSupplierCodeIsUnique(bubbleEvent);
            // The cost grid is checked only while validation still passes. Its result then
            // replaces the current value.
            if (ModuleSettings.MaCCEnabled)
               if (bubbleEvent.Value == true)
               bubbleEvent.Value = myCostAmountGrid.ValidateData();

            // if resource requirements for setup and teardown are defined, but setup and teardown times are empty the SQL Proc will raise an error. 
            // Let the user decide what to do. Changing data won't hurt at this stage as the user who can access the Operation here is the Owner
            if (App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation)
            {
               // Finds which requirement types the grid contains, so setup and teardown can be
               // compared with their times.
               bool containsResReq_Setup; bool containsResReq_Job; bool containsResReq_Teardown;
               mySubFolderResourceRequirements.ResourceRequirementsGrid.ContainsRequirementsByType(out containsResReq_Setup, out containsResReq_Job, out containsResReq_Teardown);
               // The user is asked only while validation still passes. Any answer other than the
               // first button blocks the update.
               if (bubbleEvent.Value && containsResReq_Setup && BxCoreUtility.IsEmpty(mySetupTimeItem.ValueAsDecimal))
               {
                  int answer = App.MessageBox(L.SetupRequirementsWillBeIgnoredBecauseSetupTimeIsEmptyDoYouWantToContinue, 1, L.Yes, L.Cancel); //ok, cancel
                  if (answer != 1)
                     bubbleEvent.Value = false;
               }
               // Same question for teardown, asked only if the setup question did not block the
               // update.
               if (bubbleEvent.Value && containsResReq_Teardown && BxCoreUtility.IsEmpty(myTeardownTimeItem.ValueAsDecimal))
               {
                  int answer = App.MessageBox(L.TeardownRequirementsWillBeIgnoredBecauseTeardownTimeIsEmptyDoYouWantToContinue, 1, L.Yes, L.Cancel); //ok, cancel
                  if (answer != 1)
                     bubbleEvent.Value = false;
               }
            }
         }
      }
      
      /// <summary>
      /// Switches the supplier grid, in-house quantity and lead time between editable and locked.
      /// When enabling and NullIHQtyForOutsourcing is set, the in-house quantity is cleared to 0.
      /// DisableSomeFields runs after Grid.IsOutsourced is updated, so it sees the new value.
      /// </summary>
      protected void SetOutsourcingEditable(bool editable)
      {
         mySubFolderOutsourcing.Grid.SetEditable(editable);
         mySubFolderOutsourcing.InHouseQuantity.Enable = editable;
         mySubFolderOutsourcing.OutsourcingLeadTime.Enable = editable;
         if (editable && App.ServiceManager.ConfigService.NullIHQtyForOutsourcing)
         {
            mySubFolderOutsourcing.InHouseQuantity.ValueAsDecimal = 0.0M;
         }
         mySubFolderOutsourcing.Grid.IsOutsourced = editable;
         mySubFolderOutsourcing.Grid.DisableSomeFields();
      }

      /// <summary>
      /// Picture buttons are handled after the press, and only if the base handler left the event
      /// valid.
      /// </summary>
      public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
      {
         base.ItemEvent_ItemPressed(eventData, bubbleEvent);
         if (bubbleEvent.Value && !eventData.BeforeAction)
         {
            if (eventData.ItemUID == "BTNPICB") // Browse
               mySubFolderRemarks.OnPictureBrowseButtonPressed();
            else if (eventData.ItemUID == "BTNPICD")   // Delete
               mySubFolderRemarks.OnPictureDeleteButtonPressed();
         }
      }

      /// <summary>
      /// The cell click sent to the supplier grid below can raise this Click handler again. While
      /// the flag is set, that second call does not click again, and the finally block always
      /// resets it.
      /// </summary>
      private bool myInRowSelectionClick = false;

      /// <summary>
      /// Handles clicks after the action, and only for purchase-item operations. The base handler
      /// runs last.
      /// </summary>
      public override void ItemEvent_Click(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
      {
         if (!eventData.BeforeAction)
         {
            if (myIsOperationOutsourcing)
            {
               if (eventData.ItemUID == mySubFolderOutsourcing.IsOutSourced.DataEntryItem.UniqueID)
               {
                  this.SBOForm.ActiveItem = mySetupTimeItem.DataEntryItemUniqueID;  // By BxPPS I was forced to use active editable field
                                                   // otherwise remains bordered item and triggers event by pressing Check/Uncheck CheckBox.
                  SetOutsourcingEditable(! mySubFolderOutsourcing.IsOutSourced.Checked);
               }
               else if (eventData.ItemUID == mySubFolderOutsourcing.Grid.UniqueID)
               {
                  // When the operation is not outsourced, clicking the grid moves the focus away
                  // and keeps the grid and the in-house quantity locked.
                  if (! mySubFolderOutsourcing.IsOutSourced.Checked)
                  {
                     this.SBOForm.ActiveItem = mySetupTimeItem.DataEntryItemUniqueID;  // By BxPPS I was forced to use active editable field
                                                       // otherwise remains bordered item and triggers event by pressing Check/Uncheck CheckBox.
                     mySubFolderOutsourcing.Grid.SetEditable(false);
                     mySubFolderOutsourcing.InHouseQuantity.Enable = false;
                  }
                  else if (this.SBOForm.ActiveItem != "BXPPSSGrd")   // Ha a combobox-ban nyomom a Click eseményt, akkor nem csinál semmit.
                  {
                     // For an outsourced operation, the grid and the in-house quantity are
                     // unlocked, and then the fixed fields are locked again.
                     mySubFolderOutsourcing.Grid.SetEditable(true);
                     mySubFolderOutsourcing.Grid.DisableSomeFields();
                     mySubFolderOutsourcing.InHouseQuantity.Enable = true;
                     //BBIE-891: Click event instead of RowSelection caused an unnecessary click on the row when the lower part of the matrix row was clicked
                     if (myInRowSelectionClick == false && eventData.ColUID != BxCoreUtility.GetNormalizedColumnName(mySubFolderOutsourcing.Grid.SupplierNameDataColumn))
                     {
                        try
                        {
                           myInRowSelectionClick = true;
                           // The click is forwarded to the same cell only for non-negative rows.
                           // Clicks in the supplier name column are not forwarded.
                           if (eventData.Row >= 0)
                              mySubFolderOutsourcing.Grid.AsGridColumns.Item(eventData.ColUID).Click(eventData.Row);
                        }
                        finally
                        {
                           myInRowSelectionClick = false;
                        }
                     }
                  }
               }
               else if (eventData.ItemUID == mySubFolderOutsourcing.InHouseQuantity.DataEntryItem.UniqueID)
               {
                  // Same locking rule as for the grid, applied to clicks on the in-house quantity
                  // field.
                  if (!mySubFolderOutsourcing.IsOutSourced.Checked)
                  {
                     this.SBOForm.ActiveItem = mySetupTimeItem.DataEntryItemUniqueID;  // By BxPPS I was forced to use active editable field
                                                       // otherwise remains bordered item and triggers event by pressing Check/Uncheck CheckBox.
                     mySubFolderOutsourcing.Grid.SetEditable(false);
                     mySubFolderOutsourcing.InHouseQuantity.Enable = false;
                  }
                  else
                  {
                     mySubFolderOutsourcing.Grid.SetEditable(true);
                     mySubFolderOutsourcing.Grid.DisableSomeFields();
                     mySubFolderOutsourcing.InHouseQuantity.Enable = true;
                     // Once the field is enabled, the focus returns to the field that was clicked.
                     this.SBOForm.ActiveItem = eventData.ItemUID;
                  }
               }
            }
         }

         base.ItemEvent_Click(eventData, bubbleEvent);
      }
      
      /// <summary>
      /// Computed before the form closes and passed to the container form after it closes.
      /// </summary>
      protected decimal myNewJobTimeToWriteToMatrix;
      /// <summary>
      /// Set by any Update press, even one that fails validation. FormEvent_FormClose does nothing
      /// unless it is set.
      /// </summary>
      protected bool myWasUpdatedBefore = false;

      /// <summary>
      /// Before closing, the job time is converted from the operation time unit into the item's
      /// inventory unit, or left in its own unit when there is no item. It is then divided by the
      /// time base, and the row is written to the matrix row. For example, a job time of 30 with a
      /// time base of 10 gives 3. After closing, and only in OK mode, the job time and the row
      /// index are handed to the container form.
      /// </summary>
      public override void FormEvent_FormClose(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
      {
         base.FormEvent_FormClose(eventData, bubbleEvent);

         if (myWasUpdatedBefore)
         {
            if (eventData.BeforeAction)
            {
               double jobTimeVal = myJobTimeItem.ValueAsDouble;
               string operationTimeUoMVal = myOperationTimeUoMItem.ValueAsString;
               myNewJobTimeToWriteToMatrix = App.BLLModulesManager.GetUnitConversionModule().ConvertFromTo(BxCoreUtility.DoubleToDecimal(jobTimeVal), operationTimeUoMVal, (myItem != null) ? myItem.InventoryUOMSBO : operationTimeUoMVal);
               // A 0 time base is replaced by 1 on the control itself, so the division cannot
               // fail.
               if (myTimeBaseItem.ValueAsDecimal == 0.0M)
                  myTimeBaseItem.ValueAsDecimal = 1.0M;
               myNewJobTimeToWriteToMatrix = myNewJobTimeToWriteToMatrix / myTimeBaseItem.ValueAsDecimal;
               myClient.UpdateRowDataFromBONew(myBoMOp, myClientRow);
            }
            else
            {
               if (FormMode == BxFormMode.ModeOk)  // When ValidateFormData raises an error form Update action is not continued and FormMode is set to False by base.ItemEvent_ItemPressed()
               {
                  // Tells the container which row should receive the new job time and a refreshed
                  // picture.
                  myClient.ContainerForm.NewJobTimeToWriteToMatrixRow = myClientRow;
                  myClient.ContainerForm.NewJobTimeToWriteToMatrix = myNewJobTimeToWriteToMatrix;
                  myClient.ContainerForm.NewRefreshOperationPictureRow = myClientRow;  // when Operation Description (and Picture) may have changed
               }
            }
         }
      }
      
      /// <summary>
      /// Before the action, the controls are validated, and the row is saved only if validation
      /// passed. The update flag is set in either case, so the close handler knows an update was
      /// attempted.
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


   }
}
