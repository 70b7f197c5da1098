using System;
using System.Collections.Generic;
using System.Linq;
using BxDALforADONET;
using BxDALInterfaces;
using BxPPSDataSets;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Job "managing rejected batch PDC transactions" (menu BXPPSMRB): the list of rejected batches, and undoing a batch's issue from it.</summary>
    public class PDCRejectedBatchJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly BxDBConnectionParams myParams;
        private readonly string myKey = Guid.NewGuid().ToString("N").Substring(0, 10);

        public PDCRejectedBatchJobTests(CompanyDatabase db)
        {
            myParams = db.Params;
        }

        [Fact]
        public void RejectedBatchIsListedAndItsIssueUndone()
        {
            PDCOrder order = new PDCOrder(myParams, myKey);
            BxPPSDataSet.PDCBookingRow booking = order.NewBooking(BxPPSDataSet.VVPDCPostingCodeEnum.Job_Partial, 1m);
            BxPPSDataSet.PDCSerialBatchDataTable batches = BxPPSDataSet.Me.NewPDCSerialBatchDataTable();
            BxPPSDataSet.PDCSerialBatchRow batch = batches.NewPDCSerialBatchRow();
            batch.Code = order.Module.TempCode;
            batch.ItemCode = "SCREW";
            batch.SerialBatchNo = "B" + myKey;
            batch.Quantity = 5m;
            batch.IsRejected = true;
            batch.IsForMaterial = true;
            batches.AddPDCSerialBatchRow(batch);
            string processInfo = null, code = null;
            Assert.True(order.Module.PDCBookingCreateAndProcess(myParams, booking, batches, BxPPSDataSet.Me.NewPDCMaterialQuantitiesDataTable(),
                BxPPSDataSet.Me.NewPDCProductQuantitiesDataTable(), ref processInfo, ref code, null));

            BxPPSDataSet.PDCManagingRejectedBatchPDCTransactionsRow listed = order.Module.PDCManagingRejectedBatchPDCTransactionsQuery(myParams, BxLib.SBODIVVLanguageEnum.English, "01")
                .Cast<BxPPSDataSet.PDCManagingRejectedBatchPDCTransactionsRow>().Single(r => (string)r["BatchNumberTrans"] == "B" + myKey);
            Assert.Equal(code, listed["PDCBookingTrans"]);
            Assert.Equal(order.DocEntry, Convert.ToInt32(listed["ProductionOrderDocEntryTrans"]));
            Assert.Equal(5m, Convert.ToDecimal(listed["QuantityTrans"]));

            string error;
            Assert.True(order.Module.PDCUndoForItemAndBatchNumbers(myParams, new Dictionary<string, decimal> { { "B" + myKey, 3m } }, new List<string> { code }, "SCREW", out error, "BATCHFIX " + myKey), error);

            Assert.Equal(2m, order.Module.PDCSerialBatchQueryForPDCBookingCodesAndItemCodeAndBatchNumber(myParams, new[] { code }, "SCREW", "B" + myKey).Single().Quantity);
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, true))
                Assert.Equal(3m, Convert.ToDecimal(tx.ExecuteScalar("SELECT SUM(l.[Quantity]) FROM [OIGN] d JOIN [IGN1] l ON l.[DocEntry] = d.[DocEntry]"
                    + " WHERE d.[Comments] = @comment AND l.[ItemCode] = 'SCREW'", "@comment", "BATCHFIX " + myKey)));
        }
    }
}
