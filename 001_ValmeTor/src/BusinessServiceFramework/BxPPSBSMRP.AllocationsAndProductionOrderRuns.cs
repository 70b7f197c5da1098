/*
 * Removes a production order's resource allocations from the database and releases the capacity
 * segments they held, writes MRP results back onto production order lines, attaches operation data
 * to order lines, and starts MRP runs for a single order. DoDeleteAllocations and
 * FreeAllocationsForOperation follow the same pattern. They work out the date window the
 * allocations span, load every allocation and capacity in that window into an MRPDataHolder, then
 * free and delete inside one ADO.NET transaction that is rolled back and rethrown on failure.
 * FreeAllocationsForAllocationsInTX does the freeing for a batch of allocations and the capacity
 * segment manager of their resource type. It releases their segments, writes the manager's changes
 * and deletes the rows through the caller's transaction. The single-order MRP overloads add
 * defaults and finally hand a one-element list to RunMRPForProductionOrderList.
 */
using System;
using System.Collections.Generic;

using SAPbouiCOM;
using SAPbobsCOM;

using BxLibCore;
using static BxPPSDataSets.BxPPSDataSet;
using BxPPSDataSets.DataObjects;
using BxDALInterfaces;
using BxPPSBLLModules;
using BxPPSLocalization;
using BxPPS_BLL;
using BxPPSDALModules;
using BxPPS_DAL;
using static BxPPSDataSets.DataObjects.BxPPSDataObjectSet;
using BxPPSDataSets;

using ValmeTor.BusinessServiceFramework.MRP;

namespace ValmeTor.BusinessServiceFramework
{
    public partial class BxPPSBSMRP : BxPPSService, IMRPItemDBCache
    {
        #region Own Methods
        #region Deleting Allocations - DoDeleteAllocationsNew
        /// <summary>
        /// Deletes the given order's allocations and releases the capacity they held. The public
        /// callers below load operation data onto the order's lines before calling this. A failure,
        /// including one that rolled back the inner transaction, surfaces as an exception with the
        /// message "Could not delete allocations" that wraps the cause.
        /// </summary>
        public void DoDeleteAllocations(ProductionOrdersObjectRow prodOrder)
        {
            try
            {
                MRPDataHolder dholder = new MRPDataHolder(App);

                // Both lists are filled by the next call from the order's lines; only fixRes is
                // passed on to LoadAllAllocationsAndCapacities.
                SortedList<string, string> fixRes = new SortedList<string, string>();
                SortedList<string, bool> fixEmpl = new SortedList<string, bool>();

                CollectFeaturesAndFixResourcesFromProdOrder(prodOrder, ref fixRes, ref fixEmpl);

                // The order's first and last allocation dates bound the window that is loaded into
                // the holder below.
                DateTime beginDate = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ProdOrderGetFirstAllocationDate(App.DBConnectionParams, prodOrder.DocumentNumberSBO);
                DateTime endDate = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ProdOrderGetLastAllocationDate(App.DBConnectionParams, prodOrder.DocumentNumberSBO);

                // for some reason POs do not have any allocations
                if (BxCoreUtility.IsNullDate(beginDate) || BxCoreUtility.IsNullDate(endDate)) return;

                // Fills dholder with the allocations and capacities of the window; its capacity
                // segment managers are what the free step then edits.
                ResourceAllocator.LoadAllAllocationsAndCapacities(App, fixRes, 
                    beginDate, endDate, dholder, null);

                // Either all of the order's allocations are freed and deleted, or on an exception
                // the transaction is rolled back and the error rethrown with the same message and
                // the original as inner exception.
                using (BxIADONETTransaction tx = App.BLLModulesManager.GetBLLModule().StartADONETTransaction())
                {
                    try
                    {
                        FreeAllocationsForAllResourcesForProdOrderInTX(dholder, tx, prodOrder);
                        tx.Commit();
                    }
                    catch (Exception ex)
                    {
                        tx.Rollback();
                        throw new Exception(ex.Message, ex);
                    }
                }
                
            }//try
            catch (Exception e)
            {
                throw new Exception("Could not delete allocations", e);
            }
        }//DoDeleteAllocationsNew

