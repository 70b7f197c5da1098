/*
 * Shows the material account of one item over a date range in a grid, with each row a planned or
 * actual movement returned by the MRP service. When the caller passes MRP recommendations with a
 * scenario, they are merged by due date with the movements. Only rows in the scenario's warehouses
 * are kept, and running per-warehouse and overall totals are written onto each kept row. The
 * constructor packs its arguments into an object array, and PreInitialize unpacks them before the
 * base form is built. Grd_MaterialAccount keeps the list it last loaded, so a click on a DocEntry
 * link can be mapped back to its plan row and the matching SAP Business One document opened.
 */
using System;
using System.Collections.Generic;

using SAPbobsCOM;
using SAPbouiCOM;

using BxLib;
using BxLibCore;
using BxLibSBOUtil;

using ValmeTor.BusinessServiceFramework;
using ValmeTor;
using ValmeTor.BusinessServiceFramework.DemandPlanning;
using ValmeTor.BusinessServiceFramework.MRP;
using ValmeTor.DataAccessLayer;

using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using ValmeTor.Utilities;
using ValmeTor.UISupport;
using BxPPSLocalization;

using BxExtensionModules;
using BxExtensionModules.ExtensionPointProviders;

namespace ValmeTor.BxPPSForms
{
    public class Frm_MaterialAccount : BxPPSDateRangeViewerForm
    {
        /// <summary>
        /// Days added to the start date when no end date can be found otherwise;
        /// Frm_MaterialAccountVisualizer reads it too, and as a static field rather than a const it
        /// can be changed at run time.
        /// </summary>
        public static int MATERIALACCOUNTINTERVALDAYSFALLBACK = 120;
        public const string FORM_TYPE_CODE = "BXPPSMatA";

        protected BxLabeledItem myItemCodeLabeledItem;
        protected BxLabeledItem myUoMLabeledItem;

        protected const string UID_ItemCode = "ItemCode";
        protected const string UID_UoM = "UoM";

        protected string myItemCode;
        protected string myUoM;
               
        protected Grd_MaterialAccount myGrd_MaterialAccount;

        /// <summary>
        /// Recommendation state taken from the constructor. When myAttachRecommendations is true,
        /// RefreshMainElement merges myRecommendations using the warehouses of scenario
        /// myMRPScenarioCode.
        /// </summary>
        protected bool myAttachRecommendations;
        protected int myMRPScenarioCode;
        protected List<SResPlan> myRecommendations;
               
        /// <summary>
        /// The argument order in this array must match the indexes PreInitialize reads (0 item, 1
        /// from, 2 to, 3 flag, 4 scenario, 5 recommendations).
        /// </summary>
        public Frm_MaterialAccount(BxApplication app, string itemCode, DateTime fromDate, DateTime toDate, bool attachRecommendations, int mrpScenarioCode, List<SResPlan> recommendations)
            : base(app, FORM_TYPE_CODE, L.MaterialAccount, 1024, 400, (Object)new Object[] { itemCode, fromDate, toDate, attachRecommendations, mrpScenarioCode, recommendations})
        {      
        }

        /// <summary>
        /// Unpacks the constructor arguments and settles the end date and unit of measure before
        /// the base method runs.
        /// </summary>
        protected override void PreInitialize(object instanceParam)
        {
            Object[] objs = (Object[])instanceParam;
            myItemCode = (string)objs[0];
            myDateFrom = (DateTime)objs[1];
            myDateTo = (DateTime)objs[2];

            // The end date is filled in by the first step that yields a value. First, if
            // configured, it is today plus the allocation window length. Otherwise it is the last
            // capacity date. Failing both, it is the start date plus
            // MATERIALACCOUNTINTERVALDAYSFALLBACK (120 days unless changed).
            if (BxCoreUtility.IsEmpty(myDateTo) && App.ServiceManager.ConfigService.UseAllocationWindowDefLengthForMaterialAccountDate)
                myDateTo = App.GetDateTimeNow().AddDays(App.ServiceManager.ConfigService.MRP_AllocationWindowDefLength);

            if (BxCoreUtility.IsEmpty(myDateTo))
                myDateTo = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().GetLastCapacityDate(App.DBConnectionParams);

            if (BxCoreUtility.IsEmpty(myDateTo))
                myDateTo = myDateFrom.AddDays(MATERIALACCOUNTINTERVALDAYSFALLBACK);

            myAttachRecommendations = (bool)objs[3];
            myMRPScenarioCode = (int)objs[4];
            myRecommendations = (List<SResPlan>)objs[5];

            // Looks up the inventory unit for the initial item; OnCFLFieldValueUpdated repeats
            // this whenever another item is picked.
            myUoM = App.BusinessTransactions.Items_GetByItemCode(App.DBConnectionParams, myItemCode).InventoryUOMSBO;

            base.PreInitialize(instanceParam);
        }

