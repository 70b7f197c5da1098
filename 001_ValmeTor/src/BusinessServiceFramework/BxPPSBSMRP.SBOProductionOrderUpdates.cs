/*
 * Finishes production orders created in the SBO system and still in the Initial create state, then
 * plans them and can raise outsourcing purchase orders for their operations. The list overload
 * first normalises the ManualPlanning flag and updates purchase order status. It then collects the
 * DocEntries of the waiting orders, copies UDFs from BoMs and, if configured, releases the orders
 * through the DI API. Next it builds item and BoM lookups by product code and hands these to the
 * overload that runs every fix-up in one transaction. After that, operation data is loaded and MRP
 * runs for the orders that did not fail. Static helpers create a purchase order or quotation plus
 * its extension and lines per operation supplier, and two RP_ helpers scan resource plan rows.
 * Defining DEBUG here keeps the Debug.WriteLine trace compiled in every build configuration.
 */
#define DEBUG

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using BxLib;
using BxLibCore;
using BxDALInterfaces;
using BxPPSDataSets;
using static BxPPSDataSets.DataObjects.BxPPSDataObjectSet;
using static BxPPSDataSets.BxPPSDataSet;
using BxPPSBLLModules;
using BxPPSDALModules;
using ValmeTor.BusinessServiceFramework.MRP;

namespace ValmeTor.BusinessServiceFramework {
    public partial class BxPPSBSMRP : BxPPSService, IMRPItemDBCache {
        #region Properties
        #region BxPPSServices Access
        #endregion
        #endregion
        #region Methods
        #endregion

        #region Released Production Orders

        /// <summary>
        /// Fixes up a single order: the fix-up runs inside its own transaction with a null errors
        /// dictionary, so any failure is rethrown rather than collected. Operation data and MRP run
        /// only after a successful commit.
        /// </summary>
        public void UpdateSBOCreatedProdOrder(ProductionOrdersObjectRow prodOrderRow,
                                     ItemsRow mainProductItem,
                                     ProductTreesObjectRow bom,
                                     ProductTrees_LinesObjectList bomLines,
                                     List<BxPPSBSProductionOrder.ProdOrderFixupDataEntry> fixupDataArray)
        {

            // Test DAL Transaction Code
            using (BxPPSDALModule testModule = BxPPS_DAL.BxPPS_DALModulesManager.Get(App.DBConnectionParams).GetDALModule()) {
                // The transaction is started on testModule, and the same module and transaction
                // are passed to the fix-up, so its database work shares this connection and commit
                // scope.
                using (BxIADONETTransaction transaction = App.BLLModulesManager.GetBLLModule().StartADONETReadOnlyTransaction(testModule, App.DBConnectionParams)) {
      

                    try {
                        ServiceManager.OpenBxPPSBSProductionOrder().FixupSBOCreatedProdOrderNew(prodOrderRow, mainProductItem, bom, bomLines, fixupDataArray, null, testModule, transaction);
                        transaction.Commit();
                    } catch (Exception ex) {
                        transaction.Rollback();
                        // Wraps the failure with the original message and keeps it as the inner
                        // exception. The using blocks then dispose the transaction and module, and
                        // the steps after the block are skipped.
                        throw new Exception(ex.Message, ex);
                    }
                }
            }
            LoadOperationData(prodOrderRow.ProductionOrders_Lines, App.DBConnectionParams);
            // Passes true to the MRP run for this one order, whereas the batch path passes the
            // negation of ImmediateReleaseAfterAdd.
            RunMRPForProductionOrder(prodOrderRow, true);
        }