        /// <summary>
        /// Returns false without changes unless the order's status is planned; otherwise deletes
        /// its allocations and returns true. Throws when no order exists for the doc entry.
        /// </summary>
        public bool ProductionOrderReleasedToPlannedByDocEntry(int prodOrderDocEntry)
        {
            ProductionOrdersObjectRow prodOrder = App.BLLModulesManager.GetProdOrderBLLModule().
                                    ProdOrderGetByDocEntryWithProdOrderLine(App.DBConnectionParams, prodOrderDocEntry);
            if (prodOrder == null)
                throw new Exception(BxPPSLocalization.L.CannotFindProductionOrderForDocEntryFormat(prodOrderDocEntry));
            
            // Operations are attached before the status check, so the lines handed to
            // DoDeleteAllocations already carry their operation rows.
            LoadOperationData(prodOrder.ProductionOrders_Lines, App.DBConnectionParams);

            if (prodOrder.ProductionOrderStatusSBO != VVProductionOrderStatusEnum.pPlanned)
                return false;

            DoDeleteAllocations(prodOrder);
            
            return true;
        }//ProductionOrderReleasedToPlannedByDocEntry

        /// <summary>
        /// Deletes the order's allocations without looking at its status; throws when the doc entry
        /// matches no order.
        /// </summary>
        public void RemoveAllocationsForReleasedProductionOrder(int prodOrderDocEntry)
        {
            ProductionOrdersObjectRow prodOrder = App.BLLModulesManager.GetProdOrderBLLModule().
                                    ProdOrderGetByDocEntryWithProdOrderLine(App.DBConnectionParams, prodOrderDocEntry);
            if (prodOrder == null)
                throw new Exception(BxPPSLocalization.L.CannotFindProductionOrderForDocEntryFormat(prodOrderDocEntry));

            LoadOperationData(prodOrder.ProductionOrders_Lines, App.DBConnectionParams);
            
            DoDeleteAllocations(prodOrder);
        }//ProductionOrderPlannedToReleased

        /// <summary>
        /// Returns true only when the order is closed or cancelled and still has open allocations,
        /// which are then deleted; every other case returns false and changes nothing.
        /// </summary>
        public bool CloseOrCancelProductionOrderByDocEntry(int prodOrderDocEntry)
        {
            ProductionOrdersObjectRow prodOrder = App.BLLModulesManager.GetProdOrderBLLModule().
                                    ProdOrderGetByDocEntryWithProdOrderLine(App.DBConnectionParams, prodOrderDocEntry);
            if (prodOrder == null)
                throw new Exception(BxPPSLocalization.L.CannotFindProductionOrderForDocEntryFormat(prodOrderDocEntry));

            LoadOperationData(prodOrder.ProductionOrders_Lines, App.DBConnectionParams);
            
            if (prodOrder.ProductionOrderStatusSBO != VVProductionOrderStatusEnum.pCancelled &&
                    prodOrder.ProductionOrderStatusSBO != VVProductionOrderStatusEnum.pClosed)
                return false;

            // Open allocations are looked up by AbsoluteEntrySBO; a null or empty result means
            // there is nothing left to free, so DoDeleteAllocations is not called.
            ResourceAllocationDataTable allocTable = App.BLLModulesManager.
                GetManufacturingResourceManagementBLLModule().ResourceAllocationGetOpenByProdOrderDocEntry(
                                                    App.DBConnectionParams, prodOrder.AbsoluteEntrySBO);

            if (allocTable == null || allocTable.Count == 0)
            {
                return false;
            }

            DoDeleteAllocations(prodOrder);
           
            return true;
        }//CloseOpenProductionOrderByDocEntry

        /// <summary>
        /// Queues a row for deletion by copying it with ImportRow into the batch table; the row
        /// stays in its own table.
        /// </summary>
        protected void FreeAllocations_DeleteAllocation(ResourceAllocationRow alloc, ResourceAllocationDataTable allocationsToDelete)
        {
            allocationsToDelete.ImportRow(alloc);
        }//FreeAllocations_DeleteAllocation

        /// <summary>
        /// Sets Duration to the seconds between the joined start and end stamps; 08:00 to 09:30 on
        /// the same day gives 5400.
        /// </summary>
        protected void FreeAllocations_Recalculate(ResourceAllocationRow alloc)
        {
            alloc.Duration = BxCoreUtility.DoubleToDecimal(
                (BxCoreUtility.JoinDateTimeComposite(alloc.DateTo, alloc.TimeTo) -
                        BxCoreUtility.JoinDateTimeComposite(alloc.DateFrom, alloc.TimeFrom)).TotalSeconds);
        }

