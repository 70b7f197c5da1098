/*
 * Builds a missing-parts report for a given list of production orders and shows it in a grid on a
 * fixed-size form. GenerateMissingParts reads every line of those orders and sums the outstanding
 * quantity of each material, either per warehouse or per material alone, and compares that sum
 * with stock. For each material that falls short it appends rows to one report table: requiring
 * production order lines, production orders producing the material, open purchase order lines,
 * open sales order lines, and last a summary row built from totals the earlier steps pass back by
 * reference. One counter numbers every row in order, the grid is filled once at the end, and
 * refresh empties the grid and runs the same pass again.
 */
using System.Collections.Generic;
using BxLib;
using SAPbouiCOM;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using BxLibCore;
using BxDALforSBODIAPI;
using BxPPSLocalization;
using System.Windows.Forms;

namespace ValmeTor.BxPPSForms
{
	public class Frm_MissingPartsReport : BxFormUI
	{
        #region Inleiding

        /// <summary>
        /// Doc entries of the production orders to report on, set in PreInitialize;
        /// GenerateMissingParts fetches each order by these values.
        /// </summary>
        protected List<int> myProdOrderDocEntries;

		/// <summary>
		/// Form type code handed to the base constructor.
		/// </summary>
		public const string FORM_TYPE_CODE = "BXPPSMissP";

        /// <summary>
        /// Item UIDs that ItemEvent_ItemPressed compares against the pressed item to pick a
        /// handler.
        /// </summary>
        public const string UID_BUTTONCLOSE = "BTCLOSE";
        public const string UID_BUTTONREFRESH = "BTREFRESH";
        public const string UID_BUTTONCOLLAPSE = "BTCOLL";
        public const string UID_BUTTONEXPAND = "BTEXP";
        public const string UID_BTBACK = "BTBACK";
        /// <summary>
        /// When this box is checked, warehouse codes are dropped from the material key, so each
        /// material is totalled once and compared with its overall stock.
        /// </summary>
        public const string UID_IGNOREWAREHOUSES = "BXNOWHSE";

        /// <summary>
        /// Read on load and on every refresh and passed into GenerateMissingParts as
        /// ignoreWarehouses.
        /// </summary>
        protected BxLabeledItem myIgnoreWarehousesItem;

        protected Grd_MissingParts myGrid;
        /// <summary>
        /// Picture item that serves as the back button; pressing it closes the form.
        /// </summary>
        protected Item myBackPicture;

        /// <summary>
        /// Hides the base App with the same instance cast to ValmeTor, so the BLL modules manager
        /// and connection params used below can be reached.
        /// </summary>
        protected new ValmeTor App { get { return (ValmeTor)(base.App); } }

        #endregion

        #region Initialisatie en vernietiging

        /// <summary>
        /// The order list goes to the base constructor as its last argument, next to the 960 by 560
        /// size of the fixed form.
        /// </summary>
        public Frm_MissingPartsReport(BxApplication app, List<int> prodOrderDocEntries)
            : base(app, BxFormBorderStyle.FIXED_SIZE, FORM_TYPE_CODE, L.MissingPartsReports, 960, 560, 10, null, prodOrderDocEntries)
		{
		}

		protected override void PreInitialize(object instanceParam)
		{
			// The cast assumes the instance parameter is a List<int>; any other type throws
			// InvalidCastException.
			myProdOrderDocEntries = (List<int>) instanceParam;
			base.PreInitialize(instanceParam);
		}