        /// <summary>
        /// Counts the orders waiting for fix-up, filtering on Status 'P', Type 'S' and the Initial
        /// create state as the DocEntry query below does. When the recordset is empty the result
        /// stays 0.
        /// </summary>
        public Int32 GetProdOrderCountToFixUp() {
            Int32 res = 0;

            string strSQL = "SELECT COUNT(1) AS CNT FROM " + BxCoreUtility.DBTableName(BxPPSDataSet.Me.ProductionOrders) + " WHERE Status='P' AND Type='S' AND " +
                BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.ProductionOrders.StateColumn, VVProductionOrderCreateState.ToInt(VVProductionOrderCreateStateEnum.Initial));
            BxSQLRecordset rowSet = new BxSQLRecordset(App, strSQL);
            if (!rowSet.EoF) {
                res = rowSet.GetFieldInt("CNT");
            }
            rowSet.Close();

            return res;
        }

        public void UpdateSBOCreatedProdOrders(List<BxPPSBSProductionOrder.ProdOrderFixupDataEntry> fixupDataArray, ValmeTor appUI, BxDictionary<int, KeyValuePair<int, String>> errors) {
            string strSQL;

            // Sets ManualPlanning to 'N' on every order whose value is neither 'N' nor 'Y', so
            // after this statement the column holds only those two values for the rows it matches.
            strSQL = "UPDATE " + BxCoreUtility.QDBTableName(BxPPSDataSet.Me.ProductionOrders) + " SET " +
                        BxCoreUtility.ClauseEQForUpdate(BxPPSDataSet.Me.ProductionOrders.ManualPlanningColumn, "N") + " WHERE " + BxCoreUtility.ClauseNE(BxPPSDataSet.Me.ProductionOrders.ManualPlanningColumn, "N") +
                        " AND " + BxCoreUtility.ClauseNE(BxPPSDataSet.Me.ProductionOrders.ManualPlanningColumn, "Y");
            BxSQLRecordset rowSet = new BxSQLRecordset(App, strSQL);

            // Runs before the waiting orders are read, so it acts on the database state prior to
            // the fix-up.
            App.BusinessTransactions.PurchaseOrder_UpdateStatusAndLinesSBOCreatedProdOrders(App.DBConnectionParams);

            // get doc entries
            strSQL = "SELECT DocEntry FROM " + BxCoreUtility.DBTableName(BxPPSDataSet.Me.ProductionOrders) + " WHERE Status='P' AND Type='S' AND " +
                BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.ProductionOrders.StateColumn, (Int32)VVProductionOrderCreateStateEnum.Initial) + " ORDER BY " + BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders.DueDateSBOColumn) +
                " DESC, " + BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders.DueTimeColumn) + " DESC";

            // DocEntries are gathered into a list first and ordered by SBO due date then due time,
            // both descending, so the order with the latest due moment comes first.
            List<int> prodOrderDocEntries = new List<int>();


            rowSet = new BxSQLRecordset(App, strSQL);
            while (!rowSet.EoF) {

                int prOrEntry = rowSet.GetFieldInt("DocEntry");

                prodOrderDocEntries.Add(prOrEntry);
                rowSet.MoveNext();
            }

            // Trace output only; it is compiled in because DEBUG is defined at the top of the
            // file.
            foreach (int entry in prodOrderDocEntries) {
                Debug.WriteLine("Add-On will fixup the PrO: " + entry);
            }

            // UDFs are copied before the orders are queried at the next step, so the rows loaded
            // there are read after the copy.
            appUI.BLLModulesManager.GetBLLModule().UDFCopyFromBoMsToProdOrders(appUI.DBConnectionParams, prodOrderDocEntries);

            ProductionOrdersObjectList prodOrders =
                App.BLLModulesManager.GetBLLModule().ProdOrdersQueryByDocEntries(App.DBConnectionParams, prodOrderDocEntries, true);

            // When immediate release is configured, each order is switched to Released through a
            // DI API COM object that is disposed after each update.
            if (App.ServiceManager.ConfigService.ImmediateReleaseAfterAdd) {
                // sets all production orders status to released
                foreach (ProductionOrdersObjectRow prodOrderRow in prodOrders) {
                    using (var prOSBO = new BxDALforSBODIAPI.COMObjRef<SAPbobsCOM.ProductionOrders>(App.DICompany._DICompany, SAPbobsCOM.BoObjectTypes.oProductionOrders)) {
                        prOSBO.Obj.GetByKey(prodOrderRow.AbsoluteEntrySBO);
                        prOSBO.Obj.ProductionOrderStatus = SAPbobsCOM.BoProductionOrderStatusEnum.boposReleased;
                        // A non-zero result from Update aborts the loop with the DI last error
                        // code and description. Orders released earlier in the loop stay released.
                        if (0 != prOSBO.Obj.Update())
                            throw new Exception(App.DICompany._DICompany.GetLastErrorCode().ToString() + " " + App.DICompany._DICompany.GetLastErrorDescription());
                    }
                }
                // The orders are queried again so the rows used from here on are read after the
                // release.
                prodOrders =
                    App.BLLModulesManager.GetBLLModule().ProdOrdersQueryByDocEntries(App.DBConnectionParams, prodOrderDocEntries, true);
            }

            // Collects each distinct product code once. For example, orders for A, B, A give the
            // list [A, B], which drives both the item and the BoM queries.
            List<string> prodOrderProductCodes = new List<string>();
            foreach (ProductionOrdersObjectRow prodOrderRow in prodOrders) {
                string productCode = prodOrderRow.ItemNoSBO;
                if (!(prodOrderProductCodes.Contains(productCode))) {
                    prodOrderProductCodes.Add(productCode);
                }
            }

            // we store items in a sorted list as helper support
            SortedList<String, ItemsRow> mainProductItemsByItemCode = new SortedList<string, ItemsRow>(BxCoreUtility.SortedListComparer);
            // Only the first item row per item code is kept, because duplicates are skipped by the
            // ContainsKey check.
            ItemsDataTable mainProductItems = App.BLLModulesManager.GetBLLModule().ItemsQueryByItemCodes(App.DBConnectionParams, prodOrderProductCodes);
            foreach (ItemsRow mainProductItemRow in mainProductItems) {
                if (!mainProductItemsByItemCode.ContainsKey(mainProductItemRow.ItemCodeSBO)) {
                    mainProductItemsByItemCode.Add(mainProductItemRow.ItemCodeSBO, mainProductItemRow);
                }
            }

            // load all for ppom needed BOMs we store BOMs in a sorted list as helper support
            ProductTreesObjectList prodOrderBoMs =
                App.BLLModulesManager.GetBLLModule().ProductTreesGetByProductCodes(App.DBConnectionParams, prodOrderProductCodes);
            // Keyed by TreeCodeSBO with the first BoM per code kept. The fix-up loop later looks
            // BoMs up by the order's ItemNoSBO, so a product without a BoM or item row raises a
            // KeyNotFoundException inside that loop's inner try.
            SortedList<string, ProductTreesObjectRow> bomsByProductCode = new SortedList<string, ProductTreesObjectRow>(BxCoreUtility.SortedListComparer);
            foreach (ProductTreesObjectRow bomRow in prodOrderBoMs) {
                if (!bomsByProductCode.ContainsKey(bomRow.TreeCodeSBO)) {
                    bomsByProductCode.Add(bomRow.TreeCodeSBO, bomRow);
                }
            }

            // Resolves to the six-argument overload, which runs the fix-up, operation data, MRP
            // and optional outsourcing steps.
            UpdateSBOCreatedProdOrders(prodOrders, mainProductItemsByItemCode, bomsByProductCode, fixupDataArray, appUI, errors);

            // The optional consistency check covers every collected DocEntry, including orders
            // that ended up in errors.
            if (App.ServiceManager.ConfigService.ExtraValidationAfterMassProdOrderCreate) {
                // call 'heavy' validation
                App.ValidateProductionOrdersDBConsistency(prodOrderDocEntries);
            }

            // One extra progress step for the whole batch, on top of the per-order steps taken
            // inside the overloads.
            appUI.IncrementProgressBar();
        }

        /// <summary>
        /// Runs the fix-up of all orders inside a single transaction that is committed only after
        /// the loop ends. startValue is the 1-based position shown in the progress text, is
        /// advanced once per order and comes back to the caller through ref.
        /// </summary>
        public void UpdateSBOCreatedProdOrders(
            ProductionOrdersObjectList prodOrders,
                SortedList<String, ItemsRow> mainProductItemsByItemCode,
                SortedList<string, ProductTreesObjectRow> bomsByProductCode,
                List<BxPPSBSProductionOrder.ProdOrderFixupDataEntry> fixupDataArray,
                ValmeTor appUI,
                ref Int32 startValue,
                Int32 maxValue,
                BxDictionary<int, KeyValuePair<int, String>> errors) {

            // Test DAL Transaction Code
            using (BxPPSDALModule testModule = BxPPS_DAL.BxPPS_DALModulesManager.Get(App.DBConnectionParams).GetDALModule()) {
                using (BxIADONETTransaction transaction = App.BLLModulesManager.GetBLLModule().StartADONETReadOnlyTransaction(testModule, App.DBConnectionParams)) {
                    try {

                        foreach (ProductionOrdersObjectRow prodOrderRow in prodOrders) {

                            // With startValue 3 and maxValue 5 the text ends in "3/5".
                            appUI.ShowProgressbarText(BxPPSLocalization.L.UpdatingCreatedProductionOrders + " " + startValue.ToString() + "/" + maxValue.ToString());

                            // BoM lines are loaded per order outside the inner try, so a failure
                            // here goes straight to the outer catch and rolls back the whole
                            // batch.
                            ProductTrees_LinesObjectList bomLines =
                                App.BLLModulesManager.GetBLLModule().ProductTreesLineQueryByProductCode(
                                App.DBConnectionParams, prodOrderRow.ItemNoSBO);

                            try {
                                // The fix-up gets the same module and transaction as the other
                                // orders in the batch. The indexers throw if the product code has
                                // no entry in either lookup.
                                ServiceManager.OpenBxPPSBSProductionOrder().FixupSBOCreatedProdOrderNew(prodOrderRow, mainProductItemsByItemCode[prodOrderRow.ItemNoSBO],
                                    bomsByProductCode[prodOrderRow.ItemNoSBO], bomLines, fixupDataArray, errors, testModule, transaction);

                            } catch (Exception ex) {
                                // If errors is null or still empty, the failure propagates to the
                                // outer catch and rolls back every order. Once errors holds any
                                // entry, the exception is swallowed and the loop moves on to the
                                // next order.
                                if (errors == null || errors.Count == 0)
                                    throw ex;
                            }

                            // Progress and the counter advance even for orders whose fix-up failed
                            // but was swallowed.
                            appUI.IncrementProgressBar();
                            ++startValue;

                        }
                        transaction.Commit();
                    } catch (Exception ex) {
                        transaction.Rollback();
                        // Rolls back everything done so far in the batch, then rethrows with the
                        // original exception kept as the inner exception.
                        throw new Exception(ex.Message, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Starts the counter at 1 with the order count as maximum. Orders keyed by
        /// AbsoluteEntrySBO in errors are excluded from operation data loading, MRP and purchase
        /// order generation.
        /// </summary>
        public void UpdateSBOCreatedProdOrders(ProductionOrdersObjectList prodOrders,
            SortedList<String, ItemsRow> mainProductItemsByItemCode,
            SortedList<string, ProductTreesObjectRow> bomsByProductCode,
            List<BxPPSBSProductionOrder.ProdOrderFixupDataEntry> fixupDataArray,
            ValmeTor appUI,
            BxDictionary<int, KeyValuePair<int, String>> errors) {

            Int32 currentIndex = 1;
            this.UpdateSBOCreatedProdOrders(prodOrders, mainProductItemsByItemCode, bomsByProductCode, fixupDataArray, appUI, ref currentIndex, prodOrders.Count, errors);

            // Operation data is loaded only for orders without an error entry. The progress bar
            // still advances once per order in the list.
            foreach (ProductionOrdersObjectRow prodOrderRow in prodOrders) {
                if (errors == null || !errors.ContainsKey(prodOrderRow.AbsoluteEntrySBO)) {
                    LoadOperationData(prodOrderRow.ProductionOrders_Lines, App.DBConnectionParams);
                }

                appUI.IncrementProgressBar();
            }

            List<ProductionOrdersObjectRow> prodOrdersSuccess = new List<ProductionOrdersObjectRow>();
            List<Int32> prodOrdersSuccessEntries = new List<Int32>();
            // Builds the successful subset twice, as rows for MRP and as AbsoluteEntrySBO values
            // for the outsourcing step.
            foreach (ProductionOrdersObjectRow prodOrder in prodOrders) {
                if (errors == null || !errors.ContainsKey(prodOrder.AbsoluteEntrySBO)) {
                    prodOrdersSuccess.Add(prodOrder);
                    prodOrdersSuccessEntries.Add(prodOrder.AbsoluteEntrySBO);
                }
            }
            // When immediate release is configured this passes false, otherwise true.
            RunMRPForProductionOrderList(prodOrdersSuccess, !App.ServiceManager.ConfigService.ImmediateReleaseAfterAdd, null, appUI);

            if (App.ServiceManager.ConfigService.AutomaticGenerationOfOutsourcingPurchaseOrdersOnProductionOrderReleaseFromRecommendation) {
                // Receives only the entries of orders that did not fail, and runs only when
                // automatic outsourcing generation is enabled.
                GeneratePurchaseOrdersForOutsourcedOperations(appUI, prodOrdersSuccessEntries);
            }
        }
        #endregion

        #region Static Extern Method

        /// <summary>
        /// Queries the orders again by DocEntry, collects the distinct item codes of their lines
        /// and loads those items. A purchase order is then created per supplier only for lines
        /// whose item has the Operation role and is a purchase item, on orders that are Released.
        /// </summary>
        public static void GeneratePurchaseOrdersForOutsourcedOperations(ValmeTor app, List<Int32> docEntries) {

            ProductionOrdersObjectList prOrders = app.BLLModulesManager.GetBLLModule().ProdOrdersQueryByDocEntries(app.DBConnectionParams, docEntries, true);

            List<String> itemNoSBOs = new List<string>();
            foreach (ProductionOrdersObjectRow prOrder in prOrders) {
                foreach (ProductionOrders_LinesObjectRow prOrderLine in prOrder.ProductionOrders_Lines) {
                    string itemNoSBO = prOrderLine.ItemNoSBO;
                    if (!itemNoSBOs.Contains(itemNoSBO))
                        itemNoSBOs.Add(itemNoSBO);
                }
            }
            ItemsDataTable items = app.BLLModulesManager.GetBLLModule().ItemsQueryByItemCodes(app.DBConnectionParams, itemNoSBOs);
            BxDictionary<string, ItemsRow> itm = new BxDictionary<string, ItemsRow>(BxCoreUtility.DictionaryEqualityComparer);
            foreach (ItemsRow item in items) {
                if (!itm.ContainsKey(item.ItemCodeSBO))
                    itm.Add(item.ItemCodeSBO, item);
            }

            foreach (ProductionOrdersObjectRow prOrder in prOrders) {
                foreach (ProductionOrders_LinesObjectRow prOrderLine in prOrder.ProductionOrders_Lines) {
                    // Lines whose item code is missing from the queried items are skipped.
                    ItemsRow itemRow = items.FindByItemCodeSBO(prOrderLine.ItemNoSBO);
                    if (itemRow != null) {
                        if (itemRow.ItemRole == VVItemRoleEnum.Operation) {
                            if (itemRow.PurchaseItemSBO) {
                                // Orders that are not in Released status at this point get no
                                // purchase orders.
                                if (prOrder.ProductionOrderStatusSBO == VVProductionOrderStatusEnum.Released) {
                                    // The operation, including its suppliers, is read fresh from
                                    // the database by the line's BxID and stored on the line
                                    // before the suppliers are iterated.
                                    prOrderLine.ProductionOrdersOperation =
                                        app.BLLModulesManager.GetBLLModule().ProdOrderOperationGetByCode(app.DBConnectionParams, prOrderLine.BxID, true);
                                    ProductionOrderOperationObjectRow operation = prOrderLine.ProductionOrdersOperation;
                                    // iterate over suppliers
                                    foreach (ProductionOrderOperationSuppliersObjectRow supplier in prOrderLine.ProductionOrdersOperation.Suppliers) {
                                        decimal rqQuantity = supplier.PlannedQuantity;

                                        // Suppliers with zero or negative planned quantity are
                                        // skipped. Each remaining supplier gets its own purchase
                                        // order for its planned quantity.
                                        if (rqQuantity > 0) {
                                            OnCreateNewPurchaseOrder(app, supplier, operation, prOrder, rqQuantity);
                                        }
                                    }
                                }
                            }


                        }

                    }

                }
            }
        }

        /// <summary>
        /// Creates the quotation header first. If no header row can be read back, it returns a pair
        /// of nulls and creates nothing else. Otherwise it adds the extension, then text, material
        /// and product lines, built from the materials and product lines tied to the operation
        /// code.
        /// </summary>
        public static KeyValuePair<PurchaseQuotationsRow, PurchaseQuotationLineExtensionRow> OnCreateNewPurchaseQuotation(ValmeTor app, ProductionOrderOperationSuppliersObjectRow supplier, ProductionOrderOperationObjectRow operation, ProductionOrdersObjectRow prOrder, decimal quantity) {
            BxPPSBLLModule prodOrderBLLModule = app.BLLModulesManager.GetProdOrderBLLModule();
            PurchaseQuotationsRow puoRow = CreatePurchaseQuotation(app, prOrder, operation, supplier, quantity);
            KeyValuePair<PurchaseQuotationsRow, PurchaseQuotationLineExtensionRow> retVal;
            if (puoRow != null) {
                PurchaseQuotationLineExtensionRow puoExtRow = CreatePurchaseQuotationExtension(app, puoRow, operation, supplier, quantity);

                ProductionOrders_LinesObjectList materiallist = prodOrderBLLModule.MaterialsGetAllRequiredForProdOrderOperation(app.DBConnectionParams, operation.Code);
                ProductionOrders_LinesObjectList prodOrderLines = prodOrderBLLModule.ProdOrderProductLinesQueryForOperationCode(app.DBConnectionParams, operation.Code);
                prodOrderBLLModule.PurchaseQuotationTextLinesCreate(app.DBConnectionParams, puoRow, materiallist, prodOrderLines, operation.Code, prOrder, quantity, operation);
                // The extension's Code links the material lines to the extension row created
                // above. 0.0M is passed together with the quantity.
                prodOrderBLLModule.PurchaseQuotationLineMaterialsCreate(app.DBConnectionParams, materiallist, puoRow.CardCodeSBO, operation.Code, puoExtRow.Code, 0.0M, quantity);
                prodOrderBLLModule.PurchaseQuotationLineProductsCreate(app.DBConnectionParams, prodOrderLines, puoRow.CardCodeSBO, operation.Code, prOrder, puoExtRow.Code, 0.0M, quantity);

                retVal = new KeyValuePair<PurchaseQuotationsRow, PurchaseQuotationLineExtensionRow>(puoRow, puoExtRow);
            } else {
                retVal = new KeyValuePair<PurchaseQuotationsRow, PurchaseQuotationLineExtensionRow>(null, null);
            }


            return retVal;
        }

        /// <summary>
        /// Same sequence as the quotation variant, but for a purchase order. The returned pair is
        /// ignored by GeneratePurchaseOrdersForOutsourcedOperations.
        /// </summary>
        public static KeyValuePair<PurchaseOrdersRow, PurchaseOrderLineExtensionRow> OnCreateNewPurchaseOrder(ValmeTor app, ProductionOrderOperationSuppliersObjectRow supplier, ProductionOrderOperationObjectRow operation, ProductionOrdersObjectRow prOrder, decimal quantity) {
            BxPPSBLLModule prodOrderBLLModule = app.BLLModulesManager.GetProdOrderBLLModule();
            PurchaseOrdersRow puoRow = CreatePurchaseOrder(app, prOrder, operation, supplier, quantity);
            KeyValuePair<PurchaseOrdersRow, PurchaseOrderLineExtensionRow> retVal;
            if (puoRow != null) {
                PurchaseOrderLineExtensionRow puoExtRow = CreatePurchaseOrderExtension(app, puoRow, operation, supplier, quantity);

                ProductionOrders_LinesObjectList materiallist = prodOrderBLLModule.MaterialsGetAllRequiredForProdOrderOperation(app.DBConnectionParams, operation.Code);
                ProductionOrders_LinesObjectList prodOrderLines = prodOrderBLLModule.ProdOrderProductLinesQueryForOperationCode(app.DBConnectionParams, operation.Code);
                // Text lines are created from the same material and product line lists that feed
                // the material and product line calls below.
                prodOrderBLLModule.PurchaseOrderTextLinesCreate(app.DBConnectionParams, puoRow, materiallist, prodOrderLines, operation.Code, prOrder, quantity, operation);
                prodOrderBLLModule.PurchaseOrderLineMaterialsCreate(app.DBConnectionParams, materiallist, puoRow.CardCodeSBO, operation.Code, puoExtRow.Code, 0.0M, quantity);
                prodOrderBLLModule.PurchaseOrderLineProductsCreate(app.DBConnectionParams, prodOrderLines, puoRow.CardCodeSBO, operation.Code, prOrder, puoExtRow.Code, 0.0M, quantity);
                retVal = new KeyValuePair<PurchaseOrdersRow, PurchaseOrderLineExtensionRow>(puoRow, puoExtRow);
            } else {
                retVal = new KeyValuePair<PurchaseOrdersRow, PurchaseOrderLineExtensionRow>(null, null);
            }

            
            return retVal;
        }

        /// <summary>
        /// The BLL create call returns an id, and the row is read back by that id. The caller
        /// treats a null row as "not created".
        /// </summary>
        protected static PurchaseOrdersRow CreatePurchaseOrder(ValmeTor app, ProductionOrdersObjectRow prodOrder, ProductionOrderOperationObjectRow operation, ProductionOrderOperationSuppliersObjectRow supplier, decimal quantity) {
            String bxPOId = app.BLLModulesManager.GetProdOrderBLLModule().PurchaseOrderCreate(app.DBConnectionParams, prodOrder, operation, supplier, quantity);
            PurchaseOrdersRow puoRow = app.BLLModulesManager.GetProdOrderBLLModule().PurchaseOrderGetByBxId(app.DBConnectionParams, bxPOId);

            return puoRow;
        }

        /// <summary>
        /// Quotation counterpart of CreatePurchaseOrder: create by BLL, then read the row back by
        /// the returned id.
        /// </summary>
        protected static PurchaseQuotationsRow CreatePurchaseQuotation(ValmeTor app, ProductionOrdersObjectRow prodOrder, ProductionOrderOperationObjectRow operation, ProductionOrderOperationSuppliersObjectRow supplier, decimal quantity) {
            String bxPQId = app.BLLModulesManager.GetProdOrderBLLModule().PurchaseQuotationCreate(app.DBConnectionParams, prodOrder, operation, supplier, quantity);
            PurchaseQuotationsRow puQuotRow = app.BLLModulesManager.GetProdOrderBLLModule().PurchaseQuotationGetByBxId(app.DBConnectionParams, bxPQId);

            return puQuotRow;
        }

        /// <summary>
        /// Creates the extension for the supplier's code and then reads it back by the purchase
        /// order DocEntry rather than by an id returned from the create call.
        /// </summary>
        protected static PurchaseOrderLineExtensionRow CreatePurchaseOrderExtension(ValmeTor app, PurchaseOrdersRow puOrder, ProductionOrderOperationObjectRow operation, ProductionOrderOperationSuppliersObjectRow supplier, decimal inventoryQuantity) {
            app.BLLModulesManager.GetProdOrderBLLModule().PurchaseOrderLineExtensionCreate(app.DBConnectionParams, puOrder, operation, supplier.SupplierCode, inventoryQuantity);
            return app.BLLModulesManager.GetProdOrderBLLModule().PurchaseOrderLineExtensionGetByPurchaseOrderDocEntry(app.DBConnectionParams, puOrder.DocEntrySBO);
        }

        /// <summary>
        /// Reads the quotation extension back by the quotation DocEntry after creating it.
        /// </summary>
        protected static PurchaseQuotationLineExtensionRow CreatePurchaseQuotationExtension(ValmeTor app, PurchaseQuotationsRow puQuotation, ProductionOrderOperationObjectRow operation, ProductionOrderOperationSuppliersObjectRow supplier, decimal inventoryQuantity) {
            app.BLLModulesManager.GetProdOrderBLLModule().PurchaseQuotationLineExtensionCreate(app.DBConnectionParams, puQuotation, operation, supplier.SupplierCode, inventoryQuantity);
            return app.BLLModulesManager.GetProdOrderBLLModule().PurchaseQuotationLineExtensionGetByPurchaseQuotationDocEntry(app.DBConnectionParams, puQuotation.DocEntrySBO);
        }
        #endregion

        #region MRP 2 Dev

        /// <summary>
        /// This method finds the resource plan production order header (resource plan production 
        /// is a header to line additional data)
        /// </summary>
        /// <param name="resPlanDataTable">The resource plan result set</param>
        /// <param name="prodLineRow"></param>
        /// <returns>The production order header for the child, if no header is found the result value is null</returns>
        protected MRPResourcePlanRow RP_FindProductionOrderHeader(MRPResourcePlanRow prodLineRow, List<MRPResourcePlanRow> resPlanDataTable) {
            // Linear scan that returns the first row of type ProductionOrder sharing the line's
            // DocEntry. Later matches are ignored.
            foreach (MRPResourcePlanRow resPlanRow in resPlanDataTable) {
                if (resPlanRow.MRPResourceType == VVMRPResourceTypeEnum.ProductionOrder)
                    if (resPlanRow.DocEntry == prodLineRow.DocEntry)
                        return resPlanRow;
            }
            return null;
        }

        /// <summary>
        /// resource plan also has a cause a reason may contain advance backward and forward pass
        /// 
        /// </summary>
        /// <param name="resPlanDataTable"></param>
        /// <param name="reqRow"></param>
        /// <returns></returns>
        protected List<MRPResourcePlanRow> RP_FindReasonRows(MRPResourcePlanRow reqRow, List<MRPResourcePlanRow> resPlanDataTable) {
            // Collects every row whose DueDateRefCode equals the given row's Code, in list order.
            // It returns an empty list, never null, when nothing matches.
            List<MRPResourcePlanRow> res = new List<MRPResourcePlanRow>();
            foreach (MRPResourcePlanRow resPlanRow in resPlanDataTable) {
                if (resPlanRow.DueDateRefCode == reqRow.Code)
                    res.Add(resPlanRow);
            }
            return res;
        }

        #endregion
    }
}