        /// <summary>
        /// In progress means the start is at or before now and the end is strictly after now; an
        /// allocation from 08:00 to 10:00 is in progress at 09:00, but at 10:00 it counts as past.
        /// </summary>
        protected bool IsAllocationInProgress(ResourceAllocationRow alloc, DateTime currentDateTime)
        {
            return BxCoreUtility.JoinDateTimeComposite(alloc.DateFrom, alloc.TimeFrom) <= currentDateTime &&
                    BxCoreUtility.JoinDateTimeComposite(alloc.DateTo, alloc.TimeTo) > currentDateTime;
        }//IsAllocationInProgress

        /// <summary>
        /// Past means the end is at or before now, so an allocation ending exactly now is past
        /// rather than in progress.
        /// </summary>
        protected bool IsAllocationInPast(ResourceAllocationRow alloc, DateTime currentDateTime)
        {
            return BxCoreUtility.JoinDateTimeComposite(alloc.DateTo, alloc.TimeTo) <= currentDateTime;
        }//IsAllocationInPast

        /// <summary>
        /// Future means the start is strictly after now; one that starts exactly now is in
        /// progress.
        /// </summary>
        protected bool IsAllocationInFuture(ResourceAllocationRow alloc, DateTime currentDateTime)
        {
            return BxCoreUtility.JoinDateTimeComposite(alloc.DateFrom, alloc.TimeFrom) > currentDateTime;
        }//IsAllocationInFuture

        /// <summary>
        /// Frees the order's allocations of one resource type, reading them through the given
        /// transaction. An empty result skips the free step, so the manager writes nothing.
        /// </summary>
        private void FreeAllocationsForProdOrderInTX(ProductionOrdersObjectRow prodOrder, 
            ResourceCapacitySegmentManagerBase rmanager, VVOperationResourceTypeEnum resourceType, BxIADONETTransaction tx)
        {
            ResourceAllocationDataTable allocTable = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().
                ResourceAllocationGetByProdOrderDocEntryInsideTransaction(prodOrder.AbsoluteEntrySBO, resourceType, tx);

            if (allocTable.Count != 0)
            {
                FreeAllocationsForAllocationsInTX(allocTable, rmanager, tx);
            }
        }//FreeAllocationsForProdOrderInTX

        /// <summary>
        /// Frees and deletes every allocation of one operation. The order is loaded first, and its
        /// lines are attached from a separate query so that
        /// CollectFeaturesAndFixResourcesFromProdOrder can read them. Returns before any load or
        /// transaction when the operation has no allocations.
        /// </summary>
        public void FreeAllocationsForOperation(ProductionOrderOperationObjectRow operationRow)
        {
            ProductionOrdersObjectRow prodOrder = App.BLLModulesManager.GetProdOrderBLLModule().
                ProdOrderGetByDocEntry(App.DBConnectionParams, operationRow.ProductionOrderDocEntry);

            ProductionOrders_LinesObjectList lines = App.BLLModulesManager.GetProdOrderBLLModule().
                ProdOrderLinesQueryByDocEntry(App.DBConnectionParams, operationRow.ProductionOrderDocEntry);
            // The order's line list is replaced by a new list holding the queried lines.
            prodOrder.ProductionOrders_Lines = new List<ProductionOrders_LinesObjectRow>();
            foreach (ProductionOrders_LinesObjectRow objrow in lines)
            {
                prodOrder.ProductionOrders_Lines.Add(objrow);
            }

            MRPDataHolder dholder = new MRPDataHolder(App);

            SortedList<string, string> fixRes = new SortedList<string, string>();
            SortedList<string, bool> fixEmpl = new SortedList<string, bool>();

            CollectFeaturesAndFixResourcesFromProdOrder(prodOrder, ref fixRes, ref fixEmpl);

            // The window starts inverted (MaxValue, MinValue) so that the first allocation sets
            // both ends. Only DateFrom and DateTo are compared, not the time fields. Allocations
            // on days 3–4 and days 2–3 of a month give a window from day 2 to day 4.
            DateTime beginDate = DateTime.MaxValue;
            DateTime endDate = DateTime.MinValue;
            ResourceAllocationDataTable allocTable;
            allocTable = App.BLLModulesManager.GetBLLModule().ResourceAllocationsQueryByOperationID(App.DBConnectionParams, operationRow.Code);
            
            if (allocTable.Count == 0) return;

            // Distinct resource types in the order they first appear; each one gets its own pass
            // below, so every batch goes to the segment manager for its type.
            List<VVOperationResourceTypeEnum>allocResourceTypes = new List<VVOperationResourceTypeEnum>();

            foreach (ResourceAllocationRow allocTableRow in allocTable)
            {
                if (!allocResourceTypes.Contains(allocTableRow.ResourceType))
                    allocResourceTypes.Add(allocTableRow.ResourceType);

                if (allocTableRow.DateFrom < beginDate) beginDate = allocTableRow.DateFrom;
                if (allocTableRow.DateTo > endDate) endDate = allocTableRow.DateTo;
            }

            ResourceAllocator.LoadAllAllocationsAndCapacities(App, fixRes,
                beginDate, endDate, dholder, null);

            using (BxIADONETTransaction tx = App.BLLModulesManager.GetBLLModule().StartADONETTransaction())
            {
                try
                {
                    foreach (VVOperationResourceTypeEnum resType in allocResourceTypes)
                    {
                        // A new table holding copies of only this type's rows, so each manager
                        // sees just its own allocations.
                        ResourceAllocationDataTable typeAllocTable = BxPPSDataSet.Me.NewResourceAllocationDataTable();
                        foreach (ResourceAllocationRow typeAlloc in allocTable)
                        {
                            if (typeAlloc.ResourceType == resType)
                                typeAllocTable.ImportRow(typeAlloc);
                        }

                        // The holder keeps one segment manager per resource type. A type outside
                        // the four listed throws, which rolls back the types already freed in
                        // earlier passes of the loop.
                        switch (resType)
                        {
                            case VVOperationResourceTypeEnum.rMachine:
                                FreeAllocationsForAllocationsInTX(typeAllocTable, dholder.CapSegManager, tx);
                                break;
                            case VVOperationResourceTypeEnum.rEmployee:
                                FreeAllocationsForAllocationsInTX(typeAllocTable, dholder.CapSegManagerEmployee, tx);
                                break;
                            case VVOperationResourceTypeEnum.rTool:
                                FreeAllocationsForAllocationsInTX(typeAllocTable, dholder.CapSegManagerTool, tx);
                                break;
                            case VVOperationResourceTypeEnum.rConstraint:
                                FreeAllocationsForAllocationsInTX(typeAllocTable, dholder.CapSegManagerConstraint, tx);
                                break;
                            default:
                                throw new Exception(BxPPSLocalization.C.
                                                    ExceptionUnhandledResourceType(resType.ToString()));
                        }//switch
                    }
                    
                    tx.Commit();
                }
                catch (Exception ex)
                {
                    tx.Rollback();
                    throw new Exception(ex.Message, ex);
                }
            }
        }//FreeAllocationsForOperation

