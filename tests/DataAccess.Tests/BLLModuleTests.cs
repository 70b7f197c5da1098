/*
 * Integration tests drive the master data business logic module against the shared company
 * database. They cover lookups of unknown codes, features linked to work centers, production order
 * operations with resource requirements, allocations in a rolled back transaction, capacity
 * segments, data collection bookings, order recommendations, and a production order first written
 * through the DI API. Most tests build typed rows, hand them to a module update call or save them
 * in a transaction from StartADONETTransaction, and read them back through module queries. Rows
 * given the module's TempCode are expected to receive a real code when stored, as the feature test
 * checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BxDALforADONET;
using BxDALInterfaces;
using BxLibCore;
using BxPPS_BLL;
using BxPPSBLLModules;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using ValmeTor.BusinessServiceFramework;
using Xunit;

namespace DataAccess.Tests
{
    /// <summary>The business logic module's reads and writes on the company database with the add-on's tables set up.</summary>
    public class BLLModuleTests : IClassFixture<CompanyDatabase>
    {
        private readonly BxDBConnectionParams myParams;
        private readonly BxPPSBLLModule myModule;
        private readonly string myKey = Guid.NewGuid().ToString("N").Substring(0, 10);

        public BLLModuleTests(CompanyDatabase db)
        {
            myParams = db.Params;
            myModule = BxPPS_BLLModulesManager.Get(myParams).GetMasterDataBLLModule();
        }

        [Fact]
        public void LookupOfAnUnknownWorkCenterFindsNothing()
        {
            // A code built from the fresh key matches no stored work center, and the lookup is
            // expected to return null rather than throw.
            Assert.Null(myModule.WorkCenterGetByCode(myParams, "NO-" + myKey));
        }

        [Fact]
        public void FeatureLinkedToAnInactiveWorkCenterIsFoundOnlyWhenInactiveOnesCount()
        {
            BxPPSDataSet.WorkCenterDataTable centers = new BxPPSDataSet.WorkCenterDataTable();
            BxPPSDataSet.WorkCenterRow center = centers.NewWorkCenterRow();
            center.Code = "W" + myKey;
            center.Name = "Saw " + myKey;
            // The center is stored as inactive, which is exactly what the two queries at the end
            // tell apart.
            center.IsActive = false;
            center.IsUnlimited = false;
            centers.AddWorkCenterRow(center);
            BxPPSDataSet.ResourceFeatureDataTable features = new BxPPSDataSet.ResourceFeatureDataTable();
            BxPPSDataSet.ResourceFeatureRow feature = features.NewResourceFeatureRow();
            // The feature starts with TempCode, and the update below is expected to replace it in
            // this same row object.
            feature.Code = myModule.TempCode;
            feature.Name = myModule.TempCode;
            feature.ResourceType = BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter;
            features.AddResourceFeatureRow(feature);
            // This call must come before link.Feature is set; otherwise the link would carry
            // TempCode instead of the feature's real code.
            myModule.ResourceFeaturesUpdate(myParams, features, null);
            BxPPSDataSet.WorkCenterFeaturesDataTable links = new BxPPSDataSet.WorkCenterFeaturesDataTable();
            BxPPSDataSet.WorkCenterFeaturesRow link = links.NewWorkCenterFeaturesRow();
            link.Code = "L" + myKey;
            link.Name = link.Code;
            link.WorkCenter = center.Code;
            link.Feature = feature.Code;
            link.IsActive = true;
            links.AddWorkCenterFeaturesRow(link);
            // The work center and the link are saved in one transaction, so both are committed
            // together.
            using (BxIADONETTransaction tx = myModule.StartADONETTransaction())
            {
                tx.SaveDataTable(centers);
                tx.SaveDataTable(links);
                tx.Commit();
            }

            // the feature got a real code, and the work center is found through it
            Assert.NotEqual(myModule.TempCode, feature.Code);
            Assert.Equal(feature.Code, myModule.ResourceFeatureGetByCode(myParams, feature.Code).Code);
            // With false as the last argument the inactive center is returned, and with true it is
            // left out.
            Assert.Single(myModule.WorkCentersQueryForFeature(myParams, feature.Code, false));
            Assert.Empty(myModule.WorkCentersQueryForFeature(myParams, feature.Code, true));
        }

        [Fact]
        public void OperationsOfAnOrderAreStoredAndReadBackWithTheirRequirements()
        {
            // docEntry lies between 900000 and 999998 and is the only thing that ties the
            // operation to its order.
            int docEntry = 900000 + new Random().Next(99999);
            BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation = new BxPPSDataObjectSet.ProductionOrderOperationObjectRow();
            operation.Code = "O" + myKey;
            operation.Name = operation.Code;
            operation.ProductionOrderDocEntry = docEntry;
            operation.OperationCode = "OP-CUT";
            operation.PlannedQuantity = 12m;
            BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow requirement = new BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow();
            requirement.Code = "R" + myKey;
            requirement.Name = requirement.Code;
            requirement.ResourceType = BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter;
            requirement.PreferredWorkCenter = "W" + myKey;
            // The requirement is added without a ProductionOrderOperationID, and the read below
            // expects storing to have filled it with the operation's Code.
            operation.ResourceRequirements.Add(requirement);
            BxPPSDataObjectSet.ProductionOrderOperationObjectList operations = new BxPPSDataObjectSet.ProductionOrderOperationObjectList();
            operations.Add(operation);
            myModule.ProductionOrderOperationCreateOrUpdate(myParams, operations, true, true, false);

            // Single fails unless exactly one operation is stored for this docEntry, which also
            // shows the key kept other runs' operations out.
            BxPPSDataObjectSet.ProductionOrderOperationObjectRow read = myModule.ProdOrderOperationsQueryForDocEntry(myParams, docEntry).Single();
            Assert.Equal(12m, read.PlannedQuantity);
            Assert.Equal(operation.Code, read.ResourceRequirements.FindRowByResourceTypeWorkCenter().ProductionOrderOperationID);
        }

        /// <summary>
        /// Adds an unavailability of workCenter from 8:00 to 12:00 on the given day to table, under
        /// TempCode, and returns the row without storing it.
        /// </summary>
        private BxPPSDataSet.ResourceAllocationRow NewAllocation(BxPPSDataSet.ResourceAllocationDataTable table, string workCenter, DateTime day)
        {
            BxPPSDataSet.ResourceAllocationRow row = table.NewResourceAllocationRow();
            row.Code = myModule.TempCode;
            row.Name = myModule.TempCode;
            row.ResourceType = BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter;
            row.WorkCenterCode = workCenter;
            row.AllocationType = BxPPSDataSet.VVAllocationTypeEnum.IsUnavailability;
            row.DateFrom = day;
            row.DateTo = day;
            row.TimeFrom = new BxTime(8, 0);
            row.TimeTo = new BxTime(12, 0);
            table.AddResourceAllocationRow(row);
            return row;
        }

        [Fact]
        public void AllocationCreatedInARolledBackTransactionIsGone()
        {
            string workCenter = "W" + myKey;
            BxPPSDataSet.ResourceAllocationRow allocation = NewAllocation(new BxPPSDataSet.ResourceAllocationDataTable(), workCenter, new DateTime(2031, 3, 4));
            using (BxIADONETTransaction tx = myModule.StartADONETTransaction())
            {
                // The Inner variants work inside the caller's transaction, so the new allocation
                // is visible to a read in that same transaction before the rollback.
                myModule.ResourceAllocationCreateInner(tx, allocation);
                Assert.NotNull(myModule.ResourceAllocationGetByCodeInner(tx, allocation.Code));
                tx.Rollback();
            }
            // After the rollback, neither the lookup by code nor the query over the whole month
            // around the day finds the allocation.
            Assert.Null(myModule.ResourceAllocationGetByCode(myParams, allocation.Code));
            Assert.Empty(myModule.ResourceAllocationQueryByDateAndResourceIdentifiers(myParams, new List<string> { workCenter }, new DateTime(2031, 3, 1), new DateTime(2031, 3, 31)));
        }

        [Fact]
        public void CapacitySegmentWrittenAsChangedIsAddedThenDeleted()
        {
            string workCenter = "W" + myKey;
            BxPPSDataSet.ResourceCapacitySegmentDataTable update = new BxPPSDataSet.ResourceCapacitySegmentDataTable();
            BxPPSDataSet.ResourceCapacitySegmentRow segment = update.NewResourceCapacitySegmentRow();
            segment.Code = "S" + myKey;
            segment.Name = segment.Code;
            segment.ResourceType = BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter;
            segment.WorkCenterCode = workCenter;
            segment.DateFrom = new DateTime(2031, 5, 6);
            segment.DateTo = new DateTime(2031, 5, 6);
            segment.TimeFrom = new BxTime(6, 0);
            segment.TimeTo = new BxTime(14, 0);
            segment.IsFree = true;
            update.AddResourceCapacitySegmentRow(segment);
            // AcceptChanges followed by SetModified turns the new row from Added into Modified.
            // The update therefore receives a row marked as changed that does not exist yet, and
            // the test expects it to be added.
            segment.AcceptChanges();
            segment.SetModified();
            myModule.ResourceCapacitySegmentUpdateAndDelete(myParams, update, null);

            // Resource identifiers are grouped by resource type, and only this test's work center
            // is asked for.
            BxDictionary<BxPPSDataSet.VVOperationResourceTypeEnum, List<string>> byType = new BxDictionary<BxPPSDataSet.VVOperationResourceTypeEnum, List<string>>();
            byType.Add(BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter, new List<string> { workCenter });
            // NULL_Date is passed for both date bounds, and the single segment is expected back
            // with its 14:00 end time.
            BxPPSDataSet.ResourceCapacitySegmentDataTable read = myModule.ResourceCapacitySegmentQueryByDateAndResourceTypeAndIdentifiers(myParams, byType, BxCoreUtility.NULL_Date, BxCoreUtility.NULL_Date, false);
            Assert.Equal(new BxTime(14, 0), read.Cast<BxPPSDataSet.ResourceCapacitySegmentRow>().Single().TimeTo);

            // The rows just read are passed as the third argument to be deleted, while the second
            // argument is null because nothing is written.
            myModule.ResourceCapacitySegmentUpdateAndDelete(myParams, null, read);
            Assert.Equal(0, myModule.ResourceCapacitySegmentQueryByDateAndResourceTypeAndIdentifiers(myParams, byType, BxCoreUtility.NULL_Date, BxCoreUtility.NULL_Date, false).Rows.Count);
        }

        [Fact]
        public void UndoneBookingIsLeftOutUnlessAskedFor()
        {
            string operationID = "O" + myKey;
            BxPPSDataSet.PDCBookingDataTable bookings = new BxPPSDataSet.PDCBookingDataTable();
            // This creates two bookings for the same operation with 5 units each; the second is
            // undone and posted half an hour later, at 9:30.
            foreach (bool undone in new[] { false, true })
            {
                BxPPSDataSet.PDCBookingRow booking = bookings.NewPDCBookingRow();
                booking.Code = myModule.TempCode;
                booking.Name = myModule.TempCode;
                booking.ProductionOrderOperationID = operationID;
                booking.PostingDate = new DateTime(2031, 6, 7);
                booking.PostingTime = new BxTime(9, undone ? 30 : 0);
                booking.CompletedQuantity = 5m;
                booking.IsUndone = undone;
                bookings.AddPDCBookingRow(booking);
                // Each booking is stored by its own call right after it joins the table.
                myModule.PDCBookingUpdate(myParams, booking);
            }
            // With false the undone booking is left out, so one remains; with true both come back.
            Assert.Single(myModule.PDCBookingsQueryByProdOrderOperationCode(myParams, operationID, false));
            Assert.Equal(2, myModule.PDCBookingsQueryByProdOrderOperationCode(myParams, operationID, true).Count);
        }

        [Fact]
        public void RerunReplacesOnlyTheOpenRecommendationsOfTheScenario()
        {
            // scenario lies between 700000 and 799998. DocEntry starts at ten times that and
            // counts up, so the three rows get consecutive DocEntry values.
            int scenario = 700000 + new Random().Next(99999);
            BxPPSDataSet.OrderRecommendationDataTable recommendations = new BxPPSDataSet.OrderRecommendationDataTable();
            int docEntry = scenario * 10;
            // Two open recommendations and one closed one, all for the same scenario and item.
            foreach (string status in new[] { "O", "O", "C" })
            {
                BxPPSDataSet.OrderRecommendationRow row = recommendations.NewOrderRecommendationRow();
                row.DocEntrySBO = docEntry++;
                row.ObjAbsSBO = scenario;
                row.StatusSBO = status;
                row.ItemCodeSBO = "A" + myKey;
                row.QuantitySBO = 3m;
                recommendations.AddOrderRecommendationRow(row);
            }
            myModule.OrderRecommendationTableInsertByIntervalN(myParams, recommendations, 2);
            BxPPSBusinessTransactions transactions = new BxPPSBusinessTransactions();
            // The count is read through a business transactions object rather than the module, and
            // all three rows must be there before the delete.
            Assert.Equal(3, transactions.OrderRecommendations_QueryByScenario(myParams, scenario, true).Count);

            // Only the open rows of this scenario should go, leaving the single closed one checked
            // below.
            myModule.DeleteOpenRecommendations(myParams, scenario);
            Assert.Equal("C", transactions.OrderRecommendations_QueryByScenario(myParams, scenario, true).Cast<BxPPSDataSet.OrderRecommendationRow>().Single().StatusSBO);
        }

        [Fact]
        public void ProductionOrderWrittenThroughTheDIAPIIsReadBackWithTheAddOnFields()
        {
            SAPbobsCOM.Company company = BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(myParams);
            SAPbobsCOM.ProductionOrders document = (SAPbobsCOM.ProductionOrders)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
            document.ItemNo = "BIKE";
            document.PlannedQuantity = 4;
            document.DueDate = new DateTime(2031, 7, 1);
            // The DI API returns 0 from Add on success, and GetNewObjectKey then gives the new
            // DocEntry as a string.
            Assert.Equal(0, document.Add());
            int docEntry = int.Parse(company.GetNewObjectKey());

            BxPPSDataObjectSet.ProductionOrdersObjectRow order = myModule.ProdOrderGetByDocEntryWithProdOrderLine(myParams, docEntry);
            Assert.Equal("BIKE", order.ItemNoSBO);
            order.DueDateSBO = new DateTime(2031, 7, 15);
            order.AllocationMessage = "late " + myKey;
            bool called = false;
            // The cast makes == a reference comparison, so called becomes true only if the
            // callback received the very myKey instance passed as the last argument.
            myModule.ProdOrderUpdateWithProdOrderLines(myParams, order, false, (o, isDI, data) => called = data == (object)myKey, myKey);

            // The plain getter must still return the changed due date and the add-on field
            // AllocationMessage written by the update.
            BxPPSDataObjectSet.ProductionOrdersObjectRow read = myModule.ProdOrderGetByDocEntry(myParams, docEntry);
            Assert.True(called);
            Assert.Equal(new DateTime(2031, 7, 15), read.DueDateSBO);
            Assert.Equal("late " + myKey, read.AllocationMessage);
        }
    }
}
