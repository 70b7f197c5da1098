/*
 * Handles drag-and-relate drops for the add-on. OnDragAndRelateEvent checks the drag-and-relate
 * license, sends the event by ID to a handler, and then passes it on to the base class. Each
 * handler takes an item code or production order number from the dropped element, falling back to
 * the application menu form's test value. It looks up the record through the BLL module and checks
 * its role or status. It then opens the matching form or report, or reports a mismatch in the
 * status bar.
 */
using System;
using BxLib;
using BxLibCore;
using BxPPSDataSets;
using BxPPSBOImplementations;
using BxDALInterfaces;
using BxPPSLocalization;
using ValmeTor.BusinessObjectFramework;
using ValmeTor.BusinessServiceFramework;
using ValmeTor.BxPPSForms;
using ValmeTor.BxPPSReports;
using BxPPSBLLModules;
using BxPPSDALModules;
using ValmeTor.ObneTecForms;

namespace ValmeTor
{
	public partial class ValmeTor:BxApplication 
	{
        /// <summary>
        /// Opens the material waiters form only for items whose role is Material; other roles and
        /// unknown codes get a status bar message.
        /// </summary>
        private void OnDragAndRelateProdMaterialRequirement(BxEventData droppedElement)
        {
            String itemCode = this.GetItemCodeFromDAREvent(droppedElement);
            if (itemCode != null)
            {
                BxPPSDataSet.ItemsRow itemRow = this.BLLModulesManager.GetBLLModule().ItemsGetByItemCode(DBConnectionParams, itemCode);
                if (itemRow != null)
                {
                    // Items that exist but are not materials get the message naming the code;
                    // unknown codes get the generic one.
                    if (itemRow.ItemRole == BxPPSDataSet.VVItemRoleEnum.Material)
                    {
                        this.ServiceManager.UIFactory.NewFrm_MaterialWaiters(itemCode);
                    }
                    else
                        ShowBlueText(L.DroppedElementIsNotItemFormat(itemCode));
                }
                else
                    ShowBlueText(L.DroppedElementIsNotInventoryItemCode);
            }
            else
                ShowBlueText(L.DroppedElementIsNotInventoryItemCode);
        }

        /// <summary>
        /// Same checks as the material requirement handler; opens the account visualizer at the
        /// current time for the SBO item code.
        /// </summary>
        private void OnDragAndRelateMaterialAccountGraph(BxEventData droppedElement)
        {
            String itemCode = this.GetItemCodeFromDAREvent(droppedElement);
            if (itemCode != null)
            {
                BxPPSDataSet.ItemsRow itemRow = this.BLLModulesManager.GetBLLModule().ItemsGetByItemCode(DBConnectionParams, itemCode);
                if (itemRow != null)
                {
                    if (itemRow.ItemRole == BxPPSDataSet.VVItemRoleEnum.Material)
                    {
                        this.ServiceManager.UIFactory.NewFrm_MaterialAccountVisualizer(itemRow.ItemCodeSBO, GetDateTimeNow());
                    }
                    else
                        ShowBlueText(L.DroppedElementIsNotItemFormat(itemCode));
                }
                else
                    ShowBlueText(L.DroppedElementIsNotInventoryItemCode);
            }
            else
                ShowBlueText(L.DroppedElementIsNotInventoryItemCode);
        }

        /// <summary>
        /// Grid view of the material account, opened at the current time with false, -1 and null as
        /// the remaining arguments.
        /// </summary>
        private void OnDragAndRelateMaterialAccountGrid(BxEventData droppedElement)
        {
            String itemCode = this.GetItemCodeFromDAREvent(droppedElement);
            if (itemCode != null)
            {
                BxPPSDataSet.ItemsRow itemRow = this.BLLModulesManager.GetBLLModule().ItemsGetByItemCode(DBConnectionParams, itemCode);
                if (itemRow != null)
                {
                    if (itemRow.ItemRole == BxPPSDataSet.VVItemRoleEnum.Material)
                    {
                        this.ServiceManager.UIFactory.NewFrm_MaterialAccount(itemRow.ItemCodeSBO, GetDateTimeNow(), false, -1, null);
                    }
                    else
                        ShowBlueText(L.DroppedElementIsNotItemFormat(itemCode));

                }
                else
                    ShowBlueText(L.DroppedElementIsNotInventoryItemCode);
            }
            else
                ShowBlueText(L.DroppedElementIsNotInventoryItemCode);
        }