        /// <summary>
        /// Same free-and-delete as the InTX variant, but in its own transaction: committed on
        /// success, rolled back and rethrown with the same message on failure.
        /// </summary>
        protected void FreeAllocationsForAllocations(ResourceAllocationDataTable allocations, 
            ResourceCapacitySegmentManagerBase rmanager)
        {
            using (BxIADONETTransaction tx = App.BLLModulesManager.GetBLLModule().StartADONETTransaction())
            {
                try
                {
                    FreeAllocationsForAllocationsInTX(allocations, rmanager, tx);
                    tx.Commit();
                } 
                catch (Exception ex)
                {
                    tx.Rollback();
                    throw new Exception(ex.Message, ex);
                }
            }
        }//FreeAllocationsInDB

        /// <summary>
        /// Shared free step: for each allocation, releases its capacity segments in rmanager, then
        /// writes the manager's changes and deletes the allocation rows, all through tx; the caller
        /// commits or rolls back. Throws at once when no manager is given.
        /// </summary>
        private void FreeAllocationsForAllocationsInTX(ResourceAllocationDataTable allocations,
            ResourceCapacitySegmentManagerBase rmanager, BxIADONETTransaction tx)
        {
            if (rmanager == null) 
                throw new Exception(BxPPSLocalization.L.FreeSegmentManagerParameterMustNotBeNull);

            // The data layer's list of allocations that are unavailable for this batch; it is
            // passed unchanged to every FreeCapacitySegmentsForAllocation call.
            ResourceAllocationDataTable preserveAllocations = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().
                                ResourceAllocationsQueryUnavailableForAllocationsInTX(allocations, tx);
            ResourceAllocationDataTable openAndDeleteAllocations = BxPPSDataSet.Me.NewResourceAllocationDataTable();

            // Read once, so every allocation in the loop is classified against the same moment.
            DateTime timenow = App.GetDateTimeNow();

            foreach (ResourceAllocationRow alloc in allocations)
            {
                // When the start is not after the end, an allocation matches exactly one of in
                // progress, past or future. Every branch queues the row for deletion and frees its
                // segments, so the timing does not change the result here.
                if (IsAllocationInProgress(alloc, timenow))
                {
                    FreeAllocations_DeleteAllocation(alloc, openAndDeleteAllocations);
                    rmanager.FreeCapacitySegmentsForAllocation(alloc, preserveAllocations);
                }
                else
                {
                    if (IsAllocationInPast(alloc, timenow))
                    {
                        FreeAllocations_DeleteAllocation(alloc, openAndDeleteAllocations);
                        rmanager.FreeCapacitySegmentsForAllocation(alloc, preserveAllocations);
                    }
                    if (IsAllocationInFuture(alloc, timenow))
                    {
                        FreeAllocations_DeleteAllocation(alloc, openAndDeleteAllocations);
                        rmanager.FreeCapacitySegmentsForAllocation(alloc, preserveAllocations);
                    }
                }
            }//foreach

            // Segment changes are written before the rows are deleted, both through tx, so a
            // rollback undoes both together.
            rmanager.CommitChangesIntoDatabase(tx);
            // delete allocations no longer being used
            App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().
                    ResourceAllocationUpdateAndDeleteInTX(null, openAndDeleteAllocations, tx);

        }//FreeAllocationsForAllocationsInTX
        #endregion

