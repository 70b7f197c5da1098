using System;
using System.Linq;
using BxDALInterfaces;
using BxPPS_BLL;
using BxPPSBLLModules;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Job "PDC bookings – office terminal" (menu BXPPSPDCOT): what Frm_PDCBookingsOfficeTerminal calls to post a booking.</summary>
    public class PDCBookingJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly BxDBConnectionParams myParams;
        private readonly string myKey = Guid.NewGuid().ToString("N").Substring(0, 10);

        public PDCBookingJobTests(CompanyDatabase db)
        {
            myParams = db.Params;
        }

        [Fact]
        public void PostedBookingIsProcessedAndCountsOnItsOperation()
        {
            BxPPSBLLModule module = BxPPS_BLLModulesManager.Get(myParams).GetPDCBLLModule();
            SAPbobsCOM.Company company = BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(myParams);
            SAPbobsCOM.ProductionOrders document = (SAPbobsCOM.ProductionOrders)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
            document.ItemNo = "BIKE";
            document.PlannedQuantity = 3;
            document.DueDate = new DateTime(2031, 8, 1);
            Assert.Equal(0, document.Add());
            int docEntry = int.Parse(company.GetNewObjectKey());
            BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation = new BxPPSDataObjectSet.ProductionOrderOperationObjectRow();
            operation.Code = "O" + myKey;
            operation.Name = operation.Code;
            operation.ProductionOrderDocEntry = docEntry;
            operation.OperationCode = "OP-" + myKey;
            operation.PlannedQuantity = 3m;
            BxPPSDataObjectSet.ProductionOrderOperationObjectList operations = new BxPPSDataObjectSet.ProductionOrderOperationObjectList();
            operations.Add(operation);
            module.ProductionOrderOperationCreateOrUpdate(myParams, operations, true, true, false);

            BxPPSDataSet.PDCBookingDataTable bookings = BxPPSDataSet.Me.NewPDCBookingDataTable();
            BxPPSDataSet.PDCBookingRow booking = bookings.NewPDCBookingRow();
            booking.ProductionOrderDocEntry = docEntry;
            booking.ProductionOrderOperationID = operation.Code;
            booking.OperationCode = operation.OperationCode;
            booking.PostingCode = BxPPSDataSet.VVPDCPostingCodeEnum.Job_Partial;
            booking.PostingDate = DateTime.Today;
            booking.CompletedQuantity = 2m;
            booking.RejectedQuantity = 0m;
            bookings.AddPDCBookingRow(booking);
            BxPPSDataSet.PDCSerialBatchDataTable serialBatches;
            BxPPSDataSet.PDCMaterialQuantitiesDataTable materials;
            BxPPSDataSet.PDCProductQuantitiesDataTable products;
            module.PDCBookingGenerateQuantities(myParams, booking, out serialBatches, out materials, out products);
            string processInfo = null, bookingCode = null;

            Assert.True(module.PDCBookingCreateAndProcess(myParams, booking, serialBatches, materials, products, ref processInfo, ref bookingCode, null));
            Assert.Equal(2m, module.ProdOrderOperationsQueryForDocEntry(myParams, docEntry).Single().BookedCompletedQuantity);
        }
    }
}