        /// <summary>
        /// Accepts only released or closed orders, and both the due date and the begin date must be
        /// filled, because only allocated orders can be shown. An empty number returns without any
        /// message.
        /// </summary>
        private void OnDragAndRelateOperationSequenceDiagram(BxEventData droppedElement)
        {
            int productionOrderDocNum = this.GetProdOrderDocNumFromDAREvent(droppedElement);
            if (!BxCoreUtility.IsEmpty(productionOrderDocNum))
            {
                BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow productionOrderRow = this.BLLModulesManager.GetBLLModule().ProdOrderGetByDocNum(DBConnectionParams, productionOrderDocNum);
                if (productionOrderRow != null)
                {
                    if (productionOrderRow.ProductionOrderStatusSBO == BxPPSDataSet.VVProductionOrderStatusEnum.Released || productionOrderRow.ProductionOrderStatusSBO == BxPPSDataSet.VVProductionOrderStatusEnum.Closed)
                    {
                        if (BxCoreUtility.IsNullDate(productionOrderRow.DueDateSBO) || BxCoreUtility.IsNullDate(productionOrderRow.BeginDate))
                        {
                            ShowBlueText(L.CanOnlyVisualizeAllocatedProductionOrdersDueDateBeginDateMustBeFilled);
                        }
                        else
                        {
                            this.ServiceManager.UIFactory.NewFrm_SequenceDiagram(productionOrderRow.AbsoluteEntrySBO);
                        }
                    }
                    else
                    {
                        ShowBlueText(L.ThisFunctionIsApplicableOnlyForReleasedProductionOrders);
                    }
                }
                else
                {
                    ShowBlueText(L.DroppedElementIsNotProductionOrderDocumentNumber);
                }
            }
        }

        /// <summary>
        /// Runs the job requirements report for one released order by setting every from/to range
        /// to that order's number and entry.
        /// </summary>
        private void OnDragAndRelateJobRequirementsReport(BxEventData droppedElement)
        {
            int productionOrderDocNum = this.GetProdOrderDocNumFromDAREvent(droppedElement);
            if (!BxCoreUtility.IsEmpty(productionOrderDocNum))
            {
                BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow productionOrderRow = this.BLLModulesManager.GetBLLModule().ProdOrderGetByDocNum(DBConnectionParams, productionOrderDocNum);
                if (productionOrderRow != null)
                {
                    if (productionOrderRow.ProductionOrderStatusSBO == BxPPSDataSet.VVProductionOrderStatusEnum.Released)
                    {
                        BxPPSDataSet.QueryParameters parameters = new BxPPSDataSet.QueryParameters();
                        // From and To are set to the same values, so the report covers exactly
                        // this order.
                        parameters.ProductionOrderDocNumFrom = parameters.ProductionOrderDocNumTo = productionOrderRow.DocumentNumberSBO;
                        parameters.ProductionOrderDocEntryTo = parameters.ProductionOrderDocEntryFrom = productionOrderRow.AbsoluteEntrySBO;

                        this.ServiceManager.ReportFactory.NewRpt_JobRequirements(parameters).ShowDialogAndPrint();
                    }
                    else
                    {
                        ShowBlueText(L.JobRequirementsReportOnlyWorksInOkModeAndForReleasedProductionOrders);
                    }
                }
                else
                {
                    ShowBlueText(L.DroppedElementIsNotProductionOrderDocumentNumber);
                }
            }
        }