        #region Saving Changes into DB
        /// <summary>
        /// Writes MRP results for one order back onto its lines in a single transaction with
        /// auditing turned off. Nothing is saved when the holder has no plan tree for the order's
        /// AbsoluteEntrySBO.
        /// </summary>
        protected void SaveProductionOrderLineDataFromMRP(ProductionOrdersObjectRow prodOrder, 
                                    MRPDataHolder dholder)
        {
            int absentry = prodOrder.AbsoluteEntrySBO;
            AllocationStrategyTypeEnum allocType = ConvertAllocationStrategyToEnum(prodOrder.AllocationStrategy);

            ProdOrderRPTreeNode prodOrderRootNode = dholder.GetProdOrderRPTree(prodOrder.AbsoluteEntrySBO);
            if (prodOrderRootNode == null) return;

            //resolve "too long operation messages" that might have occurred
            foreach (ProdOrderRPTreeNode node in prodOrderRootNode.AllNodesInPOReverse)
            {
                // Dummy nodes and nodes without an operation are skipped. A longer message is cut
                // to the column length minus four and ends with "..". With a 100-character column,
                // a 150-character message becomes 96 characters plus "..", 98 in all.
                if (!node.IsDummy && node.POPosition.ProductionOrdersOperation != null && 
                        node.POPosition.ProductionOrdersOperation.Message != null &&
                        node.POPosition.ProductionOrdersOperation.Message.Length > 
                            BxPPSDataSet.Me.ProductionOrderOperation.MessageColumn.GetDataColumnMaxLength())
                    node.POPosition.ProductionOrdersOperation.Message = 
                        node.POPosition.ProductionOrdersOperation.Message.Substring(0,
                            BxPPSDataSet.Me.ProductionOrderOperation.MessageColumn.GetDataColumnMaxLength() - 4) + "..";
            }

            // The transaction is opened on this DAL module; both are disposed when the block ends,
            // after commit or rollback.
            using (BxPPSDALModule dal = BxPPS_DALModulesManager.Get(App.DBConnectionParams).GetDALModule())
            {
                // save one whole production order into database (in one transaction)
                using (BxIADONETTransaction tx = App.BLLModulesManager.GetBLLModule().StartADONETTransaction(dal, App.DBConnectionParams))
                {
                    try
                    {
                        // Auditing is switched off for this transaction before any write.
                        tx.AuditDisable();

                        // copy plans for documents from old style list for now
                        foreach (SResPlan rp in dholder.ResourcePlanArray.FullList.Values)
                        {
                            // Only plans for this order's doc entry and of the capacity
                            // requirements type are used. DocLine is treated as a one-based
                            // position, so DocLine 1 fills the first entry of
                            // ProductionOrders_Lines.
                            if (rp.DocEntry == absentry && rp.MRPResourceType == VVMRPResourceTypeEnum.rCapacityRequirements)
                            {
                                FillProdOrderPositionFromResPlan(prodOrder.ProductionOrders_Lines[rp.DocLine - 1], rp, allocType, tx);
                            }
                        }

                        // The second pass walks the plan tree in its reverse order and fills each
                        // position that has a plan attached. Both passes share tx, so a failure in
                        // either discards every change.
                        foreach (ProdOrderRPTreeNode node in prodOrderRootNode.AllNodesInPOReverse)
                        {
                            if (node.ResPlan != null)
                                FillProdOrderPositionFromResPlan(node.POPosition, node.ResPlan, allocType, tx);
                        }

                        tx.Commit();
                    }
                    catch (Exception ex)
                    {
                        tx.Rollback();
                        throw new Exception(ex.Message, ex);
                    }
                }//using (transaction)
            }//using (DALModule)
        }//SaveProductionOrderFromMRP
        #endregion Saving Changes into DB
        
