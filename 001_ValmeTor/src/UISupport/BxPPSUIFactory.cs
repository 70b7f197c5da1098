/*
 * Builds the add-on's UI objects: its own forms, wrappers around SAP Business One forms, matrices,
 * grids, tab folders, choose-from-list dialogs and a web browser pane. Nearly every method
 * constructs one new object and passes the application as the first argument through the App
 * property, which casts the base application to ValmeTor on each read. The choose-from-list
 * methods first pack the calling client and its target control into a BxCFLContextBase. The SBO
 * form wrappers pair the already open Form with a value read from ServiceManager.PostOffice at
 * that moment. A few methods do more: one turns a production order list into a data table, others
 * pick a MaCC result class, build a form and return nothing, or call ShowDialog before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BxLib;
using BxPPSDataSets;
using static BxPPSDataSets.DataObjects.BxPPSDataObjectSet;
using BxPPSLocalization;
using BxLibCore;
using SAPbouiCOM;
using BoFormItemTypes = SAPbouiCOM.BoFormItemTypes;
using Form = SAPbouiCOM.Form;
using Item = SAPbouiCOM.Item;
using AttendanceLogDataTable = BxPPSDataSets.BxPPSDataSet.AttendanceLogDataTable;
using GalnoVik;
using ValmeTor;
using ValmeTor.BusinessServiceFramework;
using ValmeTor.BusinessServiceFramework.MRP;
using ValmeTor.BxPPSForms;
using BxPPSBLLModules.MaCC;
using ValmeTor.BxPPSForms.MaCC;
using ProductionOrderDataTable = BxPPSDataSets.BxPPSDataSet.ProductionOrdersDataTable;
using ProductionOrdersDataTable = BxPPSDataSets.BxPPSDataSet.ProductionOrdersDataTable;
using ProductionOrdersObjectList = BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectList;
using SalesOrdersDataTable = BxPPSDataSets.BxPPSDataSet.SalesOrdersDataTable;
using PurchaseOrdersDataTable = BxPPSDataSets.BxPPSDataSet.PurchaseOrdersDataTable;
using BatchNumbersDataTable = BxPPSDataSets.BxPPSDataSet.BatchNumbersDataTable;
using ItemsDataTable = BxPPSDataSets.BxPPSDataSet.ItemsDataTable;
using BxPPSFlexProdMonitor;
using ManufacturingOperationDataTable = BxPPSDataSets.BxPPSDataSet.ManufacturingOperationDataTable;
using static BxPPSDataSets.BxPPSDataSet;
using ValmeTor.ObneTecForms;

namespace ValmeTor.UISupport
{
	/// <summary>
	/// Factory which supplies the BxPPS application with user interface obejects (usually created from the application object).
	/// </summary>
	public class BxPPSUIFactory : BxUIFactory
	{
		/// <summary>
		/// This hides the base App with the add-on's own application type; the cast throws if the
		/// base application is not a ValmeTor.
		/// </summary>
		protected new ValmeTor App
		{
			// A null base.App casts to null without an exception, so the failure would then come
			// later, for example as a NullReferenceException when ServiceManager reads
			// App.ServiceManager.
			get { return (ValmeTor) base.App; }
		}

		/// <summary>
		/// Creates a UI Factory.
		/// </summary>
		/// <param name="app">The application object to create the factory for.</param>
		public BxPPSUIFactory(BxApplication app) : base(app) { }

		/// <summary>
		/// <see cref="BxPPSServiceManager" /> of the BxPPS application.
		/// </summary>
		public BxPPSServiceManager ServiceManager
		{
			// Goes through App on every read, so it carries the same cast; the SBO wrapper methods
			// take their PostOffice values through this property at the moment they run.
			get { return App.ServiceManager; }
		}

		#region Forms

		/// <summary>
		/// Each method in this region creates a fresh instance on every call and the factory stores
		/// no reference to it, so two calls return two separate form objects.
		/// </summary>
		public Frm_ProdOrderOperationDetails NewFrm_ProdOrderOperationDetails(string prodOrderOpCode)
		{
			return new Frm_ProdOrderOperationDetails(App, prodOrderOpCode);
		}
		/// <summary>
		/// puoExt is a typed row of the PurchaseOrderLineExtension table and is handed to the form
		/// as it is; the factory reads nothing from it.
		/// </summary>
		public Frm_PurchaseOrderForOutsourcedManufacturingDetails NewFrm_PurchaseOrderForOutsourcedManufacturingDetails(BxPPSDataSet.PurchaseOrderLineExtensionRow puoExt)
		{
			return new Frm_PurchaseOrderForOutsourcedManufacturingDetails(App, puoExt);
		}
		/// <summary>
		/// Takes no arguments besides App; the method name and the form type name differ (Receipt
		/// and Receive), and callers must use the method name as it stands.
		/// </summary>
		public Frm_ReceiveProductsFromProduction NewFrm_ReceiptProductsFromProduction()
		{
            return new Frm_ReceiveProductsFromProduction(App);
		}
		/// <summary>
		/// Parameterless like the receipt form above; the resource allocation management form is
		/// built from the application alone.
		/// </summary>
		public Frm_ResourceAllocationManagement NewFrm_ResourceAllocationManagement()
		{
            return new Frm_ResourceAllocationManagement(App);
		}

        /// <summary>
        /// Without a toDate the end date is filled with the BxCoreUtility.NULL_Date marker, so this
        /// call equals the next overload called with NULL_Date as toDate.
        /// </summary>
        public Frm_MaterialAccount NewFrm_MaterialAccount(string itemCode, DateTime fromDate, bool attachRecommendations, int mrpScenarioCode, List<SResPlan> recommendations)
		{
            return new Frm_MaterialAccount(App, itemCode, fromDate, BxCoreUtility.NULL_Date, attachRecommendations, mrpScenarioCode, recommendations);
		}

        /// <summary>
        /// attachRecommendations, mrpScenarioCode and the recommendations list are forwarded
        /// untouched; the factory does not check them against each other or against the date range.
        /// </summary>
        public Frm_MaterialAccount NewFrm_MaterialAccount(string itemCode, DateTime fromDate, DateTime toDate, bool attachRecommendations, int mrpScenarioCode, List<SResPlan> recommendations)
        {
            return new Frm_MaterialAccount(App, itemCode, fromDate, toDate, attachRecommendations, mrpScenarioCode, recommendations);
        }


        /// <summary>
        /// Same rule as the material account form: the single-date overload supplies NULL_Date as
        /// the end date to the same constructor the two-date overload uses.
        /// </summary>
        public Frm_MaterialAccountVisualizer NewFrm_MaterialAccountVisualizer(string itemCode, DateTime fromDate)
        {
            return new Frm_MaterialAccountVisualizer(App, itemCode, fromDate, BxCoreUtility.NULL_Date);
        }

        public Frm_MaterialAccountVisualizer NewFrm_MaterialAccountVisualizer(string itemCode, DateTime fromDate, DateTime toDate)
        {
            return new Frm_MaterialAccountVisualizer(App, itemCode, fromDate, toDate);
        }

        /// <summary>
        /// Wrapper methods take a Form that SAP Business One has already opened and pair it with a
        /// value from PostOffice; since that value is read when this method runs, it must be placed
        /// in PostOffice before the wrapper is created for the wrapper to receive it. Being
        /// virtual, a subclass can return a derived wrapper.
        /// </summary>
        public virtual SBOFrm_ItemMasterData NewSBOFrm_ItemMasterData(Form form)
		{
            return new SBOFrm_ItemMasterData(App, form, ServiceManager.PostOffice.IMD_ItemToDisplayWhenIMDFormOpened);
        }
		/// <summary>
		/// The New suffix belongs to the method name only; the product value for the BoM wrapper
		/// comes from PostOffice in the same way as the item for item master data.
		/// </summary>
		public virtual SBOFrm_BillOfMaterials NewSBOFrm_BillOfMaterialsNew(Form form)
		{
			return new SBOFrm_BillOfMaterials(App,form,ServiceManager.PostOffice.BoM_ProductToDuplicateWhenBoMFormOpened);
		}
		/// <summary>
		/// The argument list is split over two lines but follows the same pattern: App, the SBO
		/// form and the production order document number waiting in PostOffice.
		/// </summary>
		public virtual SBOFrm_ProductionOrder NewSBOFrm_ProductionOrderNew(Form form)
		{
			return
				new SBOFrm_ProductionOrder(App,form,ServiceManager.PostOffice.PrO_ProductionOrderDocNumToDisplayWhenProdOrderFormOpened);
		}
		/// <summary>
		/// Purchase order, purchase quotation, purchase request, sales order and both reserve
		/// invoice wrappers follow one rule: each reads its own document-type-specific PostOffice
		/// property, so a value must be set on the property that matches the form being opened.
		/// </summary>
		public virtual SBOFrm_PurchaseOrder NewSBOFrm_PurchaseOrder(Form form)
		{
			return new SBOFrm_PurchaseOrder(App, form, ServiceManager.PostOffice.PuO_PurchaseOrderDocNumToDisplayWhenPuOFormOpened);
		}
		public virtual SBOFrm_PurchaseQuotation NewSBOFrm_PurchaseQuotation(Form form)
		{
			return new SBOFrm_PurchaseQuotation(App, form, ServiceManager.PostOffice.PuQ_PurchaseQuotationDocNumToDisplayWhenPuQFormOpened);
		}
		public virtual SBOFrm_PurchaseRequest NewSBOFrm_PurchaseRequest(Form form)
		{
			return new SBOFrm_PurchaseRequest(App, form, ServiceManager.PostOffice.PuR_PurchaseRequestDocNumToDisplayWhenPuRFormOpened);
		}
		public virtual SBOFrm_SalesOrder NewSBOFrm_SalesOrder(Form form)
		{
			return new SBOFrm_SalesOrder(App, form, ServiceManager.PostOffice.SaO_SalesOrderDocNumToDisplayWhenSalesOrderFormOpened);
		}
		public virtual SBOFrm_ARReserveInvoice NewSBOFrm_ARReserveInvoice(Form form)
		{
			return new SBOFrm_ARReserveInvoice(App, form, ServiceManager.PostOffice.ARR_ARReserveInvoiceDocNumToDisplayWhenARROrderFormOpened);
		}
		public virtual SBOFrm_APReserveInvoice NewSBOFrm_APReserveInvoice(Form form)
		{
			return new SBOFrm_APReserveInvoice(App, form, ServiceManager.PostOffice.APR_APReserveInvoiceDocNumToDisplayWhenAPROrderFormOpened);
		}
		/// <summary>
		/// Unlike its neighbours, the sales quotation wrapper takes no PostOffice value; only App
		/// and the form reach its constructor.
		/// </summary>
		public virtual SBOFrm_SalesQuotation NewSBOFrm_SalesQuotation(Form form)
		{
			return
				new SBOFrm_SalesQuotation(App,
				                         form);
		}
		/// <summary>
		/// The profit center wrapper receives a profit center to display rather than a document
		/// number from PostOffice.
		/// </summary>
		public virtual SBOFrm_ProfitCenter NewSBOFrm_ProfitCenter(Form form)
		{
			return new SBOFrm_ProfitCenter(App, form, ServiceManager.PostOffice.PrC_ProfitCenterToDisplayWhenPrCFormOpened);
		}
		/// <summary>
		/// The receipt from production and issue for production wrappers take no PostOffice value;
		/// App and the form are their only inputs.
		/// </summary>
		public virtual SBOFrm_ReceiptFromProduction NewSBOFrm_ReceiptFromProduction(Form form)
		{
            return new SBOFrm_ReceiptFromProduction(App, form);
		}
		public virtual SBOFrm_IssueForProduction NewSBOFrm_IssueForProduction(Form form)
		{
            return new SBOFrm_IssueForProduction(App, form);
		}
		/// <summary>
		/// Goods receipt PO, goods return and inventory transfer wrappers each read their own
		/// DocNum property from PostOffice at creation time.
		/// </summary>
		public virtual SBOFrm_GoodsReceiptPO NewSBOFrm_GoodsReceiptPO(Form form)
		{
            return new SBOFrm_GoodsReceiptPO(App, form, ServiceManager.PostOffice.GRPO_DocNumToDisplayWhenGoodsReceiptPOFormOpened);
		}
        public virtual SBOFrm_GoodsReturn NewSBOFrm_GoodsReturn(Form form)
        {
            return new SBOFrm_GoodsReturn(App, form, ServiceManager.PostOffice.GoodsReturn_DocNumToDisplayWhenGoodsReturnFormOpened);
        }
        public virtual SBOFrm_InventoryTransfer NewSBOFrm_InventoryTransfer(Form form)
        {
            return new SBOFrm_InventoryTransfer(App, form, ServiceManager.PostOffice.StockTransfer_DocNumToDisplayWhenStockTransferFormOpened);
        }
		/// <summary>
		/// The AR invoice, delivery and sales quotation chooser wrappers, like the production
		/// receipt and issue ones, get only App and the form.
		/// </summary>
		public virtual SBOFrm_ARInvoice NewSBOFrm_ARInvoice(Form form)
		{
            return new SBOFrm_ARInvoice(App, form);
		}
        public virtual SBOFrm_Delivery NewSBOFrm_Delivery(Form form)
        {
            return new SBOFrm_Delivery(App, form);
        }
		public virtual SBOFrm_SalesQuotationChooser NewSBOFrm_SalesQuotationChooser(Form form)
		{
            return new SBOFrm_SalesQuotationChooser(App, form);
		}

		/// <summary>
		/// Parameterless overload; another overload taking a shift day type code appears further
		/// down the class and reaches a different constructor.
		/// </summary>
		public virtual Frm_ShiftDayType NewFrm_ShiftDayType()
		{
			return new Frm_ShiftDayType(App);
		}

		/// <summary>
		/// Two ways to build the shift plan year form: by an explicit date range, or by a single
		/// year with the calling Frm_ShiftPlan passed as parent.
		/// </summary>
		public virtual Frm_ShiftPlanYear NewFrm_ShiftPlanYear(string shiftPlan, DateTime dateFrom, DateTime dateTo)
		{
			return new Frm_ShiftPlanYear(App, shiftPlan, dateFrom, dateTo);
		}
		public virtual Frm_ShiftPlanYear NewFrm_ShiftPlanYear(string shiftPlan, int year, Frm_ShiftPlan parentForm)
		{
			return new Frm_ShiftPlanYear(App, shiftPlan, year, parentForm);
		}
        /// <summary>
        /// The doubled Frm_ prefix is part of the method name. The list pairs each MRPScenarioRow
        /// with a flag and is forwarded as is, together with rerunMRP and the calling sales
        /// quotation wrapper.
        /// </summary>
        public virtual Frm_SQSimulationParameters NewFrm_Frm_SQSimulationParameters(string scenarioCode, List<KeyValuePair<BxPPSDataSet.MRPScenarioRow, bool>> simScenarioCodes, bool rerunMRP, SBOFrm_SalesQuotation parentForm)
		{
			return new Frm_SQSimulationParameters(App, scenarioCode, simScenarioCodes, rerunMRP, parentForm);
		}
		/// <summary>
		/// Parameterless overload; the one taking a shift plan code is declared later in the class.
		/// </summary>
		public virtual Frm_ShiftPlan NewFrm_ShiftPlan()
		{
			return new Frm_ShiftPlan(App);
		}
		/// <summary>
		/// Three overloads reach three different Frm_ResourceFeature constructors: with nothing
		/// extra, with a feature code to select, or with a CFL_ResourceFeature object.
		/// </summary>
		public virtual Frm_ResourceFeature NewFrm_ResourceFeature()
		{
			return new Frm_ResourceFeature(App);
		}
		public virtual Frm_ResourceFeature NewFrm_ResourceFeature(string featureToSelect)
		{
			return new Frm_ResourceFeature(App, featureToSelect);
		}
		public virtual Frm_ResourceFeature NewFrm_ResourceFeature(CFL_ResourceFeature cflWorkCenterFeature)
		{
			return new Frm_ResourceFeature(App, cflWorkCenterFeature);
		}
		/// <summary>
		/// Work center, employee resource, tool and constraint forms each come as a pair:
		/// parameterless, or with a code to load handed straight to the constructor.
		/// </summary>
		public virtual Frm_WorkCenter NewFrm_WorkCenter()
		{
			return new Frm_WorkCenter(App);
		}
		public virtual Frm_WorkCenter NewFrm_WorkCenter(string workCenterCodeToLoad)
		{
			return new Frm_WorkCenter(App, workCenterCodeToLoad);
		}
		public virtual Frm_EmpResource NewFrm_EmpResource()
		{
			return new Frm_EmpResource(App);
		}
		public virtual Frm_EmpResource NewFrm_EmpResource(string empResourceCodeToLoad)
		{
			return new Frm_EmpResource(App, empResourceCodeToLoad);
		}
		public virtual Frm_Tool NewFrm_Tool()
		{
			return new Frm_Tool(App);
		}
		public virtual Frm_Tool NewFrm_Tool(string toolCodeToLoad)
		{
			return new Frm_Tool(App, toolCodeToLoad);
		}
		public virtual Frm_Constraint NewFrm_Constraint()
		{
			return new Frm_Constraint(App);
		}
		public virtual Frm_Constraint NewFrm_Constraint(string constraintCodeToLoad)
		{
			return new Frm_Constraint(App, constraintCodeToLoad);
		}
		/// <summary>
		/// Passes null explicitly as the operation code, matching the string overload called with
		/// null; because it calls the constructor directly, overriding only the string overload
		/// leaves this one unchanged.
		/// </summary>
		public virtual Frm_ManufacturingOperation NewFrm_ManufacturingOperation()
		{
			return new Frm_ManufacturingOperation(App, null);
		}
		public virtual Frm_ManufacturingOperation NewFrm_ManufacturingOperation(string operationCodeToDisplay)
		{
			return new Frm_ManufacturingOperation(App, operationCodeToDisplay);
		}
		/// <summary>
		/// isJobRequirements is forwarded untouched; the factory itself has no separate method per
		/// report variant.
		/// </summary>
		public virtual Frm_JobRequirementReportParameters NewFrm_JobRequirementReportParameters(bool isJobRequirements)
		{
			return new Frm_JobRequirementReportParameters(App, isJobRequirements);
		}
		/// <summary>
		/// Four overloads: none, a resource code with its resource type, a document entry, or a
		/// document entry plus line, each reaching its own constructor.
		/// </summary>
		public virtual Frm_ResourceAllocationView NewFrm_ResourceAllocationView()
		{
			return new Frm_ResourceAllocationView(App);
		}
		public virtual Frm_ResourceAllocationView NewFrm_ResourceAllocationView(string resourceCode, VVOperationResourceTypeEnum resourceType)
		{
			return new Frm_ResourceAllocationView(App,resourceCode,resourceType);
		}
		public virtual Frm_ResourceAllocationView NewFrm_ResourceAllocationView(int docEntry)
		{
			return new Frm_ResourceAllocationView(App, docEntry);
		}
		public virtual Frm_ResourceAllocationView NewFrm_ResourceAllocationView(int docEntry, int docLine)
		{
			return new Frm_ResourceAllocationView(App, docEntry, docLine);
		}
		/// <summary>
		/// Parameterless; the capacity view gets only the application.
		/// </summary>
		public virtual Frm_ResourceCapacityView NewFrm_ResourceCapacityView()
		{
			return new Frm_ResourceCapacityView(App);
		}
        /// <summary>
        /// All six arguments reach the constructor in the declared order after App; docEntry,
        /// docType and docLineCount are plain ints the factory does not check.
        /// </summary>
        public virtual Frm_SerBatNumberSelection NewFrm_SerBatNumberSelection(
            BxDictionary<string, BxPPSDataSet.ItemsRow> transferedSerialBatchItems,
            BxDictionary<int, SerialBatchNumberTransferData> serialBatchNumberTransferLines,
            Frm_InventoryManagementForOutsourcing inventoryManagementForOutsourcingForm,
            int docEntry,
            int docType,
            int docLineCount)
        {
            return new Frm_SerBatNumberSelection(App, transferedSerialBatchItems, serialBatchNumberTransferLines, inventoryManagementForOutsourcingForm, docEntry, docType, docLineCount);
        }

		#endregion

		#region Matrices

		/// <summary>
		/// Each matrix wrapper gets the existing SBO matrix Item together with the parent
		/// BxUIComponent that owns it, after App.
		/// </summary>
		public virtual SBOMtx_BillOfMaterials NewSBOMtx_BillOfMaterialsNew(BxUIComponent parent, Item sboMatrix)
		{
			return new SBOMtx_BillOfMaterials(App, parent, sboMatrix);
		}
		/// <summary>
		/// Same pattern as the BoM matrix: App, parent component, then the SBO matrix item.
		/// </summary>
		public virtual SBOMtx_ProductionOrder NewSBOMtx_ProductionOrderNew(BxUIComponent parent, Item sboMatrix)
		{
			return new SBOMtx_ProductionOrder(App, parent, sboMatrix);
		}

		#endregion
		#region Grids

		/// <summary>
		/// Every grid in this region receives parent, layout conditions, a uid and a row count in
		/// that order after App; rows is forwarded unchecked.
		/// </summary>
		public virtual Grd_ShiftPlanDay NewGrd_ShiftPlanDay(BxUIComponent parent, BxLayoutConditions layoutConditions, string uid, int rows)
		{
			return new Grd_ShiftPlanDay(App, parent, layoutConditions, uid, rows);
		}

		/// <summary>
		/// Same argument order as the shift plan day grid; only the grid type differs.
		/// </summary>
		public virtual Grd_ResourceAllocationView NewGrd_ResourceAllocationView(BxUIComponent parent, BxLayoutConditions layoutConditions,
		                                                                         string uid, int rows)
		{
			return new Grd_ResourceAllocationView(App, parent, layoutConditions, uid, rows);
		}
		public virtual Grd_ResourceCapacity NewGrd_ResourceCapacity(BxUIComponent parent, BxLayoutConditions layoutConditions,
		                                                                         string uid, int rows)
		{
			return new Grd_ResourceCapacity(App, parent, layoutConditions, uid, rows);
		}

		/// <summary>
		/// The material account grid follows the common grid pattern; the material account forms
		/// above are built separately and do not pass through here.
		/// </summary>
		public virtual Grd_MaterialAccount NewGrd_MaterialAccount(BxUIComponent parent, BxLayoutConditions layoutConditions,
		                                                                         string uid, int rows)
		{
			return new Grd_MaterialAccount(App, parent, layoutConditions, uid, rows);
		}

		/// <summary>
		/// The MRP results detail grid is built the same way as the other grids in this region.
		/// </summary>
		public virtual Grd_MRPResultsDetailSource NewGrd_MRPResultsDetailSource(BxUIComponent parent, BxLayoutConditions layoutConditions,
			string uid, int rows)
		{
			return new Grd_MRPResultsDetailSource(App, parent, layoutConditions, uid, rows);
		}

		#endregion
		#region Folders
		/// <summary>
		/// Creates new folder Fdr_BoMOpDetailsResReq for inclusion in the SBO Tab Strip Frm_BoMOpDetails.
		/// </summary>
		public virtual Fdr_BoMOpDetailsResReq NewFdr_BoMOpDetailsResReqNew(BxTabStrip parent)
		{
			return new Fdr_BoMOpDetailsResReq(App, parent);
		}
		/// <summary>
		/// Creates new folder Fdr_BoMOpDetailsParam for inclusion in the SBO Tab Strip Frm_BoMOpDetails.
		/// </summary>
		public virtual Fdr_BoMOpDetailsParam NewFdr_BoMOpDetailsParamNew(BxTabStrip parent)
		{
			return new Fdr_BoMOpDetailsParam(App, parent);
		}
		/// <summary>
		/// Creates new folder Fdr_BoMOpDetailsOutsourcing for inclusion in the SBO Tab Strip Frm_BoMOpDetails.
		/// </summary>
		public virtual Fdr_BoMOpDetailsOutsourcing NewFdr_BoMOpDetailsOutsourcingNew(BxTabStrip parent)
		{
			return new Fdr_BoMOpDetailsOutsourcing(App, parent);
		}
		/// <summary>
		/// The remarks folder carries no summary but follows the same pattern as its siblings: the
		/// tab strip is the parent.
		/// </summary>
		public virtual Fdr_BoMOpDetailsRemarks NewFdr_BoMOpDetailsRemarksNew(BxTabStrip parent)
		{
			return new Fdr_BoMOpDetailsRemarks(App, parent);
		}

		
		/// <summary>
		/// Creates new folder Fdr_ProdOrderOpDetailsResReq for inclusion in the SBO Tab Strip Frm_BoMOpDetails.
		/// </summary>
		public virtual Fdr_ProdOrderOpDetailsResReq NewFdr_ProdOrderOpDetailsResReqNew(BxTabStrip parent)
		{
			return new Fdr_ProdOrderOpDetailsResReq(App, parent);
		}
		/// <summary>
		/// Creates new folder Fdr_ProdOrderOpDetailsParam for inclusion in the SBO Tab Strip Frm_BoMOpDetails.
		/// </summary>
		public virtual Fdr_ProdOrderOpDetailsParam NewFdr_ProdOrderOpDetailsParamNew(BxTabStrip parent)
		{
			return new Fdr_ProdOrderOpDetailsParam(App, parent);
		}
		/// <summary>
		/// Creates new folder Fdr_ProdOrderOpDetailsDates for inclusion in the SBO Tab Strip Frm_BoMOpDetails.
		/// </summary>
		public virtual Fdr_ProdOrderOpDetailsDates NewFdr_ProdOrderOpDetailsDatesNew(BxTabStrip parent)
		{
			return new Fdr_ProdOrderOpDetailsDates(App, parent);
		}
		/// <summary>
		/// Creates new folder Fdr_ProdOrderOpDetailsOutsourcing for inclusion in the SBO Tab Strip Frm_BoMOpDetails.
		/// </summary>
		public virtual Fdr_ProdOrderOpDetailsOutsourcing NewFdr_ProdOrderOpDetailsOutsourcingNew(BxTabStrip parent)
		{
			return new Fdr_ProdOrderOpDetailsOutsourcing(App, parent);
		}
		/// <summary>
		/// Creates new folder Fdr_ProdOrderOpDetailsPDCBookings for inclusion in the SBO Tab Strip Frm_BoMOpDetails.
		/// </summary>
		public virtual Fdr_ProdOrderOpDetailsPDCBookings NewFdr_ProdOrderOpDetailsPDCBookingsNew(BxTabStrip parent)
		{
			return new Fdr_ProdOrderOpDetailsPDCBookings(App, parent);
		}
        /// <summary>
        /// Production order operation remarks folder, built like the other production order
        /// operation folders with the tab strip as parent.
        /// </summary>
        public virtual Fdr_ProdOrderOpDetailsRemarks NewFdr_ProdOrderOpDetailsRemarksNew(BxTabStrip parent)
        {
            return new Fdr_ProdOrderOpDetailsRemarks(App, parent);
        }
		

		#endregion


		#region ChooseFromLists

		/// <summary>
		/// Each choose-from-list method builds a BxCFLContextBase first: either from clientForm and
		/// an edit text uid, or from clientForm, a matrix id, a column id and a row. Here
		/// currentText is forwarded as a third argument.
		/// </summary>
		public virtual CFL_ProdOrderOperation NewCFL_ProdOrderOperation(BxIChooseFromListClient clientForm, string editTextUID, string currentText)
		{
			return new CFL_ProdOrderOperation(App, new BxCFLContextBase(clientForm, editTextUID), currentText);
		}
		public virtual CFL_WorkCenterAllocation NewCFL_WorkCenterAllocation(BxIChooseFromListClient clientForm, string editTextUID)
		{
			return new CFL_WorkCenterAllocation(App, new BxCFLContextBase(clientForm, editTextUID));
		}
		/// <summary>
		/// Matrix form of the context: matrixID, colID and row name the target instead of an edit
		/// text uid.
		/// </summary>
		public virtual CFL_WorkCenterAllocation NewCFL_WorkCenterAllocation(BxIChooseFromListClient clientForm, string matrixID, string colID, int row)
		{
			return new CFL_WorkCenterAllocation(App, new BxCFLContextBase(clientForm, matrixID, colID, row));
		}
		/// <summary>
		/// prodOrderDocNum is one extra constructor argument and exists for both the edit text
		/// context and the matrix context.
		/// </summary>
		public virtual CFL_WorkCenterAllocation NewCFL_WorkCenterAllocation(BxIChooseFromListClient clientForm, string editTextUID, int prodOrderDocNum)
		{
			return new CFL_WorkCenterAllocation(App, new BxCFLContextBase(clientForm, editTextUID), prodOrderDocNum);
		}
		public virtual CFL_WorkCenterAllocation NewCFL_WorkCenterAllocation(BxIChooseFromListClient clientForm, string matrixID, string colID, int row, int prodOrderDocNum)
		{
			return new CFL_WorkCenterAllocation(App, new BxCFLContextBase(clientForm, matrixID, colID, row), prodOrderDocNum);
		}

		/// <summary>
		/// Edit text context only; the profit center CFL has no matrix overload.
		/// </summary>
		public virtual CFL_ProfitCenter NewCFL_ProfitCenter(BxIChooseFromListClient clientForm, string editTextUID)
		{
			return new CFL_ProfitCenter(App, new BxCFLContextBase(clientForm, editTextUID));
		}
		/// <summary>
		/// filterText is forwarded as given; the factory adds no filtering of its own.
		/// </summary>
		public virtual CFL_ShiftDayType NewCFL_ShiftDayType(BxIChooseFromListClient clientForm, string editTextUID, string filterText)
		{
			return new CFL_ShiftDayType(App, new BxCFLContextBase(clientForm, editTextUID), filterText);
		}
		public virtual CFL_ShiftPlan NewCFL_ShiftPlan(BxIChooseFromListClient clientForm, string editTextUID)
		{
			// Passes null as the filter text, matching the next overload called with null.
			return new CFL_ShiftPlan(App, new BxCFLContextBase(clientForm, editTextUID), null);
		}
		public virtual CFL_ShiftPlan NewCFL_ShiftPlan(BxIChooseFromListClient clientForm, string editTextUID, string filterText)
		{
			return new CFL_ShiftPlan(App, new BxCFLContextBase(clientForm, editTextUID), filterText);
		}
		/// <summary>
		/// itemCode and the two flags pass straight through; the factory does not check that
		/// itemCode names a serial or batch managed item.
		/// </summary>
		public virtual CFL_SerialBatch NewCFL_SerialBatch(BxIChooseFromListClient clientForm, string editTextUID, string itemCode, bool isSerialNumber, bool showUnavailable)
		{
			return new CFL_SerialBatch(App, new BxCFLContextBase(clientForm, editTextUID), itemCode, isSerialNumber, showUnavailable);
		}
		/// <summary>
		/// CFL_WorkCenter takes feature, description, filterText and where in that order; this
		/// overload passes null for all four.
		/// </summary>
		public virtual CFL_WorkCenter NewCFL_WorkCenter(BxIChooseFromListClient clientForm,
											string matrixID, string colID, int row)
		{
			return new CFL_WorkCenter(App, new BxCFLContextBase(clientForm, matrixID, colID, row),null,null,null,null);
		}
		/// <summary>
		/// Matrix context with filters; description is always null here, since only the
		/// six-argument edit text overload supplies one.
		/// </summary>
		public virtual CFL_WorkCenter NewCFL_WorkCenter(BxIChooseFromListClient clientForm,
		                                                string matrixID, string colID, int row, string feature, string filterText, string where)
		{
			return new CFL_WorkCenter(App, new BxCFLContextBase(clientForm, matrixID, colID, row),feature,null,filterText, where);
		}
		public virtual CFL_WorkCenter NewCFL_WorkCenter(BxIChooseFromListClient clientForm,
											string editTextUID)
		{
			// Edit text context with all four optional values null, as in the matrix overload.
			return new CFL_WorkCenter(App, new BxCFLContextBase(clientForm, editTextUID),null,null,null,null);
		}
		public virtual CFL_WorkCenter NewCFL_WorkCenter(BxIChooseFromListClient clientForm,
		                                                string editTextUID, string feature, string filterText, string where)
		{
			return new CFL_WorkCenter(App, new BxCFLContextBase(clientForm, editTextUID),feature,null,filterText, where);
		}
		/// <summary>
		/// The only CFL_WorkCenter overload that passes a description; all four values go through
		/// as given.
		/// </summary>
		public virtual CFL_WorkCenter NewCFL_WorkCenter(BxIChooseFromListClient clientForm,
		                                                string editTextUID, string feature, string description, string filterText, string where)
		{
			return new CFL_WorkCenter(App, new BxCFLContextBase(clientForm, editTextUID),feature,description,filterText, where);
		}
		/// <summary>
		/// CFL_EmpResource overloads mirror the work center set exactly: all four values null,
		/// description null only, or all four given.
		/// </summary>
		public virtual CFL_EmpResource NewCFL_EmpResource(BxIChooseFromListClient clientForm,
											string matrixID, string colID, int row)
		{
			return new CFL_EmpResource(App, new BxCFLContextBase(clientForm, matrixID, colID, row),null,null,null,null);
		}
		public virtual CFL_EmpResource NewCFL_EmpResource(BxIChooseFromListClient clientForm,
		                                                string matrixID, string colID, int row, string feature, string filterText, string where)
		{
			return new CFL_EmpResource(App, new BxCFLContextBase(clientForm, matrixID, colID, row),feature,null,filterText, where);
		}
		public virtual CFL_EmpResource NewCFL_EmpResource(BxIChooseFromListClient clientForm,
											string editTextUID)
		{
			return new CFL_EmpResource(App, new BxCFLContextBase(clientForm, editTextUID),null,null,null,null);
		}
		public virtual CFL_EmpResource NewCFL_EmpResource(BxIChooseFromListClient clientForm,
		                                                string editTextUID, string feature, string filterText, string where)
		{
			return new CFL_EmpResource(App, new BxCFLContextBase(clientForm, editTextUID),feature,null,filterText, where);
		}
		public virtual CFL_EmpResource NewCFL_EmpResource(BxIChooseFromListClient clientForm,
		                                                string editTextUID, string feature, string description, string filterText, string where)
		{
			return new CFL_EmpResource(App, new BxCFLContextBase(clientForm, editTextUID),feature,description,filterText, where);
		}
		/// <summary>
		/// Tool overloads follow the same five-way scheme as work centers and employee resources.
		/// </summary>
		public virtual CFL_Tool NewCFL_Tool(BxIChooseFromListClient clientForm,
											string matrixID, string colID, int row)
		{
			return new CFL_Tool(App, new BxCFLContextBase(clientForm, matrixID, colID, row),null,null,null,null);
		}
		public virtual CFL_Tool NewCFL_Tool(BxIChooseFromListClient clientForm,
		                                                string matrixID, string colID, int row, string feature, string filterText, string where)
		{
			return new CFL_Tool(App, new BxCFLContextBase(clientForm, matrixID, colID, row),feature,null,filterText, where);
		}
		public virtual CFL_Tool NewCFL_Tool(BxIChooseFromListClient clientForm,
											string editTextUID)
		{
			return new CFL_Tool(App, new BxCFLContextBase(clientForm, editTextUID),null,null,null,null);
		}
		public virtual CFL_Tool NewCFL_Tool(BxIChooseFromListClient clientForm,
		                                                string editTextUID, string feature, string filterText, string where)
		{
			return new CFL_Tool(App, new BxCFLContextBase(clientForm, editTextUID),feature,null,filterText, where);
		}
		public virtual CFL_Tool NewCFL_Tool(BxIChooseFromListClient clientForm,
		                                                string editTextUID, string feature, string description, string filterText, string where)
		{
			return new CFL_Tool(App, new BxCFLContextBase(clientForm, editTextUID),feature,description,filterText, where);
		}
		/// <summary>
		/// Constraint overloads follow the same five-way scheme again, with matrix and edit text
		/// contexts.
		/// </summary>
		public virtual CFL_Constraint NewCFL_Constraint(BxIChooseFromListClient clientForm,
											string matrixID, string colID, int row)
		{
			return new CFL_Constraint(App, new BxCFLContextBase(clientForm, matrixID, colID, row),null,null,null,null);
		}
		public virtual CFL_Constraint NewCFL_Constraint(BxIChooseFromListClient clientForm,
		                                                string matrixID, string colID, int row, string feature, string filterText, string where)
		{
			return new CFL_Constraint(App, new BxCFLContextBase(clientForm, matrixID, colID, row),feature,null,filterText, where);
		}
		public virtual CFL_Constraint NewCFL_Constraint(BxIChooseFromListClient clientForm,
											string editTextUID)
		{
			return new CFL_Constraint(App, new BxCFLContextBase(clientForm, editTextUID),null,null,null,null);
		}
		public virtual CFL_Constraint NewCFL_Constraint(BxIChooseFromListClient clientForm,
		                                                string editTextUID, string feature, string filterText, string where)
		{
			return new CFL_Constraint(App, new BxCFLContextBase(clientForm, editTextUID),feature,null,filterText, where);
		}
		public virtual CFL_Constraint NewCFL_Constraint(BxIChooseFromListClient clientForm,
		                                                string editTextUID, string feature, string description, string filterText, string where)
		{
			return new CFL_Constraint(App, new BxCFLContextBase(clientForm, editTextUID),feature,description,filterText, where);
		}

		/// <summary>
		/// Overloads without resourceCode reach a shorter constructor; those with resourceCode but
		/// no where pass null for where.
		/// </summary>
		public virtual CFL_ResourceFeature NewCFL_ResourceFeature(BxIChooseFromListClient clientForm, string matrixID, string colID, int row, VVOperationResourceTypeEnum resourceType)
		{
			return new CFL_ResourceFeature(App, new BxCFLContextBase(clientForm, matrixID, colID, row), resourceType);
		}
		public virtual CFL_ResourceFeature NewCFL_ResourceFeature(BxIChooseFromListClient clientForm, string matrixID, string colID, int row, VVOperationResourceTypeEnum resourceType, string resourceCode)
		{
			return new CFL_ResourceFeature(App, new BxCFLContextBase(clientForm, matrixID, colID, row), resourceType, resourceCode, null);
		}
		public virtual CFL_ResourceFeature NewCFL_ResourceFeature(BxIChooseFromListClient clientForm, string matrixID, string colID, int row, VVOperationResourceTypeEnum resourceType, string resourceCode, string where)
		{
			return new CFL_ResourceFeature(App, new BxCFLContextBase(clientForm, matrixID, colID, row), resourceType, resourceCode, where);
		}
		public virtual CFL_ResourceFeature NewCFL_ResourceFeature(BxIChooseFromListClient clientForm, string editTextUID, VVOperationResourceTypeEnum resourceType)
		{
			return new CFL_ResourceFeature(App, new BxCFLContextBase(clientForm, editTextUID), resourceType);
		}
		public virtual CFL_ResourceFeature NewCFL_ResourceFeature(BxIChooseFromListClient clientForm, string editTextUID, VVOperationResourceTypeEnum resourceType, string resourceCode)
		{
			return new CFL_ResourceFeature(App, new BxCFLContextBase(clientForm, editTextUID), resourceType, resourceCode, null);
		}
		public virtual CFL_ResourceFeature NewCFL_ResourceFeature(BxIChooseFromListClient clientForm, string editTextUID, VVOperationResourceTypeEnum resourceType, string resourceCode, string where)
		{
			return new CFL_ResourceFeature(App, new BxCFLContextBase(clientForm, editTextUID), resourceType, resourceCode, where);
		}
		/// <summary>
		/// The context is built with the matrix constructor: gridID and editTextUID take the
		/// positions the matrix overloads use for matrixID and colID, followed by row.
		/// </summary>
		public virtual CFL_ResourceFeature NewCFL_ResourceFeature(BxIChooseFromListClient clientForm, string editTextUID, VVOperationResourceTypeEnum resourceType, string resourceCode, string where, string gridID, int row)
		{
			return new CFL_ResourceFeature(App, new BxCFLContextBase(clientForm, gridID, editTextUID, row), resourceType, resourceCode, where);
		}
		/// <summary>
		/// Same context as the previous overload, with linked passed as one more constructor
		/// argument.
		/// </summary>
		public virtual CFL_ResourceFeature NewCFL_ResourceFeature(BxIChooseFromListClient clientForm, string editTextUID, VVOperationResourceTypeEnum resourceType, string resourceCode, string where, string gridID, int row, bool linked)
		{
			return new CFL_ResourceFeature(App, new BxCFLContextBase(clientForm, gridID, editTextUID, row), resourceType, resourceCode, where, linked);
		}

		/// <summary>
		/// The second overload also hands a ManufacturingOperationDataTable to the constructor; the
		/// first passes only the context.
		/// </summary>
		public virtual CFL_ManufacturingOperations NewCFL_ManufacturingOperations(BxIChooseFromListClient clientForm, string editTextUID)
		{
			return new CFL_ManufacturingOperations(App, new BxCFLContextBase(clientForm, editTextUID));
		}
		public virtual CFL_ManufacturingOperations NewCFL_ManufacturingOperations(BxIChooseFromListClient clientForm, string editTextUID, ManufacturingOperationDataTable table)
		{
			return new CFL_ManufacturingOperations(App, new BxCFLContextBase(clientForm, editTextUID), table);
		}
		/// <summary>
		/// series is always the last argument; the where overload inserts its filter before it.
		/// </summary>
		public virtual CFL_ProductionOrderForDocNum NewCFL_ProductionOrderForDocNum(BxIChooseFromListClient clientForm, string editTextUID, bool onlyReleased, int series)
		{
			return new CFL_ProductionOrderForDocNum(App, new BxCFLContextBase(clientForm, editTextUID), onlyReleased, series);
		}
		public virtual CFL_ProductionOrderForDocNum NewCFL_ProductionOrderForDocNum(BxIChooseFromListClient clientForm, string editTextUID, bool onlyReleased, string where, int series)
		{
			return new CFL_ProductionOrderForDocNum(App, new BxCFLContextBase(clientForm, editTextUID), onlyReleased, where, series);
		}

		/// <summary>
		/// This overload takes a ProductionOrdersObjectList, but the CFL constructor needs a data
		/// table, so the list is turned into a new table before the CFL is built.
		/// </summary>
		public virtual CFL_ProductionOrderForDocNum NewCFL_ProductionOrderForDocNum(BxIChooseFromListClient clientForm, string editTextUID, bool onlyReleased, 
			string where, ProductionOrdersObjectList prodOrderTable, int series)
		{
            // An empty table is created from the shared BxPPSDataSet.Me instance to receive the
            // list's contents.
            ProductionOrderDataTable prodOrderDT = BxPPSDataSet.Me.NewProductionOrdersDataTable();
            // Writes every property of each object in the list into rows of prodOrderDT.
            prodOrderTable.SaveToDataTableWithAllProperties(prodOrderDT);
            // Replaces the NULL_Int marker in OriginNumberSBO with 0 row by row; for example rows
            // holding 1234 and the marker come out as 1234 and 0. The change is made on the new
            // table's rows.
            foreach (BxPPSDataSet.ProductionOrdersRow orderRow in prodOrderDT)
            {
                if(orderRow.OriginNumberSBO == BxCoreUtility.NULL_Int)
                    orderRow.OriginNumberSBO = 0;
            }
            // The adjusted table is what the CFL receives, so it sees 0 wherever the list held the
            // marker.
            return new CFL_ProductionOrderForDocNum(App, new BxCFLContextBase(clientForm, editTextUID), onlyReleased, where, prodOrderDT, series);
		}

		/// <summary>
		/// series comes last; the where and table overloads add their arguments before it.
		/// </summary>
		public virtual CFL_SalesOrderForDocNum NewCFL_SalesOrderForDocNum(BxIChooseFromListClient clientForm, string editTextUID, bool onlyOpen, int series)
		{
			return new CFL_SalesOrderForDocNum(App, new BxCFLContextBase(clientForm, editTextUID), series);
		}
		public virtual CFL_SalesOrderForDocNum NewCFL_SalesOrderForDocNum(BxIChooseFromListClient clientForm, string editTextUID, bool onlyOpen, string where, int series)
		{
			return new CFL_SalesOrderForDocNum(App, new BxCFLContextBase(clientForm, editTextUID), where, series);
		}
		/// <summary>
		/// The caller's SalesOrdersDataTable is passed with the filter and series, in that order.
		/// </summary>
		public virtual CFL_SalesOrderForDocNum NewCFL_SalesOrderForDocNum(BxIChooseFromListClient clientForm, string editTextUID, 
			bool onlyOpen, string where, SalesOrdersDataTable salesOrderTable, int series)
		{
			return new CFL_SalesOrderForDocNum(App,new BxCFLContextBase(clientForm,editTextUID),where,salesOrderTable, series);
		}

		public virtual CFL_PurchaseOrderForDocNum NewCFL_PurchaseOrderForDocNum(BxIChooseFromListClient clientForm, string editTextUID, bool onlyOpen)
		{
			return new CFL_PurchaseOrderForDocNum(App,new BxCFLContextBase(clientForm,editTextUID));
		}
		public virtual CFL_PurchaseOrderForDocNum NewCFL_PurchaseOrderForDocNum(BxIChooseFromListClient clientForm, string editTextUID, bool onlyOpen, string where)
		{
			return new CFL_PurchaseOrderForDocNum(App,new BxCFLContextBase(clientForm,editTextUID),where);
		}
		public virtual CFL_PurchaseOrderForDocNum NewCFL_PurchaseOrderForDocNum(BxIChooseFromListClient clientForm, string editTextUID, bool onlyOpen, string where, string supplierCode)
		{
			return new CFL_PurchaseOrderForDocNum(App,new BxCFLContextBase(clientForm,editTextUID), where);
		}
		/// <summary>
		/// The table overload hands where and the PurchaseOrdersDataTable on in that order; the
		/// version further down also adds series.
		/// </summary>
		public virtual CFL_PurchaseOrderForDocNum NewCFL_PurchaseOrderForDocNum(BxIChooseFromListClient clientForm, string editTextUID, 
			bool onlyOpen, string where, PurchaseOrdersDataTable purchaseOrderTable)
		{
			return new CFL_PurchaseOrderForDocNum(App,new BxCFLContextBase(clientForm,editTextUID),where,purchaseOrderTable);
		}

		/// <summary>
		/// onlyOpen, onlyFromBX and supplierCode reach the constructor as given; the overload that
		/// follows adds series at the end.
		/// </summary>
		public virtual CFL_PurchaseOrderForDocNum NewCFL_PurchaseOrderForDocNum(BxIChooseFromListClient clientForm, string editTextUID, bool onlyOpen, bool onlyFromBX, string supplierCode)
		{
			return new CFL_PurchaseOrderForDocNum(App,new BxCFLContextBase(clientForm,editTextUID), onlyOpen, onlyFromBX, supplierCode);
		}
		public virtual CFL_PurchaseOrderForDocNum NewCFL_PurchaseOrderForDocNum(BxIChooseFromListClient clientForm, string editTextUID,
			bool onlyOpen, string where, PurchaseOrdersDataTable purchaseOrderTable, int series)
		{
			return new CFL_PurchaseOrderForDocNum(App, new BxCFLContextBase(clientForm, editTextUID), where, purchaseOrderTable, series);
		}
		public virtual CFL_PurchaseOrderForDocNum NewCFL_PurchaseOrderForDocNum(BxIChooseFromListClient clientForm, string editTextUID,
			bool onlyOpen, bool onlyFromBX, string supplierCode, int series)
		{
			return new CFL_PurchaseOrderForDocNum(App, new BxCFLContextBase(clientForm, editTextUID), onlyOpen, onlyFromBX, supplierCode, series);
		}

		/// <summary>
		/// Here where precedes onlyOpen, the reverse of the other purchase order overloads, and the
		/// constructor receives where, onlyOpen, supplierCode and series in that order.
		/// </summary>
		public virtual CFL_PurchaseOrderForDocNum NewCFL_PurchaseOrderForDocNum(BxIChooseFromListClient clientForm, string editTextUID, string where, bool onlyOpen, 
			string supplierCode, int series)
		{
			return new CFL_PurchaseOrderForDocNum(App, new BxCFLContextBase(clientForm, editTextUID), where, onlyOpen, supplierCode, series);
		}
		/// <summary>
		/// Reason CFL comes in three forms: matrix cell, edit text, or edit text with a
		/// ReasonCodesDataTable supplied by the caller.
		/// </summary>
		public virtual CFL_Reason NewCFL_Reason(BxIChooseFromListClient clientForm, string matrixID, string colID, int row)
		{
			return new CFL_Reason(App, new BxCFLContextBase(clientForm, matrixID, colID, row));
		}
		public virtual CFL_Reason NewCFL_Reason(BxIChooseFromListClient clientForm, string editTextUID)
		{
			return new CFL_Reason(App, new BxCFLContextBase(clientForm, editTextUID));
		}
		public virtual CFL_Reason NewCFL_Reason(BxIChooseFromListClient clientForm, string editTextUID, ReasonCodesDataTable table)
		{
			return new CFL_Reason(App, new BxCFLContextBase(clientForm, editTextUID), table);
		}
		/// <summary>
		/// isOperation is forwarded as given; the second overload appends a where filter.
		/// </summary>
		public virtual CFL_Item NewCFL_Item(BxIChooseFromListClient clientForm, string editTextUID, bool isOperation)
		{
			return new CFL_Item(App, new BxCFLContextBase(clientForm, editTextUID), isOperation);
		}
		public virtual CFL_Item NewCFL_Item(BxIChooseFromListClient clientForm, string editTextUID, bool isOperation, string where)
		{
			return new CFL_Item(App, new BxCFLContextBase(clientForm, editTextUID), isOperation, where);
		}
		/// <summary>
		/// Employee CFL: edit text, edit text with a where filter, or a matrix cell.
		/// </summary>
		public virtual CFL_Employees NewCFL_Employees(BxIChooseFromListClient clientForm, string editTextUID)
		{
			return new CFL_Employees(App, new BxCFLContextBase(clientForm, editTextUID));
		}
		public virtual CFL_Employees NewCFL_Employees(BxIChooseFromListClient clientForm, string editTextUID, string where)
		{
			return new CFL_Employees(App, new BxCFLContextBase(clientForm, editTextUID), where);
		}
		public virtual CFL_Employees NewCFL_Employees(BxIChooseFromListClient clientForm, string matrixID, string colID, int row)
		{
			return new CFL_Employees(App, new BxCFLContextBase(clientForm, matrixID, colID, row));
		}
		/// <summary>
		/// Business partner CFL: edit text context, optionally with a where filter.
		/// </summary>
		public virtual CFL_BusinessPartners NewCFL_BusinessPartners(BxIChooseFromListClient clientForm, string editTextUID)
		{
			return new CFL_BusinessPartners(App, new BxCFLContextBase(clientForm, editTextUID));
		}
		public virtual CFL_BusinessPartners NewCFL_BusinessPartners(BxIChooseFromListClient clientForm, string editTextUID, string where)
		{
			return new CFL_BusinessPartners(App, new BxCFLContextBase(clientForm, editTextUID), where);
		}

		/// <summary>
		/// mtoCodeStr and condition are forwarded as strings; the factory does not parse or combine
		/// them.
		/// </summary>
		public virtual CFL_MTOScenario NewCFL_MTOScenario(BxIChooseFromListClient clientForm, string editTextUID, string mtoCodeStr, string condition)
		{
			return new CFL_MTOScenario(App, new BxCFLContextBase(clientForm, editTextUID), mtoCodeStr, condition);
		}

        /// <summary>
        /// The bin location CFL gets null as its third argument, and no overload here lets a caller
        /// set it.
        /// </summary>
        public virtual CFL_BinLocation NewCFL_BinLocation(BxIChooseFromListClient clientForm, string editTextUID)
	    {
			return new CFL_BinLocation(App, new BxCFLContextBase(clientForm, editTextUID), null);
		}
		#endregion
		#region WBPs (Web Browser Panes)

		/// <summary>
		/// The web browser pane takes a height where the grids take a row count.
		/// </summary>
		public virtual WBP_MaterialAccountVisualizer NewWBP_MaterialAccountVisualizer(BxUIComponent parent, BxLayoutConditions layoutConditions, string uid, int height)
		{
			return new WBP_MaterialAccountVisualizer(App, parent, layoutConditions, uid, height);
		}

		/// <summary>
		/// Three SOL picker overloads: none, a project code, or a top order described by type,
		/// entry, number and line plus the form it came from.
		/// </summary>
		public virtual Frm_SOLPicker NewFrm_SOLPicker()
        {
			return new Frm_SOLPicker(App);
		}

		public virtual Frm_SOLPicker NewFrm_SOLPicker(string projectCode)
        {
			return new Frm_SOLPicker(App, projectCode);
		}

		public virtual Frm_SOLPicker NewFrm_SOLPicker(VVOrderTypeEnum topOrderType, int topOrderDocEntry, int topOrderDocNumber, int topOrderLineNumber, BxPPSSBOForm topOrdersForm)
		{
			return new Frm_SOLPicker(App,topOrderType,topOrderDocEntry,topOrderDocNumber,topOrderLineNumber, topOrdersForm);
		}

		/// <summary>
		/// The procurement graph adds the visual line number and an MTO scenario to the top order
		/// values.
		/// </summary>
		public virtual Frm_ProcurementGraph NewFrm_ProcurementGraph(VVOrderTypeEnum topOrderType, int topOrderDocEntry, int topOrderDocNumber, int topOrderLineNumber, int topOrderLineVisual, string mtoScenario)
        {
			return new Frm_ProcurementGraph(App,topOrderType,topOrderDocEntry,topOrderDocNumber,topOrderLineNumber,topOrderLineVisual, mtoScenario);
		}

		/// <summary>
		/// Same top order values as the graph, without the MTO scenario.
		/// </summary>
		public virtual Frm_ProcurementOrders NewFrm_ProcurementOrders(VVOrderTypeEnum topOrderType, int topOrderDocEntry, int topOrderDocNumber, int topOrderLineNumber, int topOrderLineVisual)
		{
			return new Frm_ProcurementOrders(App, topOrderType, topOrderDocEntry, topOrderDocNumber, topOrderLineNumber, topOrderLineVisual);
		}

		/// <summary>
		/// The defaults null, 0m and default(DateTime) are filled in at each call site, so a caller
		/// that leaves out itemCode to dueDate passes exactly those values to the form.
		/// </summary>
		public virtual Frm_SOLReferences NewFrm_SOLReferences(VVOrderTypeEnum orderType, int orderDocEntry, int orderDocNum,
			int orderLineNumber, int orderLineVisual, string itemCode = null, string itemName = null, Decimal quantity = 0m, String uom = null, DateTime dueDate = default(DateTime))
        {
			return new Frm_SOLReferences(App,orderType,orderDocEntry,orderDocNum,orderLineNumber,orderLineVisual,itemCode,itemName,quantity,uom,dueDate);
		}

		/// <summary>
		/// The calling report form is handed to the new form together with the scenario entry.
		/// </summary>
		public virtual Frm_GroupOrderRecommendations NewFrm_GroupOrderRecommendations(int scenarioAbsEntry, SBOFrm_OrderRecommendationReport callerForm)
		{
			return new Frm_GroupOrderRecommendations(App, scenarioAbsEntry, callerForm);
		}

		/// <summary>
		/// Reads two PostOffice values, the scenario entry and a sales-orders refresh value,
		/// through App.ServiceManager, the same object the ServiceManager property returns.
		/// </summary>
		public virtual SBOFrm_OrderRecommendationsSelectionCriteria NewSBOFrm_OrderRecommendationsSelectionCriteria(Form form)
		{
			return new SBOFrm_OrderRecommendationsSelectionCriteria(App, form,
				App.ServiceManager.PostOffice.OrderRecommendationsSelectionCriteria_ScenarioAbsEntry,
				App.ServiceManager.PostOffice.OrderRecommendationsSelectionCriteria_SalesOrdersRefreshData);
		}

		/// <summary>
		/// Same two-value pattern for the report, from its own pair of PostOffice properties.
		/// </summary>
		public virtual SBOFrm_OrderRecommendationReport NewSBOFrm_OrderRecommendationReport(Form form)
		{
			return new SBOFrm_OrderRecommendationReport(App, form,
				App.ServiceManager.PostOffice.OrderRecommendations_ScenarioAbsEntry,
				App.ServiceManager.PostOffice.OrderRecommendations_SalesOrdersRefreshData);
		}

		/// <summary>
		/// The sequence diagram can also get MRP statistics; the first overload calls a constructor
		/// without them.
		/// </summary>
		public virtual Frm_SequenceDiagram NewFrm_SequenceDiagram(int docEntry)
		{
			return new Frm_SequenceDiagram(App,docEntry);
		}
		public virtual Frm_SequenceDiagram NewFrm_SequenceDiagram(int docEntry, BxPPSMRPStatistics mrpStats)
		{
			return new Frm_SequenceDiagram(App, docEntry, mrpStats);
		}

		#endregion

        /// <summary>
        /// Database connection setup form built from App alone.
        /// </summary>
        public virtual Frm_DBConnectionSetup NewFrm_DBConnectionSetup()
        {
            return new Frm_DBConnectionSetup(App);
        }
        /// <summary>
        /// PDC problem reason CFL with an edit text context only.
        /// </summary>
        public virtual CFL_PDCProblemReasonSelectionBig NewCFL_PDCProblemReasonSelectionBig(BxIChooseFromListClient clientForm, string editTextUID)
        {
            return new CFL_PDCProblemReasonSelectionBig(App, new BxCFLContextBase(clientForm, editTextUID));
        }

        public virtual Frm_OutsourcedManufacturingOverview NewFrm_OutsourcedManufacturingOverview()
        {
            return new Frm_OutsourcedManufacturingOverview(App);
        }
        /// <summary>
        /// The outsourcing inventory form opens either for a supplier and document entry or with no
        /// preset values.
        /// </summary>
        public virtual Frm_InventoryManagementForOutsourcing NewFrm_InventoryManagementForOutsourcing(string supplierCode, int docEntry)
        {
            return new Frm_InventoryManagementForOutsourcing(App, supplierCode, docEntry);
        }
        public virtual Frm_InventoryManagementForOutsourcing NewFrm_InventoryManagementForOutsourcing()
        {
            return new Frm_InventoryManagementForOutsourcing(App);
        }
        public virtual Frm_OperationDelayPrognosis NewFrm_OperationDelayPrognosis()
        {
            return new Frm_OperationDelayPrognosis(App);
        }

	    public virtual Frm_MaterialShortageDetectionReport NewFrm_MaterialShortageDetectionReport()
		{
            return new Frm_MaterialShortageDetectionReport(App);
        }

	    /// <summary>
	    /// Three overloads for allocation management: none, two lists of entries and numbers, or an
	    /// onlyErrors flag.
	    /// </summary>
	    public virtual Frm_ProductionOrderAllocationManagement NewFrm_ProductionOrderAllocationManagement()
	    {
		    return new Frm_ProductionOrderAllocationManagement(App);
	    }

        public virtual Frm_ProductionOrderAllocationManagement NewFrm_ProductionOrderAllocationManagement(List<int> docEntriesToShow, List<int> docNumbersToShow)
        {
            return new Frm_ProductionOrderAllocationManagement(App, docEntriesToShow, docNumbersToShow);
        }

        public virtual Frm_ProductionOrderAllocationManagement NewFrm_ProductionOrderAllocationManagement(bool onlyErrors)
        {
            return new Frm_ProductionOrderAllocationManagement(App, onlyErrors);
        }

        public virtual Frm_OpenProductionOrders NewFrm_OpenProductionOrders()
        {
			return new Frm_OpenProductionOrders(App);

        }
		/// <summary>
		/// The production order document entries list is forwarded as given.
		/// </summary>
		public virtual Frm_MissingPartsReport NewFrm_MissingPartsReport(List<int> prodOrderDocEntries)
		{
			return new Frm_MissingPartsReport(App, prodOrderDocEntries);
		}
		public virtual Frm_WCUnavailabilityManagement NewFrm_WCUnavailabilityManagement()
		{
			return new Frm_WCUnavailabilityManagement(App);
		}
        public virtual Frm_PDCBookingsOfficeTerminal NewFrm_PDCBookingsOfficeTerminal()
        {
            return new Frm_PDCBookingsOfficeTerminal(App);
        }

        public virtual Frm_PDCSimpleShopFloorWizard NewFrm_PDCSimpleShopFloorWizard()
        {
            return new Frm_PDCSimpleShopFloorWizard(App);
        }
		public virtual Frm_PDCSheetGeneratorParameters NewFrm_PDCSheetGeneratorParameters()
		{
			return new Frm_PDCSheetGeneratorParameters(App);
		}
		public virtual Frm_BillOfMaterialsRepairParameters NewFrm_BillOfMaterialsRepairParameters()
		{
			return new Frm_BillOfMaterialsRepairParameters(App);
		}
		public virtual Frm_ProductionOrdersRepairParameters NewFrm_ProductionOrdersRepairParameters()
		{
			return new Frm_ProductionOrdersRepairParameters(App);
		}
		public virtual Frm_BoMImporterParameters NewFrm_BoMImporterParameters()
		{
			return new Frm_BoMImporterParameters(App);
		}
		public virtual Frm_ManOpImporterParameters NewFrm_ManOpImporterParameters()
		{
			return new Frm_ManOpImporterParameters(App);
		}
		public virtual Frm_ProdOrderImporterParameters NewFrm_ProdOrderImporterParameters()
		{
			return new Frm_ProdOrderImporterParameters(App);
		}
		/// <summary>
		/// Import parameters, item name, linked object type and document form are forwarded in that
		/// order.
		/// </summary>
		public virtual Frm_ImporterResult NewFrm_ImporterResult(ImporterParameters importParams, string itemName, BoLinkedObject codeLinkedObject, BoFormObjectEnum docForm)
		{
			return new Frm_ImporterResult(App, importParams, itemName, codeLinkedObject, docForm);
		}
		public virtual Frm_ResourceCapacityInconsistency NewFrm_ResourceCapacityInconsistency()
		{
			return new Frm_ResourceCapacityInconsistency(App);
		}
		public virtual Frm_OutsourcingDeliveryNoteReprintParameters NewFrm_OutsourcingDeliveryNoteReprintParameters(int puoDocNumber, string cardCode)
		{
			return new Frm_OutsourcingDeliveryNoteReprintParameters(App, puoDocNumber, cardCode);
		}
		/// <summary>
		/// Conflicts form takes its parent form, optionally with an
		/// UnavailabilityConfirmationStatus from the same form class.
		/// </summary>
		public virtual Frm_ResourceAllocationConflicts NewFrm_ResourceAllocationConflicts(BxFormUI parentForm)
		{
			return new Frm_ResourceAllocationConflicts(App, parentForm);
		}
		public virtual Frm_ResourceAllocationConflicts NewFrm_ResourceAllocationConflicts(BxFormUI parentForm, Frm_ResourceAllocationConflicts.UnavailabilityConfirmationStatus confirmationStatus)
		{
			return new Frm_ResourceAllocationConflicts(App, parentForm, confirmationStatus);
		}
		/// <summary>
		/// Delegates with null workCenterCode and resourceType 0, the literal C# converts to any
		/// enum; since it goes through the virtual overload, overriding that overload also changes
		/// this one.
		/// </summary>
		public virtual Frm_WorkCenterUnavailable NewFrm_WorkCenterUnavailable(BxFormUI parentForm, string allocationCode)
		{
			return NewFrm_WorkCenterUnavailable(parentForm,allocationCode,null,0);
		}
        public virtual Frm_WorkCenterUnavailable NewFrm_WorkCenterUnavailable(BxFormUI parentForm, string allocationCode, string workCenterCode, VVOperationResourceTypeEnum resourceType)
		{
            return new Frm_WorkCenterUnavailable(App, parentForm, allocationCode, workCenterCode, resourceType);
		}
        public virtual Frm_PDCAdministration NewFrm_PDCAdministration()
        {
            return new Frm_PDCAdministration(App);
        }
        /// <summary>
        /// Booking code, material flag and line id pass straight through to the serial batch
        /// administration form.
        /// </summary>
        public virtual Frm_PDCAdministrationSerialBatch NewFrm_PDCAdministrationSerialBatch(string pdcBookingCode, bool isForMaterials, string lineID)
        {
            return new Frm_PDCAdministrationSerialBatch(App, pdcBookingCode, isForMaterials, lineID);
        }
        /// <summary>
        /// The overload without a document entry passes 0 as prodOrderDocEntry, not the NULL_Int
        /// marker used elsewhere.
        /// </summary>
        public virtual Frm_AllocationReport NewFrm_AllocationReport(List<BxPPSMRPLogItem> logEntries, int prodOrderDocEntry)
	    {
			return new Frm_AllocationReport(App, logEntries, prodOrderDocEntry);
	    }
		public virtual Frm_AllocationReport NewFrm_AllocationReport(List<BxPPSMRPLogItem> logEntries)
		{
            return new Frm_AllocationReport(App, logEntries, 0);
		}
		public virtual Frm_Reasons NewFrm_Reasons()
		{
			return new Frm_Reasons(App);
		}
        public virtual Frm_MaCCErrorList NewFrm_MaCCErrorList(MaCCErrorList errorLog)
	    {
	        return new Frm_MaCCErrorList(App, errorLog);
	    }

		/// <summary>
		/// Returns nothing: the form is built inside and the caller receives no reference to it.
		/// </summary>
		public void NewFrm_MRPResults(BxPPSMRPStatistics mrpStatistics)
		{
			// The caption is filled from the localized format with the scenario code and the
			// current application time, formatted by the value formatter opened from
			// ServiceManager.
			string caption = BxPPSLocalization.L.BXMRPResultsForScenarioAndDateFormat(
				mrpStatistics.Parameters.ScenarioCode, 
				App.ServiceManager.OpenBxSBOValueFormater().DateToString(App.GetDateTimeNow()));
			// The user control form is constructed with App, a sizeable border, a fixed string,
			// the caption, the fixed numbers 800 and 500, and the statistics.
			TxUserControlForm<UC_MRPResult> frm = new TxUserControlForm<UC_MRPResult>(App, BxFormBorderStyle.Sizeable, "BXPMRP3", caption, 800, 500, mrpStatistics);

		}
	    public virtual Frm_WorkCenterTimeDiagramParameters NewFrm_WorkCenterTimeDiagramParameters()
	    {
	        return new Frm_WorkCenterTimeDiagramParameters(App);
	    }
	    public virtual Frm_WorkCenterUsageChartParameters NewFrm_WorkCenterUsageChartParameters()
	    {
	        return new Frm_WorkCenterUsageChartParameters(App);
	    }
        public virtual Frm_WorkCenterUsageChart NewFrm_WorkCenterUsageChart(Frm_WorkCenterUsageChart.WCUCParameters parameters)
        {
            return new Frm_WorkCenterUsageChart(App, parameters);
        }
	    public virtual Frm_OutsourcedManufacturingOverViewChart NewFrm_OutsourcedManufacturingOverViewChart()
	    {
	        return new Frm_OutsourcedManufacturingOverViewChart(App);
	    }
        /// <summary>
        /// Internal and virtual: code outside the assembly cannot call it. All seven arguments
        /// reach the constructor in declared order after App.
        /// </summary>
        internal virtual Frm_MPRResultsDetail NewFrm_MPRResultsDetail(MRPResultsGridUIBase.CellUserData cdata,
																          BxDictionary<string, string> itemDescriptions,
																          BxPPSDataSet.MRPErrorLogDataTable mrpErrorLogDataTable, 
																		  Set<int> prodOrderErrorDocEntries, 
                                                                          List<BxPPSMRPLogItem> allLogEntries,
																	      MRPResultsGridUIBase parentForm, bool showRecommendations)
	    {
			return new Frm_MPRResultsDetail(App, cdata, itemDescriptions, 
			                                mrpErrorLogDataTable, 
			                                prodOrderErrorDocEntries, 
                                            allLogEntries,
			                                parentForm, showRecommendations);
	    }

		/// <summary>
		/// Internal like the results detail method; the settings form gets only App.
		/// </summary>
		internal virtual Frm_Settings NewFrm_Settings()
		{
			return new Frm_Settings(App);
		}
	    public virtual Frm_MRPDebugVisualizerParameters NewFrm_MRPDebugVisualizerParameters()
	    {
	        return new Frm_MRPDebugVisualizerParameters(App);
	    }
	    /// <summary>
	    /// Unlike the other methods, this one passes App.DIApplication rather than App, and it
	    /// calls ShowDialog itself.
	    /// </summary>
	    public virtual WinFrm_MRPDebug NewWinFrm_MRPDebug(BxPPSDataSet mrpTraceDataSet)
	    {
	        WinFrm_MRPDebug frm = new WinFrm_MRPDebug(App.DIApplication, mrpTraceDataSet);
            System.Threading.Thread.Sleep(100);// We wait here for COM, because there are problems some time.
	        // The form is returned only after ShowDialog returns, so the caller gets it back once
	        // that call has finished.
	        frm.ShowDialog();
	        return frm;
	    }
		public virtual Frm_ResourceCapacityChart NewFrm_ResourceCapacityChart()
		{
			return new Frm_ResourceCapacityChart(App);
		}
		public virtual Frm_ResourceCapacityChart NewFrm_ResourceCapacityChart(Frm_ResourceCapacityChart.RCCParameters parameters)
		{
			return new Frm_ResourceCapacityChart(App, parameters);
		}
	    /// <summary>
	    /// The callback is forwarded with the report table and parent form.
	    /// </summary>
	    public virtual Frm_ShiftChangeReport NewFrm_ShiftChangeReport(ShiftChangeReportDataTable shiftChangeReport, 
            BxFormUI parent, ShiftChangeConfirmResultCallback shiftChangeConfirmCallback)
	    {
	        return new Frm_ShiftChangeReport(App, shiftChangeReport, parent, shiftChangeConfirmCallback);
	    }
        /// <summary>
        /// Production orders, unavailabilities and the parent form are forwarded in order.
        /// </summary>
        public virtual Frm_ShiftReallocatorReport NewFrm_ShiftReallocatorReport(ProductionOrdersDataTable prodOrders, ResourceAllocationDataTable unavs,
																				BxPPSFormDA parent)
        {
            return new Frm_ShiftReallocatorReport(App, prodOrders, unavs, parent);
        }
        /// <summary>
        /// Error list, all log entries and the missing capacity list pass straight through.
        /// </summary>
        public virtual Frm_MRPErrorList NewFrm_MRPErrorList(MRPErrorLogDataTable errorList, List<BxPPSMRPLogItem> allLogEntries, MissingCapacityReportObjectList missingCapacityList)
		{
			return new Frm_MRPErrorList(App, errorList, allLogEntries, missingCapacityList);
		}
        public virtual Frm_ShiftChangeReportDetails NewFrm_ShiftChangeReportDetails(string resourceCode, VVOperationResourceTypeEnum resourceType, DateTime date)
	    {
	        return new Frm_ShiftChangeReportDetails(App, resourceCode, resourceType, date);
	    }
		/// <summary>
		/// Each entry maps an int key to a pair of int and string; the factory forwards the
		/// dictionary unread.
		/// </summary>
		public virtual Frm_RecomendationErrorList NewFrm_RecomendationErrorList(BxDictionary<int, KeyValuePair<int, string>> errors)
		{
			return new Frm_RecomendationErrorList(App, errors);
		}
        #region MaCC

        /// <summary>
        /// MaCC cost type form built from App alone.
        /// </summary>
        public virtual Frm_MaCCCostType NewFrm_MaCCCostType()
	    {
	        return new Frm_MaCCCostType(App);
	    }

        public virtual Frm_MaCCIntermediateCost NewFrm_MaCCIntermediateCost()
	    {
	        return new Frm_MaCCIntermediateCost(App);
	    }


	    /// <summary>
	    /// MaCC grids take no uid, unlike the grids in the Grids region: only parent, layout
	    /// conditions and a row count.
	    /// </summary>
	    public virtual Grd_MaCCCostAmount NewGrd_MaCCCostAmount(BxUIComponent parent, BxLayoutConditions layoutConditions,
	                                                            int rows)
	    {
	        return new Grd_MaCCCostAmount(App, parent, layoutConditions, rows);
	    }

        public virtual Frm_MaCCCostAmountsOfProfitCenter NewFrm_MaCCCostAmountsOfProfitCenter(string profitCenter)
	    {
	        return new Frm_MaCCCostAmountsOfProfitCenter(App, profitCenter);
	    }

	    /// <summary>
	    /// The resource feature cost form gets its parent form as well as the feature code.
	    /// </summary>
	    public virtual Frm_MaCCCostAmountsOfResourceFeature NewFrm_MaCCCostAmountsOfResourceFeature(string resourceFeature, BxFormUI parent)
	    {
	        return new Frm_MaCCCostAmountsOfResourceFeature(App, resourceFeature, parent);
	    }

	    /// <summary>
	    /// The product tree cost form receives the open BoM wrapper form it belongs to.
	    /// </summary>
	    public virtual Frm_MaCCCostAmountsOfProductTree NewFrm_MaCCCostAmountsOfProductTree(SBOFrm_BillOfMaterials productTreeForm)
	    {
	        return new Frm_MaCCCostAmountsOfProductTree(App, productTreeForm);
	    }

		/// <summary>
		/// Not virtual; it calls the virtual overload with null, so overriding the string overload
		/// also changes what this one returns.
		/// </summary>
		public Frm_MaCCCostSchema NewFrm_MaCCCostSchema()
		{
			return NewFrm_MaCCCostSchema(null);
		}

	    public virtual Frm_MaCCCostSchema NewFrm_MaCCCostSchema(string costSchemaCode)
	    {
	        return new Frm_MaCCCostSchema(App, costSchemaCode);
	    }


	    /// <summary>
	    /// Cost schema lines grid, built like the other MaCC grids without a uid.
	    /// </summary>
	    public virtual Grd_MaCCCostSchemaLines NewGrd_MaCCCostSchemaLines(BxUIComponent parent, BxLayoutConditions layoutConditions,
	                                                                      int rows)
	    {
	        return new Grd_MaCCCostSchemaLines(App, parent, layoutConditions, rows);
	    }

	    public virtual CFL_MaCCCostSchemas NewCFL_MaCCCostSchemas(BxIChooseFromListClient clientForm, string editTextUID)
	    {
	        return new CFL_MaCCCostSchemas(App, new BxCFLContextBase(clientForm, editTextUID));
	    }

	    /// <summary>
	    /// The table overload hands the caller's MaCCCostSchemaDataTable to the constructor along
	    /// with the context.
	    /// </summary>
	    public virtual CFL_MaCCCostSchemas NewCFL_MaCCCostSchemas(BxIChooseFromListClient clientForm, string editTextUID,
	                                                              MaCCCostSchemaDataTable table)
	    {
	        return new CFL_MaCCCostSchemas(App, new BxCFLContextBase(clientForm, editTextUID), table);
	    }

		/// <summary>
		/// Same delegation as the cost schema form: null goes to the virtual overload.
		/// </summary>
		public Frm_MaCCPriceSchema NewFrm_MaCCPriceSchema()
		{
			return NewFrm_MaCCPriceSchema(null);
		}

	    public virtual Frm_MaCCPriceSchema NewFrm_MaCCPriceSchema(string costSchemaCode)
	    {
	        return new Frm_MaCCPriceSchema(App, costSchemaCode);
	    }


	    public virtual Grd_MaCCPriceSchemaLines NewGrd_MaCCPriceSchemaLines(BxUIComponent parent, BxLayoutConditions layoutConditions,
	                                                                      int rows)
	    {
	        return new Grd_MaCCPriceSchemaLines(App, parent, layoutConditions, rows);
	    }

	    /// <summary>
	    /// Price schema CFL, edit text context only; the table overload adds a
	    /// MaCCPriceSchemaDataTable.
	    /// </summary>
	    public virtual CFL_MaCCPriceSchemas NewCFL_MaCCPriceSchemas(BxIChooseFromListClient clientForm, string editTextUID)
	    {
	        return new CFL_MaCCPriceSchemas(App, new BxCFLContextBase(clientForm,  editTextUID));
	    }

	    public virtual CFL_MaCCPriceSchemas NewCFL_MaCCPriceSchemas(BxIChooseFromListClient clientForm, string editTextUID,
	                                                                MaCCPriceSchemaDataTable table)
	    {
	        return new CFL_MaCCPriceSchemas(App, new BxCFLContextBase(clientForm, editTextUID), table);
	    }

	    public virtual Frm_MaCCProductTreeCalculationParameters NewFrm_MaCCProductTreeCalculationParameters()
	    {
	        return new Frm_MaCCProductTreeCalculationParameters(App);
	    }

	    /// <summary>
	    /// The item code overload reaches its own constructor; the parameterless one passes App
	    /// alone.
	    /// </summary>
	    public virtual Frm_MaCCProductTreeCalculationParameters NewFrm_MaCCProductTreeCalculationParameters(string itemCode)
		{
			return new Frm_MaCCProductTreeCalculationParameters(App, itemCode);
		}

	    public virtual Frm_MaCCProductionOrderCalculationParameters NewFrm_MaCCProductionOrderCalculationParameters(int docEntry)
	    {
	        return new Frm_MaCCProductionOrderCalculationParameters(App, docEntry);
	    }

	    /// <summary>
	    /// The returned form's class depends on isForBoM, while the declared return type is always
	    /// the shared base class.
	    /// </summary>
	    public virtual Frm_MaCCCalculationResultBase NewFrm_MaCCCalculationResult(MaCCCalculator calculator, string caption, bool isForBoM)
	    {
            // true builds the BoM result form, false the production order one; for example
            // isForBoM false yields a Frm_MaCCCalculationResultWithCalculatorProdOrder typed as
            // the base.
            if (isForBoM)
                return new Frm_MaCCCalculationResultWithCalculatorBoM(App, calculator, caption);
            return new Frm_MaCCCalculationResultWithCalculatorProdOrder(App, calculator, caption);
	    }

        /// <summary>
        /// Same isForBoM branch as the overload above; the BoM form receives readOnly as an extra
        /// argument.
        /// </summary>
        public virtual Frm_MaCCCalculationResultBase NewFrm_MaCCCalculationResult(MaCCCalculator calculator, string caption, bool isForBoM, bool readOnly)
        {
            if (isForBoM)
                return new Frm_MaCCCalculationResultWithCalculatorBoM(App, calculator, caption, readOnly);
            return new Frm_MaCCCalculationResultWithCalculatorProdOrder(App, calculator, caption);
        }

	    /// <summary>
	    /// Without a calculator the result form is found by calculationID, and only one class is
	    /// built.
	    /// </summary>
	    public virtual Frm_MaCCCalculationResultBase NewFrm_MaCCCalculationResult(string calculationID, string caption)
	    {
	        return new Frm_MaCCCalculationResultWithoutCalculator(App, calculationID, caption);
	    }

	    public virtual Frm_MaCCPriceListCalculationParameters NewFrm_MaCCPriceListCalculationParameters()
	    {
	        return new Frm_MaCCPriceListCalculationParameters(App);
	    }

	    /// <summary>
	    /// saveCalculations is forwarded with the calculator.
	    /// </summary>
	    public virtual Frm_MaCCCalculatedPrices NewFrm_MaCCCalculatedPrices(MaCCCalculator calculator, bool saveCalculations)
	    {
	        return new Frm_MaCCCalculatedPrices(App, calculator, saveCalculations);
	    }
        /// <summary>
        /// Material waiters form for one item code.
        /// </summary>
        public virtual Frm_MaterialWaiters NewFrm_MaterialWaiters(string itemCode)
        {
            return new Frm_MaterialWaiters(App, itemCode);
        }

        #endregion

		/// <summary>
		/// Internal and not virtual; it receives the open production order wrapper form.
		/// </summary>
		internal Frm_MaCCCostAmountsOfProductionOrder NewFrm_MaCCCostAmountsOfProductionOrder(SBOFrm_ProductionOrder productionOrderForm)
		{
			return new Frm_MaCCCostAmountsOfProductionOrder(App, productionOrderForm);
		}

		/// <summary>
		/// Calculation list: parameterless, or with a document number.
		/// </summary>
		public virtual Frm_CalculationList NewFrm_CalculationList()
		{
			return new Frm_CalculationList(App);
		}
		public virtual Frm_CalculationList NewFrm_CalculationList(int docNum)
		{
			return new Frm_CalculationList(App, docNum);
		}
		/// <summary>
		/// BoM calculation list: parameterless, or with a product number.
		/// </summary>
		public virtual Frm_BoMCalculationList NewFrm_BoMCalculationList()
		{
			return new Frm_BoMCalculationList(App);
		}
        public virtual Frm_BoMCalculationList NewFrm_BoMCalculationList(string productNum)
        {
            return new Frm_BoMCalculationList(App, productNum);
        }
        public virtual Frm_MTOProblemReport NewFrm_MTOProblemReport()
        {
            // Uses VVOrderTypeEnum.UnknownOrOriginal and NULL_Int for entry and line, matching the
            // three-argument overload called with those values.
            return new Frm_MTOProblemReport(App, VVOrderTypeEnum.UnknownOrOriginal, BxCoreUtility.NULL_Int, BxCoreUtility.NULL_Int);
        }
        public virtual Frm_MTOProblemReport NewFrm_MTOProblemReport(VVOrderTypeEnum topOrderType, int topOrderDocEntry, int topOrderLineNumber)
        {
            return new Frm_MTOProblemReport(App, topOrderType, topOrderDocEntry, topOrderLineNumber);
        }

		/// <summary>
		/// Internal; the administration form and the serial batch flag are forwarded with the
		/// booking code.
		/// </summary>
		internal Frm_PDCAdministrationEditItem NewFrm_PDCAdministrationEdit(string pdcBookingCode, Frm_PDCAdministration frmPDCAdministration, bool hasSerialBatchItem)
		{
			return new Frm_PDCAdministrationEditItem(
				App, pdcBookingCode, frmPDCAdministration, hasSerialBatchItem
			);
		}

        /// <summary>
        /// Internal; the parent results form, the clicked cell data and the MRP statistics go to
        /// the trace form.
        /// </summary>
        internal Frm_MRPResultsTrace NewFrm_MRPResultsTrace(MRPResultsGridUIBase parentResultsForm,
            MRPResultsGridUIBase.CellUserData cellData, BxPPSMRPStatistics mrpStatistics)
        {
            return new Frm_MRPResultsTrace(App, parentResultsForm, cellData, mrpStatistics);
        }

        public virtual Frm_PDCManagingRejectedBatchPDCTransactions NewFrm_PDCManagingRejectedBatchPDCTransactions()
        {
            return new Frm_PDCManagingRejectedBatchPDCTransactions(App);
        }

        /// <summary>
        /// The receipt, batch number change, undo and inventory transfer forms take the same
        /// booking codes, item, decimal pairs keyed by string, and warehouse; batch change adds a
        /// batch number, transfer a source warehouse.
        /// </summary>
        public virtual Frm_ReceiptOfMissingQuantities NewFrm_ReceiptOfMissingQuantities(List<string> bookingCodes, 
            string itemCode, string itemName, BxDictionary<string, KeyValuePair<decimal, decimal>> quantitiesAllMissingQuantitiesByBatchNumber, 
            string warehouse)
        {
            return new Frm_ReceiptOfMissingQuantities(App, bookingCodes, itemCode, itemName, 
                quantitiesAllMissingQuantitiesByBatchNumber, warehouse);
        }

        public virtual Frm_BatchNumberChange NewFrm_BatchNumberChange(List<string> bookingCodes, 
            string itemCode, string itemName, BxDictionary<string, KeyValuePair<decimal, decimal>> quantitiesAllMissingQuantitiesByBatchNumber, 
            string warehouse, string batchNumber)
        {
            return new Frm_BatchNumberChange(App, bookingCodes, itemCode, itemName, quantitiesAllMissingQuantitiesByBatchNumber,
                warehouse, batchNumber);
        }

        public virtual Frm_UndoingBatchIssues NewFrm_UndoingBatchIssues(List<string> bookingCodes, 
            string itemCode, string itemName, BxDictionary<string, KeyValuePair<decimal, decimal>> quantitiesAllMissingQuantitiesByBatchNumber, 
            string warehouse)
        {
            return new Frm_UndoingBatchIssues(App, bookingCodes, itemCode, itemName,
                quantitiesAllMissingQuantitiesByBatchNumber, warehouse);
        }

        public virtual Frm_InventoryTransferForRejectedBatchedPDCTransactions NewFrm_InventoryTransferForRejectedBatchedPDCTransactions(
            List<string> bookingCodes, 
            string itemCode, string itemName, BxDictionary<string, KeyValuePair<decimal, decimal>> quantitiesAllMissingQuantitiesByBatchNumber, 
            string warehouse, string sourceWarehouse)
        {
            return new Frm_InventoryTransferForRejectedBatchedPDCTransactions(App, bookingCodes, itemCode, itemName,
                quantitiesAllMissingQuantitiesByBatchNumber, warehouse, sourceWarehouse);
        }

        /// <summary>
        /// Attendance journal administration form, parameterless.
        /// </summary>
        public virtual Frm_AttendanceJournalAdministration NewFrm_AttendanceJournalAdministration()
        {
            return new Frm_AttendanceJournalAdministration(App);
        }

        /// <summary>
        /// The add-entry form gets the administration form as its parent.
        /// </summary>
        public virtual Frm_AddAttendanceJournalEntry NewFrm_AddAttendanceJournalEntry(Frm_AttendanceJournalAdministration parentForm)
        {
            return new Frm_AddAttendanceJournalEntry(App, parentForm);
        }

        public virtual Frm_AttendanceJournalErrorReport NewFrm_AttendanceJournalErrorReport()
        {
            return new Frm_AttendanceJournalErrorReport(App);
        }

        /// <summary>
        /// Employee, department, date range and the error table are forwarded in declared order.
        /// </summary>
        public virtual Frm_AttendanceJournalErrorReport NewFrm_AttendanceJournalErrorReport(int employeeID,
            int department, DateTime dateFrom, DateTime dateTo, AttendanceLogDataTable errorTable)
        {
            return new Frm_AttendanceJournalErrorReport(App, employeeID, department, dateFrom, dateTo, errorTable);
        }

        public virtual Frm_AttendanceTimeAccountReport NewFrm_AttendanceTimeAccountReport()
        {
            return new Frm_AttendanceTimeAccountReport(App);
        }

        /// <summary>
        /// Shift plan with a code; pairs with the parameterless overload earlier in the class.
        /// </summary>
        public virtual Frm_ShiftPlan NewFrm_ShiftPlan(string shiftPlan)
        {
            return new Frm_ShiftPlan(App, shiftPlan);
        }

        /// <summary>
        /// Shift day type with a code; pairs with the parameterless overload earlier in the class.
        /// </summary>
        public virtual Frm_ShiftDayType NewFrm_ShiftDayType(string shiftDayType)
        {
            return new Frm_ShiftDayType(App, shiftDayType);
        }

        public virtual Frm_AttendanceList NewFrm_AttendanceList()
        {
            return new Frm_AttendanceList(App);
        }

        public virtual Frm_AttendanceWorkLog NewFrm_AttendanceWorkLog()
        {
            // Uses -1 as employee ID and NULL_Date as date, matching the two-argument overload
            // called with those values.
            return new Frm_AttendanceWorkLog(App, -1, BxCoreUtility.NULL_Date);
        }

        public virtual Frm_AttendanceWorkLog NewFrm_AttendanceWorkLog(int employeeID, DateTime dateTime)
        {
            return new Frm_AttendanceWorkLog(App, employeeID, dateTime);
        }

	    /// <summary>
	    /// Employee master data wrapper, reading its employee value from PostOffice when it is
	    /// created.
	    /// </summary>
	    public virtual SBOFrm_EmployeeMasterData NewSBOFrm_EmployeeMasterData(Form form)
	    {
            return new SBOFrm_EmployeeMasterData(App, form, ServiceManager.PostOffice.EMP_EmployeeToDisplayWhenEMDFormOpened);
	    }

	    /// <summary>
	    /// The missing capacity report is built either from a prepared list or from MRP statistics,
	    /// with the single-order flag in both cases.
	    /// </summary>
	    public virtual Frm_MissingCapacityReport NewFrm_MissingCapacityReport(MissingCapacityReportObjectList missingCapacityReportList, bool forSingleProductionOrder)
	    {
	        return new Frm_MissingCapacityReport(App, missingCapacityReportList, forSingleProductionOrder);
	    }
	    public virtual Frm_MissingCapacityReport NewFrm_MissingCapacityReport(BxPPSMRPStatistics stats, bool forSingleProductionOrder)
	    {
	        return new Frm_MissingCapacityReport(App, stats, forSingleProductionOrder);
	    }

	    /// <summary>
	    /// Outsourced production order creation form, parameterless.
	    /// </summary>
	    public virtual Frm_OutsourcedProductionOrdersCreation NewFrm_OutsourcedProductionOrdersCreation()
	    {
	        return new Frm_OutsourcedProductionOrdersCreation(App);
	    }
        /// <summary>
        /// Mass rescheduling form, parameterless.
        /// </summary>
        public virtual Frm_MassRescheduling NewFrm_MassRescheduling()
        {
            return new Frm_MassRescheduling(App);
        }
	    /// <summary>
	    /// The procurement confirmation wizard wraps an SBO form without any PostOffice value.
	    /// </summary>
	    public virtual SBOFrm_ProcurementConfirmationWizard NewSBOFrm_ProcurementConfirmationWizard(Form form)
        {
            return new SBOFrm_ProcurementConfirmationWizard(App, form);
        }

		/// <summary>
		/// Returns nothing, like the MRP results method: the user control form is built with a
		/// localized caption, a fixed string, the fixed numbers 800 and 600, and the parameters.
		/// </summary>
		public virtual void NewFrm_JobSchedulingControlPanel(GalnoVikParameters parameters)
        {	
       		string caption = BxPPSLocalization.L.JobSchedulingControlPanel;
			TxUserControlForm<GalnoVikContainer> frm = new TxUserControlForm<GalnoVikContainer>(App, BxFormBorderStyle.Sizeable, "BXPJSCP", caption, 800, 600, parameters);
        }

		public virtual Frm_CalculateSalesOrder NewFrm_CalculateSalesOrder(int docEntry) 
		{	
			return new Frm_CalculateSalesOrder(App, docEntry); 
		}

        public virtual Frm_CalculateSalesQuotation NewFrm_CalculateSalesQuotation(int docEntry)
        {
            return new Frm_CalculateSalesQuotation(App,docEntry);
        }

		/// <summary>
		/// The sales lines table, document type and entry, and the three flags are forwarded in
		/// declared order.
		/// </summary>
		public virtual Frm_CalculateSalesResults NewFrm_CalculateSalesResults(
			BxPPSDataSet.ISales_LinesDataTable sldt, int docType, int docEntry, bool useSchemasInRecursiveBoMs,
			bool traceCalculatedValues, bool overwriteCalculationBaseQuantityInSubBoMs) 
		{	
			return new Frm_CalculateSalesResults(App, sldt, docType, docEntry, useSchemasInRecursiveBoMs, traceCalculatedValues, overwriteCalculationBaseQuantityInSubBoMs);
		}

		/// <summary>
		/// Component production report built from one planning results object.
		/// </summary>
		public virtual Frm_FPComponentProductionReport NewFrm_FPComponentProductionReport(ProductionMaterialPlanningResults planningResults)
		{
			return new Frm_FPComponentProductionReport(App, planningResults);
		}

		/// <summary>Implements creation of a planing form for the daily production plan.</summary>
		/// <returns>Daily production plan preview form.</returns>
		/// <seealso cref="ValmeTor.BxPPSForms.Frm_FPDailyPlanPreview"/>
		/// <seealso cref="ValmeTor.BxPPSForms.Frm_FPDailyProductionPlan"/>
		public virtual Frm_FPDailyPlanPreview NewFrm_FPDailyPlanPreview(ProductionMaterialPlanningResults planningResults,
			ProductionMaterialPlanningResults planningResultsJustCookings,
		    ProductionMaterialPlanningResults planningResultToCancelOldProdOrdersIfOrderHasChanged,
			SortedDictionary<DateTime, ProductionScheduleResults> dayResults, ProductionDisplayConfiguration configuration,
			Frm_FPDailyProductionPlan parent,
			BxPPSDataSet.FPDailyPlansDataTable dailyPlans, BxUserTableCustomRowCollection customFieldsForCodes, DateTime weekStartDay)
		{
		    // All nine arguments reach the constructor in their declared order after App.
		    return new Frm_FPDailyPlanPreview(App, planningResults, planningResultsJustCookings, 
		        planningResultToCancelOldProdOrdersIfOrderHasChanged,
                dayResults, configuration, parent, dailyPlans, customFieldsForCodes, weekStartDay);
		}

		/// <summary>
		/// Daily plans, custom fields, week start and parent form are forwarded in that order.
		/// </summary>
		public virtual Frm_FPDailyPlanSave NewFrm_FPDailyPlanSave(BxPPSDataSet.FPDailyPlansDataTable dailyPlans, BxUserTableCustomRowCollection customFieldsForCodes, DateTime weekStartDay, Frm_FPDailyProductionPlan parent)
		{
			return new Frm_FPDailyPlanSave(App, dailyPlans, customFieldsForCodes, weekStartDay, parent);
		}

		public virtual Frm_FPDailyProductionPlan NewFrm_FPDailyProductionPlan()
		{
			return new Frm_FPDailyProductionPlan(App);
		}

		/// <summary>
		/// Daily material needs report built from the planning results.
		/// </summary>
		public virtual Frm_FPDailyMaterialNeedsReport NewFrm_FPDailyMaterialNeedsReport(ProductionMaterialPlanningResults planningResults)
		{
			return new Frm_FPDailyMaterialNeedsReport(App, planningResults);
		}

		/// <summary>
		/// The production report gets the per-day results and the display configuration.
		/// </summary>
		public virtual Frm_FPProductionReport NewFrm_FPProductionReport(SortedDictionary<DateTime, ProductionScheduleResults> dayResults, ProductionDisplayConfiguration configuration)
		{
			return new Frm_FPProductionReport(App, dayResults, configuration);
		}

		public virtual Frm_RecipeMassRelease NewFrm_RecipeMassRelease()
		{
			return new Frm_RecipeMassRelease(App);
		}
		/// <summary>
		/// Recipe mass release with a recipe table and the editor that opened it; the other
		/// overload passes App alone.
		/// </summary>
		public virtual Frm_RecipeMassRelease NewFrm_RecipeMassRelease(BxPPSDataSet.RecipeDataTable recipes, Frm_RecipeEditor parent)
		{
			return new Frm_RecipeMassRelease(App, recipes, parent);
		}

		public virtual Frm_RecipeEditor NewFrm_RecipeEditor() {
			// Passes null item code and NULL_Int version, matching the two-argument overload
			// called with those values.
			return new Frm_RecipeEditor(App, null, BxCoreUtility.NULL_Int);
		}
		public virtual Frm_RecipeEditor NewFrm_RecipeEditor(string itemCode, int version) {
			return new Frm_RecipeEditor(App, itemCode, version);
		}

        /// <summary>
        /// Not virtual, unlike most members; the EditText from the SAP UI API is forwarded with the
        /// parameters.
        /// </summary>
        public Frm_ItemProperties NewFrm_ItemProperties(ItemPropertiesParameters itemPropPars, EditText itemPropertiesEditText)
        {
            return new Frm_ItemProperties(App, itemPropPars, itemPropertiesEditText);       
        }

        /// <summary>
        /// Bin location wrapper, reading its value from PostOffice like the other wrappers that
        /// take one.
        /// </summary>
        public virtual SBOFrm_BinLocationMasterData NewSBOFrm_BinLocationMasterData(Form form)
        {
            return new SBOFrm_BinLocationMasterData(App, form, ServiceManager.PostOffice.BinLocation_BinLocationToDisplayWhenBLFormOpened);
        }
	}
}