        private void OnDragAndRelateAllocationStatus(BxEventData droppedElement)
        {
            int productionOrderDocNum = this.GetProdOrderDocNumFromDAREvent(droppedElement);
            if (!BxCoreUtility.IsEmpty(productionOrderDocNum))
            {
                BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow productionOrderRow = this.BLLModulesManager.GetBLLModule().ProdOrderGetByDocNum(DBConnectionParams, productionOrderDocNum);
                if (productionOrderRow != null)
                {
                    if (productionOrderRow.ProductionOrderStatusSBO == BxPPSDataSet.VVProductionOrderStatusEnum.Released ||
                        productionOrderRow.ProductionOrderStatusSBO == BxPPSDataSet.VVProductionOrderStatusEnum.Planned)
                    {
                        string txt = "";
                        BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectList prodOrderOperations =
                            this.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationsQueryForDocEntry(DBConnectionParams, productionOrderRow.AbsoluteEntrySBO);

                        if (prodOrderOperations != null && prodOrderOperations.Count > 0)
                        {
                            foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow operationRow in prodOrderOperations)
                            {
                                if (!BxCoreUtility.IsEmpty(operationRow.Message))
                                {
                                    // The visual line number comes from a separate BLL lookup for
                                    // each operation that has a message.
                                    int visualOrder = BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetVisualLineNumberByObjEntry(DBConnectionParams, operationRow.Code);
                                    txt += L.RowFormat(String.Join("", new string[] { visualOrder.ToString(), operationRow.Message, "\n" }));
                                }
                            }
                        }
                        if (BxCoreUtility.IsEmpty(txt))
                        {
                            MessageBox(L.NoAllocationErrorsInProductionOrder);
                            return;
                        }
                        else
                        {
                            txt = L.AllocationErrorList + "\n" + txt;
                            MessageBox(txt);
                        }
                    }
                    else
                    {
                        // Other statuses, and missing orders below, show the not-an-inventory-item
                        // text.
                        ShowBlueText(L.DroppedElementIsNotInventoryItemCode);
                    }
                }
                else
                {
                    ShowBlueText(L.DroppedElementIsNotInventoryItemCode);
                }
            }
        }

        /// <summary>
        /// Opens the BoM tree view for an item that has a product tree. It passes false here; the
        /// variant titled without operations passes true.
        /// </summary>
        private void OnDragAndRelateBoMTree(BxEventData droppedElement)
        {
            String itemCode = this.GetItemCodeFromDAREvent(droppedElement);
            if (itemCode != null)
            {
                BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreesObjectRow productTreeRow = this.BLLModulesManager.GetBLLModule().ProductTreeGetByProductCode(DBConnectionParams, itemCode);
                if (productTreeRow != null)
                {
                    new TxUserControlForm<UC_BoMTreeView>(this, BxFormBorderStyle.None, "BXPBOMTVEx", BxPPSLocalization.L.BOMTreeView, 500, 750, new object[] { itemCode, false });
                }
                else
                    ShowBlueText(L.DroppedItemHasNoBoMFormat(itemCode));
            }
            else
                ShowBlueText(L.DroppedElementIsNotInventoryItemCode);
        }

        private void OnDragAndRelateBoMTreeWithoutOperations(BxEventData droppedElement)
        {
            String itemCode = this.GetItemCodeFromDAREvent(droppedElement);
            if (itemCode != null)
            {
                BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreesObjectRow productTreeRow = this.BLLModulesManager.GetBLLModule().ProductTreeGetByProductCode(DBConnectionParams, itemCode);
                if (productTreeRow != null)
                {
                    new TxUserControlForm<UC_BoMTreeView>(this, BxFormBorderStyle.None, "BXPBOMTVEx", BxPPSLocalization.L.BoMTreeWOOperations, 500, 750, new object[] { itemCode, true });
                }
                else
                    ShowBlueText(L.DroppedItemHasNoBoMFormat(itemCode));
            }
            else
                ShowBlueText(L.DroppedElementIsNotInventoryItemCode);
        }

        /// <summary>
        /// Opens the usage view only when at least one product tree line uses the item.
        /// </summary>
        private void OnDragAndRelateBoMUsage(BxEventData droppedElement)
        {
            String itemCode = this.GetItemCodeFromDAREvent(droppedElement);
            if (itemCode != null)
            {
                BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTrees_LinesObjectList productTreeLineRows = this.BLLModulesManager.GetMasterDataBLLModule().ProductTreesLinesQueryByItemCode(DBConnectionParams, itemCode);
                bool b = productTreeLineRows != null && productTreeLineRows.Count > 0;
                if (b)
                {
                    new TxUserControlForm<UC_BoMUsage>(this, BxFormBorderStyle.None, "BXPBOMUEx", BxPPSLocalization.L.BOMUsage, 640, 750, itemCode);
                }
                else
                    ShowBlueText(L.DroppedItemIsNotUsedInAnyBoMFormat(itemCode));
            }
            else
                ShowBlueText(L.DroppedElementIsNotInventoryItemCode);
        }