        #region Load Operation Data

        /// <summary>
        /// Sorts the lines in place by VisualOrderSBO, then attaches each operation line's
        /// operation from the database in one read-only transaction. Null or empty input does
        /// nothing. VisualOrderSBO values must be non-negative to index the array. When two lines
        /// share a value, only the later one in the input stays in the list.
        /// </summary>
        public static void LoadOperationData(List<ProductionOrders_LinesObjectRow> lines, BxDBConnectionParams session)
        {
            if (lines == null || lines.Count == 0)
                return;

            // find the size of the new array - the maximum value of VisualOrderSBO and +1
            int maxvo = -1;
            foreach (ProductionOrders_LinesObjectRow line in lines)
                if (line.VisualOrderSBO > maxvo) maxvo = line.VisualOrderSBO;

            // The array is indexed by VisualOrderSBO, so gaps stay null and are skipped below; the
            // values 2, 0 and 5 give six slots and the order 0, 2, 5.
            ProductionOrders_LinesObjectRow[] tempLines = new ProductionOrders_LinesObjectRow[maxvo + 1];
            foreach (ProductionOrders_LinesObjectRow line in lines)
            {
                tempLines[line.VisualOrderSBO] = line;
            }

            // The same list object is refilled, so the caller's list reflects the new order.
            lines.Clear();

            for (uint i = 0; i < (uint)maxvo + 1; i++)
            {
                if (tempLines[i] != null)
                    lines.Add(tempLines[i]);
            }

            using (BxPPSDALModule dal = BxPPS_DALModulesManager.Get(session).GetDALModule())
            {
                // A read-only transaction; a failure while loading any line rolls it back and
                // rethrows with the same message.
                using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(session).GetBLLModule().StartADONETReadOnlyTransaction(dal, session))
                {
                    try
                    {
                        foreach (ProductionOrders_LinesObjectRow line in lines)
                            LoadOperationData(line, dal, tx);

                        tx.Commit();
                    }
                    catch (Exception ex)
                    {
                        tx.Rollback();
                        throw new Exception(ex.Message, ex);
                    }
                }//using
            }//using
        }

        /// <summary>
        /// Attaches operations to operation lines from tables already held in memory, instead of
        /// reading them from the database. Requirement and supplier rows are filtered by operation
        /// code and added as they are. Suppliers get their name from the first business partner
        /// with the same card code. Throws when an operation line has an empty BxID or when no row
        /// in operationTable has that code.
        /// </summary>
        public static void LoadOperationDataForListOfPOLines(
            ProductionOrderOperationObjectList operationTable, 
            ProductionOrderOperationResourceRequirementsObjectList resourceRequirementsTable,
            ProductionOrderOperationSuppliersObjectList suppliersTable,
            BusinessPartnersDataTable businessPartnerTable,
            List<ProductionOrders_LinesObjectRow> lines,
            BxDBConnectionParams session)
        {
            foreach (ProductionOrders_LinesObjectRow line in lines)
            {
                if (line.RowType == VVBOMRowTypeEnum.rtOperation)
                {
                    if (!BxCoreUtility.IsEmpty(line.BxID))
                    {
                        foreach (ProductionOrderOperationObjectRow poo in operationTable)
                        {
                            if (poo.Code == line.BxID)
                            {
                                ProductionOrderOperationObjectRow newRow = new ProductionOrderOperationObjectRow();
                                // The line's operation is a new object loaded from a temporary
                                // data row filled from the matching row, not the row object from
                                // operationTable; the temporary row is deleted afterwards.
                                ProductionOrderOperationRow tempRow = 
                                    BxPPSDataSet.Me.NewProductionOrderOperationDataTable().NewProductionOrderOperationRow();
                                poo.SaveToDataRowWithAllProperties(tempRow);
                                newRow.LoadFromDataRowWithAllProperties(tempRow);
                                tempRow.Delete();
                                tempRow = null;

                                line.ProductionOrdersOperation = newRow;
                                break;
                            }
                        }//search in the operations list

                        if (line.ProductionOrdersOperation == null)
                            throw new Exception(BxPPSLocalization.L.NoOperationFoundForObjEntryFormat(line.BxID));

                        // A new list on every call, so requirements from an earlier load are
                        // replaced rather than appended to.
                        line.ProductionOrdersOperation.ResourceRequirements = new ProductionOrderOperationResourceRequirementsObjectList();
                        foreach (ProductionOrderOperationResourceRequirementsObjectRow rr in resourceRequirementsTable)
                        {
                            if (rr.OperationCode == line.ProductionOrdersOperation.Code)
                                line.ProductionOrdersOperation.ResourceRequirements.Add(rr);
                        }

                        line.ProductionOrdersOperation.Suppliers = new ProductionOrderOperationSuppliersObjectList();
                        foreach (ProductionOrderOperationSuppliersObjectRow sr in suppliersTable)
                        {
                            if (sr.OperationCode == line.ProductionOrdersOperation.Code)
                            {
                                // The first partner with a matching card code sets
                                // SupplierNameTrans on the supplier row itself. With no match, the
                                // row keeps its previous name and is still added.
                                foreach (BusinessPartnersRow bpr in businessPartnerTable)
                                { 
                                    if (sr.SupplierCode == bpr.CardCodeSBO)
                                    {
                                        sr.SupplierNameTrans = bpr.CardNameSBO;
                                        break;
                                    }
                                }
                                line.ProductionOrdersOperation.Suppliers.Add(sr);
                            }
                        }
                    }
                    else
                        throw new Exception(BxPPSLocalization.L.RowTypeIsOperationButObjEntryIsEmptyInThisProdOrderLine);
                }
            }//foreach line in lines
        }