        protected override void AddAboveBoxes(BxItemBox boxLeft, BxItemBox boxRight)
        {
            // Editable item field with a choose-from-list on items; RefreshMainElement reads its
            // current value, so a newly entered item takes effect on the next refresh.
            myItemCodeLabeledItem = boxLeft.AddLabeledEditText(L.ItemCode, UID_ItemCode, 3u, BxLinkedObject.InventoryItem,
                UID_ItemCode, null, BxDataType.ALPHANUMERIC, BxPPSDataSet.Me.Items.ItemCodeSBOColumn.MaxLength);

            myItemCodeLabeledItem.DataEntryItem.AffectsFormMode = false;
            myItemCodeLabeledItem.AddChooseFromList(this, (int)BoLinkedObject.lf_Items, UID_ItemCode, null);

            // Read-only display of the item's inventory unit, filled in OnLoadCompleted and after
            // each choose-from-list pick.
            myUoMLabeledItem = boxLeft.AddLabeledEditText(L.UoM, UID_UoM, 0u);
            myUoMLabeledItem.Enable = false;

            base.AddAboveBoxes(boxLeft, boxRight);
        }

        protected override void AddMainElement()
        {
            // The "GPXGrd" UID here matches Grd_MaterialAccount.UID; the grid shows 15 rows.
            myGrd_MaterialAccount = ServiceManager.UIFactory.NewGrd_MaterialAccount(this, new BxLayoutConditions(2, true, 5, false), "GPXGrd", 15);    
        }

        protected override void RefreshMainElement()
        {
            // Freezes the form while the grid is rebuilt; the finally block unfreezes it even if a
            // query or the merge throws.
            this.Freeze();
            try
            {
                myItemCode = myItemCodeLabeledItem.DataEntryAsEditText.Value;

                // The last argument is true here, whereas the diagram form passes false for the
                // same call.
                MRPResourcePlanArray planArr = ServiceManager.OpenBxPPSBSMRP().GetMaterialAccount(myItemCode, myDateFrom, myDateTo, true);
                List<SResPlan> list = new List<SResPlan>(planArr.Values);

                if (myAttachRecommendations)
                {
                    // Warehouses used to filter the merged rows: those assigned to the MRP
                    // scenario, or, if the scenario has none, every nettable warehouse.
                    List<string> warehouses = new List<string>();
                    BxPPSDataSet.MRPScenarioWarehousesDataTable dt = App.BLLModulesManager.GetBLLModule()
                        .MRPScenarioWarehousesQuery(App.DBConnectionParams, BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.MRPScenarioWarehouses.AbsEntryColumn, myMRPScenarioCode));
                    if (dt.Count == 0)
                    {
                        BxPPSDataSet.WarehousesDataTable dataWarehouses = App.BLLModulesManager.GetBLLModule().WarehousesQueryNettableMRP(App.DBConnectionParams);
                        foreach (BxPPSDataSet.WarehousesRow report in dataWarehouses)
                        {
                            warehouses.Add(report.WarehouseCodeSBO);
                        }
                    }
                    else
                    {
                        foreach (BxPPSDataSet.MRPScenarioWarehousesRow scenarioWarehouses in dt)
                        {
                            warehouses.Add(scenarioWarehouses.WarehouseCodeSBO);
                        }
                    }

                    // Two-way merge by DueDateTime, which only yields chronological rows if both
                    // lists are already in due-date order. Rows whose warehouse is not in the set
                    // are dropped and do not count toward any total. Example: movement W1 +10,
                    // recommendation W2 +5, movement W1 −3 give warehouse quantities 10, 5, 7 and
                    // totals 10, 15, 12.
                    List<SResPlan> combinedList = new List<SResPlan>();
                    int aux = 0;
                    int aux2 = 0;
                    decimal totalQuantity = 0;
                    BxDictionary<string, decimal> stockCount = new BxDictionary<string, decimal>(StringComparer.OrdinalIgnoreCase);
                    while (aux < list.Count || aux2 < myRecommendations.Count)
                    {
                        // Takes the next movement when all recommendations are used up, or when
                        // the movement is due no later than the next recommendation; on equal due
                        // times the movement comes first.
                        if (aux2 == myRecommendations.Count || (aux < list.Count && list[aux].DueDateTime <= myRecommendations[aux2].DueDateTime))
                        {
                            string whs = list[aux].Warehouse;
                            if (warehouses.Contains(whs))
                            {
                                if (!stockCount.ContainsKey(whs)) stockCount.Add(whs, 0);
                                stockCount[whs] += list[aux].DeltaQuantity;
                                totalQuantity += list[aux].DeltaQuantity;
                                // The running sums are stored on the row objects themselves and
                                // start again from zero on every refresh, so repeated refreshes
                                // give the same values.
                                list[aux].WarehouseQuantity = stockCount[whs];
                                list[aux].TotalQuantity = totalQuantity;
                                combinedList.Add(list[aux]);
                            }
                            aux++;
                        }
                        else
                        {
                            string whs = myRecommendations[aux2].Warehouse;
                            if (warehouses.Contains(whs))
                            {
                                if (!stockCount.ContainsKey(whs)) stockCount.Add(whs, 0);
                                stockCount[whs] += myRecommendations[aux2].DeltaQuantity;
                                totalQuantity += myRecommendations[aux2].DeltaQuantity;
                                // The recommendation rows from the caller's list get their totals
                                // assigned here.
                                myRecommendations[aux2].TotalQuantity = totalQuantity;
                                myRecommendations[aux2].WarehouseQuantity = stockCount[whs];
                                combinedList.Add(myRecommendations[aux2]);
                            }
                            aux2++;
                        }
                    }
                    myGrd_MaterialAccount.Load(combinedList);
                }
                else myGrd_MaterialAccount.Load(list);

                // Run after each load so that all columns stay read-only.
                myGrd_MaterialAccount.DisableColumns();
            }
            finally
            {
                this.UnFreeze();
            }
        }
                