        /// <summary>
        /// Accepts the dropped value when the alias is the item code column. It also accepts it
        /// when the table is ProductTrees or its lines and the alias is the tree code column
        /// without its U_ prefix. Since &amp;&amp; binds tighter than ||, the table test applies
        /// only to the second case. Exceptions and all other drops fall back to the menu form's
        /// test data source value, which may be null.
        /// </summary>
        protected string GetItemCodeFromDAREvent(BxEventData droppedElement)
        {
            try
            {
                if (droppedElement.DataSourceAlias == BxCoreUtility.DBColumnName(BxPPSDataSet.Me.Items.ItemCodeSBOColumn)
                    || (droppedElement.TableName == BxCoreUtility.TableName(BxPPSDataSet.Me.ProductTrees) ||
                        droppedElement.TableName == BxCoreUtility.TableName(BxPPSDataSet.Me.ProductTrees_Lines)) &&
                      droppedElement.DataSourceAlias == BxCoreUtility.ColumnNameWithoutU_Prefix(BxPPSDataSet.Me.ProductTrees.CodeColumn))
                {
                    return droppedElement.Value;
                }
            }
            catch (Exception)
            {
            }

            return ((BxFormUI)AppMenuForm).GetTestDataSourceValue();
        }

        /// <summary>
        /// A drop from a grid column holding the document number is parsed directly. Otherwise the
        /// menu form's test value is parsed, and null or non-numeric text gives 0, which callers
        /// then test as empty.
        /// </summary>
        protected int GetProdOrderDocNumFromDAREvent(BxEventData droppedElement)
        {
            if (droppedElement.DataSourceAlias == BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders.DocumentNumberSBOColumn))
            {
                return BxCoreUtility.IntParse(droppedElement.Value); // drop from grid
            }
            else
            {
                String prodOrderDocNum = ((BxFormUI)AppMenuForm).GetTestDataSourceValue();
                if (prodOrderDocNum == null) return 0;
                int i;
                if (Int32.TryParse(prodOrderDocNum, out i))
                    return i;
                return 0;
            }
        }

        /// <summary>
        /// Echoes the event when system information is shown. If the drag-and-relate menu is not
        /// licensed, it stops without calling the base handler. Otherwise it dispatches; unknown
        /// IDs reach only the base handler.
        /// </summary>
        public override void OnDragAndRelateEvent(String darID, BxEventData droppedElement)
        {
            if (IsSystemInformationMenuChecked)
            {
                ShowGreenText(TxLocalization.F.DragRelateEventForDARIDWithDroppedElementFormat(darID, droppedElement));
            }

            if (!CheckLicensedMenuAndIfNotError("BXPPSSDNR")) return;

            switch (darID)
            {
                case "PPSBoMTree":
                    OnDragAndRelateBoMTree(droppedElement);
                    break;

                case "PPSBoMTWOO":
                    OnDragAndRelateBoMTreeWithoutOperations(droppedElement);
                    break;

                case "PPSBoMUsage":
                    OnDragAndRelateBoMUsage(droppedElement);
                    break;

                case "PPSMaW":
                    OnDragAndRelateProdMaterialRequirement(droppedElement);
                    break;

                case "PPSMatH":
                    OnDragAndRelateMaterialAccountGraph(droppedElement);
                    break;

                case "PPSMatG":
                    OnDragAndRelateMaterialAccountGrid(droppedElement);
                    break;

                case "PPSSeqD":
                    OnDragAndRelateOperationSequenceDiagram(droppedElement);
                    break;

                case "PPSJobR":
                    OnDragAndRelateJobRequirementsReport(droppedElement);
                    break;

                case "PPSAllS":
                    OnDragAndRelateAllocationStatus(droppedElement);
                    break;

            }

            // Runs after any add-on handler, including after one that only showed a status
            // message.
            base.OnDragAndRelateEvent(darID, droppedElement);
        }
	
	}
}