        /// <summary>
        /// Attaches one line's operation using the caller's DAL module and transaction. Lines that
        /// are not operations are left unchanged. Throws on an empty BxID or when no operation is
        /// found for it.
        /// </summary>
        public static void LoadOperationData(ProductionOrders_LinesObjectRow line, BxPPSDALModule dal, BxIADONETTransaction tx)
        {
            if (line.RowType == VVBOMRowTypeEnum.rtOperation)
            {
                if (!BxCoreUtility.IsEmpty(line.BxID))
                {
                    line.ProductionOrdersOperation = BxPPS_BLLModulesManager.Get(tx.DBConnectionParams).GetProdOrderBLLModule().
                        ProdOrderOperationGetByCodeInner(line.BxID, true, false, dal, tx);

                    if (line.ProductionOrdersOperation == null)
                        throw new Exception(BxPPSLocalization.L.NoOperationFoundForObjEntryFormat(line.BxID));
                }
                else
                    throw new Exception(BxPPSLocalization.L.RowTypeIsOperationButObjEntryIsEmptyInThisProdOrderLine);
            }
        }
        #endregion

        #region MRP Run

        /// <summary>
        /// Each shorter overload calls the next one with defaults: no statistics, no UI,
        /// dateNowIsFromDate false, a NULL_Date start and disableAutoRoll false.
        /// </summary>
        public void RunMRPForProductionOrder(ProductionOrdersObjectRow prodOrder, bool onlyCalculate)
        {
            RunMRPForProductionOrder(prodOrder, onlyCalculate, null);
        }

        public void RunMRPForProductionOrder(ProductionOrdersObjectRow prodOrder, bool onlyCalculate, BxPPSMRPStatistics mrpLog)
        {
            RunMRPForProductionOrder(prodOrder, onlyCalculate, mrpLog, null, false);
        }

        public void RunMRPForProductionOrder(ProductionOrdersObjectRow prodOrder, bool onlyCalculate, 
            BxPPSMRPStatistics mrpLog, ValmeTor appUI, bool dateNowIsFromDate)
        {
            RunMRPForProductionOrder(prodOrder, onlyCalculate, mrpLog, appUI, dateNowIsFromDate, BxCoreUtility.NULL_Date, false);
        }