		/// <summary>
		/// Creates the grid first, because the back picture is placed 5 pixels below and 5 pixels
		/// right of its bottom-left corner; when the form was loaded from SRF the picture already
		/// exists and is only looked up. The checkbox and the three push buttons come next, and
		/// base.InitializeComponent is called last, after all items exist.
		/// </summary>
		public override void InitializeComponent()
		{
			myGrid = new Grd_MissingParts(App, this, new BxLayoutConditions(10, true, 5, false), 27);

			if (! ContainerForm.LoadedFromSRF)
			{
                myBackPicture = SBOFormItems.Add(UID_BTBACK, BoFormItemTypes.it_PICTURE);
                myBackPicture.Top = myGrid.Bottom + 5;
                myBackPicture.Left = myGrid.Left + 5;
                myBackPicture.Width = 45;
                myBackPicture.Height = 45;
                ((SAPbouiCOM.PictureBox)myBackPicture.Specific).Picture = BxUtility.PathGetFullBackReportPath(App.DICompany._DICompany);
			}
			else
			{
                myBackPicture = ContainerForm.FindItem(UID_BTBACK);
			}

            BxItemBox itemBox = new BxItemBox(App, this, new BxLayoutConditions(1, true, 5, false));
            itemBox = new BxItemBox(App, this, new BxLayoutConditions(4, false, 5, true));
            myIgnoreWarehousesItem = itemBox.AddLabeledCheckbox(L.IgnoreWarehouses, UID_IGNOREWAREHOUSES, UID_IGNOREWAREHOUSES);

            BxPushButtonGroup g = new BxPushButtonGroup(App, itemBox, 3, HorizontalAlignment.Left);
            g.Add(UID_BUTTONREFRESH, L.Refresh);
            g.Add(UID_BUTTONCOLLAPSE, L.CollapseAll);
            g.Add(UID_BUTTONEXPAND, L.ExpandAll);
            
            base.InitializeComponent();
		}

        protected override void AfterLoadCompleted()
        {
            base.AfterLoadCompleted();

            // The first report is generated only after loading completes, using the checkbox's
            // state at that moment.
            GenerateMissingParts(myIgnoreWarehousesItem.Checked);
        }
		
		#endregion

        #region Eventhandlers

        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);