        /// <summary>
        /// Only a non-empty pick on the item field updates the unit display; base handling runs for
        /// every pick.
        /// </summary>
        public override void OnCFLFieldValueUpdated(BxLabeledItem item, string newValue)
        {
            if (item == myItemCodeLabeledItem && newValue != "")
            {
                myItemCode = myItemCodeLabeledItem.DataEntryAsEditText.Value;
                myUoM = App.BusinessTransactions.Items_GetByItemCode(App.DBConnectionParams, myItemCode).InventoryUOMSBO;
                myUoMLabeledItem.DataEntryAsEditText.Value = myUoM;
            }
            base.OnCFLFieldValueUpdated(item, newValue);
        }

        /// <summary>
        /// Copies the values settled in PreInitialize into the controls once the form has loaded.
        /// </summary>
        protected override void OnLoadCompleted()
        {
            myItemCodeLabeledItem.DataEntryAsEditText.Value = myItemCode;
            myUoMLabeledItem.DataEntryAsEditText.Value = myUoM;
            base.OnLoadCompleted();
        }

        /// <summary>
        /// With recommendations attached, the title shows the scenario description, and the dates
        /// and item are locked because the recommendations were given for that one item and range.
        /// The [0] index needs the scenario row to exist; an empty result throws.
        /// </summary>
        protected override void AfterLoadCompleted()
        {
            base.AfterLoadCompleted();
            if (myAttachRecommendations)
            {
                SBOForm.Title = L.MaterialAccountWithRecommendationsMRPScenarioFormat(
                    App.BLLModulesManager.GetBLLModule().MRPScenarioQuery(App.DBConnectionParams, BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.MRPScenario.AbsEntryColumn, myMRPScenarioCode))[0].DescriptionSBO);
                myDateFromItem.Enable = false;
                myDateToItem.Enable = false;
                myItemCodeLabeledItem.Enable = false;
            }
        }

        /// <summary>
        /// Opens the document behind a plan row. Production, purchase and sales orders open by
        /// DocEntry. For the two reserve-invoice types, the document number is stored in the
        /// PostOffice and a menu item is then activated, so the opened form can show it. Sales
        /// forecasts and any other types do nothing.
        /// </summary>
        protected void LoadSBODocument(BxPPSDataSet.VVMRPResourceTypeEnum docType, int docEntry, int docLine)
        {
            switch (docType)
            {
                case BxPPSDataSet.VVMRPResourceTypeEnum.PRODUCTION_ORDER_FORECAST:
                case BxPPSDataSet.VVMRPResourceTypeEnum.PRODUCTION_ORDER:
                    BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(App.DBConnectionParams, docEntry);
                    App.SBOApplication.OpenForm(BoFormObjectEnum.fo_ProductionOrder, null, docEntry.ToString());
                    break;
                case BxPPSDataSet.VVMRPResourceTypeEnum.PURCHASE_ORDER:
                    BxPPSDataSet.PurchaseOrdersRow purchaseOrder = App.BLLModulesManager.GetProdOrderBLLModule().PurchaseOrderGetByDocEntry(App.DBConnectionParams, docEntry);
                    App.SBOApplication.OpenForm(BoFormObjectEnum.fo_PurchaseOrder, null, docEntry.ToString());
                    break;
                case BxPPSDataSet.VVMRPResourceTypeEnum.APR_PURCHASE_ORDER:
                    int numberAPRO = App.BLLModulesManager.GetMasterDataBLLModule().APReserveInvoiceGetDocNumForDocEntry(App.DBConnectionParams, docEntry);
                    // The number must be stored before the menu item is activated, so it is
                    // already in place when the form opens.
                    App.ServiceManager.PostOffice.APR_APReserveInvoiceDocNumToDisplayWhenAPROrderFormOpened = numberAPRO;
                    App.ActivateMenuItem("2314");
                    break;
                case BxPPSDataSet.VVMRPResourceTypeEnum.A_R_SALES_ORDERS:
                    int numberARRO = App.BLLModulesManager.GetMasterDataBLLModule().ARReserveInvoiceGetDocNumForDocEntry(App.DBConnectionParams, docEntry);
                    App.ServiceManager.PostOffice.ARR_ARReserveInvoiceDocNumToDisplayWhenARROrderFormOpened = numberARRO;
                    App.ActivateMenuItem("2056");
                    break;
                case BxPPSDataSet.VVMRPResourceTypeEnum.SALES_ORDER:
                    int salesOrder = App.BLLModulesManager.GetMasterDataBLLModule().SalesOrdersGetDocNumForDocEntry(App.DBConnectionParams, docEntry);
                    App.SBOApplication.OpenForm(BoFormObjectEnum.fo_Order, null, docEntry.ToString());
                    break;
                case BxPPSDataSet.VVMRPResourceTypeEnum.SALES_FORECAST:
                    break;
            }
        }


        /// <summary>
        /// Stock rows have no document behind them, so selecting one does nothing.
        /// </summary>
        protected void ResPlanSelected(SResPlan resPlan)
        {
            if (resPlan.MRPResourceType == BxPPSDataSet.VVMRPResourceTypeEnum.STOCK) { }
            else
            {
                LoadSBODocument(resPlan.MRPResourceType, resPlan.DocEntry, resPlan.DocLine);
            }
        }

        /// <summary>
        /// Handles link clicks in the grid's DocEntry column itself and sets bubbleEvent to false.
        /// This matters because that column is linked as a production order for every row, so the
        /// default link would open the wrong form for other document types. Clicks on other items
        /// or columns go to the base handler.
        /// </summary>
        public override void ItemEvent_MatrixLinkPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (eventData.BeforeAction && eventData.ItemUID == myGrd_MaterialAccount.UniqueID
                && eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.MRPResourcePlan.DocEntryColumn))
            {
                ResPlanSelected(myGrd_MaterialAccount.GetResPlanForRow(eventData.Row));
                bubbleEvent.Value = false;
            }
            else base.ItemEvent_MatrixLinkPressed(eventData, bubbleEvent);
        }
    }

    /// <summary>
    /// Read-only grid of plan rows. The row index in the grid equals the index in
    /// myCurrentResPlanList.
    /// </summary>
    public class Grd_MaterialAccount : BxGridDA
    {
        public const string UID = "GPXGrd";

        protected List<SResPlan> myCurrentResPlanList;

        public Grd_MaterialAccount(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, string uid, int rows)
            : base(app, parent, layoutConditions, uid, rows, false)
        {
        }

        /// <summary>
        /// Column order here is the display order. DocEntry gets a production-order link arrow,
        /// which Frm_MaterialAccount intercepts.
        /// </summary>
        public override void InitializeComponent()
        {
            AddColumnForDataColumn(BxPPSDataSet.Me.MRPResourcePlan.DueDateColumn, BoLinkedObject.lf_None);
            AddColumnForDataColumn(BxPPSDataSet.Me.MRPResourcePlan.DueTimeColumn, BoLinkedObject.lf_None);
            AddColumnForDataColumn(BxPPSDataSet.Me.MRPResourcePlan.MRPResourceTypeColumn, BoLinkedObject.lf_None).ComboDisplayDescription = true;
            AddColumnForDataColumn(BxPPSDataSet.Me.MRPResourcePlan.DocEntryColumn, BoLinkedObject.lf_ProductionOrder);
            AddColumnForDataColumn(BxPPSDataSet.Me.MRPResourcePlan.DocNumberColumn, BoLinkedObject.lf_None);
            AddColumnForDataColumn(BxPPSDataSet.Me.MRPResourcePlan.DocLineColumn, BoLinkedObject.lf_None);
            AddColumnForDataColumn(BxPPSDataSet.Me.MRPResourcePlan.QuantityColumn, BoLinkedObject.lf_None);
            AddColumnForDataColumn(BxPPSDataSet.Me.MRPResourcePlan.WarehouseCodeColumn, BoLinkedObject.lf_None);
            AddColumnForDataColumn(BxPPSDataSet.Me.MRPResourcePlan.DeltaQuantityColumn, BoLinkedObject.lf_None);
            AddColumnForDataColumn(BxPPSDataSet.Me.MRPResourcePlan.WarehouseQuantityColumn, BoLinkedObject.lf_None);
            AddColumnForDataColumn(BxPPSDataSet.Me.MRPResourcePlan.TotalQuantityColumn, BoLinkedObject.lf_None);
            DisableColumns();

            base.InitializeComponent();
        }

        public void DisableColumns()
        {
            for (int i = 0; i < ColumnCount; i++)
                this.Column(i).Editable = false;
        }

        /// <summary>
        /// Sizes the grid to the list and fills its data table one row at a time in list order,
        /// then writes it back and resizes the columns. The list reference is kept for
        /// GetResPlanForRow.
        /// </summary>
        public void Load(List<SResPlan> list)
        {
            InitRows(list.Count);
            myCurrentResPlanList = list;

            SBODataTable dt = GetDataTableData();
            int row = 0;

            foreach (SResPlan resPlan in list)
            {
                dt.SetValueDate(row, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.MRPResourcePlan.DueDateColumn), resPlan.DueDate);
                dt.SetValueTime(row, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.MRPResourcePlan.DueTimeColumn), resPlan.DueTime);
                dt.SetValueInt(row, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.MRPResourcePlan.MRPResourceTypeColumn), (int)resPlan.MRPResourceType);
                dt.SetValueInt(row, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.MRPResourcePlan.DocEntryColumn), resPlan.DocEntry);

                // One query per production order material row (its DocLine is the order's line).
                // Other rows, such as the order's product or other documents, show line 0.
                bool isProdOrderMaterial = resPlan.MRPResourceType == BxPPSDataSet.VVMRPResourceTypeEnum.Material
                    || resPlan.MRPResourceType == BxPPSDataSet.VVMRPResourceTypeEnum.MaterialCreateChild;
                BxPPSDataSet.ProductionOrders_LinesRow prodOrderLine = !isProdOrderMaterial ? null : ((ValmeTor)App).BLLModulesManager.GetProdOrderBLLModule()
                    .ProdOrderLineGetByDocEntryAndDocLine(App.DBConnectionParams, resPlan.DocEntry, resPlan.DocLine);
                // Shows the line as 1-based: a line whose VisualOrderSBO is 0 appears as 1, and 4
                // appears as 5.
                int visOrder = prodOrderLine == null ? 0 : prodOrderLine.VisualOrderSBO + 1;

                dt.SetValueInt(row, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.MRPResourcePlan.DocNumberColumn), resPlan.DocNumber);
                dt.SetValueInt(row, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.MRPResourcePlan.DocLineColumn), visOrder);
                dt.SetValueDecimal(row, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.MRPResourcePlan.QuantityColumn), resPlan.Quantity);
                dt.SetValueString(row, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.MRPResourcePlan.WarehouseCodeColumn), resPlan.Warehouse);
                dt.SetValueDecimal(row, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.MRPResourcePlan.DeltaQuantityColumn), resPlan.DeltaQuantity);
                dt.SetValueDecimal(row, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.MRPResourcePlan.WarehouseQuantityColumn), resPlan.WarehouseQuantity);
                dt.SetValueDecimal(row, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.MRPResourcePlan.TotalQuantityColumn), resPlan.TotalQuantity);
                                
                row++;
            }

            SetDataTableData(dt);
            AutoResizeColumnsAndSetRowHeadersWidth();
        }

        /// <summary>
        /// Maps a grid row back to its plan row. An index outside the loaded list returns a new
        /// empty SResPlan instead of throwing.
        /// </summary>
        internal SResPlan GetResPlanForRow(int row)
        {
            if (row >= 0 && row < myCurrentResPlanList.Count) return myCurrentResPlanList[row];
            else return new SResPlan();
        }
    }
}