        /// <summary>
        /// Fills a missing due date that the order's status needs, then runs MRP on a one-element
        /// list.
        /// </summary>
        public void RunMRPForProductionOrder(ProductionOrdersObjectRow prodOrder, bool onlyCalculate,
            BxPPSMRPStatistics mrpLog, ValmeTor appUI, bool dateNowIsFromDate, DateTime startDate, bool disableAutoRoll)
        {
            List<ProductionOrdersObjectRow> prodOrderList = new List<ProductionOrdersObjectRow>();
            prodOrderList.Add(prodOrder);

            // single order calc does not have planning modes - it should
            // always behave like plnmode "release due" and add plan date
            // as Release due date, otherwise not many results are visible
            if (prodOrder.ProductionOrderStatusSBO == VVProductionOrderStatusEnum.pPlanned &&
                BxCoreUtility.IsEmpty(prodOrder.PlannedDueDate))
            {
                // The planned due date is taken from the order's due date, and a missing due time
                // becomes midnight (0, 0); the passed order object itself is modified.
                prodOrder.PlannedDueDate = prodOrder.DueDateSBO;
                prodOrder.PlannedDueTime = prodOrder.DueTime;
                if (prodOrder.PlannedDueTime.IsNull()) prodOrder.PlannedDueTime = new BxTime(0, 0);
            }

            // Same rule for released orders, applied to the release due date and time.
            if (prodOrder.ProductionOrderStatusSBO == VVProductionOrderStatusEnum.pRelease &&
                    BxCoreUtility.IsEmpty(prodOrder.ReleaseDueDate))
            {
                prodOrder.ReleaseDueDate = prodOrder.DueDateSBO;
                prodOrder.ReleaseDueTime = prodOrder.DueTime;
                if (prodOrder.ReleaseDueTime.IsNull()) prodOrder.ReleaseDueTime = new BxTime(0, 0);
            }

            RunMRPForProductionOrderList(prodOrderList, onlyCalculate, mrpLog, false, BxCoreUtility.NULL_Date, 
                    appUI, dateNowIsFromDate, startDate, disableAutoRoll, null, null, null);
        }

        /// <summary>
        /// Copies the begin and end values of the order's allocation strategy into its working
        /// BeginDate and EndDate fields, and into each operation's fields. Under the due-date
        /// strategy the header takes LatestBegin and the due date, while operations take
        /// LatestBegin and LatestEnd. A strategy value not listed leaves every field unchanged, and
        /// lines without an operation are skipped.
        /// </summary>
        public void CopyProductionOrderStragetyTimesToLines(ProductionOrdersObjectRow prodOrder)
        {
            AllocationStrategyTypeEnum allocType = ConvertAllocationStrategyToEnum(prodOrder.AllocationStrategy);

            switch (allocType)
            {
                case AllocationStrategyTypeEnum.AllocateFromDueDate:
                    prodOrder.BeginDate = prodOrder.LatestBeginDate;
                    prodOrder.BeginTime = prodOrder.LatestBeginTime;
                    prodOrder.EndDate = prodOrder.DueDateSBO;
                    prodOrder.EndTime = prodOrder.DueTime;
                    break;
                case AllocationStrategyTypeEnum.AllocateFromEarliest:
                    prodOrder.BeginDate = prodOrder.EarliestBeginDate;
                    prodOrder.BeginTime = prodOrder.EarliestBeginTime;
                    prodOrder.EndDate = prodOrder.EarliestEndDate;
                    prodOrder.EndTime = prodOrder.EarliestEndTime;
                    break;
                case AllocationStrategyTypeEnum.AllocateFromPreferred:
                    prodOrder.BeginDate = prodOrder.PreferredBeginDate;
                    prodOrder.BeginTime = prodOrder.PreferredBeginTime;
                    prodOrder.EndDate = prodOrder.PreferredEndDate;
                    prodOrder.EndTime = prodOrder.PreferredEndTime;
                    break;
            }

            foreach (ProductionOrders_LinesObjectRow pol in prodOrder.ProductionOrders_Lines)
            {
                ProductionOrderOperationObjectRow poper = pol.ProductionOrdersOperation;
                if (pol.ProductionOrdersOperation != null)
                {
                    switch (allocType)
                    {
                        case AllocationStrategyTypeEnum.AllocateFromDueDate:
                            poper.BeginDate = poper.LatestBeginDate;
                            poper.BeginTime = poper.LatestBeginTime;
                            poper.EndDate = poper.LatestEndDate;
                            poper.EndTime = poper.LatestEndTime;
                            break;
                        case AllocationStrategyTypeEnum.AllocateFromEarliest:
                            poper.BeginDate = poper.EarliestBeginDate;
                            poper.BeginTime = poper.EarliestBeginTime;
                            poper.EndDate = poper.EarliestEndDate;
                            poper.EndTime = poper.EarliestEndTime;
                            break;
                        case AllocationStrategyTypeEnum.AllocateFromPreferred:
                            poper.BeginDate = poper.PreferredBeginDate;
                            poper.BeginTime = poper.PreferredBeginTime;
                            poper.EndDate = poper.PreferredEndDate;
                            poper.EndTime = poper.PreferredEndTime;
                            break;
                    }
                }
            }
        }

        #endregion
        #endregion Own Methods
    }//class
}//ns