            // Only the after-action phase is handled, so each press triggers one handler after the
            // base event logic has run.
            if (eventData.BeforeAction == false)
            {
                // The back picture, not a button, is what closes the form here.
                if (eventData.ItemUID == UID_BTBACK)
                    OnCloseButtonPressed();
                else if (eventData.ItemUID == UID_BUTTONREFRESH)
                    OnRefreshButtonPressed();
                else if (eventData.ItemUID == UID_BUTTONCOLLAPSE)
                    OnCollapseButtonPressed();
                else if (eventData.ItemUID == UID_BUTTONEXPAND)
                    OnExpandButtonPressed();
            }
        }

        protected void OnCollapseButtonPressed()
        {
            myGrid.CollapseAll();
        }

        protected void OnExpandButtonPressed()
        {
            myGrid.ExpandAll();
        }

        protected void OnCloseButtonPressed()
        {
            Close();
        }

        protected void OnRefreshButtonPressed()
        {
            try
            {
                // Freezing keeps the form from redrawing while the grid is emptied and refilled;
                // the finally block unfreezes it even if generation throws.
                Freeze();

                // The grid is emptied before refilling so rows from the previous run do not
                // remain.
                myGrid.Empty();

                GenerateMissingParts(myIgnoreWarehousesItem.Checked);
            }
            finally
            {
                UnFreeze();
            }
        }

        #endregion

        #region Methodes

        /// <summary>
        /// Runs in two passes. The first fetches every production order and its lines, copies each
        /// line into allProdLines, and adds planned minus issued quantity of material lines to a
        /// per-material (or per-material-and-warehouse) total. The second compares each total with
        /// stock and, for shortages only, writes detail and summary rows into one table that is
        /// handed to the grid at the end.
        /// </summary>
        protected void GenerateMissingParts(bool ignoreWarehouses)
        {
            BxPPSDataSet.MissingPartsReportDataTable missingParts = BxPPSDataSet.Me.NewMissingPartsReportDataTable();            
            // Gathers copies of every line of every listed order, so the detail step can scan them
            // without querying the orders again.
            BxPPSDataObjectSet.ProductionOrders_LinesObjectList allProdLines = new BxPPSDataObjectSet.ProductionOrders_LinesObjectList();

            // One entry per material key; FindOrCreateByMaterialCodeAndWarehouseCode adds to it as
            // lines are met, so it keeps first-seen order.
            List<MaterialRequiredQuantityByWarehouse> materialQuantity = new List<MaterialRequiredQuantityByWarehouse>();

            // Bepaal namelijk welke grondstoffen in het tekort komen
            foreach (int docEntry in myProdOrderDocEntries)
            {
                BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(App.DBConnectionParams, docEntry);

                // Haal de productieorder regels op
                BxPPSDataObjectSet.ProductionOrders_LinesObjectList prodLines = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLinesQueryByDocEntry(App.DBConnectionParams, prodOrder.AbsoluteEntrySBO);

                foreach (BxPPSDataObjectSet.ProductionOrders_LinesObjectRow prodLine in prodLines)
                {
                    // voeg ze allemaal toe aan de lijst met alle regels, zodat we deze niet telkens opnieuw hoeven op te halen
                    BxPPSDataObjectSet.ProductionOrders_LinesObjectRow clonedProdLine = new BxPPSDataObjectSet.ProductionOrders_LinesObjectRow();
                    // The line's properties are written into a temporary row and loaded into a new
                    // object, giving allProdLines a separate object per line; the temporary row is
                    // then deleted and dropped.
                    BxPPSDataSet.ProductionOrders_LinesRow clonedProdLineRow = BxPPSDataSet.Me.NewProductionOrders_LinesDataTable().NewProductionOrders_LinesRow();
                    prodLine.SaveToDataRowWithAllProperties(clonedProdLineRow);
                    clonedProdLine.LoadFromDataRowWithAllProperties(clonedProdLineRow);
                    clonedProdLineRow.Delete();
                    clonedProdLineRow = null;

                    allProdLines.Add(clonedProdLine);

                    // Is het een grondstof regel, dan kijken we of het aantal beschikbare grondstoffen niet al beschikbaar is
                    if (prodLine.RowType == BxPPSDataSet.VVBOMRowTypeEnum.Material)
                    {
                        // The item master decides whether stock for this material is kept per
                        // warehouse.
                        BxPPSDataSet.ItemsRow itemRow = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, prodLine.ItemNoSBO);
                        
                        string materialWarehouseCode = null;

                        // Only when the item is managed per warehouse and the box is unchecked is
                        // the line's warehouse part of the key; otherwise the key is the material
                        // alone with a null warehouse.
                        if (itemRow.ManageStockByWarehouseSBO && ! ignoreWarehouses)
                        {
                            materialWarehouseCode = prodLine.WarehouseSBO;
                        }

                        // Indien niet, wordt deze additioneel genoteerd voor weergave in art 4
                        MaterialRequiredQuantityByWarehouse material = MaterialRequiredQuantityByWarehouse.FindOrCreateByMaterialCodeAndWarehouseCode(materialQuantity, prodLine.ItemNoSBO, materialWarehouseCode);
                        // Example: lines for one material with planned 10 issued 4 and planned 5
                        // issued 0 add up to a required quantity of 11.
                        material.TotalRequiredQuantity += (prodLine.PlannedQuantitySBO - prodLine.IssuedQuantitySBO);
                    }
                }
            }

            // Vervolgens worden per tekortkomende grondstof de eerste 3 tabellen opgevuld
            int prevCode = 0;
            foreach (MaterialRequiredQuantityByWarehouse matQty in materialQuantity)
            {
                bool shortager = false;

                // Fetched again per material because the summary and detail rows need its code,
                // name and overall stock.
                BxPPSDataSet.ItemsRow materialItem = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, matQty.MaterialCode);

                decimal onStock;

                // Zonder magazijn
                if (matQty.WarehouseCode == null)
                {
                    // With no warehouse in the key the item's overall stock is the comparison
                    // value.
                    onStock = materialItem.QuantityOnStockSBO;

                    // Only strictly less is a shortage: with 8 on stock and 11 required it is
                    // short, with 11 on stock it is not.
                    if (materialItem.QuantityOnStockSBO < matQty.TotalRequiredQuantity)
                        shortager = true;
                }

                // Met magazijn
                else
                {
                    // With a warehouse in the key, only that warehouse's in-stock quantity counts.
                    decimal qty = App.BLLModulesManager.GetMasterDataBLLModule().ItemWarehouseInfoGetInStockQuantityByItemCodeAndWarehouseCode(App.DBConnectionParams, matQty.MaterialCode, matQty.WarehouseCode);
                    onStock = qty;
                    if (qty < matQty.TotalRequiredQuantity)
                        shortager = true;
                }

                // Als er te weinig beschikbaar is, dan wordt er een regel geschreven in de lijst
                if (shortager)
                {
                    // Committed is summed by the production-line and sales-line steps, ordered by
                    // the production-order and purchase-line steps; the summary row is written
                    // last so it sees both complete totals.
                    decimal totalCommittedQuantity = 0.0M;
                    decimal totalOrderedQuantity = 0.0M;

                    // Art 1
                    AddMissing_ProductionOrderLinesRequiringItem(missingParts, allProdLines, ref prevCode, matQty, onStock, materialItem, ref totalCommittedQuantity);

                    // Art 2
                    AddMissing_ProductionOrdersProducingItem(missingParts, ref prevCode, matQty, onStock, materialItem, ref totalOrderedQuantity);

                    // Art 3
                    AddMissing_PurchaseOrderLinesForItem(missingParts, ref prevCode, matQty, onStock, materialItem, ref totalOrderedQuantity);

                    //Art 5
                    AddMissing_SalesOrdersLinesForItem(missingParts, ref prevCode, matQty, onStock, materialItem, ref totalCommittedQuantity);

                    // Art 4
                    AddMissing_SummaryForItem(missingParts, ref prevCode, matQty, materialItem, totalCommittedQuantity, totalOrderedQuantity, onStock);
                }
            }

            // En uiteindelijk vullen we de grid met alle gegevens
            myGrid.FillGrid(missingParts, ignoreWarehouses);
        }

        /// <summary>
        /// Adds one row per copied production order line for this material whose warehouse matches
        /// the key, or any warehouse when the key has none. Each row's committed quantity is
        /// planned minus issued and is added to totalCommittedQuantity.
        /// </summary>
        private void AddMissing_ProductionOrderLinesRequiringItem(BxPPSDataSet.MissingPartsReportDataTable missingParts, BxPPSDataObjectSet.ProductionOrders_LinesObjectList allPrOLines, ref int code, MaterialRequiredQuantityByWarehouse matQty, decimal onStock, BxPPSDataSet.ItemsRow materialItem, ref decimal totalCommittedQuantity)
        {
            if (allPrOLines != null)
            {
                foreach (BxPPSDataObjectSet.ProductionOrders_LinesObjectRow line in allPrOLines)
                {
                    if (line.ItemNoSBO == matQty.MaterialCode && ((matQty.WarehouseCode == null) || (line.WarehouseSBO == matQty.WarehouseCode)))
                    {
                        BxPPSDataSet.MissingPartsReportRow missingPart = missingParts.NewMissingPartsReportRow();
                        code++;
                        missingPart.Code = missingPart.Name = BxCoreUtility.IntToString(code);

                        missingPart.ItemCodeTrans = materialItem.ItemCodeSBO;
                        missingPart.ItemNameTrans = materialItem.ItemNameSBO;
                        missingPart.WarehouseCodeTrans = matQty.WarehouseCode;

                        missingPart.OrderTypeTrans = BxPPSDataSet.VVMissingPartsOrderTypeEnum.ProductionOrderLine;
                        missingPart.OrderNumberTrans = line.DocNumberTrans;
                        missingPart.OrderIDTrans = line.DocumentAbsoluteEntrySBO;
                        missingPart.OrderLineTrans = line.VisualOrderSBO + 1;
                        
                        missingPart.QuantityCommittedTrans = line.PlannedQuantitySBO - line.IssuedQuantitySBO;
                        missingPart.QuantityOnOrderTrans = 0.0M;
                        missingPart.QuantityOnStockTrans = onStock;

                        missingPart.SupplierCodeTrans = "";
                        missingPart.SupplierNameTrans = "";

                        // De tijdsinformatie wordt uit de operatie gehaald
                        BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationGetByCode(App.DBConnectionParams, line.OperationReference);
                        // The operation referenced by the line supplies begin date and time; if
                        // none is found the line's own due date and time are used.
                        if (operation != null)
                        {
                            missingPart.DueDateTrans = operation.BeginDate;
                            missingPart.DueTimeTrans = operation.BeginTime;
                        }
                        else
                        {
                            // als de operatie niet gevonden wordt, toon dan wel de werkbon data.
                            missingPart.DueDateTrans = line.DueDate;
                            missingPart.DueTimeTrans = line.DueTime;
                        }

                        missingParts.AddMissingPartsReportRow(missingPart);

                        // The same value written into the row is what enters the committed total.
                        totalCommittedQuantity += missingPart.QuantityCommittedTrans;
                    }
                }
            }
        }

        /// <summary>
        /// Adds one row per production order whose product is this material, except orders in
        /// planning or released status and, when the key has a warehouse, orders for another
        /// warehouse. Remaining quantity is added to totalOrderedQuantity.
        /// </summary>
        private void AddMissing_ProductionOrdersProducingItem(BxPPSDataSet.MissingPartsReportDataTable missingParts, ref int code, MaterialRequiredQuantityByWarehouse matQty, decimal onStock, BxPPSDataSet.ItemsRow materialItem, ref decimal totalOrderedQuantity)
        {

            // Looked up by product code, so these are orders that make the material, not ones that
            // use it.
            BxPPSDataSet.ProductionOrdersDataTable newMissingProductionOrders = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrdersQueryByProductCode(App.DBConnectionParams, matQty.MaterialCode);

            foreach (BxPPSDataSet.ProductionOrdersRow newMissingProductionOrder in newMissingProductionOrders)
            {
                // Deze statussen worden niet beschouwd
                if (newMissingProductionOrder.ProductionOrderStatusSBO == BxPPSDataSet.VVProductionOrderStatusEnum.PLANNING
                 || newMissingProductionOrder.ProductionOrderStatusSBO == BxPPSDataSet.VVProductionOrderStatusEnum.RELEASED
                )
                {
                    continue;
                }

                // With no warehouse in the key, orders in every warehouse are counted.
                if (matQty.WarehouseCode != null && (newMissingProductionOrder.WarehouseSBO !=  matQty.WarehouseCode))
                {
                    // Het wordt niet beschouwd (gaat ook niet: PO's hebben geen materialen meer)
                    continue;
                }
                else
                {
                    BxPPSDataSet.MissingPartsReportRow missingPart = missingParts.NewMissingPartsReportRow();
                    code++;
                    missingPart.Code = missingPart.Name = BxCoreUtility.IntToString(code);

                    missingPart.ItemCodeTrans = materialItem.ItemCodeSBO;
                    missingPart.ItemNameTrans = materialItem.ItemNameSBO;
                    missingPart.WarehouseCodeTrans = matQty.WarehouseCode;

                    missingPart.OrderTypeTrans = BxPPSDataSet.VVMissingPartsOrderTypeEnum.ProductionOrderHeader;
                    missingPart.OrderNumberTrans = newMissingProductionOrder.DocumentNumberSBO;
                    missingPart.OrderIDTrans = newMissingProductionOrder.AbsoluteEntrySBO;
                    missingPart.OrderLineTrans = 0;

                    missingPart.QuantityCommittedTrans = 0.0M; // de neveneffecten kunnen niet worden weergegeven van PO's
                    // Example: planned 100, completed 60 and rejected 5 leave 35 on order.
                    missingPart.QuantityOnOrderTrans = newMissingProductionOrder.PlannedQuantitySBO - newMissingProductionOrder.CompletedQuantitySBO - newMissingProductionOrder.RejectedQuantitySBO;
                    missingPart.QuantityOnStockTrans = onStock;

                    missingPart.SupplierCodeTrans = "";
                    missingPart.SupplierNameTrans = "";

                    missingPart.DueDateTrans = newMissingProductionOrder.DueDateSBO;
                    missingPart.DueTimeTrans = newMissingProductionOrder.DueTime;
                    
                    missingParts.AddMissingPartsReportRow(missingPart);

                    totalOrderedQuantity += missingPart.QuantityOnOrderTrans;
                }
            }
        }

        /// <summary>
        /// Writes the closing row for one short material, with order type ResumeProductionOrder and
        /// zero order ids. Its committed and on-order columns are the totals gathered by the four
        /// preceding steps, next to the same stock value they used.
        /// </summary>
        private static void AddMissing_SummaryForItem(BxPPSDataSet.MissingPartsReportDataTable missingParts, ref int code, MaterialRequiredQuantityByWarehouse matQty, BxPPSDataSet.ItemsRow materialItem, decimal totalCommittedQuantity, decimal totalOrderedQuantity, decimal onStock)
        {
            BxPPSDataSet.MissingPartsReportRow missingPart = missingParts.NewMissingPartsReportRow();
            code++;
            // This row's code comes from IntToSQLString, while the detail rows use IntToString.
            missingPart.Code = missingPart.Name = BxCoreUtility.IntToSQLString(code);

            missingPart.ItemCodeTrans = materialItem.ItemCodeSBO;
            missingPart.ItemNameTrans = materialItem.ItemNameSBO;
            missingPart.WarehouseCodeTrans = matQty.WarehouseCode;

            missingPart.OrderTypeTrans = BxPPSDataSet.VVMissingPartsOrderTypeEnum.ResumeProductionOrder;
            missingPart.OrderIDTrans = 0;
            missingPart.OrderNumberTrans = 0;
            missingPart.OrderLineTrans = 0;
            missingPart.QuantityCommittedTrans = totalCommittedQuantity;
            missingPart.QuantityOnOrderTrans = totalOrderedQuantity;
            missingPart.QuantityOnStockTrans = onStock;

            missingParts.AddMissingPartsReportRow(missingPart);
        }

        /// <summary>
        /// Adds one row per sales order line for this material with a positive open quantity,
        /// skipping lines whose order has the BOSIO_O status. The open quantity is counted as
        /// committed and added to totalCommittedQuantity. The key's warehouse is shown but not used
        /// to filter these lines.
        /// </summary>
        private void AddMissing_SalesOrdersLinesForItem(BxPPSDataSet.MissingPartsReportDataTable missingParts, ref int code, MaterialRequiredQuantityByWarehouse matQty, decimal onStock, BxPPSDataSet.ItemsRow materialItem, ref decimal totalCommittedQuantity)
        {
            BxPPSDataSet.SalesOrders_LinesDataTable newMissingSalesOrders = App.BLLModulesManager.GetBLLModule().SalesOrdersLinesQueryByItemCode(App.DBConnectionParams, matQty.MaterialCode);

            foreach (BxPPSDataSet.SalesOrders_LinesRow newMissingSalesOrder in newMissingSalesOrders)
            {
                // De openstaande hoeveelheid is hier relevant (aanbrengen)
                if (newMissingSalesOrder.OpenQuantitySBO <= 0.0M)
                {
                    // Gaat niks toe
                }
                else
                {
                    // The row is created and numbered before the order status check, so a skipped
                    // line still uses up a code.
                    BxPPSDataSet.MissingPartsReportRow missingPart = missingParts.NewMissingPartsReportRow();
                    code++;
                    missingPart.Code = missingPart.Name = BxCoreUtility.IntToString(code);

                    missingPart.ItemCodeTrans = materialItem.ItemCodeSBO;
                    missingPart.ItemNameTrans = materialItem.ItemNameSBO;
                    missingPart.WarehouseCodeTrans = matQty.WarehouseCode;

                    missingPart.OrderTypeTrans = BxPPSDataSet.VVMissingPartsOrderTypeEnum.SalesOrderLine;
                    // The document number is fetched separately by doc entry for each line.
                    missingPart.OrderNumberTrans = App.BLLModulesManager.GetMasterDataBLLModule().SalesOrdersGetDocNumForDocEntry(App.DBConnectionParams, newMissingSalesOrder.DocEntrySBO);
                    missingPart.OrderIDTrans = newMissingSalesOrder.DocEntrySBO;
                    missingPart.OrderLineTrans = newMissingSalesOrder.VisualOrderSBO + 1;

                    missingPart.QuantityCommittedTrans = newMissingSalesOrder.OpenQuantitySBO;
                    missingPart.QuantityOnOrderTrans = 0.0M;
                    missingPart.QuantityOnStockTrans = onStock;

                    // Als de SO niet meer aanstaat, gaat het toch niet toe
                    BxPPSDataSet.SalesOrdersRow salesOrder = App.BLLModulesManager.GetMasterDataBLLModule().SalesOrdersGetByDocEntry(App.DBConnectionParams, newMissingSalesOrder.DocEntrySBO);
                    // When the order has the BOSIO_O status the loop moves on and the row is never
                    // added to the table.
                    if (salesOrder.DocumentStatusSBO == BxPPSDataSet.VVSalesOrderStatusEnum.BOSIO_O)
                    {
                        continue;
                    }

                    // The sales order's card code and name fill the supplier columns.
                    missingPart.SupplierCodeTrans = salesOrder.CardCodeSBO;
                    missingPart.SupplierNameTrans = salesOrder.CardNameSBO;

                    missingPart.DueDateTrans = newMissingSalesOrder.RowDeliveryDateSBO;
                    // Time starts as an empty BxTime and is replaced only when the line's delivery
                    // time is not null.
                    missingPart.DueTimeTrans = new BxTime();
                    if (!newMissingSalesOrder.DeliveryTime.IsNull()) missingPart.DueTimeTrans = newMissingSalesOrder.DeliveryTime;

                    missingParts.AddMissingPartsReportRow(missingPart);

                    totalCommittedQuantity += missingPart.QuantityCommittedTrans;
                }
            }
        }

        /// <summary>
        /// Adds one row per purchase order line for this material that is in the key's warehouse
        /// (or any warehouse when the key has none), has a positive open quantity, and whose order
        /// lacks the BOSIO_O status. Each open quantity is added to totalOrderedQuantity.
        /// </summary>
        private void AddMissing_PurchaseOrderLinesForItem(BxPPSDataSet.MissingPartsReportDataTable missingParts, ref int code, MaterialRequiredQuantityByWarehouse matQty, decimal onStock, BxPPSDataSet.ItemsRow materialItem, ref decimal totalOrderedQuantity)
        {
            BxPPSDataSet.PurchaseOrders_LinesDataTable newMissingPurchaseOrders = App.BLLModulesManager.GetProdOrderBLLModule().PurchaseOrderLinesQueryByItemCode(App.DBConnectionParams, matQty.MaterialCode);

            foreach (BxPPSDataSet.PurchaseOrders_LinesRow newMissingPurchaseOrder in newMissingPurchaseOrders)
            {
                if (matQty.WarehouseCode != null && newMissingPurchaseOrder.WarehouseCodeSBO != matQty.WarehouseCode)
                {
                    // wordt niet meegeteld vanwege verkeerd magazijn
                }
                else
                {
                    // De openstaande hoeveelheid is hier relevant
                    if (newMissingPurchaseOrder.OpenQuantitySBO <= 0.0M)
                    {
                        // Gaat niks toe
                    }
                    else
                    {
                        // Als de PO niet meer aanstaat, gaat het toch niet toe
                        BxPPSDataSet.PurchaseOrdersRow purchaseOrder = App.BLLModulesManager.GetProdOrderBLLModule().PurchaseOrderGetByDocEntry(App.DBConnectionParams, newMissingPurchaseOrder.DocEntrySBO);
                        // The order header is fetched per line both for this status check and for
                        // the number and card shown in the row.
                        if (purchaseOrder.DocStatusSBO == BxPPSDataSet.VVPurchaseOrderStatusEnum.BOSIO_O)
                        {
                            continue;
                        }

                        BxPPSDataSet.MissingPartsReportRow missingPart = missingParts.NewMissingPartsReportRow();
                        code++;
                        missingPart.Code = missingPart.Name = BxCoreUtility.IntToString(code);

                        missingPart.ItemCodeTrans = materialItem.ItemCodeSBO;
                        missingPart.ItemNameTrans = materialItem.ItemNameSBO;
                        missingPart.WarehouseCodeTrans = matQty.WarehouseCode;

                        missingPart.OrderTypeTrans = BxPPSDataSet.VVMissingPartsOrderTypeEnum.PurchaseOrderLine;
                        missingPart.OrderNumberTrans = purchaseOrder.DocNumSBO;
                        missingPart.OrderIDTrans = purchaseOrder.DocEntrySBO;
                        missingPart.OrderLineTrans = newMissingPurchaseOrder.VisualOrderSBO + 1;

                        missingPart.QuantityCommittedTrans = 0.0M;
                        // Only the open quantity counts as on order; purchase lines add nothing to
                        // committed.
                        missingPart.QuantityOnOrderTrans = newMissingPurchaseOrder.OpenQuantitySBO;
                        missingPart.QuantityOnStockTrans = onStock;

                        missingPart.SupplierCodeTrans = purchaseOrder.CardCodeSBO;
                        missingPart.SupplierNameTrans = purchaseOrder.CardNameSBO;

                        missingPart.DueDateTrans = newMissingPurchaseOrder.RowDeliveryDateSBO;
                        missingPart.DueTimeTrans = new BxTime();
                        if (! newMissingPurchaseOrder.DeliveryTime.IsNull()) missingPart.DueTimeTrans = newMissingPurchaseOrder.DeliveryTime;
                        
                        missingParts.AddMissingPartsReportRow(missingPart);

                        totalOrderedQuantity += missingPart.QuantityOnOrderTrans;
                    }
                }
            }
        }

        /// <summary>
        /// One entry in the list of required totals, keyed by material code and an optional
        /// warehouse code.
        /// </summary>
        protected class MaterialRequiredQuantityByWarehouse
        {
            /// <summary>
            /// Null means the material is totalled over all warehouses.
            /// </summary>
            public string WarehouseCode;
            public string MaterialCode;
            /// <summary>
            /// Starts at zero and is increased by the caller for each matching material line.
            /// </summary>
            public decimal TotalRequiredQuantity;

            public MaterialRequiredQuantityByWarehouse(string materialCode)
                : this(materialCode, null)
            {
            }

            public MaterialRequiredQuantityByWarehouse(string materialCode, string warehouseCode)
            {
                MaterialCode = materialCode;
                WarehouseCode = warehouseCode;
                TotalRequiredQuantity = 0.0M;
            }

            /// <summary>
            /// Scans the list for the first entry with the same material code; a given warehouse
            /// must also match, while a null warehouse matches an entry for any warehouse. If
            /// nothing matches, a new entry with a zero total is appended and returned, so the
            /// caller always gets an entry to add to.
            /// </summary>
            public static MaterialRequiredQuantityByWarehouse FindOrCreateByMaterialCodeAndWarehouseCode(List<MaterialRequiredQuantityByWarehouse> quantities, string materialCode, string warehouseCode)
            {
                // find existing
                foreach (MaterialRequiredQuantityByWarehouse i in quantities)
                {
                    if (i.MaterialCode == materialCode
                     && (   (warehouseCode == null) || (i.WarehouseCode == warehouseCode)    )
                    )
                        return i;
                }

                // create new if not found
                MaterialRequiredQuantityByWarehouse material = new MaterialRequiredQuantityByWarehouse(materialCode, warehouseCode);
                quantities.Add(material);
                return material;
            }

            /// <summary>
            /// Same lookup with no warehouse, so the first entry for the material is returned
            /// whatever its warehouse.
            /// </summary>
            public static MaterialRequiredQuantityByWarehouse FindOrCreateByMaterialCode(List<MaterialRequiredQuantityByWarehouse> quantities, string materialCode)
            {
                return FindOrCreateByMaterialCodeAndWarehouseCode(quantities, materialCode, null);
            }
        }

        #endregion
    }
}
